namespace DisplayIpc
{
    using System;
    using System.Threading.Tasks;

    /// <summary>Client side interface for a pipe communication.</summary>
    public interface IPipeClient : IPipeChannel
    {
        /// <summary>Sends the message to the PipeServer on the other end of the named pipe.</summary>
        /// <param name="message">The message to be sent to PipeServer.</param>
        Task<bool> SendMessageAsync(IPCMessage message);

        /// <summary>Occurs when [message received].</summary>
        event EventHandler<MessageReceivedEventArgs<IPCMessage>> MessageReceivedEvent;
    }
}
