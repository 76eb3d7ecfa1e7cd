/*
 * Tracks AirVisionService.exe processes by pairing each process id with its UTC start time, so an
 * id the OS reuses for a new process is not taken for the old one. GetRunningInstances takes a
 * snapshot of every process with that name through TryDescribe. TerminateAndWaitAsync looks the id
 * up again, checks it still matches the snapshot, kills it and polls until it exits or the timeout
 * passes. The instance this program started is held in _owned by RecordOwnedInstance and is
 * cleared once that exact instance has exited.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// One running AirVisionService.exe, told apart from a later process that reuses its id by
    /// its start time.
    /// </summary>
    public sealed class ServiceProcessInfo : IEquatable<ServiceProcessInfo>
    {
        public ServiceProcessInfo(int processId, DateTime startTimeUtc)
        {
            ProcessId = processId;
            StartTimeUtc = startTimeUtc;
        }

        public int ProcessId { get; }

        public DateTime StartTimeUtc { get; }

        /// <summary>
        /// Id and start time must both match; a null argument, or an object of another type passed
        /// through the object overload, compares unequal.
        /// </summary>
        public bool Equals(ServiceProcessInfo other) =>
            other != null && other.ProcessId == ProcessId && other.StartTimeUtc == StartTimeUtc;

        public override bool Equals(object obj) => Equals(obj as ServiceProcessInfo);

        /// <summary>
        /// Both fields that Equals compares feed the hash, so equal instances hash alike.
        /// </summary>
        public override int GetHashCode() => ProcessId ^ StartTimeUtc.GetHashCode();

        public override string ToString() => $"pid={ProcessId}, started={StartTimeUtc:O}";
    }

    /// <summary>
    /// Finds, describes and stops the AirVisionService.exe processes, and remembers the one this
    /// program started.
    /// </summary>
    public sealed class AirVisionServiceProcess : IServiceProcess
    {
        /// <summary>
        /// Given without the .exe extension, which is the form GetProcessesByName matches on.
        /// </summary>
        private const string ProcessName = "AirVisionService";
        /// <summary>
        /// Called on every GetExecutableVersion, so the path may change after construction.
        /// </summary>
        private readonly Func<string> _executablePath;
        /// <summary>
        /// Cleared by TerminateAndWaitAsync once this same instance has exited; RecordOwnedInstance
        /// may also overwrite it with null.
        /// </summary>
        private ServiceProcessInfo _owned;

        public AirVisionServiceProcess(Func<string> executablePath)
        {
            _executablePath = executablePath ?? throw new ArgumentNullException(nameof(executablePath));
        }

        public ServiceProcessInfo OwnedInstance => _owned;

        public void RecordOwnedInstance(ServiceProcessInfo instance) => _owned = instance;

        /// <summary>
        /// Null when the process has already exited or can't be read.
        /// </summary>
        public static ServiceProcessInfo TryDescribe(Process process)
        {
            try
            {
                // HasExited and StartTime can throw for a process that exits meanwhile or that
                // this user may not query, and the catch turns each case into null. The start time
                // is made UTC so comparisons don't depend on the local offset.
                return process == null || process.HasExited
                    ? null
                    : new ServiceProcessInfo(process.Id, process.StartTime.ToUniversalTime());
            }
            catch
            {
                return null;
            }
        }

        public IReadOnlyList<ServiceProcessInfo> GetRunningInstances()
        {
            var list = new List<ServiceProcessInfo>();
            foreach (Process process in Process.GetProcessesByName(ProcessName))
            {
                // Every Process returned holds a handle, so each is disposed as soon as its id and
                // start time are copied out.
                using (process)
                {
                    var info = TryDescribe(process);
                    if (info != null) list.Add(info);
                }
            }
            return list;
        }

        public async Task<bool> TerminateAndWaitAsync(ServiceProcessInfo instance, TimeSpan timeout)
        {
            Process process;
            try
            {
                // GetProcessById throws ArgumentException when no process has this id, which
                // counts as already terminated.
                process = Process.GetProcessById(instance.ProcessId);
            }
            catch (ArgumentException)
            {
                return true; // already gone
            }

            using (process)
            {
                // A different process under the same id means the instance has exited.
                if (!instance.Equals(TryDescribe(process))) return true;
                // Kill throws InvalidOperationException if the process exits between the check and
                // the call; that still counts as success.
                try { process.Kill(); }
                catch (InvalidOperationException) { return true; }
                // Polls every 50 ms. For example, a 2 s timeout gives about 40 checks before
                // returning false, and in that case _owned is left unchanged.
                var deadline = DateTime.UtcNow + timeout;
                while (!process.HasExited)
                {
                    if (DateTime.UtcNow >= deadline) return false;
                    await Task.Delay(50).ConfigureAwait(false);
                }
                // Only the recorded instance is forgotten; killing another instance leaves _owned
                // as it was.
                if (Equals(_owned, instance)) _owned = null;
                return true;
            }
        }

        public string GetExecutableVersion()
        {
            var path = _executablePath();
            // Returns an empty string when the path is empty, the file is absent or the file
            // carries no file version.
            return !string.IsNullOrEmpty(path) && File.Exists(path)
                ? FileVersionInfo.GetVersionInfo(path).FileVersion ?? string.Empty
                : string.Empty;
        }
    }
}
