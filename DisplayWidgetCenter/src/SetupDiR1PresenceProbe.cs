/*
 * Enumerates the present devices of one setup class through SetupAPI and returns true as soon as
 * one device's instance id satisfies R1UsbDeviceIdentity.IsR1NetInterfacePath. The device list
 * handle is always destroyed. A missing SetupAPI library or entry point yields false with a logged
 * warning, while other exceptions are not caught here.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Asks SetupAPI for the present network adapters and reports whether one of them is an R1
    /// (R1UsbDeviceIdentity). Any failure of the query counts as absent.
    /// </summary>
    public sealed class SetupDiR1PresenceProbe : IR1PresenceProbe
    {
        /// <summary>
        /// Not readonly because it is passed by ref to SetupDiGetClassDevs, which needs an
        /// assignable variable.
        /// </summary>
        private static Guid NetClassGuid = new Guid("4d36e972-e325-11ce-bfc1-08002be10318");
        private const int DIGCF_PRESENT = 0x2;
        /// <summary>
        /// The all-ones handle value that SetupDiGetClassDevs returns on failure.
        /// </summary>
        private static readonly IntPtr InvalidHandle = new IntPtr(-1);

        public bool IsR1Present()
        {
            try
            {
                IntPtr set = SetupDiGetClassDevs(ref NetClassGuid, null, IntPtr.Zero, DIGCF_PRESENT);
                if (set == InvalidHandle) return false;
                try
                {
                    // cbSize must hold the struct's marshaled size before enumeration;
                    // Marshal.SizeOf follows the pointer width because of the Reserved field.
                    var info = new SP_DEVINFO_DATA { cbSize = Marshal.SizeOf(typeof(SP_DEVINFO_DATA)) };
                    var id = new StringBuilder(512);
                    // Enumeration stops when the call returns false past the last device; an
                    // instance id longer than the 512-character buffer makes that device's id call
                    // fail, and the device is skipped.
                    for (int i = 0; SetupDiEnumDeviceInfo(set, i, ref info); i++)
                    {
                        if (SetupDiGetDeviceInstanceId(set, ref info, id, id.Capacity, out _)
                            && R1UsbDeviceIdentity.IsR1NetInterfacePath(id.ToString()))
                            return true;
                    }
                    return false;
                }
                finally
                {
                    // Runs whether the loop returned true, returned false or threw.
                    SetupDiDestroyDeviceInfoList(set);
                }
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
                Serilog.Log.Warning("[SetupDiR1PresenceProbe] SetupAPI unavailable: " + ex.Message);
                return false;
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct SP_DEVINFO_DATA
        {
            public int cbSize;
            public Guid ClassGuid;
            public int DevInst;
            public IntPtr Reserved;
        }

        [DllImport("setupapi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr SetupDiGetClassDevs(ref Guid classGuid, string enumerator, IntPtr hwndParent, int flags);

        [DllImport("setupapi.dll", SetLastError = true)]
        private static extern bool SetupDiEnumDeviceInfo(IntPtr deviceInfoSet, int memberIndex, ref SP_DEVINFO_DATA deviceInfoData);

        /// <summary>
        /// CharSet.Unicode binds the wide-character entry point, so the buffer size passed is
        /// counted in characters, matching StringBuilder.Capacity.
        /// </summary>
        [DllImport("setupapi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool SetupDiGetDeviceInstanceId(IntPtr deviceInfoSet, ref SP_DEVINFO_DATA deviceInfoData, StringBuilder deviceInstanceId, int deviceInstanceIdSize, out int requiredSize);

        [DllImport("setupapi.dll", SetLastError = true)]
        private static extern bool SetupDiDestroyDeviceInfoList(IntPtr deviceInfoSet);
    }
}
