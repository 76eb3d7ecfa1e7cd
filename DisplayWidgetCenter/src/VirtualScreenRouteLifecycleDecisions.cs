/*
 * Holds small decision types for the virtual screen route lifecycle. A route wait races route
 * readiness against cancellation and a slow-start timer, and reports Ready, Reset or Canceled with
 * the route generation. A reply wait raises a slow-reply diagnostic at most once. A tracked route
 * can rebind to a new connection id only one time. A serializer hands out leases that each release
 * a one-slot semaphore exactly once.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace DisplayWidgetCenter
{
    internal sealed class VirtualScreenRouteWaitResult
    {
        /// <summary>
        /// The constructor is private, so results come only from the three factories. Only Ready
        /// carries a real reset token; Reset and Canceled carry CancellationToken.None.
        /// </summary>
        private VirtualScreenRouteWaitResult(
            Int64 routeGeneration,
            VirtualScreenRouteWaitOutcome outcome,
            CancellationToken routeResetToken)
        {
            RouteGeneration = routeGeneration;
            Outcome = outcome;
            RouteResetToken = routeResetToken;
        }

        public Int64 RouteGeneration
        {
            get;
        }

        public VirtualScreenRouteWaitOutcome Outcome
        {
            get;
        }

        public CancellationToken RouteResetToken
        {
            get;
        }

        public Boolean IsReady
        {
            get
            {
                return Outcome == VirtualScreenRouteWaitOutcome.Ready;
            }
        }

        public static VirtualScreenRouteWaitResult Ready(
            Int64 routeGeneration,
            CancellationToken routeResetToken)
        {
            return new VirtualScreenRouteWaitResult(
                routeGeneration,
                VirtualScreenRouteWaitOutcome.Ready,
                routeResetToken);
        }

        public static VirtualScreenRouteWaitResult Reset(Int64 routeGeneration)
        {
            return new VirtualScreenRouteWaitResult(
                routeGeneration,
                VirtualScreenRouteWaitOutcome.Reset,
                CancellationToken.None);
        }

        public static VirtualScreenRouteWaitResult Canceled(Int64 routeGeneration)
        {
            return new VirtualScreenRouteWaitResult(
                routeGeneration,
                VirtualScreenRouteWaitOutcome.Canceled,
                CancellationToken.None);
        }
    }

    internal sealed class VirtualScreenRouteWaitOperation
    {
        private readonly Int64 _routeGeneration;
        private readonly Task<Boolean> _routeReadiness;
        private readonly Task _slowStartThreshold;
        private readonly Action _onSlowStart;
        private readonly CancellationToken _routeResetToken;

        /// <summary>
        /// A null readiness task, a null threshold task or a null callback throws
        /// ArgumentNullException. The reset token is stored as given.
        /// </summary>
        public VirtualScreenRouteWaitOperation(
            Int64 routeGeneration,
            Task<Boolean> routeReadiness,
            Task slowStartThreshold,
            Action onSlowStart,
            CancellationToken routeResetToken)
        {
            _routeGeneration = routeGeneration;
            _routeReadiness = routeReadiness ?? throw new ArgumentNullException(nameof(routeReadiness));
            _slowStartThreshold = slowStartThreshold ?? throw new ArgumentNullException(nameof(slowStartThreshold));
            _onSlowStart = onSlowStart ?? throw new ArgumentNullException(nameof(onSlowStart));
            _routeResetToken = routeResetToken;
        }

        /// <summary>
        /// Cancellation wins when it completes first, even if readiness would complete later.
        /// Otherwise the readiness value decides: true gives Ready with the reset token, false
        /// gives Reset. A faulted readiness task throws from the await below.
        /// </summary>
        public async Task<VirtualScreenRouteWaitResult> WaitAsync(CancellationToken cancellationToken)
        {
            // Continuations run asynchronously, so the cancel callback does not run the awaiting
            // code inline on the thread that calls Cancel.
            var canceledSource = new TaskCompletionSource<Boolean>(
                TaskCreationOptions.RunContinuationsAsynchronously);

            // Cancellation is turned into a task so it can join the WhenAny race. The registration
            // is disposed once the race is decided.
            using (var registration = cancellationToken.Register(() => canceledSource.TrySetResult(true)))
            {
                var firstCompleted = await Task.WhenAny(
                    _routeReadiness,
                    canceledSource.Task,
                    _slowStartThreshold);

                // The slow-start callback runs only when the threshold fires while both readiness
                // and cancellation are still pending. The wait then continues without the
                // threshold.
                if (ReferenceEquals(firstCompleted, _slowStartThreshold))
                {
                    if (!_routeReadiness.IsCompleted && !canceledSource.Task.IsCompleted)
                    {
                        _onSlowStart();
                    }

                    firstCompleted = await Task.WhenAny(_routeReadiness, canceledSource.Task);
                }

                if (ReferenceEquals(firstCompleted, canceledSource.Task))
                {
                    return VirtualScreenRouteWaitResult.Canceled(_routeGeneration);
                }
            }

            // Here readiness is already complete, so this await only reads its value or throws its
            // exception.
            return await _routeReadiness
                ? VirtualScreenRouteWaitResult.Ready(_routeGeneration, _routeResetToken)
                : VirtualScreenRouteWaitResult.Reset(_routeGeneration);
        }
    }

    internal sealed class ApplyModeProfileReplyWaitOperation
    {
        private readonly Task<String> _reply;
        private readonly Task _slowReplyThreshold;
        private readonly Action _onSlowReply;
        /// <summary>
        /// This field is 0 until the diagnostic fires and 1 afterwards. Interlocked.Exchange means
        /// _onSlowReply runs at most once per instance, even across repeated or concurrent
        /// WaitAsync calls.
        /// </summary>
        private Int32 _slowReplyDiagnosticRaised;

        public ApplyModeProfileReplyWaitOperation(
            Task<String> reply,
            Task slowReplyThreshold,
            Action onSlowReply)
        {
            _reply = reply ?? throw new ArgumentNullException(nameof(reply));
            _slowReplyThreshold = slowReplyThreshold ?? throw new ArgumentNullException(nameof(slowReplyThreshold));
            _onSlowReply = onSlowReply ?? throw new ArgumentNullException(nameof(onSlowReply));
        }

        public async Task<String> WaitAsync()
        {
            // A reply that is already complete returns at once, so the slow-reply check never
            // starts.
            if (_reply.IsCompleted)
            {
                return await _reply;
            }

            var firstCompleted = await Task.WhenAny(_reply, _slowReplyThreshold);
            // Both tasks can finish together, so the reply is checked again to avoid raising the
            // diagnostic for a reply that has already arrived.
            var shouldRaiseSlowReplyDiagnostic = ReferenceEquals(firstCompleted, _slowReplyThreshold) &&
                                                 !_reply.IsCompleted;
            if (shouldRaiseSlowReplyDiagnostic &&
                Interlocked.Exchange(ref _slowReplyDiagnosticRaised, 1) == 0)
            {
                _onSlowReply();
            }

            return await _reply;
        }
    }

    /// <summary>
    /// An instance made with the public constructor accepts one rebind to a new registration. The
    /// instance that the rebind returns refuses any further rebind.
    /// </summary>
    internal sealed class TrackedVirtualScreenRoute
    {
        private readonly Boolean _acceptsFirstNewRegistration;

        public TrackedVirtualScreenRoute(Int64 generation, String connectionId)
            : this(generation, connectionId, acceptsFirstNewRegistration: true)
        {
        }

        private TrackedVirtualScreenRoute(
            Int64 generation,
            String connectionId,
            Boolean acceptsFirstNewRegistration)
        {
            Generation = generation;
            ConnectionId = connectionId;
            _acceptsFirstNewRegistration = acceptsFirstNewRegistration;
        }

        public Int64 Generation
        {
            get;
        }

        public String ConnectionId
        {
            get;
        }

        public TrackedVirtualScreenRoute BindFirstNewRegistration(
            Int64 generation,
            String connectionId,
            Boolean trackedProcessIsAlive)
        {
            // The same instance is returned when the rebind was already used, the tracked process
            // is dead, the id is empty, or the id is unchanged. For example, (5,"a") with
            // (6,"b",true) gives (6,"b"), and that route then returns itself for (7,"c",true).
            if (!_acceptsFirstNewRegistration ||
                !trackedProcessIsAlive ||
                String.IsNullOrEmpty(connectionId) ||
                String.Equals(ConnectionId, connectionId, StringComparison.Ordinal))
            {
                return this;
            }

            return new TrackedVirtualScreenRoute(
                generation,
                connectionId,
                acceptsFirstNewRegistration: false);
        }
    }

    internal sealed class VirtualScreenOperationSerializer
    {
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Enter blocks the calling thread until the slot is free. Disposing the returned lease
        /// frees the slot.
        /// </summary>
        public IDisposable Enter()
        {
            _semaphore.Wait();
            return new Lease(_semaphore);
        }

        public async Task<IDisposable> EnterAsync()
        {
            // ConfigureAwait(false) lets the code after the wait run on any thread.
            await _semaphore.WaitAsync().ConfigureAwait(false);
            return new Lease(_semaphore);
        }

        private sealed class Lease : IDisposable
        {
            private SemaphoreSlim _semaphore;

            public Lease(SemaphoreSlim semaphore)
            {
                _semaphore = semaphore;
            }

            public void Dispose()
            {
                // The field is swapped to null, so only the first Dispose releases the semaphore
                // and later calls do nothing.
                var semaphore = Interlocked.Exchange(ref _semaphore, null);
                semaphore?.Release();
            }
        }
    }
}
