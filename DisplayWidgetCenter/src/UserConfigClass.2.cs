/*
 * Saves user settings as JSON in UserConfig/userconfig.json under the current working directory,
 * and loads them back. Loading creates a file with default values when none exists, reads and
 * deserializes it, then copies each property into the static UserVariables. Saving builds an
 * instance from UserVariables, serializes it and overwrites the file. The public properties form
 * the file's schema. Errors are printed to the console and never thrown to callers.
 */
using static DisplayWidgetCenter.LightBarLightingPage;
using System;
using System.IO;
using System.Text.Json;
using static DisplayWidgetCenter.AdvanceSettingsPage;

namespace DisplayWidgetCenter
{
    public class UserConfigClass
    {
        /// <summary>
        /// Each public property is one JSON key, and System.Text.Json matches names exactly by
        /// default. Renaming a property drops its saved value. A new setting needs entries in both
        /// copy methods and in CreateUserConfigFile.
        /// </summary>
        public uint IsSetToDebugLog { get; set; }
        public bool IsAppFirstTimeStartUp { get; set; }
        public bool IsHotKeyFirstTimeStartUp { get; set; }
        public uint IsPreviousOrNextMode { get; set; }
        public bool IsSettingsChanged { get; set; }
        public int Orientation { get; set; }
        public int ProArtOrientation { get; set; }

        public bool IsEnableMFrame { get; set; }
        public uint MFrameValue1 { get; set; }
        public uint MFrameValue2 { get; set; }
        public uint MFrameValue3 { get; set; }

        public bool CtrlFlag { get; set; }
        public bool AltFlag { get; set; }
        public bool ShiftFlag { get; set; }
        public bool LeftFlag { get; set; }

        public bool AutoTheme { get; set; }
        public int ThemeIndex { get; set; }
        public int AuraMode { get; set; }
        /// <summary>
        /// Enum-typed settings are written with default serializer options, which store enums as
        /// their numeric values.
        /// </summary>
        public PresetModeId LBMode { get; set; }
        public bool IsEnableAppSync  { get; set; }

        public ConditionSettings ConditionFlag { get; set; }
        public LightOffSettings LightOffFlag { get; set; }

        public void LoadUserVariablesFromUserConfig()
        {
            // This fresh instance is replaced at once by the result of LoadUserConfig.
            UserConfigClass userConfig = new UserConfigClass();
            userConfig = LoadUserConfig();

            UserVariables.UIsSetToDebugLog = userConfig.IsSetToDebugLog;
            UserVariables.UIsAppFirstTimeStartUp = userConfig.IsAppFirstTimeStartUp;
            UserVariables.UIsHotKeyFirstTimeStartUp = userConfig.IsHotKeyFirstTimeStartUp;
            UserVariables.UIsPreviousOrNextMode = userConfig.IsPreviousOrNextMode;
            UserVariables.UIsSettingsChanged = userConfig.IsSettingsChanged;
            UserVariables.UOrientation = userConfig.Orientation;
            UserVariables.UProArtOrientation = userConfig.ProArtOrientation;
            UserVariables.UIsEnableMFrame = userConfig.IsEnableMFrame;
            UserVariables.UMFrameValue1 = userConfig.MFrameValue1;
            UserVariables.UMFrameValue2 = userConfig.MFrameValue2;
            UserVariables.UMFrameValue3 = userConfig.MFrameValue3;
            UserVariables.UCtrlFlag = userConfig.CtrlFlag;
            UserVariables.UAltFlag = userConfig.AltFlag;
            UserVariables.UShiftFlag = userConfig.ShiftFlag;
            UserVariables.ULeftFlag = userConfig.LeftFlag;
            UserVariables.UAutoTheme = userConfig.AutoTheme;
            UserVariables.UThemeIndex = userConfig.ThemeIndex;
            UserVariables.UAuraMode = userConfig.AuraMode;
            UserVariables.ULBMode = userConfig.LBMode;
            UserVariables.UIsEnableAppSync = userConfig.IsEnableAppSync;
            UserVariables.UConditionFlag = userConfig.ConditionFlag;
            UserVariables.ULightOffFlag = userConfig.LightOffFlag;
        }

