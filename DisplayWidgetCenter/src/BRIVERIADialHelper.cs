/*
 * Drives one HID dial through a lazily created singleton. InitialHIDDevice enumerates HID devices,
 * opens the first match, sets the sideband level to 0 if it reads 1, and caches the dial's ID,
 * firmware, mode and vibration in statics and HIDDeviceVariables. Input flows through an
 * asynchronous ReadReport loop: OnReport hands each report to ProcessReport, which turns bitmasks
 * into pressed and released flags and raises DialKeyReceived with one key name. Configuration uses
 * feature-report exchanges: a SET or GET command is written, then a reply is read back after a
 * delay. Those exchanges run with the input read stopped and the handle reopened, so callers
 * bracket them with PauseMonitoring and StartMonitoring, and the shared _lock serializes init,
 * disconnect and mode changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HidLibrary;
using System.Threading;
using Serilog;
using static DisplayWidgetCenter.OSDControlManager;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Reached only through Instance; the private constructor does no I/O, so nothing touches the
    /// device until InitialHIDDevice is called.
    /// </summary>
    public class BRIVERIADialHelper
    {
        private const int MicrosoftUsagePage = 1;
        private const int MicrosoftUsage = 14;
        /// <summary>
        /// Input report IDs per mode; CheckSetDialType sets curReport_ID from these, and only
        /// CaliContrOReport_ID reports are decoded by ProcessReport.
        /// </summary>
        private const int MicrosoftReport_ID = 1;
        /// <summary>
        /// Matched together with BRIVERIAUsage in ListHidDevices, against the device's usage page
        /// cast to ushort.
        /// </summary>
        private const int BRIVERIAUsagePage = 65472;
        private const int BRIVERIAUsage = 14;
        private const int BRIVERIAReport_ID = 10;
        private const int CaliContrOReport_ID = 11;
        /// <summary>
        /// Report ID placed first in every feature command and used for every feature read,
        /// whatever the current mode.
        /// </summary>
        private const int REPORT_ID = 10;
        /// <summary>
        /// Command byte, second in a feature command: SET writes a value, GET asks for a reply that
        /// GetFeature then reads.
        /// </summary>
        private const int CMD_RADIAL_HIDCMD_CONFIG_SET = 0xC0;
        private const int CMD_RADIAL_HIDCMD_CONFIG_GET = 0xC1;
        /// <summary>
        /// Subcommand bytes, third in a feature command, selecting which setting is read or
        /// written.
        /// </summary>
        private const int SUBCMD_RADIAL_HIDCONFIG_ID = 0x01;
        private const int SUBCMD_RADIAL_HIDCONFIG_FWVERSION = 0x02;
        private const int SUBCMD_RADIAL_HIDCONFIG_RADIAL_INTERFACE = 0x03;
        private const int SUBCMD_RADIAL_HIDCONFIG_SIDEBAND_SETTING = 0x04;
        private const int SUBCMD_RADIAL_HIDCONFIG_VIBRATION_SETTING = 0x05;
        private const int CSMCA02_HID_CMD_CALIBRATEDXYZ = 0x06;

        /// <summary>
        /// Values 1 to 3 match the interface byte exchanged with the dial by SetControlInterface
        /// and GetControlInterface; None marks an unknown mode.
        /// </summary>
        public enum DialInterface
        {
            Microsoft_Radial = 1,
            BRIVERIA_Radial = 2,
            CaliContrO = 3,
            Calibration = 4,
            None = 99
        }

        private static BRIVERIADialHelper _instance;
        private static readonly object _lock = new object();
        /// <summary>
        /// Backing field for IsConnected; change it through the property so HIDConnectReceived
        /// fires.
        /// </summary>
        private bool _isconnected = false;
        /// <summary>
        /// True while the ReadReport loop should keep running; OnReport checks it before and after
        /// each report before queuing another read.
        /// </summary>
        private bool _isMonitoring = false;
        /// <summary>
        /// Set only after ListHidDevices found and opened a device; gates ChangeDialType and
        /// DisconnectHIDDevice.
        /// </summary>
        private bool isInitialized = false;
        /// <summary>
        /// Set by ListHidDevices and cleared by DisconnectDevice; while null, monitoring and
        /// feature reads and writes do nothing.
        /// </summary>
        private HidDevice _device;
        private CancellationTokenSource _cancellationTokenSource = null;
        /// <summary>
        /// Pressed and released pairs for the five-way keys, bits 0x01 to 0x10 of data[0];
        /// CheckKeyState never leaves both flags of a pair true, and SendKeyEvent reads them.
        /// </summary>
        private bool fivewayKeyEnterPressed = false;
        private bool fivewayKeyUpPressed = false;
        private bool fivewayKeyRightPressed = false;
        private bool fivewayKeyDownPressed = false;
        private bool fivewayKeyLeftPressed = false;
        private bool fivewayKeyEnterRelease = false;
        private bool fivewayKeyUpRelease = false;
        private bool fivewayKeyRightRelease = false;
        private bool fivewayKeyDownRelease = false;
        private bool fivewayKeyLeftRelease = false;
        /// <summary>
        /// Same pairs for the OSD keys, decoded from bits 0x01 to 0x10 of data[3].
        /// </summary>
        private bool osdKeySet5Pressed = false;
        private bool osdKeySet6Pressed = false;
        private bool osdKeySet7Pressed = false;
        private bool osdKeySet8Pressed = false;
        private bool osdKeySet9Pressed = false;
        private bool osdKeySet5Release = false;
        private bool osdKeySet6Release = false;
        private bool osdKeySet7Release = false;
        private bool osdKeySet8Release = false;
        private bool osdKeySet9Release = false;
        /// <summary>
        /// Rotation state from data[1] and data[2]; rotateKeyRelease turns true on the first idle
        /// report after a step in either direction.
        /// </summary>
        private bool clockwiseKeyTriggered = false;
        private bool counterclockwiseKeyTriggered = false;
        private bool rotateKeyRelease = false;

        /// <summary>
        /// Reset to false at the start of each enumeration and set true only after the dial's info
        /// has been read.
        /// </summary>
        public static bool IsHIDDeviceExist = false;
        /// <summary>
        /// Filled by GetDialInfo; DialUuid is space-separated hex, and empty when a read fails.
        /// </summary>
        public static string DialUuid = string.Empty;
        public static string DialFW = string.Empty;
        /// <summary>
        /// Also overwritten by SetControlInterface and SetVibration with the value written, without
        /// reading the device back.
        /// </summary>
        public static int DialMode = 0;
        public static int VibrationStatus = 0;

        /// <summary>
        /// Lazily creates the single instance under _lock, so concurrent first calls receive the
        /// same object.
        /// </summary>
        public static BRIVERIADialHelper Instance
        {
            get
            {
                // The same _lock also serializes initialization, disconnect,
                // StartMonitoringHIDDevice and ChangeDialType.
                lock (_lock)
                {
                    if (_instance == null)
                    {
                        _instance = new BRIVERIADialHelper();
                    }
                    return _instance;
                }
            }
        }

        public delegate void DialKeyEventHandler(object sender, DialKeyEventArgs e);
        /// <summary>
        /// Raised once per decoded CaliContrO report from the read callback; KeyInfo is an empty
        /// string when no key flag is set.
        /// </summary>
        public event DialKeyEventHandler DialKeyReceived;

        protected virtual void OnDialKeyReceived(DialKeyEventArgs e)
        {
            DialKeyReceived?.Invoke(this, e);
        }

        /// <summary>
        /// Raised only when IsConnected actually changes value.
        /// </summary>
        public event HIDConnectEventHandler HIDConnectReceived;

        protected virtual void OnHIDConnectReceived(HIDConnectEventArgs e)
        {
            HIDConnectReceived?.Invoke(this, e);
        }

        public bool IsConnected
        {
            get { return _isconnected; }
            // Setting the current value again raises nothing; ListHidDevices sets true and
            // DisconnectDevice sets false.
            set
            {
                if (_isconnected != value)
                {
                    _isconnected = value;
                    OnHIDConnectReceived(new HIDConnectEventArgs(_isconnected));
                }
            }
        }
        /// <summary>
        /// Report ID of the current mode; ProcessReport also overwrites it with any nonzero
        /// incoming report ID.
        /// </summary>
        private byte curReport_ID = CaliContrOReport_ID;
        /// <summary>
        /// Starts as CaliContrO and is only ever assigned one of the three radial values, so
        /// GetCurrentDialType answers from it.
        /// </summary>
        private BRIVERIADialHelper.DialInterface currentDialType = BRIVERIADialHelper.DialInterface.CaliContrO;
        /// <summary>
        /// Starts as None so the first ChangeDialType always writes the mode to the dial, even if
        /// the dial already uses it.
        /// </summary>
        private BRIVERIADialHelper.DialInterface previousDialType = BRIVERIADialHelper.DialInterface.None;
        /// <summary>
        /// Private so Instance is the only way to create the object.
        /// </summary>
        private BRIVERIADialHelper()
        {
        }

        #region Public methods

        /// <summary>
        /// Double-checked: the unlocked test skips the lock once initialized, and the locked test
        /// stops a second thread from enumerating again. A failed enumeration leaves isInitialized
        /// false, so a later call retries.
        /// </summary>
        public void InitialHIDDevice()
        {
            if (isInitialized)
                return;
            lock (_lock)
            {
                if (isInitialized)
                    return;
                if (ListHidDevices())
                {
                    isInitialized = true;
                }
            }
        }

        /// <summary>
        /// Same double-checked pattern; does nothing before a successful InitialHIDDevice, and
        /// afterwards lets InitialHIDDevice enumerate again.
        /// </summary>
        public void DisconnectHIDDevice()
        {
            if (!isInitialized)
                return;
            lock (_lock)
            {
                if (!isInitialized)
                    return;
                DisconnectDevice();
                isInitialized = false;
            }
        }

        /// <summary>
        /// Starts the input read loop under _lock unless one is already marked as running.
        /// </summary>
        public void StartMonitoringHIDDevice()
        {
            if (_isMonitoring)
                return;

            lock (_lock)
            {
                if (_isMonitoring)
                    return;
                StartMonitoring();
            }
        }


        /// <summary>
        /// Returns the cached mode; only when the cache is None does it pause monitoring, query the
        /// dial and restart reading. Any exception is logged and yields DialType.None.
        /// </summary>
        public DialType GetCurrentDialType()
        {
            try
            {
                // A known cached type is returned without touching the device. The cast relies on
                // DialType using the same numbers as DialInterface.
                if (currentDialType != DialInterface.None)
                {
                    return (DialType)currentDialType;
                }
                // The GET exchange needs the reopened handle with no input read pending.
                PauseMonitoring();
                int type = GetControlInterface();

                DialType dialType = OSDControlManager.DialType.None;

                // Any value other than 1 to 4, including 0 from a failed read, yields
                // DialType.None.
                switch (type)
                {
                    case 1:
                        dialType = OSDControlManager.DialType.Microsoft_Radial;
                        break;
                    case 2:
                        dialType = OSDControlManager.DialType.BRIVERIA_Radial;
                        break;
                    case 3:
                        dialType = OSDControlManager.DialType.CaliContrO;
                        break;
                    case 4:
                        dialType = OSDControlManager.DialType.Calibration;
                        break;
                }
                // Restarted whether or not monitoring was running before this call.
                StartMonitoring();
                return dialType;
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::GetCurrentDialType] Error: " + ex.ToString());
                return DialType.None;
            }
        }

        /// <summary>
        /// Maps the requested type onto currentDialType and writes to the dial only when that
        /// differs from the last mode written. Example: two calls with BRIVERIA_Radial send one
        /// command; a following CaliContrO sends a second.
        /// </summary>
        public void ChangeDialType(DialType dialInterface)
        {
            try
            {
                if (!isInitialized)
                    return;
                lock (_lock)
                {
                    if (!isInitialized)
                        return;
                    // Calibration and None have no case, so currentDialType keeps its old value
                    // and no command is sent for them.
                    switch (dialInterface)
                    {
                        case DialType.Microsoft_Radial:
                            currentDialType = DialInterface.Microsoft_Radial;
                            break;
                        case DialType.BRIVERIA_Radial:
                            currentDialType = DialInterface.BRIVERIA_Radial;
                            break;
                        case DialType.CaliContrO:
                            currentDialType = DialInterface.CaliContrO;
                            break;
                    }
                    // Comparing with previousDialType, not the device, keeps repeated requests
                    // from closing and reopening the handle.
                    if (previousDialType != currentDialType)
                    {
                        previousDialType = currentDialType;
                        CheckSetDialType(currentDialType);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::ChangeDialType] Error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Writes the mode's interface number, switches the input report ID expected, and restarts
        /// monitoring even after an exception so input keeps flowing.
        /// </summary>
        private void CheckSetDialType(DialInterface curType)
        {
            try
            {
                Log.Information("[DisplayWidgetCenter::CheckSetDialType] Dial type changed to: " + curType.ToString());
                PauseMonitoring();
                switch (curType)
                {
                    case DialInterface.Microsoft_Radial:
                        SetControlInterface(1);
                        curReport_ID = MicrosoftReport_ID;
                        break;
                    case DialInterface.BRIVERIA_Radial:
                        SetControlInterface(2);
                        curReport_ID = BRIVERIAReport_ID;
                        break;
                    case DialInterface.CaliContrO:
                        SetControlInterface(3);
                        curReport_ID = CaliContrOReport_ID;
                        break;
                }
                StartMonitoring();
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::CheckSetDialType] Error: " + ex.ToString());
                StartMonitoring();
            }
        }

        /// <summary>
        /// Unlike the mode methods, this restarts the read loop only if it was running and does not
        /// check isInitialized; with no device nothing is written, but VibrationStatus still
        /// changes.
        /// </summary>
        public void ChangeVibrationType(bool isEnable)
        {
            lock (_lock)
            {
                // The feature write needs the handle reopened with no input read pending.
                bool wasMonitoring = _isMonitoring;
                PauseMonitoring();
                SetVibration(isEnable);
                if (wasMonitoring)
                {
                    StartMonitoring();
                }
            }
        }

        /// <summary>
        /// Returns the value cached by GetDialInfo or the last SetVibration, not a fresh read.
        /// </summary>
        public int GetCurrentVibrationStatus()
        {
            return VibrationStatus;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Scans every HID device and takes the first whose vendor ID, product ID, usage page and
        /// usage match either the vendor dial interface or the pair logged as the Calibration
        /// device; then opens it and reads its setup before reporting it connected. Returns false
        /// when nothing matches or any step throws.
        /// </summary>
        private bool ListHidDevices()
        {
            try
            {
                // Cleared first so a failed scan leaves it false.
                IsHIDDeviceExist = false;
                List<HidDevice> list = HidDevices.Enumerate().ToList();
                Log.Information("[DisplayWidgetCenter::ListHidDevices] -----------------------Enum HID Device-----------------------");
                foreach (HidDevice device in list)
                {
                    // The loop stops at the first device meeting either test, in enumeration
                    // order.
                    if (device.Attributes.VendorId == 0xB05 && device.Attributes.ProductId == 0x1CE0 && (ushort)device.Capabilities.UsagePage == BRIVERIAUsagePage && device.Capabilities.Usage == BRIVERIAUsage)
                    {
                        Log.Information("[DisplayWidgetCenter::ListHidDevices] Found BRIVERIA HID Dial device: " + device.DevicePath.ToString());
                        _device = device;
                        break;
                    }
                    if (device.Attributes.VendorId == 0xB05 && device.Attributes.ProductId == 0x1CE0 && (ushort)device.Capabilities.UsagePage == 0xff00 && device.Capabilities.Usage == 0x0001)
                    {
                        Log.Information("[DisplayWidgetCenter::ListHidDevices] Found Calibration Dial device: " + device.DevicePath.ToString());
                        _device = device;
                        break;
                    }
                }
                // Check if the device was found
                if (_device == null)
                {
                    Log.Information("[DisplayWidgetCenter::ListHidDevices] No matching HID device found!");
                    return false;
                }

                Log.Information("[DisplayWidgetCenter::ListHidDevices] Device opened successfully!");
                // Feature exchanges below need the open handle; the 500 ms pause comes before the
                // first of them.
                _device.OpenDevice();
                Thread.Sleep(500);

                // A sideband level read back as 1 is switched to 0 before the info read.
                GetSetSidebandLevelToPC();
                // Monitoring has not started yet, so no input read competes with these feature
                // exchanges.
                GetDialInfo();
                // The model name is fixed, whichever of the two matched interfaces was opened.
                HIDDeviceVariables.ModelName = "CaliContrO MCA02";
                HIDDeviceVariables.SerialNumber = DialUuid;
                HIDDeviceVariables.FWVersion = DialFW;
                HIDDeviceVariables.Mode = DialMode.ToString();
                IsHIDDeviceExist = true;
                // Raises HIDConnectReceived(true) if it was false. Monitoring is not started here;
                // StartMonitoringHIDDevice has to be called separately.
                IsConnected = true;

                return true;
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::ListHidDevices] Error: " + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Stops the read loop, closes and drops the handle, and raises HIDConnectReceived(false);
        /// does nothing if no device is held.
        /// </summary>
        private void DisconnectDevice()
        {
            try
            {
                if (_device != null)
                {
                    StopMonitoring();
                    _device.CloseDevice();
                    _device = null;
                    IsConnected = false;
                    IsHIDDeviceExist = false;
                    Log.Information("[DisplayWidgetCenter::DisconnectDevice] Device disconnected.");
                }
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::DisconnectDevice] Error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Reopens a closed handle, then queues the first asynchronous ReadReport, and OnReport
        /// requeues one after each report. A failed reopen returns with _isMonitoring still false.
        /// </summary>
        private void StartMonitoring()
        {
            try
            {
                if (_device == null)
                {
                    return;
                }

                if (!_device.IsOpen)
                {
                    try
                    {
                        _device.OpenDevice();
                        Log.Information("[DisplayWidgetCenter::StartMonitoring] Device re-opened.");
                    }
                    catch (Exception ex)
                    {
                        Log.Error("[DisplayWidgetCenter::StartMonitoring] Error: " + ex.ToString());
                        return;
                    }
                }
                if (_isMonitoring)
                {
                    Log.Information("[DisplayWidgetCenter::StartMonitoring] Already monitoring.");
                    return;
                }
                // Set before ReadReport so OnReport accepts the first report.
                _isMonitoring = true;
                _device.ReadReport(OnReport);
                Log.Information("[DisplayWidgetCenter::StartMonitoring] Monitoring started.");
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::StartMonitoring] Error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Clears _isMonitoring so OnReport stops requeuing reads, closes the handle, then reopens
        /// it so feature exchanges can run; StartMonitoring later reuses the open handle.
        /// </summary>
        private void PauseMonitoring()
        {
            StopMonitoring();
            _device?.OpenDevice();
        }

        /// <summary>
        /// The flag is cleared before closing, so a read completing afterwards returns without
        /// queuing another.
        /// </summary>
        private void StopMonitoring()
        {
            try
            {
                _isMonitoring = false;
                _device?.CloseDevice();
                Log.Information("[DisplayWidgetCenter::StopMonitoring] Monitoring stopped and device closed.");
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::StopMonitoring] Error: " + ex.ToString());
            }
        }

        /// <summary>
        /// ReadReport callback: processes one report and queues the next read. A null report or a
        /// cleared flag ends the loop.
        /// </summary>
        private void OnReport(HidReport report)
        {
            try
            {
                if (!_isMonitoring || report == null)
                    return;

                ProcessReport(report);

                // Rechecked after processing, so a stop that happens during processing ends the
                // loop.
                if (_isMonitoring)
                {
                    try
                    {
                        // Requeues the read so the next report reaches this callback; a failed
                        // requeue is only logged.
                        _device.ReadReport(OnReport);
                    }
                    catch (Exception ex)
                    {
                        Log.Error("[DisplayWidgetCenter::OnReport] Error: " + ex.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::OnReport] Error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Only reports with the CaliContrO ID are decoded; others just update curReport_ID. Layout
        /// used: data[0] five-way bits, data[1] and data[2] rotation, data[3] OSD bits. Each
        /// decoded report ends with one DialKeyReceived.
        /// </summary>
        private void ProcessReport(HidReport inputReport)
        {
            try
            {
                byte[] data = inputReport.Data;
                if (data == null || data.Length == 0)
                {
                    return;
                }
                // A report ID of 0 never replaces the stored one.
                if (curReport_ID != inputReport.ReportId && inputReport.ReportId != 0)
                {
                    curReport_ID = inputReport.ReportId;
                }
                if (inputReport.ReportId == CaliContrOReport_ID)
                {
                    CheckKeyState(data[0], 0x01, ref fivewayKeyEnterPressed, ref fivewayKeyEnterRelease, "5-way key Enter");
                    CheckKeyState(data[0], 0x02, ref fivewayKeyUpPressed, ref fivewayKeyUpRelease, "5-way key Up");
                    CheckKeyState(data[0], 0x04, ref fivewayKeyRightPressed, ref fivewayKeyRightRelease, "5-way key Right");
                    CheckKeyState(data[0], 0x08, ref fivewayKeyDownPressed, ref fivewayKeyDownRelease, "5-way key Down");
                    CheckKeyState(data[0], 0x10, ref fivewayKeyLeftPressed, ref fivewayKeyLeftRelease, "5-way key Left");

                    CheckKeyState(data[3], 0x01, ref osdKeySet5Pressed, ref osdKeySet5Release, "OSD 5 key");
                    CheckKeyState(data[3], 0x02, ref osdKeySet6Pressed, ref osdKeySet6Release, "OSD 6 key");
                    CheckKeyState(data[3], 0x04, ref osdKeySet7Pressed, ref osdKeySet7Release, "OSD 7 key");
                    CheckKeyState(data[3], 0x08, ref osdKeySet8Pressed, ref osdKeySet8Release, "OSD 8 key");
                    CheckKeyState(data[3], 0x10, ref osdKeySet9Pressed, ref osdKeySet9Release, "OSD 9 key");
                    CheckRotateKeyState(data[1], data[2], ref clockwiseKeyTriggered, ref counterclockwiseKeyTriggered, ref rotateKeyRelease, "Rotate key");

                    // While any five-way key is held, its release flags and the rotation triggers
                    // are cleared, since SendKeyEvent lets later flags win and those would
                    // otherwise replace the held key's name.
                    if (fivewayKeyEnterPressed || fivewayKeyUpPressed || fivewayKeyDownPressed || fivewayKeyRightPressed || fivewayKeyLeftPressed)
                    {
                        fivewayKeyEnterRelease = false;
                        fivewayKeyUpRelease = false;
                        fivewayKeyRightRelease = false;
                        fivewayKeyDownRelease = false;
                        fivewayKeyLeftRelease = false;
                        clockwiseKeyTriggered = false;
                        counterclockwiseKeyTriggered = false;
                    }
                    SendKeyEvent();
                }
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::ProcessReport] Error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Edge detector for one bit. Example with bitMask 0x02: byte 0x02 sets pressed; a next
        /// byte 0x00 sets released; a byte 0x01 instead keeps the key pressed, because a release is
        /// accepted only when no other bit in the byte is set.
        /// </summary>
        private void CheckKeyState(byte dataByte, int bitMask, ref bool keyPressed, ref bool keyRelease, string keyName)
        {
            try
            {
                if ((dataByte & bitMask) == bitMask)
                {
                    if (!keyPressed)
                    {
                        keyPressed = true;
                        keyRelease = false;
                    }
                }
                else
                {
                    // All bits but this key's, limited to one byte: for 0x02 it is 0xFD.
                    int otherKeysMask = ~bitMask & 0xFF;
                    if (keyPressed && !keyRelease && NoOtherKeysPressed(dataByte, otherKeysMask))
                    {
                        keyPressed = false;
                        keyRelease = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::CheckKeyState] Error: " + ex.ToString());
            }
        }

        private bool NoOtherKeysPressed(byte dataByte, int otherKeysMask)
        {
            return (dataByte & otherKeysMask) == 0x00;
        }

        /// <summary>
        /// Reads data[1] and data[2] as a little-endian 16-bit step: 0x0001 is one clockwise step
        /// and 0xFFFF (-1) one counterclockwise step. Other nonzero values leave all three flags
        /// unchanged. A zero low byte means idle: it reports a release once after a step and clears
        /// both directions.
        /// </summary>
        private void CheckRotateKeyState(byte dataByte1, byte dataByte2, ref bool keyClockwise, ref bool keyCounterclockwise, ref bool keyRotateRelease, string keyName)
        {
            try
            {
                if (dataByte1 == 0x00)
                {
                    if (keyClockwise | keyCounterclockwise)
                    {
                        keyRotateRelease = true;
                    }
                    else
                    {
                        keyRotateRelease = false;
                    }
                    keyClockwise = false;
                    keyCounterclockwise = false;
                    return;
                }
                ushort rotateValue = (ushort)((dataByte2 << 8) | dataByte1);
                if (rotateValue == 0x01)
                {
                    keyClockwise = true;
                    keyCounterclockwise = false;
                    keyRotateRelease = false;
                }
                else if (rotateValue == 0xFFFF)
                {
                    keyClockwise = false;
                    keyCounterclockwise = true;
                    keyRotateRelease = false;
                }
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::CheckRotateKeyState] Error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Builds one key name from the flags in a fixed order where each later true flag
        /// overwrites the earlier name: five-way presses, five-way releases, OSD presses,
        /// clockwise, counterclockwise, rotation release. Example: OSD 6 held while a clockwise
        /// step arrives yields clockwiseKeyTriggered.
        /// </summary>
        private void SendKeyEvent()
        {
            try
            {
                string curkey = "";
                if (fivewayKeyEnterPressed)
                {
                    curkey = "fivewayKeyEnterPressed";
                }
                if (fivewayKeyUpPressed)
                {
                    curkey = "fivewayKeyUpPressed";
                }
                if (fivewayKeyRightPressed)
                {
                    curkey = "fivewayKeyRightPressed";
                }
                if (fivewayKeyDownPressed)
                {
                    curkey = "fivewayKeyDownPressed";
                }
                if (fivewayKeyLeftPressed)
                {
                    curkey = "fivewayKeyLeftPressed";
                }
                if (fivewayKeyEnterRelease)
                {
                    curkey = "fivewayKeyEnterReleased";
                }
                if (fivewayKeyUpRelease)
                {
                    curkey = "fivewayKeyUpReleased";
                }
                if (fivewayKeyRightRelease)
                {
                    curkey = "fivewayKeyRightReleased";
                }
                if (fivewayKeyDownRelease)
                {
                    curkey = "fivewayKeyDownReleased";
                }
                if (fivewayKeyLeftRelease)
                {
                    curkey = "fivewayKeyLeftReleased";
                }

                if (osdKeySet5Pressed)
                {
                    curkey = "osdKeySet5Pressed";
                }
                if (osdKeySet6Pressed)
                {
                    curkey = "osdKeySet6Pressed";
                }
                if (osdKeySet7Pressed)
                {
                    curkey = "osdKeySet7Pressed";
                }
                if (osdKeySet8Pressed)
                {
                    curkey = "osdKeySet8Pressed";
                }
                if (osdKeySet9Pressed)
                {
                    curkey = "osdKeySet9Pressed";
                }

                if (clockwiseKeyTriggered)
                {
                    curkey = "clockwiseKeyTriggered";
                }
                if (counterclockwiseKeyTriggered)
                {
                    curkey = "counterclockwiseKeyTriggered";
                }
                if (rotateKeyRelease)
                {
                    curkey = "rotateKeyReleased";
                }
                var eventArgs = new DialKeyEventArgs
                {
                    KeyInfo = curkey
                };
                OnDialKeyReceived(eventArgs);
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::SendKeyEvent] Error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Reads the feature report with REPORT_ID; returns null when no device is open or the read
        /// fails, and callers treat null as no reply. Callers take the payload from index 3 onward.
        /// </summary>
        private byte[] GetFeature()
        {
            try
            {
                if (_device != null && _device.IsOpen)
                {
                    byte featureID = REPORT_ID;
                    byte[] inputData;
                    bool success = _device.ReadFeatureData(out inputData, featureID);
                    if (success == true)
                    {
                        return inputData;
                    }
                    else
                    {
                        Log.Information("[DisplayWidgetCenter::GetFeature] Failed to read feature data.");
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::GetFeature] Error: " + ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// Writes a command buffer whose first byte is the report ID; returns false instead of
        /// throwing when no device is open or the write fails.
        /// </summary>
        private bool SetFeature(byte[] buffer)
        {
            try
            {
                bool result = false;
                if (_device != null && _device.IsOpen)
                {
                    result = _device.WriteFeatureData(buffer);
                    if (result == false)
                    {
                        Log.Information("[DisplayWidgetCenter::SetFeature] Failed to write feature data.");
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::SetFeature] Error: " + ex.ToString());
                return false;
            }
        }
        /// <summary>
        /// Six exchanges of at least 100 ms each, so this takes about 600 ms. GetControlInterface
        /// also refreshes currentDialType.
        /// </summary>
        private void GetDialInfo()
        {
            DialUuid = GetUuid();
            DialFW = GetFW();
            DialMode = GetControlInterface();
            VibrationStatus = GetVibration();
        }

        /// <summary>
        /// Sends cmdtype, subcmd, param1 and param2 after the report ID, waits delay ms, reads the
        /// reply and copies param2 bytes starting at reply index 3. GetUuid and GetFW pass the
        /// chunk offset as param1 and the chunk length as param2. Returns null when no reply
        /// arrives.
        /// </summary>
        private byte[] CmdReadConfig(byte cmdtype, byte subcmd, byte param1, byte param2, int delay)
        {
            try
            {
                byte featureId = REPORT_ID;
                byte[] writebuf = new byte[] { featureId, cmdtype, subcmd, param1, param2 };
                byte[] readbuf = new byte[param2];
                byte[] laststring = new byte[param2];
                SetFeature(writebuf);
                if (delay != 0)
                {
                    Thread.Sleep(delay);
                }
                readbuf = GetFeature();
                if (readbuf == null)
                {
                    Log.Information($"[DisplayWidgetCenter::CmdReadConfig] GetFeature Failed.");
                    return null;
                }
                // Reply bytes 0 to 2 are skipped; for a chunk of 8 this copies reply indices 3 to
                // 10.
                for (int i = 0; i < param2; i++)
                {
                    laststring[i] = readbuf[i + 3];
                }
                return laststring;
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::CmdReadConfig] Error: " + ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// Passes start and len through to CmdReadConfig as param1 and param2.
        /// </summary>
        private byte[] GetInfo(byte cmdtype, byte subcmd, byte start, byte len, int delay) {
            try
            {
                byte[] laststring = new byte[len];
                return CmdReadConfig(cmdtype, subcmd, start, len, delay);
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::GetInfo] Error: " + ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// Reads 16 ID bytes as two 8-byte chunks at offsets 0 and 8, reverses the whole array and
        /// formats each byte as two hex digits with a leading space. Example: bytes 00 to 0F read
        /// give " 0F 0E ... 00". Any failed chunk returns an empty string.
        /// </summary>
        public string GetUuid()
        {
            try
            {
                byte[] tmpuuid = new byte[16];
                byte[] laststring = new byte[16];
                byte[] laststring1 = new byte[8];
                string laststringhex = string.Empty;

                for (int i = 0; i < (16 / 8); i++)
                {
                    laststring1 = GetInfo(CMD_RADIAL_HIDCMD_CONFIG_GET, SUBCMD_RADIAL_HIDCONFIG_ID, (byte)(i * 8), 8, 100);
                    if(laststring1 == null)
                    {
                        return "";
                    }
                    for (int j = 0; j < 8; j++)
                    {
                        laststring[i * 8 + j] = laststring1[j];
                    }
                }
                for (int i = 0; i < 16; i++)
                {
                    // Index 15 - i reverses the order: the last byte read comes first.
                    tmpuuid[i] = laststring[15 - i];
                    laststringhex += " " + tmpuuid[i].ToString("X2");
                }

                Log.Information($"[DisplayWidgetCenter::GetUuid] Dial Uuid: {laststringhex}");
                return laststringhex;
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::GetUuid] Error: " + ex.ToString());
                return "";
            }
        }

        /// <summary>
        /// Reads 16 bytes in two 8-byte chunks as GetUuid does, then converts them to characters,
        /// which drops the last three bytes. Any failed chunk returns an empty string.
        /// </summary>
        public string GetFW()
        {
            try
            {
                byte[] laststring = new byte[16];
                byte[] laststring1 = new byte[8];
                string laststringhex = string.Empty;

                for (int i = 0; i < (16 / 8); i++)
                {
                    laststring1 = GetInfo(CMD_RADIAL_HIDCMD_CONFIG_GET, SUBCMD_RADIAL_HIDCONFIG_FWVERSION, (byte)(i * 8), 8, 100);
                    if(laststring1 == null)
                    {
                        return "";
                    }
                    for (int j = 0; j < 8; j++)
                    {
                        laststring[i * 8 + j] = laststring1[j];
                    }
                }
                laststringhex = ConvertToAsciiStrings(laststring);

                Log.Information($"[DisplayWidgetCenter::GetFW] Dial FWVersion: {laststringhex}");
                return laststringhex;
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::GetFW] Error: " + ex.ToString());
                return "";
            }
        }

        /// <summary>
        /// Needs an open handle with no input read pending. Returns the raw interface byte, or 0
        /// when no reply comes; only 1 to 3 update currentDialType.
        /// </summary>
        public int GetControlInterface()
        {
            try
            {
                byte reportId = REPORT_ID;
                byte[] writebuf = new byte[]
                {
                    reportId,
                    CMD_RADIAL_HIDCMD_CONFIG_GET,
                    SUBCMD_RADIAL_HIDCONFIG_RADIAL_INTERFACE,
                    0x00,
                    0x00
                };
                // The GET command is written, then after 100 ms the reply is read; reply byte 3
                // holds the interface number.
                SetFeature(writebuf);
                Thread.Sleep(100);

                byte[] readbuf = GetFeature();
                if (readbuf == null)
                {
                    return 0;
                }

                int interfaceValue = readbuf[3];

                switch (interfaceValue)
                {
                    case 1:
                        currentDialType = DialInterface.Microsoft_Radial;
                        break;

                    case 2:
                        currentDialType = DialInterface.BRIVERIA_Radial;
                        break;

                    case 3:
                        currentDialType = DialInterface.CaliContrO;
                        break;
                }

                Log.Information($"[DisplayWidgetCenter::GetControlInterface] Dial ControlInterface: {readbuf[3]}");
                return readbuf[3];
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::GetControlInterface] Error: " + ex.ToString());
                return 0;
            }
        }


        /// <summary>
        /// The cached type, DialMode and HIDDeviceVariables.Mode take the requested value with no
        /// read-back. Values outside 1 to 3 still reach the dial and DialMode but leave
        /// currentDialType unchanged. CheckSetDialType pauses monitoring before calling this.
        /// </summary>
        public void SetControlInterface(int interfaceValue)
        {
            try
            {
                byte featureId = REPORT_ID;
                byte[] writebuf = new byte[] { featureId, CMD_RADIAL_HIDCMD_CONFIG_SET, SUBCMD_RADIAL_HIDCONFIG_RADIAL_INTERFACE, (byte)interfaceValue, 0x00 };
                byte[] readbuf = new byte[4];
                // Only the write is sent; no reply is read.
                SetFeature(writebuf);
                switch (interfaceValue)
                {
                    case 1:
                        currentDialType = DialInterface.Microsoft_Radial;
                        break;
                    case 2:
                        currentDialType = DialInterface.BRIVERIA_Radial;
                        break;
                    case 3:
                        currentDialType = DialInterface.CaliContrO;
                        break;
                }
                DialMode = interfaceValue;
                HIDDeviceVariables.Mode = DialMode.ToString();
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::SetControlInterface] Error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Writes 0 only when the level reads 1; a missing reply (-1) or an exception (0) leaves it
        /// untouched.
        /// </summary>
        private void GetSetSidebandLevelToPC()
        {
            if (GetSidebandLevel() == 1)
            {
                SetSidebandLevel(0);
            }
        }

        /// <summary>
        /// Sets the level to 1 with input reading paused; monitoring restarts afterwards whether or
        /// not it was running.
        /// </summary>
        public void SetSidebandLevelToMonitor()
        {
            PauseMonitoring();
            SetSidebandLevel(1);
            StartMonitoring();
        }

        /// <summary>
        /// Returns reply byte 3, -1 when no reply arrives, or 0 if an exception occurs.
        /// </summary>
        private int GetSidebandLevel()
        {
            try
            {
                byte featureId = REPORT_ID;
                byte[] writebuf = new byte[] { featureId, CMD_RADIAL_HIDCMD_CONFIG_GET, SUBCMD_RADIAL_HIDCONFIG_SIDEBAND_SETTING, 0x00, 0x00 };
                byte[] readbuf = new byte[12];
                SetFeature(writebuf);
                Thread.Sleep(100);
                readbuf = GetFeature();
                if (readbuf == null)
                {
                    return -1;
                }
                Log.Information($"[DisplayWidgetCenter::GetSidebandStatus] Sideband: {readbuf[3]}");
                return readbuf[3];
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::GetFeature] Error: " + ex.ToString());
                return 0;
            }
        }

        /// <summary>
        /// Writes the level, waits 100 ms and reads it back; on a mismatch, including a missing
        /// reply (-1), it waits 500 ms and writes once more without checking again. Example:
        /// writing 0 and reading back 1 triggers the single retry.
        /// </summary>
        private void SetSidebandLevel(int sbLevel)
        {
            try
            {
                byte featureId = REPORT_ID;
                byte[] writebuf = new byte[] { featureId, CMD_RADIAL_HIDCMD_CONFIG_SET, SUBCMD_RADIAL_HIDCONFIG_SIDEBAND_SETTING, (byte)sbLevel, 0x00 };
                byte[] readbuf = new byte[4];
                SetFeature(writebuf);
                Thread.Sleep(100);
                if (sbLevel != GetSidebandLevel())
                {
                    Thread.Sleep(500);
                    SetFeature(writebuf);
                }
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::SetSidebandLevel] Error: " + ex.ToString());
            }
            
        }

        /// <summary>
        /// Same GET pattern as GetSidebandLevel, but a missing reply and an exception both return
        /// 0.
        /// </summary>
        public int GetVibration()
        {
            try
            {
                byte featureId = REPORT_ID;
                byte[] writebuf = new byte[] { featureId, CMD_RADIAL_HIDCMD_CONFIG_GET, SUBCMD_RADIAL_HIDCONFIG_VIBRATION_SETTING, 0x00, 0x00 };
                byte[] readbuf = new byte[4];
                SetFeature(writebuf);
                Thread.Sleep(100);
                readbuf = GetFeature();
                if (readbuf == null)
                {
                    return 0;
                }
                Log.Information($"[DisplayWidgetCenter::GetControlInterface] Dial ControlInterface: {readbuf[3]}");
                return readbuf[3];
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::GetControlInterface] Error: " + ex.ToString());
                return 0;
            }
        }

        /// <summary>
        /// Maps true to 1 and false to 0; VibrationStatus takes that value before the write,
        /// whether or not the write succeeds.
        /// </summary>
        private void SetVibration(bool isEnable)
        {
            try
            {
                int vibrationStatus = isEnable ? 1 : 0;
                byte featureId = REPORT_ID;
                byte[] writebuf = new byte[] { featureId, CMD_RADIAL_HIDCMD_CONFIG_SET, SUBCMD_RADIAL_HIDCONFIG_VIBRATION_SETTING, (byte)vibrationStatus, 0x00 };
                byte[] readbuf = new byte[4];
                VibrationStatus = vibrationStatus;
                SetFeature(writebuf);
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::SetVibration] Error: " + ex.ToString());
            }
            
        }

        /// <summary>
        /// Turns each byte into the char with the same code, stopping three bytes before the end;
        /// zero bytes stay in as NUL characters. Example: a 16-byte firmware buffer yields 13
        /// characters; arrays shorter than 3 give an empty string.
        /// </summary>
        private string ConvertToAsciiStrings(byte[] array)
        {
            try
            {
                string[] ch = new string[array.Length];
                string str = string.Empty;
                for (int i = 0; i < array.Length - 3; i++)
                {
                    ch[i] = Convert.ToChar(array[i]).ToString();
                    str += ch[i];
                }
                return str;
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::ConvertToAsciiStrings] Error: " + ex.ToString());
                return string.Empty;
            }
        }
        #endregion
    }
}
