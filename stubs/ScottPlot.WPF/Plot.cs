// Stand-in for ScottPlot.WPF 4.x: the plot model. It keeps the data area, the axis limits and the
// items added to it, and draws nothing.
using System.Collections.Generic;
using System.Drawing;

namespace ScottPlot
{
    public class Plot
    {
        public List<IPlottable> Plottables { get; } = new List<IPlottable>();
        public PixelPadding? DataAreaPadding { get; private set; }
        public double? XMin { get; private set; }
        public double? XMax { get; private set; }
        public double? YMin { get; private set; }
        public double? YMax { get; private set; }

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
            Plottables.Clear();
        }

        public void ManualDataArea(PixelPadding padding)
        {
            DataAreaPadding = padding;
        }

        /// <summary>Null leaves a limit as it was; only the primary axes (index 0) exist here.</summary>
        public void SetAxisLimits(double? xMin = null, double? xMax = null, double? yMin = null, double? yMax = null, int xAxisIndex = 0, int yAxisIndex = 0)
        {
            XMin = xMin ?? XMin;
            XMax = xMax ?? XMax;
            YMin = yMin ?? YMin;
            YMax = yMax ?? YMax;
        }

        public void XTicks(double[] positions, string[] labels)
        {
            XAxis.ManualTickPositions(positions, labels);
        }

        public ImagePlot AddImage(Bitmap bitmap, double x, double y, double rotation = 0, double scale = 1, Alignment alignment = Alignment.UpperLeft)
        {
            return Add(new ImagePlot { Bitmap = bitmap, X = x, Y = y, Rotation = rotation, Scale = scale, Alignment = alignment });
        }

        public PolygonPlot AddPolygon(double[] xs, double[] ys, Color? fillColor = null, double lineWidth = 0, Color? lineColor = null)
        {
            return Add(new PolygonPlot { Xs = xs, Ys = ys, FillColor = fillColor, LineWidth = lineWidth, LineColor = lineColor });
        }

        public ScatterPlot AddScatter(double[] xs, double[] ys, Color? color = null, float lineWidth = 1, float markerSize = 5,
                                      MarkerShape markerShape = MarkerShape.filledCircle, LineStyle lineStyle = LineStyle.Solid, string label = null)
        {
            return Add(new ScatterPlot
            {
                Xs = xs, Ys = ys, Color = color, LineWidth = lineWidth, MarkerSize = markerSize,
                MarkerShape = markerShape, LineStyle = lineStyle, Label = label,
            });
        }

        public BarPlot AddBar(double[] values, double[] positions, Color? color = null)
        {
            return Add(new BarPlot { Values = values, Positions = positions, FillColor = color });
        }

        private T Add<T>(T plottable) where T : IPlottable
        {
            Plottables.Add(plottable);
            return plottable;
        }
    }
}
