using System;
using System.Threading;
using System.Threading.Tasks;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// The wall clock and Task.Delay, as the R1 lifecycle runs in the program.
    /// </summary>
    public sealed class SystemLifecycleClock : ILifecycleClock
    {
        public static SystemLifecycleClock Instance { get; } = new SystemLifecycleClock();

        private SystemLifecycleClock() { }

        public DateTime UtcNow => DateTime.UtcNow;

        public Task Delay(TimeSpan delay, CancellationToken cancellationToken) => Task.Delay(delay, cancellationToken);
    }
}
