/*
 * Runs the main settings window. The constructor builds the managers, loads user config and
 * logging, and prepares the tab page and the loading-mask page; the Loaded handler then subscribes
 * to display, power and virtual-screen events and starts the first device enumeration. Later
 * device changes come in through WndProc, SystemEvents and virtual-screen callbacks and end in
 * ReEnumDeviceList, which debounces by cancelling older runs and rebuilds the list and pages
 * through EnumDevice. After a system resume, a gate keyed by a generation number keeps HID events
 * ignored until an 8 s grace timer has fired and any re-enumeration registered meanwhile has
 * finished. Pages call back through CallFromPage, and static holders such as PresentMonitor,
 * UserVariables, DisplayVariables and DeviceStatus carry the shared device and user state.
 */
#nullable disable
using DisplayWidgetCenter.GameAssistSettings;
using Microsoft.Win32;
using BriveriaDisplayMonitorInfoCLR;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using Path = System.IO.Path;

namespace DisplayWidgetCenter
{
  public partial class MainWindow : Window
  {
    /// <summary>
    /// dbch_devicetype codes of the DEV_BROADCAST_HDR header.
    /// </summary>
    public const int DBT_DEVTYP_DEVICEINTERFACE = 5;
    public const int DBT_DEVTYP_VOLUME = 2;
    public const int DBT_DEVTYP_PORT = 3;
    public const int DBT_DEVTYP_NET = 4;
    /// <summary>
    /// WndProc passes this message's wParam to SystemPowerGuard.OnPowerBroadcast, the same call
    /// MainWindowPowerNotifyCallback makes for registered power notifications, so suspend and
    /// resume reach SystemPowerGuard by either route.
    /// </summary>
    private const int WM_POWERBROADCAST = 536;
    /// <summary>
    /// Post-resume grace window, used by BeginMca02HidResumeGate and ReEnumDeviceList.
    /// </summary>
    private const int ResumeGraceMs = 8000;
    /// <summary>
    /// True from mouse down on a size grip until mouse up; Resizing_Form ignores moves at all
    /// other times.
    /// </summary>
    private bool ResizeInProcess;

    public event EventHandler<MainWindow.IntPtrEventArgs> IntPtrUpdated;

    /// <summary>
    /// The null-conditional call makes raising the event a no-op when nothing has subscribed;
    /// handlers receive this window as the sender.
    /// </summary>
    public virtual void OnIntPtrUpdated(MainWindow.IntPtrEventArgs e) => this.IntPtrUpdated?.Invoke(this, e);

    /// <summary>
    /// The call order matters. InitialMethod creates userConfigClass, displayManager and
    /// notifyIcon, which InitialUserConfig, SetDeviceListMask and CreateNotifyIconMenu then
    /// dereference. InitialPages creates pageLightBarEffect before anything enumerates light bars.
    /// Device enumeration does not start here; MainWindow_Loaded starts it.
    /// </summary>
    public MainWindow()
    {
      this.InitializeComponent();
      // The coordinator lives as long as the window. Both CloseMainWindowProcessAsync and
      // MainWindow_Closing dispose it and set the field to null, so whichever runs second skips
      // the dispose through the null-conditional call.
      this.gameAssistImuStartupCoordinator = new GameAssistImuStartupCoordinator();
      this.gameAssistImuStartupCoordinator.Start();
      // IsFirstInit stays true until InitialDisplaySettings or a completed ReEnumDeviceList sets
      // it back to false.
      this.IsFirstInit = true;
      this.GetSetOEMMode();
      this.CreateAiBubbleWindow();
      this.CreateAppDataFolder();
      this.InitialLog();
      this.InitialMethod();
      this.InitialUserConfig();
      this.InitialAppEventLog();
      this.InitialPages();
      this.SetDeviceListMask();
      this.ReSizeMainWindow();
      // IsAddNotifyIcon is a readonly field initialised to true and not changed here, so the tray
      // icon and its menu are created on every start.
      if (this.IsAddNotifyIcon)
        this.CreateNotifyIconMenu();
      this._sharedDeviceSettings = new DeviceContentSettings();
      // Runs last, so a "hide" argument acts on a window whose tray icon already exists; the user
      // can bring the window back from that icon.
      this.GetStartupCommand();
    }

    /// <summary>
    /// This is an event handler, so it is async void and nothing awaits its completion. Every step
    /// after the first await continues on the UI thread.
    /// </summary>
    private async void MainWindow_Loaded(object sender, RoutedEventArgs e)
    {
      // Awaiting an empty delegate at ContextIdle priority lets the dispatcher finish pending
      // layout, rendering and input work before the slower startup steps below run.
      await this.Dispatcher.InvokeAsync(() => { }, DispatcherPriority.ContextIdle);
      this.ResetRegRecorder();
      this.aIEngineUpdater.DeleteAiEngineSetupFile();
      this.pageGameVisual.SetAutoPivotStatus(false);
      // Takes the first monitor snapshot and subscribes to display, virtual-screen and power
      // events. OnDisplaySettingsChanged drops every event until _isDisplayInitialized is set at
      // the end of this call.
      this.GetDisplayStatusAndDelegateEvent();
      this.CheckDailyUsage_Procedure();
      // Awaited so that ActivateDeviceFunctionsAfterReady runs only after the first enumeration.
      // EnumDevice awaits PromptUserForProductRegistration, which waits for its dialog's Closed
      // event, so this await also lasts until any registration dialog shown at startup is closed.
      await this.StartEnumProcess();
      // ColorCalibrationExecutor is created in this method unless the ColorCalibration case of
      // CallFromPage has already created it.
      this.ActivateDeviceFunctionsAfterReady();
    }

    private void CreateAppDataFolder() => PluginAndConfigFileHelper.CreateAppDataFolder();

    /// <summary>
    /// 確認程式目錄下是否有 IsOEMMode.txt
    /// </summary>
    private void GetSetOEMMode() => MainWindow.IsOEMDebugMode = this.CheckFileExists("IsOEMMode.txt");

    /// <summary>
    /// Only the first argument after the executable path is examined, and it is lower-cased before
    /// comparing. "app.exe HIDE" hides the window, while "app.exe /x hide" or no argument leaves it
    /// visible.
    /// </summary>
    private void GetStartupCommand()
    {
      string[] commandLineArgs = Environment.GetCommandLineArgs();
      if (commandLineArgs.Length <= 1 || !(commandLineArgs[1].ToLower() == "hide"))
        return;
      this.WindowState = WindowState.Minimized;
      // The delay continues on a thread-pool thread, so the hide is marshalled back to the UI
      // thread with Dispatcher.Invoke. The window is already minimized during the 500 ms wait.
      Task.Delay(500 /*0x01F4*/).ContinueWith(_ => this.Dispatcher.Invoke(() => this.HideMainWindow()));
    }

    /// <summary>
    /// Same minimize, hide and balloon sequence that btnClose_Click uses when the tray icon is
    /// enabled; the balloon is requested with a 50 ms timeout.
    /// </summary>
    private void HideMainWindow()
    {
      this.SetMainWindowMiniHide();
      this.ShowNotifyTips(50);
    }

    /// <summary>
    /// Called once from MainWindow_Loaded. CloseMainWindowProcessAsync later removes the
    /// display-settings and virtual-screen subscriptions and unregisters the power notifications.
    /// </summary>
    private void GetDisplayStatusAndDelegateEvent()
    {
      this._previousMonitorInfoList = EnumDisplay.GetMonitorInfoList();
      SystemEvents.DisplaySettingsChanged += new EventHandler(this.OnDisplaySettingsChanged);
      VirtualScreenIpcService.Instance.VirtualScreenClosed += new System.Action(this.OnVirtualScreenClosedRestoreDisplayHandler);
      VirtualScreenIpcService.Instance.VirtualScreenProcessExited += new System.Action(this.OnVirtualScreenClosedRestoreDisplayHandler);
      SystemPowerGuard.Suspended += new System.Action(this.OnSystemSuspended);
      SystemPowerGuard.Resumed += new System.Action(this.OnSystemResumed);
      // The helper delivers power notifications to MainWindowPowerNotifyCallback. If registration
      // fails, the failure is only logged, and power transitions still reach SystemPowerGuard
      // through WM_POWERBROADCAST in WndProc.
      this._powerNotificationHelper = new PowerNotificationHelper(new PowerNotificationHelper.DeviceNotifyCallbackRoutine(this.MainWindowPowerNotifyCallback));
      if (!this._powerNotificationHelper.RegisterPowerNotifications())
        global::Serilog.Log.Information("[DisplayWidgetCenter::GetDisplayStatusAndDelegateEvent] Failed to register power notifications.");
      this._isDisplayInitialized = true;
    }

    /// <summary>
    /// Forwards the notification type to SystemPowerGuard and always returns 0 to the helper.
    /// </summary>
    private int MainWindowPowerNotifyCallback(IntPtr context, int type, IntPtr setting)
    {
      SystemPowerGuard.OnPowerBroadcast(type);
      return 0;
    }

    /// <summary>
    /// Closing the HID gate first bumps the generation. Any grace timer or re-enumeration report
    /// still pending from an earlier resume then ignores itself. The polling timers are stopped
    /// through BeginInvoke, so this handler does not wait for them.
    /// </summary>
    private void OnSystemSuspended()
    {
      this.CloseMca02HidGate();
      this.Dispatcher.BeginInvoke((Action) (() => this.SetTimerStatus(false)));
      global::Serilog.Log.Information("[DisplayWidgetCenter::OnSystemSuspended] Pause all DDC/CI-polling !!");
    }

    /// <summary>
    /// Runs in two halves. On the calling thread it takes a fresh generation number, switches HID
    /// handling off at once and cancels any debounced HID event, so WndProc drops HID events
    /// immediately. The gate bookkeeping is queued to the UI thread, where BeginMca02HidResumeGate
    /// abandons it if a later suspend, resume or shutdown has already moved the generation on.
    /// </summary>
    private void OnSystemResumed()
    {
      int hidGate = Interlocked.Increment(ref this._resumeHidGateGeneration);
      Volatile.Write(ref this._isHidEventProcessingEnabled, 0);
      this.CancelMca02HidDebounce();
      this.Dispatcher.BeginInvoke((Action) (() => this.BeginMca02HidResumeGate(hidGate)));
    }

    /// <summary>
    /// Starts a resume gate. HID processing stays off until the 8000 ms grace timer has fired and
    /// no re-enumeration registered through RegisterResumeReEnum is still running; whichever
    /// finishes second opens the gate. Example: the grace timer fires at 8 s while a re-enumeration
    /// is still running, so OnMca02HidResumeGraceElapsed only records it. When that run ends,
    /// CompleteResumeReEnum sees the elapsed flag and opens the gate.
    /// </summary>
    private void BeginMca02HidResumeGate(int generation)
    {
      lock (this._resumeHidGateLock)
      {
        // Skips stale requests. A generation mismatch means another suspend, resume or close
        // happened after this resume was queued, and a shutdown that has started must not reopen
        // HID handling.
        if (generation != this._resumeHidGateGeneration || this._closeMainWindowProcessStarted != 0)
          return;
        this._isMca02HidGateActive = true;
        this._isResumeGraceElapsed = false;
        this._resumeReEnumCts = null;
      }
      // A timer left over from an earlier resume is stopped before it is replaced, so only the
      // newest timer can tick.
      DispatcherTimer resumeGraceTimer = this._resumeHidGateTimer;
      if (resumeGraceTimer != null)
        resumeGraceTimer.Stop();
      this._resumeHidGateTimer = new DispatcherTimer()
      {
        Interval = TimeSpan.FromMilliseconds(ResumeGraceMs)
      };
      // The lambda captures this resume's generation, so a tick is ignored if the generation has
      // moved on by the time it fires.
      this._resumeHidGateTimer.Tick += new EventHandler((_, __) => this.OnMca02HidResumeGraceElapsed(generation));
      this._resumeHidGateTimer.Start();
      global::Serilog.Log.Information("[DisplayWidgetCenter::BeginMca02HidResumeGate] MCA02 HID event processing paused. Generation: {Generation}", generation);
    }

    /// <summary>
    /// Runs on the UI thread from the DispatcherTimer. Stopping the timer makes the tick one-shot.
    /// Polling restarts here even when the gate still has to wait for a pending re-enumeration.
    /// </summary>
    private void OnMca02HidResumeGraceElapsed(int generation)
    {
      bool openGateNow;
      lock (this._resumeHidGateLock)
      {
        if (generation != this._resumeHidGateGeneration || !this._isMca02HidGateActive)
          return;
        DispatcherTimer resumeGraceTimer = this._resumeHidGateTimer;
        if (resumeGraceTimer != null)
          resumeGraceTimer.Stop();
        this._isResumeGraceElapsed = true;
        // The gate can open now only if no re-enumeration is registered; otherwise
        // CompleteResumeReEnum opens it when that run finishes.
        openGateNow = this._resumeReEnumCts == null;
      }
      this.SetTimerStatus(true);
      global::Serilog.Log.Information("[DisplayWidgetCenter::OnSystemResumed] Resume GraceMs !!");
      if (!openGateNow)
        return;
      this.OpenMca02HidGate(generation, null);
    }

    /// <summary>
    /// Shared by suspend and shutdown. The generation increment and the zeroed enable flag take
    /// effect at once on any thread. Clearing the gate flags and stopping the grace timer are
    /// queued to the UI thread, which owns the timer.
    /// </summary>
    private void CloseMca02HidGate()
    {
      Interlocked.Increment(ref this._resumeHidGateGeneration);
      Volatile.Write(ref this._isHidEventProcessingEnabled, 0);
      this.CancelMca02HidDebounce();
      this.Dispatcher.BeginInvoke((Action) (() =>
      {
        lock (this._resumeHidGateLock)
        {
          this._isMca02HidGateActive = false;
          this._isResumeGraceElapsed = false;
          this._resumeReEnumCts = null;
        }
        DispatcherTimer resumeGraceTimer = this._resumeHidGateTimer;
        if (resumeGraceTimer == null)
          return;
        resumeGraceTimer.Stop();
      }));
    }

    /// <summary>
    /// Called by ReEnumDeviceList before its debounce wait. While a resume gate is active, this
    /// run's token source becomes the one the gate waits for, replacing any earlier registration,
    /// and the current generation is returned. Otherwise 0 is returned, which ReEnumDeviceList
    /// reads as nothing to report back.
    /// </summary>
    private int RegisterResumeReEnum(CancellationTokenSource cts)
    {
      lock (this._resumeHidGateLock)
      {
        if (!this._isMca02HidGateActive)
          return 0;
        this._resumeReEnumCts = cts;
        return this._resumeHidGateGeneration;
      }
    }

    /// <summary>
    /// Runs on the UI thread. A report is dropped if the generation changed, the gate has already
    /// closed, or a newer run replaced this token source, so only the latest registered run can
    /// release the gate. The gate opens here only if the grace period has already elapsed;
    /// otherwise the grace tick opens it, because the registration is now cleared.
    /// </summary>
    private void CompleteResumeReEnum(int generation, CancellationTokenSource cts) => this.Dispatcher.BeginInvoke((Action) (() =>
    {
      bool openGateNow = false;
      lock (this._resumeHidGateLock)
      {
        if (generation != this._resumeHidGateGeneration || !this._isMca02HidGateActive || this._resumeReEnumCts != cts)
          return;
        this._resumeReEnumCts = null;
        openGateNow = this._isResumeGraceElapsed;
      }
      if (!openGateNow)
        return;
      this.OpenMca02HidGate(generation, null);
    }));

    /// <summary>
    /// Final check under the lock: the gate must still belong to this generation and still be
    /// active. When a token source is passed it must also still be the registered one; a null cts
    /// skips that test. HID processing is switched back on only after the state is updated.
    /// </summary>
    private void OpenMca02HidGate(int generation, CancellationTokenSource cts)
    {
      lock (this._resumeHidGateLock)
      {
        if (generation != this._resumeHidGateGeneration || !this._isMca02HidGateActive || cts != null && this._resumeReEnumCts != cts)
          return;
        this._isMca02HidGateActive = false;
        this._resumeReEnumCts = null;
      }
      Volatile.Write(ref this._isHidEventProcessingEnabled, 1);
      global::Serilog.Log.Information("[DisplayWidgetCenter::OpenMca02HidGate] MCA02 HID event processing resumed. Generation: {Generation}", generation);
    }

    /// <summary>
    /// Subscribed to both the closed and the process-exited events, so one virtual-screen shutdown
    /// can call this twice. The second call starts a new ReEnumDeviceList, which cancels the first
    /// after its debounce wait. The refresh passes requireVirtualScreenStopped, so the state is
    /// checked again after that wait.
    /// </summary>
    private void OnVirtualScreenClosedRestoreDisplayHandler()
    {
      try
      {
        this.Dispatcher.BeginInvoke((Action) (() =>
        {
          // Checked on the UI thread at dispatch time. If the window is closing or the virtual
          // screen is still running, this call does not refresh.
          if (this._closeMainWindowProcessStarted != 0 || VirtualScreenIpcService.Instance.IsVirtualScreenRunning())
          {
            global::Serilog.Log.Information("[DisplayWidgetCenter::OnVirtualScreenClosedRestoreDisplayHandler] Deferred device refresh: VirtualScreen is running or DWC is closing.");
          }
          else
          {
            global::Serilog.Log.Information("[DisplayWidgetCenter::OnVirtualScreenClosedRestoreDisplayHandler] VirtualScreen closed; re-enumerating devices to restore DDC control.");
            // The returned task is not awaited; HandleDeviceChangeAsync catches and logs its own
            // failures.
            this.HandleDeviceChangeAsync(true);
          }
        }));
      }
      catch (Exception ex)
      {
        global::Serilog.Log.Error($"[DisplayWidgetCenter::OnVirtualScreenClosedRestoreDisplayHandler] Error: {ex}");
      }
    }

