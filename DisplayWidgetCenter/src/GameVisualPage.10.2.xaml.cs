/*
 * Lets the user tune a monitor's picture through VCP calls on the handle hMonitor, and flip
 * between two sets of values to compare them. The gamma and sharpness setters pass a value
 * straight to vcpAPI, and the sharpness reader retries the read and uses 254 when it fails.
 * Apply_Click saves and then snapshots the settings. Compare_Down swaps each on-screen control
 * with the matching field of PreviousSettings or CurrentSettings, chosen by isNewCompare, so a
 * second press puts the values back. Reset_Click sends a reset and, on IsBriveriaVCP monitors,
 * locks the mode buttons and runs Mode_Reset on a thread-pool thread.
 */
#pragma warning disable 8602, 8600, 8625, 8629, 8604
using DisplayWidget.AIGameVisual;
using System;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Windows.Controls;
using System.Windows.Input;

namespace DisplayWidgetCenter
{
    public partial class GameVisualPage : BasePage
    {
        /// <summary>
        /// Sends a gamma code to the monitor. Whatever SetGamma returns is discarded, so a failed
        /// write goes unseen here.
        /// </summary>
        private void SetGammaForGaming(uint value)
        {
            // hMonitor is the page's shared monitor handle, which every VCP call in this file
            // uses.
            vcpAPI.SetGamma(hMonitor, value);
        }

        /// <summary>
        /// Reads the monitor's sharpness, trying up to eleven times, and returns the current level
        /// or 254 when the read gives nothing usable. For example, a read of current 40 with max
        /// 100 returns 40, while eleven failed reads leave maxValue at 0 and return 254.
        /// </summary>
        private uint LoadSharpnessForGaming()
        {
            // Both start at 0 so that when every read fails, maxValue is still 0 and the fallback
            // below returns 254 and not a leftover value.
            uint current = 0, maxValue = 0;
            int i;

            // i runs from 0 to 10, which is 11 attempts. The loop stops early at the first attempt
            // where GetSharpness returns true.
            for (i = 0; i <= 10; i++)
            {
                // The wait comes only before a retry, never before the first try. It blocks the
                // calling thread, so a monitor that never answers stalls the caller for 10 ×
                // Delay_Time.
                if (i > 0) System.Threading.Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                // GetSharpness fills current and maxValue through ref. The loop stops only on a
                // true result, so values left by a failed call are kept only if every attempt
                // fails.
                if (vcpAPI.GetSharpness(hMonitor, ref current, ref maxValue)) break;
            }

            // Logged on success and on failure alike, so the log shows the raw numbers even when
            // the method then returns 254.
            Serilog.Log.Information("[DisplayWidgetCenter::LoadSharpnessForGaming] Sharpness: " + current.ToString() + " Max: " + maxValue.ToString());

            // 254 is returned when either number read back is 254, or when the maximum is 0, which
            // covers a read that never succeeded. Callers get the same 254 in each of these cases.
            if (current == 254 || maxValue == 254 || maxValue == 0) return 254;
            return current;
        }

        /// <summary>
        /// Writes the sharpness level to the monitor. It does no range check against the maximum
        /// that LoadSharpnessForGaming reads.
        /// </summary>
        private void SetSharpnessForGaming(uint value)
        {
            vcpAPI.SetSharpness(hMonitor, value);
        }

        /// <summary>
        /// Commits the on-screen values. The snapshot step comes after the save, so
        /// PreviousSettings is updated only once SaveSettings has returned.
        /// </summary>
        private void Apply_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Runs first. If it throws, the snapshot below is skipped and the compare baseline
            // stays as it was.
            SaveSettings();
            // Copies the current settings into PreviousSettings, which Compare_Down then swaps
            // with when isNewCompare is true.
            SaveCurrentSettingsToPreviousSettings();
        }

