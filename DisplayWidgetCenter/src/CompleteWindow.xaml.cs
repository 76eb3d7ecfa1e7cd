#nullable enable
using System.Windows;
using System.Windows.Controls;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// One-button message popup. isSuccess picks the title: the completed text, or the failed
    /// text when isFailed is set (a plain notice has neither). The third argument is a folder or
    /// file path shown after the message, or a handler run when the button is clicked; the last is
    /// a title that replaces the default, or a Grid the caller dims while the popup is open.
    /// </summary>
    public partial class CompleteWindow : Window
    {
        private readonly Grid? _dimmedGrid;

        public CompleteWindow(bool isSuccess, bool isResult, object? pathOrHandler, double mainHeight, double mainWidth, string content = "", object? titleOrGrid = null)
        {
            InitializeComponent();
            LanguageManager.ApplyLanguageDictionary(Resources.MergedDictionaries, DeviceStatus.DeviceLanguageDictionary);
            MaxWidth = mainWidth > 0 ? mainWidth : double.PositiveInfinity;
            MaxHeight = mainHeight > 0 ? mainHeight : double.PositiveInfinity;

            string? title = titleOrGrid as string;
            if (string.IsNullOrEmpty(title) && isResult)
                title = LookUp(isSuccess ? "Complete_String" : "Failed_String");
            TitleText.Text = title ?? "";
            TitleText.Visibility = string.IsNullOrEmpty(TitleText.Text) ? Visibility.Collapsed : Visibility.Visible;

            if (pathOrHandler is string path && path.Length > 0)
                content = string.IsNullOrEmpty(content) ? path : content + " " + path;
            ContentText.Text = content ?? "";

            if (pathOrHandler is RoutedEventHandler handler)
                ButtonConfirm.Click += handler;

            _dimmedGrid = titleOrGrid as Grid;
            if (_dimmedGrid != null)
            {
                _dimmedGrid.Opacity = 0.5;
                Closed += (_, __) => _dimmedGrid.Opacity = 1.0;
            }
        }

        private string? LookUp(string key) => DeviceStatus.DeviceLanguageDictionary?[key] as string;

        private void ButtonConfirm_Click(object sender, RoutedEventArgs e) => Close();
    }
}
