// Stand-in for the maker's monitor-information library (MonitorInfo: EDID identity of each attached
// monitor). No monitor is read here: GetAllMonitor lists only the monitors a test has added.
using System.Collections.Generic;
using System.Linq;

namespace BriveriaDisplayMonitorInfoCLR
{
    public class MonitorInfo
    {
        private static readonly List<MonitorInfo> attached = new List<MonitorInfo>();

        private readonly string deviceName;
        private readonly string modelName;
        private readonly string serialNumber;
        private readonly string manufactureId;

        /// <param name="deviceName">The display's GDI name, e.g. \\.\DISPLAY1.</param>
        /// <param name="modelName">The EDID monitor name.</param>
        /// <param name="serialNumber">The EDID serial number.</param>
        /// <param name="manufactureId">The EDID three-letter manufacturer ID.</param>
        public MonitorInfo(string deviceName, string modelName, string serialNumber, string manufactureId)
        {
            this.deviceName = deviceName ?? string.Empty;
            this.modelName = modelName ?? string.Empty;
            this.serialNumber = serialNumber ?? string.Empty;
            this.manufactureId = manufactureId ?? string.Empty;
        }

        /// <summary>Test hook: attaches a monitor.</summary>
        public static void Add(MonitorInfo monitor)
        {
            lock (attached)
            {
                attached.Add(monitor);
            }
        }

        /// <summary>Test hook: detaches every monitor.</summary>
        public static void Clear()
        {
            lock (attached)
            {
                attached.Clear();
            }
        }

        /// <summary>The attached monitors, in enumeration order.</summary>
        public static List<MonitorInfo> GetAllMonitor()
        {
            lock (attached)
            {
                return attached.ToList();
            }
        }

        public string GetDeviceName() => deviceName;

        public string GetModelName() => modelName;

        public string GetSerialNumber() => serialNumber;

        public string GetManufactureId() => manufactureId;
    }
}

namespace MonitorInfoCLRAPI
{
    /// <summary>The same monitor record under the namespace the main window imports.</summary>
    public class MonitorInfo : BriveriaDisplayMonitorInfoCLR.MonitorInfo
    {
        public MonitorInfo(string deviceName, string modelName, string serialNumber, string manufactureId)
            : base(deviceName, modelName, serialNumber, manufactureId)
        {
        }
    }
}
