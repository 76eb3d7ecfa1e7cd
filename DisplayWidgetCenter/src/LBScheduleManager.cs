/*
 * Holds the light-bar schedule, with each instance serving two roles. As one schedule entry, its
 * public properties are what System.Text.Json writes to and reads from LightBarSchedule.json. As
 * the runtime manager, it applies entries. Static methods load and save the entry list, creating
 * ten blank entries when the file is missing or holds null. At run time
 * SyncScheduleSettingsFromPage hands over the list, window and monitor handle, InitialTimerTrigger
 * hooks a TimerTrigger, and CheckSetScheduleAndMode applies the entry covering the current minute
 * and arms the trigger for the next start; the trigger's firing calls it again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Windows.Threading;

namespace DisplayWidgetCenter
{
    public class LBScheduleManager
    {
        /// <summary>
        /// Every instance, including each entry deserialized from the file, builds its own VCPAPI,
        /// list and DispatcherTimer through these initializers.
        /// </summary>
        private VCPAPI vcpAPI = new VCPAPI();
        private IntPtr hMonitor = IntPtr.Zero;

        public int ScheduleID { get; set; }
        public string ScheduleName { get; set; }
        public SplendidGroup ModeName { get; set; }
        public int ModeIndex { get; set; }
        public int StartIndex { get; set; }
        public int EndIndex { get; set; }
        /// <summary>
        /// StartTime and EndTime are minutes since midnight; an entry covers StartTime up to but
        /// not including EndTime.
        /// </summary>
        public int StartTime { get; set; }
        public int EndTime { get; set; }
        public bool IsScheduleEnable { get; set; }
        public string GridBackground { get; set; }

        /// <summary>
        /// The entries being checked, set by SyncScheduleSettingsFromPage. Being private, it is not
        /// written to JSON.
        /// </summary>
        private List<LBScheduleManager> userScheduleList = new List<LBScheduleManager>();
        /// <summary>
        /// A public field, so System.Text.Json leaves it out of the schedule file under the default
        /// options used here.
        /// </summary>
        public DispatcherTimer ScheduleCheckTimer = new DispatcherTimer();

        /// <summary>
        /// True once a trigger time has been set, so StopAndRemoveTriggerTime only calls into
        /// TimerTrigger when there is something to remove.
        /// </summary>
        private bool isSetTrigger = false;
        private MainWindow mainWindow;
        private TimerTrigger timerTrigger;

        /// <summary>
        /// Set to true when CreateScheduleFile writes the default file and reset at the start of
        /// each LoadSchedule, so after a load it tells whether that load created the file.
        /// </summary>
        public static bool IsFirstTimeCreateLBScheduleJsonFile = false;

        /// <summary>
        /// Parameterless constructor that System.Text.Json uses to build each entry it reads.
        /// </summary>
        public LBScheduleManager()
        {
        }

        public LBScheduleManager(int scheduleID, string scheduleName, SplendidGroup modeName, int modeIndex, int startIndex,
        int endIndex, int startTime, int endTime, bool isScheduleEnable, string gridBackground)
        {
            ScheduleID = scheduleID;
            ScheduleName = scheduleName;
            ModeName = modeName;
            ModeIndex = modeIndex;
            StartIndex = startIndex;
            EndIndex = endIndex;
            StartTime = startTime;
            EndTime = endTime;
            IsScheduleEnable = isScheduleEnable;
            GridBackground = gridBackground;
        }

        /// <summary>
        /// Resolves the schedule file under CommonPathProvider.DWCInProgramDataFolderPath's
        /// UserConfig folder, creating the folder if needed. When that file is absent but one
        /// exists under the working directory's UserConfig folder, it copies that one over first.
        /// It returns the first path even if no file exists there or the copy failed.
        /// </summary>
        private static string GetScheduleFilePath()
        {
            string currentDirectory = System.IO.Directory.GetCurrentDirectory();
            string userConfigFolderPath2 = Path.Combine(currentDirectory, "UserConfig");
            string scheduleLBFilePath2 = Path.Combine(userConfigFolderPath2, "LightBarSchedule.json");

            string userConfigFolderPath = Path.Combine(CommonPathProvider.DWCInProgramDataFolderPath, "UserConfig");
            string scheduleLBFilePath = Path.Combine(userConfigFolderPath, "LightBarSchedule.json");

            if (!Directory.Exists(userConfigFolderPath))
            {
                try
                {
                    Directory.CreateDirectory(userConfigFolderPath);
                }
                catch (Exception ex)
                {
                    Serilog.Log.Error("[DisplayWidgetCenter::GetScheduleFilePath] CreateDirectory Error: " + ex.ToString());
                }
            }
            
            // An existing file here wins; the working-directory file is only consulted when this
            // one is missing.
            if (File.Exists(scheduleLBFilePath)) 
                return scheduleLBFilePath;

            if (File.Exists(scheduleLBFilePath2))
            {
                try
                {
                    File.Copy(scheduleLBFilePath2, scheduleLBFilePath, true);
                }
                catch (Exception ex)
                {
                    Serilog.Log.Error("[DisplayWidgetCenter::GetScheduleFilePath] Copy Error: " + ex.ToString());
                }
            }

            return scheduleLBFilePath;
        }

        /// <summary>
        /// Writes ten disabled entries with IDs 1 to 10, no name, mode None, all times 0 and an
        /// opaque black background, then flags the first-time creation. LoadSchedule ignores the
        /// returned list and rereads the file.
        /// </summary>
        private static List<LBScheduleManager> CreateScheduleFile()
        {
            List<LBScheduleManager> scheduleList = new List<LBScheduleManager>
            {
                new LBScheduleManager(1, "", SplendidGroup.None, 0, 0, 0, 0, 0, false, "#FF000000"),
                new LBScheduleManager(2, "", SplendidGroup.None, 0, 0, 0, 0, 0, false, "#FF000000"),
                new LBScheduleManager(3, "", SplendidGroup.None, 0, 0, 0, 0, 0, false, "#FF000000"),
                new LBScheduleManager(4, "", SplendidGroup.None, 0, 0, 0, 0, 0, false, "#FF000000"),
                new LBScheduleManager(5, "", SplendidGroup.None, 0, 0, 0, 0, 0, false, "#FF000000"),
                new LBScheduleManager(6, "", SplendidGroup.None, 0, 0, 0, 0, 0, false, "#FF000000"),
                new LBScheduleManager(7, "", SplendidGroup.None, 0, 0, 0, 0, 0, false, "#FF000000"),
                new LBScheduleManager(8, "", SplendidGroup.None, 0, 0, 0, 0, 0, false, "#FF000000"),
                new LBScheduleManager(9, "", SplendidGroup.None, 0, 0, 0, 0, 0, false, "#FF000000"),
                new LBScheduleManager(10, "", SplendidGroup.None, 0, 0, 0, 0, 0, false, "#FF000000")
            };

            // The flag is raised before saving, so it is set even if the write fails.
            IsFirstTimeCreateLBScheduleJsonFile = true;
            SaveScheduleSettings(scheduleList);

            return scheduleList;
        }

        /// <summary>
        /// Returns the saved entries, creating the default file when it is missing or holds the
        /// JSON literal null. Any read or parse error is logged and yields an empty list, which
        /// makes CheckSetScheduleAndMode return at once.
        /// </summary>
        public static List<LBScheduleManager> LoadSchedule()
        {
            List<LBScheduleManager> scheduleList = new List<LBScheduleManager>();

            try
            {
                string scheduleFilePath = GetScheduleFilePath();
                // Reset after resolving the path, so the flag only turns true if this call creates
                // the file below.
                IsFirstTimeCreateLBScheduleJsonFile = false;

                if (!File.Exists(scheduleFilePath))
                {
                    CreateScheduleFile();
                }

                string jsonContent = File.ReadAllText(scheduleFilePath);

                // Serializing a null list writes the text null, which would deserialize to a null
                // list; such a file is replaced by the defaults and reread.
                if(jsonContent == "null")
                {
                    if (File.Exists(scheduleFilePath))
                    {
                        File.Delete(scheduleFilePath);
                    }
                    CreateScheduleFile();
                    jsonContent = File.ReadAllText(scheduleFilePath);
                }

                // Parse errors jump to the catch, leaving scheduleList as the empty list created
                // above.
                scheduleList = System.Text.Json.JsonSerializer.Deserialize<List<LBScheduleManager>>(jsonContent);
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::LoadSchedule] Error: " + ex.ToString());
            }

            return scheduleList;
        }

        /// <summary>
        /// Overwrites the whole file with the given list; on failure the error is only logged.
        /// </summary>
        public static void SaveScheduleSettings(List<LBScheduleManager> scheduleList)
        {
            string scheduleFilePath = GetScheduleFilePath();

            try
            {
                string jsonContent = System.Text.Json.JsonSerializer.Serialize(scheduleList);
                File.WriteAllText(scheduleFilePath, jsonContent);
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::SaveScheduleSettings] Error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Stores references, not copies, so later changes the caller makes to the list are seen by
        /// the next check. It must run before CheckSetScheduleAndMode can apply a mode, since
        /// SetLightBarMode uses mainWindow.
        /// </summary>
        public void SyncScheduleSettingsFromPage(List<LBScheduleManager> userscheduleList, MainWindow mainWin, IntPtr ptr)
        {
            mainWindow = mainWin;
            hMonitor = ptr;
            userScheduleList = userscheduleList;
        }

        /// <summary>
        /// Creates a fresh TimerTrigger and subscribes before initializing it. It must run before
        /// CheckSetScheduleAndMode, which arms this trigger.
        /// </summary>
        public void InitialTimerTrigger()
        {
            timerTrigger = new TimerTrigger();
            timerTrigger.Triggered += OnTimerTriggered;
            timerTrigger.TimerInitial();
        }

        private void SetTriggerTime(int targetTime)
        {
            isSetTrigger = true;
            timerTrigger.SetTriggerTime(targetTime);
        }

        public void StopAndRemoveTriggerTime()
        {
            if (isSetTrigger)
            {
                timerTrigger.StopAndRemoveTriggerTime();
                isSetTrigger = false;
                Serilog.Log.Information("[DisplayWidgetCenter::StopAndRemoveTriggerTime] Stop And Remove TriggerTime !!");
            }
        }

        private void OnTimerTriggered(object sender, EventArgs e)
        {
            // Triggered When Current Time = Target Set Time
            CheckSetScheduleAndMode();
        }

        /// <summary>
        /// Applies the mode of the entry covering the current minute, then arms the trigger for the
        /// nearest later start. When no enabled entry starts later today, it arms a trigger six
        /// hours ahead so the check recurs. An exception anywhere, such as a missing window or
        /// trigger, is logged and ends this pass.
        /// </summary>
        public void CheckSetScheduleAndMode()
        {
            try
            {
                // With no entries, nothing is applied and no trigger is armed, so checks stop
                // until something calls this method again.
                if (userScheduleList.Count == 0)
                    return;

                DateTime localTime = DateTime.Now;
                TimeSpan localTimeOfDay = localTime.TimeOfDay;
                // Minutes since midnight: at 13:45 this is 13 * 60 + 45 = 825.
                int currentTime = DateTime.Now.Hour * 60 + DateTime.Now.Minute;
                Serilog.Log.Debug("[DisplayWidgetCenter::CheckSetScheduleAndMode] currentTime: " + TimeToValueString((int)localTimeOfDay.TotalMinutes));

                LBScheduleManager setSchedule = FindInWhichSchedule(userScheduleList, currentTime);
                if (setSchedule != null)
                {
                    SetLightBarMode(setSchedule.ModeName);
                    Serilog.Log.Information("[DisplayWidgetCenter::CheckSetScheduleAndMode] Set LightBarMode: " + setSchedule.ModeName.ToString());
                }

                int closestNextScheduleTime = FindClosestStartTime(userScheduleList, currentTime); // chose next schedule time
                // Any start found is later than currentTime, which is at least 0, so 0 only means
                // no later start was found.
                if(closestNextScheduleTime != 0)
                {
                    StopAndRemoveTriggerTime();
                    SetTriggerTime(closestNextScheduleTime);
                    Serilog.Log.Information("[DisplayWidgetCenter::CheckSetScheduleAndMode] Set Next TriggerTime: " + TimeToValueString(closestNextScheduleTime));
                }
                else // cannot find next schedule time, set temp trigger time 6hr
                {
                    // Six hours ahead on the same minute scale: at 09:15 this gives 15 * 60 + 15 =
                    // 915.
                    int newTime = (DateTime.Now.Hour + 6) * 60 + DateTime.Now.Minute;
                    SetTriggerTime(newTime);
                    Serilog.Log.Information("[DisplayWidgetCenter::CheckSetScheduleAndMode] Set Temp TriggerTime: " + TimeToValueString(newTime));
                }
            }
            catch(Exception ex)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::CheckSetScheduleAndMode] Error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Returns the first enabled entry, in list order, whose half-open range [StartTime,
        /// EndTime) contains the minute. With StartTime 480 and EndTime 600 it matches 480 through
        /// 599, that is 08:00 to 09:59, but not 600. An entry whose EndTime is not after its
        /// StartTime matches no minute, so ranges do not wrap past midnight.
        /// </summary>
        private LBScheduleManager FindInWhichSchedule(List<LBScheduleManager> scheduleList, int currentSpan)// Span: hour x 60 + minute
        {
            try
            {
                foreach (var scheduleSetting in scheduleList)
                {
                    if (scheduleSetting.IsScheduleEnable)
                    {
                        if (scheduleSetting.StartTime <= currentSpan && currentSpan <= (scheduleSetting.EndTime - 1))
                        {
                            Serilog.Log.Information("[DisplayWidgetCenter::FindInWhichSchedule] ScheduleID: " + scheduleSetting.ScheduleID.ToString());
                            Serilog.Log.Information("[DisplayWidgetCenter::FindInWhichSchedule] ModeName: " + scheduleSetting.ModeName.ToString());
                            Serilog.Log.Information("[DisplayWidgetCenter::FindInWhichSchedule] StartTime: " + TimeToValueString(scheduleSetting.StartTime) + " EndTime: " + TimeToValueString(scheduleSetting.EndTime - 1));
                            return scheduleSetting;
                        }
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::FindClosestStartTime] Error: " + ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// Returns the earliest StartTime among enabled entries that start strictly after the given
        /// minute, or 0 when none does. At minute 600 with starts 480, 720 and 900, 480 is skipped
        /// as already past and 720 wins with a difference of 120.
        /// </summary>
        private int FindClosestStartTime(List<LBScheduleManager> scheduleList, int currentSpan)
        {
            try
            {
                // For starts below 1440, any qualifying difference is at most 1439, under this
                // bound, so the first one found always replaces it.
                int closestDifference = 1440; // at max 24 hr
                int closestStartTime = 0;

                foreach (var scheduleSetting in scheduleList)
                {
                    if (scheduleSetting.IsScheduleEnable) // only check enable item
                    {
                        if (scheduleSetting.StartTime > currentSpan) // only check as day goes
                        {
                            int timeDifference = Math.Abs(scheduleSetting.StartTime - currentSpan);
                            if (timeDifference <= closestDifference)
                            {
                                closestDifference = timeDifference;
                                closestStartTime = scheduleSetting.StartTime;
                            }
                        }
                    }
                }
                Serilog.Log.Debug("[DisplayWidgetCenter::FindClosestStartTime] closestStartTime: " + TimeToValueString(closestStartTime) + " diff: " + TimeToValueString(closestDifference));
                return closestStartTime;
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::FindClosestStartTime] Error: " + ex.ToString());
                return 0;
            }
        }

        /// <summary>
        /// Formats minutes since midnight as HH:mm, so 825 gives 13:45.
        /// </summary>
        private string TimeToValueString(int time)
        {
            int hours = time / 60;
            int minutes = time % 60;
            return hours.ToString("00") + ":" + minutes.ToString("00");
        }

        /// <summary>
        /// Every listed light-bar mode makes the same CallFromPage call with the enum's numeric
        /// value; None and any other value do nothing.
        /// </summary>
        private void SetLightBarMode(SplendidGroup mode)
        {
            switch (mode)
            {
                case SplendidGroup.LBReading:
                    mainWindow.CallFromPage(MainWindow.ControlBehavior.AppSync, MainWindow.ControlBehavior.LightBar, (uint)mode, 0, "", "", true, false);
                    break;
                case SplendidGroup.LBGaming:
                    mainWindow.CallFromPage(MainWindow.ControlBehavior.AppSync, MainWindow.ControlBehavior.LightBar, (uint)mode, 0, "", "", true, false);
                    break;
                case SplendidGroup.LBNightView:
                    mainWindow.CallFromPage(MainWindow.ControlBehavior.AppSync, MainWindow.ControlBehavior.LightBar, (uint)mode, 0, "", "", true, false);
                    break;
                case SplendidGroup.LBMovie:
                    mainWindow.CallFromPage(MainWindow.ControlBehavior.AppSync, MainWindow.ControlBehavior.LightBar, (uint)mode, 0, "", "", true, false);
                    break;
                case SplendidGroup.LBMusic:
                    mainWindow.CallFromPage(MainWindow.ControlBehavior.AppSync, MainWindow.ControlBehavior.LightBar, (uint)mode, 0, "", "", true, false);
                    break;
                case SplendidGroup.LBUser1:
                    mainWindow.CallFromPage(MainWindow.ControlBehavior.AppSync, MainWindow.ControlBehavior.LightBar, (uint)mode, 0, "", "", true, false);
                    break;
                case SplendidGroup.LBUser2:
                    mainWindow.CallFromPage(MainWindow.ControlBehavior.AppSync, MainWindow.ControlBehavior.LightBar, (uint)mode, 0, "", "", true, false);
                    break;
                case SplendidGroup.LBON:
                    mainWindow.CallFromPage(MainWindow.ControlBehavior.AppSync, MainWindow.ControlBehavior.LightBar, (uint)mode, 0, "", "", true, false);
                    break;
                case SplendidGroup.LBOFF:
                    mainWindow.CallFromPage(MainWindow.ControlBehavior.AppSync, MainWindow.ControlBehavior.LightBar, (uint)mode, 0, "", "", true, false);
                    break;
                default:
                    break;
            }
        }
    }
}
