/*
 * Watches which application is in the foreground on the monitor this instance controls, and
 * switches that monitor's display mode to match. A 3-second DispatcherTimer queues
 * CheckAppSyncStatus on the thread pool. That check resolves the foreground process's executable
 * name and full path and looks them up in the user's app list. It applies the matching
 * SplendidGroup through VCPAPI, or through MainWindow for LightBar devices, and falls back to
 * AppDefaultMode when nothing matches. CheckGameSyncStatus does the same against a game list
 * loaded from a CDN, but only for windows covering over half the screen.
 * GetForegroundWindowExeName sets processPath and isWindowOverHalfScreen as side effects that the
 * comparisons read afterwards. SyncCheckerSettingsFromAppSyncPage and AppSyncProcedureInitial must
 * both run before AppSyncTimerStart.
 */
using Serilog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using System.Windows.Shell;
using System.Windows.Threading;

namespace DisplayWidgetCenter
{
    public class AppSyncChecker
    {
        WindowController windowController = new WindowController();
        private bool isSyncGameListEnable = true;
        VCPAPI vcpAPI = new VCPAPI();
        HDRInfo getHDRInfo = new HDRInfo();
        AppEvent appEvent = new AppEvent();

        /// <summary>
        /// Monitor handle passed to every VCPAPI call; zero until
        /// SyncCheckerSettingsFromAppSyncPage supplies it.
        /// </summary>
        private IntPtr hMonitor = IntPtr.Zero;
        /// <summary>
        /// Holds the caller's list by reference, so later edits to that list are seen by the next
        /// check.
        /// </summary>
        private System.Collections.Generic.List<AppSyncHelper> appSyncList = new System.Collections.Generic.List<AppSyncHelper>();
        /// <summary>
        /// Local view of AppSyncHelper.GameList; empty until SyncGameListToChecker adopts the
        /// shared list.
        /// </summary>
        private System.Collections.Generic.List<AppSyncHelper> gameList = new System.Collections.Generic.List<AppSyncHelper>();
        /// <summary>
        /// Ticks on the dispatcher thread that created this object, and each tick only queues work.
        /// </summary>
        public DispatcherTimer DisplayCheckTimer = new DispatcherTimer();
        /// <summary>
        /// Last group this class wrote to the monitor; on the HDR-aware path, SetGameVisualMode
        /// skips the write when this equals the requested group.
        /// </summary>
        private SplendidGroup preMode = SplendidGroup.None;
        private SplendidGroup defaultMode = SplendidGroup.None;
        private ProductLine DeviceType = ProductLine.NONE;

        /// <summary>
        /// Result of the app list check: the group applied, or None when nothing applies.
        /// </summary>
        public SplendidGroup TweakerMode = SplendidGroup.None;
        public SplendidGroup GameListMode = SplendidGroup.None;
        /// <summary>
        /// Set from outside; applied when the foreground app has no match, unless it is None or
        /// IsBypassDefaultMode is true.
        /// </summary>
        public SplendidGroup AppDefaultMode = SplendidGroup.None;

        /// <summary>
        /// Recomputed by each GetForegroundWindowExeName call and read by CheckGameSyncStatus right
        /// after that call.
        /// </summary>
        private bool isWindowOverHalfScreen;
        public bool IsAppInSyncList;
        public bool IsAppInGameList;
        public bool IsBypassDefaultMode;
        /// <summary>
        /// Full image path of the last foreground process, compared with each AppExePath; reset to
        /// empty at the start of every lookup.
        /// </summary>
        private string processPath = "";
        
        

