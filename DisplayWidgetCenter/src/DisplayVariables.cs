/*
 * Holds the program's shared display state as mutable static fields: feature flags, chosen values
 * and per-display collections that other code reads and writes directly. The class has no methods,
 * so it enforces no invariants. Every field starts at false, zero, null, an empty string, an empty
 * list or a fresh object, except AllScreensList, which is filled once from Screen.AllScreens. Many
 * features appear both as a single field and as an IList with a matching name. Keeping such pairs,
 * and the per-display lists, aligned is left to their callers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Static fields are initialized in declaration order the first time the class is touched. An
    /// exception while building AllScreensList would therefore surface as a
    /// TypeInitializationException on every later access to any field.
    /// </summary>
    internal static class DisplayVariables
    {
        /// <summary>
        /// ScreenIdx is a plain int with no bounds check. Code that indexes the per-display lists
        /// with it must keep it below their Count and not negative.
        /// </summary>
        public static int ScreenIdx = 0;
        /// <summary>
        /// AllScreensCnt is not derived from AllScreensList; it stays 0 until assigned and can
        /// differ from AllScreensList.Count.
        /// </summary>
        public static uint AllScreensCnt = 0;
        public static string InputSource = "";
        public static string KVMInputSource = "";
        /// <summary>
        /// ScreenInfo is null until some code assigns it, so a read before that needs a null check.
        /// </summary>
        public static Screen ScreenInfo = null;
        public static bool IsSupportUserMode = false;
        public static bool IsBRIVERIADisplay = false;
        /// <summary>
        /// This list and the other per-display IList fields start empty, and indexing one before
        /// entries are added throws ArgumentOutOfRangeException.
        /// </summary>
        public static IList<bool> IsBRIVERIADisplayList = new List<bool>();
        public static bool IsNewVCP = false;
        public static bool IsDDCCIValid = false;
        public static IList<bool> IsDDCCIValidList = new List<bool>();

        public static bool IsProArtWithoutVSeries = false;

        public static bool IsOledDevice = false;
        public static bool IsDockDevice = false;
        public static bool IsXrealR1Connected = false;

        public static bool IsPG27AQDM = false;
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

        public static bool IsSupportProtectionIntensity = false;
        public static IList<bool> ProtectionIntensityList = new List<bool>();
        public static bool IsSupportNeoProximitySensor = false;
        public static IList<bool> NeoProximitySensorList = new List<bool>();
        public static bool IsSupportMotionSensitivity = false;
        public static IList<bool> MotionSensitivityList = new List<bool>();
        public static bool IsSupportPositionSensor = false;
        public static IList<bool> PositionSensorList = new List<bool>();

        /// <summary>
        /// Each element of ScreenOffMinutesList is itself a List&lt;uint&gt;. Adding
        /// SupportedScreenOffMinutes to it stores a reference, so later edits to
        /// SupportedScreenOffMinutes show through in that entry unless a copy is added. The
        /// distance and screen-move pairs below behave the same way.
        /// </summary>
        public static List<uint> SupportedScreenOffMinutes = new List<uint>();
        public static IList<List<uint>> ScreenOffMinutesList = new List<List<uint>>();

        public static List<uint> SupportedDistanceSelections = new List<uint>();
        public static IList<List<uint>> DistanceSelectionsList = new List<List<uint>>();

        public static List<uint> SupportedScreenMoveValues = new List<uint>();
        public static IList<List<uint>> ScreenMoveValuesList = new List<List<uint>>();

        public static bool IsSelfCalDevice = false;

        public static bool IsPowerSavingMode = false;
        public static bool IsSetPowerModeDone = false;

        public static bool IsHDRNative = false;
        public static bool IsSetHDRDone = false;
        public static bool IsEnableHDR = false;
        public static bool IsAutoSyncHDR = false;
        public static bool IsPowerAndHDRChanged = false;
        public static bool IsNewCrosshair = false;
        public static IList<bool> CrosshairTypeList = new List<bool>();
        public static bool IsColorTempUser = false;
        public static bool IsSettingsChanged = false;
        public static bool IsSetPBP = false;
        public static bool IsBriveriaVCP = false;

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
        public static bool IsSupportFrameRateBoost = false;
        public static IList<bool> FrameRateBoostList = new List<bool>();
        public static bool IsSupportVRR = false;
        public static IList<bool> VRRList = new List<bool>();
        public static bool IsSupportTripleMode = false;
        public static IList<bool> TripleModeList = new List<bool>();

        public static bool IsSupportAspectControl = false;
        public static IList<bool> AspectControlList = new List<bool>();
        /// <summary>
        /// The same reference rule applies to the aspect scaling method and aspect ratio lists.
        /// </summary>
        public static List<uint> SupportedAspectScalingMethods = new List<uint>();
        public static IList<List<uint>> AspectScalingMethodsList = new List<List<uint>>();
        public static List<uint> SupportedAspectRatios = new List<uint>();
        public static IList<List<uint>> AspectRatiosList = new List<List<uint>>();
        public static bool IsOLEDAntiFlickerBinary = false;
        public static IList<bool> OLEDAntiFlickerBinaryList = new List<bool>();
        public static bool IsELMBBinary = false;
        public static IList<bool> ELMBBinaryList = new List<bool>();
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
        public static bool IsSupportProArtPBPx3Left1Right2 = false;
        public static bool IsSupportProArtPBPx3Left2Right1 = false;
        public static bool IsSupportProArtPBPx4 = false;

        /// <summary>
        /// SplendidMode and ColorPreset are mutable objects. Adding one to SplendidModeList or
        /// ColorPresetList adds that same instance, so a fresh instance is needed for each entry if
        /// the entries must differ.
        /// </summary>
        public static DisplayApplicationIndexList SplendidMode = new DisplayApplicationIndexList();
        public static IList<DisplayApplicationIndexList> SplendidModeList = new List<DisplayApplicationIndexList>();
        public static ColorPresetIndexList ColorPreset = new ColorPresetIndexList();
        public static IList<ColorPresetIndexList> ColorPresetList = new List<ColorPresetIndexList>();
        public static IList<int> ScreenIndex = new List<int>();
        public static IList<int> DLMiraList = new List<int>();
        /// <summary>
        /// DisplayCursorX and DisplayCursorY are separate lists. If they are read as coordinate
        /// pairs, an X and a Y match only by sharing an index, so both lists must grow and shrink
        /// together.
        /// </summary>
        public static IList<int> DisplayCursorX = new List<int>();
        public static IList<int> DisplayCursorY = new List<int>();
        public static IList<string> DisplayList = new List<string>();
        public static IList<string> InputSourceList = new List<string>();
        public static IList<string> KVMInputSourceList = new List<string>();
        public static IList<IntPtr> DisplayHandle = new List<IntPtr>();
        public static IList<bool> TargetModeEnableList = new List<bool>();
        /// <summary>
        /// ToList runs once at type initialization, so the list is a snapshot: monitors connected
        /// or removed later do not appear. readonly only blocks reassignment; the list's contents
        /// can still be changed.
        /// </summary>
        public static readonly List<Screen> AllScreensList = System.Windows.Forms.Screen.AllScreens.ToList();

        public static bool IsSupportPriviToBatteryLevel = false;
        public static IList<bool> PriviToBatteryList = new List<bool>();
        /// <summary>
        /// PriviToPDInString and PriviToPDOutString start as string.Empty rather than null, so
        /// readers need no null check unless code assigns null.
        /// </summary>
        public static String PriviToPDInString = string.Empty;
        public static IList<String> PriviToPDInList = new List<String>();
        public static String PriviToPDOutString = string.Empty;
        public static IList<String> PriviToPDOutList = new List<String>();

        public static bool IsSupportAdvanceHDR = false;
        public static IList<bool> AdvanceHDRList = new List<bool>();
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
        public static bool IsSupportHDR600 = false;
        public static IList<bool> HDR600List = new List<bool>();
        
        /// <summary>
        /// Refresh rates are stored as doubles, so a value such as 59.94 is not exact in binary.
        /// Compare rates with a tolerance rather than ==.
        /// </summary>
        public static List<double> DisplayRefreshRates = new List<double>();
        public static List<List<double>> AllDisplayRefreshRates = new List<List<double>>();

        public static String BrightnessInNitsString = string.Empty;
        public static IList<String> BrightnessInNitsStringList = new List<String>();
        public static bool IsSupportOSDShortcut = false;
        public static IList<bool> OSDShortcutList = new List<bool>();
        public static String OSDShortcutString = string.Empty;
        public static IList<String> OSDShortcutStringList = new List<String>();
    }
}
