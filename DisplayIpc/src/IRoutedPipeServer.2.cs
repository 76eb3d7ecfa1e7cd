using System.Threading.Tasks;

namespace DisplayIpc
{
    /// <summary>
    /// Interface for a pipe server capable of routing messages to specific clients
    /// </summary>
    public interface IRoutedPipeServer : IPipeServer
    {
        /// <summary>
        /// Sends a message to a specific client
        /// </summary>
        Task<bool> SendMessageToClientAsync(
            IPCMessage message,
            string targetClientId,
            string expectedConnectionId
        );

        /// <summary>
        /// Gets the current connection ID for a client
        /// </summary>
        string GetClientConnectionId(string clientId);
    }
}
