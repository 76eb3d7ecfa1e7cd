using System.Windows;
using System.Windows.Controls;

namespace DisplayWidgetCenter.GameAssistSettings
{
    /// <summary>
    /// The game assist view FeaturePage shows ("GameAssistSettings"): it hosts FreeTrackerView and
    /// AdtUdpOutputView over one FreeLookSettingViewModel, which loads with the view and stops its
    /// preview and hotkey when the view unloads.
    /// </summary>
    public partial class GameAssistSettingsContent : UserControl
    {
        private readonly FreeLookSettingViewModel _viewModel = new FreeLookSettingViewModel();

        public GameAssistSettingsContent()
        {
            InitializeComponent();
            DataContext = _viewModel;
        }

        private async void UserControl_Loaded(object sender, RoutedEventArgs e) => await _viewModel.LoadAsync();

        private void UserControl_Unloaded(object sender, RoutedEventArgs e) => _viewModel.OnPageUnloaded();
    }
}
