#nullable enable
using System.Windows;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Progress popup for a download (AI engine, firmware, calibration tool, voice control, app
    /// update, or a manual one with its own title). Step 1: nothing to download; step 2: the
    /// download with its progress bar; step 3: done. A failure shows its message and a close button.
    /// </summary>
    public partial class EngineUpdateWindow : Window
    {
        public DeviceInfoWindow.DownloadType DownloadType { get; }

        public EngineUpdateWindow(double mainHeight, double mainWidth, DeviceInfoWindow.DownloadType downloadType, string? title = null)
        {
            InitializeComponent();
            LanguageManager.ApplyLanguageDictionary(Resources.MergedDictionaries, DeviceStatus.DeviceLanguageDictionary);
            DownloadType = downloadType;
            MaxWidth = mainWidth > 0 ? mainWidth : double.PositiveInfinity;
            MaxHeight = mainHeight > 0 ? mainHeight : double.PositiveInfinity;
            if (title != null)
                TitleText.Text = title;
            else
                TitleText.SetResourceReference(System.Windows.Controls.TextBlock.TextProperty, "EngineUpdateTitle_String");
        }

        public void SetStepGrid(int step)
        {
            Step1Grid.Visibility = step == 1 ? Visibility.Visible : Visibility.Collapsed;
            Step2Grid.Visibility = step == 2 ? Visibility.Visible : Visibility.Collapsed;
            Step3Grid.Visibility = step == 3 ? Visibility.Visible : Visibility.Collapsed;
            FailedGrid.Visibility = Visibility.Collapsed;
            // Steps 1 (nothing to download) and 3 (done) wait for the user; step 2 is in progress.
            ButtonClose.Visibility = step != 2 ? Visibility.Visible : Visibility.Collapsed;
        }

        public void SetFailedMessage(string? message = null)
        {
            Step1Grid.Visibility = Step2Grid.Visibility = Step3Grid.Visibility = Visibility.Collapsed;
            FailedGrid.Visibility = Visibility.Visible;
            if (!string.IsNullOrEmpty(message))
                FailedText.Text = message;
            ButtonClose.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The downloads report from worker threads, so this and UpdateProgressBarUI run on the
        /// window's own dispatcher.
        /// </summary>
        public void SyncProgressBarMaxValue(double value)
        {
            Dispatcher.Invoke(() =>
            {
                DownloadProgressBar.Maximum = value > 0 ? value : 100;
                DownloadProgressBar.Value = 0;
            });
        }

        public void UpdateProgressBarUI(double value) => Dispatcher.Invoke(() => DownloadProgressBar.Value = value);

        /// <summary>
        /// true: the downloading text; false: the installing text, once the file is down.
        /// </summary>
        public void SetProgressBarString(bool isDownloading)
            => ProgressText.SetResourceReference(System.Windows.Controls.TextBlock.TextProperty,
                isDownloading ? "EngineUpdateDownloading_String" : "EngineUpdateInstalling_String");

        private void ButtonClose_Click(object sender, RoutedEventArgs e) => Close();
    }
}
