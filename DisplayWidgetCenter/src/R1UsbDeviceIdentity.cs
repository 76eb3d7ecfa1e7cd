using System;
using System.Text.RegularExpressions;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// How an R1's USB network interface is recognised: a USB device of the maker's vendor id
    /// (0B05, as the program's other USB devices) in the network class. No R1 product id is
    /// known, so any product id of that vendor on a network interface counts.
    /// </summary>
    public static class R1UsbDeviceIdentity
    {
        public const string VendorId = "0B05";

        private static readonly Regex VidPid = new Regex("VID_([0-9A-F]{4})&PID_([0-9A-F]{4})", RegexOptions.IgnoreCase);

        /// <summary>
        /// True for a device interface path or instance id of a network interface whose USB
        /// vendor is the R1's (e.g. "\\?\USB#VID_0B05&amp;PID_xxxx#...#{cac88484-...}").
        /// </summary>
        public static bool IsR1NetInterfacePath(string path)
        {
            if (string.IsNullOrEmpty(path)) return false;
            var match = VidPid.Match(path);
            return match.Success && string.Equals(match.Groups[1].Value, VendorId, StringComparison.OrdinalIgnoreCase);
        }
    }
}
