using System;
using Serilog;

namespace DisplayWidgetCenter.GameAssistSettings
{
    /// <summary>
    /// Brings game assist up with the main window: creates the IMU service (native pipeline and
    /// outputs), applies the saved output settings, and once the R1 is command-ready under DWC
    /// turns head tracking on if the user left it on. Dispose shuts the IMU service down.
    /// </summary>
    public sealed class GameAssistImuStartupCoordinator : IDisposable
    {
        private readonly Action<R1HardwareChangedEvent> _onHardwareChanged;
        private readonly Action<R1OwnershipChangedEvent> _onOwnershipChanged;
        private bool _started;

        public GameAssistImuStartupCoordinator()
        {
            _onHardwareChanged = e => { if (e.IsPresent) RestoreHeadTracking(); };
            _onOwnershipChanged = e => { if (e.Owner == R1SdkOwner.Dwc) RestoreHeadTracking(); };
        }

        public void Start()
        {
            if (_started)
                return;
            _started = true;
            try
            {
                GameAssistRuntimeSettingsApplier.ApplyOutputSettings(GameAssistSettingsModel.Load(), IMUControlService.Instance);
            }
            catch (Exception ex)
            {
                Log.Error("[GameAssistImuStartupCoordinator::Start] " + ex);
            }
            DwcEventBus.Instance.Subscribe(_onHardwareChanged);
            DwcEventBus.Instance.Subscribe(_onOwnershipChanged);
        }

        private void RestoreHeadTracking()
        {
            if (!GameAssistSettingsModel.Load().IMUEnabled || !R1DeviceManager.Instance.GetSnapshot().IsCommandReady)
                return;
            // Not awaited; the manager ignores the request when tracking already runs.
            _ = R1DeviceManager.Instance.RequestEnableHeadTrackingAsync();
        }

        public void Dispose()
        {
            if (!_started)
                return;
            _started = false;
            DwcEventBus.Instance.Unsubscribe(_onHardwareChanged);
            DwcEventBus.Instance.Unsubscribe(_onOwnershipChanged);
            if (IMUControlService.HasInstance)
                IMUControlService.Instance.Dispose();
        }
    }
}
