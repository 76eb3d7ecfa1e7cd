using Serilog;
using System;
using System.IO.Pipes;
using System.Text.Json;
using System.Threading.Tasks;

namespace DisplayIpc
{
    /// <summary>
    /// Public facade over one InternalPipeServer. It forwards events with itself as the sender.
    /// </summary>
    public sealed class PipeServer : IPipeServer
    {
        private InternalPipeServer _pipeServer;
        private readonly string _clientId;

        /// <summary>
        /// Gets the unique server ID.
        /// </summary>
        string IPipeServer.ServerId => _pipeServer._Id;

        /// <summary>
        /// Constructor for the PipeServer class.
        /// </summary>
        /// <param name="pipeName">Named pipe name to which the pipe client connects.</param>
        public PipeServer (string pipeName, string clientId, int maxNumberOfInstances)
        {
            _clientId = clientId ?? throw new ArgumentNullException(nameof(clientId));
            // pipeName is not null-checked here, unlike in PipeClient. A null value fails in the
            // NamedPipeServerStream constructor.
            _pipeServer = new InternalPipeServer(pipeName, clientId, maxNumberOfInstances);
        }

        /// <summary>
        /// Event triggered when a client connects to the server.
        /// </summary>
        public event EventHandler<ClientConnectedEventArgs> ClientConnectedEvent;

        /// <summary>
        /// Event triggered when a client disconnects from the server.
        /// </summary>
        public event EventHandler<ClientDisconnectedEventArgs> ClientDisconnectedEvent;

        /// <summary>
        /// Event triggered when a message is received from a client.
        /// </summary>
        public event EventHandler<MessageReceivedEventArgs<IPCMessage>> MessageReceivedEvent;

        /// <summary>
        /// Starts the pipe server and waits for a client to connect.
        /// </summary>
        void IPipeChannel.Start()
        {
            // Handlers are attached before Start so that a quick connect or first message is not
            // missed. Calling Start again attaches them twice.
            _pipeServer.ClientConnectedEvent += this.ClientConnectedEventHandler;
            _pipeServer.MessageReceivedEvent += this.MessageReceivedEventHandler;
            _pipeServer.ClientDisconnectedEvent += this.ClientDisconnectedEventHandler;
            (_pipeServer as IPipeChannel).Start();
        }

        private void ClientDisconnectedEventHandler(object sender, ClientDisconnectedEventArgs eventArgs)
        {
            this.OnClientDisconnected(eventArgs);
        }

        private void MessageReceivedEventHandler(object sender, MessageReceivedEventArgs<IPCMessage> eventArgs)
        {
            this.OnMessageReceived(eventArgs);
        }

        private void ClientConnectedEventHandler(object sender, ClientConnectedEventArgs eventArgs)
        {
            this.OnClientConnected(eventArgs);
        }

        private void OnClientConnected(ClientConnectedEventArgs eventArgs)
        {
            this.ClientConnectedEvent?.Invoke(this, eventArgs);
        }

        private void OnClientDisconnected(ClientDisconnectedEventArgs eventArgs)
        {
            this.ClientDisconnectedEvent?.Invoke(this, eventArgs);
        }

        private void OnMessageReceived(MessageReceivedEventArgs<IPCMessage> eventArgs)
        {
            this.MessageReceivedEvent?.Invoke(this, eventArgs);
        }
        /// <summary>
        /// Stops the pipe server and closes the connection.
        /// </summary>
        void IPipeChannel.Stop()
        {
           (_pipeServer as IPipeChannel).Stop();
        }

        /// <summary>
        /// Sends a message asynchronously to the connected client.
        /// </summary>
        /// <param name="message">The message to send.</param>
        /// <returns>True if the message was sent successfully, false otherwise.</returns>
        public Task<bool> SendMessageAsync(IPCMessage message)
        {
            // No null check here, so a null message throws inside the inner server.
            return _pipeServer.SendMessageAsync(message);
        }
    }
}
