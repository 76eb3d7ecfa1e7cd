/*
 * Locates the external voice agent executable, launches or kills its processes, and runs a
 * named-pipe server through which this app and the agent exchange IPCMessage objects.
 * CheckIsAIAgentExist fills the static svcAppPath. ExecuteAIAgent launches that path only after
 * validating it, and IsAIAgentClient compares each connecting client against it. InitialAIAgent
 * must run first: it stores the page that receives inbound messages and starts the pipe server on
 * a background task. The connect and disconnect handlers keep a locked connection count plus the
 * connected and IsTrustedConnectionState flags, and every public Send method builds a typed
 * message that SendIPCMessage drops while no client is connected.
 */
using DisplayIpc;
using System;
using System.Diagnostics;
using System.IO;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using Serilog;
using static System.Net.Mime.MediaTypeNames;
using System.Windows;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Schema;
using Newtonsoft.Json;
using System.Security.Cryptography;

using DisplayWidgetCenter.Security;


//---------------------------------------------------------------
// AIAdvisorIPCManager
//
// Description:
// This is the IPC communication service between AI Voice and DWC.
// It performs the following functions:
// 1.}Implement IPC service using Named Pipe.
// 2.}Process information exchange with AIAgent
//

namespace DisplayWidgetCenter
{
    public class AIAdvisorIPCManager
    {
        /// <summary>
        /// Pipe name and server id handed to PipeServer; the warning in the connect handler repeats
        /// the pipe name literally in its text.
        /// </summary>
        private readonly string _pipeName = "TestPipe";
        private readonly string _serverId = "DWC";
        /// <summary>
        /// Receiver id for user config, event and command messages; it starts as "AIAgent" and is
        /// replaced by the Sender of every inbound message in HandleMessage.
        /// </summary>
        private string _clientId = "AIAgent";
        /// <summary>
        /// Set by InitialAIAgent before the pipe server is started, so inbound messages always have
        /// a page to be forwarded to.
        /// </summary>
        private AiAdvisorPage aiAdvisorPage;
        private bool isAIAgentProcess = false;
        private IPipeServer _pipeServer;
        /// <summary>
        /// Guards every read and write of _connectedCount in the connect handler, the disconnect
        /// handler and StopIPCServices.
        /// </summary>
        private readonly object _countLock = new();
        /// <summary>
        /// Volatile so that SendIPCMessage reads the latest value written by the connect and
        /// disconnect handlers.
        /// </summary>
        private volatile bool _isClientConnected = false;
        /// <summary>
        /// True only while exactly one client is connected and IsAIAgentClient identified it;
        /// ExecuteAIAgent skips relaunching while it holds.
        /// </summary>
        public bool IsTrustedConnectionState { get; private set; } = false;
        

        Thread? ipcThread;
        /// <summary>
        /// Static and shared with IsAIAgentClient; written by whichever probe finds the file first,
        /// and empty until one does, in which case ExecuteAIAgent does nothing.
        /// </summary>
        private static string svcAppPath = string.Empty;
        private int _connectedCount;

        /// <summary>
        /// Probes three fixed locations in this order and stops at the first hit, so an installed
        /// copy wins over one under the working directory. When none exists it returns false and
        /// svcAppPath keeps whatever value it had before.
        /// </summary>
        public static bool CheckIsAIAgentExist()
        {
            if (CheckProgramFileDirectory())
                return true;
            if (CheckProgramDataDirectory())
                return true;
            if (CheckCurrentAppDirectory())
                return true;
            return false;
        }

