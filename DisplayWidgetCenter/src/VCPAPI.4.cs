/*
 * Wraps DDC/CI VCP reads and writes for a monitor handle, with one public method per setting that
 * mostly just picks a VCP code and forwards the value to one of two private helpers. Those helpers
 * sleep Set_Time milliseconds, call DDCMethods, and log the outcome under the calling method's
 * name. Some settings branch on DisplayVariables.IsNewVCP or DeviceStatus.Series to choose a
 * different code or reshape the value. The bit toggles under code 0xFD go through a
 * read-modify-write of the whole flag word. The remaining methods turn raw mode and input values
 * into display strings or SplendidGroup values and back.
 */
using System;
using System.Diagnostics;


namespace DisplayWidgetCenter
{
    /// <summary>
    /// Holds no per-instance data; its only field is static, so every instance shares the same
    /// delay. The device-facing Set and Get methods return the bool from the DDC helpers. That bool
    /// is also false on paths that skip the device entirely, such as toggles, SetOLEDScreenMove,
    /// GetToggleSettings2 and GetFWVersion when DisplayVariables.IsNewVCP is false.
    /// </summary>
    public class VCPAPI
    {
        //Thread sleep time before API call
        static int Set_Time = 20;

        //enum for BRIVERIA VCP special type
        public enum OSDOperate
        {
            /// <summary>
            /// Values written to VCP code 0xEB by SetOSDInstruction. The member is cast to uint and
            /// sent as is, so renumbering or reordering members changes what the monitor receives.
            /// </summary>
            Close = 0x0,
            Show = 0x1,
            Up = 0x2,
            Down = 0x3,
            Right = 0x4,
            Left = 0x5,
            Enter = 0x6,
            Back = 0x7
        }

        /// <summary>
        /// Single-bit masks within the 0xFD flag word. Each member occupies its own bit, so
        /// SetToggleSettingsItem and GetToggleSettingsItem can set, clear or test one toggle
        /// without disturbing the others.
        /// </summary>
        [FlagsAttribute]
        public enum ToggleSettings2
        {
            /// <summary>
            /// Bit 0x01 of the 0xFD word. SetHDRPreview and GetHDRPreview also pass this mask, so
            /// they address the same bit as SetVRR and GetVRR.
            /// </summary>
            VRR = 0x1,
            ASCR = 0x2,
            Sniper = 0x4,
            OLEDDisplaySaver = 0x8,
            OLEDPixelCleaning = 0x10,
            OLEDAdjustLogo = 0x20,
            OLEDUniformBrightness = 0x40
        }

        #region VCP SetAPI

        //General - Set VCP Feature, used by the set API below

        private bool SetVCPFeatureInternal(IntPtr hMonitor, uint dwVCPCode, uint dwNewValue)
        {
            // Every setter funnels through here. The returned bool is exactly what
            // DDCMethods.SetVCPFeature returned, so a failed write surfaces only as false plus the
            // debug log line. Nothing is retried or thrown at this level.
            bool result = false;

            //Set Device Behavior Time for OSD Slider
            System.Threading.Thread.Sleep(Set_Time);

            //Run DDC/CI Set API
            result = DDCMethods.SetVCPFeature(hMonitor, dwVCPCode, dwNewValue);

            //Logging
            string methodName = new StackTrace().GetFrame(1).GetMethod().Name;
            // Frame 1 of a fresh StackTrace is this method's caller, so a call from SetBrightness
            // logs as DisplayWidgetCenter::SetBrightness with Code 0x10. When the caller is
            // SetToggleSettingsItem, the logged name is that helper, not the public toggle setter.
            // The code is printed in hex and the value in decimal.
            Serilog.Log.Debug(string.Format("[DisplayWidgetCenter::{3}] Result: {0}, Code: 0x{1:X}, Value: {2}", result, dwVCPCode, dwNewValue, methodName));

            return result;
        }

        //General - Get VCP Feature, used by the get API below
        private bool GetVCPFeatureInternal(IntPtr hMonitor, uint dwVCPCode, ref uint currentValue, ref uint maxValue)
        {
            // Reads one VCP code through DDCMethods.GetVCPFeatureAndVCPFeatureReply, passing 0 as
            // its third argument. The current and maximum values come back through the caller's
            // ref variables. Result is not checked before returning, so the caller sees whatever
            // the two refs hold after the call, success or not, and the getters below apply their
            // defaults to that.
            bool result = false;

            //Set Device Behavior Time for OSD Slider
            System.Threading.Thread.Sleep(Set_Time);

            //Run DDC/CI Get API
            result = DDCMethods.GetVCPFeatureAndVCPFeatureReply(hMonitor, dwVCPCode, 0, ref currentValue, ref maxValue);

            //Logging
            string methodName = new StackTrace().GetFrame(1).GetMethod().Name;
            // Logs the caller's name, as SetVCPFeatureInternal does, along with both returned
            // values. A call from GetVCPVersion is logged under that name, while one made from
            // GetToggleSettingsItem is logged under the helper's name.
            Serilog.Log.Debug(string.Format("[DisplayWidgetCenter::{4}] Result: {0}, Code: 0x{1:X}, Current: {2}, Max: {3}", result, dwVCPCode, currentValue, maxValue, methodName));

            return result;
        }

        /*
         * Toggle Settings:
         * 0xFD, 0x01 - VRR (Variable Refresh Rate)
         * 0xFD, 0x02 - ASCR (BRIVERIA Smart Contrast Ratio) [Only Support Non-Hz Products]
         * 0xFD, 0x04 - Sniper 
         * 0xFD, 0x08 - OLED Display Saver
         * 0xFD, 0x10 - OLED Pixel Cleaning
         * 0xFD, 0x20 - OLED Adjust Logo Brightness
         * 0xFD, 0x40 - OLED Uniform Brightness
         * 
         * @2022/05 - "HDR Flag" is no longer a single toggle.
         * Instead, HDR Curve is controlled by 0xE2, 0x01 (PQ) & 0xE5, 0x00 (SDP) separately.
        */
        private bool SetToggleSettingsItem(IntPtr hMonitor, uint dwVCPCode, VCPAPI.ToggleSettings2 item, uint dwNewValue)
        {
            // Changes one bit of the flag word at dwVCPCode by reading the whole word, editing it
            // and writing it back, so the other toggles keep their states. Example: word 0x09 with
            // item Sniper (0x04) and dwNewValue 1 is written as 0x0D. With item OLEDDisplaySaver
            // (0x08) and dwNewValue 0, 0x09 is written as 0x01.
            bool result = false;
            uint currentFlags = 0;
            // Filled by the read but not used afterwards; the toggle logic does not consult the
            // monitor's reported maximum.
            uint maxFlags = 0;

            // On old-VCP monitors nothing is read or written and false is returned. Toggle setters
            // report failure there rather than falling back to another code, apart from SetASCR,
            // which branches before calling this.
            if (DisplayVariables.IsNewVCP)
            {
                // Values of dwNewValue other than 0 and 1 leave currentFlags as read. A successful
                // read is then followed by a write that resends the unchanged word.
                result = GetVCPFeatureInternal(hMonitor, dwVCPCode, ref currentFlags, ref maxFlags);

                //Clear or set target bit
                if (dwNewValue == 0)
                    currentFlags &= ~((uint)item);
                else if (dwNewValue == 1)
                    currentFlags |= ((uint)item);

                // The write follows only a successful read, so the flags written are those the
                // read left in currentFlags.
                if (result)
                    result = SetVCPFeatureInternal(hMonitor, dwVCPCode, currentFlags);
            }

            return result;
        }

        //Auxiliary API for Toggles
        private bool GetToggleSettingsItem(IntPtr hMonitor, uint dwVCPCode, VCPAPI.ToggleSettings2 item, ref uint statusValue)
        {
            // Reads the flag word and returns in statusValue the item's bit left in place, not
            // shifted down to 0 or 1. With word 0x13 (0x10, 0x02 and 0x01 set), ASCR yields 2,
            // OLEDPixelCleaning yields 16 and Sniper yields 0, so callers must test for nonzero
            // rather than for 1.
            bool result = false;
            uint currentFlags = 0;
            uint maxFlags = 0;
            // Cleared first so that old-VCP monitors, where no read happens, report the toggle as
            // off together with a false result.
            statusValue = 0;

            if (DisplayVariables.IsNewVCP)
            {
                result = GetVCPFeatureInternal(hMonitor, dwVCPCode, ref currentFlags, ref maxFlags);
                // The mask is applied even after a failed read, so the value then comes from
                // whatever currentFlags holds after the call; it starts at 0.
                statusValue = currentFlags & ((uint)item);

                // Frame 1 here is the public getter, such as GetVRR. This Information line
                // therefore names the toggle, while the read's own Debug line names this helper.
                string methodName = new StackTrace().GetFrame(1).GetMethod().Name;
                Serilog.Log.Information(string.Format("[DisplayWidgetCenter::{0}] Current: {1}", methodName, statusValue));
            }
            return result;
        }

