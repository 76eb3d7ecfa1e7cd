/*
 * Subscribes to Windows suspend and resume notifications through Powrprof and forwards each event
 * to a caller-supplied delegate. The constructor stores the delegate, RegisterPowerNotifications
 * hands it to the native register call and keeps both the returned handle and a GCHandle on the
 * delegate, and UnregisterPowerNotifications releases both. Register has to succeed before
 * unregistering does anything; otherwise unregistering returns false.
 */
using H.Pipes;
using H.Pipes.Args;
using System;
using System.Runtime.InteropServices;

namespace DisplayWidgetCenter
{
    public class PowerNotificationHelper
    {
        /// <summary>
        /// Power broadcast event codes that the native side passes as the callback's type argument.
        /// </summary>
        public const int PBT_APMSUSPEND = 4;
        public const int PBT_APMRESUMEAUTOMATIC = 18;
        public const int PBT_APMRESUMESUSPEND = 7;
        public const int PBT_APMPOWERSTATUSCHANGE = 10;
        public const int PBT_POWERSETTINGCHANGE = 0x8013;

        /// <summary>
        /// Tells the native register call that the recipient is a callback structure rather than a
        /// window handle.
        /// </summary>
        private const int DEVICE_NOTIFY_CALLBACK = 2;

        /// <summary>
        /// The native side calls this through a function pointer built from the delegate.
        /// </summary>
        public delegate int DeviceNotifyCallbackRoutine(
            IntPtr context,
            int type,
            IntPtr setting);

        /// <summary>
        /// Field order follows the native subscribe structure, so it must not be reordered.
        /// </summary>
        public struct DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS
        {
            public DeviceNotifyCallbackRoutine Callback;
            public IntPtr Context;
        }

        private DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS _recipient;
        /// <summary>
        /// Keeps the callback delegate reachable by the garbage collector while native code may
        /// still call it.
        /// </summary>
        private GCHandle _gch;
        private DeviceNotifyCallbackRoutine _callback;
        /// <summary>
        /// Zero means not registered, which UnregisterPowerNotifications checks.
        /// </summary>
        private IntPtr _registrationHandle = IntPtr.Zero;

        [DllImport("Powrprof.dll", SetLastError = true)]
        private static extern uint PowerRegisterSuspendResumeNotification(
            uint Flags,
            ref DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS Recipient,
            ref IntPtr RegistrationHandle);

        [DllImport("Powrprof.dll", SetLastError = true)]
        private static extern uint PowerUnregisterSuspendResumeNotification(IntPtr RegistrationHandle);

        public PowerNotificationHelper(DeviceNotifyCallbackRoutine callback)
        {
            _callback = callback;
        }

        public bool RegisterPowerNotifications()
        {
            try
            {
                _recipient = new DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS();
                _recipient.Callback = _callback;
                _recipient.Context = new IntPtr();

                // Allocated before registering so the delegate is already held when the native
                // side first calls it.
                _gch = GCHandle.Alloc(_callback);

                // A nonzero return is a Win32 error code, and the last error is logged.
                if (PowerRegisterSuspendResumeNotification(
                            DEVICE_NOTIFY_CALLBACK,
                            ref _recipient,
                            ref _registrationHandle) != 0)
                {
                    Serilog.Log.Information("[DisplayWidgetCenter::RegisterPowerNotifications] Error registering for power notifications: " + Marshal.GetLastWin32Error().ToString());
                    return false;
                }
                else
                {
                    Serilog.Log.Information("[DisplayWidgetCenter::RegisterPowerNotifications] Successfully Registered for power notifications!");
                }

                return true;
            }
            catch(Exception ex)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::RegisterPowerNotifications] Error: " + ex.ToString());
                return false;
            }
        }

        public bool UnregisterPowerNotifications()
        {
            try
            {
                if (_registrationHandle != IntPtr.Zero)
                {
                    // On failure this returns before the handle is cleared or the GCHandle freed,
                    // so a later call can retry.
                    if (PowerUnregisterSuspendResumeNotification(_registrationHandle) != 0)
                    {
                        Serilog.Log.Information("[DisplayWidgetCenter::RegisterPowerNotifications] Error unregistering for power notifications: " + Marshal.GetLastWin32Error().ToString());
                        return false;
                    }
                    else
                    {
                        Serilog.Log.Information("[DisplayWidgetCenter::RegisterPowerNotifications] Successfully Unregistered for power notifications");
                    }
                    _registrationHandle = IntPtr.Zero;

                    // IsAllocated keeps Free from throwing when no handle was allocated.
                    if (_gch.IsAllocated)
                    {
                        _gch.Free();
                    }

                    return true;
                }

                // Reached when nothing is registered, including a second unregister call.
                return false;
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::UnregisterPowerNotifications] Error: " + ex.ToString());
                return false;
            }
        }
    }
}