        private static bool CheckProgramDataDirectory()
        {
            string filePath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "BRIVERIA", "DisplayWidgetCenter", "SmartVoiceControl"), "BRIVERIASmartVoiceControl.exe");
            if (File.Exists(filePath))
            {
                svcAppPath = filePath;
                Log.Information($"[DisplayWidgetCenter::CheckProgramDataDirectory] Smart Voice Control Path: {svcAppPath}");
                return true;
            }
            return false;
        }

        private static bool CheckProgramFileDirectory()
        {
            // ProgramFilesX86 resolves to the 32-bit Program Files folder on 64-bit Windows, so a
            // copy under the plain Program Files folder is not found here.
            string filePath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "BRIVERIA", "SmartVoiceControl"), "BRIVERIASmartVoiceControl.exe");
            if (File.Exists(filePath))
            {
                svcAppPath = filePath;
                Log.Information($"[DisplayWidgetCenter::CheckProgramFileDirectory] Smart Voice Control Path: {svcAppPath}");
                return true;
            }
            return false;
        }

        private static bool CheckCurrentAppDirectory()
        {
            // Relative to the process working directory, which need not be the folder holding this
            // app's executable.
            string filePath = Path.Combine(Path.Combine(Directory.GetCurrentDirectory(), "SmartVoiceControl"), "BRIVERIASmartVoiceControl.exe");
            if (File.Exists(filePath))
            {
                svcAppPath = filePath;
                Log.Information($"[DisplayWidgetCenter::CheckCurrentAppDirectory] Smart Voice Control Path: {svcAppPath}");
                return true;
            }
            return false;
        }

        public void ExecuteAIAgent()
        {
            try
            {
                // Both checks return silently: an empty path means no probe has succeeded, and the
                // file may have been removed since the probe ran.
                if (svcAppPath == string.Empty) return;
                if (!File.Exists(svcAppPath)) return;

                // Singleton guard: if AI Agent is currently connected as the only client,
                // reuse it instead of spawning another.
                if (IsTrustedConnectionState)
                {
                    Log.Information("[DisplayWidgetCenter::ExecuteAIAgent] AI Agent already connected and trusted; skipping relaunch.");
                    return;
                }

                // Terminate any stale AI Agent instances before launching a new one.
                var existingAgents = Process.GetProcessesByName("BRIVERIASmartVoiceControl");
                // Matches every process with that name, not only ones launched here, so an agent
                // started by other means is also killed before the new launch.
                if (existingAgents.Length > 0)
                {
                    Log.Warning($"[DisplayWidgetCenter::ExecuteAIAgent] Found {existingAgents.Length} existing AI Agent process(es) before launch; terminating first.");
                    AIAgentTerminate();
                }

                // Validation and Process.Start both sit inside the using block returned by
                // LockForExclusiveAccess, so whatever that lock holds spans both steps.
                using (ExecutableCertificateValidator.LockForExclusiveAccess(svcAppPath))
                {
                    var validation = ExecutableCertificateValidator.ValidateBriveriaExecutable(svcAppPath, out var certInfo);
                    // Any result other than Success blocks the launch; the result is only logged
                    // and no exception is raised to the caller.
                    if (validation != ExecutableValidationResult.Success)
                    {
                        Log.Warning($"[DisplayWidgetCenter::ExecuteAIAgent] Blocked launch of '{svcAppPath}': {validation}");
                        return;
                    }
                    Log.Information($"[DisplayWidgetCenter::ExecuteAIAgent] Strat AI Advisor: {svcAppPath}");
                    // The returned Process is not kept; AIAgentTerminate finds the agent again by
                    // process name.
                    Process.Start(svcAppPath);
                }
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::ExecuteAIAgent] Error: {ex.ToString()}");
            }
        }

        public void AIAgentTerminate()
        {
            try
            {
                var procs = Process.GetProcessesByName("BRIVERIASmartVoiceControl");
                foreach (var proc in procs)
                {
                    // Each process gets up to 3000 ms to exit and is not retried after that. An
                    // exception from any process leaves the loop, so later processes are not
                    // killed and the success line is not logged.
                    proc.Kill();
                    proc.WaitForExit(3000);
                }
                Log.Information($"[DisplayWidgetCenter::KillAIAgent] AI Advisor Process Kill !!");
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::KillAIAgent] Error: {ex.ToString()}");
            }
        }

        public void RestartAIAgent()
        {
            try
            {
                // ExecuteAIAgent launches only once IsTrustedConnectionState is false, which
                // happens when the pipe server reports the old agent's disconnect.
                AIAgentTerminate();
                ExecuteAIAgent();
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::RestartAIAgent] Error: {ex.ToString()}");
            }
        }

        public bool InitialAIAgent(AiAdvisorPage aiadvisorpage)
        {
            try
            {
                // Returns false only when no executable is found or an exception escapes; a
                // blocked or failed launch still returns true and starts the pipe server.
                if (!CheckIsAIAgentExist())
                    return false;
                ExecuteAIAgent();
                aiAdvisorPage = aiadvisorpage;
                // 在背景執行緒啟動 IPC Server，不阻塞 UI 主執行緒
                // Fire-and-forget：Named Pipe Server 啟動（可耗時數秒），
                // 必須避免同步等待造成 UI 卡住
                _ = Task.Run(async () => await StartIPCServices());
                // True means the server start was scheduled, not that it succeeded;
                // StartIPCServices logs its own failures.
                return true;
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::AiEngineInitial] Error: {ex.ToString()}");
                return false;
            }
        }

        public void AIAgentClose()
        {
            try
            {
                if (ipcThread != null) ipcThread.Abort();
                // Kills the agent processes but leaves the pipe server running; StopIPCServices
                // stops the server separately.
                AIAgentTerminate();
                Log.Information($"[DisplayWidgetCenter::AiAdvisorClose] IPC Thread Stop !!");
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::AiAdvisorClose] Error: {ex.ToString()}");
            }
        }

        private async Task StartIPCServices()
        {       
            try
            {
                // Use native Named Pipe IPC instead of TCP.
                _pipeServer = new PipeServer(_pipeName, _serverId);
                _pipeServer.ClientConnectedEvent += (sender, args) =>
                {
                    // Identified before the count changes: the check takes a while, and a disconnect
                    // handled meanwhile must not be undone by the trust set below.
                    bool isAIAgent = IsAIAgentClient(args.ClientProcessId);
                    int newCount;
                    lock (_countLock)
                    {
                        // Incremented and read inside the lock, so each connect works from the
                        // count its own increment produced.
                        _connectedCount++;
                        newCount = _connectedCount;
                    }
                    _isClientConnected = true;
                    // Only a sole connection from the agent itself is trusted; a second concurrent
                    // connection clears trust. That connection is then logged as a warning and the
                    // normal log line is skipped.
                    IsTrustedConnectionState = (newCount == 1) && isAIAgent;
                    if (newCount > 1)
                    {
                        Log.Warning(
                            $"[DisplayWidgetCenter::StartIPCServices] Unexpected: TestPipe has {newCount} concurrent connections (expected 0 or 1).");
                        return;
                    }
                    Log.Information($"[DisplayWidgetCenter::StartIPCServices] Client Connected. ConnectedCount={newCount}");
                };

                // Any disconnect clears IsTrustedConnectionState, even if another client stays
                // connected. For example, with two clients a disconnect leaves count 1 and no
                // trust, and the next connect makes count 2, so trust returns only after all
                // clients leave and the agent reconnects alone.
                _pipeServer.ClientDisconnectedEvent += (sender, args) =>
                {
                    int newCount;
                    lock (_countLock)
                    {
                        _connectedCount--;
                        // Only the reported value is clamped; _connectedCount itself can go below
                        // zero, and then a later connect yields 0 rather than 1, so
                        // IsTrustedConnectionState stays false.
                        newCount = Math.Max(0, _connectedCount);
                    }
                    _isClientConnected = newCount > 0;
                    IsTrustedConnectionState = false;
                    Log.Information($"[DisplayWidgetCenter::StartIPCServices] Client Disconnected. ConnectedCount={newCount}");
                };

                _pipeServer.MessageReceivedEvent += (sender, args) =>
                {
                    // HandleMessage catches its own exceptions, so none reach the pipe server's
                    // event dispatch.
                    HandleMessage(args.Message);
                };
                // All three handlers are attached before Start, so no connect, disconnect or
                // message can arrive without a handler.
                _pipeServer.Start();
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::StartIPCServices] Error: {ex.ToString()}");
            }
        }

        /// <summary>
        /// True only when the client process runs svcAppPath and that file passes the signature
        /// check; a client that can't be identified is not the agent.
        /// </summary>
        private static bool IsAIAgentClient(int processId)
        {
            try
            {
                // The path comparison ignores case, as Windows paths do, and && skips validation
                // entirely when the paths differ.
                return string.Equals(AppSyncChecker.GetProcessPath(processId), svcAppPath, StringComparison.OrdinalIgnoreCase)
                    && ExecutableCertificateValidator.ValidateBriveriaExecutable(svcAppPath, out _) == ExecutableValidationResult.Success;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void StopIPCServices()
        {
            try
            {
                // Setting _pipeServer to null makes every public Send method return early; the
                // count and both flags are reset here instead of waiting for disconnect events.
                if (_pipeServer != null)
                {
                    _pipeServer.Stop();
                    _pipeServer = null;
                }
                lock (_countLock)
                {
                    _connectedCount = 0;
                }
                _isClientConnected = false;
                IsTrustedConnectionState = false;
                Log.Information($"[DisplayWidgetCenter::StopIPCServices] IPC server stopped.");
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::StopIPCServices] Error: {ex.ToString()}");
            }
        }

        private void HandleMessage(IPCMessage ipcMessageObject)
        {
            try
            {
                if (ipcMessageObject == null)
                {
                    Log.Information($"[DisplayWidgetCenter::HandleMessage] Received Invalid Message");
                    return;
                }

                // Each inbound message's Sender becomes the receiver of later user config, event
                // and command sends, so those go to whichever client sent last.
                _clientId = ipcMessageObject.Sender;
                ReferralMessageToAiAdvisorPage(ipcMessageObject);
            }
            catch (Exception ex) 
            {
                Log.Error($"[DisplayWidgetCenter::HandleMessage] Error: {ex.ToString()}");
            }
        }

        private void ReferralMessageToAiAdvisorPage(IPCMessage ipcMessageObject) 
        {
            // no need to Check ipcMessageObject for AiAdvisor Page
            aiAdvisorPage.GetMessageFromIPCManager(ipcMessageObject);
        }

        public void SendMonitorConfig(string message, string receiver)
        {
            try
            {
                // _pipeServer is assigned on the background task started by InitialAIAgent, so
                // calls made before that task runs, or after StopIPCServices, return here without
                // sending.
                if (_pipeServer == null)
                    return;
                SendIPCMonitorConfig(message, receiver);
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::SendMonitorConfig] Error: {ex.ToString()}");
            }
        }

        public void SendUserConfig(UserConfigName configName, string value)
        {
            try
            {
                if (_pipeServer == null)
                    return;
                // Only UserToken has its real value kept out of the log line; every other config
                // name logs the value as given.
                if (configName == UserConfigName.UserToken)
                    Log.Information($"[DisplayWidgetCenter::SendUserConfig] configName: {configName.ToString()} ,value: 123456789");
                else
                    Log.Information($"[DisplayWidgetCenter::SendUserConfig] configName: {configName.ToString()} ,value: {value}");
                SendIPCUserConfig(configName, value);
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::SendUserConfig] Error: {ex.ToString()}");
            }
        }

        public void SendUserMessage(string value, string receiver)
        {
            try
            {
                if (_pipeServer == null)
                    return;
                SendIPCUserMessage(value, receiver);
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::SendUserConfig] Error: {ex.ToString()}");
            }
        }

        public void SendEvent(EventMessageType type, EventName name, string data)
        {
            try
            {
                if (_pipeServer == null)
                    return;
                SendIPCEvent(type, name, data);
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::SendEvent] Error: {ex.ToString()}");
            }
        }

        /// <summary>
        /// item is a setting name mapped by TransferToMonitorCommandNameType; an unrecognised name
        /// is sent as Brightness.
        /// </summary>
        public void SendCommandMessage(MonitorCommandType type, string value, string item)
        {
            try
            {
                if (_pipeServer == null)
                    return;
                SendIPCCommandMessage(type, value, item);
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::SendCommandMessage] Error: {ex.ToString()}");
            }
        }

        private void SendIPCMessage(IPCMessage message)
        {
            try
            {
                // True while at least one client is connected, whether or not IsAIAgentClient
                // identified it, so sending does not depend on IsTrustedConnectionState.
                if (!_isClientConnected)
                {
                    Log.Information($"[DisplayWidgetCenter::SendIPCMessage] Client not connected, skipping send.");
                    return;
                }
                var s = message.ToString();
                // Not awaited: the method returns once the send has started, and the Debug line
                // below is written before delivery completes. Send failures surface only in this
                // OnlyOnFaulted continuation, not in the catch below.
                _pipeServer.SendMessageAsync(message).ContinueWith(t =>
                {
                    if (t.IsFaulted)
                        Log.Error($"[DisplayWidgetCenter::SendIPCMessage] Async send error: {t.Exception?.GetBaseException()?.ToString()}");
                }, TaskContinuationOptions.OnlyOnFaulted);
                Log.Debug($"[DisplayWidgetCenter::SendIPCMessage] Sent:{s}");
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::SendIPCMessage] Error: {ex.ToString()}");
            }
        }

        private void SendIPCMonitorConfig(string msg, string receiver = "AIAgent")
        {
            try
            {
                var commandMsg = new MonitorConfigMessage() { MonitorConfig = msg, CommandType = MonitorConfigMessageType.Set };
                // Addressed to the receiver argument; the user config, event and command builders
                // instead address _clientId, the last inbound sender.
                var message = new IPCMessage() { MessageType = MessageType.MonitorConfig, Content = commandMsg, Receiver = receiver };
                SendIPCMessage(message);
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::SendIPCMonitorConfig] Error: {ex.ToString()}");
            }
        }

        private void SendIPCUserConfig(UserConfigName configName, string value, string receiver = "AIAgent")
        {
            try
            {
                var configMsg = new UserConfigMessage() { UserConfigName = configName, UserConfigValue = value, UserConfigMessageType = UserConfigMessageType.Set };
                // Receiver is _clientId, so the message goes to whoever sent last, starting from
                // "AIAgent".
                var message = new IPCMessage() { MessageType = MessageType.UserConfig, Content = configMsg, Receiver = _clientId };
                SendIPCMessage(message);
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::SendIPCUserConfig] Error: {ex.ToString()}");
            }
        }

        private void SendIPCUserMessage(string value, string receiver = "AIAgent")
        {
            try
            {
                var userMsg = new UserMessage() { Message = value };
                var message = new IPCMessage() { MessageType = MessageType.UserMessage, Content = userMsg, Receiver = receiver };
                SendIPCMessage(message);
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::SendIPCUserConfig] Error: {ex.ToString()}");
            }
        }

        private void SendIPCEvent(EventMessageType type, EventName name, string data, string receiver = "AIAgent")
        {
            try
            {
                var eventMsg = new EventMessage() { EventType = type, EventName = name, EventData = data };
                // Receiver is _clientId, as for user config messages.
                var message = new IPCMessage() { MessageType = MessageType.Event, Content = eventMsg, Receiver = _clientId };
                SendIPCMessage(message);
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::SendIPCEvent] Error: {ex.ToString()}");
            }
        }

        private void SendIPCCommandMessage(MonitorCommandType type, string value, string item)
        {
            try
            {
                // The name is mapped before the message is built; a null item throws inside the
                // mapping and is logged by the catch below.
                var commandMsg = new MonitorCommandMessage() { MonitorCommandType = type, MonitorCommandName = TransferToMonitorCommandNameType(item), MonitorCommandValue = value };
                var message = new IPCMessage() { MessageType = MessageType.MonitorCommand, Content = commandMsg, Receiver = _clientId };
                SendIPCMessage(message);
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::SendIPCCommandMessage] Error: {ex.ToString()}");
            }
        }

        /// <summary>
        /// Matching ignores case, for example "Brightness" or "BRIGHTNESS". Any name not listed
        /// maps to Brightness.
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
                    return MonitorCommandName.AiVisual;
                case "overdrive":
                    return MonitorCommandName.OverDrive;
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
                // Also reached for an empty string, so a misspelled name changes Brightness to the
                // given value.
                default:
                    return MonitorCommandName.Brightness;
            }
        }
    }
}
