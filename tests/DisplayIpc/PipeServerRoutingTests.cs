/*
 * Tests PipeServer as a routing hub across several connections. Fake connections record every
 * message sent to them. Client ids are registered by calling the hub's non-public message handler
 * through reflection, as a connection's event would. Routed sends must reach only the connection
 * holding the named client, and broadcasts must reach every connection. A disconnect must stop its
 * connection and forget its client. xUnit builds a new class instance for each test, so _hub, _a
 * and _b start fresh every time.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using DisplayIpc;
using Xunit;

namespace DisplayWidgetCenter.Tests.DisplayIpc
{
    // Message-mode named pipes throw PlatformNotSupportedException under Mono, so the hub's own
    // handlers are driven here with stand-in connections, as its per-connection servers would.
    public class PipeServerRoutingTests
    {
        /// <summary>
        /// SendMessageAsync records the message and reports success. The targeted send throws, so
        /// any test where the hub calls it fails loudly. The events are empty because the tests
        /// invoke the hub's handlers directly, and Stop only sets a flag that a test can check.
        /// </summary>
        private sealed class Connection : IPipeServer
        {
            public readonly List<IPCMessage> Sent = new List<IPCMessage>();
            public bool Stopped;
            public string ServerId { get; } = Guid.NewGuid().ToString();
            public Task<bool> SendMessageAsync(IPCMessage message) { Sent.Add(message); return Task.FromResult(true); }
            public Task<bool> SendMessageToClientAsync(IPCMessage message, string targetClientId) => throw new NotSupportedException();
            public void Start() { }
            public void Stop() => Stopped = true;
            public event EventHandler<MessageReceivedEventArgs<IPCMessage>> MessageReceivedEvent { add { } remove { } }
            public event EventHandler<ClientConnectedEventArgs> ClientConnectedEvent { add { } remove { } }
            public event EventHandler<ClientDisconnectedEventArgs> ClientDisconnectedEvent { add { } remove { } }
        }

        /// <summary>
        /// The second argument, "DWC", is what the first test expects as the Sender on messages the
        /// hub forwards.
        /// </summary>
        private readonly PipeServer _hub = new PipeServer("DisplayIpcTest", "DWC");
        private readonly Connection _a = new Connection(), _b = new Connection();

        /// <summary>
        /// Finds a non-public instance method by name and invokes it with (sender, args), like an
        /// event raise. If the handler is renamed, GetMethod returns null and this throws a
        /// NullReferenceException instead of reaching the hub.
        /// </summary>
        private void Raise(string handler, Connection sender, EventArgs args) =>
            typeof(PipeServer).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(_hub, new object[] { sender, args });

        private MessageReceivedEventArgs<IPCMessage> Register(Connection connection, string clientId)
        {
            // Builds a RegisterClient event whose EventData is the JSON {"ClientId":"..."}. The
            // doubled braces in the interpolated string are literal braces. The args are returned
            // so the caller can read ConnectionId, which the handler sets on them.
            var args = new MessageReceivedEventArgs<IPCMessage>(new IPCMessage
            {
                MessageType = MessageType.Event,
                Content = new EventMessage { EventName = EventName.RegisterClient, EventData = $"{{\"ClientId\":\"{clientId}\"}}" },
                Sender = clientId,
            });
            Raise("MessageReceivedHandler", connection, args);
            return args;
        }

        /// <summary>
        /// A null receiver is the broadcast case in the first test.
        /// </summary>
        private static IPCMessage Message(string receiver) =>
            new IPCMessage { MessageType = MessageType.UserMessage, Content = new UserMessage { Message = "x" }, Receiver = receiver };

        [Fact]
        public async Task RegisteredClientGetsItsMessageAloneAndBroadcastReachesAll()
        {
            // Registration must record the id of the connection the message arrived on.
            Assert.Equal(_a.ServerId, Register(_a, "AIAgent").ConnectionId);
            Register(_b, "VirtualScreen");
            // Through IRoutedPipeServer, SendMessageAsync routes by the message's Receiver instead
            // of taking a target argument.
            IRoutedPipeServer hub = _hub;

            Assert.True(await hub.SendMessageAsync(Message("AIAgent")));
            Assert.Single(_a.Sent);
            Assert.Empty(_b.Sent);
            Assert.Equal("DWC", _a.Sent[0].Sender);

            // Counts after both sends: _a has 2 (routed plus broadcast) and _b has 1 (broadcast
            // only).
            Assert.True(await hub.SendMessageAsync(Message(null)));
            Assert.Equal(2, _a.Sent.Count);
            Assert.Single(_b.Sent);
        }

        [Fact]
        public async Task RoutedSendFailsForUnknownClientOrMovedConnection()
        {
            Register(_a, "VirtualScreen");

            Assert.Equal(_a.ServerId, _hub.GetClientConnectionId("VirtualScreen"));
            Assert.False(await _hub.SendMessageToClientAsync(Message(null), "Nobody"));
            // The third argument is the connection id expected to hold the client. VirtualScreen
            // registered on _a, so naming _b's id must fail as if the client had moved.
            Assert.False(await _hub.SendMessageToClientAsync(Message(null), "VirtualScreen", _b.ServerId));
            Assert.True(await _hub.SendMessageToClientAsync(Message(null), "VirtualScreen", _a.ServerId));
            // Only the last send was delivered, so the two failed sends reached no connection.
            Assert.Single(_a.Sent);
        }

        [Fact]
        public void DisconnectStopsTheConnectionAndForgetsItsClient()
        {
            Register(_a, "VirtualScreen");

            // The disconnect arrives with _a as sender and must stop that connection as well as
            // unregister the client.
            Raise("ClientDisconnectedHandler", _a, new ClientDisconnectedEventArgs { ClientId = "VirtualScreen" });

            Assert.True(_a.Stopped);
            Assert.Null(_hub.GetClientConnectionId("VirtualScreen"));
        }
    }
}
