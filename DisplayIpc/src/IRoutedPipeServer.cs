/*
 * Extends the pipe server so a caller can look up a client's connection id and send with it.
 */
namespace DisplayIpc
{
    using System.Threading.Tasks;

    public interface IRoutedPipeServer : IPipeServer
    {
        string GetClientConnectionId(string clientId);

        Task<bool> SendMessageToClientAsync(IPCMessage message, string targetClientId, string expectedConnectionId);
    }
}
