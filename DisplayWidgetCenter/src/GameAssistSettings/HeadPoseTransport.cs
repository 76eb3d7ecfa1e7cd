/*
 * Delivers head-pose samples from an external producer to PoseReceived subscribers, over either a
 * loopback UDP socket or a named shared-memory block. NegotiateAsync tries UDP first, falls back
 * to shared memory, and hands the first transport that starts to the caller, who then owns it. A
 * started transport runs a background receive or poll loop tied to a linked
 * CancellationTokenSource, and it raises PoseReceived on that loop. StopAsync cancels the token,
 * waits for the loop and only then releases the socket or mapping. A second stop finds the fields
 * null and does nothing.
 */
using System;
using System.IO.MemoryMappedFiles;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Serilog;

namespace DisplayWidgetCenter.GameAssistSettings
{
    public static class HeadPoseTransportFactory
    {
        /// <summary>
        /// A UDP failure, whether StartAsync returns false or a step throws, is only logged. When
        /// shared memory also fails to start, the finally block stops it and
        /// InvalidOperationException is thrown.
        /// </summary>
        public static async Task<IHeadPoseTransport> NegotiateAsync()
        {
            UdpHeadPoseTransport? udp = null;
            try
            {
                udp = new UdpHeadPoseTransport();
                if (await udp.StartAsync().ConfigureAwait(false))
                {
                    Log.Information($"[HeadPoseTransportFactory] Using UDP transport on port {udp.Port}.");
                    return udp;
                }
            }
            catch (Exception ex)
            {
                Log.Warning("[HeadPoseTransportFactory] UDP unavailable, falling back to SharedMemory. " + ex.Message);
            }

            if (udp != null)
                await udp.StopAsync().ConfigureAwait(false);

            SharedMemoryHeadPoseTransport? shm = null;
            // Set just before the return, so the finally block stops the shared-memory transport
            // only when it is not being handed to the caller.
            var handedOver = false;
            try
            {
                shm = new SharedMemoryHeadPoseTransport();
                if (await shm.StartAsync().ConfigureAwait(false))
                {
                    Log.Information("[HeadPoseTransportFactory] Using SharedMemory transport.");
                    // Transfer ownership to the caller so we don't close it here.
                    handedOver = true;
                    return shm;
                }
            }
            finally
            {
                if (shm != null && !handedOver)
                    await shm.StopAsync().ConfigureAwait(false);
            }

            throw new InvalidOperationException("[HeadPoseTransportFactory] Both UDP and SharedMemory transports failed.");
        }
    }

    /// <summary>
    /// A sample is accepted only when the counter at byte offset 32 is even and reads the same
    /// before and after the pose copy. An odd counter means the producer is mid-write.
    /// </summary>
    public sealed class SharedMemoryHeadPoseTransport : IHeadPoseTransport
    {
        private const string ShmName = "R1HeadPoseSHM";
        private static readonly int PoseDataSize = Marshal.SizeOf<HeadPoseData>();
        private MemoryMappedFile? _mmf;
        private MemoryMappedViewAccessor? _view;
        private CancellationTokenSource? _cts;
        private Task? _pollLoop;

        public TransportType Type => TransportType.SharedMemory;

        public event EventHandler<HeadPoseData>? PoseReceived;

        /// <summary>
        /// A repeat call while the mapping is open returns true without starting a second loop.
        /// OpenExisting needs the mapping to exist already; if it does not, the error is logged,
        /// partial objects are disposed and false is returned.
        /// </summary>
        public Task<bool> StartAsync(CancellationToken ct = default)
        {
            if (_mmf != null)
                return Task.FromResult(true);

            try
            {
                _mmf = MemoryMappedFile.OpenExisting(ShmName);
                // The view is read-only and covers the first PoseDataSize bytes. The pose is read
                // from offset 0 of this view and the counter from offset 32.
                _view = _mmf.CreateViewAccessor(0L, PoseDataSize, MemoryMappedFileAccess.Read);
                _cts = CancellationTokenSource.CreateLinkedTokenSource(ct);
                _pollLoop = PollLoopAsync(_cts.Token);
                Log.Information("[SharedMemoryHeadPoseTransport] Opened shared memory: R1HeadPoseSHM");
                return Task.FromResult(true);
            }
            catch (Exception ex)
            {
                Log.Error("[SharedMemoryHeadPoseTransport::StartAsync] " + ex);
                _cts?.Dispose();
                _cts = null;
                _view?.Dispose();
                _view = null;
                _mmf?.Dispose();
                _mmf = null;
                return Task.FromResult(false);
            }
        }

        public async Task StopAsync()
        {
            // Cancelling first lets the loop exit at its loop check or inside Task.Delay. The view
            // is disposed only after the loop has stopped reading it.
            _cts?.Cancel();
            if (_pollLoop != null)
            {
                try { await _pollLoop.ConfigureAwait(false); }
                catch (OperationCanceledException) { }
                catch (Exception ex) { Log.Warning("[SharedMemoryHeadPoseTransport::StopAsync] " + ex.Message); }
                _pollLoop = null;
            }
            _view?.Dispose();
            _view = null;
            _mmf?.Dispose();
            _mmf = null;
            _cts?.Dispose();
            _cts = null;
        }

