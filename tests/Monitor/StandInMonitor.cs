// The dxva2 stand-in's (stubs/dxva2) set-up calls and the two steps every test on its monitor takes.
using System;
using System.Runtime.InteropServices;
using Xunit;

namespace DisplayWidgetCenter.Tests.Monitor
{
    /// <summary>
    /// Runs alone: the stand-in's monitor table is global, and the tests here that write under
    /// CommonApplicationData/BRIVERIA (ProgramDataScope) must not overlap the uninstaller tests.
    /// </summary>
    [CollectionDefinition(StandInMonitor.Collection, DisableParallelization = true)]
    public class StandInMonitorCollection { }

    internal static class StandInMonitor
    {
        public const string Collection = "MonitorTests";

        [DllImport("dxva2.dll")] public static extern void StubSetMonitorCount(int count);
        [DllImport("dxva2.dll")] public static extern void StubSetCapabilities(int index, string caps);
        [DllImport("dxva2.dll")] public static extern void StubSetVCPFeature(int index, uint code, uint current, uint maximum);

        /// <summary>
        /// Fresh monitors with these capabilities behind HMONITOR 1 (past the user32 step): their
        /// physical handles, as DisplayManager.EnumDisplayDevice takes them.
        /// </summary>
        public static IntPtr[] Open(int count, string caps)
        {
            StubSetMonitorCount(count);
            for (int i = 0; i < count; i++)
                StubSetCapabilities(i, caps);
            uint n = 0;
            Assert.True(DDCMethods.GetNumberOfPhysicalMonitorsFromHMONITOR((IntPtr)1, ref n));
            var monitors = new DDCStructures.PHYSICAL_MONITOR[n];
            Assert.True(DDCMethods.GetPhysicalMonitorsFromHMONITOR((IntPtr)1, n, monitors));
            return Array.ConvertAll(monitors, m => m.hPhysicalMonitor);
        }

        public static IntPtr Open(string caps) => Open(1, caps)[0];

        public static uint Read(IntPtr monitor, uint code)
        {
            uint current = 0, maximum = 0;
            new VCPAPI().GetVCPCodeBasic(monitor, code, ref current, ref maximum);
            return current;
        }
    }
}
