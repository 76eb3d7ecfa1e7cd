// Monitor control over DDC/CI, run against the dxva2 stand-in (stubs/dxva2), which plays the monitor.
// Each test starts past the user32 step (MonitorFromPoint): it hands DDCMethods a non-null HMONITOR
// and takes the physical monitor handle from GetPhysicalMonitorsFromHMONITOR, as
// DisplayManager.EnumDisplayDevice does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using Xunit;

namespace DisplayWidgetCenter.Tests.Monitor
{
    [Collection(StandInMonitor.Collection)]
    public class MonitorTests
    {
        private const string Caps = "(prot(monitor)type(LCD)model(XG27AQ)cmds(01 02 03 07 0C E3 F3)vcp(02 04 10 12 14(05 06 08) 59 60(0F 11 12) 9B E2(0100 01 04 05) FD FF)mswhql(1)mccs_ver(2.2))";

        private readonly VCPAPI vcpAPI = new VCPAPI();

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
            IntPtr monitor = StandInMonitor.Open(Caps);
            StandInMonitor.StubSetVCPFeature(0, 0x10, 80, 100);
            uint current = 0, maximum = 0;

            Assert.True(vcpAPI.SetBrightness(monitor, 35));
            Assert.True(vcpAPI.GetBrightness(monitor, ref current, ref maximum));
            Assert.Equal((35u, 100u), (current, maximum));
        }

        [Fact]
        public void SplitByteCode_SendsHighByteThenLowByteExceptForHue()
        {
            IntPtr monitor = StandInMonitor.Open(Caps);

            Assert.True(vcpAPI.SetVCPCodeSplitBytes(monitor, 0x59, 0x0312));
            Assert.Equal(0x12u, StandInMonitor.Read(monitor, 0x59));

            Assert.True(vcpAPI.SetVCPCodeSplitBytes(monitor, 0x9B, 0x0312));
            Assert.Equal(0x0300u, StandInMonitor.Read(monitor, 0x9B));
        }

        [Fact]
        public void ToggleItem_ChangesOnlyItsBit()
        {
            IntPtr monitor = StandInMonitor.Open(Caps);
            StandInMonitor.StubSetVCPFeature(0, 0xFD, 0x0085, 0xFFFF);
            uint status = 0;

            Assert.True(vcpAPI.SetToggleSettingsItem(monitor, 0xFD, VCPAPI.ToggleSettings2.Sniper, 0));
            Assert.True(vcpAPI.SetToggleSettingsItem(monitor, 0xFD, VCPAPI.ToggleSettings2.OLEDAdjustLogo, 1));
            Assert.True(vcpAPI.GetToggleSettingsItem(monitor, 0xFD, VCPAPI.ToggleSettings2.OLEDAdjustLogo, ref status));
            Assert.Equal(32u, status);
            Assert.Equal(0x00A1u, StandInMonitor.Read(monitor, 0xFD));
        }

        [Fact]
        public void HDRCurve_GoesToE2OnNewVCPAndF8OnLegacy()
        {
            IntPtr monitor = StandInMonitor.Open(null);
            uint current = 0, maximum = 0;

            Assert.True(vcpAPI.SetHDRCurve(monitor, (uint)VCPAPI.HDRValue.DolbyVisionBright, true));
            Assert.True(vcpAPI.SetHDRCurve(monitor, (uint)VCPAPI.HDRValue.DisplayHDR400, false));
            Assert.True(vcpAPI.GetHDR(monitor, ref current, ref maximum, true));
            Assert.Equal(5u, current);
            Assert.True(vcpAPI.GetHDR(monitor, ref current, ref maximum, false));
            Assert.Equal(4u, current);
        }

        /// <summary>
        /// ProArt keeps the picture mode in the high byte of 0xE3: SetDisplayMode fills the low byte
        /// (sRGB 5 is 0x05FF), SetDisplayModeByProduct leaves it 0 (DCI-P3 10 is 0x0A00). Either
        /// way the mode reads back as its group, and an HDR sub-mode code is read as it is.
        /// </summary>
        [Fact]
        public void ProArtPictureMode_ReadsBackAsItsGroup()
        {
            IntPtr monitor = StandInMonitor.Open(null);

            Assert.True(vcpAPI.SetDisplayMode(monitor, 5, ProductLine.ProArt, false));
            Assert.Equal(SplendidGroup.sRGB, vcpAPI.GetGameVisualGroup(monitor, ProductLine.ProArt));
            StandInMonitor.StubSetVCPFeature(0, 0xE3, 0x0A00, 0xFFFF);
            Assert.Equal(SplendidGroup.DCIP3, vcpAPI.GetGameVisualGroup(monitor, ProductLine.ProArt));
            Assert.True(vcpAPI.SetDisplayMode(monitor, 0x1401, ProductLine.ProArt, false));
            Assert.Equal(SplendidGroup.HDRPQClip, vcpAPI.GetGameVisualGroup(monitor, ProductLine.ProArt));
        }

        /// <summary>
        /// What DisplayManager.GetCapability caches (GetCapability itself reaches MainWindow, a WPF
        /// type Mono can't load): the string read from the monitor is saved on disk under its model
        /// and serial, with the firmware version it is checked against.
        /// </summary>
        [Fact]
        public void CapabilityString_IsCachedOnDiskForItsModelAndSerial()
        {
            using (new ProgramDataScope(Path.Combine("UserConfig", "CapabilityData.json")))
            {
                IntPtr monitor = StandInMonitor.Open(Caps);
                StandInMonitor.StubSetVCPFeature(0, 0xFF, 0x0001, 0x0203);
                uint fwVersion = 0, panel = 0;
                Assert.True(vcpAPI.GetFWVersion(monitor, ref fwVersion, ref panel));
                new CapabilityManager().AddDeviceCapabilityToList(CapabilityManager.LoadCapabilityData(), "XG27AQ", fwVersion.ToString(), "M1LMTF000001", ReadCapability(monitor).ToString());

                List<CapabilityManager> cache = CapabilityManager.LoadCapabilityData();
                Assert.True(CapabilityManager.IsModelInCapList(cache, "XG27AQ", "M1LMTF000001"));
                Assert.Equal(fwVersion.ToString(), CapabilityManager.GetFWVersionFromList(cache, "XG27AQ", "M1LMTF000001"));
                Assert.Equal(Caps, CapabilityManager.GetCapabilityStringFromList(cache, "XG27AQ", "M1LMTF000001").ToString());
                Assert.False(CapabilityManager.IsModelInCapList(cache, "XG27AQ", "M1LMTF000002"));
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

            var codes = (Dictionary<string, List<string>>)parse.Invoke(displayManager, new object[] { ReadCapability(StandInMonitor.Open(Caps)) });
            Assert.Equal(new[] { "05", "06", "08" }, codes["14"]);
            Assert.Equal(new[] { "0100", "01", "04", "05" }, codes["e2"]);
            Assert.Empty(codes["10"]);
            Assert.False(codes.ContainsKey("01"));     // cmds(...) comes before vcp( and is not a code
            Assert.Null(parse.Invoke(displayManager, new object[] { new StringBuilder("(prot(monitor)model(XG27AQ))") }));
        }
    }
}
