using System;
using System.Runtime.InteropServices;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Structures passed to the dxva2 monitor-configuration calls in DDCMethods.
    /// </summary>
    public class DDCStructures
    {
        /// <summary>
        /// One physical monitor behind an HMONITOR: the handle VCPAPI reads and writes through,
        /// and a description of up to 128 wide characters.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct PHYSICAL_MONITOR
        {
            public IntPtr hPhysicalMonitor;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szPhysicalMonitorDescription;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct tagPOINT
        {
            public int x;
            public int y;
        }
    }
}
