// Monitor control over DDC/CI, run against the dxva2 stand-in (stubs/dxva2), which plays the monitor.
// Each test starts past the user32 step (MonitorFromPoint): it hands DDCMethods a non-null HMONITOR
// and takes the physical monitor handle from GetPhysicalMonitorsFromHMONITOR, as
// DisplayManager.EnumDisplayDevice does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Text;
using Xunit;

namespace DisplayWidgetCenter.Tests.Monitor
{
    /// <summary>
    /// Runs alone: the stand-in's monitor is shared, and the cache test writes under
    /// CommonApplicationData/BRIVERIA, which the uninstaller tests also create and remove.
    /// </summary>
    [CollectionDefinition(nameof(MonitorTests), DisableParallelization = true)]
    public class MonitorTestsCollection { }

    [Collection(nameof(MonitorTests))]
    public class MonitorTests
    {
        [DllImport("dxva2.dll")] private static extern void StubSetMonitorCount(int count);
        [DllImport("dxva2.dll")] private static extern void StubSetCapabilities(int index, string caps);
        [DllImport("dxva2.dll")] private static extern void StubSetVCPFeature(int index, uint code, uint current, uint maximum);

        private const string Caps = "(prot(monitor)type(LCD)model(XG27AQ)cmds(01 02 03 07 0C E3 F3)vcp(02 04 10 12 14(05 06 08) 59 60(0F 11 12) 9B E2(0100 01 04 05) FD FF)mswhql(1)mccs_ver(2.2))";

        private readonly VCPAPI vcpAPI = new VCPAPI();

        private static IntPtr OpenMonitor(string caps)
        {
            StubSetMonitorCount(1);
            StubSetCapabilities(0, caps);
            uint count = 0;
            Assert.True(DDCMethods.GetNumberOfPhysicalMonitorsFromHMONITOR((IntPtr)1, ref count));
            var monitors = new DDCStructures.PHYSICAL_MONITOR[count];
            Assert.True(DDCMethods.GetPhysicalMonitorsFromHMONITOR((IntPtr)1, count, monitors));
            return monitors[0].hPhysicalMonitor;
        }

        /// <summary>The two dxva2 requests DisplayManager.GetCapability makes for a capability string.</summary>
        private static StringBuilder ReadCapability(IntPtr monitor)
        {
            int length = 0;
            Assert.True(DDCMethods.GetCapabilitiesStringLength(monitor, ref length));
            var capability = new StringBuilder(length);
            Assert.True(DDCMethods.CapabilitiesRequestAndCapabilitiesReply(monitor, capability, length));
            return capability;
        }

        [Fact]
        public void Brightness_IsSetAndReadBack()
        {
            IntPtr monitor = OpenMonitor(Caps);
            StubSetVCPFeature(0, 0x10, 80, 100);
            uint current = 0, maximum = 0;

            Assert.True(vcpAPI.SetBrightness(monitor, 35));
            Assert.True(vcpAPI.GetBrightness(monitor, ref current, ref maximum));
            Assert.Equal((35u, 100u), (current, maximum));
            Assert.False(vcpAPI.SetRedGain(monitor, 35));   // 0x16 is not in the monitor's vcp list
        }

        [Fact]
        public void SplitByteCode_SendsHighByteThenLowByteExceptForHue()
        {
            IntPtr monitor = OpenMonitor(Caps);
            uint current = 0, maximum = 0;

            Assert.True(vcpAPI.SetVCPCodeSplitBytes(monitor, 0x59, 0x0312));
            vcpAPI.GetVCPCodeBasic(monitor, 0x59, ref current, ref maximum);
            Assert.Equal(0x12u, current);

            Assert.True(vcpAPI.SetVCPCodeSplitBytes(monitor, 0x9B, 0x0312));
            vcpAPI.GetVCPCodeBasic(monitor, 0x9B, ref current, ref maximum);
            Assert.Equal(0x0300u, current);
        }

        [Fact]
        public void ToggleItem_ChangesOnlyItsBit()
        {
            IntPtr monitor = OpenMonitor(Caps);
            StubSetVCPFeature(0, 0xFD, 0x0085, 0xFFFF);
            uint status = 0;

            Assert.True(vcpAPI.SetToggleSettingsItem(monitor, 0xFD, VCPAPI.ToggleSettings2.Sniper, 0));
            Assert.True(vcpAPI.SetToggleSettingsItem(monitor, 0xFD, VCPAPI.ToggleSettings2.OLEDAdjustLogo, 1));
            Assert.True(vcpAPI.GetToggleSettingsItem(monitor, 0xFD, VCPAPI.ToggleSettings2.OLEDAdjustLogo, ref status));
            Assert.Equal(32u, status);
            uint current = 0, maximum = 0;
            vcpAPI.GetVCPCodeBasic(monitor, 0xFD, ref current, ref maximum);
            Assert.Equal(0x00A1u, current);
        }

