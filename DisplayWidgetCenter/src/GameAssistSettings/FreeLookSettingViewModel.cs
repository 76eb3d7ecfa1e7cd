/*
 * Backs the head-tracking ("free look") settings dialog by mirroring GameAssistSettingsModel into
 * bindable properties and writing each user change back. Each change is saved, then pushed to the
 * runtime through GameAssistRuntimeSettingsApplier or R1DeviceManager. The expected order is
 * constructor, then LoadAsync on open, then OnPageUnloaded (or Unload) on close. LoadAsync fills
 * the backing fields while _isInitializing is set, so the setters' save and apply side effects
 * stay quiet. A 16 ms DispatcherTimer copies the head-tracking service's published pose into the
 * preview angles. A keyboard hook lets F12 trigger the same recenter as RecenterPoseCommand when
 * IMU control and the hotkey are both on.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Serilog;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace DisplayWidgetCenter.GameAssistSettings
{
    // The toolkit command (NotifyCanExecuteChanged), not the DisplayWidgetCenter.RelayCommand of the enclosing namespace.
    using RelayCommand = CommunityToolkit.Mvvm.Input.RelayCommand;

    public class FreeLookSettingViewModel : ObservableObject
    {
        /// <summary>
        /// Loaded once in the constructor and shared by every setter, each of which mutates it and
        /// calls Save.
        /// </summary>
        private readonly GameAssistSettingsModel _settings;
        /// <summary>
        /// Null whenever the preview is not running; StartPreviewRefresh and StopPreviewRefresh use
        /// that null as their on/off flag.
        /// </summary>
        private DispatcherTimer? _previewTimer;
        /// <summary>
        /// Kept in fields so that Unload can pass the same delegate instances to Unsubscribe that
        /// LoadAsync passed to Subscribe.
        /// </summary>
        private readonly Action<R1HardwareChangedEvent> _onR1HardwareChanged;
        private readonly Action<R1OwnershipChangedEvent> _onR1OwnershipChanged;
        private readonly KeyBoardHook _recenterHook = new(); // 非托管资源需要注意释放与事件注销
        /// <summary>
        /// 当前 R1 是否处于可进行 IMU 控制的上层状态。
        /// 这里只判断设备是否已绑定（命令通道准备就绪）；它不等于“正在被游戏调用”或“假头追正在运行”。
        /// </summary>
        public bool IsR1Available => R1DeviceManager.Instance.GetSnapshot().IsCommandReady;

        /// <summary>
        /// The selected index in this list is used directly as the index into FreeTrackSensitivity
        /// and FreeTrackInvert.
        /// </summary>
        public ObservableCollection<string> FTAxisOptions { get; } = new ObservableCollection<string> { "Pitch", "Roll", "Yaw" };
        public ObservableCollection<string> ViGEmAxisOptions { get; } = new ObservableCollection<string> { "Pitch", "Yaw" };

        private bool _isRecenterHotkeyEnabled;
        private double _previewPitch;
        private double _previewYaw;
        private double _previewRoll;
        private string _debugIMUStatusText = "Transport: None | Port: -- | Pipeline: Stopped | Last Input: --";
        private string _debugIMUFreeTrackStatusText = "FreeTrack: --";
        private string _debugIMUInputSequence = "--";
        private string _debugIMUInputTimestamp = "--";
        private string _debugIMUInputYaw = "--";
        private string _debugIMUInputPitch = "--";
        private string _debugIMUInputRoll = "--";
        private string _debugIMUInputX = "--";
        private string _debugIMUInputY = "--";
        private string _debugIMUInputZ = "--";
        private string _debugIMUOutputDataId = "--";
        private string _debugIMUOutputTimestamp = "--";
        private string _debugIMUOutputYaw = "--";
        private string _debugIMUOutputPitch = "--";
        private string _debugIMUOutputRoll = "--";
        private string _debugIMUOutputX = "--";
        private string _debugIMUOutputY = "--";
        private string _debugIMUOutputZ = "--";
        /// <summary>
        /// Matches the fallback port that AdtUdpOutputPlugin.SetPort uses; LoadAsync replaces it
        /// with the stored port.
        /// </summary>
        private string _adtUdpOutputPortText = "4242";
        private bool _isAdtUdpOutputPortValid = true;

        /// <summary>
        /// The toolkit command does not re-query CanRecenterPose by itself, so every change to IMU
        /// control or R1 availability calls NotifyCanExecuteChanged.
        /// </summary>
        public RelayCommand RecenterPoseCommand { get; }

        public double PreviewPitch
        {
            get => _previewPitch;
            // SetProperty raises PropertyChanged only when the value differs, so a still pose
            // polled every 16 ms produces no binding traffic.
            private set => SetProperty(ref _previewPitch, value);
        }

        public double PreviewYaw
        {
            get => _previewYaw;
            private set => SetProperty(ref _previewYaw, value);
        }

        public double PreviewRoll
        {
            get => _previewRoll;
            private set => SetProperty(ref _previewRoll, value);
        }

        /// <summary>
        /// Fixed at Collapsed with no backing field or notification, so anything bound to it stays
        /// hidden.
        /// </summary>
        public Visibility DebugIMUVisibility => Visibility.Collapsed;

        public string DebugIMUStatusText
        {
            get => _debugIMUStatusText;
            private set => SetProperty(ref _debugIMUStatusText, value);
        }

        public string DebugIMUFreeTrackStatusText
        {
            get => _debugIMUFreeTrackStatusText;
            private set => SetProperty(ref _debugIMUFreeTrackStatusText, value);
        }

        public string DebugIMUInputSequence
        {
            get => _debugIMUInputSequence;
            private set => SetProperty(ref _debugIMUInputSequence, value);
        }

        public string DebugIMUInputTimestamp
        {
            get => _debugIMUInputTimestamp;
            private set => SetProperty(ref _debugIMUInputTimestamp, value);
        }

        public string DebugIMUInputYaw
        {
            get => _debugIMUInputYaw;
            private set => SetProperty(ref _debugIMUInputYaw, value);
        }

        public string DebugIMUInputPitch
        {
            get => _debugIMUInputPitch;
            private set => SetProperty(ref _debugIMUInputPitch, value);
        }

        public string DebugIMUInputRoll
        {
            get => _debugIMUInputRoll;
            private set => SetProperty(ref _debugIMUInputRoll, value);
        }

        public string DebugIMUInputX
        {
            get => _debugIMUInputX;
            private set => SetProperty(ref _debugIMUInputX, value);
        }

        public string DebugIMUInputY
        {
            get => _debugIMUInputY;
            private set => SetProperty(ref _debugIMUInputY, value);
        }

        public string DebugIMUInputZ
        {
            get => _debugIMUInputZ;
            private set => SetProperty(ref _debugIMUInputZ, value);
        }

        public string DebugIMUOutputDataId
        {
            get => _debugIMUOutputDataId;
            private set => SetProperty(ref _debugIMUOutputDataId, value);
        }

        public string DebugIMUOutputTimestamp
        {
            get => _debugIMUOutputTimestamp;
            private set => SetProperty(ref _debugIMUOutputTimestamp, value);
        }

        public string DebugIMUOutputYaw
        {
            get => _debugIMUOutputYaw;
            private set => SetProperty(ref _debugIMUOutputYaw, value);
        }

        public string DebugIMUOutputPitch
        {
            get => _debugIMUOutputPitch;
            private set => SetProperty(ref _debugIMUOutputPitch, value);
        }

        public string DebugIMUOutputRoll
        {
            get => _debugIMUOutputRoll;
            private set => SetProperty(ref _debugIMUOutputRoll, value);
        }

        public string DebugIMUOutputX
        {
            get => _debugIMUOutputX;
            private set => SetProperty(ref _debugIMUOutputX, value);
        }

        public string DebugIMUOutputY
        {
            get => _debugIMUOutputY;
            private set => SetProperty(ref _debugIMUOutputY, value);
        }

        public string DebugIMUOutputZ
        {
            get => _debugIMUOutputZ;
            private set => SetProperty(ref _debugIMUOutputZ, value);
        }

        private bool _isIMUControlEnabled;
        /// <summary>
        /// “IMU 控制”是头追的实际使用开关（用户语义上即“启用头戴 6DoF 跟踪”）。
        /// 这里用于控制启动/停止 ADT pipeline、刷新“回正”的可执行状态，并保存到本地配置。
        /// </summary>
        public bool IsIMUControlEnabled
        {
            get => _isIMUControlEnabled;
            set
            {
                // SetProperty returns false for an unchanged value, so setting the same value
                // again neither saves nor sends a device request.
                if (SetProperty(ref _isIMUControlEnabled, value))
                {
                    // Placed before the _isInitializing check so the recenter button tracks the
                    // toggle even while values are being loaded.
                    RecenterPoseCommand.NotifyCanExecuteChanged();

                    // While LoadAsync or RefreshFTDisplay is pushing stored values, a write-back
                    // from a binding must not save or call the device.
                    if (_isInitializing) return;

                    _settings.IMUEnabled = value;
                    _settings.Save();
                    // The returned tasks are not awaited, so the setter returns before the device
                    // request has finished.
                    if (value == false)
                        R1DeviceManager.Instance.RequestDisableHeadTrackingAsync();
                    else
                        R1DeviceManager.Instance.RequestEnableHeadTrackingAsync();
                    // The hook runs only when both this flag and IsRecenterHotkeyEnabled are on,
                    // so either setter re-evaluates it.
                    UpdateRecenterHook();
                }
            }
        }

        public bool IsRecenterHotkeyEnabled
        {
            get => _isRecenterHotkeyEnabled;
            set
            {
                if (SetProperty(ref _isRecenterHotkeyEnabled, value))
                {
                    if (_isInitializing) return;

                    _settings.RecenterHotkeyEnabled = value;
                    _settings.Save();
                    UpdateRecenterHook();
                }
            }
        }

        private bool _isFreeTrackEnabled;
        public bool IsFreeTrackEnabled
        {
            get => _isFreeTrackEnabled;
            set
            {
                if (SetProperty(ref _isFreeTrackEnabled, value))
                {
                    if (_isInitializing) return;

                    _settings.FreeTrackEnabled = value;

                    // FreeTrack 与 ADT UDP 内部視角輸出互斥
                    if (value && _isAdtUdpOutputEnabled)
                    {
                        // The backing field is written instead of the property so the other setter
                        // does not run. Running it would switch FreeTrack back off and save a
                        // second time. For example, with UDP on and FreeTrack being enabled, UDP
                        // is cleared and applied as off, then one Save covers both flags.
                        _isAdtUdpOutputEnabled = false;
                        OnPropertyChanged(nameof(IsAdtUdpOutputEnabled));
                        _settings.AdtUdpOutputEnabled = false;
                        GameAssistRuntimeSettingsApplier.ApplyAdtUdpOutputSettings(_settings);
                    }

                    // A single Save persists both the new FreeTrack flag and any UDP flag cleared
                    // above.
                    _settings.Save();
                    GameAssistRuntimeSettingsApplier.ApplyFreeTrackSettings(_settings);
                }
            }
        }

        private bool _isAdtUdpOutputEnabled;
        public bool IsAdtUdpOutputEnabled
        {
            get => _isAdtUdpOutputEnabled;
            set
            {
                if (SetProperty(ref _isAdtUdpOutputEnabled, value))
                {
                    if (_isInitializing) return;

                    _settings.AdtUdpOutputEnabled = value;

                    if (value && _isFreeTrackEnabled)
                    {
                        // Mirror of the exclusion in IsFreeTrackEnabled, again bypassing the other
                        // property's setter.
                        _isFreeTrackEnabled = false;
                        OnPropertyChanged(nameof(IsFreeTrackEnabled));
                        _settings.FreeTrackEnabled = false;
                        GameAssistRuntimeSettingsApplier.ApplyFreeTrackSettings(_settings);
                    }

                    _settings.Save();
                    GameAssistRuntimeSettingsApplier.ApplyAdtUdpOutputSettings(_settings);
                }
            }
        }

        public string AdtUdpOutputPortText
        {
            get => _adtUdpOutputPortText;
            set
            {
                if (SetProperty(ref _adtUdpOutputPortText, value))
                {
                    if (_isInitializing) return;

                    // Only 1–65535 is accepted. Input such as "0", "70000" or "abc" only shows the
                    // error, and the saved and applied port stays at the last valid value.
                    if (int.TryParse(value, out var port) && port >= 1 && port <= 65535)
                    {
                        IsAdtUdpOutputPortValid = true;
                        _settings.AdtUdpOutputPort = port;
                        _settings.Save();
                        GameAssistRuntimeSettingsApplier.ApplyAdtUdpOutputSettings(_settings);
                    }
                    else
                    {
                        IsAdtUdpOutputPortValid = false;
                    }
                }
            }
        }

        public bool IsAdtUdpOutputPortValid
        {
            get => _isAdtUdpOutputPortValid;
            // AdtUdpOutputPortErrorVisibility is computed from this flag, so its change is raised
            // here as well.
            private set { if (SetProperty(ref _isAdtUdpOutputPortValid, value)) OnPropertyChanged(nameof(AdtUdpOutputPortErrorVisibility)); }
        }

        public Visibility AdtUdpOutputPortErrorVisibility => IsAdtUdpOutputPortValid ? Visibility.Collapsed : Visibility.Visible;

        private int _selectedFTAxisIndex;
        public int SelectedFTAxisIndex
        {
            get => _selectedFTAxisIndex;
            set
            {
                if (SetProperty(ref _selectedFTAxisIndex, value))
                {
                    if (_isInitializing) return;

                    _settings.SelectedFTAxisIndex = value;
                    _settings.Save();
                    // Loads the sensitivity and invert of the newly selected axis into
                    // FTSensitivity and FTInvert.
                    RefreshFTDisplay();
                }
            }
        }

        private int _ftSensitivity;
        public int FTSensitivity
        {
            get => _ftSensitivity;
            set
            {
                if (SetProperty(ref _ftSensitivity, value))
                {
                    if (_isInitializing) return;

                    // Writes only the slot of the currently selected axis, so _selectedFTAxisIndex
                    // must be a valid index into this array.
                    _settings.FreeTrackSensitivity[_selectedFTAxisIndex] = value;
                    _settings.Save();
                    ApplyFreeTrackCorrection();
                }
            }
        }

        private bool _ftInvert;
        public bool FTInvert
        {
            get => _ftInvert;
            set
            {
                if (SetProperty(ref _ftInvert, value))
                {
                    if (_isInitializing) return;

                    _settings.FreeTrackInvert[_selectedFTAxisIndex] = value;
                    _settings.Save();
                    ApplyFreeTrackCorrection();
                }
            }
        }

        /// <summary>
        /// Static, so the flag is shared by all instances of this view model. It starts true, so
        /// setters fired before the first LoadAsync finishes persist nothing.
        /// </summary>
        private static bool _isInitializing = true;

        public FreeLookSettingViewModel()
        {
            _settings = GameAssistSettingsModel.Load();
            RecenterPoseCommand = new RelayCommand(RecenterPose_Click, CanRecenterPose);
            // Both events are handled the same way: IsR1Available is re-raised and the command's
            // enabled state is re-queried.
            _onR1HardwareChanged = _ => { OnPropertyChanged(nameof(IsR1Available)); RecenterPoseCommand.NotifyCanExecuteChanged(); };
            _onR1OwnershipChanged = _ => { OnPropertyChanged(nameof(IsR1Available)); RecenterPoseCommand.NotifyCanExecuteChanged(); };
            // This handler is attached here, detached in Unload and reattached in LoadAsync.
            _recenterHook.KeyDownEvent += OnRecenterHookKeyDown;
        }

        /// <summary>
        /// 停止设置弹窗内部的定时刷新。
        /// 这里只负责 UI 局部资源，不直接操作 ADT pipeline 或设备状态。
        /// </summary>
        public void Unload()
        {
            // Stops and drops the timer and zeroes the preview, then detaches the bus handlers and
            // the F12 handler. It does not stop the hook itself.
            StopPreviewRefresh();
            DwcEventBus.Instance.Unsubscribe<R1HardwareChangedEvent>(_onR1HardwareChanged);
            DwcEventBus.Instance.Unsubscribe<R1OwnershipChangedEvent>(_onR1OwnershipChanged);
            _recenterHook.KeyDownEvent -= OnRecenterHookKeyDown;
        }

        /// <summary>
        /// 弹窗关闭边界。
        /// 先停预览刷新，再停回正热键，避免关闭窗口后仍残留 UI 定时器或键盘钩子。
        /// </summary>
        public void OnPageUnloaded()
        {
            Unload();
            // Unload leaves an active hook running with no handler attached; this call also stops
            // it.
            _recenterHook.HotKeyStop();
        }

        /// <summary>
        /// 打开弹窗后加载当前配置并拉起 UI 侧的姿态预览。
        /// </summary>
        public async Task LoadAsync()
        {
            // Subscribed on every load to pair with the Unsubscribe calls in Unload.
            DwcEventBus.Instance.Subscribe<R1HardwareChangedEvent>(_onR1HardwareChanged);
            DwcEventBus.Instance.Subscribe<R1OwnershipChangedEvent>(_onR1OwnershipChanged);
            // Removing before adding keeps exactly one attachment whether or not Unload ran since
            // the constructor attached it. Removing a handler that is not attached does nothing.
            _recenterHook.KeyDownEvent -= OnRecenterHookKeyDown;
            _recenterHook.KeyDownEvent += OnRecenterHookKeyDown;

            // Device state may have changed while the handlers were unsubscribed, so availability
            // is refreshed right away.
            OnPropertyChanged(nameof(IsR1Available));
            RecenterPoseCommand.NotifyCanExecuteChanged();

            _isInitializing = true;
            try
            {
                // Backing fields are assigned directly, with manual OnPropertyChanged, so the
                // setters' save, apply and device calls are skipped.
                _isIMUControlEnabled = _settings.IMUEnabled;
                OnPropertyChanged(nameof(IsIMUControlEnabled));
                RecenterPoseCommand.NotifyCanExecuteChanged();

                _isFreeTrackEnabled = _settings.FreeTrackEnabled;
                OnPropertyChanged(nameof(IsFreeTrackEnabled));

                _isAdtUdpOutputEnabled = _settings.AdtUdpOutputEnabled;
                OnPropertyChanged(nameof(IsAdtUdpOutputEnabled));
                _adtUdpOutputPortText = _settings.AdtUdpOutputPort.ToString();
                OnPropertyChanged(nameof(AdtUdpOutputPortText));
                // Set through the property so the error visibility is reset together with the
                // freshly loaded valid port.
                IsAdtUdpOutputPortValid = true;

                _isRecenterHotkeyEnabled = _settings.RecenterHotkeyEnabled;
                OnPropertyChanged(nameof(IsRecenterHotkeyEnabled));

                _selectedFTAxisIndex = _settings.SelectedFTAxisIndex;
                OnPropertyChanged(nameof(SelectedFTAxisIndex));
                // RefreshFTDisplay sets _isInitializing to false when it returns, so the guard is
                // already off for the rest of this block.
                RefreshFTDisplay();

                // Head tracking is requested only when the stored setting is on and the device is
                // command-ready. Output settings are applied before the awaited enable and again
                // after it completes.
                if (_settings.IMUEnabled && IsR1Available)
                {
                    GameAssistRuntimeSettingsApplier.ApplyOutputSettings(_settings);
                    await R1DeviceManager.Instance.RequestEnableHeadTrackingAsync();
                    GameAssistRuntimeSettingsApplier.ApplyOutputSettings(_settings);
                }
            }
            catch (Exception ex)
            {
                // An exception only ends the loading early; the finally block still runs.
                Log.Error($"[FreeLookSettingViewModel::LoadAsync] {ex.ToString()}");
            }
            finally
            {
                // Runs even after a failure, so the guard is cleared, the hook matches the loaded
                // flags and the preview starts.
                _isInitializing = false;
                UpdateRecenterHook();
                StartPreviewRefresh();
            }
        }

        private bool CanRecenterPose()
        {
            // For example, IMU control on with R1 not yet command-ready leaves the command
            // disabled.
            return IsIMUControlEnabled && IsR1Available;
        }

        private void RecenterPose_Click()
        {
            var rc = IMUControlService.Instance.RecenterPose();
            // A non-zero return code counts as failure and is only logged.
            if (rc != 0)
                Log.Warning($"[FreeLookSettingViewModel] Recenter pose failed: {{rc}}", rc);
        }

        private void UpdateRecenterHook()
        {
            if (IsIMUControlEnabled && IsRecenterHotkeyEnabled)
                _recenterHook.HotKeyStart();
            else
                _recenterHook.HotKeyStop();
        }

        private void OnRecenterHookKeyDown(object? sender, System.Windows.Forms.KeyEventArgs e)
        {
            // The hook reports every key; only F12 acts.
            if (e.KeyCode != System.Windows.Forms.Keys.F12)
                return;

            // Queued onto the WPF dispatcher so CanRecenterPose reads view-model state on the UI
            // thread. Without a current Application the press is ignored, and unlike the command
            // path the return code is not checked.
            Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (CanRecenterPose())
                    IMUControlService.Instance.RecenterPose();
            }));
        }

        private void StartPreviewRefresh()
        {
            // Makes a repeated start a no-op, so only one timer and one Tick subscription exist.
            if (_previewTimer != null) return;

            // Render priority with a 16 ms interval gives roughly 60 updates per second.
            _previewTimer = new DispatcherTimer(DispatcherPriority.Render)
            {
                Interval = TimeSpan.FromMilliseconds(16)
            };
            _previewTimer.Tick += PreviewTimer_Tick;
            _previewTimer.Start();
        }

        private void StopPreviewRefresh()
        {
            if (_previewTimer == null) return;

            _previewTimer.Stop();
            _previewTimer.Tick -= PreviewTimer_Tick;
            // Cleared so a later StartPreviewRefresh can build a new timer; the preview is then
            // zeroed.
            _previewTimer = null;
            ResetPreviewPose();
        }

        /// <summary>
        /// 预览姿态读取的是头追服务当前已经发布出来的角度快照，
        /// 这样设备朝向显示和实际发给游戏的修正角度始终保持一致。
        /// 关闭头追或尚未发布姿态时，弹窗内的设备朝向显示会归零。
        /// </summary>
        private void PreviewTimer_Tick(object? sender, EventArgs e)
        {
            // HasInstance is checked before Instance is read, and the pose is ignored while IMU
            // control is off.
            var pose = IsIMUControlEnabled && IMUControlService.HasInstance
                ? IMUControlService.Instance.LatestPreviewPose
                : null;

            if (pose == null)
            {
                ResetPreviewPose();
                return;
            }

            PreviewPitch = pose.Pitch;
            PreviewYaw = pose.Yaw;
            PreviewRoll = pose.Roll;
        }

        private void ResetPreviewPose()
        {
            PreviewPitch = 0;
            PreviewYaw = 0;
            PreviewRoll = 0;
        }

        private void RefreshFTDisplay()
        {
            // Sets the guard so the bindings' reaction to the notifications below cannot save. At
            // the end it clears the guard unconditionally rather than restoring its previous
            // value.
            _isInitializing = true;
            // The cast truncates toward zero, so a stored 1.9 shows as 1.
            _ftSensitivity = (int)_settings.FreeTrackSensitivity[_selectedFTAxisIndex];
            OnPropertyChanged(nameof(FTSensitivity));
            _ftInvert = _settings.FreeTrackInvert[_selectedFTAxisIndex];
            OnPropertyChanged(nameof(FTInvert));
            _isInitializing = false;
        }

        private void ApplyFreeTrackCorrection()
        {
            // Applies the whole settings object, not just the selected axis.
            GameAssistRuntimeSettingsApplier.ApplyFreeTrackSettings(_settings);
        }
    }
}
