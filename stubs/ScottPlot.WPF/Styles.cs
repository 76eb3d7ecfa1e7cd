// Stand-in for ScottPlot.WPF 4.x: the padding, line, marker and alignment settings the callers pass.
namespace ScottPlot
{
    /// <summary>Space in pixels between the control's edges and the data area.</summary>
    public struct PixelPadding
    {
        public float Left { get; }
        public float Right { get; }
        public float Top { get; }
        public float Bottom { get; }

        /// <summary>Order as the callers use it: left, right, top (room for rotated labels), bottom.</summary>
        public PixelPadding(float left, float right, float top, float bottom)
        {
            Left = left;
            Right = right;
            Top = top;
            Bottom = bottom;
        }
    }

    public enum LineStyle { None, Solid, Dash, Dot, Custom }

    public static class LineStylePatterns
    {
        /// <summary>On/off dash lengths used by LineStyle.Custom.</summary>
        public static float[] Custom { get; set; } = { 1f, 1f };
    }

    public enum MarkerShape { none, filledCircle }

    public enum Alignment { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
}
