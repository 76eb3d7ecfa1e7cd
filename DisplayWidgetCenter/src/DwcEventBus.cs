/*
 * A process-wide event bus keyed by event type. Subscribe and Unsubscribe change the handler lists
 * under a write lock. Publish copies the handlers under a read lock and runs them later on the WPF
 * application dispatcher, so they always run on the UI thread after Publish returns. Immutable
 * payload classes for R1 hardware, ownership, head-tracking and lifecycle state are also defined
 * here.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using Serilog;

namespace DisplayWidgetCenter
{
    public sealed class DwcEventBus
    {
        private static readonly Lazy<DwcEventBus> _instance =
            new Lazy<DwcEventBus>(() => new DwcEventBus());

        public static DwcEventBus Instance => _instance.Value;

        /// <summary>
        /// Handlers are keyed by the exact typeof(T), so publishing a derived type does not reach
        /// handlers subscribed to its base type.
        /// </summary>
        private readonly Dictionary<Type, List<Delegate>> _handlers
            = new Dictionary<Type, List<Delegate>>();
        private readonly ReaderWriterLockSlim _lock = new ReaderWriterLockSlim();

        private DwcEventBus() { }

        /// <summary>
        /// Null throws. A delegate equal to one already in the list, meaning the same method on the
        /// same target, is ignored.
        /// </summary>
        public void Subscribe<T>(Action<T> handler)
        {
            if (handler == null)
                throw new ArgumentNullException(nameof(handler));

            var type = typeof(T);
            _lock.EnterWriteLock();
            try
            {
                if (!_handlers.ContainsKey(type))
                    _handlers[type] = new List<Delegate>();
                if (!_handlers[type].Contains(handler))
                    _handlers[type].Add(handler);
            }
            finally
            {
                _lock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Null and unknown types are ignored. An emptied list stays in the dictionary.
        /// </summary>
        public void Unsubscribe<T>(Action<T> handler)
        {
            if (handler == null) return;

            var type = typeof(T);
            _lock.EnterWriteLock();
            try
            {
                if (_handlers.TryGetValue(type, out var list))
                    list.Remove(handler);
            }
            finally
            {
                _lock.ExitWriteLock();
            }
        }

        /// <summary>
        /// The copy lets handlers subscribe or unsubscribe during dispatch, but a handler removed
        /// after the copy still receives this event. With no handlers or no current Application,
        /// the event is dropped. An exception from one handler is logged and the rest still run.
        /// </summary>
        public void Publish<T>(T eventData)
        {
            List<Delegate> snapshot;
            var type = typeof(T);

            _lock.EnterReadLock();
            try
            {
                if (!_handlers.TryGetValue(type, out var list) || list.Count == 0)
                    return;
                snapshot = new List<Delegate>(list);
            }
            finally
            {
                _lock.ExitReadLock();
            }

            var dispatcher = global::System.Windows.Application.Current?.Dispatcher;
            if (dispatcher == null) return;

            dispatcher.InvokeAsync(() =>
            {
                foreach (var handler in snapshot)
                {
                    try
                    {
                        ((Action<T>)handler)(eventData);
                    }
                    catch (Exception ex)
                    {
                        Log.Warning("[DwcEventBus] Handler threw for event {EventType}: {Message}",
                            typeof(T).Name, ex.Message);
                    }
                }
            });
        }
    }

    public sealed class R1HardwareChangedEvent
    {
        public bool IsPresent { get; }

        public R1HardwareChangedEvent(bool isPresent)
        {
            IsPresent = isPresent;
        }
    }

    public sealed class R1LifecycleSnapshot
    {
        public bool HardwarePresent { get; }
        public R1LifecyclePhase Phase { get; }
        public bool PipeConnected { get; }
        public bool SdkReady { get; }
        public R1SdkOwner Owner { get; }
        public bool HeadTrackingActive { get; }
        public string BlockedReason { get; }

        public R1LifecycleSnapshot(
            bool hardwarePresent,
            R1LifecyclePhase phase,
            bool pipeConnected,
            bool sdkReady,
            R1SdkOwner owner,
            bool headTrackingActive,
            string blockedReason)
        {
            HardwarePresent = hardwarePresent;
            Phase = phase;
            PipeConnected = pipeConnected;
            SdkReady = sdkReady;
            Owner = owner;
            HeadTrackingActive = headTrackingActive;
            // A null reason is stored as an empty string, so readers never see null.
            BlockedReason = blockedReason ?? string.Empty;
        }

        /// <summary>
        /// Returns true when the R1 pipeline is fully operational and safe to send commands.
        /// </summary>
        public bool IsCommandReady =>
            HardwarePresent &&
            Owner == R1SdkOwner.Dwc &&
            Phase == R1LifecyclePhase.Ready &&
            PipeConnected &&
            SdkReady;
    }

    public sealed class R1OwnershipChangedEvent
    {
        public R1SdkOwner Owner { get; }

        public R1OwnershipChangedEvent(R1SdkOwner owner)
        {
            Owner = owner;
        }
    }

    public sealed class HeadTrackingStatusChangedEvent
    {
        public bool IsActive { get; }

        public HeadTrackingStatusChangedEvent(bool isActive)
        {
            IsActive = isActive;
        }
    }
}
