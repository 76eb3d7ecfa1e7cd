using ScottPlot;
using System.Windows;
using System.Windows.Controls;

namespace DisplayWidgetCenter.CalibrationReport
{
    /// <summary>
    /// Interaction logic for ScottTest.xaml
    /// </summary>
    public partial class ScottTest : UserControl
    {
        public ScottTest()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This runs on every Loaded event, so loading the control again adds another scatter.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            {
                // Plot an arbitrary set of Y values
                double[] dataX = new double[] { 1, 2, 3, 4, 5 };
                double[] dataY = new double[] { 1, 4, 9, 16, 25 };
                // AddScatter only adds to the plot; Refresh redraws the control.
                plot1.Plot.AddScatter(dataX, dataY);

                // Update the plot
                plot1.Refresh();
            }
        }
    }
}
