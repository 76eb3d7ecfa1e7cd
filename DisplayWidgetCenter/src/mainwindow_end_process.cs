/*
 * Handles the tray icon, window show and hide, application shutdown, and account login and logout.
 * While IsAddNotifyIcon is set, the close button only hides the window to the tray. A real exit
 * goes through CloseMainWindowProcess, reached from the tray's Exit item or EndProcess, which
 * unhooks events, saves the config, closes child windows and flushes the log before closing. Once
 * the window closes, a companion tool is started if found. Login and logout keep _loginUser,
 * RegistryHelper and the login button text in step, choosing CN or global account helpers by
 * IsLocatedChina.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Serilog;
using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;
using ToolStripMenuItem = System.Windows.Forms.ToolStripMenuItem;
using Screen = System.Windows.Forms.Screen;

namespace DisplayWidgetCenter
{
    public partial class MainWindow
    {
        #region Notify icon react function
        /// <summary>
        /// The tooltip stays under the 63-character limit NotifyIcon.Text has in .NET Framework.
        /// The icon file is read from the program directory. Left click restores the window; the
        /// context menu holds only Exit.
        /// </summary>
        private void CreateNotifyIconMenu()
        {
            notifyIcon.BalloonTipText = DeviceStatus.DeviceLanguageDictionary["BalloonTip_String"] as string;
            notifyIcon.Text = " BRIVERIA DisplayWidget Center ";
            //也就是說程序中使用的圖示，與應用程式 exe 檔案上面顯示的圖示一樣。

            string localFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "briveria_display_widget_center_app_icon_256.ico");
            // A missing or unreadable icon file throws here, and nothing in this method catches
            // it.
            notifyIcon.Icon = new System.Drawing.Icon(localFilePath);
            notifyIcon.MouseClick += OnNotifyIconSingleClick;
            notifyIcon.Visible = true;

            // 創建上下文菜單（右鍵菜單）
            ContextMenuStrip menu = new ContextMenuStrip();

            ToolStripMenuItem itemExit = new ToolStripMenuItem(GetLocalizedExitText());
            itemExit.Click += (sender, e) => CloseMainWindowProcess();
            menu.Items.Add(itemExit);
            notifyIcon.ContextMenuStrip = menu;
        }

        /// <summary>
        /// Builds a new menu so the Exit text follows the current language; the old menu object is
        /// simply replaced.
        /// </summary>
        private void UpdateContextMenuString()
        {
            ContextMenuStrip menu = new ContextMenuStrip();

            ToolStripMenuItem itemExit = new ToolStripMenuItem(GetLocalizedExitText());
            itemExit.Click += (object sender, EventArgs e) => CloseMainWindowProcess();
            menu.Items.Add(itemExit);
            notifyIcon.ContextMenuStrip = menu;
        }

        /// <summary>
        /// The as-cast yields null when the key's value is not a string.
        /// </summary>
        private string GetLocalizedExitText()
        {
            return DeviceStatus.DeviceLanguageDictionary["EndProcess_String"] as string;
        }

        // Notify icon event
        private void OnNotifyIconSingleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            try
            {
                // Only the left button restores the window; right clicks are left to the context
                // menu.
                if (e.Button == System.Windows.Forms.MouseButtons.Left)
                {
                    Log.Information("[DisplayWidgetCenter::OnNotifyIconSingleClick] Click OnNotifyIcon Left ");

                    SetMainWindowActiveShowUp();
                }
            }
            catch
            {
                Log.Error("[DisplayWidgetCenter::OnNotifyIconSingleClick] OnNotifyIconSingleClick Fail");
            }
        }

        // When click icon on notify icon area.
        public void SetMainWindowActiveShowUp()
        {
            // Show must come first because Hide removed the window. Restoring WindowState undoes
            // the minimise done by SetMainWindowMiniHide.
            Show();
            Activate();
            ShowInTaskbar = true;
            WindowState = WindowState.Normal;
        }
        #endregion Notify icon react function

        // when click close button to hide icon on notify icon area.
        private void SetMainWindowMiniHide()
        {
            // SetMainWindowActiveShowUp reverses both of these steps.
            WindowState = WindowState.Minimized;
            Hide();
        }

        /// <summary>
        /// Public route to the same shutdown sequence the tray's Exit item uses.
        /// </summary>
        public void EndProcess()
        {
            CloseMainWindowProcess();
        }

        private void CloseMainWindowProcess()
        {
            // Unsubscribed first. SystemEvents is static and would otherwise keep a reference to
            // this window and could start a re-enumeration during shutdown.
            Microsoft.Win32.SystemEvents.DisplaySettingsChanged -= OnDisplaySettingsChanged;
            // Moves 1 to 2 and 2 to 0, and leaves other values as they are. InitialLog treats 2 as
            // debug logging. The change must happen before the config save below.
            if (UserVariables.UIsSetToDebugLog == 1u)
            {
                UserVariables.UIsSetToDebugLog = 2u;
            }
            else if (UserVariables.UIsSetToDebugLog == 2u)
            {
                UserVariables.UIsSetToDebugLog = 0u;
            }

            displayManager.DestroyDisplayHandlerProcess();
            userConfigClass.SaveUserVariablesToUserConfig();

            // Reading these page properties builds any page that was never created, only so it can
            // be closed.
            pageOLEDSettings.CloseTargetMode();
            pageMultiScreen.CloseMultiScreenWindow();
            pageHotKeyPage.CloseWindow();
            pageAppSync.CloseWindow();
            pageAdvanceSettings.CloseWindow();
            pageAiAdvisor.CloseWindow();
            pageOSDControl.CloseWindow();
            pageDisplayBatterySettings.CloseWindow();

            if(AirVisionR1IPCServerHelper.IsConnected)
                AirVisionR1IPCServerHelper.Instance.TerminateR1SDKService();

            if (notifyIcon != null)
            {
                notifyIcon.Dispose();
            }

            if (windowDeviceInfo != null)
            {
                windowDeviceInfo.Close();
            }

            if (registerWindow != null)
            {
                registerWindow.Result = OkCancelWindow.ButtonId.Cancel;
                registerWindow.Close();
            }

            checkDailyUsageTimer.Stop();
            GameVisualPage.IsGetAllMonitorInputStatus = false;

            DateTime DTEnd = DateTime.Now;
            Log.Information($"[DisplayWidgetCenter::BtnConfirm_Click] -------------- App Close: {DTEnd.ToString()}---------------");
            Log.CloseAndFlush();

            // Raises Closing, whose handler starts the companion tool.
            Close();
        }

        // Window back start UI center
        private void SetWindowPositionToPrimaryCenter()
        {
            Screen primaryScreen = Screen.PrimaryScreen;
            Left = primaryScreen.WorkingArea.Left + (primaryScreen.WorkingArea.Width - Width) / 4;
            Top = primaryScreen.WorkingArea.Top + (primaryScreen.WorkingArea.Height - Height) / 4;
        }

        // Off to out notification.
        private void ShowNotifyTips(int time)
        {
            notifyIcon.ShowBalloonTip(time);
        }

        // 按下软件标题时候, 可抓取走软件 GUI 画面.
        private void bdrWindowTitle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove works only while the left button is down, which this handler guarantees.
            DragMove();
        }

        // Main window close.
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // With the tray icon enabled, closing only hides the window; the process keeps running
            // until Exit is chosen.
            if (IsAddNotifyIcon)
            {
                SetMainWindowMiniHide();
                ShowNotifyTips(50);
            }
            else
            {
                CloseMainWindowProcess();
            }
        }

        // Main window mini function
        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        // when main window close and will start BriveriaDisplayVcpTool.exe
        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Runs whenever the window closes. The tool is started hidden, without waiting, and
            // any failure is ignored.
            try
            {
                // Looked up in the current working directory, which can differ from the
                // application base directory used for other files.
                string BriveriaDisplayVcpTooleXePath = Path.Combine(Directory.GetCurrentDirectory(), "BriveriaDisplayVcpTool.exe");
                if (File.Exists(BriveriaDisplayVcpTooleXePath))
                {
                    Log.Information("Strat process: " + BriveriaDisplayVcpTooleXePath);
                    ProcessStartInfo processStartInfo = new ProcessStartInfo();
                    processStartInfo.FileName = BriveriaDisplayVcpTooleXePath;
                    processStartInfo.WindowStyle = ProcessWindowStyle.Hidden; // 隐藏窗口
                    processStartInfo.CreateNoWindow = true; // 不创建窗口
                                                            // 创建进程并通过 StartInfo 属性设置进程参数
                    Process processToStart = new Process
                    {
                        StartInfo = processStartInfo
                    };

                    // 启动进程
                    processToStart.Start();

                    Log.Information("Finished");
                }
            }
            catch
            {

            }
        }

        private void SyncLoginUserToAiAdvisor()
        {
            pageAiAdvisor.SyncLoginUser(_loginUser);
        }

        /// <summary>
        /// An empty LoginUser is the signed-out state, showing the localized login text; otherwise
        /// the button shows the user name.
        /// </summary>
        private void SyncUserCenterButtonString()
        {
            if (_loginUser.LoginUser == "")
            {
                IsUserLogin = false;
                Button_Login.Content = DeviceStatus.DeviceLanguageDictionary["Login_String"] as string;
            }
            else
            {
                IsUserLogin = true;
                Button_Login.Content = _loginUser.LoginUser;
            }
        }

        /// <summary>
        /// Sends the logged-in event at most once per date string, because UUploadDate records the
        /// last date sent.
        /// </summary>
        private void SendLoginStatusCloudEvent()
        {
            string NowDate = Utils.GetNowDateString();
            if (UserVariables.UUploadDate == null)
            {
                UserVariables.UUploadDate = "";
            }

            if (!string.Equals(UserVariables.UUploadDate, NowDate))
            {
                UserVariables.UUploadDate = NowDate;
                appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "Logged in account", "", "", 1);
            }
        }

        /// <summary>
        /// Returns the geolocation result. On an error it logs, clears IsLocatedChina and returns
        /// false, so failures fall back to the global account path.
        /// </summary>
        private async Task<bool> CheckSetLocatedChinaFlagAsync()
        {
            try
            {
                bool isChina = await GeoLocationChecker.CheckIsLocatedCN();
                if (!isChina)
                    return false;
                return true;
            }
            catch (Exception ex)
            {
                Serilog.Log.Error($"[DisplayWidgetCenter::CheckSetLocatedChinaFlag] Error: {ex.ToString()}");
                IsLocatedChina = false;
                return false;
            }
        }

        /// <summary>
        /// Returns true at once if someone is already signed in. Otherwise it resolves location,
        /// shows the modal login dialog and, on a true dialog result, fills _loginUser from the
        /// dialog and RegistryHelper. CN uses the access token as the ticket. Global fills the
        /// fields only when GetCusId succeeds, yet true is returned whenever the dialog result was
        /// true. Any exception yields false.
        /// </summary>
        public bool UserLoginProcess()
        {
            try
            {
                #region fix issue:1158403
                // Check if user has already logged in
                if (_loginUser.LoginUser != "")
                {
                    return true;
                }
                #endregion
                
                #region issue: 1129038 中国大陆需要使用CN账户登陆问题
                // Task.Run moves the async check off the UI thread's synchronization context, so
                // blocking on .Result here does not deadlock waiting for the UI thread.
                IsLocatedChina = Task.Run(() => CheckSetLocatedChinaFlagAsync()).Result;
                Serilog.Log.Information($"[DisplayWidgetCenter::UserLoginProcess] IsLocatedChina: {IsLocatedChina.ToString()}");

                LoginBriveriaAccountDialog loginBriveriaAccountDialog = new LoginBriveriaAccountDialog(IsLocatedChina);
                loginBriveriaAccountDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                loginBriveriaAccountDialog.Owner = Application.Current.MainWindow;
                loginBriveriaAccountDialog.ShowDialog();

                #region fix issue:1158403

                if (loginBriveriaAccountDialog.DialogResult == true)
                {
                    if (IsLocatedChina)
                    {
                        BriveriaCNAccountHelper.GetCusIdForCN(loginBriveriaAccountDialog.AccessToken);
                        Serilog.Log.Information($"[DisplayWidgetCenter::UserLoginProcess] GetCusId For CN");
                        _loginUser.Ticket = loginBriveriaAccountDialog.AccessToken;
                        RegistryHelper.IdToken = loginBriveriaAccountDialog.IdToken;
                        RegistryHelper.RefreshToken = loginBriveriaAccountDialog.RefreshToken;
                        _loginUser.IdToken = RegistryHelper.IdToken;
                        _loginUser.RefreshToken = RegistryHelper.RefreshToken;
                        _loginUser.LoginUser = RegistryHelper.UserName;
                        _loginUser.CustId = RegistryHelper.CustId;
                        _loginUser.Email = RegistryHelper.Email;
                        appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "CN User Login", "", "", 1);
                    }
                    else if (BriveriaAccountHelper.GetCusId(loginBriveriaAccountDialog.Ticket) == true)
                    {
                        Serilog.Log.Information($"[DisplayWidgetCenter::UserLoginProcess] GetCusId For Global");
                        _loginUser.Ticket = loginBriveriaAccountDialog.Ticket;
                        _loginUser.IdToken = string.Empty;
                        _loginUser.RefreshToken = string.Empty;
                        _loginUser.LoginUser = RegistryHelper.UserName;
                        _loginUser.CustId = RegistryHelper.CustId;
                        _loginUser.Email = RegistryHelper.Email;
                        appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "User Login", "", "", 1);
                    }

                    SyncUserCenterButtonString();
                    SyncLoginUserToAiAdvisor();
                    SendLoginStatusCloudEvent();

                    return true;
                }
                return false;
                #endregion
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::UserLoginProcess] Error: {ex.ToString()}");
                return false;
            }
            #endregion
        }

        /// <summary>
        /// The CN path always clears the stored tokens and user fields. The global path clears them
        /// only when EraseTicket succeeds, and otherwise the user stays signed in. The button text
        /// is refreshed in either case.
        /// </summary>
        public void UserLogoutProcess()
        {
            try
            {
                #region issue: 1129038 中国大陆需要使用CN账户登陆问题
                if (IsLocatedChina)
                {
                    Serilog.Log.Information($"[DisplayWidgetCenter::UserLogoutProcess] Logout CN Account");
                    appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "CN User Logout", "", "", 1);
                    RegistryHelper.Ticket = string.Empty;
                    RegistryHelper.IdToken = string.Empty;
                    RegistryHelper.RefreshToken = string.Empty;
                    RegistryHelper.Email = string.Empty;
                    RegistryHelper.CustId = string.Empty;
                    RegistryHelper.UserName = string.Empty;
                    RegistryHelper.PrivacyPolicyAgreement = false;
                    _loginUser.LoginUser = string.Empty;
                    _loginUser.Email = string.Empty;
                    _loginUser.CustId = string.Empty;
                    _loginUser.Ticket = string.Empty;
                    _loginUser.IdToken = string.Empty;
                    _loginUser.RefreshToken = string.Empty;
                }
                else
                {
                    Serilog.Log.Information($"[DisplayWidgetCenter::UserLogoutProcess] Logout Global Account");
                    appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "User Logout", "", "", 1);
                    if (BriveriaAccountHelper.EraseTicket(RegistryHelper.Ticket) == true)
                    {
                        RegistryHelper.Ticket = string.Empty;
                        RegistryHelper.IdToken = string.Empty;
                        RegistryHelper.RefreshToken = string.Empty;
                        RegistryHelper.Email = string.Empty;
                        RegistryHelper.CustId = string.Empty;
                        RegistryHelper.UserName = string.Empty;
                        RegistryHelper.PrivacyPolicyAgreement = false;
                        _loginUser.LoginUser = string.Empty;
                        _loginUser.Email = string.Empty;
                        _loginUser.CustId = string.Empty;
                        _loginUser.Ticket = string.Empty;
                        _loginUser.IdToken = string.Empty;
                        _loginUser.RefreshToken = string.Empty;
                    }
                }
                #endregion
                
                SyncUserCenterButtonString();
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::UserLogoutProcess] Error: {ex.ToString()}");
            }
        }

        public void ResyncLoginUserToDeviceInfoWindow()
        {
            // Relies on windowDeviceInfo being set whenever isDeviceInfoWindowShow is true.
            if (DeviceStatus.isDeviceInfoWindowShow)
            {
                windowDeviceInfo.SyncLoginUser(_loginUser);
            }
        }

        private void LoginButton_Click(object sender, RoutedEventArgs e)
        {
            UserLoginProcess();
        }

        private void LogoutButton_Click(object sender, RoutedEventArgs e)
        {
            UserLogoutProcess();
        }

        private void BackGroundGrid_MouseEnter(object sender, MouseEventArgs e)
        {
            // Enter and leave each store the new state and pass it to MouseFlagChanged listeners.
            _isMouseInMainWindow = true;
            MouseFlagChanged?.Invoke(_isMouseInMainWindow);
        }

        private void BackGroundGrid_MouseLeave(object sender, MouseEventArgs e)
        {
            _isMouseInMainWindow = false;
            MouseFlagChanged?.Invoke(_isMouseInMainWindow);
        }
    }
}
