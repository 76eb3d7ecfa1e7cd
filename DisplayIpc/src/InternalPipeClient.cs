using System;
using System.IO.Pipes;
using System.Text;
using System.Text.Json;
using Serilog;
using System.Threading.Tasks;
using DisplayIpc;

namespace DisplayIpc
{
    /// <summary>
    /// Connects to a server on the local machine (".") and registers under _clientId. If it
    /// receives StopAIAgent, the whole process terminates.
    /// </summary>
    internal sealed class InternalPipeClient : IPipeClient
    {
        private readonly NamedPipeClientStream _pipeClient;
        private string _clientId; // Every client will have a unique ID
        private readonly string _serverId; // Every client should know the server ID
        private bool _isStopping;

        private const int BufferSize = 2048;

        // Keeps partial UTF-8 sequences between read chunks. Reads are sequential, so one is enough.
        private readonly Decoder _utf8Decoder = Encoding.UTF8.GetDecoder();

        /// <summary>
        /// Constructor for the PipeClient class.
        /// </summary>
        /// <param name="pipeName">Named pipe name to which the pipe client connects.</param>
        public InternalPipeClient(string pipeName, string clientId)
        {
            // Asynchronous mode is required for the BeginRead and BeginWrite calls used below.
            _pipeClient = new NamedPipeClientStream(
                ".",
                pipeName,
                PipeDirection.InOut,
                PipeOptions.Asynchronous);
            _clientId = clientId;
            // The receiver name stamped on every outgoing message. It does not come from the
            // server.
            _serverId = "DWC";
        }

        /// <summary>
        /// Event triggered when a message is received from the server.
        /// </summary>
        public event EventHandler<MessageReceivedEventArgs<IPCMessage>> MessageReceivedEvent;

        /// <summary>
        /// Starts the pipe client.
        /// </summary>
        public void Start()
        {
            if (!_pipeClient.IsConnected)
            {
                // Blocks for up to 5000 ms and throws if no server is reached.
                _pipeClient.Connect(5000);
                // Message mode can only be set after connecting. It is what makes
                // IsMessageComplete mark message boundaries.
                _pipeClient.ReadMode = PipeTransmissionMode.Message;
                Info info = new Info();
                // The read is started before registering, so a duplicate-ID rejection from the
                // server is not missed.
                BeginRead(info);

                // Send a register message to the server
                IPCMessage message = new IPCMessage
                {
                    MessageType = MessageType.Event,
                    Content = new EventMessage
                    {
                        EventType = EventMessageType.GeneralEvent,
                        EventName = EventName.RegisterClient,
                        EventData = $"{{\"ClientId\":\"{_clientId}\"}}",
                    }
                };
                // Fire-and-forget: a failed registration write is only logged and never awaited.
                SendMessageAsync(message);
            }
        }

        /// <summary>
        /// Stops the pipe client and closes the named pipe.
        /// </summary>
        public void Stop()
        {
            // Set before closing so that a pending read callback does not touch the closed pipe.
            _isStopping = true;
            try
            {
                // Waits until the server has read everything written. This throws if the pipe is
                // already broken, and the finally block still closes the pipe.
                _pipeClient.WaitForPipeDrain();
            }
            finally
            {
                _pipeClient.Close();
                _pipeClient.Dispose();
                Log.Information($"[DisplayIpc::{nameof(InternalPipeClient)}] Pipe client stopped. Client ID: {_clientId}");
            }
        }

