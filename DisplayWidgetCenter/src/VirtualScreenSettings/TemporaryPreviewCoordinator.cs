using System;
using System.Threading;
using System.Threading.Tasks;
using Serilog;

namespace DisplayWidgetCenter.VirtualScreenSettings
{
    /// <summary>
    /// Allows one temporary preview (screen layout or wallpaper) at a time, across every settings
    /// view. A started preview counts down PreviewDurationSeconds, one StateChanged per second,
    /// and then ends; while it runs the settings are disabled and a second preview is rejected.
    /// StateChanged may be raised on a timer thread.
    /// </summary>
    internal sealed class TemporaryPreviewCoordinator
    {
        internal const int PreviewDurationSeconds = 10;

        private readonly object _sync = new object();
        private readonly int _durationSeconds;
        private Timer _timer;
        private bool _isStarting;
        private int? _remainingSeconds;
        private TemporaryPreviewType? _activePreviewType;

        public TemporaryPreviewCoordinator() : this(PreviewDurationSeconds)
        {
        }

        internal TemporaryPreviewCoordinator(int durationSeconds)
        {
            _durationSeconds = durationSeconds;
        }

        public event Action StateChanged;

        public bool IsActive
        {
            get
            {
                lock (_sync)
                {
                    return _isStarting || _activePreviewType.HasValue;
                }
            }
        }

        public int? RemainingSeconds
        {
            get
            {
                lock (_sync)
                {
                    return _remainingSeconds;
                }
            }
        }

        public TemporaryPreviewType? ActivePreviewType
        {
            get
            {
                lock (_sync)
                {
                    return _activePreviewType;
                }
            }
        }

        public Task<bool> TryStartScreenPreviewAsync(Func<Task<bool>> startPreview)
        {
            return TryStartAsync(TemporaryPreviewType.Screen, startPreview);
        }

        public Task<bool> TryStartWallpaperPreviewAsync(Func<Task<bool>> startPreview)
        {
            return TryStartAsync(TemporaryPreviewType.Wallpaper, startPreview);
        }

        /// <summary>
        /// Rejected (false) while another preview starts or runs. The countdown begins only when
        /// startPreview reports true; false or an exception leaves no preview running (the
        /// exception reaches the caller).
        /// </summary>
        private async Task<bool> TryStartAsync(TemporaryPreviewType type, Func<Task<bool>> startPreview)
        {
            if (startPreview == null)
            {
                throw new ArgumentNullException(nameof(startPreview));
            }

            lock (_sync)
            {
                if (_isStarting || _activePreviewType.HasValue)
                {
                    return false;
                }

                _isStarting = true;
            }

            RaiseStateChanged();
            var started = false;
            try
            {
                started = await startPreview();
            }
            finally
            {
                lock (_sync)
                {
                    _isStarting = false;
                    if (started)
                    {
                        _activePreviewType = type;
                        _remainingSeconds = _durationSeconds;
                        _timer = new Timer(OnTick, null, 1000, 1000);
                    }
                }

                RaiseStateChanged();
            }

            Log.Information("[TemporaryPreviewCoordinator] " + type + " preview " + (started ? "started." : "not started."));
            return started;
        }

        private void OnTick(object state)
        {
            lock (_sync)
            {
                if (!_remainingSeconds.HasValue)
                {
                    return;
                }

                _remainingSeconds--;
                if (_remainingSeconds <= 0)
                {
                    _timer?.Dispose();
                    _timer = null;
                    _remainingSeconds = null;
                    _activePreviewType = null;
                }
            }

            RaiseStateChanged();
        }

        private void RaiseStateChanged()
        {
            try
            {
                StateChanged?.Invoke();
            }
            catch (Exception ex)
            {
                Log.Warning("[TemporaryPreviewCoordinator] StateChanged handler failed: " + ex);
            }
        }
    }

    /// <summary>
    /// The one coordinator every settings view model shares, so a preview started in one view
    /// locks the others too.
    /// </summary>
    internal static class TemporaryPreviewCoordinatorProvider
    {
        public static TemporaryPreviewCoordinator Shared { get; } = new TemporaryPreviewCoordinator();
    }
}
