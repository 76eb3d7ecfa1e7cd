/*
 * Code-behind for a XAML-defined calibration report page; the constructor builds its controls
 * through InitializeComponent.
 */
using System.Net.Http;
using System.IO.Compression;
using System.Windows;
using System.Windows.Controls;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Interaction logic for CalibrationReport.xaml
    /// </summary>
    public partial class ScreenCalibrationReportPage
    {
        public ScreenCalibrationReportPage()
        {
            InitializeComponent();
        }

        public void ShowReport()
        {
        }
    }
}