    /// <summary>
    /// Marshals synchronously to the UI thread with Dispatcher.Invoke before comparing. The stored
    /// snapshot is replaced whenever the count differs, whether or not a re-enumeration starts, so
    /// the next event compares against the latest layout.
    /// </summary>
    private void OnDisplaySettingsChanged(object sender, EventArgs e)
    {
      try
      {
        this.Dispatcher.Invoke(() =>
        {
          if (!this._isDisplayInitialized)
            return;
          List<MonitorInfo> monitorInfoList = EnumDisplay.GetMonitorInfoList();
          if (!this.AreMonitorInfoListsEqual(this._previousMonitorInfoList, monitorInfoList))
          {
            if (VirtualScreenIpcService.Instance.IsVirtualScreenRunning())
            {
              global::Serilog.Log.Information("[DisplayWidgetCenter::OnDisplaySettingsChanged] DisplaySettingsChanged during VirtualScreen session, skip ReEnum");
              this._previousMonitorInfoList = monitorInfoList;
            }
            else
            {
              global::Serilog.Log.Information("[DisplayWidgetCenter::OnDisplaySettingsChanged] DisplaySettingsChanged, ReEnum Device");
              // Same preparation as the monitor branch of WndProc. isReEnum makes EnumDevice clear
              // old screen data, and the display handler process is torn down before the
              // re-enumeration starts on a pool thread.
              this.isReEnum = true;
              this.displayManager.DestroyDisplayHandlerProcess();
              Task.Run(() => this.ReEnumDeviceList());
              this._previousMonitorInfoList = monitorInfoList;
            }
          }
        });
      }
      catch (Exception ex)
      {
        global::Serilog.Log.Error($"[DisplayWidgetCenter::OnDisplaySettingsChanged] Error: {ex}");
      }
    }

    /// <summary>
    /// Equality is decided by count alone. Example: a resolution change on the same two monitors
    /// compares 2 with 2, so no re-enumeration starts; plugging in a third compares 2 with 3 and
    /// starts one.
    /// </summary>
    private bool AreMonitorInfoListsEqual(
      List<MonitorInfo> list1,
      List<MonitorInfo> list2)
    {
      return list1.Count == list2.Count;
    }

    /// <summary>
    /// 建立 AIBubbleWindow
    /// </summary>
    public void CreateAiBubbleWindow() => this.AIBubbleWindowInstance = AIBubbleWindow.GetInstance();

    /// <summary>
    /// 設定註冊表
    /// </summary>
    private void ResetRegRecorder() => this.displayManager.GetRecorderAndResetCheckStatus();

    /// <summary>
    /// Serialises enumerations by cancellation. A new call cancels the running EnumDevice's token,
    /// installs its own source and then awaits its own enumeration. EnumDevice checks the token at
    /// only two points, so a cancelled run stops at its next checkpoint rather than at once.
    /// </summary>
    private async Task StartEnumProcess()
    {
      object lockObject = this._lock;
      bool lockTaken = false;
      CancellationTokenSource cts;
      try
      {
        // The lock guards only the swap of _cts; the await below runs outside it.
        Monitor.Enter(lockObject, ref lockTaken);
        if (this._cts != null)
          this._cts.Cancel();
        this._cts = new CancellationTokenSource();
        cts = this._cts;
      }
      finally
      {
        if (lockTaken)
          Monitor.Exit(lockObject);
      }
      try
      {
        await this.EnumDevice(cts.Token);
      }
      finally
      {
        lockTaken = false;
        try
        {
          Monitor.Enter(lockObject, ref lockTaken);
          // The field is cleared only if it still holds this call's source, so a source installed
          // by a newer call stays in place. This call's source is disposed either way.
          if (this._cts == cts)
            this._cts = null;
          cts.Dispose();
        }
        finally
        {
          if (lockTaken)
            Monitor.Exit(lockObject);
        }
      }
    }

    /// <summary>
    /// Called without await from EnumDevice, so the firmware check overlaps the ticket check and
    /// the registration prompt. Every exception is caught and logged, so the returned task never
    /// faults.
    /// </summary>
    private async Task UpdateDisplayFirmwareReminderAsync()
    {
      try
      {
        await this.fWUpdateManager.CheckDisplayNewFWVersionAsync();
        this.pageTab.SetNewFWReminderIcon(FWUpdateManager.CheckIsShowFWUpgradeIcon());
      }
      catch (Exception ex)
      {
        global::Serilog.Log.Error($"[MainWindow::UpdateDisplayFirmwareReminderAsync] Error: {ex}");
      }
    }

    /// <summary>
    /// Runs once, after the first enumeration. Each page property used here is lazy, so these calls
    /// create the AI advisor, multi-screen, hot-key, app-sync and system-settings pages on the UI
    /// thread if they do not exist yet.
    /// </summary>
    private void ActivateDeviceFunctionsAfterReady()
    {
      this.pageAiAdvisor.SyncLoginUser(this._loginUser);
      this.pageAiAdvisor.GetSetVoiceControlByUserSettings();
      this.pageMultiScreen.SetThemeStyle();
      this.pageHotKeyPage.SetThemeStyle();
      this.pageHotKeyPage.ApplyHotKeyRuntimeState();
      this.pageAppSync.SetThemeStyle();
      this.pageAiAdvisor.SetThemeStyle();
      this.pageSystemSettings.SetThemeStyle();
      // Kept if the ColorCalibration case in CallFromPage has already created it.
      this.colorCalibrationExecutor ??= new ColorCalibrationExecutor();
    }

    //建立所需物件與實例
    private void InitialMethod()
    {
      // Must run before InitialUserConfig and SetDeviceListMask, which use userConfigClass and
      // displayManager. fWUpdateManager and languageManager are first used later, in EnumDevice
      // and SetLanguageDictionary.
      this.notifyIcon = new System.Windows.Forms.NotifyIcon();
      this.getHDRInfo = new HDRInfo();
      this.aIEngineUpdater = new AIEngineUpdater();
      this.displayManager = new DisplayManager();
      this.fWUpdateManager = new FWUpdateManager();
      this.languageManager = new LanguageManager();
      this.userConfigClass = new UserConfigClass();
    }

    //Log 初始化
    private void InitialLog()
    {
      // A debug level of 2 selects debug logging and marks the title; any other value selects
      // information logging. CloseMainWindowProcessAsync turns 1 into 2 and 2 into 0 before saving
      // the config, so a 1 set during a session gives one debug-logged run on the next start,
      // after which logging falls back to information.
      string logFileDir = Path.Combine(CommonPathProvider.DWCInProgramDataFolderPath, "log");
      if (UserVariables.UIsSetToDebugLog == 2U)
      {
        LogEncryptHelper.SetupDebugLog(logFileDir);
        this.TitleName.Content = "DisplayWidgetCenter(Debug)";
      }
      else
        LogEncryptHelper.SetupInformationLog(logFileDir);
    }

    private void InitialAppEventLog()
    {
      // The app event log uses the same log folder as the Serilog output.
      string h5LogFilePath = Path.Combine(CommonPathProvider.DWCInProgramDataFolderPath, "log");
      AppEventManager.Instance.Initialize(h5LogFilePath);
    }

    //UserConfig 初始化 (含一些初始用戶參數)
    private void InitialUserConfig()
    {
      // These two values are reset after loading, so every start begins with mode 1 and no pending
      // change, whatever the stored config holds.
      this.userConfigClass.LoadUserVariablesFromUserConfig();
      UserVariables.UIsPreviousOrNextMode = 1U;
      UserVariables.UIsSettingsChanged = false;
    }

    /// <summary>
    /// 檢查是否為第一次啟動 DWC，若是則通知 cloud event
    /// </summary>
    private void CheckAppFirstTimeStartUp()
    {
      // Called on every enumeration, but the event is sent only while the flag is set; clearing it
      // stops later enumerations in this run from sending again.
      if (!UserVariables.UIsAppFirstTimeStartUp)
        return;
      AppEventManager.Instance.SendCountEvent(DateType.Day, "app_installer", "INSTALL", "FirstTimeActive", "", "", 1);
      UserVariables.UIsAppFirstTimeStartUp = false;
    }

