/*
 * Builds per-monitor records of supported settings and their offered values as display strings,
 * and converts setting values between those strings and raw VCP numbers.
 * GetDisplayCapabilityConfigAndAddToList takes a model name, serial number, parsed capability
 * dictionary and monitor handle, fills each property through one getter per setting, and appends a
 * copy to the static AllCapConfigList. Getters decide from dictionary keys, sub-values, bit flags,
 * retried VCPAPI reads and model-name substrings, with "na" meaning unsupported. Records are found
 * by exact model name and exported as indented JSON; two switch-based methods translate single
 * values either way, giving 0 or "" when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Management;
using Serilog;
using System.Threading;
using System.Text.Json;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// An instance plays two parts. The one a caller builds with is a scratch object whose
    /// properties are overwritten on every call to GetDisplayCapabilityConfigAndAddToList, while
    /// the records kept in AllCapConfigList are fresh copies made from those values. Every feature
    /// property is a string that is either "na", a single number, or labels joined by ", ", so
    /// consumers must split on that separator rather than expect a fixed format.
    /// </summary>
    public class CapabilityConfigManager
    {
        /// <summary>
        /// Monitor handle passed unchanged to each VCPAPI read. Only
        /// GetDisplayCapabilityConfigAndAddToList assigns it, so the getters that read live values
        /// depend on that call having run first on this instance.
        /// </summary>
        private IntPtr _capabilityPtr;
        /// <summary>
        /// The getters lower-case this name and search it for series substrings such as "pa", "vg"
        /// or "vz". The match may fall anywhere in the name, not only at its start, and a null
        /// value makes most getters throw into their own catch and report "na".
        /// </summary>
        private string _edidModelName;
        /// <summary>
        /// Copied into SerialNumber and used in no decision.
        /// </summary>
        private string _edidSerialNumber;
        /// <summary>
        /// Keys are VCP codes and values are lists of sub-values, both compared as exact lowercase
        /// hex strings such as "e3" or "0e". A null dictionary makes most getters return "na"
        /// straight away; GetRotationConfig and GetAiVisualConfig ignore it.
        /// </summary>
        private Dictionary<string, List<string>> _capDictionary;

        /// <summary>
        /// Filled from the file version of the running assembly, so every record built in one run
        /// carries the same value.
        /// </summary>
        public string AppVersion { get; set; }
        public string ModelName { get; set; }
        /// <summary>
        /// Holds the member name of the ProductLine value Utils.GetProductLine returns for the
        /// model name, such as "Gaming" or "ProArt".
        /// </summary>
        public string Series { get; set; }
        public string SerialNumber { get; set; }
        /// <summary>
        /// Culture name such as "en-US" mapped from the monitor's on-screen-display language code,
        /// or an empty string when the code read has no case in that mapping.
        /// </summary>
        public string Locale { get; set; }
        /// <summary>
        /// Local time in "yyyy-MM-dd HH:mm:ss.fff" form. It is set when the record is built and
        /// overwritten each time TransferCapConfigToJson exports the record, so after an export it
        /// shows the export time rather than the capture time.
        /// </summary>
        public string TimeStamp { get; set; }
        /// <summary>
        /// From here on each property describes one setting. A list such as "0, 20, 40, 60, 80,
        /// 100" gives the choices offered, while a bare number such as "100" is either a value read
        /// from the monitor or a fixed figure, depending on the getter that produced it.
        /// </summary>
        public string Brightness { get; set; }
        public string Contrast { get; set; }
        public string OverDrive { get; set; }
        public string Hue { get; set; }
        public string Saturation { get; set; }
        /// <summary>
        /// The six saturation axes share one rule: a ten-step list for mainstream-style names,
        /// "100" for others, and "na" when the matching VCP code is missing from the dictionary.
        /// </summary>
        public string SixAxisSaturationR { get; set; }
        public string SixAxisSaturationG { get; set; }
        public string SixAxisSaturationB { get; set; }
        public string SixAxisSaturationC { get; set; }
        public string SixAxisSaturationM { get; set; }
        public string SixAxisSaturationY { get; set; }
        /// <summary>
        /// The three gains and three offsets hold the number read from the monitor, with a read of
        /// zero reported as "100".
        /// </summary>
        public string RedGain { get; set; }
        public string GreenGain { get; set; }
        public string BlueGain { get; set; }
        public string RedOffset { get; set; }
        public string GreenOffset { get; set; }
        public string BlueOffset { get; set; }
        /// <summary>
        /// Set from a bit flag inside the sub-value of VCP code fd rather than from the mere
        /// presence of a key.
        /// </summary>
        public string ASCR { get; set; }
        public string AiVisual { get; set; }
        public string PowerSaving { get; set; }
        /// <summary>
        /// May combine labels from two VCP codes, e2 and e3, and otherwise falls back to a plain
        /// "off, on" decided by HDRInfo.
        /// </summary>
        public string HDRSettings { get; set; }
        public string DynamicDimming { get; set; }
        public string AutoSourceDetection { get; set; }
        public string Volume { get; set; }
        public string Crosshair { get; set; }
        public string FPSCounter { get; set; }
        public string GamePlusTimer { get; set; }
        public string DisplayAlignment { get; set; }
        public string ColorTemperature { get; set; }
        /// <summary>
        /// The label set depends on which series substring the model name matches, so the same
        /// sub-value code can carry different labels on different monitors.
        /// </summary>
        public string DisplayMode { get; set; }
        public string BlueLightFilter { get; set; }
        /// <summary>
        /// Always "0, 90, 180, 270", whatever the monitor reports.
        /// </summary>
        public string Rotation { get; set; }
        public string Sharpness { get; set; }
        public string ShadowBoost { get; set; }
        public string ResetModeDefaults { get; set; }
        public string Gamma { get; set; }
        public string InputRange { get; set; }
        public string BlackSignal { get; set; }
        public string BlackBacklight { get; set; }
        public string PixelCleaningReminder { get; set; }
        public string ScreenMove { get; set; }
        /// <summary>
        /// The two power delivery strings list raw hex sub-values, each followed by ", ", and
        /// TransferCapConfigToJson leaves both out of its output.
        /// </summary>
        public string PowerDeliveryInput { get; set; }
        public string PowerDeliveryOutput { get; set; }
        /// <summary>
        /// The parsed capability of the monitor this record describes, as GetDWCSupportStatus
        /// handed it in. DisplayManager's daily feature events look features up in it.
        /// </summary>
        public Dictionary<string, List<string>> CapabilityDictionary { get; set; }

        /// <summary>
        /// Created for each instance, including the copies stored in AllCapConfigList, though only
        /// the getters on the building instance call it.
        /// </summary>
        private VCPAPI vcpAPI = new VCPAPI();

        // 所有機種 CapConfig
        public static List<CapabilityConfigManager> AllCapConfigList = new List<CapabilityConfigManager>();

        /// <summary>
        /// Leaves every property null; this form serves as the scratch builder.
        /// </summary>
        public CapabilityConfigManager() { }
        /// <summary>
        /// Copies each argument into the property of the same name, so callers must pass the values
        /// positionally in exactly this order. CapabilityDictionary is not a parameter and has to
        /// be set separately, as GetSaveDisplayCapabilityConfig does with an object initializer.
        /// </summary>
        public CapabilityConfigManager(string appversion, string modelname, string series, string serialnumber, string locale, string timestamp, string brightness, string contrast, string overdrive, string hue, string saturation, string sixaxissaturationr, string sixaxissaturationg, string sixaxissaturationb, string sixaxissaturationc, string sixaxissaturationm, string sixaxissaturationy, string redgain, string greengain, string bluegain, string redoffset, string greenoffset, string blueoffset, string ascr, string aivisual, string powersaving, string hdrsettings, string dynamicdimming, string autosourcedetection, string volume, string crosshair, string fpscounter, string gameplustimer, string displayalignment, string colortemperature, string displaymode, string bluelightfilter, string rotation, string sharpness, string shadowboost, string resetmodedefaults, string gamma, string inputrange, string blacksignal, string blackbacklight, string pixelCleaningReminder, string screenMove, string powerdeliveryinput, string powerdeliveryoutput)
        {
            AppVersion = appversion;
            ModelName = modelname;
            Series = series;
            SerialNumber = serialnumber;
            Locale = locale;
            TimeStamp = timestamp;
            Brightness = brightness;
            Contrast = contrast;
            OverDrive = overdrive;
            Hue = hue;
            Saturation = saturation;
            SixAxisSaturationR = sixaxissaturationr;
            SixAxisSaturationG = sixaxissaturationg;
            SixAxisSaturationB = sixaxissaturationb;
            SixAxisSaturationC = sixaxissaturationc;
            SixAxisSaturationM = sixaxissaturationm;
            SixAxisSaturationY = sixaxissaturationy;
            RedGain = redgain;
            GreenGain = greengain;
            BlueGain = bluegain;
            RedOffset = redoffset;
            GreenOffset = greenoffset;
            BlueOffset = blueoffset;
            ASCR = ascr;
            AiVisual = aivisual;
            PowerSaving = powersaving;
            HDRSettings = hdrsettings;
            DynamicDimming = dynamicdimming;
            AutoSourceDetection = autosourcedetection;
            Volume = volume;
            Crosshair = crosshair;
            FPSCounter = fpscounter;
            GamePlusTimer = gameplustimer;
            DisplayAlignment = displayalignment;
            ColorTemperature = colortemperature;
            DisplayMode = displaymode;
            BlueLightFilter = bluelightfilter;
            Rotation = rotation;
            Sharpness = sharpness;
            ShadowBoost = shadowboost;
            ResetModeDefaults = resetmodedefaults;
            Gamma = gamma;
            InputRange = inputrange;
            BlackSignal = blacksignal;
            BlackBacklight = blackbacklight;
            PixelCleaningReminder = pixelCleaningReminder;
            ScreenMove = screenMove;

            // The power delivery pair is set last, matching the last two parameters.
            PowerDeliveryInput = powerdeliveryinput;
            PowerDeliveryOutput = powerdeliveryoutput;
        }

        /// <summary>
        /// Empties the list shared by all instances, for example before monitors are enumerated
        /// again. Records already handed out stay usable because they are separate objects; the
        /// Count test only skips calling Clear on an empty list.
        /// </summary>
        public static void ClearAllCapConfigList()
        {
            if (AllCapConfigList.Count > 0)
                AllCapConfigList.Clear();
        }

        /// <summary>
        /// Stores the inputs in fields first because the getters read _edidModelName and
        /// _capabilityPtr from fields, not from parameters. Each call appends one more record, even
        /// for a model already in the list, and the lookups by name keep returning the earliest
        /// one.
        /// </summary>
        public void GetDisplayCapabilityConfigAndAddToList(string edidModelName, string edidSerialNumber, Dictionary<string, List<string>> capDictionary, IntPtr intPtr)
        {
            _edidModelName = edidModelName;
            _edidSerialNumber = edidSerialNumber;
            _capDictionary = capDictionary;
            _capabilityPtr = intPtr;
            // Must run after the four assignments above. It also overwrites this instance's own
            // properties before copying them into the stored record.
            GetSaveDisplayCapabilityConfig();
        }

        /// <summary>
        /// Runs the getters in a fixed order and copies their results into a new record. Most
        /// getters catch their own failures and fall back to "na", but GetAppVersion,
        /// GetOSDLanguage and GetAiVisualConfig have no try block, so an exception from them lands
        /// in the catch below: no record is added, while the properties set so far remain on this
        /// instance.
        /// </summary>
        private void GetSaveDisplayCapabilityConfig()
        {
            try
            {
                AppVersion = GetAppVersion();
                ModelName = _edidModelName;
                // ToString yields the enum member name, which is what JSON consumers see as the
                // series.
                Series = Utils.GetProductLine(_edidModelName).ToString();
                SerialNumber = _edidSerialNumber;

                // This and several later getters read live values with up to three delays each, so
                // a monitor that keeps failing lengthens the build by three waits per read.
                Locale = GetOSDLanguage();
                // Millisecond precision on the local clock, with no time-zone marker in the text.
                TimeStamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");

                // Each getter receives the stored dictionary; those that check model names or read
                // the monitor use the fields assigned by GetDisplayCapabilityConfigAndAddToList.
                Brightness = GetBrightnessConfig(_capDictionary);
                Contrast = GetContrastConfig(_capDictionary);
                // Depends on Utils.IsOledDevice as well as on the dictionary.
                OverDrive = GetOverDriveConfig(_capDictionary);
                Hue = GetHueConfig(_capDictionary);
                Saturation = GetSaturationConfig(_capDictionary);
                SixAxisSaturationR = Get6AxisSaturationRConfig(_capDictionary);
                SixAxisSaturationG = Get6AxisSaturationGConfig(_capDictionary);
                SixAxisSaturationB = Get6AxisSaturationBConfig(_capDictionary);
                SixAxisSaturationC = Get6AxisSaturationCConfig(_capDictionary);
                SixAxisSaturationM = Get6AxisSaturationMConfig(_capDictionary);
                SixAxisSaturationY = Get6AxisSaturationYConfig(_capDictionary);
                RedGain = GetRedGainConfig(_capDictionary);
                GreenGain = GetGreenGainConfig(_capDictionary);
                BlueGain = GetBlueGainConfig(_capDictionary);
                RedOffset = GetRedOffsetConfig(_capDictionary);
                GreenOffset = GetGreenOffsetConfig(_capDictionary);
                BlueOffset = GetBlueOffsetConfig(_capDictionary);
                ASCR = GetASCRConfig(_capDictionary);
                AiVisual = GetAiVisualConfig(_capDictionary);
                PowerSaving = GetPowerSavingConfig(_capDictionary);
                // The only getter that also takes the model name as an argument; it passes it to
                // HDRInfo, and here it is the same value as _edidModelName.
                HDRSettings = GetHDRSettingsConfig(_capDictionary, _edidModelName);
                DynamicDimming = GetDynamicDimmingConfig(_capDictionary);
                AutoSourceDetection = GetAutoSourceDetectionConfig(_capDictionary);
                Volume = GetVolumeConfig(_capDictionary);
                Crosshair = GetCrosshairConfig(_capDictionary);
                FPSCounter = GetFPSCounterConfig(_capDictionary);
                GamePlusTimer = GetGamePlusTimerConfig(_capDictionary);
                DisplayAlignment = GetDisplayAlignmentConfig(_capDictionary);
                ColorTemperature = GetColorTemperatureConfig(_capDictionary);
                DisplayMode = GetDisplayModeConfig(_capDictionary);
                BlueLightFilter = GetBlueLightFilterConfig(_capDictionary);
                Rotation = GetRotationConfig(_capDictionary);
                Sharpness = GetSharpnessConfig(_capDictionary);
                ShadowBoost = GetShadowBoostConfig(_capDictionary);
                ResetModeDefaults = GetResetModeDefaultsConfig(_capDictionary);
                Gamma = GetGammaConfig(_capDictionary);
                InputRange = GetInputRangeConfig(_capDictionary);
                BlackSignal = GetBlackSignalConfig(_capDictionary);
                BlackBacklight = GetBlackBacklightConfig(_capDictionary);
                PixelCleaningReminder = GetPixelCleaningReminderConfig(_capDictionary);
                ScreenMove = GetScreenMoveConfig(_capDictionary);
                PowerDeliveryInput = GetPowerDeliveryInConfig(_capDictionary);
                PowerDeliveryOutput = GetPowerDeliveryOutConfig(_capDictionary);

                // The copy shares the caller's capability dictionary instance rather than a
                // duplicate, so later changes to that dictionary show through the record's
                // CapabilityDictionary.
                AllCapConfigList.Add(new CapabilityConfigManager(AppVersion, ModelName, Series, SerialNumber, Locale, TimeStamp, Brightness, Contrast, OverDrive, Hue, Saturation, SixAxisSaturationR, SixAxisSaturationG, SixAxisSaturationB, SixAxisSaturationC, SixAxisSaturationM, SixAxisSaturationY, RedGain, GreenGain, BlueGain, RedOffset, GreenOffset, BlueOffset, ASCR, AiVisual, PowerSaving, HDRSettings, DynamicDimming, AutoSourceDetection, Volume, Crosshair, FPSCounter, GamePlusTimer, DisplayAlignment, ColorTemperature, DisplayMode, BlueLightFilter, Rotation, Sharpness, ShadowBoost, ResetModeDefaults, Gamma, InputRange, BlackSignal, BlackBacklight, PixelCleaningReminder, ScreenMove, PowerDeliveryInput, PowerDeliveryOutput) { CapabilityDictionary = _capDictionary });
            }
            catch (Exception e) { Log.Error("[DisplayWidgetCenter::CapabilityConfigGenerator] Error: " + e.ToString()); }
        }

        // 將 APP 的 Version 放於此方法
        private string GetAppVersion()
        {
            // FileVersion comes from the version resource of the file at the assembly's Location;
            // FileVersionInfo reports null when the file carries no such resource.
            return FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
        }

        /// <summary>
        /// Reads the language with the same retry pattern as the other live reads, then maps the
        /// numeric code to a culture name.
        /// </summary>
        private string GetOSDLanguage()
        {
            // Stays empty when the code matches no case below, so consumers get "" rather than
            // "na" for an unknown language.
            string language = "";
            uint max = 0, present = 0;

            // i runs from 0 to 3, giving at most four attempts.
            for (var i = 0; i <= 3; i++)
            {
                // The delay comes only before attempts two to four, so a first-try success costs
                // no wait.
                if (i > 0) Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                // Stops at the first call that returns true; after four failures the switch below
                // still runs on whatever max then holds.
                if (vcpAPI.GetLanguage(_capabilityPtr, ref max, ref present)) break;
            }

            // GetLanguage fills its third argument with the current value, so max holds the
            // language code here and present the range top.
            switch (max)
            {
                // For example code 2 gives "en-US" and code 13 gives "zh-CN"; gaps such as 11 or
                // 14 match no case and leave the empty string.
                case 1: language = "zh-TW"; break;
                case 2: language = "en-US"; break;
                case 3: language = "fr-FR"; break;
                case 4: language = "de-DE"; break;
                case 5: language = "it-IT"; break;
                case 6: language = "ja-JP"; break;
                case 7: language = "ko-KR"; break;
                case 8: language = "pt-PT"; break;
                case 9: language = "ru-RU"; break;
                case 10: language = "es-ES"; break;
                case 12: language = "tr-TR"; break;
                case 13: language = "zh-CN"; break;
                case 17: language = "hr-HR"; break; //Croatian
                case 18: language = "cs-CZ"; break; //Czech
                case 20: language = "nl-NL"; break; //Dutch
                case 26: language = "hu-HU"; break; //Hungarian
                case 30: language = "pl-PL"; break; //Polish
                case 31: language = "ro-RO"; break; //Romanian
                case 35: language = "th-TH"; break; //Thai
                case 36: language = "uk-UA"; break; //Ukrainian
                case 37: language = "vi-VN"; break; //Vietnamese
                case 38: language = "fa-IR"; break; //Persian
                case 39: language = "id-ID"; break; //Indonesia
            }
            return language;
        }

        // Get by ModelName
        public static CapabilityConfigManager GetCapConfigByModelName(string modelName)
        {
            // Linear search; string == compares ordinally and case-sensitively, so "ABC" and "abc"
            // are different names, and when several records share a name the one added first wins.
            foreach (var capConfig in AllCapConfigList)
            {
                if (capConfig.ModelName == modelName)
                    return capConfig;
            }
            // Null means no record was built for that name; callers must check for it.
            return null;
        }
        /// <summary>
        /// Same search as GetCapConfigByModelName but returns the JSON export of the first match,
        /// which also refreshes that record's TimeStamp.
        /// </summary>
        public static string GetCapConfigStringByModelName(string modelName)
        {
            foreach (CapabilityConfigManager capConfig in AllCapConfigList)
            {
                if (capConfig.ModelName == modelName)
                {
                    return TransferCapConfigToJson(capConfig);
                }
            }
            // Null rather than an empty JSON document when nothing matches.
            return null;
        }

        /// <summary>
        /// Has no try block, so a null record throws to the caller. The output is an array holding
        /// one object with two groups, shaped like [ { "CapabilityConfigInfo": { ... },
        /// "CapabilityConfigFeature": { ... } } ].
        /// </summary>
        public static string TransferCapConfigToJson(CapabilityConfigManager capConfig)
        {
            // Writes into the stored record itself, so the timestamp kept in the list changes on
            // every export, not only in the JSON.
            capConfig.TimeStamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");//update timestamp
            // Anonymous types fix the JSON property names to the names written here, and
            // System.Text.Json writes them in declaration order.
            var info = new
            {
                AppVersion = capConfig.AppVersion,
                ModelName = capConfig.ModelName,
                Series = capConfig.Series,
                SerialNumber = capConfig.SerialNumber,
                Locale = capConfig.Locale,
                TimeStamp = capConfig.TimeStamp,
            };
            // The feature group names each exported setting; the two power delivery properties are
            // not among them.
            var feature = new
            {
                Brightness = capConfig.Brightness,
                Contrast = capConfig.Contrast,
                OverDrive = capConfig.OverDrive,
                Hue = capConfig.Hue,
                Saturation = capConfig.Saturation,
                SixAxisSaturationR = capConfig.SixAxisSaturationR,
                SixAxisSaturationG = capConfig.SixAxisSaturationG,
                SixAxisSaturationB = capConfig.SixAxisSaturationB,
                SixAxisSaturationC = capConfig.SixAxisSaturationC,
                SixAxisSaturationM = capConfig.SixAxisSaturationM,
                SixAxisSaturationY = capConfig.SixAxisSaturationY,
                RedGain = capConfig.RedGain,
                GreenGain = capConfig.GreenGain,
                BlueGain = capConfig.BlueGain,
                RedOffset = capConfig.RedOffset,
                GreenOffset = capConfig.GreenOffset,
                BlueOffset = capConfig.BlueOffset,
                ASCR = capConfig.ASCR,
                AiVisual = capConfig.AiVisual,
                PowerSaving = capConfig.PowerSaving,
                HDRSettings = capConfig.HDRSettings,
                DynamicDimming = capConfig.DynamicDimming,
                AutoSourceDetection = capConfig.AutoSourceDetection,
                Volume = capConfig.Volume,
                Crosshair = capConfig.Crosshair,
                FPSCounter = capConfig.FPSCounter,
                GamePlusTimer = capConfig.GamePlusTimer,
                DisplayAlignment = capConfig.DisplayAlignment,
                ColorTemperature = capConfig.ColorTemperature,
                DisplayMode = capConfig.DisplayMode,
                BlueLightFilter = capConfig.BlueLightFilter,
                Rotation = capConfig.Rotation,
                Sharpness = capConfig.Sharpness,
                ShadowBoost = capConfig.ShadowBoost,
                ResetModeDefaults = capConfig.ResetModeDefaults,
                Gamma = capConfig.Gamma,
                InputRange = capConfig.InputRange,
                BlackSignal = capConfig.BlackSignal,
                BlackBacklight = capConfig.BlackBacklight,
                ScreenMove = capConfig.ScreenMove,
                PixelCleaningReminder = capConfig.PixelCleaningReminder
            };
            // Wrapping the single object in an array makes the top level of the JSON an array with
            // exactly one element.
            var combined = new[] { new { CapabilityConfigInfo = info, CapabilityConfigFeature = feature } };
            // Default options keep the names unchanged and write null properties as null, so a
            // record built through the full constructor with nulls shows null rather than "na".
            string jsonString = JsonSerializer.Serialize(combined,
                new JsonSerializerOptions() { WriteIndented = true });
            // Logs the whole document at information level on every export.
            Log.Information("[DisplayWidgetCenter::TransferCapConfigToJson] json: " + jsonString);
            return jsonString;
        }

        #region Utility
        /// <summary>
        /// Thin wrapper; every caller rules out a null dictionary before using it.
        /// </summary>
        private bool ContainsKey(Dictionary<string, List<string>> data, string key)
        {
            return data.ContainsKey(key);
        }

        /// <summary>
        /// True only when the key exists and its list holds the exact string; the match is
        /// case-sensitive, so a sub-value stored as "0E" would not satisfy a check for "0e".
        /// </summary>
        private bool ContainsSubKey(Dictionary<string, List<string>> data, string key, string subKey)
        {
            return data.ContainsKey(key) && data[key].Contains(subKey);
        }

        /// <summary>
        /// Returns the dictionary's own list rather than a copy, or null when the key is absent.
        /// </summary>
        private List<string> GetSubKeys(Dictionary<string, List<string>> data, string key)
        {
            if (data.ContainsKey(key))
            {
                return data[key];
            }
            return null;
        }
        /// <summary>
        /// Turns each pair of hex characters into one byte: "02" gives [0x02], "0102" gives [0x01,
        /// 0x02], and an empty string gives an empty array.
        /// </summary>
        private byte[] HexStringToByteArray(string hex)
        {
            int numberChars = hex.Length;
            // Integer division sizes the array as if a trailing odd character were absent, but the
            // loop still reaches that character and Substring throws, so an odd-length string
            // fails instead of being shortened.
            byte[] bytes = new byte[numberChars / 2];

            for (int i = 0; i < numberChars; i += 2)
            {
                // Convert.ToByte with base 16 accepts either letter case and throws
                // FormatException on other characters; the callers' catch blocks turn that into
                // "na".
                bytes[i / 2] = System.Convert.ToByte(hex.Substring(i, 2), 16);
            }

            return bytes;
        }
        #endregion

        #region Capability get from VCP value

        /// <summary>
        /// Reports the brightness value read over VCP code 10 rather than a list of choices.
        /// </summary>
        private string GetBrightnessConfig(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null) return "na";

                string config = "na";
                uint max = 0, present = 0;
                // The monitor is read only when key 10 exists. Without it present stays 0 and the
                // result still becomes "100", so with a non-null dictionary this getter gives "na"
                // only through an exception.
                if (ContainsKey(dict, "10"))
                {
                    for (var i = 0; i <= 3; i++)
                    {
                        if (i > 0) Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                        // Up to four attempts with a delay before each retry, ending at the first
                        // true result.
                        if (vcpAPI.GetBrightness(_capabilityPtr, ref max, ref present)) break;
                    }
                }
                // Zero, including the case where no read wrote to present, is exported as "100";
                // any other value is exported as its decimal text, so 75 gives "75".
                if (present == 0) config = "100";
                else config = present.ToString();

                Log.Information("[DisplayWidgetCenter::GetBrightnessConfig] Brightness 0x10: " + config);
                return config;
            }
            catch (Exception e) { Log.Error("[DisplayWidgetCenter::GetBrightnessConfig] Error: " + e.ToString()); }
            return "na";
        }
        /// <summary>
        /// Only the presence of code 12 matters; contrast is exported as the fixed "100" without
        /// reading the monitor.
        /// </summary>
        private string GetContrastConfig(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null) return "na";

                string config = "na";
                if (ContainsKey(dict, "12")) config = "100";

                Log.Information("[DisplayWidgetCenter::GetContrastConfig] Contrast 0x12: " + config);
                return config;
            }
            catch (Exception e) { Log.Error("[DisplayWidgetCenter::GetContrastConfig] Error: " + e.ToString()); }
            return "na";
        }
        private string GetOverDriveConfig(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null) return "na";

                string config = "na";
                // Any monitor listing code e0 gets the six-step list, which
                // ParseStringValueToVCPUint maps to raw 0 to 5.
                if (ContainsKey(dict, "e0")) config = "0, 20, 40, 60, 80, 100";
                // Checked after the key, so an OLED result overrides a listed e0 and gives "na".
                if (Utils.IsOledDevice(_edidModelName)) config = "na";

                Log.Information("[DisplayWidgetCenter::GetOverDriveConfig] Support 0xE0: " + config);
                return config;
            }
            catch (Exception e) { Log.Error("[DisplayWidgetCenter::GetOverDriveConfig] Error: " + e.ToString()); }
            return "na";
        }
        /// <summary>
        /// Presence of code 90 alone gives the fixed "100".
        /// </summary>
        private string GetHueConfig(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null) return "na";

                string config = "na";
                if (ContainsKey(dict, "90")) config = "100";

                Log.Information("[DisplayWidgetCenter::GetHueConfig] Support 0x90: " + config);
                return config;
            }
            catch (Exception e) { Log.Error("[DisplayWidgetCenter::GetHueConfig] Error: " + e.ToString()); }
            return "na";
        }
        /// <summary>
        /// Presence of code 8a alone gives the fixed "100"; the key is compared as lowercase hex.
        /// </summary>
        private string GetSaturationConfig(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null) return "na";

                string config = "na";
                if (ContainsKey(dict, "8a")) config = "100";

                Log.Information("[DisplayWidgetCenter::GetSaturationConfig] Support 0x8A: " + config);
                return config;
            }
            catch (Exception e) { Log.Error("[DisplayWidgetCenter::GetSaturationConfig] Error: " + e.ToString()); }
            return "na";
        }
        /// <summary>
        /// Red axis on VCP code 59. The five getters after it repeat this logic with codes 5b, 5d,
        /// 5c, 5e and 5a.
        /// </summary>
        private string Get6AxisSaturationRConfig(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null) return "na";

                string config = "na";
                if (ContainsKey(dict, "59"))
                {
                    // Each test lower-cases the name and looks for the substring anywhere in it,
                    // so a name such as "ab-vz27" matches through "vz". The list values map
                    // one-to-one to raw numbers in ParseStringValueToVCPUint, where "30" is parsed
                    // to 30.
                    if (_edidModelName.ToLower().Contains("vx") || _edidModelName.ToLower().Contains("vp") || _edidModelName.ToLower().Contains("vy") || _edidModelName.ToLower().Contains("vz") || _edidModelName.ToLower().Contains("vu") || _edidModelName.ToLower().Contains("va") || _edidModelName.ToLower().Contains("vt") || _edidModelName.ToLower().Contains("be"))
                        config = "0, 10, 20, 30, 40, 50, 60, 70, 80, 90, 100";
                    else
                        config = "100";
                }
                Log.Information("[DisplayWidgetCenter::Get6AxisSaturationRConfig] Support 0x59: " + config);
                return config;
            }
            catch (Exception e) { Log.Error("[DisplayWidgetCenter::Get6AxisSaturationRConfig] Error: " + e.ToString()); }
            return "na";
        }
        /// <summary>
        /// Same rule as the red axis, keyed on code 5b.
        /// </summary>
        private string Get6AxisSaturationGConfig(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null) return "na";

                string config = "na";
                if (ContainsKey(dict, "5b"))
                {
                    if (_edidModelName.ToLower().Contains("vx") || _edidModelName.ToLower().Contains("vp") || _edidModelName.ToLower().Contains("vy") || _edidModelName.ToLower().Contains("vz") || _edidModelName.ToLower().Contains("vu") || _edidModelName.ToLower().Contains("va") || _edidModelName.ToLower().Contains("vt") || _edidModelName.ToLower().Contains("be"))
                        config = "0, 10, 20, 30, 40, 50, 60, 70, 80, 90, 100";
                    else
                        config = "100";
                }
                Log.Information("[DisplayWidgetCenter::Get6AxisSaturationGConfig] Support 0x5B: " + config);
                return config;
            }
            catch (Exception e) { Log.Error("[DisplayWidgetCenter::Get6AxisSaturationGConfig] Error: " + e.ToString()); }
            return "na";
        }
        /// <summary>
        /// Same rule as the red axis, keyed on code 5d.
        /// </summary>
        private string Get6AxisSaturationBConfig(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null) return "na";

                string config = "na";
                if (ContainsKey(dict, "5d"))
                {
                    if (_edidModelName.ToLower().Contains("vx") || _edidModelName.ToLower().Contains("vp") || _edidModelName.ToLower().Contains("vy") || _edidModelName.ToLower().Contains("vz") || _edidModelName.ToLower().Contains("vu") || _edidModelName.ToLower().Contains("va") || _edidModelName.ToLower().Contains("vt") || _edidModelName.ToLower().Contains("be"))
                        config = "0, 10, 20, 30, 40, 50, 60, 70, 80, 90, 100";
                    else
                        config = "100";
                }
                Log.Information("[DisplayWidgetCenter::Get6AxisSaturationBConfig] Support 0x5D: " + config);
                return config;
            }
            catch (Exception e) { Log.Error("[DisplayWidgetCenter::Get6AxisSaturationBConfig] Error: " + e.ToString()); }
            return "na";
        }
        /// <summary>
        /// Same rule as the red axis, keyed on code 5c.
        /// </summary>
        private string Get6AxisSaturationCConfig(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null) return "na";

                string config = "na";
                if (ContainsKey(dict, "5c"))
                {
                    if (_edidModelName.ToLower().Contains("vx") || _edidModelName.ToLower().Contains("vp") || _edidModelName.ToLower().Contains("vy") || _edidModelName.ToLower().Contains("vz") || _edidModelName.ToLower().Contains("vu") || _edidModelName.ToLower().Contains("va") || _edidModelName.ToLower().Contains("vt") || _edidModelName.ToLower().Contains("be"))
                        config = "0, 10, 20, 30, 40, 50, 60, 70, 80, 90, 100";
                    else
                        config = "100";
                }
                Log.Information("[DisplayWidgetCenter::Get6AxisSaturationCConfig] Support 0x5C: " + config);
                return config;
            }
            catch (Exception e) { Log.Error("[DisplayWidgetCenter::Get6AxisSaturationCConfig] Error: " + e.ToString()); }
            return "na";
        }
        /// <summary>
        /// Same rule as the red axis, keyed on code 5e.
        /// </summary>
        private string Get6AxisSaturationMConfig(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null) return "na";

                string config = "na";
                if (ContainsKey(dict, "5e"))
                {
                    if (_edidModelName.ToLower().Contains("vx") || _edidModelName.ToLower().Contains("vp") || _edidModelName.ToLower().Contains("vy") || _edidModelName.ToLower().Contains("vz") || _edidModelName.ToLower().Contains("vu") || _edidModelName.ToLower().Contains("va") || _edidModelName.ToLower().Contains("vt") || _edidModelName.ToLower().Contains("be"))
                        config = "0, 10, 20, 30, 40, 50, 60, 70, 80, 90, 100";
                    else
                        config = "100";
                }
                Log.Information("[DisplayWidgetCenter::Get6AxisSaturationMConfig] Support 0x5E: " + config);
                return config;
            }
            catch (Exception e) { Log.Error("[DisplayWidgetCenter::Get6AxisSaturationMConfig] Error: " + e.ToString()); }
            return "na";
        }
        /// <summary>
        /// Same rule as the red axis, keyed on code 5a.
        /// </summary>
        private string Get6AxisSaturationYConfig(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null) return "na";

                string config = "na";
                if (ContainsKey(dict, "5a"))
                {
                    if (_edidModelName.ToLower().Contains("vx") || _edidModelName.ToLower().Contains("vp") || _edidModelName.ToLower().Contains("vy") || _edidModelName.ToLower().Contains("vz") || _edidModelName.ToLower().Contains("vu") || _edidModelName.ToLower().Contains("va") || _edidModelName.ToLower().Contains("vt") || _edidModelName.ToLower().Contains("be"))
                        config = "0, 10, 20, 30, 40, 50, 60, 70, 80, 90, 100";
                    else
                        config = "100";
                }
                Log.Information("[DisplayWidgetCenter::Get6AxisSaturationYConfig] Support 0x5A: " + config);
                return config;
            }
            catch (Exception e) { Log.Error("[DisplayWidgetCenter::Get6AxisSaturationYConfig] Error: " + e.ToString()); }
            return "na";
        }
        /// <summary>
        /// Same read-and-report pattern as brightness, over code 16 through GetRed: a zero or
        /// absent read gives "100", otherwise the number read.
        /// </summary>
        private string GetRedGainConfig(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null) return "na";

                string config = "na";
                uint max = 0, present = 0;
                if (ContainsKey(dict, "16"))
                {
                    for (var i = 0; i <= 3; i++)
                    {
                        if (i > 0) Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                        if (vcpAPI.GetRed(_capabilityPtr, ref max, ref present)) break;
                    }
                }
                if (present == 0) config = "100";
                else config = present.ToString();
                Log.Information("[DisplayWidgetCenter::GetRedGainConfig] Support 0x16: " + config);
                return config;
            }
            catch (Exception e) { Log.Error("[DisplayWidgetCenter::GetRedGainConfig] Error: " + e.ToString()); }
            return "na";
        }
        /// <summary>
        /// Same pattern on code 18 through GetGreen.
        /// </summary>
        private string GetGreenGainConfig(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null) return "na";

                string config = "na";
                uint max = 0, present = 0;
                if (ContainsKey(dict, "18"))
                {
                    for (var i = 0; i <= 3; i++)
                    {
                        if (i > 0) Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                        if (vcpAPI.GetGreen(_capabilityPtr, ref max, ref present)) break;
                    }
                }
                if (present == 0) config = "100";
                else config = present.ToString();
                Log.Information("[DisplayWidgetCenter::GetGreenGainConfig] Support 0x18: " + config);
                return config;
            }
            catch (Exception e) { Log.Error("[DisplayWidgetCenter::GetGreenGainConfig] Error: " + e.ToString()); }
            return "na";
        }
        /// <summary>
        /// Same pattern on code 1a through GetBlue.
        /// </summary>
        private string GetBlueGainConfig(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null) return "na";

                string config = "na";
                uint max = 0, present = 0;
                if (ContainsKey(dict, "1a"))
                {
                    for (var i = 0; i <= 3; i++)
                    {
                        if (i > 0) Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                        if (vcpAPI.GetBlue(_capabilityPtr, ref max, ref present)) break;
                    }
                }
                if (present == 0) config = "100";
                else config = present.ToString();
                Log.Information("[DisplayWidgetCenter::GetBlueGainConfig] Support 0x1A: " + config);
                return config;
            }
            catch (Exception e) { Log.Error("[DisplayWidgetCenter::GetBlueGainConfig] Error: " + e.ToString()); }
            return "na";
        }
        /// <summary>
        /// Same pattern on code 6c through GetBlackLevelRed; as with the gains, a dictionary
        /// without the code still yields "100".
        /// </summary>
        private string GetRedOffsetConfig(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null) return "na";

                string config = "na";
                uint max = 0, present = 0;
                if (ContainsKey(dict, "6c"))
                {
                    for (var i = 0; i <= 3; i++)
                    {
                        if (i > 0) Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                        if (vcpAPI.GetBlackLevelRed(_capabilityPtr, ref max, ref present)) break;
                    }
                }
                if (present == 0) config = "100";
                else config = present.ToString();
                Log.Information("[DisplayWidgetCenter::GetRedOffsetConfig] Support 0x6C: " + config);
                return config;
            }
            catch (Exception e) { Log.Error("[DisplayWidgetCenter::GetRedOffsetConfig] Error: " + e.ToString()); }
            return "na";
        }
        /// <summary>
        /// Same pattern on code 6e through GetBlackLevelGreen.
        /// </summary>
        private string GetGreenOffsetConfig(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null) return "na";

                string config = "na";
                uint max = 0, present = 0;
                if (ContainsKey(dict, "6e"))
                {
                    for (var i = 0; i <= 3; i++)
                    {
                        if (i > 0) Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                        if (vcpAPI.GetBlackLevelGreen(_capabilityPtr, ref max, ref present)) break;
                    }
                }
                if (present == 0) config = "100";
                else config = present.ToString();
                Log.Information("[DisplayWidgetCenter::GetGreenOffsetConfig] Support 0x6E: " + config);
                return config;
            }
            catch (Exception e) { Log.Error("[DisplayWidgetCenter::GetGreenOffsetConfig] Error: " + e.ToString()); }
            return "na";
        }
        /// <summary>
        /// Same pattern on code 70 through GetBlackLevelBlue.
        /// </summary>
        private string GetBlueOffsetConfig(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null) return "na";

                string config = "na";
                uint max = 0, present = 0;
                if (ContainsKey(dict, "70"))
                {
                    for (var i = 0; i <= 3; i++)
                    {
                        if (i > 0) Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                        if (vcpAPI.GetBlackLevelBlue(_capabilityPtr, ref max, ref present)) break;
                    }
                }
                if (present == 0) config = "100";
                else config = present.ToString();
                Log.Information("[DisplayWidgetCenter::GetBlueOffsetConfig] Support 0x70: " + config);
                return config;
            }
            catch (Exception e) { Log.Error("[DisplayWidgetCenter::GetBlueOffsetConfig] Error: " + e.ToString()); }
            return "na";
        }
        /// <summary>
        /// Presence of code 62 alone gives the fixed "100".
        /// </summary>
        private string GetVolumeConfig(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null) return "na";

                string config = "na";
                if (ContainsKey(dict, "62")) config = "100";

                Log.Information("[DisplayWidgetCenter::GetVolumeConfig] Support 0x62: " + config);
                return config;
            }
            catch (Exception e) { Log.Error("[DisplayWidgetCenter::GetVolumeConfig] Error: " + e.ToString()); }
            return "na";
        }
        /// <summary>
        /// Decides support from a capability bit rather than key presence: the first sub-value of
        /// fd is read as hex, and bit 0x02 is tested in its only byte or, when it has two or more
        /// bytes, in its second byte.
        /// </summary>
        private string GetASCRConfig(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null) return "na";

                string config = "na";
                bool flag = false;
                // "fd": ["02"] (2bit: luminance, 1bit: scene)
                List<string> fd = GetSubKeys(dict, "fd");
                // A missing or empty fd list returns "na" before any logging.
                if (fd == null || fd.Count == 0) return "na";
                // An odd-length first sub-value throws here, and the catch turns it into "na".
                byte[] byteArray = HexStringToByteArray(fd[0]);
                // "02" sets the flag, "0002" tests its second byte 0x02 and also sets it, while
                // "0100" tests 0x00 and leaves it clear. An empty first sub-value yields no bytes,
                // neither branch runs, and the result is "na".
                if (byteArray.Length == 1)
                    flag = (byteArray[0] & 0x02) != 0;
                else if (byteArray.Length >= 2)
                    flag = (byteArray[1] & 0x02) != 0;

                if (flag) config = "off, on";

                Log.Information("[DisplayWidgetCenter::GetASCRConfig] Support 0xFD: " + config);
                return config;
            }
            catch (Exception e) { Log.Error("[DisplayWidgetCenter::GetASCRConfig] Error: " + e.ToString()); }
            return "na";
        }

        /// <summary>
        /// Support comes from the model name alone: a name containing "vg", "pg" or "xg" gets "off,
        /// on". The dictionary is ignored, and with no try block a null name throws to
        /// GetSaveDisplayCapabilityConfig.
        /// </summary>
        private string GetAiVisualConfig(Dictionary<string, List<string>> dict)
        {
            if (_edidModelName.ToLower().Contains("vg") || _edidModelName.ToLower().Contains("pg") || _edidModelName.ToLower().Contains("xg"))
                return "off, on";

            return "na";
        }

        /// <summary>
        /// Same bit-test scheme as ASCR on code fc, testing bit 0x08: "08" sets the flag and "0800"
        /// leaves it clear because the second byte is tested.
        /// </summary>
        private string GetAudioMuteConfig(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null) return "na";

                string config = "na";
                bool flag = false;
                // "fc": ["08"] (1bit: mute)
                List<string> fc = GetSubKeys(dict, "fc");
                if (fc == null || fc.Count == 0) return "na";
                byte[] byteArray = HexStringToByteArray(fc[0]);
                if (byteArray.Length == 1)
                    flag = (byteArray[0] & 0x08) != 0;
                else if (byteArray.Length >= 2)
                    flag = (byteArray[1] & 0x08) != 0;

                if (flag) config = "off, on";

                Log.Information("[DisplayWidgetCenter::GetAudioMuteConfig] Support 0xFC: " + config);
                return config;
            }
            catch (Exception e) { Log.Error("[DisplayWidgetCenter::GetAudioMuteConfig] Error: " + e.ToString()); }
            return "na";
        }

        /// <summary>
        /// Presence of code e1 alone gives "off, on".
        /// </summary>
        private string GetPowerSavingConfig(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null) return "na";

                string config = "na";
                if (ContainsKey(dict, "e1")) config = "off, on";

                Log.Information("[DisplayWidgetCenter::GetPowerSavingConfig] Support 0xE1: " + config);
                return config;
            }
            catch (Exception e) { Log.Error("[DisplayWidgetCenter::GetPowerSavingConfig] Error: " + e.ToString()); }
            return "na";
        }
        /// <summary>
        /// Builds the HDR choice list in stages whose order matters: pg, xg and vg names first
        /// collect HDR10 and Dolby Vision labels from code e2, "pa" names then add the PQ group
        /// when e3 lists 14, and only if both left "na" does HDRInfo decide between "off, on" and
        /// "na".
        /// </summary>
        private string GetHDRSettingsConfig(Dictionary<string, List<string>> dict, string modelName)
        {
            try
            {
                if (dict == null) return "na";

                string config = "na";
                // Only names containing pg, xg or vg look at code e2.
                if (_edidModelName.ToLower().Contains("pg") || _edidModelName.ToLower().Contains("xg") || _edidModelName.ToLower().Contains("vg"))
                {
                    if (ContainsKey(dict, "e2"))
                    {
                        // Each listed sub-value adds one label in fixed order, and the first label
                        // found also brings the leading "off"; e2 listing "01" and "05" gives
                        // "off, HDR10_Cinema, DolbyVision_Bright", which ParseStringValueToVCPUint
                        // maps case-insensitively to 257 and 517.
                        if (ContainsSubKey(dict, "e2", "01")) config = "off, HDR10_Cinema";
                        if (ContainsSubKey(dict, "e2", "02")) { if (config == "na") config = "off, HDR10_Gaming"; else config += ", HDR10_Gaming"; }
                        if (ContainsSubKey(dict, "e2", "03")) { if (config == "na") config = "off, HDR10_Console"; else config += ", HDR10_Console"; }
                        if (ContainsSubKey(dict, "e2", "04")) { if (config == "na") config = "off, HDR10_400_True_Black"; else config += ", HDR10_400_True_Black"; }
                        if (ContainsSubKey(dict, "e2", "05")) { if (config == "na") config = "off, DolbyVision_Bright"; else config += ", DolbyVision_Bright"; }
                        if (ContainsSubKey(dict, "e2", "06")) { if (config == "na") config = "off, DolbyVision_Dark"; else config += ", DolbyVision_Dark"; }
                        if (ContainsSubKey(dict, "e2", "07")) { if (config == "na") config = "off, DolbyVision_Gaming"; else config += ", DolbyVision_Gaming"; }
                    }
                }
                // A "pa" name whose e3 list holds "14" gets the PQ group; if an earlier step
                // already filled config, the whole group, its own "off" included, is appended.
                if (_edidModelName.ToLower().Contains("pa") && ContainsSubKey(dict, "e3", "14"))
                {
                    if (config == "na") config = "off, HDR_PQ_Optimized, HDR_PQ_Clip, HDR_PQ_Basic";
                    else config += ", off, HDR_PQ_Optimized, HDR_PQ_Clip, HDR_PQ_Basic";
                }
                // Reached only when no series-specific label applied, which includes every name
                // outside those series.
                if (config == "na")
                {
                    // The final answer is delegated to HDRInfo.IsDeviceHDRSupport for this model
                    // name.
                    HDRInfo hdrInfo = new HDRInfo();
                    if (hdrInfo.IsDeviceHDRSupport(modelName)) config = "off, on";
                    else config = "na";
                }

                Log.Information("[DisplayWidgetCenter::GetHDRSettingsConfig] Support 0xE2: " + config);
                return config;
            }
            catch (Exception e) { Log.Error("[DisplayWidgetCenter::GetHDRSettingsConfig] Error: " + e.ToString()); }
            return "na";
        }

        /// <summary>
        /// Two rules: "pa" names get a level list whose length comes from the lowest listed level
        /// code, and every other name gets "off, on" when e5 lists "04".
        /// </summary>
        private string GetDynamicDimmingConfig(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null) return "na";

                string config = "na";
                if (_edidModelName.ToLower().Contains("pa"))
                {
                    List<string> e5 = GetSubKeys(dict, "e5");
                    // For "pa" names a missing or empty e5 returns "na" before logging.
                    if (e5 == null || e5.Count == 0) return "na";
                    // Only the byte count of the first sub-value is used below; its byte values
                    // are not.
                    byte[] byteArray = HexStringToByteArray(e5[0]);
                    // A one-byte first sub-value such as "03" gives "na"; two or more bytes, such
                    // as "0003", go on to the level checks.
                    if (byteArray.Length == 1)
                        return "na";
                    else if (byteArray.Length >= 2)
                    {
                        // The else-if chain stops at the lowest listed code, so e5 = ["0003",
                        // "02", "04"] gives "off, Level1, Level2" from "02"; if none of "00" to
                        // "05" is listed, the result stays "na".
                        if (ContainsSubKey(dict, "e5", "00")) config = "off";
                        else if (ContainsSubKey(dict, "e5", "01")) config = "off, Level1";
                        else if (ContainsSubKey(dict, "e5", "02")) config = "off, Level1, Level2";
                        else if (ContainsSubKey(dict, "e5", "03")) config = "off, Level1, Level2, Level3";
                        else if (ContainsSubKey(dict, "e5", "04")) config = "off, Level1, Level2, Level3, Level4";
                        else if (ContainsSubKey(dict, "e5", "05")) config = "off, Level1, Level2, Level3, Level4, Level5";
                    }
                }
                else
                {
                    // Code e5 is shared with shadow boost; here only the sub-value "04" counts.
                    if (ContainsSubKey(dict, "e5", "04")) config = "off, on";
                }

                Log.Information("[DisplayWidgetCenter::GetDynamicDimmingConfig] Support 0xE5: " + config);
                return config;
            }
            catch (Exception e) { Log.Error("[DisplayWidgetCenter::GetDynamicDimmingConfig] Error: " + e.ToString()); }
            return "na";
        }

        /// <summary>
        /// Same bit-test scheme on code fc with bit 0x10: "10" sets the flag, and so does "0010"
        /// through its second byte.
        /// </summary>
        private string GetAutoSourceDetectionConfig(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null) return "na";

                string config = "na";
                bool flag = false;
                // "fc": ["10"] (1bit: input change)
                List<string> fc = GetSubKeys(dict, "fc");
                if (fc == null || fc.Count == 0) return "na";
                byte[] byteArray = HexStringToByteArray(fc[0]);
                if (byteArray.Length == 1)
                    flag = (byteArray[0] & 0x10) != 0;
                else if (byteArray.Length >= 2)
                    flag = (byteArray[1] & 0x10) != 0;

                if (flag) config = "off, on";

                Log.Information("[DisplayWidgetCenter::GetAutoSourceDetectionConfig] Support 0xFC: " + config);
                return config;
            }
            catch (Exception e) { Log.Error("[DisplayWidgetCenter::GetAutoSourceDetectionConfig] Error: " + e.ToString()); }
            return "na";
        }

        /// <summary>
        /// "pa" names are excluded before the dictionary is checked, since GetDisplayModeConfig
        /// reads e3 as their mode list; for other names the presence of e3 gives "off, on".
        /// </summary>
        private string GetCrosshairConfig(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null) return "na";
                if (_edidModelName.ToLower().Contains("pa")) return "na";

                string config = "na";
                if (ContainsKey(dict, "e3")) config = "off, on";

                Log.Information("[DisplayWidgetCenter::GetCrosshairConfig] Support 0xE3: " + config);
                return config;
            }
            catch (Exception e) { Log.Error("[DisplayWidgetCenter::GetCrosshairConfig] Error: " + e.ToString()); }
            return "na";
        }
        /// <summary>
        /// Excludes "pa" names, then the presence of ea gives "off, on".
        /// </summary>
        private string GetFPSCounterConfig(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null) return "na";
                if (_edidModelName.ToLower().Contains("pa")) return "na";

                string config = "na";
                if (ContainsKey(dict, "ea")) config = "off, on";

                Log.Information("[DisplayWidgetCenter::GetFPSCounterConfig] Support 0xEA: " + config);
                return config;
            }
            catch (Exception e) { Log.Error("[DisplayWidgetCenter::GetFPSCounterConfig] Error: " + e.ToString()); }
            return "na";
        }
        /// <summary>
        /// Excludes "pa" names, whose e4 list GetInputRangeConfig reads as input range, then builds
        /// the timer list from sub-values 00 to 05.
        /// </summary>
        private string GetGamePlusTimerConfig(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null) return "na";
                if (_edidModelName.ToLower().Contains("pa")) return "na";

                string config = "na";
                if (ContainsKey(dict, "e4"))
                {
                    // "00" contributes "off" and each later code adds its label in order; e4 =
                    // ["00", "01", "04"] gives "off, 30, 60", and without "00" the list simply
                    // starts at the first label found.
                    if (ContainsSubKey(dict, "e4", "00")) config = "off";
                    if (ContainsSubKey(dict, "e4", "01")) { if (config == "na") config = "30"; else config += ", 30"; }
                    if (ContainsSubKey(dict, "e4", "02")) { if (config == "na") config = "40"; else config += ", 40"; }
                    if (ContainsSubKey(dict, "e4", "03")) { if (config == "na") config = "50"; else config += ", 50"; }
                    if (ContainsSubKey(dict, "e4", "04")) { if (config == "na") config = "60"; else config += ", 60"; }
                    if (ContainsSubKey(dict, "e4", "05")) { if (config == "na") config = "90"; else config += ", 90"; }
                }

                Log.Information("[DisplayWidgetCenter::GetGamePlusTimerConfig] Support 0xE4: " + config);
                return config;
            }
            catch (Exception e) { Log.Error("[DisplayWidgetCenter::GetGamePlusTimerConfig] Error: " + e.ToString()); }
            return "na";
        }
        /// <summary>
        /// Excludes "pa" names, then the presence of e7 gives "off, on".
        /// </summary>
        private string GetDisplayAlignmentConfig(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null) return "na";
                if (_edidModelName.ToLower().Contains("pa")) return "na";

                string config = "na";
                if (ContainsKey(dict, "e7")) config = "off, on";

                Log.Information("[DisplayWidgetCenter::GetDisplayAlignmentConfig] Support 0xE7: " + config);
                return config;
            }
            catch (Exception e) { Log.Error("[DisplayWidgetCenter::GetDisplayAlignmentConfig] Error: " + e.ToString()); }
            return "na";
        }

        /// <summary>
        /// Picks one of three label tables by model name and appends, in fixed order, a label for
        /// each listed sub-value of code 14; without code 14 no sub-value matches and the result is
        /// "na".
        /// </summary>
        private string GetColorTemperatureConfig(Dictionary<string, List<string>> dict)
        {
            /**
             * Gaming(PG): 0x05 -> 6500K / 0x06 -> 7500K / 0x08 -> 9300K
             * MainStream(VZ): 0x05 -> Warm / 0x06 -> Normal / 0x08 -> Cool
             * 0x03 -> 4000K / 0x04 -> 5000K / 0x05 -> 6500K / 0x06 -> 7500K / 0x07 -> 8200K / 0x08 -> 9300K / 0x09 -> 10000K / 0x0b -> User
             * ProArt: 0x04 -> 5000K / 0x05 -> 6500K / 0x06 -> 7500K / 0x08 -> 9300K / 0x0e -> 5500K / 0x0f -> P3Theater / 0x10 -> 12000K / 0x11 -> M_Model 
             */

            try
            {
                if (dict == null) return "na";

                string config = "na";
                // Assigns the value config already holds; the "na" outcome for a missing key comes
                // from the failed sub-value checks below.
                if (!ContainsKey(dict, "14")) config = "na";
                // Tested first, so a name containing both "pa" and a mainstream substring uses the
                // ProArt labels.
                if (_edidModelName.ToLower().Contains("pa"))
                {
                    if (ContainsSubKey(dict, "14", "04")) config = "5000K";
                    if (ContainsSubKey(dict, "14", "05")) { if (config == "na") config = "6500K"; else config += ", 6500K"; }
                    if (ContainsSubKey(dict, "14", "06")) { if (config == "na") config = "7500K"; else config += ", 7500K"; }
                    if (ContainsSubKey(dict, "14", "08")) { if (config == "na") config = "9300K"; else config += ", 9300K"; }
                    if (ContainsSubKey(dict, "14", "0e")) { if (config == "na") config = "5500K"; else config += ", 5500K"; }
                    if (ContainsSubKey(dict, "14", "0f")) { if (config == "na") config = "P3-Theater"; else config += ", P3-Theater"; }
                    if (ContainsSubKey(dict, "14", "10")) { if (config == "na") config = "12000K"; else config += ", 12000K"; }
                    if (ContainsSubKey(dict, "14", "11")) { if (config == "na") config = "M_Model"; else config += ", M_Model"; }
                }
                else if (_edidModelName.ToLower().Contains("vx") || _edidModelName.ToLower().Contains("vp") || _edidModelName.ToLower().Contains("vy") || _edidModelName.ToLower().Contains("vz") || _edidModelName.ToLower().Contains("vu") || _edidModelName.ToLower().Contains("va") || _edidModelName.ToLower().Contains("vt") || _edidModelName.ToLower().Contains("be") || _edidModelName.ToLower().Contains("vg") || _edidModelName.ToLower().Contains("mb"))
                {
                    // Warm, Normal and Cool stand for sub-values 05, 06 and 08;
                    // ParseStringValueToVCPUint sends them back to raw 5, 6 and 8, the same raw
                    // values as 6500K, 7500K and 9300K.
                    if (ContainsSubKey(dict, "14", "05")) config = "Warm";
                    if (ContainsSubKey(dict, "14", "06")) { if (config == "na") config = "Normal"; else config += ", Normal"; }
                    if (ContainsSubKey(dict, "14", "08")) { if (config == "na") config = "Cool"; else config += ", Cool"; }
                }
                else
                {
                    // Every remaining name gets Kelvin labels; code 14 listing "05", "08" and "0b"
                    // gives "6500K, 9300K, User".
                    if (ContainsSubKey(dict, "14", "03")) config = "4000K";
                    if (ContainsSubKey(dict, "14", "04")) { if (config == "na") config = "5000K"; else config += ", 5000K"; }
                    if (ContainsSubKey(dict, "14", "05")) { if (config == "na") config = "6500K"; else config += ", 6500K"; }
                    if (ContainsSubKey(dict, "14", "06")) { if (config == "na") config = "7500K"; else config += ", 7500K"; }
                    if (ContainsSubKey(dict, "14", "07")) { if (config == "na") config = "8200K"; else config += ", 8200K"; }
                    if (ContainsSubKey(dict, "14", "08")) { if (config == "na") config = "9300K"; else config += ", 9300K"; }
                    if (ContainsSubKey(dict, "14", "09")) { if (config == "na") config = "10000K"; else config += ", 10000K"; }
                    if (ContainsSubKey(dict, "14", "0b")) { if (config == "na") config = "User"; else config += ", User"; }
                }

                Log.Information("[DisplayWidgetCenter::GetColorTemperatureConfig] Support 0x14: " + config);
                return config;
            }
            catch (Exception e) { Log.Error("[DisplayWidgetCenter::GetColorTemperatureConfig] Error: " + e.ToString()); }
            return "na";
        }

        /// <summary>
        /// Chooses the VCP code as well as the labels: "pa" names read e3, names with the
        /// mainstream substrings read dc with one table, and the rest read dc with another, each
        /// appending labels in the fixed order of its checks.
        /// </summary>
        private string GetDisplayModeConfig(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null) return "na";

                string config = "na";
                if (_edidModelName.ToLower().Contains("pa"))
                {
                    // Repeats the value config already holds; a missing e3 leads to "na" through
                    // the failed checks below.
                    if (!ContainsKey(dict, "e3")) config = "na";
                    // e3 listing "01", "05" and "14" gives "Native, sRGB, HDR";
                    // ParseStringValueToVCPUint turns these labels into raw values that differ
                    // from the sub-value codes, for example "Native" becomes 511.
                    if (ContainsSubKey(dict, "e3", "01")) config = "Native";
                    if (ContainsSubKey(dict, "e3", "05")) { if (config == "na") config = "sRGB"; else config += ", sRGB"; }
                    if (ContainsSubKey(dict, "e3", "08")) { if (config == "na") config = "Adobe_RGB"; else config += ", Adobe_RGB"; }
                    if (ContainsSubKey(dict, "e3", "09")) { if (config == "na") config = "BT.2020"; else config += ", BT.2020"; }
                    if (ContainsSubKey(dict, "e3", "0a")) { if (config == "na") config = "DCI-P3"; else config += ", DCI-P3"; }
                    if (ContainsSubKey(dict, "e3", "0b")) { if (config == "na") config = "DICOM"; else config += ", DICOM"; }
                    if (ContainsSubKey(dict, "e3", "0e")) { if (config == "na") config = "Rec.709"; else config += ", Rec.709"; }
                    if (ContainsSubKey(dict, "e3", "0f")) { if (config == "na") config = "HDR_PQ_DCI"; else config += ", HDR_PQ_DCI"; }
                    if (ContainsSubKey(dict, "e3", "10")) { if (config == "na") config = "HDR_PQ_BT.2020"; else config += ", HDR_PQ_BT.2020"; }
                    if (ContainsSubKey(dict, "e3", "11")) { if (config == "na") config = "HDR_HLG_BT.2100"; else config += ", HDR_HLG_BT.2100"; }
                    if (ContainsSubKey(dict, "e3", "12")) { if (config == "na") config = "HDR_HLG_DCI"; else config += ", HDR_HLG_DCI"; }
                    if (ContainsSubKey(dict, "e3", "13")) { if (config == "na") config = "HDR_Dolby_Vision"; else config += ", HDR_Dolby_Vision"; }
                    if (ContainsSubKey(dict, "e3", "14")) { if (config == "na") config = "HDR"; else config += ", HDR"; }
                    if (ContainsSubKey(dict, "e3", "16")) { if (config == "na") config = "User1"; else config += ", User1"; }
                    if (ContainsSubKey(dict, "e3", "17")) { if (config == "na") config = "User2"; else config += ", User2"; }
                    if (ContainsSubKey(dict, "e3", "18")) { if (config == "na") config = "DICOM_0"; else config += ", DICOM_0"; }
                    if (ContainsSubKey(dict, "e3", "19")) { if (config == "na") config = "DICOM_100"; else config += ", DICOM_100"; }
                    if (ContainsSubKey(dict, "e3", "1a")) { if (config == "na") config = "DICOM_300"; else config += ", DICOM_300"; }
                    if (ContainsSubKey(dict, "e3", "1b")) { if (config == "na") config = "DICOM_500"; else config += ", DICOM_500"; }
                    if (ContainsSubKey(dict, "e3", "1c")) { if (config == "na") config = "DICOM_50"; else config += ", DICOM_50"; }
                    if (ContainsSubKey(dict, "e3", "1d")) { if (config == "na") config = "DICOM_Auto"; else config += ", DICOM_Auto"; }
                    if (ContainsSubKey(dict, "e3", "1e")) { if (config == "na") config = "User3"; else config += ", User3"; }
                    //PA43Q
                    if (ContainsSubKey(dict, "e3", "1f")) { if (config == "na") config = "Display_P3"; else config += ", Display_P3"; }
                    if (ContainsSubKey(dict, "e3", "20")) { if (config == "na") config = "M_Model_P3"; else config += ", M_Model_P3"; }
                }
                else if (_edidModelName.ToLower().Contains("vx") || _edidModelName.ToLower().Contains("vp") || _edidModelName.ToLower().Contains("vy") || _edidModelName.ToLower().Contains("vz") || _edidModelName.ToLower().Contains("vu") || _edidModelName.ToLower().Contains("va") || _edidModelName.ToLower().Contains("vt") || _edidModelName.ToLower().Contains("be") || _edidModelName.ToLower().Contains("mb") || _edidModelName.ToLower().Contains("mq"))
                {
                    if (!ContainsKey(dict, "dc")) config = "na";
                    // In this table sub-value 01 means Theater and 04 Standard, while the last
                    // branch reads the same codes as Cinema and User.
                    if (ContainsSubKey(dict, "dc", "01")) config = "Theater";
                    if (ContainsSubKey(dict, "dc", "02")) { if (config == "na") config = "Scenery"; else config += ", Scenery"; }
                    if (ContainsSubKey(dict, "dc", "03")) { if (config == "na") config = "sRGB"; else config += ", sRGB"; }
                    if (ContainsSubKey(dict, "dc", "04")) { if (config == "na") config = "Standard"; else config += ", Standard"; }
                    if (ContainsSubKey(dict, "dc", "05")) { if (config == "na") config = "Game"; else config += ", Game"; }
                    if (ContainsSubKey(dict, "dc", "06")) { if (config == "na") config = "NightView"; else config += ", NightView"; }
                    if (ContainsSubKey(dict, "dc", "07")) { if (config == "na") config = "Reading"; else config += ", Reading"; }
                    if (ContainsSubKey(dict, "dc", "08")) { if (config == "na") config = "Darkroom"; else config += ", Darkroom"; }
                    // The else binds to the inner if, so "User" is added only for names containing
                    // "mb"; for other names in this branch sub-value 09 is skipped.
                    if (ContainsSubKey(dict, "dc", "09")) { if (_edidModelName.ToLower().Contains("mb")) if (config == "na") config = "User"; else config += ", User"; }
                }
                else
                {
                    // Default table: dc listing "01", "07" and "0a" gives "Cinema, FPS,
                    // sRGBCalibration".
                    if (!ContainsKey(dict, "dc")) config = "na";
                    if (ContainsSubKey(dict, "dc", "01")) config = "Cinema";
                    if (ContainsSubKey(dict, "dc", "02")) { if (config == "na") config = "Scenery"; else config += ", Scenery"; }
                    if (ContainsSubKey(dict, "dc", "03")) { if (config == "na") config = "sRGB"; else config += ", sRGB"; }
                    if (ContainsSubKey(dict, "dc", "04")) { if (config == "na") config = "User"; else config += ", User"; }
                    if (ContainsSubKey(dict, "dc", "05")) { if (config == "na") config = "Racing"; else config += ", Racing"; }
                    if (ContainsSubKey(dict, "dc", "06")) { if (config == "na") config = "RTS/RPG"; else config += ", RTS/RPG"; }
                    if (ContainsSubKey(dict, "dc", "07")) { if (config == "na") config = "FPS"; else config += ", FPS"; }
                    if (ContainsSubKey(dict, "dc", "08")) { if (config == "na") config = "MOBA"; else config += ", MOBA"; }
                    if (ContainsSubKey(dict, "dc", "09")) { if (config == "na") config = "NightVision"; else config += ", NightVision"; }
                    if (ContainsSubKey(dict, "dc", "0a")) { if (config == "na") config = "sRGBCalibration"; else config += ", sRGBCalibration"; }
                }


                Log.Information("[DisplayWidgetCenter::GetDisplayModeConfig] Support 0xDC/0xE3: " + config);
                return config;
            }
            catch (Exception e) { Log.Error("[DisplayWidgetCenter::GetDisplayModeConfig] Error: " + e.ToString()); }
            return "na";
        }

        /// <summary>
        /// Turns the filter range read over code e6 into either a level list or a bare number;
        /// ParseStringValueToVCPUint accepts both forms back.
        /// </summary>
        private string GetBlueLightFilterConfig(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null) return "na";

                string config = "na";
                uint max = 0, present = 0;
                if (ContainsKey(dict, "e6"))
                {
                    // Up to four attempts with a delay before each retry; the mapping below runs
                    // on whatever present holds afterwards, and a 0 there gives "off".
                    for (var i = 0; i <= 3; i++)
                    {
                        if (i > 0) Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                        if (vcpAPI.GetBlueLightFilter(_capabilityPtr, ref max, ref present)) break;
                    }

                    // GetBlueLightFilter fills its fourth argument with the maximum, so present
                    // holds the range top here. A range top above 5 is exported as the number
                    // itself. A range top from 0 to 5 gives a list of present + 1 labels; for
                    // example, 3 gives "off, level1, level2, level3". If key e6 is absent, nothing
                    // is read and the result stays "na".
                    if (present > 5)
                        config = present.ToString();
                    else
                    {
                        switch (present)
                        {
                            case 0: config = "off"; break;
                            case 1: config = "off, level1"; break;
                            case 2: config = "off, level1, level2"; break;
                            case 3: config = "off, level1, level2, level3"; break;
                            case 4: config = "off, level1, level2, level3, level4"; break;
                            case 5: config = "off, level1, level2, level3, level4, level5"; break;
                        }
                    }
                }

                Log.Information("[DisplayWidgetCenter::GetBlueLightFilterConfig] Support 0xE6: " + config);
                return config;
            }
            catch (Exception e) { Log.Error("[DisplayWidgetCenter::GetBlueLightFilterConfig] Error: " + e.ToString()); }
            return "na";
        }

        /// <summary>
        /// Needs nothing from the monitor and ignores the dictionary even when it is null;
        /// ParseStringValueToVCPUint maps 90 to raw 3 and 270 to raw 1.
        /// </summary>
        private string GetRotationConfig(Dictionary<string, List<string>> dict)
        {
            try
            {
                // The try and catch cannot be reached by a failure here since only a literal is
                // assigned.
                string config = "0, 90, 180, 270";
                return config;
            }
            catch (Exception e) { Log.Error("[DisplayWidgetCenter::GetRotationConfig] Error: " + e.ToString()); }
            return "na";
        }

        /// <summary>
        /// Only "pa" names can report sharpness; for them code 87 gives a ten-step list that
        /// ParseStringValueToVCPUint maps to raw 0 to 10, so "70" becomes 7.
        /// </summary>
        private string GetSharpnessConfig(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null) return "na";
                if (!_edidModelName.ToLower().Contains("pa")) return "na";

                string config = "na";
                if (ContainsKey(dict, "87")) config = "0, 10, 20, 30, 40, 50, 60, 70, 80, 90, 100";

                Log.Information("[DisplayWidgetCenter::GetSharpnessConfig] Support 0x87: " + config);
                return config;
            }
            catch (Exception e) { Log.Error("[DisplayWidgetCenter::GetSharpnessConfig] Error: " + e.ToString()); }
            return "na";
        }
        /// <summary>
        /// Reads code e5 for every series, listing "off", three levels and Dynamic in fixed order.
        /// </summary>
        private string GetShadowBoostConfig(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null) return "na";

                string config = "na";
                if (ContainsKey(dict, "e5"))
                {
                    if (ContainsSubKey(dict, "e5", "00")) config = "off";
                    // When "00" was absent the first level label starts the list capitalized;
                    // otherwise "level1" is appended in lower case. ParseStringValueToVCPUint
                    // lowercases its input, so both spellings give raw 1.
                    if (ContainsSubKey(dict, "e5", "01")) { if (config == "na") config = "Level1"; else config += ", level1"; }
                    if (ContainsSubKey(dict, "e5", "02")) { if (config == "na") config = "Level2"; else config += ", Level2"; }
                    if (ContainsSubKey(dict, "e5", "03")) { if (config == "na") config = "Level3"; else config += ", Level3"; }
                    if (ContainsSubKey(dict, "e5", "04")) { if (config == "na") config = "Dynamic"; else config += ", Dynamic"; }
                }

                Log.Information("[DisplayWidgetCenter::GetShadowBoostConfig] Support 0xE5: " + config);
                return config;
            }
            catch (Exception e) { Log.Error("[DisplayWidgetCenter::GetShadowBoostConfig] Error: " + e.ToString()); }
            return "na";
        }
        /// <summary>
        /// Presence of code ec gives the two fixed reset choices without reading the monitor.
        /// </summary>
        private string GetResetModeDefaultsConfig(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null) return "na";

                string config = "na";
                if (ContainsKey(dict, "ec")) config = "PresentMode, All";

                Log.Information("[DisplayWidgetCenter::GetResetModeDefaultsConfig] Support 0xEC: " + config);
                return config;
            }
            catch (Exception e) { Log.Error("[DisplayWidgetCenter::GetResetModeDefaultsConfig] Error: " + e.ToString()); }
            return "na";
        }
        /// <summary>
        /// Gamma labels come from sub-values of code 72, appended in fixed order.
        /// </summary>
        private string GetGammaConfig(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null) return "na";

                string config = "na";
                if (ContainsKey(dict, "72"))
                {
                    // Each sub-value is the raw value in hex: "50" is 80, "64" 100, "78" 120, "8c"
                    // 140 and "a0" 160, the numbers ParseStringValueToVCPUint returns for 1.8 to
                    // 2.6. Code 72 listing "78" and "8c" gives "2.2, 2.4".
                    if (ContainsSubKey(dict, "72", "50")) config = "1.8";
                    if (ContainsSubKey(dict, "72", "64")) { if (config == "na") config = "2.0"; else config += ", 2.0"; }
                    if (ContainsSubKey(dict, "72", "78")) { if (config == "na") config = "2.2"; else config += ", 2.2"; }
                    if (ContainsSubKey(dict, "72", "8c")) { if (config == "na") config = "2.4"; else config += ", 2.4"; }
                    if (ContainsSubKey(dict, "72", "a0")) { if (config == "na") config = "2.6"; else config += ", 2.6"; }
                }
                Log.Information("[DisplayWidgetCenter::GetGammaConfig] Support 0x72: " + config);
                return config;
            }
            catch (Exception e) { Log.Error("[DisplayWidgetCenter::GetGammaConfig] Error: " + e.ToString()); }
            return "na";
        }
        /// <summary>
        /// Only "pa" names read input range, from code e4, which other series read as the timer;
        /// sub-values 00 to 04 become Auto through SDI_FULL in order.
        /// </summary>
        private string GetInputRangeConfig(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null) return "na";
                // Non-ProArt names return here before the dictionary is searched.
                if (!_edidModelName.ToLower().Contains("pa")) return "na";

                string config = "na";
                if (ContainsKey(dict, "e4"))
                {
                    if (ContainsSubKey(dict, "e4", "00")) config = "Auto";
                    if (ContainsSubKey(dict, "e4", "01")) { if (config == "na") config = "Full"; else config += ", Full"; }
                    if (ContainsSubKey(dict, "e4", "02")) { if (config == "na") config = "Limited_16-235"; else config += ", Limited_16-235"; }
                    if (ContainsSubKey(dict, "e4", "03")) { if (config == "na") config = "Limited_16-254"; else config += ", Limited_16-254"; }
                    if (ContainsSubKey(dict, "e4", "04")) { if (config == "na") config = "SDI_FULL"; else config += ", SDI_FULL"; }
                }
                Log.Information("[DisplayWidgetCenter::GetInputRangeConfig] Support 0xE4: " + config);
                return config;
            }
            catch (Exception e) { Log.Error("[DisplayWidgetCenter::GetInputRangeConfig] Error: " + e.ToString()); }
            return "na";
        }
        private string GetBlackSignalConfig(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null) return "na";

                string config = "na";
                uint max = 0, present = 0;
                // Needs both code f2 and a "pa" name; otherwise the result stays "na" and the
                // monitor is not read.
                if (ContainsKey(dict, "f2") && _edidModelName.ToLower().Contains("pa"))
                {
                    for (var i = 0; i <= 3; i++)
                    {
                        if (i > 0) Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                        if (vcpAPI.GetBlackLevelSignal(_capabilityPtr, ref max, ref present)) break;
                    }

                    // The value GetBlackLevelSignal leaves in present decides the form: exactly
                    // 100 is exported as "100", anything else, including an unwritten 0, gives the
                    // ten-step list.
                    if (present == 100) config = present.ToString();
                    else config = "0, 10, 20, 30, 40, 50, 60, 70, 80, 90, 100";
                }

                Log.Information("[DisplayWidgetCenter::GetBlackSignalConfig] Support 0xF2: " + config);
                return config;
            }
            catch (Exception e) { Log.Error("[DisplayWidgetCenter::GetBlackSignalConfig] Error: " + e.ToString()); }
            return "na";
        }
        private string GetBlackBacklightConfig(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null) return "na";

                string config = "na";
                // Needs both code 6b and a "pa" name before the level range is read from the
                // monitor.
                if (ContainsKey(dict, "6b") && _edidModelName.ToLower().Contains("pa"))
                {
                    uint max = 0, present = 0;
                    for (var i = 0; i <= 3; i++)
                    {
                        if (i > 0) Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                        if (vcpAPI.GetBacklight(_capabilityPtr, ref max, ref present)) break;
                    }

                    // GetBacklight fills its fourth argument with the maximum, so present holds
                    // the range top here. A range top of 2 or less exports the two named levels;
                    // otherwise the range top is exported as the number. The reverse conversion
                    // also looks at the range top: above 2 it gives numbers, otherwise the labels
                    // normal_level and deep_level.
                    if (present <= 2)
                        config = "normal_level, deep_level";
                    else
                        config = present.ToString();
                }

                Log.Information("[DisplayWidgetCenter::GetBlackBacklightConfig] Support 0x6B: " + config);
                return config;
            }
            catch (Exception e) { Log.Error("[DisplayWidgetCenter::GetBlackBacklightConfig] Error: " + e.ToString()); }
            return "na";
        }
        private string GetPixelCleaningReminderConfig(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null) return "na";
                // Only names containing vg, pg or xg pass; for them code f8 gives "off, 2, 4, 8".
                if (!_edidModelName.ToLower().Contains("vg") && !_edidModelName.ToLower().Contains("pg") && !_edidModelName.ToLower().Contains("xg")) return "na";

                string config = "na";
                if (ContainsKey(dict, "f8")) config = "off, 2, 4, 8";

                Log.Information("[DisplayWidgetCenter::GetPixelCleaningReminderConfig] Support 0xF8: " + config);
                return config;
            }
            catch (Exception e) { Log.Error("[DisplayWidgetCenter::GetPixelCleaningReminderConfig] Error: " + e.ToString()); }
            return "na";
        }
        private string GetScreenMoveConfig(Dictionary<string, List<string>> dict)
        {
            try
            {
                if (dict == null) return "na";
                // Same name rule as the pixel cleaning reminder; code f9 gives the four movement
                // strengths.
                if (!_edidModelName.ToLower().Contains("vg") && !_edidModelName.ToLower().Contains("pg") && !_edidModelName.ToLower().Contains("xg")) return "na";

                string config = "na";
                if (ContainsKey(dict, "f9")) config = "off, light, middle, strong";

                Log.Information("[DisplayWidgetCenter::GetScreenMoveConfig] Support 0xF9: " + config);
                return config;
            }
            catch (Exception e) { Log.Error("[DisplayWidgetCenter::GetScreenMoveConfig] Error: " + e.ToString()); }
            return "na";
        }

        /// <summary>
        /// Only names containing "mb" or "mq" with code d8 qualify; the result lists raw sub-values
        /// rather than labels, and the early returns skip logging.
        /// </summary>
        private string GetPowerDeliveryInConfig(Dictionary<string, List<string>> dict)
        {
            try
            {
                string config = "na";
                if (dict == null) return config;
                if (!_edidModelName.ToLower().Contains("mb") && !_edidModelName.ToLower().Contains("mq")) return config;
                if (!ContainsKey(dict, "d8")) return config;

                List<string> d8 = GetSubKeys(dict, "d8");
                if (d8 == null || d8.Count == 0) return "na";
                // Reset to empty so the loop builds the list from scratch.
                config = "";
                // Each sub-value is followed by ", ", so ["01", "03"] becomes "01, 03, " with a
                // trailing separator.
                for (int i = 0; i < d8.Count; i++)
                    config += (d8[i] + ", ");

                Log.Information("[DisplayWidgetCenter::GetPowerDeliveryInConfig] Support 0xD8: " + config);
                return config;
            }
            catch (Exception e) { Log.Error("[DisplayWidgetCenter::GetPowerDeliveryInConfig] Error: " + e.ToString()); }
            return "na";
        }
        /// <summary>
        /// Same as the input side but on code d9, so ["0a"] becomes "0a, ".
        /// </summary>
        private string GetPowerDeliveryOutConfig(Dictionary<string, List<string>> dict)
        {
            try
            {
                string config = "na";
                if (dict == null) return config;
                if (!_edidModelName.ToLower().Contains("mb") && !_edidModelName.ToLower().Contains("mq")) return config;
                if (!ContainsKey(dict, "d9")) return config;

                List<string> d9 = GetSubKeys(dict, "d9");
                if (d9 == null || d9.Count == 0) return "na";
                config = "";
                for (int i = 0; i < d9.Count; i++)
                    config += (d9[i] + ", ");

                Log.Information("[DisplayWidgetCenter::GetPowerDeliveryOutConfig] Support 0xD9: " + config);
                return config;
            }
            catch (Exception e) { Log.Error("[DisplayWidgetCenter::GetPowerDeliveryOutConfig] Error: " + e.ToString()); }
            return "na";
        }
        #endregion

        /// <summary>
        /// Turns a setting name and its display string into the raw number to write over VCP. Item
        /// and value are compared after lower-casing. An unknown item or value leaves 0, and a
        /// failing parse is logged and also returns 0, so a 0 result cannot tell "off" apart from
        /// an error.
        /// </summary>
        public uint ParseStringValueToVCPUint(string modelName, string item, string stringValue)
        {
            uint intValue = 0;

            try
            {
                // A null item throws here, and the catch returns 0.
                switch (item.ToLower())
                {
                    // The display mode table comes from Utils.GetProductLine, not from the name
                    // substrings the exporter uses; product lines outside the four listed leave 0.
                    case "displaymode":
                        switch (Utils.GetProductLine(modelName))
                        {
                            case ProductLine.Gaming:
                                switch (stringValue.ToLower())
                                {
                                    case "cinema": intValue = 1; break;
                                    case "scenery": intValue = 2; break;
                                    case "srgb": intValue = 3; break;
                                    // "user" and "usermode" both give 4 in the Gaming table.
                                    case "user":
                                    case "usermode": intValue = 4; break;
                                    case "racing": intValue = 5; break;
                                    case "rts/rpg": intValue = 6; break;
                                    case "fps": intValue = 7; break;
                                    case "moba": intValue = 8; break;
                                    case "nightvision": intValue = 9; break;
                                    case "srgbcalibration":
                                    case "srgb_calibration": intValue = 10; break;
                                }
                                break;

                            case ProductLine.MainStream:
                            case ProductLine.Portable:
                                switch (stringValue.ToLower())
                                {
                                    // In this table "theater" is 1 and "user" 9, unlike the Gaming
                                    // table where "user" is 4.
                                    case "theater": intValue = 1; break;
                                    case "scenery": intValue = 2; break;
                                    case "srgb": intValue = 3; break;
                                    case "standard": intValue = 4; break;
                                    case "game": intValue = 5; break;
                                    case "nightview": intValue = 6; break;
                                    case "reading": intValue = 7; break;
                                    case "darkroom": intValue = 8; break;
                                    case "user":
                                    case "usermode": intValue = 9; break;
                                }
                                break;

                            case ProductLine.ProArt:
                                switch (stringValue.ToLower())
                                {
                                    // ProArt modes use large raw constants; exported labels must
                                    // match these names after lower-casing, so "Adobe_RGB" becomes
                                    // "adobe_rgb" and gives 2303.
                                    case "native": intValue = 511; break;
                                    case "srgb": intValue = 1535; break;
                                    case "adobergb":
                                    case "adobe_rgb": intValue = 2303; break;
                                    case "bt.2020": intValue = 2559; break;
                                    case "dci-p3": intValue = 2815; break;
                                    case "dicom": intValue = 3071; break;
                                    case "rec.709": intValue = 3839; break;
                                    // Both spellings, with and without the space, give 3840, so
                                    // the text ParseVCPUintToStringValue returns writes back to
                                    // the same value.
                                    case "hdr_pq_dci":
                                    case "hdr_pq _dci": intValue = 3840; break;
                                    case "hdr_pq_bt.2020": intValue = 4096; break;
                                    case "hdr_hlg_bt.2100": intValue = 4607; break;
                                    case "hdr_hlg_dci": intValue = 4863; break;
                                    case "hdr_dolby_vision": intValue = 4867; break;
                                    case "hdr": intValue = 5120; break;
                                    case "usermode1":
                                    case "user1": intValue = 5887; break;
                                    case "usermode2":
                                    case "user2": intValue = 6143; break;
                                    case "usermode3":
                                    case "user3": intValue = 7935; break;
                                    case "dicom_0": intValue = 6144; break;
                                    case "dicom_100": intValue = 6400; break;
                                    case "dicom_300": intValue = 6656; break;
                                    case "dicom_500": intValue = 6912; break;
                                    case "dicom_50": intValue = 7168; break;
                                    case "dicom_auto": intValue = 7424; break;
                                    // PA43Q
                                    case "display_p3": intValue = 7936; break;
                                    case "m_model_p3": intValue = 8192; break;
                                }
                                break;
                        }
                        break;

                    case "brightness":
                        // Numeric settings are parsed as unsigned decimal; text such as "abc",
                        // "-5" or a null value throws, and the method returns 0.
                        intValue = UInt32.Parse(stringValue);
                        break;
                    case "contrast":
                        intValue = UInt32.Parse(stringValue);
                        break;
                    case "saturation":
                        intValue = UInt32.Parse(stringValue);
                        break;
                    case "hue":
                        intValue = UInt32.Parse(stringValue);
                        break;
                    case "volume":
                        intValue = UInt32.Parse(stringValue);
                        break;
                    // Overdrive labels are percentages in steps of 20 mapped to their step index,
                    // so "60" gives 3; ParseVCPUintToStringValue multiplies back by 20.
                    case "overdrive":
                        switch (stringValue.ToLower())
                        {
                            case "off": intValue = 0; break;
                            case "0": intValue = 0; break;
                            case "20": intValue = 1; break;
                            case "40": intValue = 2; break;
                            case "60": intValue = 3; break;
                            case "80": intValue = 4; break;
                            case "100": intValue = 5; break;
                        }
                        break;
                    case "shadowboost":
                        switch (stringValue.ToLower())
                        {
                            case "off": intValue = 0; break;
                            case "level1": intValue = 1; break;
                            case "level2": intValue = 2; break;
                            case "level3": intValue = 3; break;
                            case "dynamic": intValue = 4; break;
                        }
                        break;
                    case "sharpness":
                        // Sharpness labels in steps of 10 map to index 0 to 10, so "70" gives 7.
                        switch (stringValue.ToLower())
                        {
                            case "off": intValue = 0; break;
                            case "0": intValue = 0; break;
                            case "10": intValue = 1; break;
                            case "20": intValue = 2; break;
                            case "30": intValue = 3; break;
                            case "40": intValue = 4; break;
                            case "50": intValue = 5; break;
                            case "60": intValue = 6; break;
                            case "70": intValue = 7; break;
                            case "80": intValue = 8; break;
                            case "90": intValue = 9; break;
                            case "100": intValue = 10; break;
                        }
                        break;
                    case "ascr":
                        switch (stringValue.ToLower())
                        {
                            case "off": intValue = 0; break;
                            case "on": intValue = 1; break;
                        }
                        break;
                    case "gamma":
                        switch (stringValue.ToLower())
                        {
                            // Each raw gamma value equals the sub-value GetGammaConfig looked for,
                            // read as hex.
                            case "1.8": intValue = 80; break;
                            case "2.0": intValue = 100; break;
                            case "2.2": intValue = 120; break;
                            case "2.4": intValue = 140; break;
                            case "2.6": intValue = 160; break;
                        }
                        break;
                    case "bluelightfilter":
                        switch (stringValue.ToLower())
                        {
                            case "off": intValue = 0; break;
                            case "level1": intValue = 1; break;
                            case "level2": intValue = 2; break;
                            case "level3": intValue = 3; break;
                            case "level4": intValue = 4; break;
                            case "level5": intValue = 5; break;
                            // off and level1 to level5 give 0 to 5; any other text is parsed as a
                            // number, the form used when the filter's range top is above 5.
                            default: intValue = UInt32.Parse(stringValue); break;
                        }
                        break;
                    case "colortemperature":
                        // One switch serves all three label tables, so "warm" and "6500k" both
                        // give 5, "normal" and "7500k" 6, and "cool" and "9300k" 8.
                        switch (stringValue.ToLower())
                        {
                            //Gaming
                            case "4000k": intValue = 3; break;
                            case "5000k": intValue = 4; break;
                            case "6500k": intValue = 5; break;
                            case "7500k": intValue = 6; break;
                            case "8200k": intValue = 7; break;
                            case "9300k": intValue = 8; break;
                            case "10000k": intValue = 9; break;
                            case "user": intValue = 11; break;
                            // ProArt
                            case "5500k": intValue = 14; break;
                            // "6308k" is accepted as another spelling for the same raw 15 as
                            // "p3-theater".
                            case "6308k":
                            case "p3-theater": intValue = 15; break;
                            case "12000k": intValue = 16; break;
                            case "m_model": intValue = 17; break;
                            // MainStream
                            case "warm": intValue = 5; break;
                            case "normal": intValue = 6; break;
                            case "cool": intValue = 8; break;
                        }
                        break;
                    case "redgain":
                        intValue = UInt32.Parse(stringValue);
                        break;
                    case "greengain":
                        intValue = UInt32.Parse(stringValue);
                        break;
                    case "bluegain":
                        intValue = UInt32.Parse(stringValue);
                        break;
                    case "redoffset":
                        intValue = UInt32.Parse(stringValue);
                        break;
                    case "greenoffset":
                        intValue = UInt32.Parse(stringValue);
                        break;
                    case "blueoffset":
                        intValue = UInt32.Parse(stringValue);
                        break;
                    case "sixaxissaturationr":
                        intValue = UInt32.Parse(stringValue);
                        break;
                    case "sixaxissaturationg":
                        intValue = UInt32.Parse(stringValue);
                        break;
                    case "sixaxissaturationb":
                        intValue = UInt32.Parse(stringValue);
                        break;
                    case "sixaxissaturationc":
                        intValue = UInt32.Parse(stringValue);
                        break;
                    case "sixaxissaturationm":
                        intValue = UInt32.Parse(stringValue);
                        break;
                    case "sixaxissaturationy":
                        intValue = UInt32.Parse(stringValue);
                        break;
                    case "dynamicdimming":
                        switch (stringValue.ToLower())
                        {
                            // Dynamic dimming labels map to their level number, so "level3" gives
                            // 3.
                            case "off": intValue = 0; break;
                            case "level1": intValue = 1; break;
                            case "level2": intValue = 2; break;
                            case "level3": intValue = 3; break;
                            case "level4": intValue = 4; break;
                            case "level5": intValue = 5; break;
                        }
                        break;
                    case "rotation":
                        switch (stringValue.ToLower())
                        {
                            case "off": intValue = 0; break;
                            case "0": intValue = 0; break;
                            // Raw rotation values run against the degrees: 90 gives 3, 180 gives 2
                            // and 270 gives 1.
                            case "90": intValue = 3; break;
                            case "180": intValue = 2; break;
                            case "270": intValue = 1; break;
                        }
                        break;
                    case "inputrange":
                        switch (stringValue.ToLower())
                        {
                            // Input range labels map in the order GetInputRangeConfig lists them,
                            // so "full" gives 1.
                            case "auto": intValue = 0; break;
                            case "full": intValue = 1; break;
                            case "limited_16-235": intValue = 2; break;
                            case "limited_16-254": intValue = 3; break;
                            case "sdi_full": intValue = 4; break;
                        }
                        break;
                    case "blacksignal":
                        intValue = UInt32.Parse(stringValue);
                        break;
                    case "blackbacklight":
                        switch (stringValue.ToLower())
                        {
                            case "normal_level": intValue = 0; break;
                            case "deep_level": intValue = 1; break;
                            // The named levels give 0 and 1; any other text is parsed as a number,
                            // the form used when the monitor's range top is above 2.
                            default: intValue = UInt32.Parse(stringValue); break;
                        }
                        break;
                    case "aivisual":
                        switch (stringValue.ToLower())
                        {
                            case "off": intValue = 0; break;
                            case "on": intValue = 1; break;
                        }
                        break;
                    case "hdrsettings":
                        // "off" and "on" give 0 and 1 for the plain toggle; named modes map to
                        // fixed constants, so "hdr10_cinema" gives 257 and "hdr_pq_clip" gives
                        // 0x1401.
                        switch (stringValue.ToLower())
                        {
                            // default
                            case "off": intValue = 0; break;
                            case "on": intValue = 1; break;

                            // HDR10/DolbyVision
                            case "hdr10_cinema": intValue = 257; break;
                            case "hdr10_gaming": intValue = 258; break;
                            case "hdr10_console": intValue = 259; break;
                            case "hdr10_400_true_black": intValue = 260; break;
                            case "dolbyvision_bright": intValue = 517; break;
                            case "dolbyvision_dark": intValue = 518; break;
                            case "dolbyvision_gaming": intValue = 519; break;
                            case "hdr_pq_optimized": intValue = 0x1400; break;
                            case "hdr_pq_clip": intValue = 0x1401; break;
                            case "hdr_pq_basic": intValue = 0x1402; break;
                            case "hdr_dolby_vision_dark": intValue = 0x1303; break;
                            case "hdr_dolby_vision_bright": intValue = 0x1304; break;
                        }
                        break;
                    case "crosshair":
                        switch (stringValue.ToLower())
                        {
                            case "off": intValue = 0; break;
                            case "on": intValue = 1; break;
                        }
                        break;
                    case "fpscounter":
                        switch (stringValue.ToLower())
                        {
                            case "off": intValue = 0; break;
                            case "on": intValue = 1; break;
                        }
                        break;
                    case "gameplustimer":
                        switch (stringValue.ToLower())
                        {
                            case "off": intValue = 0; break;
                            // Timer labels map to their position in the exported list, so "60"
                            // gives 4.
                            case "30": intValue = 1; break;
                            case "40": intValue = 2; break;
                            case "50": intValue = 3; break;
                            case "60": intValue = 4; break;
                            case "90": intValue = 5; break;
                        }
                        break;
                    case "displayalignment":
                        switch (stringValue.ToLower())
                        {
                            case "off": intValue = 0; break;
                            case "on": intValue = 1; break;
                        }
                        break;
                    case "screenmove":
                        switch (stringValue.ToLower())
                        {
                            case "off": intValue = 0; break;
                            // Movement strengths map in order, so "middle" gives 2.
                            case "light": intValue = 1; break;
                            case "middle": intValue = 2; break;
                            case "strong": intValue = 3; break;
                        }
                        break;
                    case "pixelcleaningreminder":
                        switch (stringValue.ToLower())
                        {
                            // Each reminder label maps to the number it shows, so "4" gives 4.
                            case "off": intValue = 0; break;
                            case "2": intValue = 2; break;
                            case "4": intValue = 4; break;
                            case "8": intValue = 8; break;
                        }
                        break;
                }

            }
            catch (Exception e)
            {
                // Any exception lands here, and the method returns intValue as it stood, which is
                // 0 because no case assigns before throwing.
                Log.Error("[DisplayWidgetCenter::TransferStringValueToIndex] Error: " + e.ToString());
            }
            return intValue;
        }

        /// <summary>
        /// Reverse of ParseStringValueToVCPUint: turns a raw current value read over VCP into a
        /// lower-case display string, using max only where the range changes the form. An unknown
        /// item or current value returns "", and so does a caught exception.
        /// </summary>
        public string ParseVCPUintToStringValue(string modelName, string item, uint current, uint max)
        {
            string stringValue = "";

            try
            {
                // A null item throws here and the method returns "".
                switch (item.ToLower())
                {
                    case "displaymode":
                        // As in the forward conversion, the table comes from Utils.GetProductLine;
                        // other product lines give "".
                        switch (Utils.GetProductLine(modelName))
                        {
                            case ProductLine.Gaming:
                                switch (current)
                                {
                                    case 1: stringValue = "cinema"; break;
                                    case 2: stringValue = "scenery"; break;
                                    case 3: stringValue = "srgb"; break;
                                    case 4: stringValue = "user"; break;
                                    case 5: stringValue = "racing"; break;
                                    case 6: stringValue = "rts/rpg"; break;
                                    case 7: stringValue = "fps"; break;
                                    case 8: stringValue = "moba"; break;
                                    case 9: stringValue = "nightvision"; break;
                                    // Raw 10 returns "srgb_calibration", one of the two spellings
                                    // the forward conversion accepts.
                                    case 10: stringValue = "srgb_calibration"; break;
                                }
                                break;

                            case ProductLine.MainStream:
                            case ProductLine.Portable:
                                switch (current)
                                {
                                    case 1: stringValue = "theater"; break;
                                    case 2: stringValue = "scenery"; break;
                                    case 3: stringValue = "srgb"; break;
                                    case 4: stringValue = "standard"; break;
                                    case 5: stringValue = "game"; break;
                                    case 6: stringValue = "nightview"; break;
                                    case 7: stringValue = "reading"; break;
                                    case 8: stringValue = "darkroom"; break;
                                    // Raw 9 returns "user"; these lower-case labels equal the
                                    // exported ones such as "Theater" only after lower-casing.
                                    case 9: stringValue = "user"; break;
                                }
                                break;

                            case ProductLine.ProArt:
                                switch (current)
                                {
                                    case 511: stringValue = "native"; break;
                                    case 1535: stringValue = "srgb"; break;
                                    case 2303: stringValue = "adobe_rgb"; break;
                                    case 2559: stringValue = "bt.2020"; break;
                                    case 2815: stringValue = "dci-p3"; break;
                                    case 3071: stringValue = "dicom"; break;
                                    case 3839: stringValue = "rec.709"; break;
                                    case 3840:
                                    case 3841:
                                    // Three neighbouring raw values share one label, so reading
                                    // 3841 and writing the label back gives 3840; the returned
                                    // spelling has a space before "_dci".
                                    case 3842: stringValue = "hdr_pq _dci"; break;
                                    case 4096:
                                    case 4097:
                                    // Likewise 4096 to 4098 all read as "hdr_pq_bt.2020", which
                                    // writes back as 4096.
                                    case 4098: stringValue = "hdr_pq_bt.2020"; break;
                                    case 4607: stringValue = "hdr_hlg_bt.2100"; break;
                                    case 4863: stringValue = "hdr_hlg_dci"; break;
                                    case 4867:
                                    // 4867 and 4868 both read as "hdr_dolby_vision", which writes
                                    // back as 4867.
                                    case 4868: stringValue = "hdr_dolby_vision"; break;
                                    case 5120: stringValue = "hdr"; break;
                                    case 5887: stringValue = "user1"; break;
                                    case 6143: stringValue = "user2"; break;
                                    case 7935: stringValue = "user3"; break;
                                    case 6144: stringValue = "dicom_0"; break;
                                    case 6400: stringValue = "dicom_100"; break;
                                    case 6656: stringValue = "dicom_300"; break;
                                    case 6912: stringValue = "dicom_500"; break;
                                    case 7168: stringValue = "dicom_50"; break;
                                    case 7424: stringValue = "dicom_auto"; break;
                                    // PA43Q
                                    case 7936: stringValue = "display_p3"; break;
                                    case 8192: stringValue = "m_model_p3"; break;
                                }
                                break;
                        }
                        break;

                    case "brightness":
                        stringValue = current.ToString();
                        break;
                    case "contrast":
                        stringValue = current.ToString();
                        break;
                    case "saturation":
                        stringValue = current.ToString();
                        break;
                    case "hue":
                        stringValue = current.ToString();
                        break;
                    case "overdrive":
                        // The step index becomes a percentage: raw 3 gives "60", and raw 0 gives
                        // "0" rather than "off".
                        stringValue = (current * 20).ToString();
                        break;
                    case "volume":
                        stringValue = current.ToString();
                        break;
                    case "shadowboost":
                        switch (current)
                        {
                            case 0: stringValue = "off"; break;
                            case 1: stringValue = "level1"; break;
                            case 2: stringValue = "level2"; break;
                            case 3: stringValue = "level3"; break;
                            case 4: stringValue = "dynamic"; break;
                        }
                        break;
                    case "sharpness":
                        // Raw 7 gives "70".
                        stringValue = (current * 10).ToString();
                        break;
                    case "ascr":
                        switch (current)
                        {
                            case 0: stringValue = "off"; break;
                            case 1: stringValue = "on"; break;
                        }
                        break;
                    case "gamma":
                        switch (current)
                        {
                            case 80: stringValue = "1.8"; break;
                            case 100: stringValue = "2.0"; break;
                            case 120: stringValue = "2.2"; break;
                            case 140: stringValue = "2.4"; break;
                            case 160: stringValue = "2.6"; break;
                        }
                        break;
                    case "bluelightfilter":
                        // The range top decides the form: with max 10 a current of 4 gives "4",
                        // with max 5 it gives "level4".
                        if (max > 5)
                            stringValue = current.ToString();
                        else
                        {
                            switch (current)
                            {
                                case 0: stringValue = "off"; break;
                                case 1: stringValue = "level1"; break;
                                case 2: stringValue = "level2"; break;
                                case 3: stringValue = "level3"; break;
                                case 4: stringValue = "level4"; break;
                                case 5: stringValue = "level5"; break;
                            }
                        }
                        break;
                    case "colortemperature":
                        // A null name still fails only in the cases that read it.
                        string lowerModelName = modelName?.ToLower();
                        switch (current)
                        {
                            //Gaming
                            case 3: stringValue = "4000k"; break;
                            case 4: stringValue = "5000k"; break;
                            case 5:
                                // These substring checks use the lower-cased name, so the case
                                // of the name does not matter. For example, raw 5 with a
                                // mainstream name gives "warm".
                                if (lowerModelName.Contains("vx") || lowerModelName.Contains("vp") || lowerModelName.Contains("vy") || lowerModelName.Contains("vz") || lowerModelName.Contains("vu") || lowerModelName.Contains("va") || lowerModelName.Contains("vt") || lowerModelName.Contains("be") || lowerModelName.Contains("mb") || lowerModelName.Contains("mq") || lowerModelName.Contains("vg"))
                                    stringValue = "warm";
                                else
                                    stringValue = "6500k";
                                break;
                            case 6:
                                // Raw 6 follows the same split: "normal" for the listed series
                                // substrings, "7500k" for other names.
                                if (lowerModelName.Contains("vx") || lowerModelName.Contains("vp") || lowerModelName.Contains("vy") || lowerModelName.Contains("vz") || lowerModelName.Contains("vu") || lowerModelName.Contains("va") || lowerModelName.Contains("vt") || lowerModelName.Contains("be") || lowerModelName.Contains("mb") || lowerModelName.Contains("mq") || lowerModelName.Contains("vg"))
                                    stringValue = "normal";
                                else
                                    stringValue = "7500k";
                                break;
                            case 7: stringValue = "8200k"; break;
                            case 8:
                                // Raw 8 gives "cool" for the listed series substrings and "9300k"
                                // otherwise.
                                if (lowerModelName.Contains("vx") || lowerModelName.Contains("vp") || lowerModelName.Contains("vy") || lowerModelName.Contains("vz") || lowerModelName.Contains("vu") || lowerModelName.Contains("va") || lowerModelName.Contains("vt") || lowerModelName.Contains("be") || lowerModelName.Contains("mb") || lowerModelName.Contains("mq") || lowerModelName.Contains("vg"))
                                    stringValue = "cool";
                                else
                                    stringValue = "9300k";
                                break;
                            // Raw 9, 11 and 14 to 17 have one label each, whatever the model.
                            case 9: stringValue = "10000k"; break;
                            case 11: stringValue = "user"; break;
                            // ProArt
                            case 14: stringValue = "5500k"; break;
                            case 15: stringValue = "p3-theater"; break;
                            case 16: stringValue = "12000k"; break;
                            case 17: stringValue = "m_model"; break;
                        }
                        break;
                    case "redgain":
                        stringValue = current.ToString();
                        break;
                    case "greengain":
                        stringValue = current.ToString();
                        break;
                    case "bluegain":
                        stringValue = current.ToString();
                        break;
                    case "redoffset":
                        stringValue = current.ToString();
                        break;
                    case "greenoffset":
                        stringValue = current.ToString();
                        break;
                    case "blueoffset":
                        stringValue = current.ToString();
                        break;
                    case "sixaxissaturationr":
                        stringValue = current.ToString();
                        break;
                    case "sixaxissaturationg":
                        stringValue = current.ToString();
                        break;
                    case "sixaxissaturationb":
                        stringValue = current.ToString();
                        break;
                    case "sixaxissaturationc":
                        stringValue = current.ToString();
                        break;
                    case "sixaxissaturationm":
                        stringValue = current.ToString();
                        break;
                    case "sixaxissaturationy":
                        stringValue = current.ToString();
                        break;
                    case "dynamicdimming":
                        switch (current)
                        {
                            // Levels 0 to 5 read back as "off" through "level5"; other raw values
                            // give "".
                            case 0: stringValue = "off"; break;
                            case 1: stringValue = "level1"; break;
                            case 2: stringValue = "level2"; break;
                            case 3: stringValue = "level3"; break;
                            case 4: stringValue = "level4"; break;
                            case 5: stringValue = "level5"; break;
                        }
                        break;
                    case "rotation":
                        switch (current)
                        {
                            // Inverse of the forward rotation table: raw 1 gives "270" and raw 3
                            // gives "90".
                            case 0: stringValue = "0"; break;
                            case 3: stringValue = "90"; break;
                            case 2: stringValue = "180"; break;
                            case 1: stringValue = "270"; break;
                        }
                        break;
                    case "inputrange":
                        switch (current)
                        {
                            case 0: stringValue = "auto"; break;
                            case 1: stringValue = "full"; break;
                            case 2: stringValue = "limited_16-235"; break;
                            case 3: stringValue = "limited_16-254"; break;
                            case 4: stringValue = "sdi_full"; break;
                        }
                        break;
                    case "blacksignal":
                        stringValue = current.ToString();
                        break;
                    case "blackbacklight":
                        // With max above 2 the raw number is returned; otherwise 0 and 1 become
                        // the two named levels and any other value gives "".
                        if (max > 2)
                            stringValue = current.ToString();
                        else
                        {
                            switch (current)
                            {
                                case 0: stringValue = "normal_level"; break;
                                case 1: stringValue = "deep_level"; break;
                            }
                        }
                        break;
                    case "crosshair":
                        switch (current)
                        {
                            case 0: stringValue = "off"; break;
                            case 1: stringValue = "on"; break;
                        }
                        break;
                    case "fpscounter":
                        switch (current)
                        {
                            case 0: stringValue = "off"; break;
                            case 1: stringValue = "on"; break;
                        }
                        break;
                    case "gameplustimer":
                        switch (current)
                        {
                            // Timer raw values 0 to 5 read back as their labels, so raw 4 gives
                            // "60".
                            case 0: stringValue = "off"; break;
                            case 1: stringValue = "30"; break;
                            case 2: stringValue = "40"; break;
                            case 3: stringValue = "50"; break;
                            case 4: stringValue = "60"; break;
                            case 5: stringValue = "90"; break;
                        }
                        break;
                    case "displayalignment":
                        switch (current)
                        {
                            case 0: stringValue = "off"; break;
                            case 1: stringValue = "on"; break;
                        }
                        break;
                    case "screenmove":
                        switch (current)
                        {
                            case 0: stringValue = "off"; break;
                            case 1: stringValue = "light"; break;
                            case 2: stringValue = "middle"; break;
                            case 3: stringValue = "strong"; break;
                        }
                        break;
                    case "pixelcleaningreminder":
                        // Raw 0, 2 and 4 read back as their own labels, raw 5 reads as "8", and
                        // other values give "".
                        switch (current)
                        {
                            case 0: stringValue = "off"; break;
                            case 2: stringValue = "2"; break;
                            case 4: stringValue = "4"; break;
                            case 5: stringValue = "8"; break;
                        }
                        break;
                    case "hdrsettings":
                        // Mirrors the forward HDR table, so 258 gives "hdr10_gaming" and 0x1402
                        // gives "hdr_pq_basic".
                        switch (current)
                        {
                            // default
                            case 0: stringValue = "off"; break;
                            case 1: stringValue = "on"; break;

                            // HDR10/DolbyVision
                            case 257: stringValue = "hdr10_cinema"; break;
                            case 258: stringValue = "hdr10_gaming"; break;
                            case 259: stringValue = "hdr10_console"; break;
                            case 260: stringValue = "hdr10_400_true_black"; break;
                            case 517: stringValue = "dolbyvision_bright"; break;
                            case 518: stringValue = "dolbyvision_dark"; break;
                            case 519: stringValue = "dolbyvision_gaming"; break;
                            case 0x1400: stringValue = "hdr_pq_optimized"; break;
                            case 0x1401: stringValue = "hdr_pq_clip"; break;
                            case 0x1402: stringValue = "hdr_pq_basic"; break;
                            case 0x1303: stringValue = "hdr_dolby_vision_dark"; break;
                            case 0x1304: stringValue = "hdr_dolby_vision_bright"; break;
                        }
                        break;
                }

            }
            catch (Exception e)
            {
                // Any exception lands here, leaving stringValue empty.
                Log.Error("[DisplayWidgetCenter::TransferStringValueToIndex] Error: " + e.ToString());
            }
            // An empty result stands for an unmapped item or value as well as for a caught
            // failure.
            return stringValue;
        }
    }
}
