/*
 * Drives the side tab strip for whichever device is picked in the MonitorName drop-down. A
 * selection change resets the shared DisplayVariables flags and refills them from the per-monitor
 * lists at the selected index. It then lays out which tabs are visible and at what top margin,
 * asks MainWindow to rebuild pages and apply a theme, and finally checks the series' first tab.
 * Each tab's Checked handler forwards a ControlBehavior, together with the selected index and
 * name, to MainWindow.CallFromPage. Theme and language choose the tab styles and icons. A dial
 * helper's connection event, kept in a static flag, decides whether the calibration and OSD
 * entries may show.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;
using System.Windows.Media;
using System.Threading;
using Microsoft.Win32;
using ToggleSwitch;
using Serilog;
using DisplayIpc;
using LightBar;
using System.Collections.Concurrent;
using HidLibrary;
using System.Runtime.CompilerServices;
using System.Linq;
using System.Windows.Media.Effects;
using System.Windows.Markup;
using static DisplayWidgetCenter.GamePlusGlobal;
using static DisplayWidgetCenter.GamePlusGlobal.GamePlusSettingChanged;
using System.Text.Json;
using static DisplayWidgetCenter.PipeEvent;
using System.Security.AccessControl;
using static DisplayWidgetCenter.MainWindow;
using static DisplayWidgetCenter.DisplayUtility.CEASetting;
using LightbarFileIO;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;

namespace DisplayWidgetCenter
{
    public partial class TabPage : BasePage
    {
        /// <summary>
        /// Owning window. The tab handlers, the device-switch pipeline and the theme requests all
        /// go through its CallFromPage, so it must be set before any tab is checked.
        /// </summary>
        MainWindow mainWindow = null;
        /// <summary>
        /// Singleton taken from BRIVERIADialHelper.Instance. It is kept only so the constructor can
        /// subscribe to its HIDConnectReceived event.
        /// </summary>
        private BRIVERIADialHelper _briveriaDialHelper;
        /// <summary>
        /// Counts clicks on the debug hotspot. Debug_Click resets it to 0 after the tenth click, so
        /// a second activation needs ten more clicks.
        /// </summary>
        private int debugCount = 0;
        /// <summary>
        /// Static, so every TabPage instance shares it. HIDConnectReceived writes it, and
        /// SetCaliOTabPosition reads it to decide whether the ProArtCalibration and OSDControl
        /// entries are shown again after a relayout.
        /// </summary>
        private static bool IsMCA02Exist = false;

        public TabPage(MainWindow mainWin)
        {
            // Assigned before InitializeComponent, so handlers that XAML defaults may trigger
            // while the controls load already find the window.
            mainWindow = mainWin;
            this.InitializeComponent();           
            _briveriaDialHelper = BRIVERIADialHelper.Instance;
            // Subscribed after InitializeComponent because the handler writes ProArtCalibration
            // and OSDControl, which exist only once the XAML has loaded.
            _briveriaDialHelper.HIDConnectReceived += new HIDConnectEventHandler(HIDConnectReceived);
        }
        /// <summary>
        /// Handler for BRIVERIADialHelper's connection event. The work runs through
        /// Dispatcher.Invoke because the controls belong to the UI thread and the event may arrive
        /// on another thread; the raising thread blocks until the work finishes. IsMCA02Exist is
        /// stored so SetCaliOTabPosition can restore the entries after the next device switch lays
        /// the tabs out again. On disconnect both entries are hidden whatever the series.
        /// </summary>
        private void HIDConnectReceived(object sender, HIDConnectEventArgs e)
        {
            Log.Information("[DisplayWidgetCenter::HIDConnectReceived] Device Status Change: " + e.NewValue.ToString());
            Action action = () =>
            {
                if (e.NewValue == true)
                {
                    // The flag is set before the visibility changes below. The positions
                    // themselves come from the last SetCaliOTabPosition call, so the entries
                    // appear where the current layout already placed them.
                    IsMCA02Exist = true;
                    
                    // With a device connected, the branches depend on series. ProArt shows both
                    // entries, NONE hides both, and any other series shows only OSDControl.
                    // Example: a Gaming monitor gives ProArtCalibration collapsed and OSDControl
                    // visible.
                    if (DeviceStatus.Series == ProductLine.ProArt)
                    {
                        ProArtCalibration.Visibility = Visibility.Visible;
                        OSDControl.Visibility = Visibility.Visible;
                    }
                    else if (DeviceStatus.Series == ProductLine.NONE)
                    {
                        ProArtCalibration.Visibility = Visibility.Collapsed;
                        OSDControl.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        ProArtCalibration.Visibility = Visibility.Collapsed;
                        OSDControl.Visibility = Visibility.Visible;
                    }           
                }
                else
                {
                    IsMCA02Exist = false;
                    ProArtCalibration.Visibility = Visibility.Collapsed;
                    OSDControl.Visibility = Visibility.Collapsed;
                }
                
            };
            Dispatcher.Invoke(action);
        }
        /// <summary>
        /// Enables or disables the monitor drop-down together with the main tabs, through
        /// LockTabButton. When enabling, the drop-down stays disabled if it holds fewer than two
        /// items, because there is nothing to switch to. Example: with one monitor, Items.Count is
        /// 1, so MonitorName ends disabled while the tabs are enabled again.
        /// </summary>
        public void LockDeviceList(bool isEnable)
        {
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
            LockTabButton(isEnable);
        }
        /// <summary>
        /// Both branches toggle the same 18 tabs. AdvanceSettings, DisplayBattery, NoShow, the
        /// glasses tabs from VirtualScreenSetting to AboutGlasses, and MonitorName are not touched
        /// here. Enabling overrides any per-device disabling made earlier by SetSupportStatus or
        /// SetGamePlusTabByPowerFlag, so callers that rely on those states must apply them again
        /// afterwards.
        /// </summary>
        private void LockTabButton(bool isEnable)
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
                AppSync.IsEnabled = true;
                AIAgent.IsEnabled = true;
                ColorCalibration.IsEnabled = true;
                ProArtCalibration.IsEnabled = true;
                OSDControl.IsEnabled = true;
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
        /// true only re-enables four tabs and leaves the rest as they are. false first checks
        /// GameVisual, which raises its Checked handler and moves MainWindow to that page if it was
        /// not already checked. It then disables the feature tabs unless debug mode is on. A
        /// BRIVERIA display keeps MultiScreen enabled in both modes.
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
                GameVisual.IsChecked = true;
                if (!IsDebugMode)
                {
                    GamePlus.IsEnabled = false;
                    OLEDSettings.IsEnabled = false;
                    EyeCare.IsEnabled = false;
                    SystemSettings.IsEnabled = false;
                    MultiScreen.IsEnabled = false;
                    HotKey.IsEnabled = false;
                    AppSync.IsEnabled = false;
                    DeviceInfo.IsEnabled = false;
                    AIAgent.IsEnabled = false;
                }
                if (DisplayVariables.IsBRIVERIADisplay)
                {
                    MultiScreen.IsEnabled = true;
                }
            }
        }
        /// <summary>
        /// Hidden debug switch. Each click is counted, and the tenth stores 1 in UIsSetToDebugLog,
        /// logs the change and shows a notice. Nothing else in the running session changes; the
        /// notice tells the user to close and restart the app.
        /// </summary>
        private void Debug_Click(object sender, RoutedEventArgs e)
        {
            debugCount++;

            if (debugCount >= 10)
            {
                //Set uint because of Windows need this type without reboot.
                UserVariables.UIsSetToDebugLog = 1;

                debugCount = 0;
                Log.Information("[DisplayWidgetCenter::Debug_Click] Set to debug mode !!");
                string enableMsg = " Enable debug mode, please close App and restart again.";
                // Show enable debug mode message.
                CompleteWindow completeWindow = new CompleteWindow(false, false, null, mainWindow.Height, mainWindow.Width, enableMsg);
                completeWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // The Owner must be set before Show so that CenterOwner has a window to centre on;
                // without an owner WPF cannot centre it that way.
                completeWindow.Owner = (Application.Current.MainWindow);
                // Show is non-modal and returns at once, so the click handler does not wait for
                // the notice to close.
                completeWindow.Show();
            }
        }
        /// <summary>
        /// Runs SetLanguageDictionary and then SetStringUI. SetStringUI picks the language-specific
        /// styles for DeviceInfo, ApplicationSettings and Help from DeviceLanguageCode.
        /// </summary>
        public void SetLanguageAndStringUI()
        {
            SetLanguageDictionary();
            SetStringUI();
        }
        /// <summary>
        /// Builds a fresh ResourceDictionary from the theme file that matches DeviceTheme and reads
        /// three tab styles from it. It then swaps that dictionary into slot 0 of the application's
        /// merged dictionaries. SP uses the SP variants for ApplicationSettings and Help but the
        /// shared DeviceInfo style. RU always gets the RU Help style. Under Standard and ProArt,
        /// GE, IT and RU use the DE variants for DeviceInfo and ApplicationSettings.
        /// </summary>
        private void SetStringUI()
        {
            // Add common styling resources
            ResourceDictionary ThemeDict = new ResourceDictionary();

            if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
            {
                // Setting Source loads the XAML file right away, so the style lookups below read
                // from the new theme before it is merged into the application.
                ThemeDict.Source = new Uri("..\\Themes\\Theme_ROG.xaml", UriKind.Relative);

                // ROG has no DE variants. Every non-SP language, GE and IT included, uses the
                // plain DeviceInfo and ApplicationSettings styles, and only RU changes the Help
                // style.
                if (DeviceStatus.DeviceLanguageCode != (int)DisplayUtility.LanguageCode.SP)
                {
                    // The ResourceDictionary indexer returns null for a missing key, and "as
                    // Style" also yields null for a non-Style value. Assigning null clears the
                    // tab's explicit style instead of throwing.
                    Style radioButtonStyleDeviceInfo = ThemeDict["RadioButtonStyleDeviceInfo"] as Style;
                    DeviceInfo.Style = radioButtonStyleDeviceInfo;

                    var radioButtonStyleApplication = ThemeDict["RadioButtonStyleApplication"] as Style;
                    ApplicationSettings.Style = radioButtonStyleApplication;

                    if (DeviceStatus.DeviceLanguageCode == (int)DisplayUtility.LanguageCode.RU)
                    {
                        var radioButtonStyleHelpRU = ThemeDict["RadioButtonStyleHelpRU"] as Style;
                        Help.Style = radioButtonStyleHelpRU;
                    }
                    else
                    {
                        var radioButtonStyleHelp = ThemeDict["RadioButtonStyleHelp"] as Style;
                        Help.Style = radioButtonStyleHelp;
                    }
                }
                else
                {
                    // SP keeps the shared DeviceInfo key; only ApplicationSettings and Help have
                    // SP-specific styles.
                    Style radioButtonStyleDeviceInfoSP = ThemeDict["RadioButtonStyleDeviceInfo"] as Style;
                    DeviceInfo.Style = radioButtonStyleDeviceInfoSP;

                    var radioButtonStyleApplicationSP = ThemeDict["RadioButtonStyleApplicationSP"] as Style;
                    ApplicationSettings.Style = radioButtonStyleApplicationSP;

                    var radioButtonStyleHelpSP = ThemeDict["RadioButtonStyleHelpSP"] as Style;
                    Help.Style = radioButtonStyleHelpSP;
                }
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
            {
                ThemeDict.Source = new Uri("..\\Themes\\Theme_STD.xaml", UriKind.Relative);

                if (DeviceStatus.DeviceLanguageCode != (int)DisplayUtility.LanguageCode.SP)
                {
                    // Example: GE gives RadioButtonStyleDeviceInfoDE,
                    // RadioButtonStyleApplicationDE and RadioButtonStyleHelpDE. RU gives the same
                    // two DE styles but RadioButtonStyleHelpRU.
                    if (DeviceStatus.DeviceLanguageCode == (int)DisplayUtility.LanguageCode.GE ||
                        DeviceStatus.DeviceLanguageCode == (int)DisplayUtility.LanguageCode.IT ||
                        DeviceStatus.DeviceLanguageCode == (int)DisplayUtility.LanguageCode.RU)
                    {
                        var radioButtonStyleDeviceInfoDE = ThemeDict["RadioButtonStyleDeviceInfoDE"] as Style;
                        DeviceInfo.Style = radioButtonStyleDeviceInfoDE;

                        var radioButtonStyleApplicationDE = ThemeDict["RadioButtonStyleApplicationDE"] as Style;
                        ApplicationSettings.Style = radioButtonStyleApplicationDE;

                        if (DeviceStatus.DeviceLanguageCode == (int)DisplayUtility.LanguageCode.RU)
                        {
                            var radioButtonStyleHelpRU = ThemeDict["RadioButtonStyleHelpRU"] as Style;
                            Help.Style = radioButtonStyleHelpRU;
                        }
                        else
                        {
                            var radioButtonStyleHelpDE = ThemeDict["RadioButtonStyleHelpDE"] as Style;
                            Help.Style = radioButtonStyleHelpDE;
                        }
                    }
                    else
                    {
                        Style radioButtonStyleDeviceInfo = ThemeDict["RadioButtonStyleDeviceInfo"] as Style;
                        DeviceInfo.Style = radioButtonStyleDeviceInfo;

                        var radioButtonStyleApplication = ThemeDict["RadioButtonStyleApplication"] as Style;
                        ApplicationSettings.Style = radioButtonStyleApplication;

                        var radioButtonStyleHelp = ThemeDict["RadioButtonStyleHelp"] as Style;
                        Help.Style = radioButtonStyleHelp;
                    }
                }
                else
                {
                    Style radioButtonStyleDeviceInfoSP = ThemeDict["RadioButtonStyleDeviceInfo"] as Style;
                    DeviceInfo.Style = radioButtonStyleDeviceInfoSP;

                    var radioButtonStyleApplicationSP = ThemeDict["RadioButtonStyleApplicationSP"] as Style;
                    ApplicationSettings.Style = radioButtonStyleApplicationSP;

                    var radioButtonStyleHelpSP = ThemeDict["RadioButtonStyleHelpSP"] as Style;
                    Help.Style = radioButtonStyleHelpSP;
                }
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
            {
                // ProArt applies the same language rules as Standard, reading from its own theme
                // file.
                ThemeDict.Source = new Uri("..\\Themes\\Theme_ProArt.xaml", UriKind.Relative);

                if (DeviceStatus.DeviceLanguageCode != (int)DisplayUtility.LanguageCode.SP)
                {
                    if (DeviceStatus.DeviceLanguageCode == (int)DisplayUtility.LanguageCode.GE ||
                        DeviceStatus.DeviceLanguageCode == (int)DisplayUtility.LanguageCode.IT ||
                        DeviceStatus.DeviceLanguageCode == (int)DisplayUtility.LanguageCode.RU)
                    {
                        var radioButtonStyleDeviceInfoDE = ThemeDict["RadioButtonStyleDeviceInfoDE"] as Style;
                        DeviceInfo.Style = radioButtonStyleDeviceInfoDE;

                        var radioButtonStyleApplicationDE = ThemeDict["RadioButtonStyleApplicationDE"] as Style;
                        ApplicationSettings.Style = radioButtonStyleApplicationDE;

                        if (DeviceStatus.DeviceLanguageCode == (int)DisplayUtility.LanguageCode.RU)
                        {
                            var radioButtonStyleHelpRU = ThemeDict["RadioButtonStyleHelpRU"] as Style;
                            Help.Style = radioButtonStyleHelpRU;
                        }
                        else
                        {
                            var radioButtonStyleHelpDE = ThemeDict["RadioButtonStyleHelpDE"] as Style;
                            Help.Style = radioButtonStyleHelpDE;
                        }
                    }
                    else
                    {
                        Style radioButtonStyleDeviceInfo = ThemeDict["RadioButtonStyleDeviceInfo"] as Style;
                        DeviceInfo.Style = radioButtonStyleDeviceInfo;

                        var radioButtonStyleApplication = ThemeDict["RadioButtonStyleApplication"] as Style;
                        ApplicationSettings.Style = radioButtonStyleApplication;

                        var radioButtonStyleHelp = ThemeDict["RadioButtonStyleHelp"] as Style;
                        Help.Style = radioButtonStyleHelp;
                    }
                }
                else
                {
                    Style radioButtonStyleDeviceInfoSP = ThemeDict["RadioButtonStyleDeviceInfo"] as Style;
                    DeviceInfo.Style = radioButtonStyleDeviceInfoSP;

                    var radioButtonStyleApplicationSP = ThemeDict["RadioButtonStyleApplicationSP"] as Style;
                    ApplicationSettings.Style = radioButtonStyleApplicationSP;

                    var radioButtonStyleHelpSP = ThemeDict["RadioButtonStyleHelpSP"] as Style;
                    Help.Style = radioButtonStyleHelpSP;
                }
            }

            // Replace updated resource
            Application.Current.Resources.MergedDictionaries[0] = ThemeDict;
        }

        /// <summary>
        /// Sets the tab grid background for the theme, applies the tab styles again through
        /// SetStringUI, moves the firmware reminder image, then updates the glasses tab icons. A
        /// theme outside the three handled values matches none of the branches here or in
        /// SetAirVisionIconByTheme, so nothing changes.
        /// </summary>
        public void SetThemeStyle()
        {
            if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
            {
                TabGrid.Background = new SolidColorBrush(Colors.Transparent);
                SetStringUI();
                // ROG places the reminder image at x 50, 8 pixels left of the x 58 used by
                // Standard and ProArt, at the same top of 619.
                FWUpdateRemindImage.Margin = new System.Windows.Thickness(50, 619, 0, 0);
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
            {
                // The gradient runs diagonally from the grid's top-left (0,0) to its bottom-right
                // (1,1) in relative coordinates, from the first colour at offset 0 to the second
                // at offset 1.
                LinearGradientBrush linearGradientBrush = new LinearGradientBrush();
                linearGradientBrush.StartPoint = new Point(0.0, 0.0);
                linearGradientBrush.EndPoint = new Point(1.0, 1.0);
                linearGradientBrush.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#0074ff"), 0));
                linearGradientBrush.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#1452cc"), 1));
                TabGrid.Background = linearGradientBrush;
                SetStringUI();
                FWUpdateRemindImage.Margin = new System.Windows.Thickness(58, 619, 0, 0);
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
            {
                TabGrid.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                SetStringUI();
                FWUpdateRemindImage.Margin = new System.Windows.Thickness(58, 619, 0, 0);
            }
            SetAirVisionIconByTheme();
        }
        /// <summary>
        /// Sets normal, checked and hover icons for six glasses tabs from pack URIs, which refer to
        /// images built into the application. ROG reuses the _n image for all three states.
        /// Standard uses the _s image for both checked and hover. ProArt has separate _n, _s and _h
        /// images.
        /// </summary>
        private void SetAirVisionIconByTheme()
        {
            // set off icon style

            if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
            {
                VirtualScreenSetting.IconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/ROG/briveria_dwc_sidebar_icon_ScreenLayout_Settings_n.png");
                VirtualScreenSetting.CheckedIconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/ROG/briveria_dwc_sidebar_icon_ScreenLayout_Settings_n.png");
                VirtualScreenSetting.MouseOverIconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/ROG/briveria_dwc_sidebar_icon_ScreenLayout_Settings_n.png");
                SpatialScreenSettings.IconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/ROG/briveria_dwc_sidebar_icon_SpatialScreen_n.png");
                SpatialScreenSettings.CheckedIconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/ROG/briveria_dwc_sidebar_icon_SpatialScreen_n.png");
                SpatialScreenSettings.MouseOverIconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/ROG/briveria_dwc_sidebar_icon_SpatialScreen_n.png");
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
                VirtualScreenSetting.IconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/STD/briveria_dwc_sidebar_icon_ScreenLayout_Settings_n.png");
                VirtualScreenSetting.CheckedIconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/STD/briveria_dwc_sidebar_icon_ScreenLayout_Settings_s.png");
                VirtualScreenSetting.MouseOverIconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/STD/briveria_dwc_sidebar_icon_ScreenLayout_Settings_s.png");
                SpatialScreenSettings.IconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/STD/briveria_dwc_sidebar_icon_ScreenLayout_Settings_n.png");
                SpatialScreenSettings.CheckedIconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/STD/briveria_dwc_sidebar_icon_ScreenLayout_Settings_s.png");
                SpatialScreenSettings.MouseOverIconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/STD/briveria_dwc_sidebar_icon_ScreenLayout_Settings_s.png");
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
                SpatialScreenSettings.IconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/ProArt/briveria_dwc_sidebar_icon_ScreenLayout_Settings_n.png");
                SpatialScreenSettings.CheckedIconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/ProArt/briveria_dwc_sidebar_icon_ScreenLayout_Settings_s.png");
                SpatialScreenSettings.MouseOverIconSource = ControlHelper.GetImageSource("pack://application:,,,/UIContent/ProArt/briveria_dwc_sidebar_icon_ScreenLayout_Settings_h.png");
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
        /// Runs through Dispatcher.Invoke, so background code may call it; the caller blocks until
        /// the visibility has changed. Collapsed, unlike Hidden, also frees the image's layout
        /// space.
        /// </summary>
        public void SetNewFWReminderIcon(bool isShow)
        {
            Action action = () =>
            {
                if (isShow)
                {
                    FWUpdateRemindImage.Visibility = Visibility.Visible;
                }
                else
                {
                    FWUpdateRemindImage.Visibility = Visibility.Collapsed;
                }
            };
            Dispatcher.Invoke(action);
        }

        /// <summary>
        /// Must run after DeviceStatus.DeviceName is set, because the cloud model name is cleaned
        /// from it. The cloud series comes from that cleaned name, not from the upper-cased name
        /// the caller uses for DeviceStatus.Series, so the two series values are derived from
        /// different strings.
        /// </summary>
        private void GetCloudEventBaseName()
        {
            CloudEventName.CloudEventModelName = Utils.ExtractAndCleanString(DeviceStatus.DeviceName);
            CloudEventName.CloudEventSeries = Utils.GetProductLine(CloudEventName.CloudEventModelName).ToString();
        }

        /// <summary>
        /// Device-switch pipeline, and its order matters. Shared flags are reset and then refilled
        /// for the selected index. Tabs are laid out from those flags before MainWindow sets up
        /// pages, settings and theme. A tab is checked last, so its page opens for the device that
        /// is now configured. Each step reads values the earlier steps wrote, for example
        /// IsBriveriaVCP for the LoadLanguage check and IsOledDevice for the tab layout.
        /// </summary>
        private void DeviceName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // SelectedItem is null when the list is cleared or nothing is picked. Returning
                // early leaves the previous device's state as it was.
                if (MonitorName.SelectedItem == null)
                {
                    return;
                }
                Log.Information("[DisplayWidgetCenter::DeviceName_SelectionChanged] Set Device's Settings Start !!");

                // Initial to prevent keep the data by last time
                InitialDisplayVariables();
                // The original-case name goes to DeviceStatus.DeviceName, which
                // SetTabsOrderByDevice later lower-cases for its "be" test. The upper-cased copy
                // feeds every lookup below.
                string deviceName = MonitorName.SelectedItem.ToString();
                DeviceStatus.DeviceName = deviceName;
                deviceName = deviceName.ToUpper();
                // Replaces the NONE that InitialDisplayVariables just set.
                // GetDisplayPropertyByModelName may still change it to Gaming in debug mode.
                DeviceStatus.Series = Utils.GetProductLine(deviceName);               
                DisplayVariables.IsDockDevice = Utils.IsDockDevice(deviceName);
                DisplayVariables.IsXrealR1Connected = Utils.IsGlassesDevice(deviceName);

                GetCloudEventBaseName();

                // Light bars skip the monitor lookup. PresentMonitor.ptr stays IntPtr.Zero from
                // the reset and no handle update is raised for them.
                if (DeviceStatus.Series != ProductLine.LightBar)
                {
                    // Must come before the LoadLanguage check, which reads IsBriveriaVCP set here.
                    // It must also come before SetTabsOrderByDevice, which reads IsOledDevice and
                    // IsSupportGamePlus.
                    GetDisplayPropertyByModelName(deviceName);
                    // Update Calibration Lock status
                    if (DisplayVariables.IsBriveriaVCP && DeviceStatus.Series != ProductLine.Glasses)
                    {
                        // LoadLanguage is requested only for BriveriaVCP monitors other than
                        // Glasses, and before the tabs are laid out.
                        mainWindow.CallFromPage(ControlBehavior.TabControl, ControlBehavior.LoadLanguage, (uint)MonitorName.SelectedIndex, 0, MonitorName.SelectedItem.ToString());
                    }
                }
                else
                {
                    // For light bars only the serial number is resolved; every capability flag
                    // keeps the value InitialDisplayVariables gave it or its earlier value.
                    GetLightBarPropertyByModelName(deviceName);
                }

                // The layout runs before MainWindow sets up the device and before SetTabInitial,
                // so the tab that gets checked is already visible and positioned.
                SetTabsOrderByDevice(DeviceStatus.Series);

                // Checking the device's HDR and Briveria proprietary setting            
                if (DeviceStatus.Series != ProductLine.Glasses)
                {
                    // Glasses skip SetAllPagesUI and go straight to InitialDeviceSettings.
                    mainWindow.CallFromPage(ControlBehavior.TabControl, ControlBehavior.SetAllPagesUI, (uint)MonitorName.SelectedIndex, 0, MonitorName.SelectedItem.ToString());
                }

                mainWindow.CallFromPage(ControlBehavior.TabControl, ControlBehavior.InitialDeviceSettings, (uint)MonitorName.SelectedIndex, 0, MonitorName.SelectedItem.ToString());

                // Light bars and glasses get a fixed theme. Other series go through
                // SetThemeBySeries, which acts only while ThemeByModel is true.
                if (DeviceStatus.Series == ProductLine.LightBar || DeviceStatus.Series == ProductLine.Glasses)
                {
                    SetFixedTheme();
                }
                else
                {
                    SetThemeBySeries();
                }

                // Checking the series' first tab raises its Checked handler, which sends the
                // matching page request for the new device.
                SetTabInitial();

                Log.Information("[DisplayWidgetCenter::DeviceName_SelectionChanged] Set Device's Settings Done !!");
            }
            catch (Exception ex)
            {
                // An exception in any step is logged and not rethrown, so the steps after the
                // failing one are skipped for this selection.
                Log.Error("[DisplayWidgetCenter::DeviceName_SelectionChanged] Error: " + ex.ToString());
            }
        }
        /// <summary>
        /// To make sure the new variables is init before fetch it.
        /// </summary>
        private void InitialDisplayVariables()
        {
            // Resetting the pointer makes a monitor with no DeviceList match end with IntPtr.Zero
            // instead of the previous monitor's handle. The caller overwrites Series right after
            // this reset. Flags not cleared here, such as KVM, backlight, PriviTo and OSD
            // shortcut, are replaced only when their list has entries.
            PresentMonitor.ptr = IntPtr.Zero;
            DeviceStatus.Series = ProductLine.NONE;
            DisplayVariables.IsPG27AQDM = false;
            DisplayVariables.InputSource = "";
            DisplayVariables.IsBriveriaVCP = false;
            DisplayVariables.IsSupportHue = false;
            DisplayVariables.IsSupportDynamicShadowBoost = false;
            DisplayVariables.IsSupportMultiP3 = false;
            DisplayVariables.IsSupportOD = false;
            DisplayVariables.IsSupportASCR = false;
            DisplayVariables.IsSupportNewOLED = false;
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
        /// Matches the selected name to a physical monitor handle, then copies per-monitor values
        /// into single-value DisplayVariables fields. Each list is indexed by
        /// MonitorName.SelectedIndex, so it must follow the drop-down's item order. An empty list
        /// leaves its field unchanged. A non-empty list without an entry at that index throws, and
        /// the caller logs the exception.
        /// </summary>
        private void GetDisplayPropertyByModelName(string modelName)
        {
            // Sync the handle according device friendly name
            foreach (DeviceInfoToDDC did in PresentMonitor.DeviceList)
            {
                // modelName was upper-cased by the caller and Contains is case-sensitive, so
                // DeviceFriendName is upper-cased to match. The first entry whose name occurs
                // in modelName wins, so list order decides when one friendly name is part of
                // another. With no match, ptr stays IntPtr.Zero from InitialDisplayVariables.
                if (modelName.Contains(did.DeviceFriendName.ToUpper()))
                {
                    PresentMonitor.ptr = did.PhyMonitorIntptr;
                    PresentMonitor.devicename = did.DeviceFriendName;
                    PresentMonitor.serialnumber = did.SerialNumber;
                    break;
                }
            }

            Log.Information($"[DisplayWidgetCenter::GetDisplayPropertyByModelName] Sync Monitor's handler: {PresentMonitor.devicename} ,handler: {PresentMonitor.ptr.ToString()}");

            // This local shadows the field and is read from Application.Current.MainWindow. The
            // cast throws if the application's main window is not a MainWindow.
            MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;
            // Raised even when no DeviceList entry matched; listeners then receive IntPtr.Zero.
            mainWindow.OnIntPtrUpdated(new MainWindow.IntPtrEventArgs(PresentMonitor.ptr));

            if (DisplayVariables.IsBRIVERIADisplayList.Count > 0)
            {
                // IsBriveriaVCP comes from IsBRIVERIADisplayList at the selected index. It is a
                // different value from the IsBRIVERIADisplay flag used by SetSupportStatus and by
                // the NONE layout.
                DisplayVariables.IsBriveriaVCP = DisplayVariables.IsBRIVERIADisplayList[MonitorName.SelectedIndex];
            }
            if (DisplayVariables.IsDDCCIValidList.Count > 0)
            {
                DisplayVariables.IsDDCCIValid = DisplayVariables.IsDDCCIValidList[MonitorName.SelectedIndex];
            }
            if (DisplayVariables.HueList.Count > 0)
            {
                DisplayVariables.IsSupportHue = DisplayVariables.HueList[MonitorName.SelectedIndex];
            }
            if (DisplayVariables.DynamicShadowBoostList.Count > 0)
            {
                DisplayVariables.IsSupportDynamicShadowBoost = DisplayVariables.DynamicShadowBoostList[MonitorName.SelectedIndex];
            }
            if (DisplayVariables.MultiP3List.Count > 0)
            {
                DisplayVariables.IsSupportMultiP3 = DisplayVariables.MultiP3List[MonitorName.SelectedIndex];
            }
            if (DisplayVariables.ODList.Count > 0)
            {
                DisplayVariables.IsSupportOD = DisplayVariables.ODList[MonitorName.SelectedIndex];
            }
            if (DisplayVariables.ASCRList.Count > 0)
            {
                DisplayVariables.IsSupportASCR = DisplayVariables.ASCRList[MonitorName.SelectedIndex];
            }
            if (DisplayVariables.NewOLEDList.Count > 0)
            {
                DisplayVariables.IsSupportNewOLED = DisplayVariables.NewOLEDList[MonitorName.SelectedIndex];
            }
            if (DisplayVariables.TaskbarDetectionList.Count > 0)
            {
                DisplayVariables.IsSupportTaskbarDetection = DisplayVariables.TaskbarDetectionList[MonitorName.SelectedIndex];
            }
            if (DisplayVariables.BoundaryDetectionList.Count > 0)
            {
                DisplayVariables.IsSupportBoundaryDetection = DisplayVariables.BoundaryDetectionList[MonitorName.SelectedIndex];
            }
            if (DisplayVariables.OuterDimmingControlList.Count > 0)
            {
                DisplayVariables.IsSupportOuterDimmingControl = DisplayVariables.OuterDimmingControlList[MonitorName.SelectedIndex];
            }
            if (DisplayVariables.GlobalDimmingControlList.Count > 0)
            {
                DisplayVariables.IsSupportGlobalDimmingControl = DisplayVariables.GlobalDimmingControlList[MonitorName.SelectedIndex];
            }
            if (DisplayVariables.CrosshairTypeList.Count > 0)
            {
                DisplayVariables.IsNewCrosshair = DisplayVariables.CrosshairTypeList[MonitorName.SelectedIndex];
            }
            if (DisplayVariables.SplendidModeList.Count > 0)
            {
                DisplayVariables.SplendidMode = DisplayVariables.SplendidModeList[MonitorName.SelectedIndex];
            }
            if (DisplayVariables.ColorPresetList.Count > 0)
            {
                DisplayVariables.ColorPreset = DisplayVariables.ColorPresetList[MonitorName.SelectedIndex];
            }
            if (DisplayVariables.SRGBTypeList.Count > 0)
            {
                DisplayVariables.IsSRGBCalibration = DisplayVariables.SRGBTypeList[MonitorName.SelectedIndex];
            }
            if (DisplayVariables.InputSourceList.Count > 0)
            {
                DisplayVariables.InputSource = DisplayVariables.InputSourceList[MonitorName.SelectedIndex];
            }
            if (DisplayVariables.GamePlusControlList.Count > 0)
            {
                DisplayVariables.IsSupportGamePlus = DisplayVariables.GamePlusControlList[MonitorName.SelectedIndex];
            }
            if (DisplayVariables.GamePlusPosControlList.Count > 0)
            {
                DisplayVariables.IsSupportGamePlusPosControl = DisplayVariables.GamePlusPosControlList[MonitorName.SelectedIndex];
            }
            if (DisplayVariables.KVMList.Count > 0)
            {
                DisplayVariables.IsSupportKVM = DisplayVariables.KVMList[MonitorName.SelectedIndex];
            }
            if (DisplayVariables.AutoKVMList.Count > 0)
            {
                DisplayVariables.IsSupportAutoKVM = DisplayVariables.AutoKVMList[MonitorName.SelectedIndex];
            }
            if (DisplayVariables.SmartKVMList.Count > 0)
            {
                DisplayVariables.IsSupportSmartKVM = DisplayVariables.SmartKVMList[MonitorName.SelectedIndex];
            }
            if (DisplayVariables.BacklightLevelList.Count > 0)
            {
                DisplayVariables.IsSupportBacklightLevel = DisplayVariables.BacklightLevelList[MonitorName.SelectedIndex];
            }     
            if (DisplayVariables.PriviToBatteryList.Count > 0)
            {
                DisplayVariables.IsSupportPriviToBatteryLevel = DisplayVariables.PriviToBatteryList[MonitorName.SelectedIndex];
            }
            if (DisplayVariables.PriviToPDInList.Count > 0)
            {
                DisplayVariables.PriviToPDInString = DisplayVariables.PriviToPDInList[MonitorName.SelectedIndex];
            }
            if (DisplayVariables.PriviToPDOutList.Count > 0)
            {
                DisplayVariables.PriviToPDOutString = DisplayVariables.PriviToPDOutList[MonitorName.SelectedIndex];
            }
            if (DisplayVariables.BrightnessInNitsStringList.Count > 0)
            {
                DisplayVariables.BrightnessInNitsString = DisplayVariables.BrightnessInNitsStringList[MonitorName.SelectedIndex];
            }
            if (DisplayVariables.OSDShortcutStringList.Count > 0)
            {
                DisplayVariables.OSDShortcutString = DisplayVariables.OSDShortcutStringList[MonitorName.SelectedIndex];
            }
            if (DisplayVariables.OSDShortcutList.Count > 0)
            {
                DisplayVariables.IsSupportOSDShortcut = DisplayVariables.OSDShortcutList[MonitorName.SelectedIndex];
            }
            if (DeviceStatus.Series == ProductLine.ProArt)
            {
                DisplayVariables.IsProArtWithoutVSeries = Utils.IsPAWithoutVSeries(modelName);
            }
            else 
            {
                DisplayVariables.IsProArtWithoutVSeries = false;
            }
            // HDR and Dolby flags are read only for series other than ProArt and NONE; the else
            // branch forces all of them false for those two. Inside this branch, a flag whose list
            // is empty keeps its earlier value, because InitialDisplayVariables does not reset
            // these flags.
            if (DeviceStatus.Series != ProductLine.ProArt && DeviceStatus.Series != ProductLine.NONE)
            {
                if (DisplayVariables.CinemaHDRList.Count > 0)
                {
                    DisplayVariables.IsSupportCinemaHDR = DisplayVariables.CinemaHDRList[MonitorName.SelectedIndex];
                }
                if (DisplayVariables.GamingHDRList.Count > 0)
                {
                    DisplayVariables.IsSupportGamingHDR = DisplayVariables.GamingHDRList[MonitorName.SelectedIndex];
                }

                if (DisplayVariables.ConsoleHDRList.Count > 0)
                {
                    DisplayVariables.IsSupportConsoleHDR = DisplayVariables.ConsoleHDRList[MonitorName.SelectedIndex];
                }
                if (DisplayVariables.HDR400List.Count > 0)
                {
                    DisplayVariables.IsSupportHDR400 = DisplayVariables.HDR400List[MonitorName.SelectedIndex];
                }
                if (DisplayVariables.HDR500List.Count > 0)
                {
                    DisplayVariables.IsSupportHDR500 = DisplayVariables.HDR500List[MonitorName.SelectedIndex];
                }

                // HDR10 is an aggregate that is true when any of the five HDR modes is supported.
                // Example: only HDR400 true gives IsSupportHDR10 true; all five false gives false.
                if (DisplayVariables.IsSupportCinemaHDR || DisplayVariables.IsSupportGamingHDR ||
                    DisplayVariables.IsSupportConsoleHDR || DisplayVariables.IsSupportHDR400 || DisplayVariables.IsSupportHDR500)
                {
                    DisplayVariables.IsSupportHDR10 = true;
                }
                else
                {
                    DisplayVariables.IsSupportHDR10 = false;
                }

                if (DisplayVariables.DolbyHDRBrightHDRList.Count > 0)
                {
                    DisplayVariables.IsSupportDolbyHDRBright = DisplayVariables.DolbyHDRBrightHDRList[MonitorName.SelectedIndex];
                }
                if (DisplayVariables.DolbyHDRDarkList.Count > 0)
                {
                    DisplayVariables.IsSupportDolbyHDRDark = DisplayVariables.DolbyHDRDarkList[MonitorName.SelectedIndex];
                }
                if (DisplayVariables.DolbyHDRGamingList.Count > 0)
                {
                    DisplayVariables.IsSupportDolbyHDRGaming = DisplayVariables.DolbyHDRGamingList[MonitorName.SelectedIndex];
                }
                if (DisplayVariables.DolbyHDRSoftwareList.Count > 0)
                {
                    DisplayVariables.IsSupportDolbyHDRSoftware = DisplayVariables.DolbyHDRSoftwareList[MonitorName.SelectedIndex];
                }

                // Same aggregate rule for Dolby: only DolbyHDRGaming true still gives
                // IsSupportHDRDolby true.
                if (DisplayVariables.IsSupportDolbyHDRBright || DisplayVariables.IsSupportDolbyHDRDark ||
                    DisplayVariables.IsSupportDolbyHDRGaming || DisplayVariables.IsSupportDolbyHDRSoftware)
                {
                    DisplayVariables.IsSupportHDRDolby = true;
                }
                else
                {
                    DisplayVariables.IsSupportHDRDolby = false;
                }
            }
            else
            {
                DisplayVariables.IsSupportHDR10 = false;
                DisplayVariables.IsSupportHDRDolby = false;

                DisplayVariables.IsSupportCinemaHDR = false;
                DisplayVariables.IsSupportGamingHDR = false;
                DisplayVariables.IsSupportConsoleHDR = false;
                DisplayVariables.IsSupportHDR400 = false;
                DisplayVariables.IsSupportHDR500 = false;

                DisplayVariables.IsSupportDolbyHDRBright = false;
                DisplayVariables.IsSupportDolbyHDRDark = false;
                DisplayVariables.IsSupportDolbyHDRGaming = false;
                DisplayVariables.IsSupportDolbyHDRSoftware = false;
            }


            // Checking the device's model is on WhiteList
            DisplayVariables.IsPG27AQDM = Utils.CheckModelWhiteList(modelName);
            // These three flags come from the model name through Utils, not from the per-monitor
            // lists.
            DisplayVariables.IsSelfCalDevice = Utils.IsSelfCalibrationDevice(modelName);
            DisplayVariables.IsOledDevice = Utils.IsOledDevice(modelName);
            // This override runs after ODList and ASCRList are read, so it wins for OLED models.
            // Moving those list reads below this block would let a list value switch ASCR or OD
            // back on.
            if (DisplayVariables.IsOledDevice)
            {
                // set False for not support ASCR and OD
                DisplayVariables.IsSupportASCR = false;
                DisplayVariables.IsSupportOD = false;
            }
            // Runs after the HDR block, so in debug mode an unrecognised model shown as Gaming
            // still has every HDR flag false.
            if (IsDebugMode && DeviceStatus.Series == ProductLine.NONE)
            {
                // Set as Gaming to display all tab for debug mode.
                DeviceStatus.Series = ProductLine.Gaming;
            }

            // For Support multi-display true color calibration
            if (DisplayVariables.IsOledDevice)
            {
                // These lookups have no count check. For an OLED model, DisplayCursorX and
                // DisplayCursorY must hold an entry at the selected index.
                PresentMonitor.Left = DisplayVariables.DisplayCursorX[MonitorName.SelectedIndex];
                PresentMonitor.Top = DisplayVariables.DisplayCursorY[MonitorName.SelectedIndex];
            }

            // Qualified with the namespace because DeviceInfo on its own names this page's tab
            // control.
            if (DisplayWidgetCenter.DeviceInfo.ScreenData.Count > 0)
            {
                DisplayVariables.ScreenInfo = DisplayWidgetCenter.DeviceInfo.ScreenData[MonitorName.SelectedIndex];
            }
            else
            {
                DisplayVariables.ScreenInfo = null;
            }
            // With no screen index list, ScreenIdx falls back to 0, just as ScreenInfo falls back
            // to null above.
            if (DisplayVariables.ScreenIndex.Count > 0)
            {
                DisplayVariables.ScreenIdx = DisplayVariables.ScreenIndex[MonitorName.SelectedIndex];
            }
            else
            {
                DisplayVariables.ScreenIdx = 0;
            }

            // Unlike ScreenInfo and ScreenIdx, DisplayRefreshRates has no fallback and keeps its
            // earlier value when the list is empty.
            if (DisplayVariables.AllDisplayRefreshRates.Count > 0)
            {
                DisplayVariables.DisplayRefreshRates = DisplayVariables.AllDisplayRefreshRates[MonitorName.SelectedIndex];
            }

            // The property dump is logged only for a recognised series, or for a debug-mode NONE
            // already turned into Gaming.
            if (DeviceStatus.Series != ProductLine.NONE)
            {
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
        }
        /// <summary>
        /// Stores as LightBarSN the serial number of the first HID device whose serial occurs in
        /// the upper-cased name. Contains is case-sensitive, so a serial containing lower-case
        /// letters can never match. With no match, LightBarSN keeps its earlier value.
        /// </summary>
        private void GetLightBarPropertyByModelName(string modelName)
        {
            foreach (var item in LightBarVariables.HIDDevices)
            {
                if (modelName.Contains(item.SerialNumber))
                {
                    LightBarVariables.LightBarSN = item.SerialNumber;
                    break;
                }
            }
        }

        /// <summary>
        /// Saves DeviceTheme and ThemeByModel to the backup fields, turns ThemeByModel on, and asks
        /// MainWindow for fixed theme 1. The backup is taken on every call.
        /// </summary>
        private void SetFixedTheme()
        {
            // backup setting
            ThemeBackup = DeviceStatus.DeviceTheme;
            ThemeByModeBackup = ThemeByModel;

            ThemeByModel = true;
            mainWindow.CallFromPage(ControlBehavior.TabControl, ControlBehavior.SetFixedTheme, 1, 0, MonitorName.SelectedItem.ToString());
        }

        /// <summary>
        /// Maps series to the number sent with SetAutoTheme: Gaming and LightBar send 1, ProArt
        /// sends 3, and MainStream, Portable and every other series send 2. When ThemeByModel is
        /// false nothing is sent and the current theme stays.
        /// </summary>
        private void SetThemeBySeries()
        {
            // Checking the device's theme
            if (ThemeByModel)
            {
                switch (DeviceStatus.Series)
                {
                    case ProductLine.MainStream:
                    case ProductLine.Portable:
                        mainWindow.CallFromPage(ControlBehavior.TabControl, ControlBehavior.SetAutoTheme, 2, 0, MonitorName.SelectedItem.ToString());
                        break;
                    case ProductLine.ProArt:
                        mainWindow.CallFromPage(ControlBehavior.TabControl, ControlBehavior.SetAutoTheme, 3, 0, MonitorName.SelectedItem.ToString());
                        break;
                    case ProductLine.Gaming:
                    case ProductLine.LightBar:
                        mainWindow.CallFromPage(ControlBehavior.TabControl, ControlBehavior.SetAutoTheme, 1, 0, MonitorName.SelectedItem.ToString());
                        break;
                    default:
                        mainWindow.CallFromPage(ControlBehavior.TabControl, ControlBehavior.SetAutoTheme, 2, 0, MonitorName.SelectedItem.ToString());
                        break;
                }
            }
        }

        /// <summary>
        /// Selects the series' first tab. Light bars get LightBar, glasses SpatialScreenSettings,
        /// ProArt Preset, MainStream and Portable Splendid, and every other series GameVisual.
        /// </summary>
        private void SetTabInitial()
        {
            // NoShow is checked first. When it shares a group with the target tab, the target then
            // changes from unchecked to checked and raises its Checked handler even if it was the
            // checked tab before.
            NoShow.IsChecked = true;
            switch (DeviceStatus.Series)
            {
                case ProductLine.MainStream:
                case ProductLine.Portable:
                    Splendid.IsChecked = true;
                    break;
                case ProductLine.ProArt:
                    Preset.IsChecked = true;
                    break;
                // Lightbar also checking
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

            // These six tabs are enabled again on every device switch. MultiScreen, HotKey,
            // AppSync, DeviceInfo and AIAgent, which SetSupportStatus(false) may also disable,
            // keep their state until another call enables them.
            GamePlus.IsEnabled = true;
            OLEDSettings.IsEnabled = true;
            EyeCare.IsEnabled = true;
            SystemSettings.IsEnabled = true;
            ApplicationSettings.IsEnabled = true;
            Help.IsEnabled = true;
        }

        /// <summary>
        /// Tabs sit on a vertical grid set by top margins (151, 198, 246, 294, ...), 48 pixels
        /// apart after 198. Each branch shows its series' tabs and sets the margins of the tabs
        /// that follow the leading ones. It then passes the last used top to SetCaliOTabPosition.
        /// Margins are not reset, so a tab keeps its last margin until some branch sets it again.
        /// </summary>
        public void SetTabsOrderByDevice(ProductLine deviceSeries)
        {
            // Set Default visibility
            GameVisual.Visibility = Visibility.Collapsed;
            Splendid.Visibility = Visibility.Collapsed;
            Preset.Visibility = Visibility.Collapsed;
            LightBar.Visibility = Visibility.Collapsed;
            GamePlus.Visibility = Visibility.Collapsed;
            EyeCare.Visibility = Visibility.Collapsed;
            OLEDSettings.Visibility = Visibility.Collapsed;
            DisplayBattery.Visibility = Visibility.Collapsed;
            AIAgent.Visibility = Visibility.Collapsed;
            AdvanceSettings.Visibility = Visibility.Collapsed;
            AppSync.Visibility = Visibility.Collapsed;  
            SystemSettings.Visibility = Visibility.Visible;
            MultiScreen.Visibility = Visibility.Visible;
            HotKey.Visibility = Visibility.Visible;
            ProArtCalibration.Visibility = Visibility.Collapsed;
            OSDControl.Visibility = Visibility.Collapsed;
            VirtualScreenSetting.Visibility = Visibility.Collapsed;
            SpatialScreenSettings.Visibility = Visibility.Collapsed;
            DistanceSettings.Visibility = Visibility.Collapsed;
            DisplaySettings.Visibility = Visibility.Collapsed;
            GestureSettings.Visibility = Visibility.Collapsed;
            GlassesSystemSettings.Visibility = Visibility.Collapsed;
            AboutGlasses.Visibility = Visibility.Collapsed;

            // Draw the tab's order by series
            switch (deviceSeries)
            {
                // Gaming leaves the margins to SetTabOrderForOLEDFunction. That method reads
                // DeviceStatus.Series rather than this parameter, so the two must agree.
                case ProductLine.Gaming:
                    GameVisual.Visibility = Visibility.Visible;
                    GamePlus.Visibility = Visibility.Visible;
                    AppSync.Visibility = Visibility.Visible;
                    AIAgent.Visibility = Visibility.Visible;
                    SetTabOrderForOLEDFunction(DisplayVariables.IsOledDevice);
                    break;
                case ProductLine.MainStream:
                    // Case-insensitive substring test on the whole device name, so any name
                    // containing "be" anywhere takes this branch. Without GamePlus each later tab
                    // sits one slot higher: EyeCare at 198 instead of 246, and AIAgent at 438
                    // instead of 486.
                    if (DeviceStatus.DeviceName.ToLower().Contains("be")) // Display B series without GamePlus tab
                    {
                        Splendid.Visibility = Visibility.Visible;
                        EyeCare.Visibility = Visibility.Visible;
                        AppSync.Visibility = Visibility.Visible;
                        AIAgent.Visibility = Visibility.Visible;

                        EyeCare.Margin = new System.Windows.Thickness(0, 198, 0, 0);
                        MultiScreen.Margin = new System.Windows.Thickness(0, 246, 0, 0);
                        HotKey.Margin = new System.Windows.Thickness(0, 294, 0, 0);
                        AppSync.Margin = new System.Windows.Thickness(0, 342, 0, 0);
                        SystemSettings.Margin = new System.Windows.Thickness(0, 390, 0, 0);
                        AIAgent.Margin = new System.Windows.Thickness(0, 438, 0, 0);
                        // Example: AIAgent is the last tab at 438, so OSDControl lands at 486 and
                        // the collapsed ProArtCalibration at 534.
                        SetCaliOTabPosition(438.0);
                    }
                    else // Display M, R and later series
                    {
                        Splendid.Visibility = Visibility.Visible;
                        GamePlus.Visibility = Visibility.Visible;
                        EyeCare.Visibility = Visibility.Visible;
                        AppSync.Visibility = Visibility.Visible;
                        AIAgent.Visibility = Visibility.Visible;

                        EyeCare.Margin = new System.Windows.Thickness(0, 246, 0, 0);
                        MultiScreen.Margin = new System.Windows.Thickness(0, 294, 0, 0);
                        HotKey.Margin = new System.Windows.Thickness(0, 342, 0, 0);
                        AppSync.Margin = new System.Windows.Thickness(0, 390, 0, 0);
                        SystemSettings.Margin = new System.Windows.Thickness(0, 438, 0, 0);
                        AIAgent.Margin = new System.Windows.Thickness(0, 486, 0, 0);
                        SetCaliOTabPosition(486.0);
                    }
                    break;
                // When GamePlus is supported it takes a slot before MainStream's usual tabs.
                // Without it, MultiScreen moves up to 198 and every later tab moves up 48, so
                // DisplayBattery ends at 438 instead of 486.
                case ProductLine.Portable:
                    Splendid.Visibility = Visibility.Visible;
                    AppSync.Visibility = Visibility.Visible;
                    AIAgent.Visibility = Visibility.Visible;
                    DisplayBattery.Visibility = Visibility.Visible;
                    if (DisplayVariables.IsSupportGamePlus)
                    {
                        GamePlus.Visibility = Visibility.Visible;
                        MultiScreen.Margin = new System.Windows.Thickness(0, 246, 0, 0);
                        HotKey.Margin = new System.Windows.Thickness(0, 294, 0, 0);
                        AppSync.Margin = new System.Windows.Thickness(0, 342, 0, 0);
                        SystemSettings.Margin = new System.Windows.Thickness(0, 390, 0, 0);
                        AIAgent.Margin = new System.Windows.Thickness(0, 438, 0, 0);
                        DisplayBattery.Margin = new System.Windows.Thickness(0, 486, 0, 0);
                        SetCaliOTabPosition(486.0);
                    }
                    else
                    {
                        GamePlus.Visibility = Visibility.Collapsed;
                        MultiScreen.Margin = new System.Windows.Thickness(0, 198, 0, 0);
                        HotKey.Margin = new System.Windows.Thickness(0, 246, 0, 0);
                        AppSync.Margin = new System.Windows.Thickness(0, 294, 0, 0);
                        SystemSettings.Margin = new System.Windows.Thickness(0, 342, 0, 0);
                        AIAgent.Margin = new System.Windows.Thickness(0, 390, 0, 0);
                        DisplayBattery.Margin = new System.Windows.Thickness(0, 438, 0, 0);
                        SetCaliOTabPosition(438.0);
                    }
                    break;
                // ProArt, like Gaming, leaves its margins to SetTabOrderForOLEDFunction, which
                // puts OLEDSettings right after Preset.
                case ProductLine.ProArt:
                    Preset.Visibility = Visibility.Visible;
                    AppSync.Visibility = Visibility.Visible;
                    AIAgent.Visibility = Visibility.Visible;
                    SetTabOrderForOLEDFunction(DisplayVariables.IsOledDevice);
                    break;
                case ProductLine.LightBar:
                    LightBar.Visibility = Visibility.Visible;
                    LightBar.Margin = new System.Windows.Thickness(0, 151, 0, 0);
                    // AdvanceSettings is shown only for light bars in this method, and only light
                    // bars use LightBar's 151 margin.
                    AdvanceSettings.Visibility = Visibility.Visible;

                    // Without a BRIVERIA display, MultiScreen and HotKey are hidden and
                    // AdvanceSettings moves up two slots, from 294 to 198.
                    if (DeviceStatus.isBRIVERIADisplayExist)
                    {
                        MultiScreen.Margin = new System.Windows.Thickness(0, 198, 0, 0);
                        HotKey.Margin = new System.Windows.Thickness(0, 246, 0, 0);
                        AdvanceSettings.Margin = new System.Windows.Thickness(0, 294, 0, 0);
                        SystemSettings.Margin = new System.Windows.Thickness(0, 342, 0, 0);
                        SetCaliOTabPosition(342.0);
                    }
                    else
                    {
                        MultiScreen.Visibility = Visibility.Collapsed;
                        HotKey.Visibility = Visibility.Collapsed;
                        AdvanceSettings.Margin = new System.Windows.Thickness(0, 198, 0, 0);
                        SystemSettings.Margin = new System.Windows.Thickness(0, 246, 0, 0);
                        SetCaliOTabPosition(246.0);
                    }
                    break;
                // Glasses hide the monitor tabs and show only SpatialScreenSettings at 151.
                // Margins for the other five glasses tabs are still set on the same 48-pixel grid.
                // SetCaliOTabPosition is not called, so both calibration entries stay collapsed.
                case ProductLine.Glasses:
                    SystemSettings.Visibility = Visibility.Collapsed;
                    MultiScreen.Visibility = Visibility.Collapsed;
                    HotKey.Visibility = Visibility.Collapsed;
                    VirtualScreenSetting.Visibility = Visibility.Collapsed;

                    SpatialScreenSettings.Visibility = Visibility.Visible;
                    DisplaySettings.Visibility = Visibility.Collapsed;
                    GestureSettings.Visibility = Visibility.Collapsed;
                    GlassesSystemSettings.Visibility = Visibility.Collapsed;
                    AboutGlasses.Visibility = Visibility.Collapsed;

                    SpatialScreenSettings.Margin = new System.Windows.Thickness(0, 151, 0, 0);
                    VirtualScreenSetting.Margin = new System.Windows.Thickness(0, 198, 0, 0);
                    DisplaySettings.Margin = new System.Windows.Thickness(0, 246, 0, 0);
                    GestureSettings.Margin = new System.Windows.Thickness(0, 294, 0, 0);
                    GlassesSystemSettings.Margin = new System.Windows.Thickness(0, 342, 0, 0);
                    AboutGlasses.Margin = new System.Windows.Thickness(0, 390, 0, 0);
                    break;
                case ProductLine.NONE:
                    // NONE shows only Splendid. MultiScreen comes back at 198, and is enabled,
                    // when IsBRIVERIADisplay is set.
                    Splendid.Visibility = Visibility.Visible;
                    MultiScreen.Visibility = Visibility.Collapsed;
                    HotKey.Visibility = Visibility.Collapsed;
                    AdvanceSettings.Visibility = Visibility.Collapsed;
                    AppSync.Visibility = Visibility.Collapsed;
                    SystemSettings.Visibility = Visibility.Collapsed;
                    // No BRIVERIA only monitor
                    if (DisplayVariables.IsBRIVERIADisplay)
                    {
                        MultiScreen.IsEnabled = true;
                        MultiScreen.Margin = new System.Windows.Thickness(0, 198, 0, 0);
                        MultiScreen.Visibility = Visibility.Visible;
                        // Without IsBRIVERIADisplay this call is skipped, so the calibration and
                        // OSD entries stay collapsed for NONE even when IsMCA02Exist is set.
                        SetCaliOTabPosition(198.0);
                    }
                    break;
                // Series with no case of their own show GameVisual and GamePlus and move
                // MultiScreen, HotKey and SystemSettings below them. SetCaliOTabPosition is not
                // called, so ProArtCalibration and OSDControl stay collapsed.
                default:
                    GameVisual.Visibility = Visibility.Visible;
                    GamePlus.Visibility = Visibility.Visible;
                    MultiScreen.Margin = new System.Windows.Thickness(0, 246, 0, 0);
                    HotKey.Margin = new System.Windows.Thickness(0, 294, 0, 0);
                    SystemSettings.Margin = new System.Windows.Thickness(0, 342, 0, 0);
                    break;
            }
        }
        /// <summary>
        /// Lays out the tabs that follow the series' leading tabs and inserts OLEDSettings when
        /// isOLED is true; for series other than Gaming and ProArt nothing changes. ProArt
        /// positions start one slot higher than Gaming's, matching its single leading Preset tab
        /// against GameVisual and GamePlus.
        /// </summary>
        public void SetTabOrderForOLEDFunction(bool isOLED)
        {
            if ((DeviceStatus.Series == ProductLine.Gaming))
            {
                // Example for Gaming OLED without IsXrealR1Connected: OLEDSettings 246,
                // MultiScreen 294, HotKey 342, AppSync 390, SystemSettings 438, AIAgent 486.
                // OSDControl then follows at 534 and ProArtCalibration at 582.
                if (isOLED)
                {
                    OLEDSettings.Visibility = Visibility.Visible;
                    OLEDSettings.Margin = new System.Windows.Thickness(0, 246, 0, 0);
                    MultiScreen.Margin = new System.Windows.Thickness(0, 294, 0, 0);
                    HotKey.Margin = new System.Windows.Thickness(0, 342, 0, 0);
                    AppSync.Margin = new System.Windows.Thickness(0, 390, 0, 0);
                    SystemSettings.Margin = new System.Windows.Thickness(0, 438, 0, 0);
                    AIAgent.Margin = new System.Windows.Thickness(0, 486, 0, 0);

                    // With IsXrealR1Connected, SpatialScreenSettings takes 534, the slot after
                    // AIAgent, and VirtualScreenSetting is placed at 582 but stays collapsed. The
                    // calibration entries are then stacked from 582, which puts OSDControl at 630.
                    if (DisplayVariables.IsXrealR1Connected)
                    {
                        SetAirVisionTabPosition(486.0);
                        SetCaliOTabPosition(582.0);
                    }
                    else
                    {
                        SetCaliOTabPosition(486.0);
                    }
                }
                else
                {
                    // Non-OLED Gaming shifts every later tab up 48, so AIAgent ends at 438 and the
                    // calibration entries are stacked from there.
                    OLEDSettings.Visibility = Visibility.Collapsed;
                    MultiScreen.Margin = new System.Windows.Thickness(0, 246, 0, 0);
                    HotKey.Margin = new System.Windows.Thickness(0, 294, 0, 0);
                    AppSync.Margin = new System.Windows.Thickness(0, 342, 0, 0);
                    SystemSettings.Margin = new System.Windows.Thickness(0, 390, 0, 0);
                    AIAgent.Margin = new System.Windows.Thickness(0, 438, 0, 0);

                    if (DisplayVariables.IsXrealR1Connected)
                    {
                        SetAirVisionTabPosition(438.0);
                        SetCaliOTabPosition(534.0);
                    }
                    else
                    {
                        SetCaliOTabPosition(438.0);
                    }
                }
            }
            else if (DeviceStatus.Series == ProductLine.ProArt)
            {
                // Example for non-OLED ProArt: MultiScreen 198 up to AIAgent 390.
                // ProArtCalibration then goes to 438 and OSDControl to 486, because ProArt lists
                // calibration first.
                if (isOLED)
                {
                    OLEDSettings.Visibility = Visibility.Visible;
                    OLEDSettings.Margin = new System.Windows.Thickness(0, 198, 0, 0);
                    MultiScreen.Margin = new System.Windows.Thickness(0, 246, 0, 0);
                    HotKey.Margin = new System.Windows.Thickness(0, 294, 0, 0);
                    AppSync.Margin = new System.Windows.Thickness(0, 342, 0, 0);
                    SystemSettings.Margin = new System.Windows.Thickness(0, 390, 0, 0);
                    AIAgent.Margin = new System.Windows.Thickness(0, 438, 0, 0);
                    SetCaliOTabPosition(438.0);
                }
                else
                {
                    OLEDSettings.Visibility = Visibility.Collapsed;
                    MultiScreen.Margin = new System.Windows.Thickness(0, 198, 0, 0);
                    HotKey.Margin = new System.Windows.Thickness(0, 246, 0, 0);
                    AppSync.Margin = new System.Windows.Thickness(0, 294, 0, 0);
                    SystemSettings.Margin = new System.Windows.Thickness(0, 342, 0, 0);
                    AIAgent.Margin = new System.Windows.Thickness(0, 390, 0, 0);
                    SetCaliOTabPosition(390.0);
                }
            }
        }
        /// <summary>
        /// Stacks the two entries 48 and 96 pixels below lastTop. ProArt puts ProArtCalibration
        /// first. Other series put OSDControl first and keep ProArtCalibration collapsed. When
        /// IsMCA02Exist is false, visibility is left as it is, which after SetTabsOrderByDevice
        /// means both are collapsed.
        /// </summary>
        private void SetCaliOTabPosition(double lastTop)
        {
            if (DeviceStatus.Series == ProductLine.ProArt)
            {

                ProArtCalibration.Margin = new Thickness(0, lastTop + 48, 0, 0);
                OSDControl.Margin = new Thickness(0, lastTop + 96, 0, 0);
                if (IsMCA02Exist)
                {
                    ProArtCalibration.Visibility = Visibility.Visible;
                    OSDControl.Visibility = Visibility.Visible;
                }
            }
            else
            {
                OSDControl.Margin = new Thickness(0, lastTop + 48, 0, 0);
                ProArtCalibration.Margin = new Thickness(0, lastTop + 96, 0, 0);
                if (IsMCA02Exist)
                {
                    ProArtCalibration.Visibility = Visibility.Collapsed;
                    OSDControl.Visibility = Visibility.Visible;
                }
            }
        }
        /// <summary>
        /// Shows SpatialScreenSettings one slot (48) below lastTop. VirtualScreenSetting is
        /// positioned one slot further down but kept collapsed.
        /// </summary>
        private void SetAirVisionTabPosition(double lastTop)
        {
            VirtualScreenSetting.Visibility = Visibility.Collapsed;
            SpatialScreenSettings.Visibility = Visibility.Visible;
            SpatialScreenSettings.Margin = new System.Windows.Thickness(0, lastTop + 48.0, 0, 0);
            VirtualScreenSetting.Margin = new System.Windows.Thickness(0, lastTop + 96.0, 0, 0);
        }

        /// <summary>
        /// Runs on the UI thread through Dispatcher.Invoke. Only Gaming devices are affected: true
        /// disables GamePlus and OLEDSettings, false enables them again. For other series the call
        /// changes nothing.
        /// </summary>
        public void SetGamePlusTabByPowerFlag(bool powerFlag)
        {
            Action action = () =>
            {
                if (DeviceStatus.Series != ProductLine.Gaming)
                {
                    return;
                }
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
            };
            Dispatcher.Invoke(action);
        }

        /// <summary>
        /// Each tab handler forwards its ControlBehavior to MainWindow.CallFromPage with the
        /// selected index cast to uint, 0 and the selected name. A monitor must be selected, since
        /// SelectedItem.ToString() throws on null. SetSupportStatus(false) and SetTabInitial also
        /// reach this handler by checking GameVisual.
        /// </summary>
        private void GameVisual_Checked(object sender, RoutedEventArgs e)
        {
            mainWindow.CallFromPage(ControlBehavior.TabControl, ControlBehavior.GameVisual, (uint)MonitorName.SelectedIndex, 0, MonitorName.SelectedItem.ToString());
        }

        private void LightBar_Checked(object sender, RoutedEventArgs e)
        {
            // Reached from SetTabInitial when a light bar is selected.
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
            // Sends the same ColorCalibration request as ProArtCalibration_Down below.
            mainWindow.CallFromPage(ControlBehavior.TabControl, ControlBehavior.ColorCalibration, (uint)MonitorName.SelectedIndex, 0, MonitorName.SelectedItem.ToString());
        }
        private void ProArtCalibration_Down(object sender, MouseButtonEventArgs e)
        {
            // A mouse-down on the ProArtCalibration entry is handled here rather than through a
            // Checked event. It sends the same ControlBehavior.ColorCalibration request as the
            // ColorCalibration tab.
            mainWindow.CallFromPage(ControlBehavior.TabControl, ControlBehavior.ColorCalibration, (uint)MonitorName.SelectedIndex, 0, MonitorName.SelectedItem.ToString());
        }

        private void OSDControl_Checked(object sender, RoutedEventArgs e)
        {
            mainWindow.CallFromPage(ControlBehavior.TabControl, ControlBehavior.OSDControl, (uint)MonitorName.SelectedIndex, 0, MonitorName.SelectedItem.ToString());
        }

        private void AIAgent_Checked(object sender, RoutedEventArgs e)
        {
            // The AIAgent tab maps to ControlBehavior.AiAdvisor; the two names differ.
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
        /// Notifies MainWindow and opens the support page, except while MainWindow.IsFirstInit is
        /// true. Exceptions from either step are ignored, so the uncheck at the end always runs.
        /// Because the handler always unchecks Help, the tab works like a push button: each click
        /// moves it from unchecked to checked and raises this handler again.
        /// </summary>
        private void Help_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Avoid first time initial
                if (!mainWindow.IsFirstInit)
                {
                    mainWindow.CallFromPage(ControlBehavior.TabControl, ControlBehavior.HelpPage, (uint)MonitorName.SelectedIndex, 0, MonitorName.SelectedItem.ToString());
                    var SupportURL = "https://www.briveria.com/support/FAQ/1050223";
                    ProcessStartInfo ps = new ProcessStartInfo
                    {
                        FileName = SupportURL,
                        UseShellExecute = true

                    };
                    Process.Start(ps);
                }
            }
            catch { }
            // Also runs during first initialisation, so Help never stays checked.
            Help.IsChecked = false;
        }
        private void VirtualScreen_Checked(object sender, RoutedEventArgs e)
        {
            //CEA settings
            mainWindow.CallFromPage(ControlBehavior.TabControl, ControlBehavior.VirtualScreenSettings, (uint)MonitorName.SelectedIndex, 0, MonitorName.SelectedItem.ToString(), "", false);
        }
        private void SpatialScreen_Checked(object sender, RoutedEventArgs e)
        {
            //CEA settings
            mainWindow.CallFromPage(ControlBehavior.TabControl, ControlBehavior.SpatialScreenSettings, (uint)MonitorName.SelectedIndex, 0, MonitorName.SelectedItem.ToString(), "", false);
        }
    }
}
