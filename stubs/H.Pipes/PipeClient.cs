// Stand-in for H.Pipes' PipeClient<T>: connects to a named pipe server over System.IO.Pipes and
// exchanges messages of type T serialized by an H.Formatters formatter.
using System;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;
using H.Formatters;
using H.Pipes.Args;

namespace H.Pipes
{
    public class PipeClient<T> : IDisposable
    {
        private readonly string pipeName;
        private readonly IFormatter formatter;
        private PipeConnection<T> connection;
        private volatile bool isConnecting;

        public PipeClient(string pipeName, IFormatter formatter = null)
        {
            this.pipeName = pipeName ?? throw new ArgumentNullException(nameof(pipeName));
            this.formatter = formatter ?? new BinaryFormatter();
        }

        /// <summary>Kept for callers that switch it off; this stand-in reconnects only when ConnectAsync is called again.</summary>
        public bool AutoReconnect { get; set; } = true;

        public bool IsConnected => connection != null && connection.IsConnected;

        public bool IsConnecting => isConnecting;

        public event EventHandler<ConnectionMessageEventArgs<T>> MessageReceived;
        public event EventHandler<ConnectionEventArgs<T>> Connected;
        public event EventHandler<ConnectionEventArgs<T>> Disconnected;
        public event EventHandler<ExceptionEventArgs> ExceptionOccurred;

        /// <summary>Waits until the server accepts the connection or the token is cancelled.</summary>
        public async Task ConnectAsync(CancellationToken cancellationToken = default)
        {
            if (IsConnected)
            {
                return;
            }

            isConnecting = true;
            var stream = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
            try
            {
                // Short connect attempts, so cancellation is honoured even where the platform's
                // ConnectAsync ignores the token.
                while (true)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    try
                    {
                        await Task.Run(() => stream.Connect(100), cancellationToken).ConfigureAwait(false);
                        break;
                    }
                    catch (TimeoutException)
                    {
                    }
                    catch (System.IO.IOException)
                    {
                        // No server listening yet: wait a little and try again.
                        await Task.Delay(100, cancellationToken).ConfigureAwait(false);
                    }
                }
            }
            catch
            {
                stream.Dispose();
                isConnecting = false;
                throw;
            }

            var newConnection = new PipeConnection<T>(pipeName, stream, formatter);
            newConnection.MessageReceived += (sender, e) => MessageReceived?.Invoke(this, e);
            newConnection.ExceptionOccurred += (sender, e) => ExceptionOccurred?.Invoke(this, e);
            newConnection.Disconnected += (sender, e) => Disconnected?.Invoke(this, e);
            connection = newConnection;
            isConnecting = false;
            Connected?.Invoke(this, new ConnectionEventArgs<T>(newConnection));
            newConnection.StartReading();
        }

        public async Task WriteAsync(T value, CancellationToken cancellationToken = default)
        {
            PipeConnection<T> current = connection;
            if (current == null || !current.IsConnected)
            {
                throw new InvalidOperationException("The pipe client '" + pipeName + "' is not connected.");
            }

            await current.WriteAsync(value, cancellationToken).ConfigureAwait(false);
        }

        public Task DisposeAsync()
        {
            Dispose();
            return Task.CompletedTask;
        }

        public void Dispose()
        {
            connection?.Dispose();
            connection = null;
        }
    }
}
