/*
 * Backs the virtual screen settings page in WPF. It exposes bindable flags for which virtual
 * screen mode is selected and whether each mode shows the main screen, plus the commands the
 * view's buttons invoke. Mode flags go through SetProperty, which raises change notifications, and
 * when a flag switches to true they call SetCurrentModeEnableFlag, which records the mode in a
 * static field and toggles IsButtonEnabled. Main screen flags pass every change to
 * SetMainScreenEnable. The apply command derives a device configuration type from _vssDsettings
 * and hands it to the device manager, so that property must be assigned first; the preview command
 * disconnects the device.
 */
#region

using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using DisplayWidgetCenter.Device;
using DisplayWidgetCenter.DisplayMenu;

using Serilog;

#endregion


namespace DisplayWidgetCenter.VirtualScreenSettings
{
    /// <summary>
    /// Represents the Display Settings page.
    /// </summary>
    public class VirtualScreenSettingsViewModel : ObservableObject
    {
        /// <summary>
        /// Default is pinned to 0, so ExtendMode through Custom2Mode take the values 1 to 6 in
        /// declaration order. Because the enum is private, these values are only used inside this
        /// class.
        /// </summary>
        private enum VirtualScreenMode
        {
            Default = 0,
            ExtendMode,
            WorkMode,
            GameMode,
            UnlimitedMode,
            Custom1Mode,
            Custom2Mode,
        }

        /// <summary>
        /// Written by Apply_Click each time it runs, and holds the type derived from the most
        /// recently applied device settings.
        /// </summary>
        private AirVisionDeviceType _currentDeterminedConfigType;
        /// <summary>
        /// Static, so it is shared by every instance. It starts true, and the first constructor to
        /// finish sets it false. After that, the setter guards below no longer suppress side
        /// effects in any instance, including instances built later.
        /// </summary>
        private static bool        _isInitializing = true;

        /// <summary>
        /// Static and shared across instances. It starts at WorkMode, matching the initial true of
        /// _workModeEnabled, and SetCurrentModeEnableFlag overwrites it whenever a mode flag turns
        /// on.
        /// </summary>
        private static VirtualScreenMode currentMode = VirtualScreenMode.WorkMode;

        #region Mode enable control

        private bool _extendModeEnabled;

        public bool ExtendModeEnabled
        {
            get { return _extendModeEnabled; }
            set
            {
                // SetProperty returns false when the value is unchanged, so writing the same value
                // again neither raises PropertyChanged nor reaches the mode logic.
                if (SetProperty(ref _extendModeEnabled, value))
                {
                    // While the guard is set, the new value is still stored and notified, but the
                    // mode handling below is skipped.
                    if (_isInitializing)
                    {
                        return;
                    }

                    // Only the transition to true records the mode. Clearing the flag, as a radio
                    // group does for the previously checked option, leaves currentMode and
                    // IsButtonEnabled unchanged.
                    if (_extendModeEnabled)
                    {
                        SetCurrentModeEnableFlag(_extendModeEnabled, VirtualScreenMode.ExtendMode);
                    }
                }

            }
        }

        /// <summary>
        /// Starts true so that WorkMode is the selected mode before any binding writes, which
        /// agrees with the initial value of currentMode.
        /// </summary>
        private bool _workModeEnabled = true;

        public bool WorkModeEnabled
        {
            get { return _workModeEnabled; }
            set
            {
                if (SetProperty(ref _workModeEnabled, value))
                {
                    if (_isInitializing)
                    {
                        return;
                    }

                    if (_workModeEnabled)
                    {
                        SetCurrentModeEnableFlag(_workModeEnabled, VirtualScreenMode.WorkMode);
                    }
                }
            }
        }

        private bool _gameModeEnabled;

        public bool GameModeEnabled
        {
            get { return _gameModeEnabled; }
            set
            {
                if (SetProperty(ref _gameModeEnabled, value))
                {
                    if (_isInitializing)
                    {
                        return;
                    }

                    if (_gameModeEnabled)
                    {
                        SetCurrentModeEnableFlag(_gameModeEnabled, VirtualScreenMode.GameMode);
                    }
                }
            }
        }

        private bool _unlimitedModeEnabled;

        public bool UnlimitedModeEnabled
        {
            get { return _unlimitedModeEnabled; }
            set
            {
                if (SetProperty(ref _unlimitedModeEnabled, value))
                {
                    if (_isInitializing)
                    {
                        return;
                    }

                    if (_unlimitedModeEnabled)
                    {
                        SetCurrentModeEnableFlag(_unlimitedModeEnabled, VirtualScreenMode.UnlimitedMode);
                    }
                }
            }
        }

        private bool _custom1ModeEnabled;

