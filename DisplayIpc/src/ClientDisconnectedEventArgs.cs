/*
 * Event data for a disconnected client, stamped with the UTC time at construction; the timestamp
 * stays settable afterwards.
 */
using System;

namespace DisplayIpc
{
    public sealed class ClientDisconnectedEventArgs : EventArgs
    {
        public string ClientId { get; set; }
        public string ConnectionId { get; set; }
        public DateTime Timestamp { get; set; }

        public ClientDisconnectedEventArgs()
        {
            Timestamp = DateTime.UtcNow;
        }
    }
}
