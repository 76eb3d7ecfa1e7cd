using H.Formatters;
using H.Pipes;
using H.Pipes.Args;
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Security;
using System.Threading;
using System.Threading.Tasks;

namespace DisplayWidgetCenter
{
    public class AirVisionR1IPCClientHelper
    {

        /// <summary>
        /// Lazy's default mode builds the instance once, even when first touched from several
        /// threads. Note that servicePath and IsConnected are static, so every instance shares
        /// them.
        /// </summary>
        private static readonly Lazy<AirVisionR1IPCClientHelper> instance =
            new Lazy<AirVisionR1IPCClientHelper>(() => new AirVisionR1IPCClientHelper());

        public static AirVisionR1IPCClientHelper Instance => instance.Value;

        /// <summary>
        /// -1 means "use the configured value". A caller therefore cannot pass -1 to get
        /// Task.Delay's infinite wait.
        /// </summary>
        private const int UseConfiguredTimeout = -1;
        private readonly R1IpcClientOptions options;
        private string pipeName => options.PipeName;
        private PipeClient<string> pipeClient;
        // Cancelled on pipe reset so an in-flight connect attempt stops cleanly.
        private CancellationTokenSource tokens;
        private static string servicePath = string.Empty;
        /// <summary>
        /// Set after a failed or cancelled connect. Only ResetPipeClientAsync clears it.
        /// </summary>
        private bool pipeClientNeedsReset;
        private bool isSdkHandshakeReady;

        private readonly SemaphoreSlim connectSemaphore = new SemaphoreSlim(1, 1);
        private readonly SemaphoreSlim pipeConnectionSemaphore = new SemaphoreSlim(1, 1);
        private readonly object pipeServerReadyLock = new object();
        private TaskCompletionSource<bool> pipeServerReady = CreateBoolCompletionSource();
        private readonly object sdkReadyLock = new object();
        private TaskCompletionSource<bool> sdkReady = CreateBoolCompletionSource();
        private readonly Dictionary<Guid, TaskCompletionSource<string>> pendingRequests = new Dictionary<Guid, TaskCompletionSource<string>>();
        private readonly object pendingRequestsLock = new object();
        /// <summary>
        /// Starts completed with true, so the first connect does not wait.
        /// </summary>
        private Task<bool> exitingServiceTask = Task.FromResult(true);

        /// <summary>
        /// Represents the callback method that is invoked when a client connects.
        /// Used for handling client connection events.
        /// </summary>
        public delegate void ClientConnectCallback();
        /// <summary>
        /// Represents a method that is called when a client disconnects.
        /// </summary>
        /// <remarks>This delegate is typically used to handle client disconnection events in scenarios
        /// such as network servers, pipes, or communication endpoints. Implementations should perform any necessary
        /// cleanup or notification logic when a client disconnects.</remarks>
        public delegate void ClientDisconnectCallback();

        /// <summary>
        /// Occurs when a client connects to the service.
        /// </summary>
        /// <remarks>Subscribe to this event to perform actions when a client connection is established.
        /// The event handler receives no arguments. This event is typically raised by the server component when a new
        /// client connection is accepted.</remarks>
        public ClientConnectCallback ClientConnectEvent;
        /// <summary>
        /// Occurs when a client is disconnected from the service.
        /// </summary>
        public ClientDisconnectCallback ClientDisconnectedEvent;
        /// <summary>
        /// Gets a value indicating whether the R1 SDK service installation file exists.
        /// </summary>
        public bool IsR1SDKServiceFileExist => CheckR1SDKServiceFile();
        /// <summary>
        /// Gets a value indicating whether the pipe connection is currently established.
        /// </summary>
        public bool IsPipeConnected => pipeClient != null && pipeClient.IsConnected;
        /// <summary>
        /// Gets a value indicating whether the R1 SDK pipe is connected and the manifest handshake
        /// has been received.
        /// </summary>
        public bool IsSdkReady => IsConnected && isSdkHandshakeReady;


        /// <summary>
        /// Creates boolean completion sources that are safe to complete from service and UI threads.
        /// Synchronous continuations would otherwise run on those threads as an IPC deadlock risk.
        /// </summary>
        /// <returns>A boolean task completion source configured to run continuations asynchronously.</returns>
        private static TaskCompletionSource<bool> CreateBoolCompletionSource()
        {
            return new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        }
        /// <summary>
        /// Creates string completion sources that are safe to complete from service and UI threads.
        /// Synchronous continuations would otherwise run on those threads as an IPC deadlock risk.
        /// </summary>
        /// <returns>A string task completion source configured to run continuations asynchronously.</returns>
        private static TaskCompletionSource<string> CreateStringCompletionSource()
        {
            return new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
        }

        private AirVisionR1IPCClientHelper()
            : this(R1IpcClientOptions.Default)
        {
        }

        public AirVisionR1IPCClientHelper(R1IpcClientOptions options)
        {
            this.options = options ?? throw new ArgumentNullException(nameof(options));
            // The lambda reads ServiceExecutablePath on every use, so disk is rechecked each time,
            // not once at construction.
            ServiceProcess = options.ServiceProcess
                ?? new AirVisionServiceProcess(() => ServiceExecutablePath);

            // Only initialize the pipe if the service actually exists on disk. When the SDK is
            // missing (e.g. the driver package isn't installed) the client idles until
            // EnsureServiceAndPipeAsync finds the service and lazily creates the pipe client.
            if (options.RequireInstalledService && !IsR1SDKServiceFileExist)
            {
                return;
            }

            InitializePipeClient();
        }

        /// <summary>
        /// Gets the abstraction over the AirVisionService process (testing seam).
        /// </summary>
        public IServiceProcess ServiceProcess { get; }

        /// <summary>
        /// Gets the path to the R1 SDK service executable (validating its presence first).
        /// </summary>
        public static string ServiceExecutablePath
        {
            get
            {
                // Called for its side effect of refreshing servicePath. If neither location
                // exists, the last path found is returned unchanged, or empty if none was ever
                // found.
                CheckR1SDKServiceFile();
                return servicePath;
            }
        }

        /// <summary>
        /// Creates the hardened formatter for the named pipe. Deserialization is locked down to
        /// <see cref="StringOnlySerializationBinder"/> so gadget types (e.g. System.Diagnostics.Process,
        /// ProcessStartInfo) cannot be instantiated from the wire.
        /// </summary>
        private static IFormatter CreateHardenedFormatter()
        {
            return new H.Formatters.BinaryFormatter
            {
                InternalFormatter =
                {
                    Binder = new StringOnlySerializationBinder()
                }
            };
        }

