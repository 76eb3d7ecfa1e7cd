// Stand-in for SharpDX.XInput (XInput game controllers). No hardware is read: every controller is
// disconnected.
using System;

namespace SharpDX.XInput
{
    public enum UserIndex
    {
        One,
        Two,
        Three,
        Four
    }

    /// <summary>Button bits as the XInput API defines them.</summary>
    [Flags]
    public enum GamepadButtonFlags
    {
        None = 0,
        DPadUp = 0x0001,
        DPadDown = 0x0002,
        DPadLeft = 0x0004,
        DPadRight = 0x0008,
        Start = 0x0010,
        Back = 0x0020,
        LeftShoulder = 0x0100,
        RightShoulder = 0x0200,
        A = 0x1000,
        B = 0x2000,
        X = 0x4000,
        Y = 0x8000
    }

    /// <summary>A pad's buttons, sticks (-32768..32767) and triggers (0..255).</summary>
    public struct Gamepad
    {
        public GamepadButtonFlags Buttons;
        public short LeftThumbX;
        public short LeftThumbY;
        public byte LeftTrigger;
        public byte RightTrigger;
    }

    public struct State
    {
        public Gamepad Gamepad;
    }

    public class Controller
    {
        public Controller(UserIndex userIndex)
        {
            UserIndex = userIndex;
        }

        public UserIndex UserIndex { get; }

        public bool IsConnected => false;

        public State GetState()
        {
            throw new SharpDXException("No controller is connected at " + UserIndex + ".");
        }
    }
}
