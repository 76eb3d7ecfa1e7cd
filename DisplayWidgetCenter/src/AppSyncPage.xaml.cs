using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using DisplayWidget.AIGameVisual;
using Microsoft.Win32;
using Serilog;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// App sync and AI visual. The page lists the programs of the app sync list, where a program is
    /// added (its exe), given a picture mode or a saved profile, and removed; behind it it owns
    /// AppSyncChecker's timer (foreground program → picture mode or saved profile), creates the AI
    /// engine (AIEngineManager), asks it for a result every second while AI visual is on and passes
    /// each result to AISwitchHelper, which switches the mode, and shows AiScoreWindow. GameVisualPage
    /// drives it through MainWindow.CallFromPage (GetTaskFromMainWindow).
    /// </summary>
    public partial class AppSyncPage : BasePage
    {
        public enum TweakerMode
        {
            AiEngineRestart,
            AiEngineDispose,
            EngineUpdate
        }

        /// <summary>True while the app sync list, or the AI engine, switches the picture mode.</summary>
        public bool isCheckByTweaker = false;
        public bool isCheckByAiEngine = false;

        private readonly MainWindow mainWindow;
        private readonly AppSyncChecker appSyncChecker = new AppSyncChecker();
        private readonly AIEngineManager aiEngineManager = new AIEngineManager();
        private readonly AISwitchHelper aiSwitchHelper = new AISwitchHelper();
        private readonly List<AISwitchHelper.EMA> emaList;
        private readonly DispatcherTimer aiCaptureTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
        private List<AppSyncHelper> appSyncList = new List<AppSyncHelper>();
        private AiScoreWindow aiScoreWindow;
        private bool isDdcTimersEnabled = true;

        /// <summary>What a listed program can take: a picture mode (None for none) or a saved profile ("" for none).</summary>
        public List<SplendidGroup> Modes { get; } = Enum.GetValues(typeof(SplendidGroup)).Cast<SplendidGroup>().Distinct().ToList();
        public List<string> ProfileNames { get; private set; } = new List<string>();

        public AppSyncPage(MainWindow mainWindow)
        {
            InitializeComponent();
            this.mainWindow = mainWindow;
            emaList = aiSwitchHelper.InitialEMAListToDefault();
            aiSwitchHelper.SyncAiModeEnableSettings(AISwitchHelper.LoadAiVisualModeSettings());
            appSyncChecker.AppSyncProcedureInitial();
            appSyncChecker.LoadGameList();
            aiCaptureTimer.Tick += AiCaptureTimer_Tick;
            SetLanguageAndStringUI();
            SetThemeStyle();
            // With app sync on and a monitor present, that monitor's list is loaded and the checker
            // started as the page is built.
            if (UserVariables.UIsEnableAppSync && MainWindow.PresentMonitor.ptr != IntPtr.Zero)
                PagePreNavigate(MainWindow.PresentMonitor.ptr);
        }

        /// <summary>Points the checker and the AI switch at the monitor now shown.</summary>
        public void SyncHandler(IntPtr ptr)
        {
            aiSwitchHelper.SyncTargetMonitorHandler(ptr);
            appSyncChecker.SyncCheckerSettingsFromAppSyncPage(appSyncList, mainWindow, ptr, DeviceStatus.Series);
        }

        /// <summary>Loads the monitor's app list, then starts or stops app sync as the user set it.</summary>
        public void PagePreNavigate(IntPtr ptr)
        {
            appSyncList = AppSyncHelper.LoadAppSync(Utils.ExtractAndCleanString(DeviceStatus.DeviceName), MainWindow.PresentMonitor.serialnumber) ?? new List<AppSyncHelper>();
            ShowAppList();
            SyncHandler(ptr);
            isCheckByTweaker = UserVariables.UIsEnableAppSync;
            StartOrStopTimers();
        }

        /// <summary>Lists the filled slots (slot 0 is the fixed "None" row) and the model's saved profiles.</summary>
        private void ShowAppList()
        {
            ProfileNames = new[] { "" }.Concat(ProfileNamesHelper.LoadProfileNames(Utils.ExtractAndCleanString(DeviceStatus.DeviceName))).ToList();
            AppList.ItemsSource = appSyncList.Where(app => app != null && app.AppSetID > 0 && !string.IsNullOrEmpty(app.AppExeName)).ToList();
        }

        /// <summary>Saves the list for this monitor and hands it to the checker.</summary>
        private void SaveAppList()
        {
            AppSyncHelper.SaveAppSyncSettings(appSyncList, Utils.ExtractAndCleanString(DeviceStatus.DeviceName), MainWindow.PresentMonitor.serialnumber);
            SyncHandler(MainWindow.PresentMonitor.ptr);
        }

        /// <summary>Takes a program's exe into the first free slot, with no mode or profile yet.</summary>
        private void AddApp_Click(object sender, RoutedEventArgs e)
        {
            AppSyncHelper slot = appSyncList.FirstOrDefault(app => app != null && app.AppSetID > 0 && string.IsNullOrEmpty(app.AppExeName));
            if (slot == null)
                return;
            var openFileDialog = new OpenFileDialog { Filter = "Programs (*.exe)|*.exe" };
            if (openFileDialog.ShowDialog() != true)
                return;

            // The checker matches the foreground program by its file name without extension.
            string description = FileVersionInfo.GetVersionInfo(openFileDialog.FileName).FileDescription;
            slot.AppExeName = Path.GetFileNameWithoutExtension(openFileDialog.FileName);
            slot.AppExePath = openFileDialog.FileName;
            slot.AppName = string.IsNullOrWhiteSpace(description) ? slot.AppExeName : description;
            SaveAppList();
            ShowAppList();
        }

        private void RemoveApp_Click(object sender, RoutedEventArgs e)
        {
            if (!(AppList.SelectedItem is AppSyncHelper app))
                return;

            app.AppName = app.AppExeName = app.AppExePath = app.SavedProfileName = "";
            app.ModeName = SplendidGroup.None;
            SaveAppList();
            ShowAppList();
        }

        /// <summary>A row's mode or profile was changed by the user (the binding has already set it).</summary>
        private void AppSetting_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count > 0 && e.AddedItems.Count > 0)
                SaveAppList();
        }

        /// <summary>
        /// Commands from GameVisualPage. "SetAiVisualOnOff": 4 and 8 start AI visual, 5 stops it,
        /// 10 disposes the engine, 11 restarts it, 12 shows the score window as the user set it, 13
        /// (a line without AI visual) stops everything. "SetAIScoreWindowSettings" shows or hides
        /// the score window; "SyncAiModeSettings" reloads the modes the user let AI choose.
        /// </summary>
        public void GetTaskFromMainWindow(uint uData1, string sData1, bool bData1)
        {
            try
            {
                switch (sData1)
                {
                    case "SyncAiModeSettings":
                        List<AISwitchHelper> modeSettings = AISwitchHelper.LoadAiVisualModeSettings();
                        aiSwitchHelper.SyncAiModeEnableSettings(modeSettings);
                        aiScoreWindow?.SyncModeEnableSettings(modeSettings);
                        break;
                    case "SetAIScoreWindowSettings":
                        SetAIScoreWindow(bData1 && isCheckByAiEngine);
                        break;
                    case "SetAiVisualOnOff":
                        switch (uData1)
                        {
                            case 4:
                            case 8:
                                StartAiVisual();
                                break;
                            case 5:
                                StopAiVisual();
                                break;
                            case 10:
                                StopAiVisual();
                                aiEngineManager.CaptureDispose();
                                break;
                            case 11:
                                RestartAiEngine();
                                break;
                            case 12:
                                SetAIScoreWindow(UserVariables.UIsAIScoreWindowShow && isCheckByAiEngine);
                                break;
                            case 13:
                                StopAiVisual();
                                aiEngineManager.CaptureDispose();
                                break;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::AppSyncPage.GetTaskFromMainWindow] Error: " + ex.ToString());
            }
        }

        private void StartAiVisual()
        {
            if (aiEngineManager.GameVisualEngine == null && !RestartAiEngine())
            {
                return;
            }
            isCheckByAiEngine = true;
            aiSwitchHelper.ResetPreviousMode();
            StartOrStopTimers();
            SetAIScoreWindow(UserVariables.UIsAIScoreWindowShow);
        }

        private void StopAiVisual()
        {
            isCheckByAiEngine = false;
            aiCaptureTimer.Stop();
            SetAIScoreWindow(false);
            aiSwitchHelper.ResetPreviousMode();
        }

        /// <summary>
        /// Builds a new engine; GameVisualPage's AI button is enabled once it connects and disabled
        /// when it can't be built.
        /// </summary>
        private bool RestartAiEngine()
        {
            aiEngineManager.CaptureDispose();
            bool isReady = aiEngineManager.AiEngineInitial(Dispatcher);
            if (isReady)
            {
                aiEngineManager.SetCaptureMonitorIndex(DisplayVariables.ScreenIdx, DisplayVariables.ScreenInfo?.DeviceName);
                aiEngineManager.GameVisualEngine.OnInference += GameVisualEngine_OnInference;
                aiEngineManager.GameVisualEngine.PropertyChanged += GameVisualEngine_PropertyChanged;
            }
            else
            {
                mainWindow.CallFromPage(MainWindow.ControlBehavior.AppSync, MainWindow.ControlBehavior.GameVisual, 0u, 0u, "SetAiVisaulDisable", "", false, false);
            }
            return isReady;
        }

        private void GameVisualEngine_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(AIGameVisual.IsConnected) && aiEngineManager.GameVisualEngine?.IsConnected == true)
            {
                mainWindow.CallFromPage(MainWindow.ControlBehavior.AppSync, MainWindow.ControlBehavior.GameVisual, 0u, 0u, "SetAiVisaulEnable", "", true, false);
            }
        }

        /// <summary>A program of the game list in front takes its mode; otherwise the engine is asked.</summary>
        private void AiCaptureTimer_Tick(object sender, EventArgs e)
        {
            Task.Run(() =>
            {
                appSyncChecker.CheckGameSyncStatus();
                if (!appSyncChecker.IsAppInGameList)
                {
                    aiEngineManager.IsResetCaptureMonitorIndexByDisplayList();
                    aiEngineManager.Execute();
                }
            });
        }

        private void GameVisualEngine_OnInference(object sender, OnInferenceArgs e)
        {
            if (!isCheckByAiEngine || appSyncChecker.IsAppInGameList)
            {
                return;
            }
            AIGameVisualResult result = e.Result;
            Task.Run(() =>
            {
                aiSwitchHelper.ProcessInference(emaList, result);
                aiScoreWindow?.SyncScoreData(emaList, aiSwitchHelper.GetDefaultModeFlag(), result.Confidence, result.IsGameMode);
            });
        }

        private void SetAIScoreWindow(bool isShow)
        {
            Dispatcher.Invoke(() =>
            {
                if (isShow)
                {
                    if (aiScoreWindow == null)
                    {
                        aiScoreWindow = new AiScoreWindow();
                        aiScoreWindow.SyncModeEnableSettings(AISwitchHelper.LoadAiVisualModeSettings());
                    }
                    aiScoreWindow.Show();
                }
                else
                {
                    aiScoreWindow?.Hide();
                }
            });
        }

        /// <summary>The app sync and AI timers both write VCP codes, so they pause with the other DDC polling.</summary>
        public void SetDdcTimersEnabled(bool isEnable)
        {
            isDdcTimersEnabled = isEnable;
            // MainWindow resumes polling here as a re-enumeration ends, having cleared
            // isCheckByTweaker, and the monitor may have changed (a resume's grace tick can also
            // come mid-way). So with app sync on, every resume loads the present monitor's list
            // and carries on for that monitor.
            if (isEnable && UserVariables.UIsEnableAppSync && MainWindow.PresentMonitor.ptr != IntPtr.Zero)
                PagePreNavigate(MainWindow.PresentMonitor.ptr);
            else
                StartOrStopTimers();
        }

        private void StartOrStopTimers()
        {
            if (isDdcTimersEnabled && isCheckByTweaker)
                appSyncChecker.AppSyncTimerStart();
            else
                appSyncChecker.AppSyncTimerStop();

            if (isDdcTimersEnabled && isCheckByAiEngine)
                aiCaptureTimer.Start();
            else
                aiCaptureTimer.Stop();
        }

        public void SetLanguageAndStringUI()
        {
            AppSyncTitle.Content = DeviceStatus.DeviceLanguageDictionary?["AppSync_String"] as string;
            AddApp.Content = DeviceStatus.DeviceLanguageDictionary?["ChooseApp_String"] as string;
            RemoveApp.Content = DeviceStatus.DeviceLanguageDictionary?["Remove_String"] as string;
        }

        public void SetThemeStyle()
        {
            Brush foreground = DeviceStatus.DeviceTheme == ThemeStyle.Standard ? Brushes.Black : Brushes.White;
            AppSyncTitle.Foreground = foreground;
            AppList.Foreground = foreground;
        }

        /// <summary>At exit: timers stop, the score window closes and the engine process goes.</summary>
        public void CloseWindow()
        {
            appSyncChecker.AppSyncTimerStop();
            aiCaptureTimer.Stop();
            aiScoreWindow?.Close();
            aiScoreWindow = null;
            aiEngineManager.CaptureDispose();
        }
    }
}
