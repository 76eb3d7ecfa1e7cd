using System;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// The one telemetry entry point the pages call. Initialize points the local event log at the
    /// program's log folder; each SendCountEvent goes through its own AppEvent, because AppEvent
    /// hands an event to its worker thread through instance fields. After Shutdown nothing is sent.
    /// </summary>
    public sealed class AppEventManager
    {
        public static AppEventManager Instance { get; } = new AppEventManager();

        private volatile bool _isShutdown;

        private AppEventManager()
        {
        }

        public void Initialize(string logFolderPath)
        {
            _isShutdown = false;
            AppEvent.SetEventlogPath(logFolderPath);
        }

        public void SendCountEvent(DateType datetype, string type, string name, string label_1, string label_2 = "", string label_3 = "", int addCount = 1)
        {
            if (_isShutdown)
                return;
            try
            {
                new AppEvent().SendCountEvent(datetype, type, name, label_1, label_2, label_3, addCount);
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::AppEventManager.SendCountEvent] Error: " + ex.ToString());
            }
        }

        public void Shutdown() => _isShutdown = true;
    }
}
