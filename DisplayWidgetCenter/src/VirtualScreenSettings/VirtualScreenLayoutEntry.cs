/*
 * Flat record of one screen in a virtual screen layout: integer size, fractional X/Y, integer
 * Left/Top and resolution, display index and ID, and a physical-display flag.
 */
namespace DisplayWidgetCenter.VirtualScreenSettings
{
    internal sealed class VirtualScreenLayoutEntry
    {
        public int Width { get; set; }

        public int Height { get; set; }

        public double X { get; set; }

        public double Y { get; set; }

        public int Left { get; set; }

        public int Top { get; set; }

        public int HRes { get; set; }

        public int VRes { get; set; }

        public int DisplayIndex { get; set; }

        public int DisplayID { get; set; }

        public bool IsPhysicalDisplay { get; set; }
    }
}
