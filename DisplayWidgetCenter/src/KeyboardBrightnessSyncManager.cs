/*
 * Mirrors brightness changes of the built-in panel onto every connected monitor. Start subscribes
 * a WMI event watcher whose handler passes each reported level to SyncBrightness, which writes it
 * to every handle in DisplayVariables.DisplayHandle. Stop disposes the watcher and clears it, so
 * Start can subscribe again.
 */
using System;
using System.Management;
using Serilog;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// While started, follows the built-in panel's brightness (changed with the keyboard's
    /// brightness keys, reported by WMI WmiMonitorBrightnessEvent) and sends the same level to
    /// every connected monitor through VCPAPI.
    /// </summary>
    public class KeyboardBrightnessSyncManager
    {
        public static KeyboardBrightnessSyncManager Instance { get; } = new KeyboardBrightnessSyncManager();

        private readonly VCPAPI _vcpAPI = new VCPAPI();
        private ManagementEventWatcher _watcher;

        public void Start()
        {
            // A non-null watcher means the manager is already started, so repeated Start calls add
            // no second subscription or handler.
            if (_watcher != null) return;
            try
            {
                _watcher = new ManagementEventWatcher(new ManagementScope(@"root\WMI"),
                    new EventQuery("SELECT * FROM WmiMonitorBrightnessEvent"));
                // ManagementEventWatcher raises EventArrived on its own thread, not a UI thread,
                // so SyncBrightness and every monitor write run there.
                _watcher.EventArrived += (s, e) => SyncBrightness(Convert.ToUInt32(e.NewEvent["Brightness"]));
                _watcher.Start();
            }
            catch (Exception ex)
            {
                // Clearing the field after a failure lets a later Start call try again.
                _watcher = null;
                Log.Error("[KeyboardBrightnessSyncManager::Start] Error: " + ex.ToString());
            }
        }

        public void Stop()
        {
            try
            {
                _watcher?.Stop();
                _watcher?.Dispose();
            }
            catch (Exception ex)
            {
                Log.Error("[KeyboardBrightnessSyncManager::Stop] Error: " + ex.ToString());
            }
            _watcher = null;
        }

        public void SyncBrightness(uint brightness)
        {
            foreach (IntPtr handle in DisplayVariables.DisplayHandle)
                _vcpAPI.SetBrightness(handle, brightness);
        }
    }
}
