/*
 * Drives the application settings page: it fills the update-mode, language and theme combo boxes
 * from the shared language dictionary and reads the monitor's language to preselect an entry. It
 * applies and saves theme choices, and runs the update flow: a 12-hour timer or a button starts an
 * MSI download, then a 2-second status timer advances through UpdateStep values until the app
 * closes or a timeout restores the page. The timers and the loading indicator are shared across
 * these paths. A separate path runs an external info tool and zips the log folder onto the
 * desktop.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Serilog;

#pragma warning disable CS0436

namespace DisplayWidgetCenter
{
    public partial class ApplicationSettings : BasePage
    {
        /// <summary>
        /// Progress stages of an update, compared against appUpdate.UpdateStatus after a uint cast,
        /// so the numeric order 0 to 6 must stay in step with whatever sets that status.
        /// </summary>
        public enum UpdateStep
        {
            Initial = 0,
            MsiDownloadReady,
            MsiDownloadDone,
            ExeDownloadReady,
            ExeDownloadDone,
            ExeExecuteReady,
            ExeExecuteDone
        }

        private MainWindow mainWindow;
        private LanguageManager languageManager = new LanguageManager();
        private VCPAPI vcpAPI = new VCPAPI();
        private AppUpdate appUpdate = new AppUpdate();
        private AppEvent appEvent = new AppEvent();
        private UserConfigClass userConfigClass = new UserConfigClass();
        /// <summary>
        /// Monitor handle that LoadLanguage queries; it must be set through SetPresentMonitor
        /// before a language read.
        /// </summary>
        private IntPtr hMonitor;
        /// <summary>
        /// Fires every 12 hours, as set in AutoUpdate_Procedure, to check for a newer version while
        /// the update mode is Auto.
        /// </summary>
        public System.Windows.Threading.DispatcherTimer UpdateTimer = new System.Windows.Threading.DispatcherTimer();
        /// <summary>
        /// Polls the update progress; UpdateStatusChecker handles each tick.
        /// </summary>
        public System.Windows.Threading.DispatcherTimer UpdateStatusTimer = new System.Windows.Threading.DispatcherTimer();
        /// <summary>
        /// Counts status ticks toward the timeout in UpdateStatusChecker; it is reset only on
        /// completion or timeout.
        /// </summary>
        private uint updateTimeOutCounter = 0;

        /// <summary>
        /// Set to true when a manual theme choice is restored after the page was locked to ROG for
        /// a LightBar device.
        /// </summary>
        public static bool IsManualThemeSetBackFromLightBar = false;
        #region  Init
        /// <summary>
        /// The base constructor has already merged the language dictionary, which
        /// SetComboBoxLanguage relies on for its localized strings. InitializeComponent must run
        /// first because every later step touches named controls.
        /// </summary>
        public ApplicationSettings(MainWindow mainWin)
        {
            this.mainWindow = mainWin;
            this.InitializeComponent();
            this.AutoUpdate_Procedure();
            this.SetComboBoxLanguage();
            this.SetLoadingStyle(false);
        }

        public void InitialThemeMode()
        {
            // A negative saved index means no saved theme choice, so the combo keeps its current
            // selection.
            if (UserVariables.UThemeIndex >= 0)
            {
                // ThemeByModel is set before SelectedIndex because changing the selection raises
                // Theme_SelectionChanged, which reads it.
                MainWindow.ThemeByModel = UserVariables.UAutoTheme;
                ThemeCombo.SelectedIndex = UserVariables.UThemeIndex;
            }
        }

        #endregion

        #region  UI setting

        public void SetTimerStatus(bool isEnable)
        {
            if (isEnable)
            {
                // The periodic check only runs in Auto mode (index 0); Manual mode leaves the
                // timer stopped.
                if (UpdateCombo.SelectedIndex == 0)
                {
                    UpdateTimer.Start();
                }
            }
            else
            {
                UpdateTimer.Stop();
                UpdateStatusTimer.Stop();
            }
        }

        public void SetSupportStatus(bool isSupport)
        {
            if (isSupport)
            {
                // Forces Manual mode, which raises Update_SelectionChanged once first init is
                // over. A false argument changes nothing.
                UpdateCombo.SelectedIndex = 1;
                LanguageCombo.IsEnabled = true;
                this.LoadLanguage();
            }
        }

        public void SetLoadingStyle(bool isVisible)
        {
            if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
            {
                if (isVisible)
                {
                    Loading.Visibility = Visibility.Visible;
                }
                else
                {
                    Loading.Visibility = Visibility.Hidden;
                }
                STDLoading.Visibility = Visibility.Hidden;
                ProArtLoading.Visibility = Visibility.Hidden;
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
            {
                if (isVisible)
                {
                    STDLoading.Visibility = Visibility.Visible;
                }
                else
                {
                    STDLoading.Visibility = Visibility.Hidden;
                }
                Loading.Visibility = Visibility.Hidden;
                ProArtLoading.Visibility = Visibility.Hidden;
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
            {
                if (isVisible)
                {
                    ProArtLoading.Visibility = Visibility.Visible;
                }
                else
                {
                    ProArtLoading.Visibility = Visibility.Hidden;
                }
                Loading.Visibility = Visibility.Hidden;
                STDLoading.Visibility = Visibility.Hidden;
            }
        }

        public void LoadLanguage()
        {
            bool bResult;
            uint uCLIndex = 0;
            uint maxLang = 0;

            // Up to four attempts, each waiting longer: the monitor's base delay plus 0, 50, 100
            // and then 150 ms. The loop stops at the first successful read.
            for (int retryTime = 0; retryTime <= 3; retryTime++)
            {
                Thread.Sleep(MainWindow.PresentMonitor.Delay_Time + (50 * retryTime));
                bResult = vcpAPI.GetLanguage(hMonitor, ref uCLIndex, ref maxLang);
                if (true == bResult)
                {
                    break;
                }
            }

            // Maps the monitor's language code to a position in the list built by
            // SetComboBoxLanguage. For example, code 2 selects index 0, the first entry, and code
            // 1 selects index 15. Unlisted codes, and 0 left by four failed reads, also fall to
            // index 0.
            switch (uCLIndex)
            {
                case 1:
                    LanguageCombo.SelectedIndex = 15;
                    break;
                case 2:
                    LanguageCombo.SelectedIndex = 0;
                    break;
                case 3:
                    LanguageCombo.SelectedIndex = 1;
                    break;
                case 4:
                    LanguageCombo.SelectedIndex = 2;
                    break;
                case 5:
                    LanguageCombo.SelectedIndex = 4;
                    break;
                case 6:
                    LanguageCombo.SelectedIndex = 16;
                    break;
                case 7:
                    LanguageCombo.SelectedIndex = 17;
                    break;
                case 8:
                    LanguageCombo.SelectedIndex = 12;
                    break;
                case 9:
                    LanguageCombo.SelectedIndex = 6;
                    break;
                case 10:
                    LanguageCombo.SelectedIndex = 3;
                    break;
                case 12:
                    LanguageCombo.SelectedIndex = 13;
                    break;
                case 13:
                    LanguageCombo.SelectedIndex = 14;
                    break;
                case 17:
                    LanguageCombo.SelectedIndex = 9;
                    break;
                case 18:
                    LanguageCombo.SelectedIndex = 8;
                    break;
                case 20:
                    LanguageCombo.SelectedIndex = 5;
                    break;
                case 26:
                    LanguageCombo.SelectedIndex = 10;
                    break;
                case 30:
                    LanguageCombo.SelectedIndex = 7;
                    break;
                case 31:
                    LanguageCombo.SelectedIndex = 11;
                    break;
                case 35:
                    LanguageCombo.SelectedIndex = 19;
                    break;
                case 36:
                    LanguageCombo.SelectedIndex = 20;
                    break;
                case 37:
                    LanguageCombo.SelectedIndex = 22;
                    break;
                case 38:
                    LanguageCombo.SelectedIndex = 18;
                    break;
                case 39:
                    LanguageCombo.SelectedIndex = 21;
                    break;
                default:
                    LanguageCombo.SelectedIndex = 0;
                    break;
            }
        }

        private void SetComboBoxLanguage()
        {
            // Rebuilds all three combo lists so their text follows the current language
            // dictionary.
            IList<string> itemUpdate = new List<string>();
            IList<string> itemSource = new List<string>();
            IList<string> itemTheme = new List<string>();
            string str = null;
            int oriThemeIndex = 0;
            int oriLanguageIndex = 0;
            int oriUpdateIndex = 0;

            // The current selections are saved first, because a new ItemsSource clears the
            // selection; each index is put back after its list is replaced.
            oriThemeIndex = ThemeCombo.SelectedIndex;
            oriLanguageIndex = LanguageCombo.SelectedIndex;
            oriUpdateIndex = UpdateCombo.SelectedIndex;

            itemUpdate.Clear();

            str = DeviceStatus.DeviceLanguageDictionary["AutoUpdate_String"] as string;
            itemUpdate.Add(str);
            str = DeviceStatus.DeviceLanguageDictionary["Manual_String"] as string;
            itemUpdate.Add(str);
            UpdateCombo.ItemsSource = itemUpdate;
            UpdateCombo.SelectedIndex = oriUpdateIndex;

            itemSource.Clear();
            // Language names stay in their own script and are not localized; their order is the
            // index space used by LoadLanguage and by
            // languageManager.GetResourceDictionaryByComBoBoxIndex.
            itemSource.Add("English");
            itemSource.Add("Français");
            itemSource.Add("Deutsch");
            itemSource.Add("Español");
            itemSource.Add("Italiano");
            itemSource.Add("Nederlands");
            itemSource.Add("Русский");
            itemSource.Add("Polski");
            itemSource.Add("Čeština");
            itemSource.Add("Hrvatski");
            itemSource.Add("Magyar");
            itemSource.Add("Română");
            itemSource.Add("Português");
            itemSource.Add("Türkçe");
            itemSource.Add("简体中文");
            itemSource.Add("繁體中文");
            itemSource.Add("日本語");
            itemSource.Add("한국어");
            itemSource.Add("فارسی");
            itemSource.Add("ไทย");
            itemSource.Add("Українська");
            itemSource.Add("Bahasa Indonesia");
            itemSource.Add("Tiếng Việt");
            LanguageCombo.ItemsSource = itemSource;
            LanguageCombo.SelectedIndex = oriLanguageIndex;

            // Theme order is 0 Auto, 1 Gaming (ROG), 2 Standard, 3 ProArt. It must match
            // GetThemeTypeName and the index checks in Theme_SelectionChanged.
            str = DeviceStatus.DeviceLanguageDictionary["AutoTheme_String"] as string;
            itemTheme.Add(str);
            str = DeviceStatus.DeviceLanguageDictionary["Gaming_String"] as string;
            itemTheme.Add(str);
            str = DeviceStatus.DeviceLanguageDictionary["STD_String"] as string;
            itemTheme.Add(str);
            itemTheme.Add("ProArt");
            ThemeCombo.ItemsSource = itemTheme;
            ThemeCombo.SelectedIndex = oriThemeIndex;
        }

        public void SetPresentMonitor(IntPtr monitor)
        {
            this.hMonitor = monitor;
        }

        public void PagePreNavigate(IntPtr displayPtr)
        {
            // The handle is stored before LoadLanguage because that method queries the monitor
            // through hMonitor.
            this.SetPresentMonitor(displayPtr);
            this.LoadLanguage();

            AppSettingsGrid.Visibility = Visibility.Visible;
            this.SetLoadingStyle(false);
        }

        public void SetThemeStyle()
        {
            // Each branch styles the label font, the Download and Update button heights, and the
            // combo text colors for one theme. Any other theme value leaves the current style
            // untouched.
            if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
            {
                //Color Setting ComboBox
                AppSettingsLabel.FontFamily = new FontFamily("SegoeUI");
                AppSettingsLabel.FontWeight = FontWeights.Bold;
                Download.Height = 32;
                Update.Height = 32;
                UpdateCombo.Foreground = new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString("#ffffff"));
                UpdateCombo.Background = new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString("#ffffff"));
                ThemeCombo.Foreground = new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString("#ffffff"));
                ThemeCombo.Background = new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString("#ffffff"));
                LanguageCombo.Foreground = new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString("#ffffff"));
                LanguageCombo.Background = new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString("#ffffff"));
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
            {
                //Color Setting ComboBox
                AppSettingsLabel.FontFamily = new FontFamily("SegoeUI");
                AppSettingsLabel.FontWeight = FontWeights.Bold;
                Download.Height = 36;
                Update.Height = 36;
                UpdateCombo.Foreground = new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString("#000000"));
                UpdateCombo.Background = new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString("#ffffff"));
                ThemeCombo.Foreground = new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString("#000000"));
                ThemeCombo.Background = new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString("#ffffff"));
                LanguageCombo.Foreground = new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString("#000000"));
                LanguageCombo.Background = new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString("#ffffff"));
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
            {
                //Color Setting ComboBox
                AppSettingsLabel.FontFamily = new FontFamily("CenturyGothicPro");
                AppSettingsLabel.FontWeight = FontWeights.Normal;
                Download.Height = 36;
                Update.Height = 36;
                UpdateCombo.Foreground = new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString("#ebebeb"));
                UpdateCombo.Background = new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString("#ffffff"));
                ThemeCombo.Foreground = new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString("#ebebeb"));
                ThemeCombo.Background = new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString("#ffffff"));
                LanguageCombo.Foreground = new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString("#ebebeb"));
                LanguageCombo.Background = new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString("#ffffff"));
            }
        }

        private string GetThemeTypeName(int index)
        {
            string resultStr = "";

            // Turns a theme combo index into the label sent with the app_theme count event; any
            // index outside 0 to 3, such as -1 when nothing is selected, yields "UnKnow".
            switch (index)
            {
                case 0: resultStr = "Auto"; break;
                case 1: resultStr = "ROG"; break;
                case 2: resultStr = "Standard"; break;
                case 3: resultStr = "ProArt"; break;
                default: resultStr = "UnKnow"; break;
            }

            return resultStr;
        }

        #endregion

        #region  button

        private void Language_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Merges the dictionary for the chosen language into this page's resources, then
            // rebuilds the localized combo lists and the version text, and asks the main window to
            // refresh every page.
            this.Resources.MergedDictionaries.Add(languageManager.GetResourceDictionaryByComBoBoxIndex(LanguageCombo.SelectedIndex));
            this.SetComboBoxLanguage();
            this.UpdateCurrentVersion();

            mainWindow.CallFromPage(MainWindow.ControlBehavior.ApplicationSettings, MainWindow.ControlBehavior.SetAllPagesUI, DeviceStatus.DeviceLanguageCode, null, true);
        }

        private void Theme_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // LightBar devices are locked to ROG, and the combo is disabled so the user cannot
            // change it.
            if (DeviceStatus.Series == ProductLine.LightBar)
            {
                DeviceStatus.DeviceTheme = ThemeStyle.ROG;
                mainWindow.SetAllThemeStyle();
                ThemeCombo.IsEnabled = false;
            }
            else
            {
                // A disabled combo here means the previous device was a LightBar, so the theme and
                // the auto flag saved by MainWindow are restored, and the combo is reselected to
                // match them.
                if (!ThemeCombo.IsEnabled)
                {
                    MainWindow.ThemeByModel = MainWindow.ThemeByModeBackup;
                    DeviceStatus.DeviceTheme = MainWindow.ThemeBackup;
                    ThemeCombo.IsEnabled = true;

                    if (MainWindow.ThemeByModel)
                    {
                        ThemeCombo.SelectedIndex = 0;
                    }
                    else
                    {
                        if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                        {
                            ThemeCombo.SelectedIndex = 1;
                        }
                        else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                        {
                            ThemeCombo.SelectedIndex = 2;
                        }
                        else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                        {
                            ThemeCombo.SelectedIndex = 3;
                        }

                        IsManualThemeSetBackFromLightBar = true;
                    }
                }

                // Index 0 (Auto) picks the theme from the product line: AiO or LightBar gives ROG,
                // ProArt gives ProArt, and every other line gives Standard. Indexes 1 to 3 choose
                // a fixed theme and turn model-based theming off.
                if (ThemeCombo.SelectedIndex == 0)
                {
                    MainWindow.ThemeByModel = false;
                    if ((DeviceStatus.Series == ProductLine.AiO) ||
                        (DeviceStatus.Series == ProductLine.LightBar))
                    {
                        DeviceStatus.DeviceTheme = ThemeStyle.ROG;
                    }
                    else if (DeviceStatus.Series == ProductLine.ProArt)
                    {
                        DeviceStatus.DeviceTheme = ThemeStyle.ProArt;
                    }
                    else
                    {
                        DeviceStatus.DeviceTheme = ThemeStyle.Standard;
                    }
                    MainWindow.ThemeByModel = true;
                }
                else if (ThemeCombo.SelectedIndex == 1)
                {
                    MainWindow.ThemeByModel = false;
                    DeviceStatus.DeviceTheme = ThemeStyle.ROG;
                }
                else if (ThemeCombo.SelectedIndex == 2)
                {
                    MainWindow.ThemeByModel = false;
                    DeviceStatus.DeviceTheme = ThemeStyle.Standard;
                }
                else if (ThemeCombo.SelectedIndex == 3)
                {
                    MainWindow.ThemeByModel = false;
                    DeviceStatus.DeviceTheme = ThemeStyle.ProArt;
                }
                #region Prevent UI reset
                // On the app's first start, any non-Auto selection is reverted to Auto.
                if((UserVariables.UIsAppFirstTimeStartUp==true) && (ThemeCombo.SelectedIndex != 0))
                {
                    ThemeCombo.SelectedIndex = 0;
                    MainWindow.ThemeByModel = true;
                }
                #endregion
                // Usage counting is skipped during first init and when no product line is known.
                // It records the chosen mode name and the resulting theme, for example "Auto" with
                // "ProArt" on a ProArt device.
                if (!mainWindow.IsFirstInit)
                {
                    if (DeviceStatus.Series != ProductLine.NONE)
                    {
                        string ThemeName = GetThemeTypeName(ThemeCombo.SelectedIndex);
                        appEvent.SendCountEvent(DateType.Month, "app_theme", ThemeName, DeviceStatus.DeviceTheme.ToString(), DeviceStatus.Series.ToString(), DeviceStatus.DeviceName, 1);
                    }
                }
                // The choice is saved to the user config before all pages restyle, so
                // InitialThemeMode can restore it on the next start.
                UserVariables.UAutoTheme = MainWindow.ThemeByModel;
                UserVariables.UThemeIndex = ThemeCombo.SelectedIndex;
                userConfigClass.SaveUserVariablesToUserConfig();
                mainWindow.SetAllThemeStyle();
            }
        }

        private void Update_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignored during first init so that restoring selections does not start a download.
            if (mainWindow.IsFirstInit)
            {
                return;
            }

            // Auto mode hides the manual Update controls. If a newer version is found, the
            // settings grid is hidden behind the loading indicator, status polling starts and the
            // download begins. The 12-hour timer is started whether or not an update was found.
            if (UpdateCombo.SelectedIndex == 0)
            {
                Update.Visibility = Visibility.Hidden;
                NewVersion.Visibility = Visibility.Hidden;
                if (appUpdate.CheckXmlVersion())
                {
                    SettingsControlGrid.Visibility = Visibility.Hidden;
                    SetLoadingStyle(true);
                    UpdateStatusTimer.Start();
                    StartToUpdate();
                }
                UpdateTimer.Start();
            }
            else if (UpdateCombo.SelectedIndex == 1)
            {
                // Manual mode stops the periodic check and shows either the new version number
                // with Update enabled, or the no-update text with Update disabled.
                UpdateTimer.Stop();
                Update.Visibility = Visibility.Visible;
                NewVersion.Visibility = Visibility.Visible;
                if (appUpdate.CheckXmlVersion())
                {
                    NewVersion.Content = NewVersionLabel1.Content + appUpdate.UpdateVersion;
                    Update.IsEnabled = true;
                }
                else
                {
                    NewVersion.Content = NewVersionLabel2.Content;
                    Update.IsEnabled = false;
                }
            }
        }

        private void Update_Click(object sender, RoutedEventArgs e)
        {
            // Follows the same steps as an automatic update, but is counted as a "Manual" update
            // event.
            appEvent.SendCountEvent(DateType.Month, "app_update", "AppUpdate", "Manual", "", "", 1);
            SettingsControlGrid.Visibility = Visibility.Hidden;
            SetLoadingStyle(true);
            UpdateStatusTimer.Start();
            StartToUpdate();
        }

        private void AutoUpdate_Procedure()
        {
            // 43200 seconds is 12 hours. The timer is only configured here; SetTimerStatus or
            // Update_SelectionChanged start it.
            UpdateTimer.Interval = TimeSpan.FromSeconds(43200);
            UpdateTimer.Tick += new EventHandler(AutoCheckUpdate);
        }

        private void AutoCheckUpdate(object sender, EventArgs e)
        {
            // The mode is checked again on each tick, so switching to Manual stops an update even
            // if a tick is already queued.
            if ((UpdateCombo.SelectedIndex == 0) &&
                (appUpdate.CheckXmlVersion()))
            {
                appEvent.SendCountEvent(DateType.Month, "app_update", "AppUpdate", "Auto", "", "", 1);
                SettingsControlGrid.Visibility = Visibility.Hidden;
                SetLoadingStyle(true);
                UpdateStatusTimer.Start();
                StartToUpdate();
            }
        }

        private void StartToUpdate()
        {
            try
            {
                // Only the MSI download starts here; UpdateStatusChecker moves on to the EXE step
                // once the status reaches MsiDownloadDone. An exception is logged, and the status
                // timer, already running, ends the attempt through its timeout.
                appUpdate.DownloadSetupForMsi(appUpdate.DUrl);
            }
            catch 
            { 
                Log.Error("[DisplayWidgetCenter::StartToUpdate] Crash");
            }
        }

        /// <summary>
        /// Update Page - Current Version
        /// </summary>
        public void UpdateCurrentVersion()
        {
            // Sets the same New Version text and Update button state as Manual mode in
            // Update_SelectionChanged.
            if (appUpdate.CheckXmlVersion())
            {
                NewVersion.Content = NewVersionLabel1.Content + appUpdate.UpdateVersion;
                Update.IsEnabled = true;
            }
            else
            {
                NewVersion.Content = NewVersionLabel2.Content;
                Update.IsEnabled = false;
            }

            //Current Version
            Action vUpdate = () =>
            {
                AppVersion.Content = SelectUpdate.Content + "  " + appUpdate.CurrentVersion;
            };
            // Writes the current-version label through the dispatcher, so this part runs on the UI
            // thread.
            this.Dispatcher.Invoke(vUpdate);
        }

        public void UpdateStatusChecker_Procedure()
        {
            // The tick interval and the 10-tick limit in UpdateStatusChecker together set the
            // update timeout.
            UpdateStatusTimer.Interval = TimeSpan.FromSeconds(2); 
            UpdateStatusTimer.Tick += new EventHandler(UpdateStatusChecker);
        }

        private void UpdateStatusChecker(object sender, EventArgs e)
        {
            // Completion closes the main window and stops polling. After a finished MSI download,
            // the EXE download is started from the second URL.
            if (appUpdate.UpdateStatus == (uint)UpdateStep.ExeExecuteDone)
            {
                Log.Information("[DisplayWidgetCenter::UpdateDone] Update process Done, Close App");
                updateTimeOutCounter = 0;
                UpdateStatusTimer.Stop();
                mainWindow.Close();
            }
            else if (appUpdate.UpdateStatus == (uint)UpdateStep.MsiDownloadDone)
            {
                appUpdate.DownloadSetupForExe(appUpdate.ChinaDUrl);
            }

            // The counter is checked before it is incremented, so with a 2-second interval the
            // timeout fires on the 11th tick, about 22 seconds after polling starts. The timeout
            // resets the status to Initial, shows the settings grid again and deletes the setup
            // file.
            if (updateTimeOutCounter >= 10)
            {
                updateTimeOutCounter = 0;
                appUpdate.UpdateStatus = (uint)UpdateStep.Initial; // 0
                UpdateStatusTimer.Stop();
                SettingsControlGrid.Visibility = Visibility.Visible;
                SetLoadingStyle(false);
                
                Log.Information("[DisplayWidgetCenter::UpdateDone] Update Time Out !");
                appUpdate.DeleteSetupFile();
            }

            updateTimeOutCounter = updateTimeOutCounter + 1;
        }

        #endregion

        #region  Daq
        private void Download_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The tool is looked up in the process's current directory, not the application
                // base directory that CollectAndZipLogs uses.
                string folderPath = Path.Combine(Directory.GetCurrentDirectory(), "SystemInfoTool.exe");
                if (File.Exists(folderPath))
                {
                    // The UI is hidden behind the loading indicator until Process_Exited restores
                    // it.
                    Action action = new Action(() =>
                    {
                        SettingsControlGrid.Visibility = Visibility.Hidden;
                        SetLoadingStyle(true);
                    });
                    Dispatcher.Invoke(action);
                    // Exited is raised only because EnableRaisingEvents is true. Log collection
                    // and the completion window happen in Process_Exited.
                    Process proc = new Process()
                    {
                        StartInfo = { FileName = "SystemInfoTool.exe", Arguments = "-slient", WindowStyle = ProcessWindowStyle.Hidden },
                        EnableRaisingEvents = true
                    };
                    proc.Exited += new EventHandler(Process_Exited);
                    proc.StartInfo.CreateNoWindow = true;
                    proc.Start();
                    int resultCode = 1;
                    resultCode = proc.ExitCode;
                    Log.Information("[DisplayWidgetCenter::btnClose_Click] result: " + resultCode);
                    proc.Close();
                }
                else
                {
                    // When the tool is not found, a CompleteWindow is shown with the expected path
                    // instead.
                    CompleteWindow completeWindow = new CompleteWindow(true, false, folderPath, mainWindow.Height, mainWindow.Width,"")
                    {
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                        Owner = Application.Current.MainWindow
                    };
                    completeWindow.Show();
                }
            }
            catch
            {
            }
        }
        
        /// <summary>
        /// Process.Exited without a SynchronizingObject is raised on a thread-pool thread, so logs
        /// are zipped on that thread and the UI changes go through Dispatcher.Invoke.
        /// </summary>
        private void Process_Exited(object sender, EventArgs e)
        {
            CollectAndZipLogs();
            Action action = new Action(() =>
            {
                SettingsControlGrid.Visibility = Visibility.Visible;
                SetLoadingStyle(false);
                CompleteWindow completeWindow = new CompleteWindow(true, true, null, mainWindow.Height, mainWindow.Width,"")
                {
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    Owner = Application.Current.MainWindow
                };
                completeWindow.Show();
            });
            Dispatcher.Invoke(action);
        }
        
        private void CollectAndZipLogs()
        {
            try
            {
                // Files are staged under the application base directory in TempLogFolder, zipped
                // onto the desktop, and the staging folder is then removed. Any exception is
                // swallowed.
                string tempPath = System.AppDomain.CurrentDomain.BaseDirectory;
                string logFolderPath = Path.Combine(tempPath, "log");
                string tempLogFolderPath = Path.Combine(tempPath, "TempLogFolder");
                Directory.CreateDirectory(tempLogFolderPath);

                if (Directory.Exists(logFolderPath))
                {
                    string tempLogFolderPath2 = Path.Combine(tempLogFolderPath, "log");
                    Directory.CreateDirectory(tempLogFolderPath2);

                    // Top-level log files are copied here, because the loop below only copies
                    // files inside subdirectories.
                    foreach (string file in Directory.GetFiles(logFolderPath))
                    {
                        string dest = Path.Combine(tempLogFolderPath2, Path.GetFileName(file));
                        File.Copy(file, dest, true);
                    }

                    foreach (string subDir in Directory.GetDirectories(logFolderPath, "*", SearchOption.AllDirectories))
                    {
                        // Replacing the source prefix mirrors each nested folder under the staged
                        // log folder, at any depth.
                        string dest = subDir.Replace(logFolderPath, tempLogFolderPath2);
                        Directory.CreateDirectory(dest);

                        foreach (string file in Directory.GetFiles(subDir))
                        {
                            string destFile = Path.Combine(dest, Path.GetFileName(file));
                            File.Copy(file, destFile, true);
                        }
                    }
                }


                // A systemInfo.txt on the desktop is moved into the staging root, so it sits next
                // to the log folder inside the zip.
                string file2Path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "systemInfo.txt");
                if (File.Exists(file2Path))
                {
                    string destFile2 = Path.Combine(tempLogFolderPath, "systemInfo.txt");
                    File.Copy(file2Path, destFile2, true);
                    File.Delete(file2Path);
                }

                // The name holds the date in yyyyMMdd form, giving one zip per day; an existing
                // zip is deleted because ZipFile.CreateFromDirectory throws if the target file
                // already exists.
                string today = DateTime.Now.ToString("yyyyMMdd");
                string zipName = $"DisplayWidgetCenterLog_{today}.zip";
                string zipPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), zipName);

                if (File.Exists(zipPath))
                {
                    File.Delete(zipPath);
                }
                ZipFile.CreateFromDirectory(tempLogFolderPath, zipPath);
                Directory.Delete(tempLogFolderPath, true);
            }
            catch
            {
            }
        }
        #endregion
    }
}
