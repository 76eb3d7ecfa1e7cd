/*
 * Holds one primary display's position, resolution, ratio and identifiers, and turns them into a
 * physical-display layout entry placed at given coordinates.
 */
namespace DisplayWidgetCenter.VirtualScreenSettings
{
    internal sealed class PrimaryScreenMetadata
    {
        public int Left { get; set; }
        public int Top { get; set; }
        public int HRes { get; set; }
        public int VRes { get; set; }
        public int RatioWidth { get; set; }
        public int RatioHeight { get; set; }
        public int DisplayIndex { get; set; }
        public int DisplayId { get; set; }

        /// <summary>
        /// Width and Height take the ratio values, not the resolution; the arguments become X and
        /// Y, while Left and Top copy the stored values.
        /// </summary>
        public VirtualScreenLayoutEntry ToPhysicalDisplay(double x, double y) => new VirtualScreenLayoutEntry
        {
            Width = RatioWidth,
            Height = RatioHeight,
            X = x,
            Y = y,
            Left = Left,
            Top = Top,
            HRes = HRes,
            VRes = VRes,
            DisplayIndex = DisplayIndex,
            DisplayID = DisplayId,
            IsPhysicalDisplay = true,
        };
    }
}
