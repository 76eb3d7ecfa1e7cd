using System;
using System.Collections.Generic;
using System.Linq;
using Serilog;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Refresh rates of a display, read and changed through ScreenRotate's EnumDisplaySettings and
    /// ChangeDisplaySettingsEx. deviceName is the GDI name, as Screen.DeviceName gives it.
    /// </summary>
    public static class DisplayRefreshRateHelper
    {
        private const int DM_DISPLAYFREQUENCY = 0x400000;

        /// <summary>
        /// The distinct refresh rates the display offers at its current resolution, lowest first,
        /// or null when the display's settings cannot be read.
        /// </summary>
        public static List<double> GetSupportedRefreshRates(string deviceName)
        {
            try
            {
                ScreenRotate.DEVMODE current = new ScreenRotate.DEVMODE();
                if (ScreenRotate.APIWrapper.EnumDisplaySettings(deviceName, ScreenRotate.ENUM_CURRENT_SETTINGS, ref current) == 0)
                {
                    return null;
                }

                SortedSet<double> rates = new SortedSet<double>();
                ScreenRotate.DEVMODE mode = new ScreenRotate.DEVMODE();
                for (int i = 0; ScreenRotate.APIWrapper.EnumDisplaySettings(deviceName, i, ref mode) != 0; i++)
                {
                    if (mode.dmPelsWidth == current.dmPelsWidth && mode.dmPelsHeight == current.dmPelsHeight && mode.dmDisplayFrequency > 1)
                    {
                        rates.Add(mode.dmDisplayFrequency);
                    }
                }
                return rates.ToList();
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::GetSupportedRefreshRates] Error: {ex}");
                return null;
            }
        }

        /// <summary>
        /// The display's current refresh rate in Hz, or 0 when it cannot be read.
        /// </summary>
        public static int GetCurrentRefreshRate(string deviceName)
        {
            ScreenRotate.DEVMODE current = new ScreenRotate.DEVMODE();
            return ScreenRotate.APIWrapper.EnumDisplaySettings(deviceName, ScreenRotate.ENUM_CURRENT_SETTINGS, ref current) != 0 ? current.dmDisplayFrequency : 0;
        }

        /// <summary>
        /// Switches the display to refreshRate Hz at its current resolution and keeps the change.
        /// A rate of 0 or below, or one the display refuses, changes nothing and returns false.
        /// </summary>
        public static bool SetRefreshRate(string deviceName, int refreshRate)
        {
            ScreenRotate.DEVMODE mode = new ScreenRotate.DEVMODE();
            if (refreshRate <= 0 || ScreenRotate.APIWrapper.EnumDisplaySettings(deviceName, ScreenRotate.ENUM_CURRENT_SETTINGS, ref mode) == 0)
            {
                return false;
            }
            mode.dmDisplayFrequency = refreshRate;
            mode.dmFields = DM_DISPLAYFREQUENCY;
            ScreenRotate.DISP_CHANGE result = ScreenRotate.APIWrapper.ChangeDisplaySettingsEx(deviceName, ref mode, IntPtr.Zero, ScreenRotate.DisplaySettingsFlags.CDS_UPDATEREGISTRY, IntPtr.Zero);
            Log.Information($"[DisplayWidgetCenter::SetRefreshRate] {deviceName} {refreshRate} Hz, Result: {result}");
            return result == ScreenRotate.DISP_CHANGE.Successful;
        }

        /// <summary>
        /// True when any rate in the list is above the threshold; false for a null or empty list.
        /// </summary>
        public static bool HasRefreshRateAbove(List<double> refreshRates, float threshold)
        {
            return refreshRates != null && refreshRates.Any(rate => rate > threshold);
        }
    }
}
