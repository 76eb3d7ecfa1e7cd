/*
 * Backs the spatial-screen settings page. Bound properties mirror device settings, and user edits
 * become set-value or toggle commands through AirVisionDeviceManager, each followed by a usage
 * count event. LoadDeviceValuesAsync reads every value at once and applies them on the dispatcher
 * while the static _isInitializing flag mutes the setters. SetControlItemInteractionBehavior
 * applies cross-feature locks while _isInteractiveBehavior mutes the same setters. For the R1
 * device type, configuration and loading wait until R1DeviceManager reports command-ready, with
 * retries from event-bus handlers that the view attaches on load and detaches on unload.
 * GenericFileUpdater instances handle the SDK, VirtualScreen and preset-wallpaper packages.
 */
using DisplayIpc;
using DisplayWidgetCenter.VirtualScreenSettings;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using WPFLocalizeExtension.Engine;
using System.Windows.Media.Media3D;
namespace DisplayWidgetCenter.SpatialScreenSettings
{
    // The toolkit command (one-argument constructor), not the DisplayWidgetCenter.RelayCommand of the enclosing namespace.
    using RelayCommand = CommunityToolkit.Mvvm.Input.RelayCommand;

    /// <summary>
    /// Most feature setters follow one pattern. SetProperty stores the value and raises
    /// PropertyChanged, returning true only on a real change. Only then, and only when neither
    /// static flag is set, does the setter call the matching Set* method that talks to the device.
    /// The Enabled, Min, Max, String and Tooltip properties are display state only and never send
    /// commands, so code can assign them at any time.
    /// </summary>
    public class SpatialScreenViewModel : ObservableObject
    {
        /// <summary>
        /// Names the feature whose value was just set, for SetControlItemInteractionBehavior. Only
        /// FrameRateBoost, AspectRatio, Stabilizer, IncreaseBrightness, SideView, SpatialLock and
        /// ThreeDMode have a case there. Passing any other member only raises and clears
        /// _isInteractiveBehavior.
        /// </summary>
        private enum AirVisionFeature
        {
            None,
            FrameRateBoost,
            ElectrochromicDimming,
            Brightness,
            TextOptimization,
            IncreaseBrightness,
            ColorTemperature,
            AspectRatio,
            ScreenSize,
            ScreenDistance,
            ScreenLevelingX,
            ScreenLevelingY,
            ScreenLevelingZ,
            IPDAdjustment,
            SpatialLock,
            SpatialAnchor,
            Stabilizer,
            AutoTransparency,
            ScreenCenter,
            InstantTransparent,
            ThreeDMode,
            ThreeDEffect,
            SideView
        }
        /// <summary>
        /// Static, so it is shared by every instance of this view model. It starts true, so setters
        /// send nothing until the first LoadDeviceValuesAsync completes. That method raises it
        /// again for each load and clears it in its finally block, even when it returns early for
        /// an R1 that is not command-ready.
        /// </summary>
        private static bool _isInitializing = true;
        /// <summary>
        /// Raised only for the length of SetControlItemInteractionBehavior. The properties it
        /// changes as side effects (forcing 16:9, clearing a toggle and so on) then update the UI
        /// without sending their own commands to the device. Static and shared, like
        /// _isInitializing.
        /// </summary>
        private static bool _isInteractiveBehavior = false;
        /// <summary>
        /// Resource keys in device order. The combo-box index of each localized string is the value
        /// SetSideViewMode sends, so index 0 is off, and 1 or 2 make
        /// SetControlItemInteractionBehavior disable screen distance. Reordering this array would
        /// change the values sent.
        /// </summary>
        private readonly string[] _sideViewOptionKeys = new[] { "OFF_String", "RightSide_String", "LeftSide_String" };
        /// <summary>
        /// Index order equals the 3D mode value sent by SetThreeDMode. Indexes 1, 2 and 3 are the
        /// values that disable side view, IPD and the aspect-ratio group; index 0 re-enables them.
        /// </summary>
        private readonly string[] _threeDOptionKeys = new[] { "OFF_String", "HalfSBS_String", "FullSBS_String", "Instant3D_String" };
        /// <summary>
        /// Index order equals the value SetThreeDEffect sends, from 0 for the first key up to 4 for
        /// the last.
        /// </summary>
        private readonly string[] _threeDEffectKeys = new[] { "OFF_String", "Soft_String", "Natural_String", "Enhanced_String", "Extreme_String" };

        // 3. 建立一個 ObservableCollection 來容納動態生成的選項
        public ObservableCollection<string> SideViewOptions { get; } = new ObservableCollection<string>();

        /// <summary>
        /// Filled by PopulateThreeDOptions in the constructor and refilled on each culture change.
        /// The bound combo box selects by ThreeDModeIndex, not by text, so only the order matters
        /// to the device.
        /// </summary>
        public ObservableCollection<string> ThreeDOptions { get; } = new ObservableCollection<string>();

        public ObservableCollection<string> ThreeDEffectOptions { get; } = new ObservableCollection<string>();

        /// <summary>
        /// Exposes the raw keys in the same order as the localized lists, so a binding can map
        /// between a key and its position without reading the translated text.
        /// </summary>
        public IEnumerable<string> SideViewOptionKeysForConverter => _sideViewOptionKeys;

        public IEnumerable<string> ThreeDOptionKeysForConverter => _threeDOptionKeys;

        public IEnumerable<string> ThreeDEffectKeysForConverter => _threeDEffectKeys;

        /// <summary>
        /// Set true by each slider setter that sends a value. Set false again after a mouse-up
        /// read-back or a brightness resync completes.
        /// </summary>
        private bool isValueChanged;
        /// <summary>
        /// Replaced by each successful LoadCapabilityAsync and stays null until the first one
        /// succeeds.
        /// </summary>
        private StringBuilder capabilityString;
        /// <summary>
        /// Built in the constructor, together with _virtualScreenUpdater. IsXrealSDKExist, the
        /// version checks and UpdateXrealSDKAsync dereference them without a null check.
        /// </summary>
        private GenericFileUpdater _updater;
        private GenericFileUpdater _virtualScreenUpdater;
        /// <summary>
        /// Created lazily by GetPresetWallpaperUpdater under _presetWallpaperUpdaterLock and shared
        /// by every instance, because the preset-wallpaper members are static.
        /// </summary>
        private static GenericFileUpdater _presetWallpaperUpdater;

        // 使用getter、setter處理，binding的屬性或欄位。
        private string _selectedSideViewOptionKey;
        /// <summary>
        /// The nested if returns in every path, so this setter only stores the key and notifies.
        /// Nothing is sent to the device from here.
        /// </summary>
        public string SelectedSideViewOptionKey
        {
            get { return _selectedSideViewOptionKey; }
            set { if (SetProperty(ref _selectedSideViewOptionKey, value)) if (_isInitializing) return; }
        }

        private string _threeDOptionKey;
        /// <summary>
        /// Store-and-notify only, like SelectedSideViewOptionKey. The 3D mode actually sent to the
        /// device comes from ThreeDModeIndex.
        /// </summary>
        public string ThreeDOptionKey
        {
            get { return _threeDOptionKey; }
            set { if (SetProperty(ref _threeDOptionKey, value)) if (_isInitializing) return; }
        }

        private string _threeDEffectKey;
        /// <summary>
        /// Store-and-notify only. The 3D effect sent to the device comes from ThreeDEffectIndex.
        /// </summary>
        public string ThreeDEffectKey
        {
            get { return _threeDEffectKey; }
            set { if (SetProperty(ref _threeDEffectKey, value)) if (_isInitializing) return; }
        }

        private bool _frameRateBoostEnabled = true;
        /// <summary>
        /// Enable state for the frame-rate-boost control. No code path in this class changes it
        /// after its initial true.
        /// </summary>
        public bool FrameRateBoostEnabled
        {
            get { return _frameRateBoostEnabled; }
            set { SetProperty(ref _frameRateBoostEnabled, value); }
        }

        private bool _overclockingChecked;
        /// <summary>
        /// Filled from bit 6 of ToggleSettings2 by SyncToggleFeature while loading, which the
        /// _isInitializing check keeps from echoing back. Only user changes reach SetOverclocking.
        /// </summary>
        public bool OverclockingChecked
        {
            get { return _overclockingChecked; }
            set
            {
                if (SetProperty(ref _overclockingChecked, value))
                {
                    if ((_isInitializing == true) || (_isInteractiveBehavior == true))
                        return;

                    SetOverclocking(OverclockingChecked);
                }
            }
        }

        private bool _frameRateBoostChecked;
        /// <summary>
        /// User changes call SetFrameRateBoost. Turning it on also forces 16:9 and 3D mode 0 in the
        /// UI. SetControlItemInteractionBehavior clears this flag silently when a 3D mode or a
        /// locking aspect ratio is chosen, so no off command is sent then.
        /// </summary>
        public bool FrameRateBoostChecked
        {
            get { return _frameRateBoostChecked; }
            set
            {

                if (SetProperty(ref _frameRateBoostChecked, value))
                {
                    if ((_isInitializing == true) || (_isInteractiveBehavior == true))
                        return;

                    SetFrameRateBoost(FrameRateBoostChecked);
                }
            }
        }

        private bool _audioProtocolChecked;
        /// <summary>
        /// User changes call SetAudioProtocol, which writes one of two fixed AudioVolume codes and
        /// then disconnects the device manager two seconds later. SyncAudioVolume sets this from
        /// the high byte of the volume word.
        /// </summary>
        public bool AudioProtocolChecked
        {
            get { return _audioProtocolChecked; }
            set
            {

                if (SetProperty(ref _audioProtocolChecked, value))
                {
                    if ((_isInitializing == true) || (_isInteractiveBehavior == true))
                        return;

                    SetAudioProtocol(AudioProtocolChecked);
                }
            }
        }

        private bool _audioVolumeEnabled = true;
        public bool AudioVolumeEnabled
        {
            get { return _audioVolumeEnabled; }
            set { SetProperty(ref _audioVolumeEnabled, value); }
        }

        private double _audioVolumeValue;
        private uint audioVolumePreValue;
        /// <summary>
        /// Slider value for volume. A user change truncates it to uint, keeps it in
        /// audioVolumePreValue, and sends it through SetAudioVolume as 0x0200 plus the volume. For
        /// example, 7.6 becomes 7, which is sent as 0x0207 and shown as "7.6" in AudioVolumeString.
        /// </summary>
        public double AudioVolumeValue
        {
            get { return _audioVolumeValue; }
            set
            {
                if (SetProperty(ref _audioVolumeValue, value))
                {
                    if ((_isInitializing == true) || (_isInteractiveBehavior == true))
                        return;

                    isValueChanged = true;
                    audioVolumePreValue = (uint)AudioVolumeValue;
                    SetAudioVolume((uint)AudioVolumeValue);
                    AudioVolumeString = AudioVolumeValue.ToString();
                }
            }
        }

        /// <summary>
        /// Default upper bound until SyncAudioVolume replaces it with the low byte of the device's
        /// maximum.
        /// </summary>
        private double _audioVolumeMaxValue = 10;
        public double AudioVolumeMaxValue
        {
            get { return _audioVolumeMaxValue; }
            set { SetProperty(ref _audioVolumeMaxValue, value); }
        }

        private double _audioVolumeMinValue;
        public double AudioVolumeMinValue
        {
            get { return _audioVolumeMinValue; }
            set { SetProperty(ref _audioVolumeMinValue, value); }
        }

        /// <summary>
        /// Text shown beside the volume slider. SyncAudioVolume and user changes keep it in step
        /// with AudioVolumeValue.
        /// </summary>
        private string _audioVolumeString = "0";
        public string AudioVolumeString
        {
            get { return _audioVolumeString; }
            set { SetProperty(ref _audioVolumeString, value); }
        }

        /// <summary>
        /// Enable state for the dimming slider. No code path in this class changes it after its
        /// initial true.
        /// </summary>
        private bool _electrochromicDimmingEnabled = true;
        public bool ElectrochromicDimmingEnabled
        {
            get { return _electrochromicDimmingEnabled; }
            set { SetProperty(ref _electrochromicDimmingEnabled, value); }
        }

        private double _electrochromicDimmingValue;
        private uint electrochromicDimmingPreValue;
        /// <summary>
        /// Zero-based device level; the label is one-based. For example, a user value of 2 sends 2,
        /// stores 2 for the mouse-up check, and shows "3".
        /// </summary>
        public double ElectrochromicDimmingValue
        {
            get { return _electrochromicDimmingValue; }
            set
            {
                if (SetProperty(ref _electrochromicDimmingValue, value))
                {
                    if ((_isInitializing == true) || (_isInteractiveBehavior == true))
                        return;

                    isValueChanged = true;
                    electrochromicDimmingPreValue = (uint)ElectrochromicDimmingValue;
                    SetElectrochromicDimming((uint)ElectrochromicDimmingValue);
                    ElectrochromicDimmingString = Convert.ToString(ElectrochromicDimmingValue + 1);
                }
            }
        }

        /// <summary>
        /// Default upper bound until SyncElectrochromicDimming reads the device maximum, which also
        /// falls back to 3 when the device reports none.
        /// </summary>
        private double _electrochromicDimmingMaxValue = 3;
        public double ElectrochromicDimmingMaxValue
        {
            get { return _electrochromicDimmingMaxValue; }
            set { SetProperty(ref _electrochromicDimmingMaxValue, value); }
        }

        private double _electrochromicDimmingMinValue;
        public double ElectrochromicDimmingMinValue
        {
            get { return _electrochromicDimmingMinValue; }
            set { SetProperty(ref _electrochromicDimmingMinValue, value); }
        }

        /// <summary>
        /// Matches the one-based label for the initial value 0.
        /// </summary>
        private string _electrochromicDimmingString = "1";
        public string ElectrochromicDimmingString
        {
            get { return _electrochromicDimmingString; }
            set { SetProperty(ref _electrochromicDimmingString, value); }
        }

        private bool _brightnessEnabled = true;
        public bool BrightnessEnabled
        {
            get { return _brightnessEnabled; }
            set { SetProperty(ref _brightnessEnabled, value); }
        }

        private double _brightnessValue;
        private uint brightnessPreValue;
        /// <summary>
        /// Zero-based brightness level, sent as-is by SetBrightness and shown one-based. A value of
        /// 9 displays "10". ReSyncBrightness writes the backing field directly, so its refresh does
        /// not come back through this setter.
        /// </summary>
        public double BrightnessValue
        {
            get { return _brightnessValue; }
            set
            {
                if (SetProperty(ref _brightnessValue, value))
                {
                    if ((_isInitializing == true) || (_isInteractiveBehavior == true))
                        return;

                    isValueChanged = true;
                    brightnessPreValue = (uint)BrightnessValue;
                    SetBrightness((uint)BrightnessValue);
                    BrightnessString = Convert.ToString(BrightnessValue + 1);
                }
            }
        }

        /// <summary>
        /// Default upper bound, also used by SyncBrightness and ReSyncBrightness when the device
        /// reports no maximum.
        /// </summary>
        private double _brightnessMaxValue = 10;
        public double BrightnessMaxValue
        {
            get { return _brightnessMaxValue; }
            set { SetProperty(ref _brightnessMaxValue, value); }
        }

        private double _brightnessMinValue;
        public double BrightnessMinValue
        {
            get { return _brightnessMinValue; }
            set { SetProperty(ref _brightnessMinValue, value); }
        }

        private string _brightnessString = "1";
        public string BrightnessString
        {
            get { return _brightnessString; }
            set { SetProperty(ref _brightnessString, value); }
        }

        private bool _textOptimizationEnabled = true;
        public bool TextOptimizationEnabled
        {
            get { return _textOptimizationEnabled; }
            set { SetProperty(ref _textOptimizationEnabled, value); }
        }

        private double _textOptimizationValue;
        private uint textOptimizationPreValue;
        /// <summary>
        /// There is no display string for this slider. The truncated value is kept in
        /// textOptimizationPreValue so TextOptimization_OnMouseUp can compare it with the device.
        /// </summary>
        public double TextOptimizationValue
        {
            get { return _textOptimizationValue; }
            set
            {
                if (SetProperty(ref _textOptimizationValue, value))
                {
                    if ((_isInitializing == true) || (_isInteractiveBehavior == true))
                        return;

                    isValueChanged = true;
                    textOptimizationPreValue = (uint)TextOptimizationValue;
                    SetTextOptimization((uint)TextOptimizationValue);
                }
            }
        }

        /// <summary>
        /// Starts at 0 and gets its first real bound from SyncTextOptimization: the device maximum,
        /// or 4 if none is reported.
        /// </summary>
        private double _textOptimizationMaxValue;
        public double TextOptimizationMaxValue
        {
            get { return _textOptimizationMaxValue; }
            set { SetProperty(ref _textOptimizationMaxValue, value); }
        }

        private bool _increaseBrightnessEnabled = true;
        /// <summary>
        /// Disabled, with a tooltip, while the stabilizer is on, through
        /// SetControlItemInteractionBehavior.
        /// </summary>
        public bool IncreaseBrightnessEnabled
        {
            get { return _increaseBrightnessEnabled; }
            set { SetProperty(ref _increaseBrightnessEnabled, value); }
        }

        private bool _increaseBrightnessChecked;
        /// <summary>
        /// User changes call SetIncreaseBrightness. Turning it on clears StabilizerChecked in the
        /// UI, and both directions schedule a delayed brightness re-read.
        /// </summary>
        public bool IncreaseBrightnessChecked
        {
            get { return _increaseBrightnessChecked; }
            set
            {
                if (SetProperty(ref _increaseBrightnessChecked, value))
                {
                    if ((_isInitializing == true) || (_isInteractiveBehavior == true))
                        return;

                    SetIncreaseBrightness(IncreaseBrightnessChecked);
                }
            }
        }

        private bool _colorTemperatureEnabled = true;
        public bool ColorTemperatureEnabled
        {
            get { return _colorTemperatureEnabled; }
            set { SetProperty(ref _colorTemperatureEnabled, value); }
        }

        private double _colorTemperatureValue;
        private uint colorTemperaturePreValue;
        /// <summary>
        /// Holds a slider index from 0 to 9, not the device's preset code. SetColorTemp translates
        /// the index into a preset code and label, and GetColorTempString translates back when
        /// loading.
        /// </summary>
        public double ColorTemperatureValue
        {
            get { return _colorTemperatureValue; }
            set
            {
                if (SetProperty(ref _colorTemperatureValue, value))
                {
                    if ((_isInitializing == true) || (_isInteractiveBehavior == true))
                        return;

                    isValueChanged = true;
                    SetColorTemp((uint)ColorTemperatureValue);
                }
            }
        }

