using System;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Preferences of the MCA02 dial kept on the PC side. The adjustment speed is a slider value
    /// (PreferenceSettingsWindow) that OSDControlManager turns into one of four repeat steps.
    /// </summary>
    public static class MCA02DialPreferenceStore
    {
        public const int MinAdjustmentSpeed = 0;
        public const int MaxAdjustmentSpeed = 3;

        /// <summary>
        /// Rounds a slider value to the nearest whole step and clamps it to 0..3; a value that is
        /// not a number counts as the slowest step.
        /// </summary>
        public static int NormalizeAdjustmentSpeed(double adjustmentSpeed)
        {
            if (double.IsNaN(adjustmentSpeed))
            {
                return MinAdjustmentSpeed;
            }

            double step = Math.Round(adjustmentSpeed, MidpointRounding.AwayFromZero);
            return (int)Math.Max(MinAdjustmentSpeed, Math.Min(MaxAdjustmentSpeed, step));
        }
    }
}
