/*
 * Forwards monitor VCP reads and writes to a VCPAPI instance, using a handle that is stored as an
 * object and cast to IntPtr on each call. Callers first pass a handle to SetMonitorHandlerAsync
 * and then call ConnectAsync, which only sets an active flag; every read and write checks that
 * flag first. Each device call is tried up to four times with a 50 ms pause between attempts.
 * Successful single-code reads and writes update dictionaries of last-known current and maximum
 * values, and GetValueAsync falls back to these when the device read fails. Most errors are logged
 * through Serilog and swallowed, so callers get false, zeros or nothing rather than an exception.
 */
using Serilog;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// 使用系統 DisplayConfig API 實現顯示器 VCP 控制的協議。
    /// </summary>
    public class AirVisionDockVCPProtocol : IAirVisionDeviceProtocol, IAirVisionConnectableProtocol, IAirVisionVCPProtocolHandler
    {
        // SET_HANDLER, not sure the lifetime of VCPAPI itself. I will just create one instance in the class for simplicity.
        private VCPAPI vcpAPI = new VCPAPI(); 
       /// <summary>
       /// Each VCP call casts this with (IntPtr), so the stored object must be a boxed IntPtr; any
       /// other type makes the cast throw InvalidCastException, which the calling method's catch
       /// block logs.
       /// </summary>
       private object _monitorHandler; // Monitor HANDLE, stored as an IntPtr
       /// <summary>
       /// Only ConnectAsync sets this to true. DisconnectAsync clears it, and so does passing a
       /// null handle; replacing one non-null handle with another while active leaves it true.
       /// </summary>
       private bool _isProtocolActive;

       // Stored VCP values, updated on every successful read/write.
       private Dictionary<AirVisionVCPCode, object> _vcpSimulatedValues;
       /// <summary>
       /// Holds the same keys and seed values as the current-value dictionary. Only a successful
       /// GetValueAsync updates it; SetValueAsync changes the current value alone.
       /// </summary>
       private Dictionary<AirVisionVCPCode, object> _vcpSimulatedMaxValues;

       // VCP Codes known to be supported by the monitor.
       // These can be used to avoid unnecessary API calls or to optimize access.
       private readonly HashSet<AirVisionVCPCode> _supportedVcpCodes;

        /// <summary>
        /// Reflects only the flag set by ConnectAsync, not whether a monitor actually answers.
        /// </summary>
        public bool IsConnected => _isProtocolActive;

        /// <summary>
        /// Ready for VCP reads and writes: the same as IsConnected, a handle set and activated.
        /// </summary>
        public bool IsReady => _isProtocolActive;

        /// <summary>
        /// Seeds both dictionaries with identical keys and values and fixes the set of codes that
        /// ReadAllValuesAsync will query. Codes missing from the dictionaries have no entry, and
        /// GetValueAsync's fallback reports 0 for them.
        /// </summary>
        public AirVisionDockVCPProtocol()
        {
            _isProtocolActive = false;
            // The seeds are boxed ints, plus doubles for the two luminance codes. After a
            // successful read or write the entry becomes a boxed uint, so the stored object's
            // runtime type for a code can change over time.
            _vcpSimulatedValues = new Dictionary<AirVisionVCPCode, object>()
            {
                // Initialize the VCPCode enums with a default value.
                // This ensures that GetValueAsync can always return some value.
                {AirVisionVCPCode.VCPCode_Ver, 0},
                {AirVisionVCPCode.VCPCode_DisplayAge, 0},
                {AirVisionVCPCode.VCPCode_UserDefinedMultiJoyset, 0},
                {AirVisionVCPCode.VCPCode_LuminanceRed, 60.0},
                {AirVisionVCPCode.VCPCode_LuminanceBlue, 60.0},
                {AirVisionVCPCode.VCPCode_LowBlueMode, 6},
                {AirVisionVCPCode.VCPCode_Lum8BitRedGain, 100},
                {AirVisionVCPCode.VCPCode_Lum8BitGreenGain, 100},
                {AirVisionVCPCode.VCPCode_Lum8BitBlueGain, 100},
                {AirVisionVCPCode.VCPCode_Gametint_Tintmode, 80},
                {AirVisionVCPCode.VCPCode_Gametint_G_Gain, 80},
                {AirVisionVCPCode.VCPCode_Gametint_B_Gain, 80},
                {AirVisionVCPCode.VCPCode_Gametint_Shift_R, 80},
                {AirVisionVCPCode.VCPCode_Gametint_Shift_G, 80},
                {AirVisionVCPCode.VCPCode_Gametint_Shift_B, 80},
                {AirVisionVCPCode.VCPCode_Brightness_9353, 0},
                {AirVisionVCPCode.VCPCode_VideoCameraMode, 0},
                {AirVisionVCPCode.VCPCode_TriggerCalibration, 0},
                {AirVisionVCPCode.VCPCode_Pixel_Pattern, 0},
                {AirVisionVCPCode.VCPCode_Sharpness, 0},
                {AirVisionVCPCode.VCPCode_Pixel_R, 0},
                {AirVisionVCPCode.VCPCode_Pixel_G, 0},
                {AirVisionVCPCode.VCPCode_Pixel_B, 0},
                {AirVisionVCPCode.VCPCode_Gamma_Slope, 0},
                {AirVisionVCPCode.VCPCode_Gamma_Offset, 0},
                {AirVisionVCPCode.VCPCode_Gamma_DeltaMaxLevel, 0},
                {AirVisionVCPCode.VCPCode_Gamma_MinLevel, 0},
                {AirVisionVCPCode.VCPCode_Gamma_MaxLevel, 0},
                {AirVisionVCPCode.VCPCode_Resolution, 0},
                {AirVisionVCPCode.VCPCode_LumMaximum, 0},
                {AirVisionVCPCode.VCPCode_SpeedMaximum, 0},
                {AirVisionVCPCode.VCPCode_SpeedMaximum_Valid, 0},
                {AirVisionVCPCode.VCPCode_Raw_extention, 0},
                {AirVisionVCPCode.VCPCode_Extension, 0},
                {AirVisionVCPCode.VCPCode_VRRControl, 0},
                {AirVisionVCPCode.VCPCode_0x79, 0},
                {AirVisionVCPCode.VCPCode_0x7A, 0},
                {AirVisionVCPCode.VCPCode_0x85, 0},
                {AirVisionVCPCode.VCPCode_0x7B, 0},
                {AirVisionVCPCode.VCPCode_0x7C, 0},
                {AirVisionVCPCode.VCPCode_0x7D, 0},
                {AirVisionVCPCode.VCPCode_0x89, 0},
                {AirVisionVCPCode.VCPCode_0x7E, 0},
                {AirVisionVCPCode.VCPCode_0x81, 0},
                {AirVisionVCPCode.VCPCode_0x83, 0}
            };
            // Seed maxima equal the seed current values, so a failed first read returns the same
            // number as both current and maximum.
            _vcpSimulatedMaxValues = new Dictionary<AirVisionVCPCode, object>()
            {
                // Initialize the VCPCode enums with a default value.
                // This ensures that GetValueAsync can always return some value.
                {AirVisionVCPCode.VCPCode_Ver, 0},
                {AirVisionVCPCode.VCPCode_DisplayAge, 0},
                {AirVisionVCPCode.VCPCode_UserDefinedMultiJoyset, 0},
                {AirVisionVCPCode.VCPCode_LuminanceRed, 60.0},
                {AirVisionVCPCode.VCPCode_LuminanceBlue, 60.0},
                {AirVisionVCPCode.VCPCode_LowBlueMode, 6},
                {AirVisionVCPCode.VCPCode_Lum8BitRedGain, 100},
                {AirVisionVCPCode.VCPCode_Lum8BitGreenGain, 100},
                {AirVisionVCPCode.VCPCode_Lum8BitBlueGain, 100},
                {AirVisionVCPCode.VCPCode_Gametint_Tintmode, 80},
                {AirVisionVCPCode.VCPCode_Gametint_G_Gain, 80},
                {AirVisionVCPCode.VCPCode_Gametint_B_Gain, 80},
                {AirVisionVCPCode.VCPCode_Gametint_Shift_R, 80},
                {AirVisionVCPCode.VCPCode_Gametint_Shift_G, 80},
                {AirVisionVCPCode.VCPCode_Gametint_Shift_B, 80},
                {AirVisionVCPCode.VCPCode_Brightness_9353, 0},
                {AirVisionVCPCode.VCPCode_VideoCameraMode, 0},
                {AirVisionVCPCode.VCPCode_TriggerCalibration, 0},
                {AirVisionVCPCode.VCPCode_Pixel_Pattern, 0},
                {AirVisionVCPCode.VCPCode_Sharpness, 0},
                {AirVisionVCPCode.VCPCode_Pixel_R, 0},
                {AirVisionVCPCode.VCPCode_Pixel_G, 0},
                {AirVisionVCPCode.VCPCode_Pixel_B, 0},
                {AirVisionVCPCode.VCPCode_Gamma_Slope, 0},
                {AirVisionVCPCode.VCPCode_Gamma_Offset, 0},
                {AirVisionVCPCode.VCPCode_Gamma_DeltaMaxLevel, 0},
                {AirVisionVCPCode.VCPCode_Gamma_MinLevel, 0},
                {AirVisionVCPCode.VCPCode_Gamma_MaxLevel, 0},
                {AirVisionVCPCode.VCPCode_Resolution, 0},
                {AirVisionVCPCode.VCPCode_LumMaximum, 0},
                {AirVisionVCPCode.VCPCode_SpeedMaximum, 0},
                {AirVisionVCPCode.VCPCode_SpeedMaximum_Valid, 0},
                {AirVisionVCPCode.VCPCode_Raw_extention, 0},
                {AirVisionVCPCode.VCPCode_Extension, 0},
                {AirVisionVCPCode.VCPCode_VRRControl, 0},
                {AirVisionVCPCode.VCPCode_0x79, 0},
                {AirVisionVCPCode.VCPCode_0x7A, 0},
                {AirVisionVCPCode.VCPCode_0x85, 0},
                {AirVisionVCPCode.VCPCode_0x7B, 0},
                {AirVisionVCPCode.VCPCode_0x7C, 0},
                {AirVisionVCPCode.VCPCode_0x7D, 0},
                {AirVisionVCPCode.VCPCode_0x89, 0},
                {AirVisionVCPCode.VCPCode_0x7E, 0},
                {AirVisionVCPCode.VCPCode_0x81, 0},
                {AirVisionVCPCode.VCPCode_0x83, 0}
            };
            // Define the set of VCP Codes that are actually supported by the monitor.
            // This is crucial for optimizing the polling logic and avoiding unsupported parameter errors.
            _supportedVcpCodes = new HashSet<AirVisionVCPCode>
            {
                AirVisionVCPCode.VCPCode_LuminanceRed,
                AirVisionVCPCode.VCPCode_LowBlueMode,
                AirVisionVCPCode.VCPCode_Gamma_Offset,
                AirVisionVCPCode.VCPCode_LumMaximum,
                AirVisionVCPCode.VCPCode_SpeedMaximum_Valid,
                AirVisionVCPCode.VCPCode_Raw_extention,
                AirVisionVCPCode.VCPCode_Extension,
                AirVisionVCPCode.VCPCode_VRRControl,
                AirVisionVCPCode.VCPCode_0x79,
                AirVisionVCPCode.VCPCode_0x7A,
                AirVisionVCPCode.VCPCode_0x85,
                AirVisionVCPCode.VCPCode_0x7B,
                AirVisionVCPCode.VCPCode_0x7C,
                AirVisionVCPCode.VCPCode_0x7D,
                AirVisionVCPCode.VCPCode_0x7E,
                AirVisionVCPCode.VCPCode_SpeedMaximum,
                AirVisionVCPCode.VCPCode_0x81,
                AirVisionVCPCode.VCPCode_0x83,
            };
        }

        #region IConnectableProtocol Implementation

        /// <summary>
        /// 設置顯示器 HANDLE。這是 VCP 協議最重要的前置步驟。
        /// </summary>
        public async Task SetMonitorHandlerAsync(object handler)
        {
            // The handle is stored without any check, and a non-null handle does not activate the
            // protocol; ConnectAsync must still be called.
            _monitorHandler = handler;

            // If handler is set to null, it means disconnect/deactivate.
            if (_monitorHandler == null)
            {
                // Deactivating here means a later DisconnectAsync finds the flag false and returns
                // early.
                _isProtocolActive = false;
            }
        }

        /// <summary>
        /// 獲取當前設置的顯示器 HANDLE。
        /// </summary>
        public object GetMonitorHandler() => _monitorHandler;

        /// <summary>
        /// Checks if the physical device is connected.
        /// This is kept for architecture consistency but should NOT be used to overall monitor connectivity status.
        /// Callers should rely on IsConnected for this instead.
        /// </summary>
        public async Task<bool> CheckDeviceConnectedAsync()
        {
            // Returns true whatever the handle or flag state, without contacting the device.
            return true; 
        }

        /// <summary>
        /// 連接並使 VCP 協議進入活動狀態，前提是顯示器 HANDLE 已由 SetMonitorHandlerAsync 設置。
        /// 這會啟用實際的 VCP 讀寫操作。
        /// </summary>
        public async Task ConnectAsync()
        {
            // Crucial check: ensure monitor handle is set before activating the protocol.
            if (_monitorHandler == null)
            {
                // A null handle stops activation, because every VCP call would otherwise cast a
                // null object to IntPtr.
                throw new InvalidOperationException("VCP monitor handler not set. Cannot activate protocol.");
            }

            // Calling ConnectAsync again while active has no effect and does not re-check the
            // device.
            if (_isProtocolActive)
            {
                return;
            }

            // No actual communication with the device occurs here.
            // This method only marks the protocol as "active" given a valid monitor handler has been set.
            _isProtocolActive = true;
        }

        /// <summary>
        /// 停用 VCP 協議。
        /// </summary>
        public async Task DisconnectAsync()
        {
            // When the protocol is inactive this returns early, so a handle that was set but never
            // connected stays stored.
            if (!_isProtocolActive)
            {
                return;
            }
            _monitorHandler = null; // Clear the monitor handle upon disconnect/shutdown
            _isProtocolActive = false;
        }

        /// <summary>
        /// Checks if the protocol is active and the monitor handle is set.
        /// This ensures calls to VCP methods are valid.
        /// </summary>
        private void ThrowIfNotActive()
        {
            if (!_isProtocolActive)
            {
                // Every read and write calls this first, and the message covers both a missing
                // handle and a handle that was set but never activated.
                throw new InvalidOperationException("VCP protocol not active. Monitor handler might not be set or activated.");
            }
        }
        #endregion

        #region IVCPReadWrite Implementation
        public Task<string> GetCapabilityString()
        {
            // Completes at once with an empty string and does not query the device or check the
            // active flag.
            return Task.FromResult(string.Empty);
        }

        /// <summary>
        /// Tries up to four times, and the result depends only on valueRead: exactly 1 gives true,
        /// while 0, 2 or any other value gives false. The success flag only ends the retries early.
        /// Any exception, including an inactive protocol, is logged and yields false.
        /// </summary>
        public async Task<bool> GetToggleValue(AirVisionVCPCode parameter, VCPAPI.ToggleSettings2 item)
        {
            try
            {
                ThrowIfNotActive();
                uint valueRead = 0;
                uint vcpcode = (uint)parameter;

                bool success = false;
                // i runs from 0 to 3, giving four attempts with at most three 50 ms sleeps, 150 ms
                // in total. Thread.Sleep blocks the calling thread because nothing in the method
                // is awaited.
                for (int i = 0; i <= 3; i++)
                {
                    if (i > 0)
                    {
                        Thread.Sleep(50);
                    }
                    // The handle is unboxed on every attempt, so it must still be a boxed IntPtr
                    // here.
                    success = vcpAPI.GetToggleSettingsItem((IntPtr)_monitorHandler, vcpcode, item, ref valueRead);
                    if (success)
                    {
                        break;
                    }
                }

                if (valueRead == 1)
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
                Serilog.Log.Error("[DisplayWidgetCenter::AirVisionDockVCPProtocol::GetToggleValue] Error: " + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Writes a toggle item with the same four-attempt loop. If all attempts fail, the method
        /// returns quietly, and neither cached dictionary is touched.
        /// </summary>
        public async Task SetToggleValue(AirVisionVCPCode parameter, VCPAPI.ToggleSettings2 item, object value)
        {
            try
            {
                ThrowIfNotActive();

                // Convert.ToUInt32 throws for negative, fractional-overflow or non-numeric input;
                // for example, -1 raises OverflowException, which the catch below logs.
                uint valueToWrite = Convert.ToUInt32(value);
                uint vcpcode = (uint)parameter;

                for (int i = 0; i <= 3; i++)
                {
                    if (i > 0)
                    {
                        Thread.Sleep(50);
                    }
                    if (vcpAPI.SetToggleSettingsItem((IntPtr)_monitorHandler, vcpcode, item, valueToWrite))
                    {
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // The log tag names this class differently from the other methods, which matters
                // when searching logs for toggle-write failures.
                Serilog.Log.Error("[DisplayWidgetCenter::SetToggleValue::GetToggleValue] Error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Reads the current and maximum raw values for one code with up to four attempts. On
        /// success both caches are refreshed; on failure the last cached pair is returned instead.
        /// </summary>
        public async Task<DeviceValueInfo> GetValueAsync(AirVisionVCPCode parameter)
        {
            try
            {
                ThrowIfNotActive();
                uint vcpCodeToRead = (uint)parameter;
                uint currentValueRaw = 0;
                uint maxValueRaw = 0;

                bool readResult = false;

                for (int i = 0; i <= 3; i++)
                {
                    if (i > 0)
                    {
                        Thread.Sleep(50);
                    }
                    readResult = vcpAPI.GetVCPCodeBasic((IntPtr)_monitorHandler, vcpCodeToRead, ref currentValueRaw, ref maxValueRaw);
                    if (readResult)
                    {
                        break;
                    }
                }

                if (readResult)
                {
                    // Both entries are overwritten with boxed uints, so the next failed read
                    // returns these values.
                    _vcpSimulatedValues[parameter] = currentValueRaw;
                    _vcpSimulatedMaxValues[parameter] = maxValueRaw;
                    return new DeviceValueInfo(currentValueRaw, maxValueRaw);
                }
                else
                {
                    // For a code never seeded, TryGetValue leaves the out values null and the ?? 0
                    // gives zeros. For example, if VCPCode_LowBlueMode has never been read
                    // successfully, the result is (6, 6) from the seeds; after a successful read
                    // of 3 with a maximum of 10, a later failure returns (3, 10).
                    _vcpSimulatedValues.TryGetValue(parameter, out var storedValue);
                    _vcpSimulatedMaxValues.TryGetValue(parameter, out var maxStoredValue);
                    return new DeviceValueInfo(storedValue ?? 0, maxStoredValue ?? 0);
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::AirVisionDockVCPProtocol::GetValueAsync] Error: " + ex.ToString());
                // Any exception, including an inactive protocol or a failed handle cast, yields
                // (0, 0) rather than the cached pair.
                return new DeviceValueInfo(0, 0);
            }
        }

        /// <summary>
        /// Converts the value, writes it with up to four attempts and caches it on success. Both a
        /// bad value and a failed write are turned into exceptions that the outer catch only logs,
        /// so the caller never sees an error.
        /// </summary>
        public async Task SetValueAsync(AirVisionVCPCode parameter, object value)
        {
            try
            {
                ThrowIfNotActive();

                uint vcpCodeToWrite = (uint)parameter;
                uint valueToWrite;

                try
                {
                    valueToWrite = Convert.ToUInt32(value);
                }
                catch (Exception ex)
                {
                    // Wraps the conversion failure with the code in hex and the runtime type name,
                    // or "null" when no value was given. The outer catch then logs this message.
                    throw new ArgumentException($"Invalid value type for VCP Code 0x{vcpCodeToWrite:X}. Expected uint, got {value?.GetType().Name ?? "null"}.", ex);
                }

                bool writeResult = false;
                for (int i = 0; i <= 3; i++)
                {
                    if (i > 0)
                    {
                        Thread.Sleep(50);
                    }
                    writeResult = vcpAPI.SetVCPCodeBasic((IntPtr)_monitorHandler, vcpCodeToWrite, valueToWrite);
                    if (writeResult)
                    {
                        break;
                    }
                }

                if (writeResult)
                {
                    // Only the current value is cached; the cached maximum keeps whatever the last
                    // successful GetValueAsync stored.
                    _vcpSimulatedValues[parameter] = valueToWrite;
                }
                else
                {
                    // Thrown so the failure goes through the same catch and log path as other
                    // errors, not to reach the caller.
                    throw new InvalidOperationException($"Failed to set VCP Code 0x{vcpCodeToWrite:X} to {valueToWrite}.");
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::AirVisionDockVCPProtocol::SetValueAsync] Error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Builds a fresh result covering every enum value and neither reads nor updates the cached
        /// dictionaries. Unsupported codes, failed reads and genuine zero readings all appear as
        /// (0, 0).
        /// </summary>
        public async Task<Dictionary<AirVisionVCPCode, DeviceValueInfo>> ReadAllValuesAsync()
        {
            // This check sits outside any try block, so unlike the other read and write methods,
            // an inactive protocol throws to the caller here.
            ThrowIfNotActive();
            var allValues = new Dictionary<AirVisionVCPCode, DeviceValueInfo>();

            // Enum.GetValues yields each declared value, so every code except VCPCode_None gets
            // exactly one entry in the result.
            foreach (AirVisionVCPCode code in Enum.GetValues(typeof(AirVisionVCPCode)))
            {
                if (code == AirVisionVCPCode.VCPCode_None) continue;

                // Codes outside the fixed supported set are never sent to the device; they are
                // filled with zeros to keep the result complete.
                if (!_supportedVcpCodes.Contains(code))
                {
                    allValues[code] = new DeviceValueInfo(0u, 0u);
                    continue;
                }

                uint vcpCodeValue = (uint)code;
                uint currentRaw = 0;
                uint maxRaw = 0;
                bool ok = false;
                try
                {
                    for (int i = 0; i <= 3; i++)
                    {
                        if (i > 0)
                        {
                            Thread.Sleep(50);
                        }
                        // currentRaw and maxRaw are passed by ref, so the log line after this call
                        // shows whatever they hold once the attempt returns.
                        ok = ok = vcpAPI.GetVCPCodeBasic((IntPtr)_monitorHandler, vcpCodeValue, ref currentRaw, ref maxRaw);
                        // Logs every attempt, failed ones included, with the code and both values
                        // in hexadecimal, so a code that needs retries produces several log lines.
                        Serilog.Log.Information("[DisplayWidgetCenter::ReadAllValuesAsync] VCPCode: : " + vcpCodeValue.ToString("X") + " currentValue: " + currentRaw.ToString("X") + " maxValue: " + maxRaw.ToString("X"));
                        if (ok)
                        {
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception ends the retry loop for this code only; ok is still false,
                    // because the loop exits as soon as it becomes true, so the code gets (0, 0)
                    // and the scan moves on.
                    Serilog.Log.Error($"[DisplayWidgetCenter::ReadAllValuesAsync] VCPCode: : " + code.ToString() + " Error: " + ex.ToString());
                }

                if (ok)
                {
                    allValues[code] = new DeviceValueInfo(currentRaw, maxRaw);
                }
                else
                {
                    allValues[code] = new DeviceValueInfo(0u, 0u); // Indicate failure
                }
            }
            // The returned dictionary always has an entry for every non-None code, whatever the
            // device answered.
            return allValues;
        }
    }
    #endregion
}
