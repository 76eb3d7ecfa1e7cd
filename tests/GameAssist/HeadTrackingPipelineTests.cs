using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using DisplayWidgetCenter;
using DisplayWidgetCenter.GameAssistSettings;
using Newtonsoft.Json;
using Xunit;

namespace DisplayWidgetCenter.Tests.GameAssist
{
    /// <summary>
    /// The IMU service is one per process over the native stand-in (stubs/AdtPipeline). Its ADT
    /// config, read once at creation, swaps Roll and Yaw and turns X on, so the remap shows in
    /// every packet.
    /// </summary>
    public sealed class GameAssistFixture : IDisposable
    {
        public readonly UdpClient Listener = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "ga-tests-" + Guid.NewGuid().ToString("N"));

        public GameAssistFixture()
        {
            Directory.CreateDirectory(Folder);
            GameAssistSettingsModel.FilePath = Path.Combine(Folder, "GameAssistSettings.json");
            GameAssistAdtConfig.FilePath = Path.Combine(Folder, "GameAssistAdtConfig.json");
            var config = new GameAssistAdtConfig();
            config.AxisRemap.SourceAxis = new[] { 0, 1, 2, 3, 5, 4 };
            config.AxisRemap.Enabled = new[] { true, false, false, true, true, true };
            File.WriteAllText(GameAssistAdtConfig.FilePath, JsonConvert.SerializeObject(config));
            Listener.Client.ReceiveTimeout = 3000;
        }

        public int ListenerPort => ((IPEndPoint)Listener.Client.LocalEndPoint).Port;

        /// <summary>Drops what an earlier test left on the listener.</summary>
        public void Drain()
        {
            while (Listener.Available > 0)
            {
                IPEndPoint from = null;
                Listener.Receive(ref from);
            }
        }

        public void Dispose()
        {
            Listener.Dispose();
            Directory.Delete(Folder, true);
        }
    }

    public class HeadTrackingPipelineTests : IClassFixture<GameAssistFixture>
    {
        private readonly GameAssistFixture _f;
        private int _transportPort;

        public HeadTrackingPipelineTests(GameAssistFixture fixture)
        {
            _f = fixture;
            _f.Drain();
        }

        /// <summary>
        /// Settings saved as the page saves them; the window's start applies them (the startup
        /// coordinator); then the R1 lifecycle negotiates the transport and starts the pipeline.
        /// </summary>
        private async Task StartAsync(bool freeTrack)
        {
            new GameAssistSettingsModel { AdtUdpOutputEnabled = true, AdtUdpOutputPort = _f.ListenerPort, FreeTrackEnabled = freeTrack }.Save();
            new GameAssistImuStartupCoordinator().Start();
            var (transport, port) = await ImuHeadPosePipeline.Instance.NegotiateTransportAsync();
            Assert.Equal(TransportType.Udp, transport);
            _transportPort = port;
            await ImuHeadPosePipeline.Instance.StartAdtPipelineAsync();
            Assert.True(ImuHeadPosePipeline.Instance.IsEnabled);
        }

        /// <summary>Sends a pose as the SDK service does and returns the UDP output's packet.</summary>
        private double[] SendPose(float x, float pitch, float roll, float yaw)
        {
            var pose = new HeadPoseData { X = x, Y = 7, Z = 9, Pitch = pitch, Roll = roll, Yaw = yaw, TimestampNs = 1 };
            var bytes = new byte[Marshal.SizeOf<HeadPoseData>()];
            var handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            Marshal.StructureToPtr(pose, handle.AddrOfPinnedObject(), false);
            handle.Free();
            using (var sender = new UdpClient())
                sender.Send(bytes, bytes.Length, new IPEndPoint(IPAddress.Loopback, _transportPort));
            return Receive();
        }

        private double[] Receive()
        {
            IPEndPoint from = null;
            var packet = _f.Listener.Receive(ref from);
            Assert.Equal(48, packet.Length);
            var values = new double[6];
            Buffer.BlockCopy(packet, 0, values, 0, 48);
            return values;
        }

        [Fact]
        public async Task SavedOutputsAreAppliedAtStartAndAPoseReachesUdpAndFreeTrack()
        {
            await StartAsync(freeTrack: true);
            try
            {
                // X/10, Y, Z, Yaw, Pitch, Roll; Y and Z are off, Yaw and Roll swapped by the remap.
                Assert.Equal(new[] { 12.5, 0, 0, 30, 10, 20 }, SendPose(125, 10, 30, 20));
                using (var mmf = MemoryMappedFile.OpenExisting(FreeTrackOutputPlugin.SharedMemoryName))
                using (var view = mmf.CreateViewAccessor(0, FreeTrackOutputPlugin.SharedMemorySize))
                {
                    Assert.True(view.ReadUInt32(0) > 0);
                    Assert.Equal(30 * Math.PI / 180, view.ReadSingle(12), 4); // Yaw
                    Assert.Equal(10 * Math.PI / 180, view.ReadSingle(16), 4); // Pitch
                    Assert.Equal(125f, view.ReadSingle(24));                   // X in mm
                }
            }
            finally
            {
                await ImuHeadPosePipeline.Instance.StopAdtPipelineAsync();
            }
        }

        [Fact]
        public async Task AccelaSmoothsSmallMovesAndRecenterZeroesTheNextPose()
        {
            await StartAsync(freeTrack: false);
            try
            {
                SendPose(125, 10, 30, 20);
                // A 0.3° step with smoothing 1.5 moves 0.3 / 1.5 of the way.
                Assert.Equal(10.06, SendPose(125, 10.3f, 30, 20)[4], 4);
                Assert.Equal(0, IMUControlService.Instance.RecenterPose());
                Assert.Equal(new double[6], Receive()); // the zero pose emitted on recenter
                Assert.Equal(new double[6], SendPose(125, 10.3f, 30, 20));
            }
            finally
            {
                await ImuHeadPosePipeline.Instance.StopAdtPipelineAsync();
            }
        }
    }
}