        /// <summary>
        /// Creates a fresh <see cref="PipeClient{string}"/> wired to the shared pipe name.
        /// </summary>
        private void InitializePipeClient()
        {
            pipeClient = CreatePipeClient();
            tokens = new CancellationTokenSource();
        }

        private PipeClient<string> CreatePipeClient()
        {
            // With AutoReconnect off, reconnection happens only through WaitForPipeServerAsync.
            // Every attempt therefore passes through the connection semaphore and, from
            // EnsureServiceAndPipeAsync, through the gate.
            PipeClient<string> client = new PipeClient<string>(pipeName, CreateHardenedFormatter())
            {
                AutoReconnect = false
            };
            client.MessageReceived += PipeClient_MessageReceived;
            client.Connected += PipeClient_Connected;
            client.Disconnected += PipeClient_Disconnected;
            client.ExceptionOccurred += PipeClient_ExceptionOccurred;
            return client;
        }

        private void DetachPipeClient(PipeClient<string> client)
        {
            client.MessageReceived -= PipeClient_MessageReceived;
            client.Connected -= PipeClient_Connected;
            client.Disconnected -= PipeClient_Disconnected;
            client.ExceptionOccurred -= PipeClient_ExceptionOccurred;
        }

        private void PipeClient_ExceptionOccurred(object sender, ExceptionEventArgs e)
        {
            Log.Warning("[AirVisionR1IPCClientHelper] Pipe client exception: " + e.Exception?.ToString());
        }

        /// <summary>
        /// Validates the existence of the R1 SDK service by checking predefined installation paths.
        /// </summary>
        /// <remarks>The method first checks the installation path within the vendor program files directory.
        /// If the service is not found there, it checks the DWC program data directory. If the service is found in
        /// either location, the path is stored in the <c>servicePath</c> variable for future use.</remarks>
        /// <returns><see langword="true"/> if the R1 SDK service executable is found in either the vendor program files or DWC
        /// program data directories; otherwise, <see langword="false"/>.</returns>
        private static bool CheckR1SDKServiceFile()
        {
            string briveriaInPFPath = Path.Combine(CommonPathProvider.BRIVERIAInProgramFilesFolderPath, "VirtualScreenWithXRealSDK", "AirVisionXrealSDK");
            string briveriaInPFServicePath = Path.Combine(briveriaInPFPath, "AirVisionService.exe");

            // The Program Files location wins when both copies exist.
            if (File.Exists(briveriaInPFServicePath))
            {
                servicePath = briveriaInPFServicePath;
                Log.Information("[DisplayWidgetCenter::CheckProgramFileDirectory] AirVision SDK Path: " + briveriaInPFServicePath);
                return true;
            }

            string dwcInPDPath = Path.Combine(CommonPathProvider.DWCInProgramDataFolderPath, "AirVisionXrealSDK");
            string dwcInPDServicePath = Path.Combine(dwcInPDPath, "AirVisionService.exe");

            if (File.Exists(dwcInPDServicePath))
            {
                servicePath = dwcInPDServicePath;
                Log.Information("[DisplayWidgetCenter::CheckProgramDataDirectory] AirVision SDK Path: " + dwcInPDServicePath);
                return true;
            }

            return false;
        }
        /// <summary>
        /// Indicates whether an R1 SDK service connection has been established and is currently active.
        /// </summary>
        /// <remarks>This flag is typically set to true when a connection with the R1 SDK service is
        /// successfully initialized, and reset to false when the connection is terminated. Consumers should check this
        /// property before attempting operations that require an active R1 SDK service connection.</remarks>
        public static bool IsConnected = false;

        // ===== SDK lifecycle gate =====
        //
        // The R1 lifecycle owner closes the command gate around attach / suspend / leave-oasis /
        // reset / page-exit and reopens it at a controlled point. CommandGate is a live field
        // (written by the lifecycle owner, read by command-send paths); the lock serialises
        // decision + send so a gate write cannot race past an in-flight command.
        private readonly object commandGateLock = new object();
        /// <summary>
        /// Read without the lock on paths that only need a snapshot, such as
        /// EnsureServiceAndPipeAsync and GateAllows. The lock is needed only where the decision
        /// must be atomic with the write start.
        /// </summary>
        private volatile CommandGate commandGate = CommandGate.Closed;
        private string commandBlockedReason = "R1 lifecycle owner has not enabled SDK commands.";

        /// <summary>
        /// Sets the command gate (called by the R1 lifecycle owner). A forbidden command is rejected
        /// before it can reach the SDK, so leftover display/audio commands never run in the wrong context.
        /// </summary>
        /// <param name="gate">The gate state to apply.</param>
        /// <param name="reason">Human-readable reason logged when a command is blocked.</param>
        public void SetLifecycleCommandGate(CommandGate gate, string reason)
        {
            lock (commandGateLock)
            {
                commandGate = gate;
                commandBlockedReason = string.IsNullOrEmpty(reason)
                    ? "R1 lifecycle command gate is closed."
                    : reason;
            }
            // Any non-open gate also drops handshake readiness, so after the gate reopens, data
            // commands wait for a new StartSDKConnection. This is called after the gate lock is
            // released, and MarkSdkNotReady takes its own lock.
            if (gate != CommandGate.Open)
            {
                MarkSdkNotReady(new InvalidOperationException(commandBlockedReason));
            }
        }

        /// <summary>
        /// Gets the current command gate state (observation, e.g. for tests).
        /// </summary>
        public CommandGate CurrentCommandGate => commandGate;

        /// <summary>
        /// Whether a command type is a service-owned lifecycle command that may be sent regardless of
        /// the gate (e.g. lifecycle stop during disconnect / page-exit teardown).
        /// </summary>
        private static bool IsLifecycleCommand(R1SDKMessageType commandType)
        {
            return commandType == R1SDKMessageType.StopHeadTracking
                || commandType == R1SDKMessageType.StopSDKConnection;
        }

