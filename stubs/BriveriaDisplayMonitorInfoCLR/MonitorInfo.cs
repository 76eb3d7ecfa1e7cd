// Stand-in for the maker's C++/CLI monitor-information library: lists the attached monitors with
// the model name, serial number and manufacturer id from their EDID, and the GDI device name
// (\\.\DISPLAYn, as Screen.DeviceName gives it) of the display each one shows. The monitors come
// from user32 EnumDisplayDevices and the EDID from the registry key Windows keeps per monitor.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;

namespace BriveriaDisplayMonitorInfoCLR
{
    public class MonitorInfo
    {
        private const int DISPLAY_DEVICE_ATTACHED_TO_DESKTOP = 0x1;
        private const int EDD_GET_DEVICE_INTERFACE_NAME = 0x1;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct DISPLAY_DEVICE
        {
            public int cb;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string DeviceName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceString;
            public int StateFlags;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceKey;
        }

        [DllImport("user32.dll", EntryPoint = "EnumDisplayDevicesW", CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool EnumDisplayDevices(string lpDevice, uint iDevNum, ref DISPLAY_DEVICE lpDisplayDevice, uint dwFlags);

        private readonly string deviceName;
        private readonly string modelName;
        private readonly string serialNumber;
        private readonly string manufactureId;

        public MonitorInfo(string deviceName, byte[] edid)
        {
            this.deviceName = deviceName;
            modelName = DescriptorText(edid, 0xFC);
            serialNumber = DescriptorText(edid, 0xFF);
            if (edid != null && edid.Length >= 16)
            {
                int id = (edid[8] << 8) | edid[9];
                manufactureId = new string(new[] { (char)('A' - 1 + ((id >> 10) & 0x1F)), (char)('A' - 1 + ((id >> 5) & 0x1F)), (char)('A' - 1 + (id & 0x1F)) });
                if (serialNumber == "")
                {
                    uint number = BitConverter.ToUInt32(edid, 12);
                    serialNumber = number == 0 ? "" : number.ToString();
                }
            }
            else
            {
                manufactureId = "";
            }
        }

        public string GetDeviceName() => deviceName;
        public string GetModelName() => modelName;
        public string GetSerialNumber() => serialNumber;
        public string GetManufactureId() => manufactureId;

        /// <summary>
        /// One entry per monitor attached to the desktop, in adapter order.
        /// </summary>
        public static List<MonitorInfo> GetAllMonitor()
        {
            var result = new List<MonitorInfo>();
            DISPLAY_DEVICE adapter = new DISPLAY_DEVICE { cb = Marshal.SizeOf(typeof(DISPLAY_DEVICE)) };
            for (uint a = 0; EnumDisplayDevices(null, a, ref adapter, 0); a++)
            {
                if ((adapter.StateFlags & DISPLAY_DEVICE_ATTACHED_TO_DESKTOP) != 0)
                {
                    DISPLAY_DEVICE monitor = new DISPLAY_DEVICE { cb = Marshal.SizeOf(typeof(DISPLAY_DEVICE)) };
                    for (uint m = 0; EnumDisplayDevices(adapter.DeviceName, m, ref monitor, EDD_GET_DEVICE_INTERFACE_NAME); m++)
                    {
                        result.Add(new MonitorInfo(adapter.DeviceName, ReadEdid(monitor.DeviceID)));
                        monitor.cb = Marshal.SizeOf(typeof(DISPLAY_DEVICE));
                    }
                }
                adapter.cb = Marshal.SizeOf(typeof(DISPLAY_DEVICE));
            }
            return result;
        }

        /// <summary>
        /// The interface name \\?\DISPLAY#AUS27A1#5&amp;1a2b&amp;0&amp;UID4352#{guid} names the registry key
        /// SYSTEM\CurrentControlSet\Enum\DISPLAY\AUS27A1\5&amp;1a2b&amp;0&amp;UID4352.
        /// </summary>
        private static byte[] ReadEdid(string interfaceName)
        {
            string[] parts = (interfaceName ?? "").Split('#');
            if (parts.Length < 3)
            {
                return null;
            }
            string keyPath = $@"SYSTEM\CurrentControlSet\Enum\DISPLAY\{parts[1]}\{parts[2]}\Device Parameters";
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyPath))
            {
                return key?.GetValue("EDID") as byte[];
            }
        }

        /// <summary>
        /// Text of the 18-byte display descriptor with the given tag (0xFC name, 0xFF serial), up
        /// to its line feed; "" when there is none.
        /// </summary>
        private static string DescriptorText(byte[] edid, byte tag)
        {
            for (int offset = 54; edid != null && offset + 18 <= edid.Length && offset <= 108; offset += 18)
            {
                if (edid[offset] == 0 && edid[offset + 1] == 0 && edid[offset + 3] == tag)
                {
                    return Encoding.ASCII.GetString(edid, offset + 5, 13).Split('\n')[0].Trim();
                }
            }
            return "";
        }
    }
}