        /// <summary>
        /// Default upper bound. SyncColorPreset overrides it by device type: 9 for the dock with R1
        /// and 8 for R1, which keeps index 9 out of reach on R1.
        /// </summary>
        private double _colorTemperatureMaxValue = 9;
        public double ColorTemperatureMaxValue
        {
            get { return _colorTemperatureMaxValue; }
            set { SetProperty(ref _colorTemperatureMaxValue, value); }
        }

        /// <summary>
        /// Kelvin label or "User". It is set by SetColorTemp on user changes and by
        /// GetColorTempString on load; a preset code with no case there leaves the previous text.
        /// </summary>
        private string _colorTempString;
        public string ColorTempString
        {
            get { return _colorTempString; }
            set { SetProperty(ref _colorTempString, value); }
        }

        /// <summary>
        /// Cleared while a 3D mode from 1 to 3 is active. The tooltip key comes from the 3D mode
        /// case of SetControlItemInteractionBehavior.
        /// </summary>
        private bool _ratioEnabled = true;
        public bool RatioEnabled
        {
            get { return _ratioEnabled; }
            set { SetProperty(ref _ratioEnabled, value); }
        }

        private bool _ratio4v3Checked;
        /// <summary>
        /// Acts only when it becomes checked. The radio button that loses selection raises false
        /// and is ignored, so one user choice sends one SetAspectRatio. Loading from the device is
        /// muted by _isInitializing.
        /// </summary>
        public bool Ratio4v3Checked
        {
            get { return _ratio4v3Checked; }
            set
            {
                if (SetProperty(ref _ratio4v3Checked, value))
                {
                    if (_ratio4v3Checked == false)
                        return;

                    if ((_isInitializing == true) || (_isInteractiveBehavior == true))
                        return;

                    SetAspectRatio(VCPAspectRatio.RT_4v3);
                }
            }
        }

        private bool _ratio5v4Checked;
        /// <summary>
        /// Same pattern as Ratio4v3Checked. Choosing 5:4 sends code 0x04, which is one of the codes
        /// that lock side view, IPD and spatial lock.
        /// </summary>
        public bool Ratio5v4Checked
        {
            get { return _ratio5v4Checked; }
            set
            {
                if (SetProperty(ref _ratio5v4Checked, value))
                {
                    if (_ratio5v4Checked == false)
                        return;
                    if ((_isInitializing == true) || (_isInteractiveBehavior == true))
                        return;

                    SetAspectRatio(VCPAspectRatio.RT_5v4);
                }
            }
        }

        private bool _ratio16v9Checked;
        /// <summary>
        /// Also the fallback ratio. 3D mode, frame rate boost, stabilizer and unknown device codes
        /// force this flag while a mute flag is set, so only the UI moves to 16:9 on those paths.
        /// </summary>
        public bool Ratio16v9Checked
        {
            get { return _ratio16v9Checked; }
            set
            {
                if (SetProperty(ref _ratio16v9Checked, value))
                {
                    if (_ratio16v9Checked == false)
                        return;
                    if ((_isInitializing == true) || (_isInteractiveBehavior == true))
                        return;

                    SetAspectRatio(VCPAspectRatio.RT_16v9);
                }
            }
        }

        private bool _ratio21v9Checked;
        /// <summary>
        /// Same pattern as Ratio4v3Checked, sending code 0x07. That code locks side view, IPD and
        /// spatial lock.
        /// </summary>
        public bool Ratio21v9Checked
        {
            get { return _ratio21v9Checked; }
            set
            {
                if (SetProperty(ref _ratio21v9Checked, value))
                {
                    if (_ratio21v9Checked == false)
                        return;
                    if ((_isInitializing == true) || (_isInteractiveBehavior == true))
                        return;

                    SetAspectRatio(VCPAspectRatio.RT_21v9);
                }
            }
        }

        private bool _ratio32v9Checked;
        /// <summary>
        /// Same pattern as Ratio4v3Checked, sending code 0x08. That code locks side view, IPD and
        /// spatial lock.
        /// </summary>
        public bool Ratio32v9Checked
        {
            get { return _ratio32v9Checked; }
            set
            {
                if (SetProperty(ref _ratio32v9Checked, value))
                {
                    if (_ratio32v9Checked == false)
                        return;
                    if ((_isInitializing == true) || (_isInteractiveBehavior == true))
                        return;

                    SetAspectRatio(VCPAspectRatio.RT_32v9);
                }
            }
        }
        private bool _ratio16v18Checked;
        /// <summary>
        /// Same pattern as Ratio4v3Checked, sending code 0x19. That code is not in the locking
        /// list, so choosing it re-enables side view, IPD and spatial lock.
        /// </summary>
        public bool Ratio16v18Checked
        {
            get { return _ratio16v18Checked; }
            set
            {
                if (SetProperty(ref _ratio16v18Checked, value))
                {
                    if (_ratio16v18Checked == false)
                        return;
                    if ((_isInitializing == true) || (_isInteractiveBehavior == true))
                        return;

                    SetAspectRatio(VCPAspectRatio.RT_16v18);
                }
            }
        }

        private bool _ratio9v16Checked;
        /// <summary>
        /// Same pattern as Ratio4v3Checked, sending code 0x15. That code is in the locking list of
        /// SetControlItemInteractionBehavior.
        /// </summary>
        public bool Ratio9v16Checked
        {
            get { return _ratio9v16Checked; }
            set
            {
                if (SetProperty(ref _ratio9v16Checked, value))
                {
                    if (_ratio9v16Checked == false)
                        return;
                    if ((_isInitializing == true) || (_isInteractiveBehavior == true))
                        return;

                    SetAspectRatio(VCPAspectRatio.RT_9v16);
                }
            }
        }

        private bool _screenSizeEnabled = true;
        public bool ScreenSizeEnabled
        {
            get { return _screenSizeEnabled; }
            set { SetProperty(ref _screenSizeEnabled, value); }
        }

        private double _screenSizeValue;
        private uint screenSizePreValue;
        /// <summary>
        /// User changes send the truncated size and keep it in screenSizePreValue. The
        /// simulated-size label is not updated here; ScreenSize_OnMouseUp re-reads it after the
        /// drag ends.
        /// </summary>
        public double ScreenSizeValue
        {
            get { return _screenSizeValue; }
            set
            {
                if (SetProperty(ref _screenSizeValue, value))
                {
                    if ((_isInitializing == true) || (_isInteractiveBehavior == true))
                        return;

                    isValueChanged = true;
                    screenSizePreValue = (uint)ScreenSizeValue;
                    SetScreenSize((uint)ScreenSizeValue);
                }
            }
        }

        private double _screenSizeMaxValue;
        /// <summary>
        /// First set to the raw device maximum by SyncScreenSize, then overwritten by
        /// UpdateScreenSizeRange with the high byte of that word.
        /// </summary>
        public double ScreenSizeMaxValue
        {
            get { return _screenSizeMaxValue; }
            set { SetProperty(ref _screenSizeMaxValue, value); }
        }

        private double _screenSizeMinValue;
        public double ScreenSizeMinValue
        {
            get { return _screenSizeMinValue; }
            set { SetProperty(ref _screenSizeMinValue, value); }
        }

        private string _screenSimSizeValue;
        /// <summary>
        /// Both guards return and nothing follows them, so in effect this setter only stores and
        /// notifies. The text comes from the simulated-size reads in SyncScreenSize and
        /// ScreenSize_OnMouseUp, formatted as "&lt;n&gt; inch".
        /// </summary>
        public string ScreenSimSizeValue
        {
            get { return _screenSimSizeValue; }
            set
            {
                if (SetProperty(ref _screenSimSizeValue, value))
                {
                    if (_isInitializing == true)
                        return;

                    if (_isInteractiveBehavior == true)
                        return;
                }
            }
        }

        private bool _isScreenSimSizeVisible;
        /// <summary>
        /// Hidden on mouse-down of the size slider, and shown again once the mouse-up read-back has
        /// fetched a new simulated size.
        /// </summary>
        public bool IsScreenSimSizeVisible
        {
            get { return _isScreenSimSizeVisible; }
            set { SetProperty(ref _isScreenSimSizeVisible, value); }
        }

        private bool _screenDistanceEnabled = true;
        /// <summary>
        /// Cleared while side view value 1 or 2 is active, by the SideView case of
        /// SetControlItemInteractionBehavior.
        /// </summary>
        public bool ScreenDistanceEnabled
        {
            get { return _screenDistanceEnabled; }
            set { SetProperty(ref _screenDistanceEnabled, value); }
        }

        private double _screenDistanceValue;
        private uint screenDistancePreValue;
        /// <summary>
        /// Device distance in tenths. The label divides by ten, so a user value of 35 sends 35 and
        /// shows "3.5".
        /// </summary>
        public double ScreenDistanceValue
        {
            get { return _screenDistanceValue; }
            set
            {
                if (SetProperty(ref _screenDistanceValue, value))
                {
                    if ((_isInitializing == true) || (_isInteractiveBehavior == true))
                        return;

                    isValueChanged = true;
                    screenDistancePreValue = (uint)ScreenDistanceValue;
                    SetScreenDistance((uint)ScreenDistanceValue);
                    ScreenDistanceString = Convert.ToString(ScreenDistanceValue / 10.0);
                }
            }
        }

        private double _screenDistanceMaxValue = 100;
        /// <summary>
        /// Matches the fixed range that UpdateScreenDistanceRange re-applies after each load.
        /// </summary>
        public double ScreenDistanceMaxValue
        {
            get { return _screenDistanceMaxValue; }
            set { SetProperty(ref _screenDistanceMaxValue, value); }
        }

        private double _screenDistanceMinValue = 10;
        /// <summary>
        /// Lower bound of 10 corresponds to a label of "1", the initial ScreenDistanceString.
        /// </summary>
        public double ScreenDistanceMinValue
        {
            get { return _screenDistanceMinValue; }
            set { SetProperty(ref _screenDistanceMinValue, value); }
        }

        private string _screenDistanceString = "1";
        public string ScreenDistanceString
        {
            get { return _screenDistanceString; }
            set { SetProperty(ref _screenDistanceString, value); }
        }

        private bool _screenLevelingXEnabled = true;
        /// <summary>
        /// Enabled only while spatial lock is anchored (value 1 in
        /// SetControlItemInteractionBehavior), like the Y and Z leveling controls.
        /// </summary>
        public bool ScreenLevelingXEnabled
        {
            get { return _screenLevelingXEnabled; }
            set { SetProperty(ref _screenLevelingXEnabled, value); }
        }

        private double _screenLevelingXValue;
        private uint screenLevelingXPreValue;
        /// <summary>
        /// Sent as ScreenLevelingRoll. SetScreenLevelingX updates the degree label and
        /// screenLevelingXPreValue itself, so this setter does neither.
        /// </summary>
        public double ScreenLevelingXValue
        {
            get { return _screenLevelingXValue; }
            set
            {
                if (SetProperty(ref _screenLevelingXValue, value))
                {
                    if ((_isInitializing == true) || (_isInteractiveBehavior == true))
                        return;

                    isValueChanged = true;
                    SetScreenLevelingX((uint)ScreenLevelingXValue);
                }
            }
        }

        private double _screenLevelingXMaxValue;
        /// <summary>
        /// Set by UpdateScreenLevelingRollRange during load. The minimum is mirrored around 128, so
        /// the slider is symmetric around the 0° value.
        /// </summary>
        public double ScreenLevelingXMaxValue
        {
            get { return _screenLevelingXMaxValue; }
            set { SetProperty(ref _screenLevelingXMaxValue, value); }
        }

        private double _screenLevelingXMinValue;
        public double ScreenLevelingXMinValue
        {
            get { return _screenLevelingXMinValue; }
            set { SetProperty(ref _screenLevelingXMinValue, value); }
        }

        private string _screenLevelingXString;
        /// <summary>
        /// Degree label built at 0.5° per step from the centre value 128, so 132 shows "2°" and 124
        /// shows "-2°".
        /// </summary>
        public string ScreenLevelingXString
        {
            get { return _screenLevelingXString; }
            set { SetProperty(ref _screenLevelingXString, value); }
        }

        private bool _screenLevelingYEnabled = true;
        public bool ScreenLevelingYEnabled
        {
            get { return _screenLevelingYEnabled; }
            set { SetProperty(ref _screenLevelingYEnabled, value); }
        }

        private double _screenLevelingYValue;
        private uint screenLevelingYPreValue;
        /// <summary>
        /// Sent as ScreenLevelingYaw. The label and pre value are updated inside
        /// SetScreenLevelingY.
        /// </summary>
        public double ScreenLevelingYValue
        {
            get { return _screenLevelingYValue; }
            set
            {
                if (SetProperty(ref _screenLevelingYValue, value))
                {
                    if ((_isInitializing == true) || (_isInteractiveBehavior == true))
                        return;

                    isValueChanged = true;
                    SetScreenLevelingY((uint)ScreenLevelingYValue);
                }
            }
        }

        private double _screenLevelingYMaxValue;
        public double ScreenLevelingYMaxValue
        {
            get { return _screenLevelingYMaxValue; }
            set { SetProperty(ref _screenLevelingYMaxValue, value); }
        }

        private double _screenLevelingYMinValue;
        public double ScreenLevelingYMinValue
        {
            get { return _screenLevelingYMinValue; }
            set { SetProperty(ref _screenLevelingYMinValue, value); }
        }

        private string _screenLevelingYString;
        public string ScreenLevelingYString
        {
            get { return _screenLevelingYString; }
            set { SetProperty(ref _screenLevelingYString, value); }
        }

        private bool _screenLevelingZEnabled = true;
        public bool ScreenLevelingZEnabled
        {
            get { return _screenLevelingZEnabled; }
            set { SetProperty(ref _screenLevelingZEnabled, value); }
        }

        private double _screenLevelingZValue;
        private uint screenLevelingZPreValue;
        /// <summary>
        /// Sent as ScreenLevelingPitch. The label and pre value are updated inside
        /// SetScreenLevelingZ.
        /// </summary>
        public double ScreenLevelingZValue
        {
            get { return _screenLevelingZValue; }
            set
            {
                if (SetProperty(ref _screenLevelingZValue, value))
                {
                    if ((_isInitializing == true) || (_isInteractiveBehavior == true))
                        return;

                    isValueChanged = true;
                    SetScreenLevelingZ((uint)ScreenLevelingZValue);
                }
            }
        }

        private double _screenLevelingZMaxValue;
        public double ScreenLevelingZMaxValue
        {
            get { return _screenLevelingZMaxValue; }
            set { SetProperty(ref _screenLevelingZMaxValue, value); }
        }

        private double _screenLevelingZMinValue;
        public double ScreenLevelingZMinValue
        {
            get { return _screenLevelingZMinValue; }
            set { SetProperty(ref _screenLevelingZMinValue, value); }
        }

        private string _screenLevelingZString;
        public string ScreenLevelingZString
        {
            get { return _screenLevelingZString; }
            set { SetProperty(ref _screenLevelingZString, value); }
        }

        private bool _ipdAdjustmentEnabled = true;
        /// <summary>
        /// Disabled with a tooltip while a 3D mode from 1 to 3 or a locking aspect ratio is active.
        /// </summary>
        public bool IPDAdjustmentEnabled
        {
            get { return _ipdAdjustmentEnabled; }
            set { SetProperty(ref _ipdAdjustmentEnabled, value); }
        }

        private double _ipdAdjustmentValue;
        private uint ipdAdjustmentPreValue;
        /// <summary>
        /// Holds only the low byte of the device word (122 up to the device maximum's low byte).
        /// SetIPDAdjustment adds 0x0100 before sending, and the label shows the offset from 128.
        /// </summary>
        public double IPDAdjustmentValue
        {
            get { return _ipdAdjustmentValue; }
            set
            {
                if (SetProperty(ref _ipdAdjustmentValue, value))
                {
                    if ((_isInitializing == true) || (_isInteractiveBehavior == true))
                        return;

                    isValueChanged = true;
                    SetIPDAdjustment((uint)IPDAdjustmentValue);
                }
            }
        }

        private double _ipdAdjustmentMaxValue;
        public double IPDAdjustmentMaxValue
        {
            get { return _ipdAdjustmentMaxValue; }
            set { SetProperty(ref _ipdAdjustmentMaxValue, value); }
        }

        private double _ipdAdjustmentMinValue;
        /// <summary>
        /// Stays 0 until SyncIPDAdjustment fixes it at 122, which the label shows as "-6".
        /// </summary>
        public double IPDAdjustmentMinValue
        {
            get { return _ipdAdjustmentMinValue; }
            set { SetProperty(ref _ipdAdjustmentMinValue, value); }
        }

        private string _ipdAdjustmentString;
        /// <summary>
        /// Offset from 128 without a unit. GetIPDAdjustmentString sets it during load and on each
        /// SetIPDAdjustment.
        /// </summary>
        public string IPDAdjustmentString
        {
            get { return _ipdAdjustmentString; }
            set { SetProperty(ref _ipdAdjustmentString, value); }
        }

        private bool _spatialLockEnabled = true;
        public bool SpatialLockEnabled
        {
            get { return _spatialLockEnabled; }
            set { SetProperty(ref _spatialLockEnabled, value); }
        }

        private bool _spatialLockChecked;
        /// <summary>
        /// Checked means anchored. SetSpatialLock sends the inverted bit (0 when checked), matching
        /// SyncToggleFeature, which treats a clear bit 10 as checked. Choosing a locking aspect
        /// ratio forces this true in the UI only.
        /// </summary>
        public bool SpatialLockChecked
        {
            get { return _spatialLockChecked; }
            set
            {
                if (SetProperty(ref _spatialLockChecked, value))
                {
                    if ((_isInitializing == true) || (_isInteractiveBehavior == true))
                        return;

                    SetSpatialLock(SpatialLockChecked);
                }
            }
        }

        private bool _instantTransparentChecked;
        /// <summary>
        /// Loaded from bit 4 of ToggleSettings2. InstantTransparentApplyCommand calls
        /// SetInstantTransparent(true) directly without changing this property.
        /// </summary>
        public bool InstantTransparentChecked
        {
            get { return _instantTransparentChecked; }
            set
            {
                if (SetProperty(ref _instantTransparentChecked, value))
                {
                    if ((_isInitializing == true) || (_isInteractiveBehavior == true))
                        return;

                    SetInstantTransparent(InstantTransparentChecked);
                }
            }
        }

