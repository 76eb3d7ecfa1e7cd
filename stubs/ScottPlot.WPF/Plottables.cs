// Stand-in for ScottPlot.WPF 4.x: the bar series AddBar returns. It takes the border colour the
// caller sets and draws nothing.
using System.Drawing;

namespace ScottPlot
{
    public class BarPlot
    {
        public Color BorderColor { set { } }
    }
}
