/*
 * Lists running service instances, tracks the single instance this program owns, terminates an
 * instance with a timeout, and reads the executable's version.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DisplayWidgetCenter
{
    public interface IServiceProcess
    {
        IReadOnlyList<ServiceProcessInfo> GetRunningInstances();
        ServiceProcessInfo OwnedInstance { get; }

        void RecordOwnedInstance(ServiceProcessInfo instance);

        /// <summary>
        /// The bool reports whether the instance stopped within the timeout.
        /// </summary>
        Task<bool> TerminateAndWaitAsync(ServiceProcessInfo instance, System.TimeSpan timeout);

        string GetExecutableVersion();
    }
}
