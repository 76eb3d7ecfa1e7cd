// Stand-in for ScottPlot.WPF 4.x: the items a Plot holds (image, polygon, scatter, bar). Each only
// keeps the data and style it was added with.
using System.Drawing;

namespace ScottPlot
{
    public interface IPlottable { }

    public class ImagePlot : IPlottable
    {
        public Bitmap Bitmap { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Rotation { get; set; }
        public double Scale { get; set; }
        public Alignment Alignment { get; set; }
    }

    public class PolygonPlot : IPlottable
    {
        public double[] Xs { get; set; }
        public double[] Ys { get; set; }
        public Color? FillColor { get; set; }
        public double LineWidth { get; set; }
        public Color? LineColor { get; set; }
    }

    public class ScatterPlot : IPlottable
    {
        public double[] Xs { get; set; }
        public double[] Ys { get; set; }
        public Color? Color { get; set; }
        public float LineWidth { get; set; }
        public float MarkerSize { get; set; }
        public MarkerShape MarkerShape { get; set; }
        public LineStyle LineStyle { get; set; }
        public string Label { get; set; }
    }

    public class BarPlot : IPlottable
    {
        public double[] Values { get; set; }
        public double[] Positions { get; set; }
        public Color? FillColor { get; set; }
        public Color BorderColor { get; set; }
    }
}
