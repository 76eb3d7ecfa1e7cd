// Stand-in for H.Pipes' PipeServer<T>: accepts any number of clients on a named pipe over
// System.IO.Pipes and raises the messages of type T they send. The program itself starts no
// PipeServer<T>: it serves the tests' service peer (tests/Glasses/R1ServicePeer.cs), which answers
// through each message's connection.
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
        private readonly string pipeName;
        private readonly IFormatter formatter;
        private readonly List<PipeConnection<T>> clients = new List<PipeConnection<T>>();
        private readonly CancellationTokenSource stopping = new CancellationTokenSource();

        public PipeServer(string pipeName, IFormatter formatter = null)
        {
            this.pipeName = pipeName ?? throw new ArgumentNullException(nameof(pipeName));
            this.formatter = formatter ?? new BinaryFormatter();
        }

        /// <summary>
        /// Only MessageReceived is offered in this stub, whereas the real H.Pipes
        /// PipeServer&lt;T&gt; also raises ClientConnected, ClientDisconnected and
        /// ExceptionOccurred.
        /// </summary>
        public event EventHandler<ConnectionMessageEventArgs<T>> MessageReceived;

        /// <summary>Starts accepting clients in the background; returns once the server is listening.</summary>
        public Task StartAsync(CancellationToken cancellationToken = default)
        {
            CancellationToken token = CancellationTokenSource.CreateLinkedTokenSource(stopping.Token, cancellationToken).Token;
            NamedPipeServerStream first;
            try
            {
                first = CreateListener();
            }
            catch (Exception ex)
            {
                var failed = new TaskCompletionSource<bool>();
                failed.SetException(ex);
                return failed.Task;
            }

            Task.Run(() => AcceptLoopAsync(first, token));
            return Task.CompletedTask;
        }

        private NamedPipeServerStream CreateListener()
        {
            return new NamedPipeServerStream(pipeName, PipeDirection.InOut,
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
                    catch (Exception)
                    {
                        listener.Dispose();
                        if (token.IsCancellationRequested)
                        {
                            break;
                        }

                        listener = CreateListener();
                        continue;
                    }

                    var connection = new PipeConnection<T>(pipeName, listener, formatter);
                    connection.MessageReceived += (sender, e) => MessageReceived?.Invoke(this, e);
                    connection.Disconnected += (sender, e) =>
                    {
                        lock (clients)
                        {
                            clients.Remove(connection);
                        }
                    };
                    lock (clients)
                    {
                        clients.Add(connection);
                    }

                    listener = token.IsCancellationRequested ? null : CreateListener();
                    connection.StartReading();
                    if (listener == null)
                    {
                        break;
                    }
                }
            }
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
