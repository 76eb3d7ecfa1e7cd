/*
 * Reads picture settings from the attached monitor and copies them into this page's sliders, combo
 * boxes and the CurrentSettings record. It also enables or disables controls by product line,
 * picture mode and reported capability. Each Load method first polls a vcpAPI getter on the
 * calling thread, retrying with Thread.Sleep between tries, and only then pushes results to the
 * controls through Dispatcher.Invoke, which runs the delegate on the UI thread and waits for it. A
 * reading of 254 in the current or maximum value, and in several methods a maximum of 0, switches
 * the matching control group off. LoadAceSixColorSaturation writes the per-color hardware maxima
 * and support flags that SetAceSixColorSaturationGroup later reads.
 */
using System;
using System.Threading;
using System.ServiceModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Converter = System.Convert;

namespace DisplayWidgetCenter
{
    public partial class GameVisualPage : BasePage
    {
        /// <summary>
        /// Enables or disables each entry of the ProArt color-temperature combo by its displayed
        /// text, and only on ProArt devices. Every item is first re-enabled, then turned off if a
        /// checked mode button excludes it or if the matching DisplayVariables.ColorPreset flag is
        /// false; either test alone is enough to disable it. Items whose text matches no case, or
        /// whose Content is null, stay enabled.
        /// </summary>
        private void SetProArtComboBoxStatusByMode()
        {
            if (DeviceStatus.Series != ProductLine.ProArt)
                return;

            Action statusAction = delegate ()
            {
                foreach (var Item in ProArtColorTempCombo.Items)
                {
                    if (Item is ComboBoxItem comboBoxItem)
                    {
                        // Resetting to enabled first makes the outcome depend only on the current
                        // mode and flags; without it, an item disabled by an earlier call would
                        // stay disabled.
                        comboBoxItem.IsEnabled = true;

                        // Matching is by exact text, so changing an item's Content string silently
                        // drops its rule and leaves the item always enabled.
                        switch (comboBoxItem.Content?.ToString())
                        {
                            case "5000K":
                                // IsChecked is a nullable bool, so comparing with true treats both
                                // unchecked and indeterminate as not selected.
                                if (Racing.IsChecked == true)
                                    comboBoxItem.IsEnabled = false;

                                if (DisplayVariables.ColorPreset.ct5000K == false)
                                    comboBoxItem.IsEnabled = false;
                                break;

                            case "5500K":
                                if (Racing.IsChecked == true)
                                    comboBoxItem.IsEnabled = false;

                                if (DisplayVariables.ColorPreset.ct5500K == false)
                                    comboBoxItem.IsEnabled = false;
                                break;

                            case "6500K":
                                if (DisplayVariables.ColorPreset.ct6500K_Warm == false)
                                    comboBoxItem.IsEnabled = false;
                                break;

                            case "7500K":
                                // 7500K is blocked under seven modes: RTS, Scenery, MOBA, the
                                // three User modes and Racing. SRGB leaves it available.
                                if (RTS.IsChecked == true || Scenery.IsChecked == true || MOBA.IsChecked == true
                                        || User.IsChecked == true || User2.IsChecked == true || User3.IsChecked == true
                                            || Racing.IsChecked == true)
                                    comboBoxItem.IsEnabled = false;

                                if (DisplayVariables.ColorPreset.ct7500K_Normal == false)
                                    comboBoxItem.IsEnabled = false;
                                break;

                            case "9300K":
                                if (Racing.IsChecked == true)
                                    comboBoxItem.IsEnabled = false;

                                if (DisplayVariables.ColorPreset.ct9300K_Cool == false)
                                    comboBoxItem.IsEnabled = false;
                                break;

                            case "P3-Theater":
                                // P3-Theater and M Model share one exclusion list: RTS, Scenery,
                                // MOBA, the three User modes and SRGB. Unlike the Kelvin entries,
                                // Racing does not exclude them.
                                if (RTS.IsChecked == true || Scenery.IsChecked == true || MOBA.IsChecked == true
                                        || User.IsChecked == true || User2.IsChecked == true || User3.IsChecked == true
                                            || SRGB.IsChecked == true)
                                    comboBoxItem.IsEnabled = false;

                                if (DisplayVariables.ColorPreset.ct6308K_P3 == false)
                                    comboBoxItem.IsEnabled = false;
                                break;

                            case "M Model":
                                if (RTS.IsChecked == true || Scenery.IsChecked == true || MOBA.IsChecked == true
                                        || User.IsChecked == true || User2.IsChecked == true || User3.IsChecked == true
                                            || SRGB.IsChecked == true)
                                    comboBoxItem.IsEnabled = false;

                                if (DisplayVariables.ColorPreset.ctMModel == false)
                                    comboBoxItem.IsEnabled = false;
                                break;
                        }
                    }
                }
            };

            // Dispatcher.Invoke runs the item updates on the UI thread and blocks the caller until
            // they finish, so the combo is settled when the method returns.
            Dispatcher.Invoke(statusAction);
        }

