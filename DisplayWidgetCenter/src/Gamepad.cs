/*
 * Reads gamepad input through XInput first and DirectInput as a fallback, folds the pressed
 * controls into one GamepadKey bit set, and forwards selected keys as on-screen-display commands
 * through HotKeyClass. Connect acquires the last enumerated DirectInput gamepad (or joystick if
 * there is no gamepad), and Disconnect releases it. PollingKeyHooker loops while
 * IsGamePadHotkeyEnable is true, calling GetKey, limiting repeats of a held key, and passing keys
 * to CheckKeyAndSendEZOSD, which toggles routing with LB+RB+LT+RT and otherwise dispatches each
 * set flag through SetVCPByKey. Each input API keeps its own error counter, and when its limit is
 * reached Disconnect runs and IsForceStopGamePadHook is raised.
 */
using Microsoft.Win32.SafeHandles;
using System;
using static DisplayWidgetCenter.DDCStructures;
using SharpDX.DirectInput;
using SharpDX.XInput;
using Serilog;
using System.Threading;

namespace DisplayWidgetCenter
{
    public class Gamepad
    {
        /// <summary>
        /// Each member except NONE is a distinct power of two, so several pressed controls combine
        /// with | into one value and are tested back out with HasFlag.
        /// </summary>
        public enum GamepadKey
        {
            NONE = 0,
            START = 1,
            BACK = 2,
            UP = 4,
            DOWN = 8,
            LEFT = 16,
            RIGHT = 32,
            A = 64,
            B = 128,
            X = 256,
            Y = 512,
            LB = 1024,
            RB = 2048,
            LT = 4096,
            RT = 8192
        }

        private Joystick joystick;
        private DirectInput directInput;
        /// <summary>
        /// Set true only after a device has been created and acquired in Connect, and reset to
        /// false in Disconnect once the joystick is disposed.
        /// </summary>
        public bool IsDeviceFound = false;
        /// <summary>
        /// Loop condition of PollingKeyHooker: Connect sets it when a device is acquired, and
        /// Disconnect clears it first, which ends the loop.
        /// </summary>
        public bool IsGamePadHotkeyEnable = false;
        /// <summary>
        /// Whether keys are routed to OSD commands at all; it starts false and flips each time
        /// CheckKeyAndSendEZOSD sees LB, RB, LT and RT together.
        /// </summary>
        public bool IsCheckAllKey = false;
        /// <summary>
        /// Raised only by a Disconnect that follows the error limit of either input API; a
        /// successful Connect clears it.
        /// </summary>
        public bool IsForceStopGamePadHook = false;

        /// <summary>
        /// Set by the two error handlers just before they call Disconnect, which converts it into
        /// IsForceStopGamePadHook and clears it.
        /// </summary>
        private bool isTriggerByError = false;
        private IntPtr targetHandler = IntPtr.Zero;
        /// <summary>
        /// Starting at 98, the first GetTargetHandlerAndShowOSDByHotKey call increments it to 99,
        /// which is at or above any group count under 100, so the cycle begins by wrapping to index
        /// 0.
        /// </summary>
        private int cloneNumber = 98;
        /// <summary>
        /// Count of XInput failures since the last XInput read that completed; reset on success, in
        /// Connect and in Disconnect.
        /// </summary>
        private int xInputErrorCount = 0;
        private int directInputErrorCount = 0;

        private VCPAPI vcpAPI = new VCPAPI();
        private DisplayManager displayManager = new DisplayManager();

        /// <summary>
        /// Filled together with handler by GetTargetPhysicalMonitors and read as the number of
        /// usable entries in handler.
        /// </summary>
        private uint targetGroupCount = 0;
        private PHYSICAL_MONITOR[] handler;

        /// <summary>
        /// Stores the page used to report the enable toggle; it must be set before the
        /// four-shoulder combination is pressed, because CheckKeyAndSendEZOSD dereferences it with
        /// the null-forgiving operator.
        /// </summary>
        public void SyncHotKeyPageSettings(HotKeyPage hKPage)
        {
            hotkeyPage = hKPage;
        }

