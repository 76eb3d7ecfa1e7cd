/*
 * Implements managed plug-ins that a native pose pipeline calls through vtables of function
 * pointers. AccelaFilterPlugin smooths each incoming six-axis pose against the last output, and
 * AdtUdpOutputPlugin sends each processed pose as six doubles over UDP to loopback. Each plug-in
 * allocates a GCHandle to itself that serves as the vtable's context pointer, and keeps its
 * delegates in fields. Static callbacks turn that pointer back into the instance. The order is
 * construct, FillVTable, hand the table to native code, and Dispose only after native code stops
 * calling, because Dispose frees the handle. The two config structs hold default six-element
 * arrays laid out for marshaling.
 */
using HidLibrary;
using Newtonsoft.Json;
using Serilog;
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Json;
using System.Threading;

namespace DisplayWidgetCenter.GameAssistSettings
{
    /// <summary>
    /// Accela 滤波插件。
    /// </summary>
    internal sealed class AccelaFilterPlugin : IDisposable
    {
        /// <summary>
        /// Per-axis values in the order X, Y, Z, Pitch, Roll, Yaw. UpdateConfig swaps in a whole
        /// new array instead of editing elements.
        /// </summary>
        private volatile float[] _smoothing = new[] { 1f, 1f, 1f, 1.5f, 1.5f, 1.5f };
        private volatile float[] _deadzone  = new[] { 0.1f, 0.1f, 0.1f, 0.03f, 0.03f, 0.03f };
        /// <summary>
        /// Last emitted value per axis; it is the reference point for the next frame's delta.
        /// </summary>
        private readonly float[] _last = new float[6];
        private bool _warmStarted;
        /// <summary>
        /// Held in fields so the GC cannot collect the delegates while native code holds their
        /// function pointers.
        /// </summary>
        private readonly AdtFilterProcessDelegate _processDelegate;
        private readonly AdtFilterVoidDelegate _resetDelegate;
        private readonly AdtFilterWarmStartDelegate _warmStartDelegate;
        private GCHandle _handle;
        private bool _disposed;

        public AccelaFilterPlugin()
        {
            _processDelegate = new AdtFilterProcessDelegate(StaticProcess);
            _resetDelegate = new AdtFilterVoidDelegate(StaticReset);
            _warmStartDelegate = new AdtFilterWarmStartDelegate(StaticWarmStart);
            // A normal handle keeps this instance alive until Dispose frees it; its IntPtr becomes
            // Ctx in the vtable.
            _handle = GCHandle.Alloc(this);
        }

        public void UpdateConfig(GameAssistAccelaSettings settings)
        {
            if (settings == null) settings = new GameAssistAccelaSettings();
            settings.Normalize();
            // Normalize runs first, then copies are stored so later edits to the settings object
            // cannot change the arrays the filter is reading.
            _smoothing = (float[])settings.Smoothing.Clone();
            _deadzone  = (float[])settings.Deadzone.Clone();
        }

        public AdtFilterVTable FillVTable()
        {
            return new AdtFilterVTable
            {
                Size = Marshal.SizeOf(typeof(AdtFilterVTable)),
                Ctx = GCHandle.ToIntPtr(_handle),
                Process = Marshal.GetFunctionPointerForDelegate(_processDelegate),
                Reset = Marshal.GetFunctionPointerForDelegate(_resetDelegate),
                WarmStart = Marshal.GetFunctionPointerForDelegate(_warmStartDelegate)
            };
        }

        private static void StaticProcess(IntPtr ctx, IntPtr input, IntPtr output)
        {
            // Recovers the instance from the context pointer.
            var self = (AccelaFilterPlugin)GCHandle.FromIntPtr(ctx).Target;
            if (self == null || input == IntPtr.Zero || output == IntPtr.Zero)
                return;
            try
            {
                self.Process(input, output);
            }
            catch (Exception ex)
            {
                // On any exception the frame still produces output: the unfiltered input is copied
                // through.
                Log.Warning($"[AccelaFilterPlugin::StaticProcess] {{msg}}", ex.Message);
                // Fallback: pass through original data on error
                CopyPose(input, output);
            }
        }

        private static void StaticReset(IntPtr ctx)
        {
            var self = (AccelaFilterPlugin)GCHandle.FromIntPtr(ctx).Target;
            if (self == null)
                return;
            // Clearing the warm-start flag makes the next Process reseed from its input instead of
            // smoothing toward zeros.
            Array.Clear(self._last, 0, self._last.Length);
            self._warmStarted = false;
        }

