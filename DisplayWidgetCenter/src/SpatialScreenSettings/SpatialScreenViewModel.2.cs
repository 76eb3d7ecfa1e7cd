/*
 * Mirrors a display device's settings into bindable properties and sends each user change to the
 * device manager singleton as a VCP value or toggle command. LoadDeviceValuesAsync reads every
 * value once and applies it through the Sync methods, while the static _isInitializing flag stops
 * setters from sending anything. SetControlItemInteractionBehavior then enables, disables or
 * forces dependent controls, while _isInteractiveBehavior stops those forced changes from being
 * sent. Slider mouse-up commands re-read the device in the background and resend the last value if
 * it differs. Network interface changes trigger connection refreshes, and a file updater manages
 * an SDK package.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DisplayWidgetCenter.SpatialScreenSettings;
using Serilog;
using static DisplayWidgetCenter.SpatialScreenSettings.AirVisionCommonUtils;
using WPFLocalizeExtension.Engine;
using System.Windows;

namespace DisplayWidgetCenter.SpatialScreenSettings
{
    /// <summary>
    /// ObservableObject supplies SetProperty, which stores the value and raises PropertyChanged
    /// only when the new value differs. Every setter body after SetProperty therefore runs only on
    /// a real change, and assigning the current value again sends nothing to the device.
    /// </summary>
    public class SpatialScreenViewModel : ObservableObject
    {
        #region SpatialScreenViewModel
        /// <summary>
        /// Static, so it is shared by every instance. It starts true, so no setter sends a command
        /// until the first LoadDeviceValuesAsync reaches its finally block and clears it.
        /// </summary>
        private static bool _isInitializing = true;
        /// <summary>
        /// Also static. It is true only while SetControlItemInteractionBehavior runs, so the
        /// properties it forces change the UI without sending device commands or starting another
        /// cascade.
        /// </summary>
        private static bool _isInteractiveBehavior = false; // 新增：用於標記正在進行的交互性行為設定
        /// <summary>
        /// AirVision 設備功能的枚舉，用於標識影響其他設定的特定功能
        /// </summary>
        private enum AirVisionFeature
        {
            /// <summary>
            /// Only ThreeDMode, AspectRatio, FrameRateBoost, Stabilizer, IncreaseBrightness,
            /// SideView and SpatialLock have a case in SetControlItemInteractionBehavior. Passing
            /// any other member, such as ThreeDEffect, only raises and clears the interaction flag.
            /// </summary>
            None,
            FrameRateBoost,           // 開啟影幕降幀
            ElectrochromicDimming,    // 電控調光
            Brightness,               // 亮度
            TextOptimization,         // 畫面優化
            IncreaseBrightness,       // 調亮視覺
            ColorTemperature,         // 色溫
            AspectRatio,              // 影幕比例
            ScreenSize,               // 影幕大小
            ScreenDistance,           // 影幕距離
            ScreenLevelingX,          // 影幕Roll
            ScreenLevelingY,          // 影幕Yaw
            ScreenLevelingZ,          // 影幕Pitch
            IPDAdjustment,            // 雙眼瞳距校正
            SpatialLock,              // 影幕空間鎖定
            SpacialAnchor,            // 堆疊錨定
            Stabilizer,               // 去抖
            AutoTransparancy,         // 自動通透
            ScreenCenter,             // 影幕歸位
            InstantTransparent,       // 一鍵通透
            ThreeDMode,               // 3D
            ThreeDEffect,             // 3D效果
            SideView,                 // 側面視角
        }
        /// <summary>
        /// Localization keys for the side-view list. Array order is also the device index, because
        /// PopulateSideViewOptions adds entries in this order and SideViewModeIndex is sent as the
        /// command value. Example: index 2 shows the text for LeftSide_String and sends 2.
        /// </summary>
        private readonly string[] _sideViewOptionKeys = { "OFF_String", "RightSide_String", "LeftSide_String" };
        /// <summary>
        /// Keys for the 3D mode list, in device-index order. Indices 1 to 3 are the values that the
        /// ThreeDMode cascade treats as 3D on; index 0 turns it off.
        /// </summary>
        private readonly string[] _threeDOptionKeys = { "OFF_String", "HalfSBS_String", "FullSBS_String", "Instant3D_String" };
        /// <summary>
        /// Keys for the 3D effect list, indices 0 to 4, sent unchanged as the ThreeDEffect value by
        /// ThreeDEffectIndex.
        /// </summary>
        private readonly string[] _threeDEffectKeys = { "OFF_String", "Soft_String", "Natural_String", "Enhanced_String", "Extreme_String" };
        /// <summary>
        /// Mouse commands receive the view's MouseEventArgs. Each mouse-up command checks that the
        /// device kept the last value sent while the slider was dragged and resends it if not.
        /// </summary>
        public ICommand ElectrochromicDimmingMouseUpCommand { get; } // Electrochromic Dimming
        public ICommand BrightnessMouseUpCommand { get; }               // Brightness
        public ICommand TextOptimizationMouseUpCommand { get; }         // Text Optimization
        public ICommand ColorTemperatureMouseUpCommand { get; }         // Color Temperature
        public ICommand ScreenSizeMouseUpCommand { get; }               // Screen Size
        public ICommand ScreenSizeMouseDownCommand { get; }             // Screen Size
        public ICommand ScreenDistanceMouseUpCommand { get; }           // Screen Distance
        public ICommand ScreenLevelingXMouseUpCommand { get; }          // Screen LevelingX
        public ICommand ScreenLevelingYMouseUpCommand { get; }          // Screen LevelingY
        public ICommand ScreenLevelingZMouseUpCommand { get; }          // Screen LevelingZ
        public ICommand IPDAdjustmentMouseDownCommand { get; }          // IPD Adjustment
        public ICommand IPDAdjustmentMouseUpCommand { get; }            // IPD Adjustment
        /// <summary>
        /// Button commands take no parameter. Each sends one fixed command and changes no property
        /// of this view model.
        /// </summary>
        public RelayCommand ResetCommand { get; }                       // Reset
        public RelayCommand ScreenCenterApplyCommand { get; }           // Screen Center
        public RelayCommand InstantTransparentApplyCommand { get; }     // Instant Transparent
        public RelayCommand VolumeUpCommand { get; }                    // Volume Up
        public RelayCommand VolumeDownCommand { get; }                  // Volume Down
        /// <summary>
        /// These expose the raw key arrays for binding. The option collections below hold text
        /// already localized in the current culture.
        /// </summary>
        public IEnumerable<string> SideViewOptionKeysForConverter => _sideViewOptionKeys;
        public IEnumerable<string> ThreeDOptionKeysForConverter => _threeDOptionKeys;
        public IEnumerable<string> ThreeDEffectKeysForConverter => _threeDEffectKeys;

        /// <summary>
        /// Allows one OnNetworkChanged pass at a time, so overlapping address-change events never
        /// diff against a snapshot that another pass is replacing.
        /// </summary>
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Interface snapshot from the last completed pass. Each change is diffed against it, and
        /// it is replaced only when a pass finishes without an exception.
        /// </summary>
        private HashSet<NetworkInterfaceInfo> _previousNetworkInterfaces;
        /// <summary>
        /// Set by ConfigureDeviceProtocolAsync and read by LoadFWVersionAsync and SyncColorPreset.
        /// Configuration must run before those, or they see the enum's default value.
        /// </summary>
        private AirVisionDeviceType _currentDeterminedConfigType;
        /// <summary>
        /// Holds the capability text from the last successful LoadCapabilityAsync. It stays null
        /// until that call succeeds.
        /// </summary>
        private StringBuilder capabilityString;
        /// <summary>
        /// Created first in the constructor, so the SDK methods at the end of the class can use it
        /// at any time after construction.
        /// </summary>
        private GenericFileUpdater _updater;

        public SpatialScreenViewModel()
        {
            // Runs before anything else, so _updater is set even if a later step throws.
            InitialXrealSDKUpdater();

            // Subscribing here means every later culture change rebuilds the three option lists
            // through LocalizeDictionary_PropertyChanged.
            LocalizeDictionary.Instance.PropertyChanged += LocalizeDictionary_PropertyChanged;
            // Fills the three drop-down lists in the culture that is current at construction time.
            PopulateSideViewOptions();
            PopulateThreeDOptions();
            PopulateThreeDEffectOptions();

            // Each slider gets its mouse-up check here. ScreenSize and IPD also get a mouse-down
            // handler, which hides the size label or sends the IPD start value.
            ElectrochromicDimmingMouseUpCommand = new RelayCommand<MouseEventArgs>(ElectrochromicDimming_OnMouseUp);
            BrightnessMouseUpCommand = new RelayCommand<MouseEventArgs>(Brightness_OnMouseUp);
            TextOptimizationMouseUpCommand = new RelayCommand<MouseEventArgs>(TextOptimization_OnMouseUp);
            ColorTemperatureMouseUpCommand = new RelayCommand<MouseEventArgs>(ColorTemperature_OnMouseUp);
            ScreenSizeMouseUpCommand = new RelayCommand<MouseEventArgs>(ScreenSize_OnMouseUp);
            ScreenSizeMouseDownCommand = new RelayCommand<MouseEventArgs>(ScreenSize_OnMouseDown);
            ScreenDistanceMouseUpCommand = new RelayCommand<MouseEventArgs>(ScreenDistance_OnMouseUp);
            ScreenLevelingXMouseUpCommand = new RelayCommand<MouseEventArgs>(ScreenLevelingX_OnMouseUp);
            ScreenLevelingYMouseUpCommand = new RelayCommand<MouseEventArgs>(ScreenLevelingY_OnMouseUp);
            ScreenLevelingZMouseUpCommand = new RelayCommand<MouseEventArgs>(ScreenLevelingZ_OnMouseUp);
            IPDAdjustmentMouseUpCommand = new RelayCommand<MouseEventArgs>(IPDAdjustment_OnMouseUp);
            IPDAdjustmentMouseDownCommand = new RelayCommand<MouseEventArgs>(IPDAdjustment_OnMouseDown);
            ResetCommand = new RelayCommand(Reset_Click);
            ScreenCenterApplyCommand = new RelayCommand(ScreenCenterApply_Click);
            InstantTransparentApplyCommand = new RelayCommand(InstantTransparentApply_Click);
            VolumeUpCommand = new RelayCommand(VolumeUp_Click);
            VolumeDownCommand = new RelayCommand(VolumeDown_Click);

            // The baseline is taken before subscribing, so the first address-change event has a
            // snapshot to diff against.
            _previousNetworkInterfaces = NetworkDeviceCheckHelper.GetCurrentNetworkInterfaces();
            // NetworkChange is static, so this handler keeps a reference to the instance until it
            // is removed.
            NetworkChange.NetworkAddressChanged += OnNetworkChanged;
        }
        /// <summary>
        /// Removes the handler added in the constructor.
        /// </summary>
        ~SpatialScreenViewModel()
        {
            NetworkChange.NetworkAddressChanged -= OnNetworkChanged;
        }
        /// <summary>
        /// Async void event handler. It awaits the semaphore, diffs the current interfaces against
        /// the snapshot in both directions, and awaits one connection-status refresh per added
        /// interface and one per removed interface. Example: previous {A, B} and current {B, C}
        /// give added C and removed A, so the status is refreshed twice. Exceptions are logged and
        /// the semaphore is always released.
        /// </summary>
        private async void OnNetworkChanged(object sender, EventArgs e)
        {
            await _semaphore.WaitAsync();
            try
            {
                var currentNetworkInterfaces = NetworkDeviceCheckHelper.GetCurrentNetworkInterfaces();
                // Except yields interfaces present now but absent from the snapshot. Each one
                // triggers its own awaited refresh, so refreshes run one after another, never in
                // parallel.
                var addedDevices = currentNetworkInterfaces.Except(_previousNetworkInterfaces).ToList();

                foreach (var device in addedDevices)
                {
                    Log.Information($"[ColorCalibrationPage::OnNetworkChanged] Detect Device Attached: {device.Name}, Type: {device.Type.ToString()}, Status: {device.Status.ToString()}");
                    await AirVisionDeviceManager.Instance.UpdateGlassesConnectionStatus();
                }
                var removedDevices = _previousNetworkInterfaces.Except(currentNetworkInterfaces).ToList();
                foreach (var device in removedDevices)
                {
                    Log.Information($"[ColorCalibrationPage::OnNetworkChanged] Detect Device Removed: {device.Name}, Type: {device.Type.ToString()}");
                    await AirVisionDeviceManager.Instance.UpdateGlassesConnectionStatus();
                }
                // Reached only if no refresh threw. After an exception the old snapshot stays, so
                // the next event diffs against it again and repeats the missed changes.
                _previousNetworkInterfaces = currentNetworkInterfaces;
                Log.Information($"[ColorCalibrationPage::OnNetworkChanged] Network status analysis completed !!");
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::UpdateGlassesConnectionStatus] Error: {ex.ToString()}");
            }
            finally
            {
                _semaphore.Release();
            }
        }
        // =======================================
       
        /// <summary>
        /// 根據設備功能的值設置其他控件項的交互性行為
        /// </summary>
        /// <param name="feature">要檢查交互性行為的 AirVision 設備功能</param>
        /// <param name="value">要檢查交互性行為的值</param>
        private void SetControlItemInteractionBehavior(AirVisionFeature feature, uint value)
        {
            // Raising the flag first makes every setter below update only the UI. Without it,
            // forcing ThreeDModeIndex or Ratio16v9Checked would send commands and call back into
            // this method.
            _isInteractiveBehavior = true;
            switch (feature)
            {
                // 3D values 1 to 3 reset side view to 0, disable the side view, IPD and ratio
                // controls, check 16:9 and clear the frame boost check. Value 0 re-enables those
                // controls but restores none of the forced values.
                case AirVisionFeature.ThreeDMode:
                    // 立即3D 半寬3D 全寬3D可以調整
                    if (value == 1 || value == 2 || value == 3)
                    {
                        SideViewModeIndex = 0; // 關閉側面視角
                        SideViewEnabled = false; // 關閉側面視角選項的開啟
                        IPDAdjustmentEnabled = false; // 關閉瞳距選項的開啟
                        Ratio16v9Checked = true; // 強制使用 16:9
                        RatioEnabled = false; // 關閉比例選項的開啟
                        FrameRateBoostChecked = false; // 關閉 FrameRateBoost 
                    }
                    else
                    {
                        SideViewEnabled = true; // 打開側面視角選項的開啟
                        IPDAdjustmentEnabled = true; // 打開瞳距選項的開啟
                        RatioEnabled = true; // 打開比例選項的開啟
                    }
                    break;
                // Values are the codes sent by SetAspectRatio: 3 is 4:3, 4 is 5:4, 7 is 21:9, 8 is
                // 32:9 and 21 is 9:16. Example: choosing 21:9 sends 7, so side view resets to 0,
                // spatial lock is checked and disabled, and 3D mode goes to 0. Codes 5 (16:9), 25
                // (16:18) and 0 take the else branch.
                case AirVisionFeature.AspectRatio:
                    // 4:3、5:4、21:9、32:9、9:16 比例下的限制
                    if (value == 3 || value == 4 || value == 7 || value == 8 || value == 21)
                    {
                        SideViewModeIndex = 0; // 關閉側面視角
                        SideViewEnabled = false; // 關閉側面視角選項的開啟
                        IPDAdjustmentEnabled = false; // 關閉瞳距選項的開啟
                        SpatialLockChecked = true; // 強制打開 SpatialLock
                        SpatialLockEnabled = false; // 關閉螢幕空間鎖定選項的開啟
                        ThreeDModeIndex = 0; // 強制關閉3D模式
                        FrameRateBoostChecked = false; // 關閉 FrameRateBoost 
                    }
                    else
                    {
                        SideViewEnabled = true; // 打開側面視角選項的開啟
                        IPDAdjustmentEnabled = true; // 打開瞳距選項的開啟
                        SpatialLockEnabled = true; // 打開開啟
                    }
                    break;
                // Only the on value acts. Turning the boost off leaves the ratio and 3D mode as
                // they are.
                case AirVisionFeature.FrameRateBoost:
                    // 開啟影幕降幀 強制16:9 強制關閉3D
                    if (value == 1)
                    {
                        Ratio16v9Checked = true; // 強制使用 16:9
                        ThreeDModeIndex = 0;
                    }
                    break;
                // Stabilizer on clears and disables the brightness boost, clears spatial lock and
                // checks 16:9. Off only re-enables the boost. Both cases schedule a brightness
                // re-read 500 ms later on a pool thread.
                case AirVisionFeature.Stabilizer:
                    // 關閉增亮視覺 關閉螢幕空間鎖定
                    if (value == 1)
                    {
                        IncreaseBrightnessChecked = false; // 強制關閉增亮視覺
                        IncreaseBrightnessEnabled = false; // 強制關閉增亮視覺選項的開啟
                        SpatialLockChecked = false; // 強制關閉螢幕空間鎖定
                        Ratio16v9Checked = true; // 強制使用 16:9
                    }
                    else
                    {
                        IncreaseBrightnessEnabled = true;
                    }
                    ReloadBrightness();
                    break;
                // Brightness boost on clears the stabilizer check. Both on and off schedule a
                // brightness re-read, because the boost can change the device's brightness value.
                case AirVisionFeature.IncreaseBrightness:
                    // 開啟增亮視覺 關閉去抖 亮度值可以調整
                    if (value == 1)
                    {
                        StabilizerChecked = false; // 強制關閉去抖
                    }
                    ReloadBrightness();
                    break;
                // Side-view values 1 and 2, the right and left entries in key order, disable the
                // distance slider. Any other value enables it again.
                case AirVisionFeature.SideView:
                    // 開啟側面視角 關閉影幕距離調整選項
                    if (value == 1 || value == 2)
                    {
                        ScreenDistanceEnabled = false; // 強制關閉影幕距離調整
                    }
                    else
                    {
                        ScreenDistanceEnabled = true;
                    }
                    break;
                // Spatial lock on enables the center button and all three leveling sliders, clears
                // the brightness boost and re-reads brightness. Value 0 disables those controls.
                // Any other value changes nothing.
                case AirVisionFeature.SpatialLock:
                    // 開啟空間鎖定 影幕歸位開啟 螢幕Roll、Yaw、Pitch開啟 強制關閉增亮
                    if (value == 1)
                    {
                        ScreenCenterEnabled = true;
                        ScreenLevelingXEnabled = true;
                        ScreenLevelingYEnabled = true;
                        ScreenLevelingZEnabled = true;
                        IncreaseBrightnessChecked = false;
                        ReloadBrightness();
                    }
                    // 關閉空間鎖定 影幕歸位關閉 螢幕Roll、Yaw、Pitch關閉
                    else if (value == 0)
                    {
                        ScreenCenterEnabled = false;
                        ScreenLevelingXEnabled = false;
                        ScreenLevelingYEnabled = false;
                        ScreenLevelingZEnabled = false;
                    }
                    break;
            }
            // Cleared when the switch ends. The setters above never start a nested call, because
            // each returns early while the flag is set.
            _isInteractiveBehavior = false;
        }

        /// <summary>
        /// 忽略一些物件的初始化動作, 因為這會影響交互行為的判斷
        /// </summary>
        // 影像處理->影幕模式下拉式選單
        public ObservableCollection<string> SideViewOptions { get; } = new ObservableCollection<string>();

        /// <summary>
        /// Selection key for the side-view list. It is written only through
        /// SelectedSideViewOptionKey.
        /// </summary>
        private string _selectedSideViewOptionKey; // 新增：儲存當前選定的鍵

        /// <summary>
        /// Only stores the key and raises change notification. No device command is sent from this
        /// setter in any case; the side-view mode goes out through SideViewModeIndex.
        /// </summary>
        public string SelectedSideViewOptionKey // 綁定的新屬性
        {
            get => _selectedSideViewOptionKey;
            set
            {
                if (SetProperty(ref _selectedSideViewOptionKey, value))
                {
                    if (_isInitializing) return;// 忽略一些物件的初始化動作, 因為這會影響交互行為的判斷
                    if (_isInteractiveBehavior) return; // 忽略觸發的交互行為的判斷
                }
            }
        }

        // 影像處理->影幕模式下拉式選單
        public ObservableCollection<string> ThreeDOptions { get; } = new ObservableCollection<string>();

        private string _threeDOptionKey; // 新增：儲存當前選定的鍵
        /// <summary>
        /// Like SelectedSideViewOptionKey, this sends nothing to the device. The 3D mode itself is
        /// sent through ThreeDModeIndex.
        /// </summary>
        public string ThreeDOptionKey // 綁定的新屬性
        {
            get => _threeDOptionKey;
            set
            {
                if (SetProperty(ref _threeDOptionKey, value))
                {
                    if (_isInitializing) return;// 忽略一些物件的初始化動作, 因為這會影響交互行為的判斷
                    if (_isInteractiveBehavior) return; // 忽略觸發的交互行為的判斷
                }
            }
        }

        // 影像處理->影幕模式下拉式選單
        public ObservableCollection<string> ThreeDEffectOptions { get; } = new ObservableCollection<string>();

        private string _threeDEffectKey; // 新增：儲存當前選定的鍵

        /// <summary>
        /// Stores and notifies only. The effect reaches the device through ThreeDEffectIndex.
        /// </summary>
        public string ThreeDEffectKey // 綁定的新屬性
        {
            get => _threeDEffectKey;
            set
            {
                if (SetProperty(ref _threeDEffectKey, value))
                {
                    if (_isInitializing) return;// 忽略一些物件的初始化動作, 因為這會影響交互行為的判斷
                    if (_isInteractiveBehavior) return; // 忽略觸發的交互行為的判斷
                }
            }
        }

        // 影像處理->影幕降幀
        private bool _frameRateBoostEnabled = true;
        /// <summary>
        /// Enabled flags like this one only gate a control in the view. Their setters send nothing
        /// and start no cascade.
        /// </summary>
        public bool FrameRateBoostEnabled
        {
            get => _frameRateBoostEnabled;
            set => SetProperty(ref _frameRateBoostEnabled, value);
        }

        // 影像處理->影幕降幀
        private bool _overclockingChecked = false;
        /// <summary>
        /// Toggle setters share one pattern. SetProperty stores the value, the two static flags
        /// stop commands during loading and cascades, and otherwise the matching Set method sends
        /// the toggle.
        /// </summary>
        public bool OverclockingChecked
        {
            get => _overclockingChecked;
            set
            {
                if (SetProperty(ref _overclockingChecked, value))
                {
                    if (_isInitializing || _isInteractiveBehavior) return;
                    SetOverclocking(OverclockingChecked);
                }
            }
        }

        // 影像處理->影幕降幀
        private bool _frameRateBoostChecked = false;
        /// <summary>
        /// Checking this from the UI also forces 16:9 and 3D mode 0 through SetFrameRateBoost's
        /// cascade. Those forced changes send no commands of their own.
        /// </summary>
        public bool FrameRateBoostChecked
        {
            get => _frameRateBoostChecked;
            set
            {
                if (SetProperty(ref _frameRateBoostChecked, value))
                {
                    if (_isInitializing || _isInteractiveBehavior) return;
                    SetFrameRateBoost(FrameRateBoostChecked);
                }
            }
        }

        // 音頻協議勾選
        private bool _audioProtocolChecked = false;
        /// <summary>
        /// Changing this from the UI switches the audio mode and schedules a device disconnect two
        /// seconds later; see SetAudioProtocol.
        /// </summary>
        public bool AudioProtocolChecked
        {
            get => _audioProtocolChecked;
            set
            {
                if (SetProperty(ref _audioProtocolChecked, value))
                {
                    if (_isInitializing || _isInteractiveBehavior) return;
                    SetAudioProtocol(AudioProtocolChecked);
                }
            }
        }

        // 音量勾選啟用
        private bool _audioVolumeEnabled = true;
        public bool AudioVolumeEnabled
        {
            get => _audioVolumeEnabled;
            set => SetProperty(ref _audioVolumeEnabled, value);
        }

        // 音量數值
        private double _audioVolumeValue = 0;
        /// <summary>
        /// The slider value is cast to uint, so any fraction is dropped (7.6 sends 7). That integer
        /// becomes the pre-value that the volume sync and commands use.
        /// </summary>
        public double AudioVolumeValue
        {
            get => _audioVolumeValue;
            set
            {
                if (SetProperty(ref _audioVolumeValue, value))
                {
                    if (_isInitializing || _isInteractiveBehavior) return;
                    isValueChanged = true;
                    audioVolumePreValue = (uint)AudioVolumeValue;
                    SetAudioVolume((uint)AudioVolumeValue);
                    AudioVolumeString = AudioVolumeValue.ToString();
                }
            }
        }

        // 音量數值 (尺寸 MAX)
        private double _audioVolumeMaxValue = 10;
        /// <summary>
        /// Default ceiling of 10 until SyncAudioVolume replaces it with the low byte of the
        /// device's maximum.
        /// </summary>
        public double AudioVolumeMaxValue
        {
            get => _audioVolumeMaxValue;
            set => SetProperty(ref _audioVolumeMaxValue, value);
        }

        // 音量數值 (尺寸 MIN)
        private double _audioVolumeMinValue = 0.0;
        public double AudioVolumeMinValue
        {
            get => _audioVolumeMinValue;
            set => SetProperty(ref _audioVolumeMinValue, value);
        }

        private string _audioVolumeString = "0";
        public string AudioVolumeString
        {
            get => _audioVolumeString;
            set => SetProperty(ref _audioVolumeString, value);
        }

        // 影像處理->電控調光
        private bool _electrochromicDimmingEnabled = true;
        public bool ElectrochromicDimmingEnabled
        {
            get => _electrochromicDimmingEnabled;
            set => SetProperty(ref _electrochromicDimmingEnabled, value);
        }

        // 影像處理->電控調光
        private double _electrochromicDimmingValue = 0.0;
        /// <summary>
        /// The label is one-based while the device value starts at 0. Example: slider 2 sends 2 and
        /// shows "3".
        /// </summary>
        public double ElectrochromicDimmingValue
        {
            get => _electrochromicDimmingValue;
            set
            {
                if (SetProperty(ref _electrochromicDimmingValue, value))
                {
                    if (_isInitializing || _isInteractiveBehavior) return;
                    isValueChanged = true;
                    electrochromicDimmingPreValue = (uint)ElectrochromicDimmingValue;
                    SetElectrochromicDimming((uint)ElectrochromicDimmingValue);
                    ElectrochromicDimmingString = (ElectrochromicDimmingValue + 1).ToString();
                }
            }
        }

        // 影像處理->電控調光
        private double _electrochromicDimmingMaxValue = 3;
        /// <summary>
        /// Default 3 matches the fallback SyncElectrochromicDimming uses when the device reports no
        /// maximum.
        /// </summary>
        public double ElectrochromicDimmingMaxValue
        {
            get => _electrochromicDimmingMaxValue;
            set => SetProperty(ref _electrochromicDimmingMaxValue, value);
        }

        // 影像處理->電控調光
        private double _electrochromicDimmingMinValue = 0.0;
        public double ElectrochromicDimmingMinValue
        {
            get => _electrochromicDimmingMinValue;
            set => SetProperty(ref _electrochromicDimmingMinValue, value);
        }

        private string _electrochromicDimmingString = "1";
        public string ElectrochromicDimmingString
        {
            get => _electrochromicDimmingString;
            set => SetProperty(ref _electrochromicDimmingString, value);
        }

        // 影像處理->亮度啟用
        private bool _brightnessEnabled = true;
        public bool BrightnessEnabled
        {
            get => _brightnessEnabled;
            set => SetProperty(ref _brightnessEnabled, value);
        }

        // 影像處理->亮度
        private double _brightnessValue = 0.0;
        /// <summary>
        /// Same shape as the dimming slider. The device range starts at 0 and the label adds 1, so
        /// the default maximum of 10 shows "11".
        /// </summary>
        public double BrightnessValue
        {
            get => _brightnessValue;
            set
            {
                if (SetProperty(ref _brightnessValue, value))
                {
                    if (_isInitializing || _isInteractiveBehavior) return;
                    isValueChanged = true;
                    brightnessPreValue = (uint)BrightnessValue;
                    SetBrightness((uint)BrightnessValue);
                    BrightnessString = (BrightnessValue + 1).ToString();
                }
            }
        }

        // 影像處理->亮度
        private double _brightnessMaxValue = 10;
        public double BrightnessMaxValue
        {
            get => _brightnessMaxValue;
            set => SetProperty(ref _brightnessMaxValue, value);
        }

        // 影像處理->亮度
        private double _brightnessMinValue = 0.0;
        public double BrightnessMinValue
        {
            get => _brightnessMinValue;
            set => SetProperty(ref _brightnessMinValue, value);
        }

        private string _brightnessString = "1";
        public string BrightnessString
        {
            get => _brightnessString;
            set => SetProperty(ref _brightnessString, value);
        }

        // 影像處理->畫面優化啟用
        private bool _textOptimizationEnabled = true;
        public bool TextOptimizationEnabled
        {
            get => _textOptimizationEnabled;
            set => SetProperty(ref _textOptimizationEnabled, value);
        }

        // 影像處理->畫面優化
        private double _textOptimizationValue = 0.0;
        /// <summary>
        /// Unlike most sliders it has no label string. The value is cast to uint, stored as the
        /// pre-value and sent directly.
        /// </summary>
        public double TextOptimizationValue
        {
            get => _textOptimizationValue;
            set
            {
                if (SetProperty(ref _textOptimizationValue, value))
                {
                    if (_isInitializing || _isInteractiveBehavior) return;
                    isValueChanged = true;
                    textOptimizationPreValue = (uint)TextOptimizationValue;
                    SetTextOptimization((uint)TextOptimizationValue);
                }
            }
        }

        // 影像處理->畫面優化
        private double _textOptimizationMaxValue = 0.0;
        /// <summary>
        /// Starts at 0, so the slider has no range until SyncTextOptimization sets the device
        /// maximum or its fallback of 4.
        /// </summary>
        public double TextOptimizationMaxValue
        {
            get => _textOptimizationMaxValue;
            set => SetProperty(ref _textOptimizationMaxValue, value);
        }

        // 影像處理->增亮視覺啟用
        private bool _increaseBrightnessEnabled = true;
        public bool IncreaseBrightnessEnabled
        {
            get => _increaseBrightnessEnabled;
            set => SetProperty(ref _increaseBrightnessEnabled, value);
        }

        // 影像處理->增亮視覺
        private bool _increaseBrightnessChecked = false;
        /// <summary>
        /// Checking this from the UI clears the stabilizer check in the cascade and schedules a
        /// brightness re-read.
        /// </summary>
        public bool IncreaseBrightnessChecked
        {
            get => _increaseBrightnessChecked;
            set
            {
                if (SetProperty(ref _increaseBrightnessChecked, value))
                {
                    if (_isInitializing || _isInteractiveBehavior) return;
                    SetIncreaseBrightness(IncreaseBrightnessChecked);
                }
            }
        }

        // 影像處理->色溫啟用
        private bool _colorTemperatureEnabled = true;
        public bool ColorTemperatureEnabled
        {
            get => _colorTemperatureEnabled;
            set => SetProperty(ref _colorTemperatureEnabled, value);
        }

        // 影像處理->色溫
        private double _colorTemperatureValue = 0.0;
        /// <summary>
        /// Holds a slider position from 0 to 9, not a device code. SetColorTemp turns the position
        /// into a preset code before sending.
        /// </summary>
        public double ColorTemperatureValue
        {
            get => _colorTemperatureValue;
            set
            {
                if (SetProperty(ref _colorTemperatureValue, value))
                {
                    if (_isInitializing || _isInteractiveBehavior) return;
                    isValueChanged = true;
                    SetColorTemp((uint)ColorTemperatureValue);
                }
            }
        }

        // 影像處理->色溫
        private double _colorTemperatureMaxValue = 9;
        /// <summary>
        /// Default 9 allows all ten positions. SyncColorPreset sets it from the device, then
        /// overrides it per device type.
        /// </summary>
        public double ColorTemperatureMaxValue
        {
            get => _colorTemperatureMaxValue;
            set => SetProperty(ref _colorTemperatureMaxValue, value);
        }

        /// <summary>
        /// Label text such as "6500K", filled by SetColorTemp and GetColorTempString.
        /// </summary>
        private string _colorTempString;
        public string ColorTempString
        {
            get => _colorTempString;
            set => SetProperty(ref _colorTempString, value);
        }

        // 影像處理->影幕比例啟用
        private bool _ratioEnabled = true;
        public bool RatioEnabled
        {
            get => _ratioEnabled;
            set => SetProperty(ref _ratioEnabled, value);
        }

        // 影像處理->影幕比例 4v3
        private bool _ratio4v3Checked = false;
        /// <summary>
        /// Only the change to true sends a command; a change to false returns at once. If the view
        /// clears the old ratio when a new one is picked, one selection still sends one command,
        /// not two.
        /// </summary>
        public bool Ratio4v3Checked
        {
            get => _ratio4v3Checked;
            set
            {
                if (SetProperty(ref _ratio4v3Checked, value))
                {
                    if (!_ratio4v3Checked) return;
                    if (_isInitializing || _isInteractiveBehavior) return;
                    SetAspectRatio(VCPAspectRatio.RT_4v3);
                }
            }
        }

        // 影像處理->影幕比例 5v4
        private bool _ratio5v4Checked = false;
        public bool Ratio5v4Checked
        {
            get => _ratio5v4Checked;
            set
            {
                if (SetProperty(ref _ratio5v4Checked, value))
                {
                    if (!_ratio5v4Checked) return;
                    if (_isInitializing || _isInteractiveBehavior) return;
                    SetAspectRatio(VCPAspectRatio.RT_5v4);
                }
            }
        }

        // 影像處理->影幕比例 16v9
        private bool _ratio16v9Checked = false;
        /// <summary>
        /// Also the fallback ratio. SyncAspectRatio checks it for unknown codes, and the 3D, frame
        /// boost and stabilizer cascades force it.
        /// </summary>
        public bool Ratio16v9Checked
        {
            get => _ratio16v9Checked;
            set
            {
                if (SetProperty(ref _ratio16v9Checked, value))
                {
                    if (!_ratio16v9Checked) return;
                    if (_isInitializing || _isInteractiveBehavior) return;
                    SetAspectRatio(VCPAspectRatio.RT_16v9);
                }
            }
        }

        // 影像處理->影幕比例 21v9
        private bool _ratio21v9Checked = false;
        public bool Ratio21v9Checked
        {
            get => _ratio21v9Checked;
            set
            {
                if (SetProperty(ref _ratio21v9Checked, value))
                {
                    if (!_ratio21v9Checked) return;
                    if (_isInitializing || _isInteractiveBehavior) return;
                    SetAspectRatio(VCPAspectRatio.RT_21v9);
                }
            }
        }

        // 影像處理->影幕比例 32v9
        private bool _ratio32v9Checked = false;
        public bool Ratio32v9Checked
        {
            get => _ratio32v9Checked;
            set
            {
                if (SetProperty(ref _ratio32v9Checked, value))
                {
                    if (!_ratio32v9Checked) return;
                    if (_isInitializing || _isInteractiveBehavior) return;
                    SetAspectRatio(VCPAspectRatio.RT_32v9);
                }
            }
        }

        // 影像處理->影幕比例 16v18
        private bool _ratio16v18Checked = false;
        public bool Ratio16v18Checked
        {
            get => _ratio16v18Checked;
            set
            {
                if (SetProperty(ref _ratio16v18Checked, value))
                {
                    if (!_ratio16v18Checked) return;
                    if (_isInitializing || _isInteractiveBehavior) return;
                    SetAspectRatio(VCPAspectRatio.RT_16v18);
                }
            }
        }

        // 影像處理->影幕比例 9v16
        private bool _ratio9v16Checked = false;
        public bool Ratio9v16Checked
        {
            get => _ratio9v16Checked;
            set
            {
                if (SetProperty(ref _ratio9v16Checked, value))
                {
                    if (!_ratio9v16Checked) return;
                    if (_isInitializing || _isInteractiveBehavior) return;
                    SetAspectRatio(VCPAspectRatio.RT_9v16);
                }
            }
        }

        // 螢幕大小
        private bool _screenSizeEnabled = true;
        public bool ScreenSizeEnabled
        {
            get => _screenSizeEnabled;
            set => SetProperty(ref _screenSizeEnabled, value);
        }

        // 螢幕大小
        private double _screenSizeValue = 0.0;
        /// <summary>
        /// Raw device value with no derived label. The simulated size label is refreshed on
        /// mouse-up instead.
        /// </summary>
        public double ScreenSizeValue
        {
            get => _screenSizeValue;
            set
            {
                if (SetProperty(ref _screenSizeValue, value))
                {
                    if (_isInitializing || _isInteractiveBehavior) return;
                    isValueChanged = true;
                    screenSizePreValue = (uint)ScreenSizeValue;
                    SetScreenSize((uint)ScreenSizeValue);
                }
            }
        }

        // 螢幕大小
        private double _screenSizeMaxValue = 0.0;
        /// <summary>
        /// After SyncScreenSize, this holds only the high byte of the device maximum; see
        /// UpdateScreenSizeRange.
        /// </summary>
        public double ScreenSizeMaxValue
        {
            get => _screenSizeMaxValue;
            set => SetProperty(ref _screenSizeMaxValue, value);
        }

        // 螢幕大小
        private double _screenSizeMinValue = 0.0;
        public double ScreenSizeMinValue
        {
            get => _screenSizeMinValue;
            set => SetProperty(ref _screenSizeMinValue, value);
        }

        // 螢幕大小所對應的虛擬數值
        private string _screenSimSizeValue;
        /// <summary>
        /// Text such as "42 inch", built from the device's simulated size value.
        /// </summary>
        public string ScreenSimSizeValue
        {
            get => _screenSimSizeValue;
            set => SetProperty(ref _screenSimSizeValue, value);
        }

        // 影像處理->影幕大小
        private bool _isScreenSimSizeVisiable = false;
        /// <summary>
        /// Hidden on mouse-down and shown again after mouse-up has re-read the simulated size, so a
        /// size from before the drag is not shown during it.
        /// </summary>
        public bool IsScreenSimSizeVisiable
        {
            get => _isScreenSimSizeVisiable;
            set => SetProperty(ref _isScreenSimSizeVisiable, value);
        }

        // 影像處理->影幕距離啟用
        private bool _screenDistanceEnabled = true;
        public bool ScreenDistanceEnabled
        {
            get => _screenDistanceEnabled;
            set => SetProperty(ref _screenDistanceEnabled, value);
        }

        // 影像處理->影幕距離
        private double _screenDistanceValue = 0.0;
        /// <summary>
        /// The label is one tenth of the device value. Example: slider 25 sends 25 and shows "2.5".
        /// </summary>
        public double ScreenDistanceValue
        {
            get => _screenDistanceValue;
            set
            {
                if (SetProperty(ref _screenDistanceValue, value))
                {
                    if (_isInitializing || _isInteractiveBehavior) return;
                    isValueChanged = true;
                    screenDistancePreValue = (uint)ScreenDistanceValue;
                    SetScreenDistance((uint)ScreenDistanceValue);
                    ScreenDistanceString = (ScreenDistanceValue / (double)10).ToString();
                }
            }
        }

        // 影像處理->影幕距離
        private double _screenDistanceMaxValue = 100;
        /// <summary>
        /// UpdateScreenDistanceRange resets the range to 10..100 after every sync, whatever maximum
        /// the device reports.
        /// </summary>
        public double ScreenDistanceMaxValue
        {
            get => _screenDistanceMaxValue;
            set => SetProperty(ref _screenDistanceMaxValue, value);
        }

        // 影像處理->影幕距離
        private double _screenDistanceMinValue = 10;
        public double ScreenDistanceMinValue
        {
            get => _screenDistanceMinValue;
            set => SetProperty(ref _screenDistanceMinValue, value);
        }

        private string _screenDistanceString = "1";
        public string ScreenDistanceString
        {
            get => _screenDistanceString;
            set => SetProperty(ref _screenDistanceString, value);
        }

        // 影像處理->影幕Roll啟用
        private bool _screenLevelingXEnabled = true;
        public bool ScreenLevelingXEnabled
        {
            get => _screenLevelingXEnabled;
            set => SetProperty(ref _screenLevelingXEnabled, value);
        }

        // 影像處理->影幕Roll
        private double _screenLevelingXValue = 0.0;
        /// <summary>
        /// Leveling values center on 128. SetScreenLevelingX builds the label at 0.5° per step, so
        /// 134 shows "3°".
        /// </summary>
        public double ScreenLevelingXValue
        {
            get => _screenLevelingXValue;
            set
            {
                if (SetProperty(ref _screenLevelingXValue, value))
                {
                    if (_isInitializing || _isInteractiveBehavior) return;
                    isValueChanged = true;
                    SetScreenLevelingX((uint)ScreenLevelingXValue);
                }
            }
        }

        // 影像處理->影幕Roll
        private double _screenLevelingXMaxValue = 0;
        /// <summary>
        /// Starts at 0. SyncScreenLevelingRoll sets it from the device, and
        /// UpdateScreenLevelingRollRange mirrors it around 128 to get the minimum.
        /// </summary>
        public double ScreenLevelingXMaxValue
        {
            get => _screenLevelingXMaxValue;
            set => SetProperty(ref _screenLevelingXMaxValue, value);
        }

        // 影像處理->影幕Roll
        private double _screenLevelingXMinValue = 0;
        public double ScreenLevelingXMinValue
        {
            get => _screenLevelingXMinValue;
            set => SetProperty(ref _screenLevelingXMinValue, value);
        }

        private string _screenLevelingXString;
        public string ScreenLevelingXString
        {
            get => _screenLevelingXString;
            set => SetProperty(ref _screenLevelingXString, value);
        }

        // 影像處理->影幕Yaw啟用
        private bool _screenLevelingYEnabled = true;
        public bool ScreenLevelingYEnabled
        {
            get => _screenLevelingYEnabled;
            set => SetProperty(ref _screenLevelingYEnabled, value);
        }

        // 影像處理->影幕Yaw
        private double _screenLevelingYValue = 0.0;
        /// <summary>
        /// Same 128-centered scheme as roll, with the label from SetScreenLevelingY.
        /// </summary>
        public double ScreenLevelingYValue
        {
            get => _screenLevelingYValue;
            set
            {
                if (SetProperty(ref _screenLevelingYValue, value))
                {
                    if (_isInitializing || _isInteractiveBehavior) return;
                    isValueChanged = true;
                    SetScreenLevelingY((uint)ScreenLevelingYValue);
                }
            }
        }

        // 影像處理->影幕Yaw
        private double _screenLevelingYMaxValue = 0;
        public double ScreenLevelingYMaxValue
        {
            get => _screenLevelingYMaxValue;
            set => SetProperty(ref _screenLevelingYMaxValue, value);
        }

        // 影像處理->影幕Yaw
        private double _screenLevelingYMinValue = 0;
        public double ScreenLevelingYMinValue
        {
            get => _screenLevelingYMinValue;
            set => SetProperty(ref _screenLevelingYMinValue, value);
        }

        private string _screenLevelingYString;
        public string ScreenLevelingYString
        {
            get => _screenLevelingYString;
            set => SetProperty(ref _screenLevelingYString, value);
        }

        // 影像處理->影幕Pitch啟用
        private bool _screenLevelingZEnabled = true;
        public bool ScreenLevelingZEnabled
        {
            get => _screenLevelingZEnabled;
            set => SetProperty(ref _screenLevelingZEnabled, value);
        }

        // 影像處理->影幕Pitch
        private double _screenLevelingZValue = 0.0;
        /// <summary>
        /// Same 128-centered scheme as roll, with the label from SetScreenLevelingZ.
        /// </summary>
        public double ScreenLevelingZValue
        {
            get => _screenLevelingZValue;
            set
            {
                if (SetProperty(ref _screenLevelingZValue, value))
                {
                    if (_isInitializing || _isInteractiveBehavior) return;
                    isValueChanged = true;
                    SetScreenLevelingZ((uint)ScreenLevelingZValue);
                }
            }
        }

        // 影像處理->影幕Pitch
        private double _screenLevelingZMaxValue = 0;
        public double ScreenLevelingZMaxValue
        {
            get => _screenLevelingZMaxValue;
            set => SetProperty(ref _screenLevelingZMaxValue, value);
        }

        // 影像處理->影幕Pitch
        private double _screenLevelingZMinValue = 0;
        public double ScreenLevelingZMinValue
        {
            get => _screenLevelingZMinValue;
            set => SetProperty(ref _screenLevelingZMinValue, value);
        }

        private string _screenLevelingZString;
        public string ScreenLevelingZString
        {
            get => _screenLevelingZString;
            set => SetProperty(ref _screenLevelingZString, value);
        }

        // 影像處理->雙眼瞳距校正啟用
        private bool _ipdAdjustmentEnabled = true;
        public bool IPDAdjustmentEnabled
        {
            get => _ipdAdjustmentEnabled;
            set => SetProperty(ref _ipdAdjustmentEnabled, value);
        }

        // 影像處理->雙眼瞳距校正
        private double _ipdAdjustmentValue = 0;
        /// <summary>
        /// Holds only the low byte of the device value, centered on 128. SetIPDAdjustment adds 256
        /// before sending.
        /// </summary>
        public double IPDAdjustmentValue
        {
            get => _ipdAdjustmentValue;
            set
            {
                if (SetProperty(ref _ipdAdjustmentValue, value))
                {
                    if (_isInitializing || _isInteractiveBehavior) return;
                    isValueChanged = true;
                    SetIPDAdjustment((uint)IPDAdjustmentValue);
                }
            }
        }

        // 影像處理->雙眼瞳距校正
        private double _ipdAdjustmentMaxValue = 0;
        public double IPDAdjustmentMaxValue
        {
            get => _ipdAdjustmentMaxValue;
            set => SetProperty(ref _ipdAdjustmentMaxValue, value);
        }

        // 影像處理->雙眼瞳距校正
        private double _ipdAdjustmentMinValue = 0;
        /// <summary>
        /// Overwritten with a fixed 122 by SyncIPDAdjustment.
        /// </summary>
        public double IPDAdjustmentMinValue
        {
            get => _ipdAdjustmentMinValue;
            set => SetProperty(ref _ipdAdjustmentMinValue, value);
        }

        private string _ipdAdjustmentString;
        public string IPDAdjustmentString
        {
            get => _ipdAdjustmentString;
            set => SetProperty(ref _ipdAdjustmentString, value);
        }

        // 影像處理->影幕空間鎖定啟用
        private bool _spatialLockEnabled = true;
        public bool SpatialLockEnabled
        {
            get => _spatialLockEnabled;
            set => SetProperty(ref _spatialLockEnabled, value);
        }

        // 影像處理->影幕空間鎖定
        private bool _spatialLockChecked = false;
        /// <summary>
        /// The device bit for this feature is inverted. SetSpatialLock and SyncToggleFeature both
        /// translate it, so this property is true when the lock is on.
        /// </summary>
        public bool SpatialLockChecked
        {
            get => _spatialLockChecked;
            set
            {
                if (SetProperty(ref _spatialLockChecked, value))
                {
                    if (_isInitializing || _isInteractiveBehavior) return;
                    SetSpatialLock(SpatialLockChecked);
                }
            }
        }

        // 影像處理->去抖啟用
        private bool _stabilizerEnabled = true;
        public bool StabilizerEnabled
        {
            get => _stabilizerEnabled;
            set => SetProperty(ref _stabilizerEnabled, value);
        }

        // 影像處理->去抖
        private bool _stabilizerChecked = false;
        /// <summary>
        /// Checking this from the UI clears and disables the brightness boost, clears spatial lock
        /// and checks 16:9 through the cascade.
        /// </summary>
        public bool StabilizerChecked
        {
            get => _stabilizerChecked;
            set
            {
                if (SetProperty(ref _stabilizerChecked, value))
                {
                    if (_isInitializing || _isInteractiveBehavior) return;
                    SetStabilizer(StabilizerChecked);
                }
            }
        }

        // 影像處理->自動通透啟用
        private bool _autoTransparancyEnabled = true;
        public bool AutoTransparancyEnabled
        {
            get => _autoTransparancyEnabled;
            set => SetProperty(ref _autoTransparancyEnabled, value);
        }

        // 影像處理->自動通透
        private bool _autoTransparancyChecked = false;
        public bool AutoTransparancyChecked
        {
            get => _autoTransparancyChecked;
            set
            {
                if (SetProperty(ref _autoTransparancyChecked, value))
                {
                    if (_isInitializing || _isInteractiveBehavior) return;
                    SetAutoTransparancy(AutoTransparancyChecked);
                }
            }
        }

        // 影像處理->3D模式啟用
        private bool _threeDEnabled = true;
        public bool ThreeDEnabled
        {
            get => _threeDEnabled;
            set => SetProperty(ref _threeDEnabled, value);
        }

        // 影像處理->3D模式
        private int _threeDModeIndex = 0;
        /// <summary>
        /// Index into ThreeDOptions, sent unchanged as the device value. Values 1 to 3 lock related
        /// controls through the cascade.
        /// </summary>
        public int ThreeDModeIndex
        {
            get => _threeDModeIndex;
            set
            {
                if (SetProperty(ref _threeDModeIndex, value))
                {
                    if (_isInitializing || _isInteractiveBehavior) return;
                    SetThreeDMode((uint)ThreeDModeIndex);
                }
            }
        }

        // 影像處理->3D效果啟用
        private bool _threeDEffectEnabled = true;
        public bool ThreeDEffectEnabled
        {
            get => _threeDEffectEnabled;
            set => SetProperty(ref _threeDEffectEnabled, value);
        }

        // 影像處理->3D效果
        private int _threeDEffectIndex = 0;
        /// <summary>
        /// Sent unchanged. Its cascade call has no matching case, so no other control changes.
        /// </summary>
        public int ThreeDEffectIndex
        {
            get => _threeDEffectIndex;
            set
            {
                if (SetProperty(ref _threeDEffectIndex, value))
                {
                    if (_isInitializing || _isInteractiveBehavior) return;
                    SetThreeDEffect((uint)ThreeDEffectIndex);
                }
            }
        }

        // 影像處理->側面視角啟用
        private bool _sideViewEnabled = true;
        public bool SideViewEnabled
        {
            get => _sideViewEnabled;
            set => SetProperty(ref _sideViewEnabled, value);
        }
        
        // 影像處理->側面視角
        private int _sideViewModeIndex = 0;
        /// <summary>
        /// Index into SideViewOptions, sent unchanged. Values 1 and 2 disable the distance slider
        /// through the cascade.
        /// </summary>
        public int SideViewModeIndex
        {
            get => _sideViewModeIndex;
            set
            {
                if (SetProperty(ref _sideViewModeIndex, value))
                {
                    if (_isInitializing || _isInteractiveBehavior) return;
                    SetSideViewMode((uint)SideViewModeIndex);
                }
            }
        }

        // 影像處理->影幕歸位按鈕啟用
        private bool _screenCenterEnabled = true;
        public bool ScreenCenterEnabled
        {
            get => _screenCenterEnabled;
            set => SetProperty(ref _screenCenterEnabled, value);
        }

        // 影像處理->一鍵通透按鈕啟用
        private bool _instantTransparentEnabled = true;
        public bool InstantTransparentEnabled
        {
            get => _instantTransparentEnabled;
            set => SetProperty(ref _instantTransparentEnabled, value);
        }

        // 活動遮罩啟用
        private bool _loadingEnabled = false;
        /// <summary>
        /// Drives AllControlEnabled to its inverse, so the mask and the controls are never both on.
        /// Both start false, so controls stay disabled until loading goes true and then false.
        /// </summary>
        public bool LoadingEnabled
        {
            get => _loadingEnabled;
            set
            {
                if (SetProperty(ref _loadingEnabled, value))
                {
                    AllControlEnabled = !value;
                }
            }
        }

        // 活動影像啟用
        private bool _allControlEnabled = false;
        public bool AllControlEnabled
        {
            get => _allControlEnabled;
            set => SetProperty(ref _allControlEnabled, value);
        }

        /// <summary>
        /// Read-through properties that hold no state and raise no change notification of their
        /// own.
        /// </summary>
        public bool IsVcpHandlerInputRequired => AirVisionDeviceManager.Instance.IsVcpHandlerRequired;
        public bool IsVcpProtocolActive => AirVisionDeviceManager.Instance.IsVcpProtocolActive;

        // --- AirVision 命令和應用值 ---
        /// <summary>
        /// 設定設備音量
        /// </summary>
        private void SetAudioVolume(uint index)
        {
            // Adds 0x200 to the level. Example: level 7 becomes 0x207 (519), and SyncAudioVolume
            // splits the same layout back into high byte 2 and low byte 7.
            index = 0x200 + index;
            AirVisionDeviceManager.Instance.SetValueCMD(AirVisionVCPCode.AudioVolume, index);
        }

        /// <summary>
        /// 設定設備電子變色鏡片的調光
        /// </summary>
        private void SetElectrochromicDimming(uint index)
        {
            AirVisionDeviceManager.Instance.SetValueCMD(AirVisionVCPCode.ElectrochromicDimming, index);
        }

        /// <summary>
        /// 設定設備亮度
        /// </summary>
        private void SetBrightness(uint index)
        {
            AirVisionDeviceManager.Instance.SetValueCMD(AirVisionVCPCode.Brightness, index);
        }

        /// <summary>
        /// 設定設備畫面優化
        /// </summary>
        private void SetTextOptimization(uint index)
        {
            AirVisionDeviceManager.Instance.SetValueCMD(AirVisionVCPCode.TextOptimization, index);
        }

        /// <summary>
        /// 設定設備色溫
        /// </summary>
        private void SetColorTemp(uint index)
        {
            // Maps slider position 0..9 to a preset code, records the code as the pre-value for
            // the mouse-up check and updates the label. GetColorTempString is the inverse.
            // Example: position 2 sends 14 and shows "5500K". Positions above 9 send nothing and
            // change nothing.
            switch (index)
            {
                case 0:
                    ColorTempString = "4000K";
                    colorTemperaturePreValue = 3;
                    AirVisionDeviceManager.Instance.SetValueCMD(AirVisionVCPCode.ColorPreset, 3);
                    break;
                case 1:
                    ColorTempString = "5000K";
                    colorTemperaturePreValue = 4;
                    AirVisionDeviceManager.Instance.SetValueCMD(AirVisionVCPCode.ColorPreset, 4);
                    break;
                case 2:
                    ColorTempString = "5500K";
                    colorTemperaturePreValue = 14;
                    AirVisionDeviceManager.Instance.SetValueCMD(AirVisionVCPCode.ColorPreset, 14);
                    break;
                case 3:
                    ColorTempString = "6000K";
                    colorTemperaturePreValue = 15;
                    AirVisionDeviceManager.Instance.SetValueCMD(AirVisionVCPCode.ColorPreset, 15);
                    break;
                case 4:
                    ColorTempString = "6500K";
                    colorTemperaturePreValue = 5;
                    AirVisionDeviceManager.Instance.SetValueCMD(AirVisionVCPCode.ColorPreset, 5);
                    break;
                case 5:
                    ColorTempString = "7000K";
                    colorTemperaturePreValue = 16;
                    AirVisionDeviceManager.Instance.SetValueCMD(AirVisionVCPCode.ColorPreset, 16);
                    break;
                case 6:
                    ColorTempString = "7500K";
                    colorTemperaturePreValue = 6;
                    AirVisionDeviceManager.Instance.SetValueCMD(AirVisionVCPCode.ColorPreset, 6);
                    break;
                case 7:
                    ColorTempString = "8000K";
                    colorTemperaturePreValue = 17;
                    AirVisionDeviceManager.Instance.SetValueCMD(AirVisionVCPCode.ColorPreset, 17);
                    break;
                case 8:
                    ColorTempString = "10000K";
                    colorTemperaturePreValue = 9;
                    AirVisionDeviceManager.Instance.SetValueCMD(AirVisionVCPCode.ColorPreset, 9);
                    break;
                case 9:
                    ColorTempString = "User";
                    colorTemperaturePreValue = 11;
                    AirVisionDeviceManager.Instance.SetValueCMD(AirVisionVCPCode.ColorPreset, 11);
                    break;
            }
        }

        /// <summary>
        /// 設定影幕的比例
        /// </summary>
        /// <param name="aspectRatio"></param>
        private void SetAspectRatio(VCPAspectRatio aspectRatio)
        {
            // 0 means no mapping. A ratio without a case leaves it 0, so no command is sent.
            uint index = 0;

            // Example: RT_9v16 becomes 21 and RT_16v18 becomes 25. SyncAspectRatio reads the same
            // codes back.
            switch (aspectRatio)
            {
                case VCPAspectRatio.RT_1v1:
                    index = 1;
                    break;
                case VCPAspectRatio.RT_3v2:
                    index = 2;
                    break;
                case VCPAspectRatio.RT_4v3:
                    index = 3;
                    break;
                case VCPAspectRatio.RT_5v4:
                    index = 4;
                    break;
                case VCPAspectRatio.RT_16v9:
                    index = 5;
                    break;
                case VCPAspectRatio.RT_16v10:
                    index = 6;
                    break;
                case VCPAspectRatio.RT_21v9:
                    index = 7;
                    break;
                case VCPAspectRatio.RT_32v9:
                    index = 8;
                    break;
                case VCPAspectRatio.RT_2v3:
                    index = 18;
                    break;
                case VCPAspectRatio.RT_3v4:
                    index = 19;
                    break;
                case VCPAspectRatio.RT_4v5:
                    index = 20;
                    break;
                case VCPAspectRatio.RT_9v16:
                    index = 21;
                    break;
                case VCPAspectRatio.RT_10v16:
                    index = 22;
                    break;
                case VCPAspectRatio.RT_9v21:
                    index = 23;
                    break;
                case VCPAspectRatio.RT_9v32:
                    index = 24;
                    break;
                case VCPAspectRatio.RT_16v18:
                    index = 25;
                    break;
            }
            if (index != 0)
            {
                AirVisionDeviceManager.Instance.SetValueCMD(AirVisionVCPCode.AspectRatio, index);
            }
            // Runs even when nothing was sent. With index 0, the else branch re-enables side view,
            // IPD and spatial lock.
            SetControlItemInteractionBehavior(AirVisionFeature.AspectRatio, index);
        }

        /// <summary>
        /// 設定影幕螢幕大小
        /// </summary>
        private void SetScreenSize(uint index)
        {
            AirVisionDeviceManager.Instance.SetValueCMD(AirVisionVCPCode.ScreenSize, index);
        }

        /// <summary>
        /// 設定影幕螢幕距離
        /// </summary>
        private void SetScreenDistance(uint index)
        {
            AirVisionDeviceManager.Instance.SetValueCMD(AirVisionVCPCode.ScreenDistance, index);
        }

        /// <summary>
        /// 設定影幕螢幕Roll
        /// </summary>
        private void SetScreenLevelingX(uint index)
        {
            // Sets the label and pre-value before sending, so the mouse-up check compares against
            // this index. Example: 120 shows "-4°".
            string str = string.Empty;
            float step = 0.5f; // 0.5*255/128.0

            SetScreenLevelingString(index, step, ref str);

            ScreenLevelingXString = str;
            screenLevelingXPreValue = index;

            AirVisionDeviceManager.Instance.SetValueCMD(AirVisionVCPCode.ScreenLevelingRoll, index);
        }

        /// <summary>
        /// 設定影幕螢幕Yaw
        /// </summary>
        private void SetScreenLevelingY(uint index)
        {
            // Same as the roll method but for yaw. Example: 132 shows "2°".
            string str = string.Empty;
            float step = 0.5f; // 0.5*255/128.0

            SetScreenLevelingString(index, step, ref str);

            ScreenLevelingYString = str;
            screenLevelingYPreValue = index;

            AirVisionDeviceManager.Instance.SetValueCMD(AirVisionVCPCode.ScreenLevelingYaw, index);
        }

        /// <summary>
        /// 設定影幕螢幕Pitch
        /// </summary>
        private void SetScreenLevelingZ(uint index)
        {
            // Same as the roll method but for pitch, with its own pre-value.
            string str = string.Empty;
            float step = 0.5f; // 0.5*255/128.0

            SetScreenLevelingString(index, step, ref str);

            ScreenLevelingZString = str;
            screenLevelingZPreValue = index;

            AirVisionDeviceManager.Instance.SetValueCMD(AirVisionVCPCode.ScreenLevelingPitch, index);
        }

        /// <summary>
        /// 設定影幕螢幕瞳距
        /// </summary>
        private void SetIPDAdjustment(uint index)
        {
            // Builds the label from the low-byte value, then adds 256 for the device. Example: 130
            // shows "2", sends 386 (0x182) and stores 386 as the pre-value; the mouse-up check
            // masks both sides with 0xFF and compares 130 with 130.
            uint newIndex = 0;
            GetIPDAdjustmentString(index);
            newIndex = 256 + index;
            ipdAdjustmentPreValue = newIndex;

            AirVisionDeviceManager.Instance.SetValueCMD(AirVisionVCPCode.IPDAdjustment, newIndex);
        }

        /// <summary>
        /// 設定影幕螢幕3D模式
        /// </summary>
        private void SetThreeDMode(uint index)
        {
            // Sends first, then runs the cascade. The cascade's forced UI changes are not sent.
            AirVisionDeviceManager.Instance.SetValueCMD(AirVisionVCPCode.ThreeDMode, index);
            SetControlItemInteractionBehavior(AirVisionFeature.ThreeDMode, index);
        }

        /// <summary>
        /// 設定影幕螢幕3D效果
        /// </summary>
        private void SetThreeDEffect(uint index)
        {
            AirVisionDeviceManager.Instance.SetValueCMD(AirVisionVCPCode.ThreeDEffect, index);
            // The cascade has no ThreeDEffect case, so this call only raises and clears the
            // interaction flag.
            SetControlItemInteractionBehavior(AirVisionFeature.ThreeDEffect, index);
        }

        /// <summary>
        /// 設定影幕螢幕側面視角
        /// </summary>
        private void SetSideViewMode(uint index)
        {
            AirVisionDeviceManager.Instance.SetValueCMD(AirVisionVCPCode.SideView, index);
            SetControlItemInteractionBehavior(AirVisionFeature.SideView, index);
        }

        /// <summary>
        /// 設定影幕螢幕影幕空間鎖定
        /// </summary>
        private void SetSpatialLock(bool enabled)
        {
            // Inverted mapping. Enabling sends 0 to the InnerColorTemperature flag of
            // ToggleSettings2 and passes 1 to the cascade; disabling sends 1 and passes 0.
            // SyncToggleFeature reads bit 10 with the same inversion.
            uint lockIndex = 0;
            uint itemIndex = 0;
            if (enabled)
            {
                lockIndex = 0;
                itemIndex = 1;
            }
            else
            {
                lockIndex = 1;
                itemIndex = 0;
            }
            AirVisionDeviceManager.Instance.SetToggleValueCMD(AirVisionVCPCode.ToggleSettings2, VCPAPI.ToggleSettings2.InnerColorTemperature, lockIndex);
            SetControlItemInteractionBehavior(AirVisionFeature.SpatialLock, itemIndex);
        }

        /// <summary>
        /// 恢復原廠設定
        /// </summary>
        private void SetOSDReset()
        {
            // Sends 1 at once. This class has no confirmation step before it.
            AirVisionDeviceManager.Instance.SetValueCMD(AirVisionVCPCode.FactoryReset, 1);
        }

        /// <summary>
        /// 設定影幕螢幕影幕歸位
        /// </summary>
        private void SetScreenCenter(bool enabled)
        {
            // ScreenCenterApply_Click only ever calls this with true, so the value sent is 1 each
            // time.
            uint index = 0;
            if (enabled)
            {
                index = 1;
            }
            else
            {
                index = 0;
            }
            AirVisionDeviceManager.Instance.SetToggleValueCMD(AirVisionVCPCode.ToggleSettings2, VCPAPI.ToggleSettings2.OLEDDisplaySaver, index);
        }

        /// <summary>
        /// 設定影幕螢幕一鍵通透
        /// </summary>
        private void SetInstantTransparent(bool enabled)
        {
            // InstantTransparentApply_Click only ever calls this with true, so 1 is sent to the
            // OLEDPixelCleaning flag.
            uint index = 0;
            if (enabled)
            {
                index = 1;
            }
            else
            {
                index = 0;
            }
            AirVisionDeviceManager.Instance.SetToggleValueCMD(AirVisionVCPCode.ToggleSettings2, VCPAPI.ToggleSettings2.OLEDPixelCleaning, index);
        }

        /// <summary>
        /// 設定影幕螢幕音量增加(true)或降低(false)
        /// </summary>
        private void SetVolumeIncrease(bool enabled)
        {
            // 0x101 raises and 0x100 lowers the volume. Unlike SetAudioVolume, this sends no level
            // and changes no property here.
            uint index = 0;
            if (enabled)
            {
                index = 0x100 + 0x01; // 增加音量
            }
            else
            {
                index = 0x100; // 降低音量  
            }
            AirVisionDeviceManager.Instance.SetValueCMD(AirVisionVCPCode.AudioVolume, index);
        }

        /// <summary>
        /// 音頻協議開啟與關閉
        /// </summary>
        private void SetAudioProtocol(bool enabled)
        {
            // Enabled sends 0x100 and disabled sends 0x208 to the volume code. SyncAudioVolume
            // reads high byte 1 as this option being on.
            uint index = 0;
            if (enabled)
            {
                index = 0x100; // 開啟後，關閉DC喇叭功能
            }
            else
            {
                index = 0x200 + 0x08; // 開啟外接喇叭功能
            }
            AirVisionDeviceManager.Instance.SetValueCMD(AirVisionVCPCode.AudioVolume, index);
            // After the mode command, a thread-pool item blocks for two seconds and then awaits
            // DisconnectAsync. Errors are logged and never rethrown, and the setter returns at
            // once.
            ThreadPool.QueueUserWorkItem(async state =>
            {
                try
                {
                    Task.Delay(2000).Wait();
                    await AirVisionDeviceManager.Instance.DisconnectAsync();
                }
                catch (Exception ex)
                {
                    Log.Error($"[DisplayWidgetCenter::SetAudioProtocol] Error: {ex.ToString()}");
                }
            });
        }

        /// <summary>
        /// 設定影幕螢幕去抖
        /// </summary>
        private void SetStabilizer(bool enabled)
        {
            // Sends the toggle to the OLEDClearPixel flag, then runs the Stabilizer cascade with
            // the same 0 or 1.
            uint index = 0;
            if (enabled)
            {
                index = 1;
            }
            else
            {
                index = 0;
            }
            AirVisionDeviceManager.Instance.SetToggleValueCMD(AirVisionVCPCode.ToggleSettings2, VCPAPI.ToggleSettings2.OLEDClearPixel, index);
            SetControlItemInteractionBehavior(AirVisionFeature.Stabilizer, index);
        }

        /// <summary>
        /// 設定影幕螢幕自動通透
        /// </summary>
        private void SetAutoTransparancy(bool enabled)
        {
            // Sends only, with no cascade call, so no other control changes.
            uint index = 0;
            if (enabled)
            {
                index = 1;
            }
            else
            {
                index = 0;
            }
            AirVisionDeviceManager.Instance.SetToggleValueCMD(AirVisionVCPCode.ToggleSettings2, VCPAPI.ToggleSettings2.OLEDAdjustLogo, index);
        }

        /// <summary>
        /// 設定Overclocking開關
        /// </summary>
        private void SetOverclocking(bool enabled)
        {
            // Sends only, to the OLEDUniformBrightness flag, with no cascade call.
            uint index = 0;
            if (enabled)
            {
                index = 1;
            }
            else
            {
                index = 0;
            }
            AirVisionDeviceManager.Instance.SetToggleValueCMD(AirVisionVCPCode.ToggleSettings2, VCPAPI.ToggleSettings2.OLEDUniformBrightness, index);
        }

        /// <summary>
        /// 設定影幕降幀開關
        /// </summary>
        private void SetFrameRateBoost(bool enabled)
        {
            // Sends the toggle, then runs the cascade; on forces 16:9 and 3D mode 0 in the UI.
            uint index = 0;
            if (enabled)
            {
                index = 1;
            }
            else
            {
                index = 0;
            }
            AirVisionDeviceManager.Instance.SetToggleValueCMD(AirVisionVCPCode.ToggleSettings2, VCPAPI.ToggleSettings2.FrameRateBoost, index);
            SetControlItemInteractionBehavior(AirVisionFeature.FrameRateBoost, index);
        }

        /// <summary>
        /// 設定影幕調增亮視覺開關
        /// </summary>
        private void SetIncreaseBrightness(bool enabled)
        {
            // Sends to the AIGameVisual flag, then runs the cascade, which always schedules a
            // brightness re-read.
            uint index = 0;
            if (enabled)
            {
                index = 1;
            }
            else
            {
                index = 0;
            }
            AirVisionDeviceManager.Instance.SetToggleValueCMD(AirVisionVCPCode.ToggleSettings2, VCPAPI.ToggleSettings2.AIGameVisual, index);
            SetControlItemInteractionBehavior(AirVisionFeature.IncreaseBrightness, index);
        }

        /// <summary>
        /// Waits 500 ms on a pool thread and then calls ReSyncBrightness, so the read comes after
        /// the toggle command sent just before it. Errors are logged.
        /// </summary>
        private void ReloadBrightness()
        {
            // 使用線程的方式啟動ResyncBrightness任務
            Task.Run(() =>
            {
                try
                {
                    Task.Delay((int)500).Wait();
                    ReSyncBrightness();
                    isValueChanged = false;
                }
                catch (Exception ex)
                {
                    Log.Error($"[DisplayWidgetCenter::SetControlItemInteractionBehavior] IncreaseBrightness Error: {ex.ToString()}");
                }
            });
        }

        /// <summary>
        /// Set by slider setters and cleared by the mouse-up checks and ReloadBrightness.
        /// </summary>
        private bool isValueChanged = false;
        /// <summary>
        /// Pre-values hold the last value sent to or read from the device for each slider, in the
        /// device's own units: for example 256 plus the low byte for IPD, or the preset code for
        /// color temperature.
        /// </summary>
        private uint audioVolumePreValue;
        private uint electrochromicDimmingPreValue;
        private uint brightnessPreValue;
        private uint textOptimizationPreValue;
        private uint colorTemperaturePreValue;
        private uint screenSizePreValue;
        private uint screenDistancePreValue;
        private uint screenLevelingXPreValue;
        private uint screenLevelingYPreValue;
        private uint screenLevelingZPreValue;
        private uint ipdAdjustmentPreValue;
        /// <summary>
        /// Mouse-up check pattern: on a pool thread, read the device value, resend the pre-value if
        /// it differs, then clear isValueChanged. This catches a drag whose last command the device
        /// did not apply. Failures are logged, and the pre-value is left unchanged.
        /// </summary>
        private void ElectrochromicDimming_OnMouseUp(MouseEventArgs e)
        {
            Task.Run(async () =>
            {
                try
                {
                    var data = await AirVisionDeviceManager.Instance.GetValueCMD(AirVisionVCPCode.ElectrochromicDimming);
                    uint number = Convert.ToUInt32(data.CurrentValue); // 100004
                    if (number != electrochromicDimmingPreValue)
                    {
                        SetElectrochromicDimming(electrochromicDimmingPreValue);
                    }
                    isValueChanged = false;
                }
                catch (Exception ex)
                {
                    Log.Error($"[DisplayWidgetCenter::ElectrochromicDimming_OnMouseUp] Error: {ex.ToString()}");
                }
            });
        }
        private void Brightness_OnMouseUp(MouseEventArgs e)
        {
            Task.Run(async () =>
            {
                try
                {
                    var data = await AirVisionDeviceManager.Instance.GetValueCMD(AirVisionVCPCode.Brightness);
                    uint number = Convert.ToUInt32(data.CurrentValue); // 100004
                    if (number != brightnessPreValue)
                    {
                        SetBrightness(brightnessPreValue);
                    }
                    isValueChanged = false;
                }
                catch (Exception ex)
                {
                    Log.Error($"[DisplayWidgetCenter::Brightness_OnMouseUp] Error: {ex.ToString()}");
                }
            });
        }
        private void TextOptimization_OnMouseUp(MouseEventArgs e)
        {
            Task.Run(async () =>
            {
                try
                {
                    var data = await AirVisionDeviceManager.Instance.GetValueCMD(AirVisionVCPCode.TextOptimization);
                    uint number = Convert.ToUInt32(data.CurrentValue); // 100004
                    if (number != textOptimizationPreValue)
                    {
                        SetTextOptimization(textOptimizationPreValue);
                    }
                    isValueChanged = false;
                }
                catch (Exception ex)
                {
                    Log.Error($"[DisplayWidgetCenter::TextOptimization_OnMouseUp] Error: {ex.ToString()}");
                }
            });
        }
        private void ColorTemperature_OnMouseUp(MouseEventArgs e)
        {
            Task.Run(async () =>
            {
                try
                {
                    // Compares preset codes, not slider positions, because
                    // colorTemperaturePreValue holds the code. The resend goes straight to the
                    // device without SetColorTemp's label update.
                    var data = await AirVisionDeviceManager.Instance.GetValueCMD(AirVisionVCPCode.ColorPreset);
                    uint number = Convert.ToUInt32(data.CurrentValue); // 100004
                    if (number != colorTemperaturePreValue)
                    {
                        AirVisionDeviceManager.Instance.SetValueCMD(AirVisionVCPCode.ColorPreset, colorTemperaturePreValue);
                    }
                    isValueChanged = false;
                }
                catch (Exception ex)
                {
                    Log.Error($"[DisplayWidgetCenter::ColorTemperature_OnMouseUp] Error: {ex.ToString()}");
                }
            });
        }
        /// <summary>
        /// Hides the simulated size label when a drag starts.
        /// </summary>
        private async void ScreenSize_OnMouseDown(MouseEventArgs e)
        {
            IsScreenSimSizeVisiable = false;
        }
        /// <summary>
        /// After the usual check, it also reads the simulated size, sets the label and shows it
        /// again. If any read throws, the label stays hidden until the next sync or mouse-up.
        /// </summary>
        private async void ScreenSize_OnMouseUp(MouseEventArgs e)
        {
            Task.Run(async () =>
            {
                try
                {
                    // Query AirVisionVCPCode.ScreenSize
                    var value = await AirVisionDeviceManager.Instance.GetValueCMD(AirVisionVCPCode.ScreenSize);
                    uint number = Convert.ToUInt32(value.CurrentValue); // 100004
                    if (number != screenSizePreValue)
                    {
                        SetScreenSize(screenSizePreValue);
                    }
                    var simSizeData = await AirVisionDeviceManager.Instance.GetValueCMD(AirVisionVCPCode.SimulatedScreenSize);
                    double length = Convert.ToDouble(simSizeData.CurrentValue);
                    ScreenSimSizeValue = length.ToString() + " inch";
                    isValueChanged = false;
                    IsScreenSimSizeVisiable = true;
                }
                catch (Exception ex)
                {
                    Log.Error($"[DisplayWidgetCenter::ScreenSize_OnMouseUp] Error: {ex.ToString()}");
                }
            });
        }
        private async void ScreenDistance_OnMouseUp(MouseEventArgs e)
        {
            Task.Run(async () =>
            {
                try
                {
                    var value = await AirVisionDeviceManager.Instance.GetValueCMD(AirVisionVCPCode.ScreenDistance);
                    uint number = Convert.ToUInt32(value.CurrentValue);
                    if (number != screenDistancePreValue)
                    {
                        SetScreenDistance(screenDistancePreValue);
                    }
                    isValueChanged = false;
                }
                catch (Exception ex)
                {
                    Log.Error($"[DisplayWidgetCenter::ScreenDistance_OnMouseUp] Error: {ex.ToString()}");
                }
            });
        }
        // --- Screen Leveling X-axis ---
        private async void ScreenLevelingX_OnMouseUp(MouseEventArgs e)
        {
            Task.Run(async () =>
            {
                try
                {
                    var data = await AirVisionDeviceManager.Instance.GetValueCMD(AirVisionVCPCode.ScreenLevelingRoll);
                    uint number = Convert.ToUInt32(data.CurrentValue); // 100004
                    if (number != screenLevelingXPreValue)
                    {
                        SetScreenLevelingX(screenLevelingXPreValue);
                    }
                    isValueChanged = false;
                }
                catch (Exception ex)
                {
                    Log.Error($"[DisplayWidgetCenter::ScreenLevelingX_OnMouseUp] Error: {ex.ToString()}");
                }
            });
        }
        private async void ScreenLevelingY_OnMouseUp(MouseEventArgs e)
        {
            Task.Run(async () =>
            {
                try
                {
                    var data = await AirVisionDeviceManager.Instance.GetValueCMD(AirVisionVCPCode.ScreenLevelingYaw);
                    uint number = Convert.ToUInt32(data.CurrentValue); // 100004
                    if (number != screenLevelingYPreValue)
                    {
                        SetScreenLevelingY(screenLevelingYPreValue);
                    }
                    isValueChanged = false;
                }
                catch (Exception ex)
                {
                    Log.Error($"[DisplayWidgetCenter::ScreenLevelingY_OnMouseUp] Error: {ex.ToString()}");
                }
            });
        }
        private async void ScreenLevelingZ_OnMouseUp(MouseEventArgs e)
        {
            Task.Run(async () =>
            {
                try
                {
                    var data = await AirVisionDeviceManager.Instance.GetValueCMD(AirVisionVCPCode.ScreenLevelingPitch);
                    uint number = Convert.ToUInt32(data.CurrentValue); // 100004
                    if (number != screenLevelingZPreValue)
                    {
                        SetScreenLevelingZ(screenLevelingZPreValue);
                    }
                    isValueChanged = false;
                }
                catch (Exception ex)
                {
                    Log.Error($"[DisplayWidgetCenter::ScreenLevelingZ_OnMouseUp] Error: {ex.ToString()}");
                }
            });
        }
        /// <summary>
        /// Sends 0x300 to the IPD code when a drag starts and blocks the calling thread for 50 ms
        /// before returning.
        /// </summary>
        private void IPDAdjustment_OnMouseDown(MouseEventArgs e)
        {
            AirVisionDeviceManager.Instance.SetValueCMD(AirVisionVCPCode.IPDAdjustment, 0x300);
            Thread.Sleep(50);
        }
        /// <summary>
        /// Starts the background check, then sends 0x200 right away on the calling thread. The task
        /// is not awaited, so that command can reach the device before the check's resend.
        /// </summary>
        private async void IPDAdjustment_OnMouseUp(MouseEventArgs e)
        {
            Task.Run(async () =>
            {
                try
                {
                    var data = await AirVisionDeviceManager.Instance.GetValueCMD(AirVisionVCPCode.IPDAdjustment);
                    // Only the low byte is compared, because the high byte carries the 0x100,
                    // 0x200 or 0x300 prefixes this class sends.
                    var number = Convert.ToUInt32(data.CurrentValue) & 0xFF;
                    var pre = ipdAdjustmentPreValue & 0xFF;
                    if (number != pre)
                    {
                        SetIPDAdjustment(pre);
                        Thread.Sleep(50);
                    }
                    isValueChanged = false;
                }
                catch (Exception ex)
                {
                    Log.Error($"[DisplayWidgetCenter::ScreenLevelingZ_OnMouseUp] Error: {ex.ToString()}");
                }
            });
            AirVisionDeviceManager.Instance.SetValueCMD(AirVisionVCPCode.IPDAdjustment, 0x200);
        }
        private void Reset_Click()
        {
            SetOSDReset();
        }
        private void ScreenCenterApply_Click()
        {
            SetScreenCenter(true);
        }
        private void InstantTransparentApply_Click()
        {
            SetInstantTransparent(true);
        }
        private void VolumeUp_Click()
        {
            SetVolumeIncrease(true);
        }
        private void VolumeDown_Click()
        {
            SetVolumeIncrease(false);
        }

        /// <summary>
        /// 配置
        /// </summary>
        /// <param name="modelName"></param>
        /// <returns></returns>
        public async Task ConfigureDeviceProtocolAsync(string modelName)
        {
            // Determines and stores the device type first. On R1 the loading mask is turned on and
            // stays on until LoadDeviceValuesAsync clears it. Configuration errors are logged, not
            // rethrown.
            _currentDeterminedConfigType = DetermineDeviceConfigType(modelName);
            try
            {
                if(_currentDeterminedConfigType == AirVisionDeviceType.AirVision_R1)
                {
                    LoadingEnabled=true;
                }
                await AirVisionDeviceManager.Instance.ConfigureAsync(_currentDeterminedConfigType);
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::ConfigureDeviceProtocolAsync] Error: {ex.ToString()}");
            }
        }

        /// <summary>
        /// 載入設備數值
        /// </summary>
        /// <returns></returns>
        public async Task LoadDeviceValuesAsync()
        {
            // Stops every setter the Sync methods touch from sending commands. The flag is static,
            // so the block also covers other instances during the load.
            _isInitializing = true; // 開始初始化
            try
            {
                // Disables all controls through AllControlEnabled while the values are read.
                LoadingEnabled = true;
                var allValues = await AirVisionDeviceManager.Instance.ReadAllDeviceValuesAsync();

                // 確保 UI 元素的更新在 UI 執行緒上執行
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    // Order matters. SyncAspectRatio runs after the 3D and toggle syncs, so its
                    // cascade has the last word; for example, a 21:9 ratio forces side view and 3D
                    // mode to 0 in the UI even if the device reported other values. Each Sync
                    // skips codes missing from the dictionary.
                    SyncElectrochromicDimming(allValues);
                    SyncBrightness(allValues);
                    SyncTextOptimization(allValues);
                    SyncColorPreset(allValues);
                    SyncScreenSize(allValues);
                    SyncScreenDistance(allValues);
                    SyncScreenLevelingRoll(allValues);
                    SyncScreenLevelingYaw(allValues);
                    SyncScreenLevelingPitch(allValues);
                    SyncIPDAdjustment(allValues);
                    SyncSideView(allValues);
                    SyncThreeDMode(allValues);
                    SyncThreeDEffect(allValues);
                    SyncToggleFeature(allValues);
                    SyncAspectRatio(allValues);
                    SyncAudioVolume(allValues);
                });
            }
            catch (InvalidOperationException ex)
            {
                // Logged as not ready. The finally block still clears the flag and the mask, so
                // the page stays usable with its previous values.
                Log.Error($"[DisplayWidgetCenter::LoadDeviceValuesAsync] Device not ready: {ex.ToString()}");
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::LoadDeviceValuesAsync] Load Device's data fail: {ex.ToString()}");
            }
            finally
            {
                _isInitializing = false; // 結束初始化
                LoadingEnabled = false;
            }
        }

        /// <summary>
        /// 獲取載入設備本身顯示能力
        /// </summary>
        /// <returns></returns>
        public async Task LoadCapabilityAsync()
        {
            try
            {
                var capability = await AirVisionDeviceManager.Instance.GetCapabilityString();
                // Replaced only on success. On failure the previous builder, or null, stays.
                capabilityString = new StringBuilder(capability);
                Log.Information($"[DisplayWidgetCenter::LoadCapabilityAsync] Capability: {capability}");
            }
            catch (InvalidOperationException ex)
            {
                Log.Error($"[DisplayWidgetCenter::LoadCapabilityAsync] Device not ready: {ex.ToString()}");
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::LoadCapabilityAsync] Load Device's data fail: {ex.ToString()}");
            }
        }

        /// <summary>
        /// 獲取韌體版本
        /// </summary>
        /// <returns></returns>
        public async Task<string> LoadFWVersionAsync()
        {
            try
            {
                // Uses the type stored by ConfigureDeviceProtocolAsync. Any other type falls
                // through both branches and the method returns an empty string.
                var capability = await AirVisionDeviceManager.Instance.GetFWVersion(_currentDeterminedConfigType);
                if (_currentDeterminedConfigType == AirVisionDeviceType.AirVision_R1)
                {
                    Log.Information($"[DisplayWidgetCenter::LoadFWVersionAsync] R1 FWVersion: {capability.MaxValue.ToString()}");
                    return capability.MaxValue.ToString();
                }
                else if (_currentDeterminedConfigType == AirVisionDeviceType.AirVision_DockWithR1)
                {
                    if (capability.MaxValue != null) Convert.ToDouble(capability.MaxValue);
                    // Example: current value 69 (0x45) has top two bits 01 and low six bits
                    // 000101, so major is 1, minor is 5 and the result is "105".
                    int number = (int)Convert.ToDouble(capability.CurrentValue);

                    byte byteValue = (byte)(number & 0xFF);
                    // 根據映射關係計算出原始值
                    int major = (byteValue >> 6) & 0x03; // 取出主版號
                    int minor = byteValue & 0x3F;        // 取出次版號
                    int version = (major * 100 + minor); // 可以乘以100方便字串格式化(沒查表的狀態)
                    Log.Information($"[DisplayWidgetCenter::LoadFWVersionAsync] R1 FWVersion from Dock: {version.ToString()}");
                    return version.ToString();
                }
            }
            catch (InvalidOperationException ex)
            {
                Log.Error($"[DisplayWidgetCenter::LoadFWVersionAsync] Device not ready: {ex.ToString()}");
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::LoadFWVersionAsync] Load Device's data fail: {ex.ToString()}");
            }
            return string.Empty;
        }

        /// <summary>
        /// 將實際的 NativeMonitorHandler 物件傳遞給 AirVisionDeviceManager
        /// </summary>
        /// <param name="actualHandler"></param>
        /// <returns></returns>
        public async Task SetVcpMonitorHandlerFromViewAsync(object actualHandler)
        {
            // Returns without calling the device manager when the current protocol needs no
            // handler.
            if (!IsVcpHandlerInputRequired)
            {
                // 如果當前類型不需要 VCP Handler，則直接返回。
                return;
            }

            try
            {
                await AirVisionDeviceManager.Instance.SetVcpMonitorHandlerAsync(actualHandler);
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::SetVcpMonitorHandlerFromViewAsync] Error: {ex.ToString()}");
            }
        }

        /// <summary>
        /// 語系變更時更新下拉式選單選項
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LocalizeDictionary_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only culture changes rebuild the lists. Invoke runs the rebuild on the dispatcher
            // thread and waits for it to finish.
            if (e.PropertyName == "Culture")
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    PopulateSideViewOptions();
                    PopulateThreeDOptions();
                    PopulateThreeDEffectOptions();
                });
            }
        }

        /// <summary>
        /// 生成下拉式示所需選項
        /// </summary>
        private void PopulateSideViewOptions()
        {
            // Clears and re-adds in key order, so collection indices keep matching
            // SideViewModeIndex and the device values. A key whose localized object is not a
            // string adds null.
            SideViewOptions.Clear();
            foreach (var key in _sideViewOptionKeys)
            {
                // 這裡我們直接從 LocalizeDictionary 獲取
                string localizedText = WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject(
                                           key,
                                           null,
                                           WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture) as string;
                SideViewOptions.Add(localizedText);
            }
        }

        private void PopulateThreeDOptions()
        {
            ThreeDOptions.Clear();
            foreach (var key in _threeDOptionKeys)
            {
                // 這裡我們直接從 LocalizeDictionary 獲取
                string localizedText = WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject(
                                           key,
                                           null,
                                           WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture) as string;
                ThreeDOptions.Add(localizedText);
            }
        }

        private void PopulateThreeDEffectOptions()
        {
            ThreeDEffectOptions.Clear();
            foreach (var key in _threeDEffectKeys)
            {
                // 這裡我們直接從 LocalizeDictionary 獲取
                string localizedText = WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject(
                                           key,
                                           null,
                                           WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture) as string;
                ThreeDEffectOptions.Add(localizedText);
            }
        }

        private void SyncElectrochromicDimming(Dictionary<AirVisionVCPCode, DeviceValueInfo> allValues)
        {
            if (allValues.TryGetValue(AirVisionVCPCode.ElectrochromicDimming, out var value))
            {
                // Falls back to 3 when the device reports no maximum. Value and pre-value both
                // come from the device, so the first mouse-up check starts from what the device
                // reported, and the setter sends nothing during initialization.
                ElectrochromicDimmingMaxValue = value.MaxValue != null ? Convert.ToDouble(value.MaxValue) : 3;
                ElectrochromicDimmingValue = Convert.ToDouble(value.CurrentValue);
                electrochromicDimmingPreValue = (uint)ElectrochromicDimmingValue;

                ElectrochromicDimmingString = (ElectrochromicDimmingValue + 1).ToString();
            }
        }

        private void SyncBrightness(Dictionary<AirVisionVCPCode, DeviceValueInfo> allValues)
        {
            if (allValues.TryGetValue(AirVisionVCPCode.Brightness, out var value))
            {
                BrightnessMaxValue = value.MaxValue != null ? Convert.ToDouble(value.MaxValue) : 10;
                BrightnessValue = Convert.ToDouble(value.CurrentValue);
                brightnessPreValue = (uint)BrightnessValue;

                BrightnessString = (BrightnessValue + 1).ToString();
            }
        }
        /// <summary>
        /// Called from ReloadBrightness's pool thread. It updates maximum, value and label but not
        /// brightnessPreValue directly. If neither static flag is set when it assigns
        /// BrightnessValue and the value changed, that setter sends the value and updates the
        /// pre-value. Async void, so its own catch logs failures.
        /// </summary>
        private async void ReSyncBrightness()
        {
            try
            {
                var value = await AirVisionDeviceManager.Instance.GetValueCMD(AirVisionVCPCode.Brightness);
                BrightnessMaxValue = value.MaxValue != null ? Convert.ToDouble(value.MaxValue) : 10;
                BrightnessValue = Convert.ToDouble(value.CurrentValue);

                BrightnessString = (BrightnessValue + 1).ToString();
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::ReSyncBrightness] Error: {ex.ToString()}");
            }
        }
        private void SyncTextOptimization(Dictionary<AirVisionVCPCode, DeviceValueInfo> allValues)
        {
            if (allValues.TryGetValue(AirVisionVCPCode.TextOptimization, out var value))
            {
                // Falls back to 4 when no maximum is reported. Value and pre-value come straight
                // from the device.
                TextOptimizationMaxValue = value.MaxValue != null ? Convert.ToDouble(value.MaxValue) : 4;
                TextOptimizationValue = Convert.ToDouble(value.CurrentValue);
                textOptimizationPreValue = (uint)TextOptimizationValue;
            }
        }

        private void SyncColorPreset(Dictionary<AirVisionVCPCode, DeviceValueInfo> allValues)
        {
            if (allValues.TryGetValue(AirVisionVCPCode.ColorPreset, out var value))
            {
                // The raw preset code is first written into ColorTemperatureValue, then
                // GetColorTempString replaces it with the slider position. An unknown code stays
                // as the slider value and leaves the label unchanged. Example: device code 16 ends
                // as position 5 with "7000K".
                ColorTemperatureMaxValue = value.MaxValue != null ? Convert.ToDouble(value.MaxValue) : 10;
                ColorTemperatureValue = Convert.ToDouble(value.CurrentValue);
                // Per-type maximum: 9 for the dock and 8 for R1, which hides the last position
                // ("User") on R1.
                if(_currentDeterminedConfigType == AirVisionDeviceType.AirVision_DockWithR1)
                {
                    ColorTemperatureMaxValue = 9;
                }
                else if (_currentDeterminedConfigType == AirVisionDeviceType.AirVision_R1)
                {
                    ColorTemperatureMaxValue = 8;
                }

                uint number = Convert.ToUInt32(value.CurrentValue);
                colorTemperaturePreValue = number;
                GetColorTempString(number);
            }
        }

        private void SyncScreenSize(Dictionary<AirVisionVCPCode, DeviceValueInfo> allValues)
        {
            if (allValues.TryGetValue(AirVisionVCPCode.ScreenSize, out var value))
            {
                // The maximum read here is packed. UpdateScreenSizeRange splits it into a minimum
                // (low byte) and a maximum (high byte), and the pre-value starts at the device
                // value.
                ScreenSizeMaxValue = value.MaxValue != null ? Convert.ToDouble(value.MaxValue) : 100;
                ScreenSizeValue = Convert.ToDouble(value.CurrentValue);
                screenSizePreValue = (uint)ScreenSizeValue;

                // Screen Size Range
                UpdateScreenSizeRange((uint)ScreenSizeMaxValue);
            }

            // Read separately from ScreenSize. Any simulated size value present sets the label and
            // makes it visible.
            if (allValues.TryGetValue(AirVisionVCPCode.SimulatedScreenSize, out var simValue))
            {
                var maxValue = simValue.MaxValue != null ? Convert.ToDouble(simValue.MaxValue): 0.0;
                double length = Convert.ToDouble(simValue.CurrentValue);
                ScreenSimSizeValue = length.ToString() + " inch";
                IsScreenSimSizeVisiable = true;
            }
        }

        private void SyncScreenDistance(Dictionary<AirVisionVCPCode, DeviceValueInfo> allValues)
        {
            if (allValues.TryGetValue(AirVisionVCPCode.ScreenDistance, out var value))
            {
                // The device maximum is applied first and then replaced by
                // UpdateScreenDistanceRange's fixed 10..100. The label is one tenth of the value.
                ScreenDistanceMaxValue = value.MaxValue != null ? Convert.ToDouble(value.MaxValue) : 100;
                ScreenDistanceValue = Convert.ToDouble(value.CurrentValue);
                screenDistancePreValue = (uint)ScreenDistanceValue;

                // Screen Distance Range
                UpdateScreenDistanceRange();

                ScreenDistanceString = (ScreenDistanceValue / (double)10).ToString();
            }
        }

        // Screen Leveling Roll
        private void SyncScreenLevelingRoll(Dictionary<AirVisionVCPCode, DeviceValueInfo> allValues)
        {
            if (allValues.TryGetValue(AirVisionVCPCode.ScreenLevelingRoll, out var value))
            {
                // Falls back to a maximum of 100 when none is reported.
                // UpdateScreenLevelingRollRange then sets the minimum and label from the value and
                // maximum.
                ScreenLevelingXMaxValue = value.MaxValue != null ? Convert.ToDouble(value.MaxValue) : 100;
                ScreenLevelingXValue = Convert.ToDouble(value.CurrentValue);
                screenLevelingXPreValue = (uint)ScreenLevelingXValue;

                // Screen Roll Range
                UpdateScreenLevelingRollRange((uint)ScreenLevelingXValue, (uint)ScreenLevelingXMaxValue);
            }
        }

        // Screen Leveling Yaw
        private void SyncScreenLevelingYaw(Dictionary<AirVisionVCPCode, DeviceValueInfo> allValues)
        {
            if (allValues.TryGetValue(AirVisionVCPCode.ScreenLevelingYaw, out var value))
            {
                // Same flow as roll: device maximum or 100, then range and label from
                // UpdateScreenLevelingYawRange.
                ScreenLevelingYMaxValue = value.MaxValue != null ? Convert.ToDouble(value.MaxValue) : 100;
                ScreenLevelingYValue = Convert.ToDouble(value.CurrentValue);
                screenLevelingYPreValue = (uint)ScreenLevelingYValue;

                // Screen Yaw Range
                UpdateScreenLevelingYawRange((uint)ScreenLevelingYValue, (uint)ScreenLevelingYMaxValue);
            }
        }

        // Screen Leveling Pitch
        private void SyncScreenLevelingPitch(Dictionary<AirVisionVCPCode, DeviceValueInfo> allValues)
        {
            if (allValues.TryGetValue(AirVisionVCPCode.ScreenLevelingPitch, out var value))
            {
                // Same flow as roll: device maximum or 100, then range and label from
                // UpdateScreenLevelingPitchRange.
                ScreenLevelingZMaxValue = value.MaxValue != null ? Convert.ToDouble(value.MaxValue) : 100;
                ScreenLevelingZValue = Convert.ToDouble(value.CurrentValue);
                screenLevelingZPreValue = (uint)ScreenLevelingZValue;

                // Screen Pitch Range
                UpdateScreenLevelingPitchRange((uint)ScreenLevelingZValue, (uint)ScreenLevelingZMaxValue);
            }
        }

        private void SyncIPDAdjustment(Dictionary<AirVisionVCPCode, DeviceValueInfo> allValues)
        {
            if (allValues.TryGetValue(AirVisionVCPCode.IPDAdjustment, out var value))
            {
                // Device values carry a prefix in the high byte, so value and maximum are both cut
                // to the low byte, the minimum is fixed at 122, and the pre-value is rebuilt as
                // 256 plus the low byte to match SetIPDAdjustment. Example: current 386 becomes
                // 130, label "2", pre-value 386.
                IPDAdjustmentMaxValue = value.MaxValue != null ? Convert.ToDouble(value.MaxValue) : 10;
                IPDAdjustmentValue = Convert.ToDouble(value.CurrentValue);

                IPDAdjustmentMinValue = 122; // 0x80 是正中間，負方向的可調下限

                IPDAdjustmentMaxValue = ExtractLowByteFromDouble(IPDAdjustmentMaxValue);
                IPDAdjustmentValue = ExtractLowByteFromDouble(IPDAdjustmentValue);
                ipdAdjustmentPreValue = 256 + (uint)IPDAdjustmentValue;
                GetIPDAdjustmentString((uint)IPDAdjustmentValue);
            }
        }

        private void SyncSideView(Dictionary<AirVisionVCPCode, DeviceValueInfo> allValues)
        {
            if (allValues.TryGetValue(AirVisionVCPCode.SideView, out var value))
            {
                // The index is set under the initialization flag, so nothing is sent. The cascade
                // then enables or disables the distance slider.
                SideViewModeIndex = Convert.ToInt32(value.CurrentValue);
                SetControlItemInteractionBehavior(AirVisionFeature.SideView, Convert.ToUInt32(value.CurrentValue));
            }
        }

        private void SyncThreeDMode(Dictionary<AirVisionVCPCode, DeviceValueInfo> allValues)
        {
            if (allValues.TryGetValue(AirVisionVCPCode.ThreeDMode, out var value))
            {
                // Set without sending. The cascade then applies the 3D restrictions for values 1
                // to 3 or re-enables the controls for others.
                ThreeDModeIndex = Convert.ToInt32(value.CurrentValue);
                SetControlItemInteractionBehavior(AirVisionFeature.ThreeDMode, Convert.ToUInt32(value.CurrentValue));
            }
        }

        private void SyncThreeDEffect(Dictionary<AirVisionVCPCode, DeviceValueInfo> allValues)
        {
            if (allValues.TryGetValue(AirVisionVCPCode.ThreeDEffect, out var value))
            {
                // Set without sending. The cascade has no case here, so it changes nothing else.
                ThreeDEffectIndex = Convert.ToInt32(value.CurrentValue);
                SetControlItemInteractionBehavior(AirVisionFeature.ThreeDEffect ,Convert.ToUInt32(value.CurrentValue));
            }
        }

        private void SyncToggleFeature(Dictionary<AirVisionVCPCode, DeviceValueInfo> allValues)
        {
            if (allValues.TryGetValue(AirVisionVCPCode.ToggleSettings2, out var value))
            {
                uint number;
                try
                {
                    // A value that cannot convert becomes 0, so every flag reads off except
                    // spatial lock, whose bit is inverted.
                    number = Convert.ToUInt32(value.CurrentValue);
                }
                catch (Exception ex)
                {
                    Log.Error($"[DisplayWidgetCenter::LoadDeviceValuesAsync] Error: {ex.ToString()}");
                    number = 0;
                }
                // Bits read here: 5 auto transparency, 6 overclocking, 7 stabilizer, 9 brightness
                // boost, 10 spatial lock (inverted), 11 frame boost. Example: 0x480 sets bits 7
                // and 10, so the stabilizer is on and spatial lock is off.
                AutoTransparancyChecked = ((number >> 5) & 0x01) == 0x01; // 檢查是否為開啟
                OverclockingChecked = ((number >> 6) & 0x01) == 0x01; // 檢查是否為開啟
                StabilizerChecked = ((number >> 7) & 0x01) == 0x01; // 檢查是否為開啟
                // The stabilizer cascade forces the boost and lock flags off, but the lines below
                // then overwrite them from their own bits, so the device bits win.
                if (StabilizerChecked)
                {
                    SetControlItemInteractionBehavior(AirVisionFeature.Stabilizer, 1);
                }
                else
                {
                    SetControlItemInteractionBehavior(AirVisionFeature.Stabilizer, 0);
                }
                IncreaseBrightnessChecked = ((number >> 9) & 0x01) == 0x01; // 檢查是否為開啟
                if (IncreaseBrightnessChecked)
                {
                    SetControlItemInteractionBehavior(AirVisionFeature.IncreaseBrightness, 1);
                }
                else
                {
                    SetControlItemInteractionBehavior(AirVisionFeature.IncreaseBrightness, 0);
                }
                // The lock is on when bit 10 is clear, matching SetSpatialLock, which sends 0 to
                // turn it on.
                SpatialLockChecked = ((number >> 10) & 0x01) == 0x00; // 檢查是否為開啟(這特例設計他關閉才會是開啟狀態)
                if(SpatialLockChecked)
                {
                    SetControlItemInteractionBehavior(AirVisionFeature.SpatialLock, 1);
                }
                else
                {
                    SetControlItemInteractionBehavior(AirVisionFeature.SpatialLock, 0);
                }
                // Assigned without a cascade call, unlike the three features above.
                FrameRateBoostChecked = ((number >> 11) & 0x01) == 0x01; // 檢查是否為開啟
            }
        }

        private void SyncAudioVolume(Dictionary<AirVisionVCPCode, DeviceValueInfo> allValues)
        {
            if (allValues.TryGetValue(AirVisionVCPCode.AudioVolume, out var value))
            {
                uint number;
                uint maxNumber;
                uint volume1 = 0;
                uint volume2 = 0;
                uint volume1Max = 0;
                uint volume2Max = 0;
                try
                {
                    // High byte is the mode and low byte the level. Example: 0x207 gives mode 2
                    // and level 7. If conversion throws, both stay 0, so the mode-0 branch sets
                    // the volume and maximum to 0.
                    number = Convert.ToUInt32(value.CurrentValue);
                    maxNumber = Convert.ToUInt32(value.MaxValue);
                    volume1 = GetHighByte(number);//模式
                    volume2 = GetLowByte(number);//音量
                    volume1Max = GetHighByte(maxNumber);
                    volume2Max = GetLowByte(maxNumber);
                }
                catch (Exception ex)
                {
                    maxNumber = 0;
                    Log.Error($"[DisplayWidgetCenter::SyncAudioVolume] Error: {ex.ToString()}");
                }
                // Mode 1 only checks the audio option and leaves the volume fields alone. Modes 0
                // and 2 uncheck it and load the level. Any other mode changes nothing.
                if(volume1 == 1)
                {
                    AudioProtocolChecked = true;
                }
                else if (volume1 == 2 || volume1 == 0)
                {
                    AudioProtocolChecked = false;
                    AudioVolumeValue = volume2;
                    AudioVolumeMaxValue = volume2Max;
                    AudioVolumeString = AudioVolumeValue.ToString();
                }
            }
        }

        private void SyncAspectRatio(Dictionary<AirVisionVCPCode, DeviceValueInfo> allValues)
        {
            if (allValues.TryGetValue(AirVisionVCPCode.AspectRatio, out var value))
            {
                
                // Codes are the ones SetAspectRatio sends. Any other code, such as 1 or 6, shows
                // 16:9 while the cascade still gets the real code.
                uint aspectRatioIndex = Convert.ToUInt32(value.CurrentValue);
                switch (aspectRatioIndex)
                {
                    case 3:
                        Ratio4v3Checked = true;
                        break;
                    case 4:
                        Ratio5v4Checked = true;
                        break;
                    case 5:
                        Ratio16v9Checked = true;
                        break;
                    case 7:
                        Ratio21v9Checked = true;
                        break;
                    case 8:
                        Ratio32v9Checked = true;
                        break;
                    case 25:
                        Ratio16v18Checked = true;
                        break;
                    case 21:
                        Ratio9v16Checked = true;
                        break;
                    default:
                        Ratio16v9Checked = true;
                        break;
                }
                SetControlItemInteractionBehavior(AirVisionFeature.AspectRatio, aspectRatioIndex);
            }
        }

        /// <summary>
        /// Converts a 128-centered value to signed degrees at step per unit, returned through ref.
        /// Example: 140 at 0.5 gives "6°" and 120 gives "-4°".
        /// </summary>
        private void SetScreenLevelingString(uint value, float step, ref string screenLevelString)
        {
            // 分別計算基於 128 的正負偏移量
            if (value > 128)
            {
                screenLevelString = (step * (value - 128)).ToString() + "°";
            }
            else if (value < 128)
            {
                screenLevelString = ((-1) * step * (128 - value)).ToString() + "°";
            }
            else if (value == 128)
            {
                screenLevelString = "0°";
            }
        }

        /// <summary>
        /// Truncates the double to int and keeps the low eight bits. Example: 386.0 gives 130.0.
        /// </summary>
        private double ExtractLowByteFromDouble(double inputDouble)
        {
            // 使用位元運算符 & 將 int 值與 0xFF (等於二進位的 1111 1111) 進行按位元 AND 操作
            // 這會將原始 int 值的低 8 個位元保留下來，並將其餘所有位元清零
            int lowByteInt = (int)inputDouble & 0xFF;

            // 將 byte (即使是類型提升為 int 的結果) 轉換為 double
            // 並回傳
            return (double)lowByteInt;
        }

        /// <summary>
        /// The device maximum packs both bounds: low byte is the minimum, high byte the maximum.
        /// Example: 0x6414 gives minimum 20 and maximum 100.
        /// </summary>
        private void UpdateScreenSizeRange(uint maxValue)
        {
            ScreenSizeMinValue = (maxValue & 0xFF);
            ScreenSizeMaxValue = (maxValue >> 8);
        }
        /// <summary>
        /// Fixed bounds regardless of the device. With the one-tenth label they read 1 to 10.
        /// </summary>
        private void UpdateScreenDistanceRange()
        {
            ScreenDistanceMinValue = 10;
            ScreenDistanceMaxValue = 100;
        }

        /// <summary>
        /// The maximum is mirrored around 128 for the minimum. With a maximum of 128 or more the
        /// range is symmetric; for example, maximum 168 gives minimum 88, ±20°. The label uses the
        /// same 0.5° step as SetScreenLevelingString.
        /// </summary>
        private void UpdateScreenLevelingRollRange(uint value, uint maxValue)
        {
            ScreenLevelingXMaxValue = maxValue;
            ScreenLevelingXMinValue = 128 - ((maxValue - 128));

            if (value > 128)
            {
                ScreenLevelingXString = ((float)(0.5f * (value - 128))).ToString()+ "°";
            }
            else if (value < 128)
            {
                ScreenLevelingXString = ((float)((-0.5f) * (128 - value))).ToString()+ "°";
            }
            else if (value == 128)
            {
                ScreenLevelingXString = "0°";
            }
        }

        /// <summary>
        /// Yaw version of the roll range: mirrored minimum and a 0.5° label from the synced value.
        /// </summary>
        private void UpdateScreenLevelingYawRange(uint value, uint maxValue)
        {
            ScreenLevelingYMaxValue = maxValue;
            ScreenLevelingYMinValue = 128 - (maxValue - 128);

            if (value > 128)
            {
                ScreenLevelingYString = ((float)(0.5f * (value - 128))).ToString() + "°";
            }
            else if (value < 128)
            {
                ScreenLevelingYString = ((float)((-0.5f) * (128 - value))).ToString() + "°";
            }
            else if (value == 128)
            {
                ScreenLevelingYString = "0°";
            }
        }

        /// <summary>
        /// Pitch version of the roll range: mirrored minimum and a 0.5° label from the synced
        /// value.
        /// </summary>
        private void UpdateScreenLevelingPitchRange(uint value, uint maxValue)
        {
            ScreenLevelingZMaxValue = maxValue;
            ScreenLevelingZMinValue = 128 - (maxValue - 128);

            if (value > 128)
            {
                ScreenLevelingZString = ((float)(0.5f * (value - 128))).ToString() + "°";
            }
            else if (value < 128)
            {
                ScreenLevelingZString = ((float)((-0.5f) * (128 - value))).ToString() + "°";
            }
            else if (value == 128)
            {
                ScreenLevelingZString = "0°";
            }
        }

        /// <summary>
        /// Inverse of SetColorTemp, mapping a preset code to a slider position and label. Example:
        /// code 9 gives position 8 and "10000K". Codes not listed leave both unchanged.
        /// </summary>
        private void GetColorTempString(uint index)
        {
            switch (index)
            {
                case 3:
                    ColorTempString = "4000K";
                    ColorTemperatureValue = 0;
                    break;
                case 4:
                    ColorTempString = "5000K";
                    ColorTemperatureValue = 1;
                    break;
                case 14:
                    ColorTempString = "5500K";
                    ColorTemperatureValue = 2;
                    break;
                case 15:
                    ColorTempString = "6000K";
                    ColorTemperatureValue = 3;
                    break;
                case 5:
                    ColorTempString = "6500K";
                    ColorTemperatureValue = 4;
                    break;
                case 16:
                    ColorTempString = "7000K";
                    ColorTemperatureValue = 5;
                    break;
                case 6:
                    ColorTempString = "7500K";
                    ColorTemperatureValue = 6;
                    break;
                case 17:
                    ColorTempString = "8000K";
                    ColorTemperatureValue = 7;
                    break;
                case 9:
                    ColorTempString = "10000K";
                    ColorTemperatureValue = 8;
                    break;
                case 11:
                    ColorTempString = "User";
                    ColorTemperatureValue = 9;
                    break;
            }
        }

        /// <summary>
        /// Shows the signed offset from 128 as an integer string. Example: 130 gives "2", 125 gives
        /// "-3" and 128 gives "0".
        /// </summary>
        private void GetIPDAdjustmentString(uint value)
        {
            // 分別計算基於 128 的正負偏移量
            var negativeOffset = (-1) * (128 - value);
            var positiveOffset = (value - 128);

            if (value > 128)
                IPDAdjustmentString = ((int)positiveOffset).ToString();
            else if (value < 128)
                IPDAdjustmentString = ((int)negativeOffset).ToString();
            else if (value == 128)
                IPDAdjustmentString = "0";
        }

        /// <summary>
        /// Low Byte
        /// </summary>
        public static byte GetLowByte(uint value)
        {
            // 使用 0xFF (11111111 二進制) 進行與運算提取低位 Byte
            return (byte)(value & 0xFF);
        }

        /// <summary>
        /// High Byte
        /// </summary>
        public static byte GetHighByte(uint value)
        {
            // 先右移 8 位，將高位移動到低位，然後進行與運算提取 Byte
            return (byte)((value >> 8) & 0xFF);
        }

        /// <summary>
        /// Configures the updater with the executable it checks for, a zip name, version and
        /// package download locations, direct-extract mode and the program-data folder as base
        /// path. Nothing is downloaded here.
        /// </summary>
        private void InitialXrealSDKUpdater()
        {
            string destinationDirectory = CommonPathProvider.DWCInProgramDataFolderPath;
            _updater = new GenericFileUpdater(
                localFile: "AirVisionService.exe",               // 本地安裝器名
                programName: "AirVisionXrealSDK",                   // 應用程式名稱
                tempPath: "AirVisionXrealSDK.zip",                  // ZIP 儲存名
                versionXmlUrl: "https://downloads.example/DisplayWidgetCenter/AirVisionXrealSDK/AirVisionXrealSDK_version.xml",         // 版本號下載位置
                packageUrl: "https://downloads.example/DisplayWidgetCenter/AirVisionXrealSDK/AirVisionXrealSDK.zip",                 // 安裝套件下載位置
                mode: GenericFileUpdater.InstallationMode.DirectExtract,         // 走解壓縮更新
                customBasePath: destinationDirectory                             // 安裝目錄
            );
        }
        
        /// <summary>
        /// Delegates to the updater's check for its local executable.
        /// </summary>
        public bool IsXrealSDKExist()
        {
            return _updater.IsLocalExecutableExist();
        }

        /// <summary>
        /// Passes through the updater's remote check, returned as a tuple of update-needed and
        /// remote version.
        /// </summary>
        public async Task<(bool needUpdate, string cdnVersion)> IsXrealSDKNeedUpdateAndCDNVersion()
        {
            return await _updater.CheckRemoteVersionAsync();
        }

        /// <summary>
        /// Progress&lt;double&gt; posts each report to the synchronization context captured when it
        /// is created. Calling this from the UI thread therefore keeps ProgressPercentage updates
        /// on that thread. The updater's result is returned unchanged.
        /// </summary>
        public async Task<bool> UpdateXrealSDKAsync()
        {
            // 將下載進度回報給介面
            var progress = new Progress<double>(p =>
            {
                ProgressPercentage = p;
            });
            var res = await _updater.InitializeAsync(progress);
            return res;
        }

        // 進度條
        private double _progressPercentage;
        /// <summary>
        /// Progress value for binding, set only by the reporter in the SDK update method.
        /// </summary>
        public double ProgressPercentage
        {
            get => _progressPercentage;
            set => SetProperty(ref _progressPercentage, value);
        }
        #endregion
    }
}
