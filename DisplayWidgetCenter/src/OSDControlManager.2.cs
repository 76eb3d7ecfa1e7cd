/*
 * Bridges a HID dial device to a monitor's on-screen display through VCP calls. The constructor
 * subscribes to the shared dial helper's key events, and the handler turns each key string into an
 * OSD instruction sent to the monitor handle stored by SyncMonitorPtr. Holding Up, Down or a
 * rotation key starts a repeat loop after 400 ms that resends the latest key's instruction every
 * 200 ms until a release event stops it, while a one-shot timer spaces out single rotation steps.
 * Two shortcut slots are packed into one value for writing and unpacked when read, and what each
 * byte means depends on the shared static product line. The dial type and vibration properties
 * forward a change to the dial helper only when the value actually differs.
 */
using HidLibrary;
using System;
using static DisplayWidgetCenter.MainWindow;
using System.Threading;
using System.Threading.Tasks;

namespace DisplayWidgetCenter
{
    public class OSDControlManager
    {
        /// <summary>
        /// Used as the Thread.Sleep between passes in StartContinuousKeyThread, so a held key
        /// resends roughly five times a second once the 400 ms hold delay has passed.
        /// </summary>
        private int interval = 200; // ms between repeats, the slowest repeat step
        /// <summary>
        /// Target of every VCP call except SetDialControlModeToPC; stays IntPtr.Zero until
        /// SyncMonitorPtr sets it.
        /// </summary>
        private IntPtr hMonitor = IntPtr.Zero;
        private VCPAPI vcpAPI;
        private BRIVERIADialHelper _briveriaDialHelper;
        /// <summary>
        /// Most recent dial event. SetContinuousKey reads it on every loop pass, so a running
        /// repeat follows whichever key event arrived last, including release events, which match
        /// no case there.
        /// </summary>
        private DialKeyEventArgs keyName;
        /// <summary>
        /// Replaced on each repeating press and cancelled on release; cancelling aborts a pending
        /// 400 ms wait but is never checked by a repeat loop that has already started.
        /// </summary>
        private CancellationTokenSource _cts;
        /// <summary>
        /// Loop condition of StartContinuousKeyThread; StopContinuousKeyThread clearing it is what
        /// ends a running repeat.
        /// </summary>
        private bool _isContinuousKeyThreadRunning = false;
        /// <summary>
        /// Counts throttled rotation steps since the last release: 0 selects the 200 ms first-step
        /// delay, and any higher value selects the shorter 180 or 190 ms delay.
        /// </summary>
        private int rotateRepeatCount = 0;
        /// <summary>
        /// True while a rotation step's one-shot timer is pending; rotation events arriving
        /// meanwhile send no instruction.
        /// </summary>
        private bool _isThrottled = false;
        private Timer _throttleTimer;
        /// <summary>
        /// Shared by all instances. GetShortcutTypeByValue decodes shortcut codes by it, so while
        /// it is NONE every code decodes to NoSet.
        /// </summary>
        public static ProductLine CurrentProductLine = ProductLine.NONE;
        private DialType _dialValue;
        private ShortcutType _shortcutValue1;
        private ShortcutType _shortcutValue2;
        private bool _vibrationValue = false;
        /// <summary>
        /// Setting a different value stores it first and then pushes it to the dial helper; setting
        /// the same value does nothing. The cached field can therefore differ from what
        /// GetCurrentDialType reads from the device.
        /// </summary>
        public DialType DialValue
        {
            get { return _dialValue; }
            set
            {
                if (_dialValue != value)
                {
                    _dialValue = value;
                    DialValueChanged();
                }
            }
        }

        /// <summary>
        /// Writing either shortcut slot resends both slots packed together, so each assignment runs
        /// a full write-and-verify cycle in ShortcutValueChanged and blocks the caller for at least
        /// PresentMonitor.Delay_Time.
        /// </summary>
        public ShortcutType ShortcutValue1
        {
            get { return _shortcutValue1; }
            set
            {
                if (_shortcutValue1 != value)
                {
                    _shortcutValue1 = value;
                    ShortcutValueChanged();
                }
            }
        }

        /// <summary>
        /// Same write path as ShortcutValue1; this slot lands in the low byte of the packed value.
        /// </summary>
        public ShortcutType ShortcutValue2
        {
            get { return _shortcutValue2; }
            set
            {
                if (_shortcutValue2 != value)
                {
                    _shortcutValue2 = value;
                    ShortcutValueChanged();
                }
            }
        }

        /// <summary>
        /// Forwards a changed flag to the dial helper. The read-back counterpart,
        /// GetVibrationStatus, queries the device instead of this field.
        /// </summary>
        public bool VibrationValue
        {
            get { return _vibrationValue; }
            set
            {
                if (_vibrationValue != value)
                {
                    _vibrationValue = value;
                    VibrationValueChanged();
                }
            }
        }

