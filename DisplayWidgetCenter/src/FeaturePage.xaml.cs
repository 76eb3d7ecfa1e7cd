using System.Windows.Controls;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// The page MainWindow.NavigateToView shows for the Virtual Screen, Spatial Screen and Game
    /// Assist tabs: it hosts the view its DynamicContentPageViewModel selects.
    /// </summary>
    public partial class FeaturePage : Page
    {
        public FeaturePage(DeviceContentSettings settings, string targetViewName)
        {
            InitializeComponent();
            DataContext = new DynamicContentPageViewModel(settings, targetViewName);
        }
    }
}
