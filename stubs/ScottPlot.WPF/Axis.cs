// Stand-in for ScottPlot.WPF 4.x: one plot axis. It keeps the colours, grid and tick settings it
// is given, and draws nothing.
using System.Drawing;

namespace ScottPlot
{
    public class Axis
    {
        public Color? AxisColor { get; private set; }
        public bool MajorGridVisible { get; private set; } = true;
        public Color? MajorGridColor { get; private set; }
        public float? MajorGridWidth { get; private set; }
        public LineStyle? MajorGridStyle { get; private set; }
        public bool MinorGridVisible { get; private set; }
        public double[] TickPositions { get; private set; }
        public string[] TickLabels { get; private set; }
        public double? TickSpacing { get; private set; }
        public Color? TickMarkColour { get; private set; }
        public Color? TickLabelColor { get; private set; }
        public string TickLabelFont { get; private set; }
        public float? TickLabelSize { get; private set; }
        public float? TickLabelRotation { get; private set; }

        public void Color(Color color)
        {
            AxisColor = color;
        }

        /// <summary>Each null argument leaves that setting as it was.</summary>
        public void MajorGrid(bool? enable = null, Color? color = null, float? lineWidth = null, LineStyle? lineStyle = null)
        {
            MajorGridVisible = enable ?? MajorGridVisible;
            MajorGridColor = color ?? MajorGridColor;
            MajorGridWidth = lineWidth ?? MajorGridWidth;
            MajorGridStyle = lineStyle ?? MajorGridStyle;
        }

        public void MinorGrid(bool? enable = null, Color? color = null, float? lineWidth = null, LineStyle? lineStyle = null, bool? logScale = null)
        {
            MinorGridVisible = enable ?? MinorGridVisible;
        }

        public void ManualTickPositions(double[] positions, string[] labels)
        {
            TickPositions = positions;
            TickLabels = labels;
        }

        public void ManualTickSpacing(double spacing)
        {
            TickSpacing = spacing;
        }

        public void TickMarkColor(Color color)
        {
            TickMarkColour = color;
        }

        public void TickLabelStyle(Color? color = null, string fontName = null, float? fontSize = null, bool? fontBold = null, float? rotation = null)
        {
            TickLabelColor = color ?? TickLabelColor;
            TickLabelFont = fontName ?? TickLabelFont;
            TickLabelSize = fontSize ?? TickLabelSize;
            TickLabelRotation = rotation ?? TickLabelRotation;
        }
    }
}
