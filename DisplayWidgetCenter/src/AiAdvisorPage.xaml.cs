/*
 * Runs a voice agent through AIAdvisorIPCManager. The checkbox handler makes sure the voice
 * package is installed or offers an update, then checks login and region, shows the floating
 * bubble, picks a target monitor and starts IPC and a 10 s health timer. GetMessageFromIPCManager
 * handles what comes in: it answers ticket, locale and capability requests, mirrors UI operations
 * onto the bubble, and passes monitor get/set commands to MainWindow.CallFromPage, while the
 * Return* methods send results back as command messages. targetModelName and targetMonitorHandle
 * are shared by every monitor reply, and VoiceType is the locale that gets sent.
 */
using DisplayIpc;
using Serilog;
using Serilog.Sinks.SystemConsole.Themes;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;
using static System.Windows.Forms.VisualStyles.VisualStyleElement.TrackBar;
using static System.Windows.Forms.VisualStyles.VisualStyleElement.Window;
using Image = System.Windows.Controls.Image;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Interaction logic for AiAdvisorPage.xaml
    /// </summary>
    public partial class AiAdvisorPage : BasePage
    {
        /// <summary>
        /// Cleared while the constructor and PagePreNavigate rebuild the language list, so
        /// Language_SelectionChanged ignores those programmatic selection changes and sends no
        /// locale.
        /// </summary>
        bool isPageInitDone;
        /// <summary>
        /// Ensures InitialIPCServices runs once per enable; AIAgent_Unchecked clears it so the next
        /// check sets IPC up again.
        /// </summary>
        bool isIPCInitDone;
        /// <summary>
        /// True from a successful enable until uncheck. HealthCheck only counts missed replies
        /// while this is set, and AIAgent_Checked uses it to choose between ExecuteAIAgent and
        /// first-time IPC setup.
        /// </summary>
        bool isAIAgentEnabled;
        /// <summary>
        /// Set on the agent's first Ready health event, which pushes the chosen language once;
        /// ResetAIAgent and AIAgent_Unchecked clear it so a later Ready pushes it again.
        /// </summary>
        bool isAIAgentInitDone;
        /// <summary>
        /// Mirrors whether healthCheckTimer runs, so AIAgent_Checked does not start it a second
        /// time.
        /// </summary>
        bool isHealthCheckTimerStart;
        /// <summary>
        /// Ticks since the last OK reply to a health check. A Response event with data OK puts it
        /// back to 0; the tick that brings it to 2 restarts the agent.
        /// </summary>
        uint healthCheckTimeout;
        /// <summary>
        /// Model name of the monitor the agent controls. Empty means none chosen yet;
        /// AIAgent_Checked then fills it from the present device, and SetReEnumDoneProcess empties
        /// it again.
        /// </summary>
        string targetModelName = "";
        /// <summary>
        /// Handle of the same monitor; it is cast to uint when commands are forwarded to
        /// CallFromPage.
        /// </summary>
        IntPtr targetMonitorHandle = IntPtr.Zero;
        MainWindow mainWindow;
        AIAdvisorIPCManager aIAdvisorIPCManager = new AIAdvisorIPCManager();
        CapabilityConfigManager capabilityConfigManager = new CapabilityConfigManager();
        AIBubbleWindow AiBubble;
        DispatcherTimer healthCheckTimer = new DispatcherTimer();
        BriveriaUser _loginUser = new BriveriaUser();

        SmartVoiceControlDownloader smartVoiceControlDownloader;
        EngineUpdateWindow svcWindow;
        /// <summary>
        /// Set by CheckVoiceControlStatus from the remote version check and cleared by
        /// AIAgent_Checked after the update is offered, whatever the answer. Being static, it is
        /// shared by every instance of the page.
        /// </summary>
        private static bool hasNewAppVersion = false;
        /// <summary>
        /// Makes CheckVoiceControlStatus do its local and remote checks only on the first call.
        /// </summary>
        bool isFirstTimeCheck = true;
        /// <summary>
        /// Whether the voice package is installed; it chooses between the install prompt and the
        /// update prompt in AIAgent_Checked and gates GetSetVoiceControlByUserSettings.
        /// </summary>
        bool isSmartVoiceControlExist = false;
        /// <summary>
        /// Locale value sent to the agent. Only CheckUserSelectLanguageAndExecuteAction writes it;
        /// it stays en-US until a selection is processed and holds the literal Auto when index 0 is
        /// chosen.
        /// </summary>
        private string VoiceType = "en-US";

        /// <summary>
        /// The 28 locale codes, in the same order as combo entries 1 to 28 and the cases in
        /// CheckUserSelectLanguageAndExecuteAction. CheckSystemCurrentLanguageAndExecuteAction
        /// accepts a system culture only on an exact match here.
        /// </summary>
        private readonly List<string> supportedLanguages = new List<string>
        {
    "cs-CZ", "de-DE", "en-GB", "en-IN", "en-US", "es-ES", "es-MX", "fa-IR",
    "fr-FR", "hi-IN", "hr-HR", "hu-HU", "id-ID", "it-IT", "ja-JP", "ko-KR",
    "nl-NL", "pl-PL", "pt-BR", "pt-PT", "ro-RO", "ru-RU", "th-TH", "tr-TR",
    "uk-UA", "vi-VN", "zh-CN", "zh-TW"
        };

        public AiAdvisorPage(MainWindow mainWin)
        {
            // Must run first, because LanguageCombo, AIAgentCB and the switch label come from the
            // XAML.
            InitializeComponent();
            mainWindow = mainWin;
            smartVoiceControlDownloader = new SmartVoiceControlDownloader(this);
            // Left Panel initial
            isPageInitDone = false;

            // The bubble is owned by MainWindow; the page subscribes to it here, and CloseWindow
            // is what closes it.
            AiBubble = mainWindow.AIBubbleWindowInstance;

            // Wires the three bubble inputs: typed text, a drag ending on a monitor, and the
            // record button.
            AiBubble.EnterPressed += new AIBubbleWindow.EnterPressedEventHandler(AiBubbleWindowOnEnterPressed);
            AiBubble.MouseReleased += new AIBubbleWindow.MouseReleasedEventHandler(AiBubble_MouseReleased);
            AiBubble.ButtonClicked += new AIBubbleWindow.ButtonClickedEventHandler(AiBubble_OnButtonClicked);

            // Only configures the 10 s interval and Tick handler. The timer starts in
            // AIAgent_Checked and again after each ResetAIAgent.
            HealthCheckProcedure();
            // Runs while isPageInitDone is still false, so selecting the default entry does not
            // send a locale before IPC exists.
            SetComboBoxLanguage();

            isPageInitDone = true;
        }

        public void PagePreNavigate()
        {
            try
            {
                // Async void and not awaited. The local install flag is set before its first
                // await, but hasNewAppVersion may only arrive after this method returns.
                CheckVoiceControlStatus();
                // Set while isPageInitDone is still true, so a changed index raises
                // Language_SelectionChanged and sends the restored locale to the agent.
                LanguageCombo.SelectedIndex = UserVariables.UAiAgentLanguageIndex;
                SetLanguageFontWeight();
                // Get and Set initial values here
                isPageInitDone = false;
                // Rebuilds the list, whose Auto entry is localized, with the flag lowered and the
                // index restored above kept.
                SetComboBoxLanguage();
                isPageInitDone = true;

                // Changing the box here raises AIAgent_Checked, which runs the whole enable flow,
                // or AIAgent_Unchecked when it goes from checked to unchecked.
                AIAgentCB.IsChecked = UserVariables.UIsVoiceControlEnable;
            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::PagePreNavigate] Exception:" + e.Message);
            }
        }

        public void SyncLoginUser(BriveriaUser loginUser)
        {
            _loginUser = loginUser;
        }

        /// <summary>
        /// Re-checks the box from the saved setting when the package is installed. It only ever
        /// checks and never unchecks, goes through Dispatcher.Invoke so any thread can call it, and
        /// the change raises AIAgent_Checked.
        /// </summary>
        public void GetSetVoiceControlByUserSettings()
        {
            if (isSmartVoiceControlExist == false)
            {
                return;
            }

            Action UIAction5 = () =>
            {
                if (UserVariables.UIsVoiceControlEnable == true)
                {
                    if (AIAgentCB.IsChecked == false)
                    {
                        AIAgentCB.IsChecked = true;
                    }
                }
            };
            Dispatcher.Invoke(UIAction5);
        }

        /// <summary>
        /// Runs its checks once per page instance. The remote version query happens only when the
        /// package exists locally; otherwise hasNewAppVersion keeps its value.
        /// </summary>
        private async void CheckVoiceControlStatus()
        {
            if (isFirstTimeCheck == false)
            {
                return;
            }

            isFirstTimeCheck = false;
            isSmartVoiceControlExist = smartVoiceControlDownloader.IsLocalSmartVoiceControlExist();
            if (isSmartVoiceControlExist == true)
            {
                (bool isNewVersionFound, Version? remoteVersion) remoteResult = await smartVoiceControlDownloader.CheckRemoteVersionAsync();
                // Only the found flag is kept; the returned remote version is not stored.
                hasNewAppVersion = remoteResult.isNewVersionFound;
            }
        }

        private void HealthCheckProcedure()
        {
            healthCheckTimer.Interval = TimeSpan.FromSeconds(10);
            // DispatcherTimer raises Tick on the dispatcher that created it, here the UI thread,
            // so HealthCheck runs in line with the click handlers.
            healthCheckTimer.Tick += HealthCheck;
        }

        /// <summary>
        /// Trace with no replies: tick 1 raises the counter to 1 and sends a health check, and tick
        /// 2, ten seconds later, raises it to 2 and restarts the agent. An OK Response in between
        /// resets it to 0, so a responsive agent gets a fresh check on every tick.
        /// </summary>
        private void HealthCheck(object sender, EventArgs e)
        {
            // After an uncheck while the visual shows, the timer keeps ticking. This branch holds
            // the counter at 0 so that a later enable starts counting from scratch.
            if (isAIAgentEnabled == false)
            {
                healthCheckTimeout = 0;
                return;
            }

            healthCheckTimeout++;
            if (healthCheckTimeout < 2)
            {
                SendHealthCheckEvent("");
            }
            else
            {
                ResetAIAgent();
            }
        }

        /// <summary>
        /// Stop followed by Start restarts the 10 s interval, so the restarted agent gets a full
        /// period before the next check. Clearing isAIAgentInitDone lets its Ready event push the
        /// language again. If RestartAIAgent throws, the error is logged, the timer stays stopped
        /// and isHealthCheckTimerStart keeps its earlier value.
        /// </summary>
        private void ResetAIAgent()
        {
            try
            {
                Log.Information("[DisplayWidgetCenter::HealthCheck] Reset AI Agent !");
                healthCheckTimeout = 0;

                isAIAgentInitDone = false;
                healthCheckTimer.Stop();
                aIAdvisorIPCManager.RestartAIAgent();
                healthCheckTimer.Start();
                isHealthCheckTimerStart = true;
            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::ResetAIAgent] Exception:" + e.Message);
            }
        }

        // place the bubble at 70% width and 2/3 height of the current screen
        private void InitialBubbleWindowPosition()
        {
            // Example: with X 0 and width 1920, the target is 0 + 1920 × 3.5 / 5 = 1344. With Y 0
            // and height 1080 it is 720. Width is computed in double and then truncated, while
            // height uses integer math, so a height of 1081 gives 2162 / 3 = 720.
            int targetX = DisplayVariables.ScreenInfo.Bounds.X + (int)((double)DisplayVariables.ScreenInfo.Bounds.Width * 3.5 / 5);
            int targetY = DisplayVariables.ScreenInfo.Bounds.Y + (2 * DisplayVariables.ScreenInfo.Bounds.Height / 3);
            AiBubble.SetWindowPositionToTargetMonitor(targetModelName, targetX, targetY);
        }

        public void SetLanguageAndStringUI()
        {
            SetLanguageDictionary();
        }

        public void SetThemeStyle()
        {
            // Only the combo's brushes depend on the theme. The background is white in all three
            // themes, and any other theme leaves the brushes unchanged.
            if (DeviceStatus.DeviceTheme == ThemeStyle.Default)
            {
                LanguageCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                LanguageCombo.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
            {
                LanguageCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                LanguageCombo.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
            {
                LanguageCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ebebeb"));
                LanguageCombo.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            }
        }

        private void SetLanguageFontWeight()
        {
            // Code 13 gets the Heavy weight on the switch label; every other code gets Medium.
            if (DeviceStatus.DeviceLanguageCode == 13)
            {
                AIAgentSwitch.FontWeight = FontWeights.Heavy;
            }
            else
                AIAgentSwitch.FontWeight = FontWeights.Medium;
        }

        /// <summary>
        /// Pauses health checking: with the timer stopped and the counter at 0, no restart can
        /// happen. It then sends a DeviceChanged event. The cleared flag lets AIAgent_Checked start
        /// the timer again.
        /// </summary>
        public void SetReEnumWaitProcess()
        {
            healthCheckTimeout = 0;
            healthCheckTimer.Stop();
            isHealthCheckTimerStart = false;
            SendGeneralDeviceChangedEvent("");
        }

        /// <summary>
        /// For a recognised product line it drops the target monitor and unchecks the box; a
        /// checked box then raises AIAgent_Unchecked, and the next check picks the present device
        /// as target. With product line NONE nothing changes, and a timer stopped by
        /// SetReEnumWaitProcess stays stopped.
        /// </summary>
        public void SetReEnumDoneProcess()
        {
            Log.Information("[DisplayWidgetCenter::SetReEnumDoneProcess] DeviceName: " + DeviceStatus.DeviceName);
            if (Utils.GetProductLine(DeviceStatus.DeviceName) != ProductLine.NONE)
            {
                targetModelName = "";

                // set uncheck
                Action UIAction5 = () =>
                  {
                      AIAgentCB.IsChecked = false;
                  };
                Dispatcher.Invoke(UIAction5);
            }
        }

        /// <summary>
        /// The monitor the bubble was dropped on becomes the target for all later commands, and its
        /// capability config is sent to the agent at once.
        /// </summary>
        private void AiBubble_MouseReleased(string modelName, IntPtr ptr)
        {
            targetModelName = modelName;
            targetMonitorHandle = ptr;
            SendMonitorConfigToIPC();
        }

        /// <summary>
        /// Typed text goes to the agent, and the shared IsAIAgentProcessing flag is raised.
        /// </summary>
        private void AiBubbleWindowOnEnterPressed(string text)
        {
            SendUserMessageToIPC(text);
            AIBubbleWindow.IsAIAgentProcessing = true;
        }

        /// <summary>
        /// true starts recording and false stops it; both only send an event to the agent.
        /// </summary>
        public void AiBubble_OnButtonClicked(bool isStart)
        {
            if (isStart)
            {
                SendGeneralStartRecordingEvent("");
            }
            else
            {
                SendGeneralStopRecordingEvent("");
            }


        }

        /// <summary>
        /// Only AIAgent_Checked calls this here, guarded by isIPCInitDone.
        /// </summary>
        public void InitialIPCServices()
        {
            aIAdvisorIPCManager.InitialAIAgent(this);
        }

        /// <summary>
        /// Shuts the agent down, stops health checks, and closes the shared bubble after telling it
        /// the window is closing. A closed WPF window cannot be shown again.
        /// </summary>
        public void CloseWindow()
        {
            aIAdvisorIPCManager.AIAgentClose();
            healthCheckTimer.Stop();
            isHealthCheckTimerStart = false;
            if (AiBubble != null)
            {
                AiBubble.WindowClosed();
                AiBubble.Close();
            }
        }

        /// <summary>
        /// Converts the raw current and maximum into the text form the capability config defines
        /// for this model and item, then replies as a Response. The model used is whatever
        /// targetModelName holds at reply time.
        /// </summary>
        public void ReturnGetVCPResult(uint current, uint max, string item)
        {
            MonitorCommandType type = MonitorCommandType.Response;
            string value = capabilityConfigManager.ParseVCPUintToStringValue(targetModelName, item, current, max);
            SendCommandMessageToIPC(type, value, item);
        }

        /// <summary>
        /// Error code 1 maps to notsupport and 2 to vcperror; any other code sends no reply.
        /// </summary>
        public void ReturnGetVCPError(uint errorCode, string item)
        {
            MonitorCommandType type = MonitorCommandType.Error;
            if (errorCode == 1)
            {
                SendCommandMessageToIPC(type, "notsupport", item);
            }
            else if (errorCode == 2)
            {
                SendCommandMessageToIPC(type, "vcperror", item);
            }
        }

        /// <summary>
        /// A successful set replies with the literal text success for the item.
        /// </summary>
        public void ReturnSetVCPSuccess(string item)
        {
            MonitorCommandType type = MonitorCommandType.Response;
            SendCommandMessageToIPC(type, "success", item);
        }

        /// <summary>
        /// Uses the same code mapping as ReturnGetVCPError, with the same silence for other codes.
        /// </summary>
        public void ReturnSetVCPError(uint errorCode, string item)
        {
            MonitorCommandType type = MonitorCommandType.Error;
            if (errorCode == 1)
            {
                SendCommandMessageToIPC(type, "notsupport", item);
            }
            else if (errorCode == 2)
            {
                SendCommandMessageToIPC(type, "vcperror", item);
            }
        }

        /// <summary>
        /// The Send*Event helpers differ only in the message type and event name they pass to
        /// SendEventToIPC.
        /// </summary>
        public void SendGeneralDeviceChangedEvent(string data)
        {
            SendEventToIPC(EventMessageType.GeneralEvent, EventName.DeviceChanged, data);
        }

        public void SendGeneralStartRecordingEvent(string data)
        {
            SendEventToIPC(EventMessageType.GeneralEvent, EventName.StartRecording, data);
        }

        public void SendGeneralStopRecordingEvent(string data)
        {
            SendEventToIPC(EventMessageType.GeneralEvent, EventName.StopRecording, data);
            // Also raises the shared processing flag, as the Enter path does.
            AIBubbleWindow.IsAIAgentProcessing = true;
        }

        public void SendResponseStartRecordingEvent(string data)
        {
            SendEventToIPC(EventMessageType.Response, EventName.StartRecording, data);
        }

        public void SendResponseStopRecordingEvent(string data)
        {
            SendEventToIPC(EventMessageType.Response, EventName.StopRecording, data);
        }

        public void SendInternalErrorEvent(string data)
        {
            SendEventToIPC(EventMessageType.ErrorEvent, EventName.InternalError, data);
        }

        public void SendHealthCheckEvent(string data)
        {
            // Health checks travel as type HealthCheck with event name AIAgentSetting.
            // GetMessageFromIPCManager matches the answer as a Response with the same name and
            // data OK.
            SendEventToIPC(EventMessageType.HealthCheck, EventName.AIAgentSetting, data);
        }

        public void SendStopAIAgentEvent(string data)
        {
            SendEventToIPC(EventMessageType.GeneralEvent, EventName.StopAIAgent, data);
        }

        private void SendMonitorConfigToIPC(string receiver = "AIAgent")
        {
            // Called when the bubble is dropped on a monitor and when the agent sends a Get for
            // monitor config; both use the current targetModelName.
            Log.Information("[DisplayWidgetCenter::SendMonitorConfigToIPC] ModelName: " + targetModelName + " Handle: " + targetMonitorHandle.ToString());
            string value = CapabilityConfigManager.GetCapConfigStringByModelName(targetModelName);
            // send target monitor vcp capability to Ai Advisor
            aIAdvisorIPCManager.SendMonitorConfig(value, receiver);
        }

        // send ticket when ws mode
        private void SendUserConfigToIPC(DisplayIpc.UserConfigName configName, string value, string receiver)
        {
            // Only the ATicket branch checks IsTrustedConnectionState. The login ticket goes out
            // when a user object exists and the connection is trusted; otherwise an empty string
            // is sent. For other config names the ticket is sent whenever a user object exists.
            if (configName == DisplayIpc.UserConfigName.ATicket)
            {
                // ws mode connect with Pro
                if (_loginUser != null && aIAdvisorIPCManager.IsTrustedConnectionState == true)
                {
                    aIAdvisorIPCManager.SendUserConfig(configName, _loginUser.Ticket);
                }
                else
                {
                    // Pipe mode 
                    aIAdvisorIPCManager.SendUserConfig(configName, "");
                }
            }
            else
            {
                if (_loginUser != null)
                {
                    aIAdvisorIPCManager.SendUserConfig(configName, _loginUser.Ticket);
                }
                else
                {
                    aIAdvisorIPCManager.SendUserConfig(configName, "");
                }
            }
        }

        private void SendLanguageUserConfigToIPC(DisplayIpc.UserConfigName configName, string lang)
        {
            // Sends nothing when _loginUser is null, so the agent gets no locale at all in that
            // case. The field starts as a new user object, and only SyncLoginUser replaces it.
            if (_loginUser != null)
            {
                aIAdvisorIPCManager.SendUserConfig(configName, lang);
            }
        }

        private void SendOSDConfigToIPC(DisplayIpc.UserConfigName configName, string lang)
        {
            // Same guard and call as SendLanguageUserConfigToIPC.
            if (_loginUser != null)
            {
                aIAdvisorIPCManager.SendUserConfig(configName, lang);
            }
        }

        private void SendUserMessageToIPC(string message, string receiver = "AIAgent")
        {
            aIAdvisorIPCManager.SendUserMessage(message, receiver);
        }

        private void SendEventToIPC(EventMessageType type, EventName name, string data)
        {
            aIAdvisorIPCManager.SendEvent(type, name, data);
        }

        private void SendCommandMessageToIPC(MonitorCommandType type, string value, string item)
        {
            aIAdvisorIPCManager.SendCommandMessage(type, value, item);
        }

        public void GetMessageFromIPCManager(IPCMessage ipcMessageObject)
        {
            // Each case checks the content's runtime type and ignores a mismatch. Any exception is
            // logged and not passed to the caller.
            try
            {

                switch (ipcMessageObject.MessageType)
                {
                    case MessageType.UserConfig:
                        if (ipcMessageObject.Content is UserConfigMessage)
                        {
                            UserConfigMessage mess = ipcMessageObject.Content as UserConfigMessage;
                            Log.Information("[DisplayWidgetCenter::GetMessageFromIPCManager] UserConfig Name: " + mess.UserConfigName.ToString() + " ,Value: " + mess.UserConfigValue);
                            // Only Get requests for ATicket and Locale get a reply; Set requests
                            // and other names are just logged. The Locale reply carries the
                            // current VoiceType.
                            if (mess.UserConfigMessageType == UserConfigMessageType.Get && mess.UserConfigName == UserConfigName.ATicket)
                            {
                                SendUserConfigToIPC(mess.UserConfigName, "", ipcMessageObject.Sender);
                            }
                            else if (mess.UserConfigMessageType == UserConfigMessageType.Get && mess.UserConfigName == UserConfigName.Locale)
                            {
                                SendLanguageUserConfigToIPC(UserConfigName.Locale, VoiceType);
                            }
                        }
                        break;
                    case MessageType.MonitorConfig:
                        if (ipcMessageObject.Content is MonitorConfigMessage)
                        {
                            MonitorConfigMessage mess = ipcMessageObject.Content as MonitorConfigMessage;
                            Log.Information("[DisplayWidgetCenter::GetMessageFromIPCManager] MonitorConfigMessage type: " + mess.CommandType.ToString());
                            // A Get replies with the config of the current target monitor.
                            if (mess.CommandType == MonitorConfigMessageType.Get)
                            {
                                SendMonitorConfigToIPC();
                            }
                        }
                        break;

                    case MessageType.UserMessage:
                        if (ipcMessageObject.Content is UserMessage)
                        {
                            UserMessage mess = ipcMessageObject.Content as UserMessage;
                            // Messages of this type are only logged.
                            Log.Information("[DisplayWidgetCenter::GetMessageFromIPCManager] UserMessage: " + mess.Message);

                        }
                        break;

                    case MessageType.Event:
                        if (ipcMessageObject.Content is EventMessage)
                        {
                            EventMessage mess = ipcMessageObject.Content as EventMessage;
                            Log.Information("[DisplayWidgetCenter::GetMessageFromIPCManager] EventMessage Type: " + mess.EventType.ToString()
                                + " ,Data: " + mess.EventData + " ,Content " + ipcMessageObject.Content?.ToString());

                            // The OK answer to a health check resets the missed-tick counter,
                            // which keeps ResetAIAgent from firing on the next tick.
                            if (mess.EventType == EventMessageType.Response && mess.EventName == EventName.AIAgentSetting && mess.EventData == "OK")
                            {
                                healthCheckTimeout = 0;
                            }

                            // The first Ready after a start or restart pushes the selected
                            // language, and isAIAgentInitDone blocks repeats until it is cleared.
                            // The call goes through Dispatcher.Invoke because it reads
                            // LanguageCombo, a UI control.
                            if (mess.EventType == EventMessageType.HealthCheck && mess.EventName == EventName.AIAgentSetting && mess.EventData == "Ready" && isAIAgentInitDone == false)
                            {
                                isAIAgentInitDone = true;
                                Action UIAction5 = () =>
                                {
                                    CheckUserSelectLanguageAndExecuteAction();
                                };
                                Dispatcher.Invoke(UIAction5);
                            }

                            // When the agent confirms a stopped recording, the bubble ends its
                            // recording state and is marked as processing.
                            if (mess.EventType == EventMessageType.Response && mess.EventName == EventName.StopRecording)
                            {
                                AiBubble.StopRecordingProcess();
                                AIBubbleWindow.IsAIAgentProcessing = true;
                            }

                        }
                        break;

                    case MessageType.UIOperation:
                        if (ipcMessageObject.Content is UIOperationMessage)
                        {
                            UIOperationMessage mess = ipcMessageObject.Content as UIOperationMessage;
                            Log.Information("[DisplayWidgetCenter::GetMessageFromIPCManager] UIOperationMessage Operation: " + mess.UIOperation.ToString() + " ,Content: " + ipcMessageObject.Content.ToString());
                            // Activate, Deactivate and Listening set the ball animation directly;
                            // the show, hide and text cases go through Dispatcher.Invoke.
                            switch (mess.UIOperation)
                            {
                                case UIOperation.Activate:
                                    AiBubble.SetAnalysisBallBehavior(AIBubbleWindow.AnalysisUIStatus.Activate);
                                    break;
                                case UIOperation.Deactivate:
                                    AiBubble.SetAnalysisBallBehavior(AIBubbleWindow.AnalysisUIStatus.Idle);
                                    break;
                                case UIOperation.Listening:
                                    AiBubble.SetAnalysisBallBehavior(AIBubbleWindow.AnalysisUIStatus.Listening);
                                    break;
                                case UIOperation.BubbleShow:
                                    // Multi Thread
                                    Action UIAction5 = () =>
                                    {
                                        if (AiBubble != null)
                                        {
                                            // Time starts with Show and stops with Hide, matching
                                            // how AIAgent_Checked shows the bubble.
                                            AiBubble.Time.Start();
                                            AiBubble.Show();
                                        }
                                    };
                                    Dispatcher.Invoke(UIAction5);
                                    break;
                                case UIOperation.BubbleHide:
                                    // Multi Thread
                                    Action UIAction6 = () =>
                                    {
                                        if (AiBubble != null)
                                        {
                                            AiBubble.Time.Stop();
                                            AiBubble.Hide();
                                        }
                                    };
                                    Dispatcher.Invoke(UIAction6);
                                    break;
                                case UIOperation.ShowAIMessage:
                                    Action UIAction3 = () =>
                                    {
                                        // ShowAIMessage and GetAiAgentVisualResponse run the same
                                        // steps: mark the text as an agent message rather than a
                                        // visual one, and show Parameters as the reply.
                                        AIBubbleWindow.IsAIAgentMessage = true;
                                        AIBubbleWindow.IsAiVisualMessage = false;
                                        AiBubble.SetAgentResponseText(mess.Parameters);
                                    };
                                    Dispatcher.Invoke(UIAction3);

                                    break;
                                case UIOperation.ShowUserMessage:
                                    // The user's own words, as sent back by the agent, go into the
                                    // bubble's user text.
                                    Log.Information("[DisplayWidgetCenter::GetMessageFromIPCManager] ShowUserMessage UIContext: " + mess.UIContext.ToString());
                                    Action UIAction4 = () =>
                                    {
                                        AiBubble.SetAgentUserText(mess.Parameters);
                                    };
                                    Dispatcher.Invoke(UIAction4);
                                    break;
                                case UIOperation.GetAiAgentVisualResponse:
                                    Action UIAction7 = () =>
                                    {
                                        AIBubbleWindow.IsAIAgentMessage = true;
                                        AIBubbleWindow.IsAiVisualMessage = false;
                                        AiBubble.SetAgentResponseText(mess.Parameters);
                                    };
                                    Dispatcher.Invoke(UIAction7);
                                    break;
                            }
                        }
                        break;

                    case MessageType.MonitorCommand:
                        if (ipcMessageObject.Content is MonitorCommandMessage)
                        {
                            MonitorCommandMessage mess = ipcMessageObject.Content as MonitorCommandMessage;
                            Log.Information("[DisplayWidgetCenter::GetMessageFromIPCManager] Received MonitorCommand Type:"
                                + mess.MonitorCommandType.ToString() + " ,Name: " + mess.MonitorCommandName.ToString() + " ,Value " + mess.MonitorCommandValue + " ,Content: " + ipcMessageObject.Content.ToString());

                            // The enum text of the command name serves as the capability item key,
                            // both for parsing the value and for CallFromPage.
                            string capConfigName = mess.MonitorCommandName.ToString();
                            uint vcpValue = 0;
                            // Only a non-empty Set value is parsed. A Set with an empty value
                            // still goes out with 0, and a Get always sends 0.
                            if (mess.MonitorCommandValue != "" && mess.MonitorCommandType == MonitorCommandType.Set)
                            {
                                // One trailing period is cut before parsing: 50. becomes 50, while
                                // 50.. keeps one period.
                                if (mess.MonitorCommandValue.EndsWith("."))
                                {
                                    mess.MonitorCommandValue = mess.MonitorCommandValue.Substring(0, mess.MonitorCommandValue.Length - 1);
                                }
                                // Turns the text into the raw VCP number using the target model's
                                // capability config.
                                vcpValue = capabilityConfigManager.ParseStringValueToVCPUint(targetModelName, capConfigName, mess.MonitorCommandValue);
                            }

                            if (mess.MonitorCommandType == MonitorCommandType.Set)
                            {
                                Log.Information("[DisplayWidgetCenter::GetMessageFromIPCManager] SetVCP: " + capConfigName.ToString() + " to Value: " + mess.MonitorCommandValue.ToString());
                                AiBubble.SetAnalysisBallBehavior(AIBubbleWindow.AnalysisUIStatus.ScalarUp);
                                // Both paths show the ScalarUp animation first. The final argument
                                // is true on the Set path and false on the Get path.
                                mainWindow.CallFromPage(MainWindow.ControlBehavior.AiAdvisor, MainWindow.ControlBehavior.GameVisual,
                                (uint)targetMonitorHandle, vcpValue, targetModelName,
                                capConfigName, true);
                            }
                            else
                            {
                                Log.Information("[DisplayWidgetCenter::GetMessageFromIPCManager] GetVCP: " + (capConfigName));
                                AiBubble.SetAnalysisBallBehavior(AIBubbleWindow.AnalysisUIStatus.ScalarUp);
                                mainWindow.CallFromPage(MainWindow.ControlBehavior.AiAdvisor, MainWindow.ControlBehavior.GameVisual,
                               (uint)targetMonitorHandle, 0, targetModelName,
                               capConfigName, false);
                            }

                        }
                        break;
                }
            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::GetMessageFromIPCManager] Exception:" + e.Message);
            }
        }

        /// <summary>
        /// Runs the enable flow in order: package install or update, login, region, bubble, target
        /// monitor, IPC, then timer. Every early exit except a null bubble unchecks the box and
        /// clears UIsVoiceControlEnable, and unchecking raises AIAgent_Unchecked. As an async void
        /// handler it returns to WPF at its first await; later exceptions are still caught here.
        /// </summary>
        private async void AIAgent_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (isSmartVoiceControlExist == false)
                {
                    // True only when the user confirms and the package is on the CDN. By then the
                    // progress window is open and the running agent has been terminated.
                    bool isAnswerYes = await ShowWindowToAskDownload(true);
                    if (isAnswerYes == true)
                    {
                        Log.Information("[ColorCalibrationPage::AIAgent_Checked] VoiceControl not found, downloading...");
                        bool isDownloadFinish = await smartVoiceControlDownloader.DownloadSmartVoiceControl(false);

                        if (isDownloadFinish == true)
                        {
                            // Shows step 3 for two seconds, then closes the progress window.
                            svcWindow.SetStepGrid(3);
                            await Task.Delay(2000);
                            svcWindow.Close();
                            isSmartVoiceControlExist = true;

                        }
                        else
                        {
                            Log.Warning("[AiAdvisorPage::AIAgent_Checked] Smart Voice Control install failed.");
                            svcWindow.SetFailedMessage();
                            // Unchecking inside the Checked handler raises AIAgent_Unchecked,
                            // which stops IPC and resets the enable flags; the failure message
                            // stays in the progress window.
                            AIAgentCB.IsChecked = false;
                            UserVariables.UIsVoiceControlEnable = false;
                            return;
                        }
                    }
                    else
                    {
                        AIAgentCB.IsChecked = false;
                        UserVariables.UIsVoiceControlEnable = false;
                        return;
                    }
                }
                else if (isSmartVoiceControlExist == true && hasNewAppVersion == true)
                {
                    // Whatever the answer, and whether or not the update succeeds,
                    // hasNewAppVersion is cleared and enabling continues with the installed
                    // package, so this instance does not offer the update again.
                    bool isAnswerYes = await ShowWindowToAskDownload(false);
                    if (isAnswerYes == true)
                    {
                        Log.Information("[ColorCalibrationPage::AskforVoiceControlUpdate] Update VoiceControl");

                        bool isDownloadFinish = await smartVoiceControlDownloader.DownloadSmartVoiceControl(true);
                        if (isDownloadFinish == true)
                        {
                            svcWindow.SetStepGrid(3);
                            await Task.Delay(2000);
                            svcWindow.Close();
                        }
                        else
                        {
                            Log.Warning("[AiAdvisorPage::AIAgent_Checked] Smart Voice Control update failed.");
                            svcWindow.SetFailedMessage();
                        }
                    }
                    hasNewAppVersion = false;
                }

                if (AiBubble == null)
                    return;

                // Check User Login
                bool isLogin = CheckAndAskforLogin();
                // A failed or declined login leaves the agent off.
                if (isLogin == false)
                {
                    AIAgentCB.IsChecked = false;
                    UserVariables.UIsVoiceControlEnable = false;
                    return;
                }

                // In this region the feature stays off, and a window centred on the main window
                // shows a fixed message.
                if (MainWindow.IsLocatedChina == true)
                {
                    AIAgentCB.IsChecked = false;
                    UserVariables.UIsVoiceControlEnable = false;
                    CompleteWindow completeWindow = new CompleteWindow(false, false, "", mainWindow.Height, mainWindow.Width, "", "此地区不支援此功能");
                    completeWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    completeWindow.Owner = App.Current.MainWindow;
                    completeWindow.Show();
                    return;
                }

                // From here the agent counts as enabled, both in the bubble's shared flag and in
                // the saved user setting.
                AIBubbleWindow.IsAIAgentEnable = true;
                UserVariables.UIsVoiceControlEnable = true;

                // hide state move bubble to initel position
                if (AIBubbleWindow.IsAIVisualShow == false)
                {
                    // With the visual view hidden, the bubble is moved onto a visible screen,
                    // shown with its ShowUp animation, and both of its timers are started.
                    AiBubble.EnsureWindowInVisibleScreen();
                    AiBubble.Show();
                    AiBubble.SetAnalysisBallBehavior(AIBubbleWindow.AnalysisUIStatus.ShowUp);
                    AiBubble.Time.Start();
                    AiBubble.IdleTime.Start();
                }

                AiBubble.SetAIDialogTextEmpty();
                AiBubble.SetImageToInitial();

                // A target is chosen only when none is set, so a monitor picked by dragging the
                // bubble survives an uncheck and re-check; only SetReEnumDoneProcess clears it.
                if (targetModelName == "")
                {
                    // PresentMonitor supplies the handle, and the cleaned device name becomes the
                    // model used by later capability lookups.
                    targetMonitorHandle = MainWindow.PresentMonitor.ptr;
                    targetModelName = Utils.ExtractAndCleanString(DeviceStatus.DeviceName);
                    if (AIBubbleWindow.IsAIVisualShow == false)
                    {
                        // The default placement is used only on first target selection, and only
                        // while the visual is hidden.
                        InitialBubbleWindowPosition();
                    }
                }

                // If the agent is already marked enabled, it is only executed again. Otherwise it
                // is marked enabled and IPC is initialised unless that was already done.
                if (isAIAgentEnabled == true)
                {
                    // Execute AI Agent
                    aIAdvisorIPCManager.ExecuteAIAgent();
                }
                else
                {
                    //Initial Services
                    isAIAgentEnabled = true;
                    if (isIPCInitDone == false)
                    {
                        isIPCInitDone = true;
                        InitialIPCServices();
                    }
                }

                // The health check restarts an agent that stops answering; it may still run from
                // an uncheck while the visual showed.
                if (isHealthCheckTimerStart == false)
                {
                    // The first health check goes out on the first tick, ten seconds after this
                    // start.
                    healthCheckTimer.Start();
                    isHealthCheckTimerStart = true;
                }
            }
            catch (Exception exc)
            {
                Log.Error("[DisplayWidgetCenter] Exception:" + exc.Message);
            }
        }

        //Teminate Ai Agent
        private void AIAgent_Unchecked(object sender, RoutedEventArgs e)
        {
            // Runs whenever the box goes from checked to unchecked, including the unchecks made
            // inside AIAgent_Checked and SetReEnumDoneProcess.
            if (AiBubble == null)
                return;

            AIBubbleWindow.IsAIAgentEnable = false;
            UserVariables.UIsVoiceControlEnable = false;

            // Terminate Ai Agent
            aIAdvisorIPCManager.AIAgentTerminate();
            // Stop IPC Servicew
            aIAdvisorIPCManager.StopIPCServices();
            // Both flags go false so the next check takes the first-time path and initialises IPC
            // again.
            isAIAgentEnabled = false;
            isIPCInitDone = false;

            // While the visual view shows, the bubble is left as it is and the timer keeps
            // running; HealthCheck then only zeroes the counter, because isAIAgentEnabled is
            // false.
            if (AIBubbleWindow.IsAIVisualShow == false)
            {
                AiBubble.SetAIDialogTextEmpty();
                AiBubble.SetImageToInitial();
                AiBubble.SetAnalysisBallBehavior(AIBubbleWindow.AnalysisUIStatus.ProcessingEnd);
                healthCheckTimer.Stop();
                isAIAgentInitDone = false;
                isHealthCheckTimerStart = false;
            }
        }

        // User Login
        private bool CheckAndAskforLogin()
        {
            // An empty LoginUser means nobody is signed in. MainWindow's login flow is then
            // offered, and its result decides.
            if (_loginUser.LoginUser == "")  // No user login
            {
                Log.Information("[DisplayWidgetCenter::CheckIsUserLogin] Suggest User to login");

                if (mainWindow.UserLoginProcess() == true)
                {
                    return true;
                }
                return false;
            }
            return true;
        }

        private async Task<bool> ShowWindowToAskDownload(bool isNewInstall)
        {
            // Title and message come from the language dictionary, using the install or update
            // keys by isNewInstall; the OK button gets the localized Confirm text.
            String settingString = null;
            String settingString1 = null;

            if (isNewInstall == true)
            {
                settingString = DeviceStatus.DeviceLanguageDictionary["InstallSmartVoiceControl_String"] as String;
                settingString1 = DeviceStatus.DeviceLanguageDictionary["InstallSmartVoiceControlMessage_String"] as String;
            }
            else
            {
                settingString = DeviceStatus.DeviceLanguageDictionary["UpdateAiEngine_String"] as String;
                settingString1 = DeviceStatus.DeviceLanguageDictionary["UpdateSmartVoiceControlMessage_String"] as String;
            }

            String String3 = DeviceStatus.DeviceLanguageDictionary["Confirm_String"] as String;

            OkCancelWindow ShowDownloadWin = new OkCancelWindow(mainWindow.Height, mainWindow.Width, OkCancelWindow.WindowId.ApplyWarning,
                settingString, settingString1, false)
            {
                ButtonOk = { Content = String3 }
            };
            // ShowDialog blocks until the dialog closes, before this method reaches any await.
            ShowDownloadWin.ShowDialog();
            // Only OK proceeds to the download path. Any other result returns false.
            if (ShowDownloadWin.Result == OkCancelWindow.ButtonId.OK)
            {
                // The progress window opens before the CDN check. On success it shows step 2 and
                // the agent is terminated ahead of the download; otherwise it stays open at step
                // 1.
                ShowEngineWindow();
                bool isFileExist = await smartVoiceControlDownloader.IsCDNSmartVoiceControlExist();

                if (isFileExist == true)
                {
                    if (svcWindow != null)
                    {
                        svcWindow.SetStepGrid(2);
                    }
                    aIAdvisorIPCManager.AIAgentTerminate();
                    return true;
                }
                else
                {
                    if (svcWindow != null)
                    {
                        svcWindow.SetStepGrid(1);
                    }
                    return false;
                }
            }
            return false;
        }

        private void ShowEngineWindow()
        {
            try
            {
                // The window is non-modal and owned by the application's main window, so the
                // awaits in AIAgent_Checked keep running while it shows. A failure while creating
                // or showing it is swallowed, and svcWindow keeps whatever it held before.
                svcWindow = new EngineUpdateWindow(mainWindow.Height, mainWindow.Width, DeviceInfoWindow.DownloadType.SmartVoiceControlUpdate, null);
                svcWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                svcWindow.Owner = App.Current.MainWindow;
                svcWindow.Show();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Both progress methods forward to the window only while one exists; before the first
        /// prompt they do nothing.
        /// </summary>
        public void SyncProgressBarMaxValue(double value)
        {
            if (svcWindow == null)
                return;
            svcWindow.SyncProgressBarMaxValue(value);
        }

        public void UpdateProgressBarUI(long progressBarValue)
        {
            if (svcWindow == null)
                return;
            svcWindow.UpdateProgressBarUI(progressBarValue);
        }

        /// <summary>
        /// Builds 29 entries: the localized Auto at index 0, then 28 native names in the order of
        /// supportedLanguages, so entry i matches case i in
        /// CheckUserSelectLanguageAndExecuteAction. The index is read before ItemsSource is
        /// replaced and then reapplied; -1, the state before the first build, becomes 0 (Auto).
        /// </summary>
        private void SetComboBoxLanguage()
        {
            IList<string> languageCB = new List<string>();
            var index = LanguageCombo.SelectedIndex;
            string settingString = null;
            languageCB.Clear();
            settingString = DeviceStatus.DeviceLanguageDictionary["Auto_String"] as string;
            languageCB.Add(settingString);
            languageCB.Add("Čeština - Česko");
            languageCB.Add("Deutsch - Deutschland");
            languageCB.Add("English - United Kingdom");
            languageCB.Add("English - India");
            languageCB.Add("English - United States");
            languageCB.Add("Español - España");
            languageCB.Add("Español - México");
            languageCB.Add("فارسی - ایران");
            languageCB.Add("Français - France");
            languageCB.Add("हिन्दी - भारत");
            languageCB.Add("Hrvatski - Hrvatska");
            languageCB.Add("Magyar - Magyarország");
            languageCB.Add("Bahasa Indonesia - Indonesia");
            languageCB.Add("Italiano - Italia");
            languageCB.Add("日語 - 日本");
            languageCB.Add("한국인 - 한국");
            languageCB.Add("Nederlands - Nederland");
            languageCB.Add("Polski - Polska");
            languageCB.Add("Português - Brasil");
            languageCB.Add("Português - Portugal");
            languageCB.Add("Română - România");
            languageCB.Add("Русский - Россия");
            languageCB.Add("ไทย - ประเทศไทย");
            languageCB.Add("Türkçe - Türkiye");
            languageCB.Add("Українська - Україна");
            languageCB.Add("Tiếng Việt - Việt Nam");
            languageCB.Add("中文 - 简体中文");
            languageCB.Add("中文 - 繁體中文");

            LanguageCombo.ItemsSource = languageCB;
            if (index == -1)
                index = 0;
            LanguageCombo.SelectedIndex = index;
        }
        private void Language_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignored while isPageInitDone is false, so only user changes and the index restore in
            // PagePreNavigate send a locale.
            if (!isPageInitDone)
                return;
            CheckUserSelectLanguageAndExecuteAction();
        }

        /// <summary>
        /// Maps the selected index to a locale code: 0 gives the literal Auto, 1 to 28 follow
        /// supportedLanguages, and 15, for example, gives ja-JP. Any other index leaves VoiceType
        /// unchanged, yet the index is still saved and a locale sent. Called from the selection
        /// handler and on the agent's first Ready.
        /// </summary>
        private void CheckUserSelectLanguageAndExecuteAction()
        {
            switch (LanguageCombo.SelectedIndex)
            {
                // Auto
                case 0:
                    VoiceType = "Auto";
                    break;
                // cs-cz
                case 1:
                    VoiceType = "cs-CZ";
                    break;
                // de-de
                case 2:
                    VoiceType = "de-DE";
                    break;
                // en-GB
                case 3:
                    VoiceType = "en-GB";
                    break;
                // en-IN
                case 4:
                    VoiceType = "en-IN";
                    break;
                // en-us
                case 5:
                    VoiceType = "en-US";
                    break;
                // es-ES
                case 6:
                    VoiceType = "es-ES";
                    break;
                // es-MX
                case 7:
                    VoiceType = "es-MX";
                    break;
                // fa-IR
                case 8:
                    VoiceType = "fa-IR";
                    break;
                // fr-FR
                case 9:
                    VoiceType = "fr-FR";
                    break;
                // hi-IN
                case 10:
                    VoiceType = "hi-IN";
                    break;
                // hr-HR
                case 11:
                    VoiceType = "hr-HR";
                    break;
                // hu-HU
                case 12:
                    VoiceType = "hu-HU";
                    break;
                // id-ID
                case 13:
                    VoiceType = "id-ID";
                    break;
                // it-IT
                case 14:
                    VoiceType = "it-IT";
                    break;
                // ja-JP
                case 15:
                    VoiceType = "ja-JP";
                    break;
                // ko-KR
                case 16:
                    VoiceType = "ko-KR";
                    break;
                // nl-NL
                case 17:
                    VoiceType = "nl-NL";
                    break;
                // pl-PL
                case 18:
                    VoiceType = "pl-PL";
                    break;
                // pt-BR
                case 19:
                    VoiceType = "pt-BR";
                    break;
                // pt-PT
                case 20:
                    VoiceType = "pt-PT";
                    break;
                // ro-RO
                case 21:
                    VoiceType = "ro-RO";
                    break;
                // ru-RU
                case 22:
                    VoiceType = "ru-RU";
                    break;
                // th-TH
                case 23:
                    VoiceType = "th-TH";
                    break;
                // tr-TR
                case 24:
                    VoiceType = "tr-TR";
                    break;
                // uk-UA
                case 25:
                    VoiceType = "uk-UA";
                    break;
                // vi-VN
                case 26:
                    VoiceType = "vi-VN";
                    break;
                // zh-CN
                case 27:
                    VoiceType = "zh-CN";
                    break;
                // zh-TW
                case 28:
                    VoiceType = "zh-TW";
                    break;
            }
            Log.Information("[DisplayWidgetCenter::CheckUserSelectLanguageAndExecuteAction] Select Lang: " + VoiceType);
            UserVariables.UAiAgentLanguageIndex = LanguageCombo.SelectedIndex;
            SendLanguageUserConfigToIPC(UserConfigName.Locale, VoiceType);
        }

        /// <summary>
        /// Acts only while Auto is selected. It takes the UI culture name, such as fr-FR, and
        /// forwards it only on an exact match in supportedLanguages, so fr-CA or a neutral fr sends
        /// nothing.
        /// </summary>
        private void CheckSystemCurrentLanguageAndExecuteAction()
        {

            // Check UI had been set to auto. 
            if (LanguageCombo.SelectedIndex != 0)
                return;

            // Get something like "zh-TW" "en-US" "fr-FR"
            string sysLang = CultureInfo.CurrentUICulture.Name;

            //  Set Voice Typr in AI Agent
            if (supportedLanguages.Contains(sysLang))
            {
                SetAgentLanguageAuto(sysLang);
            }

        }

        /// <summary>
        /// Every supported code maps to itself and anything else to en-US, though the shown caller
        /// passes only supported codes. It declares a local VoiceType, so the page's VoiceType
        /// field is left unchanged and only the Locale message carries the code.
        /// </summary>
        private void SetAgentLanguageAuto(string lang)
        {
            string VoiceType = "en-US"; // Default 

            switch (lang)
            {
                case "cs-CZ": VoiceType = "cs-CZ"; break;
                case "de-DE": VoiceType = "de-DE"; break;
                case "en-GB": VoiceType = "en-GB"; break;
                case "en-IN": VoiceType = "en-IN"; break;
                case "en-US": VoiceType = "en-US"; break;
                case "es-ES": VoiceType = "es-ES"; break;
                case "es-MX": VoiceType = "es-MX"; break;
                case "fa-IR": VoiceType = "fa-IR"; break;
                case "fr-FR": VoiceType = "fr-FR"; break;
                case "hi-IN": VoiceType = "hi-IN"; break;
                case "hr-HR": VoiceType = "hr-HR"; break;
                case "hu-HU": VoiceType = "hu-HU"; break;
                case "id-ID": VoiceType = "id-ID"; break;
                case "it-IT": VoiceType = "it-IT"; break;
                case "ja-JP": VoiceType = "ja-JP"; break;
                case "ko-KR": VoiceType = "ko-KR"; break;
                case "nl-NL": VoiceType = "nl-NL"; break;
                case "pl-PL": VoiceType = "pl-PL"; break;
                case "pt-BR": VoiceType = "pt-BR"; break;
                case "pt-PT": VoiceType = "pt-PT"; break;
                case "ro-RO": VoiceType = "ro-RO"; break;
                case "ru-RU": VoiceType = "ru-RU"; break;
                case "th-TH": VoiceType = "th-TH"; break;
                case "tr-TR": VoiceType = "tr-TR"; break;
                case "uk-UA": VoiceType = "uk-UA"; break;
                case "vi-VN": VoiceType = "vi-VN"; break;
                case "zh-CN": VoiceType = "zh-CN"; break;
                case "zh-TW": VoiceType = "zh-TW"; break;
                default: VoiceType = "en-US"; break; // Fallback
            }

            Log.Information("[DisplayWidgetCenter::SetAgentLanguageAuto] Auto Lang: " + VoiceType);
            SendLanguageUserConfigToIPC(UserConfigName.Locale, VoiceType);
        }
    }

}
