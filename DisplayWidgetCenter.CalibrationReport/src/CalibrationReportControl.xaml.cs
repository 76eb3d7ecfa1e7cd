using System.Windows;
using System.Windows.Controls;

namespace DisplayWidgetCenter.CalibrationReport
{
    /// <summary>
    /// Interaction logic for CalibrationReportControl.xaml
    /// </summary>
    public partial class CalibrationReportControl : UserControl
    {
        public ReportData ReportData
        {
            get { return (ReportData)GetValue(ReportDataProperty); }
            set { SetValue(ReportDataProperty, value); }
        }

        public CalibrationReportControl()
        {
            InitializeComponent();
            // Bindings in the XAML resolve against this control itself through its root element,
            // so a DataContext set by the parent is still inherited by the control.
            var root = this.Content as FrameworkElement;
            if (root != null) root.DataContext = this;
        }

        /// <summary>
        /// Registered with no default value and no change callback, so setting ReportData stores
        /// the value and triggers nothing else.
        /// </summary>
        private static readonly DependencyProperty ReportDataProperty =
            DependencyProperty.Register("ReportData", typeof(ReportData), typeof(CalibrationReportControl), null);
    }
}
