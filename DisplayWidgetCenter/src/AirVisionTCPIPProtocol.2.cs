/*
 * Exposes the glasses' display settings as VCP codes, read and written through the
 * AirVisionR1IPCServerHelper singleton. A connection flag gates every read and write through
 * ThrowIfNotConnected. ConnectAsync sets the flag; DisconnectAsync clears it, as does
 * CheckDeviceConnectedAsync when the glasses are absent. Value reads and toggle reads and writes
 * retry up to four times, 50 ms apart, around the synchronous GetVCPCommand. Toggles are single
 * bits of one VCP value, changed by reading the whole value, masking it and writing it back.
 * Successful GetValueAsync reads are cached in the simulated dictionaries, which then answer later
 * reads that fail.
 */
using Serilog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;

namespace DisplayWidgetCenter
{
    public class AirVisionTCPIPProtocol : IAirVisionDeviceProtocol, IAirVisionConnectableProtocol
    {
        private readonly object lockObject = new object();
        private bool _isConnected = false;

        public bool IsConnected { get { return _isConnected; } }

        private byte[] readBuffer = new byte[64];
        private bool isGlassesConnected = false;

        #region TCPIP Simulated VCP values

        /// <summary>
        /// Last known current value per code. It starts with defaults, each successful
        /// GetValueAsync read overwrites it, and it is returned when a read fails. Codes absent
        /// here, such as RefreshRate, fall back to 0.
        /// </summary>
        private Dictionary<AirVisionVCPCode, object> _tcpipSimulatedValues;
        /// <summary>
        /// Last known maximum per code, kept in step with _tcpipSimulatedValues. It also holds
        /// GraphicsOsdEngineerStatus, which the current-value dictionary lacks until a read of that
        /// code succeeds.
        /// </summary>
        private Dictionary<AirVisionVCPCode, object> _tcpipSimulatedMaxValues;
        /// <summary>
        /// Codes that ReadAllValuesAsync actually queries; every other enum value is reported as
        /// 0/0 without touching the device.
        /// </summary>
        private readonly HashSet<AirVisionVCPCode> _supportedVcpCodes;

        public AirVisionTCPIPProtocol()
        {
            // value initalization
            _tcpipSimulatedValues = new Dictionary<AirVisionVCPCode, object>
            {
                { AirVisionVCPCode.Brightness, 10 },
                { AirVisionVCPCode.Contrast, 6 },
                { AirVisionVCPCode.DecodeLUT, 60 },
                { AirVisionVCPCode.InputSelect, 0 },
                { AirVisionVCPCode.RedGain, 0 },
                { AirVisionVCPCode.GreenGain, 0 },
                { AirVisionVCPCode.BlueGain, 0 },
                { AirVisionVCPCode.ColorTemperatureRequest, 0 },
                { AirVisionVCPCode.VCPVersion, 0 },
                { AirVisionVCPCode.FactoryResetGlasses, 0 },             
                { AirVisionVCPCode.Language, 0 },
                { AirVisionVCPCode.OSD, 0 },
                { AirVisionVCPCode.IPDAdjust, 0 },
                { AirVisionVCPCode.Alert, 0 },
                { AirVisionVCPCode.Tilt, 0 },
                { AirVisionVCPCode.DepthMode, 0 },
            };

            _tcpipSimulatedMaxValues = new Dictionary<AirVisionVCPCode, object>
            {
                { AirVisionVCPCode.Brightness, 10 },
                { AirVisionVCPCode.Contrast, 6 },
                { AirVisionVCPCode.DecodeLUT, 60 },
                { AirVisionVCPCode.InputSelect, 0 },
                { AirVisionVCPCode.RedGain, 0 },
                { AirVisionVCPCode.GreenGain, 0 },
                { AirVisionVCPCode.BlueGain, 0 },
                { AirVisionVCPCode.ColorTemperatureRequest, 0 },
                { AirVisionVCPCode.GraphicsOsdEngineerStatus, 0 },
                { AirVisionVCPCode.VCPVersion, 0 },
                { AirVisionVCPCode.FactoryResetGlasses, 0 },
                { AirVisionVCPCode.Language, 0 },
                { AirVisionVCPCode.OSD, 0 },
                { AirVisionVCPCode.IPDAdjust, 0 },
                { AirVisionVCPCode.Alert, 0 },
                { AirVisionVCPCode.Tilt, 0 },
                { AirVisionVCPCode.DepthMode, 0 },
            };

            _supportedVcpCodes = new HashSet<AirVisionVCPCode>
            {
                AirVisionVCPCode.Brightness,
                AirVisionVCPCode.Contrast,
                AirVisionVCPCode.DecodeLUT,
                AirVisionVCPCode.RefreshRate,
                AirVisionVCPCode.InputSelect,
                AirVisionVCPCode.RedGain,
                AirVisionVCPCode.GreenGain,
                AirVisionVCPCode.BlueGain,
                AirVisionVCPCode.ColorTemperatureRequest,
                AirVisionVCPCode.GraphicsOsdEngineerStatus,
                AirVisionVCPCode.VCPVersion,
                AirVisionVCPCode.FactoryResetGlasses,
                AirVisionVCPCode.Language,
                AirVisionVCPCode.OSD,
                AirVisionVCPCode.IPDAdjust,
                AirVisionVCPCode.Alert,
                AirVisionVCPCode.Tilt,
                AirVisionVCPCode.DepthMode
            };
        }

