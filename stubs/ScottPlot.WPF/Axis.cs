// Stand-in for ScottPlot.WPF 4.x: one plot axis. It takes the colours, grid and tick settings the
// callers give and draws nothing.
using System.Drawing;

namespace ScottPlot
{
    public class Axis
    {
        public void Color(Color color)
        {
        }

        public void MajorGrid(bool? enable, Color? color, float? lineWidth, LineStyle? lineStyle)
        {
        }

        public void MinorGrid(bool? enable, Color? color, float? lineWidth, LineStyle? lineStyle, bool? logScale)
        {
        }

        public void ManualTickPositions(double[] positions, string[] labels)
        {
        }

        public void ManualTickSpacing(double spacing)
        {
        }

        public void TickMarkColor(Color color)
        {
        }

        public void TickLabelStyle(Color? color, string fontName, float? fontSize, bool? fontBold, float? rotation)
        {
        }
    }
}
