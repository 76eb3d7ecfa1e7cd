/*
 * Holds process-wide flags that say which display settings are currently available, plus two state
 * flags. All members are static mutable fields with no locking, so every reader sees the last
 * value written anywhere. Brightness, power saving, display mode, rotation and reset-defaults
 * start as true; everything else starts as false.
 */
using DisplayWidgetCenter.OSD;
using System.Windows;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Being static, there is one set of flags for the whole process rather than one set per
    /// display.
    /// </summary>
    public static class DisplayModeCapability
    {
        /// <summary>
        /// Fields without an initializer start as false, so a capability stays off until something
        /// sets it.
        /// </summary>
        public static bool BrightnessEnabled = true;
        public static bool ContrastEnabled;
        public static bool PowerSavingEnabled = true;
        public static bool OverDriveEnabled;
        public static bool HueEnabled;
        public static bool SaturationEnabled;
        public static bool SixAxisSaturationREnabled;
        public static bool SixAxisSaturationGEnabled;
        public static bool SixAxisSaturationBEnabled;
        public static bool SixAxisSaturationCEnabled;
        public static bool SixAxisSaturationMEnabled;
        public static bool SixAxisSaturationYEnabled;
        public static bool RedGainEnabled;
        public static bool GreenGainEnabled;
        public static bool BlueGainEnabled;
        public static bool RedOffsetEnabled;
        public static bool GreenOffsetEnabled;
        public static bool BlueOffsetEnabled;
        public static bool ASCREnabled;
        public static bool AiVisualEnabled;
        public static bool HDRSettingsEnabled;
        public static bool DynamicDimmingEnabled;
        public static bool AutoSourceDetectionEnabled;
        public static bool DisplayModeEnabled = true;
        public static bool VolumeEnabled;
        public static bool CrosshairEnabled;
        public static bool FPSCounterEnabled;
        public static bool GamePlusTimerEnabled;
        public static bool DisplayAlignmentEnabled;
        public static bool ColorTemperatureEnabled;
        public static bool BlueLightFilterEnabled;
        public static bool SharpnessEnabled;
        public static bool ShadowBoostEnabled;
        public static bool GammaEnabled;
        public static bool InputRangeEnabled;
        public static bool BlackSignalEnabled;
        public static bool BlackBacklightEnabled;
        public static bool RotationEnabled = true;
        public static bool ResetModeDefaultsEnabled = true;
        /// <summary>
        /// IsHDRMode and IsPowerSaving are named as states rather than ...Enabled capability flags.
        /// Both start as false.
        /// </summary>
        public static bool IsHDRMode = false;
        public static bool IsPowerSaving = false;
    }
}