        /// <summary>
        /// For MainStream and Ace devices, enables or disables color-temperature entries from the
        /// ColorPreset capability flags alone, with no mode checks. Ace devices, and any device
        /// whose upper-cased name contains "VG", use ColorTempCombo matched by position. Other
        /// MainStream devices use GamingColorTempCombo matched by text.
        /// </summary>
        private void SetGamingColorPresetComboBoxStatusByCapability()
        {
            if (DeviceStatus.Series != ProductLine.MainStream && DeviceStatus.Series != ProductLine.Ace)
                return;

            // The name is upper-cased before the test, so "vg" and "Vg" also match. A MainStream
            // model that matches takes the Ace path, and GamingColorTempCombo is left untouched.
            if (DeviceStatus.Series == ProductLine.Ace || DeviceStatus.DeviceName.ToUpper().Contains("VG") == true)
            {
                Action aceAction = delegate ()
                {
                    // This combo is matched by index, so item order matters: position 0 follows
                    // ct9300K_Cool, 1 follows ct7500K_Normal, 2 follows ct6500K_Warm, and any
                    // later item stays enabled.
                    for (int i = 0; i < ColorTempCombo.Items.Count; i++)
                    {
                        var Item = ColorTempCombo.Items[i];
                        if (Item is ComboBoxItem comboBoxItem)
                        {
                            comboBoxItem.IsEnabled = true;

                            switch (i)
                            {
                                case 0:
                                    if (DisplayVariables.ColorPreset.ct9300K_Cool == false)
                                        comboBoxItem.IsEnabled = false;
                                    break;

                                case 1:
                                    if (DisplayVariables.ColorPreset.ct7500K_Normal == false)
                                        comboBoxItem.IsEnabled = false;
                                    break;

                                case 2:
                                    if (DisplayVariables.ColorPreset.ct6500K_Warm == false)
                                        comboBoxItem.IsEnabled = false;
                                    break;
                            }
                        }
                    }
                };

                Dispatcher.Invoke(aceAction);

                // Returning here keeps GamingColorTempCombo from also being processed for these
                // devices.
                return;
            }

            Action mainStreamAction = delegate ()
            {
                foreach (var Item in GamingColorTempCombo.Items)
                {
                    if (Item is ComboBoxItem comboBoxItem)
                    {
                        comboBoxItem.IsEnabled = true;

                        // Each of the seven Kelvin labels from 4000K to 10000K checks its own
                        // ColorPreset flag. Text that matches none of them leaves the item
                        // enabled.
                        switch (comboBoxItem.Content?.ToString())
                        {
                            case "4000K":
                                if (DisplayVariables.ColorPreset.ct4000K == false)
                                    comboBoxItem.IsEnabled = false;

                                break;

                            case "5000K":
                                if (DisplayVariables.ColorPreset.ct5000K == false)
                                    comboBoxItem.IsEnabled = false;

                                break;

                            case "6500K":
                                if (DisplayVariables.ColorPreset.ct6500K_Warm == false)
                                    comboBoxItem.IsEnabled = false;

                                break;

                            case "7500K":
                                if (DisplayVariables.ColorPreset.ct7500K_Normal == false)
                                    comboBoxItem.IsEnabled = false;

                                break;

                            case "8200K":
                                if (DisplayVariables.ColorPreset.ct8200K == false)
                                    comboBoxItem.IsEnabled = false;

                                break;

                            case "9300K":
                                if (DisplayVariables.ColorPreset.ct9300K_Cool == false)
                                    comboBoxItem.IsEnabled = false;

                                break;

                            case "10000K":
                                if (DisplayVariables.ColorPreset.ct10000K == false)
                                    comboBoxItem.IsEnabled = false;

                                break;
                        }
                    }
                }
            };

            Dispatcher.Invoke(mainStreamAction);
        }
        /// <summary>
        /// Turns a brightness step into label text by a piecewise mapping over minBrightnessStep,
        /// divBrightnessStep, minBrightnessNits and divBrightnessNits. At or below
        /// minBrightnessStep it shows the minimum nits. Up to divBrightnessStep it adds one nit per
        /// step beyond step 1. The exact maximum step shows "Max", and above divBrightnessStep each
        /// further step adds 10 nits. With illustrative values minStep 1, minNits 10, divStep 50,
        /// divNits 100 and maxStep 80: step 20 gives 10 + 19 = "29", step 53 gives 100 + 3 × 10 =
        /// "130", and step 80 gives "Max".
        /// </summary>
        public String StepToBrightnessInNits(UInt32 currentStep,UInt32 maxStep)
        {
            String Result = "";

            if (currentStep <= minBrightnessStep)
            {
                Result = minBrightnessNits.ToString();
            }
            else if (currentStep <= divBrightnessStep)
            {
                double a=minBrightnessNits+ ((double)currentStep-1);
                Result = a.ToString();
            }
            else if (currentStep == maxStep)
            {
                // The Max test comes after the two lower ranges. If maxStep were at or below
                // divBrightnessStep, the top step would show as a number rather than "Max".
                Result = "Max";
            }
            else
            {
                // This branch is reached only when currentStep is above divBrightnessStep, so the
                // unsigned subtraction cannot wrap below zero.
                UInt32 curStep = currentStep - divBrightnessStep;
                Result = (divBrightnessNits + curStep * 10).ToString();
            }
            Serilog.Log.Information("[DisplayWidgetCenter::StepToBrightness] Brightness in Nits: " + Result.ToString());
            return Result;
        }