        /// <summary>
        /// Whether the current gate permits sending <paramref name="commandType"/>.
        /// </summary>
        private bool GateAllows(R1SDKMessageType commandType)
        {
            // Read once into a local, so the switch judges a single gate value even if the field
            // changes meanwhile.
            var gate = commandGate;
            switch (gate)
            {
                case CommandGate.Open:
                    return true;
                // LifecycleOnly lets through only StopHeadTracking and StopSDKConnection, which is
                // what teardown paths send.
                case CommandGate.LifecycleOnly:
                    return IsLifecycleCommand(commandType);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Whether the gate is open, the pipe is connected AND the manifest handshake has completed.
        /// </summary>
        private bool IsCommandReady()
        {
            return commandGate == CommandGate.Open && IsPipeConnected && IsSdkReady;
        }

        /// <summary>
        /// Whether a command requires the manifest handshake to have completed first.
        /// </summary>
        private static bool RequiresSdkReady(R1SDKMessageType commandType)
        {
            // StartSDKConnection is the handshake itself. Making it wait for readiness would only
            // ever end in a timeout.
            return commandType != R1SDKMessageType.StartSDKConnection
                && !IsLifecycleCommand(commandType);
        }

        /// <summary>
        /// Called once the manifest handshake (XREAL_Connect) succeeded. Marks commands sendable.
        /// </summary>
        private void SignalSdkReady()
        {
            // Both flags are set before the source completes, so a woken waiter's IsSdkReady
            // recheck sees true.
            isSdkHandshakeReady = true;
            IsConnected = true;
            lock (sdkReadyLock)
            {
                sdkReady.TrySetResult(true);
            }
        }

        /// <summary>
        /// Forces the SDK back to the not-ready state (pipe teardown / service restart).
        /// </summary>
        private void MarkSdkNotReady(Exception exception = null)
        {
            isSdkHandshakeReady = false;
            IsConnected = false;
            lock (sdkReadyLock)
            {
                // Only an uncompleted source is completed with false. Current waiters are woken
                // immediately instead of running out their timeout.
                if (!sdkReady.Task.IsCompleted)
                {
                    sdkReady.TrySetResult(false);
                }
                // Replace the completion source so future waiters observe a fresh,
                // non-completed task until the next SignalSdkReady.
                sdkReady = CreateBoolCompletionSource();
            }
        }

        /// <summary>
        /// Waits for the manifest handshake to complete, bounded by <paramref name="timeoutMs"/>.
        /// Callers catch the timeout and surface it as a SDK-style 'not connected' reply.
        /// </summary>
        private async Task WaitForSdkReadyAsync(int timeoutMs)
        {
            if (IsSdkReady)
            {
                return;
            }

            Task readyTask;
            lock (sdkReadyLock)
            {
                // The flag is checked again under the lock. Otherwise the task captured could be a
                // fresh source swapped in right after a completed one, and the caller would wait
                // the full timeout for a handshake that already happened.
                if (IsSdkReady)
                {
                    return;
                }
                readyTask = sdkReady.Task;
            }

            Task completed = await Task.WhenAny(readyTask, Task.Delay(timeoutMs));
            // IsSdkReady is rechecked because MarkSdkNotReady completes the old source with false.
            // A waiter woken that way must still fail rather than treat the completion as success.
            if (completed != readyTask || !IsSdkReady)
            {
                throw new InvalidOperationException(
                    string.Format("R1 SDK handshake was not ready within {0}ms.", timeoutMs));
            }
            await readyTask;
        }

        /// <summary>
        /// Asynchronously starts head tracking, optionally overriding the preferred transport,
        /// UDP port and head-tracking frequency.
        /// </summary>
        /// <param name="preferredTransport">The preferred transport.</param>
        /// <param name="udpPort">The UDP port to use, or 0 to use the service default.</param>
        /// <param name="frequencyHz">The pose-subscription frequency in Hz.</param>
        /// <returns>
        /// The SDK <see cref="APIError"/>. Returns
        /// <see cref="APIError.NativeStartPerceptionFailed"/> if the command could
        /// not be confirmed because of a transport/timeout failure.
        /// </returns>
        public async Task<APIError> StartHeadTrackingAsync(
            TransportType preferredTransport = TransportType.Udp,
            int udpPort = 0,
            int frequencyHz = 120)
        {
            try
            {
                var command = new R1SDKMessage
                {
                    CommandType = R1SDKMessageType.StartHeadTracking,
                    PreferredTransport = preferredTransport,
                    UdpPort = udpPort,
                    HeadTrackingFrequencyHz = frequencyHz
                };

                string rawResponse = await SendCommandAndWaitForReplyAsync(command);
                var response = JsonConvert.DeserializeObject<R1SDKMessage>(rawResponse);
                Log.Information($"[AirVisionR1IPCClientHelper::StartHeadTrackingAsync] " +
                                $"ActualTransport={response?.ActualTransport}, " +
                                $"FrequencyHz={frequencyHz}, " +
                                $"Error={response?.ErrorCode}");
                // A null reply, a transport failure, a timeout or a gate refusal all map to
                // NativeStartPerceptionFailed.
                return response != null
                    ? response.ErrorCode
                    : APIError.NativeStartPerceptionFailed;
            }
            catch (Exception ex)
            {
                Log.Error("[AirVisionR1IPCClientHelper::StartHeadTrackingAsync] Error: " + ex.ToString());
                return APIError.NativeStartPerceptionFailed;
            }
        }

        /// <summary>
        /// Asynchronously stops R1 SDK head tracking.
        /// </summary>
        /// <returns>
        /// True if the service confirms the head-tracking pipeline stopped.
        /// Returns false on timeout, write failure, malformed response or service error.
        /// </returns>
        public async Task<bool> StopHeadTrackingAsync()
        {
            try
            {
                var command = new R1SDKMessage
                {
                    CommandType = R1SDKMessageType.StopHeadTracking
                };

                string rawResponse = await SendCommandAndWaitForReplyAsync(command);
                var response = JsonConvert.DeserializeObject<R1SDKMessage>(rawResponse);
                Log.Information($"[AirVisionR1IPCClientHelper::StopHeadTrackingAsync] " +
                                $"Error={response?.ErrorCode}");

                // Any error code other than Success, as well as every exception, reads as not
                // stopped.
                return response != null && response.ErrorCode == APIError.Success;
            }
            catch (Exception ex)
            {
                Log.Error("[AirVisionR1IPCClientHelper::StopHeadTrackingAsync] Error: " + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Asynchronously queries the AirVisionService for the R1 SDK glasses connection status.
        /// </summary>
        /// <remarks>This method interacts with the AirVisionService through a named pipe to retrieve the status of the R1 SDK glasses.  The response value from the service is used to determine whether the glasses are connected.</remarks>
        /// <returns><see langword="true"/> if the R1 SDK glasses are connected; otherwise, <see langword="false"/>.</returns>
        public async Task<bool> GetGlassesConnectionAsync()
        {
            try
            {
                var command = new R1SDKMessage
                {
                    CommandType = R1SDKMessageType.GetGlassesConnection,
                };

                R1SDKMessage response = JsonConvert.DeserializeObject<R1SDKMessage>(await SendCommandAndWaitForReplyAsync(command));
                Log.Information($"[DisplayWidgetCenter::AirVisionDockVCPProtocol::GetGlassesConnectionAsync] response.Value: {response?.Value} Error: {response?.ErrorCode}");

                // Only Value 1 means connected. False covers both disconnected glasses and any
                // failure to ask.
                if (response?.Value == 1)
                {
                    Log.Information("[DisplayWidgetCenter::GetGlassesConnectionAsync::ConnectSDKAsync] Glasses is Connected !");

                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::AirVisionDockVCPProtocol::GetGlassesConnectionAsync] Error: " + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Ensures that the R1 SDK service is running and that the pipe client can connect to the server.
        /// </summary>
        /// <remarks>This method attempts to connect to the server via the named pipe. If the connection fails,
        /// and the service is not already running, the method will start the service and wait for the server to
        /// become ready.</remarks>
        /// <returns><see langword="true"/> if the pipe client is successfully connected to the server; otherwise, <see
        /// langword="false"/>.</returns>
        public async Task<bool> EnsureServiceAndPipeAsync()
        {
            // Serialises callers so that two concurrent calls cannot both find the service stopped
            // and both launch it.
            await connectSemaphore.WaitAsync();
            try
            {
                // The closed gate forbids a (re)connect: an in-flight lazy connect attempt must not
                // reopen the command path. The lifecycle owner detaches R1 before suspend / leave-Oasis /
                // reset, so this only blocks stragglers.
                if (commandGate != CommandGate.Open)
                {
                    Log.Warning("[AirVisionR1IPCClientHelper::EnsureServiceAndPipeAsync] Blocked by lifecycle gate: {Reason}", commandBlockedReason);
                    return false;
                }

                if (IsPipeConnected) return true;
                // Any new connection needs a fresh handshake, so readiness is cleared before
                // connecting.
                MarkSdkNotReady(null);

                // When an installed service is not required, no file check or launch happens here.
                // Only the pipe wait runs.
                if (options.RequireInstalledService)
                {
                    if (!IsR1SDKServiceFileExist)
                    {
                        Log.Warning("[AirVisionR1IPCClientHelper::EnsureServiceAndPipeAsync] AirVisionService.exe is missing.");
                        return false;
                    }

                    if (pipeClient == null)
                    {
                        // The constructor skips pipe creation when the SDK file was missing; it has
                        // since been installed, so set up the pipe client now.
                        Log.Information("[AirVisionR1IPCClientHelper::EnsureServiceAndPipeAsync] Pipe client was not initialized at startup (SDK file was missing); initializing now.");
                        InitializePipeClient();
                    }

                    // This waits before checking for a running process. Otherwise a service that
                    // is still exiting would be counted as running and reused.
                    await WaitForExitingServiceAsync();

                    if (IsR1SDKServiceRunning())
                    {
                        Log.Information("[DisplayWidgetCenter::AirVisionDockVCPProtocol::ConnectSDKAsync] AirVisionService is already running. Reconnect pipe client.");
                        LogServiceInstances("reuse");
                    }
                    else
                    {
                        ExecuteR1SDKService();
                        // This gives the freshly started process a short head start to create its
                        // pipe server. The connect after it is still bounded by PipeServerWaitMs.
                        await Task.Delay(500);
                    }
                }

                return await WaitForPipeServerAsync(options.PipeServerWaitMs);
            }
            catch (Exception ex)
            {
                Log.Error("[AirVisionR1IPCClientHelper::EnsureServiceAndPipeAsync] Error: " + ex.ToString());
                MarkSdkNotReady(ex);
                return false;
            }
            finally
            {
                connectSemaphore.Release();
            }
        }

        /// <summary>
        /// Sends a single StartSDKConnection message and classifies the outcome.
        /// No retry loop. Callers own retry policy.
        /// </summary>
        public async Task<StartSdkConnectionResult> StartSdkConnectionOnceAsync(int attempt = 0)
        {
            var command = new R1SDKMessage
            {
                CommandType = R1SDKMessageType.StartSDKConnection,
                MaximumValue = 1,
                Value = 0
            };

            try
            {
                // Uses its own reply timeout, with the configured pipe wait.
                string rawResponse = await SendCommandAndWaitForReplyAsync(command, options.StartSdkReplyTimeoutMs, UseConfiguredTimeout);
                var response = JsonConvert.DeserializeObject<R1SDKMessage>(rawResponse);
                Log.Information($"[DisplayWidgetCenter::AirVisionDockVCPProtocol::ConnectSDKAsync] response.Value: {response?.Value} Error: {response?.ErrorCode} Attempt: {attempt} MessageId: {command.MessageId}");

                // Value 1 is the only success. Any other non-null reply is ConnectFailed. A null
                // payload, a timeout, a gate refusal or a disconnect all come back as NoReply.
                if (response?.Value == 1)
                {
                    Log.Information("[DisplayWidgetCenter::AirVisionDockVCPProtocol::ConnectSDKAsync] SDK Ready !");
                    // Releases every command queued in WaitForSdkReadyAsync.
                    SignalSdkReady();
                    return StartSdkConnectionResult.Connected;
                }

                if (response != null)
                {
                    Log.Warning("[AirVisionR1IPCClientHelper::StartSdkConnectionOnceAsync] XREAL_Connect failed (Attempt={Attempt}).", attempt);
                    return StartSdkConnectionResult.ConnectFailed;
                }

                return StartSdkConnectionResult.NoReply;
            }
            catch (Exception ex)
            {
                Log.Warning("[AirVisionR1IPCClientHelper::StartSdkConnectionOnceAsync] No reply (Attempt={Attempt}): {Error}", attempt, ex.Message);
                return StartSdkConnectionResult.NoReply;
            }
        }

        /// <summary>
        /// Asynchronously stops the R1 SDK head/SBS pipelines while preserving the SDK client connection.
        /// Returning to 2D must not dispose the SDK handle because audio/MCU stacks can still own it.
        /// </summary>
        /// <returns>A task that represents the asynchronous disconnect operation.</returns>
        public async Task DisconnectSDKAsync()
        {
            try
            {
                var command = new R1SDKMessage
                {
                    CommandType = R1SDKMessageType.StopSDKConnection
                };

                string rawResponse = await SendCommandAndWaitForReplyAsync(command);
                R1SDKMessage response = JsonConvert.DeserializeObject<R1SDKMessage>(rawResponse);
                Log.Information($"[DisplayWidgetCenter::AirVisionDockVCPProtocol::DisconnectSDKAsync] response.Value: {response.Value} Error: {response.ErrorCode}");
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::AirVisionDockVCPProtocol::DisconnectSDKAsync] Error: " + ex.ToString());
            }
            finally
            {
                // After de-initialize, a later return to 3D must re-run XREAL_Connect instead of
                // treating stale SBS/Identity state as collection-ready.
                MarkSdkNotReady(new InvalidOperationException("R1 SDK disconnected."));
            }
        }

        /// <summary>
        /// Retrieves the capability string from the AirVisionService over a named pipe.
        /// </summary>
        /// <remarks>This method sends a predefined command to the service and waits for its response.  If
        /// the service is unavailable or an error occurs, the method returns an empty string.</remarks>
        /// <returns>A <see cref="string"/> containing the capabilities reported by the service.  If the service is
        /// unavailable or an error occurs, an empty string is returned.</returns>
        public async Task<string> SDKGetCapabilityString()
        {
            try
            {
                var command = new R1SDKMessage
                {
                    CommandType = R1SDKMessageType.GetCapabilities,
                };

                R1SDKMessage response = JsonConvert.DeserializeObject<R1SDKMessage>(await SendCommandAndWaitForReplyAsync(command));
                // An empty string stands both for a service that reports no capabilities and for
                // any failure.
                return response?.Capabilities ?? string.Empty;
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::AirVisionTCPIPProtocol::SDKGetCapabilityString] Error: " + ex.ToString());
                return string.Empty;
            }
        }
        /// <summary>
        /// Sends a SDK Feature value command via a named pipe to set the VCP (Virtual Control Panel) code and its associated value.
        /// </summary>
        /// <remarks>This method constructs an <see cref="R1SDKMessage"/> with the specified VCP code and
        /// value,  serializes it to JSON, and sends it to a named pipe for processing. Any errors are logged.</remarks>
        /// <param name="vcpCode">The Virtual Control Panel (VCP) code to set. This identifies the control to be modified.</param>
        /// <param name="value">The value to assign to the specified  <paramref name="vcpCode"/>. Must be within the valid range for the
        /// control.</param>
        public async Task SDKSetVCPCommand(byte vcpCode, int value)
        {
            try
            {
                var command = new R1SDKMessage
                {
                    CommandType = R1SDKMessageType.SetVCPFeature,
                    VCPCode = vcpCode,
                    Value = (ushort)value
                };

                R1SDKMessage response = JsonConvert.DeserializeObject<R1SDKMessage>(await SendCommandAndWaitForReplyAsync(command));
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::AirVisionTCPIPProtocol::SetVCPCommand] Error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Sends a command to a named pipe to retrieve a specific VCP (Virtual Control Panel) value.
        /// </summary>
        /// <remarks>This method communicates with a named pipe to request the value of a specified VCP
        /// code. The response includes both the current value and the maximum allowable value for the VCP. If the
        /// named pipe is unavailable or an error occurs, the method will return <see langword="false"/>.</remarks>
        /// <param name="vcpCode">The VCP code representing the specific value to retrieve. Must be a valid VCP code supported by the target
        /// device.</param>
        /// <param name="value">When this method returns, contains the current value of the specified VCP code, if the operation succeeds;
        /// otherwise, undefined.</param>
        /// <param name="maximum">When this method returns, contains the maximum allowable value for the specified VCP code, if the operation
        /// succeeds; otherwise, undefined.</param>
        /// <returns><see langword="true"/> if the VCP value and maximum are successfully retrieved; otherwise, <see
        /// langword="false"/>.</returns>
        public bool SDKGetVCPCommand(byte vcpCode, ref int value, ref int maximum)
        {
            try
            {
                var command = new R1SDKMessage
                {
                    CommandType = R1SDKMessageType.GetVCPFeature,
                    VCPCode = vcpCode
                };

                // Blocks the calling thread until the async call finishes. With both waits at 5000
                // ms, that can be around 15000 ms plus the write timeout.
                R1SDKMessage response = JsonConvert.DeserializeObject<R1SDKMessage>(
                    Task.Run(() => SendCommandAndWaitForReplyAsync(command, timeoutMs: 5000, pipeServerWaitMs: 5000)).GetAwaiter().GetResult());
                if (response == null) return false;
                // The ref arguments are written only when a reply was parsed. On false they keep
                // the caller's values.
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

        /// <summary>
        /// Asynchronously retrieves the maximum value for a specified VCP command via a named pipe.
        /// </summary>
        /// <param name="vcpCode">The Virtual Control Panel (VCP) code representing the command for which the maximum value is requested.</param>
        /// <returns>
        /// A tuple containing:
        /// <list type="bullet">
        /// <item><description><c>Success</c>: A boolean indicating whether the operation succeeded.</description></item>
        /// <item><description><c>Value</c>: The current value of the specified VCP command, if the operation succeeds.</description></item>
        /// <item><description><c>Max</c>: The maximum value of the specified VCP command, if the operation succeeds.</description></item>
        /// </list>
        /// </returns>
        public async Task<(bool Success, int Value, int Max)> SDKGetVCPCommandAsync(byte vcpCode)
        {
            try
            {
                var command = new R1SDKMessage
                {
                    CommandType = R1SDKMessageType.GetVCPFeature,
                    VCPCode = vcpCode
                };

                R1SDKMessage response = JsonConvert.DeserializeObject<R1SDKMessage>(await SendCommandAndWaitForReplyAsync(command));
                return response != null
                    ? (true, (int)response.Value, (int)response.MaximumValue)
                    : (false, 0, 0);
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::AirVisionTCPIPProtocol::GetVCPCommandAsync] Error: " + ex.ToString());
                return (false, 0, 0);
            }
        }

        /// <summary>
        /// Executes the R1 SDK service if the specified file path exists.
        /// </summary>
        /// <remarks>This method starts the R1 SDK service using the executable located at <c>servicePath</c>.
        /// If the service path is empty or the file does not exist, the method takes no action. Any exceptions that
        /// occur during execution are logged using the <c>Log</c> utility.</remarks>
        private void ExecuteR1SDKService()
        {
            try
            {
                // Empty means no lookup has ever found the executable. File.Exists is checked
                // again because a stored path may since have disappeared.
                if (servicePath == string.Empty) return;

                if (File.Exists(servicePath))
                {
                    // Hold exclusive access to the executable while it is validated and launched.
                    using (Security.ExecutableCertificateValidator.LockForExclusiveAccess(servicePath))
                    {
                        // Verify the on-disk AirVisionService.exe before handing it to the
                        // process launcher. This blocks a swapped/unsigned binary from ever
                        // being invoked; any result other than ExecutableValidationResult.Success
                        // blocks the launch.
                        Security.ExecutableValidationResult check = Security.ExecutableCertificateValidator.ValidateBriveriaExecutable(servicePath, out _);
                        if (check != Security.ExecutableValidationResult.Success)
                        {
                            Log.Warning($"[DisplayWidgetCenter::ExecuteR1SDKService] Blocked launch of '{servicePath}': {check}");
                            return;
                        }

                        Log.Information("[DisplayWidgetCenter::ExecuteR1SDKService] Strat R1SDK Service: " + servicePath);
                        // Disposing the Process object releases only its handle; the service keeps
                        // running. The owned instance is recorded first, so later logs can tell it
                        // apart.
                        using (Process service = Process.Start(CreateR1SdkServiceStartInfo(servicePath)))
                        {
                            ServiceProcessInfo ownedInstance = AirVisionServiceProcess.TryDescribe(service);
                            if (ownedInstance != null)
                            {
                                ServiceProcess.RecordOwnedInstance(ownedInstance);
                            }
                        }
                        LogServiceInstances("launch");
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::ExecuteR1SDKService] Error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Launches AirVisionService directly (no shell) and hidden, without a console window.
        /// </summary>
        internal static ProcessStartInfo CreateR1SdkServiceStartInfo(string executablePath)
        {
            return new ProcessStartInfo
            {
                FileName = executablePath,
                WorkingDirectory = Path.GetDirectoryName(executablePath),
                UseShellExecute = false,
                CreateNoWindow = true,
                WindowStyle = ProcessWindowStyle.Hidden
            };
        }

        /// <summary>
        /// Determines whether the R1 SDK service process is currently running on the system.
        /// </summary>
        /// <remarks>This method checks for the presence of a process with the name "AirVisionService".  If
        /// the process exists, it indicates that the service is running; otherwise, it is not running.</remarks>
        /// <returns><see langword="true"/> if the "AirVisionService" process is running; otherwise, <see langword="false"/>.</returns>
        private bool IsR1SDKServiceRunning()
        {
            try
            {
                Process[] processes = Process.GetProcessesByName("AirVisionService");
                // The name is matched without the extension. Any process with that name counts,
                // including one started elsewhere.
                return processes.Length > 0;
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::IsR1SDKServiceRunning] Error: " + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Terminates all running instances of the AirVisionService process.
        /// </summary>
        /// <remarks>This method closes the command gate, then terminates every running service instance.
        /// Instances that do not exit within a short wait keep being awaited in the background so that a later
        /// connect waits for them. Any exceptions are logged.</remarks>
        /// <returns>
        /// True if at least one service instance was found. False if none was running
        /// or on an unexpected exception.
        /// </returns>
        public bool TerminateR1SDKService()
        {
            try
            {
                // Stop any further lifecycle commands against this service until it exits.
                SetLifecycleCommandGate(CommandGate.Closed, "R1 SDK service is being terminated.");

                bool anyInstance = false;
                var exitWaiters = new List<Task<bool>>();

                foreach (ServiceProcessInfo instance in ServiceProcess.GetRunningInstances())
                {
                    anyInstance = true;
                    // Per-instance wait so one slow exit does not serialize the rest.
                    Task<bool> exitTask = ServiceProcess.TerminateAndWaitAsync(
                        instance, TimeSpan.FromMilliseconds(options.ServiceExitWaitMs));
                    // Each slow instance blocks the caller for up to 3000 ms. Two lagging
                    // instances can therefore hold the caller for about 6000 ms before the rest is
                    // left to the background. If ServiceExitWaitMs is below 3000, the task
                    // finishes earlier with false.
                    if (exitTask.Wait(3000) && exitTask.Result)
                    {
                        Log.Information("[DisplayWidgetCenter::TerminateR1SDKService] AirVisionService Process Kill !! (" + instance + ", exited=True)");
                    }
                    else
                    {
                        Log.Warning("[DisplayWidgetCenter::TerminateR1SDKService] AirVisionService has not exited yet; waiting up to {WaitMs}ms in the background. {Instance}", options.ServiceExitWaitMs, instance);
                        exitWaiters.Add(exitTask);
                    }
                }

                if (exitWaiters.Count > 0)
                {
                    // Stay awaitable so EnsureServiceAndPipeAsync never races a dying service exe.
                    exitingServiceTask = Task.WhenAll(exitWaiters).ContinueWith(t =>
                        t.Status == TaskStatus.RanToCompletion && t.Result.All(r => r));
                }

                return anyInstance;
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::TerminateR1SDKService] Error: " + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Waits for the previous service instance to exit before reconnecting.
        /// </summary>
        private async Task WaitForExitingServiceAsync()
        {
            var waiter = exitingServiceTask;
            // Once the waiter has finished, its result is not inspected again. The error below is
            // logged only by a caller that actually had to wait.
            if (waiter.IsCompleted) return;

            Log.Information("[AirVisionR1IPCClientHelper::WaitForExitingServiceAsync] Waiting for the previous AirVisionService to exit before connecting.");
            // A false result is only logged; connecting continues even if the old instance is
            // still alive.
            if (!await waiter.ConfigureAwait(false))
            {
                Log.Error("[AirVisionR1IPCClientHelper::WaitForExitingServiceAsync] The previous AirVisionService did not exit within {WaitMs}ms.", options.ServiceExitWaitMs);
            }
        }

        private void LogServiceInstances(string reason)
        {
            try
            {
                ServiceProcessInfo ownedInstance = ServiceProcess.OwnedInstance;
                string version = ServiceProcess.GetExecutableVersion();

                foreach (ServiceProcessInfo instance in ServiceProcess.GetRunningInstances())
                {
                    Log.Information("[AirVisionR1IPCClientHelper] AirVisionService {Reason}: version={Version}, {Instance}, launchedByThisDwc={Owned}",
                        reason, version, instance, instance.Equals(ownedInstance));
                }
            }
            catch (Exception ex)
            {
                Log.Warning("[AirVisionR1IPCClientHelper::LogServiceInstances] " + ex.Message);
            }
        }

        private void PipeClient_Disconnected(object sender, ConnectionEventArgs<string> e)
        {
            Console.WriteLine("Disconnected from server: " + e.Connection.PipeName);
            // Readiness is dropped before pending requests are failed. Callers reacting to the
            // disconnect exception then already observe the not-ready state.
            MarkSdkNotReady(new InvalidOperationException("R1 SDK pipe server disconnected."));
            ResetPipeServerReady();
            CompletePendingRequests(new InvalidOperationException("R1 SDK pipe server disconnected."));
            ClientDisconnectedEvent?.Invoke();
        }

        private void PipeClient_Connected(object sender, ConnectionEventArgs<string> e)
        {
            Console.WriteLine("Connected to server: " + e.Connection.PipeName);
            SignalPipeServerReady();
            ClientConnectEvent?.Invoke();
        }

        /// <summary>
        /// Sends a command message to a pipe and waits for a response. Command timeout and Write timeout are split into separate handling. write_timeout should take the Pipe's readiness into account.
        /// </summary>
        /// <param name="message">The command message to be sent through the pipe</param>
        /// <param name="timeoutMs">Timeout in milliseconds until the reply is received</param>
        /// <param name="pipeServerWaitMs">Timeout in milliseconds until the pipe connection is established</param>
        /// <returns>The response message received from the pipe</returns>
        public async Task<string> SendCommandAndWaitForReplyAsync(R1SDKMessage message, int timeoutMs = UseConfiguredTimeout, int pipeServerWaitMs = UseConfiguredTimeout)
        {
            if (timeoutMs == UseConfiguredTimeout)
            {
                timeoutMs = options.ReplyTimeoutMs;
            }

            if (pipeServerWaitMs == UseConfiguredTimeout)
            {
                pipeServerWaitMs = options.PipeServerWaitMs;
            }

            // pipeClient stays null only when construction skipped it because the executable was
            // missing. EnsureServiceAndPipeAsync creates it later.
            if (pipeClient == null)
            {
                Log.Warning("[AirVisionR1IPCClientHelper::SendCommandAndWaitForReplyAsync] Blocked: pipe client is not initialized.");
                throw new InvalidOperationException("R1 SDK pipe client is not initialized.");
            }

            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            // Gate check before anything else: a forbidden command must not even wait on the pipe.
            ThrowIfGateForbids(message.CommandType);

            if (!await WaitForPipeServerAsync(pipeServerWaitMs))
            {
                MarkSdkNotReady(new InvalidOperationException(
                    string.Format("Pipe server was not connected within {0}ms.", pipeServerWaitMs)));
                Log.Warning("[AirVisionR1IPCClientHelper::SendCommandAndWaitForReplyAsync] Pipe readiness timeout. Command={CommandType}, TimeoutMs={TimeoutMs}", message.CommandType, pipeServerWaitMs);
                throw new InvalidOperationException(
                    string.Format("Pipe server was not connected within {0}ms.", pipeServerWaitMs));
            }

            // After the pipe is up, commands other than StartSDKConnection and lifecycle commands
            // must also wait for the manifest handshake to complete.
            if (RequiresSdkReady(message.CommandType))
            {
                try
                {
                    await WaitForSdkReadyAsync(timeoutMs);
                }
                catch (Exception ex)
                {
                    Log.Warning("[AirVisionR1IPCClientHelper::SendCommandAndWaitForReplyAsync] SDK readiness unavailable. Command={CommandType}, Error={Error}", message.CommandType, ex.Message);
                    throw;
                }
            }

            var tcs = CreateStringCompletionSource();
            Guid messageId = message.MessageId;
            lock (pendingRequestsLock)
            {
                // The waiter is registered before the write starts. A reply that arrives while
                // WriteAsync is still completing then finds its entry, instead of being dropped as
                // a reply with no pending request.
                pendingRequests[messageId] = tcs;
            }

            try
            {
                using (var writeCts = new CancellationTokenSource(options.WriteTimeoutMs))
                {
                    try
                    {
                        // Re-check the gate and start the send atomically: SetLifecycleCommandGate writes under
                        // this same lock, so a gate write cannot slip in between the decision and the WriteAsync start.
                        Task writeTask;
                        lock (commandGateLock)
                        {
                            ThrowIfGateForbids(message.CommandType);
                            writeTask = pipeClient.WriteAsync(JsonConvert.SerializeObject(message), writeCts.Token);
                        }
                        // The write is awaited outside the gate lock. Only its start has to be
                        // atomic with the gate decision, and holding the lock across I/O would
                        // stall SetLifecycleCommandGate for as long as the write takes.
                        await writeTask;
                    }
                    catch (OperationCanceledException)
                    {
                        // Normalise so callers don't need to know it was a write timeout.
                        throw new TimeoutException(string.Format(
                            "Writing message {0} to the pipe did not complete within {1}ms",
                            messageId, options.WriteTimeoutMs));
                    }
                }

                // The reply timer starts only after the write finishes. The worst case is
                // therefore additive: the pipe wait, then up to timeoutMs for the handshake, then
                // WriteTimeoutMs, then timeoutMs for the reply. With 5000/5000 that is roughly
                // 15000 ms plus the write timeout.
                Task timeoutTask = Task.Delay(timeoutMs);
                Task completedTask = await Task.WhenAny(tcs.Task, timeoutTask);
                if (completedTask == timeoutTask)
                {
                    throw new TimeoutException(string.Format(
                        "No response received for message {0} within {1}ms",
                        messageId, timeoutMs));
                }

                // If the pipe disconnects, CompletePendingRequests faults this source, so the
                // await rethrows that InvalidOperationException rather than returning a string.
                return await tcs.Task;
            }
            finally
            {
                // Runs on success, write timeout, reply timeout and disconnect alike, so entries
                // never accumulate. Remove on an id already taken by PipeClient_MessageReceived is
                // harmless.
                lock (pendingRequestsLock)
                {
                    pendingRequests.Remove(messageId);
                }
            }
        }

        /// <summary>
        /// Throws <see cref="InvalidOperationException"/> when the current gate forbids the
        /// command. Display/audio commands are refused while Closed or LifecycleOnly.
        /// </summary>
        private void ThrowIfGateForbids(R1SDKMessageType commandType)
        {
            if (GateAllows(commandType))
            {
                return;
            }

            Log.Warning(
                "[AirVisionR1IPCClientHelper::SendCommandAndWaitForReplyAsync] Blocked by lifecycle gate. Command={CommandType}, Gate={Gate}, Reason={Reason}",
                commandType, commandGate, commandBlockedReason);
            throw new InvalidOperationException(commandBlockedReason);
        }

        private void PipeClient_MessageReceived(object sender, ConnectionMessageEventArgs<string> e)
        {
            R1SDKMessage response;
            try
            {
                // e is ConnectionMessageEventArgs<string>; e.Message is already the decoded payload.
                response = JsonConvert.DeserializeObject<R1SDKMessage>(e.Message);
            }
            catch (Exception ex)
            {
                Log.Warning("[AirVisionR1IPCClientHelper] Failed to parse pipe message. Error={Error}", ex.Message);
                return;
            }

            // Newtonsoft returns null for a JSON payload of "null", which has no MessageId to
            // match.
            if (response == null)
            {
                Log.Warning("[AirVisionR1IPCClientHelper] Ignored empty pipe message.");
                return;
            }

            TaskCompletionSource<string> waiter = null;
            lock (pendingRequestsLock)
            {
                // Lookup and removal happen under one lock, so each request completes at most
                // once. A second reply carrying the same MessageId is logged as dropped.
                if (pendingRequests.TryGetValue(response.MessageId, out waiter))
                {
                    pendingRequests.Remove(response.MessageId);
                }
            }

            if (waiter != null)
            {
                // Completed outside the lock. Continuations run asynchronously, so the pipe read
                // thread never runs the caller's code. The raw string is handed on, and callers
                // deserialize it themselves.
                waiter.TrySetResult(e.Message);
            }
            else
            {
                // Replies that arrive after their sender timed out land here, because the sender's
                // finally block has already removed the entry.
                Log.Information("[AirVisionR1IPCClientHelper] Dropped reply with no pending request. CommandType={CommandType}, MessageId={MessageId}, Value={Value}",
                    response.CommandType, response.MessageId, response.Value);
            }
        }

        /// <summary>
        /// Ensures that the pipe server is connected and ready within a specified timeout.
        /// </summary>
        /// <remarks>This method attempts to establish a connection to the pipe server asynchronously. If
        /// the connection fails or the timeout elapses, the pipe client is flagged for a reset before the next
        /// connection attempt.</remarks>
        /// <param name="timeoutMs">The maximum time, in milliseconds, to wait for the pipe server to become ready.</param>
        /// <returns>A task that represents the asynchronous operation. The task result indicates whether the pipe
        /// client is connected.</returns>
        private async Task<bool> WaitForPipeServerAsync(int timeoutMs)
        {
            if (pipeClient == null)
            {
                return false;
            }

            if (pipeClient.IsConnected)
            {
                return true;
            }

            // If the semaphore is not acquired within timeoutMs, another caller is mid-connect,
            // and this caller reports whatever state has been reached. A caller that does acquire
            // it late then allows a further timeoutMs for its own connect. With 5000 ms that is up
            // to about 10000 ms in total.
            bool acquired = await pipeConnectionSemaphore.WaitAsync(timeoutMs);
            if (!acquired)
            {
                return pipeClient.IsConnected;
            }

            try
            {
                // A concurrent connect attempt may have connected while this caller waited on the gate.
                if (pipeClient.IsConnected)
                {
                    return true;
                }

                // A client left connecting or flagged after a failed attempt is replaced rather
                // than reused. Its previous connect was cancelled or faulted.
                if (pipeClientNeedsReset || pipeClient.IsConnecting)
                {
                    await ResetPipeClientAsync();
                }

                // The attempt is linked to the shared token source, so ResetPipeClientAsync aborts
                // it, and CancelAfter bounds it by timeoutMs.
                using (var attempt = CancellationTokenSource.CreateLinkedTokenSource(tokens.Token))
                {
                    attempt.CancelAfter(timeoutMs);
                    try
                    {
                        await pipeClient.ConnectAsync(attempt.Token);
                    }
                    catch (OperationCanceledException)
                    {
                        // A cancelled connect marks the client for replacement on the next
                        // attempt.
                        pipeClientNeedsReset = true;
                        Log.Warning(
                            "[AirVisionR1IPCClientHelper::WaitForPipeServerAsync] Pipe server was not reachable within {TimeoutMs}ms. Pipe={Pipe}",
                            timeoutMs, pipeName);
                        return false;
                    }
                }

                return pipeClient.IsConnected;
            }
            catch (Exception ex)
            {
                pipeClientNeedsReset = true;
                Log.Error("[AirVisionR1IPCClientHelper::WaitForPipeServerAsync] Error: " + ex.ToString());
                return false;
            }
            finally
            {
                pipeConnectionSemaphore.Release();
            }
        }

        /// <summary>
        /// Asynchronously resets the pipe client by disposing the existing instance and creating a new one.
        /// </summary>
        /// <remarks>This method ensures that any existing pipe client is properly disposed of before
        /// creating a new instance. It also logs the reset operation for diagnostic purposes.</remarks>
        /// <returns>A task that represents the asynchronous reset operation.</returns>
        private async Task ResetPipeClientAsync()
        {
            Log.Information("[AirVisionR1IPCClientHelper] Resetting PipeClient.");
            // Handlers are detached from the old client before it is disposed. A Disconnected
            // event raised during disposal then cannot mark the SDK not ready or fail pending
            // requests that now belong to the new client.
            PipeClient<string> oldClient = pipeClient;
            DetachPipeClient(oldClient);

            // Cancel the old token source (aborting any in-flight connect) before re-binding.
            tokens.Cancel();
            tokens = new CancellationTokenSource();

            // The new client and a cleared flag are in place before the old client is disposed.
            // Disposal is best effort and may throw, and that must not leave the helper without a
            // usable client.
            pipeClient = CreatePipeClient();
            pipeClientNeedsReset = false;
            lock (pipeServerReadyLock)
            {
                // The new client has not connected yet, so readiness starts over with a fresh,
                // uncompleted source.
                pipeServerReady = CreateBoolCompletionSource();
            }

            try
            {
                await oldClient.DisposeAsync();
            }
            catch
            {
                // Best effort: the client may fail to dispose while aborting a mid-flight handshake.
            }

            Log.Information("[AirVisionR1IPCClientHelper] PipeClient reset complete.");
        }

        /// <summary>
        /// Signals that the pipe server is ready for communication.
        /// </summary>
        /// <remarks>This method sets the result of the pipe server readiness task to <see
        /// langword="true"/>, indicating that the server is prepared to handle pipe communication.</remarks>
        private void SignalPipeServerReady()
        {
            lock (pipeServerReadyLock)
            {
                pipeServerReady.TrySetResult(true);
            }
        }

        /// <summary>
        /// Resets the readiness state of the pipe server to its initial, unready state.
        /// </summary>
        /// <remarks>This method is thread-safe. If the current readiness task is already completed, it
        /// will be replaced with a new, non-completed task. After this method is called, the server will need to signal
        /// readiness again to be considered ready for communication.</remarks>
        private void ResetPipeServerReady()
        {
            lock (pipeServerReadyLock)
            {
                if (pipeServerReady.Task.IsCompleted)
                {
                    pipeServerReady = CreateBoolCompletionSource();
                }
            }
        }

        /// <summary>
        /// Completes all pending requests with the specified exception if they are not already completed.
        /// </summary>
        /// <remarks>This method ensures that all outstanding tasks or requests are aborted gracefully by
        /// marking them as faulted with the provided exception. It is thread-safe and can be called from multiple
        /// threads.</remarks>
        /// <param name="exception">The exception to set on all pending requests. This value must not be null.</param>
        private void CompletePendingRequests(Exception exception)
        {
            List<TaskCompletionSource<string>> waiters;
            lock (pendingRequestsLock)
            {
                // A snapshot is taken and cleared under the lock, and the sources are completed
                // outside it. TrySetException ignores sources that a racing reply already
                // completed.
                waiters = pendingRequests.Values.ToList();
                pendingRequests.Clear();
            }

            foreach (TaskCompletionSource<string> waiter in waiters)
            {
                waiter.TrySetException(exception);
            }
        }
    }
}
