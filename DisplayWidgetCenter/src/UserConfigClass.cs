/*
 * Persists the app's settings as one JSON object in userconfig.json under the shared ProgramData
 * UserConfig folder, and moves them between that file and the static UserVariables fields. Loading
 * resolves the path, which creates the folder and copies a working-directory userconfig.json when
 * the shared file is missing. It then writes a default file if none exists, deserializes the file
 * with System.Text.Json and copies each property into UserVariables. Saving builds a fresh
 * instance from UserVariables and overwrites the file. Errors go to the console and are swallowed.
 * Adding a setting means changing the property list, both mapping methods and the defaults
 * together.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Serves both as the JSON schema, where each public property becomes one key, and as the entry
    /// point for loading and saving. The instance methods never read the instance's own properties.
    /// </summary>
    public class UserConfigClass
    {
        /// <summary>
        /// Stored as an unsigned number rather than a bool, and set to 0 in a new file.
        /// </summary>
        public uint IsSetToDebugLog { get; set; }
        public bool IsAppFirstTimeStartUp { get; set; }
        public bool IsHotKeyFirstTimeStartUp { get; set; }
        public uint IsPreviousOrNextMode { get; set; }
        public bool IsSettingsChanged { get; set; }
        public int Orientation { get; set; }
        /// <summary>
        /// Stored under the key ValtaTroOrientation but mapped to and from
        /// UserVariables.UProArtOrientation, so the key name and the variable name differ.
        /// </summary>
        public int ValtaTroOrientation { get; set; }
        public bool IsEnableMFrame { get; set; }
        public bool IsEnablePIPPBP { get; set; }
        public uint MFrameValue1 { get; set; }
        public uint MFrameValue2 { get; set; }
        public uint MFrameValue3 { get; set; }
        public bool CtrlFlag { get; set; }
        public bool AltFlag { get; set; }
        public bool ShiftFlag { get; set; }
        public bool LeftFlag { get; set; }
        /// <summary>
        /// A new file starts with AutoTheme true, ThemeIndex 0 and AutoThemeDefaultIndex 1.
        /// </summary>
        public bool AutoTheme { get; set; }
        public int ThemeIndex { get; set; }
        public int AutoThemeDefaultIndex { get; set; }
        public int AuraMode { get; set; }
        public int PreviousTheme { get; set; }
        public LightBarLightingPage.PresetModeId LBMode { get; set; }
        public bool IsEnableAppSync { get; set; }
        public AdvanceSettingsPage.ConditionSettings ConditionFlag { get; set; }
        public AdvanceSettingsPage.LightOffSettings LightOffFlag { get; set; }
        public bool IsKeepMode { get; set; }
        public int AiDefaultIndex { get; set; }
        public string AiEngineVersion { get; set; }
        public bool IsAIScoreWindowShow { get; set; }
        public SplendidGroup AppDefaultMode { get; set; } //GameVisual App 在开机的时候默认启动的Mode
        public bool IsEnableLauncher { get; set; }
        /// <summary>
        /// The date fields are plain strings. Only DailyCheckDate gets a non-empty default, and the
        /// others start empty.
        /// </summary>
        public string UploadDate { get; set; }
        /// <summary>
        /// Kept under the key UploadMultiFrameDate, while the matching variable is
        /// UserVariables.UUploadMultiFrameFDate.
        /// </summary>
        public string UploadMultiFrameDate { get; set; }
        public string UploadAppTweakerDate { get; set; }
        public string DontRemindRegisterDate { get; set; }
        public bool IsHotKeyEnable { get; set; }
        public bool IsAutoSyncHDREnable { get; set; }
        public string DailyCheckDate { get; set; }
        public string CurrentCulture { get; set; }
        public bool IsInCN { get; set; }
        public string CheckTicketDate { get; set; }
        public int AiAgentLanguageIndex { get; set; }
        public bool IsPriviToPowerSavingEnable { get; set; }
        public bool IsPriviToOptimizedBatteryChargingEnable { get; set; }
        public bool IsPriviToBalancedLaptopBatteryEnable { get; set; }
        public bool IsPriviToStopPowerDeliveryEnable { get; set; }
        public bool IsPriviToDimmingBrightnessEnable { get; set; }
        public int AutoPowerSavingIndex { get; set; }
        public int StopPowerDeliveryIndex { get; set; }
        /// <summary>
        /// Like IsSetToDebugLog, IsPreviousOrNextMode and the MFrame values, this is unsigned. A
        /// negative number in the file makes deserialization throw, and the whole load then falls
        /// back to a fresh instance.
        /// </summary>
        public uint DontRemindCount { get; set; }
        public bool IsVoiceControlEnable { get; set; }
        public bool IsAutoUpdateApp { get; set; }

        /// <summary>
        /// 读取userconfig 的值并存储到UserVariables中
        /// </summary>
        public void LoadUserVariablesFromUserConfig()
        {
            // This first instance is discarded at once and replaced by whatever LoadUserConfig
            // returns.
            UserConfigClass userconfig = new UserConfigClass();
            userconfig = LoadUserConfig();

            // Each property is copied one to one. A setting left out here keeps whatever
            // UserVariables held before, and the next save writes that value back.
            UserVariables.UIsSetToDebugLog = userconfig.IsSetToDebugLog;
            UserVariables.UIsAppFirstTimeStartUp = userconfig.IsAppFirstTimeStartUp;
            UserVariables.UIsHotKeyFirstTimeStartUp = userconfig.IsHotKeyFirstTimeStartUp;
            UserVariables.UIsPreviousOrNextMode = userconfig.IsPreviousOrNextMode;
            UserVariables.UIsSettingsChanged = userconfig.IsSettingsChanged;
            UserVariables.UOrientation = userconfig.Orientation;
            UserVariables.UProArtOrientation = userconfig.ValtaTroOrientation;
            UserVariables.UIsEnableMFrame = userconfig.IsEnableMFrame;
            UserVariables.UIsEnablePIPPBP = userconfig.IsEnablePIPPBP;

            UserVariables.UMFrameValue1 = userconfig.MFrameValue1;
            UserVariables.UMFrameValue2 = userconfig.MFrameValue2;
            UserVariables.UMFrameValue3 = userconfig.MFrameValue3;
            UserVariables.UCtrlFlag = userconfig.CtrlFlag;
            UserVariables.UAltFlag = userconfig.AltFlag;
            UserVariables.UShiftFlag = userconfig.ShiftFlag;
            UserVariables.ULeftFlag = userconfig.LeftFlag;
            UserVariables.UAutoTheme = userconfig.AutoTheme;
            UserVariables.UThemeIndex = userconfig.ThemeIndex;
            UserVariables.UAutoThemeDefaultIndex = userconfig.AutoThemeDefaultIndex;
            UserVariables.UPreviousTheme = userconfig.PreviousTheme;
            UserVariables.UAuraMode = userconfig.AuraMode;
            UserVariables.ULBMode = userconfig.LBMode;
            UserVariables.UIsEnableAppSync = userconfig.IsEnableAppSync;
            UserVariables.UConditionFlag = userconfig.ConditionFlag;
            UserVariables.ULightOffFlag = userconfig.LightOffFlag;
            UserVariables.UIsKeepMode = userconfig.IsKeepMode;
            UserVariables.UAiDefaultIndex = userconfig.AiDefaultIndex;
            UserVariables.UAiEngineVersion = userconfig.AiEngineVersion;
            UserVariables.UIsAIScoreWindowShow = userconfig.IsAIScoreWindowShow;
            UserVariables.UAppDefaultMode = userconfig.AppDefaultMode; //GameVisual App 在开机的时候默认启动的Mode
            UserVariables.UIsEnableLauncher = userconfig.IsEnableLauncher;
            UserVariables.UUploadDate = userconfig.UploadDate;
            UserVariables.UUploadMultiFrameFDate = userconfig.UploadMultiFrameDate;
            UserVariables.UUploadAppTweakerDate = userconfig.UploadAppTweakerDate;
            UserVariables.UDontRemindRegisterDate = userconfig.DontRemindRegisterDate;
            UserVariables.UIsHotKeyEnable = userconfig.IsHotKeyEnable;
            UserVariables.UIsAutoSyncHDREnable = userconfig.IsAutoSyncHDREnable;
            UserVariables.UDailyCheckDate = userconfig.DailyCheckDate;
            UserVariables.UCurrentCulture = userconfig.CurrentCulture;
            UserVariables.UIsInCN = userconfig.IsInCN;
            UserVariables.UCheckTicketDate = userconfig.CheckTicketDate;
            UserVariables.UAiAgentLanguageIndex = userconfig.AiAgentLanguageIndex;
            UserVariables.UIsPriviToPowerSavingEnable = userconfig.IsPriviToPowerSavingEnable;
            UserVariables.UIsPriviToOptimizedBatteryChargingEnable = userconfig.IsPriviToOptimizedBatteryChargingEnable;
            UserVariables.UIsPriviToBalancedLaptopBatteryEnable = userconfig.IsPriviToBalancedLaptopBatteryEnable;
            UserVariables.UIsPriviToStopPowerDeliveryEnable = userconfig.IsPriviToStopPowerDeliveryEnable;
            UserVariables.UIsPriviToDimmingBrightnessEnable = userconfig.IsPriviToDimmingBrightnessEnable;
            UserVariables.UAutoPowerSavingIndex = userconfig.AutoPowerSavingIndex;
            UserVariables.UStopPowerDeliveryIndex = userconfig.StopPowerDeliveryIndex;
            UserVariables.UDontRemindCount = userconfig.DontRemindCount;
            UserVariables.UIsVoiceControlEnable = userconfig.IsVoiceControlEnable;
            UserVariables.UIsAutoUpdateApp = userconfig.IsAutoUpdateApp;
        }

        /// <summary>
        /// 存储UserVariables中的值到userconfig
        /// </summary>
        public void SaveUserVariablesToUserConfig()
        {
            // Every key is written from UserVariables. A property missing from this initializer is
            // saved as its type default (false, 0 or null), which erases what the file held.
            SaveUserConfigSettings(new UserConfigClass
            {
                IsSetToDebugLog = UserVariables.UIsSetToDebugLog,
                IsAppFirstTimeStartUp = UserVariables.UIsAppFirstTimeStartUp,
                IsHotKeyFirstTimeStartUp = UserVariables.UIsHotKeyFirstTimeStartUp,
                IsPreviousOrNextMode = UserVariables.UIsPreviousOrNextMode,
                IsSettingsChanged = UserVariables.UIsSettingsChanged,
                Orientation = UserVariables.UOrientation,
                ValtaTroOrientation = UserVariables.UProArtOrientation,
                IsEnableMFrame = UserVariables.UIsEnableMFrame,
                IsEnablePIPPBP = UserVariables.UIsEnablePIPPBP,
                MFrameValue1 = UserVariables.UMFrameValue1,
                MFrameValue2 = UserVariables.UMFrameValue2,
                MFrameValue3 = UserVariables.UMFrameValue3,
                CtrlFlag = UserVariables.UCtrlFlag,
                AltFlag = UserVariables.UAltFlag,
                ShiftFlag = UserVariables.UShiftFlag,
                LeftFlag = UserVariables.ULeftFlag,
                AutoTheme = UserVariables.UAutoTheme,
                ThemeIndex = UserVariables.UThemeIndex,
                AutoThemeDefaultIndex = UserVariables.UAutoThemeDefaultIndex,
                PreviousTheme = UserVariables.UPreviousTheme,
                AuraMode = UserVariables.UAuraMode,
                LBMode = UserVariables.ULBMode,
                IsEnableAppSync = UserVariables.UIsEnableAppSync,
                ConditionFlag = UserVariables.UConditionFlag,
                LightOffFlag = UserVariables.ULightOffFlag,
                IsKeepMode = UserVariables.UIsKeepMode,
                AiDefaultIndex = UserVariables.UAiDefaultIndex,
                AiEngineVersion = UserVariables.UAiEngineVersion,
                IsAIScoreWindowShow = UserVariables.UIsAIScoreWindowShow,
                AppDefaultMode = UserVariables.UAppDefaultMode,
                IsEnableLauncher = UserVariables.UIsEnableLauncher,
                UploadDate = UserVariables.UUploadDate,
                UploadMultiFrameDate = UserVariables.UUploadMultiFrameFDate,
                UploadAppTweakerDate = UserVariables.UUploadAppTweakerDate,
                DontRemindRegisterDate = UserVariables.UDontRemindRegisterDate,
                IsHotKeyEnable = UserVariables.UIsHotKeyEnable,
                IsAutoSyncHDREnable = UserVariables.UIsAutoSyncHDREnable,
                DailyCheckDate = UserVariables.UDailyCheckDate,
                CurrentCulture = UserVariables.UCurrentCulture,
                IsInCN = UserVariables.UIsInCN,
                CheckTicketDate = UserVariables.UCheckTicketDate,
                AiAgentLanguageIndex = UserVariables.UAiAgentLanguageIndex,
                IsPriviToPowerSavingEnable = UserVariables.UIsPriviToPowerSavingEnable,
                IsPriviToOptimizedBatteryChargingEnable = UserVariables.UIsPriviToOptimizedBatteryChargingEnable,
                IsPriviToBalancedLaptopBatteryEnable = UserVariables.UIsPriviToBalancedLaptopBatteryEnable,
                IsPriviToStopPowerDeliveryEnable = UserVariables.UIsPriviToStopPowerDeliveryEnable,
                IsPriviToDimmingBrightnessEnable = UserVariables.UIsPriviToDimmingBrightnessEnable,
                AutoPowerSavingIndex = UserVariables.UAutoPowerSavingIndex,
                StopPowerDeliveryIndex = UserVariables.UStopPowerDeliveryIndex,
                DontRemindCount = UserVariables.UDontRemindCount,
                IsVoiceControlEnable = UserVariables.UIsVoiceControlEnable,
                IsAutoUpdateApp = UserVariables.UIsAutoUpdateApp
            });
        }

        /// <summary>
        /// Same resolution as for the device-info file. The ProgramData path is always returned,
        /// and the working-directory file is copied there only when the shared one is missing.
        /// </summary>
        private static string GetUserConfigFilePath()
        {
            // 获取当前目录下的 userconfig.json 路径
            string path = Path.Combine(
                            Path.Combine(Directory.GetCurrentDirectory(), "UserConfig"),
                            "userconfig.json");

            // 获取公共 userconfig.json 的路径
            var commonUserConfigFolder = Path.Combine(CommonPathProvider.DWCInProgramDataFolderPath, "UserConfig");
            string commonActivatedPath = Path.Combine(commonUserConfigFolder, "userconfig.json");

            // 确保 ProgramData 下的目录存在
            if (!Directory.Exists(commonUserConfigFolder))
            {
                try
                {
                    Directory.CreateDirectory(commonUserConfigFolder);
                }
                catch (Exception ex)
                {
                    Serilog.Log.Error($"[DisplayWidgetCenter::GetUserConfigFilePath] CreateDirectory Error: {ex.ToString()}");
                }
            }

            // 如果 ProgramData 下已经有 userconfig.json，直接返回该路径
            if (File.Exists(commonActivatedPath))
            {
                return commonActivatedPath;
            }

            // 如果 Programdata 下没有、但当前路径下有 userconfig.json，复制到 Programdata 并返回该路径
            if (File.Exists(path))
            {
                try
                {
                    // The overwrite flag matters only if the target appears between the existence
                    // check and the copy.
                    File.Copy(path, commonActivatedPath, true);
                }
                catch (Exception ex)
                {
                    Serilog.Log.Error($"[DisplayWidgetCenter::GetUserConfigFilePath] Copy Error: {ex.ToString()}");
                }
            }


            // Also reached when neither file exists or when the copy failed. LoadUserConfig then
            // creates the file at this path.
            return commonActivatedPath;
        }

        /// <summary>
        /// Returns a fresh instance with type defaults, not the values from CreateUserConfigFile,
        /// whenever something throws. For example, if the folder cannot be created, the default
        /// file is never written and reading it throws. IsAppFirstTimeStartUp then comes back false
        /// rather than true.
        /// </summary>
        private static UserConfigClass LoadUserConfig()
        {
            UserConfigClass userconfigsetting = new UserConfigClass();

            try
            {
                string path = GetUserConfigFilePath();
                if (!File.Exists(path))
                {
                    // The returned defaults are ignored. The new file is read back below, which
                    // gives the same values when the write succeeded.
                    CreateUserConfigFile();
                }

                // By default, System.Text.Json matches keys case-sensitively and sets only the
                // properties it finds. A key missing from an older file therefore leaves that
                // property at its type default, not at the value CreateUserConfigFile would give.
                userconfigsetting = JsonSerializer.Deserialize<UserConfigClass>(File.ReadAllText(path));
            }
            catch (Exception ex)
            {
                // Errors here are printed to the console rather than logged through Serilog as in
                // the path helper.
                Console.WriteLine(ex);
            }

            return userconfigsetting;
        }

        /// <summary>
        /// Builds the first-run values and writes them to disk before returning them.
        /// </summary>
        private static UserConfigClass CreateUserConfigFile()
        {
            // Both first-time start-up flags default to true and IsSettingsChanged to false.
            // DailyCheckDate is stamped with the current local date as yyyyMMdd under the
            // invariant culture, so its digits do not depend on the user's culture or calendar
            // settings.
            UserConfigClass userconfigdefault = new UserConfigClass
            {
                IsSetToDebugLog = 0,
                IsAppFirstTimeStartUp = true,
                IsHotKeyFirstTimeStartUp = true,
                IsPreviousOrNextMode = 1,
                IsSettingsChanged = false,
                Orientation = 4,
                ValtaTroOrientation = 0,
                IsEnableMFrame = true,
                IsEnablePIPPBP = false,
                MFrameValue1 = 1,
                MFrameValue2 = 2,
                MFrameValue3 = 13,
                CtrlFlag = false,
                AltFlag = false,
                ShiftFlag = false,
                LeftFlag = false,
                AutoTheme = true,
                ThemeIndex = 0,
                PreviousTheme = 0,
                AuraMode = 0,
                LBMode = LightBarLightingPage.PresetModeId.User1,
                IsEnableAppSync = true,
                ConditionFlag = AdvanceSettingsPage.ConditionSettings.None,
                LightOffFlag = AdvanceSettingsPage.LightOffSettings.None,
                IsKeepMode = true,
                AiDefaultIndex = 4,
                AiEngineVersion = "0.0.0.1",
                IsAIScoreWindowShow = true,
                AppDefaultMode = SplendidGroup.None,//GameVisual App 在开机的时候默认启动的Mode
                IsEnableLauncher = true,
                UploadDate = "",
                UploadMultiFrameDate = "",
                UploadAppTweakerDate = "",
                DontRemindRegisterDate = "",
                IsHotKeyEnable = false,
                IsAutoSyncHDREnable = true,
                DailyCheckDate = DateTime.Now.ToString("yyyyMMdd", CultureInfo.InvariantCulture),
                CurrentCulture = "",
                IsInCN = false,
                CheckTicketDate = "",
                AiAgentLanguageIndex=0,
                IsPriviToPowerSavingEnable = false,
                IsPriviToOptimizedBatteryChargingEnable = false,
                IsPriviToBalancedLaptopBatteryEnable = false,
                IsPriviToStopPowerDeliveryEnable = false,
                IsPriviToDimmingBrightnessEnable = false,
                AutoPowerSavingIndex = 5,
                StopPowerDeliveryIndex = 5,
                AutoThemeDefaultIndex = 1,
                DontRemindCount = 0,
                IsVoiceControlEnable = false,
                IsAutoUpdateApp = true
            };
            // Written before returning so that LoadUserConfig can read the file straight back.
            SaveUserConfigSettings(userconfigdefault);
            return userconfigdefault;
        }

        /// <summary>
        /// Serializes the whole object and replaces the file. A failed write is only printed to the
        /// console, so callers cannot tell that the settings were not saved.
        /// </summary>
        private static void SaveUserConfigSettings(UserConfigClass userconfig)
        {
            string path = GetUserConfigFilePath();
            try
            {
                string jsonString = JsonSerializer.Serialize(userconfig);
                File.WriteAllText(path, jsonString);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

    }
}