        private static void StaticWarmStart(IntPtr ctx, IntPtr pose)
        {
            var self = (AccelaFilterPlugin)GCHandle.FromIntPtr(ctx).Target;
            if (self == null || pose == IntPtr.Zero)
                return;
            // Seeds _last in the same axis order Process uses, so the next frame smooths from this
            // pose.
            var data = (AdtPoseData)Marshal.PtrToStructure(pose, typeof(AdtPoseData));
            self._last[0] = data.X;
            self._last[1] = data.Y;
            self._last[2] = data.Z;
            self._last[3] = data.Pitch;
            self._last[4] = data.Roll;
            self._last[5] = data.Yaw;
            self._warmStarted = true;
        }

        private void Process(IntPtr inputPtr, IntPtr outputPtr)
        {
            var data = (AdtPoseData)Marshal.PtrToStructure(inputPtr, typeof(AdtPoseData));
            // The first frame after construction or Reset passes through unchanged and seeds
            // _last.
            if (!_warmStarted)
            {
                _last[0] = data.X; _last[1] = data.Y; _last[2] = data.Z;
                _last[3] = data.Pitch; _last[4] = data.Roll; _last[5] = data.Yaw;
                _warmStarted = true;
                Marshal.StructureToPtr(data, outputPtr, false);
                return;
            }

            // Each volatile reference is read once, so one frame uses a single array for each
            // setting even if UpdateConfig runs meanwhile.
            var smoothing = _smoothing;
            var deadzone = _deadzone;
            var target = new float[] { data.X, data.Y, data.Z, data.Pitch, data.Roll, data.Yaw };
            var output = new float[6];
            for (int i = 0; i < 6; i++)
            {
                // With a 0.03 deadzone, a delta of 0.02 becomes 0. With smoothing 1.5 and a delta
                // of 0.9, amount is 0.6, so the value moves 0.54. A delta of 1.5 or more moves
                // fully in one frame.
                var delta = target[i] - _last[i];
                if (Math.Abs(delta) < deadzone[i])
                    delta = 0f;
                // The floor prevents division by zero, so a smoothing of 0 makes any non-zero
                // delta jump fully.
                var denom = Math.Max(smoothing[i], 1e-6f);
                var amount = Math.Min(Math.Abs(delta) / denom, 1f);
                _last[i] += delta * amount;
                output[i] = _last[i];
            }

            // The input timestamp is carried through unchanged.
            var outData = new AdtPoseData
            {
                X = output[0], Y = output[1], Z = output[2],
                Pitch = output[3], Roll = output[4], Yaw = output[5],
                Timestamp = data.Timestamp
            };
            Marshal.StructureToPtr(outData, outputPtr, false);
        }

        private static void CopyPose(IntPtr input, IntPtr output)
        {
            var data = (AdtPoseData)Marshal.PtrToStructure(input, typeof(AdtPoseData));
            Marshal.StructureToPtr(data, output, false);
        }

        public void Dispose()
        {
            if (!_disposed)
            {
                if (_handle.IsAllocated)
                    _handle.Free();
                _disposed = true;
            }
        }
    }

    internal struct AdtAxisRemapConfig
    {
        /// <summary>
        /// ByValArray with SizeConst 6 marshals inline as a fixed six-element block, so both arrays
        /// must have six entries.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public int[] SourceAxis;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public int[] Enabled;

        public static AdtAxisRemapConfig Default()
        {
            // Identity mapping, with only indices 3–5 enabled.
            return new AdtAxisRemapConfig
            {
                SourceAxis = new[] { 0, 1, 2, 3, 4, 5 },
                Enabled = new[] { 0, 0, 0, 1, 1, 1 }
            };
        }
    }

    internal struct AdtCorrectionConfig
    {
        public int NeckModelEnabled;
        public float NeckHeightMm;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public float[] Sensitivity;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public int[] Invert;

        public static AdtCorrectionConfig Default()
        {
            // Neutral corrections: neck model off, every sensitivity 1 and no axis inverted.
            return new AdtCorrectionConfig
            {
                NeckModelEnabled = 0,
                NeckHeightMm = 170f,
                Sensitivity = new float[] { 1f, 1f, 1f, 1f, 1f, 1f },
                Invert = new int[6]
            };
        }
    }