        /// <summary>
        /// Reads the current and maximum brightness and loads them into the ProArt or standard
        /// slider, its label and CurrentSettings.Brightness. A 254 reading disables the brightness
        /// group.
        /// </summary>
        private void LoadBrightness()
        {
            UInt32 current = 0;
            UInt32 max = 0;

            bool ret;

            // loopCount counts attempts: the first has no delay and each later one waits
            // Delay_Time, so there are at most 11 calls and 10 sleeps. If all fail, the loop still
            // exits; current and max keep whatever the last call left in them, starting from 0,
            // and ret is not checked afterwards.
            int loopCount = 0;
            while (true)
            {
                loopCount++;

                if(loopCount > 1)
                    Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);

                ret = vcpAPI.GetBrightness(this.hMonitor, ref current, ref max);

                if (ret == true || loopCount == 11)
                    break;
            }

            Serilog.Log.Information("[DisplayWidgetCenter::LoadBrightness] GetBrightness: " + current.ToString() + " Max: " + max.ToString());

            Action labelAction = delegate ()
            {
                if (DeviceStatus.Series == ProductLine.ProArt)
                {
                    // The ProArt range starts at 0 here. In nits mode it is narrowed to start at 1
                    // a few lines below.
                    ProArtBrightnessSlider.Minimum = 0;
                    ProArtBrightnessSlider.Maximum = max;
                    ProArtBrightnessSlider.Value = current;
                    // CurrentSettings.Brightness is taken before the nits branch raises Minimum to
                    // 1. A monitor value of 0 is therefore stored as 0, while the slider's own
                    // Value is then coerced to at least 1.
                    CurrentSettings.Brightness = ProArtBrightnessSlider.Value;

                    if (isBrightnessInNits == true)
                    {
                        // The monitor maximum is kept in maxBrightnessStep and passed as maxStep,
                        // so the top step is shown as "Max" rather than a nit count.
                        maxBrightnessStep = max;
                        ProArtBrightnessSlider.Minimum = 1;
                        ProArtBrightnessValue.Text = StepToBrightnessInNits(current, maxBrightnessStep);
                    }
                }
                else
                {
                    BrightnessSlider.Maximum = max;
                    BrightnessSlider.Value = current;
                    CurrentSettings.Brightness = BrightnessSlider.Value;

                    // On dock devices the label shows one more than the slider value; a slider at
                    // 49 displays "50". The slider and CurrentSettings keep the raw value.
                    if (DisplayVariables.IsDockDevice == true)
                        BrightnessValue.Text = (BrightnessSlider.Value + 1).ToString();
                    else
                        BrightnessValue.Text = BrightnessSlider.Value.ToString();
                }

                // The slider has already received the reported numbers; a 254 in either value then
                // disables the whole brightness group.
                if (current == 254 || max == 254)
                {
                    SetBrightnessGroup(false);
                }
            };
            Dispatcher.Invoke(labelAction);
        }

        /// <summary>
        /// Uses the same read-and-retry pattern as LoadBrightness, for contrast. It sets the slider
        /// range and value and CurrentSettings.Contrast, and writes no text label here.
        /// </summary>
        private void LoadContrast()
        {
            UInt32 current = 0;
            UInt32 max = 0;

            bool ret;

            int loopCount = 0;
            while (true)
            {
                loopCount++;

                if (loopCount > 1)
                    Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);

                ret = vcpAPI.GetContrast(this.hMonitor, ref current, ref max);

                if (ret == true || loopCount == 11)
                    break;
            }

            Serilog.Log.Information("[DisplayWidgetCenter::LoadContrast] LoadContrast: " + current.ToString() + " Max: " + max.ToString());

