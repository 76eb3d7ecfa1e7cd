/*
 * Applies a new orientation to a Windows display. It offers three ways to pick the target: a
 * Screen's device name, an adapter index, or a scan of all adapters for a description substring.
 * Each path reads the active mode into a DEVMODE and swaps width and height when the change
 * crosses portrait and landscape. It then writes the new dmDisplayOrientation and passes the
 * edited DEVMODE back to ChangeDisplaySettingsEx. The methods are static and keep no shared state,
 * so calls are independent. RotateDisplay reports nothing, and the others report success as a
 * bool.
 */
using Serilog;
using System;
using System.Windows;
using System.Windows.Forms;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Sets a display's orientation through EnumDisplaySettings and ChangeDisplaySettingsEx with
    /// CDS_UPDATEREGISTRY, so the new mode is also stored in the registry.
    /// </summary>
    public class AutoRotationHelper
    {
        /// <summary>
        /// Targets a display by Screen.DeviceName. Errors are logged and swallowed, and nothing is
        /// returned, so callers cannot tell whether the change took effect.
        /// </summary>
        public static void RotateDisplay(Screen screen, Orientations Orientation)
        {
            // Any exception thrown by the interop calls or marshalling lands in the catch below,
            // so this method never throws to its caller.
            try
            {
                ScreenRotate.DISPLAY_DEVICE device = new ScreenRotate.DISPLAY_DEVICE();
                // EnumDisplayDevices requires cb to hold the DISPLAY_DEVICE size before the call;
                // it reads that field to know how much of the struct it may fill.
                device.cb = System.Runtime.InteropServices.Marshal.SizeOf(device);

                // dm is filled in by EnumDisplaySettings below; only the fields this method edits
                // are changed before it is written back.
                ScreenRotate.DEVMODE dm = new ScreenRotate.DEVMODE();
                // A failed lookup is only logged; the settings read below uses the screen name
                // directly and does not depend on it.
                if (!ScreenRotate.APIWrapper.EnumDisplayDevices(screen.DeviceName, 0, ref device, 0))
                {
                    Log.Information("[DisplayWidgetCenter::RotateDisplay] EnumDisplayDevices Fail");
                }

                // -1 is ENUM_CURRENT_SETTINGS, which reads the active mode rather than the stored
                // one.
                if (ScreenRotate.APIWrapper.EnumDisplaySettings(screen.DeviceName, -1, ref dm) != 0)
                {
                    // Width and height swap only between portrait and landscape, because
                    // orientations 0–3 alternate parity. E.g. current 0 at 1920×1080 to 90° (1):
                    // (0+1)%2=1, giving 1080×1920. From 90° to 270°: (1+3)%2=0, no swap. This
                    // holds only if (int)Orientation runs 0–3 in the order of the switch below.
                    if (((dm.dmDisplayOrientation + (int)Orientation) % 2) == 1)
                    {
                        int temp = dm.dmPelsHeight;
                        dm.dmPelsHeight = dm.dmPelsWidth;
                        dm.dmPelsWidth = temp;
                    }
                    // The switch maps each enum value to the 0–3 code the display API expects. An
                    // Orientations value outside these four cases leaves the orientation that was
                    // read unchanged.
                    switch (Orientation)
                    {
                        case Orientations.DEGREES_CW_0:
                            dm.dmDisplayOrientation = 0;
                            break;
                        case Orientations.DEGREES_CW_90:
                            dm.dmDisplayOrientation = 1;
                            break;
                        case Orientations.DEGREES_CW_180:
                            dm.dmDisplayOrientation = 2;
                            break;
                        case Orientations.DEGREES_CW_270:
                            dm.dmDisplayOrientation = 3;
                            break;
                    }
                    // The result of the change is discarded, so a refused mode is neither logged
                    // nor reported.
                    ScreenRotate.APIWrapper.ChangeDisplaySettingsEx(screen.DeviceName, ref dm, IntPtr.Zero,
                        ScreenRotate.DisplaySettingsFlags.CDS_UPDATEREGISTRY, IntPtr.Zero);
                }
                else
                {
                    Log.Information("[DisplayWidgetCenter::RotateDisplay] EnumDisplaySettings Fail");
                }
            }
            catch (Exception ex)
            {
                // ex.ToString() includes the stack trace, not just the message.
                Log.Error("[DisplayWidgetCenter::RotateDisplay] Error: " + ex.ToString());
            }
        }

        /// <summary>
        /// DisplayNumber is the adapter index passed to EnumDisplayDevices. Returns false when that
        /// index has no device or the current mode cannot be read, and true only on
        /// DISP_CHANGE.Successful.
        /// </summary>
        public static bool Rotate(UInt32 DisplayNumber, Orientations Orientation)
        {
            Log.Information("[DisplayWidgetCenter::Rotate] Rotate Start ");
            // Stays false on every path except a successful mode change.
            bool rotated = false;
            ScreenRotate.DISPLAY_DEVICE device = new ScreenRotate.DISPLAY_DEVICE();
            ScreenRotate.DEVMODE dm = new ScreenRotate.DEVMODE();

            // Set before the lookup for the same reason as in RotateDisplay.
            device.cb = System.Runtime.InteropServices.Marshal.SizeOf(device);

            // A null device name enumerates adapters rather than monitors. For example, index 0 is
            // the first adapter, and an index past the last one makes the call return false.
            var r = ScreenRotate.APIWrapper.EnumDisplayDevices(null, DisplayNumber, ref device, 0);
            if (r == false)
            {
                Log.Information("[DisplayWidgetCenter::Rotate] Fail, Number is greater than connected displays");
                return false;
            }

            // The adapter name filled in by the lookup above identifies the display whose current
            // mode is read and later changed.
            if (ScreenRotate.APIWrapper.EnumDisplaySettings(device.DeviceName, -1, ref dm) != 0)
            {
                // Same portrait/landscape parity swap as in RotateDisplay, e.g. current 2 (180°)
                // to 270° (3): (2+3)%2=1, so width and height swap.
                if (((dm.dmDisplayOrientation + (int)Orientation) % 2) == 1)
                {
                    int temp = dm.dmPelsHeight;
                    dm.dmPelsHeight = dm.dmPelsWidth;
                    dm.dmPelsWidth = temp;
                }
                switch (Orientation)
                {
                    case Orientations.DEGREES_CW_0:
                        dm.dmDisplayOrientation = 0;
                        break;
                    case Orientations.DEGREES_CW_90:
                        dm.dmDisplayOrientation = 1;
                        break;
                    case Orientations.DEGREES_CW_180:
                        dm.dmDisplayOrientation = 2;
                        break;
                    case Orientations.DEGREES_CW_270:
                        dm.dmDisplayOrientation = 3;
                        break;
                }
                // Only DISP_CHANGE.Successful counts; any other result, such as a restart being
                // required, returns false.
                rotated = (ScreenRotate.APIWrapper.ChangeDisplaySettingsEx(device.DeviceName, ref dm, IntPtr.Zero,
                    ScreenRotate.DisplaySettingsFlags.CDS_UPDATEREGISTRY, IntPtr.Zero) == ScreenRotate.DISP_CHANGE.Successful);
            }
            else
            {
                // On a failed read nothing is changed and false is returned.
                Log.Information("[DisplayWidgetCenter::Rotate] Get dm Fail");
            }
            return rotated;
        }
        /// <summary>
        /// DisplayNumber only feeds the first lookup, whose failure is just logged. The target is
        /// then chosen by adapter description.
        /// </summary>
        public static bool Rotate_DL(UInt32 DisplayNumber, Orientations Orientation)
        {
            bool rotated = false;
            ScreenRotate.DISPLAY_DEVICE device = new ScreenRotate.DISPLAY_DEVICE();
            ScreenRotate.DEVMODE dm = new ScreenRotate.DEVMODE();

            device.cb = System.Runtime.InteropServices.Marshal.SizeOf(device);

            // Unlike Rotate, a failed lookup does not stop here; device is overwritten by the loop
            // that follows anyway.
            var r = ScreenRotate.APIWrapper.EnumDisplayDevices(null, DisplayNumber, ref device, 0);
            if (r == false)
            {
                Log.Information("[DisplayWidgetCenter::Rotate_DL] Fail, Number is greater than connected displays");
            }

            // A default struct has a null DeviceName, which the empty check after the loop relies
            // on to detect "no match".
            ScreenRotate.DISPLAY_DEVICE WorkingDevice = new ScreenRotate.DISPLAY_DEVICE();

            // Walks every adapter; the last one whose description contains the text wins. If none
            // matches, WorkingDevice stays a default struct and false is returned.
            for (var ii = 0; ScreenRotate.APIWrapper.EnumDisplayDevices(null, (UInt32)ii, ref device, 0); ii++)
            {
                Log.Information("[EnumDisplayDevices]: " + ii.ToString() + "   " + device.DeviceName + "  &  " + device.DeviceString);
                // The description is lowercased before the search, so the match ignores case.
                if (device.DeviceString.ToLower().Contains("displaylink"))
                {
                    WorkingDevice = device;
                }

            }
            if (string.IsNullOrEmpty(WorkingDevice.DeviceName))
            {
                Log.Information("[DisplayWidgetCenter::Rotate_DL] Fail, no matching adapter found");
                return false;
            }
            // From here on the chosen adapter's name drives both the mode read and the mode
            // change.
            device = WorkingDevice;

            // If the mode cannot be read, no log entry is written and false is returned.
            if (ScreenRotate.APIWrapper.EnumDisplaySettings(device.DeviceName, -1, ref dm) != 0)
            {
                if (((dm.dmDisplayOrientation + (int)Orientation) % 2) == 1)
                {
                    int temp = dm.dmPelsHeight;
                    dm.dmPelsHeight = dm.dmPelsWidth;
                    dm.dmPelsWidth = temp;
                }
                switch (Orientation)
                {
                    case Orientations.DEGREES_CW_0:
                        dm.dmDisplayOrientation = 0;
                        break;
                    case Orientations.DEGREES_CW_90:
                        dm.dmDisplayOrientation = 1;
                        break;
                    case Orientations.DEGREES_CW_180:
                        dm.dmDisplayOrientation = 2;
                        break;
                    case Orientations.DEGREES_CW_270:
                        dm.dmDisplayOrientation = 3;
                        break;
                }
                rotated = (ScreenRotate.APIWrapper.ChangeDisplaySettingsEx(device.DeviceName, ref dm, IntPtr.Zero,
                    ScreenRotate.DisplaySettingsFlags.CDS_UPDATEREGISTRY, IntPtr.Zero) == ScreenRotate.DISP_CHANGE.Successful);
            }
            // False here means either the mode read failed or the change call did not return
            // Successful.
            return rotated;
        }

        /// <summary>
        /// Same approach as Rotate_DL, matching a different adapter description.
        /// </summary>
        public static bool Rotate_Mira(UInt32 DisplayNumber, Orientations Orientation)
        {
            bool rotated = false;
            ScreenRotate.DISPLAY_DEVICE device = new ScreenRotate.DISPLAY_DEVICE();
            ScreenRotate.DEVMODE dm = new ScreenRotate.DEVMODE();

            device.cb = System.Runtime.InteropServices.Marshal.SizeOf(device);

            // As in Rotate_DL, DisplayNumber only feeds this lookup, and its failure is logged
            // without returning.
            var r = ScreenRotate.APIWrapper.EnumDisplayDevices(null, DisplayNumber, ref device, 0);
            if (r == false)
            {
                Log.Information("[DisplayWidgetCenter::Rotate_Mira] Fail, Number is greater than connected displays");
            }

            // Starts empty so the check after the loop can tell that nothing matched.
            ScreenRotate.DISPLAY_DEVICE WorkingDevice = new ScreenRotate.DISPLAY_DEVICE();

            // The last adapter whose description matches wins, as in Rotate_DL.
            for (var ii = 0; ScreenRotate.APIWrapper.EnumDisplayDevices(null, (UInt32)ii, ref device, 0); ii++)
            {
                Log.Information("[EnumDisplayDevices]: " + ii.ToString() + "   " + device.DeviceName + "  &  " + device.DeviceString);
                // Only the search text differs from Rotate_DL; the lowercased description must
                // contain it.
                if (device.DeviceString.ToLower().Contains("miracast"))
                {
                    WorkingDevice = device;
                }

            }
            // With no matching adapter, the method returns before any display setting is read or
            // changed.
            if (string.IsNullOrEmpty(WorkingDevice.DeviceName))
            {
                Log.Information("[DisplayWidgetCenter::Rotate_Mira] Fail, no matching adapter found");
                return false;
            }
            device = WorkingDevice;

            // The mode of the last matching adapter is read and then edited in place.
            if (ScreenRotate.APIWrapper.EnumDisplaySettings(device.DeviceName, -1, ref dm) != 0)
            {
                if (((dm.dmDisplayOrientation + (int)Orientation) % 2) == 1)
                {
                    int temp = dm.dmPelsHeight;
                    dm.dmPelsHeight = dm.dmPelsWidth;
                    dm.dmPelsWidth = temp;
                }
                switch (Orientation)
                {
                    case Orientations.DEGREES_CW_0:
                        dm.dmDisplayOrientation = 0;
                        break;
                    case Orientations.DEGREES_CW_90:
                        dm.dmDisplayOrientation = 1;
                        break;
                    case Orientations.DEGREES_CW_180:
                        dm.dmDisplayOrientation = 2;
                        break;
                    case Orientations.DEGREES_CW_270:
                        dm.dmDisplayOrientation = 3;
                        break;
                }
                rotated = (ScreenRotate.APIWrapper.ChangeDisplaySettingsEx(device.DeviceName, ref dm, IntPtr.Zero,
                    ScreenRotate.DisplaySettingsFlags.CDS_UPDATEREGISTRY, IntPtr.Zero) == ScreenRotate.DISP_CHANGE.Successful);
            }
            // True only when ChangeDisplaySettingsEx returned Successful for the matched adapter.
            return rotated;
        }

    }
}