        [Fact]
        public void HDRCurve_GoesToE2OnNewVCPAndF8OnLegacy()
        {
            IntPtr monitor = OpenMonitor(null);
            uint current = 0, maximum = 0;

            Assert.True(vcpAPI.SetHDRCurve(monitor, (uint)VCPAPI.HDRValue.DolbyVisionBright, true));
            Assert.True(vcpAPI.SetHDRCurve(monitor, (uint)VCPAPI.HDRValue.DisplayHDR400, false));
            Assert.True(vcpAPI.GetHDR(monitor, ref current, ref maximum, true));
            Assert.Equal(5u, current);
            Assert.True(vcpAPI.GetHDR(monitor, ref current, ref maximum, false));
            Assert.Equal(4u, current);
        }

        [Fact]
        public void SecondReadOfSameModel_ComesFromTheCache()
        {
            // The cache is the program's file under CommonApplicationData; the test leaves it as it found it.
            string cacheFile = Path.Combine(CommonPathProvider.DWCInProgramDataFolderPath, "UserConfig", "CapabilityData.json");
            string briveria = Path.GetDirectoryName(CommonPathProvider.DWCInProgramDataFolderPath);
            bool folderExisted = Directory.Exists(briveria);
            string before = File.Exists(cacheFile) ? File.ReadAllText(cacheFile) : null;
            try
            {
                IntPtr monitor = OpenMonitor(Caps);
                StubSetVCPFeature(0, 0xFF, 0x0001, 0x0203);
                uint fwVersion = 0, panel = 0;
                Assert.True(vcpAPI.GetFWVersion(monitor, ref fwVersion, ref panel));
                new CapabilityManager().AddDeviceCapabilityToList(CapabilityManager.LoadCapabilityData(), "XG27AQ", fwVersion.ToString(), "M1LMTF000001", ReadCapability(monitor).ToString());
                StubSetCapabilities(0, "(prot(monitor)model(XG27AQ)vcp(10))");

                List<CapabilityManager> cache = CapabilityManager.LoadCapabilityData();
                Assert.True(CapabilityManager.IsModelInCapList(cache, "XG27AQ", "M1LMTF000001"));
                Assert.Equal(fwVersion.ToString(), CapabilityManager.GetFWVersionFromList(cache, "XG27AQ", "M1LMTF000001"));
                Assert.Equal(Caps, CapabilityManager.GetCapabilityStringFromList(cache, "XG27AQ", "M1LMTF000001").ToString());
                Assert.False(CapabilityManager.IsModelInCapList(cache, "XG27AQ", "M1LMTF000002"));
            }
            finally
            {
                if (before != null) File.WriteAllText(cacheFile, before);
                else if (!folderExisted) Directory.Delete(briveria, true);
                else File.Delete(cacheFile);
            }
        }

        /// <summary>
        /// DisplayManager's parser, as GetDWCSupportStatus calls it on the string the monitor gave. Its
        /// constructor reaches WPF windows, which Mono lacks, so the parser runs on a bare instance.
        /// </summary>
        [Fact]
        public void CapabilityString_ParsesIntoCodesAndValues_MalformedGivesNull()
        {
            var displayManager = FormatterServices.GetUninitializedObject(typeof(DisplayManager));
            MethodInfo parse = typeof(DisplayManager).GetMethod("NewCapabilityParserMethod", BindingFlags.NonPublic | BindingFlags.Instance);

            var codes = (Dictionary<string, List<string>>)parse.Invoke(displayManager, new object[] { ReadCapability(OpenMonitor(Caps)) });
            Assert.Equal(new[] { "05", "06", "08" }, codes["14"]);
            Assert.Equal(new[] { "0100", "01", "04", "05" }, codes["e2"]);
            Assert.Empty(codes["10"]);
            Assert.False(codes.ContainsKey("01"));     // cmds(...) comes before vcp( and is not a code
            Assert.Null(parse.Invoke(displayManager, new object[] { new StringBuilder("(prot(monitor)model(XG27AQ))") }));
        }
    }
}