        private HotKeyPage? hotkeyPage;
        private HotKeyClass? hotKeyClass;

        /// <summary>
        /// Stores the receiver of OSD commands; until it is set, SetVCPByKey logs a warning and
        /// drops every key.
        /// </summary>
        public void SyncHotKeyClassSettings(HotKeyClass hKClass)
        {
            hotKeyClass = hKClass;
        }



        /// <summary>
        /// Connects immediately; when no device is present the object is still created, with
        /// IsDeviceFound false and the hotkey loop disabled.
        /// </summary>
        public Gamepad()
        {
            Connect();
        }

        /// <summary>
        /// On success it also clears both error counters and the force-stop state, so a reconnect
        /// starts from a clean error history; on failure it only logs.
        /// </summary>
        public void Connect()
        {
            try
            {
                if (directInput == null)
                    directInput = new DirectInput();

                IsDeviceFound = false;

                var joystickGuid = Guid.Empty;

                // The loop keeps overwriting the GUID, so when several gamepads are attached the
                // last one enumerated is the one opened.
                foreach (var deviceInstance in directInput.GetDevices(SharpDX.DirectInput.DeviceType.Gamepad,
                                                                      DeviceEnumerationFlags.AllDevices))
                {
                    joystickGuid = deviceInstance.InstanceGuid;
                }

                // Joystick-class devices are considered only when no gamepad-class device was
                // enumerated.
                if (joystickGuid == Guid.Empty)
                {
                    foreach (var deviceInstance in directInput.GetDevices(SharpDX.DirectInput.DeviceType.Joystick,
                                                                          DeviceEnumerationFlags.AllDevices))
                    {
                        joystickGuid = deviceInstance.InstanceGuid;
                    }
                }

                // With nothing found it returns leaving IsDeviceFound false and
                // IsGamePadHotkeyEnable untouched.
                if (joystickGuid == Guid.Empty)
                    return;

                joystick = new Joystick(directInput, joystickGuid);

                joystick.Properties.BufferSize = 128;
                // A zero window handle with NonExclusive and Background lets the device be read
                // while the application has no focus and without taking it from other programs.
                joystick.SetCooperativeLevel(IntPtr.Zero, CooperativeLevel.NonExclusive | CooperativeLevel.Background);
                joystick.Acquire();
                IsDeviceFound = true;
                IsGamePadHotkeyEnable = true;

                IsForceStopGamePadHook = false;
                isTriggerByError = false;
                directInputErrorCount = 0;
                xInputErrorCount = 0;
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::Gamepad::Connect] Error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Clearing IsGamePadHotkeyEnable and sleeping 500 ms before disposing gives a running
        /// PollingKeyHooker loop the chance to see the flag and stop. When the error handlers call
        /// this from inside that loop, the same thread sleeps and then the loop exits on its next
        /// check.
        /// </summary>
        public void Disconnect()
        {
            try
            {
                IsGamePadHotkeyEnable = false;
                Thread.Sleep(500);

                if (isTriggerByError)
                {
                    IsForceStopGamePadHook = true;
                    isTriggerByError = false;
                }

                directInputErrorCount = 0;
                xInputErrorCount = 0;

                // Without a DirectInput joystick (for example after XInput-only failures) it stops
                // here, with counters reset but IsDeviceFound left as it was.
                if (joystick == null)
                    return;

                joystick.Unacquire();
                joystick.Dispose();
                joystick = null;
                IsDeviceFound = false;
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::Gamepad::Disconnect] Error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Performs a full release and reconnect, sleeping about one second in total, and reports
        /// only whether a DirectInput joystick was obtained; XInput controllers are not considered
        /// here.
        /// </summary>
        public bool CheckGamePadConnectStatus()
        {
            try
            {
                Disconnect();

                System.Threading.Thread.Sleep(500);

                Connect();

                if (joystick == null)
                    return false;

                return true;
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::Gamepad::CheckGamePadConnectStatus] Error: " + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// XInput is queried first, and DirectInput is consulted only when XInput reports no input;
        /// any exception that escapes both readers yields NONE.
        /// </summary>
        public GamepadKey GetKey()
        {
            try
            {
                GamepadKey key = GamepadKey.NONE;
                key = XInputGetKey();
                if (key is not GamepadKey.NONE)
                    return key;

                key = DirectInputGetKey();
                if (key is not GamepadKey.NONE)
                    return key;

                return GamepadKey.NONE;
            }
            catch (Exception)
            {
                return GamepadKey.NONE;
            }
        }

        /// <summary>
        /// Creates controllers for the four XInput user slots on every call and returns the keys of
        /// the first connected controller that has any input, so presses on different controllers
        /// are not merged.
        /// </summary>
        private GamepadKey XInputGetKey()
        {
            try
            {
                var controllers = new Controller[] { new Controller(UserIndex.One),
                                                     new Controller(UserIndex.Two),
                                                     new Controller(UserIndex.Three),
                                                     new Controller(UserIndex.Four) };

                var key = GamepadKey.NONE;

                foreach (var controller in controllers)
                {
                    if (controller.IsConnected)
                    {
                        var state = controller.GetState();
                        var lx = state.Gamepad.LeftThumbX;
                        var ly = state.Gamepad.LeftThumbY;
                        var lt = state.Gamepad.LeftTrigger;
                        var rt = state.Gamepad.RightTrigger;
                        var gamepadButtonFlags = state.Gamepad.Buttons;

                        if (gamepadButtonFlags.HasFlag(GamepadButtonFlags.Start))
                            key |= GamepadKey.START;

                        if (gamepadButtonFlags.HasFlag(GamepadButtonFlags.Back))
                            key |= GamepadKey.BACK;

                        if (gamepadButtonFlags.HasFlag(GamepadButtonFlags.A))
                            key |= GamepadKey.A;

                        if (gamepadButtonFlags.HasFlag(GamepadButtonFlags.B))
                            key |= GamepadKey.B;

                        if (gamepadButtonFlags.HasFlag(GamepadButtonFlags.X))
                            key |= GamepadKey.X;

                        if (gamepadButtonFlags.HasFlag(GamepadButtonFlags.Y))
                            key |= GamepadKey.Y;

                        if (gamepadButtonFlags.HasFlag(GamepadButtonFlags.DPadUp))
                            key |= GamepadKey.UP;

                        if (gamepadButtonFlags.HasFlag(GamepadButtonFlags.DPadDown))
                            key |= GamepadKey.DOWN;

                        if (gamepadButtonFlags.HasFlag(GamepadButtonFlags.DPadLeft))
                            key |= GamepadKey.LEFT;

                        if (gamepadButtonFlags.HasFlag(GamepadButtonFlags.DPadRight))
                            key |= GamepadKey.RIGHT;

                        if (gamepadButtonFlags.HasFlag(GamepadButtonFlags.LeftShoulder))
                            key |= GamepadKey.LB;

                        if (gamepadButtonFlags.HasFlag(GamepadButtonFlags.RightShoulder))
                            key |= GamepadKey.RB;

                        // Thumb axes are signed 16-bit values; a deflection above 25000 (about
                        // three quarters of 32767) counts as a direction, e.g. ly = 30000 sets UP,
                        // the same bit the D-pad sets, so both together still give one UP.
                        if (ly > 25000)
                            key |= GamepadKey.UP;

                        if (ly < -25000)
                            key |= GamepadKey.DOWN;

                        if (lx > 25000)
                            key |= GamepadKey.RIGHT;

                        if (lx < -25000)
                            key |= GamepadKey.LEFT;

                        // Trigger values are bytes 0 to 255, so only a nearly full pull counts:
                        // 251 sets the flag, 250 does not.
                        if (lt > 250)
                            key |= GamepadKey.LT;

                        if (rt > 250)
                            key |= GamepadKey.RT;

                        if (key is not GamepadKey.NONE)
                            return key;
                    }
                }

                // Reached when no connected controller reported input, including when none is
                // connected, and still counts as a successful read.
                xInputErrorCount = 0;
                return key;
            }
            catch (Exception ex)
            {
                XInputErrorHandle(ex);
                return GamepadKey.NONE;
            }
        }

        /// <summary>
        /// The count is tested before incrementing, so failures one to five raise it to 5 and the
        /// sixth consecutive failure triggers the disconnect.
        /// </summary>
        private void XInputErrorHandle(Exception e)
        {
            if(xInputErrorCount >= 5)
            {
                Log.Error("[DisplayWidgetCenter::Gamepad::XInputErrorHandle] Error Over Count: " + e.ToString());
                isTriggerByError = true;
                Disconnect();
            }
            else
            {
                xInputErrorCount += 1;
            }
        }

        /// <summary>
        /// When no joystick is held, every call attempts a full Connect, so each poll without a
        /// device enumerates DirectInput devices again.
        /// </summary>
        private GamepadKey DirectInputGetKey()
        {
            try
            {
                var key = GamepadKey.NONE;

                if (joystick == null)
                {
                    Connect();
                    if (joystick == null)
                        return key;
                }

                // Poll refreshes the device before GetCurrentState reads it.
                joystick.Poll();

                var state = joystick.GetCurrentState();

                // Button indices map to fixed keys: 0 X, 1 A, 2 B, 3 Y, 4 LB, 5 RB, 6 LT, 7 RT, 8
                // BACK, 9 START.
                if (state.Buttons[0])
                    key |= GamepadKey.X;

                if (state.Buttons[1])
                    key |= GamepadKey.A;

                if (state.Buttons[2])
                    key |= GamepadKey.B;

                if (state.Buttons[3])
                    key |= GamepadKey.Y;

                if (state.Buttons[4])
                    key |= GamepadKey.LB;

                if (state.Buttons[5])
                    key |= GamepadKey.RB;

                if (state.Buttons[6])
                    key |= GamepadKey.LT;

                if (state.Buttons[7])
                    key |= GamepadKey.RT;

                if (state.Buttons[8])
                    key |= GamepadKey.BACK;

                if (state.Buttons[9])
                    key |= GamepadKey.START;

                // The point-of-view hat reports hundredths of a degree clockwise from up, so 0,
                // 9000, 18000 and 27000 are the four directions; a diagonal such as 4500 matches
                // no branch and gives no direction.
                if (state.PointOfViewControllers[0] == 0)
                    key |= GamepadKey.UP;

                if (state.PointOfViewControllers[0] == 9000)
                    key |= GamepadKey.RIGHT;

                if (state.PointOfViewControllers[0] == 18000)
                    key |= GamepadKey.DOWN;

                if (state.PointOfViewControllers[0] == 27000)
                    key |= GamepadKey.LEFT;

                // Axes are compared against the default 0 to 65535 range; a value within 5000 of
                // either end counts, e.g. X = 62000 sets RIGHT and Y = 3000 sets UP.
                if (state.X > 60535)
                    key |= GamepadKey.RIGHT;

                if (state.X < 5000)
                    key |= GamepadKey.LEFT;

                if (state.Y > 60535)
                    key |= GamepadKey.DOWN;

                if (state.Y < 5000)
                    key |= GamepadKey.UP;

                directInputErrorCount = 0;
                return key;
            }
            catch (SharpDX.SharpDXException ex)
            {
                DirectInputErrorHandle(ex);
                return GamepadKey.NONE;
            }
        }

        /// <summary>
        /// Same rule as the XInput handler: the sixth consecutive SharpDX failure logs, marks the
        /// error and disconnects.
        /// </summary>
        private void DirectInputErrorHandle(SharpDX.SharpDXException exception)
        {
            if (directInputErrorCount >= 5)
            {
                Log.Error("[DisplayWidgetCenter::DirectInputErrorHandle] Error Over Count: " + exception.ToString());
                isTriggerByError = true;
                Disconnect();
            }
            else
            {
                directInputErrorCount += 1;
            }
        }

        /// <summary>
        /// Blocks the calling thread until IsGamePadHotkeyEnable becomes false or an exception
        /// occurs. A new key value fires at once; holding the same value fires nothing more until
        /// 600 ms have passed, then fires on every pass, e.g. holding UP fires at 0 ms and then
        /// repeatedly from about 600 ms on.
        /// </summary>
        public void PollingKeyHooker()
        {
            try
            {
                bool bEnableKeyDown = false;
                DateTime dateKeyDown = DateTime.Now;
                GamepadKey lastKeyDown = GamepadKey.NONE;
                while (IsGamePadHotkeyEnable)
                {
                    var key = GetKey();

                    // Releasing everything resets the hold state and continues at once, without
                    // the 10 ms sleep.
                    if (key == GamepadKey.NONE)
                    {
                        bEnableKeyDown = false;
                        dateKeyDown = DateTime.Now;
                        lastKeyDown = key;
                        continue;
                    }

                    // A change from one non-empty value to another counts as a fresh press and
                    // restarts the 600 ms hold timer.
                    if (key != lastKeyDown)
                    {
                        bEnableKeyDown = true;
                        dateKeyDown = DateTime.Now;
                        CheckKeyAndSendEZOSD(key);
                    }
                    else
                    {
                        // While the hold is shorter than 600 ms the pass continues without
                        // sleeping and without updating lastKeyDown.
                        var subTime = DateTime.Now - dateKeyDown;
                        if (bEnableKeyDown && subTime.TotalMilliseconds < 600)
                            continue;
                        CheckKeyAndSendEZOSD(key);
                    }

                    Thread.Sleep(10);

                    lastKeyDown = key;
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Holding LB, RB, LT and RT together flips IsCheckAllKey and reports the new state to the
        /// page; keeping the combination held past 600 ms makes the repeats in PollingKeyHooker
        /// flip it again.
        /// </summary>
        private void CheckKeyAndSendEZOSD(GamepadKey key)
        {
            if (key.HasFlag(GamepadKey.LB) &&
                key.HasFlag(GamepadKey.RB) &&
                key.HasFlag(GamepadKey.LT) &&
                key.HasFlag(GamepadKey.RT))
            {
                IsCheckAllKey = !IsCheckAllKey;
                hotkeyPage!.SyncGamePadEnableSettings(IsCheckAllKey);
            }

            // While routing is off only the combination above has any effect.
            if (!IsCheckAllKey)
                return;

            // Each set flag is dispatched separately in this order, so a diagonal stick giving
            // UP|RIGHT sends Up and then Right; LB, RB, LT, RT, X and Y are not dispatched.
            if (key.HasFlag(GamepadKey.START))
            {
                SetVCPByKey(GamepadKey.START);
            }

            if (key.HasFlag(GamepadKey.UP))
            {
                SetVCPByKey(GamepadKey.UP);
            }

            if (key.HasFlag(GamepadKey.DOWN))
            {
                SetVCPByKey(GamepadKey.DOWN);
            }

            if (key.HasFlag(GamepadKey.RIGHT))
            {
                SetVCPByKey(GamepadKey.RIGHT);
            }

            if (key.HasFlag(GamepadKey.LEFT))
            {
                SetVCPByKey(GamepadKey.LEFT);
            }

            if (key.HasFlag(GamepadKey.BACK))
            {
                SetVCPByKey(GamepadKey.BACK);
            }

            if (key.HasFlag(GamepadKey.A))
            {
                SetVCPByKey(GamepadKey.A);
            }

            if (key.HasFlag(GamepadKey.B))
            {
                SetVCPByKey(GamepadKey.B);
            }
        }

        /// <summary>
        /// Must run before GetTargetHandlerAndShowOSDByHotKey, which indexes handler using
        /// targetGroupCount.
        /// </summary>
        private void GetTargetPhysicalMonitors()
        {
            handler = displayManager.GetTargetDisplayPhysicalMonitorsArray();
            targetGroupCount = displayManager.cloneCount;
        }

        /// <summary>
        /// With two or more targets each call closes the OSD on the previous monitor and shows it
        /// on the next: for a count of 3 and cloneNumber 98, index becomes 99, handler[2] is closed
        /// and handler[0] shown; the next calls move to 1 and then 2. With fewer than two targets,
        /// handler[0] is shown every time and nothing is closed.
        /// </summary>
        private IntPtr GetTargetHandlerAndShowOSDByHotKey()
        {
            var targetHandler = IntPtr.Zero;
            if (targetGroupCount >= 2)
            {
                cloneNumber += 1;
                if (cloneNumber >= targetGroupCount)
                {
                    targetHandler = handler[targetGroupCount - 1].hPhysicalMonitor;
                    vcpAPI.SetEzOSD(targetHandler, VCPAPI.OSDOperate.Close);
                    cloneNumber = 0;
                    targetHandler = handler[cloneNumber].hPhysicalMonitor;
                }
                else
                {
                    targetHandler = handler[cloneNumber - 1].hPhysicalMonitor;
                    vcpAPI.SetEzOSD(targetHandler, VCPAPI.OSDOperate.Close);
                    targetHandler = handler[cloneNumber].hPhysicalMonitor;
                }
            }
            else
            {
                cloneNumber = 0;
                targetHandler = handler[cloneNumber].hPhysicalMonitor;
            }

            vcpAPI.SetEzOSD(targetHandler, VCPAPI.OSDOperate.Show);

            return targetHandler;
        }

        /// <summary>
        /// Matches single-flag values only; a combined value hits no case and does nothing. START
        /// goes to its own handler, B and BACK both send Back, and any exception from the handlers
        /// is logged and swallowed.
        /// </summary>
        private void SetVCPByKey(GamepadKey key)
        {
            try
            {
                if (hotKeyClass == null)
                {
                    Log.Warning("[DisplayWidgetCenter::Gamepad::SetVCPByKey] HotKeyClass is null. Skip GamePad OSD command to avoid incorrect VCP-only route. Key: {GamepadKey}", key);
                    return;
                }

                switch (key)
                {
                    case GamepadKey.START:
                        hotKeyClass.HandleGamePadStartTrigger();
                        break;
                    case GamepadKey.UP:
                        hotKeyClass.HandleGamePadOSDInstruction(VCPAPI.OSDOperate.Up);
                        break;
                    case GamepadKey.DOWN:
                        hotKeyClass.HandleGamePadOSDInstruction(VCPAPI.OSDOperate.Down);
                        break;
                    case GamepadKey.RIGHT:
                        hotKeyClass.HandleGamePadOSDInstruction(VCPAPI.OSDOperate.Right);
                        break;
                    case GamepadKey.LEFT:
                        hotKeyClass.HandleGamePadOSDInstruction(VCPAPI.OSDOperate.Left);
                        break;
                    case GamepadKey.A:
                        hotKeyClass.HandleGamePadOSDInstruction(VCPAPI.OSDOperate.Enter);
                        break;
                    case GamepadKey.B:
                        hotKeyClass.HandleGamePadOSDInstruction(VCPAPI.OSDOperate.Back);
                        break;
                    case GamepadKey.BACK:
                        hotKeyClass.HandleGamePadOSDInstruction(VCPAPI.OSDOperate.Back);
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::Gamepad::SetVCPByKey] Error: " + ex.ToString());
            }
        }
    }
}