        /// <summary>
        /// Swaps every visible control with its stored counterpart, so one press shows the other
        /// set of values and the next press brings the first set back. Sliders and the check box
        /// swap their values directly. Each combo box has its index turned into a stored code, is
        /// then set from the stored code, and finally the saved code is written back.
        /// </summary>
        private void Compare_Down(object sender, MouseButtonEventArgs e)
        {
            // The three scratch values hold the outgoing control value during each swap: temp for
            // slider doubles, tempBoost for the check box and tempTemp for combo codes. tempTemp
            // is reused for every combo in turn.
            double temp = 0;
            bool tempBoost = false;
            uint tempTemp = 0;

            // The event's ButtonState is the state of the button that raised it. Comparing it with
            // the left button's state lets the swap run when the left button is in that same
            // state, for example on a left press.
            if (e.LeftButton == e.ButtonState)
            {
                // isNewCompare chooses the stored set. When it is true the swap uses
                // PreviousSettings, which Apply_Click fills; otherwise it uses CurrentSettings.
                if (isNewCompare == true)
                {
                    // ProArt monitors have their own set of controls, with offsets, signal, input
                    // range, rotation and backlight, so they are swapped as a separate block.
                    if (DeviceStatus.Series == ProductLine.ProArt)
                    {
                        // The swap pattern: keep the slider's value, show the stored one, then
                        // store the kept value. Because WPF coerces a slider value into its
                        // Minimum to Maximum range, a stored value outside that range shows up
                        // clamped.
                        temp = ProArtSharpnessSlider.Value;
                        ProArtSharpnessSlider.Value = PreviousSettings.Sharpness;
                        PreviousSettings.Sharpness = temp;

                        temp = ProArtODSlider.Value;
                        ProArtODSlider.Value = PreviousSettings.OD;
                        PreviousSettings.OD = temp;

                        temp = ProArtBlueFilterSlider.Value;
                        ProArtBlueFilterSlider.Value = PreviousSettings.BlueFilter;
                        PreviousSettings.BlueFilter = temp;

                        // Turns the selected input-range index into its stored code. Each branch
                        // casts the same enum member for the comparison and the result, so index
                        // and code are equal numbers for every listed range.
                        if (ProArtInputRangeCombo.SelectedIndex == (int)InputRange.Auto_Detect)
                        {
                            tempTemp = (uint)InputRange.Auto_Detect;
                        }
                        else if (ProArtInputRangeCombo.SelectedIndex == (int)InputRange.RGB_Color_Range)
                        {
                            tempTemp = (uint)InputRange.RGB_Color_Range;
                        }
                        else if (ProArtInputRangeCombo.SelectedIndex == (int)InputRange.YPbPr_Color_Range)
                        {
                            tempTemp = (uint)InputRange.YPbPr_Color_Range;
                        }
                        else if (ProArtInputRangeCombo.SelectedIndex == (int)InputRange.YCbCr_Color_Range)
                        {
                            tempTemp = (uint)InputRange.YCbCr_Color_Range;
                        }
                        else if (ProArtInputRangeCombo.SelectedIndex == (int)InputRange.AdobeRGB_Color_Range)
                        {
                            tempTemp = (uint)InputRange.AdobeRGB_Color_Range;
                        }

                        // Selects the stored input range in the combo. A stored code that matches
                        // no case leaves the combo as it is, yet the line after still overwrites
                        // the stored code.
                        switch (PreviousSettings.InputRange)
                        {
                            case (uint)InputRange.Auto_Detect: ProArtInputRangeCombo.SelectedIndex = (int)InputRange.Auto_Detect; break;
                            case (uint)InputRange.RGB_Color_Range: ProArtInputRangeCombo.SelectedIndex = (int)InputRange.RGB_Color_Range; break;
                            case (uint)InputRange.YPbPr_Color_Range: ProArtInputRangeCombo.SelectedIndex = (int)InputRange.YPbPr_Color_Range; break;
                            case (uint)InputRange.YCbCr_Color_Range: ProArtInputRangeCombo.SelectedIndex = (int)InputRange.YCbCr_Color_Range; break;
                            case (uint)InputRange.AdobeRGB_Color_Range: ProArtInputRangeCombo.SelectedIndex = (int)InputRange.AdobeRGB_Color_Range; break;
                        }
                        // Written only after the switch above has read the old stored value.
                        // Reversing the order would make the combo read back its own value.
                        PreviousSettings.InputRange = tempTemp;

                        // Rotation is stored as the codes 0 to 4 in this order: Normal, Rotate90,
                        // Rotate270, Rotate90_AspectRatio, Rotate270_AspectRatio.
                        if (ProArtRotationCombo.SelectedIndex == (int)Orientation.Normal)
                        {
                            tempTemp = 0;
                        }
                        else if (ProArtRotationCombo.SelectedIndex == (int)Orientation.Rotate90)
                        {
                            tempTemp = 1;
                        }
                        else if (ProArtRotationCombo.SelectedIndex == (int)Orientation.Rotate270)
                        {
                            tempTemp = 2;
                        }
                        else if (ProArtRotationCombo.SelectedIndex == (int)Orientation.Rotate90_AspectRatio)
                        {
                            tempTemp = 3;
                        }
                        else if (ProArtRotationCombo.SelectedIndex == (int)Orientation.Rotate270_AspectRatio)
                        {
                            tempTemp = 4;
                        }

                        // The stored orientation is compared with the Orientation enum values and
                        // shown by setting the combo index to the matching member.
                        switch (PreviousSettings.Orient)
                        {
                            case (uint)Orientation.Normal: ProArtRotationCombo.SelectedIndex = (int)Orientation.Normal; break;
                            case (uint)Orientation.Rotate90: ProArtRotationCombo.SelectedIndex = (int)Orientation.Rotate90; break;
                            case (uint)Orientation.Rotate270: ProArtRotationCombo.SelectedIndex = (int)Orientation.Rotate270; break;
                            case (uint)Orientation.Rotate90_AspectRatio: ProArtRotationCombo.SelectedIndex = (int)Orientation.Rotate90_AspectRatio; break;
                            case (uint)Orientation.Rotate270_AspectRatio: ProArtRotationCombo.SelectedIndex = (int)Orientation.Rotate270_AspectRatio; break;
                        }
                        PreviousSettings.Orient = tempTemp;

                        // Brightness, contrast, saturation and hue are swapped one by one with the
                        // same keep, show and store steps as sharpness.
                        temp = ProArtBrightnessSlider.Value;
                        ProArtBrightnessSlider.Value = PreviousSettings.Brightness;
                        PreviousSettings.Brightness = temp;

                        temp = ProArtContrastSlider.Value;
                        ProArtContrastSlider.Value = PreviousSettings.Contrast;
                        PreviousSettings.Contrast = temp;

                        temp = ProArtSaturationSlider.Value;
                        ProArtSaturationSlider.Value = PreviousSettings.Saturation;
                        PreviousSettings.Saturation = temp;

                        temp = ProArtHueSlider.Value;
                        ProArtHueSlider.Value = PreviousSettings.Hue;
                        PreviousSettings.Hue = temp;

                        // ProArt colour modes are coded 0 to 6 in the order sRGB, DCI, Rec709,
                        // AdobeRGB, DisplayP3, ProArt_Calibration and ProArt_HDR_Calibration.
                        // There is no Manual entry here.
                        if (ProArtColorTempCombo.SelectedIndex == (int)ColorTemp.sRGB)
                        {
                            tempTemp = 0;
                        }
                        else if (ProArtColorTempCombo.SelectedIndex == (int)ColorTemp.DCI)
                        {
                            tempTemp = 1;
                        }
                        else if (ProArtColorTempCombo.SelectedIndex == (int)ColorTemp.Rec709)
                        {
                            tempTemp = 2;
                        }
                        else if (ProArtColorTempCombo.SelectedIndex == (int)ColorTemp.AdobeRGB)
                        {
                            tempTemp = 3;
                        }
                        else if (ProArtColorTempCombo.SelectedIndex == (int)ColorTemp.DisplayP3)
                        {
                            tempTemp = 4;
                        }
                        else if (ProArtColorTempCombo.SelectedIndex == (int)ColorTemp.ProArt_Calibration)
                        {
                            tempTemp = 5;
                        }
                        else if (ProArtColorTempCombo.SelectedIndex == (int)ColorTemp.ProArt_HDR_Calibration)
                        {
                            tempTemp = 6;
                        }

                        // The stored colour mode is applied to the combo through the ColorTemp
                        // enum values.
                        switch (PreviousSettings.ColorTemp)
                        {
                            case (uint)ColorTemp.sRGB: ProArtColorTempCombo.SelectedIndex = (int)ColorTemp.sRGB; break;
                            case (uint)ColorTemp.DCI: ProArtColorTempCombo.SelectedIndex = (int)ColorTemp.DCI; break;
                            case (uint)ColorTemp.Rec709: ProArtColorTempCombo.SelectedIndex = (int)ColorTemp.Rec709; break;
                            case (uint)ColorTemp.AdobeRGB: ProArtColorTempCombo.SelectedIndex = (int)ColorTemp.AdobeRGB; break;
                            case (uint)ColorTemp.DisplayP3: ProArtColorTempCombo.SelectedIndex = (int)ColorTemp.DisplayP3; break;
                            case (uint)ColorTemp.ProArt_Calibration: ProArtColorTempCombo.SelectedIndex = (int)ColorTemp.ProArt_Calibration; break;
                            case (uint)ColorTemp.ProArt_HDR_Calibration: ProArtColorTempCombo.SelectedIndex = (int)ColorTemp.ProArt_HDR_Calibration; break;
                        }
                        PreviousSettings.ColorTemp = tempTemp;

                        // Unlike the other combos, gamma has a final else, so an index matching
                        // none of the listed levels, such as -1 when nothing is selected, is
                        // stored as Gamma_1_6.
                        if (ProArtGammaCombo.SelectedIndex == (int)Gamma.Gamma_1_6)
                        {
                            tempTemp = (uint)Gamma.Gamma_1_6;
                        }
                        else if (ProArtGammaCombo.SelectedIndex == (int)Gamma.Gamma_1_8)
                        {
                            tempTemp = (uint)Gamma.Gamma_1_8;
                        }
                        else if (ProArtGammaCombo.SelectedIndex == (int)Gamma.Gamma_2_0)
                        {
                            tempTemp = (uint)Gamma.Gamma_2_0;
                        }
                        else if (ProArtGammaCombo.SelectedIndex == (int)Gamma.Gamma_2_2)
                        {
                            tempTemp = (uint)Gamma.Gamma_2_2;
                        }
                        else if (ProArtGammaCombo.SelectedIndex == (int)Gamma.Gamma_2_4)
                        {
                            tempTemp = (uint)Gamma.Gamma_2_4;
                        }
                        else
                        {
                            tempTemp = (uint)Gamma.Gamma_1_6;
                        }

                        // Example: the combo shows Gamma_2_2 and the stored value is Gamma_1_8.
                        // The combo moves to Gamma_1_8, and Gamma_2_2 is stored for the next
                        // press.
                        switch (PreviousSettings.Gamma)
                        {
                            case (uint)Gamma.Gamma_1_6: ProArtGammaCombo.SelectedIndex = (int)Gamma.Gamma_1_6; break;
                            case (uint)Gamma.Gamma_1_8: ProArtGammaCombo.SelectedIndex = (int)Gamma.Gamma_1_8; break;
                            case (uint)Gamma.Gamma_2_0: ProArtGammaCombo.SelectedIndex = (int)Gamma.Gamma_2_0; break;
                            case (uint)Gamma.Gamma_2_2: ProArtGammaCombo.SelectedIndex = (int)Gamma.Gamma_2_2; break;
                            case (uint)Gamma.Gamma_2_4: ProArtGammaCombo.SelectedIndex = (int)Gamma.Gamma_2_4; break;
                        }
                        // This completes the three steps for gamma: read the index, set it from
                        // the stored code, save the old code.
                        PreviousSettings.Gamma = tempTemp;

                        // The red, green and blue gains on ProArt are swapped without any
                        // condition, unlike the gaming branch, which checks the colour mode first.
                        temp = ProArtColorRSlider.Value;
                        ProArtColorRSlider.Value = PreviousSettings.RedGain;
                        PreviousSettings.RedGain = temp;

                        temp = ProArtColorGSlider.Value;
                        ProArtColorGSlider.Value = PreviousSettings.GreenGain;
                        PreviousSettings.GreenGain = temp;

                        temp = ProArtColorBSlider.Value;
                        ProArtColorBSlider.Value = PreviousSettings.BlueGain;
                        PreviousSettings.BlueGain = temp;

                        // The per-channel offsets follow the gains and use the same slider swap.
                        temp = ProArtOffsetRSlider.Value;
                        ProArtOffsetRSlider.Value = PreviousSettings.RedOffset;
                        PreviousSettings.RedOffset = temp;

                        temp = ProArtOffsetGSlider.Value;
                        ProArtOffsetGSlider.Value = PreviousSettings.GreenOffset;
                        PreviousSettings.GreenOffset = temp;

                        temp = ProArtOffsetBSlider.Value;
                        ProArtOffsetBSlider.Value = PreviousSettings.BlueOffset;
                        PreviousSettings.BlueOffset = temp;

                        // The signal slider is the last slider on ProArt that takes part in the
                        // comparison.
                        temp = ProArtSignalSlider.Value;
                        ProArtSignalSlider.Value = PreviousSettings.Signal;
                        PreviousSettings.Signal = temp;

                        // Backlight has only two positions, index 0 and 1, and they are stored as
                        // the codes 0 and 1.
                        if (ProArtBacklightCombo.SelectedIndex == 0)
                        {
                            tempTemp = 0;
                        }
                        else if (ProArtBacklightCombo.SelectedIndex == 1)
                        {
                            tempTemp = 1;
                        }

                        // A stored backlight code other than 0 or 1 leaves the combo unchanged.
                        switch (PreviousSettings.Backlight)
                        {
                            case 0: ProArtBacklightCombo.SelectedIndex = 0; break;
                            case 1: ProArtBacklightCombo.SelectedIndex = 1; break;
                        }
                        PreviousSettings.Backlight = tempTemp;
                    }
                    else
                    {
                        // While HDR or power-saving mode is on, brightness is the only value
                        // swapped, and every other gaming control keeps what it shows.
                        if (DisplayVariables.IsEnableHDR == true || DisplayVariables.IsPowerSavingMode == true)
                        {
                            temp = BrightnessSlider.Value;
                            BrightnessSlider.Value = PreviousSettings.Brightness;
                            PreviousSettings.Brightness = temp;
                        }
                        else //HDR off
                        {
                            // With HDR and power saving both off, the full gaming set is swapped:
                            // picture sliders, OD, blue filter, ASCR, shadow boost and colour
                            // mode.
                            temp = BrightnessSlider.Value;
                            BrightnessSlider.Value = PreviousSettings.Brightness;
                            PreviousSettings.Brightness = temp;

                            temp = ContrastSlider.Value;
                            ContrastSlider.Value = PreviousSettings.Contrast;
                            PreviousSettings.Contrast = temp;

                            temp = SaturationSlider.Value;
                            SaturationSlider.Value = PreviousSettings.Saturation;
                            PreviousSettings.Saturation = temp;

                            temp = HueSlider.Value;
                            HueSlider.Value = PreviousSettings.Hue;
                            PreviousSettings.Hue = temp;

                            // OD and blue filter use their gaming sliders here, which are separate
                            // from the ProArt sliders swapped above.
                            temp = ODSlider.Value;
                            ODSlider.Value = PreviousSettings.OD;
                            PreviousSettings.OD = temp;

                            temp = BlueFilterSlider.Value;
                            BlueFilterSlider.Value = PreviousSettings.BlueFilter;
                            PreviousSettings.BlueFilter = temp;

                            // IsChecked is a nullable bool, so .Value throws
                            // InvalidOperationException if the check box is in its indeterminate
                            // (null) state.
                            tempBoost = ASCRCB_STD.IsChecked.Value;
                            // Assigning the stored bool sets the check box's ticked state.
                            ASCRCB_STD.IsChecked = PreviousSettings.ASCR;
                            PreviousSettings.ASCR = tempBoost;

                            // Shadow boost has five levels, Level_0 to Level_4. Each selected
                            // index is stored as the code of the same ShadowBoost member.
                            if (ShadowBoostCombo.SelectedIndex == (int)ShadowBoost.Level_0)
                            {
                                tempTemp = (uint)ShadowBoost.Level_0;
                            }
                            else if (ShadowBoostCombo.SelectedIndex == (int)ShadowBoost.Level_1)
                            {
                                tempTemp = (uint)ShadowBoost.Level_1;
                            }
                            else if (ShadowBoostCombo.SelectedIndex == (int)ShadowBoost.Level_2)
                            {
                                tempTemp = (uint)ShadowBoost.Level_2;
                            }
                            else if (ShadowBoostCombo.SelectedIndex == (int)ShadowBoost.Level_3)
                            {
                                tempTemp = (uint)ShadowBoost.Level_3;
                            }
                            else if (ShadowBoostCombo.SelectedIndex == (int)ShadowBoost.Level_4)
                            {
                                tempTemp = (uint)ShadowBoost.Level_4;
                            }

                            // The stored level picks the combo entry. An unknown code leaves the
                            // combo alone.
                            switch (PreviousSettings.ShadowBoost)
                            {
                                case (uint)ShadowBoost.Level_0: ShadowBoostCombo.SelectedIndex = (int)ShadowBoost.Level_0; break;
                                case (uint)ShadowBoost.Level_1: ShadowBoostCombo.SelectedIndex = (int)ShadowBoost.Level_1; break;
                                case (uint)ShadowBoost.Level_2: ShadowBoostCombo.SelectedIndex = (int)ShadowBoost.Level_2; break;
                                case (uint)ShadowBoost.Level_3: ShadowBoostCombo.SelectedIndex = (int)ShadowBoost.Level_3; break;
                                case (uint)ShadowBoost.Level_4: ShadowBoostCombo.SelectedIndex = (int)ShadowBoost.Level_4; break;
                            }

                            PreviousSettings.ShadowBoost = tempTemp;

                            // Series 0 models whose upper-cased name lacks "VG" use the gaming
                            // colour-mode combo, which has a Manual entry. All other non-ProArt
                            // models use the shorter ColorTempCombo. Upper-casing makes the name
                            // check ignore letter case.
                            if (DeviceStatus.Series == 0 && !DeviceStatus.DeviceName.ToUpper().Contains("VG"))
                            {
                                // Maps the gaming combo's index to a ColorTemp code, trying the
                                // preset modes first.
                                if (GamingColorTempCombo.SelectedIndex == (int)ColorTemp.sRGB)
                                {
                                    tempTemp = (uint)ColorTemp.sRGB;
                                }
                                else if (GamingColorTempCombo.SelectedIndex == (int)ColorTemp.DCI)
                                {
                                    tempTemp = (uint)ColorTemp.DCI;
                                }
                                else if (GamingColorTempCombo.SelectedIndex == (int)ColorTemp.Rec709)
                                {
                                    tempTemp = (uint)ColorTemp.Rec709;
                                }
                                else if (GamingColorTempCombo.SelectedIndex == (int)ColorTemp.AdobeRGB)
                                {
                                    tempTemp = (uint)ColorTemp.AdobeRGB;
                                }
                                else if (GamingColorTempCombo.SelectedIndex == (int)ColorTemp.DisplayP3)
                                {
                                    tempTemp = (uint)ColorTemp.DisplayP3;
                                }
                                else if (GamingColorTempCombo.SelectedIndex == (int)ColorTemp.ProArt_Calibration)
                                {
                                    tempTemp = (uint)ColorTemp.ProArt_Calibration;
                                }
                                else if (GamingColorTempCombo.SelectedIndex == (int)ColorTemp.ProArt_HDR_Calibration)
                                {
                                    tempTemp = (uint)ColorTemp.ProArt_HDR_Calibration;
                                }
                                else
                                {
                                    // Any index not listed above, including Manual and -1, is
                                    // stored as Manual.
                                    tempTemp = (uint)ColorTemp.Manual;
                                }

                                // Sets the gaming combo from the stored colour mode. Only the
                                // Manual case also involves the RGB gain sliders.
                                switch (PreviousSettings.ColorTemp)
                                {
                                    case (uint)ColorTemp.sRGB: GamingColorTempCombo.SelectedIndex = (int)ColorTemp.sRGB; break;
                                    case (uint)ColorTemp.DCI: GamingColorTempCombo.SelectedIndex = (int)ColorTemp.DCI; break;
                                    case (uint)ColorTemp.Rec709: GamingColorTempCombo.SelectedIndex = (int)ColorTemp.Rec709; break;
                                    case (uint)ColorTemp.AdobeRGB: GamingColorTempCombo.SelectedIndex = (int)ColorTemp.AdobeRGB; break;
                                    case (uint)ColorTemp.DisplayP3: GamingColorTempCombo.SelectedIndex = (int)ColorTemp.DisplayP3; break;
                                    case (uint)ColorTemp.ProArt_Calibration: GamingColorTempCombo.SelectedIndex = (int)ColorTemp.ProArt_Calibration; break;
                                    case (uint)ColorTemp.ProArt_HDR_Calibration: GamingColorTempCombo.SelectedIndex = (int)ColorTemp.ProArt_HDR_Calibration; break;
                                    // In Manual mode the gain sliders are the active colour
                                    // setting, so the stored gains are swapped in together with
                                    // the mode.
                                    case (uint)ColorTemp.Manual: GamingColorTempCombo.SelectedIndex = (int)ColorTemp.Manual;
                                        // The gains are swapped only when at least one stored gain
                                        // is not zero. If all three are 0, for example because
                                        // none has been stored, the sliders keep their values and
                                        // the stored gains stay 0.
                                        if (PreviousSettings.RedGain != 0 || PreviousSettings.GreenGain != 0 || PreviousSettings.BlueGain != 0)
                                        {
                                            temp = ColorRSlider.Value;
                                            ColorRSlider.Value = PreviousSettings.RedGain;
                                            PreviousSettings.RedGain = temp;

                                            temp = ColorGSlider.Value;
                                            ColorGSlider.Value = PreviousSettings.GreenGain;
                                            PreviousSettings.GreenGain = temp;

                                            temp = ColorBSlider.Value;
                                            ColorBSlider.Value = PreviousSettings.BlueGain;
                                            PreviousSettings.BlueGain = temp;
                                        }
                                        break;
                                }

                                // Stores the mode code read before the switch, so the next press
                                // restores it.
                                PreviousSettings.ColorTemp = tempTemp;
                            }
                            else
                            {
                                // ColorTempCombo has three named presets, sRGB, Native and Warm,
                                // plus a fourth entry handled by the literal index and code 3.
                                if (ColorTempCombo.SelectedIndex == (int)ColorTemp.sRGB)
                                {
                                    tempTemp = (uint)ColorTemp.sRGB;
                                }
                                else if (ColorTempCombo.SelectedIndex == (int)ColorTemp.Native)
                                {
                                    tempTemp = (uint)ColorTemp.Native;
                                }
                                else if (ColorTempCombo.SelectedIndex == (int)ColorTemp.Warm)
                                {
                                    tempTemp = (uint)ColorTemp.Warm;
                                }
                                else
                                {
                                    // Every other index, including -1 when nothing is selected, is
                                    // stored as code 3.
                                    tempTemp = 3;
                                }

                                // The stored code selects the preset. Code 3 also brings back the
                                // user's RGB gains.
                                switch (PreviousSettings.ColorTemp)
                                {
                                    case (uint)ColorTemp.sRGB: ColorTempCombo.SelectedIndex = (int)ColorTemp.sRGB; break;
                                    case (uint)ColorTemp.Native: ColorTempCombo.SelectedIndex = (int)ColorTemp.Native; break;
                                    case (uint)ColorTemp.Warm: ColorTempCombo.SelectedIndex = (int)ColorTemp.Warm; break;
                                    // Index 3 is set directly as a number, since the case uses the
                                    // literal 3 and not an enum member.
                                    case 3: ColorTempCombo.SelectedIndex = 3;
                                        // As in the gaming combo, the gains are swapped only when
                                        // a stored gain is not zero, so an all-zero store leaves
                                        // the sliders unchanged.
                                        if (PreviousSettings.RedGain != 0 || PreviousSettings.GreenGain != 0 || PreviousSettings.BlueGain != 0)
                                        {
                                            temp = ColorRSlider.Value;
                                            ColorRSlider.Value = PreviousSettings.RedGain;
                                            PreviousSettings.RedGain = temp;

                                            temp = ColorGSlider.Value;
                                            ColorGSlider.Value = PreviousSettings.GreenGain;
                                            PreviousSettings.GreenGain = temp;

                                            temp = ColorBSlider.Value;
                                            ColorBSlider.Value = PreviousSettings.BlueGain;
                                            PreviousSettings.BlueGain = temp;
                                        }
                                        break;
                                }

                                // Records the code of the colour mode that was on screen before
                                // this press.
                                PreviousSettings.ColorTemp = tempTemp;
                            }
                        }
                    }
                }
                else
                {
                    // When isNewCompare is false, the same controls are swapped against
                    // CurrentSettings. Pressing twice restores both the screen and
                    // CurrentSettings.
                    if (DeviceStatus.Series == ProductLine.ProArt)
                    {
                        // ProArt sharpness, OD and blue filter are swapped against CurrentSettings
                        // with the same keep, show and store steps.
                        temp = ProArtSharpnessSlider.Value;
                        ProArtSharpnessSlider.Value = CurrentSettings.Sharpness;
                        CurrentSettings.Sharpness = temp;

                        temp = ProArtODSlider.Value;
                        ProArtODSlider.Value = CurrentSettings.OD;
                        CurrentSettings.OD = temp;

                        temp = ProArtBlueFilterSlider.Value;
                        ProArtBlueFilterSlider.Value = CurrentSettings.BlueFilter;
                        CurrentSettings.BlueFilter = temp;

                        // The input-range mapping matches the PreviousSettings path: each index is
                        // stored as the code of the same InputRange member.
                        if (ProArtInputRangeCombo.SelectedIndex == (int)InputRange.Auto_Detect)
                        {
                            tempTemp = (uint)InputRange.Auto_Detect;
                        }
                        else if (ProArtInputRangeCombo.SelectedIndex == (int)InputRange.RGB_Color_Range)
                        {
                            tempTemp = (uint)InputRange.RGB_Color_Range;
                        }
                        else if (ProArtInputRangeCombo.SelectedIndex == (int)InputRange.YPbPr_Color_Range)
                        {
                            tempTemp = (uint)InputRange.YPbPr_Color_Range;
                        }
                        else if (ProArtInputRangeCombo.SelectedIndex == (int)InputRange.YCbCr_Color_Range)
                        {
                            tempTemp = (uint)InputRange.YCbCr_Color_Range;
                        }
                        else if (ProArtInputRangeCombo.SelectedIndex == (int)InputRange.AdobeRGB_Color_Range)
                        {
                            tempTemp = (uint)InputRange.AdobeRGB_Color_Range;
                        }

                        // Sets the input range from CurrentSettings. The stored code is updated
                        // even when no case matches.
                        switch (CurrentSettings.InputRange)
                        {
                            case (uint)InputRange.Auto_Detect: ProArtInputRangeCombo.SelectedIndex = (int)InputRange.Auto_Detect; break;
                            case (uint)InputRange.RGB_Color_Range: ProArtInputRangeCombo.SelectedIndex = (int)InputRange.RGB_Color_Range; break;
                            case (uint)InputRange.YPbPr_Color_Range: ProArtInputRangeCombo.SelectedIndex = (int)InputRange.YPbPr_Color_Range; break;
                            case (uint)InputRange.YCbCr_Color_Range: ProArtInputRangeCombo.SelectedIndex = (int)InputRange.YCbCr_Color_Range; break;
                            case (uint)InputRange.AdobeRGB_Color_Range: ProArtInputRangeCombo.SelectedIndex = (int)InputRange.AdobeRGB_Color_Range; break;
                        }
                        CurrentSettings.InputRange = tempTemp;

                        // In this path rotation is stored as the Orientation enum values
                        // themselves, not as the literals 0 to 4.
                        if (ProArtRotationCombo.SelectedIndex == (int)Orientation.Normal)
                        {
                            tempTemp = (uint)Orientation.Normal;
                        }
                        else if (ProArtRotationCombo.SelectedIndex == (int)Orientation.Rotate90)
                        {
                            tempTemp = (uint)Orientation.Rotate90;
                        }
                        else if (ProArtRotationCombo.SelectedIndex == (int)Orientation.Rotate270)
                        {
                            tempTemp = (uint)Orientation.Rotate270;
                        }
                        else if (ProArtRotationCombo.SelectedIndex == (int)Orientation.Rotate90_AspectRatio)
                        {
                            tempTemp = (uint)Orientation.Rotate90_AspectRatio;
                        }
                        else if (ProArtRotationCombo.SelectedIndex == (int)Orientation.Rotate270_AspectRatio)
                        {
                            tempTemp = (uint)Orientation.Rotate270_AspectRatio;
                        }

                        // The CurrentSettings orientation drives the combo, and then the old
                        // selection is saved.
                        switch (CurrentSettings.Orient)
                        {
                            case (uint)Orientation.Normal: ProArtRotationCombo.SelectedIndex = (int)Orientation.Normal; break;
                            case (uint)Orientation.Rotate90: ProArtRotationCombo.SelectedIndex = (int)Orientation.Rotate90; break;
                            case (uint)Orientation.Rotate270: ProArtRotationCombo.SelectedIndex = (int)Orientation.Rotate270; break;
                            case (uint)Orientation.Rotate90_AspectRatio: ProArtRotationCombo.SelectedIndex = (int)Orientation.Rotate90_AspectRatio; break;
                            case (uint)Orientation.Rotate270_AspectRatio: ProArtRotationCombo.SelectedIndex = (int)Orientation.Rotate270_AspectRatio; break;
                        }
                        CurrentSettings.Orient = tempTemp;

                        // The picture sliders are swapped against CurrentSettings in the same
                        // order as in the PreviousSettings path.
                        temp = ProArtBrightnessSlider.Value;
                        ProArtBrightnessSlider.Value = CurrentSettings.Brightness;
                        CurrentSettings.Brightness = temp;

                        temp = ProArtContrastSlider.Value;
                        ProArtContrastSlider.Value = CurrentSettings.Contrast;
                        CurrentSettings.Contrast = temp;

                        temp = ProArtSaturationSlider.Value;
                        ProArtSaturationSlider.Value = CurrentSettings.Saturation;
                        CurrentSettings.Saturation = temp;

                        temp = ProArtHueSlider.Value;
                        ProArtHueSlider.Value = CurrentSettings.Hue;
                        CurrentSettings.Hue = temp;

                        // The ProArt colour-mode index is turned into the code of the same
                        // ColorTemp member, seven modes in all.
                        if (ProArtColorTempCombo.SelectedIndex == (int)ColorTemp.sRGB)
                        {
                            tempTemp = (uint)ColorTemp.sRGB;
                        }
                        else if (ProArtColorTempCombo.SelectedIndex == (int)ColorTemp.DCI)
                        {
                            tempTemp = (uint)ColorTemp.DCI;
                        }
                        else if (ProArtColorTempCombo.SelectedIndex == (int)ColorTemp.Rec709)
                        {
                            tempTemp = (uint)ColorTemp.Rec709;
                        }
                        else if (ProArtColorTempCombo.SelectedIndex == (int)ColorTemp.AdobeRGB)
                        {
                            tempTemp = (uint)ColorTemp.AdobeRGB;
                        }
                        else if (ProArtColorTempCombo.SelectedIndex == (int)ColorTemp.DisplayP3)
                        {
                            tempTemp = (uint)ColorTemp.DisplayP3;
                        }
                        else if (ProArtColorTempCombo.SelectedIndex == (int)ColorTemp.ProArt_Calibration)
                        {
                            tempTemp = (uint)ColorTemp.ProArt_Calibration;
                        }
                        else if (ProArtColorTempCombo.SelectedIndex == (int)ColorTemp.ProArt_HDR_Calibration)
                        {
                            tempTemp = (uint)ColorTemp.ProArt_HDR_Calibration;
                        }

                        // An unmatched CurrentSettings.ColorTemp leaves the combo as it is but is
                        // still replaced below.
                        switch (CurrentSettings.ColorTemp)
                        {
                            case (uint)ColorTemp.sRGB: ProArtColorTempCombo.SelectedIndex = (int)ColorTemp.sRGB; break;
                            case (uint)ColorTemp.DCI: ProArtColorTempCombo.SelectedIndex = (int)ColorTemp.DCI; break;
                            case (uint)ColorTemp.Rec709: ProArtColorTempCombo.SelectedIndex = (int)ColorTemp.Rec709; break;
                            case (uint)ColorTemp.AdobeRGB: ProArtColorTempCombo.SelectedIndex = (int)ColorTemp.AdobeRGB; break;
                            case (uint)ColorTemp.DisplayP3: ProArtColorTempCombo.SelectedIndex = (int)ColorTemp.DisplayP3; break;
                            case (uint)ColorTemp.ProArt_Calibration: ProArtColorTempCombo.SelectedIndex = (int)ColorTemp.ProArt_Calibration; break;
                            case (uint)ColorTemp.ProArt_HDR_Calibration: ProArtColorTempCombo.SelectedIndex = (int)ColorTemp.ProArt_HDR_Calibration; break;
                        }
                        CurrentSettings.ColorTemp = tempTemp;

                        // The gamma mapping again falls back to Gamma_1_6 for an index that
                        // matches no listed level.
                        if (ProArtGammaCombo.SelectedIndex == (int)Gamma.Gamma_1_6)
                        {
                            tempTemp = (uint)Gamma.Gamma_1_6;
                        }
                        else if (ProArtGammaCombo.SelectedIndex == (int)Gamma.Gamma_1_8)
                        {
                            tempTemp = (uint)Gamma.Gamma_1_8;
                        }
                        else if (ProArtGammaCombo.SelectedIndex == (int)Gamma.Gamma_2_0)
                        {
                            tempTemp = (uint)Gamma.Gamma_2_0;
                        }
                        else if (ProArtGammaCombo.SelectedIndex == (int)Gamma.Gamma_2_2)
                        {
                            tempTemp = (uint)Gamma.Gamma_2_2;
                        }
                        else if (ProArtGammaCombo.SelectedIndex == (int)Gamma.Gamma_2_4)
                        {
                            tempTemp = (uint)Gamma.Gamma_2_4;
                        }
                        else
                        {
                            tempTemp = (uint)Gamma.Gamma_1_6;
                        }

                        // Applies the stored gamma. Example: stored Gamma_2_4 with Gamma_2_0 on
                        // screen selects Gamma_2_4 and stores Gamma_2_0.
                        switch (CurrentSettings.Gamma)
                        {
                            case (uint)Gamma.Gamma_1_6: ProArtGammaCombo.SelectedIndex = (int)Gamma.Gamma_1_6; break;
                            case (uint)Gamma.Gamma_1_8: ProArtGammaCombo.SelectedIndex = (int)Gamma.Gamma_1_8; break;
                            case (uint)Gamma.Gamma_2_0: ProArtGammaCombo.SelectedIndex = (int)Gamma.Gamma_2_0; break;
                            case (uint)Gamma.Gamma_2_2: ProArtGammaCombo.SelectedIndex = (int)Gamma.Gamma_2_2; break;
                            case (uint)Gamma.Gamma_2_4: ProArtGammaCombo.SelectedIndex = (int)Gamma.Gamma_2_4; break;
                        }
                        CurrentSettings.Gamma = tempTemp;

                        // The gains, offsets and signal are swapped against CurrentSettings
                        // without any colour-mode condition.
                        temp = ProArtColorRSlider.Value;
                        ProArtColorRSlider.Value = CurrentSettings.RedGain;
                        CurrentSettings.RedGain = temp;

                        temp = ProArtColorGSlider.Value;
                        ProArtColorGSlider.Value = CurrentSettings.GreenGain;
                        CurrentSettings.GreenGain = temp;

                        temp = ProArtColorBSlider.Value;
                        ProArtColorBSlider.Value = CurrentSettings.BlueGain;
                        CurrentSettings.BlueGain = temp;

                        temp = ProArtOffsetRSlider.Value;
                        ProArtOffsetRSlider.Value = CurrentSettings.RedOffset;
                        CurrentSettings.RedOffset = temp;

                        temp = ProArtOffsetGSlider.Value;
                        ProArtOffsetGSlider.Value = CurrentSettings.GreenOffset;
                        CurrentSettings.GreenOffset = temp;

                        temp = ProArtOffsetBSlider.Value;
                        ProArtOffsetBSlider.Value = CurrentSettings.BlueOffset;
                        CurrentSettings.BlueOffset = temp;

                        // The signal slider is exchanged last among the ProArt sliders, just
                        // before backlight.
                        temp = ProArtSignalSlider.Value;
                        ProArtSignalSlider.Value = CurrentSettings.Signal;
                        CurrentSettings.Signal = temp;

                        // Backlight index 0 or 1 is turned into the matching code.
                        if (ProArtBacklightCombo.SelectedIndex == 0)
                        {
                            tempTemp = 0;
                        }
                        else if (ProArtBacklightCombo.SelectedIndex == 1)
                        {
                            tempTemp = 1;
                        }

                        // Only codes 0 and 1 change the backlight combo.
                        switch (CurrentSettings.Backlight)
                        {
                            case 0: ProArtBacklightCombo.SelectedIndex = 0; break;
                            case 1: ProArtBacklightCombo.SelectedIndex = 1; break;
                        }
                        CurrentSettings.Backlight = tempTemp;
                    }
                    else
                    {
                        // This path has no HDR or power-saving check, so all the gaming sliders
                        // are swapped against CurrentSettings in every mode.
                        temp = BrightnessSlider.Value;
                        BrightnessSlider.Value = CurrentSettings.Brightness;
                        CurrentSettings.Brightness = temp;

                        temp = ContrastSlider.Value;
                        ContrastSlider.Value = CurrentSettings.Contrast;
                        CurrentSettings.Contrast = temp;

                        temp = SaturationSlider.Value;
                        SaturationSlider.Value = CurrentSettings.Saturation;
                        CurrentSettings.Saturation = temp;

                        temp = HueSlider.Value;
                        HueSlider.Value = CurrentSettings.Hue;
                        CurrentSettings.Hue = temp;

                        // OD and blue filter are exchanged with CurrentSettings, just like the
                        // picture sliders above.
                        temp = ODSlider.Value;
                        ODSlider.Value = CurrentSettings.OD;
                        CurrentSettings.OD = temp;

                        temp = BlueFilterSlider.Value;
                        BlueFilterSlider.Value = CurrentSettings.BlueFilter;
                        CurrentSettings.BlueFilter = temp;

                        // As before, an indeterminate check box makes IsChecked.Value throw.
                        tempBoost = ASCRCB_STD.IsChecked.Value;
                        ASCRCB_STD.IsChecked = CurrentSettings.ASCR;
                        CurrentSettings.ASCR = tempBoost;

                        // The shadow-boost index becomes the code of the same ShadowBoost level.
                        if (ShadowBoostCombo.SelectedIndex == (int)ShadowBoost.Level_0)
                        {
                            tempTemp = (uint)ShadowBoost.Level_0;
                        }
                        else if (ShadowBoostCombo.SelectedIndex == (int)ShadowBoost.Level_1)
                        {
                            tempTemp = (uint)ShadowBoost.Level_1;
                        }
                        else if (ShadowBoostCombo.SelectedIndex == (int)ShadowBoost.Level_2)
                        {
                            tempTemp = (uint)ShadowBoost.Level_2;
                        }
                        else if (ShadowBoostCombo.SelectedIndex == (int)ShadowBoost.Level_3)
                        {
                            tempTemp = (uint)ShadowBoost.Level_3;
                        }
                        else if (ShadowBoostCombo.SelectedIndex == (int)ShadowBoost.Level_4)
                        {
                            tempTemp = (uint)ShadowBoost.Level_4;
                        }

                        // Selects the stored shadow-boost level, then saves the level that was on
                        // screen.
                        switch (CurrentSettings.ShadowBoost)
                        {
                            case (uint)ShadowBoost.Level_0: ShadowBoostCombo.SelectedIndex = (int)ShadowBoost.Level_0; break;
                            case (uint)ShadowBoost.Level_1: ShadowBoostCombo.SelectedIndex = (int)ShadowBoost.Level_1; break;
                            case (uint)ShadowBoost.Level_2: ShadowBoostCombo.SelectedIndex = (int)ShadowBoost.Level_2; break;
                            case (uint)ShadowBoost.Level_3: ShadowBoostCombo.SelectedIndex = (int)ShadowBoost.Level_3; break;
                            case (uint)ShadowBoost.Level_4: ShadowBoostCombo.SelectedIndex = (int)ShadowBoost.Level_4; break;
                        }
                        CurrentSettings.ShadowBoost = tempTemp;

                        // The same model test as in the PreviousSettings path decides between the
                        // gaming colour-mode combo and ColorTempCombo.
                        if (DeviceStatus.Series == 0 && !DeviceStatus.DeviceName.ToUpper().Contains("VG"))
                        {
                            // The gaming colour-mode index is turned into a ColorTemp code, and
                            // anything unlisted becomes Manual.
                            if (GamingColorTempCombo.SelectedIndex == (int)ColorTemp.sRGB)
                            {
                                tempTemp = (uint)ColorTemp.sRGB;
                            }
                            else if (GamingColorTempCombo.SelectedIndex == (int)ColorTemp.DCI)
                            {
                                tempTemp = (uint)ColorTemp.DCI;
                            }
                            else if (GamingColorTempCombo.SelectedIndex == (int)ColorTemp.Rec709)
                            {
                                tempTemp = (uint)ColorTemp.Rec709;
                            }
                            else if (GamingColorTempCombo.SelectedIndex == (int)ColorTemp.AdobeRGB)
                            {
                                tempTemp = (uint)ColorTemp.AdobeRGB;
                            }
                            else if (GamingColorTempCombo.SelectedIndex == (int)ColorTemp.DisplayP3)
                            {
                                tempTemp = (uint)ColorTemp.DisplayP3;
                            }
                            else if (GamingColorTempCombo.SelectedIndex == (int)ColorTemp.ProArt_Calibration)
                            {
                                tempTemp = (uint)ColorTemp.ProArt_Calibration;
                            }
                            else if (GamingColorTempCombo.SelectedIndex == (int)ColorTemp.ProArt_HDR_Calibration)
                            {
                                tempTemp = (uint)ColorTemp.ProArt_HDR_Calibration;
                            }
                            else
                            {
                                // Manual is the fallback, so a missing selection is stored as
                                // Manual.
                                tempTemp = (uint)ColorTemp.Manual;
                            }

                            // Applies the CurrentSettings colour mode to the gaming combo.
                            switch (CurrentSettings.ColorTemp)
                            {
                                case (uint)ColorTemp.sRGB: GamingColorTempCombo.SelectedIndex = (int)ColorTemp.sRGB; break;
                                case (uint)ColorTemp.DCI: GamingColorTempCombo.SelectedIndex = (int)ColorTemp.DCI; break;
                                case (uint)ColorTemp.Rec709: GamingColorTempCombo.SelectedIndex = (int)ColorTemp.Rec709; break;
                                case (uint)ColorTemp.AdobeRGB: GamingColorTempCombo.SelectedIndex = (int)ColorTemp.AdobeRGB; break;
                                case (uint)ColorTemp.DisplayP3: GamingColorTempCombo.SelectedIndex = (int)ColorTemp.DisplayP3; break;
                                case (uint)ColorTemp.ProArt_Calibration: GamingColorTempCombo.SelectedIndex = (int)ColorTemp.ProArt_Calibration; break;
                                case (uint)ColorTemp.ProArt_HDR_Calibration: GamingColorTempCombo.SelectedIndex = (int)ColorTemp.ProArt_HDR_Calibration; break;
                                // Unlike the PreviousSettings path, Manual here swaps the RGB
                                // gains with no non-zero check, so stored gains of 0 are pushed
                                // onto the sliders.
                                case (uint)ColorTemp.Manual: GamingColorTempCombo.SelectedIndex = (int)ColorTemp.Manual;
                                    temp = ColorRSlider.Value;
                                    ColorRSlider.Value = CurrentSettings.RedGain;
                                    CurrentSettings.RedGain = temp;

                                    temp = ColorGSlider.Value;
                                    ColorGSlider.Value = CurrentSettings.GreenGain;
                                    CurrentSettings.GreenGain = temp;

                                    temp = ColorBSlider.Value;
                                    ColorBSlider.Value = CurrentSettings.BlueGain;
                                    CurrentSettings.BlueGain = temp;
                                    break;
                            }
                            // Saves the mode code that was shown before the swap.
                            CurrentSettings.ColorTemp = tempTemp;
                        }
                        else
                        {
                            // ColorTempCombo is mapped to sRGB, Native or Warm, with code 3 for
                            // anything else.
                            if (ColorTempCombo.SelectedIndex == (int)ColorTemp.sRGB)
                            {
                                tempTemp = (uint)ColorTemp.sRGB;
                            }
                            else if (ColorTempCombo.SelectedIndex == (int)ColorTemp.Native)
                            {
                                tempTemp = (uint)ColorTemp.Native;
                            }
                            else if (ColorTempCombo.SelectedIndex == (int)ColorTemp.Warm)
                            {
                                tempTemp = (uint)ColorTemp.Warm;
                            }
                            else
                            {
                                // Indexes other than the three presets are stored as 3.
                                tempTemp = 3;
                            }

                            // The CurrentSettings colour mode chooses the preset. Code 3 also
                            // swaps the gains.
                            switch (CurrentSettings.ColorTemp)
                            {
                                case (uint)ColorTemp.sRGB: ColorTempCombo.SelectedIndex = (int)ColorTemp.sRGB; break;
                                case (uint)ColorTemp.Native: ColorTempCombo.SelectedIndex = (int)ColorTemp.Native; break;
                                case (uint)ColorTemp.Warm: ColorTempCombo.SelectedIndex = (int)ColorTemp.Warm; break;
                                // The gains are swapped unconditionally when code 3 is restored
                                // from CurrentSettings.
                                case 3: ColorTempCombo.SelectedIndex = 3;
                                    temp = ColorRSlider.Value;
                                    ColorRSlider.Value = CurrentSettings.RedGain;
                                    CurrentSettings.RedGain = temp;

                                    temp = ColorGSlider.Value;
                                    ColorGSlider.Value = CurrentSettings.GreenGain;
                                    CurrentSettings.GreenGain = temp;

                                    temp = ColorBSlider.Value;
                                    ColorBSlider.Value = CurrentSettings.BlueGain;
                                    CurrentSettings.BlueGain = temp;
                                    break;
                            }
                            // Stores the previous colour-mode code, finishing the swap.
                            CurrentSettings.ColorTemp = tempTemp;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends the reset command and pauses. Then, for IsBriveriaVCP monitors only, it locks the
        /// page and reloads the modes in the background.
        /// </summary>
        private void Reset_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Sends the reset VCP command with value 1 to the monitor behind hMonitor.
            vcpAPI.SetReset(hMonitor, 1);
            // This fixed 250 ms pause runs on the UI thread, so the page stays frozen for that
            // long before the rest of the handler runs.
            System.Threading.Thread.Sleep(250);

            // Other monitors get only the reset command above. The page is not locked or reloaded
            // for them.
            if (DisplayVariables.IsBriveriaVCP == true)
            {
                // Hides the controls and the import and export buttons so no values can be changed
                // while the modes reload.
                ControlGrid.Visibility = System.Windows.Visibility.Hidden;
                Import.Visibility = System.Windows.Visibility.Hidden;
                Export.Visibility = System.Windows.Visibility.Hidden;

                // Switches the page into its loading look while the background work runs.
                SetLoadingStyle(true);

                // Disables every preset mode button so no mode can be picked during the reload.
                // This handler does not turn them back on.
                Cinema.IsEnabled = false;
                Scenery.IsEnabled = false;
                SRGB.IsEnabled = false;
                User.IsEnabled = false;
                Racing.IsEnabled = false;
                RTS.IsEnabled = false;
                FPS.IsEnabled = false;
                MOBA.IsEnabled = false;
                // The Ai button is disabled only when AI mode is enabled and the AI engine is
                // ready.
                if (isAIModeEnable == true && isAiEngineReady == true) Ai.IsEnabled = false;

                // The reload runs on a thread-pool thread, so the handler returns at once and the
                // UI thread keeps processing messages.
                System.Threading.ThreadPool.QueueUserWorkItem((state) =>
                {
                    // Mode_Reset runs off the UI thread.
                    Mode_Reset();
                });
            }
        }
    }
}
