/*
 * Spinner control that keeps 16 dot positions spaced evenly around a circle that fits inside its
 * own size. Whenever Height or Width changes to a real number, the new value is stored as an
 * integer. Once both stored sizes are positive, every dependency property change recomputes all 16
 * points. The points are exposed as EllipseStartPosition properties with private setters,
 * alongside plain settings for dot size, label size and label text.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// UserControl1.xaml 的互動邏輯
    /// </summary>
    public partial class UserControl1 : UserControl
    {
        public int SpinnerHeight { get; set; }
        public int SpinnerWidth { get; set; }
        public int EllipseSize { get; set; } = 8;
        public int LabelSize { get; set; } = 16;
        public string LabelContent { get; set; } = "Loading...";
        public EllipseStartPosition EllipseN { get; private set; }
        public EllipseStartPosition EllipseNNE { get; private set; }
        public EllipseStartPosition EllipseNE { get; private set; }
        public EllipseStartPosition EllipseENE { get; private set; }
        public EllipseStartPosition EllipseE { get; private set; }
        public EllipseStartPosition EllipseESE { get; private set; }
        public EllipseStartPosition EllipseSE { get; private set; }
        public EllipseStartPosition EllipseSSE { get; private set; }
        public EllipseStartPosition EllipseS { get; private set; }
        public EllipseStartPosition EllipseSSW { get; private set; }
        public EllipseStartPosition EllipseSW { get; private set; }
        public EllipseStartPosition EllipseWSW { get; private set; }
        public EllipseStartPosition EllipseW { get; private set; }
        public EllipseStartPosition EllipseWNW { get; private set; }
        public EllipseStartPosition EllipseNW { get; private set; }
        public EllipseStartPosition EllipseNNW { get; private set; }
        public UserControl1()
        {
            InitializeComponent();
        }
        private void initialSetup()
        {

            // The integer division runs before the float conversion, so a width of 41 gives 20,
            // not 20.5.
            float half_W = SpinnerWidth / 2;
            float half_H = SpinnerHeight / 2;

            // Uses the smaller side so the circle fits: 40x60 gives a radius of 20.
            float radius = (float)Math.Min(SpinnerHeight, SpinnerWidth) / 2;

            // π/8 is 22.5°, so four steps span each quarter and sixteen span the full circle.
            double rotate = Math.PI / 8;

            // Screen y grows downward, so the northern points subtract the sine. For 40x40, N is
            // (20, 0), E is (40, 20) and NNE is about (27.65, 1.52).
            EllipseN = newPos(half_W, half_H - radius);
            EllipseNNE = newPos(half_W + radius * (float)Math.Cos(3 * rotate), half_H - radius * (float)Math.Sin(3 * rotate));
            EllipseNE = newPos(half_W + radius * (float)Math.Cos(2 * rotate), half_H - radius * (float)Math.Sin(2 * rotate));
            EllipseENE = newPos(half_W + radius * (float)Math.Cos(1 * rotate), half_H - radius * (float)Math.Sin(1 * rotate));
            EllipseE = newPos(half_W + radius, half_H);
            EllipseESE = newPos(half_W + radius * (float)Math.Cos(1 * rotate), half_H + radius * (float)Math.Sin(1 * rotate));
            EllipseSE = newPos(half_W + radius * (float)Math.Cos(2 * rotate), half_H + radius * (float)Math.Sin(2 * rotate));
            EllipseSSE = newPos(half_W + radius * (float)Math.Cos(3 * rotate), half_H + radius * (float)Math.Sin(3 * rotate));
            EllipseS = newPos(half_W, half_H + radius);
            EllipseSSW = newPos(half_W - radius * (float)Math.Cos(3 * rotate), half_H + radius * (float)Math.Sin(3 * rotate));
            EllipseSW = newPos(half_W - radius * (float)Math.Cos(2 * rotate), half_H + radius * (float)Math.Sin(2 * rotate));
            EllipseWSW = newPos(half_W - radius * (float)Math.Cos(1 * rotate), half_H + radius * (float)Math.Sin(1 * rotate));
            EllipseW = newPos(half_W - radius, half_H);
            EllipseWNW = newPos(half_W - radius * (float)Math.Cos(1 * rotate), half_H - radius * (float)Math.Sin(1 * rotate));
            EllipseNW = newPos(half_W - radius * (float)Math.Cos(2 * rotate), half_H - radius * (float)Math.Sin(2 * rotate));
            EllipseNNW = newPos(half_W - radius * (float)Math.Cos(3 * rotate), half_H - radius * (float)Math.Sin(3 * rotate));

        }
        private EllipseStartPosition newPos(float left, float top)
        {
            return new EllipseStartPosition { Left = left, Top = top };
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // NaN, which WPF uses for automatic size, is skipped, so the last stored size stays.
            // Convert.ToInt32 rounds, so 40.6 becomes 41.
            if (e.Property.Name == "Height" && !(e.NewValue is double newHeight && double.IsNaN(newHeight)))
            {
                SpinnerHeight = Convert.ToInt32(e.NewValue);
            }
            if (e.Property.Name == "Width" && !(e.NewValue is double newWidth && double.IsNaN(newWidth)))
            {
                SpinnerWidth = Convert.ToInt32(e.NewValue);
            }
            // Runs on every property change, not only size changes, once both sizes are set.
            if (SpinnerHeight > 0 && SpinnerWidth > 0)
            {
                initialSetup();
            }


            // Base handling still runs for every property, after the stored sizes are updated.
            base.OnPropertyChanged(e);
        }
    }

    /// <summary>
    /// Left and Top of one dot, in the control's own coordinates.
    /// </summary>
    public struct EllipseStartPosition
    {
        public float Left { get; set; }
        public float Top { get; set; }
    }
}