        public bool Custom1ModeEnabled
        {
            get { return _custom1ModeEnabled; }
            set
            {
                if (SetProperty(ref _custom1ModeEnabled, value))
                {
                    if (_isInitializing)
                    {
                        return;
                    }

                    if (_custom1ModeEnabled)
                    {
                        SetCurrentModeEnableFlag(_custom1ModeEnabled, VirtualScreenMode.Custom1Mode);
                    }
                }
            }
        }

        private bool _custom2ModeEnabled;

        public bool Custom2ModeEnabled
        {
            get { return _custom2ModeEnabled; }
            set
            {
                if (SetProperty(ref _custom2ModeEnabled, value))
                {
                    if (_isInitializing)
                    {
                        return;
                    }

                    if (_custom2ModeEnabled)
                    {
                        SetCurrentModeEnableFlag(_custom2ModeEnabled, VirtualScreenMode.Custom2Mode);
                    }
                }
            }
        }

        #endregion

        #region Mode Main screen enable control

        /// <summary>
        /// Each mode's main screen flag starts true. This region has no ExtendMode counterpart.
        /// </summary>
        private bool _workModeMainScreenEnabled = true;

        public bool WorkModeMainScreenEnabled
        {
            get { return _workModeMainScreenEnabled; }
            set
            {
                if (SetProperty(ref _workModeMainScreenEnabled, value))
                {
                    if (_isInitializing)
                    {
                        return;
                    }
                    // Unlike the mode flags, changes in both directions are passed on, together
                    // with the mode this flag belongs to.
                    SetMainScreenEnable(_workModeMainScreenEnabled, VirtualScreenMode.WorkMode);
                }
            }
        }

        private bool _gameModeMainScreenEnabled = true;

        public bool GameModeMainScreenEnabled
        {
            get { return _gameModeMainScreenEnabled; }
            set
            {
                if (SetProperty(ref _gameModeMainScreenEnabled, value))
                {
                    if (_isInitializing)
                    {
                        return;
                    }
                    SetMainScreenEnable(_gameModeMainScreenEnabled, VirtualScreenMode.GameMode);
                }
            }
        }

        private bool _unlimitedModeMainScreenEnabled = true;

        public bool UnlimitedModeMainScreenEnabled
        {
            get { return _unlimitedModeMainScreenEnabled; }
            set
            {
                if (SetProperty(ref _unlimitedModeMainScreenEnabled, value))
                {
                    if (_isInitializing)
                    {
                        return;
                    }
                    SetMainScreenEnable(_unlimitedModeMainScreenEnabled, VirtualScreenMode.UnlimitedMode);
                }
            }
        }

        private bool _custom1ModeMainScreenEnabled = true;

        public bool Custom1ModeMainScreenEnabled
        {
            get { return _custom1ModeMainScreenEnabled; }
            set
            {
                if (SetProperty(ref _custom1ModeMainScreenEnabled, value))
                {
                    if (_isInitializing)
                    {
                        return;
                    }
                    SetMainScreenEnable(_custom1ModeMainScreenEnabled, VirtualScreenMode.Custom1Mode);
                }
            }
        }

        private bool _custom2ModeMainScreenEnabled = true;

        public bool Custom2ModeMainScreenEnabled
        {
            get { return _custom2ModeMainScreenEnabled; }
            set
            {
                if (SetProperty(ref _custom2ModeMainScreenEnabled, value))
                {
                    if (_isInitializing)
                    {
                        return;
                    }
                    SetMainScreenEnable(_custom2ModeMainScreenEnabled, VirtualScreenMode.Custom2Mode);
                }
            }
        }

        #endregion

        #region Mode Button enable control

        /// <summary>
        /// A plain notifying property with no side effects. SetCurrentModeEnableFlag drives its
        /// value, turning it off for ExtendMode and on for every other mode.
        /// </summary>
        private bool _isButtonEnabled = true;

        public bool IsButtonEnabled
        {
            get { return _isButtonEnabled; }
            set { SetProperty(ref _isButtonEnabled, value); }
        }

        #endregion

        /// <summary>
        /// Gets the command to open the Display Settings panel in Windows.
        /// </summary>
        public RelayCommand OpenSystemSettingsCommand { get; }

        /// <summary>
        /// Gets the command to display identify.
        /// </summary>
        public RelayCommand<string> IdentifyCommand { get; }

        /// <summary>
        /// Gets the command to apply display settings.
        /// </summary>
        public RelayCommand<string> ApplyCommand { get; }

        /// <summary>
        /// Gets the command to preview display settings.
        /// </summary>
        public RelayCommand<string> PreviewCommand { get; }

        /// <summary>
        /// Gets the command to add screens.
        /// </summary>
        public RelayCommand<string> AddScreenCommand { get; }

