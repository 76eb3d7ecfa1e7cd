// Stand-in for the NamedPipeWrapper library, which no package registry serves. It holds only the
// members DisplayWidget.AIGameVisual calls and is written from those callers. It does the real
// work over System.IO.Pipes in byte mode (so it also runs under Mono on Linux). Each message is
// one string framed as BinaryWriter.Write(string) writes it: a 7-bit encoded length, then UTF-8.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;

namespace NamedPipeWrapper
{
    /// <summary>One connected client: reads its messages on a background thread, writes on demand.</summary>
    public class NamedPipeConnection<TRead, TWrite> where TRead : class where TWrite : class
    {
        readonly PipeStream _stream;
        readonly BinaryWriter _writer;
        readonly object _writeLock = new object();

        internal NamedPipeConnection(PipeStream stream)
        {
            _stream = stream;
            _writer = new BinaryWriter(stream);
        }

        internal void ReadLoop(Action<TRead> onMessage, Action onClosed)
        {
            var thread = new Thread(() =>
            {
                var reader = new BinaryReader(_stream);
                try
                {
                    while (true)
                        onMessage((TRead)(object)reader.ReadString());
                }
                catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException) { }
                Close();
                onClosed();
            }) { IsBackground = true };
            thread.Start();
        }

        internal void Write(TWrite message)
        {
            try
            {
                lock (_writeLock)
                {
                    _writer.Write(message.ToString());
                    _writer.Flush();
                }
            }
            catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException) { }
        }

        internal void Close() => _stream.Dispose();
    }

    /// <summary>
    /// Accepts any number of clients on the named pipe and pushes each message to all of them.
    /// </summary>
    public class NamedPipeServer<T> where T : class
    {
        readonly string _pipeName;
        readonly List<NamedPipeConnection<T, T>> _connections = new List<NamedPipeConnection<T, T>>();
        CancellationTokenSource _cts;

        public event Action<NamedPipeConnection<T, T>> ClientConnected;
        public event Action<NamedPipeConnection<T, T>> ClientDisconnected;
        public event Action<NamedPipeConnection<T, T>, T> ClientMessage;

        public NamedPipeServer(string pipeName)
        {
            _pipeName = pipeName;
        }

        public void Start()
        {
            _cts = new CancellationTokenSource();
            var token = _cts.Token;
            Task.Run(() => AcceptLoop(token));
        }

        async Task AcceptLoop(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                var stream = new NamedPipeServerStream(_pipeName, PipeDirection.InOut,
                    NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                try
                {
                    await stream.WaitForConnectionAsync(token).ConfigureAwait(false);
                }
                catch (Exception)
                {
                    stream.Dispose();
                    if (token.IsCancellationRequested)
                        return;
                    continue;
                }
                var connection = new NamedPipeConnection<T, T>(stream);
                lock (_connections)
                    _connections.Add(connection);
                ClientConnected?.Invoke(connection);
                connection.ReadLoop(message => ClientMessage?.Invoke(connection, message), () =>
                {
                    bool removed;
                    lock (_connections)
                        removed = _connections.Remove(connection);
                    if (removed)
                        ClientDisconnected?.Invoke(connection);
                });
            }
        }

        public void PushMessage(T message)
        {
            NamedPipeConnection<T, T>[] connections;
            lock (_connections)
                connections = _connections.ToArray();
            foreach (var connection in connections)
                connection.Write(message);
        }

        public void Stop()
        {
            _cts?.Cancel();
            NamedPipeConnection<T, T>[] connections;
            lock (_connections)
            {
                connections = _connections.ToArray();
                _connections.Clear();
            }
            foreach (var connection in connections)
                connection.Close();
        }
    }
}
