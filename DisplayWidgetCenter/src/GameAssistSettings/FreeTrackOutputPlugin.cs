using System;
using System.IO.MemoryMappedFiles;
using System.Runtime.InteropServices;
using System.Threading;
using Serilog;

namespace DisplayWidgetCenter.GameAssistSettings
{
    /// <summary>
    /// Publishes each processed pose through the FreeTrack protocol: the "FT_SharedMem" shared
    /// memory games read (FTData: DataID, camera size, pose, raw pose, four points; then the game
    /// id block). Rotation goes out in radians, position in millimetres, with the per-axis
    /// sensitivity and inversion of UpdateCorrectionConfig applied. Like the UDP output, only the
    /// output-enabled flag gates publishing.
    /// </summary>
    internal sealed class FreeTrackOutputPlugin : IDisposable
    {
        internal const string SharedMemoryName = "FT_SharedMem";
        internal const int SharedMemorySize = 108;
        private const float DegToRad = (float)(Math.PI / 180.0);

        private volatile int _outputEnabled;
        private int _running;
        private uint _dataId;
        /// <summary>Pose order X, Y, Z, Pitch, Roll, Yaw; replaced whole, never edited.</summary>
        private volatile float[] _factors = { 1f, 1f, 1f, 1f, 1f, 1f };
        private MemoryMappedFile _mmf;
        private MemoryMappedViewAccessor _view;
        private GCHandle _handle;
        private bool _disposed;
        private readonly AdtOutputUpdateDelegate _updateDelegate;
        private readonly AdtOutputVoidDelegate _startDelegate;
        private readonly AdtOutputVoidDelegate _stopDelegate;
        private readonly AdtOutputIsRunningDelegate _isRunningDelegate;

        public FreeTrackOutputPlugin()
        {
            _updateDelegate = StaticUpdate;
            _startDelegate = ctx => Interlocked.Exchange(ref From(ctx)._running, 1);
            _stopDelegate = ctx => Interlocked.Exchange(ref From(ctx)._running, 0);
            _isRunningDelegate = ctx => (byte)(Volatile.Read(ref From(ctx)._running) != 0 ? 1 : 0);
            try
            {
                _mmf = MemoryMappedFile.CreateOrOpen(SharedMemoryName, SharedMemorySize);
                _view = _mmf.CreateViewAccessor(0, SharedMemorySize);
            }
            catch (Exception ex)
            {
                // Without the shared memory, updates publish nothing.
                Log.Warning("[FreeTrackOutputPlugin] Failed to open FreeTrack shared memory: {msg}", ex.Message);
            }
            _handle = GCHandle.Alloc(this);
        }

        public bool IsOutputEnabled => Volatile.Read(ref _outputEnabled) != 0;

        public void SetOutputEnabled(bool enabled) => Volatile.Write(ref _outputEnabled, enabled ? 1 : 0);

        /// <summary>
        /// Six slots each, in pose order; an invert of 1 flips the sign of that axis.
        /// </summary>
        public void UpdateCorrectionConfig(float[] sensitivity, int[] invert)
        {
            var factors = new float[6];
            for (var i = 0; i < 6; i++)
                factors[i] = sensitivity[i] * (invert[i] != 0 ? -1f : 1f);
            _factors = factors;
        }

        public AdtOutputVTable FillVTable()
        {
            return AdtOutputVTable.Create(_handle, _updateDelegate, _isRunningDelegate, _startDelegate, _stopDelegate);
        }

        private static FreeTrackOutputPlugin From(IntPtr ctx) => (FreeTrackOutputPlugin)GCHandle.FromIntPtr(ctx).Target;

        private static void StaticUpdate(IntPtr ctx, IntPtr rawPtr, IntPtr processedPtr)
        {
            var self = From(ctx);
            if (self == null || Volatile.Read(ref self._outputEnabled) == 0 || self._view == null)
                return;
            try
            {
                var raw = (AdtPoseData)Marshal.PtrToStructure(rawPtr, typeof(AdtPoseData));
                var pose = (AdtPoseData)Marshal.PtrToStructure(processedPtr, typeof(AdtPoseData));
                var f = self._factors;
                var v = self._view;
                v.Write(4, 0);  // CamWidth
                v.Write(8, 0);  // CamHeight
                v.Write(12, pose.Yaw * f[5] * DegToRad);
                v.Write(16, pose.Pitch * f[3] * DegToRad);
                v.Write(20, pose.Roll * f[4] * DegToRad);
                v.Write(24, pose.X * f[0]);
                v.Write(28, pose.Y * f[1]);
                v.Write(32, pose.Z * f[2]);
                v.Write(36, raw.Yaw * DegToRad);
                v.Write(40, raw.Pitch * DegToRad);
                v.Write(44, raw.Roll * DegToRad);
                v.Write(48, raw.X);
                v.Write(52, raw.Y);
                v.Write(56, raw.Z);
                // DataID goes last, so a reader that sees it change finds the whole pose written.
                v.Write(0, ++self._dataId);
            }
            catch { }
        }

        public void Dispose()
        {
            if (_disposed)
                return;
            _view?.Dispose();
            _view = null;
            _mmf?.Dispose();
            _mmf = null;
            if (_handle.IsAllocated)
                _handle.Free();
            _disposed = true;
        }
    }
}
