/*
 * Lets native pose code call into a managed object through a table of callbacks whose context
 * pointer is resolved as a GCHandle to this plugin. The update callback stores each processed pose
 * as an immutable snapshot, which the settings page reads through LatestPose. Start, stop and the
 * running query only set and read a flag. The handle must stay allocated while any callback can
 * still arrive, because every callback finds its object through it.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace DisplayWidgetCenter.GameAssistSettings
{
    /// <summary>
    /// The angles the pipeline last published, as the settings page previews them (degrees).
    /// </summary>
    internal sealed class PreviewPoseSnapshot
    {
        public PreviewPoseSnapshot(double pitch, double yaw, double roll)
        {
            Pitch = pitch;
            Yaw = yaw;
            Roll = roll;
        }

        public double Pitch { get; }

        public double Yaw { get; }

        public double Roll { get; }
    }

    /// <summary>
    /// Keeps the latest processed pose for the settings page's preview; it sends nothing.
    /// </summary>
    internal sealed class PreviewOutputPlugin : IDisposable
    {
        /// <summary>
        /// Volatile, and each snapshot is immutable, so a reader on another thread sees all three
        /// angles from the same update.
        /// </summary>
        private volatile PreviewPoseSnapshot _latest;
        private int _running;
        private GCHandle _handle;
        private bool _disposed;
        /// <summary>
        /// Kept in fields so the delegates handed to native code stay reachable for as long as the
        /// plugin lives.
        /// </summary>
        private readonly AdtOutputUpdateDelegate _updateDelegate;
        private readonly AdtOutputVoidDelegate _startDelegate;
        private readonly AdtOutputVoidDelegate _stopDelegate;
        private readonly AdtOutputIsRunningDelegate _isRunningDelegate;

        public PreviewOutputPlugin()
        {
            _updateDelegate = StaticUpdate;
            _startDelegate = ctx => Interlocked.Exchange(ref From(ctx)._running, 1);
            _stopDelegate = ctx => Interlocked.Exchange(ref From(ctx)._running, 0);
            _isRunningDelegate = ctx => (byte)(Volatile.Read(ref From(ctx)._running) != 0 ? 1 : 0);
            // A normal handle, which keeps this object alive until Dispose frees it.
            _handle = GCHandle.Alloc(this);
        }

        /// <summary>Null until the first pose arrives.</summary>
        public PreviewPoseSnapshot LatestPose => _latest;

        public AdtOutputVTable FillVTable()
        {
            return AdtOutputVTable.Create(_handle, _updateDelegate, _isRunningDelegate, _startDelegate, _stopDelegate);
        }

        private static PreviewOutputPlugin From(IntPtr ctx) => (PreviewOutputPlugin)GCHandle.FromIntPtr(ctx).Target;

        private static void StaticUpdate(IntPtr ctx, IntPtr rawPtr, IntPtr processedPtr)
        {
            var self = From(ctx);
            if (self == null || processedPtr == IntPtr.Zero)
                return;
            // Copies the native struct into a managed AdtPoseData before the snapshot is built.
            var pose = (AdtPoseData)Marshal.PtrToStructure(processedPtr, typeof(AdtPoseData));
            self._latest = new PreviewPoseSnapshot(pose.Pitch, pose.Yaw, pose.Roll);
        }

        public void Dispose()
        {
            if (_disposed)
                return;
            if (_handle.IsAllocated)
                _handle.Free();
            _disposed = true;
        }
    }
}
