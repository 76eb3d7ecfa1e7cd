using System;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// AirVision 設備相關的共用工具方法，集中提供 modelName → AirVisionDeviceType 的判定邏輯。
    /// </summary>
    public static class AirVisionCommonUtils
    {
        /// <summary>
        /// 依 modelName 判定應使用哪一種 AirVisionDeviceType（連線型態）。
        /// 判定優先序：R1 dock（含 R1_D）→ R1 → Dock（預設）。
        /// </summary>
        public static AirVisionDeviceType DetermineDeviceConfigType(string modelName)
        {
            // "R1_D" must be tested before "R1", because any name containing "R1_D" also contains
            // "R1" and would otherwise map to AirVision_R1. A null modelName throws
            // NullReferenceException.
            if (modelName.ToUpper().Contains("R1_D"))
                return AirVisionDeviceType.AirVision_DockWithR1;

            if (modelName.ToUpper().Contains("R1"))
                return AirVisionDeviceType.AirVision_R1;

            return AirVisionDeviceType.AirVision_Dock;
        }
    }
}
