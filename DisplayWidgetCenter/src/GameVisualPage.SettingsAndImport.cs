/*
 * Handles three jobs for the game visual page: reshaping the mode and adjustment controls when
 * power saving turns on or off, copying control values into the settings snapshots, and importing
 * a saved settings file into one or more monitors. CheckPowerSaving uses
 * DisplayVariables.IsSetPowerModeDone to notice a change of state, and IsReCheckPowerStatus to
 * force the work to run again. After a return to normal level it reads the monitor's display mode
 * and checks the matching mode button. Import_Click reads and parses the file, then either sends a
 * newer-layout Ace file to the monitors the user picks through ImportToSelectedAceDestinations, or
 * checks the model and display mode before writing to the current monitor.
 */
using DisplayWidget.AIGameVisual;
using DisplayWidgetCenter;
using Microsoft.Win32;
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading; 
using System.Windows.Interop;
using System.Windows.Documents;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// GameVisualPage.xaml 的互動邏輯
    /// </summary>
    public partial class GameVisualPage : BasePage
    {
        /*======================================================***

                    CheckPowerSaving

        ***======================================================*/
        private void CheckPowerSaving(bool powerFlag)
        {
            // Filled by reference through vcpAPI.GetDisplayMode in the normal-level branch only;
            // the power-saving branch never reads it.
            uint currentModeSetting = 0;
            uint currentModeSettingValue = 0;  // For B series default mode use 

            // True applies the power-saving layout and false restores the normal layout; both
            // branches end by clearing IsReCheckPowerStatus.
            if (powerFlag == true)
            {
                // This works as an edge detector: the layout is applied only on the change from
                // not done to done, or when IsReCheckPowerStatus forces a redo. A second call with
                // true does nothing but set the flag again.
                if ((DisplayVariables.IsSetPowerModeDone == false) || (IsReCheckPowerStatus == true))
                {
                    // The same three flag writes open the normal-level branch, so both state
                    // changes mark the power/HDR change and reset the settings-changed tracking
                    // before the UI is touched.
                    DisplayVariables.IsPowerAndHDRChanged = true;
                    UserVariables.UIsSettingsChanged = false;
                    UserVariables.UIsPreviousOrNextMode = 1;

                    Serilog.Log.Information($"[DisplayWidgetCenter::CheckPowerSaving] Set PowerSaving ON, PowerFlag: {powerFlag.ToString()}");
                    
                    // Dispatcher.Invoke runs each call on the UI thread and waits for it, so the
                    // main window sees SystemSettings and then TabControl updated with powerFlag
                    // before the page changes its own controls.
                    this.Dispatcher.Invoke(() => { mainWindow.CallFromPage(MainWindow.ControlBehavior.GameVisual, MainWindow.ControlBehavior.SystemSettings, 1, 0, "", "", powerFlag, false); });
                    this.Dispatcher.Invoke(() => { mainWindow.CallFromPage(MainWindow.ControlBehavior.GameVisual, MainWindow.ControlBehavior.TabControl, 1, 0, "", "", powerFlag, false); });

                    // NonB gets the strictest layout: BackUp and Racing are checked, every mode
                    // button is disabled, and brightness is the only adjustment group left
                    // enabled.
                    if (DeviceStatus.Series == ProductLine.NonB) // 240 Y & B NB/90 Series
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            BackUp.IsChecked = true;
                            Racing.IsChecked = true;
                        }));

                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            Cinema.IsEnabled = false;
                            Scenery.IsEnabled = false;
                            SRGB.IsEnabled = false;
                            User.IsEnabled = false;
                            Racing.IsEnabled = false;
                            RTS.IsEnabled = false;
                            FPS.IsEnabled = false;
                            MOBA.IsEnabled = false;
                            // The Ai button is disabled only when AI mode is on and the engine is
                            // ready; in any other case its state is left as it was.
                            if (isAIModeEnable && isAiEngineReady)
                            {
                                Ai.IsEnabled = false;
                            }

                            SetBrightnessGroup(true);
                            SetContrastGroup(false);
                            SetSaturationGroup(false);
                            SetHueGroup(false);
                            SetODGroup(false);
                            SetBlueFilterGroup(false);
                            SetRedColorGroup(false);
                            SetGreenColorGroup(false);
                            SetBlueColorGroup(false);
                            SetASCRGroup(false);
                            SetShadowBoostGroup(false);
                            SetColorTempGroup(false);
                        }));
                    }
                    else if (DeviceStatus.Series == ProductLine.Ace)
                    {
                        // Ace checks BackUp and FPS1, and all of its disabling is left to
                        // ApplyAcePowerSavingLock inside the same UI-thread call.
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            BackUp.IsChecked = true;
                            FPS1.IsChecked = true;
                            ApplyAcePowerSavingLock();
                        }));
                    }
                    else if ((DeviceStatus.Series == ProductLine.MainStream) || (DeviceStatus.Series == ProductLine.Portable)) // 244 B Series
                    {
                        // MainStream and Portable check RTS and disable the mode buttons but leave
                        // the adjustment groups as they are. A series that matches none of these
                        // branches, such as ProArt, gets only the flag writes, the main-window
                        // calls and LoadBrightness.
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            RTS.IsChecked = true;
                        }));

                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            Cinema.IsEnabled = false;
                            Scenery.IsEnabled = false;
                            SRGB.IsEnabled = false;
                            User.IsEnabled = false;
                            Racing.IsEnabled = false;
                            RTS.IsEnabled = false;
                            FPS.IsEnabled = false;
                            MOBA.IsEnabled = false;
                        }));
                    }

                    // Runs for every series once the layout change is done, so the brightness
                    // control shows the monitor's power-saving level.
                    LoadBrightness();
                }

                // Set even when the guard above skipped the work, which keeps the flag matching
                // powerFlag.
                DisplayVariables.IsSetPowerModeDone = true;
            }
            else
            {
                // Undoes power saving only if it was applied earlier or a recheck is forced. A
                // normal-level call with nothing to undo falls straight through to clearing the
                // flag.
                if ((DisplayVariables.IsSetPowerModeDone == true) || (IsReCheckPowerStatus == true))
                {
                    DisplayVariables.IsPowerAndHDRChanged = true;
                    UserVariables.UIsSettingsChanged = false;
                    UserVariables.UIsPreviousOrNextMode = 1;

                    Serilog.Log.Information($"[DisplayWidgetCenter::CheckPowerSaving] Back to Normal Level, PowerFlag: {powerFlag.ToString()}");
                    this.Dispatcher.Invoke(() => { mainWindow.CallFromPage(MainWindow.ControlBehavior.GameVisual, MainWindow.ControlBehavior.SystemSettings, 1, 0, "", "", powerFlag, false); });
                    this.Dispatcher.Invoke(() => { mainWindow.CallFromPage(MainWindow.ControlBehavior.GameVisual, MainWindow.ControlBehavior.TabControl, 1, 0, "", "", powerFlag, false); });

                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        // Re-enables every mode button and a fixed set of groups. Saturation, hue
                        // and ASCR stay disabled even at normal level.
                        SetAllSplendidModeEnable(true);

                        SetBrightnessGroup(true);
                        SetContrastGroup(true);
                        SetSaturationGroup(false);
                        SetHueGroup(false);
                        SetODGroup(true);
                        SetBlueFilterGroup(true);
                        SetRedColorGroup(true);
                        SetGreenColorGroup(true);
                        SetBlueColorGroup(true);
                        SetASCRGroup(false);
                        SetShadowBoostGroup(true);
                        SetColorTempGroup(true);
                    }));

                    // Ace re-enables its three FPS buttons and colour richness, then reloads its
                    // own settings from the monitor so the re-enabled controls show current
                    // values.
                    if (DeviceStatus.Series == ProductLine.Ace)
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            FPS1.IsEnabled = true;
                            FPS2.IsEnabled = true;
                            FPS3.IsEnabled = true;

                            SetAceColorRichnessGroup(true);
                        }));

                        LoadVRR();
                        LoadELMB();
                        LoadOLEDAntiFlicker();
                        LoadAspectControl();
                        LoadAceGamma();
                        LoadAceSixColorSaturation();
                        LoadAceSixColorHue();
                        LoadVividPixel();
                    }

                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        // BackUp is checked on every series before the monitor's mode is read. It
                        // stays checked if the mode value matches no case below.
                        BackUp.IsChecked = true;
                    }));

                    // Up to four attempts (i = 0 to 3) at reading the display mode, stopping at
                    // the first success. If all four fail, the code carries on with whatever
                    // currentModeSetting holds.
                    for (int i = 0; i <= 3; i++)
                    {
                        bool result = vcpAPI.GetDisplayMode(hMonitor, ref currentModeSetting, ref currentModeSettingValue, DeviceStatus.Series);

                        if (result == true)
                        {
                            break;
                        }
                    }

                    // Outside ProArt only the low byte is the mode. For example 0x0203 & 0xFF
                    // gives 0x03, which is then matched against DisplayDefaultMode. ProArt keeps
                    // the full value.
                    if (DeviceStatus.Series != ProductLine.ProArt)
                    {
                        currentModeSetting = (currentModeSetting & 0b11111111);
                    }

                    // The value returned by CheckAndSetSRGBMode replaces the masked mode and is
                    // the one the switches below match on.
                    currentModeSetting = vcpAPI.CheckAndSetSRGBMode(DeviceStatus.Series, DisplayVariables.IsSRGBCalibration, currentModeSetting);

                    // NonB and Ace share the widest mapping, including the FPS1–FPS3 and
                    // User2/User3 buttons.
                    if ((DeviceStatus.Series == ProductLine.NonB) || (DeviceStatus.Series == ProductLine.Ace)) // 240 Y & B NB/90 Series
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            switch (currentModeSetting)
                            {
                                case (uint)DisplayDefaultMode.Cinema:
                                    Cinema.IsChecked = true;
                                    break;
                                case (uint)DisplayDefaultMode.Scenery:
                                    Scenery.IsChecked = true;
                                    break;
                                case (uint)DisplayDefaultMode.SRGB:
                                    SRGB.IsChecked = true;
                                    break;
                                case (uint)DisplayDefaultMode.User:
                                    User.IsChecked = true;
                                    break;
                                case (uint)DisplayDefaultMode.Racing:
                                    Racing.IsChecked = true;
                                    break;
                                case (uint)DisplayDefaultMode.RTS:
                                    RTS.IsChecked = true;
                                    break;
                                case (uint)DisplayDefaultMode.FPS:
                                    FPS.IsChecked = true;
                                    break;
                                case (uint)DisplayDefaultMode.MOBA:
                                    MOBA.IsChecked = true;
                                    break;
                                // Daltonism has no button of its own here and is shown by checking
                                // the SRGB button.
                                case (uint)DisplayDefaultMode.Daltonism:
                                    SRGB.IsChecked = true;
                                    break;
                                case (uint)DisplayDefaultMode.FPS1:
                                    FPS1.IsChecked = true;
                                    break;
                                case (uint)DisplayDefaultMode.FPS2:
                                    FPS2.IsChecked = true;
                                    break;
                                case (uint)DisplayDefaultMode.FPS3:
                                    FPS3.IsChecked = true;
                                    break;
                                case (uint)DisplayDefaultMode.User2:
                                    User2.IsChecked = true;
                                    break;
                                case (uint)DisplayDefaultMode.User3:
                                    User3.IsChecked = true;
                                    break;
                                // An unknown mode checks nothing more, so BackUp stays selected,
                                // except in debug mode, where Racing is checked as a fallback.
                                default:
                                    if (MainWindow.IsDebugMode)
                                    {
                                        Racing.IsChecked = true;
                                    }
                                    break;

                            }
                        }));

                        LoadBrightness();
                    }
                    else if ((DeviceStatus.Series == ProductLine.MainStream) || (DeviceStatus.Series == ProductLine.Portable)) // 244 B Series
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            switch (currentModeSetting)
                            {
                                case (uint)DisplayDefaultMode.Cinema:
                                    Cinema.IsChecked = true;
                                    break;
                                case (uint)DisplayDefaultMode.Scenery:
                                    Scenery.IsChecked = true;
                                    break;
                                case (uint)DisplayDefaultMode.SRGB:
                                    SRGB.IsChecked = true;
                                    break;
                                case (uint)DisplayDefaultMode.User: // B series reports RTS and User swapped
                                    RTS.IsChecked = true;
                                    break;
                                case (uint)DisplayDefaultMode.Racing:
                                    Racing.IsChecked = true;
                                    break;
                                // The other half of the swap: an RTS value checks the User button.
                                case (uint)DisplayDefaultMode.RTS:
                                    User.IsChecked = true;
                                    break;
                                case (uint)DisplayDefaultMode.FPS:
                                    FPS.IsChecked = true;
                                    break;
                                case (uint)DisplayDefaultMode.MOBA:
                                    MOBA.IsChecked = true;
                                    break;
                                default:
                                    if (MainWindow.IsDebugMode)
                                    {
                                        Racing.IsChecked = true;
                                    }
                                    break;
                            }
                        }));

                        LoadBrightness();
                    }
                    else if (DeviceStatus.Series != ProductLine.ProArt)
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            switch (currentModeSetting)
                            {
                                case (uint)DisplayDefaultMode.Cinema:
                                    Cinema.IsChecked = true;
                                    break;
                                case (uint)DisplayDefaultMode.Scenery:
                                    Scenery.IsChecked = true;
                                    break;
                                case (uint)DisplayDefaultMode.SRGB:
                                    SRGB.IsChecked = true;
                                    break;
                                case (uint)DisplayDefaultMode.User:
                                    User.IsChecked = true;
                                    break;
                                case (uint)DisplayDefaultMode.Racing:
                                    Racing.IsChecked = true;
                                    break;
                                case (uint)DisplayDefaultMode.RTS:
                                    RTS.IsChecked = true;
                                    break;
                                case (uint)DisplayDefaultMode.FPS:
                                    FPS.IsChecked = true;
                                    break;
                                case (uint)DisplayDefaultMode.MOBA:
                                    MOBA.IsChecked = true;
                                    break;
                                default:
                                    if (MainWindow.IsDebugMode)
                                    {
                                        Racing.IsChecked = true;
                                    }
                                    break;
                            }
                        }));

                        LoadBrightness();
                    }
                }

                // Cleared whether or not the guard ran, so a later true call counts as a new
                // change into power saving.
                DisplayVariables.IsSetPowerModeDone = false;
            }

            // A recheck request covers one call only.
            IsReCheckPowerStatus = false;
        }

        /// <summary>
        /// Takes a snapshot of the live control values into PreviousSettings. ProArt reads its
        /// ProArt-prefixed controls; every other series reads the shared controls, plus the Ace
        /// colour controls on Ace. Unlike SaveSettings, it does not capture Signal or Backlight for
        /// ProArt.
        /// </summary>
        private void ApplyUserSettings()
        {
            if (DeviceStatus.Series == ProductLine.ProArt)
            {
                PreviousSettings.Sharpness = ProArtSharpnessSlider.Value;
                PreviousSettings.OD = ProArtODSlider.Value;
                PreviousSettings.BlueFilter = ProArtBlueFilterSlider.Value;
                // SelectedIndex is -1 when nothing is selected, and the unchecked cast turns that
                // into uint.MaxValue. The same holds for every combo index cast in this file.
                PreviousSettings.InputRange = (uint)ProArtInputRangeCombo.SelectedIndex;
                PreviousSettings.Orient = (uint)ProArtRotationCombo.SelectedIndex;
                PreviousSettings.Brightness = ProArtBrightnessSlider.Value;
                PreviousSettings.Contrast = ProArtContrastSlider.Value;
                PreviousSettings.Saturation = ProArtSaturationSlider.Value;
                PreviousSettings.Hue = ProArtHueSlider.Value;
                PreviousSettings.ColorTemp = (uint)ProArtColorTempCombo.SelectedIndex;
                PreviousSettings.Gamma = (uint)ProArtGammaCombo.SelectedIndex; ;
                PreviousSettings.RedGain = ProArtColorRSlider.Value;
                PreviousSettings.GreenGain = ProArtColorGSlider.Value;
                PreviousSettings.BlueGain = ProArtColorBSlider.Value;
                PreviousSettings.RedOffset = ProArtOffsetRSlider.Value;
                PreviousSettings.GreenOffset = ProArtOffsetGSlider.Value;
                PreviousSettings.BlueOffset = ProArtOffsetBSlider.Value;
            }
            else
            {
                PreviousSettings.Brightness = BrightnessSlider.Value;
                PreviousSettings.Contrast = ContrastSlider.Value;
                PreviousSettings.OD = ODSlider.Value;
                PreviousSettings.BlueFilter = BlueFilterSlider.Value;
                PreviousSettings.ShadowBoost = GetShadowBoostUIValue();
                PreviousSettings.ELMB = GetELMBUIValue();
                PreviousSettings.Orient = (uint)RotationCombo.SelectedIndex;
                PreviousSettings.Saturation = SaturationSlider.Value;
                PreviousSettings.Hue = HueSlider.Value;

                // IsChecked is a bool?, so an unchecked or indeterminate (null) box is stored as
                // false.
                if (FrameRateBoostCB.IsChecked == true)
                {
                    PreviousSettings.FrameRateBoost = true;
                }
                else
                {
                    PreviousSettings.FrameRateBoost = false;
                }

                if (ASCRCB_STD.IsChecked == true)
                {
                    PreviousSettings.ASCR = true;
                }
                else
                {
                    PreviousSettings.ASCR = false;
                }

                // On NonB the colour temperature comes from ColorTempCombo for names containing
                // "VG", matched case-insensitively through ToUpper, and from GamingColorTempCombo
                // for all other names.
                if (DeviceStatus.Series == ProductLine.NonB)
                {
                    if (DeviceStatus.DeviceName.ToUpper().Contains("VG"))
                    {
                        PreviousSettings.ColorTemp = (uint)ColorTempCombo.SelectedIndex;
                    }
                    else
                    {
                        PreviousSettings.ColorTemp = (uint)GamingColorTempCombo.SelectedIndex;
                    }
                }
                else if (DeviceStatus.Series == ProductLine.ProArt)
                {
                    PreviousSettings.ColorTemp = (uint)ProArtColorTempCombo.SelectedIndex;
                }
                else
                {
                    PreviousSettings.ColorTemp = (uint)ColorTempCombo.SelectedIndex;
                }

                PreviousSettings.RedGain = ColorRSlider.Value;
                PreviousSettings.GreenGain = ColorGSlider.Value;
                PreviousSettings.BlueGain = ColorBSlider.Value;

                if (DeviceStatus.Series == ProductLine.Ace)
                {
                    PreviousSettings.ColorRichness = (uint)AceColorRichnessCombo.SelectedIndex;
                    PreviousSettings.AceGamma = (uint)AceGammaCombo.SelectedIndex;
                    PreviousSettings.AceSatR = AceSatRSlider.Value;
                    PreviousSettings.AceSatG = AceSatGSlider.Value;
                    PreviousSettings.AceSatB = AceSatBSlider.Value;
                    PreviousSettings.AceSatC = AceSatCSlider.Value;
                    PreviousSettings.AceSatM = AceSatMSlider.Value;
                    PreviousSettings.AceSatY = AceSatYSlider.Value;
                    PreviousSettings.AceHueR = AceHueRSlider.Value;
                    PreviousSettings.AceHueG = AceHueGSlider.Value;
                    PreviousSettings.AceHueB = AceHueBSlider.Value;
                    PreviousSettings.AceHueC = AceHueCSlider.Value;
                    PreviousSettings.AceHueM = AceHueMSlider.Value;
                    PreviousSettings.AceHueY = AceHueYSlider.Value;
                }
            }

            // Both flags are reset the same way as in SaveSettings and CheckPowerSaving, which
            // marks the snapshot as matching the controls.
            UserVariables.UIsSettingsChanged = false;
            UserVariables.UIsPreviousOrNextMode = 1;
        }

        /// <summary>
        /// Does the same capture as ApplyUserSettings but into CurrentSettings. ProArt also records
        /// Signal and Backlight here.
        /// </summary>
        private void SaveSettings()
        {
            if (DeviceStatus.Series == ProductLine.ProArt)
            {
                // Only here is Sharpness cast to uint, and the cast truncates toward zero, so a
                // slider value of 7.9 is stored as 7.
                CurrentSettings.Sharpness = (uint)ProArtSharpnessSlider.Value;
                CurrentSettings.OD = ProArtODSlider.Value;
                CurrentSettings.BlueFilter = ProArtBlueFilterSlider.Value;
                CurrentSettings.InputRange = (uint)ProArtInputRangeCombo.SelectedIndex;
                CurrentSettings.Orient = (uint)ProArtRotationCombo.SelectedIndex;
                CurrentSettings.Brightness = ProArtBrightnessSlider.Value;
                CurrentSettings.Contrast = ProArtContrastSlider.Value;
                CurrentSettings.Saturation = ProArtSaturationSlider.Value;
                CurrentSettings.Hue = ProArtHueSlider.Value;
                CurrentSettings.ColorTemp = (uint)ProArtColorTempCombo.SelectedIndex;
                CurrentSettings.Gamma = (uint)ProArtGammaCombo.SelectedIndex; ;
                CurrentSettings.RedGain = ProArtColorRSlider.Value;
                CurrentSettings.GreenGain = ProArtColorGSlider.Value;
                CurrentSettings.BlueGain = ProArtColorBSlider.Value;
                CurrentSettings.RedOffset = ProArtOffsetRSlider.Value;
                CurrentSettings.GreenOffset = ProArtOffsetGSlider.Value;
                CurrentSettings.BlueOffset = ProArtOffsetBSlider.Value;
                CurrentSettings.Signal = ProArtSignalSlider.Value;
                CurrentSettings.Backlight = (uint)ProArtBacklightCombo.SelectedIndex;
            }
            else
            {
                CurrentSettings.Brightness = BrightnessSlider.Value;
                CurrentSettings.Contrast = ContrastSlider.Value;
                CurrentSettings.OD = ODSlider.Value;
                CurrentSettings.BlueFilter = BlueFilterSlider.Value;
                CurrentSettings.ShadowBoost = GetShadowBoostUIValue();
                CurrentSettings.ELMB = GetELMBUIValue();
                CurrentSettings.Orient = (uint)RotationCombo.SelectedIndex;
                CurrentSettings.Saturation = SaturationSlider.Value;
                CurrentSettings.Hue = HueSlider.Value;

                if (FrameRateBoostCB.IsChecked == true)
                {
                    CurrentSettings.FrameRateBoost = true;
                }
                else
                {
                    CurrentSettings.FrameRateBoost = false;
                }

                if (ASCRCB_STD.IsChecked == true)
                {
                    CurrentSettings.ASCR = true;
                }
                else
                {
                    CurrentSettings.ASCR = false;
                }

                // On NonB, VG model names take ColorTempCombo and all other names take the gaming
                // colour temperature combo.
                if (DeviceStatus.Series == ProductLine.NonB)
                {
                    if (DeviceStatus.DeviceName.ToUpper().Contains("VG"))
                    {
                        CurrentSettings.ColorTemp = (uint)ColorTempCombo.SelectedIndex;
                    }
                    else
                    {
                        CurrentSettings.ColorTemp = (uint)GamingColorTempCombo.SelectedIndex;
                    }
                }
                else
                {
                    CurrentSettings.ColorTemp = (uint)ColorTempCombo.SelectedIndex;
                }

                CurrentSettings.RedGain = ColorRSlider.Value;
                CurrentSettings.GreenGain = ColorGSlider.Value;
                CurrentSettings.BlueGain = ColorBSlider.Value;

                if (DeviceStatus.Series == ProductLine.Portable)
                {
                    CurrentSettings.Orient = (uint)RotationCombo.SelectedIndex;
                }

                if (DeviceStatus.Series == ProductLine.Ace)
                {
                    CurrentSettings.ColorRichness = (uint)AceColorRichnessCombo.SelectedIndex;
                    CurrentSettings.AceGamma = (uint)AceGammaCombo.SelectedIndex;
                    CurrentSettings.AceSatR = AceSatRSlider.Value;
                    CurrentSettings.AceSatG = AceSatGSlider.Value;
                    CurrentSettings.AceSatB = AceSatBSlider.Value;
                    CurrentSettings.AceSatC = AceSatCSlider.Value;
                    CurrentSettings.AceSatM = AceSatMSlider.Value;
                    CurrentSettings.AceSatY = AceSatYSlider.Value;
                    CurrentSettings.AceHueR = AceHueRSlider.Value;
                    CurrentSettings.AceHueG = AceHueGSlider.Value;
                    CurrentSettings.AceHueB = AceHueBSlider.Value;
                    CurrentSettings.AceHueC = AceHueCSlider.Value;
                    CurrentSettings.AceHueM = AceHueMSlider.Value;
                    CurrentSettings.AceHueY = AceHueYSlider.Value;
                }
            }

            UserVariables.UIsSettingsChanged = false;
            UserVariables.UIsPreviousOrNextMode = 1;
        }

        /// <summary>
        /// Copies CurrentSettings into PreviousSettings field by field without touching the UI or
        /// the monitor. MainStream and Portable receive only the shared fields copied first.
        /// </summary>
        private void SaveCurrentSettingsToPreviousSettings()
        {
            PreviousSettings.Brightness = CurrentSettings.Brightness;
            PreviousSettings.Contrast = CurrentSettings.Contrast;
            PreviousSettings.OD = CurrentSettings.OD;
            PreviousSettings.BlueFilter = CurrentSettings.BlueFilter;
            PreviousSettings.ShadowBoost = CurrentSettings.ShadowBoost;
            PreviousSettings.ELMB = CurrentSettings.ELMB;
            PreviousSettings.FrameRateBoost = CurrentSettings.FrameRateBoost;
            PreviousSettings.Orient = CurrentSettings.Orient;
            PreviousSettings.Saturation = CurrentSettings.Saturation;
            PreviousSettings.Hue = CurrentSettings.Hue;
            PreviousSettings.ASCR = CurrentSettings.ASCR;
            PreviousSettings.ColorTemp = CurrentSettings.ColorTemp;
            PreviousSettings.RedGain = CurrentSettings.RedGain;
            PreviousSettings.GreenGain = CurrentSettings.GreenGain;
            PreviousSettings.BlueGain = CurrentSettings.BlueGain;
            PreviousSettings.Orient = CurrentSettings.Orient;

            // Each series then adds the fields only it carries. ProArt takes sharpness, input
            // range, gamma, offsets, signal and backlight.
            if (DeviceStatus.Series == ProductLine.ProArt) // ProArt
            {
                PreviousSettings.Sharpness = CurrentSettings.Sharpness;
                PreviousSettings.InputRange = CurrentSettings.InputRange;
                PreviousSettings.Gamma = CurrentSettings.Gamma;
                PreviousSettings.RedOffset = CurrentSettings.RedOffset;
                PreviousSettings.GreenOffset = CurrentSettings.GreenOffset;
                PreviousSettings.BlueOffset = CurrentSettings.BlueOffset;
                PreviousSettings.Signal = CurrentSettings.Signal;
                PreviousSettings.Backlight = CurrentSettings.Backlight;
            }
            else if (DeviceStatus.Series == ProductLine.NonB) // 240 or 270 Y Series
            {
                PreviousSettings.Sharpness = CurrentSettings.Sharpness; // Cross target
            }
            else if (DeviceStatus.Series == ProductLine.Ace)
            {
                PreviousSettings.ColorRichness = CurrentSettings.ColorRichness;
                PreviousSettings.AceGamma = CurrentSettings.AceGamma;
                PreviousSettings.AceSatR = CurrentSettings.AceSatR;
                PreviousSettings.AceSatG = CurrentSettings.AceSatG;
                PreviousSettings.AceSatB = CurrentSettings.AceSatB;
                PreviousSettings.AceSatC = CurrentSettings.AceSatC;
                PreviousSettings.AceSatM = CurrentSettings.AceSatM;
                PreviousSettings.AceSatY = CurrentSettings.AceSatY;
                PreviousSettings.AceHueR = CurrentSettings.AceHueR;
                PreviousSettings.AceHueG = CurrentSettings.AceHueG;
                PreviousSettings.AceHueB = CurrentSettings.AceHueB;
                PreviousSettings.AceHueC = CurrentSettings.AceHueC;
                PreviousSettings.AceHueM = CurrentSettings.AceHueM;
                PreviousSettings.AceHueY = CurrentSettings.AceHueY;
            }
        }

        /*======================================================***

                        Import & Export

        ***======================================================*/

        private async void Import_Click(object sender, RoutedEventArgs e)
        {
            bool isNewTypeJson = false;
            bool importSuccess = false;

            // Returns null when the user cancels or selection fails. The out key, when set, names
            // a language string that explains why.
            string filePath = ImportExportDataHelper.GetUserSelectFilePath(out string userSelectedKey);
            // The cleaned device name is compared with the file's ModelName and is used again when
            // the imported file is saved to ProgramData.
            string DisplayName = Utils.ExtractAndCleanString(DeviceStatus.DeviceName);

            if (filePath == null)
            {
                // The user canceled the file selection or an error occurred
                if (userSelectedKey != null)
                {
                    // The looked-up text is passed as the message of a failure CompleteWindow
                    // (first argument false). With no key, the method returns without showing
                    // anything.
                    string errorMessage = DeviceStatus.DeviceLanguageDictionary[userSelectedKey] as string;

                    CompleteWindow completeWindow = new CompleteWindow(false, true, null, mainWindow.Height, mainWindow.Width, errorMessage)
                    {
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                        Owner = Application.Current.MainWindow
                    };
                    completeWindow.Show();
                }
                return;
            }

            InitialModeSettings(modeSettings);
            // The result of the file load replaces modeSettings, so everything below uses the
            // file's model name, the product line that name gives and the file's display mode.
            modeSettings = ImportExportDataHelper.LoadUserModeSettingsFromFile(filePath);
            modeSettings.ProductLine = Utils.GetProductLine(modeSettings.ModelName);

            // The raw JSON is kept so it can be parsed twice below and saved unchanged once the
            // import succeeds.
            string jsonString = ImportExportDataHelper.ReadJsonFromFile(filePath);

            // A non-null dictionary is what marks the file as the newer layout. The product line
            // passed in comes from the file's model name, not from the connected monitor.
            importDictionary = importExportManager.ParseJsonAndGetValues(jsonString, modeSettings.ProductLine, false);
            importDisplayMode = importExportManager.ParseJsonAndGetDisplayMode(jsonString);

            if (importDictionary != null)
            {
                isNewTypeJson = true;
                // The newer layout holds only ModelName and vcp; its mode is the parsed DC/E3 value.
                modeSettings.DisplayMode = importDisplayMode;
            }

            // The Ace path accepts only the newer layout. An older-layout Ace file returns here
            // with no message and no analytics event.
            if (modeSettings.ProductLine == ProductLine.Ace) // Import Ace Series File
            {
                if (importDictionary == null)
                {
                    return;
                }

                // An empty DeviceItems list right after construction is treated as having no
                // matching monitor, so the different-model message is shown instead of the picker.
                var dialog = new ImportDestinationWindow();
                if (dialog.DeviceItems.Count == 0)
                {
                    // No matching target device is available
                    ShowWindowForDifferentModel();
                    return; 
                }

                dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                dialog.Owner = Application.Current.MainWindow;

                bool? dialogResult = dialog.ShowDialog();
                // ShowDialog returns a bool?, and both false and null count as cancel. Confirming
                // with no target selected also stops the import.
                if (dialogResult != true || dialog.SelectedTargets.Count == 0)
                {
                    // The user canceled the device selection or an error occurred
                    return;
                }

                // Controls are hidden and the loading style is shown for the whole batch. Errors
                // inside each target are caught in ImportToSelectedAceDestinations, so the restore
                // at the end of this branch runs after every target has been tried.
                ControlGrid.Visibility = Visibility.Hidden;
                Import.Visibility = Visibility.Hidden;
                Export.Visibility = Visibility.Hidden;
                SetIntroductionImage(false);

                SetLoadingStyle(true);

                // Import settings to the target device according to the confirmation of the user.
                List<string> failedDevices = await ImportToSelectedAceDestinations(dialog.SelectedTargets, importDictionary);
                // InitialFlag is held true only while the page reloads mode and brightness after
                // the batch, and is cleared straight after.
                CurrentSettings.InitialFlag = true;
                LoadMode();
                LoadBrightness();

                // LoadBlue runs only when the parser flagged a user colour temperature in the
                // file.
                if (importExportManager.isColorTempUser)
                {
                    LoadBlue();
                }

                CurrentSettings.InitialFlag = false;

                // After an await in a WPF click handler the code is already back on the UI thread,
                // so this Invoke runs inline.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    SetLoadingStyle(false);
                    ControlGrid.Visibility = Visibility.Visible;
                    Import.Visibility = Visibility.Visible;
                    Export.Visibility = Visibility.Visible;
                    SetIntroductionImage(true);
                }));

                // The file is copied to ProgramData only when every selected monitor succeeded.
                // Otherwise the message lists each failed "name - device path" on its own line
                // under the header string.
                if (failedDevices.Count == 0)
                {
                    // All successfully
                    ImportExportDataHelper.SaveImportedFileToProgramData(jsonString, filePath, DisplayName);

                    CompleteWindow completeWindow = new CompleteWindow(true, true, null, mainWindow.Height, mainWindow.Width)
                    {
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                        Owner = Application.Current.MainWindow
                    };
                    completeWindow.Show();
                }
                else
                {
                    // Incomplete success, list failed device
                    string message = DeviceStatus.DeviceLanguageDictionary["ImportFailedDevicesHeader_String"] as string + "\n" +
                                     string.Join("\n", failedDevices);

                    CompleteWindow completeWindow = new CompleteWindow(false, true, null, mainWindow.Height, mainWindow.Width, message)
                    {
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                        Owner = Application.Current.MainWindow
                    };
                    completeWindow.Show();
                }

                // April_Milestone_UI_Analytics_Models_feature_usage
                AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "Import", "", "", 1);
            }
            else // Import Non Ace File 
            {
                // The file's mode is normalised for the current series before it is compared with
                // PresentMode, so both values are in the same form.
                uint normalizedFileDisplayMode = NormalizeFileDisplayModeForComparison(DeviceStatus.Series, modeSettings.DisplayMode);

                // Direct path: when model and mode both match, settings are written without asking
                // the user.
                if (normalizedFileDisplayMode == CurrentSettings.PresentMode && modeSettings.ModelName == DisplayName)
                {
                    Log.Information($"[DisplayWidgetCenter::Import_Click] Same Display Mode: {modeSettings.DisplayMode}");

                    ControlGrid.Visibility = Visibility.Hidden;
                    Import.Visibility = Visibility.Hidden;
                    Export.Visibility = Visibility.Hidden;
                    SetIntroductionImage(false);

                    SetLoadingStyle(true);

                    // Newer-layout files are written as VCP values from the dictionary; older
                    // files go through SyncUserModeSettingsFromList using the loaded modeSettings.
                    if (isNewTypeJson)
                    {
                        importSuccess = await importExportManager.ImportVCPSettingsFromDictionary(hMonitor, importDictionary, DeviceStatus.Series);
                    }
                    else
                    {
                        importSuccess = await SyncUserModeSettingsFromList(modeSettings);
                    }

                    // LoadMode runs whether or not the write succeeded, so the controls show what
                    // the monitor now reports.
                    CurrentSettings.InitialFlag = true;
                    LoadMode();
                    CurrentSettings.InitialFlag = false;

                    // Only a successful newer-layout import waits two seconds, re-imports the BLF
                    // interactive values and then reloads brightness, plus blue when the file uses
                    // a user colour temperature.
                    if (isNewTypeJson & importSuccess)
                    {
                        // April_Mini_On_Screen_Settings_Display_SR
                        await Task.Delay(2000);
                        await importExportManager.ReImportBLFInteractiveSettingsFromDictionary(hMonitor, importDictionary, DeviceStatus.Series);
                        LoadBrightness();

                        if (importExportManager.isColorTempUser)
                        {
                            LoadBlue();
                        }
                    }
                    
                    if (importSuccess)
                    {
                        ImportExportDataHelper.SaveImportedFileToProgramData(jsonString, filePath, DisplayName);

                        CompleteWindow completeWindow = new CompleteWindow(true, true, null, mainWindow.Height, mainWindow.Width)
                        {
                            WindowStartupLocation = WindowStartupLocation.CenterOwner,
                            Owner = Application.Current.MainWindow
                        };
                        completeWindow.Show();
                    }
                    else
                    {
                        // A failed write shows the DDC/CI error string, and the imported file is
                        // not saved.
                        string errorMessage = DeviceStatus.DeviceLanguageDictionary["ImportExportDDCCIError_String"] as string;

                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            CompleteWindow completeWindow = new CompleteWindow(false, true, null, mainWindow.Height, mainWindow.Width, errorMessage)
                            {
                                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                                Owner = Application.Current.MainWindow
                            };
                            completeWindow.Show();
                        }));
                    }
                }
                else
                {
                    // Check model and present mode first

                    // Different model, import fail
                    if (modeSettings.ModelName != DisplayName)
                    {
                        ShowWindowForDifferentModel();
                        return;
                    }

                    // The model matched to get here, so the two modes always differ at this point.
                    // The && therefore always reaches ShowWindowForDifferentMode, and its answer
                    // alone decides whether to overwrite.
                    bool isOverWrite = (normalizedFileDisplayMode != CurrentSettings.PresentMode) && ShowWindowForDifferentMode();

                    // Different display mode, import success - Overwrite settings with file
                    if (isOverWrite)
                    {
                        ControlGrid.Visibility = Visibility.Hidden;
                        Import.Visibility = Visibility.Hidden;
                        Export.Visibility = Visibility.Hidden;
                        SetIntroductionImage(false);

                        SetLoadingStyle(true);

                        // Only an overwrite the user confirmed hides the controls and applies the
                        // file's mode and settings. Declining leaves the monitor unchanged.
                        await SyncFileModeAndOverWriteSettings(isNewTypeJson, filePath, jsonString);
                    }

                    // Logged whether or not the user chose to overwrite.
                    Log.Information($"[DisplayWidgetCenter::Import_Click] Diff DisplayMode: {modeSettings.DisplayMode} ,PresentMode: {CurrentSettings.PresentMode}");
                }

                // April_Milestone_UI_Analytics_Models_feature_usage
                AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "Import", "", "", 1);
            }
        }

        /*******************************************************
            For batch settings from ImportDestinationWindow    
        *******************************************************/
        private async Task<List<string>> ImportToSelectedAceDestinations(
            IReadOnlyList<(IntPtr Handle, uint DisplayId, string DisplayName, string DevicePath)> targets,
            Dictionary<string, string> importDictionary)
        {
            // Collects one "name - device path" entry per target that returned false or threw. An
            // empty list means every target succeeded, which is what the caller tests with Count
            // == 0.
            var failed = new List<string>();

            // Stays null when the file has no DC entry or its text is not an unsigned number;
            // otherwise it holds bits 8–15 of DC in place. For example, DC "771" (0x0303) & 0xFF00
            // gives 0x0300.
            uint? fileColorRichness = null;
            if (importDictionary.TryGetValue("DC", out var dcStr) && uint.TryParse(dcStr, out var dcVal))
            {
                fileColorRichness = dcVal & 0xFF00u;
            }

            // Targets are handled one after another with fixed pauses: at least 3 seconds each,
            // and 5 seconds for each one that succeeds.
            foreach (var t in targets)
            {
                try
                {
                    // DO NOT LoadMode() for each target, it will always switch to the first target's monitor. -> Make Settings changed to other monitors.
                    await SetAceModeWithoutLoad(t.Handle, t.DisplayId, fileColorRichness);
                    // Fixed wait after the mode change before any values are written to the same
                    // monitor.
                    await Task.Delay(3000);

                    // Import VCP Settings - try multiple VCP Code
                    bool ok = await importExportManager.ImportVCPSettingsFromDictionary(t.Handle, importDictionary, ProductLine.Ace);

                    if (ok)
                    {
                        // April_Mini_On_Screen_Settings_Display_SR
                        await Task.Delay(2000);
                        // Extra: try to import BLF interactive setting
                        await importExportManager.ReImportBLFInteractiveSettingsFromDictionary(t.Handle, importDictionary, ProductLine.Ace);
                    }
                    else
                    {
                        failed.Add($"{t.DisplayName} - {t.DevicePath}");
                    }
                }
                catch (Exception ex)
                {
                    Log.Error($"[DisplayWidgetCenter::ImportToSelectedAceDestinations] Error for {t.DisplayName}: {ex}");
                    failed.Add($"{t.DisplayName} - {t.DevicePath}");
                }
            }

            return failed;
        }
    }
}
