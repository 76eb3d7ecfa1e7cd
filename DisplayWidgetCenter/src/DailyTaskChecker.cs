/*
 * Limits a task to once per local calendar day. CanExecuteToday returns true on the first call of
 * each new date, records that date, and returns false for later calls the same day. Because of
 * lock(this), only one concurrent caller per day gets true.
 */
using Serilog;
using System;

namespace DisplayWidgetCenter
{
    public class DailyTaskChecker
    {
        private DateTime _lastCheckedDate;
        private readonly string _taskName;

        public DailyTaskChecker(string taskName = "Unnamed Task")
        {
            _taskName = taskName;
            // Backdated to yesterday so the very first call returns true.
            _lastCheckedDate = DateTime.Today.AddDays(-1);
            Log.Information("[ColorCalibrationPage::DailyTaskChecker] LastCheckedDate: " + _lastCheckedDate.ToShortDateString());
        }

        public bool CanExecuteToday()
        {
            lock (this)
            {
                DateTime currentDate = DateTime.Today;
                // If the clock moves backwards, this stays false until the date passes the
                // recorded one again.
                if (currentDate > _lastCheckedDate.Date)
                {
                    Log.Information("[ColorCalibrationPage::DailyTaskChecker] Current Date: " + currentDate.ToShortDateString());
                    _lastCheckedDate = currentDate;
                    return true;
                }
                else
                {
                    Log.Information("[ColorCalibrationPage::DailyTaskChecker] Task already processed, bypass: " + currentDate.ToShortDateString());
                    return false;
                }
            }
        }
    }
}
