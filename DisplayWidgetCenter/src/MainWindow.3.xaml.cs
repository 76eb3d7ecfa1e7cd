/*
 * Hosts the main window of a single-instance desktop app that finds attached displays and
 * light-bar devices, fills a device list with them and drives a set of settings pages. The
 * constructor takes a global mutex, loads the user config and logging, builds every page, and
 * shows a loading mask. Enumeration then runs on a background thread that marshals UI work back
 * through the Dispatcher. Pages call back through CallFromPage to switch pages, reapply language
 * and theme, or pass values between them. A window hook reruns enumeration when a monitor or USB
 * device arrives or is removed, and the tray icon hides the window or shuts the app down.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Serilog;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Runtime.Remoting.Contexts;
using Application = System.Windows.Application;
using Rectangle = System.Windows.Shapes.Rectangle;


namespace DisplayWidgetCenter
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {

        /// <summary>
        /// Held for the life of the process. A second instance finds the name already open and
        /// closes itself in the constructor.
        /// </summary>
        private static Mutex mutex;

        /// <summary>
        /// Names both the page or window making a call and the action requested of CallFromPage;
        /// the same values serve as sender and as target.
        /// </summary>
        public enum ControlBehavior
        {
            TabControl,
            GameVisual,
            GamePlus,
            OLEDSettings,
            EyeCare,
            SystemSettings,
            MultiScreen,
            ApplicationSettings,
            HelpPage,
            PowerSettingsWindow,
            SetAllPagesUI,
            SetAllPagesUIAndTargetMode,
            SetFixedTheme,
            SetAutoTheme,
            SetAutoCheckStartStop,
            LightBar,
            DeviceInfo,
            HotKey,
            AdvancedSettings,
            AppSync,
            LoadLanguage,
        }
        /// <summary>
        /// Chooses whether SetEnumDeviceToList replaces the device list or appends numbered entries
        /// to it.
        /// </summary>
        private enum ListBehavior
        {
            Initial,
            Add,
        }

        /// <summary>
        /// Pairs a display's friendly name with its physical monitor handle. UpdateDisplayHandler
        /// picks the handle whose name is a substring of the selected list entry.
        /// </summary>
        public struct DeviceInfoToDDC
        {
            public string DeviceFriendName;
            public IntPtr PhyMonitorIntptr;
        }

        public struct DeviceRotateInfo
        {
            public string DeviceFriendName;
            public int DeviceIndex;
        }
        
        /// <summary>
        /// Static state shared by every page. ptr is the handle of the current monitor and is
        /// passed to each page's PagePreNavigate; Left and Top are passed to the OLED target mode.
        /// </summary>
        public static class PresentMonitor
        {
            public static DDCStructures.PHYSICAL_MONITOR[] monitors;           
            public static IntPtr ptr;
            public static int Delay_Time = 200;
            public static List<DeviceInfoToDDC> DeviceList = new List<DeviceInfoToDDC>();
            public static List<DeviceRotateInfo> RotateList = new List<DeviceRotateInfo>();
            public static int Left = 0;
            public static int Top = 0;
        }

        private HDRInfo getHDRInfo;
        private AppUpdate appUpdate;
        private System.Windows.Forms.NotifyIcon notifyIcon;
        private DisplayManager displayManager;
        private LanguageManager languageManager;
        /// <summary>
        /// Readonly and true, so the close button hides the window to the tray rather than shutting
        /// down, and the tray menu is built in the constructor.
        /// </summary>
        public readonly bool IsAddNotifyIcon = true;
        private AppEvent appEvent;
        private UserConfigClass userConfigClass;
        private DispatcherTimer ArrowUpTimer = new DispatcherTimer();
        private DispatcherTimer ArrowDownTimer = new DispatcherTimer();
        private DispatcherTimer ArrowRightTimer = new DispatcherTimer();
        private DispatcherTimer ArrowLeftTimer = new DispatcherTimer();

        private TabPage pageTab;
        private GameVisualPage pageGameVisual;
        private GamePlusPage pageGamePlus;       
        private OLEDSettingsPage pageOLEDSettings;
        private EyeCarePage pageEyeCare;
        private SystemSettingsPage pageSystemSettings;
        private MultiScreen pageMultiScreen;
        private HotKeyPage pageHotKeyPage;
        private AdvanceSettingsPage pageAdvanceSettings;
        private AppSyncPage pageAppSync;
        private LightBarLightingPage pageLightBarEffect;
        private DeviceInfoWindow windowDeviceInfo;
        private ApplicationSettings pageApplicationSettings;

        /// <summary>
        /// Set by WndProc before re-enumeration so EnumDevice waits 3 seconds before it enumerates,
        /// and cleared by EnumDevice after the wait.
        /// </summary>
        private bool isReEnum = false;
        /// <summary>
        /// True only inside SetDeviceListMask. While it is true, SetAllPageUIAndSettings skips
        /// starting InitialDisplaySettings.
        /// </summary>
        public bool IsMaskEnable = false;
        /// <summary>
        /// Public flag lowered around page preparation, navigation and mode loading, and raised
        /// again afterwards.
        /// </summary>
        public bool IsLoadAndSet = true;
        public uint SelectDevice = 0;
        /// <summary>
        /// True during construction and during a re-enumeration, and cleared when
        /// InitialDisplaySettings or the post-enumeration steps finish.
        /// </summary>
        public bool IsFirstInit = false;
        public static readonly bool IsDebugMode = false;
        /// <summary>
        /// Used only to build the global mutex name.
        /// </summary>
        private static readonly string appGuid = "{808E1FDB-E8EC-46E8-A191-ECAF4ECDCEAB}";

        private bool ResizeInProcess = false;
        public static bool ThemeByModel = false;
        public static bool ThemeByModeBackup = false;
        public static ThemeStyle ThemeBackup = ThemeStyle.ROG;

        public MainWindow()
        {
            // InitializeComponent comes before the instance check, so TitleFrame, MainFrame and
            // the other named controls exist even when this instance closes at once.
            InitializeComponent();

            // A named global mutex keeps to one running instance. When the name already exists,
            // this window closes and the rest of the constructor is skipped.
            if (Mutex.TryOpenExisting("Global\\" + appGuid, out mutex))
            {
                Close();
                return;
            }
            else
            {
                mutex = new Mutex(false, "Global\\" + appGuid);
            }

            // The order below matters: InitialMethod creates userConfigClass for
            // InitialUserConfig, and InitialLog reads the debug level that the config has just
            // loaded. The pages must exist before SetDeviceListMask uses pageTab and
            // pageGameVisual.
            IsFirstInit = true;
            InitialMethod();
            InitialUserConfig();
            
            InitialLog();
            InitialPages();
            SetDeviceListMask();

            ReSizeMainWindow();
            if(IsAddNotifyIcon == true)
            {
                CreateNotifyIconMenu();
            }            
            // These calls need appUpdate from InitialMethod and pageApplicationSettings from
            // InitialPages.
            appUpdate.DeleteSetupFile();
            pageApplicationSettings.UpdateCurrentVersion();
            pageApplicationSettings.UpdateStatusChecker_Procedure();
            pageGameVisual.AutoPivot_Stop();
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Enumeration runs off the UI thread and is a background thread, so it does not keep
            // the process alive. Every UI update it makes goes through Dispatcher.Invoke.
            Thread EnumDeviceThread = new Thread(EnumDevice) { IsBackground = true };
            EnumDeviceThread.Start();
        }

        private void InitialMethod()
        {            
            getHDRInfo = new HDRInfo();
            appUpdate = new AppUpdate();
            displayManager = new DisplayManager();
            languageManager = new LanguageManager();
            appEvent = new AppEvent();
            userConfigClass = new UserConfigClass();
        }

        private void InitialLog()
        {
            var logPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log");
            // Only the value 2 turns on debug logging and adds the debug marker to the title. Any
            // other value gives the information-level log.
            if (UserVariables.UIsSetToDebugLog == 2)
            {
                LogEncryptHelper.SetupDebugLog(logPath);
                TitleName.Content = "DisplayWidgetCenter(Debug)";
            }
            else
            {                
                LogEncryptHelper.SetupInformationLog(logPath);
            }
        }

        private void InitialUserConfig()
        {
            userConfigClass.LoadUserVariablesFromUserConfig();
            // Resets navigation and change tracking at each start, whatever the config held.
            UserVariables.UIsPreviousOrNextMode = 1U;
            UserVariables.UIsSettingsChanged = false;
        }

        private void CheckAppFirstTimeStartUp()
        {
            // Runs on the enumeration thread. The flag is cleared after the event is sent, so the
            // event goes out once unless the flag is set again.
            if (UserVariables.UIsAppFirstTimeStartUp == true)
            {
                appEvent.SendCountEvent(DateType.Month, "app_installer", "INSTALL", "FirstTimeActive", "", "", 1);
                UserVariables.UIsAppFirstTimeStartUp = false;
            }
        }

        private void InitialPages()
        {            
            // The tab page is built first and navigated into its own frame, because the other
            // pages and the mask code reach the device list through pageTab.
            pageTab = new TabPage(this);
            TabFrame.Navigate(pageTab);
            pageGameVisual = new GameVisualPage(this);
            pageGamePlus = new GamePlusPage(this);
            pageOLEDSettings = new OLEDSettingsPage(this);
            pageEyeCare = new EyeCarePage(this);
            pageSystemSettings = new SystemSettingsPage(this);
            pageMultiScreen = new MultiScreen(this);
            pageHotKeyPage = new HotKeyPage(this);
            pageAdvanceSettings = new AdvanceSettingsPage(this);
            pageAppSync = new AppSyncPage(this);
            pageLightBarEffect= new LightBarLightingPage(this);
            pageApplicationSettings = new ApplicationSettings(this);
            // Theme mode and the GameVisual settings are set only after every page exists.
            pageApplicationSettings.InitialThemeMode();                        
            pageGameVisual.InitialCurrentSettings(true);
        }

        /// <summary>
        /// Called from WndProc on the UI thread after a device change. The enumeration thread is
        /// started, and the steps after it run on the UI thread once it finishes. Any exception
        /// before the thread starts is reported only as false; later ones are caught and ignored.
        /// </summary>
        private bool ReEnumDeviceList()
        {
            bool result = true;
            try
            {
                IsFirstInit = true;
                // Timers are stopped before state is reset so page timers do not act on the old
                // device during enumeration. The lambda below starts them again.
                SetTimerStatus(false);                                               
                pageOLEDSettings.CloseTargetMode();                
                pageGameVisual.InitialCurrentSettings(true);                
                UserVariables.UIsSettingsChanged = false;
                UserVariables.UIsPreviousOrNextMode = 1U;
                DisplayVariables.IsBriveriaVCP = false;
                // Navigates to GamePlus first; SetDeviceListMask then navigates to GameVisual with
                // the loading style and a locked list.
                MainFrame.Navigate(pageGamePlus);
                pageGameVisual.SetLoadingStyle(true);
                SetDeviceListMask();
                
                Thread EnumDeviceThread = new Thread(() =>
                {
                    EnumDevice();
                    // Invoke blocks the worker until these UI steps finish. They run after both
                    // the display and the light-bar lists have been loaded.
                    this.Dispatcher.Invoke((Action)(() =>
                    {
                        try
                        {
                            pageGameVisual.InitialCurrentSettings(false);
                            SetTimerStatus(true);

                            // Picks the first list entry and its monitor handle before the
                            // language and multi-screen mode are reloaded for it.
                            UpdateDisplayHandler();
                            pageApplicationSettings.LoadLanguage();
                            pageMultiScreen.InitialMode(false);
                            IsFirstInit = false;
                        }
                        catch
                        {
                        }
                    }));
                }) { IsBackground = true };
                EnumDeviceThread.Start();           
            }
            catch
            {
                result = false;
            }

            return result;
        }

        private void SetTimerStatus(bool isEnable)
        {
            pageGameVisual.SetTimerStatus(isEnable);
            pageApplicationSettings.SetTimerStatus(isEnable);
        }

        private void ReSizeMainWindow()
        {   
            // Example: with a scaling value of 1.5 the size is divided by 1.3, so 1300 by 650
            // becomes 1000 by 500. At a scaling value of 2.0 or more the divisor is fixed at 1.2.
            if (GetDisplayScaling.IsReScalarWindowSize() == true)
            {
                if(GetDisplayScaling.ScalingValue >= 2.0)
                {
                    Width = Width / 1.2;
                    Height = Height / 1.2;
                }
                else
                {
                    Width = Width / (GetDisplayScaling.ScalingValue - 0.2);
                    Height = Height / (GetDisplayScaling.ScalingValue - 0.2);
                }
            }
        }

        /// <summary>
        /// Central dispatcher for page requests. pData1, pData2 and pData3 mean different things
        /// for each sender and target pair, and pData2 is not read here. Calls from GameVisual are
        /// handled first; every other sender goes through the switch.
        /// </summary>
        public void CallFromPage(ControlBehavior sendPage, ControlBehavior targetPage, uint pData1, string pData2, bool pData3)
        {
            if (sendPage == ControlBehavior.GameVisual)//Call From GameVisualPage
            {
                if (targetPage == ControlBehavior.SystemSettings)
                {
                    // pData1 values other than 0 and 1 do nothing. Only value 1 also passes the
                    // power flag on to GamePlus.
                    if (pData1 == 0U)
                    {
                        //Not Compatible'
                        pageSystemSettings.SetHDRAndPowerMode(pData1, pData3);
                    }
                    else if (pData1 == 1U)
                    {
                        //Compatible
                        pageGamePlus.SetGamePlusStatusByPowerFlag(pData3);
                        pageSystemSettings.SetHDRAndPowerMode(pData1, pData3);
                    }
                }
                else if (targetPage == ControlBehavior.TabControl)
                {
                    //For GamePlus Usage
                    pageTab.SetGamePlusTabByPowerFlag(pData3);
                }
            }
            else//Call From any page
            {
                switch (sendPage)
                {
                    case ControlBehavior.TabControl:
                        switch (targetPage)
                        {
                            case ControlBehavior.HelpPage:
                                //not use in current version
                                break;
                            case ControlBehavior.PowerSettingsWindow:
                                //not use in current version
                                break;
                            // Each navigation case lets the page prepare for the current monitor
                            // handle before MainFrame shows it. IsLoadAndSet stays false during
                            // preparation.
                            case ControlBehavior.GameVisual:
                                IsLoadAndSet = false;
                                pageGameVisual.PagePreNavigate(PresentMonitor.ptr);
                                MainFrame.Navigate(pageGameVisual);
                                IsLoadAndSet = true;
                                break;
                            case ControlBehavior.GamePlus:
                                IsLoadAndSet = false;
                                pageGamePlus.PagePreNavigate(PresentMonitor.ptr);
                                MainFrame.Navigate(pageGamePlus);
                                IsLoadAndSet = true;
                                break;
                            case ControlBehavior.OLEDSettings:
                                IsLoadAndSet = false;
                                pageOLEDSettings.PagePreNavigate(PresentMonitor.ptr);
                                MainFrame.Navigate(pageOLEDSettings);
                                IsLoadAndSet = true;
                                break;
                            case ControlBehavior.EyeCare:
                                IsLoadAndSet = false;
                                pageEyeCare.PagePreNavigate(PresentMonitor.ptr);
                                // Unlike the other page cases, IsLoadAndSet is raised before
                                // navigating here.
                                IsLoadAndSet = true;
                                MainFrame.Navigate(pageEyeCare);
                                break;
                            case ControlBehavior.SystemSettings:
                                IsLoadAndSet = false;
                                pageSystemSettings.PagePreNavigate(PresentMonitor.ptr);
                                MainFrame.Navigate(pageSystemSettings);
                                IsLoadAndSet = true;
                                break;
                            case ControlBehavior.MultiScreen:
                                IsLoadAndSet = false;
                                pageMultiScreen.PagePreNavigate(PresentMonitor.ptr);
                                MainFrame.Navigate(pageMultiScreen);
                                IsLoadAndSet = true;
                                break;
                            case ControlBehavior.HotKey:
                                IsLoadAndSet = false;
                                pageHotKeyPage.PagePreNavigate(PresentMonitor.ptr);
                                MainFrame.Navigate(pageHotKeyPage);
                                IsLoadAndSet = true;
                                break;
                            case ControlBehavior.AdvancedSettings:
                                IsLoadAndSet = false;
                                pageAdvanceSettings.PagePreNavigate(PresentMonitor.ptr);
                                MainFrame.Navigate(pageAdvanceSettings);
                                IsLoadAndSet = true;
                                break;
                            case ControlBehavior.AppSync:
                                IsLoadAndSet = false;
                                pageAppSync.PagePreNavigate(PresentMonitor.ptr);
                                MainFrame.Navigate(pageAppSync);
                                IsLoadAndSet = true;
                                break;
                            // ApplicationSettings is prepared and shown without changing
                            // IsLoadAndSet.
                            case ControlBehavior.ApplicationSettings:
                                pageApplicationSettings.PagePreNavigate(PresentMonitor.ptr);
                                MainFrame.Navigate(pageApplicationSettings);
                                break;
                            case ControlBehavior.LightBar:
                                IsLoadAndSet = false;
                                pageLightBarEffect.MainControlGrid.Visibility = Visibility.Visible;
                                pageLightBarEffect.SetPresentDevice(LightBarVariables.LightBarSN);
                                MainFrame.Navigate(pageLightBarEffect);
                                IsLoadAndSet = true;
                                break;
                            case ControlBehavior.DeviceInfo:
                                // Only one info window is opened while the flag reports it is not
                                // shown. The NoShow item is checked either way.
                                if (DeviceStatus.isDeviceInfoWindowShow == false)
                                {
                                    windowDeviceInfo = new DeviceInfoWindow(this);
                                    windowDeviceInfo.ResetSize(Width, Height);
                                    windowDeviceInfo.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                                    windowDeviceInfo.Owner = this;
                                    windowDeviceInfo.Show();
                                }
                                pageTab.NoShow.IsChecked = true;
                                break;
                            // pData1 is passed through to the OLED target mode, together with the
                            // stored Left and Top of the current monitor.
                            case ControlBehavior.SetAllPagesUI:
                                SetAllPageUIAndSettings();

                                if (DisplayVariables.IsOledDevice == true)
                                {
                                    pageOLEDSettings.TargetModeInitial(PresentMonitor.Left, PresentMonitor.Top, pData1);
                                }
                                SetAllThemeStyle();
                                break;
                            case ControlBehavior.SetFixedTheme:
                                if (DeviceStatus.Series == ProductLine.LightBar)
                                {
                                    // Resetting to -1 first makes the later change to 0 a real
                                    // selection change, even when 0 was already selected.
                                    pageApplicationSettings.ThemeCombo.SelectedIndex = -1;
                                    pageApplicationSettings.ThemeCombo.SelectedIndex = 0;                                    
                                }
                                break;
                            case ControlBehavior.SetAutoTheme:
                                // Maps pData1 1, 2 and 3 to the same combo index; any other value,
                                // including 0, selects index 2.
                                if (pData1 == 1)
                                {
                                    pageApplicationSettings.ThemeCombo.SelectedIndex = 1;
                                }                                   
                                else if (pData1 == 2)
                                {
                                    pageApplicationSettings.ThemeCombo.SelectedIndex = 2;
                                }                                   
                                else if (pData1 == 3)
                                {
                                    pageApplicationSettings.ThemeCombo.SelectedIndex = 3;
                                }                                   
                                else
                                {
                                    pageApplicationSettings.ThemeCombo.SelectedIndex = 2;
                                }

                                // A pending flag from the light bar is consumed here and keeps the
                                // index chosen above. Otherwise, the first call while ThemeByModel
                                // is false overrides the choice with index 0 and sets
                                // ThemeByModel, so later calls keep their mapped index.
                                if (ApplicationSettings.IsManualThemeSetBackFromLightBar == true)
                                {
                                    ApplicationSettings.IsManualThemeSetBackFromLightBar = false;                                    
                                }
                                else if (ThemeByModel == false)
                                {                                    
                                    pageApplicationSettings.ThemeCombo.SelectedIndex = 0;
                                    ThemeByModel = true;
                                }

                                break;
                            case ControlBehavior.LoadLanguage:
                                // Light-bar devices skip the language and theme reload here.
                                if (DeviceStatus.Series != ProductLine.LightBar)
                                {
                                    pageApplicationSettings.PagePreNavigate(PresentMonitor.ptr);
                                    pageApplicationSettings.LoadLanguage();
                                    SetAllPageUIAndSettings();
                                    if (DisplayVariables.IsOledDevice == true)
                                    {
                                        pageOLEDSettings.TargetModeInitial(PresentMonitor.Left, PresentMonitor.Top, pData1);
                                    }                                    
                                    SetAllThemeStyle();
                                }                                    
                                break;                                
                            default:
                                break;
                        }
                        break;
                    // This sender only sets a flag on GameVisual, so the power status is checked
                    // again there.
                    case ControlBehavior.PowerSettingsWindow:
                        if(targetPage == ControlBehavior.GameVisual)
                        {                            
                            pageGameVisual.IsReCheckPowerStatus = true;
                        }
                        break;
                    case ControlBehavior.ApplicationSettings:                        
                        if (targetPage == ControlBehavior.SetAllPagesUI)
                        {
                            SetAllPageLanguageAndStringUI();
                        }
                        break;
                    case ControlBehavior.MultiScreen:                        
                        if (targetPage == ControlBehavior.SetAutoCheckStartStop)
                        {                            
                            pageGameVisual.SetAllAutoCheckStartStop(pData3);
                        }
                        break;
                    // Any target from AppSync passes pData1 to the light-bar page as a mode.
                    case ControlBehavior.AppSync:
                        pageLightBarEffect.SetModeByAppSync(pData1);
                        break;
                    default:
                        break;
                }
            }            
        }
       
        /// <summary>
        /// Refreshes text on the tab page, the settings pages, the info window if one has been
        /// opened, and the tray menu.
        /// </summary>
        private void SetAllPageLanguageAndStringUI()
        {
            pageTab.SetLanguageAndStringUI();
            pageGameVisual.SetLanguageAndStringUI();
            pageGamePlus.SetLanguageAndStringUI();            
            pageOLEDSettings.SetLanguageAndStringUI();
            pageSystemSettings.SetLanguageAndStringUI();
            pageEyeCare.SetLanguageAndStringUI();
            pageMultiScreen.SetLanguageAndStringUI();
            if(windowDeviceInfo != null)
            {
                windowDeviceInfo.SetLanguageAndStringUI();
            }            
            UpdateContextMenuString();
        }

        private void SetAllPageUIAndSettings()
        {
            // Loads the device's language dictionary before any page UI reads its strings.
            SetLanguageDictionary();
            pageGameVisual.SetGameVisualUI();
            pageSystemSettings.SetPowerSavingFunction(DeviceStatus.Series);
            if(DeviceStatus.Series != ProductLine.LightBar)
            {
                // Uses the selected device index to look up the crosshair type, so
                // CrosshairTypeList must have an entry at that index.
                DisplayVariables.IsNewCrosshair = DisplayVariables.CrosshairTypeList[pageTab.MonitorName.SelectedIndex];
            }

            if ((IsMaskEnable == false))
            {
                // This thread is not marked background, so it keeps the process alive until
                // InitialDisplaySettings returns.
                Thread InitialDisplaySettingsThread = new Thread(InitialDisplaySettings);
                InitialDisplaySettingsThread.Start();
            }
        }

        private void EnumDevice()
        {
            if (isReEnum == true)
            {
                Thread.Sleep(3000);
                isReEnum = false;
            }

            // Displays are loaded first and replace the list; light bars are then appended and
            // numbered after them.
            SetEnumDeviceToList(ListBehavior.Initial, displayManager.EnumDisplayDevice());
            SetEnumDeviceToList(ListBehavior.Add, pageLightBarEffect.EnumLightBarDevice());
            
            // Unlocks the device list that SetDeviceListMask locked, once both lists are loaded.
            SetTabButtonEnable(true);
            CheckAppFirstTimeStartUp();

            return;
        }

        private void SetTabButtonEnable(bool isEnable)
        {
            this.Dispatcher.Invoke((Action)(() =>
            {
                pageTab.LockDeviceList(isEnable);
            }));
        }

        private void SetEnumDeviceToList(ListBehavior behavior, IList<string> deviceList)
        {
            // An empty result leaves the current list untouched, so an empty light-bar scan keeps
            // the display entries.
            if (deviceList.Count == 0)
            {
                return;
            }

            if (behavior == ListBehavior.Initial)
            {
                this.Dispatcher.Invoke((Action)(() =>
                {
                    pageTab.MonitorName.ItemsSource = deviceList;
                    pageTab.MonitorName.SelectedIndex = 0;
                }));
            }
            else if (behavior == ListBehavior.Add)
            {                
                IList<string> tempList = new List<string>();
                // The current items are read on the UI thread because ItemsSource belongs to the
                // tab page.
                tempList = this.Dispatcher.Invoke(() => pageTab.MonitorName.ItemsSource.Cast<string>().ToList());

                // When the only display entry is the no-support placeholder, light bars replace
                // the list. Example: ["LB"] becomes ["1.LB"].
                if( tempList.Contains("No Support Device") && deviceList.Count != 0)
                {
                    for (int i = 0; i < deviceList.Count; i++)
                    {
                        deviceList[i] = (i + 1).ToString() + "." + deviceList[i];
                    }
                    this.Dispatcher.Invoke((Action)(() =>
                    {
                        pageTab.MonitorName.ItemsSource = deviceList;
                        pageTab.MonitorName.SelectedIndex = 0;
                    }));
                }
                else
                {
                    // Otherwise numbering continues after the existing entries. Example: with
                    // ["1.A", "2.B"] and a light bar "LB", the new item is "3.LB" and the list
                    // becomes ["1.A", "2.B", "3.LB"].
                    for (int i = 0; i < deviceList.Count; i++)
                    {
                        deviceList[i] = (tempList.Count + i + 1).ToString() + "." + deviceList[i];
                    }
                    tempList = tempList.Concat(deviceList).ToList();
                    this.Dispatcher.Invoke((Action)(() =>
                    {
                        pageTab.MonitorName.ItemsSource = tempList;
                        pageTab.MonitorName.SelectedIndex = 0;
                    }));                
                }
            }
        }

        private void SetDeviceListMask()
        {
            // The mask flag keeps SetAllPageUIAndSettings from starting display initialization
            // while the placeholder list is being loaded.
            IsMaskEnable = true;
            IsLoadAndSet = false;
            // Shows the placeholder entries from DisplayMask, locks the list and shows the
            // GameVisual page in its loading style until enumeration replaces them.
            SetEnumDeviceToList(ListBehavior.Initial, displayManager.DisplayMask());
            SetTabButtonEnable(false);
            pageGameVisual.SetLoadingStyle(true);

            MainFrame.Navigate(pageGameVisual);
            IsLoadAndSet = true;            
            IsMaskEnable = false;
        }

        private void InitialDisplaySettings()
        {            
            // Checks support up to four times and stops at the first success, so IsBriveriaVCP
            // holds the result of the last check made.
            for (int i = 0; i <= 3; i++)
            {
                //Skip for lightbar
                if (DeviceStatus.Series == ProductLine.LightBar)
                {
                    break;
                }                    

                DisplayVariables.IsBriveriaVCP = displayManager.CheckDisplaySupportStatus();

                if (DisplayVariables.IsBriveriaVCP == true)
                {
                    this.Dispatcher.Invoke((Action)(() =>
                    {
                        // The selected item belongs to the UI thread, so the HDR check is read
                        // through Invoke.
                        DisplayVariables.IsHDRNative = getHDRInfo.IsDeviceHDRSupport((string)pageTab.MonitorName.SelectedItem);
                    }));
                    break;
                }
            }

            // Debug mode and light bars are treated as supported even when the check failed.
            // IsBriveriaVCP is forced true for them.
            if (DisplayVariables.IsBriveriaVCP || IsDebugMode || DeviceStatus.Series == ProductLine.LightBar)
            {
                DisplayVariables.IsBriveriaVCP = true;

                IsLoadAndSet = false;
                // IsLoadAndSet stays false while SupportState shows any dialog and loads
                // GameVisual modes.
                SupportState();
                IsLoadAndSet = true;
            }
            else
            {
                NonSupportState();
            }

            IsFirstInit = false;
            return;
        }

        private void UpdateDisplayHandler()
        {
            // Always switches to the first device. The handle comes from the last DeviceList entry
            // whose name appears in that item's text; when none matches, ptr keeps its previous
            // value.
            pageTab.MonitorName.SelectedIndex = 0;
            string monitorFriendName = pageTab.MonitorName.SelectedItem.ToString();
            foreach (DeviceInfoToDDC dev in PresentMonitor.DeviceList)
            {
                if (monitorFriendName.Contains(dev.DeviceFriendName))
                {
                    PresentMonitor.ptr = dev.PhyMonitorIntptr;
                }
            }

            // PBP is cleared before the multi-screen page receives the handle.
            DisplayVariables.IsSetPBP = false;
            pageMultiScreen.SetHandler(PresentMonitor.ptr);
        }

        private void SupportState()
        {
            // Invoke is synchronous, so the power-saving dialog below blocks the calling thread
            // until the user answers it.
            this.Dispatcher.Invoke((Action)(() =>
            {
                if (DeviceStatus.Series != ProductLine.LightBar)
                {
                    pageGameVisual.SetSupportStatus(true);
                    pageGamePlus.SetSupportStatus(true);
                    pageSystemSettings.SetSupportStatus(true);
                    pageApplicationSettings.SetSupportStatus(true);

                    if (DisplayVariables.IsPowerSavingMode == true)
                    {
                        string PowerSettingsString = DeviceStatus.DeviceLanguageDictionary["PowerSettings_String"] as string;
                        string SwitchReminderString = DeviceStatus.DeviceLanguageDictionary["SwitchReminder_String"] as string;
                        string ContinueString = DeviceStatus.DeviceLanguageDictionary["Confirm_String"] as string;
                        // MainStream and ProArt devices show a different reminder text in the same
                        // dialog.
                        if (DeviceStatus.Series == ProductLine.MainStream || DeviceStatus.Series == ProductLine.ProArt)
                        {
                            SwitchReminderString = DeviceStatus.DeviceLanguageDictionary["MainStreamSwitchReminder_String"] as string;
                        }
                        OkCancelWindow powerSettingWindow = new OkCancelWindow(this.Height, this.Width, OkCancelWindow.WindowId.PowerSettingWindow, PowerSettingsString, SwitchReminderString);
                        powerSettingWindow.ButtonOk.Content = ContinueString;
                        powerSettingWindow.ShowDialog();
                        // Ok switches to normal power mode; any other result keeps power saving
                        // and only logs it.
                        if (powerSettingWindow.Result == OkCancelWindow.ResultState.Ok)
                        {
                            SetNormalMode();
                        }
                        else
                        {
                            SetPowerSavingMode();
                        }
                    }
                }
                pageTab.SetSupportStatus(true);
                return;
            }));                        

            // Mode loading runs on the calling thread after the UI updates, and only for devices
            // that are not light bars.
            if(DeviceStatus.Series != ProductLine.LightBar)
            {
                IsLoadAndSet = false;
                pageGameVisual.InitialMode();
                pageGameVisual.LoadStatus();
                IsLoadAndSet = true;
                pageGamePlus.InitialMode();
            }
        }

        private void NonSupportState()
        {
            // Light-bar, GamePlus and application pages are not told about the non-support state.
            this.Dispatcher.Invoke((Action)(() =>
            {
                pageTab.SetSupportStatus(false);
                pageGameVisual.SetSupportStatus(false);
                pageSystemSettings.SetSupportStatus(false);
            }));
        }

        private void SetPowerSavingMode()
        {
            Log.Information($"[DisplayWidgetCenter::BtnConfirm_Click] Stay PowerSaving !!");
        }

        private void SetNormalMode()
        {
            try
            {
                // Exceptions from the power change are caught and logged, so the dialog flow in
                // SupportState continues.
                pageSystemSettings.SetNormalPowerMode(true);
                Log.Information($"[DisplayWidgetCenter::BtnCancel_Click] Set STD Mode !!");
            }
            catch
            {
                Log.Error($"[DisplayWidgetCenter::BtnCancel_Click] Set STD Mode Crash !!");
            }
        }

        /// <summary>
        /// Pages are themed in order, then the main window. An exception stops the remaining pages
        /// and is only logged.
        /// </summary>
        public void SetAllThemeStyle()
        {
            try
            {
                Log.Debug($"[DisplayWidgetCenter::SetThemeStyle] Set to: {DeviceStatus.DeviceTheme.ToString()}");

                pageTab.SetThemeStyle();
                pageGameVisual.SetThemeStyle();
                pageLightBarEffect.SetThemeStyle();
                pageGamePlus.SetThemeStyle();
                pageOLEDSettings.SetThemeStyle();
                pageEyeCare.SetThemeStyle();
                pageMultiScreen.SetThemeStyle();
                pageHotKeyPage.SetThemeStyle();
                pageAppSync.SetThemeStyle();

                pageSystemSettings.SetThemeStyle();
                pageApplicationSettings.SetThemeStyle();
                if (windowDeviceInfo != null)
                {
                    windowDeviceInfo.SetThemeStyle();
                }
                SetMainWindowThemeStyle();
            }
            catch
            {
                Log.Error($"[DisplayWidgetCenter::SetThemeStyle] Set Fail !");
            }            
        }

        void SetLanguageDictionary()
        {            
            languageManager.GetResourceDictionaryByDisplay();            
            // Each call adds the current dictionary to the window resources. WPF resolves keys
            // from the last merged dictionary first, so the newest language wins.
            this.Resources.MergedDictionaries.Add((ResourceDictionary)DeviceStatus.DeviceLanguageDictionary);           
        }

        private void SetMainWindowThemeStyle()
        {
            // Both lines are hidden first, so only the ProArt branch shows them.
            ResourceDictionary temp = new ResourceDictionary();
            VLine.Visibility = Visibility.Hidden;
            HLine.Visibility = Visibility.Hidden;
            // Each theme sets the title and background colors and chooses a theme XAML. For any
            // other theme value, temp keeps no Source.
            if(DeviceStatus.DeviceTheme == ThemeStyle.ROG)
            {
                TitleName.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                TitleGrid.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                
                ImageBrush ROGImage = new ImageBrush();
                BitmapFrame BgImage = BitmapFrame.Create(Application.GetResourceStream(new Uri("UIContent/ROG/DWC_BG@3x.png", UriKind.Relative)).Stream);
                ROGImage.ImageSource = BgImage; 
                BackGroundGrid.Background = ROGImage;
                
                temp.Source = new Uri("..\\Themes\\Theme_ROG.xaml", UriKind.Relative);               
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
            {
                BackGroundGrid.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#f1f3f7"));
                TitleName.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                TitleGrid.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                temp.Source = new Uri("..\\Themes\\Theme_STD.xaml", UriKind.Relative);
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
            {
                VLine.Visibility = Visibility.Visible;
                HLine.Visibility = Visibility.Visible;

                TitleName.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                TitleGrid.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#7D17191e"));
                BackGroundGrid.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                
                temp.Source = new Uri("..\\Themes\\Theme_ProArt.xaml", UriKind.Relative);
            }
            // Replaces slot 0 of the application resources, so the application must already hold
            // at least one merged dictionary. A theme value outside the three branches puts an
            // empty dictionary there.
            Application.Current.Resources.MergedDictionaries[0] = temp;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // The window handle exists only once the source is initialized, so the hook and device
            // notifications are registered here rather than in the constructor.
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            if (source == null)
            {
                return;
            }
            source.AddHook(WndProc);
            DeviceNotification.RegisterMonitorDeviceNotification(source.Handle);
            DeviceNotification.RegisterUsbDeviceNotification(source.Handle);
        }
        
        private IntPtr WndProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Returns IntPtr.Zero and never sets handled, so every message, device change
            // included, goes on to normal processing.
            if (msg == DeviceNotification.WmDeviceChange)
            {
                var type = (int)wParam;
                if (type == DeviceNotification.DbtDeviceArrival || type == DeviceNotification.DbtDeviceRemoveComplete)
                {
                    //Keep the GameVisual page UI when in GamePlus Mode
                    if (DeviceNotification.IsMonitor(lParam))
                    {                        
                        // While PBP is set, a monitor removal is ignored; an arrival always
                        // triggers re-enumeration. The display handler process is stopped before
                        // the list is rebuilt.
                        if(DisplayVariables.IsSetPBP == false || (int)wParam == DeviceNotification.DbtDeviceArrival)
                        {
                            isReEnum = true;
                            displayManager.DestoryDisplayHandlerProcess();
                            ReEnumDeviceList();
                        }                        
                    }
                    else if (DeviceNotification.IsUsb(lParam))
                    {
                        // Any USB arrival or removal re-enumerates, which also rescans light bars.
                        isReEnum = true;
                        ReEnumDeviceList();
                    }
                }
            }
            return IntPtr.Zero;
        }

        private void Resize_Init(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Rectangle shape = sender as Rectangle;
            if (shape != null)
            {
                // Capturing the mouse keeps move and release events coming to the grip while the
                // pointer leaves it.
                ResizeInProcess = true;
                shape.CaptureMouse();
            }
        }

        private void Resize_End(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Rectangle shape = sender as Rectangle;
            if (shape != null)
            {
                ResizeInProcess = false;
                shape.ReleaseMouseCapture();
            
            }
        }

        /// <summary>
        /// Mouse positions are relative to the window held in the grip's Tag. The 5-pixel shifts
        /// offset the pointer within the grip.
        /// </summary>
        private void Resizeing_Form(object sender, System.Windows.Input.MouseEventArgs e)
        {     
            if (ResizeInProcess == true)
            {
                Rectangle shape = sender as Rectangle;
                Window window = shape.Tag as Window;
                if (shape != null)
                {
                    double x = e.GetPosition(window).X;
                    double y = e.GetPosition(window).Y;
                    shape.CaptureMouse();

                    if (shape.Name.ToLower().Contains("topleftsizegrip"))
                    {
                        // Example: width 800, pointer at x 15. x becomes 10, Left moves right by
                        // 10 and the width becomes 790. The top edge follows the same pattern with
                        // y and Height.
                        x = x - 5;
                        window.Left = window.Left + x;
                        x = window.Width - x;

                        y = y - 5;
                        window.Top = window.Top + y;
                        y = window.Height - y;

                        // The new size is applied only when both values stay positive. The Left
                        // and Top shifts above are applied either way.
                        if (x > 0 && y > 0)
                        {
                            window.Width = x;
                            window.Height = y;
                        }
                    }

                    // For the top-right grip, the top edge moves as above and the new width is the
                    // pointer x plus 5.
                    if (shape.Name.ToLower().Contains("toprightsizegrip"))
                    {
                        y = y - 5;
                        window.Top = window.Top + y;
                        y = window.Height - y;

                        // Example: pointer at x 795 gives a width of 800.
                        x = x + 5;

                        if (x > 0 && y > 0)
                        {
                            window.Height = y;
                            window.Width = x;
                        }
                    }

                    // For the bottom-left grip, the left edge moves as above and the new height is
                    // the pointer y plus 5.
                    if (shape.Name.ToLower().Contains("bottomleftsizegrip"))
                    {
                        x = x - 5;
                        window.Left = window.Left + x;
                        x = window.Width - x;

                        y = y + 5;
                        if (x > 0 && y > 0)
                        {
                            window.Width = x;
                            window.Height = y;
                        }
                    }

                    // Example: pointer at 795, 595 gives a size of 800 by 600.
                    if (shape.Name.ToLower().Contains("bottomrightsizegrip"))
                    {
                        y = y + 5;
                        x = x + 5;
                        if (x > 0 && y > 0)
                        {
                            window.Width = x;
                            window.Height = y;
                        }
                    }
                }
            }
        }

        private void CreateNotifyIconMenu()
        {
            notifyIcon = new System.Windows.Forms.NotifyIcon();
            notifyIcon.BalloonTipText = " DisplayWidgetCenter is running in the background.";
            notifyIcon.Text = " BRIVERIA DisplayWidget Center ";

            // The icon is read from the application base directory, as the logs are; the helper
            // tool is still looked up in the current directory, which can differ.
            string iconPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "briveria_display_widget_center_app_icon_256.ico");
            notifyIcon.Icon = new System.Drawing.Icon(iconPath);
            notifyIcon.MouseClick += new System.Windows.Forms.MouseEventHandler(OnNotifyIconSingleClick);
            notifyIcon.Visible = true;

            ContextMenuStrip contextMenuStrip = new System.Windows.Forms.ContextMenuStrip();
            // The exit label comes from the loaded language dictionary, so that dictionary must be
            // set before this runs.
            ToolStripMenuItem exitMenuItem = new System.Windows.Forms.ToolStripMenuItem(GetLocalizedExitText());
            exitMenuItem.Click += new EventHandler(
                (sender, e) =>
                {
                    CloseMainWindowProcess();
                }
            );
            contextMenuStrip.Items.Add(exitMenuItem);
            notifyIcon.ContextMenuStrip = contextMenuStrip;
        }

        /// <summary>
        /// Builds a new menu with the exit item in the current language and replaces the old one.
        /// It needs the notify icon that the constructor creates.
        /// </summary>
        private void UpdateContextMenuString()
        {
            ContextMenuStrip contextMenuStrip = new System.Windows.Forms.ContextMenuStrip();
            ToolStripMenuItem exitMenuItem = new System.Windows.Forms.ToolStripMenuItem(GetLocalizedExitText());
            exitMenuItem.Click += new EventHandler(
                (sender, e) =>
                {
                    CloseMainWindowProcess();
                }
            );
            contextMenuStrip.Items.Add(exitMenuItem);
            notifyIcon.ContextMenuStrip = contextMenuStrip;
        }

        private string GetLocalizedExitText()
        {
            // The as cast gives null when the entry is not a string.
            return DeviceStatus.DeviceLanguageDictionary["EndProcess_String"] as string;
        }

        private void OnNotifyIconSingleClick(Object sender, System.Windows.Forms.MouseEventArgs e)
        {
            try
            {
                // Only a left click restores the window. The right-click menu is handled by the
                // context menu strip.
                if (e.Button == System.Windows.Forms.MouseButtons.Left)
                {
                    Log.Information($"[DisplayWidgetCenter::OnNotifyIconSingleClick] Click OnNotifyIcon Left ");                    
                    SetMainWindowActiveShowUp();
                }
            }
            catch
            {
                Log.Error($"[DisplayWidgetCenter::OnNotifyIconSingleClick] OnNotifyIconSingleClick Fail");
            }
        }

        private void SetMainWindowActiveShowUp()
        {
            Show();
            Activate();
            // Puts the taskbar entry back and restores the window from the minimized state set by
            // SetMainWindowMiniHide.
            this.ShowInTaskbar = true;
            WindowState = WindowState.Normal;
        }

        private void SetMainWindowMiniHide()
        {
            WindowState = WindowState.Minimized;
            this.Hide();
        }

        private void CloseMainWindowProcess()
        {
            // Steps the debug log level before the config is saved: 1 becomes 2, so InitialLog
            // turns on debug logging at the next start, and 2 becomes 0. Other values stay as they
            // are.
            if (UserVariables.UIsSetToDebugLog == 1U)
            {
                UserVariables.UIsSetToDebugLog = 2U;
            }
            else if (UserVariables.UIsSetToDebugLog == 2U)
            {
                UserVariables.UIsSetToDebugLog = 0U;
            }

            // The display handler is stopped and the config is saved before the child windows
            // close and the log is flushed. Close() comes last and raises the Closing handler.
            displayManager.DestoryDisplayHandlerProcess();
            userConfigClass.SaveUserVariablesToUserConfig();
            pageOLEDSettings.CloseTargetMode();
            pageMultiScreen.CloseMultiScreenWindow();
            pageHotKeyPage.CloseWindow();
            pageAppSync.CloseWindow();
            pageAdvanceSettings.CloseWindow();
            if (notifyIcon != null)
            {
                notifyIcon.Dispose();
            }
            if (windowDeviceInfo != null)
            {
                windowDeviceInfo.Close();
            }
            DateTime localDate = DateTime.Now;
            Log.Information($"[DisplayWidgetCenter::BtnConfirm_Click] -------------- App Close: {localDate.ToString()}---------------");
            Log.CloseAndFlush();
            this.Close();
        }

        private void SetWindowPositionToPrimaryCenter()
        {
            Screen primary_screen = System.Windows.Forms.Screen.PrimaryScreen;
            // Places the window at a quarter of the free space. Example: a working area 1920 wide
            // and a window 1000 wide give Left = 230.
            Left = (primary_screen.WorkingArea.Left + ((primary_screen.WorkingArea.Width - Width) / 4));
            Top = (primary_screen.WorkingArea.Top + ((primary_screen.WorkingArea.Height - Height) / 4));
        }

        private void ShowNotifyTips(int time)
        {
            // The argument is the balloon timeout in milliseconds.
            notifyIcon.ShowBalloonTip(time);
        }

        private void bdrWindowTitle_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // With the tray icon enabled, closing only minimizes and hides the window; the process
            // ends only through the tray Exit item.
            if (IsAddNotifyIcon == true)
            {
                SetMainWindowMiniHide();
                ShowNotifyTips(50);
            }
            else
            {
                CloseMainWindowProcess();
            }
        }

        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                var exeFullPath = Path.Combine(Directory.GetCurrentDirectory(), "BriveriaDisplayVcpTool.exe");
                if (File.Exists(exeFullPath))
                {
                    Log.Information($"Strat process: {exeFullPath}");
                    // The tool starts hidden and without a window, and the close goes on without
                    // waiting for it.
                    ProcessStartInfo info = new ProcessStartInfo();
                    info.FileName = exeFullPath;
                    info.WindowStyle = ProcessWindowStyle.Hidden;
                    info.CreateNoWindow = true;
                    new Process { StartInfo = info }.Start();
                    Log.Information("Finished");
                }
            }
            catch
            {
                // We don't really care if the exit process starting or exiting.
                // Handles it silently
            }
        }
    }
}