        /// <summary>
        /// Subscribes to the single shared helper instance, so every dial key the helper raises
        /// reaches DeviceHelper_DialKeyReceived on this object.
        /// </summary>
        public OSDControlManager()
        {
            this.vcpAPI = new VCPAPI();
            _briveriaDialHelper = BRIVERIADialHelper.Instance;
            _briveriaDialHelper.DialKeyReceived += DeviceHelper_DialKeyReceived;
        }

        /// <summary>
        /// Initializes the HID device and begins monitoring only when the helper then reports a
        /// device. With no device present nothing is monitored, and GetDialConnectStatus returns
        /// false.
        /// </summary>
        public void Initial()
        {
            _briveriaDialHelper.InitialHIDDevice();
            
            if (BRIVERIADialHelper.IsHIDDeviceExist)
            {
                _briveriaDialHelper.StartMonitoringHIDDevice();
            }
        }

        public void Deactivate()
        {
            if(_briveriaDialHelper != null)
                _briveriaDialHelper.DisconnectHIDDevice();
        }

        public void SetDialBackToMonitor()
        {
            if (_briveriaDialHelper != null)
                _briveriaDialHelper.SetSidebandLevelToMonitor();
        }

        /// <summary>
        /// Returns the same static device-present flag that Initial checks.
        /// </summary>
        public bool GetDialConnectStatus()
        {
            return BRIVERIADialHelper.IsHIDDeviceExist;
        }

        /// <summary>
        /// Every OSD instruction and shortcut read or write in this class passes hMonitor, so this
        /// must run before those calls can target a monitor.
        /// </summary>
        public void SyncMonitorPtr(IntPtr displayPtr)
        {
            hMonitor = displayPtr;
        }

        /// <summary>
        /// Uses the handle passed in, not the stored hMonitor.
        /// </summary>
        public void ResetControlMode(IntPtr displayPtr)
        {
            SetDialControlModeToPC(displayPtr);
        }

        /// <summary>
        /// Queries the helper instead of returning the cached DialValue.
        /// </summary>
        public DialType GetCurrentDialType()
        {
            return _briveriaDialHelper.GetCurrentDialType();
        }

        public bool GetVibrationStatus()
        {
            bool isVibrate = false;

            // Only a byte of exactly 1 counts as vibrating; 0 or any other value gives false.
            byte vibrationValue = _briveriaDialHelper.GetCurrentVibrationStatus();
            
            if (vibrationValue == 1)
            {
                isVibrate = true;
            }
            else
            {
                isVibrate = false;
            }

            return isVibrate;
        }

        public ShortcutType GetShortcut1()
        {
            return _shortcutValue1;
        }

        public ShortcutType GetShortcut2()
        {
            return _shortcutValue2;
        }

        /// <summary>
        /// Reads both shortcut slots from the monitor and stores them directly in the backing
        /// fields. Bypassing the setters keeps this read from triggering a write back through
        /// ShortcutValueChanged.
        /// </summary>
        public void GetShortcuts()
        {
            uint retSetValue = 0;
            uint retGetValue = 0;
            uint complementValue = 0;
            uint finalValue = 0;
            int retry = 3;

            // i runs from 0 to 3, allowing up to four reads; the Delay_Time pause comes only
            // before a retry, never before the first attempt.
            for (byte i = 0 ; i <= retry; i++)
            {
                if(i > 0)
                    Thread.Sleep(PresentMonitor.Delay_Time);

                // The second argument is the one decoded below, matching ShortcutValueChanged,
                // which also checks its second argument.
                if (vcpAPI.GetShortcuts(hMonitor, ref retGetValue, ref retSetValue))
                    break;
            }
            
            // Example: a packed 0x0307 gives 3 for slot 1 and 7 for slot 2, which on a ProArt line
            // decode to ProArt_Brightness and ProArt_InputSelect. retGetValue starts at 0, and
            // whatever it holds is decoded even if no read succeeded.
            complementValue = (retGetValue >> 8) & 0xFF; //Switch1
            finalValue = retGetValue & 0xFF; //Switch2

            // Decoding depends on CurrentProductLine, so the line must be set before this call.
            _shortcutValue1 = GetShortcutTypeByValue(complementValue);
            _shortcutValue2 = GetShortcutTypeByValue(finalValue);
        }

        /// <summary>
        /// Arms a one-shot timer after a successful rotation step; the initial 250 is always
        /// replaced. Trace from a release: the first step sees count 0, waits 200 ms, and the count
        /// becomes 1. The second step takes the 180 ms (clockwise) or 190 ms branch, the count is
        /// set to 2 and then incremented to 3. Every later step stays at 3 with the same short
        /// delay.
        /// </summary>
        private void ThrottleInput(bool isClockwise)
        {
            _isThrottled = true;
            int delay = 250;
            
            if (rotateRepeatCount >= 1)
            {
                delay = (isClockwise) ? 180 : 190;
                // Pinning the count to 2 before the increment keeps it at 3 however many steps
                // follow, so it never grows without bound.
                rotateRepeatCount = 2;
            }
            else
                delay = 200;

            // Throttle further input by discarding inputs or adjusting processing speed
            _throttleTimer = new Timer(ThrottleTimerCallback, null, delay, Timeout.Infinite);
            rotateRepeatCount++;
        }

