/*
 * Drives the window's startup and device life cycle. The constructor creates services, loads the
 * user config and builds the first pages behind a masked device list. MainWindow_Loaded then
 * enumerates devices on the thread pool and activates page features. Display-setting changes and
 * device notifications both lead to ReEnumDeviceList, which cancels any pending run, waits three
 * seconds, resets page state, masks the UI and enumerates again. CallFromPage is the hub through
 * which pages ask the window to navigate or to forward data to another page. Enumeration also
 * triggers the firmware check, ticket refresh and registration prompt, and worker threads reach
 * the UI through Dispatcher.Invoke.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using DisplayWidgetCenter.Models;

namespace DisplayWidgetCenter
{
    public partial class MainWindow
    {
        public MainWindow()
        {
            InitializeComponent();

            IsFirstInit = true;
            // Runs first so that AppEvent.IsSendEventEnable is already decided before anything
            // below can send an event.
            GetSetOEMMode();

            CreateAiBubbleWindow();

            CreateAppDataFolder();
            InitialLog();
            // Creates the service objects. Everything after this depends on them, for example
            // InitialUserConfig on userConfigClass and SetDeviceListMask on displayManager.
            InitialMethod();
            InitialUserConfig();
            InitialAppEventLog();
            // Builds the tab and game-visual pages. They must exist before SetDeviceListMask fills
            // pageTab's device list and navigates to pageGameVisual.
            InitialPages();
            // Shows the placeholder list and loading style until the enumeration started from
            // MainWindow_Loaded replaces them.
            SetDeviceListMask();
            ResetRegRecorder();
            ReSizeMainWindow();
            
            if (IsAddNotifyIcon)
                CreateNotifyIconMenu();

            // _sharedDeviceSettings is readonly, so it can only be assigned in this constructor.
            // NavigateToView and HandleDeviceChangeAsync rely on it being set.
            _sharedDeviceSettings=new DeviceContentSettings();

            aIEngineUpdater.DeleteAiEngineSetupFile();
            pageGameVisual.SetAutoPivotStatus(false);
            // Takes the first monitor snapshot before subscribing, so the first
            // DisplaySettingsChanged already has a list to compare with.
            GetDisplayStatusAndDelegateEvent();
            GetStartupCommand();
            CheckDailyUsage_Procedure();
        }

        /// <summary>
        /// An async void event handler. EnumDevice runs on the thread pool, and the await resumes
        /// on the UI thread, where ActivateDeviceFunctionsAfterReady needs to run. Exceptions from
        /// enumeration other than cancellation propagate out of this handler to the dispatcher.
        /// </summary>
        private async void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            await StartEnumProcess();
            ActivateDeviceFunctionsAfterReady();
        }

        private void CreateAppDataFolder()
        {
            PluginAndConfigFileHelper.CreateAppDataFolder();
        }

        /// <summary>
        /// Turns on OEM mode when IsOEMMode.txt exists in the application base directory. OEM mode
        /// disables cloud event sending.
        /// </summary>
        private void GetSetOEMMode()
        {
            IsOEMDebugMode = CheckFileExists("IsOEMMode.txt");
            AppEvent.IsSendEventEnable = !IsOEMDebugMode;
        }

        private void GetStartupCommand()
        {
            string[] args = Environment.GetCommandLineArgs();

            if (args.Length > 1)
            {
                // args[0] is the executable path, so only the first user argument is examined,
                // compared case-insensitively against "hide".
                Serilog.Log.Information($"[DisplayWidgetCenter::GetStartupCommand] CommandLine: {args[1].ToLower()}");
                if (args[1].ToLower() == "hide")
                {
                    WindowState = WindowState.Minimized;
                    // The window is minimised at once and hidden to the tray 500 ms later. The
                    // continuation runs on the thread pool, so the hide is marshalled back through
                    // Dispatcher.Invoke.
                    Task.Delay(500).ContinueWith(_ =>
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            HideMainWindow();
                        });
                    });
                }
            }
        }

        /// <summary>
        /// Hides to the tray and shows the balloon tip, passing 50 as its timeout argument.
        /// </summary>
        private void HideMainWindow()
        {
            SetMainWindowMiniHide();
            ShowNotifyTips(50);
        }

        /// <summary>
        /// Makes OnDisplaySettingsChanged do nothing until the first monitor snapshot has been
        /// taken.
        /// </summary>
        private bool _isDisplayInitialized = false;

        private void GetDisplayStatusAndDelegateEvent()
        {
            _previousMonitorInfoList = EnumDisplay.GetMonitorInfoList(); // 获取初始显示器列表

            Microsoft.Win32.SystemEvents.DisplaySettingsChanged += OnDisplaySettingsChanged; // 事件监听
            _isDisplayInitialized = true;
        }

        /// <summary>
        /// All work runs inside Dispatcher.Invoke, so the snapshot and page state are touched only
        /// on the UI thread. When the monitor list differs, the display handler process is torn
        /// down and ReEnumDeviceList starts on the pool without being awaited. The snapshot is
        /// replaced immediately, so a burst of identical events triggers only one re-enumeration.
        /// </summary>
        private void OnDisplaySettingsChanged(object sender, EventArgs e)
        {
            try
            {
                Dispatcher.Invoke(() =>
                {
                    if (!_isDisplayInitialized)
                    {
                        return;
                    }

                    List<MonitorInfo> currentMonitorInfoList = EnumDisplay.GetMonitorInfoList();

                    if (!AreMonitorInfoListsEqual(_previousMonitorInfoList, currentMonitorInfoList))
                    {
                        Serilog.Log.Information("[DisplayWidgetCenter::OnDisplaySettingsChanged] DisplaySettingsChanged, ReEnum Device");
                        // Tells the next EnumDevice run to clear all screen data before
                        // enumerating.
                        isReEnum = true;
                        displayManager.DestroyDisplayHandlerProcess();

                        // Not awaited. ReEnumDeviceList cancels any earlier pending run itself, so
                        // repeated changes collapse into the last one.
                        Task.Run(() => ReEnumDeviceList());

                        _previousMonitorInfoList = currentMonitorInfoList;
                    }
                });
            }
            catch (Exception ex)
            {
                Serilog.Log.Error($"[DisplayWidgetCenter::OnDisplaySettingsChanged] Error: {ex.ToString()}");
            }
        }

        /// <summary>
        /// Counts as equal whenever the two lists have the same number of entries; entries
        /// themselves are not compared. Through this path, only adding or removing a monitor leads
        /// to re-enumeration. Both lists must be non-null.
        /// </summary>
        private bool AreMonitorInfoListsEqual(List<MonitorInfo> list1, List<MonitorInfo> list2)
        {
            if (list1.Count != list2.Count)
                return false;

            return true;
        }

        public void CreateAiBubbleWindow()
        {
            AIBubbleWindowInstance = AIBubbleWindow.GetInstance();
        }

        // 声明一个事件和相应的事件参数类
        public event EventHandler<IntPtrEventArgs> IntPtrUpdated;

        /// <summary>
        /// Raises IntPtrUpdated on the caller's thread; with no subscribers the null-conditional
        /// call does nothing.
        /// </summary>
        public virtual void OnIntPtrUpdated(IntPtrEventArgs e)
        {
            IntPtrUpdated?.Invoke(this, e);
        }

        private void ResetRegRecorder()
        {
            displayManager.GetRecorderAndResetCheckStatus();
        }

        /// <summary>
        /// Guards _cts so that concurrent StartEnumProcess calls cancel and replace the previous
        /// source one at a time.
        /// </summary>
        private readonly object _lock = new object(); // 用于锁定访问
        private CancellationTokenSource _cts;

        /// <summary>
        /// Each call cancels the token of any earlier call, so an older EnumDevice stops at its
        /// next IsCancellationRequested check while the new one runs. The local copy lets the
        /// worker keep its own token after _cts has been replaced.
        /// </summary>
        private async Task StartEnumProcess()
        {
            CancellationTokenSource cts;

            lock (_lock)
            {
                if (_cts != null)
                {
                    _cts.Cancel();
                    _cts.Dispose();
                }

                _cts = new CancellationTokenSource();
                cts = _cts;
            }

            // enum display device
            await Task.Run(() => EnumDevice(cts.Token));
        }

        /// <summary>
        /// Runs on the UI thread after the first enumeration. colorCalibrationExecutor is created
        /// here unless the ColorCalibration case of CallFromPage has already created it.
        /// </summary>
        private void ActivateDeviceFunctionsAfterReady()
        {
            // Reading these page properties also constructs any page not built yet, so after
            // Loaded all of these pages exist.
            pageAiAdvisor.SyncLoginUser(_loginUser);
            pageAiAdvisor.GetSetVoiceControlByUserSettings();
            pageMultiScreen.SetThemeStyle();
            pageHotKeyPage.SetThemeStyle();
            pageAppSync.SetThemeStyle();
            pageAiAdvisor.SetThemeStyle();
            pageSystemSettings.SetThemeStyle();
            pageApplicationSettings.SetThemeStyle();
            colorCalibrationExecutor ??= new ColorCalibrationExecutor();
        }

        private void InitialMethod()
        {
            // The tray icon object is created here, but only CreateNotifyIconMenu configures it
            // and makes it visible.
            notifyIcon = new System.Windows.Forms.NotifyIcon();
            getHDRInfo = new HDRInfo();
            aIEngineUpdater = new AIEngineUpdater();
            displayManager = new DisplayManager();
            fWUpdateManager = new FWUpdateManager();
            languageManager = new LanguageManager();
            appEvent = new AppEvent();
            userConfigClass = new UserConfigClass();
        }

        /// <summary>
        /// A UIsSetToDebugLog value of 2 selects debug logging and marks the title; any other value
        /// gives information-level logging. On exit, CloseMainWindowProcess moves 1 to 2 and 2 to 0
        /// before saving the config.
        /// </summary>
        private void InitialLog()
        {
            string appDataPath = Path.Combine(CommonPathProvider.DWCInProgramDataFolderPath, "log");

            if (UserVariables.UIsSetToDebugLog == 2u)
            {
                LogEncryptHelper.SetupDebugLog(appDataPath);
                TitleName.Content = "DisplayWidgetCenter(Debug)";
            }
            else
            {
                LogEncryptHelper.SetupInformationLog(appDataPath);
            }
        }

        private void InitialAppEventLog()
        {
            AppEvent.SetEventlogPath(Path.Combine(CommonPathProvider.DWCInProgramDataFolderPath, "log"));
        }

        /// <summary>
        /// After the saved values load, the direction is forced to NextMode and the
        /// settings-changed flag is cleared, whatever was stored.
        /// </summary>
        private void InitialUserConfig()
        {
            userConfigClass.LoadUserVariablesFromUserConfig();

            UserVariables.UIsPreviousOrNextMode = (uint)FunctionIndexMode.NextMode;
            UserVariables.UIsSettingsChanged = false;
        }

        /// <summary>
        /// Sends the first-time event once and clears the flag. The cleared flag is written only
        /// when the user config is next saved, on a tab switch through CallFromPage or on exit. It
        /// is called from EnumDevice on the worker thread.
        /// </summary>
        private void CheckAppFirstTimeStartUp() {
            if (UserVariables.UIsAppFirstTimeStartUp)
            {
                // Send First Time Active Event
                appEvent.SendCountEvent(DateType.Day, "app_installer", "INSTALL", "FirstTimeActive", "", "", 1);

                UserVariables.UIsAppFirstTimeStartUp = false;
            }
        }

        /// <summary>
        /// Looks only in the application base directory. Any exception is logged and treated as the
        /// file being absent.
        /// </summary>
        private bool CheckFileExists(string fileName)
        {
            try
            {
                return File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName));
            }
            catch (Exception ex)
            {
                Serilog.Log.Error($"[DisplayWidgetCenter::CheckFileExists] Error: {ex.ToString()}");
                return false;
            }
        }

        /// <summary>
        /// pageTab is shown in TabFrame, and every other page is navigated into MainFrame.
        /// </summary>
        private void InitialPages()
        {
            TabFrame.Navigate(pageTab);
            // Created eagerly because EnumDevice calls its EnumLightBarDevice on every
            // enumeration.
            pageLightBarEffect = new LightBarLightingPage(this);
            IspageAppSyncInitial = true;
            pageApplicationSettings.InitialThemeMode();

            pageGameVisual.InitialCurrentSettings(true);
        }

        /// <summary>
        /// Guards _reEnumCts. A new ReEnumDeviceList call cancels the pending one that is stored
        /// there.
        /// </summary>
        private readonly object _reEnumLock = new object();
        private CancellationTokenSource _reEnumCts;

        /// <summary>
        /// Returns true only when a run completes. A run cancelled by a newer call, or one that
        /// fails with any exception, returns false. The three-second wait lets notifications
        /// collapse: each call cancels the previous one, which then throws at its next cancellation
        /// check. For example, two monitor events one second apart start two runs, and only the
        /// second proceeds past its wait. Worker steps alternate with Dispatcher.Invoke blocks for
        /// UI work.
        /// </summary>
        private async Task<bool> ReEnumDeviceList()
        {
            CancellationTokenSource cts;
            lock (_reEnumLock)
            {
                if (_reEnumCts != null)
                {
                    _reEnumCts.Cancel(); // 取消先前的任務
                    _reEnumCts.Dispose();
                }

                _reEnumCts = new CancellationTokenSource();
                cts = _reEnumCts;
            }

            try
            {
                // The delay is not tied to the token, so cancellation is noticed only at the
                // checks that follow it.
                await Task.Delay(3000);
                cts.Token.ThrowIfCancellationRequested();
                
                IsFirstInit = true;

                if (pageGameVisual.IsAiEngineWorking)
                {
                    pageGameVisual.SetAiVisualAndControlLayout(false);
                }

                // Stops the game-visual and application-settings timers while devices are rebuilt;
                // action4 restarts them.
                SetTimerStatus(false);

                // Before the list is rebuilt, an open registration dialog is closed as cancelled
                // and OLED target mode is left.
                Action action = () =>
                {
                    if (registerWindow != null)
                    {
                        registerWindow.Result = OkCancelWindow.ButtonId.Cancel;
                        registerWindow.Close();
                    }

                    pageOLEDSettings.CloseTargetMode();
                };
                Dispatcher.Invoke(action);

                // Reset all global variables
                pageGameVisual.InitialCurrentSettings(true);
                pageAppSync.isCheckByTweaker = false;
                pageAppSync.isCheckByAiEngine = false;
                pageAiAdvisor.SetReEnumDoneProcess();

                UserVariables.UIsSettingsChanged = false;
                UserVariables.UIsPreviousOrNextMode = (uint)FunctionIndexMode.NextMode; // default next mode
                // IsBriveriaVCP stays false until InitialDisplaySettings checks the newly selected
                // device.
                DisplayVariables.IsBriveriaVCP = false;

                Action action2 = () =>
                {
                    // Mask GUI dispaly
                    MainFrame.Navigate(pageGamePlus);
                    pageGameVisual.SetLoadingStyle(true);
                };

                this.Dispatcher.Invoke(action2);

                // reset check input invalid
                GameVisualPage.IsGetAllMonitorInputStatus = false;
                Action action3 = () =>
                {
                    SetDeviceListMask();
                };

                this.Dispatcher.Invoke(action3);

                // Last cancellation point before StartEnumProcess. StartEnumProcess in turn
                // cancels any other enumeration still running, such as the first one started from
                // Loaded.
                cts.Token.ThrowIfCancellationRequested();

                // Then Update List
                await StartEnumProcess();
                pageGameVisual.InitialCurrentSettings(false);

                Action action4 = () =>
                {
                    SetTimerStatus(true);
                    UpdateDisplayHandler();
                    pageApplicationSettings.LoadLanguage();
                    pageMultiScreen.InitialMode(false);
                };

                this.Dispatcher.Invoke(action4);

                // Cleared only on success, so a cancelled run leaves IsFirstInit true for the
                // newer run to finish.
                IsFirstInit = false;
                return true;
            }
            catch (TaskCanceledException)
            {
                return false;
            }
            catch (Exception ex)
            {
                Serilog.Log.Information("[DisplayWidgetCenter::ReEnumDeviceList] ReEnum Task is Cancel !!");
                return false;
            }
            finally
            {
                // Only the run whose source is still current disposes it and clears the field. A
                // run replaced by a newer call leaves the newer source alone.
                lock (_reEnumLock)
                {
                    if (_reEnumCts == cts)
                    {
                        _reEnumCts.Dispose();
                        _reEnumCts = null;
                    }
                }
            }
        }

        private void SetTimerStatus(bool isEnable)
        {
            pageGameVisual.SetTimerStatus(isEnable);
            pageApplicationSettings.SetTimerStatus(isEnable);
        }

        /// <summary>
        /// The first tick comes 24 hours after startup, not at startup, and then every 24 hours
        /// while the app runs.
        /// </summary>
        private void CheckDailyUsage_Procedure()
        {
            checkDailyUsageTimer.Interval = TimeSpan.FromSeconds(86400); // 24hours = 24 * 60 * 60 = 86400 sec
            checkDailyUsageTimer.Tick += AutoCheckDailyUsage;
            checkDailyUsageTimer.Start();
        }

        /// <summary>
        /// Tick arrives on the UI thread, so the cloud call is queued to the thread pool and the UI
        /// thread does not wait on it.
        /// </summary>
        private void AutoCheckDailyUsage(object sender, EventArgs e)
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                displayManager.SendDailyUsedCloudEvent();
            });
        }

        /// <summary>
        /// Shrinks the window when IsReScalerWindowSize says so. From 2 upward the divisor is fixed
        /// at 1.2, turning 1280 × 818 into about 1067 × 682. Below 2 the divisor is ScalingValue −
        /// 0.2; for example, 1.5 gives 1.3 and about 985 × 629.
        /// </summary>
        private void ReSizeMainWindow()
        {
            if (GetDisplayScaling.IsReScalerWindowSize())
            {
                if (GetDisplayScaling.ScalingValue >= 2)
                {
                    Width = Width / 1.2;
                    Height = Height / 1.2;
                }
                else
                {
                    Width = Width / (GetDisplayScaling.ScalingValue - 0.2);
                    Height = Height / (GetDisplayScaling.ScalingValue - 0.2);
                }
            }
        }

        /// <summary>
        /// Routes requests by sender and target; combinations not listed do nothing. From
        /// GameVisual it forwards power, HDR and VCP results to other pages. From TabControl it
        /// saves the user config and then navigates MainFrame or performs the window-wide action
        /// named by targetPage. Each other sender handles a single case. Several navigations first
        /// reapply theme and strings when DeviceStatus differs from the page's currentPageTheme or
        /// currentLanguageCode.
        /// </summary>
        public void CallFromPage(ControlBehavior sendPage, ControlBehavior targetPage, uint uData1, uint uData2, string sData1, string sData2, bool bData1, bool bData2)
        {
            if (sendPage == ControlBehavior.GameVisual)
            {
                if (targetPage == ControlBehavior.SystemSettings)
                {
                    // uData1 picks the setting. With 0 the request goes to SystemSettings only,
                    // and with 1 the GamePlus power flag is updated too. Other values are ignored.
                    if (uData1 == 0U)
                    {
                        pageSystemSettings.SetHDRAndPowerMode(uData1, bData1);
                    }
                    else
                    {
                        if (uData1 == 1U)
                        {
                            pageGamePlus.SetGamePlusStatusByPowerFlag(bData1);
                            pageSystemSettings.SetHDRAndPowerMode(uData1, bData1);
                        }
                    }
                }
                else if (targetPage == ControlBehavior.TabControl)
                {
                    // The tab page's GamePlus tab follows the power flag in bData1.
                    pageTab.SetGamePlusTabByPowerFlag(bData1);
                }
                else if (targetPage == ControlBehavior.AppSync)
                {
                    // The AppSync page first receives the current monitor handle, then the task
                    // data.
                    pageAppSync.SyncHandler(MainWindow.PresentMonitor.ptr);
                    pageAppSync.GetTaskFormMainWindow(uData1, sData1, bData1);
                }
                else if (targetPage == ControlBehavior.EyeCare)
                {
                    pageEyeCare.SyncModeEnable(bData1);
                }
                else if (targetPage == ControlBehavior.AiAdvisor)
                {
                    // bData2 selects between set results and get results, and bData1 between
                    // success and failure. uData1, uData2 and sData1 are passed through unchanged.
                    if (bData2) //set
                    {
                        if (bData1) //success
                        {
                            pageAiAdvisor.ReturnSetVCPSuccess(sData1);
                        }
                        else           //fail
                        {
                            pageAiAdvisor.ReturnSetVCPError(uData1, sData1);
                        }
                    }
                    else             //get
                    {
                        if (bData1) //success
                        {
                            pageAiAdvisor.ReturnGetVCPResult(uData1, uData2, sData1);
                        }

                        else           //fail
                        {
                            pageAiAdvisor.ReturnGetVCPError(uData1, sData1);
                        }
                    }
                }
            }
            else
            {
                if (sendPage == ControlBehavior.TabControl)
                {
                    // Every request from the tab page saves the user variables first, including
                    // the actions below that do not navigate.
                    userConfigClass.SaveUserVariablesToUserConfig();

                    switch (targetPage)
                    {
                        case ControlBehavior.GameVisual:
                            // Pattern used by most cases: clear IsLoadAndSet, let the page prepare
                            // for PresentMonitor.ptr, navigate MainFrame, then set IsLoadAndSet
                            // back.
                            IsLoadAndSet = false;
                            pageGameVisual.PagePreNavigate(MainWindow.PresentMonitor.ptr);
                            MainFrame.Navigate(pageGameVisual);
                            IsLoadAndSet = true;
                            break;
                        case ControlBehavior.GamePlus:
                            // Theme and strings are reapplied only when the device's current
                            // values differ from the ones the page records, so a repeat visit with
                            // nothing changed skips that work.
                            if (DeviceStatus.DeviceTheme != pageGamePlus.currentPageTheme)
                            {
                                pageGamePlus.SetThemeStyle();
                            }

                            if (DeviceStatus.DeviceLanguageCode != pageGamePlus.currentLanguageCode)
                            {
                                pageGamePlus.SetLanguageAndStringUI();
                            }

                            IsLoadAndSet = false;
                            pageGamePlus.PagePreNavigate(MainWindow.PresentMonitor.ptr);
                            MainFrame.Navigate(pageGamePlus);
                            IsLoadAndSet = true;
                            break;
                        case ControlBehavior.OLEDSettings:
                            if (DeviceStatus.DeviceTheme != pageOLEDSettings.currentPageTheme)
                            {
                                pageOLEDSettings.SetThemeStyle();
                            }

                            if (DeviceStatus.DeviceLanguageCode != pageOLEDSettings.currentLanguageCode)
                            {
                                pageOLEDSettings.SetLanguageAndStringUI();
                            }

                            IsLoadAndSet = false;
                            pageOLEDSettings.PagePreNavigate(MainWindow.PresentMonitor.ptr);
                            MainFrame.Navigate(pageOLEDSettings);
                            IsLoadAndSet = true;
                            break;
                        case ControlBehavior.EyeCare:
                            if (DeviceStatus.DeviceTheme != pageEyeCare.currentPageTheme)
                            {
                                pageEyeCare.SetThemeStyle();
                            }

                            if (DeviceStatus.DeviceLanguageCode != pageEyeCare.currentLanguageCode)
                            {
                                pageEyeCare.SetLanguageAndStringUI();
                            }

                            IsLoadAndSet = false;
                            pageEyeCare.PagePreNavigate(MainWindow.PresentMonitor.ptr);
                            IsLoadAndSet = true;
                            MainFrame.Navigate(pageEyeCare);
                            break;
                        case ControlBehavior.SystemSettings:
                            IsLoadAndSet = false;
                            pageSystemSettings.PagePreNavigate(MainWindow.PresentMonitor.ptr);
                            MainFrame.Navigate(pageSystemSettings);
                            IsLoadAndSet = true;
                            break;
                        case ControlBehavior.MultiScreen:
                            IsLoadAndSet = false;
                            pageMultiScreen.PagePreNavigate(MainWindow.PresentMonitor.ptr);
                            MainFrame.Navigate(pageMultiScreen);
                            IsLoadAndSet = true;
                            break;
                        case ControlBehavior.HotKey:
                            IsLoadAndSet = false;
                            pageHotKeyPage.PagePreNavigate(MainWindow.PresentMonitor.ptr);
                            MainFrame.Navigate(pageHotKeyPage);
                            IsLoadAndSet = true;
                            break;
                        case ControlBehavior.AdvancedSettings:
                            IsLoadAndSet = false;
                            pageAdvanceSettings.PagePreNavigate(MainWindow.PresentMonitor.ptr);
                            MainFrame.Navigate(pageAdvanceSettings);
                            IsLoadAndSet = true;
                            break;
                        case ControlBehavior.AppSync:
                            IsLoadAndSet = false;
                            pageAppSync.PagePreNavigate(MainWindow.PresentMonitor.ptr);
                            MainFrame.Navigate(pageAppSync);
                            IsLoadAndSet = true;
                            break;
                        case ControlBehavior.AiAdvisor:
                            IsLoadAndSet = false;
                            pageAiAdvisor.SyncLoginUser(_loginUser);
                            pageAiAdvisor.PagePreNavigate();
                            MainFrame.Navigate(pageAiAdvisor);
                            IsLoadAndSet = true;
                            break;
                        case ControlBehavior.ColorCalibration:
                            IsLoadAndSet = false;
                            // Creates the executor if ActivateDeviceFunctionsAfterReady has not
                            // run yet.
                            (colorCalibrationExecutor ??= new ColorCalibrationExecutor()).ExecuteCalibration(this);
                            IsLoadAndSet = true;
                            break;
                        case ControlBehavior.OSDControl:
                            if (DeviceStatus.DeviceTheme != pageOSDControl.currentPageTheme)
                            {
                                pageOSDControl.SetThemeStyle();
                            }

                            if (DeviceStatus.DeviceLanguageCode != pageOSDControl.currentLanguageCode)
                            {
                                pageOSDControl.SetLanguageAndStringUI();
                            }

                            IsLoadAndSet = false;
                            pageOSDControl.PagePreNavigate(MainWindow.PresentMonitor.ptr);
                            MainFrame.Navigate(pageOSDControl);
                            IsLoadAndSet = true;
                            break;
                        case ControlBehavior.ApplicationSettings:
                            // This navigation leaves IsLoadAndSet unchanged.
                            pageApplicationSettings.PagePreNavigate(MainWindow.PresentMonitor.ptr);
                            MainFrame.Navigate(pageApplicationSettings);
                            break;
                        case ControlBehavior.DisplayBattery:
                            if (DeviceStatus.DeviceTheme != pageDisplayBatterySettings.currentPageTheme)
                            {
                                pageDisplayBatterySettings.SetThemeStyle();
                            }

                            if (DeviceStatus.DeviceLanguageCode != pageDisplayBatterySettings.currentLanguageCode)
                            {
                                pageDisplayBatterySettings.SetLanguageAndStringUI();
                            }

                            IsLoadAndSet = false;
                            // The battery page also receives the monitor name currently selected
                            // in the tab page's combo box.
                            pageDisplayBatterySettings.PagePreNavigate(MainWindow.PresentMonitor.ptr, (string)pageTab.MonitorName.SelectedItem);
                            MainFrame.Navigate(pageDisplayBatterySettings);
                            IsLoadAndSet = true;
                            break;
                        // Both screen settings share a single FeaturePage; each call only switches
                        // its view.
                        case ControlBehavior.VirtualScreenSettings:
                            NavigateToView( "VirtualScreenSettings");
                            break;
                        case ControlBehavior.SpatialScreenSettings:
                            NavigateToView("SpatialScreenSettings");
                            break;
                        case ControlBehavior.LightBar:
                            IsLoadAndSet = false;
                            pageLightBarEffect.MainControlGrid.Visibility = Visibility.Visible;
                            pageLightBarEffect.SetPresentDevice(LightBarVariables.LightBarSN);
                            MainFrame.Navigate(pageLightBarEffect);
                            IsLoadAndSet = true;
                            break;
                        case ControlBehavior.DeviceInfo:
                            // A window opens only when none is showing. Each open creates a new
                            // window sized from this one, owned by it and centred over it. NoShow
                            // is checked whether or not a window opened.
                            if (!DeviceStatus.isDeviceInfoWindowShow)
                            {
                                if (windowDeviceInfo != null)
                                {
                                    if (DeviceStatus.DeviceTheme != windowDeviceInfo.currentPageTheme)
                                        windowDeviceInfo.SetThemeStyle();
                                    if (DeviceStatus.DeviceLanguageCode != windowDeviceInfo.currentLanguageCode)
                                        windowDeviceInfo.SetLanguageAndStringUI();
                                }

                                windowDeviceInfo = new DeviceInfoWindow(this);
                                windowDeviceInfo.ResetSize(Width, Height);
                                windowDeviceInfo.SyncLoginUser(_loginUser);
                                windowDeviceInfo.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                                windowDeviceInfo.Owner = this;
                                windowDeviceInfo.Show();
                                SyncUserCenterButtonString();
                            }

                            pageTab.NoShow.IsChecked = true;
                            break;
                        // Reloads language resources and page UI for the newly selected device.
                        // OLED devices also get target mode placed at PresentMonitor.Left and Top
                        // with uData1, and then the theme is applied to every built page.
                        case ControlBehavior.SetAllPagesUI:
                            SetAllPageUIAndSettings();
                            if (DisplayVariables.IsOledDevice)
                            {
                                pageOLEDSettings.TargetModeInitial(PresentMonitor.Left, PresentMonitor.Top, uData1);
                            }

                            SetAllThemeStyle();
                            break;
                        // In tcart, InItialDeviceSettings is necessary for ui tab display, but in personal use do not need.
                        case ControlBehavior.InitialDeviceSettings:
                            // IsMaskEnable is true only inside SetDeviceListMask, so a request
                            // raised while the placeholder list is set is dropped. Otherwise
                            // InitialDisplaySettings runs on the thread pool, because it queries
                            // the display's support status.
                            if (IsMaskEnable)
                                break;
                            else
                                System.Threading.ThreadPool.QueueUserWorkItem(state => { InitialDisplaySettings(); });
                            break;
                        case ControlBehavior.SetFixedTheme:
                            // Only LightBar and Glasses devices get the fixed theme. Setting -1
                            // first makes selecting index 0 raise a selection change even if 0 was
                            // already selected.
                            if (DeviceStatus.Series != ProductLine.LightBar && DeviceStatus.Series != ProductLine.Glasses)
                                break;
                            pageApplicationSettings.ThemeCombo.SelectedIndex = -1;
                            pageApplicationSettings.ThemeCombo.SelectedIndex = 0;
                            break;
                        // Maps the firmware theme in uData1 to a combo index: FixedTheme gives 1,
                        // Standard 2, the third value checked 3, and anything else 2.
                        // IsSetThemeByModel stays true until this case ends. On the first pass
                        // with ThemeByModel false, the combo is then moved to index 0 and
                        // ThemeByModel becomes true. A pending manual set-back from LightBar only
                        // clears its own flag.
                        case ControlBehavior.SetAutoTheme:
                            pageApplicationSettings.IsSetThemeByModel = true;
                            if (uData1 == (uint)FirmwareTheme.FixedTheme)
                            {
                                pageApplicationSettings.ThemeCombo.SelectedIndex = 1;
                            }
                            else if (uData1 == (uint)FirmwareTheme.Standard)
                            {
                                pageApplicationSettings.ThemeCombo.SelectedIndex = 2;
                            }
                            else if (uData1 == (uint)FirmwareTheme.ProArt)
                            {
                                pageApplicationSettings.ThemeCombo.SelectedIndex = 3;
                            }
                            else
                            {
                                pageApplicationSettings.ThemeCombo.SelectedIndex = 2;
                            }

                            if (ApplicationSettings.IsManualThemeSetBackFromLightBar)
                            {
                                ApplicationSettings.IsManualThemeSetBackFromLightBar = false;
                                pageApplicationSettings.IsSetThemeByModel = false;
                            }
                            else if (!ThemeByModel)
                            {
                                pageApplicationSettings.ThemeCombo.SelectedIndex = 0;
                                ThemeByModel = true;
                                pageApplicationSettings.IsSetThemeByModel = false;
                            }
                            else
                            {
                                pageApplicationSettings.IsSetThemeByModel = false;
                            } 
                            break;
                        // Skipped for LightBar. Otherwise it behaves like SetAllPagesUI without
                        // the theme step, after reloading the language on the settings page.
                        case ControlBehavior.LoadLanguage:
                            if (DeviceStatus.Series == ProductLine.LightBar)
                                break;
                            pageApplicationSettings.PagePreNavigate(MainWindow.PresentMonitor.ptr);
                            pageApplicationSettings.LoadLanguage();
                            SetAllPageUIAndSettings();
                            if (DisplayVariables.IsOledDevice)
                            {
                                pageOLEDSettings.TargetModeInitial(PresentMonitor.Left, PresentMonitor.Top, uData1);
                            }
                            break;

                    }
                }
                else if (sendPage == ControlBehavior.PowerSettingsWindow)
                {
                    if (targetPage == ControlBehavior.GameVisual)
                    {
                        // From the power settings window, the only effect is asking the
                        // game-visual page to recheck the power status.
                        pageGameVisual.IsReCheckPowerStatus = true;
                    }
                }
                else if (sendPage == ControlBehavior.ApplicationSettings)
                {
                    if (targetPage == ControlBehavior.SetAllPagesUI)
                    {
                        // From ApplicationSettings, SetAllPagesUI refreshes only strings, not
                        // themes.
                        SetAllPageLanguageAndStringUI();
                    }
                }
                else if (sendPage == ControlBehavior.MultiScreen)
                {
                    if (targetPage == ControlBehavior.SetAutoCheckStartStop)
                    {
                        pageGameVisual.SetAllAutoCheckStartStop(bData1);
                    }
                }
                else if (sendPage == ControlBehavior.AppSync)
                {
                    // sData1 is matched by substring; anything else is treated as a light-bar mode
                    // given in uData1. sData1 must not be null here.
                    if (sData1.Contains("SetAiVisaulEnable"))
                    {
                        pageGameVisual.SetAiCheckBoxEnable(true);
                    }
                    else if (sData1.Contains("SetAiVisaulDisable"))
                    {
                        pageGameVisual.SetAiCheckBoxEnable(false);
                    }
                    else
                    {
                        pageLightBarEffect.SetModeByAppSync(uData1);
                    }
                }
                else if (sendPage == ControlBehavior.AiAdvisor)
                {
                    if (targetPage == ControlBehavior.GameVisual) //from AI stream
                    {
                        // All five data values are forwarded to the game-visual page, which runs
                        // the VCP command.
                        pageGameVisual.ExecuteVCPCommandFromAiAdvisor(uData1, uData2, sData1, sData2, bData1);
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the shared settings, creates the FeaturePage once with the first requested
        /// view, and navigates only if that page is not already shown. The view is then switched
        /// through its DynamicContentPageViewModel. Later calls reuse the page, so the constructor
        /// argument matters only on the first call.
        /// </summary>
        private void NavigateToView(string targetViewName)
        {
            _sharedDeviceSettings.UpdateAllSettings();

            if (_featurePageInstance == null)
            {
                _featurePageInstance = new FeaturePage(_sharedDeviceSettings, targetViewName);
            }

            if (MainFrame.Content != _featurePageInstance)
            {
                MainFrame.Navigate(_featurePageInstance);
            }

            // 通過ViewModel強制更新視圖
            var viewModel = _featurePageInstance.DataContext as DynamicContentPageViewModel;
            if (viewModel != null)
            {
                viewModel.UpdateSelectedView(targetViewName);
            }
        }

        /// <summary>
        /// pageTab is always refreshed and built if needed. Other pages are refreshed only if they
        /// already exist, then the tray menu and login button text follow.
        /// </summary>
        private void SetAllPageLanguageAndStringUI()
        {
            pageTab.SetLanguageAndStringUI();

            if (GameVisualPageIfInitialized is not null)
            {
                pageGameVisual.SetLanguageAndStringUI();
            }

            if (MultiScreenIfInitialized is not null)
            {
                pageMultiScreen.SetLanguageAndStringUI();
            }

            if (AppSyncPageIfInitialized is not null)
            {
                pageAppSync.SetLanguageAndStringUI();
            }

            if (SystemSettingsPageIfInitialized is not null)
            {
                pageSystemSettings.SetLanguageAndStringUI();
            }

            if (AiAdvisorPageIfInitialized is not null)
            {
                pageAiAdvisor.SetLanguageAndStringUI();
            }

            if (HotKeyPageIfInitialized is not null)
            {
                pageHotKeyPage.SetLanguageAndStringUI();
            }

            UpdateContextMenuString(); // notify icon
            SyncUserCenterButtonString();
        }

        private void SetAllPageUIAndSettings()
        {
            // Init language list instantly when device changed.
            SetLanguageDictionary();

            pageGameVisual.SetGameVisualUI();
            pageSystemSettings.SetPowerSavingUI(DeviceStatus.Series);
        }

        /// <summary>
        /// Runs on the thread pool. It fills the combo box with displays and then light bars, picks
        /// the first device's theme, sets up HID, and unlocks the tab buttons as soon as the list
        /// is ready. The slower follow-ups run after that. Cancellation is checked before
        /// enumeration and again before the follow-ups, and only OperationCanceledException is
        /// caught.
        /// </summary>
        private void EnumDevice(CancellationToken token)
        {
            try
            {
                // for issue 18:
                if (isReEnum is true)
                {
                    // isReEnum is set by the display-change and device-notification handlers. Old
                    // screen data is cleared once and the flag reset, so later enumerations keep
                    // their data.
                    displayManager.CleanAllScreensData();
                    isReEnum = false;
                }

                if (token.IsCancellationRequested)
                {
                    Serilog.Log.Error("[DisplayWidgetCenter::EnumDevice] Thread has been cancelled at 1");
                    return;
                }

                // First, update list
                IList<String> ProductLineName = displayManager.EnumDisplayDevice();
                IList<String> LightBarDeviceName = pageLightBarEffect.EnumLightBarDevice();

                // Displays replace the list and light bars are appended with continued numbering.
                // An empty display list leaves the placeholder in place for the light bars to
                // replace.
                SetEnumDeviceToList(ListBehavior.Initial, ProductLineName);
                SetEnumDeviceToList(ListBehavior.Add, LightBarDeviceName);

                //Check default device on setting is display or other products
                displayManager.GetSetFirstDeviceTheme(ProductLineName);

                // Set hidLibary info
                Action action = () => { pageOSDControl.InitialHIDDevice(); };
                Dispatcher.Invoke(action);

                // Finish defalut setting and update list and return instantly. Thid action is for UserSetting is time costing.
                SetTabButtonEnable(true);

                CheckAppFirstTimeStartUp();

                if (token.IsCancellationRequested)
                {
                    Serilog.Log.Error("[DisplayWidgetCenter::EnumDevice] Thread has been cancelled at 2");
                    return;
                }

                // and then, check display status
                if (!IsOEMDebugMode)
                {
                    // In OEM mode both the firmware check and the reminder icon are skipped.
                    fWUpdateManager.CheckDisplayNewFWVersion();
                    pageTab.SetNewFWReminderIcon(FWUpdateManager.CheckIsShowFWUpgradeIcon());
                }

                // Check AOCC refresh ticket process
                CheckAOCCTicketExpireDateAndRefresh();
                // Started without awaiting, so EnumDevice returns while the prompt may still be
                // open. The prompt catches and logs its own errors.
                PromptUserForProductRegistration().ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::EnumDevice] EnumDevice thread has been cancelled");
            }
        }

        /// <summary>
        /// Joins three localized strings with blank lines. Any open EULABaseWindow is closed first,
        /// and then the warning is shown modally on the UI thread. The calling worker waits in
        /// Dispatcher.Invoke until the user dismisses it.
        /// </summary>
        private void CheckAndShowDDCCIWarningMessage()
        {
            string DDCWarningTitle = DeviceStatus.DeviceLanguageDictionary["DDCCIWarningTitle_String"] as string;
            string DDCWarningMessage1 = DeviceStatus.DeviceLanguageDictionary["DDCCIWarningMessage1_String"] as string;
            string DDCWarningMessage2 = DeviceStatus.DeviceLanguageDictionary["DDCCIWarningMessage2_String"] as string;
            string DDCWarningMessage3 = DeviceStatus.DeviceLanguageDictionary["DDCCIWarningMessage3_String"] as string;
            string DDCWarningMessage = DDCWarningMessage1 + "\n\n\n" + DDCWarningMessage2 + "\n\n" + DDCWarningMessage3;

            Action action = () => {
                // It has main windows, so it is called, the first time.
                foreach (Window window in Application.Current.Windows)
                {
                    if (window is EULABaseWindow eulaWindow)
                    {
                        eulaWindow.Close();
                        break; // Exit the loop once the window is closed
                    }
                }

                EULABaseWindow EULAWindowInstance_one = new EULABaseWindow(true, Height, Width, DDCWarningTitle, DDCWarningMessage);
                EULAWindowInstance_one.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                EULAWindowInstance_one.Owner = Application.Current.MainWindow;
                EULAWindowInstance_one.ShowDialog();
            };

            this.Dispatcher.Invoke(action);
        }

        /// <summary>
        /// Skipped once the don't-remind count reaches 3. Otherwise it prompts only when a product
        /// needs registration and the reminder date has passed. When
        /// IsOverTwoProductNeedRegistration is false, the dialog names one product; otherwise it
        /// lists every unregistered product. In both cases login is requested first if nobody is
        /// signed in, and registration runs on the pool.
        /// </summary>
        private async Task PromptUserForProductRegistration()
        {
            try
            {
                if (UserVariables.UDontRemindCount >= 3U)
                {
                    return;
                }

                if (displayManager.IsProductNeedRegistration() && IsRemindDateExpire())
                {
                    Serilog.Log.Information($"[DisplayWidgetCenter::PromptUserForProductRegistration] Remind User To Register !");

                    if (!displayManager.IsOverTwoProductNeedRegistration())
                    {
                        // The lambda returns its task, which is awaited below, so registration
                        // ends and its errors reach the catch before "End" is logged.
                        Func<Task> action = async () =>
                        {
                            if (registerWindow != null)
                            {
                                registerWindow.Result = OkCancelWindow.ButtonId.Cancel;
                                registerWindow.Close();
                            }

                            string RegisterTipTitle = DeviceStatus.DeviceLanguageDictionary["RegisterTip_String"] as string;
                            string Confirm_String = DeviceStatus.DeviceLanguageDictionary["Confirm_String"] as string;
                            // This branch names and registers only the first entry of
                            // UnregisteredProductList.
                            string AskForModelName = DeviceStatus.DeviceLanguageDictionary["ShowModelName_String"] as string + " " + DisplayManager.UnregisteredProductList[0].Product.model;
                            string AskForSerialNumber = DeviceStatus.DeviceLanguageDictionary["ShowSerialNumber_String"] as string + " " + DisplayManager.UnregisteredProductList[0].Product.serial_no;
                            string AskForRegProduct = DeviceStatus.DeviceLanguageDictionary["AskForRegProduct_String"] as string;
                            string RegisterTipMessage = AskForModelName + "\n" + AskForSerialNumber + "\n\n" + AskForRegProduct;

                            registerWindow = new OkCancelWindow(Height, Width, OkCancelWindow.WindowId.RegisterWindow, RegisterTipTitle, RegisterTipMessage, false);
                            registerWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                            registerWindow.Owner = Application.Current.MainWindow;
                            registerWindow.ButtonOk.Content = Confirm_String;
                            registerWindow.ShowDialog();

                            if (registerWindow.Result == OkCancelWindow.ButtonId.Ok)
                            {
                                Serilog.Log.Information($"[DisplayWidgetCenter::PromptUserForProductRegistration] Agree To Register");

                                // An empty LoginUser is the signed-out state. UserLoginProcess
                                // then shows the login dialog on this UI thread and returns
                                // whether it succeeded.
                                if (_loginUser.LoginUser == "")
                                {
                                    Serilog.Log.Information($"[DisplayWidgetCenter::PromptUserForProductRegistration] Login before Register");
                                    if (UserLoginProcess())
                                    {
                                        Serilog.Log.Information($"[DisplayWidgetCenter::PromptUserForProductRegistration] Login Done and do Register");
                                        string modelName = DisplayManager.UnregisteredProductList[0].Product.model;
                                        string series = Utils.GetProductLine(modelName).ToString();
                                        if ( IsLocatedChina)
                                        {
                                            appEvent.SendCountEvent(DateType.Month, series, modelName, "MainWindow-Register_CN", "", "", 1);
                                        }
                                        else
                                        {
                                            appEvent.SendCountEvent(DateType.Month, series, modelName, "MainWindow-Register", "", "", 1);
                                        }

                                        // Register one product
                                        int result = await Task.Run(async () => await DisplayManager.UnregisteredProductList[0].RegisterOneProduct());

                                        // A result of 1, API_CONNECT_FAIL or
                                        // API_FORMAT_RESPONSE_FAIL calls UpdateRegistrationList
                                        // for this model and serial with "True", "True". Any other
                                        // result leaves the list unchanged.
                                        if (result == 1 || result == (int)OTAServerAPIResult.API_CONNECT_FAIL || result == (int)OTAServerAPIResult.API_FORMAT_RESPONSE_FAIL)
                                        {
                                            displayManager.UpdateRegistrationList(DisplayManager.UnregisteredProductList[0].Product.model, DisplayManager.UnregisteredProductList[0].Product.serial_no, "True", "True");
                                        }
                                    }
                                    else
                                    {
                                        Serilog.Log.Information($"[DisplayWidgetCenter::PromptUserForProductRegistration] Login Cancel");
                                    }
                                }
                                else
                                {
                                    Serilog.Log.Information($"[DisplayWidgetCenter::PromptUserForProductRegistration] Logined and do Register");
                                    string modelName = DisplayManager.UnregisteredProductList[0].Product.model;
                                    string series = Utils.GetProductLine(modelName).ToString();
                                    if ( IsLocatedChina)
                                    {
                                        appEvent.SendCountEvent(DateType.Month, series, modelName, "MainWindow-Register_CN", "", "", 1);
                                    }
                                    else
                                    {
                                        appEvent.SendCountEvent(DateType.Month, series, modelName, "MainWindow-Register", "", "", 1);
                                    }

                                    int result = await Task.Run(async () => await DisplayManager.UnregisteredProductList[0].RegisterOneProduct());

                                    if (result == 1 || result == (int)OTAServerAPIResult.API_CONNECT_FAIL || result == (int)OTAServerAPIResult.API_FORMAT_RESPONSE_FAIL)
                                    {
                                        displayManager.UpdateRegistrationList(DisplayManager.UnregisteredProductList[0].Product.model, DisplayManager.UnregisteredProductList[0].Product.serial_no, "True", "True");
                                    }
                                }
                            }
                        };

                        // InvokeAsync yields a DispatcherOperation<Task>. The first await gets the
                        // lambda's task once the lambda reaches its first await, and the second
                        // await waits for that whole task.
                        await await Dispatcher.InvokeAsync(action);
                    }
                    else
                    {
                        Func<Task> action = async () =>
                        {
                            if (registerWindow != null)
                            {
                                registerWindow.Result = OkCancelWindow.ButtonId.Cancel;
                                registerWindow.Close();
                            }

                            string AskProductMessage = "";

                            foreach (ProductViewModel item in DisplayManager.UnregisteredProductList)
                            {
                                // Example: two products A with serial 1 and B with serial 2 give
                                // "A(1), B(2), " including the trailing separator.
                                AskProductMessage = AskProductMessage + item.Product.model + "(" + item.Product.serial_no + "), ";
                            }

                            string RegisterTipMessage = "You device: " + AskProductMessage + " have not registered yet, do you want to register them?";
                            string RegisterTipTitle = DeviceStatus.DeviceLanguageDictionary["RegisterTip_String"] as string;
                            string Confirm_String = DeviceStatus.DeviceLanguageDictionary["Confirm_String"] as string;
                            registerWindow = new OkCancelWindow(Height, Width, OkCancelWindow.WindowId.MultipleRegisterWindow, RegisterTipTitle, RegisterTipMessage, false);
                            registerWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                            registerWindow.Owner = Application.Current.MainWindow;
                            registerWindow.ButtonOk.Content = Confirm_String;
                            registerWindow.ShowDialog();

                            if (registerWindow.Result == OkCancelWindow.ButtonId.Ok)
                            {
                                Serilog.Log.Information($"[DisplayWidgetCenter::PromptUserForProductRegistration] Agree To Register");

                                if (_loginUser.LoginUser == "")
                                {
                                    Serilog.Log.Information($"[DisplayWidgetCenter::PromptUserForProductRegistration] Login before Register");
                                    if (UserLoginProcess())
                                    {
                                        Serilog.Log.Information($"[DisplayWidgetCenter::PromptUserForProductRegistration] Login Done and do Register All");
                                        await Task.Run(async () => await RegisterAllProduct());
                                    }
                                }
                                else
                                {
                                    Serilog.Log.Information($"[DisplayWidgetCenter::PromptUserForProductRegistration] Already Login and do Register All");
                                    await Task.Run(async () => await RegisterAllProduct());
                                }
                            }
                        };

                        await await Dispatcher.InvokeAsync(action);
                    }

                    Serilog.Log.Information($"[DisplayWidgetCenter::PromptUserForProductRegistration] End");
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Error($"[DisplayWidgetCenter::PromptUserForProductRegistration] Error: {ex.ToString()}");
                return;
            }
        }

        /// <summary>
        /// Registers each unregistered product in turn, sending a usage event per product and
        /// pausing one second between them. The same result codes as the single-product path
        /// trigger UpdateRegistrationList, and the product list is re-synced once at the end.
        /// </summary>
        private async Task RegisterAllProduct()
        {
            foreach (ProductViewModel product in DisplayManager.UnregisteredProductList)
            {
                string modelName = product.Product.model;
                string series = Utils.GetProductLine(modelName).ToString();
                if ( IsLocatedChina)
                {
                    appEvent.SendCountEvent(DateType.Month, series, modelName, "MainWindow-Register_CN", "", "", 1);
                }
                else
                {
                    appEvent.SendCountEvent(DateType.Month, series, modelName, "MainWindow-Register", "", "", 1);
                }

                int result = await Task.Run(async () => await product.RegisterOneProduct());

                if (result == 1 || result == (int)OTAServerAPIResult.API_CONNECT_FAIL || result == (int)OTAServerAPIResult.API_FORMAT_RESPONSE_FAIL)
                {
                    displayManager.UpdateRegistrationList(product.Product.model, product.Product.serial_no, "True", "True");
                }

                await Task.Delay(1000);
            }

            await displayManager.ReSyncProductList();
        }

        /// <summary>
        /// Returns true when no date is stored (null is first normalised to empty), when the stored
        /// text fails to parse with the invariant culture, or when the current time is past it.
        /// </summary>
        private bool IsRemindDateExpire()
        {
            if (UserVariables.UDontRemindRegisterDate == null)
            {
                UserVariables.UDontRemindRegisterDate = "";
            }

            if (UserVariables.UDontRemindRegisterDate == "")
            {
                return true;
            }

            DateTime parsedDate;
            if (!DateTime.TryParse(UserVariables.UDontRemindRegisterDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsedDate))
            {
                return true;
            }

            if (DateTime.Now > parsedDate)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// When nobody is signed in, the saved check date is cleared. When signed in, a refresh
        /// happens if no date is saved, the saved text does not parse, or seven or more days have
        /// passed. For example, 6.5 days since the last check skips the refresh, while 7 days
        /// triggers it. Any exception also leads to a refresh attempt.
        /// </summary>
        private void CheckAOCCTicketExpireDateAndRefresh()
        {
            try
            {
                if (string.IsNullOrEmpty(_loginUser.LoginUser))
                {
                    UserVariables.UCheckTicketDate = "";
                    return;
                }

                DateTime savedDate;
                // The || chain stops at the first true test, so savedDate is used only after
                // TryParse has succeeded.
                bool shouldRefresh = string.IsNullOrEmpty(UserVariables.UCheckTicketDate) ||
                                     !DateTime.TryParse(UserVariables.UCheckTicketDate, out savedDate) ||
                                     (DateTime.Now - savedDate).TotalDays >= 7;

                if (shouldRefresh)
                {
                    RefreshTicketAndSaveCheckDate(DateTime.Now);
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Error($"[DisplayWidgetCenter::CheckTicketExpireDateAndRefresh] Error: {ex.ToString()}");
                RefreshTicketAndSaveCheckDate(DateTime.Now); // Ensure something is set even on error
            }
        }

        /// <summary>
        /// Without a ticket nothing happens and the check date stays unchanged, so the next check
        /// tries again. Otherwise today is stored as yyyy-MM-dd first. The CN path starts the token
        /// refresh on the pool without waiting and copies RegistryHelper.Ticket. The global path
        /// asks for the ticket's expiry and logs out when the answer is "Ticket Expired".
        /// </summary>
        private void RefreshTicketAndSaveCheckDate(DateTime date)
        {
            try
            {
                if (string.IsNullOrEmpty(_loginUser.Ticket))
                {
                    return;
                }

                UserVariables.UCheckTicketDate = date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
              
                if (IsLocatedChina)
                {
                    Task.Run(() => BriveriaCNAccountHelper.RefreshAccessTokenAsync(_loginUser.RefreshToken));
                    _loginUser.Ticket = RegistryHelper.Ticket;
                } else {
                    string tokenExpireTime = BriveriaAccountHelper.CheckTicket(_loginUser.Ticket);
                    if (tokenExpireTime == "Ticket Expired")
                    {
                        UserLogoutProcess();
                    }

                    Serilog.Log.Information($"[DisplayWidgetCenter::RefreshTicketAndSaveDate] TK Expire Time: {tokenExpireTime} Check Date: {UserVariables.UCheckTicketDate}");
                }

            }
            catch (Exception ex)
            {
                Serilog.Log.Error($"[DisplayWidgetCenter::RefreshTicketAndSaveDate] Error: {ex.ToString()}");
            }
        }

        /// <summary>
        /// Passes the flag to pageTab.LockDeviceList on the UI thread. SetDeviceListMask passes
        /// false and EnumDevice passes true.
        /// </summary>
        private void SetTabButtonEnable(bool isEnable)
        {
            Action action = () =>
            {
                pageTab.LockDeviceList(isEnable);
            };
            this.Dispatcher.Invoke(action);
        }

        /// <summary>
        /// Null or empty input leaves the combo box untouched. Initial replaces the items. Add
        /// prefixes each new name with a 1-based position: if the list shows "No Support Device",
        /// the new names replace it and are numbered from 1; otherwise numbering continues after
        /// the existing entries. For example, two existing entries plus X and Y give "3.X" and
        /// "4.Y". The incoming list is changed in place, and the first item is selected again.
        /// </summary>
        private void SetEnumDeviceToList(ListBehavior behavior, IList<String> deviceList)
        {
            try
            {
                if (deviceList == null)
                {
                    return;
                }

                if (deviceList.Count == 0)
                {
                    return;
                }

                if (behavior == ListBehavior.Initial)
                {
                    Action action = () =>
                    {
                        pageTab.MonitorName.ItemsSource = deviceList;
                        pageTab.MonitorName.SelectedIndex = 0;
                    };
                    this.Dispatcher.Invoke(action);
                }
                else if (behavior == ListBehavior.Add)
                {
                    IList<String> tempList = new List<String>();
                    // detected devices from lightbar
                    tempList = this.Dispatcher.Invoke(() => pageTab.MonitorName.ItemsSource.Cast<string>().ToList());

                    if (tempList.Contains("No Support Device") && deviceList.Count != 0)
                    {
                        for (int i = 0; i < deviceList.Count; i++)
                        {
                            deviceList[i] = (i + 1).ToString() + "." + deviceList[i];
                        }

                        Action action = () =>
                        {
                            pageTab.MonitorName.ItemsSource = deviceList;
                            pageTab.MonitorName.SelectedIndex = 0;
                        };
                        this.Dispatcher.Invoke(action);
                    }
                    else
                    {
                        for (int i = 0; i < deviceList.Count; i++)
                        {
                            deviceList[i] = (tempList.Count + i + 1).ToString() + "." + deviceList[i];
                        }

                        tempList = tempList.Concat(deviceList).ToList();

                        Action action = () =>
                        {
                            pageTab.MonitorName.ItemsSource = tempList;
                            pageTab.MonitorName.SelectedIndex = 0;
                        };
                        this.Dispatcher.Invoke(action);
                    }
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Error($"[DisplayWidgetCenter::SetEnumDeviceToList] Error: {ex.ToString()}");
            }
        }

        /// <summary>
        /// Shows the placeholder list from DisplayMask, locks the tab buttons and puts the
        /// game-visual page into loading style. IsMaskEnable is true only for the duration of this
        /// call.
        /// </summary>
        private void SetDeviceListMask()
        {
            IsMaskEnable = true;
            IsLoadAndSet = false;
            SetEnumDeviceToList(ListBehavior.Initial, displayManager.DisplayMask()); // display mask message
            SetTabButtonEnable(false);
            pageGameVisual.SetLoadingStyle(true);
            MainFrame.Navigate(pageGameVisual);
            IsLoadAndSet = true;
            IsMaskEnable = false;
        }

        /// <summary>
        /// Runs on the thread pool. LightBar and Glasses skip the VCP probe and always take the
        /// supported path, with IsBriveriaVCP forced true.
        /// </summary>
        private void InitialDisplaySettings()
        {
            if (DeviceStatus.Series != ProductLine.LightBar && DeviceStatus.Series!=ProductLine.Glasses)
            {
                // For other series the support check decides IsBriveriaVCP. When it passes, HDR
                // support is read for the selected monitor on the UI thread.
                DisplayVariables.IsBriveriaVCP = displayManager.CheckDisplaySupportStatus();

                if (DisplayVariables.IsBriveriaVCP)
                {
                    Action action = () =>
                    {
                        DisplayVariables.IsHDRNative = getHDRInfo.IsDeviceHDRSupport((string)pageTab.MonitorName.SelectedItem);
                        pageSystemSettings.LoadHDRSupport();
                    };

                    this.Dispatcher.Invoke(action);
                }

                if (DeviceStatus.isBRIVERIADisplayExist)
                {
                    Action action = () =>
                    {
                        pageMultiScreen.GetSetMultiFrame();
                    }; // need a delay time to check
                    this.Dispatcher.Invoke(action);
                }
            }

            if (DisplayVariables.IsBriveriaVCP || IsDebugMode||DeviceStatus.Series==ProductLine.LightBar || DeviceStatus.Series==ProductLine.Glasses)
            {
                DisplayVariables.IsBriveriaVCP = true;
                IsLoadAndSet = false;
                SupportState();
                IsLoadAndSet = true;
            }
            else
            {
                ProductLine LineNum = Utils.GetProductLine(Utils.ExtractAndCleanString(DeviceStatus.DeviceName));
                // The warning appears only when IsDDCCIValid is false and the cleaned device name
                // maps to a known product line. The unsupported state is applied in every case.
                if (!DisplayVariables.IsDDCCIValid && !DisplayVariables.IsBriveriaVCP && LineNum != ProductLine.NONE)
                    CheckAndShowDDCCIWarningMessage();
                NonSupportState();
            }

            IsFirstInit = false;
        }

        /// <summary>
        /// Selects the first device, then sets PresentMonitor.ptr from the last DeviceList entry
        /// whose friendly name appears in the selected text. With no match, ptr keeps its previous
        /// value. IsSetPBP is then reset and the handle passed to the multi-screen page.
        /// </summary>
        private void UpdateDisplayHandler()
        {
            pageTab.MonitorName.SelectedIndex = 0;
            string selectmonitorname = pageTab.MonitorName.SelectedItem.ToString();
            foreach (DeviceInfoToDDC device in MainWindow.PresentMonitor.DeviceList)
            {
                if (selectmonitorname.Contains(device.DeviceFriendName))
                {
                    MainWindow.PresentMonitor.ptr = device.PhyMonitorIntptr;
                }
            }

            DisplayVariables.IsSetPBP = false;
            pageMultiScreen.SetHandler(MainWindow.PresentMonitor.ptr);
        }

        /// <summary>
        /// LightBar devices update only the tab page. Other series mark four pages as supported and
        /// run the power-saving check, which may show a modal dialog, on the UI thread. The
        /// game-visual and game-plus modes are then initialised from the calling thread.
        /// </summary>
        private void SupportState()
        {
            Action action = () =>
            {
                if (DeviceStatus.Series != ProductLine.LightBar)
                {
                    pageGameVisual.SetSupportStatus(true);
                    pageGamePlus.SetSupportStatus(true);
                    pageSystemSettings.SetSupportStatus(true);
                    pageApplicationSettings.SetSupportStatus(true);
                    CheckPowerSavingInitialStatus();
                }

                pageTab.SetSupportStatus(true);
            };
            this.Dispatcher.Invoke(action);

            if (DeviceStatus.Series != ProductLine.LightBar)
            {
                IsLoadAndSet = false;
                pageGameVisual.InitialMode(); // initial PowerSaving Status by PowerManager
                IsLoadAndSet = true;
                pageGamePlus.InitialMode();
            }
        }

        private void NonSupportState()
        {
            Action action = () =>
            {
                pageTab.SetSupportStatus(false);
                pageGameVisual.SetSupportStatus(false);
                pageSystemSettings.SetSupportStatus(false);
            };
            this.Dispatcher.Invoke(action);
        }

        /// <summary>
        /// Acts only when power saving is on and PriviToPowerSavingManager did not turn it on. Some
        /// series show MainStreamSwitchReminder_String instead of the usual text. OK switches to
        /// normal power; any other result keeps power saving and only logs. LoadStatus then
        /// refreshes the game-visual page.
        /// </summary>
        private void CheckPowerSavingInitialStatus()
        {
            if (DisplayVariables.IsPowerSavingMode && !PriviToPowerSavingManager.IsPowerSavingExecutedByPSManager)
            {
                string PowerSettingsWindowTitle = DeviceStatus.DeviceLanguageDictionary["PowerSettings_String"] as string;
                string SwitchReminder = DeviceStatus.DeviceLanguageDictionary["SwitchReminder_String"] as string;
                string Confirm_String = DeviceStatus.DeviceLanguageDictionary["Confirm_String"] as string;
                if (DeviceStatus.Series == ProductLine.MainStream || DeviceStatus.Series == ProductLine.ProArt)
                {
                    SwitchReminder = DeviceStatus.DeviceLanguageDictionary["MainStreamSwitchReminder_String"] as string;
                }

                OkCancelWindow PowerSettingUWPWindow = new OkCancelWindow(Height, Width, OkCancelWindow.WindowId.PowerSettingWindow, PowerSettingsWindowTitle, SwitchReminder, false);
                PowerSettingUWPWindow.ButtonOk.Content = Confirm_String;
                PowerSettingUWPWindow.ShowDialog();

                pageSystemSettings.SetPresentMonitor(MainWindow.PresentMonitor.ptr);

                if (PowerSettingUWPWindow.Result == OkCancelWindow.ButtonId.Ok)
                {
                    SetNormalMode();
                }
                else
                {
                    SetPowerSavingMode();
                }

                pageGameVisual.LoadStatus();
            }
        }

        private void SetPowerSavingMode()
        {
            Serilog.Log.Information("[DisplayWidgetCenter::BtnConfirm_Click] Stay PowerSaving !!");
        }

        private void SetNormalMode()
        {
            try
            {
                pageSystemSettings.SetNormalPowerMode(true);
                Serilog.Log.Information("[DisplayWidgetCenter::BtnCancel_Click] Set STD Mode !!");
            }
            catch
            {
                Serilog.Log.Error("[DisplayWidgetCenter::BtnCancel_Click] Set STD Mode Crash !!");
            }
        }

        /// <summary>
        /// Adds the dictionary to this window's merged dictionaries on every call without removing
        /// earlier ones. For repeated keys, WPF uses the dictionary added last.
        /// </summary>
        private void SetLanguageDictionary()
        {
            languageManager.GetResourceDictionaryByDisplay();
            this.Resources.MergedDictionaries.Add(DeviceStatus.DeviceLanguageDictionary); // default english
        }

        /// <summary>
        /// Sets the title, background and divider lines for the three ThemeStyle values handled.
        /// Slot 0 of the application's merged dictionaries is treated as the theme slot and
        /// replaced outright, so it must already exist.
        /// </summary>
        private void SetMainWindowThemeStyle()
        {
            ResourceDictionary Theme = new ResourceDictionary();
            VLine.Visibility = Visibility.Hidden;
            HLine.Visibility = Visibility.Hidden;

            if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
            {
                TitleName.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                TitleGrid.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));

                var brush = new ImageBrush();

                BitmapFrame bitmap_img =
                    BitmapFrame.Create(Application.GetResourceStream(new Uri("UIContent/ROG/DWC_BG@3x.png", UriKind.Relative)).Stream);
                brush.ImageSource = bitmap_img;
                BackGroundGrid.Background = brush;
                Theme.Source = new Uri(@"..\Themes\Theme_ROG.xaml", UriKind.Relative);
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
            {
                BackGroundGrid.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#f1f3f7"));
                TitleName.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                TitleGrid.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                Theme.Source = new Uri(@"..\Themes\Theme_STD.xaml", UriKind.Relative);
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
            {
                VLine.Visibility = Visibility.Visible;
                HLine.Visibility = Visibility.Visible;
                TitleName.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                TitleGrid.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#7D17191e"));
                BackGroundGrid.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                Theme.Source = new Uri(@"..\Themes\Theme_ProArt.xaml", UriKind.Relative);
            }

            System.Windows.Application.Current.Resources.MergedDictionaries[0] = Theme;
        }

        /// <summary>
        /// pageTab is always updated; other pages are updated only if already built. An exception
        /// stops the remaining updates, including the window's own style, and is only logged.
        /// </summary>
        public void SetAllThemeStyle()
        {
            try
            {
                Serilog.Log.Debug($"[DisplayWidgetCenter::SetThemeStyle] Set to: {DeviceStatus.DeviceTheme}");
                
                pageTab.SetThemeStyle();

                if (GameVisualPageIfInitialized != null)
                {
                    pageGameVisual.SetThemeStyle();
                }

                if (MultiScreenIfInitialized != null)
                {
                    pageMultiScreen.SetThemeStyle();
                }

                if (HotKeyPageIfInitialized != null)
                {
                    pageHotKeyPage.SetThemeStyle();
                }

                if (AppSyncPageIfInitialized != null)
                {
                    pageAppSync.SetThemeStyle();
                }

                if (AiAdvisorPageIfInitialized != null)
                {
                    pageAiAdvisor.SetThemeStyle();
                }

                if (SystemSettingsPageIfInitialized != null)
                {
                    pageSystemSettings.SetThemeStyle();
                }

                if (ApplicationSettingsIfInitialized != null)
                {
                    pageApplicationSettings.SetThemeStyle();
                }

                SetMainWindowThemeStyle();
            }
            catch
            {
                Serilog.Log.Error("[DisplayWidgetCenter::SetThemeStyle] Set Fail !");
            }
        }

        /// <summary>
        /// Created by the first NavigateToView call and reused after that.
        /// </summary>
        private FeaturePage _featurePageInstance;
        private readonly DeviceContentSettings _sharedDeviceSettings;
    }
}
