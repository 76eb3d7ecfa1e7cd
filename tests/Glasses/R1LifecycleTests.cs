/*
 * Drives R1DeviceManager through attach and detach against an R1ServicePeer that records every
 * command it receives. The presence probe, the Unity runtime and the head-pose pipeline are
 * replaced by simple fakes. A virtual clock lets the 60 s attach deadline and the backoff steps
 * pass in a few real milliseconds. Each test raises hardware arrival and expects false, then polls
 * IsCommandReady while the manager keeps retrying. It then checks the recorded waits and removes
 * the hardware. The Collection attribute runs these tests one after another with other classes in
 * the same collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DisplayWidgetCenter;
using Xunit;

namespace DisplayWidgetCenter.Tests.Glasses
{
    [Collection("R1 SDK pipe")]
    public class R1LifecycleTests
    {
        /// <summary>Lifecycle time that moves only when the manager waits.</summary>
        private sealed class VirtualClock : ILifecycleClock
        {
            private readonly object _lock = new object();
            private DateTime _now = new DateTime(2026, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            /// <summary>
            /// Start equals the clock's first value, so UtcNow - Start is the virtual time that has
            /// passed.
            /// </summary>
            public readonly DateTime Start = new DateTime(2026, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            public readonly List<TimeSpan> Waits = new List<TimeSpan>();

            public DateTime UtcNow { get { lock (_lock) return _now; } }

            public Task Delay(TimeSpan delay, CancellationToken cancellationToken)
            {
                cancellationToken.ThrowIfCancellationRequested();
                lock (_lock) { _now += delay; Waits.Add(delay); }
                return Task.Delay(1);
            }
        }

        /// <summary>The glasses' USB network interface, present or not.</summary>
        private sealed class Probe : IR1PresenceProbe
        {
            /// <summary>
            /// Volatile so that when the test thread sets it to false, the manager's threads see
            /// the change.
            /// </summary>
            public volatile bool Present = true;
            public bool IsR1Present() => Present;
        }

        /// <summary>No VirtualScreen.exe runs.</summary>
        private sealed class NoUnity : IUnityRuntime
        {
            public bool IsTrackedUnityAlive => false;
            public Task<bool> TerminateUntrackedUnityAsync(TimeSpan timeout) => Task.FromResult(true);
        }

        /// <summary>No VirtualScreen.exe runs, but the first look for one fails (the process list can't be read).</summary>
        private sealed class UnityListFailsOnce : IUnityRuntime
        {
            private int _calls;
            public bool IsTrackedUnityAlive => false;
            public Task<bool> TerminateUntrackedUnityAsync(TimeSpan timeout) =>
                Interlocked.Increment(ref _calls) == 1 ? throw new System.ComponentModel.Win32Exception(5) : Task.FromResult(true);
        }

        /// <summary>
        /// Head tracking reports itself disabled. Transport negotiation answers UDP on port 0, and
        /// start, stop and rollback all complete at once.
        /// </summary>
        private sealed class NoHeadPose : IHeadPosePipeline
        {
            public bool IsEnabled => false;
            public int HeadTrackingFrequencyHz => 120;
            public Task<(TransportType transport, int udpPort)> NegotiateTransportAsync() => Task.FromResult((TransportType.Udp, 0));
            public Task RollbackTransportAsync() => Task.CompletedTask;
            public Task StartAdtPipelineAsync() => Task.CompletedTask;
            public Task StopAdtPipelineAsync() => Task.CompletedTask;
        }

        [Fact]
        public async Task AttachRetriesThenBacksOffUntilTheSdkConnectsAndDetachDisconnects()
        {
            using (var peer = new R1ServicePeer())
            {
                var clock = new VirtualClock();
                var probe = new Probe();
                // XREAL_Connect fails for the whole first attach (60 s), then succeeds.
                peer.ConnectSucceeds = () => clock.UtcNow - clock.Start >= R1DeviceManager.AttachDeadline;
                var helper = new AirVisionR1IPCClientHelper(peer.Options);
                var manager = new R1DeviceManager(new AirVisionR1IpcController(helper), probe, helper.ServiceProcess, new NoUnity(), new NoHeadPose(), clock);

                // Arrival returns false because the first attach never connects; readiness must
                // come later, from the backoff.
                Assert.False(await manager.OnR1HardwareArrivalAsync("R1", "test"));
                // Polls for at most 200 × 50 ms, about 10 s of real time.
                for (var i = 0; i < 200 && !manager.IsCommandReady; i++)
                    await Task.Delay(50);

                Assert.True(manager.IsCommandReady);
                // ToList takes a snapshot so that waits added by the manager while asserting don't
                // change the list being read.
                var waits = clock.Waits.ToList();
                // 3 s between connect rounds inside the attach, then the first 5 s backoff step.
                Assert.Equal(R1DeviceManager.StartSdkRetryInterval, waits[0]);
                Assert.Contains(R1DeviceManager.BackoffSchedule[0], waits);
                // More than two StartSDKConnection commands shows the connect was retried, both
                // inside the attach and after the backoff.
                Assert.True(peer.Received.Count(m => m.CommandType == R1SDKMessageType.StartSDKConnection) > 2);

                // Presence goes false first so the removal sees the hardware as gone.
                probe.Present = false;
                await manager.OnR1HardwareRemovalAsync("test");

                Assert.False(manager.IsR1Present);
                Assert.False(manager.IsCommandReady);
                Assert.Contains(peer.Received, m => m.CommandType == R1SDKMessageType.StopSDKConnection);
            }
        }

        [Fact]
        public async Task AttachThatFailsWithAnErrorBacksOffAndConnectsLater()
        {
            using (var peer = new R1ServicePeer())
            {
                var clock = new VirtualClock();
                var probe = new Probe();
                var helper = new AirVisionR1IPCClientHelper(peer.Options);
                // With UnityListFailsOnce, the first attach fails with an exception instead of a
                // failed connect.
                var manager = new R1DeviceManager(new AirVisionR1IpcController(helper), probe, helper.ServiceProcess, new UnityListFailsOnce(), new NoHeadPose(), clock);

                Assert.False(await manager.OnR1HardwareArrivalAsync("R1", "test"));
                for (var i = 0; i < 200 && !manager.IsCommandReady; i++)
                    await Task.Delay(50);

                // The failed attach is left like any other failure: the backoff tries again.
                Assert.True(manager.IsCommandReady);
                Assert.Contains(R1DeviceManager.BackoffSchedule[0], clock.Waits);

                // Removal only cleans up here, before the peer is disposed, and nothing is
                // asserted about it.
                probe.Present = false;
                await manager.OnR1HardwareRemovalAsync("test");
            }
        }
    }
}