        /// <summary>
        /// Runs once on a thread-pool thread when the delay expires. It reopens rotation input and
        /// releases the timer.
        /// </summary>
        private void ThrottleTimerCallback(object state)
        {
            _isThrottled = false;
            _throttleTimer?.Dispose();
            _throttleTimer = null;
        }

        /// <summary>
        /// Called on every release so the next rotation starts again unthrottled, with the 200 ms
        /// first-step delay.
        /// </summary>
        private void StopThrottleTimer()
        {
            _throttleTimer?.Dispose();
            _throttleTimer = null;
            rotateRepeatCount = 0;
            _isThrottled = false;
        }

        /// <summary>
        /// Body of the repeat loop: resends the OSD instruction for the key in keyName. Both
        /// rotations map to the same Up and Down steps as their single events, and release keys or
        /// any other key send nothing. The Left and Right cases run only if keyName changes to them
        /// while a loop is already running, because the handler starts repeats only for Up, Down
        /// and the two rotations.
        /// </summary>
        private void SetContinuousKey()
        {
            // Null only until the first dial event arrives.
            if (keyName == null)
                return;

            switch (keyName.KeyInfo)
            {
                case "fivewayKeyUpPressed":
                {
                        vcpAPI.SetOSDInstruction(hMonitor, VCPAPI.OSDOperate.Up);
                        break;
                }
                case "fivewayKeyDownPressed":
                {
                        vcpAPI.SetOSDInstruction(hMonitor, VCPAPI.OSDOperate.Down);
                        break;
                }
                case "fivewayKeyLeftPressed":
                {
                        vcpAPI.SetOSDInstruction(hMonitor, VCPAPI.OSDOperate.Left);
                        break;
                }
                case "fivewayKeyRightPressed":
                {
                        vcpAPI.SetOSDInstruction(hMonitor, VCPAPI.OSDOperate.Right);
                        break;
                }
                case "clockwiseKeyTriggered":
                {
                        vcpAPI.SetOSDInstruction(hMonitor, VCPAPI.OSDOperate.Up);
                        break;
                }
                case "counterclockwiseKeyTriggered":
                {
                        vcpAPI.SetOSDInstruction(hMonitor, VCPAPI.OSDOperate.Down);
                        break;
                }
            }
        }
        
        /// <summary>
        /// Stores the event first so that any running repeat loop switches to this key. Enter,
        /// Left, Right and the osdKeySet keys send one instruction. Up, Down and the rotations send
        /// one and then wait to see whether the key is held. Release keys stop both the repeat and
        /// the throttle. Being async void, the handler hands control back to the event raiser at
        /// its first incomplete await, so later key events can arrive while this one is still
        /// waiting.
        /// </summary>
        private async void DeviceHelper_DialKeyReceived(object sender, DialKeyEventArgs e)
        {
            keyName = e;

            switch (e.KeyInfo)
            {
                case "fivewayKeyEnterPressed":
                    vcpAPI.SetOSDInstruction(hMonitor, VCPAPI.OSDOperate.Enter);
                    break;

                // The immediate step is sent before the hold check, so a short tap moves exactly
                // once.
                case "fivewayKeyUpPressed":
                    vcpAPI.SetOSDInstruction(hMonitor, VCPAPI.OSDOperate.Up);
                    await SetKeyPressProcessAsync(e.KeyInfo);
                    break;

                case "fivewayKeyDownPressed":
                    vcpAPI.SetOSDInstruction(hMonitor, VCPAPI.OSDOperate.Down);
                    await SetKeyPressProcessAsync(e.KeyInfo);
                    break;

                case "fivewayKeyLeftPressed":
                    vcpAPI.SetOSDInstruction(hMonitor, VCPAPI.OSDOperate.Left);
                    break;

                case "fivewayKeyRightPressed":
                    vcpAPI.SetOSDInstruction(hMonitor, VCPAPI.OSDOperate.Right);
                    break;

                case "osdKeySet6Pressed":
                    vcpAPI.SetOSDInstruction(hMonitor, VCPAPI.OSDOperate.InputSelect);
                    break;

                case "osdKeySet7Pressed":
                    vcpAPI.SetOSDInstruction(hMonitor, VCPAPI.OSDOperate.Shortcut2);
                    break;

                case "osdKeySet8Pressed":
                    vcpAPI.SetOSDInstruction(hMonitor, VCPAPI.OSDOperate.Shortcut1);
                    break;

                case "osdKeySet9Pressed":
                    vcpAPI.SetOSDInstruction(hMonitor, VCPAPI.OSDOperate.Close);
                    break;

                case "clockwiseKeyTriggered": //Rotate Clockwise
                    // A step is sent only when no throttle timer is pending. The timer is armed
                    // only if the VCP call reports success, so after a failed send the next event
                    // can try again immediately.
                    if (_isThrottled == false)
                    {
                        if (vcpAPI.SetOSDInstruction(hMonitor, VCPAPI.OSDOperate.Up))
                        {
                            ThrottleInput(true);
                        }
                    }
                    // Runs even when the step was throttled, so every rotation event restarts the
                    // 400 ms hold wait. Rotation events arriving faster than that keep cancelling
                    // it, and a repeat begins only after 400 ms pass with no new rotation or
                    // release event.
                    await SetKeyPressProcessAsync(e.KeyInfo);
                    break;

                case "counterclockwiseKeyTriggered": //Rotate Counter Clockwise
                    if (_isThrottled == false)
                    {
                        if (vcpAPI.SetOSDInstruction(hMonitor, VCPAPI.OSDOperate.Down))
                        {
                            ThrottleInput(false);
                        }
                    }
                    await SetKeyPressProcessAsync(e.KeyInfo);
                    break;

                // Any release stops both mechanisms: it clears the loop flag, cancels a pending
                // hold wait and resets rotation throttling.
                case "rotateKeyReleased": //Rotate
                case "fivewayKeyUpReleased": //Up
                case "fivewayKeyDownReleased": //Down
                case "fivewayKeyLeftReleased": //Left
                case "fivewayKeyRightReleased": //Right
                    StopContinuousKeyThread();
                    StopThrottleTimer();
                    break;
            }
        }

