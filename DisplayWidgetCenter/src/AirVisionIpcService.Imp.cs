/*
 * Hosts a DisplayIpc named-pipe server for a companion SDK process and passes each incoming
 * message's content on as a plain string through the MessageReceived event. The first read of
 * Instance runs the private constructor, which starts the server on a pool thread without waiting,
 * so right after that read the server may not be running yet, or may never run if startup threw.
 * Incoming messages travel from the server's MessageReceivedEvent through HandleMessage, which
 * records the sender, to OnMessageReceived. Two static-style helpers find the SDK executable under
 * the common application data folder and kill its running processes by name.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Windows;
using System.Diagnostics;
using DisplayIpc;
using Serilog;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Concurrent;

namespace DisplayWidgetCenter
{
    // Singleton service to manage all IPC communication
    public sealed class AirVisionIpcService
    {
        //Singleton instance
        private static readonly Lazy<AirVisionIpcService> _ipcInstance =
                new Lazy<AirVisionIpcService>(() => new AirVisionIpcService());

        /// <summary>
        /// Lazy&lt;T&gt; in its default mode builds the instance once, even when several threads
        /// read this property at the same moment.
        /// </summary>
        public static AirVisionIpcService Instance => _ipcInstance.Value;

        // Semaphore to control access to the message queue
        private static readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);


        // Property to store pipe server instance
        private IPipeServer _pipeServer;
        private readonly string _pipeName = "TestPipe"; // Communication Channel 名稱，用於標識 pipe 連線
        private readonly string _serverId = "DWC";
        /// <summary>
        /// Starts with a default and is overwritten by the Sender of every valid incoming message,
        /// so it holds the most recent sender.
        /// </summary>
        private string _clientId = "XRealSDK";

        // C# event for message handling
        public event Action<string> MessageReceived;

        // Constructor - Private for singleton
        private AirVisionIpcService()
        {
            // Start IPC services
            _ = Task.Run(async () => await StartIPCServices());
        }

        /// <summary>
        /// Returns an empty string when the executable is absent; otherwise the path is
        /// BRIVERIA\DisplayWidgetCenter\XRealSDK\XRealSDK.exe under the common application data
        /// folder.
        /// </summary>
        public static string GetXRealSDKFilePath()
        {
            // Check if Service Application is installed in PROGRAMDATA directory
            string _programDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

            string destinationDirPath = Path.Combine(Path.Combine(Path.Combine(_programDataPath, "BRIVERIA"), "DisplayWidgetCenter"), "XRealSDK");
            string _programDataFile = Path.Combine(destinationDirPath, "XRealSDK.exe");
            if (File.Exists(_programDataFile))
            {
                Log.Information("[DisplayWidgetLite::CheckProgramDataDirectory] XRealSDK.exe: " + _programDataFile);
                return _programDataFile;
            }
            return string.Empty;
        }



        // Initialize and start the IPC pipe server
        private async Task StartIPCServices()
        {

            try
            {
                // If the PipeServer constructor throws, the error is only logged and _pipeServer
                // stays null, which makes SendMonitorConfig return early.
                _pipeServer = new PipeServer(_pipeName, _serverId);
                _pipeServer.ClientConnectedEvent += (sender, args) =>
                {
                    Log.Information("[DisplayWidgetLite::StartIPCServices] Client Connected");

                };

                _pipeServer.ClientDisconnectedEvent += (sender, args) =>
                {
                    Log.Information("[DisplayWidgetLite::StartIPCServices] Client Disconnected");
                };

                // Handle received messages
                _pipeServer.MessageReceivedEvent += (sender, args) =>
                {
                    // HandleMessage runs synchronously on whatever thread the server raises this
                    // event on, so MessageReceived subscribers also run there and need the WPF
                    // dispatcher to touch UI.
                    HandleMessage(args.Message);
                };

                // The handlers are attached before Start, so no connect or message event raised
                // once the server runs is missed.
                _pipeServer.Start();
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::StartIPCServices] Error: " + ex.ToString());
            }
        }

        // Handle incoming messages from client
        private void HandleMessage(IPCMessage ipcMessageObject)
        {
            if (ipcMessageObject == null)
            {
                Log.Information("[DisplayWidgetLite::HandleMessage] Received Invalid Message");
                return;
            }
            // With several senders this keeps only the last one's id.
            _clientId = ipcMessageObject.Sender;
            // Subscribers receive the content's ToString text, not the content object.
            OnMessageReceived(ipcMessageObject.Content.ToString());
        }

        public void XRealSDKTerminate()
        {


            try
            {
                // Every process with that name is killed; if one Kill throws, the loop stops, the
                // rest keep running and the error is logged.
                foreach (var process in Process.GetProcessesByName("XRealSDK"))
                {
                    process.Kill();
                }

                Log.Information("[DisplayWidgetLite::XRealSDKTerminate] XReal SDK Process Kill !!");


            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::XRealSDKTerminate] Error: " + ex.ToString());
            }
        }


        public async Task SendCommandAsync(string command)
        {

            await _semaphore.WaitAsync();
            try
            {
            }
            finally
            {
                _semaphore.Release();
            }
            return;

        }

        // Raise C# event
        private void OnMessageReceived(string message)
        {
            // With no subscribers the message is dropped without error.
            MessageReceived?.Invoke(message);
        }

        public void SendMonitorConfig(string message, string receiver)
        {
            try
            {
                if (_pipeServer == null)
                    return;

            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::SendMonitorConfig] Error: " + ex.ToString());
            }
        }
    }
}
