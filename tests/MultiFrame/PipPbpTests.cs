// PIP/PBP against the dxva2 stand-in of tests/Monitor (stubs/dxva2), which plays the monitor.
// MultiScreen and MultiFrameWindow are WPF types and do not load under Mono: the page's apply path
// (PIPPBPApply_Click, non-ProArt branch) is taken here with the values the page builds, through
// the same VCPAPI calls, in the same order.
using System;
using DisplayWidgetCenter.Tests.Monitor;
using Xunit;

namespace DisplayWidgetCenter.Tests.MultiFrame
{
    [Collection(StandInMonitor.Collection)]   // shares the stand-in monitor with tests/Monitor: run alone
    public class PipPbpTests
    {
        [Fact]
        public void PbpStyleWithSubInput_WritesSourcesThenModeToTheMonitor()
        {
            IntPtr monitor = StandInMonitor.Open("(prot(monitor)type(LCD)vcp(10 F3 F4 F5 F6)mccs_ver(2.2))");
            var vcpAPI = new VCPAPI();

            // Style box 5 (PBP) with main input 0x11 and sub-input 0x0F: 0xF5 packs sub << 8 | main.
            uint mode = (uint)EPIPPBP_Mode.E_PIPPBP_P_P;
            uint sources = (0x0Fu << 8) + 0x11u;
            Assert.True(vcpAPI.SetPIPPBPSource(monitor, sources));
            Assert.True(vcpAPI.SetPxPMode(monitor, mode));

            uint current = 0, maximum = 0;
            Assert.True(vcpAPI.GetPxPMode(monitor, ref current, ref maximum));
            Assert.Equal(5u, current);
            Assert.True(vcpAPI.GetPIPPBPSource(monitor, ref current, ref maximum));
            Assert.Equal((0x11u, 0x0Fu), (current & 0xFF, (current >> 8) & 0xFF));
        }
    }
}
