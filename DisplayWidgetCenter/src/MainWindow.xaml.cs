/*
 * Holds the state that MainWindow's methods share: static mode flags, the manager objects that
 * InitialMethod fills in, and the pages. Most pages are built lazily on first access, and on the
 * UI thread through the dispatcher when first touched from another thread. Lock objects with their
 * cancellation sources serialise enumeration, re-enumeration, the post-resume HID gate and the HID
 * debounce. PresentMonitor keeps the selected monitor's handle and device list in static fields
 * that pages read. HandleDeviceChangeAsync is the common entry from WndProc and the virtual-screen
 * handler into ReEnumDeviceList, and it refreshes the shared feature settings after a successful
 * run.
 */
using DisplayWidgetCenter.GameAssistSettings;
using BriveriaDisplayMonitorInfoCLR;
using Serilog;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Media;
using System.Windows.Threading;
using Brushes = System.Windows.Media.Brushes;
using Clipboard = System.Windows.Clipboard;
using Color = System.Windows.Media.Color;
using ColorConverter = System.Windows.Media.ColorConverter;
using MessageBox = System.Windows.MessageBox;
using Point = System.Windows.Point;
using ToolTip = System.Windows.Controls.ToolTip;
namespace DisplayWidgetCenter;

public partial class MainWindow : Window
    {
        // 檢查是 OEM 機台 ?
        public static bool IsOEMDebugMode = false;
        // 檢查是 debug 模式
        public static readonly bool IsDebugMode;
        // 檢查是中國大陸的網路位址
        public static bool IsLocatedChina = false;

        /// <summary>
        /// Tracks whether the pointer is over the background grid; each change is passed to
        /// MouseFlagChanged.
        /// </summary>
        private bool _isMouseInMainWindow;
        /// <summary>
        /// A public delegate field rather than an event, so any holder can replace or invoke it;
        /// the window invokes it on mouse enter and leave.
        /// </summary>
        public MouseFlagChangedHandler MouseFlagChanged;

        // 建立 HDRInfo 物件 
        private HDRInfo getHDRInfo;
        /// <summary>
        /// Set from AIBubbleWindow.GetInstance in the constructor; SetAllPageLanguageAndStringUI
        /// refreshes it when it is not null.
        /// </summary>
        public AIBubbleWindow AIBubbleWindowInstance { get; private set; }

        private AIEngineUpdater aIEngineUpdater;

        // 建立 NotifyIcon 物件
        private NotifyIcon notifyIcon;

        // 建立 DisplayManager 物件
        private DisplayManager displayManager;

        // 建立 FWUpdateManager 物件
        private FWUpdateManager fWUpdateManager;

        // 建立 LanguageManager 物件
        private LanguageManager languageManager;

        // 建立 UserConfig 物件
        private UserConfigClass userConfigClass;

        // 建立 ColorCalibrationExecutor 物件
        private ColorCalibrationExecutor colorCalibrationExecutor;

        // 建立 GameAssistSettings IMU 啟動協調器 (lifetime = MainWindow lifetime)
        private GameAssistImuStartupCoordinator gameAssistImuStartupCoordinator;

        /// <summary>
        /// Created eagerly in InitialPages rather than through a lazy property, so it exists before
        /// EnumDevice enumerates light bars.
        /// </summary>
        private LightBarLightingPage pageLightBarEffect;

        private DeviceInfoWindow windowDeviceInfo;

        /// <summary>
        /// Decides whether the tray icon exists and whether the close button hides the window
        /// instead of exiting.
        /// </summary>
        public readonly bool IsAddNotifyIcon = true;
        /// <summary>
        /// An empty LoginUser means logged out; UserLoginProcess fills the object and
        /// UserLogoutProcess clears it.
        /// </summary>
        private BriveriaUser _loginUser = new BriveriaUser();
        /// <summary>
        /// Cleared while a page is being prepared and navigated, and set again afterwards.
        /// </summary>
        public bool IsLoadAndSet = true;
        /// <summary>
        /// Started by CheckDailyUsage_Procedure and stopped in CloseMainWindowProcessAsync.
        /// </summary>
        private DispatcherTimer checkDailyUsageTimer = new DispatcherTimer();
        /// <summary>
        /// Backing fields for the lazily created pages; each stays null until its page property is
        /// first read.
        /// </summary>
        private TabPage _pageTab;
        private GameVisualPage _pageGameVisual;
        private GamePlusPage _pageGamePlus;
        private OLEDSettingsPage _pageOLEDSettings;
        private EyeCarePage _pageEyeCare;
        private SystemSettingsPage _pageSystemSettings;    
        private MultiScreen _pageMultiScreen;
        private HotKeyPage _pageHotKeyPage;
        private AdvanceSettingsPage _pageAdvanceSettings;
        private AppSyncPage _pageAppSync;
        private ColorCalibrationPage _pageColorCalibration;
        private OSDControlPage _pageOSDControl;
        private AiAdvisorPage _pageAiAdvisor;
        private DisplayBatterySettingsPage _pageDisplayBatterySettings;

        /// <summary>
        /// Each IfInitialized accessor returns the backing field without creating the page, so
        /// callers can skip pages that were never opened.
        /// </summary>
        public TabPage TabPageIfInitialized => _pageTab;
        /// <summary>
        /// Every page property follows this pattern. The first read creates the page directly when
        /// on the UI thread or when there is no dispatcher, and through Dispatcher.Invoke from any
        /// other thread, so the page is built on the UI thread. Later reads return the same
        /// instance.
        /// </summary>
        private TabPage pageTab
        {
            get
            {
                return _pageTab ??= Dispatcher?.CheckAccess() ?? true
                    ? new TabPage(this)
                    : Dispatcher.Invoke(() => new TabPage(this));
            }
            set
            {
                _pageTab = value;
            }
        }

        public GameVisualPage GameVisualPageIfInitialized => _pageGameVisual;
        private GameVisualPage pageGameVisual
        {
            get
            {
                return _pageGameVisual ??= Dispatcher?.CheckAccess() ?? true
                    ? new GameVisualPage(this)
                    : Dispatcher.Invoke(() => new GameVisualPage(this));
            }
            set
            {
                _pageGameVisual = value;
            }
        }

        public GamePlusPage GamePlusPageIfInitialized => _pageGamePlus;
        private GamePlusPage pageGamePlus
        {
            get
            {
                return _pageGamePlus ??= Dispatcher?.CheckAccess() ?? true
                    ? new GamePlusPage(this)
                    : Dispatcher.Invoke(() => new GamePlusPage(this));
            }
            set
            {
                _pageGamePlus = value;
            }
        }

        public OLEDSettingsPage OLEDSettingsPageIfInitialized => _pageOLEDSettings;
        private OLEDSettingsPage pageOLEDSettings
        {
            get
            {
                return _pageOLEDSettings ??= Dispatcher?.CheckAccess() ?? true
                    ? new OLEDSettingsPage(this)
                    : Dispatcher.Invoke(() => new OLEDSettingsPage(this));
            }
            set
            {
                _pageOLEDSettings = value;
            }
        }

        public EyeCarePage EyeCarePageIfInitialized => _pageEyeCare;
        private EyeCarePage pageEyeCare
        {
            get
            {
                return _pageEyeCare ??= Dispatcher?.CheckAccess() ?? true
                    ? new EyeCarePage(this)
                    : Dispatcher.Invoke(() => new EyeCarePage(this));
            }
            set
            {
                _pageEyeCare = value;
            }
        }

        public SystemSettingsPage SystemSettingsPageIfInitialized => _pageSystemSettings;
        private SystemSettingsPage pageSystemSettings
        {
            get
            {
                return _pageSystemSettings ??= Dispatcher?.CheckAccess() ?? true
                    ? new SystemSettingsPage(this)
                    : Dispatcher.Invoke(() => new SystemSettingsPage(this));
            }
            set
            {
                _pageSystemSettings = value;
            }
        }

        public MultiScreen MultiScreenIfInitialized => _pageMultiScreen;
        private MultiScreen pageMultiScreen
        {
            get
            {
                return _pageMultiScreen ??= Dispatcher?.CheckAccess() ?? true
                    ? new MultiScreen(this)
                    : Dispatcher.Invoke(() => new MultiScreen(this));
            }
            set
            {
                _pageMultiScreen = value;
            }
        }

        public HotKeyPage HotKeyPageIfInitialized => _pageHotKeyPage;
        private HotKeyPage pageHotKeyPage
        {
            get
            {
                return _pageHotKeyPage ??= Dispatcher?.CheckAccess() ?? true
                    ? new HotKeyPage(this)
                    : Dispatcher.Invoke(() => new HotKeyPage(this));
            }
            set
            {
                _pageHotKeyPage = value;
            }
        }

        public AdvanceSettingsPage AdvanceSettingsPageIfInitialized => _pageAdvanceSettings;
        private AdvanceSettingsPage pageAdvanceSettings
        {
            get
            {
                return _pageAdvanceSettings ??= Dispatcher?.CheckAccess() ?? true
                    ? new AdvanceSettingsPage(this)
                    : Dispatcher.Invoke(() => new AdvanceSettingsPage(this));
            }
            set
            {
                _pageAdvanceSettings = value;
            }
        }

        public AppSyncPage AppSyncPageIfInitialized => _pageAppSync;
        private AppSyncPage pageAppSync
        {
            get
            {
                return _pageAppSync ??= Dispatcher?.CheckAccess() ?? true
                    ? new AppSyncPage(this)
                    : Dispatcher.Invoke(() => new AppSyncPage(this));
            }
            set
            {
                _pageAppSync = value;
            }
        }

        public ColorCalibrationPage ColorCalibrationPageIfInitialized => _pageColorCalibration;
        private ColorCalibrationPage pageColorCalibration
        {
            get
            {
                return _pageColorCalibration ??= Dispatcher?.CheckAccess() ?? true
                    ? new ColorCalibrationPage(this)
                    : Dispatcher.Invoke(() => new ColorCalibrationPage(this));
            }
            set
            {
                _pageColorCalibration = value;
            }
        }

        public OSDControlPage OSDControlPageIfInitialized => _pageOSDControl;
        private OSDControlPage pageOSDControl
        {
            get
            {
                return _pageOSDControl ??= Dispatcher?.CheckAccess() ?? true
                    ? new OSDControlPage(this)
                    : Dispatcher.Invoke(() => new OSDControlPage(this));
            }
            set
            {
                _pageOSDControl = value;
            }
        }

        public AiAdvisorPage AiAdvisorPageIfInitialized => _pageAiAdvisor;
        private AiAdvisorPage pageAiAdvisor
        {
            get
            {
                return _pageAiAdvisor ??= Dispatcher?.CheckAccess() ?? true
                    ? new AiAdvisorPage(this)
                    : Dispatcher.Invoke(() => new AiAdvisorPage(this));
            }
            set
            {
                _pageAiAdvisor = value;
            }
        }

        public DisplayBatterySettingsPage DisplayBatterySettingsPageIfInitialized => _pageDisplayBatterySettings;
        private DisplayBatterySettingsPage pageDisplayBatterySettings
        {
            get
            {
                return _pageDisplayBatterySettings ??= Dispatcher?.CheckAccess() ?? true
                    ? new DisplayBatterySettingsPage(this)
                    : Dispatcher.Invoke(() => new DisplayBatterySettingsPage(this));
            }
            set
            {
                _pageDisplayBatterySettings = value;
            }
        }

        /// <summary>
        /// 註冊視窗單例：偵測到未註冊產品時才會建立，避免每次啟動都建立 WPF 視窗。
        /// </summary>
        private OkCancelWindow registerWindow { get; set; }

        /// <summary>
        /// 防止「是否要註冊產品」對話框重複顯示。
        /// </summary>
        private volatile bool _isPromptingRegistration = false;

        /// <summary>
        /// 標記是否因裝置變更而需要執行 Re-Enumeration
        /// </summary>
        private bool isReEnum = false;

        // 控制遮罩狀態：若為true 代表無偵測到任何裝置的遮罩狀態
        public bool IsMaskEnable = false;

        /// <summary>
        /// 偵測到 PowerSaving 初始為開啟時，確認視窗顯示中旗標（不阻塞 thread pool thread）。
        /// </summary>
        private volatile bool _isPowerSavingPromptShowing = false;

        /// <summary>
        /// PowerSaving 確認視窗單例（非阻塞）。
        /// </summary>
        private OkCancelWindow _powerSavingPopup;

        /// <summary>
        /// 紀錄上次的顯示器資訊清單
        /// </summary>
        private List<MonitorInfo> _previousMonitorInfoList = new List<MonitorInfo>();

        /// <summary>
        /// Set at the end of GetDisplayStatusAndDelegateEvent; OnDisplaySettingsChanged ignores
        /// events until then.
        /// </summary>
        private bool _isDisplayInitialized;
        /// <summary>
        /// 0 until shutdown starts, then 1. It is an int so CloseMainWindowProcessAsync can set it
        /// with Interlocked.Exchange; the virtual-screen, re-enumeration and resume-gate paths read
        /// it to skip work while closing.
        /// </summary>
        private int _closeMainWindowProcessStarted;
        private PowerNotificationHelper _powerNotificationHelper;

        /// <summary>
        /// 控制 EnumDevice 是否已啟動中
        /// </summary>
        private readonly object _lock = new object();
        /// <summary>
        /// Source of the enumeration currently running; each StartEnumProcess cancels and replaces
        /// it under _lock.
        /// </summary>
        private CancellationTokenSource _cts;

        /// <summary>
        /// 控制 ReEnumDeviceList 是否已啟動中
        /// </summary>
        private readonly object _reEnumLock = new object();
        /// <summary>
        /// Source of the current ReEnumDeviceList run, cancelled and replaced by each new run under
        /// _reEnumLock.
        /// </summary>
        private CancellationTokenSource _reEnumCts;

        /// <summary>
        /// Guards the resume-gate fields below; the grace timer is used only on the UI thread.
        /// </summary>
        private readonly object _resumeHidGateLock = new object();
        private DispatcherTimer _resumeHidGateTimer;
        /// <summary>
        /// The re-enumeration the active gate is waiting for, or null when none is pending.
        /// </summary>
        private CancellationTokenSource _resumeReEnumCts;
        /// <summary>
        /// Incremented on every suspend, resume and shutdown; callbacks carrying an older value
        /// ignore themselves.
        /// </summary>
        private int _resumeHidGateGeneration;
        /// <summary>
        /// True from BeginMca02HidResumeGate until the gate opens or is closed.
        /// </summary>
        private bool _isMca02HidGateActive;
        /// <summary>
        /// Set once the grace timer has fired for the active gate.
        /// </summary>
        private bool _isResumeGraceElapsed;

        /// <summary>
        /// Quiet time after the latest HID event before that event is processed.
        /// </summary>
        private const int Mca02HidDebounceMs = 1500;
        private readonly object _mca02HidDebounceLock = new object();
        private CancellationTokenSource _mca02HidDebounceCts;
        /// <summary>
        /// 1 lets WndProc pass HID events on and 0 blocks them; it is an int so it can be read and
        /// written with Volatile.
        /// </summary>
        private int _isHidEventProcessingEnabled = 1;

        //設定Asp Ratio
        private double aspectRatio = 1.56479217603912;

        public uint SelectDevice;

        /// <summary>
        /// True during start-up and re-enumeration passes; cleared when InitialDisplaySettings or a
        /// successful ReEnumDeviceList finishes.
        /// </summary>
        public bool IsFirstInit;

        public static bool IsUserLogin = false;

        public static bool ThemeByModel = false;
        public static bool ThemeByModeBackup = false;
        public static ThemeStyle ThemeBackup;

        /// <summary>
        /// AppSync 初始化旗標
        /// </summary>
        public static bool IspageAppSyncInitial = false;

        /// <summary>
        /// Static state of the monitor selected in the tab page, shared by all pages. ptr is the
        /// physical-monitor handle passed to pages, chosen from DeviceList in UpdateDisplayHandler;
        /// Left and Top are passed to the OLED target mode.
        /// </summary>
        public static class PresentMonitor
        {
            public static DDCStructures.PHYSICAL_MONITOR[] monitors;
            public static IntPtr ptr = new IntPtr();
            public static int indexInAllDisplay = 0;
            public static int indexInSupportDisplay = 0;
            public static string devicename;
            public static string serialnumber;
            public static int Delay_Time = 50;
            public static List<DeviceInfoToDDC> DeviceList = new List<DeviceInfoToDDC>();

            //ROTATE
            public static List<DeviceRotateInfo> RotateList = new List<DeviceRotateInfo>();

            //Frame
            public static int Left = 0;
            public static int Top = 0;
        }
        /// <summary>
        /// One entry per physical monitor; UpdateDisplayHandler matches DeviceFriendName against
        /// the selected list entry to pick PhyMonitorIntptr.
        /// </summary>
        public struct DeviceInfoToDDC
        {
            public string DeviceFriendName;
            public string SerialNumber;
            public IntPtr PhyMonitorIntptr;
        }
        /// <summary>
        /// Used as both the sender and the target of CallFromPage; values with no case there, such
        /// as HelpPage, are ignored.
        /// </summary>
        public enum ControlBehavior
        {
            None = 0,
            TabControl = 1,
            GameVisual = 2,
            GamePlus = 3,
            OLEDSettings = 4,
            EyeCare = 5,
            SystemSettings = 6,
            MultiScreen = 7,
            ApplicationSettings = 8,
            HelpPage = 9,
            PowerSettingsWindow = 10,
            InitialDeviceSettings = 11,
            SetAllPagesUI = 12,
            SetAllPagesUIAndTargetMode = 13,
            SetFixedTheme = 14,
            SetAutoTheme = 15,
            SetAutoCheckStartStop = 16,
            LightBar = 17,
            DeviceInfo = 18,
            HotKey = 19,
            AdvancedSettings = 20,
            AppSync = 21,
            ColorCalibration = 22,
            OSDControl = 23,
            LoadLanguage = 24,
            AiAdvisor = 25,
            DisplayBattery = 26,
            VirtualScreenSettings = 27,
            SpatialScreenSettings = 28,
            DistanceSettings = 29,
            DisplaySettings = 30,
            GestureSettings = 31,
            GlassesSystemSettings = 32,
            AboutGlasses = 33,
            GameAssistSettings = 34,
        }

        //FeaturePage 實例管理 - 單一實例保持整個應用程式週期
        private FeaturePage _featurePageInstance;
        
        //共享設定實例 - 單一實例保持整個應用程式週期
        private readonly DeviceContentSettings _sharedDeviceSettings;

        //控制是否要重新判別 UI 與資料是否更新到 Page 上
        private static bool isUpdateDataToPage = false;

        // 統一的設備變更處理
        private async Task HandleDeviceChangeAsync(bool requireVirtualScreenStopped = false)
        {
            // Started without awaiting from WndProc and the virtual-screen handler. Only a
            // re-enumeration that returns true, meaning it was not superseded, deferred or failed,
            // sets isUpdateDataToPage and refreshes the shared feature settings.
            Serilog.Log.Information("[DisplayWidgetCenter::HandleDeviceChangeAsync] Device change detected, triggering ReEnumDeviceList");
            try
            {
                if (await ReEnumDeviceList(requireVirtualScreenStopped))
                {
                    Serilog.Log.Information("[DisplayWidgetCenter::HandleDeviceChangeAsync] Device enumeration successful, updating sharing settings");
                    isUpdateDataToPage = true;
                    // 更新設定數據
                    _sharedDeviceSettings.UpdateAllSettings();
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Error($"[DisplayWidgetCenter::HandleDeviceChangeAsync] Error: {ex}");
            }
        }

        /// <summary>
        /// Static, so the stale SDK cleanup in EnsureStaleXrealSdkRemoved runs once per process.
        /// </summary>
        private static bool _staleXrealSdkCheckDone;

        /// <summary>
        /// Set while the virtual-screen stop prompt is open, so a nested navigation passes through
        /// without opening a second prompt.
        /// </summary>
        private bool _isVirtualScreenStopPromptShowing;
    }
