using System;

namespace DisplayIpc
{
    /// <summary>
    /// The timestamp is in UTC and is fixed when the object is built. The ClientId supplied by the
    /// server is its own generated ID.
    /// </summary>
    public sealed class ClientConnectedEventArgs : EventArgs
    {
        public string ClientId { get; set; }
        /// <summary>
        /// Process id of the connected client, 0 when it could not be read.
        /// </summary>
        public int ClientProcessId { get; set; }
        public DateTime Timestamp { get; }

        public ClientConnectedEventArgs()
        {
            Timestamp = DateTime.UtcNow;
        }
    }
}