        /// <summary>
        /// Cancels the previous press's pending wait before creating a fresh source, so only the
        /// latest press can go on to start a repeat.
        /// </summary>
        private async Task SetKeyPressProcessAsync(string key)
        {
            _cts?.Cancel();
            _cts = new CancellationTokenSource();
            try
            {
                // The token is observed only during the delay inside the awaited method; once the
                // loop starts, cancelling it has no effect on the loop.
                await CheckIsCancelAndStartContinuousKey(key, _cts.Token);
            }
            catch (TaskCanceledException)
            {
                // Task was canceled, do nothing.
            }
        }

        /// <summary>
        /// Waits 400 ms, then enters the repeat loop. A release during the wait cancels Task.Delay,
        /// which throws TaskCanceledException; that exception is caught here, so no loop starts.
        /// </summary>
        private async Task CheckIsCancelAndStartContinuousKey(string key, CancellationToken token)
        {
            // Hold threshold: a key must stay unreleased this long before repeating begins.
            int delay = 400;

            try
            {
                if (!token.IsCancellationRequested)
                {
                    // If no key was released and token wasn't canceled, this starts the continuous key logic.
                    await Task.Delay(delay, token);
                    await StartContinuousKeyThread();
                }
            }
            catch (TaskCanceledException)
            {
                // Task was canceled, do nothing.
            }
        }

        /// <summary>
        /// Loops until StopContinuousKeyThread clears the flag, and the first pass sends right
        /// after the hold delay. Thread.Sleep blocks the thread running this continuation for the
        /// full interval. Task.Yield then queues the next pass so that other queued work can run
        /// between passes. Because the loop is awaited through the key handler, that handler call
        /// stays pending for as long as the key is held.
        /// </summary>
        private async Task StartContinuousKeyThread()
        {
            _isContinuousKeyThreadRunning = true;

            while (_isContinuousKeyThreadRunning)
            {
                // The task of setting OSD value
                SetContinuousKey();

                // Control the frequency of SetContinuousKey() execution.
                Thread.Sleep(interval);

                // Continue the next run of the task
                await Task.Yield();
            }
        }

        /// <summary>
        /// Clearing the flag ends a running loop at its next check, once the current pass finishes.
        /// Cancelling covers the case where the 400 ms wait has not yet finished; the flag is set
        /// only when the loop starts, so clearing it earlier does not block a later loop.
        /// </summary>
        private void StopContinuousKeyThread()
        {
            _isContinuousKeyThreadRunning = false;
            _cts?.Cancel();
        }

        /// <summary>
        /// Passes the new flag straight to the helper, with no read-back.
        /// </summary>
        private void VibrationValueChanged()
        {
            _briveriaDialHelper.ChangeVibrationType(VibrationValue);
        }

        /// <summary>
        /// Forwards only the three dial modes the helper switches between. Calibration and None are
        /// stored in DialValue but sent nowhere.
        /// </summary>
        private void DialValueChanged()
        {
            switch (DialValue)
            {
                case DialType.Microsoft_Radial:
                    {
                        _briveriaDialHelper.ChangeDialType(DialType.Microsoft_Radial);
                        break;
                    }
                case DialType.BRIVERIA_Radial:
                    {
                        _briveriaDialHelper.ChangeDialType(DialType.BRIVERIA_Radial);
                        break;
                    }
                case DialType.CaliContrO:
                    {
                        _briveriaDialHelper.ChangeDialType(DialType.CaliContrO);
                        break;
                    }
                default:
                    // Do nothing
                    break;
            }
        }

