using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Registers the main window for WM_DEVICECHANGE broadcasts of four device interface classes
    /// (monitors, USB devices, HID devices, network adapters) and reads the DEV_BROADCAST structure
    /// a broadcast's lParam points to. Every Is* test is false for a broadcast that is not a
    /// device-interface one (DBT_DEVTYP_DEVICEINTERFACE).
    /// </summary>
    public static class DeviceNotification
    {
        public static readonly Guid GUID_DEVINTERFACE_MONITOR = new Guid("E6F07B5F-EE97-4A90-B076-33F57BF4EAA7");
        public static readonly Guid GUID_DEVINTERFACE_USB_DEVICE = new Guid("A5DCBF10-6530-11D2-901F-00C04FB951ED");
        public static readonly Guid GUID_DEVINTERFACE_HID = new Guid("4D1E55B2-F16F-11CF-88CB-001111000030");
        public static readonly Guid GUID_DEVINTERFACE_NET = new Guid("CAC88484-7515-4C03-82E6-71A87ABAC361");

        private const int DBT_DEVTYP_DEVICEINTERFACE = 5;
        private const int DEVICE_NOTIFY_WINDOW_HANDLE = 0;
        // dbcc_size, dbcc_devicetype and dbcc_reserved (4 bytes each), then dbcc_classguid.
        private const int ClassGuidOffset = 12;
        private const int NameOffset = 28;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct DEV_BROADCAST_DEVICEINTERFACE_FILTER
        {
            public int dbcc_size;
            public int dbcc_devicetype;
            public int dbcc_reserved;
            public Guid dbcc_classguid;
            public short dbcc_name;
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr RegisterDeviceNotification(IntPtr hRecipient, ref DEV_BROADCAST_DEVICEINTERFACE_FILTER notificationFilter, int flags);

        public static IntPtr RegisterMonitorDeviceNotification(IntPtr hwnd) => Register(hwnd, GUID_DEVINTERFACE_MONITOR);
        public static IntPtr RegisterUsbDeviceNotification(IntPtr hwnd) => Register(hwnd, GUID_DEVINTERFACE_USB_DEVICE);
        public static IntPtr RegisterHidDeviceNotification(IntPtr hwnd) => Register(hwnd, GUID_DEVINTERFACE_HID);
        public static IntPtr RegisterNetDeviceNotification(IntPtr hwnd) => Register(hwnd, GUID_DEVINTERFACE_NET);

        /// <summary>
        /// A failure is logged and returns IntPtr.Zero; the window then misses that class only.
        /// </summary>
        private static IntPtr Register(IntPtr hwnd, Guid classGuid)
        {
            var filter = new DEV_BROADCAST_DEVICEINTERFACE_FILTER
            {
                dbcc_size = Marshal.SizeOf(typeof(DEV_BROADCAST_DEVICEINTERFACE_FILTER)),
                dbcc_devicetype = DBT_DEVTYP_DEVICEINTERFACE,
                dbcc_classguid = classGuid,
            };
            try
            {
                IntPtr handle = RegisterDeviceNotification(hwnd, ref filter, DEVICE_NOTIFY_WINDOW_HANDLE);
                if (handle == IntPtr.Zero)
                    Serilog.Log.Warning("[DisplayWidgetCenter::DeviceNotification] Register {Guid} failed: {Error}", classGuid, Marshal.GetLastWin32Error());
                return handle;
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
                Serilog.Log.Warning("[DisplayWidgetCenter::DeviceNotification] Register {Guid} failed: {Error}", classGuid, ex.Message);
                return IntPtr.Zero;
            }
        }

        public static bool IsMonitor(IntPtr lParam) => ClassOf(lParam) == GUID_DEVINTERFACE_MONITOR;
        public static bool IsUsb(IntPtr lParam) => ClassOf(lParam) == GUID_DEVINTERFACE_USB_DEVICE;
        public static bool IsNetDevice(IntPtr lParam) => ClassOf(lParam) == GUID_DEVINTERFACE_NET;

        /// <summary>
        /// A HID interface whose path carries VID_vid&amp;PID_pid (hex, any case).
        /// </summary>
        public static bool IsHidDeviceWithVidPid(IntPtr lParam, string vid, string pid)
        {
            if (ClassOf(lParam) != GUID_DEVINTERFACE_HID)
                return false;
            Match match = Regex.Match(GetDeviceName(lParam), "VID_([0-9A-F]{4})&PID_([0-9A-F]{4})", RegexOptions.IgnoreCase);
            return match.Success
                && string.Equals(match.Groups[1].Value, vid, StringComparison.OrdinalIgnoreCase)
                && string.Equals(match.Groups[2].Value, pid, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A monitor path is \\?\DISPLAY#&lt;hardware id&gt;#&lt;instance&gt;#{class}. A physical
        /// monitor's hardware id is its EDID maker (three letters) and product code (four hex
        /// digits); a monitor without one (e.g. Default_Monitor) is a virtual display.
        /// </summary>
        public static bool IsVirtualMonitor(IntPtr lParam)
        {
            if (!IsMonitor(lParam))
                return false;
            return !Regex.IsMatch(MonitorHardwareId(lParam), "^[A-Z]{3}[0-9A-F]{4}$", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// A monitor whose EDID model name is a glasses model, by the rule the program uses for
        /// glasses (Utils.IsGlassesDevice: "R1" in the name). The EDID is read from the monitor's
        /// device key, which stays after the monitor is removed; no EDID means not glasses.
        /// </summary>
        public static bool IsGlassesMonitor(IntPtr lParam)
            => IsMonitor(lParam) && GetEdidModelName(lParam).ToUpperInvariant().Contains("R1");

        private static string GetEdidModelName(IntPtr lParam)
        {
            string[] parts = GetDeviceName(lParam).Split('#');
            if (parts.Length < 3)
                return "";
            try
            {
                using (var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(
                    @"SYSTEM\CurrentControlSet\Enum\DISPLAY\" + parts[1] + "\\" + parts[2] + @"\Device Parameters"))
                {
                    return key?.GetValue("EDID") is byte[] edid ? EdidModelName(edid) : "";
                }
            }
            catch (Exception ex) when (ex is System.Security.SecurityException || ex is UnauthorizedAccessException || ex is System.IO.IOException)
            {
                return "";
            }
        }

        /// <summary>
        /// The monitor name descriptor (tag 0xFC) among the four 18-byte descriptors at byte 54.
        /// </summary>
        private static string EdidModelName(byte[] edid)
        {
            for (int i = 54; i + 18 <= edid.Length && i <= 108; i += 18)
            {
                if (edid[i] == 0 && edid[i + 1] == 0 && edid[i + 2] == 0 && edid[i + 3] == 0xFC)
                    return Encoding.ASCII.GetString(edid, i + 5, 13).Split('\n')[0].Trim();
            }
            return "";
        }

        /// <summary>
        /// The device interface path, or "" for any other broadcast.
        /// </summary>
        public static string GetDeviceName(IntPtr lParam)
        {
            if (!IsDeviceInterface(lParam))
                return "";
            int size = Marshal.ReadInt32(lParam);
            int maxChars = Math.Max(0, (size - NameOffset) / 2);
            string name = Marshal.PtrToStringUni(IntPtr.Add(lParam, NameOffset), maxChars) ?? "";
            int end = name.IndexOf('\0');
            return end >= 0 ? name.Substring(0, end) : name;
        }

        private static string MonitorHardwareId(IntPtr lParam)
        {
            string[] parts = GetDeviceName(lParam).Split('#');
            return parts.Length > 1 ? parts[1] : "";
        }

        private static bool IsDeviceInterface(IntPtr lParam)
            => lParam != IntPtr.Zero && Marshal.ReadInt32(lParam, 4) == DBT_DEVTYP_DEVICEINTERFACE && Marshal.ReadInt32(lParam) >= NameOffset;

        private static Guid ClassOf(IntPtr lParam)
        {
            if (!IsDeviceInterface(lParam))
                return Guid.Empty;
            byte[] bytes = new byte[16];
            Marshal.Copy(IntPtr.Add(lParam, ClassGuidOffset), bytes, 0, 16);
            return new Guid(bytes);
        }
    }
}