        //DDC/CI VCP API Set Value
        public bool SetBrightness(IntPtr hMonitor, uint dwNewValue)
        {
            bool result = false;
            // Code 0x10, with the value passed straight through. Like the other plain setters in
            // this region, it makes no check against the maximum the matching getter reports.
            result = SetVCPFeatureInternal(hMonitor, 0x10, dwNewValue);
            return result;
        }

        public bool SetContrast(IntPtr hMonitor, uint dwNewValue)
        {
            bool result = false;
            // Code 0x12, read back by GetContrast; the value is sent unvalidated.
            result = SetVCPFeatureInternal(hMonitor, 0x12, dwNewValue);
            return result;
        }

        public bool SetColorTemp(IntPtr hMonitor, uint dwNewValue)
        {
            bool result = false;
            // Code 0x14, read back by GetColorTemp. Whether the number is a preset index or a
            // temperature depends on the monitor; this method forwards it unchanged.
            result = SetVCPFeatureInternal(hMonitor, 0x14, dwNewValue);
            return result;
        }

        public bool SetRedGain(IntPtr hMonitor, uint dwNewValue)
        {
            bool result = false;
            // The three colour gains use codes 0x16, 0x18 and 0x1A, two apart. The red, green and
            // blue black levels follow the same spacing at 0x6C, 0x6E and 0x70.
            result = SetVCPFeatureInternal(hMonitor, 0x16, dwNewValue);
            return result;
        }

        public bool SetGreenGain(IntPtr hMonitor, uint dwNewValue)
        {
            bool result = false;
            // Code 0x18, read back by GetGreenGain.
            result = SetVCPFeatureInternal(hMonitor, 0x18, dwNewValue);
            return result;
        }

        public bool SetBlueGain(IntPtr hMonitor, uint dwNewValue)
        {
            bool result = false;
            // Code 0x1A, read back by GetBlueGain.
            result = SetVCPFeatureInternal(hMonitor, 0x1A, dwNewValue);
            return result;
        }

        public bool SetRedSaturation(IntPtr hMonitor, uint dwNewValue)
        {
            bool result = false;
            // The per-colour saturation setters use 0x59, 0x5A, 0x5B and 0x5D. There is no setter
            // for 0x5C in this class.
            result = SetVCPFeatureInternal(hMonitor, 0x59, dwNewValue);
            return result;
        }

        public bool SetYellowSaturation(IntPtr hMonitor, uint dwNewValue)
        {
            bool result = false;
            // Code 0x5A, read back by GetYellowSaturation.
            result = SetVCPFeatureInternal(hMonitor, 0x5A, dwNewValue);
            return result;
        }

        public bool SetGreenSaturation(IntPtr hMonitor, uint dwNewValue)
        {
            bool result = false;
            // Code 0x5B, read back by GetGreenSaturation.
            result = SetVCPFeatureInternal(hMonitor, 0x5B, dwNewValue);
            return result;
        }

        public bool SetBlueSaturation(IntPtr hMonitor, uint dwNewValue)
        {
            bool result = false;
            // Code 0x5D, read back by GetBlueSaturation.
            result = SetVCPFeatureInternal(hMonitor, 0x5D, dwNewValue);
            return result;
        }

        public bool SetInputSelect(IntPtr hMonitor, uint dwNewValue)
        {
            bool result = false;
            // Code 0x60. Values read back from this code through GetInputSelect are turned into
            // labels by GetSourceTypeFromTable; for example, 17 is labelled HDMI 1 and 15
            // DisplayPort 1.
            result = SetVCPFeatureInternal(hMonitor, 0x60, dwNewValue);
            return result;
        }

        public bool SetBacklight(IntPtr hMonitor, uint dwNewValue)
        {
            bool result = false;
            // Code 0x6B, read back by GetBacklight.
            result = SetVCPFeatureInternal(hMonitor, 0x6B, dwNewValue);
            return result;
        }

        public bool SetBlackLevelRed(IntPtr hMonitor, uint dwNewValue)
        {
            bool result = false;
            // Code 0x6C, the red channel of the black-level trio.
            result = SetVCPFeatureInternal(hMonitor, 0x6C, dwNewValue);
            return result;
        }

        public bool SetBlackLevelGreen(IntPtr hMonitor, uint dwNewValue)
        {
            bool result = false;
            // Code 0x6E, the green channel of the black-level trio.
            result = SetVCPFeatureInternal(hMonitor, 0x6E, dwNewValue);
            return result;
        }

        public bool SetBlackLevelBlue(IntPtr hMonitor, uint dwNewValue)
        {
            bool result = false;
            // Code 0x70, the blue channel of the black-level trio.
            result = SetVCPFeatureInternal(hMonitor, 0x70, dwNewValue);
            return result;
        }

        public bool SetSharpness(IntPtr hMonitor, uint dwNewValue)
        {
            bool result = false;
            // Code 0x87, read back by GetSharpness.
            result = SetVCPFeatureInternal(hMonitor, 0x87, dwNewValue);
            return result;
        }

        public bool SetGamma(IntPtr hMonitor, uint dwNewValue)
        {
            bool result = false;
            // Code 0x72, read back by GetGamma. The value is forwarded as the caller gives it; any
            // mapping from a gamma figure to this number happens outside this method.
            result = SetVCPFeatureInternal(hMonitor, 0x72, dwNewValue);
            return result;
        }

        public bool SetSaturation(IntPtr hMonitor, uint dwNewValue)
        {
            bool result = false;
            // Code 0x8A, the overall saturation, separate from the per-colour codes 0x59 to 0x5D.
            result = SetVCPFeatureInternal(hMonitor, 0x8A, dwNewValue);
            return result;
        }

        public bool SetHue(IntPtr hMonitor, uint dwNewValue)
        {
            bool result = false;
            // Code 0x90. Nothing here checks the value against the maximum GetHue reports, and
            // GetHue replaces that maximum with 100 when the monitor returns 0.
            result = SetVCPFeatureInternal(hMonitor, 0x90, dwNewValue);
            return result;
        }

        public bool SetOrientation(IntPtr hMonitor, uint dwNewValue)
        {
            bool result = false;
            // Code 0xAA, read back by GetOrientation.
            result = SetVCPFeatureInternal(hMonitor, 0xAA, dwNewValue);
            return result;
        }

        public bool SetLanguage(IntPtr hMonitor, uint dwNewValue)
        {
            bool result = false;
            // Code 0xCC, read back by GetLanguage.
            result = SetVCPFeatureInternal(hMonitor, 0xCC, dwNewValue);
            return result;
        }

        /*
         * SPLENDID
         * Gaming (MIPI 4 in 1): Cinema/Scenery/sRGB/User/Racing/RTS/FPS/MoBA/Night Vision
         * Gaming (SE): sRGB/Darkroom/Night Vision
         * MNT (SE): Theater/Scenery/sRGB/Standard/Game/Night View/Reading
         * PQ/HDR (PA34x): NULL/SRGB/XXX/ERGB/DICOM/XXX/XXX/Rec709/Rec2020/XXXX/XXXX/XXX/PQ OPT/PQ Clip/PQ BASIC/User1/User2
         */
        public bool SetSplendid(IntPtr hMonitor, uint dwNewValue)
        {
            // Chooses code and value form by series. On ProArt the code is 0xE3 and the mode index
            // goes in the high byte, so index 5 is sent as 0x0500 (1280) and index 0x16 as 0x1600.
            // The three HDR PQ values 0x1300 to 0x1302 already carry their byte and are sent
            // unshifted. Other series use code 0xDC with the index as given.
            bool result = false;
            if (DeviceStatus.Series == ProductLine.ProArt)
            {
                //Unless command is an HDR PQ mode (0x13XX), move the value to High byte
                if (dwNewValue != 0x1300 && dwNewValue != 0x1301 && dwNewValue != 0x1302)
                {
                    // Example: Rec.709's index 0x0E becomes 0x0E00, which GetSplendidModeFromTable
                    // reduces back to 14 when isHDR is false.
                    dwNewValue = dwNewValue << 8;
                }
                result = SetVCPFeatureInternal(hMonitor, 0xE3, dwNewValue);
            }
            else
            {
                //sRGB calibration mode, instead of user mode
                if (DeviceStatus.Series == ProductLine.Gaming && DisplayVariables.IsSRGBCalibration == true)
                {
                    // On Gaming monitors with IsSRGBCalibration set, a request for sRGB (3) is
                    // sent as 10, the index GetSplendidModeFromTable labels sRGB Calibration Mode.
                    // CheckAndSetSRGBMode maps 10 back to 3 for display, so the two mappings have
                    // to change together.
                    if (dwNewValue == 3)
                    {
                        dwNewValue = 10;
                    }
                }

                result = SetVCPFeatureInternal(hMonitor, 0xDC, dwNewValue);
            }
            return result;
        }