        /// <summary>
        /// Dial modes as raw byte values; None is 0x99 rather than 0.
        /// </summary>
        public enum DialType
        {
            Microsoft_Radial = 0x01,
            BRIVERIA_Radial = 0x02,
            CaliContrO = 0x03,
            Calibration = 0x04,
            None = 0x99
        }

        /// <summary>
        /// Each product line's options sit in their own hundred. ProArt values equal their device
        /// codes, while Gaming, MainStream and Portable values are the device code plus 100, 200
        /// and 300. Codes a line lacks, such as 13 for ProArt, 8 for MainStream, or 4 and 8 for
        /// Portable, decode to NoSet on that line.
        /// </summary>
        public enum ShortcutType
        {
            NoSet = 0,
            ProArt_UserMode1 = 1,
            ProArt_UserMode2 = 2,
            ProArt_Brightness = 3,
            ProArt_PowerSaving = 4,
            ProArt_MotionSync = 5,
            ProArt_Contrast = 6,
            ProArt_InputSelect = 7,
            ProArt_HDR = 8,
            ProArt_BlueLightFilter = 9,
            ProArt_ColorTemp = 10,
            ProArt_Volume = 11,
            ProArt_Preset = 12,
            ProArt_PIP = 14,
            ProArt_UserMode3 = 15,
            Gaming_GamePlus = 101,
            Gaming_GameVisual = 102,
            Gaming_Brightness = 103,
            Gaming_Mute = 104,
            Gaming_ShadowBoost = 105,
            Gaming_Contrast = 106,
            Gaming_InputSelect = 107,
            Gaming_HDR = 108,
            Gaming_BlueLightFilter = 109,
            Gaming_ColorTemp = 110,
            Gaming_Volume = 111,
            Gaming_KVM = 112,
            Gaming_SmartKVM = 113,
            Gaming_FrameRateBoost = 114,
            Gaming_PixelCleaning = 115,
            Gaming_CustomizedSettings1 = 116,
            Gaming_CustomizedSettings2 = 117,
            MainStream_QuickFit = 201,
            MainStream_Splendid = 202,
            MainStream_Brightness = 203,
            MainStream_PowerSaving = 204,
            MainStream_RestReminder = 205,
            MainStream_Contrast = 206,
            MainStream_InputSelect = 207,
            MainStream_BlueLightFilter = 209,
            MainStream_ColorTemp = 210,
            MainStream_Volume = 211,
            MainStream_ColorAugmentation = 212,
            Portable_AutoRotate = 301,
            Portable_Splendid = 302,
            Portable_Brightness = 303,
            Portable_DisplaySettings = 305,
            Portable_Contrast = 306,
            Portable_InputSelect = 307,
            Portable_BlueLightFilter = 309,
            Portable_ColorTemp = 310,
            Portable_Volume = 311
        }

        /// <summary>
        /// Writes both slots as one packed value and then verifies it. The first slot goes in bits
        /// 8–15 and the second in bits 0–7; for example, Gaming_HDR (8) and Gaming_Volume (11) give
        /// 0x080B. After a Delay_Time pause it reads back with up to four attempts. If the value
        /// read differs, it waits 500 ms and writes once more without checking again.
        /// </summary>
        private void ShortcutValueChanged()
        {
            uint retSetValue = 0;
            uint retGetValue = 0;
            int retry = 3;
            uint complementValue = GetShortcutValueByType(_shortcutValue1);
            uint finalValue = GetShortcutValueByType(_shortcutValue2);
            uint compensatedValue = (complementValue << 8) | finalValue;

            // The write's return value is not used; the read-back below is the only confirmation.
            vcpAPI.SetShortcuts(hMonitor, compensatedValue);

            Thread.Sleep(PresentMonitor.Delay_Time);

            for (byte i = 0; i <= retry; i++)
            {
                if (i > 0)
                    Thread.Sleep(PresentMonitor.Delay_Time);

                // The argument order is swapped compared with GetShortcuts, so retSetValue here
                // receives the same second argument that GetShortcuts decodes as the packed slots.
                if (vcpAPI.GetShortcuts(hMonitor, ref retSetValue, ref retGetValue))
                    break;
            }

            // retSetValue starts at 0, so unless a read changes it, any nonzero packed value
            // differs and the rewrite happens.
            if (compensatedValue != retSetValue)
            {
                // The second write is not read back.
                Thread.Sleep(500);
                vcpAPI.SetShortcuts(hMonitor, compensatedValue);
            }
        }