        #endregion

        #region ConnectionDisable

        /// <summary>
        /// Returns whether the glasses are attached, connecting first if needed. When the SDK link
        /// is up but the glasses are absent, it disconnects and terminates the SDK service, so the
        /// next call starts again from ConnectAsync. Any exception is logged and reported as false.
        /// </summary>
        public async Task<bool> CheckDeviceConnectedAsync()
        {
            try
            {
                if (!_isConnected)
                {
                    await ConnectAsync();
                }

                isGlassesConnected = await AirVisionR1IPCServerHelper.Instance.GetGlassesConnectionAsync();

                if (isGlassesConnected == false && _isConnected == true )
                {
                    await DisconnectAsync();
                    AirVisionR1IPCServerHelper.Instance.TerminateR1SDKService();
                }

                return isGlassesConnected;
            }
            catch (Exception ex)
            {
                Log.Error($"[{nameof(DisplayWidgetCenter)}::{nameof(AirVisionTCPIPProtocol)}::{nameof(CheckDeviceConnectedAsync)}] Error: {ex.ToString()}");

                return false;
            }
        }

        /// <summary>
        /// Makes one connection attempt plus up to three retries one second apart: at most four
        /// calls and about three seconds of waiting. The logged retry count is zero-based. Failure
        /// leaves _isConnected false without throwing.
        /// </summary>
        public async Task ConnectAsync()
        {
            if (_isConnected)
                return;

            _isConnected = await AirVisionR1IPCServerHelper.Instance.ConnectSDKAsync();


            for (int i = 0; i < 3; i++)
            {
                if (_isConnected)
                {
                    break;
                }
                else
                {
                    await Task.Delay(1000);
                    _isConnected = await AirVisionR1IPCServerHelper.Instance.ConnectSDKAsync();
                    Log.Information($"[{nameof(DisplayWidgetCenter)}::{nameof(ConnectAsync)}] ReConnect count{i}");

                }
            }
        }

        public async Task DisconnectAsync()
        {
            if (!_isConnected)
                return;

            await AirVisionR1IPCServerHelper.Instance.DisconnectSDKAsync();
            // The flag is cleared only after the SDK call returns; if DisconnectSDKAsync throws,
            // it stays true.
            _isConnected = false;
        }

        /// <summary>
        /// Every public read and write calls this first. All of them except ReadAllValuesAsync
        /// catch the resulting exception themselves.
        /// </summary>
        private void ThrowIfNotConnected()
        {
            if (!_isConnected)
                throw new InvalidOperationException("TCPIP Protocol device not connected.");
        }

