/*
 * Declares the state shared across the MainWindow partial class. This includes lazily built page
 * instances, service objects created at startup, static flags read throughout the app, and the
 * identifiers that CallFromPage dispatches on. It also holds the static PresentMonitor store for
 * the selected physical monitor. Each page has a private property that builds the page on first
 * read, moving construction onto the window's dispatcher thread when read from elsewhere. Each
 * page also has a public ...IfInitialized property that returns the page only if it already
 * exists. The nested structs mirror the Windows device-broadcast layouts so WM_DEVICECHANGE
 * pointers can be read with Marshal.PtrToStructure.
 */
using System;
using System.Linq.Expressions;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Interop;
using HidLibrary;
using H.Pipes;
using System.Windows.Media;
using System.ServiceModel.Configuration;
using Serilog;
using System.Security.Cryptography;
using Microsoft.Win32;
using System.Windows.Media.Effects;
using Button = System.Windows.Controls.Button;
using Clipboard = System.Windows.Clipboard;
using MessageBox = System.Windows.MessageBox;
using Application = System.Windows.Application;
using Graphics = System.Drawing.Graphics;
using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;
using DataFormats = System.Windows.Forms.DataFormats;
using DataObject = System.Windows.Forms.DataObject;
using Label = System.Windows.Controls.Label;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using ToolStripMenuItem = System.Windows.Forms.ToolStripMenuItem;
using UserControl = System.Windows.Controls.UserControl;
using ProgressBar = System.Windows.Controls.ProgressBar;
using SaveFileDialog = System.Windows.Forms.SaveFileDialog;
using System.Collections.Generic;
using DisplayWidgetCenter.Models;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace DisplayWidgetCenter
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Signature for listeners told whether the pointer is over the background grid;
        /// BackGroundGrid_MouseEnter and BackGroundGrid_MouseLeave raise it with the new state.
        /// </summary>
        public delegate void MouseFlagChangedHandler(bool isMouseInMainWindow);
        
        private bool _isMouseInMainWindow;
        /// <summary>
        /// A plain delegate field rather than an event: assigning with = replaces every earlier
        /// listener, so subscribers must use +=. Null means nobody listens, and each raise checks
        /// for it.
        /// </summary>
        public MouseFlagChangedHandler MouseFlagChanged;
        /// <summary>
        /// Set by GetSetOEMMode from the presence of IsOEMMode.txt beside the executable. When
        /// true, cloud events are switched off and EnumDevice skips the firmware version check and
        /// reminder icon.
        /// </summary>
        public static bool IsOEMDebugMode;
        /// <summary>
        /// Constant false here. InitialDisplaySettings would treat true as forcing the supported
        /// path for every device.
        /// </summary>
        public static readonly bool IsDebugMode = false;
        /// <summary>
        /// Assigned by UserLoginProcess from a geolocation check. It selects the CN or global
        /// account helpers for login, logout and ticket refresh, and the _CN variants of
        /// registration event names.
        /// </summary>
        public static  bool IsLocatedChina;

        #region Global Instance
        /// <summary>
        /// These service objects are created in InitialMethod, which the constructor runs before
        /// anything uses them. pageLightBarEffect is created separately in InitialPages, and
        /// colorCalibrationExecutor is created on first need.
        /// </summary>
        private HDRInfo getHDRInfo;
        private AIEngineUpdater aIEngineUpdater;
        private System.Windows.Forms.NotifyIcon notifyIcon;
        private DisplayManager displayManager;
        private FWUpdateManager fWUpdateManager;
        private LanguageManager languageManager;
        private AppEvent appEvent;
        private UserConfigClass userConfigClass;
        private ColorCalibrationExecutor colorCalibrationExecutor;
        private LightBarLightingPage pageLightBarEffect;
        
        /// <summary>
        /// A new instance is created each time the DeviceInfo action opens it while
        /// DeviceStatus.isDeviceInfoWindowShow is false. CloseMainWindowProcess closes it on exit.
        /// </summary>
        private DeviceInfoWindow windowDeviceInfo;
        #endregion

        #region Page

        // 從來沒有被初始化時初始化 TabPage，並初始化 Frame。
        private TabPage _pageTab;
        /// <summary>
        /// Returns the page only if something already built it. Reading this never constructs
        /// anything, unlike pageTab, so callers can skip work for pages the user never opened.
        /// </summary>
        public TabPage TabPageIfInitialized => _pageTab;
        private TabPage pageTab
        {
            // CheckAccess tells whether the caller is on the dispatcher's thread, and a null
            // Dispatcher counts as being on it. WPF objects belong to the thread that creates
            // them, so off-thread reads build the page synchronously through Dispatcher.Invoke.
            // The result is cached in the backing field, and later reads return that same
            // instance.
            get => _pageTab ?? (_pageTab = (this.Dispatcher?.CheckAccess() ?? true)
                // 線程安全的 Property get
                    ? new TabPage(this)
                    : this.Dispatcher.Invoke(() => new TabPage(this))); // on UI thread, initialize directly, else use Dispatcher
            
            // Assigning null makes the next read of pageTab build a fresh page.
            set => _pageTab = value;
        }

        private GameVisualPage _pageGameVisual;
        public GameVisualPage GameVisualPageIfInitialized => _pageGameVisual;
        private GameVisualPage pageGameVisual
        {
            // Same lazy pattern as pageTab. InitialPages reads it during construction, so
            // GameVisualPageIfInitialized is non-null once the constructor has finished.
            get => _pageGameVisual ?? (_pageGameVisual = (this.Dispatcher?.CheckAccess() ?? true) ? new GameVisualPage(this) : this.Dispatcher.Invoke(() => new GameVisualPage(this))); // on UI thread, initialize directly, else use Dispatcher
            set => _pageGameVisual = value;
        }

        private GamePlusPage _pageGamePlus;
        public GamePlusPage GamePlusPageIfInitialized => _pageGamePlus;
        private GamePlusPage pageGamePlus
        {
            get => _pageGamePlus ?? (_pageGamePlus = (this.Dispatcher?.CheckAccess() ?? true) ? new GamePlusPage(this) : this.Dispatcher.Invoke(() => new GamePlusPage(this))); // on UI thread, initialize directly, else use Dispatcher
            set => _pageGamePlus = value;
        }

        private OLEDSettingsPage _pageOLEDSettings;
        public OLEDSettingsPage OLEDSettingsPageIfInitialized => _pageOLEDSettings;

        private OLEDSettingsPage pageOLEDSettings
        {
            // Built on first use. ReEnumDeviceList and CloseMainWindowProcess both read it, so a
            // re-enumeration or an exit creates the page even if the user never opened it.
            get => _pageOLEDSettings ?? (_pageOLEDSettings = (this.Dispatcher?.CheckAccess() ?? true) ? new OLEDSettingsPage(this) : this.Dispatcher.Invoke(() => new OLEDSettingsPage(this))); // on UI thread, initialize directly, else use Dispatcher
            set => _pageOLEDSettings = value;
        }

        private EyeCarePage _pageEyeCare;
        public EyeCarePage EyeCarePageIfInitialized => _pageEyeCare;
        private EyeCarePage pageEyeCare
        {
            get => _pageEyeCare ?? (_pageEyeCare = (this.Dispatcher?.CheckAccess() ?? true) ? new EyeCarePage(this) : this.Dispatcher.Invoke(() => new EyeCarePage(this))); // on UI thread, initialize directly, else use Dispatcher
            set => _pageEyeCare = value;
        }

        private SystemSettingsPage _pageSystemSettings;
        public SystemSettingsPage SystemSettingsPageIfInitialized => _pageSystemSettings;
        private SystemSettingsPage pageSystemSettings
        {
            get => _pageSystemSettings ?? (_pageSystemSettings = (this.Dispatcher?.CheckAccess() ?? true) ? new SystemSettingsPage(this) : this.Dispatcher.Invoke(() => new SystemSettingsPage(this))); // on UI thread, initialize directly, else use Dispatcher
            set => _pageSystemSettings = value;
        }

        private MultiScreen _pageMultiScreen;
        public MultiScreen MultiScreenIfInitialized => _pageMultiScreen;
        private MultiScreen pageMultiScreen
        {
            get => _pageMultiScreen ?? (_pageMultiScreen = (this.Dispatcher?.CheckAccess() ?? true) ? new MultiScreen(this) : this.Dispatcher.Invoke(() => new MultiScreen(this))); // on UI thread, initialize directly, else use Dispatcher
            set => _pageMultiScreen = value;
        }

        // 公開 HotKeyPage 初始化屬性。
        private HotKeyPage _pageHotKeyPage;
        public HotKeyPage HotKeyPageIfInitialized => _pageHotKeyPage;

        private HotKeyPage pageHotKeyPage
        {
            get => _pageHotKeyPage ?? (_pageHotKeyPage = (this.Dispatcher?.CheckAccess() ?? true) ? new HotKeyPage(this) : this.Dispatcher.Invoke(() => new HotKeyPage(this))); // on UI thread, initialize directly, else use Dispatcher
            set => _pageHotKeyPage = value;
        }

        // 公開 AdvanceSettingsPage 初始化屬性。
        private AdvanceSettingsPage _pageAdvanceSettings;
        public AdvanceSettingsPage AdvanceSettingsPageIfInitialized => _pageAdvanceSettings;

        private AdvanceSettingsPage pageAdvanceSettings
        {
            get => _pageAdvanceSettings ?? (_pageAdvanceSettings = (this.Dispatcher?.CheckAccess() ?? true) ? new AdvanceSettingsPage(this) : this.Dispatcher.Invoke(() => new AdvanceSettingsPage(this))); // on UI thread, initialize directly, else use Dispatcher
            set => _pageAdvanceSettings = value;
        }

        private AppSyncPage _pageAppSync;
        public AppSyncPage AppSyncPageIfInitialized => _pageAppSync;

        private AppSyncPage pageAppSync
        {
            get => _pageAppSync ?? (_pageAppSync = (this.Dispatcher?.CheckAccess() ?? true) ? new AppSyncPage(this) : this.Dispatcher.Invoke(() => new AppSyncPage(this))); // on UI thread, initialize directly, else use Dispatcher
            set => _pageAppSync = value;
        }

        // 公開 ColorCalibrationPage 初始化屬性。
        private ColorCalibrationPage _pageColorCalibration;
        public ColorCalibrationPage ColorCalibrationPageIfInitialized => _pageColorCalibration;

        private ColorCalibrationPage pageColorCalibration
        {
            get => _pageColorCalibration ?? (_pageColorCalibration = (this.Dispatcher?.CheckAccess() ?? true) ? new ColorCalibrationPage(this) : this.Dispatcher.Invoke(() => new ColorCalibrationPage(this))); // on UI thread, initialize directly, else use Dispatcher
            set => _pageColorCalibration = value;
        }

        private OSDControlPage _pageOSDControl;
        public OSDControlPage OSDControlPageIfInitialized => _pageOSDControl;

        private OSDControlPage pageOSDControl
        {
            // First read during EnumDevice's HID setup, which runs inside Dispatcher.Invoke, so
            // the page is built on the UI thread there.
            get => _pageOSDControl ?? (_pageOSDControl = (this.Dispatcher?.CheckAccess() ?? true) ? new OSDControlPage(this) : this.Dispatcher.Invoke(() => new OSDControlPage(this))); // on UI thread, initialize directly, else use Dispatcher
            set => _pageOSDControl = value;
        }

        // 公開 ApplicationSettings 初始化屬性。
        private ApplicationSettings _pageApplicationSettings;
        public ApplicationSettings ApplicationSettingsIfInitialized => _pageApplicationSettings;

        private ApplicationSettings pageApplicationSettings
        {
            get => _pageApplicationSettings ?? (_pageApplicationSettings = (this.Dispatcher?.CheckAccess() ?? true) ? new ApplicationSettings(this) : this.Dispatcher.Invoke(() => new ApplicationSettings(this))); // on UI thread, initialize directly, else use Dispatcher
            set => _pageApplicationSettings = value;
        }

        private AiAdvisorPage _pageAiAdvisor;

        public AiAdvisorPage AiAdvisorPageIfInitialized => _pageAiAdvisor;

        private AiAdvisorPage pageAiAdvisor
        {
            get => _pageAiAdvisor ?? (_pageAiAdvisor =
                (this.Dispatcher?.CheckAccess() ?? true) ? new AiAdvisorPage(this) : this.Dispatcher.Invoke(() => new AiAdvisorPage(this))); // on UI thread, initialize directly, else use Dispatcher
            set => _pageAiAdvisor = value;
        }

        private DisplayBatterySettingsPage _pageDisplayBatterySettings;

        public DisplayBatterySettingsPage DisplayBatterySettingsPageIfInitialized =>
            _pageDisplayBatterySettings;

        private DisplayBatterySettingsPage pageDisplayBatterySettings
        {
            // Built when the DisplayBattery tab is first opened or at shutdown, whichever comes
            // first.
            get => _pageDisplayBatterySettings ??
                   (_pageDisplayBatterySettings =
                        (this.Dispatcher?.CheckAccess() ?? true)
                            ? new DisplayBatterySettingsPage(this)
                            : this.Dispatcher.Invoke(() => new DisplayBatterySettingsPage(this))); // on UI thread, initialize directly, else use Dispatcher;
            set => _pageDisplayBatterySettings = value;
        }

        #endregion

        #region 裝置, parameter

        private bool isReEnum = false;

        public bool IsMaskEnable = false;
        public readonly bool IsAddNotifyIcon = true;
        private BriveriaUser _loginUser = new BriveriaUser();
        private OkCancelWindow registerWindow;

        public static bool IsUserLogin;
        public static bool ThemeByModel;
        public static bool ThemeByModeBackup;
        public static ThemeStyle ThemeBackup;
        public static bool IspageAppSyncInitial;

        public AIBubbleWindow AIBubbleWindowInstance { get; private set; }

        /// <summary>
        /// Names both senders and targets for CallFromPage. The same value can mean a page, such as
        /// GameVisual, or an action, such as SetAutoTheme or LoadLanguage, depending on which
        /// argument it is passed as.
        /// </summary>
        public enum ControlBehavior
        {
            None,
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
            InitialDeviceSettings,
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
            ColorCalibration,
            OSDControl,
            LoadLanguage,
            AiAdvisor,
            DisplayBattery,
            VirtualScreenSettings,
            SpatialScreenSettings,
            DistanceSettings,
            DisplaySettings,
            GestureSettings,
            GlassesSystemSettings,
            AboutGlasses,

        }

        /// <summary>
        /// A DispatcherTimer, so its Tick runs on the UI thread. CheckDailyUsage_Procedure starts
        /// it with a 24-hour interval, and CloseMainWindowProcess stops it.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer checkDailyUsageTimer = new System.Windows.Threading.DispatcherTimer();

        /// <summary>
        /// Held false while MainWindow navigates to or initialises a page, then set back to true.
        /// An exception thrown in between leaves it false.
        /// </summary>
        public bool IsLoadAndSet = true;
        public uint SelectDevice;
        /// <summary>
        /// Set true by the constructor and by ReEnumDeviceList. It is cleared when
        /// InitialDisplaySettings ends or when a re-enumeration completes successfully.
        /// </summary>
        public bool IsFirstInit = false;

        /// <summary>
        /// Monitor snapshot that OnDisplaySettingsChanged compares against; it is replaced each
        /// time a change is detected.
        /// </summary>
        private List<MonitorInfo> _previousMonitorInfoList = new List<MonitorInfo>(); 
        /// <summary>
        /// Static, process-wide record of the selected monitor. UpdateDisplayHandler picks ptr from
        /// DeviceList by friendly name, and pages receive ptr through PagePreNavigate.
        /// </summary>
        public static class PresentMonitor
        {
            public static DisplayWidgetCenter.DDCStructures.PHYSICAL_MONITOR[] monitors;
            public static List<DeviceInfoToDDC> DeviceList = new List<DeviceInfoToDDC>();
            public static List<DeviceRotateInfo> RotateList = new List<DeviceRotateInfo>();
            public static IntPtr ptr;

            public static int Delay_Time = 50;
            public static int indexInAllDisplay;
            public static int indexInSupportDisplay;
            public static string devicename;
            public static string serialnumber;
            /// <summary>
            /// Passed to TargetModeInitial for OLED devices; both default to 0.
            /// </summary>
            public static int Left = 0;
            public static int Top = 0;
        }

        /// <summary>
        /// Initial replaces the device combo box contents. Add appends entries numbered after the
        /// existing ones, or replaces the "No Support Device" placeholder.
        /// </summary>
        private enum ListBehavior
        {
            Initial = 0,
            Add = 1,
        }
    
        // Windows 確保此結構體布局順序與 DEV_BROADCAST_HDR 一致
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct DEV_BROADCAST_DEVICEINTERFACE
        {
            public uint dbcc_size; // 此結構體的大小
            public uint dbcc_devicetype; // 應為 DBT_DEVTYP_DEVICEINTERFACE
            public uint dbcc_reserved; // 保留字，應設為 0
            /// <summary>
            /// The 16 class-GUID bytes are marshalled inline. dbcc_name is read as a fixed inline
            /// buffer of 255 characters including the terminator, with the character width chosen
            /// by CharSet.Auto.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16, ArraySubType = UnmanagedType.U1)]
            public byte[] dbcc_classguid; // 裝置類型 GUID
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 255)]
            public string dbcc_name; // 裝置路徑或名稱
        }

        // Windows 訊息結構體
        public struct DEV_BROADCAST_HDR
        {
            /// <summary>
            /// Every broadcast begins with these three fields. IsBriveriaUSBDevice reads only this
            /// header first, and it reinterprets the pointer as the larger interface struct only
            /// when dbch_devicetype is DBT_DEVTYP_DEVICEINTERFACE.
            /// </summary>
            public uint dbch_size;
            public uint dbch_devicetype;
            public uint dbch_reserved;
        }

        /// <summary>
        /// One entry of PresentMonitor.DeviceList. UpdateDisplayHandler matches DeviceFriendName as
        /// a substring of the selected combo item and then takes PhyMonitorIntptr.
        /// </summary>
        public struct DeviceInfoToDDC
        {
            public string DeviceFriendName;
            public string SerialNumber;
            public IntPtr PhyMonitorIntptr;
        }

        /// <summary>
        /// Carries a handle for the IntPtrUpdated event raised through OnIntPtrUpdated.
        /// </summary>
        public class IntPtrEventArgs : EventArgs
        {
            public IntPtr Value { get; }

            public IntPtrEventArgs(IntPtr value)
            {
                Value = value;
            }
        }
        #endregion
    }
}
