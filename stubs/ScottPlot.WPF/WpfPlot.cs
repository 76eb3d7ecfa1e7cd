// Stand-in for ScottPlot.WPF 4.x: the WPF chart control. A bare control that holds a Plot and its
// settings; Refresh only asks WPF to redraw, nothing is rendered.
using System.Windows.Controls;

namespace ScottPlot
{
    public class WpfPlot : UserControl
    {
        public Plot Plot { get; } = new Plot();

        public Configuration Configuration { get; } = new Configuration();

        public void Refresh()
        {
            InvalidateVisual();
        }
    }

    public class Configuration
    {
        public bool DpiStretch { set { } }
    }
}
