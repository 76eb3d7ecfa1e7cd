// Stand-in for SharpDX.DirectInput (DirectInput game controllers). No hardware is read: the device
// list is empty unless a test attaches a device with DirectInput.AttachDevice and sets its state.
using System;
using System.Collections.Generic;
using System.Linq;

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
        public DeviceInstance(Guid instanceGuid, DeviceType type)
        {
            InstanceGuid = instanceGuid;
            Type = type;
        }

        public Guid InstanceGuid { get; }

        public DeviceType Type { get; }
    }

    /// <summary>What a joystick reports: buttons, axes (0..65535) and hats (hundredths of a degree, -1 when centred).</summary>
    public class JoystickState
    {
        public bool[] Buttons { get; } = new bool[128];

        public int X { get; set; } = 32767;

        public int Y { get; set; } = 32767;

        public int[] PointOfViewControllers { get; } = { -1, -1, -1, -1 };

        internal JoystickState Copy()
        {
            var copy = new JoystickState { X = X, Y = Y };
            Array.Copy(Buttons, copy.Buttons, Buttons.Length);
            Array.Copy(PointOfViewControllers, copy.PointOfViewControllers, PointOfViewControllers.Length);
            return copy;
        }
    }

    public class DirectInput : IDisposable
    {
        private static readonly Dictionary<Guid, KeyValuePair<DeviceType, JoystickState>> attached =
            new Dictionary<Guid, KeyValuePair<DeviceType, JoystickState>>();

        /// <summary>Test hook: plugs in a device whose live state is <paramref name="state"/>.</summary>
        public static Guid AttachDevice(DeviceType type, JoystickState state)
        {
            Guid guid = Guid.NewGuid();
            lock (attached)
            {
                attached[guid] = new KeyValuePair<DeviceType, JoystickState>(type, state);
            }

            return guid;
        }

        /// <summary>Test hook: unplugs a device attached with AttachDevice.</summary>
        public static void DetachDevice(Guid instanceGuid)
        {
            lock (attached)
            {
                attached.Remove(instanceGuid);
            }
        }

        internal static JoystickState FindState(Guid instanceGuid)
        {
            lock (attached)
            {
                return attached.TryGetValue(instanceGuid, out var device) ? device.Value : null;
            }
        }

        public IList<DeviceInstance> GetDevices(DeviceType deviceType, DeviceEnumerationFlags enumerationFlags)
        {
            lock (attached)
            {
                return attached.Where(d => d.Value.Key == deviceType)
                    .Select(d => new DeviceInstance(d.Key, deviceType))
                    .ToList();
            }
        }

        public void Dispose()
        {
        }
    }

    public class ObjectProperties
    {
        public int BufferSize { get; set; }
    }

    public class Joystick : IDisposable
    {
        private readonly Guid instanceGuid;
        private bool acquired;

        public Joystick(DirectInput directInput, Guid instanceGuid)
        {
            if (DirectInput.FindState(instanceGuid) == null)
            {
                throw new SharpDXException("No device with instance " + instanceGuid + " is attached.");
            }

            this.instanceGuid = instanceGuid;
        }

        public ObjectProperties Properties { get; } = new ObjectProperties();

        public CooperativeLevel CooperativeLevel { get; private set; }

        public void SetCooperativeLevel(IntPtr windowHandle, CooperativeLevel level)
        {
            CooperativeLevel = level;
        }

        public void Acquire()
        {
            CurrentDevice();
            acquired = true;
        }

        public void Unacquire()
        {
            acquired = false;
        }

        public void Poll()
        {
            AcquiredDevice();
        }

        public JoystickState GetCurrentState()
        {
            return AcquiredDevice().Copy();
        }

        private JoystickState AcquiredDevice()
        {
            if (!acquired)
            {
                throw new SharpDXException("The input device is not acquired.");
            }

            return CurrentDevice();
        }

        /// <summary>Fails like the real input layer when the device is gone or not acquired.</summary>
        private JoystickState CurrentDevice()
        {
            JoystickState state = DirectInput.FindState(instanceGuid);
            if (state == null)
            {
                throw new SharpDXException("The input device was disconnected.");
            }

            return state;
        }

        public void Dispose()
        {
            acquired = false;
        }
    }
}
