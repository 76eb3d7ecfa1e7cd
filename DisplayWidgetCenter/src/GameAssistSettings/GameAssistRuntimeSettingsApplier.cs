namespace DisplayWidgetCenter.GameAssistSettings
{
    /// <summary>
    /// Hands the saved game-assist choices to the running IMU service. Without a service passed
    /// in, it uses the one already created, and does nothing before that (the startup coordinator
    /// and output re-registration apply the settings then).
    /// </summary>
    internal static class GameAssistRuntimeSettingsApplier
    {
        public static void ApplyOutputSettings(GameAssistSettingsModel model, IMUControlService service = null)
        {
            ApplyFreeTrackSettings(model, service);
            ApplyAdtUdpOutputSettings(model, service);
        }

        public static void ApplyFreeTrackSettings(GameAssistSettingsModel model, IMUControlService service = null)
        {
            service = service ?? Current();
            if (service == null || model == null)
                return;
            service.SetFreeTrackCorrection(model.FreeTrackSensitivity, model.FreeTrackInvert);
            service.SetFreeTrackEnabled(model.FreeTrackEnabled);
        }

        public static void ApplyAdtUdpOutputSettings(GameAssistSettingsModel model, IMUControlService service = null)
        {
            service = service ?? Current();
            if (service == null || model == null)
                return;
            service.SetAdtUdpOutputPort(model.AdtUdpOutputPort);
            service.SetAdtUdpOutputEnabled(model.AdtUdpOutputEnabled);
        }

        private static IMUControlService Current() => IMUControlService.HasInstance ? IMUControlService.Instance : null;
    }
}
