/*
 * Starts and stops an external voice-control executable found in the SmartVoiceControl subfolder
 * of the application's base directory, and runs a named-pipe server that exchanges IPCMessage
 * envelopes with it. InitialAIAgent is the entry point: it checks that the executable exists,
 * launches it, stores the page that receives incoming messages, and creates the pipe server on its
 * own thread. Each incoming message passes through HandleMessage, which records its sender in
 * _clientId and hands it to the page. The public Send methods do nothing until _pipeServer exists.
 * Once it does, they wrap their payload in an IPCMessage and pass it to SendIPCMessage.
 * Monitor-config and user messages go to the receiver passed in, while user-config, event and
 * command messages go to _clientId.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using DisplayIpc;
using Serilog;
using Serilog.Core;
using Serilog.Events;

namespace DisplayWidgetCenter
{
    public class AIAdvisorIPCManager
    {
        /// <summary>
        /// Pipe name and server id are passed to the PipeServer constructor, so a client must
        /// connect using this same pipe name.
        /// </summary>
        private readonly string _pipeName = "TestPipe";
        private readonly string _serverId = "DWC";
        /// <summary>
        /// Starts as "AIAgent" and is overwritten by the Sender of every non-null incoming message,
        /// so user-config, event and command messages go to whichever client spoke last.
        /// </summary>
        private string _clientId = "AIAgent"; //local pipe client ID

        /// <summary>
        /// Assigned in InitialAIAgent before the server thread starts, and dereferenced by
        /// ReferralMessageToAiAdvisorPage for every incoming message.
        /// </summary>
        private AiAdvisorPage aiAdvisorPage;

        private bool isAIAgentProcess = false;

        public static IPipeServer IPCServer;
        private IPipeServer _pipeServer;

        /// <summary>
        /// Thread that creates and starts the pipe server; AIAgentClose stops it before killing the
        /// agent processes.
        /// </summary>
        private System.Threading.Thread MHthread;

        /// <summary>
        /// Returns true only when the executable file exists at BaseDirectory\SmartVoiceControl;
        /// the folder itself is not checked separately, since the file cannot exist without it.
        /// </summary>
        public static bool CheckIsAIAgentExist()
        {
            //The "SmartVoiceControl" folder exist, it presents this package is BRIVERIASmartVoiceControl
            string fileName = "BRIVERIASmartVoiceControl.exe";
            // Resolved against the executable's folder, so the result does not depend on where
            // the process was started from.
            string SmartVoiceControlFolderName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SmartVoiceControl");
            string SmartVoiceControlPath = Path.Combine(SmartVoiceControlFolderName, fileName);
            if (File.Exists(SmartVoiceControlPath))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// When the executable is missing, nothing is launched and nothing is logged. An exception
        /// from Process.Start is caught and logged here.
        /// </summary>
        public bool ExecuteAIAgent()
        {
            try
            {
                string executableName = "BRIVERIASmartVoiceControl.exe";
                string appDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SmartVoiceControl");
                // Build the full path to the executable
                string fullPath = Path.Combine(appDirectory, executableName);

                // Check if file exists
                if (File.Exists(fullPath))
                {
                    Log.Information("[DisplayWidgetLite::ExecuteAIAgent] Strat AI Advisor: " + fullPath);

                    // Start the process
                    Process.Start(fullPath);
                }
            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::ExecuteAIAgent] Error: " + e.ToString());
                return false;
            }
            return false;
        }

        public void AIAgentTerminate()
        {
            try
            {
                // Given without ".exe" because Process.GetProcessesByName matches the process name
                // without its extension.
                string executableName = "BRIVERIASmartVoiceControl";

                // Find all processes with the same name
                var processes = Process.GetProcessesByName(executableName);
                // Kills every running instance with that name, including ones this manager did not
                // start. If one Kill throws, the remaining processes are skipped and the success
                // line is not logged.
                foreach (var process in processes)
                {
                    process.Kill();
                }

                Log.Information("[DisplayWidgetLite::KillAIAgent] AI Advisor Process Kill !!");
            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::KillAIAgent] Error: " + e.ToString());
            }
        }

        /// <summary>
        /// Order matters: existing instances are killed first so that the relaunch does not leave
        /// two agents running side by side.
        /// </summary>
        public void RestartAIAgent()
        {
            try
            {
                AIAgentTerminate();
                ExecuteAIAgent();
            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::RestartAIAgent] Error: " + e.ToString());
            }
        }

        /// <summary>
        /// Returns false without launching anything or starting the server when the executable is
        /// missing. The page is stored before the thread starts, so it is already set when the
        /// first message event can fire.
        /// </summary>
        public bool InitialAIAgent(AiAdvisorPage aiadvisorpage)
        {
            try
            {
                if (!CheckIsAIAgentExist())
                {
                    return false;
                }
                ExecuteAIAgent();
                aiAdvisorPage = aiadvisorpage;
                // The thread blocks on StartIPCServices. Setup exceptions are caught inside that
                // method, so they are logged rather than escaping the thread.
                MHthread = new System.Threading.Thread(() => StartIPCServices().GetAwaiter().GetResult());
                MHthread.Start();
                return true;
            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::AiEngineInitial] Error: " + e.ToString());
                return false;
            }
        }

        public void AIAgentClose()
        {
            try
            {
                if (MHthread != null)
                {
                    MHthread.Abort();
                }
                AIAgentTerminate();
                Log.Information("[DisplayWidgetLite::AiAdvisorClose] IPC Thread Stop !!");
            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::AiAdvisorClose] Error: " + e.ToString());
            }
        }

        /// <summary>
        /// Assigning _pipeServer here is what lets the public Send methods pass their null check.
        /// Handlers are attached before Start so that no connection or message raised right after
        /// starting goes unhandled.
        /// </summary>
        private async Task StartIPCServices()
        {
            try
            {
                _pipeServer = new PipeServer(_pipeName, _serverId);

                // subscribe to session events
                _pipeServer.ClientConnectedEvent += (_, args) => { Log.Information($"[DisplayWidgetLite::StartIPCServices] Client Connected"); };
                _pipeServer.ClientDisconnectedEvent += (_, args) => { Log.Information($"[DisplayWidgetLite::StartIPCServices] Client Disconnected"); };

                // subscribe to MessageReceivedEvent
                _pipeServer.MessageReceivedEvent += (_, args) => { HandleMessage(args.Message); };
                _pipeServer.Start();
            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::StartIPCServices] Error: " + e.ToString());
            }
        }

        /// <summary>
        /// A null message is logged and dropped, leaving _clientId unchanged.
        /// </summary>
        private void HandleMessage(IPCMessage ipcMessageObject)
        {
            if (ipcMessageObject == null)
            {
                Log.Information("[DisplayWidgetLite::HandleMessage] Received Invalid Message");
                return;
            }
            // Recording the sender here means later replies from SendIPCUserConfig, SendIPCEvent
            // and SendIPCCommandMessage are addressed to this client.
            _clientId = ipcMessageObject.Sender;
            ReferralMessageToAiAdvisorPage(ipcMessageObject);
        }

        private void ReferralMessageToAiAdvisorPage(IPCMessage ipcMessageObject)
        {
            aiAdvisorPage.GetMessageFromIPCManager(ipcMessageObject);
        }

        /// <summary>
        /// Like the other Send methods, this one silently drops the request while _pipeServer is
        /// null, either before the server thread has run or when the agent executable was not
        /// found.
        /// </summary>
        public void SendMonitorConfig(string message, string receiver)
        {
            try
            {
                if (_pipeServer == null)
                    return;
                SendIPCMonitorConfig(message, receiver);
            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::SendMonitorConfig] Error: " + e.ToString());
            }
        }

        /// <summary>
        /// The user-config message is addressed to _clientId, the last known sender.
        /// </summary>
        public void SendUserConfig(UserConfigName configName, string value)
        {
            try
            {
                if (_pipeServer == null)
                    return;
                SendIPCUserConfig(configName, value,"AIAgent");
            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::SendUserConfig] Error: " + e.ToString());
            }
        }

        public void SendUserMessage(string value, string receiver)
        {
            try
            {
                if (_pipeServer == null)
                    return;
                SendIPCUserMessage(value,receiver);
            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::SendUserConfig] Error: " + e.ToString());
            }
        }

        /// <summary>
        /// The event is addressed to _clientId, the last known sender.
        /// </summary>
        public void SendEvent(EventMessageType type, EventName name, string data)
        {
            try
            {
                if (_pipeServer == null)
                    return;
                SendIPCEvent(type, name, data,"AIAgent");
            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::SendEvent] Error: " + e.ToString());
            }

        }

        /// <summary>
        /// The item string is converted to a MonitorCommandName by
        /// TransferToMonitorCommandNameType, and the message goes to _clientId.
        /// </summary>
        public void SendCommandMessage(MonitorCommandType type, string value, string item)
        {
            try
            {
                if (_pipeServer == null)
                    return;
                SendIPCCommandMessage(type, value, item);
            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::SendCommandMessage] Error: " + e.ToString());
            }

        }

        /// <summary>
        /// The message is rendered to a string before sending, only for the debug log. The send
        /// task is not awaited, so this catch sees only exceptions thrown synchronously by
        /// SendMessageAsync, and "Sent" is logged once the send has started.
        /// </summary>
        private void SendIPCMessage(IPCMessage message)
        {
            try
            {
                string msg = message.ToString();
                _pipeServer.SendMessageAsync(message);
                Log.Debug("[DisplayWidgetLite::SendIPCMessage] Sent:" + msg);
            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::SendIPCMessage] Error: " + e.ToString());
            }
        }

        /// <summary>
        /// Monitor configuration is always sent with CommandType Settings, addressed to the given
        /// receiver.
        /// </summary>
        private void SendIPCMonitorConfig(string msg, string receiver = "AIAgent")
        {
            try
            {
                MonitorConfigMessage monitorConfigMessage = new MonitorConfigMessage()
                {
                    MonitorConfig = msg,
                    CommandType = MonitorConfigMessageType.Settings
                };

                IPCMessage message = new IPCMessage()
                {
                    MessageType = MessageType.MonitorConfig,
                    Content = monitorConfigMessage,
                    Receiver = receiver
                };
                SendIPCMessage(message);
            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::SendIPCMonitorConfig] Error: " + e.ToString());
            }
        }

        /// <summary>
        /// User-config messages are always tagged UserConsent, whatever the config name.
        /// </summary>
        private void SendIPCUserConfig(UserConfigName configName, string value, string receiver = "AIAgent")
        {
            try
            {
                UserConfigMessage userConfigMessage = new UserConfigMessage()
                {
                    UserConfigName = configName,
                    UserConfigValue = value,
                    UserConfigMessageType = UserConfigMessageType.UserConsent
                };

                IPCMessage message = new IPCMessage()
                {
                    MessageType = MessageType.UserConfig,
                    Content = userConfigMessage,
                    Receiver = _clientId
                };
                SendIPCMessage(message);
            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::SendIPCUserConfig] Error: " + e.ToString());
            }
        }

        private void SendIPCUserMessage(string value, string receiver = "AIAgent")
        {
            try
            {
                UserMessage userMessage = new UserMessage()
                {
                    Message = value
                };

                IPCMessage message = new IPCMessage()
                {
                    MessageType = MessageType.UserMessage,
                    Content = userMessage,
                    Receiver = receiver
                };
                SendIPCMessage(message);
            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::SendIPCUserConfig] Error: " + e.ToString());
            }
        }

        private void SendIPCEvent(EventMessageType type, EventName name, string data, string receiver = "AIAgent")
        {
            try
            {
                EventMessage eventMessage = new EventMessage()
                {
                    EventType = type,
                    EventName = name,
                    EventData = data
                };

                IPCMessage message = new IPCMessage()
                {
                    MessageType = MessageType.Event,
                    Content = eventMessage,
                    Receiver = _clientId
                };
                SendIPCMessage(message);
            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::SendIPCEvent] Error: " + e.ToString());
            }
        }

        /// <summary>
        /// A null item makes ToLower throw inside the conversion. That exception is caught and
        /// logged here, and nothing is sent.
        /// </summary>
        private void SendIPCCommandMessage(MonitorCommandType type, string value, string item)
        {
            try
            {
                MonitorCommandMessage monitorCommandMessage = new MonitorCommandMessage()
                {
                    MonitorCommandType = type,
                    MonitorCommandName = TransferToMonitorCommandNameType(item),
                    MonitorCommandValue = value
                };

                IPCMessage message = new IPCMessage()
                {
                    MessageType = MessageType.MonitorCommand,
                    Content = monitorCommandMessage,
                    Receiver = _clientId
                };
                SendIPCMessage(message);
            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::SendIPCCommandMessage] Error: " + e.ToString());
            }
        }

        /// <summary>
        /// Matching is case-insensitive through ToLower: for example "Brightness" becomes
        /// "brightness" and maps to Brightness, while "overdrive" maps to ODTable.
        /// </summary>
        private static MonitorCommandName TransferToMonitorCommandNameType(string item)        
        {
            switch (item.ToLower())
            {
                case "displaymode":
                    return MonitorCommandName.DisplayMode;
                case "brightness":
                    return MonitorCommandName.Brightness;
                case "contrast":
                    return MonitorCommandName.Contrast;
                case "hue":
                    return MonitorCommandName.Hue;
                case "saturation":
                    return MonitorCommandName.Saturation;
                case "sharpness":
                    return MonitorCommandName.Sharpness;
                case "colortemperature":
                    return MonitorCommandName.ColorTemperature;
                case "redgain":
                    return MonitorCommandName.Redgain;
                case "greengain":
                    return MonitorCommandName.GreenGain;
                case "bluegain":
                    return MonitorCommandName.BlueGain;
                case "bluelightfilter":
                    return MonitorCommandName.BlueLightFilter;
                case "shadowboost":
                    return MonitorCommandName.ShadowBoost;
                case "aivisual":
                    return MonitorCommandName.AIVisual;
                case "overdrive":
                    return MonitorCommandName.ODTable;
                case "screenmove":
                    return MonitorCommandName.ScreenMove;
                case "pixelcleaningreminder":
                    return MonitorCommandName.PixelCleaningReminder;
                case "hdrsettings":
                    return MonitorCommandName.HDRSettings;
                case "dynamicdimming":
                    return MonitorCommandName.DynamicDimming;
                case "crosshair":
                    return MonitorCommandName.Crosshair;
                case "fpscounter":
                    return MonitorCommandName.FPSCounter;
                case "gameplustimer":
                    return MonitorCommandName.GamePlusTimer;
                case "displayalignment":
                    return MonitorCommandName.DisplayAlignment;
                // Any unrecognised name, such as "gamma", falls through to Brightness, so the
                // command is sent as a brightness command.
                default:
                    return MonitorCommandName.Brightness;
            }
        }
    }
}
