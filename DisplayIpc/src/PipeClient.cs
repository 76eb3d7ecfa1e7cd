using System;
using System.IO.Pipes;
using System.Threading.Tasks;

namespace DisplayIpc
{
    /// <summary>
    /// Public facade over InternalPipeClient. It checks arguments and re-raises messages with
    /// itself as the sender.
    /// </summary>
    public sealed class PipeClient : IPipeClient
    {
        private readonly InternalPipeClient _pipeClient;
        private readonly string _clientId;

        /// <summary>
        /// Constructor for the PipeClient class.
        /// </summary>
        /// <param name="pipeName">Named pipe name to which the pipe client connects.</param>
        public PipeClient(string pipeName, string clientId)
        {
            // Both names are checked before the inner client is built.
            _clientId = clientId ?? throw new ArgumentNullException(nameof(clientId));
            _pipeClient = new InternalPipeClient(pipeName ?? throw new ArgumentNullException(nameof(pipeName)), clientId);
        }

        /// <summary>
        /// Event triggered when a message is received from the server.
        /// </summary>
        public event EventHandler<MessageReceivedEventArgs<IPCMessage>> MessageReceivedEvent;

        /// <summary>
        /// Starts the pipe client.
        /// </summary>
        void IPipeChannel.Start()
        {
            // Subscribed before Start, so the reply to registration is not lost. Calling Start
            // twice adds a duplicate handler.
            this._pipeClient.MessageReceivedEvent += this.MessageReceivedHandler;
            _pipeClient.Start();
        }

        private void MessageReceivedHandler(object sender, MessageReceivedEventArgs<IPCMessage> eventArgs)
        {
            this.OnMessageReceived(eventArgs);
        }

        private void OnMessageReceived(MessageReceivedEventArgs<IPCMessage> eventArgs)
        {
            this.MessageReceivedEvent?.Invoke(this, eventArgs);
        }
        /// <summary>
        /// Stops the pipe client and closes the named pipe.
        /// </summary>
        void IPipeChannel.Stop()
        {
            _pipeClient.Stop();
        }

        /// <summary>
        /// Sends a message to the server asynchronously.
        /// </summary>
        /// <param name="message">The message to send.</param>
        /// <returns>True if the message was sent successfully, false otherwise.</returns>
        public Task<bool> SendMessageAsync(IPCMessage message)
        {
            // Null is rejected here because the inner client would dereference it.
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            return _pipeClient.SendMessageAsync(message);
        }
    }
}