        private bool _stabilizerEnabled = true;
        public bool StabilizerEnabled
        {
            get { return _stabilizerEnabled; }
            set { SetProperty(ref _stabilizerEnabled, value); }
        }

        private bool _stabilizerChecked;
        /// <summary>
        /// Loaded from bit 7 of ToggleSettings2. Turning it on from the UI clears
        /// increase-brightness and spatial lock and forces 16:9, all only in the UI, then re-reads
        /// brightness.
        /// </summary>
        public bool StabilizerChecked
        {
            get { return _stabilizerChecked; }
            set
            {
                if (SetProperty(ref _stabilizerChecked, value))
                {
                    if ((_isInitializing == true) || (_isInteractiveBehavior == true))
                        return;

                    SetStabilizer(StabilizerChecked);
                }
            }
        }

        private bool _autoTransparencyEnabled = true;
        public bool AutoTransparencyEnabled
        {
            get { return _autoTransparencyEnabled; }
            set { SetProperty(ref _autoTransparencyEnabled, value); }
        }

        private bool _autoTransparencyChecked;
        /// <summary>
        /// Loaded from bit 5 of ToggleSettings2. User changes call SetAutoTransparency, which has
        /// no cross-feature effects.
        /// </summary>
        public bool AutoTransparencyChecked
        {
            get { return _autoTransparencyChecked; }
            set
            {
                if (SetProperty(ref _autoTransparencyChecked, value))
                {
                    if ((_isInitializing == true) || (_isInteractiveBehavior == true))
                        return;

                    SetAutoTransparency(AutoTransparencyChecked);
                }
            }
        }

        private bool _threeDEnabled = true;
        public bool ThreeDEnabled
        {
            get { return _threeDEnabled; }
            set { SetProperty(ref _threeDEnabled, value); }
        }

        private int _threeDModeIndex;
        /// <summary>
        /// The index is sent directly as the 3D mode value. Values 1 to 3 then lock side view, IPD
        /// and ratio, and re-selecting 0 re-enables them without restoring earlier choices.
        /// </summary>
        public int ThreeDModeIndex
        {
            get { return _threeDModeIndex; }
            set
            {
                if (SetProperty(ref _threeDModeIndex, value))
                {
                    if ((_isInitializing == true) || (_isInteractiveBehavior == true))
                        return;

                    SetThreeDMode((uint)ThreeDModeIndex);
                }
            }
        }

        private bool _threeDEffectEnabled = true;
        public bool ThreeDEffectEnabled
        {
            get { return _threeDEffectEnabled; }
            set { SetProperty(ref _threeDEffectEnabled, value); }
        }

        private int _threeDEffectIndex;
        /// <summary>
        /// The index is sent directly as the 3D effect value. SetControlItemInteractionBehavior has
        /// no case for this feature, so no other control changes.
        /// </summary>
        public int ThreeDEffectIndex
        {
            get { return _threeDEffectIndex; }
            set
            {
                if (SetProperty(ref _threeDEffectIndex, value))
                {
                    if ((_isInitializing == true) || (_isInteractiveBehavior == true))
                        return;

                    SetThreeDEffect((uint)ThreeDEffectIndex);
                }
            }
        }

        private bool _sideViewEnabled = true;
        public bool SideViewEnabled
        {
            get { return _sideViewEnabled; }
            set { SetProperty(ref _sideViewEnabled, value); }
        }

        private int _sideViewModeIndex;
        /// <summary>
        /// The index is sent directly as the side-view value. 1 or 2 disable screen distance, 0
        /// re-enables it. Some 3D modes and aspect ratios reset it to 0 silently.
        /// </summary>
        public int SideViewModeIndex
        {
            get { return _sideViewModeIndex; }
            set
            {
                if (SetProperty(ref _sideViewModeIndex, value))
                {
                    if ((_isInitializing == true) || (_isInteractiveBehavior == true))
                        return;

                    SetSideViewMode((uint)SideViewModeIndex);
                }
            }
        }

        private bool _screenCenterEnabled = true;
        /// <summary>
        /// Tied to spatial lock. Anchored (1) enables the centre button, and follow (0) disables it
        /// with a tooltip.
        /// </summary>
        public bool ScreenCenterEnabled
        {
            get { return _screenCenterEnabled; }
            set { SetProperty(ref _screenCenterEnabled, value); }
        }

        private bool _instantTransparentEnabled = true;
        public bool InstantTransparentEnabled
        {
            get { return _instantTransparentEnabled; }
            set { SetProperty(ref _instantTransparentEnabled, value); }
        }

        private bool _loadingEnabled;
        /// <summary>
        /// Each real change drives AllControlEnabled to its inverse. Both start false, so the
        /// controls stay disabled until a load sets this true and then false again; a first
        /// assignment of false changes nothing.
        /// </summary>
        public bool LoadingEnabled
        {
            get { return _loadingEnabled; }
            set
            {
                if (SetProperty(ref _loadingEnabled, value))
                {
                    AllControlEnabled = !value;
                }
            }
        }

        private bool _allControlEnabled;
        /// <summary>
        /// Written only by LoadingEnabled, as its inverse.
        /// </summary>
        public bool AllControlEnabled
        {
            get { return _allControlEnabled; }
            set { SetProperty(ref _allControlEnabled, value); }
        }

        private string _sideViewDisabledTooltip;
        /// <summary>
        /// Localized text for a disabled control, null while the control is enabled.
        /// RefreshDisabledTooltips rebuilds it from _sideViewDisabledTooltipKey when the culture
        /// changes.
        /// </summary>
        public string SideViewDisabledTooltip
        {
            get { return _sideViewDisabledTooltip; }
            set { SetProperty(ref _sideViewDisabledTooltip, value); }
        }

        private string _ipdAdjustmentDisabledTooltip;
        public string IPDAdjustmentDisabledTooltip
        {
            get { return _ipdAdjustmentDisabledTooltip; }
            set { SetProperty(ref _ipdAdjustmentDisabledTooltip, value); }
        }

        private string _ratioDisabledTooltip;
        public string RatioDisabledTooltip
        {
            get { return _ratioDisabledTooltip; }
            set { SetProperty(ref _ratioDisabledTooltip, value); }
        }

        private string _spatialLockDisabledTooltip;
        public string SpatialLockDisabledTooltip
        {
            get { return _spatialLockDisabledTooltip; }
            set { SetProperty(ref _spatialLockDisabledTooltip, value); }
        }

        private string _increaseBrightnessDisabledTooltip;
        public string IncreaseBrightnessDisabledTooltip
        {
            get { return _increaseBrightnessDisabledTooltip; }
            set { SetProperty(ref _increaseBrightnessDisabledTooltip, value); }
        }

        private string _screenDistanceDisabledTooltip;
        public string ScreenDistanceDisabledTooltip
        {
            get { return _screenDistanceDisabledTooltip; }
            set { SetProperty(ref _screenDistanceDisabledTooltip, value); }
        }

        private string _screenCenterDisabledTooltip;
        public string ScreenCenterDisabledTooltip
        {
            get { return _screenCenterDisabledTooltip; }
            set { SetProperty(ref _screenCenterDisabledTooltip, value); }
        }

        private string _screenLevelingDisabledTooltip;
        public string ScreenLevelingDisabledTooltip
        {
            get { return _screenLevelingDisabledTooltip; }
            set { SetProperty(ref _screenLevelingDisabledTooltip, value); }
        }

        // Tooltip locale key tracking (underlying keys for retranslation)
        private string _sideViewDisabledTooltipKey;
        /// <summary>
        /// Each key is set together with its tooltip in SetControlItemInteractionBehavior and
        /// nulled when the control is re-enabled. A null key makes RefreshDisabledTooltips write
        /// null back.
        /// </summary>
        private string _ipdAdjustmentDisabledTooltipKey;
        private string _ratioDisabledTooltipKey;
        private string _spatialLockDisabledTooltipKey;
        private string _increaseBrightnessDisabledTooltipKey;
        private string _screenDistanceDisabledTooltipKey;
        private string _screenCenterDisabledTooltipKey;
        private string _screenLevelingDisabledTooltipKey;

        /// <summary>
        /// Generic toolkit commands taking the mouse event arguments from the view. None of the
        /// handlers reads its argument.
        /// </summary>
        public ICommand ElectrochromicDimmingMouseUpCommand { get; }
        public ICommand BrightnessMouseUpCommand { get; }
        public ICommand TextOptimizationMouseUpCommand { get; }
        public ICommand ColorTemperatureMouseUpCommand { get; }
        public ICommand ScreenSizeMouseUpCommand { get; }
        public ICommand ScreenSizeMouseDownCommand { get; }
        public ICommand ScreenDistanceMouseUpCommand { get; }
        public ICommand ScreenLevelingXMouseUpCommand { get; }
        public ICommand ScreenLevelingYMouseUpCommand { get; }
        public ICommand ScreenLevelingZMouseUpCommand { get; }
        public ICommand IPDAdjustmentMouseDownCommand { get; }
        public ICommand IPDAdjustmentMouseUpCommand { get; }

        /// <summary>
        /// Parameterless toolkit commands, through the alias above, each bound to a button that
        /// sends one fixed action.
        /// </summary>
        public RelayCommand ResetCommand { get; }
        public RelayCommand ScreenCenterApplyCommand { get; }
        public RelayCommand InstantTransparentApplyCommand { get; }
        public RelayCommand VolumeUpCommand { get; }
        public RelayCommand VolumeDownCommand { get; }

        // ── Lifecycle-aware R1 event handlers ────────────────────────────────
        // Stored as fields so they can be unsubscribed cleanly when the page
        // is unloaded (OnSpatialScreenUnloaded), preventing duplicate handlers
        // on navigate-back-and-forth (OnSpatialScreenLoaded reconnects them).
        private readonly Action<R1HardwareChangedEvent> _onR1HardwareChanged;
        private readonly Action<R1OwnershipChangedEvent> _onR1OwnershipChanged;

        /// <summary>
        /// True after <see cref="OnSpatialScreenUnloaded"/> has been called.
        /// Prevents async event handlers that are still in-flight after unload
        /// from re-triggering ConfigureAsync and leaking new subscriptions.
        /// </summary>
        private bool _isUnloaded;

        /// <summary>Tracks whether the DwcEventBus subscriptions are currently active.</summary>
        private bool _isR1EventsSubscribed;

        // ── Lifecycle fields (called by SpatialScreenView code-behind) ────────────
        /// <summary>
        /// True when R1 was connected at page-Load but not command-ready yet.
        /// Deferred capability/value reads are retried after R1 reports ready.
        /// </summary>
        private bool _isR1DeviceLoadDeferred;

        /// <summary>
        /// Count 1, so HandleR1HardwareChangedAsync and HandleR1OwnershipRecoveredAsync never run
        /// ConfigureAsync or the deferred load at the same time. Each waits its turn and re-checks
        /// _isUnloaded after entering.
        /// </summary>
        private readonly SemaphoreSlim _r1EventWorkSemaphore = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Wires the page state in a fixed order. The updaters come first, then culture tracking
        /// and the localized option lists, then the commands, and last the R1 handlers, which must
        /// be assigned before SubscribeR1Events or null delegates would be subscribed.
        /// OnSpatialScreenUnloaded detaches only the R1 handlers; the culture handler stays
        /// attached to the LocalizeDictionary singleton.
        /// </summary>
        public SpatialScreenViewModel()
        {
            // Builds _updater and _virtualScreenUpdater, so the update members work from
            // construction onward.
            InitialXrealSDKUpdater();

            // A culture change repopulates the option lists and tooltips through
            // LocalizeDictionary_PropertyChanged.
            LocalizeDictionary.Instance.PropertyChanged += LocalizeDictionary_PropertyChanged;

            // The lists are filled before any binding reads them, so the first index assignment
            // from loading finds its entries.
            PopulateSideViewOptions();
            PopulateThreeDOptions();
            PopulateThreeDEffectOptions();

            // Slider mouse-up commands start a background read-back that re-sends the last value
            // if the device disagrees.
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

            // Button commands, each sending one fixed command through a Set* method.
            ResetCommand = new RelayCommand(Reset_Click);
            ScreenCenterApplyCommand = new RelayCommand(ScreenCenterApply_Click);
            InstantTransparentApplyCommand = new RelayCommand(InstantTransparentApply_Click);
            VolumeUpCommand = new RelayCommand(VolumeUp_Click);
            VolumeDownCommand = new RelayCommand(VolumeDown_Click);

            // Raises the availability notifications first, even when the page is unloaded, and
            // then starts the async work without awaiting it, because the event bus takes a
            // synchronous Action.
            _onR1HardwareChanged = e =>
            {
                // Notify UI regardless of ownership — reflects reality.
                OnPropertyChanged(nameof(IsSdkFunctionAvailable));
                OnPropertyChanged(nameof(IsR1OnlyDeviceLocked));
                // Fire-and-forget. Exceptions inside are caught and logged by
                // HandleR1HardwareChangedAsync itself.
                _ = HandleR1HardwareChangedAsync(e);
            };

            // Refreshes availability for any owner. Only a return to R1SdkOwner.Dwc retries
            // configuration; any other owner value is neither logged nor retried.
            _onR1OwnershipChanged = e =>
            {
                // Notify UI immediately so it reflects actual SDK status.
                OnPropertyChanged(nameof(IsSdkFunctionAvailable));
                OnPropertyChanged(nameof(IsR1OnlyDeviceLocked));

                // Only ownership returning to DWC retries configuration. Unity taking ownership
                // only logs; the page lock comes from the notifications above.
                if (e.Owner == R1SdkOwner.Dwc)
                    _ = HandleR1OwnershipRecoveredAsync();
                else if (e.Owner == R1SdkOwner.Unity)
                    Log.Information("[SpatialScreenViewModel] SDK ownership transferred to Unity — disabling spatial features.");
            };

            // The same handler instances are later passed to Unsubscribe, which is why they are
            // stored in readonly fields.
            SubscribeR1Events();
        }

        // ========== Lifecycle helpers ==========

        private void SubscribeR1Events()
        {
            // Prevents a second subscription when OnSpatialScreenLoaded runs after the constructor
            // without an unload in between.
            if (_isR1EventsSubscribed) return;
            DwcEventBus.Instance.Subscribe(_onR1HardwareChanged);
            DwcEventBus.Instance.Subscribe(_onR1OwnershipChanged);
            _isR1EventsSubscribed = true;
        }

        // ── Shared R1 device-load helper ──────────────────────────────────────────
        /// <summary>
        /// Loads capability and device values for R1, but only after R1 is
        /// command-ready. Called from both the hardware-ready and ownership-
        /// recovered event handlers.
        /// </summary>
        private async Task LoadDeferredR1DeviceDataAsync()
        {
            // Runs only if ConfigureDeviceProtocolAsync deferred loading because R1 was not ready.
            // The flag is cleared first, so later hardware or ownership events reconfigure but
            // never reload. The handlers hold the semaphore around this call, so two loads cannot
            // start together.
            if (!_isR1DeviceLoadDeferred || _isUnloaded) return;
            _isR1DeviceLoadDeferred = false;
            Log.Information("[SpatialScreenViewModel] R1 became command-ready after page load, loading deferred capability and values.");
            await LoadCapabilityAsync();
            // A one-second pause separates the capability read from the full value read.
            await Task.Delay(1000);
            await LoadDeviceValuesAsync();
        }

        // ── hardware-preview / hardware-retry callback ────────────────────────────
        /// <summary>
        /// Called when R1 HID hardware is detected OR preview data updates.
        /// Attempts to configure (load values) if ownership is already available.
        /// </summary>
        private async Task HandleR1HardwareChangedAsync(R1HardwareChangedEvent e)
        {
            // guard guarantees the code below can never run after OnSpatialScreenUnloaded().
            if (_isUnloaded) return;
            // Cheap filter before the semaphore: absent hardware or a non-R1 configuration returns
            // at once and never touches the semaphore.
            if (!e.IsPresent || _currentDeterminedConfigType != AirVisionDeviceType.AirVision_R1) return;

            // Waits without a timeout. A slow ConfigureAsync in the other handler delays this one
            // rather than running in parallel.
            await _r1EventWorkSemaphore.WaitAsync();
            try
            {
                // Second check after acquiring the lock in case the page unloaded while waiting
                if (_isUnloaded) return;
                // A fresh snapshot is taken after entering the semaphore, because readiness may
                // have changed while waiting.
                var currentSnapshot = R1DeviceManager.Instance.GetSnapshot();
                if (!currentSnapshot.IsCommandReady)
                {
                    Log.Information(
                        "[SpatialScreenViewModel::HandleR1HardwareChangedAsync] R1 not command-ready. phase={Phase}, owner={Owner}, pipe={Pipe}, sdk={Sdk}, reason={Reason}",
                        currentSnapshot.Phase, currentSnapshot.Owner,
                        currentSnapshot.PipeConnected, currentSnapshot.SdkReady,
                        currentSnapshot.BlockedReason);
                    return;
                }

                // On failure the deferred flag is left set, so a later hardware or ownership event
                // tries the load again.
                if (!await AirVisionDeviceManager.Instance.ConfigureAsync(AirVisionDeviceType.AirVision_R1))
                {
                    Log.Warning("[SpatialScreenViewModel::HandleR1HardwareChangedAsync] R1 route configuration reported unavailable.");
                    return;
                }

                await LoadDeferredR1DeviceDataAsync();
            }
            catch (Exception ex)
            {
                Log.Error($"[SpatialScreenViewModel::HandleR1HardwareChangedAsync] Error: {ex}");
            }
            finally
            {
                // Runs for every path after WaitAsync, including the early returns inside try, so
                // the semaphore is always released.
                _r1EventWorkSemaphore.Release();
            }
        }

