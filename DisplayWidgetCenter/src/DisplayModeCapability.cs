/*
 * Holds process-wide flags that mark which display controls are available, shared by all code
 * through a static class. Nearly every flag starts false. Any code can read or change them at any
 * time, and nothing here resets them.
 */
namespace DisplayWidgetCenter
{
    /// <summary>
    /// These are public static fields rather than properties, so a write raises no change
    /// notification, and anything showing them has to read them again to see a change.
    /// </summary>
    public static class DisplayModeCapability
    {
        public static bool ContrastEnabled = false;
        public static bool OverDriveEnabled = false;
        public static bool HueEnabled = false;
        public static bool SaturationEnabled = false;
        public static bool SixAxisSaturationREnabled = false;
        public static bool SixAxisSaturationGEnabled = false;
        public static bool SixAxisSaturationBEnabled = false;
        public static bool SixAxisSaturationCEnabled = false;
        public static bool SixAxisSaturationMEnabled = false;
        public static bool SixAxisSaturationYEnabled = false;
        public static bool RedGainEnabled = false;
        public static bool GreenGainEnabled = false;
        public static bool BlueGainEnabled = false;
        public static bool RedOffsetEnabled = false;
        public static bool GreenOffsetEnabled = false;
        public static bool BlueOffsetEnabled = false;
        public static bool ASCREnabled = false;
        public static bool AiVisualEnabled = false;
        public static bool HDRSettingsEnabled = false;
        public static bool DynamicDimmingEnabled = false;
        public static bool AutoSourceDetectionEnabled = false;
        public static bool VolumeEnabled = false;
        public static bool CrosshairEnabled = false;
        public static bool FPSCounterEnabled = false;
        public static bool GamePlusTimerEnabled = false;
        public static bool DisplayAlignmentEnabled = false;
        public static bool ColorTemperatureEnabled = false;
        public static bool IsHDRMode = false;
        public static bool IsPowerSaving = false;
        /// <summary>
        /// These five are the only flags that start true, so the matching controls count as
        /// available until some code sets them false.
        /// </summary>
        public static bool BrightnessEnabled = true;
        public static bool PowerSavingEnabled = true;
        public static bool DisplayModeEnabled = true;
        public static bool RotationEnabled = true;
        public static bool ResetModeDefaultsEnabled = true;
        public static bool BlueLightFilterEnabled = false;
        public static bool SharpnessEnabled = false;
        public static bool ShadowBoostEnabled = false;
        public static bool GammaEnabled = false;
        public static bool InputRangeEnabled = false;
        public static bool BlackSignalEnabled = false;
        public static bool BlackBacklightEnabled = false;
    }
}
