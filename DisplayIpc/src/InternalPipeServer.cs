using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Serilog;

namespace DisplayIpc
{
    /// <summary>
    /// One instance serves one connection. _clientNames is shared static state used to refuse
    /// duplicate client IDs across all instances.
    /// </summary>
    internal sealed class InternalPipeServer : IPipeServer
    {
        public readonly string _Id;
        private readonly NamedPipeServerStream _pipeServer;
        private string _clientId; // Will be set when client registers
        private bool _isStopping;
        private readonly object _lockingObject = new object();
        private readonly Decoder _decoder = Encoding.UTF8.GetDecoder();

        // Static dictionary shared across all pipe server instances
        private static readonly Dictionary<string, string> _clientNames = new Dictionary<string, string>();

        /// <summary>
        /// Constructor for the PipeServer class.
        /// </summary>
        /// <param name="pipeName">Named pipe name to which the pipe client connects.</param>
        public InternalPipeServer(string pipeName, string clientId, int maxNumberOfServerInstances)
        {
            // Message mode keeps each write as one unit for the reader. maxNumberOfServerInstances
            // limits how many instances may exist under this pipe name.
            _pipeServer = new NamedPipeServerStream(
                pipeName,
                PipeDirection.InOut,
                maxNumberOfServerInstances,
                PipeTransmissionMode.Message,
                PipeOptions.Asynchronous);

            _clientId = clientId;
            // The instance ID reported on connect and used as Sender on error replies, separate
            // from the client's registered ID.
            _Id = Guid.NewGuid().ToString();
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GetNamedPipeClientProcessId(SafeHandle pipe, out int clientProcessId);

        string IPipeServer.ServerId => _Id;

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
            try
            {
                // Accepts only one connection. After disconnect the stream is disposed, so a new
                // instance is needed for the next client.
                _pipeServer.BeginWaitForConnection(WaitForConnectionCallBack, null);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Stops the pipe server and closes the connection.
        /// </summary>
        void IPipeChannel.Stop()
        {
            // Set before disposal so that pending callbacks do not touch the closed stream.
            _isStopping = true;
            try
            {
                if (_pipeServer.IsConnected)
                {
                    _pipeServer.Disconnect();
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                _pipeServer.Close();
                _pipeServer.Dispose();
            }
        }

        /// <summary>
        /// Sends a message asynchronously to the connected client.
        /// </summary>
        /// <param name="message">The message to send.</param>
        /// <returns>True if the message was sent successfully, false otherwise.</returns>
        public Task<bool> SendMessageAsync(IPCMessage message)
        {
            TaskCompletionSource<bool> taskCompletionSource = new TaskCompletionSource<bool>();
            // Unlike the client, Sender and Receiver are left as the caller set them.
            byte[] bytes = Encoding.UTF8.GetBytes(message.ToString());
            if (_pipeServer.IsConnected)
            {
                _pipeServer.BeginWrite(
                    bytes,
                    0,
                    bytes.Length,
                    (asyncResult) =>
                    {
                        try
                        {
                            taskCompletionSource.SetResult(EndWriteCallBack(asyncResult));
                        }
                        catch (Exception e)
                        {
                            // A failed write faults the task instead of returning false.
                            taskCompletionSource.SetException(e);
                        }
                    },
                    null);
            }
            else
            {
                taskCompletionSource.SetResult(false);
            }

            return taskCompletionSource.Task;
        }

        /// <summary>
        /// Sends a message to a specific client by its ID.
        /// </summary>
        /// <param name="message">The message to send.</param>
        /// <param name="targetClientId">The ID of the targeted client.</param>
        /// <returns>True if the message was sent successfully, false otherwise.</returns>
        public Task<bool> SendMessageToClientAsync(IPCMessage message, string targetClientId)
        {
            // Returns false both when no client has registered and when the target ID is
            // different.
            if (string.IsNullOrEmpty(_clientId) || _clientId != targetClientId)
            {
                return Task.FromResult(false); // Not for this client
            }
            return SendMessageAsync(message);
        }

        /// <summary>
        /// Starts reading data from the pipe.
        /// </summary>
        /// <param name="info">Helper for asynchronous reading operations.</param>
        private void BeginRead(Info info)
        {
            try
            {
                _pipeServer.BeginRead(
                    info.Buffer,
                    0,
                    Info.BufferSize,
                    EndReadCallBack,
                    info);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Callback method for handling client connection.
        /// </summary>
        private void WaitForConnectionCallBack(IAsyncResult result)
        {
            // Double-checked under the lock, so a Stop that races with a connection does not call
            // EndWaitForConnection on a disposed stream.
            if (!_isStopping)
            {
                lock (_lockingObject)
                {
                    if (!_isStopping)
                    {
                        _pipeServer.EndWaitForConnection(result);
                        OnConnected();
                        BeginRead(new Info());
                    }
                }
            }
        }

        /// <summary>
        /// Callback method for asynchronous reading.
        /// </summary>
        private void EndReadCallBack(IAsyncResult result)
        {
            // Zero bytes means the client has gone. That leads to the disconnect event and
            // disposal of this instance.
            int bytesRead;
            try
            {
                bytesRead = _pipeServer.EndRead(result);
            }
            catch (Exception) when (_isStopping)
            {
                return;
            }
            if (bytesRead > 0)
            {
                Info info = (Info)result.AsyncState;
                bool flush = _pipeServer.IsMessageComplete;
                char[] chars = new char[_decoder.GetCharCount(info.Buffer, 0, bytesRead, flush)];
                _decoder.GetChars(info.Buffer, 0, bytesRead, chars, 0, flush);
                info.StringBuilder.Append(chars);
                if (!_pipeServer.IsMessageComplete)
                {
                    BeginRead(info);
                }
                else
                {
                    // Trailing NUL characters are trimmed before parsing. A parse error is logged
                    // and ends the read loop.
                    try
                    {
                        IPCMessage message = IPCMessage.FromJsonString(info.StringBuilder.ToString().TrimEnd('\0'));
                        OnMessageReceived(message);
                    }
                    catch (JsonException e)
                    {
                        Log.Error($"[DisplayIpc::{nameof(InternalPipeServer)}::{nameof(EndReadCallBack)}] Invalid message: {e.Message}");
                        return;
                    }
                    BeginRead(new Info());
                }
            }
            else
            {
                if (!_isStopping)
                {
                    lock (_lockingObject)
                    {
                        if (!_isStopping)
                        {
                            // Raised before Stop so handlers can still read the state. Stop sets
                            // _isStopping, which prevents a second disconnect.
                            OnDisconnected();
                            (this as IPipeChannel).Stop();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ends the write operation.
        /// </summary>
        private bool EndWriteCallBack(IAsyncResult asyncResult)
        {
            _pipeServer.EndWrite(asyncResult);
            _pipeServer.Flush();
            return true;
        }

        /// <summary>
        /// Invokes the MessageReceivedEvent.
        /// </summary>
        private void OnMessageReceived(IPCMessage message)
        {
            // Check if this is a registration event
            if (message.MessageType == MessageType.Event)
            {
                var eventMessage = message.Content as EventMessage;
                // Only RegisterClient events with data are inspected. The data must be valid JSON,
                // or Parse throws before the try block.
                if (eventMessage != null && (eventMessage.EventName == EventName.RegisterClient) && !string.IsNullOrEmpty(eventMessage.EventData))
                {
                    var data = JsonDocument.Parse(eventMessage.EventData);
                    try
                    {
                        if (data.RootElement.TryGetProperty("ClientId", out var clientIdProperty))
                        {
                            // Check for duplicate registration
                            if (!TryAddClientName(clientIdProperty.GetString()))
                            {
                                Log.Warning($"[DisplayIpc::{nameof(InternalPipeServer)}::{nameof(OnMessageReceived)}] Client {clientIdProperty.GetString()} is already registered.");
                                // Send error message back to the client
                                var errorMessage = new IPCMessage
                                {
                                    MessageType = MessageType.Event,
                                    Content = new EventMessage
                                    {
                                        EventType = EventMessageType.ErrorEvent,
                                        EventName = EventName.StopAIAgent,
                                        EventData = "Client already registered."
                                    },
                                    Sender = this._Id,
                                    Receiver = clientIdProperty.GetString()
                                };
                                // Blocks the read callback until the rejection has been written.
                                // The client reacts by exiting.
                                SendMessageAsync(errorMessage).Wait();
                                // The duplicate registration is not raised to subscribers, and
                                // _clientId stays unset, so disconnect cleanup leaves the first
                                // owner's entry alone.
                                return; // Do not process further or invoke event
                            }

                            _clientId = clientIdProperty.GetString();
                        }
                    }
                    finally
                    {
                        data?.Dispose();
                    }
                }
            }

            MessageReceivedEvent?.Invoke(this, new MessageReceivedEventArgs<IPCMessage>(message));
        }

        private bool TryAddClientName(string clientId)
        {
            lock (_clientNames)
            {
                if (_clientNames.ContainsKey(clientId))
                {
                    return false;
                }
                // Maps the client ID to the ID of the instance that owns it.
                _clientNames[clientId] = _Id;
                return true;
            }
        }

        /// <summary>
        /// Invokes the ClientConnectedEvent.
        /// </summary>
        private void OnConnected()
        {
            // Reports the instance ID, because no client ID is known until registration arrives,
            // and the client's process id, 0 when the pipe can't tell it.
            if (!GetNamedPipeClientProcessId(_pipeServer.SafePipeHandle, out int clientProcessId))
                clientProcessId = 0;
            ClientConnectedEvent?.Invoke(this, new ClientConnectedEventArgs { ClientId = this._Id, ClientProcessId = clientProcessId });
            Log.Information($"[DisplayIpc::{nameof(InternalPipeServer)}::{nameof(OnConnected)}] Client connected with ID: {this._Id}");
        }

        /// <summary>
        /// Invokes the ClientDisconnectedEvent.
        /// </summary>
        private void OnDisconnected()
        {
            // Falls back to the instance ID when the client never registered, for example when it
            // was rejected as a duplicate.
            string idToLog = !string.IsNullOrEmpty(_clientId) ? _clientId : this._Id;
            ClientDisconnectedEvent?.Invoke(this, new ClientDisconnectedEventArgs { ClientId = idToLog });

            // Clean up registration if this was a registered client
            lock (_clientNames)
            {
                if (!string.IsNullOrEmpty(_clientId) && _clientNames.ContainsKey(_clientId))
                {
                    _clientNames.Remove(_clientId);
                    Log.Information($"[DisplayIpc::{nameof(InternalPipeServer)}::{nameof(OnDisconnected)}] Client {_clientId} unregistered");
                }
            }
        }
    }
}
