/*
 * Finds an agent executable in the shared program-data folder or next to the application, starts
 * it, stops it by process name, and runs a named-pipe server for exchanging IPCMessage objects
 * with it. InitialAIAgent is the entry point: the lookup stores the found path in the static
 * svcAppPath, the process is launched, the page is stored, and the pipe server is built and
 * started on a thread-pool task. Each incoming message is forwarded to the page, and its Sender
 * becomes _clientId, which is the receiver for user-config, event and command messages. The public
 * Send methods return silently while _pipeServer is null, so sends made right after InitialAIAgent
 * returns can be dropped until the task has created the server.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using DisplayIpc;
using Serilog;

namespace DisplayWidgetCenter
{
    public class AIAdvisorIPCManager
    {
        /// <summary>
        /// Static, so it is shared by every instance. It is set by whichever directory check
        /// succeeds. An empty value means no lookup has found the executable, and ExecuteAIAgent
        /// then starts nothing.
        /// </summary>
        private static string svcAppPath = string.Empty;
        private AiAdvisorPage aiAdvisorPage;
        private readonly string _pipeName = "TestPipe";
        private readonly string _serverId = "DWC";
        /// <summary>
        /// Starts as "AIAgent" and is overwritten with the Sender of each received message, so
        /// outgoing user-config, event and command messages go to whoever spoke last.
        /// </summary>
        private string _clientId = "AIAgent";
        private bool isAIAgentProcess;
        private IPipeServer _pipeServer;
        private Thread MHthread;

        /// <summary>
        /// The program-data copy is checked first, so it wins when both exist. If both checks fail,
        /// svcAppPath keeps any path found by an earlier call.
        /// </summary>
        public static bool CheckIsAIAgentExist()
        {
            if (CheckProgramDataDirectory())
            {
                return true;
            }
            if (CheckCurrentAppDirectory())
            {
                return true;
            }
            return false;
        }

        private static bool CheckProgramDataDirectory()
        {
            string dirName = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "BRIVERIA", "DisplayWidgetCenter", "SmartVoiceControl"), "BRIVERIASmartVoiceControl.exe");
            if (File.Exists(dirName))
            {
                svcAppPath = dirName;
                Log.Information("[DisplayWidgetLite::CheckProgramDataDirectory] Smart Voice Control Path: " + svcAppPath);
                return true;
            }
            return false;
        }

        private static bool CheckCurrentAppDirectory()
        {
            // Resolved against the executable's folder, so the result does not depend on how the
            // app was launched.
            string dirName = Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SmartVoiceControl"), "BRIVERIASmartVoiceControl.exe");
            if (File.Exists(dirName))
            {
                svcAppPath = dirName;
                Log.Information("[DisplayWidgetLite::CheckCurrentAppDirectory] Smart Voice Control Path: " + svcAppPath);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Existence is checked again at launch time, so a file removed after the lookup is skipped
        /// without an error. A failure from Process.Start is logged rather than thrown.
        /// </summary>
        public void ExecuteAIAgent()
        {
            try
            {
                if (svcAppPath == string.Empty)
                {
                    return;
                }
                if (File.Exists(svcAppPath))
                {
                  Log.Information("[DisplayWidgetLite::ExecuteAIAgent] Strat AI Advisor: " + svcAppPath);
                  Process.Start(svcAppPath);
                }
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::ExecuteAIAgent] Error: {ex}");
            }
        }

        public void AIAgentTerminate()
        {
            try
            {
                // Every process with this name is killed, including ones this manager did not
                // start. If one Kill throws, the remaining processes in the array are left running
                // and the catch logs the error.
                Process[] array = Process.GetProcessesByName("BRIVERIASmartVoiceControl");
                foreach (Process obj in array)
                {
                    obj.Kill();
                }
                Log.Information("[DisplayWidgetLite::KillAIAgent] AI Advisor Process Kill !!");
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::KillAIAgent] Error: {ex}");
            }
        }

        /// <summary>
        /// The order matters: terminating first keeps the newly started process from being matched
        /// by the kill loop.
        /// </summary>
        public void RestartAIAgent()
        {
            try
            {
                AIAgentTerminate();
                ExecuteAIAgent();
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::RestartAIAgent] Error: {ex}");
            }
        }

        /// <summary>
        /// The page is stored before the pipe task is queued, so HandleMessage has a target once
        /// messages arrive. The method returns true as soon as the task is queued, not once the
        /// server is listening. Errors inside StartIPCServices are logged there and never reach
        /// this return value.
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
              this.aiAdvisorPage = aiadvisorpage;
              // The pipe setup runs off the caller's thread, so _pipeServer is assigned on a pool
              // thread at some later point.
              Task.Run(async () => await StartIPCServices());
              return true;
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::AiEngineInitial] Error: {ex}");
                return false;
            }
        }

        /// <summary>
        /// The thread is stopped before the processes are killed. A null MHthread is skipped.
        /// </summary>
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
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::AiAdvisorClose] Error: {ex}");
            }
        }

        #region IPC Communication Method
        /// <summary>
        /// The handlers are subscribed before Start, so events raised as soon as the server runs
        /// are still delivered. The body contains no await and runs synchronously within the task
        /// that Task.Run created.
        /// </summary>
        private async Task StartIPCServices()
        {
            try
            {
                _pipeServer = new DisplayIpc.PipeServer(_pipeName, _serverId);
                _pipeServer.ClientConnectedEvent += delegate (object sender, ClientConnectedEventArgs args)
                {
                    Log.Information("[DisplayWidgetLite::StartIPCServices] Client Connected");
                };
                _pipeServer.ClientDisconnectedEvent += delegate (object sender, ClientDisconnectedEventArgs args)
                {
                    Log.Information("[DisplayWidgetLite::StartIPCServices] Client Disconnected");
                };
                _pipeServer.MessageReceivedEvent += delegate (object sender, MessageReceivedEventArgs<IPCMessage> args)
                {
                    // Runs on whatever thread the pipe server raises its events on, not
                    // necessarily the UI thread.
                    HandleMessage(args.Message);
                };
                _pipeServer.Start();
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::StartIPCServices] Error: {ex}");
            }
        }
        /// <summary>
        /// A null message is logged and dropped without changing _clientId. Otherwise the sender is
        /// recorded first, so any reply triggered by the page already targets that sender.
        /// </summary>
        private void HandleMessage(IPCMessage ipcMessageObject)
        {
            if (ipcMessageObject == null)
            {
                Log.Information("[DisplayWidgetLite::HandleMessage] Received Invalid Message");
                return;
            }
            _clientId = ipcMessageObject.Sender;

            ReferralMessageToAiAdvisorPage(ipcMessageObject);
        }
        private void ReferralMessageToAiAdvisorPage(IPCMessage ipcMessageObject)
        {
            // Depends on InitialAIAgent having stored the page. A null page throws here, and
            // nothing in this class catches it.
            aiAdvisorPage.GetMessageFromIPCManager(ipcMessageObject);
        }
        /// <summary>
        /// The Send wrappers share one pattern: return while the server does not exist yet, and
        /// otherwise build and send, logging any exception instead of throwing.
        /// </summary>
        public void SendMonitorConfig(string message, string receiver)
        {
            try
            {
                if (_pipeServer == null)
                {
                  return;
                }
                SendIPCMonitorConfig(message, receiver);
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::SendMonitorConfig] Error: {ex}");
            }
        }
        public void SendUserConfig(UserConfigName configName, string value)
        {
            try
            {
                if (_pipeServer == null)
                {
                    return;
                }
                SendIPCUserConfig(configName, value);
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::SendUserConfig] Error: {ex}");
            }
        }
        public void SendUserMessage(string value, string receiver)
        {
            try
            {
                if (_pipeServer == null)
                {
                    return;
                }
                SendIPCUserMessage(value, receiver);
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::SendUserConfig] Error: {ex}");
            }
        }
        public void SendEvent(EventMessageType type, EventName name, string data)
        {
            try
            {
                if (_pipeServer == null)
                {
                    return;
                }
                SendIPCEvent(type, name, data);
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::SendEvent] Error: {ex}");
            }
        }
        public void SendCommandMessage(MonitorCommandType type, string value, string item)
        {
            try
            {
                if (_pipeServer == null)
                {
                    return;
                }
                SendIPCCommandMessage(type, value, item);
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::SendCommandMessage] Error: {ex}");
            }
        }
        /// <summary>
        /// SendMessageAsync is not awaited, so the debug log records that the send was started, not
        /// that it completed. An exception raised inside the returned task is not seen by this
        /// catch.
        /// </summary>
        private void SendIPCMessage(IPCMessage message)
        {
            try
            {
                string text = message.ToString() as String;
                _pipeServer.SendMessageAsync(message);
                Log.Debug("[DisplayWidgetLite::SendIPCMessage] Sent:" + text);
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::SendIPCMessage] Error: {ex}");
            }
        }
        /// <summary>
        /// Addressed to the receiver argument, which defaults to "AIAgent" when the caller omits
        /// it.
        /// </summary>
        private void SendIPCMonitorConfig(string msg, string receiver = "AIAgent")
        {
            try
            {
                IPCMessage ipcmessageObject = new IPCMessage()
                {
                    MessageType = MessageType.MonitorConfigMessage,
                    Content = new MonitorConfigMessage()
                    {
                        MonitorConfig = msg,
                        CommandType = MonitorConfigMessageType.FromDisplayWidgetCenter,
                    },
                    Receiver = receiver,
                };
                SendIPCMessage(ipcmessageObject);
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::SendIPCMonitorConfig] Error: {ex}");
            }
        }
        /// <summary>
        /// The message is addressed to _clientId, the latest sender, rather than to the receiver
        /// argument.
        /// </summary>
        private void SendIPCUserConfig(UserConfigName configName, string value, string receiver = "AIAgent")
        {
            try
            {
                IPCMessage ipcmessageObject = new IPCMessage()
                {
                    MessageType = MessageType.UserConfigMessage,
                    Content = new UserConfigMessage()
                    {
                        UserConfigName = configName,
                        UserConfigValue = value,
                        UserConfigMessageType = UserConfigMessageType.FromDisplayWidgetCenter,
                    },
                    Receiver = _clientId,
                };
                SendIPCMessage(ipcmessageObject);
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::SendIPCUserConfig] Error: {ex}");
            }
        }

        /// <summary>
        /// Unlike the config and event builders, this one uses the caller's receiver.
        /// </summary>
        private void SendIPCUserMessage(string value, string receiver = "AIAgent")
        {
            try
            {
                IPCMessage ipcmessageObject = new IPCMessage()
                {
                    MessageType = MessageType.UserMessage,
                    Content = new UserMessage()
                    {
                        Message = value,
                    },
                    Receiver = receiver,
                };
                SendIPCMessage(ipcmessageObject);
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::SendIPCUserConfig] Error: {ex}");
            }
        }

        /// <summary>
        /// Addressed to _clientId, the latest sender.
        /// </summary>
        private void SendIPCEvent(EventMessageType type, EventName name, string data, string receiver = "AIAgent")
        {
            try
            {
                IPCMessage ipcmessageObject = new IPCMessage()
                {
                    MessageType = MessageType.EventMessage,
                    Content = new EventMessage()
                    {
                        EventType = type,
                        EventName = name,
                        EventData = data,
                    },
                    Receiver = _clientId,
                };
                SendIPCMessage(ipcmessageObject);
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::SendIPCEvent] Error: {ex}");
            }
        }

        /// <summary>
        /// The item name is converted before the message is built. If that conversion throws,
        /// nothing is sent and the error is logged below.
        /// </summary>
        private void SendIPCCommandMessage(MonitorCommandType type, string value, string item)
        {
            try
            {
                MonitorCommandMessage cmdObject = new MonitorCommandMessage()
                {
                    MonitorCommandType = type,
                    MonitorCommandName = TransferToMonitorCommandNameType(item),
                    MonitorCommandValue = value,
                };
                IPCMessage msgObject = new IPCMessage()
                {
                    MessageType = MessageType.MonitorCommandMessage,
                    Content = cmdObject,
                    Receiver = _clientId
                };
                SendIPCMessage(msgObject);
            }
            catch(Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::SendIPCCommandMessage] Error: {ex}");
            }
        }
        #endregion

        #region Tool Methods
        /// <summary>
        /// Matching is case-insensitive through ToLower. For example, "RedGain" becomes "redgain"
        /// and maps to RedGain. Any name not listed maps to Brightness. A null item throws
        /// NullReferenceException, which SendIPCCommandMessage catches and logs.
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
                  return MonitorCommandName.RedGain;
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
                  return MonitorCommandName.Overdrive;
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
                  return MonitorCommandName.FpsCounter;
              case "gameplustimer":
                  return MonitorCommandName.GamePlusTimer;
              case "displayalignment":
                  return MonitorCommandName.DisplayAlignment;
              default:
                  return MonitorCommandName.Brightness;
            }
        }
        #endregion
    }
    
}