        MainWindow mainWindow;
        /// <summary>
        /// Stores references, not copies. mainWindow is needed for LightBar modes and hMonitor for
        /// every VCP write, so this must run before the timer starts.
        /// </summary>
        public void SyncCheckerSettingsFromAppSyncPage(System.Collections.Generic.List<AppSyncHelper> appsyncList, MainWindow mainWin, IntPtr ptr ,ProductLine device)
        {
            mainWindow = mainWin;
            this.hMonitor = ptr;
            appSyncList = appsyncList;
            DeviceType = device;
        }
        /// <summary>
        /// Clears the local list first, so game matching finds nothing until the CDN load fills
        /// AppSyncHelper.GameList and SyncGameListToChecker adopts it.
        /// </summary>
        public void LoadGameList()
        {
            try
            {
                gameList.Clear();
                AppSyncHelper.LoadGameListFromCDN();
            }
            catch (Exception e) { Log.Error("[DisplayWidgetCenter::LoadGameList] Error: " + e.ToString()); }
        }
        /// <summary>
        /// Adopts the shared list by reference only when it has entries; a null or empty shared
        /// list leaves the local list untouched.
        /// </summary>
        public void SyncGameListToChecker()
        {
            if (AppSyncHelper.GameList == null)
            { return; }
            if (AppSyncHelper.GameList.Count > 0)
            { gameList = AppSyncHelper.GameList; }
        }
        /// <summary>
        /// Returns the first entry, in list order, whose executable name equals exeName or contains
        /// it, ignoring case; for example, an entry game_x64 matches a foreground game. Entries
        /// named listversion, and entries whose executable name contains launcher, never match. An
        /// empty exeName would match any entry through Contains, so callers rule it out first.
        /// </summary>
        private AppSyncHelper CompareForegroundWindowProcessNameWithGameList(System.Collections.Generic.List<AppSyncHelper> whiteList, string exeName)
        {
            try
            {
                foreach (AppSyncHelper AppSet in whiteList)
                {
                    if(AppSet.AppName.ToLower() == "listversion" ||AppSet.AppExeName.ToLower().Contains("launcher"))
                    { continue; }

                    if (AppSet.AppExeName.ToLower() == exeName.ToLower() || AppSet.AppExeName.ToLower().Contains(exeName.ToLower()))
                    {
                        Log.Debug("[DisplayWidgetCenter::CompareForegroundWindowProcessNameWithGameList] Game Match: " + AppSet.AppName);
                        return AppSet;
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
        /// Each call adds another Tick handler, so calling it twice queues two checks per tick.
        /// </summary>
        public void AppSyncProcedureInitial()
        {
            DisplayCheckTimer.Interval = TimeSpan.FromSeconds(3);
            DisplayCheckTimer.Tick += CheckProcess;
        }
        /// <summary>
        /// Runs on the dispatcher thread and moves the check to the thread pool, so process
        /// queries, monitor writes and the one-second HDR waits do not block the UI. A new check is
        /// queued on every tick, even while the previous one is still running.
        /// </summary>
        private void CheckProcess(object sender, EventArgs e)
        {
            try
            {
                System.Threading.ThreadPool.QueueUserWorkItem(state => CheckAppSyncStatus());
            }
            catch
            { }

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
        /// Reads the group currently active on the monitor, caches it in defaultMode and returns
        /// it.
        /// </summary>
        public SplendidGroup GetDefaultMode()
        {
            
            defaultMode = vcpAPI.GetGameVisualGroup(hMonitor, DeviceType);
            
            return defaultMode;
        }
        /// <summary>
        /// No match, with AppDefaultMode None or the bypass on, clears IsAppInSyncList and
        /// TweakerMode. No match otherwise applies the default group. A match with a group applies
        /// that group and records a cloud event. A match whose group is None clears IsAppInSyncList
        /// but leaves TweakerMode as it was.
        /// </summary>
        public void CheckAppSyncStatus()
        {
            AppSyncHelper AppSet;
            // Empty when the foreground window is on another display, has no process, or the
            // lookup failed.
            string foregroundExeName = GetForegroundWindowExeName();
            Log.Debug("[DisplayWidgetCenter::CheckAppSyncStatus] targetExeName: " + foregroundExeName);
            if (foregroundExeName != "")
            {
                AppSet = CompareForegroundWindowProcessNameWithAppList(foregroundExeName);
            }
            else
            { AppSet = null; }
            
            if (AppSet != null)
            { Log.Debug("[DisplayWidgetCenter::CheckAppSyncStatus] AppSet: " + AppSet.AppExeName + " ,Mode: " + AppSet.ModeName); }

            if (AppSet == null)
            {
                if (AppDefaultMode == SplendidGroup.None || IsBypassDefaultMode)
                {
                    IsAppInSyncList = false;
                    TweakerMode = SplendidGroup.None;
                    return;
                }
                else
                {
                    IsAppInSyncList = true;
                    TweakerMode = AppDefaultMode;
                    SetGameVisualModeByAppDefault(AppDefaultMode);
                }
                return;
            }
            if (AppSet.ModeName != SplendidGroup.None)
            {
                IsAppInSyncList = true;
                TweakerMode = AppSet.ModeName;
                SetGameVisualMode(AppSet);
                SendAppTweakerExecuteCloudEvent();
            }
            else
            { IsAppInSyncList = false; }
        }
        /// <summary>
        /// Sends at most one AppTweaker execute event per value of Utils.GetNowDateString, keeping
        /// the last value sent in UserVariables.UUploadAppTweakerDate; the event itself is keyed by
        /// month with count 1.
        /// </summary>
        private void SendAppTweakerExecuteCloudEvent()
        {
            string newDate = Utils.GetNowDateString();
            if (UserVariables.UUploadAppTweakerDate == null)
            {
                UserVariables.UUploadAppTweakerDate = "";
            }

            if (UserVariables.UUploadAppTweakerDate != newDate)
            {
                UserVariables.UUploadAppTweakerDate = newDate;
                appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "AppTweaker execute", "", "", 1);
            }

        }

        /// <summary>
        /// Checks the foreground app against the game list, and a hit counts only when its window
        /// covers more than half the working area. The group is written only when it is not None
        /// and differs from TweakerMode, so a group the app list already applied is not written
        /// twice.
        /// </summary>
        public void CheckGameSyncStatus()
        {
            if (!isSyncGameListEnable)
            {
                IsAppInGameList = false;
                GameListMode = SplendidGroup.None;
                return;
            }
            // This call also refreshes isWindowOverHalfScreen, which the test below reads.
            string foregroundExeName = GetForegroundWindowExeName();
            if(foregroundExeName == null || foregroundExeName == "" )
            {
                IsAppInGameList = false;
                GameListMode = SplendidGroup.None;
                return;
            }
            AppSyncHelper AppSet = null;

            // Pulls in the shared game list lazily, since it may arrive after LoadGameList.
            if(gameList.Count == 0)
            {
                SyncGameListToChecker();
            }
            if (gameList.Count != 0)
            { AppSet = CompareForegroundWindowProcessNameWithGameList(gameList, foregroundExeName); }

            if (AppSet != null && isWindowOverHalfScreen)
            {
                IsAppInGameList = true;
                GameListMode = AppSet.ModeName;
                if(GameListMode != TweakerMode && GameListMode !=  SplendidGroup.None)
                {
                    SetGameVisualMode(AppSet);
                }
            }
            else
            {
                IsAppInGameList = false;
                GameListMode = SplendidGroup.None;
            }
        }
        /// <summary>
        /// Resets processPath and isWindowOverHalfScreen first, so values from an earlier window
        /// never outlive a failed lookup. Returns the file name, without extension, of the process
        /// image path; for example, game.exe gives game. Any exception is logged and yields an
        /// empty string.
        /// </summary>
        public string GetForegroundWindowExeName()
        {
            try
            {
                string activeAppExeName = "";
                string targetExeName = "";

                IntPtr activeWinPtr = IntPtr.Zero;

                processPath = "";
                isWindowOverHalfScreen = false;

                activeWinPtr = WindowController.GetForegroundWindow();

                // A window on another display, or debug mode, ends the lookup here with an empty
                // name.
                if(!IsForegroundWindowInTargetDisplay(activeWinPtr))
                { return ""; }

                if (activeWinPtr != IntPtr.Zero)
                {
                    isWindowOverHalfScreen = isWindowLargeThenHalfScreen(activeWinPtr);
                }

                int procId;
                WindowController.GetWindowThreadProcessId(activeWinPtr, out procId);
                if (procId != 0)
                {
                    Process p = Process.GetProcessById(procId);
                    activeAppExeName = p.ProcessName;
                    // A 32-bit process on 64-bit Windows cannot read the MainModule of a 64-bit
                    // process, so in that case the path comes from QueryFullProcessImageName
                    // instead.
                    if (Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess)
                    {
                        processPath = GetProcessPath(p.Id);
                    }
                    else
                    {
                        processPath = p.MainModule.FileName;
                    }
                    targetExeName = System.IO.Path.GetFileNameWithoutExtension(processPath);
                    Log.Debug("[DisplayWidgetCenter::GetForegroundWindowName] ----------------------------------------- ");
                    Log.Debug("[DisplayWidgetCenter::GetForegroundWindowName] processName: " + activeAppExeName);
                    Log.Debug("[DisplayWidgetCenter::GetForegroundWindowName] processPath: " + processPath);
                    Log.Debug("[DisplayWidgetCenter::GetForegroundWindowName] targetExeName: " + targetExeName);
                    Log.Debug("[DisplayWidgetCenter::GetForegroundWindowName] Is Window Over Half Screen: " + isWindowOverHalfScreen.ToString());

                    return targetExeName;
                }
                else
                { return ""; }
            }
            catch (Exception e) { Log.Error("[DisplayWidgetCenter::GetForegroundWindowExeName] Error: " + e.ToString()); return ""; }

        }

        /// <summary>
        /// Opens the process with limited query rights, which are enough for
        /// QueryFullProcessImageName. bufferSize counts characters, 1024 UTF-16 units here, and
        /// finally blocks release the buffer and the handle on every path. If opening or the query
        /// fails it throws, and the catch in GetForegroundWindowExeName turns that into an empty
        /// name.
        /// </summary>
        private string GetProcessPath(int processId)
        {
            IntPtr hProcess = IntPtr.Zero;
            try
            {
                hProcess = WindowController.OpenProcess(WindowController.PROCESS_QUERY_LIMITED_INFORMATION, false, processId);

                if (hProcess != IntPtr.Zero)
                {
                    int bufferSize = 1024;
                    IntPtr buffer = Marshal.AllocHGlobal(bufferSize * sizeof(char));
                    try
                    {
                        if (WindowController.QueryFullProcessImageName(hProcess, 0, buffer, ref bufferSize))
                        { return Marshal.PtrToStringUni(buffer); }
                    }
                    finally { Marshal.FreeHGlobal(buffer); }
                }
            }
            finally { if (hProcess != IntPtr.Zero) WindowController.CloseHandle(hProcess); }
            throw new Exception("Failed to retrieve process path.");
        }
        /// <summary>
        /// Debug mode returns false, which turns off all matching, and LightBar devices accept a
        /// window on any display. Otherwise the window's screen, the one that holds the largest
        /// part of it, must have the same device name as DisplayVariables.ScreenInfo.
        /// </summary>
        private bool IsForegroundWindowInTargetDisplay(IntPtr ptr)
        {
            try
            {
                if (MainWindow.IsDebugMode)
                {
                    return false;
                }
                if (DeviceType == ProductLine.LightBar)
                {
                    return true;
                }
                bool result = false;
                string foregroundWinDevicName = System.Windows.Forms.Screen.FromHandle(ptr).DeviceName; ;
                string targetDevicName = DisplayVariables.ScreenInfo.DeviceName;
                if (foregroundWinDevicName == targetDevicName)
                { result = true; }
                else
                { result = false; }

                Log.Debug("[DisplayWidgetCenter::IsForegroundWindowInTargetDisplay] ------- Is Foreground App in TatgetDisplay: " + result.ToString());
                return result;
            }
            catch (Exception e) { Log.Error("[DisplayWidgetCenter::IsForegroundWindowInTargetDisplay] Error: " + e.ToString()); return false; }
        }
        /// <summary>
        /// Compares the window's area with half the working area, which excludes the taskbar. A
        /// 1920 by 1040 working area gives 998,400, so a 1280 by 800 window at 1,024,000 counts and
        /// a 1280 by 720 one at 921,600 does not. A failed GetWindowRect returns false.
        /// </summary>
        private bool isWindowLargeThenHalfScreen(IntPtr wHandle)
        {
            WindowStructures.RECT rect;
            if (WindowController.GetWindowRect(wHandle, out rect))
            {
                int width = rect.Right - rect.Left;
                int height = rect.Bottom - rect.Top;

                System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromHandle(wHandle);
                int screenWidth = screen.WorkingArea.Width;
                int screenHeight = screen.WorkingArea.Height;

                return width * height > screenWidth * screenHeight / 2;
            }
            return false;
        }
        /// <summary>
        /// Returns the first entry, in list order, that matches the foreground app by exact
        /// executable name, by full path equal to processPath, or by its name containing the
        /// foreground name, all ignoring case. An empty name returns null, and any exception, such
        /// as one from an entry with a null path, is logged and yields null.
        /// </summary>
        private AppSyncHelper CompareForegroundWindowProcessNameWithAppList(string targetExeName)
        {
            try
            {
                Log.Debug("[DisplayWidgetCenter::CompareForegroundWindowProcessNameWithAppList] ----------------------------------------- ");
                if (targetExeName == "")
                {
                    return null;
                }
                foreach (AppSyncHelper AppSet in appSyncList)
                {
                    Log.Debug("[DisplayWidgetCenter::CompareForegroundWindowProcessNameWithAppList] ForegroundExeName: " + targetExeName + "  ,ProcessPath: " + processPath);
                    Log.Debug("[DisplayWidgetCenter::CompareForegroundWindowProcessNameWithAppList] AppSyncListName: " + AppSet.AppExeName + "  ,AppExePath: " + AppSet.AppExePath);
                    if (AppSet.AppExeName.ToLower() != null || AppSet.AppExeName.ToLower() != "none")
                    {
                        if (AppSet.AppExeName.ToLower() == targetExeName.ToLower() || AppSet.AppExePath.ToLower() == processPath.ToLower() || AppSet.AppExeName.ToLower().Contains(targetExeName.ToLower()))
                        {
                            Log.Debug("[DisplayWidgetCenter::CompareForegroundWindowProcessNameWithAppList] Match found: " + AppSet.AppName);
                            return AppSet;
                        }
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
        /// <summary>
        /// Delegates restoring the earlier mode to VCPAPI; preMode is not changed here.
        /// </summary>
        public void ResetPreviousMode()
        {
            vcpAPI.ResetPreviousSetMode();
        }
        /// <summary>
        /// Writes the default group without the HDR handling of SetGameVisualMode and records it in
        /// preMode.
        /// </summary>
        private void SetGameVisualModeByAppDefault(SplendidGroup mode)
        {
            if(mode == SplendidGroup.None)
            { return; }

            vcpAPI.SetGameVisualByGroup(hMonitor, mode,DeviceType, DisplayVariables.IsSRGBCalibration, false);


            preMode = mode;
        }
        /// <summary>
        /// LightBar devices go through MainWindow. For other devices, unless IsProArtWithoutVSeries
        /// is set, the write is skipped when preMode already equals the group. Otherwise OS HDR is
        /// turned on for the three HDR groups or off for any other, then after a one-second wait
        /// the group is written. With IsProArtWithoutVSeries set, the group is written every time.
        /// preMode is updated on every path that reaches the end.
        /// </summary>
        private void SetGameVisualMode(AppSyncHelper AppSet)
        {
            if (AppSet.ModeName == SplendidGroup.None)
            { return; }

            if (DeviceType == ProductLine.LightBar)
            { SetLightBarMode(AppSet.ModeName); }
            else
            {
                if (!DisplayVariables.IsProArtWithoutVSeries)
                {
                    if (preMode == AppSet.ModeName)
                    { return; }
                    // Queried before each change, so OS HDR is switched only when its current
                    // state differs from what the group needs.
                    bool hdrOnDevice = getHDRInfo.CheckDeviceHDRStatus(DeviceStatus.DeviceName);

                    // For the three HDR groups, OS HDR is switched on before the mode is written.
                    if (AppSet.ModeName == SplendidGroup.HDRPQOptimized || AppSet.ModeName == SplendidGroup.HDRPQDCIBasic || AppSet.ModeName == SplendidGroup.HDRPQClip)
                    {
                        if (!hdrOnDevice)
                        {
                            // App HDR content set OS HDR display ON
                            getHDRInfo.SetDeviceHDRStatus(1, DeviceStatus.DeviceName);
                        }
                        // The one-second pause happens whether or not HDR was switched, and it
                        // blocks only the pool thread.
                        System.Threading.Thread.Sleep(1000);

                        vcpAPI.SetGameVisualByGroup(hMonitor, AppSet.ModeName, DeviceType, DisplayVariables.IsSRGBCalibration, false);
                    }
                    else
                    {
                        if (hdrOnDevice)
                        {
                            // Non-HDR content, set OS HDR display OFF
                            getHDRInfo.SetDeviceHDRStatus(0, DeviceStatus.DeviceName);
                        }
                        System.Threading.Thread.Sleep(1000);

                        vcpAPI.SetGameVisualByGroup(hMonitor, AppSet.ModeName, DeviceType, DisplayVariables.IsSRGBCalibration, false);
                    }
                }
                else
                {
                    vcpAPI.SetGameVisualByGroup(hMonitor, AppSet.ModeName, DeviceType, DisplayVariables.IsSRGBCalibration, false);
                }
            }

            preMode = AppSet.ModeName;
        }
        /// <summary>
        /// Each listed LB group forwards the same call to MainWindow with the group cast to uint,
        /// and any other group is ignored; mainWindow must already be set.
        /// </summary>
        public void SetLightBarMode(SplendidGroup mode)
        {
            switch (mode)
            {
                case SplendidGroup.LBReading:
                    mainWindow.CallFromPage(MainWindow.ControlBehavior.AppSync, MainWindow.ControlBehavior.LightBar, (uint)mode, 0, "", "",true,false);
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
            }
        }
    }
}
