using System;
using System.Linq;
using System.Threading.Tasks;
using DisplayWidgetCenter;
using DisplayWidgetCenter.Tests.Monitor;
using Xunit;

namespace DisplayWidgetCenter.Tests.Glasses
{
    [Collection("R1 SDK pipe")]
    public class GlassesVcpTests
    {
        private readonly R1ServicePeer _peer;

        public GlassesVcpTests(R1SdkPipeFixture fixture) => _peer = fixture.Peer;

        [Fact]
        public async Task ValueGoesOverTheProtocolOfTheDeviceTypeAndReadsBack()
        {
            var devices = AirVisionDeviceManager.Instance;

            // Dock: DDC/CI through VCPAPI to the monitor the dxva2 stand-in plays (a fresh one: its
            // collection runs apart from the stand-in monitor's, which runs alone).
            var handle = StandInMonitor.Open(null);
            Assert.True(await devices.ConfigureAsync(AirVisionDeviceType.AirVision_DockWithR1));
            await devices.SetVcpMonitorHandlerAsync(handle);
            await devices.SetValueCMD(AirVisionVCPCode.Brightness, 7);
            Assert.Equal(7u, (await devices.GetValueCMD(AirVisionVCPCode.Brightness)).CurrentValue);
            uint current = 0, maximum = 0;
            Assert.True(DDCMethods.GetVCPFeatureAndVCPFeatureReply(handle, 0x10, IntPtr.Zero, ref current, ref maximum));
            Assert.Equal(7u, current);

            // R1: over the SDK pipe, once the lifecycle has the SDK connected.
            Assert.True(await R1DeviceManager.Instance.OnR1HardwareArrivalAsync("R1", "test"));
            Assert.True(await devices.ConfigureAsync(AirVisionDeviceType.AirVision_R1));
            await devices.SetValueCMD(AirVisionVCPCode.Brightness, 5);
            var info = await devices.GetValueCMD(AirVisionVCPCode.Brightness);
            Assert.Equal(5, info.CurrentValue);
            Assert.Equal(10, info.MaxValue);
            Assert.Contains(_peer.Received, m => m.CommandType == R1SDKMessageType.SetVCPFeature && m.VCPCode == 0x10 && m.Value == 5);
        }
    }
}
