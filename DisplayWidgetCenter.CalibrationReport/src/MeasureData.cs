using System.Windows;

namespace DisplayWidgetCenter.CalibrationReport
{
    /// <summary>
    /// One measured patch: the RGB levels shown, the CIE XYZ the meter read and the correlated
    /// colour temperature reported for it.
    /// </summary>
    public class MeasureData
    {
        public MeasureData(int r, int g, int b, double x, double y, double z, int colorTemperature)
        {
            R = r;
            G = g;
            B = b;
            X = x;
            Y = y;
            Z = z;
            ColorTemperature = colorTemperature;
        }

        public int R { get; }
        public int G { get; }
        public int B { get; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public int ColorTemperature { get; }

        /// <summary>
        /// CIE 1931 chromaticity x = X/(X+Y+Z), y = Y/(X+Y+Z); null when nothing was measured
        /// (X+Y+Z is not positive).
        /// </summary>
        public Point? CIExy
        {
            get
            {
                double sum = X + Y + Z;
                if (sum <= 0) { return null; }
                return new Point(X / sum, Y / sum);
            }
        }
    }
}
