/*
 * Assorted shared declarations: a struct describing a rotatable device, hotkey groups, GDI
 * device-capability indexes, monitor lookup flags, a HID connect event delegate, and two static
 * classes holding process-wide values that any code may read or write.
 */
using System.Runtime.InteropServices;

namespace DisplayWidgetCenter
{
    #region enum define

    /// <summary>
    /// Sequential layout, with two strings and an index identifying a device.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct DeviceRotateInfo
    {
        public string DeviceFriendName;
        public string SeriesNumber;
        public int DeviceIndex;
    }

    /// <summary>
    /// The numbers are sparse (8 and 11 are unused, and Volume is 28). None is 12, not 0, so
    /// default(HotKeyGroup) is EZOSD.
    /// </summary>
    public enum HotKeyGroup
    {
        EZOSD = 0,
        Brightness = 1,
        Contrast = 2,
        OD = 3,
        BlueLightFilter = 4,
        ShadowBoost = 5,
        ASCR = 6,
        Saturation = 7,
        PIPPBP = 9,
        KVM = 10,
        None = 12,
        Volume = 28,
        Sharpness = 31,
        Gamma = 32,
    }

    /// <summary>
    /// The numbers are GetDeviceCaps index constants, so they must not be renumbered.
    /// </summary>
    internal enum DeviceCap
    {
        VERTRES = 10,
        PHYSICALWIDTH = 110,
        SCALINGFACTORX = 114,
        DESKTOPVERTRES = 117,
    }

    internal static class DDCConstants
    {
        /// <summary>
        /// MonitorFromWindow-style fallbacks: 0 returns no monitor, 1 the primary, and 2 the
        /// nearest.
        /// </summary>
        public const int MONITOR_DEFAULTTOPRIMARY = 1;
        public const int MONITOR_DEFAULTTONEAREST = 2;
        public const int MONITOR_DEFAULTTONULL = 0;
    }

    #endregion

    #region  ICommand

    public delegate void HIDConnectEventHandler(object sender, HIDConnectEventArgs e);

    /// <summary>
    /// Static fields with no initializers, so the strings are null and IsNewFW is false until code
    /// assigns them.
    /// </summary>
    internal static class HIDDeviceVariables
    {
        public static string ModelName;

        public static string SerialNumber;

        public static string FWVersion;

        public static string Mode;

        public static string Url;

        public static string NewFWVersion;

        public static bool IsNewFW;
    }

    /// <summary>
    /// Process-wide user settings. Unassigned fields read as 0, false or null. An enum field reads
    /// as its zero value: UAppDefaultMode starts as SplendidGroup.Cinema (0).
    /// </summary>
    public static class UserVariables
    {
        /// <summary>
        /// A uint rather than a bool, so it holds a number, not just on or off.
        /// </summary>
        public static uint UIsSetToDebugLog;

        public static bool UIsAppFirstTimeStartUp;

        public static bool UIsHotKeyFirstTimeStartUp;

        public static uint UIsPreviousOrNextMode;

        public static bool UIsSettingsChanged;

        public static int UOrientation;

        public static int UProArtOrientation;

        public static bool UIsEnableMFrame;

        public static bool UIsEnablePIPPBP;

        public static uint UMFrameValue1;

        public static uint UMFrameValue2;

        public static uint UMFrameValue3;

        public static bool UCtrlFlag;

        public static bool UAltFlag;

        public static bool UShiftFlag;

        public static bool ULeftFlag;

        public static bool UAutoTheme;

        public static int UThemeIndex;

        public static int UAutoThemeDefaultIndex;

        public static int UPreviousTheme;

        public static int UAuraMode;

        public static LightBarLightingPage.PresetModeId ULBMode;

        public static bool UIsEnableAppSync;

        public static AdvanceSettingsPage.ConditionSettings UConditionFlag;

        public static AdvanceSettingsPage.LightOffSettings ULightOffFlag;

        public static bool UIsKeepMode;

        public static int UAiDefaultIndex;

        public static string UAiEngineVersion;

        public static bool UIsAIScoreWindowShow;

        /// <summary>
        /// Its zero value is Cinema, not SplendidGroup.None (99), until it is set.
        /// </summary>
        public static SplendidGroup UAppDefaultMode;

        public static bool UIsEnableLauncher;

        public static string UUploadDate;

        public static string UUploadMultiFrameFDate;

        public static string UUploadAppTweakerDate;

        public static string UDontRemindRegisterDate;

        public static bool UIsHotKeyEnable;

        public static bool UIsAutoSyncHDREnable;

        public static string UDailyCheckDate;

        public static string UCurrentCulture;

        public static bool UIsInCN;

        public static string UCheckTicketDate;

        public static string UR1FWCheckDate;

        public static string UXrealSDKCheckDate;

        public static int UAiAgentLanguageIndex;

        public static bool UIsPriviToPowerSavingEnable;

        public static bool UIsPriviToOptimizedBatteryChargingEnable;

        public static bool UIsPriviToBalancedLaptopBatteryEnable;

        public static bool UIsPriviToStopPowerDeliveryEnable;

        public static bool UIsPriviToDimmingBrightnessEnable;

        public static int UAutoPowerSavingIndex;

        public static int UStopPowerDeliveryIndex;

        public static uint UDontRemindCount;

        public static bool UIsVoiceControlEnable;

        public static bool UIsAutoUpdateApp;

        public static bool UIsKeyboardBrightnessSyncEnable;
    }
    #endregion
}
