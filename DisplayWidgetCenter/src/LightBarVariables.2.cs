/*
 * Shared static state for light bar devices: names, serials, HID device objects, and the current
 * brightness and preset mode; LightBarSN starts null, and brightness and mode start at their
 * default values.
 */
using System.Collections.Generic;
using ScreenLightBar;

namespace DisplayWidgetCenter
{
    static class LightBarVariables
    {
        public static IList<string> LightBarNameList = new List<string>();
        public static IList<string> LightBarSNList = new List<string>();
        public static string LightBarSN;
        public static IList<ScreenLightBarDevice> HIDDevices = new List<ScreenLightBarDevice>();
        public static double LightBarBrightness;
        public static LightBarLightingPage.PresetModeId LightBarMode;
    }
}
