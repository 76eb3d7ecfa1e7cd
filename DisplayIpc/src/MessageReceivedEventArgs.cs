/*
 * Wraps one received message with a UTC receive time and a fresh Guid, so equal contents delivered
 * twice stay distinguishable; ConnectionId is left for callers.
 */
using System;

namespace DisplayIpc
{
    public sealed class MessageReceivedEventArgs<T> : EventArgs
    {
        public T Message { get; set; }
        public string ConnectionId { get; set; }
        public DateTime Timestamp { get; }
        public Guid MessageId { get; } // Unique identifier for the message

        public MessageReceivedEventArgs(T message)
        {
            Message = message;
            Timestamp = DateTime.UtcNow;
            MessageId = Guid.NewGuid();
        }
    }
}
