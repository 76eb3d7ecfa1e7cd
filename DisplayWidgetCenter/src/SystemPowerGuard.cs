using System;
using System.Diagnostics;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Turns power broadcasts into one Suspended and one Resumed per sleep. Both the window's
    /// WM_POWERBROADCAST and the PowerNotificationHelper callback forward every event, and a wake
    /// brings PBT_APMRESUMEAUTOMATIC and often PBT_APMRESUMESUSPEND, so repeats are dropped: a
    /// suspend while suspended, and a resume that follows another within DuplicateResumeWindowMs
    /// without a suspend between them. A resume with no suspend seen before it (one that was
    /// missed) still counts. Handlers run on the thread that forwarded the event.
    /// </summary>
    public static class SystemPowerGuard
    {
        public const int DuplicateResumeWindowMs = 8000;

        private static readonly object Gate = new object();
        private static readonly Stopwatch Clock = Stopwatch.StartNew();
        private static bool _isSuspended;
        // Clock time of the last resume, in ms; null before the first one.
        private static long? _lastResumeMs;

        public static event Action Suspended;
        public static event Action Resumed;

        public static bool IsSuspended
        {
            get { lock (Gate) return _isSuspended; }
        }

        public static void OnPowerBroadcast(int powerEvent)
        {
            Action raise = null;
            lock (Gate)
            {
                long now = Clock.ElapsedMilliseconds;
                if (powerEvent == PowerNotificationHelper.PBT_APMSUSPEND)
                {
                    if (!_isSuspended)
                    {
                        _isSuspended = true;
                        raise = Suspended;
                    }
                }
                else if (powerEvent == PowerNotificationHelper.PBT_APMRESUMEAUTOMATIC || powerEvent == PowerNotificationHelper.PBT_APMRESUMESUSPEND)
                {
                    bool repeat = !_isSuspended && _lastResumeMs.HasValue && now - _lastResumeMs.Value < DuplicateResumeWindowMs;
                    if (!repeat)
                    {
                        _isSuspended = false;
                        _lastResumeMs = now;
                        raise = Resumed;
                    }
                }
            }
            if (raise != null)
            {
                Serilog.Log.Information("[DisplayWidgetCenter::SystemPowerGuard] Power event {Event}", powerEvent);
                raise();
            }
        }

        /// <summary>
        /// How much of a grace period of graceMs, counted from the last resume, is still left: 0
        /// when there was no resume or the period is over.
        /// </summary>
        public static int ResumeGraceRemainingMs(int graceMs)
        {
            lock (Gate)
            {
                if (!_lastResumeMs.HasValue)
                    return 0;
                long left = graceMs - (Clock.ElapsedMilliseconds - _lastResumeMs.Value);
                return left > 0 ? (int)left : 0;
            }
        }
    }
}
