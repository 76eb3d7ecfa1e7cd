/*
 * Runs a named-pipe server as a pool of InternalPipeServer instances on one pipe name. Each time
 * an instance reports a client connection, another instance is started for the next client. A
 * client that sends a RegisterClient event is mapped to the instance it spoke through, and that
 * map routes targeted sends. Messages without a foreign receiver are broadcast to every instance.
 * Instance events are re-raised on the SynchronizationContext captured in the constructor, and
 * Stop unhooks and stops all instances and clears both maps.
 */
using Serilog;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Threading;

namespace DisplayIpc
    {
    public sealed class PipeServer : IPipeServer
        {
        /// <summary>
        /// Passed to every InternalPipeServer as its instance limit; this class does not count
        /// instances itself.
        /// </summary>
        private const int MaxNumberOfServerInstances = 10;

        private readonly string _pipeName;
        private readonly string _serverId;
        private readonly SynchronizationContext _synchronizationContext;

        string IPipeServer.ServerId => _pipeName;

        // serverInstances contains the active server instances, keyed by server id
        // It is used to manage multiple server instances connecting to the same pipe name.
        private readonly IDictionary<string, IPipeServer> _serverInstances;

        // clientIdToServerInstance maps client IDs to their respective server instances
        // It is used to route messages from clients to the correct server instance
        private readonly IDictionary<string, IPipeServer> _clientIdToServerInstance;

        public PipeServer(string pipeName, string serverId)
            {
            _pipeName = pipeName;
            _serverId = serverId;
            // Captured once at construction, so every event this class raises is posted to the
            // context of the constructing thread, or to the thread pool if that thread has none.
            _synchronizationContext = AsyncOperationManager.SynchronizationContext;
            _serverInstances = new ConcurrentDictionary<string, IPipeServer>();
            _clientIdToServerInstance = new ConcurrentDictionary<string, IPipeServer>();
            }

        public event EventHandler<MessageReceivedEventArgs<IPCMessage>> MessageReceivedEvent;
        public event EventHandler<ClientConnectedEventArgs> ClientConnectedEvent;
        public event EventHandler<ClientDisconnectedEventArgs> ClientDisconnectedEvent;

        void IPipeChannel.Start()
            {
            StartNamedPipeServer();
            }

        /// <summary>
        /// Handlers are removed before each instance is stopped, so disconnect events raised while
        /// stopping are neither forwarded nor passed to StopNamedPipeServer. A failure on one
        /// instance is logged, and the loop goes on to the rest.
        /// </summary>
        void IPipeChannel.Stop()
            {
            // Stop all active server instances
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
        /// A Receiver that is non-empty and differs from _serverId goes to that one client; an
        /// empty Receiver or this server's own id broadcasts. For example, Receiver "c1" with no
        /// registration for "c1" logs an error and yields false.
        /// </summary>
        Task<bool> IPipeServer.SendMessageAsync(IPCMessage message)
            {
            // If receiver is specified and not this server, try direct send to client
            if (!string.IsNullOrEmpty(message.Receiver) && message.Receiver != _serverId)
                {
                return SendMessageToClientAsync(message, message.Receiver);
                }
            
            // Otherwise, broadcast to all connected clients
            return BroadcastMessageAsync(message);
            }

        /// <summary>
        /// Post is asynchronous, so subscribers run later on the captured context, and the event
        /// args travel through Post's state argument.
        /// </summary>
        private void OnMessageReceived(MessageReceivedEventArgs<IPCMessage> eventArgs)
            {
            _synchronizationContext.Post((e) =>
                MessageReceivedEvent?.Invoke(this, (MessageReceivedEventArgs<IPCMessage>)e),
                eventArgs);
            }

        private void OnClientConnected(ClientConnectedEventArgs eventArgs)
            {
            _synchronizationContext.Post((e) =>
                ClientConnectedEvent?.Invoke(this, (ClientConnectedEventArgs)e),
                eventArgs);
            }

        private void OnClientDisconnected(ClientDisconnectedEventArgs eventArgs)
            {
            _synchronizationContext.Post((e) =>
                ClientDisconnectedEvent?.Invoke(this, (ClientDisconnectedEventArgs)e),
                eventArgs);
            }

        /// <summary>
        /// Forwarding happens before the next instance is started. StartNamedPipeServer logs any
        /// start failure instead of throwing, so the connect notification is still delivered.
        /// </summary>
        private void ClientConnectedHandler(object sender, ClientConnectedEventArgs eventArgs)
            {
            OnClientConnected(eventArgs);
            // Start a new server instance when a client connects
            // if max number of server instances is not reached
            StartNamedPipeServer();
            }

        /// <summary>
        /// The event's ClientId is the key looked up in _serverInstances.
        /// </summary>
        private void ClientDisconnectedHandler(object sender, ClientDisconnectedEventArgs eventArgs)
            {
            OnClientDisconnected(eventArgs);
            StopNamedPipeServer(eventArgs.ClientId);
            }

        /// <summary>
        /// Registration needs all four conditions: an Event message, EventMessage content, the
        /// RegisterClient name, and a non-empty Sender.
        /// </summary>
        private void MessageReceivedHandler(object sender, MessageReceivedEventArgs<IPCMessage> eventArgs)
            {
            var message = eventArgs.Message;

            // Check if this is a client registration message
            if (message.MessageType == MessageType.Event && 
                message.Content is EventMessage eventMessage &&
                eventMessage.EventName == EventName.RegisterClient &&
                !string.IsNullOrEmpty(message.Sender))
                {
                RegisterClientOnServer(sender, message);
                }

            // Forward all messages (including registration) to application
            OnMessageReceived(eventArgs);
            }

        /// <summary>
        /// Keeps one client id per instance. If instance A holds "c1" and "c2" registers through A,
        /// "c1" is removed and "c2" is mapped to A. When the same id registers again through
        /// another instance, the indexer overwrites its old mapping.
        /// </summary>
        private void RegisterClientOnServer(object sender, IPCMessage message)
            {
            // Remove an earlier registration of another client on this server instance
            foreach (var registered in _clientIdToServerInstance)
                {
                // Breaking after the first match removes at most one earlier client for this
                // instance.
                if (registered.Value == sender as IPipeServer && registered.Key != message.Sender)
                    {
                    _clientIdToServerInstance.Remove(registered.Key);
                    break;
                    }
                }

            _clientIdToServerInstance[message.Sender] = sender as IPipeServer;
            // Re-stores the instance under its ServerId so broadcasts reach it even if it was
            // keyed differently at creation.
            _serverInstances[(sender as IPipeServer).ServerId] = (sender as IPipeServer);
            Log.Information($"[DisplayIpc::PipeServer::MessageReceivedHandler] Client registered: {message.Sender} on server {_serverId}");
            }

        /// <summary>
        /// Sends a message to a specific client identified by clientId
        /// </summary>
        public Task<bool> SendMessageToClientAsync(IPCMessage message, string targetClientId)
            {
            // Overwrites Sender and Receiver on the caller's message object.
            message.Sender = _serverId;
            message.Receiver = targetClientId;
            if (_clientIdToServerInstance.TryGetValue(targetClientId, out var serverInstance))
                {
                // The catch handles only exceptions thrown synchronously by SendMessageAsync; a
                // fault inside the returned task reaches whoever awaits it.
                try
                    {
                    return serverInstance.SendMessageAsync(message);
                    }
                catch (Exception ex)
                    {
                    Log.Error($"[DisplayIpc::PipeServer::SendMessageToClientAsync] Error sending message to client {targetClientId}: {ex.Message}");
                    return Task.FromResult(false);
                    }
                }
            Log.Error($"[DisplayIpc::PipeServer::SendMessageToClientAsync] Client {targetClientId} not found.");
            return Task.FromResult(false);
            }

        /// <summary>
        /// Broadcasts a message to all connected clients
        /// </summary>
        private Task<bool> BroadcastMessageAsync(IPCMessage message)
            {
            // Only Sender is set, and the same message object is handed to every instance.
            message.Sender = _serverId;
            bool allSucceeded = true;
            var sendTasks = new List<Task<bool>>();
            foreach (var serverInstance in _serverInstances.Values)
                {
                try
                    {
                    sendTasks.Add(serverInstance.SendMessageAsync(message));
                    }
                catch (Exception ex)
                    {
                    Log.Error($"[DisplayIpc::PipeServer::BroadcastMessageAsync] Error sending message to server {serverInstance.ServerId}: {ex.Message}");
                    allSucceeded = false;
                    }
                }
            // With no instances, WhenAll completes at once and the result is true. Results true,
            // false, true give false. If any send task faults, reading t.Result throws, so the
            // returned task faults instead of yielding false.
            return Task.WhenAll(sendTasks).ContinueWith(t => 
                {
                if (!allSucceeded)
                    return false;
                foreach (var result in t.Result)
                    {
                    if (!result)
                        return false;
                    }
                return true;
                });
            }

        private void StartNamedPipeServer()
            {
            try
                {
                var serverInstance = new InternalPipeServer(
                        _pipeName,
                        _serverId,
                        MaxNumberOfServerInstances);
                // The instance is stored and its handlers attached before Start, so a client that
                // connects right away is already tracked and its events are handled.
                _serverInstances[serverInstance._Id] = serverInstance;
                serverInstance.ClientConnectedEvent += ClientConnectedHandler;
                serverInstance.ClientDisconnectedEvent += ClientDisconnectedHandler;
                serverInstance.MessageReceivedEvent += MessageReceivedHandler;
                (serverInstance as IPipeChannel).Start();
                }
            catch (Exception ex)
                {
                Log.Error($"[DisplayIpc::PipeServer::StartNamedPipeServer] Error starting named pipe server: {ex.Message}");
                }
            }

        /// <summary>
        /// An unknown id does nothing. Otherwise the instance is unhooked, stopped and removed, and
        /// the first client id found mapped to it is dropped, so later targeted sends to that
        /// client fail with "not found".
        /// </summary>
        private void StopNamedPipeServer(string id)
            {
            if (_serverInstances.TryGetValue(id, out var serverInstance))
                {
                // Unregister event handlers and stop the server instance
                UnregisterFromServerEvents(serverInstance);
                serverInstance.Stop();
                // Remove the server instance and any client registrations associated with it
                _serverInstances.Remove(id);
                string clientIdToRemove = null;
                foreach (var registered in _clientIdToServerInstance)
                    {
                    if (registered.Value == serverInstance)
                        {
                        clientIdToRemove = registered.Key;
                        break;
                        }
                    }
                if (clientIdToRemove != null)
                    {
                    _clientIdToServerInstance.Remove(clientIdToRemove);
                    }
                }
            }

        /// <summary>
        /// Used before stopping an instance so that its later events no longer call back into this
        /// class.
        /// </summary>
        private void UnregisterFromServerEvents(IPipeServer server)
            {
            server.ClientConnectedEvent -= ClientConnectedHandler;
            server.ClientDisconnectedEvent -= ClientDisconnectedHandler;
            server.MessageReceivedEvent -= MessageReceivedHandler;
            }
        }
    }
