/*
 * Computes the same 16-point spinner geometry as UserControl1 and uses its EllipseStartPosition
 * struct. Unlike UserControl1, setting Height or Width to NaN resets the stored size to 0, which
 * stops recomputation until both sizes are positive again. On each dependency property change, the
 * two stored sizes are checked, and when both are above zero, all points are rebuilt around the
 * centre.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// UserControlProArt.xaml 的互動邏輯
    /// </summary>
    public partial class UserControlProArt : UserControl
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
        public UserControlProArt()
        {
            InitializeComponent();
        }
        private void initialSetup()
        {

            // The halves are integer divisions: 41x41 gives a centre of (20, 20) while the radius
            // is 20.5.
            float half_W = SpinnerWidth / 2;
            float half_H = SpinnerHeight / 2;

            // The smaller side sets the radius, so the circle stays inside a non-square control.
            float radius = (float)Math.Min(SpinnerHeight, SpinnerWidth) / 2;

            // Sixteen steps of 22.5° go around the circle, with y measured downward.
            double rotate = Math.PI / 8;

            // Example 60x40: the centre is (30, 20) and the radius is 20, so N is (30, 0), W is
            // (10, 20) and S is (30, 40).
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
            if (e.Property.Name == "Height")
            {
                // The cast relies on Height and Width holding doubles. NaN, which WPF uses for
                // automatic size, stores 0.
                SpinnerHeight = double.IsNaN((double)e.NewValue) ? 0 : Convert.ToInt32(e.NewValue);
            }
            if (e.Property.Name == "Width")
            {
                SpinnerWidth = double.IsNaN((double)e.NewValue) ? 0 : Convert.ToInt32(e.NewValue);
            }
            // Any change, size or not, recomputes the points while both sizes are positive. After
            // a NaN reset, nothing is recomputed.
            if (SpinnerHeight > 0 && SpinnerWidth > 0)
            {
                initialSetup();
            }


            // Base handling runs after the stored sizes are updated.
            base.OnPropertyChanged(e);
        }
    }
}