        public void SaveUserVariablesToUserConfig()
        {
            // A snapshot of UserVariables at call time; it is written over the whole file.
            UserConfigClass userconfig = new UserConfigClass()
            {
                IsSetToDebugLog = UserVariables.UIsSetToDebugLog,
                IsAppFirstTimeStartUp = UserVariables.UIsAppFirstTimeStartUp,
                IsHotKeyFirstTimeStartUp = UserVariables.UIsHotKeyFirstTimeStartUp,
                IsPreviousOrNextMode = UserVariables.UIsPreviousOrNextMode,
                IsSettingsChanged = UserVariables.UIsSettingsChanged,
                Orientation = UserVariables.UOrientation,
                ProArtOrientation = UserVariables.UProArtOrientation,
                IsEnableMFrame = UserVariables.UIsEnableMFrame,
                MFrameValue1 = UserVariables.UMFrameValue1,
                MFrameValue2 = UserVariables.UMFrameValue2,
                MFrameValue3 = UserVariables.UMFrameValue3,
                CtrlFlag = UserVariables.UCtrlFlag,
                AltFlag = UserVariables.UAltFlag,
                ShiftFlag = UserVariables.UShiftFlag,
                LeftFlag = UserVariables.ULeftFlag,
                AutoTheme = UserVariables.UAutoTheme,
                ThemeIndex = UserVariables.UThemeIndex,
                AuraMode = UserVariables.UAuraMode,
                LBMode = UserVariables.ULBMode,
                IsEnableAppSync = UserVariables.UIsEnableAppSync,
                ConditionFlag = UserVariables.UConditionFlag,
                LightOffFlag = UserVariables.ULightOffFlag
            };

            SaveUserConfigSettings(userconfig);
        }

        private static string GetUserConfigFilePath()
        {
            // Uses the working directory, not the executable's folder, so the file's location
            // depends on how the process is launched.
            string AppLocation = Directory.GetCurrentDirectory();
            string userconfigFolder = Path.Combine(AppLocation, "UserConfig");
            string userconfigFilePath = Path.Combine(userconfigFolder, "userconfig.json");

            // Every path lookup creates the folder when it is absent, so even loading writes to
            // disk.
            if (Directory.Exists(userconfigFolder) == false)
            {
                Directory.CreateDirectory(userconfigFolder);
            }
            return userconfigFilePath;
        }

        private static UserConfigClass LoadUserConfig()
        {
            UserConfigClass userconfig = new UserConfigClass();

            try
            {
                string filePath = GetUserConfigFilePath();
                // A missing file is first written with defaults, then read back like any other
                // file.
                if (File.Exists(filePath) == false)
                {
                    CreateUserConfigFile();
                }
                string fileContent = File.ReadAllText(filePath);
                // Keys absent from the JSON leave their properties at 0 or false, not at the
                // CreateUserConfigFile defaults; unknown keys are ignored.
                userconfig = JsonSerializer.Deserialize<UserConfigClass>(fileContent);
            }
            catch (Exception e)
            {
                // On any failure, such as an unreadable file or malformed JSON, the all-zero
                // instance created above is returned, and callers cannot tell.
                Console.WriteLine(e);
            }
            return userconfig;
        }

        private static UserConfigClass CreateUserConfigFile()
        {
            // Defaults for a first run: both first-start flags are true and the theme is set to
            // automatic.
            UserConfigClass primalUserconfig = new UserConfigClass()
            {
                IsSetToDebugLog = 0,
                IsAppFirstTimeStartUp = true,
                IsHotKeyFirstTimeStartUp = true,
                IsPreviousOrNextMode = 1,
                IsSettingsChanged = false,
                Orientation = 4,
                ProArtOrientation = 0,
                IsEnableMFrame = true,
                MFrameValue1 = 1,
                MFrameValue2 = 2,
                MFrameValue3 = 0x0D,
                CtrlFlag = false,
                AltFlag = false,
                ShiftFlag = false,
                LeftFlag = false,
                AutoTheme = true,
                ThemeIndex = 0,
                AuraMode = 0,
                LBMode = PresetModeId.User1, 
                IsEnableAppSync = true, 
                ConditionFlag = ConditionSettings.None,
                LightOffFlag = LightOffSettings.None
            };
            // LoadUserConfig ignores this return value and reads the written file instead; if this
            // write fails, that read fails too and the all-zero instance is used.
            SaveUserConfigSettings(primalUserconfig);

            return primalUserconfig;
        }

        private static void SaveUserConfigSettings(UserConfigClass userconfig)
        {
            string filePath = GetUserConfigFilePath();

            try
            {
                // Serialize writes every public property, and WriteAllText replaces the file's
                // whole content.
                var userconfigjson = JsonSerializer.Serialize(userconfig);
                File.WriteAllText(filePath, userconfigjson);
            }
            catch (Exception e)
            {
                // Write failures are only printed; nothing is rethrown.
                Console.WriteLine(e);
            }
        }
    }
}
