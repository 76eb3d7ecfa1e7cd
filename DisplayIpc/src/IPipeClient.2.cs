/*
 * Declares the named-pipe endpoint contracts: a shared Start/Stop lifecycle, a client that sends
 * IPCMessage objects and raises a received-message event, and a server that adds per-client sends
 * and connect/disconnect events.
 */
using System;
using System.Threading.Tasks;

namespace DisplayIpc
    {
    /// <summary>
    /// Start and Stop are the only members shared by client and server, so code holding either can
    /// control its lifetime through this interface.
    /// </summary>
    public interface IPipeChannel
        {
        void Start();
        void Stop();
        }

    public interface IPipeClient : IPipeChannel
        {
        Task<bool> SendMessageAsync(IPCMessage message);
        event EventHandler<MessageReceivedEventArgs<IPCMessage>> MessageReceivedEvent;
        }

    /// <summary>
    /// SendMessageToClientAsync addresses a single client by id, while SendMessageAsync leaves
    /// routing to the implementation.
    /// </summary>
    public interface IPipeServer : IPipeChannel
        {
        string ServerId { get; }
        Task<bool> SendMessageAsync(IPCMessage message);
        Task<bool> SendMessageToClientAsync(IPCMessage message, string targetClientId);
        event EventHandler<MessageReceivedEventArgs<IPCMessage>> MessageReceivedEvent;
        event EventHandler<ClientConnectedEventArgs> ClientConnectedEvent;
        event EventHandler<ClientDisconnectedEventArgs> ClientDisconnectedEvent;
        }
    }
