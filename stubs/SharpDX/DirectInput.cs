// Stand-in for SharpDX.DirectInput (DirectInput game controllers). No hardware is read: the device
// list is always empty, and opening a device fails as it does for one that is not attached.
using System;
using System.Collections.Generic;

namespace SharpDX.DirectInput
{
    public enum DeviceType
    {
        Joystick,
        Gamepad
    }

    [Flags]
    public enum DeviceEnumerationFlags
    {
        AllDevices = 0
    }

    [Flags]
    public enum CooperativeLevel
    {
        NonExclusive = 1,
        Background = 2
    }

    public class DeviceInstance
    {
        public Guid InstanceGuid { get; }
    }

    /// <summary>What a joystick reports: buttons, axes (0..65535) and hats (hundredths of a degree, -1 when centred).</summary>
    public class JoystickState
    {
        public bool[] Buttons { get; } = new bool[128];

        public int X { get; } = 32767;

        public int Y { get; } = 32767;

        public int[] PointOfViewControllers { get; } = { -1, -1, -1, -1 };
    }

    public class DirectInput
    {
        public IList<DeviceInstance> GetDevices(DeviceType deviceType, DeviceEnumerationFlags enumerationFlags)
        {
            return new List<DeviceInstance>();
        }
    }

    public class ObjectProperties
    {
        public int BufferSize { get; set; }
    }

    public class Joystick : IDisposable
    {
        public Joystick(DirectInput directInput, Guid instanceGuid)
        {
            throw new SharpDXException("No device with instance " + instanceGuid + " is attached.");
        }

        public ObjectProperties Properties { get; } = new ObjectProperties();

        public void SetCooperativeLevel(IntPtr windowHandle, CooperativeLevel level)
        {
        }

        public void Acquire()
        {
        }

        public void Unacquire()
        {
        }

        public void Poll()
        {
        }

        public JoystickState GetCurrentState()
        {
            return new JoystickState();
        }

        public void Dispose()
        {
        }
    }
}
