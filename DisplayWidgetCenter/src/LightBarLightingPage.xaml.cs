/*
 * Drives USB screen light bars from a WPF page: it lists the HID light-bar devices, loads one JSON
 * settings file per serial number, shows the chosen preset mode's light and effect values in the
 * controls, and sends them to the hardware through ScreenLightBarHid. SetPresentDevice must run
 * first. It loads deviceList through PresetMode.LoadPresetModes, checks a mode radio and calls
 * ApplyPresetMode, which fills the controls with their event handlers detached and then pushes the
 * result to the device. After that, ValueChanged and Checked handlers send each change to the
 * device and set isSettingsChanged. The mouse-up handlers and the Save and Reset buttons write the
 * edited entries of deviceList back to modes.json. Most handlers do nothing until the static
 * isInitialized flag is set.
 */
using CommunityToolkit.Mvvm.Messaging;
using DisplayIpc;
using H.Pipes;
using ScreenLightBar;
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// LightBarLightingPage.xaml 的互動邏輯
    /// </summary>
    public partial class LightBarLightingPage : BasePage
    {
        private static readonly string TAG = "LightBarEffectPage";

        /// <summary>
        /// Sends monthly count events, both from SaveButton_Click's background thread and directly
        /// from PresetMode_Checked.
        /// </summary>
        private AppEvent appEvent = new AppEvent();
        /// <summary>
        /// Persists UserVariables after a save or an app-sync mode change.
        /// </summary>
        UserConfigClass userConfigClass = new UserConfigClass();
        /// <summary>
        /// Serial number of the device this page controls, set by SetPresentDevice. Every HID call
        /// and the settings file path for this page use it, so it stays empty until a device is
        /// chosen.
        /// </summary>
        string serialNumber = "";
        /// <summary>
        /// Static, so it is shared by every instance of the page. Once any SetPresentDevice call
        /// sets it, it stays true, and the guards in the handlers and in the Set*Enable helpers
        /// stop skipping.
        /// </summary>
        private static bool isInitialized = false;
        /// <summary>
        /// Raised by control changes and cleared by ApplyPresetMode, the Save and Reset buttons and
        /// app sync. IsModeSettingChanged reports it.
        /// </summary>
        private bool isSettingsChanged;
        private MainWindow mainWindow;
        /// <summary>
        /// Settings loaded for serialNumber. GetModeSetting returns the live PresetMode objects in
        /// its LightData, so editing them changes this object, and SaveDeviceSettings writes those
        /// edits to disk.
        /// </summary>
        private DeviceSettings deviceList;
        private List<PresetMode> modeList;
        /// <summary>
        /// currentModeId is the mode shown on the page. currentEffectId is the effect now checked.
        /// previousEffectId is the effect that was checked before the last AuraEffect_Checked call,
        /// and SetAuraSettingsByMode compares the two.
        /// </summary>
        private PresetModeId currentModeId;
        private AuraEffectId currentEffectId;
        private AuraEffectId previousEffectId;
        /// <summary>
        /// Slider colour captured by isBackupRGBValue(true); isBackupRGBValue(false) writes it back
        /// to the sliders.
        /// </summary>
        private double previousR = 0;
        private double previousG = 0;
        private double previousB = 0;
        /// <summary>
        /// Holds the brightness, colour temperature and colour that the Set*Enable helpers stash
        /// before zeroing a slider. SetBrightnessEnable(true) and SetColorTempEnable(true) restore
        /// the slider from here.
        /// </summary>
        public UserSettings CurrentSettings = new UserSettings();
        /// <summary>
        /// Snapshot taken at the end of ApplyPresetMode; RollBackToPreviousSettings copies it back
        /// into a mode entry.
        /// </summary>
        public UserSettings PreviousSettings = new UserSettings();
        /// <summary>
        /// Snapshot of a mode entry as last applied or synced, filled by BackUpSavedSettings and
        /// read by RollBackToSavedSettings.
        /// </summary>
        public UserSettings ModeSavedSettings = new UserSettings();
        /// <summary>
        /// The first eight values are the live modes and the last eight are their default twins, in
        /// the same order. Each twin is exactly 8 higher (Reading 0, Reading_Default 8), and
        /// GetModeBackupSetting depends on that offset. PresetMode_Checked parses radio button
        /// names into this enum, so the mode radios must be named exactly like these values.
        /// </summary>
        public enum PresetModeId
        {
            Reading,
            Gaming,
            Night,
            Movie,
            Music,
            User1,
            User2,
            Off,
            Reading_Default,
            Gaming_Default,
            Night_Default,
            Movie_Default,
            Music_Default,
            User1_Default,
            User2_Default,
            Off_Default,
        }
        /// <summary>
        /// Cycle and Dark carry no colour. For them the RGB sliders are zeroed and disabled, and
        /// Dark is sent to the device as static 0,0,0.
        /// </summary>
        public enum AuraEffectId
        {
            Static,
            Breathing,
            Strobing,
            Cycle,
            Dark
        }
        /// <summary>
        /// Set only when app sync turns the light off (code 0x2D). It is null otherwise, and code
        /// 0x2C consumes it and sets it back to null.
        /// </summary>
        private AuraEffectId? lightoffBackupId;
        /// <summary>
        /// Effect that was active when AuraLightCB was unchecked; ResetEffect re-checks it. Until
        /// it is first set, it holds the enum default, Static.
        /// </summary>
        private AuraEffectId auraOffEffectId;
        /// <summary>
        /// Slider colour saved together with lightoffBackupId; SetBackToPreAuraMode writes it back
        /// for colour effects.
        /// </summary>
        private double lightoffBackupR;
        private double lightoffBackupG;
        private double lightoffBackupB;
        /// <summary>
        /// One-shot flag set by the RollBack methods. The next PresetMode_Checked call clears it
        /// and returns without applying or saving anything.
        /// </summary>
        private bool isDontAsk = false;
        /// <summary>
        /// Set by DisableAuraSliders whenever the sliders are zeroed, for Dark as well as Cycle.
        /// EnableAuraSliders(true) restores lastR, lastG and lastB only while it is set.
        /// </summary>
        private bool lastEffectWasCycle = false;
        /// <summary>
        /// Colour the sliders held before DisableAuraSliders zeroed them. It is captured only when
        /// the previous effect had a colour, so going from Cycle to Dark does not overwrite it with
        /// zeros.
        /// </summary>
        private double lastR;
        private double lastG;
        private double lastB;
        /// <summary>
        /// Over-power latch for IsIncreasingWhilePowerOverDrained. The two values are the RGB
        /// slider sum and the brightness at the moment the device first reported over-power, and
        /// they act as ceilings while the state lasts.
        /// </summary>
        private bool overdrained = false;
        private double overdrainedBr = 0;
        private double overdrainedRGB = 0;

        /// <summary>
        /// Only stores the main window and builds the XAML controls. The main window supplies
        /// dialog sizes and IsFirstInit. No device or settings are loaded yet, so SetPresentDevice
        /// has to follow before the page does anything.
        /// </summary>
        public LightBarLightingPage(MainWindow mainWin)
        {
            // 關聯主視窗的事件及物件
            mainWindow = mainWin;
            InitializeComponent();
        }

        /// <summary>
        /// Rebuilds the three LightBarVariables lists from the HID enumeration and returns
        /// LightBarVariables.LightBarNameList itself, which the next call clears and refills. The
        /// DisplayVariables and DeviceInfo lists are only appended to here, one entry per found
        /// device on every call. An empty result leaves all three LightBarVariables lists empty.
        /// </summary>
        public IList<string> EnumLightBarDevice()
        {
            var hidDevices = ScreenLightBarHid.EnumDevices(2821, 6856);

            LightBarVariables.HIDDevices.Clear();
            LightBarVariables.LightBarNameList.Clear();
            LightBarVariables.LightBarSNList.Clear();
            for (int i = 0; i < hidDevices.Length; i++)
            {
                Log.Information("[DisplayWidgetCenter::call] hidDevices:  " + hidDevices[i].ModelName.ToString());
                Log.Information("[DisplayWidgetCenter::call] SerialNumber:  " + hidDevices[i].SerialNumber.ToString());
                // Display name in the form "model (serial)"; for example, model "M1" with serial
                // "S9" gives "M1 (S9)". The same index i is used in HIDDevices, LightBarNameList
                // and LightBarSNList, which GetLightBarSN relies on.
                string lName = hidDevices[i].ModelName + " (" + hidDevices[i].SerialNumber + ")";
                LightBarVariables.HIDDevices.Add(hidDevices[i]);
                LightBarVariables.LightBarNameList.Add(lName);
                LightBarVariables.LightBarSNList.Add(hidDevices[i].SerialNumber);
                // Each light bar is recorded as a USB device with a zero monitor handle and null
                // screen data, after whatever entries those shared lists already hold.
                DisplayVariables.CrosshairTypeList.Add(false);
                DisplayVariables.SRGBTypeList.Add(false);
                DeviceInfo.DeviseType.Add(DeviseType.USB);
                DeviceInfo.PhysicalMonitorHandles.Add(IntPtr.Zero);
                DeviceInfo.ModelName.Add(hidDevices[i].ModelName);
                DeviceInfo.SerialNumber.Add(hidDevices[i].SerialNumber);
                DeviceInfo.ScreenData.Add(null);
            }

            return LightBarVariables.LightBarNameList;
        } // public IList<string> EnumLightBarDevice()

        /// <summary>
        /// The index follows the order of the names returned by EnumLightBarDevice. An index
        /// outside the list makes the List indexer throw ArgumentOutOfRangeException.
        /// </summary>
        public string GetLightBarSN(int index)
        {
            return LightBarVariables.LightBarSNList[index];
        }

        /// <summary>
        /// Switches the page to another device. It loads that device's file, creating defaults if
        /// needed, checks the file's CurrentMode radio, then applies the mode from
        /// UserVariables.UAuraMode. On the first call isInitialized is still false, so radio checks
        /// raised here skip PresetMode_Checked and only LoadInitialAuraMode's own ApplyPresetMode
        /// reaches the hardware. On later calls those checks can also run PresetMode_Checked, which
        /// applies and saves.
        /// </summary>
        public void SetPresentDevice(string sn)
        {
            serialNumber = sn;
            deviceList = PresetMode.LoadPresetModes(serialNumber);
            SetModeByUserConfig(deviceList);
            // The last radio checked and the mode applied come from UAuraMode, not from the file's
            // CurrentMode checked just before.
            LoadInitialAuraMode(UserVariables.UAuraMode);
            // Copies the slider brightness that ApplyPresetMode has just set into the shared value
            // that SendAllEvent reports.
            SyncLightBarBrightness();

            // Set last, so that the events raised while the controls were being filled during the
            // first load were ignored.
            isInitialized = true;
        }

        private void SetLanguageFontWeight()
        {
            // Language code 13 gets heavy labels and every other code gets medium; the labels are
            // listed one by one, so a new label must be added to both branches.
            if (13 == DeviceStatus.DeviceLanguageCode)
            {
                this.LightModeLabel.FontWeight = FontWeights.Heavy;
                this.MaximumModeLabel.FontWeight = FontWeights.Heavy;
                this.ReadingModeLabel.FontWeight = FontWeights.Heavy;
                this.CinemaModeLabel.FontWeight = FontWeights.Heavy;
                this.ScreenModeLabel.FontWeight = FontWeights.Heavy;
                this.SleepModeLabel.FontWeight = FontWeights.Heavy;
                this.RelaxModeLabel.FontWeight = FontWeights.Heavy;
                this.User1ModeLabel.FontWeight = FontWeights.Heavy;
                this.OffModeLabel.FontWeight = FontWeights.Heavy;
                this.LabelColor.FontWeight = FontWeights.Heavy;
            }
            else
            {
                this.LightModeLabel.FontWeight = FontWeights.Medium;
                this.MaximumModeLabel.FontWeight = FontWeights.Medium;
                this.ReadingModeLabel.FontWeight = FontWeights.Medium;
                this.CinemaModeLabel.FontWeight = FontWeights.Medium;
                this.ScreenModeLabel.FontWeight = FontWeights.Medium;
                this.SleepModeLabel.FontWeight = FontWeights.Medium;
                this.RelaxModeLabel.FontWeight = FontWeights.Medium;
                this.User1ModeLabel.FontWeight = FontWeights.Medium;
                this.OffModeLabel.FontWeight = FontWeights.Medium;
                this.LabelColor.FontWeight = FontWeights.Medium;
            }
        }

        /// <summary>
        /// Uses the mode id kept in UserVariables.ULBMode rather than a settings file.
        /// </summary>
        private void SetModeByUserConfig()
        {
            SetModeByModeId(UserVariables.ULBMode);
        }
        private void SetModeByUserConfig(DeviceSettings deviceSettings)
        {
            SetModeByModeId(deviceSettings.CurrentMode);
        }
        /// <summary>
        /// Only checks a radio button; the mode takes effect through PresetMode_Checked once
        /// isInitialized is set. Off and every _Default id fall to the default case and check
        /// User1.
        /// </summary>
        private void SetModeByModeId(PresetModeId modeId)
        {
            switch (modeId)
            {
                case PresetModeId.Reading:
                    this.Reading.IsChecked = true;
                    break;
                case PresetModeId.Gaming:
                    this.Gaming.IsChecked = true;
                    break;
                case PresetModeId.Night:
                    this.Night.IsChecked = true;
                    break;
                case PresetModeId.Movie:
                    this.Movie.IsChecked = true;
                    break;
                case PresetModeId.Music:
                    this.Music.IsChecked = true;
                    break;
                case PresetModeId.User1:
                    this.User1.IsChecked = true;
                    break;
                case PresetModeId.User2:
                    this.User2.IsChecked = true;
                    break;
                default:
                    this.User1.IsChecked = true;
                    break;
            }
        }

        /// <summary>
        /// Linear search of the given settings, used for devices other than this page's. It returns
        /// the first entry with the id, or null when LightData has none.
        /// </summary>
        private PresetMode GetModeSetting(PresetModeId modeId, DeviceSettings list)
        {
            foreach (var item in list.LightData)
            {
                if (item.ModeId == modeId)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Same search over this page's deviceList. The returned object is the live entry, so
        /// changes to it reach disk on the next SaveDeviceSettings.
        /// </summary>
        private PresetMode GetModeSetting(PresetModeId modeId)
        {
            foreach (var item in deviceList.LightData)
            {
                if (item.ModeId == modeId)
                {
                    return item;
                }
            }
            return null;
        }
        /// <summary>
        /// Finds a mode's default twin by adding 8 to its enum value; for example, Music (4) finds
        /// Music_Default (12). Passing a _Default id gives a value past the enum's last member,
        /// such as 8 + 8 = 16, which matches no entry, so the result is null.
        /// </summary>
        private PresetMode GetModeBackupSetting(PresetModeId modeId)
        {
            PresetModeId targetId = (PresetModeId)((int)modeId + 8);
            foreach (var item in deviceList.LightData)
            {
                if (item.ModeId == targetId)
                {
                    return item;
                }
            }
            return null;
        }
        /// <summary>
        /// LightBarVariables.LightBarBrightness is the value SendAllEvent reports, so it changes
        /// only when this runs, not on every slider move.
        /// </summary>
        public void SyncLightBarBrightness()
        {
            LightBarVariables.LightBarBrightness = this.BrightnessSlider.Value;
        }

        /// <summary>
        /// Applies a mode code received from outside the page. The body runs on the UI thread
        /// through Dispatcher.Invoke, which blocks the caller until it finishes. The flag is
        /// cleared first, on the calling thread.
        /// </summary>
        public void SetModeByAppSync(uint mode)
        {
            isSettingsChanged = false;
            Action action = () =>
            {
                // Codes 0x25 to 0x2B select Reading to User2 in enum order, 0x2C turns the light
                // on, and 0x2D turns it off. Any other code skips the switch and only saves the
                // current state.
                switch (mode)
                {
                    case 0x25:
                         this.Reading.IsChecked = true;
                         break;
                    case 0x26:
                         this.Gaming.IsChecked = true;
                         break;
                    case 0x27:
                        this.Night.IsChecked = true;
                        break;
                    case 0x28:
                        this.Movie.IsChecked = true;
                        break;
                    case 0x29:
                        this.Music.IsChecked = true;
                        break;
                    case 0x2A:
                        this.User1.IsChecked = true;
                        break;
                    case 0x2B:
                        this.User2.IsChecked = true;
                        break;
                    case 0x2C:
                        this.ScreenLightCB.IsChecked = true;
                        // Only a light-off seen in this run left a backup; it is used once, so the stored
                        // effect and colour stand otherwise (e.g. after a restart).
                        if (lightoffBackupId.HasValue)
                            SetBackToPreAuraMode(lightoffBackupId.Value);
                        lightoffBackupId = null;
                        // Resends the stored current mode of every other enumerated light bar, so
                        // they turn back on along with this one.
                        SetOtherDeviceLightEffect(true);
                        break;
                    case 0x2D:
                        // The effect and colour have to be captured before AuraEffectDark is
                        // checked. Checking it runs AuraEffect_Checked, which zeros and disables
                        // the RGB sliders when coming from a colour effect.
                        lightoffBackupId = currentEffectId;
                        lightoffBackupR = this.ColorSliderR.Value;
                        lightoffBackupG = this.ColorSliderG.Value;
                        lightoffBackupB = this.ColorSliderB.Value;
                        this.ScreenLightCB.IsChecked = false;
                        this.AuraEffectDark.IsChecked = true;
                        // The other light bars are switched off with static 0,0,0 and a
                        // colour-temperature command computed at zero brightness.
                        SetOtherDeviceLightEffect(false);
                        // Light-off is only applied and shown: the stored mode keeps its effect
                        // and colour, so they survive a restart.
                        return;
                }
                // A synced mode or light-on is persisted straight away, both to the device file
                // and to the user config. Checking a mode radio above also runs PresetMode_Checked.
                SyncUISettingsToModeSettings();
                PresetMode.SaveDeviceSettings(deviceList, serialNumber);
                userConfigClass.SaveUserVariablesToUserConfig();
            };
            // Invoke is synchronous, so SetModeByAppSync returns only after the switch and the
            // saves have run.
            Dispatcher.Invoke(action);
        }
        /// <summary>
        /// Re-checks the backed-up effect, which runs AuraEffect_Checked and sends it. For Static,
        /// Breathing and Strobing it then writes the saved colour to the sliders; their
        /// ValueChanged handler is attached at this point, so each write switches to ColorCustom
        /// and is sent to the device. For Cycle and Dark the sliders stay zeroed.
        /// </summary>
        private void SetBackToPreAuraMode(AuraEffectId id)
        {
            bool isSkip = false;
            switch ( id )
            {
                case AuraEffectId.Static:
                    AuraEffectStatic.IsChecked = true;
                    break;
                case AuraEffectId.Breathing:
                    AuraEffectBreathing.IsChecked = true;
                    break;
                case AuraEffectId.Strobing:
                    AuraEffectStrobing.IsChecked = true;
                    break;
                case AuraEffectId.Cycle:
                    isSkip = true;
                    AuraEffectCycle.IsChecked = true;
                    break;
                case AuraEffectId.Dark:
                    isSkip = true;
                    AuraEffectDark.IsChecked = true;
                    break;
                default:
                    break;
            }
            if (isSkip) return;
            ColorSliderR.Value = lightoffBackupR;
            ColorSliderG.Value = lightoffBackupG;
            ColorSliderB.Value = lightoffBackupB;
        }

        /// <summary>
        /// Detaches the slider and effect handlers so that controls can be set in code without
        /// sending HID commands or raising isSettingsChanged. Each call must be paired with one
        /// StartUiEventHandlers call. Removing a handler that is not attached does nothing, but
        /// attaching twice makes every event run its handler twice.
        /// </summary>
        private void StopUiEventHandlers()
        {
            BrightnessSlider.ValueChanged -= ScreenLight_ValueChanged;
            ColorTempSlider.ValueChanged -= ScreenLight_ValueChanged;
            ColorSliderR.ValueChanged -= AuraRGB_ValueChanged;
            ColorSliderG.ValueChanged -= AuraRGB_ValueChanged;
            ColorSliderB.ValueChanged -= AuraRGB_ValueChanged;
            AuraEffectStatic.Checked -= AuraEffect_Checked;
            AuraEffectBreathing.Checked -= AuraEffect_Checked;
            AuraEffectStrobing.Checked -= AuraEffect_Checked;
            AuraEffectCycle.Checked -= AuraEffect_Checked;
            AuraEffectDark.Checked -= AuraEffect_Checked;
        }

        /// <summary>
        /// Reattaches exactly the handlers StopUiEventHandlers removes. The colour template radios
        /// and the light checkbox are not part of this pair.
        /// </summary>
        private void StartUiEventHandlers()
        {
            BrightnessSlider.ValueChanged += ScreenLight_ValueChanged;
            ColorTempSlider.ValueChanged += ScreenLight_ValueChanged;
            ColorSliderR.ValueChanged += AuraRGB_ValueChanged;
            ColorSliderG.ValueChanged += AuraRGB_ValueChanged;
            ColorSliderB.ValueChanged += AuraRGB_ValueChanged;
            AuraEffectStatic.Checked += AuraEffect_Checked;
            AuraEffectBreathing.Checked += AuraEffect_Checked;
            AuraEffectStrobing.Checked += AuraEffect_Checked;
            AuraEffectCycle.Checked += AuraEffect_Checked;
            AuraEffectDark.Checked += AuraEffect_Checked;
        }

        /// <summary>
        /// Same effect as SetStaticColorEnable, but without the isInitialized guard, so it also
        /// works during the first load.
        /// </summary>
        private void EnableAuraColor(bool isEnable)
        {
            Color1.IsEnabled = isEnable;
            Color2.IsEnabled = isEnable;
            Color3.IsEnabled = isEnable;
            Color4.IsEnabled = isEnable;
            Color5.IsEnabled = isEnable;
            Color6.IsEnabled = isEnable;
            Color7.IsEnabled = isEnable;
            Color8.IsEnabled = isEnable;
            Color9.IsEnabled = isEnable;
            ColorCustom.IsEnabled = isEnable;
        }

        /// <summary>
        /// Greys out and zeros the RGB sliders for Cycle or Dark, with the handlers detached so
        /// that the zeroing neither forces ColorCustom nor reaches the device. lastEffectWasCycle
        /// is set for both effects. The colour is saved into lastR, lastG and lastB only when the
        /// previous effect had a colour.
        /// </summary>
        private void DisableAuraSliders()
        {
            StopUiEventHandlers();
            lastEffectWasCycle = true;
            // previousEffectId is whatever AuraEffect_Checked last recorded. On the
            // ApplyPresetMode path this is the effect last clicked on the page, not necessarily
            // the effect of the mode being left.
            if (previousEffectId != AuraEffectId.Cycle && previousEffectId != AuraEffectId.Dark )
            {
                lastR = ColorSliderR.Value;
                lastG = ColorSliderG.Value;
                lastB = ColorSliderB.Value;
            }
            ColorRLabel.IsEnabled = false;
            ColorGLabel.IsEnabled = false;
            ColorBLabel.IsEnabled = false;
            ColorRValue.IsEnabled = false;
            ColorGValue.IsEnabled = false;
            ColorBValue.IsEnabled = false;
            ColorSliderR.IsEnabled = false;
            ColorSliderG.IsEnabled = false;
            ColorSliderB.IsEnabled = false;
            ColorSliderR.Value = 0.0;
            ColorSliderG.Value = 0.0;
            ColorSliderB.Value = 0.0;
            ColorSliderR.SetValue(Slider.StyleProperty, Application.Current.Resources["SliderStyleDisable"]);
            ColorSliderG.SetValue(Slider.StyleProperty, Application.Current.Resources["SliderStyleDisable"]);
            ColorSliderB.SetValue(Slider.StyleProperty, Application.Current.Resources["SliderStyleDisable"]);
            StartUiEventHandlers();
        }

        /// <summary>
        /// Re-enables the RGB sliders and their coloured styles. With restore true, and only if
        /// DisableAuraSliders has zeroed them since the last restore, the slider colour from before
        /// the zeroing comes back. ApplyPresetMode passes false because it writes the mode's own
        /// colour right after, so lastEffectWasCycle stays set for a later restore.
        /// </summary>
        private void EnableAuraSliders(bool restore)
        {
            StopUiEventHandlers();
            if (lastEffectWasCycle & restore)
            {
                lastEffectWasCycle = false;
                ColorSliderR.Value = lastR;
                ColorSliderG.Value = lastG;
                ColorSliderB.Value = lastB;
            }
            
            ColorRLabel.IsEnabled = true;
            ColorGLabel.IsEnabled = true;
            ColorBLabel.IsEnabled = true;
            ColorRValue.IsEnabled = true;
            ColorGValue.IsEnabled = true;
            ColorBValue.IsEnabled = true;
            ColorSliderR.IsEnabled = true;
            ColorSliderG.IsEnabled = true;
            ColorSliderB.IsEnabled = true;
            ColorSliderR.SetValue(Slider.StyleProperty, Application.Current.Resources["SliderStyleRed"]);
            ColorSliderG.SetValue(Slider.StyleProperty, Application.Current.Resources["SliderStyleGreen"]);
            ColorSliderB.SetValue(Slider.StyleProperty, Application.Current.Resources["SliderStyleBlue"]);
            StartUiEventHandlers();
        }

        /// <summary>
        /// Maps an index to a mode: 0 to 6 give Reading to User2 in enum order, and any other
        /// value, including 7 (Off), falls back to Reading. For example, 4 checks Music and applies
        /// it. The radio is checked before the mode is applied.
        /// </summary>
        private void LoadInitialAuraMode(int modeIndex)
        {
            switch ( modeIndex )
            {
                case 0:
                    Reading.IsChecked = true;
                    currentModeId = PresetModeId.Reading;
                    break;
                case 1:
                    Gaming.IsChecked = true;
                    currentModeId = PresetModeId.Gaming;
                    break;
                case 2:
                    Night.IsChecked = true;
                    currentModeId = PresetModeId.Night;
                    break;
                case 3:
                    Movie.IsChecked = true;
                    currentModeId = PresetModeId.Movie;
                    break;
                case 4:
                    Music.IsChecked = true;
                    currentModeId = PresetModeId.Music;
                    break;
                case 5:
                    User1.IsChecked = true;
                    currentModeId = PresetModeId.User1;
                    break;
                case 6:
                    User2.IsChecked = true;
                    currentModeId = PresetModeId.User2;
                    break;
                default:
                    Reading.IsChecked = true;
                    currentModeId = PresetModeId.Reading;
                    break;
            }

            ApplyPresetMode(currentModeId);
        }


        
        
        /// <summary>
        /// Overwrites the live entry's light and effect fields with those of its _Default twin,
        /// then applies the entry. Nothing is saved here; ResetButton_Click saves afterwards.
        /// ModeId and ModeName of the entry are kept.
        /// </summary>
        private void ResetPresetMode(PresetModeId modeId)
        {
            PresetMode currentSetting = GetModeSetting(modeId);
            PresetMode defaultSetting = GetModeBackupSetting(modeId);
            LightBarVariables.LightBarMode = modeId;
            // The enum value is stored as an int, which lines up with LoadInitialAuraMode's
            // indexes for 0 to 6.
            UserVariables.UAuraMode = (int)LightBarVariables.LightBarMode;
            currentSetting.IsLightON = defaultSetting.IsLightON;
            currentSetting.Brightness = defaultSetting.Brightness;
            currentSetting.ColorTemp = defaultSetting.ColorTemp;
            currentSetting.AruaEffect = defaultSetting.AruaEffect;
            currentSetting.AuraR = defaultSetting.AuraR;
            currentSetting.AuraG = defaultSetting.AuraG;
            currentSetting.AuraB = defaultSetting.AuraB;
            ApplyPresetMode(currentSetting);
        }
        
        


        /// <summary>
        /// Records the mode as current in LightBarVariables and UserVariables, then applies its
        /// live entry.
        /// </summary>
        private void ApplyPresetMode(PresetModeId modeId)
        {
            PresetMode currentSetting = GetModeSetting(modeId);
            PresetMode defaultSetting = GetModeBackupSetting(modeId);
            LightBarVariables.LightBarMode = modeId;
            UserVariables.UAuraMode = (int)LightBarVariables.LightBarMode;
            ApplyPresetMode(currentSetting);
        }

        /// <summary>
        /// Main path from a stored mode to the controls and the hardware. It sets the slider enable
        /// state, detaches the handlers, checks the effect radio, fills the light and colour
        /// controls, reattaches the handlers, snapshots into PreviousSettings, sends to the device
        /// and clears the changed flag. Because the effect radio is checked while handlers are
        /// detached, AuraEffect_Checked does not run, and previousEffectId keeps its old value.
        /// </summary>
        private void ApplyPresetMode(PresetMode mode)
        {
            currentModeId = mode.ModeId;
            currentEffectId = mode.AruaEffect;

            // Both helpers reattach the handlers when they finish, which is why they are detached
            // again straight after.
            if (currentEffectId == AuraEffectId.Cycle || currentEffectId == AuraEffectId.Dark)
            {
                DisableAuraSliders();
            }
            else
            {
                EnableAuraSliders(false);
            }
            
            StopUiEventHandlers();

            if (mode.AruaEffect == AuraEffectId.Static)
            {
                AuraEffectStatic.IsChecked = true;
            }
            else if (mode.AruaEffect == AuraEffectId.Breathing)
            {
                AuraEffectBreathing.IsChecked = true;
            }
            else if (mode.AruaEffect == AuraEffectId.Strobing )
            {
                AuraEffectStrobing.IsChecked = true;
            }
            else if (mode.AruaEffect == AuraEffectId.Cycle)
            {
                AuraEffectCycle.IsChecked = true;
            }
            else if (mode.AruaEffect == AuraEffectId.Dark)
            {
                AuraEffectDark.IsChecked = true;
            }

            // Disabling also stashes each slider's value into CurrentSettings before zeroing it;
            // the helpers do this only once isInitialized is set.
            if (mode.AruaEffect == AuraEffectId.Cycle || mode.AruaEffect == AuraEffectId.Dark)
            {
                SetAuraColorSliderEnable(false);
            }
            else
            {
                SetAuraColorSliderEnable(true);
            }

            // With the light on, the sliders show the stored values. With it off, they show 0,
            // while CurrentSettings still gets the stored values so that SetBrightnessEnable(true)
            // and SetColorTempEnable(true) can bring them back.
            if (mode.IsLightON)
            {
                ScreenLightCB.IsChecked = true;
                BrightnessSlider.Value = mode.Brightness;
                ColorTempSlider.Value = mode.ColorTemp;
                CurrentSettings.Brightness = mode.Brightness;
                CurrentSettings.ColorTemp = mode.ColorTemp;
            }
            else
            {
                ScreenLightCB.IsChecked = false;
                BrightnessSlider.Value = 0.0;
                ColorTempSlider.Value = 0.0;
                CurrentSettings.Brightness = mode.Brightness;
                CurrentSettings.ColorTemp = mode.ColorTemp;
            }

            SyncRedLineByEffect();
            // For Cycle and Dark, the live entry's colour is overwritten with 0,0,0, so the next
            // save stores zeros for this mode.
            if (mode.AruaEffect == AuraEffectId.Cycle || mode.AruaEffect == AuraEffectId.Dark)
            {
                mode.AuraR = 0;
                mode.AuraG = 0;
                mode.AuraB = 0;
                ColorSliderR.Value = mode.AuraR;
                ColorSliderG.Value = mode.AuraG;
                ColorSliderB.Value = mode.AuraB;
                CurrentSettings.ColorR = mode.AuraR;
                CurrentSettings.ColorG = mode.AuraG;
                CurrentSettings.ColorB = mode.AuraB;
            }
            else
            {
                ColorSliderR.Value = mode.AuraR;
                ColorSliderG.Value = mode.AuraG;
                ColorSliderB.Value = mode.AuraB;
                CurrentSettings.ColorR = mode.AuraR;
                CurrentSettings.ColorG = mode.AuraG;
                CurrentSettings.ColorB = mode.AuraB;
            }

            // Checks the template radio that matches the colour; for Cycle and Dark the 0,0,0
            // colour selects ColorCustom.
            SyncColorTemplate(mode);

            StartUiEventHandlers();

            // Taken after the controls are filled, because BackUpPreviousSettings reads colour,
            // effect and light state from the controls.
            IDBackUpPreviousSettings(currentModeId);

            // UpdateColorTempHid already resends the effect when the RGB sum is above 63.75, so
            // the effect can be sent twice here.
            UpdateColorTempHid();
            UpdateAuraHid();
            SyncCustomColor();

            // Cleared last, so that change flags raised by any handler during the updates above
            // are dropped.
            isSettingsChanged = false;
        }

        /// <summary>
        /// Compares the double colour values with nine fixed triples using exact equality, and the
        /// first match wins. For example, (255,165,0) checks Color6, while (255,165,1) or any
        /// fractional value falls through to ColorCustom.
        /// </summary>
        private void SyncColorTemplate(PresetMode mode)
        {
            if (mode.AuraR == 255 & mode.AuraG == 0 & mode.AuraB == 0)
            {
                Color1.IsChecked = true;
            }
            else if (mode.AuraR == 0 & mode.AuraG == 255 & mode.AuraB == 0)
            {
                Color2.IsChecked = true;
            }
            else if (mode.AuraR == 0 & mode.AuraG == 0 & mode.AuraB == 255)
            {
                Color3.IsChecked = true;
            }
            else if (mode.AuraR == 255 & mode.AuraG == 255 & mode.AuraB == 0)
            {
                Color4.IsChecked = true;
            }
            else if (mode.AuraR == 128 & mode.AuraG == 0 & mode.AuraB == 128)
            {
                Color5.IsChecked = true;
            }
            else if (mode.AuraR == 255 & mode.AuraG == 165 & mode.AuraB == 0)
            {
                Color6.IsChecked = true;
            }
            else if (mode.AuraR == 255 & mode.AuraG == 105 & mode.AuraB == 180)
            {
                Color7.IsChecked = true;
            }
            else if (mode.AuraR == 135 & mode.AuraG == 206 & mode.AuraB == 235)
            {
                Color8.IsChecked = true;
            }
            else if (mode.AuraR == 255 & mode.AuraG == 255 & mode.AuraB == 255)
            {
                Color9.IsChecked = true;
            }
            else
            {
                ColorCustom.IsChecked = true;
            }
        }

        /// <summary>
        /// Switches the template radios and the three RGB sliders together. When disabling, each
        /// slider's value goes into CurrentSettings before the slider is zeroed. Before
        /// isInitialized is set, every part of this does nothing.
        /// </summary>
        private void SetAuraColorSliderEnable(bool isEnable)
        {
            SetStaticColorEnable(isEnable);
            SetColorREnable(isEnable);
            SetColorGEnable(isEnable);
            SetColorBEnable(isEnable);
        }

        
        /// <summary>
        /// Snapshots the live entry of the given mode into ModeSavedSettings.
        /// </summary>
        private void IDBackUpSavedSettings(PresetModeId modeId )
        {
            PresetMode mode = GetModeSetting(modeId);
            BackUpSavedSettings(mode);
        }
        /// <summary>
        /// Copies every field of the entry, so RollBackToSavedSettings can restore the mode as it
        /// stood.
        /// </summary>
        private void BackUpSavedSettings(PresetMode mode)
        {
            ModeSavedSettings.Id = mode.ModeId;
            ModeSavedSettings.IsLightOn = mode.IsLightON;
            ModeSavedSettings.Brightness = mode.Brightness;
            ModeSavedSettings.ColorTemp = mode.ColorTemp;
            ModeSavedSettings.EffectId = mode.AruaEffect;
            ModeSavedSettings.ColorR = mode.AuraR;
            ModeSavedSettings.ColorG = mode.AuraG;
            ModeSavedSettings.ColorB = mode.AuraB;
        }

        
        /// <summary>
        /// Writes the ModeSavedSettings snapshot back into the live entry for modeId and returns
        /// that entry. It does not touch the controls or save. The entry also takes the snapshot's
        /// ModeId, so the entry keeps its own id only when the snapshot came from that mode.
        /// isDontAsk makes the next PresetMode_Checked return without applying.
        /// </summary>
        private PresetMode RollBackToSavedSettings( PresetModeId modeId )
        {
            isDontAsk = true;
            PresetMode mode = GetModeSetting(modeId);
            mode.ModeId = ModeSavedSettings.Id;
            mode.IsLightON = ModeSavedSettings.IsLightOn;
            mode.Brightness = ModeSavedSettings.Brightness;
            mode.ColorTemp = ModeSavedSettings.ColorTemp;
            mode.AruaEffect = ModeSavedSettings.EffectId;
            mode.AuraR = ModeSavedSettings.ColorR;
            mode.AuraG = ModeSavedSettings.ColorG;
            mode.AuraB = ModeSavedSettings.ColorB;
            return (mode);
        }
        
        /// <summary>
        /// Snapshots the given mode into PreviousSettings, with part of the values coming from the
        /// controls.
        /// </summary>
        private void IDBackUpPreviousSettings( PresetModeId modeId )
        {
            PresetMode mode = GetModeSetting(modeId);
            BackUpPreviousSettings(mode);
        }
        /// <summary>
        /// Brightness and colour temperature come from the entry, but colour, effect and light
        /// state come from the controls. If no effect radio is checked, EffectId keeps its earlier
        /// value.
        /// </summary>
        private void BackUpPreviousSettings( PresetMode mode )
        {
            PreviousSettings.Id = mode.ModeId;
            PreviousSettings.Brightness = mode.Brightness;
            PreviousSettings.ColorTemp = mode.ColorTemp;
            PreviousSettings.ColorR = ColorSliderR.Value;
            PreviousSettings.ColorG = ColorSliderG.Value;
            PreviousSettings.ColorB = ColorSliderB.Value;
            if ( (bool)AuraEffectStatic.IsChecked )
            {
                PreviousSettings.EffectId = AuraEffectId.Static;
            }
            else if ((bool)AuraEffectBreathing.IsChecked)
            {
                PreviousSettings.EffectId = AuraEffectId.Breathing;
            }
            else if ((bool)AuraEffectStrobing.IsChecked)
            {
                PreviousSettings.EffectId = AuraEffectId.Strobing;
            }
            else if ((bool)AuraEffectCycle.IsChecked)
            {
                PreviousSettings.EffectId = AuraEffectId.Cycle;
            }
            else if ((bool)AuraEffectDark.IsChecked)
            {
                PreviousSettings.EffectId = AuraEffectId.Dark;
            }
            if ((bool)ScreenLightCB.IsChecked)
            {
                PreviousSettings.IsLightOn = true;
            }
            else
            {
                PreviousSettings.IsLightOn = false;
            }
        }

        /// <summary>
        /// Copies PreviousSettings back into the live entry and also re-checks the matching effect
        /// radio and light checkbox. Those checks run their handlers, and AuraEffect_Checked sends
        /// the effect. The entry's AruaEffect field is not written here. isDontAsk suppresses the
        /// next PresetMode_Checked.
        /// </summary>
        private PresetMode RollBackToPreviousSettings(PresetModeId modeId)
        {
            isDontAsk = true;
            PresetMode mode = GetModeSetting(modeId);
            mode.ModeId = PreviousSettings.Id;
            mode.Brightness = PreviousSettings.Brightness;
            mode.ColorTemp = PreviousSettings.ColorTemp;
            mode.AuraR = PreviousSettings.ColorR;
            mode.AuraG = PreviousSettings.ColorG;
            mode.AuraB = PreviousSettings.ColorB;
            if ( PreviousSettings.EffectId == AuraEffectId.Static)
            {
                AuraEffectStatic.IsChecked = true;
            }
            else if ( PreviousSettings.EffectId == AuraEffectId.Breathing)
            {
                AuraEffectBreathing.IsChecked = true;
            }
            else if ( PreviousSettings.EffectId == AuraEffectId.Strobing)
            {
                AuraEffectStrobing.IsChecked = true;
            }
            else if ( PreviousSettings.EffectId == AuraEffectId.Cycle)
            {
                AuraEffectCycle.IsChecked = true;
            }
            else if ( PreviousSettings.EffectId == AuraEffectId.Dark)
            {
                AuraEffectDark.IsChecked = true;
            }
            if (PreviousSettings.IsLightOn == true)
            {
                ScreenLightCB.IsChecked = true;
                mode.IsLightON= true;
            }
            else
            {
                ScreenLightCB.IsChecked = false;
                mode.IsLightON = false;
            }
            return (mode);
        }

        /// <summary>
        /// Sends the slider brightness and colour temperature to the device. It does nothing while
        /// IsIncreasingWhilePowerOverDrained blocks. Exceptions are logged and not rethrown.
        /// </summary>
        private void UpdateColorTempHid()
        {
            if (IsIncreasingWhilePowerOverDrained())
            {
                return;
            }
            try
            {
                float colorT = 0;
                float brightness = 0;
                float huecolor = 1;
                float colorStrength = 1;
                float red = 0;
                float green = 0;
                float blue = 0;
                brightness = (float)BrightnessSlider.Value;
                colorT = (float)ColorTempSlider.Value;
                byte r = (byte)ColorSliderR.Value;
                byte g = (byte)ColorSliderG.Value;
                byte b = (byte)ColorSliderB.Value;
                // The aura effect is resent first when the truncated RGB sum is above 63.75: for
                // example, 0,0,64 gives 64 and resends it, while 0,0,63 does not.
                if ((r+g+b) > 63.75)
                {
                    UpdateAuraHid();
                }

                // The slider value is scaled before the colour-temperature computation; for
                // example, brightness 90 becomes 63.
                brightness = (float)(0.7 * brightness);
                // ComputeCtValues fills red, green and blue from brightness and colour
                // temperature, but only green and blue are passed on, each truncated to a byte.
                ScreenLightBarHid.ComputeCtValues(brightness, colorT, huecolor, colorStrength, ref red, ref green, ref blue);
                ScreenLightBarHid.SetCtLight(serialNumber, (byte)green, (byte)blue);
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::UpdateColorTempHid] Error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Sends the checked effect with the slider colour truncated to bytes. Dark goes out as
        /// static 0,0,0, Cycle ignores the colour, and when no effect radio is checked nothing is
        /// sent. The same over-power guard applies, and errors are logged.
        /// </summary>
        private void UpdateAuraHid()
        {
            if (IsIncreasingWhilePowerOverDrained())
            {
                return;
            }
            try
            {
                byte colorR = (byte)ColorSliderR.Value;
                byte colorG = (byte)ColorSliderG.Value;
                byte colorB = (byte)ColorSliderB.Value;
                if ((bool)AuraEffectStatic.IsChecked)
                {
                    ScreenLightBarHid.SetEffectStatic(serialNumber, colorR, colorG, colorB);
                }
                else if ((bool)AuraEffectBreathing.IsChecked)
                {
                    ScreenLightBarHid.SetEffectBreath(serialNumber, colorR, colorG, colorB);
                }
                else if ((bool)AuraEffectStrobing.IsChecked)
                {
                    ScreenLightBarHid.SetEffectStrobe(serialNumber, colorR, colorG, colorB);
                }
                else if ((bool)AuraEffectCycle.IsChecked)
                {
                    ScreenLightBarHid.SetEffectCycle(serialNumber);
                }
                else if ((bool)AuraEffectDark.IsChecked)
                {
                    ScreenLightBarHid.SetEffectStatic(serialNumber, 0, 0, 0);
                }
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::UpdateAuraHid] Error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Pushes light-on or light-off to every enumerated light bar except this page's, using
        /// each device's own stored current mode. Each device's file is loaded, and created with
        /// defaults if missing, but nothing is saved back. These commands skip the over-power
        /// check.
        /// </summary>
        private void SetOtherDeviceLightEffect(bool isLightOn)
        {
            foreach (var hidDevice in LightBarVariables.HIDDevices)
            {
                // Contains is a substring test, so any device whose serial number appears inside
                // this page's serial number is skipped along with the page's own device.
                if ( ! serialNumber.Contains(hidDevice.SerialNumber))
                {
                    DeviceSettings deviceSettings = PresetMode.LoadPresetModes(hidDevice.SerialNumber);
                    PresetMode mode = GetModeSetting(deviceSettings.CurrentMode, deviceSettings);
                    float brightness = 0;
                    float colorT = 0;
                    float huecolor = 1;
                    float colorStrength = 1;
                    float red = 0;
                    float green = 0;
                    float blue = 0;
                    if (isLightOn)
                    {
                        brightness = (float)mode.Brightness;
                        colorT = (float)mode.ColorTemp;
                        byte r = (byte)mode.AuraR;
                        byte g = (byte)mode.AuraG;
                        byte b = (byte)mode.AuraB;
                        // Cycle and Dark entries hold 0,0,0 once ApplyPresetMode has zeroed them,
                        // so under this check they send no effect command.
                        if ((r + g + b) > 63.75)
                        {
                            if (mode.AruaEffect == AuraEffectId.Static)
                            {
                                ScreenLightBarHid.SetEffectStatic(hidDevice.SerialNumber, r, g, b);
                            }
                            else if (mode.AruaEffect == AuraEffectId.Breathing)
                            {
                                ScreenLightBarHid.SetEffectBreath(hidDevice.SerialNumber, r, g, b);
                            }
                            else if (mode.AruaEffect == AuraEffectId.Strobing)
                            {
                                ScreenLightBarHid.SetEffectStrobe(hidDevice.SerialNumber, r, g, b);
                            }
                            else if (mode.AruaEffect == AuraEffectId.Cycle)
                            {
                                ScreenLightBarHid.SetEffectCycle(hidDevice.SerialNumber);
                            }
                            else if (mode.AruaEffect == AuraEffectId.Dark)
                            {
                                ScreenLightBarHid.SetEffectStatic(hidDevice.SerialNumber, 0, 0, 0);
                            }
                        }
                        // Uses the same 0.7 scaling as UpdateColorTempHid; a stored brightness of
                        // 30, for example, becomes 21.
                        brightness = (float)(0.7 * brightness);
                        ScreenLightBarHid.ComputeCtValues(brightness, colorT, huecolor, colorStrength, ref red, ref green, ref blue);
                        ScreenLightBarHid.SetCtLight(hidDevice.SerialNumber, (byte)green, (byte)blue);
                    }
                    else
                    {
                        // Light off sends static 0,0,0 and a colour-temperature command computed
                        // from brightness 0 and colour temperature 0.
                        ScreenLightBarHid.SetEffectStatic(hidDevice.SerialNumber, 0, 0, 0);
                        ScreenLightBarHid.ComputeCtValues(brightness, colorT, huecolor, colorStrength, ref red, ref green, ref blue);
                        ScreenLightBarHid.SetCtLight(hidDevice.SerialNumber, (byte)green, (byte)blue);
                    }                  
                }
            }
        }

        /// <summary>
        /// Returns true when a HID update should be skipped. The first over-power report latches
        /// the current RGB sum and brightness and blocks that update. While over-power lasts, an
        /// update passes only if the RGB sum or the brightness is below its latched value. A zero
        /// report clears the latch. For example, with 600 and 80 latched, brightness 70 passes,
        /// while 600 and 80 again is blocked.
        /// </summary>
        private bool IsIncreasingWhilePowerOverDrained()
        {
            byte overDrained = 0;
            ScreenLightBarHid.GetOverPowerState(serialNumber, out overDrained);
            if (overDrained > 0)
            {
                if (!overdrained)
                {
                    overdrained = true;
                    overdrainedRGB = ColorSliderR.Value + ColorSliderG.Value + ColorSliderB.Value;
                    overdrainedBr = BrightnessSlider.Value;
                    return (true);
                }
                // The latched values are not updated on passing calls, so each later value is
                // compared with the state at the first report.
                if ((ColorSliderR.Value + ColorSliderG.Value + ColorSliderB.Value) < overdrainedRGB ||
                    BrightnessSlider.Value < overdrainedBr)
                {
                    return (false);
                }
                else
                {
                    return (true);
                }
            }
            else
            {
                overdrained = false;
                overdrainedRGB = 0;
                overdrainedBr = 0;
            }
            return (false);
        }
        
        private void GetCurrentCt()
        {
            byte red = 0;
            byte green = 0;
            ScreenLightBarHid.GetCtLight(serialNumber, out red, out green);

        }

        private void GetCurrentRGB()
        {
            byte red = 0;
            byte green = 0;
            byte blue = 0;
            ScreenLightBarHid.GetRgbLight(serialNumber, out red, out green, out blue);

         }

        /// <summary>
        /// Reports whether the controls were changed since the last apply, save, reset or app sync.
        /// </summary>
        public bool IsModeSettingChanged()
        {
            if (isSettingsChanged)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Shows a modal OK/Cancel warning sized from the main window and returns true only when OK
        /// is chosen. The title, message and button text are read from the English dictionary file
        /// through a relative URI, whatever the current language.
        /// </summary>
        public bool GetUserConfirmed()
        {
            ResourceDictionary resources = new ResourceDictionary { Source = new Uri(@"..\MutiLang\Dictionary_EN.xaml", UriKind.Relative) };
            String title = resources["Warning_String"] as String;
            String warning = resources["ApplySettings_String"] as String;
            String confirmed = resources["Confirm_String"] as String;
            OkCancelWindow debugWindow = new OkCancelWindow(mainWindow.Height, mainWindow.Width, OkCancelWindow.WindowId.ApplyWarning, title, warning, false);
            debugWindow.ButtonOk.Content = confirmed;
            debugWindow.ShowDialog();
            if (debugWindow.Result == OkCancelWindow.ButtonId.OK)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sets both previousEffectId and currentEffectId to the mode's stored effect, so the next
        /// AuraEffect_Checked compares against the effect actually stored for the mode.
        /// </summary>
        private void ResetPreviousEffectId(PresetModeId cModeId)
        {
            PresetMode mode = GetModeSetting(cModeId);
            previousEffectId = mode.AruaEffect;
            currentEffectId = mode.AruaEffect;
            Log.Information("[DisplayWidgetCenter::ResetButton_Click] previousEffectId : " + previousEffectId.ToString());
            Log.Information("[DisplayWidgetCenter::ResetButton_Click] currentEffectId; : " + currentEffectId.ToString());
        }
        
        /// <summary>
        /// Turns the light checkbox on before restoring defaults, so that the reset mode is shown
        /// lit. The defaults are copied into the entry, the controls are copied back into it, the
        /// effect ids are realigned and the file is saved. UserConfig is not saved here, unlike in
        /// SaveButton_Click.
        /// </summary>
        private void ResetButton_Click(object sender, RoutedEventArgs e)
        {
            if (ScreenLightCB.IsChecked == false)
            {
                ScreenLightCB.IsChecked= true;
            }
            ResetPresetMode(currentModeId);
            // Writing the controls back to the entry also refreshes ModeSavedSettings with the
            // reset values.
            SyncUISettingsToModeSettings();
            ResetPreviousEffectId(currentModeId);
            PresetMode.SaveDeviceSettings(deviceList, serialNumber);
            isSettingsChanged = false;

        }
        
        
        /// <summary>
        /// Copies the controls into the live entry, then saves both the device file and the user
        /// config. The telemetry runs on a new thread because SendAllEvent sleeps for a total of
        /// 1.5 seconds.
        /// </summary>
        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            SyncUISettingsToModeSettings();
            PresetMode.SaveDeviceSettings(deviceList, serialNumber);
            userConfigClass.SaveUserVariablesToUserConfig();
            isSettingsChanged = false;


            Thread thread = new Thread(SendAllEvent);
            thread.Start();
        }

        /// <summary>
        /// Sends four monthly count events 500 ms apart: mode, effect, brightness and colour
        /// temperature. The brightness comes from LightBarVariables.LightBarBrightness, which
        /// changes only through SyncLightBarBrightness. The colour temperature is read from the
        /// live entry.
        /// </summary>
        private void SendAllEvent()
        {
            appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries,
                                   CloudEventName.CloudEventModelName, "LightBar Splendid",
                                   currentModeId.ToString(), "", 1);
            Thread.Sleep(500);

            //LightBar Effect
            appEvent.SendCountEvent(DateType.Month,
                                  CloudEventName.CloudEventSeries,
                                  CloudEventName.CloudEventModelName,
                                  "LightBar Effect",
                                  currentEffectId.ToString(), "", 1);
            Thread.Sleep(500);

            appEvent.SendCountEvent(DateType.Month,
                                    CloudEventName.CloudEventSeries,
                                    CloudEventName.CloudEventModelName,
                                    "LightBar Brightness",
                                    LightBarVariables.LightBarBrightness.ToString(), "", 1);

            Thread.Sleep(500);

            PresetMode currentSetting = GetModeSetting(currentModeId);
            appEvent.SendCountEvent(DateType.Month,
                                   CloudEventName.CloudEventSeries,
                                   CloudEventName.CloudEventModelName,
                                   "LightBar ColorTemp",
                               currentSetting.ColorTemp.ToString(), "", 1);
        }

        /// <summary>
        /// Copies the controls into the live entry of currentModeId without saving. Brightness and
        /// colour temperature are copied only while the light is on, so turning the light off keeps
        /// the stored values instead of zeros. The colour is always copied, which gives 0,0,0 for
        /// Cycle and Dark. The entry then becomes the new ModeSavedSettings.
        /// </summary>
        private void SyncUISettingsToModeSettings()
        {
            PresetMode currentSetting = GetModeSetting(currentModeId);
            PresetMode defaultSetting = GetModeBackupSetting(currentModeId);
            currentSetting.AuraR = ColorSliderR.Value;
            currentSetting.AuraG = ColorSliderG.Value;
            currentSetting.AuraB = ColorSliderB.Value;
            if ((bool)ScreenLightCB.IsChecked)
            {
                currentSetting.Brightness = BrightnessSlider.Value;
                currentSetting.ColorTemp = ColorTempSlider.Value;
            }
            if ((bool)AuraEffectStatic.IsChecked)
            {
                currentSetting.AruaEffect = AuraEffectId.Static;
            }
            else if ((bool)AuraEffectBreathing.IsChecked)
            {
                currentSetting.AruaEffect = AuraEffectId.Breathing;
            }
            else if ((bool)AuraEffectStrobing.IsChecked)
            {
                currentSetting.AruaEffect = AuraEffectId.Strobing;
            }
            else if ((bool)AuraEffectCycle.IsChecked)
            {
                currentSetting.AruaEffect = AuraEffectId.Cycle;
            }
            else if ((bool)AuraEffectDark.IsChecked)
            {
                currentSetting.AruaEffect = AuraEffectId.Dark;
            }
            if ((bool)ScreenLightCB.IsChecked)
            {
                currentSetting.IsLightON = true;
            }
            else
            {
                currentSetting.IsLightON = false;
            }
            BackUpSavedSettings(currentSetting);
        }
        /// <summary>
        /// Handler for the mode radios. It applies the mode, snapshots it, records it as the
        /// current mode in UserVariables and in the device file, and saves. Before initialization
        /// it does nothing, and when isDontAsk is set it clears the flag and returns.
        /// </summary>
        private void PresetMode_Checked(object sender, RoutedEventArgs e)
        {
            if (!isInitialized)
            {
                return;
            }
            if (isDontAsk)
            {
                isDontAsk = false;
                return;
            }
            // The radio's Name must equal a PresetModeId member. On failure TryParse still sets
            // currentModeId to the enum default, Reading, before this returns.
            if (!Enum.TryParse((sender as RadioButton).Name, out currentModeId))
            {
                return;
            }
            ApplyPresetMode(currentModeId);

            IDBackUpSavedSettings(currentModeId);
            UserVariables.ULBMode = currentModeId;
            deviceList.CurrentMode = currentModeId;
            PresetMode.SaveDeviceSettings(deviceList, serialNumber);
            Log.Information("[DisplayWidgetCenter::PresetMode_Checked] currentModeId: " + currentModeId.ToString());

            // Here the telemetry is sent synchronously on the UI thread, and only after the main
            // window's first initialization.
            if (mainWindow.IsFirstInit == false)
            {
                appEvent.SendCountEvent(DateType.Month,
                                   CloudEventName.CloudEventSeries,
                                   CloudEventName.CloudEventModelName,
                                   "LightBar Splendid",
                                   currentModeId.ToString(), "", 1);
            }
        }


        /// <summary>
        /// Handles checking of the two light checkboxes, told apart by Name. ScreenLightCB restores
        /// brightness and colour temperature from CurrentSettings. AuraLightCB re-enables the
        /// effect and colour controls and re-checks the effect remembered in auraOffEffectId. Any
        /// other CheckBox only sets the change flag, and a sender that is not a CheckBox is
        /// ignored.
        /// </summary>
        private void Light_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            if (checkBox != null)
            {
                switch (checkBox.Name)
                {
                    case "ScreenLightCB":
                        SetBrightnessEnable(true);
                        SetColorTempEnable(true);
                        break;
                    case "AuraLightCB":
                        SetEffectEnable(true);
                        SetStaticColorEnable(true);
                        SetColorREnable(true);
                        SetColorGEnable(true);
                        SetColorBEnable(true);
                        ResetEffect();
                        break;
                    default: break;
                }
                isSettingsChanged = true;
            }


        }

        /// <summary>
        /// Unchecking ScreenLightCB stashes brightness and colour temperature in CurrentSettings
        /// and zeros their sliders. With handlers attached, that zeroing goes through
        /// ScreenLight_ValueChanged to the device.
        /// </summary>
        private void Light_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            if (checkBox != null)
            {
                switch (checkBox.Name)
                {
                    case "ScreenLightCB":
                        SetBrightnessEnable(false);
                        SetColorTempEnable(false);
                        break;
                    case "AuraLightCB":
                        // The active effect is remembered before forcing Dark, so that re-checking
                        // AuraLightCB can restore it through ResetEffect. Checking Dark runs
                        // AuraEffect_Checked, which sets previousEffectId to Dark.
                        auraOffEffectId = currentEffectId;
                        previousEffectId = currentEffectId;
                        AuraEffectDark.IsChecked = true;
                        SetEffectEnable(false);
                        SetStaticColorEnable(false);
                        SetColorREnable(false);
                        SetColorGEnable(false);
                        SetColorBEnable(false);
                        break;
                    default: break;
                }
                isSettingsChanged = true;
            }
        }
        
        /// <summary>
        /// Does nothing before initialization. Checking the remembered effect radio runs
        /// AuraEffect_Checked only if that radio was not already checked.
        /// </summary>
        private void ResetEffect()
        {
            if (!isInitialized)
            {
                return;
            }
            switch (auraOffEffectId)
            {
                case AuraEffectId.Static:
                    AuraEffectStatic.IsChecked = true;
                    break;
                case AuraEffectId.Breathing:
                    AuraEffectBreathing.IsChecked = true;
                    break;
                case AuraEffectId.Strobing:
                    AuraEffectStrobing.IsChecked = true;
                    break;
                case AuraEffectId.Cycle:
                    AuraEffectCycle.IsChecked = true;
                    break;
                case AuraEffectId.Dark:
                    AuraEffectDark.IsChecked = true;
                    break;
                default: break; 
            }
        }


        private void SaveSettings_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Sends every slider change straight to the device and marks the page changed. The new
        /// value is written to the file only on mouse-up or Save.
        /// </summary>
        private void ScreenLight_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!isInitialized)
            {
                return;
            }

            UpdateColorTempHid();
            isSettingsChanged = true;
        }

        /// <summary>
        /// Always updates the shared brightness value, but writes brightness and colour temperature
        /// into the entry and file only while the light is on, so an off light keeps its stored
        /// values.
        /// </summary>
        private void ScreenLight_MouseUp(object sender, MouseButtonEventArgs e)
        {
            SyncLightBarBrightness();
            if ((bool)ScreenLightCB.IsChecked)
            {
                PresetMode mode = GetModeSetting(currentModeId);
                mode.Brightness = BrightnessSlider.Value;
                mode.ColorTemp = ColorTempSlider.Value;
                PresetMode.SaveDeviceSettings(deviceList, serialNumber);
            }
        }

        /// <summary>
        /// Moving any RGB slider selects ColorCustom, recolours its swatch and sends the new
        /// colour. Code that sets the sliders with handlers detached avoids this switch.
        /// </summary>
        private void AuraRGB_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!isInitialized)
            {
                return;
            }
            if (!(bool)ColorCustom.IsChecked)
            {
                ColorCustom.IsChecked = true;
            }
            SyncCustomColor();
            UpdateAuraHid();
            isSettingsChanged = true;
        }

        /// <summary>
        /// Each slider value is truncated to a byte for the swatch; for example, 127.9 becomes 127.
        /// </summary>
        private void SyncCustomColor()
        {
            byte red = (byte)ColorSliderR.Value;
            byte green = (byte)ColorSliderG.Value;
            byte blue = (byte)ColorSliderB.Value;
            Color color = Color.FromRgb(red, green, blue);
            ColorCustom.Background = new SolidColorBrush(color);
        }

        /// <summary>
        /// Finds the newly checked effect and moves the red marker. It then adjusts the colour
        /// controls according to the effect that was active before the click, records the new
        /// effect and sends it. SetAuraSettingsByMode has to read previousEffectId before it is
        /// overwritten.
        /// </summary>
        private void AuraEffect_Checked(object sender, RoutedEventArgs e)
        {
            if (!isInitialized)
            {
                return;
            }
            if ((bool)AuraEffectStatic.IsChecked)
            {
                currentEffectId = AuraEffectId.Static;
            }
            else if ((bool)AuraEffectBreathing.IsChecked)
            {
                currentEffectId = AuraEffectId.Breathing;
            }
            else if ((bool)AuraEffectStrobing.IsChecked)
            {
                currentEffectId = AuraEffectId.Strobing;
            }
            else if ((bool)AuraEffectCycle.IsChecked)
            {
                currentEffectId = AuraEffectId.Cycle;
            }
            else if ((bool)AuraEffectDark.IsChecked)
            {
                currentEffectId = AuraEffectId.Dark;
            }
            SyncRedLineByEffect();
            SetAuraSettingsByMode(previousEffectId);
            previousEffectId = currentEffectId;
            if ( currentEffectId != AuraEffectId.Cycle & currentEffectId != AuraEffectId.Dark )
            {
                // For colour effects, the current slider colour is recorded in previousR,
                // previousG and previousB, and the colour controls are enabled again.
                isBackupRGBValue(true);
                SetAuraColorSliderEnable(true);
            }
            UpdateAuraHid();

            isSettingsChanged = true;
        }
        /// <summary>
        /// This uses the effect that was active before the click. Moving between Cycle and Dark
        /// changes nothing. Moving into Cycle or Dark disables the colour controls. Moving out of
        /// Cycle or Dark re-enables them and restores the colour recorded when they were disabled.
        /// Moving between colour effects leaves the controls as they are.
        /// </summary>
        private void SetAuraSettingsByMode(AuraEffectId preMode)
        {
            if (currentEffectId == AuraEffectId.Cycle || currentEffectId == AuraEffectId.Dark)
            {
                // Cycle to Dark or Dark to Cycle: the sliders are already zeroed and disabled, so
                // nothing changes.
                if (preMode == AuraEffectId.Cycle || preMode == AuraEffectId.Dark)
                {
                    return;
                }
                else
                {
                    EnableAuraColor(false);
                    DisableAuraSliders();
                    SetColorREnable(false);
                    SetColorGEnable(false);
                    SetColorBEnable(false);
                }
            }
            else if (preMode != AuraEffectId.Breathing &&
                     preMode != AuraEffectId.Strobing  &&
                     preMode != AuraEffectId.Static)
            {
                EnableAuraColor(true);
                EnableAuraSliders(true);
                SetColorREnable(true);
                SetColorGEnable(true);
                SetColorBEnable(true);
                isBackupRGBValue(true);
            }
        }
        /// <summary>
        /// true copies the sliders into previousR, previousG and previousB; false writes those
        /// values back into the sliders.
        /// </summary>
        private void isBackupRGBValue(bool isBackup)
        {
            if (isBackup)
            {
                previousR = ColorSliderR.Value;
                previousG = ColorSliderG.Value;
                previousB = ColorSliderB.Value;
            }
            else
            {
                ColorSliderR.Value = previousR;
                ColorSliderG.Value = previousG;
                ColorSliderB.Value = previousB;
            }
        }
        /// <summary>
        /// Hides the marker under every effect button.
        /// </summary>
        private void DisableAllRedLine()
        {
            StaticRedLine.Visibility = Visibility.Hidden;
            BreathingRedLine.Visibility = Visibility.Hidden;
            StrobingRedLine.Visibility = Visibility.Hidden;
            CycleRedLine.Visibility = Visibility.Hidden;
            DarkRedLine.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Shows the marker only under the checked effect, and none if no effect radio is checked.
        /// </summary>
        private void SyncRedLineByEffect()
        {
            DisableAllRedLine();
            if ((bool)AuraEffectStatic.IsChecked)
            {
                StaticRedLine.Visibility = Visibility.Visible;
            }
            else if ((bool)AuraEffectBreathing.IsChecked)
            {
                BreathingRedLine.Visibility = Visibility.Visible;
            }
            else if ((bool)AuraEffectStrobing.IsChecked)
            {
                StrobingRedLine.Visibility = Visibility.Visible;
            }
            else if ((bool)AuraEffectCycle.IsChecked)
            {
                CycleRedLine.Visibility = Visibility.Visible;
            }
            else if ((bool)AuraEffectDark.IsChecked)
            {
                DarkRedLine.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// Applies a template colour. It is ignored before initialization and while Cycle is
        /// checked, but not while Dark is checked. The radio's Background must be a
        /// SolidColorBrush, because any other brush makes brush null here. The sliders are set with
        /// handlers detached, so the template stays selected instead of switching to ColorCustom,
        /// and the colour is then sent once.
        /// </summary>
        private void AuraDefaultColor_Checked(object sender, RoutedEventArgs e)
        {
            if (!isInitialized)
            {
                return;
            }
            if ((bool)AuraEffectCycle.IsChecked)
            {
                return;
            }

            var brush = (sender as RadioButton).Background as SolidColorBrush;
            Color color = brush.Color;
            StopUiEventHandlers();
            ColorSliderR.Value = color.R;
            ColorSliderG.Value = color.G;
            ColorSliderB.Value = color.B;
            SyncCustomColor();
            StartUiEventHandlers();
            UpdateAuraHid();
            isSettingsChanged = true;
        }

        private void AuraCustomColor_Checked(object sender, RoutedEventArgs e)
        {
            if (!isInitialized)
            {
                return;
            }
        }

        /// <summary>
        /// Sizes and places the Reset and Apply buttons and the title font for the Dark, Standard
        /// and ValtaTro themes. The GV grids are visible only in Dark. Any other theme leaves the
        /// layout as it is.
        /// </summary>
        public void SetThemeStyle()
        { 
            // Dark theme
            if (DeviceStatus.DeviceTheme == ThemeStyle.Dark)
            {
                GameVisualTitle.FontFamily = new FontFamily("SegoeUI");
                GameVisualTitle.FontWeight = FontWeights.Bold;
                Reset.Width = 104;
                Reset.Height = 28;
                Reset.HorizontalAlignment = HorizontalAlignment.Right;
                Reset.VerticalAlignment = VerticalAlignment.Bottom;
                Reset.Margin = new Thickness(0, 0, 0, 408);

                ImageBrush itemScreenVisual = new ImageBrush();
                BitmapFrame img = BitmapFrame.Create(Application.GetResourceStream(new Uri("UIContent/ROG/Card Background@3x.png", UriKind.Relative)).Stream);
                itemScreenVisual.ImageSource = img;

                GVGrid1.Visibility = Visibility.Visible;
                GVGrid2.Visibility = Visibility.Visible;
                GVGrid3.Visibility = Visibility.Visible;
                GVGrid4.Visibility = Visibility.Visible;

                ApplyBtn.Width = 136;
                ApplyBtn.Height = 32;
                ApplyBtn.Margin = new Thickness(0, 0, 36, 34);
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)// Light theme
            {
                GameVisualTitle.FontFamily = new FontFamily("SegoeUI");
                GameVisualTitle.FontWeight = FontWeights.Bold;
                Reset.Width = 96;
                Reset.Height = 24;
                Reset.HorizontalAlignment = HorizontalAlignment.Right;
                Reset.VerticalAlignment = VerticalAlignment.Bottom;
                Reset.Margin = new Thickness(0, 0, 0, 408);

                GVGrid1.Visibility = Visibility.Hidden;
                GVGrid2.Visibility = Visibility.Hidden;
                GVGrid3.Visibility = Visibility.Hidden;
                GVGrid4.Visibility = Visibility.Hidden;

                ApplyBtn.Width = 120;
                ApplyBtn.Height = 36;
                ApplyBtn.Margin = new Thickness(0, 0, 36, 36);
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.ValtaTro)// Light theme
            {
                GameVisualTitle.FontFamily = new FontFamily("CenturyGothicPro");
                GameVisualTitle.FontWeight = FontWeights.Normal;
                Reset.Width = 96;
                Reset.Height = 24;
                Reset.HorizontalAlignment = HorizontalAlignment.Right;
                Reset.VerticalAlignment = VerticalAlignment.Bottom;
                Reset.Margin = new Thickness(0, 0, 0, 408);

                GVGrid1.Visibility = Visibility.Hidden;
                GVGrid2.Visibility = Visibility.Hidden;
                GVGrid3.Visibility = Visibility.Hidden;
                GVGrid4.Visibility = Visibility.Hidden;

                ApplyBtn.Width = 120;
                ApplyBtn.Height = 36;
                ApplyBtn.Margin = new Thickness(0, 0, 36, 36);
            }
        }
        /// <summary>
        /// Disabling stashes the slider value in CurrentSettings and zeros it; enabling puts the
        /// stashed value back. For example, 60 becomes 0 on disable and 60 again on enable. Before
        /// initialization neither the value nor IsEnabled changes.
        /// </summary>
        private void SetBrightnessEnable(bool isEnable)
        {
            if (!isInitialized)
            {
                return;
            }
            if (!isEnable)
            {
                CurrentSettings.Brightness = BrightnessSlider.Value;
                BrightnessSlider.Value = 0.0;
            }
            else
            {
                BrightnessSlider.Value = CurrentSettings.Brightness;
            }
            BrightnessLabel.IsEnabled = isEnable;
            BrightnessSlider.IsEnabled = isEnable;
            BrightnessValue.IsEnabled = isEnable;
        }

        /// <summary>
        /// Same stash-and-restore rule as SetBrightnessEnable, applied to the colour-temperature
        /// slider.
        /// </summary>
        private void SetColorTempEnable(bool isEnable)
        {
            if (!isInitialized)
            {
                return;
            }
            if (!isEnable)
            {
                CurrentSettings.ColorTemp = ColorTempSlider.Value;
                ColorTempSlider.Value = 0.0;
            }
            else
            {
                ColorTempSlider.Value = CurrentSettings.ColorTemp;
            }
            ColorTempLabel.IsEnabled = isEnable;
            ColorTempSlider.IsEnabled = isEnable;
            ColorTempValue.IsEnabled = isEnable;


        }

        /// <summary>
        /// Enables or disables all five effect radios; does nothing before initialization.
        /// </summary>
        private void SetEffectEnable(bool isEnable)
        {
            if (!isInitialized)
            {
                return;
            }
            AuraEffectStatic.IsEnabled = isEnable;
            AuraEffectBreathing.IsEnabled = isEnable;
            AuraEffectStrobing.IsEnabled = isEnable;
            AuraEffectCycle.IsEnabled = isEnable;
            AuraEffectDark.IsEnabled = isEnable;
        }

        /// <summary>
        /// Same as EnableAuraColor, but guarded by isInitialized.
        /// </summary>
        private void SetStaticColorEnable(bool isEnable)
        {
            if (!isInitialized)
            {
                return;
            }
            Color1.IsEnabled = isEnable;
            Color2.IsEnabled = isEnable;
            Color3.IsEnabled = isEnable;
            Color4.IsEnabled = isEnable;
            Color5.IsEnabled = isEnable;
            Color6.IsEnabled = isEnable;
            Color7.IsEnabled = isEnable;
            Color8.IsEnabled = isEnable;
            Color9.IsEnabled = isEnable;
            ColorCustom.IsEnabled = isEnable;


        }

        /// <summary>
        /// Disabling stashes the value in CurrentSettings.ColorR and zeros the slider. Enabling
        /// does not restore a value; the colour comes back through EnableAuraSliders or
        /// ApplyPresetMode.
        /// </summary>
        private void SetColorREnable(bool isEnable)
        {
            if (!isInitialized)
            {
                return;
            }
            if (!isEnable)
            {
                CurrentSettings.ColorR = ColorSliderR.Value;
                ColorSliderR.Value = 0.0;
            }
            ColorRLabel.IsEnabled = isEnable;
            ColorSliderR.IsEnabled = isEnable;
            ColorRValue.IsEnabled = isEnable;
        }

        /// <summary>
        /// Green counterpart of SetColorREnable, stashing into CurrentSettings.ColorG.
        /// </summary>
        private void SetColorGEnable(bool isEnable)
        {
            if (!isInitialized)
            {
                return;
            }
            if (!isEnable)
            {
                CurrentSettings.ColorG = ColorSliderG.Value;
                ColorSliderG.Value = 0.0;
            }
            ColorGLabel.IsEnabled = isEnable;
            ColorSliderG.IsEnabled = isEnable;
            ColorGValue.IsEnabled = isEnable;
        }

        /// <summary>
        /// Blue counterpart of SetColorREnable, stashing into CurrentSettings.ColorB.
        /// </summary>
        private void SetColorBEnable(bool isEnable)
        {
            if (!isInitialized)
            {
                return;
            }
            if (!isEnable)
            {
                CurrentSettings.ColorB = ColorSliderB.Value;
                ColorSliderB.Value = 0.0;
            }
            ColorBLabel.IsEnabled = isEnable;
            ColorSliderB.IsEnabled = isEnable;
            ColorBValue.IsEnabled = isEnable;
        }
        
        
        /// <summary>
        /// Records the checkbox state, as it stands when this handler runs, into the live entry and
        /// saves the file.
        /// </summary>
        private void ScreenLightCB_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!isInitialized)
            {
                return;
            }
            PresetMode mode = GetModeSetting(currentModeId);
            if ((bool)ScreenLightCB.IsChecked)
            {
                mode.IsLightON = true;
            }
            else
            {
                mode.IsLightON = false;
            }
            PresetMode.SaveDeviceSettings(deviceList, serialNumber);
        }
        
        /// <summary>
        /// Maps the clicked radio to its effect by reference and saves it into the live entry; the
        /// entry's colour is left as it is.
        /// </summary>
        private void AuraEffect_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!isInitialized)
            {
                return;
            }
            RadioButton radioButton = sender as RadioButton;
            PresetMode mode = GetModeSetting(currentModeId);
            if (radioButton == AuraEffectStatic)
            {
                mode.AruaEffect = AuraEffectId.Static;
            }
            else if (radioButton == AuraEffectBreathing)
            {
                mode.AruaEffect = AuraEffectId.Breathing;
            }
            else if (radioButton == AuraEffectStrobing)
            {
                mode.AruaEffect = AuraEffectId.Strobing;
            }
            else if (radioButton == AuraEffectCycle)
            {
                mode.AruaEffect = AuraEffectId.Cycle;
            }
            else if (radioButton == AuraEffectDark)
            {
                mode.AruaEffect = AuraEffectId.Dark;
            }
            PresetMode.SaveDeviceSettings(deviceList, serialNumber);
        }
        
        /// <summary>
        /// Saves the clicked swatch's colour into the live entry and the file. Unlike
        /// AuraDefaultColor_Checked, it has no Cycle check, and it needs the same SolidColorBrush
        /// background.
        /// </summary>
        private void AuraColor_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!isInitialized)
            {
                return;
            }
            var brush = (sender as RadioButton).Background as SolidColorBrush;
            Color color = brush.Color;
            PresetMode mode = GetModeSetting(currentModeId);
            mode.AuraR = color.R;
            mode.AuraG = color.G;
            mode.AuraB = color.B;
            PresetMode.SaveDeviceSettings(deviceList, serialNumber);            
        }

        /// <summary>
        /// Saves the current slider colour into the live entry and the file when a slider is
        /// released.
        /// </summary>
        private void AuraRGB_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!isInitialized)
            {
                return;
            }
            PresetMode mode = GetModeSetting(currentModeId);
            mode.AuraR = ColorSliderR.Value;
            mode.AuraG = ColorSliderG.Value;
            mode.AuraB = ColorSliderB.Value;
            PresetMode.SaveDeviceSettings(deviceList, serialNumber);
        }

        /// <summary>
        /// Plain snapshot of one mode's values, used for CurrentSettings, PreviousSettings and
        /// ModeSavedSettings.
        /// </summary>
        public class UserSettings
        {
            public PresetModeId Id;
            public bool IsLightOn;
            public double Brightness;
            public double ColorTemp;
            public AuraEffectId EffectId;
            public double ColorR;
            public double ColorG;
            public double ColorB;
        }
        
        /// <summary>
        /// Root object of modes.json, holding one device's serial number, its current mode and all
        /// sixteen mode entries. With the default serializer options used here, the enum values are
        /// written as numbers.
        /// </summary>
        public class DeviceSettings
        {
            [JsonPropertyName("SerialNumber")]
            public string SerialNumber { get; set; }

            [JsonPropertyName("CurrentMode")]
            public PresetModeId CurrentMode { get; set; }
            
            [JsonPropertyName("LightData")]
            public List<PresetMode> LightData { get; set; }
            /// <summary>
            /// Ensures that a newly built instance always has an empty, non-null mode list.
            /// </summary>
            public DeviceSettings()
            {
                LightData = new List<PresetMode>();
            }
        }


        /// <summary>
        /// One mode entry as stored in modes.json. There are no JsonPropertyName attributes, so the
        /// property names, including AruaEffect, are the JSON keys, and renaming one changes the
        /// file format. The constructor's parameter names match these properties, which lets
        /// System.Text.Json build entries through it.
        /// </summary>
        public class PresetMode
        {
            public PresetModeId ModeId { get; set; }
            public string ModeName { get; set; }
            public bool IsLightON { get; set; }
            public double Brightness { get; set; }
            public double ColorTemp { get; set; }
            public double AuraR { get; set; }
            public double AuraG { get; set; }
            public double AuraB { get; set; }
            public AuraEffectId AruaEffect { get; set; }

            public PresetMode( PresetModeId modeId, string modeName, bool isLightON, double brightness, 
                               double colorTemp, double auraR, double auraG, double auraB, AuraEffectId aruaEffect )
            {
                ModeId = modeId;
                ModeName = modeName;
                IsLightON = isLightON;
                Brightness = brightness;
                ColorTemp = colorTemp;
                AruaEffect = aruaEffect;
                AuraR = auraR;
                AuraG = auraG;
                AuraB = auraB;
            }

            /// <summary>
            /// The settings live at the ProgramData path plus Device\&lt;serial&gt;\modes.json; for
            /// serial "S9", that is Device\S9\modes.json under it. The directory is created if
            /// missing, and errors are only logged. If that file is missing but the same file
            /// exists under the executable's folder, it is copied over. The target path is returned
            /// whether or not the file exists, and this runs on every load and save.
            /// </summary>
            private static string GetPresetModesFilePath(string sn)
            {
                string filePath_2_0 = $"{System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location)}\\{"Device"}\\{sn}";
                string filePath_2_1 = $"{filePath_2_0}\\modes.json";
                string filePath_2_2 = Path.Combine(CommonPathProvider.DWCInProgramDataFolderPath, "Device", sn);
                string getFilePath = Path.Combine(filePath_2_2, "modes.json");

                if (!Directory.Exists(filePath_2_2))
                {
                    try
                    {
                        Directory.CreateDirectory(filePath_2_2);
                    }
                    catch (Exception ex)
                    {
                        Log.Error("[DisplayWidgetCenter::GetPresetModesFilePath] CreateDirectory Error: " + ex.ToString());
                    }
                }
                if (File.Exists(getFilePath))
                {
                    return getFilePath;
                }
                if (File.Exists(filePath_2_1))
                {
                    try
                    {
                        File.Copy(filePath_2_1, getFilePath, true);
                    }
                    catch (Exception ex)
                    {
                        Log.Error("[DisplayWidgetCenter::GetPresetModesFilePath] Copy Error: " + ex.ToString());
                    }
                }
                return (getFilePath);
            }

            /// <summary>
            /// Sixteen entries: eight live modes, then their eight _Default twins with identical
            /// values, in enum order. Every entry starts with the light on, and the Cycle and Dark
            /// entries start with colour 0,0,0.
            /// </summary>
            private static List<PresetMode> GetDefaultPresetModes()
            {
                return new List<PresetMode>
                {
                    new PresetMode(PresetModeId.Reading,    "Reading",   true, 90, 5500,     0,      0,      0, AuraEffectId.Dark ),
                    new PresetMode(PresetModeId.Gaming,     "Gaming",    true, 20, 5000,     255,    0,      0, AuraEffectId.Static ),
                    new PresetMode(PresetModeId.Night,      "Night",     true, 10, 2700,     0,      0,      0, AuraEffectId.Dark ),
                    new PresetMode(PresetModeId.Movie,      "Movie",     true, 30, 4000,     0,      0,      0, AuraEffectId.Dark ),
                    new PresetMode(PresetModeId.Music,      "Music",     true, 30, 4000,     255,    0,    255, AuraEffectId.Breathing ),
                    new PresetMode(PresetModeId.User1,      "User1",     true, 60, 5000,     0,      0,      0, AuraEffectId.Cycle ),
                    new PresetMode(PresetModeId.User2,      "User2",     true, 60, 5000,     0,      0,      0, AuraEffectId.Cycle ),
                    new PresetMode(PresetModeId.Off,        "Off",       true, 0,  5000,     0,      0,      0, AuraEffectId.Dark ),

                    new PresetMode(PresetModeId.Reading_Default,    "Reading_Default",   true, 90, 5500,     0,      0,      0, AuraEffectId.Dark ),
                    new PresetMode(PresetModeId.Gaming_Default,     "Gaming_Default",    true, 20, 5000,     255,    0,      0, AuraEffectId.Static ),
                    new PresetMode(PresetModeId.Night_Default,      "Night_Default",     true, 10, 2700,     0,      0,      0, AuraEffectId.Dark ),
                    new PresetMode(PresetModeId.Movie_Default,      "Movie_Default",     true, 30, 4000,     0,      0,      0, AuraEffectId.Dark ),
                    new PresetMode(PresetModeId.Music_Default,      "Music_Default",     true, 30, 4000,     255,    0,    255, AuraEffectId.Breathing ),
                    new PresetMode(PresetModeId.User1_Default,      "User1_Default",     true, 60, 5000,     0,      0,      0, AuraEffectId.Cycle ),
                    new PresetMode(PresetModeId.User2_Default,      "User2_Default",     true, 60, 5000,     0,      0,      0, AuraEffectId.Cycle ),
                    new PresetMode(PresetModeId.Off_Default,        "Off_Default",       true, 0,  5000,     0,      0,      0, AuraEffectId.Dark )
                };
            }


            /// <summary>
            /// Writes a fresh default file and returns the new settings even if the write failed,
            /// because SaveDeviceSettings only logs its errors.
            /// </summary>
            private static DeviceSettings CreatePresetModesFile(string sn, PresetModeId currentModeName = PresetModeId.Reading)
            {
                var defaultModes = GetDefaultPresetModes();
                DeviceSettings Settings = new DeviceSettings
                {
                    SerialNumber = sn, 
                    CurrentMode = currentModeName, 
                    LightData = defaultModes
                };
                SaveDeviceSettings(Settings, sn);
                Log.Information("[DisplayWidgetCenter::CreatePresetModesFile] Create new configuration file:  " + GetPresetModesFilePath(sn));
                return (Settings);
            }

            /// <summary>
            /// Loads one device's settings. A missing file is replaced by defaults. A file that is
            /// not the current object format is read as a bare array of entries and rewritten with
            /// CurrentMode Reading. If neither format parses, or any other exception occurs, the
            /// file is overwritten with defaults. A file containing only the JSON value null
            /// deserializes to null, which is returned as is.
            /// </summary>
            public static DeviceSettings LoadPresetModes(string sn)
            {
                DeviceSettings settings = null;
                string filePath = GetPresetModesFilePath(sn);
                string jsonString = null;
                try
                {

                    if (!File.Exists(filePath))
                    {
                        return CreatePresetModesFile(sn);
                    }


                    jsonString = File.ReadAllText(filePath);
                    try
                    {

                        // An object that parses but lacks some keys keeps the defaults for them:
                        // CurrentMode Reading and an empty LightData.
                        settings = JsonSerializer.Deserialize<DeviceSettings>(jsonString);
                    }
                    catch (JsonException newFormatEx)
                    {

                        Log.Information("[DisplayWidgetCenter::LoadPresetModes] Failed to load new format: " + newFormatEx.ToString());
                        try
                        {

                            var oldSettings = JsonSerializer.Deserialize<List<PresetMode>>(jsonString);

                            settings = new DeviceSettings
                            {
                                SerialNumber = sn,
                                CurrentMode = PresetModeId.Reading, 
                                LightData = oldSettings
                            };
                            SaveDeviceSettings(settings, sn);
                            Console.WriteLine("[DisplayWidgetCenter::LoadPresetModes] JSON file has been converted to the new format and saved");
                        }
                        catch (JsonException oldFormatEx)
                        {

                            Log.Error("[DisplayWidgetCenter::LoadPresetModes] Unable to parse JSON file in any format (new or old): " + oldFormatEx.ToString());
                            settings = CreatePresetModesFile(sn);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Error("[DisplayWidgetCenter::LoadPresetModes] A general error occurred while loading or parsing a JSON file.: " + ex.ToString());
                    settings = CreatePresetModesFile(sn);
                }

                return settings;
            }
            
            /// <summary>
            /// Serializes the settings as indented JSON and replaces the whole file. Failures are
            /// logged and not thrown, so callers carry on as if the save had succeeded.
            /// </summary>
            public static void SaveDeviceSettings(DeviceSettings settings, string sn)
            {
                string filePath = GetPresetModesFilePath(sn);
                try
                {
                    var options = new JsonSerializerOptions { WriteIndented = true };
                    string json = JsonSerializer.Serialize(settings, options);
                    File.WriteAllText(filePath, json);
                }
                catch (Exception ex)
                {
                    Log.Error("[DisplayWidgetCenter::LoadPresetModes] Error: " + ex.ToString());
                }
            }

        }

    }
}
