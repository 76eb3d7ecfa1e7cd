// Stand-in for H.Pipes' PipeConnection<T>: one open pipe stream that carries length-prefixed messages
// (4-byte little-endian length, then the formatter's bytes). Byte mode, so it also runs under Mono.
using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;
using H.Formatters;
using H.Pipes.Args;

namespace H.Pipes
{
    public class PipeConnection<T> : IDisposable
    {
        private readonly PipeStream stream;
        private readonly IFormatter formatter;
        private readonly SemaphoreSlim writeLock = new SemaphoreSlim(1, 1);
        private readonly CancellationTokenSource readCancellation = new CancellationTokenSource();
        private int disposed;

        internal PipeConnection(string pipeName, PipeStream stream, IFormatter formatter)
        {
            PipeName = pipeName;
            this.stream = stream;
            this.formatter = formatter;
        }

        public string PipeName { get; }

        public bool IsConnected => disposed == 0 && stream.IsConnected;

        public event EventHandler<ConnectionMessageEventArgs<T>> MessageReceived;
        public event EventHandler<ConnectionEventArgs<T>> Disconnected;
        public event EventHandler<ExceptionEventArgs> ExceptionOccurred;

        /// <summary>Reads messages until the other end closes the pipe or the connection is disposed.</summary>
        internal void StartReading()
        {
            Task.Run(ReadLoopAsync);
        }

        private async Task ReadLoopAsync()
        {
            try
            {
                while (true)
                {
                    byte[] header = await ReadExactlyAsync(4).ConfigureAwait(false);
                    if (header == null)
                    {
                        break;
                    }

                    int length = BitConverter.ToInt32(header, 0);
                    byte[] body = length == 0 ? new byte[0] : await ReadExactlyAsync(length).ConfigureAwait(false);
                    if (body == null)
                    {
                        break;
                    }

                    T message;
                    try
                    {
                        message = formatter.Deserialize<T>(body);
                    }
                    catch (Exception ex)
                    {
                        ExceptionOccurred?.Invoke(this, new ExceptionEventArgs(ex));
                        continue;
                    }

                    MessageReceived?.Invoke(this, new ConnectionMessageEventArgs<T>(this, message));
                }
            }
            catch (Exception ex) when (disposed == 0 && !(ex is OperationCanceledException))
            {
                ExceptionOccurred?.Invoke(this, new ExceptionEventArgs(ex));
            }
            catch (Exception)
            {
                // Closed by Dispose: nothing to report.
            }

            if (Interlocked.Exchange(ref disposed, 1) == 0)
            {
                CloseStream();
                Disconnected?.Invoke(this, new ConnectionEventArgs<T>(this));
            }
        }

        /// <summary>Returns null when the pipe ends before count bytes arrive.</summary>
        private async Task<byte[]> ReadExactlyAsync(int count)
        {
            var buffer = new byte[count];
            int offset = 0;
            while (offset < count)
            {
                int read = await stream.ReadAsync(buffer, offset, count - offset, readCancellation.Token).ConfigureAwait(false);
                if (read == 0)
                {
                    return null;
                }

                offset += read;
            }

            return buffer;
        }

        public async Task WriteAsync(T value, CancellationToken cancellationToken = default)
        {
            if (!IsConnected)
            {
                throw new InvalidOperationException("The pipe '" + PipeName + "' is not connected.");
            }

            byte[] body = formatter.Serialize(value) ?? new byte[0];
            byte[] frame = new byte[4 + body.Length];
            BitConverter.GetBytes(body.Length).CopyTo(frame, 0);
            body.CopyTo(frame, 4);

            await writeLock.WaitAsync(cancellationToken).ConfigureAwait(false);
            try
            {
                await stream.WriteAsync(frame, 0, frame.Length, cancellationToken).ConfigureAwait(false);
                await stream.FlushAsync(cancellationToken).ConfigureAwait(false);
            }
            finally
            {
                writeLock.Release();
            }
        }

        /// <summary>Closes the pipe without raising Disconnected.</summary>
        public void Dispose()
        {
            if (Interlocked.Exchange(ref disposed, 1) == 0)
            {
                readCancellation.Cancel();
                CloseStream();
            }
        }

        private void CloseStream()
        {
            try
            {
                stream.Dispose();
            }
            catch (Exception)
            {
                // Best effort: the other end may already be gone.
            }
        }
    }
}