        // ── ownership-recovered callback ──────────────────────────────────────────
        /// <summary>
        /// Called when R1 SDK ownership is released (ownership == None).
        /// Retries configure to attach SDK if device was present.
        /// </summary>
        private async Task HandleR1OwnershipRecoveredAsync()
        {
            // guard prevents this async tail from re-triggering ConfigureAsync
            // after the page has been removed from the visual tree.
            if (_isUnloaded) return;
            // Filters out non-R1 configurations before taking the semaphore.
            if (_currentDeterminedConfigType != AirVisionDeviceType.AirVision_R1) return;

            // Shares the semaphore with HandleR1HardwareChangedAsync, so only one
            // ConfigureAsync-and-load sequence runs at a time.
            await _r1EventWorkSemaphore.WaitAsync();
            try
            {
                // Second check after acquiring the lock in case the page unloaded while waiting
                if (_isUnloaded) return;
                var currentSnapshot = R1DeviceManager.Instance.GetSnapshot();
                if (!currentSnapshot.IsCommandReady)
                {
                    Log.Information("[SpatialScreenViewModel::HandleR1OwnershipRecoveredAsync] R1 not command-ready yet. phase={Phase}, sdk={Sdk}",
                        currentSnapshot.Phase, currentSnapshot.SdkReady);
                    return;
                }

                Log.Information("[SpatialScreenViewModel::HandleR1OwnershipRecoveredAsync] R1 SDK ready, triggering late configuration.");
                // A false result keeps _isR1DeviceLoadDeferred as it was, so the load can still
                // happen on the next event.
                if (!await AirVisionDeviceManager.Instance.ConfigureAsync(AirVisionDeviceType.AirVision_R1))
                {
                    Log.Warning("[SpatialScreenViewModel::HandleR1OwnershipRecoveredAsync] R1 late configuration reported unavailable.");
                    return;
                }

                await LoadDeferredR1DeviceDataAsync();
            }
            catch (Exception ex)
            {
                Log.Error($"[SpatialScreenViewModel::HandleR1OwnershipRecoveredAsync] Error: {ex}");
            }
            finally
            {
                _r1EventWorkSemaphore.Release();
            }
        }

        /// <summary>
        /// Called by <see cref="SpatialScreenView"/> when the page is loaded.
        /// </summary>
        public void OnSpatialScreenLoaded()
        {
            // Cleared before resubscribing so events that arrive right away are handled.
            _isUnloaded = false;
            // Re-subscribe in case OnSpatialScreenUnloaded() was called earlier
            // (e.g. the user navigated away and returned to the page).
            SubscribeR1Events();
        }

        /// <summary>
        /// Called by <see cref="SpatialScreenView"/> when the page is unloaded.
        /// Unsubscribes the R1 event handlers so no event-driven work
        /// is started after the page is gone.
        /// </summary>
        public void OnSpatialScreenUnloaded()
        {
            // Set first, so handlers already waiting on the semaphore see it after entering and
            // return. Handlers past that check still finish their current step.
            _isUnloaded = true;
            DwcEventBus.Instance.Unsubscribe(_onR1HardwareChanged);
            DwcEventBus.Instance.Unsubscribe(_onR1OwnershipChanged);
            _isR1EventsSubscribed = false;
        }

        /// <summary>
        /// Applies cross-feature rules after a feature's value is set or loaded. Every property
        /// written in the switch hits a setter that sees _isInteractiveBehavior and skips its own
        /// command, so only the UI changes here. For example, choosing 3D mode 2 unchecks frame
        /// rate boost on screen but sends no frame-rate command.
        /// </summary>
        private void SetControlItemInteractionBehavior(AirVisionFeature feature, uint value)
        {
            _isInteractiveBehavior = true;

            switch (feature)
            {
                case AirVisionFeature.ThreeDMode:
                    // 3D modes 1 to 3 reset side view to 0, check 16:9, clear frame rate boost,
                    // and disable side view, IPD and the ratio group with a 3D-mode tooltip.
                    if ((value == 1) || (value == 2) || (value == 3))
                    {
                        SideViewModeIndex = 0;
                        SideViewEnabled = false;
                        _sideViewDisabledTooltipKey = "DisabledBy3DModeTooltip_String";
                        SideViewDisabledTooltip = GetLocalizedTooltip(_sideViewDisabledTooltipKey);
                        IPDAdjustmentEnabled = false;
                        _ipdAdjustmentDisabledTooltipKey = "DisabledBy3DModeTooltip_String";
                        IPDAdjustmentDisabledTooltip = GetLocalizedTooltip(_ipdAdjustmentDisabledTooltipKey);
                        // Checks 16:9 in the UI only. The ratio setter returns before
                        // SetAspectRatio because the flag is set.
                        Ratio16v9Checked = true;
                        RatioEnabled = false;
                        _ratioDisabledTooltipKey = "DisabledBy3DModeTooltip_String";
                        RatioDisabledTooltip = GetLocalizedTooltip(_ratioDisabledTooltipKey);

                        FrameRateBoostChecked = false;
                    }
                    else
                    {
                        // Mode 0, or any other value, re-enables the three controls and clears
                        // their tooltip keys. The earlier side-view index and ratio are not
                        // restored.
                        SideViewEnabled = true;
                        _sideViewDisabledTooltipKey = null;
                        SideViewDisabledTooltip = null;
                        IPDAdjustmentEnabled = true;
                        _ipdAdjustmentDisabledTooltipKey = null;
                        IPDAdjustmentDisabledTooltip = null;
                        RatioEnabled = true;
                        _ratioDisabledTooltipKey = null;
                        RatioDisabledTooltip = null;
                    }
                    break;

                case AirVisionFeature.AspectRatio:
                    // These are the codes SetAspectRatio sends for 4:3, 5:4, 21:9, 32:9 and 9:16.
                    // Any of them resets side view and 3D mode to 0, forces spatial lock on,
                    // clears frame rate boost, and disables side view, IPD and spatial lock.
                    if (((value == 3) || (value == 4) || (value == 7) || (value == 8) || (value == 0x15)))
                    {
                        SideViewModeIndex = 0;
                        SideViewEnabled = false;
                        _sideViewDisabledTooltipKey = "DisabledByAspectRatioTooltip_String";
                        SideViewDisabledTooltip = GetLocalizedTooltip(_sideViewDisabledTooltipKey);
                        IPDAdjustmentEnabled = false;
                        _ipdAdjustmentDisabledTooltipKey = "DisabledByAspectRatioTooltip_String";
                        IPDAdjustmentDisabledTooltip = GetLocalizedTooltip(_ipdAdjustmentDisabledTooltipKey);
                        // Forced in the UI only, while muted, so the device's lock state is not
                        // written here.
                        SpatialLockChecked = true;
                        SpatialLockEnabled = false;
                        _spatialLockDisabledTooltipKey = "DisabledByAspectRatioTooltip_String";
                        SpatialLockDisabledTooltip = GetLocalizedTooltip(_spatialLockDisabledTooltipKey);
                        ThreeDModeIndex = 0;

                        FrameRateBoostChecked = false;
                    }
                    else
                    {
                        SideViewEnabled = true;
                        _sideViewDisabledTooltipKey = null;
                        SideViewDisabledTooltip = null;
                        IPDAdjustmentEnabled = true;
                        _ipdAdjustmentDisabledTooltipKey = null;
                        IPDAdjustmentDisabledTooltip = null;
                        SpatialLockEnabled = true;
                        _spatialLockDisabledTooltipKey = null;
                        SpatialLockDisabledTooltip = null;
                    }
                    break;

                case AirVisionFeature.FrameRateBoost:
                    // Only turning boost on has an effect: 16:9 and 3D mode 0 in the UI. Turning
                    // it off changes nothing else.
                    if (value == 1)
                    {
                        Ratio16v9Checked = true;
                        ThreeDModeIndex = 0;
                    }
                    break;

                case AirVisionFeature.Stabilizer:
                    // Stabilizer on clears and disables increase-brightness, unchecks spatial lock
                    // and checks 16:9, all in the UI. Off only re-enables increase-brightness.
                    if (value == 1)
                    {
                        IncreaseBrightnessChecked = false;
                        IncreaseBrightnessEnabled = false;
                        _increaseBrightnessDisabledTooltipKey = "DisabledByStabilizerTooltip_String";
                        IncreaseBrightnessDisabledTooltip = GetLocalizedTooltip(_increaseBrightnessDisabledTooltipKey);

                        SpatialLockChecked = false;
                        Ratio16v9Checked = true;
                    }
                    else
                    {
                        IncreaseBrightnessEnabled = true;
                        _increaseBrightnessDisabledTooltipKey = null;
                        IncreaseBrightnessDisabledTooltip = null;
                    }
                    // Both branches schedule the delayed brightness re-read, since either state
                    // can change the device's brightness value.
                    ReloadBrightness();
                    break;

                case AirVisionFeature.IncreaseBrightness:
                    // Turning increase-brightness on clears the stabilizer in the UI. Turning it
                    // off leaves the stabilizer alone. The brightness re-read runs either way.
                    if (value == 1)
                    {
                        StabilizerChecked = false;
                    }
                    ReloadBrightness();
                    break;

                case AirVisionFeature.SideView:
                    // Side view 1 or 2 disables screen distance with a tooltip; any other value
                    // re-enables it.
                    if ((value == 1) || (value == 2))
                    {
                        ScreenDistanceEnabled = false;
                        _screenDistanceDisabledTooltipKey = "DisabledBySideViewTooltip_String";
                        ScreenDistanceDisabledTooltip = GetLocalizedTooltip(_screenDistanceDisabledTooltipKey);
                    }
                    else
                    {
                        ScreenDistanceEnabled = true;
                        _screenDistanceDisabledTooltipKey = null;
                        ScreenDistanceDisabledTooltip = null;
                    }
                    break;

                case AirVisionFeature.SpatialLock:
                    // Value 1 (anchored) enables the centre button and all three leveling sliders,
                    // clears increase-brightness and re-reads brightness. Value 0 (follow)
                    // disables them. Other values change nothing.
                    if (value == 1)
                    {
                        ScreenCenterEnabled = true;
                        _screenCenterDisabledTooltipKey = null;
                        ScreenCenterDisabledTooltip = null;

                        ScreenLevelingXEnabled = true;
                        ScreenLevelingYEnabled = true;
                        ScreenLevelingZEnabled = true;
                        _screenLevelingDisabledTooltipKey = null;
                        ScreenLevelingDisabledTooltip = null;

                        // Cleared in the UI only. Any device-side brightness change is picked up
                        // by the re-read that follows.
                        IncreaseBrightnessChecked = false;
                        ReloadBrightness();
                    }
                    else if (value == 0)
                    {
                        ScreenCenterEnabled = false;
                        _screenCenterDisabledTooltipKey = "DisabledBySpatialLockFollowTooltip_String";
                        ScreenCenterDisabledTooltip = GetLocalizedTooltip(_screenCenterDisabledTooltipKey);

                        ScreenLevelingXEnabled = false;
                        ScreenLevelingYEnabled = false;
                        ScreenLevelingZEnabled = false;
                        _screenLevelingDisabledTooltipKey = "DisabledBySpatialLockFollowTooltip_String";
                        ScreenLevelingDisabledTooltip = GetLocalizedTooltip(_screenLevelingDisabledTooltipKey);
                    }
                    break;
            }

            // Cleared unconditionally, so this method must not be entered from itself. The muted
            // setters keep that from happening.
            _isInteractiveBehavior = false;
        }

        /// <summary>
        /// Waits 500 ms on a thread-pool thread and then reads brightness back from the device.
        /// This runs after the mute flag has already been cleared, so ReSyncBrightness writes the
        /// field directly instead of going through the setter.
        /// </summary>
        private void ReloadBrightness()
        {
            // 這裡不精準，需要加delay解決。
            Task.Run(async () =>
            {
                try
                {
                    await Task.Delay(500);
                    await ReSyncBrightness();
                    isValueChanged = false;
                }
                catch (Exception ex)
                {
                    Log.Error($"[DisplayWidgetCenter::SetControlItemInteractionBehavior] IncreaseBrightness Error: {ex.ToString()}");
                }
            });
        }

