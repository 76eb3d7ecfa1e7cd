/*
 * Coordinates which display mode is applied on the VirtualScreen runtime, and pushes layout,
 * wallpaper, mouse, low-power and performance-widget settings to it through
 * IVirtualScreenRuntimeCommands. Every command sequence runs under one activation gate semaphore.
 * A separate lock guards the Snapshot, the two generation counters and the pending cold-start
 * intent. A runtime generation, bumped only by ResetToExtend, is captured at the start of each
 * operation and rechecked after its awaits, so results that finish after a reset are dropped
 * instead of written to Snapshot. Cold-start activation is a cancellable intent that starts
 * VirtualScreen, waits for its route and then applies the profile to that route generation.
 * Snapshot section fields left null mean no value has been confirmed yet, so incremental applies
 * never skip them.
 */
using Serilog;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace DisplayWidgetCenter.VirtualScreenSettings
{
    internal sealed class ModeRuntimeCoordinator
    {
        /// <summary>
        /// Upper bound of 15000 ms, or 15 seconds, on how long ActivateDifferentModeAsync waits for
        /// the route to report ready before it returns Failed.
        /// </summary>
        private const int CrossModeRouteReadyTimeoutMs = 15000;
        /// <summary>
        /// Section name used in logs for the performance widget step, shared by the same-mode
        /// layout path and ActivateCoreAsync.
        /// </summary>
        private const string PerformanceWidgetSection = "Performance Widget";
        private readonly IVirtualScreenRuntimeCommands _runtime;
        /// <summary>
        /// Initial and maximum count of 1, so at most one command sequence talks to the runtime at
        /// a time, and every holder releases it in a finally block. Cold-start activation releases
        /// it before the route wait and reacquires it afterwards, so that wait does not block other
        /// operations.
        /// </summary>
        private readonly SemaphoreSlim _activationGate = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Guards Snapshot, both generation counters and _pendingColdStartIntent. C# does not allow
        /// an await inside a lock, so it is only held for short synchronous checks and writes.
        /// </summary>
        private readonly object _snapshotSync = new object();
        /// <summary>
        /// Incremented only by ResetToExtend. Operations capture it first and treat any later
        /// mismatch as an ended runtime lifetime. Example: an apply starts at 2, a reset moves the
        /// counter to 3, and TryUpdateSnapshot then refuses the write because 3 differs from 2.
        /// </summary>
        private int _runtimeGeneration;
        /// <summary>
        /// Bumped when an intent begins, when it is canceled and when the runtime is reset. An
        /// intent stays current only while its stored Generation matches this value.
        /// </summary>
        private long _activationIntentGeneration;
        /// <summary>
        /// At most one cold-start intent is pending. It is cleared by cancellation, reset, claim or
        /// completion.
        /// </summary>
        private ColdStartActivationIntent _pendingColdStartIntent;

        public ModeRuntimeCoordinator(IVirtualScreenRuntimeCommands runtime)
        {
            _runtime = runtime ?? throw new ArgumentNullException(nameof(runtime));
            // Created once and never replaced. Its fields are mutated only under _snapshotSync in
            // this class.
            Snapshot = new ModeRuntimeSnapshot();
        }

        public ModeRuntimeSnapshot Snapshot { get; }

        /// <summary>
        /// Raised outside the lock, and only when the applied mode value actually changes, from
        /// ResetToExtend or TryStartAppliedSnapshot.
        /// </summary>
        public event Action AppliedModeChanged;

        public AppliedMode CurrentAppliedMode
        {
            get
            {
                lock (_snapshotSync)
                {
                    return Snapshot.AppliedMode;
                }
            }
        }

        public bool IsAppliedMode(ModeProfileMode mode)
        {
            lock (_snapshotSync)
            {
                // ToAppliedMode throws ArgumentOutOfRangeException for modes other than Work,
                // Game, Custom1 and Custom2, and that exception reaches the caller.
                return Snapshot.AppliedMode == ToAppliedMode(mode);
            }
        }

        public bool CancelPendingColdStartActivation()
        {
            return CancelPendingColdStartActivation("Mode change");
        }

        /// <summary>
        /// Returns false when nothing is pending. That includes an intent already claimed by
        /// TryClaimColdStartActivationIntent, which can no longer be stopped here.
        /// </summary>
        public bool CancelPendingColdStartActivation(string reason)
        {
            ColdStartActivationIntent intent;
            lock (_snapshotSync)
            {
                intent = _pendingColdStartIntent;
                if (intent == null)
                {
                    return false;
                }

                // Bumping the intent generation makes IsColdStartActivationIntentCurrent fail for
                // the old intent even before its token is observed.
                _activationIntentGeneration++;
                _pendingColdStartIntent = null;
            }

            // Cancel runs after the lock is released. It wakes a waiter blocked on the gate or on
            // the route wait, because both waits use the intent token.
            intent.Cancel();
            Log.Information("[ModeRuntimeCoordinator] Pending cold-start activation canceled. Reason: " + reason);
            return true;
        }

        /// <summary>
        /// Returns the coordinator to Extend and clears every confirmed section value and the
        /// recorded layout.
        /// </summary>
        public void ResetToExtend(string reason)
        {
            ColdStartActivationIntent canceledIntent;
            bool changed;
            lock (_snapshotSync)
            {
                // Invalidates every in-flight operation that captured the previous generation, so
                // their late results are discarded.
                _runtimeGeneration++;
                _activationIntentGeneration++;
                canceledIntent = _pendingColdStartIntent;
                _pendingColdStartIntent = null;
                changed = Snapshot.AppliedMode != AppliedMode.Extend;
                Snapshot.AppliedMode = AppliedMode.Extend;
                Snapshot.LayoutJson = null;
                Snapshot.WallpaperSource = null;
                Snapshot.WallpaperSelection = null;
                Snapshot.MouseFollowEnabled = null;
                Snapshot.MouseMovementEffectEnabled = null;
                Snapshot.LowPowerEnabled = null;
            }

            // Any pending intent is canceled outside the lock. The event fires only if the mode
            // was not already Extend.
            canceledIntent?.Cancel();
            Log.Information("[ModeRuntimeCoordinator] Applied mode reset to Extend. Reason: " + reason);
            if (changed)
            {
                AppliedModeChanged?.Invoke();
            }
        }

        public void EndVirtualScreenRuntimeLifetime(string reason)
        {
            // Local state and generations are reset first. Then the runtime is told to invalidate
            // its current route, using the same reason.
            ResetToExtend(reason);
            _runtime.InvalidateVirtualScreenRoute(reason);
        }

        /// <summary>
        /// Activates a selected mode when VirtualScreen is not yet running: it starts it, waits for
        /// its route and applies the request built by requestFactory to that route. Returns Failed
        /// when VirtualScreen is already running, when another intent is pending, or when a reset,
        /// cancellation or route change intervenes. Throws when the factory returns null or a
        /// request for a different mode.
        /// </summary>
        public async Task<ModeActivationResult> ActivateColdStartOnSelectionAsync(ModeProfileMode mode, Func<ModeActivationRequest> requestFactory)
        {
            if (requestFactory == null)
            {
                throw new ArgumentNullException(nameof(requestFactory));
            }

            // Only one cold-start intent may exist. A second selection while one is pending is
            // ignored, not queued.
            ColdStartActivationIntent activationIntent = TryBeginColdStartActivationIntent();
            if (activationIntent == null)
            {
                Log.Information("[ModeRuntimeCoordinator] Cold-start activation ignored because another intent is already pending. Mode: " + mode);
                return ModeActivationResult.Failed;
            }

            // Captured before waiting on the gate, so a reset that happens during the wait is
            // detected afterwards.
            int activationGeneration = GetRuntimeGeneration();
            try
            {
                // Wait for any in-flight IPC operation before the final intent/launch checks. This
                // bounds cancellation latency without letting a stale launch overtake an explicit Apply.
                try
                {
                    await _activationGate.WaitAsync(activationIntent.Token);
                }
                catch (OperationCanceledException)
                {
                    Log.Information("[ModeRuntimeCoordinator] Cold-start activation canceled before launch. Mode: " + mode);
                    return ModeActivationResult.Failed;
                }

                VirtualScreenRouteWaitOperation routeWait;
                try
                {
                    // Rechecked after acquiring the gate, because a reset, a cancel or an explicit
                    // Apply may have run while this call was waiting.
                    if (!IsRuntimeGenerationCurrent(activationGeneration) ||
                        !IsColdStartActivationIntentCurrent(activationIntent) ||
                        activationIntent.IsCancellationRequested)
                    {
                        Log.Information("[ModeRuntimeCoordinator] Cold-start activation invalidated before launch. Mode: " + mode);
                        return ModeActivationResult.Failed;
                    }

                    // When VirtualScreen is already running, the selection activates nothing. The
                    // call ends with Failed and the applied mode is left untouched.
                    if (_runtime.IsVirtualScreenRunning())
                    {
                        Log.Information("[ModeRuntimeCoordinator] Ordinary mode selection changed only the editing target. Mode: " + mode);
                        return ModeActivationResult.Failed;
                    }

                    Log.Information("[ModeRuntimeCoordinator] Starting cold-start activation. Mode: " + mode);
                    if (!await _runtime.EnsureVirtualScreenRunningAsync())
                    {
                        Log.Warning("[ModeRuntimeCoordinator] Cold-start activation could not start VirtualScreen. Mode: " + mode);
                        return ModeActivationResult.Failed;
                    }

                    // Starting VirtualScreen is awaited, so the same three checks are repeated
                    // before the route wait is captured.
                    if (!IsRuntimeGenerationCurrent(activationGeneration) ||
                        !IsColdStartActivationIntentCurrent(activationIntent) ||
                        activationIntent.IsCancellationRequested)
                    {
                        Log.Information("[ModeRuntimeCoordinator] Cold-start activation invalidated while starting VirtualScreen. Mode: " + mode);
                        return ModeActivationResult.Failed;
                    }

                    // Captured while still holding the gate, and only after the start succeeded
                    // and the checks passed.
                    routeWait = _runtime.CaptureVirtualScreenRouteWait();
                }
                finally
                {
                    // Released before the route wait so other operations, including
                    // ActivateDifferentModeAsync, can use the gate while this call waits.
                    _activationGate.Release();
                }

                // Uses the intent token, so canceling the intent ends this wait. There is no
                // timeout here, unlike the 15-second limit in the cross-mode path.
                VirtualScreenRouteWaitResult route = await routeWait.WaitAsync(activationIntent.Token);

                // A wait that ends for any reason other than readiness fails the activation. The
                // outcome and route generation are only logged.
                if (!route.IsReady)
                {
                    Log.Information("[ModeRuntimeCoordinator] Cold-start activation ended before Route readiness. Mode: " + mode + ", outcome: " + route.Outcome + ", route generation: " + route.RouteGeneration);
                    return ModeActivationResult.Failed;
                }

                // A disconnect may fully resolve while this intent is waiting for the gate. The
                // captured reset token prevents that waiter from rendering against a new Route.
                try
                {
                    using (CancellationTokenSource gateCancellation = CancellationTokenSource.CreateLinkedTokenSource(activationIntent.Token, route.RouteResetToken))
                    {
                        await _activationGate.WaitAsync(gateCancellation.Token);
                    }
                }
                catch (OperationCanceledException)
                {
                    // The route reset token is checked first, so when both tokens have fired the
                    // outcome is reported as a stale route.
                    string outcome = route.RouteResetToken.IsCancellationRequested ? "stale Route generation" : "cancellation";
                    Log.Information("[ModeRuntimeCoordinator] Cold-start activation ended before reclaiming the activation gate. Mode: " + mode + ", outcome: " + outcome + ", route generation: " + route.RouteGeneration);
                    return ModeActivationResult.Failed;
                }

                try
                {
                    // The route is stale if its reset token fired, or if the runtime no longer
                    // reports the captured route generation as current.
                    bool staleRoute = route.RouteResetToken.IsCancellationRequested || !_runtime.IsVirtualScreenRouteCurrent(route.RouteGeneration);
                    if (!IsRuntimeGenerationCurrent(activationGeneration) ||
                        !IsColdStartActivationIntentCurrent(activationIntent) ||
                        activationIntent.IsCancellationRequested ||
                        staleRoute)
                    {
                        Log.Information("[ModeRuntimeCoordinator] Cold-start activation ended before applying. Mode: " + mode + ", outcome: " + (staleRoute ? "stale Route generation" : "cancellation") + ", route generation: " + route.RouteGeneration);
                        return ModeActivationResult.Failed;
                    }

                    // Claiming removes the intent from the pending slot, so from here a cancel
                    // request returns false and no longer interrupts this activation. A reset
                    // still stops it through the runtime generation.
                    if (!TryClaimColdStartActivationIntent(activationIntent))
                    {
                        Log.Information("[ModeRuntimeCoordinator] Cold-start activation was canceled before request materialization. Mode: " + mode + ", route generation: " + route.RouteGeneration);
                        return ModeActivationResult.Failed;
                    }

                    // The request is built only after the claim, while holding the gate, so it
                    // reflects settings at the moment this activation won.
                    ModeActivationRequest request = requestFactory();
                    if (request == null)
                    {
                        throw new InvalidOperationException("Cold-start activation request factory returned null for mode: " + mode);
                    }
                    // A null request or one for another mode is thrown as
                    // InvalidOperationException, not returned as Failed.
                    if (request.Mode != mode)
                    {
                        throw new InvalidOperationException("Cold-start activation request mode did not match the winning mode: " + mode);
                    }

                    // requestFactory is caller code that runs between the previous check and the
                    // send, so the generation and route are checked again.
                    if (!IsActivationCurrent(activationGeneration, route))
                    {
                        Log.Information("[ModeRuntimeCoordinator] Cold-start activation lost while preparing the request. Mode: " + mode + ", route generation: " + route.RouteGeneration);
                        return ModeActivationResult.Failed;
                    }

                    // Passing the route makes every runtime command target this route generation.
                    // Every snapshot write then also requires that route to be current.
                    return await ActivateCoreAsync(request, "cold-start activation", activationGeneration, route);
                }
                finally
                {
                    _activationGate.Release();
                }
            }
            finally
            {
                // Runs on every exit, including early returns and exceptions. It clears the intent
                // if it is still pending and disposes its token source.
                CompleteColdStartActivationIntent(activationIntent);
            }
        }

        /// <summary>
        /// Explicit Apply of a mode that is not currently applied. Returns Failed without sending
        /// anything if the mode is already applied or a reset occurred while waiting.
        /// </summary>
        public async Task<ModeActivationResult> ActivateDifferentModeAsync(ModeActivationRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            // A pending cold-start activation is canceled first, so it cannot apply an older
            // selection after this one.
            CancelPendingColdStartActivation("explicit Apply");
            int activationGeneration = GetRuntimeGeneration();
            // Waits without a cancellation token, so this call proceeds only after every earlier
            // holder has released the gate.
            await _activationGate.WaitAsync();
            try
            {
                if (!IsRuntimeGenerationCurrent(activationGeneration))
                {
                    Log.Information("[ModeRuntimeCoordinator] Cross-mode activation invalidated while waiting for the activation gate. Mode: " + request.Mode);
                    return ModeActivationResult.Failed;
                }

                // A request for the mode that is already applied returns Failed instead of
                // reapplying the profile.
                if (IsAppliedMode(request.Mode))
                {
                    Log.Information("[ModeRuntimeCoordinator] Cross-mode activation skipped because the mode is already Applied. Mode: " + request.Mode);
                    return ModeActivationResult.Failed;
                }

                Log.Information("[ModeRuntimeCoordinator] Starting cross-mode activation. Mode: " + request.Mode);
                // Only makes sure the IPC server is up. Unlike the cold-start path, this path does
                // not start VirtualScreen itself.
                await _runtime.EnsureVirtualScreenIpcServerStartedAsync();
                VirtualScreenRouteWaitOperation routeWait = _runtime.CaptureVirtualScreenRouteWait();
                VirtualScreenRouteWaitResult route;
                // Bounds the route wait at CrossModeRouteReadyTimeoutMs. The source is disposed as
                // soon as the wait completes.
                using (System.Threading.CancellationTokenSource routeTimeout = new System.Threading.CancellationTokenSource(CrossModeRouteReadyTimeoutMs))
                {
                    route = await routeWait.WaitAsync(routeTimeout.Token);
                }
                if (!route.IsReady)
                {
                    Log.Warning("[ModeRuntimeCoordinator] Cross-mode activation stopped because the VirtualScreen route over legacy AirVision IPC was not ready. Mode: " + request.Mode + ", outcome: " + route.Outcome);
                    return ModeActivationResult.Failed;
                }

                if (!IsRuntimeGenerationCurrent(activationGeneration))
                {
                    Log.Information("[ModeRuntimeCoordinator] Cross-mode activation invalidated while waiting for the VirtualScreen route over legacy AirVision IPC. Mode: " + request.Mode);
                    return ModeActivationResult.Failed;
                }

                // No route is passed, so ActivateCoreAsync uses the untargeted
                // ApplyModeProfileAsync and its route checks always pass. Only the runtime
                // generation guards the result.
                return await ActivateCoreAsync(request, "cross-mode activation", activationGeneration);
            }
            finally
            {
                _activationGate.Release();
            }
        }

        /// <summary>
        /// Sends a new layout for the mode that is already applied, then reapplies the performance
        /// widget. Returns Success once the layout is recorded, even if the widget step fails,
        /// because TryApplySectionAsync only logs that failure.
        /// </summary>
        public async Task<ModeActivationResult> ApplyLayoutForAppliedModeAsync(ModeProfileMode mode, string layoutJson, PerformanceWidgetPlacement performanceWidget)
        {
            // Empty or whitespace layouts are rejected before the gate is taken.
            if (string.IsNullOrWhiteSpace(layoutJson))
            {
                throw new ArgumentException("A virtual screen layout is required.", nameof(layoutJson));
            }

            int applyGeneration = GetRuntimeGeneration();
            await _activationGate.WaitAsync();
            try
            {
                lock (_snapshotSync)
                {
                    // Both conditions are read under the lock: a reset since the generation was
                    // captured, or a different applied mode, skips the layout.
                    if (_runtimeGeneration != applyGeneration || Snapshot.AppliedMode != ToAppliedMode(mode))
                    {
                        Log.Information("[ModeRuntimeCoordinator] Same-mode layout skipped after runtime state changed. Mode: " + mode);
                        return ModeActivationResult.Failed;
                    }
                }

                try
                {
                    // Any exception from the runtime is logged and returned as Failed.
                    // Snapshot.LayoutJson keeps its previous value.
                    await _runtime.SetLayoutAsync(layoutJson);
                }
                catch (Exception ex)
                {
                    Log.Error("[ModeRuntimeCoordinator] Same-mode layout failed. Mode: " + mode + ", error: " + ex);
                    return ModeActivationResult.Failed;
                }

                // The layout is recorded only if no reset happened during the await.
                if (!TryUpdateSnapshot(applyGeneration, () => Snapshot.LayoutJson = layoutJson))
                {
                    Log.Information("[ModeRuntimeCoordinator] Same-mode layout result ignored after VirtualScreen disconnected. Mode: " + mode);
                    return ModeActivationResult.Failed;
                }

                Log.Information("[ModeRuntimeCoordinator] Same-mode layout succeeded. Mode: " + mode);
                // The widget section has an empty snapshot update, so its success is only logged
                // and never compared later.
                await TryApplySectionAsync(applyGeneration, mode, "same-mode apply", PerformanceWidgetSection, DescribePerformanceWidget(performanceWidget), () => ApplyPerformanceWidgetAsync(performanceWidget), () => { });
                return ModeActivationResult.Success;
            }
            finally
            {
                _activationGate.Release();
            }
        }

        /// <summary>
        /// Sends wallpaper changes only when they differ from the last confirmed wallpaper.
        /// Selections are compared case-insensitively, so names that differ only in letter case
        /// count as unchanged.
        /// </summary>
        public Task ApplyWallpaperIncrementallyAsync(ModeProfileMode mode, WallpaperSettings wallpaper)
        {
            if (wallpaper == null)
            {
                throw new ArgumentNullException(nameof(wallpaper));
            }

            // The skip test and the update lambdas run inside _snapshotSync, in
            // ApplySectionIncrementallyAsync and TryUpdateSnapshot. The Off source uses
            // SetWallpaperOffAsync; the others pass the mapped mode string and the selection.
            return ApplySectionIncrementallyAsync(
                mode,
                "Wallpaper",
                ", asset: " + (string.IsNullOrWhiteSpace(wallpaper.Selection) ? "<none>" : wallpaper.Selection),
                () => Snapshot.WallpaperSource == wallpaper.Source &&
                      string.Equals(Snapshot.WallpaperSelection, wallpaper.Selection, StringComparison.OrdinalIgnoreCase),
                wallpaper.Source == ModeProfileWallpaperSource.Off
                    ? (Func<Task>)_runtime.SetWallpaperOffAsync
                    : () => _runtime.SetWallpaperImageAsync(ToWallpaperMode(wallpaper.Source), wallpaper.Selection),
                () =>
                {
                    Snapshot.WallpaperSource = wallpaper.Source;
                    Snapshot.WallpaperSelection = wallpaper.Selection;
                });
        }

        /// <summary>
        /// Turns the wallpaper off only when a non-Extend applied mode shows the custom asset whose
        /// name matches assetFileName case-insensitively. In every other case it returns without
        /// sending anything.
        /// </summary>
        public async Task TurnOffDeletedCustomWallpaperAsync(string assetFileName)
        {
            int runtimeGeneration = GetRuntimeGeneration();
            await _activationGate.WaitAsync();
            try
            {
                lock (_snapshotSync)
                {
                    if (_runtimeGeneration != runtimeGeneration ||
                        Snapshot.AppliedMode == AppliedMode.Extend ||
                        Snapshot.WallpaperSource != ModeProfileWallpaperSource.Custom ||
                        !string.Equals(Snapshot.WallpaperSelection, assetFileName, StringComparison.OrdinalIgnoreCase))
                    {
                        return;
                    }
                }

                // Exceptions from this runtime call are logged in the catch below rather than
                // rethrown.
                await _runtime.SetWallpaperOffAsync();
                // The snapshot records Off only if no reset happened during the await.
                TryUpdateSnapshot(runtimeGeneration, () =>
                {
                    Snapshot.WallpaperSource = ModeProfileWallpaperSource.Off;
                    Snapshot.WallpaperSelection = null;
                });
                Log.Information("[ModeRuntimeCoordinator] Turned off deleted custom wallpaper: " + assetFileName);
            }
            catch (Exception ex)
            {
                Log.Error("[ModeRuntimeCoordinator] Failed to turn off deleted custom wallpaper: " + assetFileName + ", error: " + ex);
            }
            finally
            {
                _activationGate.Release();
            }
        }

        /// <summary>
        /// Maps a wallpaper source to the string mode the runtime commands take. Any value other
        /// than the three listed throws.
        /// </summary>
        private static string ToWallpaperMode(ModeProfileWallpaperSource source)
        {
            switch (source)
            {
                case ModeProfileWallpaperSource.Off:
                    return "Off";
                case ModeProfileWallpaperSource.Preset:
                    return "PresetSkybox";
                case ModeProfileWallpaperSource.Custom:
                    return "CustomSkybox";
                default:
                    throw new ArgumentOutOfRangeException(nameof(source), source, "Unsupported wallpaper source.");
            }
        }

        /// <summary>
        /// Cursor follow uses the shared incremental pattern and is skipped when the confirmed
        /// value already equals enabled.
        /// </summary>
        public Task ApplyMouseFollowIncrementallyAsync(ModeProfileMode mode, bool enabled)
        {
            return ApplySectionIncrementallyAsync(
                mode,
                "Mouse Follow",
                string.Empty,
                () => Snapshot.MouseFollowEnabled == enabled,
                () => _runtime.SetCursorFollowAsync(enabled),
                () => Snapshot.MouseFollowEnabled = enabled);
        }

        /// <summary>
        /// Edge crossing is sent for the mouse movement effect, skipped when the confirmed value
        /// already equals enabled.
        /// </summary>
        public Task ApplyMouseMovementEffectIncrementallyAsync(ModeProfileMode mode, bool enabled)
        {
            return ApplySectionIncrementallyAsync(
                mode,
                "Mouse Movement Effect",
                string.Empty,
                () => Snapshot.MouseMovementEffectEnabled == enabled,
                () => _runtime.SetEdgeCrossingAsync(enabled),
                () => Snapshot.MouseMovementEffectEnabled = enabled);
        }

        /// <summary>
        /// Low power mode is skipped when the confirmed value already equals enabled.
        /// </summary>
        public Task ApplyLowPowerModeIncrementallyAsync(ModeProfileMode mode, bool enabled)
        {
            return ApplySectionIncrementallyAsync(
                mode,
                "Low Power Mode",
                string.Empty,
                () => Snapshot.LowPowerEnabled == enabled,
                () => _runtime.SetLowPowerModeAsync(enabled),
                () => Snapshot.LowPowerEnabled = enabled);
        }

        /// <summary>
        /// Shared body of the incremental setters, run under the gate. It skips when the mode is
        /// not applied or the confirmed snapshot already matches; otherwise it runs command and
        /// records the value through updateSnapshot.
        /// </summary>
        private async Task ApplySectionIncrementallyAsync(
            ModeProfileMode mode,
            string section,
            string sectionDetail,
            Func<bool> isSuccessfulSnapshotUnchanged,
            Func<Task> command,
            Action updateSnapshot)
        {
            await _activationGate.WaitAsync();
            try
            {
                int runtimeGeneration;
                lock (_snapshotSync)
                {
                    // A null snapshot value never equals the requested value, so after an
                    // activation or a reset an unconfirmed section is always sent.
                    if (Snapshot.AppliedMode != ToAppliedMode(mode))
                    {
                        Log.Information("[ModeRuntimeCoordinator] Incremental section skipped for a non-Applied mode. Mode: " + mode + ", section: " + section);
                        return;
                    }

                    if (isSuccessfulSnapshotUnchanged())
                    {
                        Log.Information("[ModeRuntimeCoordinator] Incremental section skipped because the successful snapshot is unchanged. Mode: " + mode + ", section: " + section);
                        return;
                    }

                    // Captured inside the same lock as the mode check and after the gate is held,
                    // so the check and the captured generation describe the same state.
                    runtimeGeneration = _runtimeGeneration;
                }

                await TryApplySectionAsync(runtimeGeneration, mode, "incremental apply", section, sectionDetail, command, updateSnapshot);
            }
            finally
            {
                _activationGate.Release();
            }
        }

        /// <summary>
        /// Sends the whole profile in one ApplyModeProfile command, performs the request's
        /// ownership transition, records the new mode and confirmed sections, then applies the
        /// performance widget. Each failure or invalidation after the command was attempted runs
        /// ownership compensation before returning Failed.
        /// </summary>
        private async Task<ModeActivationResult> ActivateCoreAsync(ModeActivationRequest request, string applyPath, int activationGeneration, VirtualScreenRouteWaitResult route = null)
        {
            if (!IsActivationCurrent(activationGeneration, route))
            {
                Log.Information("[ModeRuntimeCoordinator] ApplyModeProfile skipped after activation was invalidated. Path: " + applyPath + ", mode: " + request.Mode);
                return ModeActivationResult.Failed;
            }

            // Values come straight from the request profile. ToWallpaperMode throws for an
            // unsupported source before anything is sent.
            ApplyModeProfileCommand command = new ApplyModeProfileCommand
            {
                LayoutJson = request.LayoutJson,
                Wallpaper = ToWallpaperMode(request.Profile.Wallpaper.Source),
                WallpaperFileName = request.Profile.Wallpaper.Selection,
                CursorFollow = request.Profile.Advanced.MouseFollowEnabled,
                EdgeCrossing = request.Profile.Advanced.MouseMovementEffectEnabled,
                LowPowerMode = request.Profile.Advanced.LowPowerEnabled
            };

            ApplyModeProfileResult result;
            try
            {
                // A cold-start activation targets its route generation. Cross-mode activation
                // passes no route and uses the untargeted command.
                result = route == null
                    ? await _runtime.ApplyModeProfileAsync(command)
                    : await _runtime.ApplyModeProfileForRouteAsync(command, route.RouteGeneration);
                Log.Information("[ModeRuntimeCoordinator] ApplyModeProfile reply received. Path: " + applyPath + ", mode: " + request.Mode + ", succeeded: " + result.Succeeded);
            }
            catch (Exception ex)
            {
                Log.Error("[ModeRuntimeCoordinator] ApplyModeProfile stopped profile commands. Path: " + applyPath + ", mode: " + request.Mode + ", error: " + ex);
                // An exception from the command is treated like a failed reply: compensation runs
                // and Failed is returned.
                await TryCompensateOwnershipTransitionAsync(request, applyPath, "ApplyModeProfile failed");
                return ModeActivationResult.Failed;
            }

            if (!IsActivationCurrent(activationGeneration, route))
            {
                await TryCompensateOwnershipTransitionAsync(request, applyPath, "VirtualScreen disconnected while awaiting ApplyModeProfile");
                return ModeActivationResult.Failed;
            }

            if (!result.Succeeded)
            {
                Log.Error("[ModeRuntimeCoordinator] ApplyModeProfile did not succeed. Path: " + applyPath + ", mode: " + request.Mode +
                    ", abortedAtStage: " + (result.AbortedAtStage ?? "<none>") + ", detail: " + (result.Detail ?? result.Layout?.Detail ?? "<none>"));
                await TryCompensateOwnershipTransitionAsync(request, applyPath, "ApplyModeProfile did not succeed");
                return ModeActivationResult.Failed;
            }

            try
            {
                // Runs only after the runtime reported success and before Snapshot changes, so a
                // failure here leaves the previous applied mode recorded.
                await request.ApplyOwnershipTransitionAsync();
                Log.Information("[ModeRuntimeCoordinator] SDK ownership transition succeeded. Path: " + applyPath + ", mode: " + request.Mode);
            }
            catch (Exception ex)
            {
                Log.Error("[ModeRuntimeCoordinator] SDK ownership transition stopped profile commands. Path: " + applyPath + ", mode: " + request.Mode + ", error: " + ex);
                await TryCompensateOwnershipTransitionAsync(request, applyPath, "ownership transition failed");
                return ModeActivationResult.Failed;
            }

            if (!IsActivationCurrent(activationGeneration, route))
            {
                await TryCompensateOwnershipTransitionAsync(request, applyPath, "VirtualScreen disconnected during ownership transition");
                return ModeActivationResult.Failed;
            }

            // Commit point: records the new mode and layout and clears the section values.
            // AppliedModeChanged may fire from inside this call.
            if (!TryStartAppliedSnapshot(activationGeneration, request, route))
            {
                Log.Information("[ModeRuntimeCoordinator] Activation result ignored after VirtualScreen disconnected. Path: " + applyPath + ", mode: " + request.Mode);
                await TryCompensateOwnershipTransitionAsync(request, applyPath, "VirtualScreen disconnected before ownership commit");
                return ModeActivationResult.Failed;
            }

            // Each reply flag is a nullable bool. Only an explicit true records that section's
            // profile value; false or null leave it unconfirmed, so the next incremental apply
            // resends it.
            if (result.Wallpaper == true)
            {
                TryUpdateSnapshot(activationGeneration, () =>
                {
                    Snapshot.WallpaperSource = request.Profile.Wallpaper.Source;
                    Snapshot.WallpaperSelection = request.Profile.Wallpaper.Selection;
                }, route);
            }

            if (result.CursorFollow == true)
            {
                TryUpdateSnapshot(activationGeneration, () => Snapshot.MouseFollowEnabled = request.Profile.Advanced.MouseFollowEnabled, route);
            }

            if (result.EdgeCrossing == true)
            {
                TryUpdateSnapshot(activationGeneration, () => Snapshot.MouseMovementEffectEnabled = request.Profile.Advanced.MouseMovementEffectEnabled, route);
            }

            if (result.LowPowerMode == true)
            {
                TryUpdateSnapshot(activationGeneration, () => Snapshot.LowPowerEnabled = request.Profile.Advanced.LowPowerEnabled, route);
            }

            // With a route, the widget goes through the route-targeted commands. A widget failure
            // is logged and does not fail the activation.
            await TryApplySectionAsync(activationGeneration, request.Mode, applyPath, PerformanceWidgetSection, DescribePerformanceWidget(request.PerformanceWidget), () => ApplyPerformanceWidgetAsync(request.PerformanceWidget), () => { }, route,
                routeGeneration => ApplyPerformanceWidgetForRouteAsync(request.PerformanceWidget, routeGeneration));
            // Checked again because the widget step awaited the runtime. Snapshot is not rolled
            // back here; only ownership compensation runs.
            if (!IsActivationCurrent(activationGeneration, route))
            {
                await TryCompensateOwnershipTransitionAsync(request, applyPath, "VirtualScreen disconnected before activation completed");
                return ModeActivationResult.Failed;
            }

            return ModeActivationResult.Success;
        }

        /// <summary>
        /// Returns true when no compensation is needed or when it succeeded, and false when it
        /// threw. Failures are logged, not rethrown.
        /// </summary>
        private static async Task<bool> TryCompensateOwnershipTransitionAsync(ModeActivationRequest request, string applyPath, string reason)
        {
            if (!request.HasOwnershipCompensation)
            {
                Log.Information("[ModeRuntimeCoordinator] No SDK ownership compensation required. Path: " + applyPath + ", mode: " + request.Mode + ", reason: " + reason);
                return true;
            }

            try
            {
                await request.CompensateOwnershipTransitionAsync();
                Log.Information("[ModeRuntimeCoordinator] SDK ownership compensation succeeded. Path: " + applyPath + ", mode: " + request.Mode + ", reason: " + reason);
                return true;
            }
            catch (Exception ex)
            {
                Log.Error("[ModeRuntimeCoordinator] SDK ownership compensation failed. Path: " + applyPath + ", mode: " + request.Mode + ", reason: " + reason + ", error: " + ex);
                return false;
            }
        }

        /// <summary>
        /// Runs one section command and records it in Snapshot if the activation is still current.
        /// Command exceptions are logged and swallowed, and the return value tells whether the
        /// activation is still current afterwards, not whether the section succeeded.
        /// </summary>
        private async Task<bool> TryApplySectionAsync(
            int activationGeneration,
            ModeProfileMode mode,
            string applyPath,
            string section,
            string sectionDetail,
            Func<Task> command,
            Action updateSnapshot,
            VirtualScreenRouteWaitResult route = null,
            Func<long, Task> routeCommand = null)
        {
            if (!IsActivationCurrent(activationGeneration, route))
            {
                return false;
            }

            try
            {
                if (route == null)
                {
                    await command();
                }
                else
                {
                    // With a route, only routeCommand runs, receiving the captured route
                    // generation, and command is ignored.
                    await routeCommand(route.RouteGeneration);
                }
                // The snapshot update and the success log happen only if no reset or route change
                // occurred during the command.
                if (!TryUpdateSnapshot(activationGeneration, updateSnapshot, route))
                {
                    return false;
                }
                Log.Information("[ModeRuntimeCoordinator] Section succeeded. Path: " + applyPath + ", mode: " + mode + ", section: " + section + sectionDetail);
            }
            catch (Exception ex)
            {
                Log.Error("[ModeRuntimeCoordinator] Section failed. Path: " + applyPath + ", mode: " + mode + ", section: " + section + sectionDetail + ", error: " + ex);
            }

            return IsActivationCurrent(activationGeneration, route);
        }

        private static string DescribePerformanceWidget(PerformanceWidgetPlacement performanceWidget)
        {
            // Null placement means the widget is off.
            return performanceWidget == null ? ", off" : ", placement: " + performanceWidget;
        }

        /// <summary>
        /// Placement is sent before the enable flag. With null, no placement is sent and the widget
        /// is only disabled.
        /// </summary>
        private async Task ApplyPerformanceWidgetAsync(PerformanceWidgetPlacement performanceWidget)
        {
            if (performanceWidget != null)
            {
                await _runtime.SetWidgetPlacementAsync(performanceWidget);
            }

            await _runtime.SetWidgetEnabledAsync(performanceWidget != null);
        }

        /// <summary>
        /// Route-targeted counterpart of ApplyPerformanceWidgetAsync, using the same order of
        /// commands.
        /// </summary>
        private async Task ApplyPerformanceWidgetForRouteAsync(PerformanceWidgetPlacement performanceWidget, long routeGeneration)
        {
            if (performanceWidget != null)
            {
                await _runtime.SetWidgetPlacementForRouteAsync(performanceWidget, routeGeneration);
            }

            await _runtime.SetWidgetEnabledForRouteAsync(performanceWidget != null, routeGeneration);
        }

        private int GetRuntimeGeneration()
        {
            lock (_snapshotSync)
            {
                return _runtimeGeneration;
            }
        }

        /// <summary>
        /// Returns null instead of replacing an existing pending intent. Otherwise it advances the
        /// intent generation and stores a new intent carrying that value.
        /// </summary>
        private ColdStartActivationIntent TryBeginColdStartActivationIntent()
        {
            lock (_snapshotSync)
            {
                if (_pendingColdStartIntent != null)
                {
                    return null;
                }

                _activationIntentGeneration++;
                ColdStartActivationIntent intent = new ColdStartActivationIntent(_activationIntentGeneration);
                _pendingColdStartIntent = intent;
                return intent;
            }
        }

        /// <summary>
        /// An intent is current only while it is still the pending one and no cancel or reset has
        /// advanced the generation since it began.
        /// </summary>
        private bool IsColdStartActivationIntentCurrent(ColdStartActivationIntent intent)
        {
            lock (_snapshotSync)
            {
                return intent != null &&
                       _activationIntentGeneration == intent.Generation &&
                       ReferenceEquals(_pendingColdStartIntent, intent);
            }
        }

        /// <summary>
        /// Applies the same tests as IsColdStartActivationIntentCurrent, also rejects a canceled
        /// token, and on success empties the pending slot.
        /// </summary>
        private bool TryClaimColdStartActivationIntent(ColdStartActivationIntent intent)
        {
            lock (_snapshotSync)
            {
                if (intent == null ||
                    _activationIntentGeneration != intent.Generation ||
                    !ReferenceEquals(_pendingColdStartIntent, intent) ||
                    intent.IsCancellationRequested)
                {
                    return false;
                }

                // The mode selection remains readable, but it can no longer start or
                // retarget VirtualScreen. A later mode and epoch can only use a new intent.
                _pendingColdStartIntent = null;
                return true;
            }
        }

        /// <summary>
        /// Clears the slot only if this intent still owns it, so a newer intent begun after a
        /// cancel or claim is not removed. The token source is disposed in every case.
        /// </summary>
        private void CompleteColdStartActivationIntent(ColdStartActivationIntent intent)
        {
            if (intent == null)
            {
                return;
            }

            lock (_snapshotSync)
            {
                if (_activationIntentGeneration == intent.Generation &&
                    ReferenceEquals(_pendingColdStartIntent, intent))
                {
                    _pendingColdStartIntent = null;
                }
            }

            intent.Dispose();
        }

        /// <summary>
        /// Fails without touching Snapshot if a reset or route change happened. Otherwise it
        /// installs the new mode and layout and clears the section values, so they are confirmed
        /// again from the reply flags.
        /// </summary>
        private bool TryStartAppliedSnapshot(int activationGeneration, ModeActivationRequest request, VirtualScreenRouteWaitResult route)
        {
            bool changed;
            lock (_snapshotSync)
            {
                if (_runtimeGeneration != activationGeneration || !IsRouteCurrent(route))
                {
                    return false;
                }

                AppliedMode next = ToAppliedMode(request.Mode);
                changed = Snapshot.AppliedMode != next;
                Snapshot.AppliedMode = next;
                Snapshot.LayoutJson = request.LayoutJson;
                Snapshot.WallpaperSource = null;
                Snapshot.WallpaperSelection = null;
                Snapshot.MouseFollowEnabled = null;
                Snapshot.MouseMovementEffectEnabled = null;
                Snapshot.LowPowerEnabled = null;
            }

            if (changed)
            {
                AppliedModeChanged?.Invoke();
            }

            return true;
        }

        /// <summary>
        /// The update runs inside the lock after the generation and route checks, so it cannot
        /// interleave with ResetToExtend.
        /// </summary>
        private bool TryUpdateSnapshot(int activationGeneration, Action updateSnapshot, VirtualScreenRouteWaitResult route = null)
        {
            lock (_snapshotSync)
            {
                if (_runtimeGeneration != activationGeneration || !IsRouteCurrent(route))
                {
                    return false;
                }

                updateSnapshot();
                return true;
            }
        }

        private bool IsRuntimeGenerationCurrent(int activationGeneration)
        {
            lock (_snapshotSync)
            {
                return _runtimeGeneration == activationGeneration;
            }
        }

        private bool IsActivationCurrent(int activationGeneration, VirtualScreenRouteWaitResult route)
        {
            return IsRuntimeGenerationCurrent(activationGeneration) && IsRouteCurrent(route);
        }

        /// <summary>
        /// A null route means untargeted activation and always counts as current. Otherwise the
        /// reset token must be unfired and the runtime must still report this generation as
        /// current.
        /// </summary>
        private bool IsRouteCurrent(VirtualScreenRouteWaitResult route)
        {
            return route == null || (!route.RouteResetToken.IsCancellationRequested && _runtime.IsVirtualScreenRouteCurrent(route.RouteGeneration));
        }

        /// <summary>
        /// Only the four profile modes map to an applied mode. No case produces Extend, and any
        /// other value throws.
        /// </summary>
        private static AppliedMode ToAppliedMode(ModeProfileMode mode)
        {
            switch (mode)
            {
                case ModeProfileMode.Work:
                    return AppliedMode.Work;
                case ModeProfileMode.Game:
                    return AppliedMode.Game;
                case ModeProfileMode.Custom1:
                    return AppliedMode.Custom1;
                case ModeProfileMode.Custom2:
                    return AppliedMode.Custom2;
                default:
                    throw new ArgumentOutOfRangeException(nameof(mode));
            }
        }

        /// <summary>
        /// Owns the cancellation source for one cold-start attempt. Cancel and Dispose share a
        /// lock, so a Cancel that arrives after Dispose does nothing instead of raising
        /// ObjectDisposedException.
        /// </summary>
        private sealed class ColdStartActivationIntent
        {
            private readonly object _lifetimeSync = new object();
            private readonly CancellationTokenSource _cancellation = new CancellationTokenSource();
            private bool _disposed;

            public ColdStartActivationIntent(long generation)
            {
                Generation = generation;
            }

            /// <summary>
            /// Value of _activationIntentGeneration when this intent was created, compared later to
            /// detect cancels or resets.
            /// </summary>
            public long Generation { get; }
            public CancellationToken Token => _cancellation.Token;
            public bool IsCancellationRequested => _cancellation.IsCancellationRequested;

            public void Cancel()
            {
                lock (_lifetimeSync)
                {
                    if (!_disposed)
                    {
                        _cancellation.Cancel();
                    }
                }
            }

            public void Dispose()
            {
                lock (_lifetimeSync)
                {
                    // A second Dispose returns early, so disposing more than once has no further
                    // effect.
                    if (_disposed)
                    {
                        return;
                    }

                    _cancellation.Dispose();
                    _disposed = true;
                }
            }
        }
    }
}