        /// <summary>
        /// Sends a message asynchronously to the server.
        /// </summary>
        /// <param name="message">The message to send.</param>
        /// <returns>True if the message was sent successfully, false otherwise.</returns>
        public Task<bool> SendMessageAsync(IPCMessage message)
        {
            TaskCompletionSource<bool> taskCompletionSource = new TaskCompletionSource<bool>();
            // These fields are overwritten on every send, whatever the caller set.
            message.Sender = _clientId;
            message.Receiver = _serverId;
            if (_pipeClient.IsConnected)
            {
                // The whole JSON text becomes one pipe message, because the write happens in
                // message mode.
                byte[] bytes = Encoding.UTF8.GetBytes(message.ToString());
                _pipeClient.BeginWrite(
                    bytes,
                    0,
                    bytes.Length,
                    (asyncResult) =>
                    {
                        try
                        {
                            // SetException leaves the task faulted rather than returning false, so
                            // callers must handle both outcomes.
                            taskCompletionSource.SetResult(EndWriteCallBack(asyncResult));
                        }
                        catch (Exception e)
                        {
                            Log.Error($"[DisplayIpc::{nameof(InternalPipeClient)}] Error in SendMessageAsync: {e.Message}");
                            taskCompletionSource.SetException(e);
                        }
                    },
                    null);
            }
            else
            {
                Log.Error($"[DisplayIpc::{nameof(InternalPipeClient)}] Pipe client is not connected. Cannot send message.");
                // Closing the pipe here means a later Start cannot reconnect with this instance.
                _pipeClient.Close();
                taskCompletionSource.SetResult(false);
            }

            return taskCompletionSource.Task;
        }

        private bool EndWriteCallBack(IAsyncResult asyncResult)
        {
            _pipeClient.EndWrite(asyncResult);
            _pipeClient.Flush();
            return true;
        }

        /// <summary>
        /// Failures are only logged, which stops the read loop silently.
        /// </summary>
        private void BeginRead(Info info)
        {
            try
            {
                _pipeClient.BeginRead(
                    info.Buffer,
                    0,
                    BufferSize,
                    EndReadCallBack,
                    info
                );
            }
            catch (Exception e)
            {
                Log.Error($"[DisplayIpc::{nameof(InternalPipeClient)}] Error in BeginRead: {e.Message}");
            }
        }

        private void EndReadCallBack(IAsyncResult result)
        {
            // Zero bytes means the server has closed the pipe. No further read is queued and no
            // event is raised.
            int bytesRead;
            try
            {
                bytesRead = _pipeClient.EndRead(result);
            }
            catch (Exception) when (_isStopping)
            {
                return;
            }
            if (bytesRead > 0)
            {
                Info info = (Info)result.AsyncState;
                // The decoder carries a multi-byte UTF-8 character split across chunk edges over
                // to the next chunk.
                char[] chars = new char[Encoding.UTF8.GetMaxCharCount(bytesRead)];
                int charCount = _utf8Decoder.GetChars(info.Buffer, 0, bytesRead, chars, 0);
                info.StringBuilder.Append(chars, 0, charCount);
                // A message longer than BufferSize arrives in several chunks that are accumulated
                // in the same Info. Example: 5000 bytes arrives as 2048 + 2048 + 904.
                if (!_pipeClient.IsMessageComplete)
                {
                    BeginRead(info);
                }
                else
                {
                    // Malformed JSON is logged, and the read loop ends.
                    IPCMessage message;
                    try
                    {
                        message = IPCMessage.FromJsonString(info.StringBuilder.ToString().TrimEnd('\0'));
                    }
                    catch (JsonException e)
                    {
                        Log.Error($"[DisplayIpc::{nameof(InternalPipeClient)}] Invalid message: {e.Message}");
                        return;
                    }
                    OnMessageReceived(message);
                    // Each message gets a fresh Info, so its text is never prepended to the next
                    // message.
                    _utf8Decoder.Reset();
                    BeginRead(new Info());
                }
            }
        }

        private void OnMessageReceived(IPCMessage message)
        {
            if(message.MessageType == MessageType.Event)
            {
                var EventNotificationMessage = message.Content as EventMessage;
                // A server request to quit, for example after a duplicate ID is refused. The
                // process exits before subscribers see the message.
                if (EventNotificationMessage != null && EventNotificationMessage.EventName == EventName.StopAIAgent)
                {
                    Log.Information($"[DisplayIpc::{nameof(InternalPipeClient)}::{nameof(OnMessageReceived)}] Received StopAIAgent event. Client ID: {_clientId}");
                    Stop();
                    Environment.Exit(0);
                }
            }   
            MessageReceivedEvent?.Invoke(this, new MessageReceivedEventArgs<IPCMessage>(message));
        }
    }
}