            Action labelAction = delegate ()
            {
                if (DeviceStatus.Series == ProductLine.ProArt)
                {
                    ProArtContrastSlider.Maximum = max;
                    ProArtContrastSlider.Value = current;
                    CurrentSettings.Contrast = ProArtContrastSlider.Value;
                }
                else
                {
                    ContrastSlider.Maximum = max;
                    ContrastSlider.Value = current;
                    CurrentSettings.Contrast = ContrastSlider.Value;
                }

                // As with brightness, a 254 reading disables the contrast group, but a maximum of
                // 0 does not.
                if (current == 254 || max == 254)
                {
                    SetContrastGroup(false);
                }
            };
            Dispatcher.Invoke(labelAction);
        }

        /// <summary>
        /// Same pattern for saturation: up to 11 reads, then the ProArt or standard saturation
        /// slider and CurrentSettings.Saturation take the last reported values.
        /// </summary>
        private void LoadSaturation()
        {
            UInt32 current = 0;
            UInt32 max = 0;

            bool ret;

            int loopCount = 0;
            while (true)
            {
                loopCount++;

                if (loopCount > 1)
                    Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);

                ret = vcpAPI.GetSaturation(this.hMonitor, ref current, ref max);

                if (ret == true || loopCount == 11)
                    break;
            }

            Serilog.Log.Information("[DisplayWidgetCenter::LoadSaturation] LoadSaturation: " + current.ToString() + " Max: " + max.ToString());

            Action labelAction = delegate ()
            {
                if (DeviceStatus.Series == ProductLine.ProArt)
                {
                    ProArtSaturationSlider.Maximum = max;
                    ProArtSaturationSlider.Value = current;
                    CurrentSettings.Saturation = ProArtSaturationSlider.Value;
                }
                else
                {
                    SaturationSlider.Maximum = max;
                    SaturationSlider.Value = current;
                    CurrentSettings.Saturation = SaturationSlider.Value;
                }

                // Only a 254 in the current or maximum value disables the saturation group; a
                // failed read that leaves zeros just yields a 0..0 slider.
                if (current == 254 || max == 254)
                {
                    SetSaturationGroup(false);
                }
            };
            Dispatcher.Invoke(labelAction);
        }

        /// <summary>
        /// Reads hue like the other loaders but also uses the success flag. When every try fails,
        /// or the monitor reports 254 or a zero maximum, the slider falls back to a 0..100 range at
        /// 0 and the hue group is disabled.
        /// </summary>
        private void LoadHue()
        {
            // ret is captured by the delegate, so the UI code sees the result of the last attempt.
            bool ret = false;
            UInt32 current = 0;
            UInt32 max = 0;

            int loopCount = 0;
            while (true)
            {
                loopCount++;

                if (loopCount > 1)
                    Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);

                ret = vcpAPI.GetHue(this.hMonitor, ref current, ref max);

                if (ret == true || loopCount == 11)
                    break;
            }

            Serilog.Log.Information("[DisplayWidgetCenter::LoadHue] LoadHue: " + current.ToString() + " Max: " + max.ToString());

            Action labelAction = delegate ()
            {
                // Example: a failed read leaving current 0 and max 0 gives true. The slider gets
                // maximum 100 and value 0, and CurrentSettings.Hue records 0.
                bool useDefaultHueRange = (ret == false
                                                || current == 254 || max == 254
                                                    || max == 0
                                            );

                if (DeviceStatus.Series == ProductLine.ProArt)
                {
                    ProArtHueSlider.Maximum = (useDefaultHueRange == false) ? max : 100;
                    ProArtHueSlider.Value = (useDefaultHueRange == false) ? current : 0;
                    CurrentSettings.Hue = ProArtHueSlider.Value;
                }
                else
                {
                    HueSlider.Maximum = (useDefaultHueRange == false) ? max : 100;
                    HueSlider.Value = (useDefaultHueRange == false) ? current : 0;
                    CurrentSettings.Hue = HueSlider.Value;
                }

                if (useDefaultHueRange == true)
                {
                    SetHueGroup(false);
                }
            };
            Dispatcher.Invoke(labelAction);
        }

        /// <summary>
        /// Reads overdrive into the ProArt or standard slider, its text label and
        /// CurrentSettings.OD. An unusable reading disables the overdrive group.
        /// </summary>
        private void LoadOD()
        {
            UInt32 current = 0;
            UInt32 max = 0;

            bool ret;

            int loopCount = 0;
            while (true)
            {
                loopCount++;

                if (loopCount > 1)
                    Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);

                ret = vcpAPI.GetOverDrive(this.hMonitor, ref current, ref max);

                if (ret == true || loopCount == 11)
                    break;
            }

            Serilog.Log.Information("[DisplayWidgetCenter::LoadOD] LoadOD: " + current.ToString() + " Max: " + max.ToString());

            // This is computed before the delegate runs. The delegate captures current and max and
            // overwrites them with 0 and 5 in the non-ProArt branch, so a later test would see a
            // maximum of 5 and leave the group enabled.
            bool odUnsupported = (current == 254 || max == 254 || max == 0);

            Action labelAction = delegate ()
            {
                if (DeviceStatus.Series == ProductLine.ProArt)
                {
                    // ProArt takes the reported range unchanged, even when it is unusable. The
                    // label shows the value times 20, so step 3 reads "60".
                    ProArtODSlider.Maximum = max;
                    ProArtODSlider.Value = current;
                    ProArtODValue.Text = Converter.ToString((int)ProArtODSlider.Value * 20);
                    CurrentSettings.OD = ProArtODSlider.Value;
                }
                else
                {
                    // Standard sliders fall back to a 0..5 range at 0 when the reading is
                    // unusable. These assignments change the captured locals themselves, not
                    // copies.
                    if (current == 254 || max == 254 || max == 0)
                    {
                        current = 0;
                        max = 5;
                    }

                    ODSlider.Maximum = max;
                    ODSlider.Value = current;

                    // The label shows the value times 20 on MainStream devices and whenever
                    // DisplayVariables.IsNewVCP is false, so 4 shows "80". Otherwise it shows the
                    // raw step, "4".
                    if (DisplayVariables.IsNewVCP == false || DeviceStatus.Series == ProductLine.MainStream)
                        ODValue.Text = Converter.ToString((int)ODSlider.Value * 20);
                    else
                        ODValue.Text = Converter.ToString((int)ODSlider.Value);

                    CurrentSettings.OD = ODSlider.Value;
                }

                if (odUnsupported)
                {
                    SetODGroup(false);
                }
            };
            Dispatcher.Invoke(labelAction);
        }

        /// <summary>
        /// Reads gamma for the ProArt combo. The gamma code sits in the high byte of each 16-bit
        /// reading, and five codes map to combo positions 0 through 4.
        /// </summary>
        private void LoadGamma()
        {
            UInt32 current = 0;
            UInt32 max = 0;

            bool ret;
            int loopCount = 0;

            while (true)
            {
                loopCount++;

                if (loopCount > 1)
                    Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);

                ret = vcpAPI.GetGamma(this.hMonitor, ref current, ref max);

                if (ret == true || loopCount == 11)
                    break;
            }

            Serilog.Log.Information("[DisplayWidgetCenter::LoadGamma] LoadGamma: " + current.ToString() + " Max: " + max.ToString());

            // Keeps bits 8 to 15 and shifts them down. A raw reading of 0x6400 becomes 0x64, which
            // is 100 and selects index 1.
            current = (current & 0xFF00) >> 8;
            max = (max & 0xFF00) >> 8;

            Action labelAction = delegate ()
            {
                // Only 80, 100, 120, 140 and 160 are recognised. Any other code leaves the combo
                // selection and CurrentSettings.Gamma unchanged.
                switch (current)
                {
                    case 80:
                        ProArtGammaCombo.SelectedIndex = 0;
                        CurrentSettings.Gamma = 0;
                        break;

                    case 100:
                        ProArtGammaCombo.SelectedIndex = 1;
                        CurrentSettings.Gamma = 1;
                        break;

                    case 120:
                        ProArtGammaCombo.SelectedIndex = 2;
                        CurrentSettings.Gamma = 2;
                        break;

                    case 140:
                        ProArtGammaCombo.SelectedIndex = 3;
                        CurrentSettings.Gamma = 3;
                        break;

                    case 160:
                        ProArtGammaCombo.SelectedIndex = 4;
                        CurrentSettings.Gamma = 4;
                        break;
                }

                // The 254 test applies to the shifted high byte. A raw 0xFE00 triggers it, while a
                // raw 254 (0x00FE) becomes 0 and does not.
                if (current == 254 || max == 254)
                {
                    SetGammaGroup(false);
                }
            };
            Dispatcher.Invoke(labelAction);
        }

        /// <summary>
        /// Enables or disables the label, slider and value of each of the six Ace saturation colors
        /// together. A color is enabled only when isEnable is true and its aceSat...Supported flag,
        /// written by LoadAceSixColorSaturation, is true. Passing false disables all six regardless
        /// of the flags.
        /// </summary>
        private void SetAceSixColorSaturationGroup(bool isEnable)
        {
            bool redSupported = isEnable == true && aceSatRSupported == true;
            bool greenSupported = isEnable == true && aceSatGSupported == true;
            bool blueSupported = isEnable == true && aceSatBSupported == true;
            bool cyanSupported = isEnable == true && aceSatCSupported == true;
            bool magentaSupported = isEnable == true && aceSatMSupported == true;
            bool yellowSupported = isEnable == true && aceSatYSupported == true;

            AceSatRLabel.IsEnabled = redSupported;
            AceSatRSlider.IsEnabled = redSupported;
            AceSatRValue.IsEnabled = redSupported;

            AceSatGLabel.IsEnabled = greenSupported;
            AceSatGSlider.IsEnabled = greenSupported;
            AceSatGValue.IsEnabled = greenSupported;

            AceSatBLabel.IsEnabled = blueSupported;
            AceSatBSlider.IsEnabled = blueSupported;
            AceSatBValue.IsEnabled = blueSupported;

            AceSatCLabel.IsEnabled = cyanSupported;
            AceSatCSlider.IsEnabled = cyanSupported;
            AceSatCValue.IsEnabled = cyanSupported;

            AceSatMLabel.IsEnabled = magentaSupported;
            AceSatMSlider.IsEnabled = magentaSupported;
            AceSatMValue.IsEnabled = magentaSupported;

            AceSatYLabel.IsEnabled = yellowSupported;
            AceSatYSlider.IsEnabled = yellowSupported;
            AceSatYValue.IsEnabled = yellowSupported;
        }

        /// <summary>
        /// Works like SetAceSixColorSaturationGroup for the six Ace hue colors. Each color's three
        /// controls follow isEnable combined with its aceHue...Supported flag, so an unsupported
        /// color stays disabled even when isEnable is true.
        /// </summary>
        private void SetAceSixColorHueGroup(bool isEnable)
        {
            bool redSupported = isEnable == true && aceHueRSupported == true;
            bool greenSupported = isEnable == true && aceHueGSupported == true;
            bool blueSupported = isEnable == true && aceHueBSupported == true;
            bool cyanSupported = isEnable == true && aceHueCSupported == true;
            bool magentaSupported = isEnable == true && aceHueMSupported == true;
            bool yellowSupported = isEnable == true && aceHueYSupported == true;

            AceHueRLabel.IsEnabled = redSupported;
            AceHueRSlider.IsEnabled = redSupported;
            AceHueRValue.IsEnabled = redSupported;

            AceHueGLabel.IsEnabled = greenSupported;
            AceHueGSlider.IsEnabled = greenSupported;
            AceHueGValue.IsEnabled = greenSupported;

            AceHueBLabel.IsEnabled = blueSupported;
            AceHueBSlider.IsEnabled = blueSupported;
            AceHueBValue.IsEnabled = blueSupported;

            AceHueCLabel.IsEnabled = cyanSupported;
            AceHueCSlider.IsEnabled = cyanSupported;
            AceHueCValue.IsEnabled = cyanSupported;

            AceHueMLabel.IsEnabled = magentaSupported;
            AceHueMSlider.IsEnabled = magentaSupported;
            AceHueMValue.IsEnabled = magentaSupported;

            AceHueYLabel.IsEnabled = yellowSupported;
            AceHueYSlider.IsEnabled = yellowSupported;
            AceHueYValue.IsEnabled = yellowSupported;
        }

        /// <summary>
        /// Toggles the color richness label and combo. When enabling, the combo text color follows
        /// the device theme: white for ROG, black for Standard and #EBEBEB for ProArt; any other
        /// theme keeps its current Foreground. Disabling always sets gray #5E5E5E.
        /// </summary>
        private void SetAceColorRichnessGroup(bool isEnable)
        {
            AceColorRichnessLabel.IsEnabled = isEnable;
            AceColorRichnessCombo.IsEnabled = isEnable;

            if (isEnable == true)
            {
                if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                    AceColorRichnessCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
                else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                    AceColorRichnessCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                    AceColorRichnessCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EBEBEB"));
            }
            else
            {
                AceColorRichnessCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#5E5E5E"));
            }
        }

        /// <summary>
        /// Toggles the Ace gamma label and combo together. LoadAceGamma calls it with false when
        /// the decoded maximum is unusable.
        /// </summary>
        private void SetAceGammaGroup(bool isEnable)
        {
            AceGammaLabel.IsEnabled = isEnable;
            AceGammaCombo.IsEnabled = isEnable;
        }

        /// <summary>
        /// Uses the same high-byte gamma decoding as LoadGamma, but drives AceGammaCombo and
        /// CurrentSettings.AceGamma. It disables the group on the decoded maximum being 254 or 0,
        /// and does not test the current value.
        /// </summary>
        private void LoadAceGamma()
        {
            UInt32 current = 0;
            UInt32 max = 0;

            bool ret;
            int loopCount = 0;

            while (true)
            {
                loopCount++;

                if (loopCount > 1)
                    Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);

                ret = vcpAPI.GetGamma(this.hMonitor, ref current, ref max);

                if (ret == true || loopCount == 11)
                    break;
            }

            current = (current & 0xFF00) >> 8;
            max = (max & 0xFF00) >> 8;

            Action labelAction = delegate ()
            {
                switch (current)
                {
                    case 80:
                        AceGammaCombo.SelectedIndex = 0;
                        CurrentSettings.AceGamma = 0;
                        break;

                    case 100:
                        AceGammaCombo.SelectedIndex = 1;
                        CurrentSettings.AceGamma = 1;
                        break;

                    case 120:
                        AceGammaCombo.SelectedIndex = 2;
                        CurrentSettings.AceGamma = 2;
                        break;

                    case 140:
                        AceGammaCombo.SelectedIndex = 3;
                        CurrentSettings.AceGamma = 3;
                        break;

                    case 160:
                        AceGammaCombo.SelectedIndex = 4;
                        CurrentSettings.AceGamma = 4;
                        break;
                }

                // After decoding, a maximum of 0 means the high byte of max was empty, for example
                // when all reads failed and max kept its starting 0. That case disables the Ace
                // gamma controls too.
                if (max == 254 || max == 0)
                {
                    SetAceGammaGroup(false);
                }
            };
            Dispatcher.Invoke(labelAction);
        }

        /// <summary>
        /// Decodes gamma the same way for the gaming GammaCombo. It sets only the selection and
        /// writes nothing to CurrentSettings.
        /// </summary>
        private void LoadGammaComboForGaming()
        {
            UInt32 current = 0;
            UInt32 max = 0;

            bool ret;
            int loopCount = 0;

            while (true)
            {
                loopCount++;

                if (loopCount > 1)
                    Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);

                ret = vcpAPI.GetGamma(this.hMonitor, ref current, ref max);

                if (ret == true || loopCount == 11)
                    break;
            }

            current = (current & 0xFF00) >> 8;
            max = (max & 0xFF00) >> 8;

            Action labelAction = delegate ()
            {
                switch (current)
                {
                    case 80:
                        GammaCombo.SelectedIndex = 0;
                        break;
                    case 100:
                        GammaCombo.SelectedIndex = 1;
                        break;
                    case 120:
                        GammaCombo.SelectedIndex = 2;
                        break;
                    case 140:
                        GammaCombo.SelectedIndex = 3;
                        break;
                    case 160:
                        GammaCombo.SelectedIndex = 4;
                        break;
                }

                // The same maximum test as LoadAceGamma: a decoded 254 or 0 disables the gaming
                // gamma label and combo through SetGammaComboGroup.
                if (max == 254 || max == 0)
                {
                    SetGammaComboGroup(false);
                }
            };
            Dispatcher.Invoke(labelAction);
        }

        private void SetGammaComboGroup(bool isEnable)
        {
            GammaLabel.IsEnabled = isEnable;
            GammaCombo.IsEnabled = isEnable;
        }

        /// <summary>
        /// Formats a six-color slider value for display. When the hardware maximum is 60, the 0..60
        /// range is shown centered on 30 with an explicit plus sign: 45 shows "+15", 30 shows "0"
        /// and 10 shows "-20". Any other maximum shows the value truncated to an integer, so 37.8
        /// shows "37".
        /// </summary>
        private string FormatAceSixColorValue(double value, uint hwMax)
        {
            if (hwMax == 60)
            {
                int displayValue = (int)value - 30;
                return displayValue > 0 ? "+" + displayValue.ToString() : displayValue.ToString();
            }

            return ((int)value).ToString();
        }

        /// <summary>
        /// Reads saturation for the six Ace colors in the order red, yellow, green, cyan, blue,
        /// magenta, with up to four tries each. For each color it keeps the low byte of value and
        /// maximum, and stores the maximum in the aceSat...HwMax field. A color is marked supported
        /// only if a read succeeded and the maximum is neither 254 nor 0. Unsupported colors get
        /// value 0 and disabled controls; supported ones are not re-enabled here.
        /// </summary>
        private void LoadAceSixColorSaturation()
        {
            UInt32 current = 0;
            UInt32 satR = 50;
            UInt32 satY = 50;
            UInt32 satG = 50;
            UInt32 satC = 50;
            UInt32 satB = 50;
            UInt32 satM = 50;
            // The maxima start from the stored hardware maxima and are passed by ref. A color
            // whose reads all fail keeps whatever the last call left, and that value is written
            // back to the field below.
            UInt32 maxR = aceSatRHwMax;
            UInt32 maxY = aceSatYHwMax;
            UInt32 maxG = aceSatGHwMax;
            UInt32 maxC = aceSatCHwMax;
            UInt32 maxB = aceSatBHwMax;
            UInt32 maxM = aceSatMHwMax;
            bool ret = false;

            // i runs from 0 to 3, giving four attempts with up to three sleeps, fewer than the
            // eleven attempts the single-value loaders make.
            for (int i = 0; i <= 3; i++)
            {
                if (i > 0)
                    Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);

                // current is shared by all six reads and overwritten on each call. Only a
                // successful read copies it into that color's value.
                ret = vcpAPI.GetRedSaturation(this.hMonitor, ref current, ref maxR);

                if (ret == true)
                    break;
            }

            bool satRSupported = ret;

            if (ret)
            {
                // Only the low byte is kept here, the opposite of the gamma decoding. A raw 0x0132
                // becomes 0x32, which is 50.
                current &= 0xFF;
                maxR &= 0xFF;
                satR = current;
            }

            // ret is reset so that each color's support is judged only by its own reads.
            ret = false;
            for (int i = 0; i <= 3; i++)
            {
                if (i > 0)
                    Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);

                ret = vcpAPI.GetYellowSaturation(this.hMonitor, ref current, ref maxY);

                if (ret == true)
                    break;
            }

            bool satYSupported = ret;

            if (ret)
            {
                current &= 0xFF;
                maxY &= 0xFF;
                satY = current;
            }

            ret = false;
            for (int i = 0; i <= 3; i++)
            {
                if (i > 0)
                    Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);

                ret = vcpAPI.GetGreenSaturation(this.hMonitor, ref current, ref maxG);

                if (ret == true)
                    break;
            }

            bool satGSupported = ret;

            if (ret)
            {
                current &= 0xFF;
                maxG &= 0xFF;
                satG = current;
            }

            ret = false;
            for (int i = 0; i <= 3; i++)
            {
                if (i > 0)
                    Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);

                ret = vcpAPI.GetCyanSaturation(this.hMonitor, ref current, ref maxC);

                if (ret == true)
                    break;
            }

            bool satCSupported = ret;

            if (ret)
            {
                current &= 0xFF;
                maxC &= 0xFF;
                satC = current;
            }

            ret = false;
            for (int i = 0; i <= 3; i++)
            {
                if (i > 0)
                    Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);

                ret = vcpAPI.GetBlueSaturation(this.hMonitor, ref current, ref maxB);

                if (ret == true)
                    break;
            }

            bool satBSupported = ret;

            if (ret)
            {
                current &= 0xFF;
                maxB &= 0xFF;
                satB = current;
            }

            ret = false;
            for (int i = 0; i <= 3; i++)
            {
                if (i > 0)
                    Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);

                ret = vcpAPI.GetMagentaSaturation(this.hMonitor, ref current, ref maxM);

                if (ret == true)
                    break;
            }

            bool satMSupported = ret;

            if (ret)
            {
                current &= 0xFF;
                maxM &= 0xFF;
                satM = current;
            }

            aceSatRHwMax = maxR;
            aceSatYHwMax = maxY;
            aceSatGHwMax = maxG;
            aceSatCHwMax = maxC;
            aceSatBHwMax = maxB;
            aceSatMHwMax = maxM;
            // A color counts as supported only when its read succeeded and its masked maximum is
            // neither 254 nor 0. A successful read with maximum 60 is supported; one with maximum
            // 254 is not.
            aceSatRSupported = maxR == 254 || maxR == 0 ? false : satRSupported;
            aceSatYSupported = maxY == 254 || maxY == 0 ? false : satYSupported;
            aceSatGSupported = maxG == 254 || maxG == 0 ? false : satGSupported;
            aceSatCSupported = maxC == 254 || maxC == 0 ? false : satCSupported;
            aceSatBSupported = maxB == 254 || maxB == 0 ? false : satBSupported;
            aceSatMSupported = maxM == 254 || maxM == 0 ? false : satMSupported;

            // Unsupported colors are stored and shown as 0, replacing any value read or assumed
            // for them.
            if (aceSatRSupported == false)
                satR = 0;

            if (aceSatYSupported == false)
                satY = 0;

            if (aceSatGSupported == false)
                satG = 0;

            if (aceSatCSupported == false)
                satC = 0;

            if (aceSatBSupported == false)
                satB = 0;

            if (aceSatMSupported == false)
                satM = 0;

            // On the UI thread, the slider maxima are set first, then the values, then
            // CurrentSettings, and finally unsupported colors are disabled.
            Action labelAction = delegate ()
            {
                AceSatRSlider.Maximum = maxR;
                AceSatYSlider.Maximum = maxY;
                AceSatGSlider.Maximum = maxG;
                AceSatCSlider.Maximum = maxC;
                AceSatBSlider.Maximum = maxB;
                AceSatMSlider.Maximum = maxM;

                AceSatRSlider.Value = satR;
                AceSatYSlider.Value = satY;
                AceSatGSlider.Value = satG;
                AceSatCSlider.Value = satC;
                AceSatBSlider.Value = satB;
                AceSatMSlider.Value = satM;

                CurrentSettings.AceSatR = satR;
                CurrentSettings.AceSatY = satY;
                CurrentSettings.AceSatG = satG;
                CurrentSettings.AceSatC = satC;
                CurrentSettings.AceSatB = satB;
                CurrentSettings.AceSatM = satM;

                // This block only disables controls. A color that is now supported keeps whatever
                // enabled state it had; SetAceSixColorSaturationGroup enables controls from the
                // flags.
                if (aceSatRSupported == false)
                {
                    AceSatRLabel.IsEnabled = false;
                    AceSatRSlider.IsEnabled = false;
                    AceSatRValue.IsEnabled = false;
                }

                if (aceSatYSupported == false)
                {
                    AceSatYLabel.IsEnabled = false;
                    AceSatYSlider.IsEnabled = false;
                    AceSatYValue.IsEnabled = false;
                }

                if (aceSatGSupported == false)
                {
                    AceSatGLabel.IsEnabled = false;
                    AceSatGSlider.IsEnabled = false;
                    AceSatGValue.IsEnabled = false;
                }

                if (aceSatCSupported == false)
                {
                    AceSatCLabel.IsEnabled = false;
                    AceSatCSlider.IsEnabled = false;
                    AceSatCValue.IsEnabled = false;
                }

                if (aceSatBSupported == false)
                {
                    AceSatBLabel.IsEnabled = false;
                    AceSatBSlider.IsEnabled = false;
                    AceSatBValue.IsEnabled = false;
                }

                if (aceSatMSupported == false)
                {
                    AceSatMLabel.IsEnabled = false;
                    AceSatMSlider.IsEnabled = false;
                    AceSatMValue.IsEnabled = false;
                }
            };
            Dispatcher.Invoke(labelAction);
        }
    }
}
