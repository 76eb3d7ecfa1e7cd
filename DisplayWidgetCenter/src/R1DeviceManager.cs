/*
 * Tracks one R1 device through arrival, removal, SDK attach, ownership handoff between the Dwc and
 * Unity owners, head tracking, shutdown and update suspension, and it also drives the SDK package
 * updater. Hardware signals bump an epoch and start a debounced removal or an attach, and every
 * attach goes through one shared task. That task retries the SDK connection until a deadline, then
 * hands failures to a background backoff loop. Three locks split the state: _signalLock guards
 * short-lived flags and cancellation sources, _stateLock serialises lifecycle transitions across
 * awaits, and _snapshotLock guards the fields that GetSnapshot reads. Events are published only
 * after _stateLock is released, and the transitions that take _stateLock never nest inside one
 * another.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// ObservableObject is used only for ProgressPercentage, which is the one member here that
    /// raises change notifications through SetProperty.
    /// </summary>
    public class R1DeviceManager : ObservableObject
    {
        /// <summary>
        /// Lazy&lt;T&gt; built from a factory delegate defaults to thread-safe execution, so the
        /// production wiring runs once on first access to Instance.
        /// </summary>
        private static readonly Lazy<R1DeviceManager> _instance = new Lazy<R1DeviceManager>(
            () => new R1DeviceManager(
                new AirVisionR1IpcController(AirVisionR1IPCClientHelper.Instance),
                new SetupDiR1PresenceProbe(),
                AirVisionR1IPCClientHelper.Instance.ServiceProcess,
                new VirtualScreenUnityRuntime(() => VirtualScreenIpcService.Instance),
                ImuHeadPosePipeline.Instance,
                SystemLifecycleClock.Instance));

        public static R1DeviceManager Instance => _instance.Value;

        /// <summary>
        /// A removal is acted on only after this delay, so a re-arrival within three seconds
        /// cancels it and the device is never torn down.
        /// </summary>
        public static readonly TimeSpan RemovalDebounce = TimeSpan.FromSeconds(3);
        /// <summary>
        /// Gap between the two presence probes in ProcessRemovalAsync. Both probes must miss the
        /// device before teardown starts.
        /// </summary>
        public static readonly TimeSpan RemovalProbeInterval = TimeSpan.FromSeconds(1);
        /// <summary>
        /// Each attach keeps retrying the SDK connection for up to this long, measured from the
        /// moment it enters the Connecting phase.
        /// </summary>
        public static readonly TimeSpan AttachDeadline = TimeSpan.FromSeconds(60);
        /// <summary>
        /// Pause between SDK connection rounds. A round is skipped when the pause would reach the
        /// attach deadline.
        /// </summary>
        public static readonly TimeSpan StartSdkRetryInterval = TimeSpan.FromSeconds(3);
        /// <summary>
        /// Per-process wait used by orphan cleanup, both for the untracked runtime and for each
        /// foreign service instance.
        /// </summary>
        public static readonly TimeSpan OrphanExitTimeout = TimeSpan.FromSeconds(30);

        /// <summary>
        /// BackoffLoopAsync indexes this with Math.Min(round, 3). Rounds 0 to 3 wait 5, 15, 30 and
        /// 60 seconds, and every later round waits 60 seconds.
        /// </summary>
        public static readonly TimeSpan[] BackoffSchedule = new[]
        {
            TimeSpan.FromSeconds(5),
            TimeSpan.FromSeconds(15),
            TimeSpan.FromSeconds(30),
            TimeSpan.FromSeconds(60),
        };

        private readonly IAirVisionController _controller;
        private readonly IR1PresenceProbe _presenceProbe;
        private readonly IServiceProcess _serviceProcess;
        private readonly IUnityRuntime _unityRuntime;
        private readonly IHeadPosePipeline _headPose;
        private readonly ILifecycleClock _clock;

        /// <summary>
        /// Asynchronous lock held across awaits by every lifecycle transition. SemaphoreSlim is not
        /// reentrant, so the *CoreAsync helpers assume the caller already holds it and must never
        /// take it again.
        /// </summary>
        private readonly SemaphoreSlim _stateLock = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Guards only the fields copied into snapshots, and it is never held across an await. The
        /// controller's pipe and SDK flags are read under it but are not owned by it.
        /// </summary>
        private readonly object _snapshotLock = new object();
        /// <summary>
        /// Guards the epoch, the shutdown and suspend flags and the cancellation sources. Signal
        /// entry points take it without waiting on _stateLock, so they can cancel an attach or
        /// backoff that is running.
        /// </summary>
        private readonly object _signalLock = new object();

        private HardwareState _hardwareState;
        private R1LifecyclePhase _phase;
        /// <summary>
        /// Dwc owns the SDK by default. Only SwitchToUnityModeAsync, or an attach that finds the
        /// tracked Unity runtime alive, moves ownership to Unity.
        /// </summary>
        private R1SdkOwner _sdkOwner = R1SdkOwner.Dwc;
        private bool _isHeadTrackingActive;

        private string _lastAttachedModelName;
        /// <summary>
        /// Latches after the first successful connect, so the firmware query is launched at most
        /// once per manager lifetime even if it is skipped.
        /// </summary>
        private bool _hasCheckedSdkFwVersionOnce = false;
        private bool _hasEverBeenCommandReady = false;
        /// <summary>
        /// Set when head tracking was running and was lost through a replug, a switch to Unity or a
        /// pipe drop. The next successful attach reads and clears it, then re-enables tracking.
        /// </summary>
        private bool _pendingHeadTrackingRestore = false;
        /// <summary>
        /// True once a hardware-present event has been published and no absent event has followed.
        /// This keeps present and absent events strictly alternating.
        /// </summary>
        private bool _hardwarePresenceAnnounced = false;
        /// <summary>
        /// Set only after orphan cleanup succeeds, so a failed cleanup is attempted again on the
        /// next attach.
        /// </summary>
        private bool _orphanCleanupDone = false;

        /// <summary>
        /// Incremented on every accepted arrival. A pending removal that sees a different value
        /// gives up, and an attach whose failed attempt spanned a change runs again.
        /// </summary>
        private long _attachEpoch;
        private bool _isShutDown;
        private bool _isSuspendedForUpdate;
        private CancellationTokenSource _removalDebounceCts;
        /// <summary>
        /// Records that a removal arrived while the SDK was command-ready. An arrival that finds it
        /// set treats the SDK session as stale and reconnects instead of ignoring the arrival.
        /// </summary>
        private bool _isPendingRemovalFromReady;
        /// <summary>
        /// Shared attach task. Callers that arrive while it is still running get this same task
        /// back instead of starting a second attach.
        /// </summary>
        private Task<bool> _attachTask;
        private CancellationTokenSource _attachCts;
        private CancellationTokenSource _backoffCts;
        private Task _backoffTask;

        public R1DeviceManager(
            IAirVisionController controller,
            IR1PresenceProbe presenceProbe,
            IServiceProcess serviceProcess,
            IUnityRuntime unityRuntime,
            IHeadPosePipeline headPose,
            ILifecycleClock clock)
        {
            _controller = controller ?? throw new ArgumentNullException(nameof(controller));
            _presenceProbe = presenceProbe ?? throw new ArgumentNullException(nameof(presenceProbe));
            _serviceProcess = serviceProcess ?? throw new ArgumentNullException(nameof(serviceProcess));
            _unityRuntime = unityRuntime ?? throw new ArgumentNullException(nameof(unityRuntime));
            _headPose = headPose ?? throw new ArgumentNullException(nameof(headPose));
            _clock = clock ?? throw new ArgumentNullException(nameof(clock));

            // Commands stay blocked from construction until an attach opens the gate.
            _controller.SetLifecycleCommandGate(CommandGate.Closed, "R1 lifecycle is not connected.");
            _controller.ClientDisconnected += OnControllerDisconnected;
            // Builds the updater immediately, so IsXrealSDKExist and the update methods can be
            // used before any device activity.
            InitialXrealSDKUpdater();
        }

        /// <summary>
        /// Each of these properties takes a fresh snapshot, so two of them read one after the other
        /// can disagree if a transition runs in between.
        /// </summary>
        public bool IsR1Present => GetSnapshot().HardwarePresent;
        public bool IsDwcOwner => GetSnapshot().Owner == R1SdkOwner.Dwc;
        public bool IsHeadTrackingActive => GetSnapshot().HeadTrackingActive;
        public bool IsCommandReady => GetSnapshot().IsCommandReady;
        /// <summary>
        /// This latch flips only inside GetSnapshot, so readiness that comes and goes between
        /// snapshot reads is never recorded.
        /// </summary>
        public bool HasEverBeenCommandReady => _hasEverBeenCommandReady;

        public bool IsHeadTrackingRestorePending => _pendingHeadTrackingRestore;

        /// <summary>
        /// Copies the manager's fields together with the controller's live pipe and SDK flags under
        /// one lock, so callers see a consistent picture. It also latches _hasEverBeenCommandReady
        /// whenever the snapshot reports command-ready.
        /// </summary>
        public R1LifecycleSnapshot GetSnapshot()
        {
            lock (_snapshotLock)
            {
                var snapshot = new R1LifecycleSnapshot(
                    _hardwareState == HardwareState.Present,
                    _phase,
                    _controller.IsPipeConnected,
                    _controller.IsSdkReady,
                    _sdkOwner,
                    _isHeadTrackingActive,
                    _blockedReason);

                if (snapshot.IsCommandReady)
                {
                    _hasEverBeenCommandReady = true;
                }

                return snapshot;
            }
        }

        /// <summary>
        /// Starts in step with the initial Absent hardware state, which is the default enum value.
        /// </summary>
        private string _blockedReason = "R1 hardware is absent.";

        /// <summary>
        /// Each null argument leaves its field untouched, so callers change only what they name.
        /// For example, UpdateState(phase: Disconnecting) rewrites _phase alone. An empty
        /// blockedReason is not null and is stored, which is how Ready clears the reason.
        /// </summary>
        private void UpdateState(
            HardwareState? hardwareState = null,
            R1LifecyclePhase? phase = null,
            R1SdkOwner? owner = null,
            bool? headTrackingActive = null,
            string blockedReason = null)
        {
            lock (_snapshotLock)
            {
                if (hardwareState.HasValue) _hardwareState = hardwareState.Value;
                if (phase.HasValue) _phase = phase.Value;
                if (owner.HasValue) _sdkOwner = owner.Value;
                if (headTrackingActive.HasValue) _isHeadTrackingActive = headTrackingActive.Value;
                if (blockedReason != null) _blockedReason = blockedReason;
            }
        }

        /// <summary>
        /// These accessors read under _signalLock, matching the writers in the signal entry points.
        /// </summary>
        private bool IsShutDown
        {
            get { lock (_signalLock) return _isShutDown; }
        }

        private bool IsSuspendedForUpdate
        {
            get { lock (_signalLock) return _isSuspendedForUpdate; }
        }

        private long CurrentEpoch
        {
            get { lock (_signalLock) return _attachEpoch; }
        }

        /// <summary>
        /// Refuses arrivals after shutdown or during an update. Otherwise it bumps the epoch, which
        /// makes any scheduled removal stale, cancels the debounce and consumes the fast-replug
        /// flag in one locked step. The log reads CurrentEpoch again after the lock, so it can show
        /// a later epoch if another arrival has raced in.
        /// </summary>
        public Task<bool> OnR1HardwareArrivalAsync(string modelName, string source)
        {
            bool fastReplug;
            lock (_signalLock)
            {
                if (_isShutDown || _isSuspendedForUpdate) return Task.FromResult(false);
                _attachEpoch++;
                fastReplug = _isPendingRemovalFromReady;
                _isPendingRemovalFromReady = false;
                if (_removalDebounceCts != null)
                {
                    _removalDebounceCts.Cancel();
                    _removalDebounceCts = null;
                }
            }

            Serilog.Log.Information(
                "[R1DeviceManager] R1 hardware arrival from {Source}, model={Model}, epoch={Epoch}",
                source,
                modelName,
                CurrentEpoch);

            return HandleArrivalAsync(modelName, fastReplug);
        }

        /// <summary>
        /// Runs under _stateLock and decides one of three paths. If the SDK is ready and a removal
        /// from Ready is pending, it tears the session down and then attaches. If the SDK is ready
        /// with no pending removal, it returns true. If Unity owns the SDK and is alive, it marks
        /// the hardware present, stays UnityOwned and returns false. Every other case marks the
        /// hardware present and attaches.
        /// </summary>
        private async Task<bool> HandleArrivalAsync(string modelName, bool isFastReplug)
        {
            bool unityOwnsSdk = false;
            bool publishHardware = false;

            await _stateLock.WaitAsync();
            try
            {
                _lastAttachedModelName = modelName;
                var snapshot = GetSnapshot();

                if (snapshot.IsCommandReady && isFastReplug)
                {
                    Serilog.Log.Information("[R1DeviceManager] R1 re-arrived before a removal from Ready was processed; reconnecting to drop the stale SDK session.");
                    // There is no return here on purpose: after this teardown the phase is
                    // Unavailable, so control falls through to the ownership check and then to a
                    // fresh attach.
                    await TeardownForReconnectCoreAsync(snapshot);
                }
                else if (snapshot.IsCommandReady)
                {
                    Serilog.Log.Information("[R1DeviceManager] R1 arrival while already ready, ignoring.");
                    return true;
                }

                if (snapshot.Owner == R1SdkOwner.Unity && _unityRuntime.IsTrackedUnityAlive)
                {
                    Serilog.Log.Information("[R1DeviceManager] R1 arrival while Unity owns the SDK; staying UnityOwned.");
                    UpdateState(HardwareState.Present, R1LifecyclePhase.UnityOwned,
                        null, null, "R1 SDK is owned by Unity.");
                    // The event itself is published after the lock is released. The flag only
                    // records that it is due.
                    publishHardware = AnnounceHardwarePresence();
                    unityOwnsSdk = true;
                }
                else
                {
                    UpdateState(HardwareState.Present);
                }
            }
            finally
            {
                _stateLock.Release();
            }

            if (publishHardware)
            {
                // Raised outside _stateLock, so no transition lock is held while handlers run.
                DwcEventBus.Instance.Publish(new R1HardwareChangedEvent(true));
            }
            if (unityOwnsSdk)
            {
                return false;
            }
            // Called after the release because AttachOnceAsync takes _stateLock itself. Awaiting
            // it while holding the non-reentrant semaphore would never complete.
            return await RunAttachAsync("hardware arrival");
        }

        /// <summary>
        /// Command readiness is sampled before the lock. Each new signal cancels and replaces the
        /// previous debounce, so only the latest removal proceeds. It captures the current epoch
        /// and ORs in readiness, so the pending-from-Ready flag stays true once any signal has set
        /// it.
        /// </summary>
        public Task OnR1HardwareRemovalAsync(string source)
        {
            var reportedReady = GetSnapshot().IsCommandReady;

            CancellationTokenSource debounce;
            long scheduledEpoch;
            lock (_signalLock)
            {
                if (_isShutDown) return Task.CompletedTask;
                _removalDebounceCts?.Cancel();
                debounce = _removalDebounceCts = new CancellationTokenSource();
                scheduledEpoch = _attachEpoch;
                _isPendingRemovalFromReady |= reportedReady;
            }

            Serilog.Log.Information(
                "[R1DeviceManager] R1 removal signal from {Source}; debounce {Seconds}s, epoch={Epoch}.",
                source,
                RemovalDebounce.TotalSeconds,
                scheduledEpoch);

            return DebounceRemovalAsync(scheduledEpoch, debounce);
        }

        /// <summary>
        /// Waits out the debounce, then processes the removal. The wait is cancelled by an arrival,
        /// a newer removal, shutdown or suspension. The cleanup in finally resets the shared fields
        /// only if they still belong to this debounce, so a newer removal's state is left intact.
        /// </summary>
        private async Task DebounceRemovalAsync(long scheduledEpoch, CancellationTokenSource debounce)
        {
            try
            {
                await _clock.Delay(RemovalDebounce, debounce.Token);
            }
            catch (OperationCanceledException)
            {
                Serilog.Log.Information("[R1DeviceManager] R1 removal debounce cancelled (re-arrival detected).");
                return;
            }

            try
            {
                await ProcessRemovalAsync(scheduledEpoch);
            }
            finally
            {
                lock (_signalLock)
                {
                    if (ReferenceEquals(_removalDebounceCts, debounce))
                    {
                        _removalDebounceCts = null;
                        _isPendingRemovalFromReady = false;
                    }
                }
            }
        }

        /// <summary>
        /// Compares the epoch captured when the removal was scheduled with the current one. For
        /// example, a removal scheduled at epoch 4 followed by an arrival at epoch 5 is stale and
        /// is dropped.
        /// </summary>
        private bool IsStaleRemoval(long scheduledEpoch, string stage)
        {
            var current = CurrentEpoch;
            if (current == scheduledEpoch) return false;

            Serilog.Log.Information(
                "[R1DeviceManager] Ignoring stale R1 removal ({Stage}): hardware arrived after it was scheduled (scheduledEpoch={Scheduled}, epoch={Current}).",
                stage,
                scheduledEpoch,
                current);
            return true;
        }

        /// <summary>
        /// Re-checks staleness at every await boundary. Both presence probes, one second apart,
        /// must report the device gone. It then cancels attach and backoff before waiting on
        /// _stateLock, so an attach holding the lock hits its token check, releases the lock and
        /// lets the teardown run.
        /// </summary>
        private async Task ProcessRemovalAsync(long scheduledEpoch)
        {
            if (IsStaleRemoval(scheduledEpoch, "before probe")) return;

            if (_presenceProbe.IsR1Present())
            {
                Serilog.Log.Information("[R1DeviceManager] Ignoring R1 removal: presence probe still sees the R1 network interface.");
                return;
            }

            await _clock.Delay(RemovalProbeInterval, CancellationToken.None);

            if (IsStaleRemoval(scheduledEpoch, "after first probe")) return;

            if (_presenceProbe.IsR1Present())
            {
                Serilog.Log.Information("[R1DeviceManager] Ignoring R1 removal: R1 network interface reappeared on the second probe.");
                return;
            }

            lock (_signalLock)
            {
                _attachCts?.Cancel();
                CancelBackoffLocked();
            }

            await _stateLock.WaitAsync();
            bool announce;
            try
            {
                // An arrival may have slipped in while this method waited for the lock, so the
                // epoch is checked once more before anything is torn down.
                if (IsStaleRemoval(scheduledEpoch, "after acquiring the state lock")) return;

                announce = await TeardownForRemovalCoreAsync();
            }
            finally
            {
                _stateLock.Release();
            }

            if (announce)
            {
                // Published after release, and only when something had been live or a present
                // event had gone out. This keeps a present event paired with each absent event.
                DwcEventBus.Instance.Publish(new R1HardwareChangedEvent(false));
            }
        }

        /// <summary>
        /// Caller must hold _stateLock. wasLive is true if any part of the snapshot shows activity.
        /// While the tracked Unity runtime owns the SDK, only the hardware is marked absent and
        /// Unity keeps ownership. A live Dwc session is stopped first: head tracking, then the SDK
        /// disconnect, then the service. Every other path ends with Absent, owner Dwc, tracking off
        /// and no pending restore.
        /// </summary>
        private async Task<bool> TeardownForRemovalCoreAsync()
        {
            var snapshot = GetSnapshot();
            var wasLive = snapshot.HardwarePresent
                || snapshot.Phase != R1LifecyclePhase.Absent
                || snapshot.PipeConnected
                || snapshot.SdkReady
                || snapshot.HeadTrackingActive;

            Serilog.Log.Information(
                "[R1DeviceManager] R1 USB removed. hardwarePresent={HardwarePresent}, phase={Phase}, sdkOwner={Owner}",
                snapshot.HardwarePresent,
                snapshot.Phase,
                snapshot.Owner);

            bool publish = wasLive || _hardwarePresenceAnnounced;
            // Cleared before the branches, so the next successful attach or a Unity-owned arrival
            // announces presence again.
            _hardwarePresenceAnnounced = false;

            if (snapshot.Owner == R1SdkOwner.Unity && _unityRuntime.IsTrackedUnityAlive)
            {
                _controller.SetLifecycleCommandGate(CommandGate.Closed, "R1 USB hardware is absent.");
                UpdateState(HardwareState.Absent, R1LifecyclePhase.Absent,
                    blockedReason: "R1 hardware is absent.");
                return publish;
            }

            // If Unity was the owner but its runtime has exited, this branch is skipped and the
            // reset below hands ownership back to Dwc without disconnecting anything.
            if (snapshot.Owner == R1SdkOwner.Dwc && wasLive)
            {
                _controller.SetLifecycleCommandGate(CommandGate.LifecycleOnly, "R1 USB removal is disconnecting SDK.");
                UpdateState(phase: R1LifecyclePhase.Disconnecting,
                    blockedReason: "R1 USB removal is disconnecting SDK.");

                if (snapshot.HeadTrackingActive)
                {
                    await RequestDisableHeadTrackingCoreAsync();
                }
                await _controller.DisconnectAsync();
                _controller.TerminateService();
            }

            _controller.SetLifecycleCommandGate(CommandGate.Closed, "R1 USB hardware is absent.");
            _pendingHeadTrackingRestore = false;
            UpdateState(
                HardwareState.Absent,
                R1LifecyclePhase.Absent,
                R1SdkOwner.Dwc,
                false,
                "R1 hardware is absent.");
            return publish;
        }

        /// <summary>
        /// Caller must hold _stateLock. It stops the backoff loop so it cannot start an attach of
        /// its own, remembers active head tracking for restore, then disconnects and terminates the
        /// service. It ends in Unavailable with the hardware still present, so the attach that
        /// follows in HandleArrivalAsync is not skipped as absent.
        /// </summary>
        private async Task TeardownForReconnectCoreAsync(R1LifecycleSnapshot snapshot)
        {
            lock (_signalLock)
            {
                CancelBackoffLocked();
            }

            _pendingHeadTrackingRestore = _pendingHeadTrackingRestore || snapshot.HeadTrackingActive;
            _controller.SetLifecycleCommandGate(CommandGate.LifecycleOnly, "R1 was replugged; reconnecting SDK.");
            UpdateState(phase: R1LifecyclePhase.Disconnecting,
                blockedReason: "R1 was replugged; reconnecting SDK.");

            if (snapshot.HeadTrackingActive)
            {
                await RequestDisableHeadTrackingCoreAsync();
            }

            await _controller.DisconnectAsync();
            _controller.TerminateService();
            _controller.SetLifecycleCommandGate(CommandGate.Closed, "R1 was replugged; reconnecting SDK.");
            UpdateState(phase: R1LifecyclePhase.Unavailable,
                headTrackingActive: false,
                blockedReason: "R1 was replugged; reconnecting SDK.");
        }

        /// <summary>
        /// Returns true at once when the SDK is already ready. It refuses during shutdown, update
        /// suspension or while the tracked Unity runtime is alive. If the snapshot says absent, one
        /// probe can override that, for instance after SuspendForUpdateAsync marked the hardware
        /// absent. This method holds no lock itself; the attach takes _stateLock.
        /// </summary>
        public async Task<bool> RequestConnectAsync(string reason)
        {
            if (IsShutDown || IsSuspendedForUpdate)
            {
                return false;
            }

            var snapshot = GetSnapshot();
            if (snapshot.IsCommandReady)
            {
                return true;
            }
            if (_unityRuntime.IsTrackedUnityAlive)
            {
                Serilog.Log.Information("[R1DeviceManager] RequestConnectAsync({Reason}): Unity still owns the SDK.", reason);
                return false;
            }

            if (!snapshot.HardwarePresent)
            {
                if (!_presenceProbe.IsR1Present())
                {
                    Serilog.Log.Information("[R1DeviceManager] RequestConnectAsync({Reason}): R1 hardware is not present.", reason);
                    return false;
                }

                Serilog.Log.Information("[R1DeviceManager] RequestConnectAsync({Reason}): presence probe sees R1; marking hardware present.", reason);
                UpdateState(HardwareState.Present);
            }

            return await RunAttachAsync(reason);
        }

        /// <summary>
        /// Runs at most one attach at a time, and a joining caller receives the running task. The
        /// completion source uses RunContinuationsAsynchronously so that setting its result does
        /// not run waiters' continuations inline inside the attach path. A new cancellation source
        /// is created for each run, and removal, shutdown and suspension cancel it.
        /// </summary>
        private Task<bool> RunAttachAsync(string reason)
        {
            var source = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            CancellationToken token;
            lock (_signalLock)
            {
                if (_isShutDown || _isSuspendedForUpdate) return Task.FromResult(false);
                if (_attachTask != null && !_attachTask.IsCompleted)
                {
                    Serilog.Log.Information("[R1DeviceManager] Attach already in progress; joining it ({Reason}).", reason);
                    return _attachTask;
                }
                _attachCts = new CancellationTokenSource();
                token = _attachCts.Token;
                _attachTask = source.Task;
            }

            // Started without awaiting. CompleteAttachAsync catches every exception, so this task
            // never faults unobserved.
            _ = CompleteAttachAsync(source, reason, token);
            return source.Task;
        }

        /// <summary>
        /// Turns any exception from the attach loop into a false result, so joiners never observe a
        /// faulted task.
        /// </summary>
        private async Task CompleteAttachAsync(TaskCompletionSource<bool> completion, string reason, CancellationToken token)
        {
            try
            {
                var connected = await AttachLoopAsync(reason, token);
                completion.TrySetResult(connected);
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[R1DeviceManager::RunAttachAsync] " + ex.ToString());
                completion.TrySetResult(false);
            }
        }

        /// <summary>
        /// Runs the attempt again only when it failed without cancellation and the epoch moved
        /// while it ran. For example, if the attempt starts at epoch 7, an arrival raises it to 8
        /// and the attempt fails, a new attempt starts. This repeats as long as each failed attempt
        /// spans another arrival.
        /// </summary>
        private async Task<bool> AttachLoopAsync(string reason, CancellationToken token)
        {
            while (true)
            {
                var epochAtStart = CurrentEpoch;
                var outcome = await AttachOnceAsync(reason, token);
                if (outcome == AttachOutcome.Connected) return true;
                if (outcome == AttachOutcome.Cancelled || token.IsCancellationRequested || IsShutDown)
                {
                    return false;
                }
                if (CurrentEpoch == epochAtStart) return false;

                reason = "hardware event during failed attach";
                Serilog.Log.Information("[R1DeviceManager] Hardware arrived during a failed attach; re-running it once.");
            }
        }

        /// <summary>
        /// Takes _stateLock with the attach token, so a cancelled attach that is still queued
        /// returns Cancelled without touching state. Inside the lock it sets Connecting with the
        /// gate open, cleans up orphans once, then runs connection rounds until the deadline.
        /// Backoff, events, the firmware check and head-tracking restore all happen after the
        /// release, because those paths publish or take _stateLock themselves.
        /// </summary>
        private async Task<AttachOutcome> AttachOnceAsync(string reason, CancellationToken token)
        {
            var hardwarePresenceJustAnnounced = false;
            var headTrackingRestorePending = false;
            var scheduleBackoff = false;
            var checkFwVersion = false;
            var outcome = AttachOutcome.Failed;

            try
            {
                await _stateLock.WaitAsync(token);
            }
            catch (OperationCanceledException)
            {
                return AttachOutcome.Cancelled;
            }

            try
            {
                var snapshot = GetSnapshot();

                // Shutdown may have started while this attempt waited for the lock, so it exits
                // before changing any state.
                if (IsShutDown) return AttachOutcome.Cancelled;

                if (!snapshot.HardwarePresent)
                {
                    Serilog.Log.Information("[R1DeviceManager] Attach ({Reason}) skipped: R1 hardware is absent.", reason);
                    return AttachOutcome.Failed;
                }
                // An attach that was joined late may find another path already reached Ready,
                // which counts as success.
                if (snapshot.IsCommandReady) return AttachOutcome.Connected;

                if (_unityRuntime.IsTrackedUnityAlive)
                {
                    Serilog.Log.Information("[R1DeviceManager] Attach ({Reason}) skipped: Unity owns the SDK.", reason);
                    UpdateState(phase: R1LifecyclePhase.UnityOwned, owner: R1SdkOwner.Unity,
                        blockedReason: "R1 SDK is owned by Unity.");
                    return AttachOutcome.Failed;
                }

                Serilog.Log.Information("[R1DeviceManager] Attach started ({Reason}), model={Model}", reason, _lastAttachedModelName);
                var deadline = _clock.UtcNow + AttachDeadline;
                UpdateState(HardwareState.Present, R1LifecyclePhase.Connecting, R1SdkOwner.Dwc,
                    blockedReason: "R1 SDK connection is in progress.");
                _controller.SetLifecycleCommandGate(CommandGate.Open, "R1 lifecycle owner is connecting SDK.");

                var sdkConnected = false;
                var connectFailedWhileHardwareRemoved = false;

                if (!_orphanCleanupDone)
                {
                    if (await CleanUpOrphansAsync())
                    {
                        _orphanCleanupDone = true;
                    }
                    else
                    {
                        // A failed orphan cleanup sets the deadline to now, so the retry loop runs
                        // no rounds and the attempt ends as a failure that schedules backoff.
                        deadline = _clock.UtcNow;
                    }
                }

                // The round number is passed to StartSdkConnectionAsync. When the service or pipe
                // is not running, the round counts as NoReply without sending a connection
                // request.
                for (var round = 0; _clock.UtcNow < deadline; round++)
                {
                    token.ThrowIfCancellationRequested();

                    var serviceRunning = await _controller.EnsureServiceAndPipeAsync();
                    token.ThrowIfCancellationRequested();

                    var connectResult = serviceRunning
                        ? await _controller.StartSdkConnectionAsync(round)
                        : StartSdkConnectionResult.NoReply;
                    token.ThrowIfCancellationRequested();

                    if (connectResult == StartSdkConnectionResult.Connected)
                    {
                        sdkConnected = true;
                        break;
                    }

                    // Connection failed and the probe no longer sees the device. The attempt ends
                    // without scheduling backoff, and the debounced removal is left to handle the
                    // teardown.
                    if (connectResult == StartSdkConnectionResult.ConnectFailed
                        && !_presenceProbe.IsR1Present())
                    {
                        Serilog.Log.Warning("[R1DeviceManager] XREAL_Connect failed and R1 is no longer present; ending this attach.");
                        connectFailedWhileHardwareRemoved = true;
                        break;
                    }

                    // Stops when the next pause would reach the deadline. For example, with 2
                    // seconds left, a 3-second pause would overshoot, so no further round starts.
                    if (_clock.UtcNow + StartSdkRetryInterval >= deadline) break;
                    await _clock.Delay(StartSdkRetryInterval, token);
                }

                if (sdkConnected)
                {
                    // An empty blocked reason marks the Ready state. The presence announcement is
                    // made here or at the failure branch, whichever comes first since the last
                    // removal.
                    UpdateState(HardwareState.Present, R1LifecyclePhase.Ready, R1SdkOwner.Dwc, blockedReason: string.Empty);
                    hardwarePresenceJustAnnounced = AnnounceHardwarePresence();
                    // Reads and clears the pending restore together while still under the lock, so
                    // the restore runs at most once per connection.
                    headTrackingRestorePending = _pendingHeadTrackingRestore;
                    _pendingHeadTrackingRestore = false;
                    Serilog.Log.Information("[R1DeviceManager] R1 SDK connected. Publishing R1HardwareChangedEvent + R1OwnershipChangedEvent(Dwc).");

                    if (!_hasCheckedSdkFwVersionOnce)
                    {
                        _hasCheckedSdkFwVersionOnce = true;
                        checkFwVersion = true;
                    }
                    outcome = AttachOutcome.Connected;
                }
                else
                {
                    // Owner and head-tracking flag are left as they were. The hardware stays
                    // present and a present event is still announced, because the device exists
                    // even though the SDK does not answer.
                    UpdateState(
                        phase: R1LifecyclePhase.Unavailable,
                        owner: null,
                        headTrackingActive: null,
                        blockedReason: "R1 SDK connection failed.");
                    _controller.SetLifecycleCommandGate(CommandGate.Closed, "R1 SDK connection failed.");
                    hardwarePresenceJustAnnounced = AnnounceHardwarePresence();
                    scheduleBackoff = !connectFailedWhileHardwareRemoved;
                    Serilog.Log.Warning("[R1DeviceManager] SDK attach failed. Hardware remains present but SDK is unavailable.");
                }
            }
            catch (OperationCanceledException) when (token.IsCancellationRequested)
            {
                Serilog.Log.Information("[R1DeviceManager] Attach cancelled ({Reason}).", reason);
                outcome = AttachOutcome.Cancelled;
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[R1DeviceManager::AttachOnceAsync] " + ex.ToString());
                UpdateState(phase: R1LifecyclePhase.Unavailable, blockedReason: "R1 SDK connection failed.");
                _controller.SetLifecycleCommandGate(CommandGate.Closed, "R1 SDK connection failed.");
                hardwarePresenceJustAnnounced = AnnounceHardwarePresence();
                scheduleBackoff = true;
                outcome = AttachOutcome.Failed;
            }
            finally
            {
                _stateLock.Release();
            }

            if (scheduleBackoff)
            {
                // ScheduleBackoff does nothing if a backoff loop is already running. This is how a
                // failure inside a backoff retry leaves that loop in charge of the next attempt.
                ScheduleBackoff();
            }
            if (hardwarePresenceJustAnnounced)
            {
                DwcEventBus.Instance.Publish(new R1HardwareChangedEvent(true));
            }
            if (outcome == AttachOutcome.Connected)
            {
                DwcEventBus.Instance.Publish(new R1OwnershipChangedEvent(R1SdkOwner.Dwc));
                if (checkFwVersion)
                {
                    _ = CheckSdkFwVersionOnceAsync();
                }
                if (headTrackingRestorePending)
                {
                    // Uses the public method, which takes _stateLock again. It must stay after the
                    // release above.
                    await RequestEnableHeadTrackingAsync();
                }
            }

            return outcome;
        }

        /// <summary>
        /// Returns true only for the first call since the flag was last cleared. The caller
        /// publishes the present event exactly when this returns true.
        /// </summary>
        private bool AnnounceHardwarePresence()
        {
            if (_hardwarePresenceAnnounced) return false;
            _hardwarePresenceAnnounced = true;
            return true;
        }

        /// <summary>
        /// First has the runtime end Unity instances it did not launch. It then terminates every
        /// running service instance except the one this manager owns, waiting up to
        /// OrphanExitTimeout for each. It stops at the first instance that does not exit and
        /// returns false. With no foreign instances it returns true.
        /// </summary>
        private async Task<bool> CleanUpOrphansAsync()
        {
            var unityExit = await _unityRuntime.TerminateUntrackedUnityAsync(OrphanExitTimeout);
            if (!unityExit)
            {
                Serilog.Log.Error("[R1DeviceManager] A VirtualScreen.exe not launched by this DWC did not exit.");
                return false;
            }

            var owned = _serviceProcess.OwnedInstance;
            var orphans = _serviceProcess.GetRunningInstances().Where(i => !i.Equals(owned)).ToList();
            foreach (var instance in orphans)
            {
                Serilog.Log.Information(
                    "[R1DeviceManager] Terminating AirVisionService not launched by this DWC. version={Version}, {Instance}",
                    _serviceProcess.GetExecutableVersion(),
                    instance);

                if (!await _serviceProcess.TerminateAndWaitAsync(instance, OrphanExitTimeout))
                {
                    Serilog.Log.Error("[R1DeviceManager] Orphaned AirVisionService did not exit within {Seconds}s. {Instance}",
                        OrphanExitTimeout.TotalSeconds,
                        instance);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Starts at most one backoff loop at a time, and never during shutdown or update
        /// suspension. The check and the start happen under _signalLock, so two callers cannot both
        /// start a loop.
        /// </summary>
        private void ScheduleBackoff()
        {
            CancellationTokenSource cts;
            lock (_signalLock)
            {
                if (_isShutDown || _isSuspendedForUpdate) return;
                if (_backoffTask != null && !_backoffTask.IsCompleted) return;
                _backoffCts = cts = new CancellationTokenSource();
                _backoffTask = Task.Run(() => BackoffLoopAsync(cts.Token));
            }
        }

        /// <summary>
        /// The suffix means the caller must already hold _signalLock. It only signals cancellation.
        /// The running loop leaves through its cancelled delay and is not awaited here.
        /// </summary>
        private void CancelBackoffLocked()
        {
            _backoffCts?.Cancel();
            _backoffCts = null;
        }

        /// <summary>
        /// Each round waits according to BackoffSchedule, then stops for good on any of these:
        /// shutdown, absent hardware, Unity ownership, readiness, or a probe that no longer sees
        /// the device. Otherwise it tries RequestConnectAsync, and only while the tracked Unity
        /// runtime is not alive. A successful connect ends the loop and a failed one moves to a
        /// longer wait. Cancellation ends the loop silently.
        /// </summary>
        private async Task BackoffLoopAsync(CancellationToken token)
        {
            try
            {
                for (var round = 0; ; round++)
                {
                    var interval = BackoffSchedule[Math.Min(round, BackoffSchedule.Length - 1)];
                    Serilog.Log.Information("[R1DeviceManager] Reconnect backoff: next attempt in {Seconds}s (round {Round}).",
                        interval.TotalSeconds,
                        round + 1);
                    await _clock.Delay(interval, token);

                    var snapshot = GetSnapshot();
                    if (IsShutDown || !snapshot.HardwarePresent
                        || snapshot.Owner == R1SdkOwner.Unity || snapshot.IsCommandReady)
                    {
                        Serilog.Log.Information("[R1DeviceManager] Reconnect backoff stopped (hw={Hw}, owner={Owner}, phase={Phase}).",
                            snapshot.HardwarePresent,
                            snapshot.Owner,
                            snapshot.Phase);
                        return;
                    }
                    if (!_presenceProbe.IsR1Present())
                    {
                        Serilog.Log.Information("[R1DeviceManager] Reconnect backoff stopped: R1 is no longer present.");
                        return;
                    }

                    // A failed attach here calls ScheduleBackoff, which returns early because this
                    // task is still running. That is why this loop, not a new one, makes the next
                    // attempt.
                    if (!_unityRuntime.IsTrackedUnityAlive && await RequestConnectAsync("backoff retry"))
                    {
                        return;
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[R1DeviceManager::BackoffLoopAsync] " + ex.ToString());
            }
        }

        /// <summary>
        /// Requires the hardware to be present and Dwc to be the current owner. It cancels backoff
        /// so no reconnect races the handoff, stops head tracking but remembers it for a later
        /// restore, and disconnects the SDK. Unlike removal, it leaves the service process running.
        /// </summary>
        public async Task SwitchToUnityModeAsync()
        {
            await _stateLock.WaitAsync();
            bool ownerChanged = false;
            try
            {
                var snapshot = GetSnapshot();
                if (!snapshot.HardwarePresent || snapshot.Owner == R1SdkOwner.Unity)
                {
                    Serilog.Log.Warning("[R1DeviceManager] SwitchToUnityModeAsync: precondition not met (hw={Hw}, owner={Owner}).",
                        snapshot.HardwarePresent,
                        snapshot.Owner);
                    return;
                }

                lock (_signalLock)
                {
                    CancelBackoffLocked();
                }

                _pendingHeadTrackingRestore = _pendingHeadTrackingRestore || snapshot.HeadTrackingActive;
                Serilog.Log.Information("[R1DeviceManager] Switching to Unity mode. restoreHeadTracking={Restore}",
                    _pendingHeadTrackingRestore);

                _controller.SetLifecycleCommandGate(CommandGate.LifecycleOnly, "R1 SDK ownership is switching to Unity.");
                UpdateState(phase: R1LifecyclePhase.Disconnecting,
                    blockedReason: "R1 SDK ownership is switching to Unity.");

                if (snapshot.HeadTrackingActive)
                {
                    await RequestDisableHeadTrackingCoreAsync();
                }

                await _controller.DisconnectAsync();
                _controller.SetLifecycleCommandGate(CommandGate.Closed, "R1 SDK is owned by Unity.");
                UpdateState(phase: R1LifecyclePhase.UnityOwned, owner: R1SdkOwner.Unity,
                    blockedReason: "R1 SDK is owned by Unity.");
                ownerChanged = true;
            }
            finally
            {
                _stateLock.Release();
            }

            if (ownerChanged)
            {
                // Published after release, and only when the handoff actually completed.
                DwcEventBus.Instance.Publish(new R1OwnershipChangedEvent(R1SdkOwner.Unity));
            }
        }

        public async Task ReturnFromUnityModeAsync()
        {
            if (!await EnsureDwcOwnershipReadyAsync())
            {
                Serilog.Log.Warning("[R1DeviceManager] ReturnFromUnityModeAsync: DWC ownership was not command-ready after recovery.");
            }
        }

        /// <summary>
        /// Returns true immediately when the SDK is already ready, and false while the tracked
        /// Unity runtime still runs. Ownership returns to Dwc first. With the hardware absent it
        /// settles in Absent, drops any pending restore and returns false. Otherwise it attaches
        /// after the lock is released, because RunAttachAsync needs that lock.
        /// </summary>
        public async Task<bool> EnsureDwcOwnershipReadyAsync()
        {
            await _stateLock.WaitAsync();
            bool ownerChanged = false;
            try
            {
                var snapshot = GetSnapshot();
                if (snapshot.IsCommandReady)
                {
                    Serilog.Log.Information("[R1DeviceManager] EnsureDwcOwnershipReadyAsync: DWC ownership is already command-ready.");
                    return true;
                }
                if (_unityRuntime.IsTrackedUnityAlive)
                {
                    Serilog.Log.Information("[R1DeviceManager] EnsureDwcOwnershipReadyAsync: Unity still owns the SDK.");
                    return false;
                }

                if (snapshot.Owner == R1SdkOwner.Unity)
                {
                    ownerChanged = true;
                    UpdateState(owner: R1SdkOwner.Dwc);
                }

                if (!snapshot.HardwarePresent)
                {
                    Serilog.Log.Information("[R1DeviceManager] EnsureDwcOwnershipReadyAsync: R1 hardware is absent; waiting for the next arrival.");
                    _pendingHeadTrackingRestore = false;
                    UpdateState(phase: R1LifecyclePhase.Absent,
                        blockedReason: "R1 hardware is absent.");
                    return false;
                }

                Serilog.Log.Information("[R1DeviceManager] Recovering DWC SDK ownership. phase={Phase}, owner={Owner}, pipe={Pipe}, sdkReady={SdkReady}",
                    snapshot.Phase,
                    snapshot.Owner,
                    snapshot.PipeConnected,
                    snapshot.SdkReady);
            }
            finally
            {
                _stateLock.Release();
                // Publishing from finally means the Dwc ownership event also goes out on the
                // absent path, right after the release.
                if (ownerChanged)
                {
                    DwcEventBus.Instance.Publish(new R1OwnershipChangedEvent(R1SdkOwner.Dwc));
                }
            }

            return await RunAttachAsync("returned from Unity");
        }

        /// <summary>
        /// Acts only when the SDK is command-ready and tracking is not already running. The core
        /// routine logs its own errors, so callers never see an exception from a failed start.
        /// </summary>
        public async Task RequestEnableHeadTrackingAsync()
        {
            await _stateLock.WaitAsync();
            try
            {
                var snapshot = GetSnapshot();
                if (!snapshot.IsCommandReady)
                {
                    Serilog.Log.Warning("[R1DeviceManager] RequestEnableHeadTrackingAsync: gate check failed (phase={Phase}, hw={Hw}, owner={Owner}, pipe={Pipe}, sdk={Sdk}, reason={Reason}).",
                        snapshot.Phase,
                        snapshot.HardwarePresent,
                        snapshot.Owner,
                        snapshot.PipeConnected,
                        snapshot.SdkReady,
                        snapshot.BlockedReason);
                    return;
                }

                if (snapshot.HeadTrackingActive)
                {
                    Serilog.Log.Information("[R1DeviceManager] RequestEnableHeadTrackingAsync: head tracking is already running.");
                    return;
                }

                await RequestEnableHeadTrackingCoreAsync();
            }
            finally
            {
                _stateLock.Release();
            }
        }

        public async Task RequestDisableHeadTrackingAsync()
        {
            await _stateLock.WaitAsync();
            try
            {
                // Cleared even when nothing is running, so an explicit disable also cancels a
                // restore left over from an earlier pipe drop or ownership switch.
                _pendingHeadTrackingRestore = false;

                if (!GetSnapshot().HeadTrackingActive)
                {
                    return;
                }

                await RequestDisableHeadTrackingCoreAsync();
            }
            finally
            {
                _stateLock.Release();
            }
        }

        /// <summary>
        /// Sets a flag that nothing here ever clears, so shutdown is final, and cancels every
        /// pending operation. If _stateLock is not free within three seconds, it terminates the
        /// service and resets state without the lock. Otherwise it runs ordered steps: stop head
        /// tracking, disconnect, close the gate, terminate, reset. The first two steps are each
        /// bounded to 5000 ms.
        /// </summary>
        public async Task ShutdownAsync()
        {
            lock (_signalLock)
            {
                _isShutDown = true;
                _removalDebounceCts?.Cancel();
                _attachCts?.Cancel();
                CancelBackoffLocked();
            }

            var entered = await _stateLock.WaitAsync(TimeSpan.FromSeconds(3));
            if (!entered)
            {
                try
                {
                    _controller.TerminateService();
                    UpdateState(
                        HardwareState.Absent,
                        R1LifecyclePhase.Absent,
                        R1SdkOwner.Dwc,
                        false,
                        "R1 lifecycle has shut down.");
                }
                catch (Exception ex) { Serilog.Log.Error("[R1DeviceManager::ShutdownAsync] " + ex.ToString()); }
                return;
            }

            try
            {
                var snapshot = GetSnapshot();
                Serilog.Log.Information("[R1DeviceManager] ShutdownAsync called. headTracking={HT}", snapshot.HeadTrackingActive);

                _controller.SetLifecycleCommandGate(CommandGate.LifecycleOnly, "R1 lifecycle is shutting down.");
                UpdateState(phase: R1LifecyclePhase.Disconnecting,
                    blockedReason: "R1 lifecycle is shutting down.");

                if (snapshot.HeadTrackingActive)
                {
                    // The core routine already holds no lock of its own, and this call runs under
                    // the _stateLock taken above.
                    await AwaitWithLogAsync(RequestDisableHeadTrackingCoreAsync(),
                        "disable head tracking during shutdown",
                        5000);
                }

                if (snapshot.HardwarePresent && snapshot.Owner == R1SdkOwner.Dwc)
                {
                    await AwaitWithLogAsync(_controller.DisconnectAsync(),
                        "disconnect R1 SDK during shutdown",
                        5000);
                }

                _controller.SetLifecycleCommandGate(CommandGate.Closed, "R1 lifecycle is shutting down.");
                _controller.TerminateService();
                UpdateState(
                    HardwareState.Absent,
                    R1LifecyclePhase.Absent,
                    R1SdkOwner.Dwc,
                    false,
                    "R1 lifecycle has shut down.");
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[R1DeviceManager::ShutdownAsync] " + ex.ToString());
            }
            finally
            {
                _stateLock.Release();
            }
        }

        /// <summary>
        /// Mirrors ShutdownAsync but can be undone by ResumeAfterUpdateAsync, and it is ignored
        /// after shutdown. The hardware is recorded as absent, so snapshots read absent during the
        /// update. If the lock times out, only the service is terminated and the recorded state is
        /// left unchanged.
        /// </summary>
        public async Task SuspendForUpdateAsync(string reason)
        {
            lock (_signalLock)
            {
                if (_isShutDown) return;
                _isSuspendedForUpdate = true;
                _removalDebounceCts?.Cancel();
                _attachCts?.Cancel();
                CancelBackoffLocked();
            }

            var entered = await _stateLock.WaitAsync(TimeSpan.FromSeconds(3));
            if (!entered)
            {
                try { _controller.TerminateService(); }
                catch (Exception ex) { Serilog.Log.Error("[R1DeviceManager::SuspendForUpdateAsync] " + ex.ToString()); }
                return;
            }

            try
            {
                var snapshot = GetSnapshot();
                Serilog.Log.Information("[R1DeviceManager] SuspendForUpdateAsync({Reason}). headTracking={HT}", reason, snapshot.HeadTrackingActive);

                _controller.SetLifecycleCommandGate(CommandGate.LifecycleOnly, "R1 SDK is suspended for an update.");
                UpdateState(phase: R1LifecyclePhase.Disconnecting,
                    blockedReason: "R1 SDK is suspended for an update.");

                if (snapshot.HeadTrackingActive)
                {
                    await AwaitWithLogAsync(RequestDisableHeadTrackingCoreAsync(),
                        "disable head tracking before an SDK update",
                        5000);
                }

                if (snapshot.HardwarePresent && snapshot.Owner == R1SdkOwner.Dwc)
                {
                    await AwaitWithLogAsync(_controller.DisconnectAsync(),
                        "disconnect R1 SDK before an SDK update",
                        5000);
                }

                _controller.SetLifecycleCommandGate(CommandGate.Closed, "R1 SDK is suspended for an update.");
                _controller.TerminateService();
                UpdateState(
                    HardwareState.Absent,
                    R1LifecyclePhase.Absent,
                    R1SdkOwner.Dwc,
                    false,
                    "R1 SDK is suspended for an update.");
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[R1DeviceManager::SuspendForUpdateAsync] " + ex.ToString());
            }
            finally
            {
                _stateLock.Release();
            }
        }

        /// <summary>
        /// Clears the suspend flag even after shutdown, then reconnects. RequestConnectAsync probes
        /// the hardware, because suspension left it recorded as absent.
        /// </summary>
        public async Task<bool> ResumeAfterUpdateAsync(string reason)
        {
            lock (_signalLock)
            {
                _isSuspendedForUpdate = false;
            }

            if (IsShutDown)
            {
                return false;
            }

            return await RequestConnectAsync(reason);
        }

        /// <summary>
        /// Races the task against a timer. On timeout it logs and returns while the task keeps
        /// running unobserved. Otherwise it awaits the finished task, so that task's exception
        /// reaches the caller's catch.
        /// </summary>
        private static async Task AwaitWithLogAsync(Task task, string operation, int timeoutMs)
        {
            var timeoutTask = Task.Delay(timeoutMs);
            var completed = await Task.WhenAny(task, timeoutTask);
            if (!ReferenceEquals(completed, task))
            {
                Serilog.Log.Warning("[R1DeviceManager] Timeout while waiting to {Operation}. TimeoutMs={TimeoutMs}", operation, timeoutMs);
                return;
            }
            await task;
        }

        /// <summary>
        /// Event handlers cannot be awaited, so the handling runs detached and logs its own errors.
        /// </summary>
        private void OnControllerDisconnected()
        {
            _ = HandleControllerDisconnectedAsync();
        }

        /// <summary>
        /// Reacts only to a drop while Dwc owns a present device in Ready. Disconnects that
        /// teardown causes itself happen in Disconnecting and are ignored. It closes the gate,
        /// rolls back the head-pose transport and marks tracking for restore, moves to Unavailable,
        /// then starts backoff and publishes after the release. The ownership event repeats Dwc,
        /// because ownership is unchanged.
        /// </summary>
        private async Task HandleControllerDisconnectedAsync()
        {
            bool publishHeadTracking = false;
            bool publishOwnership = false;
            bool scheduleBackoff = false;

            await _stateLock.WaitAsync();
            try
            {
                var snapshot = GetSnapshot();
                if (!snapshot.HardwarePresent || snapshot.Owner != R1SdkOwner.Dwc || snapshot.Phase != R1LifecyclePhase.Ready)
                {
                    return;
                }

                Serilog.Log.Warning("[R1DeviceManager] R1 SDK pipe disconnected unexpectedly.");
                _controller.SetLifecycleCommandGate(CommandGate.Closed, "R1 SDK pipe disconnected unexpectedly.");

                if (snapshot.HeadTrackingActive)
                {
                    await _headPose.RollbackTransportAsync();
                    _pendingHeadTrackingRestore = true;
                    publishHeadTracking = true;
                }

                UpdateState(phase: R1LifecyclePhase.Unavailable,
                    headTrackingActive: false,
                    blockedReason: "R1 SDK pipe disconnected unexpectedly.");
                publishOwnership = true;
                scheduleBackoff = true;
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[R1DeviceManager::HandleControllerDisconnectedAsync] " + ex.ToString());
            }
            finally
            {
                _stateLock.Release();
            }

            if (scheduleBackoff)
            {
                ScheduleBackoff();
            }
            if (publishHeadTracking)
            {
                DwcEventBus.Instance.Publish(new HeadTrackingStatusChangedEvent(false));
            }
            if (publishOwnership)
            {
                DwcEventBus.Instance.Publish(new R1OwnershipChangedEvent(R1SdkOwner.Dwc));
            }
        }

        /// <summary>
        /// Runs at most once per lifetime, since the launch flag is set first, so a check skipped
        /// because the SDK was not ready is never retried. It queries the version through its own
        /// protocol client rather than the controller, and stores MaxValue as text, or empty when
        /// MaxValue is null.
        /// </summary>
        private async Task CheckSdkFwVersionOnceAsync()
        {
            try
            {
                // Give the SDK link a brief moment to settle.
                await _clock.Delay(TimeSpan.FromSeconds(1), CancellationToken.None);

                if (!GetSnapshot().IsCommandReady)
                {
                    Serilog.Log.Warning("[R1DeviceManager] CheckSdkFwVersionOnceAsync: SDK is not command-ready; skipping FW check.");
                    return;
                }

                var directClient = new AirVisionTCPIPProtocol();
                var fwVersionInfo = await directClient.GetValueAsync(AirVisionVCPCode.GetVCPVersion);
                SdkFwVersion = fwVersionInfo.MaxValue?.ToString() ?? string.Empty;
                Serilog.Log.Information("[R1DeviceManager] CheckSdkFwVersionOnceAsync: direct-SDK R1 FWVersion={FwVersion}", SdkFwVersion);
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[R1DeviceManager::CheckSdkFwVersionOnceAsync] " + ex.ToString());
            }
        }

        /// <summary>
        /// Caller must hold _stateLock. It negotiates a transport and asks the service to start
        /// tracking. If tracking is reported as already running, it stops, rolls back, renegotiates
        /// and retries once. It starts the ADT pipeline only after the service succeeds, and marks
        /// tracking active only when the pipeline reports enabled. Exceptions are logged and not
        /// rethrown.
        /// </summary>
        private async Task RequestEnableHeadTrackingCoreAsync()
        {
            try
            {
                var (transportType, udpPort) = await _headPose.NegotiateTransportAsync();
                Serilog.Log.Information(
                    "[R1DeviceManager] Transport negotiated: type={Type}, udpPort={Port}",
                    transportType,
                    udpPort);

                var error = await _controller.StartHeadTrackingAsync(
                    transportType,
                    udpPort,
                    _headPose.HeadTrackingFrequencyHz);

                if (error == APIError.NativeHeadTrackingAlreadyRunning)
                {
                    Serilog.Log.Warning("[R1DeviceManager] Service reports head tracking already running; restarting it once.");
                    await _controller.StopHeadTrackingAsync();
                    await _headPose.RollbackTransportAsync();

                    (transportType, udpPort) = await _headPose.NegotiateTransportAsync();
                    Serilog.Log.Information(
                        "[R1DeviceManager] Transport renegotiated: type={Type}, udpPort={Port}",
                        transportType,
                        udpPort);

                    error = await _controller.StartHeadTrackingAsync(
                        transportType,
                        udpPort,
                        _headPose.HeadTrackingFrequencyHz);
                }

                if (error != APIError.Success)
                {
                    // Only rollback when the command itself failed.
                    Serilog.Log.Error("[R1DeviceManager] IPC StartHeadTracking failed. Error={Error}", error);
                    await _headPose.RollbackTransportAsync();
                    return;
                }

                // The Service owns the native HT port. DWC still needs its ADT input pipeline.
                await _headPose.StartAdtPipelineAsync();

                if (!_headPose.IsEnabled)
                {
                    // ADT failed to start but native HT is already running.
                    // Stop native HT and roll back negotiated transport to avoid inconsistent state.
                    Serilog.Log.Error("[R1DeviceManager] ADT pipeline did not start after IPC StartHeadTracking succeeded.");
                    await _controller.StopHeadTrackingAsync();
                    await _headPose.RollbackTransportAsync();
                    UpdateState(headTrackingActive: false);
                    return;
                }

                UpdateState(headTrackingActive: true);
                Serilog.Log.Information("[R1DeviceManager] Head tracking started.");
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[R1DeviceManager::RequestEnableHeadTrackingCoreAsync] " + ex.ToString());
            }
        }

        /// <summary>
        /// Caller must hold _stateLock. It stops native tracking before the ADT pipeline. If either
        /// step throws, the active flag is left unchanged and the error is only logged.
        /// </summary>
        private async Task RequestDisableHeadTrackingCoreAsync()
        {
            try
            {
                await _controller.StopHeadTrackingAsync();
                await _headPose.StopAdtPipelineAsync();
                UpdateState(headTrackingActive: false);
                Serilog.Log.Information("[R1DeviceManager] Head tracking stopped.");
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[R1DeviceManager::RequestDisableHeadTrackingCoreAsync] " + ex.ToString());
            }
        }

        private GenericFileUpdater _updater;
        private double _progressPercentage;
        /// <summary>
        /// Set from the Progress&lt;double&gt; callback in UpdateXrealSDKAsync. SetProperty raises
        /// change notification only when the value actually differs.
        /// </summary>
        public double ProgressPercentage
        {
            get => _progressPercentage;
            private set => SetProperty(ref _progressPercentage, value);
        }
        /// <summary>
        /// Stays null until the one-time firmware query succeeds.
        /// </summary>
        public string SdkFwVersion { get; private set; }
        /// <summary>
        /// Points the updater at the standard install folder under the program-files path and at a
        /// legacy folder under the program-data path. It checks a remote version manifest and
        /// downloads a package that the embedded MSI installs.
        /// </summary>
        private void InitialXrealSDKUpdater()
        {
            var installTargetDirectory = System.IO.Path.Combine(
                CommonPathProvider.BRIVERIAInProgramFilesFolderPath,
                "VirtualScreenWithXRealSDK");
            var serviceStandardInstallDirectory = System.IO.Path.Combine(
                installTargetDirectory,
                "AirVisionXrealSDK");
            var serviceLegacyInstallDirectory = System.IO.Path.Combine(
                CommonPathProvider.DWCInProgramDataFolderPath,
                "AirVisionXrealSDK");

            _updater = new GenericFileUpdater(
                "AirVisionService.exe",
                "AirVisionXrealSDK",
                "VirtualScreenWithXRealSDK.zip",
                "https://downloads.vendor.example/pub/LCD%20Monitors/App/DisplayWidgetCenter/AirVisionXrealSDK/XrealSDKWithUnity_version_v2.xml",
                "https://downloads.vendor.example/pub/LCD%20Monitors/App/DisplayWidgetCenter/AirVisionXrealSDK/VirtualScreenWithXRealSDK.zip",
                GenericFileUpdater.InstallationMode.EmbeddedInstaller,
                null)
            {
                InstallerFileName = "VirtualScreenWithXRealSDKInstaller.msi",
                InstallTargetDirectory = installTargetDirectory,
                LocalInstallFolder = serviceStandardInstallDirectory,
                LegacyInstallFolder = serviceLegacyInstallDirectory,
                UseFastDualStackFallback = true
            };
        }


        public bool IsXrealSDKExist()
        {
            return _updater.IsLocalExecutableExist();
        }

        /// <summary>
        /// Passes the updater's result through unchanged. FoundRemoteFile reports whether the
        /// remote version file was reached at all.
        /// </summary>
        public async Task<(bool NeedUpdate, string CDNVersion, bool FoundRemoteFile)> IsXrealSDKNeedUpdateAndCDNVersion()
        {
            return await _updater.CheckRemoteVersionAsync();
        }

        /// <summary>
        /// Suspends the lifecycle first, so the service is terminated before its files are
        /// replaced. Resume runs from finally, so the device reconnects even when the update fails
        /// or throws. The legacy folder is removed only after a successful update. After shutdown
        /// the suspend is skipped and the resume returns false.
        /// </summary>
        public async Task<bool> UpdateXrealSDKAsync()
        {
            // Progress<T> captures the synchronization context that exists when this method is
            // called and posts each report there before ProgressPercentage is set.
            var progress = new Progress<double>(p =>
            {
                ProgressPercentage = p;
            });

            await SuspendForUpdateAsync("SDK update in progress");
            try
            {
                var updated = await _updater.InitializeAsync(progress);
                if (updated)
                {
                    _updater.DeleteLegacyInstallFolderIfExists();
                }
                return updated;
            }
            finally
            {
                await ResumeAfterUpdateAsync("SDK update finished");
            }
        }

        private enum HardwareState
        {
            Absent,
            Present
        }

        /// <summary>
        /// Failed can lead AttachLoopAsync to run another attempt when the epoch moved, and it can
        /// schedule backoff. Cancelled never does either.
        /// </summary>
        private enum AttachOutcome
        {
            Connected,
            Failed,
            Cancelled
        }
    }
}