    //檢查檔案是否存在
    private bool CheckFileExists(string fileName)
    {
      try
      {
        // The tool started in MainWindow_Closing is looked up in the current working directory
        // instead, which can differ from this directory.
        return File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName));
      }
      catch (Exception ex)
      {
        global::Serilog.Log.Error($"[DisplayWidgetCenter::CheckFileExists] Error: {ex}");
        return false;
      }
    }

    /// <summary>
    /// 初始化所有 page
    /// </summary>
    private void InitialPages()
    {
      // The tab page is navigated first, which creates it through its lazy property. The light-bar
      // page is built eagerly because EnumDevice and CallFromPage use pageLightBarEffect directly,
      // without a lazy property.
      this.TabFrame.Navigate(this.pageTab);
      this.pageLightBarEffect = new LightBarLightingPage(this);
      MainWindow.IspageAppSyncInitial = true;
      this.pageSystemSettings.InitialThemeMode();
      this.pageGameVisual.InitialCurrentSettings(true);
    }

    /// <summary>
    /// Returns the first entry that DetermineDeviceConfigType maps to either R1 type, using the
    /// whole string as the model name. With no match, modelName is null and the result is false.
    /// </summary>
    private static bool TryGetR1ModelName(
      IEnumerable<string> displayDeviceList,
      out string modelName)
    {
      foreach (string displayDevice in displayDeviceList)
      {
        AirVisionDeviceType airVisionDeviceType = AirVisionCommonUtils.DetermineDeviceConfigType(displayDevice);
        if (airVisionDeviceType == AirVisionDeviceType.AirVision_R1 || airVisionDeviceType == AirVisionDeviceType.AirVision_DockWithR1)
        {
          modelName = displayDevice;
          return true;
        }
      }
      modelName = null;
      return false;
    }

    /// <summary>
    /// Brings R1 state in line with each enumeration. Arrival is reported every time an R1 name is
    /// present, whatever the snapshot says. Removal is reported only when the snapshot shows
    /// hardware present and no R1 name was found. Neither async call is awaited.
    /// </summary>
    private static void ReconcileR1LifecycleFromDisplayList(IList<string> displayDeviceList)
    {
      MainWindow.EnsureStaleXrealSdkRemoved();
      string modelName;
      bool hasR1 = MainWindow.TryGetR1ModelName(displayDeviceList, out modelName);
      R1LifecycleSnapshot lifecycleSnapshot = R1DeviceManager.Instance.GetSnapshot();
      if (hasR1)
      {
        global::Serilog.Log.Information("[MainWindow::ReconcileR1LifecycleFromDisplayList] R1 detected from display enumeration: {Model}", modelName);
        R1DeviceManager.Instance.OnR1HardwareArrivalAsync(modelName, "display enumeration");
      }
      else
      {
        if (!lifecycleSnapshot.HardwarePresent)
          return;
        global::Serilog.Log.Information("[MainWindow::ReconcileR1LifecycleFromDisplayList] R1 missing from display enumeration.");
        R1DeviceManager.Instance.OnR1HardwareRemovalAsync("display enumeration");
      }
    }

    private static void EnsureStaleXrealSdkRemoved()
    {
      if (MainWindow._staleXrealSdkCheckDone)
        return;
      MainWindow._staleXrealSdkCheckDone = true;
      try
      {
        string path = Path.Combine(CommonPathProvider.DWCInProgramDataFolderPath, "AirVisionXrealSDK");
        string exePath = Path.Combine(path, "AirVisionService.exe");
        if (!File.Exists(exePath))
          return;
        string fileVersion = FileVersionInfo.GetVersionInfo(exePath).FileVersion ?? "0.0.0.0";
        if (new Version(fileVersion) != new Version("1.0.0.0"))
          return;
        global::Serilog.Log.Warning("[MainWindow::EnsureStaleXrealSdkRemoved] Detected stale AirVisionService.exe v{Version}. Terminating and removing SDK folder.", fileVersion);
        if (!MainWindow.TerminateAirVisionServiceProcesses(3000))
        {
          global::Serilog.Log.Error("[MainWindow::EnsureStaleXrealSdkRemoved] AirVisionService.exe still running after wait; skipping folder deletion to avoid IOException.");
        }
        else
        {
          if (Directory.Exists(path))
            Directory.Delete(path, true);
          global::Serilog.Log.Information("[MainWindow::EnsureStaleXrealSdkRemoved] Removed stale AirVisionXrealSDK folder; correct version will be re-fetched on next use.");
        }
      }
      catch (Exception ex)
      {
        global::Serilog.Log.Error($"[MainWindow::EnsureStaleXrealSdkRemoved] Error: {ex}");
      }
    }

    /// <summary>
    /// Kills every AirVisionService process and waits up to waitTimeoutMs for each in turn, so
    /// three processes with a 3000 ms timeout can take about 9 s. Returns true when none are
    /// running. Returns false if any wait times out or any kill throws. Each Process object is
    /// disposed.
    /// </summary>
    private static bool TerminateAirVisionServiceProcesses(int waitTimeoutMs)
    {
      Process[] processesByName = Process.GetProcessesByName("AirVisionService");
      bool allExited = true;
      foreach (Process process in processesByName)
      {
        using (process)
        {
          try
          {
            process.Kill();
            bool exited = process.WaitForExit(waitTimeoutMs);
            if (!exited)
              allExited = false;
            global::Serilog.Log.Information("[MainWindow::TerminateAirVisionServiceProcesses] Kill issued for AirVisionService.exe (PID={Pid}), exited={Exited}", process.Id, exited);
          }
          catch (Exception ex)
          {
            global::Serilog.Log.Error($"[MainWindow::TerminateAirVisionServiceProcesses] Error killing AirVisionService.exe (PID={{Pid}}): {ex}", process.Id);
            allExited = false;
          }
        }
      }
      return allExited;
    }

    /// <summary>
    /// Rebuilds the device list after a hardware or display change. Each call cancels the run
    /// before it, registers with the resume gate and waits out a debounce. It then closes popups,
    /// resets page state, shows the loading mask, re-enumerates through StartEnumProcess and
    /// re-initialises the pages. Returns true only when all of that completes; a superseded run, a
    /// deferred virtual-screen refresh or an exception returns false.
    /// </summary>
    private async Task<bool> ReEnumDeviceList(bool requireVirtualScreenStopped = false)
    {
      object lockObject = this._reEnumLock;
      bool lockTaken = false;
      CancellationTokenSource cts;
      try
      {
        Monitor.Enter(lockObject, ref lockTaken);
        if (this._reEnumCts != null)
          this._reEnumCts.Cancel();
        this._reEnumCts = new CancellationTokenSource();
        cts = this._reEnumCts;
      }
      finally
      {
        if (lockTaken)
          Monitor.Exit(lockObject);
      }
      int resumeGeneration = 0;
      try
      {
        // Returns the gate's generation only while a resume gate is active; that non-zero value
        // makes the finally block report this run's end to the gate.
        resumeGeneration = this.RegisterResumeReEnum(cts);
        // The wait is the larger of 3000 ms and what SystemPowerGuard reports as left of the 8000
        // ms grace window. A reported 6000 gives a 6000 ms wait; a reported 0 gives 3000 ms.
        int resumeRemainingMs = Math.Max(3000, SystemPowerGuard.ResumeGraceRemainingMs(ResumeGraceMs));
        global::Serilog.Log.Information("[DisplayWidgetCenter::ReEnumDeviceList] Debounce delay: " + resumeRemainingMs.ToString() + "ms");
        await Task.Delay(resumeRemainingMs);
        // The delay does not take the token, so a newer call cannot shorten the wait; this check
        // ends a superseded run right after its wait instead. Example: three device events 1 s
        // apart start three runs, the first two stop here, and only the last one enumerates.
        cts.Token.ThrowIfCancellationRequested();
        // Used by the virtual-screen path, which does not prepare for re-enumeration itself. The
        // state is checked again after the wait, and only then are isReEnum set and the display
        // handler process destroyed. The WndProc and display-settings callers do both of these
        // before calling.
        if (requireVirtualScreenStopped)
        {
          if (this._closeMainWindowProcessStarted != 0 || VirtualScreenIpcService.Instance.IsVirtualScreenRunning())
          {
            global::Serilog.Log.Information("[DisplayWidgetCenter::ReEnumDeviceList] Deferred post-exit refresh: VirtualScreen is running or DWC is closing.");
            return false;
          }
          this.isReEnum = true;
          this.displayManager.DestroyDisplayHandlerProcess();
        }
        // Marks the re-enumeration as an initialisation pass; it is set back to false at the end
        // of a successful run and by InitialDisplaySettings.
        this.IsFirstInit = true;
        if (this.pageGameVisual.IsAiEngineWorking)
          this.pageGameVisual.SetAiVisualAndControlLayout(false);
        // This method runs on the UI thread when started through HandleDeviceChangeAsync, and on a
        // pool thread when started with Task.Run. UI work below therefore goes through
        // Dispatcher.Invoke, which runs inline when already on the UI thread.
        this.SetTimerStatus(false);
        // 關閉註冊與 PowerSaving 等彈出視窗
        this.Dispatcher.Invoke(() =>
        {
          // Open prompts are closed with a Cancel result. PromptUserForProductRegistration and
          // CheckPowerSavingInitialStatus await these windows' Closed events and read Result, so
          // they see a cancellation and take their skip or stay-in-power-saving paths.
          if (this.registerWindow != null)
          {
            this.registerWindow.Result = OkCancelWindow.ButtonId.Cancel;
            this.registerWindow.Close();
          }
          if (this._powerSavingPopup != null)
          {
            this._powerSavingPopup.Result = OkCancelWindow.ButtonId.Cancel;
            this._powerSavingPopup.Close();
          }
          this.SystemSettingsPageIfInitialized?.ClosePowerModePopup();
          this.pageOLEDSettings.CloseTargetMode();
        });
        // 重新設定初始狀態
        this.pageGameVisual.InitialCurrentSettings(true);
        // Per-device flags are reset so the new enumeration does not inherit checks, VCP support
        // or pending changes from the previous device set.
        this.pageAppSync.isCheckByTweaker = false;
        this.pageAppSync.isCheckByAiEngine = false;
        this.pageAiAdvisor.SetReEnumDoneProcess();
        UserVariables.UIsSettingsChanged = false;
        UserVariables.UIsPreviousOrNextMode = 1U;
        DisplayVariables.IsBriveriaVCP = false;
        this.Dispatcher.Invoke(() =>
        {
          this.MainFrame.Navigate(this.pageGamePlus);
          this.pageGameVisual.SetLoadingStyle(true);
        });
        GameVisualPage.IsGetAllMonitorInputStatus = false;
        // The placeholder mask list and the locked tab list stand in for the devices while
        // StartEnumProcess runs.
        this.Dispatcher.Invoke(() => this.SetDeviceListMask());
        // Checked on both sides of the enumeration, so a run superseded meanwhile neither starts
        // enumerating nor restores the pages afterwards. StartEnumProcess separately cancels any
        // enumeration still running from an earlier call.
        cts.Token.ThrowIfCancellationRequested();
        await this.StartEnumProcess();
        cts.Token.ThrowIfCancellationRequested();
        this.pageGameVisual.InitialCurrentSettings(false);
        this.Dispatcher.Invoke(() =>
        {
          // Polling timers resume here even if a resume gate is still holding HID events back; the
          // gate governs only HID handling.
          this.SetTimerStatus(true);
          this.UpdateDisplayHandler();
          this.pageSystemSettings.LoadLanguage();
          this.pageMultiScreen.InitialMode(false);
          this.HotKeyPageIfInitialized?.ApplyHotKeyRuntimeState();
        });
        this.IsFirstInit = false;
        return true;
      }
      catch (OperationCanceledException) when (cts.IsCancellationRequested)
      {
        // The catch filter means only cancellation of this run's own source is logged as a
        // cancellation. An OperationCanceledException from anywhere else falls through to the
        // general catch and is logged as a failure.
        global::Serilog.Log.Information("[DisplayWidgetCenter::ReEnumDeviceList] Device re-enumeration was cancelled.");
        return false;
      }
      catch (Exception ex)
      {
        global::Serilog.Log.Error(ex, "[DisplayWidgetCenter::ReEnumDeviceList] Device re-enumeration failed.");
        return false;
      }
      finally
      {
        lockTaken = false;
        try
        {
          Monitor.Enter(lockObject, ref lockTaken);
          if (this._reEnumCts == cts)
            this._reEnumCts = null;
          cts.Dispose();
        }
        finally
        {
          if (lockTaken)
            Monitor.Exit(lockObject);
        }
        // Reported on every exit path (success, deferral, cancellation or error), so a registered
        // gate is never left waiting on this run. If a newer run has registered meanwhile,
        // CompleteResumeReEnum ignores this report. The source is only compared by reference
        // there, so its disposal above does not matter.
        if (resumeGeneration != 0)
          this.CompleteResumeReEnum(resumeGeneration, cts);
      }
    }

    /// <summary>
    /// 啟動或暫停各項裝置所有需要用到 Setting 的相關 Polling
    /// </summary>
    private void SetTimerStatus(bool isEnable)
    {
      // GameVisual and SystemSettings go through their lazy properties and are created if missing;
      // the advanced-settings and app-sync pages are touched only if they already exist.
      this.pageGameVisual.SetTimerStatus(isEnable);
      this.pageSystemSettings.SetTimerStatus(isEnable);
      this.AdvanceSettingsPageIfInitialized?.SetDdcTimersEnabled(isEnable);
      this.AppSyncPageIfInitialized?.SetDdcTimersEnabled(isEnable);
    }

    //顯示每日偵測
    private void CheckDailyUsage_Procedure()
    {
      // With an interval of 86400 s, the first upload happens a full day after startup, not at
      // launch. The handler is attached here, so this must run only once, as MainWindow_Loaded
      // does.
      this.checkDailyUsageTimer.Interval = TimeSpan.FromSeconds(86400.0);
      this.checkDailyUsageTimer.Tick += new EventHandler(this.AutoCheckDailyUsage);
      this.checkDailyUsageTimer.Start();
    }

    /// <summary>
    /// The upload runs on a pool thread, so the DispatcherTimer tick, which fires on the UI thread,
    /// returns at once.
    /// </summary>
    private void AutoCheckDailyUsage(object sender, EventArgs e)
    {
      // 使用執行緒池執行上傳操作
      ThreadPool.QueueUserWorkItem(_ => { displayManager.SendDailyUsedCloudEvent(); });
    }

    private void ReSizeMainWindow()
    {
      // Shrinks the window by a factor tied to display scaling. Both sides get the same factor, so
      // the 1280:818 ratio is kept. Example: scaling 1.5 divides by 1.3, giving about 985×629;
      // scaling 2.0 or more divides by 1.2, giving about 1067×682.
      if (!GetDisplayScaling.IsReScalerWindowSize())
        return;
      if (GetDisplayScaling.ScalingValue >= 2.0)
      {
        this.Width /= 1.2;
        this.Height /= 1.2;
      }
      else
      {
        this.Width /= GetDisplayScaling.ScalingValue - 0.2;
        this.Height /= GetDisplayScaling.ScalingValue - 0.2;
      }
    }

    /// <summary>
    /// sendPage: 要發出切換的頁;
    /// targetPage: 要被切換過去的頁
    /// </summary>
    public void CallFromPage(
      MainWindow.ControlBehavior sendPage,
      MainWindow.ControlBehavior targetPage,
      uint uData1 = 0,
      uint uData2 = 0,
      string sData1 = "",
      string sData2 = "",
      bool bData1 = false,
      bool bData2 = false)
    {
      // Requests from GameVisual update other pages. For SystemSettings, uData1 values 0 and 1 are
      // forwarded to SetHDRAndPowerMode, and 1 also syncs GamePlus's power flag; any other value
      // does nothing. bData1 carries the new state.
      if (sendPage == MainWindow.ControlBehavior.GameVisual)
      {
        if (targetPage == MainWindow.ControlBehavior.SystemSettings)
        {
          if (uData1 == 0U)
            this.pageSystemSettings.SetHDRAndPowerMode(uData1, bData1);
          else if (uData1 == 1U)
          {
            // GameVisual 的 PowerSaving 狀態需同步到 GamePlus
            this.pageGamePlus.SetGamePlusStatusByPowerFlag(bData1);
            this.pageSystemSettings.SetHDRAndPowerMode(uData1, bData1);
          }
        }
        else if (targetPage == MainWindow.ControlBehavior.TabControl)
          this.pageTab.SetGamePlusTabByPowerFlag(bData1);
        else if (targetPage == MainWindow.ControlBehavior.AppSync)
        {
          // The app-sync page is pointed at the present monitor's handle before the task is handed
          // over.
          this.pageAppSync.SyncHandler(MainWindow.PresentMonitor.ptr);
          this.pageAppSync.GetTaskFromMainWindow(uData1, sData1, bData1);
        }
        else if (targetPage == MainWindow.ControlBehavior.EyeCare)
          this.pageEyeCare.SyncModeEnable(bData1);
        else if (targetPage == MainWindow.ControlBehavior.AiAdvisor)
        {
          // Results of AI-advisor VCP requests. bData2 set means the result of a set request and
          // clear means a get request; in both cases bData1 tells success from error.
          if (bData2)
          {
            if (bData1)
              this.pageAiAdvisor.ReturnSetVCPSuccess(sData1);
            else
              this.pageAiAdvisor.ReturnSetVCPError(uData1, sData1);
          }
          else if (bData1)
            this.pageAiAdvisor.ReturnGetVCPResult(uData1, uData2, sData1);
          else
            this.pageAiAdvisor.ReturnGetVCPError(uData1, sData1);
        }
      }
      else
      {
        if (sendPage == MainWindow.ControlBehavior.TabControl)
        {
          // 切換頁面前先把最新的使用者條件儲存起來
          this.userConfigClass.SaveUserVariablesToUserConfig();
          // Each navigation clears IsLoadAndSet while the page is prepared and navigated, then
          // sets it back (EyeCare's loader sets it back once it has filled the page). Pages that
          // keep a theme or language check first refresh themselves if the device's theme or
          // language has changed.
          switch (targetPage)
          {
            case MainWindow.ControlBehavior.GameVisual:
              if (DeviceStatus.DeviceTheme != this.pageGameVisual.currentPageTheme)
                this.pageGameVisual.SetThemeStyle();
              if (DeviceStatus.DeviceLanguageCode != this.pageGameVisual.currentLanguageCode)
                this.pageGameVisual.SetLanguageAndStringUI();
              this.IsLoadAndSet = false;
              this.pageGameVisual.PagePreNavigate(MainWindow.PresentMonitor.ptr);
              this.MainFrame.Navigate(this.pageGameVisual);
              this.IsLoadAndSet = true;
              break;
            case MainWindow.ControlBehavior.GamePlus:
              if (DeviceStatus.DeviceTheme != this.pageGamePlus.currentPageTheme)
                this.pageGamePlus.SetThemeStyle();
              if (DeviceStatus.DeviceLanguageCode != this.pageGamePlus.currentLanguageCode)
                this.pageGamePlus.SetLanguageAndStringUI();
              this.IsLoadAndSet = false;
              this.pageGamePlus.PagePreNavigate(MainWindow.PresentMonitor.ptr);
              this.MainFrame.Navigate(this.pageGamePlus);
              this.IsLoadAndSet = true;
              break;
            case MainWindow.ControlBehavior.OLEDSettings:
              if (DeviceStatus.DeviceTheme != this.pageOLEDSettings.currentPageTheme)
                this.pageOLEDSettings.SetThemeStyle();
              if (DeviceStatus.DeviceLanguageCode != this.pageOLEDSettings.currentLanguageCode)
                this.pageOLEDSettings.SetLanguageAndStringUI();
              this.IsLoadAndSet = false;
              this.pageOLEDSettings.PagePreNavigate(MainWindow.PresentMonitor.ptr);
              this.MainFrame.Navigate(this.pageOLEDSettings);
              this.IsLoadAndSet = true;
              break;
            case MainWindow.ControlBehavior.EyeCare:
              if (DeviceStatus.DeviceTheme != this.pageEyeCare.currentPageTheme)
                this.pageEyeCare.SetThemeStyle();
              if (DeviceStatus.DeviceLanguageCode != this.pageEyeCare.currentLanguageCode)
                this.pageEyeCare.SetLanguageAndStringUI();
              this.IsLoadAndSet = false;
              this.pageEyeCare.PagePreNavigate(MainWindow.PresentMonitor.ptr);
              this.MainFrame.Navigate(this.pageEyeCare);
              break;
            case MainWindow.ControlBehavior.SystemSettings:
              this.IsLoadAndSet = false;
              this.pageSystemSettings.PagePreNavigate(MainWindow.PresentMonitor.ptr, DisplayVariables.InputSource);
              this.MainFrame.Navigate(this.pageSystemSettings);
              this.IsLoadAndSet = true;
              break;
            case MainWindow.ControlBehavior.MultiScreen:
              this.IsLoadAndSet = false;
              this.pageMultiScreen.PagePreNavigate(MainWindow.PresentMonitor.ptr);
              this.MainFrame.Navigate(this.pageMultiScreen);
              this.IsLoadAndSet = true;
              break;
            case MainWindow.ControlBehavior.HotKey:
              this.IsLoadAndSet = false;
              this.pageHotKeyPage.PagePreNavigate(MainWindow.PresentMonitor.ptr);
              this.MainFrame.Navigate(this.pageHotKeyPage);
              this.IsLoadAndSet = true;
              break;
            case MainWindow.ControlBehavior.AdvancedSettings:
              this.IsLoadAndSet = false;
              this.pageAdvanceSettings.PagePreNavigate(MainWindow.PresentMonitor.ptr);
              this.MainFrame.Navigate(this.pageAdvanceSettings);
              this.IsLoadAndSet = true;
              break;
            case MainWindow.ControlBehavior.AppSync:
              this.IsLoadAndSet = false;
              this.pageAppSync.PagePreNavigate(MainWindow.PresentMonitor.ptr);
              this.MainFrame.Navigate(this.pageAppSync);
              this.IsLoadAndSet = true;
              break;
            case MainWindow.ControlBehavior.AiAdvisor:
              this.IsLoadAndSet = false;
              this.pageAiAdvisor.SyncLoginUser(this._loginUser);
              this.pageAiAdvisor.PagePreNavigate();
              this.MainFrame.Navigate(this.pageAiAdvisor);
              this.IsLoadAndSet = true;
              break;
            case MainWindow.ControlBehavior.ColorCalibration:
              this.IsLoadAndSet = false;
              // Creates the executor if ActivateDeviceFunctionsAfterReady has not run yet; this
              // case does not navigate MainFrame.
              (this.colorCalibrationExecutor ??= new ColorCalibrationExecutor()).ExecuteCalibration(this);
              this.IsLoadAndSet = true;
              break;
            case MainWindow.ControlBehavior.OSDControl:
              if (DeviceStatus.DeviceTheme != this.pageOSDControl.currentPageTheme)
                this.pageOSDControl.SetThemeStyle();
              if (DeviceStatus.DeviceLanguageCode != this.pageOSDControl.currentLanguageCode)
                this.pageOSDControl.SetLanguageAndStringUI();
              this.IsLoadAndSet = false;
              this.pageOSDControl.PagePreNavigate(MainWindow.PresentMonitor.ptr);
              this.MainFrame.Navigate(this.pageOSDControl);
              this.IsLoadAndSet = true;
              break;
            case MainWindow.ControlBehavior.ApplicationSettings:
              this.IsLoadAndSet = false;
              this.pageSystemSettings.PagePreNavigate(MainWindow.PresentMonitor.ptr, DisplayVariables.InputSource);
              this.MainFrame.Navigate(this.pageSystemSettings);
              this.IsLoadAndSet = true;
              break;
            case MainWindow.ControlBehavior.DisplayBattery:
              if (DeviceStatus.DeviceTheme != this.pageDisplayBatterySettings.currentPageTheme)
                this.pageDisplayBatterySettings.SetThemeStyle();
              if (DeviceStatus.DeviceLanguageCode != this.pageDisplayBatterySettings.currentLanguageCode)
                this.pageDisplayBatterySettings.SetLanguageAndStringUI();
              this.IsLoadAndSet = false;
              // The battery page also receives the monitor name selected in the tab page's list,
              // cast to string.
              this.pageDisplayBatterySettings.PagePreNavigate(MainWindow.PresentMonitor.ptr, (string) this.pageTab.MonitorName.SelectedItem);
              this.MainFrame.Navigate(this.pageDisplayBatterySettings);
              this.IsLoadAndSet = true;
              break;
            case MainWindow.ControlBehavior.VirtualScreenSettings:
              // These three views share one FeaturePage; NavigateToView also asks before stopping
              // a running virtual screen for two of them.
              this.NavigateToView("VirtualScreenSettings");
              break;
            case MainWindow.ControlBehavior.SpatialScreenSettings:
              this.NavigateToView("SpatialScreenSettings");
              break;
            case MainWindow.ControlBehavior.GameAssistSettings:
              this.NavigateToView("GameAssistSettings");
              break;
            case MainWindow.ControlBehavior.LightBar:
              this.IsLoadAndSet = false;
              this.pageLightBarEffect.MainControlGrid.Visibility = Visibility.Visible;
              this.pageLightBarEffect.SetPresentDevice(LightBarVariables.LightBarSN);
              this.MainFrame.Navigate(this.pageLightBarEffect);
              this.IsLoadAndSet = true;
              break;
            // Opens the device-info window only when it is not already showing. Any previous
            // instance is closed first, with errors ignored, and the new one is sized from the
            // main window and owned by it. NoShow is checked in either case.
            case MainWindow.ControlBehavior.DeviceInfo:
              if (!DeviceStatus.isDeviceInfoWindowShow)
              {
                if (this.windowDeviceInfo != null)
                {
                  try
                  {
                    this.windowDeviceInfo.Close();
                  }
                  catch
                  {
                  }
                }
                this.windowDeviceInfo = new DeviceInfoWindow(this);
                this.windowDeviceInfo.ResetSize(this.Width, this.Height);
                this.windowDeviceInfo.SyncLoginUser(this._loginUser);
                this.windowDeviceInfo.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                this.windowDeviceInfo.Owner = this;
                this.windowDeviceInfo.Show();
                this.SyncUserCenterButtonString();
              }
              this.pageTab.NoShow.IsChecked = new bool?(true);
              break;
            // Order matters: SetAllPageUIAndSettings reloads the language dictionary before the
            // strings are applied, and the theme is applied last. For OLED devices, uData1 goes to
            // TargetModeInitial with the present monitor's left and top.
            case MainWindow.ControlBehavior.SetAllPagesUI:
              this.SetAllPageUIAndSettings();
              this.SetAllPageLanguageAndStringUI();
              if (DisplayVariables.IsOledDevice)
                this.pageOLEDSettings.TargetModeInitial(MainWindow.PresentMonitor.Left, MainWindow.PresentMonitor.Top, uData1);
              this.SetAllThemeStyle();
              break;
            case MainWindow.ControlBehavior.InitialDeviceSettings:
              // Ignored while IsMaskEnable is true, which SetDeviceListMask holds while it loads
              // the placeholder list. Otherwise the device set-up runs on a pool thread and this
              // call returns at once.
              if (this.IsMaskEnable)
                break;
              ThreadPool.QueueUserWorkItem((_) => this.InitialDisplaySettings());
              break;
            case MainWindow.ControlBehavior.SetFixedTheme:
              // Only the light-bar and glasses product lines take the fixed theme; other lines
              // leave the theme unchanged.
              if (DeviceStatus.Series != ProductLine.LightBar && DeviceStatus.Series != ProductLine.Glasses)
                break;
              this.pageSystemSettings.SetThemeIndex(-1);
              this.pageSystemSettings.SetThemeIndex(0);
              break;
            case MainWindow.ControlBehavior.SetAutoTheme:
              // A uData1 of 1, 2 or 3 selects that theme index, and anything else selects 2, so 0
              // and 7 both give index 2. IsSetThemeByModel stays true while the index is set and
              // is cleared on every exit.
              this.pageSystemSettings.IsSetThemeByModel = true;
              if (uData1 == 1U)
                this.pageSystemSettings.SetThemeIndex(1);
              else if (uData1 == 2U)
                this.pageSystemSettings.SetThemeIndex(2);
              else if (uData1 == 3U)
                this.pageSystemSettings.SetThemeIndex(3);
              else
                this.pageSystemSettings.SetThemeIndex(2);
              // A pending manual theme from the light-bar flow is used up here. The flag is
              // cleared and the model index just set is kept, without the first-time step below.
              if (SystemSettingsPage.IsManualThemeSetBackFromLightBar)
              {
                SystemSettingsPage.IsManualThemeSetBackFromLightBar = false;
                this.pageSystemSettings.IsSetThemeByModel = false;
                break;
              }
              // On the first automatic theme of the process ThemeByModel is false, so the index is
              // then set to 0 and the static flag raised; later calls keep the model-derived
              // index.
              if (!MainWindow.ThemeByModel)
              {
                this.pageSystemSettings.SetThemeIndex(0);
                MainWindow.ThemeByModel = true;
              }
              this.pageSystemSettings.IsSetThemeByModel = false;
              break;
            case MainWindow.ControlBehavior.LoadLanguage:
              // Skipped for light bars. The system-settings page is prepared with the present
              // monitor and an empty input source before the language loads. Then every page is
              // refreshed, and the target mode too for OLED devices.
              if (DeviceStatus.Series == ProductLine.LightBar)
                break;
              this.pageSystemSettings.PagePreNavigate(MainWindow.PresentMonitor.ptr, "");
              this.pageSystemSettings.LoadLanguage();
              this.SetAllPageUIAndSettings();
              this.SetAllPageLanguageAndStringUI();
              if (!DisplayVariables.IsOledDevice)
                break;
              this.pageOLEDSettings.TargetModeInitial(MainWindow.PresentMonitor.Left, MainWindow.PresentMonitor.Top, uData1);
              break;
          }
        }
        else if (sendPage == MainWindow.ControlBehavior.PowerSettingsWindow)
        {
          // Only a return to GameVisual is acted on; the page is told to read the power status
          // again.
          if (targetPage != MainWindow.ControlBehavior.GameVisual)
            return;
          this.pageGameVisual.IsReCheckPowerStatus = true;
        }
        else if (sendPage == MainWindow.ControlBehavior.ApplicationSettings)
        {
          if (targetPage != MainWindow.ControlBehavior.SetAllPagesUI)
            return;
          this.SetAllPageLanguageAndStringUI();
        }
        else if (sendPage == MainWindow.ControlBehavior.MultiScreen)
        {
          if (targetPage != MainWindow.ControlBehavior.SetAutoCheckStartStop)
            return;
          this.pageGameVisual.SetAllAutoCheckStartStop(bData1);
        }
        else if (sendPage == MainWindow.ControlBehavior.AppSync)
        {
          // sData1 is matched by substring, so any text containing a marker works. An empty
          // sData1, the default, matches neither marker and sets the light-bar mode from uData1.
          if (sData1.Contains("SetAiVisaulEnable"))
            this.pageGameVisual.SetAiCheckBoxEnable(true);
          else if (sData1.Contains("SetAiVisaulDisable"))
            this.pageGameVisual.SetAiCheckBoxEnable(false);
          else
            this.pageLightBarEffect.SetModeByAppSync(uData1);
        }
        else
        {
          // The last sender handled is the AI advisor, and only toward GameVisual; every other
          // combination returns without effect.
          if (sendPage != MainWindow.ControlBehavior.AiAdvisor || targetPage != MainWindow.ControlBehavior.GameVisual)
            return;
          this.pageGameVisual.ExecuteVCPCommandFromAiAdvisor(uData1, uData2, sData1, sData2, bData1);
        }
      }
    }

    /// <summary>
    /// The three feature views share one FeaturePage and one DeviceContentSettings, both kept for
    /// the window's lifetime. The settings are refreshed before every navigation, and the view
    /// model then switches to the requested view.
    /// </summary>
    private void NavigateToView(string targetViewName)
    {
      if (targetViewName == "VirtualScreenSettings" && !VirtualScreenHostSupport.IsSupported)
      {
        global::Serilog.Log.Warning("[MainWindow::NavigateToView] Virtual Screen is unavailable on this host architecture.");
        return;
      }

      // ConfirmStopVirtualScreenForView returns false only when the user declines the stop prompt.
      if (!this.ConfirmStopVirtualScreenForView(targetViewName))
      {
        // 如果用戶取消，恢復checkbox狀態
        if (!this.pageTab.VirtualScreenSetting.IsChecked.GetValueOrDefault())
        {
          this.pageTab.VirtualScreenSetting.IsChecked = new bool?(true);
          return;
        }
        // 否則改為導航到 VirtualScreenSettings 頁面
        targetViewName = "VirtualScreenSettings";
      }

      this._sharedDeviceSettings.UpdateAllSettings();
      
      // 重用 FeaturePage 實例，避免重複創建所有子項
      if (this._featurePageInstance == null)
      {
        // The view name passed to the constructor matters only on the first call; after that,
        // UpdateSelectedView below picks the view.
        this._featurePageInstance = new FeaturePage(this._sharedDeviceSettings, targetViewName);
      }
      
      this.MainFrame.Navigate(this._featurePageInstance);
      
      // 更新 FeaturePage 的顯示內容
      if (this._featurePageInstance.DataContext is DynamicContentPageViewModel viewModel)
      {
        // If DataContext is not this view-model type, the page keeps showing whichever view it
        // showed last.
        viewModel.UpdateSelectedView(targetViewName);
      }
    }

    /// <summary>
    /// Returns true ("go ahead") without prompting for any view other than spatial-screen and
    /// game-assist settings, while a prompt is already open, or when no virtual screen is running.
    /// Otherwise it asks. OK starts the stop in the background and returns true before the stop has
    /// finished; any other answer returns false.
    /// </summary>
    private bool ConfirmStopVirtualScreenForView(string targetViewName)
    {
      if ((targetViewName != "SpatialScreenSettings" && targetViewName != "GameAssistSettings") || this._isVirtualScreenStopPromptShowing)
        return true;

      VirtualScreenIpcService virtualScreenService = VirtualScreenIpcService.Instance;
      if (!virtualScreenService.IsVirtualScreenRunning())
        return true;

      // ShowDialog runs a nested message loop, so another navigation can arrive while the prompt
      // is open. This flag lets such a call pass straight through instead of opening a second
      // prompt.
      this._isVirtualScreenStopPromptShowing = true;
      try
      {
        string titleKey = "SpatialScreen_String";
        if (targetViewName == "GameAssistSettings")
          titleKey = "GameAssist_Title";

        OkCancelWindow okCancelWindow = new OkCancelWindow(this.Height, this.Width, OkCancelWindow.WindowId.VirtualScreenStopWindow, (string) DeviceStatus.DeviceLanguageDictionary[titleKey], (string) DeviceStatus.DeviceLanguageDictionary["VirtualScreenStopConfirmation_String"], false, 0);
        okCancelWindow.ShowDialog();
        if (okCancelWindow.Result != OkCancelWindow.ButtonId.OK)
          return false;

        // Checked again after the dialog because the virtual screen may have exited while the user
        // was deciding.
        if (virtualScreenService.IsVirtualScreenRunning())
          _ = this.StopVirtualScreenForViewAsync(targetViewName);

        return true;
      }
      finally
      {
        this._isVirtualScreenStopPromptShowing = false;
      }
    }

    /// <summary>
    /// A failed stop is logged and reported in a modal message; the navigation that started it has
    /// already happened.
    /// </summary>
    private async Task StopVirtualScreenForViewAsync(string targetViewName)
    {
      try
      {
        await VirtualScreenIpcService.Instance.CloseUnityAsync("AirVision");
      }
      catch (Exception ex)
      {
        global::Serilog.Log.Error(ex, "[MainWindow::StopVirtualScreenForViewAsync] Failed to stop Virtual Screen for {View}.", targetViewName);
        new CompleteWindow(false, false, null, this.Height, this.Width, (string) DeviceStatus.DeviceLanguageDictionary["VirtualScreenStopFailed_String"], null)
        {
          Owner = this,
          WindowStartupLocation = WindowStartupLocation.CenterOwner,
          ButtonConfirm = {
            Content = (string) DeviceStatus.DeviceLanguageDictionary["Confirm_String"]
          }
        }.ShowDialog();
      }
    }

    /// <summary>
    /// The tab page is always refreshed; other pages only if already created, so a language change
    /// does not build pages that were never opened. The tray menu is rebuilt and the login button
    /// text read again, since both come from the dictionary.
    /// </summary>
    private void SetAllPageLanguageAndStringUI()
    {
      this.pageTab.SetLanguageAndStringUI();
      if (this.GameVisualPageIfInitialized != null)
        this.pageGameVisual.SetLanguageAndStringUI();
      if (this.GamePlusPageIfInitialized != null)
        this.pageGamePlus.SetLanguageAndStringUI();
      if (this.OLEDSettingsPageIfInitialized != null)
        this.pageOLEDSettings.SetLanguageAndStringUI();
      if (this.EyeCarePageIfInitialized != null)
        this.pageEyeCare.SetLanguageAndStringUI();
      if (this.MultiScreenIfInitialized != null)
        this.pageMultiScreen.SetLanguageAndStringUI();
      if (this.AdvanceSettingsPageIfInitialized != null)
        this.pageAdvanceSettings.SetLanguageAndStringUI();
      if (this.AppSyncPageIfInitialized != null)
        this.pageAppSync.SetLanguageAndStringUI();
      if (this.ColorCalibrationPageIfInitialized != null)
        this.pageColorCalibration.SetLanguageAndStringUI();
      if (this.OSDControlPageIfInitialized != null)
        this.pageOSDControl.SetLanguageAndStringUI();
      if (this.SystemSettingsPageIfInitialized != null)
        this.pageSystemSettings.SetLanguageAndStringUI();
      if (this.DisplayBatterySettingsPageIfInitialized != null)
        this.pageDisplayBatterySettings.SetLanguageAndStringUI();
      if (this.AiAdvisorPageIfInitialized != null)
        this.pageAiAdvisor.SetLanguageAndStringUI();
      if (this.HotKeyPageIfInitialized != null)
        this.pageHotKeyPage.SetLanguageAndStringUI();
      if (this.windowDeviceInfo != null)
        this.windowDeviceInfo.SetLanguageAndStringUI();
      if (this.AIBubbleWindowInstance != null)
        this.AIBubbleWindowInstance.SetLanguageAndStringUI();
      this.UpdateContextMenuString();
      this.SyncUserCenterButtonString();
    }

    /// <summary>
    /// The dictionary is loaded first because the page updates read localised strings. GameVisual
    /// and SystemSettings are reached through their lazy properties and created if needed. The
    /// expanded six-axis layout applies only to ProductLine.Ace.
    /// </summary>
    private void SetAllPageUIAndSettings()
    {
      this.SetLanguageDictionary();
      this.pageGameVisual.SetGameVisualUI();
      this.pageSystemSettings.SetPowerSavingUI(DeviceStatus.Series);
      if (this.GameVisualPageIfInitialized == null || DeviceStatus.Series != ProductLine.Ace)
        return;
      this.pageGameVisual.SetExpandedAceSixAxisLayout();
    }

    /// <summary>
    /// Runs one enumeration pass. The isReEnum flag is used up here to clear data from the previous
    /// device set. The token is checked only before enumerating and after the list is filled, so
    /// cancellation cannot interrupt the steps in between. Errors are logged, not rethrown, so
    /// StartEnumProcess's await always completes.
    /// </summary>
    private async Task EnumDevice(CancellationToken token)
    {
      try
      {
        if (this.isReEnum)
        {
          this.displayManager.CleanAllScreensData();
          this.isReEnum = false;
        }
        if (token.IsCancellationRequested)
        {
          global::Serilog.Log.Error("[DisplayWidgetCenter::EnumDevice] Thread has been cancelled at 1");
        }
        else
        {
          // Both enumerations run on the calling thread; UI updates go through the dispatcher
          // inside SetEnumDeviceToList.
          IList<string> displayDeviceList = this.displayManager.EnumDisplayDevice();
          IList<string> lightBarDeviceList = this.pageLightBarEffect.EnumLightBarDevice();
          // R1 state is reconciled from the raw display names before they are placed in the list.
          MainWindow.ReconcileR1LifecycleFromDisplayList(displayDeviceList);
          // Displays replace the list and light bars are appended after them, so light-bar entries
          // are numbered after the displays. An empty display list leaves the previous content,
          // such as the loading mask, in place.
          this.SetEnumDeviceToList(MainWindow.ListBehavior.Initial, displayDeviceList);
          this.SetEnumDeviceToList(MainWindow.ListBehavior.Add, lightBarDeviceList);
          this.displayManager.GetSetFirstDeviceTheme(displayDeviceList);
          // HID set-up touches the OSD page, so it runs on the UI thread.
          this.Dispatcher.Invoke(() => this.pageOSDControl.InitialHIDDevice());
          this.SetTabButtonEnable(true);
          this.CheckAppFirstTimeStartUp();
          if (token.IsCancellationRequested)
          {
            global::Serilog.Log.Error("[DisplayWidgetCenter::EnumDevice] Thread has been cancelled at 2");
          }
          else
          {
            // In OEM debug mode the firmware check is skipped. The call is not awaited, so the
            // ticket check and the registration prompt start without waiting for it.
            if (!MainWindow.IsOEMDebugMode)
              this.UpdateDisplayFirmwareReminderAsync();
            this.CheckAOCCTicketExpireDateAndRefresh();
            await this.PromptUserForProductRegistration();
          }
        }
      }
      catch (OperationCanceledException)
      {
        global::Serilog.Log.Error("[DisplayWidgetCenter::EnumDevice] EnumDevice thread has been cancelled");
      }
      catch (Exception ex)
      {
        global::Serilog.Log.Error($"[DisplayWidgetCenter::EnumDevice] Error: {ex}");
      }
    }
    /// <summary>
    /// Shows a DDC/CI warning built from three localised message parts. The first EULABaseWindow
    /// found open is closed first, so repeated calls leave a single warning. The outer await waits
    /// for the dispatcher to run the delegate, and the inner one waits for the window to close.
    /// InitialDisplaySettings does not await the task, so device set-up continues meanwhile.
    /// </summary>
    private async Task CheckAndShowDDCCIWarningMessage()
    {
      string title = (string) DeviceStatus.DeviceLanguageDictionary["DDCCIWarningTitle_String"];
      string msg1 = (string) DeviceStatus.DeviceLanguageDictionary["DDCCIWarningMessage1_String"];
      string msg2 = (string) DeviceStatus.DeviceLanguageDictionary["DDCCIWarningMessage2_String"];
      string msg3 = (string) DeviceStatus.DeviceLanguageDictionary["DDCCIWarningMessage3_String"];
      // For parts "A", "B" and "C" the text reads "A", two blank lines, "B", one blank line, "C".
      string message = msg1 + "\n\n\n" + msg2 + "\n\n" + msg3;
      // May be called off the UI thread; show the window on the UI thread.
      await await this.Dispatcher.InvokeAsync((Func<Task>) (async () =>
      {
        foreach (Window window in Application.Current.Windows)
        {
          if (window is EULABaseWindow existing)
          {
            existing.Close();
            break;
          }
        }
        // The warning is owned by and centred on the main window only when Utils reports the main
        // window's position as valid; otherwise it is centred on the screen.
        EULABaseWindow font = new EULABaseWindow(true, this.Height, this.Width, title, message);
        if (Utils.IsMainWindowPositionValid())
        {
          font.WindowStartupLocation = WindowStartupLocation.CenterOwner;
          font.Owner = Application.Current.MainWindow;
        }
        else
        {
          font.WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }
        // RunContinuationsAsynchronously keeps the code after the await from running inside the
        // Closed event handler.
        TaskCompletionSource<bool> warningClosedTcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        font.Closed += delegate(object? s, EventArgs e)
        {
          warningClosedTcs.TrySetResult(true);
        };
        font.Show();
        global::Serilog.Log.Information("[DisplayWidgetCenter::CheckAndShowDDCCIWarningMessage] DDCCI warning dialog shown (non-blocking).");
        await warningClosedTcs.Task;
        global::Serilog.Log.Information("[DisplayWidgetCenter::CheckAndShowDDCCIWarningMessage] DDCCI warning dialog closed.");
      }));
    }

    /// <summary>
    /// 判斷是否要顯示註冊對話框
    /// </summary>
    private async Task PromptUserForProductRegistration()
    {
      // Skips the prompt when one is already open, when the user has declined reminders three or
      // more times, when no product needs registration, or before the stored remind date. One
      // unregistered product gets a dialog naming its model and serial number; several get a
      // combined list and are registered together.
      if (this._isPromptingRegistration)
      {
        global::Serilog.Log.Information("[DisplayWidgetCenter::PromptUserForProductRegistration] Already prompting, skipped.");
        return;
      }
      try
      {
        if (UserVariables.UDontRemindCount >= 3U)
          return;
        if (this.displayManager.IsProductNeedRegistration() && this.IsRemindDateExpire())
        {
          global::Serilog.Log.Information("[DisplayWidgetCenter::PromptUserForProductRegistration] Remind User To Register !");
          if (!this.displayManager.IsOverTwoProductNeedRegistration())
          {
            // 只有一台待註冊：顯示單機註冊對話框。
            await await this.Dispatcher.InvokeAsync((Func<Task>)(async () =>
            {
              // Checked again on the UI thread because the outer check ran before the delegate was
              // queued, and another prompt may have opened in between.
              if (this._isPromptingRegistration) { global::Serilog.Log.Information("[DisplayWidgetCenter::PromptUserForProductRegistration] OneProduct delegate skipped (already prompting)."); return; }
              // A registration window left from an earlier prompt is closed with Cancel, so the
              // code still awaiting it takes the skip path.
              if (this.registerWindow != null){this.registerWindow.Result=OkCancelWindow.ButtonId.Cancel;this.registerWindow.Close();}
              string title = (string)DeviceStatus.DeviceLanguageDictionary["RegisterTip_String"];
              string confirm = (string)DeviceStatus.DeviceLanguageDictionary["Confirm_String"];
              // The single-product path always uses the first entry of UnregisteredProductList.
              string modelName = $"{(string)DeviceStatus.DeviceLanguageDictionary["ShowModelName_String"]} {DisplayManager.UnregisteredProductList[0].Product.model}";
              string serialNumber = $"{(string)DeviceStatus.DeviceLanguageDictionary["ShowSerialNumber_String"]} {DisplayManager.UnregisteredProductList[0].Product.serial_no}";
              string askForRegisterword = (string)DeviceStatus.DeviceLanguageDictionary["AskForRegProduct_String"];
              string message = $"{modelName}\n{serialNumber}\n\n{askForRegisterword}";
              this.registerWindow=new OkCancelWindow(this.Height,this.Width,OkCancelWindow.WindowId.RegisterWindow,title,message,false,30);
              if(Utils.IsMainWindowPositionValid()){this.registerWindow.WindowStartupLocation=WindowStartupLocation.CenterOwner;this.registerWindow.Owner=Application.Current.MainWindow;}
              else{this.registerWindow.WindowStartupLocation=WindowStartupLocation.CenterScreen;}
              this.registerWindow.ButtonOk.Content=confirm;
              // The guard is set only once the window exists, and the finally clears it after the
              // window closes, or if showing it throws.
              this._isPromptingRegistration=true;
              TaskCompletionSource<bool> _tcs=new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
              this.registerWindow.Closed+=delegate(object? s,EventArgs e){_tcs.TrySetResult(true);};
              // Show does not block; awaiting the Closed task keeps the UI thread free while the
              // dialog is open.
              try{this.registerWindow.Show();global::Serilog.Log.Information("[DisplayWidgetCenter::PromptUserForProductRegistration] Register dialog shown (non-blocking), Left="+this.registerWindow.Left.ToString("F0")+", Top="+this.registerWindow.Top.ToString("F0"));
              await _tcs.Task;
              global::Serilog.Log.Information("[DisplayWidgetCenter::PromptUserForProductRegistration] Register dialog closed, result: "+this.registerWindow.Result.ToString());
              }finally{this._isPromptingRegistration=false;}
              // Result is read after the close. ReEnumDeviceList and CloseMainWindowProcessAsync
              // set Cancel before closing this window, so those closes count as declines.
              if (this.registerWindow.Result==OkCancelWindow.ButtonId.OK)
              {
                global::Serilog.Log.Information("[DisplayWidgetCenter::PromptUserForProductRegistration] Agree To Register");
                // With no logged-in user a login dialog comes first; if the user cancels it,
                // registration does not run.
                if (this._loginUser.LoginUser == "")
                {
                  global::Serilog.Log.Information("[DisplayWidgetCenter::PromptUserForProductRegistration] Login before Register");
                  if (this.UserLoginProcess())
                  {
                    global::Serilog.Log.Information("[DisplayWidgetCenter::PromptUserForProductRegistration] Login Done and do Register");
                    string model = DisplayManager.UnregisteredProductList[0].Product.model;
                    string productLine = Utils.GetProductLine(model).ToString();
                    if (MainWindow.IsLocatedChina)
                      AppEventManager.Instance.SendCountEvent(DateType.Month, productLine, model, "MainWindow-Register_CN", "", "", 1);
                    else
                      AppEventManager.Instance.SendCountEvent(DateType.Month, productLine, model, "MainWindow-Register", "", "", 1);
                    // Registration runs on a pool thread. Return codes 1, 2 and 3 mark the product
                    // in the local list with both flags "True"; any other code leaves the list
                    // unchanged.
                    int regResult = await Task.Run<int>((Func<Task<int>>) (async () => await DisplayManager.UnregisteredProductList[0].RegisterOneProduct()));
                    if (regResult == 1 || regResult == 2 || regResult == 3)
                      this.displayManager.UpdateRegistrationList(DisplayManager.UnregisteredProductList[0].Product.model, DisplayManager.UnregisteredProductList[0].Product.serial_no, "True", "True");
                  }
                  else
                    global::Serilog.Log.Information("[DisplayWidgetCenter::PromptUserForProductRegistration] Login Cancel");
                }
                else
                {
                  global::Serilog.Log.Information("[DisplayWidgetCenter::PromptUserForProductRegistration] Logined and do Register");
                  string model = DisplayManager.UnregisteredProductList[0].Product.model;
                  string productLine = Utils.GetProductLine(model).ToString();
                  if (MainWindow.IsLocatedChina)
                    AppEventManager.Instance.SendCountEvent(DateType.Month, productLine, model, "MainWindow-Register_CN", "", "", 1);
                  else
                    AppEventManager.Instance.SendCountEvent(DateType.Month, productLine, model, "MainWindow-Register", "", "", 1);
                  int regResult = await Task.Run<int>((Func<Task<int>>) (async () => await DisplayManager.UnregisteredProductList[0].RegisterOneProduct()));
                  if (regResult == 1 || regResult == 2 || regResult == 3)
                    this.displayManager.UpdateRegistrationList(DisplayManager.UnregisteredProductList[0].Product.model, DisplayManager.UnregisteredProductList[0].Product.serial_no, "True", "True");
                }
              }
              else
                global::Serilog.Log.Information("[DisplayWidgetCenter::PromptUserForProductRegistration] Skipped Single registration.");
            }));
          }
          else
          {
            // 多台待註冊：顯示多機註冊對話框。
            await await this.Dispatcher.InvokeAsync((Func<Task>)(async () =>
            {
              if (this._isPromptingRegistration) { global::Serilog.Log.Information("[DisplayWidgetCenter::PromptUserForProductRegistration] MultipleProduct delegate skipped (already prompting)."); return; }
              if (this.registerWindow != null){this.registerWindow.Result=OkCancelWindow.ButtonId.Cancel;this.registerWindow.Close();}
              // Builds "model(serial), " for each product, so two products give "M1(S1), M2(S2), "
              // including the trailing separator.
              string productList="";
              foreach (ProductViewModel unregisteredProduct in DisplayManager.UnregisteredProductList)
                productList=$"{productList}{unregisteredProduct.Product.model}({unregisteredProduct.Product.serial_no}), ";
              // This message is composed in English rather than taken from
              // DeviceStatus.DeviceLanguageDictionary.
              string message=$"You device: {productList} have not registered yet, do you want to register them?";
              string title=(string)DeviceStatus.DeviceLanguageDictionary["RegisterTip_String"];
              string confirm=(string)DeviceStatus.DeviceLanguageDictionary["Confirm_String"];
              this.registerWindow=new OkCancelWindow(this.Height,this.Width,OkCancelWindow.WindowId.MultipleRegisterWindow,title,message,false,0);
              if(Utils.IsMainWindowPositionValid()){this.registerWindow.WindowStartupLocation=WindowStartupLocation.CenterOwner;this.registerWindow.Owner=Application.Current.MainWindow;}
              else{this.registerWindow.WindowStartupLocation=WindowStartupLocation.CenterScreen;}
              this.registerWindow.ButtonOk.Content=confirm;
              this._isPromptingRegistration=true;
              TaskCompletionSource<bool> _tcs=new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
              this.registerWindow.Closed+=delegate(object? s,EventArgs e){_tcs.TrySetResult(true);};
              try{this.registerWindow.Show();global::Serilog.Log.Information("[DisplayWidgetCenter::PromptUserForProductRegistration] MultipleRegister dialog shown (non-blocking), Left="+this.registerWindow.Left.ToString("F0")+", Top="+this.registerWindow.Top.ToString("F0"));
              await _tcs.Task;
              global::Serilog.Log.Information("[DisplayWidgetCenter::PromptUserForProductRegistration] MultipleRegister dialog closed, result: "+this.registerWindow.Result.ToString());
              }finally{this._isPromptingRegistration=false;}
              if (this.registerWindow.Result==OkCancelWindow.ButtonId.OK)
              {
                global::Serilog.Log.Information("[DisplayWidgetCenter::PromptUserForProductRegistration] Agree To Register");
                if (this._loginUser.LoginUser == "")
                {
                  global::Serilog.Log.Information("[DisplayWidgetCenter::PromptUserForProductRegistration] Login before Register");
                  if (this.UserLoginProcess())
                  {
                    global::Serilog.Log.Information("[DisplayWidgetCenter::PromptUserForProductRegistration] Login Done and do Register All");
                    await Task.Run((Func<Task>) (async () => await this.RegisterAllProduct()));
                  }
                }
                else
                {
                  global::Serilog.Log.Information("[DisplayWidgetCenter::PromptUserForProductRegistration] Already Login and do Register All");
                  await Task.Run((Func<Task>) (async () => await this.RegisterAllProduct()));
                }
              }
              else
                global::Serilog.Log.Information("[DisplayWidgetCenter::PromptUserForProductRegistration] Skipped Multiple registration.");
            }));
          }
          global::Serilog.Log.Information("[DisplayWidgetCenter::PromptUserForProductRegistration] End");
        }
      }
      catch (Exception ex)
      {
        global::Serilog.Log.Error($"[DisplayWidgetCenter::PromptUserForProductRegistration] Error: {ex}");
      }
    }

    /// <summary>
    /// Products are registered one after another with a 1 s pause after each, so three products
    /// take at least 3 s. The product list is resynchronised once at the end, after all attempts.
    /// </summary>
    private async Task RegisterAllProduct()
    {
      foreach (ProductViewModel product in DisplayManager.UnregisteredProductList)
      {
        string model = product.Product.model;
        string productLine = Utils.GetProductLine(model).ToString();
        if (MainWindow.IsLocatedChina)
          AppEventManager.Instance.SendCountEvent(DateType.Month, productLine, model, "MainWindow-Register_CN", "", "", 1);
        else
          AppEventManager.Instance.SendCountEvent(DateType.Month, productLine, model, "MainWindow-Register", "", "", 1);
        int regResult = await Task.Run<int>((Func<Task<int>>) (async () => await product.RegisterOneProduct()));
        if (regResult == 1 || regResult == 2 || regResult == 3)
          this.displayManager.UpdateRegistrationList(product.Product.model, product.Product.serial_no, "True", "True");
        await Task.Delay(1000);
      }
      await this.displayManager.ReSyncProductList();
    }

    /// <summary>
    /// Decides whether the reminder is due. Null is normalised to empty, and an empty or unparsable
    /// stored value counts as due. Otherwise the reminder is due only once the local time is later
    /// than the stored date-time, which is parsed with the invariant culture.
    /// </summary>
    private bool IsRemindDateExpire()
    {
      if (UserVariables.UDontRemindRegisterDate == null)
        UserVariables.UDontRemindRegisterDate = "";
      if (UserVariables.UDontRemindRegisterDate == "")
        return true;
      if (!DateTime.TryParse(UserVariables.UDontRemindRegisterDate, (IFormatProvider) CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime result))
        return true;
      return DateTime.Now > result;
    }

    /// <summary>
    /// 判斷是否需要刷新登入 Ticket
    /// </summary>
    private void CheckAOCCTicketExpireDateAndRefresh()
    {
      // For a logged-in user the ticket is refreshed when no check date is stored, when the stored
      // date cannot be parsed, or when at least 7 days have passed: 3 days since the last check
      // skips, 7.5 days refreshes. With no user logged in, the date is cleared. Any exception
      // still leads to a refresh attempt.
      try
      {
        if (string.IsNullOrEmpty(this._loginUser.LoginUser))
        {
          UserVariables.UCheckTicketDate = "";
        }
        else
        {
          DateTime result;
          if (!string.IsNullOrEmpty(UserVariables.UCheckTicketDate) && DateTime.TryParse(UserVariables.UCheckTicketDate, out result) && (DateTime.Now - result).TotalDays < 7.0)
            return;
          RefreshTicketAndSaveCheckDate(DateTime.Now);
        }
      }
      catch (Exception ex)
      {
        global::Serilog.Log.Error($"[DisplayWidgetCenter::CheckTicketExpireDateAndRefresh] Error: {ex}");
        // 發生異常時確保執行 Ticket 更新
        this.RefreshTicketAndSaveCheckDate(DateTime.Now);
      }
    }

    private void RefreshTicketAndSaveCheckDate(DateTime date)
    {
      try
      {
        // With no ticket nothing happens and no check date is written, so the next check tries
        // again.
        if (string.IsNullOrEmpty(this._loginUser.Ticket))
          return;
        
        // The date is written before the refresh itself, so the 7-day wait starts from today even
        // if the refresh below fails.
        UserVariables.UCheckTicketDate = date.ToString("yyyy-MM-dd", (IFormatProvider) CultureInfo.InvariantCulture);

        if (MainWindow.IsLocatedChina)
        {
          // refresh access_token
          _ = Task.Run(() => BriveriaCNAccountHelper.RefreshAccessTokenAsync(this._loginUser.RefreshToken));
          this._loginUser.Ticket = RegistryHelper.Ticket;
        }
        else
        {
          // CheckTicket's result text is compared with "Ticket Expired"; that exact value logs the
          // user out, and any other value is only logged.
          string Time = BriveriaAccountHelper.CheckTicket(this._loginUser.Ticket);
          if (Time == "Ticket Expired")
            this.UserLogoutProcess();

          global::Serilog.Log.Information($"[DisplayWidgetCenter::RefreshTicketAndSaveDate] TK Expire Time: {Time} Check Date: {UserVariables.UCheckTicketDate}");
        }
      }
      catch (Exception ex)
      {
        global::Serilog.Log.Error($"[DisplayWidgetCenter::RefreshTicketAndSaveDate] Error: {ex}");
      }
    }

    //將遮罩置換前的 Device 框架 Lock 掉
    private void SetTabButtonEnable(bool isEnable) => this.Dispatcher.Invoke(() => this.pageTab.LockDeviceList(isEnable));

    //置換 Device 清單內容
    private void SetEnumDeviceToList(
      MainWindow.ListBehavior behavior,
      IList<string> deviceList)
    {
      // Fills the tab page's device list; a null or empty list changes nothing. Initial replaces
      // the list as given. Add numbers the new names and either replaces a "No Support Device"
      // placeholder list or appends after the names already listed. The caller's list is renamed
      // in place.
      try
      {
        if (deviceList == null || deviceList.Count == 0)
          return;
        if (behavior == MainWindow.ListBehavior.Initial)
        {
          this.Dispatcher.Invoke(() => this.pageTab.SetEnumeratedDeviceList(deviceList));
        }
        else
        {
          if (behavior != MainWindow.ListBehavior.Add)
            return;
          // The current names are read on the UI thread; the list's ItemsSource must hold strings.
          IList<string> listedNames = this.Dispatcher.Invoke(() => this.pageTab.MonitorName.ItemsSource.Cast<string>().ToList());
          // Example with the placeholder: new ["X", "Y"] becomes ["1.X", "2.Y"] and replaces the
          // placeholder list.
          if (listedNames.Contains("No Support Device") && deviceList.Count != 0)
          {
            for (int index = 0; index < deviceList.Count; ++index)
              deviceList[index] = $"{index + 1}.{deviceList[index]}";
            this.Dispatcher.Invoke(() => this.pageTab.SetEnumeratedDeviceList(deviceList));
          }
          else
          {
            // Example without the placeholder: listed ["1.A", "2.B"] plus new ["X"] gives "3.X",
            // and the list becomes ["1.A", "2.B", "3.X"].
            for (int index = 0; index < deviceList.Count; ++index)
              deviceList[index] = $"{listedNames.Count + index + 1}.{deviceList[index]}";
            IList<string> allNames = listedNames.Concat(deviceList).ToList();
            this.Dispatcher.Invoke(() => this.pageTab.SetEnumeratedDeviceList(allNames));
          }
        }
      }
      catch (Exception ex)
      {
        global::Serilog.Log.Error($"[DisplayWidgetCenter::SetEnumDeviceToList] Error: {ex}");
      }
    }

    //初始化螢幕遮罩
    private void SetDeviceListMask()
    {
      // IsMaskEnable is true only while the placeholder list from DisplayMask loads, which makes
      // CallFromPage ignore InitialDeviceSettings requests raised meanwhile. The tab list stays
      // locked and GameVisual shows its loading style until EnumDevice calls
      // SetTabButtonEnable(true).
      this.IsMaskEnable = true;
      this.IsLoadAndSet = false;
      this.SetEnumDeviceToList(MainWindow.ListBehavior.Initial, this.displayManager.DisplayMask());
      this.SetTabButtonEnable(false);
      this.pageGameVisual.SetLoadingStyle(true);
      this.MainFrame.Navigate(this.pageGameVisual);
      this.IsLoadAndSet = true;
      this.IsMaskEnable = false;
    }

    //初始化所有顯示器設定
    private void InitialDisplaySettings()
    {

      // Runs on a pool thread, queued from CallFromPage, so page work goes through
      // Dispatcher.Invoke. Monitors other than light bars and glasses are first probed for VCP
      // support. HDR status loads only for supported monitors, and multi-frame data only when
      // DeviceStatus reports such a display present.
      if (DeviceStatus.Series != ProductLine.LightBar && DeviceStatus.Series != ProductLine.Glasses)
      {
        //檢查是否為 BRIVERIA 顯示器
        DisplayVariables.IsBriveriaVCP = this.displayManager.CheckDisplaySupportStatus();
        if (DisplayVariables.IsBriveriaVCP)
        {
          this.Dispatcher.Invoke(() =>
          {
            DisplayVariables.IsHDRNative = this.getHDRInfo.IsDeviceHDRSupport((string)this.pageTab.MonitorName.SelectedItem);
            this.pageSystemSettings.LoadHDRSupport();
            this.pageGameVisual.LoadStatus();
            DisplayVariables.IsSetHDRDone = DisplayVariables.IsEnableHDR;
          });
        }
    
        //載入沉浸框Multi-Frame列表
        if (DeviceStatus.isBRIVERIADisplayExist)
        {
          this.Dispatcher.Invoke(() => this.pageMultiScreen.GetSetMultiFrame());
        }
      }

      //只要符合是 BRIVERIA 液晶顯示器或 IsDebugMode 或燈條就開啟讀取與功能
      if (DisplayVariables.IsBriveriaVCP || MainWindow.IsDebugMode || DeviceStatus.Series == ProductLine.LightBar || DeviceStatus.Series == ProductLine.Glasses)
      {
        // Debug mode, light bars and glasses count as supported as well, and IsBriveriaVCP is
        // forced true for them. IsLoadAndSet is held false while SupportState runs.
        DisplayVariables.IsBriveriaVCP = true;
        this.IsLoadAndSet = false;
        this.SupportState();
        this.IsLoadAndSet = true;
      }
      else
      {
        if (!DisplayVariables.IsDDCCIValid && !DisplayVariables.IsBriveriaVCP)
        {
          // 可辨識產品線的顯示器在 DDC/CI 無效時顯示警告訊息
          ProductLine targetPage = Utils.GetProductLine(Utils.ExtractAndCleanString(DeviceStatus.DeviceName));
          if (targetPage != ProductLine.NONE)
            this.CheckAndShowDDCCIWarningMessage();
        }
        this.NonSupportState();
      }
      this.IsFirstInit = false;
    }

    //更新 OSD 無法雙向讀取的狀態後刷新全部 Pages
    private void UpdateDisplayHandler()
    {
      // Picks the physical-monitor handle whose friendly name appears inside the selected list
      // entry. With several matches the last one wins; with none, PresentMonitor.ptr keeps its old
      // value. PBP is reset before the multi-screen page receives the handle.
      string selectedItem = this.pageTab.MonitorName.SelectedItem.ToString();
      foreach (MainWindow.DeviceInfoToDDC device in MainWindow.PresentMonitor.DeviceList)
      {
        if (selectedItem.Contains(device.DeviceFriendName))
          MainWindow.PresentMonitor.ptr = device.PhyMonitorIntptr;
      }
      DisplayVariables.IsSetPBP = false;
      this.pageMultiScreen.SetHandler(MainWindow.PresentMonitor.ptr);
    }

    //設定被支援的顯示器狀態
    private void SupportState()
    {
      // Light bars get only the tab page's support state. All other lines also enable GameVisual,
      // GamePlus and SystemSettings, check the initial power-saving state and initialise the
      // GameVisual and GamePlus modes.
      this.Dispatcher.Invoke(() =>
      {
        if (DeviceStatus.Series != ProductLine.LightBar)
        {
          this.pageGameVisual.SetSupportStatus(true);
          this.pageGamePlus.SetSupportStatus(true);
          this.pageSystemSettings.SetSupportStatus(true);
        }
        this.pageTab.SetSupportStatus(true);
      });
      if (DeviceStatus.Series != ProductLine.LightBar)
      {
        // Queued on the dispatcher and not awaited, so the power-saving prompt can stay open while
        // device set-up finishes.
        this.Dispatcher.InvokeAsync((Func<Task>) (async () => await this.CheckPowerSavingInitialStatus()));
      }
      if (DeviceStatus.Series != ProductLine.LightBar)
      {
        // IsLoadAndSet is false around GameVisual's InitialMode and true again before GamePlus's.
        this.IsLoadAndSet = false;
        this.pageGameVisual.InitialMode();
        this.IsLoadAndSet = true;
        this.pageGamePlus.InitialMode();
      }
    }

    //設定不支援的顯示器狀態
    private void NonSupportState()
    {
      this.Dispatcher.Invoke(() =>
      {
        this.pageTab.SetSupportStatus(false);
        this.pageGameVisual.SetSupportStatus(false);
        this.pageSystemSettings.SetSupportStatus(false);
      });
    }

    /// <summary>
    /// Prompts only when the monitor starts in power-saving mode that PriviToPowerSavingManager did
    /// not set, and only one prompt at a time. OK switches to the standard mode. Any other result,
    /// including the Cancel set when ReEnumDeviceList closes the popup, keeps power saving.
    /// GameVisual reloads its status afterwards in both cases.
    /// </summary>
    private async Task CheckPowerSavingInitialStatus()
    {
      if (!(DisplayVariables.IsPowerSavingMode && !PriviToPowerSavingManager.IsPowerSavingExecutedByPSManager))
        return;
      if (this._isPowerSavingPromptShowing)
        return;
      this._isPowerSavingPromptShowing = true;
      try
      {
        string title = (string) DeviceStatus.DeviceLanguageDictionary["PowerSettings_String"];
        string msg = (string) DeviceStatus.DeviceLanguageDictionary["SwitchReminder_String"];
        string confirm = (string) DeviceStatus.DeviceLanguageDictionary["Confirm_String"];
        if (DeviceStatus.Series == ProductLine.MainStream || DeviceStatus.Series == ProductLine.ProArt)
          msg = (string) DeviceStatus.DeviceLanguageDictionary["MainStreamSwitchReminder_String"];

        OkCancelWindow popup = new OkCancelWindow(this.Height, this.Width,
          OkCancelWindow.WindowId.PowerSettingWindow, title, msg, false, 0);
        popup.ButtonOk.Content = confirm;
        if (Utils.IsMainWindowPositionValid())
        {
          popup.WindowStartupLocation = WindowStartupLocation.CenterOwner;
          popup.Owner = Application.Current.MainWindow;
        }
        else
        {
          popup.WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        TaskCompletionSource<bool> popupClosedTcs = new TaskCompletionSource<bool>(
          TaskCreationOptions.RunContinuationsAsynchronously);
        popup.Closed += delegate(object? s, EventArgs e)
        {
          popupClosedTcs.TrySetResult(true);
        };

        // Stored so ReEnumDeviceList can close the popup; the finally clears it together with the
        // guard.
        this._powerSavingPopup = popup;
        popup.Show();
        global::Serilog.Log.Information("[DisplayWidgetCenter::CheckPowerSavingInitialStatus] PowerSaving dialog shown (non-blocking).");
        await popupClosedTcs.Task;
        global::Serilog.Log.Information("[DisplayWidgetCenter::CheckPowerSavingInitialStatus] PowerSaving dialog closed, result: " + popup.Result.ToString());

        // The settings page receives the present monitor's handle before either branch runs.
        this.pageSystemSettings.SetPresentMonitor(MainWindow.PresentMonitor.ptr);
        if (popup.Result == OkCancelWindow.ButtonId.OK)
        {
          this.SetNormalMode();
        }
        else
        {
          this.SetPowerSavingMode();
        }
        this.pageGameVisual.LoadStatus();
      }
      finally
      {
        this._powerSavingPopup = null;
        this._isPowerSavingPromptShowing = false;
      }
    }

    //使用 PowerSaving 模式
    private void SetPowerSavingMode() => global::Serilog.Log.Information("[DisplayWidgetCenter::BtnConfirm_Click] Stay PowerSaving !!");

    //取消 PowerSaving 切換 STD MODE
    private void SetNormalMode()
    {
      // Any exception from the switch is logged and swallowed.
      try
      {
        this.pageSystemSettings.SetNormalPowerMode(true);
        global::Serilog.Log.Information("[DisplayWidgetCenter::BtnCancel_Click] Set STD Mode !!");
      }
      catch
      {
        global::Serilog.Log.Error("[DisplayWidgetCenter::BtnCancel_Click] Set STD Mode Crash !!");
      }
    }

    //取得 DisplaySettings 語系
    private void SetLanguageDictionary()
    {
      // Loads the display-specific dictionary into DeviceStatus, then merges it into this window's
      // resources.
      this.languageManager.GetResourceDictionaryByDisplay();
      LanguageManager.ApplyLanguageDictionary(this.Resources.MergedDictionaries, DeviceStatus.DeviceLanguageDictionary);
    }

    //設定 MainWindow 外觀
    private void SetMainWindowThemeStyle()
    {
      // Each of the three themes sets the window colours and swaps Application.Current's first
      // merged dictionary for the matching theme file; the divider lines show only for
      // ThemeStyle.ProArt. A theme outside these three leaves the lines hidden and puts a
      // dictionary without a Source at index 0.
      ResourceDictionary resourceDictionary = new ResourceDictionary();
      this.VLine.Visibility = Visibility.Hidden;
      this.HLine.Visibility = Visibility.Hidden;
      if (DeviceStatus.DeviceTheme == ThemeStyle.RogDark)
      {
        this.TitleName.Foreground = new SolidColorBrush((Color) ColorConverter.ConvertFromString("#ffffff"));
        this.TitleGrid.Background = new SolidColorBrush((Color) ColorConverter.ConvertFromString("#000000"));
        ImageBrush imageBrush = new ImageBrush();
        BitmapFrame bitmapFrame = BitmapFrame.Create(System.Windows.Application.GetResourceStream(new Uri("UIContent/ROG/DWC_BG@3x.png", UriKind.Relative)).Stream);
        imageBrush.ImageSource = bitmapFrame;
        this.BackGroundGrid.Background = imageBrush;
        resourceDictionary.Source = new Uri("..\\Themes\\Theme_ROG.xaml", UriKind.Relative);
      }
      else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
      {
        this.BackGroundGrid.Background = new SolidColorBrush((Color) ColorConverter.ConvertFromString("#f1f3f7"));
        this.TitleName.Foreground = new SolidColorBrush((Color) ColorConverter.ConvertFromString("#000000"));
        this.TitleGrid.Background = new SolidColorBrush((Color) ColorConverter.ConvertFromString("#ffffff"));
        resourceDictionary.Source = new Uri("..\\Themes\\Theme_STD.xaml", UriKind.Relative);
      }
      else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
      {
        this.VLine.Visibility = Visibility.Visible;
        this.HLine.Visibility = Visibility.Visible;
        this.TitleName.Foreground = new SolidColorBrush((Color) ColorConverter.ConvertFromString("#ffffff"));
        this.TitleGrid.Background = new SolidColorBrush((Color) ColorConverter.ConvertFromString("#7D17191e"));
        this.BackGroundGrid.Background = new SolidColorBrush((Color) ColorConverter.ConvertFromString("#000000"));
        resourceDictionary.Source = new Uri("..\\Themes\\Theme_ProArt.xaml", UriKind.Relative);
      }
      // Index 0 is overwritten, so the application's merged dictionaries must keep the theme
      // dictionary first.
      System.Windows.Application.Current.Resources.MergedDictionaries[0] = resourceDictionary;
    }

    /// <summary>
    /// 設定 DWC 所有 Page 外觀佈景主題
    /// </summary>
    public void SetAllThemeStyle()
    {
      // The tab page and the window frame are always restyled; other pages only if already
      // created. An exception from any page skips the remaining ones, including the window itself,
      // and is logged.
      try
      {
        global::Serilog.Log.Debug($"[DisplayWidgetCenter::SetThemeStyle] Set to: {DeviceStatus.DeviceTheme.ToString()}");
        this.pageTab.SetThemeStyle();
        if (this.GameVisualPageIfInitialized != null)
          this.pageGameVisual.SetThemeStyle();
        if (this.MultiScreenIfInitialized != null)
          this.pageMultiScreen.SetThemeStyle();
        if (this.HotKeyPageIfInitialized != null)
          this.pageHotKeyPage.SetThemeStyle();
        if (this.AppSyncPageIfInitialized != null)
          this.pageAppSync.SetThemeStyle();
        if (this.AiAdvisorPageIfInitialized != null)
          this.pageAiAdvisor.SetThemeStyle();
        if (this.SystemSettingsPageIfInitialized != null)
          this.pageSystemSettings.SetThemeStyle();
        this.SetMainWindowThemeStyle();
      }
      catch
      {
        global::Serilog.Log.Error("[DisplayWidgetCenter::SetThemeStyle] Set Fail !");
      }
    }

    /// <summary>
    /// The window handle exists from this point on, so the message hook and the monitor, USB, HID
    /// and network notifications are registered here, after the constructor and before Loaded.
    /// Without an HwndSource none of them is registered.
    /// </summary>
    protected override void OnSourceInitialized(EventArgs e)
    {
      base.OnSourceInitialized(e);
      if (!(PresentationSource.FromVisual(this) is HwndSource hwndSource))
        return;
      hwndSource.AddHook(new HwndSourceHook(this.WndProc));
      DeviceNotification.RegisterMonitorDeviceNotification(hwndSource.Handle);
      DeviceNotification.RegisterUsbDeviceNotification(hwndSource.Handle);
      DeviceNotification.RegisterHidDeviceNotification(hwndSource.Handle);
      DeviceNotification.RegisterNetDeviceNotification(hwndSource.Handle);
    }

    /// <summary>
    /// Returns zero with handled left false for every message, so WPF still processes each one
    /// normally. Device-change messages are sorted by device kind: monitors re-enumerate, USB
    /// devices update the gamepad state and may re-enumerate, R1 network interfaces update
    /// R1DeviceManager, and one HID device is debounced.
    /// </summary>
    private IntPtr WndProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
    {
      if (msg == WM_POWERBROADCAST)
      {
        SystemPowerGuard.OnPowerBroadcast(wParam.ToInt32());
        return IntPtr.Zero;
      }
      // Only message 537 goes on past this point.
      if (msg != 537)
        return IntPtr.Zero;
      int eventType = (int) wParam;
      // Only event codes 32768 and 32772 are handled; the R1 and HID branches below treat them as
      // arrival and removal.
      if (eventType != 32768 && eventType != 32772)
        return IntPtr.Zero;
      if (DeviceNotification.IsMonitor(lParam))
      {
        // Virtual monitors never trigger a re-enumeration, and the glasses monitor does not while
        // a virtual-screen session is running.
        if (DeviceNotification.IsVirtualMonitor(lParam))
        {
          global::Serilog.Log.Information("[DisplayWidgetCenter::WndProc] Skip ReEnum for virtual monitor, Notification Status: " + wParam.ToString() + ",  Device Name: " + DeviceNotification.GetDeviceName(lParam));
        }
        else if (DeviceNotification.IsGlassesMonitor(lParam) && VirtualScreenIpcService.Instance.IsVirtualScreenRunning())
        {
          global::Serilog.Log.Information("[DisplayWidgetCenter::WndProc] Skip ReEnum for glasses monitor during VirtualScreen session, Notification Status: " + wParam.ToString() + ",  Device Name: " + DeviceNotification.GetDeviceName(lParam));
        }
        else if (!DisplayVariables.IsSetPBP || eventType != 32772)
        {
          // While the system is suspended, monitor changes are dropped rather than queued.
          if (SystemPowerGuard.IsSuspended)
          {
            global::Serilog.Log.Information("[DisplayWidgetCenter::WndProc] Skip ReEnum, system is suspended, Notification Status: " + wParam.ToString() + ",  Device Name: " + DeviceNotification.GetDeviceName(lParam));
          }
          else
          {
            // isReEnum and the handler teardown are done synchronously here, before the debounced
            // ReEnumDeviceList runs.
            this.isReEnum = true;
            this.displayManager.DestroyDisplayHandlerProcess();
            global::Serilog.Log.Information("[DisplayWidgetCenter::WndProc] ReEnumDevice, Notification Status: " + wParam.ToString() + ",  Device Name: " + DeviceNotification.GetDeviceName(lParam));
            
            // 使用統一的設備變更處理
            _ = this.HandleDeviceChangeAsync();
          }
        }
      }
      else if (DeviceNotification.IsUsb(lParam))
      {
        // Every USB event updates the gamepad state on a pool thread. Only the device that
        // IsBriveriaUSBDevice matches also triggers a re-enumeration, which does not tear down the
        // display handler first.
        Task.Run((Func<Task>) (() => this.CheckUSBGamePadDevice(eventType)));
        if (this.IsBriveriaUSBDevice(lParam))
        {
          this.isReEnum = true;
          Task.Run(() => this.ReEnumDeviceList());
        }
      }
      else if (DeviceNotification.IsNetDevice(lParam))
      {
        // R1 網路介面到達或移除時通知 R1DeviceManager
        if (this.IsR1UsbDevice(lParam))
        {
          // Arrival passes the literal model name "R1"; removal passes only a reason string.
          if (eventType == 32768)
          {
            R1DeviceManager.Instance.OnR1HardwareArrivalAsync("R1", "net interface arrival");
          }
          else if (eventType == 32772)
          {
            R1DeviceManager.Instance.OnR1HardwareRemovalAsync("net interface removal");
          }
        }
      }
      else if (DeviceNotification.IsHidDeviceWithVidPid(lParam, "0B05", "1CE0") && Volatile.Read(ref this._isHidEventProcessingEnabled) != 0)
      {
        this.CheckHIDDevice(eventType);
      }
      return IntPtr.Zero;
    }

    /// <summary>
    /// Arrival waits 2 s before telling the hot-key page; removal is reported at once; any other
    /// code is ignored.
    /// </summary>
    private async Task CheckUSBGamePadDevice(int wParam)
    {
      if (wParam == 32768)
      {
        await Task.Delay(2000);
        this.Dispatcher.Invoke(() => this.pageHotKeyPage.SetUSBGamePadConnectDisconnect(true));
      }
      else
      {
        if (wParam != 32772)
          return;
        this.Dispatcher.Invoke(() => this.pageHotKeyPage.SetUSBGamePadConnectDisconnect(false));
      }
    }
    /// <summary>
    /// Acts only on code 7, notifying the hot-key page after a 2 s delay.
    /// </summary>
    private async Task CheckBTGamePadDevice(int wParam)
    {
      if (wParam != 7)
        return;
      await Task.Delay(2000);
      this.Dispatcher.Invoke(() => this.pageHotKeyPage.SetGamePadConnectDisconnect());
    }
    /// <summary>
    /// Debounces HID arrivals and removals. Each event cancels the one still waiting and becomes
    /// the only one that can act after 1500 ms. Example: an attach at 0 s and a detach at 0.4 s;
    /// the attach is cancelled and the detach is processed at about 1.9 s.
    /// </summary>
    private void CheckHIDDevice(int wParam)
    {
      CancellationTokenSource cts;
      lock (this._mca02HidDebounceLock)
      {
        this._mca02HidDebounceCts?.Cancel();
        cts = new CancellationTokenSource();
        this._mca02HidDebounceCts = cts;
      }
      // Not awaited; the debounce task handles its own cancellation and disposal.
      this.ProcessMca02DeviceChangeAfterDebounceAsync(wParam, cts);
    }

    /// <summary>
    /// The source is swapped out under the lock and cancelled outside it; the waiting task then
    /// disposes it when its delay throws.
    /// </summary>
    private void CancelMca02HidDebounce()
    {
      CancellationTokenSource hidDebounceCts;
      lock (this._mca02HidDebounceLock)
      {
        hidDebounceCts = this._mca02HidDebounceCts;
        this._mca02HidDebounceCts = null;
      }
      hidDebounceCts?.Cancel();
    }

    /// <summary>
    /// Succeeds only if this source is still the current one, and clears the field so no later
    /// cancel reaches it. Returns false if a newer event replaced the source or
    /// CancelMca02HidDebounce removed it.
    /// </summary>
    private bool TryTakeMca02HidDebounce(CancellationTokenSource cts)
    {
      lock (this._mca02HidDebounceLock)
      {
        if (this._mca02HidDebounceCts != cts)
          return false;
        this._mca02HidDebounceCts = null;
        return true;
      }
    }

    private async Task ProcessMca02DeviceChangeAfterDebounceAsync(
      int wParam,
      CancellationTokenSource cts)
    {
      try
      {
        // A cancelled delay throws TaskCanceledException; the source is disposed there and the
        // event is discarded.
        await Task.Delay(MainWindow.Mca02HidDebounceMs, cts.Token);
      }
      catch (TaskCanceledException)
      {
        cts.Dispose();
        return;
      }
      this.Dispatcher.BeginInvoke((Action) (() =>
      {
        // Checked again on the UI thread: if a newer event arrived or the gate closed since the
        // delay, this event is dropped. Each path disposes the source.
        if (!this.TryTakeMca02HidDebounce(cts) || Volatile.Read(ref this._isHidEventProcessingEnabled) == 0)
        {
          cts.Dispose();
        }
        else
        {
          // Attach re-initialises the OSD page's HID device; removal disconnects it and resets the
          // control mode for the present monitor.
          if (wParam == 32768)
          {
            global::Serilog.Log.Information("[DisplayWidgetCenter::CheckHIDDevice] ==== HID device attach !! ====");
            this.pageOSDControl.InitialHIDDevice();
          }
          else if (wParam == 32772)
          {
            global::Serilog.Log.Information("[DisplayWidgetCenter::CheckHIDDevice] ==== HID device De-ttach !! ====");
            this.pageOSDControl.DisconnectHIDDevice();
            this.pageOSDControl.ResetHIDDeviceControlMode(MainWindow.PresentMonitor.ptr);
          }
          cts.Dispose();
        }
      }));
    }

    /// <summary>
    /// Reads the common header first and reinterprets the buffer as a device-interface broadcast
    /// only when the type says so. VID and PID are extracted from dbcc_name with a case-insensitive
    /// pattern and compared, upper-cased, with one fixed pair. Anything else, including a name
    /// without the pattern, returns false.
    /// </summary>
    private bool IsBriveriaUSBDevice(IntPtr lParam)
    {
      MainWindow.DEV_BROADCAST_HDR structure = (MainWindow.DEV_BROADCAST_HDR) Marshal.PtrToStructure(lParam, typeof (MainWindow.DEV_BROADCAST_HDR));
      if (structure.dbch_devicetype == DBT_DEVTYP_DEVICEINTERFACE)
      {
        string dbccName = ((MainWindow.DEV_BROADCAST_DEVICEINTERFACE) Marshal.PtrToStructure(lParam, typeof (MainWindow.DEV_BROADCAST_DEVICEINTERFACE))).dbcc_name;
        if (!string.IsNullOrEmpty(dbccName))
        {
          Match match = Regex.Match(dbccName, "VID_([0-9A-F]{4})&PID_([0-9A-F]{4})", RegexOptions.IgnoreCase);
          if (match.Success)
          {
            string vid = match.Groups[1].Value;
            string pid = match.Groups[2].Value;
            if (vid.ToUpper() != "0B05")
              return false;
            if (pid.ToUpper() != "1AC8")
              return false;
            return true;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// 判斷裝置介面路徑是否為 R1 的網路介面
    /// </summary>
    private bool IsR1UsbDevice(IntPtr lParam)
    {
      MainWindow.DEV_BROADCAST_HDR structure = (MainWindow.DEV_BROADCAST_HDR)Marshal.PtrToStructure(lParam, typeof(MainWindow.DEV_BROADCAST_HDR));
      if (structure.dbch_devicetype != DBT_DEVTYP_DEVICEINTERFACE)
        return false;

      string dbccName = ((MainWindow.DEV_BROADCAST_DEVICEINTERFACE)Marshal.PtrToStructure(lParam, typeof(MainWindow.DEV_BROADCAST_DEVICEINTERFACE))).dbcc_name;
      if (string.IsNullOrEmpty(dbccName))
        return false;

      // R1UsbDeviceIdentity does the path test itself; only device-interface broadcasts with a
      // non-empty name get this far.
      return R1UsbDeviceIdentity.IsR1NetInterfacePath(dbccName);
    }

    private void HandleDeviceChange(IntPtr lParam, bool arrival)
    {
      if (((MainWindow.DEV_BROADCAST_HDR) Marshal.PtrToStructure(lParam, typeof (MainWindow.DEV_BROADCAST_HDR))).dbch_devicetype != 5U)
        return;
      MainWindow.DEV_BROADCAST_DEVICEINTERFACE structure = (MainWindow.DEV_BROADCAST_DEVICEINTERFACE) Marshal.PtrToStructure(lParam, typeof (MainWindow.DEV_BROADCAST_DEVICEINTERFACE));
    }

    /// <summary>
    /// Capturing the mouse keeps move events coming to the grip when the pointer leaves it during a
    /// drag.
    /// </summary>
    private void Resize_Init(object sender, MouseButtonEventArgs e)
    {
      if (!(sender is Rectangle rectangle))
        return;
      this.ResizeInProcess = true;
      rectangle.CaptureMouse();
    }

    private void Resize_End(object sender, MouseButtonEventArgs e)
    {
      if (!(sender is Rectangle rectangle))
        return;
      this.ResizeInProcess = false;
      rectangle.ReleaseMouseCapture();
    }

    /// <summary>
    /// Resizes from a corner grip while keeping the ratio at 1280/818 ≈ 1.5648. The Viewbox with
    /// Stretch Fill therefore scales the fixed 1280×818 content without distortion. The opposite
    /// corner stays in place.
    /// </summary>
    private void Resizing_Form(object sender, MouseEventArgs e)
    {
      if (!this.ResizeInProcess)
        return;
      // The grip's Tag must hold the window to resize; a grip without one does nothing.
      if (!(sender is Rectangle rectangle) || !(rectangle.Tag is Window window))
        return;
      double minWidth = 480.0;
      double minHeight = 307.0;
      double resizeX = e.GetPosition(window).X;
      double resizeY = e.GetPosition(window).Y;
      rectangle.CaptureMouse();
      switch (rectangle.Name.ToLower())
      {
        // Top-left: the left edge follows the pointer and the new width is the old width minus
        // that shift. The height follows from the ratio, and Top moves so the bottom edge stays
        // put.
        case "topleftsizegrip":
          double topLeftShiftX = resizeX - 5.0;
          window.Left = window.Left + topLeftShiftX;
          resizeX = window.Width - topLeftShiftX;
          resizeY = resizeX / this.aspectRatio;
          window.Top = window.Top + window.Height - resizeY;
          break;
        // Top-right: the top edge follows the pointer, and the width follows from the new height.
        case "toprightsizegrip":
          double topRightShiftY = resizeY - 5.0;
          window.Top = window.Top + topRightShiftY;
          resizeY = window.Height - topRightShiftY;
          resizeX = resizeY * this.aspectRatio;
          break;
        // Bottom-left: the left edge follows the pointer, the height follows from the width, and
        // Top is unchanged.
        case "bottomleftsizegrip":
          double bottomLeftShiftX = resizeX - 5.0;
          window.Left = window.Left + bottomLeftShiftX;
          resizeX = window.Width - bottomLeftShiftX;
          resizeY = resizeX / this.aspectRatio;
          break;
        // Bottom-right: pointer X plus 5 becomes the width. Example: a pointer at 795 gives a
        // width of 800 and a height of 800 / 1.5648 ≈ 511.
        case "bottomrightsizegrip":
          resizeX += 5.0;
          resizeY = resizeX / this.aspectRatio;
          break;
      }
      // Minimums are applied to width first, then height. Example: a width of 400 becomes 480,
      // whose height 480 / 1.5648 ≈ 306.75 is under 307. The height then becomes 307 and the width
      // 307 × 1.5648 ≈ 480.4.
      if (resizeX < minWidth)
      {
        resizeX = minWidth;
        resizeY = resizeX / this.aspectRatio;
      }
      if (resizeY < minHeight)
      {
        resizeY = minHeight;
        resizeX = resizeY * this.aspectRatio;
      }
      // A non-positive size is never applied; the window keeps its previous size.
      if (resizeX <= 0.0 || resizeY <= 0.0)
        return;
      window.Width = resizeX;
      window.Height = resizeY;
    }

    private void CreateNotifyIconMenu()
    {
      // Needs the language dictionary and an icon file in the program directory. Any
      // failure is logged and rethrown, which fails the constructor.
      try
      {
        this.notifyIcon.BalloonTipText = (string) DeviceStatus.DeviceLanguageDictionary["BalloonTip_String"];
        this.notifyIcon.Text = " BRIVERIA DisplayWidget Center ";
        string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "briveria_display_widget_center_app_icon_256.ico");
        this.notifyIcon.Icon = new System.Drawing.Icon(path);
        // A left click restores the window through OnNotifyIconSingleClick. The context menu holds
        // a single exit item, which runs the full close sequence.
        this.notifyIcon.MouseClick += new System.Windows.Forms.MouseEventHandler(this.OnNotifyIconSingleClick);
        this.notifyIcon.Visible = true;
        System.Windows.Forms.ContextMenuStrip contextMenuStrip = new System.Windows.Forms.ContextMenuStrip();
        System.Windows.Forms.ToolStripMenuItem toolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem(this.GetLocalizedExitText());
        toolStripMenuItem.Click += async (sender, e) => await this.CloseMainWindowProcess();
        contextMenuStrip.Items.Add((System.Windows.Forms.ToolStripItem) toolStripMenuItem);
        this.notifyIcon.ContextMenuStrip = contextMenuStrip;
      }
      catch (Exception ex)
      {
        global::Serilog.Log.Error($"[DisplayWidgetCenter::CreateNotifyIconMenu] Error: {ex}");
        throw;
      }
    }

    /// <summary>
    /// Rebuilds the whole context menu so the exit item picks up the current language; the new
    /// strip replaces the old one on the icon.
    /// </summary>
    private void UpdateContextMenuString()
    {
      System.Windows.Forms.ContextMenuStrip contextMenuStrip = new System.Windows.Forms.ContextMenuStrip();
      System.Windows.Forms.ToolStripMenuItem toolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem(this.GetLocalizedExitText());
      toolStripMenuItem.Click += async (sender, e) => await this.CloseMainWindowProcess();
      contextMenuStrip.Items.Add((System.Windows.Forms.ToolStripItem) toolStripMenuItem);
      this.notifyIcon.ContextMenuStrip = contextMenuStrip;
    }

    private string GetLocalizedExitText() => (string) DeviceStatus.DeviceLanguageDictionary["EndProcess_String"];

    /// <summary>
    /// Only left clicks restore the window; other buttons are ignored here. Any exception is
    /// logged.
    /// </summary>
    private void OnNotifyIconSingleClick(object sender, System.Windows.Forms.MouseEventArgs e)
    {
      try
      {
        if (e.Button != System.Windows.Forms.MouseButtons.Left)
          return;
        global::Serilog.Log.Information("[DisplayWidgetCenter::OnNotifyIconSingleClick] Click OnNotifyIcon Left ");
        this.SetMainWindowActiveShowUp();
      }
      catch
      {
        global::Serilog.Log.Error("[DisplayWidgetCenter::OnNotifyIconSingleClick] OnNotifyIconSingleClick Fail");
      }
    }

    /// <summary>
    /// Show and Activate bring the hidden window back; the taskbar entry and the normal window
    /// state are restored after that.
    /// </summary>
    public void SetMainWindowActiveShowUp()
    {
      this.Show();
      this.Activate();
      this.ShowInTaskbar = true;
      this.WindowState = WindowState.Normal;
    }

    private void SetMainWindowMiniHide()
    {
      this.WindowState = WindowState.Minimized;
      this.Hide();
    }

    public async Task EndProcess() => await this.CloseMainWindowProcess();

    /// <summary>
    /// Marshals the close onto the UI thread when called from elsewhere. Dispatcher.Invoke returns
    /// the async task, which is then awaited, so callers wait for the whole close sequence.
    /// </summary>
    private async Task CloseMainWindowProcess()
    {
      if (this.Dispatcher.CheckAccess())
        await this.CloseMainWindowProcessAsync();
      else
        await this.Dispatcher.Invoke(() => this.CloseMainWindowProcessAsync());
    }

    /// <summary>
    /// Runs the shutdown once. The first caller swaps the flag from 0 to 1, and any later caller
    /// returns at once, even while the first is still running. Cleanup failures are logged but
    /// never stop the final flush and Close, which raises MainWindow_Closing.
    /// </summary>
    private async Task CloseMainWindowProcessAsync()
    {
      if (Interlocked.Exchange(ref this._closeMainWindowProcessStarted, 1) != 0)
        return;
      // The gate is closed first to stop HID handling. The virtual-screen handlers are removed
      // before the tracked virtual screen is shut down, so its exit does not start a
      // re-enumeration.
      this.CloseMca02HidGate();
      VirtualScreenIpcService.Instance.VirtualScreenClosed -= new System.Action(this.OnVirtualScreenClosedRestoreDisplayHandler);
      VirtualScreenIpcService.Instance.VirtualScreenProcessExited -= new System.Action(this.OnVirtualScreenClosedRestoreDisplayHandler);
      try
      {
        await VirtualScreenIpcService.Instance.ShutdownTrackedVirtualScreenOnDwcExitAsync();
      }
      catch (Exception ex)
      {
        global::Serilog.Log.Error($"[DisplayWidgetCenter::CloseMainWindowProcessAsync] Failed while shutting down tracked VirtualScreen.exe: {ex}");
      }
      try
      {
        SystemEvents.DisplaySettingsChanged -= new EventHandler(this.OnDisplaySettingsChanged);
        PowerNotificationHelper powerNotificationHelper = this._powerNotificationHelper;
        if (powerNotificationHelper != null)
          powerNotificationHelper.UnregisterPowerNotifications();
        // The level is changed before SaveUserVariablesToUserConfig below, so the new value is the
        // one saved; values other than 1 and 2 are saved unchanged.
        if (UserVariables.UIsSetToDebugLog == 1U)
          UserVariables.UIsSetToDebugLog = 2U;
        else if (UserVariables.UIsSetToDebugLog == 2U)
          UserVariables.UIsSetToDebugLog = 0U;
        this.displayManager.DestroyDisplayHandlerProcess();
        this.userConfigClass.SaveUserVariablesToUserConfig();
        this.OLEDSettingsPageIfInitialized?.CloseTargetMode();
        this.MultiScreenIfInitialized?.CloseMultiScreenWindow();
        this.HotKeyPageIfInitialized?.CloseWindow();
        this.AppSyncPageIfInitialized?.CloseWindow();
        this.AdvanceSettingsPageIfInitialized?.CloseWindow();
        this.AiAdvisorPageIfInitialized?.CloseWindow();
        this.OSDControlPageIfInitialized?.CloseWindow();
        this.DisplayBatterySettingsPageIfInitialized?.CloseWindow();
        KeyboardBrightnessSyncManager.Instance.Stop();
        // R1 shutdown is awaited, so the window stays open until R1DeviceManager finishes.
        await R1DeviceManager.Instance.ShutdownAsync();
        this.gameAssistImuStartupCoordinator?.Dispose();
        this.gameAssistImuStartupCoordinator = null;
        if (this.notifyIcon != null)
          this.notifyIcon.Dispose();
        if (this.windowDeviceInfo != null)
          this.windowDeviceInfo.Close();
        // The register window is closed with Cancel, so a prompt still awaiting it takes the skip
        // path.
        if (this.registerWindow != null)
        {
          this.registerWindow.Result = OkCancelWindow.ButtonId.Cancel;
          this.registerWindow.Close();
        }
        this.checkDailyUsageTimer.Stop();
        GameVisualPage.IsGetAllMonitorInputStatus = false;
        global::Serilog.Log.Information("[DisplayWidgetCenter::BtnConfirm_Click] -------------- App Close: " + DateTime.Now.ToString() + "---------------");
      }
      catch (Exception ex)
      {
        global::Serilog.Log.Error($"[DisplayWidgetCenter::CloseMainWindowProcessAsync] Error during DWC shutdown cleanup: {ex}");
      }
      finally
      {
        // The finally runs after a cleanup failure too, so the window is still closed once
        // shutdown has started.
        global::Serilog.Log.CloseAndFlush();
        this.Close();
      }
    }

    /// <summary>
    /// Offsets the window by a quarter of the free space from the primary working area's top-left
    /// corner. Example: a 1920-wide area and a 1280-wide window give Left = 0 + (1920 − 1280) / 4 =
    /// 160.
    /// </summary>
    private void SetWindowPositionToPrimaryCenter()
    {
      System.Windows.Forms.Screen primaryScreen = System.Windows.Forms.Screen.PrimaryScreen;
      this.Left = (double) primaryScreen.WorkingArea.Left + ((double) primaryScreen.WorkingArea.Width - this.Width) / 4.0;
      this.Top = (double) primaryScreen.WorkingArea.Top + ((double) primaryScreen.WorkingArea.Height - this.Height) / 4.0;
    }

    private void ShowNotifyTips(int time) => this.notifyIcon.ShowBalloonTip(time);

    /// <summary>
    /// Dragging the custom title bar moves the window.
    /// </summary>
    private void bdrWindowTitle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) => this.DragMove();

    /// <summary>
    /// With the tray icon enabled, the close button only hides the window; the process exits
    /// through the tray menu's exit item or EndProcess.
    /// </summary>
    private async void btnClose_Click(object sender, RoutedEventArgs e)
    {
      if (this.IsAddNotifyIcon)
      {
        this.SetMainWindowMiniHide();
        this.ShowNotifyTips(50);
      }
      else
        await this.CloseMainWindowProcess();
    }

    private void btnMinimize_Click(object sender, RoutedEventArgs e) => this.WindowState = WindowState.Minimized;

    /// <summary>
    /// Runs on every window close, including the one at the end of CloseMainWindowProcessAsync. A
    /// helper tool found in the current working directory is started hidden and not waited on, and
    /// any error there is ignored. The coordinator is then disposed if still present, and the app
    /// event manager is shut down.
    /// </summary>
    private void MainWindow_Closing(object sender, CancelEventArgs e)
    {
      try
      {
        string toolPath = Path.Combine(Directory.GetCurrentDirectory(), "BriveriaDisplayVcpTool.exe");
        if (File.Exists(toolPath))
        {
          global::Serilog.Log.Information("Strat process: " + toolPath);
          ProcessStartInfo startInfo = new ProcessStartInfo();
          startInfo.FileName = toolPath;
          startInfo.WindowStyle = ProcessWindowStyle.Hidden;
          startInfo.CreateNoWindow = true;
          new Process() { StartInfo = startInfo }.Start();
          global::Serilog.Log.Information("Finished");
        }
      }
      catch
      {
      }
      this.gameAssistImuStartupCoordinator?.Dispose();
      this.gameAssistImuStartupCoordinator = null;
      AppEventManager.Instance.Shutdown();
    }

    //更新所有 Pages 的登入帳號
    private void SyncLoginUserToAiAdvisor() => this.pageAiAdvisor.SyncLoginUser(this._loginUser);

    //顯示登入按鈕對應狀態的文字
    private void SyncUserCenterButtonString()
    {
      // An empty LoginUser means no one is logged in. The static IsUserLogin follows the same
      // test, and the button shows either the localised login text or the user name.
      if (this._loginUser.LoginUser == "")
      {
        MainWindow.IsUserLogin = false;
        this.Button_Login.Content = (string) DeviceStatus.DeviceLanguageDictionary["Login_String"];
      }
      else
      {
        MainWindow.IsUserLogin = true;
        this.Button_Login.Content = this._loginUser.LoginUser;
      }
    }

    /// <summary>
    /// 用戶登入狀態變更時發送 cloud event
    /// </summary>
    private void SendLoginStatusCloudEvent()
    {
      // Sends at most one login event per distinct value of Utils.GetNowDateString; the stored
      // value is updated before sending.
      string nowDateString = Utils.GetNowDateString();
      if (UserVariables.UUploadDate == null)
        UserVariables.UUploadDate = "";
      if (!(UserVariables.UUploadDate != nowDateString))
        return;
      UserVariables.UUploadDate = nowDateString;
      AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "Logged in account", "", "", 1);
    }

    /// <summary>
    /// 檢查設定是否要使用位於中國大陸的帳號服務
    /// </summary>
    private async Task<bool> CheckSetLocatedChinaFlagAsync()
    {
      //避免使用者直接在PC設定時區後，GetNetworkTime()抓到的時間也都會因為本機時間已同步為中時區的時間而造成不準確，所以改成透過IP來判斷是否為中國境內
      try
      {
        // The caller sets the flag from the returned value; only the failure path also resets the
        // static flag here.
        if (!await GeoLocationChecker.CheckIsLocatedCN())
          return false;
        return true;
      }
      catch (Exception ex)
      {
        global::Serilog.Log.Error($"[DisplayWidgetCenter::CheckSetLocatedChinaFlag] Error: {ex}");
        MainWindow.IsLocatedChina = false;
        return false;
      }
    }

    /// <summary>
    /// Returns true at once when a user is already logged in. Otherwise it determines the account
    /// region, shows the modal login dialog and copies the account details into _loginUser
    /// according to the region. It then syncs the button and the AI advisor and sends the login
    /// event. Returns false if the dialog is cancelled or anything throws.
    /// </summary>
    public bool UserLoginProcess()
    {
      try
      {
        if (this._loginUser.LoginUser != "")
          return true;
        // Task.Run starts the region check on a pool thread, so blocking on Result here does not
        // depend on this UI thread to finish the check.
        MainWindow.IsLocatedChina = Task.Run(() => this.CheckSetLocatedChinaFlagAsync()).Result;
        global::Serilog.Log.Information("[DisplayWidgetCenter::UserLoginProcess] IsLocatedChina: " + MainWindow.IsLocatedChina.ToString());
        LoginBriveriaAccountDialog accountDialog = new LoginBriveriaAccountDialog(MainWindow.IsLocatedChina)
        {
          WindowStartupLocation = WindowStartupLocation.CenterOwner,
          Owner = System.Windows.Application.Current.MainWindow
        };
        accountDialog.ShowDialog();
        // Returns true whenever the dialog reports success. In the global case, if GetCusId
        // returns false, no user fields change, but the button and event steps still run.
        if (accountDialog.DialogResult.GetValueOrDefault())
        {
          // The China path stores the access token as the ticket and copies the ID and refresh
          // tokens through RegistryHelper. The global path keeps only the ticket and blanks the
          // other two tokens.
          if (MainWindow.IsLocatedChina)
          {
            BriveriaCNAccountHelper.GetCusIdForCN(accountDialog.AccessToken);
            global::Serilog.Log.Information("[DisplayWidgetCenter::UserLoginProcess] GetCusId For CN");
            this._loginUser.Ticket = accountDialog.AccessToken;
            RegistryHelper.IdToken = accountDialog.IdToken;
            RegistryHelper.RefreshToken = accountDialog.RefreshToken;
            this._loginUser.IdToken = RegistryHelper.IdToken;
            this._loginUser.RefreshToken = RegistryHelper.RefreshToken;
            this._loginUser.LoginUser = RegistryHelper.UserName;
            this._loginUser.CustId = RegistryHelper.CustId;
            this._loginUser.Email = RegistryHelper.Email;
            AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "CN User Login", "", "", 1);
          }
          else if (BriveriaAccountHelper.GetCusId(accountDialog.Ticket))
          {
            global::Serilog.Log.Information("[DisplayWidgetCenter::UserLoginProcess] GetCusId For Global");
            this._loginUser.Ticket = accountDialog.Ticket;
            this._loginUser.IdToken = string.Empty;
            this._loginUser.RefreshToken = string.Empty;
            this._loginUser.LoginUser = RegistryHelper.UserName;
            this._loginUser.CustId = RegistryHelper.CustId;
            this._loginUser.Email = RegistryHelper.Email;
            AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "User Login", "", "", 1);
          }
          this.SyncUserCenterButtonString();
          this.SyncLoginUserToAiAdvisor();
          this.SendLoginStatusCloudEvent();
          return true;
        }
        return false;
      }
      catch (Exception ex)
      {
        global::Serilog.Log.Error($"[DisplayWidgetCenter::UserLoginProcess] Error: {ex}");
        return false;
      }
    }

    /// <summary>
    /// The China account is always cleared, both locally and in RegistryHelper. The global account
    /// is cleared only if EraseTicket succeeds; otherwise the user stays logged in. The login
    /// button is refreshed in both cases.
    /// </summary>
    public void UserLogoutProcess()
    {
      try
      {
        if (MainWindow.IsLocatedChina)
        {
          global::Serilog.Log.Information("[DisplayWidgetCenter::UserLogoutProcess] Logout CN Account");
          AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "CN User Logout", "", "", 1);
          RegistryHelper.Ticket = string.Empty;
          RegistryHelper.IdToken = string.Empty;
          RegistryHelper.RefreshToken = string.Empty;
          RegistryHelper.Email = string.Empty;
          RegistryHelper.CustId = string.Empty;
          RegistryHelper.UserName = string.Empty;
          RegistryHelper.PrivacyPolicyAgreement = false;
          this._loginUser.LoginUser = string.Empty;
          this._loginUser.Email = string.Empty;
          this._loginUser.CustId = string.Empty;
          this._loginUser.Ticket = string.Empty;
          this._loginUser.IdToken = string.Empty;
          this._loginUser.RefreshToken = string.Empty;
        }
        else
        {
          global::Serilog.Log.Information("[DisplayWidgetCenter::UserLogoutProcess] Logout Global Account");
          AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "User Logout", "", "", 1);
          if (BriveriaAccountHelper.EraseTicket(RegistryHelper.Ticket))
          {
            RegistryHelper.Ticket = string.Empty;
            RegistryHelper.IdToken = string.Empty;
            RegistryHelper.RefreshToken = string.Empty;
            RegistryHelper.Email = string.Empty;
            RegistryHelper.CustId = string.Empty;
            RegistryHelper.UserName = string.Empty;
            RegistryHelper.PrivacyPolicyAgreement = false;
            this._loginUser.LoginUser = string.Empty;
            this._loginUser.Email = string.Empty;
            this._loginUser.CustId = string.Empty;
            this._loginUser.Ticket = string.Empty;
            this._loginUser.IdToken = string.Empty;
            this._loginUser.RefreshToken = string.Empty;
          }
        }
        this.SyncUserCenterButtonString();
      }
      catch (Exception ex)
      {
        global::Serilog.Log.Error($"[DisplayWidgetCenter::UserLogoutProcess] Error: {ex}");
      }
    }

    //目前只有 DeviceInfo 有對應 Name 與解說顯示，因此只有這個 Method
    public void ResyncLoginUserToDeviceInfoWindow()
    {
      // Syncs only while DeviceStatus reports the device-info window as shown.
      if (!DeviceStatus.isDeviceInfoWindowShow)
        return;
      this.windowDeviceInfo.SyncLoginUser(this._loginUser);
    }

    private void LoginButton_Click(object sender, RoutedEventArgs e) => this.UserLoginProcess();

    private void LogoutButton_Click(object sender, RoutedEventArgs e) => this.UserLogoutProcess();

    private void BackGroundGrid_MouseEnter(object sender, MouseEventArgs e)
    {
      this._isMouseInMainWindow = true;
      // The delegate is copied to a local first, so the null check and the call use the same
      // value.
      MouseFlagChangedHandler mouseFlagChanged = this.MouseFlagChanged;
      if (mouseFlagChanged == null)
        return;
      mouseFlagChanged(this._isMouseInMainWindow);
    }

    private void BackGroundGrid_MouseLeave(object sender, MouseEventArgs e)
    {
      this._isMouseInMainWindow = false;
      MouseFlagChangedHandler mouseFlagChanged = this.MouseFlagChanged;
      if (mouseFlagChanged == null)
        return;
      mouseFlagChanged(this._isMouseInMainWindow);
    }

    /// <summary>
    /// Layout of a device-interface broadcast. With CharSet.Auto the string marshals as UTF-16 on
    /// Windows, and dbcc_name is read as a fixed 255-character buffer; the class GUID is kept as 16
    /// raw bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct DEV_BROADCAST_DEVICEINTERFACE
    {
      public uint dbcc_size;
      public uint dbcc_devicetype;
      public uint dbcc_reserved;
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16 /*0x10*/, ArraySubType = UnmanagedType.U1)]
      public byte[] dbcc_classguid;
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 255)]
      public string dbcc_name;
    }

    /// <summary>
    /// Header common to every device broadcast; only dbch_devicetype is read, to decide which
    /// layout to marshal next.
    /// </summary>
    public struct DEV_BROADCAST_HDR
    {
      public uint dbch_size;
      public uint dbch_devicetype;
      public uint dbch_reserved;
    }

    /// <summary>
    /// Initial replaces the tab's device list. Add numbers the new names and appends them, or
    /// replaces a "No Support Device" placeholder.
    /// </summary>
    private enum ListBehavior
    {
      Initial,
      Add,
    }

    /// <summary>
    /// Invoked with true when the mouse enters the background grid and false when it leaves.
    /// </summary>
    public delegate void MouseFlagChangedHandler(bool isMouseInMainWindow);

    public class IntPtrEventArgs : EventArgs
    {
      public IntPtr Value { get; }

      public IntPtrEventArgs(IntPtr value) => this.Value = value;
    }
  }
}
