/*
 * Bridges AirVision VCP get and set requests to the R1 IPC helper, guarded by the
 * command-readiness flag in the R1DeviceManager snapshot. Reads and toggle writes make up to four
 * attempts with 50 ms pauses between them. GetValueAsync caches each successful result in the two
 * dictionaries and falls back to them when every attempt fails. Toggle settings treat a VCP value
 * as a bit field and set or clear the bit named by a ToggleSettings2 value by reading, masking and
 * writing back. Public methods log errors through Serilog and return defaults, except
 * ReadAllValuesAsync, which throws when the route is not ready.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using static DisplayWidgetCenter.VCPAPI;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// AirVision TCPIP 協議
    /// </summary>
    public class AirVisionTCPIPProtocol : IAirVisionDeviceProtocol, IAirVisionProtocolStatus
    {
        // 軟體模擬用的暫存值
        private Dictionary<AirVisionVCPCode, object> _tcpipSimulatedValues = new Dictionary<AirVisionVCPCode, object>
        {
            { (AirVisionVCPCode)0x10, 0x0A },
            { (AirVisionVCPCode)0x14, 0x06 },
            { (AirVisionVCPCode)0x62, 0x3C },
            { (AirVisionVCPCode)0x67, 0x00 },
            { (AirVisionVCPCode)0x68, 0x00 },
            { (AirVisionVCPCode)0x69, 0x00 },
            { (AirVisionVCPCode)0x77, 0x00 },
            { (AirVisionVCPCode)0x79, 0x00 },
            { (AirVisionVCPCode)0x7A, 0x00 },
            { (AirVisionVCPCode)0x7B, 0x00 },
            { (AirVisionVCPCode)0x7C, 0x00 },
            { (AirVisionVCPCode)0x7D, 0x00 },
            { (AirVisionVCPCode)0x89, 0x00 },
            { (AirVisionVCPCode)0xD3, 0x00 },
            { (AirVisionVCPCode)0x81, 0x00 },
            { (AirVisionVCPCode)0x83, 0x00 }
        };

        /// <summary>
        /// Last known maxima, overwritten by each successful GetValueAsync read and returned, with
        /// the matching entry of the current-value dictionary above, when every read attempt fails.
        /// </summary>
        private Dictionary<AirVisionVCPCode, object> _tcpipSimulatedMaxValues = new Dictionary<AirVisionVCPCode, object>
        {
            { (AirVisionVCPCode)0x10, 0x0A },
            { (AirVisionVCPCode)0x14, 0x06 },
            { (AirVisionVCPCode)0x62, 0x3C },
            { (AirVisionVCPCode)0x67, 0x00 },
            { (AirVisionVCPCode)0x68, 0x00 },
            { (AirVisionVCPCode)0x69, 0x00 },
            { (AirVisionVCPCode)0x77, 0x00 },
            { (AirVisionVCPCode)0x79, 0x00 },
            { (AirVisionVCPCode)0x7A, 0x00 },
            { (AirVisionVCPCode)0x85, 0x00 },
            { (AirVisionVCPCode)0x7B, 0x00 },
            { (AirVisionVCPCode)0x7C, 0x00 },
            { (AirVisionVCPCode)0x7D, 0x00 },
            { (AirVisionVCPCode)0x89, 0x00 },
            { (AirVisionVCPCode)0xD3, 0x00 },
            { (AirVisionVCPCode)0x81, 0x00 },
            { (AirVisionVCPCode)0x83, 0x00 }
        };

        /// <summary>
        /// Only these codes are queried by ReadAllValuesAsync; any other enum member gets (0, 0)
        /// without contacting the device.
        /// </summary>
        private readonly HashSet<AirVisionVCPCode> _supportedVcpCodes = new HashSet<AirVisionVCPCode>
        {
            (AirVisionVCPCode)0x10, (AirVisionVCPCode)0x14, (AirVisionVCPCode)0x62, (AirVisionVCPCode)0xFD,
            (AirVisionVCPCode)0x67, (AirVisionVCPCode)0x68, (AirVisionVCPCode)0x69, (AirVisionVCPCode)0x77,
            (AirVisionVCPCode)0x79, (AirVisionVCPCode)0x7A, (AirVisionVCPCode)0x85, (AirVisionVCPCode)0x7B,
            (AirVisionVCPCode)0x7C, (AirVisionVCPCode)0x7D, (AirVisionVCPCode)0x89, (AirVisionVCPCode)0xD3,
            (AirVisionVCPCode)0x81, (AirVisionVCPCode)0x83
        };

        /// <summary>
        /// Takes a fresh snapshot on every access, so readiness can change between two calls.
        /// </summary>
        public bool IsReady => R1DeviceManager.Instance.GetSnapshot().IsCommandReady;

        public async Task<bool> CheckDeviceConnectedAsync()
        {
            try
            {
                var snapshot = R1DeviceManager.Instance.GetSnapshot();
                // When the route cannot carry commands, the snapshot fields are logged to show
                // why, and no IPC call is made.
                if (!snapshot.IsCommandReady)
                {
                    Serilog.Log.Information(
                        "[AirVisionTCPIPProtocol::CheckDeviceConnectedAsync] R1 route unavailable. phase={Phase}, owner={Owner}, pipe={Pipe}, sdk={Sdk}, reason={Reason}",
                        snapshot.Phase,
                        snapshot.Owner,
                        snapshot.PipeConnected,
                        snapshot.SdkReady,
                        snapshot.BlockedReason);
                    return false;
                }

                // Command readiness covers only the R1 route; whether the glasses themselves are
                // connected is asked separately over IPC.
                return await AirVisionR1IPCClientHelper.Instance.GetGlassesConnectionAsync();
            }
            catch (Exception ex)
            {
                Serilog.Log.Error($"[DisplayWidgetCenter::AirVisionTCPIPProtocol::CheckDeviceConnectedAsync] Error: {ex}");
                return false;
            }
        }

        /// <summary>
        /// Turns not-ready into an exception so that each caller's catch block produces its default
        /// result.
        /// </summary>
        private void ThrowIfNotReady()
        {
            if (!IsReady)
                throw new InvalidOperationException("TCPIP Protocol device not ready.");
        }

        public async Task<bool> GetToggleValue(AirVisionVCPCode parameter, ToggleSettings2 item)
        {
            try
            {
                ThrowIfNotReady();
                byte vcpFeatureCode = (byte)parameter;
                bool rs = false;
                // i runs from 0 to 3, giving four attempts with a 50 ms pause before each of the
                // last three, so at most 150 ms of waiting on top of the call times.
                for (int i = 0; i <= 3; i++)
                {
                    if (i > 0) await Task.Delay(50);
                    // A clear bit and a failed read both come back as false, so a clear bit is
                    // also tried four times before false is returned.
                    rs = await GetToggleSettingsItem(vcpFeatureCode, item);
                    if (rs) break;
                }
                return rs;
            }
            catch (Exception ex)
            {
                Serilog.Log.Error($"[DisplayWidgetCenter::AirVisionTCPIPProtocol::GetToggleValue] Error: {ex}");
                return false;
            }
        }

        public async Task SetToggleValue(AirVisionVCPCode parameter, ToggleSettings2 item, object value)
        {
            try
            {
                ThrowIfNotReady();
                // A value that cannot be converted to int throws here and is only logged, so
                // nothing is written.
                int val = Convert.ToInt32(value);
                byte vcpFeatureCode = (byte)parameter;
                for (int i = 0; i <= 3; i++)
                {
                    if (i > 0) await Task.Delay(50);
                    // The result reflects only whether the read half of the read-modify-write
                    // succeeded.
                    var success = await SetToggleSettingsItem(vcpFeatureCode, item, val);
                    if (success) break;
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Error($"[DisplayWidgetCenter::SetToggleValue::GetToggleValue] Error: {ex}");
            }
        }

        public async Task<DeviceValueInfo> GetValueAsync(AirVisionVCPCode parameter)
        {
            try
            {
                ThrowIfNotReady();
                byte vcpFeatureCode = (byte)parameter;
                int currentValue = 0, maxValue = 0;
                bool success = false;
                for (int i = 0; i <= 3; i++)
                {
                    if (i > 0) await Task.Delay(50);
                    // The tuple holds the success flag, the current value and the maximum.
                    var (isSuccess, cVal, mVal) = await GetVCPCommandAsync(vcpFeatureCode);
                    if (isSuccess)
                    {
                        success = true;
                        currentValue = cVal;
                        maxValue = mVal;
                        break;
                    }
                }

                // On success the cache is refreshed, e.g. reading 0x10 as (7, 10) stores 7 and 10
                // so a later failed read of 0x10 still returns (7, 10).
                if (success)
                {
                    _tcpipSimulatedValues[parameter] = currentValue;
                    _tcpipSimulatedMaxValues[parameter] = maxValue;
                    return new DeviceValueInfo(currentValue, maxValue);
                }
                else
                {
                    // If a code was never cached, TryGetValue leaves the out value null and 0 is
                    // used instead.
                    _tcpipSimulatedValues.TryGetValue(parameter, out object cval);
                    _tcpipSimulatedMaxValues.TryGetValue(parameter, out object mval);
                    return new DeviceValueInfo(cval ?? 0, mval ?? 0);
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Error($"[DisplayWidgetCenter::AirVisionTCPIPProtocol::GetValueAsync] Error: {ex}");
                // Exceptions, including not-ready, bypass the cache and return (0, 0).
                return new DeviceValueInfo(0, 0);
            }
        }

        public async Task SetValueAsync(AirVisionVCPCode parameter, object value)
        {
            try
            {
                ThrowIfNotReady();
                byte vcpFeatureCode = (byte)parameter;
                int dwNewValue = Convert.ToInt32(value);
                // Unlike the reads, a plain value write is sent once with no retry.
                await SetVCPCommand(vcpFeatureCode, dwNewValue);
            }
            catch (Exception ex)
            {
                Serilog.Log.Error($"[DisplayWidgetCenter::AirVisionTCPIPProtocol::SetValueAsync] Error: {ex}");
            }
        }

        public async Task<Dictionary<AirVisionVCPCode, DeviceValueInfo>> ReadAllValuesAsync()
        {
            // This check sits outside any try block, so the caller receives the
            // InvalidOperationException.
            ThrowIfNotReady();
            var allReadValues = new Dictionary<AirVisionVCPCode, DeviceValueInfo>();
            foreach (AirVisionVCPCode param in Enum.GetValues(typeof(AirVisionVCPCode)))
            {
                // Enum members whose value cast to byte is 0 are left out of the result entirely.
                if ((byte)param == 0) continue;
                if (!_supportedVcpCodes.Contains(param))
                {
                    allReadValues[param] = new DeviceValueInfo(0u, 0u);
                    continue;
                }

                byte vcpFeatureCode = (byte)param;
                int currentValue = 0, maxValue = 0;
                bool success = false;
                // Each code has its own try block, so an exception on one code is logged and the
                // loop continues with the next.
                try
                {
                    for (int i = 0; i <= 3; i++)
                    {
                        if (i > 0) await Task.Delay(50);
                        var (s, cVal, mVal) = await GetVCPCommandAsync(vcpFeatureCode);
                        if (s)
                        {
                            success = true;
                            currentValue = cVal;
                            maxValue = mVal;
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Serilog.Log.Error($"[DisplayWidgetCenter::AirVisionTCPIPProtocol::ReadAllValuesAsync] Error: {ex}");
                }

                // A failed code yields (0, 0) here; the cached values are neither read nor
                // updated.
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

        private async Task<bool> SetToggleSettingsItem(byte vcpFeatureCode, ToggleSettings2 item, int dwNewValue)
        {
            // The write starts from the device's current value so the other bits are kept.
            var (success, currentValue, _) = await GetVCPCommandAsync(vcpFeatureCode);
            if (!success) return false;

            // Example: current 0x05 and item 0x04 give 0x01 for value 0 and stay 0x05 for value 1;
            // any other value writes the current value back unchanged.
            if (dwNewValue == 0)
                currentValue &= ~(int)item;
            else if (dwNewValue == 1)
                currentValue |= (int)item;

            await SetVCPCommand(vcpFeatureCode, currentValue);
            // Returns the read's success flag; the outcome of the write is not examined.
            return success;
        }

        private async Task<bool> GetToggleSettingsItem(byte vcpFeatureCode, ToggleSettings2 item, System.Threading.CancellationToken cancellationToken = default)
        {
            // The success flag is discarded, so the bit test runs on whatever value the failed
            // read returned.
            var (_, currentValue, _) = await GetVCPCommandAsync(vcpFeatureCode);
            // Frame 1 of a new stack trace is the method that called this one, used only as the
            // log tag.
            var caller = new StackTrace().GetFrame(1).GetMethod().Name;
            Serilog.Log.Information($"[DisplayWidgetCenter::{caller}] Current: {currentValue & (int)item}");
            // Example: current 0x06 and item 0x02 give 0x02, which is non-zero, so true.
            return (currentValue & (int)item) != 0;
        }

        public async Task<string> GetCapabilityString()
        {
            // Passes straight through with no readiness check or retry.
            return await AirVisionR1IPCClientHelper.Instance.SDKGetCapabilityString();
        }

        private async Task SetVCPCommand(byte vcpCode, int value)
        {
            await AirVisionR1IPCClientHelper.Instance.SDKSetVCPCommand(vcpCode, value);
        }

        private bool GetVCPCommand(byte vcpCode, ref int value, ref int maximum)
        {
            return AirVisionR1IPCClientHelper.Instance.SDKGetVCPCommand(vcpCode, ref value, ref maximum);
        }

        private async Task<(bool, int, int)> GetVCPCommandAsync(byte vcpCode)
        {
            // Awaits the helper's tuple and returns it unchanged.
            return await AirVisionR1IPCClientHelper.Instance.SDKGetVCPCommandAsync(vcpCode);
        }
    }
}
