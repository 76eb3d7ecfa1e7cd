/*
 * Declares native signatures only, and callers drive the sequence themselves. They get an HMONITOR
 * from a window or a point, count its physical monitors and fill a PHYSICAL_MONITOR array. They
 * then issue capability or VCP requests on the handles in that array, and finally pass the same
 * array to DestroyPhysicalMonitors to release the handles.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using static DisplayWidgetCenter.DDCStructures;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// DDC/CI through the Windows monitor-configuration API (dxva2.dll), and the user32 calls
    /// that find the HMONITOR a physical monitor belongs to.
    /// </summary>
    public class DDCMethods
    {
        // dxva2: physical monitors behind an HMONITOR

        [DllImport("dxva2.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetNumberOfPhysicalMonitorsFromHMONITOR(IntPtr hMonitor, ref uint pdwNumberOfPhysicalMonitors);

        /// <summary>
        /// dwPhysicalMonitorArraySize should be the count returned by
        /// GetNumberOfPhysicalMonitorsFromHMONITOR, with the array allocated to that length.
        /// </summary>
        [DllImport("dxva2.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetPhysicalMonitorsFromHMONITOR(IntPtr hMonitor, uint dwPhysicalMonitorArraySize, [Out] PHYSICAL_MONITOR[] pPhysicalMonitorArray);

        /// <summary>
        /// Releases the handles filled in by GetPhysicalMonitorsFromHMONITOR, so the array and
        /// count passed here must match that call.
        /// </summary>
        [DllImport("dxva2.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool DestroyPhysicalMonitors(uint dwPhysicalMonitorArraySize, [In] PHYSICAL_MONITOR[] pPhysicalMonitorArray);

        // dxva2: capabilities string (ASCII)

        [DllImport("dxva2.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetCapabilitiesStringLength(IntPtr hMonitor, ref int pdwCapabilitiesStringLengthInCharacters);

        /// <summary>
        /// The StringBuilder's capacity must hold the length reported by
        /// GetCapabilitiesStringLength; the reply is marshaled as an ANSI string.
        /// </summary>
        [DllImport("dxva2.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool CapabilitiesRequestAndCapabilitiesReply(IntPtr hMonitor, [MarshalAs(UnmanagedType.LPStr)] StringBuilder pszASCIICapabilitiesString, int dwCapabilitiesStringLengthInCharacters);

        // dxva2: VCP features. pvct is the optional MC_VCP_CODE_TYPE pointer.

        [DllImport("dxva2.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetVCPFeatureAndVCPFeatureReply(IntPtr hMonitor, uint bVCPCode, IntPtr pvct, ref uint pdwCurrentValue, ref uint pdwMaximumValue);

        /// <summary>
        /// bVCPCode is the VCP feature code and dwNewValue the value to set. On false,
        /// Marshal.GetLastWin32Error gives the failure code because SetLastError is set.
        /// </summary>
        [DllImport("dxva2.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetVCPFeature(IntPtr hMonitor, uint bVCPCode, uint dwNewValue);

        // user32: monitor and window handles

        [DllImport("user32.dll")]
        public static extern IntPtr MonitorFromWindow(IntPtr hwnd, uint dwFlags);

        /// <summary>
        /// dwFlags chooses what comes back when the point lies on no monitor, such as null or the
        /// nearest monitor.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr MonitorFromPoint(tagPOINT pt, uint dwFlags);

        /// <summary>
        /// Gives the cursor position in screen coordinates, which is the form MonitorFromPoint
        /// takes.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetCursorPos(out tagPOINT lpPoint);

        /// <summary>
        /// True when the window is minimized.
        /// </summary>
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool IsIconic(IntPtr hWnd);
    }
}
