// Stand-in for HidLibrary's HidDevice, HidReport, HidDeviceAttributes and HidDeviceCapabilities.
// The device is in memory: a test queues the input reports it should return and reads back the
// feature reports the program wrote; it has no feature report to give.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace HidLibrary
{
    public class HidDeviceAttributes
    {
        public HidDeviceAttributes(int vendorId, int productId)
        {
            VendorId = vendorId;
            ProductId = productId;
        }

        public int VendorId { get; }

        public int ProductId { get; }
    }

    public class HidDeviceCapabilities
    {
        public HidDeviceCapabilities(short usagePage, short usage)
        {
            UsagePage = usagePage;
            Usage = usage;
        }

        public short UsagePage { get; }

        public short Usage { get; }
    }

    /// <summary>One input report: its ID and the bytes after the ID.</summary>
    public class HidReport
    {
        public HidReport(byte reportId, byte[] data)
        {
            ReportId = reportId;
            Data = data ?? new byte[0];
        }

        public byte ReportId { get; }

        public byte[] Data { get; }
    }

    public class HidDevice
    {
        private readonly object sync = new object();
        private readonly Queue<HidReport> inputReports = new Queue<HidReport>();
        private readonly List<byte[]> writtenFeatureReports = new List<byte[]>();
        private Action<HidReport> pendingRead;

        public HidDevice(string devicePath, int vendorId, int productId, short usagePage, short usage)
        {
            DevicePath = devicePath;
            Attributes = new HidDeviceAttributes(vendorId, productId);
            Capabilities = new HidDeviceCapabilities(usagePage, usage);
        }

        public string DevicePath { get; }

        public HidDeviceAttributes Attributes { get; }

        public HidDeviceCapabilities Capabilities { get; }

        public bool IsOpen { get; private set; }

        /// <summary>Feature reports the program wrote, oldest first (test read-back).</summary>
        public IReadOnlyList<byte[]> WrittenFeatureReports
        {
            get
            {
                lock (sync)
                {
                    return writtenFeatureReports.ToArray();
                }
            }
        }

        public void OpenDevice()
        {
            IsOpen = true;
        }

        /// <summary>Closes the handle; a pending ReadReport is dropped without a callback.</summary>
        public void CloseDevice()
        {
            lock (sync)
            {
                IsOpen = false;
                pendingRead = null;
            }
        }

        /// <summary>Test hook: the device sends an input report.</summary>
        public void QueueInputReport(byte reportId, byte[] data)
        {
            lock (sync)
            {
                inputReports.Enqueue(new HidReport(reportId, data));
            }

            DeliverInput();
        }

        /// <summary>Calls back once, on another thread, with the next input report.</summary>
        public void ReadReport(Action<HidReport> callback)
        {
            lock (sync)
            {
                if (!IsOpen)
                {
                    throw new InvalidOperationException("The HID device is not open.");
                }

                pendingRead = callback;
            }

            DeliverInput();
        }

        private void DeliverInput()
        {
            Action<HidReport> callback;
            HidReport report;
            lock (sync)
            {
                if (pendingRead == null || inputReports.Count == 0)
                {
                    return;
                }

                callback = pendingRead;
                pendingRead = null;
                report = inputReports.Dequeue();
            }

            Task.Run(() => callback(report));
        }

        /// <summary>Always false: the in-memory device has no feature report to give.</summary>
        public bool ReadFeatureData(out byte[] data, byte reportId = 0)
        {
            data = new byte[0];
            return false;
        }

        public bool WriteFeatureData(byte[] data)
        {
            lock (sync)
            {
                if (!IsOpen || data == null)
                {
                    return false;
                }

                writtenFeatureReports.Add((byte[])data.Clone());
                return true;
            }
        }
    }
}