    internal sealed class AdtUdpOutputPlugin : IDisposable
    {
        /// <summary>
        /// Gates sending. _running is only reported through IsRunning and toggled by the native
        /// start and stop callbacks; StaticUpdate does not consult _running.
        /// </summary>
        private volatile int _outputEnabled;
        private int _running;
        /// <summary>
        /// Volatile so that a SetPort call on one thread is seen by the update callback on another.
        /// </summary>
        private volatile System.Net.IPEndPoint? _destination;
        private System.Net.Sockets.UdpClient? _udpClient;
        private GCHandle _handle;
        private bool _disposed;
        /// <summary>
        /// Held in fields for the same reason as in AccelaFilterPlugin: the native side keeps
        /// function pointers to them.
        /// </summary>
        private readonly AdtOutputUpdateDelegate _updateDelegate;
        private readonly AdtOutputVoidDelegate _startDelegate;
        private readonly AdtOutputVoidDelegate _stopDelegate;
        private readonly AdtOutputIsRunningDelegate _isRunningDelegate;

        public AdtUdpOutputPlugin(int port)
        {
            _updateDelegate = new AdtOutputUpdateDelegate(StaticUpdate);
            _startDelegate = new AdtOutputVoidDelegate(StaticStart);
            _stopDelegate = new AdtOutputVoidDelegate(StaticStop);
            _isRunningDelegate = new AdtOutputIsRunningDelegate(StaticIsRunning);

            SetPort(port);
            try
            {
                // If creation fails, the client stays null and every StaticUpdate returns without
                // sending.
                _udpClient = new System.Net.Sockets.UdpClient();
            }
            catch (Exception ex)
            {
                Log.Warning($"[AdtUdpOutputPlugin] Failed to create UdpClient: {{msg}}", ex.Message);
            }
            _handle = GCHandle.Alloc(this);
        }

        public void SetOutputEnabled(bool enabled)
        {
            Volatile.Write(ref _outputEnabled, enabled ? 1 : 0);
        }

        public bool IsOutputEnabled => Volatile.Read(ref _outputEnabled) != 0;

        public void SetPort(int port)
        {
            // Out-of-range ports fall back, so 0 or 70000 becomes 4242.
            int normalized = (port >= 1 && port <= 65535)
                ? port
                : 4242;
            _destination = new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, normalized);
        }

        public AdtOutputVTable FillVTable()
        {
            return AdtOutputVTable.Create(_handle, _updateDelegate, _isRunningDelegate, _startDelegate, _stopDelegate);
        }

        private static void StaticUpdate(IntPtr ctx, IntPtr rawPtr, IntPtr processedPtr)
        {
            var self = (AdtUdpOutputPlugin)GCHandle.FromIntPtr(ctx).Target;
            // When output is disabled the callback returns before reading the pose.
            if (Volatile.Read(ref self!._outputEnabled) == 0)
                return;
            var udp = self._udpClient;
            var dst = self._destination;
            if (udp == null || dst == null)
                return;

            try
            {
                var data = (AdtPoseData)Marshal.PtrToStructure(processedPtr, typeof(AdtPoseData));
                // X, Y and Z are divided by 10, and the angles are ordered Yaw, Pitch, Roll.
                var pose = new double[]
                {
                    data.X / 10.0,
                    data.Y / 10.0,
                    data.Z / 10.0,
                    data.Yaw,
                    data.Pitch,
                    data.Roll
                };
                // Six doubles of 8 bytes each make 48 bytes, copied in the machine's native byte
                // order.
                var bytes = new byte[48];
                Buffer.BlockCopy(pose, 0, bytes, 0, bytes.Length);
                // Any exception is swallowed by the catch below, so a failed send drops that frame
                // without reaching the native caller.
                udp.Send(bytes, bytes.Length, dst);
            }
            catch { }
        }

        private static byte StaticIsRunning(IntPtr ctx)
        {
            // Returns 1 while the native start callback has run more recently than stop, otherwise
            // 0.
            return (byte)(Volatile.Read(ref ((AdtUdpOutputPlugin)GCHandle.FromIntPtr(ctx).Target)._running) != 0 ? 1 : 0);
        }

        private static void StaticStart(IntPtr ctx)
        {
            Interlocked.Exchange(ref ((AdtUdpOutputPlugin)GCHandle.FromIntPtr(ctx).Target)._running, 1);
        }

        private static void StaticStop(IntPtr ctx)
        {
            Interlocked.Exchange(ref ((AdtUdpOutputPlugin)GCHandle.FromIntPtr(ctx).Target)._running, 0);
        }

        public void Dispose()
        {
            if (!_disposed)
            {
                // The client is closed and the handle freed; after this, the vtable's context
                // pointer must not be used.
                try { _udpClient?.Dispose(); } catch { }
                _udpClient = null;
                if (_handle.IsAllocated)
                    _handle.Free();
                _disposed = true;
            }
        }
    }
}