        //OD Setting
        public bool SetOD(IntPtr hMonitor, uint dwNewValue)
        {
            bool result = false;
            // Code 0xE0. GetOD caps the reported maximum at 5 on old-VCP monitors and substitutes
            // 5 when the maximum is 0, but this setter passes any value on.
            result = SetVCPFeatureInternal(hMonitor, 0xE0, dwNewValue);
            return result;
        }

        /*
         * FD, 0x01 - VRR - Variable Refresh Rate (PG329)
         * FD, 0x02 - ASCR - BRIVERIA Smart Contrast Ratio (PG Non-Hz Products)
         * FD, 0x04 - Sniper Mode
         * FD, 0x08 - OLED Screen Saver
         * FD, 0x10 - OLED pixel Cleaning
         * FD, 0x20 - OLED Adjust Logo Brightness
         * FD, 0x40 - OLED Uniform Brightness
         * E1 - ASCR for old VCP products
         * E2, 0x01 - HDR PQ
         * E5, 0x00 - HDR SDP
         */
        public bool SetASCR(IntPtr hMonitor, uint dwNewValue)
        {
            // New-VCP monitors keep ASCR as bit 0x02 of the 0xFD word, so only dwNewValue 0 or 1
            // changes it. Old-VCP monitors get the value written directly to 0xE1. On new-VCP
            // monitors 0xE1 is instead the code SetPowerSaving writes.
            bool result = false;
            if (DisplayVariables.IsNewVCP)
            {
                result = SetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.ASCR, dwNewValue);
            }
            else
            {
                result = SetVCPFeatureInternal(hMonitor, 0xE1, dwNewValue);
            }
            return result;
        }

        /*
         * HDR Curve - Only for ProArt Series
         * E2:PQ (new), E5:SDR (new), F8:HDR (old)
         */
        public bool SetHDRCurve(IntPtr hMonitor, uint dwNewValue)
        {
            bool result = false;
            // New-VCP monitors take the curve on 0xE2, old ones on 0xF8. GetHDR reads the same
            // pair of codes with the same branch.
            if (DisplayVariables.IsNewVCP)
            {
                result = SetVCPFeatureInternal(hMonitor, 0xE2, dwNewValue);
            }
            else
            {
                result = SetVCPFeatureInternal(hMonitor, 0xF8, dwNewValue);
            }
            return result;
        }


        public bool SetCrosshair(IntPtr hMonitor, uint dwNewValue)
        {
            bool result = false;
            // Code 0xE3, which SetSplendid and GetSplendid also use on ProArt. This method has no
            // series check, so which meaning applies is decided by the monitor.
            result = SetVCPFeatureInternal(hMonitor, 0xE3, dwNewValue);
            return result;
        }

        public bool SetTimer(IntPtr hMonitor, uint dwNewValue)
        {
            bool result = false;
            // Code 0xE4 with no branch. SetProArtInputRange writes the same code, so only the
            // caller's choice of method distinguishes the two meanings.
            result = SetVCPFeatureInternal(hMonitor, 0xE4, dwNewValue);
            return result;
        }

        public bool SetProArtInputRange(IntPtr hMonitor, uint dwNewValue)
        {
            bool result = false;
            // Same code 0xE4 as SetTimer; the value is forwarded unchanged.
            result = SetVCPFeatureInternal(hMonitor, 0xE4, dwNewValue);
            return result;
        }

        public bool SetShadowBoost(IntPtr hMonitor, uint dwNewValue)
        {
            bool result = false;
            // Code 0xE5, read back by GetShadowBoost.
            result = SetVCPFeatureInternal(hMonitor, 0xE5, dwNewValue);
            return result;
        }

        public bool SetBlueLightFilter(IntPtr hMonitor, uint dwNewValue)
        {
            bool result = false;
            // Code 0xE6, read back by GetBlueLightFilter.
            result = SetVCPFeatureInternal(hMonitor, 0xE6, dwNewValue);
            return result;
        }

        public bool SetDisplayAlignment(IntPtr hMonitor, uint dwNewValue)
        {
            bool result = false;
            // Code 0xE7, read back by GetDisplayAlignment.
            result = SetVCPFeatureInternal(hMonitor, 0xE7, dwNewValue);
            return result;
        }

        public bool SetGamePlusPosition(IntPtr hMonitor, uint dwNewValue)
        {
            bool result = false;
            // Code 0xE8, read back by GetGamePlusPosition.
            result = SetVCPFeatureInternal(hMonitor, 0xE8, dwNewValue);
            return result;
        }


        public bool SetFPSCounter(IntPtr hMonitor, uint dwNewValue)
        {
            bool result = false;
            // Code 0xEA, read back by GetFPSCounter.
            result = SetVCPFeatureInternal(hMonitor, 0xEA, dwNewValue);
            return result;
        }

        public bool SetOSDInstruction(IntPtr hMonitor, OSDOperate behavior)
        {
            bool result = false;
            // Sends the OSDOperate member's number on code 0xEB; Enter, for example, goes out as
            // 6. Every call costs one Set_Time delay, so a sequence of operations costs one delay
            // per step.
            result = SetVCPFeatureInternal(hMonitor, 0xEB, (uint)behavior);
            return result;
        }


        public bool SetReset(IntPtr hMonitor, uint dwNewValue)
        {
            bool result = false;
            // Code 0xEC. The value is passed through unchanged; this method neither restricts nor
            // confirms what the monitor resets.
            result = SetVCPFeatureInternal(hMonitor, 0xEC, dwNewValue);
            return result;
        }

        public bool SetPowerSaving(IntPtr hMonitor, uint dwNewValue)
        {
            bool result = false;
            // The code depends on the VCP generation: 0xE1 on new-VCP monitors, 0xEE on old ones.
            // GetPowerSaving branches the same way, so the two must change together.
            if (DisplayVariables.IsNewVCP)
            {
                result = SetVCPFeatureInternal(hMonitor, 0xE1, dwNewValue);
            }
            else
            {
                result = SetVCPFeatureInternal(hMonitor, 0xEE, dwNewValue);
            }
            return result;
        }

        public bool SetRestReminder(IntPtr hMonitor, uint dwNewValue)
        {
            bool result = false;
            // Code 0xED, read back by GetRestReminder.
            result = SetVCPFeatureInternal(hMonitor, 0xED, dwNewValue);
            return result;
        }

        public bool SetAuraSync(IntPtr hMonitor, uint dwNewValue)
        {
            bool result = false;
            // Code 0xF2, the same code SetBlackLevelSignal writes and GetAuraSync and
            // GetBlackLevelSignal read.
            result = SetVCPFeatureInternal(hMonitor, 0xF2, dwNewValue);
            return result;
        }

        public bool SetBlackLevelSignal(IntPtr hMonitor, uint dwNewValue)
        {
            bool result = false;
            // Same code 0xF2 as SetAuraSync, with no series or version branch.
            result = SetVCPFeatureInternal(hMonitor, 0xF2, dwNewValue);
            return result;
        }

        public bool SetKVMMode(IntPtr hMonitor, uint dwNewValue)
        {
            bool result = false;
            // Code 0xF3, read back by GetKVMMode.
            result = SetVCPFeatureInternal(hMonitor, 0xF3, dwNewValue);
            return result;
        }

        public bool SetPIPPBPMode(IntPtr hMonitor, uint dwNewValue)
        {
            bool result = false;
            // The PIP/PBP setters use three consecutive codes: 0xF4 for mode, 0xF5 for source and
            // 0xF6 for colour setting.
            result = SetVCPFeatureInternal(hMonitor, 0xF4, dwNewValue);
            return result;
        }

        public bool SetPIPPBPSource(IntPtr hMonitor, uint dwNewValue)
        {
            bool result = false;
            // Code 0xF5, the second of the PIP/PBP trio.
            result = SetVCPFeatureInternal(hMonitor, 0xF5, dwNewValue);
            return result;
        }

        public bool SetPIPPBPColorSetting(IntPtr hMonitor, uint dwNewValue)
        {
            bool result = false;
            // Code 0xF6, the third of the PIP/PBP trio.
            result = SetVCPFeatureInternal(hMonitor, 0xF6, dwNewValue);
            return result;
        }

        public bool SetOLEDScreenMove(IntPtr hMonitor, uint dwNewValue)
        {
            bool result = false;
            // Writes 0xF9 only on new-VCP monitors and otherwise returns false without touching
            // the device. GetOLEDScreenMove reads 0xF9 without this check.
            if (DisplayVariables.IsNewVCP)
            {
                result = SetVCPFeatureInternal(hMonitor, 0xF9, dwNewValue);
            }
            return result;
        }

