/*
 * A loading spinner control that lays out sixteen dot positions evenly around a circle fitted to
 * its size. OnPropertyChanged turns each Width or Height change into integer sizes. Once both are
 * positive, initialSetup recomputes every position through newPos. The positions are exposed as
 * EllipseStartPosition values named by compass points, and only the control itself can set them.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DisplayWidgetCenter
{
    public partial class UserControl1 : UserControl
    {
        /// <summary>
        /// Both stay 0 until a numeric Width and Height arrive, which keeps initialSetup from
        /// running on a zero-sized circle.
        /// </summary>
        public int SpinnerHeight { get; set; }
        public int SpinnerWidth { get; set; }
        public int EllipseSize { get; set; } = 8;
        public int LabelSize { get; set; } = 16;
        public string LabelContent { get; set; } = "Loading...";
        /// <summary>
        /// Named by compass points clockwise from N. Neighbouring positions sit 22.5 degrees apart,
        /// which is 2 × piDiv16 = π/8.
        /// </summary>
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

        /// <summary>
        /// InitializeComponent loads the control's markup. Positions are not computed here but on a
        /// later size change.
        /// </summary>
        public UserControl1()
        {
            InitializeComponent();
        }

        private void initialSetup()
        {
            // The center uses integer division, so an odd size drops the half: a width of 41 gives
            // centerX 20, while the radius uses float division and keeps the half. For width 100
            // and height 60, the center is (50, 30) and the radius 30, so N is at (50, 0), E at
            // (80, 30) and NE at about (71.2, 8.8).
            var centerX = SpinnerWidth / 2;
            var centerY = SpinnerHeight / 2;
            var radius = Math.Min(SpinnerHeight, SpinnerWidth) / 2f;
            // Angles are measured from the east axis: 2, 4 and 6 times π/16 give 22.5, 45 and 67.5
            // degrees. Northern points subtract the sine from centerY because screen Y grows
            // downward.
            var piDiv16 = Math.PI / 16;

            EllipseN = newPos(centerX, centerY - radius);
            EllipseNNE = newPos(centerX + radius * (float)Math.Cos(6 * piDiv16), centerY - radius * (float)Math.Sin(6 * piDiv16));
            EllipseNE = newPos(centerX + radius * (float)Math.Cos(4 * piDiv16), centerY - radius * (float)Math.Sin(4 * piDiv16));
            EllipseENE = newPos(centerX + radius * (float)Math.Cos(2 * piDiv16), centerY - radius * (float)Math.Sin(2 * piDiv16));

            EllipseE = newPos(centerX + radius, centerY);
            EllipseESE = newPos(centerX + radius * (float)Math.Cos(2 * piDiv16), centerY + radius * (float)Math.Sin(2 * piDiv16));
            EllipseSE = newPos(centerX + radius * (float)Math.Cos(4 * piDiv16), centerY + radius * (float)Math.Sin(4 * piDiv16));
            EllipseSSE = newPos(centerX + radius * (float)Math.Cos(6 * piDiv16), centerY + radius * (float)Math.Sin(6 * piDiv16));

            EllipseS = newPos(centerX, centerY + radius);
            EllipseSSW = newPos(centerX - radius * (float)Math.Cos(6 * piDiv16), centerY + radius * (float)Math.Sin(6 * piDiv16));
            EllipseSW = newPos(centerX - radius * (float)Math.Cos(4 * piDiv16), centerY + radius * (float)Math.Sin(4 * piDiv16));
            EllipseWSW = newPos(centerX - radius * (float)Math.Cos(2 * piDiv16), centerY + radius * (float)Math.Sin(2 * piDiv16));

            EllipseW = newPos(centerX - radius, centerY);
            EllipseWNW = newPos(centerX - radius * (float)Math.Cos(2 * piDiv16), centerY - radius * (float)Math.Sin(2 * piDiv16));
            EllipseNW = newPos(centerX - radius * (float)Math.Cos(4 * piDiv16), centerY - radius * (float)Math.Sin(4 * piDiv16));
            EllipseNNW = newPos(centerX - radius * (float)Math.Cos(6 * piDiv16), centerY - radius * (float)Math.Sin(6 * piDiv16));
        }

        /// <summary>
        /// Left and Top are the point on the circle itself. Nothing here offsets them by
        /// EllipseSize.
        /// </summary>
        private EllipseStartPosition newPos(float left, float top)
        {
            return new EllipseStartPosition { Left = left, Top = top };
        }


        /// <summary>
        /// Width and Height arrive as doubles, and Convert.ToInt32 rounds them to the nearest
        /// integer, with halves going to the even value; an automatic (NaN) size is skipped.
        /// Positions stay unset until both sides are positive.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.Property.Name == "Height" && !(e.NewValue is double newHeight && double.IsNaN(newHeight)))
            {
                SpinnerHeight = Convert.ToInt32(e.NewValue);
            }

            if (e.Property.Name == "Width" && !(e.NewValue is double newWidth && double.IsNaN(newWidth)))
            {
                SpinnerWidth = Convert.ToInt32(e.NewValue);
            }

            // This check runs on every dependency property change, not only on size changes, so
            // once both sides are positive the positions are recomputed each time.
            if (SpinnerHeight > 0 && SpinnerWidth > 0)
            {
                initialSetup();
            }

            // The base call comes after the update, so the framework's own handling of this change
            // runs with the new positions already set.
            base.OnPropertyChanged(e);
        }
    }

    /// <summary>
    /// Being a struct, each getter returns a copy. Changing a field of that copy leaves the
    /// control's position unchanged; only reassigning the whole property inside the control changes
    /// it.
    /// </summary>
    public struct EllipseStartPosition
    {
        public float Left { get; set; }
        public float Top { get; set; }
    }
}
