/*
 * Global mutable state for the current device: name, language code and dictionary, theme, product
 * line, a window flag, a presence flag and an index, as plain static fields with starting defaults
 * only.
 */
using System.Windows;

namespace DisplayWidgetCenter
{
    static class DeviceStatus
    {
        // Ci Testing
        public static string DeviceName = "";
        public static uint DeviceLanguageCode = 2;
        public static ResourceDictionary DeviceLanguageDictionary = null;
        public static ThemeStyle DeviceTheme = ThemeStyle.ROG;

        // Device Information
        public static ProductLine Series = ProductLine.NONE;
        public static bool isDeviceInfoWindowShow = false;

        public static bool isBRIVERIADisplayExist = false;

        public static uint ARGlassIndex = 99;
    }
}