        /// <summary>
        /// Reads the VCP value that holds the toggle and reports whether bit item is set; for
        /// example, value 6 with item 2 masks to 2, so true. If all four reads fail, getValue holds
        /// whatever the last attempt masked. Being not connected, or any exception, yields false.
        /// </summary>
        public async Task<bool> GetToggleValue(AirVisionVCPCode parameter, VCPAPI.ToggleSettings2 item)
        {
            try
            {
                ThrowIfNotConnected();

                int getValue = 0;
                byte vcpFeatureCode = (byte)parameter;

                // i runs from 0 to 3, giving four attempts with a 50 ms pause before each retry.
                for (int i = 0; i <= 3; i++)
                {
                    if (i > 0)
                    {
                        await Task.Delay(50);
                    }

                    bool success = this.GetToggleSettingsItem(vcpFeatureCode, item, out getValue);

                    if (success)
                    {
                        break;
                    }
                }

                if (getValue != 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log.Error($"[{nameof(DisplayWidgetCenter)}::{nameof(AirVisionTCPIPProtocol)}::{nameof(GetToggleValue)}] Error: {ex.ToString()}");

                return false;
            }
        }

        /// <summary>
        /// Sets the bit item when value is 1 and clears it when value is 0, by read-modify-write,
        /// retrying up to four times. Convert.ToInt32 throws on values it cannot convert; that
        /// exception, like a missing connection, is only logged.
        /// </summary>
        public async Task SetToggleValue(AirVisionVCPCode parameter, VCPAPI.ToggleSettings2 item, object value)
        {
            try
            {
                ThrowIfNotConnected();

                int val = Convert.ToInt32(value);
                byte vcpFeatureCode = (byte)parameter;

                for (int i = 0; i <= 3; i++)
                {
                    if (i > 0)
                    { 
                        await Task.Delay(50); 
                    }
                    
                    // success reflects the read step, and each attempt repeats the read and, when
                    // it succeeds, the write.
                    bool success = this.SetToggleSettingsItem(vcpFeatureCode, item, val);
                    
                    if (success)
                    {
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error($"[{nameof(DisplayWidgetCenter)}::{nameof(SetToggleValue)}::{nameof(GetToggleValue)}] Error: {ex.ToString()}");
            }
        }

        /// <summary>
        /// Returns current and maximum from the device. On failure it returns the last cached pair,
        /// with 0 for codes never cached. Exceptions, including not being connected, give (0, 0).
        /// </summary>
        public async Task<DeviceValueInfo> GetValueAsync(AirVisionVCPCode parameter)
        {
            try
            {
                ThrowIfNotConnected();

                byte vcpFeatureCode = (byte)parameter;
                int currentValue = 0;
                int maxValue = 0;

                bool success = false;

                for (int i = 0; i <= 3; i++)
                {
                    if (i > 0)
                    {
                        await Task.Delay(50);
                    }

                    success = this.GetVCPCommand(vcpFeatureCode, ref currentValue, ref maxValue);

                    if (success)
                    {
                        break;
                    }
                }

                if (success)
                {
                    // Indexer assignment adds the code if it is absent, so any code read
                    // successfully once becomes cached.
                    _tcpipSimulatedValues[parameter] = currentValue;
                    _tcpipSimulatedMaxValues[parameter] = maxValue;
                    return new DeviceValueInfo(currentValue, maxValue);
                }

                // it will revert to a simulated value when it fails.
                _tcpipSimulatedValues.TryGetValue(parameter, out var simValue);
                 _tcpipSimulatedMaxValues.TryGetValue(parameter, out var simMaxValue);
                return new DeviceValueInfo(simValue ?? 0, simMaxValue ?? 0);

            }
            catch (Exception ex)
            {
                Log.Error($"[{nameof(DisplayWidgetCenter)}::{nameof(AirVisionTCPIPProtocol)}::{nameof(GetValueAsync)}] Error: {ex.ToString()}");

                return new DeviceValueInfo(0, 0);
            }
        }

        /// <summary>
        /// Makes a single write with no retry and no read-back; failures are logged, not thrown.
        /// </summary>
        public async Task SetValueAsync(AirVisionVCPCode parameter, object value)
        {
            try
            {
                ThrowIfNotConnected();

                byte vcpFeatureCode = (byte)parameter;
                int val = Convert.ToInt32(value);

                await this.SetVCPCommand(vcpFeatureCode, val);
            }
            catch (Exception ex)
            {
                Log.Error($"[{nameof(DisplayWidgetCenter)}::{nameof(AirVisionTCPIPProtocol)}::{nameof(SetValueAsync)}] Error: {ex.ToString()}");
            }
        }

        /// <summary>
        /// Builds an entry for every enum value except None. Unlike the other accessors, it lets
        /// the not-connected exception escape to the caller. Errors during one code's read are
        /// logged and that code reports 0/0. Results here do not update the simulated cache.
        /// </summary>
        public async Task<Dictionary<AirVisionVCPCode, DeviceValueInfo>> ReadAllValuesAsync()
        {
            ThrowIfNotConnected();

            var allReadValues = new Dictionary<AirVisionVCPCode, DeviceValueInfo>();

            foreach (AirVisionVCPCode param in Enum.GetValues(typeof(AirVisionVCPCode)))
            {
                if (param == AirVisionVCPCode.None)
                    continue;

                if (!_supportedVcpCodes.Contains(param))
                {
                    allReadValues[param] = new DeviceValueInfo(0u, 0u);
                    continue;
                }

                byte vcpFeatureCode = (byte)param;
                int currentValue = 0;
                int maxValue = 0;

                bool success = false;

                try
                {
                    for (int i = 0; i <= 3; i++)
                    {
                        if (i > 0)
                        {
                            await Task.Delay(50);
                        }

                        success = this.GetVCPCommand(vcpFeatureCode, ref currentValue, ref maxValue);

                        if (success)
                        {
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Error($"[{nameof(DisplayWidgetCenter)}::{nameof(AirVisionTCPIPProtocol)}::{nameof(ReadAllValuesAsync)}] Error: {ex.ToString()}");

                }
               

                if (success)
                {
                    allReadValues[param] = new DeviceValueInfo(currentValue, maxValue);
                }
                else
                {
                    allReadValues[param] = new DeviceValueInfo(0, 0);
                }
            }

            return allReadValues;
        }
        #endregion

        #region VCP Helper

        /// <summary>
        /// Reads the whole value, changes one bit and writes it back. Example: status 0b0101 with
        /// item 0b0100 gives 0b0001 for dwNewValue 0, and 0b0101 unchanged for 1. Any other
        /// dwNewValue leaves the status as read. The write happens only when the read succeeded,
        /// and the return value is the read's result.
        /// </summary>
        private bool SetToggleSettingsItem(byte vcpFeatureCode, VCPAPI.ToggleSettings2 item, int dwNewValue)
        {
            int statusValue = 0;
            int maximum = 0;
            bool result = this.GetVCPCommand(vcpFeatureCode, ref statusValue, ref maximum);

            if (dwNewValue == 0)
            {
                // turn off
                statusValue &= ~(int)item;
            }
            else if (dwNewValue == 1)
            {
                // turn on
                statusValue |= (int)item;
            }

            if (result)
            {
                SetVCPCommand(vcpFeatureCode, statusValue);
            }

            return result;
        }

        /// <summary>
        /// statusValue is the masked bit itself, not 0 or 1. The caller's name, taken from the
        /// stack frame above, labels the log entry.
        /// </summary>
        private bool GetToggleSettingsItem(byte vcpFeatureCode, VCPAPI.ToggleSettings2 item, out int statusValue)
        {
            int outValue = 0;
            int maximum = 0;

            statusValue = 0;

            bool result = this.GetVCPCommand(vcpFeatureCode, ref outValue, ref maximum);

            statusValue = outValue & (int)item;

            string methodName = new StackTrace().GetFrame(1).GetMethod().Name;

            Log.Information($"[{nameof(DisplayWidgetCenter)}::{methodName}] Current: {statusValue}");

            return result;
        }
        #endregion

        /// <summary>
        /// Forwards straight to the helper, with no connection check.
        /// </summary>
        public async Task<string> GetCapabilityString()
        {
            return await AirVisionR1IPCServerHelper.Instance.SDKGetCapabilityString();
        }
        #region Low-level device operations
        private async Task SetVCPCommand(byte vcpCode, int value)
        {
            await AirVisionR1IPCServerHelper.Instance.SDKSetVCPCommand(vcpCode, value);
        }

        /// <summary>
        /// Synchronous: it fills value and maximum through ref and returns whether the read
        /// succeeded, which is the flag the retry loops depend on.
        /// </summary>
        private bool GetVCPCommand(byte vcpCode, ref int value, ref int maximum)
        {
            return AirVisionR1IPCServerHelper.Instance.SDKGetVCPCommand(vcpCode, ref value,  ref maximum);
        }
        #endregion
    }
}