        public void Dispose() => StopAsync().GetAwaiter().GetResult();

        private async Task PollLoopAsync(CancellationToken ct)
        {
            // Starting at 0 means a counter that still reads 0 never raises PoseReceived.
            uint lastSeq = 0;
            var spin = new SpinWait();
            while (!ct.IsCancellationRequested)
            {
                uint seq1 = _view!.ReadUInt32(32);
                if ((seq1 & 1) != 0)
                {
                    if (spin.NextSpinWillYield)
                        await Task.Delay(1, ct).ConfigureAwait(false);
                    else
                        spin.SpinOnce();
                    continue;
                }

                _view.Read(0, out HeadPoseData pose);
                // Keeps the second counter read from moving ahead of the pose copy, so the
                // comparison really brackets the copied bytes.
                Thread.MemoryBarrier();
                uint seq2 = _view.ReadUInt32(32);
                // The counter moved during the copy, so the pose may be torn and is discarded.
                // Example: seq1 = 6, the writer bumps it to 7 mid-copy, seq2 = 7, so the loop
                // retries.
                if (seq1 != seq2)
                {
                    spin.SpinOnce();
                    continue;
                }

                // Only a changed even counter counts as a new sample. For example, with lastSeq 4
                // and seq 6 the event fires once, and later reads of 6 take the back-off branch.
                if (seq2 != lastSeq)
                {
                    lastSeq = seq2;
                    PoseReceived?.Invoke(this, pose);
                    spin.Reset();
                    // Busy-spin: read immediately without waiting
                }
                else
                {
                    // No new data: back off progressively
                    if (spin.NextSpinWillYield)
                        await Task.Delay(1, ct).ConfigureAwait(false);
                    else
                        spin.SpinOnce();
                }
            }
        }
    }

    public sealed class UdpHeadPoseTransport : IHeadPoseTransport
    {
        private static readonly int PoseDataSize = Marshal.SizeOf<HeadPoseData>();
        private UdpClient? _udpClient;
        private CancellationTokenSource? _cts;
        private Task? _receiveLoop;

        public TransportType Type => TransportType.Udp;
        public int Port { get; }

        public event EventHandler<HeadPoseData>? PoseReceived;

        /// <summary>
        /// A port of 0 picks a free port immediately, so Port is known and fixed before StartAsync
        /// binds to it.
        /// </summary>
        public UdpHeadPoseTransport(int port = 0)
        {
            Port = port == 0 ? FindFreePort() : port;
        }

        public Task<bool> StartAsync(CancellationToken ct = default)
        {
            if (_udpClient != null)
                return Task.FromResult(true);

            try
            {
                // Binding to IPAddress.Loopback accepts datagrams from this machine only. A port
                // already in use throws here, and StartAsync then returns false.
                _udpClient = new UdpClient(new IPEndPoint(IPAddress.Loopback, Port));
                _cts = CancellationTokenSource.CreateLinkedTokenSource(ct);
                _receiveLoop = ReceiveLoopAsync(_cts.Token);
                Log.Information($"[UdpHeadPoseTransport] Listening on UDP port {Port}");
                return Task.FromResult(true);
            }
            catch (Exception ex)
            {
                Log.Error("[UdpHeadPoseTransport::StartAsync] " + ex);
                _cts?.Dispose();
                _cts = null;
                _udpClient?.Close();
                _udpClient = null;
                return Task.FromResult(false);
            }
        }

        public async Task StopAsync()
        {
            // Cancel comes before Close because ReceiveAsync takes no token. Closing ends the
            // pending receive, and with the token already cancelled the loop exits whichever
            // exception the closed socket raises.
            _cts?.Cancel();
            _udpClient?.Close();
            if (_receiveLoop != null)
            {
                try { await _receiveLoop.ConfigureAwait(false); }
                catch (OperationCanceledException) { }
                catch (Exception ex) { Log.Warning("[UdpHeadPoseTransport::StopAsync] " + ex.Message); }
                _receiveLoop = null;
            }
            _udpClient = null;
            _cts?.Dispose();
            _cts = null;
        }

        public void Dispose() => StopAsync().GetAwaiter().GetResult();

        private async Task ReceiveLoopAsync(CancellationToken ct)
        {
            while (!ct.IsCancellationRequested)
            {
                try
                {
                    var result = await _udpClient!.ReceiveAsync().ConfigureAwait(false);
                    // Datagrams shorter than PoseDataSize are dropped. Longer ones are read from
                    // their leading bytes.
                    if (result.Buffer.Length < PoseDataSize) continue;
                    var pose = MemoryMarshal.Read<HeadPoseData>(result.Buffer);
                    PoseReceived?.Invoke(this, pose);
                }
                catch (ObjectDisposedException) { break; }
                catch (OperationCanceledException) { break; }
                catch (Exception ex) { Log.Warning("[UdpHeadPoseTransport::ReceiveLoopAsync] " + ex.Message); }
            }
        }

        /// <summary>
        /// Binding to port 0 lets the OS assign a free port; the socket is released on return.
        /// </summary>
        private static int FindFreePort()
        {
            using var l = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            l.Bind(new IPEndPoint(IPAddress.Loopback, 0));
            return ((IPEndPoint)l.LocalEndPoint!).Port;
        }
    }
}
