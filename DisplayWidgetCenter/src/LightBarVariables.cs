/*
 * Shares light bar state as static fields: name and serial lists, the selected serial, the found
 * HID devices, brightness and preset mode. LightBarSN starts null, not empty.
 */
using System.Collections.Generic;

namespace DisplayWidgetCenter
{
    internal static class LightBarVariables
    {
        public static IList<string> LightBarNameList = new List<string>();
        public static IList<string> LightBarSNList = new List<string>();
        public static string LightBarSN;
        public static IList<ScreenLightBar.ScreenLightBarDevice> HIDDevices = new List<ScreenLightBar.ScreenLightBarDevice>();
        
        public static double LightBarBrightness;
        public static LightBarLightingPage.PresetModeId LightBarMode;
    }
}
