/*
 * Refreshes the picture-adjustment page for the current picture mode. ModeHandler chooses a branch
 * by DeviceStatus.Series and then by CurrentSettings.PresentMode. In that branch it calls the Load
 * helpers for the values the mode reads, writes fixed values into CurrentSettings for the values
 * the mode pins, and runs group enable and disable calls through Dispatcher.Invoke. After the
 * product-line chain, shared steps run in a fixed order: gain and model overrides for every line
 * except ProductLine.ProArt, slider styling, the richness combo, and the action that makes the
 * controls visible. The method then snapshots the settings, clears InitialFlag, updates the change
 * flags in UserVariables and may queue SyncUserModeSettings on the thread pool.
 */
namespace DisplayWidgetCenter
{
    using System;
    using System.Diagnostics.Eventing.Reader;
    using System.Management;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using System.Windows.Threading;
    using Serilog;
    /// <summary>
    /// GameVisualPage.xaml 的互動邏輯
    /// </summary>
    public partial class GameVisualPage : BasePage
    {
        /// <summary>
        /// Reloads every value for the current picture mode from the monitor, forces the values
        /// that mode fixes, and enables or disables each adjustment group to match. The steps run
        /// in a fixed order: load or force the values, set the groups for the mode, apply the
        /// cross-mode overrides, restyle the sliders, show the page, save the snapshot, then
        /// optionally sync. Moving an override above the per-mode switch lets the switch undo it.
        /// </summary>
        private void ModeHandler()
        {
            // The flag stays true through every load, preset and control update below. It is
            // cleared only after the snapshot is saved, so anything that checks it sees the page
            // as initialising until the new values are final.
            CurrentSettings.InitialFlag = true;
            // The start and done log lines bracket one pass. A start entry with no matching done
            // entry means the pass stopped partway, for example because a load or an invoked
            // action threw.
            Log.Information("[DisplayWidgetCenter::ModeHandler] Set ModeHandler Start !!");
            // The series is compared as integers here and as enum values in the other branches.
            // Both forms give the same result for the same enum.
            if (DeviceStatus.Series == ProductLine.Gaming)
            {
                // Frame-rate boost and the colour preset combo are handled before the mode switch
                // and without reference to PresentMode. They therefore run for every Gaming mode,
                // including the default case that hides the controls.
                LoadFrameRateBoost();
                SetGamingColorPresetComboBoxStatusByCapability();

                // Mode numbers are matched per product line. The same number can have different
                // presets on another line, so a change to one line's case does not carry over.
                switch (CurrentSettings.PresentMode)
                {
                    // Mode 1 reads the basic set from brightness to vivid pixel but not the gains.
                    // The override after the switch loads the gains only when IsColorTempUser is
                    // true and neither HDR nor power saving is on.
                    case 1:
                        // Every load in this case runs before the group action is invoked. By the
                        // time a group is switched on, its load has already happened in this pass.
                        LoadBrightness();
                        LoadContrast();
                        LoadSaturation();
                        LoadOD();
                        LoadASCR();
                        LoadColorTemp();
                        LoadShadowBoost();
                        LoadVividPixel();
                        // Blue filter and hue are forced to 0 and never read in this mode, and
                        // their groups stay disabled.
                        CurrentSettings.BlueFilter = 0;
                        CurrentSettings.Hue = 0;

                        // Inside the Gaming branch the series test is always true, so only
                        // the name decides. Any device name containing "VG" in any case skips the
                        // six-colour saturation and gamma combo loads.
                        if (DeviceStatus.Series == ProductLine.Gaming && DeviceStatus.DeviceName.ToUpper().Contains("VG") == false)
                        {
                            // Both loads sit behind the same test, so a device gets either both
                            // values or neither.
                            LoadAceSixColorSaturation();
                            LoadGammaComboForGaming();
                        }


                        // The delegate is created just before its only invocation. Storing it in a
                        // local first or passing a lambda straight to Invoke gives the same
                        // result.
                        System.Action SetStandardAll = new System.Action(() =>
                        {
                            // Brightness is always enabled here. In the HDR-off branch of mode 5,
                            // isBLFMaxValue can turn it off instead.
                            SetBrightnessGroup(true);
                            SetContrastGroup(true);
                            SetSaturationGroup(true);
                            // Hue and blue filter stay disabled here to match the zero values
                            // forced above.
                            SetHueGroup(false);
                            // In the Gaming switch, OD is enabled in every mode except the
                            // power-saving and HDR branches of mode 5. The model override after
                            // the switch can still disable it.
                            SetODGroup(true);
                        
                            SetBlueFilterGroup(false);
                            SetRedColorGroup(true);
                            SetGreenColorGroup(true);
                            SetBlueColorGroup(true);
                            // Within the Gaming switch, the ASCR group is enabled on exactly the
                            // paths that call LoadASCR. It is disabled on the paths that force it
                            // or skip it, before the later model override is applied.
                            SetASCRGroup(true);
                            SetShadowBoostGroup(true);
                            SetVividPixelGroup(true);
                            // In the Gaming switch, colour temperature is enabled wherever
                            // LoadColorTemp is called. It is disabled in modes 3 and 10, which
                            // force sRGB, and in the power-saving branch of mode 5.
                            SetColorTempGroup(true);
                            // This must match the test used before the loads. Enabling the
                            // six-colour or gamma groups for a "VG" device would show sliders
                            // whose values were never loaded.
                            if (DeviceStatus.Series == ProductLine.Gaming && DeviceStatus.DeviceName.ToUpper().Contains("VG") == false)
                            {
                                SetAceSixColorSaturationGroup(true);
                                SetGammaComboGroup(true);
                            }
                        });
                        // Dispatcher.Invoke blocks until the UI work finishes. Because of that,
                        // every group toggle here completes before the next device load or
                        // override, even when ModeHandler itself runs off the UI thread.
                        this.Dispatcher.Invoke(SetStandardAll);
                        // This break leaves the switch but not the product-line chain's shared
                        // steps. The gain override, the model override, styling and ShowControls
                        // all run next.
                        break;

                    // Mode 2 loads the same set as mode 1 in a slightly different order, forces
                    // the same two values, and enables the same groups. This method therefore
                    // handles the two modes alike.
                    case 2:
                        LoadBrightness();
                        LoadContrast();
                        LoadOD();
                        LoadASCR();
                        LoadSaturation();
                        LoadColorTemp();
                        LoadShadowBoost();
                        LoadVividPixel();
                        // Same fixed blue filter and hue as mode 1.
                        CurrentSettings.BlueFilter = 0;
                        CurrentSettings.Hue = 0;

                        if (DeviceStatus.Series == ProductLine.Gaming && DeviceStatus.DeviceName.ToUpper().Contains("VG") == false)
                        {
                            LoadAceSixColorSaturation();
                            LoadGammaComboForGaming();
                        }

                        System.Action SetFPSAll = new System.Action(() =>
                        {
                            SetBrightnessGroup(true);
                            SetContrastGroup(true);
                            SetSaturationGroup(true);
                            SetHueGroup(false);
                            SetODGroup(true);
                            SetBlueFilterGroup(false);
                            SetRedColorGroup(true);
                            SetGreenColorGroup(true);
                            SetBlueColorGroup(true);
                            SetASCRGroup(true);
                            SetShadowBoostGroup(true);
                            SetVividPixelGroup(true);
                            SetColorTempGroup(true);
                            if (DeviceStatus.Series == ProductLine.Gaming && DeviceStatus.DeviceName.ToUpper().Contains("VG") == false)
                            {
                                SetAceSixColorSaturationGroup(true);
                                SetGammaComboGroup(true);
                            }
                        });
                        this.Dispatcher.Invoke(SetFPSAll);
                        break;

                    // Mode 3 reads only brightness, OD and vivid pixel. Every other value this
                    // page shows for the mode comes from the fixed writes below or is left as it
                    // was.
                    case 3:
                        LoadBrightness();
                        LoadOD();
                        LoadVividPixel();
                        // Mode 3 fixes sRGB colour temperature, contrast 80, saturation 50 and
                        // ASCR off without reading them. The user colour temperature is cleared so
                        // the colour sliders stay disabled.
                        CurrentSettings.ColorTemp = (uint)GamingColorTemp.SRGB;
                        CurrentSettings.Contrast = 80;
                        CurrentSettings.Saturation = 50;
                        CurrentSettings.BlueFilter = 0;
                        CurrentSettings.Hue = 0;
                        CurrentSettings.ASCR = false;
                        DisplayVariables.IsColorTempUser = false;                       

                        // Shadow boost is disabled here but is neither loaded nor forced. Its
                        // slider keeps whatever value the previous mode left in CurrentSettings.
                        System.Action SetSportsAll = new System.Action(() =>
                        {
                            SetBrightnessGroup(true);
                            SetContrastGroup(false);
                            SetSaturationGroup(false);
                            SetHueGroup(false);
                            SetODGroup(true);
                            SetBlueFilterGroup(false);
                            SetRedColorGroup(false);
                            SetGreenColorGroup(false);
                            SetBlueColorGroup(false);
                            SetASCRGroup(false);
                            SetShadowBoostGroup(false);
                            SetVividPixelGroup(true);
                            SetColorTempGroup(false);
                            // For a device with "VG" in its name, the test fails and neither
                            // setter is called. The six-colour and gamma groups then keep whatever
                            // state they had before.
                            if (DeviceStatus.Series == ProductLine.Gaming && DeviceStatus.DeviceName.ToUpper().Contains("VG") == false)
                            {
                                SetAceSixColorSaturationGroup(false);
                                SetGammaComboGroup(false);
                            }
                        });
                        this.Dispatcher.Invoke(SetSportsAll);
                        break;

                    // Mode 4 is the only Gaming mode below 11 that loads the gains in its own
                    // case. With IsColorTempUser true, and HDR and power saving off, the override
                    // after the switch loads them a second time.
                    case 4:
                        LoadBrightness();
                        LoadContrast();
                        LoadOD();
                        LoadShadowBoost();
                        LoadVividPixel();
                        LoadASCR();
                        LoadSaturation();
                        LoadColorTemp();
                        // Mode 4 reads the gains directly. The RGB override near the end still
                        // decides whether they are enabled.
                        LoadRed();
                        LoadGreen();
                        LoadBlue();

                        if (DeviceStatus.Series == ProductLine.Gaming && DeviceStatus.DeviceName.ToUpper().Contains("VG") == false)
                        {
                            LoadAceSixColorSaturation();
                            LoadGammaComboForGaming();
                        }

                        // The enabled set is the same as in modes 1 and 2. Mode 4 differs from
                        // them only in the gain loads above.
                        System.Action SetRTSAll = new System.Action(() =>
                        {
                            SetBrightnessGroup(true);
                            SetContrastGroup(true);
                            SetSaturationGroup(true);
                            SetHueGroup(false);
                            SetODGroup(true);
                            SetBlueFilterGroup(false);
                            SetRedColorGroup(true);
                            SetGreenColorGroup(true);
                            SetBlueColorGroup(true);
                            SetASCRGroup(true);
                            SetShadowBoostGroup(true);
                            SetVividPixelGroup(true);
                            SetColorTempGroup(true);
                            if (DeviceStatus.Series == ProductLine.Gaming && DeviceStatus.DeviceName.ToUpper().Contains("VG") == false)
                            {
                                SetAceSixColorSaturationGroup(true);
                                SetGammaComboGroup(true);
                            }
                        });
                        this.Dispatcher.Invoke(SetRTSAll);
                        break;

                    // Hue, saturation, blue filter and ASCR are forced first and then overwritten
                    // by any load below. The HDR-off branch ends up with device values, the
                    // power-saving branch keeps saturation 0 and ASCR off, and the HDR branch
                    // reloads saturation but keeps ASCR off.
                    case 5:
                        // HDR decides first. Power saving is only considered when IsEnableHDR is
                        // false, so with both flags set the last branch, the HDR one, runs.
                        CurrentSettings.Hue = 0;
                        CurrentSettings.Saturation = 0.0;
                        CurrentSettings.BlueFilter = 0;
                        CurrentSettings.ASCR = false;

                        // for non-RacingMode && non-PowerSavingMode -> HDR Off
                        if ((DisplayVariables.IsEnableHDR == false) && (DisplayVariables.IsPowerSavingMode == false))
                        {
                            // This branch runs only with both HDR and power saving off. Blue
                            // filter is loaded here, so the forced zero above does not survive.
                            LoadBrightness();
                            LoadContrast();
                            LoadSaturation();
                            LoadOD();
                            LoadASCR();
                            // In the Gaming switch, LoadBLFilter is called only in this branch.
                            // Every other Gaming action disables the blue filter group.
                            LoadBLFilter();
                            LoadShadowBoost();
                            LoadVividPixel();
                            LoadColorTemp();

                            // This check tests the device name, while the later block tests
                            // IsPG27AQDM. The two can disagree if the flag and the name differ.
                            if (DeviceStatus.DeviceName.ToUpper().Contains("PG27AQDM") == false)
                            {
                                LoadSaturation();
                            }
                            if (DeviceStatus.Series == ProductLine.Gaming && DeviceStatus.DeviceName.ToUpper().Contains("VG") == false)
                            {
                                LoadAceSixColorSaturation();
                                LoadGammaComboForGaming();
                            }

                            // Each of the three branches declares its own local named SetRPGAll.
                            // The blocks do not overlap, so C# accepts the repeated name.
                            System.Action SetRPGAll = new System.Action(() =>
                            {
                                // With isBLFMaxValue set, the brightness group is disabled while
                                // every other group stays on. The action runs after the loads
                                // above, so it sees the flag as they left it.
                                if (isBLFMaxValue)
                                {
                                    SetBrightnessGroup(false);
                                }
                                else
                                {
                                    SetBrightnessGroup(true);
                                }
                                SetContrastGroup(true);
                                SetSaturationGroup(true);
                                SetHueGroup(false);
                                SetODGroup(true);
                                SetBlueFilterGroup(true);
                                SetRedColorGroup(true);
                                SetGreenColorGroup(true);
                                SetBlueColorGroup(true);
                                SetASCRGroup(true);
                                SetShadowBoostGroup(true);
                                SetVividPixelGroup(true);
                                SetColorTempGroup(true);
                                if (DeviceStatus.DeviceName.ToUpper().Contains("PG27AQDM") == false)
                                {
                                    SetSaturationGroup(true);
                                }
                                if (DeviceStatus.Series == ProductLine.Gaming && DeviceStatus.DeviceName.ToUpper().Contains("VG") == false)
                                {
                                    SetAceSixColorSaturationGroup(true);
                                    SetGammaComboGroup(true);
                                }

                            });
                            // After this branch the gain override applies, because HDR and power
                            // saving are both off and 5 is not one of the skipped mode numbers.
                            this.Dispatcher.Invoke(SetRPGAll);

                        }
                        else if ((DisplayVariables.IsEnableHDR == false) && (DisplayVariables.IsPowerSavingMode == true))
                        {
                            // In power saving only brightness, contrast and the gamma combo are
                            // read. The other sliders keep their previous values but are disabled
                            // below.
                            LoadBrightness();
                            LoadContrast();
                            if (DeviceStatus.Series == ProductLine.Gaming && DeviceStatus.DeviceName.ToUpper().Contains("VG") == false)
                            {
                                LoadGammaComboForGaming();
                            }

                            System.Action SetRPGAll = new System.Action(() =>
                            {
                                // Brightness is enabled in power saving whatever isBLFMaxValue
                                // holds. That flag is only consulted in the HDR-off branch.
                                SetBrightnessGroup(true);
                                SetContrastGroup(true);
                                SetSaturationGroup(false);
                                SetHueGroup(false);
                                // OD, vivid pixel and shadow boost are neither loaded nor forced
                                // in this branch. Their disabled sliders keep the previous mode's
                                // values.
                                SetODGroup(false);
                                SetBlueFilterGroup(false);
                                SetRedColorGroup(false);
                                SetGreenColorGroup(false);
                                SetBlueColorGroup(false);
                                SetASCRGroup(false);
                                SetShadowBoostGroup(false);
                                SetVividPixelGroup(false);
                                SetColorTempGroup(false);
                                if (DeviceStatus.Series == ProductLine.Gaming && DeviceStatus.DeviceName.ToUpper().Contains("VG") == false)
                                {
                                    SetAceSixColorSaturationGroup(false);
                                    // Six-colour saturation is disabled while the gamma combo
                                    // stays enabled. In power saving, a device without "VG" in its
                                    // name can still change gamma.
                                    SetGammaComboGroup(true);
                                }
                            });
                            // With power saving on, the gain override after the switch is skipped.
                            // The red, green and blue groups stay disabled as set here.
                            this.Dispatcher.Invoke(SetRPGAll);

                        }
                        else
                        {
                            // The racing mode name is hidden and the HDR radio is set only when
                            // advanced HDR is supported. Without it, this branch goes straight to
                            // the reloads.
                            if (DisplayVariables.IsSupportAdvanceHDR)
                            {
                                // The mode name is hidden in its own Invoke, which completes
                                // before GetAdvanceHDRMode is called, so the name is already
                                // hidden while the HDR mode is read.
                                System.Action SetRACINGModeName = new System.Action(() =>
                                {
                                    RACINGModeName.Visibility = System.Windows.Visibility.Hidden;
                                });
                                this.Dispatcher.Invoke(SetRACINGModeName);

                                // This reads the device outside the UI dispatcher, so the read
                                // does not block the UI thread when ModeHandler runs off it.
                                var hdrMode = GetAdvanceHDRMode();
                                // The high byte of the HDR mode is the default radio index, for
                                // example 0x0200 gives 2. Modes 1 to 7 have a zero high byte, so
                                // they would give 0 without the overrides below.
                                var hbIndex = (hdrMode & 0xFF00) >> 8;
                                //HDR10
                                if (hdrMode is 0x1 or 0x2 or 0x3 or 0x4)
                                {
                                    // The pattern tests the whole value, not the low byte. For
                                    // example, 0x0104 matches neither list and keeps its high-byte
                                    // index, 1.
                                    hbIndex = 1 ; //TrueBlack 400/600
                                }
                                //HDR1000/1400
                                else if (hdrMode is 0x5 or 0x6 or 0x7 )
                                {
                                     // For example, hdrMode 6 has high byte 0 and is set to 2
                                     // here, while 0x0206 also ends at 2 but through its high
                                     // byte.
                                     hbIndex = 2 ; //Dolby Vision
                                }

                                System.Action SetHDRMode = new System.Action(() =>
                                {
                                // Any index other than 1 or 2 leaves both HDR radio buttons as
                                // they were, so an unrecognised HDR mode keeps the previous
                                // selection.
                                if (hbIndex == 1)
                                {
                                    // Setting IsChecked can raise the button's Checked event. Any
                                    // handler that tests InitialFlag sees the page as still
                                    // initialising at this point.
                                    HDR.IsChecked = true;
                                }
                                else if (hbIndex == 2)
                                {
                                    HDRDolbyVision.IsChecked = true;

                                }
                                });
                                this.Dispatcher.Invoke(SetHDRMode);
                            }


                            // These loads run whether advanced HDR is supported or not. OD, vivid
                            // pixel and shadow boost are not read in this branch and are disabled
                            // below, so they keep their earlier values.
                            LoadContrast();
                            LoadSaturation();
                            LoadColorTemp();

                            // Contrast is zeroed after LoadContrast on purpose. The forced value
                            // wins, and swapping the two lines would show the device contrast
                            // instead.
                            CurrentSettings.Contrast = 0;

                            if (DeviceStatus.Series == ProductLine.Gaming && DeviceStatus.DeviceName.ToUpper().Contains("VG") == false)
                            {
                                LoadAceSixColorSaturation();
                                LoadGammaComboForGaming();
                            }

                            // In HDR, brightness is neither loaded nor enabled, while contrast,
                            // saturation and colour temperature stay adjustable.
                            System.Action SetRPGAll = new System.Action(() =>
                            {
                                SetBrightnessGroup(false);
                                SetContrastGroup(true);
                                SetSaturationGroup(true);
                                SetHueGroup(false);
                                SetODGroup(false);
                                SetBlueFilterGroup(false);
                                SetRedColorGroup(false);
                                SetGreenColorGroup(false);
                                SetBlueColorGroup(false);
                                SetASCRGroup(false);
                                SetShadowBoostGroup(false);
                                SetVividPixelGroup(false);
                                SetColorTempGroup(true);
                                if (DeviceStatus.Series == ProductLine.Gaming && DeviceStatus.DeviceName.ToUpper().Contains("VG") == false)
                                {
                                    SetAceSixColorSaturationGroup(true);
                                    SetGammaComboGroup(true);
                                }
                            });
                            this.Dispatcher.Invoke(SetRPGAll);

                        }
                        // The one break covers all three branches of mode 5. With HDR on, the gain
                        // override after the switch is skipped by its HDR test.
                        break;


                    // Modes 6 and 7 use the same loads, the same forced values and the same
                    // enabled groups as mode 1. Only the action names differ.
                    case 6:
                        LoadBrightness();
                        LoadContrast();
                        LoadSaturation();
                        LoadOD();
                        LoadASCR();
                        LoadShadowBoost();
                        LoadVividPixel();
                        LoadColorTemp();
                        CurrentSettings.BlueFilter = 0;
                        CurrentSettings.Hue = 0;

                        if (DeviceStatus.Series == ProductLine.Gaming && DeviceStatus.DeviceName.ToUpper().Contains("VG") == false)
                        {
                            LoadAceSixColorSaturation();
                            LoadGammaComboForGaming();
                        }

                        System.Action SetMOBAAll = new System.Action(() =>
                        {
                            SetBrightnessGroup(true);
                            SetContrastGroup(true);
                            SetSaturationGroup(true);
                            SetHueGroup(false);
                            SetODGroup(true);
                            SetBlueFilterGroup(false);
                            SetRedColorGroup(true);
                            SetGreenColorGroup(true);
                            SetBlueColorGroup(true);
                            SetASCRGroup(true);
                            SetShadowBoostGroup(true);
                            SetVividPixelGroup(true);
                            SetColorTempGroup(true);
                            if (DeviceStatus.Series == ProductLine.Gaming && DeviceStatus.DeviceName.ToUpper().Contains("VG") == false)
                            {
                                SetAceSixColorSaturationGroup(true);
                                SetGammaComboGroup(true);
                            }
                        });
                        this.Dispatcher.Invoke(SetMOBAAll);

                        break;

                    // Mode 7 repeats mode 6 line for line apart from the action name.
                    case 7:
                        LoadBrightness();
                        LoadContrast();
                        LoadSaturation();
                        LoadOD();
                        LoadASCR();
                        LoadShadowBoost();
                        LoadVividPixel();
                        LoadColorTemp();
                        CurrentSettings.BlueFilter = 0;
                        CurrentSettings.Hue = 0;

                        if (DeviceStatus.Series == ProductLine.Gaming && DeviceStatus.DeviceName.ToUpper().Contains("VG") == false)
                        {
                            LoadAceSixColorSaturation();
                            LoadGammaComboForGaming();
                        }

                        System.Action SetRACINGAll = new System.Action(() =>
                        {
                            SetBrightnessGroup(true);
                            SetContrastGroup(true);
                            SetSaturationGroup(true);
                            SetHueGroup(false);
                            SetODGroup(true);
                            SetBlueFilterGroup(false);
                            SetRedColorGroup(true);
                            SetGreenColorGroup(true);
                            SetBlueColorGroup(true);
                            SetASCRGroup(true);
                            SetShadowBoostGroup(true);
                            SetVividPixelGroup(true);
                            SetColorTempGroup(true);
                            if (DeviceStatus.Series == ProductLine.Gaming && DeviceStatus.DeviceName.ToUpper().Contains("VG") == false)
                            {
                                SetAceSixColorSaturationGroup(true);
                                SetGammaComboGroup(true);
                            }
                        });
                        this.Dispatcher.Invoke(SetRACINGAll);

                        break;

                    // Mode 8 does not load six-colour saturation, so that group is disabled below.
                    // The gamma combo is loaded here and stays enabled.
                    case 8:
                        LoadBrightness();
                        LoadContrast();
                        LoadOD();
                        LoadASCR();
                        LoadColorTemp();
                        // Gaming mode 8 fixes shadow boost 0, saturation 50 and sharpness 0
                        // instead of reading them, and disables their groups below.
                        CurrentSettings.ShadowBoost = 0;
                        CurrentSettings.Saturation = 50;
                        CurrentSettings.BlueFilter = 0;
                        CurrentSettings.Hue = 0;
                        // Sharpness is written here, but the Gaming switch never toggles a
                        // sharpness group. Only the ProductLine.ProArt branch calls
                        // SetSharpnessGroup.
                        CurrentSettings.Sharpness = 0;

                        if (DeviceStatus.Series == ProductLine.Gaming && DeviceStatus.DeviceName.ToUpper().Contains("VG") == false)
                        {
                            LoadGammaComboForGaming();
                        }

                        System.Action SetSPORTAll = new System.Action(() =>
                        {
                            SetBrightnessGroup(true);
                            SetContrastGroup(true);
                            SetSaturationGroup(false);
                            SetHueGroup(false);
                            SetODGroup(true);
                            SetBlueFilterGroup(false);
                            SetRedColorGroup(true);
                            SetGreenColorGroup(true);
                            SetBlueColorGroup(true);
                            SetASCRGroup(true);
                            SetShadowBoostGroup(false);
                            // Vivid pixel is disabled in mode 8 without being loaded or forced.
                            // Its slider keeps the previous mode's value.
                            SetVividPixelGroup(false);
                            SetColorTempGroup(true);
                            if (DeviceStatus.Series == ProductLine.Gaming && DeviceStatus.DeviceName.ToUpper().Contains("VG") == false)
                            {
                                SetAceSixColorSaturationGroup(false);
                                SetGammaComboGroup(true);
                            }
                        });
                        // Mode 8 is not one of the numbers the gain override skips. Outside HDR
                        // and power saving, the red, green and blue groups enabled here still end
                        // up following IsColorTempUser.
                        this.Dispatcher.Invoke(SetSPORTAll);

                        break;

                    // Mode 10 applies the same fixed values as mode 3 but leaves the six-colour
                    // and gamma combo groups untouched.
                    case 10:
                        LoadBrightness();
                        LoadOD();
                        LoadVividPixel();
                        CurrentSettings.ColorTemp = (uint)GamingColorTemp.SRGB;
                        CurrentSettings.Contrast = 80;
                        CurrentSettings.Saturation = 50;
                        CurrentSettings.BlueFilter = 0;
                        CurrentSettings.Hue = 0;
                        CurrentSettings.ASCR = false;
                        DisplayVariables.IsColorTempUser = false;

                        // No six-colour or gamma setter is called here. For example, on a device
                        // without "VG" in its name, switching from mode 1 to mode 10 leaves both
                        // groups enabled as mode 1 set them.
                        System.Action SetLockedColorAll = new System.Action(() =>
                        {
                            SetBrightnessGroup(true);
                            SetContrastGroup(false);
                            SetSaturationGroup(false);
                            SetHueGroup(false);
                            SetODGroup(true);
                            SetBlueFilterGroup(false);
                            SetRedColorGroup(false);
                            SetGreenColorGroup(false);
                            SetBlueColorGroup(false);
                            SetASCRGroup(false);
                            SetShadowBoostGroup(false);
                            SetVividPixelGroup(true);
                            SetColorTempGroup(false);
                        });
                        this.Dispatcher.Invoke(SetLockedColorAll);
                        break;

                    // Extended modes 11 to 13 skip the six-colour and gamma combo loads for every
                    // device name.
                    case 11:
                    case 12:
                    case 13:
                        // These are the same loads as modes 6 and 7, without the six-colour and
                        // gamma pair and without any name test.
                        LoadBrightness();
                        LoadContrast();
                        LoadSaturation();
                        LoadOD();
                        LoadASCR();
                        LoadShadowBoost();
                        LoadVividPixel();
                        LoadColorTemp();
                        CurrentSettings.BlueFilter = 0;
                        CurrentSettings.Hue = 0;

                        // Red, green and blue are enabled here without loading the gains. Outside
                        // HDR and power saving, the override then either disables them or loads
                        // the gains first. With either flag on, the override is skipped and the
                        // groups stay enabled over the previous values.
                        System.Action SetExtendedAll = new System.Action(() =>
                        {
                            SetBrightnessGroup(true);
                            SetContrastGroup(true);
                            SetSaturationGroup(true);
                            SetHueGroup(false);
                            SetODGroup(true);
                            SetBlueFilterGroup(false);
                            SetRedColorGroup(true);
                            SetGreenColorGroup(true);
                            SetBlueColorGroup(true);
                            SetASCRGroup(true);
                            SetShadowBoostGroup(true);
                            SetVividPixelGroup(true);
                            SetColorTempGroup(true);
                        });
                        this.Dispatcher.Invoke(SetExtendedAll);
                        break;

                    // Modes 18 and 19 read the gains directly and skip the six-colour and gamma
                    // combo handling.
                    case 18:
                    case 19:
                        LoadBrightness();
                        LoadContrast();
                        LoadOD();
                        LoadShadowBoost();
                        LoadVividPixel();
                        LoadASCR();
                        LoadSaturation();
                        LoadColorTemp();
                        LoadRed();
                        LoadGreen();
                        LoadBlue();

                        // This enabled set matches mode 4 without the six-colour and gamma part.
                        // Because the gains are loaded in this case, they are current even when
                        // the override is skipped.
                        System.Action SetRTSExtendedAll = new System.Action(() =>
                        {
                            SetBrightnessGroup(true);
                            SetContrastGroup(true);
                            SetSaturationGroup(true);
                            SetHueGroup(false);
                            SetODGroup(true);
                            SetBlueFilterGroup(false);
                            SetRedColorGroup(true);
                            SetGreenColorGroup(true);
                            SetBlueColorGroup(true);
                            SetASCRGroup(true);
                            SetShadowBoostGroup(true);
                            SetVividPixelGroup(true);
                            SetColorTempGroup(true);
                        });
                        this.Dispatcher.Invoke(SetRTSExtendedAll);
                        break;

                    // An unknown mode hides the controls and import and export, and shows the
                    // loading style. The shared block at the end still runs afterwards.
                    default:
                        // Between this Invoke and ShowControls, the gain override, the model
                        // override and slider styling all run while the grid is hidden.
                        System.Action SetDefaultAll = new System.Action(() =>
                        {
                            ControlGrid.Visibility = System.Windows.Visibility.Hidden;
                            Import.Visibility = System.Windows.Visibility.Hidden;
                            Export.Visibility = System.Windows.Visibility.Hidden;
                            SetIntroductionImage(false);
                            SetLoadingStyle(true);
                        });
                        this.Dispatcher.Invoke(SetDefaultAll);
                        break;
                }
            }
            else if (DeviceStatus.Series == ProductLine.Ace)
            {
                // Ace runs the same two preparatory calls as Gaming before its HDR test.
                // Frame-rate boost is therefore handled even when HDR disables every group.
                LoadFrameRateBoost();
                SetGamingColorPresetComboBoxStatusByCapability();                

                // On Ace with HDR enabled, every group is disabled and nothing is loaded, whatever
                // the mode number.
                if (DisplayVariables.IsEnableHDR)
                {
                    // Ace with HDR on goes to the shared steps without any loads. The gain
                    // override is skipped because IsEnableHDR is true, so the gain groups stay
                    // disabled too.
                    System.Action SetHdrMode = new System.Action(() =>
                    {
                        // Ace 1.0 / Ace 2.0 共用 GameVisual UI，但只有 Ace 2.0 讀取到 ColorProfile
                        SetBrightnessGroup(false);
                        SetContrastGroup(false);
                        SetShadowBoostGroup(false);
                        SetBlueFilterGroup(false);
                        SetColorTempGroup(false);
                        SetRedColorGroup(false);
                        SetGreenColorGroup(false);
                        SetBlueColorGroup(false);
                        // The six-colour hue, richness and Ace gamma groups are toggled only in
                        // the Ace branch. Gaming toggles AceSixColorSaturation and the gamma combo
                        // instead.
                        SetAceSixColorSaturationGroup(false);
                        SetAceSixColorHueGroup(false);
                        SetAceColorRichnessGroup(false);
                        SetAceGammaGroup(false);
                        SetODGroup(false);
                        SetSaturationGroup(false);
                        SetHueGroup(false);
                        SetVividPixelGroup(false);
                    });
                    this.Dispatcher.Invoke(SetHdrMode);
                }
                else
                {
                    // This switch runs only with HDR off, so no case needs its own HDR test. Power
                    // saving is tested only in modes 11 to 13.
                    switch (CurrentSettings.PresentMode)
                    {
                        // Ace modes 3 and 10 leave only brightness and vivid pixel enabled. Only
                        // those two values are read.
                        case 3:
                        // Modes 3 and 10 are also the numbers the gain override skips. On Ace, the
                        // red, green and blue groups therefore stay off as set below.
                        case 10:
                            // Nothing is forced in this case. Contrast and the other disabled
                            // values keep whatever the previous mode left in CurrentSettings.
                            LoadBrightness();
                            LoadVividPixel();

                            System.Action SetSportsAll = new System.Action(() =>
                            {
                                SetBrightnessGroup(true);
                                SetContrastGroup(false);
                                SetShadowBoostGroup(false);
                                SetBlueFilterGroup(false);
                                SetColorTempGroup(false);
                                SetRedColorGroup(false);
                                SetGreenColorGroup(false);
                                SetBlueColorGroup(false);
                                SetAceSixColorSaturationGroup(false);
                                SetAceSixColorHueGroup(false);
                                SetSaturationGroup(false);
                                SetHueGroup(false);
                                SetAceColorRichnessGroup(false);
                                SetAceGammaGroup(false);
                                SetODGroup(false);
                                SetVividPixelGroup(true);
                            });

                            this.Dispatcher.Invoke(SetSportsAll);
                            break;

                        case 8:
                            // The blue filter group is enabled before its value is loaded, and the
                            // later action does not touch it again. Moving this line into that
                            // action keeps the result the same, but removing it leaves the group
                            // in its previous state.
                            this.Dispatcher.Invoke(new System.Action(() => { SetBlueFilterGroup(true); }));
                            LoadBrightness();
                            LoadContrast();
                            LoadBLFilter();
                            LoadColorTemp();
                            // Gains are read only with the user colour temperature on. The later
                            // RGB override decides whether the gain sliders are enabled.
                            if (DisplayVariables.IsColorTempUser)
                            {
                                LoadRed();
                                LoadGreen();
                                LoadBlue();
                            }
                            // The Ace gamma group is enabled below after this load. The Gaming
                            // gamma combo group is never toggled on Ace.
                            LoadAceGamma();
                            LoadVividPixel();

                            // This action leaves the red, green and blue groups alone. Outside
                            // power saving, the override after the switch settles them. With power
                            // saving on, they keep the state they had before.
                            System.Action SetRTSAll = new System.Action(() =>
                            {
                                SetBrightnessGroup(true);
                                SetContrastGroup(true);
                                SetColorTempGroup(true);
                                SetAceColorRichnessGroup(true);
                                // The richness combo is set from ColorRichness right after its
                                // group is enabled. It is set once more for every Gaming and Ace
                                // mode near the end.
                                AceColorRichnessCombo.SelectedIndex = (int)CurrentSettings.ColorRichness;
                                SetAceGammaGroup(true);
                                // Shadow boost is disabled in Ace mode 8 without a load, so its
                                // slider keeps the previous value.
                                SetShadowBoostGroup(false);
                                SetAceSixColorSaturationGroup(false);
                                SetAceSixColorHueGroup(false);
                                SetSaturationGroup(false);
                                SetHueGroup(false);
                                // OD is disabled here without a load. Modes 4, 18 and 19 enable
                                // it.
                                SetODGroup(false);
                                SetVividPixelGroup(true);
                            });

                            this.Dispatcher.Invoke(SetRTSAll);
                            break;

                        case 4:
                        case 18:
                        case 19:
                            // These groups are enabled before the loads, and the later action does
                            // not repeat them. Both invokes are needed for the full set to end up
                            // enabled.
                            System.Action SetDefaultAll = new System.Action(() =>
                            {
                                SetAceSixColorSaturationGroup(true);
                                SetAceSixColorHueGroup(true);
                                SetSaturationGroup(true);
                                SetHueGroup(true);
                                SetBlueFilterGroup(true);
                            });
                            this.Dispatcher.Invoke(SetDefaultAll);

                            // After the early enable, every load runs before the second action. OD
                            // and the gains are the only loads that depend on a flag.
                            LoadBrightness();
                            LoadContrast();
                            LoadShadowBoost();
                            LoadBLFilter();
                            LoadColorTemp();
                            if (DisplayVariables.IsColorTempUser)
                            {
                                LoadRed();
                                LoadGreen();
                                LoadBlue();
                            }
                            LoadAceSixColorSaturation();
                            LoadAceSixColorHue();
                            LoadSaturation();
                            LoadHue();
                            LoadAceGamma();
                            // OD is read only when supported, but the OD group is enabled below
                            // either way.
                            if (DisplayVariables.IsSupportOD)
                            {
                                LoadOD();
                            }
                            LoadVividPixel();

                            // The red, green and blue groups are not toggled here. The override
                            // after the switch settles them, and with IsColorTempUser true it
                            // loads the gains again.
                            System.Action SetRPGAll = new System.Action(() =>
                            {
                                SetBrightnessGroup(true);
                                SetContrastGroup(true);
                                SetShadowBoostGroup(true);
                                SetColorTempGroup(true);
                                SetAceColorRichnessGroup(true);
                                AceColorRichnessCombo.SelectedIndex = (int)CurrentSettings.ColorRichness;
                                SetAceGammaGroup(true);
                                SetODGroup(true);
                                SetVividPixelGroup(true);
                            });
                            this.Dispatcher.Invoke(SetRPGAll);
                            break;

                        case 11:
                        case 12:
                        case 13:
                            // Ace power saving reads only brightness and contrast, and the group
                            // states come from ApplyAcePowerSavingLock on the UI thread.
                            if (DisplayVariables.IsPowerSavingMode)
                            {
                                LoadBrightness();
                                LoadContrast();
                                // ApplyAcePowerSavingLock runs synchronously like the other
                                // actions, so its group states are in place before the shared
                                // steps. The gain override then skips because power saving is on.
                                this.Dispatcher.Invoke(new Action(() => ApplyAcePowerSavingLock()));
                            }
                            else
                            {
                                // Same early enable as modes 4, 18 and 19. The later action does
                                // not repeat these groups.
                                this.Dispatcher.Invoke(new Action(() => { SetAceSixColorSaturationGroup(true); SetAceSixColorHueGroup(true); SetSaturationGroup(true); SetHueGroup(true); SetBlueFilterGroup(true); }));
                                LoadBrightness();
                                LoadContrast();
                                LoadShadowBoost();
                                LoadBLFilter();
                                LoadColorTemp();
                                if (DisplayVariables.IsColorTempUser)
                                {
                                    LoadRed();
                                    LoadGreen();
                                    LoadBlue();
                                }
                                LoadAceSixColorSaturation();
                                LoadAceSixColorHue();
                                LoadSaturation();
                                LoadHue();
                                LoadAceGamma();
                                if (DisplayVariables.IsSupportOD)
                                {
                                    LoadOD();
                                }
                                LoadVividPixel();
                                // Loads and actions here are the same as in modes 4, 18 and 19.
                                // Outside power saving, modes 11 to 13 therefore behave like those
                                // modes.
                                System.Action SetRacingAll = new Action(() =>
                                {
                                    SetBrightnessGroup(true);
                                    SetContrastGroup(true);
                                    SetShadowBoostGroup(true);
                                    SetColorTempGroup(true);
                                    SetAceColorRichnessGroup(true);
                                    AceColorRichnessCombo.SelectedIndex = (int)CurrentSettings.ColorRichness;
                                    SetAceGammaGroup(true);
                                    SetODGroup(true);
                                    SetVividPixelGroup(true);
                                });
                                this.Dispatcher.Invoke(SetRacingAll);
                            }
                            break;

                        default:
                            // An unknown Ace mode reaches this case only with HDR off. With HDR
                            // on, the HDR block replaces the whole switch.
                            System.Action SetAllDefault = new System.Action(() =>
                            {
                                ControlGrid.Visibility = System.Windows.Visibility.Hidden;
                                Import.Visibility = System.Windows.Visibility.Hidden;
                                Export.Visibility = System.Windows.Visibility.Hidden;
                                SetIntroductionImage(false);
                                SetLoadingStyle(true);
                            });
                            this.Dispatcher.Invoke(SetAllDefault);
                            break;
                    }
                }
            }
            else if (DeviceStatus.Series == ProductLine.MainStream)
            {

                // MainStream never enables the ASCR group in any listed mode, although ASCR is
                // still read in several of them.
                switch (CurrentSettings.PresentMode)
                {
                    // Each MainStream mode action toggles twelve groups, the basic Gaming set
                    // without vivid pixel. The vivid pixel group keeps whatever state it had.
                    case 1:
                        LoadBrightness();
                        LoadContrast();
                        LoadSaturation();
                        LoadOD();
                        LoadASCR();
                        LoadColorTemp();
                        LoadShadowBoost();
                        CurrentSettings.BlueFilter = 0;
                        CurrentSettings.Hue = 0;

                        System.Action SetSportsAndRPG = new System.Action(() =>
                        {
                            SetBrightnessGroup(true);
                            SetContrastGroup(true);
                            SetSaturationGroup(true);
                            SetHueGroup(false);
                            SetODGroup(true);
                            SetBlueFilterGroup(false);
                            SetRedColorGroup(true);
                            SetGreenColorGroup(true);
                            SetBlueColorGroup(true);
                            SetASCRGroup(false);
                            SetShadowBoostGroup(true);
                            SetColorTempGroup(true);
                        });
                        this.Dispatcher.Invoke(SetSportsAndRPG);
                        break;

                    // Mode 2 matches mode 1 in its loads, forced values and enabled groups.
                    case 2:
                        LoadBrightness();
                        LoadContrast();
                        LoadSaturation();
                        LoadOD();
                        LoadASCR();
                        LoadColorTemp();
                        LoadShadowBoost();
                        CurrentSettings.BlueFilter = 0;
                        CurrentSettings.Hue = 0;

                        System.Action SetFPS = new System.Action(() =>
                        {
                            SetBrightnessGroup(true);
                            SetContrastGroup(true);
                            SetSaturationGroup(true);
                            SetHueGroup(false);
                            SetODGroup(true);
                            SetBlueFilterGroup(false);
                            SetRedColorGroup(true);
                            SetGreenColorGroup(true);
                            SetBlueColorGroup(true);
                            SetASCRGroup(false);
                            SetShadowBoostGroup(true);
                            SetColorTempGroup(true);
                        });
                        this.Dispatcher.Invoke(SetFPS);
                        break;
                    case 3:
                        // OD is the only value loaded. Brightness is forced instead of read,
                        // unlike the Gaming and Portable mode 3 cases, which both load it.
                        LoadOD();
                        // ColorTemp itself is not written in this case. Only the user flag is
                        // cleared, so the stored colour temperature keeps its earlier value.
                        DisplayVariables.IsColorTempUser = false;
                        // MainStream mode 3 forces brightness 0 as well as the colour presets,
                        // leaving only OD adjustable.
                        CurrentSettings.Brightness = 0;
                        CurrentSettings.Contrast = 80;
                        CurrentSettings.Saturation = 50;
                        CurrentSettings.BlueFilter = 0;
                        CurrentSettings.Hue = 0;
                        CurrentSettings.ShadowBoost = 0;
                        CurrentSettings.ASCR = false;

                        System.Action SetRTS = new System.Action(() =>
                        {
                            SetBrightnessGroup(false);
                            SetContrastGroup(false);
                            SetSaturationGroup(false);
                            SetHueGroup(false);
                            SetODGroup(true);
                            SetBlueFilterGroup(false);
                            SetRedColorGroup(false);
                            SetGreenColorGroup(false);
                            SetBlueColorGroup(false);
                            SetASCRGroup(false);
                            SetShadowBoostGroup(false);
                            SetColorTempGroup(false);
                        });
                        // Only OD is enabled, the narrowest MainStream set outside the HDR branch
                        // of mode 4. The gain override skips mode 3 by number, so the gains stay
                        // disabled as set here.
                        this.Dispatcher.Invoke(SetRTS);
                        break;

                    // Shadow boost and ASCR are forced before the branch. Shadow boost is reloaded
                    // in both HDR-off branches, so only ASCR and saturation keep the forced
                    // values.
                    case 4:
                        CurrentSettings.Hue = 0;
                        CurrentSettings.Saturation = 0;
                        CurrentSettings.BlueFilter = 0;
                        CurrentSettings.ShadowBoost = 0;
                        CurrentSettings.ASCR = false;

                        // for non-RacingMode && non-PowerSavingMode -> HDR Off
                        if ((DisplayVariables.IsEnableHDR == false) && (DisplayVariables.IsPowerSavingMode == false))
                        {
                            // The two HDR-off branches make identical loads and enable the same
                            // groups. They differ only in whether isBLFMaxValue can disable
                            // brightness.
                            LoadBrightness();
                            LoadContrast();
                            LoadOD();
                            LoadBLFilter();
                            LoadShadowBoost();
                            LoadColorTemp();

                            System.Action SetRacing = new System.Action(() =>
                            {
                                if (isBLFMaxValue)
                                {
                                    SetBrightnessGroup(false);
                                }
                                else
                                {
                                    SetBrightnessGroup(true);
                                }
                                SetContrastGroup(true);
                                // Saturation stays at the forced 0 because neither HDR-off branch
                                // loads it, and its group is disabled to match.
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
                            });
                            this.Dispatcher.Invoke(SetRacing);
                        }
                        else if ((DisplayVariables.IsEnableHDR == false) && (DisplayVariables.IsPowerSavingMode == true))
                        {
                            // In power saving the gain override is skipped. The red, green and
                            // blue groups therefore keep the enabled state set below without the
                            // gains being loaded in this mode.
                            LoadBrightness();
                            LoadContrast();
                            LoadOD();
                            LoadBLFilter();
                            LoadShadowBoost();
                            LoadColorTemp();

                            System.Action SetHDRModeOff = new System.Action(() =>
                            {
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
                            });
                            this.Dispatcher.Invoke(SetHDRModeOff);
                        }
                        else
                        {
                            // With HDR on, no value is read and every group is disabled.
                            System.Action SetHDRModeON = new System.Action(() =>
                            {
                                SetBrightnessGroup(false);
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
                            });
                            // With HDR on, this mode reads nothing. Every value except the five
                            // forced above keeps what the previous mode left.
                            this.Dispatcher.Invoke(SetHDRModeON);
                        }
                        break;

                    // Mode 5 makes the same loads and enables the same groups as modes 1, 2 and 6,
                    // with hue and blue filter forced to 0.
                    case 5:
                        LoadBrightness();
                        LoadContrast();
                        LoadSaturation();
                        LoadOD();
                        LoadShadowBoost();
                        LoadASCR();
                        LoadColorTemp();
                        CurrentSettings.Hue = 0;
                        CurrentSettings.BlueFilter = 0;

                        System.Action SetMoba = new System.Action(() =>
                        {
                            SetBrightnessGroup(true);
                            SetContrastGroup(true);
                            SetSaturationGroup(true);
                            SetHueGroup(false);
                            SetODGroup(true);
                            SetBlueFilterGroup(false);
                            SetRedColorGroup(true);
                            SetGreenColorGroup(true);
                            SetBlueColorGroup(true);
                            SetASCRGroup(false);
                            SetShadowBoostGroup(true);
                            SetColorTempGroup(true);
                        });
                        this.Dispatcher.Invoke(SetMoba);
                        break;

                    case 6:
                        LoadBrightness();
                        LoadContrast();
                        LoadSaturation();
                        LoadOD();
                        LoadASCR();
                        LoadShadowBoost();
                        LoadColorTemp();
                        CurrentSettings.BlueFilter = 0;
                        CurrentSettings.Hue = 0;

                        System.Action SetStandardMS = new System.Action(() =>
                        {
                            SetBrightnessGroup(true);
                            SetContrastGroup(true);
                            SetSaturationGroup(true);
                            SetHueGroup(false);
                            SetODGroup(true);
                            SetBlueFilterGroup(false);
                            SetRedColorGroup(true);
                            SetGreenColorGroup(true);
                            SetBlueColorGroup(true);
                            SetASCRGroup(false);
                            SetShadowBoostGroup(true);
                            SetColorTempGroup(true);
                        });
                        this.Dispatcher.Invoke(SetStandardMS);
                        break;

                    case 7:
                        LoadBrightness();
                        LoadOD();
                        // Mode 7 fixes contrast 80, saturation 50 and shadow boost 0 and clears
                        // the user colour temperature. Only brightness and OD stay adjustable.
                        CurrentSettings.Contrast = 80;
                        CurrentSettings.Saturation = 50;
                        CurrentSettings.BlueFilter = 0;
                        CurrentSettings.Hue = 0;
                        CurrentSettings.ShadowBoost = 0;
                        CurrentSettings.ASCR = false;
                        // ColorTemp is not forced here, as in mode 3. Mode 7 is not skipped by the
                        // gain override, so outside HDR and power saving the cleared flag makes
                        // the override disable the gains.
                        DisplayVariables.IsColorTempUser = false;

                        System.Action SetCompetition = new System.Action(() =>
                        {
                            SetBrightnessGroup(true);
                            SetContrastGroup(false);
                            SetSaturationGroup(false);
                            SetHueGroup(false);
                            SetODGroup(true);
                            SetBlueFilterGroup(false);
                            SetRedColorGroup(false);
                            SetGreenColorGroup(false);
                            SetBlueColorGroup(false);
                            SetASCRGroup(false);
                            SetShadowBoostGroup(false);
                            SetColorTempGroup(false);
                        });
                        this.Dispatcher.Invoke(SetCompetition);
                        break;

                    case 8:
                        LoadBrightness();
                        LoadContrast();
                        LoadSaturation();
                        LoadOD();
                        LoadASCR();
                        LoadColorTemp();
                        // Mode 8 reads saturation but forces shadow boost 0 and disables its
                        // group.
                        CurrentSettings.ShadowBoost = 0;
                        CurrentSettings.BlueFilter = 0;
                        CurrentSettings.Hue = 0;

                        System.Action SetAdaptive = new System.Action(() =>
                        {
                            SetBrightnessGroup(true);
                            SetContrastGroup(true);
                            SetSaturationGroup(true);
                            SetHueGroup(false);
                            SetODGroup(true);
                            SetBlueFilterGroup(false);
                            SetRedColorGroup(true);
                            SetGreenColorGroup(true);
                            SetBlueColorGroup(true);
                            SetASCRGroup(false);
                            SetShadowBoostGroup(false);
                            SetColorTempGroup(true);
                        });
                        this.Dispatcher.Invoke(SetAdaptive);
                        break;
                    default:
                        System.Action SetDefaultMS = new System.Action(() =>
                        {
                            ControlGrid.Visibility = System.Windows.Visibility.Hidden;
                            Import.Visibility = System.Windows.Visibility.Hidden;
                            Export.Visibility = System.Windows.Visibility.Hidden;
                            SetIntroductionImage(false);
                            SetLoadingStyle(true);
                        });
                        this.Dispatcher.Invoke(SetDefaultMS);
                        break;
                }
            }
            else if (DeviceStatus.Series == ProductLine.Portable)
            {
                // Portable cases never test HDR or power saving themselves. Those flags only
                // affect the shared overrides after the switch.
                switch (CurrentSettings.PresentMode)
                {
                    // Portable actions toggle the same twelve groups as MainStream. ASCR is
                    // enabled in every Portable mode except 3 and 4, and shadow boost is disabled
                    // in all of them.
                    case 1:
                        LoadBrightness();
                        LoadContrast();
                        LoadSaturation();
                        LoadOD();
                        LoadASCR();
                        LoadColorTemp();
                        // Portable modes force shadow boost 0 and keep its group disabled, except
                        // mode 5, which neither forces nor loads it.
                        CurrentSettings.ShadowBoost = 0;
                        CurrentSettings.BlueFilter = 0;
                        CurrentSettings.Hue = 0;

                        System.Action SetUNIVERSAL = new System.Action(() =>
                        {
                            SetBrightnessGroup(true);
                            SetContrastGroup(true);
                            SetSaturationGroup(true);
                            SetHueGroup(false);
                            SetODGroup(true);
                            SetBlueFilterGroup(false);
                            SetRedColorGroup(true);
                            SetGreenColorGroup(true);
                            SetBlueColorGroup(true);
                            SetASCRGroup(true);
                            SetShadowBoostGroup(false);
                            SetColorTempGroup(true);
                        });
                        this.Dispatcher.Invoke(SetUNIVERSAL);
                        break;

                    // Mode 2 matches mode 1 in loads, forced values and groups; only the action
                    // name differs.
                    case 2:
                        LoadBrightness();
                        LoadContrast();
                        LoadSaturation();
                        LoadOD();
                        LoadASCR();
                        LoadColorTemp();
                        CurrentSettings.ShadowBoost = 0;
                        CurrentSettings.BlueFilter = 0;
                        CurrentSettings.Hue = 0;

                        System.Action SetModeSport = new System.Action(() =>
                        {
                            SetBrightnessGroup(true);
                            SetContrastGroup(true);
                            SetSaturationGroup(true);
                            SetHueGroup(false);
                            SetODGroup(true);
                            SetBlueFilterGroup(false);
                            SetRedColorGroup(true);
                            SetGreenColorGroup(true);
                            SetBlueColorGroup(true);
                            SetASCRGroup(true);
                            SetShadowBoostGroup(false);
                            SetColorTempGroup(true);
                        });
                        this.Dispatcher.Invoke(SetModeSport);
                        break;

                    // Portable mode 3 differs from Gaming mode 3 in two ways: it also forces
                    // shadow boost to 0, and it neither loads nor toggles vivid pixel.
                    case 3:
                        LoadBrightness();
                        LoadOD();
                        CurrentSettings.Contrast = 80;
                        CurrentSettings.ShadowBoost = 0;
                        CurrentSettings.Saturation = 50;
                        CurrentSettings.BlueFilter = 0;
                        CurrentSettings.Hue = 0;
                        CurrentSettings.ASCR = false;
                        // Portable mode 3 fixes sRGB and the colour presets, and clears the user
                        // colour temperature.
                        CurrentSettings.ColorTemp = (uint)GamingColorTemp.SRGB;
                        DisplayVariables.IsColorTempUser = false;

                        System.Action SetModeLockedColor = new System.Action(() =>
                        {
                            SetBrightnessGroup(true);
                            SetContrastGroup(false);
                            SetSaturationGroup(false);
                            SetHueGroup(false);
                            SetODGroup(true);
                            SetBlueFilterGroup(false);
                            SetRedColorGroup(false);
                            SetGreenColorGroup(false);
                            SetBlueColorGroup(false);
                            SetASCRGroup(false);
                            SetShadowBoostGroup(false);
                            SetColorTempGroup(false);
                        });
                        this.Dispatcher.Invoke(SetModeLockedColor);
                        break;

                    case 4:
                        LoadBrightness();
                        LoadContrast();
                        LoadSaturation();
                        LoadOD();
                        // Mode 4 is the only Portable mode that reads the blue filter and enables
                        // its group. ASCR is read but kept disabled.
                        LoadBLFilter();
                        LoadASCR();
                        LoadColorTemp();
                        CurrentSettings.ShadowBoost = 0;
                        CurrentSettings.Hue = 0;

                        System.Action SetModeBlueFilter = new System.Action(() =>
                        {
                            SetBrightnessGroup(true);
                            SetContrastGroup(true);
                            SetSaturationGroup(true);
                            SetHueGroup(false);
                            SetODGroup(true);
                            SetBlueFilterGroup(true);
                            SetRedColorGroup(true);
                            SetGreenColorGroup(true);
                            SetBlueColorGroup(true);
                            SetASCRGroup(false);
                            SetShadowBoostGroup(false);
                            SetColorTempGroup(true);
                        });
                        // Portable mode 4 is not skipped by the gain override. With
                        // IsColorTempUser false and HDR and power saving off, its red, green and
                        // blue groups end up disabled even though they are enabled here.
                        this.Dispatcher.Invoke(SetModeBlueFilter);
                        break;

                    case 5:
                        CurrentSettings.Hue = 0;
                        CurrentSettings.BlueFilter = 0;
                        LoadBrightness();
                        LoadContrast();
                        LoadSaturation();
                        LoadOD();
                        LoadASCR();
                        LoadColorTemp();

                        System.Action SetModeRPG = new System.Action(() =>
                        {
                            SetBrightnessGroup(true);
                            SetContrastGroup(true);
                            SetSaturationGroup(true);
                            SetHueGroup(false);
                            SetODGroup(true);
                            SetBlueFilterGroup(false);
                            SetRedColorGroup(true);
                            SetGreenColorGroup(true);
                            SetBlueColorGroup(true);
                            SetASCRGroup(true);
                            SetShadowBoostGroup(false);
                            SetColorTempGroup(true);
                        });
                        this.Dispatcher.Invoke(SetModeRPG);
                        break;

                    // Modes 6 to 9 repeat mode 1's loads, forced values and enabled groups. Mode 7
                    // only loads OD before contrast.
                    case 6:
                        LoadBrightness();
                        LoadContrast();
                        LoadSaturation();
                        LoadOD();
                        LoadASCR();
                        LoadColorTemp();
                        CurrentSettings.ShadowBoost = 0;
                        CurrentSettings.BlueFilter = 0;
                        CurrentSettings.Hue = 0;

                        System.Action SetModeMOBA = new System.Action(() =>
                        {
                            SetBrightnessGroup(true);
                            SetContrastGroup(true);
                            SetSaturationGroup(true);
                            SetHueGroup(false);
                            SetODGroup(true);
                            SetBlueFilterGroup(false);
                            SetRedColorGroup(true);
                            SetGreenColorGroup(true);
                            SetBlueColorGroup(true);
                            SetASCRGroup(true);
                            SetShadowBoostGroup(false);
                            SetColorTempGroup(true);
                        });
                        this.Dispatcher.Invoke(SetModeMOBA);
                        break;

                    case 7:
                        LoadBrightness();
                        LoadOD();
                        LoadContrast();
                        LoadSaturation();
                        LoadASCR();
                        LoadColorTemp();
                        CurrentSettings.ShadowBoost = 0;
                        CurrentSettings.BlueFilter = 0;
                        CurrentSettings.Hue = 0;

                        System.Action SetModeFPS = new System.Action(() =>
                        {
                            SetBrightnessGroup(true);
                            SetContrastGroup(true);
                            SetSaturationGroup(true);
                            SetHueGroup(false);
                            SetODGroup(true);
                            SetBlueFilterGroup(false);
                            SetRedColorGroup(true);
                            SetGreenColorGroup(true);
                            SetBlueColorGroup(true);
                            SetASCRGroup(true);
                            SetShadowBoostGroup(false);
                            SetColorTempGroup(true);
                        });
                        this.Dispatcher.Invoke(SetModeFPS);
                        break;
                    case 8:
                        LoadBrightness();
                        LoadContrast();
                        LoadSaturation();
                        LoadOD();
                        LoadASCR();
                        LoadColorTemp();
                        CurrentSettings.ShadowBoost = 0;
                        CurrentSettings.BlueFilter = 0;
                        CurrentSettings.Hue = 0;

                        System.Action SetModeOD = new System.Action(() =>
                        {
                            SetBrightnessGroup(true);
                            SetContrastGroup(true);
                            SetSaturationGroup(true);
                            SetHueGroup(false);
                            SetODGroup(true);
                            SetBlueFilterGroup(false);
                            SetRedColorGroup(true);
                            SetGreenColorGroup(true);
                            SetBlueColorGroup(true);
                            SetASCRGroup(true);
                            SetShadowBoostGroup(false);
                            SetColorTempGroup(true);
                        });
                        this.Dispatcher.Invoke(SetModeOD);
                        break;

                    case 9:
                        LoadBrightness();
                        LoadContrast();
                        LoadSaturation();
                        LoadOD();
                        LoadASCR();
                        LoadColorTemp();
                        CurrentSettings.ShadowBoost = 0;
                        CurrentSettings.BlueFilter = 0;
                        CurrentSettings.Hue = 0;

                        System.Action SetModeGeneral = new System.Action(() =>
                        {
                            SetBrightnessGroup(true);
                            SetContrastGroup(true);
                            SetSaturationGroup(true);
                            SetHueGroup(false);
                            SetODGroup(true);
                            SetBlueFilterGroup(false);
                            SetRedColorGroup(true);
                            SetGreenColorGroup(true);
                            SetBlueColorGroup(true);
                            SetASCRGroup(true);
                            SetShadowBoostGroup(false);
                            SetColorTempGroup(true);
                        });
                        this.Dispatcher.Invoke(SetModeGeneral);
                        break;
                    default:
                        System.Action SetDefaultPL = new System.Action(() =>
                        {
                            ControlGrid.Visibility = System.Windows.Visibility.Hidden;
                            Import.Visibility = System.Windows.Visibility.Hidden;
                            Export.Visibility = System.Windows.Visibility.Hidden;
                            SetIntroductionImage(false);
                            SetLoadingStyle(true);
                        });
                        this.Dispatcher.Invoke(SetDefaultPL);
                        break;
                }
            }
            else if (DeviceStatus.Series == ProductLine.ProArt)
            {
                // The ProArt combo boxes and gamma status are refreshed before the switch, so
                // every ProArt mode, including the default, gets them.
                SetProArtComboBoxStatusByMode();
                GetProArtGammaStatus();
                
                // Gamma, sharpness, the offsets, input range, signal and backlight groups are
                // toggled only in this branch. Vivid pixel is never toggled here.
                switch (CurrentSettings.PresentMode)
                {
                    // Modes 0 and 1 share this path. OD is forced to 0 and ASCR off before
                    // branching. LoadOD then replaces OD in the first two branches, so the zero
                    // survives only with HDR on.
                    case 0:
                    case 1:
                        CurrentSettings.OD = 0;
                        CurrentSettings.ASCR = false;
                        // As in Gaming mode 5, HDR decides first. With both HDR and power saving
                        // set, the last branch runs.
                        if ((DisplayVariables.IsEnableHDR == false) && (DisplayVariables.IsPowerSavingMode == false))
                        {
                            LoadBrightness();
                            LoadContrast();
                            LoadSaturation();
                            LoadHue();
                            LoadOD();
                            LoadColorTemp();
                            LoadGamma();
                            LoadRed();
                            LoadGreen();
                            LoadBlue();
                            LoadRedOffset();
                            LoadGreenOffset();
                            LoadBlueOffset();
                            LoadSharpness();
                            LoadInputRange();
                            // On ProductLine.ProArt, the blue filter is loaded only in this
                            // branch. That is why its group is enabled here and disabled on every
                            // other path of this line.
                            LoadBLFilter();
                            LoadSignal();
                            LoadBacklight();

                            System.Action SetSRGB = new System.Action(() =>
                            {
                                SetBrightnessGroup(true);
                                SetContrastGroup(true);
                                SetSaturationGroup(true);
                                SetHueGroup(true);
                                SetGammaGroup(true);
                                SetSharpnessGroup(true);
                                SetODGroup(true);
                                SetBlueFilterGroup(true);
                                SetRedColorGroup(true);
                                SetGreenColorGroup(true);
                                SetBlueColorGroup(true);
                                SetRedOffsetGroup(true);
                                SetGreenOffsetGroup(true);
                                SetBlueOffsetGroup(true);
                                SetInputRangeGroup(true);
                                // ASCR and shadow boost are disabled on every ProArt path. In
                                // modes 0 and 1, ASCR is forced off above, but shadow boost is not
                                // forced.
                                SetASCRGroup(false);
                                SetShadowBoostGroup(false);
                                SetColorTempGroup(true);
                                SetSignalGroup(true);
                                SetBacklightGroup(true);
                            });
                            this.Dispatcher.Invoke(SetSRGB);
                        }
                        else if ((DisplayVariables.IsEnableHDR == false) && (DisplayVariables.IsPowerSavingMode == true))
                        {
                            // The power-saving branch does not load gamma. Neither gamma nor
                            // sharpness is toggled here, even though sharpness is loaded, so both
                            // groups keep their previous state.
                            LoadBrightness();
                            LoadContrast();
                            LoadSaturation();
                            LoadHue();
                            LoadColorTemp();
                            LoadRed();
                            LoadGreen();
                            LoadBlue();
                            LoadRedOffset();
                            LoadGreenOffset();
                            LoadBlueOffset();
                            LoadSignal();
                            LoadBacklight();
                            LoadSharpness();
                            LoadOD();
                            LoadInputRange();

                            System.Action SetSrgbPowerSave = new System.Action(() =>
                            {
                                SetBrightnessGroup(true);
                                SetContrastGroup(true);
                                SetSaturationGroup(true);
                                SetHueGroup(true);
                                SetODGroup(true);
                                SetBlueFilterGroup(false);
                                SetRedColorGroup(true);
                                SetGreenColorGroup(true);
                                SetBlueColorGroup(true);
                                SetRedOffsetGroup(true);
                                SetGreenOffsetGroup(true);
                                SetBlueOffsetGroup(true);
                                SetASCRGroup(false);
                                SetShadowBoostGroup(false);
                                SetColorTempGroup(true);
                                SetInputRangeGroup(true);
                                SetSignalGroup(true);
                                SetBacklightGroup(true);
                            });
                            this.Dispatcher.Invoke(SetSrgbPowerSave);
                        }
                        else
                        {
                            // With HDR on, nothing is loaded and every group is disabled. The
                            // values forced above are the only ones changed.
                            System.Action SetHDRModeON = new System.Action(() =>
                            {
                                // The HDR branch calls no setter for gamma or sharpness, so those
                                // two groups keep the state of the previous mode.
                                SetBrightnessGroup(false);
                                SetContrastGroup(false);
                                SetSaturationGroup(false);
                                SetHueGroup(false);
                                SetODGroup(false);
                                SetBlueFilterGroup(false);
                                SetRedColorGroup(false);
                                SetGreenColorGroup(false);
                                SetBlueColorGroup(false);
                                SetRedOffsetGroup(false);
                                SetGreenOffsetGroup(false);
                                SetBlueOffsetGroup(false);
                                SetASCRGroup(false);
                                SetShadowBoostGroup(false);
                                SetColorTempGroup(false);
                                SetInputRangeGroup(false);
                                SetSignalGroup(false);
                                SetBacklightGroup(false);
                            });
                            this.Dispatcher.Invoke(SetHDRModeON);
                        }
                        break;

                    // ProArt EDR HDR10
                    case 5:
                        // Example: with IsProArtWithoutVSeries true, the page ends with gamma 2,
                        // all gains and offsets 0, saturation 0 and the standard colour
                        // temperature. Only brightness, contrast, sharpness, OD, input range,
                        // signal and backlight are enabled, and the HDR block after the switch can
                        // then disable brightness too.
                        LoadBrightness();
                        LoadContrast();
                        LoadOD();
                        LoadSharpness();
                        LoadInputRange();
                        LoadSignal();
                        LoadBacklight();

                        // Without the V series, the gamma, gain and offset values are not read.
                        // They are fixed to gamma 2 and zero gains and offsets, and their groups
                        // are disabled below.
                        if (!DisplayVariables.IsProArtWithoutVSeries)
                        {
                            LoadGamma();
                            LoadRed();
                            LoadGreen();
                            LoadBlue();                            
                            LoadRedOffset();
                            LoadGreenOffset();
                            LoadBlueOffset();
                        }
                        else
                        {
                            // Gamma 2 is written as a plain number, as in mode 8, while mode 11
                            // writes 0. The gamma group is disabled in each of these cases.
                            CurrentSettings.Gamma = 2;
                            CurrentSettings.RedGain = 0;
                            CurrentSettings.BlueGain = 0;
                            CurrentSettings.GreenGain = 0;
                            CurrentSettings.RedOffset = 0;
                            CurrentSettings.BlueOffset = 0;
                            CurrentSettings.GreenOffset = 0;
                        }
                        CurrentSettings.BlueFilter = 0;
                        // Saturation and hue are forced to 0 and disabled here. Modes 8, 9, 10,
                        // 11, 14, 22, 23 and 30 load and enable both.
                        CurrentSettings.Saturation = 0;
                        CurrentSettings.ShadowBoost = 0;
                        CurrentSettings.Hue = 0;
                        CurrentSettings.ASCR = false;
                        // EDR HDR10 always uses the standard colour temperature and clears the
                        // user colour temperature, so the colour temperature group is disabled
                        // below.
                        CurrentSettings.ColorTemp = (uint)ProArtColorTemp.Standard;
                        DisplayVariables.IsColorTempUser = false;

                        System.Action SetEDRHDR10 = new System.Action(() =>
                        {
                            SetBrightnessGroup(true);
                            SetContrastGroup(true);
                            SetSaturationGroup(false);
                            SetHueGroup(false);
                            SetSharpnessGroup(true);
                            SetODGroup(true);
                            SetInputRangeGroup(true);
                            SetASCRGroup(false);
                            SetShadowBoostGroup(false);
                            SetColorTempGroup(false);
                            SetSignalGroup(true);
                            SetBacklightGroup(true);
                            SetBlueFilterGroup(false);

                            // SetGammaGroup(false) is called twice here, and the repeat has no
                            // extra effect.
                            if (DisplayVariables.IsProArtWithoutVSeries)
                            {
                                SetGammaGroup(false);
                                SetGammaGroup(false);
                                SetRedColorGroup(false);
                                SetGreenColorGroup(false);
                                SetBlueColorGroup(false);
                                SetRedOffsetGroup(false);
                                SetGreenOffsetGroup(false);
                                SetBlueOffsetGroup(false);
                            }
                            else
                            {
                                SetGammaGroup(true);
                                SetRedColorGroup(true);
                                SetGreenColorGroup(true);
                                SetBlueColorGroup(true);
                                SetRedOffsetGroup(true);
                                SetGreenOffsetGroup(true);
                                SetBlueOffsetGroup(true);                                
                            }
                        });
                        this.Dispatcher.Invoke(SetEDRHDR10);
                        break;

                    // ProArt HDR10 /ProArt HDR10 PQ
                    case 8:                        
                        // Mode 8 loads the gains and offsets and keeps them enabled whatever
                        // IsProArtWithoutVSeries holds. In mode 5, that flag removes them.
                        LoadBrightness();
                        LoadContrast();
                        LoadSaturation();
                        LoadHue();
                        LoadOD();
                        LoadRed();
                        LoadGreen();
                        LoadBlue();
                        LoadRedOffset();
                        LoadGreenOffset();
                        LoadBlueOffset();
                        LoadSharpness();
                        LoadInputRange();
                        LoadSignal();
                        LoadBacklight();

                        // Without the V series, gamma is fixed at 2 and its group disabled.
                        // Otherwise it is read from the device and editable.
                        if (DisplayVariables.IsProArtWithoutVSeries)
                        {
                            CurrentSettings.Gamma = 2;
                        }
                        else
                        {
                            LoadGamma();
                        }

                        // Blue filter is forced to 0 in modes 5, 8, 9, 10, 11 and 14. It is not
                        // forced in 22, 23, 30 or the pixel modes, where the disabled slider keeps
                        // its previous value.
                        CurrentSettings.BlueFilter = 0;
                        // HDR10 pins the colour temperature to standard and clears the user flag,
                        // so the colour temperature group is disabled below.
                        CurrentSettings.ColorTemp = (uint)ProArtColorTemp.Standard;
                        DisplayVariables.IsColorTempUser = false;
                        CurrentSettings.ShadowBoost = 0;

                        System.Action SetHDR10 = new System.Action(() =>
                        {
                            SetBrightnessGroup(true);
                            SetContrastGroup(true);
                            SetSaturationGroup(true);
                            SetHueGroup(true);
                            SetSharpnessGroup(true);
                            SetODGroup(true);

                            SetRedColorGroup(true);
                            SetGreenColorGroup(true);
                            SetBlueColorGroup(true);
                            SetRedOffsetGroup(true);
                            SetGreenOffsetGroup(true);
                            SetBlueOffsetGroup(true);
                            SetInputRangeGroup(true);
                            SetASCRGroup(false);
                            SetShadowBoostGroup(false);
                            SetColorTempGroup(false);
                            SetSignalGroup(true);
                            SetBacklightGroup(true);
                            SetBlueFilterGroup(false);

                            if (DisplayVariables.IsProArtWithoutVSeries)
                            {
                                SetGammaGroup(false);
                            }
                            else
                            {
                                SetGammaGroup(true);
                            }
                        });
                        this.Dispatcher.Invoke(SetHDR10);
                        break;

                    // ProArt HLG
                    case 9: 
                        // HLG loads gamma and enables its group unconditionally. Modes 5 and 8
                        // make the same choice depend on IsProArtWithoutVSeries.
                        LoadBrightness();
                        LoadContrast();
                        LoadSaturation();
                        LoadHue();
                        LoadOD();
                        LoadColorTemp();
                        LoadRed();
                        LoadGreen();
                        LoadBlue();
                        LoadRedOffset();
                        LoadGreenOffset();
                        LoadBlueOffset();
                        LoadSharpness();
                        LoadInputRange();
                        LoadSignal();
                        LoadBacklight();
                        LoadGamma();
                        CurrentSettings.ShadowBoost = 0;
                        CurrentSettings.BlueFilter = 0;
                        // HLG loads every colour value and enables colour temperature, but blue
                        // filter and shadow boost stay at the forced zeros.
                        System.Action SetHLG = new System.Action(() =>
                        {
                            SetBrightnessGroup(true);
                            SetContrastGroup(true);
                            SetSaturationGroup(true);
                            SetHueGroup(true);
                            SetSharpnessGroup(true);
                            SetODGroup(true);

                            SetRedColorGroup(true);
                            SetGreenColorGroup(true);
                            SetBlueColorGroup(true);
                            SetRedOffsetGroup(true);
                            SetGreenOffsetGroup(true);
                            SetBlueOffsetGroup(true);
                            SetInputRangeGroup(true);
                            SetASCRGroup(false);
                            SetShadowBoostGroup(false);
                            SetColorTempGroup(true);
                            SetBacklightGroup(true);
                            SetSignalGroup(true);
                            SetGammaGroup(true);
                            SetBlueFilterGroup(false);
                        });
                        this.Dispatcher.Invoke(SetHLG);
                        break;

                    // ProArt DCI-P3
                    case 10:
                    case 31:
                    case 32:
                        // Modes 10, 31 and 32 match HLG in loads, forced values and enabled
                        // groups, so this method treats all four alike.
                        LoadBrightness();
                        LoadContrast();
                        LoadSaturation();
                        LoadHue();
                        LoadOD();
                        LoadColorTemp();
                        LoadRed();
                        LoadGreen();
                        LoadBlue();
                        LoadRedOffset();
                        LoadGreenOffset();
                        LoadBlueOffset();
                        LoadSharpness();
                        LoadInputRange();
                        LoadSignal();
                        LoadBacklight();
                        LoadGamma();
                        CurrentSettings.BlueFilter = 0;
                        CurrentSettings.ShadowBoost = 0;
                        // DCI-P3 and modes 31 and 32 share this handling, with every colour group
                        // enabled except ASCR, shadow boost and blue filter.
                        System.Action SetP3 = new System.Action(() =>
                        {
                            SetBrightnessGroup(true);
                            SetContrastGroup(true);
                            SetSaturationGroup(true);
                            SetHueGroup(true);
                            SetGammaGroup(true);
                            SetSharpnessGroup(true);
                            SetODGroup(true);

                            SetRedColorGroup(true);
                            SetGreenColorGroup(true);
                            SetBlueColorGroup(true);
                            SetRedOffsetGroup(true);
                            SetGreenOffsetGroup(true);
                            SetBlueOffsetGroup(true);
                            SetInputRangeGroup(true);
                            SetASCRGroup(false);
                            SetShadowBoostGroup(false);
                            SetColorTempGroup(true);
                            SetBacklightGroup(true);
                            SetSignalGroup(true);
                            SetBlueFilterGroup(false);
                        });
                        this.Dispatcher.Invoke(SetP3);
                        break;

                    // ProArt Adobe RGB
                    case 11:
                        // Adobe RGB matches the DCI-P3 handling except for gamma, which is not
                        // loaded here.
                        LoadBrightness();
                        LoadContrast();
                        LoadSaturation();
                        LoadHue();
                        LoadOD();
                        LoadColorTemp();
                        LoadRed();
                        LoadGreen();
                        LoadBlue();
                        LoadRedOffset();
                        LoadGreenOffset();
                        LoadBlueOffset();
                        LoadSharpness();
                        LoadInputRange();
                        LoadSignal();
                        LoadBacklight();
                        CurrentSettings.BlueFilter = 0;
                        CurrentSettings.ShadowBoost = 0;
                        // Adobe RGB forces gamma 0 without loading it, and the gamma group is
                        // disabled below.
                        CurrentSettings.Gamma = 0;
                        System.Action SetAdobeRGB = new System.Action(() =>
                        {
                            SetBrightnessGroup(true);
                            SetContrastGroup(true);
                            SetSaturationGroup(true);
                            SetHueGroup(true);
                            SetGammaGroup(false);
                            SetSharpnessGroup(true);
                            SetODGroup(true);

                            SetRedColorGroup(true);
                            SetGreenColorGroup(true);
                            SetBlueColorGroup(true);
                            SetRedOffsetGroup(true);
                            SetGreenOffsetGroup(true);
                            SetBlueOffsetGroup(true);
                            SetInputRangeGroup(true);
                            SetASCRGroup(false);
                            SetShadowBoostGroup(false);
                            SetColorTempGroup(true);
                            SetBacklightGroup(true);
                            SetSignalGroup(true);
                            SetBlueFilterGroup(false);
                        });
                        this.Dispatcher.Invoke(SetAdobeRGB);
                        break;

                    // ProArt sRGB PQ
                    case 14:
                        LoadBrightness();
                        LoadContrast();
                        LoadSaturation();
                        LoadHue();
                        LoadOD();
                        LoadColorTemp();
                        LoadGamma();
                        LoadRed();
                        LoadGreen();
                        LoadBlue();
                        LoadRedOffset();
                        LoadGreenOffset();
                        LoadBlueOffset();
                        LoadSharpness();
                        LoadInputRange();
                        LoadSignal();
                        LoadBacklight();
                        CurrentSettings.BlueFilter = 0;
                        // sRGB PQ clears the user colour temperature but still loads and enables
                        // colour temperature.
                        DisplayVariables.IsColorTempUser = false;
                        CurrentSettings.ShadowBoost = 0;
                        // ASCR is forced off here, as in modes 0, 1 and 5. The other ProArt modes
                        // leave the ASCR value untouched, though its group is disabled on every
                        // path.
                        CurrentSettings.ASCR = false;
                        System.Action SetSRGBPQ = new System.Action(() =>
                        {
                            SetBrightnessGroup(true);
                            SetContrastGroup(true);
                            SetSaturationGroup(true);
                            SetHueGroup(true);
                            SetGammaGroup(true);
                            SetSharpnessGroup(true);
                            SetODGroup(true);

                            SetRedColorGroup(true);
                            SetGreenColorGroup(true);
                            SetBlueColorGroup(true);
                            SetRedOffsetGroup(true);
                            SetGreenOffsetGroup(true);
                            SetBlueOffsetGroup(true);
                            SetInputRangeGroup(true);
                            SetASCRGroup(false);
                            SetShadowBoostGroup(false);
                            SetColorTempGroup(true);
                            SetBacklightGroup(true);
                            SetSignalGroup(true);
                            SetBlueFilterGroup(false);
                        });
                        this.Dispatcher.Invoke(SetSRGBPQ);
                        break;

                    // ProArt Ultimated
                    case 22:
                         // The gains are loaded on both sides of the V-series split. The offsets
                         // are loaded only without the V series, and with the V series their
                         // disabled sliders keep their earlier values.
                         LoadBrightness();
                         LoadContrast();
                         LoadSaturation();
                         LoadHue();
                         LoadOD();
                         LoadRed();
                         LoadGreen();
                         LoadBlue();
                         LoadSharpness();
                         LoadInputRange();
                         LoadSignal();
                         LoadBacklight();
                        
                        // Without the V series, gamma and the offsets are read and enabled, and
                        // colour temperature is neither read nor enabled. With the V series it is
                        // the reverse, and the flag must select the same set in the action below.
                        if (DisplayVariables.IsProArtWithoutVSeries)
                        {                            
                            LoadGamma();
                            LoadRedOffset();
                            LoadGreenOffset();
                            LoadBlueOffset();
                        }
                        else
                        {
                            LoadColorTemp();
                        }

                        // Modes 22, 23 and 30 force only shadow boost. Blue filter and ASCR keep
                        // whatever values they had.
                        CurrentSettings.ShadowBoost = 0;

                        System.Action SetUltimated = new System.Action(() =>
                        {
                            SetBrightnessGroup(true);
                            SetContrastGroup(true);
                            SetSaturationGroup(true);
                            SetHueGroup(true);
                            SetSharpnessGroup(true);
                            SetODGroup(true);
                            SetBlueFilterGroup(false);

                            SetRedColorGroup(true);
                            SetGreenColorGroup(true);
                            SetBlueColorGroup(true);
                            SetInputRangeGroup(true);
                            SetASCRGroup(false);
                            SetShadowBoostGroup(false);
                            SetBacklightGroup(true);
                            SetSignalGroup(true);

                            if (DisplayVariables.IsProArtWithoutVSeries)
                            {
                                SetGammaGroup(true);
                                SetColorTempGroup(false);
                                SetRedOffsetGroup(true);
                                SetGreenOffsetGroup(true);
                                SetBlueOffsetGroup(true);
                            }
                            else
                            {
                                SetGammaGroup(false);
                                SetColorTempGroup(true);
                                SetRedOffsetGroup(false);
                                SetGreenOffsetGroup(false);
                                SetBlueOffsetGroup(false);
                            }

                        });
                        this.Dispatcher.Invoke(SetUltimated);
                        break;

                    // ProArt Curived
                    case 23:
                        // Mode 23 repeats mode 22 exactly except for the action name.
                        LoadBrightness();
                        LoadContrast();
                        LoadSaturation();
                        LoadHue();
                        LoadOD();
                        LoadRed();
                        LoadGreen();
                        LoadBlue();
                        LoadSharpness();
                        LoadInputRange();
                        LoadSignal();
                        LoadBacklight();
                        // Same V-series split as mode 22: gamma and offsets without the V series,
                        // colour temperature with it.
                        if (DisplayVariables.IsProArtWithoutVSeries)
                        {
                            LoadGamma();
                            LoadRedOffset();
                            LoadGreenOffset();
                            LoadBlueOffset();
                        }
                        else
                        {
                            LoadColorTemp();
                        }

                        CurrentSettings.ShadowBoost = 0;

                        System.Action SetCurvedForm = new System.Action(() =>
                        {
                            SetBrightnessGroup(true);
                            SetContrastGroup(true);
                            SetSaturationGroup(true);
                            SetHueGroup(true);
                            SetSharpnessGroup(true);
                            SetODGroup(true);
                            SetBlueFilterGroup(false);

                            SetRedColorGroup(true);
                            SetGreenColorGroup(true);
                            SetBlueColorGroup(true);
                            SetInputRangeGroup(true);
                            SetASCRGroup(false);
                            SetShadowBoostGroup(false);
                            SetBacklightGroup(true);
                            SetSignalGroup(true);

                            if (DisplayVariables.IsProArtWithoutVSeries)
                            {
                                SetGammaGroup(true);
                                SetColorTempGroup(false);
                                SetRedOffsetGroup(true);
                                SetGreenOffsetGroup(true);
                                SetBlueOffsetGroup(true);
                            }
                            else
                            {
                                SetGammaGroup(false);
                                SetColorTempGroup(true);
                                SetRedOffsetGroup(false);
                                SetGreenOffsetGroup(false);
                                SetBlueOffsetGroup(false);
                            }

                        });
                        this.Dispatcher.Invoke(SetCurvedForm);
                        break;

                    // ProArt Matte
                    case 30:
                        // Mode 30 repeats modes 22 and 23 except for the action name.
                        LoadBrightness();
                        LoadContrast();
                        LoadSaturation();
                        LoadHue();
                        LoadOD();
                        LoadRed();
                        LoadGreen();
                        LoadBlue();
                        LoadSharpness();
                        LoadInputRange();
                        LoadSignal();
                        LoadBacklight();
                        // Same V-series split as modes 22 and 23.
                        if (DisplayVariables.IsProArtWithoutVSeries)
                        {
                            LoadGamma();
                            LoadRedOffset();
                            LoadGreenOffset();
                            LoadBlueOffset();
                        }
                        else
                        {
                            LoadColorTemp();
                        }

                        CurrentSettings.ShadowBoost = 0;

                        System.Action SetMatte = new System.Action(() =>
                        {
                            SetBrightnessGroup(true);
                            SetContrastGroup(true);
                            SetSaturationGroup(true);
                            SetHueGroup(true);
                            SetSharpnessGroup(true);
                            SetODGroup(true);
                            SetBlueFilterGroup(false);

                            SetRedColorGroup(true);
                            SetGreenColorGroup(true);
                            SetBlueColorGroup(true);
                            SetInputRangeGroup(true);
                            SetASCRGroup(false);
                            SetShadowBoostGroup(false);
                            SetBacklightGroup(true);
                            SetSignalGroup(true);

                            if (DisplayVariables.IsProArtWithoutVSeries)
                            {
                                SetGammaGroup(true);
                                SetColorTempGroup(false);
                                SetRedOffsetGroup(true);
                                SetGreenOffsetGroup(true);
                                SetBlueOffsetGroup(true);
                            }
                            else
                            {
                                SetGammaGroup(false);
                                SetColorTempGroup(true);
                                SetRedOffsetGroup(false);
                                SetGreenOffsetGroup(false);
                                SetBlueOffsetGroup(false);
                            }

                        });
                        this.Dispatcher.Invoke(SetMatte);
                        break;

                    //ProArt Pixel Mode
                    case 20:
                    // These pixel modes share one handler and differ only in the low byte passed
                    // to SetSubHDRByLowByte. A new mode whose low byte collides with an existing
                    // one is treated the same way by that call.
                    case 3840:
                    case 3841:
                    case 3842:
                    case 4096:
                    case 4097:
                    case 4098:
                    case 4607: //1080p_440Hz_FHD_430Hz_LM_OverClock
                    case 4863:
                    case 5120:
                    case 5121:
                    case 5122:
                        // Brightness is loaded although its group is disabled below, so its slider
                        // shows the value from this load without being adjustable.
                        LoadBrightness();
                        LoadRed();
                        LoadGreen();
                        LoadBlue();
                        LoadSignal();
                        LoadBacklight();
                        LoadSharpness();
                        LoadInputRange();

                        // Pixel modes zero shadow boost and OD and disable both. Only the gains,
                        // sharpness, input range, signal and backlight stay adjustable.
                        CurrentSettings.ShadowBoost = 0;
                        // OD is forced to zero without a read, so the disabled OD slider shows 0.
                        CurrentSettings.OD = 0;
                        System.Action SetSubHDR = new System.Action(() =>
                        {
                            // Contrast, saturation, hue, gamma and colour temperature are neither
                            // loaded nor forced in pixel modes. Their disabled sliders keep the
                            // previous mode's values.
                            SetBrightnessGroup(false);
                            SetContrastGroup(false);
                            SetSaturationGroup(false);
                            SetHueGroup(false);
                            SetGammaGroup(false);
                            SetODGroup(false);
                            SetBlueFilterGroup(false);

                            SetRedColorGroup(true);
                            SetGreenColorGroup(true);
                            SetBlueColorGroup(true);
                            SetRedOffsetGroup(false);
                            SetGreenOffsetGroup(false);
                            SetBlueOffsetGroup(false);
                            SetSharpnessGroup(true);
                            SetInputRangeGroup(true);
                            SetASCRGroup(false);
                            SetShadowBoostGroup(false);
                            SetColorTempGroup(false);
                            SetBacklightGroup(true);
                            SetSignalGroup(true);
                            // Only the low byte of the mode is passed on. For example, 4097
                            // (0x1001) gives 1, 3840 (0xF00) gives 0, 4607 (0x11FF) gives 255 and
                            // 20 (0x14) gives 20. Modes that share a low byte therefore reach
                            // SetSubHDRByLowByte with the same value.
                            SetSubHDRByLowByte(CurrentSettings.PresentMode & 0x000000FF);
                        });
                        this.Dispatcher.Invoke(SetSubHDR);
                        break;

                    //ProArt Dolby Vision Pixel Mode
                    case 4867: //1080p_430Hz_FHD_240Hz_LM_OverClock_Dolby
                    case 4868: //OC_RE_COM430_2K_RGB_LOW_DV
                        LoadBrightness();
                        LoadInputRange();
                        LoadRed();
                        LoadGreen();
                        LoadBlue();
                        LoadSignal();
                        LoadBacklight();

                        // Dolby pixel modes also disable sharpness, which is why it is not loaded
                        // here, unlike the other pixel modes.
                        CurrentSettings.ShadowBoost = 0;
                        CurrentSettings.OD = 0;
                        System.Action SetSubHDRDolby = new System.Action(() =>
                        {
                            SetBrightnessGroup(false);
                            SetContrastGroup(false);
                            SetSaturationGroup(false);
                            SetHueGroup(false);
                            SetGammaGroup(false);
                            SetSharpnessGroup(false);
                            SetODGroup(false);
                            SetBlueFilterGroup(false);

                            SetRedColorGroup(true);
                            SetGreenColorGroup(true);
                            SetBlueColorGroup(true);

                            SetRedOffsetGroup(false);
                            SetGreenOffsetGroup(false);
                            SetBlueOffsetGroup(false);
                            SetInputRangeGroup(true);
                            SetASCRGroup(false);
                            SetShadowBoostGroup(false);
                            SetColorTempGroup(false);
                            SetBacklightGroup(true);
                            SetSignalGroup(true);
                            // Same low-byte rule as the pixel modes. 4867 (0x1303) gives 3 and
                            // 4868 (0x1304) gives 4.
                            SetSubHDRDolbyByLowByte(CurrentSettings.PresentMode & 0x000000FF);
                        });
                        this.Dispatcher.Invoke(SetSubHDRDolby);
                        break;

                    default:
                        System.Action SetDefaultPA = new System.Action(() =>
                        {
                            ControlGrid.Visibility = System.Windows.Visibility.Hidden;
                            Import.Visibility = System.Windows.Visibility.Hidden;
                            Export.Visibility = System.Windows.Visibility.Hidden;
                            SetIntroductionImage(false);
                            SetLoadingStyle(true);
                        });
                        // For an unknown mode, the HDR brightness block after this switch still
                        // runs, against a grid that stays hidden until ShowControls.
                        this.Dispatcher.Invoke(SetDefaultPA);
                        break;
                }

                // This runs after the mode switch, so for ProArt without the V series, HDR
                // disables brightness even in modes whose own action enabled it.
                if (DisplayVariables.IsProArtWithoutVSeries)
                {
                    // With the V series, HDR adds no override here, so brightness keeps what the
                    // mode action set.
                    if (DisplayVariables.IsEnableHDR)
                    {
                        System.Action SetBrightnessGroupFalse = new System.Action(() =>
                        {
                            SetBrightnessGroup(false);
                        });
                        this.Dispatcher.Invoke(SetBrightnessGroupFalse);
                    }
                }
            }

            // ProArt is left out of both overrides below, so on ProArt the gain, ASCR, hue and OD
            // groups keep exactly what the per-mode action set.
            if (DeviceStatus.Series != ProductLine.ProArt)
            {
                // For every line except ProArt, outside HDR and power saving, this overrides
                // whatever the per-mode action just did to the red, green and blue gain groups.
                // The groups then follow IsColorTempUser alone. Modes 3 and 10 are tested as raw
                // numbers, so they are skipped on every product line, even though those numbers
                // mean different modes on different lines.
                if ((DisplayVariables.IsEnableHDR == false) && (DisplayVariables.IsPowerSavingMode == false) && CurrentSettings.PresentMode != 3 && CurrentSettings.PresentMode != 10)
                {
                    // With the user colour temperature off, the gain sliders are disabled even in
                    // modes whose own action enabled them, such as gaming mode 1.
                    if (!DisplayVariables.IsColorTempUser)
                    {
                        System.Action RGBOff = new System.Action(() =>
                        {
                            SetRedColorGroup(false);
                            SetGreenColorGroup(false);
                            SetBlueColorGroup(false);
                        });
                        this.Dispatcher.Invoke(RGBOff);
                    }
                    else
                    {
                        // The gains are reloaded here because several modes never load them. In
                        // those modes this is the only point where the gain sliders get current
                        // values before they are enabled.
                        LoadRed();
                        LoadGreen();
                        LoadBlue();
                        System.Action RGBOn = new System.Action(() =>
                        {
                            SetRedColorGroup(true);
                            SetGreenColorGroup(true);
                            SetBlueColorGroup(true);
                        });
                        this.Dispatcher.Invoke(RGBOn);
                    }
                }

                // PG27AQDM is not support these functions.
                if (DisplayVariables.IsPG27AQDM)
                {
                    // This runs after the mode switch, so on a PG27AQDM these three groups end up
                    // disabled even where the mode action enabled them.
                    System.Action SetPG27AQDM = new System.Action(() =>
                    {
                        // Only the groups are disabled. The ASCR, hue and OD values stay as the
                        // mode loaded or forced them.
                        SetASCRGroup(false);
                        SetHueGroup(false);
                        SetODGroup(false);
                    });
                    this.Dispatcher.Invoke(SetPG27AQDM);
                }
            }

            // Slider styles are refreshed once, after every branch has finished toggling groups
            // and overriding values.
            System.Action SetSliderStyles = new System.Action(() =>
            {
                SetSliderBarStyle();
                SetColorTempSliderBarStyle();
            });
            this.Dispatcher.Invoke(SetSliderStyles);

            // The richness combo is set again for both Gaming and Ace, including modes whose
            // actions never set it.
            if (DeviceStatus.Series == ProductLine.Gaming || DeviceStatus.Series == ProductLine.Ace)
            {
                // ColorRichness is cast to int and used directly as the zero-based SelectedIndex,
                // so a stored value of 2 selects the third entry.
                this.Dispatcher.Invoke(new Action(() => { AceColorRichnessCombo.SelectedIndex = (int)CurrentSettings.ColorRichness; }));
            }

            System.Action ShowControls = new System.Action(() =>
            {
                // The loading style is cleared here on every path, including the default cases
                // that set it.
                SetLoadingStyle(false);

                // Splendid modes are re-enabled unless power saving is on. ProArt re-enables them
                // even in power saving.
                if (DisplayVariables.IsPowerSavingMode == false || DeviceStatus.Series == ProductLine.ProArt)
                {
                    // For every other product line with power saving on, SetAllSplendidModeEnable
                    // is not called here. The splendid modes keep whatever state other code left
                    // them in.
                    SetAllSplendidModeEnable(true);
                }
                // Controls, import and export are made visible after the loading style is cleared
                // and before the introduction image is shown.
                ControlGrid.Visibility = System.Windows.Visibility.Visible;
                Import.Visibility = System.Windows.Visibility.Visible;
                Export.Visibility = System.Windows.Visibility.Visible;
                SetIntroductionImage(true);

                // IsChecked is a nullable bool, so an indeterminate AI toggle counts as off.
                if (Ai.IsChecked == true)
                    SetAiControlLayout(true);
                else
                    SetAiControlLayout(false);

            });
            this.Dispatcher.Invoke(ShowControls);

            // The snapshot is taken after every forced preset and override, so the previous
            // settings hold the values actually shown, such as contrast 80 or saturation 50, and
            // not the raw device reads.
            SaveCurrentSettingsToPreviousSettings();

            // This must stay after the snapshot. Clearing it earlier would let the page count the
            // reload's own writes as user changes.
            CurrentSettings.InitialFlag = false;

            // The first call with UIsPreviousOrNextMode at 0 marks settings as changed and moves
            // it to 1. Every later call reports no change. Resetting it to 0 elsewhere re-arms
            // this one-time mark.
            if (UserVariables.UIsPreviousOrNextMode == 0)
            {
                UserVariables.UIsSettingsChanged = true;
                UserVariables.UIsPreviousOrNextMode = 1;
            }
            else
            {
                UserVariables.UIsSettingsChanged = false;
            }

            // Sync runs only when mode sync is on and at least one other monitor is listed. An
            // empty list skips queuing entirely.
            if (isModeSyncEnable && allModelPtrList.Count > 0)
            {
                // The count is checked before queuing. The work item calls SyncUserModeSettings
                // with no arguments, so it reads shared state as it is when it runs, not as it was
                // here.
                Log.Information("[DisplayWidgetCenter::ModeHandler] Sync ModeSettings to others");
                // The sync is queued and not awaited. It runs after InitialFlag is cleared and may
                // still be running when this method returns or is called again.
                ThreadPool.QueueUserWorkItem((state) =>
                {
                    SyncUserModeSettings();
                });
            }

            // This line is logged right after queuing, so it can appear before the sync has
            // started or finished.
            Log.Information("[DisplayWidgetCenter::ModeHandler] Set Mode Done !!!!");
        }       
    }
}
