namespace DisplayIpc
{
    /// <summary>
    /// Enum value for MonitorCommandMessage.MonitorCommand
    /// </summary>
    public enum MonitorCommandName
    {
        /// <summary>
        /// Brightness
        /// </summary>
        Brightness,

        /// <summary>
        /// Contrast
        /// </summary>
        Contrast,

        /// <summary>
        /// Hue
        /// </summary>
        Hue,

        /// <summary>
        /// Saturation
        /// </summary>
        Saturation,

        /// <summary>
        /// Sharpness
        /// </summary>
        Sharpness,

        /// <summary>
        /// ColorTemperature
        /// </summary>
        ColorTemperature,

        /// <summary>
        /// RedGain
        /// </summary>
        RedGain,

        /// <summary>
        /// GreenGain
        /// </summary>
        GreenGain,

        /// <summary>
        /// BlueGain
        /// </summary>
        BlueGain,

        /// <summary>
        /// RedOffset
        /// </summary>
        RedOffset,

        /// <summary>
        /// GreenOffset
        /// </summary>
        GreenOffset,

        /// <summary>
        /// BlueOffset
        /// </summary>
        BlueOffset,

        /// <summary>
        /// BlueLightFilter
        /// </summary>
        BlueLightFilter,

        /// <summary>
        /// ShadowBoost
        /// </summary>
        ShadowBoost,

        /// <summary>
        /// DisplayMode
        /// </summary>
        DisplayMode,

        /// <summary>
        /// ResetModeDefaults
        /// </summary>
        ResetModeDefaults,

        /// <summary>
        /// DynamicDimming
        /// </summary>
        DynamicDimming,

        /// <summary>
        /// HDRSettings
        /// </summary>
        HDRSettings,

        /// <summary>
        /// OverDrive
        /// </summary>
        OverDrive,

        /// <summary>
        /// AiVisual
        /// </summary>
        AiVisual,

        /// <summary>
        /// Crosshair
        /// </summary>
        Crosshair,

        /// <summary>
        /// FPSCounter
        /// </summary>
        FPSCounter,

        /// <summary>
        /// GamePlusTimer
        /// </summary>
        GamePlusTimer,

        /// <summary>
        /// DisplayAlignment
        /// </summary>
        DisplayAlignment,

        /// <summary>
        /// ScreenMove
        /// </summary>
        ScreenMove,

        /// <summary>
        /// Pixel cleaning reminder
        /// </summary>
        PixelCleaningReminder,

        /// <summary>
        /// Volume
        /// </summary>
        Volume,

        /// <summary>
        /// Mute
        /// </summary>
        Mute,

        /// <summary>
        /// Unknow
        /// </summary>
        UnKnow,
    }
}
