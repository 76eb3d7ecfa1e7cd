/*
 * Drives a WPF page that sets a screen light bar over HID. It keeps per-device presets in a JSON
 * file, shows the chosen preset in sliders and radio buttons, and sends every change to the
 * device. SetPresentDevice loads the presets and applies the stored mode, then sets a static flag;
 * until that flag is set, the UI event handlers do nothing. Three UserSettings snapshots work
 * alongside the preset objects. Unsaved edits are tracked by isSettingsChanged, and when the user
 * switches preset with edits pending, a dialog decides whether to discard them or keep the old
 * preset. Event handlers are detached around programmatic slider and radio changes, so those
 * changes neither reach the device twice nor mark the page as edited.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ScreenLightBar;
using MonitorInfo;
using Serilog;
using System.Threading;
using System.Windows.Controls.Primitives;
using static ScreenLightBar.ScreenLightBarHid;
using System.Reflection;
using System.IO;
using System.Text.Json;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Interaction logic for LightBarLightingPage.xaml
    /// </summary>
    public partial class LightBarLightingPage : BasePage
    {
        /// <summary>
        /// Shared by every instance of the page. It stays false until the first SetPresentDevice
        /// completes, and the handlers and Set*Enable helpers return at once while it is false.
        /// </summary>
        private static bool isInitialized = false;

        #region variables

        /// <summary>
        /// Set by any slider, checkbox or effect edit. It is cleared by ApplyPresetMode, Save,
        /// Reset and app sync, and while it is true a preset switch opens the confirmation dialog.
        /// </summary>
        private bool isSettingsChanged = false;

        private static readonly string TAG = "LightBarEffectPage";

        /// <summary>
        /// Used only to send the click, select and save count events.
        /// </summary>
        private AppEvent appEvent = new AppEvent();

        /// <summary>
        /// Persists UserVariables (such as ULBMode and UAuraMode) after a save or an app sync.
        /// </summary>
        private UserConfigClass userConfigClass = new UserConfigClass();

        /// <summary>
        /// Serial of the device in use, passed to every HID call and used to name the folder that
        /// holds modes.json; it is set only by SetPresentDevice.
        /// </summary>
        private string serialNum = "";

        private MainWindow mainWindow;

        /// <summary>
        /// Sixteen presets: the editable ones at ids 0–7 and their factory copies at the same id
        /// plus 8.
        /// </summary>
        List<PresetMode> modeList;
        /// <summary>
        /// Preset shown on the page; SyncUISettingsToModeSettings and the reset path write into the
        /// entry with this id.
        /// </summary>
        private PresetModeId currentModeId;
        /// <summary>
        /// Effect of the checked effect radio, refreshed in AuraEffect_Checked and ApplyPresetMode.
        /// </summary>
        private AuraEffectId currentEffectId;
        /// <summary>
        /// Effect that was active before the latest effect change. SetAuraSettingsByMode compares
        /// against it to decide whether the colour controls must be toggled.
        /// </summary>
        private AuraEffectId previousEffectId;

        /// <summary>
        /// Slider colour taken by isBackRGBValue(true) whenever a colour effect becomes active.
        /// </summary>
        private double previousR;
        private double previousG;
        private double previousB;

        /// <summary>
        /// Set only when app-sync code 32 turns the light off and cleared on code 31, so null means
        /// there is nothing to restore.
        /// </summary>
        private AuraEffectId? lightoffBackupId;
        /// <summary>
        /// Effect active when the aura checkbox was unchecked; ResetEffect re-checks it. If it was
        /// never set it holds Static (0).
        /// </summary>
        private AuraEffectId auraOffEffectId;
        private double lightoffBackupR;
        private double lightoffBackupG;
        private double lightoffBackupB;

        /// <summary>
        /// One-shot flag: the next PresetMode_Checked clears it and returns, so radios re-checked
        /// during a rollback do not open the dialog again.
        /// </summary>
        private bool isDontAsk;

        /// <summary>
        /// Set when the colour sliders are zeroed for Cycle or Dark. lastR/G/B hold the colour they
        /// had, and EnableAuraSliders(true) puts that colour back once.
        /// </summary>
        private bool lastEffectWasCycle;
        private double lastR;
        private double lastG;
        private double lastB;

        /// <summary>
        /// Over-power latch: overdrainedBr and overdrainedRGB hold the brightness and R+G+B sum
        /// seen when the device first reported over-power.
        /// </summary>
        private bool overdrained;
        private double overdrainedBr;
        private double overdrainedRGB;

        /// <summary>
        /// Plain value holder used for the three snapshots below; it is never bound to the preset
        /// list.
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
        /// Brightness, colour temperature and RGB set aside when a control is disabled and its
        /// slider zeroed, so that re-enabling the control puts the value back.
        /// </summary>
        public UserSettings CurrentSettings = new UserSettings();

        /// <summary>
        /// UI state as last applied, filled by BackUpPreviousSettings and used when the user
        /// cancels a preset switch.
        /// </summary>
        public UserSettings PreviousSettings = new UserSettings();

        /// <summary>
        /// Preset state as last applied or saved. When the user confirms discarding edits,
        /// RollBackToSavedSettings copies it back into the preset.
        /// </summary>
        public UserSettings ModeSavedSettings = new UserSettings();

        /// <summary>
        /// Values are stored as numbers in modes.json and matched by the switch statements below,
        /// so renumbering breaks existing files.
        /// </summary>
        public enum AuraEffectId
        {
            Static = 0,
            Breathing = 1,
            Strobing = 2,
            Cycle = 3,
            Dark = 4
        }
        /// <summary>
        /// Each working preset has a factory copy exactly 8 higher (Night 2 → Night_Default 10),
        /// and GetModeBackupSetting relies on that offset.
        /// </summary>
        public enum PresetModeId
        {
            Reading = 0,
            Gaming = 1,
            Night = 2,
            Movie = 3,
            Music = 4,
            User1 = 5,
            User2 = 6,
            Off = 7,
            Reading_Default = 8,
            Gaming_Default = 9,
            Night_Default = 10,
            Movie_Default = 11,
            Music_Default = 12,
            User1_Default = 13,
            User2_Default = 14,
            Off_Default = 15
        }
        /// <summary>
        /// Preset record serialized to modes.json. Because it has no parameterless constructor,
        /// System.Text.Json builds it through this constructor and matches parameter names to
        /// properties ignoring case, so each parameter must keep its property's name (including
        /// AruaEffect/aruaEffect).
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

            public PresetMode(PresetModeId modeId, string modeName, bool isLightON, double brightness, double colorTemp, double auraR, double auraG, double auraB, AuraEffectId aruaEffect)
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
            /// Builds &lt;entry assembly folder&gt;\Device\&lt;serial&gt;\modes.json and creates
            /// the folder when it does not exist yet. The file itself is not created here.
            /// </summary>
            private static string GetPresetModesFilePath(string serialNum)
            {
                string deviceFolder = string.Format("{0}\\{1}\\{2}", Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "Device", serialNum);
                string modeFilePath = string.Format("{0}\\{1}", deviceFolder, "modes.json");
                if (!Directory.Exists(deviceFolder))
                {
                    Directory.CreateDirectory(deviceFolder);
                }
                return modeFilePath;
            }

            /// <summary>
            /// Writes the sixteen factory presets to disk; working and default entries start
            /// identical. The Off preset is marked light on with brightness 0.
            /// </summary>
            private static List<PresetMode> CreatePresetModesFile(string serialNum)
            {
                List<PresetMode> modeList = new List<PresetMode>
                {
                    new PresetMode(PresetModeId.Reading, "Reading", true, 90, 5500, 0,0,0, AuraEffectId.Dark),
                    new PresetMode(PresetModeId.Gaming, "Gaming", true, 20, 5000, 255,0,0, AuraEffectId.Static),
                    new PresetMode(PresetModeId.Night, "Night", true, 10, 2700, 0,0,0, AuraEffectId.Dark),
                    new PresetMode(PresetModeId.Movie, "Movie", true, 30, 4000, 0,0,0, AuraEffectId.Dark),
                    new PresetMode(PresetModeId.Music, "Music", true, 30, 4000, 255,0,255, AuraEffectId.Breathing),
                    new PresetMode(PresetModeId.User1, "User1", true, 60, 5000, 0,0,0, AuraEffectId.Cycle),
                    new PresetMode(PresetModeId.User2, "User2", true, 60, 5000, 0,0,0, AuraEffectId.Cycle),
                    new PresetMode(PresetModeId.Off, "Off", true, 0, 5000, 0,0,0, AuraEffectId.Dark),
                    new PresetMode(PresetModeId.Reading_Default, "Reading_Default", true, 90, 5500, 0,0,0, AuraEffectId.Dark),
                    new PresetMode(PresetModeId.Gaming_Default, "Gaming_Default", true, 20, 5000, 255,0,0, AuraEffectId.Static),
                    new PresetMode(PresetModeId.Night_Default, "Night_Default", true, 10, 2700, 0,0,0, AuraEffectId.Dark),
                    new PresetMode(PresetModeId.Movie_Default, "Movie_Default", true, 30, 4000, 0,0,0, AuraEffectId.Dark),
                    new PresetMode(PresetModeId.Music_Default, "Music_Default", true, 30, 4000, 255,0,255, AuraEffectId.Breathing),
                    new PresetMode(PresetModeId.User1_Default, "User1_Default", true, 60, 5000, 0,0,0, AuraEffectId.Cycle),
                    new PresetMode(PresetModeId.User2_Default, "User2_Default", true, 60, 5000, 0,0,0, AuraEffectId.Cycle),
                    new PresetMode(PresetModeId.Off_Default, "Off_Default", true, 0, 5000, 0,0,0, AuraEffectId.Dark),
                };
                // Writing first lets LoadPresetModes read the new file back through the same path
                // as an existing one.
                SavePresetModes(modeList, serialNum);
                return modeList;
            }

            /// <summary>
            /// Returns the presets for one device, creating the file on first use. Any I/O or JSON
            /// error is logged and the method returns an empty list, so later id lookups find
            /// nothing.
            /// </summary>
            public static List<PresetMode> LoadPresetModes(string serialNum)
            {
                List<PresetMode> modeList = new List<PresetMode>();
                try
                {
                    string modeFilePath = GetPresetModesFilePath(serialNum);
                    if (!File.Exists(modeFilePath))
                    {
                        CreatePresetModesFile(serialNum);
                    }
                    // The list is always taken from the file, including right after
                    // CreatePresetModesFile, so the default set goes through one JSON round trip.
                    modeList = JsonSerializer.Deserialize<List<PresetMode>>(File.ReadAllText(modeFilePath));
                }
                catch (Exception ex)
                {
                    Log.Error(@"[DisplayWidgetCenter::LoadPresetModes] Error: " + ex.ToString());
                }
                return modeList;
            }

            /// <summary>
            /// Overwrites the whole file with the given list. Errors are logged and swallowed, so
            /// the caller cannot tell whether the save happened.
            /// </summary>
            public static void SavePresetModes(List<PresetMode> modeList, string serialNum)
            {
                var file = GetPresetModesFilePath(serialNum);
                try
                {
                    var jsonString = JsonSerializer.Serialize(modeList);
                    File.WriteAllText(file, jsonString);
                }
                catch (Exception ex)
                {
                    Log.Error(@"[DisplayWidgetCenter::LoadPresetModes] Error: " + ex.ToString());
                }
            }
        }

        /// <summary>
        /// The main window supplies the size for the confirmation dialog and the IsFirstInit flag
        /// checked before sending select events.
        /// </summary>
        public LightBarLightingPage(MainWindow mainWin)
        {
            mainWindow = mainWin;
            this.InitializeComponent();
        }
        #endregion

        #region common
        /// <summary>
        /// Rebuilds the light bar name, serial and device lists from the HID enumeration and
        /// returns the name list. For each device found, one entry is added to each
        /// DisplayVariables and DeviceInfo list, so entries added in one call share an index across
        /// those lists.
        /// </summary>
        public IList<String> EnumLightBarDevice()
        {
            /* Enumeration devices */
            ScreenLightBarDevice[] hidDevices;
            hidDevices = ScreenLightBarHid.EnumDevices(2821, 6856);

            // Only these three lists are cleared; the DisplayVariables and DeviceInfo lists below
            // are appended to.
            LightBarVariables.HIDDevices.Clear();
            LightBarVariables.LightBarNameList.Clear();
            LightBarVariables.LightBarSNList.Clear();

            // numbers device founded
            for (int i = 0; i < hidDevices.Length; i++)
            {
                Log.Information(@"[DisplayWidgetCenter::call] hidDevices:  " + hidDevices[i].ModelName.ToString());
                Log.Information(@"[DisplayWidgetCenter::call] SerialNumber:  " + hidDevices[i].SerialNumber.ToString());

                LightBarVariables.HIDDevices.Add(hidDevices[i]);
                LightBarVariables.LightBarNameList.Add(hidDevices[i].ModelName);
                LightBarVariables.LightBarSNList.Add(hidDevices[i].SerialNumber);

                // A light bar has no monitor handle or screen index, so IntPtr.Zero and null are
                // stored to keep the positions aligned with its name and serial.
                DisplayVariables.CrosshairTypeList.Add(false);
                DisplayVariables.SRGBTypeList.Add(false);

                DeviceInfo.DeviseType.Add(DeviseType.USB);
                DeviceInfo.PhysicalMonitorHandles.Add(IntPtr.Zero);
                DeviceInfo.ModelName.Add(hidDevices[i].ModelName);
                DeviceInfo.SerialNumber.Add(hidDevices[i].SerialNumber);
                DeviceInfo.ScreenIndex.Add(null);
            }

            return LightBarVariables.LightBarNameList;
        }

        /// <summary>
        /// The index must come from the most recent EnumLightBarDevice, whose name and serial lists
        /// are filled in the same order.
        /// </summary>
        public string GetLightBarSN(int index)
        {
            return LightBarVariables.LightBarSNList[index];
        }

        /// <summary>
        /// Selects a device and brings the page to its stored state. Load presets, check the
        /// configured radio, apply the stored aura mode to UI and device, snapshot it as saved,
        /// then publish brightness. On the first call isInitialized is false during all of this, so
        /// the radio checks do not run PresetMode_Checked.
        /// </summary>
        public void SetPresentDevice(String serialNumber)
        {
            serialNum = serialNumber;
            modeList = PresetMode.LoadPresetModes(serialNum);
            // Checks the radio from ULBMode; the next line then checks the radio from UAuraMode,
            // which wins if the two differ.
            SetModeByUserConfig();
            LoadInitialAuraMode(UserVariables.UAuraMode);
            // The applied preset becomes the baseline that a confirmed discard rolls back to.
            IDBackUpSavedSettings(currentModeId);
            SyncLightBarBrightness();

            // Setting the flag last keeps the programmatic changes above from counting as user
            // edits.
            isInitialized = true;
        }

        /// <summary>
        /// Shows the preset saved as ULBMode in user config by checking its radio only; no settings
        /// are applied here.
        /// </summary>
        private void SetModeByUserConfig()
        {
            SetModeByModeId(UserVariables.ULBMode);
        }

        /// <summary>
        /// Checks the radio for a working preset. Off and the *_Default ids fall to User1.
        /// </summary>
        private void SetModeByModeId(PresetModeId modeId)
        {
            switch (modeId)
            {
                case PresetModeId.Reading:
                    Reading.IsChecked = true;
                    break;
                case PresetModeId.Gaming:
                    Gaming.IsChecked = true;
                    break;
                case PresetModeId.Night:
                    Night.IsChecked = true;
                    break;
                case PresetModeId.Movie:
                    Movie.IsChecked = true;
                    break;
                case PresetModeId.Music:
                    Music.IsChecked = true;
                    break;
                case PresetModeId.User1:
                    User1.IsChecked = true;
                    break;
                case PresetModeId.User2:
                    User2.IsChecked = true;
                    break;
                default:
                    User1.IsChecked = true;
                    break;
            }
        }

        /// <summary>
        /// Linear search by id, returning the live object in modeList, so changes to it are stored
        /// in memory until SavePresetModes writes them. It returns null when no entry matches.
        /// </summary>
        private PresetMode GetModeSetting(PresetModeId modeId)
        {
            foreach (PresetMode mode in modeList)
            {
                if (mode.ModeId == modeId)
                {
                    return mode;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the factory copy of a working preset.
        /// </summary>
        private PresetMode GetModeBackupSetting(PresetModeId modeId)
        {
            // Night (2) → 10 (Night_Default). A *_Default id gives 16 or more, which no entry has,
            // so the result is null.
            PresetModeId backupModeId = modeId + 8;
            foreach (PresetMode mode in modeList)
            {
                if (mode.ModeId == backupModeId)
                {
                    return mode;
                }
            }
            return null;
        }

        /// <summary>
        /// Publishes the slider brightness in the shared LightBarVariables; when the screen light
        /// is off the slider, and so this value, is 0.
        /// </summary>
        public void SyncLightBarBrightness()
        {
            LightBarVariables.LightBarBrightness = BrightnessSlider.Value;
        }

        /// <summary>
        /// Applies a mode code received from outside the UI thread. The work runs synchronously on
        /// the dispatcher, so the caller waits until the UI and the file are updated. Codes 24–30
        /// pick a preset, 31 and 32 switch the light on and off, and other codes only re-save the
        /// current state.
        /// </summary>
        public void SetModeByAppSync(UInt32 mode)
        {
            // Cleared before the radio is checked so PresetMode_Checked sees no pending edits and
            // switches without opening the dialog.
            isSettingsChanged = false;
            System.Action method = () =>
            {

                switch (mode)
                {
                    case 24: // reading
                        Reading.IsChecked = true;
                        break;
                    case 25: // gaming
                        Gaming.IsChecked = true;
                        break;
                    case 26: // night
                        Night.IsChecked = true;
                        break;
                    case 27: // movie
                        Movie.IsChecked = true;
                        break;
                    case 28: // music
                        Music.IsChecked = true;
                        break;
                    case 29: // user 1
                        User1.IsChecked = true;
                        break;
                    case 30: // user 2
                        User2.IsChecked = true;
                        break;
                    case 31: // sw light on
                        ScreenLightCB.IsChecked = true;
                        // Only a light-off seen in this run left a backup; it is used once, so the stored
                        // effect and colour stand otherwise (e.g. after a restart).
                        if (lightoffBackupId.HasValue)
                            SetBackToPreAuraMode(lightoffBackupId.Value);
                        lightoffBackupId = null;
                        break;
                    case 32: // sw light off
                        // The effect and RGB slider values are kept before switching to Dark so a
                        // later code 31 can put them back.
                        lightoffBackupId = currentEffectId;
                        lightoffBackupR = ColorSliderR.Value;
                        lightoffBackupG = ColorSliderG.Value;
                        lightoffBackupB = ColorSliderB.Value;
                        ScreenLightCB.IsChecked = false;
                        AuraEffectDark.IsChecked = true;
                        // Light-off is only applied and shown: the stored preset keeps its
                        // effect and colour, so they survive a restart.
                        return;
                }
                // A synced preset or light-on is written into the current preset and persisted
                // immediately.
                SyncUISettingsToModeSettings();
                PresetMode.SavePresetModes(modeList, serialNum);
                userConfigClass.SaveUserVariablesToUserConfig();

            };
            // Invoke blocks until the lambda has run, so SetModeByAppSync returns only after the
            // save.
            Dispatcher.Invoke(method);
        }

        /// <summary>
        /// Re-checks the effect kept at light-off. Checking a radio runs AuraEffect_Checked, which
        /// sends the effect to the device. The colour saved at light-off goes back only for Static,
        /// Breathing and Strobing.
        /// </summary>
        private void SetBackToPreAuraMode(AuraEffectId id)
        {
            bool auraIsDarkEffect = false;
            switch (id)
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
                    auraIsDarkEffect = true;
                    AuraEffectCycle.IsChecked = true;
                    break;
                case AuraEffectId.Dark:
                    auraIsDarkEffect = true;
                    AuraEffectDark.IsChecked = true;
                    break;
            }
            // Cycle and Dark have no user colour, so the sliders are left as the effect change set
            // them.
            if (auraIsDarkEffect)
            {
                return;
            }
            ColorSliderR.Value = lightoffBackupR;
            ColorSliderG.Value = lightoffBackupG;
            ColorSliderB.Value = lightoffBackupB;
        }

        /// <summary>
        /// Detaches the slider and effect handlers so the code can set values without sending HID
        /// commands or marking edits. Each call is paired with StartUiEventHandlers; attaching
        /// twice would run every handler twice per change.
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
        /// Re-attaches the handlers removed by StopUiEventHandlers.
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
        /// Same controls as SetStaticColorEnable, but it also works before isInitialized is set.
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
        /// Greys out the RGB sliders for Cycle or Dark and sets them to 0 with handlers detached,
        /// so the zeroing sends nothing to the device.
        /// </summary>
        private void DisableAuraSliders()
        {
            StopUiEventHandlers();
            // Set for Dark as well as Cycle, so the later EnableAuraSliders(true) restores the
            // colour after either effect.
            lastEffectWasCycle = true;
            // The colour is recorded only when leaving a colour effect, since after Cycle or Dark
            // the sliders already read 0 and would overwrite the kept colour.
            if (previousEffectId != AuraEffectId.Cycle && previousEffectId != AuraEffectId.Dark)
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

            // These zero values are what UpdateAuraHid and the save path read while Cycle or Dark
            // is active.
            ColorSliderR.Value = 0;
            ColorSliderG.Value = 0;
            ColorSliderB.Value = 0;

            ColorSliderR.Style = (System.Windows.Style)System.Windows.Application.Current.Resources["SliderStyleDisable"];
            ColorSliderG.Style = (System.Windows.Style)System.Windows.Application.Current.Resources["SliderStyleDisable"];
            ColorSliderB.Style = (System.Windows.Style)System.Windows.Application.Current.Resources["SliderStyleDisable"];

            StartUiEventHandlers();
        }

        /// <summary>
        /// Re-enables the RGB sliders with their coloured styles. With restore true, it also puts
        /// back the colour kept by DisableAuraSliders, once.
        /// </summary>
        private void EnableAuraSliders(bool restore)
        {
            StopUiEventHandlers();
            // ApplyPresetMode passes false because it loads the preset's own colour right after.
            if (lastEffectWasCycle && restore)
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

            ColorSliderR.Style = (System.Windows.Style)System.Windows.Application.Current.Resources["SliderStyleRed"];
            ColorSliderG.Style = (System.Windows.Style)System.Windows.Application.Current.Resources["SliderStyleGreen"];
            ColorSliderB.Style = (System.Windows.Style)System.Windows.Application.Current.Resources["SliderStyleBlue"];
            StartUiEventHandlers();
        }

        /// <summary>
        /// Maps a stored index to a preset, checks its radio and applies it. Indexes 0–6 match the
        /// PresetModeId values, e.g. 2 → Night; anything else falls back to Reading.
        /// </summary>
        private void LoadInitialAuraMode(int modeIndex)
        {
            switch (modeIndex)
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

            // Runs even when the radio was already checked, so the device always receives the
            // preset.
            ApplyPresetMode(currentModeId);
        }

        /// <summary>
        /// Copies every stored value from the factory copy into the working preset and applies it.
        /// The reset lives in memory only; modes.json keeps the old values until a save or an app
        /// sync.
        /// </summary>
        private void ResetPresetMode(PresetModeId modeId)
        {
            PresetMode mode = GetModeSetting(modeId);
            PresetMode backupMode = GetModeBackupSetting(modeId);

            LightBarVariables.LightBarMode = modeId;
            UserVariables.UAuraMode = (int)LightBarVariables.LightBarMode;

            // Both lookups must succeed; the id must be a working id 0–7.
            mode.IsLightON = backupMode.IsLightON;
            mode.Brightness = backupMode.Brightness;
            mode.ColorTemp = backupMode.ColorTemp;
            mode.AruaEffect = backupMode.AruaEffect;
            mode.AuraR = backupMode.AuraR;
            mode.AuraG = backupMode.AuraG;
            mode.AuraB = backupMode.AuraB;

            ApplyPresetMode(mode);
        }

        /// <summary>
        /// Records the mode in the shared variables and user config index, then applies the stored
        /// preset.
        /// </summary>
        private void ApplyPresetMode(PresetModeId modeId)
        {
            PresetMode mode = GetModeSetting(modeId);
            PresetMode backupMode = GetModeBackupSetting(modeId);

            LightBarVariables.LightBarMode = modeId;
            UserVariables.UAuraMode = (int)LightBarVariables.LightBarMode;
            ApplyPresetMode(mode);
        }

        /// <summary>
        /// Pushes one preset to the UI and the device. The effect controls are set first with
        /// handlers detached, then the light checkbox and brightness sliders, then the colour
        /// sliders. Only after that are the handlers re-attached and explicit HID updates sent, so
        /// the device gets each value once.
        /// </summary>
        private void ApplyPresetMode(PresetMode mode)
        {
            //set data first
            currentModeId = mode.ModeId;
            currentEffectId = mode.AruaEffect;

            // The enable/disable call reads previousEffectId to decide whether to record the
            // slider colour before zeroing it.
            if (currentEffectId == AuraEffectId.Cycle || currentEffectId == AuraEffectId.Dark)
            {
                DisableAuraSliders();
            }
            else
            {
                EnableAuraSliders(false);
            }

            // With handlers detached, checking the effect radio below does not run
            // AuraEffect_Checked, so previousEffectId is left alone.
            StopUiEventHandlers();
            if (mode.AruaEffect == AuraEffectId.Static)
            {
                AuraEffectStatic.IsChecked = true;
            }
            else if (mode.AruaEffect == AuraEffectId.Breathing)
            {
                AuraEffectBreathing.IsChecked = true;
            }
            else if (mode.AruaEffect == AuraEffectId.Strobing)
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
            // Before isInitialized is set, this call does nothing, because each Set*Enable helper
            // returns early.
            if (mode.AruaEffect == AuraEffectId.Cycle || mode.AruaEffect == AuraEffectId.Dark)
            {
                SetAuraColorSliderEnable(false);
            }
            else
            {
                SetAuraColorSliderEnable(true);
            }

            // Toggling ScreenLightCB runs Light_Checked/Unchecked, which restores or zeroes the
            // sliders from CurrentSettings. The lines that follow then set the preset's own
            // values.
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
                // The sliders show 0 while the light is off, but the preset's brightness and
                // colour temperature go into CurrentSettings so that turning the light back on
                // restores them.
                ScreenLightCB.IsChecked = false;
                BrightnessSlider.Value = 0;
                ColorTempSlider.Value = 0;
                CurrentSettings.Brightness = mode.Brightness;
                CurrentSettings.ColorTemp = mode.ColorTemp;
            }

            // The effect radio was set with handlers detached, so the marker under it is refreshed
            // here.
            SyncRedLineByEffect();
            ColorSliderR.Value = mode.AuraR;
            ColorSliderG.Value = mode.AuraG;
            ColorSliderB.Value = mode.AuraB;
            // Handlers are attached before the HID calls; the calls below are made directly and do
            // not depend on them.
            StartUiEventHandlers();
            // Snapshots the applied state as the state a cancelled switch returns to.
            IDBackUpPreviousSettings(currentModeId);

            // UpdateColorTempHid can also resend the aura effect when the colour is bright; the
            // next line sends it again either way.
            UpdateColorTempHid();
            UpdateAuraHid();
            SyncCustomColor();
            // Cleared last because the ScreenLightCB toggle above runs Light_Checked/Unchecked,
            // which set the flag.
            isSettingsChanged = false;
        }

        /// <summary>
        /// Toggles the swatches and all three RGB sliders together. Disabling stores each slider in
        /// CurrentSettings and zeroes it; enabling loads the stored values back. It does nothing
        /// before initialization.
        /// </summary>
        private void SetAuraColorSliderEnable(bool isEnable)
        {
            SetStaticColorEnable(isEnable);
            SetColorREnable(isEnable);
            SetColorGEnable(isEnable);
            SetColorBEnable(isEnable);
        }

        /// <summary>
        /// Snapshots the working preset with the given id as the saved baseline.
        /// </summary>
        private void IDBackUpSavedSettings(PresetModeId modeId)
        {
            PresetMode mode = GetModeSetting(modeId);
            BackUpSavedSettings(mode);
        }

        /// <summary>
        /// Copies the preset's stored values, not the sliders. Callers therefore sync the UI into
        /// the preset first when the two can differ.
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
        /// Undoes unsaved edits in memory by copying the saved snapshot back into the preset with
        /// the snapshot's id. It also arms isDontAsk so the next radio check passes without a
        /// prompt.
        /// </summary>
        private PresetMode RollBackToSavedSettings(PresetModeId modeId)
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
            return mode;
        }

        /// <summary>
        /// Takes a rollback snapshot for a cancelled preset switch.
        /// </summary>
        private void IDBackUpPreviousSettings(PresetModeId modeId)
        {
            PresetMode mode = GetModeSetting(modeId);
            BackUpPreviousSettings(mode);
        }

        /// <summary>
        /// Builds a mixed snapshot: brightness and colour temperature come from the preset object,
        /// while colour, effect and light state come from the current UI.
        /// </summary>
        private void BackUpPreviousSettings(PresetMode mode)
        {
            PreviousSettings.Id = mode.ModeId;
            PreviousSettings.Brightness = mode.Brightness;
            PreviousSettings.ColorTemp = mode.ColorTemp;
            // Slider values are used because edits to the RGB sliders are not written into the
            // preset until a sync or save.
            PreviousSettings.ColorR = ColorSliderR.Value;
            PreviousSettings.ColorG = ColorSliderG.Value;
            PreviousSettings.ColorB = ColorSliderB.Value;

            if (AuraEffectStatic.IsChecked == true)
            {
                PreviousSettings.EffectId = AuraEffectId.Static;
            }
            else if (AuraEffectBreathing.IsChecked == true)
            {
                PreviousSettings.EffectId = AuraEffectId.Breathing;
            }
            else if (AuraEffectStrobing.IsChecked == true)
            {
                PreviousSettings.EffectId = AuraEffectId.Strobing;
            }
            else if (AuraEffectCycle.IsChecked == true)
            {
                PreviousSettings.EffectId = AuraEffectId.Cycle;
            }
            else if (AuraEffectDark.IsChecked == true)
            {
                PreviousSettings.EffectId = AuraEffectId.Dark;
            }
            if (ScreenLightCB.IsChecked == true)
            {
                PreviousSettings.IsLightOn = true;
            }
            else
            {
                PreviousSettings.IsLightOn = false;
            }
        }

        /// <summary>
        /// Restores the previous snapshot into the preset and the effect and light controls, and
        /// arms isDontAsk. The radio and checkbox changes here run their handlers if attached,
        /// which can send HID commands.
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
            if (PreviousSettings.EffectId == AuraEffectId.Static)
            {
                AuraEffectStatic.IsChecked = true;
            }
            else if (PreviousSettings.EffectId == AuraEffectId.Breathing)
            {
                AuraEffectBreathing.IsChecked = true;
            }
            else if (PreviousSettings.EffectId == AuraEffectId.Strobing)
            {
                AuraEffectStrobing.IsChecked = true;

            }
            else if (PreviousSettings.EffectId == AuraEffectId.Cycle)
            {
                AuraEffectCycle.IsChecked = true;
            }
            else if (PreviousSettings.EffectId == AuraEffectId.Dark)
            {
                AuraEffectDark.IsChecked = true;
            }
            // Checking the box runs Light_Checked, which loads the brightness sliders from
            // CurrentSettings rather than from this snapshot.
            if (PreviousSettings.IsLightOn)
            {
                ScreenLightCB.IsChecked = true;
                mode.IsLightON = true;
            }
            else
            {
                ScreenLightCB.IsChecked = false;
                mode.IsLightON = false;
            }
            return mode;
        }

        /// <summary>
        /// Sends brightness and colour temperature to the device, unless over-power is active and
        /// the change raises the load.
        /// </summary>
        private void UpdateColorTempHid()
        {
            // A blocked update sends nothing, but the sliders keep their new values.
            if (IsIncreasingWhilePowerOverDrained())
            {
                return;
            }
            float lightness = 0f;
            float temperature = 0f;
            float smin = 1f;
            float smax = 1f;
            float outLightness = 0f;
            float outR = 0f;
            float outG = 0f;

            lightness = (float)BrightnessSlider.Value;
            temperature = (float)ColorTempSlider.Value;
            byte r = (byte)ColorSliderR.Value;
            byte g = (byte)ColorSliderG.Value;
            byte b = (byte)ColorSliderB.Value;
            // The threshold is checked on the sum of the truncated values: for example 40+20+10 =
            // 70 re-sends the aura effect first, while 30+20+10 = 60 does not.
            if (r + g + b > 63.75)
            {
                UpdateAuraHid();
            }
            // paired value with lightbar firmware
            lightness = 0.7f * lightness;
            // For example, a slider brightness of 90 is passed on as 63. ComputeCtValues fills
            // outR and outG, which are truncated to bytes for SetCtLight.
            ComputeCtValues(lightness, temperature, smin, smax, ref outLightness, ref outR, ref outG);

            SetCtLight(serialNum, (byte)outR, (byte)outG);
            // Reads the values back from the device; the result is not used here.
            GetCurrentCt();
        }

        /// <summary>
        /// Sends the checked effect and slider colour to the device. Each slider value is truncated
        /// to a byte, e.g. 127.9 → 127. When no effect radio is checked, only the read-back runs.
        /// </summary>
        private void UpdateAuraHid()
        {
            if (IsIncreasingWhilePowerOverDrained())
            {
                return;
            }
            byte r = (byte)ColorSliderR.Value;
            byte g = (byte)ColorSliderG.Value;
            byte b = (byte)ColorSliderB.Value;
            if (AuraEffectStatic.IsChecked == true)
            {
                SetEffectStatic(serialNum, r, g, b);
            }
            else if (AuraEffectBreathing.IsChecked == true)
            {
                SetEffectBreath(serialNum, r, g, b);
            }
            else if (AuraEffectStrobing.IsChecked == true)
            {
                SetEffectStrobe(serialNum, r, g, b);
            }
            else if (AuraEffectCycle.IsChecked == true)
            {
                SetEffectCycle(serialNum);
            }
            else if (AuraEffectDark.IsChecked == true)
            {
                // Dark is sent as a static effect with colour 0,0,0.
                SetEffectStatic(serialNum, 0, 0, 0);
            }

            GetCurrentRGB();

        }

        /// <summary>
        /// Decides whether a HID update must be held back because the device reports over-power.
        /// The first time it sees over-power, it records the current R+G+B sum and brightness and
        /// blocks. After that, it lets an update through only if the sum or the brightness is below
        /// what was recorded.
        /// </summary>
        private bool IsIncreasingWhilePowerOverDrained()
        {
            byte value = 0;
            // A nonzero state means over-power; 0 clears the latch below.
            GetOverPowerState(serialNum, out value);
            if (value > 0)
            {
                // Example: at detection R+G+B = 600 and brightness 80, so this update is blocked.
                // Later, 550 with brightness 80 passes; 600 with 85 is blocked; 620 with 70 passes
                // because brightness dropped.
                if (!overdrained)
                {
                    overdrained = true;
                    overdrainedRGB = ColorSliderR.Value + ColorSliderG.Value + ColorSliderB.Value;
                    overdrainedBr = BrightnessSlider.Value;
                    return true;
                }
                else
                {
                    // The recorded values are not lowered when an update passes, so after dropping
                    // to 550 a rise to 590 still passes.
                    if (ColorSliderR.Value + ColorSliderG.Value + ColorSliderB.Value < overdrainedRGB)
                    {
                        return false;
                    }
                    if (BrightnessSlider.Value < overdrainedBr)
                    {
                        return false;
                    }
                    return true;
                }
            }
            else
            {
                // Once the device clears the state, the next over-power report starts a new latch
                // with fresh values.
                overdrained = false;
                overdrainedRGB = 0;
                overdrainedBr = 0;
                return false;
            }
        }

        /// <summary>
        /// Reads the colour temperature back from the device; the values stay local.
        /// </summary>
        private void GetCurrentCt()
        {
            byte r = 0;
            byte g = 0;
            GetCtLight(serialNum, out r, out g);
        }

        private void GetCurrentRGB()
        {
            byte r = 0;
            byte g = 0;
            byte b = 0;
            GetRgbLight(serialNum, out r, out g, out b);
        }

        #endregion

        #region modeSettingChanged
        /// <summary>
        /// True while the page holds edits not yet saved, reset or replaced by an applied preset.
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
        /// Shows a modal confirm dialog sized to the main window and returns true only when OK is
        /// chosen. PresetMode_Checked treats true as discard edits and switch.
        /// </summary>
        public bool GetUserConfirmed()
        {
            //Multi Language resources
            ResourceDictionary dictionary2 = new ResourceDictionary();
            // The strings always come from the English dictionary, resolved as a relative path.
            dictionary2.Source = new Uri("..\\MutiLang\\Dictionary_EN.xaml", UriKind.Relative);
            Object WarningString = dictionary2["Warning_String"] as string;
            Object ApplyWaringString = dictionary2["ApplySettings_String"] as string;

            Object ConfirmString = dictionary2["Confirm_String"] as string;

            OkCancelWindow okCancelWindow = new OkCancelWindow(mainWindow.Height, mainWindow.Width, OkCancelWindow.WindowId.ApplyWaring, WarningString as string, ApplyWaringString as string);

            okCancelWindow.ButtonOk.Content = ConfirmString;

            okCancelWindow.ShowDialog();

            // Closing the dialog any other way counts as cancel.
            if (okCancelWindow.Result == OkCancelWindow.ResultValue.Ok)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Guard for leaving the page: true when nothing is pending or the user accepts losing the
        /// edits. It does not roll anything back.
        /// </summary>
        public bool CheckChangeAndGetConfirmed()
        {
            if (!IsModeSettingChanged())
            {
                return true;
            }
            if (GetUserConfirmed())
            {
                return true;
            }
            return false;
        }


        #endregion

        #region uiElement

        /// <summary>
        /// Aligns previousEffectId with the reset preset so the next effect change compares against
        /// the reset effect, not the one used before the reset.
        /// </summary>
        private void ResetPreviousEffectId(PresetModeId cModeId)
        {
            PresetMode cMode = GetModeSetting(cModeId);
            previousEffectId = cMode.AruaEffect;
            currentEffectId = cMode.AruaEffect;

            Log.Information(@"[DisplayWidgetCenter::ResetButton_Click] previousEffectId : " + previousEffectId.ToString());
            Log.Information(@"[DisplayWidgetCenter::ResetButton_Click] currentEffectId; : " + currentEffectId.ToString());

        }
        /// <summary>
        /// Restores the current preset to factory values, takes that as the saved baseline, and
        /// clears the edit flag.
        /// </summary>
        private void ResetButton_Click(object sender, RoutedEventArgs e)
        {
            // Turning the light on first makes the sync below store the reset brightness, which it
            // skips while the light is off.
            if (ScreenLightCB.IsChecked == false)
            {
                ScreenLightCB.IsChecked = true;
            }

            ResetPresetMode(currentModeId);
            // Copies the freshly applied UI back into the preset and snapshots it as saved.
            SyncUISettingsToModeSettings();
            ResetPreviousEffectId(currentModeId);

            // Cleared after the steps above, since the checkbox and slider changes inside them set
            // it.
            isSettingsChanged = false;

            appEvent.SendCountEvent(DateType.Month, "click", "ResetButton", "LightBar", "", "", 1);
        }

        /// <summary>
        /// Writes the UI into the current preset, persists all presets and the user config, and
        /// clears the edit flag. Count events follow.
        /// </summary>
        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            SyncUISettingsToModeSettings();
            PresetMode.SavePresetModes(modeList, serialNum);
            userConfigClass.SaveUserVariablesToUserConfig();
            isSettingsChanged = false;

            appEvent.SendCountEvent(DateType.Month, "click", "SaveButton", "LightBar", "", "", 1);
            // These pauses run on the UI thread, so the save click blocks for about 200 ms in
            // total.
            Thread.Sleep(50);
            appEvent.SendCountEvent(DateType.Month, "lightbar_Save_splendid", "Splendid", currentModeId.ToString(), "", "", 1);
            Thread.Sleep(50);
            appEvent.SendCountEvent(DateType.Month, "lightbar_Save_effect", "Effect", currentEffectId.ToString(), "", "", 1);
            Thread.Sleep(50);
            appEvent.SendCountEvent(DateType.Month, "lightbar_Save_brightness", "Brightness", LightBarVariables.LightBarBrightness.ToString(), "", "", 1);
            Thread.Sleep(50);
            appEvent.SendCountEvent(DateType.Month, "lightbar_Save_colorTemp", "ColorTemp", ColorTempSlider.Value.ToString(), "", "", 1);
        }

        /// <summary>
        /// Copies the UI state into the current working preset and snapshots it as saved. Colour
        /// and effect always come from the controls.
        /// </summary>
        private void SyncUISettingsToModeSettings()
        {
            PresetMode mode = GetModeSetting(currentModeId);
            PresetMode modeBackup = GetModeBackupSetting(currentModeId);

            mode.AuraR = ColorSliderR.Value;
            mode.AuraG = ColorSliderG.Value;
            mode.AuraB = ColorSliderB.Value;

            // While the light is off the sliders read 0. Skipping them keeps the preset's stored
            // brightness and colour temperature.
            if (ScreenLightCB.IsChecked == true)
            {
                mode.Brightness = BrightnessSlider.Value;
                mode.ColorTemp = ColorTempSlider.Value;
            }
            if (AuraEffectStatic.IsChecked == true)
            {
                mode.AruaEffect = AuraEffectId.Static;
            }
            else if (AuraEffectBreathing.IsChecked == true)
            {
                mode.AruaEffect = AuraEffectId.Breathing;
            }
            else if (AuraEffectStrobing.IsChecked == true)
            {
                mode.AruaEffect = AuraEffectId.Strobing;
            }
            else if (AuraEffectCycle.IsChecked == true)
            {
                mode.AruaEffect = AuraEffectId.Cycle;
            }
            else if (AuraEffectDark.IsChecked == true)
            {
                mode.AruaEffect = AuraEffectId.Dark;
            }
            if (ScreenLightCB.IsChecked == true)
            {
                mode.IsLightON = true;
            }
            else
            {
                mode.IsLightON = false;
            }
            // The synced preset becomes the baseline a confirmed discard rolls back to.
            BackUpSavedSettings(mode);
        }

        #endregion

        #region mode

        #region control

        /// <summary>
        /// Runs when a preset radio becomes checked. If edits are pending, it asks the user. On
        /// confirm, it discards the edits and switches. On cancel, it returns to the previous
        /// preset. The radio's name must equal a PresetModeId name, and otherwise the event is
        /// ignored.
        /// </summary>
        private void PresetMode_Checked(object sender, RoutedEventArgs e)
        {
            if (!isInitialized)
            {
                return;
            }

            // Consumes the event raised by a rollback's own radio changes, so the dialog opens
            // only once.
            if (isDontAsk)
            {
                isDontAsk = false;
                return;
            }

            bool isRollBack = false;
            if (IsModeSettingChanged())
            {
                if (GetUserConfirmed())
                {
                    // The old preset gets back its last saved values in memory, and isDontAsk is
                    // now set.
                    PresetMode savedMode = RollBackToSavedSettings(ModeSavedSettings.Id);
                    isRollBack = true;
                }
                else
                {
                    // Cancel path: snapshot the old preset, put that snapshot back, and re-check
                    // its radio. LoadInitialAuraMode then re-applies the old preset, and the radio
                    // check it makes is swallowed by isDontAsk.
                    IDBackUpPreviousSettings(currentModeId);
                    PresetMode previousMode = RollBackToPreviousSettings(ModeSavedSettings.Id);
                    LoadInitialAuraMode((int)ModeSavedSettings.Id);
                    return;
                }
            }
            // The clicked radio's name is parsed into the new preset id.
            if (!Enum.TryParse((sender as RadioButton).Name, out currentModeId))
            {
                return;
            }
            // Checking Backup and then the target radio again re-raises the radio change after the
            // rollback, and isDontAsk keeps that change from prompting.
            if (isRollBack)
            {
                Backup.IsChecked = true;
                SetModeByModeId(currentModeId);
            }
            // Applies the preset to UI and device, takes it as the saved baseline, and records it
            // for the next start.
            ApplyPresetMode(currentModeId);
            IDBackUpSavedSettings(currentModeId);
            UserVariables.ULBMode = currentModeId;

            Log.Information(@"[DisplayWidgetCenter::PresetMode_Checked] currentModeId: " + currentModeId.ToString());
            // No select event is counted during the main window's first initialization.
            if (!mainWindow.IsFirstInit)
            {
                appEvent.SendCountEvent(DateType.Month, "lightbar_Select_splendid", "SplendidMode", currentModeId.ToString(), "", "", 1);
            }
        }

        /// <summary>
        /// Turning the screen light on restores the brightness and colour-temperature sliders from
        /// CurrentSettings. Turning the aura on restores its controls and the effect kept at
        /// aura-off. Both mark the page as edited.
        /// </summary>
        private void Light_Checked(object sender, RoutedEventArgs e)
        {
            var checkBox = sender as CheckBox;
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
                }
                // This also runs for programmatic checks, which is why ApplyPresetMode clears the
                // flag afterwards.
                isSettingsChanged = true;
            }
        }

        /// <summary>
        /// Turning the screen light off stores brightness and colour temperature in CurrentSettings
        /// and zeroes the sliders. Turning the aura off keeps the current effect, switches to Dark
        /// and greys out the effect and colour controls.
        /// </summary>
        private void Light_Unchecked(object sender, RoutedEventArgs e)
        {
            var checkBox = sender as CheckBox;
            if (checkBox != null)
            {
                switch (checkBox.Name)
                {
                    case "ScreenLightCB":
                        SetBrightnessEnable(false);
                        SetColorTempEnable(false);
                        break;
                    case "AuraLightCB":
                        //Update auaraEffect settings
                        auraOffEffectId = currentEffectId;
                        // Set before Dark is checked so AuraEffect_Checked sees the previous
                        // effect and records the colour before zeroing.
                        previousEffectId = currentEffectId;
                        AuraEffectDark.IsChecked = true;

                        SetEffectEnable(false);
                        SetStaticColorEnable(false);
                        SetColorREnable(false);
                        SetColorGEnable(false);
                        SetColorBEnable(false);
                        break;
                }
                isSettingsChanged = true;
            }
        }

        /// <summary>
        /// Re-checks the effect kept when the aura was turned off; checking it runs
        /// AuraEffect_Checked. If the radio is already checked, no event is raised and nothing is
        /// sent.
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
            }
        }

        private void SaveSettings_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }
        #endregion
        #endregion

        #region mode setting

        /// <summary>
        /// Brightness or colour-temperature slider change. It publishes the brightness and writes
        /// both values into the preset in memory while the light is on, then sends them to the
        /// device.
        /// </summary>
        private void ScreenLight_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!isInitialized)
            {
                return;
            }

            SyncLightBarBrightness();
            PresetMode mode = GetModeSetting(currentModeId);
            // While the light is off the sliders are being zeroed by SetBrightnessEnable, so the
            // preset keeps its stored values.
            if (ScreenLightCB.IsChecked == true)
            {
                mode.Brightness = BrightnessSlider.Value;
                mode.ColorTemp = ColorTempSlider.Value;
            }

            UpdateColorTempHid();
            isSettingsChanged = true;
        }

        /// <summary>
        /// User change on an RGB slider. It selects the custom swatch, repaints it and sends the
        /// colour, marking the page as edited.
        /// </summary>
        private void AuraRGB_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!isInitialized)
            {
                return;
            }
            // Checking the custom swatch runs AuraCustomColor_Checked, which only returns.
            if (!(ColorCustom.IsChecked == true))
            {
                ColorCustom.IsChecked = true;
            }

            SyncCustomColor();
            UpdateAuraHid();
            isSettingsChanged = true;
        }

        /// <summary>
        /// Paints the custom swatch with the truncated slider colour, so the swatch always shows
        /// what is sent to the device.
        /// </summary>
        private void SyncCustomColor()
        {
            byte r = (byte)ColorSliderR.Value;
            byte g = (byte)ColorSliderG.Value;
            byte b = (byte)ColorSliderB.Value;
            var auraCustomColor = System.Windows.Media.Color.FromRgb(r, g, b);
            ColorCustom.Background = new System.Windows.Media.SolidColorBrush(auraCustomColor);
        }
        /// <summary>
        /// Effect radio change. It records the new effect, moves the marker, enables or disables
        /// the colour controls according to the old and new effect, and sends the effect.
        /// </summary>
        private void AuraEffect_Checked(object sender, RoutedEventArgs e)
        {
            if (!isInitialized)
            {
                return;
            }
            if (AuraEffectStatic.IsChecked == true)
            {
                currentEffectId = AuraEffectId.Static;
            }
            else if (AuraEffectBreathing.IsChecked == true)
            {
                currentEffectId = AuraEffectId.Breathing;
            }
            else if (AuraEffectStrobing.IsChecked == true)
            {
                currentEffectId = AuraEffectId.Strobing;
            }
            else if (AuraEffectCycle.IsChecked == true)
            {
                currentEffectId = AuraEffectId.Cycle;
            }
            else if (AuraEffectDark.IsChecked == true)
            {
                currentEffectId = AuraEffectId.Dark;
            }
            SyncRedLineByEffect();
            // Must run before previousEffectId is overwritten, because both this call and
            // DisableAuraSliders read the old value.
            SetAuraSettingsByMode(previousEffectId);
            previousEffectId = currentEffectId;

            // For colour effects, snapshot the sliders and enable the colour controls. Enabling
            // loads the sliders from CurrentSettings, and since handlers are attached those loads
            // go through AuraRGB_ValueChanged and are sent to the device.
            if (currentEffectId != AuraEffectId.Cycle && currentEffectId != AuraEffectId.Dark)
            {
                isBackRGBValue(true);
                SetAuraColorSliderEnable(true);
            }
            UpdateAuraHid();
            isSettingsChanged = true;
        }

        /// <summary>
        /// Changes the colour controls only when the effect moves between the colour group (Static,
        /// Breathing, Strobing) and the non-colour group (Cycle, Dark). A change within a group
        /// returns without touching them.
        /// </summary>
        private void SetAuraSettingsByMode(AuraEffectId preMode)
        {
            // Static → Cycle: swatches and sliders are disabled and zeroed. Cycle → Dark returns
            // at once because the sliders are already off.
            if (currentEffectId == AuraEffectId.Cycle || currentEffectId == AuraEffectId.Dark)
            {
                if (preMode == AuraEffectId.Cycle || preMode == AuraEffectId.Dark)
                {
                    return;
                }
                EnableAuraColor(false);
                DisableAuraSliders();
                SetColorREnable(false);
                SetColorGEnable(false);
                SetColorBEnable(false);
            }
            else
            {
                // Strobing → Static keeps the current colour. Only Cycle or Dark → a colour effect
                // re-enables the sliders.
                if (preMode == AuraEffectId.Static || preMode == AuraEffectId.Breathing || preMode == AuraEffectId.Strobing)
                {
                    return;
                }
                EnableAuraColor(true);
                EnableAuraSliders(true);
                SetColorREnable(true);
                SetColorGEnable(true);
                SetColorBEnable(true);
                // Coming from Cycle or Dark, EnableAuraSliders has put back the colour recorded
                // when they were disabled; that colour becomes the snapshot.
                isBackRGBValue(true);
            }
        }

        /// <summary>
        /// true stores the slider colour in previousR/G/B; false writes it back to the sliders with
        /// handlers still attached, so each write is sent to the device.
        /// </summary>
        private void isBackRGBValue(bool isBackup)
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
        private void DisableAllRebLine()
        {
            StaticRedLine.Visibility = Visibility.Hidden;
            BreathingRedLine.Visibility = Visibility.Hidden;
            StrobingRedLine.Visibility = Visibility.Hidden;
            CycleRedLine.Visibility = Visibility.Hidden;
            DarkRedLine.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Hides every marker, then shows the one under the checked effect, so at most one is
        /// visible. None is shown if no effect radio is checked.
        /// </summary>
        private void SyncRedLineByEffect()
        {
            DisableAllRebLine();
            if (AuraEffectStatic.IsChecked == true)
            {
                StaticRedLine.Visibility = Visibility.Visible;
            }
            else if (AuraEffectBreathing.IsChecked == true)
            {
                BreathingRedLine.Visibility = Visibility.Visible;
            }
            else if (AuraEffectStrobing.IsChecked == true)
            {
                StrobingRedLine.Visibility = Visibility.Visible;
            }
            else if (AuraEffectCycle.IsChecked == true)
            {
                CycleRedLine.Visibility = Visibility.Visible;
            }
            else if (AuraEffectDark.IsChecked == true)
            {
                DarkRedLine.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Preset swatch chosen. It copies the swatch's background colour into the sliders and
        /// sends it once. Each sender must be a RadioButton painted with a SolidColorBrush.
        /// </summary>
        private void AuraDefaultColor_Checked(object sender, RoutedEventArgs e)
        {
            if (!isInitialized)
            {
                return;
            }
            // Under Cycle the sliders stay at 0; Dark is not excluded here.
            if (AuraEffectCycle.IsChecked == true)
            {
                return;
            }
            var radio = sender as RadioButton;
            var brush = radio.Background as System.Windows.Media.SolidColorBrush;
            var color = brush.Color;

            // Handlers are detached so the three slider changes do not each send a command or
            // switch to the custom swatch; one UpdateAuraHid follows.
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
        #endregion

        /// <summary>
        /// Adjusts fonts, button sizes and the visibility of the GVGrid panels for the current
        /// theme. If the theme is none of ROG, Standard or ProArt, nothing is changed.
        /// </summary>
        public void SetThemeStyle()
        {
            if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
            {
                GameVisualTitle.FontFamily = new System.Windows.Media.FontFamily("SegoeUI");
                GameVisualTitle.FontWeight = FontWeights.Bold;
                Reset.Width = 104;
                Reset.Height = 28;
                Reset.HorizontalAlignment = HorizontalAlignment.Right;
                Reset.VerticalAlignment = VerticalAlignment.Bottom;
                Reset.Margin = new Thickness(0, 0, 0, 408);


                System.Windows.Media.ImageBrush bg = new System.Windows.Media.ImageBrush();
                System.Windows.Media.Imaging.BitmapFrame bImg = System.Windows.Media.Imaging.BitmapFrame.Create(System.Windows.Application.GetResourceStream(new Uri("UIContent/ROG/Card Background@3x.png", UriKind.Relative)).Stream);
                bg.ImageSource = bImg;
                GVGrid1.Visibility = Visibility.Visible;
                GVGrid2.Visibility = Visibility.Visible;
                GVGrid3.Visibility = Visibility.Visible;
                GVGrid4.Visibility = Visibility.Visible;

                ApplyBtn.Width = 136;
                ApplyBtn.Height = 32;
                ApplyBtn.Margin = new Thickness(0, 0, 36, 34);

            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
            {
                GameVisualTitle.FontFamily = new System.Windows.Media.FontFamily("SegoeUI");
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
            else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
            {
                GameVisualTitle.FontFamily = new System.Windows.Media.FontFamily("CenturyGothicPro");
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

        #region control setting enable

        /// <summary>
        /// Disabling stores the brightness in CurrentSettings and sets the slider to 0; enabling
        /// loads it back. For example, with brightness 60, turning the light off stores 60 and
        /// sends 0, and turning it on again sets 60, which ScreenLight_ValueChanged writes into the
        /// preset and sends.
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
                BrightnessSlider.Value = 0;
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
        /// Same pattern as SetBrightnessEnable for colour temperature: store and zero on disable,
        /// reload on enable, skipped before initialization.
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
                ColorTempSlider.Value = 0;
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
        /// Only enables or greys out the five effect radios; their checked state is left unchanged.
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
        /// Same controls as EnableAuraColor, but skipped until the page is initialized.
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
        /// Disabling keeps the red value in CurrentSettings and zeroes the slider; enabling loads
        /// it back. Since handlers may be attached, both writes can reach AuraRGB_ValueChanged and
        /// the device.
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
                ColorSliderR.Value = 0;
            }
            else
            {
                ColorSliderR.Value = CurrentSettings.ColorR;
            }
            ColorRLabel.IsEnabled = isEnable;
            ColorSliderR.IsEnabled = isEnable;
            ColorRValue.IsEnabled = isEnable;
        }

        /// <summary>
        /// Green counterpart of SetColorREnable, using CurrentSettings.ColorG.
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
                ColorSliderG.Value = 0;
            }
            else
            {
                ColorSliderG.Value = CurrentSettings.ColorG;
            }
            ColorGLabel.IsEnabled = isEnable;
            ColorSliderG.IsEnabled = isEnable;
            ColorGValue.IsEnabled = isEnable;
        }

        /// <summary>
        /// Blue counterpart of SetColorREnable, using CurrentSettings.ColorB.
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
                ColorSliderB.Value = 0;
            }
            else
            {
                ColorSliderB.Value = CurrentSettings.ColorB;
            }
            ColorBLabel.IsEnabled = isEnable;
            ColorSliderB.IsEnabled = isEnable;
            ColorBValue.IsEnabled = isEnable;
        }

        #endregion

    }
}
