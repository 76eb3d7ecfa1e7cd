/*
 * Holds application-wide settings and UI state as mutable static fields that any code can read or
 * write directly, with no accessor in between. The initializers give the values in force until
 * something assigns new ones. Static field initializers run a single time, when the class is first
 * used, so every settings object created here exists once for the whole process.
 */
using DisplayWidgetCenter.Pages;
using static DisplayWidgetCenter.Pages.LightBarLightingPage;
using static DisplayWidgetCenter.Pages.AdvanceSettingsPage;

namespace DisplayWidgetCenter
{
    public static class UserVariables
    {
        /// <summary>
        /// Starts at 0, the default for an unassigned static uint.
        /// </summary>
        public static uint UIsSetToDebugLog;
        public static bool UIsAppFirstTimeStartUp = true;   // register web data is first time
        public static bool UIsHotKeyFirstTimeStartUp = true;   // register HotKeys first time

        public static uint UIsPreviousOrNextMode = 0;

        //General
        public static bool UIsSettingsChanged = false;   // check anything change 
        public static int UOrientation = 0;
        public static int UProArtOrientation = 0;
        public static bool UIsEnableMFrame = false;
        public static bool UIsEnablePIPPBP = false;
        public static uint UMFrameValue1 = 25;
        public static uint UMFrameValue2 = 43;
        public static uint UMFrameValue3 = 50;
        public static bool UCtrlFlag = false;
        public static bool UAltFlag = false;
        public static bool UShiftFlag = false;
        public static bool ULeftFlag = false;

        //AutoTheme
        public static bool UAutoTheme = false;
        public static int UThemeIndex = 0;
        public static int UAutoThemeDefaultIndex = 0;
        /// <summary>
        /// Stored as an int cast from ThemeStyle. The member named here has value 0, the first one
        /// after NONE (-1).
        /// </summary>
        public static int UPreviousTheme = (int)ThemeStyle.ROG;

        // Aura Sync
        public static int UAuraMode = 0;
        // LB mode
        public static PresetModeId ULBMode = PresetModeId.LBOFF;
        /// <summary>
        /// App sync is the only toggle in this group that starts enabled.
        /// </summary>
        public static bool UIsEnableAppSync = true;
        // advanced setting, IsConditionChecked and IsLightOffChecked
        public static ConditionSettings UConditionFlag = new ConditionSettings(false, false, false, false, false, false);
        public static LightOffSettings ULightOffFlag = new LightOffSettings(false, false, false, false, false, false);

        // HDR
        public static bool UIsKeepMode = false;

        //Ai
        public static int UAiDefaultIndex = 0;
        public static string UAiEngineVersion = "";
        public static bool UIsAIScoreWindowShow = false;
        /// <summary>
        /// Standard has the implicit value 8 in SplendidGroup.
        /// </summary>
        public static SplendidGroup UAppDefaultMode = SplendidGroup.Standard;

        // App Tweaker
        public static bool UIsEnableLauncher = false;
        /// <summary>
        /// These date fields start as empty strings rather than null, so string methods can be
        /// called on them before any assignment.
        /// </summary>
        public static string UUploadDate = "";
        public static string UUploadMultiFrameFDate = "";
        public static string UUploadAppTweakerDate = "";
        public static string UDontRemindRegisterDate = "";

        // Hotkey Puck
        public static bool UIsHotKeyEnable = false;

        // Sync with HDR show
        public static bool UIsAutoSyncHDREnable = false;

        // Daily check
        public static string UDailyCheckDate = "";
        public static string UCurrentCulture = "";
        public static bool UIsInCN = false;
        public static string UCheckTicketDate = "";
        public static int UAiAgentLanguageIndex = 0;

        // PriviTo Options
        public static bool UIsPriviToPowerSavingEnable = false;
        public static bool UIsPriviToOptimizedBatteryChargingEnable = false;
        public static bool UIsPriviToBalancedLaptopBatteryEnable = false;
        public static bool UIsPriviToStopPowerDeliveryEnable = false;
        public static bool UIsPriviToDimmingBrightnessEnable = false;
        public static int UAutoPowerSavingIndex = 0;
        public static int UStopPowerDeliveryIndex = 0;
        public static uint UDontRemindCount = 0;
        public static bool UIsVoiceControlEnable = false;

        /// <summary>
        /// Automatic app updates start disabled.
        /// </summary>
        public static bool UIsAutoUpdateApp = false;
    }
}
