/*
 * Builds the device tab bar of a monitor control window and sends each tab choice to the main
 * window. Picking a device in MonitorName drives the main flow. Device flags are reset first. The
 * upper-cased name is mapped to a product line, and display or light-bar properties are read from
 * shared static lists by the selected index. Tabs are then shown and stacked for that series, the
 * main window is asked to refresh all pages and the theme, and a default tab is checked. Each
 * tab's Checked handler passes the selected index and name to mainWindow.CallFromPage. Theme and
 * language styling, tab locking and a hidden ten-click debug switch share the same static state.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// TabPage.xaml 的互動邏輯
    /// </summary>
    public partial class TabPage : BasePage
    {
        /// <summary>
        /// Main window that receives every CallFromPage request; the debug dialog also takes its
        /// size from it.
        /// </summary>
        private MainWindow mainWindow;
        /// <summary>
        /// Counts clicks on the debug control. It is reset to zero each time it reaches ten.
        /// </summary>
        private int debugCount = 0;

        /// <summary>
        /// The main window reference is stored before InitializeComponent so any handler raised
        /// while the XAML loads already has it.
        /// </summary>
        public TabPage(MainWindow mainWin)
        {
            this.mainWindow = mainWin;


            InitializeComponent();

        }

        /// <summary>
        /// DeviceName
        /// </summary>
        public void LockDeviceList(bool isEnable)
        {
            // Enabling never unlocks the device list for a single monitor. With 1 item the Count <
            // 2 check turns it off again, because there is nothing to switch to.
            if (isEnable)
            {
                MonitorName.IsEnabled = true;
                if (MonitorName.Items.Count < 2)
                {
                    MonitorName.IsEnabled = false;
                }
            }
            else
            {
                MonitorName.IsEnabled = false;
            }
            // The tab buttons follow isEnable directly, even when the device list stays disabled
            // for having one item.
            LockTabButtton(isEnable);
        }

        /// <summary>
        /// Sets IsEnabled on thirteen tab buttons at once. AdvanceSettings, AppSync and NoShow are
        /// not touched.
        /// </summary>
        private void LockTabButtton(bool isEnable)
        {
            if (isEnable)
            {
                GameVisual.IsEnabled = true;
                Splendid.IsEnabled = true;
                Preset.IsEnabled = true;
                LightBar.IsEnabled = true;
                GamePlus.IsEnabled = true;
                OLEDSettings.IsEnabled = true;
                EyeCare.IsEnabled = true;
                SystemSettings.IsEnabled = true;
                MultiScreen.IsEnabled = true;
                HotKey.IsEnabled = true;
                DeviceInfo.IsEnabled = true;
                ApplicationSettings.IsEnabled = true;
                Help.IsEnabled = true;
            }
            else
            {
                GameVisual.IsEnabled = false;
                Splendid.IsEnabled = false;
                Preset.IsEnabled = false;
                LightBar.IsEnabled = false;
                GamePlus.IsEnabled = false;
                OLEDSettings.IsEnabled = false;
                EyeCare.IsEnabled = false;
                SystemSettings.IsEnabled = false;
                MultiScreen.IsEnabled = false;
                HotKey.IsEnabled = false;
                DeviceInfo.IsEnabled = false;
                ApplicationSettings.IsEnabled = false;
                Help.IsEnabled = false;
            }
        }

        public void SetSupportStatus(bool isSupport)
        {
            // Only MultiScreen and HotKey are re-enabled here; the other tabs keep whatever state
            // they had.
            if (isSupport)
            {
                MultiScreen.IsEnabled = true;
                HotKey.IsEnabled = true;
            }
            else
            {
                // Checking GameVisual raises GameVisual_Checked, so the main window switches to
                // that page before the other tabs are locked.
                GameVisual.IsChecked = true;

                // In debug mode every tab stays usable even on an unsupported device.
                if (!MainWindow.IsDebugMode)
                {
                    GamePlus.IsEnabled = false;
                    OLEDSettings.IsEnabled = false;
                    EyeCare.IsEnabled = false;
                    SystemSettings.IsEnabled = false;
                    MultiScreen.IsEnabled = false;
                    HotKey.IsEnabled = false;
                    DeviceInfo.IsEnabled = false;
                }

                // MultiScreen stays available when IsBRIVERIADisplay is set, even after the block
                // above has disabled it.
                if (DisplayVariables.IsBRIVERIADisplay)
                {
                    MultiScreen.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// A hidden switch: the tenth click on this control sets the debug log flag. Clicks are
        /// counted for the life of the page, with no time limit between them.
        /// </summary>
        private void Debug_Click(object sender, RoutedEventArgs e)
        {
            debugCount++;
            if (debugCount >= 10)
            {
                // Only the stored flag changes here; the message shown to the user asks for a
                // restart.
                UserVariables.UIsSetToDebugLog = 1;
                debugCount = 0;
                Serilog.Log.Information("[DisplayWidgetCenter::Debug_Click] Set to debug mode !!");

                string strMsg = " Enable debug mode, please close App and restart again.";

                // The dialog takes its height and width from the main window and is centred on the
                // application's main window as its owner.
                CompleteWindow completeWindow = new CompleteWindow(false, false, null, mainWindow.Height, mainWindow.Width, strMsg)
                {
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    Owner = Application.Current.MainWindow
                };

                // Show is non-modal, so clicking can go on and start a new count of ten.
                completeWindow.Show();
            }
        }

        /// <summary>
        /// Loads the language dictionary first, then applies the themed tab styles.
        /// </summary>
        public void SetLanguageAndStringUI()
        {
            SetLanguageDictionary();
            SetStringUI();
        }

        /// <summary>
        /// Loads the theme dictionary that matches DeviceStatus.DeviceTheme and picks the style
        /// keys for ApplicationSettings and Help by language code. Code 10 selects the keys ending
        /// in SP. Codes 4 or 5 select the DE keys, but only for the Standard and ProArt themes. Any
        /// other code uses the plain keys. If a key is missing, "as Style" yields null and the
        /// button falls back to its default style.
        /// </summary>
        private void SetStringUI()
        {
            ResourceDictionary resDict = new ResourceDictionary();

            if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
            {
                //Theme
                resDict.Source = new Uri("..\\Themes\\Theme_ROG.xaml", UriKind.Relative);


                // The ROG branch has no DE case, so codes 4 and 5 use the plain keys here.
                if ((DeviceStatus.DeviceLanguageCode == 10))
                {
                    //StyleSP
                    Style sResourceNameApplication = resDict["RadioButtonStyleApplicationSP"] as Style;
                    ApplicationSettings.Style = sResourceNameApplication;
                    Style sResourceNameHelp = resDict["RadioButtonStyleHelpSP"] as Style;
                    Help.Style = sResourceNameHelp;
                }
                else
                {
                    //Style
                    Style sResourceNameApplication = resDict["RadioButtonStyleApplication"] as Style;
                    ApplicationSettings.Style = sResourceNameApplication;
                    Style sResourceNameHelp = resDict["RadioButtonStyleHelp"] as Style;
                    Help.Style = sResourceNameHelp;
                }

            }

            else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
            {
                //Theme
                resDict.Source = new Uri("..\\Themes\\Theme_STD.xaml", UriKind.Relative);

                if (DeviceStatus.DeviceLanguageCode == 10)
                {
                    //StyleSP
                    Style sResourceNameApplication = resDict["RadioButtonStyleApplicationSP"] as Style;
                    ApplicationSettings.Style = sResourceNameApplication;
                    Style sResourceNameHelp = resDict["RadioButtonStyleHelpSP"] as Style;
                    Help.Style = sResourceNameHelp;
                }
                else if (DeviceStatus.DeviceLanguageCode == 4 || DeviceStatus.DeviceLanguageCode == 5)
                {
                    //StyleDE
                    Style sResourceNameApplication = resDict["RadioButtonStyleApplicationDE"] as Style;
                    ApplicationSettings.Style = sResourceNameApplication;
                    Style sResourceNameHelp = resDict["RadioButtonStyleHelpDE"] as Style;
                    Help.Style = sResourceNameHelp;
                }
                else
                {
                    //Style
                    Style sResourceNameApplication = resDict["RadioButtonStyleApplication"] as Style;
                    ApplicationSettings.Style = sResourceNameApplication;
                    Style sResourceNameHelp = resDict["RadioButtonStyleHelp"] as Style;
                    Help.Style = sResourceNameHelp;
                }
            }

            else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
            {

                //Theme
                resDict.Source = new Uri("..\\Themes\\Theme_ProArt.xaml", UriKind.Relative);


                if ((DeviceStatus.DeviceLanguageCode == 10))
                {
                    //StyleSP
                    Style sResourceNameApplication = resDict["RadioButtonStyleApplicationSP"] as Style;
                    ApplicationSettings.Style = sResourceNameApplication;
                    Style sResourceNameHelp = resDict["RadioButtonStyleHelpSP"] as Style;
                    Help.Style = sResourceNameHelp;
                }
                else if (DeviceStatus.DeviceLanguageCode == 4 || DeviceStatus.DeviceLanguageCode == 5)
                {
                    //StyleDE
                    Style sResourceNameApplication = resDict["RadioButtonStyleApplicationDE"] as Style;
                    ApplicationSettings.Style = sResourceNameApplication;
                    Style sResourceNameHelp = resDict["RadioButtonStyleHelpDE"] as Style;
                    Help.Style = sResourceNameHelp;
                }
                else
                {
                    //Style
                    Style sResourceNameApplication = resDict["RadioButtonStyleApplication"] as Style;
                    ApplicationSettings.Style = sResourceNameApplication;
                    Style sResourceNameHelp = resDict["RadioButtonStyleHelp"] as Style;
                    Help.Style = sResourceNameHelp;
                }
            }
            //dynamically change style

            Application.Current.Resources.MergedDictionaries[0] = resDict;
        }

        /// <summary>
        /// Sets the background of the tab strip for the current theme, then reloads the themed
        /// styles. An unmatched theme changes nothing.
        /// </summary>
        public void SetThemeStyle()
        {
            if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
            {
                /// Normal Mode
                TabGrid.Background = new SolidColorBrush(Colors.Transparent);
                SetStringUI();
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
            {
                /// Standard Mode
                LinearGradientBrush LinearGradientBG = new LinearGradientBrush();
                // A gradient from (0,0) to (1,1) runs diagonally from the top-left corner to the
                // bottom-right, in relative units of the grid.
                LinearGradientBG.StartPoint = new Point(0, 0);
                LinearGradientBG.EndPoint = new Point(1, 1);

                LinearGradientBG.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#0074ff"), 0.0));
                LinearGradientBG.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#1452cc"), 1.0));

                TabGrid.Background = LinearGradientBG;
                SetStringUI();
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
            {
                /// ProArt Mode
                TabGrid.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                SetStringUI();
            }
        }

        /// <summary>
        /// The order of steps matters. Series has to be set, and in debug mode forced from NONE to
        /// Gaming, before the tab layout reads it. The pages are refreshed before a default tab is
        /// checked, since checking the tab raises a handler that calls the main window again. Any
        /// exception is only logged, which can leave the tabs half updated.
        /// </summary>
        private void DeviceName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // A null selection occurs while the list is cleared or refilled; nothing is
                // changed then.
                if (MonitorName.SelectedItem == null)
                {
                    return;
                }

                // Clears the flags left by the previously selected device before any new values
                // are read.
                SetDeviceVariableInitial();

                string DevID = MonitorName.SelectedItem.ToString();
                // The name is stored as shown. Only the copy used for matching is upper-cased.
                DeviceStatus.DeviceName = DevID;

                DevID = DevID.ToUpper();
                DeviceStatus.Series = Utils.GetProductLine(DevID);

                if (DeviceStatus.Series != ProductLine.LightBar)
                {
                    // Product lines other than LightBar are treated as displays.
                    SetDisplayPropertyByModelName(DevID);
                }
                else
                {
                    SetLightBarPropertyByModelName(DevID);
                }

                SetTabItemsOrderByDevice(DeviceStatus.Series);

                // The main window rebuilds all pages for the new index and name before a theme or
                // tab is chosen.
                mainWindow.CallFromPage(MainWindow.ControlBehavior.TabControl, MainWindow.ControlBehavior.SetAllPagesUI, (uint)MonitorName.SelectedIndex, MonitorName.SelectedItem.ToString(), true);

                if (DeviceStatus.Series == ProductLine.LightBar)
                {
                    // Set fixed theme
                    SetFixedTheme();
                }
                else
                {
                    // Set theme according to the device series
                    SetThemeBySeries();
                }

                // Runs last so the Checked handler of the default tab sees the final layout and
                // theme.
                SetTabInitial();
            }
            catch
            {
                Serilog.Log.Error("[DisplayWidgetCenter::MonitorName_SelectionChanged] Error !");
            }
        }

        /// <summary>
        /// Resets only these fields. Flags such as IsBriveriaVCP, IsOnlyFD, IsSupportASCR and
        /// IsSupportOD keep their earlier values unless the next method sets them.
        /// </summary>
        private void SetDeviceVariableInitial()
        {
            DeviceStatus.Series = ProductLine.NONE;
            // IntPtr.Zero stays the handle when no entry in DeviceList matches the new model name.
            MainWindow.PresentMonitor.ptr = IntPtr.Zero;
            DeviceWhiteList.IsPG27AQDM = false;
            DisplayVariables.InputSource = "";
            DisplayVariables.IsOledDevice = false;
            DisplayVariables.IsNewCrosshair = false;
            DisplayVariables.IsSRGBCalibration = false;
            DisplayVariables.IsSupportGamePlusPosControl = false;
        }

        /// <summary>
        /// Fills the display flags for the selected monitor. Every per-monitor list is read at
        /// MonitorName.SelectedIndex, so the lists must be in the same order as the combo items. An
        /// empty list skips its flag, which keeps the reset default or the earlier value.
        /// </summary>
        private void SetDisplayPropertyByModelName(String modelName)
        {
            foreach (var item in MainWindow.PresentMonitor.DeviceList)
            {
                // modelName is upper-cased, so the friendly name is too. The first entry whose
                // friendly name is contained in the model name wins, so the order of DeviceList
                // decides ties.
                if (modelName.Contains(item.DeviceFriendName.ToUpper()))
                {
                    // Stores the physical monitor handle of the matching entry. Later calls for
                    // this device go through PresentMonitor.ptr.
                    MainWindow.PresentMonitor.ptr = item.PhyMonitorIntptr;
                    break;
                }
            }

            if (DisplayVariables.IsBRIVERIADisplayList.Count > 0)
            {
                DisplayVariables.IsBriveriaVCP = DisplayVariables.IsBRIVERIADisplayList[MonitorName.SelectedIndex];
            }

            if (DisplayVariables.ToggleList.Count > 0)
            {
                DisplayVariables.IsOnlyFD = DisplayVariables.ToggleList[MonitorName.SelectedIndex];
            }

            if (DisplayVariables.ASCRList.Count > 0)
            {
                DisplayVariables.IsSupportASCR = DisplayVariables.ASCRList[MonitorName.SelectedIndex];
            }

            Utils.CheckModelWhiteList(modelName);

            // The OLED test runs after the list lookups so it can override the ASCR flag read from
            // ASCRList.
            DisplayVariables.IsOledDevice = Utils.IsOledDevice(modelName);

            // Example: an OLED model ends with ASCR and OD off whatever its list said. A non-OLED
            // model with IsOnlyFD true ends with ASCR on, even when ASCRList held false.
            if (DisplayVariables.IsOledDevice)
            {
                DisplayVariables.IsSupportASCR = false;
                DisplayVariables.IsSupportOD = false;
            }
            else
            {
                // Support ASCR ONLY
                if (DisplayVariables.IsOnlyFD)
                {
                    DisplayVariables.IsSupportASCR = true;
                }
            }

            if (DisplayVariables.CrosshairTypeList.Count > 0)
            {
                DisplayVariables.IsNewCrosshair = DisplayVariables.CrosshairTypeList[MonitorName.SelectedIndex];
            }

            if (DisplayVariables.SRGBTypeList.Count > 0)
            {
                DisplayVariables.IsSRGBCalibration = DisplayVariables.SRGBTypeList[MonitorName.SelectedIndex];
            }

            if (DisplayVariables.InputSourceList.Count > 0)
            {
                DisplayVariables.InputSource = DisplayVariables.InputSourceList[MonitorName.SelectedIndex];
            }

            if (DisplayVariables.GamePlusPosControlList.Count > 0)
            {
                DisplayVariables.IsSupportGamePlusPosControl = DisplayVariables.GamePlusPosControlList[MonitorName.SelectedIndex];
            }

            // In debug mode an unknown model is treated as Gaming so the gaming tabs appear. This
            // changes DeviceStatus.Series, which the caller reads afterwards for the layout.
            if (MainWindow.IsDebugMode == true && DeviceStatus.Series == ProductLine.NONE)
            {
                DeviceStatus.Series = ProductLine.Gaming;
            }

            // Only OLED devices get a cursor position. The DisplayCursorX and DisplayCursorY lists
            // are indexed without a count check, so for OLED models they must cover the selected
            // index.
            if (DisplayVariables.IsOledDevice)
            {
                MainWindow.PresentMonitor.Left = DisplayVariables.DisplayCursorX[MonitorName.SelectedIndex];
                MainWindow.PresentMonitor.Top = DisplayVariables.DisplayCursorY[MonitorName.SelectedIndex];
            }

            //ScreenInfo
            if (DisplayWidgetCenter.DeviceInfo.ScreenIndex.Count > 0)
            {
                // ScreenIndex is read at the same index as the combo; with no screens ScreenInfo
                // is cleared to null.
                DisplayVariables.ScreenInfo = DisplayWidgetCenter.DeviceInfo.ScreenIndex[MonitorName.SelectedIndex];
            }
            else
            {
                DisplayVariables.ScreenInfo = null;
            }

            // These log lines carry the FollowSave_Click tag even though they are written from
            // this method.
            Serilog.Log.Information("[DisplayWidgetCenter::FollowSave_Click] PresentMonitor.ptr: " + MainWindow.PresentMonitor.ptr.ToString());
            Serilog.Log.Information("[DisplayWidgetCenter::FollowSave_Click] modelName: " + modelName);

            // IsBriveriaVCP makes the main window reload the language for this device.
            if (DisplayVariables.IsBriveriaVCP)
            {
                // Load Lanaguage again
                mainWindow.CallFromPage(MainWindow.ControlBehavior.TabControl, MainWindow.ControlBehavior.LoadLanguage, (uint)MonitorName.SelectedIndex, MonitorName.SelectedItem.ToString(), true);
            }
        }

        /// <summary>
        /// Stores the serial number of the first HID light bar whose ModelName occurs in the
        /// upper-cased name. Contains is ordinal and case-sensitive, so ModelName must be upper
        /// case to match. With no match, LightBarSN keeps its previous value.
        /// </summary>
        private void SetLightBarPropertyByModelName(string modelName)
        {
            foreach (ScreenLightBar.ScreenLightBarDevice item in LightBarVariables.HIDDevices)
            {
                if (modelName.Contains(item.ModelName))
                {
                    LightBarVariables.LightBarSN = item.SerialNumber;
                    break;
                }
            }
        }

        /// <summary>
        /// The current theme and the ThemeByModel flag are copied to the backup fields before
        /// ThemeByModel is forced on. The main window is then asked for the fixed theme with
        /// argument 1.
        /// </summary>
        private void SetFixedTheme()
        {
            MainWindow.ThemeBackup = DeviceStatus.DeviceTheme;
            MainWindow.ThemeByModeBackup = MainWindow.ThemeByModel;
            MainWindow.ThemeByModel = true;
            mainWindow.CallFromPage(MainWindow.ControlBehavior.TabControl, MainWindow.ControlBehavior.SetFixedTheme, 1, MonitorName.SelectedItem.ToString(), true);
        }

        /// <summary>
        /// Acts only while ThemeByModel is on. The series is mapped to the SetAutoTheme argument:
        /// Gaming and LightBar give 1, MainStream gives 2, ProArt gives 3, and any other series,
        /// NONE included, also gives 2.
        /// </summary>
        private void SetThemeBySeries()
        {
            if (MainWindow.ThemeByModel)
            {
                switch (DeviceStatus.Series)
                {
                    case ProductLine.Gaming:
                    case ProductLine.LightBar:
                        mainWindow.CallFromPage(MainWindow.ControlBehavior.TabControl, MainWindow.ControlBehavior.SetAutoTheme, 1, MonitorName.SelectedItem.ToString(), true);
                        break;

                    case ProductLine.MainStream:
                        mainWindow.CallFromPage(MainWindow.ControlBehavior.TabControl, MainWindow.ControlBehavior.SetAutoTheme, 2, MonitorName.SelectedItem.ToString(), true);
                        break;

                    case ProductLine.ProArt:
                        mainWindow.CallFromPage(MainWindow.ControlBehavior.TabControl, MainWindow.ControlBehavior.SetAutoTheme, 3, MonitorName.SelectedItem.ToString(), true);
                        break;

                    default:
                        mainWindow.CallFromPage(MainWindow.ControlBehavior.TabControl, MainWindow.ControlBehavior.SetAutoTheme, 2, MonitorName.SelectedItem.ToString(), true);
                        break;
                }
            }
        }

        /// <summary>
        /// Checked is raised only when a button changes from unchecked. Moving the check to NoShow
        /// first, when NoShow shares the tabs' radio group, lets the default tab below raise its
        /// handler again even if it was already checked.
        /// </summary>
        private void SetTabInitial()
        {
            NoShow.IsChecked = true;
            // Default tab by series: MainStream and Portable open Splendid, ProArt opens Preset,
            // LightBar opens LightBar, and every other series, NONE included, opens GameVisual.
            switch (DeviceStatus.Series)
            {
                case ProductLine.MainStream:
                case ProductLine.Portable:
                    Splendid.IsChecked = true;
                    break;

                case ProductLine.ProArt:
                    Preset.IsChecked = true;
                    break;

                case ProductLine.LightBar:
                    LightBar.IsChecked = true;
                    break;

                default:
                    GameVisual.IsChecked = true;
                    break;
            }

            // Re-enables six tabs that SetSupportStatus or a lock may have disabled. MultiScreen,
            // HotKey and DeviceInfo are left as they are.
            GamePlus.IsEnabled = true;
            OLEDSettings.IsEnabled = true;
            EyeCare.IsEnabled = true;
            SystemSettings.IsEnabled = true;
            ApplicationSettings.IsEnabled = true;
            Help.IsEnabled = true;
        }

        /// <summary>
        /// Collapses every series-specific tab first and puts back the shared ones, so no tab from
        /// the previous device stays visible. Each case then shows its own tabs and places them by
        /// top margin in steps of 48. For example, Portable puts MultiScreen at 246, HotKey at 294,
        /// AppSync at 342 and SystemSettings at 390.
        /// </summary>
        public void SetTabItemsOrderByDevice(ProductLine deviceSeries)
        {
            GameVisual.Visibility = System.Windows.Visibility.Collapsed;
            Splendid.Visibility = System.Windows.Visibility.Collapsed;
            Preset.Visibility = System.Windows.Visibility.Collapsed;
            LightBar.Visibility = System.Windows.Visibility.Collapsed;
            GamePlus.Visibility = System.Windows.Visibility.Collapsed;
            EyeCare.Visibility = System.Windows.Visibility.Collapsed;
            OLEDSettings.Visibility = System.Windows.Visibility.Collapsed;
            
            // Tabs shared by all series start visible; the LightBar and NONE cases collapse some
            // of them again.
            SystemSettings.Visibility = System.Windows.Visibility.Visible;
            MultiScreen.Visibility = System.Windows.Visibility.Visible;
            HotKey.Visibility = System.Windows.Visibility.Visible;
            AdvanceSettings.Visibility = System.Windows.Visibility.Collapsed;
            AppSync.Visibility = System.Windows.Visibility.Collapsed;

            switch (deviceSeries)
            {
                case ProductLine.Gaming:
                    GameVisual.Visibility = System.Windows.Visibility.Visible;
                    GamePlus.Visibility = System.Windows.Visibility.Visible;
                    AppSync.Visibility = System.Windows.Visibility.Visible;
                    // SetOLEDFunction reads DeviceStatus.Series rather than deviceSeries. It
                    // places these tabs only when the shared value equals the series passed in, as
                    // it does when DeviceName_SelectionChanged is the caller.
                    SetOLEDFunction(DisplayVariables.IsOledDevice);
                    break;

                case ProductLine.MainStream:
                    Splendid.Visibility = System.Windows.Visibility.Visible;
                    GamePlus.Visibility = System.Windows.Visibility.Visible;
                    EyeCare.Visibility = System.Windows.Visibility.Visible;
                    AppSync.Visibility = System.Windows.Visibility.Visible;

                    // MainStream shows EyeCare as an extra tab, so its stack starts one step lower
                    // than Portable's, at 294 instead of 246.
                    MultiScreen.Margin = new Thickness(0, 294, 0, 0);
                    HotKey.Margin = new Thickness(0, 342, 0, 0);
                    AppSync.Margin = new Thickness(0, 390, 0, 0);
                    SystemSettings.Margin = new Thickness(0, 438, 0, 0);
                    break;

                case ProductLine.Portable:
                    Splendid.Visibility = System.Windows.Visibility.Visible;
                    GamePlus.Visibility = System.Windows.Visibility.Visible;
                    AppSync.Visibility = System.Windows.Visibility.Visible;

                    MultiScreen.Margin = new Thickness(0, 246, 0, 0);
                    HotKey.Margin = new Thickness(0, 294, 0, 0);
                    AppSync.Margin = new Thickness(0, 342, 0, 0);
                    SystemSettings.Margin = new Thickness(0, 390, 0, 0);
                    break;

                case ProductLine.ProArt:
                    Preset.Visibility = System.Windows.Visibility.Visible;
                    AppSync.Visibility = System.Windows.Visibility.Visible;
                    SetOLEDFunction(DisplayVariables.IsOledDevice);
                    break;

                case ProductLine.LightBar:
                    LightBar.Visibility = System.Windows.Visibility.Visible;
                    // LightBar moves its own tab up to 151, and the stack below begins at 198.
                    LightBar.Margin = new Thickness(0, 151, 0, 0);
                    AdvanceSettings.Visibility = System.Windows.Visibility.Visible;
                    
                    // Without that display, MultiScreen and HotKey are hidden, and AdvanceSettings
                    // and SystemSettings move up two steps to 198 and 246.
                    if (DeviceStatus.isBRIVERIADisplayExist)
                    {
                        MultiScreen.Margin = new Thickness(0, 198, 0, 0);
                        HotKey.Margin = new Thickness(0, 246, 0, 0);
                        AdvanceSettings.Margin = new Thickness(0, 294, 0, 0);
                        SystemSettings.Margin = new Thickness(0, 342, 0, 0);
                    }
                    else
                    {
                        MultiScreen.Visibility = System.Windows.Visibility.Collapsed;
                        HotKey.Visibility = System.Windows.Visibility.Collapsed;
                        
                        AdvanceSettings.Margin = new Thickness(0, 198, 0, 0);
                        SystemSettings.Margin = new Thickness(0, 246, 0, 0);
                    }
                    break;

                // With an unknown series, only Splendid stays, plus MultiScreen at 198 when
                // IsBRIVERIADisplay is set.
                case ProductLine.NONE:
                    Splendid.Visibility = System.Windows.Visibility.Visible;
                    MultiScreen.Visibility = System.Windows.Visibility.Collapsed;
                    HotKey.Visibility = System.Windows.Visibility.Collapsed;
                    AdvanceSettings.Visibility = System.Windows.Visibility.Collapsed;
                    AppSync.Visibility = System.Windows.Visibility.Collapsed;

                    SystemSettings.Visibility = System.Windows.Visibility.Collapsed;

                    if (DisplayVariables.IsBRIVERIADisplay)
                    {
                        MultiScreen.IsEnabled = true;
                        MultiScreen.Margin = new Thickness(0, 198, 0, 0);
                        MultiScreen.Visibility = System.Windows.Visibility.Visible;
                    }
                    break;

                // Any other series shows the gaming tabs without AppSync, so SystemSettings sits
                // at 342 instead of 390.
                default:
                    GameVisual.Visibility = System.Windows.Visibility.Visible;
                    GamePlus.Visibility = System.Windows.Visibility.Visible;

                    MultiScreen.Margin = new Thickness(0, 246, 0, 0);
                    HotKey.Margin = new Thickness(0, 294, 0, 0);
                    SystemSettings.Margin = new Thickness(0, 342, 0, 0);
                    break;
            }
        }

        /// <summary>
        /// Places the tabs below the series tabs for Gaming and ProArt only; other series are left
        /// unchanged. An OLED device inserts OLEDSettings and pushes every later tab down by 48.
        /// Example for Gaming: OLEDSettings 246, MultiScreen 294, HotKey 342, AppSync 390,
        /// SystemSettings 438. Without OLED, each tab moves up one step, starting at 246.
        /// </summary>
        public void SetOLEDFunction(bool isOLED)
        {
            if (DeviceStatus.Series == ProductLine.Gaming)
            {
                if (isOLED)
                {
                    OLEDSettings.Visibility = System.Windows.Visibility.Visible;
                    OLEDSettings.Margin = new Thickness(0, 246, 0, 0);
                    MultiScreen.Margin = new Thickness(0, 294, 0, 0);
                    HotKey.Margin = new Thickness(0, 342, 0, 0);
                    AppSync.Margin = new Thickness(0, 390, 0, 0);
                    SystemSettings.Margin = new Thickness(0, 438, 0, 0);
                }
                else
                {
                    OLEDSettings.Visibility = System.Windows.Visibility.Collapsed;
                    MultiScreen.Margin = new Thickness(0, 246, 0, 0);
                    HotKey.Margin = new Thickness(0, 294, 0, 0);
                    AppSync.Margin = new Thickness(0, 342, 0, 0);
                    SystemSettings.Margin = new Thickness(0, 390, 0, 0);
                }
            }
            else if (DeviceStatus.Series == ProductLine.ProArt)
            {
                // ProArt has one series tab where Gaming has two, so every position here is one
                // step of 48 higher than in the Gaming branch.
                if (isOLED)
                {
                    OLEDSettings.Visibility = System.Windows.Visibility.Visible;
                    OLEDSettings.Margin = new Thickness(0, 198, 0, 0);
                    MultiScreen.Margin = new Thickness(0, 246, 0, 0);
                    HotKey.Margin = new Thickness(0, 294, 0, 0);
                    AppSync.Margin = new Thickness(0, 342, 0, 0);
                    SystemSettings.Margin = new Thickness(0, 390, 0, 0);
                }
                else
                {
                    OLEDSettings.Visibility = System.Windows.Visibility.Collapsed;
                    MultiScreen.Margin = new Thickness(0, 198, 0, 0);
                    HotKey.Margin = new Thickness(0, 246, 0, 0);
                    AppSync.Margin = new Thickness(0, 294, 0, 0);
                    SystemSettings.Margin = new Thickness(0, 342, 0, 0);
                }
            }
        }

        /// <summary>
        /// Runs through Dispatcher.Invoke so it can be called from a background thread. Invoke is
        /// synchronous and waits for the UI thread. Only Gaming devices react: a true flag disables
        /// GamePlus and OLEDSettings, and false enables them.
        /// </summary>
        public void SetGamePlusTabByPowerFlag(bool powerFlag)
        {
            System.Action action = () =>
            {
                if (DeviceStatus.Series == ProductLine.Gaming)
                {
                    if (powerFlag)
                    {
                        GamePlus.IsEnabled = false;
                        OLEDSettings.IsEnabled = false;
                    }
                    else
                    {
                        GamePlus.IsEnabled = true;
                        OLEDSettings.IsEnabled = true;
                    }
                }
            };

            this.Dispatcher.Invoke(action);
        }

        private void GameVisual_Checked(object sender, RoutedEventArgs e)
        {
            // Every Checked handler passes the same index and name. SelectedItem must be non-null
            // when a tab is checked, or ToString throws.
            mainWindow.CallFromPage(MainWindow.ControlBehavior.TabControl, MainWindow.ControlBehavior.GameVisual, (uint)MonitorName.SelectedIndex, MonitorName.SelectedItem.ToString(), true);
        }

        private void LightBar_Checked(object sender, RoutedEventArgs e)
        {
            mainWindow.CallFromPage(MainWindow.ControlBehavior.TabControl, MainWindow.ControlBehavior.LightBar, (uint)MonitorName.SelectedIndex, MonitorName.SelectedItem.ToString(), true);
        }

        private void GamePlus_Checked(object sender, RoutedEventArgs e)
        {
            mainWindow.CallFromPage(MainWindow.ControlBehavior.TabControl, MainWindow.ControlBehavior.GamePlus, (uint)MonitorName.SelectedIndex, MonitorName.SelectedItem.ToString(), true);
        }

        private void OLED_Checked(object sender, RoutedEventArgs e)
        {
            mainWindow.CallFromPage(MainWindow.ControlBehavior.TabControl, MainWindow.ControlBehavior.OLEDSettings, (uint)MonitorName.SelectedIndex, MonitorName.SelectedItem.ToString(), true);
        }

        private void EyeCare_Checked(object sender, RoutedEventArgs e)
        {
            mainWindow.CallFromPage(MainWindow.ControlBehavior.TabControl, MainWindow.ControlBehavior.EyeCare, (uint)MonitorName.SelectedIndex, MonitorName.SelectedItem.ToString(), true);
        }

        private void System_Checked(object sender, RoutedEventArgs e)
        {
            mainWindow.CallFromPage(MainWindow.ControlBehavior.TabControl, MainWindow.ControlBehavior.SystemSettings, (uint)MonitorName.SelectedIndex, MonitorName.SelectedItem.ToString(), true);
        }

        private void MultiScreen_Checked(object sender, RoutedEventArgs e)
        {
            mainWindow.CallFromPage(MainWindow.ControlBehavior.TabControl, MainWindow.ControlBehavior.MultiScreen, (uint)MonitorName.SelectedIndex, MonitorName.SelectedItem.ToString(), true);
        }

        private void HotKey_Checked(object sender, RoutedEventArgs e)
        {
            mainWindow.CallFromPage(MainWindow.ControlBehavior.TabControl, MainWindow.ControlBehavior.HotKey, (uint)MonitorName.SelectedIndex, MonitorName.SelectedItem.ToString(), true);
        }

        private void AdvanceSettings_Checked(object sender, RoutedEventArgs e)
        {
            mainWindow.CallFromPage(MainWindow.ControlBehavior.TabControl, MainWindow.ControlBehavior.AdvancedSettings, (uint)MonitorName.SelectedIndex, MonitorName.SelectedItem.ToString(), true);
        }

        private void AppSync_Checked(object sender, RoutedEventArgs e)
        {
            mainWindow.CallFromPage(MainWindow.ControlBehavior.TabControl, MainWindow.ControlBehavior.AppSync, (uint)MonitorName.SelectedIndex, MonitorName.SelectedItem.ToString(), true);
        }

        private void DeviceInfo_Checked(object sender, RoutedEventArgs e)
        {
            mainWindow.CallFromPage(MainWindow.ControlBehavior.TabControl, MainWindow.ControlBehavior.DeviceInfo, (uint)MonitorName.SelectedIndex, MonitorName.SelectedItem.ToString(), true);
        }

        private void Application_Checked(object sender, RoutedEventArgs e)
        {
            mainWindow.CallFromPage(MainWindow.ControlBehavior.TabControl, MainWindow.ControlBehavior.ApplicationSettings, (uint)MonitorName.SelectedIndex, MonitorName.SelectedItem.ToString(), true);
        }

        /// <summary>
        /// Runs only after the first initialisation is done. It tells the main window, then opens
        /// the support page in the default browser through the shell. Any exception from either
        /// step is ignored.
        /// </summary>
        private void Help_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!mainWindow.IsFirstInit)
                {
                    mainWindow.CallFromPage(MainWindow.ControlBehavior.TabControl, MainWindow.ControlBehavior.HelpPage, (uint)MonitorName.SelectedIndex, MonitorName.SelectedItem.ToString(), true);
                    String path = "https://www.vendor.example/support/FAQ/1050223";
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo { FileName = path, UseShellExecute = true });
                }
            }
            catch
            {

            }
            // Help is unchecked every time, even when nothing was opened, so it acts like a button
            // and raises Checked again on the next click.
            Help.IsChecked = false;
        }
    }
}
