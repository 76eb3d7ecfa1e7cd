// Stand-in for ScottPlot.WPF 4.x: the plot model. It takes the data area, the axis limits and the
// items the callers add, and draws nothing.
using System.Drawing;

namespace ScottPlot
{
    public class Plot
    {
        public Axis TopAxis { get; } = new Axis();
        public Axis BottomAxis { get; } = new Axis();
        public Axis LeftAxis { get; } = new Axis();
        public Axis RightAxis { get; } = new Axis();
        /// <summary>The primary horizontal axis, the bottom one.</summary>
        public Axis XAxis => BottomAxis;
        /// <summary>The primary vertical axis, the left one.</summary>
        public Axis YAxis => LeftAxis;

        public void Clear()
        {
        }

        public void ManualDataArea(PixelPadding padding)
        {
        }

        public void SetAxisLimits(double? xMin, double? xMax, double? yMin, double? yMax, int xAxisIndex, int yAxisIndex)
        {
        }

        public void XTicks(double[] positions, string[] labels)
        {
        }

        public void AddImage(Bitmap bitmap, double x, double y, double rotation, double scale, Alignment alignment)
        {
        }

        public void AddPolygon(double[] xs, double[] ys, Color? fillColor, double lineWidth, Color? lineColor)
        {
        }

        public void AddScatter(double[] xs, double[] ys, Color? color = null, float lineWidth = 1, float markerSize = 5,
                               MarkerShape markerShape = MarkerShape.filledCircle, LineStyle lineStyle = LineStyle.Solid, string label = null)
        {
        }

        public BarPlot AddBar(double[] values, double[] positions, Color? color)
        {
            return new BarPlot();
        }
    }
}
