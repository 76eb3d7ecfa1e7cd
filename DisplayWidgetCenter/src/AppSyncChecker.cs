/*
 * Every three seconds the timer queues a check on the thread pool. The check finds the executable
 * of the foreground window and applies a saved profile or a display mode. It first tries the
 * matched app-list entry, then the app default, and otherwise clears the match state.
 * CheckGameSyncStatus separately matches the executable against a game list, and applies a game
 * mode only when the window covers more than half of the screen's working area. Profile applies
 * run on the thread pool under a 20 s self-expiring lock, which makes the foreground checks skip
 * while it is held. preMode remembers the last mode written so that repeat VCP writes can be
 * skipped.
 */
using Serilog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Forms;
using static DisplayWidgetCenter.Utils;

namespace DisplayWidgetCenter
{
    public class AppSyncChecker
    {
        WindowController windowController = new WindowController();
        public event Action ProfileApplyFinished;
        /// <summary>
        /// When false, CheckGameSyncStatus clears all game-list state and returns without matching.
        /// </summary>
        private bool isSyncGameListEnable = true;
        VCPAPI vcpAPI = new VCPAPI();
        HDRInfo getHDRInfo = new HDRInfo();
        /// <summary>
        /// Reads saved profiles from disk and writes them to the monitor; ApplyProfileAsync is its
        /// only user here.
        /// </summary>
        ProfileVCPHelper profileVCPHelper = new ProfileVCPHelper(null, null);
        /// <summary>
        /// Monitor handle passed to every VCP call; it stays zero until
        /// SyncCheckerSettingsFromAppSyncPage sets it.
        /// </summary>
        IntPtr hMonitor = IntPtr.Zero;
        List<AppSyncHelper> appSyncList = new List<AppSyncHelper>();
        List<AppSyncHelper> gameList = new List<AppSyncHelper>();
        /// <summary>
        /// Ticks on the UI dispatcher thread, so CheckProcess hands the real work to the thread
        /// pool to keep VCP calls and sleeps off the UI thread.
        /// </summary>
        public DispatcherTimer DisplayCheckTimer = new DispatcherTimer();
        /// <summary>
        /// Last mode this class wrote or read back from the hardware; ShouldSkipModeApply compares
        /// targets against it.
        /// </summary>
        SplendidGroup preMode = SplendidGroup.None;
        private readonly object profileApplyLock = new object();
        /// <summary>
        /// Name of the last profile whose apply finished, whether it succeeded or failed.
        /// ApplyProfileAsync refuses to apply it again until ClearProfileTrackingState empties it.
        /// </summary>
        private string previousProfileName = string.Empty;
        private string applyingProfileName = string.Empty;
        /// <summary>
        /// Start time of the current profile apply; MinValue means no apply is timed.
        /// </summary>
        private DateTime profileApplyLockStartUtc = DateTime.MinValue;
        /// <summary>
        /// 1 while a profile apply holds the lock and 0 otherwise; it is read and written through
        /// Interlocked so the fast check needs no monitor lock.
        /// </summary>
        private volatile int isProfileApplyInProgress = 0;
        /// <summary>
        /// Serves both as the age after which the apply lock counts as stale and as the timeout for
        /// the apply task itself.
        /// </summary>
        private const int ProfileApplyLockTimeoutMs = 20000;
        /// <summary>
        /// Reading this can also release a lock that has passed its timeout, because
        /// IsProfileApplyLockActive clears stale state as it checks.
        /// </summary>
        public bool IsProfileApplyInProgress => IsProfileApplyLockActive();

        SplendidGroup defaultMode = SplendidGroup.None;
        ProductLine DeviceType = ProductLine.NONE;
        public SplendidGroup TweakerMode = SplendidGroup.None;
        public SplendidGroup GameListMode = SplendidGroup.None;
        /// <summary>
        /// Mode actually written by the last CheckGameSyncStatus; None when that call wrote
        /// nothing.
        /// </summary>
        public SplendidGroup AppliedGameListMode = SplendidGroup.None;
        public SplendidGroup AppDefaultMode = SplendidGroup.None;
        public string AppDefaultProfileName = string.Empty;
        public string PendingImportProfileName = string.Empty;
        public bool IsAppInSyncList = false;
        public bool IsAppInGameList = false;
        private bool isWindowOverHalfScreen = false;
        public bool IsBypassDefaultMode = false;
        /// <summary>
        /// Optional mapping applied to the game-list mode before it is written; when null, the mode
        /// is used unchanged.
        /// </summary>
        public Func<SplendidGroup, SplendidGroup> ResolveAiEnabledMode;
        /// <summary>
        /// Full path of the foreground process. GetForegroundWindowExeName sets it as a side effect
        /// and CompareForegroundWindowProcessNameWithAppList reads it, so the name lookup must run
        /// first.
        /// </summary>
        private string processPath = "";