        public bool SetOLEDReminder(IntPtr hMonitor, uint dwNewValue)
        {
            bool result = false;
            // Code 0xF8 with no version check. On old-VCP monitors 0xF8 is also the code
            // SetHDRCurve writes.
            result = SetVCPFeatureInternal(hMonitor, 0xF8, dwNewValue);
            return result;
        }

        /*
         * Toggle Settings2:
         * FD, 0x01 - VRR (Variable Refresh Rate)
         * FD, 0x02 - ASCR (BRIVERIA Smart Contrast Ratio)
         * FD, 0x04 - Sniper 
         * FD, 0x08 - OLED Display Saver
         * FD, 0x10 - OLED Pixel Cleaning
         * FD, 0x20 - OLED Adjust Logo Brightness
         * FD, 0x40 - OLED Uniform Brightness
         * 
         * @2022/05 - "HDR Flag" is no longer a single toggle.
         * Instead, HDR Curve is controlled by 0xE2, 0x01 (PQ) & 0xE5, 0x00 (SDP) separately.
        */

        public bool SetVRR(IntPtr hMonitor, uint dwNewValue)
        {
            // Only dwNewValue 0 or 1 changes the bit; any other value rewrites the word unchanged,
            // as described in SetToggleSettingsItem.
            return SetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.VRR, dwNewValue);
        }

        /*
         * Obsoleted @2022/05
         * HDR E5, 0x01 will not cause any change
         * Please use SetHDRCurve ProArt HDR related settings as well.
         */
        public bool SetHDRPreview(IntPtr hMonitor, uint dwNewValue)
        {
            // Passes the VRR mask, so a call changes the same bit SetVRR changes.
            return SetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.VRR, dwNewValue);
        }

        public bool SetSniperOn(IntPtr hMonitor, uint dwNewValue)
        {
            // Mask 0x04 within 0xFD. Reading it back with GetSniperON gives 4, not 1, when it is
            // on.
            return SetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.Sniper, dwNewValue);
        }

        public bool SetOLEDDisplaySaver(IntPtr hMonitor, uint dwNewValue)
        {
            // Mask 0x08 within 0xFD; it reads back as 8 when on.
            return SetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.OLEDDisplaySaver, dwNewValue);
        }

        public bool SetOLEDPixelCleaning(IntPtr hMonitor, uint dwNewValue)
        {
            // Mask 0x10 within 0xFD; it reads back as 16 when on.
            return SetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.OLEDPixelCleaning, dwNewValue);
        }

        public bool SetOLEDAdjustLogo(IntPtr hMonitor, uint dwNewValue)
        {
            // Mask 0x20 within 0xFD; it reads back as 32 when on.
            return SetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.OLEDAdjustLogo, dwNewValue);
        }

        public bool SetOLEDUniformBrightness(IntPtr hMonitor, uint dwNewValue)
        {
            // Mask 0x40 within 0xFD; it reads back as 64 when on.
            return SetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.OLEDUniformBrightness, dwNewValue);
        }
        #endregion //SetAPI




        #region VCP Get API

        public bool GetBrightness(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            bool result = false;
            // Passes the caller's refs straight to GetVCPFeatureInternal, so on success
            // currentValue and maxValue hold the monitor's reply. Like most getters here, it
            // applies no default when maxValue comes back 0.
            result = GetVCPFeatureInternal(hMonitor, 0x10, ref currentValue, ref maxValue);
            return result;
        }

        public bool GetContrast(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            bool result = false;
            // Code 0x12, matching SetContrast.
            result = GetVCPFeatureInternal(hMonitor, 0x12, ref currentValue, ref maxValue);
            return result;
        }

        public bool GetColorTemp(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            bool result = false;
            // Code 0x14, matching SetColorTemp.
            result = GetVCPFeatureInternal(hMonitor, 0x14, ref currentValue, ref maxValue);
            return result;
        }

        public bool GetRedGain(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            bool result = false;
            // The gain getters mirror the setters: 0x16, 0x18 and 0x1A.
            result = GetVCPFeatureInternal(hMonitor, 0x16, ref currentValue, ref maxValue);
            return result;
        }

        public bool GetGreenGain(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            bool result = false;
            result = GetVCPFeatureInternal(hMonitor, 0x18, ref currentValue, ref maxValue);
            return result;
        }

        public bool GetBlueGain(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            bool result = false;
            result = GetVCPFeatureInternal(hMonitor, 0x1A, ref currentValue, ref maxValue);
            return result;
        }

        public bool GetRedSaturation(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            bool result = false;
            // The per-colour saturation getters mirror the setters: 0x59, 0x5A, 0x5B and 0x5D.
            result = GetVCPFeatureInternal(hMonitor, 0x59, ref currentValue, ref maxValue);
            return result;
        }

        public bool GetYellowSaturation(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            bool result = false;
            result = GetVCPFeatureInternal(hMonitor, 0x5A, ref currentValue, ref maxValue);
            return result;
        }

        public bool GetGreenSaturation(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            bool result = false;
            result = GetVCPFeatureInternal(hMonitor, 0x5B, ref currentValue, ref maxValue);
            return result;
        }

        public bool GetBlueSaturation(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            bool result = false;
            result = GetVCPFeatureInternal(hMonitor, 0x5D, ref currentValue, ref maxValue);
            return result;
        }

        public bool GetInputSelect(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            bool result = false;
            // Code 0x60. Pass currentValue to GetSourceTypeFromTable to obtain a label.
            result = GetVCPFeatureInternal(hMonitor, 0x60, ref currentValue, ref maxValue);
            return result;
        }

        public bool GetBacklight(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            bool result = false;
            // Code 0x6B, matching SetBacklight.
            result = GetVCPFeatureInternal(hMonitor, 0x6B, ref currentValue, ref maxValue);
            return result;
        }

        public bool GetBlackLevelRed(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            bool result = false;
            // The black-level getters mirror the setters: 0x6C, 0x6E and 0x70.
            result = GetVCPFeatureInternal(hMonitor, 0x6C, ref currentValue, ref maxValue);
            return result;
        }

        public bool GetBlackLevelGreen(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            bool result = false;
            result = GetVCPFeatureInternal(hMonitor, 0x6E, ref currentValue, ref maxValue);
            return result;
        }

        public bool GetBlackLevelBlue(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            bool result = false;
            result = GetVCPFeatureInternal(hMonitor, 0x70, ref currentValue, ref maxValue);
            return result;
        }

        public bool GetGamma(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            bool result = false;
            // Code 0x72, matching SetGamma.
            result = GetVCPFeatureInternal(hMonitor, 0x72, ref currentValue, ref maxValue);
            return result;
        }

        public bool GetSharpness(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            bool result = false;
            // Code 0x87, matching SetSharpness.
            result = GetVCPFeatureInternal(hMonitor, 0x87, ref currentValue, ref maxValue);
            return result;
        }

        public bool GetSaturation(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            bool result = false;
            // Code 0x8A, matching SetSaturation.
            result = GetVCPFeatureInternal(hMonitor, 0x8A, ref currentValue, ref maxValue);
            return result;
        }

        public bool GetHue(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            bool result = false;
            result = GetVCPFeatureInternal(hMonitor, 0x90, ref currentValue, ref maxValue);
            // A maximum of 0, whatever its cause, becomes 100 so callers get a nonzero scale. The
            // result is returned unchanged, so this default can accompany false.
            if (maxValue == 0)
            {
                maxValue = 100;
            }
            return result;
        }

        public bool GetOrientation(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            bool result = false;
            // Code 0xAA, matching SetOrientation.
            result = GetVCPFeatureInternal(hMonitor, 0xAA, ref currentValue, ref maxValue);
            return result;
        }

        public bool GetOD(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            bool result = false;
            result = GetVCPFeatureInternal(hMonitor, 0xE0, ref currentValue, ref maxValue);
            
            // On old-VCP monitors any maximum of 5 or more is capped at 5; for example, 100
            // becomes 5. Then, for either generation, a maximum of 0 becomes 5. currentValue is
            // not adjusted, so it can exceed the capped maximum if the monitor reports it that
            // way.
            if (DisplayVariables.IsNewVCP == false)
            {
                if (maxValue >= 5)
                {
                    maxValue = 5;
                }
            }

            if (maxValue == 0)
            {
                maxValue = 5;
            }

            return result;
        }

        public bool GetHDR(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            bool result = false;
            // Reads the same code SetHDRCurve writes: 0xE2 on new-VCP monitors, 0xF8 on old ones.
            // On old-VCP monitors this shares 0xF8 with GetOLEDReminder.
            if (DisplayVariables.IsNewVCP)
            {
                //HDR Status is controlled by E2.
                result = GetVCPFeatureInternal(hMonitor, 0xE2, ref currentValue, ref maxValue);
            }
            else
            {
                result = GetVCPFeatureInternal(hMonitor, 0xF8, ref currentValue, ref maxValue);
            }

            return result;
        }

        public bool GetCrosshair(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            bool result = false;
            // Code 0xE3, the same code GetSplendid reads on ProArt.
            result = GetVCPFeatureInternal(hMonitor, 0xE3, ref currentValue, ref maxValue);
            return result;
        }

        public bool GetTimer(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            bool result = false;
            // Code 0xE4, shared with GetProArtInputRange.
            result = GetVCPFeatureInternal(hMonitor, 0xE4, ref currentValue, ref maxValue);
            return result;
        }

        public bool GetProArtInputRange(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            bool result = false;
            // Code 0xE4, shared with GetTimer; both values are returned raw.
            result = GetVCPFeatureInternal(hMonitor, 0xE4, ref currentValue, ref maxValue);
            return result;
        }

        public bool GetShadowBoost(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            bool result = false;
            // Code 0xE5, matching SetShadowBoost.
            result = GetVCPFeatureInternal(hMonitor, 0xE5, ref currentValue, ref maxValue);
            return result;
        }

        public bool GetBlueLightFilter(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            bool result = false;
            // Code 0xE6, matching SetBlueLightFilter.
            result = GetVCPFeatureInternal(hMonitor, 0xE6, ref currentValue, ref maxValue);
            return result;
        }

        public bool GetDisplayAlignment(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            bool result = false;
            // Code 0xE7, matching SetDisplayAlignment.
            result = GetVCPFeatureInternal(hMonitor, 0xE7, ref currentValue, ref maxValue);
            return result;
        }

        public bool GetGamePlusPosition(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            bool result = false;
            // Code 0xE8, matching SetGamePlusPosition.
            result = GetVCPFeatureInternal(hMonitor, 0xE8, ref currentValue, ref maxValue);
            return result;
        }

        public bool GetFPSCounter(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            bool result = false;
            // Code 0xEA, matching SetFPSCounter.
            result = GetVCPFeatureInternal(hMonitor, 0xEA, ref currentValue, ref maxValue);
            return result;
        }

        public bool GetPowerSaving(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            bool result = false;
            // Branches like SetPowerSaving: 0xE1 on new-VCP monitors, 0xEE on old ones.
            if (DisplayVariables.IsNewVCP)
            {
                result = GetVCPFeatureInternal(hMonitor, 0xE1, ref currentValue, ref maxValue);
            }
            else
            {
                result = GetVCPFeatureInternal(hMonitor, 0xEE, ref currentValue, ref maxValue);
            }

            return result;
        }

        public bool GetRestReminder(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            bool result = false;
            // Code 0xED, matching SetRestReminder.
            result = GetVCPFeatureInternal(hMonitor, 0xED, ref currentValue, ref maxValue);
            return result;
        }

        public bool GetMonitorSupport(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            bool result = false;
            // Reads 0xEF, the same code GetVCPVersion decodes; here both values are returned raw.
            result = GetVCPFeatureInternal(hMonitor, 0xEF, ref currentValue, ref maxValue);
            return result;
        }

        //Check is new VCP or old 1.0 ver. Used to customized UI
        public bool GetVCPVersion(IntPtr hMonitor, ref uint version, ref uint revision,  ref bool isNewVCP)
        {
            // Decodes the maximum value of code 0xEF. Bits 8 to 15 are the version and bits 0 to 7
            // the revision, so 0x0201 gives version 2, revision 1 and isNewVCP true. Only version
            // 2 counts as new; 1, 3 or a 0 left by a failed read all give false. currentValue is
            // not used.
            uint currentValue = 0;
            uint maxValue = 0;
            bool result = GetVCPFeatureInternal(hMonitor, 0xEF, ref currentValue, ref maxValue);

            version = (maxValue & 0xFF00)>>8;
            revision = (maxValue & 0xFF);

            if (version != 2)
            {
                isNewVCP = false;
            }
            else
            {
                isNewVCP = true;
            }

            // Logged at Information level whether or not the read succeeded. This method does not
            // store isNewVCP in DisplayVariables.IsNewVCP; the branches elsewhere in this class
            // read that field and see the value only once a caller assigns it.
            Serilog.Log.Information(string.Format("[DisplayWidgetCenter::GetVCPVersion] IsNewVCP: {0}, Version: {1}, Revision: {2}", isNewVCP, version, revision));

            return result;
        }

        public bool GetAuraSync(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            bool result = false;
            // Code 0xF2, shared with GetBlackLevelSignal.
            result = GetVCPFeatureInternal(hMonitor, 0xF2, ref currentValue, ref maxValue);
            return result;
        }

        public bool GetBlackLevelSignal(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            bool result = false;
            // Code 0xF2, shared with GetAuraSync.
            result = GetVCPFeatureInternal(hMonitor, 0xF2, ref currentValue, ref maxValue);
            return result;
        }

        /*
         * Get Firmware Version
         * Old Findex - PanelID and FW version are together
         * New Findex - FW version & PanelID are partitioned
         */
        public bool GetFWVersion(IntPtr hMonitor, ref uint fwVersion, ref uint panelID)
        {
            // On new-VCP monitors one read of code 0xFF supplies both numbers. The maximum is
            // taken whole as the firmware version, and the low byte of the current value is the
            // panel ID, so current 0x0A3C gives panel ID 0x3C. Old-VCP monitors get zeros and
            // false without any device read.
            bool result = false;
            uint currentValue = 0;
            uint maxValue = 0;
            if (DisplayVariables.IsNewVCP)
            {
                result = GetVCPFeatureInternal(hMonitor, 0xFF, ref currentValue, ref maxValue);
                fwVersion = maxValue;
                panelID = currentValue & 0xFF;
            }
            else
            {
                fwVersion = 0;
                panelID = 0;
            }

            // Written on both paths, so old-VCP monitors also log zeros here.
            Serilog.Log.Information(string.Format("[DisplayWidgetCenter::GetVCPVersion] FWVersion: {0}, PanelID: {1}", fwVersion, panelID));
            return result;
        }


        public bool GetLanguage(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            bool result = false;
            // Code 0xCC, matching SetLanguage.
            result = GetVCPFeatureInternal(hMonitor, 0xCC, ref currentValue, ref maxValue);
            return result;
        }

        public bool GetPowerMode(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            bool result = false;
            // Code 0xD6; this class has no setter for it.
            result = GetVCPFeatureInternal(hMonitor, 0xD6, ref currentValue, ref maxValue);

            return result;
        }

        /*
         * SPLENDID
         * Gaming:   Cinema/Scenery/sRGB/User/Racing/RTS/FPS/MoBA/NightVision
         * MNT:      Theater/Scenery/sRGB/Standard/Game/NightView/Reading/User   
         */
        public bool GetSplendid(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            // Reads the same series-dependent code SetSplendid writes but returns the raw value.
            // On ProArt the mode index is still in the high byte, so callers decode it as
            // GetSplendidModeFromTable and GetGameVisualGroup do.
            bool result = false;
            if (DeviceStatus.Series == ProductLine.ProArt)
            {
                result = GetVCPFeatureInternal(hMonitor, 0xE3, ref currentValue, ref maxValue);
            }
            else
            {
                result = GetVCPFeatureInternal(hMonitor, 0xDC, ref currentValue, ref maxValue);
            }
            return result;
        }

        public bool GetKVMMode(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            bool result = false;
            // Code 0xF3, matching SetKVMMode.
            result = GetVCPFeatureInternal(hMonitor, 0xF3, ref currentValue, ref maxValue);
            return result;
        }

        public bool GetPIPPBPMode(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            bool result = false;
            // The PIP/PBP getters mirror the setters: 0xF4, 0xF5 and 0xF6.
            result = GetVCPFeatureInternal(hMonitor, 0xF4, ref currentValue, ref maxValue);
            return result;
        }

        public bool GetPIPPBPSource(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            bool result = false;
            result = GetVCPFeatureInternal(hMonitor, 0xF5, ref currentValue, ref maxValue);
            return result;
        }

        public bool GetPIPPBPColorSetting(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            bool result = false;
            result = GetVCPFeatureInternal(hMonitor, 0xF6, ref currentValue, ref maxValue);
            return result;
        }

        //OLED Monitor Care Reminder
        public bool GetOLEDReminder(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            bool result = false;
            // Code 0xF8 with no version check. On old-VCP monitors GetHDR reads this same code.
            result = GetVCPFeatureInternal(hMonitor, 0xF8, ref currentValue, ref maxValue);
            return result;
        }


        //OLED Screen Move
        public bool GetOLEDScreenMove(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            bool result = false;
            // Reads 0xF9 on any monitor, whereas SetOLEDScreenMove writes it only on new-VCP
            // monitors.
            result = GetVCPFeatureInternal(hMonitor, 0xF9, ref currentValue, ref maxValue);
            return result;
        }

        /*
         * Get Toggle Flags
         * FD, 00 - Toggle Settings 
         * FD, 01 - VRR (Variable Refresh Rate)
         * FD, 02 - ASCR (BRIVERIA Smart Contrast Ratio)
         * FD, 04 - Sniper 
         * FD, 08 - OLED Display Saver
         * FD, 10 - OLED Pixel Cleaning
         * FD, 20 - OLED Adjust Logo Brightness
         * FD, 40 - OLED Uniform Brightness
         * 
         * @2022/05 - "HDR Flag" is no longer a single toggle.
         * Instead, HDR Curve is controlled by 0xE2, 0x01 (PQ) & 0xE5, 0x00 (SDP) separately.
         */
        public bool GetToggleSettings2(IntPtr hMonitor, ref uint currentValue, ref uint maxValue)
        {
            // Returns the whole 0xFD word rather than one bit, so callers test it against
            // ToggleSettings2 masks; for example, (currentValue & 0x04) != 0 means Sniper is on.
            // On old-VCP monitors the refs are left as passed and false is returned.
            bool result = false;
            if (DisplayVariables.IsNewVCP)
            {
                result = GetVCPFeatureInternal(hMonitor, 0xFD, ref currentValue, ref maxValue);
            }
            return result;
        }

        //Auxiliary API for Toggles
        public bool GetVRR(IntPtr hMonitor, ref uint statusValue)
        {
            // statusValue is 1 when the bit is set, because VRR is bit 0x01; it is 0 on old-VCP
            // monitors.
            bool result = GetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.VRR, ref statusValue);

            return result;
        }

        //OBSOLETED @2022 May
        public bool GetHDRPreview(IntPtr hMonitor, ref uint statusValue)
        {
            // Passes the VRR mask, so it reports the same bit GetVRR reports.
            bool result = GetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.VRR, ref statusValue);

            return result;
        }
       
        public bool GetASCR(IntPtr hMonitor, ref uint statusValue)
        {
            // New-VCP monitors return the ASCR bit in place, so on means 2. Old ones return the
            // raw current value of 0xE1 and discard its maximum, so the two paths need different
            // on-tests.
            if (DisplayVariables.IsNewVCP)
            {
                return GetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.ASCR, ref statusValue);
            }

            uint temp = 0;
            return GetVCPFeatureInternal(hMonitor, 0xE1, ref statusValue, ref temp);
        }

        public bool GetSniperON(IntPtr hMonitor, ref uint statusValue)
        {
            // On means 4 here, the Sniper bit left in place.
            bool result = GetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.Sniper, ref statusValue);

            return result;
        }

        public bool GetOLEDDisplaySaver(IntPtr hMonitor, ref uint statusValue)
        {
            // On means 8 here.
            bool result = GetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.OLEDDisplaySaver, ref statusValue);

            return result;
        }

        public bool GetOLEDPixelCleaning(IntPtr hMonitor, ref uint statusValue)
        {
            // On means 16 here.
            bool result = GetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.OLEDPixelCleaning, ref statusValue);

            return result;
        }

        public bool GetOLEDAdjustLogo(IntPtr hMonitor, ref uint statusValue)
        {
            // On means 32 here.
            bool result = GetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.OLEDAdjustLogo, ref statusValue);

            return result;
        }

        public bool GetOLEDUniformBrightness(IntPtr hMonitor, ref uint statusValue)
        {
            // On means 64 here.
            bool result = GetToggleSettingsItem(hMonitor, 0xFD, ToggleSettings2.OLEDUniformBrightness, ref statusValue);

            return result;
        }

        #endregion //GetAPI


        #region Misc Functions For Testing


        //Check if a VCPCode is using BRIVERIA Private code
        public bool IsBRIVERIAVendor(uint vCode)
        {
            // Returns true for ten blocks of four consecutive codes, from 0x55 to 0x58 up to 0xF5
            // to 0xF8. For example, 0x56 and 0xE4 give true, while 0x59 and 0x9D give false.
            // Several codes this class writes, such as 0xE4 to 0xE7 and 0xF5 to 0xF8, fall inside
            // these blocks.
            bool result = false;

            if (vCode == 0)
            {
                return result;
            }

            if (vCode >= 0x55 && vCode <= 0x58)
            {
                result = true;
            }
            else if (vCode >= 0x77 && vCode <= 0x7A)
            {
                result = true;
            }
            else if (vCode >= 0x88 && vCode <= 0x8B)
            {
                result = true;
            }
            else if (vCode >= 0x99 && vCode <= 0x9C)
            {
                result = true;
            }
            else if (vCode >= 0xA0 && vCode <= 0xA3)
            {
                result = true;
            }
            else if (vCode >= 0xB1 && vCode <= 0xB4)
            {
                result = true;
            }
            else if (vCode >= 0xC2 && vCode <= 0xC5)
            {
                result = true;
            }
            else if (vCode >= 0xD3 && vCode <= 0xD6)
            {
                result = true;
            }
            else if (vCode >= 0xE4 && vCode <= 0xE7)
            {
                result = true;
            }
            else if (vCode >= 0xF5 && vCode <= 0xF8)
            {
                result = true;
            }
            else
            {
                result = false;
            }

            return result;
        }
        public bool isSplendidValueOverRange(uint value)
        {
            // Returns true when the value is outside what the series accepts. Gaming allows 1 to
            // 10, where 10 is the sRGB Calibration index; MainStream and Portable allow 1 to 9;
            // ProArt allows any value from 1 up with no upper limit. Any other series returns
            // false. For example, 0 is over range for all three listed groups, and 10 is over
            // range for MainStream but not for Gaming.
            if (DeviceStatus.Series == ProductLine.Gaming)
            {
                if (value < 1 || value > 10)
                {
                    return true;
                }
            }
            else if (DeviceStatus.Series == ProductLine.MainStream || DeviceStatus.Series == ProductLine.Portable)
            {
                if (value < 1 || value > 9)
                {
                    return true;
                }
            }
            else if(DeviceStatus.Series == ProductLine.ProArt)
            {
                if (value < 1)
                {
                    return true;
                }
            }

            return false;
        }

        //If sRGB Calibration mode is set, UI will force to sRGB mode (User K1 mode).
        public uint CheckAndSetSRGBMode(uint currentLocal)
        {
            // Reverses SetSplendid's substitution. On Gaming monitors with IsSRGBCalibration set,
            // 10 read from the monitor is shown as 3 (sRGB); every other value, and every other
            // series, passes through unchanged.
            if (DeviceStatus.Series == ProductLine.Gaming)
            {
                if (DisplayVariables.IsSRGBCalibration == true)
                {
                    if (currentLocal == 10)
                    {
                        currentLocal = 3;
                    }
                }
            }
          
            return currentLocal;
        }


        //Return a string that represent current mode based on index value
        public string GetSplendidModeFromTable(uint currentLocal, ProductLine deviceType, bool isHDR)
        {
            // Returns an empty string for any index or series without an entry. Gaming covers 1 to
            // 10, MainStream 1 to 9, Portable 1 to 8, and ProArt either HDR codes or high-byte
            // indices, depending on isHDR.
            string SplendidModeString = "";

            switch (deviceType)
            {
                case ProductLine.Gaming:
                    {
                        switch (currentLocal)
                        {
                            case 1:
                                SplendidModeString = "Cinema Mode";
                                break;
                            case 2:
                                SplendidModeString = "Scenery Mode";
                                break;
                            case 3:
                                SplendidModeString = "sRGB Mode";
                                break;
                            case 4:
                                SplendidModeString = "User Mode";
                                break;
                            case 5:
                                SplendidModeString = "Racing Mode";
                                break;
                            case 6:
                                SplendidModeString = "RTS/RPG Mode";
                                break;
                            case 7:
                                SplendidModeString = "FPS Mode";
                                break;
                            case 8:
                                SplendidModeString = "MOBA Mode";
                                break;
                            case 9:
                                SplendidModeString = "Night Vision Mode";
                                break;
                            case 10:
                                SplendidModeString = "sRGB Calibration Mode";
                                break;
                        }
                        break;
                    }
                case ProductLine.MainStream:
                    {
                        switch (currentLocal)
                        {
                            case 1:
                                SplendidModeString = "Theater Mode";
                                break;
                            case 2:
                                SplendidModeString = "Scenery Mode";
                                break;
                            case 3:
                                SplendidModeString = "sRGB Mode";
                                break;
                            case 4:
                                SplendidModeString = "Standard Mode";
                                break;
                            case 5:
                                SplendidModeString = "Game Mode";
                                break;
                            case 6:
                                SplendidModeString = "Night View Mode";
                                break;
                            case 7:
                                SplendidModeString = "Reading Mode";
                                break;
                            case 8:
                                // MainStream and Portable share indices 1 to 8; only MainStream
                                // has 9.
                                SplendidModeString = "Darkroom Mode";
                                break;
                            case 9:
                                SplendidModeString = "Night Vision Mode";
                                break;
                        }
                        break;
                    }
                case ProductLine.Portable:
                    {
                        switch (currentLocal)
                        {
                            case 1:
                                SplendidModeString = "Theater Mode";
                                break;
                            case 2:
                                SplendidModeString = "Scenery Mode";
                                break;
                            case 3:
                                SplendidModeString = "sRGB Mode";
                                break;
                            case 4:
                                SplendidModeString = "Standard Mode";
                                break;
                            case 5:
                                SplendidModeString = "Game Mode";
                                break;
                            case 6:
                                SplendidModeString = "Night View Mode";
                                break;
                            case 7:
                                SplendidModeString = "Reading Mode";
                                break;
                            case 8:
                                SplendidModeString = "Darkroom Mode";
                                break;
                        }
                        break;
                    }
                case ProductLine.ProArt:
                    {
                        //If isHDR is true, the value is an HDR mode code
                        if (isHDR ==true)
                        {
                            switch (currentLocal)
                            {
                                case 0x1300:  //(5120)
                                    SplendidModeString = "HDR PQ Optimized";
                                    break;
                                case 0x1301:
                                    SplendidModeString = "HDR PQ Clip";
                                    break;
                                case 0x1302:
                                    SplendidModeString = "HDR PQ Basic";
                                    break;
                                case 0x1303:
                                    SplendidModeString = "HDR Dolby Vision Dark";
                                    break;
                                case 0x1304:
                                    SplendidModeString = "HDR Dolby Vision Bright";
                                    break;
                            }
                        }
                        else
                        {
                            // Non-HDR ProArt values carry the index in the high byte, as
                            // SetSplendid sends them. 0x0800 becomes 8, Adobe RGB, while the low
                            // byte and any bits above 15 are dropped. An index without a case,
                            // such as 2, leaves the string empty.
                            currentLocal = (currentLocal & 0xFF00) >> 8;
                            {
                                switch (currentLocal)
                                {
                                    case 1:
                                        SplendidModeString = "Native ";
                                        break;
                                    case 5:
                                        SplendidModeString = "sRGB ";
                                        break;
                                    case 8:
                                        SplendidModeString = "Adobe RGB ";
                                        break;
                                    case 9:
                                        SplendidModeString = "Rec.2020 ";
                                        break;
                                    case 10:
                                        SplendidModeString = "DCI-P3 ";
                                        break;
                                    case 11:
                                        SplendidModeString = "DICOM ";
                                        break;
                                    case 14:
                                        SplendidModeString = "Rec.709 ";
                                        break;
                                    case 15:
                                        SplendidModeString = "HDR PQ DCI";
                                        break;
                                    case 16:
                                        SplendidModeString = "HDR_PQ Rec.2020";
                                        break;
                                    case 17:
                                        SplendidModeString = "HDR_HLG BT2100";
                                        break;
                                    case 18:
                                        SplendidModeString = "HDR_HLG DCI";
                                        break;
                                    case 19:
                                        SplendidModeString = "HDR Dolby Vision";
                                        break;
                                    case 22:
                                        SplendidModeString = "User Mode 1";
                                        break;
                                    case 23:
                                        SplendidModeString = "User Mode 2";
                                        break;
                                }
                            }
                        }
                        break;
                    }
               
            }
            return SplendidModeString;
        }


        //Return a string that represent current video source type based on index value
        public string GetSourceTypeFromTable(uint currentLocal)
        {
            // Maps an input-select value, as read from code 0x60, to a label. 0, 25 and anything
            // above 29 return an empty string.
            string sourceTypeString = "";
            switch (currentLocal)
            {
                case 1:
                    sourceTypeString = "Analog video (R/G/B) 1";
                    break;
                case 2:
                    sourceTypeString = "Analog video (R/G/B) 2";
                    break;
                case 3:
                    sourceTypeString = "Digital video (TMDS) 1 DVI 1";
                    break;
                case 4:
                    sourceTypeString = "Digital video (TMDS) 2 DVI 2";
                    break;
                case 5:
                    sourceTypeString = "Composite video 1";
                    break;
                case 6:
                    sourceTypeString = "Composite video 2";
                    break;
                case 7:
                    sourceTypeString = "S-video 1";
                    break;
                case 8:
                    sourceTypeString = "S-video 2";
                    break;
                case 9:
                    sourceTypeString = "Tuner 1";
                    break;
                case 10:
                    sourceTypeString = "Tuner 2";
                    break;
                case 11:
                    sourceTypeString = "Tuner 3";
                    break;
                case 12:
                    sourceTypeString = "Component video 1";
                    break;
                case 13:
                    sourceTypeString = "Component video 2";
                    break;
                case 14:
                    sourceTypeString = "Component video 3";
                    break;
                case 15:
                    sourceTypeString = "DisplayPort 1";
                    break;
                case 16:
                    sourceTypeString = "DisplayPort 2";
                    break;
                case 17:
                    sourceTypeString = "HDMI 1";
                    break;
                case 18:
                    sourceTypeString = "HDMI 2";
                    break;
                case 19:
                    sourceTypeString = "HDMI 3";
                    break;
                case 20:
                    sourceTypeString = "HDMI 4";
                    break;
                case 21:
                    sourceTypeString = "Thunderbolt 1";
                    break;
                case 22:
                    sourceTypeString = "Thunderbolt 2";
                    break;
                case 23:
                    sourceTypeString = "Thunderbolt 3";
                    break;
                case 24:
                    sourceTypeString = "Thunderbolt 4";
                    break;
                case 26:
                    sourceTypeString = "USB Type-C 1";
                    break;
                case 27:
                    sourceTypeString = "USB Type-C 2";
                    break;
                case 28:
                    sourceTypeString = "USB Type-C 3";
                    break;
                case 29:
                    sourceTypeString = "USB Type-C 4";
                    break;

            }

            return sourceTypeString;
        }
        #endregion //Misc functions for Testing

        /// <summary>
        /// Turns a SplendidGroup into a mode index for the given series and sends it with
        /// SetSplendid, discarding its bool. Groups with no index for that series fall through and
        /// send nothing; a Gaming monitor, for example, has no case for Standard or NightView.
        /// ProArt indices are written unshifted here because SetSplendid moves all but the HDR PQ
        /// values into the high byte, so Native goes out as 0x0100.
        /// </summary>
        public void SetGameVisualByGroup(IntPtr hMonitor, SplendidGroup mode, ProductLine deviceType)
        {
            switch (deviceType)
            {
                case ProductLine.Gaming:
                    {
                        switch (mode)
                        {
                            case SplendidGroup.Cinema:
                                {
                                    // The branch is chosen by deviceType, but SetSplendid picks
                                    // its code and shift from DeviceStatus.Series, so the two need
                                    // to agree.
                                    SetSplendid(hMonitor, 0x1);
                                    return;
                                }
                            case SplendidGroup.Scenery:
                                {
                                    SetSplendid(hMonitor, 0x2);
                                    return;
                                }
                            case SplendidGroup.sRGB:
                                {
                                    // With sRGB calibration on, SetSplendid sends this 3 as 10.
                                    SetSplendid(hMonitor, 0x3);
                                    return;
                                }
                            case SplendidGroup.User:
                                {
                                    SetSplendid(hMonitor, 0x4);
                                    return;
                                }
                            case SplendidGroup.Racing:
                                {
                                    SetSplendid(hMonitor, 0x5);
                                    return;
                                }
                            case SplendidGroup.RTS:
                                {
                                    SetSplendid(hMonitor, 0x6);
                                    return;
                                }
                            case SplendidGroup.FPS:
                                {
                                    SetSplendid(hMonitor, 0x7);
                                    return;
                                }
                            case SplendidGroup.MOBA:
                                {
                                    SetSplendid(hMonitor, 0x8);
                                    return;
                                }
                        }
                        break; ;
                    }
                case ProductLine.MainStream:
                case ProductLine.Portable:
                    {
                        switch (mode)
                        {
                            case SplendidGroup.Cinema:
                                {
                                    SetSplendid(hMonitor, 0x1);
                                    return;
                                }
                            case SplendidGroup.Scenery:
                                {
                                    SetSplendid(hMonitor, 0x2);
                                    return;
                                }
                            case SplendidGroup.sRGB:
                                {
                                    SetSplendid(hMonitor, 0x3);
                                    return;
                                }
                            case SplendidGroup.Standard:
                                {
                                    SetSplendid(hMonitor, 0x4);
                                    return;
                                }
                            case SplendidGroup.Game:
                                {
                                    SetSplendid(hMonitor, 0x5);
                                    return;
                                }
                            case SplendidGroup.NightView:
                                {
                                    SetSplendid(hMonitor, 0x6);
                                    return;
                                }
                            case SplendidGroup.Reading:
                                {
                                    SetSplendid(hMonitor, 0x7);
                                    return;
                                }
                            case SplendidGroup.Darkroom:
                                {
                                    SetSplendid(hMonitor, 0x8);
                                    return;
                                }
                            case SplendidGroup.User:
                                {
                                    // These groups have no mode on MainStream or Portable. The
                                    // break leaves both switches, and the method returns without a
                                    // write.
                                    break;
                                }
                            case SplendidGroup.Racing:
                                {
                                    break;
                                }
                            case SplendidGroup.RTS:
                                {
                                    break;
                                }
                            case SplendidGroup.FPS:
                                {
                                    break;
                                }
                            case SplendidGroup.MOBA:
                                {
                                    break;
                                }
                        }
                        break; ;
                    }
                case ProductLine.ProArt:
                    {
                        switch (mode)
                        {
                            case SplendidGroup.Native:
                                {
                                    SetSplendid(hMonitor, 0x1);
                                    return;
                                }
                            case SplendidGroup.sRGB:
                                {
                                    SetSplendid(hMonitor, 0x5);
                                    return;
                                }
                            case SplendidGroup.AdobeRGB:
                                {
                                    SetSplendid(hMonitor, 0x8);
                                    return;
                                }
                            case SplendidGroup.Rec2020:
                                {
                                    SetSplendid(hMonitor, 0x9);
                                    return;
                                }
                            case SplendidGroup.DCIP3:
                                {
                                    SetSplendid(hMonitor, 0xa);
                                    return;
                                }
                            case SplendidGroup.DICOM:
                                {
                                    SetSplendid(hMonitor, 0xb);
                                    return;
                                }
                            case SplendidGroup.Rec709:
                                {
                                    SetSplendid(hMonitor, 0xe);
                                    return;
                                }
                            case SplendidGroup.User1:
                                {
                                    // User1 and User2 use indices 0x16 and 0x17, that is 22 and
                                    // 23, the values GetSplendidModeFromTable labels User Mode 1
                                    // and User Mode 2.
                                    SetSplendid(hMonitor, 0x16);
                                    return;
                                }
                            case SplendidGroup.User2:
                                {
                                    SetSplendid(hMonitor, 0x17);
                                    return;
                                }
                            case SplendidGroup.HDRPQOptimized:
                                {
                                    // The HDR PQ values bypass SetSplendid's shift and reach code
                                    // 0xE3 as 0x1300, 0x1301 and 0x1302.
                                    SetSplendid(hMonitor, 0x1300);
                                    return;
                                }
                            case SplendidGroup.HDRPQClip:
                                {
                                    SetSplendid(hMonitor, 0x1301);
                                    return;
                                }
                            case SplendidGroup.HDRPQBasic:
                                {
                                    SetSplendid(hMonitor, 0x1302);
                                    return;
                                }
                            case SplendidGroup.User:
                                {
                                    // Gaming and MainStream groups have no ProArt index, so these
                                    // breaks end the call with no write.
                                    break;
                                }
                            case SplendidGroup.Racing:
                                {
                                    break;
                                }
                            case SplendidGroup.RTS:
                                {
                                    break;
                                }
                            case SplendidGroup.FPS:
                                {
                                    break;
                                }
                            case SplendidGroup.MOBA:
                                {
                                    break;
                                }
                            case SplendidGroup.Standard:
                                {
                                    break;
                                }
                            case SplendidGroup.Game:
                                {
                                    break;
                                }
                            case SplendidGroup.NightView:
                                {
                                    break;
                                }
                            case SplendidGroup.Reading:
                                {
                                    break;
                                }
                            case SplendidGroup.Darkroom:
                                {
                                    break;
                                }
                        }
                        break; ;
                    }
            }
            return;

        }
    

        /// <summary>
        /// Reads the current mode through GetSplendid, ignoring its bool, and maps the raw value to
        /// a SplendidGroup for deviceType. Any value without a case, including a 0 left in
        /// currentValue, yields SplendidGroup.None. Night Vision (index 9) on Gaming and MainStream
        /// also yields None.
        /// </summary>
        public SplendidGroup GetGameVisualGroup(IntPtr hMonitor, ProductLine deviceType)
        {
            uint currentValue = 0;
            uint maxValue = 0;
            SplendidGroup result = SplendidGroup.None;

            GetSplendid(hMonitor, ref currentValue, ref maxValue);

            switch (deviceType)
            {
                case ProductLine.Gaming:
                    {
                        switch (currentValue)
                        {
                            case 1:
                                {
                                    result = SplendidGroup.Cinema;
                                    break;
                                }
                            case 2:
                                {
                                    result = SplendidGroup.Scenery;
                                    break;
                                }
                            case 3:
                            // 10 is the index SetSplendid substitutes for sRGB when sRGB
                            // calibration is on, so it is reported as sRGB as well.
                            case 10:
                                {
                                    result = SplendidGroup.sRGB;
                                    break;
                                }
                            case 4:
                                {
                                    result = SplendidGroup.User;
                                    break;
                                }
                            case 5:
                                {
                                    result = SplendidGroup.Racing;
                                    break;
                                }
                            case 6:
                                {
                                    result = SplendidGroup.RTS;
                                    break;
                                }
                            case 7:
                                {
                                    result = SplendidGroup.FPS;
                                    break;
                                }
                            case 8:
                                {
                                    result = SplendidGroup.MOBA;
                                    break;
                                }
                        }
                        break;
                    }
                case ProductLine.MainStream:
                case ProductLine.Portable:
                    {
                        switch (currentValue)
                        {
                            case 1:
                                {
                                    result = SplendidGroup.Cinema;
                                    break;
                                }
                            case 2:
                                {
                                    result = SplendidGroup.Scenery;
                                    break;
                                }
                            case 3:
                                {
                                    result = SplendidGroup.sRGB;
                                    break;
                                }
                            case 4:
                                {
                                    result = SplendidGroup.Standard;
                                    break;
                                }
                            case 5:
                                {
                                    result = SplendidGroup.Game;
                                    break;
                                }
                            case 6:
                                {
                                    result = SplendidGroup.NightView;
                                    break;
                                }
                            case 7:
                                {
                                    result = SplendidGroup.Reading;
                                    break;
                                }
                            case 8:
                                {
                                    result = SplendidGroup.Darkroom;
                                    break;
                                }
                        }
                        break;

                    }
                // Example: a raw value of 0x0E00 is reduced to 14 and gives Rec709, and 0x1600
                // gives User1. A raw value of 5121 is kept whole and gives HDRPQClip.
                case ProductLine.ProArt:
                    {
                        // Non-HDR values are moved down from the high byte, as
                        // GetSplendidModeFromTable does. The HDR PQ values 5120 to 5122 listed
                        // below are compared as returned.
                        switch ((currentValue >= 5120 && currentValue <= 5122) ? currentValue : (currentValue & 0xFF00) >> 8)
                        {
                            case 1:
                                {
                                    result = SplendidGroup.Native;
                                    break;
                                }
                            case 5:
                                {
                                    result = SplendidGroup.sRGB;
                                    break;
                                }
                            case 8:
                                {
                                    result = SplendidGroup.AdobeRGB;
                                    break;
                                }
                            case 9:
                                {
                                    result = SplendidGroup.Rec2020;
                                    break;
                                }
                            case 10:
                                {
                                    result = SplendidGroup.DCIP3;
                                    break;
                                }
                            case 11:
                                {
                                    result = SplendidGroup.DICOM;
                                    break;
                                }
                            case 14:
                                {
                                    result = SplendidGroup.Rec709;
                                    break;
                                }
                            // 22 and 23 are the indices SetGameVisualByGroup sends, as 0x16 and
                            // 0x17, for User1 and User2.
                            case 22:
                                {
                                    result = SplendidGroup.User1;
                                    break;
                                }
                            case 23:
                                {
                                    result = SplendidGroup.User2;
                                    break;
                                }
                            // 5120 to 5122 are the HDR PQ codes 0x1400 to 0x1402.
                            case 5120:
                                {
                                    result = SplendidGroup.HDRPQOptimized;
                                    break;
                                }
                            case 5121:
                                {
                                    result = SplendidGroup.HDRPQClip;
                                    break;
                                }
                            case 5122:
                                {
                                    result = SplendidGroup.HDRPQBasic;
                                    break;
                                }
                        }
                        break;
                    }
                // A series not listed above leaves result at None, although GetSplendid has still
                // read the device.
                default:
                    {
                        break;
                    }
            }

            return result;
        }

    }
}
