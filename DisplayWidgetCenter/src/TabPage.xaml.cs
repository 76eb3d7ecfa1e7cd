/*
 * Drives the device picker and tab strip of the main window. When a device is picked in
 * MonitorName, the page resets the shared DisplayVariables flags and reloads them from per-device
 * lists indexed by the selected position. It then sets which tabs are visible and at what vertical
 * offset for the device's ProductLine, picks a theme and checks a starting tab. Tab Checked
 * handlers forward a ControlBehavior value, the selected index and the device name to
 * MainWindow.CallFromPage. A device-list refresh remembers the checked tab and a model-plus-serial
 * key, so the same device and tab can be reselected after re-enumeration. HID connect events from
 * the dial helper set a static flag that decides whether the calibration and OSD tabs appear.
 */
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using static DisplayWidgetCenter.MainWindow;
using WindowsForms = System.Windows.Forms;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// TabPage.xaml 的互動邏輯
    /// </summary>
    public partial class TabPage : BasePage
    {
        /// <summary>
        /// Owning window; every tab switch, language load, theme change and device setup step is
        /// routed through its CallFromPage.
        /// </summary>
        private MainWindow mainWindow;
        /// <summary>
        /// Process-wide helper obtained from BRIVERIADialHelper.Instance; only its
        /// HIDConnectReceived event is used here.
        /// </summary>
        private BRIVERIADialHelper _briveriaDialHelper;
        /// <summary>
        /// Key from GetDeviceSelectionKey for the device last set up by SelectTabForDevice: the
        /// model name, a newline, then the serial number. It is null when the device could not be
        /// identified uniquely, and then the next refresh restores neither the index nor the tab.
        /// </summary>
        private string _selectedDeviceKey;
        /// <summary>
        /// Tab that was checked when a refresh began. SetEnumeratedDeviceList captures it only
        /// while the field is null, so later refreshes keep the first capture. LockDeviceList(true)
        /// clears it, and so does any selection that does not restore it.
        /// </summary>
        private RadioButton _tabBeforeDeviceRefresh;
        /// <summary>
        /// True only while SetEnumeratedDeviceList replaces the item source and index, so
        /// SelectTabForDevice can tell a refresh-driven selection change from one made by the user.
        /// </summary>
        private bool _isRefreshingDeviceList;
        /// <summary>
        /// Click counter for Debug_Click; it goes back to zero when it reaches ten.
        /// </summary>
        private int debugCount = 0;
        /// <summary>
        /// Static, so the state from the last HID connect event is shared by every TabPage
        /// instance; SetCaliOTabPosition reads it after each relayout to decide whether the
        /// calibration and OSD tabs are shown.
        /// </summary>
        private static bool IsMCA02Exist = false;

        public TabPage(MainWindow mainWin)
        {
            mainWindow = mainWin;

            InitializeComponent();

            // Singleton instance, so every TabPage subscribes to the same helper.
            _briveriaDialHelper = BRIVERIADialHelper.Instance;
            // Subscribed after InitializeComponent, so the handler, which touches named tab
            // controls, cannot run before those controls exist.
            _briveriaDialHelper.HIDConnectReceived += new HIDConnectEventHandler(this.HIDConnectReceived);
        }

        /// <summary>
        /// May be raised on any thread. All UI work is marshalled with Dispatcher.Invoke, which
        /// blocks the raising thread until the UI thread has run the delegate.
        /// </summary>
        private void HIDConnectReceived(object sender, HIDConnectEventArgs e)
        {
            Log.Information("[DisplayWidgetCenter::HIDConnectReceived] Device Status Change: " + e.NewValue.ToString());

            Action del = delegate
            {
                if (e.NewValue)
                {
                    // The flag is stored before the visibility change, so a later relayout through
                    // SetCaliOTabPosition agrees with what is shown here.
                    IsMCA02Exist = true;
                    // On connect, visibility depends on the series: ProArt shows both
                    // ProArtCalibration and OSDControl, NONE shows neither, and any other series
                    // shows only OSDControl.
                    if (DeviceStatus.Series == ProductLine.ProArt)
                    {
                        this.ProArtCalibration.Visibility = Visibility.Visible;
                        this.OSDControl.Visibility = Visibility.Visible;
                    }
                    else if (DeviceStatus.Series == ProductLine.NONE)
                    {
                        this.ProArtCalibration.Visibility = Visibility.Hidden;
                        this.OSDControl.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        this.ProArtCalibration.Visibility = Visibility.Hidden;
                        this.OSDControl.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    // On disconnect both tabs are hidden, but their margins stay where the last
                    // relayout put them.
                    IsMCA02Exist = false;
                    this.ProArtCalibration.Visibility = Visibility.Hidden;
                    this.OSDControl.Visibility = Visibility.Hidden;
                }

                // A newly shown calibration tab may end below the baseline height, so the scroll
                // grid height is recomputed after every change.
                RefreshTabScrollHeight();
            };
            this.Dispatcher.Invoke(del);
        }

        public void LockDeviceList(bool isEnable)
        {
            // Unlocking drops any saved tab, so the next refresh captures the tab that is checked
            // at that moment.
            if (isEnable)
            {
                _tabBeforeDeviceRefresh = null;
            }

            if (isEnable)
            {
                MonitorName.IsEnabled = true;
                // Even when unlocked, the picker stays disabled with zero or one entry, since
                // there is no other device to switch to.
                if (MonitorName.Items.Count < 2)
                {
                    MonitorName.IsEnabled = false;
                }
            }
            else
            {
                MonitorName.IsEnabled = false;
            }

            // The tab buttons follow the same flag, so locking freezes both the picker and the
            // tabs.
            LockTabButton(isEnable);
        }
		
        /// <summary>
        /// Both branches toggle the same eighteen tab buttons. AdvanceSettings, DisplayBattery,
        /// NoShow and the glasses tabs are not touched and keep their enabled state.
        /// </summary>
        private void LockTabButton(bool isEnable)
        {
            if (isEnable)
            {
                GameVisual.IsEnabled    = true;
                Splendid.IsEnabled      = true;
                Preset.IsEnabled        = true;
                LightBar.IsEnabled      = true;
                GamePlus.IsEnabled      = true;
                OLEDSettings.IsEnabled  = true;
                EyeCare.IsEnabled       = true;
                SystemSettings.IsEnabled = true;
                MultiScreen.IsEnabled   = true;
                HotKey.IsEnabled        = true;
                AppSync.IsEnabled       = true;
                AIAgent.IsEnabled       = true;
                ColorCalibration.IsEnabled      = true;
                ProArtCalibration.IsEnabled     = true;
                OSDControl.IsEnabled    = true;
                DeviceInfo.IsEnabled = true;
                ApplicationSettings.IsEnabled = true;
                Help.IsEnabled          = true;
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
                AppSync.IsEnabled = false;
                AIAgent.IsEnabled = false;
                ColorCalibration.IsEnabled = false;
                ProArtCalibration.IsEnabled = false;
                OSDControl.IsEnabled = false;
                HotKey.IsEnabled = false;
                DeviceInfo.IsEnabled = false;
                ApplicationSettings.IsEnabled = false;
                Help.IsEnabled = false;
            }
        }

        /// <summary>
        /// A true value re-enables only MultiScreen, HotKey, AppSync and DeviceInfo. GamePlus,
        /// OLEDSettings, EyeCare, SystemSettings and AIAgent, disabled by an earlier false call,
        /// stay disabled until SetTabInitial or LockTabButton(true) enables them.
        /// </summary>
        public void SetSupportStatus(bool isSupport)
        {
            if (isSupport)
            {
                MultiScreen.IsEnabled = true;
                HotKey.IsEnabled = true;
                AppSync.IsEnabled = true;
                DeviceInfo.IsEnabled = true;
            }
            else
            {
                // Unsupported devices are moved to GameVisual before the other tabs are disabled.
                // Checking it raises its Checked handler if it was not already checked.
                this.GameVisual.IsChecked = true;
                // In debug mode the disabling is skipped and the tabs keep their current enabled
                // state.
                if (!MainWindow.IsDebugMode)
                {
                    this.GamePlus.IsEnabled = false;
                    this.OLEDSettings.IsEnabled = false;
                    this.EyeCare.IsEnabled = false;
                    this.SystemSettings.IsEnabled = false;
                    MultiScreen.IsEnabled = false;
                    HotKey.IsEnabled = false;
                    AppSync.IsEnabled = false;
                    DeviceInfo.IsEnabled = false;
                    AIAgent.IsEnabled = false;
                }
                // Runs after the disable block, so for a BRIVERIA display MultiScreen ends up
                // enabled even outside debug mode.
                if (DisplayVariables.IsBRIVERIADisplay)
                {
                    MultiScreen.IsEnabled = true;
                }
            }

        }

        private void Debug_Click(object sender, RoutedEventArgs e)
        {
            // Every tenth click writes 1 to UserVariables.UIsSetToDebugLog, logs the change and
            // shows a notice asking for a restart. The counter is reset so that another ten clicks
            // are needed to show the notice again.
            debugCount++;
            if(debugCount >= 10)
            {
                UserVariables.UIsSetToDebugLog = 1;
                debugCount = 0;
                Log.Information("[DisplayWidgetCenter::Debug_Click] Set to debug mode !!");
                string message = @" Enable debug mode, please close App and restart again.";

                CompleteWindow completeWindow = new CompleteWindow(false, false, null, mainWindow.Height, mainWindow.Width, message);
                // The notice is owned by the application main window and centred on it. Show is
                // modeless, so the click handler returns at once.
                completeWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                completeWindow.Owner = Application.Current.MainWindow;
                completeWindow.Show();
            }

        }
        public void SetLanguageAndStringUI()
        {
            // SetStringUI runs after SetLanguageDictionary and picks the DeviceInfo and Help
            // styles again for the current DeviceStatus.DeviceLanguageCode.
            SetLanguageDictionary();
            SetStringUI();
        }

        /// <summary>
        /// Builds a new resource dictionary from the theme file for DeviceStatus.DeviceTheme and
        /// reads the DeviceInfo and Help tab styles from it by language code. Only at the end is it
        /// installed in slot 0 of the application's merged dictionaries, so the styles come from
        /// the new dictionary whatever slot 0 held before. A key that is missing or not a Style
        /// gives null through the as cast.
        /// </summary>
        private void SetStringUI()
        {
            ResourceDictionary StringDict = new ResourceDictionary();

            if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
            {
                StringDict.Source = new Uri("..\\Themes\\Theme_ROG.xaml", UriKind.Relative);
                // Under the ROG theme only codes 10 and 9 get their own Help styles, and
                // DeviceInfo always uses the default style. The DE DeviceInfo variant is chosen
                // only in the Standard and ProArt branches.
                if (DeviceStatus.DeviceLanguageCode == 10)//Spanish
                {
                    DeviceInfo.Style = StringDict["RadioButtonStyleDeviceInfo"] as Style;

                    Help.Style = StringDict["RadioButtonStyleHelpSP"] as Style;
                }
                else
                {
                    DeviceInfo.Style = StringDict["RadioButtonStyleDeviceInfo"] as Style;

                    if (DeviceStatus.DeviceLanguageCode == 9)
                    {
                        Help.Style = StringDict["RadioButtonStyleHelpRU"] as Style;
                    }
                    else
                    {
                        Help.Style = StringDict["RadioButtonStyleHelp"] as Style;
                    }
                        
                }
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
            {
                StringDict.Source = new Uri("..\\Themes\\Theme_STD.xaml", UriKind.Relative);
                if (DeviceStatus.DeviceLanguageCode == 10)//Spanish
                {
                    DeviceInfo.Style = StringDict["RadioButtonStyleDeviceInfo"] as Style;

                    Help.Style = StringDict["RadioButtonStyleHelpSP"] as Style;
                }
                else if (DeviceStatus.DeviceLanguageCode == 4 || DeviceStatus.DeviceLanguageCode == 5 || DeviceStatus.DeviceLanguageCode == 9) //DE
                {
                    DeviceInfo.Style = StringDict["RadioButtonStyleDeviceInfoDE"] as Style;
                    if(DeviceStatus.DeviceLanguageCode == 9)
                    {
                        Help.Style = StringDict["RadioButtonStyleHelpRU"] as Style;
                    }
                    else
                    {
                        Help.Style = StringDict["RadioButtonStyleHelpDE"] as Style;
                    }
                }
                else
                {
                    DeviceInfo.Style = StringDict["RadioButtonStyleDeviceInfo"] as Style;

                    Help.Style = StringDict["RadioButtonStyleHelp"] as Style;
                }
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
            {
                StringDict.Source = new Uri("..\\Themes\\Theme_ProArt.xaml", UriKind.Relative);
                // Same language mapping as the Standard branch, read from the ProArt theme file.
                if (DeviceStatus.DeviceLanguageCode == 10)//Spanish
                {
                    DeviceInfo.Style = StringDict["RadioButtonStyleDeviceInfo"] as Style;

                    Help.Style = StringDict["RadioButtonStyleHelpSP"] as Style;
                }
                else if (DeviceStatus.DeviceLanguageCode == 4 || DeviceStatus.DeviceLanguageCode == 5 || DeviceStatus.DeviceLanguageCode == 9) //DE
                {
                    DeviceInfo.Style = StringDict["RadioButtonStyleDeviceInfoDE"] as Style;
                    if (DeviceStatus.DeviceLanguageCode == 9)
                    {
                        Help.Style = StringDict["RadioButtonStyleHelpRU"] as Style;
                    }
                    else
                    {
                        Help.Style = StringDict["RadioButtonStyleHelpDE"] as Style;
                    }
                }
                else
                {
                    DeviceInfo.Style = StringDict["RadioButtonStyleDeviceInfo"] as Style;

                    Help.Style = StringDict["RadioButtonStyleHelp"] as Style;
                }
            }

            // Needs at least one existing merged dictionary, since slot 0 of an empty collection
            // cannot be assigned. For a theme outside the three branches the new dictionary has no
            // Source and the tab styles are left as they were.
            Application.Current.Resources.MergedDictionaries[0] = StringDict;
        }

        /// <summary>
        /// Sets the tab grid background for the current theme, reloads the theme dictionary and
        /// styles through SetStringUI, then swaps the glasses tab icons. A theme outside the three
        /// branches changes neither the background nor the dictionary, and the icon step has no
        /// branch for it either.
        /// </summary>
        public void SetThemeStyle()
        {
            if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
            {
                // A transparent grid lets whatever lies behind the tab strip show through under
                // the ROG theme.
                TabGrid.Background = new SolidColorBrush(Colors.Transparent);
                SetStringUI();
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
            {
                // Start and end points (0,0) and (1,1) are relative to the grid's bounds, so the
                // gradient runs diagonally from the top-left corner to the bottom-right corner
                // between the two stop colours.
                LinearGradientBrush linearGradientBrush = new LinearGradientBrush();
                linearGradientBrush.StartPoint = new Point(0, 0);
                linearGradientBrush.EndPoint = new Point(1, 1);
                linearGradientBrush.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#0074ff"), 0));
                linearGradientBrush.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#1452cc"), 1));
                TabGrid.Background = linearGradientBrush;
                SetStringUI();
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
            {
                TabGrid.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                SetStringUI();
            }

            // Icons are set after the dictionary swap, and they do not depend on it.
            SetAirVisionIconByTheme();
        }

        /// <summary>
        /// Assigns the normal, checked and mouse-over icons of the glasses tabs from per-theme
        /// image folders. Under ROG all three states use the same normal image. Standard uses a
        /// selected image for both checked and hover, and ProArt has a separate image for each
        /// state. GlassesSystemSettings gets no icon here.
        /// </summary>
        private void SetAirVisionIconByTheme()
        {
            if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
            {
                VirtualScreenSetting.IconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/ROG/briveria_dwc_sidebar_icon_ScreenLayout_Settings_n.png");
                VirtualScreenSetting.CheckedIconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/ROG/briveria_dwc_sidebar_icon_ScreenLayout_Settings_n.png");
                VirtualScreenSetting.MouseOverIconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/ROG/briveria_dwc_sidebar_icon_ScreenLayout_Settings_n.png");

                SpatialScreenSettings.IconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/ROG/briveria_dwc_sidebar_icon_SpatialScreen_n.png");
                SpatialScreenSettings.CheckedIconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/ROG/briveria_dwc_sidebar_icon_SpatialScreen_n.png");
                SpatialScreenSettings.MouseOverIconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/ROG/briveria_dwc_sidebar_icon_SpatialScreen_n.png");

                GameAssistSettings.IconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/ROG/briveria_dwc_sidebar_icon_GameAssist_n.png");
                GameAssistSettings.CheckedIconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/ROG/briveria_dwc_sidebar_icon_GameAssist_n.png");
                GameAssistSettings.MouseOverIconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/ROG/briveria_dwc_sidebar_icon_GameAssist_n.png");

                DistanceSettings.IconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/ROG/briveria_dwc_sidebar_icon_Distance_n.png");
                DistanceSettings.CheckedIconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/ROG/briveria_dwc_sidebar_icon_Distance_n.png");
                DistanceSettings.MouseOverIconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/ROG/briveria_dwc_sidebar_icon_Distance_n.png");

                DisplaySettings.IconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/ROG/briveria_dwc_sidebar_icon_Image_Mode_n.png");
                DisplaySettings.CheckedIconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/ROG/briveria_dwc_sidebar_icon_Image_Mode_n.png");
                DisplaySettings.MouseOverIconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/ROG/briveria_dwc_sidebar_icon_Image_Mode_n.png");

                GestureSettings.IconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/ROG/briveria_dwc_sidebar_icon_Gesture_Hotkey_n.png");
                GestureSettings.CheckedIconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/ROG/briveria_dwc_sidebar_icon_Gesture_Hotkey_n.png");
                GestureSettings.MouseOverIconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/ROG/briveria_dwc_sidebar_icon_Gesture_Hotkey_n.png");

                AboutGlasses.IconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/ROG/briveria_dwc_sidebar_icon_About_n.png");
                AboutGlasses.CheckedIconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/ROG/briveria_dwc_sidebar_icon_About_n.png");
                AboutGlasses.MouseOverIconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/ROG/briveria_dwc_sidebar_icon_About_n.png");
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
            {
                // Under Standard, SpatialScreenSettings uses the same ScreenLayout_Settings images
                // as VirtualScreenSetting.
                VirtualScreenSetting.IconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/STD/briveria_dwc_sidebar_icon_ScreenLayout_Settings_n.png");
                VirtualScreenSetting.CheckedIconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/STD/briveria_dwc_sidebar_icon_ScreenLayout_Settings_s.png");
                VirtualScreenSetting.MouseOverIconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/STD/briveria_dwc_sidebar_icon_ScreenLayout_Settings_s.png");

                SpatialScreenSettings.IconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/STD/briveria_dwc_sidebar_icon_ScreenLayout_Settings_n.png");
                SpatialScreenSettings.CheckedIconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/STD/briveria_dwc_sidebar_icon_ScreenLayout_Settings_s.png");
                SpatialScreenSettings.MouseOverIconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/STD/briveria_dwc_sidebar_icon_ScreenLayout_Settings_s.png");

                // GameAssistSettings takes its images from the ROG folder under every theme.
                GameAssistSettings.IconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/ROG/briveria_dwc_sidebar_icon_GameAssist_n.png");
                GameAssistSettings.CheckedIconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/ROG/briveria_dwc_sidebar_icon_GameAssist_n.png");
                GameAssistSettings.MouseOverIconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/ROG/briveria_dwc_sidebar_icon_GameAssist_n.png");

                DistanceSettings.IconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/STD/briveria_dwc_sidebar_icon_Distance_n.png");
                DistanceSettings.CheckedIconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/STD/briveria_dwc_sidebar_icon_Distance_s.png");
                DistanceSettings.MouseOverIconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/STD/briveria_dwc_sidebar_icon_Distance_s.png");

                DisplaySettings.IconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/STD/briveria_dwc_sidebar_icon_Image_Mode_n.png");
                DisplaySettings.CheckedIconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/STD/briveria_dwc_sidebar_icon_Image_Mode_s.png");
                DisplaySettings.MouseOverIconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/STD/briveria_dwc_sidebar_icon_Image_Mode_s.png");

                GestureSettings.IconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/STD/briveria_dwc_sidebar_icon_Gesture_Hotkey_n.png");
                GestureSettings.CheckedIconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/STD/briveria_dwc_sidebar_icon_Gesture_Hotkey_s.png");
                GestureSettings.MouseOverIconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/STD/briveria_dwc_sidebar_icon_Gesture_Hotkey_s.png");

                AboutGlasses.IconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/STD/briveria_dwc_sidebar_icon_About_n.png");
                AboutGlasses.CheckedIconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/STD/briveria_dwc_sidebar_icon_About_s.png");
                AboutGlasses.MouseOverIconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/STD/briveria_dwc_sidebar_icon_About_s.png");
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
            {
                VirtualScreenSetting.IconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/ProArt/briveria_dwc_sidebar_icon_ScreenLayout_Settings_n.png");
                VirtualScreenSetting.CheckedIconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/ProArt/briveria_dwc_sidebar_icon_ScreenLayout_Settings_s.png");
                VirtualScreenSetting.MouseOverIconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/ProArt/briveria_dwc_sidebar_icon_ScreenLayout_Settings_h.png");

                // As under Standard, SpatialScreenSettings shares the ScreenLayout_Settings
                // images, here with a separate hover image.
                SpatialScreenSettings.IconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/ProArt/briveria_dwc_sidebar_icon_ScreenLayout_Settings_n.png");
                SpatialScreenSettings.CheckedIconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/ProArt/briveria_dwc_sidebar_icon_ScreenLayout_Settings_s.png");
                SpatialScreenSettings.MouseOverIconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/ProArt/briveria_dwc_sidebar_icon_ScreenLayout_Settings_h.png");

                GameAssistSettings.IconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/ROG/briveria_dwc_sidebar_icon_GameAssist_n.png");
                GameAssistSettings.CheckedIconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/ROG/briveria_dwc_sidebar_icon_GameAssist_n.png");
                GameAssistSettings.MouseOverIconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/ROG/briveria_dwc_sidebar_icon_GameAssist_n.png");

                DistanceSettings.IconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/ProArt/briveria_dwc_sidebar_icon_Distance_n.png");
                DistanceSettings.CheckedIconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/ProArt/briveria_dwc_sidebar_icon_Distance_s.png");
                DistanceSettings.MouseOverIconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/ProArt/briveria_dwc_sidebar_icon_Distance_h.png");

                DisplaySettings.IconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/ProArt/briveria_dwc_sidebar_icon_Image_Mode_n.png");
                DisplaySettings.CheckedIconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/ProArt/briveria_dwc_sidebar_icon_Image_Mode_s.png");
                DisplaySettings.MouseOverIconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/ProArt/briveria_dwc_sidebar_icon_Image_Mode_h.png");

                GestureSettings.IconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/ProArt/briveria_dwc_sidebar_icon_Gesture_Hotkey_n.png");
                GestureSettings.CheckedIconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/ProArt/briveria_dwc_sidebar_icon_Gesture_Hotkey_s.png");
                GestureSettings.MouseOverIconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/ProArt/briveria_dwc_sidebar_icon_Gesture_Hotkey_h.png");

                AboutGlasses.IconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/ProArt/briveria_dwc_sidebar_icon_About_n.png");
                AboutGlasses.CheckedIconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/ProArt/briveria_dwc_sidebar_icon_About_s.png");
                AboutGlasses.MouseOverIconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/ProArt/briveria_dwc_sidebar_icon_About_h.png");
            }
        }

        /// <summary>
        /// Can be called from a non-UI thread because the change is marshalled with
        /// Dispatcher.Invoke. Hidden rather than Collapsed keeps the image's layout slot, so
        /// nothing around it moves.
        /// </summary>
        public void SetNewFWReminderIcon(bool isShow)
        {
            Action del = delegate
            {
                if (isShow)
                {
                    FWUpdateRemindImage.Visibility = Visibility.Visible;
                }
                else
                {
                    FWUpdateRemindImage.Visibility = Visibility.Hidden;
                }
            };
            this.Dispatcher.Invoke(del);
        }

        /// <summary>
        /// Must run after DeviceStatus.DeviceName is set for the new selection. It reads the name
        /// as stored, before the caller upper-cases it, and derives the series from the cleaned
        /// model name rather than the raw name.
        /// </summary>
        private void GetCloudEventBaseName()
        {
            CloudEventName.CloudEventModelName = Utils.ExtractAndCleanString(DeviceStatus.DeviceName);
            CloudEventName.CloudEventSeries = Utils.GetProductLine(CloudEventName.CloudEventModelName).ToString();
        }

        /// <summary>
        /// Replaces the picker's items with devices and decides which entry to select, restoring
        /// the previous device where it can be identified.
        /// </summary>
        internal void SetEnumeratedDeviceList(IList<string> devices)
        {
            // The checked tab is captured only when no capture is pending, so several refreshes in
            // a row keep pointing at the tab open before the first of them. DeviceInfo and
            // ApplicationSettings are appended to the direct RadioButton children of
            // TabScrollGrid. NoShow, and any tab that is not Visible or not enabled, never
            // qualifies.
            if (_tabBeforeDeviceRefresh == null)
            {
                _tabBeforeDeviceRefresh = TabScrollGrid.Children.OfType<RadioButton>()
                    .Concat(new[] { DeviceInfo, ApplicationSettings })
                    .FirstOrDefault(tab => tab != NoShow && tab.IsChecked == true
                        && tab.Visibility == Visibility.Visible && tab.IsEnabled);
            }

            // The previous device's position is searched for only when no mask is shown and a
            // unique key was stored; otherwise, or when no new entry gives the same key, index 0
            // is selected. GetDeviceSelectionKey reads PresentMonitor.DeviceList, so that list
            // must already hold the new enumeration.
            int selectedIndex = -1;
            if (!mainWindow.IsMaskEnable && _selectedDeviceKey != null)
            {
                // Example: the stored key is "ALPHA\nS1", the new list is "1.BETA", "2.ALPHA", and
                // the second entry's device has serial S1. FindIndex then returns 1, so the same
                // device stays selected although its position and prefix changed.
                selectedIndex = devices.ToList().FindIndex(device => GetDeviceSelectionKey(device) == _selectedDeviceKey);
            }

            // The flag is raised around both assignments, so the SelectionChanged they raise
            // reaches SelectTabForDevice while a refresh is in progress. The finally block clears
            // it even if an assignment throws.
            _isRefreshingDeviceList = true;
            try
            {
                MonitorName.ItemsSource = devices;
                MonitorName.SelectedIndex = selectedIndex >= 0 ? selectedIndex : 0;
            }
            finally
            {
                _isRefreshingDeviceList = false;
            }
        }

        /// <summary>
        /// Builds a key that identifies a device independently of its list position: the friendly
        /// name without a leading number-and-dot prefix, a newline, then the serial number. It
        /// returns null unless exactly one present device has this friendly name and exactly one
        /// has the same stripped model and serial. Example: "2.ALPHA" with serial S1 gives
        /// "ALPHA\nS1", and two entries both named "ALPHA" give null.
        /// </summary>
        private static string GetDeviceSelectionKey(string deviceName)
        {
            // The prefix is removed only when the text before the first dot is non-empty and
            // parses as an int: "12.ALPHA" becomes "ALPHA", while "A.B" and ".B" stay unchanged.
            Func<string, string> modelName = name =>
            {
                int index = name.IndexOf('.');
                return index > 0 && int.TryParse(name.Substring(0, index), out _)
                    ? name.Substring(index + 1)
                    : name;
            };

            List<DeviceInfoToDDC> presentDevices = PresentMonitor.DeviceList;
            List<DeviceInfoToDDC> matchingDevices = presentDevices
                .Where(device => device.DeviceFriendName == deviceName).ToList();
            // No match, or several present devices with the same friendly name, gives null, and no
            // restore can happen for that device.
            if (matchingDevices.Count != 1)
            {
                return null;
            }

            DeviceInfoToDDC selected = matchingDevices[0];
            string model = modelName(selected.DeviceFriendName);
            // The second count compares stripped models, so "1.ALPHA" and "2.ALPHA" with the same
            // serial make the key ambiguous and the result null.
            int modelMatches = presentDevices.Count(device => modelName(device.DeviceFriendName) == model
                && device.SerialNumber == selected.SerialNumber);
            return modelMatches == 1 ? model + "\n" + selected.SerialNumber : null;
        }

        /// <summary>
        /// Reconfigures the page for the newly selected device, in a fixed order. Flags are reset,
        /// the name and series are recorded and per-device properties are loaded. The tabs are laid
        /// out from those properties, MainWindow rebuilds its pages and device settings, the theme
        /// is chosen, and a tab is checked last. An exception at any step skips the remaining steps
        /// and is only logged.
        /// </summary>
        private void DeviceName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // A null selection, as when the item source is replaced or empty, returns at once
                // and leaves the previous device's state in place.
                if (MonitorName.SelectedItem == null)
                    return;

                Log.Information("[DisplayWidgetCenter::DeviceName_SelectionChanged] Set Device's Settings Start !!");

                InitialDisplayVariables();

                // DeviceStatus.DeviceName keeps the original case. The series, dock and glasses
                // checks and the property lookup use the upper-cased copy.
                string DeviceName = MonitorName.SelectedItem.ToString();
                DeviceStatus.DeviceName = DeviceName;
                DeviceName = DeviceName.ToUpper();
                DeviceStatus.Series = Utils.GetProductLine(DeviceName);

                DisplayVariables.IsDockDevice = Utils.IsDockDevice(DeviceName);

                DisplayVariables.IsXrealR1Connected = Utils.IsGlassesDevice(DeviceName);

                // The cloud names are derived from DeviceStatus.DeviceName, so this call has to
                // follow the assignment above.
                GetCloudEventBaseName();
                // LightBar devices are looked up among the HID devices by serial instead of among
                // the DDC monitors, and never get the language-load call.
                if (DeviceStatus.Series != ProductLine.LightBar)
                {
                    GetDisplayPropertyByModelName(DeviceName);

                    // Language loading is sent only for devices with the BRIVERIA VCP flag, and
                    // never for glasses.
                    if (DisplayVariables.IsBriveriaVCP && DeviceStatus.Series != ProductLine.Glasses)
                    {
                        mainWindow.CallFromPage(ControlBehavior.TabControl, ControlBehavior.LoadLanguage, (uint)MonitorName.SelectedIndex, 0, MonitorName.SelectedItem.ToString());
                    }
                }
                else
                {
                    GetLightBarPropertyByModelName(DeviceName);
                }
                
                // The layout uses DeviceStatus.Series after GetDisplayPropertyByModelName, which
                // in debug mode can turn NONE into Gaming. It also reads the IsOledDevice and
                // IsSupportGamePlus values set there.
                SetTabsOrderByDevice(DeviceStatus.Series);

                // Glasses skip SetAllPagesUI but still receive InitialDeviceSettings below.
                if(DeviceStatus.Series != ProductLine.Glasses)
                {
                    mainWindow.CallFromPage(ControlBehavior.TabControl, ControlBehavior.SetAllPagesUI, (uint)MonitorName.SelectedIndex, 0, MonitorName.SelectedItem.ToString());
                }

                mainWindow.CallFromPage(ControlBehavior.TabControl, ControlBehavior.InitialDeviceSettings, (uint)MonitorName.SelectedIndex, 0, MonitorName.SelectedItem.ToString());

                // LightBar, glasses and dock devices get a fixed theme, which first backs up the
                // current theme settings. Every other device may switch theme by series when
                // ThemeByModel is on.
                if (DeviceStatus.Series == ProductLine.LightBar || DeviceStatus.Series == ProductLine.Glasses || DisplayVariables.IsDockDevice)
                {
                    SetFixedTheme();
                }
                else
                {
                    //Switch Theme by Selected Device
                    SetThemeBySeries();
                }

                // Runs last because SetTabInitial restores a previous tab only if the layout above
                // left it Visible.
                SelectTabForDevice();
                Log.Information("[DisplayWidgetCenter::DeviceName_SelectionChanged] Set Device's Settings Done !!");
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::DeviceName_SelectionChanged] Error: " + ex.ToString());
            }

        }

        /// <summary>
        /// Resets the per-device flags so a device whose lists are empty does not keep the previous
        /// device's values. Values not reset here, such as the KVM, HDR, battery, brightness and
        /// OSD shortcut ones, keep their previous values until GetDisplayPropertyByModelName
        /// assigns them, and on the LightBar path it is not called.
        /// </summary>
        private void InitialDisplayVariables()
        {
            // IntPtr.Zero stays as the handle when no monitor name matches in
            // GetDisplayPropertyByModelName, and OnIntPtrUpdated then receives it.
            PresentMonitor.ptr = IntPtr.Zero;
            DeviceStatus.Series = ProductLine.NONE;
            DisplayVariables.IsPG27AQDM = false;
            DisplayVariables.InputSource = "";
            DisplayVariables.KVMInputSource = "";
            DisplayVariables.IsBriveriaVCP = false;
            DisplayVariables.IsSupportHue = false;
            DisplayVariables.IsSupportDynamicShadowBoost = false;
            DisplayVariables.IsSupportMultiP3 = false;
            DisplayVariables.IsSupportOD = false;
            DisplayVariables.IsSupportASCR = false;
            DisplayVariables.IsSupportFrameRateBoost = false;

            DisplayVariables.IsSupportVRR = false;
            DisplayVariables.IsSupportTripleMode = false;
            DisplayVariables.IsSupportAspectControl = false;
            DisplayVariables.IsSupportNewOLED = false;
            DisplayVariables.IsSupportProtectionIntensity = false;
            DisplayVariables.IsSupportNeoProximitySensor = false;
            DisplayVariables.IsSupportMotionSensitivity = false;
            DisplayVariables.IsSupportPositionSensor = false;
            DisplayVariables.IsOLEDAntiFlickerBinary = false;
            DisplayVariables.IsELMBBinary = false;
            DisplayVariables.IsSupportAdvanceHDR = false;
            DisplayVariables.IsNewCrosshair = false;
            DisplayVariables.IsSRGBCalibration = false;

            DisplayVariables.IsOledDevice = false;
            DisplayVariables.IsSelfCalDevice = false;
            DisplayVariables.IsSupportGamePlus = false;
            DisplayVariables.IsSupportGamePlusPosControl = false;
            DisplayVariables.IsSupportTaskbarDetection = false;
            DisplayVariables.IsSupportBoundaryDetection = false;
            DisplayVariables.IsSupportOuterDimmingControl = false;
            DisplayVariables.IsSupportGlobalDimmingControl = false;
        }

        /// <summary>
        /// Loads the selected device's monitor handle and feature flags. The handle is looked up by
        /// name, while every list-based flag is read at MonitorName.SelectedIndex, so each
        /// DisplayVariables list must be ordered like the picker's items. Lists checked only for
        /// Count &gt; 0 must hold an entry at that index; the lists guarded by deviceIndex range
        /// checks are simply skipped when too short.
        /// </summary>
        private void GetDisplayPropertyByModelName(string modelName)
        {
            foreach (var device in PresentMonitor.DeviceList)
            {
                // string.Contains is ordinal and case-sensitive, and modelName arrives
                // upper-cased, so the friendly name is upper-cased too. The first entry whose name
                // is contained wins, so list order decides when one name contains another.
                if (modelName.Contains(device.DeviceFriendName.ToUpper()))
                {   
                    PresentMonitor.ptr = device.PhyMonitorIntptr;
                    PresentMonitor.devicename = device.DeviceFriendName;
                    PresentMonitor.serialnumber = device.SerialNumber;
                    break;
                }
            }
            // The main window is notified even when no name matched. The handle is then
            // IntPtr.Zero, and devicename and serialnumber keep their previous values.
            Log.Information("[DisplayWidgetCenter::GetDisplayPropertyByModelName] Sync Monitor's handler: " + PresentMonitor.devicename + " ,handler: " + PresentMonitor.ptr.ToString());
            ((MainWindow)Application.Current.MainWindow).OnIntPtrUpdated(new IntPtrEventArgs(PresentMonitor.ptr));

            // Copy of SelectedIndex used by the range-checked lookups; it is -1 when nothing is
            // selected, and those lookups are then skipped.
            var deviceIndex = MonitorName.SelectedIndex;
            if(DisplayVariables.IsBRIVERIADisplayList.Count > 0)
                DisplayVariables.IsBriveriaVCP = DisplayVariables.IsBRIVERIADisplayList[MonitorName.SelectedIndex];
            if(DisplayVariables.IsDDCCIValidList.Count > 0)
                DisplayVariables.IsDDCCIValid = DisplayVariables.IsDDCCIValidList[MonitorName.SelectedIndex];
            if(DisplayVariables.HueList.Count > 0)
                DisplayVariables.IsSupportHue = DisplayVariables.HueList[MonitorName.SelectedIndex];
            if(DisplayVariables.DynamicShadowBoostList.Count > 0)
                DisplayVariables.IsSupportDynamicShadowBoost = DisplayVariables.DynamicShadowBoostList[MonitorName.SelectedIndex];
            if(DisplayVariables.MultiP3List.Count > 0)
                DisplayVariables.IsSupportMultiP3 = DisplayVariables.MultiP3List[MonitorName.SelectedIndex];
            if(DisplayVariables.ODList.Count > 0)
                DisplayVariables.IsSupportOD = DisplayVariables.ODList[MonitorName.SelectedIndex];
            if(DisplayVariables.ASCRList.Count > 0)
                DisplayVariables.IsSupportASCR = DisplayVariables.ASCRList[MonitorName.SelectedIndex];
            if(DisplayVariables.FrameRateBoostList.Count > 0)
                DisplayVariables.IsSupportFrameRateBoost = DisplayVariables.FrameRateBoostList[MonitorName.SelectedIndex];
            if (deviceIndex >= 0 && deviceIndex < DisplayVariables.VRRList.Count)
                DisplayVariables.IsSupportVRR = DisplayVariables.VRRList[deviceIndex];
            if (deviceIndex >= 0 && deviceIndex < DisplayVariables.TripleModeList.Count)
                DisplayVariables.IsSupportTripleMode = DisplayVariables.TripleModeList[deviceIndex];
            if (deviceIndex >= 0 && deviceIndex < DisplayVariables.AspectControlList.Count)
                DisplayVariables.IsSupportAspectControl = DisplayVariables.AspectControlList[deviceIndex];
            if(DisplayVariables.NewOLEDList.Count > 0)
                DisplayVariables.IsSupportNewOLED = DisplayVariables.NewOLEDList[MonitorName.SelectedIndex];
            if(DisplayVariables.TaskbarDetectionList.Count > 0)
                DisplayVariables.IsSupportTaskbarDetection = DisplayVariables.TaskbarDetectionList[MonitorName.SelectedIndex];
            if(DisplayVariables.BoundaryDetectionList.Count > 0)
                DisplayVariables.IsSupportBoundaryDetection = DisplayVariables.BoundaryDetectionList[MonitorName.SelectedIndex];
            if(DisplayVariables.OuterDimmingControlList.Count > 0)
                DisplayVariables.IsSupportOuterDimmingControl = DisplayVariables.OuterDimmingControlList[MonitorName.SelectedIndex];
            if(DisplayVariables.GlobalDimmingControlList.Count > 0)
                DisplayVariables.IsSupportGlobalDimmingControl = DisplayVariables.GlobalDimmingControlList[MonitorName.SelectedIndex];
            if(DisplayVariables.CrosshairTypeList.Count > 0)
                DisplayVariables.IsNewCrosshair = DisplayVariables.CrosshairTypeList[MonitorName.SelectedIndex];
            if(DisplayVariables.SplendidModeList.Count > 0)
                DisplayVariables.SplendidMode = DisplayVariables.SplendidModeList[MonitorName.SelectedIndex];
            if(DisplayVariables.ColorPresetList.Count > 0)
                DisplayVariables.ColorPreset = DisplayVariables.ColorPresetList[MonitorName.SelectedIndex];
            if(DisplayVariables.SRGBTypeList.Count > 0)
                DisplayVariables.IsSRGBCalibration = DisplayVariables.SRGBTypeList[MonitorName.SelectedIndex];
            if(DisplayVariables.InputSourceList.Count > 0)
                DisplayVariables.InputSource = DisplayVariables.InputSourceList[MonitorName.SelectedIndex];
            if(DisplayVariables.KVMInputSourceList.Count > 0)
                DisplayVariables.KVMInputSource = DisplayVariables.KVMInputSourceList[MonitorName.SelectedIndex];
            if(DisplayVariables.GamePlusControlList.Count > 0)
                DisplayVariables.IsSupportGamePlus = DisplayVariables.GamePlusControlList[MonitorName.SelectedIndex];
            if(DisplayVariables.GamePlusPosControlList.Count > 0)
                DisplayVariables.IsSupportGamePlusPosControl = DisplayVariables.GamePlusPosControlList[MonitorName.SelectedIndex];
            
            if (DisplayVariables.KVMList.Count > 0)
                DisplayVariables.IsSupportKVM = DisplayVariables.KVMList[MonitorName.SelectedIndex];
            if (DisplayVariables.AutoKVMList.Count > 0)
                DisplayVariables.IsSupportAutoKVM = DisplayVariables.AutoKVMList[MonitorName.SelectedIndex];
            if (DisplayVariables.SmartKVMList.Count > 0)
                DisplayVariables.IsSupportSmartKVM = DisplayVariables.SmartKVMList[MonitorName.SelectedIndex];
            
            if (DisplayVariables.BacklightLevelList.Count > 0)
                DisplayVariables.IsSupportBacklightLevel = DisplayVariables.BacklightLevelList[MonitorName.SelectedIndex];
            if (DisplayVariables.PriviToBatteryList.Count > 0)
                DisplayVariables.IsSupportPriviToBatteryLevel = DisplayVariables.PriviToBatteryList[MonitorName.SelectedIndex];
            if (DisplayVariables.PriviToPDInList.Count > 0)
                DisplayVariables.PriviToPDInString = DisplayVariables.PriviToPDInList[MonitorName.SelectedIndex];
            if (DisplayVariables.PriviToPDOutList.Count > 0)
                DisplayVariables.PriviToPDOutString = DisplayVariables.PriviToPDOutList[MonitorName.SelectedIndex];
            if (DisplayVariables.BrightnessInNitsStringList.Count > 0)
                DisplayVariables.BrightnessInNitsString = DisplayVariables.BrightnessInNitsStringList[MonitorName.SelectedIndex];
            if (DisplayVariables.OSDShortcutStringList.Count > 0)
                DisplayVariables.OSDShortcutString = DisplayVariables.OSDShortcutStringList[MonitorName.SelectedIndex];
            if (DisplayVariables.OSDShortcutList.Count > 0)
                DisplayVariables.IsSupportOSDShortcut = DisplayVariables.OSDShortcutList[MonitorName.SelectedIndex];

            if (deviceIndex >= 0 && deviceIndex < DisplayVariables.ProtectionIntensityList.Count)
                DisplayVariables.IsSupportProtectionIntensity = DisplayVariables.ProtectionIntensityList[deviceIndex];
            if (deviceIndex >= 0 && deviceIndex < DisplayVariables.NeoProximitySensorList.Count)
                DisplayVariables.IsSupportNeoProximitySensor = DisplayVariables.NeoProximitySensorList[deviceIndex];
            if (deviceIndex >= 0 && deviceIndex < DisplayVariables.MotionSensitivityList.Count)
                DisplayVariables.IsSupportMotionSensitivity = DisplayVariables.MotionSensitivityList[deviceIndex];
            if (deviceIndex >= 0 && deviceIndex < DisplayVariables.PositionSensorList.Count)
                DisplayVariables.IsSupportPositionSensor = DisplayVariables.PositionSensorList[deviceIndex];
            if (deviceIndex >= 0 && deviceIndex < DisplayVariables.OLEDAntiFlickerBinaryList.Count)
                DisplayVariables.IsOLEDAntiFlickerBinary = DisplayVariables.OLEDAntiFlickerBinaryList[deviceIndex];
            if (deviceIndex >= 0 && deviceIndex < DisplayVariables.ELMBBinaryList.Count)
                DisplayVariables.IsELMBBinary = DisplayVariables.ELMBBinaryList[deviceIndex];
            if (deviceIndex >= 0 && deviceIndex < DisplayVariables.AdvanceHDRList.Count)
                DisplayVariables.IsSupportAdvanceHDR = DisplayVariables.AdvanceHDRList[deviceIndex];

            // The supported-value lists are copied into new List<uint> instances, so later changes
            // to the Supported lists do not alter the per-device source lists. When the index is
            // out of range they keep the previous device's lists.
            if (deviceIndex >= 0 && deviceIndex < DisplayVariables.ScreenOffMinutesList.Count)
                DisplayVariables.SupportedScreenOffMinutes = new List<uint>(DisplayVariables.ScreenOffMinutesList[deviceIndex]);
            if (deviceIndex >= 0 && deviceIndex < DisplayVariables.DistanceSelectionsList.Count)
                DisplayVariables.SupportedDistanceSelections = new List<uint>(DisplayVariables.DistanceSelectionsList[deviceIndex]);
            if (deviceIndex >= 0 && deviceIndex < DisplayVariables.ScreenMoveValuesList.Count)
                DisplayVariables.SupportedScreenMoveValues = new List<uint>(DisplayVariables.ScreenMoveValuesList[deviceIndex]);
            if (deviceIndex >= 0 && deviceIndex < DisplayVariables.AspectScalingMethodsList.Count)
                DisplayVariables.SupportedAspectScalingMethods = new List<uint>(DisplayVariables.AspectScalingMethodsList[deviceIndex]);
            if (deviceIndex >= 0 && deviceIndex < DisplayVariables.AspectRatiosList.Count)
                DisplayVariables.SupportedAspectRatios = new List<uint>(DisplayVariables.AspectRatiosList[deviceIndex]);

            // DeviceStatus.Series was set by the caller from the upper-cased name before this
            // method runs.
            if (DeviceStatus.Series == ProductLine.ProArt)
            {
                DisplayVariables.IsProArtWithoutVSeries = Utils.IsPAWithoutVSeries(modelName);
            } else {
                DisplayVariables.IsProArtWithoutVSeries = false;
            }

            // For series other than ProArt and NONE, HDR10 becomes true if any of the six HDR
            // modes is supported, and Dolby if any of the four Dolby modes is. Example: only
            // HDR400 true gives IsSupportHDR10 true and, with every Dolby flag false,
            // IsSupportHDRDolby false. A mode whose list is empty keeps the previous device's
            // value and still counts in these checks.
            if (DeviceStatus.Series != ProductLine.ProArt && DeviceStatus.Series != ProductLine.NONE)
            {
                DisplayVariables.IsSupportHDR10 = false;
                DisplayVariables.IsSupportHDRDolby = false;
                if (DisplayVariables.CinemaHDRList.Count > 0)
                    DisplayVariables.IsSupportCinemaHDR = DisplayVariables.CinemaHDRList[MonitorName.SelectedIndex];
                if(DisplayVariables.GamingHDRList.Count > 0)
                    DisplayVariables.IsSupportGamingHDR = DisplayVariables.GamingHDRList[MonitorName.SelectedIndex];
                if(DisplayVariables.ConsoleHDRList.Count > 0)
                    DisplayVariables.IsSupportConsoleHDR = DisplayVariables.ConsoleHDRList[MonitorName.SelectedIndex];
                if(DisplayVariables.HDR400List.Count > 0)
                    DisplayVariables.IsSupportHDR400 = DisplayVariables.HDR400List[MonitorName.SelectedIndex];
                if(DisplayVariables.HDR500List.Count > 0)
                    DisplayVariables.IsSupportHDR500 = DisplayVariables.HDR500List[MonitorName.SelectedIndex];
                if(DisplayVariables.HDR600List.Count > 0)
                    DisplayVariables.IsSupportHDR600 = DisplayVariables.HDR600List[MonitorName.SelectedIndex];

                if (DisplayVariables.IsSupportCinemaHDR == true || DisplayVariables.IsSupportGamingHDR == true || DisplayVariables.IsSupportConsoleHDR == true || DisplayVariables.IsSupportHDR400 == true || DisplayVariables.IsSupportHDR500 == true || DisplayVariables.IsSupportHDR600 == true)
                {
                    DisplayVariables.IsSupportHDR10 = true;
                }

                if (DisplayVariables.DolbyHDRBrightHDRList.Count > 0)
                    DisplayVariables.IsSupportDolbyHDRBright = DisplayVariables.DolbyHDRBrightHDRList[MonitorName.SelectedIndex];
                if (DisplayVariables.DolbyHDRDarkList.Count > 0)
                    DisplayVariables.IsSupportDolbyHDRDark = DisplayVariables.DolbyHDRDarkList[MonitorName.SelectedIndex];
                if (DisplayVariables.DolbyHDRGamingList.Count > 0)
                    DisplayVariables.IsSupportDolbyHDRGaming = DisplayVariables.DolbyHDRGamingList[MonitorName.SelectedIndex];
                if (DisplayVariables.DolbyHDRSoftwareList.Count > 0)
                    DisplayVariables.IsSupportDolbyHDRSoftware = DisplayVariables.DolbyHDRSoftwareList[MonitorName.SelectedIndex];

                if (DisplayVariables.IsSupportDolbyHDRBright == true || DisplayVariables.IsSupportDolbyHDRDark == true 
                    || DisplayVariables.IsSupportDolbyHDRGaming == true || DisplayVariables.IsSupportDolbyHDRSoftware == true)
                {
                    DisplayVariables.IsSupportHDRDolby = true;
                }
            }
            else
            {
                // ProArt and NONE devices get every HDR flag cleared, whatever the lists hold.
                DisplayVariables.IsSupportHDR10 = false;
                DisplayVariables.IsSupportHDRDolby = false;
                DisplayVariables.IsSupportCinemaHDR = false;
                DisplayVariables.IsSupportGamingHDR = false;
                DisplayVariables.IsSupportConsoleHDR = false;
                DisplayVariables.IsSupportHDR400 = false;
                DisplayVariables.IsSupportHDR500 = false;
                DisplayVariables.IsSupportHDR600 = false;
                DisplayVariables.IsSupportDolbyHDRBright = false;
                DisplayVariables.IsSupportDolbyHDRDark = false;
                DisplayVariables.IsSupportDolbyHDRGaming = false;
                DisplayVariables.IsSupportDolbyHDRSoftware = false;
            }

            // These three flags come from the model name, not from the per-device lists.
            DisplayVariables.IsPG27AQDM = Utils.CheckModelWhiteList(modelName);
            DisplayVariables.IsSelfCalDevice = Utils.IsSelfCalibrationDevice(modelName);
            DisplayVariables.IsOledDevice = Utils.IsOledDevice(modelName);

            // OLED devices always report no ASCR and no OD, overriding the list values read above.
            if (DisplayVariables.IsOledDevice)
            {
                DisplayVariables.IsSupportASCR = false;
                DisplayVariables.IsSupportOD = false;
            }

            // Runs after the HDR block, so a debug-mode device turned from NONE into Gaming keeps
            // all HDR flags cleared. It still avoids the early return below and changes the tab
            // layout.
            if (IsDebugMode && DeviceStatus.Series == ProductLine.NONE)
                DeviceStatus.Series = ProductLine.Gaming;

            // Only OLED devices update PresentMonitor.Left and Top, and DisplayCursorX and
            // DisplayCursorY must hold an entry at the selected index; for other devices both
            // values stay as they were.
            if (DisplayVariables.IsOledDevice)
            {
                PresentMonitor.Left = DisplayVariables.DisplayCursorX[MonitorName.SelectedIndex];
                PresentMonitor.Top = DisplayVariables.DisplayCursorY[MonitorName.SelectedIndex];
            }


            // ScreenInfo and ScreenIdx fall back to null and 0 when their lists are empty, while
            // DisplayRefreshRates keeps its previous value.
            if (DisplayWidgetCenter.DeviceInfo.ScreenData.Count > 0)
                DisplayVariables.ScreenInfo = DisplayWidgetCenter.DeviceInfo.ScreenData[MonitorName.SelectedIndex];
            else
                DisplayVariables.ScreenInfo = null;

            if (DisplayVariables.ScreenIndex.Count > 0)
                DisplayVariables.ScreenIdx = DisplayVariables.ScreenIndex[MonitorName.SelectedIndex];
            else
                DisplayVariables.ScreenIdx = 0;

            if(DisplayVariables.AllDisplayRefreshRates.Count > 0)
                DisplayVariables.DisplayRefreshRates = DisplayVariables.AllDisplayRefreshRates[MonitorName.SelectedIndex];

            // NONE devices skip only the property log; every assignment above has already
            // happened.
            if (DeviceStatus.Series == ProductLine.NONE)
                return;

            Log.Information("[DisplayWidgetCenter::GetDisplayPropertyByModelName] -------- Device Property --------");
            Log.Information("[DisplayWidgetCenter::GetDisplayPropertyByModelName] PresentMonitor.ptr: " + PresentMonitor.ptr.ToString());
            Log.Information("[DisplayWidgetCenter::GetDisplayPropertyByModelName] modelName: " + modelName);
            Log.Information("[DisplayWidgetCenter::GetDisplayPropertyByModelName] Series: " + DeviceStatus.Series.ToString());
            Log.Information("[DisplayWidgetCenter::GetDisplayPropertyByModelName] IsBriveriaVCP: " + DisplayVariables.IsBriveriaVCP.ToString());
            Log.Information("[DisplayWidgetCenter::GetDisplayPropertyByModelName] IsDDCCIValid: " + DisplayVariables.IsDDCCIValid.ToString());
            Log.Information("[DisplayWidgetCenter::GetDisplayPropertyByModelName] IsSupportHue: " + DisplayVariables.IsSupportHue.ToString());
            Log.Information("[DisplayWidgetCenter::GetDisplayPropertyByModelName] IsSupportOD: " + DisplayVariables.IsSupportOD.ToString());
            Log.Information("[DisplayWidgetCenter::GetDisplayPropertyByModelName] IsSupportASCR: " + DisplayVariables.IsSupportASCR.ToString());
            Log.Information("[DisplayWidgetCenter::GetDisplayPropertyByModelName] IsSupportNewOLED: " + DisplayVariables.IsSupportNewOLED.ToString());
            Log.Information("[DisplayWidgetCenter::GetDisplayPropertyByModelName] IsNewCrosshair: " + DisplayVariables.IsNewCrosshair.ToString());
            Log.Information("[DisplayWidgetCenter::GetDisplayPropertyByModelName] IsSRGBCalibration: " + DisplayVariables.IsSRGBCalibration.ToString());
            Log.Information("[DisplayWidgetCenter::GetDisplayPropertyByModelName] IsOledDevice: " + DisplayVariables.IsOledDevice.ToString());
            Log.Information("[DisplayWidgetCenter::GetDisplayPropertyByModelName] IsSelfCalDevice: " + DisplayVariables.IsSelfCalDevice.ToString());
            Log.Information("[DisplayWidgetCenter::GetDisplayPropertyByModelName] IsSupportGamePlus: " + DisplayVariables.IsSupportGamePlus.ToString());
            Log.Information("[DisplayWidgetCenter::GetDisplayPropertyByModelName] IsSupportGamePlusPosControl: " + DisplayVariables.IsSupportGamePlusPosControl.ToString());
            Log.Information("[DisplayWidgetCenter::GetDisplayPropertyByModelName] IsSupportTaskbarDetection: " + DisplayVariables.IsSupportTaskbarDetection.ToString());
            Log.Information("[DisplayWidgetCenter::GetDisplayPropertyByModelName] IsSupportBoundaryDetection: " + DisplayVariables.IsSupportBoundaryDetection.ToString());
            Log.Information("[DisplayWidgetCenter::GetDisplayPropertyByModelName] IsSupportOuterDimmingControl: " + DisplayVariables.IsSupportOuterDimmingControl.ToString());
            Log.Information("[DisplayWidgetCenter::GetDisplayPropertyByModelName] IsSupportGlobalDimmingControl: " + DisplayVariables.IsSupportGlobalDimmingControl.ToString());
            Log.Information("[DisplayWidgetCenter::GetDisplayPropertyByModelName] -------- Device Property --------");
        }

        /// <summary>
        /// Picks the first HID light bar whose serial number appears in the upper-cased selected
        /// name. If none matches, LightBarSN keeps its previous value. The Contains check is
        /// ordinal and case-sensitive against that upper-cased name.
        /// </summary>
        private void GetLightBarPropertyByModelName(string modelName)
        {
            foreach (var device in LightBarVariables.HIDDevices)
            {
                if (modelName.Contains(device.SerialNumber))
                {
                    LightBarVariables.LightBarSN = device.SerialNumber;
                    break;
                }
            }
        }
        private void SetFixedTheme()
        {
            // Both backups are taken before ThemeByModel is overwritten; taking them afterwards
            // would always record true.
            ThemeBackup = DeviceStatus.DeviceTheme;
            ThemeByModeBackup = ThemeByModel;
            ThemeByModel = true;
            // MainWindow is asked for the fixed theme with argument 1, whatever the current theme
            // is.
            mainWindow.CallFromPage(ControlBehavior.TabControl, ControlBehavior.SetFixedTheme, 1, 0, MonitorName.SelectedItem.ToString());
        }

        //Swtich Theme by Selected Device
        private void SetThemeBySeries()
        {
            // The theme follows the device only when ThemeByModel is on. Gaming, LightBar and Ace
            // pass 1, ProArt passes 3, and MainStream and every other series pass 2.
            if (ThemeByModel == true)
            {
                switch (DeviceStatus.Series)
                {
                    case ProductLine.Gaming:
                    case ProductLine.LightBar:
                    case ProductLine.Ace:
                        mainWindow.CallFromPage(ControlBehavior.TabControl, ControlBehavior.SetAutoTheme, 1, 0, MonitorName.SelectedItem.ToString());
                        break;
                    case ProductLine.MainStream:
                        mainWindow.CallFromPage(ControlBehavior.TabControl, ControlBehavior.SetAutoTheme, 2, 0, MonitorName.SelectedItem.ToString());
                        break;
                    case ProductLine.ProArt:
                        mainWindow.CallFromPage(ControlBehavior.TabControl, ControlBehavior.SetAutoTheme, 3, 0, MonitorName.SelectedItem.ToString());
                        break;
                    default:
                        mainWindow.CallFromPage(ControlBehavior.TabControl, ControlBehavior.SetAutoTheme, 2, 0, MonitorName.SelectedItem.ToString());
                        break;
                }
            }
        }

        private void SelectTabForDevice()
        {
            // With the mask shown, no tab is checked and the stored key and saved tab are left as
            // they are, so a later refresh can still use them.
            if (mainWindow.IsMaskEnable)
                return;

            string selectionKey = GetDeviceSelectionKey(MonitorName.SelectedItem.ToString());
            // A tab is restored only when this selection change comes from a refresh and the
            // device has the same non-null key as before. A user switching devices, or an
            // ambiguous key, falls back to the series default and drops the saved tab. Example: a
            // refresh reselects "2.ALPHA" with key "ALPHA\nS1" equal to the stored key, so the tab
            // captured before the refresh is checked again.
            RadioButton restoredTab = _isRefreshingDeviceList && selectionKey != null
                && selectionKey == _selectedDeviceKey ? _tabBeforeDeviceRefresh : null;
            if (restoredTab == null)
            {
                _tabBeforeDeviceRefresh = null;
            }
            // The key is stored even when it is null, and a null key turns off index restore in
            // the next refresh.
            _selectedDeviceKey = selectionKey;
            SetTabInitial(restoredTab);
        }
        
        /// <summary>
        /// Checks a starting tab: the restored tab if it is still Visible, otherwise a default for
        /// the series. Either way GamePlus, OLEDSettings, EyeCare, SystemSettings,
        /// ApplicationSettings and Help are re-enabled, overriding any earlier disabling by
        /// SetSupportStatus or SetGamePlusTabByPowerFlag.
        /// </summary>
        private void SetTabInitial(RadioButton previousTab = null)
        {
            this.SystemSettings.IsChecked = false;
            ApplicationSettings.IsChecked = false;
            // When NoShow shares a radio group with the target tab, checking it first makes the
            // target go from unchecked to checked, so the target's Checked handler runs even if
            // that tab was already shown. SystemSettings and ApplicationSettings are cleared by
            // hand.
            NoShow.IsChecked = true;
            // A saved tab that the new layout hid is not restored; the series default is used
            // instead.
            if (previousTab != null && previousTab.Visibility == Visibility.Visible)
            {
                previousTab.IsChecked = true;
                GamePlus.IsEnabled = true;
                OLEDSettings.IsEnabled = true;
                EyeCare.IsEnabled = true;
                SystemSettings.IsEnabled = true;
                ApplicationSettings.IsEnabled = true;
                Help.IsEnabled = true;
                return;
            }
            // Defaults: Splendid for MainStream and Portable, Preset for ProArt, LightBar for
            // light bars, SpatialScreenSettings for glasses, and GameVisual for every other
            // series, NONE included.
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

                case ProductLine.Glasses:
                    SpatialScreenSettings.IsChecked = true;
                    break;

                default:
                    GameVisual.IsChecked = true;
                    break;
            }
            GamePlus.IsEnabled = true;
            OLEDSettings.IsEnabled = true;
            EyeCare.IsEnabled = true;
            SystemSettings.IsEnabled = true;
            ApplicationSettings.IsEnabled = true;
            Help.IsEnabled = true;
        }

        /// <summary>
        /// Hides every series-specific tab, then shows the ones for deviceSeries and stacks them by
        /// setting Margin.Top, one row being 48 apart (47 from 151 to 198). Most branches then
        /// place the calibration tabs after the last row through SetCaliOTabPosition, and every
        /// branch ends with a scroll height refresh. MultiScreen and HotKey start Visible and are
        /// hidden only for Glasses, NONE, and LightBar without a BRIVERIA display. Tabs whose
        /// margin is not set here keep the margin they already had.
        /// </summary>
        public void SetTabsOrderByDevice(ProductLine deviceSeries)
        {
            this.GameVisual.Visibility = Visibility.Hidden;
            this.Splendid.Visibility = Visibility.Hidden;
            this.Preset.Visibility = Visibility.Hidden;
            this.LightBar.Visibility = Visibility.Hidden;
            this.GamePlus.Visibility = Visibility.Hidden;
            this.EyeCare.Visibility = Visibility.Hidden;
            this.OLEDSettings.Visibility = Visibility.Hidden;
            this.DisplayBattery.Visibility = Visibility.Hidden;

            this.AIAgent.Visibility = Visibility.Hidden;

            this.AdvanceSettings.Visibility = Visibility.Hidden;
            this.AppSync.Visibility = Visibility.Hidden;
            this.SystemSettings.Visibility = Visibility.Hidden;
            this.MultiScreen.Visibility = Visibility.Visible;
            this.HotKey.Visibility = Visibility.Visible;
            this.ProArtCalibration.Visibility = Visibility.Hidden;
            this.OSDControl.Visibility = Visibility.Hidden;
            // VirtualScreenSetting is Collapsed rather than Hidden, matching the Collapsed state
            // it gets when virtual screens are unsupported.
            VirtualScreenSetting.Visibility= Visibility.Collapsed;
            SpatialScreenSettings.Visibility = Visibility.Hidden;
            GameAssistSettings.Visibility = Visibility.Hidden;
            DistanceSettings.Visibility = Visibility.Hidden;
            DisplaySettings.Visibility = Visibility.Hidden;
            GestureSettings.Visibility = Visibility.Hidden;
            GlassesSystemSettings.Visibility = Visibility.Hidden;
            AboutGlasses.Visibility = Visibility.Hidden;

            switch (deviceSeries)
            {
                case ProductLine.Gaming:
                case ProductLine.Ace:
                    this.GameVisual.Visibility = Visibility.Visible;
                    this.GamePlus.Visibility = Visibility.Visible;
                    this.AppSync.Visibility = Visibility.Visible;
                    this.AIAgent.Visibility = Visibility.Visible;
                    // Gaming and Ace leave the OLEDSettings row and everything below it to
                    // SetTabOrderForOLEDFunction, which reads DeviceStatus.Series, so the series
                    // must already be set.
                    SetTabOrderForOLEDFunction(DisplayVariables.IsOledDevice);
                    break;
                case ProductLine.MainStream:
                    // Any device name containing "be" after lower-casing takes the layout without
                    // GamePlus. EyeCare moves up to 198 and the tabs below follow: MultiScreen
                    // 246, HotKey 294, AppSync 342, AIAgent 390, then the calibration tabs from
                    // 438.
                    if(DeviceStatus.DeviceName.ToLower().Contains("be"))
                    {
                        this.Splendid.Visibility = Visibility.Visible;
                        this.EyeCare.Visibility = Visibility.Visible;
                        this.AppSync.Visibility = Visibility.Visible;
                        this.AIAgent.Visibility = Visibility.Visible;
                        this.EyeCare.Margin = new Thickness(0, 198, 0, 0);
                        this.MultiScreen.Margin = new Thickness(0, 246, 0, 0);
                        this.HotKey.Margin = new Thickness(0, 294, 0, 0);
                        this.AppSync.Margin = new Thickness(0, 342, 0, 0);
                        this.AIAgent.Margin = new Thickness(0, 390, 0, 0);
                        SetCaliOTabPosition(390);
                    }
                    else
                    {
                        this.Splendid.Visibility = Visibility.Visible;
                        this.GamePlus.Visibility = Visibility.Visible;
                        this.EyeCare.Visibility = Visibility.Visible;
                        this.AppSync.Visibility = Visibility.Visible;
                        this.AIAgent.Visibility = Visibility.Visible;
                        // With GamePlus shown, each of these rows is 48 lower: EyeCare at 246
                        // through AIAgent at 438.
                        this.EyeCare.Margin = new Thickness(0, 246, 0, 0);
                        this.MultiScreen.Margin = new Thickness(0, 294, 0, 0);
                        this.HotKey.Margin = new Thickness(0, 342, 0, 0);
                        this.AppSync.Margin = new Thickness(0, 390, 0, 0);
                        this.AIAgent.Margin = new Thickness(0, 438, 0, 0);
                        SetCaliOTabPosition(438);
                    }
                    break;
                case ProductLine.Portable:
                    this.Splendid.Visibility = Visibility.Visible;
                    this.AppSync.Visibility = Visibility.Visible;
                    this.AIAgent.Visibility = Visibility.Visible;
                    this.DisplayBattery.Visibility = Visibility.Visible;
                    // DisplayBattery comes last. Without GamePlus, MultiScreen takes GamePlus's
                    // row at 198 and every following tab moves up by 48.
                    if(DisplayVariables.IsSupportGamePlus)
                    {
                        this.GamePlus.Visibility = Visibility.Visible;
                        this.MultiScreen.Margin = new Thickness(0, 246, 0, 0);
                        this.HotKey.Margin = new Thickness(0, 294, 0, 0);
                        this.AppSync.Margin = new Thickness(0, 342, 0, 0);
                        this.AIAgent.Margin = new Thickness(0, 390, 0, 0);
                        this.DisplayBattery.Margin = new Thickness(0, 438, 0, 0);
                        SetCaliOTabPosition(438);
                    }
                    else
                    {
                        this.GamePlus.Visibility = Visibility.Hidden;
                        this.MultiScreen.Margin = new Thickness(0, 198, 0, 0);
                        this.HotKey.Margin = new Thickness(0, 246, 0, 0);
                        this.AppSync.Margin = new Thickness(0, 294, 0, 0);
                        this.AIAgent.Margin = new Thickness(0, 342, 0, 0);
                        this.DisplayBattery.Margin = new Thickness(0, 390, 0, 0);
                        SetCaliOTabPosition(390);
                    }
                    break;
                case ProductLine.ProArt:
                    this.Preset.Visibility = Visibility.Visible;
                    this.AppSync.Visibility = Visibility.Visible;
                    this.AIAgent.Visibility = Visibility.Visible;
                    SetTabOrderForOLEDFunction(DisplayVariables.IsOledDevice);
                    break;
                case ProductLine.LightBar:
                    this.LightBar.Visibility = Visibility.Visible;
                    // LightBar is placed in the first row at 151, and AdvanceSettings is shown for
                    // every light bar.
                    this.LightBar.Margin = new Thickness(0, 151, 0, 0);
                    this.AdvanceSettings.Visibility = Visibility.Visible;

                    // Without a BRIVERIA display, MultiScreen and HotKey are hidden and
                    // AdvanceSettings moves up to 198.
                    if(DeviceStatus.isBRIVERIADisplayExist)
                    {
                        this.MultiScreen.Margin = new Thickness(0, 198, 0, 0);
                        this.HotKey.Margin = new Thickness(0, 246, 0, 0);
                        this.AdvanceSettings.Margin = new Thickness(0, 294, 0, 0);
                        SetCaliOTabPosition(294);
                    }
                    else
                    {
                        this.MultiScreen.Visibility = Visibility.Hidden;
                        this.HotKey.Visibility = Visibility.Hidden;
                        this.AdvanceSettings.Margin = new Thickness(0, 198, 0, 0);
                        SetCaliOTabPosition(198);
                    }
                    break;
                case ProductLine.Glasses:
                    // Without virtual screen support, VirtualScreenSetting is collapsed and every
                    // glasses tab after it moves up by 48; GameAssistSettings goes from 246 to 198
                    // and takes the collapsed tab's row. DisplaySettings, GestureSettings,
                    // GlassesSystemSettings and AboutGlasses get positions but stay hidden. No
                    // calibration position is set, so both calibration tabs stay hidden until an
                    // HID event changes them.
                    double offset = VirtualScreenHostSupport.IsSupported ? 0 : 48;
                    this.SystemSettings.Visibility = Visibility.Hidden;
                    MultiScreen.Visibility = Visibility.Hidden;
                    HotKey.Visibility = Visibility.Hidden;
                    SpatialScreenSettings.Visibility = Visibility.Visible;
                    VirtualScreenSetting.Visibility = VirtualScreenHostSupport.IsSupported ? Visibility.Visible : Visibility.Collapsed;
                    GameAssistSettings.Visibility=Visibility.Visible;
                    DisplaySettings.Visibility = Visibility.Hidden;
                    GestureSettings.Visibility = Visibility.Hidden;
                    GlassesSystemSettings.Visibility = Visibility.Hidden;
                    AboutGlasses.Visibility = Visibility.Hidden;
                    SpatialScreenSettings.Margin = new Thickness(0, 151, 0, 0);
                    VirtualScreenSetting.Margin = new Thickness(0, 198, 0, 0);
                    GameAssistSettings.Margin = new Thickness(0, 246 - offset, 0, 0);
                    DisplaySettings.Margin = new Thickness(0, 294 - offset, 0, 0);
                    GestureSettings.Margin = new Thickness(0, 342 - offset, 0, 0);
                    GlassesSystemSettings.Margin = new Thickness(0, 390 - offset, 0, 0);
                    AboutGlasses.Margin = new Thickness(0, 438 - offset, 0, 0);
                    break;
                case ProductLine.NONE:
                    this.Splendid.Visibility = Visibility.Visible;
                    this.MultiScreen.Visibility = Visibility.Hidden;
                    this.HotKey.Visibility = Visibility.Hidden;
                    this.AdvanceSettings.Visibility = Visibility.Hidden;
                    this.AppSync.Visibility = Visibility.Hidden;
                    this.SystemSettings.Visibility = Visibility.Hidden;
                    // For an unknown series, MultiScreen is shown only for a BRIVERIA display, in
                    // the row under Splendid.
                    if(DisplayVariables.IsBRIVERIADisplay)
                    {
                        MultiScreen.IsEnabled = true;
                        this.MultiScreen.Margin = new Thickness(0, 198, 0, 0);
                        this.MultiScreen.Visibility = Visibility.Visible;
                        SetCaliOTabPosition(198);
                    }
                    break;
                default:
                    // Any other series gets GameVisual and GamePlus, with MultiScreen and HotKey
                    // at 246 and 294; the calibration tabs are not repositioned.
                    this.GameVisual.Visibility = Visibility.Visible;
                    this.GamePlus.Visibility = Visibility.Visible;
                    this.MultiScreen.Margin = new Thickness(0, 246, 0, 0);
                    this.HotKey.Margin = new Thickness(0, 294, 0, 0);
                    break;
            }

            RefreshTabScrollHeight();
        }

        /// <summary>
        /// Minimum height of TabScrollGrid; the grid grows past it only when a visible tab ends
        /// lower.
        /// </summary>
        private const double TabScrollBaselineHeight = 593;
        /// <summary>
        /// Sets TabScrollGrid's height to the lowest bottom edge (Margin.Top plus Height) of any
        /// Visible tab, but never below the baseline. Example: with tabs of Height 48, a
        /// ProArtCalibration at 630 gives 678, while tabs that end by 486 leave 593. A tab whose
        /// Height is left at Auto has NaN, and NaN compares false, so it never raises the result.
        /// </summary>
        private void RefreshTabScrollHeight()
        {
            var tabs = new FrameworkElement[]
            {
                GameVisual, Splendid, Preset, LightBar, GamePlus, OLEDSettings, EyeCare,
                SystemSettings, MultiScreen, HotKey, AdvanceSettings, AppSync, ColorCalibration,
                ProArtCalibration, OSDControl, AIAgent, DisplayBattery, VirtualScreenSetting,
                SpatialScreenSettings, GameAssistSettings, DistanceSettings, DisplaySettings,
                GestureSettings, GlassesSystemSettings, AboutGlasses
            };

            double height = TabScrollBaselineHeight;
            foreach (var tab in tabs)
            {
                // Hidden and Collapsed tabs are skipped, so hiding a tab that reached below the
                // baseline lets the grid shrink again.
                if (tab.Visibility != Visibility.Visible)
                    continue;
                double bottom = tab.Margin.Top + tab.Height;
                if (bottom > height)
                    height = bottom;
            }

            TabScrollGrid.Height = height;
        }

        /// <summary>
        /// Places OLEDSettings and the tabs after it for Gaming/Ace and ProArt; other series are
        /// left unchanged. For Gaming/Ace, OLEDSettings is placed at 246, while ProArt moves it to
        /// 198.
        /// </summary>
        public void SetTabOrderForOLEDFunction(bool isOLED)
        {
            // When an XrealR1 device is connected, the glasses tabs are inserted after AIAgent and
            // the calibration tabs follow the last of them. Example without OLED and with virtual
            // screen support: AIAgent 390, SpatialScreenSettings 438, VirtualScreenSetting 486,
            // GameAssistSettings 534, then OSDControl 582 and ProArtCalibration 630.
            if (DeviceStatus.Series == ProductLine.Gaming || DeviceStatus.Series == ProductLine.Ace)
            {
                if (isOLED)
                {
                    this.OLEDSettings.Visibility = Visibility.Visible;
                    this.OLEDSettings.Margin = new Thickness(0, 246, 0, 0);
                    this.MultiScreen.Margin = new Thickness(0, 294, 0, 0);
                    this.HotKey.Margin = new Thickness(0, 342, 0, 0);
                    this.AppSync.Margin = new Thickness(0, 390, 0, 0);
                    this.AIAgent.Margin = new Thickness(0, 438, 0, 0);
                    if (DisplayVariables.IsXrealR1Connected)
                    {
                        SetCaliOTabPosition(SetAirVisionTabPosition(438));
                    }
                    else
                    {
                        SetCaliOTabPosition(438);
                    }
                }
                else
                {
                    // Without OLED, the OLEDSettings row at 246 is taken by MultiScreen and each
                    // following tab moves up by 48.
                    this.OLEDSettings.Visibility = Visibility.Hidden;
                    this.MultiScreen.Margin = new Thickness(0, 246, 0, 0);
                    this.HotKey.Margin = new Thickness(0, 294, 0, 0);
                    this.AppSync.Margin = new Thickness(0, 342, 0, 0);
                    this.AIAgent.Margin = new Thickness(0, 390, 0, 0);
                    if (DisplayVariables.IsXrealR1Connected)
                    {
                        SetCaliOTabPosition(SetAirVisionTabPosition(390));
                    }
                    else
                    {
                        SetCaliOTabPosition(390);
                    }
                }
            }
            else if (DeviceStatus.Series == ProductLine.ProArt)
            {
                // ProArt rows sit one row higher than the Gaming layout, and no glasses tabs are
                // added here even when glasses are connected.
                if (isOLED)
                {
                    this.OLEDSettings.Visibility = Visibility.Visible;
                    this.OLEDSettings.Margin = new Thickness(0, 198, 0, 0);
                    this.MultiScreen.Margin = new Thickness(0, 246, 0, 0);
                    this.HotKey.Margin = new Thickness(0, 294, 0, 0);
                    this.AppSync.Margin = new Thickness(0, 342, 0, 0);
                    this.AIAgent.Margin = new Thickness(0, 390, 0, 0);
                    SetCaliOTabPosition(390);
                }
                else
                {
                    this.OLEDSettings.Visibility = Visibility.Hidden;
                    this.MultiScreen.Margin = new Thickness(0, 198, 0, 0);
                    this.HotKey.Margin = new Thickness(0, 246, 0, 0);
                    this.AppSync.Margin = new Thickness(0, 294, 0, 0);
                    this.AIAgent.Margin = new Thickness(0, 342, 0, 0);
                    SetCaliOTabPosition(342);
                }
            }
        }
        /// <summary>
        /// Places the two calibration tabs in the two rows after lastTop. ProArt puts
        /// ProArtCalibration first and OSDControl second, and shows both when IsMCA02Exist is set.
        /// Other series put OSDControl first and keep ProArtCalibration hidden. When the flag is
        /// clear, visibility is left alone; after SetTabsOrderByDevice that means both stay hidden.
        /// Example: lastTop 342 on ProArt gives 390 and 438.
        /// </summary>
        private void SetCaliOTabPosition(double lastTop)
        {
            if (DeviceStatus.Series == ProductLine.ProArt)
            {
                this.ProArtCalibration.Margin = new Thickness(0, lastTop + 48, 0, 0);
                this.OSDControl.Margin = new Thickness(0, lastTop + 96, 0, 0);

                if (IsMCA02Exist)
                {
                    this.ProArtCalibration.Visibility = Visibility.Visible;
                    this.OSDControl.Visibility = Visibility.Visible;
                }
            }
            else
            {
                this.OSDControl.Margin = new Thickness(0, lastTop + 48, 0, 0);
                this.ProArtCalibration.Margin = new Thickness(0, lastTop + 96, 0, 0);
                if (IsMCA02Exist)
                {
                    this.ProArtCalibration.Visibility = Visibility.Hidden;
                    this.OSDControl.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Shows the glasses tabs below lastTop and returns the top of the last one,
        /// GameAssistSettings, so the caller can place the calibration tabs after it.
        /// VirtualScreenSetting gets the second row even when collapsed, and GameAssistSettings
        /// then takes that row instead of the third. Example: lastTop 438 with support gives 486,
        /// 534 and 582 and returns 582; without support GameAssistSettings is at 534.
        /// </summary>
        private double SetAirVisionTabPosition(double lastTop)
        {
            this.SpatialScreenSettings.Visibility = Visibility.Visible;
            this.VirtualScreenSetting.Visibility = VirtualScreenHostSupport.IsSupported ? Visibility.Visible : Visibility.Collapsed;
            this.GameAssistSettings.Visibility = Visibility.Visible;
            this.SpatialScreenSettings.Margin = new Thickness(0, lastTop + 48, 0, 0);
            this.VirtualScreenSetting.Margin = new Thickness(0, lastTop + 96, 0, 0);
            this.GameAssistSettings.Margin = new Thickness(0, lastTop + (VirtualScreenHostSupport.IsSupported ? 144 : 96), 0, 0);
            return this.GameAssistSettings.Margin.Top;
        }

        /// <summary>
        /// Affects only Gaming devices: a set power flag disables GamePlus and OLEDSettings, and a
        /// clear one enables them. The series is read inside the delegate, on the UI thread, at the
        /// time it runs.
        /// </summary>
        public void SetGamePlusTabByPowerFlag(bool powerFlag)
        {
            Action del = delegate
            {
                if (DeviceStatus.Series != ProductLine.Gaming)
                {
                    return;
                }

                if (powerFlag)
                {
                    this.GamePlus.IsEnabled = false;
                    this.OLEDSettings.IsEnabled = false;
                }
                else
                {
                    this.GamePlus.IsEnabled = true;
                    this.OLEDSettings.IsEnabled = true;
                }
            };
            // Dispatcher.Invoke lets callers on other threads use this; it returns only after the
            // change is made.
            this.Dispatcher.Invoke(del);

        }

        /// <summary>
        /// Each tab Checked handler forwards its ControlBehavior with the picker's index and item.
        /// SelectedIndex is cast to uint and SelectedItem is dereferenced, so a device must be
        /// selected whenever a tab becomes checked.
        /// </summary>
        private void GameVisual_Checked(object sender, RoutedEventArgs e)
        {
            mainWindow.CallFromPage(ControlBehavior.TabControl, ControlBehavior.GameVisual ,(uint)MonitorName.SelectedIndex, 0, MonitorName.SelectedItem.ToString());
        }

        private void LightBar_Checked(object sender, RoutedEventArgs e)
        {
            mainWindow.CallFromPage(ControlBehavior.TabControl, ControlBehavior.LightBar, (uint)MonitorName.SelectedIndex, 0, MonitorName.SelectedItem.ToString());
        }

        private void GamePlus_Checked(object sender, RoutedEventArgs e)
        {
            mainWindow.CallFromPage(ControlBehavior.TabControl, ControlBehavior.GamePlus, (uint)MonitorName.SelectedIndex, 0, MonitorName.SelectedItem.ToString());
        }
        private void OLED_Checked(object sender, RoutedEventArgs e)
        {
            mainWindow.CallFromPage(ControlBehavior.TabControl, ControlBehavior.OLEDSettings, (uint)MonitorName.SelectedIndex, 0, MonitorName.SelectedItem.ToString());
        }

        private void EyeCare_Checked(object sender, RoutedEventArgs e)
        {
            mainWindow.CallFromPage(ControlBehavior.TabControl, ControlBehavior.EyeCare, (uint)MonitorName.SelectedIndex, 0, MonitorName.SelectedItem.ToString());
        }

        private void System_Checked(object sender, RoutedEventArgs e)
        {
            mainWindow.CallFromPage(ControlBehavior.TabControl, ControlBehavior.SystemSettings, (uint)MonitorName.SelectedIndex, 0, MonitorName.SelectedItem.ToString());
        }

        private void MultiScreen_Checked(object sender, RoutedEventArgs e)
        {
            mainWindow.CallFromPage(ControlBehavior.TabControl, ControlBehavior.MultiScreen, (uint)MonitorName.SelectedIndex, 0, MonitorName.SelectedItem.ToString());
        }
        private void HotKey_Checked(object sender, RoutedEventArgs e)
        {
            mainWindow.CallFromPage(ControlBehavior.TabControl, ControlBehavior.HotKey, (uint)MonitorName.SelectedIndex, 0, MonitorName.SelectedItem.ToString());
        }
        private void AdvanceSettings_Checked(object sender, RoutedEventArgs e)
        {
            mainWindow.CallFromPage(ControlBehavior.TabControl, ControlBehavior.AdvancedSettings, (uint)MonitorName.SelectedIndex, 0, MonitorName.SelectedItem.ToString());
        }
        private void AppSync_Checked(object sender, RoutedEventArgs e)
        {
            mainWindow.CallFromPage(ControlBehavior.TabControl, ControlBehavior.AppSync, (uint)MonitorName.SelectedIndex, 0, MonitorName.SelectedItem.ToString());
        }

        private void ColorCalibration_Checked(object sender, RoutedEventArgs e)
        {
            mainWindow.CallFromPage(ControlBehavior.TabControl, ControlBehavior.ColorCalibration, (uint)MonitorName.SelectedIndex, 0, MonitorName.SelectedItem.ToString());
        }

        /// <summary>
        /// Bound to a mouse-down event rather than Checked, and sends the same ColorCalibration
        /// call as ColorCalibration_Checked.
        /// </summary>
        private void ProArtCalibration_Down(object sender, MouseButtonEventArgs e)
        {
            mainWindow.CallFromPage(ControlBehavior.TabControl, ControlBehavior.ColorCalibration, (uint)MonitorName.SelectedIndex, 0, MonitorName.SelectedItem.ToString());
        }

        private void OSDControl_Checked(object sender, RoutedEventArgs e)
        {
            mainWindow.CallFromPage(ControlBehavior.TabControl, ControlBehavior.OSDControl, (uint)MonitorName.SelectedIndex, 0, MonitorName.SelectedItem.ToString());
        }

        private void AIAgent_Checked(object sender, RoutedEventArgs e)
        {
            // The AIAgent tab maps to the AiAdvisor behavior.
            mainWindow.CallFromPage(ControlBehavior.TabControl, ControlBehavior.AiAdvisor, (uint)MonitorName.SelectedIndex, 0, MonitorName.SelectedItem.ToString());
        }
        private void DeviceInfo_Checked(object sender, RoutedEventArgs e)
        {
            mainWindow.CallFromPage(ControlBehavior.TabControl, ControlBehavior.DeviceInfo, (uint)MonitorName.SelectedIndex, 0, MonitorName.SelectedItem.ToString());
        }
        private void Application_Checked(object sender, RoutedEventArgs e)
        {
            mainWindow.CallFromPage(ControlBehavior.TabControl, ControlBehavior.ApplicationSettings, (uint)MonitorName.SelectedIndex, 0, MonitorName.SelectedItem.ToString());
        }

        private void DisplayBattery_Checked(object sender, RoutedEventArgs e)
        {
            mainWindow.CallFromPage(ControlBehavior.TabControl, ControlBehavior.DisplayBattery, (uint)MonitorName.SelectedIndex, 0, MonitorName.SelectedItem.ToString());
        }

        /// <summary>
        /// Acts like a button. After first initialisation it notifies MainWindow and opens a
        /// support address through the shell, then always unchecks Help so the next click raises
        /// Checked again. Any exception, including a failed launch, is swallowed.
        /// </summary>
        private void Help_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!mainWindow.IsFirstInit)
                {
                    mainWindow.CallFromPage(ControlBehavior.TabControl, ControlBehavior.HelpPage, (uint)MonitorName.SelectedIndex, 0, MonitorName.SelectedItem.ToString());
                    var target = @"https://www.vendor.example/support/FAQ/1050223";

                    // UseShellExecute = true makes the shell open the address with its default
                    // handler instead of treating it as an executable to run.
                    Process.Start(new ProcessStartInfo
                    {
                        FileName = target,
                        UseShellExecute = true
                    });
                }
            }
            catch
            {

            }
            Help.IsChecked = false;
        }

        /// <summary>
        /// The glasses handlers use the longer CallFromPage overload, passing an empty string and
        /// false as the extra arguments.
        /// </summary>
        private void VirtualScreen_Checked(object sender, RoutedEventArgs e)
        {
            mainWindow.CallFromPage(ControlBehavior.TabControl, ControlBehavior.VirtualScreenSettings, (uint)MonitorName.SelectedIndex, 0, MonitorName.SelectedItem.ToString(), "", false);
        }
        private void SpatialScreen_Checked(object sender, RoutedEventArgs e)
        {
            mainWindow.CallFromPage(ControlBehavior.TabControl, ControlBehavior.SpatialScreenSettings, (uint)MonitorName.SelectedIndex, 0, MonitorName.SelectedItem.ToString(), "", false);
        }
        private void GameAssist_Checked(object sender, RoutedEventArgs e)
        {
            mainWindow.CallFromPage(ControlBehavior.TabControl, ControlBehavior.GameAssistSettings, (uint)MonitorName.SelectedIndex, 0, MonitorName.SelectedItem.ToString(), "", false);
        }    
    }
}