        /// <summary>
        /// Strips the product-line hundred from the enum value to get the device code. For example,
        /// Gaming_KVM (112) gives 12 and Portable_Volume (311) gives 11, while NoSet and any
        /// unlisted value give 0. Codes repeat across lines, so the result alone does not show
        /// which line it came from.
        /// </summary>
        private uint GetShortcutValueByType(ShortcutType type)
        {
            uint value = 0;

            switch (type)
            {
                case ShortcutType.NoSet:
                    value = 0;
                    break;

                //ProArt
                case ShortcutType.ProArt_UserMode1:
                    value = 1;
                    break;

                case ShortcutType.ProArt_UserMode2:
                    value = 2;
                    break;

                case ShortcutType.ProArt_Brightness:
                    value = 3;
                    break;

                case ShortcutType.ProArt_PowerSaving:
                    value = 4;
                    break;

                case ShortcutType.ProArt_MotionSync:
                    value = 5;
                    break;

                case ShortcutType.ProArt_Contrast:
                    value = 6;
                    break;

                case ShortcutType.ProArt_InputSelect:
                    value = 7;
                    break;

                case ShortcutType.ProArt_HDR:
                    value = 8;
                    break;

                case ShortcutType.ProArt_BlueLightFilter:
                    value = 9;
                    break;

                case ShortcutType.ProArt_ColorTemp:
                    value = 10;
                    break;

                case ShortcutType.ProArt_Volume:
                    value = 11;
                    break;

                case ShortcutType.ProArt_Preset:
                    value = 12;
                    break;

                case ShortcutType.ProArt_PIP:
                    value = 14;
                    break;

                case ShortcutType.ProArt_UserMode3:
                    value = 15;
                    break;

                //Gaming
                case ShortcutType.Gaming_GamePlus:
                    value = 1;
                    break;

                case ShortcutType.Gaming_GameVisual:
                    value = 2;
                    break;

                case ShortcutType.Gaming_Brightness:
                    value = 3;
                    break;

                case ShortcutType.Gaming_Mute:
                    value = 4;
                    break;

                case ShortcutType.Gaming_ShadowBoost:
                    value = 5;
                    break;

                case ShortcutType.Gaming_Contrast:
                    value = 6;
                    break;

                case ShortcutType.Gaming_InputSelect:
                    value = 7;
                    break;

                case ShortcutType.Gaming_HDR:
                    value = 8;
                    break;

                case ShortcutType.Gaming_BlueLightFilter:
                    value = 9;
                    break;

                case ShortcutType.Gaming_ColorTemp:
                    value = 10;
                    break;

                case ShortcutType.Gaming_Volume:
                    value = 11;
                    break;

                case ShortcutType.Gaming_KVM:
                    value = 12;
                    break;

                case ShortcutType.Gaming_SmartKVM:
                    value = 13;
                    break;

                case ShortcutType.Gaming_FrameRateBoost:
                    value = 14;
                    break;

                case ShortcutType.Gaming_PixelCleaning:
                    value = 15;
                    break;

                case ShortcutType.Gaming_CustomizedSettings1:
                    value = 16;
                    break;

                case ShortcutType.Gaming_CustomizedSettings2:
                    value = 17;
                    break;

                //MainStream
                case ShortcutType.MainStream_QuickFit:
                    value = 1;
                    break;

                case ShortcutType.MainStream_Splendid:
                    value = 2;
                    break;

                case ShortcutType.MainStream_Brightness:
                    value = 3;
                    break;

                case ShortcutType.MainStream_PowerSaving:
                    value = 4;
                    break;

                case ShortcutType.MainStream_RestReminder:
                    value = 5;
                    break;

                case ShortcutType.MainStream_Contrast:
                    value = 6;
                    break;

                case ShortcutType.MainStream_InputSelect:
                    value = 7;
                    break;

                case ShortcutType.MainStream_BlueLightFilter:
                    value = 9;
                    break;

                case ShortcutType.MainStream_ColorTemp:
                    value = 10;
                    break;

                case ShortcutType.MainStream_Volume:
                    value = 11;
                    break;

                case ShortcutType.MainStream_ColorAugmentation:
                    value = 12;
                    break;

                //Portable
                case ShortcutType.Portable_AutoRotate:
                    value = 1;
                    break;

                case ShortcutType.Portable_Splendid:
                    value = 2;
                    break;

                case ShortcutType.Portable_Brightness:
                    value = 3;
                    break;

                case ShortcutType.Portable_DisplaySettings:
                    value = 5;
                    break;

                case ShortcutType.Portable_Contrast:
                    value = 6;
                    break;

                case ShortcutType.Portable_InputSelect:
                    value = 7;
                    break;

                case ShortcutType.Portable_BlueLightFilter:
                    value = 9;
                    break;

                case ShortcutType.Portable_ColorTemp:
                    value = 10;
                    break;

                case ShortcutType.Portable_Volume:
                    value = 11;
                    break;

                default:
                    value = 0;
                    break;
            }

            return value;
        }

