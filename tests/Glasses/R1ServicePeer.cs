using System;
using System.Collections.Generic;
using DisplayWidgetCenter;
using H.Pipes;
using H.Pipes.Args;
using Newtonsoft.Json;
using Xunit;

namespace DisplayWidgetCenter.Tests.Glasses
{
    /// <summary>
    /// Stand-in for AirVisionService's end of the R1 SDK pipe: answers each R1SDKMessage the
    /// program sends, from what the test sets (whether XREAL_Connect succeeds, the VCP registers).
    /// </summary>
    public sealed class R1ServicePeer : IDisposable
    {
        private readonly PipeServer<string> _server;
        private readonly List<R1SDKMessage> _received = new List<R1SDKMessage>();
        private readonly Dictionary<int, ushort> _registers = new Dictionary<int, ushort>();

        public R1ServicePeer()
        {
            PipeName = "R1SdkTest-" + Guid.NewGuid().ToString("N");
            _server = new PipeServer<string>(PipeName);
            _server.MessageReceived += OnMessage;
            _server.StartAsync().GetAwaiter().GetResult();
        }

        public string PipeName { get; }

        public Func<bool> ConnectSucceeds { get; set; } = () => true;

        public ushort Maximum { get; set; } = 10;

        /// <summary>Options that point the program's SDK client at this peer, without a service exe.</summary>
        public R1IpcClientOptions Options => new R1IpcClientOptions
        {
            PipeName = PipeName,
            RequireInstalledService = false,
            PipeServerWaitMs = 2000,
            ReplyTimeoutMs = 2000,
            StartSdkReplyTimeoutMs = 2000,
            WriteTimeoutMs = 2000,
        };

        public List<R1SDKMessage> Received
        {
            get { lock (_received) return new List<R1SDKMessage>(_received); }
        }

        private void OnMessage(object sender, ConnectionMessageEventArgs<string> e)
        {
            var request = JsonConvert.DeserializeObject<R1SDKMessage>(e.Message);
            lock (_received) _received.Add(request);
            var reply = new R1SDKMessage { MessageId = request.MessageId, CommandType = request.CommandType, VCPCode = request.VCPCode, ErrorCode = APIError.Success };
            lock (_registers)
            {
                switch (request.CommandType)
                {
                    case R1SDKMessageType.StartSDKConnection: reply.Value = (ushort)(ConnectSucceeds() ? 1 : 0); break;
                    case R1SDKMessageType.GetGlassesConnection: reply.Value = 1; break;
                    case R1SDKMessageType.SetVCPFeature: _registers[request.VCPCode] = request.Value; break;
                    case R1SDKMessageType.GetVCPFeature:
                        _registers.TryGetValue(request.VCPCode, out var value);
                        reply.Value = value;
                        reply.MaximumValue = Maximum;
                        break;
                }
            }
            _ = e.Connection.WriteAsync(JsonConvert.SerializeObject(reply));
        }

        public void Dispose() => _server.Dispose();
    }

    /// <summary>
    /// The program's singletons (AirVisionR1IPCClientHelper.Instance, R1DeviceManager.Instance)
    /// are built once per process from R1IpcClientOptions.Default; this points them at a peer
    /// before any test of the collection runs.
    /// </summary>
    public sealed class R1SdkPipeFixture : IDisposable
    {
        public R1SdkPipeFixture()
        {
            R1IpcClientOptions.Default = Peer.Options;
            // Built now, as at program start: its constructor closes the SDK gate, and the SDK
            // client's IsConnected is static, so building it in the middle of a test would drop
            // another client's readiness.
            _ = R1DeviceManager.Instance;
        }

        public R1ServicePeer Peer { get; } = new R1ServicePeer();

        public void Dispose() => Peer.Dispose();
    }

    [CollectionDefinition("R1 SDK pipe")]
    public class R1SdkPipeCollection : ICollectionFixture<R1SdkPipeFixture> { }
}
