/*
 * Reads and writes monitor settings as DDC/CI VCP codes, given a monitor handle, and turns some
 * replies into picture-mode and input-source names. Nearly every public accessor maps a feature
 * name to a fixed code and calls SetVCPFeatureInternal or GetVCPFeatureInternal. Those two
 * wrappers take one static lock, sleep 20 ms, call DDCMethods, log at debug level and turn any
 * exception into false. The EzOSD path takes the same lock without the sleep. Some accessors pack
 * or unpack bytes: split-byte saturation and hue, 16-bit halves of a reply, and single bits of the
 * 0xFD toggle word through a read-modify-write. A picture-mode layer translates SplendidGroup
 * values to product-specific codes (0xE3 for ProArt, 0xDC otherwise) and back, and skips a request
 * when it repeats the last mode requested.
 */
using Serilog;
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using static DisplayWidgetCenter.VCPAPI;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Every field is static, so all instances share one DDC lock, one delay setting and one
    /// last-mode cache. Creating several instances neither adds parallel hardware access nor gives
    /// each instance its own mode history.
    /// </summary>
    public class VCPAPI
    {
        /// <summary>
        /// Milliseconds slept while holding _lock before each write through SetVCPFeatureInternal
        /// and each read through GetVCPFeatureInternal. Because the sleep happens inside the lock,
        /// each such call holds the lock for at least 20 ms. Back-to-back calls from any mix of
        /// threads therefore complete no faster than about 50 per second. The field is not
        /// readonly.
        /// </summary>
        private static int Set_Time = 20;
        /// <summary>
        /// One lock for every hardware call this class makes, whatever the monitor handle or
        /// instance. Only one DDC read or write from here is in flight at a time. Monitor locks are
        /// re-entrant, so a thread that already holds it can enter again without blocking.
        /// </summary>
        private static object _lock = new object();

        /// <summary>
        /// Returns with _lock held, and the caller must release it with Monitor.Exit. Each of the
        /// three internal wrappers does this in a finally block. The method first waits up to 5 s.
        /// On timeout it logs a warning naming the thread and callerMethodName, then blocks with no
        /// timeout and logs again once it gets in. It never gives up, so a hung hardware call still
        /// stalls every other caller, but the wait leaves a trace in the log.
        /// </summary>
        static void EnterLockWithDiagnostics(string callerMethodName)
        {
            // This is the common path: the lock is acquired within 5 s and nothing is logged.
            if (Monitor.TryEnter(_lock, TimeSpan.FromSeconds(5)))
                return;
            Log.Warning($"[DisplayWidgetCenter::VCPAPI._lock] ThreadID: {Environment.CurrentManagedThreadId} ({callerMethodName}) has been waiting > 5s for VCPAPI._lock - a hardware DDC/CI call may be stuck.");
            // Timing starts only here, after the timed attempt has failed, and the second warning
            // reports this Stopwatch's elapsed seconds.
            var sw = Stopwatch.StartNew();
            Monitor.Enter(_lock);
            Log.Warning($"[DisplayWidgetCenter::VCPAPI._lock] ThreadID: {Environment.CurrentManagedThreadId} ({callerMethodName}) acquired VCPAPI._lock after waiting {sw.Elapsed.TotalSeconds:F1}s total.");
        }

        /// <summary>
        /// Raw write of any code and value through the same delayed, locked and logged path as the
        /// named setters. SetVCPCodeSplitBytes builds on it. In the debug log this call appears
        /// under the caller name SetVCPCodeBasic.
        /// </summary>
        public bool SetVCPCodeBasic(IntPtr hMonitor, uint code, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, code, dwNewValue);
        }

        /// <summary>
        /// Raw read counterpart. currentValue and maxValue come back exactly as the monitor reply
        /// gives them, with no splitting of 16-bit halves.
        /// </summary>
        public bool GetVCPCodeBasic(IntPtr hMonitor, uint code, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, code, ref currentValue, ref maxValue);
        }

        // ============================================================
        // SplitByte DDC/CI write helpers
        // ============================================================

        /// <summary>
        /// Determines whether a VCP code uses split-byte encoding.
        /// </summary>
        public static bool IsSplitByteVCPCode(uint code)
        {
            // True for twelve codes: the six saturation codes 0x59 to 0x5E and the six hue codes
            // 0x9B to 0xA0. These are the same codes that have Physical setters and split-reading
            // getters further down.
            return code == 0x59 || code == 0x5A || code == 0x5B
                || code == 0x5C || code == 0x5D || code == 0x5E   // Saturation R-Y
                || code == 0x9B || code == 0x9C || code == 0x9D
                || code == 0x9E || code == 0x9F || code == 0xA0;  // Hue R-Y
        }

        /// <summary>
        /// Determines whether a split-byte VCP code is a hue code.
        /// </summary>
        public static bool IsSplitByteHueCode(uint code)
        {
            // A subset of IsSplitByteVCPCode. SetVCPCodeSplitBytes uses it to skip the separate
            // low-byte write for hue codes.
            return code == 0x9B || code == 0x9C || code == 0x9D
                || code == 0x9E || code == 0x9F || code == 0xA0;
        }

        /// <summary>
        /// Writes a split-byte VCP code.
        /// Strategy:
        ///   - If the high byte is 0, the value is written unchanged.
        ///   - Otherwise the high byte is written first; the low byte is then written separately for non-hue codes.
        /// </summary>
        public bool SetVCPCodeSplitBytes(IntPtr hMonitor, uint code, uint value)
        {
            // Only bits 8 to 15 and 0 to 7 are kept. For 0x0305, first is 3 and second is 5. Bits
            // above 15 are dropped on the split path below, but they are still sent when first is
            // 0, because that path writes value unchanged.
            uint first = (value >> 8) & 0xFF, second = value & 0xFF;
            if (first == 0)
                return SetVCPCodeBasic(hMonitor, code, value);

            // The high byte is written back in place with a zero low byte. For 0x0305 this sends
            // 0x0300.
            bool ok = SetVCPCodeBasic(hMonitor, code, first << 8);

            // For a non-hue code such as 0x59 with value 0x0305, 0x05 is sent after 0x0300. A hue
            // code such as 0x9B gets only 0x0300, and a zero low byte is never sent. The two
            // writes take the lock separately and each waits 20 ms, and the second write is
            // attempted even when the first returned false.
            if (second != 0 && !IsSplitByteHueCode(code))
            {
                // The &= keeps ok true only if both writes reported success.
                ok &= SetVCPCodeBasic(hMonitor, code, second);
            }

            return ok;
        }

        /// <summary>
        /// Fast path for OSD key presses. It uses the same lock and the same catch-and-return-false
        /// handling as SetVCPFeatureInternal, but it has no Set_Time sleep and no debug log, so a
        /// press waits only for the lock. In the shown code only SetEzOSD calls it.
        /// </summary>
        private bool SetVCPFeatureInternalForEzOSD(IntPtr hMonitor, uint dwVCPCode, uint dwNewValue)
        {
            EnterLockWithDiagnostics(nameof(SetVCPFeatureInternalForEzOSD));
            try
            {
                return DDCMethods.SetVCPFeature(hMonitor, dwVCPCode, dwNewValue);
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::SetVCPFeatureInternalFast] Error: " + ex.ToString());
                return false;
            }
            finally
            {
                // Runs on every exit, including the return inside try, so the lock taken by
                // EnterLockWithDiagnostics is always released once.
                Monitor.Exit(_lock);
            }
        }

        /// <summary>
        /// Core write used by almost every setter. It locks, sleeps Set_Time, calls
        /// DDCMethods.SetVCPFeature, logs the outcome at debug level and returns the result. An
        /// exception thrown anywhere inside the try, including from building the log message,
        /// becomes false with an error log. The finally block releases the lock in every case.
        /// </summary>
        private bool SetVCPFeatureInternal(IntPtr hMonitor, uint dwVCPCode, uint dwNewValue)
        {
            EnterLockWithDiagnostics(nameof(SetVCPFeatureInternal));
            try
            {
                bool results = false;

                // delay 20 ms to reduce errors or delays that occur when setting a lot of VCP codes
                Thread.Sleep(Set_Time);

                // The 20 ms sleep has already elapsed while the lock was held, so each hardware
                // write is spaced at least Set_Time after the previous locked call.
                results = DDCMethods.SetVCPFeature(hMonitor, dwVCPCode, dwNewValue);

                // Frame 1 is the method that called SetVCPFeatureInternal, for example
                // SetBrightness or SetToggleSettingsItem. The debug line therefore names the
                // public entry point rather than this wrapper. The stack walk happens while the
                // lock is still held.
                var caller = new StackTrace().GetFrame(1).GetMethod().Name;
                // The code is formatted in hex and the value in decimal. SetBrightness with 50
                // logs "Code: 0x10, Value: 50" together with the result and the caller name.
                string msg = string.Format("[DisplayWidgetCenter::{3}] Result: {0}, Code: 0x{1:X}, Value: {2}", results, dwVCPCode, dwNewValue, caller);
                Log.Debug(msg);

                return results;
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::SetVCPFeatureInternal] Error: " + ex.ToString());
                return false;
            }
            finally
            {
                Monitor.Exit(_lock);
            }
        }

        /// <summary>
        /// Core read, paired with SetVCPFeatureInternal: the same lock, sleep, logging and
        /// exception handling. currentValue and maxValue go by ref straight to DDCMethods. After a
        /// failed read they hold whatever the callee left in them, starting from the values the
        /// caller passed in. That is why the split getters copy into zeroed locals and overwrite
        /// their outputs on failure.
        /// </summary>
        private bool GetVCPFeatureInternal(IntPtr hMonitor, uint dwVCPCode, ref uint currentValue, ref uint maxValue)
        {
            EnterLockWithDiagnostics(nameof(GetVCPFeatureInternal));
            try
            {
                bool results = false;

                // delay 20 ms to reduce errors or delays that occur when accessing a lot of VCP codes
                Thread.Sleep(Set_Time);

                results = DDCMethods.GetVCPFeatureAndVCPFeatureReply(hMonitor, dwVCPCode, IntPtr.Zero, ref currentValue, ref maxValue);

                // As in the write path, this names the immediate caller, such as GetBrightness or
                // GetToggleSettingsItem, in the debug line. Current and max are logged in decimal.
                var caller = new StackTrace().GetFrame(1).GetMethod().Name;
                string msg = string.Format("[DisplayWidgetCenter::{4}] Result: {0}, Code: 0x{1:X}, Current: {2}, Max: {3}", results, dwVCPCode, currentValue, maxValue, caller);
                Log.Debug(msg);

                return results;
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::GetVCPFeatureInternal] Error: " + ex.ToString());
                return false;
            }
            finally
            {
                Monitor.Exit(_lock);
            }
        }

        /// <summary>
        /// Changes one bit group of a bitmask code (0xFD in every shown caller) and leaves the
        /// other toggles as they were. It reads the whole word, clears or sets the item's bits, and
        /// writes the word back. The read and the write each take and release the lock with their
        /// own 20 ms sleep, so the call takes at least 40 ms. Other calls can run between the read
        /// and the write.
        /// </summary>
        public bool SetToggleSettingsItem(IntPtr hMonitor, uint dwVCPCode, ToggleSettings2 item, uint dwNewValue)
        {
            uint currentValue = 0, maxValue = 0;

            // If the read fails, nothing is written and false is returned, so the other bits are
            // not overwritten with values that were never read.
            if (!GetVCPFeatureInternal(hMonitor, dwVCPCode, ref currentValue, ref maxValue))
                return false;

            // Worked example with a read of 0x0105: item Sniper (4) and value 0 gives 0x0101, and
            // item VRR (1) and value 1 leaves 0x0105. Any other dwNewValue, such as 2, changes no
            // bit, but the word as read is still written back.
            if (dwNewValue == 0) // 關閉
            {
                currentValue &= ~(uint)item;
            }
            else if (dwNewValue == 1) // 開啟
            {
                currentValue |= (uint)item;
            }

            // Always writes the full word, including bits belonging to other toggles. The maxValue
            // from the read is not used.
            return SetVCPFeatureInternal(hMonitor, dwVCPCode, currentValue);
        }
        /// <summary>
        /// Reports the masked bits, not 0 or 1. OLEDDisplaySaver (8) reads back as 8 when set and 0
        /// when clear, so a set bit is recognised by a nonzero value. The success flag comes only
        /// from the return value.
        /// </summary>
        public bool GetToggleSettingsItem(IntPtr hMonitor, uint dwVCPCode, ToggleSettings2 item, ref uint statusValue)
        {
            uint currentValue = 0, maxValue = 0;

            statusValue = 0;
            bool results = GetVCPFeatureInternal(hMonitor, dwVCPCode, ref currentValue, ref maxValue);

            // This mask is applied whether or not the read succeeded. After a failure it reflects
            // whatever currentValue holds, which starts at 0.
            statusValue = currentValue & (uint)item;
            var caller = new StackTrace().GetFrame(1).GetMethod().Name;

            return results;
        }

        //Non-Pro Art usage
        public bool SetRestoreFactoryDefaults(IntPtr hMonitor)
        {
            // A one-shot command that sends the fixed value 1 to code 0x04 and reads nothing back.
            // SetReset uses a different code, 0xEC.
            return SetVCPFeatureInternal(hMonitor, 0x4, 0x1);
        }

        //Pro Art usage
        public bool SetRestoreColorFactoryDefaults(IntPtr hMonitor)
        {
            // The ProArt counterpart sends the same fixed value 1, but to code 0x08.
            return SetVCPFeatureInternal(hMonitor, 0x8, 0x1);
        }
        /// <summary>
        /// Writes code 0x0F, the same code that GetCaliCtrlOControlMode reads.
        /// </summary>
        public bool SetCaliCtrlOControlMode(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0xF, dwNewValue);
        }

        /// <summary>
        /// Writes code 0x10 with the value exactly as given. There is no clamping against the
        /// maxValue that GetBrightness reports. SetGameVisualByGroup also uses this setter to put
        /// brightness back after an sRGB switch.
        /// </summary>
        public bool SetBrightness(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0x10, dwNewValue);
        }

        /// <summary>
        /// Contrast on code 0x12. As with every plain setter here, the value is not checked against
        /// the reported maximum.
        /// </summary>
        public bool SetContrast(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0x12, dwNewValue);
        }

        /// <summary>
        /// Writes code 0x14, which both GetColorPreset and GetColorTemp read.
        /// </summary>
        public bool SetColorPreset(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0x14, dwNewValue);
        }

        /// <summary>
        /// Red, green and blue gains use 0x16, 0x18 and 0x1A. The matching out-parameter getters
        /// split the reply into a current value and a factory default.
        /// </summary>
        public bool SetRedGain(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0x16, dwNewValue);
        }

        public bool SetGreenGain(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0x18, dwNewValue);
        }

        public bool SetBlueGain(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0x1A, dwNewValue);
        }
        /// <summary>
        /// Writes code 0x49, the same code GetColorWeakness reads.
        /// </summary>
        public bool SetColorWeakness(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0x49, dwNewValue);
        }
        /// <summary>
        /// The plain setter sends the whole value as given. SetPhysicalRedSaturation below moves
        /// one byte into the high byte instead.
        /// </summary>
        public bool SetRedSaturation(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0x59, dwNewValue);
        }

        /// <summary>
        /// Physical mode: writes the low byte of the value into the high byte of VCP 0x59.
        /// </summary>
        public bool SetPhysicalRedSaturation(IntPtr hMonitor, uint dwNewValue)
        {
            // For example, 0x1234 becomes 0x3400 and 0x32 becomes 0x3200. The low byte of the
            // written word is always zero and anything above 8 bits is dropped.
            // SetVCPCodeSplitBytes instead takes its high byte from bits 8 to 15 of its argument.
            uint value = ((dwNewValue & 0xFF) << 8);
            return SetVCPFeatureInternal(hMonitor, 0x59, value);
        }

        public bool SetYellowSaturation(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0x5A, dwNewValue);
        }

        /// <summary>
        /// Physical mode: writes the low byte of the value into the high byte of VCP 0x5A.
        /// </summary>
        public bool SetPhysicalYellowSaturation(IntPtr hMonitor, uint dwNewValue)
        {
            // This Physical setter shifts the byte the same way as SetPhysicalRedSaturation; only
            // the code differs (0x5A).
            uint value = ((dwNewValue & 0xFF) << 8);
            return SetVCPFeatureInternal(hMonitor, 0x5A, value);
        }

        public bool SetGreenSaturation(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0x5B, dwNewValue);
        }

        /// <summary>
        /// Physical mode: writes the low byte of the value into the high byte of VCP 0x5B.
        /// </summary>
        public bool SetPhysicalGreenSaturation(IntPtr hMonitor, uint dwNewValue)
        {
            uint value = ((dwNewValue & 0xFF) << 8);
            return SetVCPFeatureInternal(hMonitor, 0x5B, value);
        }

        public bool SetCyanSaturation(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0x5C, dwNewValue);
        }

        /// <summary>
        /// Physical mode: writes the low byte of the value into the high byte of VCP 0x5C.
        /// </summary>
        public bool SetPhysicalCyanSaturation(IntPtr hMonitor, uint dwNewValue)
        {
            uint value = ((dwNewValue & 0xFF) << 8);
            return SetVCPFeatureInternal(hMonitor, 0x5C, value);
        }

        public bool SetBlueSaturation(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0x5D, dwNewValue);
        }

        /// <summary>
        /// Physical mode: writes the low byte of the value into the high byte of VCP 0x5D.
        /// </summary>
        public bool SetPhysicalBlueSaturation(IntPtr hMonitor, uint dwNewValue)
        {
            uint value = ((dwNewValue & 0xFF) << 8);
            return SetVCPFeatureInternal(hMonitor, 0x5D, value);
        }

        public bool SetMagentaSaturation(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0x5E, dwNewValue);
        }

        /// <summary>
        /// Physical mode: writes the low byte of the value into the high byte of VCP 0x5E.
        /// </summary>
        public bool SetPhysicalMagentaSaturation(IntPtr hMonitor, uint dwNewValue)
        {
            uint value = ((dwNewValue & 0xFF) << 8);
            return SetVCPFeatureInternal(hMonitor, 0x5E, value);
        }

        /// <summary>
        /// Writes input source on code 0x60. GetSourceTypeFromTable names the low byte of a value
        /// read back from the same code, for example 0x11 for HDMI 1.
        /// </summary>
        public bool SetInputSource(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0x60, dwNewValue);
        }

        /// <summary>
        /// Audio volume on code 0x62, with the value passed through unchanged.
        /// </summary>
        public bool SetAudioVolume(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0x62, dwNewValue);
        }

        /// <summary>
        /// Code 0x6B is also read by both GetBacklightLevelWhite and GetBacklight.
        /// </summary>
        public bool SetBacklightLevelWhite(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0x6B, dwNewValue);
        }

        /// <summary>
        /// The three offsets use 0x6C, 0x6E and 0x70. GetBlackLevelRed, GetBlackLevelGreen and
        /// GetBlackLevelBlue read the same codes.
        /// </summary>
        public bool SetRedOffset(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0x6C, dwNewValue);
        }

        public bool SetGreenOffset(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0x6E, dwNewValue);
        }

        public bool SetBlueOffset(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0x70, dwNewValue);
        }

        /// <summary>
        /// Sharpness on code 0x87, the same code GetSharpness reads.
        /// </summary>
        public bool SetSharpness(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0x87, dwNewValue);
        }

        /// <summary>
        /// Gamma on code 0x72, the same code GetGamma reads.
        /// </summary>
        public bool SetGamma(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0x72, dwNewValue);
        }

        /// <summary>
        /// 0x8a here and 0x8A in GetSaturation are the same code written in different case.
        /// </summary>
        public bool SetSaturation(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0x8a, dwNewValue);
        }

        public bool SetHue(IntPtr hMonitor, uint dwNewValue)
        {
            // Global hue uses 0x90. The six per-colour hue codes 0x9B to 0xA0 follow, each with a
            // Physical variant.
            return SetVCPFeatureInternal(hMonitor, 0x90, dwNewValue);
        }

        public bool SetRedHue(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0x9B, dwNewValue);
        }

        /// <summary>
        /// Physical mode: writes the low byte of the value into the high byte of VCP 0x9B.
        /// </summary>
        public bool SetPhysicalRedHue(IntPtr hMonitor, uint dwNewValue)
        {
            // Same byte move as the saturation Physical setters: 0x0A becomes 0x0A00 on 0x9B. Only
            // the high byte of the written word is nonzero.
            uint value = ((dwNewValue & 0xFF) << 8);
            return SetVCPFeatureInternal(hMonitor, 0x9B, value);
        }

        public bool SetYellowHue(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0x9C, dwNewValue);
        }

        /// <summary>
        /// Physical mode: writes the low byte of the value into the high byte of VCP 0x9C.
        /// </summary>
        public bool SetPhysicalYellowHue(IntPtr hMonitor, uint dwNewValue)
        {
            uint value = ((dwNewValue & 0xFF) << 8);
            return SetVCPFeatureInternal(hMonitor, 0x9C, value);
        }

        public bool SetGreenHue(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0x9D, dwNewValue);
        }

        /// <summary>
        /// Physical mode: writes the low byte of the value into the high byte of VCP 0x9D.
        /// </summary>
        public bool SetPhysicalGreenHue(IntPtr hMonitor, uint dwNewValue)
        {
            uint value = ((dwNewValue & 0xFF) << 8);
            return SetVCPFeatureInternal(hMonitor, 0x9D, value);
        }

        public bool SetCyanHue(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0x9E, dwNewValue);
        }

        /// <summary>
        /// Physical mode: writes the low byte of the value into the high byte of VCP 0x9E.
        /// </summary>
        public bool SetPhysicalCyanHue(IntPtr hMonitor, uint dwNewValue)
        {
            uint value = ((dwNewValue & 0xFF) << 8);
            return SetVCPFeatureInternal(hMonitor, 0x9E, value);
        }

        public bool SetBlueHue(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0x9F, dwNewValue);
        }

        /// <summary>
        /// Physical mode: writes the low byte of the value into the high byte of VCP 0x9F.
        /// </summary>
        public bool SetPhysicalBlueHue(IntPtr hMonitor, uint dwNewValue)
        {
            uint value = ((dwNewValue & 0xFF) << 8);
            return SetVCPFeatureInternal(hMonitor, 0x9F, value);
        }

        public bool SetMagentaHue(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0xA0, dwNewValue);
        }

        /// <summary>
        /// Physical mode: writes the low byte of the value into the high byte of VCP 0xA0.
        /// </summary>
        public bool SetPhysicalMagentaHue(IntPtr hMonitor, uint dwNewValue)
        {
            uint value = ((dwNewValue & 0xFF) << 8);
            return SetVCPFeatureInternal(hMonitor, 0xA0, value);
        }


        /// <summary>
        /// SetRapidRendering and SetComfortRate both write code 0xB3 unchanged. The method name is
        /// the only difference between them.
        /// </summary>
        public bool SetRapidRendering(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0xB3, dwNewValue);
        }

        public bool SetComfortRate(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0xB3, dwNewValue);
        }

        /// <summary>
        /// Writes code 0xCC, which SetLanguage also writes.
        /// </summary>
        public bool SetOSDLanguage(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0xCC, dwNewValue);
        }

        /// <summary>
        /// Power delivery input and output use 0xD8 and 0xD9, with the values sent unchanged.
        /// </summary>
        public bool SetPowerDeliveryInput(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0xD8, dwNewValue);
        }

        public bool SetPowerDeliveryOutput(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0xD9, dwNewValue);
        }

        /// <summary>
        /// Sends a picture mode. ProArt goes to 0xE3, the code SetCrosshair also writes, and every
        /// other line goes to 0xDC. The value is adjusted first so that it matches what the
        /// picture-mode reply decoding further down expects.
        /// </summary>
        public bool SetDisplayMode(IntPtr hMonitor, uint dwNewValue, ProductLine productLine, bool isSRGBCalibration)
        {
            if (productLine == ProductLine.ProArt)
            {
                //HDR sub-modes are sent as they are; other modes go into the high byte with the low byte filled
                if (dwNewValue != 3840 && dwNewValue != 3841 && dwNewValue != 3842 // HDR PQ DCI
                    && dwNewValue != 4096 && dwNewValue != 4097 && dwNewValue != 4098 // HDR PQ BT.2020
                    && dwNewValue != 4607 && dwNewValue != 4863 && dwNewValue != 4867 && dwNewValue != 4868 // HDR Dolby Vision
                    && dwNewValue != 5120 && dwNewValue != 5121 && dwNewValue != 5122 // HDR PQ
                    && dwNewValue < 256)
                {
                    dwNewValue = (dwNewValue << 8) | 0xFF;
                }

                return SetVCPFeatureInternal(hMonitor, 0xE3, dwNewValue);
            }
            else
            {
                //除了mouse right key 選到SRGB的mode==0x20 ，指定到mode==0x0A 又對應到VCP 值為3(0x03)
                if (productLine == ProductLine.Gaming && isSRGBCalibration == true && dwNewValue == 3)
                {
                    dwNewValue = 10;
                }
                return SetVCPFeatureInternal(hMonitor, 0xDC, dwNewValue);
            }
        }
        /// <summary>
        /// Variant without an sRGB flag parameter that reads the static DeviceStatus.Series and
        /// DisplayVariables.IsSRGBCalibration instead. Its ProArt branch leaves the low byte zero,
        /// so 5 becomes 0x0500, while SetDisplayMode sends 0x05FF. ProArtModeValue reduces both
        /// replies to 5.
        /// </summary>
        public bool SetDisplayModeByProduct(IntPtr hMonitor, uint dwNewValue, ProductLine product)
        {
            if (product == ProductLine.ProArt)
            {
                //HDR sub-modes are sent as they are; other modes go into the high byte
                if (dwNewValue != 3840 && dwNewValue != 3841 && dwNewValue != 3842 // HDR PQ DCI
                    && dwNewValue != 4096 && dwNewValue != 4097 && dwNewValue != 4098 // HDR PQ BT.2020
                    && dwNewValue != 4607 && dwNewValue != 4863 && dwNewValue != 4867 && dwNewValue != 4868 // HDR Dolby Vision
                    && dwNewValue != 5120 && dwNewValue != 5121 && dwNewValue != 5122 // HDR PQ
                    && dwNewValue < 256)
                {
                    dwNewValue <<= 8; //final value = high 8bits << 8 + low 8bits(app current table)
                }

                return SetVCPFeatureInternal(hMonitor, 0xE3, dwNewValue);
            }
            else
            {
                //除了mouse right key 選到SRGB的mode==0x20 ，指定到mode==0x0A 又對應到VCP 值為3(0x03)
                if (DeviceStatus.Series == 0 && DisplayVariables.IsSRGBCalibration == true && dwNewValue == 3)
                {
                    dwNewValue = 10;
                }
                return SetVCPFeatureInternal(hMonitor, 0xDC, dwNewValue);
            }
        }

        /// <summary>
        /// Overdrive on code 0xE0, with the value sent unchanged.
        /// </summary>
        public bool SetOverDrive(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0xE0, dwNewValue);
        }

        /// <summary>
        /// Code 0x4B, the same code GetTripleMode reads.
        /// </summary>
        public bool SetTripleMode(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0x4B, dwNewValue);
        }

        /// <summary>
        /// Writes code 0xEE. SetPowerSaving also sends to 0xEE when isNewVCP is false.
        /// </summary>
        public bool SetELMB(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0xEE, dwNewValue);
        }

        /// <summary>
        /// 0xC5 and 0xD3 are plain pass-through writes of the given value.
        /// </summary>
        public bool SetOLEDAntiFlicker(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0xC5, dwNewValue);
        }

        public bool SetAspectControl(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0xD3, dwNewValue);
        }

        /// <summary>
        /// With isNewVCP set, only the ASCR bit (2) of 0xFD changes, through a read-modify-write.
        /// Otherwise the whole value goes to 0xE1, the code SetPowerSaving uses when isNewVCP is
        /// set.
        /// </summary>
        public bool SetASCR(IntPtr hMonitor, uint dwNewValue, bool isNewVCP)
        {
            if (isNewVCP)
                return SetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.ASCR, dwNewValue);
            else
                return SetVCPFeatureInternal(hMonitor, 0xE1, dwNewValue);
        }

        /// <summary>
        /// With isNewVCP set the value goes to 0xE2. Otherwise it goes to 0xF8, which
        /// SetProArtPIPPBPColorSetting and SetOLEDReminder also write. GetHDR reads with the same
        /// choice.
        /// </summary>
        public bool SetHDRCurve(IntPtr hMonitor, uint dwNewValue, bool isNewVCP)
        {
            bool results = false;

            if (isNewVCP)
                results = SetVCPFeatureInternal(hMonitor, 0xE2, dwNewValue);
            else
                results = SetVCPFeatureInternal(hMonitor, 0xF8, dwNewValue);

            return results;
        }

        /// <summary>
        /// Writes 0xE3 unchanged. This is the same code the ProArt branch of SetDisplayMode uses,
        /// but without any byte adjustment.
        /// </summary>
        public bool SetCrosshair(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0xE3, dwNewValue);
        }

        /// <summary>
        /// SetGamePlusTimer and SetProArtInputRange both write code 0xE4.
        /// </summary>
        public bool SetGamePlusTimer(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0xE4, dwNewValue);
        }

        public bool SetProArtInputRange(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0xE4, dwNewValue);
        }

        /// <summary>
        /// SetShadowBoost and SetDynamicDimming both write code 0xE5.
        /// </summary>
        public bool SetShadowBoost(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0xE5, dwNewValue);
        }

        public bool SetDynamicDimming(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0xE5, dwNewValue);
        }

        /// <summary>
        /// 0xE6, 0xE7, 0xE8 and 0xEA follow as single-code pass-through setters.
        /// </summary>
        public bool SetBlueLightFilter(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0xE6, dwNewValue);
        }

        public bool SetDisplayAlignment(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0xE7, dwNewValue);
        }

        public bool SetGamePlusPosition(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0xE8, dwNewValue);
        }

        public bool SetFPSCounter(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0xEA, dwNewValue);
        }

        /// <summary>
        /// The enum is cast to uint and sent to 0xEB on the fast path, with no 20 ms sleep and no
        /// debug log. Values run from Close (0) to SelfCalibration (12).
        /// </summary>
        public bool SetEzOSD(IntPtr hMonitor, OSDOperate behavior)
        {
            return SetVCPFeatureInternalForEzOSD(hMonitor, 0xEB, (uint)behavior);
        }
        /// <summary>
        /// Writes 0xEC with the caller's value. This differs from SetRestoreFactoryDefaults, which
        /// sends a fixed 1 to 0x04.
        /// </summary>
        public bool SetReset(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0xEC, dwNewValue);
        }

        /// <summary>
        /// The pairing mirrors SetASCR and SetELMB. New VCP power saving uses 0xE1, the code old
        /// ASCR uses. Old power saving uses 0xEE, the code SetELMB uses.
        /// </summary>
        public bool SetPowerSaving(IntPtr hMonitor, uint dwNewValue, bool isNewVCP)
        {
            if (isNewVCP)
                return SetVCPFeatureInternal(hMonitor, 0xE1, dwNewValue);
            else
                return SetVCPFeatureInternal(hMonitor, 0xEE, dwNewValue);
        }

        /// <summary>
        /// SetRestReminder and SetProximitySensor both write 0xED. SetNeoProximitySensor packs two
        /// bytes into the same code.
        /// </summary>
        public bool SetRestReminder(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0xED, dwNewValue);
        }

        public bool SetProximitySensor(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0xED, dwNewValue);
        }

        /// <summary>
        /// SetAuraSync, SetBlackLevelSignal and SetDualDisplayMode all write 0xF2 unchanged.
        /// </summary>
        public bool SetAuraSync(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0xF2, dwNewValue);
        }

        public bool SetBlackLevelSignal(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0xF2, dwNewValue);
        }

        public bool SetDualDisplayMode(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0xF2, dwNewValue);
        }

        public bool SetKVMMode(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0xF3, dwNewValue);
        }

        public bool SetPxPMode(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0xF4, dwNewValue);
        }

        public bool SetPIPPBPSource(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0xF5, dwNewValue);
        }

        /// <summary>
        /// SetPIPPBPColorSetting and SetPIPPBPSource2 both write code 0xF6.
        /// </summary>
        public bool SetPIPPBPColorSetting(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0xF6, dwNewValue);
        }

        public bool SetPIPPBPSource2(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0xF6, dwNewValue);
        }

        public bool SetPIPPBPSizeAndSound(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0xF7, dwNewValue);
        }

        /// <summary>
        /// 0xF8 is shared with SetOLEDReminder and with the non-new-VCP path of SetHDRCurve.
        /// </summary>
        public bool SetProArtPIPPBPColorSetting(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0xF8, dwNewValue);
        }

        /// <summary>
        /// Unlike the setters that take an isNewVCP parameter, this one reads the global
        /// DisplayVariables.IsNewVCP. When that flag is not true it returns false without any
        /// hardware access or log entry. GetOLEDScreenMove reads 0xF9 regardless of the flag.
        /// </summary>
        public bool SetOLEDScreenMove(IntPtr hMonitor, uint dwNewValue)
        {
            if (DisplayVariables.IsNewVCP == true)
                return SetVCPFeatureInternal(hMonitor, 0xF9, dwNewValue);

            return false;
        }

        public bool SetOLEDReminder(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0xF8, dwNewValue);
        }

        /// <summary>
        /// OLED protection intensity and motion sensitivity use 0x45 and 0x47, which are read back
        /// by the matching getters.
        /// </summary>
        public bool SetOLEDProtectionIntensity(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0x45, dwNewValue);
        }

        public bool SetOLEDMotionSensitivity(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0x47, dwNewValue);
        }

        public bool SetNeoProximitySensor(IntPtr hMonitor, uint screenOffMinutes, uint distanceSelection)
        {
            // The minutes go in the high byte and the distance in the low byte, each limited to 8
            // bits. 5 minutes with distance 2 gives 0x0502, written to 0xED. GetNeoProximitySensor
            // splits the reply the same way.
            UInt32 value = ((screenOffMinutes & 0xFF) << 8) | (distanceSelection & 0xFF);
            return SetProximitySensor(hMonitor, value);
        }

        public bool SetPositionSensorSave(IntPtr hMonitor)
        {
            // Sends a fixed 1 to 0x2F. The position values are read from 0x21, 0x23 and 0x25, and
            // the last saved ones from 0x27, 0x2B and 0x2D.
            return SetVCPFeatureInternal(hMonitor, 0x2f, 0x1);
        }

        public bool SetShortcuts(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0xFB, dwNewValue);
        }

        /// <summary>
        /// VRR is bit value 1 in the 0xFD toggle word, changed through SetToggleSettingsItem so the
        /// other bits are kept.
        /// </summary>
        public bool SetVRR(IntPtr hMonitor, uint dwNewValue)
        {
            return SetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.VRR, dwNewValue);
        }

        public bool SetHDRPreview(IntPtr hMonitor, uint dwNewValue)
        {
            // ToggleSettings2.HDRPreview also equals 1, so passing VRR here changes the same bit
            // that SetVRR changes.
            return SetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.VRR, dwNewValue);
        }

        public bool SetSniperOn(IntPtr hMonitor, uint dwNewValue)
        {
            // Sniper is bit value 4, shared in ToggleSettings2 with PresetLock and
            // ExportPhotosVideos.
            return SetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.Sniper, dwNewValue);
        }

        public bool SetOLEDDisplaySaver(IntPtr hMonitor, uint dwNewValue)
        {
            return SetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.OLEDDisplaySaver, dwNewValue);
        }

        public bool SetOLEDPixelCleaning(IntPtr hMonitor, uint dwNewValue)
        {
            return SetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.OLEDPixelCleaning, dwNewValue);
        }

        /// <summary>
        /// isAirVision picks bit value 2048 instead of 256. Both variants are read-modify-writes on
        /// 0xFD.
        /// </summary>
        public bool SetFrameRateBoost(IntPtr hMonitor, uint dwNewValue, bool isAirVision)
        {
            if (isAirVision)
                return SetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.AirVisionFrameRateBoost, dwNewValue);
            else
                return SetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.FrameRateBoost, dwNewValue);
        }

        public bool SetOLEDAdjustLogo(IntPtr hMonitor, uint dwNewValue)
        {
            return SetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.OLEDAdjustLogo, dwNewValue);
        }

        public bool SetOLEDUniformBrightness(IntPtr hMonitor, uint dwNewValue)
        {
            return SetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.OLEDUniformBrightness, dwNewValue);
        }

        public bool SetOLEDClearPixel(IntPtr hMonitor, uint dwNewValue)
        {
            return SetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.OLEDClearPixel, dwNewValue);
        }

        public bool SetOLEDTaskbarDetection(IntPtr hMonitor, uint dwNewValue)
        {
            // AirVisionFrameRateBoost and OLEDTaskbarDetection both equal 2048, so this changes
            // the bit named OLEDTaskbarDetection.
            return SetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.AirVisionFrameRateBoost, dwNewValue);
        }

        public bool SetOLEDBoundaryDetection(IntPtr hMonitor, uint dwNewValue)
        {
            return SetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.OLEDBoundaryDetection, dwNewValue);
        }

        public bool SetOLEDOuterDimmingControl(IntPtr hMonitor, uint dwNewValue)
        {
            return SetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.OLEDOuterDimmingControl, dwNewValue);
        }

        public bool SetOLEDGlobalDimmingControl(IntPtr hMonitor, uint dwNewValue)
        {
            return SetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.OLEDGlobalDimmingControl, dwNewValue);
        }

        /// <summary>
        /// FrameRateBoost equals SpatialAnchor (256), so this changes the bit named SpatialAnchor.
        /// </summary>
        public bool SetSpatialAnchorControl(IntPtr hMonitor, uint dwNewValue)
        {
            return SetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.FrameRateBoost, dwNewValue);
        }

        /// <summary>
        /// OLEDClearPixel equals Stabilizer and SensorCalibration (128). This setter and
        /// SetSensorCalibrationControl change the same bit.
        /// </summary>
        public bool SetStabilizerControl(IntPtr hMonitor, uint dwNewValue)
        {
            return SetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.OLEDClearPixel, dwNewValue);
        }

        /// <summary>
        /// OLEDAdjustLogo equals BrightnessBoost and AutoTransparency (32), the bit also changed by
        /// SetAutoTransparencyControl.
        /// </summary>
        public bool SetBrightnessBoostControl(IntPtr hMonitor, uint dwNewValue)
        {
            return SetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.OLEDAdjustLogo, dwNewValue);
        }

        /// <summary>
        /// Sniper equals ExportPhotosVideos (4).
        /// </summary>
        public bool SetExportPhotosVideosControl(IntPtr hMonitor, uint dwNewValue)
        {
            return SetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.Sniper, dwNewValue);
        }

        public bool SetSensorCalibrationControl(IntPtr hMonitor, uint dwNewValue)
        {
            return SetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.OLEDClearPixel, dwNewValue);
        }

        public bool SetAutoTransparencyControl(IntPtr hMonitor, uint dwNewValue)
        {
            return SetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.OLEDAdjustLogo, dwNewValue);
        }

        public bool SetOverclockingControl(IntPtr hMonitor, uint dwNewValue)
        {
            // OLEDUniformBrightness equals Overclocking (64).
            return SetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.OLEDUniformBrightness, dwNewValue);
        }

        public bool SetIncreaseBrightnessControl(IntPtr hMonitor, uint dwNewValue)
        {
            // AIGameVisual equals IncreaseBrightness and AIMOBAMapHelper (512).
            return SetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.AIGameVisual, dwNewValue);
        }

        public bool GetCaliCtrlOControlMode(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0xF, ref currentValue, ref maxValue);
        }

        /// <summary>
        /// Returns the raw current and max for 0x10. SetGameVisualByGroup uses it to save
        /// brightness before an sRGB change.
        /// </summary>
        public bool GetBrightness(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0x10, ref currentValue, ref maxValue);
        }

        public bool GetContrast(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0x12, ref currentValue, ref maxValue);
        }

        public bool GetColorPreset(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0x14, ref currentValue, ref maxValue);
        }

        /// <summary>
        /// The raw overload returns the whole reply. The out overload below splits it into two
        /// 16-bit halves.
        /// </summary>
        public bool GetRedGain(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0x16, ref currentValue, ref maxValue);
        }

        /// <summary>
        /// The low 16 bits are the current value and the high 16 bits the factory default. For
        /// example, a reply of 0x00800064 gives current 100 and default 128, and maxValue is
        /// returned whole.
        /// </summary>
        public bool GetRedGain(IntPtr hMonitor, out uint currentValue, out uint maxValue, out uint factoryDefaultValue)
        {
            // Reads into zeroed locals so that every out parameter is assigned on both branches
            // from known values.
            uint uiCurrentValue = 0, uiMaxValue = 0;
            bool bRet = GetVCPFeatureInternal(hMonitor, 0x16, ref uiCurrentValue, ref uiMaxValue);
            if (bRet)
            {
                currentValue = uiCurrentValue & 0xFFFF; //LSB
                factoryDefaultValue = (uiCurrentValue >> 16);
                maxValue = uiMaxValue;
            }
            else
            {
                // On failure every output is zero, so a caller never sees a half-updated or stale
                // reading.
                currentValue = 0;
                maxValue = 0;
                factoryDefaultValue = 0;
            }

            return bRet;
        }

        public bool GetGreenGain(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0x18, ref currentValue, ref maxValue);
        }

        /// <summary>
        /// Same 16-bit split as GetRedGain, applied to code 0x18.
        /// </summary>
        public bool GetGreenGain(IntPtr hMonitor, out uint currentValue, out uint maxValue, out uint factoryDefaultValue)
        {
            uint uiCurrentValue = 0, uiMaxValue = 0;
            bool bRet = GetVCPFeatureInternal(hMonitor, 0x18, ref uiCurrentValue, ref uiMaxValue);
            if (bRet)
            {
                currentValue = uiCurrentValue & 0xFFFF; //LSB
                factoryDefaultValue = (uiCurrentValue >> 16);
                maxValue = uiMaxValue;
            }
            else
            {
                currentValue = 0;
                maxValue = 0;
                factoryDefaultValue = 0;
            }

            return bRet;
        }

        public bool GetBlueGain(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0x1A, ref currentValue, ref maxValue);
        }

        /// <summary>
        /// Same 16-bit split as GetRedGain, applied to code 0x1A.
        /// </summary>
        public bool GetBlueGain(IntPtr hMonitor, out uint currentValue, out uint maxValue, out uint factoryDefaultValue)
        {
            uint uiCurrentValue = 0, uiMaxValue = 0;
            bool bRet = GetVCPFeatureInternal(hMonitor, 0x1A, ref uiCurrentValue, ref uiMaxValue);
            if (bRet)
            {
                currentValue = uiCurrentValue & 0xFFFF; //LSB
                factoryDefaultValue = (uiCurrentValue >> 16);
                maxValue = uiMaxValue;
            }
            else
            {
                currentValue = 0;
                maxValue = 0;
                factoryDefaultValue = 0;
            }

            return bRet;
        }
        /// <summary>
        /// Code 0x49, the same code SetColorWeakness writes.
        /// </summary>
        public bool GetColorWeakness(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0x49, ref currentValue, ref maxValue);
        }

        /// <summary>
        /// Raw query - legacy single-value signature.
        /// </summary>
        public bool GetRedSaturation(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            // Returns the packed 32-bit words without splitting them.
            return GetVCPFeatureInternal(hMonitor, 0x59, ref currentValue, ref maxValue);
        }

        /// <summary>
        /// Split reading of 0x59: low 16 bits = OSD value, high 16 bits = physical value.
        /// </summary>
        public bool GetRedSaturation(IntPtr hMonitor, out uint currentOSDValue, out uint maxOSDValue, out uint currentPhysicalValue, out uint maxPhysicalValue)
        {
            uint dwCurrentValue = 0, dwMaxValue = 0;
            // For example, a current reply of 0x00320019 gives an OSD value of 25 and a physical
            // value of 50. A max reply of 0x00FF0064 gives an OSD maximum of 100 and a physical
            // maximum of 255.
            bool bRet = GetVCPFeatureInternal(hMonitor, 0x59, ref dwCurrentValue, ref dwMaxValue);
            if (bRet)
            {
                currentOSDValue = dwCurrentValue & 0xFFFF;    //low 16 bits = OSD value
                currentPhysicalValue = (dwCurrentValue >> 16);  //high 16 bits = physical value
                maxOSDValue = dwMaxValue & 0xFFFF;        //low 16 bits = OSD maximum
                maxPhysicalValue = (dwMaxValue >> 16);    //high 16 bits = physical maximum
            }
            else
            {
                // On failure all four outputs are reset to zero rather than left as partial
                // values.
                currentOSDValue = 0;
                currentPhysicalValue = 0;
                maxOSDValue = 0;
                maxPhysicalValue = 0;
            }

            return bRet;
        }

        /// <summary>Raw query - legacy single-value signature.</summary>
        public bool GetYellowSaturation(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0x5A, ref currentValue, ref maxValue);
        }

        /// <summary>Split reading of 0x5A: low 16 bits = OSD value, high 16 bits = physical value.</summary>
        public bool GetYellowSaturation(IntPtr hMonitor, out uint currentOSDValue, out uint maxOSDValue, out uint currentPhysicalValue, out uint maxPhysicalValue)
        {
            uint dwCurrentValue = 0, dwMaxValue = 0;
            // Same split as the red version: low 16 bits for OSD and high 16 bits for physical, in
            // both current and max.
            bool bRet = GetVCPFeatureInternal(hMonitor, 0x5A, ref dwCurrentValue, ref dwMaxValue);
            if (bRet)
            {
                currentOSDValue = dwCurrentValue & 0xFFFF;
                currentPhysicalValue = (dwCurrentValue >> 16);
                maxOSDValue = dwMaxValue & 0xFFFF;
                maxPhysicalValue = (dwMaxValue >> 16);
            }
            else
            {
                currentOSDValue = 0;
                currentPhysicalValue = 0;
                maxOSDValue = 0;
                maxPhysicalValue = 0;
            }

            return bRet;
        }

        /// <summary>Raw query - legacy single-value signature.</summary>
        public bool GetGreenSaturation(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0x5B, ref currentValue, ref maxValue);
        }

        /// <summary>Split reading of 0x5B: low 16 bits = OSD value, high 16 bits = physical value.</summary>
        public bool GetGreenSaturation(IntPtr hMonitor, out uint currentOSDValue, out uint maxOSDValue, out uint currentPhysicalValue, out uint maxPhysicalValue)
        {
            uint dwCurrentValue = 0, dwMaxValue = 0;
            // Green saturation (0x5B) is split the same way, with zeros on failure.
            bool bRet = GetVCPFeatureInternal(hMonitor, 0x5B, ref dwCurrentValue, ref dwMaxValue);
            if (bRet)
            {
                currentOSDValue = dwCurrentValue & 0xFFFF;
                currentPhysicalValue = (dwCurrentValue >> 16);
                maxOSDValue = dwMaxValue & 0xFFFF;
                maxPhysicalValue = (dwMaxValue >> 16);
            }
            else
            {
                currentOSDValue = 0;
                currentPhysicalValue = 0;
                maxOSDValue = 0;
                maxPhysicalValue = 0;
            }

            return bRet;
        }

        /// <summary>Raw query - legacy single-value signature.</summary>
        public bool GetCyanSaturation(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0x5C, ref currentValue, ref maxValue);
        }

        /// <summary>Split reading of 0x5C: low 16 bits = OSD value, high 16 bits = physical value.</summary>
        public bool GetCyanSaturation(IntPtr hMonitor, out uint currentOSDValue, out uint maxOSDValue, out uint currentPhysicalValue, out uint maxPhysicalValue)
        {
            uint dwCurrentValue = 0, dwMaxValue = 0;
            // Cyan saturation (0x5C) is split the same way, with zeros on failure.
            bool bRet = GetVCPFeatureInternal(hMonitor, 0x5C, ref dwCurrentValue, ref dwMaxValue);
            if (bRet)
            {
                currentOSDValue = dwCurrentValue & 0xFFFF;
                currentPhysicalValue = (dwCurrentValue >> 16);
                maxOSDValue = dwMaxValue & 0xFFFF;
                maxPhysicalValue = (dwMaxValue >> 16);
            }
            else
            {
                currentOSDValue = 0;
                currentPhysicalValue = 0;
                maxOSDValue = 0;
                maxPhysicalValue = 0;
            }

            return bRet;
        }

        /// <summary>Raw query - legacy single-value signature.</summary>
        public bool GetBlueSaturation(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0x5D, ref currentValue, ref maxValue);
        }

        /// <summary>Split reading of 0x5D: low 16 bits = OSD value, high 16 bits = physical value.</summary>
        public bool GetBlueSaturation(IntPtr hMonitor, out uint currentOSDValue, out uint maxOSDValue, out uint currentPhysicalValue, out uint maxPhysicalValue)
        {
            uint dwCurrentValue = 0, dwMaxValue = 0;
            // Blue saturation (0x5D) is split the same way, with zeros on failure.
            bool bRet = GetVCPFeatureInternal(hMonitor, 0x5D, ref dwCurrentValue, ref dwMaxValue);
            if (bRet)
            {
                currentOSDValue = dwCurrentValue & 0xFFFF;
                currentPhysicalValue = (dwCurrentValue >> 16);
                maxOSDValue = dwMaxValue & 0xFFFF;
                maxPhysicalValue = (dwMaxValue >> 16);
            }
            else
            {
                currentOSDValue = 0;
                currentPhysicalValue = 0;
                maxOSDValue = 0;
                maxPhysicalValue = 0;
            }

            return bRet;
        }

        /// <summary>Raw query - legacy single-value signature.</summary>
        public bool GetMagentaSaturation(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0x5E, ref currentValue, ref maxValue);
        }

        /// <summary>Split reading of 0x5E: low 16 bits = OSD value, high 16 bits = physical value.</summary>
        public bool GetMagentaSaturation(IntPtr hMonitor, out uint currentOSDValue, out uint maxOSDValue, out uint currentPhysicalValue, out uint maxPhysicalValue)
        {
            uint dwCurrentValue = 0, dwMaxValue = 0;
            // Magenta saturation (0x5E) is split the same way, with zeros on failure.
            bool bRet = GetVCPFeatureInternal(hMonitor, 0x5E, ref dwCurrentValue, ref dwMaxValue);
            if (bRet)
            {
                currentOSDValue = dwCurrentValue & 0xFFFF;
                currentPhysicalValue = (dwCurrentValue >> 16);
                maxOSDValue = dwMaxValue & 0xFFFF;
                maxPhysicalValue = (dwMaxValue >> 16);
            }
            else
            {
                currentOSDValue = 0;
                currentPhysicalValue = 0;
                maxOSDValue = 0;
                maxPhysicalValue = 0;
            }

            return bRet;
        }

        /// <summary>
        /// Returns the raw 0x60 word. GetSourceTypeFromTable reads only its low byte.
        /// </summary>
        public bool GetInputSource(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0x60, ref currentValue, ref maxValue);
        }

        public bool GetAudioVolume(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0x62, ref currentValue, ref maxValue);
        }

        public bool GetBacklightLevelWhite(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0x6B, ref currentValue, ref maxValue);
        }

        public bool GetRedOffset(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0x6C, ref currentValue, ref maxValue);
        }

        public bool GetGreenOffset(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0x6E, ref currentValue, ref maxValue);
        }

        public bool GetBlueOffset(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0x70, ref currentValue, ref maxValue);
        }

        public bool GetGamma(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0x72, ref currentValue, ref maxValue);
        }

        /// <summary>
        /// Reads code 0x79 and returns the reply unchanged, with no decoding.
        /// </summary>
        public bool GetMCUFWVersion(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0x79, ref currentValue, ref maxValue);
        }

        public bool GetSharpness(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0x87, ref currentValue, ref maxValue);
        }

        public bool GetSaturation(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0x8A, ref currentValue, ref maxValue);
        }

        public bool GetHue(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0x90, ref currentValue, ref maxValue);
        }

        public bool GetRedHue(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            // The raw hue reply without splitting. The out overload below separates the OSD and
            // physical halves.
            return GetVCPFeatureInternal(hMonitor, 0x9B, ref currentValue, ref maxValue);
        }

        /// <summary>
        /// Split reading: low 16 bits = OSD value, high 16 bits = physical value.
        /// </summary>
        public bool GetRedHue(IntPtr hMonitor, out uint currentOSDValue, out uint maxOSDValue, out uint currentPhysicalValue, out uint maxPhysicalValue)
        {
            uint dwCurrentValue = 0, dwMaxValue = 0;
            // For example, a reply of 0x000A0005 gives an OSD value of 5 and a physical value of
            // 10. The maximum is split the same way.
            bool bRet = GetVCPFeatureInternal(hMonitor, 0x9B, ref dwCurrentValue, ref dwMaxValue);
            if (bRet)
            {
                currentOSDValue = dwCurrentValue & 0xFFFF;
                currentPhysicalValue = (dwCurrentValue >> 16);
                maxOSDValue = dwMaxValue & 0xFFFF;
                maxPhysicalValue = (dwMaxValue >> 16);
            }
            else
            {
                currentOSDValue = 0;
                currentPhysicalValue = 0;
                maxOSDValue = 0;
                maxPhysicalValue = 0;
            }

            return bRet;
        }

        public bool GetYellowHue(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0x9C, ref currentValue, ref maxValue);
        }

        /// <summary>
        /// Split reading: low 16 bits = OSD value, high 16 bits = physical value.
        /// </summary>
        public bool GetYellowHue(IntPtr hMonitor, out uint currentOSDValue, out uint maxOSDValue, out uint currentPhysicalValue, out uint maxPhysicalValue)
        {
            uint dwCurrentValue = 0, dwMaxValue = 0;
            // Yellow hue (0x9C) is split into OSD and physical halves as in GetRedHue.
            bool bRet = GetVCPFeatureInternal(hMonitor, 0x9C, ref dwCurrentValue, ref dwMaxValue);
            if (bRet)
            {
                currentOSDValue = dwCurrentValue & 0xFFFF;
                currentPhysicalValue = (dwCurrentValue >> 16);
                maxOSDValue = dwMaxValue & 0xFFFF;
                maxPhysicalValue = (dwMaxValue >> 16);
            }
            else
            {
                currentOSDValue = 0;
                currentPhysicalValue = 0;
                maxOSDValue = 0;
                maxPhysicalValue = 0;
            }

            return bRet;
        }

        public bool GetGreenHue(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0x9D, ref currentValue, ref maxValue);
        }

        /// <summary>
        /// Split reading: low 16 bits = OSD value, high 16 bits = physical value.
        /// </summary>
        public bool GetGreenHue(IntPtr hMonitor, out uint currentOSDValue, out uint maxOSDValue, out uint currentPhysicalValue, out uint maxPhysicalValue)
        {
            uint dwCurrentValue = 0, dwMaxValue = 0;
            // Green hue (0x9D) is split the same way, with zeros on failure.
            bool bRet = GetVCPFeatureInternal(hMonitor, 0x9D, ref dwCurrentValue, ref dwMaxValue);
            if (bRet)
            {
                currentOSDValue = dwCurrentValue & 0xFFFF;
                currentPhysicalValue = (dwCurrentValue >> 16);
                maxOSDValue = dwMaxValue & 0xFFFF;
                maxPhysicalValue = (dwMaxValue >> 16);
            }
            else
            {
                currentOSDValue = 0;
                currentPhysicalValue = 0;
                maxOSDValue = 0;
                maxPhysicalValue = 0;
            }

            return bRet;
        }

        public bool GetCyanHue(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0x9E, ref currentValue, ref maxValue);
        }

        /// <summary>
        /// Split reading: low 16 bits = OSD value, high 16 bits = physical value.
        /// </summary>
        public bool GetCyanHue(IntPtr hMonitor, out uint currentOSDValue, out uint maxOSDValue, out uint currentPhysicalValue, out uint maxPhysicalValue)
        {
            uint dwCurrentValue = 0, dwMaxValue = 0;
            // Cyan hue (0x9E) is split the same way, with zeros on failure.
            bool bRet = GetVCPFeatureInternal(hMonitor, 0x9E, ref dwCurrentValue, ref dwMaxValue);
            if (bRet)
            {
                currentOSDValue = dwCurrentValue & 0xFFFF;
                currentPhysicalValue = (dwCurrentValue >> 16);
                maxOSDValue = dwMaxValue & 0xFFFF;
                maxPhysicalValue = (dwMaxValue >> 16);
            }
            else
            {
                currentOSDValue = 0;
                currentPhysicalValue = 0;
                maxOSDValue = 0;
                maxPhysicalValue = 0;
            }

            return bRet;
        }

        public bool GetBlueHue(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0x9F, ref currentValue, ref maxValue);
        }

        /// <summary>
        /// Split reading: low 16 bits = OSD value, high 16 bits = physical value.
        /// </summary>
        public bool GetBlueHue(IntPtr hMonitor, out uint currentOSDValue, out uint maxOSDValue, out uint currentPhysicalValue, out uint maxPhysicalValue)
        {
            uint dwCurrentValue = 0, dwMaxValue = 0;
            // Blue hue (0x9F) is split the same way, with zeros on failure.
            bool bRet = GetVCPFeatureInternal(hMonitor, 0x9F, ref dwCurrentValue, ref dwMaxValue);
            if (bRet)
            {
                currentOSDValue = dwCurrentValue & 0xFFFF;
                currentPhysicalValue = (dwCurrentValue >> 16);
                maxOSDValue = dwMaxValue & 0xFFFF;
                maxPhysicalValue = (dwMaxValue >> 16);
            }
            else
            {
                currentOSDValue = 0;
                currentPhysicalValue = 0;
                maxOSDValue = 0;
                maxPhysicalValue = 0;
            }

            return bRet;
        }

        public bool GetMagentaHue(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0xA0, ref currentValue, ref maxValue);
        }

        /// <summary>
        /// Split reading: low 16 bits = OSD value, high 16 bits = physical value.
        /// </summary>
        public bool GetMagentaHue(IntPtr hMonitor, out uint currentOSDValue, out uint maxOSDValue, out uint currentPhysicalValue, out uint maxPhysicalValue)
        {
            uint dwCurrentValue = 0, dwMaxValue = 0;
            // Magenta hue (0xA0) is split the same way, with zeros on failure.
            bool bRet = GetVCPFeatureInternal(hMonitor, 0xA0, ref dwCurrentValue, ref dwMaxValue);
            if (bRet)
            {
                currentOSDValue = dwCurrentValue & 0xFFFF;
                currentPhysicalValue = (dwCurrentValue >> 16);
                maxOSDValue = dwMaxValue & 0xFFFF;
                maxPhysicalValue = (dwMaxValue >> 16);
            }
            else
            {
                currentOSDValue = 0;
                currentPhysicalValue = 0;
                maxOSDValue = 0;
                maxPhysicalValue = 0;
            }

            return bRet;
        }

        /// <summary>
        /// Orientation 0xAA and battery level 0xD5 are read-only here, with no matching setter in
        /// this class.
        /// </summary>
        public bool GetOrientation(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0xAA, ref currentValue, ref maxValue);
        }

        /// <summary>
        /// GetRapidRendering and GetComfortRate both read 0xB3.
        /// </summary>
        public bool GetRapidRendering(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0xB3, ref currentValue, ref maxValue);
        }

        public bool GetComfortRate(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0xB3, ref currentValue, ref maxValue);
        }

        public bool GetBatteryLevel(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0xD5, ref currentValue, ref maxValue);
        }

        public bool GetPowerDeliveryInput(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0xD8, ref currentValue, ref maxValue);
        }

        public bool GetPowerDeliveryOutput(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0xD9, ref currentValue, ref maxValue);
        }

        public bool GetOverDrive(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0xE0, ref currentValue, ref maxValue);
        }

        public bool GetTripleMode(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0x4B, ref currentValue, ref maxValue);
        }

        public bool GetELMB(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0xEE, ref currentValue, ref maxValue);
        }

        public bool GetOLEDAntiFlicker(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0xC5, ref currentValue, ref maxValue);
        }

        public bool GetAspectControl(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0xD3, ref currentValue, ref maxValue);
        }

        /// <summary>
        /// isNewVCP chooses 0xE2 or 0xF8, the same choice SetHDRCurve makes for writes.
        /// </summary>
        public bool GetHDR(IntPtr hMonitor, ref uint currentValue, ref uint maxValue, bool isNewVCP)
        {
            bool results = false;

            if (isNewVCP)
                results = GetVCPFeatureInternal(hMonitor, 0xE2, ref currentValue, ref maxValue);
            else
                results = GetVCPFeatureInternal(hMonitor, 0xF8, ref currentValue, ref maxValue);

            return results;
        }

        public bool GetCrosshair(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0xE3, ref currentValue, ref maxValue);
        }

        public bool GetGamePlusTimer(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0xE4, ref currentValue, ref maxValue);
        }

        /// <summary>
        /// GetGamePlusTimer and GetProArtInputRange both read 0xE4.
        /// </summary>
        public bool GetProArtInputRange(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0xE4, ref currentValue, ref maxValue);
        }

        public bool GetShadowBoost(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0xE5, ref currentValue, ref maxValue);
        }

        /// <summary>
        /// GetShadowBoost and GetDynamicDimming both read 0xE5.
        /// </summary>
        public bool GetDynamicDimming(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0xE5, ref currentValue, ref maxValue);
        }

        public bool GetBlueLightFilter(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0xE6, ref currentValue, ref maxValue);
        }

        public bool GetDisplayAlignment(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0xE7, ref currentValue, ref maxValue);
        }

        public bool GetGamePlusPosition(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0xE8, ref currentValue, ref maxValue);
        }

        public bool GetFPSCounter(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0xEA, ref currentValue, ref maxValue);
        }

        /// <summary>
        /// isNewVCP chooses 0xE1 or 0xEE, matching SetPowerSaving.
        /// </summary>
        public bool GetPowerSaving(IntPtr hMonitor, ref uint currentValue, ref uint maxValue, bool isNewVCP)
        {
            bool results = false;

            if (isNewVCP)
                results = GetVCPFeatureInternal(hMonitor, 0xE1, ref currentValue, ref maxValue);
            else
                results = GetVCPFeatureInternal(hMonitor, 0xEE, ref currentValue, ref maxValue);

            return results;
        }

        public bool GetRestReminder(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0xED, ref currentValue, ref maxValue);
        }

        /// <summary>
        /// GetRestReminder and GetProximitySensor both read 0xED. GetNeoProximitySensor decodes the
        /// same word into two bytes.
        /// </summary>
        public bool GetProximitySensor(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0xED, ref currentValue, ref maxValue);
        }

        /// <summary>
        /// Reads 0xEF, the same code GetVCPVersion reads, but returns both fields raw.
        /// </summary>
        public bool GetMonitorSupport(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0xEF, ref currentValue, ref maxValue);
        }

        /// <summary>
        /// Decodes the VCP version from the max field of 0xEF. Callers can pass the resulting
        /// isNewVCP to the methods here that take an isNewVCP parameter. All three outputs are
        /// derived and logged whether or not the read succeeded.
        /// </summary>
        public bool GetVCPVersion(IntPtr hMonitor, ref uint version, ref uint revision, ref bool isNewVCP)
        {
            uint currentValue = 0, maxValue = 0;
            bool results = GetVCPFeatureInternal(hMonitor, 0xEF, ref currentValue, ref maxValue);

            //version 由 bit 8~bit 15 表示；revision 由 bit 0~7 表示。
            version = (maxValue & 0xFF00) >> 8;
            // For example, a max field of 0x0201 gives version 2 and revision 1.
            revision = maxValue & 0xFF;

            // Only exactly 2 counts as new, so a version of 3 also gives false.
            if (version != 2) // Only version=2 is new VCP
                isNewVCP = false;
            else
                isNewVCP = true;

            Log.Information($"[DisplayWidgetCenter::GetVCPVersion] IsNewVCP: {isNewVCP}, Version: {version}, Revision: {revision}");

            return results;
        }

        public bool GetAuraSync(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0xF2, ref currentValue, ref maxValue);
        }

        public bool GetBlackLevelSignal(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0xF2, ref currentValue, ref maxValue);
        }

        public bool GetDualDisplayMode(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0xF2, ref currentValue, ref maxValue);
        }

        /// <summary>
        /// fwVersion is the whole max field and panelID is the low byte of the current field. A
        /// current value of 0x1234 gives a panelID of 0x34. Both are set and logged even when the
        /// read fails.
        /// </summary>
        public bool GetFWVersion(IntPtr hMonitor, ref uint fwVersion, ref uint panelID)
        {
            uint currentValue = 0, maxValue = 0;
            bool results = GetVCPFeatureInternal(hMonitor, 0xFF, ref currentValue, ref maxValue);

            fwVersion = maxValue;
            panelID = (currentValue & 0xff);

            Log.Information($"[DisplayWidgetCenter::GetFWVersion] FWVersion: {fwVersion}, PanelID: {panelID}");

            return results;
        }

        public bool GetOSDLanguage(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0xCC, ref currentValue, ref maxValue);
        }

        /// <summary>
        /// Reads power mode on code 0xD6 and returns the value unchanged.
        /// </summary>
        public bool GetPowerMode(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0xD6, ref currentValue, ref maxValue);
        }

        /// <summary>
        /// Returns the raw mode word from 0xE3 for ProArt or from 0xDC otherwise. It applies
        /// neither ProArtModeValue nor the sRGB remap; GetGameVisualGroup, GetSplendidModeFromTable
        /// and CheckAndSetSRGBMode do that decoding.
        /// </summary>
        public bool GetDisplayMode(IntPtr hMonitor, ref uint currentValue, ref uint maxValue, ProductLine productLine)
        {
            if (productLine == ProductLine.ProArt)
                return GetVCPFeatureInternal(hMonitor, 0xE3, ref currentValue, ref maxValue);
            else
                return GetVCPFeatureInternal(hMonitor, 0xDC, ref currentValue, ref maxValue);
        }

        /// <summary>
        /// The same logic as GetDisplayMode, with the product line as the first parameter.
        /// </summary>
        public bool GetDisplayModeByProduct(ProductLine product, IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            if (product == ProductLine.ProArt)
                return GetVCPFeatureInternal(hMonitor, 0xE3, ref currentValue, ref maxValue);
            else
                return GetVCPFeatureInternal(hMonitor, 0xDC, ref currentValue, ref maxValue);
        }

        public bool GetKVMMode(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0xF3, ref currentValue, ref maxValue);
        }

        public bool GetPxPMode(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0xF4, ref currentValue, ref maxValue);
        }

        public bool GetPIPPBPSource(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0xF5, ref currentValue, ref maxValue);
        }

        public bool GetPIPPBPColorSetting(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0xF6, ref currentValue, ref maxValue);
        }

        public bool GetPIPPBPSource2(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0xF6, ref currentValue, ref maxValue);
        }

        public bool GetPIPPBPSizeAndSound(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0xF7, ref currentValue, ref maxValue);
        }

        public bool GetProArtPIPPBPColorSetting(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0xF8, ref currentValue, ref maxValue);
        }

        public bool GetOLEDReminder(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0xF8, ref currentValue, ref maxValue);
        }

        public bool GetOLEDProtectionIntensity(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0x45, ref currentValue, ref maxValue);
        }

        public bool GetOLEDMotionSensitivity(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0x47, ref currentValue, ref maxValue);
        }

        /// <summary>
        /// The reverse of SetNeoProximitySensor. A reply of 0x0502 gives 5 minutes and distance 2,
        /// and the max field is split the same way. The outputs are computed even when the read
        /// fails.
        /// </summary>
        public bool GetNeoProximitySensor(IntPtr hMonitor, out uint screenOffMinutes, out uint maxScreenOffMinutes, out uint distanceSelection, out uint maxDistanceSelection)
        {
            uint currentValue = 0, maxValue = 0;
            bool results = GetProximitySensor(hMonitor, ref currentValue, ref maxValue);
            screenOffMinutes = (currentValue >> 8) & 0xFF;
            distanceSelection = (currentValue) & 0xFF;

            maxScreenOffMinutes = (maxValue >> 8) & 0xFF;
            maxDistanceSelection = (maxValue) & 0xFF;

            return results;
        }

        /// <summary>
        /// Only the low byte is used. The current tilt is sign-extended through sbyte, so 0xF6
        /// gives -10 and 0x0A gives 10, while the maximum is not sign-extended, so 0xFF gives 255.
        /// </summary>
        public bool GetPositionSensorTilt(IntPtr hMonitor, out int currentTilt, out int maxTilt)
        {
            uint currentValue = 0, maxValue = 0;
            bool results = GetVCPFeatureInternal(hMonitor, 0x21, ref currentValue, ref maxValue);
            uint dwMaxValue = maxValue & 0xFF;
            uint dwCurrentValue = currentValue & 0xFF;

            maxTilt = (int)dwMaxValue;
            currentTilt = (sbyte)dwCurrentValue;

            return results;
        }

        public bool GetPositionSensorHeight(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0x23, ref currentValue, ref maxValue);
        }

        public bool GetPositionSensorDistance(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0x25, ref currentValue, ref maxValue);
        }

        /// <summary>
        /// The same decoding as GetPositionSensorTilt, applied to the last saved tilt on code 0x27.
        /// </summary>
        public bool GetLastPositionSensorTilt(IntPtr hMonitor, out int currentTilt, out int maxTilt)
        {
            uint currentValue = 0, maxValue = 0;
            bool results = GetVCPFeatureInternal(hMonitor, 0x27, ref currentValue, ref maxValue);
            uint dwMaxValue = maxValue & 0xFF;
            uint dwCurrentValue = currentValue & 0xFF;

            maxTilt = (int)dwMaxValue;
            currentTilt = (sbyte)dwCurrentValue;

            return results;
        }

        public bool GetLastPositionSensorHeight(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0x2B, ref currentValue, ref maxValue);
        }

        public bool GetLastPositionSensorDistance(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0x2D, ref currentValue, ref maxValue);
        }

        public bool GetOLEDScreenMove(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0xF9, ref currentValue, ref maxValue);
        }

        public bool GetShortcuts(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0xFB, ref currentValue, ref maxValue);
        }

        /// <summary>
        /// Returns the whole 0xFC word. No per-bit helpers in this class use 0xFC.
        /// </summary>
        public bool GetToggleSettings1(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0xFC, ref currentValue, ref maxValue);
        }

        /// <summary>
        /// Returns the whole 0xFD word. A single read therefore gives every toggle that the per-bit
        /// getters below each fetch with a separate 20 ms read.
        /// </summary>
        public bool GetToggleSettings2(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0xFD, ref currentValue, ref maxValue);
        }

        public bool GetVRR(IntPtr hMonitor, ref uint statusValue)
        {
            return GetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.VRR, ref statusValue);
        }

        public bool GetHDRPreview(IntPtr hMonitor, ref uint statusValue)
        {
            // Reads bit value 1, the same bit as GetVRR, since HDRPreview and VRR share that
            // value.
            return GetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.VRR, ref statusValue);
        }

        /// <summary>
        /// isNewVCP defaults to false. The old path returns the raw 0xE1 value into statusValue,
        /// while the new path returns the masked bit, which is 2 when set.
        /// </summary>
        public bool GetASCR(IntPtr hMonitor, ref uint statusValue, bool isNewVCP = false)
        {
            if (isNewVCP)
                return GetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.ASCR, ref statusValue);
            else
            {
                uint maxValue = 0;
                return GetVCPFeatureInternal(hMonitor, 0xE1, ref statusValue, ref maxValue);
            }
        }

        public bool GetSniperON(IntPtr hMonitor, ref uint statusValue)
        {
            return GetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.Sniper, ref statusValue);
        }

        public bool GetOLEDDisplaySaver(IntPtr hMonitor, ref uint statusValue)
        {
            return GetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.OLEDDisplaySaver, ref statusValue);
        }

        public bool GetOLEDPixelCleaning(IntPtr hMonitor, ref uint statusValue)
        {
            return GetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.OLEDPixelCleaning, ref statusValue);
        }

        /// <summary>
        /// Returns 2048 or 256 when set, depending on isAirVision, and 0 when clear.
        /// </summary>
        public bool GetFrameRateBoost(IntPtr hMonitor, ref uint statusValue, bool isAirVision)
        {
            if (isAirVision)
                return GetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.AirVisionFrameRateBoost, ref statusValue);
            else
                return GetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.FrameRateBoost, ref statusValue);
        }

        public bool GetOLEDAdjustLogo(IntPtr hMonitor, ref uint statusValue)
        {
            return GetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.OLEDAdjustLogo, ref statusValue);
        }

        public bool GetOLEDUniformBrightness(IntPtr hMonitor, ref uint statusValue)
        {
            return GetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.OLEDUniformBrightness, ref statusValue);
        }

        public bool GetOLEDClearPixel(IntPtr hMonitor, ref uint statusValue)
        {
            return GetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.OLEDClearPixel, ref statusValue);
        }

        /// <summary>
        /// Masks bit value 2048, the value named both AirVisionFrameRateBoost and
        /// OLEDTaskbarDetection.
        /// </summary>
        public bool GetOLEDTaskbarDetection(IntPtr hMonitor, ref uint statusValue)
        {
            return GetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.AirVisionFrameRateBoost, ref statusValue);
        }

        public bool GetOLEDBoundaryDetection(IntPtr hMonitor, ref uint statusValue)
        {
            return GetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.OLEDBoundaryDetection, ref statusValue);
        }

        public bool GetOLEDOuterDimmingControl(IntPtr hMonitor, ref uint statusValue)
        {
            return GetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.OLEDOuterDimmingControl, ref statusValue);
        }

        public bool GetOLEDGlobalDimmingControl(IntPtr hMonitor, ref uint statusValue)
        {
            return GetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.OLEDGlobalDimmingControl, ref statusValue);
        }

        /// <summary>
        /// This group of getters reuses the OLED and frame-rate names for bits whose values equal
        /// SpatialAnchor, Stabilizer, BrightnessBoost, ExportPhotosVideos, SensorCalibration,
        /// AutoTransparency, Overclocking and IncreaseBrightness.
        /// </summary>
        public bool GetSpatialAnchorControl(IntPtr hMonitor, ref uint statusValue)
        {
            return GetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.FrameRateBoost, ref statusValue);
        }

        public bool GetStabilizerControl(IntPtr hMonitor, ref uint statusValue)
        {
            return GetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.OLEDClearPixel, ref statusValue);
        }

        public bool GetBrightnessBoostControl(IntPtr hMonitor, ref uint statusValue)
        {
            return GetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.OLEDAdjustLogo, ref statusValue);
        }

        public bool GetExportPhotosVideosControl(IntPtr hMonitor, ref uint statusValue)
        {
            return GetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.Sniper, ref statusValue);
        }

        public bool GetSensorCalibrationsControl(IntPtr hMonitor, ref uint statusValue)
        {
            return GetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.OLEDClearPixel, ref statusValue);
        }

        public bool GetAutoTransparencyControl(IntPtr hMonitor, ref uint statusValue)
        {
            return GetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.OLEDAdjustLogo, ref statusValue);
        }

        public bool GetOverclockingControl(IntPtr hMonitor, ref uint statusValue)
        {
            return GetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.OLEDUniformBrightness, ref statusValue);
        }

        public bool GetIncreaseBrightnessControl(IntPtr hMonitor, ref uint statusValue)
        {
            return GetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.AIGameVisual, ref statusValue);
        }

        /// <summary>
        /// Returns true for 26 and for eleven ranges of four values each, from 85 to 88 up to 245
        /// to 248. For example, 87 and 160 give true, while 89 and 249 give false. Zero returns
        /// false at once.
        /// </summary>
        public bool IsBRIVERIAVendor(uint vCode)
        {
            bool isBRIVERIAVendor = false;

            if (vCode == 0) {
                return isBRIVERIAVendor;
            }
            else if(vCode == 26) {
                isBRIVERIAVendor = true;
            }
            else if (vCode >= 85 && vCode <= 88) {
                isBRIVERIAVendor = true;
            }
            else if (vCode >= 102 && vCode <= 105) {
                isBRIVERIAVendor = true;
            }
            else if (vCode >= 119 && vCode <= 122) {
                isBRIVERIAVendor = true;
            }
            else if (vCode >= 136 && vCode <= 139) {
                isBRIVERIAVendor = true;
            }
            else if (vCode >= 153 && vCode <= 156) {
                isBRIVERIAVendor = true;
            }
            else if (vCode >= 160 && vCode <= 163) {
                isBRIVERIAVendor = true;
            }
            else if (vCode >= 177 && vCode <= 180) {
                isBRIVERIAVendor = true;
            }
            else if (vCode >= 194 && vCode <= 197) {
                isBRIVERIAVendor = true;
            }
            else if (vCode >= 211 && vCode <= 214) {
                isBRIVERIAVendor = true;
            }
            else if (vCode >= 228 && vCode <= 231) {
                isBRIVERIAVendor = true;
            }
            else if (vCode >= 245 && vCode <= 248) {
                isBRIVERIAVendor = true;
            }
            else {
                isBRIVERIAVendor = false;
            }

            return isBRIVERIAVendor;
        }

        /// <summary>
        /// Undoes the Gaming remap in SetDisplayMode. A read of 10 becomes 3 when the line is
        /// Gaming and isSRGBCalibration is set; every other combination is returned unchanged.
        /// </summary>
        public uint CheckAndSetSRGBMode(ProductLine productLine, bool isSRGBCalibration, uint currentLocal)
        {
            if (productLine == ProductLine.Gaming && isSRGBCalibration == true && currentLocal == 10)
                currentLocal = 3;
            
            return currentLocal;
        }

        /// <summary>
        /// A ProArt picture-mode reply carries the mode number in its high byte (0x05FF gives 5,
        /// 0x16FF gives 22), except the HDR sub-mode codes, which are kept whole (0x1401 stays
        /// 0x1401).
        /// </summary>
        private static uint ProArtModeValue(uint reply)
        {
            if (reply == 0x0F00 || reply == 0x0F01 || reply == 0x0F02 // HDR PQ DCI
                    || reply == 0x1000 || reply == 0x1001 || reply == 0x1002 // HDR PQ BT.2020
                    || reply == 0x1400 || reply == 0x1401 || reply == 0x1402 // HDR PQ
                    || reply == 0x11FF || reply == 0x12FF || reply == 0x1303 || reply == 0x1304) // HDR Dolby Vision
                return reply;
            // The low byte is discarded, so 0x05FF from SetDisplayMode and 0x0500 from
            // SetDisplayModeByProduct both reduce to 5. 0x1100 reduces to 0x11 (17), and 0x1300,
            // which is not in the list, reduces to 0x13 (19).
            return (reply & 0xFF00) >> 8;
        }

        /// <summary>
        /// Returns an empty string when no case matches or when deviceType has no table here.
        /// Localised names come from DeviceStatus.DeviceLanguageDictionary through "as string",
        /// which gives null if the stored entry is not a string.
        /// </summary>
        public string GetSplendidModeFromTable(uint currentLocal, ProductLine deviceType, bool isHDR)
        {
            string mode = "";
            uint currentLocalCorrectValue = 0;

            // On ProArt the HDR sub-mode codes are matched whole, and every other reply is reduced
            // to its high byte. Example: 0x05FF gives 5 (sRGB) and 0x16FF gives 22 (user mode 1),
            // while 0x1401 stays 0x1401. Other product lines use the low byte, so 0x0107 gives 7.
            if (deviceType == ProductLine.ProArt)
                currentLocalCorrectValue = ProArtModeValue(currentLocal);
            else
                currentLocalCorrectValue = (currentLocal & 0xFF);

            // Each product line has its own table, so the same number names different modes. 4 is
            // the user mode on Gaming but the standard mode on MainStream and Portable.
            switch (deviceType)
            {
                case ProductLine.Gaming:

                    switch (currentLocalCorrectValue)
                    {
                        case 1:
                            mode = DeviceStatus.DeviceLanguageDictionary["CinemaMode_String"] as string;
                            break;
                        case 2:
                            mode = DeviceStatus.DeviceLanguageDictionary["SceneryMode_String"] as string;
                            break;
                        case 3:
                            mode = DeviceStatus.DeviceLanguageDictionary["sRGB_String"] as string;
                            break;
                        case 4:
                            mode = DeviceStatus.DeviceLanguageDictionary["USERMode_String"] as string;
                            break;
                        case 5:
                            mode = DeviceStatus.DeviceLanguageDictionary["RACING_String"] as string;
                            break;
                        case 6:
                            mode = DeviceStatus.DeviceLanguageDictionary["RTSMode_String"] as string;
                            break;
                        case 7:
                            mode = DeviceStatus.DeviceLanguageDictionary["FPSMode_String"] as string;
                            break;
                        case 8:
                            mode = DeviceStatus.DeviceLanguageDictionary["MOBAMode_String"] as string;
                            break;
                        case 9:
                            mode = "Night Vision Mode";
                            break;
                        // Gaming 10 is the value SetDisplayMode sends for sRGB when
                        // isSRGBCalibration is set. It has its own fixed English label.
                        case 10:
                            mode = "sRGB Cal Mode";
                            break;
                    }
                    break;

                case ProductLine.MainStream:
                    switch (currentLocalCorrectValue)
                    {
                        case 1:
                            mode = DeviceStatus.DeviceLanguageDictionary["TheaterMode_String"] as string;
                            break;
                        case 2:
                            mode = DeviceStatus.DeviceLanguageDictionary["SceneryMode_String"] as string;
                            break;
                        case 3:
                            mode = DeviceStatus.DeviceLanguageDictionary["sRGB_String"] as string;
                            break;
                        case 4:
                            mode = DeviceStatus.DeviceLanguageDictionary["STDMode_String"] as string;
                            break;
                        case 5:
                            mode = DeviceStatus.DeviceLanguageDictionary["GameMode_String"] as string;
                            break;
                        case 6:
                            mode = DeviceStatus.DeviceLanguageDictionary["NightMode_String"] as string;
                            break;
                        case 7:
                            mode = DeviceStatus.DeviceLanguageDictionary["ReadingMode_String"] as string;
                            break;
                        case 8:
                            mode = DeviceStatus.DeviceLanguageDictionary["DarkMode_String"] as string;
                            break;

                        case 9:
                            mode = "Night Vision Mode";
                            break;
                      }
                    break;

                case ProductLine.Portable:
                    switch (currentLocalCorrectValue)
                    {
                        case 1:
                            mode = DeviceStatus.DeviceLanguageDictionary["TheaterMode_String"] as string;
                            break;
                        case 2:
                            mode = DeviceStatus.DeviceLanguageDictionary["SceneryMode_String"] as string;
                            break;
                        case 3:
                            mode = DeviceStatus.DeviceLanguageDictionary["sRGB_String"] as string;
                            break;
                        case 4:
                            mode = DeviceStatus.DeviceLanguageDictionary["STDMode_String"] as string;
                            break;
                        case 5:
                            mode = DeviceStatus.DeviceLanguageDictionary["GameMode_String"] as string;
                            break;
                        case 6:
                            mode = DeviceStatus.DeviceLanguageDictionary["NightMode_String"] as string;
                            break;
                        case 7:
                            mode = DeviceStatus.DeviceLanguageDictionary["ReadingMode_String"] as string;
                            break;
                        case 8:
                            mode = DeviceStatus.DeviceLanguageDictionary["DarkMode_String"] as string;
                            break;
                    }
                    break;

                // The ProArt cases hold both reduced mode numbers and whole HDR codes. The labels
                // from 9 onward are fixed strings rather than dictionary lookups.
                case ProductLine.ProArt:
                    switch (currentLocalCorrectValue)
                    {
                        case 1:
                            mode = DeviceStatus.DeviceLanguageDictionary["NativeMode_String"] as string;
                            break;
                        case 5:
                            mode = DeviceStatus.DeviceLanguageDictionary["sRGB_String"] as string;
                            break;
                        case 8:
                            mode = DeviceStatus.DeviceLanguageDictionary["ARGBMode_String"] as string;
                            break;
                        case 9:
                            mode = "Rec.2020 ";
                            break;
                        case 10:
                            mode = "DCI-P3 ";
                            break;
                        case 11:
                            mode = "DICOM ";
                            break;
                        case 14:
                            mode = "Rec.709 ";
                            break;
                        case 15:
                            mode = "HDR PQ DCI";
                            break;
                        case 16:
                            mode = "HDR_PQ Rec.2020";
                            break;
                        // 0x11FF arrives whole because ProArtModeValue keeps it, while a 0x1100
                        // reply arrives here as 17. Both get the same label.
                        case 0x11FF:
                        case 17:
                            mode = "HDR_HLG BT2100";
                            break;
                        case 0x12FF:
                        case 18:
                            mode = "HDR_HLG DCI";
                            break;
                        // A 0x1300 reply reaches this case after reduction to 19. The 0x1303 and
                        // 0x1304 sub-modes are matched whole further down.
                        case 19:
                            mode = "HDR Dolby Vision";
                            break;
                        case 22:
                            mode = (DeviceStatus.DeviceLanguageDictionary["USERMode_String"] as string) + " 1";
                            break;
                        case 23:
                            mode = (DeviceStatus.DeviceLanguageDictionary["USERMode_String"] as string) + " 2";
                            break;
                        case 30:
                            mode = (DeviceStatus.DeviceLanguageDictionary["USERMode_String"] as string) + " 3";
                            break;
                        case 31:
                            mode = "Display_P3";
                            break;
                        case 32:
                            mode = "M Model_P3";
                            break;
                        case 0x0F00:
                            mode = "HDR PQ DCI Optimized";
                            break;
                        case 0xF01:
                            mode = "HDR PQ DCI Clip";
                            break;
                        case 0xF02:
                            mode = "HDR PQ DCI Basic";
                            break;
                        case 0x1000:
                            mode = "HDR_PQ BT.2020 Optimized";
                            break;
                        case 0x1001:
                            mode = "HDR_PQ BT.2020 Clip";
                            break;
                        case 0x1002:
                            mode = "HDR_PQ BT.2020 Basic";
                            break;
                        case 0x1303:
                            mode = "HDR Dolby Vision Dark";
                            break;
                        case 0x1304:
                            mode = "HDR Dolby Vision Bright";
                            break;
                        case 0x1400:
                            mode = "HDR PQ Optimized";
                            break;
                        case 0x1401:
                            mode = "HDR PQ Clip";
                            break;
                        case 0x1402:
                            mode = "HDR PQ Basic";
                            break;
                    }
                    break;
                case ProductLine.Ace:
                    // Masks directly, which gives the same value as currentLocalCorrectValue for
                    // this line. User modes 4, 18 and 19 get the suffixes 1, 2 and 3.
                    switch (currentLocal & 0xFF)
                    {
                        case 1:
                            mode = DeviceStatus.DeviceLanguageDictionary["CinemaMode_String"] as string;
                            break;
                        case 2:
                            mode = DeviceStatus.DeviceLanguageDictionary["SceneryMode_String"] as string;
                            break;
                        case 3:
                            mode = DeviceStatus.DeviceLanguageDictionary["sRGB_String"] as string;
                            break;
                        case 4:
                            mode = (DeviceStatus.DeviceLanguageDictionary["USERMode_String"] as string) + " 1";
                            break;
                        case 5:
                            mode = DeviceStatus.DeviceLanguageDictionary["RACING_String"] as string;
                            break;
                        case 6:
                            mode = DeviceStatus.DeviceLanguageDictionary["RTSMode_String"] as string;
                            break;
                        case 7:
                            mode = DeviceStatus.DeviceLanguageDictionary["FPSMode_String"] as string;
                            break;
                        case 8:
                            mode = DeviceStatus.DeviceLanguageDictionary["MOBAMode_String"] as string;
                            break;
                        case 10:
                            mode = "sRGB Cal Mode";
                            break;
                        case 11:
                            mode = "FPS 1 Mode";
                            break;
                        case 12:
                            mode = "FPS 2 Mode";
                            break;
                        case 13:
                            mode = "FPS 3 Mode";
                            break;
                        case 18:
                            mode = (DeviceStatus.DeviceLanguageDictionary["USERMode_String"] as string) + " 2";
                            break;
                        case 19:
                            mode = (DeviceStatus.DeviceLanguageDictionary["USERMode_String"] as string) + " 3";
                            break;
                    }
                    break;
            }

            return mode;
        }

        /// <summary>
        /// Only the low byte is matched. 0x0F gives "DisplayPort 1" and 0x0311 gives "HDMI 1",
        /// while 0x00, 0x19 and anything above 0x1F give an empty string.
        /// </summary>
        public string GetSourceTypeFromTable(uint currentLocal)
        {
            currentLocal &= 0XFF;
            string sourceType = "";

            switch (currentLocal)
            {
                case 0x01:
                    sourceType = "Analog video (R/G/B) 1";
                    break;
                case 0x02:
                    sourceType = "Analog video (R/G/B) 2";
                    break;
                case 0x03:
                    sourceType = "Digital video (TMDS) 1 DVI 1";
                    break;
                case 0x04:
                    sourceType = "Digital video (TMDS) 2 DVI 2";
                    break;
                case 0x05:
                    sourceType = "Composite video 1";
                    break;
                case 0x06:
                    sourceType = "Composite video 2";
                    break;
                case 0x07:
                    sourceType = "S-video 1";
                    break;
                case 0x08:
                    sourceType = "S-video 2";
                    break;
                case 0x09:
                    sourceType = "Tuner 1";
                    break;
                case 0x0A:
                    sourceType = "Tuner 2";
                    break;
                case 0x0B:
                    sourceType = "Tuner 3";
                    break;
                case 0x0C:
                    sourceType = "Component video 1";
                    break;
                case 0x0D:
                    sourceType = "Component video 2";
                    break;
                case 0x0E:
                    sourceType = "Component video 3";
                    break;
                case 0x0F:
                    sourceType = "DisplayPort 1";
                    break;
                case 0x10:
                    sourceType = "DisplayPort 2";
                    break;
                case 0x11:
                    sourceType = "HDMI 1";
                    break;
                case 0x12:
                    sourceType = "HDMI 2";
                    break;
                case 0x13:
                    sourceType = "HDMI 3";
                    break;
                case 0x14:
                    sourceType = "HDMI 4";
                    break;
                case 0x15:
                    sourceType = "Thunderbolt 1";
                    break;
                case 0x16:
                    sourceType = "Thunderbolt 2";
                    break;
                case 0x17:
                    sourceType = "Thunderbolt 3";
                    break;
                case 0x18:
                    sourceType = "Thunderbolt 4";
                    break;
                case 0x1A:
                    sourceType = "USB Type-C 1";
                    break;
                case 0x1B:
                    sourceType = "USB Type-C 2";
                    break;
                case 0x1C:
                    sourceType = "USB Type-C 3";
                    break;
                case 0x1D:
                    sourceType = "USB Type-C 4";
                    break;
                case 0x1E:
                    sourceType = "SDI 1";
                    break;
                case 0x1F:
                    sourceType = "SDI 2";
                    break;
            }

            return sourceType;
        }

        /// <summary>
        /// A separate lock from _lock, guarding only the compare-and-record of PreviousSetMode. It
        /// is never held during DDC traffic.
        /// </summary>
        private static readonly object previousSetModeLock = new object();
        /// <summary>
        /// Starts as None and records the last mode requested through SetGameVisualByGroup. Being
        /// static and not keyed by hMonitor, it holds one value for all monitors and instances. A
        /// repeat request for the same mode on another monitor is therefore skipped until
        /// ResetPreviousSetMode is called.
        /// </summary>
        public static SplendidGroup PreviousSetMode = SplendidGroup.None;
        /// <summary>
        /// Clears the cache so the next SetGameVisualByGroup call writes even if it asks for the
        /// same mode as before.
        /// </summary>
        public void ResetPreviousSetMode()
        {
            lock (previousSetModeLock)
            {
                PreviousSetMode = SplendidGroup.None;
            }
        }

        /// <summary>
        /// Maps a SplendidGroup to a product-specific mode value and sends it through
        /// SetDisplayMode. Repeated requests are skipped, and no result is returned, so write
        /// failures are not reported to the caller.
        /// </summary>
        public void SetGameVisualByGroup(IntPtr hMonitor, SplendidGroup mode, ProductLine deviceType, bool isSRGBCalibration, bool isSetByAiVisual = false)
        {
            lock (previousSetModeLock)
            {
                // The mode is recorded before any write. It is recorded even when the product line
                // or mode has no case below, when the Ace default returns early, or when the write
                // fails.
                if (mode == PreviousSetMode)
                    return;
                else
                    PreviousSetMode = mode;
            }

            switch (deviceType)
            {
                case ProductLine.Gaming:
                    switch (mode)
                    {
                        case SplendidGroup.Cinema:
                            SetDisplayMode(hMonitor, 1, deviceType, isSRGBCalibration);
                            break;
                        case SplendidGroup.Scenery:
                            SetDisplayMode(hMonitor, 2, deviceType, isSRGBCalibration);
                            break;
                        case SplendidGroup.sRGB:
                            {
                                if(isSetByAiVisual)
                                {
                                    // AI-visual sRGB path: it saves brightness, switches the mode,
                                    // then writes the saved brightness back. The two 100 ms sleeps
                                    // are taken outside the lock, on top of the 20 ms waits inside
                                    // each call.
                                    uint currentBrightnessValue = 0, maxBrightnessValue = 0;
                                    // The value is written back afterwards only if this read
                                    // succeeds.
                                    bool brightnessRead = this.GetBrightness(hMonitor, ref currentBrightnessValue, ref maxBrightnessValue);
                                    Thread.Sleep(100);

                                    // With isSRGBCalibration set on Gaming, SetDisplayMode sends
                                    // 10 instead of 3.
                                    SetDisplayMode(hMonitor, 3, deviceType, isSRGBCalibration);
                                    Thread.Sleep(100);

                                    // The restore runs only if the earlier read succeeded, so an
                                    // unread 0 is never written as a brightness value.
                                    if (brightnessRead)
                                        this.SetBrightness(hMonitor, currentBrightnessValue);
                                }
                                else
                                {
                                    SetDisplayMode(hMonitor, 3, deviceType, isSRGBCalibration);
                                }
                            }
                            break;
                        case SplendidGroup.User:
                            SetDisplayMode(hMonitor, 4, deviceType, isSRGBCalibration);
                            break;
                        case SplendidGroup.Racing:
                            SetDisplayMode(hMonitor, 5, deviceType, isSRGBCalibration);
                            break;
                        case SplendidGroup.RTS:
                            SetDisplayMode(hMonitor, 6, deviceType, isSRGBCalibration);
                            break;
                        case SplendidGroup.FPS:
                            SetDisplayMode(hMonitor, 7, deviceType, isSRGBCalibration);
                            break;
                        case SplendidGroup.MOBA:
                            SetDisplayMode(hMonitor, 8, deviceType, isSRGBCalibration);
                            break;
                    }
                    break;

                // MainStream and Portable share the values 1 to 8, and SetDisplayMode sends them
                // unchanged to 0xDC.
                case ProductLine.MainStream:
                case ProductLine.Portable:
                    switch (mode)
                    {
                        case SplendidGroup.Cinema:
                            SetDisplayMode(hMonitor, 1, deviceType, isSRGBCalibration);
                            break;
                        case SplendidGroup.Scenery:
                            SetDisplayMode(hMonitor, 2, deviceType, isSRGBCalibration);
                            break;
                        case SplendidGroup.sRGB:
                            SetDisplayMode(hMonitor, 3, deviceType, isSRGBCalibration);
                            break;
                        case SplendidGroup.Standard:
                            SetDisplayMode(hMonitor, 4, deviceType, isSRGBCalibration);
                            break;
                        case SplendidGroup.Game:
                            SetDisplayMode(hMonitor, 5, deviceType, isSRGBCalibration);
                            break;
                        case SplendidGroup.NightView:
                            SetDisplayMode(hMonitor, 6, deviceType, isSRGBCalibration);
                            break;
                        case SplendidGroup.Reading:
                            SetDisplayMode(hMonitor, 7, deviceType, isSRGBCalibration);
                            break;
                        case SplendidGroup.Darkroom:
                            SetDisplayMode(hMonitor, 8, deviceType, isSRGBCalibration);
                            break;
                    }
                    break;

                case ProductLine.ProArt:
                    switch (mode)
                    {
                        // Every ProArt value below 256 is changed by SetDisplayMode into high byte
                        // plus 0xFF. For example, 1 becomes 0x01FF and 30 becomes 0x1EFF.
                        case SplendidGroup.Native:
                            SetDisplayMode(hMonitor, 1, deviceType, isSRGBCalibration);
                            break;
                        case SplendidGroup.sRGB:
                            SetDisplayMode(hMonitor, 5, deviceType, isSRGBCalibration);
                            break;
                        case SplendidGroup.AdobeRGB:
                            SetDisplayMode(hMonitor, 8, deviceType, isSRGBCalibration);
                            break;
                        case SplendidGroup.Rec2020:
                            SetDisplayMode(hMonitor, 9, deviceType, isSRGBCalibration);
                            break;
                        case SplendidGroup.DCIP3:
                            SetDisplayMode(hMonitor, 10, deviceType, isSRGBCalibration);
                            break;
                        case SplendidGroup.DICOM:
                            SetDisplayMode(hMonitor, 11, deviceType, isSRGBCalibration);
                            break;
                        case SplendidGroup.Rec709:
                            SetDisplayMode(hMonitor, 14, deviceType, isSRGBCalibration);
                            break;
                        case SplendidGroup.User1:
                            SetDisplayMode(hMonitor, 22, deviceType, isSRGBCalibration);
                            break;
                        case SplendidGroup.User2:
                            SetDisplayMode(hMonitor, 23, deviceType, isSRGBCalibration);
                            break;
                        case SplendidGroup.User3:
                            SetDisplayMode(hMonitor, 30, deviceType, isSRGBCalibration);
                            break;
                        case SplendidGroup.HDRHLGBT2100:
                            // Two writes 100 ms apart, 0x1100 and then 0x11FF. Both are at least
                            // 256, so SetDisplayMode sends each one unchanged.
                            SetDisplayMode(hMonitor, 0x1100, deviceType, isSRGBCalibration);
                            Thread.Sleep(100);
                            //0x11FF fill LSB 8 bits is the correct value
                            SetDisplayMode(hMonitor, 0x11FF, deviceType, isSRGBCalibration);
                            break;
                        case SplendidGroup.HDRHLGDCI:
                            SetDisplayMode(hMonitor, 0x1200, deviceType, isSRGBCalibration);
                            Thread.Sleep(100);
                            //0x12FF fill LSB 8 bits is the correct value
                            SetDisplayMode(hMonitor, 0x12FF, deviceType, isSRGBCalibration);
                            break;
                        // The HDR PQ and Dolby Vision sub-mode codes are at least 256 and are sent
                        // unchanged. GetGameVisualGroup matches them whole.
                        case SplendidGroup.HDRPQDCIOptimized:
                            SetDisplayMode(hMonitor, 0x0F00, deviceType, isSRGBCalibration);
                            break;
                        case SplendidGroup.HDRPQDCIClip:
                            SetDisplayMode(hMonitor, 0xF01, deviceType, isSRGBCalibration);
                            break;
                        case SplendidGroup.HDRPQDCIBasic:
                            SetDisplayMode(hMonitor, 0xF02, deviceType, isSRGBCalibration);
                            break;
                        case SplendidGroup.HDRPQBT2020Optimized:
                            SetDisplayMode(hMonitor, 0x1000, deviceType, isSRGBCalibration);
                            break;
                        case SplendidGroup.HDRPQBT2020Clip:
                            SetDisplayMode(hMonitor, 0x1001, deviceType, isSRGBCalibration);
                            break;
                        case SplendidGroup.HDRPQBT2020Basic:
                            SetDisplayMode(hMonitor, 0x1002, deviceType, isSRGBCalibration);
                            break;
                        case SplendidGroup.HDRDolbyVisionDark:
                            SetDisplayMode(hMonitor, 0x1303, deviceType, isSRGBCalibration);
                            break;
                        case SplendidGroup.HDRDolbyVisionBright:
                            SetDisplayMode(hMonitor, 0x1304, deviceType, isSRGBCalibration);
                            break;
                        case SplendidGroup.HDRPQOptimized:
                            SetDisplayMode(hMonitor, 0x1400, deviceType, isSRGBCalibration);
                            break;
                        case SplendidGroup.HDRPQClip:
                            SetDisplayMode(hMonitor, 0x1401, deviceType, isSRGBCalibration);
                            break;
                        case SplendidGroup.HDRPQBasic:
                            SetDisplayMode(hMonitor, 0x1402, deviceType, isSRGBCalibration);
                            break;
                    }
                    break;
                case ProductLine.Ace:
                    {
                        // Ace keeps the high byte of the current mode and replaces only the low
                        // byte. This needs one read before the write.
                        uint currentValue = 0, maxValue = 0;
                        // The read result is not checked. base1 comes from whatever currentValue
                        // holds afterwards, starting at 0.
                        GetDisplayMode(hMonitor, ref currentValue, ref maxValue, deviceType);

                        // For example, a current value of 0x0207 gives base1 0x0200, and Cinema
                        // then writes 0x0201.
                        uint base1 = currentValue & 0xFF00; //keep high byte ex. HDR flag
                        uint base2 = 0; //Set base
                        switch (mode)
                        {
                            case SplendidGroup.Cinema:
                                base2 = 0x01;
                                break;
                            case SplendidGroup.Scenery:
                                base2 = 0x02;
                                break;
                            case SplendidGroup.sRGB:
                                // Ace sRGB writes 0x0A directly. The 3 to 10 remap in
                                // SetDisplayMode applies only to Gaming, so this merged value goes
                                // to 0xDC as built.
                                base2 = 0x0A;
                                break;
                            case SplendidGroup.User:
                                base2 = 0x04;
                                break;
                            case SplendidGroup.Racing:
                                base2 = 0x05;
                                break;
                            case SplendidGroup.RTS:
                                base2 = 0x06;
                                break;
                            case SplendidGroup.FPS:
                                base2 = 0x07;
                                break;
                            case SplendidGroup.MOBA:
                                base2 = 0x08;
                                break;
                            case SplendidGroup.AceFPS1:
                                base2 = 0x0B;
                                break;
                            case SplendidGroup.AceFPS2:
                                base2 = 0x0C;
                                break;
                            case SplendidGroup.AceFPS3:
                                base2 = 0x0D;
                                break;
                            case SplendidGroup.AceUser2:
                                base2 = 0x12;
                                break;
                            case SplendidGroup.AceUser3:
                                base2 = 0x13;
                                break;
                            // Modes that Ace does not list return without writing, but
                            // PreviousSetMode already holds the mode, so asking for it again is
                            // skipped.
                            default:
                                return;
                        }

                        uint value = base1 | base2; //Merge base
                        SetDisplayMode(hMonitor, value, deviceType, isSRGBCalibration);
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns None when the reply matches no case, including after a failed read that leaves
        /// currentSplendid at 0. Gaming, MainStream and Portable compare the full reply, so a
        /// non-zero high byte on those lines yields None. ProArt reduces a reply that is not an HDR
        /// sub-mode code to its high byte. Ace masks the reply down to its low byte first.
        /// </summary>
        public SplendidGroup GetGameVisualGroup(IntPtr hMonitor, ProductLine deviceType)
        {
            uint currentSplendid = 0, maxSplendid = 0;
            SplendidGroup mode = SplendidGroup.None;

            // The read result is not checked. A failure shows up only through the currentSplendid
            // value that reaches the switch below.
            GetDisplayMode(hMonitor, ref currentSplendid, ref maxSplendid, deviceType);
            switch (deviceType)
            {
                case ProductLine.Gaming:
                    switch (currentSplendid)
                    {
                        case 0x1:
                            mode = SplendidGroup.Cinema;
                            break;
                        case 0x2:
                            mode = SplendidGroup.Scenery;
                            break;
                        case 0x3:
                        // Both 3 and 0x0A map to sRGB, so either value that SetDisplayMode can
                        // send for Gaming sRGB reads back the same way.
                        case 0x0A:
                            mode = SplendidGroup.sRGB;
                            break;
                        case 0x4:
                            mode = SplendidGroup.User;
                            break;
                        case 0x5:
                            mode = SplendidGroup.Racing;
                            break;
                        case 0x6:
                            mode = SplendidGroup.RTS;
                            break;
                        case 0x7:
                            mode = SplendidGroup.FPS;
                            break;
                        case 0x8:
                            mode = SplendidGroup.MOBA;
                            break;
                    }
                    break;
                case ProductLine.MainStream:
                case ProductLine.Portable:
                    switch (currentSplendid)
                    {
                        case 0x1:
                            mode = SplendidGroup.Cinema;
                            break;
                        case 0x2:
                            mode = SplendidGroup.Scenery;
                            break;
                        case 0x3:
                            mode = SplendidGroup.sRGB;
                            break;
                        case 0x4:
                            mode = SplendidGroup.Standard;
                            break;
                        case 0x5:
                            mode = SplendidGroup.Game;
                            break;
                        case 0x6:
                            mode = SplendidGroup.NightView;
                            break;
                        case 0x7:
                            mode = SplendidGroup.Reading;
                            break;
                        case 0x8:
                            mode = SplendidGroup.Darkroom;
                            break;
                    }
                    break;
                case ProductLine.ProArt:
                    // Applies the same reduction as GetSplendidModeFromTable. 0x0AFF becomes 0x0A
                    // (DCIP3), while 0x1001 is kept whole (HDRPQBT2020Clip).
                    currentSplendid = ProArtModeValue(currentSplendid);
                    switch (currentSplendid)
                    {
                        case 0x1:
                            mode = SplendidGroup.Native;
                            break;
                        case 0x5:
                            mode = SplendidGroup.sRGB;
                            break;
                        case 0x8:
                            mode = SplendidGroup.AdobeRGB;
                            break;
                        case 0x9:
                            mode = SplendidGroup.Rec2020;
                            break;
                        case 0x0A:
                            mode = SplendidGroup.DCIP3;
                            break;
                        case 0x0B:
                            mode = SplendidGroup.DICOM;
                            break;
                        case 0x0E:
                            mode = SplendidGroup.Rec709;
                            break;
                        // 0x11FF stays whole through ProArtModeValue, and 0x1100 arrives as 0x11.
                        // Both map to HDRHLGBT2100.
                        case 0x11FF:
                        case 0x11:
                            mode = SplendidGroup.HDRHLGBT2100;
                            break;
                        case 0x12FF:
                        case 0x12:
                            mode = SplendidGroup.HDRHLGDCI;
                            break;
                        case 0x16:
                            mode = SplendidGroup.User1;
                            break;
                        case 0x17:
                            mode = SplendidGroup.User2;
                            break;
                        case 0x1E:
                            mode = SplendidGroup.User3;
                            break;
                        case 0x1F:
                            mode = SplendidGroup.DisplayP3;
                            break;
                        case 0x20:
                            mode = SplendidGroup.MModelP3;
                            break;
                        case 0x0F00:
                            mode = SplendidGroup.HDRPQDCIOptimized;
                            break;
                        case 0xF01:
                            mode = SplendidGroup.HDRPQDCIClip;
                            break;
                        case 0xF02:
                            mode = SplendidGroup.HDRPQDCIBasic;
                            break;
                        case 0x1000:
                            mode = SplendidGroup.HDRPQBT2020Optimized;
                            break;
                        case 0x1001:
                            mode = SplendidGroup.HDRPQBT2020Clip;
                            break;
                        case 0x1002:
                            mode = SplendidGroup.HDRPQBT2020Basic;
                            break;
                        case 0x1303:
                            mode = SplendidGroup.HDRDolbyVisionDark;
                            break;
                        case 0x1304:
                            mode = SplendidGroup.HDRDolbyVisionBright;
                            break;
                        case 0x1400:
                            mode = SplendidGroup.HDRPQOptimized;
                            break;
                        case 0x1401:
                            mode = SplendidGroup.HDRPQClip;
                            break;
                        case 0x1402:
                            mode = SplendidGroup.HDRPQBasic;
                            break;
                    }
                    break;

                case ProductLine.Ace:
                    // Only the low byte is matched, so the high byte that SetGameVisualByGroup
                    // preserves for Ace does not change the result.
                    switch (currentSplendid & 0xFF)//LSB 8 bit is correct value
                    {
                        case 1:
                            mode = SplendidGroup.Cinema;
                            break;
                        case 2:
                            mode = SplendidGroup.Scenery;
                            break;
                        case 3:
                        case 10:
                            mode = SplendidGroup.sRGB;
                            break;
                        case 4:
                            mode = SplendidGroup.User;
                            break;
                        case 5:
                            mode = SplendidGroup.Racing;
                            break;
                        case 6:
                            mode = SplendidGroup.RTS;
                            break;
                        case 7:
                            mode = SplendidGroup.FPS;
                            break;
                        case 8:
                            mode = SplendidGroup.MOBA;
                            break;
                        case 11:
                            mode = SplendidGroup.AceFPS1;
                            break;
                        case 12:
                            mode = SplendidGroup.AceFPS2;
                            break;
                        case 13:
                            mode = SplendidGroup.AceFPS3;
                            break;
                        case 18:
                            mode = SplendidGroup.AceUser2;
                            break;
                        case 19:
                            mode = SplendidGroup.AceUser3;
                            break;
                    }
                    break;
            }
            return mode;
        }

        /// <summary>
        /// Values the HDR handlers send. The HDR curve values (CinemaHDR to DisplayHDR600) go to
        /// SetHDRCurve and match the sub-values of capability code e2; Dolby Vision Software and
        /// HDR 500 share 8 and are told apart by model family, as CheckAdvanceHDRFromDictionary
        /// does. The ProArt values are preset modes: the TrueBlack modes are the HDR PQ DCI
        /// (0x0F00), PQ BT.2020 (0x1000), Dolby Vision (0x1300) and PQ (0x1400) groups, whose low
        /// byte picks Optimized (0), Clip (1) or Basic (2); the P3 modes are DCI-P3 (10),
        /// Display P3 (31) and M Model P3 (32), as GetSplendidModeFromTable names them.
        /// </summary>
        public enum HDRValue : uint
        {
            CinemaHDR = 0x01,
            GamingHDR = 0x02,
            ConsoleHDR = 0x03,
            DisplayHDR400 = 0x04,
            DolbyVisionBright = 0x05,
            DolbyVisionDark = 0x06,
            DolbyVisionGaming = 0x07,
            DolbyVisionSoftware = 0x08,
            /// <summary>
            /// DolbyVisionSoftware and DisplayHDR500 both have the value 8. Converting 8 back to
            /// HDRValue, for example in ToString, can produce either name.
            /// </summary>
            DisplayHDR500 = 0x08,
            DisplayHDR600 = 0x09,
            DCIP3MultiColor = 10,
            DisplayP3Mode = 31,
            MModeP3 = 32,
            TrueBlack400Mode = 0x0F00,
            TrueBlack400ModeOptimal = 0x0F01,
            TrueBlack400ModeBasic = 0x0F02,
            TrueBlack500Mode = 0x1000,
            TrueBlack500ModeOptimal = 0x1001,
            TrueBlack500ModeBasic = 0x1002,
            /// <summary>
            /// Unlike the other TrueBlack groups, only the base value is listed for 0x1300. A
            /// 0x1300 mode reply reduces through ProArtModeValue to 19.
            /// </summary>
            TrueBlack1000Mode = 0x1300,
            TrueBlack600Mode = 0x1400,
            TrueBlack600ModeOptimal = 0x1401,
            TrueBlack600ModeBasic = 0x1402,
        }

        /// <summary>
        /// Sent as uint on 0xEB through SetEzOSD. The thirteen values 0 to 12 each stand for one
        /// OSD action.
        /// </summary>
        public enum OSDOperate : int
        {
            Close = 0,
            Show = 1,
            Up = 2,
            Down = 3,
            Right = 4,
            Left = 5,
            Enter = 6,
            Back = 7,
            InputSelect = 8,
            QuickFit = 9,
            Shortcut1 = 10,
            Shortcut2 = 11,
            SelfCalibration = 12,
        }

        /// <summary>
        /// Bit values within the 0xFD word, used with SetToggleSettingsItem and
        /// GetToggleSettingsItem. Many names share a value: VRR and HDRPreview are 1, ASCR and
        /// DolbyVision are 2, and OLEDClearPixel, ScreenProtection, Stabilizer and
        /// SensorCalibration are 128. A name therefore only selects a bit. The highest value,
        /// 16384, is bit 14.
        /// </summary>
        [Flags]
        public enum ToggleSettings2 : int
        {
            VRR = 1,
            ASCR = 2,
            Sniper = 4,
            OLEDDisplaySaver = 8,
            OLEDPixelCleaning = 16,
            OLEDAdjustLogo = 32,
            OLEDUniformBrightness = 64,
            OLEDClearPixel = 128,
            FrameRateBoost = 256,
            /// <summary>
            /// 2048 is also the value of OLEDTaskbarDetection and AmbientBrightness, so all three
            /// names refer to one bit.
            /// </summary>
            AirVisionFrameRateBoost = 2048,
            AIGameVisual = 512,
            AIMOBAMapHelper = 512,
            OLEDTaskbarDetection = 2048,
            OLEDBoundaryDetection = 4096,
            OLEDOuterDimmingControl = 8192,
            OLEDGlobalDimmingControl = 16384,
            HDRPreview = 1,
            DolbyVision = 2,
            PresetLock = 4,
            ScreenProtection = 128,
            UniformityCompensation = 256,
            InnerBrightness = 512,
            InnerColorTemperature = 1024,
            AmbientBrightness = 2048,
            AmbientColorTemperature = 4096,
            /// <summary>
            /// SpatialLock shares 1024 with InnerColorTemperature, and SpatialAnchor shares 256
            /// with FrameRateBoost and UniformityCompensation.
            /// </summary>
            SpatialLock = 1024,
            SpatialAnchor = 256,
            Stabilizer = 128,
            BrightnessBoost = 32,
            ExportPhotosVideos = 4,
            SensorCalibration = 128,
            ScreenCenter = 8,
            InstantTransparent = 16,
            AutoTransparency = 32,
            Overclocking = 64,
            IncreaseBrightness = 512,
        }

        // Language (0xCC), colour gains (0x16, 0x18, 0x1A), input (0x60), backlight (0x6B) and black levels (0x6C, 0x6E, 0x70).
        public bool SetLanguage(IntPtr hMonitor, uint dwNewValue)
        {
            // Writes the same code as SetOSDLanguage.
            return SetVCPFeatureInternal(hMonitor, 0xCC, dwNewValue);
        }

        /// <summary>
        /// Reads the same code as GetOSDLanguage.
        /// </summary>
        public bool GetLanguage(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0xCC, ref currentValue, ref maxValue);
        }

        /// <summary>
        /// GetRed, GetGreen and GetBlue read the raw 0x16, 0x18 and 0x1A words. These are the same
        /// results as the ref overloads of GetRedGain, GetGreenGain and GetBlueGain, with no
        /// factory-default split.
        /// </summary>
        public bool GetRed(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0x16, ref currentValue, ref maxValue);
        }

        public bool GetGreen(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0x18, ref currentValue, ref maxValue);
        }

        public bool GetBlue(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0x1A, ref currentValue, ref maxValue);
        }

        /// <summary>
        /// Reads the same code as GetInputSource.
        /// </summary>
        public bool GetInputSelect(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0x60, ref currentValue, ref maxValue);
        }

        /// <summary>
        /// Reads the same code as GetBacklightLevelWhite.
        /// </summary>
        public bool GetBacklight(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0x6B, ref currentValue, ref maxValue);
        }

        /// <summary>
        /// The three black-level getters read the same codes as GetRedOffset, GetGreenOffset and
        /// GetBlueOffset.
        /// </summary>
        public bool GetBlackLevelRed(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0x6C, ref currentValue, ref maxValue);
        }

        public bool GetBlackLevelGreen(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0x6E, ref currentValue, ref maxValue);
        }

        public bool GetBlackLevelBlue(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0x70, ref currentValue, ref maxValue);
        }

        // Colour temperature (0x14).
        public bool GetColorTemp(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            bool result = false;
            // Reads 0x14, the same code as GetColorPreset. The reply is returned unchanged.
            result = GetVCPFeatureInternal(hMonitor, 0x14, ref currentValue, ref maxValue);
            return result;
        }

    }
}
