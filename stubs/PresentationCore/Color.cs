// Stand-in for WPF's PresentationCore under Mono: System.Windows.Media.Color, the one type of it
// that DisplayWidgetCenter.CalibrationReport.ReportData (through GamutVertices) uses. An sRGB
// colour of four 8-bit channels.
namespace System.Windows.Media
{
    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Color { A = a, R = r, G = g, B = b };
        }
    }
}
