using System.Windows.Media;

namespace DisplayWidgetCenter.CalibrationReport
{
    /// <summary>
    /// The three measured primaries of one mode, with the name and colour it is drawn with.
    /// </summary>
    public class GamutVertices
    {
        /// <summary>
        /// Takes nine values: red X, Y, Z, then green X, Y, Z, then blue X, Y, Z.
        /// </summary>
        public GamutVertices(double[] xyz)
        {
            Red = new MeasureData(255, 0, 0, xyz[0], xyz[1], xyz[2], 0);
            Green = new MeasureData(0, 255, 0, xyz[3], xyz[4], xyz[5], 0);
            Blue = new MeasureData(0, 0, 255, xyz[6], xyz[7], xyz[8], 0);
        }

        public MeasureData Red { get; }
        public MeasureData Green { get; }
        public MeasureData Blue { get; }
        public string Text { get; set; } = string.Empty;
        public Color BrushColor { get; set; }
    }
}
