using DisplayIpc;
using DisplayWidgetCenter.VirtualScreenSettings;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Reached only through Instance; the private constructor and the Lazy field create one
    /// instance on first access, and Lazy's default mode makes that creation thread-safe.
    /// </summary>
    public sealed class VirtualScreenIpcService
    {
        private static readonly Lazy<VirtualScreenIpcService> _ipcInstance
                = new Lazy<VirtualScreenIpcService>(() => new VirtualScreenIpcService());
        /// <summary>
        /// Only a diagnostic: after 20 seconds without a reply a warning is logged, but the
        /// ApplyModeProfile wait itself keeps going.
        /// </summary>
        private static readonly TimeSpan ApplyModeProfileReplyDiagnosticThreshold = TimeSpan.FromSeconds(20);

        private readonly string _pipeName = $"VirtualScreenPipe";
        private readonly string _serverId = "DWC";
        /// <summary>
        /// Overwritten with the Sender of every non-null incoming message in HandleMessageAsync.
        /// </summary>
        private string _clientId = "XRealSDK";

        internal const string VirtualScreenProcessName = "VirtualScreen";
        /// <summary>
        /// Client id under which VirtualScreen registers on the pipe; registration and disconnect
        /// matching use it, and it is the default receiver of every command.
        /// </summary>
        private const string LegacyAirVisionIpcClientId = "AirVision";
        private const int GracefulShutdownTimeoutMs = 3000;
        private const int ForceKillWaitTimeoutMs = 2000;
        /// <summary>
        /// CaptureVirtualScreenRouteWait starts a delay of this length next to the readiness task,
        /// paired with a slow-start warning.
        /// </summary>
        private const int VirtualScreenReadyDiagnosticThresholdMs = 15000;

        private IRoutedPipeServer? _pipeServer;
        /// <summary>
        /// Tracking state for a process launched here: the Process object, its PID and the route
        /// snapshot the launch is bound to. They are set together in
        /// TrackLaunchedVirtualScreenProcess and cleared together in
        /// ClearTrackedVirtualScreenProcess.
        /// </summary>
        private Process? _launchedVirtualScreenProcess;
        private int? _launchedVirtualScreenPid;
        private TrackedVirtualScreenRoute? _launchedVirtualScreenRoute;
        private string? _lastLaunchedArguments;
        /// <summary>
        /// Static, so every lease in this class goes through one serializer; it orders server
        /// start, launches, sends, registration and exit handling against each other.
        /// </summary>
        private static readonly VirtualScreenOperationSerializer _operationSerializer = new VirtualScreenOperationSerializer();
        /// <summary>
        /// _virtualScreenLifecycleSync is taken outside _virtualScreenRouteSync wherever the two
        /// nest, and every change to the route's generation or connection happens while the
        /// lifecycle lock is held.
        /// </summary>
        private readonly object _virtualScreenLifecycleSync = new object();
        private readonly object _virtualScreenRouteSync = new object();
        /// <summary>
        /// Connection ids that belonged to an ended route. Registrations and disconnects from any
        /// of them are ignored, so a late message on an old pipe connection cannot bind or tear
        /// down a newer route. Compared ordinally.
        /// </summary>
        private readonly HashSet<string> _retiredVirtualScreenConnections =
            new HashSet<string>(StringComparer.Ordinal);
        /// <summary>
        /// Changed only under _virtualScreenRouteSync: the bound connection stays null until a
        /// registration, the ready flag is set by registration and cleared by reset, and the
        /// generation goes up by one on each reset.
        /// </summary>
        private string? _virtualScreenRouteConnectionId;
        private bool _isVirtualScreenRouteReady;
        private long _virtualScreenRouteGeneration;
        /// <summary>
        /// Cancelled and replaced on every reset, so tokens captured for an older generation report
        /// cancellation.
        /// </summary>
        private CancellationTokenSource _virtualScreenRouteReset =
            new CancellationTokenSource();
        /// <summary>
        /// Completed with true when a connection registers for the current generation and with
        /// false when that generation is reset; each reset installs a new source.
        /// </summary>
        private TaskCompletionSource<bool> _virtualScreenRouteReady =
            CreateRouteReadySource();
        /// <summary>
        /// ApplyModeProfile calls waiting for their reply, keyed by request id. An entry is added
        /// before the command is sent and removed by the matching reply, by the caller's finally
        /// block, or by a route reset that faults it.
        /// </summary>
        private readonly ConcurrentDictionary<string, TaskCompletionSource<string>> _pendingApplyModeProfileReplies =
            new ConcurrentDictionary<string, TaskCompletionSource<string>>(StringComparer.Ordinal);
        public static VirtualScreenIpcService Instance => _ipcInstance.Value;
        /// <summary>
        /// Raised with the string form of each message content that is not consumed as an
        /// ApplyModeProfile reply.
        /// </summary>
        public event Action<string>? MessageReceived;
        /// <summary>
        /// Raised after a route reset ends the runtime lifetime; VirtualScreenProcessExited below
        /// is raised after a tracked launched process exits.
        /// </summary>
        public event Action? VirtualScreenClosed;
        public event Action? VirtualScreenProcessExited;

        private VirtualScreenIpcService() { }
        /// <summary>
        /// Exposes the static serializer so other internal code can take the same lease.
        /// </summary>
        internal VirtualScreenOperationSerializer OperationSerializer => _operationSerializer;

        /// <summary>
        /// Returns the full path of the SDK executable under the common application data folder, or
        /// an empty string when the file is absent; only success is logged.
        /// </summary>
        public static string GetXRealSDKFilePath()
        {
            string xrealInProgramDataPath = System.IO.Path.Combine(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "BRIVERIA", "DisplayWidgetCenter", "XRealSDK"), "XRealSDK.exe");
            if (File.Exists(xrealInProgramDataPath))
            {
                Serilog.Log.Information($"[DisplayWidgetCenter::CheckProgramDataDirectory] XRealSDK.exe: {xrealInProgramDataPath}");
                return xrealInProgramDataPath;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Prefers the install under the program files folder, then the copy under the program data
        /// folder. When neither exists it still returns the preferred path, so callers must check
        /// File.Exists themselves, as EnsureVirtualScreenRunningAsync does.
        /// </summary>
        public static string GetVirtualScreenExecutablePath()
        {
            string preferredPath = Path.Combine(CommonPathProvider.BRIVERIAInProgramFilesFolderPath, "VirtualScreenWithXRealSDK", VirtualScreenProcessName, "VirtualScreen.exe");
            if (File.Exists(preferredPath))
            {
                return preferredPath;
            }

            string fallbackPath = Path.Combine(CommonPathProvider.DWCInProgramDataFolderPath, VirtualScreenProcessName, "VirtualScreen.exe");
            if (File.Exists(fallbackPath))
            {
                return fallbackPath;
            }

            return preferredPath;
        }

        /// <summary>
        /// Idempotent: under the serializer lease, the server is created only while _pipeServer is
        /// null. A failed start leaves it null, so a later call tries again.
        /// </summary>
        public async Task EnsureServerStartedAsync()
        {
            using var lease = await _operationSerializer.EnterAsync();
            if (_pipeServer != null)
            {
                return;
            }

            StartIPCServices();
        }

        /// <summary>
        /// Caller holds the serializer lease. Connect events are only logged, disconnects go to
        /// NotifyVirtualScreenClientDisconnected and messages go to HandleMessageAsync.
        /// </summary>
        private void StartIPCServices()
        {
            try
            {
                _pipeServer = new PipeServer(_pipeName, _serverId);
                _pipeServer.ClientConnectedEvent += (sender, args) =>
                {
                    Serilog.Log.Information($"[DisplayWidgetCenter::StartIPCServices] Client Connected");
                };
                _pipeServer.ClientDisconnectedEvent += (sender, args) =>
                {
                    NotifyVirtualScreenClientDisconnected(args.ClientId, args.ConnectionId);
                };
                // An async lambda on a void event is async void, so an unhandled exception would
                // be raised on the synchronization context; each one is caught and logged here
                // instead.
                _pipeServer.MessageReceivedEvent += async (sender, args) =>
                {
                    try
                    {
                        await HandleMessageAsync(args.Message, args.ConnectionId);
                    }
                    catch (Exception ex)
                    {
                        Serilog.Log.Error($"[DisplayWidgetCenter::HandleMessageAsync] Error: {ex.ToString()}");
                    }
                };
                // Start is called after all handlers are attached, so the first connection and
                // message already reach them.
                _pipeServer.Start();
                Serilog.Log.Information($"[DisplayWidgetCenter::EnsureServerStartedAsync] IPC server started. PipeName: {_pipeName}");
            }
            catch (Exception e)
            {
                // Resetting to null lets a later EnsureServerStartedAsync retry instead of seeing
                // a half-started server.
                _pipeServer = null;
                Serilog.Log.Error($"[DisplayWidgetCenter::StartIPCServices] Error: {e.ToString()}");
                throw;
            }
        }

        /// <summary>
        /// Only disconnects of the legacy client end the route, and only when they belong to it.
        /// Example: generation 4 bound to connection c2; a disconnect from c1, retired or simply
        /// not c2, is logged and ignored, while a disconnect from c2 resets generation 4 to 5 and
        /// raises VirtualScreenClosed. When no connection is bound yet, any non-retired disconnect
        /// ends the current generation.
        /// </summary>
        internal void NotifyVirtualScreenClientDisconnected(string? clientId, string? connectionId)
        {
            Serilog.Log.Information($"[DisplayWidgetCenter::StartIPCServices] Client Disconnected: {clientId ?? "<empty>"}, connection: {connectionId ?? "<empty>"}");

            if (IsLegacyAirVisionIpcClient(clientId))
            {
                lock (_virtualScreenLifecycleSync)
                {
                    // Snapshot taken under the route lock; the lifecycle lock, still held, keeps
                    // registrations and other resets from changing the route before
                    // TryEndVirtualScreenRuntimeLifetime runs.
                    long endedGeneration;
                    string? endedConnectionId;
                    bool retiredConnection;
                    lock (_virtualScreenRouteSync)
                    {
                        endedGeneration = _virtualScreenRouteGeneration;
                        endedConnectionId = _virtualScreenRouteConnectionId;
                        retiredConnection = !string.IsNullOrEmpty(connectionId) &&
                            _retiredVirtualScreenConnections.Contains(connectionId);
                    }

                    if (retiredConnection || (!string.IsNullOrEmpty(endedConnectionId) &&
                        !string.Equals(endedConnectionId, connectionId, StringComparison.Ordinal)))
                    {
                        Serilog.Log.Information($"[DisplayWidgetCenter::NotifyVirtualScreenClientDisconnected] Ignored stale legacy AirVision IPC disconnect. Connection: {connectionId ?? "<empty>"}, active connection: {endedConnectionId ?? "<empty>"}, route generation: {endedGeneration}");
                        return;
                    }

                    // Passing the snapshot generation and connection makes the reset a no-op if
                    // the route moved on; the disconnecting connection id is retired as well.
                    TryEndVirtualScreenRuntimeLifetime(
                        "VirtualScreen legacy IPC client disconnected",
                        endedGeneration,
                        endedConnectionId,
                        connectionId);
                }
            }
        }

        /// <summary>
        /// Order matters: a registration binds the route first, _clientId is then updated, and only
        /// after that is the content checked as an ApplyModeProfile reply. Everything not consumed
        /// as a reply, registration events included, is raised through MessageReceived as its
        /// string form.
        /// </summary>
        private async Task HandleMessageAsync(IPCMessage? ipcMessageObject, string? connectionId)
        {
            if (ipcMessageObject == null)
            {
                Serilog.Log.Information($"[DisplayWidgetCenter::HandleMessage] Received Invalid Message");
                return;
            }

            if (IsVirtualScreenRegistration(ipcMessageObject))
            {
                // The current-connection lookup is passed as a delegate so it is read only once
                // the serializer lease is held.
                await NotifyVirtualScreenRegistrationAsync(
                    connectionId,
                    () => _pipeServer?.GetClientConnectionId(LegacyAirVisionIpcClientId));
            }

            _clientId = ipcMessageObject.Sender;
            if (TryResolvePendingApplyModeProfileReply(ipcMessageObject.Content))
            {
                return;
            }

            OnMessageReceived(ipcMessageObject.Content.ToString());
        }

        /// <summary>
        /// Consumes an incoming ApplyModeProfile command as a reply only when its Param yields a
        /// request id with a pending waiter; the waiter receives the whole Param string. With no
        /// request id, or no waiter because it already completed, was faulted or never existed, it
        /// returns false and the message goes on to MessageReceived.
        /// </summary>
        private bool TryResolvePendingApplyModeProfileReply(BaseMessage? content)
        {
            if (content is not AirVisionCommand command
                || !string.Equals(command.Method, "ApplyModeProfile", StringComparison.Ordinal))
            {
                return false;
            }

            string? requestId = VirtualScreenSettings.ApplyModeProfileIpcContract.TryExtractRequestId(command.Param);
            if (string.IsNullOrEmpty(requestId))
            {
                return false;
            }

            // TryRemove makes the match single-use: a second reply with the same id finds nothing
            // and is treated as an ordinary message.
            if (!_pendingApplyModeProfileReplies.TryRemove(requestId, out TaskCompletionSource<string>? pending))
            {
                return false;
            }

            pending.TrySetResult(command.Param);
            return true;
        }

        /// <summary>
        /// All four must hold: an Event message type, EventMessage content, the RegisterClient
        /// event name and a sender matching the legacy client id in any casing.
        /// </summary>
        internal static bool IsVirtualScreenRegistration(IPCMessage? message)
        {
            return message.MessageType == MessageType.Event
                   && message.Content is EventMessage eventMessage
                   && eventMessage.EventName == EventName.RegisterClient
                   && IsLegacyAirVisionIpcClient(message.Sender);
        }

        /// <summary>
        /// Captures the current route generation together with its readiness task
        /// and reset token.
        /// </summary>
        internal VirtualScreenRouteWaitOperation CaptureVirtualScreenRouteWait()
        {
            // The three values are read in one lock section so they all describe the same
            // generation; reading them separately could pair a new readiness task with an old
            // reset token.
            Task<bool> routeReady;
            long routeGeneration;
            CancellationToken routeReset;
            lock (_virtualScreenRouteSync)
            {
                routeGeneration = _virtualScreenRouteGeneration;
                routeReset = _virtualScreenRouteReset.Token;
                routeReady = _virtualScreenRouteReady.Task;
            }

            // The delay task starts now, so the 15-second slow-start warning is timed from the
            // capture, not from when the wait is awaited.
            return new VirtualScreenRouteWaitOperation(
                routeGeneration,
                routeReady,
                Task.Delay(VirtualScreenReadyDiagnosticThresholdMs),
                () => Serilog.Log.Warning("[DisplayWidgetCenter::CaptureVirtualScreenRouteWait] VirtualScreen route over legacy AirVision IPC is still not ready after the 15-second slow-start diagnostic threshold."),
                routeReset);
        }

        /// <summary>
        /// A captured generation counts as current only while it is still the live generation, a
        /// connection has registered for it and its reset token is not cancelled.
        /// </summary>
        internal bool IsVirtualScreenRouteCurrent(long routeGeneration)
        {
            lock (_virtualScreenRouteSync)
            {
                return IsVirtualScreenRouteCurrentLocked(routeGeneration);
            }
        }

        /// <summary>
        /// Caller must hold _virtualScreenRouteSync. Example: captured 7 with live generation 7 but
        /// no registration yet gives false; after registration it gives true; after any reset the
        /// live generation is 8, and 7 stays false from then on.
        /// </summary>
        private bool IsVirtualScreenRouteCurrentLocked(long routeGeneration)
        {
            return _isVirtualScreenRouteReady
                   && _virtualScreenRouteGeneration == routeGeneration
                   && !_virtualScreenRouteReset.IsCancellationRequested;
        }

        internal long GetVirtualScreenRouteGeneration()
        {
            lock (_virtualScreenRouteSync)
            {
                return _virtualScreenRouteGeneration;
            }
        }

        /// <summary>
        /// Blocking wrapper: the caller's thread waits for the async registration, including the
        /// wait for the serializer lease.
        /// </summary>
        internal void NotifyVirtualScreenRegistration(string? connectionId, Func<string?> getCurrentConnectionId)
        {
            NotifyVirtualScreenRegistrationAsync(connectionId, getCurrentConnectionId)
                .GetAwaiter()
                .GetResult();
        }

        /// <summary>
        /// Binds a registering connection to the route. It must still be the connection the
        /// transport reports for the legacy client and must not be retired, and a different
        /// connection already bound is ended first. Example: generation 5 bound to c1 and c2
        /// registers: generation 5 is reset with c1 retired and VirtualScreenClosed raised, then c2
        /// is bound to generation 6 and the generation-6 readiness task completes with true.
        /// </summary>
        internal async Task NotifyVirtualScreenRegistrationAsync(string? connectionId, Func<string?> getCurrentConnectionId)
        {
            // A registration without a connection id cannot be matched to a transport connection,
            // so it is dropped.
            if (string.IsNullOrEmpty(connectionId))
            {
                Serilog.Log.Information($"[DisplayWidgetCenter::NotifyVirtualScreenRegistration] Ignored stale legacy AirVision IPC registration. Connection: {connectionId ?? "<empty>"}");
                return;
            }
            if (getCurrentConnectionId == null)
            {
                throw new ArgumentNullException(nameof(getCurrentConnectionId));
            }

            // The lease orders this against launches, sends and exit handling;
            // ConfigureAwait(false) lets the rest run off the caller's context.
            using var lease = await _operationSerializer.EnterAsync().ConfigureAwait(false);
            // If the transport already reports another connection for the legacy client, this
            // registration came from one that has since been replaced.
            string? currentConnectionId = getCurrentConnectionId();
            if (!string.Equals(currentConnectionId, connectionId, StringComparison.Ordinal))
            {
                Serilog.Log.Information($"[DisplayWidgetCenter::NotifyVirtualScreenRegistration] Ignored stale legacy AirVision IPC registration. Connection: {connectionId}, current transport connection: {currentConnectionId ?? "<empty>"}");
                return;
            }

            lock (_virtualScreenLifecycleSync)
            {
                string? replacedConnectionId;
                long replacedGeneration;
                lock (_virtualScreenRouteSync)
                {
                    // Only Add touches this set, so a connection retired by an earlier reset can
                    // never bind again.
                    if (_retiredVirtualScreenConnections.Contains(connectionId))
                    {
                        Serilog.Log.Information($"[DisplayWidgetCenter::NotifyVirtualScreenRegistration] Ignored retired legacy AirVision IPC connection. Connection: {connectionId}, route generation: {_virtualScreenRouteGeneration}");
                        return;
                    }

                    replacedConnectionId = _virtualScreenRouteConnectionId;
                    replacedGeneration = _virtualScreenRouteGeneration;
                }

                // The replaced connection is ended with its own generation and id as expectations,
                // which retires it and bumps the generation before the new binding.
                if (!string.IsNullOrEmpty(replacedConnectionId) &&
                    !string.Equals(replacedConnectionId, connectionId, StringComparison.Ordinal))
                {
                    TryEndVirtualScreenRuntimeLifetime(
                        "VirtualScreen legacy IPC connection replaced",
                        replacedGeneration,
                        replacedConnectionId);
                }

                long routeGeneration;
                TaskCompletionSource<bool> routeReady;
                // The retired check is repeated because the first lock section was released before
                // the reset ran.
                lock (_virtualScreenRouteSync)
                {
                    if (_retiredVirtualScreenConnections.Contains(connectionId))
                    {
                        return;
                    }

                    _virtualScreenRouteConnectionId = connectionId;
                    _isVirtualScreenRouteReady = true;
                    routeGeneration = _virtualScreenRouteGeneration;
                    routeReady = _virtualScreenRouteReady;
                }

                // A launch tracked before this registration is bound here;
                // BindFirstNewRegistration gets the generation, the connection and whether the
                // launched process is still alive. A different instance coming back means the
                // binding changed, which is logged.
                var tracked = _launchedVirtualScreenRoute;
                if (tracked != null)
                {
                    _launchedVirtualScreenRoute = tracked.BindFirstNewRegistration(
                        routeGeneration,
                        connectionId,
                        IsTrackedVirtualScreenProcessAliveForRegistration());
                    if (!ReferenceEquals(tracked, _launchedVirtualScreenRoute))
                    {
                        Serilog.Log.Information($"[DisplayWidgetCenter::NotifyVirtualScreenRegistration] Bound tracked VirtualScreen.exe to Route generation {routeGeneration}, connection: {connectionId}");
                    }
                }

                // Completed only after all state is updated; the source runs continuations
                // asynchronously, so waiters do not resume inside the lifecycle lock.
                routeReady.TrySetResult(true);
                Serilog.Log.Information($"[DisplayWidgetCenter::NotifyVirtualScreenRegistration] VirtualScreen route over legacy AirVision IPC is ready. Route generation: {routeGeneration}, connection: {connectionId}");
            }
        }

        /// <summary>
        /// Ends the current route with no expectations and retires whatever connection the
        /// transport currently reports for the legacy client, so that connection cannot register
        /// again. Unlike TryEndVirtualScreenRuntimeLifetime, it does not raise VirtualScreenClosed.
        /// </summary>
        internal void InvalidateVirtualScreenRoute(string reason)
        {
            lock (_virtualScreenLifecycleSync)
            {
                ResetVirtualScreenRoute(reason, currentTransportConnectionId: GetCurrentVirtualScreenConnectionId());
            }
        }

        /// <summary>
        /// Publishes a fresh route generation and cancels waiters on the prior one,
        /// while new readers wait for readiness.
        /// </summary>
        private bool ResetVirtualScreenRoute(
            string reason,
            long? expectedRouteGeneration = null,
            string? expectedConnectionId = null,
            string? currentTransportConnectionId = null)
        {
            TaskCompletionSource<bool> oldReady;
            CancellationTokenSource oldReset;
            long endedGeneration;
            long nextGeneration;
            lock (_virtualScreenRouteSync)
            {
                // Returns false without change when the caller's expectations no longer hold: a
                // given generation must equal the live one, and a given connection must equal the
                // bound one. A null generation or empty connection matches anything, so
                // InvalidateVirtualScreenRoute and shutdown always reset.
                if ((expectedRouteGeneration.HasValue && _virtualScreenRouteGeneration != expectedRouteGeneration.Value)
                    || (!string.IsNullOrEmpty(expectedConnectionId)
                        && !string.Equals(
                            _virtualScreenRouteConnectionId,
                            expectedConnectionId,
                            StringComparison.Ordinal)))
                {
                    Serilog.Log.Information($"[DisplayWidgetCenter::ResetVirtualScreenRoute] Ignored stale lifecycle callback. Expected generation: {(expectedRouteGeneration.HasValue ? expectedRouteGeneration.Value.ToString() : "<any>")}, current generation: {_virtualScreenRouteGeneration}, expected connection: {expectedConnectionId ?? "<any>"}, current connection: {_virtualScreenRouteConnectionId ?? "<empty>"}, reason: {reason}");
                    return false;
                }

                _isVirtualScreenRouteReady = false;
                oldReady = _virtualScreenRouteReady;
                oldReset = _virtualScreenRouteReset;
                endedGeneration = _virtualScreenRouteGeneration;
                // Both the bound connection and the transport's current one are retired; the
                // second covers a connection that is open but has not registered yet.
                if (!string.IsNullOrEmpty(_virtualScreenRouteConnectionId))
                {
                    _retiredVirtualScreenConnections.Add(_virtualScreenRouteConnectionId!);
                }
                if (!string.IsNullOrEmpty(currentTransportConnectionId))
                {
                    _retiredVirtualScreenConnections.Add(currentTransportConnectionId!);
                }

                _virtualScreenRouteConnectionId = null;
                // Example: ending generation 3 leaves generation 4 with no connection, not ready,
                // a fresh readiness source and a fresh token.
                _virtualScreenRouteGeneration++;
                nextGeneration = _virtualScreenRouteGeneration;
                _virtualScreenRouteReady = CreateRouteReadySource();
                _virtualScreenRouteReset = new CancellationTokenSource();
            }

            // Completion and cancellation happen after the route lock is released: waiters on the
            // old generation see false and a cancelled token, and pending ApplyModeProfile replies
            // fail with InvalidOperationException naming the reason.
            oldReady.TrySetResult(false);
            oldReset.Cancel();
            FaultPendingApplyModeProfileReplies(reason);
            Serilog.Log.Information($"[DisplayWidgetCenter::ResetVirtualScreenRoute] VirtualScreen route over legacy AirVision IPC reset. Ended generation: {endedGeneration}, next generation: {nextGeneration}, reason: {reason}");
            return true;
        }

        /// <summary>
        /// Keys are snapshotted so entries can be removed while iterating; an entry whose reply
        /// arrived first is already gone, and TryRemove skips it.
        /// </summary>
        private void FaultPendingApplyModeProfileReplies(string reason)
        {
            foreach (string requestId in _pendingApplyModeProfileReplies.Keys.ToArray())
            {
                if (_pendingApplyModeProfileReplies.TryRemove(
                        requestId,
                        out TaskCompletionSource<string>? pending))
                {
                    pending.TrySetException(new InvalidOperationException(
                        "VirtualScreen route over legacy AirVision IPC was reset while awaiting an ApplyModeProfile reply. Reason: " + reason));
                }
            }
        }

        /// <summary>
        /// Asks the pipe server which connection currently carries the legacy client; null while
        /// the server is not started.
        /// </summary>
        private string? GetCurrentVirtualScreenConnectionId()
        {
            return _pipeServer?.GetClientConnectionId(LegacyAirVisionIpcClientId);
        }

        /// <summary>
        /// RunContinuationsAsynchronously keeps awaiters from running inline inside TrySetResult,
        /// which is called here while locks are held.
        /// </summary>
        private static TaskCompletionSource<bool> CreateRouteReadySource() =>
            new TaskCompletionSource<bool>(
                TaskCreationOptions.RunContinuationsAsynchronously);

        /// <summary>
        /// Kills every running process with the SDK's process name; any error stops the loop and is
        /// only logged.
        /// </summary>
        public void XRealSDKTerminate()
        {
            try
            {
                Process[] runningXRealSDKProcesses = Process.GetProcessesByName("XRealSDK");
                foreach (Process process in runningXRealSDKProcesses)
                {
                    process.Kill();
                }

                Serilog.Log.Information($"[DisplayWidgetCenter::XRealSDKTerminate] XReal SDK Process Kill !!");
            }
            catch (Exception ex)
            {
                Serilog.Log.Error($"[DisplayWidgetCenter::XRealSDKTerminate] Error: {ex.ToString()}");
            }
        }

        /// <summary>
        /// Returns true when a VirtualScreen process is already running, tracked or external, or
        /// one was started, and false when the executable is missing or Process.Start returns null.
        /// The server is started before the lease is taken because EnsureServerStartedAsync takes
        /// and releases the lease itself.
        /// </summary>
        public async Task<bool> EnsureVirtualScreenRunningAsync()
        {
            await EnsureServerStartedAsync();
            using var lease = await _operationSerializer.EnterAsync();

            bool dwcSdkWasReturned = false;
            try
            {
                string executablePath = GetVirtualScreenExecutablePath();
                string executableDirectory = Path.GetDirectoryName(executablePath) ?? CommonPathProvider.DWCInProgramDataFolderPath;
                bool executableExists = File.Exists(executablePath);
                // GPU resolution runs even when a process is already running, only so the log can
                // say which preference the next launch would use.
                var gpuResolution = VirtualScreenGpuResolverClient.ResolvePrimaryDisplayAdapter();

                if (HasTrackedVirtualScreenProcess())
                {
                    LogRunningGpuStateForNextLaunch(gpuResolution, trackedByDwc: true);
                    Serilog.Log.Information($"[DisplayWidgetCenter::EnsureVirtualScreenRunningAsync] VirtualScreen.exe already running from DWC.");
                    return true;
                }

                // A process with this name that was not launched here also counts as running; it
                // is not tracked, so it gets no exit handling.
                if (Process.GetProcessesByName(VirtualScreenProcessName).Length > 0)
                {
                    LogRunningGpuStateForNextLaunch(gpuResolution, trackedByDwc: false);
                    Serilog.Log.Information($"[DisplayWidgetCenter::EnsureVirtualScreenRunningAsync] VirtualScreen.exe already running externally.");
                    return true;
                }

                if (!executableExists)
                {
                    Serilog.Log.Warning($"[DisplayWidgetCenter::EnsureVirtualScreenRunningAsync] VirtualScreen.exe not found: {executablePath}");
                    return false;
                }

                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    FileName = executablePath,
                    WorkingDirectory = executableDirectory,
                    UseShellExecute = true
                };

                // Example: if the language resolves to en-US, the arguments become -force-d3d11
                // --language en-US.
                string launchLanguage = await GetLaunchLanguageAsync();
                string launchArguments = $"-force-d3d11 --language {launchLanguage}";

                // The GPU preference for the executable is written before launch; a failure is
                // logged and the launch goes on with the current Windows preference.
                if (gpuResolution.Success)
                {
                    var preferenceUpdate = VirtualScreenGpuPreferenceManager.EnsurePreference(executablePath, gpuResolution.GpuPreference);
                    if (preferenceUpdate.Success)
                    {
                        Serilog.Log.Information($"[DisplayWidgetCenter::EnsureVirtualScreenRunningAsync] Resolved primary display GPU: {VirtualScreenGpuResolverClient.DescribeForLog(gpuResolution)}. UserGpuPreferences={VirtualScreenGpuPreferenceManager.DescribeForLog(preferenceUpdate)}. LaunchArguments={launchArguments}");
                    }
                    else
                    {
                        Serilog.Log.Warning($"[DisplayWidgetCenter::EnsureVirtualScreenRunningAsync] Resolved primary display GPU but failed to update UserGpuPreferences. Resolver={VirtualScreenGpuResolverClient.DescribeForLog(gpuResolution)}. Error: {preferenceUpdate.Error}. LaunchArguments={launchArguments}");
                    }
                }
                else
                {
                    Serilog.Log.Warning($"[DisplayWidgetCenter::EnsureVirtualScreenRunningAsync] Could not resolve the primary display GPU. VirtualScreen will start with the current Windows GPU preference. Error: {gpuResolution.Error}. LaunchArguments={launchArguments}");
                }

                startInfo.Arguments = launchArguments;

                // Set before the switch: from here on a failure must hand SDK ownership back,
                // which the catch block does while this is true. It is cleared once the process
                // has started, or after the null-process path has already returned ownership.
                dwcSdkWasReturned = true;
                await R1DeviceManager.Instance.SwitchToUnityModeAsync();
                Serilog.Log.Information($"[DisplayWidgetCenter::EnsureVirtualScreenRunningAsync] Released DWC SDK ownership before starting VirtualScreen.exe.");

                // With UseShellExecute, Process.Start can return null without throwing; that case
                // returns ownership and reports false.
                Process? process = Process.Start(startInfo);
                if (process == null)
                {
                    Serilog.Log.Warning($"[DisplayWidgetCenter::EnsureVirtualScreenRunningAsync] Failed to start VirtualScreen.exe.");
                    await ReturnDwcSdkOwnershipBestEffortAsync("VirtualScreen launch returned no process");
                    dwcSdkWasReturned = false;
                    return false;
                }

                dwcSdkWasReturned = false;
                // Only processes launched here are tracked; the exit handler installed here later
                // ends the bound route and returns SDK ownership.
                TrackLaunchedVirtualScreenProcess(process, launchArguments);
                Serilog.Log.Information($"[DisplayWidgetCenter::EnsureVirtualScreenRunningAsync] Started VirtualScreen.exe: {executablePath}{(string.IsNullOrWhiteSpace(launchArguments) ? string.Empty : $" {launchArguments}")}. PID={_launchedVirtualScreenPid?.ToString() ?? "<unknown>"}");
                return true;
            }
            catch (Exception e)
            {
                // Ownership is restored before the exception is rethrown; an exception before the
                // switch needs no restore.
                if (dwcSdkWasReturned)
                {
                    await ReturnDwcSdkOwnershipBestEffortAsync("VirtualScreen launch failed");
                }
                Serilog.Log.Error($"[DisplayWidgetCenter::EnsureVirtualScreenRunningAsync] Error: {e?.ToString()}");
                throw;
            }
        }

        public void CloseLaunchedVirtualScreenProcess()
        {
            // Kills by PID without sending CloseUnity. A process that exits has its route ended as on a normal exit.
            ForceKillTrackedVirtualScreenIfAlive();
        }

        /// <summary>
        /// Counts any process with the VirtualScreen name, launched here or not; an enumeration
        /// error reads as not running.
        /// </summary>
        public bool IsVirtualScreenRunning()
        {
            try
            {
                return Process.GetProcessesByName(VirtualScreenProcessName).Length > 0;
            }
            catch (Exception e)
            {
                Serilog.Log.Error($"[DisplayWidgetCenter::IsVirtualScreenRunning] Error: {e.ToString()}");
                return false;
            }
        }

        #region 호스트 -> 버츄얼스크린
        /// <summary>
        /// Unrouted send: no generation check and no beforeDispatch.
        /// </summary>
        private Task SendIPCMessageAsync(IPCMessage message)
        {
            return SendIPCMessageAsync(message, null, null);
        }

        private Task SendIPCMessageForRouteAsync(
            IPCMessage message,
            long routeGeneration,
            Action? beforeDispatch = null)
        {
            return SendIPCMessageAsync(message, routeGeneration, beforeDispatch);
        }

        /// <summary>
        /// Both paths take the serializer lease after starting the server. With a generation, the
        /// currency check, beforeDispatch and the start of the send all happen under the route
        /// lock, so no reset can fall between check and dispatch, and the send targets the
        /// connection bound to that generation. A false send result becomes
        /// InvalidOperationException; every failure is logged and rethrown.
        /// </summary>
        private async Task SendIPCMessageAsync(
            IPCMessage message,
            long? routeGeneration,
            Action? beforeDispatch)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            await EnsureServerStartedAsync();
            using var lease = await _operationSerializer.EnterAsync();

            try
            {
                Task<bool> send;
                if (routeGeneration.HasValue)
                {
                    lock (_virtualScreenRouteSync)
                    {
                        if (!IsVirtualScreenRouteCurrentLocked(routeGeneration.Value))
                        {
                            // OperationCanceledException marks a stale capture, as distinct from a
                            // transport failure.
                            throw new OperationCanceledException("The captured VirtualScreen route over legacy AirVision IPC was reset before command dispatch.");
                        }
                        if (_pipeServer == null)
                        {
                            throw new InvalidOperationException("Legacy AirVision IPC pipe server is not initialized.");
                        }

                        // beforeDispatch runs only on this path, inside the route lock, so it must
                        // stay short and must not take _virtualScreenLifecycleSync, which would
                        // invert the lock order.
                        beforeDispatch?.Invoke();
                        send = _pipeServer.SendMessageToClientAsync(
                            message,
                            message.Receiver,
                            _virtualScreenRouteConnectionId);
                    }
                }
                else
                {
                    if (_pipeServer == null)
                    {
                        throw new InvalidOperationException("Legacy AirVision IPC pipe server is not initialized.");
                    }

                    // Without a generation the message goes to SendMessageAsync with no connection
                    // id pinned.
                    send = _pipeServer.SendMessageAsync(message);
                }

                if (!await send)
                {
                    throw new InvalidOperationException($"VirtualScreen command over legacy AirVision IPC could not be routed to: {message.Receiver}");
                }
                Serilog.Log.Debug($"[DisplayWidgetCenter::SendIPCMessageAsync] Sent: {message?.ToString()}");
            }
            catch (Exception e)
            {
                Serilog.Log.Error($"[DisplayWidgetCenter::SendIPCMessageAsync] Error: {e?.ToString()}");
                throw;
            }
        }

        private Task SendAirVisionCommandAsync(string method, string param, string receiver = LegacyAirVisionIpcClientId)
        {
            return SendIPCMessageAsync(CreateAirVisionCommandMessage(method, param, receiver));
        }

        private Task SendAirVisionCommandForRouteAsync(
            string method,
            string param,
            long routeGeneration,
            Action? beforeDispatch = null,
            string receiver = LegacyAirVisionIpcClientId)
        {
            return SendIPCMessageForRouteAsync(
                CreateAirVisionCommandMessage(method, param, receiver),
                routeGeneration,
                beforeDispatch);
        }

        /// <summary>
        /// A null param is sent as an empty string, and a blank method is rejected before anything
        /// is sent.
        /// </summary>
        private IPCMessage CreateAirVisionCommandMessage(string method, string param, string receiver)
        {
            if (string.IsNullOrWhiteSpace(method))
            {
                throw new ArgumentException("Method cannot be empty.", nameof(method));
            }

            return new IPCMessage
            {
                MessageType = MessageType.AirVisionCommand,
                Sender = _serverId,
                Receiver = receiver,
                Content = new AirVisionCommand
                {
                    Method = method,
                    Param = param ?? string.Empty
                }
            };
        }

        // sdk -> vs
        public async Task SetLayoutAsync(string layoutJson, string receiver = LegacyAirVisionIpcClientId)
        {
            // Blank layout JSON is rejected before the server is touched; this public form does
            // not check a route generation.
            if (string.IsNullOrWhiteSpace(layoutJson))
            {
                throw new ArgumentException("Layout JSON cannot be empty.", nameof(layoutJson));
            }

            await EnsureServerStartedAsync();
            await SendAirVisionCommandAsync("SetLayout", layoutJson, receiver);
        }

        /// <summary>
        /// Route-bound form: fails with OperationCanceledException if routeGeneration is no longer
        /// current when dispatch is about to start.
        /// </summary>
        internal Task SetLayoutForRouteAsync(
            string layoutJson,
            long routeGeneration,
            string receiver = LegacyAirVisionIpcClientId)
        {
            if (string.IsNullOrWhiteSpace(layoutJson))
            {
                throw new ArgumentException("Layout JSON cannot be empty.", nameof(layoutJson));
            }

            var message = CreateAirVisionCommandMessage("SetLayout", layoutJson, receiver);
            return SendIPCMessageForRouteAsync(message, routeGeneration);
        }

        // sdk -> vs
        public async Task SetPreviewAsync(string previewJson, string receiver = LegacyAirVisionIpcClientId)
        {
            // Unlike SetLayoutAsync, an empty preview string is allowed; only null is rejected.
            if (previewJson == null)
            {
                throw new ArgumentNullException(nameof(previewJson));
            }

            await EnsureServerStartedAsync();
            await SendAirVisionCommandAsync("SetPreview", previewJson, receiver);
        }

        // sdk -> vs
        internal async Task SetWidgetPreviewAsync(
            VirtualScreenSettings.PerformanceWidgetPlacement placement,
            string receiver = LegacyAirVisionIpcClientId)
        {
            // The command text comes from PerformanceWidgetIpcContract; this method only forwards
            // its Method and Param.
            await EnsureServerStartedAsync();
            AirVisionCommand command =
                VirtualScreenSettings.PerformanceWidgetIpcContract.CreateSetPreviewCommand(placement);
            await SendAirVisionCommandAsync(command.Method, command.Param, receiver);
        }

        // sdk -> vs
        public async Task PreviewWallpaperAsync(string mode, string fileName, string receiver = LegacyAirVisionIpcClientId)
        {
            // The command is built before the server starts, so an exception from the contract
            // builder leaves the server untouched.
            AirVisionCommand command =
                VirtualScreenSettings.WallpaperPreviewIpcContract.CreateCommand(mode, fileName);

            await EnsureServerStartedAsync();
            await SendAirVisionCommandAsync(command.Method, command.Param, receiver);
        }

        // sdk -> vs
        public async Task SetCameraBackgroundOffAsync(string receiver = LegacyAirVisionIpcClientId)
        {
            // Sends the camera background command with mode Off and no file name.
            await EnsureServerStartedAsync();
            AirVisionCommand command =
                VirtualScreenSettings.SetCameraBackgroundIpcContract.CreateCommand("Off", null);
            await SendAirVisionCommandAsync(command.Method, command.Param, receiver);
        }

        internal Task SetCameraBackgroundOffForRouteAsync(
            long routeGeneration,
            string receiver = LegacyAirVisionIpcClientId)
        {
            AirVisionCommand command =
                VirtualScreenSettings.SetCameraBackgroundIpcContract.CreateCommand("Off", null);
            return SendAirVisionCommandForRouteAsync(command.Method, command.Param, routeGeneration, null, receiver);
        }

        // sdk -> vs
        public async Task SetCameraBackgroundAsync(string mode, string fileName, string receiver = LegacyAirVisionIpcClientId)
        {
            await EnsureServerStartedAsync();
            AirVisionCommand command =
                VirtualScreenSettings.SetCameraBackgroundIpcContract.CreateCommand(mode, fileName);
            await SendAirVisionCommandAsync(command.Method, command.Param, receiver);
        }

        internal Task SetCameraBackgroundForRouteAsync(
            string mode,
            string fileName,
            long routeGeneration,
            string receiver = LegacyAirVisionIpcClientId)
        {
            AirVisionCommand command =
                VirtualScreenSettings.SetCameraBackgroundIpcContract.CreateCommand(mode, fileName);
            return SendAirVisionCommandForRouteAsync(command.Method, command.Param, routeGeneration, null, receiver);
        }

        // sdk -> vs
        public async Task SetCursorFollowAsync(bool enabled, string receiver = LegacyAirVisionIpcClientId)
        {
            await EnsureServerStartedAsync();
            // Booleans travel in Param as 1 or 0.
            await SendAirVisionCommandAsync("SetCursorFollow", enabled ? "1" : "0", receiver);
        }

        /// <summary>
        /// Same command, bound to a captured route generation.
        /// </summary>
        internal Task SetCursorFollowForRouteAsync(
            bool enabled,
            long routeGeneration,
            string receiver = LegacyAirVisionIpcClientId)
        {
            return SendAirVisionCommandForRouteAsync("SetCursorFollow", enabled ? "1" : "0", routeGeneration, null, receiver);
        }

        // sdk -> vs
        public async Task SetEdgeCrossingAsync(bool enabled, string receiver = LegacyAirVisionIpcClientId)
        {
            await EnsureServerStartedAsync();
            await SendAirVisionCommandAsync("SetEdgeCrossing", enabled ? "1" : "0", receiver);
        }

        internal Task SetEdgeCrossingForRouteAsync(
            bool enabled,
            long routeGeneration,
            string receiver = LegacyAirVisionIpcClientId)
        {
            return SendAirVisionCommandForRouteAsync("SetEdgeCrossing", enabled ? "1" : "0", routeGeneration, null, receiver);
        }

        // sdk -> vs
        public async Task SetLowPowerModeAsync(bool enabled, string receiver = LegacyAirVisionIpcClientId)
        {
            await EnsureServerStartedAsync();
            await SendAirVisionCommandAsync("SetLowPowerMode", enabled ? "1" : "0", receiver);
        }

        internal Task SetLowPowerModeForRouteAsync(
            bool enabled,
            long routeGeneration,
            string receiver = LegacyAirVisionIpcClientId)
        {
            return SendAirVisionCommandForRouteAsync("SetLowPowerMode", enabled ? "1" : "0", routeGeneration, null, receiver);
        }

        // sdk -> vs
        public async Task SetWidgetEnabledAsync(bool enabled, string receiver = LegacyAirVisionIpcClientId)
        {
            await EnsureServerStartedAsync();
            AirVisionCommand command =
                VirtualScreenSettings.PerformanceWidgetIpcContract.CreateSetEnabledCommand(enabled);
            await SendAirVisionCommandAsync(command.Method, command.Param, receiver);
        }

        internal Task SetWidgetEnabledForRouteAsync(
            bool enabled,
            long routeGeneration,
            string receiver = LegacyAirVisionIpcClientId)
        {
            AirVisionCommand command =
                VirtualScreenSettings.PerformanceWidgetIpcContract.CreateSetEnabledCommand(enabled);
            return SendAirVisionCommandForRouteAsync(
                command.Method,
                command.Param,
                routeGeneration,
                null,
                receiver);
        }

        // sdk -> vs
        internal async Task SetWidgetPlacementAsync(
            VirtualScreenSettings.PerformanceWidgetPlacement placement,
            string receiver = LegacyAirVisionIpcClientId)
        {
            await EnsureServerStartedAsync();
            AirVisionCommand command =
                VirtualScreenSettings.PerformanceWidgetIpcContract.CreateSetPlacementCommand(placement);
            await SendAirVisionCommandAsync(command.Method, command.Param, receiver);
        }

        internal Task SetWidgetPlacementForRouteAsync(
            VirtualScreenSettings.PerformanceWidgetPlacement placement,
            long routeGeneration,
            string receiver = LegacyAirVisionIpcClientId)
        {
            AirVisionCommand command =
                VirtualScreenSettings.PerformanceWidgetIpcContract.CreateSetPlacementCommand(placement);
            return SendAirVisionCommandForRouteAsync(
                command.Method,
                command.Param,
                routeGeneration,
                null,
                receiver);
        }

        /// <summary>
        /// Public, unrouted form: no generation is checked, but a route reset still faults the
        /// pending reply.
        /// </summary>
        public Task<string> ApplyModeProfileAsync(string requestId, string param, string receiver = LegacyAirVisionIpcClientId)
        {
            return ApplyModeProfileCoreAsync(requestId, param, null, null, receiver);
        }

        internal Task<string> ApplyModeProfileForRouteAsync(
            string requestId,
            string param,
            long routeGeneration,
            Action? beforeDispatch = null,
            string receiver = LegacyAirVisionIpcClientId)
        {
            return ApplyModeProfileCoreAsync(requestId, param, routeGeneration, beforeDispatch, receiver);
        }

        private async Task<string> ApplyModeProfileCoreAsync(
            string requestId,
            string param,
            long? routeGeneration,
            Action? beforeDispatch,
            string receiver)
        {
            // Request ids must be non-blank because they key the pending map and are read back out
            // of the reply Param.
            if (string.IsNullOrWhiteSpace(requestId))
            {
                throw new ArgumentException("RequestId cannot be empty.", nameof(requestId));
            }

            await EnsureServerStartedAsync();
            // The waiter is registered before sending, so a reply that arrives before the send
            // returns still finds it; an id that is already pending is refused before anything is
            // sent.
            var pending = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            if (!_pendingApplyModeProfileReplies.TryAdd(requestId, pending))
            {
                throw new InvalidOperationException($"Duplicate ApplyModeProfile RequestId: {requestId}");
            }

            try
            {
                var message = CreateAirVisionCommandMessage("ApplyModeProfile", param, receiver);
                if (routeGeneration.HasValue)
                {
                    await SendIPCMessageForRouteAsync(message, routeGeneration.Value, beforeDispatch);
                }
                else
                {
                    await SendIPCMessageAsync(message, null, beforeDispatch);
                }

                // The reply wait gets a 20-second delay paired with a warning; per the warning
                // text, the request stays pending until a matching reply arrives or the route
                // ends.
                var reply = new ApplyModeProfileReplyWaitOperation(
                    pending.Task,
                    Task.Delay(ApplyModeProfileReplyDiagnosticThreshold),
                    () => Serilog.Log.Warning($"[DisplayWidgetCenter::ApplyModeProfileCoreAsync] ApplyModeProfile reply is still pending after the 20-second slow-reply diagnostic threshold. The request will remain pending until a matching final reply or the VirtualScreen route ends. RequestId={requestId}"));
                return await reply.WaitAsync();
            }
            finally
            {
                // Runs on success, send failure and fault alike, so the request id leaves the map
                // when this call ends; a later reply for it falls through to MessageReceived.
                _pendingApplyModeProfileReplies.TryRemove(requestId, out _);
            }
        }

        // sdk -> vs
        public async Task CloseUnityAsync(string receiver = LegacyAirVisionIpcClientId)
        {
            // CloseUnity carries an empty Param and is not route-bound.
            await EnsureServerStartedAsync();
            await SendAirVisionCommandAsync("CloseUnity", string.Empty, receiver);
        }
