// Stand-in for the maker's monitor-information library (MonitorInfo: EDID identity of each attached
// monitor). No monitor is read here: GetAllMonitor lists none.
using System.Collections.Generic;

namespace BriveriaDisplayMonitorInfoCLR
{
    public class MonitorInfo
    {
        /// <summary>The attached monitors, in enumeration order.</summary>
        public static List<MonitorInfo> GetAllMonitor() => new List<MonitorInfo>();

        public string GetDeviceName() => string.Empty;

        public string GetModelName() => string.Empty;

        public string GetSerialNumber() => string.Empty;

        public string GetManufactureId() => string.Empty;
    }
}
