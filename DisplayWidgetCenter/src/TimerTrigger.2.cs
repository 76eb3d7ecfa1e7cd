/*
 * Raises Triggered once, at a chosen minute later on the same day, using a one-shot
 * System.Timers.Timer. TimerInitial must run before SetTriggerTime or StopAndRemoveTriggerTime,
 * because both use the timer it creates. The timer field is static, so all instances share one
 * timer, and the most recent TimerInitial replaces it for everyone.
 */
using Serilog;
using System;
using System.Security.Policy;
using System.Threading;

namespace DisplayWidgetCenter
{
    public class TimerTrigger
    {
        public event EventHandler Triggered;

        /// <summary>
        /// Shared across instances. Only the instance that last called TimerInitial has its
        /// Timer_Elapsed attached to the current timer.
        /// </summary>
        private static System.Timers.Timer timer;

        public void TimerInitial()
        {
            // Initialize a Timer
            timer = new System.Timers.Timer();
            // With AutoReset off, the timer fires once per Start, and SetTriggerTime must be
            // called again to re-arm it.
            timer.AutoReset = false; //一次性的

            // Set Timer Event Handler
            timer.Elapsed += new System.Timers.ElapsedEventHandler(Timer_Elapsed);
        }

        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Without a SynchronizingObject, System.Timers.Timer raises Elapsed on a thread-pool
            // thread, so Triggered handlers run there too.
            Triggered?.Invoke(this, EventArgs.Empty);
        }

        
        //Stop the timer
        public void StopAndRemoveTriggerTime()
        {
            // Throws if TimerInitial was never called.
            timer.Stop();
            Log.Information("[DisplayWidgetCenter::StopAndRemoveTriggerTime] Timer stopped and trigger time removed !!");
        }

        //per min
        public void SetTriggerTime(int targetTime)
        {
            // targetTime is in minutes since local midnight, for example 14:30 is 870. A target at
            // or before the current minute, including any time tomorrow, is logged and ignored.
            int currentTime = GetCurrentTimeInMinutes();
            int minutesUntilTarget =  targetTime - currentTime;

            if (minutesUntilTarget <= 0)
            {
                Log.Information($"[DisplayWidgetCenter::SetTriggerTime] Invalid target time !!");
                return;
            }

            // Current seconds are dropped, so the extra second keeps the timer from firing before
            // the target minute starts. For example, at 14:10:45 with target 870, the interval is
            // 20×60000+1000 = 1,201,000 ms, and the timer fires at 14:30:46.
            timer.Interval = (minutesUntilTarget * 60 * 1000)+1000; // forward 1 sec for the buffer
            timer.Start();
        }

        private static int GetCurrentTimeInMinutes()
        {
            DateTime now = DateTime.Now;
            // Uses local time, so both the target and the current time are local minutes of the
            // day.
            return (now.Hour * 60 + now.Minute);
        }
    }
}