        /// <summary>
        /// The background task is started and not awaited, so the command returns at once. The task
        /// compares the device level with the last value the slider sent and re-sends that value
        /// once on mismatch; a matching read does nothing. Exceptions, including a failed
        /// conversion, are only logged.
        /// </summary>
        private async void ElectrochromicDimming_OnMouseUp(MouseEventArgs e)
        {
            Task.Run(async () =>
            {
                try
                {
                    var realValueInfo = await AirVisionDeviceManager.Instance.GetValueCMD(AirVisionVCPCode.ElectrochromicDimming);
                    uint realValue = Convert.ToUInt32(realValueInfo.CurrentValue);
                    // electrochromicDimmingPreValue holds the last truncated slider value, so a
                    // drag ending on 2 re-sends 2 if the device reports anything else.
                    if (realValue != electrochromicDimmingPreValue)
                    {
                        // 再呼叫一次，防呆。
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

        /// <summary>
        /// Same read-back-and-resend check as the dimming slider, against brightnessPreValue.
        /// </summary>
        private async void Brightness_OnMouseUp(MouseEventArgs e)
        {
            Task.Run(async () =>
            {
                try
                {
                    var realValueInfo = await AirVisionDeviceManager.Instance.GetValueCMD(AirVisionVCPCode.Brightness);
                    uint realValue = Convert.ToUInt32(realValueInfo.CurrentValue);

                    if (realValue != brightnessPreValue)
                    {
                        // 再次確認數值是否正確。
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

        /// <summary>
        /// Same read-back-and-resend check, against textOptimizationPreValue.
        /// </summary>
        private async void TextOptimization_OnMouseUp(MouseEventArgs e)
        {
            Task.Run(async () =>
            {
                try
                {
                    var realValueInfo = await AirVisionDeviceManager.Instance.GetValueCMD(AirVisionVCPCode.TextOptimization);
                    uint realValue = Convert.ToUInt32(realValueInfo.CurrentValue);

                    if (realValue != textOptimizationPreValue)
                    {
                        // 再次確認數值是否正確。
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

        /// <summary>
        /// Reads the preset code and compares it with colorTemperaturePreValue, which SetColorTemp
        /// stores as a preset code rather than an index. On mismatch it re-sends from the current
        /// slider index, so the code is translated again.
        /// </summary>
        private async void ColorTemperature_OnMouseUp(MouseEventArgs e)
        {
            Task.Run(async () =>
            {
                try
                {
                    var realValueInfo = await AirVisionDeviceManager.Instance.GetValueCMD(AirVisionVCPCode.ColorPreset);
                    uint realValue = Convert.ToUInt32(realValueInfo.CurrentValue);
                    if (realValue != colorTemperaturePreValue)
                    {
                        // 再次確認數值是否正確。
                        SetColorTemp((uint)ColorTemperatureValue);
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
        /// Hides the simulated-size label while dragging, because it is only re-read once the drag
        /// ends.
        /// </summary>
        private async void ScreenSize_OnMouseDown(MouseEventArgs e)
        {
            IsScreenSimSizeVisible = false;
        }

        /// <summary>
        /// Checks the size against screenSizePreValue, re-sending if needed, and only then reads
        /// the simulated size. A device report of 27 becomes "27 inch", and the label is shown
        /// again.
        /// </summary>
        private async void ScreenSize_OnMouseUp(MouseEventArgs e)
        {
            Task.Run(async () =>
            {
                try
                {
                    var realValueInfo = await AirVisionDeviceManager.Instance.GetValueCMD(AirVisionVCPCode.ScreenSize);
                    uint realValue = Convert.ToUInt32(realValueInfo.CurrentValue);
                    if (realValue != screenSizePreValue)
                    {
                        // 再次確認數值是否正確。
                        SetScreenSize(screenSizePreValue);
                    }

                    var simulatedScreenSizeValueInfo = await AirVisionDeviceManager.Instance.GetValueCMD(AirVisionVCPCode.SimulatedScreenSize);
                    double simulatedScreenSize = Convert.ToDouble(simulatedScreenSizeValueInfo.CurrentValue);
                    ScreenSimSizeValue = simulatedScreenSize.ToString() + " inch";
                    isValueChanged = false;
                    IsScreenSimSizeVisible = true;
                }
                catch (Exception ex)
                {
                    Log.Error($"[DisplayWidgetCenter::ScreenSize_OnMouseUp] Error: {ex.ToString()}");
                }
            });
        }

        /// <summary>
        /// Same read-back-and-resend check, against screenDistancePreValue. The label is not
        /// recomputed here.
        /// </summary>
        private async void ScreenDistance_OnMouseUp(MouseEventArgs e)
        {
            Task.Run(async () =>
            {
                try
                {
                    var realValueInfo = await AirVisionDeviceManager.Instance.GetValueCMD(AirVisionVCPCode.ScreenDistance);
                    uint realValue = Convert.ToUInt32(realValueInfo.CurrentValue);
                    if (realValue != screenDistancePreValue)
                    {
                        // 再次確認數值是否正確。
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

        /// <summary>
        /// Reads ScreenLevelingRoll back. SetScreenLevelingX refreshes the degree label and pre
        /// value again if a resend happens.
        /// </summary>
        private async void ScreenLevelingX_OnMouseUp(MouseEventArgs e)
        {
            Task.Run(async () =>
            {
                try
                {
                    var realValueInfo = await AirVisionDeviceManager.Instance.GetValueCMD(AirVisionVCPCode.ScreenLevelingRoll);
                    uint realValue = Convert.ToUInt32(realValueInfo.CurrentValue);

                    if (realValue != screenLevelingXPreValue)
                    {
                        // 再次確認數值是否正確。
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

        /// <summary>
        /// Reads ScreenLevelingYaw back and compares it with screenLevelingYPreValue.
        /// </summary>
        private async void ScreenLevelingY_OnMouseUp(MouseEventArgs e)
        {
            Task.Run(async () =>
            {
                try
                {
                    var realValueInfo = await AirVisionDeviceManager.Instance.GetValueCMD(AirVisionVCPCode.ScreenLevelingYaw);
                    uint realValue = Convert.ToUInt32(realValueInfo.CurrentValue);
                    if (realValue != screenLevelingYPreValue)
                    {
                        // 再次確認數值是否正確。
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

        /// <summary>
        /// Reads ScreenLevelingPitch back and compares it with screenLevelingZPreValue.
        /// </summary>
        private async void ScreenLevelingZ_OnMouseUp(MouseEventArgs e)
        {
            Task.Run(async () =>
            {
                try
                {
                    var realValueInfo = await AirVisionDeviceManager.Instance.GetValueCMD(AirVisionVCPCode.ScreenLevelingPitch);
                    uint realValue = Convert.ToUInt32(realValueInfo.CurrentValue);
                    if (realValue != screenLevelingZPreValue)
                    {
                        // 再次確認數值是否正確。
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
        /// Sends a fixed IPD word before the drag begins, then blocks the calling thread for 50 ms.
        /// </summary>
        private void IPDAdjustment_OnMouseDown(MouseEventArgs e)
        {
            AirVisionDeviceManager.Instance.SetValueCMD(AirVisionVCPCode.IPDAdjustment, 0x300);
            Thread.Sleep(50);
        }

        /// <summary>
        /// Queues the low-byte check on a background task and then sends a second fixed IPD word
        /// without waiting for that check. The fixed write can therefore reach the device before
        /// the read-back and any resend.
        /// </summary>
        private async void IPDAdjustment_OnMouseUp(MouseEventArgs e)
        {
            Task.Run(async () =>
            {
                try
                {
                    var realValueInfo = await AirVisionDeviceManager.Instance.GetValueCMD(AirVisionVCPCode.IPDAdjustment);
                    // Only low bytes are compared, because ipdAdjustmentPreValue carries the added
                    // 0x0100. For example, a read of 0x0182 against a pre value of 0x0182 gives
                    // 0x82 on both sides, so nothing is re-sent.
                    uint realValueLowByte = Convert.ToUInt32(realValueInfo.CurrentValue) & 0xFF;
                    uint preValueLowByte = ipdAdjustmentPreValue & 0xFF;

                    if (realValueLowByte != preValueLowByte)
                    {
                        // 再次確認數值是否正確。
                        SetIPDAdjustment(preValueLowByte);
                        // SetIPDAdjustment adds 0x0100 again to the low byte, so the resend
                        // rebuilds the full word. The 50 ms sleep blocks the pool thread, not the
                        // UI.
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

        /// <summary>
        /// Sends FactoryReset 1 and counts it. Values are not re-read here, so the controls keep
        /// their old values until the next load.
        /// </summary>
        private void Reset_Click()
        {
            SetOSDReset();
        }

        /// <summary>
        /// Always sends 1. No property tracks the centre state, so the button can be pressed
        /// repeatedly.
        /// </summary>
        private void ScreenCenterApply_Click()
        {
            SetScreenCenter(true);
        }

        private void InstantTransparentApply_Click()
        {
            SetInstantTransparent(true);
        }

        /// <summary>
        /// Sends the volume-up word. AudioVolumeValue is not changed, so the slider stays stale
        /// until the next load.
        /// </summary>
        private void VolumeUp_Click()
        {
            SetVolumeIncrease(true);
        }

        private void VolumeDown_Click()
        {
            SetVolumeIncrease(false);
        }

        /// <summary>
        /// Keeps its enum default until ConfigureDeviceProtocolAsync runs. The R1 checks in the
        /// handlers, loaders and availability properties all branch on it.
        /// </summary>
        private AirVisionDeviceType _currentDeterminedConfigType;

        /// <summary>
        /// Picks the device type from the model name and prepares the protocol. For R1 it may wait
        /// for readiness first; if R1 is still not ready, it marks the load as deferred, unlocks
        /// the busy state and returns without configuring. Other types go straight to
        /// ConfigureAsync. Exceptions are logged and not rethrown.
        /// </summary>
        public async Task ConfigureDeviceProtocolAsync(string modelName)
        {
            _currentDeterminedConfigType = AirVisionCommonUtils.DetermineDeviceConfigType(modelName);

            try
            {
                if (_currentDeterminedConfigType == AirVisionDeviceType.AirVision_R1)
                {
                    // Shows the busy state during the possible readiness wait.
                    LoadingEnabled = true;
                    var snapshot = R1DeviceManager.Instance.GetSnapshot();

                    // If SDK is NOT ready, try retrying connection multiple times from a cold-start page state.
                    // This covers the scenario where the user unplugs/replugs or navigates into the page
                    // right as the USB connection is settling.
                    if (!snapshot.IsCommandReady)
                    {
                        // Only a device that has never been ready gets the slow retry. One that
                        // was ready before is locked at once, so returning to the page does not
                        // stall.
                        if (!R1DeviceManager.Instance.HasEverBeenCommandReady)
                        {
                            // Up to 10 snapshots, 2 seconds apart, stopping at the first ready
                            // one, so at most about 20 seconds. Each log line shows the snapshot
                            // taken before that delay.
                            for (int i = 0; i < 10; i++)
                            {
                                snapshot = R1DeviceManager.Instance.GetSnapshot();
                                if (snapshot.IsCommandReady)
                                    break; // Connection successful during cold-start retry!

                                await Task.Delay(2000);
                                Log.Information(
                                    "[DisplayWidgetCenter::ConfigureDeviceProtocolAsync] R1 not command-ready. Retrying... attempt {Attempt}/10. phase={Phase}, owner={Owner}, pipe={Pipe}, sdk={Sdk}, reason={Reason}",
                                    i + 1, snapshot.Phase, snapshot.Owner,
                                    snapshot.PipeConnected, snapshot.SdkReady,
                                    snapshot.BlockedReason);
                            }
                        }
                        else
                        {
                            // HasEverBeenCommandReady == true: A transient state transition (like
                            // Configuring, HardwareRemoved, or Failed) is in progress.
                            // Skip the 20-second wait and immediately display the locked page to
                            // prevent the UI from freezing or stalling for 20s when navigating
                            // back or using the hardware settings dropdown.
                            Log.Information(
                                "[DisplayWidgetCenter::ConfigureDeviceProtocolAsync] R1 previously connected but is not command-ready now. " +
                                "Locking immediately without retry. phase={Phase}, owner={Owner}, pipe={Pipe}, sdk={Sdk}, reason={Reason}",
                                snapshot.Phase, snapshot.Owner,
                                snapshot.PipeConnected, snapshot.SdkReady,
                                snapshot.BlockedReason);
                        }
                    }

                    // Still not ready after the wait. The flag lets the hardware or ownership
                    // handlers load capability and values later, and LoadingEnabled goes false so
                    // the locked page is shown instead of a spinner.
                    if (!snapshot.IsCommandReady)
                    {
                        _isR1DeviceLoadDeferred = true;
                        LoadingEnabled = false;
                        // Refresh PropertyChanged bindings so the UI reflects the
                        // current locked state (e.g. grey-out + "R1 Only" label).
                        OnPropertyChanged(nameof(IsSdkFunctionAvailable));
                        OnPropertyChanged(nameof(IsR1OnlyDeviceLocked));
                        Log.Information(
                            "[DisplayWidgetCenter::ConfigureDeviceProtocolAsync] Skip R1 route configuration until command-ready. phase={Phase}, owner={Owner}, pipe={Pipe}, sdk={Sdk}, reason={Reason}",
                            snapshot.Phase, snapshot.Owner,
                            snapshot.PipeConnected, snapshot.SdkReady,
                            snapshot.BlockedReason);
                        return;
                    }

                    // Ready now, so there is nothing left for the event handlers to load.
                    _isR1DeviceLoadDeferred = false;

                    // Stays on through ConfigureAsync and is cleared in the finally block of
                    // LoadDeviceValuesAsync.
                    LoadingEnabled = true;
                    OnPropertyChanged(nameof(IsR1OnlyDeviceLocked));
                }

                // Reached for R1 only when ready, and for every other type without checks. A false
                // result is only logged.
                if (!await AirVisionDeviceManager.Instance.ConfigureAsync(_currentDeterminedConfigType))
                {
                    // LoadingEnabled is left unchanged here; LoadDeviceValuesAsync resets it when it completes.
                    Log.Warning("[DisplayWidgetCenter::ConfigureDeviceProtocolAsync] AirVision device is not ready after configuration.");
                }
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::ConfigureDeviceProtocolAsync] Error: {ex.ToString()}");
            }
        }

        /// <summary>
        /// Reads every value once and applies them all on the UI thread while _isInitializing mutes
        /// the setters, so the device is not written back while the controls are filled. The
        /// finally block clears the mute and the busy state for every path, including the early R1
        /// return and caught exceptions.
        /// </summary>
        public async Task LoadDeviceValuesAsync()
        {
            // Set again for each load, not just the first.
            _isInitializing = true;
            try
            {
                // Guard: skip value loading for R1 if SDK is not connected to avoid pipe
                // broken-pipe warnings. The hardware-ready event handler will retry once
                // the SDK is available.
                if (_currentDeterminedConfigType == AirVisionDeviceType.AirVision_R1)
                {
                    var snapshot = R1DeviceManager.Instance.GetSnapshot();
                    // This return still runs the finally block, which clears _isInitializing and
                    // LoadingEnabled.
                    if (!snapshot.IsCommandReady)
                    {
                        Log.Information("[DisplayWidgetCenter::LoadDeviceValuesAsync] Skip R1 value loading because SDK is not command-ready.");
                        return;
                    }
                }

                LoadingEnabled = true;

                // One bulk read. A code missing from the dictionary only skips its Sync method,
                // because each one uses TryGetValue.
                var allValues = await AirVisionDeviceManager.Instance.ReadAllDeviceValuesAsync();

                // Invoke is synchronous, so _isInitializing is still true for every Sync call.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    // The order matters where two Sync methods touch the same control through
                    // SetControlItemInteractionBehavior: the later call wins. For example, a
                    // stabilizer in SyncToggleFeature checks 16:9, then SyncAspectRatio applies
                    // the device's actual ratio.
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
                Log.Error($"[DisplayWidgetCenter::LoadDeviceValuesAsync] Device not ready: {ex.ToString()}");
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::LoadDeviceValuesAsync] Load Device's data fail: {ex.ToString()}");
            }
            finally
            {
                // Clearing this lets user edits reach the device again once the controls show
                // device values.
                _isInitializing = false;

                LoadingEnabled = false;
            }
        }

        /// <summary>
        /// Caches the device capability string in capabilityString and logs it. For R1 it does
        /// nothing while the SDK is not command-ready. Failures are logged and leave the previous
        /// cache in place.
        /// </summary>
        public async Task LoadCapabilityAsync()
        {
            try
            {
                if (_currentDeterminedConfigType == AirVisionDeviceType.AirVision_R1 &&
                    !R1DeviceManager.Instance.GetSnapshot().IsCommandReady)
                {
                    Log.Information("[DisplayWidgetCenter::LoadCapabilityAsync] Skip R1 capability loading because SDK is not command-ready.");
                    return;
                }

                var result = await AirVisionDeviceManager.Instance.GetCapabilityString();
                capabilityString = new StringBuilder(result);
                Log.Information($"[DisplayWidgetCenter::LoadCapabilityAsync] Capability: {result}");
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
        /// Returns an (R1 version, dock version) pair. R1 uses the cached SdkFwVersion with an
        /// empty dock part. The dock-with-R1 type adds the dock version from GetFWVersion. Any
        /// other type, or an exception, gives two empty strings.
        /// </summary>
        public async Task<(string, string)> LoadFWVersionAsync()
        {
            try
            {
                var r1Version = R1DeviceManager.Instance.SdkFwVersion ?? string.Empty;

                if (_currentDeterminedConfigType == AirVisionDeviceType.AirVision_R1)
                {
                    Log.Information($"[DisplayWidgetCenter::LoadFWVersionAsync] R1 FWVersion (from SdkFwVersion cache): {r1Version}");
                    return (r1Version, string.Empty);
                }

                if (_currentDeterminedConfigType == AirVisionDeviceType.AirVision_DockWithR1)
                {
                    var valueInfo = await AirVisionDeviceManager.Instance.GetFWVersion(_currentDeterminedConfigType);
                    // The dock version is the reported MaxValue truncated to an integer; 12.7
                    // becomes "12", and a null MaxValue gives "0".
                    var dockVersion = ((int)(valueInfo.MaxValue != null ? Convert.ToDouble(valueInfo.MaxValue) : 0)).ToString();

                    Log.Information($"[DisplayWidgetCenter::LoadFWVersionAsync] R1 FWVersion (from SdkFwVersion cache): {r1Version}, Dock FWVersion: {dockVersion}");
                    return (r1Version, dockVersion);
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

            return (string.Empty, string.Empty);
        }

        /// <summary>
        /// Passes the view's monitor handler on only when the device manager says a VCP handler is
        /// needed. Otherwise the handler is ignored. Errors are logged.
        /// </summary>
        public async Task SetVcpMonitorHandlerFromViewAsync(object actualHandler)
        {
            // 只有需要 VCP Handler 的情況下，才把外部傳入的 Handler 交給裝置管理器。
            if (IsVcpHandlerInputRequired == false)
                return;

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
        /// Read straight from the device manager on each access, with no change notification from
        /// this class.
        /// </summary>
        public bool IsVcpHandlerInputRequired => AirVisionDeviceManager.Instance.IsVcpHandlerRequired;

        public bool IsVcpProtocolActive => AirVisionDeviceManager.Instance.IsVcpProtocolActive;

        /// <summary>
        /// Evaluated on each read. R1 uses the live snapshot and other types use the VCP protocol
        /// state. The R1 event lambdas and the deferred path raise PropertyChanged so bindings
        /// re-read it.
        /// </summary>
        public bool IsSdkFunctionAvailable => _currentDeterminedConfigType == AirVisionDeviceType.AirVision_R1 ? R1DeviceManager.Instance.GetSnapshot().IsCommandReady : AirVisionDeviceManager.Instance.IsVcpProtocolActive;

        /// <summary>True when the configured device is R1 and its SDK is command-ready.</summary>
        public bool IsR1CommandReady =>
            _currentDeterminedConfigType == AirVisionDeviceType.AirVision_R1 &&
            R1DeviceManager.Instance.GetSnapshot().IsCommandReady;

        /// <summary>
        /// True only for the R1 type when the snapshot is not command-ready. Other device types
        /// never lock here.
        /// </summary>
        public bool IsR1OnlyDeviceLocked =>
            _currentDeterminedConfigType == AirVisionDeviceType.AirVision_R1 &&
            !R1DeviceManager.Instance.GetSnapshot().IsCommandReady;

        /// <summary>
        /// On a culture change, rebuilds the three option lists and the disabled tooltips on the UI
        /// thread. Every other property name is ignored.
        /// </summary>
        private void LocalizeDictionary_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Culture")
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // Clearing a list makes its bound combo box write -1: keep the selections, and
                    // send nothing to the device while they are put back.
                    int sideView = SideViewModeIndex, threeD = ThreeDModeIndex, threeDEffect = ThreeDEffectIndex;
                    // The previous value is saved and restored instead of being cleared, so a
                    // culture change in the middle of a load does not end that load's mute early.
                    bool wasInitializing = _isInitializing;
                    _isInitializing = true;
                    PopulateSideViewOptions();
                    PopulateThreeDOptions();
                    PopulateThreeDEffectOptions();
                    // Restores the indexes after the refill, while muted, so the selections come
                    // back and the device receives no side-view or 3D command.
                    SideViewModeIndex = sideView;
                    ThreeDModeIndex = threeD;
                    ThreeDEffectIndex = threeDEffect;
                    _isInitializing = wasInitializing;
                    // Refresh disabled tooltips for current language
                    RefreshDisabledTooltips();
                });
            }
        }

        /// <summary>
        /// Clears the list and adds one localized string per key, in key order. Callers rely on
        /// index equality with _sideViewOptionKeys.
        /// </summary>
        private void PopulateSideViewOptions()
        {
            SideViewOptions.Clear();
            foreach (var key in _sideViewOptionKeys)
            {
                SideViewOptions.Add(GetLocalizedString(key));
            }
        }

        /// <summary>
        /// Same clear-and-refill as the side-view list, in _threeDOptionKeys order.
        /// </summary>
        private void PopulateThreeDOptions()
        {
            ThreeDOptions.Clear();
            foreach (var key in _threeDOptionKeys)
            {
                ThreeDOptions.Add(GetLocalizedString(key));
            }
        }

        /// <summary>
        /// Same clear-and-refill, in _threeDEffectKeys order.
        /// </summary>
        private void PopulateThreeDEffectOptions()
        {
            ThreeDEffectOptions.Clear();
            foreach (var key in _threeDEffectKeys)
            {
                ThreeDEffectOptions.Add(GetLocalizedString(key));
            }
        }

        /// <summary>
        /// Kept separate from GetLocalizedString so tooltips go through their own name; it adds
        /// nothing of its own.
        /// </summary>
        private string GetLocalizedTooltip(string key)
        {
            return GetLocalizedString(key);
        }

        /// <summary>
        /// Looks up a key in the page's resource strings for the current LocalizeDictionary
        /// culture. A null key gives null, so cleared tooltips stay null. A missing entry or any
        /// exception gives the key itself, so the UI shows the key rather than blank text.
        /// </summary>
        private string GetLocalizedString(string key)
        {
            if (key == null) return null;
            try
            {
                return Pages.SpatialScreenSettings.Language.SpatialScreenString
                    .ResourceManager.GetString(key, LocalizeDictionary.Instance.Culture) ?? key;
            }
            catch { return key; }
        }

        /// <summary>
        /// Re-translates each stored tooltip key. Enabled controls have null keys and get null
        /// tooltips back.
        /// </summary>
        private void RefreshDisabledTooltips()
        {
            SideViewDisabledTooltip = GetLocalizedTooltip(_sideViewDisabledTooltipKey);
            IPDAdjustmentDisabledTooltip = GetLocalizedTooltip(_ipdAdjustmentDisabledTooltipKey);
            RatioDisabledTooltip = GetLocalizedTooltip(_ratioDisabledTooltipKey);
            SpatialLockDisabledTooltip = GetLocalizedTooltip(_spatialLockDisabledTooltipKey);
            IncreaseBrightnessDisabledTooltip = GetLocalizedTooltip(_increaseBrightnessDisabledTooltipKey);
            ScreenDistanceDisabledTooltip = GetLocalizedTooltip(_screenDistanceDisabledTooltipKey);
            ScreenCenterDisabledTooltip = GetLocalizedTooltip(_screenCenterDisabledTooltipKey);
            ScreenLevelingDisabledTooltip = GetLocalizedTooltip(_screenLevelingDisabledTooltipKey);
        }

        #region VCP Set value
        /// <summary>
        /// Writes 1 or 0 to one flag of ToggleSettings2 and counts ON or OFF. It has no
        /// cross-feature effects.
        /// </summary>
        private void SetOverclocking(bool enabled)
        {
            uint Cfg = 0;
            if (enabled == true) Cfg = 0x0001;
            else Cfg = 0x0000;
            AirVisionDeviceManager.Instance.SetToggleValueCMD(AirVisionVCPCode.ToggleSettings2, VCPAPI.ToggleSettings2.OLEDUniformBrightness, Cfg);

            if (enabled == true)
                AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries,
                                                    CloudEventName.CloudEventModelName, "Overclocking", "ON", "");
            else
                AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries,
                                                    CloudEventName.CloudEventModelName, "Overclocking", "OFF", "");
        }

        /// <summary>
        /// Sends the flag first, then updates dependent controls: turning it on moves the UI to
        /// 16:9 and 3D mode 0 without sending those changes.
        /// </summary>
        private void SetFrameRateBoost(bool enabled)
        {
            uint Cfg = 0;
            if (enabled == true) Cfg = 0x0001;
            else Cfg = 0x0000;
            AirVisionDeviceManager.Instance.SetToggleValueCMD(AirVisionVCPCode.ToggleSettings2, VCPAPI.ToggleSettings2.AirVisionFrameRateBoost, Cfg);

            SetControlItemInteractionBehavior(AirVisionFeature.FrameRateBoost, Cfg);

            if (enabled == true)
                AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries,
                                                    CloudEventName.CloudEventModelName, "Frame Rate Boost", "ON", "");
            else
                AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries,
                                                    CloudEventName.CloudEventModelName, "Frame Rate Boost", "OFF", "");
        }

        /// <summary>
        /// Writes one of two fixed AudioVolume words. Then, on a pool thread, it blocks for two
        /// seconds and disconnects the device manager. No count event is sent.
        /// </summary>
        private void SetAudioProtocol(bool enabled)
        {
            uint Cfg = 0;
            if (enabled == true) Cfg = 0x0100;
            else Cfg = 0x0208;
            AirVisionDeviceManager.Instance.SetValueCMD(AirVisionVCPCode.AudioVolume, Cfg);

            // The disconnect is queued and not awaited, so the setter returns immediately. Errors
            // are logged.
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
        /// Sends the flag and then applies the cross-feature rule. Turning it on clears the
        /// stabilizer in the UI and schedules the brightness re-read.
        /// </summary>
        private void SetIncreaseBrightness(bool enabled)
        {
            uint Cfg = 0;
            if (enabled == true) Cfg = 0x0001;
            else Cfg = 0x0000;
            AirVisionDeviceManager.Instance.SetToggleValueCMD(AirVisionVCPCode.ToggleSettings2, VCPAPI.ToggleSettings2.AIGameVisual, Cfg);

            SetControlItemInteractionBehavior(AirVisionFeature.IncreaseBrightness, Cfg);

            if (enabled == true)
                AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries,
                                                    CloudEventName.CloudEventModelName, "Increase Brightness", "ON", "");
            else
                AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries,
                                                    CloudEventName.CloudEventModelName, "Increase Brightness", "OFF", "");
        }

        /// <summary>
        /// The device flag is the inverse of the checkbox. Anchored (true) writes 0 and follow
        /// writes 1, while SetControlItemInteractionBehavior receives the non-inverted 1 or 0.
        /// </summary>
        private void SetSpatialLock(bool enabled)
        {
            uint CfgReverse = 0;
            uint CfgPage = 0;
            if (enabled == true)
            {
                CfgReverse = 0x0000;
                CfgPage = 0x0001;
            }
            else
            {
                CfgReverse = 0x0001;
                CfgPage = 0x0000;
            }
            // SyncToggleFeature reads the same flag back from bit 10 with the same inversion.
            AirVisionDeviceManager.Instance.SetToggleValueCMD(AirVisionVCPCode.ToggleSettings2, VCPAPI.ToggleSettings2.InnerColorTemperature, CfgReverse);

            // Anchored enables the centre and leveling controls, and follow disables them.
            SetControlItemInteractionBehavior(AirVisionFeature.SpatialLock, CfgPage);

            if (enabled == true)
                AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries,
                                                    CloudEventName.CloudEventModelName, "Spatial Lock", "Anchor", "");
            else
                AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries,
                                                    CloudEventName.CloudEventModelName, "Spatial Lock", "Follow", "");
        }

        /// <summary>
        /// Sends FactoryReset 1 and counts the event. The controls are not reloaded afterwards.
        /// </summary>
        private void SetOSDReset()
        {
            AirVisionDeviceManager.Instance.SetValueCMD(AirVisionVCPCode.FactoryReset, 0x0001);
            AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries,
                                               CloudEventName.CloudEventModelName, "OSD Reset", "", "");
        }

        /// <summary>
        /// Counts only the true case. The only caller passes true.
        /// </summary>
        private void SetScreenCenter(bool enabled)
        {
            uint Cfg = 0;
            if (enabled == true) Cfg = 0x0001;
            else Cfg = 0x0000;
            AirVisionDeviceManager.Instance.SetToggleValueCMD(AirVisionVCPCode.ToggleSettings2, VCPAPI.ToggleSettings2.OLEDDisplaySaver, Cfg);

            if (enabled == true)
                AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries,
                                                    CloudEventName.CloudEventModelName, "Screen Center", "", "");
        }

        /// <summary>
        /// Sends 1 or 0 for the flag. Called both from the checkbox and, always with true, from
        /// InstantTransparentApplyCommand.
        /// </summary>
        private void SetInstantTransparent(bool enabled)
        {
            uint Cfg = 0;
            if (enabled == true) Cfg = 0x0001;
            else Cfg = 0x0000;
            AirVisionDeviceManager.Instance.SetToggleValueCMD(AirVisionVCPCode.ToggleSettings2, VCPAPI.ToggleSettings2.OLEDPixelCleaning, Cfg);

            if (enabled == true)
                AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries,
                                                    CloudEventName.CloudEventModelName, "Instant Transparent", "ON", "");
            else
                AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries,
                                                    CloudEventName.CloudEventModelName, "Instant Transparent", "OFF", "");
        }

        /// <summary>
        /// Sends 0x0101 for up or 0x0100 for down on the AudioVolume code. The slider value is not
        /// changed here.
        /// </summary>
        private void SetVolumeIncrease(bool enabled)
        {
            uint Cfg = 0;
            if (enabled == true) Cfg = 0x0101;
            else Cfg = 0x0100;
            AirVisionDeviceManager.Instance.SetValueCMD(AirVisionVCPCode.AudioVolume, Cfg);

            if (enabled == true)
                AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries,
                                                    CloudEventName.CloudEventModelName, "Volume Increase", "ON", "");
            else
                AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries,
                                                    CloudEventName.CloudEventModelName, "Volume Increase", "OFF", "");
        }

        /// <summary>
        /// Sends the flag, then applies the stabilizer rule, which also schedules a brightness
        /// re-read.
        /// </summary>
        private void SetStabilizer(bool enabled)
        {
            uint Cfg = 0;
            if (enabled == true) Cfg = 0x0001;
            else Cfg = 0x0000;
            AirVisionDeviceManager.Instance.SetToggleValueCMD(AirVisionVCPCode.ToggleSettings2, VCPAPI.ToggleSettings2.OLEDClearPixel, Cfg);

            SetControlItemInteractionBehavior(AirVisionFeature.Stabilizer, Cfg);

            if (enabled == true)
                AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries,
                                                    CloudEventName.CloudEventModelName, "Stabilizer", "ON", "");
            else
                AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries,
                                                    CloudEventName.CloudEventModelName, "Stabilizer", "OFF", "");
        }

        /// <summary>
        /// Sends 1 or 0 and counts the event. It has no cross-feature effects.
        /// </summary>
        private void SetAutoTransparency(bool enabled)
        {
            uint Cfg = 0;
            if (enabled == true) Cfg = 0x0001;
            else Cfg = 0x0000;
            AirVisionDeviceManager.Instance.SetToggleValueCMD(AirVisionVCPCode.ToggleSettings2, VCPAPI.ToggleSettings2.OLEDAdjustLogo, Cfg);

            if (enabled == true)
                AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries,
                                                    CloudEventName.CloudEventModelName, "Auto Transparancy", "ON", "");
            else
                AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries,
                                                    CloudEventName.CloudEventModelName, "Auto Transparancy", "OFF", "");
        }

        /// <summary>
        /// Adds the volume to 0x0200 before sending, so volume 5 goes out as 0x0205, which is also
        /// the value counted. SyncAudioVolume reads that same word back as high byte 2 and low byte
        /// 5.
        /// </summary>
        private void SetAudioVolume(uint index)
        {
            uint volumeString = 0x0200 + index;
            AirVisionDeviceManager.Instance.SetValueCMD(AirVisionVCPCode.AudioVolume, volumeString);
            AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries,
                                                CloudEventName.CloudEventModelName, "Volume", $"{volumeString}", "");
        }

        /// <summary>
        /// Sends the zero-based level unchanged. The one-based label is handled by the caller.
        /// </summary>
        private void SetElectrochromicDimming(uint index)
        {
            AirVisionDeviceManager.Instance.SetValueCMD(AirVisionVCPCode.ElectrochromicDimming, index);
            AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries,
                                                CloudEventName.CloudEventModelName, "Tint Level", $"{index}", "");
        }

        /// <summary>
        /// Sends the level unchanged. Used both by the slider setter and by the mouse-up resend.
        /// </summary>
        private void SetBrightness(uint index)
        {
            AirVisionDeviceManager.Instance.SetValueCMD(AirVisionVCPCode.Brightness, index);
            AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries,
                                                CloudEventName.CloudEventModelName, "Brightness", $"{index}", "");
        }

        /// <summary>
        /// Sends the level unchanged and counts it.
        /// </summary>
        private void SetTextOptimization(uint index)
        {
            AirVisionDeviceManager.Instance.SetValueCMD(AirVisionVCPCode.TextOptimization, index);
            AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries,
                                                CloudEventName.CloudEventModelName, "Text Optimization", $"{index}", "");
        }

        // aspect Ratio：1:1, 4:3, 5:4, 16:9, 16:10, 21:9, 32:9，2:3, 3:4, 4:5, 9:16, 10:16, 9:21, 9:32, 16:18
        private void SetAspectRatio(VCPAspectRatio aspectRatio)
        {
            // Landscape ratios map to 0x01 through 0x08 and portrait ratios to 0x12 through 0x19.
            // An enum value with no case leaves inputCode at 0: nothing is sent or counted, but
            // SetControlItemInteractionBehavior still runs with 0 and takes its re-enable branch.
            uint inputCode = 0;
            switch (aspectRatio)
            {
                case VCPAspectRatio.RT_1v1:
                    {
                        inputCode = 0x0001;
                    }
                    break;
                case VCPAspectRatio.RT_3v2:
                    {
                        inputCode = 0x0002;
                    }
                    break;
                case VCPAspectRatio.RT_4v3:
                    {
                        inputCode = 0x0003;
                    }
                    break;
                case VCPAspectRatio.RT_5v4:
                    {
                        inputCode = 0x0004;
                    }
                    break;
                case VCPAspectRatio.RT_16v9:
                    {
                        inputCode = 0x0005;
                    }
                    break;
                case VCPAspectRatio.RT_16v10:
                    {
                        inputCode = 0x0006;
                    }
                    break;
                case VCPAspectRatio.RT_21v9:
                    {
                        inputCode = 0x0007;
                    }
                    break;
                case VCPAspectRatio.RT_32v9:
                    {
                        inputCode = 0x0008;
                    }
                    break;
                case VCPAspectRatio.RT_2v3:
                    {
                        inputCode = 0x0012;
                    }
                    break;
                case VCPAspectRatio.RT_3v4:
                    {
                        inputCode = 0x0013;
                    }
                    break;
                case VCPAspectRatio.RT_4v5:
                    {
                        inputCode = 0x0014;
                    }
                    break;
                case VCPAspectRatio.RT_9v16:
                    {
                        inputCode = 0x0015;
                    }
                    break;
                case VCPAspectRatio.RT_10v16:
                    {
                        inputCode = 0x0016;
                    }
                    break;
                case VCPAspectRatio.RT_9v21:
                    {
                        inputCode = 0x0017;
                    }
                    break;
                case VCPAspectRatio.RT_9v32:
                    {
                        inputCode = 0x0018;
                    }
                    break;
                case VCPAspectRatio.RT_16v18:
                    {
                        inputCode = 0x0019;
                    }
                    break;
            }

            // A zero code is never sent to the device.
            if (inputCode != 0)
            {
                AirVisionDeviceManager.Instance.SetValueCMD(AirVisionVCPCode.AspectRatio, inputCode);
            }

            // Runs after the device write, with the same code the device received. For example,
            // 4:3 passes 3 and locks side view, IPD and spatial lock.
            SetControlItemInteractionBehavior(AirVisionFeature.AspectRatio, inputCode);

            if (inputCode != 0)
            {
                AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries,
                                                CloudEventName.CloudEventModelName, "Aspect Ratio", $"{inputCode}", "");
            }
        }

        /// <summary>
        /// Sends the raw size step and counts it. The simulated-size label is refreshed separately
        /// on mouse-up.
        /// </summary>
        private void SetScreenSize(uint index)
        {
            AirVisionDeviceManager.Instance.SetValueCMD(AirVisionVCPCode.ScreenSize, index);
            AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries,
                                                CloudEventName.CloudEventModelName, "Screen Size", $"{index}", "");
        }

        /// <summary>
        /// Sends the distance in tenths and counts it.
        /// </summary>
        private void SetScreenDistance(uint index)
        {
            AirVisionDeviceManager.Instance.SetValueCMD(AirVisionVCPCode.ScreenDistance, index);
            AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries,
                                                CloudEventName.CloudEventModelName, "Screen Distance", $"{index}", "");
        }

        /// <summary>
        /// Updates the label and pre value before sending. A mouse-up resend therefore keeps the
        /// label consistent too.
        /// </summary>
        private void SetScreenLevelingX(uint index)
        {
            string screenLevelingXString = "";
            // Each step is half a degree either side of the centre value 128.
            float rollStep = 0.5f;
            SetScreenLevelingString(index, rollStep, ref screenLevelingXString);
            ScreenLevelingXString = screenLevelingXString;
            screenLevelingXPreValue = index;
            AirVisionDeviceManager.Instance.SetValueCMD(AirVisionVCPCode.ScreenLevelingRoll, index);
            AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries,
                                                CloudEventName.CloudEventModelName, "Screen Leveling Roll", $"{index}", "");
        }

        /// <summary>
        /// Same as SetScreenLevelingX, for the yaw code and the Y label.
        /// </summary>
        private void SetScreenLevelingY(uint index)
        {
            string screenLevelingYString = "";
            float yawStep = 0.5f;
            SetScreenLevelingString(index, yawStep, ref screenLevelingYString);
            ScreenLevelingYString = screenLevelingYString;
            screenLevelingYPreValue = index;
            AirVisionDeviceManager.Instance.SetValueCMD(AirVisionVCPCode.ScreenLevelingYaw, index);
            AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries,
                                                CloudEventName.CloudEventModelName, "Screen Leveling Yaw", $"{index}", "");
        }

        /// <summary>
        /// Same as SetScreenLevelingX, for the pitch code and the Z label.
        /// </summary>
        private void SetScreenLevelingZ(uint index)
        {
            string screenLevelingZString = "";
            float pitchStep = 0.5f;
            SetScreenLevelingString(index, pitchStep, ref screenLevelingZString);
            ScreenLevelingZString = screenLevelingZString;
            screenLevelingZPreValue = index;
            AirVisionDeviceManager.Instance.SetValueCMD(AirVisionVCPCode.ScreenLevelingPitch, index);
            AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries,
                                                CloudEventName.CloudEventModelName, "Screen Leveling Pitch", $"{index}", "");
        }

        /// <summary>
        /// Takes the low-byte slider value, sets the label from it, then adds 0x0100 for the
        /// device. For example, 130 shows "2" and sends 0x0182, which is also stored as
        /// ipdAdjustmentPreValue.
        /// </summary>
        private void SetIPDAdjustment(uint index)
        {
            GetIPDAdjustmentString(index);
            index = 0x0100 + index;
            ipdAdjustmentPreValue = index;
            AirVisionDeviceManager.Instance.SetValueCMD(AirVisionVCPCode.IPDAdjustment, index);
            AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries,
                                                CloudEventName.CloudEventModelName, "IPD Adjustment", $"{index}", "");
        }

        /// <summary>
        /// Sends the mode and then applies the 3D rule, so modes 1 to 3 lock the dependent controls
        /// in the UI.
        /// </summary>
        private void SetThreeDMode(uint index)
        {
            AirVisionDeviceManager.Instance.SetValueCMD(AirVisionVCPCode.ThreeDMode, index);

            SetControlItemInteractionBehavior(AirVisionFeature.ThreeDMode, index);

            AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries,
                                                CloudEventName.CloudEventModelName, "3D Mode", $"{index}", "");
        }

        /// <summary>
        /// SetControlItemInteractionBehavior has no case for ThreeDEffect, so apart from sending
        /// the value and counting it, nothing else changes.
        /// </summary>
        private void SetThreeDEffect(uint index)
        {
            AirVisionDeviceManager.Instance.SetValueCMD(AirVisionVCPCode.ThreeDEffect, index);

            SetControlItemInteractionBehavior(AirVisionFeature.ThreeDEffect, index);

            AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries,
                                                CloudEventName.CloudEventModelName, "3D Effect", $"{index}", "");
        }

        /// <summary>
        /// Sends the index and then enables or disables screen distance according to that index.
        /// </summary>
        private void SetSideViewMode(uint index)
        {
            AirVisionDeviceManager.Instance.SetValueCMD(AirVisionVCPCode.SideView, index);

            SetControlItemInteractionBehavior(AirVisionFeature.SideView, index);

            AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries,
                                                CloudEventName.CloudEventModelName, "Side View", $"{index}", "");
        }

        /// <summary>
        /// Maps slider index 0 to 9 onto the device's preset codes and labels. For example, index 2
        /// sends 14 and shows "5500K". The preset code is stored in colorTemperaturePreValue so
        /// ColorTemperature_OnMouseUp can compare codes.
        /// </summary>
        private void SetColorTemp(uint index)
        {
            switch (index)
            {
                case 0:
                    {
                        ColorTempString = "4000K";
                        colorTemperaturePreValue = 0x0003;
                        AirVisionDeviceManager.Instance.SetValueCMD(AirVisionVCPCode.ColorPreset, 3);
                    }
                    break;
                case 1:
                    {
                        ColorTempString = "5000K";
                        colorTemperaturePreValue = 0x0004;
                        AirVisionDeviceManager.Instance.SetValueCMD(AirVisionVCPCode.ColorPreset, 4);
                    }
                    break;
                case 2:
                    {
                        ColorTempString = "5500K";
                        colorTemperaturePreValue = 0x000E;
                        AirVisionDeviceManager.Instance.SetValueCMD(AirVisionVCPCode.ColorPreset, 14);
                    }
                    break;
                case 3:
                    {
                        ColorTempString = "6000K";
                        colorTemperaturePreValue = 0x000F;
                        AirVisionDeviceManager.Instance.SetValueCMD(AirVisionVCPCode.ColorPreset, 15);
                    }
                    break;
                case 4:
                    {
                        ColorTempString = "6500K";
                        colorTemperaturePreValue = 0x0005;
                        AirVisionDeviceManager.Instance.SetValueCMD(AirVisionVCPCode.ColorPreset, 5);
                    }
                    break;
                case 5:
                    {
                        ColorTempString = "7000K";
                        colorTemperaturePreValue = 0x0010;
                        AirVisionDeviceManager.Instance.SetValueCMD(AirVisionVCPCode.ColorPreset, 16);
                    }
                    break;
                case 6:
                    {
                        ColorTempString = "7500K";
                        colorTemperaturePreValue = 0x0006;
                        AirVisionDeviceManager.Instance.SetValueCMD(AirVisionVCPCode.ColorPreset, 6);
                    }
                    break;
                case 7:
                    {
                        ColorTempString = "8000K";
                        colorTemperaturePreValue = 0x0011;
                        AirVisionDeviceManager.Instance.SetValueCMD(AirVisionVCPCode.ColorPreset, 17);
                    }
                    break;
                case 8:
                    {
                        ColorTempString = "10000K";
                        colorTemperaturePreValue = 0x0009;
                        AirVisionDeviceManager.Instance.SetValueCMD(AirVisionVCPCode.ColorPreset, 9);
                    }
                    break;
                case 9:
                    {
                        ColorTempString = "User";
                        colorTemperaturePreValue = 0x000B;
                        AirVisionDeviceManager.Instance.SetValueCMD(AirVisionVCPCode.ColorPreset, 11);
                    }
                    break;
            }
            // An index outside 0 to 9 sends no preset and counts the previously stored code.
            AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries,
                                               CloudEventName.CloudEventModelName, "ColorTemp", $"{colorTemperaturePreValue}", "");
        }
        #endregion

        #region vcp update to bind value
        /// <summary>
        /// Reads the level, its maximum (3 if none) and the one-based label. A missing code leaves
        /// all of them unchanged. Runs muted, so the setter does not send anything back.
        /// </summary>
        private void SyncElectrochromicDimming(Dictionary<AirVisionVCPCode, DeviceValueInfo> allValues)
        {
            if (allValues.TryGetValue(AirVisionVCPCode.ElectrochromicDimming, out var info))
            {
                ElectrochromicDimmingMaxValue = info.MaxValue != null ? Convert.ToDouble(info.MaxValue) : 3;
                ElectrochromicDimmingValue = Convert.ToDouble(info.CurrentValue);
                electrochromicDimmingPreValue = (uint)ElectrochromicDimmingValue;
                ElectrochromicDimmingString = Convert.ToString(ElectrochromicDimmingValue + 1);
            }
        }

        /// <summary>
        /// Same load pattern, with 10 as the fallback maximum.
        /// </summary>
        private void SyncBrightness(Dictionary<AirVisionVCPCode, DeviceValueInfo> allValues)
        {
            if (allValues.TryGetValue(AirVisionVCPCode.Brightness, out var info))
            {
                BrightnessMaxValue = info.MaxValue != null ? Convert.ToDouble(info.MaxValue) : 10;
                BrightnessValue = Convert.ToDouble(info.CurrentValue);
                brightnessPreValue = (uint)BrightnessValue;
                BrightnessString = Convert.ToString(BrightnessValue + 1);
            }
        }

        /// <summary>
        /// Re-reads brightness after a stabilizer, increase-brightness or spatial-lock change. It
        /// does nothing when the SDK or VCP route is unavailable. It runs on a pool thread after
        /// the mute flag is cleared.
        /// </summary>
        private async Task ReSyncBrightness()
        {
            if (IsSdkFunctionAvailable == false)
                return;

            var info = await AirVisionDeviceManager.Instance.GetValueCMD(AirVisionVCPCode.Brightness);
            BrightnessMaxValue = info.MaxValue != null ? Convert.ToDouble(info.MaxValue) : 10;
            // Writes the backing field through SetProperty instead of the property. The
            // BrightnessValue setter would otherwise send the value straight back to the device.
            SetProperty(ref _brightnessValue, Convert.ToDouble(info.CurrentValue));
            brightnessPreValue = (uint)BrightnessValue;
            BrightnessString = Convert.ToString(BrightnessValue + 1);
        }

        /// <summary>
        /// Same load pattern, with 4 as the fallback maximum. There is no label to update.
        /// </summary>
        private void SyncTextOptimization(Dictionary<AirVisionVCPCode, DeviceValueInfo> allValues)
        {
            if (allValues.TryGetValue(AirVisionVCPCode.TextOptimization, out var info))
            {
                TextOptimizationMaxValue = info.MaxValue != null ? Convert.ToDouble(info.MaxValue) : 4;
                TextOptimizationValue = Convert.ToDouble(info.CurrentValue);
                textOptimizationPreValue = (uint)TextOptimizationValue;
            }
        }

        /// <summary>
        /// Loads the preset code and converts it to a slider index. The device maximum is used
        /// first and is then overridden by device type: 9 for the dock with R1 and 8 for R1.
        /// </summary>
        private void SyncColorPreset(Dictionary<AirVisionVCPCode, DeviceValueInfo> allValues)
        {
            if (allValues.TryGetValue(AirVisionVCPCode.ColorPreset, out var info))
            {
                ColorTemperatureMaxValue = info.MaxValue != null ? Convert.ToDouble(info.MaxValue) : 10;
                // Briefly holds the raw preset code. GetColorTempString replaces it with the index
                // for known codes.
                ColorTemperatureValue = Convert.ToDouble(info.CurrentValue);

                if(_currentDeterminedConfigType == AirVisionDeviceType.AirVision_DockWithR1)
                {
                    ColorTemperatureMaxValue = 9;
                }
                else if(_currentDeterminedConfigType == AirVisionDeviceType.AirVision_R1)
                {
                    ColorTemperatureMaxValue = 8;
                }

                uint index = Convert.ToUInt32(info.CurrentValue);
                // An unknown code matches no case, so the slider keeps the raw code and the label
                // keeps its previous text.
                GetColorTempString(index);
            }
        }

        /// <summary>
        /// Loads the size step and range, then the simulated size. Each part is skipped when its
        /// code is missing.
        /// </summary>
        private void SyncScreenSize(Dictionary<AirVisionVCPCode, DeviceValueInfo> allValues)
        {
            if (allValues.TryGetValue(AirVisionVCPCode.ScreenSize, out var info))
            {
                ScreenSizeMaxValue = info.MaxValue != null ? Convert.ToDouble(info.MaxValue) : 100;
                ScreenSizeValue = Convert.ToDouble(info.CurrentValue);
                screenSizePreValue = (uint)ScreenSizeValue;
                // The device maximum packs both bounds. 0x8C32, for example, gives a minimum of
                // 0x32 (50) and a maximum of 0x8C (140).
                UpdateScreenSizeRange((uint)ScreenSizeMaxValue);
            }
            if (allValues.TryGetValue(AirVisionVCPCode.SimulatedScreenSize, out var infoSimulate))
            {
                if (infoSimulate.MaxValue != null)
                {
                    double simulateMax = Convert.ToDouble(infoSimulate.MaxValue);
                }
                double simulateValue = Convert.ToDouble(infoSimulate.CurrentValue);
                // A report of 24.5 becomes "24.5 inch", and the label is shown.
                ScreenSimSizeValue = simulateValue.ToString() + " inch";
                IsScreenSimSizeVisible = true;
            }
        }

        /// <summary>
        /// Loads the distance, then forces the 10 to 100 range over whatever maximum the device
        /// reported. Tenths are shown in the label, so 50 shows "5".
        /// </summary>
        private void SyncScreenDistance(Dictionary<AirVisionVCPCode, DeviceValueInfo> allValues)
        {
            if (allValues.TryGetValue(AirVisionVCPCode.ScreenDistance, out var info))
            {
                ScreenDistanceMaxValue = info.MaxValue != null ? Convert.ToDouble(info.MaxValue) : 100;
                ScreenDistanceValue = Convert.ToDouble(info.CurrentValue);
                screenDistancePreValue = (uint)ScreenDistanceValue;
                UpdateScreenDistanceRange();
                ScreenDistanceString = Convert.ToString(ScreenDistanceValue / 10.0);
            }
        }

        /// <summary>
        /// Loads the roll step, then derives the mirrored range and the degree label from the value
        /// and the maximum.
        /// </summary>
        private void SyncScreenLevelingRoll(Dictionary<AirVisionVCPCode, DeviceValueInfo> allValues)
        {
            if (allValues.TryGetValue(AirVisionVCPCode.ScreenLevelingRoll, out var info))
            {
                ScreenLevelingXMaxValue = info.MaxValue != null ? Convert.ToDouble(info.MaxValue) : 100;
                ScreenLevelingXValue = Convert.ToDouble(info.CurrentValue);
                screenLevelingXPreValue = (uint)ScreenLevelingXValue;
                UpdateScreenLevelingRollRange((uint)ScreenLevelingXValue, (uint)ScreenLevelingXMaxValue);
            }
        }

        /// <summary>
        /// Same as the roll load, for the yaw code and the Y slider.
        /// </summary>
        private void SyncScreenLevelingYaw(Dictionary<AirVisionVCPCode, DeviceValueInfo> allValues)
        {
            if (allValues.TryGetValue(AirVisionVCPCode.ScreenLevelingYaw, out var info))
            {
                ScreenLevelingYMaxValue = info.MaxValue != null ? Convert.ToDouble(info.MaxValue) : 100;
                ScreenLevelingYValue = Convert.ToDouble(info.CurrentValue);
                screenLevelingYPreValue = (uint)ScreenLevelingYValue;
                UpdateScreenLevelingYawRange((uint)ScreenLevelingYValue, (uint)ScreenLevelingYMaxValue);
            }
        }

        /// <summary>
        /// Same as the roll load, for the pitch code and the Z slider.
        /// </summary>
        private void SyncScreenLevelingPitch(Dictionary<AirVisionVCPCode, DeviceValueInfo> allValues)
        {
            if (allValues.TryGetValue(AirVisionVCPCode.ScreenLevelingPitch, out var info))
            {
                ScreenLevelingZMaxValue = info.MaxValue != null ? Convert.ToDouble(info.MaxValue) : 100;
                ScreenLevelingZValue = Convert.ToDouble(info.CurrentValue);
                screenLevelingZPreValue = (uint)ScreenLevelingZValue;
                UpdateScreenLevelingPitchRange((uint)ScreenLevelingZValue, (uint)ScreenLevelingZMaxValue);
            }
        }

        /// <summary>
        /// Keeps only the low byte of the value and of the maximum, fixes the minimum at 122, and
        /// rebuilds the full word as the pre value.
        /// </summary>
        private void SyncIPDAdjustment(Dictionary<AirVisionVCPCode, DeviceValueInfo> allValues)
        {
            if (allValues.TryGetValue(AirVisionVCPCode.IPDAdjustment, out var info))
            {
                IPDAdjustmentMaxValue = info.MaxValue != null ? Convert.ToDouble(info.MaxValue) : 10;
                IPDAdjustmentValue = Convert.ToDouble(info.CurrentValue);
                IPDAdjustmentMinValue = 122;
                // A reported maximum of 0x0186 (390) becomes 0x86, which is 134 and shows "6" on
                // the label.
                IPDAdjustmentMaxValue = ExtractLowByteFromDouble(IPDAdjustmentMaxValue);
                IPDAdjustmentValue = ExtractLowByteFromDouble(IPDAdjustmentValue);
                // 0x0100 is added back so the pre value has the same form that SetIPDAdjustment
                // sends.
                ipdAdjustmentPreValue = 0x0100 + (uint)IPDAdjustmentValue;
                GetIPDAdjustmentString((uint)IPDAdjustmentValue);
            }
        }

        /// <summary>
        /// Selects the side-view index and applies its screen-distance rule. Both happen while
        /// muted, so nothing is sent.
        /// </summary>
        private void SyncSideView(Dictionary<AirVisionVCPCode, DeviceValueInfo> allValues)
        {
            if (allValues.TryGetValue(AirVisionVCPCode.SideView, out var info))
            {
                SideViewModeIndex = Convert.ToInt32(info.CurrentValue);

                SetControlItemInteractionBehavior(AirVisionFeature.SideView, Convert.ToUInt32(info.CurrentValue));
            }
        }

        /// <summary>
        /// Selects the 3D index and applies its locks to side view, IPD and the ratio group.
        /// </summary>
        private void SyncThreeDMode(Dictionary<AirVisionVCPCode, DeviceValueInfo> allValues)
        {
            if (allValues.TryGetValue(AirVisionVCPCode.ThreeDMode, out var info))
            {
                ThreeDModeIndex = Convert.ToInt32(info.CurrentValue);

                SetControlItemInteractionBehavior(AirVisionFeature.ThreeDMode, Convert.ToUInt32(info.CurrentValue));
            }
        }

        /// <summary>
        /// Selects the effect index. The interaction call has no case for this feature.
        /// </summary>
        private void SyncThreeDEffect(Dictionary<AirVisionVCPCode, DeviceValueInfo> allValues)
        {
            if (allValues.TryGetValue(AirVisionVCPCode.ThreeDEffect, out var info))
            {
                ThreeDEffectIndex = Convert.ToInt32(info.CurrentValue);

                SetControlItemInteractionBehavior(AirVisionFeature.ThreeDEffect, Convert.ToUInt32(info.CurrentValue));
            }
        }

        /// <summary>
        /// Unpacks ToggleSettings2 bits into checkboxes: bit 4 instant transparent, 5 auto
        /// transparency, 6 overclocking, 7 stabilizer, 9 increase brightness, 10 spatial lock
        /// (inverted) and 11 frame rate boost. For example, 0x0890 checks instant transparent,
        /// stabilizer and frame rate boost and leaves spatial lock anchored.
        /// </summary>
        private void SyncToggleFeature(Dictionary<AirVisionVCPCode, DeviceValueInfo> allValues)
        {
            if (allValues.TryGetValue(AirVisionVCPCode.ToggleSettings2, out var info))
            {
                uint toggleValue;
                try
                {
                    toggleValue = Convert.ToUInt32(info.CurrentValue);
                }
                catch (Exception ex)
                {
                    Log.Error($"[DisplayWidgetCenter::LoadDeviceValuesAsync] Error: {ex.ToString()}");
                    // On a conversion failure every checkbox ends up unchecked except spatial
                    // lock, because a zero bit 10 reads as anchored.
                    toggleValue = 0;
                }

                InstantTransparentChecked = (((toggleValue >> 4) & 0x0001) == 0x0001);
                AutoTransparencyChecked = (((toggleValue >> 5) & 0x0001) == 0x0001);
                OverclockingChecked = (((toggleValue >> 6) & 0x0001) == 0x0001);

                StabilizerChecked = (((toggleValue >> 7) & 0x0001) == 0x0001);

                // Each loaded flag runs its cross-feature rule in both states. This is how enabled
                // states and tooltips are restored after a reload.
                if (StabilizerChecked == true) SetControlItemInteractionBehavior(AirVisionFeature.Stabilizer, 0x0001);
                else SetControlItemInteractionBehavior(AirVisionFeature.Stabilizer, 0x0000);

                IncreaseBrightnessChecked = (((toggleValue >> 9) & 0x0001) == 0x0001);

                if (IncreaseBrightnessChecked == true) SetControlItemInteractionBehavior(AirVisionFeature.IncreaseBrightness, 0x0001);
                else SetControlItemInteractionBehavior(AirVisionFeature.IncreaseBrightness, 0x0000);

                // A clear bit means anchored (checked). This is the same inversion SetSpatialLock
                // applies when sending.
                SpatialLockChecked = (((toggleValue >> 10) & 0x0001) == 0x0000);

                if (SpatialLockChecked == true) SetControlItemInteractionBehavior(AirVisionFeature.SpatialLock, 0x0001);
                else SetControlItemInteractionBehavior(AirVisionFeature.SpatialLock, 0x0000);

                // Set last and without a rule call. Frame rate boost has no disable state of its
                // own to restore.
                FrameRateBoostChecked = (((toggleValue >> 11) & 0x0001) == 0x0001);
            }
        }

        /// <summary>
        /// Splits the volume word: the high byte is the protocol status and the low byte is the
        /// volume, and the maximum word's low byte is the slider maximum. For example, 0x0205 gives
        /// status 2 and volume 5.
        /// </summary>
        private void SyncAudioVolume(Dictionary<AirVisionVCPCode, DeviceValueInfo> allValues)
        {
            if (allValues.TryGetValue(AirVisionVCPCode.AudioVolume, out var info))
            {
                uint audioVolumeMax;
                uint audioProtocolStatus = 0;
                uint audioVolumeCurrent = 0;
                uint audioVolumeMaxValue = 0;

                try
                {
                    uint audioVolumeValue = Convert.ToUInt32(info.CurrentValue);
                    audioVolumeMax = Convert.ToUInt32(info.MaxValue);
                    audioProtocolStatus = GetHighByte(audioVolumeValue);
                    audioVolumeCurrent = GetLowByte(audioVolumeValue);
                    GetHighByte(audioVolumeMax);
                    audioVolumeMaxValue = GetLowByte(audioVolumeMax);
                }
                catch (Exception ex)
                {
                    // If the conversion fails, the status and volume stay 0. The status 0 branch
                    // below then sets volume and maximum to 0.
                    audioVolumeMax = 0;
                    Log.Error($"[DisplayWidgetCenter::SyncAudioVolume] Error: {ex.ToString()}");
                }

                // Status 1 only checks the protocol box. The volume slider and its label keep
                // their previous values.
                if (audioProtocolStatus == 0x0001)
                {
                    AudioProtocolChecked = true;
                }
                else if ((audioProtocolStatus == 0x0002) || (audioProtocolStatus == 0x0000))
                {
                    // Statuses 2 and 0 uncheck the protocol box and load the volume. Any other
                    // status changes nothing.
                    AudioProtocolChecked = false;
                    AudioVolumeValue = audioVolumeCurrent;
                    AudioVolumeMaxValue = audioVolumeMaxValue;
                    AudioVolumeString = Convert.ToString(AudioVolumeValue);
                }
            }
        }

        /// <summary>
        /// Checks the radio button for a known device code. Any other code, such as 0x02, falls
        /// back to 16:9 in the UI. All of this runs muted, so no ratio is sent back.
        /// </summary>
        private void SyncAspectRatio(Dictionary<AirVisionVCPCode, DeviceValueInfo> allValues)
        {
            if (allValues.TryGetValue(AirVisionVCPCode.AspectRatio, out var info))
            {
                uint index = Convert.ToUInt32(info.CurrentValue);
                switch (index)
                {
                    // 4:3
                    case 0x03: Ratio4v3Checked = true; break;
                    // 5:4
                    case 0x04: Ratio5v4Checked = true; break;
                    // 16:9
                    case 0x05: Ratio16v9Checked = true; break;
                    // 21:9
                    case 0x07: Ratio21v9Checked = true; break;
                    // 32:9
                    case 0x08: Ratio32v9Checked = true; break;
                    // 16:18
                    case 0x19: Ratio16v18Checked = true; break;
                    // 9:16
                    case 0x15: Ratio9v16Checked = true; break;
                    // 16:9
                    default: Ratio16v9Checked = true; break;
                }

                // Receives the raw device code, not the 16:9 fallback, so the lock rule follows
                // the device's actual code.
                SetControlItemInteractionBehavior(AirVisionFeature.AspectRatio, index);
            }
        }

        #endregion

        #region Screen Leveling String
        /// <summary>
        /// Converts a leveling step to degrees around the centre value 128, step size times offset.
        /// With a step of 0.5, 132 gives "2°", 120 gives "-4°" and 128 gives "0°".
        /// </summary>
        private void SetScreenLevelingString(uint value, float step, ref string screenLevelString)
        {
            if (value > 128)
            {
                // Positive step.
                screenLevelString = ((float)(step * (value - 128)) + "°");
            }
            else if (value < 128)
            {
                // Negative step.
                screenLevelString = (((float)((-1) * step * (128 - value))) + "°");
            }
            else if (value == 128)
            {
                // 預設值。
                screenLevelString = "0°";
            }
        }

        /// <summary>
        /// Truncates to int and keeps the low 8 bits. 390.0 (0x0186) becomes 134 (0x86).
        /// </summary>
        private double ExtractLowByteFromDouble(double inputDouble)
        {
            // 将double转换为整数
            int intValue = (int)inputDouble;

            // 提取低位字节（保留低 8 位）
            double lowByte = intValue & 0xFF;

            return lowByte;
        }

        #endregion

        #region screen size / distance / screenleveling update to UI text and max - min update.
        /// <summary>
        /// The low byte of the packed maximum is the slider minimum and the high byte is its
        /// maximum.
        /// </summary>
        private void UpdateScreenSizeRange(uint maxValue)
        {
            ScreenSizeMinValue = maxValue & 0x00FF;
            ScreenSizeMaxValue = maxValue >> 8;
        }

        /// <summary>
        /// Fixed range that overrides the device maximum read just before it.
        /// </summary>
        private void UpdateScreenDistanceRange()
        {
            ScreenDistanceMinValue = 10;
            ScreenDistanceMaxValue = 100;
        }

        /// <summary>
        /// Sets the roll bounds from the device maximum and rebuilds the label with the same
        /// half-degree rule as SetScreenLevelingString.
        /// </summary>
        private void UpdateScreenLevelingRollRange(uint value, uint maxValue)
        {
            ScreenLevelingXMaxValue = maxValue;

            // Mirrors the maximum around 128, so the minimum is 256 minus the maximum. A maximum
            // of 148 gives a minimum of 108, a range of plus or minus 10°.
            ScreenLevelingXMinValue = 128 - (maxValue - 128);

            if (value > 128)
            {
                // Positive step.
                ScreenLevelingXString = ((float)(0.5 * (value - 128)) + "°");
            }
            else if (value < 128)
            {
                // Negative step.
                ScreenLevelingXString = (((float)(-0.5 * (128 - value))) + "°");
            }
            else if (value == 128)
            {
                // 預設值。
                ScreenLevelingXString = "0°";
            }
        }

        /// <summary>
        /// Same range and label rule as the roll, for the Y slider.
        /// </summary>
        private void UpdateScreenLevelingYawRange(uint value, uint maxValue)
        {
            ScreenLevelingYMaxValue = maxValue;

            ScreenLevelingYMinValue = 128 - (maxValue - 128);

            if (value > 128)
            {
                // Positive step.
                ScreenLevelingYString = ((float)(0.5 * (value - 128)) + "°");
            }
            else if (value < 128)
            {
                // Negative step.
                ScreenLevelingYString = (((float)(-0.5 * (128 - value))) + "°");
            }
            else if (value == 128)
            {
                // 預設值。
                ScreenLevelingYString = "0°";
            }
        }

        /// <summary>
        /// Same range and label rule as the roll, for the Z slider.
        /// </summary>
        private void UpdateScreenLevelingPitchRange(uint value, uint maxValue)
        {
            ScreenLevelingZMaxValue = maxValue;

            ScreenLevelingZMinValue = 128 - (maxValue - 128);

            if (value > 128)
            {
                // Positive step.
                ScreenLevelingZString = ((float)(0.5 * (value - 128)) + "°");
            }
            else if (value < 128)
            {
                // Negative step.
                ScreenLevelingZString = (((float)(-0.5 * (128 - value))) + "°");
            }
            else if (value == 128)
            {
                // 預設值。
                ScreenLevelingZString = "0°";
            }
        }

        /// <summary>
        /// Inverse of SetColorTemp: maps a device preset code to its slider index and label. It
        /// runs during loading while muted and does not update colorTemperaturePreValue, which only
        /// SetColorTemp writes.
        /// </summary>
        private void GetColorTempString(uint index)
        {
            switch (index)
            {
                case 0x0003:
                    {
                        ColorTempString = "4000K";
                        ColorTemperatureValue = 0;
                    }
                    break;
                case 0x0004:
                    {
                        ColorTempString = "5000K";
                        ColorTemperatureValue = 1;
                    }
                    break;
                case 0x000E:
                    {
                        ColorTempString = "5500K";
                        ColorTemperatureValue = 2;
                    }
                    break;
                case 0x000F:
                    {
                        ColorTempString = "6000K";
                        ColorTemperatureValue = 3;
                    }
                    break;
                case 0x0005:
                    {
                        ColorTempString = "6500K";
                        ColorTemperatureValue = 4;
                    }
                    break;
                case 0x0010:
                    {
                        ColorTempString = "7000K";
                        ColorTemperatureValue = 5;
                    }
                    break;
                case 0x0006:
                    {
                        ColorTempString = "7500K";
                        ColorTemperatureValue = 6;
                    }
                    break;
                case 0x0011:
                    {
                        ColorTempString = "8000K";
                        ColorTemperatureValue = 7;
                    }
                    break;
                case 0x0009:
                    {
                        ColorTempString = "10000K";
                        ColorTemperatureValue = 8;
                    }
                    break;
                case 0x000B:
                    {
                        ColorTempString = "User";
                        ColorTemperatureValue = 9;
                    }
                    break;
            }
        }

        /// <summary>
        /// Shows the IPD offset from 128 as a whole number without a unit. 125 gives "-3" and 128
        /// gives "0".
        /// </summary>
        private void GetIPDAdjustmentString(uint value)
        {
            if (value > 128)
            {
                // Positive step.
                IPDAdjustmentString = ((float)(value - 128)).ToString();
            }
            else if (value < 128)
            {
                // Negative step.
                IPDAdjustmentString = ((float)(-1 * (128 - value))).ToString();
            }
            else if (value == 128)
            {
                // 預設值。
                IPDAdjustmentString = "0";
            }
        }


        #endregion

        /// <summary>
        /// Lowest 8 bits, so 0x0205 gives 5.
        /// </summary>
        public static byte GetLowByte(uint value)
        {
            return (byte)(value & 0xFF);
        }

        /// <summary>
        /// Bits 8 to 15, so 0x0205 gives 2. Higher bits are dropped.
        /// </summary>
        public static byte GetHighByte(uint value)
        {
            return (byte)((value >> 8) & 0xFF);
        }

        private double _progressPercentage;
        /// <summary>
        /// Download or install progress from UpdateXrealSDKAsync, written through its Progress
        /// callback.
        /// </summary>
        public double ProgressPercentage
        {
            get { return _progressPercentage; }
            set
            {
                SetProperty(ref _progressPercentage, value);
            }
        }

        private void ExampleForGenericFileUpdater()
        {
            var updater1 = new GenericFileUpdater(
                "DisplayWidgetCenterSetup.exe",
                "DisplayWidgetCenter",
                "DisplayWidgetCenter.zip",
                "https://example.com/version.xml",
                "https://example.com/DisplayWidgetCenter.zip",
                GenericFileUpdater.InstallationMode.EmbeddedInstaller,
                null);

            var localAppDataPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "BRIVERIA",
                "DisplayWidgetCenter");

            var updater2 = new GenericFileUpdater(
                "DisplayWidgetCenter.exe",
                "DisplayWidgetCenter",
                "DisplayWidgetCenter.zip",
                "https://example.com/version.xml",
                "https://example.com/DisplayWidgetCenter.zip",
                GenericFileUpdater.InstallationMode.DirectExtract,
                localAppDataPath);
        }

        /// <summary>
        /// Builds the two updaters for the SDK and VirtualScreen packages. Both use the same
        /// version file and archive. The VirtualScreen updater reads its version from a separate
        /// element and keeps its own install and legacy folders, and both use the dual-stack
        /// fallback setting.
        /// </summary>
        private void InitialXrealSDKUpdater()
        {
            // Both updaters install under this folder within CommonPathProvider's program-files
            // location.
            var localAppDataPath = Path.Combine(
                CommonPathProvider.BRIVERIAInProgramFilesFolderPath,
                "VirtualScreenWithXRealSDK");

            // The SDK updater installs through an embedded MSI into the target directory. Its
            // legacy folder sits under the program-data path.
            _updater = new GenericFileUpdater(
                "AirVisionService.exe",
                "AirVisionXrealSDK",
                "VirtualScreenWithXRealSDK.zip",
                "https://downloads.vendor.example/pub/LCD%20Monitors/App/DisplayWidgetCenter/AirVisionXrealSDK/XrealSDKWithUnity_version_v2.xml",
                "https://downloads.vendor.example/pub/LCD%20Monitors/App/DisplayWidgetCenter/AirVisionXrealSDK/VirtualScreenWithXRealSDK.zip",
                GenericFileUpdater.InstallationMode.EmbeddedInstaller,
                null)
            {
                InstallerFileName = "VirtualScreenWithXRealSDKInstaller.msi",
                InstallTargetDirectory = localAppDataPath,
                LocalInstallFolder = Path.Combine(localAppDataPath, "AirVisionXrealSDK"),
                LegacyInstallFolder = Path.Combine(CommonPathProvider.DWCInProgramDataFolderPath, "AirVisionXrealSDK"),
                UseFastDualStackFallback = true
            };

            // Only its version check, existence check and legacy folder are used. Installing goes
            // through _updater, since both share the same archive.
            _virtualScreenUpdater = new GenericFileUpdater(
                "VirtualScreen.exe",
                "VirtualScreen",
                "VirtualScreenWithXRealSDK.zip",
                "https://downloads.vendor.example/pub/LCD%20Monitors/App/DisplayWidgetCenter/AirVisionXrealSDK/XrealSDKWithUnity_version_v2.xml",
                "https://downloads.vendor.example/pub/LCD%20Monitors/App/DisplayWidgetCenter/AirVisionXrealSDK/VirtualScreenWithXRealSDK.zip",
                GenericFileUpdater.InstallationMode.EmbeddedInstaller,
                null)
            {
                RemoteVersionElementName = "virtualScreenVersionName",
                LocalInstallFolder = Path.Combine(localAppDataPath, "VirtualScreen"),
                LegacyInstallFolder = Path.Combine(CommonPathProvider.DWCInProgramDataFolderPath, "VirtualScreen"),
                UseFastDualStackFallback = true
            };
        }

        #region Xreal SDK Update

        /// <summary>
        /// True when the SDK updater finds its executable in the local install folder.
        /// </summary>
        public bool IsXrealSDKExist()
        {
            return _updater.IsLocalExecutableExist();
        }

        /// <summary>
        /// Passes through the SDK updater's remote version check, including its success flag.
        /// </summary>
        public async Task<(bool NeedUpdate, string CDNVersion, bool Success)> IsXrealSDKNeedUpdateAndCDNVersion()
        {
            return await _updater.CheckRemoteVersionAsync();
        }

        /// <summary>
        /// True when VirtualScreen's executable is present locally.
        /// </summary>
        public bool IsVirtualScreenExist()
        {
            return _virtualScreenUpdater.IsLocalExecutableExist();
        }

        /// <summary>
        /// Passes through the VirtualScreen updater's remote version check.
        /// </summary>
        public async Task<(bool NeedUpdate, string CDNVersion, bool Success)> IsVirtualScreenNeedUpdateAndCDNVersion()
        {
            return await _virtualScreenUpdater.CheckRemoteVersionAsync();
        }

        /// <summary>
        /// Installs the shared SDK and VirtualScreen package while R1DeviceManager is suspended.
        /// Progress goes to ProgressPercentage. On success the legacy folders of both updaters are
        /// removed. The R1 manager is resumed even if the install throws, and the exception still
        /// reaches the caller.
        /// </summary>
        public async Task<bool> UpdateXrealSDKAsync()
        {
            // Progress<T> captures the SynchronizationContext current at construction, so when
            // this runs on the UI thread the callbacks update ProgressPercentage there.
            IProgress<double> progress = new Progress<double>(p =>
            {
                ProgressPercentage = p;
            });

            // Claim exclusive SDK ownership for the entire SDK/VirtualScreen update.
            await R1DeviceManager.Instance.SuspendForUpdateAsync("SDK/VirtualScreen update in progress");
            // The suspend happens before try, so if it throws, resume is not called and nothing is
            // installed.
            try
            {
                var isSuccess = await _updater.InitializeAsync(progress);

                // One install covers both programs, so both legacy folders are removed only after
                // it reports success.
                if (isSuccess)
                {
                    _updater.DeleteLegacyInstallFolderIfExists();
                    _virtualScreenUpdater.DeleteLegacyInstallFolderIfExists();
                }

                return isSuccess;
            }
            finally
            {
                // Release ownership once the update has finished.
                await R1DeviceManager.Instance.ResumeAfterUpdateAsync("SDK/VirtualScreen update finished");
            }
        }

        /// <summary>
        /// The lock guards lazy creation only. A separate semaphore serializes updates, because a
        /// lock cannot be held across an await.
        /// </summary>
        private static readonly object _presetWallpaperUpdaterLock = new object();
        private static readonly SemaphoreSlim _presetWallpaperUpdateGate = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Creates the shared preset-wallpaper updater on first use and returns the same instance
        /// afterwards, under the lock so two threads cannot build two.
        /// </summary>
        private static GenericFileUpdater GetPresetWallpaperUpdater()
        {
            lock (_presetWallpaperUpdaterLock)
            {
                if (_presetWallpaperUpdater != null)
                    return _presetWallpaperUpdater;

                // Extracts directly into PresetWallpaperPackage's root folder and reads the local
                // version through PresetWallpaperPackage.ReadLocalVersion.
                _presetWallpaperUpdater = new GenericFileUpdater(
                    "version.txt",
                    Path.Combine("VirtualScreenSettings", "PresetWallpaper"),
                    "PresetWallpaper.zip",
                    "https://downloads.vendor.example/pub/LCD%20Monitors/App/DisplayWidgetCenter/VirtualScreen/PresetWallpapers/PresetWallpaper_version.xml",
                    "https://downloads.vendor.example/pub/LCD%20Monitors/App/DisplayWidgetCenter/VirtualScreen/PresetWallpapers/PresetWallpaper.zip",
                    GenericFileUpdater.InstallationMode.DirectExtract,
                    PresetWallpaperPackage.GetExtractRootFolderPath())
                {
                    UseFastDualStackFallback = true,
                    LocalVersionResolver = PresetWallpaperPackage.ReadLocalVersion
                };

                return _presetWallpaperUpdater;
            }
        }

        /// <summary>
        /// Static, so callers can check the package without a view-model instance. This may create
        /// the shared updater.
        /// </summary>
        public static bool IsPresetWallpaperPackageExist()
        {
            return GetPresetWallpaperUpdater().IsLocalExecutableExist();
        }

        /// <summary>
        /// Static pass-through to the shared updater's remote version check.
        /// </summary>
        public static async Task<(bool NeedUpdate, string CDNVersion, bool Success)> IsPresetWallpaperNeedUpdateAndCDNVersion()
        {
            return await GetPresetWallpaperUpdater().CheckRemoteVersionAsync();
        }

        /// <summary>
        /// Serializes updates across all callers. It gives up (returns false) while an installed
        /// package may be in use by a running VirtualScreen, or when the payload folder cannot be
        /// cleared, and otherwise downloads and extracts with progress. Exceptions are logged and
        /// turned into false.
        /// </summary>
        public static async Task<bool> UpdatePresetWallpaperAsync(IProgress<double> progress)
        {
            await _presetWallpaperUpdateGate.WaitAsync();
            try
            {
                var updater = GetPresetWallpaperUpdater();
                // Postpones only when a local package already exists. Without one, there are no
                // files for VirtualScreen to hold.
                if (updater.IsLocalExecutableExist() && VirtualScreenIpcService.Instance.IsVirtualScreenRunning())
                {
                    Log.Information("[DisplayWidgetCenter::UpdatePresetWallpaperAsync] VirtualScreen.exe is running and may hold preset wallpaper files. Postponing the preset wallpaper update.");
                    return false;
                }

                // The old payload is cleared before downloading. If clearing fails, the download
                // is skipped and the existing files are left as they are.
                if (!PresetWallpaperPackage.TryDeletePayloadFolder())
                {
                    Log.Warning("[DisplayWidgetCenter::UpdatePresetWallpaperAsync] Could not clear the preset wallpaper payload folder. Skipping the download.");
                    return false;
                }

                // Returns the updater's own success flag, the only path here that can return true.
                return await updater.InitializeAsync(progress);
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::UpdatePresetWallpaperAsync] Failed to install the preset wallpaper package. Error: {ex}");
                return false;
            }
            finally
            {
                // Released on every path, including the early false returns, so the next update
                // can proceed.
                _presetWallpaperUpdateGate.Release();
            }
        }
        #endregion
    }
}
