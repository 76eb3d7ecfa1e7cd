// Stand-in for HidLibrary's HidDevices: lists the HID devices present. No USB bus is read here: the
// list holds only the in-memory devices a test has plugged in with HidDevices.Add.
using System.Collections.Generic;
using System.Linq;

namespace HidLibrary
{
    public static class HidDevices
    {
        private static readonly List<HidDevice> devices = new List<HidDevice>();

        /// <summary>Test hook: plugs an in-memory device in.</summary>
        public static void Add(HidDevice device)
        {
            lock (devices)
            {
                devices.Add(device);
            }
        }

        /// <summary>Test hook: unplugs a device added with Add.</summary>
        public static void Remove(HidDevice device)
        {
            lock (devices)
            {
                devices.Remove(device);
            }
        }

        public static IEnumerable<HidDevice> Enumerate()
        {
            lock (devices)
            {
                return devices.ToList();
            }
        }
    }
}
