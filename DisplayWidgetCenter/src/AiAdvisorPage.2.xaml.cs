/*
 * Drives the voice-controlled AI agent page. Enabling the agent is gated on the speech engine
 * being installed or updated, on login and on region. Once enabled, the page shows the shared
 * bubble window, starts a 10 s health-check timer and starts the agent over IPC through
 * AIAdvisorIPCManager. Agent messages arrive in GetMessageFromIPCManager, which answers config
 * requests, keeps the watchdog counter alive, drives the bubble's UI state and turns monitor
 * commands into set or get VCP calls on the main window. The Return methods send those VCP
 * outcomes back as MonitorRtnResult or MonitorRtnError command messages. The target model name and
 * monitor handle, the init flags and the selected voice language are shared across these paths,
 * and the combo index order must match both the language switch and supportedLanguages.
 */
using DisplayIpc;
using DisplayWidgetCenter.AIGameVisual;
using H.Pipes.Args;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Interaction logic for AIAdvisorPage.xaml
    /// </summary>
    public partial class AiAdvisorPage : BasePage
    {
        /// <summary>
        /// Cleared while the language combo is being filled or refilled, so
        /// Language_SelectionChanged ignores the selection changes that refilling causes; set back
        /// to true as soon as each fill ends.
        /// </summary>
        private bool isPageInitDone;
        /// <summary>
        /// Set once the first enable has called InitialIPCServices, so the IPC setup is not
        /// repeated on later enables.
        /// </summary>
        private bool isIPCInitDone;
        /// <summary>
        /// Set true by the first successful enable in AIAgent_Checked. While it is true,
        /// HealthCheck counts ticks, and later enables go through ExecuteAIAgent instead of
        /// initializing IPC.
        /// </summary>
        private bool isAIAgentEnabled;
        /// <summary>
        /// Marks that the agent has reported Ready. ResetAIAgent and unchecking clear it, so the
        /// next Ready message re-sends the language selection.
        /// </summary>
        private bool isAIAgentInitDone;
        /// <summary>
        /// Mirrors whether healthCheckTimer is running, so AIAgent_Checked starts it and zeroes the
        /// counter only when it was stopped.
        /// </summary>
        private bool isHealthCheckTimerStart;
        /// <summary>
        /// Model name of the monitor the agent acts on. Empty means no target is chosen yet, in
        /// which case AIAgent_Checked takes it from DeviceStatus.DeviceName. It keys capability
        /// lookups and VCP value parsing.
        /// </summary>
        private string targetModelName = "";
        /// <summary>
        /// Handle of the target monitor, set together with targetModelName and passed, cast to
        /// uint, to MainWindow.CallFromPage for VCP commands.
        /// </summary>
        private IntPtr targetMonitorHandle = IntPtr.Zero;
        /// <summary>
        /// Number of health-check ticks since the agent last answered OK; reaching 2 means a whole
        /// interval passed with no answer and triggers a restart.
        /// </summary>
        private uint healthCheckTimeout;
        private MainWindow mainWindow;
        private AIAdvisorIPCManager aIAdvisorIPCManager = new AIAdvisorIPCManager();
        private CapabilityConfigManager capabilityConfigManager = new CapabilityConfigManager();
        /// <summary>
        /// A DispatcherTimer ticks on its dispatcher's thread, so HealthCheck runs on the UI thread
        /// and shares the page's fields without locking.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer healthCheckTimer = new System.Windows.Threading.DispatcherTimer();
        /// <summary>
        /// Replaced by SyncLoginUser. An empty LoginUser triggers the login prompt, and its Ticket
        /// answers the agent's ticket request.
        /// </summary>
        private BriveriaUser _loginUser = new BriveriaUser();
        /// <summary>
        /// Shared bubble window owned by MainWindow; the constructor subscribes to its input events
        /// and CloseWindow closes it.
        /// </summary>
        private AIBubbleWindow AiBubble;
        /// <summary>
        /// Makes CheckVoiceControlStatus probe the local engine only on the first navigation to
        /// this page.
        /// </summary>
        bool isFirstTimeCheck = true;
        private SmartVoiceControlDownloader smartVoiceControlDownloader;
        private EngineUpdateWindow svcWindow;
        /// <summary>
        /// Static, so an update prompt answered on one page instance is not repeated by another.
        /// AIAgent_Checked clears it after prompting, whether or not the update was accepted.
        /// </summary>
        private static bool hasNewAppVersion = false;
        private bool isSmartVoiceControlExist;
        /// <summary>
        /// Language code last chosen in the combo, sent when the agent asks for the language. It
        /// stays en-US until a selection is processed, and the first combo entry sets it to the
        /// literal Auto.
        /// </summary>
        private string VoiceType = "en-US";
        /// <summary>
        /// Holds the same codes in the same order as combo entries 1 to 14.
        /// CheckSystemCurrentLanguageAndExecuteAction uses it to accept only an exact UI-culture
        /// match.
        /// </summary>
        private readonly List<string> supportedLanguages = new List<string>(){"de-DE", "en-GB", "en-IN", "en-US", "es-ES", "es-MX", "fr-FR", "hi-IN", "it-IT", "ja-JP", "ko-KR", "pt-BR", "zh-CN", "zh-TW"};

        /// <summary>
        /// Wires the page to the main window's shared bubble window and configures the health-check
        /// timer without starting it. isPageInitDone stays false while the combo is first filled,
        /// so that fill sends no language config.
        /// </summary>
        public AiAdvisorPage(MainWindow mainWin)
        {
            this.InitializeComponent();
            mainWindow = mainWin;
            smartVoiceControlDownloader = new SmartVoiceControlDownloader(this);
            // Reset Page Init Status
            isPageInitDone = false;
            AiBubble = mainWindow.AIBubbleWindowInstance;
            // Bubble input feeds the agent: typed text, the monitor the bubble is released on, and
            // the record button.
            AiBubble.EnterPressed+=AiBubbleWidowOnEnterPressed;
            AiBubble.MouseReleased += AiBubble_MouseReleased;
            AiBubble.ButtonClicked += AiBubble_OnButtonClicked;
            // Process All AIAgent status
            HealthCheckProcedure();
            SetComboBoxLanguage();
            isPageInitDone = true;
        }

        /// <summary>
        /// Called before the page is shown. The saved language index is applied while
        /// isPageInitDone is still true, so a changed index reaches Language_SelectionChanged and
        /// is sent. The refill that follows runs with the flag false and keeps that index. Finally
        /// the checkbox follows the saved voice-control setting, which raises its Checked or
        /// Unchecked event when the value changes.
        /// </summary>
        public void PagePreNavigate()
        {
            CheckVoiceControlStatus();
            // Language
            LanguageCombo.SelectedIndex = UserVariables.UAiAgentLanguageIndex;
            SetLanguageFontWeight();
            isPageInitDone = false;
            SetComboBoxLanguage();
            isPageInitDone = true;
            AIAgentCB.IsChecked = UserVariables.UIsVoiceControlEnable ? true : false;
        }

        /// <summary>
        /// Keeps the reference passed in; SendUserConfigToIPC, SendLanguageUserConfigToIPC and
        /// CheckAndAskforLogin read it.
        /// </summary>
        public void SyncLoginUser(BriveriaUser loginUser)
        {
            _loginUser = loginUser;
        }

        /// <summary>
        /// Only turns the checkbox on when the saved setting is enabled; it never unchecks it. It
        /// does nothing until CheckVoiceControlStatus has found the engine. Dispatcher.Invoke lets
        /// callers on other threads use it.
        /// </summary>
        public void GetSetVoiceControlByUserSettings()
        {
            if (!isSmartVoiceControlExist)
            {
                return;
            }
            Action action = () => {
                if (UserVariables.UIsVoiceControlEnable)
                {
                    if (AIAgentCB.IsChecked == false)
                    {
                        AIAgentCB.IsChecked = true;
                    }
                }
            };
            this.Dispatcher.Invoke(action);
        }

        /// <summary>
        /// Probes the local engine once per page instance. Only when the engine exists does it ask
        /// the downloader for the version result, which is kept in hasNewAppVersion for the next
        /// enable.
        /// </summary>
        private void CheckVoiceControlStatus()
        {
            if (!isFirstTimeCheck)
            {
                return;
            }
            isFirstTimeCheck = false;
            isSmartVoiceControlExist = smartVoiceControlDownloader.IsLocalSmartVoiceControlExist();
            if (isSmartVoiceControlExist)
            {
                hasNewAppVersion = smartVoiceControlDownloader.GetXmlSmartVoiceControlVersion();
            }
        }

        /// <summary>
        /// Only sets the 10 s interval and attaches the handler. Starting and stopping happen in
        /// AIAgent_Checked, ResetAIAgent, SetReEnumWaitProcess, CloseWindow and AIAgent_Unchecked.
        /// </summary>
        private void HealthCheckProcedure()
        {
            healthCheckTimer.Interval = TimeSpan.FromSeconds(10);
            healthCheckTimer.Tick += HealthCheck;
        }

        /// <summary>
        /// While the agent is disabled, the tick just holds the counter at zero. Otherwise each
        /// tick raises the counter, and an OK response in GetMessageFromIPCManager zeroes it.
        /// Example: tick 1 makes it 1 and sends a health check. If OK arrives it drops to 0 and
        /// tick 2 repeats that; with no OK, tick 2 makes it 2 and the agent is restarted.
        /// </summary>
        private void HealthCheck(object sender, EventArgs e)
        {
            if (isAIAgentEnabled == false)
            {
                healthCheckTimeout = 0;
                return;
            }
            healthCheckTimeout++;
            if (healthCheckTimeout < 2)
            {
                SendHealthCheckEvent("");
                return;
            }
            ResetAIAgent();
        }

        /// <summary>
        /// Restarts the agent through the IPC manager with the timer paused and the counter zeroed,
        /// then starts the timer again. Clearing isAIAgentInitDone lets the agent's next Ready
        /// message re-apply the language.
        /// </summary>
        private void ResetAIAgent()
        {
            Serilog.Log.Information("[DisplayWidgetCenter::HealthCheck] Reset AI Agent !");
            healthCheckTimeout = 0;
            isAIAgentInitDone = false;
            healthCheckTimer.Stop();
            aIAdvisorIPCManager.RestartAIAgent();
            healthCheckTimer.Start();
            isHealthCheckTimerStart = true;
        }

        /// <summary>
        /// Places the bubble at 70% of the screen width and two thirds of its height, offset by the
        /// screen origin. Example: a 1920x1080 screen at 0,0 gives x = (int)(1920 * 3.5 / 5) = 1344
        /// and y = 1080 * 2 / 3 = 720 by integer division.
        /// </summary>
        private void InitialBubbleWindowPosition()
        {
            int x = DisplayVariables.ScreenInfo.Bounds.X + (int)(DisplayVariables.ScreenInfo.Bounds.Width * 3.5 / 5);
            int y = DisplayVariables.ScreenInfo.Bounds.Y + (DisplayVariables.ScreenInfo.Bounds.Height * 2 / 3);
            AiBubble.SetWindowPositionToTargetMonitor(targetModelName, x, y);
        }

        public void SetLanguageAndStringUI()
        {
            SetLanguageDictionary();
        }

        /// <summary>
        /// Only the combo's colors change, and the background is white in all three themes. Any
        /// other theme leaves the colors as they were.
        /// </summary>
        public void SetThemeStyle()
        {
            if (DeviceStatus.DeviceTheme == ThemeStyle.BlackWhite)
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
            // Language code 13 gets the heavier weight on the switch label; every other code gets
            // Medium.
            if (DeviceStatus.DeviceLanguageCode == 13)
            {
                AIAgentSwitch.FontWeight = FontWeights.Heavy;
            }
            else
            {
                AIAgentSwitch.FontWeight = FontWeights.Medium;
            }
        }

        /// <summary>
        /// Called when devices start re-enumerating. It pauses the watchdog so the agent is not
        /// restarted meanwhile, and tells the agent the device changed. The timer stays stopped
        /// until AIAgent_Checked or ResetAIAgent starts it again.
        /// </summary>
        public void SetReEnumWaitProcess()
        {
            healthCheckTimeout = 0;
            healthCheckTimer.Stop();
            isHealthCheckTimerStart = false;
            SendGeneralDeviceChangedEvent("");
        }

        /// <summary>
        /// After re-enumeration, a recognized product line clears the target model so the next
        /// enable takes it from the new DeviceStatus, and unchecks the agent on the UI thread.
        /// ProductLine.NONE leaves the target and the checkbox as they were.
        /// </summary>
        public void SetReEnumDoneProcess()
        {
            Serilog.Log.Information("[DisplayWidgetCenter::SetReEnumDoneProcess] DeviceName: " + DeviceStatus.DeviceName);
            ProductLine productLine = Utils.GetProductLine(DeviceStatus.DeviceName);
            if (productLine != ProductLine.NONE)
            {
                targetModelName = "";
                Action action = () => {
                    AIAgentCB.IsChecked = false;
                };
                this.Dispatcher.Invoke(action);
            }
        }

        /// <summary>
        /// The bubble reports a model name and handle on mouse release. They become the new target,
        /// and that target's capability config is sent to the agent at once.
        /// </summary>
        private void AiBubble_MouseReleased(string modelName, IntPtr ptr)
        {
            targetModelName = modelName;
            targetMonitorHandle = ptr;
            SendMonitorConfigToIPC();
        }

        /// <summary>
        /// Typed text goes to the agent as a user message, and the shared processing flag is
        /// raised.
        /// </summary>
        private void AiBubbleWidowOnEnterPressed(string text)
        {
            SendUserMessageToIPC(text);
            AIBubbleWindow.IsAIAgentProcessing = true;
        }

        /// <summary>
        /// True sends a start-recording event. False sends a stop-recording event, which also
        /// raises the processing flag.
        /// </summary>
        public void AiBubble_OnButtonClicked(bool isStart)
        {
            if(isStart)
            {
                SendGeneralStartRecordingEvent("");
                return;
            }
            SendGeneralStopRecordingEvent("");
        }

        /// <summary>
        /// First-time IPC setup, reached from AIAgent_Checked behind isIPCInitDone. The manager
        /// receives this page so it can call back into it.
        /// </summary>
        public void InitialIPCServices()
        {
            aIAdvisorIPCManager.InitialAIAgent(this);
        }

        /// <summary>
        /// Tells the manager to close the agent and stops the watchdog so it cannot restart the
        /// agent. It then closes the shared bubble if one is present.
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
        /// Converts a raw VCP reading into the model-specific string value the agent uses, then
        /// returns it under the same item name.
        /// </summary>
        public void ReturnGetVCPResult(uint current, uint max, string item)
        {
            MonitorCommandType type = MonitorCommandType.MonitorRtnResult;
            string value = capabilityConfigManager.ParseVCPUintToStringValue(targetModelName, item, current, max);
            SendCommandMessageToIPC(type, value, item);
        }

        /// <summary>
        /// Error code 1 maps to notsupport and 2 maps to vcperror; any other code sends no message.
        /// </summary>
        public void ReturnGetVCPError(uint erroeCode, string item)
        {
            MonitorCommandType type = MonitorCommandType.MonitorRtnError;
            if (erroeCode == 1)
            {
                SendCommandMessageToIPC(type, "notsupport", item);
            }
            else if (erroeCode == 2)
            {
                SendCommandMessageToIPC(type, "vcperror", item);
            }
        }

        /// <summary>
        /// A successful set reports the fixed value success for the item.
        /// </summary>
        public void ReturnSetVCPSuccess(string item)
        {
            MonitorCommandType type = MonitorCommandType.MonitorRtnResult;
            SendCommandMessageToIPC(type, "success", item);
        }

        /// <summary>
        /// Uses the same code mapping as ReturnGetVCPError, for failed sets.
        /// </summary>
        public void ReturnSetVCPError(uint erroeCode, string item)
        {
            MonitorCommandType type = MonitorCommandType.MonitorRtnError;
            if (erroeCode == 1)
            {
                SendCommandMessageToIPC(type, "notsupport", item);
            }
            else if (erroeCode == 2)
            {
                SendCommandMessageToIPC(type, "vcperror", item);
            }
        }

        /// <summary>
        /// Each of these wrappers fixes the event type and name and passes data unchanged through
        /// SendEventToIPC.
        /// </summary>
        public void SendGeneralDeviceChangedEvent(string data)
        {
            SendEventToIPC(EventMessageType.General, EventName.DeviceChanged, data);
        }

        public void SendGeneralStartRecordingEvent(string data)
        {
            SendEventToIPC(EventMessageType.General, EventName.StartRecording, data);
        }

        public void SendGeneralStopRecordingEvent(string data)
        {
            SendEventToIPC(EventMessageType.General, EventName.StopRecording, data);
            // Besides sending the event, raises the shared processing flag, as typed input in
            // AiBubbleWidowOnEnterPressed does.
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
            SendEventToIPC(EventMessageType.Error, EventName.InternalError, data);
        }

        /// <summary>
        /// Sent on each watchdog tick while the counter is below 2; the agent's Response AIAgent OK
        /// reply zeroes the counter.
        /// </summary>
        public void SendHealthCheckEvent(string data)
        {
            SendEventToIPC(EventMessageType.HealthCheck, EventName.AIAgent, data);
        }

        public void SendStopAIAgentEvent(string data)
        {
            SendEventToIPC(EventMessageType.General, EventName.StopAIAgent, data);
        }

        /// <summary>
        /// Looks up the capability config string for the current target model and sends it, by
        /// default to AIAgent.
        /// </summary>
        private void SendMonitorConfigToIPC(string receiver = "AIAgent")
        {
            Serilog.Log.Information("[DisplayWidgetCenter::SendMonitorConfigToIPC] ModelName: " + targetModelName + " Handle: " + targetMonitorHandle.ToString());
            string capConfString = CapabilityConfigManager.GetCapConfigStringByModelName(targetModelName);
            aIAdvisorIPCManager.SendMonitorConfig(capConfString, receiver);
        }

        /// <summary>
        /// Answers the agent's ticket request with the login user's Ticket, or with an empty string
        /// when no user object is set.
        /// </summary>
        private void SendUserConfigToIPC(UserConfigName configName, string value, string receiver)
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

        /// <summary>
        /// Sends a language code only when a user object is set; with _loginUser null the request
        /// is dropped.
        /// </summary>
        private void SendLanguageUserConfigToIPC(UserConfigName configName, string lang)
        {
            if (_loginUser != null)
            {
                aIAdvisorIPCManager.SendUserConfig(configName, lang);
            }
        }

        /// <summary>
        /// Applies the same null check as the language sender, with the config name chosen by the
        /// caller.
        /// </summary>
        private void SendOSDConfigToIPC(UserConfigName configName, string lang)
        {
            if (_loginUser != null)
            {
                aIAdvisorIPCManager.SendUserConfig(configName, lang);
            }
        }

        private void SendUserMessageToIPC(string messsage, string receiver = "AIAgent")
        {
            aIAdvisorIPCManager.SendUserMessage(messsage, receiver);
        }

        private void SendEventToIPC(EventMessageType type, EventName name, string data)
        {
            aIAdvisorIPCManager.SendEvent(type, name, data);
        }

        private void SendCommandMessageToIPC(MonitorCommandType type, string value, string item)
        {
            aIAdvisorIPCManager.SendCommandMessage(type, value, item);
        }

        /// <summary>
        /// Dispatches agent messages with one case per MessageType. Contents are matched by type
        /// pattern, so a payload of the wrong type is skipped. Work that touches bubble visibility
        /// or text goes through Dispatcher.Invoke. Any exception is logged and swallowed, so one
        /// bad message does not stop later ones.
        /// </summary>
        public void GetMessageFromIPCManager(IPCMessage ipcMessageObject)
        {
            try
            {
                switch (ipcMessageObject.MessageType)
                {
                    case MessageType.UserConfig:
                        if (ipcMessageObject.Content is UserConfigMessage userConfigMessage)
                        {
                            Serilog.Log.Information($"[DisplayWidgetLite::GetMessageFromIPCManager] UserConfig Name: {userConfigMessage.UserConfigName} ,Value: {userConfigMessage.UserConfigValue}");
                            // Only Get requests are answered: Ticket with the login ticket, and
                            // Language with the current VoiceType.
                            if (userConfigMessage.UserConfigMessageType == UserConfigMessageType.Get && userConfigMessage.UserConfigName == UserConfigName.Ticket)
                            {
                                SendUserConfigToIPC(UserConfigName.Ticket, "", ipcMessageObject.Sender);
                            }
                            else if (userConfigMessage.UserConfigMessageType == UserConfigMessageType.Get && userConfigMessage.UserConfigName == UserConfigName.Language)
                            {
                                SendLanguageUserConfigToIPC(UserConfigName.Language, VoiceType);
                            }
                        }
                        break;
                    case MessageType.MonitorConfig:
                        if (ipcMessageObject.Content is MonitorConfigMessage monitorConfigMessage)
                        {
                            Serilog.Log.Information($"[DisplayWidgetLite::GetMessageFromIPCManager] MonitorConfigMessage type: {monitorConfigMessage.CommandType.ToString()}");
                            // When the agent asks for the config, it receives the current target's
                            // capabilities.
                            if (monitorConfigMessage.CommandType == MonitorConfigMessageType.SendConfigToFunction)
                            {
                                SendMonitorConfigToIPC();
                            }
                        }
                        break;
                    case MessageType.UserMessage:
                        if (ipcMessageObject.Content is UserMessage userMessage)
                        {
                            Serilog.Log.Information($"[DisplayWidgetLite::GetMessageFromIPCManager] UserMessage: {userMessage.Message}");
                        }
                        break;
                    case MessageType.Event:
                        if (ipcMessageObject.Content is EventMessage eventMessage)
                        {
                            Serilog.Log.Information($"[DisplayWidgetLite::GetMessageFromIPCManager] EventMessage Type: {eventMessage.EventType} ,Data: {eventMessage.EventData} ,Content {ipcMessageObject.Content?.ToString()}");
                            // A reply to a health check resets the watchdog counter, so the next
                            // tick sends another check instead of restarting.
                            if (eventMessage.EventType == EventMessageType.Response && eventMessage.EventName == EventName.AIAgent && eventMessage.EventData == "OK")
                            {
                                healthCheckTimeout = 0;
                            }
                            // On the first Ready after start or reset, marks init done and
                            // re-sends the selected language on the UI thread, because that reads
                            // the combo. Later Ready messages are ignored until isAIAgentInitDone
                            // is cleared again.
                            if (eventMessage.EventType == EventMessageType.HealthCheck && eventMessage.EventName == EventName.AIAgent && eventMessage.EventData == "Ready" && isAIAgentInitDone == false)
                            {
                                isAIAgentInitDone = true;
                                Action action = () => {
                                    CheckUserSelectLanguageAndExecuteAction();
                                };
                                this.Dispatcher.Invoke(action);
                            }
                            // When the agent confirms the stop, the bubble ends its recording UI
                            // and the processing flag is raised.
                            if (eventMessage.EventType == EventMessageType.Response && eventMessage.EventName == EventName.StopRecording)
                            {
                                AiBubble.StopRecordingProcess();
                                AIBubbleWindow.IsAIAgentProcessing = true;
                            }
                        }
                        break;
                    case MessageType.UIOperation:
                        {
                            BaseMessage messageBody = ipcMessageObject.Content;

                            if (messageBody is UIOperationMessage uiOperationMessage)
                            {
                                Serilog.Log.Information($"[DisplayWidgetLite::GetMessageFromIPCManager] UIOperationMessage Operation: {uiOperationMessage.UIOperation.ToString()} ,Content: {ipcMessageObject.Content.ToString()}");
                                // Activate, SleepMode and Breath map to ball animation states.
                                // Show and Hide also start or stop the bubble's Time timer.
                                // ShowResult and ShowWarnMessage both put the text in the agent
                                // response area with the agent-message flags set, while
                                // ShowDialogMessage puts it in the user text area.
                                switch (uiOperationMessage.UIOperation)
                                {
                                    case UIOperation.Activate:
                                        AiBubble.SetAnalysisBallBehavior(AIBubbleWindow.AnalysisUIStatus.Activate, 0);
                                        break;

                                    case UIOperation.SleepMode:
                                        AiBubble.SetAnalysisBallBehavior(AIBubbleWindow.AnalysisUIStatus.Idle, 0);
                                        break;

                                    case UIOperation.Breath:
                                        AiBubble.SetAnalysisBallBehavior(AIBubbleWindow.AnalysisUIStatus.Listening, 0);
                                        break;

                                    case UIOperation.Show:
                                        Action showAction = () => {
                                            if (AiBubble != null)
                                            {
                                                AiBubble.Time.Start();
                                                AiBubble.Show();
                                            }
                                        };
                                        this.Dispatcher.Invoke(showAction);
                                        break;

                                    case UIOperation.Hide:
                                        Action hideAction = () => {
                                            if (AiBubble != null)
                                            {
                                                AiBubble.Time.Stop();
                                                AiBubble.Hide();
                                            }
                                        };
                                        this.Dispatcher.Invoke(hideAction);
                                        break;

                                    case UIOperation.ShowResult:
                                        Serilog.Log.Information($"[DisplayWidgetLite::GetMessageFromIPCManager] AI Message: {uiOperationMessage.Parameters}");
                                        Action aiContetnAction = () => {
                                            AIBubbleWindow.IsAIAgentMessage = true;
                                            AIBubbleWindow.IsAiVisualMessage = false;
                                            AiBubble.SetAgentResponseText(uiOperationMessage.Parameters);
                                        };
                                        this.Dispatcher.Invoke(aiContetnAction);
                                        break;

                                    case UIOperation.ShowDialogMessage:
                                        Action aiDialogAction = () => {
                                            AiBubble.SetAgentUserText(uiOperationMessage.Parameters);
                                        };
                                        this.Dispatcher.Invoke(aiDialogAction);
                                        break;

                                    case UIOperation.ShowWarnMessage:
                                        Action aiWarnMsgAction = () => {
                                            AIBubbleWindow.IsAIAgentMessage = true;
                                            AIBubbleWindow.IsAiVisualMessage = false;
                                            AiBubble.SetAgentResponseText(uiOperationMessage.Parameters);
                                        };
                                        this.Dispatcher.Invoke(aiWarnMsgAction);
                                        break;
                                }
                            }
                            break;
                        }
                    case MessageType.MonitorCommand:
                        if (ipcMessageObject.Content is MonitorCommandMessage monitorCommandMessage)
                        {
                            Serilog.Log.Information($"[DisplayWidgetLite::GetMessageFromIPCManager] Received MonitorCommand Type:{monitorCommandMessage.MonitorCommandType.ToString()} ,Name: {monitorCommandMessage.MonitorCommandName.ToString()} ,Value {monitorCommandMessage.MonitorCommandValue} ,Content: {ipcMessageObject.Content.ToString()}");
                            string vcpName = monitorCommandMessage.MonitorCommandName.ToString();
                            uint vcpValueUint = 0;
                            // For set commands the value is converted to a raw VCP number using
                            // the target model's capabilities. A trailing period is dropped first,
                            // so 50. is parsed as 50. An empty value skips parsing and leaves 0.
                            if (monitorCommandMessage.MonitorCommandValue != "" && monitorCommandMessage.MonitorCommandType == MonitorCommandType.PostMonitorCommand)
                            {
                                if (monitorCommandMessage.MonitorCommandValue.EndsWith("."))
                                {
                                    monitorCommandMessage.MonitorCommandValue = monitorCommandMessage.MonitorCommandValue.Substring(0, monitorCommandMessage.MonitorCommandValue.Length - 1);
                                }
                                vcpValueUint = capabilityConfigManager.ParseStringValueToVCPUint(targetModelName, vcpName, monitorCommandMessage.MonitorCommandValue);
                            }
                            // Post commands are sets carrying the parsed value; any other command
                            // type is treated as a get with value 0. Both pass the target handle
                            // and model to the main window, and the final flag tells a set from a
                            // get.
                            if (monitorCommandMessage.MonitorCommandType == MonitorCommandType.PostMonitorCommand)
                            {
                                Serilog.Log.Information($"[DisplayWidgetLite::GetMessageFromIPCManager] SetVCP: {vcpName.ToString()} to Value: {monitorCommandMessage.MonitorCommandValue.ToString()}");
                                AiBubble.SetAnalysisBallBehavior(AIBubbleWindow.AnalysisUIStatus.ScalarUp, 0);
                                mainWindow.CallFromPage(MainWindow.ControlBehavior.AiAdvisor, MainWindow.ControlBehavior.GameVisual, (uint)targetMonitorHandle, vcpValueUint, targetModelName, vcpName, true);
                            }
                            else
                            {
                                Serilog.Log.Information($"[DisplayWidgetLite::GetMessageFromIPCManager] GetVCP: {vcpName}");
                                AiBubble.SetAnalysisBallBehavior(AIBubbleWindow.AnalysisUIStatus.ScalarUp, 0);
                                mainWindow.CallFromPage(MainWindow.ControlBehavior.AiAdvisor, MainWindow.ControlBehavior.GameVisual, (uint)targetMonitorHandle, 0, targetModelName, vcpName, false);
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[DisplayWidgetLite::GetMessageFromIPCManager] Exception:" + ex.Message);
            }
        }

        /// <summary>
        /// Enabling runs in this order: install the voice engine or offer an update, require login,
        /// refuse when MainWindow.IsLocatedChina is set, then show the bubble, pick a default
        /// target, start the watchdog and start the agent. Any step that refuses unchecks the box
        /// and clears the saved setting, so the two stay in step. As an async void handler, it
        /// catches and logs exceptions itself.
        /// </summary>
        private async void AIAgent_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!isSmartVoiceControlExist)
                {
                    // Proceeds only when the user confirmed and the engine is available for
                    // download. The progress window then moves to step 3, stays for 2 s and
                    // closes.
                    if (await ShowWindowToAskDownload(true))
                    {
                        Serilog.Log.Information($"[ColorCalibrationPage::AIAgent_Checked] VoiceControl not found, downloading...");
                        await smartVoiceControlDownloader.DownloadSmartVoiceControl(false);
                        svcWindow.SetStepGrid(3);
                        await Task.Delay(2000);
                        svcWindow.Close();
                        isSmartVoiceControlExist = true;
                    }
                    else
                    {
                        // If the install was declined or is unavailable, the box and the saved
                        // setting go back to off.
                        AIAgentCB.IsChecked = false;
                        UserVariables.UIsVoiceControlEnable = false;
                        return;
                    }
                }
                else if (hasNewAppVersion)
                {
                    // Declining the update still continues enabling with the installed engine, and
                    // hasNewAppVersion is cleared either way, so the offer is not shown again.
                    if (await ShowWindowToAskDownload(false))
                    {
                        Serilog.Log.Information($"[ColorCalibrationPage::AskforVoiceControlUpdate] Update VoiceControl");
                        await smartVoiceControlDownloader.DownloadSmartVoiceControl(true);
                        svcWindow.SetStepGrid(3);
                        await Task.Delay(2000);
                        svcWindow.Close();
                    }
                    hasNewAppVersion = false;
                }
                if (AiBubble == null)
                {
                    return;
                }
                // A user without a login name is offered login; refusing or failing leaves the
                // agent off.
                if (!CheckAndAskforLogin())
                {
                    AIAgentCB.IsChecked = false;
                    UserVariables.UIsVoiceControlEnable = false;
                    return;
                }
                // For this region the agent is refused and a fixed-text notice is shown, owned by
                // the application's main window.
                if (MainWindow.IsLocatedChina == true)
                {
                    AIAgentCB.IsChecked = false;
                    UserVariables.UIsVoiceControlEnable = false;
                    CompleteWindow PopUpWindow = new CompleteWindow(false, false, "", mainWindow.Height, mainWindow.Width, "", "此地區不支援此功能")
                    {
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                        Owner = System.Windows.Application.Current.MainWindow
                    };
                    PopUpWindow.Show();
                    return;
                }
                AIBubbleWindow.IsAIAgentEnable = true;
                UserVariables.UIsVoiceControlEnable = true;
                // When IsAIVisualShow is true the bubble is left as it is. Only its text and image
                // are reset below.
                if (!AIBubbleWindow.IsAIVisualShow)
                {
                    AiBubble.Show();
                    AiBubble.SetAnalysisBallBehavior(AIBubbleWindow.AnalysisUIStatus.ShowUp, 0);
                    AiBubble.Time.Start();
                    AiBubble.IdleTime.Start();
                }
                AiBubble.SetAIDialogTextEmpty();
                AiBubble.SetImageToInitial();
                // With no target yet, the monitor currently presented by the main window becomes
                // the target. The bubble is placed on it unless the visual bubble is already
                // showing.
                if (targetModelName == "")
                {
                    targetMonitorHandle = MainWindow.PresentMonitor.ptr;
                    targetModelName = Utils.ExtractAndCleanString(DeviceStatus.DeviceName);
                    if (!AIBubbleWindow.IsAIVisualShow)
                    {
                        InitialBubbleWindowPosition();
                    }
                }
                // The counter is zeroed on start, so a stale count cannot cause an immediate
                // restart.
                if (isHealthCheckTimerStart == false)
                {
                    healthCheckTimeout = 0;
                    healthCheckTimer.Start();
                    isHealthCheckTimerStart = true;
                }
                // If the agent was already started once, the manager is asked to run it again
                // instead of repeating the IPC setup.
                if (isAIAgentEnabled == true)
                {
                    aIAdvisorIPCManager.ExecuteAIAgent();
                    return;
                }
                isAIAgentEnabled = true;
                // isIPCInitDone keeps InitialAIAgent from running again once it has run.
                if (isIPCInitDone == false)
                {
                    isIPCInitDone = true;
                    InitialIPCServices();
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[DisplayWidgetLite::AIAgent_Checked] Exception:" + ex.Message);
            }
        }

        private void AIAgent_Unchecked(object sender, RoutedEventArgs e)
        {
            if (AiBubble == null)
            {
                return;
            }
            AIBubbleWindow.IsAIAgentEnable = false;
            UserVariables.UIsVoiceControlEnable = false;
            // The terminate request is sent in every case, even when the bubble and the timer are
            // left running.
            aIAdvisorIPCManager.AIAgentTerminate();
            // The bubble reset, timer stop and flag clearing happen only when IsAIVisualShow is
            // false. Otherwise the bubble and the health timer are left as they are.
            if (!AIBubbleWindow.IsAIVisualShow)
            {
                AiBubble.SetAIDialogTextEmpty();
                AiBubble.SetImageToInitial();
                AiBubble.SetAnalysisBallBehavior(AIBubbleWindow.AnalysisUIStatus.ProcessingEnd, 0);
                healthCheckTimer.Stop();
                isAIAgentInitDone = false;
                isHealthCheckTimerStart = false;
            }
        }

        /// <summary>
        /// Returns true when a login name is already present; otherwise returns whatever
        /// MainWindow.UserLoginProcess returns.
        /// </summary>
        private bool CheckAndAskforLogin()
        {
            // Suggest Login
            if (_loginUser.LoginUser == "")
            {
                Serilog.Log.Information("[DisplayWidgetCenter::CheckIsUserLogin] Suggest User to login");
                if (mainWindow.UserLoginProcess())
                {
                    return true;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Asks for an install when isNewInstall is true and for an update otherwise, using
        /// localized texts. On OK it opens the progress window and checks whether the engine is
        /// available remotely. If found, the window moves to step 2 and the method returns true; if
        /// not, it moves to step 1, stays open and the method returns false. Cancel returns false
        /// and opens no window.
        /// </summary>
        private async Task<bool> ShowWindowToAskDownload(bool isNewInstall)
        {
            string? DialogTitle = null;
            string? DialogContent = null;
            if (isNewInstall)
            {
                DialogTitle = DeviceStatus.DeviceLanguageDictionary["InstallSmartVoiceControl_String"] as string;
                DialogContent = DeviceStatus.DeviceLanguageDictionary["InstallSmartVoiceControlMessage_String"] as string;
            }
            else
            {
                DialogTitle = DeviceStatus.DeviceLanguageDictionary["UpdateAiEngine_String"] as string;
                DialogContent = DeviceStatus.DeviceLanguageDictionary["UpdateSmartVoiceControlMessage_String"] as string;
            }
            string? DialogConfirm = DeviceStatus.DeviceLanguageDictionary["Confirm_String"] as string;
            OkCancelWindow DialogWindow = new OkCancelWindow(mainWindow.Height, mainWindow.Width, OkCancelWindow.WindowId.ApplyWaring, DialogTitle, DialogContent, false)
            {
                ButtonOk = { Content = DialogConfirm }
            };
            DialogWindow.ShowDialog();
            if (DialogWindow.Result == OkCancelWindow.WindowReturn.Ok)
            {
                ShowEngineWindow();
                if (await smartVoiceControlDownloader.IsCDNSmartVoiceControlExist())
                {
                    if (svcWindow != null)
                    {
                        svcWindow.SetStepGrid(2);
                    }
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

        /// <summary>
        /// Creates and shows the progress window owned by the application's main window; any
        /// exception while creating or showing it is swallowed.
        /// </summary>
        private void ShowEngineWindow()
        {
            try
            {
                svcWindow = new EngineUpdateWindow(mainWindow.Height, mainWindow.Width, DeviceInfoWindow.DownloadType.SmartVoiceControlUpdate)
                {
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    Owner = System.Windows.Application.Current.MainWindow
                };
                svcWindow.Show();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Progress callbacks do nothing when no progress window has been created.
        /// </summary>
        public void SyncProgressBarMaxValue(double value)
        {
            if (svcWindow == null)
            {
                return;
            }
            svcWindow.SyncProgressBarMaxValue(value);
        }

        public void UpdateProgressBarUI(long progressBarValue)
        {
            if (svcWindow == null)
            {
                return;
            }
            svcWindow.UpdateProgressBarUI(progressBarValue);
        }

        /// <summary>
        /// Rebuilds the 15 entries: the localized Auto label at index 0, then 14 fixed
        /// native-language names in the same order as supportedLanguages and the cases in
        /// CheckUserSelectLanguageAndExecuteAction. The previous selection index is reapplied after
        /// ItemsSource is replaced, and -1 (nothing selected) becomes 0, which is Auto.
        /// </summary>
        private void SetComboBoxLanguage()
        {
            IList<String> list = new List<string>();
            int selectedIndex = LanguageCombo.SelectedIndex;
            string? value = null;
            list.Clear();
            value = DeviceStatus.DeviceLanguageDictionary["Auto_String"] as string;
            list.Add(value);
            list.Add("Deutsch - Deutschland");
            list.Add("English - United Kingdom");
            list.Add("English - India");
            list.Add("English - United States");
            list.Add("Español - España");
            list.Add("Español - México");
            list.Add("Français - France");
            list.Add("हिन्दी - भारत");
            list.Add("Italiano - Italia");
            list.Add("日語 - 日本");
            list.Add("한국인 - 한국");
            list.Add("Português - Brasil");
            list.Add("中文 - 简体中文");
            list.Add("中文 - 繁體中文");
            LanguageCombo.ItemsSource = list;
            if (selectedIndex == -1)
            {
                selectedIndex = 0;
            }
            LanguageCombo.SelectedIndex = selectedIndex;
        }

        /// <summary>
        /// Ignored while the combo is being filled or refilled.
        /// </summary>
        private void Language_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!isPageInitDone)
            {
                return;
            }
            CheckUserSelectLanguageAndExecuteAction();
        }

        /// <summary>
        /// Maps the combo index to a language code, saves the index to UserVariables and sends the
        /// code to the agent. Example: index 4 gives en-US, and index 0 sends the literal Auto. An
        /// index outside 0 to 14, such as -1, keeps the previous VoiceType but still saves that
        /// index.
        /// </summary>
        private void CheckUserSelectLanguageAndExecuteAction()
        {
            switch (LanguageCombo.SelectedIndex)
            {
                case 0:
                    VoiceType = "Auto";
                    break;
                case 1:
                    VoiceType = "de-DE";
                    break;
                case 2:
                    VoiceType = "en-GB";
                    break;
                case 3:
                    VoiceType = "en-IN";
                    break;
                case 4:
                    VoiceType = "en-US";
                    break;
                case 5:
                    VoiceType = "es-ES";
                    break;
                case 6:
                    VoiceType = "es-MX";
                    break;
                case 7:
                    VoiceType = "fr-FR";
                    break;
                case 8:
                    VoiceType = "hi-IN";
                    break;
                case 9:
                    VoiceType = "it-IT";
                    break;
                case 10:
                    VoiceType = "ja-JP";
                    break;
                case 11:
                    VoiceType = "ko-KR";
                    break;
                case 12:
                    VoiceType = "pt-BR";
                    break;
                case 13:
                    VoiceType = "zh-CN";
                    break;
                case 14:
                    VoiceType = "zh-TW";
                    break;
                default:
                    break;
            }
            Serilog.Log.Information($"[DisplayWidgetLite::CheckUserSelectLanguageAndExecuteAction] Select Lang: {VoiceType}");
            UserVariables.UAiAgentLanguageIndex = LanguageCombo.SelectedIndex;
            SendLanguageUserConfigToIPC(UserConfigName.Language, VoiceType);
        }

        /// <summary>
        /// Only applies while Auto is selected. The UI culture name is sent only when it exactly
        /// matches a supported code, so fr-FR is sent and fr-CA sends nothing.
        /// </summary>
        private void CheckSystemCurrentLanguageAndExecuteAction()
        {
            // auto
            if (LanguageCombo.SelectedIndex != 0)
            {
                return;
            }
            string sysLang = CultureInfo.CurrentUICulture.Name;
            if (supportedLanguages.Contains(sysLang))
            {
                SetAgentLanguageAuto(sysLang);
            }
        }

        /// <summary>
        /// Maps each of the 14 supported codes to itself, with en-US as the fallback for any other
        /// input. The result goes out through the language sender, so nothing is sent when no user
        /// object is set.
        /// </summary>
        private void SetAgentLanguageAuto(string lang)
        {
            string autoLanguage = "en-US";
            switch (lang)
            {
                case "de-DE":
                    autoLanguage = "de-DE";
                    break;
                case "en-GB":
                    autoLanguage = "en-GB";
                    break;
                case "en-IN":
                    autoLanguage = "en-IN";
                    break;
                case "en-US":
                    autoLanguage = "en-US";
                    break;
                case "es-ES":
                    autoLanguage = "es-ES";
                    break;
                case "es-MX":
                    autoLanguage = "es-MX";
                    break;
                case "fr-FR":
                    autoLanguage = "fr-FR";
                    break;
                case "hi-IN":
                    autoLanguage = "hi-IN";
                    break;
                case "it-IT":
                    autoLanguage = "it-IT";
                    break;
                case "ja-JP":
                    autoLanguage = "ja-JP";
                    break;
                case "ko-KR":
                    autoLanguage = "ko-KR";
                    break;
                case "pt-BR":
                    autoLanguage = "pt-BR";
                    break;
                case "zh-CN":
                    autoLanguage = "zh-CN";
                    break;
                case "zh-TW":
                    autoLanguage = "zh-TW";
                    break;
                default:
                    autoLanguage = "en-US";
                    break;
            }
            Serilog.Log.Information($"[DisplayWidgetLite::SetAgentLanguageAuto] Auto Lang: {autoLanguage}");
            SendLanguageUserConfigToIPC(UserConfigName.Language, autoLanguage);
        }
    }
}
