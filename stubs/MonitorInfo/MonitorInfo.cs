// Stand-in for the maker's monitor-information library (MonitorInfo: EDID identity of each attached
// monitor). GetAllMonitor walks the display adapters attached to the desktop and their active
// monitors through user32 EnumDisplayDevicesW (the ScreenRotate stand-in's wrapper), reads each
// monitor's EDID from its device key (HKLM\SYSTEM\CurrentControlSet\Enum\DISPLAY\<hardware id>\
// <instance>\Device Parameters\EDID) and keeps its adapter's GDI device name ("\\.\DISPLAY1"), the
// model name (descriptor 0xFC), the serial number (descriptor 0xFF, else the 32-bit serial of bytes
// 12-15) and the three-letter manufacturer ID (bytes 8-9). Where user32 is absent (Linux/Mono) it
// lists none; a monitor without an EDID value is skipped.
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Win32;

namespace BriveriaDisplayMonitorInfoCLR
{
    public class MonitorInfo
    {
        // DISPLAY_DEVICE_ATTACHED_TO_DESKTOP on an adapter, DISPLAY_DEVICE_ACTIVE on a monitor.
        private const int DISPLAY_DEVICE_ACTIVE = 0x1;
        private const uint EDD_GET_DEVICE_INTERFACE_NAME = 0x1;

        private readonly string deviceName;
        private readonly string modelName = string.Empty;
        private readonly string serialNumber = string.Empty;
        private readonly string manufactureId;

        private MonitorInfo(string deviceName, byte[] edid)
        {
            this.deviceName = deviceName;
            int id = (edid[8] << 8) | edid[9];
            manufactureId = new string(new[] { (char)('@' + ((id >> 10) & 0x1F)), (char)('@' + ((id >> 5) & 0x1F)), (char)('@' + (id & 0x1F)) });
            // Each 18-byte display descriptor starts with three zero bytes, then its tag; the text
            // is bytes 5-17, ended by 0x0A and padded with spaces.
            for (int offset = 54; offset <= 108; offset += 18)
            {
                if (edid[offset] != 0 || edid[offset + 1] != 0 || edid[offset + 2] != 0)
                {
                    continue;
                }
                string text = Encoding.ASCII.GetString(edid, offset + 5, 13).Split('\n')[0].Trim();
                if (edid[offset + 3] == 0xFC)
                {
                    modelName = text;
                }
                else if (edid[offset + 3] == 0xFF)
                {
                    serialNumber = text;
                }
            }
            uint serial = (uint)(edid[12] | edid[13] << 8 | edid[14] << 16 | edid[15] << 24);
            if (serialNumber.Length == 0 && serial != 0)
            {
                serialNumber = serial.ToString();
            }
        }

        /// <summary>The attached monitors, in enumeration order.</summary>
        public static List<MonitorInfo> GetAllMonitor()
        {
            List<MonitorInfo> monitors = new List<MonitorInfo>();
            try
            {
                ScreenRotate.DISPLAY_DEVICE adapter = new ScreenRotate.DISPLAY_DEVICE();
                for (uint a = 0; ScreenRotate.APIWrapper.EnumDisplayDevices(null, a, ref adapter, 0); a++)
                {
                    if ((adapter.StateFlags & DISPLAY_DEVICE_ACTIVE) == 0)
                    {
                        continue;
                    }
                    ScreenRotate.DISPLAY_DEVICE monitor = new ScreenRotate.DISPLAY_DEVICE();
                    for (uint m = 0; ScreenRotate.APIWrapper.EnumDisplayDevices(adapter.DeviceName, m, ref monitor, EDD_GET_DEVICE_INTERFACE_NAME); m++)
                    {
                        byte[] edid = (monitor.StateFlags & DISPLAY_DEVICE_ACTIVE) != 0 ? ReadEdid(monitor.DeviceID) : null;
                        if (edid != null && edid.Length >= 128)
                        {
                            monitors.Add(new MonitorInfo(adapter.DeviceName, edid));
                        }
                    }
                }
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
            }
            return monitors;
        }

        /// <summary>
        /// The EDID value under the device key named by a monitor interface name such as
        /// "\\?\DISPLAY#AUS27A1#5&amp;2b8e5d4c&amp;0&amp;UID4353#{e6f07b5f-...}", or null.
        /// </summary>
        private static byte[] ReadEdid(string interfaceName)
        {
            string[] parts = interfaceName.Split('#');
            if (parts.Length < 3)
            {
                return null;
            }
            string enumerator = parts[0].Substring(parts[0].LastIndexOf('\\') + 1);
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey($@"SYSTEM\CurrentControlSet\Enum\{enumerator}\{parts[1]}\{parts[2]}\Device Parameters"))
            {
                return key?.GetValue("EDID") as byte[];
            }
        }

        public string GetDeviceName() => deviceName;

        public string GetModelName() => modelName;

        public string GetSerialNumber() => serialNumber;

        public string GetManufactureId() => manufactureId;
    }
}