        MainWindow mainWindow;
        /// <summary>
        /// Stores the caller's list object itself rather than a copy, so later changes the caller
        /// makes to that list are seen by the next check.
        /// </summary>
        public void SyncCheckerSettingsFromAppSyncPage(List<AppSyncHelper> appsyncList, MainWindow mainWin, IntPtr ptr, ProductLine device)
        {
            this.mainWindow = mainWin;
            this.hMonitor = ptr;
            this.appSyncList = appsyncList;
            this.DeviceType = device;
        }
        /// <summary>
        /// If SyncGameListToChecker has already run, gameList is the same object as
        /// AppSyncHelper.GameList, so Clear empties that shared list too. The fetched list is
        /// picked up later by SyncGameListToChecker, and errors are only logged.
        /// </summary>
        public void LoadGameList()
        {
            try
            {
                gameList.Clear();
                AppSyncHelper.LoadGameListFromCDN();
            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::LoadGameList] Error: " + e.ToString());
            }
        }
        /// <summary>
        /// Takes the shared list by reference only when it is non-null and non-empty; otherwise the
        /// current gameList is kept.
        /// </summary>
        public void SyncGameListToChecker()
        {
            if (AppSyncHelper.GameList == null)
                return;
            if (AppSyncHelper.GameList.Count > 0)
                gameList = AppSyncHelper.GameList;
            return;
        }
        /// <summary>
        /// Returns the first entry in list order whose exe name equals exeName or contains it,
        /// ignoring case. Example: foreground "game" matches an entry "mygame". Entries named
        /// "listversion" and exe names containing "launcher" never match. Any exception, such as a
        /// null name, is logged and gives null.
        /// </summary>
        private AppSyncHelper CompareForegroundWindowProcessNameWithGameList(List<AppSyncHelper> whiteList, string exeName)
        {
            try
            {
                foreach (AppSyncHelper app in whiteList)
                {
                    if (app.AppName.ToLower() == "listversion")
                        continue;

                    if (app.AppExeName.ToLower().Contains("launcher"))
                        continue;

                    if (app.AppExeName.ToLower() == exeName.ToLower() || app.AppExeName.ToLower().Contains(exeName.ToLower()))
                    {
                        return app;
                    }
                }
                return null;
            }
            catch
            {
                Log.Error("[DisplayWidgetCenter::CompareForegroundWindowProcessNameWithGameList] Error !!");
                return null;
            }
        }
        /// <summary>
        /// Each call adds another Tick handler, so calling it twice makes every tick queue two
        /// checks.
        /// </summary>
        public void AppSyncProcedureInitial()
        {
            DisplayCheckTimer.Interval = TimeSpan.FromSeconds(3);
            DisplayCheckTimer.Tick += new EventHandler(CheckProcess);
        }
        /// <summary>
        /// Ticks are not serialized. A check that sleeps (1 s in SetGameVisualMode, up to 450 ms in
        /// SyncPreModeFromCurrentDeviceState) can still be running when the next tick queues
        /// another.
        /// </summary>
        private void CheckProcess(object sender, EventArgs e)
        {
            try
            {
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    CheckAppSyncStatus();
                });
            }
            catch { }

        }
        public void AppSyncTimerStart()
        {
            DisplayCheckTimer.Start();
        }
        public void AppSyncTimerStop()
        {
            DisplayCheckTimer.Stop();
        }
        /// <summary>
        /// Reads the current mode from the hardware and caches it in defaultMode.
        /// </summary>
        public SplendidGroup GetDefaultMode()
        {
            defaultMode = vcpAPI.GetGameVisualGroup(hMonitor, DeviceType);
            return defaultMode;
        }
        /// <summary>
        /// Rules go in priority order: a matched app entry first, then the app default, then a
        /// reset. Within each rule a profile name beats a mode.
        /// </summary>
        public void CheckAppSyncStatus()
        {
            if (IsProfileApplyLockActive())
            {
                Log.Information("[DisplayWidgetCenter::CheckAppSyncStatus] Profile apply lock is active, skip foreground switch processing");
                return;
            }

            string exeName = GetForegroundWindowExeName();
            // An empty name skips matching but still reaches the default rule. This happens for a
            // window on another display, in debug mode, or on a lookup failure, so the default
            // profile or mode is applied then.
            AppSyncHelper appSet = string.IsNullOrWhiteSpace(exeName) ? null : CompareForegroundWindowProcessNameWithAppList(exeName);

            Log.Debug($"[DisplayWidgetCenter::CheckAppSyncStatus] targetExeName: {exeName}");

            if (appSet != null)
            {
                Log.Debug($"[DisplayWidgetCenter::CheckAppSyncStatus] AppSet: {appSet.AppExeName} ,Mode: {appSet.ModeName.ToString()} ,Profile: {appSet.SavedProfileName}");
            }

            // A rule returns true even when ApplyProfileAsync then skips the request as a
            // duplicate, so the default rule is not tried for that tick.
            if (TryApplyMatchedAppRule(appSet))
                return;

            if (TryApplyDefaultRule())
                return;

            IsAppInSyncList = false;
            TweakerMode = SplendidGroup.None;
            PendingImportProfileName = string.Empty;
            return;
        }

        /// <summary>
        /// A whitespace-only SavedProfileName counts as none, so the entry's ModeName is used
        /// instead. An entry with neither gives false.
        /// </summary>
        private bool TryApplyMatchedAppRule(AppSyncHelper appSet)
        {
            if (appSet == null)
                return false;

            string profileName = (appSet.SavedProfileName ?? string.Empty).Trim();
            if (!string.IsNullOrWhiteSpace(profileName))
            {
                IsAppInSyncList = true;
                TweakerMode = SplendidGroup.None;
                PendingImportProfileName = profileName;
                ApplyProfileAsync(profileName);
                return true;
            }

            if (appSet.ModeName != SplendidGroup.None)
            {
                IsAppInSyncList = true;
                TweakerMode = appSet.ModeName;
                PendingImportProfileName = string.Empty;
                // Forgetting previousProfileName means that switching back to an app with a
                // profile later applies that profile again. It also drops the in-progress flag.
                ClearProfileTrackingState();
                SetGameVisualMode(appSet.ModeName);
                // Only a mode coming from a matched app entry counts toward this event; profiles
                // and the default mode do not.
                SendAppTweakerExecuteCloudEvent();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Disabled while IsBypassDefaultMode is set. Otherwise it uses the same precedence as the
        /// app rule: the default profile name first, then AppDefaultMode.
        /// </summary>
        private bool TryApplyDefaultRule()
        {
            if (IsBypassDefaultMode)
                return false;

            string defaultProfile = (AppDefaultProfileName ?? string.Empty).Trim();
            if (!string.IsNullOrWhiteSpace(defaultProfile))
            {
                IsAppInSyncList = true;
                TweakerMode = SplendidGroup.None;
                PendingImportProfileName = defaultProfile;
                ApplyProfileAsync(defaultProfile);
                return true;
            }

            if (AppDefaultMode != SplendidGroup.None)
            {
                IsAppInSyncList = true;
                TweakerMode = AppDefaultMode;
                PendingImportProfileName = string.Empty;
                ClearProfileTrackingState();
                SetGameVisualModeByAppDefault(AppDefaultMode);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sends the usage count at most once per distinct date string. The last sent date is kept
        /// in UserVariables, and a null value there is first replaced with an empty string.
        /// </summary>
        private void SendAppTweakerExecuteCloudEvent()
        {
            string today = Utils.GetNowDateString();
            if (UserVariables.UUploadAppTweakerDate == null)
                UserVariables.UUploadAppTweakerDate = "";


            if (UserVariables.UUploadAppTweakerDate != today)
            {
                UserVariables.UUploadAppTweakerDate = today;
                AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "AppTweaker execute", "", "", 1);
            }

        }
        /// <summary>
        /// Every path that does not write a mode resets IsAppInGameList, GameListMode and
        /// AppliedGameListMode to false or None.
        /// </summary>
        public void CheckGameSyncStatus()
        {
            if (IsProfileApplyLockActive())
            {
                IsAppInGameList = false;
                GameListMode = SplendidGroup.None;
                AppliedGameListMode = SplendidGroup.None;
                return;
            }

            if (isSyncGameListEnable == false)
            {
                IsAppInGameList = false;
                GameListMode = SplendidGroup.None;
                AppliedGameListMode = SplendidGroup.None;
                return;
            }

            // This call also sets isWindowOverHalfScreen for the current window, which the match
            // test below depends on.
            string exeName = GetForegroundWindowExeName();
            if (exeName == null || exeName == "")
            {
                IsAppInGameList = false;
                GameListMode = SplendidGroup.None;
                AppliedGameListMode = SplendidGroup.None;
                return;
            }

            AppSyncHelper appSet = null;

            // Adopts the shared game list lazily the first time it is found empty.
            if (gameList.Count == 0)
                SyncGameListToChecker();

            if (gameList.Count != 0)
            {
                appSet = CompareForegroundWindowProcessNameWithGameList(gameList, exeName);
            }

            if (appSet != null && isWindowOverHalfScreen == true)
            {
                IsAppInGameList = true;
                // Ace devices use the nullable ESportModeName; an entry without one counts as no
                // match.
                if (DeviceType == ProductLine.Ace)
                {
                    if (appSet.ESportModeName == null)
                    {
                        IsAppInGameList = false;
                        GameListMode = SplendidGroup.None;
                        AppliedGameListMode = SplendidGroup.None;
                        return;
                    }
                    else
                    {
                        GameListMode = (SplendidGroup)appSet.ESportModeName;
                    }
                }
                else
                {
                    GameListMode = appSet.ModeName;
                }
                // A mode equal to TweakerMode is already in place from the app rule, so it is not
                // written again. In that case AppliedGameListMode stays None.
                SplendidGroup effectiveMode = ResolveAiEnabledMode != null ? ResolveAiEnabledMode(GameListMode) : GameListMode;
                AppliedGameListMode = SplendidGroup.None;
                if (effectiveMode != TweakerMode && effectiveMode != SplendidGroup.None)
                {
                    SetGameVisualMode(effectiveMode);
                    AppliedGameListMode = effectiveMode;
                    return;
                }

            }
            else
            {
                IsAppInGameList = false;
                GameListMode = SplendidGroup.None;
                AppliedGameListMode = SplendidGroup.None;
                return;
            }
        }
        /// <summary>
        /// processPath and isWindowOverHalfScreen are reset first so values from the previous
        /// window never carry over. Returns "" for a window on another display, in debug mode,
        /// without a process id, or on any exception. Example: path C:\Games\foo.exe gives "foo".
        /// </summary>
        public string GetForegroundWindowExeName()
        {
            try
            {
                string processName = "";
                string targetExeName = "";
                string windowTitle = "";
                IntPtr handle = IntPtr.Zero;
                processPath = "";
                isWindowOverHalfScreen = false;

                // Get handle of the active window.
                handle = WindowController.GetForegroundWindow();
                if(IsForegroundWindowInTargetDisplay(handle) == false)
                    return "";

                if (handle != IntPtr.Zero)
                {
                    isWindowOverHalfScreen = isWindowLargeThenHalfScreen(handle);
                }
                WindowController.GetWindowThreadProcessId(handle, out int processId);
                if (processId != 0)
                {
                    Process process = Process.GetProcessById(processId);
                    processName = process.ProcessName;
                    windowTitle = process.MainWindowTitle;
                    // Reading MainModule of a 64-bit process from a 32-bit process throws, so that
                    // case asks Windows for the image name through GetProcessPath.
                    if (Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess)
                    {
                        processPath = GetProcessPath(process.Id);
                    }
                    else
                    {
                        processPath = process.MainModule.FileName;
                    }
                    targetExeName = Path.GetFileNameWithoutExtension(processPath);

                    Log.Debug("[DisplayWidgetCenter::GetForegroundWindowName] ----------------------------------------- ");
                    Log.Debug("[DisplayWidgetCenter::GetForegroundWindowName] processName: " + processName);
                    Log.Debug("[DisplayWidgetCenter::GetForegroundWindowName] windowTitle: " + windowTitle);
                    Log.Debug("[DisplayWidgetCenter::GetForegroundWindowName] processPath: " + processPath);
                    Log.Debug("[DisplayWidgetCenter::GetForegroundWindowName] targetExeName: " + targetExeName);
                    Log.Debug("[DisplayWidgetCenter::GetForegroundWindowName] Is Window Over Half Screen: " + isWindowOverHalfScreen.ToString());

                    return targetExeName;
                }
                return "";
            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::GetForegroundWindowExeName] Error: " + e.ToString());
                return "";
            }
        }
        /// <summary>
        /// Opens the process with limited query rights and reads its image path into a
        /// 1024-character buffer; size is passed in and out in characters. The buffer and handle
        /// are freed in the finally blocks after the string has been copied out. A failed open or
        /// query throws, and GetForegroundWindowExeName catches it and returns "".
        /// </summary>
        internal static string GetProcessPath(int processId)
        {
            IntPtr hProcess = IntPtr.Zero;
            try
            {
                hProcess = WindowController.OpenProcess(WindowController.PROCESS_QUERY_LIMITED_INFORMATION, false, processId);
                if (hProcess != IntPtr.Zero)
                {
                    const int bufferSize = 1024;
                    IntPtr buffer = Marshal.AllocHGlobal(bufferSize * sizeof(char));
                    try
                    {
                        int size = bufferSize;
                        if (WindowController.QueryFullProcessImageName(hProcess, 0, buffer, ref size))
                        {
                            return Marshal.PtrToStringUni(buffer);
                        }
                    }
                    finally
                    {
                        Marshal.FreeHGlobal(buffer);
                    }
                }
            }
            finally
            {
                if (hProcess != IntPtr.Zero)
                {
                    WindowController.CloseHandle(hProcess);
                }
            }
            throw new Exception("Failed to retrieve process path.");
        }

        /// <summary>
        /// Debug mode makes every check fail, so no sync runs. LightBar accepts a window on any
        /// display. Other devices compare the window's screen device name with the target screen's,
        /// and any exception gives false.
        /// </summary>
        private bool IsForegroundWindowInTargetDisplay(IntPtr ptr)
        {
            try
            {
                if (MainWindow.IsDebugMode == true)
                    return false;

                if (DeviceType == ProductLine.LightBar)
                    return true;

                bool IsInTargetDevice = false;
                string CurrentScreenName = System.Windows.Forms.Screen.FromHandle(ptr).DeviceName;
                string Targetname = DisplayVariables.ScreenInfo.DeviceName;
                if (CurrentScreenName == Targetname)
                {
                    IsInTargetDevice = true;
                }
                else
                {
                    IsInTargetDevice = false;
                }
                Log.Debug("[DisplayWidgetCenter::IsForegroundWindowInTargetDisplay] ------- Is Foreground App in TatgetDisplay: " + IsInTargetDevice.ToString());

                return IsInTargetDevice;
            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::IsForegroundWindowInTargetDisplay] Error: " + e.ToString());
                return false;
            }
        }
        /// <summary>
        /// Compares the window area with half of the screen's working area, which excludes the
        /// taskbar. Example: a 1920x1040 working area gives a half of 998400. A 1280x800 window
        /// (1024000) passes, while a 1920x520 window (998400) is not greater and fails. If
        /// GetWindowRect fails, the result is false.
        /// </summary>
        bool isWindowLargeThenHalfScreen(IntPtr wHandle)
        {
            if (WindowController.GetWindowRect(wHandle, out WindowStructures.RECT rect))
            {
                int windowWidth = rect.Right - rect.Left;
                int windowHeight = rect.Bottom - rect.Top;

                var screen = System.Windows.Forms.Screen.FromHandle(wHandle);
                int screenWidth = screen.WorkingArea.Width;
                int screenHeight = screen.WorkingArea.Height;

                return windowWidth * windowHeight > (screenWidth * screenHeight / 2);
            }
            return false;
        }
        /// <summary>
        /// Returns the first entry in list order that matches by exe name (ignoring case), by full
        /// path when processPath is known, or by the entry name containing the target. Example:
        /// foreground "code" matches an entry named "vscode".
        /// </summary>
        AppSyncHelper CompareForegroundWindowProcessNameWithAppList(string targetExeName)
        {
            try
            {
                Log.Debug("[DisplayWidgetCenter::CompareForegroundWindowProcessNameWithAppList] ----------------------------------------- ");
                if (string.IsNullOrWhiteSpace(targetExeName))
                {
                    return null;
                }

                // Maps steamwebhelper to steam so that an entry for steam also matches its helper
                // windows.
                if (targetExeName == "steamwebhelper")
                {
                    targetExeName = "steam";
                }

                foreach (var app in appSyncList)
                {
                    if (app == null)
                        continue;

                    var appName = app.AppExeName ?? string.Empty;
                    var appPath = app.AppExePath ?? string.Empty;
                    if (string.IsNullOrWhiteSpace(appName) && string.IsNullOrWhiteSpace(appPath))
                        continue;

                    Log.Debug("[DisplayWidgetCenter::CompareForegroundWindowProcessNameWithAppList] ForegroundExeName: " + targetExeName + "  ,ProcessPath: " + processPath);
                    Log.Debug("[DisplayWidgetCenter::CompareForegroundWindowProcessNameWithAppList] AppSyncListName: " + app.AppExeName + "  ,AppExePath: " + app.AppExePath);

                    if (appName.Equals(targetExeName, StringComparison.OrdinalIgnoreCase) ||
                        (!string.IsNullOrWhiteSpace(processPath) && appPath.Equals(processPath, StringComparison.OrdinalIgnoreCase)) ||
                        appName.IndexOf(targetExeName, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        Log.Debug("[DisplayWidgetCenter::CompareForegroundWindowProcessNameWithAppList] Match found: " + app.AppName);
                        return app;
                    }
                }

                return null;
            }
            catch
            {
                Log.Error("[DisplayWidgetCenter::CompareForegroundWindowProcessNameWithAppList] Error !!");
                return null;
            }
        }
        public void ResetPreviousMode()
        {
            vcpAPI.ResetPreviousSetMode();
        }
        /// <summary>
        /// Records a mode written elsewhere so ShouldSkipModeApply compares against it; None is
        /// ignored.
        /// </summary>
        public void SyncExternalMode(SplendidGroup mode)
        {
            if (mode != SplendidGroup.None)
                preMode = mode;
        }
        /// <summary>
        /// Leaves AppDefaultMode, AppliedGameListMode and preMode untouched.
        /// </summary>
        public void ResetRuntimeMatchState()
        {
            IsAppInSyncList = false;
            IsAppInGameList = false;
            IsBypassDefaultMode = false;
            TweakerMode = SplendidGroup.None;
            GameListMode = SplendidGroup.None;
            PendingImportProfileName = string.Empty;
            AppDefaultProfileName = string.Empty;
            ClearProfileTrackingState();
        }

        /// <summary>
        /// Also clears the in-progress flag, which frees the apply lock even while a worker is
        /// still applying; that worker calls ExitProfileApplyLock when it ends.
        /// </summary>
        private void ClearProfileTrackingState()
        {
            lock (profileApplyLock)
            {
                previousProfileName = string.Empty;
                applyingProfileName = string.Empty;
                profileApplyLockStartUtc = DateTime.MinValue;
            }

            Interlocked.Exchange(ref isProfileApplyInProgress, 0);
        }

        /// <summary>
        /// The flag is checked first without the monitor. A set flag with no start time counts as
        /// stale and is cleared. An apply older than 20 s is force-released: a lock entered at t
        /// and checked at t+21 s returns false with a warning. ApplyProfileAsync calls this while
        /// holding profileApplyLock, and that works because C# lock is reentrant.
        /// </summary>
        private bool IsProfileApplyLockActive()
        {
            if (Interlocked.CompareExchange(ref isProfileApplyInProgress, 0, 0) == 0)
                return false;

            lock (profileApplyLock)
            {
                if (profileApplyLockStartUtc == DateTime.MinValue)
                {
                    Interlocked.Exchange(ref isProfileApplyInProgress, 0);
                    applyingProfileName = string.Empty;
                    return false;
                }

                if ((DateTime.UtcNow - profileApplyLockStartUtc).TotalMilliseconds > ProfileApplyLockTimeoutMs)
                {
                    Log.Warning("[DisplayWidgetCenter::IsProfileApplyLockActive] Profile apply lock timeout. Force unlock.");
                    applyingProfileName = string.Empty;
                    profileApplyLockStartUtc = DateTime.MinValue;
                    Interlocked.Exchange(ref isProfileApplyInProgress, 0);
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// ApplyProfileAsync already holds profileApplyLock when it calls this; the nested lock is
        /// reentrant.
        /// </summary>
        private void EnterProfileApplyLock(string profileName)
        {
            lock (profileApplyLock)
            {
                applyingProfileName = profileName;
                profileApplyLockStartUtc = DateTime.UtcNow;
                Interlocked.Exchange(ref isProfileApplyInProgress, 1);
            }
        }

        /// <summary>
        /// The name is cleared only when it matches, but the start time and flag are always
        /// cleared, so any finishing apply releases the lock.
        /// </summary>
        private void ExitProfileApplyLock(string profileName)
        {
            lock (profileApplyLock)
            {
                if (string.Equals(applyingProfileName, profileName, StringComparison.OrdinalIgnoreCase))
                    applyingProfileName = string.Empty;

                profileApplyLockStartUtc = DateTime.MinValue;
                Interlocked.Exchange(ref isProfileApplyInProgress, 0);
            }
        }

        /// <summary>
        /// Makes up to three hardware reads, sleeping 150 ms after each failed one, so at most 450
        /// ms is spent sleeping. If all three reads give None, preMode is left unchanged.
        /// </summary>
        private void SyncPreModeFromCurrentDeviceState()
        {
            if (DeviceType == ProductLine.LightBar)
                return;

            var currentMode = SplendidGroup.None;
            for (int i = 0; i < 3; i++)
            {
                currentMode = vcpAPI.GetGameVisualGroup(hMonitor, DeviceType);
                if (currentMode != SplendidGroup.None)
                {
                    preMode = currentMode;
                    Log.Debug("[DisplayWidgetCenter::SyncPreModeFromCurrentDeviceState] Resolved mode: " + currentMode.ToString());
                    return;
                }

                Thread.Sleep(150);
            }

            Log.Warning("[DisplayWidgetCenter::SyncPreModeFromCurrentDeviceState] Failed to resolve mode from hardware after profile apply");
        }
        /// <summary>
        /// Unlike SetGameVisualMode, this has no HDR step and no LightBar routing; it writes
        /// straight to VCP.
        /// </summary>
        private void SetGameVisualModeByAppDefault(SplendidGroup mode)
        {
            if (IsProfileApplyLockActive())
                return;

            if (mode == SplendidGroup.None)
                return;

            if (ShouldSkipModeApply(mode))
                return;

            vcpAPI.SetGameVisualByGroup(hMonitor, mode, DeviceType, DisplayVariables.IsSRGBCalibration);
            preMode = mode;
        }
        /// <summary>
        /// Skipped while a profile apply holds the lock, for None, or when ShouldSkipModeApply
        /// finds the mode already set. LightBar modes go through the main window. When
        /// DisplayVariables.IsProArtWithoutVSeries is set, the HDR step is bypassed. preMode is
        /// updated after the write without checking its outcome.
        /// </summary>
        private void SetGameVisualMode(SplendidGroup mode)
        {
            if (IsProfileApplyLockActive())
                return;

            if (mode == SplendidGroup.None)
                return;

            if (ShouldSkipModeApply(mode))
                return;

            if (DeviceType == ProductLine.LightBar)
            {
                SetLightBarMode(mode);
            }
            else
            {
                if (!DisplayVariables.IsProArtWithoutVSeries)
                {
                    // HDR PQ modes turn HDR on first and every other mode turns it off; each then
                    // waits 1 s before the VCP write. The wait happens even when HDR was already
                    // in that state and blocks the calling thread.
                    bool isHdr_bak = getHDRInfo.CheckDeviceHDRStatus(DeviceStatus.DeviceName);

                    switch (mode)
                    {
                        case SplendidGroup.HDRPQOptimized:
                        case SplendidGroup.HDRPQDCIBasic:
                        case SplendidGroup.HDRPQClip:
                            if (!isHdr_bak)
                            {
                                getHDRInfo.SetDeviceHDRStatus(1, DeviceStatus.DeviceName);
                            }

                            Thread.Sleep(1000);
                            vcpAPI.SetGameVisualByGroup(hMonitor, mode, DeviceType, DisplayVariables.IsSRGBCalibration);
                            break;
                        default:
                            if (isHdr_bak)
                            {
                                getHDRInfo.SetDeviceHDRStatus(0, DeviceStatus.DeviceName);
                            }

                            Thread.Sleep(1000);
                            vcpAPI.SetGameVisualByGroup(hMonitor, mode, DeviceType, DisplayVariables.IsSRGBCalibration);
                            break;
                    }
                }
                else
                {
                    vcpAPI.SetGameVisualByGroup(hMonitor, mode, DeviceType, DisplayVariables.IsSRGBCalibration);
                }
            }
            preMode = mode;
        }

        /// <summary>
        /// LightBar trusts preMode alone. Other devices write whenever preMode differs from the
        /// target. When they match, the hardware is read: a None reading means write again;
        /// otherwise preMode is corrected to the reading and the write is skipped only if the
        /// reading equals the target. Example: preMode X, target X, hardware Y sets preMode to Y,
        /// returns false, and X is written again.
        /// </summary>
        private bool ShouldSkipModeApply(SplendidGroup targetMode)
        {
            if (targetMode == SplendidGroup.None)
                return true;

            if (DeviceType == ProductLine.LightBar)
            {
                return preMode == targetMode;
            }

            if (preMode != targetMode)
                return false;

            var hardwareMode = vcpAPI.GetGameVisualGroup(hMonitor, DeviceType);
            if (hardwareMode == SplendidGroup.None)
                return false;

            if (hardwareMode != preMode)
            {
                preMode = hardwareMode;
                Log.Debug("[DisplayWidgetCenter::ShouldSkipModeApply] preMode corrected from hardware to " + hardwareMode.ToString());
            }

            return hardwareMode == targetMode;
        }

        /// <summary>
        /// Under the lock, the request is refused while an apply is active, when it repeats the
        /// profile now applying, or when it repeats previousProfileName. Otherwise the lock is
        /// taken before the worker is queued, so the next tick's checks skip.
        /// </summary>
        private void ApplyProfileAsync(string profileName)
        {
            if (string.IsNullOrWhiteSpace(profileName))
                return;

            lock (profileApplyLock)
            {
                if (IsProfileApplyLockActive())
                {
                    Log.Debug($"[AppSyncChecker::ApplyProfileAsync] Profile apply in progress, skip new request for '{profileName}'");
                    return;
                }

                if (string.Equals(profileName, applyingProfileName, StringComparison.OrdinalIgnoreCase))
                {
                    Log.Debug($"[AppSyncChecker::ApplyProfileAsync] Profile '{profileName}' is already applying, skip duplicate trigger");
                    return;
                }

                if (string.Equals(profileName, previousProfileName, StringComparison.OrdinalIgnoreCase))
                {
                    Log.Debug($"[AppSyncChecker::ApplyProfileAsync] Profile '{profileName}' already active, skip");
                    return;
                }

                EnterProfileApplyLock(profileName);
            }

            // The worker is an async lambda with no caller to observe it, so all of its work sits
            // inside try/finally so that the lock is always released.
            ThreadPool.QueueUserWorkItem(async _ =>
            {
                try
                {
                    var currentMonitor = Utils.ExtractAndCleanString(DeviceStatus.DeviceName);
                    var applyTask = profileVCPHelper.ApplyProfileFromDiskAsync(hMonitor, profileName, currentMonitor, DeviceType);
                    var timeoutTask = Task.Delay(ProfileApplyLockTimeoutMs);
                    // On timeout the apply task is not cancelled; it keeps running unobserved
                    // while the lock is released below.
                    var completedTask = await Task.WhenAny(applyTask, timeoutTask);
                    bool success = false;
                    if (completedTask == applyTask)
                    {
                        // Result does not block here because the task has finished. If the apply
                        // faulted, Result throws, the catch logs it, and previousProfileName is
                        // not recorded.
                        success = applyTask.Result;
                    }
                    else
                    {
                        Log.Error($"[AppSyncChecker::ApplyProfileAsync] Profile apply timeout for '{profileName}'");
                    }

                    if (success)
                    {
                        lock (profileApplyLock)
                        {
                            previousProfileName = profileName;
                        }
                        vcpAPI.ResetPreviousSetMode();
                        // The profile changes the device's mode, so preMode is read back from the
                        // hardware to keep later skip checks accurate.
                        SyncPreModeFromCurrentDeviceState();
                        Log.Information($"[AppSyncChecker::ApplyProfileAsync] Profile '{profileName}' applied successfully");
                    }
                    else
                    {
                        // A failed or timed-out apply is recorded too, so the same profile is not
                        // retried until the tracking state is cleared.
                        lock (profileApplyLock)
                        {
                            previousProfileName = profileName;
                        }
                        Log.Error($"[AppSyncChecker::ApplyProfileAsync] Failed to apply profile '{profileName}'");
                    }
                }
                catch (Exception ex)
                {
                    Log.Error($"[AppSyncChecker::ApplyProfileAsync] Error applying profile '{profileName}': {ex}");
                }
                finally
                {
                    ExitProfileApplyLock(profileName);
                    // Raised on a thread-pool thread after the lock is released, on success,
                    // failure and timeout alike.
                    ProfileApplyFinished?.Invoke();
                }
            });
        }
        /// <summary>
        /// Each listed light-bar mode is passed to the main window as its numeric value, and any
        /// other mode is ignored. This needs mainWindow from SyncCheckerSettingsFromAppSyncPage.
        /// </summary>
        public void SetLightBarMode(SplendidGroup mode)
        {
            switch(mode)
            {
                case SplendidGroup.LBReading:
                    mainWindow.CallFromPage(MainWindow.ControlBehavior.AppSync, MainWindow.ControlBehavior.LightBar, (uint)mode);
                    break;
                case SplendidGroup.LBGaming:
                    mainWindow.CallFromPage(MainWindow.ControlBehavior.AppSync, MainWindow.ControlBehavior.LightBar, (uint)mode);
                    break;
                case SplendidGroup.LBNightView:
                    mainWindow.CallFromPage(MainWindow.ControlBehavior.AppSync, MainWindow.ControlBehavior.LightBar, (uint)mode);
                    break;
                case SplendidGroup.LBMovie:
                    mainWindow.CallFromPage(MainWindow.ControlBehavior.AppSync, MainWindow.ControlBehavior.LightBar, (uint)mode);
                    break;
                case SplendidGroup.LBMusic:
                    mainWindow.CallFromPage(MainWindow.ControlBehavior.AppSync, MainWindow.ControlBehavior.LightBar, (uint)mode);
                    break;
                case SplendidGroup.LBUser1:
                    mainWindow.CallFromPage(MainWindow.ControlBehavior.AppSync, MainWindow.ControlBehavior.LightBar, (uint)mode);
                    break;
                case SplendidGroup.LBUser2:
                    mainWindow.CallFromPage(MainWindow.ControlBehavior.AppSync, MainWindow.ControlBehavior.LightBar, (uint)mode);
                    break;
                case SplendidGroup.LBON:
                    mainWindow.CallFromPage(MainWindow.ControlBehavior.AppSync, MainWindow.ControlBehavior.LightBar, (uint)mode);
                    break;
                case SplendidGroup.LBOFF:
                    mainWindow.CallFromPage(MainWindow.ControlBehavior.AppSync, MainWindow.ControlBehavior.LightBar, (uint)mode);
                    break;
            }
        }
    }
}