#endregion

        /// <summary>
        /// Ends the route first, retiring the current transport connection, so a registration or
        /// disconnect during shutdown is ignored; the tracked process is closed afterwards.
        /// </summary>
        public Task ShutdownTrackedVirtualScreenOnDwcExitAsync()
        {
            return EndVirtualScreenRuntimeLifetimeBeforeAsync(
                "DWC shutdown",
                ShutdownTrackedVirtualScreenProcessAsync);
        }

        /// <summary>
        /// Asks the tracked process to close with CloseUnity, waits up to 3000 ms, then kills it
        /// and waits up to 2000 ms more; a failed CloseUnity send does not skip the wait. Tracking
        /// is cleared in finally either way, which also unhooks the exit handler, so the exit
        /// callback's route and SDK work does not run on this path.
        /// </summary>
        private async Task ShutdownTrackedVirtualScreenProcessAsync()
        {
            if (!TryGetTrackedVirtualScreenPid(out int trackedPid))
            {
                Serilog.Log.Information("[DisplayWidgetCenter::ShutdownTrackedVirtualScreenOnDwcExitAsync] No DWC-launched VirtualScreen.exe to close.");
                return;
            }

            try
            {
                Serilog.Log.Information($"[DisplayWidgetCenter::ShutdownTrackedVirtualScreenOnDwcExitAsync] Attempting graceful shutdown for tracked VirtualScreen.exe. PID={trackedPid}");

                try
                {
                    await CloseUnityAsync();
                    Serilog.Log.Information($"[DisplayWidgetCenter::ShutdownTrackedVirtualScreenOnDwcExitAsync] Sent CloseUnity to tracked VirtualScreen.exe. PID={trackedPid}");
                }
                catch (Exception ex)
                {
                    Serilog.Log.Warning($"[DisplayWidgetCenter::ShutdownTrackedVirtualScreenOnDwcExitAsync] Failed to send CloseUnity to tracked VirtualScreen.exe. PID={trackedPid}. Error: {ex?.ToString()}");
                }

                bool exited = await WaitForProcessExitAsync(trackedPid, GracefulShutdownTimeoutMs);
                if (exited)
                {
                    Serilog.Log.Information($"[DisplayWidgetCenter::ShutdownTrackedVirtualScreenOnDwcExitAsync] Tracked VirtualScreen.exe exited gracefully. PID={trackedPid}");
                    return;
                }

                Serilog.Log.Warning($"[DisplayWidgetCenter::ShutdownTrackedVirtualScreenOnDwcExitAsync] Tracked VirtualScreen.exe did not exit within {GracefulShutdownTimeoutMs}ms. Forcing termination. PID={trackedPid}");
                ForceKillProcessById(trackedPid, ForceKillWaitTimeoutMs, "DisplayWidgetCenter::ShutdownTrackedVirtualScreenOnDwcExitAsync");
            }
            finally
            {
                ClearTrackedVirtualScreenProcess(trackedPid);
            }
        }

        /// <summary>
        /// Kills the tracked process by PID, then finishes exit handling.
        /// CompleteTrackedVirtualScreenExitAsync does its tracking work synchronously; only the SDK
        /// ownership return keeps running on the discarded task. If the exit handler got the lease
        /// first, the PID is already cleared and no route work repeats.
        /// </summary>
        public void ForceKillTrackedVirtualScreenIfAlive()
        {
            if (!TryGetTrackedVirtualScreenPid(out int trackedPid))
            {
                return;
            }

            try
            {
                ForceKillProcessById(trackedPid, ForceKillWaitTimeoutMs, "DisplayWidgetCenter::ForceKillTrackedVirtualScreenIfAlive");
            }
            finally
            {
                _ = CompleteTrackedVirtualScreenExitAsync(trackedPid);
            }
        }

        /// <summary>
        /// Clears tracking under the serializer lease. Clearing drops the exit callback, so for a
        /// tracked process that has exited, the work that callback would have done runs here.
        /// </summary>
        private Task CompleteTrackedVirtualScreenExitAsync(int trackedPid)
        {
            using (_operationSerializer.Enter())
            {
                // If another PID is tracked, or the process is still alive after a kill that timed
                // out, only tracking for this PID is cleared, which does nothing when another PID
                // is tracked, and no route is ended.
                if (_launchedVirtualScreenPid != trackedPid || IsTrackedVirtualScreenProcessAliveForRegistration())
                {
                    ClearTrackedVirtualScreenProcess(trackedPid);
                    return Task.CompletedTask;
                }

                EndTrackedVirtualScreen(trackedPid, nameof(CompleteTrackedVirtualScreenExitAsync));
            }

            // Returned outside the lease, so the SDK call does not hold up other serialized work.
            return ReturnDwcSdkOwnershipBestEffortAsync("VirtualScreen process exited");
        }

        /// <summary>
        /// Caller holds the serializer lease. Tracking is cleared when the process has exited or
        /// cannot be queried, and a missing Process object also drops a leftover PID.
        /// </summary>
        private bool HasTrackedVirtualScreenProcess()
        {
            if (_launchedVirtualScreenProcess == null)
            {
                _launchedVirtualScreenPid = null;
                return false;
            }

            try
            {
                if (_launchedVirtualScreenProcess.HasExited)
                {
                    ClearTrackedVirtualScreenProcess();
                    return false;
                }

                return true;
            }
            catch
            {
                ClearTrackedVirtualScreenProcess();
                return false;
            }
        }

        /// <summary>
        /// Lock-free peek for callers outside the serializer: reads the field once with
        /// Volatile.Read and never changes tracking state, so the answer can be out of date by the
        /// time it is used. An exited or unqueryable process gives false.
        /// </summary>
        public bool TryPeekTrackedVirtualScreenPid(out int trackedPid)
        {
            trackedPid = 0;
            Process? process = Volatile.Read(ref _launchedVirtualScreenProcess);
            if (process == null)
            {
                return false;
            }

            try
            {
                if (process.HasExited)
                {
                    return false;
                }

                trackedPid = process.Id;
                // A non-positive Id reads as no tracked PID.
                return trackedPid > 0;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Takes the serializer lease synchronously and also drops tracking whose process has
        /// exited or whose PID is missing or not positive.
        /// </summary>
        private bool TryGetTrackedVirtualScreenPid(out int trackedPid)
        {
            trackedPid = 0;
            using var lease = _operationSerializer.Enter();

            if (!HasTrackedVirtualScreenProcess())
            {
                return false;
            }

            if (!_launchedVirtualScreenPid.HasValue || _launchedVirtualScreenPid.Value <= 0)
            {
                Serilog.Log.Warning("[DisplayWidgetCenter::TryGetTrackedVirtualScreenPid] Tracked VirtualScreen.exe is missing a valid PID. Clearing stale tracking state.");
                ClearTrackedVirtualScreenProcess();
                return false;
            }

            trackedPid = _launchedVirtualScreenPid.Value;
            return true;
        }

        /// <summary>
        /// Caller holds the serializer lease. Earlier tracking is cleared first, which unhooks its
        /// exit handler. The route snapshot records the generation and connection live at launch,
        /// and a later registration rebinds it. EnableRaisingEvents is set before subscribing, and
        /// the -= before += keeps the handler from being attached twice.
        /// </summary>
        private void TrackLaunchedVirtualScreenProcess(Process process, string launchArguments)
        {
            if (process == null)
            {
                throw new ArgumentNullException(nameof(process));
            }

            ClearTrackedVirtualScreenProcess();
            _launchedVirtualScreenProcess = process;
            // TryGetProcessId yields 0 when the id cannot be read; later PID checks treat values
            // up to 0 as missing.
            _launchedVirtualScreenPid = TryGetProcessId(process);
            lock (_virtualScreenLifecycleSync)
            {
                lock (_virtualScreenRouteSync)
                {
                    _launchedVirtualScreenRoute = new TrackedVirtualScreenRoute(
                        _virtualScreenRouteGeneration,
                        _virtualScreenRouteConnectionId);
                }
            }
            process.EnableRaisingEvents = true;
            process.Exited -= OnTrackedVirtualScreenProcessExited;
            process.Exited += OnTrackedVirtualScreenProcessExited;
            RememberTrackedLaunchContext(launchArguments);
        }

        /// <summary>
        /// Raised on a thread-pool thread when the tracked process exits. It acts only when the
        /// sender is still the tracked Process object and its PID matches the tracked PID; a
        /// callback for a replaced or cleared process is ignored. The SDK ownership return runs
        /// after the lease is released.
        /// </summary>
        private async void OnTrackedVirtualScreenProcessExited(object? sender, EventArgs e)
        {
            var exitedProcess = sender as Process;
            using (_operationSerializer.Enter())
            {
                if (!ReferenceEquals(_launchedVirtualScreenProcess, exitedProcess))
                {
                    Serilog.Log.Information("[DisplayWidgetCenter::OnTrackedVirtualScreenProcessExited] Ignored stale process exit callback.");
                    return;
                }

                // After exit the Id may be unreadable; the tracked PID then stands in. Example:
                // TryGetProcessId gives 0 with 1234 tracked, so exitedPid becomes 1234 and the
                // check below passes.
                int exitedPid = TryGetProcessId(exitedProcess);
                if (exitedPid <= 0 && _launchedVirtualScreenPid.HasValue)
                {
                    exitedPid = _launchedVirtualScreenPid.Value;
                }

                // A PID mismatch means tracking already moved to another launch, so the exit is
                // dropped.
                if (!_launchedVirtualScreenPid.HasValue || _launchedVirtualScreenPid.Value != exitedPid)
                {
                    return;
                }

                Serilog.Log.Information($"[DisplayWidgetCenter::OnTrackedVirtualScreenProcessExited] Tracked VirtualScreen.exe exited. PID={exitedPid}");
                EndTrackedVirtualScreen(exitedPid, nameof(OnTrackedVirtualScreenProcessExited));
            }

            await ReturnDwcSdkOwnershipBestEffortAsync("VirtualScreen process exited");
        }

        /// <summary>
        /// Under the serializer lease, for a tracked process that has exited: ends the route its
        /// launch was bound to, clears tracking and tells the exit subscribers. caller tags the log.
        /// </summary>
        private void EndTrackedVirtualScreen(int exitedPid, string caller)
        {
            // The reset expects the generation and connection recorded for this launch, so if the
            // route has already moved to a newer registration, that newer route survives.
            lock (_virtualScreenLifecycleSync)
            {
                if (_launchedVirtualScreenRoute != null)
                {
                    TryEndVirtualScreenRuntimeLifetime(
                        $"Tracked VirtualScreen.exe exited. PID={exitedPid}",
                        _launchedVirtualScreenRoute.Generation,
                        _launchedVirtualScreenRoute.ConnectionId);
                }
                else
                {
                    Serilog.Log.Warning($"[DisplayWidgetCenter::{caller}] Missing tracked Route generation; current Route was left unchanged. PID={exitedPid}");
                }
            }

            // Subscribers are told after tracking is cleared, so they see no tracked process;
            // their exceptions are logged and not passed on.
            ClearTrackedVirtualScreenProcess(exitedPid);
            try
            {
                VirtualScreenProcessExited?.Invoke();
            }
            catch (Exception ex)
            {
                Serilog.Log.Error($"[DisplayWidgetCenter::{caller}] Error while notifying process exit subscribers: {ex?.ToString()}");
            }
        }

        internal async Task EndVirtualScreenRuntimeLifetimeBeforeAsync(
            string reason,
            Func<Task> remainingWork)
        {
            // Ends the route with no generation or connection expectations, so the reset always
            // happens and the transport's current connection is retired; remainingWork then runs
            // even if VirtualScreenClosed subscribers threw, since those exceptions are caught.
            if (remainingWork == null)
            {
                throw new ArgumentNullException(nameof(remainingWork));
            }

            TryEndVirtualScreenRuntimeLifetime(
                reason,
                null,
                null,
                GetCurrentVirtualScreenConnectionId());
            await remainingWork();
        }

        private void ClearTrackedVirtualScreenProcess(int? expectedPid = null)
        {
            // With expectedPid, clearing is skipped only when a different PID is tracked; with no
            // PID tracked it clears anyway. Example: tracked 1234, a call with 5678 does nothing,
            // a call with 1234 or none clears.
            if (expectedPid.HasValue
                && _launchedVirtualScreenPid.HasValue
                && _launchedVirtualScreenPid.Value != expectedPid.Value)
            {
                return;
            }

            // Fields are nulled before the Process is unhooked and disposed, and errors from
            // unhooking or disposing are swallowed.
            Process? process = _launchedVirtualScreenProcess;
            int? pid = _launchedVirtualScreenPid;
            _launchedVirtualScreenProcess = null;
            _launchedVirtualScreenPid = null;
            // Written under the lifecycle lock because registration reads and rebinds it there.
            lock (_virtualScreenLifecycleSync)
            {
                _launchedVirtualScreenRoute = null;
            }
            ClearTrackedLaunchContext();

            if (process != null)
            {
                try
                {
                    process.Exited -= OnTrackedVirtualScreenProcessExited;
                }
                catch
                {
                }

                try
                {
                    process.Dispose();
                }
                catch
                {
                }
            }

            if (pid.HasValue)
            {
                Serilog.Log.Information($"[DisplayWidgetCenter::ClearTrackedVirtualScreenProcess] Cleared tracked VirtualScreen.exe state. PID={pid.Value}");
            }
        }

        private static int TryGetProcessId(Process? process)
        {
            if (process == null)
            {
                return 0;
            }

            try
            {
                return process.Id;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns a live Process the caller must dispose, or null when the PID is not positive,
        /// the process has exited, or the lookup throws, as GetProcessById does for a PID with no
        /// running process.
        /// </summary>
        private static Process? TryGetRunningProcessById(int pid)
        {
            if (pid <= 0)
            {
                return null;
            }

            try
            {
                Process process = Process.GetProcessById(pid);
                if (process.HasExited)
                {
                    process.Dispose();
                    return null;
                }

                return process;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Runs the blocking WaitForExit on the thread pool. A process that cannot be found counts
        /// as exited; an error while waiting counts as not exited.
        /// </summary>
        private static async Task<bool> WaitForProcessExitAsync(int pid, int timeoutMs)
        {
            return await Task.Run(() =>
            {
                using var process = TryGetRunningProcessById(pid);
                if (process == null)
                {
                    return true;
                }

                try
                {
                    return process.WaitForExit(timeoutMs);
                }
                catch (Exception ex)
                {
                    Serilog.Log.Warning($"[DisplayWidgetCenter::WaitForProcessExitAsync] Failed while waiting for VirtualScreen.exe to exit. PID={pid}. Error: {ex?.ToString()}");
                    return false;
                }
            });
        }

        /// <summary>
        /// Returns true when the process is already gone or exits within waitTimeoutMs after Kill,
        /// and false on timeout or error; each outcome is logged under logContext.
        /// </summary>
        private static bool ForceKillProcessById(int pid, int waitTimeoutMs, string logContext)
        {
            using var process = TryGetRunningProcessById(pid);
            if (process == null)
            {
                Serilog.Log.Information($"[{logContext}] VirtualScreen.exe already exited before force-kill. PID={pid}");
                return true;
            }

            try
            {
                process.Kill();
                bool exited = process.WaitForExit(waitTimeoutMs);
                if (exited)
                {
                    Serilog.Log.Warning($"[{logContext}] Force-killed tracked VirtualScreen.exe. PID={pid}");
                }
                else
                {
                    Serilog.Log.Warning($"[{logContext}] Kill was issued but VirtualScreen.exe is still running after {waitTimeoutMs}ms. PID={pid}");
                }

                return exited;
            }
            catch (Exception ex)
            {
                Serilog.Log.Error($"[{logContext}] Error force-killing tracked VirtualScreen.exe. PID={pid}. Error: {ex?.ToString()}");
                return false;
            }
        }

        private void OnMessageReceived(string message)
        {
            MessageReceived?.Invoke(message);
        }

        /// <summary>
        /// A null Process or a query error counts as not alive.
        /// </summary>
        private bool IsTrackedVirtualScreenProcessAliveForRegistration()
        {
            if (_launchedVirtualScreenProcess == null)
            {
                return false;
            }

            try
            {
                return !_launchedVirtualScreenProcess.HasExited;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Ends the runtime only if routeGeneration is still the live generation, with no
        /// connection expectation.
        /// </summary>
        internal bool TryEndVirtualScreenRuntimeLifetime(string reason, long expectedRouteGeneration)
        {
            return TryEndVirtualScreenRuntimeLifetime(reason, expectedRouteGeneration, null);
        }

        /// <summary>
        /// Resets the route and, only when the reset went through, logs the end and raises
        /// VirtualScreenClosed. Subscribers run under the lifecycle lock, so they must not wait on
        /// other threads that need it; their exceptions are caught.
        /// </summary>
        private bool TryEndVirtualScreenRuntimeLifetime(
            string reason,
            long? expectedRouteGeneration,
            string? expectedConnectionId,
            string? currentTransportConnectionId = null)
        {
            lock (_virtualScreenLifecycleSync)
            {
                if (!ResetVirtualScreenRoute(
                        reason,
                        expectedRouteGeneration,
                        expectedConnectionId,
                        currentTransportConnectionId))
                {
                    return false;
                }

                try
                {
                    Serilog.Log.Information($"[DisplayWidgetCenter::TryEndVirtualScreenRuntimeLifetime] VirtualScreen runtime lifetime ended. Reason: {reason}");
                    VirtualScreenClosed?.Invoke();
                }
                catch (Exception ex)
                {
                    Serilog.Log.Error($"[DisplayWidgetCenter::TryEndVirtualScreenRuntimeLifetime] Error while notifying subscribers: {ex?.ToString()}");
                }

                return true;
            }
        }

        /// <summary>
        /// Takes the device out of Unity mode; failures are logged and never thrown, so exit and
        /// failure paths carry on.
        /// </summary>
        private static async Task ReturnDwcSdkOwnershipBestEffortAsync(string reason)
        {
            try
            {
                await R1DeviceManager.Instance.ReturnFromUnityModeAsync();
            }
            catch (Exception e)
            {
                Serilog.Log.Error($"[DisplayWidgetCenter::ReturnDwcSdkOwnershipBestEffortAsync] Failed to restore DWC SDK ownership. Reason: {reason}, error: {e?.ToString()}");
            }
        }

        /// <summary>
        /// Case-insensitive, so any casing of LegacyAirVisionIpcClientId counts as the legacy
        /// client.
        /// </summary>
        private static bool IsLegacyAirVisionIpcClient(string? clientId)
        {
            return string.Equals(
                clientId,
                LegacyAirVisionIpcClientId,
                StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Reads the culture name stored under __CultureName in the device language dictionary on
        /// the WPF UI thread, and normalizes it to a supported culture. Without an application
        /// dispatcher, without the key, or with a non-string value, the normalizer gets null.
        /// </summary>
        private static async Task<string> GetLaunchLanguageAsync()
        {
            System.Windows.Threading.Dispatcher? dispatcher = System.Windows.Application.Current?.Dispatcher;
            if (dispatcher == null)
            {
                return LanguageManager.NormalizeSupportedCultureName(null);
            }

            Func<string> resolveLanguage = () =>
            {
                System.Windows.ResourceDictionary? deviceDictionary = DeviceStatus.DeviceLanguageDictionary;
                string? cultureName = (deviceDictionary?.Contains("__CultureName") ?? false)
                    ? deviceDictionary["__CultureName"] as string
                    : null;
                return LanguageManager.NormalizeSupportedCultureName(cultureName);
            };

            // Already on the UI thread: resolve inline, since invoking and awaiting the dispatcher
            // from its own thread is not needed.
            if (dispatcher.CheckAccess())
            {
                return resolveLanguage();
            }

            return await dispatcher.InvokeAsync(resolveLanguage);
        }

        /// <summary>
        /// Kept only so LogRunningGpuStateForNextLaunch can show the arguments of the tracked
        /// launch; cleared together with tracking.
        /// </summary>
        private void RememberTrackedLaunchContext(string launchArguments)
        {
            _lastLaunchedArguments = launchArguments ?? string.Empty;
        }

        private void ClearTrackedLaunchContext()
        {
            _lastLaunchedArguments = null;
        }

        /// <summary>
        /// When the GPU cannot be resolved, only a warning with the resolver error is logged.
        /// Otherwise it logs the display, adapter and preference the next launch would use, plus
        /// the last launch arguments when a tracked launch recorded them.
        /// </summary>
        private void LogRunningGpuStateForNextLaunch(VirtualScreenGpuResolutionResult gpuResolution, bool trackedByDwc)
        {
            if (gpuResolution == null || !gpuResolution.Success)
            {
                Serilog.Log.Warning($"[DisplayWidgetCenter::EnsureVirtualScreenRunningAsync] VirtualScreen.exe is already running{(trackedByDwc ? " from DWC" : " externally")}. The primary display GPU could not be resolved, so any GPU change will apply on the next launch. Error: {(gpuResolution == null ? "Unknown resolver error." : gpuResolution.Error)}");
                return;
            }

            string displayName = string.IsNullOrWhiteSpace(gpuResolution.DisplayName) ? "<empty>" : gpuResolution.DisplayName!;
            string adapterDescription = Sanitize(gpuResolution.AdapterDescription);
            string currentPreference = VirtualScreenGpuResolverClient.FormatGpuPreferenceForLog(gpuResolution.GpuPreference);
            Serilog.Log.Information($"[DisplayWidgetCenter::EnsureVirtualScreenRunningAsync] VirtualScreen.exe is already running {(trackedByDwc ? "from DWC. " : "externally. ")}The current primary display {displayName} resolves to adapter {adapterDescription} with Windows GPU preference {gpuResolution.GpuPreference.ToString()} ({currentPreference}). Any change will apply the next time VirtualScreen.exe is launched.{(string.IsNullOrWhiteSpace(_lastLaunchedArguments) ? string.Empty : $" LastLaunchArguments={Sanitize(_lastLaunchedArguments)}")}");
        }

        /// <summary>
        /// Keeps values on one log line: blank becomes &lt;empty&gt;, and CR and LF become the
        /// two-character texts \r and \n, so A, CR, LF, B prints as A\r\nB.
        /// </summary>
        private static string Sanitize(string? value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return "<empty>";
            }

            return value!.Replace("\r", "\\r").Replace("\n", "\\n");
        }
    }
}
