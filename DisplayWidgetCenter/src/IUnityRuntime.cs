/*
 * Reports whether the tracked Unity process is alive, and terminates untracked ones within a
 * timeout.
 */
using System.Threading.Tasks;

namespace DisplayWidgetCenter
{
    public interface IUnityRuntime
    {
        bool IsTrackedUnityAlive { get; }

        Task<bool> TerminateUntrackedUnityAsync(System.TimeSpan timeout);
    }
}
