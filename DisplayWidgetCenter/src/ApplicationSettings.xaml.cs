/*
 * Drives a settings page where the update mode, on-screen language, color theme and auto-launch
 * are chosen, and where a diagnostics ZIP can be collected. Choices are read from and written to
 * UserVariables, the theme is also saved through UserConfigClass, and changes are applied app-wide
 * through MainWindow and the static DeviceStatus state that other pages read. The constructor sets
 * up a daily update timer and fills the combo boxes; PagePreNavigate must then supply the monitor
 * handle before the monitor's language can be read over VCP. An update runs from a selection,
 * button or timer tick through a confirmation dialog, a progress window, download, install and
 * process end. Log collection runs an external tool on a worker thread, then zips files on the UI
 * thread.
 */
using DisplayWidgetCenter;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace DisplayWidgetCenter
{
    public partial class ApplicationSettings : BasePage
    {
        /// <summary>
        /// Owning window. Its size places the dialogs, its IsFirstInit flag mutes several handlers,
        /// and CallFromPage and SetAllThemeStyle push changes to every page.
        /// </summary>
        private MainWindow mainWindow;

        /// <summary>
        /// Fires AutoCheckUpdate once a day after AutoUpdate_Procedure sets it up. It is started
        /// only when the update combo is on automatic (index 0).
        /// </summary>
        public DispatcherTimer UpdateTimer = new DispatcherTimer();
        private VCPAPI vcpAPI = new VCPAPI();
        /// <summary>
        /// Created in the constructor with this page passed in, before InitializeComponent runs, so
        /// it exists before any combo handler can use it.
        /// </summary>
        private AppUpdate appUpdate;
        private AppEvent appEvent = new AppEvent();
        /// <summary>
        /// Progress window for an app update. It stays null until a confirmed update opens it, and
        /// the progress forwarding methods do nothing while it is null.
        /// </summary>
        private EngineUpdateWindow appUpdateWindow;

        /// <summary>
        /// Display handle set by SetPresentMonitor. LoadLanguage reads the monitor's language
        /// through it, so it must be set before that call.
        /// </summary>
        private IntPtr hMonitor;

        /// <summary>
        /// When true, Theme_SelectionChanged skips sending its theme usage event.
        /// </summary>
        public bool IsSetThemeByModel = false;

        /// <summary>
        /// Shared flag set when a manual theme is restored after the combo had been locked for a
        /// LightBar or Glasses device. This page only ever sets it to true.
        /// </summary>
        public static bool IsManualThemeSetBackFromLightBar = false;

        private LanguageManager languageManager = new LanguageManager();

        UserConfigClass userConfigClass = new UserConfigClass();
        AutoLaunchManager autoLaunchManager = new AutoLaunchManager();

        /// <summary>
        /// Order matters here. appUpdate gets this page before the controls exist, and
        /// InitializeComponent builds the controls the remaining calls touch. The timer is then
        /// configured but not started, the combo lists are filled, the spinners are hidden and the
        /// auto-launch box mirrors the stored setting.
        /// </summary>
        public ApplicationSettings(MainWindow mainWin)
        {
            mainWindow = mainWin;
            appUpdate = new AppUpdate(this);
            this.InitializeComponent();
            
            AutoUpdate_Procedure();
            SetComboBoxLanguage();
            SetLoadingStyle(false);
            GetSetLauncherStatus();
        }

        /// <summary>
        /// Restores the stored theme choice only when UThemeIndex is zero or more; a negative index
        /// leaves the combo and ThemeByModel untouched. Assigning SelectedIndex raises the combo's
        /// SelectionChanged event when the index actually changes.
        /// </summary>
        public void InitialThemeMode()
        {
            if (UserVariables.UThemeIndex >= 0)
            {
                MainWindow.ThemeByModel = UserVariables.UAutoTheme;
                this.ThemeCombo.SelectedIndex = UserVariables.UThemeIndex;
            }
        }

        private void GetSetLauncherStatus()
        {
            this.AutoLaunchCB.IsChecked = UserVariables.UIsEnableLauncher;
        }

        /// <summary>
        /// Maps the stored auto-update flag to the update combo index: true gives 0 (automatic) and
        /// false gives 1 (manual), matching the order of list1 in SetComboBoxLanguage.
        /// </summary>
        private int GetUpdateComboIndex()
        {
            if (UserVariables.UIsAutoUpdateApp)
                return 0;
            else
                return 1;
        }

        /// <summary>
        /// Starts the daily timer only when asked to and the combo is on automatic. Every other
        /// case, including a false argument, stops it.
        /// </summary>
        public void SetTimerStatus(bool isEnable)
        {
            if (isEnable && this.UpdateCombo.SelectedIndex == 0)
                UpdateTimer.Start();
            else
                UpdateTimer.Stop();
        }

        /// <summary>
        /// Does nothing when isSupport is false. Otherwise it fills in the update mode if none is
        /// selected yet, unlocks the language combo and reads the monitor's current language.
        /// </summary>
        public void SetSupportStatus(bool isSupport)
        {
            if (isSupport == true)
            {
                if (this.UpdateCombo.SelectedIndex < 0)
                {
                    this.UpdateCombo.SelectedIndex = GetUpdateComboIndex();
                }
                this.LanguageCombo.IsEnabled = true;
                LoadLanguage();
            }
        }

        /// <summary>
        /// All three spinners are hidden first, so at most one is ever visible. With isVisible
        /// true, the spinner matching DeviceStatus.DeviceTheme is shown; a theme other than ROG,
        /// Standard or ProArt leaves all of them hidden.
        /// </summary>
        public void SetLoadingStyle(bool isVisible)
        {
            Loading.Visibility = System.Windows.Visibility.Hidden;
            STDLoading.Visibility = System.Windows.Visibility.Hidden;
            ProArtLoading.Visibility = System.Windows.Visibility.Hidden;

            if (isVisible)
            {
                if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                    this.Loading.Visibility = System.Windows.Visibility.Visible;
                else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                    this.STDLoading.Visibility = System.Windows.Visibility.Visible;
                else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                    this.ProArtLoading.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// Reads the monitor's language over VCP and selects the matching entry of LanguageCombo.
        /// Devices with no series, LightBar devices and Glasses return at once and keep the current
        /// selection.
        /// </summary>
        public void LoadLanguage()
        {
            uint language = (uint)0, languageBackup = (uint)0;

            if (DeviceStatus.Series == ProductLine.NONE || DeviceStatus.Series == ProductLine.LightBar || DeviceStatus.Series == ProductLine.Glasses)
                return;

            // Makes up to four attempts (count 0 to 3). It pauses Delay_Time before each retry but
            // not before the first, and stops at the first success.
            for (int count = 0; count <= 3; count++)
            {
                if (count > 0)
                    Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);

                if (vcpAPI.GetLanguage(this.hMonitor, ref language, ref languageBackup) == true)
                    break;
            }



            // Maps the device's language code to a position in the list SetComboBoxLanguage
            // builds; for example, a code of 3 selects index 1, the second entry. Codes not listed
            // here select index 0, and so does the starting value 0 if no read wrote to it.
            // Reordering that list means changing these indices too.
            switch (language)
            {
                case 1: this.LanguageCombo.SelectedIndex = 15; break;
                case 2: this.LanguageCombo.SelectedIndex = 0; break;
                case 3: this.LanguageCombo.SelectedIndex = 1; break;
                case 4: this.LanguageCombo.SelectedIndex = 2; break;
                case 5: this.LanguageCombo.SelectedIndex = 4; break;
                case 6: this.LanguageCombo.SelectedIndex = 16; break;
                case 7: this.LanguageCombo.SelectedIndex = 17; break;
                case 8: this.LanguageCombo.SelectedIndex = 12; break;
                case 9: this.LanguageCombo.SelectedIndex = 6; break;
                case 10: this.LanguageCombo.SelectedIndex = 3; break;
                case 12: this.LanguageCombo.SelectedIndex = 13; break;
                case 13: this.LanguageCombo.SelectedIndex = 14; break;
                case 17: this.LanguageCombo.SelectedIndex = 9; break;
                case 18: this.LanguageCombo.SelectedIndex = 8; break;
                case 20: this.LanguageCombo.SelectedIndex = 5; break;
                case 26: this.LanguageCombo.SelectedIndex = 10; break;
                case 30: this.LanguageCombo.SelectedIndex = 7; break;
                case 31: this.LanguageCombo.SelectedIndex = 11; break;
                case 35: this.LanguageCombo.SelectedIndex = 19; break;
                case 36: this.LanguageCombo.SelectedIndex = 20; break;
                case 37: this.LanguageCombo.SelectedIndex = 22; break;
                case 38: this.LanguageCombo.SelectedIndex = 18; break;
                case 39: this.LanguageCombo.SelectedIndex = 21; break;
                default: this.LanguageCombo.SelectedIndex = 0; break;

            }
        }

        /// <summary>
        /// Uses heavy weight for the listed labels when DeviceLanguageCode is 13, and medium weight
        /// for any other code. PagePreNavigate calls it each time it runs.
        /// </summary>
        private void SetLanguageFontWeight()
        {
            if(DeviceStatus.DeviceLanguageCode == 13u)
            {
                this.SelectUpdate.FontWeight = System.Windows.FontWeights.Heavy;
                this.AppVersion.FontWeight = System.Windows.FontWeights.Heavy;
                this.NewVersionLabel1.FontWeight = System.Windows.FontWeights.Heavy;
                this.NewVersionLabel2.FontWeight = System.Windows.FontWeights.Heavy;
                this.SelectLang.FontWeight = System.Windows.FontWeights.Heavy;
                this.SelectTheme.FontWeight = System.Windows.FontWeights.Heavy;
                this.AutoLaunch.FontWeight = System.Windows.FontWeights.Heavy;
                this.InfoLog.FontWeight = System.Windows.FontWeights.Heavy;
            }
            else
            {
                this.SelectUpdate.FontWeight = System.Windows.FontWeights.Medium;
                this.AppVersion.FontWeight = System.Windows.FontWeights.Medium;
                this.NewVersionLabel1.FontWeight = System.Windows.FontWeights.Medium;
                this.NewVersionLabel2.FontWeight = System.Windows.FontWeights.Medium;
                this.SelectLang.FontWeight = System.Windows.FontWeights.Medium;
                this.SelectTheme.FontWeight = System.Windows.FontWeights.Medium;
                this.AutoLaunch.FontWeight = System.Windows.FontWeights.Medium;
                this.InfoLog.FontWeight = System.Windows.FontWeights.Medium;
            }
        }

        /// <summary>
        /// Rebuilds the item lists of the three combo boxes from the current language dictionary.
        /// Assigning a new ItemsSource can clear a selection, so the current indices are captured
        /// first and put back afterwards. An update index of -1 is first replaced from the stored
        /// setting.
        /// </summary>
        private void SetComboBoxLanguage()
        {
            IList<string> list1 = new List<string>();
            IList<string> list2 = new List<string>();
            IList<string> list3 = new List<string>();
            string str = null;

            if (UpdateCombo.SelectedIndex < 0)
            {
                this.UpdateCombo.SelectedIndex = this.GetUpdateComboIndex();
            }

            int themeIndex = this.ThemeCombo.SelectedIndex;
            int languageIndex = this.LanguageCombo.SelectedIndex;
            int updateIndex = this.UpdateCombo.SelectedIndex;


            list1.Clear();
            // The order here defines the update indices: 0 is automatic and 1 is manual.
            // GetUpdateComboIndex, SetTimerStatus, AutoCheckUpdate and Update_SelectionChanged all
            // rely on this.
            str = DeviceStatus.DeviceLanguageDictionary["AutoUpdate_String"] as string; list1.Add(str);
            str = DeviceStatus.DeviceLanguageDictionary["Manual_String"] as string; list1.Add(str);
            this.UpdateCombo.ItemsSource = (System.Collections.IEnumerable)list1;
            this.UpdateCombo.SelectedIndex = updateIndex;

            list2.Clear();
            // Fixed native names. Their positions are the indices LoadLanguage selects and the
            // index Language_SelectionChanged passes to languageManager.
            list2.Add("English");
            list2.Add("Français");
            list2.Add("Deutsch");
            list2.Add("Español");
            list2.Add("Italiano");
            list2.Add("Nederlands");
            list2.Add("Русский");
            list2.Add("Polski");
            list2.Add("Čeština");
            list2.Add("Hrvatski");
            list2.Add("Magyar");
            list2.Add("Română");
            list2.Add("Português");
            list2.Add("Türkçe");
            list2.Add("简体中文");
            list2.Add("繁體中文");
            list2.Add("日本語");
            list2.Add("한국어");
            list2.Add("فارسی");
            list2.Add("ไทย");
            list2.Add("Українська");
            list2.Add("Bahasa Indonesia");
            list2.Add("Tiếng Việt");
            this.LanguageCombo.ItemsSource = (System.Collections.IEnumerable)list2;
            this.LanguageCombo.SelectedIndex = languageIndex;


            // Positions 0 to 3 map to auto, ROG, Standard and ProArt, matching GetThemeTypeName
            // and the switch in Theme_SelectionChanged. Only the ProArt label is not taken from
            // the language dictionary.
            str = DeviceStatus.DeviceLanguageDictionary["AutoTheme_String"] as string; list3.Add(str);
            str = DeviceStatus.DeviceLanguageDictionary["Gaming_String"] as string; list3.Add(str);
            str = DeviceStatus.DeviceLanguageDictionary["STD_String"] as string; list3.Add(str);
            list3.Add("ProArt");
            this.ThemeCombo.ItemsSource = (System.Collections.IEnumerable)list3;
            this.ThemeCombo.SelectedIndex = themeIndex;
        }

        /// <summary>
        /// Only stores the handle; nothing is read through it until LoadLanguage runs.
        /// </summary>
        public void SetPresentMonitor(IntPtr monitor)
        {
            this.hMonitor = monitor;
        }

        /// <summary>
        /// Prepares the page before it is shown. The handle is stored first because LoadLanguage
        /// reads it; then the grid is shown, the spinners are hidden and the label weights are set
        /// for the current language code.
        /// </summary>
        public void PagePreNavigate(IntPtr displayPtr)
        {
            SetPresentMonitor(displayPtr);

            LoadLanguage();
            this.AppSettingsGrid.Visibility = System.Windows.Visibility.Visible;
            this.SetLoadingStyle(false);
            SetLanguageFontWeight();
        }

        /// <summary>
        /// Applies a per-theme label font, button height and set of combo brushes, each brush
        /// parsed from a hex string by BrushConverter. Only ROG, Standard and ProArt are handled,
        /// so any other DeviceTheme leaves the controls as they were.
        /// </summary>
        public void SetThemeStyle()
        {
            if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
            {
                AppSettingsLabel.FontFamily = new FontFamily("SegoeUI");
                AppSettingsLabel.FontWeight = FontWeights.Bold;
                Download.Height = 32;
                Update.Height = 32;
                UpdateCombo.Foreground = (SolidColorBrush)new BrushConverter().ConvertFromString("#ffffff");
                UpdateCombo.Background = (SolidColorBrush)new BrushConverter().ConvertFromString("#ffffff");
                ThemeCombo.Foreground = (SolidColorBrush)new BrushConverter().ConvertFromString("#ffffff");
                ThemeCombo.Background = (SolidColorBrush)new BrushConverter().ConvertFromString("#ffffff");
                LanguageCombo.Foreground = (SolidColorBrush)new BrushConverter().ConvertFromString("#ffffff");
                LanguageCombo.Background = (SolidColorBrush)new BrushConverter().ConvertFromString("#ffffff");
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
            {
                AppSettingsLabel.FontFamily = new FontFamily("SegoeUI");
                AppSettingsLabel.FontWeight = FontWeights.Bold;
                Download.Height = 36;
                Update.Height = 36;
                UpdateCombo.Foreground = (SolidColorBrush)new BrushConverter().ConvertFromString("#000000");
                UpdateCombo.Background = (SolidColorBrush)new BrushConverter().ConvertFromString("#ffffff");
                ThemeCombo.Foreground = (SolidColorBrush)new BrushConverter().ConvertFromString("#000000");
                ThemeCombo.Background = (SolidColorBrush)new BrushConverter().ConvertFromString("#ffffff");
                LanguageCombo.Foreground = (SolidColorBrush)new BrushConverter().ConvertFromString("#000000");
                LanguageCombo.Background = (SolidColorBrush)new BrushConverter().ConvertFromString("#ffffff");
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
            {
                AppSettingsLabel.FontFamily = new FontFamily("CenturyGothicPro");
                AppSettingsLabel.FontWeight = FontWeights.Normal;
                Download.Height = 36;
                Update.Height = 36;
                UpdateCombo.Foreground = (SolidColorBrush)new BrushConverter().ConvertFromString("#ebebeb");
                UpdateCombo.Background = (SolidColorBrush)new BrushConverter().ConvertFromString("#ffffff");
                ThemeCombo.Foreground = (SolidColorBrush)new BrushConverter().ConvertFromString("#ebebeb");
                ThemeCombo.Background = (SolidColorBrush)new BrushConverter().ConvertFromString("#ffffff");
                LanguageCombo.Foreground = (SolidColorBrush)new BrushConverter().ConvertFromString("#ebebeb");
                LanguageCombo.Background = (SolidColorBrush)new BrushConverter().ConvertFromString("#ffffff");
            }
        }

        /// <summary>
        /// Converts a theme combo index to the name sent with the theme usage event. Any index
        /// outside 0 to 3, such as -1 when nothing is selected, yields "UnKnow", which the caller
        /// checks before sending.
        /// </summary>
        private string GetThemeTypeName(int index)
        {
            string themeName = "";

            switch (index)
            {
                case 0:
                    themeName = "Auto";
                    break;
                case 1:
                    themeName = "ROG";
                    break;
                case 2:
                    themeName = "Standard";
                    break;
                case 3:
                    themeName = "ProArt";
                    break;
                default:
                    themeName = "UnKnow";
                    break;
            }

            return themeName;
        }

        /// <summary>
        /// Applies a language in four steps. The resource dictionary for the chosen index is merged
        /// into this page's resources, the combo texts are rebuilt from
        /// DeviceStatus.DeviceLanguageDictionary, the version labels are refreshed, and MainWindow
        /// is asked to update every page with DeviceLanguageCode.
        /// </summary>
        private void Language_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.Resources.MergedDictionaries.Add(languageManager.GetResourceDictionaryByComBoBoxIndex(LanguageCombo.SelectedIndex));
            SetComboBoxLanguage();
            UpdateCurrentVersion();
            mainWindow.CallFromPage(MainWindow.ControlBehavior.ApplicationSettings, MainWindow.ControlBehavior.SetAllPagesUI, (uint)DeviceStatus.DeviceLanguageCode, 0, "", "", true);
        }

        /// <summary>
        /// Sets DeviceStatus.DeviceTheme from the theme combo, saves the choice and restyles all
        /// pages. LightBar and Glasses devices are forced to ROG and the combo is locked. A
        /// disabled combo is how a later call detects that such a device is no longer present.
        /// </summary>
        private void Theme_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (DeviceStatus.Series == ProductLine.LightBar || DeviceStatus.Series == ProductLine.Glasses)
            {
                DeviceStatus.DeviceTheme = ThemeStyle.ROG;
                mainWindow.SetAllThemeStyle();
                this.ThemeCombo.IsEnabled = false;
                return;
            }
            else if (this.ThemeCombo.IsEnabled == false)
            {
                // Restores the theme mode and style kept in MainWindow's backups and re-enables
                // the combo. It then reselects the index matching the restored theme, so the
                // switch below works from that index.
                MainWindow.ThemeByModel = MainWindow.ThemeByModeBackup;
                DeviceStatus.DeviceTheme = MainWindow.ThemeBackup;
                this.ThemeCombo.IsEnabled = true;

                if (MainWindow.ThemeByModel == true)
                    this.ThemeCombo.SelectedIndex = 0;
                else
                {
                    if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                        this.ThemeCombo.SelectedIndex = 1;
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                        this.ThemeCombo.SelectedIndex = 2;
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                        this.ThemeCombo.SelectedIndex = 3;

                    IsManualThemeSetBackFromLightBar = true;
                }
            }

            // Index 0 is automatic: the theme follows the series, and UAutoThemeDefaultIndex
            // decides only for a series not listed. For example, a ProArt series gives ProArt,
            // while an unlisted series with UAutoThemeDefaultIndex 0 falls through to Standard.
            // Indices 1 to 3 pick ROG, Standard or ProArt directly and clear ThemeByModel. An
            // index of -1 matches no case and leaves the theme unchanged.
            switch (ThemeCombo.SelectedIndex)
            {
                case 0:
                    MainWindow.ThemeByModel = false;

                    if (DeviceStatus.Series == ProductLine.NONE || DeviceStatus.Series == ProductLine.LightBar || DeviceStatus.Series == ProductLine.Glasses)
                        DeviceStatus.DeviceTheme = ThemeStyle.ROG;
                    else if (DeviceStatus.Series == ProductLine.ProArt)
                        DeviceStatus.DeviceTheme = ThemeStyle.ProArt;
                    else if (DeviceStatus.Series == ProductLine.MainStream || DeviceStatus.Series == ProductLine.Portable)
                        DeviceStatus.DeviceTheme = ThemeStyle.Standard;
                    else if (UserVariables.UAutoThemeDefaultIndex == 1)
                        DeviceStatus.DeviceTheme = ThemeStyle.ROG;
                    else if (UserVariables.UAutoThemeDefaultIndex == 2)
                        DeviceStatus.DeviceTheme = ThemeStyle.Standard;
                    else if (UserVariables.UAutoThemeDefaultIndex == 3)
                        DeviceStatus.DeviceTheme = ThemeStyle.ProArt;
                    else
                        DeviceStatus.DeviceTheme = ThemeStyle.Standard;

                    MainWindow.ThemeByModel = true;
                    break;

                case 1:
                    MainWindow.ThemeByModel = false;
                    DeviceStatus.DeviceTheme = ThemeStyle.ROG;
                    break;

                case 2:
                    MainWindow.ThemeByModel = false;
                    DeviceStatus.DeviceTheme = ThemeStyle.Standard;
                    break;

                case 3:
                    MainWindow.ThemeByModel = false;
                    DeviceStatus.DeviceTheme = ThemeStyle.ProArt;
                    break;

            }

            // On the app's first start, the theme is put back to automatic whatever was chosen,
            // and ThemeByModel is set to match.
            if (UserVariables.UIsAppFirstTimeStartUp && ThemeCombo.SelectedIndex != 0)
            {
                ThemeCombo.SelectedIndex = 0;
                MainWindow.ThemeByModel = true;
            }

            // The usage event is sent only after MainWindow's first initialisation, with a device
            // present, for a known theme name, and when IsSetThemeByModel is false.
            if (mainWindow.IsFirstInit == false && DeviceStatus.Series != ProductLine.NONE)
            {
                string themeName = GetThemeTypeName(ThemeCombo.SelectedIndex);

                string modelName = Utils.ExtractAndCleanString(DeviceStatus.DeviceName);
                if (themeName != "UnKnow" && IsSetThemeByModel == false)
                {
                    appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "App Theme", themeName, "", 1);
                }
            }

            // Saved after all the adjustments above, so the stored index and auto flag match what
            // SetAllThemeStyle applies next.
            UserVariables.UAutoTheme = MainWindow.ThemeByModel;
            UserVariables.UThemeIndex = ThemeCombo.SelectedIndex;
            this.userConfigClass.SaveUserVariablesToUserConfig();

            mainWindow.SetAllThemeStyle();
        }

        /// <summary>
        /// Switches between automatic (index 0) and manual (index 1) updates, and is ignored while
        /// MainWindow.IsFirstInit is true. CheckXmlVersion is called before
        /// AppUpdate.HaveNewVersion is read in either branch.
        /// </summary>
        private async void Update_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (mainWindow.IsFirstInit) return;

            appUpdate.CheckXmlVersion();

            if (UpdateCombo.SelectedIndex == 0)
            {   
                // Automatic mode hides the manual update controls and starts the daily timer. If a
                // newer version is flagged, it sends the count event and goes straight to the
                // update prompt.
                UpdateTimer.Start();
                UserVariables.UIsAutoUpdateApp = true;
                Update.Visibility = Visibility.Hidden;
                NewVersion.Visibility = Visibility.Hidden;
                Serilog.Log.Information("[ColorCalibrationPage::Update_SelectionChanged] Set AutoUpdate");
                
                if (AppUpdate.HaveNewVersion == true)
                {
                    appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "App Update", "Auto", "", 1);//Cloud Report
                    await ProcessToUpdate();
                }

            }
            else if (UpdateCombo.SelectedIndex == 1)
            {
                // Manual mode stops the timer and shows the update controls. The button is enabled
                // only when a newer version is flagged; the label then reads NewVersionLabel1's
                // text followed by that version, and otherwise NewVersionLabel2's text.
                UpdateTimer.Stop();
                UserVariables.UIsAutoUpdateApp = false;
                Update.Visibility = Visibility.Visible;
                NewVersion.Visibility = Visibility.Visible;
                Serilog.Log.Information("[ColorCalibrationPage::Update_SelectionChanged] Set Manual Update");
                if (AppUpdate.HaveNewVersion == true)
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

        /// <summary>
        /// Runs an update only after the user confirms and the download is found. It downloads,
        /// waits a second, closes the progress window, starts the installer, waits half a second
        /// and then calls EndProcess. The installer is started before EndProcess is called.
        /// </summary>
        private async Task ProcessToUpdate()
        {
            if (await ShowWindowToAskUpdate())
            {
                Serilog.Log.Information("[ColorCalibrationPage::ProcessToUpdate]  DWC App Updating");
                await appUpdate.DownloadDisplayWidgetCenter();
                await Task.Delay(1000);
                appUpdateWindow.Close();
                appUpdate.InstallDisplayWidgetCenter();
                await Task.Delay(500);
                mainWindow.EndProcess();
            }
        }

        /// <summary>
        /// Shows a modal confirmation, and ShowDialog blocks until it closes. Only on OK does it
        /// open the progress window and await appUpdate.IsCDNDisplayWidgetCenterExist: it returns
        /// true with step 2 shown when that is true, and false with step 1 shown otherwise. Any
        /// other button returns false without opening anything.
        /// </summary>
        private async Task<Boolean> ShowWindowToAskUpdate()
        {
            string titleMessage = DeviceStatus.DeviceLanguageDictionary["UpdateAiEngine_String"] as string;
            string contentMessage = DeviceStatus.DeviceLanguageDictionary["UpdateDWCMessage_String"] as string;
            string yes = DeviceStatus.DeviceLanguageDictionary["Confirm_String"] as string;


            OkCancelWindow okCancelWindow = new OkCancelWindow(mainWindow.Height, mainWindow.Width, OkCancelWindow.WindowId.ApplyWaring, titleMessage, contentMessage, false);
            okCancelWindow.ButtonOk.Content = yes;
            okCancelWindow.ShowDialog();

            if (okCancelWindow.Result == OkCancelWindow.ButtonClickId.ButtonOk)
            {
                ShowEngineWindow();

                if (await appUpdate.IsCDNDisplayWidgetCenterExist())
                {
                    if (appUpdateWindow != null)
                        appUpdateWindow.SetStepGrid(2);
                    return true;
                }
                else
                {
                    if (appUpdateWindow != null)
                        appUpdateWindow.SetStepGrid(1);
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Opens the progress window modelessly, owned by and centred on the application's main
        /// window, so the calling code keeps running while it is shown. Any exception is swallowed,
        /// leaving appUpdateWindow with its previous value.
        /// </summary>
        private void ShowEngineWindow()
        {
            try
            {
                appUpdateWindow = new EngineUpdateWindow(mainWindow.Height, mainWindow.Width, DeviceInfoWindow.DownloadType.DWCUpdate);
                appUpdateWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                appUpdateWindow.Owner = Application.Current.MainWindow;
                appUpdateWindow.Show();
            }
            catch
            { }
        }

        /// <summary>
        /// Passes the progress maximum to the progress window, and does nothing until one exists.
        /// </summary>
        public void SyncProgressBarMaxValue(double value)
        {
            if (appUpdateWindow == null)
                return;

            appUpdateWindow.SyncProgressBarMaxValue(value);
        }

        /// <summary>
        /// Passes the current progress value to the progress window, and does nothing until one
        /// exists.
        /// </summary>
        public void UpdateProgressBarUI(long progressBarValue)
        {
            if (appUpdateWindow == null)
                return;

            appUpdateWindow.UpdateProgressBarUI(progressBarValue);
        }

        /// <summary>
        /// The auto-start change runs on a thread-pool thread, so the UI thread is not held up. An
        /// exception thrown there is outside the try blocks of the check handlers, which cannot
        /// catch it.
        /// </summary>
        private void CreateThreadToSetAutoStart(bool isEnable)
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                autoLaunchManager.SetMeAutoStart(isEnable);
            });
        }

        /// <summary>
        /// Stores auto-launch as ON, applies it in the background and sends a usage event. Nothing
        /// happens while IsFirstInit is true, so setting the box in that state, as
        /// GetSetLauncherStatus may, is not acted on.
        /// </summary>
        private void AutoLaunch_Checked(object sender, RoutedEventArgs e)
        {
            try 
            {
                if (mainWindow.IsFirstInit) return;

                UserVariables.UIsEnableLauncher = true;
                CreateThreadToSetAutoStart(true);

                if (mainWindow.IsFirstInit == false)
                    appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "Auto Launch", "ON", "", 1);
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::AutoLaunch_Checked] Error: " + ex.ToString());
            }
        }

        /// <summary>
        /// The OFF counterpart of AutoLaunch_Checked, with the same IsFirstInit guard and error
        /// logging.
        /// </summary>
        private void AutoLaunch_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (mainWindow.IsFirstInit) return;

                UserVariables.UIsEnableLauncher = false;
                CreateThreadToSetAutoStart(false);

                if (mainWindow.IsFirstInit == false)
                    appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "Auto Launch", "OFF", "", 1);
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::AutoLaunch_Unchecked] Error: " + ex.ToString());
            }
        }

        /// <summary>
        /// The count event is sent before the prompt, so a manual update is counted even if the
        /// user then cancels.
        /// </summary>
        private async void Update_Click(object sender, RoutedEventArgs e)
        {
            appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "App Update", "Manual", "", 1);//Cloud Report
            await ProcessToUpdate();
        }

        /// <summary>
        /// The interval is 24 * 60 * 60 = 86400 seconds, one day between ticks. The tick handler is
        /// attached only here; each extra call would attach AutoCheckUpdate once more.
        /// </summary>
        private void AutoUpdate_Procedure()
        {
            UpdateTimer.Interval = TimeSpan.FromSeconds(24 * 60 * 60);
            UpdateTimer.Tick += AutoCheckUpdate;
        }

        /// <summary>
        /// Each tick does nothing unless the combo is on automatic. If CheckXmlVersion returns
        /// true, it starts ProcessToUpdate without awaiting it, so the handler returns once the
        /// modal prompt closes and the flow reaches its first pending await.
        /// </summary>
        private void AutoCheckUpdate(object sender, EventArgs e)
        {
            if (UpdateCombo.SelectedIndex != 0)
                return;

            Serilog.Log.Information("[ColorCalibrationPage::AutoCheckUpdate]  Auto Check DWC Version: "+AppUpdate.HaveNewVersion.ToString());

            if (appUpdate.CheckXmlVersion()) ProcessToUpdate();
        }

        /// <summary>
        /// Refreshes the new-version label and the button from CheckXmlVersion's result. It then
        /// writes the current version after the SelectUpdate text, separated by two spaces;
        /// Dispatcher.Invoke runs that last step synchronously on the UI thread.
        /// </summary>
        public void UpdateCurrentVersion()
        {
            if (appUpdate.CheckXmlVersion() == true)
            {
                NewVersion.Content = NewVersionLabel1.Content + appUpdate.UpdateVersion;
                Update.IsEnabled = true;
            }
            else
            {
                NewVersion.Content = NewVersionLabel2.Content;
                Update.IsEnabled = false;
            }

            Action update = new Action(() =>
            {
                this.AppVersion.Content = this.SelectUpdate.Content + "  " + appUpdate.CurrentVersion;
                
            });

            this.Dispatcher.Invoke(update);
        }

        /// <summary>
        /// Collects a diagnostics package. The tool is looked for in the current working directory.
        /// When found, the controls are hidden and the theme's spinner is shown while
        /// RunProcessAsync runs; otherwise a CompleteWindow is shown with the path. The count event
        /// is sent in both cases unless an exception occurs first, and every exception is
        /// swallowed.
        /// </summary>
        private async void Download_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string str1 = Path.Combine(Directory.GetCurrentDirectory(), "SystemInfoTool.exe");

                if (File.Exists(str1))
                { 
                    Action m = new Action(() =>
                    {
                        SettingsControlGrid.Visibility = Visibility.Hidden;
                        SetLoadingStyle(true);
                    });

                    this.Dispatcher.Invoke(m);

                    await RunProcessAsync();
                }
                else
                {
                    CompleteWindow completeWindow = new CompleteWindow(true, false, str1, mainWindow.Height, mainWindow.Width, "", "");
                    completeWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    completeWindow.Owner = Application.Current.MainWindow;
                    completeWindow.Show();
                }

                appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "Service Log Data", "", "", 1);//Cloud Report

            }
            catch
            {

            }
        }

        /// <summary>
        /// The work runs on a thread-pool thread, which starts the tool hidden, waits for it to
        /// exit and keeps its exit code. UI work goes through Dispatcher.Invoke, which blocks this
        /// thread until it finishes. CollectAndZipLogs runs first, as its save dialog needs the UI
        /// thread; then the controls are restored and a completion window is shown. That window
        /// appears even when saving was cancelled or failed, since CollectAndZipLogs returns
        /// silently in both cases.
        /// </summary>
        async Task<int> RunProcessAsync()
        {
            return await Task.Run(() =>
            {
                System.Diagnostics.Process process = new System.Diagnostics.Process()
                {
                    StartInfo = new System.Diagnostics.ProcessStartInfo
                    {
                        FileName = "SystemInfoTool.exe",
                        Arguments = "-slient",
                        WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden,
                        CreateNoWindow = true,
                    }
                };

                process.Start();
                process.WaitForExit();  // do not access UI directly
                int ExitCode = process.ExitCode;
                process.Close();

                this.Dispatcher.Invoke(new Action(CollectAndZipLogs));

                Action m = new Action(() =>
                {
                    SettingsControlGrid.Visibility = Visibility.Visible;
                    SetLoadingStyle(false);

                
                    CompleteWindow completeWindow = new CompleteWindow(true,true,null,mainWindow.Height, mainWindow.Width, "", null);
                    completeWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    completeWindow.Owner = Application.Current.MainWindow;
                    completeWindow.Show();
                });

                this.Dispatcher.Invoke(m);

                return ExitCode;
            });
        }

        /// <summary>
        /// Gathers log files into a staging folder under the ProgramData path and moves
        /// systemInfo.txt from the desktop into it. It then asks where to save and zips the folder
        /// there. Any exception is swallowed.
        /// </summary>
        private void CollectAndZipLogs()
        {
            try
            {
                string logFilePath = System.IO.Path.Combine(CommonPathProvider.DWCInProgramDataFolderPath, "log");
                string AIEngineFilePath = System.IO.Path.Combine(CommonPathProvider.DWCInProgramDataFolderPath, "SmartVoiceControl", "SmartVoiceControl");
                string TempLogFolder = System.IO.Path.Combine(CommonPathProvider.DWCInProgramDataFolderPath, "TempLogFolder");

                System.IO.Directory.CreateDirectory(TempLogFolder);

                // Copies the top-level files first, then recreates every nested folder with its
                // files. GetDirectories with AllDirectories lists all levels, so each subfolder is
                // visited once, and existing files are overwritten.
                if (System.IO.Directory.Exists(logFilePath))
                {

                    string logDirectoryPath = System.IO.Path.Combine(TempLogFolder, "log");
                    System.IO.Directory.CreateDirectory(logDirectoryPath);

                    foreach (var filePath in System.IO.Directory.GetFiles(logFilePath))
                    {
                        string destinationFilePath = System.IO.Path.Combine(logDirectoryPath, System.IO.Path.GetFileName(filePath));
                        System.IO.File.Copy(filePath, destinationFilePath, true);
                    }

                    foreach (var folderPath in System.IO.Directory.GetDirectories(logFilePath, "*", System.IO.SearchOption.AllDirectories))
                    {
                        // Maps a source folder into the staging tree by swapping its root prefix;
                        // for example, <log>\a\b becomes <TempLogFolder>\log\a\b.
                        string destinationFolderPath = folderPath.Replace(logFilePath, logDirectoryPath);
                        System.IO.Directory.CreateDirectory(destinationFolderPath);

                        foreach (var filePath in System.IO.Directory.GetFiles(folderPath))
                        {
                            string destinationFilePath = System.IO.Path.Combine(destinationFolderPath, System.IO.Path.GetFileName(filePath));
                            System.IO.File.Copy(filePath, destinationFilePath, true);
                        }
                    }
                }

                // Uses the same copy scheme for the SmartVoiceControl folder, staged under its own
                // SmartVoiceControl subfolder.
                if (System.IO.Directory.Exists(AIEngineFilePath))
                {
                    string AIEngineDirectoryPath = System.IO.Path.Combine(TempLogFolder, "SmartVoiceControl");
                    System.IO.Directory.CreateDirectory(AIEngineDirectoryPath);

                    foreach (var filePath in System.IO.Directory.GetFiles(AIEngineFilePath))
                    {
                        string destinationFilePath = System.IO.Path.Combine(AIEngineDirectoryPath, System.IO.Path.GetFileName(filePath));
                        System.IO.File.Copy(filePath, destinationFilePath, true);
                    }

                    foreach (var folderPath in System.IO.Directory.GetDirectories(AIEngineFilePath, "*", System.IO.SearchOption.AllDirectories))
                    {
                        string destinationFolderPath = folderPath.Replace(AIEngineFilePath, AIEngineDirectoryPath);
                        System.IO.Directory.CreateDirectory(destinationFolderPath);

                        foreach (var filePath in System.IO.Directory.GetFiles(folderPath))
                        {
                            string destinationFilePath = System.IO.Path.Combine(destinationFolderPath, System.IO.Path.GetFileName(filePath));
                            System.IO.File.Copy(filePath, destinationFilePath, true);
                        }
                    }
                }

                string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                string systemInfo = Path.Combine(desktopPath, "systemInfo.txt");

                // The desktop file is moved into staging (copy, then delete) so it ends up in the
                // archive; the cancel branch below copies it back.
                if (File.Exists(systemInfo))
                {
                    string tempFilePath = System.IO.Path.Combine(TempLogFolder, "systemInfo.txt");
                    File.Copy(systemInfo, tempFilePath, true);
                    File.Delete(systemInfo);
                }

                // The default file name carries the local date in yyyyMMdd form.
                string currentDateTime = System.DateTime.Now.ToString("yyyyMMdd");
                string fileName = "DisplayWidgetCenterLog_" + currentDateTime + ".zip";
                string saveFilePath = "";

                var saveFileDialog = new Microsoft.Win32.SaveFileDialog
                {
                    Filter = "ZIP files (*.zip)|*.zip|All files (*.*)|*.*",
                    InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                    FileName = fileName
                };

                // On cancel, systemInfo.txt is restored to the desktop and the staging folder is
                // deleted before returning.
                if (saveFileDialog.ShowDialog() == true)
                {
                    saveFilePath = saveFileDialog.FileName;
                }
                else
                {
                    string movedInfoPath = System.IO.Path.Combine(TempLogFolder, "systemInfo.txt");
                    if (File.Exists(movedInfoPath))
                        File.Copy(movedInfoPath, systemInfo, true);
                    Directory.Delete(TempLogFolder, true);
                    return;
                }

                // ZipFile.CreateFromDirectory throws if the destination file already exists, so
                // any file at the chosen path is deleted first.
                if (System.IO.File.Exists(saveFilePath))
                {
                    File.Delete(saveFilePath);
                }

                ZipFile.CreateFromDirectory(TempLogFolder, saveFilePath);

                // Removes the staging folder once the archive has been written.
                Directory.Delete(TempLogFolder, true);
            }
            catch
            { }

        }
    }
}
