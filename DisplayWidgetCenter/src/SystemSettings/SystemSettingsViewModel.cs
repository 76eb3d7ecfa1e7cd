/*
 * Backs a settings page for a connected display and for the Windows desktop. Bindable properties
 * mirror HDR, power-saving mode, taskbar auto-hide, the Windows and app light/dark themes, the app
 * theme, the OSD language, the input source, volume, position-sensor readings and the app update
 * choice. Loaders such as PagePreNavigate read the monitor through VCPAPI, the registry and the
 * shell, and they set properties while _isLoading or _isInitializing is raised, so the setters
 * don't echo those values back. When the user changes a property, its setter calls an On… handler
 * that writes to the monitor, the registry or the user config. Slow device calls run on the thread
 * pool with a copied monitor handle, and property writes go back through the application
 * Dispatcher. Two DispatcherTimers drive a daily update check and a three-second sensor poll, and
 * the update, log-collection and power-mode flows show popups and act on their results.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Serilog;
using DisplayWidgetCenter.Pages.SystemSettings.Language;
using WPFLocalizeExtension.Engine;

namespace DisplayWidgetCenter.SystemSettings
{
    // The toolkit command the usings above name; DisplayWidgetCenter.RelayCommand would hide it.
    using RelayCommand = CommunityToolkit.Mvvm.Input.RelayCommand;
    /// <summary>
    /// The constructor hands this view model to AppUpdate through AppUpdate_Adapter.
    /// SyncProgressBarMaxValue and UpdateProgressBarUI pass progress values on to the update window
    /// while one is open.
    /// </summary>
    public class SystemSettingsViewModel : ObservableObject, IAppUpdateCallback
    {
        /// <summary>
        /// SetupUpdateTimer sets the interval and the Tick handler. SetTimerStatus and
        /// OnUpdateSelectionChanged start the timer only while Auto update (index 0) is selected.
        /// </summary>
        public DispatcherTimer UpdateTimer { get; } = new DispatcherTimer();

        /// <summary>
        /// _isInitializing stops combo-box and toggle setters from acting while code, not the user,
        /// sets them; it starts true, but RefreshComboTexts clears it during construction.
        /// _isLoading does the same during device-driven loads. The update, language, auto-launch
        /// and keyboard-sync setters check only _isInitializing.
        /// </summary>
        private bool _isInitializing = true;
        private bool _isLoading;

        /// <summary>
        /// Every monitor read and write goes through this VCP channel with _hMonitor. The handle is
        /// usually copied to a local first, so queued work targets the monitor that was current
        /// when it was queued.
        /// </summary>
        private readonly VCPAPI _vcpAPI = new VCPAPI();
        private readonly HDRInfo _getHDRInfo = new HDRInfo();
        private readonly LanguageManager _languageManager = new LanguageManager();
        private readonly UserConfigClass _userConfigClass = new UserConfigClass();
        private readonly AutoLaunchManager _autoLaunchManager = new AutoLaunchManager();
        private readonly MainWindow _mainWindow;

        private AppUpdate _appUpdate;
        private EngineUpdateWindow? _appUpdateWindow;

        /// <summary>
        /// Set by SetPresentMonitor before each page load; until then it is IntPtr.Zero.
        /// </summary>
        private IntPtr _hMonitor = IntPtr.Zero;
        /// <summary>
        /// Set by LoadHDRSupport. While false, GetSystemHDRStatus returns false without a device
        /// call and display-change events are ignored.
        /// </summary>
        private bool _localIsHDRNative;
        /// <summary>
        /// Last HDR state seen; a display-change event updates the UI only when the new reading
        /// differs from it.
        /// </summary>
        private bool _localIsHDROn;
        private bool _isSetThemeByModel;
        /// <summary>
        /// OnThemeSelectionChanged sets this to true when it restores a manual theme after the
        /// theme combo was disabled; this class only ever writes it.
        /// </summary>
        public static bool IsManualThemeSetBackFromLightBar = false;

        /// <summary>
        /// When true, OnThemeSelectionChanged skips its App Theme telemetry event.
        /// </summary>
        public bool IsSetThemeByModel
        {
            get => _isSetThemeByModel;
            set => SetProperty(ref _isSetThemeByModel, value);
        }

        // HDR/Power
        private bool _isHDREnabled = true;
        public bool IsHDREnabled
        {
            get => _isHDREnabled;
            set => SetProperty(ref _isHDREnabled, value);
        }

        private bool _isHDRChecked;
        /// <summary>
        /// SetProperty returns true only on a real change, so assigning the same value does
        /// nothing. During loads the guard keeps values read from the device from being written
        /// back through OnHDRChecked or OnHDRUnchecked.
        /// </summary>
        public bool IsHDRChecked
        {
            get => _isHDRChecked;
            set
            {
                if (SetProperty(ref _isHDRChecked, value))
                {
                    if (_isInitializing || _isLoading) return;
                    if (value) OnHDRChecked(); else OnHDRUnchecked();
                }
            }
        }

        // Position Sensor
        private bool _isPositionSensorSupported;
        public bool IsPositionSensorSupported
        {
            get => _isPositionSensorSupported;
            set => SetProperty(ref _isPositionSensorSupported, value);
        }

        /// <summary>
        /// Each position text reads "--" until the first successful sensor read replaces it.
        /// </summary>
        private string _currentTiltText = "--";
        public string CurrentTiltText
        {
            get => _currentTiltText;
            set => SetProperty(ref _currentTiltText, value);
        }

        private string _currentHeightText = "--";
        public string CurrentHeightText
        {
            get => _currentHeightText;
            set => SetProperty(ref _currentHeightText, value);
        }

        private string _currentDistanceText = "--";
        public string CurrentDistanceText
        {
            get => _currentDistanceText;
            set => SetProperty(ref _currentDistanceText, value);
        }

        private string _lastTiltText = "--";
        public string LastTiltText
        {
            get => _lastTiltText;
            set => SetProperty(ref _lastTiltText, value);
        }

        private string _lastHeightText = "--";
        public string LastHeightText
        {
            get => _lastHeightText;
            set => SetProperty(ref _lastHeightText, value);
        }

        private string _lastDistanceText = "--";
        public string LastDistanceText
        {
            get => _lastDistanceText;
            set => SetProperty(ref _lastDistanceText, value);
        }

        /// <summary>
        /// Interval and Tick are set in SetupPositionSensorPollTimer. LoadPositionSensorSupport,
        /// SetTimerStatus and StopPositionSensorPolling start and stop it.
        /// </summary>
        private readonly DispatcherTimer _positionSensorPollTimer = new DispatcherTimer();

        private bool _isAutoSyncHDREnabled = true;
        public bool IsAutoSyncHDREnabled
        {
            get => _isAutoSyncHDREnabled;
            set => SetProperty(ref _isAutoSyncHDREnabled, value);
        }

        private bool _isAutoSyncHDRChecked;
        public bool IsAutoSyncHDRChecked
        {
            get => _isAutoSyncHDRChecked;
            set => SetProperty(ref _isAutoSyncHDRChecked, value);
        }

        // Power mode
        private bool _isStdModeEnabled = true;
        public bool IsStdModeEnabled
        {
            get => _isStdModeEnabled;
            set => SetProperty(ref _isStdModeEnabled, value);
        }

        private bool _isPowerModeEnabled = true;
        public bool IsPowerModeEnabled
        {
            get => _isPowerModeEnabled;
            set => SetProperty(ref _isPowerModeEnabled, value);
        }

        private bool _isStdModeChecked = true;
        /// <summary>
        /// Only a change to true acts, so unchecking standard never writes to the monitor.
        /// OnPowerModeChecked and OnStdModeChecked each clear the other flag and rely on this rule
        /// so they don't call each other in a loop.
        /// </summary>
        public bool IsStdModeChecked
        {
            get => _isStdModeChecked;
            set
            {
                if (SetProperty(ref _isStdModeChecked, value))
                {
                    if (_isInitializing || _isLoading || !value) return;
                    OnStdModeChecked();
                }
            }
        }

        private bool _isPowerModeChecked;
        /// <summary>
        /// Same rule as the standard radio: only a change to true reaches OnPowerModeChecked, which
        /// may open the confirmation popup.
        /// </summary>
        public bool IsPowerModeChecked
        {
            get => _isPowerModeChecked;
            set
            {
                if (SetProperty(ref _isPowerModeChecked, value))
                {
                    if (_isInitializing || _isLoading || !value) return;
                    OnPowerModeChecked();
                }
            }
        }

        // Taskbar/Themes
        private bool _isAutoHideTaskBar;
        /// <summary>
        /// Both directions act here: checking calls OnAutoHideChecked and unchecking calls
        /// OnAutoHideUnchecked, each sending ABM_SETSTATE to the shell.
        /// </summary>
        public bool IsAutoHideTaskBar
        {
            get => _isAutoHideTaskBar;
            set
            {
                if (SetProperty(ref _isAutoHideTaskBar, value))
                {
                    if (_isInitializing || _isLoading) return;
                    if (value) OnAutoHideChecked(); else OnAutoHideUnchecked();
                }
            }
        }

        private bool _isWinLightTheme;
        /// <summary>
        /// Within each light/dark pair, only the button that becomes true writes the registry; the
        /// one that turns off causes no write.
        /// </summary>
        public bool IsWinLightTheme
        {
            get => _isWinLightTheme;
            set
            {
                if (SetProperty(ref _isWinLightTheme, value))
                {
                    if (_isInitializing || _isLoading || !value) return;
                    OnWinLightChecked();
                }
            }
        }

        private bool _isWinDarkTheme;
        public bool IsWinDarkTheme
        {
            get => _isWinDarkTheme;
            set
            {
                if (SetProperty(ref _isWinDarkTheme, value))
                {
                    if (_isInitializing || _isLoading || !value) return;
                    OnWinDarkChecked();
                }
            }
        }

        private bool _isAppLightTheme;
        public bool IsAppLightTheme
        {
            get => _isAppLightTheme;
            set
            {
                if (SetProperty(ref _isAppLightTheme, value))
                {
                    if (_isInitializing || _isLoading || !value) return;
                    OnAppLightChecked();
                }
            }
        }

        private bool _isAppDarkTheme;
        public bool IsAppDarkTheme
        {
            get => _isAppDarkTheme;
            set
            {
                if (SetProperty(ref _isAppDarkTheme, value))
                {
                    if (_isInitializing || _isLoading || !value) return;
                    OnAppDarkChecked();
                }
            }
        }

        // Power settings display
        private Visibility _powerSettingsVisibility;
        /// <summary>
        /// SetPowerSavingUI and SetPortablePowerSavingUI set this; LightBar devices and unsupported
        /// portables get Collapsed.
        /// </summary>
        public Visibility PowerSettingsVisibility
        {
            get => _powerSettingsVisibility;
            set => SetProperty(ref _powerSettingsVisibility, value);
        }

        private string _powerSettingsTitleText;
        public string PowerSettingsTitleText
        {
            get => _powerSettingsTitleText;
            set => SetProperty(ref _powerSettingsTitleText, value);
        }

        private string _powerSettingsDescriptText;
        public string PowerSettingsDescriptText
        {
            get => _powerSettingsDescriptText;
            set => SetProperty(ref _powerSettingsDescriptText, value);
        }

        private string _stdModeLabelText;
        public string StdModeLabelText
        {
            get => _stdModeLabelText;
            set => SetProperty(ref _stdModeLabelText, value);
        }

        private string _stdModeDescriptText;
        public string StdModeDescriptText
        {
            get => _stdModeDescriptText;
            set => SetProperty(ref _stdModeDescriptText, value);
        }

        private string _powerModeLabelText;
        public string PowerModeLabelText
        {
            get => _powerModeLabelText;
            set => SetProperty(ref _powerModeLabelText, value);
        }

        private string _powerModeDescriptText;
        public string PowerModeDescriptText
        {
            get => _powerModeDescriptText;
            set => SetProperty(ref _powerModeDescriptText, value);
        }

        /// <summary>
        /// While true, a power-mode check skips the confirmation popup and the device write.
        /// PagePreNavigate, SetHDRAndPowerMode, SetNormalPowerMode and both power handlers clear
        /// it.
        /// </summary>
        private bool _isPowerSettingsFirstInit = true;

        // Version
        private string _appVersionText = "";
        public string AppVersionText
        {
            get => _appVersionText;
            set => SetProperty(ref _appVersionText, value);
        }

        private string _newVersionText = "";
        public string NewVersionText
        {
            get => _newVersionText;
            set => SetProperty(ref _newVersionText, value);
        }

        private bool _isUpdateButtonEnabled;
        public bool IsUpdateButtonEnabled
        {
            get => _isUpdateButtonEnabled;
            set => SetProperty(ref _isUpdateButtonEnabled, value);
        }

        private Visibility _updateButtonVisibility = Visibility.Collapsed;
        public Visibility UpdateButtonVisibility
        {
            get => _updateButtonVisibility;
            set => SetProperty(ref _updateButtonVisibility, value);
        }

        private Visibility _newVersionVisibility = Visibility.Collapsed;
        public Visibility NewVersionVisibility
        {
            get => _newVersionVisibility;
            set => SetProperty(ref _newVersionVisibility, value);
        }

        private int _updateSelectedIndex = -1;
        /// <summary>
        /// Index 0 is Auto and 1 is Manual, matching the two UpdateItems built in
        /// RefreshComboTexts. -1 means not chosen yet, and SetSupportStatus then fills it from the
        /// user config.
        /// </summary>
        public int UpdateSelectedIndex
        {
            get => _updateSelectedIndex;
            set
            {
                if (SetProperty(ref _updateSelectedIndex, value))
                {
                    if (_isInitializing) return;
                    OnUpdateSelectionChanged(value);
                }
            }
        }

        private ObservableCollection<string> _updateItems = new ObservableCollection<string>();
        /// <summary>
        /// Rebuilt in the current language by RefreshComboTexts: entry 0 is auto update and entry 1
        /// is manual.
        /// </summary>
        public ObservableCollection<string> UpdateItems
        {
            get => _updateItems;
            set => SetProperty(ref _updateItems, value);
        }

        /// <summary>
        /// MapVcpLanguageToComboIndex returns positions in this 23-entry list (indexes 0 to 22), so
        /// reordering it changes which entry each device code selects.
        /// </summary>
        public ObservableCollection<string> LanguageItems { get; } = new ObservableCollection<string>
        {
            "English", "Français", "Deutsch", "Español", "Italiano", "Nederlands", "Русский", "Polski",
            "Čeština", "Hrvatski", "Magyar", "Română", "Português", "Türkçe", "简体中文", "繁體中文",
            "日本語", "한국어", "فارسی", "ไทย", "Українська", "Bahasa Indonesia", "Tiếng Việt"
        };

        private int _languageSelectedIndex;
        /// <summary>
        /// The device-driven loads set this with _isInitializing raised, so only user choices reach
        /// OnLanguageSelectionChanged.
        /// </summary>
        public int LanguageSelectedIndex
        {
            get => _languageSelectedIndex;
            set
            {
                if (SetProperty(ref _languageSelectedIndex, value))
                {
                    if (_isInitializing) return;
                    OnLanguageSelectionChanged(value);
                }
            }
        }

        private bool _isThemeComboEnabled = true;
        public bool IsThemeComboEnabled
        {
            get => _isThemeComboEnabled;
            set => SetProperty(ref _isThemeComboEnabled, value);
        }

        private bool _isAutoThemeChecked;
        /// <summary>
        /// Each of the four theme radios passes its own index (0 Auto, 1 ROG, 2 Standard, 3 ProArt)
        /// to OnThemeSelectionChanged and then raises ScrollToBottomRequested for the view.
        /// </summary>
        public bool IsAutoThemeChecked
        {
            get => _isAutoThemeChecked;
            set
            {
                if (SetProperty(ref _isAutoThemeChecked, value))
                {
                    if (_isInitializing || _isLoading || !value) return;
                    OnThemeSelectionChanged(0);
                    ScrollToBottomRequested?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        private bool _isROGThemeChecked;
        public bool IsROGThemeChecked
        {
            get => _isROGThemeChecked;
            set
            {
                if (SetProperty(ref _isROGThemeChecked, value))
                {
                    if (_isInitializing || _isLoading || !value) return;
                    OnThemeSelectionChanged(1);
                    ScrollToBottomRequested?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        private bool _isStandardThemeChecked;
        public bool IsStandardThemeChecked
        {
            get => _isStandardThemeChecked;
            set
            {
                if (SetProperty(ref _isStandardThemeChecked, value))
                {
                    if (_isInitializing || _isLoading || !value) return;
                    OnThemeSelectionChanged(2);
                    ScrollToBottomRequested?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        private bool _isProArtThemeChecked;
        public bool IsProArtThemeChecked
        {
            get => _isProArtThemeChecked;
            set
            {
                if (SetProperty(ref _isProArtThemeChecked, value))
                {
                    if (_isInitializing || _isLoading || !value) return;
                    OnThemeSelectionChanged(3);
                    ScrollToBottomRequested?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// There is one spinner per theme style. ShowCollectingSpinner shows at most the one
        /// matching DeviceStatus.DeviceTheme and hides the page content while it is up.
        /// </summary>
        private Visibility _isCollectingLogVisible = Visibility.Hidden;
        public Visibility IsCollectingLogVisible
        {
            get => _isCollectingLogVisible;
            set => SetProperty(ref _isCollectingLogVisible, value);
        }

        private Visibility _isCollectingLogSTDVisible = Visibility.Hidden;
        public Visibility IsCollectingLogSTDVisible
        {
            get => _isCollectingLogSTDVisible;
            set => SetProperty(ref _isCollectingLogSTDVisible, value);
        }

        private Visibility _isCollectingLogProArtVisible = Visibility.Hidden;
        public Visibility IsCollectingLogProArtVisible
        {
            get => _isCollectingLogProArtVisible;
            set => SetProperty(ref _isCollectingLogProArtVisible, value);
        }

        private Visibility _isPageContentVisible = Visibility.Visible;
        public Visibility IsPageContentVisible
        {
            get => _isPageContentVisible;
            set => SetProperty(ref _isPageContentVisible, value);
        }

        /// <summary>
        /// Dispatcher.Invoke lets this be called from any thread. If DeviceTheme is none of the
        /// three styles, no spinner appears, but the page content is still hidden until a call with
        /// false.
        /// </summary>
        private void ShowCollectingSpinner(bool isVisible)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (isVisible)
                {
                    IsCollectingLogVisible = DeviceStatus.DeviceTheme == ThemeStyle.ROG ? Visibility.Visible : Visibility.Hidden;
                    IsCollectingLogSTDVisible = DeviceStatus.DeviceTheme == ThemeStyle.Standard ? Visibility.Visible : Visibility.Hidden;
                    IsCollectingLogProArtVisible = DeviceStatus.DeviceTheme == ThemeStyle.ProArt ? Visibility.Visible : Visibility.Hidden;
                    IsPageContentVisible = Visibility.Hidden;
                }
                else
                {
                    IsCollectingLogVisible = Visibility.Hidden;
                    IsCollectingLogSTDVisible = Visibility.Hidden;
                    IsCollectingLogProArtVisible = Visibility.Hidden;
                    IsPageContentVisible = Visibility.Visible;
                }
            });
        }

        // Input Select
        public ObservableCollection<string> InputSelectItems { get; } = new ObservableCollection<string>();

        // VCP codes for dynamically loaded input sources
        private readonly List<uint> _inputSelectVcpCodes = new List<uint>();

        private int _inputSelectSelectedIndex = -1;
        /// <summary>
        /// Negative values are ignored, so a cleared or reset selection never switches the
        /// monitor's input.
        /// </summary>
        public int InputSelectSelectedIndex
        {
            get => _inputSelectSelectedIndex;
            set
            {
                if (SetProperty(ref _inputSelectSelectedIndex, value))
                {
                    if (_isInitializing || _isLoading || value < 0) return;
                    OnInputSelectChanged(value);
                }
            }
        }

        private Visibility _inputSelectVisibility = Visibility.Collapsed;
        public Visibility InputSelectVisibility
        {
            get => _inputSelectVisibility;
            set => SetProperty(ref _inputSelectVisibility, value);
        }

        // Volume
        private double _volumeValue = 50;
        /// <summary>
        /// Each change updates VolumeString with the value truncated toward zero, so 49.9 shows
        /// "49". Only VolumeMouseUpCommand writes the volume to the monitor.
        /// </summary>
        public double VolumeValue
        {
            get => _volumeValue;
            set
            {
                if (SetProperty(ref _volumeValue, value))
                {
                    VolumeString = ((int)value).ToString();
                }
            }
        }

        private string _volumeString = "50";
        public string VolumeString
        {
            get => _volumeString;
            set => SetProperty(ref _volumeString, value);
        }

        private bool _isVolumeEnabled;
        public bool IsVolumeEnabled
        {
            get => _isVolumeEnabled;
            set => SetProperty(ref _isVolumeEnabled, value);
        }

        private Visibility _volumeVisibility = Visibility.Collapsed;
        public Visibility VolumeVisibility
        {
            get => _volumeVisibility;
            set => SetProperty(ref _volumeVisibility, value);
        }

        private bool _isAutoLaunchChecked;
        /// <summary>
        /// The constructor writes the backing field directly, so loading the saved value doesn't
        /// call OnAutoLaunchChanged.
        /// </summary>
        public bool IsAutoLaunchChecked
        {
            get => _isAutoLaunchChecked;
            set
            {
                if (SetProperty(ref _isAutoLaunchChecked, value))
                {
                    if (_isInitializing) return;
                    OnAutoLaunchChanged(value);
                }
            }
        }

        private bool _isKeyboardBrightnessSyncChecked;
        /// <summary>
        /// Like auto-launch, the saved value is loaded straight into the field; later user changes
        /// start or stop the sync manager and persist the choice.
        /// </summary>
        public bool IsKeyboardBrightnessSyncChecked
        {
            get => _isKeyboardBrightnessSyncChecked;
            set
            {
                if (SetProperty(ref _isKeyboardBrightnessSyncChecked, value))
                {
                    if (_isInitializing) return;
                    OnKeyboardBrightnessSyncChanged(value);
                }
            }
        }

        /// <summary>
        /// Raised after a theme radio or a language change; the view does the scrolling.
        /// </summary>
        public event EventHandler? ScrollToBottomRequested;

        /// <summary>
        /// _appUpdate must exist before EnsureVersionCheckedAsync runs. RefreshComboTexts fills
        /// UpdateItems and picks the first update index. The saved auto-launch and keyboard-sync
        /// choices go into the backing fields so their setters' side effects are skipped, and
        /// keyboard sync is started directly instead. The version check at the end is not awaited.
        /// </summary>
        public SystemSettingsViewModel(MainWindow mainWindow)
        {
            _mainWindow = mainWindow;
            _appUpdate = new AppUpdate_Adapter(this);
            SetupUpdateTimer();
            SetupPositionSensorPollTimer();
            RefreshComboTexts();
            _isAutoLaunchChecked = UserVariables.UIsEnableLauncher;
            _isKeyboardBrightnessSyncChecked = UserVariables.UIsKeyboardBrightnessSyncEnable;
            if (_isKeyboardBrightnessSyncChecked)
                KeyboardBrightnessSyncManager.Instance.Start();

            // Listen for global culture changes to refresh all UI texts
            LocalizeDictionary.Instance.PropertyChanged += OnGlobalCultureChanged;

            // Listen for external HDR/display changes (e.g. user toggles HDR in Windows Display Settings)
            Microsoft.Win32.SystemEvents.DisplaySettingsChanged += OnWindowsDisplaySettingsChanged;

            _ = EnsureVersionCheckedAsync();
        }

        /// <summary>
        /// Ignored unless LoadHDRSupport found native HDR. The HDR read runs on the thread pool,
        /// and nothing happens when the state matches _localIsHDROn. Any exception is logged.
        /// </summary>
        private void OnWindowsDisplaySettingsChanged(object? sender, EventArgs e)
        {
            if (!_localIsHDRNative) return;

            // Run on thread pool to avoid blocking the UI thread
            System.Threading.ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    bool newHdrOn = GetSystemHDRStatus();
                    if (newHdrOn == _localIsHDROn) return; // no change

                    _localIsHDROn = newHdrOn;
                    // An external HDR change marks DisplayVariables.IsAutoSyncHDR true before the
                    // UI is updated.
                    DisplayVariables.IsAutoSyncHDR = true;

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // IsHDRChecked is set with _isLoading raised, so the change is shown
                        // without OnHDRChecked writing HDR back. LoadPowerSavingState then enables
                        // or locks the power radios to match.
                        _isLoading = true;
                        IsHDRChecked = newHdrOn;
                        _isLoading = false;
                        LoadPowerSavingState();
                    });
                }
                catch (Exception ex)
                {
                    Log.Error("[SystemSettingsViewModel::OnWindowsDisplaySettingsChanged] " + ex.ToString());
                }
            });
        }

        /// <summary>
        /// Changes to other LocalizeDictionary properties are ignored. The combo and power texts
        /// are rebuilt through Dispatcher.Invoke.
        /// </summary>
        private void OnGlobalCultureChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(LocalizeDictionary.Instance.Culture))
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    RefreshComboTexts();
                    RefreshPowerModeTexts(DeviceStatus.Series);
                });
            }
        }

        private void SetupUpdateTimer()
        {
            // 86400 seconds is one day, so the timer ticks once a day while it runs.
            UpdateTimer.Interval = TimeSpan.FromSeconds(86400);
            UpdateTimer.Tick += AutoCheckUpdate;
        }

        private void SetupPositionSensorPollTimer()
        {
            // Polls every three seconds. Each tick queues the VCP reads on the thread pool, and
            // LoadPositionSensorCurrentValues sends its text updates back through the Dispatcher.
            _positionSensorPollTimer.Interval = TimeSpan.FromSeconds(3);
            _positionSensorPollTimer.Tick += PositionSensorPollTimer_Tick;
        }

        private void PositionSensorPollTimer_Tick(object? sender, EventArgs e)
        {
            // Ticks that arrive after the sensor is reported unsupported do nothing.
            if (!IsPositionSensorSupported) return;
            System.Threading.ThreadPool.QueueUserWorkItem(_ => LoadPositionSensorCurrentValues());
        }

        // 讓上層把 native HWND / monitor 傳進來
        public void SetPresentMonitor(IntPtr monitor) => _hMonitor = monitor;

        /// <summary>
        /// Restores the saved theme at startup; a negative UThemeIndex means nothing is saved, and
        /// the method does nothing. The radio flags are set without calling
        /// OnThemeSelectionChanged. A style is applied here only for a manual choice (ThemeByModel
        /// false), where indexes 1 to 3 pick ROG, Standard or ProArt; index 0 with Auto off leaves
        /// DeviceTheme unchanged before SetAllThemeStyle.
        /// </summary>
        public void InitialThemeMode()
        {
            if (UserVariables.UThemeIndex >= 0)
            {
                MainWindow.ThemeByModel = UserVariables.UAutoTheme;
                SetThemeCheckedFlag(UserVariables.UThemeIndex);
                if (!MainWindow.ThemeByModel)
                {
                    switch (UserVariables.UThemeIndex)
                    {
                        case 1: DeviceStatus.DeviceTheme = ThemeStyle.ROG; break;
                        case 2: DeviceStatus.DeviceTheme = ThemeStyle.Standard; break;
                        case 3: DeviceStatus.DeviceTheme = ThemeStyle.ProArt; break;
                    }
                    _mainWindow.SetAllThemeStyle();
                }
            }
        }

        /// <summary>
        /// The update timer runs only when enabled and Auto (index 0) is selected. The sensor poll
        /// runs only when enabled and the sensor is supported. Passing false stops both.
        /// </summary>
        public void SetTimerStatus(bool isEnable)
        {
            if (isEnable && UpdateSelectedIndex == 0)
                UpdateTimer.Start();
            else
                UpdateTimer.Stop();

            if (isEnable && IsPositionSensorSupported)
                _positionSensorPollTimer.Start();
            else
                _positionSensorPollTimer.Stop();
        }

        /// <summary>
        /// For a supported device, an unset update index is filled from the config with
        /// _isInitializing raised, so OnUpdateSelectionChanged doesn't run, and the OSD language is
        /// read. For an unsupported device, standard is checked and the power and HDR controls are
        /// disabled. IsStdModeChecked is set there without either guard, so a change to true still
        /// runs OnStdModeChecked.
        /// </summary>
        public void SetSupportStatus(bool isSupport)
        {
            if (isSupport)
            {
                if (UpdateSelectedIndex < 0)
                {
                    _isInitializing = true;
                    UpdateSelectedIndex = GetUpdateComboIndex();
                    _isInitializing = false;
                }
                LoadLanguageFromDevice();
            }
            else
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    IsStdModeChecked = true;
                    IsStdModeEnabled = false;
                    IsPowerModeEnabled = false;
                    IsHDREnabled = false;
                });
            }
        }

        /// <summary>
        /// Called before the page is shown for a monitor. The handle is stored first because every
        /// loader reads _hMonitor. RefreshPowerSavingStateFromDevice must run before
        /// LoadPowerSavingState, which reads the DisplayVariables.IsPowerSavingMode value it
        /// refreshes. _isPowerSettingsFirstInit is cleared afterwards, so a later switch to power
        /// saving shows the popup. A null or blank inputSource hides the input selector.
        /// </summary>
        public void PagePreNavigate(IntPtr displayPtr, string inputSource = "")
        {
            _inputSourceStr = inputSource ?? "";
            SetPresentMonitor(displayPtr);
            LoadLanguageFromDevice();
            RefreshComboTexts();
            _isLoading = true;
            LoadHDRSupport();
            LoadBackgroundColor();
            LoadTaskBar();
            LoadPositionSensorSupport();
            SetPortablePowerSavingVisibilityFor();
            _isLoading = false;
            RefreshPowerSavingStateFromDevice();
            LoadPowerSavingState();
            _isPowerSettingsFirstInit = false;
            _ = EnsureVersionCheckedAsync();
            LoadInputSelect();
            LoadVolume();
        }

        /// <summary>
        /// Used after a language change: rebuilds the combo and power texts for the current series
        /// and redraws the version texts.
        /// </summary>
        public void SetLanguageAndStringUI()
        {
            RefreshComboTexts();
            RefreshPowerModeTexts(DeviceStatus.Series);
            _ = EnsureVersionCheckedAsync();
        }

        public void LoadLanguage()
        {
            LoadLanguageFromDevice();
        }

        /// <summary>
        /// Unlike the radio setters, this applies the theme whatever the guard flags say and raises
        /// no scroll request.
        /// </summary>
        public void SetThemeIndex(int index)
        {
            SetThemeCheckedFlag(index);
            OnThemeSelectionChanged(index);
        }

        /// <summary>
        /// Mirrors a state change reported from elsewhere: mode 0 is HDR, mode 1 is power saving,
        /// and any other mode only clears _isPowerSettingsFirstInit. Every property write happens
        /// with _isLoading raised, so no handler writes to the monitor or opens the popup. Turning
        /// HDR on locks the radios to standard, except on ProArt; turning it off re-enables both.
        /// </summary>
        public void SetHDRAndPowerMode(uint mode, bool isEnable)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                _isLoading = true;
                if (mode == 0) // HDR
                {
                    Log.Information("[SystemSettingsViewModel::SetHDRAndPowerMode] HDR: " + isEnable);
                    IsHDRChecked = isEnable;
                    if (isEnable && DeviceStatus.Series != ProductLine.ProArt)
                    {
                        IsStdModeChecked = true;
                        IsStdModeEnabled = false;
                        IsPowerModeEnabled = false;
                    }
                    else if (!isEnable)
                    {
                        IsStdModeChecked = true;
                        IsStdModeEnabled = true;
                        IsPowerModeEnabled = true;
                    }
                }
                else if (mode == 1) // Power Setting
                {
                    Log.Information("[SystemSettingsViewModel::SetHDRAndPowerMode] Power: " + isEnable);
                    if (isEnable)
                    {
                        IsStdModeChecked = false;
                        IsStdModeEnabled = true;
                        IsPowerModeChecked = true;
                        IsPowerModeEnabled = true;
                    }
                    else
                    {
                        IsStdModeChecked = true;
                        IsStdModeEnabled = true;
                        IsPowerModeChecked = false;
                        IsPowerModeEnabled = true;
                    }
                }
                _isLoading = false;
                _isPowerSettingsFirstInit = false;
            });
        }

        /// <summary>
        /// The radios are updated under _isLoading. Then 0 (normal) or 1 (power saving) is written
        /// to the monitor on the calling thread, and the state is recorded in DisplayVariables.
        /// </summary>
        public void SetNormalPowerMode(bool isNormal)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                _isLoading = true;
                if (isNormal) IsStdModeChecked = true;
                else IsPowerModeChecked = true;
                _isLoading = false;
                _isPowerSettingsFirstInit = false;
            });
            _vcpAPI.SetPowerSaving(_hMonitor, (uint)(isNormal ? 0 : 1), true);
            DisplayVariables.IsPowerSavingMode = !isNormal;
        }

        /// <summary>
        /// LightBar hides the power section; every other series shows it with the texts for its
        /// series.
        /// </summary>
        public void SetPowerSavingUI(ProductLine deviceSeries)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (deviceSeries == ProductLine.LightBar)
                {
                    PowerSettingsVisibility = Visibility.Collapsed;
                }
                else
                {
                    PowerSettingsVisibility = Visibility.Visible;
                    RefreshPowerModeTexts(deviceSeries);
                }
            });
        }

        /// <summary>
        /// Portable devices always get the MainStream-style texts when the section is shown.
        /// </summary>
        public void SetPortablePowerSavingUI(bool isShow)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                PowerSettingsVisibility = isShow ? Visibility.Visible : Visibility.Collapsed;
                if (isShow) RefreshPowerModeTexts(ProductLine.Portable);
            });
        }

        #region HDR/Power logic

        /// <summary>
        /// HDR counts as native only when PowerStatus reports Online and
        /// DisplayVariables.IsHDRNative is set; otherwise the toggle is disabled and shown off. The
        /// checked state is written under _isLoading, so reading it doesn't call
        /// SetDeviceHDRStatus.
        /// </summary>
        public void LoadHDRSupport()
        {
            PowerStatus powerStatus = new PowerStatus();
            PowerStatus.PowerLineStatus lineStatus = powerStatus.powerLineStatus;
            DisplayVariables.IsAutoSyncHDR = true;

            bool isNative = lineStatus == PowerStatus.PowerLineStatus.Online && DisplayVariables.IsHDRNative;
            _localIsHDRNative = isNative;

            if (isNative)
            {
                bool hdrOn = GetSystemHDRStatus();
                _localIsHDROn = hdrOn;

                Application.Current.Dispatcher.Invoke(() =>
                {
                    IsHDREnabled = true;
                    _isLoading = true;
                    IsHDRChecked = hdrOn;
                    _isLoading = false;
                    Log.Information("[SystemSettingsViewModel::LoadHDRSupport] HDR=" + hdrOn);
                });
            }
            else
            {
                _localIsHDROn = false;
                Application.Current.Dispatcher.Invoke(() =>
                {
                    IsHDREnabled = false;
                    _isLoading = true;
                    IsHDRChecked = false;
                    _isLoading = false;
                });
            }
        }

        public void StopPositionSensorPolling()
        {
            _positionSensorPollTimer.Stop();
        }

        /// <summary>
        /// The first reads run synchronously on the caller's thread. Later refreshes come from the
        /// poll timer on the thread pool.
        /// </summary>
        public void LoadPositionSensorSupport()
        {
            bool isSupported = DisplayVariables.IsSupportPositionSensor;

            Application.Current.Dispatcher.Invoke(() => { IsPositionSensorSupported = isSupported; });

            if (isSupported)
            {
                LoadPositionSensorCurrentValues();
                LoadPositionSensorLastSaveValues();
                _positionSensorPollTimer.Start();
            }
            else
            {
                _positionSensorPollTimer.Stop();
            }
        }

        /// <summary>
        /// Tilt is shown in whole degrees. Height and distance are divided by 10 and shown with one
        /// decimal, so a height of 425 becomes "42.5 cm". InvariantCulture keeps '.' as the
        /// separator in every UI language. An exception is logged and leaves the previous texts in
        /// place.
        /// </summary>
        private void LoadPositionSensorCurrentValues()
        {
            try
            {
                // A local copy, so all three reads target the same monitor even if
                // SetPresentMonitor runs meanwhile.
                IntPtr capturedHandle = _hMonitor;
                int currentTilt = 0;
                int currentTiltMax = 0;
                uint currentHeight = 0;
                uint currentHeightMax = 0;
                uint currentDistance = 0;
                uint currentDistanceMax = 0;

                _vcpAPI.GetPositionSensorTilt(capturedHandle, out currentTilt, out currentTiltMax);
                _vcpAPI.GetPositionSensorHeight(capturedHandle, ref currentHeight, ref currentHeightMax);
                _vcpAPI.GetPositionSensorDistance(capturedHandle, ref currentDistance, ref currentDistanceMax);

                Application.Current.Dispatcher.Invoke(() =>
                {
                    CurrentTiltText = currentTilt + "°";
                    CurrentHeightText = ((double)currentHeight / 10).ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + " cm";
                    CurrentDistanceText = ((double)currentDistance / 10).ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + " cm";
                });
            }
            catch (Exception ex)
            {
                Log.Error("[SystemSettingsViewModel::LoadPositionSensorCurrentValues] " + ex.ToString());
            }
        }

        /// <summary>
        /// Same formatting as the current values, applied to the values the monitor last stored
        /// through SaveCommand.
        /// </summary>
        private void LoadPositionSensorLastSaveValues()
        {
            try
            {
                IntPtr capturedHandle = _hMonitor;
                int lastTilt = 0;
                int lastTiltMax = 0;
                uint lastHeight = 0;
                uint lastHeightMax = 0;
                uint lastDistance = 0;
                uint lastDistanceMax = 0;

                _vcpAPI.GetLastPositionSensorTilt(capturedHandle, out lastTilt, out lastTiltMax);
                _vcpAPI.GetLastPositionSensorHeight(capturedHandle, ref lastHeight, ref lastHeightMax);
                _vcpAPI.GetLastPositionSensorDistance(capturedHandle, ref lastDistance, ref lastDistanceMax);

                Application.Current.Dispatcher.Invoke(() =>
                {
                    LastTiltText = lastTilt + "°";
                    LastHeightText = ((double)lastHeight / 10).ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + " cm";
                    LastDistanceText = ((double)lastDistance / 10).ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + " cm";
                });
            }
            catch (Exception ex)
            {
                Log.Error("[SystemSettingsViewModel::LoadPositionSensorLastSaveValues] " + ex.ToString());
            }
        }

        /// <summary>
        /// Returns false without a device call unless HDR is native. Outside ProArt, a Windows
        /// HDR-on status is turned into off when the monitor's own HDR mode reads 0. Any other
        /// mode, including the 254 that GetAdvanceHDRMode can return, leaves it on.
        /// </summary>
        private bool GetSystemHDRStatus()
        {
            bool isNativeHDR = false;
            if (_localIsHDRNative)
                isNativeHDR = _getHDRInfo.CheckDeviceHDRStatus(DeviceStatus.DeviceName);
            else
                return false;

            if (isNativeHDR && DeviceStatus.Series != ProductLine.ProArt && GetAdvanceHDRMode() == 0)
                isNativeHDR = false;

            return isNativeHDR;
        }

        /// <summary>
        /// Tries the VCP read up to four times (i from 0 to 3), sleeping
        /// MainWindow.PresentMonitor.Delay_Time before each retry; a failed read leaves the zeros.
        /// A 254 in either value, or a max of 0, gives 254; otherwise the current mode is returned.
        /// For example, after four failures the max is still 0, so the result is 254.
        /// </summary>
        private uint GetAdvanceHDRMode()
        {
            uint hdrMode = 0;
            uint maxHDRMode = 0;
            const int maxRetries = 3;

            for (int i = 0; i <= maxRetries; i++)
            {
                if (i > 0) System.Threading.Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                if (_vcpAPI.GetHDR(_hMonitor, ref hdrMode, ref maxHDRMode, DisplayVariables.IsNewVCP))
                    break;
            }

            if (hdrMode == 254 || maxHDRMode == 254 || maxHDRMode == 0)
                return 254;

            return hdrMode;
        }

        /// <summary>
        /// Outside ProArt, turning HDR on forces standard and disables both power radios. If
        /// standard was unchecked, setting it here runs OnStdModeChecked and its device write. Then
        /// HDR is turned on for DeviceStatus.DeviceName, the cached state is updated and a
        /// telemetry count is sent.
        /// </summary>
        private void OnHDRChecked()
        {
            if (DeviceStatus.Series != ProductLine.ProArt)
            {
                IsStdModeChecked = true;
                IsStdModeEnabled = false;
                IsPowerModeEnabled = false;
            }
            _getHDRInfo.SetDeviceHDRStatus(1, DeviceStatus.DeviceName);
            _localIsHDROn = true;
            Log.Information("[SystemSettingsViewModel] HDR Enabled");
            AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries,
                CloudEventName.CloudEventModelName, "Windows- HDR", "ON", "", 1);
        }

        /// <summary>
        /// Re-enables both power radios without changing which one is checked, then turns HDR off
        /// for the device.
        /// </summary>
        private void OnHDRUnchecked()
        {
            IsStdModeEnabled = true;
            IsPowerModeEnabled = true;
            _getHDRInfo.SetDeviceHDRStatus(0, DeviceStatus.DeviceName);
            _localIsHDROn = false;
            Log.Information("[SystemSettingsViewModel] HDR Disabled");
            AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries,
                CloudEventName.CloudEventModelName, "Windows- HDR", "OFF", "", 1);
        }

        /// <summary>
        /// A missing registry value reads as -1, so only an explicit 0 shows dark and anything else
        /// shows light. Both pairs are set under _isLoading, so the registry isn't rewritten.
        /// </summary>
        private void LoadBackgroundColor()
        {
            int res = (int)(Microsoft.Win32.Registry.GetValue(
                "HKEY_CURRENT_USER\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Themes\\Personalize",
                "SystemUsesLightTheme", -1) ?? -1);
            Application.Current.Dispatcher.Invoke(() =>
            {
                _isLoading = true;
                IsWinDarkTheme = (res == 0);
                IsWinLightTheme = !IsWinDarkTheme;

                res = (int)(Microsoft.Win32.Registry.GetValue(
                    "HKEY_CURRENT_USER\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Themes\\Personalize",
                    "AppsUseLightTheme", -1) ?? -1);
                IsAppDarkTheme = (res == 0);
                IsAppLightTheme = !IsAppDarkTheme;
                _isLoading = false;
            });
        }

        /// <summary>
        /// Win32 shell call, used here with ABM_GETSTATE to read the taskbar's auto-hide state and
        /// with ABM_SETSTATE to change it.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("shell32.dll")]
        private static extern IntPtr SHAppBarMessage(int dwMessage, ref APPBARDATA pData);

        /// <summary>
        /// Fields follow the native APPBARDATA layout that is passed by reference to
        /// SHAppBarMessage. For ABM_SETSTATE, lParam carries the new state.
        /// </summary>
        private struct APPBARDATA
        {
            public int cbSize;
            public IntPtr hWnd;
            public uint uCallbackMessage;
            public uint uEdge;
            public System.Drawing.Rectangle rc;
            public int lParam;
        }

        /// <summary>
        /// Shell message ids for reading and setting the taskbar state.
        /// </summary>
        private const int ABM_GETSTATE = 0x00000004;
        private const int ABM_SETSTATE = 0x0000000a;

        /// <summary>
        /// Only a state of exactly 1 counts as auto-hide. The toggle is set under _isLoading, so
        /// reading it sends no ABM_SETSTATE.
        /// </summary>
        private void LoadTaskBar()
        {
            APPBARDATA abd = new APPBARDATA();
            uint res = (uint)SHAppBarMessage(ABM_GETSTATE, ref abd);
            Application.Current.Dispatcher.Invoke(() =>
            {
                _isLoading = true;
                IsAutoHideTaskBar = (res == 1);
                _isLoading = false;
            });
        }

        /// <summary>
        /// Skipped for NONE, LightBar and Glasses. DisplayVariables.IsPowerSavingMode changes only
        /// when the read succeeds: mode 1 means power saving and any other value means standard. A
        /// failed read keeps the old value.
        /// </summary>
        private void RefreshPowerSavingStateFromDevice()
        {
            if (DeviceStatus.Series == ProductLine.NONE ||
                DeviceStatus.Series == ProductLine.LightBar ||
                DeviceStatus.Series == ProductLine.Glasses) return;

            try
            {
                uint powSavingMode = 0;
                uint powSavingModeMax = 0;
                if (_vcpAPI.GetPowerSaving(_hMonitor, ref powSavingMode, ref powSavingModeMax, true))
                {
                    DisplayVariables.IsPowerSavingMode = powSavingMode == 1;
                }
            }
            catch
            {
                Log.Error("[SystemSettingsViewModel] RefreshPowerSavingStateFromDevice crashed");
            }
        }

        /// <summary>
        /// Portable only. The section is shown when neither value reads 254 and the max is exactly
        /// 1 (at most 1 and not 0). A max of 1 with mode 0 shows it; a max of 2 hides it.
        /// </summary>
        private void SetPortablePowerSavingVisibilityFor()
        {
            try
            {
                if (DeviceStatus.Series != ProductLine.Portable) return;

                uint powSavingMode = 0, powSavingModeMax = 0;
                // The success flag isn't checked, so a failed read leaves both values at 0, and
                // the zero max hides the section.
                _vcpAPI.GetPowerSaving(_hMonitor, ref powSavingMode, ref powSavingModeMax, DisplayVariables.IsNewVCP);

                bool isSupport = powSavingMode != 254 && powSavingModeMax != 254 &&
                                 powSavingModeMax <= 1 && powSavingModeMax != 0;

                SetPortablePowerSavingUI(isSupport);
            }
            catch
            {
                Log.Error("[SystemSettingsViewModel] SetPortablePowerSavingVisibilityFor crashed");
            }
        }

        // ---- Input Select ----

        private string _inputSourceStr = "";

        /// <summary>
        /// Builds the input selector from _inputSourceStr, a space-separated list of hex VCP codes.
        /// Unknown codes and parts that don't parse are dropped, and the list follows the order of
        /// masterCodes, not the input: "13 11 zz" gives HDMI 1, then HDMI 3. If nothing is left,
        /// the selector is hidden.
        /// </summary>
        private void LoadInputSelect()
        {
            try
            {
                if (string.IsNullOrWhiteSpace(_inputSourceStr))
                {
                    Application.Current.Dispatcher.Invoke(() =>
                        InputSelectVisibility = Visibility.Collapsed);
                    return;
                }

                // Parse space-separated hex values e.g. "11 12 13"
                var hexSet = new HashSet<uint>();
                foreach (var part in _inputSourceStr.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    // NumberStyles.HexNumber reads "11" as 0x11 (17), not as eleven.
                    if (uint.TryParse(part, System.Globalization.NumberStyles.HexNumber, null, out uint val))
                        hexSet.Add(val);
                }
                if (hexSet.Count == 0)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                        InputSelectVisibility = Visibility.Collapsed);
                    return;
                }

                // Master lookup table of VCP 0x60 input source names
                uint[] masterCodes = {
                    0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0A,
                    0x0B, 0x0C, 0x0D, 0x0E, 0x0F, 0x10,
                    0x11, 0x12, 0x13, 0x14, 0x15, 0x16, 0x17, 0x18,
                    0x1A, 0x1B, 0x1C, 0x1D, 0x1E, 0x1F
                };
                // Parallel to masterCodes. Both hold 30 entries, and the name at position i labels
                // the code at position i, so a new code needs its name at the same position.
                string[] masterNames = {
                    "VGA 1", "VGA 2", "DVI 1", "DVI 2",
                    "Composite 1", "Composite 2", "S-video 1", "S-video 2",
                    "Tuner 1", "Tuner 2", "Tuner 3",
                    "Component 1", "Component 2", "Component 3",
                    "DisplayPort 1", "DisplayPort 2",
                    "HDMI 1", "HDMI 2", "HDMI 3", "HDMI 4",
                    "Thunderbolt 1", "Thunderbolt 2", "Thunderbolt 3", "Thunderbolt 4",
                    "USB Type-C 1", "USB Type-C 2", "USB Type-C 3", "USB Type-C 4",
                    "SDI 1", "SDI 2"
                };

                // Match parsed hex values against master table
                var matchedNames = new List<string>();
                var matchedCodes = new List<uint>();
                for (int i = 0; i < masterCodes.Length; i++)
                {
                    if (hexSet.Contains(masterCodes[i]))
                    {
                        matchedNames.Add(masterNames[i]);
                        matchedCodes.Add(masterCodes[i]);
                    }
                }

                if (matchedNames.Count == 0)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                        InputSelectVisibility = Visibility.Collapsed);
                    return;
                }

                // Read current value
                uint current = 0, max = 0;
                bool ok = false;
                // Up to four attempts to read the active input, with Delay_Time between them. If
                // every attempt fails, or the active code isn't in the matched list, the first
                // entry is selected.
                for (int i = 0; i <= 3; i++)
                {
                    if (i > 0) System.Threading.Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                    if (_vcpAPI.GetInputSource(_hMonitor, ref current, ref max))
                    { ok = true; break; }
                }

                int selectedIdx = 0;
                if (ok)
                {
                    for (int i = 0; i < matchedCodes.Count; i++)
                    {
                        if (matchedCodes[i] == current)
                        { selectedIdx = i; break; }
                    }
                }
                // If not found in list, default to index 0

                Application.Current.Dispatcher.Invoke(() =>
                {
                    // With _isLoading raised, setting the index doesn't make OnInputSelectChanged
                    // switch the input. _inputSelectVcpCodes is rebuilt in step with
                    // InputSelectItems, so an index valid in one is valid in the other.
                    _isLoading = true;
                    InputSelectItems.Clear();
                    _inputSelectVcpCodes.Clear();
                    for (int i = 0; i < matchedNames.Count; i++)
                    {
                        InputSelectItems.Add(matchedNames[i]);
                        _inputSelectVcpCodes.Add(matchedCodes[i]);
                    }
                    InputSelectSelectedIndex = selectedIdx;
                    InputSelectVisibility = Visibility.Visible;
                    _isLoading = false;
                });
            }
            catch
            {
                Log.Error("[SystemSettingsViewModel] LoadInputSelect crashed");
            }
        }

        /// <summary>
        /// Out-of-range indexes are ignored. The code and the handle are copied before queuing, so
        /// the thread-pool write uses the values current at selection time.
        /// </summary>
        private void OnInputSelectChanged(int index)
        {
            if (index < 0 || index >= _inputSelectVcpCodes.Count) return;
            uint code = _inputSelectVcpCodes[index];
            IntPtr monitor = _hMonitor;
            System.Threading.ThreadPool.QueueUserWorkItem(_ => _vcpAPI.SetInputSource(monitor, code));
        }

        // ---- Volume ----

        private void LoadVolume()
        {
            // Up to four reads, with Delay_Time before each retry. The slider is hidden when every
            // read fails or the max reads 0 or 254. Otherwise it is shown with the current value,
            // set under _isLoading.
            try
            {
                uint current = 0, max = 0;
                bool ok = false;
                for (int i = 0; i <= 3; i++)
                {
                    if (i > 0) System.Threading.Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                    if (_vcpAPI.GetAudioVolume(_hMonitor, ref current, ref max))
                    { ok = true; break; }
                }

                if (!ok || max == 0 || max == 254)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                        VolumeVisibility = Visibility.Collapsed);
                    return;
                }

                Application.Current.Dispatcher.Invoke(() =>
                {
                    _isLoading = true;
                    VolumeValue = current;
                    IsVolumeEnabled = true;
                    VolumeVisibility = Visibility.Visible;
                    _isLoading = false;
                });
            }
            catch
            {
                Log.Error("[SystemSettingsViewModel] LoadVolume crashed");
            }
        }

        /// <summary>
        /// Writes the slider value once on release rather than on every move. The cast truncates,
        /// so 37.8 is sent as 37.
        /// </summary>
        public System.Windows.Input.ICommand VolumeMouseUpCommand =>
            _volumeMouseUpCommand ??= new RelayCommand(() =>
            {
                IntPtr monitor = _hMonitor;
                uint value = (uint)VolumeValue;
                System.Threading.ThreadPool.QueueUserWorkItem(_ => _vcpAPI.SetAudioVolume(monitor, value));
            });

        /// <summary>
        /// Backing fields for the commands below. Each property creates its RelayCommand on first
        /// access and returns that same instance afterwards.
        /// </summary>
        private System.Windows.Input.ICommand? _volumeMouseUpCommand;
        private System.Windows.Input.ICommand? _eulaCommand;
        private System.Windows.Input.ICommand? _privacyPolicyCommand;
        private System.Windows.Input.ICommand? _factoryResetCommand;
        private System.Windows.Input.ICommand? _positionSensorSaveCommand;
        private System.Windows.Input.ICommand? _updateCommand;
        private System.Windows.Input.ICommand? _downloadCommand;

        /// <summary>
        /// Sets the power radios from current state, in priority order. HDR on (outside ProArt)
        /// locks standard with both radios disabled. Otherwise DisplayVariables.IsPowerSavingMode
        /// selects power saving, and failing that standard is selected. The writes happen under
        /// _isLoading, so no handler writes to the monitor or opens the popup.
        /// </summary>
        private void LoadPowerSavingState()
        {
            _isLoading = true;
            if (IsHDRChecked && DeviceStatus.Series != ProductLine.ProArt)
            {
                IsStdModeChecked = true;
                IsStdModeEnabled = false;
                IsPowerModeChecked = false;
                IsPowerModeEnabled = false;
            }
            else if (DisplayVariables.IsPowerSavingMode)
            {
                IsStdModeChecked = false;
                IsStdModeEnabled = true;
                IsPowerModeChecked = true;
                IsPowerModeEnabled = true;
            }
            else
            {
                IsStdModeChecked = true;
                IsStdModeEnabled = true;
                IsPowerModeChecked = false;
                IsPowerModeEnabled = true;
            }
            _isLoading = false;
        }

        /// <summary>
        /// Sends ABM_SETSTATE with lParam 1 twice, 100 ms apart, blocking the calling thread during
        /// the pause.
        /// </summary>
        private void OnAutoHideChecked()
        {
            APPBARDATA abd = new APPBARDATA();
            abd.lParam = 1;
            SHAppBarMessage(ABM_SETSTATE, ref abd);
            System.Threading.Thread.Sleep(100);
            abd.lParam = 1;
            SHAppBarMessage(ABM_SETSTATE, ref abd);
        }

        /// <summary>
        /// Same pattern as OnAutoHideChecked, with lParam 0 to clear auto-hide.
        /// </summary>
        private void OnAutoHideUnchecked()
        {
            APPBARDATA abd = new APPBARDATA();
            abd.lParam = 0;
            SHAppBarMessage(ABM_SETSTATE, ref abd);
            System.Threading.Thread.Sleep(100);
            abd.lParam = 0;
            SHAppBarMessage(ABM_SETSTATE, ref abd);
        }

        /// <summary>
        /// Writes SystemUsesLightTheme = 1, waits 100 ms, reads it back, and writes 1 again if it
        /// now reads 0. A read of -1 (missing value) is left alone. A telemetry count follows.
        /// </summary>
        private void OnWinLightChecked()
        {
            Microsoft.Win32.Registry.SetValue(
                "HKEY_CURRENT_USER\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Themes\\Personalize",
                "SystemUsesLightTheme", 1, Microsoft.Win32.RegistryValueKind.DWord);
            System.Threading.Thread.Sleep(100);
            var r = (int)(Microsoft.Win32.Registry.GetValue(
                "HKEY_CURRENT_USER\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Themes\\Personalize",
                "SystemUsesLightTheme", -1) ?? -1);
            if (r == 0)
                Microsoft.Win32.Registry.SetValue(
                    "HKEY_CURRENT_USER\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Themes\\Personalize",
                    "SystemUsesLightTheme", 1, Microsoft.Win32.RegistryValueKind.DWord);
            AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries,
                CloudEventName.CloudEventModelName, "Windows- Theme", "Light", "", 1);
        }

        /// <summary>
        /// Mirror of OnWinLightChecked: writes 0 and writes it again only if the value reads back
        /// as 1.
        /// </summary>
        private void OnWinDarkChecked()
        {
            Microsoft.Win32.Registry.SetValue(
                "HKEY_CURRENT_USER\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Themes\\Personalize",
                "SystemUsesLightTheme", 0, Microsoft.Win32.RegistryValueKind.DWord);
            System.Threading.Thread.Sleep(100);
            var r = (int)(Microsoft.Win32.Registry.GetValue(
                "HKEY_CURRENT_USER\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Themes\\Personalize",
                "SystemUsesLightTheme", -1) ?? -1);
            if (r == 1)
                Microsoft.Win32.Registry.SetValue(
                    "HKEY_CURRENT_USER\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Themes\\Personalize",
                    "SystemUsesLightTheme", 0, Microsoft.Win32.RegistryValueKind.DWord);
            AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries,
                CloudEventName.CloudEventModelName, "Windows- Theme", "Dark", "", 1);
        }

        /// <summary>
        /// Same write, pause and re-check as the Windows theme, on AppsUseLightTheme. Telemetry is
        /// skipped while _isLoading is set.
        /// </summary>
        private void OnAppLightChecked()
        {
            Microsoft.Win32.Registry.SetValue(
                "HKEY_CURRENT_USER\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Themes\\Personalize",
                "AppsUseLightTheme", 1, Microsoft.Win32.RegistryValueKind.DWord);
            System.Threading.Thread.Sleep(100);
            var r = (int)(Microsoft.Win32.Registry.GetValue(
                "HKEY_CURRENT_USER\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Themes\\Personalize",
                "AppsUseLightTheme", -1) ?? -1);
            if (r == 0)
                Microsoft.Win32.Registry.SetValue(
                    "HKEY_CURRENT_USER\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Themes\\Personalize",
                    "AppsUseLightTheme", 1, Microsoft.Win32.RegistryValueKind.DWord);
            if (!_isLoading)
                AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries,
                    CloudEventName.CloudEventModelName, "Windows- App Theme", "Light", "", 1);
        }

        /// <summary>
        /// Mirror of OnAppLightChecked: writes 0 and writes it again only when the value reads back
        /// as 1.
        /// </summary>
        private void OnAppDarkChecked()
        {
            Microsoft.Win32.Registry.SetValue(
                "HKEY_CURRENT_USER\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Themes\\Personalize",
                "AppsUseLightTheme", 0, Microsoft.Win32.RegistryValueKind.DWord);
            System.Threading.Thread.Sleep(100);
            var r = (int)(Microsoft.Win32.Registry.GetValue(
                "HKEY_CURRENT_USER\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Themes\\Personalize",
                "AppsUseLightTheme", -1) ?? -1);
            if (r == 1)
                Microsoft.Win32.Registry.SetValue(
                    "HKEY_CURRENT_USER\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Themes\\Personalize",
                    "AppsUseLightTheme", 0, Microsoft.Win32.RegistryValueKind.DWord);
            if (!_isLoading)
                AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries,
                    CloudEventName.CloudEventModelName, "Windows- App Theme", "Dark", "", 1);
        }

        /// <summary>
        /// Non-null while the power-saving confirmation is open. A second power-mode check returns
        /// early instead of opening another, and ClosePowerModePopup uses this field to cancel.
        /// </summary>
        private OkCancelWindow? _powerModePopup;

        /// <summary>
        /// Clearing IsPowerModeChecked runs no handler, because only true values act. The state is
        /// recorded before the device write. The write is skipped for NONE, LightBar and Glasses
        /// and runs on the calling thread.
        /// </summary>
        private void OnStdModeChecked()
        {
            IsPowerModeChecked = false;
            _isPowerSettingsFirstInit = false;
            DisplayVariables.IsPowerSavingMode = false;
            Log.Information("[SystemSettingsViewModel] Standard Power Mode set");

            if (DeviceStatus.Series != ProductLine.NONE && DeviceStatus.Series != ProductLine.LightBar &&
                DeviceStatus.Series != ProductLine.Glasses)
            {
                IntPtr capturedHandle = _hMonitor;
                _vcpAPI.SetPowerSaving(capturedHandle, (uint)0, true);
            }
        }

        /// <summary>
        /// On the first check after construction, no popup appears and nothing is written. Later
        /// checks open a non-modal OkCancelWindow. OK writes power saving to the monitor; Cancel,
        /// or any other close including ClosePowerModePopup, reverts to standard.
        /// </summary>
        private async void OnPowerModeChecked()
        {
            IsStdModeChecked = false;
            if (!_isPowerSettingsFirstInit)
            {
                if (_powerModePopup != null) return;

                var titleStr = GetLocalizedString("PowerSaving_String");
                string contentStr;
                // MainStream and ProArt get their own confirmation text; every other series gets
                // the generic one.
                if (DeviceStatus.Series == ProductLine.MainStream || DeviceStatus.Series == ProductLine.ProArt)
                    contentStr = GetLocalizedString("MainStreamSwitchMode_String");
                else
                    contentStr = GetLocalizedString("SwitchMode_String");
                string confirmStr = GetLocalizedString("Confirm_String");

                var popup = new OkCancelWindow(_mainWindow.Height, _mainWindow.Width,
                    OkCancelWindow.WindowId.PowerSavingWindow, titleStr, contentStr, false, 0);
                popup.ButtonOk.Content = confirmStr;

                // The popup is centered on the main window, which becomes its owner, when that
                // window's position is valid; otherwise it is centered on the screen with no
                // owner.
                if (Utils.IsMainWindowPositionValid())
                {
                    popup.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                    popup.Owner = System.Windows.Application.Current.MainWindow;
                }
                else
                {
                    popup.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                }

                // The task completes when the window closes. RunContinuationsAsynchronously keeps
                // the code after the await from running inside the Closed handler.
                var tcs = new System.Threading.Tasks.TaskCompletionSource<bool>(System.Threading.Tasks.TaskCreationOptions.RunContinuationsAsynchronously);
                popup.Closed += (s, e) => tcs.TrySetResult(true);
                _powerModePopup = popup;
                popup.Show();

                await tcs.Task; // does NOT block the UI thread
                // Cleared before the result is used, so a later check can open a new popup.
                _powerModePopup = null;

                // While MainWindow.IsFirstInit is set, the answer is discarded, and neither the
                // monitor nor DisplayVariables changes.
                if (!_mainWindow.IsFirstInit)
                {
                    if (popup.Result == OkCancelWindow.ButtonId.OK)
                    {
                        SetPowerSavingModeOnDevice();
                        DisplayVariables.IsPowerSavingMode = true;
                    }
                    else
                    {
                        SetNormalModeOnDevice();
                        DisplayVariables.IsPowerSavingMode = false;
                    }
                }
            }

            _isPowerSettingsFirstInit = false;
        }

        /// <summary>
        /// Marks the open popup as Cancel before closing it, so the waiting OnPowerModeChecked
        /// restores standard mode. Does nothing when no popup is open.
        /// </summary>
        public void ClosePowerModePopup()
        {
            if (_powerModePopup != null)
            {
                _powerModePopup.Result = OkCancelWindow.ButtonId.Cancel;
                _powerModePopup.Close();
            }
        }

        /// <summary>
        /// The radios are set under _isLoading, so OnStdModeChecked doesn't run and write standard;
        /// then 1 is written to the monitor.
        /// </summary>
        private void SetPowerSavingModeOnDevice()
        {
            try
            {
                _isLoading = true;
                IsStdModeChecked = false;
                IsPowerModeChecked = true;
                _isLoading = false;
                IntPtr capturedHandle = _hMonitor;
                _vcpAPI.SetPowerSaving(capturedHandle, 1, true);
            }
            catch
            {
                Log.Error("[SystemSettingsViewModel] SetPowerSavingMode crashed");
            }
        }

        /// <summary>
        /// The radios are set under _isLoading, so checking standard doesn't trigger
        /// OnStdModeChecked's own write. Then 0 is written, with DisplayVariables.IsNewVCP as the
        /// last argument.
        /// </summary>
        private void SetNormalModeOnDevice()
        {
            try
            {
                _isLoading = true;
                IsPowerModeChecked = false;
                IsStdModeChecked = true;
                _isLoading = false;
                IntPtr capturedHandle = _hMonitor;
                bool isNewVCP = DisplayVariables.IsNewVCP;
                _vcpAPI.SetPowerSaving(capturedHandle, 0, isNewVCP);
            }
            catch
            {
                Log.Error("[SystemSettingsViewModel] SetNormalMode crashed");
            }
        }

        /// <summary>
        /// MainStream, Portable and ProArt use the level-style texts; every other series uses the
        /// standard/power-saving texts. Each call refreshes all six strings in the current culture.
        /// </summary>
        private void RefreshPowerModeTexts(ProductLine series)
        {
            if (series == ProductLine.MainStream || series == ProductLine.Portable || series == ProductLine.ProArt)
            {
                PowerSettingsTitleText = GetLocalizedString("MainStreamPowerSettings_String");
                PowerSettingsDescriptText = GetLocalizedString("MainStreamPowerSettingsDescript_String");
                StdModeLabelText = GetLocalizedString("NormalLevel_String");
                StdModeDescriptText = GetLocalizedString("MainStreamStandardModeDescript_String");
                PowerModeLabelText = GetLocalizedString("DeepLevel_String");
                PowerModeDescriptText = GetLocalizedString("MainStreamPowerSavingDescript_String");
            }
            else
            {
                PowerSettingsTitleText = GetLocalizedString("PowerSettings_String");
                PowerSettingsDescriptText = GetLocalizedString("PowerSettingsDescript_String");
                StdModeLabelText = GetLocalizedString("StandardMode_String");
                StdModeDescriptText = GetLocalizedString("StandardModeDescript_String");
                PowerModeLabelText = GetLocalizedString("PowerSaving_String");
                PowerModeDescriptText = GetLocalizedString("PowerSavingDescript_String");
            }
        }

        #endregion

        #region Version/Language

        /// <summary>
        /// Timer tick handler that does nothing when Manual is selected. The version texts are
        /// refreshed before any prompt, and a newer version starts the confirm, download and
        /// install flow without awaiting it.
        /// </summary>
        private async void AutoCheckUpdate(object? sender, EventArgs e)
        {
            if (UpdateSelectedIndex != 0) return;

            bool hasNew = await _appUpdate.CheckXmlVersionAsync();
            Log.Information("[SystemSettingsViewModel::AutoCheckUpdate] HaveNewVersion=" + hasNew);
            RefreshVersionDisplay();

            if (hasNew)
            {
                AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries,
                    CloudEventName.CloudEventModelName, "App Update", "Auto", "", 1);
                _ = ProcessToUpdateAsync();
            }
        }

        /// <summary>
        /// Maps the saved preference to a combo index: auto-update true gives 0, false gives 1.
        /// </summary>
        private int GetUpdateComboIndex() => UserVariables.UIsAutoUpdateApp ? 0 : 1;

        /// <summary>
        /// Rebuilds the two localized update entries. _isInitializing is raised so that any index
        /// change while the items are cleared and re-added can't reach OnUpdateSelectionChanged. A
        /// previous index of 0 or 1 is kept; anything else, such as -1 on the first call, falls
        /// back to the saved preference.
        /// </summary>
        private void RefreshComboTexts()
        {
            _isInitializing = true;
            int prevUpdateIdx = UpdateSelectedIndex;

            UpdateItems.Clear();
            UpdateItems.Add(GetLocalizedString("AutoUpdate_String"));
            UpdateItems.Add(GetLocalizedString("Manual_String"));

            if (prevUpdateIdx >= 0 && prevUpdateIdx < UpdateItems.Count)
                UpdateSelectedIndex = prevUpdateIdx;
            else
                UpdateSelectedIndex = GetUpdateComboIndex();

            _isInitializing = false;

            // The Update button and the new-version text are shown only for Manual.
            bool isManual = UpdateSelectedIndex == 1;
            UpdateButtonVisibility = isManual ? Visibility.Visible : Visibility.Collapsed;
            NewVersionVisibility = isManual ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// The strings and AppUpdate.HaveNewVersion are read on the calling thread; only the
        /// property writes go through the Dispatcher.
        /// </summary>
        private void RefreshVersionDisplay()
        {
            string statusStr1 = GetLocalizedString("UpdateStatus1_String");
            string statusStr2 = GetLocalizedString("UpdateStatus2_String");
            string versionLabel = GetLocalizedString("AppVersion_String");
            bool hasNew = AppUpdate.HaveNewVersion;

            Application.Current.Dispatcher.Invoke(() =>
            {
                if (hasNew)
                {
                    NewVersionText = statusStr1 + " " + _appUpdate.UpdateVersion;
                    IsUpdateButtonEnabled = true;
                }
                else
                {
                    NewVersionText = statusStr2;
                    IsUpdateButtonEnabled = false;
                }
                AppVersionText = versionLabel + "  " + _appUpdate.CurrentVersion;
            });
        }

        /// <summary>
        /// Queries for a new version only until one check has succeeded. After that it just redraws
        /// the version texts, for example after a language change.
        /// </summary>
        private async System.Threading.Tasks.Task EnsureVersionCheckedAsync()
        {
            if (!AppUpdate.HasSuccessfullyChecked)
                await _appUpdate.CheckXmlVersionAsync();
            RefreshVersionDisplay();
        }

        #endregion

        #region Language from device

        /// <summary>
        /// Skipped for NONE, LightBar and Glasses. The VCP read runs in Task.Run with up to four
        /// attempts; if all fail, lang stays 0 and maps to index 0.
        /// </summary>
        private void LoadLanguageFromDevice()
        {
            if (DeviceStatus.Series == ProductLine.NONE ||
                DeviceStatus.Series == ProductLine.LightBar ||
                DeviceStatus.Series == ProductLine.Glasses) return;

            IntPtr capturedHandle = _hMonitor;
            System.Threading.Tasks.Task.Run(() =>
            {
                uint lang = 0, langMax = 0;
                const int maxRetries = 3;

                for (int i = 0; i <= maxRetries; i++)
                {
                    if (i > 0) System.Threading.Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                    if (_vcpAPI.GetOSDLanguage(capturedHandle, ref lang, ref langMax))
                        break;
                }

                int idx = MapVcpLanguageToComboIndex(lang);
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    // Applied through InvokeAsync with _isInitializing raised, so showing the
                    // device's language doesn't apply it again through OnLanguageSelectionChanged.
                    _isInitializing = true;
                    LanguageSelectedIndex = idx;
                    _isInitializing = false;
                });
            });
        }

        /// <summary>
        /// Maps the VCP OSD language code to the language combo box index.
        /// Unknown codes fall back to index 0.
        /// </summary>
        private int MapVcpLanguageToComboIndex(uint vcpCode)
        {
            // For example, code 10 returns 3, the position of "Español" in LanguageItems, and code
            // 2 returns 0, the position of "English".
            return vcpCode switch
            {
                1  => 15,
                2  => 0,
                3  => 1,
                4  => 2,
                5  => 4,
                6  => 16,
                7  => 17,
                8  => 12,
                9  => 6,
                10 => 3,
                12 => 13,
                13 => 14,
                17 => 9,
                18 => 8,
                20 => 5,
                26 => 10,
                30 => 7,
                31 => 11,
                35 => 19,
                36 => 20,
                37 => 22,
                38 => 18,
                39 => 21,
                _  => 0,
            };
        }

        /// <summary>
        /// Applies the dictionary for the chosen index to the main window's merged resources and
        /// refreshes the version texts. It then calls MainWindow.CallFromPage with SetAllPagesUI
        /// and DeviceStatus.DeviceLanguageCode, and finally requests a scroll.
        /// </summary>
        private void OnLanguageSelectionChanged(int index)
        {
            ResourceDictionary? dictionary = _languageManager.GetResourceDictionaryByComBoBoxIndex(index);
            LanguageManager.ApplyLanguageDictionary(System.Windows.Application.Current.MainWindow.Resources.MergedDictionaries, dictionary!);
            _ = EnsureVersionCheckedAsync();
            _mainWindow.CallFromPage(MainWindow.ControlBehavior.ApplicationSettings,
                MainWindow.ControlBehavior.SetAllPagesUI,
                DeviceStatus.DeviceLanguageCode, 0, "", "", true, false);

            // Request scroll to bottom after language change
            ScrollToBottomRequested?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Theme logic

        /// <summary>
        /// Writes the four backing fields directly, so exactly one reads true for indexes 0 to 3
        /// and none for any other index, then raises the notifications. The setters' calls to
        /// OnThemeSelectionChanged never run from here.
        /// </summary>
        private void SetThemeCheckedFlag(int index)
        {
            _isInitializing = true;
            _isAutoThemeChecked = (index == 0);
            _isROGThemeChecked = (index == 1);
            _isStandardThemeChecked = (index == 2);
            _isProArtThemeChecked = (index == 3);
            OnPropertyChanged(nameof(IsAutoThemeChecked));
            OnPropertyChanged(nameof(IsROGThemeChecked));
            OnPropertyChanged(nameof(IsStandardThemeChecked));
            OnPropertyChanged(nameof(IsProArtThemeChecked));
            _isInitializing = false;
        }

        /// <summary>
        /// LightBar, Glasses and dock devices always get ROG with the theme combo disabled, and
        /// nothing is saved.
        /// </summary>
        private void OnThemeSelectionChanged(int index)
        {
            if (DeviceStatus.Series == ProductLine.LightBar || DeviceStatus.Series == ProductLine.Glasses || (DisplayVariables.IsDockDevice))
            {
                DeviceStatus.DeviceTheme = ThemeStyle.ROG;
                _mainWindow.SetAllThemeStyle();
                _isInitializing = true;
                IsThemeComboEnabled = false;
                _isInitializing = false;
                return;
            }

            // A disabled combo means the previous device forced ROG, so the backed-up Auto flag
            // and theme are restored. If Auto was backed up, the method continues with the
            // requested index. Otherwise the backed-up manual theme is re-checked and applied, the
            // static flag is set, and the method returns without saving or using the index.
            if (!IsThemeComboEnabled)
            {
                MainWindow.ThemeByModel = MainWindow.ThemeByModeBackup;
                DeviceStatus.DeviceTheme = MainWindow.ThemeBackup;
                IsThemeComboEnabled = true;

                // ThemeByModel == true means Auto is still active.
                if (MainWindow.ThemeByModel)
                {
                    SetThemeCheckedFlag(0); // Auto
                }
                else
                {
                    if (DeviceStatus.DeviceTheme == ThemeStyle.ROG) SetThemeCheckedFlag(1);
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard) SetThemeCheckedFlag(2);
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt) SetThemeCheckedFlag(3);
                    IsManualThemeSetBackFromLightBar = true;
                    _mainWindow.SetAllThemeStyle();
                    return;
                }
            }

            // Case 0 picks the theme from DeviceStatus.Series: NONE, Ace, LightBar and Glasses get
            // ROG, ProArt gets ProArt, and MainStream and Portable get Standard. Any other series
            // uses UAutoThemeDefaultIndex 1 to 3, or Standard otherwise; a default of 3 gives
            // ProArt and a default of 0 gives Standard. Indexes outside 0 to 3 change nothing
            // here.
            switch (index)
            {
                case 0: // Auto
                    MainWindow.ThemeByModel = false;
                    if (DeviceStatus.Series == ProductLine.NONE ||
                        DeviceStatus.Series == ProductLine.Ace ||
                        DeviceStatus.Series == ProductLine.LightBar ||
                        DeviceStatus.Series == ProductLine.Glasses)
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
                case 1: // ROG
                    MainWindow.ThemeByModel = false;
                    DeviceStatus.DeviceTheme = ThemeStyle.ROG;
                    break;
                case 2: // Standard
                    MainWindow.ThemeByModel = false;
                    DeviceStatus.DeviceTheme = ThemeStyle.Standard;
                    break;
                case 3: // ProArt
                    MainWindow.ThemeByModel = false;
                    DeviceStatus.DeviceTheme = ThemeStyle.ProArt;
                    break;
            }

            // On the app's first start, a manual pick is shown as Auto and ThemeByModel is set,
            // but DeviceTheme keeps the picked style and UThemeIndex still saves the picked index.
            if (UserVariables.UIsAppFirstTimeStartUp && index != 0)
            {
                SetThemeCheckedFlag(0);
                MainWindow.ThemeByModel = true;
            }

            // Telemetry is sent only after main-window first init, for a known series, and only
            // when IsSetThemeByModel is false.
            if (!_mainWindow.IsFirstInit && DeviceStatus.Series != ProductLine.NONE)
            {
                string themeTypeName = GetThemeTypeName(index);
                if (themeTypeName != "UnKnow" && !IsSetThemeByModel)
                {
                    AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries,
                        CloudEventName.CloudEventModelName, "App Theme", themeTypeName, "", 1);
                }
            }

            // Saved to the user config on every call that reaches this point, then applied to all
            // windows through SetAllThemeStyle.
            UserVariables.UAutoTheme = MainWindow.ThemeByModel;
            UserVariables.UThemeIndex = index;
            _userConfigClass.SaveUserVariablesToUserConfig();
            _mainWindow.SetAllThemeStyle();
        }

        /// <summary>
        /// Used only for the telemetry label. "UnKnow", returned for any other index, suppresses
        /// the event.
        /// </summary>
        private static string GetThemeTypeName(int index) => index switch
        {
            0 => "Auto",
            1 => "ROG",
            2 => "Standard",
            3 => "ProArt",
            _ => "UnKnow"
        };

        #endregion

        #region Update logic

        /// <summary>
        /// Ignored during main-window first init. The version check is awaited first so
        /// HaveNewVersion is current, and switching to Auto then prompts at once if a newer build
        /// exists. Manual stops the daily timer. Indexes other than 0 and 1 only run the version
        /// check.
        /// </summary>
        private async void OnUpdateSelectionChanged(int index)
        {
            if (_mainWindow.IsFirstInit) return;
            await EnsureVersionCheckedAsync();

            if (index == 0) // Auto
            {
                UpdateTimer.Start();
                UserVariables.UIsAutoUpdateApp = true;
                UpdateButtonVisibility = Visibility.Collapsed;
                NewVersionVisibility = Visibility.Collapsed;
                Log.Information("[SystemSettingsViewModel] Set AutoUpdate");

                if (AppUpdate.HaveNewVersion)
                {
                    AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries,
                        CloudEventName.CloudEventModelName, "App Update", "Auto", "", 1);
                    await ProcessToUpdateAsync();
                }
            }
            else if (index == 1) // Manual
            {
                UpdateTimer.Stop();
                UserVariables.UIsAutoUpdateApp = false;
                UpdateButtonVisibility = Visibility.Visible;
                NewVersionVisibility = Visibility.Visible;
                Log.Information("[SystemSettingsViewModel] Set Manual Update");
            }
        }

        /// <summary>
        /// The startup registration changes on the thread pool. The preference and the telemetry
        /// count are recorded at once, before that work finishes.
        /// </summary>
        private void OnAutoLaunchChanged(bool isEnabled)
        {
            try
            {
                if (_mainWindow.IsFirstInit) return;
                UserVariables.UIsEnableLauncher = isEnabled;
                System.Threading.ThreadPool.QueueUserWorkItem(_ =>
                    _autoLaunchManager.SetMeAutoStart(isEnabled));
                AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries,
                    CloudEventName.CloudEventModelName, "Auto Launch",
                    isEnabled ? "ON" : "OFF", "", 1);
            }
            catch (Exception ex)
            {
                Log.Error("[SystemSettingsViewModel::OnAutoLaunchChanged] " + ex.ToString());
            }
        }

        /// <summary>
        /// Ignored during main-window first init. Otherwise the choice is stored, the shared sync
        /// manager is started or stopped, and a telemetry count is sent; any exception is logged.
        /// </summary>
        private void OnKeyboardBrightnessSyncChanged(bool isEnabled)
        {
            try
            {
                if (_mainWindow.IsFirstInit) return;
                UserVariables.UIsKeyboardBrightnessSyncEnable = isEnabled;

                if (isEnabled)
                    KeyboardBrightnessSyncManager.Instance.Start();
                else
                    KeyboardBrightnessSyncManager.Instance.Stop();

                AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries,
                    CloudEventName.CloudEventModelName, "Keyboard Brightness Sync",
                    isEnabled ? "ON" : "OFF", "", 1);
            }
            catch (Exception ex)
            {
                Log.Error("[SystemSettingsViewModel::OnKeyboardBrightnessSyncChanged] " + ex.ToString());
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Opens a modal dialog owned by the main window. Any exception ends the command silently.
        /// </summary>
        public System.Windows.Input.ICommand EulaCommand =>
            _eulaCommand ??= new RelayCommand(() =>
            {
                try
                {
                    string titleStr = GetLocalizedString("EULA_String");
                    var eulaWindow = new EULABaseWindow(true,
                        _mainWindow.Height, _mainWindow.Width, titleStr, "");
                    eulaWindow.LoadEmbeddedDocument(new Uri("/DisplayWidgetCenter;component/PopUpWindow/EulaDocument.xaml", UriKind.Relative));
                    eulaWindow.SetConfirmText(GetLocalizedString("Agree_String"));
                    eulaWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                    eulaWindow.Owner = System.Windows.Application.Current.MainWindow;
                    eulaWindow.ShowDialog();
                }
                catch { }
            });

        /// <summary>
        /// Same as EulaCommand, with the privacy policy document.
        /// </summary>
        public System.Windows.Input.ICommand PrivacyPolicyCommand =>
            _privacyPolicyCommand ??= new RelayCommand(() =>
            {
                try
                {
                    string titleStr = GetLocalizedString("PrivacyPolicy_String");
                    var ppWindow = new EULABaseWindow(true,
                        _mainWindow.Height, _mainWindow.Width, titleStr, "");
                    ppWindow.LoadEmbeddedDocument(new Uri("/DisplayWidgetCenter;component/PopUpWindow/PrivacyPolicyDocument.xaml", UriKind.Relative));
                    ppWindow.SetConfirmText(GetLocalizedString("Agree_String"));
                    ppWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                    ppWindow.Owner = System.Windows.Application.Current.MainWindow;
                    ppWindow.ShowDialog();
                }
                catch { }
            });

        /// <summary>
        /// Asks in a modal window. Only OK queues the factory reset for the monitor handle captured
        /// at that moment.
        /// </summary>
        public System.Windows.Input.ICommand FactoryResetCommand => _factoryResetCommand ??= new RelayCommand(() =>
        {
            string titleStr = GetLocalizedString("FactoryReset_String");
            string contentStr = GetLocalizedString("ResetSettingsConfirm_String");
            var resetWindow = new OkCancelWindow(_mainWindow.Height, _mainWindow.Width,
                OkCancelWindow.WindowId.ApplyWarning, titleStr, contentStr, false, 0);
            resetWindow.ShowDialog();
            if (resetWindow.Result == OkCancelWindow.ButtonId.OK)
            {
                IntPtr capturedHandle = _hMonitor;
                System.Threading.ThreadPool.QueueUserWorkItem(_ => _vcpAPI.SetRestoreFactoryDefaults(capturedHandle));
            }
        });

        /// <summary>
        /// On the thread pool, stores the current position, waits 500 ms, then rereads the
        /// last-saved values so the Last texts show what the monitor kept.
        /// </summary>
        public System.Windows.Input.ICommand SaveCommand => _positionSensorSaveCommand ??= new RelayCommand(() =>
        {
            IntPtr capturedHandle = _hMonitor;
            System.Threading.ThreadPool.QueueUserWorkItem(_ =>
            {
                _vcpAPI.SetPositionSensorSave(capturedHandle);
                System.Threading.Thread.Sleep(500);
                LoadPositionSensorLastSaveValues();
            });
        });

        /// <summary>
        /// Manual update path: records telemetry, then runs the same confirm, download and install
        /// flow as automatic updates.
        /// </summary>
        public System.Windows.Input.ICommand UpdateCommand => _updateCommand ??= new RelayCommand(async () =>
        {
            AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries,
                CloudEventName.CloudEventModelName, "App Update", "Manual", "", 1);
            await ProcessToUpdateAsync();
        });

        /// <summary>
        /// Looks for SystemInfoTool.exe in the process's current directory. If found, the spinner
        /// covers the page until RunProcessAsync finishes; if not, a CompleteWindow receives the
        /// missing path. Telemetry is sent in both cases, and any exception is dropped.
        /// </summary>
        public System.Windows.Input.ICommand DownloadCommand => _downloadCommand ??= new RelayCommand(async () =>
        {
            try
            {
                string installationPath = Directory.GetCurrentDirectory();
                string setupFilePath = Path.Combine(installationPath, "SystemInfoTool.exe");
                if (File.Exists(setupFilePath))
                {
                    ShowCollectingSpinner(true);

                    await RunProcessAsync();
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        var window = new CompleteWindow(true, false, setupFilePath,
                            _mainWindow.Height, _mainWindow.Width, "", "")
                        {
                            WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner,
                            Owner = System.Windows.Application.Current.MainWindow
                        };
                        window.Show();
                    });
                }
                AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries,
                    CloudEventName.CloudEventModelName, "Service Log Data", "", "", 1);
            }
            catch { }
        });

        /// <summary>
        /// Continues only after the user confirms and the package is found. The order is: download,
        /// a one-second pause, close the progress window, start the installer, a half-second pause,
        /// then end this process.
        /// </summary>
        private async System.Threading.Tasks.Task ProcessToUpdateAsync()
        {
            if (await ShowWindowToAskUpdateAsync())
            {
                Log.Information("[SystemSettingsViewModel] DWC App Updating");
                await _appUpdate.DownloadDisplayWidgetCenter();
                await System.Threading.Tasks.Task.Delay(1000);
                _appUpdateWindow?.Close();
                _appUpdate.InstallDisplayWidgetCenter();
                await System.Threading.Tasks.Task.Delay(500);
                _mainWindow.EndProcess();
            }
        }

        /// <summary>
        /// Returns false without any network call unless the dialog is confirmed with OK. After OK
        /// the progress window opens and stays open: IsCDNDisplayWidgetCenterExist returning true
        /// shows step 2 and returns true, otherwise step 1 is shown and false is returned.
        /// </summary>
        private async System.Threading.Tasks.Task<bool> ShowWindowToAskUpdateAsync()
        {
            string titleStr = GetLocalizedString("UpdateAiEngine_String");
            string contentStr = GetLocalizedString("UpdateDWCMessage_String");
            string confirmStr = GetLocalizedString("Confirm_String");

            var window = new OkCancelWindow(_mainWindow.Height, _mainWindow.Width,
                OkCancelWindow.WindowId.ApplyWarning, titleStr, contentStr, false, 0)
            {
                ButtonOk = { Content = confirmStr }
            };
            window.ShowDialog();

            if (window.Result != OkCancelWindow.ButtonId.OK) return false;

            ShowEngineUpdateWindow();

            if (await _appUpdate.IsCDNDisplayWidgetCenterExist())
            {
                _appUpdateWindow?.SetStepGrid(2);
                return true;
            }
            else
            {
                _appUpdateWindow?.SetStepGrid(1);
                return false;
            }
        }

        /// <summary>
        /// Replaces _appUpdateWindow, which ProcessToUpdateAsync and the progress methods use. If
        /// the constructor throws, the field keeps its previous value.
        /// </summary>
        private void ShowEngineUpdateWindow()
        {
            try
            {
                _appUpdateWindow = new EngineUpdateWindow(_mainWindow.Height, _mainWindow.Width,
                    DeviceInfoWindow.DownloadType.DWCUpdate, null);
                _appUpdateWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                _appUpdateWindow.Owner = Application.Current.MainWindow;
                _appUpdateWindow.Show();
            }
            catch { }
        }

        /// <summary>
        /// Passes update progress to the window while one exists; without one these calls do
        /// nothing.
        /// </summary>
        public void SyncProgressBarMaxValue(double value)
        {
            _appUpdateWindow?.SyncProgressBarMaxValue(value);
        }

        public void UpdateProgressBarUI(long value)
        {
            _appUpdateWindow?.UpdateProgressBarUI(value);
        }

        /// <summary>
        /// Runs SystemInfoTool.exe hidden, waits for it to exit, then collects logs on the same
        /// background task. Afterwards, on the UI thread, the spinner is removed and a result
        /// window appears: success, or failure with its reason. CollectAndZipLogs returns false
        /// with no reason when the save dialog is cancelled, so that case shows no window.
        /// </summary>
        private async System.Threading.Tasks.Task RunProcessAsync()
        {
            bool collectionSucceeded = false;
            string? failureReason = null;

            try
            {
                await System.Threading.Tasks.Task.Run(() =>
                {
                    using (Process process = new Process())
                    {
                        process.StartInfo.FileName = "SystemInfoTool.exe";
                        process.StartInfo.Arguments = "-slient";
                        process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                        process.StartInfo.CreateNoWindow = true;
                        process.Start();
                        process.WaitForExit();
                    }
                    collectionSucceeded = CollectAndZipLogs(out failureReason);
                });
            }
            catch (Exception ex)
            {
                // Covers failures while starting or waiting for the tool; CollectAndZipLogs
                // catches its own exceptions.
                Log.Error(ex, "[SystemSettingsViewModel::RunProcessAsync] Failed to prepare system information");
                failureReason = ex.Message;
            }

            Application.Current.Dispatcher.Invoke(() =>
            {
                ShowCollectingSpinner(false);

                if (collectionSucceeded)
                {
                    new CompleteWindow(true, true, null,
                        _mainWindow.Height, _mainWindow.Width, "", null)
                    {
                        WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner,
                        Owner = System.Windows.Application.Current.MainWindow
                    }.Show();
                }
                else if (!string.IsNullOrWhiteSpace(failureReason))
                {
                    new CompleteWindow(false, false, null,
                        _mainWindow.Height, _mainWindow.Width, $"Failed to collect logs: {failureReason}", null)
                    {
                        WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner,
                        Owner = System.Windows.Application.Current.MainWindow
                    }.Show();
                }
            });
        }

        /// <summary>
        /// Collects logs from specific folders, creates a ZIP, and prompts user to save it.
        /// </summary>
        private bool CollectAndZipLogs(out string? failureReason)
        {
            // Runs on a background thread, so the save dialog is shown through Dispatcher.Invoke.
            // The finally block deletes the temporary folder on every path.
            failureReason = null;
            string? tempFolder = null;
            string? sysInfoPath = null;
            try
            {
                string programDataFolderPath = CommonPathProvider.DWCInProgramDataFolderPath;
                string log1 = Path.Combine(programDataFolderPath, "log");
                string log2 = Path.Combine(programDataFolderPath, "SmartVoiceControl", "log");
                string log3 = Path.Combine(programDataFolderPath, "VirtualScreenSettings", "log");

                // A new GUID-named folder under the temp path, so separate collections never share
                // a folder. If any directory on its path is a reparse point, collection stops with
                // an IOException.
                tempFolder = Path.Combine(Path.GetTempPath(), "DisplayWidgetCenterLog_" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(tempFolder);
                if (!HasNoReparsePointsInPath(tempFolder))
                    throw new IOException("The temporary log collection directory contains a reparse point.");

                // CopyDirectoryContents skips sources that don't exist. The third source copies
                // only .log files.
                CopyDirectoryContents(log1, Path.Combine(tempFolder, "log"));
                CopyDirectoryContents(log2, Path.Combine(tempFolder, "SmartVoiceControl"));
                CopyDirectoryContents(log3, Path.Combine(tempFolder, "VirtualScreenSettings", "log"), ".log");

                // systemInfo.txt is taken from the Desktop when it exists, copied into the
                // archive, and deleted from the Desktop only after the ZIP is written.
                sysInfoPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "systemInfo.txt");
                if (File.Exists(sysInfoPath))
                {
                    string destSysInfoPath = Path.Combine(tempFolder, "systemInfo.txt");
                    File.Copy(sysInfoPath, destSysInfoPath, true);
                }

                // The file name carries the local date as eight digits in yyyyMMdd form.
                string dateStr = DateTime.Now.ToString("yyyyMMdd");
                string zipFileName = $"DisplayWidgetCenterLog_{dateStr}.zip";
                string zipFilePath = "";

                Application.Current.Dispatcher.Invoke(() =>
                {
                    var dlg = new Microsoft.Win32.SaveFileDialog
                    {
                        Filter = "ZIP files (*.zip)|*.zip|All files (*.*)|*.*",
                        InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                        FileName = zipFileName
                    };
                    if (dlg.ShowDialog() == true)
                        zipFilePath = dlg.FileName;
                });

                // An empty path means the dialog was cancelled: the result is false, and
                // failureReason stays null.
                if (string.IsNullOrEmpty(zipFilePath)) return false;

                // An existing file at the chosen path is deleted first, because
                // ZipFile.CreateFromDirectory throws when the destination already exists.
                if (File.Exists(zipFilePath)) File.Delete(zipFilePath);
                System.IO.Compression.ZipFile.CreateFromDirectory(tempFolder, zipFilePath);

                // Remove systemInfo.txt after archiving.
                if (!string.IsNullOrEmpty(sysInfoPath) && File.Exists(sysInfoPath))
                {
                    try
                    {
                        File.Delete(sysInfoPath);
                    }
                    catch (Exception ex)
                    {
                        Log.Warning(ex, "[SystemSettingsViewModel::CollectAndZipLogs] Failed to remove systemInfo.txt after archiving");
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "[SystemSettingsViewModel::CollectAndZipLogs] Failed");
                // Falls back to the exception's type name when its message is blank.
                failureReason = string.IsNullOrWhiteSpace(ex.Message) ? ex.GetType().Name : ex.Message;
                return false;
            }
            finally
            {
                // Runs after success, cancellation or failure. A failed delete is logged and does
                // not change the result.
                if (!string.IsNullOrEmpty(tempFolder) && Directory.Exists(tempFolder))
                {
                    try { Directory.Delete(tempFolder, true); }
                    catch (Exception ex)
                    {
                        Log.Error(ex, "[SystemSettingsViewModel::CollectAndZipLogs] Failed to remove temporary files");
                    }
                }
            }
        }

        /// <summary>
        /// Copies a folder tree without following reparse points. A source that doesn't exist is
        /// skipped, and so is a source with a reparse point anywhere on its path, with a warning.
        /// Folders are walked with an explicit stack instead of recursion. Folders are always
        /// recreated; fileExtension, compared case-insensitively, filters only files.
        /// </summary>
        private static void CopyDirectoryContents(string sourceFolderPath, string destinationFolderPath, string? fileExtension = null)
        {
            if (!Directory.Exists(sourceFolderPath)) return;

            // Trailing separators are trimmed, so Substring(sourceRoot.Length) later cuts exactly
            // at the separator before the relative part.
            string sourceRoot = Path.GetFullPath(sourceFolderPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            if (!HasNoReparsePointsInPath(sourceRoot))
            {
                Log.Warning($"[SystemSettingsViewModel::CollectAndZipLogs] Skipping source with a reparse-point ancestor: {sourceRoot}");
                return;
            }

            Directory.CreateDirectory(destinationFolderPath);

            var pending = new Stack<string>();
            pending.Push(sourceRoot);

            while (pending.Count > 0)
            {
                string currentFolderPath = pending.Pop();
                foreach (string entryPath in Directory.GetFileSystemEntries(currentFolderPath))
                {
                    // GetFullPath resolves any relative segments before the root check, so an
                    // entry must really resolve inside the source root or it is skipped.
                    string fullEntryPath = Path.GetFullPath(entryPath);
                    if (!IsPathWithinRoot(sourceRoot, fullEntryPath))
                    {
                        Log.Warning($"[SystemSettingsViewModel::CollectAndZipLogs] Skipping path outside source root: {fullEntryPath}");
                        continue;
                    }

                    FileAttributes attributes = File.GetAttributes(fullEntryPath);
                    if ((attributes & FileAttributes.ReparsePoint) != 0 ||
                        !HasNoReparsePointsInPath(fullEntryPath))
                    {
                        Log.Warning($"[SystemSettingsViewModel::CollectAndZipLogs] Skipping reparse-point path: {fullEntryPath}");
                        continue;
                    }

                    // For example, root R with entry R\sub\a.log gives sub\a.log, placed at the
                    // same relative spot under the destination. A destination that resolves
                    // outside it aborts the whole collection with an IOException.
                    string relativePath = fullEntryPath.Substring(sourceRoot.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                    string destinationPath = Path.GetFullPath(Path.Combine(destinationFolderPath, relativePath));
                    if (!IsPathWithinRoot(Path.GetFullPath(destinationFolderPath), destinationPath))
                        throw new IOException("The destination path is outside the temporary log collection directory.");

                    // Subfolders are created at once and pushed for a later pass, so empty folders
                    // also appear in the archive.
                    if ((attributes & FileAttributes.Directory) != 0)
                    {
                        Directory.CreateDirectory(destinationPath);
                        pending.Push(fullEntryPath);
                    }
                    else if (fileExtension == null ||
                             string.Equals(Path.GetExtension(fullEntryPath), fileExtension, StringComparison.OrdinalIgnoreCase))
                    {
                        // With overwrite false, a file already at the destination throws and fails
                        // the whole collection.
                        File.Copy(fullEntryPath, destinationPath, false);
                    }
                }
            }
        }

        /// <summary>
        /// Walks from the full path up to its root and checks the attributes at each level. It
        /// stops when GetDirectoryName returns null, an empty string or the same path.
        /// File.GetAttributes throws for a path that doesn't exist, so callers pass existing paths.
        /// </summary>
        private static bool HasNoReparsePointsInPath(string path)
        {
            string fullPath = Path.GetFullPath(path);
            while (!string.IsNullOrEmpty(fullPath))
            {
                if ((File.GetAttributes(fullPath) & FileAttributes.ReparsePoint) != 0)
                    return false;

                string? parent = Path.GetDirectoryName(fullPath);
                if (string.IsNullOrEmpty(parent) || string.Equals(parent, fullPath, StringComparison.OrdinalIgnoreCase))
                    break;
                fullPath = parent;
            }
            return true;
        }

        /// <summary>
        /// The candidate must start with the root plus a separator, compared case-insensitively.
        /// With root ...\log, ...\log\a.txt passes, while ...\log itself and the sibling ...\logs2
        /// both fail.
        /// </summary>
        private static bool IsPathWithinRoot(string rootPath, string candidatePath)
        {
            string root = Path.GetFullPath(rootPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string candidate = Path.GetFullPath(candidatePath);
            return candidate.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Passes the view model to the AppUpdate base constructor and nothing more; the
        /// constructor creates one with this.
        /// </summary>
        private class AppUpdate_Adapter : AppUpdate
        {
            public AppUpdate_Adapter(SystemSettingsViewModel vm) : base(vm) { }
        }

        /// <summary>
        /// Looks the key up in SystemSettingsString for LocalizeDictionary's current culture. A key
        /// that isn't found, or any exception, returns the key itself, so an untranslated entry
        /// shows its key name.
        /// </summary>
        private static string GetLocalizedString(string key)
        {
            try
            {
                var culture = LocalizeDictionary.Instance.Culture;
                return SystemSettingsString.ResourceManager.GetString(key, culture) ?? key;
            }
            catch { return key; }
        }

        #endregion
    }
}
