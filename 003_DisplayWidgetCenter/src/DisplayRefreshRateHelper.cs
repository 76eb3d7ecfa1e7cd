using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Serilog;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Refresh rates of a display, read and changed through user32 EnumDisplaySettings and
    /// ChangeDisplaySettingsEx. deviceName is the GDI name, as Screen.DeviceName gives it.
    /// </summary>
    public static class DisplayRefreshRateHelper
    {
        private const int ENUM_CURRENT_SETTINGS = -1;
        private const int DM_DISPLAYFREQUENCY = 0x400000;
        private const int CDS_UPDATEREGISTRY = 0x01;
        private const int DISP_CHANGE_SUCCESSFUL = 0;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct DEVMODE
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string dmDeviceName;
            public short dmSpecVersion;
            public short dmDriverVersion;
            public short dmSize;
            public short dmDriverExtra;
            public int dmFields;
            public int dmPositionX;
            public int dmPositionY;
            public int dmDisplayOrientation;
            public int dmDisplayFixedOutput;
            public short dmColor;
            public short dmDuplex;
            public short dmYResolution;
            public short dmTTOption;
            public short dmCollate;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string dmFormName;
            public short dmLogPixels;
            public int dmBitsPerPel;
            public int dmPelsWidth;
            public int dmPelsHeight;
            public int dmDisplayFlags;
            public int dmDisplayFrequency;
            public int dmICMMethod;
            public int dmICMIntent;
            public int dmMediaType;
            public int dmDitherType;
            public int dmReserved1;
            public int dmReserved2;
            public int dmPanningWidth;
            public int dmPanningHeight;
        }

        [DllImport("user32.dll", EntryPoint = "EnumDisplaySettingsW", CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool EnumDisplaySettings(string lpszDeviceName, int iModeNum, ref DEVMODE lpDevMode);

        [DllImport("user32.dll", EntryPoint = "ChangeDisplaySettingsExW", CharSet = CharSet.Unicode)]
        private static extern int ChangeDisplaySettingsEx(string lpszDeviceName, ref DEVMODE lpDevMode, IntPtr hwnd, int dwflags, IntPtr lParam);

        private static DEVMODE NewDevMode()
        {
            return new DEVMODE { dmSize = (short)Marshal.SizeOf(typeof(DEVMODE)) };
        }

        /// <summary>
        /// The distinct refresh rates the display offers at its current resolution, lowest first,
        /// or null when the display's settings cannot be read.
        /// </summary>
        public static List<double> GetSupportedRefreshRates(string deviceName)
        {
            try
            {
                DEVMODE current = NewDevMode();
                if (!EnumDisplaySettings(deviceName, ENUM_CURRENT_SETTINGS, ref current))
                {
                    return null;
                }

                SortedSet<double> rates = new SortedSet<double>();
                DEVMODE mode = NewDevMode();
                for (int i = 0; EnumDisplaySettings(deviceName, i, ref mode); i++)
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
            DEVMODE current = NewDevMode();
            return EnumDisplaySettings(deviceName, ENUM_CURRENT_SETTINGS, ref current) ? current.dmDisplayFrequency : 0;
        }

        /// <summary>
        /// Switches the display to refreshRate Hz at its current resolution and keeps the change.
        /// A rate of 0 or below, or one the display refuses, changes nothing and returns false.
        /// </summary>
        public static bool SetRefreshRate(string deviceName, int refreshRate)
        {
            DEVMODE mode = NewDevMode();
            if (refreshRate <= 0 || !EnumDisplaySettings(deviceName, ENUM_CURRENT_SETTINGS, ref mode))
            {
                return false;
            }
            mode.dmDisplayFrequency = refreshRate;
            mode.dmFields = DM_DISPLAYFREQUENCY;
            int result = ChangeDisplaySettingsEx(deviceName, ref mode, IntPtr.Zero, CDS_UPDATEREGISTRY, IntPtr.Zero);
            Log.Information($"[DisplayWidgetCenter::SetRefreshRate] {deviceName} {refreshRate} Hz, Result: {result}");
            return result == DISP_CHANGE_SUCCESSFUL;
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
