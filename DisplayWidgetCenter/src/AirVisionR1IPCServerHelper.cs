/*
 * Runs an H.Pipes named-pipe server that a separate service process connects to as a client, and
 * carries DDC/CI-style requests to it as JSON R1SDKMessage round trips. Every request goes through
 * SendCommandAndWaitForReplyAsync, which registers a TaskCompletionSource under the message's
 * MessageId in pendingRequests, writes the JSON and waits; PipeServer_MessageReceived completes
 * the matching source when a reply carrying the same MessageId arrives. ConnectSDKAsync restarts
 * the service executable found by CheckR1SDKServiceFile and polls it with StartSDKConnection until
 * it reports ready. The connection flag is static, so one value is shared by every caller.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Markup;
using Serilog;
using H.Pipes;
using H.Pipes.Args;

using Newtonsoft.Json;
using static DisplayWidgetCenter.AirVisionIpcService;
using System.Collections.Generic;
using System.Security.Cryptography;
using Newtonsoft.Json.Serialization;
using System.Windows.Media.Animation;
using System.Threading;
using System.Windows;
using static DisplayWidgetCenter.VCPAPI;


namespace DisplayWidgetCenter
{
    public class AirVisionR1IPCServerHelper
    {
        /// <summary>
        /// Lazy&lt;T&gt; in its default mode builds the helper once, even under concurrent first
        /// access.
        /// </summary>
        private static readonly Lazy<AirVisionR1IPCServerHelper> instance =
                new Lazy<AirVisionR1IPCServerHelper>(() => new AirVisionR1IPCServerHelper());

        public delegate void ClientConnectCallback();
        /// <summary>
        /// Invoked from PipeServer_ClientConnected for each client that attaches; with no
        /// subscriber nothing is called.
        /// </summary>
        public ClientConnectCallback? ClientConnectEvent = null!;

        private readonly string pipeName = "R1SDKPipe";
        /// <summary>
        /// Stays null when the constructor finds no service executable, and
        /// SendCommandAndWaitForReplyAsync then returns null at once.
        /// </summary>
        private PipeServer<string> pipeServer;
        private CancellationTokenSource tokens;

        /// <summary>
        /// Set only by CheckR1SDKServiceFile when the executable exists; ExecuteR1SDKService does
        /// nothing while it is empty.
        /// </summary>
        private static string servicePath = string.Empty;
        /// <summary>
        /// Set true only by a successful ConnectSDKAsync, and set false by DisconnectSDKAsync or at
        /// the start of each connect attempt.
        /// </summary>
        public static bool IsConnected = false;

        // Pending requests waiting for a reply, keyed by messageId
        private readonly Dictionary<Guid, TaskCompletionSource<string>> pendingRequests
            = new Dictionary<Guid, TaskCompletionSource<string>>();

        public static AirVisionR1IPCServerHelper Instance => instance.Value;

        private AirVisionR1IPCServerHelper()
        {
            // This check also stores servicePath, which ExecuteR1SDKService needs; without the
            // executable no pipe server is created.
            if(!IsR1SDKServiceFileExist)
                return;

            pipeServer = new PipeServer<string>(pipeName);
            // All handlers are attached before StartAsync so that no early connection or message
            // is missed.
            pipeServer.MessageReceived += PipeServer_MessageReceived;
            pipeServer.ClientConnected += PipeServer_ClientConnected;
            pipeServer.ClientDisconnected += PipeServer_ClientDisconnected;
            tokens = new CancellationTokenSource();

            /// Start StartAsync asynchrnously and not wait for the task to complete
            _ = pipeServer.StartAsync(tokens.Token);
        }



        /// <summary>
        /// Checks whether the AirVision SDK service executable exists within the application's program data folder.
        /// </summary>
        /// <remarks>
        /// The path is constructed from the common application data folder, under
        /// "ProgramData\BRIVERIA\DisplayWidgetCenter\AirVisionXrealSDK". When found, it is stored for launching the service.
        /// </remarks>
        /// <returns>
        /// True if the service executable exists; otherwise false.
        /// </returns>
        private static bool CheckR1SDKServiceFile()
        {
            // Check if Service Application is installed in PROGRAMDATA directory
            string _programDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

            string destinationDirPath = Path.Combine(Path.Combine(Path.Combine(_programDataPath, "BRIVERIA"), "DisplayWidgetCenter"), "AirVisionXrealSDK");
            string _programDataFile = Path.Combine(destinationDirPath, "AirVisionService.exe");
            if (File.Exists(_programDataFile))
            {
                // Storing the path here is what later lets ExecuteR1SDKService launch the service.
                servicePath = _programDataFile;
                Log.Information("[DisplayWidgetLite::CheckProgramDataDirectory] AirVision SDK Path: " + _programDataFile);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Evaluated anew on every read, so each read touches the file system and refreshes
        /// servicePath when the file is found.
        /// </summary>
        public bool IsR1SDKServiceFileExist => CheckR1SDKServiceFile();

        public async Task<bool> GetGlassesConnectionAsync()
        {
            try
            {
                // The glasses count as connected only when the reply's Value is exactly 1; any
                // other value or any exception gives false.
                R1SDKMessage request = new R1SDKMessage
                {
                    CommandType = R1SDKMessageType.GetGlassesConnection
                };

                // Send Request and Wait for Response
                string receivedData = await Instance.SendCommandAndWaitForReplyAsync(request);
                R1SDKMessage response = JsonConvert.DeserializeObject<R1SDKMessage>(receivedData);
                Log.Information("[DisplayWidgetCenter::AirVisionDockVCPProtocol::GetGlassesConnectionAsync] response.Value: " + response.Value.ToString() + " Error: " + response.ErrorCode.ToString());

                if (response != null && response.Value == 1)
                {
                    Log.Information("[DisplayWidgetCenter::GetGlassesConnectionAsync::ConnectSDKAsync] Glasses is Connected !");
                    return true;
                }
                else
                   return false;
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::AirVisionDockVCPProtocol::GetGlassesConnectionAsync] Error: " + ex.ToString());
                return false;

            }
        }

        public async Task<bool> ConnectSDKAsync()
        {

            // If already connected, no need to reconnect
            if (IsConnected)
            {
                // Returns while the shared flag is set, without asking the service anything.
                return true;
            }

            // TRY TO disconnect SDK Server in advance (if Monitor plugged in).
            if (TerminateR1SDKService())
            {
                // Runs only when at least one old service process was killed, giving it a second
                // to exit before a new copy starts.
                await Task.Delay(1000); // Wait 1 sec for xsdk service terminate
            }
            // Launches the stored executable without waiting for it; readiness is judged only by
            // the replies below.
            ExecuteR1SDKService();

            // Cleared before the attempts so that a failed connect leaves the shared flag false.
            IsConnected = false;
            try
            {

                // The start request carries Value 1 and MaximumValue 1, and the reply must hold
                // Value 1 for the session to count as ready.
                R1SDKMessage request = new R1SDKMessage
                {
                    CommandType = R1SDKMessageType.StartSDKConnection,
                    MaximumValue = 1,
                    Value = 1
                };

                // Retry up to 5 times
                for (int attempt = 0; attempt <= 5; attempt++)
                {
                    try
                    {
                        // The loop runs attempts 0 to 5, six in all, and each attempt after the
                        // first waits 500 ms. Each attempt can wait up to 0.8 s for a client plus
                        // 5 s for a reply, so a service that never answers holds this method for
                        // about 6 × 5.8 s + 5 × 0.5 s = 37.3 s, plus the 1 s restart pause.
                        if (attempt > 0)
                        {
                            await Task.Delay(500); // optional wait between retries
                        }

                        // Send Request and Wait for Response
                        string receivedData = await Instance.SendCommandAndWaitForReplyAsync(request);
                        R1SDKMessage response = JsonConvert.DeserializeObject<R1SDKMessage>(receivedData);
                        Log.Information("[DisplayWidgetCenter::AirVisionDockVCPProtocol::ConnectSDKAsync] response.Value: " 
                                        + response.Value.ToString() + " Error: " + response.ErrorCode.ToString() + " RetryIndex: " + attempt.ToString());
                        
                        // A reply with any other Value does not stop the loop; the next attempt is
                        // made.
                        if (response != null && response.Value == 1)
                        {
                            Log.Information("[DisplayWidgetCenter::AirVisionDockVCPProtocol::ConnectSDKAsync] SDK Ready !");
                            IsConnected = true;
                            return true;
                        }

                    }
                    catch (Exception ex)
                    {
                        // A failed attempt is only logged, and the loop goes on.
                        Log.Error("[DisplayWidgetCenter::AirVisionDockVCPProtocol::ConnectSDKAsync] Error: " + ex.ToString());

                    }

                }
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::AirVisionDockVCPProtocol::ConnectSDKAsync] Error: " + ex.ToString());
                return false;

            }
            // Reached when all six attempts fail, with IsConnected left false.
            return false;
        }


        public async Task DisconnectSDKAsync()
        {

            try
            {

                R1SDKMessage request = new R1SDKMessage
                {
                    CommandType = R1SDKMessageType.StopSDKConnection,
                };

                // Send Request and Wait for Response
                string receivedData = await Instance.SendCommandAndWaitForReplyAsync(request);
                R1SDKMessage response = JsonConvert.DeserializeObject<R1SDKMessage>(receivedData);
                Log.Information("[DisplayWidgetCenter::AirVisionDockVCPProtocol::DisconnectSDKAsync] response.Value: " + response.Value.ToString() + " Error: " + response.ErrorCode.ToString());

                // Cleared only once a reply has arrived; if the request throws, the error is
                // logged and the flag keeps its old value.
                IsConnected = false;

            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::AirVisionDockVCPProtocol::DisconnectSDKAsync] Error: " + ex.ToString());
            }

        }



        #region ddc/ci

        public async Task<string> SDKGetCapabilityString()
        {
            try
            {
                R1SDKMessage request = new R1SDKMessage
                {
                    CommandType = R1SDKMessageType.GetCapabilities,
                };

                // Send Request and Wait for Response
                string receivedData = await Instance.SendCommandAndWaitForReplyAsync(request);
                R1SDKMessage response = JsonConvert.DeserializeObject<R1SDKMessage>(receivedData);

                // Any failure yields an empty string instead of an exception.
                return response.Capabilities;
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::AirVisionTCPIPProtocol::SDKGetCapabilityString] Error: " + ex.ToString());
                return string.Empty;
            }

        }
        public async Task SDKSetVCPCommand(byte vcpCode, int value)
        {
            try
            {
                // Value is cast to ushort without a range check, so in the default unchecked
                // context 70000 becomes 4464 and -1 becomes 65535.
                R1SDKMessage request = new R1SDKMessage
                {
                    CommandType = R1SDKMessageType.SetVCPFeature,
                    VCPCode = vcpCode,
                    Value = (ushort)value,
                };

                // Send Request and Wait for Response
                string receivedData = await Instance.SendCommandAndWaitForReplyAsync(request);
                // None of the reply's fields are used, and exceptions are logged rather than
                // passed to the caller.
                R1SDKMessage response = JsonConvert.DeserializeObject<R1SDKMessage>(receivedData);
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::AirVisionTCPIPProtocol::SetVCPCommand] Error: " + ex.ToString());

            }
        }

        /// <summary>
        /// Blocks the caller for up to about 5.8 s of waiting. The request runs on the thread pool,
        /// so its awaits do not need the calling thread's context. On
        /// false, value and maximum keep what was passed in.
        /// </summary>
        public bool SDKGetVCPCommand(byte vcpCode, ref int value, ref int maximum)
        {
            try
            {

                R1SDKMessage request = new R1SDKMessage
                {
                    CommandType = R1SDKMessageType.GetVCPFeature,
                    VCPCode = vcpCode,

                };

                // Send Request and Wait for Response
                string receivedData = Task.Run(() => Instance.SendCommandAndWaitForReplyAsync(request)).Result;
                R1SDKMessage response = JsonConvert.DeserializeObject<R1SDKMessage>(receivedData);

                // Both values are copied straight from the reply, whatever its ErrorCode holds.
                maximum = response.MaximumValue;
                value = response.Value;
                return true;
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::AirVisionTCPIPProtocol::GetVCPCommand] Error: " + ex.ToString());
                return false;

            }
        }
        #endregion

        private void ExecuteR1SDKService()
        {
            try
            {
                // An empty path means CheckR1SDKServiceFile has not found the executable, so
                // nothing is started.
                if (servicePath == string.Empty)
                {
                    return;
                }

                // Checked again, since the file can disappear after servicePath was stored.
                if (File.Exists(servicePath))
                {
                    Log.Information("[DisplayWidgetLite::ExecuteR1SDKService] Strat AI Advisor: " + servicePath);
                    // Returns once the process has launched; the service's pipe client may connect
                    // later.
                    System.Diagnostics.Process.Start(servicePath);
                }
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::ExecuteR1SDKService] Error: " + ex.ToString());
            }
        }


        public bool TerminateR1SDKService()
        {
            try
            {
                bool isFound = false;
                // Returns true if at least one process was killed; an exception from any Kill
                // stops the loop and returns false, even when some processes were already killed.
                foreach (var process in Process.GetProcessesByName("AirVisionService"))
                {
                    process.Kill();
                    isFound = true;
                    Log.Information("[DisplayWidgetLite::TerminateR1SDKService] AirVisionService Process Kill !!");
                }

                return isFound;
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::TerminateR1SDKService] Error: " + ex.ToString());
                return false;
            }

        }




        private void PipeServer_ClientDisconnected(object? sender, ConnectionEventArgs<string> e)
        {
            Console.WriteLine("Client disconnected: " + e.Connection.PipeName);
        }

        private void PipeServer_ClientConnected(object? sender, H.Pipes.Args.ConnectionEventArgs<string> e)
        {
            Console.WriteLine("Client connected: " + e.Connection.PipeName);
            // Runs on the pipe server's event thread for every client that connects.
            this.ClientConnectEvent?.Invoke();
        }


        public async Task<string> SendCommandAndWaitForReplyAsync(R1SDKMessage message, int timeoutMs = 5000)
        {
            // Without a pipe server, meaning the executable was absent at construction, the caller
            // gets null instead of an exception.
            if (pipeServer == null)
            {
                return null;
            }

            // Retry logic: 如果 ConnectedClients.Count == 0，最多檢查 5 次，每次等待 200ms
            int retryCount = 0;
            const int maxRetries = 5;

            while (retryCount < maxRetries)
            {

                // Checks for a client up to five times: the first four misses wait 200 ms each and
                // the fifth throws, so with no client the call fails after about 800 ms.
                if (pipeServer.ConnectedClients.Count == 0)
                {
                    if (retryCount < maxRetries - 1)
                    {
                        // 前 4 次失敗，等待 200ms
                        await Task.Delay(200);
                    }
                    else
                    {
                        // 第 5 次失敗，直接 throw
                        throw new InvalidOperationException("No clients connected after multiple retries.");
                    }

                }
                else
                {
                    // Registered before the write so that a reply arriving very quickly is still
                    // matched.
                    var tcs = new TaskCompletionSource<string>();
                    var messageId = message.MessageId;

                    lock (pendingRequestsLock)
                    {
                        // Assigning through the indexer means a second request with the same
                        // MessageId replaces the first one's entry, and only the newer one can be
                        // completed.
                        pendingRequests[messageId] = tcs;
                    }
                    try
                    {
                        await pipeServer.WriteAsync(JsonConvert.SerializeObject(message));
                        Console.WriteLine($"Sent command: {message.CommandType}, MessageId: {messageId}");

                        // Whichever finishes first wins, the reply or timeoutMs (5000 ms by
                        // default); the delay task is not cancelled when the reply wins.
                        var completedTask = await Task.WhenAny(tcs.Task, Task.Delay(timeoutMs));
                        if (completedTask == tcs.Task)
                        {
                            return await tcs.Task;
                        }
                        else
                        {
                            throw new TimeoutException($"No response received for message {messageId} within {timeoutMs}ms");
                        }
                    }
                    finally
                    {
                        lock (pendingRequestsLock)
                        {
                            // Removing the entry on every exit, timeout included, makes a late
                            // reply show up as unsolicited in PipeServer_MessageReceived.
                            pendingRequests.Remove(messageId);
                        }
                    }

                }
                // Reached only after a 200 ms wait with no client, because the connected branch
                // always returns or throws.
                retryCount++;
            }

            // 如果沒有成功執行，理論上不會到這裡，因為 5 次失敗已經 throw 了
            throw new InvalidOperationException("Failed to send command after multiple retries due to unknown reasons.");
        }

        /// <summary>
        /// Guards pendingRequests, which both the senders and the pipe server's receive handler
        /// read and write.
        /// </summary>
        private readonly object pendingRequestsLock = new object();
        private void PipeServer_MessageReceived(object? sender, ConnectionMessageEventArgs<string> e)
        {
            // Each incoming message is parsed as R1SDKMessage JSON, and its MessageId is what
            // pairs it with a waiting request.
            var message = JsonConvert.DeserializeObject<R1SDKMessage>(e.Message);
            Console.WriteLine($"Received message: {message.CommandType}, MessageId: {message.MessageId}");

            TaskCompletionSource<string> tcs = null;

            lock (pendingRequestsLock)
            {
                if (pendingRequests.TryGetValue(message.MessageId, out tcs))
                {
                    // Removed here as well as in the sender's finally block; whichever runs second
                    // finds nothing to remove.
                    pendingRequests.Remove(message.MessageId);
                }
            }

            if (tcs != null)
            {
                // The whole raw JSON string goes to the waiting sender, whose caller parses it
                // again.
                tcs.SetResult(e.Message);
                Console.WriteLine($"Completed pending request for MessageId: {message.MessageId}");
            }
            else
            {
                // Messages with no waiting request, such as replies that arrive after a timeout,
                // are only written to the console.
                Console.WriteLine($"Received unsolicited message: {message.CommandType}");
            }
        }
    }
}
