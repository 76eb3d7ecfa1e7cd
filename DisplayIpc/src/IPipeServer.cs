namespace DisplayIpc
{
    using System;
    using System.Threading.Tasks;

    /// <summary>Server side pipe interface for pipe communication.</summary>
    public interface IPipeServer : IPipeChannel
    {
        /// <summary>Gets the server identifier.</summary>
        string ServerId { get; }

        /// <summary>Sends the message to the PipeClient on the other end of the named pipe.</summary>
        /// <param name="message">The message to be sent to PipeClient.</param>
        Task<bool> SendMessageAsync(IPCMessage message);

        /// <summary>Sends a message privately to a specific client. Fails if the client is not registered.</summary>
        Task<bool> SendMessageToClientAsync(IPCMessage message, string targetClientId);

        /// <summary>Occurs when [message received].</summary>
        event EventHandler<MessageReceivedEventArgs<IPCMessage>> MessageReceivedEvent;

        /// <summary>Occurs when [client connected].</summary>
        event EventHandler<ClientConnectedEventArgs> ClientConnectedEvent;

        /// <summary>Occurs when [client disconnected].</summary>
        event EventHandler<ClientDisconnectedEventArgs> ClientDisconnectedEvent;
    }
}
