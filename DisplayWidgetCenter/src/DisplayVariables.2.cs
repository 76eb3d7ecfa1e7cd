/*
 * Application-wide static state for the attached displays: the current screen index and screen,
 * many feature flags, HDR modes, refresh rates, presets and strings. Most features come as a pair:
 * one bool plus a list of bools with the same stem. Nothing here keeps the two in step or sizes
 * the lists, so the code that fills them must. Every list starts empty. Every field except
 * AllScreensList is public and writable with no locking, so use across threads needs outside
 * synchronization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// ScreenIdx is a signed int while AllScreensCnt is uint, so comparing them needs a cast; while
    /// the lists are empty, even the default index 0 is out of range and indexing throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    static class DisplayVariables
    {
        // Current Index of Screen
        public static int ScreenIdx = 0;

        // Record all displays count
        public static uint AllScreensCnt = 0;
        public static string InputSource = "";

        /// <summary>
        /// Null until something assigns it, so reads before then need a null check.
        /// </summary>
        public static Screen ScreenInfo = null;

        public static bool IsNewVCP = false;
        public static bool IsSupportUserMode = false;

        public static bool IsBRIVERIADisplay = false;
        public static bool IsOledDevice = false;
        public static bool IsSelfCalDevice = false;
        public static bool IsPowerSavingMode = false;
        public static bool IsSetPowerModeDone = false;
        public static bool IsHDRNative = false;
        public static bool IsSetHDRDone = false;
        public static bool IsEnableHDR = false;
        public static bool IsAutoSyncHDR = false;
        public static bool IsPowerAndHDRChanged = false;
        public static bool IsColorTempUser = false;
        public static bool IsSettingsChanged = false;
        public static bool IsSetPBP = false;
        public static bool IsBriveriaVCP = false;
        public static bool IsDDCCIValid = false;
        public static bool IsProArtWithoutVSeries = false;
        public static bool IsDockDevice = false;
        public static bool IsXrealR1Connected = false;
        public static bool IsPG27AQDM = false;
        /// <summary>
        /// Separate from the single IsBRIVERIADisplay flag above and from
        /// DeviceStatus.isBRIVERIADisplayExist; no code here derives one from another.
        /// </summary>
        public static IList<bool> IsBRIVERIADisplayList = new List<bool>();
        public static IList<bool> IsDDCCIValidList = new List<bool>();

        public static bool IsSupportNewOLED = false;
        public static IList<bool> NewOLEDList = new List<bool>();

        public static bool IsSupportTaskbarDetection = false;
        public static IList<bool> TaskbarDetectionList = new List<bool>();

        public static bool IsSupportBoundaryDetection = false;
        public static IList<bool> BoundaryDetectionList = new List<bool>();

        public static bool IsSupportOuterDimmingControl = false;
        public static IList<bool> OuterDimmingControlList = new List<bool>();

        public static bool IsSupportGlobalDimmingControl = false;
        public static IList<bool> GlobalDimmingControlList = new List<bool>();

        public static bool IsNewCrosshair = false;
        public static IList<bool> CrosshairTypeList = new List<bool>();

        public static bool IsSRGBCalibration = false;
        public static IList<bool> SRGBTypeList = new List<bool>();

        public static bool IsSupportGamePlus = false;
        public static IList<bool> GamePlusControlList = new List<bool>();

        public static bool IsSupportGamePlusPosControl = false;
        public static IList<bool> GamePlusPosControlList = new List<bool>();

        public static bool IsSupportOD = false;
        public static IList<bool> ODList = new List<bool>();

        public static bool IsSupportHue = false;
        public static IList<bool> HueList = new List<bool>();

        public static bool IsSupportASCR = false;
        public static IList<bool> ASCRList = new List<bool>();

        public static bool IsSupportKVM = false;
        public static IList<bool> KVMList = new List<bool>();

        public static bool IsSupportAutoKVM = false;
        public static IList<bool> AutoKVMList = new List<bool>();

        public static bool IsSupportSmartKVM = false;
        public static IList<bool> SmartKVMList = new List<bool>();

        public static bool IsSupportBacklightLevel = false;
        public static IList<bool> BacklightLevelList = new List<bool>();

        public static bool IsSupportDynamicShadowBoost = false;
        public static IList<bool> DynamicShadowBoostList = new List<bool>();

        public static bool IsSupportMultiP3 = false;
        public static IList<bool> MultiP3List = new List<bool>();

        /// <summary>
        /// DisplayApplicationIndexList is a class, so adding this same object to SplendidModeList
        /// more than once makes those entries share one set of flags; each entry needs its own
        /// instance to stay independent.
        /// </summary>
        public static DisplayApplicationIndexList SplendidMode = new DisplayApplicationIndexList();
        public static IList<DisplayApplicationIndexList> SplendidModeList = new List<DisplayApplicationIndexList>();

        /// <summary>
        /// The same sharing rule as SplendidMode applies if this object is added to
        /// ColorPresetList.
        /// </summary>
        public static ColorPresetIndexList ColorPreset = new ColorPresetIndexList();
        public static IList<ColorPresetIndexList> ColorPresetList = new List<ColorPresetIndexList>();

        public static IList<int> ScreenIndex = new List<int>();
        public static IList<int> DLMiraList = new List<int>();

        /// <summary>
        /// X and Y live in separate lists, so entry i pairs up only if both lists are appended
        /// together and kept the same length.
        /// </summary>
        public static IList<int> DisplayCursorX = new List<int>();
        public static IList<int> DisplayCursorY = new List<int>();

        public static IList<string> DisplayList = new List<string>();

        /// <summary>
        /// This list and the single InputSource string above are stored independently; writing one
        /// does not update the other.
        /// </summary>
        public static IList<string> InputSourceList = new List<string>();

        /// <summary>
        /// Not tied to DeviceInfo.PhysicalMonitorHandles; nothing here copies handles between the
        /// two.
        /// </summary>
        public static IList<IntPtr> DisplayHandle = new List<IntPtr>();

        public static IList<bool> TargetmodeEnableList = new List<bool>();

        /// <summary>
        /// Captured once from Screen.AllScreens when the class is first initialised; readonly fixes
        /// only the reference, so the list keeps its startup contents after displays are added or
        /// removed unless code edits it.
        /// </summary>
        public static readonly List<Screen> AllScreensList = Screen.AllScreens.ToList();

        // Device Type
        public static bool IsSupportPriviToBatteryLevel = false;
        public static IList<bool> PriviToBatteryList = new List<bool>();

        // PD In
        public static string PriviToPDInString = string.Empty;
        public static IList<string> PriviToPDInList = new List<string>();

        // PD Out
        public static string PriviToPDOutString = string.Empty;
        public static IList<string> PriviToPDOutList = new List<string>();

        // HDR
        public static bool IsSupportAdvanceHDR = false;

        public static bool IsSupportHDR10 = false;

        public static bool IsSupportHDRDolby = false;

        public static bool IsSupportCinemaHDR = false;
        public static IList<bool> CinemaHDRList = new List<bool>();

        public static bool IsSupportGamingHDR = false;
        public static IList<bool> GamingHDRList = new List<bool>();

        public static bool IsSupportConsoleHDR = false;
        public static IList<bool> ConsoleHDRList = new List<bool>();

        public static bool IsSupportHDR400 = false;
        public static IList<bool> HDR400List = new List<bool>();

        public static bool IsSupportDolbyHDRBright = false;
        public static IList<bool> DolbyHDRBrightHDRList = new List<bool>();

        public static bool IsSupportDolbyHDRDark = false;
        public static IList<bool> DolbyHDRDarkList = new List<bool>();

        public static bool IsSupportDolbyHDRGaming = false;
        public static IList<bool> DolbyHDRGamingList = new List<bool>();

        public static bool IsSupportDolbyHDRSoftware = false;
        public static IList<bool> DolbyHDRSoftwareList = new List<bool>();

        public static bool IsSupportHDR500 = false;
        public static IList<bool> HDR500List = new List<bool>();

        // Refresh Rates
        public static List<double> DisplayRefreshRates = new List<double>(); // index is screenindex
        /// <summary>
        /// Each inner list is its own object and must be created before rates are added to it;
        /// nothing here derives it from DisplayRefreshRates.
        /// </summary>
        public static List<List<double>> AllDisplayRefreshRates = new List<List<double>>();

        // Brightness In Nits
        public static string BrightnessInNitsString = string.Empty;
        public static IList<string> BrightnessInNitsStringList = new List<string>();

        // OSD Information
        public static bool IsSupportOSDShortcut = false;
        public static IList<bool> OSDShortcutList = new List<bool>();

        public static string OSDShortcutString = string.Empty;
        public static IList<string> OSDShortcutStringList = new List<string>();
    }
}
