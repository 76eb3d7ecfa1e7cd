/*
 * Turns dial HID events into on-screen-display commands for the monitor at hMonitor, and reads or
 * writes the dial's shortcut, type and vibration settings. The BRIVERIA helper singleton raises
 * DialKeyReceived, and the handler sends one EzOSD step through VCPAPI. It may then start a
 * cancellable repeat loop (a 400 ms wait, then one step per interval) or a one-shot throttle timer
 * for rotation, and release events end both. When mode sync is on, each step is also sent in the
 * background to other handles of the same model. The shortcut properties pack both slots into one
 * 16-bit value, write it and read it back, while GetShortcuts decodes the monitor's value using
 * the static CurrentProductLine.
 */
using HidLibrary;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace DisplayWidgetCenter
{
    public class OSDControlManager
    {
        /// <summary>
        /// GetContinuousInputInterval returns this for any normalized speed step other than 0 to 3,
        /// so such a step makes the repeat loop wait 0 ms between commands.
        /// </summary>
        private const int DefaultContinuousInputInterval = 0;
        /// <summary>
        /// Static, so every instance shares it. GetShortcutTypeByValue reads it to turn a slot code
        /// into a line-specific ShortcutType, and while it is NONE every nonzero code decodes to
        /// NoSet.
        /// </summary>
        public static ProductLine CurrentProductLine = ProductLine.NONE;
        /// <summary>
        /// Volatile because the repeat loop reads it after every delay while
        /// SetContinuousInputSpeed writes it. It holds the slowest step until a speed is set.
        /// </summary>
        private volatile int interval = GetContinuousInputInterval(MCA02DialPreferenceStore.MinAdjustmentSpeed);
        /// <summary>
        /// Target of every local EzOSD command, shortcut read and shortcut write. It stays
        /// IntPtr.Zero until SyncMonitorPtr sets it, and ResolveSyncTargets leaves it out of the
        /// sync targets.
        /// </summary>
        private IntPtr hMonitor = IntPtr.Zero;
        private VCPAPI vcpAPI;
        /// <summary>
        /// Volatile because SyncEzOSDToSameModelDevices reads it on each dial event while
        /// SetModeSyncEnable writes it.
        /// </summary>
        private volatile bool isModeSyncEnable = false;
        private BRIVERIADialHelper _briveriaDialHelper;
        /// <summary>
        /// Source for the current repeat loop, guarded by continuousKeyLock together with
        /// activeContinuousKey. It is null when no repeat is pending or running.
        /// </summary>
        private CancellationTokenSource _cts = null;
        /// <summary>
        /// Counts throttled rotation steps since the last release. It is 0 after a release, 1 after
        /// the first step, and then held at 3 for every later step, which selects the shorter
        /// throttle delay.
        /// </summary>
        private int rotateRepeatCount = 0;
        /// <summary>
        /// True while a throttle timer is pending, and the rotation cases skip their immediate step
        /// while it is set. The timer callback or StopThrottleTimer clears it.
        /// </summary>
        private bool _isThrottled = false;
        private Timer _throttleTimer = null;
        private readonly object continuousKeyLock = new object();
        /// <summary>
        /// Key whose repeat loop is current, or empty when there is none. StartContinuousKeyProcess
        /// compares against it to drop repeated press reports for the same key.
        /// </summary>
        private string activeContinuousKey = string.Empty;
        /// <summary>
        /// Assigning a different value sends the new type to the dial through DialValueChanged.
        /// Assigning the same value does nothing.
        /// </summary>
        public DialType DialValue
        {
            get => _dialValue;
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
        /// A changed value writes both shortcut slots to the monitor through ShortcutValueChanged,
        /// which blocks the caller with sleeps and read-back retries.
        /// </summary>
        public ShortcutType ShortcutValue1
        {
            get => _shortcutValue1;
            set
            {
                if (_shortcutValue1 != value)
                {
                    _shortcutValue1 = value;
                    ShortcutValueChanged();
                }
            }
        }

        public ShortcutType ShortcutValue2
        {
            get => _shortcutValue2;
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
        /// A change forwards the flag to the dial, while GetVibrationStatus asks the dial for its
        /// own state instead of reading this field.
        /// </summary>
        public bool VibrationValue
        {
            get => _vibrationValue;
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
        /// For every member, the last two digits are the slot code sent to the monitor; for
        /// example, Gaming_Brightness 103 and Portable_Brightness 303 both send 3. The hundreds
        /// mark the product line, and ProArt sits in the units range.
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

            // Gaming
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

            // Mainstream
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

            // Portable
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
        /// Only the first three values are forwarded to the dial by DialValueChanged.
        /// </summary>
        public enum DialType
        {
            Microsoft_Radial = 1,
            BRIVERIA_Radial = 2,
            CaliContrO = 3,
            Calibration = 4,
            None = 99,
        }

        private DialType _dialValue;
        private ShortcutType _shortcutValue1;
        private ShortcutType _shortcutValue2;
        private bool _vibrationValue;

        /// <summary>
        /// The handler is attached to the helper from BRIVERIADialHelper.Instance and is not
        /// detached by this class.
        /// </summary>
        public OSDControlManager()
        {
            vcpAPI = new VCPAPI();
            _briveriaDialHelper = BRIVERIADialHelper.Instance;
            // The handler is attached in the constructor, before Initial opens the device.
            _briveriaDialHelper.DialKeyReceived += DeviceHelper_DialKeyReceived;
        }

        public void Initial()
        {
            // Opens the HID device first, and starts monitoring only when the helper's static flag
            // then reports a device, so nothing is monitored when no dial is found.
            _briveriaDialHelper.InitialHIDDevice();

            if (BRIVERIADialHelper.IsHIDDeviceExist)
                _briveriaDialHelper.StartMonitoringHIDDevice();
        }

        public void Deactivate()
        {
            _briveriaDialHelper?.DisconnectHIDDevice();
        }

        public void SetDialBackToMonitor()
        {
            _briveriaDialHelper?.SetSidebandLevelToMonitor();
        }

        public bool GetDialConnectStatus()
        {
            return BRIVERIADialHelper.IsHIDDeviceExist;
        }

        public void SyncMonitorPtr(IntPtr displayPtr)
        {
            hMonitor = displayPtr;
        }

        public bool GetModeSyncEnable()
        {
            return isModeSyncEnable;
        }

        /// <summary>
        /// Returns true only when the given model name maps to more than one monitor handle. An
        /// empty map, an unknown name or a single handle gives false.
        /// </summary>
        public bool CheckModeSyncSupportStatus(string modelName)
        {
            if (DeviceInfo.ModelNameToMonitorHandles.Count == 0) return false;

            foreach (var pair in DeviceInfo.ModelNameToMonitorHandles)
            {
                if (pair.Key == modelName && pair.Value.Count > 1) return true;
            }

            return false;
        }

        public void SetModeSyncEnable(bool isEnable)
        {
            isModeSyncEnable = isEnable;

            // On enabling, ResolveSyncTargets runs here only for the logged count. The list is
            // resolved again on every synced command, so changes to the connected monitors are
            // picked up later.
            if (isEnable)
            {
                Log.Information($"[DisplayWidgetCenter::OSDControlManager.SetModeSyncEnable] EZOSD Mode Sync enabled, current sync target count: {ResolveSyncTargets().Count}");
            }
        }

        /// <summary>
        /// Lists handles of other monitors that share the present device's model name, with
        /// duplicates removed. IntPtr.Zero, hMonitor and any handle whose serial number matches the
        /// present monitor's are skipped.
        /// </summary>
        private IList<IntPtr> ResolveSyncTargets()
        {
            var syncTargets = new List<IntPtr>();

            try
            {
                // The model name comes from DeviceStatus.DeviceName after
                // Utils.ExtractAndCleanString, while the serial to compare comes from
                // MainWindow.PresentMonitor.
                var sameModelPtrs = DeviceInfo.GetIntPtrsByModelName(Utils.ExtractAndCleanString(DeviceStatus.DeviceName)).ToArray();
                var currentSerialNumber = MainWindow.PresentMonitor.serialnumber;

                foreach (var samePtr in sameModelPtrs.Distinct())
                {
                    if (samePtr == IntPtr.Zero || samePtr == hMonitor)
                    {
                        continue;
                    }

                    // The serial check runs only when the present serial is known, and a target
                    // with no known serial is kept, so without serials only the handle comparison
                    // excludes anything.
                    if (!string.IsNullOrEmpty(currentSerialNumber))
                    {
                        var targetSerialNumber = GetSerialNumberByPtr(samePtr);
                        if (!string.IsNullOrEmpty(targetSerialNumber) &&
                            string.Equals(targetSerialNumber, currentSerialNumber, StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }
                    }

                    syncTargets.Add(samePtr);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and yields an empty list, so syncing then sends nothing
                // rather than a partial set.
                Log.Error($"[DisplayWidgetCenter::OSDControlManager.ResolveSyncTargets] Error: {ex}");
                syncTargets.Clear();
            }

            return syncTargets;
        }

        private static string GetSerialNumberByPtr(IntPtr ptr)
        {
            // Relies on PhysicalMonitorHandles and SerialNumber being parallel lists in the same order. A
            // handle that is not found, or lies beyond the serial list, gives an empty string.
            var index = DeviceInfo.PhysicalMonitorHandles.IndexOf(ptr);
            if (index >= 0 && index < DeviceInfo.SerialNumber.Count)
            {
                return DeviceInfo.SerialNumber[index];
            }

            return string.Empty;
        }

        /// <summary>
        /// Resend EzOSD commands to other monitors of the same model when mode sync is enabled.
        /// </summary>
        private void SyncEzOSDToSameModelDevices(VCPAPI.OSDOperate behavior)
        {
            if (!isModeSyncEnable)
            {
                return;
            }

            // Targets are resolved on every call. Each command is queued with Task.Run and not
            // awaited, so this returns at once, sends to different targets may finish in any
            // order, and their results or exceptions are not observed here.
            var syncTargets = ResolveSyncTargets();
            foreach (var syncTarget in syncTargets)
            {
                Task.Run(() => vcpAPI.SetEzOSD(syncTarget, behavior));
            }
        }

        public void ResetControlMode(IntPtr displayPtr)
        {
            // Passes the given handle straight through, so it does not depend on hMonitor having
            // been set.
            SetDialControlModeToPC(displayPtr);
        }

        public DialType GetCurrentDialType()
        {
            return _briveriaDialHelper.GetCurrentDialType();
        }

        public bool GetVibrationStatus()
        {
            // True only when the helper reports exactly 1; any other value reads as off.
            if (_briveriaDialHelper.GetCurrentVibrationStatus() == 1)
                return true;
            else
                return false;
        }

        public ShortcutType GetShortcut1()
        {
            // These return the cached slots from the last GetShortcuts call or property set and do
            // not query the monitor.
            return _shortcutValue1;
        }

        public ShortcutType GetShortcut2()
        {
            return _shortcutValue2;
        }

        public void SetContinuousInputSpeed(double adjustmentSpeed)
        {
            // The step is normalized here for logging and again inside GetContinuousInputInterval.
            // Because interval is volatile, a running repeat loop picks up the new delay when its
            // current wait ends.
            var speedStep = MCA02DialPreferenceStore.NormalizeAdjustmentSpeed(adjustmentSpeed);
            interval = GetContinuousInputInterval(speedStep);

            Log.Information("[DisplayWidgetCenter::OSDControlManager.SetContinuousInputSpeed] Dial speed set to {DialSpeed}; continuous interval set to {Interval}ms.", speedStep, interval);
        }

        public static int GetContinuousInputInterval(double adjustmentSpeed)
        {
            // Maps step 0 to 200 ms, 1 to 150, 2 to 100 and 3 to 50 between repeated commands, so
            // a higher step repeats faster. For example, at step 2 a held Up key sends on the
            // press, then at 400, 500 and 600 ms after it.
            return MCA02DialPreferenceStore.NormalizeAdjustmentSpeed(adjustmentSpeed) switch
            {
                0 => 200,
                1 => 150,
                2 => 100,
                3 => 50,
                _ => DefaultContinuousInputInterval,
            };
        }

        /// <summary>
        /// Get Shortcut Settings
        /// </summary>
        public void GetShortcuts()
        {
            uint value = 0;
            uint rawValue = 0;
            uint shortcut1 = 0;
            uint shortcut2 = 0;

            // Makes up to four reads: the first at once and each retry after the monitor's
            // Delay_Time. The loop stops at the first successful read, and decoding runs even if
            // none succeeded.
            for (int i = 0; i <= 3; i++)
            {
                if (i > 0) Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);

                if (vcpAPI.GetShortcuts(hMonitor, ref rawValue, ref value))
                    break;
            }

            // The slot codes sit in bits 8 to 15 and 0 to 7 of the first value returned. For
            // example, 0x0307 gives shortcut1 3 and shortcut2 7, which on the Gaming line decode
            // to Gaming_Brightness and Gaming_InputSelect.
            shortcut1 = (rawValue >> 8) & 0xFF;
            shortcut2 = rawValue & 0xFF;

            // Backing fields are set directly so the setters do not write the values straight back
            // to the monitor.
            _shortcutValue1 = GetShortcutTypeByValue(shortcut1);
            _shortcutValue2 = GetShortcutTypeByValue(shortcut2);
        }

        /// <summary>
        /// Holds off immediate rotation steps for a while after a successful one. The first step
        /// after a release waits 200 ms, and later steps wait 180 ms clockwise or 190 ms
        /// counterclockwise. A new one-shot timer is created each time, and its callback runs once
        /// on a thread-pool thread.
        /// </summary>
        private void ThrottleInput(bool isClockwise)
        {
            _isThrottled = true;
            int delay = 250;

            if (rotateRepeatCount >= 1)
            {
                delay = isClockwise ? 180 : 190;
                // Pinning the count at 2 before the increment keeps it at 3 from then on, so it
                // stays bounded however long the dial turns.
                rotateRepeatCount = 2;
            }
            else
            {
                delay = 200;
            }

            _throttleTimer = new Timer(ThrottleTimerCallback, null, delay, Timeout.Infinite);
            rotateRepeatCount++;
        }

        private void ThrottleTimerCallback(object state)
        {
            // Runs once when the delay elapses, releasing the throttle and disposing the timer
            // that fired it.
            _isThrottled = false;
            _throttleTimer?.Dispose();
            _throttleTimer = null;
        }

        private void StopThrottleTimer()
        {
            // Every release event calls this, so the next rotation starts fresh with the 200 ms
            // first-step delay.
            _throttleTimer?.Dispose();
            _throttleTimer = null;
            rotateRepeatCount = 0;
            _isThrottled = false;
        }

        /// <summary>
        /// Continuous Input
        /// </summary>
        private void SetContinuousKey(string key)
        {
            // Sends one repeat step for the key that owns the loop. The rotation keys map to the
            // same Up and Down operations as the five-way Up and Down keys, and an unlisted key
            // sends nothing.
            switch (key)
            {
                case "fivewayKeyUpPressed":
                    vcpAPI.SetEzOSD(hMonitor, VCPAPI.OSDOperate.Up);
                    SyncEzOSDToSameModelDevices(VCPAPI.OSDOperate.Up);
                    break;
                case "fivewayKeyDownPressed":
                    vcpAPI.SetEzOSD(hMonitor, VCPAPI.OSDOperate.Down);
                    SyncEzOSDToSameModelDevices(VCPAPI.OSDOperate.Down);
                    break;
                case "fivewayKeyLeftPressed":
                    vcpAPI.SetEzOSD(hMonitor, VCPAPI.OSDOperate.Left);
                    SyncEzOSDToSameModelDevices(VCPAPI.OSDOperate.Left);
                    break;
                case "fivewayKeyRightPressed":
                    vcpAPI.SetEzOSD(hMonitor, VCPAPI.OSDOperate.Right);
                    SyncEzOSDToSameModelDevices(VCPAPI.OSDOperate.Right);
                    break;
                case "clockwiseKeyTriggered":
                    vcpAPI.SetEzOSD(hMonitor, VCPAPI.OSDOperate.Up);
                    SyncEzOSDToSameModelDevices(VCPAPI.OSDOperate.Up);
                    break;
                case "counterclockwiseKeyTriggered":
                    vcpAPI.SetEzOSD(hMonitor, VCPAPI.OSDOperate.Down);
                    SyncEzOSDToSameModelDevices(VCPAPI.OSDOperate.Down);
                    break;
            }
        }

        /// <summary>
        /// Device Helper Dial Key Receive function
        /// </summary>
        private void DeviceHelper_DialKeyReceived(object sender, DialKeyEventArgs e)
        {
            // Up and Down presses send a step only when StartContinuousKeyProcess accepts the
            // press, so repeated press reports while the key is held do not each add a step. Left,
            // Right, Enter and the shortcut keys send one step per event and never repeat. Each
            // local command is followed by the same command to the sync targets.
            switch (e.KeyInfo)
            {
                // Up
                case "fivewayKeyUpPressed":
                    if (StartContinuousKeyProcess("fivewayKeyUpPressed"))
                    {
                        vcpAPI.SetEzOSD(hMonitor, VCPAPI.OSDOperate.Up);
                        SyncEzOSDToSameModelDevices(VCPAPI.OSDOperate.Up);
                    }
                    break;
                case "fivewayKeyUpReleased":
                case "fivewayKeyRightReleased":
                case "fivewayKeyDownReleased":
                case "fivewayKeyLeftReleased":
                case "rotateKeyReleased":
                    // Any release, including the rotation release, cancels whichever repeat is
                    // active and resets throttling, since only one repeat loop exists at a time.
                    StopContinuousKeyThread();
                    StopThrottleTimer();
                    break;
                // Down
                case "fivewayKeyDownPressed":
                    if (StartContinuousKeyProcess("fivewayKeyDownPressed"))
                    {
                        vcpAPI.SetEzOSD(hMonitor, VCPAPI.OSDOperate.Down);
                        SyncEzOSDToSameModelDevices(VCPAPI.OSDOperate.Down);
                    }
                    break;
                // Left
                case "fivewayKeyLeftPressed":
                    vcpAPI.SetEzOSD(hMonitor, VCPAPI.OSDOperate.Left);
                    SyncEzOSDToSameModelDevices(VCPAPI.OSDOperate.Left);
                    break;
                // Right
                case "fivewayKeyRightPressed":
                    vcpAPI.SetEzOSD(hMonitor, VCPAPI.OSDOperate.Right);
                    SyncEzOSDToSameModelDevices(VCPAPI.OSDOperate.Right);
                    break;
                // Enter
                case "fivewayKeyEnterPressed":
                    vcpAPI.SetEzOSD(hMonitor, VCPAPI.OSDOperate.Enter);
                    SyncEzOSDToSameModelDevices(VCPAPI.OSDOperate.Enter);
                    break;
                // Shortcut 5
                case "osdKeySet5Pressed":
                    // Shortcut 5 is received but sends nothing.
                    break;
                // Shortcut 6
                case "osdKeySet6Pressed":
                    vcpAPI.SetEzOSD(hMonitor, VCPAPI.OSDOperate.InputSelect);
                    SyncEzOSDToSameModelDevices(VCPAPI.OSDOperate.InputSelect);
                    break;
                // Shortcut 7
                case "osdKeySet7Pressed":
                    // Key 7 sends Shortcut2 and key 8 sends Shortcut1.
                    vcpAPI.SetEzOSD(hMonitor, VCPAPI.OSDOperate.Shortcut2);
                    SyncEzOSDToSameModelDevices(VCPAPI.OSDOperate.Shortcut2);
                    break;
                // Shortcut 8
                case "osdKeySet8Pressed":
                    vcpAPI.SetEzOSD(hMonitor, VCPAPI.OSDOperate.Shortcut1);
                    SyncEzOSDToSameModelDevices(VCPAPI.OSDOperate.Shortcut1);
                    break;
                // Shortcut 9
                case "osdKeySet9Pressed":
                    vcpAPI.SetEzOSD(hMonitor, VCPAPI.OSDOperate.Close);
                    SyncEzOSDToSameModelDevices(VCPAPI.OSDOperate.Close);
                    break;
                // Clockwise
                case "clockwiseKeyTriggered":
                    // A step is sent only when no throttle is pending. The sync goes out whatever
                    // the local result, but the throttle starts only if the local send succeeded,
                    // so after a failure the next rotation event is tried at once.
                    if (!_isThrottled)
                    {
                        bool ok = vcpAPI.SetEzOSD(hMonitor, VCPAPI.OSDOperate.Up);
                        SyncEzOSDToSameModelDevices(VCPAPI.OSDOperate.Up);
                        if (ok)
                        {
                            ThrottleInput(true);
                        }
                    }

                    // Rotation also arms the repeat loop. A further event in the same direction is
                    // ignored while that loop is live, and its return value is not used here.
                    StartContinuousKeyProcess("clockwiseKeyTriggered");
                    break;
                // Counterclockwise
                case "counterclockwiseKeyTriggered":
                    if (!_isThrottled)
                    {
                        bool ok = vcpAPI.SetEzOSD(hMonitor, VCPAPI.OSDOperate.Down);
                        SyncEzOSDToSameModelDevices(VCPAPI.OSDOperate.Down);
                        if (ok)
                        {
                            ThrottleInput(false);
                        }
                    }

                    // Turning the other way replaces a clockwise loop, because a different key
                    // cancels the active source.
                    StartContinuousKeyProcess("counterclockwiseKeyTriggered");
                    break;
            }
        }

        private bool StartContinuousKeyProcess(string key)
        {
            CancellationTokenSource tokenSource;

            // Swapping the source and the key under continuousKeyLock, the lock
            // StopContinuousKeyThread also takes, keeps the pair consistent. The task is started
            // outside the lock with the captured token.
            lock (continuousKeyLock)
            {
                if (!string.IsNullOrEmpty(activeContinuousKey) &&
                    activeContinuousKey == key &&
                    _cts != null &&
                    !_cts.IsCancellationRequested)
                {
                    // A live loop for the same key means this press report is a repeat, so nothing
                    // is started and the caller skips its immediate step.
                    return false;
                }

                _cts?.Cancel();
                _cts = new CancellationTokenSource();
                activeContinuousKey = key;
                tokenSource = _cts;
            }
            
            // Not awaited: the call runs until its first await and then returns, so the handler
            // sends its immediate step without waiting out the 400 ms delay.
            CheckIsCancelAndStartContinuousKey(key, tokenSource.Token);
            Log.Information("[DisplayWidgetCenter::OSDControlManager.StartContinuousKeyProcess] Waiting 400ms before continuous input for {Key}; interval is {Interval}ms.", key, interval);
            return true;
        }

        private async Task CheckIsCancelAndStartContinuousKey(string key, CancellationToken token)
        {
            // The 400 ms wait lets a short press give only the immediate step. A release within
            // that time cancels the token, and Task.Delay then throws TaskCanceledException, which
            // is swallowed below, like the one thrown when a running loop is cancelled mid-wait.
            int delay = 400;

            try
            {
                if (!token.IsCancellationRequested)
                {
                    await Task.Delay(delay, token);
                    if (!token.IsCancellationRequested)
                    {
                        Log.Information("[DisplayWidgetCenter::OSDControlManager.CheckIsCancelAndStartContinuousKey] Continuous input started for {Key}; interval is {Interval}ms.", key, interval);
                        await StartContinuousKeyThread(key, token);
                    }
                }
            }
            catch (TaskCanceledException) { }
        }

        private async Task StartContinuousKeyThread(string key, CancellationToken token)
        {
            // Sends a step, then waits interval, reading the volatile field on each pass so a
            // speed change applies at the next wait. The loop ends only through cancellation,
            // either at the check on top or by the exception from Task.Delay.
            while (!token.IsCancellationRequested)
            {
                SetContinuousKey(key);
                await Task.Delay(interval, token);
            }
        }

        private void StopContinuousKeyThread()
        {
            // Cancels and drops the current source and clears the key, so the next press of any
            // key is accepted by StartContinuousKeyProcess.
            lock (continuousKeyLock)
            {
                _cts?.Cancel();
                _cts = null;
                activeContinuousKey = string.Empty;
                Log.Information("[DisplayWidgetCenter::OSDControlManager.StopContinuousKeyThread] Continuous input stopped.");
            }
        }

        /// <summary>
        /// Send command function when dial vibration value is changed
        /// </summary>
        private void VibrationValueChanged()
        {
            // Called from the VibrationValue setter only when the value changed.
            _briveriaDialHelper.ChangeVibrationType(VibrationValue);
        }

        /// <summary>
        /// Send command function when dial type is changed
        /// </summary>
        private void DialValueChanged()
        {
            // Calibration and None are stored in the property but send nothing to the dial.
            switch (DialValue)
            {
                case DialType.Microsoft_Radial:
                    _briveriaDialHelper.ChangeDialType(DialType.Microsoft_Radial);
                    break;
                case DialType.BRIVERIA_Radial:
                    _briveriaDialHelper.ChangeDialType(DialType.BRIVERIA_Radial);
                    break;
                case DialType.CaliContrO:
                    _briveriaDialHelper.ChangeDialType(DialType.CaliContrO);
                    break;
            }
        }

        /// <summary>
        /// Send command function when dial shortcut value is changed
        /// </summary>
        private void ShortcutValueChanged()
        {
            uint nowValue = 0;
            uint rawValue = 0;
            // Both slots are always sent together, so changing one property rewrites the other
            // from its cached value.
            uint shortcutValue1 = GetShortcutValueByType(_shortcutValue1);
            uint shortcutValue2 = GetShortcutValueByType(_shortcutValue2);
            // Shift binds tighter than |, so this is (slot1 << 8) | slot2. For example,
            // ProArt_Brightness and ProArt_Volume give 3 << 8 | 11 = 0x030B, the same layout
            // GetShortcuts decodes.
            uint sendValue = shortcutValue1 << 8 | shortcutValue2;

            vcpAPI.SetShortcuts(hMonitor, sendValue);
            // Waits before the read-back, which then makes up to four reads with Delay_Time
            // between retries. All of these sleeps block the thread that set the property.
            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);

            for (int i = 0; i <= 3; i++)
            {
                if (i > 0) Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);

                if (vcpAPI.GetShortcuts(hMonitor, ref nowValue, ref rawValue))
                    break;
            }

            // If the read-back differs from what was sent, the value is written once more after
            // 500 ms, and that second write is not checked.
            if (sendValue != nowValue)
            {
                Thread.Sleep(500);
                vcpAPI.SetShortcuts(hMonitor, sendValue);
            }
        }

        /// <summary>
        /// GetShortcutValueByType Function
        /// </summary>
        private UInt32 GetShortcutValueByType(ShortcutType type)
        {
            UInt32 value = 0;

            // For every listed member, the slot code equals the enum value's last two digits, and
            // NoSet or any unlisted value gives 0. Several product lines share each code, so the
            // reverse mapping needs CurrentProductLine.
            switch (type)
            {
                case ShortcutType.NoSet:
                    value = 0;
                    break;
                case ShortcutType.ProArt_UserMode1:
                case ShortcutType.Gaming_GamePlus:
                case ShortcutType.MainStream_QuickFit:
                case ShortcutType.Portable_AutoRotate:
                    value = 1;
                    break;
                case ShortcutType.ProArt_UserMode2:
                case ShortcutType.Gaming_GameVisual:
                case ShortcutType.MainStream_Splendid:
                case ShortcutType.Portable_Splendid:
                    value = 2;
                    break;
                case ShortcutType.ProArt_Brightness:
                case ShortcutType.Gaming_Brightness:
                case ShortcutType.MainStream_Brightness:
                case ShortcutType.Portable_Brightness:
                    value = 3;
                    break;
                case ShortcutType.ProArt_PowerSaving:
                case ShortcutType.Gaming_Mute:
                case ShortcutType.MainStream_PowerSaving:
                    value = 4;
                    break;
                case ShortcutType.ProArt_MotionSync:
                case ShortcutType.Gaming_ShadowBoost:
                case ShortcutType.MainStream_RestReminder:
                case ShortcutType.Portable_DisplaySettings:
                    value = 5;
                    break;
                case ShortcutType.ProArt_Contrast:
                case ShortcutType.Gaming_Contrast:
                case ShortcutType.MainStream_Contrast:
                case ShortcutType.Portable_Contrast:
                    value = 6;
                    break;
                case ShortcutType.ProArt_InputSelect:
                case ShortcutType.Gaming_InputSelect:
                case ShortcutType.MainStream_InputSelect:
                case ShortcutType.Portable_InputSelect:
                    value = 7;
                    break;
                case ShortcutType.ProArt_HDR:
                case ShortcutType.Gaming_HDR:
                    value = 8;
                    break;
                case ShortcutType.ProArt_BlueLightFilter:
                case ShortcutType.Gaming_BlueLightFilter:
                case ShortcutType.MainStream_BlueLightFilter:
                case ShortcutType.Portable_BlueLightFilter:
                    value = 9;
                    break;
                case ShortcutType.ProArt_ColorTemp:
                case ShortcutType.Gaming_ColorTemp:
                case ShortcutType.MainStream_ColorTemp:
                case ShortcutType.Portable_ColorTemp:
                    value = 10;
                    break;
                case ShortcutType.ProArt_Volume:
                case ShortcutType.Gaming_Volume:
                case ShortcutType.MainStream_Volume:
                case ShortcutType.Portable_Volume:
                    value = 11;
                    break;
                case ShortcutType.ProArt_Preset:
                case ShortcutType.Gaming_KVM:
                case ShortcutType.MainStream_ColorAugmentation:
                    value = 12;
                    break;
                case ShortcutType.Gaming_SmartKVM:
                    value = 13;
                    break;
                case ShortcutType.ProArt_PIP:
                case ShortcutType.Gaming_FrameRateBoost:
                    value = 14;
                    break;
                case ShortcutType.Gaming_PixelCleaning:
                    value = 15;
                    break;
                // Shares code 15 with Gaming_PixelCleaning, and GetShortcutTypeByValue tells them
                // apart by product line.
                case ShortcutType.ProArt_UserMode3:
                    value = 15;
                    break;
                case ShortcutType.Gaming_CustomizedSettings1:
                    value = 16;
                    break;
                case ShortcutType.Gaming_CustomizedSettings2:
                    value = 17;
                    break;
                default:
                    value = 0;
                    break;
            }

            return value;
        }

        /// <summary>
        /// GetShortcutTypeByValue Function
        /// </summary>
        private ShortcutType GetShortcutTypeByValue(UInt32 value)
        {
            ShortcutType type = ShortcutType.NoSet;

            // Decodes a slot code for the current product line, falling back to NoSet when that
            // line has no member for the code. Examples are 4 or 12 on Portable, 8, 14 or 15 on
            // MainStream or Portable, and 13, 16 or 17 outside Gaming. Any code above 17, and
            // every code while CurrentProductLine is not one of the four named lines, also gives
            // NoSet.
            switch (value)
            {
                case 0:
                    type = ShortcutType.NoSet;
                    break;
                case 1:
                    if (CurrentProductLine == ProductLine.Gaming)
                        type = ShortcutType.Gaming_GamePlus;
                    else if (CurrentProductLine == ProductLine.ProArt)
                        type = ShortcutType.ProArt_UserMode1;
                    else if (CurrentProductLine == ProductLine.MainStream)
                        type = ShortcutType.MainStream_QuickFit;
                    else if (CurrentProductLine == ProductLine.Portable)
                        type = ShortcutType.Portable_AutoRotate;
                    break;
                case 2:
                    if (CurrentProductLine == ProductLine.Gaming)
                        type = ShortcutType.Gaming_GameVisual;
                    else if (CurrentProductLine == ProductLine.ProArt)
                        type = ShortcutType.ProArt_UserMode2;
                    else if (CurrentProductLine == ProductLine.MainStream)
                        type = ShortcutType.MainStream_Splendid;
                    else if (CurrentProductLine == ProductLine.Portable)
                        type = ShortcutType.Portable_Splendid;
                    break;
                case 3:
                    if (CurrentProductLine == ProductLine.Gaming)
                        type = ShortcutType.Gaming_Brightness;
                    else if (CurrentProductLine == ProductLine.ProArt)
                        type = ShortcutType.ProArt_Brightness;
                    else if (CurrentProductLine == ProductLine.MainStream)
                        type = ShortcutType.MainStream_Brightness;
                    else if (CurrentProductLine == ProductLine.Portable)
                        type = ShortcutType.Portable_Brightness;
                    break;
                case 4:
                    if (CurrentProductLine == ProductLine.Gaming)
                        type = ShortcutType.Gaming_Mute;
                    else if (CurrentProductLine == ProductLine.ProArt)
                        type = ShortcutType.ProArt_PowerSaving;
                    else if (CurrentProductLine == ProductLine.MainStream)
                        type = ShortcutType.MainStream_PowerSaving;
                    break;
                case 5:
                    if (CurrentProductLine == ProductLine.Gaming)
                        type = ShortcutType.Gaming_ShadowBoost;
                    else if (CurrentProductLine == ProductLine.ProArt)
                        type = ShortcutType.ProArt_MotionSync;
                    else if (CurrentProductLine == ProductLine.MainStream)
                        type = ShortcutType.MainStream_RestReminder;
                    else if (CurrentProductLine == ProductLine.Portable)
                        type = ShortcutType.Portable_DisplaySettings;
                    break;
                case 6:
                    if (CurrentProductLine == ProductLine.Gaming)
                        type = ShortcutType.Gaming_Contrast;
                    else if (CurrentProductLine == ProductLine.ProArt)
                        type = ShortcutType.ProArt_Contrast;
                    else if (CurrentProductLine == ProductLine.MainStream)
                        type = ShortcutType.MainStream_Contrast;
                    else if (CurrentProductLine == ProductLine.Portable)
                        type = ShortcutType.Portable_Contrast;
                    break;
                case 7:
                    if (CurrentProductLine == ProductLine.Gaming)
                        type = ShortcutType.Gaming_InputSelect;
                    else if (CurrentProductLine == ProductLine.ProArt)
                        type = ShortcutType.ProArt_InputSelect;
                    else if (CurrentProductLine == ProductLine.MainStream)
                        type = ShortcutType.MainStream_InputSelect;
                    else if (CurrentProductLine == ProductLine.Portable)
                        type = ShortcutType.Portable_InputSelect;
                    break;
                case 8:
                    if (CurrentProductLine == ProductLine.Gaming)
                        type = ShortcutType.Gaming_HDR;
                    else if (CurrentProductLine == ProductLine.ProArt)
                        type = ShortcutType.ProArt_HDR;
                    break;
                case 9:
                    if (CurrentProductLine == ProductLine.Gaming)
                        type = ShortcutType.Gaming_BlueLightFilter;
                    else if (CurrentProductLine == ProductLine.ProArt)
                        type = ShortcutType.ProArt_BlueLightFilter;
                    else if (CurrentProductLine == ProductLine.MainStream)
                        type = ShortcutType.MainStream_BlueLightFilter;
                    else if (CurrentProductLine == ProductLine.Portable)
                        type = ShortcutType.Portable_BlueLightFilter;
                    break;
                case 10:
                    if (CurrentProductLine == ProductLine.Gaming)
                        type = ShortcutType.Gaming_ColorTemp;
                    else if (CurrentProductLine == ProductLine.ProArt)
                        type = ShortcutType.ProArt_ColorTemp;
                    else if (CurrentProductLine == ProductLine.MainStream)
                        type = ShortcutType.MainStream_ColorTemp;
                    else if (CurrentProductLine == ProductLine.Portable)
                        type = ShortcutType.Portable_ColorTemp;
                    break;
                case 11:
                    if (CurrentProductLine == ProductLine.Gaming)
                        type = ShortcutType.Gaming_Volume;
                    else if (CurrentProductLine == ProductLine.ProArt)
                        type = ShortcutType.ProArt_Volume;
                    else if (CurrentProductLine == ProductLine.MainStream)
                        type = ShortcutType.MainStream_Volume;
                    else if (CurrentProductLine == ProductLine.Portable)
                        type = ShortcutType.Portable_Volume;
                    break;
                case 12:
                    if (CurrentProductLine == ProductLine.Gaming)
                        type = ShortcutType.Gaming_KVM;
                    else if (CurrentProductLine == ProductLine.ProArt)
                        type = ShortcutType.ProArt_Preset;
                    else if (CurrentProductLine == ProductLine.MainStream)
                        type = ShortcutType.MainStream_ColorAugmentation;
                    break;
                case 13:
                    if (CurrentProductLine == ProductLine.Gaming)
                        type = ShortcutType.Gaming_SmartKVM;
                    break;
                case 14:
                    if (CurrentProductLine == ProductLine.Gaming) 
                        type = ShortcutType.Gaming_FrameRateBoost;
                    else if (CurrentProductLine == ProductLine.ProArt) 
                        type = ShortcutType.ProArt_PIP;
                    break;
                case 15:
                    if (CurrentProductLine == ProductLine.Gaming) 
                        type = ShortcutType.Gaming_PixelCleaning;
                    else if (CurrentProductLine == ProductLine.ProArt) 
                        type = ShortcutType.ProArt_UserMode3;
                    break;
                case 16:
                    if (CurrentProductLine == ProductLine.Gaming) 
                        type = ShortcutType.Gaming_CustomizedSettings1;
                    break;
                case 17:
                    if (CurrentProductLine == ProductLine.Gaming) 
                        type = ShortcutType.Gaming_CustomizedSettings2;
                    break;
                default:
                    type = ShortcutType.NoSet;
                    break;
            }

            return type;
        }

        /// <summary>
        /// Set Monitor control mode to PC
        /// </summary>
        private bool SetDialControlModeToPC(IntPtr ptr)
        {
            bool success = false;
            // Sends the control mode to the handle passed in, not to hMonitor.
            vcpAPI.SetCaliCtrlOControlMode(ptr, 0x101);
            return success;
        }

    }
}
