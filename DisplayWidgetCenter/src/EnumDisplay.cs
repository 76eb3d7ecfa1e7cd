using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using BriveriaDisplayMonitorInfoCLR;
using static DisplayWidgetCenter.WindowStructures;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Finds display monitors (HMONITOR) through user32 EnumDisplayMonitors and GetMonitorInfo.
    /// </summary>
    public class EnumDisplay
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct MONITORINFOEX
        {
            public int cbSize;
            public RECT rcMonitor;
            public RECT rcWork;
            public uint dwFlags;

            /// <summary>
            /// GDI device name, for example \\.\DISPLAY1, as Screen.DeviceName gives it.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string szDevice;
        }

        private delegate bool MonitorEnumProc(IntPtr hMonitor, IntPtr hdcMonitor, ref RECT lprcMonitor, IntPtr dwData);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool EnumDisplayMonitors(IntPtr hdc, IntPtr lprcClip, MonitorEnumProc lpfnEnum, IntPtr dwData);

        [DllImport("user32.dll", EntryPoint = "GetMonitorInfoW", CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetMonitorInfo(IntPtr hMonitor, ref MONITORINFOEX lpmi);

        /// <summary>
        /// The HMONITOR whose GDI device name equals deviceName (case-insensitive), or IntPtr.Zero
        /// when no monitor has that name.
        /// </summary>
        public static IntPtr GetHMonitorFromDeviceName(string deviceName)
        {
            IntPtr found = IntPtr.Zero;
            EnumDisplayMonitors(IntPtr.Zero, IntPtr.Zero, (IntPtr hMonitor, IntPtr hdc, ref RECT rect, IntPtr data) =>
            {
                MONITORINFOEX info = new MONITORINFOEX { cbSize = Marshal.SizeOf(typeof(MONITORINFOEX)) };
                if (GetMonitorInfo(hMonitor, ref info) && string.Equals(info.szDevice, deviceName, StringComparison.OrdinalIgnoreCase))
                {
                    found = hMonitor;
                    return false;
                }
                return true;
            }, IntPtr.Zero);
            return found;
        }

        /// <summary>
        /// The EDID entries of the attached monitors, as DisplayManager reads them.
        /// </summary>
        public static List<MonitorInfo> GetMonitorInfoList()
        {
            return MonitorInfo.GetAllMonitor();
        }
    }
}
