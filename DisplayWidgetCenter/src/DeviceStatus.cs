/*
 * Holds process-wide device status in static fields that any code may read or change.
 * DeviceLanguageDictionary starts null, so lookups through it need a null check first.
 */
using System;
using System.Windows;

namespace DisplayWidgetCenter
{
    internal static class DeviceStatus
    {
        public static string DeviceName = "";
        public static UInt32 DeviceLanguageCode = 2;
        public static ResourceDictionary DeviceLanguageDictionary = null;
        public static ThemeStyle DeviceTheme = ThemeStyle.ROG;
        public static ProductLine Series = ProductLine.NONE;
        public static bool isDeviceInfoWindowShow = false;
        public static bool isBRIVERIADisplayExist = false;
        public static uint ARGlassIndex = 99;
    }
}
