#nullable enable
namespace DisplayWidgetCenter
{
    /// <summary>
    /// What a settings view needs to know about the selected device: theme, OSD language code,
    /// model name, and the physical monitor handle (null while there is none). MainWindow keeps one
    /// shared copy and refreshes it from DeviceStatus after each enumeration and before each
    /// navigation.
    /// </summary>
    public class DeviceContentSettings
    {
        public ThemeStyle Theme { get; set; } = DeviceStatus.DeviceTheme;
        public uint Language { get; set; } = DeviceStatus.DeviceLanguageCode;
        public string Device { get; set; } = DeviceStatus.DeviceName;
        public object? DeviceHandle { get; set; }

        public void UpdateAllSettings()
        {
            Theme = DeviceStatus.DeviceTheme;
            Language = DeviceStatus.DeviceLanguageCode;
            Device = DeviceStatus.DeviceName;
            System.IntPtr handle = MainWindow.PresentMonitor.ptr;
            DeviceHandle = handle == System.IntPtr.Zero ? null : (object)handle;
        }
    }
}
