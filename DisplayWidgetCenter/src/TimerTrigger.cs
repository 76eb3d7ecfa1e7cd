/*
 * Raises Triggered once at a given minute of the current day, using a one-shot
 * System.Timers.Timer. TimerInitial must run before SetTriggerTime or StopAndRemoveTriggerTime,
 * because both use the timer it creates. The field is static, so all instances share the most
 * recently created timer.
 */
using System;
using System.Timers;

namespace DisplayWidgetCenter
{
    public class TimerTrigger
    {
        private static System.Timers.Timer timer;
        public event EventHandler Triggered;
        public void TimerInitial()
        {
            timer = new System.Timers.Timer();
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
            Serilog.Log.Information($"[DisplayWidgetCenter::StopAndRemoveTriggerTime] Timer stopped and trigger time removed !!");
        }

        public void SetTriggerTime(int targetTime)
        {
            int currentTimeInMinutes = GetCurrentTimeInMinutes();
            int differenceInMinutes = targetTime - currentTimeInMinutes;

            if (differenceInMinutes <= 0)
            {
                Serilog.Log.Information($"[DisplayWidgetCenter::SetTriggerTime] Invalid target time !!");
                return;
            }

            // Fires one second after the target minute starts; for example, a target of 600 at
            // 9:45 (585) gives 15 minutes, or 901000 ms.
            timer.Interval = differenceInMinutes * 60 * 1000 + 1000;
            timer.Start();
        }

        private static int GetCurrentTimeInMinutes()
        {
            return (DateTime.Now.Hour * 60) + DateTime.Now.Minute;
        }
    }
}
