// Stand-in for H.Pipes' PipeServer<T>: accepts any number of clients on a named pipe over
// System.IO.Pipes and exchanges messages of type T with them.
using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using H.Formatters;
using H.Pipes.Args;

namespace H.Pipes
{
    public class PipeServer<T> : IDisposable
    {
        private readonly IFormatter formatter;
        private readonly List<PipeConnection<T>> clients = new List<PipeConnection<T>>();
        private readonly CancellationTokenSource stopping = new CancellationTokenSource();

        public PipeServer(string pipeName, IFormatter formatter = null)
        {
            PipeName = pipeName ?? throw new ArgumentNullException(nameof(pipeName));
            this.formatter = formatter ?? new BinaryFormatter();
        }

        public string PipeName { get; }

        public bool IsStarted { get; private set; }

        /// <summary>A snapshot of the clients connected now.</summary>
        public IReadOnlyCollection<PipeConnection<T>> ConnectedClients
        {
            get
            {
                lock (clients)
                {
                    return clients.Where(c => c.IsConnected).ToList();
                }
            }
        }

        public event EventHandler<ConnectionEventArgs<T>> ClientConnected;
        public event EventHandler<ConnectionEventArgs<T>> ClientDisconnected;
        public event EventHandler<ConnectionMessageEventArgs<T>> MessageReceived;
        public event EventHandler<ExceptionEventArgs> ExceptionOccurred;

        /// <summary>Starts accepting clients in the background; returns once the server is listening.</summary>
        public Task StartAsync(CancellationToken cancellationToken = default)
        {
            if (IsStarted)
            {
                throw new InvalidOperationException("The pipe server '" + PipeName + "' is already started.");
            }

            IsStarted = true;
            CancellationToken token = CancellationTokenSource.CreateLinkedTokenSource(stopping.Token, cancellationToken).Token;
            NamedPipeServerStream first;
            try
            {
                first = CreateListener();
            }
            catch (Exception ex)
            {
                IsStarted = false;
                var failed = new TaskCompletionSource<bool>();
                failed.SetException(ex);
                return failed.Task;
            }

            Task.Run(() => AcceptLoopAsync(first, token));
            return Task.CompletedTask;
        }

        private NamedPipeServerStream CreateListener()
        {
            return new NamedPipeServerStream(PipeName, PipeDirection.InOut,
                NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
        }

        private async Task AcceptLoopAsync(NamedPipeServerStream listener, CancellationToken token)
        {
            using (token.Register(() => listener?.Dispose()))
            {
                while (!token.IsCancellationRequested)
                {
                    try
                    {
                        await Task.Factory.FromAsync(listener.BeginWaitForConnection, listener.EndWaitForConnection, null).ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        listener.Dispose();
                        if (token.IsCancellationRequested)
                        {
                            break;
                        }

                        ExceptionOccurred?.Invoke(this, new ExceptionEventArgs(ex));
                        listener = CreateListener();
                        continue;
                    }

                    var connection = new PipeConnection<T>(PipeName, listener, formatter);
                    connection.MessageReceived += (sender, e) => MessageReceived?.Invoke(this, e);
                    connection.ExceptionOccurred += (sender, e) => ExceptionOccurred?.Invoke(this, e);
                    connection.Disconnected += (sender, e) =>
                    {
                        lock (clients)
                        {
                            clients.Remove(connection);
                        }

                        ClientDisconnected?.Invoke(this, e);
                    };
                    lock (clients)
                    {
                        clients.Add(connection);
                    }

                    listener = token.IsCancellationRequested ? null : CreateListener();
                    ClientConnected?.Invoke(this, new ConnectionEventArgs<T>(connection));
                    connection.StartReading();
                    if (listener == null)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>Sends the message to every connected client.</summary>
        public Task WriteAsync(T value, CancellationToken cancellationToken = default)
        {
            return Task.WhenAll(ConnectedClients.Select(c => c.WriteAsync(value, cancellationToken)));
        }

        public void Dispose()
        {
            stopping.Cancel();
            List<PipeConnection<T>> open;
            lock (clients)
            {
                open = clients.ToList();
                clients.Clear();
            }

            foreach (PipeConnection<T> connection in open)
            {
                connection.Dispose();
            }
        }
    }
}
