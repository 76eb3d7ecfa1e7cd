using System;

namespace DisplayWidgetCenter
{
    public static class AirVisionCommonUtils
    {
        /// <summary>
        /// The "_D" test ignores case but "R1" does not: "x_d" gives dock, "xR1" gives R1, and
        /// "xr1" falls back to dock.
        /// </summary>
        public static AirVisionDeviceType DetermineDeviceConfigType(string modelName)
        {
            // Check if the model name contains "_D"
            if (modelName.ToUpper().Contains("_D"))
            {
                return AirVisionDeviceType.AirVision_DockWithR1;
            }
            // Check if the model name contains "R1"
            else if (modelName.Contains("R1"))
            {
                return AirVisionDeviceType.AirVision_R1;
            }
            // Default case
            return AirVisionDeviceType.AirVision_DockWithR1;
        }
    }
}
