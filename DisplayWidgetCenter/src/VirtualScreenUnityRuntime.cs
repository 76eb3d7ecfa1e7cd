using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// The Unity viewer (VirtualScreen.exe) as the R1 lifecycle sees it: whether the copy
    /// VirtualScreenIpcService launched still runs, and ending any other copy.
    /// </summary>
    public sealed class VirtualScreenUnityRuntime : IUnityRuntime
    {
        private readonly Func<VirtualScreenIpcService> _service;

        public VirtualScreenUnityRuntime(Func<VirtualScreenIpcService> service)
        {
            _service = service ?? throw new ArgumentNullException(nameof(service));
        }

        public bool IsTrackedUnityAlive => _service().TryPeekTrackedVirtualScreenPid(out _);

        /// <summary>
        /// Kills every VirtualScreen.exe that is not the tracked one; true once all have exited
        /// within the timeout.
        /// </summary>
        public async Task<bool> TerminateUntrackedUnityAsync(TimeSpan timeout)
        {
            _service().TryPeekTrackedVirtualScreenPid(out var trackedPid);
            var deadline = DateTime.UtcNow + timeout;
            var allExited = true;
            foreach (Process process in Process.GetProcessesByName(VirtualScreenIpcService.VirtualScreenProcessName))
            {
                using (process)
                {
                    try
                    {
                        if (process.Id == trackedPid || process.HasExited) continue;
                        process.Kill();
                        while (!process.HasExited && DateTime.UtcNow < deadline)
                            await Task.Delay(50).ConfigureAwait(false);
                        allExited &= process.HasExited;
                    }
                    catch (InvalidOperationException)
                    {
                        // exited meanwhile
                    }
                    catch (Exception ex)
                    {
                        Serilog.Log.Warning("[VirtualScreenUnityRuntime] Could not end VirtualScreen.exe: " + ex.Message);
                        allExited = false;
                    }
                }
            }
            return allExited;
        }
    }
}