        /// <summary>
        /// Apply_Click dereferences its Device, so this must be set before the apply command
        /// executes.
        /// </summary>
        public DeviceContentSettings? _vssDsettings { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="VirtualScreenSettingsViewModel"/> class.
        /// </summary>
        public VirtualScreenSettingsViewModel()
        {
            // Each command passes its CommandParameter string to the matching handler. None of
            // them is given a CanExecute predicate.
            this.OpenSystemSettingsCommand = new RelayCommand(this.OpenSystemSettings_Click);
            this.IdentifyCommand           = new RelayCommand<string>(this.Identify_Click);
            this.ApplyCommand              = new RelayCommand<string>(this.Apply_Click);
            this.PreviewCommand            = new RelayCommand<string>(this.Preview_Click);
            this.AddScreenCommand          = new RelayCommand<string>(this.AddScreen_Click);
            // Cleared at the end of construction, so property writes that arrive afterwards, such
            // as those from bindings, trigger the mode handling.
            _isInitializing = false;
        }

        /// <summary>
        /// Opens the Display Settings panel in Windows.
        /// </summary>
        private void OpenSystemSettings_Click()
        {
            // desk.cpl is the Control Panel display applet, so control.exe opens the system
            // display settings. The returned process object is not kept.
            Process.Start("control.exe", "desk.cpl");
        }

        /// <summary>
        /// Identifies this.
        /// </summary>
        /// <param name="parameter"></param>
        private void Identify_Click(string? parameter)
        {
            // Logging is the whole action. A null parameter is concatenated as an empty string.
            Log.Information("[DisplayWidgetCenter::Identify_Click] Mode is: " + parameter);
        }

        /// <summary>
        /// Applies the settings in the Virtual Screen Settings page to the display configuration.
        /// </summary>
        /// <param name="parameter"></param>
        private async void Apply_Click(string? parameter)
        {
            Log.Information("[DisplayWidgetCenter::Apply_Click] Mode is: " + parameter);

            // The configuration type is derived from the device in the stored settings and then
            // awaited through the device manager. Because this is an async void handler, an
            // exception from either call is raised on the captured synchronization context rather
            // than returned to the command.
            _currentDeterminedConfigType =
                AirVisionCommonUtils.DetermineDeviceConfigType(_vssDsettings.Device);
            await AirVisionDeviceManager.Instance.ConfigureAsync(_currentDeterminedConfigType);
        }

        /// <summary>
        /// Preview this.
        /// </summary>
        private async void Preview_Click(string? parameter)
        {
            Log.Information("[DisplayWidgetCenter::Preview_Click] Mode is: " + parameter);

            // Awaits a disconnect on the device manager. The parameter is only logged and does not
            // affect the call.
            await AirVisionDeviceManager.Instance.DisconnectAsync();
        }

        /// <summary>
        /// Add Screen to this.
        /// </summary>
        /// <param name="parameter"></param>
        private void AddScreen_Click(string? parameter)
        {
            // Logging is the whole action; the parameter is not used otherwise.
            Log.Information("[DisplayWidgetCenter::AddScreen_Click] Mode is: " + parameter);
        }

        /// <summary>
        /// Worked example: selecting GameMode sets IsButtonEnabled to true and currentMode to
        /// GameMode, while selecting ExtendMode sets IsButtonEnabled to false. Every shown caller
        /// passes true for enabled, because each call happens only after its flag has turned on.
        /// </summary>
        private void SetCurrentModeEnableFlag(bool enabled, VirtualScreenMode mode)
        {
            if (mode != VirtualScreenMode.ExtendMode)
            {
                IsButtonEnabled = true;
            }
            else
            {
                IsButtonEnabled = false;
            }

            // Every listed case assigns its own value, so the switch has the same effect as
            // storing mode directly. The default branch is reached only for values outside the
            // declared members.
            switch (mode)
            {
                case VirtualScreenMode.Default:
                    currentMode = VirtualScreenMode.Default;
                    break;

                case VirtualScreenMode.ExtendMode:
                    currentMode = VirtualScreenMode.ExtendMode;
                    break;

                case VirtualScreenMode.WorkMode:
                    currentMode = VirtualScreenMode.WorkMode;
                    break;

                case VirtualScreenMode.GameMode:
                    currentMode = VirtualScreenMode.GameMode;
                    break;

                case VirtualScreenMode.UnlimitedMode:
                    currentMode = VirtualScreenMode.UnlimitedMode;
                    break;

                case VirtualScreenMode.Custom1Mode:
                    currentMode = VirtualScreenMode.Custom1Mode;
                    break;

                case VirtualScreenMode.Custom2Mode:
                    currentMode = VirtualScreenMode.Custom2Mode;
                    break;

                default:
                    break;
            }


        }

        /// <summary>
        /// Receives the new main screen flag and its mode from each of the five main screen setters
        /// once _isInitializing is false.
        /// </summary>
        private void SetMainScreenEnable(bool enabled, VirtualScreenMode mode)
        {
        }


    }
}
