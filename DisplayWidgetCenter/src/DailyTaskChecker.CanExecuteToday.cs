/*
 * Limits a task to one run per calendar day, keeping the last run date only in memory for the life
 * of the instance.
 */
using Serilog;
using System;

namespace DisplayWidgetCenter
{
    // 用於確保系統保存上次確認的日期
    public class DailyTaskChecker
    {
        private DateTime _lastCheckedDate;
        private readonly string _taskName;

        public DailyTaskChecker(string taskName = "Unnamed Task")
        {
            _taskName = taskName;
            // Starting at yesterday makes the first CanExecuteToday call return true. Because
            // nothing is saved, a new instance runs again on the same day.
            _lastCheckedDate = DateTime.Today.AddDays(-1);
            Log.Information($"[{nameof(ColorCalibrationPage)}::{nameof(DailyTaskChecker)}]" + " LastCheckedDate: " + _lastCheckedDate.ToShortDateString());
        }

        /// <summary>
        /// 確認今日是否可以重新執行一次
        /// </summary>
        /// <returns>true 今日尚未執行過 ; false 今日已執行過</returns>
        public bool CanExecuteToday()
        {
            // Locking makes the compare-and-update one step, so when several threads call on a new
            // day, only one gets true.
            lock (this)
            {
                var today = DateTime.Today;

                // The check is strictly greater than. If the clock moves back a day, this returns
                // false until the date passes the stored one again.
                if (today > _lastCheckedDate.Date)
                {
                    Log.Information($"[{nameof(ColorCalibrationPage)}::{nameof(DailyTaskChecker)}]" + " Current Date: " + today.ToShortDateString());
                    _lastCheckedDate = today;
                    return true;
                }
                else
                {
                    Log.Information($"[{nameof(ColorCalibrationPage)}::{nameof(DailyTaskChecker)}]" + " Task already processed, bypass: " + today.ToShortDateString());
                    return false;
                }
            }
        }
    }
}
