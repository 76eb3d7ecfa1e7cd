// Stand-in for ScottPlot.WPF 4.x: the padding, line, marker and alignment settings the callers pass.
namespace ScottPlot
{
    /// <summary>Space in pixels between the control's edges and the data area.</summary>
    public struct PixelPadding
    {
        /// <summary>Order as the callers use it: left, right, top (room for rotated labels), bottom.</summary>
        public PixelPadding(float left, float right, float top, float bottom)
        {
        }
    }

    public enum LineStyle { Solid, Custom }

    public static class LineStylePatterns
    {
        /// <summary>On/off dash lengths used by LineStyle.Custom.</summary>
        public static float[] Custom { set { } }
    }

    public enum MarkerShape { filledCircle }

    public enum Alignment { LowerLeft }
}
