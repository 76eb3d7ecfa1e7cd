using System;
using System.Collections.Generic;
using System.Windows;
using Serilog;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Advanced settings tab: the light bar schedule. It owns the runtime LBScheduleManager, which
    /// applies the saved slots (LightBarSchedule.json) through its TimerTrigger and
    /// MainWindow.CallFromPage, and it lets the user enable, time and pick the light bar mode of each slot.
    /// </summary>
    public partial class AdvanceSettingsPage : BasePage
    {
        /// <summary>Light bar conditions kept in the user config (stored as a number).</summary>
        [Flags]
        public enum ConditionSettings
        {
            None = 0
        }

        /// <summary>When the light bar turns itself off, kept in the user config (stored as a number).</summary>
        [Flags]
        public enum LightOffSettings
        {
            None = 0
        }

        private readonly MainWindow mainWindow;
        private readonly LBScheduleManager scheduleRunner = new LBScheduleManager();
        private List<LBScheduleManager> scheduleList = new List<LBScheduleManager>();
        private IntPtr hMonitor = IntPtr.Zero;
        private bool isTriggerInitialized;
        public ThemeStyle currentPageTheme = ThemeStyle.NONE;
        public uint currentLanguageCode = 2;

        public AdvanceSettingsPage(MainWindow mainWin) : base()
        {
            InitializeComponent();
            mainWindow = mainWin;
            LoadScheduleList();
            // The saved slots run from when the page is built; SetDdcTimersEnabled pauses and resumes them.
            ApplySchedule();
        }

        public void PagePreNavigate(IntPtr displayPtr)
        {
            hMonitor = displayPtr;
            LoadScheduleList();
        }

        /// <summary>
        /// Starts (or stops) the schedule: while enabled the slot that covers the current minute is
        /// applied and the trigger is set for the next slot's start.
        /// </summary>
        public void SetDdcTimersEnabled(bool isEnable)
        {
            if (isEnable)
            {
                ApplySchedule();
            }
            else
            {
                scheduleRunner.StopAndRemoveTriggerTime();
            }
        }

        public void SetThemeStyle()
        {
            currentPageTheme = DeviceStatus.DeviceTheme;
        }

        public void SetLanguageAndStringUI()
        {
            SetLanguageDictionary();
            currentLanguageCode = DeviceStatus.DeviceLanguageCode;
        }

        public void CloseWindow()
        {
            scheduleRunner.StopAndRemoveTriggerTime();
        }

        private void LoadScheduleList()
        {
            scheduleList = LBScheduleManager.LoadSchedule() ?? new List<LBScheduleManager>();
            ScheduleItems.ItemsSource = scheduleList;
        }

        private void ApplySchedule()
        {
            try
            {
                scheduleRunner.SyncScheduleSettingsFromPage(scheduleList, mainWindow, hMonitor);
                if (!isTriggerInitialized)
                {
                    scheduleRunner.InitialTimerTrigger();
                    isTriggerInitialized = true;
                }

                scheduleRunner.CheckSetScheduleAndMode();
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::AdvanceSettingsPage.ApplySchedule] Error: " + ex.ToString());
            }
        }

        private void SaveSchedule_Click(object sender, RoutedEventArgs e)
        {
            LBScheduleManager.SaveScheduleSettings(scheduleList);
            ApplySchedule();
        }
    }
}
