// Stand-in for the ScreenRotate library: thin wrappers over the user32 display-settings functions
// (EnumDisplayDevices, EnumDisplaySettings, ChangeDisplaySettingsEx) and their structures, as
// documented for the Win32 API. The callers name every member through "ScreenRotate." (including the
// ENUM_CURRENT_SETTINGS constant), so ScreenRotate is a class in the global namespace holding them.
// On a machine without user32 (Linux/Mono) the calls throw DllNotFoundException.
using System;
using System.Runtime.InteropServices;

public static class ScreenRotate
{
    /// <summary>Mode number that asks EnumDisplaySettings for the mode in use now.</summary>
    public const int ENUM_CURRENT_SETTINGS = -1;

    [Flags]
    public enum DisplaySettingsFlags
    {
        CDS_UPDATEREGISTRY = 0x00000001
    }

    public enum DISP_CHANGE
    {
        Successful = 0,
        Restart = 1,
        Failed = -1,
        BadMode = -2,
        NotUpdated = -3,
        BadFlags = -4,
        BadParam = -5,
        BadDualView = -6
    }

    /// <summary>The display form of the Win32 DEVMODE structure.</summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct DEVMODE
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string dmDeviceName;
        public short dmSpecVersion;
        public short dmDriverVersion;
        public short dmSize;
        public short dmDriverExtra;
        public int dmFields;
        public int dmPositionX;
        public int dmPositionY;
        public int dmDisplayOrientation;
        public int dmDisplayFixedOutput;
        public short dmColor;
        public short dmDuplex;
        public short dmYResolution;
        public short dmTTOption;
        public short dmCollate;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string dmFormName;
        public short dmLogPixels;
        public int dmBitsPerPel;
        public int dmPelsWidth;
        public int dmPelsHeight;
        public int dmDisplayFlags;
        public int dmDisplayFrequency;
        public int dmICMMethod;
        public int dmICMIntent;
        public int dmMediaType;
        public int dmDitherType;
        public int dmReserved1;
        public int dmReserved2;
        public int dmPanningWidth;
        public int dmPanningHeight;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct DISPLAY_DEVICE
    {
        public int cb;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string DeviceName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string DeviceString;
        public int StateFlags;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string DeviceID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string DeviceKey;
    }

    public static class APIWrapper
    {
        /// <summary>Fills displayDevice with device number devNum of the adapter (null) or monitor named by deviceName.</summary>
        public static bool EnumDisplayDevices(string deviceName, uint devNum, ref DISPLAY_DEVICE displayDevice, uint flags)
        {
            displayDevice.cb = Marshal.SizeOf(typeof(DISPLAY_DEVICE));
            return NativeMethods.EnumDisplayDevicesW(deviceName, devNum, ref displayDevice, flags);
        }

        /// <summary>Fills devMode with the mode modeNum (or ENUM_CURRENT_SETTINGS); nonzero on success.</summary>
        public static int EnumDisplaySettings(string deviceName, int modeNum, ref DEVMODE devMode)
        {
            devMode.dmSize = (short)Marshal.SizeOf(typeof(DEVMODE));
            return NativeMethods.EnumDisplaySettingsW(deviceName, modeNum, ref devMode);
        }

        public static DISP_CHANGE ChangeDisplaySettingsEx(string deviceName, ref DEVMODE devMode, IntPtr hwnd, DisplaySettingsFlags flags, IntPtr lParam)
        {
            devMode.dmSize = (short)Marshal.SizeOf(typeof(DEVMODE));
            return NativeMethods.ChangeDisplaySettingsExW(deviceName, ref devMode, hwnd, flags, lParam);
        }
    }

    private static class NativeMethods
    {
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern bool EnumDisplayDevicesW(string lpDevice, uint iDevNum, ref DISPLAY_DEVICE lpDisplayDevice, uint dwFlags);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int EnumDisplaySettingsW(string lpszDeviceName, int iModeNum, ref DEVMODE lpDevMode);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern DISP_CHANGE ChangeDisplaySettingsExW(string lpszDeviceName, ref DEVMODE lpDevMode, IntPtr hwnd, DisplaySettingsFlags dwflags, IntPtr lParam);
    }
}
