/*
 * Builds a window of device cards (monitors, docks, a light bar, glasses and an optional dial),
 * lets the user register products, view color reports, save device details and start firmware
 * downloads. The constructor creates the helper objects and shows a loading indicator. The Loaded
 * handler then runs DeviceListGenerator on a worker thread: CollectDeviceData queries each device
 * and fills DeviceViewModels, and the rest runs back on the UI thread, where each card gets its
 * layout, visibility and theme before the window's DataContext is set. Card buttons find their
 * card through the sender's DataContext. A firmware update goes from a confirmation dialog to an
 * EngineUpdateWindow and a background download, and a two-second timer polls
 * DisplayFWUpdateManager.IsUpdateDone until it is true.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Brush = System.Windows.Media.Brush;
using ColorConverter = System.Windows.Media.ColorConverter;
using Rectangle = System.Windows.Shapes.Rectangle;
using Serilog;
using DelegateCommand = CommunityToolkit.Mvvm.Input.RelayCommand;

namespace DisplayWidgetCenter
{
    public partial class DeviceInfoWindow : Window
    {
        /// <summary>
        /// Kinds of download an EngineUpdateWindow can be opened for; this window only ever passes
        /// FWUpdate, from ShowEngineWindow.
        /// </summary>
        public enum DownloadType
        {
            AIEngine,
            FWUpdate,
            MCUFWUpdate,
            CalibrationUpdate,
            SmartVoiceControlUpdate,
            BothFWUpdate,
            DWCUpdate,
            Manual
        }

        /// <summary>
        /// Unknown means no product record matched the device's serial and model. Only NotRegistered
        /// can show the Register button.
        /// </summary>
        public enum RegistrationStatus
        {
            Unknown,
            NotRegistered,
            Registered
        }

        /// <summary>
        /// Data for one device card. The plain auto-properties raise no PropertyChanged, so they
        /// must be set before the card is bound, as AddDeviceData and SyncDeviceListToItemsSource
        /// do. The properties with backing fields notify, so they can be changed while the card is
        /// on screen, for example by a register click or a theme switch.
        /// </summary>
        public class DeviceViewModel : INotifyPropertyChanged
        {
            public string DisplayName { get; set; }
            public string SerialNumber { get; set; }
            public string Resolution { get; set; }
            public string RefreshRate { get; set; }
            public string GameVisual { get; set; }
            public string InputSelect { get; set; }
            public string BrightnessLevel { get; set; }
            public string HDR { get; set; }
            public string FWVersion { get; set; }
            public string NewFWVersion { get; set; }
            public string MCUVersion { get; set; }
            public string NewMCUVersion { get; set; }
            public string UpgradeUrl { get; set; }
            /// <summary>
            /// Notifies because OnRegisterButtonClick writes today's date here after the card is
            /// already shown.
            /// </summary>
            public string RegisterDate
            {
                get => _registerDate;
                set
                {
                    if (_registerDate != value)
                    {
                        _registerDate = value;
                        OnPropertyChanged(nameof(RegisterDate));
                    }
                }
            }
            public bool IsNewFW { get; set; }
            public RegistrationStatus IsRegistered { get; set; }
            /// <summary>
            /// One-based position of the card in DeviceViewModels; CalculateMargins uses its parity
            /// to place the card in one of two columns.
            /// </summary>
            public int DisplayCount { get; set; }

            /// <summary>
            /// Filled by CalculateMargins; these raise no change notification.
            /// </summary>
            public double TopMargin { get; set; }
            public double LeftMargin { get; set; }
            /// <summary>
            /// Label and value offsets chosen by SetLabelPositionByDevice; there are separate
            /// layouts for light-bar, dial and display cards.
            /// </summary>
            public Thickness GameVisualLabelMargin { get; set; }
            public Thickness GameVisualMargin { get; set; }
            public Thickness BrightnessLevelLabelMargin { get; set; }
            public Thickness BrightnessLevelMargin { get; set; }
            public Thickness FWVersionLabelMargin { get; set; }
            public Thickness FWVersionMargin { get; set; }
            /// <summary>
            /// Set by SetRegisterButtonStyle; the Register button moves left when the Update button
            /// is also visible.
            /// </summary>
            public Thickness RegisterMargin { get; set; }


            /// <summary>
            /// Card border styling written by AdjustBorderItemsProperties for the current theme;
            /// the setters notify, so a theme change restyles cards already shown.
            /// </summary>
            private Brush _mainBorderBackground;
            private Brush _mainBorderBorderBrush;
            private CornerRadius _mainBorderCornerRadius;
            public Brush MainBorderBackground
            {
                get => _mainBorderBackground;
                set
                {
                    if (_mainBorderBackground != value)
                    {
                        _mainBorderBackground = value;
                        OnPropertyChanged(nameof(MainBorderBackground));
                    }
                }
            }
            public Brush MainBorderBorderBrush
            {
                get => _mainBorderBorderBrush;
                set
                {
                    if (_mainBorderBorderBrush != value)
                    {
                        _mainBorderBorderBrush = value;
                        OnPropertyChanged(nameof(MainBorderBorderBrush));
                    }
                }
            }
            public CornerRadius MainBorderCornerRadius
            {
                get => _mainBorderCornerRadius;
                set
                {
                    if (_mainBorderCornerRadius != value)
                    {
                        _mainBorderCornerRadius = value;
                        OnPropertyChanged(nameof(MainBorderCornerRadius));
                    }
                }
            }

            /// <summary>
            /// Visible for only one of the three themes handled in AdjustBorderItemsProperties;
            /// hidden for the other two.
            /// </summary>
            private Visibility _imageVisibility;
            public Visibility ImageVisibility
            {
                get => _imageVisibility;
                set
                {
                    if (_imageVisibility != value)
                    {
                        _imageVisibility = value;
                        OnPropertyChanged(nameof(ImageVisibility));
                    }
                }
            }
            /// <summary>
            /// Color report button. SetColorReportVisibility may set this after an await, when the
            /// card is already bound, so it needs to notify.
            /// </summary>
            private Visibility _buttonVisibility;
            public Visibility ButtonVisibility
            {
                get => _buttonVisibility;
                set
                {
                    if (_buttonVisibility != value)
                    {
                        _buttonVisibility = value;
                        OnPropertyChanged(nameof(ButtonVisibility));
                    }
                }
            }
            /// <summary>
            /// Shown only when IsNewFW is true (see SetUpgradeButtonStyle).
            /// </summary>
            private Visibility _updateButtonVisibility;
            public Visibility UpdateButtonVisibility
            {
                get => _updateButtonVisibility;
                set
                {
                    if (_updateButtonVisibility != value)
                    {
                        _updateButtonVisibility = value;
                        OnPropertyChanged(nameof(UpdateButtonVisibility));
                    }
                }
            }
            /// <summary>
            /// The plain name label and the registered-name label are swapped as a pair: one is
            /// visible and the other hidden, by SetRegisterLabelStyle and by a successful register
            /// click.
            /// </summary>
            private Visibility _displayNameVisibility;
            public Visibility DisplayNameVisibility
            {
                get => _displayNameVisibility;
                set
                {
                    if (_displayNameVisibility != value)
                    {
                        _displayNameVisibility = value;
                        OnPropertyChanged(nameof(DisplayNameVisibility));
                    }
                }
            }
            private Visibility _registerDisplayNameVisibility;
            public Visibility RegisterDisplayNameVisibility
            {
                get => _registerDisplayNameVisibility;
                set
                {
                    if (_registerDisplayNameVisibility != value)
                    {
                        _registerDisplayNameVisibility = value;
                        OnPropertyChanged(nameof(RegisterDisplayNameVisibility));
                    }
                }
            }
            /// <summary>
            /// Visible only for a NotRegistered product while a user is logged in; otherwise
            /// hidden.
            /// </summary>
            private Visibility _registerButtonVisibility;
            public Visibility RegisterButtonVisibility
            {
                get => _registerButtonVisibility;
                set
                {
                    if (_registerButtonVisibility != value)
                    {
                        _registerButtonVisibility = value;
                        OnPropertyChanged(nameof(RegisterButtonVisibility));
                    }
                }
            }
            private Visibility _registerLabelVisibility;
            public Visibility RegisterLabelVisibility
            {
                get => _registerLabelVisibility;
                set
                {
                    if (_registerLabelVisibility != value)
                    {
                        _registerLabelVisibility = value;
                        OnPropertyChanged(nameof(RegisterLabelVisibility));
                    }
                }
            }


            /// <summary>
            /// SetDeviceImageStyle hides all three images first and then shows exactly one of them:
            /// the display, USB or dial image.
            /// </summary>
            private Visibility _displayImageVisibility;
            public Visibility DisplayImageVisibility
            {
                get => _displayImageVisibility;
                set
                {
                    if (_displayImageVisibility != value)
                    {
                        _displayImageVisibility = value;
                        OnPropertyChanged(nameof(DisplayImageVisibility));
                    }
                }
            }
            private Visibility _usbImageVisibility;
            public Visibility USBImageVisibility
            {
                get => _usbImageVisibility;
                set
                {
                    if (_usbImageVisibility != value)
                    {
                        _usbImageVisibility = value;
                        OnPropertyChanged(nameof(USBImageVisibility));
                    }
                }
            }
            private Visibility _dailImageVisibility;
            public Visibility DailImageVisibility
            {
                get => _dailImageVisibility;
                set
                {
                    if (_dailImageVisibility != value)
                    {
                        _dailImageVisibility = value;
                        OnPropertyChanged(nameof(DailImageVisibility));
                    }
                }
            }

            /// <summary>
            /// Relative image paths picked per theme by SetImageResourceByTheme; for a theme it
            /// doesn't handle, these stay null.
            /// </summary>
            public string DisplayImageSource { get; set; }
            public string USBImageSource { get; set; }
            public string DailImageSource { get; set; }

            private Visibility _displayLabelVisibility;
            public Visibility DisplayLabelVisibility
            {
                get => _displayLabelVisibility;
                set
                {
                    if (_displayLabelVisibility != value)
                    {
                        _displayLabelVisibility = value;
                        OnPropertyChanged(nameof(DisplayLabelVisibility));
                    }
                }
            }

            /// <summary>
            /// Hidden only for dial cards, whose brightness value is passed as an empty string.
            /// </summary>
            private Visibility _brightnessLabelVisibility;
            public Visibility BrightnessLabelVisibility
            {
                get => _brightnessLabelVisibility;
                set
                {
                    if (_brightnessLabelVisibility != value)
                    {
                        _brightnessLabelVisibility = value;
                        OnPropertyChanged(nameof(BrightnessLabelVisibility));
                    }
                }
            }

            private string _registerDate;

            public System.Windows.Input.ICommand ReportButtonClickCommand { get; private set; }
            public System.Windows.Input.ICommand CopyButtonClickCommand { get; private set; }

            public DeviceViewModel()
            {
                ReportButtonClickCommand = new DelegateCommand(OnReportButtonClick);
                CopyButtonClickCommand = new DelegateCommand(OnCopyButtonClick);
            }
            private void OnReportButtonClick()
            {
            }
            private void OnCopyButtonClick()
            {
            }

            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// The setters above pass nameof explicitly, so the CallerMemberName default applies
            /// only to calls that give no name.
            /// </summary>
            protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// Replaced by a new collection each time CollectDeviceData runs, and null until the first
        /// run.
        /// </summary>
        public ObservableCollection<DeviceViewModel> DeviceViewModels { get; set; }


        /// <summary>
        /// The owning main window; its size is passed to every dialog opened from here, and it runs
        /// login and logout.
        /// </summary>
        private MainWindow mainWindow;
        private VCPAPI vcpAPI;
        private HDRInfo getHDRInfo;
        private ColorReportChecker colorReportChecker;
        private AppEvent appEvent = new AppEvent();
        private DisplayFWUpdateManager displayFWUpdateManager;
        private DisplayManager displayManager;
        private FWUpdateManager fWUpdateManager;

        /// <summary>
        /// False until DeviceListGenerator has built the cards. SetThemeStyle runs from the
        /// constructor too, and it checks this flag so it doesn't walk DeviceViewModels while that
        /// is still null.
        /// </summary>
        private bool isDeviceListReady;

        /// <summary>
        /// Handle of the monitor being read; CollectDeviceData sets it once per display or dock
        /// before the VCP reads that use it.
        /// </summary>
        private IntPtr hMonitor = IntPtr.Zero;
        private BriveriaUser _loginUser = new BriveriaUser();

        /// <summary>
        /// Starts as "Register" and is replaced with the localized text whenever the logged-in
        /// layout is applied.
        /// </summary>
        private string registerString = "Register";
        /// <summary>
        /// Written by IsColorReportDataValid and read by SetColorReportVisibility straight after
        /// its await.
        /// </summary>
        private bool isReportValid;
        public ThemeStyle currentPageTheme = ThemeStyle.NONE;
        public uint currentLanguageCode = 2;

        /// <summary>
        /// Created anew by ShowEngineWindow for each update; null until the first update, which is
        /// why the progress forwarders check it first.
        /// </summary>
        private EngineUpdateWindow engineWindow;
        private bool ResizeInProcess;
        /// <summary>
        /// Started by FWUpdateProcess when a download begins and stopped by SetDownloadDone once
        /// the update is reported done; the interval and Tick handler are set in
        /// SetupCheckUpgradeStatusProcedure.
        /// </summary>
        DispatcherTimer updateTimer = new DispatcherTimer();//更新Timer
        /// <summary>
        /// InitializeComponent must run first, because InitUI reaches named XAML elements. The
        /// window then stays in its loading state until the Loaded handler finishes.
        /// </summary>
        public DeviceInfoWindow(MainWindow mainWin)
        {
            InitializeComponent();
            isDeviceListReady = false;

            mainWindow = mainWin;

            InitMethod();
            InitUI();
        }
        /// <summary>
        /// The device list is built on a thread pool thread. The code after the await resumes on
        /// the UI thread, so the timer setup, the 35-pixel shift from the start position and the
        /// login layout all run there.
        /// </summary>
        private async void DeviceInfoWindow_Loaded(object sender, RoutedEventArgs e)
        {
            await Task.Run(DeviceListGenerator);

            this.SetupCheckUpgradeStatusProcedure();
            this.Left += 35;
            this.Top += 35;

            ResetDeviceListUIByUserLoginStatus();
        }
        /// <summary>
        /// DisplayFWUpdateManager is handed a reference to this window.
        /// </summary>
        private void InitMethod()
        {
            vcpAPI = new VCPAPI();
            getHDRInfo = new HDRInfo();
            displayManager = new DisplayManager();
            fWUpdateManager = new FWUpdateManager();
            colorReportChecker = new ColorReportChecker();
            displayFWUpdateManager = new DisplayFWUpdateManager(this);
        }
        /// <summary>
        /// Hides the user area, the login button and the card grid, and shows the loading indicator
        /// for the current theme, until DeviceListGenerator reveals them.
        /// </summary>
        private void InitUI()
        {
            this.SetThemeStyle();
            this.Dispatcher.Invoke(() =>
            {
                UserCenterGrid.Visibility = Visibility.Hidden;
                GlobalLogInOutBtn.Visibility = Visibility.Hidden;
                MainDeviceListGrid.Visibility = Visibility.Hidden;
                this.SetLoadingStyle(true);
            });
        }
        /// <summary>
        /// An empty LoginUser hides the name label, though the mail label is still filled. Any
        /// other value, null included, leaves the name visible.
        /// </summary>
        public void SyncLoginUser(BriveriaUser loginUser)
        {
            _loginUser = loginUser;
            UserName.Content = _loginUser.LoginUser;
            UserMail.Content = _loginUser.Email;
            if (_loginUser.LoginUser == "")
            {
                UserName.Visibility = Visibility.Hidden;
            }
            else
            {
                UserName.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// Both branches set the same title and margins; they differ in the button text and in
        /// whether the separator bar shows. The bar and mail offsets come from
        /// UserName.ActualWidth, so layout must already be measured: a name 80 wide puts the bar at
        /// 90 and the mail at 100.
        /// </summary>
        private void ResetDeviceListUIByUserLoginStatus()
        {
            if (MainWindow.IsUserLogin)
            {
                registerString = DeviceStatus.DeviceLanguageDictionary["Register_String"] as string;
                DeviceInfoLabel.Content = DeviceStatus.DeviceLanguageDictionary["UserCenterTitle_String"] as string;
                MainDeviceListGrid.Margin = new Thickness(36, 168, 0, 0);
                VBar.Margin = new Thickness(UserName.ActualWidth + 10, 34, 0, 0);
                UserMail.Margin = new Thickness(UserName.ActualWidth + 20, 31, 0, 0);
                UserCenterGrid.Visibility = Visibility.Visible;
                GlobalLogInOutBtn.Visibility = Visibility.Visible;
                VBar.Visibility = Visibility.Visible;
                GlobalLogInOutBtn.Content = DeviceStatus.DeviceLanguageDictionary["Logout_String"] as string;
                GlobalLogInOutBtn.Margin = new Thickness(0, 109, 37, 0);
            }
            else
            {
                DeviceInfoLabel.Content = DeviceStatus.DeviceLanguageDictionary["UserCenterTitle_String"] as string;
                GlobalLogInOutBtn.Content = DeviceStatus.DeviceLanguageDictionary["Login_String"] as string;
                MainDeviceListGrid.Margin = new Thickness(36, 168, 0, 0);
                VBar.Margin = new Thickness(UserName.ActualWidth + 10, 34, 0, 0);
                UserMail.Margin = new Thickness(UserName.ActualWidth + 20, 31, 0, 0);
                UserCenterGrid.Visibility = Visibility.Visible;
                GlobalLogInOutBtn.Visibility = Visibility.Visible;
                VBar.Visibility = Visibility.Hidden;
                GlobalLogInOutBtn.Margin = new Thickness(0, 109, 37, 0);
            }
        }
        /// <summary>
        /// Runs on a worker thread. CollectDeviceData fills the collection there, and everything
        /// that touches controls goes through Dispatcher.Invoke, which blocks until the UI thread
        /// has applied it. The ready flag is set last.
        /// </summary>
        private async Task DeviceListGenerator()
        {

            await CollectDeviceData();
            this.Dispatcher.Invoke(() =>
            {
                // Order matters: card data and DataContext first, then the language resources,
                // then the theme-dependent notifying border properties.
                SyncDeviceListToItemsSource();
                SetLanguageDictionary();
                AdjustBorderItemsProperties();

                this.SetLoadingStyle(false);
                UserCenterGrid.Visibility = Visibility.Visible;
                GlobalLogInOutBtn.Visibility = Visibility.Visible;
                MainDeviceListGrid.Visibility = Visibility.Visible;
                DeviceStatus.isDeviceInfoWindowShow = true;
            });
            isDeviceListReady = true;
        }

        /// <summary>
        /// Builds one card per entry in DeviceInfo, then one more card for the dial when it is
        /// present. The DeviceInfo lists ModelName, DeviseType, SerialNumber, PhysicalMonitorHandles and
        /// ScreenData are read with the same index, so they must stay parallel.
        /// </summary>
        private async Task CollectDeviceData()
        {
            // These locals live across loop iterations, so a branch that doesn't assign one passes
            // on the previous device's value, and every branch added must assign all of them.
            string resolution = "";
            string freq = "";
            string splendid = "";
            string brightness="";
            string input = "";
            string hdrMode = "";
            string fwVersion = "";
            string newfwVersion = "";
            string mcuVersion = "";
            string newmcuVersion = "";
            string upgradeurl = "";
            string registerdate = "";
            bool isnewfw = false;
            RegistrationStatus isregistered = RegistrationStatus.Unknown;

            // Awaited before the loop so the product-record lookup below runs against the freshly
            // synced ProductsList.
            await displayManager.ReSyncProductList();

            DeviceViewModels = new ObservableCollection<DeviceViewModel>();
            for (int i = 0; i < DeviceInfo.ModelName.Count; i++)
            {
                Serilog.Log.Information("[DisplayWidgetCenter::CollectDeviceData] DeviseType: " + DeviceInfo.DeviseType[i].ToString());
                Serilog.Log.Information("[DisplayWidgetCenter::CollectDeviceData] ModelName: " + DeviceInfo.ModelName[i]);
                Serilog.Log.Information("[DisplayWidgetCenter::CollectDeviceData] SerialNumber: " + DeviceInfo.SerialNumber[i]);
                Serilog.Log.Information("[DisplayWidgetCenter::CollectDeviceData] PhysicalMonitorHandles: " + DeviceInfo.PhysicalMonitorHandles[i].ToString());

                if (DeviceInfo.DeviseType[i] == DeviseType.Display || DeviceInfo.DeviseType[i] == DeviseType.Dock)
                {
                    hMonitor = DeviceInfo.PhysicalMonitorHandles[i];
                    hdrMode = GetHDRStatus(DeviceInfo.ModelName[i]);
                    ProductLine display = Utils.GetProductLine(DeviceInfo.ModelName[i]);

                    // When HDRInfo reports HDR, the mode and brightness show fixed text and no VCP
                    // reads are made for them. Otherwise a mode name containing "hdr" in any case
                    // also turns hdrMode to ON.
                    if (hdrMode == "ON")
                    {
                        splendid = "HDR Mode";
                        brightness = "HDR";
                    }
                    else
                    {
                        splendid = GetSplendidMode(hMonitor, display, hdrMode);
                        brightness = GetBrightnessValue(hMonitor);
                        if (splendid.ToLower().Contains("hdr"))
                        {
                            hdrMode = "ON";
                        }
                    }
                    input = GetInputSource(hMonitor);
                    fwVersion = GetFWVersion(hMonitor);
                    // The MCU version is read only for self-calibration models; others show an
                    // empty MCU field.
                    if (Utils.IsSelfCalibrationDevice(DeviceInfo.ModelName[i]))
                    {
                        mcuVersion = GetMCUVersion(hMonitor);
                    }
                    else
                    {
                        mcuVersion = "";
                    }
                    // The version gets a prefix by value: 105 becomes "MCM105", 42 becomes
                    // "MCE42", and text that doesn't parse as an int takes "MCM".
                    int fwInt = 0;
                    if (int.TryParse(fwVersion, out fwInt))
                    {
                        if (fwInt > 100)
                        {
                            fwVersion = "MCM" + fwVersion;
                        }
                        else
                        {
                            fwVersion = "MCE" + fwVersion;
                        }
                    }
                    else
                    {
                        fwVersion = "MCM" + fwVersion;
                    }
                    // Resolution and refresh rate come from the display's DEVMODE; 2560 by 1440 at
                    // 144 shows as "2560 x 1440" and "144".
                    ScreenRotate.DEVMODE dm = displayManager.GetDisplayData(DeviceInfo.ScreenData[i]);
                    resolution = dm.dmPelsWidth.ToString() + " x " + dm.dmPelsHeight.ToString();
                    freq = dm.dmDisplayFrequency.ToString();

                    // Each update list is read with index i only when it is non-empty, so a
                    // non-empty list must hold an entry for every index in DeviceInfo.
                    if (DeviceInfo.NewFWVersion.Count > 0)
                    {
                        newfwVersion = DeviceInfo.NewFWVersion[i];
                    }
                    if (DeviceInfo.NewMCUVersion.Count > 0)
                    {
                        newmcuVersion = DeviceInfo.NewMCUVersion[i];
                    }
                    if (DeviceInfo.UpgradeUrl.Count > 0)
                    {
                        upgradeurl = DeviceInfo.UpgradeUrl[i];
                    }
                    if (DeviceInfo.HasNewFWVersion.Count > 0)
                    {
                        isnewfw = DeviceInfo.HasNewFWVersion[i];
                    }

                    // Reset for each device, so a display with no product record shows Unknown and
                    // no date instead of the previous device's state.
                    isregistered = RegistrationStatus.Unknown;
                    registerdate = "";
                    // The first record matching both serial and model decides the status and date;
                    // without a match, the Unknown and empty values set above remain.
                    foreach (var product in DisplayManager.ProductsList)
                    {
                        if (product.Product.serial_no == DeviceInfo.SerialNumber[i] && product.Product.model == DeviceInfo.ModelName[i])
                        {
                            if (product.IsRegister == true)
                            {
                                isregistered = RegistrationStatus.Registered;
                            }
                            else
                            {
                                isregistered = RegistrationStatus.NotRegistered;
                            }
                            registerdate = product.Product.register_date;
                            break;
                        }
                    }
                }
                else if (DeviceInfo.DeviseType[i] == DeviseType.USB)
                {
                    splendid = LightBarVariables.LightBarMode.ToString();
                    brightness = LightBarVariables.LightBarBrightness.ToString();
                    fwVersion = LightBarVariables.LightBarSNList[0];
                    input = "No Support";
                    hdrMode = "No Support";
                    resolution = "No Support";
                    freq = "No Support";
                    newfwVersion = "";
                    mcuVersion = "";
                    newmcuVersion = "";
                    upgradeurl = "";
                    isnewfw = false;
                    isregistered = RegistrationStatus.Registered;
                    registerdate = "";
                }
                else if (DeviceInfo.DeviseType[i] == DeviseType.Glasses && DeviceInfo.ModelName[i] == "R1")
                {
                    AirVisionDeviceType deviceType = AirVisionCommonUtils.DetermineDeviceConfigType(DeviceInfo.ModelName[i]);
                    var fwvState = await AirVisionDeviceManager.Instance.GetFWVersion(deviceType);
                    fwVersion = fwvState.MaxValue.ToString();

                    var bvState = await AirVisionDeviceManager.Instance.GetValueCMD(AirVisionVCPCode.Brightness);
                    var curBrightnessValue = Convert.ToDouble(bvState.CurrentValue);
                    brightness = (curBrightnessValue + 1).ToString();

                    splendid = "No Support";
                    hdrMode = "No Support";
                    input = "No Support";
                    resolution = "No Support";
                    freq = "No Support";
                    newfwVersion = "";
                    mcuVersion = "";
                    newmcuVersion = "";
                    upgradeurl = "";
                    isnewfw = false;
                    isregistered = RegistrationStatus.Unknown;
                    registerdate = "";
                }
                // For this exact model name, brightness and FW are blanked whichever branch ran.
                if (DeviceInfo.ModelName[i] == "M1")
                {
                    brightness = "";
                    fwVersion = "";
                }

                // DisplayCount is i + 1, so cards number from 1 in DeviceInfo order.
                AddDeviceData(i + 1, DeviceInfo.ModelName[i], DeviceInfo.SerialNumber[i], resolution, freq, splendid, input, brightness, hdrMode, fwVersion, newfwVersion, mcuVersion,newmcuVersion, upgradeurl, registerdate, 
                    isnewfw, isregistered);
            }

            //USB Device
            if (BRIVERIADialHelper.IsHIDDeviceExist)
            {
                // Awaited first so the HIDDeviceVariables read below hold the result of the
                // new-firmware check.
                await fWUpdateManager.CheckHIDDeviceNewFWVersionAsync("MCA02", HIDDeviceVariables.SerialNumber);

                splendid = "";
                // Mode text "1" to "4" maps to a mode name; any other value leaves the mode empty.
                if(HIDDeviceVariables.Mode == "1")
                {
                    splendid = "Microsoft Dial";
                }
                else if (HIDDeviceVariables.Mode == "2")
                {
                    splendid = "BRIVERIA Dial";
                }
                else if (HIDDeviceVariables.Mode == "3")
                {
                    splendid = "OSD Control";
                }
                else if (HIDDeviceVariables.Mode == "4")
                {
                    splendid = "Calibration";
                }
                brightness = "No Support";
                input = "No Support";
                hdrMode = "No Support";
                resolution = "No Support";
                freq = "No Support";
                fwVersion = HIDDeviceVariables.FWVersion;
                newfwVersion = HIDDeviceVariables.NewFWVersion;
                mcuVersion = "";
                newmcuVersion = "";
                upgradeurl = HIDDeviceVariables.Url;
                isnewfw = HIDDeviceVariables.IsNewFW;
                isregistered = RegistrationStatus.Unknown;
                registerdate = "";
                // The dial card is numbered after all other cards, and spaces are removed from its
                // serial, so "AB 12" becomes "AB12". Resolution, refresh, input, brightness and
                // HDR are passed as empty strings, not the "No Support" values held in the locals.
                AddDeviceData(DeviceViewModels.Count + 1, HIDDeviceVariables.ModelName, HIDDeviceVariables.SerialNumber.Replace(" ", ""), "", "", splendid, "", "", "", fwVersion, newfwVersion, mcuVersion, newmcuVersion, 
                    upgradeurl, registerdate, isnewfw, isregistered);
            }
        }

        /// <summary>
        /// For every product line but one, only the low byte of the mode is kept: 0x0305 becomes
        /// 0x05. For the ProductLine value tested, the full value is kept and isHDR turns on when
        /// hdrMode contains "ON" or the high byte is 0x0F to 0x14; 0x1002, for example, has high
        /// byte 0x10. The table lookup gets the value and the flag.
        /// </summary>
        private string GetSplendidMode(IntPtr hMonitor, ProductLine deviceType, string hdrMode)
        {
            uint curMode = 0;
            uint maxMode = 0;
            bool isHDR = false;

            vcpAPI.GetDisplayMode(hMonitor, ref curMode, ref maxMode, deviceType);
            if (deviceType != ProductLine.ProArt)
            {
                curMode = curMode & 0xff;
            }
            if (deviceType == ProductLine.ProArt)
            {
                if (hdrMode.Contains("ON"))
                {
                    isHDR = true;
                }
                if (((curMode & 0xFF00) >> 8) == 0x000f
                    || ((curMode & 0xFF00) >> 8) == 0x0010
                    || ((curMode & 0xFF00) >> 8) == 0x0011
                    || ((curMode & 0xFF00) >> 8) == 0x0012
                    || ((curMode & 0xFF00) >> 8) == 0x0013
                    || ((curMode & 0xFF00) >> 8) == 0x0014
                    )
                {
                    isHDR = true;
                }
            }

            return vcpAPI.GetSplendidModeFromTable(curMode, deviceType, isHDR);
        }
        /// <summary>
        /// The current and maximum values start at zero, and only the current value is returned as
        /// text, so a call that leaves them unset yields "0".
        /// </summary>
        private string GetBrightnessValue(IntPtr hMonitor)
        {
            uint curValue = 0;
            uint maxValue = 0;

            vcpAPI.GetBrightness(hMonitor, ref curValue, ref maxValue);

            return curValue.ToString();
        }
        /// <summary>
        /// The raw input code is turned into a name through the VCP source table.
        /// </summary>
        private string GetInputSource(IntPtr hMonitor)
        {
            uint curSource = 0;
            uint maxSource = 0;

            vcpAPI.GetInputSelect(hMonitor, ref curSource, ref maxSource);

            return vcpAPI.GetSourceTypeFromTable(curSource);
        }
        private string GetFWVersion(IntPtr hMonitor)
        {
            uint curValue = 0;
            uint maxValue = 0;

            vcpAPI.GetFWVersion(hMonitor, ref curValue, ref maxValue);

            return curValue.ToString();
        }
        private string GetMCUVersion(IntPtr hMonitor)
        {
            uint curValue = 0;
            uint maxValue = 0;

            vcpAPI.GetMCUFWVersion(hMonitor, ref curValue, ref maxValue);

            return curValue.ToString();
        }
        /// <summary>
        /// Returns the literal "ON" or "OFF"; CollectDeviceData compares against "ON" exactly.
        /// </summary>
        private string GetHDRStatus(string modelName)
        {
            string hdr = "OFF";
            var result = getHDRInfo.CheckDeviceHDRStatus(modelName);

            if (result == true)
            {
                hdr = "ON";
            }
            return hdr;
        }
        /// <summary>
        /// Wraps the values into a new view model and appends it, so cards appear in call order.
        /// </summary>
        private void AddDeviceData(int displayCount, string displayName, string serialNumber,string resolution, string refreshRate, string gameVisual, string inputSelect,
            string brightnessLevel, string hdr, string fwVersion, string newfwVersion, string mcuVersion, string newMcuVersion, string upgradeUrl, string registerdate, bool isnewfw, RegistrationStatus isregistered)
        {
            var deviceViewModel = new DeviceViewModel
            {
                DisplayCount = displayCount,
                DisplayName = displayName,
                SerialNumber = serialNumber,
                Resolution = resolution,
                RefreshRate = refreshRate,
                GameVisual = gameVisual,
                InputSelect = inputSelect,
                BrightnessLevel = brightnessLevel,
                HDR = hdr,
                FWVersion = fwVersion,
                NewFWVersion = newfwVersion,
                MCUVersion = mcuVersion,
                NewMCUVersion = newMcuVersion,
                UpgradeUrl = upgradeUrl, 
                RegisterDate = registerdate,
                IsNewFW = isnewfw,
                IsRegistered = isregistered,

            };

            DeviceViewModels.Add(deviceViewModel);
        }
        /// <summary>
        /// Two cards fit per row at 230 each, with integer division: 1 card gives 230, 3 give 460,
        /// 0 give 0. SetUpgradeButtonStyle must run before SetRegisterButtonStyle, which reads the
        /// Update button's visibility. DataContext is set last, after the plain properties are
        /// filled.
        /// </summary>
        private void SyncDeviceListToItemsSource()
        {
            this.DeviceListGrid.Height = ((this.DeviceViewModels.Count + 1) / 2) * 230;
            foreach (var deviceViewModel in DeviceViewModels)
            {
                CalculateMargins(deviceViewModel);
                SetColorReportVisibility(deviceViewModel);
                SetUpgradeButtonStyle(deviceViewModel);
                SetRegisterLabelStyle(deviceViewModel);
                SetRegisterButtonStyle(deviceViewModel);
                SetDeviceImageStyle(deviceViewModel);
                SetImageResourceByTheme(deviceViewModel);
                SetLabelPositionByDevice(deviceViewModel);
            }
            this.DataContext = this;
        }
        /// <summary>
        /// Chooses image paths from DeviceStatus.DeviceTheme; under any other theme, these sources
        /// are left unchanged.
        /// </summary>
        private void SetImageResourceByTheme(DeviceViewModel deviceViewModel)
        {
            if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
            {
                deviceViewModel.DisplayImageSource = "../UIContent/ROG/briveria_dwc_rog_icon_monitor@3x.png";
                deviceViewModel.USBImageSource = "../UIContent/ROG/briveria_dwc_rog_icon_lighting@3x.png";
                deviceViewModel.DailImageSource = "../UIContent/ROG/briveria_dwc_icon_Dial.png";
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
            {
                deviceViewModel.DisplayImageSource = "../UIContent/STD/briveria_icon_monitor_n@3x.png";
                deviceViewModel.USBImageSource = "../UIContent/STD/briveria_dwc_rog_icon_lighting@3x.png";
                deviceViewModel.DailImageSource = "../UIContent/STD/briveria_dwc_icon_Dial.png";
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
            {
                deviceViewModel.DisplayImageSource = "../UIContent/ProArt/briveria_icon_monitor_n@3x.png";
                deviceViewModel.USBImageSource = "../UIContent/ProArt/briveria_dwc_rog_icon_lighting@3x.png";
                deviceViewModel.DailImageSource = "../UIContent/ProArt/briveria_dwc_icon_Dial.png";
            }
        }

        /// <summary>
        /// Card 1 sits at (0, 0). An even card gets left 615 and top -208, which lifts it up beside
        /// the previous card. An odd card after the first gets left 0 and top 22. So card 2 sits
        /// right of card 1, and card 3 starts the next row.
        /// </summary>
        private void CalculateMargins(DeviceViewModel deviceViewModel)
        {
            double topMargin = 0;
            double leftMargin = 0;
            
            int index = deviceViewModel.DisplayCount;
            
            if (index == 1)
            {
                leftMargin = 0;
                topMargin = 0;
            }
            else
            {
                if (index % 2 == 0)
                {
                    leftMargin = 615;
                    topMargin = -208;
                    
                }
                else
                {
                    leftMargin = 0;
                    topMargin = 22;
                }
            }
            deviceViewModel.TopMargin = topMargin;
            deviceViewModel.LeftMargin = leftMargin;
        }

        private Boolean IsSupportColorReport(string deviceName, string series)
        {
            return colorReportChecker.IsSupportColorReport(deviceName, series);
        }
        /// <summary>
        /// The result comes back through the checker's isDataValid field and is stored in
        /// isReportValid.
        /// </summary>
        private async Task IsColorReportDataValid(string series)
        {
            await colorReportChecker.CheckIfColorReportDataValid(series);
            isReportValid = colorReportChecker.isDataValid;
            Serilog.Log.Information("[DisplayWidgetCenter::IsColorReportDataValid] isReportValid: " + isReportValid.ToString());
        }
        /// <summary>
        /// Called from the styling loop without being awaited, so later cards keep going while this
        /// waits. Only names containing VG, PG or XG (in any case) can show the button: a local or
        /// ProgramData PDF shows it at once, and otherwise the checker decides from the serial.
        /// </summary>
        private async void SetColorReportVisibility(DeviceViewModel deviceViewModel)
        {
            string currentDeviceName = deviceViewModel.DisplayName;

            currentDeviceName = currentDeviceName.ToUpper();
            deviceViewModel.ButtonVisibility = System.Windows.Visibility.Hidden;
            if (currentDeviceName.Contains("VG") || currentDeviceName.Contains("PG") || currentDeviceName.Contains("XG"))
            {
                if (CheckReportIsExist(deviceViewModel.DisplayName, deviceViewModel.SerialNumber) == true)
                {
                    deviceViewModel.ButtonVisibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    await IsColorReportDataValid(deviceViewModel.SerialNumber);
                    if (isReportValid)
                    {
                        deviceViewModel.ButtonVisibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        deviceViewModel.ButtonVisibility = System.Windows.Visibility.Hidden;
                    }
                }
            }            
        }
        /// <summary>
        /// Hidden by default and shown only when CollectDeviceData found a newer firmware for the
        /// device.
        /// </summary>
        private void SetUpgradeButtonStyle(DeviceViewModel deviceViewModel)
        {
            deviceViewModel.UpdateButtonVisibility = System.Windows.Visibility.Hidden;
            if (deviceViewModel.IsNewFW)
            {
                deviceViewModel.UpdateButtonVisibility = System.Windows.Visibility.Visible;
            }
        }
        /// <summary>
        /// A Registered card with a non-empty date shows the registered name and label. Every other
        /// case, including Registered with an empty date, shows the plain name.
        /// </summary>
        private void SetRegisterLabelStyle(DeviceViewModel deviceViewModel)
        {
            if (deviceViewModel.IsRegistered == RegistrationStatus.Registered)
            {
                if (deviceViewModel.RegisterDate != "")
                {
                    deviceViewModel.DisplayNameVisibility = System.Windows.Visibility.Hidden;
                    deviceViewModel.RegisterDisplayNameVisibility = System.Windows.Visibility.Visible;
                    deviceViewModel.RegisterLabelVisibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    deviceViewModel.DisplayNameVisibility = System.Windows.Visibility.Visible;
                    deviceViewModel.RegisterDisplayNameVisibility = System.Windows.Visibility.Hidden;
                    deviceViewModel.RegisterLabelVisibility = System.Windows.Visibility.Hidden;
                }
            }
            else
            {
                deviceViewModel.DisplayNameVisibility = System.Windows.Visibility.Visible;
                deviceViewModel.RegisterDisplayNameVisibility = System.Windows.Visibility.Hidden;
                deviceViewModel.RegisterLabelVisibility = System.Windows.Visibility.Hidden;
            }
        }
        /// <summary>
        /// With both Update and Register visible, Register moves to 245; otherwise it sits at 378.
        /// The dial model is hidden last, after its margin is already set, whatever its status.
        /// </summary>
        private void SetRegisterButtonStyle(DeviceViewModel deviceViewModel)
        {
            deviceViewModel.RegisterButtonVisibility = System.Windows.Visibility.Hidden;
            if (deviceViewModel.IsRegistered == RegistrationStatus.NotRegistered && MainWindow.IsUserLogin == true)
            {
                deviceViewModel.RegisterButtonVisibility = System.Windows.Visibility.Visible;
            }
            if (deviceViewModel.UpdateButtonVisibility == System.Windows.Visibility.Visible && deviceViewModel.RegisterButtonVisibility == System.Windows.Visibility.Visible)
            {
                deviceViewModel.RegisterMargin = new Thickness(245, 24.5, 0, 0);
            }
            else
            {
                deviceViewModel.RegisterMargin = new Thickness(378, 24.5, 0, 0);
            }
            if(deviceViewModel.DisplayName == "MCA02")
            {
                deviceViewModel.RegisterButtonVisibility = System.Windows.Visibility.Hidden;
            }
        }
        /// <summary>
        /// The kind is chosen by a case-insensitive substring of the name: "ALB" shows the USB
        /// image, "MCA" the dial image with no brightness label, and any other name the display
        /// image.
        /// </summary>
        private void SetDeviceImageStyle(DeviceViewModel deviceViewModel)
        {
            string currentDeviceName = deviceViewModel.DisplayName;

            currentDeviceName = currentDeviceName.ToUpper();
            deviceViewModel.DisplayImageVisibility = System.Windows.Visibility.Hidden;
            deviceViewModel.USBImageVisibility = System.Windows.Visibility.Hidden;
            deviceViewModel.DailImageVisibility = System.Windows.Visibility.Hidden;
            deviceViewModel.BrightnessLabelVisibility = System.Windows.Visibility.Visible;
            if (currentDeviceName.Contains("ALB"))
            {
                deviceViewModel.USBImageVisibility = System.Windows.Visibility.Visible;
                deviceViewModel.DisplayLabelVisibility = System.Windows.Visibility.Hidden;
            }
            else if (currentDeviceName.Contains("MCA"))
            {
                deviceViewModel.DailImageVisibility = System.Windows.Visibility.Visible;
                deviceViewModel.DisplayLabelVisibility = System.Windows.Visibility.Hidden;
                deviceViewModel.BrightnessLabelVisibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                deviceViewModel.DisplayImageVisibility = System.Windows.Visibility.Visible;
                deviceViewModel.DisplayLabelVisibility = System.Windows.Visibility.Visible;
            }
        }
        /// <summary>
        /// The same substring tests as SetDeviceImageStyle. Light-bar and dial cards share their
        /// top rows; dial cards place the FW row under the mode row, while display cards use lower
        /// rows and narrower value columns.
        /// </summary>
        private void SetLabelPositionByDevice(DeviceViewModel deviceViewModel)
        {
            string currentDeviceName = deviceViewModel.DisplayName;

            currentDeviceName = currentDeviceName.ToUpper();
           
            if (currentDeviceName.Contains("ALB"))
            {
                deviceViewModel.GameVisualLabelMargin = new Thickness(96, 116, 0, 0);
                deviceViewModel.GameVisualMargin = new Thickness(220, 116, 0, 0);
                deviceViewModel.BrightnessLevelLabelMargin = new Thickness(389, 92, 0, 0);
                deviceViewModel.BrightnessLevelMargin = new Thickness(505, 92, 0, 0);
                deviceViewModel.FWVersionLabelMargin = new Thickness(389, 116, 0, 0);
                deviceViewModel.FWVersionMargin = new Thickness(470, 116, 0, 0);
            }
            else if (currentDeviceName.Contains("MCA"))
            {

                deviceViewModel.GameVisualLabelMargin = new Thickness(96, 116, 0, 0);
                deviceViewModel.GameVisualMargin = new Thickness(220, 116, 0, 0);
                deviceViewModel.BrightnessLevelLabelMargin = new Thickness(389, 92, 0, 0);
                deviceViewModel.BrightnessLevelMargin = new Thickness(505, 92, 0, 0);
                deviceViewModel.FWVersionLabelMargin = new Thickness(96, 140, 0, 0);
                deviceViewModel.FWVersionMargin = new Thickness(220, 140, 0, 0);
            }
            else
            {
                deviceViewModel.GameVisualLabelMargin = new Thickness(96, 164, 0, 0);
                deviceViewModel.GameVisualMargin = new Thickness(220, 164, 0, 0);
                deviceViewModel.BrightnessLevelLabelMargin = new Thickness(389, 116, 0, 0);
                deviceViewModel.BrightnessLevelMargin = new Thickness(480, 116, 0, 0);
                deviceViewModel.FWVersionLabelMargin = new Thickness(389, 164, 0, 0);
                deviceViewModel.FWVersionMargin = new Thickness(480, 164, 0, 0);
            }
        }

        //Button click function
        private async void OnRegisterButtonClick(object sender, RoutedEventArgs e)
        {

            if (sender is FrameworkElement element &&
                element.DataContext is DeviceViewModel deviceViewModel)
            {
                Serilog.Log.Information("[DisplayWidgetCenter::OnRegisterButtonClick] DeviceInfoWindow's Register Button Clicked for: " + deviceViewModel.DisplayName);
                int registerResult = -1;

                deviceViewModel.RegisterButtonVisibility = System.Windows.Visibility.Hidden;
                foreach (var product in DisplayManager.ProductsList)
                {
                    if (product.Product.serial_no == deviceViewModel.SerialNumber && product.Product.model == deviceViewModel.DisplayName)
                    {
                        registerResult = await product.RegisterOneProduct();
                        // A result of 1 means success: the record is marked registered, today's
                        // date in yyyy/MM/dd form goes to both the record and the card, and the
                        // name labels swap. The count event name depends on
                        // MainWindow.IsLocatedChina.
                        if (registerResult == 1)
                        {
                            product.IsRegister = true;
                            product.Product.register_date = DateTime.Now.ToString("yyyy/MM/dd");
                            deviceViewModel.RegisterDate = product.Product.register_date;
                            deviceViewModel.RegisterButtonVisibility = System.Windows.Visibility.Hidden;

                            deviceViewModel.DisplayNameVisibility = System.Windows.Visibility.Hidden;
                            deviceViewModel.RegisterDisplayNameVisibility = System.Windows.Visibility.Visible;
                            deviceViewModel.RegisterLabelVisibility = System.Windows.Visibility.Visible;

                            string modelName = product.Product.model;
                            ProductLine deviceType = Utils.GetProductLine(modelName);
                            string currentCategory = deviceType.ToString();
                            if (MainWindow.IsLocatedChina == true)
                            {
                                this.appEvent.SendCountEvent(DateType.Month, currentCategory, modelName, "Device info-Register_CN", "", "", 1);
                            }
                            else
                            {
                                this.appEvent.SendCountEvent(DateType.Month, currentCategory, modelName, "Device info-Register", "", "", 1);
                            }
                        }
                        else if (registerResult == 2 || registerResult == 3)
                        {
                            deviceViewModel.RegisterButtonVisibility = System.Windows.Visibility.Hidden;
                        }
                        else
                        {
                            deviceViewModel.RegisterButtonVisibility = System.Windows.Visibility.Visible;

                            string modelName = product.Product.model;
                            ProductLine deviceType = Utils.GetProductLine(modelName);
                            string currentCategory = deviceType.ToString();
                            this.appEvent.SendCountEvent(DateType.Month, currentCategory, modelName, "Device info-Register Fail", registerResult.ToString(), "", 1);

                        }
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// An existing PDF is opened directly; otherwise a ColorReportWindow sized from the main
        /// window is shown. The count event is sent in both cases.
        /// </summary>
        private void OnReportButtonClick(object sender, RoutedEventArgs e)
        {
            if (sender is FrameworkElement element && element.DataContext is DeviceViewModel deviceViewModel)
            {
                Serilog.Log.Information("[DisplayWidgetCenter::OnReportButtonClick] DeviceInfoWindow's Report Button Clicked for: " + deviceViewModel.DisplayName);
                
                if (CheckReportIsExist(deviceViewModel.DisplayName, deviceViewModel.SerialNumber))
                {
                    ProcessColorReport(deviceViewModel.DisplayName, deviceViewModel.SerialNumber);
                }
                else
                {
                    ColorReportWindow reportWindow = new ColorReportWindow(deviceViewModel.DisplayName, deviceViewModel.SerialNumber, mainWindow.Height, mainWindow.Width)
                    {
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                        Owner = this
                    };
                    reportWindow.Show();
                }
                this.appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "Device info-Color Report", "", "", 1);
                
            }
        }
        /// <summary>
        /// Each line is a label followed by the value in quotes. Three labels are fixed English and
        /// the rest are localized. The text is written to a desktop file named after the display,
        /// and File.WriteAllText replaces any file already there. Failures are logged, and no
        /// completion popup is shown.
        /// </summary>
        private void OnCopyButtonClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is FrameworkElement element && element.DataContext is DeviceViewModel deviceViewModel)
                {
                    Serilog.Log.Information("[DisplayWidgetCenter::OnCopyButtonClick] DeviceInfoWindow's Copy Button Clicked for: " + deviceViewModel.DisplayName);
                    string modelName = "DisplayName:";
                    string sn = DeviceStatus.DeviceLanguageDictionary["SerialNumber_String"] as string;
                    string res = DeviceStatus.DeviceLanguageDictionary["Resolution_String"] as string;
                    string freq = DeviceStatus.DeviceLanguageDictionary["ResfreshRate_String"] as string;
                    string game = DeviceStatus.DeviceLanguageDictionary["GameVisual2_String"] as string;
                    string inputsrc = "Input Select:";
                    string brightness = DeviceStatus.DeviceLanguageDictionary["BrightnessLevel_String"] as string;
                    string fw = DeviceStatus.DeviceLanguageDictionary["FWVersion_String"] as string;
                    string hdrmode = "HDR:";

                    string deviceData =
                        modelName + "\"" + deviceViewModel.DisplayName + "\"" + Environment.NewLine +
                        sn + "\"" + deviceViewModel.SerialNumber + "\"" + Environment.NewLine +
                        res + "\"" + deviceViewModel.Resolution + "\"" + Environment.NewLine +
                        freq + "\"" + deviceViewModel.RefreshRate + "\"" + Environment.NewLine +
                        game + "\"" + deviceViewModel.GameVisual + "\"" + Environment.NewLine +
                        inputsrc + "\"" + deviceViewModel.InputSelect + "\"" + Environment.NewLine +
                        brightness + "\"" + deviceViewModel.BrightnessLevel + "\"" + Environment.NewLine +
                        fw + "\"" + deviceViewModel.FWVersion + "\"" + Environment.NewLine +
                        hdrmode + "\"" + deviceViewModel.HDR + "\"";

                    File.WriteAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "BRIVERIA_DeviceInfo_" + deviceViewModel.DisplayName + ".txt"), deviceData);

                    PopupCompleteWindow();
                }
            }
            catch(Exception ex)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::OnCopyButtonClick] Error: " + ex.ToString());
            }
        }

        /// <summary>
        /// UpdateLayout must run before the reset, so UserName.ActualWidth reflects the newly
        /// synced name when the bar and mail offsets are computed. The card restyle then
        /// re-evaluates the Register buttons for the new login state.
        /// </summary>
        private void UpdateWindowsUI()
        {
            mainWindow.ResyncLoginUserToDeviceInfoWindow();
            this.UpdateLayout();
            ResetDeviceListUIByUserLoginStatus();
            SyncDeviceListToItemsSource();
        }
        /// <summary>
        /// The button text is chosen from the login state before the login or logout call.
        /// </summary>
        private void LogInOutButton_Click(object sender, RoutedEventArgs e)
        {
            if (!MainWindow.IsUserLogin)
            {
                mainWindow.UserLoginProcess();
                GlobalLogInOutBtn.Content = DeviceStatus.DeviceLanguageDictionary["Logout_String"] as string;
            }
            else
            {
                mainWindow.UserLogoutProcess();
                GlobalLogInOutBtn.Content = DeviceStatus.DeviceLanguageDictionary["Login_String"] as string;
            }
            UpdateWindowsUI();
        }
        /// <summary>
        /// The working-directory folder is checked first and the ProgramData folder second.
        /// Checking also creates the ProgramData ColorReport folder if it is missing.
        /// </summary>
        private Boolean CheckReportIsExist(string displayName, string series)
        {
            //MainWindow內執行，檔案於目前資料夾
            if (System.IO.File.Exists(System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), "ColorReport"), displayName + "_" + series + ".pdf")))
            {
                return true;
            }
            else
            {
                //DeviceInfoWindow內執行，檔案於 Program Data
                string filePath = System.IO.Path.Combine(CommonPathProvider.DWCInProgramDataFolderPath, "ColorReport");
                string newReportFilePath = System.IO.Path.Combine(filePath, displayName + "_" + series + ".pdf");
                if (!System.IO.Directory.Exists(filePath))
                {
                    System.IO.Directory.CreateDirectory(filePath);
                }
                if (System.IO.File.Exists(newReportFilePath))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Opens the PDF by passing its path to Process.Start, using the working-directory copy
        /// when one exists.
        /// </summary>
        private void ProcessColorReport(string displayName, string series)
        {
            //先開啟目前資料夾中的報表，若不存在則開啟 Program Data 中的報表
            if (System.IO.File.Exists(System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), "ColorReport"), displayName + "_" + series + ".pdf")))
            {
                Process process = Process.Start(System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), "ColorReport"), displayName + "_" + series + ".pdf"));
            }
            else
            {
                Process process = Process.Start(System.IO.Path.Combine(System.IO.Path.Combine(CommonPathProvider.DWCInProgramDataFolderPath, "ColorReport"), displayName + "_" + series + ".pdf"));
            }
        }
        /// <summary>
        /// The sender is passed on as a Button so its enabled state can be toggled once the update
        /// is confirmed.
        /// </summary>
        private void OnUpgradeButtonClick(object sender, RoutedEventArgs e)
        {
            if (sender is FrameworkElement element && element.DataContext is DeviceViewModel deviceViewModel)
            {
                Serilog.Log.Information("[DisplayWidgetCenter::OnUpgradeButtonClick] DeviceInfoWindow's FWUpgrade Button Clicked for: " + deviceViewModel.DisplayName);
                Button button = sender as Button;
                this.ShowWindowToAskFWUpdate(button, deviceViewModel.DisplayName, deviceViewModel.NewFWVersion, deviceViewModel.NewMCUVersion, deviceViewModel.UpgradeUrl);

                this.appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "Device info-Reminder to Download", "", "", 1);
            }        
        }
        /// <summary>
        /// With no new MCU version, the dialog lists only the firmware line with an "MCM" prefix;
        /// otherwise the firmware and MCU lines are shown with a blank line between them.
        /// ShowDialog blocks until the user answers. Only OK starts the update and flips the
        /// button's enabled state. Exceptions are logged.
        /// </summary>
        private void ShowWindowToAskFWUpdate(Button button, string modelName, string newFWVersion, string newMCUVersion, string upgradeUrl)
        {
            try
            {
                string applyTitle = null;
                string applyComment = null;
                string buttonConfirm;

                if (newMCUVersion == string.Empty)
                {
                    applyTitle = DeviceStatus.DeviceLanguageDictionary["FWUpdateTitle_String"] as string;
                    applyComment = DeviceStatus.DeviceLanguageDictionary["NewFWVersion_String"] as string + " MCM" + newFWVersion;
                }
                else //both update
                {
                    applyTitle = DeviceStatus.DeviceLanguageDictionary["FWUpdateTitle_String"] as string;
                    string fwUpdate = DeviceStatus.DeviceLanguageDictionary["NewFWVersion_String"] as string + " MCM" + newFWVersion;
                    string mcuUpdate = DeviceStatus.DeviceLanguageDictionary["NewMCUFWVersion_String"] as string + " " + newMCUVersion;
                    applyComment = fwUpdate + "\n\n" + mcuUpdate;
                }
                buttonConfirm = DeviceStatus.DeviceLanguageDictionary["Confirm_String"] as string;

                OkCancelWindow applyWindow = new OkCancelWindow(mainWindow.Height, mainWindow.Width, OkCancelWindow.WindowId.ApplyWarning, applyTitle, applyComment, false)
                {
                    ButtonOk = { Content = buttonConfirm }
                };
                applyWindow.ShowDialog();

                if (applyWindow.Result == OkCancelWindow.ButtonId.OK)
                {
                    this.FWUpdateProcess(modelName, newFWVersion, newMCUVersion, upgradeUrl); 
                    button.IsEnabled = !button.IsEnabled;
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::ShowWindowToAskFWUpdate] Error: " + ex.ToString());
            }
        }
        /// <summary>
        /// The progress window is shown first. Without internet it goes to step 1. With internet it
        /// goes to step 2, the polling timer starts and the download runs on the thread pool
        /// without being awaited, so this returns at once. Exceptions here are swallowed.
        /// </summary>
        private void FWUpdateProcess(string modelName, string newFWVersion, string newMCUVersion, string upgradeUrl)
        {
            try
            {
                this.ShowEngineWindow();

                if (DisplayFWUpdateManager.IsInternetReady)
                {
                    if (this.engineWindow != null)
                    {
                        this.engineWindow.SetStepGrid(2);
                    }

                    UpdateTimerStart();
                    Task.Run(async () =>
                    {
                        await displayFWUpdateManager.DownloadFile(upgradeUrl);
                    });
                }
                else
                {
                    if (this.engineWindow != null)
                    {
                        this.engineWindow.SetStepGrid(1);
                    }
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Each call creates a new window and replaces the reference; its owner is the
        /// application's main window, not this one.
        /// </summary>
        private void ShowEngineWindow()
        {
            try
            {
                this.engineWindow = new EngineUpdateWindow(mainWindow.Height, mainWindow.Width, DownloadType.FWUpdate);
                this.engineWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                this.engineWindow.Owner = System.Windows.Application.Current.MainWindow;
                this.engineWindow.Show();
            }
            catch
            {

            }
        }
        /// <summary>
        /// Forwards to the progress window only when one has been created.
        /// </summary>
        public void SyncProgressBarMaxValue(double value)
        {
            if (this.engineWindow == null)
                return;

            this.engineWindow.SyncProgressBarMaxValue(value);
        }
        public void UpdateProgressBarUI(long progressBarValue)
        {
            if (this.engineWindow == null)
                return;

            engineWindow.UpdateProgressBarUI(progressBarValue);
        }
        /// <summary>
        /// Ticks every two seconds once UpdateTimerStart is called.
        /// </summary>
        public void SetupCheckUpgradeStatusProcedure()
        {
            this.updateTimer.Interval = TimeSpan.FromSeconds(2);
            this.updateTimer.Tick += RestartEngineProcess;
            
        }      
        /// <summary>
        /// Each tick starts a new thread that runs SetDownloadDone, which hands its check back to
        /// the UI thread.
        /// </summary>
        private void RestartEngineProcess(object sender, EventArgs e)
        {
            try
            {
                Thread th1 = new Thread(SetDownloadDone);
                th1.Start();
            }
            catch
            {

            }
        }
        public void UpdateTimerStart()
        {
            this.updateTimer.Start();
        }
        public void UpdateTimerStop()
        {
            this.updateTimer.Stop();
        }
        /// <summary>
        /// Call when download is complete, and then active apply
        /// </summary>
        public void SetDownloadDone()
        {
            // When IsUpdateDone is still false, nothing changes and the next tick checks again.
            // Once true, the timer is stopped, which ends the polling, and the progress window
            // moves to step 3.
            this.Dispatcher.Invoke(() =>
            {
                if (DisplayFWUpdateManager.IsUpdateDone)
                {
                    this.engineWindow.SetProgressBarString(false);
                    UpdateTimerStop();
                    this.engineWindow.SetStepGrid(3);
                }
            });
        }
        /// <summary>
        /// Confirms that the device details were saved; the window is owned by the application's
        /// main window and is not modal.
        /// </summary>
        private void PopupCompleteWindow()
        {
            string comment = DeviceStatus.DeviceLanguageDictionary["SaveDeviceData_String"] as string;

            CompleteWindow completeWindow = new CompleteWindow(false, false, "",
                this.mainWindow.Height, this.mainWindow.Width, comment, null)
            {
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner,
                Owner = System.Windows.Application.Current.MainWindow
            };
            completeWindow.Show();
        }
        public void ResetSize(double mainWidth, double mainHeight)
        {
            this.Width = mainWidth;
            this.Height = mainHeight;
        }
        public void SetLanguageAndStringUI()
        {
            // Copies the language code from DeviceStatus before merging the dictionary.
            currentLanguageCode = DeviceStatus.DeviceLanguageCode;
            SetLanguageDictionary();
        }
        private void SetLanguageDictionary()
        {
            // Each call appends the dictionary again. WPF searches merged dictionaries from last
            // to first, so the most recently added language wins.
            this.Resources.MergedDictionaries.Add(DeviceStatus.DeviceLanguageDictionary);
        }
        /// <summary>
        /// Only the indicator for the current theme follows isVisible, and the other two are always
        /// hidden. For a theme matching no branch, such as NONE, no indicator changes.
        /// </summary>
        public void SetLoadingStyle(bool isVisible)
        {
            if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
            {
                if (isVisible)
                {
                    this.Loading.Visibility = Visibility.Visible;
                }
                else
                {
                    this.Loading.Visibility = Visibility.Hidden;
                }
                this.STDLoading.Visibility = Visibility.Hidden;
                this.ProArtLoading.Visibility = Visibility.Hidden;              
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
            {
                if (isVisible)
                {
                    this.STDLoading.Visibility = Visibility.Visible;
                }
                else
                {
                    this.STDLoading.Visibility = Visibility.Hidden;
                }
                this.Loading.Visibility = Visibility.Hidden;
                this.ProArtLoading.Visibility = Visibility.Hidden;

            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
            {
                if (isVisible)
                {
                    this.ProArtLoading.Visibility = Visibility.Visible;
                }
                else
                {
                    this.ProArtLoading.Visibility = Visibility.Hidden;
                }
                this.Loading.Visibility = Visibility.Hidden;
                this.STDLoading.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Sets the title fonts and backgrounds for the current theme. Card borders are restyled
        /// only after the list exists, because this also runs from InitUI, before DeviceViewModels
        /// is created.
        /// </summary>
        public void SetThemeStyle()
        {
            currentPageTheme = DeviceStatus.DeviceTheme;
            if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
            {
                DeviceInfoLabel.FontFamily = new System.Windows.Media.FontFamily("SegoeUI");
                DeviceInfoLabel.FontWeight = FontWeights.Bold;
                TitleName.Foreground = new SolidColorBrush((System.Windows.Media.Color)(ColorConverter.ConvertFromString("#ffffff")));
                TitleGrid.Background = new SolidColorBrush((System.Windows.Media.Color)(ColorConverter.ConvertFromString("#000000")));
                System.Windows.Media.ImageBrush backImageBrush = new System.Windows.Media.ImageBrush();
                // The background image is loaded from an application resource by a relative pack
                // URI.
                BitmapFrame drawingBitmap = BitmapFrame.Create(System.Windows.Application.GetResourceStream(new Uri("UIContent/ROG/briveria_dwc_rog_bg_new_window@3x.png", UriKind.Relative)).Stream);
                backImageBrush.ImageSource = drawingBitmap;
                DeviceInfoMainGrid.Background = backImageBrush;
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
            {
                DeviceInfoLabel.FontFamily = new System.Windows.Media.FontFamily("SegoeUI");
                DeviceInfoLabel.FontWeight = FontWeights.Bold;
                DeviceInfoMainGrid.Background = new SolidColorBrush((System.Windows.Media.Color)(ColorConverter.ConvertFromString("#f1f3f7")));
                TitleGrid.Background = new SolidColorBrush((System.Windows.Media.Color)(ColorConverter.ConvertFromString("#ffffff")));
                TitleName.Foreground = new SolidColorBrush((System.Windows.Media.Color)(ColorConverter.ConvertFromString("#000000")));
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
            {
                DeviceInfoLabel.FontFamily = new System.Windows.Media.FontFamily("CenturyGothicPro");
                DeviceInfoLabel.FontWeight = FontWeights.Normal;
                DeviceInfoMainGrid.Background = new SolidColorBrush((System.Windows.Media.Color)(ColorConverter.ConvertFromString("#000000")));
                TitleGrid.Background = new SolidColorBrush((System.Windows.Media.Color)(ColorConverter.ConvertFromString("#7D17191e")));
                TitleName.Foreground = new SolidColorBrush((System.Windows.Media.Color)(ColorConverter.ConvertFromString("#ffffff")));
            }
            if (this.isDeviceListReady)
            {
                this.AdjustBorderItemsProperties();
            }
        }
        private void AdjustBorderItemsProperties()
        {
            // Sets the card image visibility, corner radius, background and border brush for the
            // current theme; these properties notify, so shown cards update immediately.
            foreach (var deviceViewModel in this.DeviceViewModels)
            {
                if(deviceViewModel is DeviceViewModel)
                {
                    DeviceViewModel viewModel = deviceViewModel as DeviceViewModel;

                    if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                    {
                        viewModel.ImageVisibility = System.Windows.Visibility.Visible;
                        viewModel.MainBorderCornerRadius = new System.Windows.CornerRadius(0, 0, 0,0);
                        ImageBrush backImageBrush = new ImageBrush();
                        BitmapFrame drawingBitmap = BitmapFrame.Create(System.Windows.Application.GetResourceStream(new Uri("UIContent/ROG/GamePlus_Card Background@3x.png", UriKind.Relative)).Stream);
                        backImageBrush.ImageSource = drawingBitmap;
                        viewModel.MainBorderBackground = backImageBrush;
                        viewModel.MainBorderBorderBrush = new SolidColorBrush((System.Windows.Media.Color)(ColorConverter.ConvertFromString("#212121")));
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                    {
                        viewModel.ImageVisibility = System.Windows.Visibility.Hidden;
                        viewModel.MainBorderCornerRadius = new System.Windows.CornerRadius(10, 10, 10, 10);
                        viewModel.MainBorderBackground = new SolidColorBrush((System.Windows.Media.Color)(ColorConverter.ConvertFromString("#ffffff")));
                        viewModel.MainBorderBorderBrush = new SolidColorBrush(System.Windows.Media.Colors.Transparent);
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                    {
                        viewModel.ImageVisibility = System.Windows.Visibility.Hidden;
                        viewModel.MainBorderCornerRadius = new System.Windows.CornerRadius(10, 10, 10, 10);
                        viewModel.MainBorderBackground = new SolidColorBrush((System.Windows.Media.Color)(ColorConverter.ConvertFromString("#000000")));
                        viewModel.MainBorderBorderBrush = new SolidColorBrush((System.Windows.Media.Color)(ColorConverter.ConvertFromString("#343842")));
                    }
                }
            }
        }
        private void bdrWindowTitle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left mouse button down, which holds inside this
            // MouseLeftButtonDown handler.
            this.DragMove();
        }
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Clears the flag that DeviceListGenerator set when the cards were first shown.
            DeviceStatus.isDeviceInfoWindowShow = false;
            this.Close();
        }
        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }
        /// <summary>
        /// Capturing the mouse lets the grip keep receiving moves after the pointer leaves it.
        /// </summary>
        private void Resize_Init(object sender, MouseButtonEventArgs e)
        {
            Rectangle senderRect = sender as Rectangle;
            if (senderRect != null)
            {
                ResizeInProcess = true;
                senderRect.CaptureMouse();
            }
        }
        private void Resize_End(object sender, MouseButtonEventArgs e)
        {
            Rectangle senderRect = sender as Rectangle;
            if (senderRect != null)
            {
                ResizeInProcess = false;
                senderRect.ReleaseMouseCapture();
            }
        }
        /// <summary>
        /// The window to resize comes from the grip's Tag, and the grip kind from its lowercase
        /// Name. Positions are relative to that window. For the top-left grip, a pointer at X 20
        /// gives 15 after the 5-pixel offset: Left moves right by 15 and a width of 1280 becomes
        /// 1265. Height is handled the same way from Y.
        /// </summary>
        private void Resizing_Form(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (ResizeInProcess)
            {
                Rectangle senderRect = sender as Rectangle;
                Window mainWindow = senderRect.Tag as Window;
                if (senderRect != null)
                {
                    double width = e.GetPosition(mainWindow).X;
                    double height = e.GetPosition(mainWindow).Y;
                    senderRect.CaptureMouse();
                    //sizebyleft
                    if (senderRect.Name.ToLower().Contains("topleftsizegrip"))
                    {
                        width -= 5;
                        mainWindow.Left += width;
                        width = mainWindow.Width - width;
                        height -= 5;
                        mainWindow.Top += height;
                        height = mainWindow.Height - height;
                        if (width > 0 && height > 0)
                        {
                            mainWindow.Width = width;
                            mainWindow.Height = height;
                        }
                    }
                    //sizebytop
                    if (senderRect.Name.ToLower().Contains("toprightsizegrip"))
                    {
                        height -= 5;
                        mainWindow.Top += height;
                        height = mainWindow.Height - height;
                        width += 5;
                        if (width > 0 && height > 0)
                        {
                            mainWindow.Height = height;
                            mainWindow.Width = width;
                        }
                    }
                    //sizebyleft
                    if (senderRect.Name.ToLower().Contains("bottomleftsizegrip"))
                    {
                        width -= 5;
                        mainWindow.Left += width;
                        width = mainWindow.Width - width;
                        height += 5;
                        if (width > 0 && height > 0)
                        {
                            mainWindow.Width = width;
                            mainWindow.Height = height;
                        }
                    }
                    //sizebyright
                    if (senderRect.Name.ToLower().Contains("bottomrightsizegrip"))
                    {
                        // Bottom-right grip: the height is kept at 0.6390 of the width, the ratio
                        // of the default 1280 by 818 size. A width of 1280 gives a height of about
                        // 817.9.
                        width += 5;
                        if (width > 0)
                        {
                            mainWindow.Width = width;
                            mainWindow.Height = mainWindow.Width * 0.6390;
                        }
                    }
                }
            }
        }
    }
}
