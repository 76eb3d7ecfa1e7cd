/*
 * Raises Triggered once, at a chosen minute of the current day. TimerInitial must run before the
 * other methods. The timer field is static, so all instances share one timer and each TimerInitial
 * replaces it. Triggered fires on a thread-pool thread.
 */
using System;
using System.Timers;
using Serilog;

namespace DisplayWidgetCenter
{
    public class TimerTrigger
    {
        private static System.Timers.Timer timer;

        public event EventHandler Triggered;

        public void TimerInitial()
        {
            timer = new System.Timers.Timer();
            // One-shot: after firing, the timer stays stopped until SetTriggerTime starts it
            // again.
            timer.AutoReset = false;
            timer.Elapsed += Timer_Elapsed;
        }

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            Triggered?.Invoke(this, EventArgs.Empty);
        }
        public void StopAndRemoveTriggerTime()
        {
            timer.Stop();

            Log.Information("[DisplayWidgetCenter::StopAndRemoveTriggerTime] Timer stopped and trigger time removed !!");
        }
        public void SetTriggerTime(int targetTime)
        {
            int currentTime = GetCurrentTimeInMinutes();
            int timerIntervalMinutes = targetTime - currentTime;

            if (timerIntervalMinutes <= 0)
            {
                Log.Information("[DisplayWidgetCenter::SetTriggerTime] Invalid target time !!");
                return;
            }

            // Times are minutes since midnight: at 13:05 the current time is 785, and a target of
            // 800 gives 15 minutes, or 901000 ms.
            timer.Interval = timerIntervalMinutes * 60 * 1000 + 1000;
            timer.Start();
        }

        private static int GetCurrentTimeInMinutes()
        {
            return DateTime.Now.Hour * 60 + DateTime.Now.Minute;
        }
    }
}
