/*
 * Reads and writes DDC/CI VCP values on a monitor handle. Each public setter or getter picks a VCP
 * code, sometimes by product line or by a VCP-version flag, and passes it to one of three private
 * methods. All three take one static lock before calling DDCMethods. Bit-flag features in code
 * 0xFD go through a helper that reads the register, sets or clears one bit, and writes the result
 * back. Display-mode values are translated between SplendidGroup values, raw register values and
 * display strings, and ProArt moves small mode numbers into the high byte. A static last-requested
 * group lets a repeated mode request skip the monitor until ResetPreviousSetMode clears it.
 */
using System;
using System.Threading;
using ASUSWRT;
using MdXaml;
using Microsoft.Win32;
using Serilog;
using System.Diagnostics;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Instances carry no fields of their own. The lock, the delay and the last-requested group are
    /// all static, so every instance and every monitor handle shares them.
    /// </summary>
    public class VCPAPI
    {
        /// <summary>
        /// Bit masks tested against the value of VCP code 0xFD by SetToggleSettingsItem and
        /// GetToggleSettingsItem. The members restart from 0x1 in later groups, so many names share
        /// a value: VRR and HDRPreview are both 0x1, and OLEDClearPixel, ScreenProtection,
        /// Stabilizer and SensorCalibration are all 0x80. Names with the same value address the
        /// same bit and compare equal.
        /// </summary>
        [Flags]
        public enum ToggleSettings2 : int
        {
            /// <summary>
            /// First group, running from 0x1 upward. These are the masks the OLED and status
            /// setters below pass to the toggle helpers.
            /// </summary>
            VRR = 0x00000001,
            ASCR = 0x00000002,
            Sniper = 0x00000004,
            OLEDDisplaySaver = 0x00000008,
            OLEDPixelCleaning = 0x00000010,
            OLEDAdjustLogo = 0x00000020,
            OLEDUniformBrightness = 0x00000040,
            OLEDClearPixel = 0x00000080,
            /// <summary>
            /// FrameRateBoost is 0x800, the same bit as OLEDTaskbarDetection and AmbientBrightness.
            /// The taskbar-detection setter and getter pass this name, so they write and read bit
            /// 0x800.
            /// </summary>
            FrameRateBoost   = 0x00000800,
            /// <summary>
            /// AIGameVisual and AIMOBAMapHelper are both 0x200, as are InnerBrightness and
            /// IncreaseBrightness. The increase-brightness toggle passes AIGameVisual and therefore
            /// reaches bit 0x200.
            /// </summary>
            AIGameVisual = 0x00000200,
            AIMOBAMapHelper = 0x00000200,

            OLEDTaskbarDetection = 0x00000800,
            OLEDBoundaryDetection = 0x00001000,
            OLEDOuterDimmingControl = 0x00002000,
            OLEDGlobalDimmingControl = 0x00004000,

            /// <summary>
            /// This group starts again at 0x1. As a result, HDRPreview, DolbyVision and PresetLock
            /// overlap VRR, ASCR and Sniper bit for bit.
            /// </summary>
            HDRPreview = 0x00000001,
            DolbyVision = 0x00000002,
            PresetLock = 0x00000004,
            ScreenProtection = 0x00000080,
            UniformityCompensation = 0x00000100,
            InnerBrightness = 0x00000200,
            InnerColorTemperature = 0x00000400,
            AmbientBrightness = 0x00000800,
            AmbientColorTemperature = 0x00001000,
            /// <summary>
            /// SpatialLock (0x400) equals InnerColorTemperature, and SpatialAnchor (0x100) equals
            /// UniformityCompensation. The spatial-anchor toggles pass UniformityCompensation and
            /// so work on bit 0x100.
            /// </summary>
            SpatialLock = 0x00000400,
            SpatialAnchor = 0x00000100,
            Stabilizer = 0x00000080,
            BrightnessBoost = 0x00000020,
            ExportPhotosVideos = 0x00000004,
            SensorCalibration = 0x00000080,
            ScreenCenter = 0x00000008,
            InstantTransparent = 0x00000010,
            AutoTransparency = 0x00000020,
            Overclocking = 0x00000040,
            IncreaseBrightness = 0x00000200,

        };
        /// <summary>
        /// Milliseconds slept inside the lock before each ordinary get or set, so consecutive DDC
        /// commands from this class are at least this far apart. It is static and not readonly, so
        /// a change would apply to every instance.
        /// </summary>
        private static int Set_Time = 20;
        /// <summary>
        /// Single static lock shared by every instance and every monitor handle. Only one DDC
        /// command from this class runs at a time, and the sleep is counted inside the locked
        /// section.
        /// </summary>
        private static object _lock = new object();
        /// <summary>
        /// Values sent as-is to VCP code 0xEB by SetOSDInstruction. The cast to uint gives 0
        /// through 12.
        /// </summary>
        public enum OSDOperate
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


        };
        /// <summary>
        /// Last group handed to SetGameVisualByGroup. It is static and not keyed by monitor handle,
        /// so one value covers all monitors. It starts as None, which lets the first request
        /// through.
        /// </summary>
        public static SplendidGroup PreviousSetMode = SplendidGroup.None;
        /// <summary>
        /// Raw pass-through for callers that already know the VCP code. It takes the same locked,
        /// delayed path as the named setters.
        /// </summary>
        public bool SetVCPCodeBasic(IntPtr hMonitor, uint code, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, code, dwNewValue);
        }
        /// <summary>
        /// Raw read of any VCP code. currentValue and maxValue are filled by the DDC call, and the
        /// method returns false if that call reports failure or throws.
        /// </summary>
        public bool GetVCPCodeBasic(IntPtr hMonitor, uint code, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, code, ref currentValue, ref maxValue);
        }
        /// <summary>
        /// Write path used only for OSD instructions. It takes the same lock but skips the Set_Time
        /// sleep and the debug log, so the lock is held only for the DDC call itself.
        /// </summary>
        private bool SetVCPFeatureInternalForOSDInstruction(IntPtr hMonitor, uint dwVCPCode, uint dwNewValue)
        {
            // Sharing _lock with the ordinary paths means an OSD instruction still waits for any
            // read or write already in progress.
            lock (_lock)
            {
                try
                {
                    bool result     = false;
                    result = DDCMethods.SetVCPFeature(hMonitor, dwVCPCode, dwNewValue);
                    return result;
                }
                catch (Exception ex)
                {
                    // Exceptions are logged and turned into false, so callers see a throw and a
                    // refused command the same way.
                    Log.Error($"[DisplayWidgetCenter::SetVCPFeatureInternalFast] Error: {ex.ToString()}");
                    return false;
                }
            }
        }
        /// <summary>
        /// Common write path for nearly every setter. It locks, sleeps Set_Time, sends the code and
        /// value through DDCMethods.SetVCPFeature, logs the result under the caller's method name,
        /// and returns the DDC result. It returns false on any exception.
        /// </summary>
        private bool SetVCPFeatureInternal(IntPtr hMonitor, uint dwVCPCode, uint dwNewValue)
        {
            lock (_lock)
            {
                try
                {
                    bool result = false;
                    // The sleep runs while the lock is held. Ten queued writes therefore take at
                    // least 200 ms in total, whichever threads issue them.
                    Thread.Sleep(Set_Time);

                    result = DDCMethods.SetVCPFeature(hMonitor, dwVCPCode, dwNewValue);
                    // Frame 1 is the method that called this one. For writes made through
                    // SetToggleSettingsItem, the logged name is SetToggleSettingsItem, not the
                    // public toggle setter.
                    var caller = new StackTrace().GetFrame(1).GetMethod().Name;
                    Log.Debug($"[DisplayWidgetCenter::{caller}] Result: {result}, Code: 0x{dwVCPCode:X}, Value: {dwNewValue}");
                    return result;
                }
                catch (Exception ex)
                {
                    // Catching here keeps a DDC exception from escaping to UI callers. The lock is
                    // released on return because the catch sits inside the lock block.
                    Log.Error($"[DisplayWidgetCenter::SetVCPFeatureInternal] Error: {ex.ToString()}");
                    return false;
                }
            }
        }
        /// <summary>
        /// Common read path, built like the write path: lock, sleep Set_Time, query through
        /// DDCMethods, log the caller with current and max values, and return the result.
        /// currentValue and maxValue are passed by reference, so callers keep their initial values
        /// unless the DDC call changes them.
        /// </summary>
        private bool GetVCPFeatureInternal(IntPtr hMonitor, uint dwVCPCode, ref uint currentValue, ref uint maxValue)
        {
            lock (_lock)
            {
                try
                {
                    bool result = false;
                    Thread.Sleep(Set_Time);
                    // The third argument is always 0 here. The current value and the maximum come
                    // back through the two ref parameters.
                    result = DDCMethods.GetVCPFeatureAndVCPFeatureReply(hMonitor, dwVCPCode, 0, ref currentValue, ref maxValue);
                    var caller = new StackTrace().GetFrame(1).GetMethod().Name;
                    // Both values are logged even when result is false, which shows whatever the
                    // ref variables held after the call.
                    Log.Debug($"[DisplayWidgetCenter::{caller}] Result: {result}, Code: 0x{dwVCPCode:X}, Current: {currentValue}, Max: {maxValue}");
                    return result;
                }
                catch (Exception ex)
                {
                    Log.Error($"[DisplayWidgetCenter::GetVCPFeatureInternal] Error: {ex.ToString()}");
                    return false;
                }
            }
        }


        /// <summary>
        /// Read-modify-write for one bit of a bit-field VCP code. It reads the register, clears the
        /// item's bit for 0 or sets it for 1, and writes the whole value back. Any other dwNewValue
        /// writes the register back unchanged. Example: current 0x5 with Sniper (0x4) and 0 gives
        /// 0x1, and the same current with 1 stays 0x5.
        /// </summary>
        public bool SetToggleSettingsItem(IntPtr hMonitor, uint dwVCPCode, ToggleSettings2 item, uint dwNewValue)
        {
            uint currentValue = 0;
            uint maxValue = 0;
            // If the read fails, nothing is written. Without this check, a failed read would leave
            // currentValue at 0 and the write would clear every other bit.
            if (!GetVCPFeatureInternal(hMonitor, dwVCPCode, ref currentValue, ref maxValue))
            {
                return false;
            }

            if (dwNewValue == 0) //turn off
            {
                // The complement is taken after the cast to uint, so only the item's bits are
                // cleared and the remaining 31 bits keep what the monitor reported.
                currentValue = currentValue & ~(uint)item;
            }
            else if(dwNewValue == 1) //turn on
            {
                currentValue = currentValue | (uint)item;
            }

            // This is a second locked call, with its own Set_Time sleep, so a toggle costs at
            // least two delays.
            return SetVCPFeatureInternal(hMonitor, dwVCPCode, currentValue);
        }
        /// <summary>
        /// Reports whether an item's bit is on. statusValue is the masked value, not 0 or 1. For
        /// example, Sniper (0x4) on a register of 0x5 yields 4, so callers should test for nonzero.
        /// The bool is the read result.
        /// </summary>
        public bool GetToggleSettingsItem(IntPtr hMonitor, uint dwVCPCode, ToggleSettings2 item, ref uint statusValue)
        {
            uint currentValue = 0;
            uint maxValue = 0;
            // Cleared first, so the caller's previous value never leaks through.
            statusValue = 0;
            bool result = GetVCPFeatureInternal(hMonitor, dwVCPCode, ref currentValue, ref maxValue);

            // The mask is applied whether or not the read succeeded. After a failed read,
            // statusValue comes from whatever currentValue held, which is 0 unless the DDC call
            // changed it.
            statusValue = currentValue & (uint)item;

            // Frame 1 here is the public getter, such as GetVRR, so this Information log names the
            // feature being read.
            var caller = new System.Diagnostics.StackTrace().GetFrame(1).GetMethod().Name;
            Log.Information($"[DisplayWidgetCenter::{caller}] Current: {statusValue}");

            return result;
        }

        //Setting
        public bool SetCaliCtrlOControlMode(IntPtr hMonitor, uint dwNewValue)
        {
            // The names from here down map one-to-one onto VCP codes. The value is sent unchanged,
            // and the result is the bool from SetVCPFeatureInternal.
            return SetVCPFeatureInternal(hMonitor, 0x0F, dwNewValue);
        }
        public bool SetBrightness(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0x10, dwNewValue);
        }
        public bool SetContrast(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0x12, dwNewValue);
        }
        public bool SetColorPreset(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0x14, dwNewValue);
        }
        public bool SetRed(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0x16, dwNewValue);
        }
        public bool SetGreen(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0x18, dwNewValue);
        }
        public bool SetBlue(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0x1A, dwNewValue);
        }
        public bool SetRedSaturation(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0x59, dwNewValue);
        }
        public bool SetYellowSaturation(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0x5A, dwNewValue);
        }
        public bool SetGreenSaturation(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0x5B, dwNewValue);
        }
        public bool SetCyanSaturation(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0x5C, dwNewValue);
        }
        public bool SetBlueSaturation(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0x5D, dwNewValue);
        }
        public bool SetMagentaSaturation(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0x5E, dwNewValue);
        }
        /// <summary>
        /// The value is an input-source number on code 0x60. GetSourceTypeFromTable turns the same
        /// numbers back into labels.
        /// </summary>
        public bool SetInputSelect(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0x60, dwNewValue);
        }
        public bool SetBacklight(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0x6B, dwNewValue);
        }
        public bool SetBlackLevelRed(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0x6C, dwNewValue);
        }
        public bool SetBlackLevelGreen(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0x6E, dwNewValue);
        }
        public bool SetBlackLevelBlue(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0x70, dwNewValue);
        }
        public bool SetSharpness(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0x87, dwNewValue);
        }
        public bool SetGamma(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0x72, dwNewValue);
        }
        public bool SetSaturation(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0x8A, dwNewValue);
        }
        public bool SetHue(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0x90, dwNewValue);
        }
        public bool SetOrientation(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0xAA, dwNewValue);
        }
        public bool SetLanguage(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0xCC, dwNewValue);
        }
        public bool SetPowerDeliveryInput(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0xD8, dwNewValue);
        }
        public bool SetPowerDeliveryOutput(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0xD9, dwNewValue);
        }
        /// <summary>
        /// Chooses the display-mode register and value encoding. ProArt writes code 0xE3, and a
        /// value below 256 is moved into the high byte with 0xFF in the low byte, so 5 becomes
        /// 0x05FF. Larger values, such as 0x1100 or the HDR sub-mode codes, pass through unchanged.
        /// Every other product line writes code 0xDC.
        /// </summary>
        public bool SetDisplayMode(IntPtr hMonitor, uint dwNewValue, ProductLine productLine, bool isSRGBCalibration)
        {
            if (productLine == ProductLine.ProArt)
            {
                // Every listed code is at least 0xF00, so for any input the outcome depends only
                // on whether dwNewValue is below 256. The list keeps the known sub-mode codes
                // visibly excluded.
                if(dwNewValue != 0xF00 &&
                   dwNewValue != 0xF01 &&
                   dwNewValue != 0xF02 &&
                   dwNewValue != 0x1000 &&
                   dwNewValue != 0x1001 &&
                   dwNewValue != 0x1002 &&
                   dwNewValue != 0x11FF &&
                   dwNewValue != 0x12FF &&
                   dwNewValue != 0x1303 &&
                   dwNewValue != 0x1304 &&
                   dwNewValue != 0x1400 &&
                   dwNewValue != 0x1401 &&
                   dwNewValue != 0x1402 &&
                    dwNewValue < 256)
                {
                    // Example: 14 becomes (14 << 8) + 0xFF = 0x0EFF. GetSplendidModeFromTable and
                    // GetGameVisualGroup undo this by taking the high byte.
                    dwNewValue = (dwNewValue << 8) + 0xFF;
                }

                return SetVCPFeatureInternal(hMonitor, 0xE3, dwNewValue);
            }
            else
            {
                // On Gaming models with sRGB calibration, a request for mode 3 is sent as 10.
                // CheckAndSetSRGBMode maps 10 back to 3 when the value is read.
                if (productLine == ProductLine.Gaming &&
                    isSRGBCalibration == true &&
                    dwNewValue == 3)
                {
                    dwNewValue = 10;
                }

                return SetVCPFeatureInternal(hMonitor, 0xDC, dwNewValue);
            }
            
        }
        /// <summary>
        /// Same register choice as SetDisplayMode, with two differences. On ProArt the small value
        /// is shifted without adding 0xFF, so 5 becomes 0x0500. Off ProArt the sRGB remap reads the
        /// global DeviceStatus.Series and DisplayVariables.IsSRGBCalibration instead of taking
        /// parameters.
        /// </summary>
        public bool SetDisplayModeByProduct(IntPtr hMonitor, uint dwNewValue, ProductLine product)
        {
            if (product == ProductLine.ProArt)
            {
                if (dwNewValue != 0xF00 &&
                       dwNewValue != 0xF01 &&
                       dwNewValue != 0xF02 &&
                       dwNewValue != 0x1000 &&
                       dwNewValue != 0x1001 &&
                       dwNewValue != 0x1002 &&
                       dwNewValue != 0x11FF &&
                       dwNewValue != 0x12FF &&
                       dwNewValue != 0x1303 &&
                       dwNewValue != 0x1304 &&
                       dwNewValue != 0x1400 &&
                       dwNewValue != 0x1401 &&
                       dwNewValue != 0x1402 &&
                        dwNewValue < 256)
                {
                    // The low byte stays 0 here, while SetDisplayMode fills it with 0xFF. Both
                    // decode to the same mode because readers look only at the high byte.
                    dwNewValue = (dwNewValue << 8);
                }

                return SetVCPFeatureInternal(hMonitor, 0xE3, dwNewValue);
            }
            else
            {
                // This remap needs the Classic series rather than the Gaming product line that
                // SetDisplayMode checks.
                if (DeviceStatus.Series == Series.Classic &&
                    DisplayVariables.IsSRGBCalibration == true && 
                    dwNewValue == 3)
                {
                    dwNewValue = 10;
                }

                return SetVCPFeatureInternal(hMonitor, 0xDC, dwNewValue);
            }

        }
        public bool SetOD(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0xE0, dwNewValue);
        }
        /// <summary>
        /// With the new VCP layout, ASCR is bit 0x2 of code 0xFD and is toggled by
        /// read-modify-write. Otherwise the value goes straight to code 0xE1, which the new layout
        /// uses for power saving.
        /// </summary>
        public bool SetASCR(IntPtr hMonitor, uint dwNewValue, bool isNewVCP)
        {
            if (isNewVCP)
            {
                return SetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.ASCR, dwNewValue);
            }
            else
            {
                return SetVCPFeatureInternal(hMonitor, 0xE1, dwNewValue);
            }          
        }
        /// <summary>
        /// Chooses the HDR register by VCP layout: 0xE2 for the new layout and 0xF8 for the old
        /// one. Under the new layout, 0xF8 is the OLED reminder code. GetHDR reads from the same
        /// pair.
        /// </summary>
        public bool SetHDRCurve(IntPtr hMonitor, uint dwNewValue, bool isNewVCP)
        {
            bool ret = false;
            if (isNewVCP)
            {
                ret = SetVCPFeatureInternal(hMonitor, 0xE2, dwNewValue);
            }
            else
            {
                ret = SetVCPFeatureInternal(hMonitor, 0xF8, dwNewValue);
            }
            return ret;
        }
        /// <summary>
        /// Code 0xE3 is also the ProArt display-mode register. What a value means there depends on
        /// the monitor this handle belongs to.
        /// </summary>
        public bool SetCrosshair(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0xE3, dwNewValue);
        }
        public bool SetGamePlusTimer(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0xE4, dwNewValue);
        }
        /// <summary>
        /// Same code, 0xE4, as SetGamePlusTimer. The two methods differ only in name.
        /// </summary>
        public bool SetProArtInputRange(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0xE4, dwNewValue);
        }
        public bool SetShadowBoost(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0xE5, dwNewValue);
        }
        /// <summary>
        /// Same code, 0xE5, as SetShadowBoost. SetAuraSync, SetBlackLevelSignal and
        /// SetDualDisplayMode likewise all share 0xF2.
        /// </summary>
        public bool SetDynamicDimming(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0xE5, dwNewValue);
        }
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
        /// Sent through the fast path, without the Set_Time sleep or the debug log. The enum value
        /// is the number written to 0xEB.
        /// </summary>
        public bool SetOSDInstruction(IntPtr hMonitor, OSDOperate behavior)
        {
            return SetVCPFeatureInternalForOSDInstruction(hMonitor, 0xEB, (uint)behavior);
        }
        public bool SetReset(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0xEC, dwNewValue);
        }
        /// <summary>
        /// The new VCP layout moved power saving to 0xE1, which the old layout used for ASCR. The
        /// old layout uses 0xEE.
        /// </summary>
        public bool SetPowerSaving(IntPtr hMonitor, uint dwNewValue, bool isNewVCP)
        {
            if (isNewVCP)
            {
                return SetVCPFeatureInternal(hMonitor, 0xE1, dwNewValue);
            }
            else
            {
                return SetVCPFeatureInternal(hMonitor, 0xEE, dwNewValue);
            }
        }
        public bool SetRestReminder(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0xED, dwNewValue);
        }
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
        public bool SetPIPPBPMode(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0xF4, dwNewValue);
        }
        public bool SetPIPPBPSource(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0xF5, dwNewValue);
        }
        public bool SetPIPPBPColorSetting(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0xF6, dwNewValue);
        }
        public bool SetOLEDScreenMove(IntPtr hMonitor, uint dwNewValue)
        {
            // This decision uses the global DisplayVariables.IsNewVCP, not a parameter. On the old
            // layout it returns false without any DDC traffic, while GetOLEDScreenMove reads 0xF9
            // regardless.
            if (DisplayVariables.IsNewVCP)
            {
                return SetVCPFeatureInternal(hMonitor, 0xF9, dwNewValue);
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Code 0xF8 is also the old-layout HDR register used by SetHDRCurve and GetHDR.
        /// </summary>
        public bool SetOLEDReminder(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0xF8, dwNewValue);
        }
        public bool SetShortcuts(IntPtr hMonitor, uint dwNewValue)
        {
            return SetVCPFeatureInternal(hMonitor, 0xFB, dwNewValue);
        }

        //Status
        public bool SetVRR(IntPtr hMonitor, uint dwNewValue)
        {
            // The status setters below all work on bits of code 0xFD through
            // SetToggleSettingsItem. 0 clears the bit, 1 sets it, and other values rewrite the
            // register unchanged.
            return SetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.VRR, dwNewValue);
        }
        public bool SetHDRPreview(IntPtr hMonitor, uint dwNewValue)
        {
            // VRR has the same value, 0x1, as HDRPreview, so this toggles bit 0x1.
            return SetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.VRR, dwNewValue);
        }
        public bool SetSniperOn(IntPtr hMonitor, uint dwNewValue)
        {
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
            // FrameRateBoost equals OLEDTaskbarDetection (0x800), so this toggles bit 0x800.
            return SetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.FrameRateBoost, dwNewValue);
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
        public bool SetSpatialAnchorControl(IntPtr hMonitor, uint dwNewValue)
        {
            // UniformityCompensation equals SpatialAnchor (0x100), so this toggles bit 0x100.
            return SetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.UniformityCompensation, dwNewValue);
        }
        public bool SetStabilizerControl(IntPtr hMonitor, uint dwNewValue)
        {
            // OLEDClearPixel equals Stabilizer (0x80). The stabilizer, sensor-calibration and
            // clear-pixel setters therefore all toggle bit 0x80.
            return SetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.OLEDClearPixel, dwNewValue);
        }
        public bool SetBrightnessBoostControl(IntPtr hMonitor, uint dwNewValue)
        {
            // OLEDAdjustLogo equals BrightnessBoost and AutoTransparency (0x20), so these three
            // setters toggle the same bit.
            return SetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.OLEDAdjustLogo, dwNewValue);
        }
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
            // OLEDUniformBrightness equals Overclocking (0x40), so this toggles bit 0x40.
            return SetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.OLEDUniformBrightness, dwNewValue);
        }
        public bool SetIncreaseBrightnessControl(IntPtr hMonitor, uint dwNewValue)
        {
            // AIGameVisual equals IncreaseBrightness (0x200), so this toggles bit 0x200.
            return SetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.AIGameVisual, dwNewValue);
        }

        //Getter
        public bool GetCaliCtrlOControlMode(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            // The getters below mirror the setters. They read one code and return its current and
            // maximum values by reference, and the bool is the read result.
            return GetVCPFeatureInternal(hMonitor, 0x0F, ref currentValue, ref maxValue);
        }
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
        public bool GetRedSaturation(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0x59, ref currentValue, ref maxValue);
        }
        public bool GetYellowSaturation(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0x5A, ref currentValue, ref maxValue);
        }
        public bool GetGreenSaturation(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0x5B, ref currentValue, ref maxValue);
        }
        public bool GetCyanSaturation(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0x5C, ref currentValue, ref maxValue);
        }
        public bool GetBlueSaturation(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0x5D, ref currentValue, ref maxValue);
        }
        public bool GetMagentaSaturation(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0x5E, ref currentValue, ref maxValue);
        }
        public bool GetInputSelect(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0x60, ref currentValue, ref maxValue);
        }
        public bool GetBacklight(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0x6B, ref currentValue, ref maxValue);
        }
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
        public bool GetGamma(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0x72, ref currentValue, ref maxValue);
        }
        /// <summary>
        /// Read-only code 0x79. The version is returned as the raw current and max values, without
        /// decoding.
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
            bool ret;
            // The read result is kept and returned unchanged. The default below only adjusts
            // maxValue.
            ret = GetVCPFeatureInternal(hMonitor, 0x90, ref currentValue, ref maxValue);
            // A maximum of 0, whether the monitor reported it or a failed read left the caller's 0
            // in place, is replaced by 100 so callers scaling a hue slider never divide by zero. A
            // reported 50 is kept.
            if (maxValue == 0)
            {
                maxValue = 100;
            }
            return ret;
        }
        public bool GetOrientation(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0xAA, ref currentValue, ref maxValue);
        }
        public bool GetBatteryLevel(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            // Read-only code 0xD5 with no matching setter. The current and max values are returned
            // as the monitor reports them.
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
        public bool GetOD(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0xE0, ref currentValue, ref maxValue);
        }
        /// <summary>
        /// Read side of SetHDRCurve: 0xE2 under the new VCP layout and 0xF8 under the old one.
        /// </summary>
        public bool GetHDR(IntPtr hMonitor, ref uint currentValue, ref uint maxValue, bool isNewVCP)
        {
            bool ret = false;
            if (isNewVCP)
            {
                ret = GetVCPFeatureInternal(hMonitor, 0xE2, ref currentValue, ref maxValue);
            }
            else
            {
                ret = GetVCPFeatureInternal(hMonitor, 0xF8, ref currentValue, ref maxValue);
            }
            return ret;
        }
        public bool GetCrosshair(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0xE3, ref currentValue, ref maxValue);
        }
        public bool GetGamePlusTimer(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0xE4, ref currentValue, ref maxValue);
        }
        public bool GetProArtInputRange(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0xE4, ref currentValue, ref maxValue);
        }
        public bool GetShadowBoost(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0xE5, ref currentValue, ref maxValue);
        }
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
        /// Read side of SetPowerSaving: 0xE1 under the new VCP layout and 0xEE under the old one.
        /// </summary>
        public bool GetPowerSaving(IntPtr hMonitor, ref uint currentValue, ref uint maxValue, bool isNewVCP)
        {
            bool ret = false;
            if (isNewVCP)
            {
                ret = GetVCPFeatureInternal(hMonitor, 0xE1, ref currentValue, ref maxValue);
            }
            else
            {
                ret = GetVCPFeatureInternal(hMonitor, 0xEE, ref currentValue, ref maxValue);
            }
            return ret;
        }
        public bool GetRestReminder(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0xED, ref currentValue, ref maxValue);
        }
        public bool GetMonitorSupport(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            // Code 0xEF is also read by GetVCPVersion, which uses only the max value.
            return GetVCPFeatureInternal(hMonitor, 0xEF, ref currentValue, ref maxValue);
        }
        /// <summary>
        /// Decodes the VCP layout from the max value of code 0xEF. Bits 8-15 give the version and
        /// bits 0-7 the revision, and only version 2 counts as the new layout. Example: max 0x0203
        /// gives version 2, revision 3, isNewVCP true. A max of 0x0105 gives version 1 and isNewVCP
        /// false.
        /// </summary>
        public bool GetVCPVersion(IntPtr hMonitor, ref uint version, ref uint revision, ref bool isNewVCP)
        {
            uint currentValue = 0;
            uint maxValue = 0;
            // The outputs are decoded even when the read fails. After a failure maxValue is
            // usually 0, which gives version 0 and isNewVCP false.
            bool result = GetVCPFeatureInternal(hMonitor, 0xEF, ref currentValue, ref maxValue);
            // Only the low 16 bits are used, so any higher bits in maxValue are ignored.
            version = (maxValue & 0xFF00) >> 8;
            revision = maxValue & 0xFF;

            if (version != 2)
            {
                isNewVCP = false;
            }
            else
            {
                isNewVCP = true;
            }
            // Logged at Information level because this decides which register the ASCR, HDR,
            // power-saving and screen-move paths use.
            Log.Information($"[DisplayWidgetCenter::GetVCPVersion] IsNewVCP: {isNewVCP}, Version: {version}, Revision: {revision}");
            return result;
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
        /// Splits code 0xFF. The whole max value becomes fwVersion, and the low byte of the current
        /// value becomes panelID. Example: current 0x1234 gives panelID 0x34. Both are assigned
        /// even if the read failed.
        /// </summary>
        public bool GetFWVersion(IntPtr hMonitor, ref uint fwVersion, ref uint panelID)
        {
            uint currentValue = 0;
            uint maxValue = 0;
            bool result = GetVCPFeatureInternal(hMonitor, 0xFF, ref currentValue, ref maxValue);
            fwVersion = maxValue;
            panelID = currentValue & 0xFF;
            Log.Information($"[DisplayWidgetCenter::GetFWVersion] FWVersion: {fwVersion}, PanelID: {panelID}");
            return result;
        }
        public bool GetLanguage(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0xCC, ref currentValue, ref maxValue);
        }
        public bool GetPowerMode(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0xD6, ref currentValue, ref maxValue);
        }
        /// <summary>
        /// ProArt reads display mode from 0xE3 and other product lines read it from 0xDC, matching
        /// SetDisplayMode. The raw value is returned, and decoding is left to
        /// GetSplendidModeFromTable or CheckAndSetSRGBMode.
        /// </summary>
        public bool GetDisplayMode(IntPtr hMonitor, ref uint currentValue, ref uint maxValue, ProductLine productLine)
        {
            if (productLine == ProductLine.ProArt)
            {
                return GetVCPFeatureInternal(hMonitor, 0xE3, ref currentValue, ref maxValue);
            }
            else
            {
                return GetVCPFeatureInternal(hMonitor, 0xDC, ref currentValue, ref maxValue);
            }
        }
        /// <summary>
        /// Same as GetDisplayMode, with the product line as the first parameter.
        /// </summary>
        public bool GetDisplayModeByProduct(ProductLine product, IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            if (product == ProductLine.ProArt)
            {
                return GetVCPFeatureInternal(hMonitor, 0xE3, ref currentValue, ref maxValue);
            }
            else
            {
                return GetVCPFeatureInternal(hMonitor, 0xDC, ref currentValue, ref maxValue);
            }
        }

        public bool GetKVMMode(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0xF3, ref currentValue, ref maxValue);
        }
        public bool GetPIPPBPMode(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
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
        public bool GetOLEDReminder(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0xF8, ref currentValue, ref maxValue);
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
        /// Returns the whole register. None of the toggle helpers in this class use 0xFC. They all
        /// work on 0xFD, which GetToggleSettings2 returns whole.
        /// </summary>
        public bool GetToggleSettings1(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0xFC, ref currentValue, ref maxValue);
        }
        public bool GetToggleSettings2(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            return GetVCPFeatureInternal(hMonitor, 0xFD, ref currentValue, ref maxValue);
        }
        public bool GetVRR(IntPtr hMonitor, ref uint statusValue)
        {
            return GetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.VRR, ref statusValue);
        }
        /// <summary>
        /// Same bit, 0x1, as GetVRR, since HDRPreview and VRR share a value.
        /// </summary>
        public bool GetHDRPreview(IntPtr hMonitor, ref uint statusValue)
        {
            return GetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.VRR, ref statusValue);
        }

        /// <summary>
        /// The result shape depends on the layout. Under the new layout statusValue is the masked
        /// bit, 2 when on. Under the old one it is the raw value of code 0xE1.
        /// </summary>
        public bool GetASCR(IntPtr hMonitor, ref uint statusValue, bool isNewVCP)
        {
            if (isNewVCP)
            {
                return GetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.ASCR, ref statusValue);
            }
            else
            {
                uint maxValue = 0;
                // maxValue is local and discarded, so callers get only the current value.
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
        /// Reads bit 0x800 through FrameRateBoost, which equals OLEDTaskbarDetection.
        /// </summary>
        public bool GetOLEDTaskbarDetection(IntPtr hMonitor, ref uint statusValue)
        {
            return GetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.FrameRateBoost, ref statusValue);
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
        /// Reads bit 0x100 through UniformityCompensation, which equals SpatialAnchor.
        /// </summary>
        public bool GetSpatialAnchorControl(IntPtr hMonitor, ref uint statusValue)
        {
            return GetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.UniformityCompensation, ref statusValue);
        }
        public bool GetStabilizerControl(IntPtr hMonitor, ref uint statusValue)
        {
            // The stabilizer, sensor-calibration and clear-pixel getters all read bit 0x80.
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
        /// Classifies a code by fixed values. 0x1A and eleven four-value ranges return true. Zero
        /// and anything else return false. Example: 0x57 is true, 0x59 is false, and 0xA3 is true.
        /// </summary>
        public bool IsBRIVERIAVendor(uint vCode)
        {
            bool isBRIVERIAVendor = false;
            // Zero takes this empty branch and keeps the initial false.
            if (vCode == 0)
            {

            }
            else if (vCode == 0x1A)
            {
                isBRIVERIAVendor = true;
            }
            else if(vCode >= 0x55 && vCode <= 0x58)
            {
                isBRIVERIAVendor = true;
            }
            else if (vCode >= 0x66 && vCode <= 0x69)
            {
                isBRIVERIAVendor = true;
            }
            else if (vCode >= 0x77 && vCode <= 0x7A)
            {
                isBRIVERIAVendor = true;
            }
            else if (vCode >= 0x88 && vCode <= 0x8B)
            {
                isBRIVERIAVendor = true;
            }
            else if (vCode >= 0x99 && vCode <= 0x9C)
            {
                isBRIVERIAVendor = true;
            }
            else if (vCode >= 0xA0 && vCode <= 0xA3)
            {
                isBRIVERIAVendor = true;
            }
            else if (vCode >= 0xB1 && vCode <= 0xB4)
            {
                isBRIVERIAVendor = true;
            }
            else if (vCode >= 0xC2 && vCode <= 0xC5)
            {
                isBRIVERIAVendor = true;
            }
            else if (vCode >= 0xD3 && vCode <= 0xD6)
            {
                isBRIVERIAVendor = true;
            }
            else if (vCode >= 0xE4 && vCode <= 0xE7)
            {
                isBRIVERIAVendor = true;
            }
            else if (vCode >= 0xF5 && vCode <= 0xF8)
            {
                isBRIVERIAVendor = true;
            }
            else
            {
                // Reached for every value outside the listed ranges, including anything above
                // 0xF8.
                isBRIVERIAVendor = false;
            }
            return isBRIVERIAVendor;
     
        }

        /// <summary>
        /// Reverses the Gaming sRGB-calibration remap done by SetDisplayMode. With the Gaming
        /// product line and calibration on, a read value of 10 becomes 3, and all other values pass
        /// unchanged.
        /// </summary>
        public uint CheckAndSetSRGBMode(ProductLine productLine, bool isSRGBCalibration, uint currentLocal)
        {

            if (productLine == ProductLine.Gaming &&
                isSRGBCalibration == true &&
                currentLocal == 10)
            {
                currentLocal = 3;
            }

            return currentLocal;
        }

        /// <summary>
        /// Turns a raw display-mode value into a label. Non-ProArt lines use the low byte. ProArt
        /// keeps listed HDR sub-mode codes whole and otherwise uses the high byte. Localized labels
        /// come from DeviceStatus.DeviceLanguageDictionary, and some labels are fixed text. An
        /// unmatched value, or a product line with no case, returns an empty string.
        /// </summary>
        public string GetSplendidModeFromTable(uint currentLocal, ProductLine deviceType, bool isHDR)
        {
            string splendidMode = "";
            uint modelValue = 0;
            if(deviceType != ProductLine.ProArt)
            {
                // Masking keeps only the low byte, so a raw 0x0105 on a Gaming monitor is read as
                // mode 5.
                modelValue = currentLocal & 0x00FF;
            }
            else
            {
                // This list includes 0x11FF and 0x12FF, unlike IsProArtHDRSubModeCode. Those two
                // hit their own cases below, which give the same labels as 17 and 18.
                if(currentLocal == 0xF00 ||
                   currentLocal == 0xF01 ||
                   currentLocal == 0xF02 ||
                   currentLocal == 0x1000 ||
                   currentLocal == 0x1001 ||
                   currentLocal == 0x1002 ||
                   currentLocal == 0x1400 ||
                   currentLocal == 0x1401 ||
                   currentLocal == 0x1402 ||
                   currentLocal == 0x11FF ||
                   currentLocal == 0x12FF ||
                   currentLocal == 0x1303 ||
                   currentLocal == 0x1304
                    )
                {
                    // Kept whole because these codes have their own switch cases. Taking the high
                    // byte would turn 0xF01 into 15 and lose the Clip variant.
                    modelValue = currentLocal; //HDR
                }
                else
                {
                    // Undoes the shift from SetDisplayMode. Example: 0x05FF gives 5, the sRGB
                    // label, and 0x1100 gives 17, the HLG BT2100 label.
                    modelValue = (currentLocal & 0xFF00) >> 8;
                }

            }

            switch (deviceType)
            {
                case ProductLine.Gaming:
                    switch (modelValue)
                    {
                        case 1:
                            splendidMode = DeviceStatus.DeviceLanguageDictionary["CinemaMode_String"] as string;
                            break;
                        case 2:
                            splendidMode = DeviceStatus.DeviceLanguageDictionary["SceneryMode_String"] as string;
                            break;
                        case 3:
                            splendidMode = DeviceStatus.DeviceLanguageDictionary["sRGB_String"] as string;
                            break;
                        case 4:
                            splendidMode = DeviceStatus.DeviceLanguageDictionary["USERMode_String"] as string;
                            break;
                        case 5:
                            splendidMode = DeviceStatus.DeviceLanguageDictionary["RACING_String"] as string;
                            break;
                        case 6:
                            splendidMode = DeviceStatus.DeviceLanguageDictionary["RTSMode_String"] as string;
                            break;
                        case 7:
                            splendidMode = DeviceStatus.DeviceLanguageDictionary["FPSMode_String"] as string;
                            break;
                        case 8:
                            splendidMode = DeviceStatus.DeviceLanguageDictionary["MOBAMode_String"] as string;
                            break;
                        case 9:
                            splendidMode = "Night Vision Mode";
                            break;
                        // Gaming value 10 is the sRGB-calibration mode. Callers that want the
                        // plain sRGB label first pass the value through CheckAndSetSRGBMode.
                        case 10:
                            splendidMode = "sRGB Cal Mode";
                            break;
                    }
                    break;
                case ProductLine.MainStream:
                    switch (modelValue)
                    {
                        case 1:
                            splendidMode = DeviceStatus.DeviceLanguageDictionary["TheaterMode_String"] as string;
                            break;
                        case 2:
                            splendidMode = DeviceStatus.DeviceLanguageDictionary["SceneryMode_String"] as string;
                            break;
                        case 3:
                            splendidMode = DeviceStatus.DeviceLanguageDictionary["sRGB_String"] as string;
                            break;
                        case 4:
                            splendidMode = DeviceStatus.DeviceLanguageDictionary["STDMode_String"] as string;
                            break;
                        case 5:
                            splendidMode = DeviceStatus.DeviceLanguageDictionary["GameMode_String"] as string;
                            break;
                        case 6:
                            splendidMode = DeviceStatus.DeviceLanguageDictionary["NightMode_String"] as string;
                            break;
                        case 7:
                            splendidMode = DeviceStatus.DeviceLanguageDictionary["ReadingMode_String"] as string;
                            break;
                        case 8:
                            splendidMode = DeviceStatus.DeviceLanguageDictionary["DarkMode_String"] as string;
                            break;
                        case 9:
                            splendidMode = "Night Vision Mode";
                            break;
                    }
                    break;
                // The Portable table matches MainStream except that it has no case 9, so 9 yields
                // an empty string here.
                case ProductLine.Portable:
                    switch (modelValue)
                    {
                        case 1:
                            splendidMode = DeviceStatus.DeviceLanguageDictionary["TheaterMode_String"] as string;
                            break;
                        case 2:
                            splendidMode = DeviceStatus.DeviceLanguageDictionary["SceneryMode_String"] as string;
                            break;
                        case 3:
                            splendidMode = DeviceStatus.DeviceLanguageDictionary["sRGB_String"] as string;
                            break;
                        case 4:
                            splendidMode = DeviceStatus.DeviceLanguageDictionary["STDMode_String"] as string;
                            break;
                        case 5:
                            splendidMode = DeviceStatus.DeviceLanguageDictionary["GameMode_String"] as string;
                            break;
                        case 6:
                            splendidMode = DeviceStatus.DeviceLanguageDictionary["NightMode_String"] as string;
                            break;
                        case 7:
                            splendidMode = DeviceStatus.DeviceLanguageDictionary["ReadingMode_String"] as string;
                            break;
                        case 8:
                            splendidMode = DeviceStatus.DeviceLanguageDictionary["DarkMode_String"] as string;
                            break;
                    }
                    break;
                // ProArt cases include both high-byte mode numbers and full 16-bit sub-mode codes.
                // The two sets never collide, because after decoding a high byte is at most 255
                // and every full code is at least 0xF00.
                case ProductLine.ProArt:
                    switch (modelValue)
                    {
                        case 1:
                            splendidMode = DeviceStatus.DeviceLanguageDictionary["NativeMode_String"] as string;
                            break;
                        case 5:
                            splendidMode = DeviceStatus.DeviceLanguageDictionary["sRGB_String"] as string;
                            break;
                        case 8:
                            splendidMode = DeviceStatus.DeviceLanguageDictionary["ARGBMode_String"] as string;
                            break;
                        case 9:
                            splendidMode = "Rec.2020 ";
                            break;
                        case 10:
                            splendidMode = "DCI-P3 ";
                            break;
                        case 11:
                            splendidMode = "DICOM ";
                            break;
                        case 14:
                            splendidMode = "Rec.709 ";
                            break;
                        case 15:
                            splendidMode = "HDR PQ DCI";
                            break;
                        case 16:
                            splendidMode = "HDR_PQ Rec.2020";
                            break;
                        // Value 17 comes from a high-byte decode such as 0x1100, and 0x11FF comes
                        // through whole. Both give the same label.
                        case 17:
                        case 0x11FF:
                            splendidMode = "HDR_HLG BT2100";
                            break;
                        case 18:
                        case 0x12FF:
                            splendidMode = "HDR_HLG DCI";
                            break;
                        case 19:
                            splendidMode = "HDR Dolby Vision";
                            break;
                        case 22:
                            // The localized user-mode label gets a slot number. Values 22, 23 and
                            // 30 give slots 1, 2 and 3.
                            splendidMode = DeviceStatus.DeviceLanguageDictionary["USERMode_String"] as string + " 1";
                            break;
                        case 23:
                            splendidMode = DeviceStatus.DeviceLanguageDictionary["USERMode_String"] as string + " 2";
                            break;
                        case 30:
                            splendidMode = DeviceStatus.DeviceLanguageDictionary["USERMode_String"] as string + " 3";
                            break;
                        case 31:
                            splendidMode = "Display_P3";
                            break;
                        case 32:
                            splendidMode = "M Model_P3";
                            break;
                        case 0xF00:
                            splendidMode = "HDR PQ DCI Optimized";
                            break;
                        case 0xF01:
                            splendidMode = "HDR PQ DCI Clip";
                            break;
                        case 0xF02:
                            splendidMode = "HDR PQ DCI Basic";
                            break;
                        case 0x1000:
                            splendidMode = "HDR_PQ BT.2020 Optimized";
                            break;
                        case 0x1001:
                            splendidMode = "HDR_PQ BT.2020 Clip";
                            break;
                        case 0x1002:
                            splendidMode = "HDR_PQ BT.2020 Basic";
                            break;
                        case 0x1303:
                            splendidMode = "HDR Dolby Vision Dark";
                            break;
                        case 0x1304:
                            splendidMode = "HDR Dolby Vision Bright";
                            break;
                        case 0x1400:
                            splendidMode = "HDR PQ Optimized";
                            break;
                        case 0x1401:
                            splendidMode = "HDR PQ Clip";
                            break;
                        case 0x1402:
                            splendidMode = "HDR PQ Basic";
                            break;
                    }
                    break;
            }

            // Stays empty when no case matched, so callers can detect an unknown mode by checking
            // for an empty string.
            return splendidMode;
        }

        /// <summary>
        /// Maps an input-source number, as read from code 0x60, to a fixed label. Numbering runs
        /// 1-24 and 26-29. Values 0, 25 and anything above 29 return an empty string.
        /// </summary>
        public string GetSourceTypeFromTable(uint currentLocal)
        {
            string sourceType = "";
            switch (currentLocal)
            {
                case 1:
                    sourceType = "Analog video (R/G/B) 1";
                    break;
                case 2:
                    sourceType = "Analog video (R/G/B) 2";
                    break;
                case 3:
                    sourceType = "Digital video (TMDS) 1 DVI 1";
                    break;
                case 4:
                    sourceType = "Digital video (TMDS) 2 DVI 2";
                    break;
                case 5:
                    sourceType = "Composite video 1";
                    break;
                case 6:
                    sourceType = "Composite video 2";
                    break;
                case 7:
                    sourceType = "S-video 1";
                    break;
                case 8:
                    sourceType = "S-video 2";
                    break;
                case 9:
                    sourceType = "Tuner 1";
                    break;
                case 10:
                    sourceType = "Tuner 2";
                    break;
                case 11:
                    sourceType = "Tuner 3";
                    break;
                case 12:
                    sourceType = "Component video 1";
                    break;
                case 13:
                    sourceType = "Component video 2";
                    break;
                case 14:
                    sourceType = "Component video 3";
                    break;
                case 15:
                    sourceType = "DisplayPort 1";
                    break;
                case 16:
                    sourceType = "DisplayPort 2";
                    break;
                case 17:
                    sourceType = "HDMI 1";
                    break;
                case 18:
                    sourceType = "HDMI 2";
                    break;
                case 19:
                    sourceType = "HDMI 3";
                    break;
                case 20:
                    sourceType = "HDMI 4";
                    break;
                case 21:
                    sourceType = "Thunderbolt 1";
                    break;
                case 22:
                    sourceType = "Thunderbolt 2";
                    break;
                case 23:
                    sourceType = "Thunderbolt 3";
                    break;
                case 24:
                    sourceType = "Thunderbolt 4";
                    break;
                case 26:
                    sourceType = "USB Type-C 1";
                    break;
                case 27:
                    sourceType = "USB Type-C 2";
                    break;
                case 28:
                    sourceType = "USB Type-C 3";
                    break;
                case 29:
                    sourceType = "USB Type-C 4";
                    break;

            }
            // No localization is applied. These labels are returned exactly as listed.
            return sourceType;
        }

        /// <summary>
        /// Clears the static last-requested group so the next SetGameVisualByGroup call writes even
        /// if it asks for the same group as before.
        /// </summary>
        public void ResetPreviousSetMode()
        {
            PreviousSetMode = SplendidGroup.None;
        }
        
        /// <summary>
        /// Maps a group to a display-mode number for the product line and writes it through
        /// SetDisplayMode. It returns early if the group equals PreviousSetMode. No result is
        /// returned, so callers cannot see whether the monitor accepted the write. Groups without a
        /// mapping for a product line write nothing.
        /// </summary>
        public void SetGameVisualByGroup(IntPtr hMonitor, SplendidGroup mode, ProductLine deviceType, bool isSRGBCalibration, bool isSetByAiVisual)
        {
            // The cache check is not keyed by hMonitor, so asking for the same group on a second
            // monitor is skipped as well, until ResetPreviousSetMode is called.
            if (mode == PreviousSetMode)
            {
                return;
            }
            
            if (mode != PreviousSetMode)
            {
                // The cache is updated before any write and whatever its outcome. A failed write,
                // or a group that maps to nothing, such as User on MainStream, still blocks an
                // immediate retry of that group.
                PreviousSetMode = mode;
            }

            // Product lines other than Gaming, MainStream, Portable and ProArt match no case, so
            // they only update the cache.
            switch (deviceType)
            {
                case ProductLine.Gaming:
                    switch (mode)
                    {
                        case SplendidGroup.Cinema:
                            // Mode numbers pass through SetDisplayMode. On Gaming, sRGB (3) may
                            // become 10 when calibration is on.
                            SetDisplayMode(hMonitor, 1, deviceType, isSRGBCalibration);
                            break;
                        case SplendidGroup.Scenery:
                            SetDisplayMode(hMonitor, 2, deviceType, isSRGBCalibration);
                            break;
                        case SplendidGroup.sRGB:
                            // When the AI visual path picks sRGB, brightness is read first and
                            // written back afterwards if the read succeeded, so the brightness in use before the mode
                            // change is kept. The 100 ms pauses add spacing on top of Set_Time
                            // between the three commands.
                            if (isSetByAiVisual == true)
                            {
                                uint currentValue = 0;
                                uint maxValue = 0;
                                bool brightnessRead = GetBrightness(hMonitor, ref currentValue, ref maxValue);
                                Thread.Sleep(100);
                                SetDisplayMode(hMonitor, 3, deviceType, isSRGBCalibration);
                                Thread.Sleep(100);
                                if (brightnessRead)
                                {
                                    SetBrightness(hMonitor,currentValue);
                                }
                            }
                            else
                            {
                                SetDisplayMode(hMonitor, 3, deviceType, isSRGBCalibration);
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
                        // These Gaming-only groups have no MainStream or Portable mode, so they
                        // send nothing.
                        case SplendidGroup.User:
                        case SplendidGroup.Racing:
                        case SplendidGroup.RTS:
                        case SplendidGroup.FPS:
                        case SplendidGroup.MOBA:
                            break;
                    }                   
                    break;
                case ProductLine.ProArt:
                    switch (mode)
                    {
                        case SplendidGroup.Native:
                            // ProArt numbers below 256 become high-byte values inside
                            // SetDisplayMode, so Native (1) is written as 0x01FF.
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
                        // No mode number is sent for these two groups, although GetGameVisualGroup
                        // and GetSplendidModeFromTable recognize values 31 and 32.
                        case SplendidGroup.DisplayP3:
                        case SplendidGroup.MModelP3:
                            break;
                        case SplendidGroup.HDRHLGBT2100:
                            // Two writes with a 100 ms pause between them. First 0x1100 selects
                            // the HLG mode by its high byte, then 0x11FF is sent. Both are at
                            // least 256, so SetDisplayMode passes them through unshifted.
                            SetDisplayMode(hMonitor, 0x1100, deviceType, isSRGBCalibration);
                            Thread.Sleep(100);
                            SetDisplayMode(hMonitor, 0x11FF, deviceType, isSRGBCalibration);          
                            break;
                        case SplendidGroup.HDRHLGDCI:
                            SetDisplayMode(hMonitor, 0x1200, deviceType, isSRGBCalibration);
                            Thread.Sleep(100);
                            SetDisplayMode(hMonitor, 0x12FF, deviceType, isSRGBCalibration);
                            break;
                        case SplendidGroup.HDRPQDCIOptimized:
                            // HDR sub-mode codes are at least 0xF00 and go to 0xE3 unchanged, in
                            // one write.
                            SetDisplayMode(hMonitor, 0xF00, deviceType, isSRGBCalibration);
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
            }
        }
        /// <summary>
        /// True for the eleven ProArt HDR sub-mode codes that GetGameVisualGroup keeps whole.
        /// 0x11FF and 0x12FF are not in this set, so they are decoded by high byte, to 17 and 18.
        /// </summary>
        private static bool IsProArtHDRSubModeCode(uint value)
        {
            return value == 0xF00 || value == 0xF01 || value == 0xF02 ||
                   value == 0x1000 || value == 0x1001 || value == 0x1002 ||
                   value == 0x1303 || value == 0x1304 ||
                   value == 0x1400 || value == 0x1401 || value == 0x1402;
        }
        /// <summary>
        /// Reads the current display mode and maps it back to a group. The switch tests the raw
        /// register value, except that on ProArt a value that is not an HDR sub-mode code is
        /// reduced to its high byte. Values not listed, 0 included, give None.
        /// </summary>
        public SplendidGroup GetGameVisualGroup(IntPtr hMonitor, ProductLine deviceType)
        {
            uint currentLocal = 0;
            uint maxLocal = 0;
            SplendidGroup gameVisualGroup = SplendidGroup.None;

            // The read result is ignored. If the read fails, currentLocal normally stays 0, which
            // matches no case and returns None.
            GetDisplayMode(hMonitor, ref currentLocal, ref maxLocal, deviceType);

            switch (deviceType)
            {
                case ProductLine.Gaming:
                    // The raw value is compared without masking. A Gaming reading with any bits
                    // above the low byte, such as 0x0105, matches nothing and returns None.
                    switch (currentLocal)
                    {
                        case 1:
                            gameVisualGroup = SplendidGroup.Cinema;
                            break;
                        case 2:
                            gameVisualGroup = SplendidGroup.Scenery;
                            break;
                        // 10 is the sRGB-calibration form written by SetDisplayMode, so it counts
                        // as sRGB as well.
                        case 3:
                        case 10:
                            gameVisualGroup = SplendidGroup.sRGB;
                            break;
                        case 4:
                            gameVisualGroup = SplendidGroup.User;
                            break;
                        case 5:
                            gameVisualGroup = SplendidGroup.Racing;
                            break;
                        case 6:
                            gameVisualGroup = SplendidGroup.RTS;
                            break;
                        case 7:
                            gameVisualGroup = SplendidGroup.FPS;
                            break;
                        case 8:
                            gameVisualGroup = SplendidGroup.MOBA;
                            break;
                    }
                    break;
                case ProductLine.MainStream:
                case ProductLine.Portable:
                    switch (currentLocal)
                    {
                        case 1:
                            gameVisualGroup = SplendidGroup.Cinema;
                            break;
                        case 2:
                            gameVisualGroup = SplendidGroup.Scenery;
                            break;
                        case 3:
                            gameVisualGroup = SplendidGroup.sRGB;
                            break;
                        case 4:
                            gameVisualGroup = SplendidGroup.Standard;
                            break;
                        case 5:
                            gameVisualGroup = SplendidGroup.Game;
                            break;
                        case 6:
                            gameVisualGroup = SplendidGroup.NightView;
                            break;
                        case 7:
                            gameVisualGroup = SplendidGroup.Reading;
                            break;
                        case 8:
                            gameVisualGroup = SplendidGroup.Darkroom;
                            break;
                    }
                    break;
                case ProductLine.ProArt:
                    if (!IsProArtHDRSubModeCode(currentLocal))
                    {
                        // Example: 0x0AFF becomes 10, DCIP3, and 0x11FF becomes 17, HDRHLGBT2100.
                        // A sub-mode such as 0x1401 skips this step and matches its own case.
                        currentLocal = (currentLocal & 0xFF00) >> 8;
                    }
                    switch (currentLocal)
                    {
                        case 1:
                            gameVisualGroup = SplendidGroup.Native;
                            break;
                        case 5:
                            gameVisualGroup = SplendidGroup.sRGB;
                            break;
                        case 8:
                            gameVisualGroup = SplendidGroup.AdobeRGB;
                            break;
                        case 9:
                            gameVisualGroup = SplendidGroup.Rec2020;
                            break;
                        case 10:
                            gameVisualGroup = SplendidGroup.DCIP3;
                            break;
                        case 11:
                            gameVisualGroup = SplendidGroup.DICOM;
                            break;
                        case 14:
                            gameVisualGroup = SplendidGroup.Rec709;
                            break;
                        // Reached from 0x1100 or 0x11FF through the high-byte decode. The same
                        // goes for 18 from 0x1200 or 0x12FF.
                        case 17:
                            gameVisualGroup = SplendidGroup.HDRHLGBT2100;
                            break;
                        case 18:
                            gameVisualGroup = SplendidGroup.HDRHLGDCI;
                            break;
                        case 22:
                            gameVisualGroup = SplendidGroup.User1;
                            break;
                        case 23:
                            gameVisualGroup = SplendidGroup.User2;
                            break;
                        case 30:
                            gameVisualGroup = SplendidGroup.User3;
                            break;
                        case 31:
                            gameVisualGroup = SplendidGroup.DisplayP3;
                            break;
                        case 32:
                            gameVisualGroup = SplendidGroup.MModelP3;
                            break;
                        case 0xF00:
                            gameVisualGroup = SplendidGroup.HDRPQDCIOptimized;
                            break;
                        case 0xF01:
                            gameVisualGroup = SplendidGroup.HDRPQDCIClip;
                            break;
                        case 0xF02:
                            gameVisualGroup = SplendidGroup.HDRPQDCIBasic;
                            break;
                        case 0x1000:
                            gameVisualGroup = SplendidGroup.HDRPQBT2020Optimized;
                            break;
                        case 0x1001:
                            gameVisualGroup = SplendidGroup.HDRPQBT2020Clip;
                            break;
                        case 0x1002:
                            gameVisualGroup = SplendidGroup.HDRPQBT2020Basic;
                            break;
                        case 0x1303:
                            gameVisualGroup = SplendidGroup.HDRDolbyVisionDark;
                            break;
                        case 0x1304:
                            gameVisualGroup = SplendidGroup.HDRDolbyVisionBright;
                            break;
                        case 0x1400:
                            gameVisualGroup = SplendidGroup.HDRPQOptimized;
                            break;
                        case 0x1401:
                            gameVisualGroup = SplendidGroup.HDRPQClip;
                            break;
                        case 0x1402:
                            gameVisualGroup = SplendidGroup.HDRPQBasic;
                            break;
                    }
                    break;
            }
            // None is returned for an unmatched value and for product lines without a case.
            return gameVisualGroup;
        }
    }
}
