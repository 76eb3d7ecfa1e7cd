namespace DisplayIpc
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Threading;
    using System.Threading.Tasks;
    using Serilog;

    /// <summary>
    /// Implements a PipeServer that can handle multiple named pipe connections concurrently.
    /// When a client connects, a new pipe instance is created to listen for the next client
    /// connection, allowing multiple clients to connect simultaneously.
    /// </summary>
    public sealed class PipeServer : IRoutedPipeServer
    {
        private const int MaxNumberOfServerInstances = 10;

        private readonly string _pipeName;
        private readonly string _serverId;
        private readonly SynchronizationContext _synchronizationContext;
        private readonly IDictionary<string, IPipeServer> _serverInstances;
        private readonly IDictionary<string, IPipeServer> _clientIdToServerInstance;

        /// <summary>
        /// Initializes a new instance of the <see cref="PipeServer" /> class.
        /// </summary>
        /// <param name="pipeName">Name of the pipe.</param>
        /// <param name="serverId">Name of the server.</param>
        public PipeServer(string pipeName, string serverId)
        {
            _pipeName = pipeName;
            _serverId = serverId;
            _synchronizationContext = AsyncOperationManager.SynchronizationContext;
            _serverInstances = new ConcurrentDictionary<string, IPipeServer>();
            _clientIdToServerInstance = new ConcurrentDictionary<string, IPipeServer>();
        }

        /// <summary>Gets unique identifier for the server.</summary>
        /// <value>The server unique identifier.</value>
        /// <returns>Unique identifier</returns>
        string IPipeServer.ServerId
        {
            get
            {
                return _pipeName;
            }
        }

        /// <summary>
        /// Occurs when [message received].
        /// </summary>
        public event EventHandler<MessageReceivedEventArgs<IPCMessage>> MessageReceivedEvent;

        /// <summary>
        /// Occurs when [client connected].
        /// </summary>
        public event EventHandler<ClientConnectedEventArgs> ClientConnectedEvent;

        /// <summary>
        /// Occurs when [client disconnected].
        /// </summary>
        public event EventHandler<ClientDisconnectedEventArgs> ClientDisconnectedEvent;

        /// <summary>
        /// Starts the first named pipe server instance that listens for new client connections.
        /// Additional server instances are created when clients connect.
        /// </summary>
        void IPipeChannel.Start()
        {
            StartNamedPipeServer();
        }

        /// <summary>
        /// Stops the PipeServer.
        /// </summary>
        void IPipeChannel.Stop()
        {
            // Stop all running server instances
            foreach (var serverInstance in _serverInstances.Values)
            {
                try
                {
                    UnregisterFromServerEvents(serverInstance);
                    serverInstance.Stop();
                }
                catch (Exception ex)
                {
                    Log.Error($"[DisplayIpc::PipeServer::Stop] Error stopping server {serverInstance.ServerId}: {ex.Message}");
                }
            }
            _serverInstances.Clear();
            _clientIdToServerInstance.Clear();
        }

        /// <summary>
        /// Send Message to the PipeClient on the other endpoint of the named pipe.
        /// If the message specifies a receiver, only that client receives the message.
        /// If no receiver is specified, or the receiver is this server, the message is sent to all server instances.
        /// </summary>
        /// <param name="message">Message to be sent to PipeClient.</param>
        Task<bool> IPipeServer.SendMessageAsync(IPCMessage message)
        {
            // If no receiver is specified, send to all clients
            if (string.IsNullOrEmpty(message.Receiver) || message.Receiver == _serverId)
            {
                return BroadcastMessageAsync(message);
            }

            return SendMessageToClientAsync(message, message.Receiver);
        }

        /// <summary>Called when [message received].</summary>
        private void OnMessageReceived(MessageReceivedEventArgs<IPCMessage> eventArgs)
        {
            _synchronizationContext.Post(e => MessageReceivedEvent?.Invoke(this, (MessageReceivedEventArgs<IPCMessage>)e), eventArgs);
        }

        /// <summary>Called when [client connected].</summary>
        private void OnClientConnected(ClientConnectedEventArgs eventArgs)
        {
            _synchronizationContext.Post(e => ClientConnectedEvent?.Invoke(this, (ClientConnectedEventArgs)e), eventArgs);
        }

        /// <summary>Called when [client disconnected].</summary>
        private void OnClientDisconnected(ClientDisconnectedEventArgs eventArgs)
        {
            _synchronizationContext.Post(e => ClientDisconnectedEvent?.Invoke(this, (ClientDisconnectedEventArgs)e), eventArgs);
        }

        /// <summary>Handles when a client connects.</summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="eventArgs">The event arguments.</param>
        private void ClientConnectedHandler(object sender, ClientConnectedEventArgs eventArgs)
        {
            // Forward the client connected event
            OnClientConnected(eventArgs);

            // Create a new pipe instance to listen for the next client connection
            // This allows multiple clients to connect simultaneously
            StartNamedPipeServer();
        }

        /// <summary>Handles when a client disconnects.</summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="eventArgs">The event arguments.</param>
        private void ClientDisconnectedHandler(object sender, ClientDisconnectedEventArgs eventArgs)
        {
            eventArgs.ConnectionId = ((IPipeServer)sender).ServerId;
            OnClientDisconnected(eventArgs);
            StopNamedPipeServer(eventArgs.ConnectionId);
        }

        /// <summary>Handles when a message is received from a client.</summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="eventArgs">The event arguments.</param>
        private void MessageReceivedHandler(object sender, MessageReceivedEventArgs<IPCMessage> eventArgs)
        {
            eventArgs.ConnectionId = ((IPipeServer)sender).ServerId;

            var message = eventArgs.Message;

            // Check if this is a RegisterClient event and register the client
            if (message.MessageType == MessageType.Event &&
                message.Content is EventMessage eventMessage &&
                eventMessage.EventName == EventName.RegisterClient &&
                !string.IsNullOrEmpty(message.Sender))
            {
                RegisterClientOnServer(sender, message);
            }

            OnMessageReceived(eventArgs);
        }

        private void RegisterClientOnServer(object sender, IPCMessage message)
        {
            foreach (var kvp in _clientIdToServerInstance)
            {
                if (kvp.Value == (IPipeServer)sender && kvp.Key != message.Sender)
                {
                    _clientIdToServerInstance.Remove(kvp.Key);
                    break;
                }
            }

            _clientIdToServerInstance[message.Sender] = (IPipeServer)sender;
            _serverInstances[((IPipeServer)sender).ServerId] = (IPipeServer)sender;
            Log.Information($"[DisplayIpc::PipeServer::MessageReceivedHandler] Client registered: {message.Sender} on server {_serverId}");
        }

        public string GetClientConnectionId(string clientId)
        {
            if (string.IsNullOrEmpty(clientId) || !_clientIdToServerInstance.TryGetValue(clientId, out var targetServer))
            {
                return null;
            }

            return targetServer.ServerId;
        }

        public Task<bool> SendMessageToClientAsync(IPCMessage message, string targetClientId)
        {
            return SendMessageToClientAsync(message, targetClientId, null);
        }

        public Task<bool> SendMessageToClientAsync(IPCMessage message, string targetClientId, string expectedConnectionId)
        {
            message.Sender = _serverId;
            message.Receiver = targetClientId;

            if (_clientIdToServerInstance.TryGetValue(targetClientId, out var targetServer))
            {
                if (!string.IsNullOrEmpty(expectedConnectionId) &&
                    !string.Equals(targetServer.ServerId, expectedConnectionId, StringComparison.Ordinal))
                {
                    Log.Information(
                        "[DisplayIpc::PipeServer::SendMessageToClientAsync] Client " +
                        $"{targetClientId} moved from expected connection {expectedConnectionId} to {targetServer.ServerId}.");
                    return Task.FromResult(false);
                }

                try
                {
                    return targetServer.SendMessageAsync(message);
                }
                catch (Exception ex)
                {
                    Log.Error($"[DisplayIpc::PipeServer::SendMessageToClientAsync] Error sending message to client {targetClientId}: {ex.Message}");
                    return Task.FromResult(false);
                }
            }
            else
            {
                Log.Error($"[DisplayIpc::PipeServer::SendMessageToClientAsync] Client {targetClientId} not found.");
                return Task.FromResult(false);
            }
        }

        private Task<bool> BroadcastMessageAsync(IPCMessage message)
        {
            message.Sender = _serverId;

            var allSucceeded = true;
            var tasks = new List<Task<bool>>();
            foreach (var serverInstance in _serverInstances.Values)
            {
                try
                {
                    tasks.Add(serverInstance.SendMessageAsync(message));
                }
                catch (Exception ex)
                {
                    Log.Error($"[DisplayIpc::PipeServer::BroadcastMessageAsync] Error sending message to server {serverInstance.ServerId}: {ex.Message}");
                    allSucceeded = false;
                }
            }

            return Task.WhenAll(tasks).ContinueWith(t =>
            {
                if (!allSucceeded)
                {
                    return false;
                }

                foreach (var result in t.Result)
                {
                    if (!result)
                    {
                        return false;
                    }
                }

                return true;
            });
        }

        /// <summary>Starts a new named pipe server instance and registers event handlers.</summary>
        private void StartNamedPipeServer()
        {
            try
            {
                var serverInstance = new InternalPipeServer(_pipeName, _serverId, MaxNumberOfServerInstances);
                _serverInstances[serverInstance._Id] = serverInstance;

                // Register for events from this server instance
                serverInstance.ClientConnectedEvent += ClientConnectedHandler;
                serverInstance.ClientDisconnectedEvent += ClientDisconnectedHandler;
                serverInstance.MessageReceivedEvent += MessageReceivedHandler;

                ((IPipeChannel)serverInstance).Start();
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayIpc::PipeServer::StartNamedPipeServer] Error starting named pipe server: {ex.Message}");
            }
        }

        /// <summary>Stops the specified named pipe server instance.</summary>
        /// <param name="id">Identifier of the server instance to stop.</param>
        private void StopNamedPipeServer(string id)
        {
            if (_serverInstances.TryGetValue(id, out var server))
            {
                // Unregister from events to avoid memory leaks
                UnregisterFromServerEvents(server);

                server.Stop();
                _serverInstances.Remove(id);

                // Remove client mapping if this server was handling a client
                string clientIdToRemove = null;
                foreach (var kvp in _clientIdToServerInstance)
                {
                    if (kvp.Value == server)
                    {
                        clientIdToRemove = kvp.Key;
                        break;
                    }
                }
                if (clientIdToRemove != null)
                {
                    _clientIdToServerInstance.Remove(clientIdToRemove);
                }
            }
        }

        /// <summary>Unregisters from server instance events.</summary>
        /// <param name="server">The server instance to unregister from.</param>
        private void UnregisterFromServerEvents(IPipeServer server)
        {
            server.ClientConnectedEvent -= ClientConnectedHandler;
            server.ClientDisconnectedEvent -= ClientDisconnectedHandler;
            server.MessageReceivedEvent -= MessageReceivedHandler;
        }
    }
}