        /// <summary>
        /// Inverse of GetShortcutValueByType, resolved through the shared CurrentProductLine; code
        /// 12, for example, gives Gaming_KVM, ProArt_Preset or MainStream_ColorAugmentation, and
        /// NoSet on Portable. A type from a line other than the current one therefore comes back as
        /// a different type: ProArt_HDR encodes as 8 and reads back as Gaming_HDR when the line is
        /// Gaming.
        /// </summary>
        private ShortcutType GetShortcutTypeByValue(uint value)
        {
            ShortcutType type;

            switch (value)
            {
                // Zero is the empty slot whatever the product line.
                case 0:
                    type = ShortcutType.NoSet;
                    break;

                case 1:
                    if(OSDControlManager.CurrentProductLine == ProductLine.Gaming)
                        type = ShortcutType.Gaming_GamePlus;
                    else if (OSDControlManager.CurrentProductLine == ProductLine.ProArt)
                        type = ShortcutType.ProArt_UserMode1;
                    else if (OSDControlManager.CurrentProductLine == ProductLine.MainStream)
                        type = ShortcutType.MainStream_QuickFit;
                    else if (OSDControlManager.CurrentProductLine == ProductLine.Portable)
                        type = ShortcutType.Portable_AutoRotate;
                    else
                        type = ShortcutType.NoSet;
                    break;

                case 2:
                    if (OSDControlManager.CurrentProductLine == ProductLine.Gaming)
                        type = ShortcutType.Gaming_GameVisual;
                    else if (OSDControlManager.CurrentProductLine == ProductLine.ProArt)
                        type = ShortcutType.ProArt_UserMode2;
                    else if (OSDControlManager.CurrentProductLine == ProductLine.MainStream)
                        type = ShortcutType.MainStream_Splendid;
                    else if (OSDControlManager.CurrentProductLine == ProductLine.Portable)
                        type = ShortcutType.Portable_Splendid;
                    else
                        type = ShortcutType.NoSet;
                    break;

                case 3:
                    if (OSDControlManager.CurrentProductLine == ProductLine.Gaming)
                        type = ShortcutType.Gaming_Brightness;
                    else if (OSDControlManager.CurrentProductLine == ProductLine.ProArt)
                        type = ShortcutType.ProArt_Brightness;
                    else if (OSDControlManager.CurrentProductLine == ProductLine.MainStream)
                        type = ShortcutType.MainStream_Brightness;
                    else if (OSDControlManager.CurrentProductLine == ProductLine.Portable)
                        type = ShortcutType.Portable_Brightness;
                    else
                        type = ShortcutType.NoSet;
                    break;

                // Portable has no code 4, so on that line it falls through to NoSet.
                case 4:
                    if (OSDControlManager.CurrentProductLine == ProductLine.Gaming)
                        type = ShortcutType.Gaming_Mute;
                    else if (OSDControlManager.CurrentProductLine == ProductLine.ProArt)
                        type = ShortcutType.ProArt_PowerSaving;
                    else if (OSDControlManager.CurrentProductLine == ProductLine.MainStream)
                        type = ShortcutType.MainStream_PowerSaving;
                    else
                        type = ShortcutType.NoSet;
                    break;

                case 5:
                    if (OSDControlManager.CurrentProductLine == ProductLine.Gaming)
                        type = ShortcutType.Gaming_ShadowBoost;
                    else if (OSDControlManager.CurrentProductLine == ProductLine.ProArt)
                        type = ShortcutType.ProArt_MotionSync;
                    else if (OSDControlManager.CurrentProductLine == ProductLine.MainStream)
                        type = ShortcutType.MainStream_RestReminder;
                    else if (OSDControlManager.CurrentProductLine == ProductLine.Portable)
                        type = ShortcutType.Portable_DisplaySettings;
                    else
                        type = ShortcutType.NoSet;
                    break;

                case 6:
                    if (OSDControlManager.CurrentProductLine == ProductLine.Gaming)
                        type = ShortcutType.Gaming_Contrast;
                    else if (OSDControlManager.CurrentProductLine == ProductLine.ProArt)
                        type = ShortcutType.ProArt_Contrast;
                    else if (OSDControlManager.CurrentProductLine == ProductLine.MainStream)
                        type = ShortcutType.MainStream_Contrast;
                    else if (OSDControlManager.CurrentProductLine == ProductLine.Portable)
                        type = ShortcutType.Portable_Contrast;
                    else
                        type = ShortcutType.NoSet;
                    break;

                case 7:
                    if (OSDControlManager.CurrentProductLine == ProductLine.Gaming)
                        type = ShortcutType.Gaming_InputSelect;
                    else if (OSDControlManager.CurrentProductLine == ProductLine.ProArt)
                        type = ShortcutType.ProArt_InputSelect;
                    else if (OSDControlManager.CurrentProductLine == ProductLine.MainStream)
                        type = ShortcutType.MainStream_InputSelect;
                    else if (OSDControlManager.CurrentProductLine == ProductLine.Portable)
                        type = ShortcutType.Portable_InputSelect;
                    else
                        type = ShortcutType.NoSet;
                    break;

                // Only Gaming and ProArt define code 8.
                case 8:
                    if (OSDControlManager.CurrentProductLine == ProductLine.Gaming)
                        type = ShortcutType.Gaming_HDR;
                    else if (OSDControlManager.CurrentProductLine == ProductLine.ProArt)
                        type = ShortcutType.ProArt_HDR;
                    else
                        type = ShortcutType.NoSet;
                    break;

                case 9:
                    if (OSDControlManager.CurrentProductLine == ProductLine.Gaming)
                        type = ShortcutType.Gaming_BlueLightFilter;
                    else if (OSDControlManager.CurrentProductLine == ProductLine.ProArt)
                        type = ShortcutType.ProArt_BlueLightFilter;
                    else if (OSDControlManager.CurrentProductLine == ProductLine.MainStream)
                        type = ShortcutType.MainStream_BlueLightFilter;
                    else if (OSDControlManager.CurrentProductLine == ProductLine.Portable)
                        type = ShortcutType.Portable_BlueLightFilter;
                    else
                        type = ShortcutType.NoSet;
                    break;

                case 10:
                    if (OSDControlManager.CurrentProductLine == ProductLine.Gaming)
                        type = ShortcutType.Gaming_ColorTemp;
                    else if (OSDControlManager.CurrentProductLine == ProductLine.ProArt)
                        type = ShortcutType.ProArt_ColorTemp;
                    else if (OSDControlManager.CurrentProductLine == ProductLine.MainStream)
                        type = ShortcutType.MainStream_ColorTemp;
                    else if (OSDControlManager.CurrentProductLine == ProductLine.Portable)
                        type = ShortcutType.Portable_ColorTemp;
                    else
                        type = ShortcutType.NoSet;
                    break;

                case 11:
                    if (OSDControlManager.CurrentProductLine == ProductLine.Gaming)
                        type = ShortcutType.Gaming_Volume;
                    else if (OSDControlManager.CurrentProductLine == ProductLine.ProArt)
                        type = ShortcutType.ProArt_Volume;
                    else if (OSDControlManager.CurrentProductLine == ProductLine.MainStream)
                        type = ShortcutType.MainStream_Volume;
                    else if (OSDControlManager.CurrentProductLine == ProductLine.Portable)
                        type = ShortcutType.Portable_Volume;
                    else
                        type = ShortcutType.NoSet;
                    break;

                case 12:
                    if (OSDControlManager.CurrentProductLine == ProductLine.Gaming)
                        type = ShortcutType.Gaming_KVM;
                    else if (OSDControlManager.CurrentProductLine == ProductLine.ProArt)
                        type = ShortcutType.ProArt_Preset;
                    else if (OSDControlManager.CurrentProductLine == ProductLine.MainStream)
                        type = ShortcutType.MainStream_ColorAugmentation;
                    else
                        type = ShortcutType.NoSet;
                    break;

                // Codes 13, 16 and 17 exist only on the Gaming line.
                case 13:
                    if (OSDControlManager.CurrentProductLine == ProductLine.Gaming)
                        type = ShortcutType.Gaming_SmartKVM;
                    else
                        type = ShortcutType.NoSet;
                    break;

                case 14:
                    if (OSDControlManager.CurrentProductLine == ProductLine.Gaming)
                        type = ShortcutType.Gaming_FrameRateBoost;
                    else if (OSDControlManager.CurrentProductLine == ProductLine.ProArt)
                        type = ShortcutType.ProArt_PIP;
                    else
                        type = ShortcutType.NoSet;
                    break;

                case 15:
                    if (OSDControlManager.CurrentProductLine == ProductLine.Gaming)
                        type = ShortcutType.Gaming_PixelCleaning;
                    else if (OSDControlManager.CurrentProductLine == ProductLine.ProArt)
                        type = ShortcutType.ProArt_UserMode3;
                    else
                        type = ShortcutType.NoSet;
                    break;

                case 16:
                    if (OSDControlManager.CurrentProductLine == ProductLine.Gaming)
                        type = ShortcutType.Gaming_CustomizedSettings1;
                    else
                        type = ShortcutType.NoSet;
                    break;

                case 17:
                    if (OSDControlManager.CurrentProductLine == ProductLine.Gaming)
                        type = ShortcutType.Gaming_CustomizedSettings2;
                    else
                        type = ShortcutType.NoSet;
                    break;

                // Codes above 17, up to the 255 that a byte mask allows, decode to NoSet.
                default:
                    type = ShortcutType.NoSet;
                    break;
            }

            return type;
        }

        /// <summary>
        /// Writes the fixed control-mode value 0x0101 to the given handle. The result is false in
        /// every case, and ResetControlMode discards it.
        /// </summary>
        private bool SetDialControlModeToPC(IntPtr ptr)
        {
            bool SetValue = false;

            vcpAPI.SetCaliCtrlOControlMode(ptr, 0x0101);

            return SetValue;
        }
    }
}
