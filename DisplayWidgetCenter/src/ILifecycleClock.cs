/*
 * Supplies the current UTC time and cancellable delays, so timing logic can run against another
 * clock.
 */
using System;
using System.Threading.Tasks;

namespace DisplayWidgetCenter
{
    public interface ILifecycleClock
    {
        DateTime UtcNow { get; }

        Task Delay(TimeSpan delay, System.Threading.CancellationToken cancellationToken);
    }
}
