/*
 * Keeps the game visual page in step with the monitor's HDR and power-saving state, and copies the
 * current slider and combo values into PreviousSettings. CheckHDRPowerSavingStatus reads the
 * system HDR flag and, when HDR is off, the monitor's power-saving value. It uses
 * DisplayVariables.IsSetHDRDone as a latch, so the HDR-on or HDR-off reconfiguration runs once per
 * change, and it always ends by passing DisplayVariables.IsPowerSavingMode to CheckPowerSaving,
 * which latches on DisplayVariables.IsSetPowerModeDone in the same way. The transitions read the
 * display mode back through vcpAPI, some with Thread.Sleep pauses, and touch controls only inside
 * Dispatcher.Invoke, so any blocking happens on the calling thread rather than inside the UI
 * callbacks. Each transition and ApplyUserSettings leave UserVariables.UIsSettingsChanged false
 * and UIsPreviousOrNextMode 1.
 */
using System.Threading;
using System.Windows;
using Serilog;

namespace DisplayWidgetCenter;

public partial class GameVisualPage : BasePage
{
    /// <summary>
    /// Runs one HDR and power-saving sync pass. The sleeps between device reads make a single call
    /// take up to about 12 seconds (HDR turning on, ProArt) or 16 seconds (HDR turning off).
    /// Calling it from the UI thread would freeze the page for that long.
    /// </summary>
    private void CheckHDRPowerSavingStatus()
    {
        const string funcName = "[DisplayWidgetLite::CheckHDRPowerSavingStatus]";

        // result holds only the last vcpAPI return value for logging and retry checks; the HDR-on
        // ProArt loop decides by readValue alone and ignores it.
        bool result = false;
        // readValue and maximum are shared by every device read below, so a later branch sees
        // whatever the last read left in them.
        uint readValue = 0;
        uint maximum = 0;

        // The overlay test runs on the UI thread and its bool is returned to this thread. While
        // any of the three loading overlays is visible nothing is re-read, so the latches below
        // compare the last stored IsEnableHDR and IsPowerSavingMode, and the pass only replays the
        // previous state into CheckPowerSaving.
        if (this.Dispatcher.Invoke(() => Loading.Visibility == Visibility.Hidden && STDLoading.Visibility == Visibility.Hidden && ProArtLoading.Visibility == Visibility.Hidden))
        {
            // With HDR on, the power-saving read is skipped, so IsPowerSavingMode keeps its
            // previous value until the HDR-on path clears it for non-ProArt series.
            DisplayVariables.IsEnableHDR = GetSystemHDRStatus();
            if (DisplayVariables.IsEnableHDR == false) 
            {
                // Power saving counts as on only for an exact readValue of 1; every other value
                // counts as off. The boolean returned by GetPowerSaving is not consulted.
                result = vcpAPI.GetPowerSaving(hMonitor, ref readValue, ref maximum, DisplayVariables.IsNewVCP);
                if (readValue == 1)
                {
                    DisplayVariables.IsPowerSavingMode = true;
                }
                else
                {
                    DisplayVariables.IsPowerSavingMode = false;
                }
            }
        }



        // Edge latch: this branch runs only on the first pass after HDR turns on, and IsSetHDRDone
        // is set at its end, so later passes with HDR still on go straight to CheckPowerSaving.
        // The else-if below is the matching HDR-off edge; when neither edge applies, nothing on
        // the page changes here.
        if (DisplayVariables.IsEnableHDR == true && DisplayVariables.IsSetHDRDone == false)
        {
            Log.Information("[DisplayWidgetCenter::CheckHDRPowerSavingStatus] Set HDR ON, EnableHDRFlag: " + DisplayVariables.IsEnableHDR.ToString() + " ,IsHDRNative: " + DisplayVariables.IsHDRNative.ToString());

            // The same three flag writes appear on every transition in this file. They mark that
            // the power or HDR state moved and set the settings-changed flag to false.
            DisplayVariables.IsPowerAndHDRChanged = true;
            UserVariables.UIsSettingsChanged = false;
            UserVariables.UIsPreviousOrNextMode = 1;

            // ProArt takes the polling path. All other series go to the else branch, which also
            // runs the shared group setup.
            if (DeviceStatus.Series == ProductLine.ProArt)
            {
                this.Dispatcher.Invoke(() =>
                {
                    BackUp.IsChecked = true;
                });

                // Up to four passes (i = 0..3). Each pass sleeps 1.5 s and reads the mode; if bits
                // 8-15 are not one of the listed values, it sleeps again and re-reads, for at most
                // eight reads and 12 seconds. Only bits 8-15 are tested: readValue 0x1001 gives
                // (0x1001 & 0xFF00) >> 8 = 0x10 = 16, which matches and ends the loop. If no read
                // matches, readValue keeps the last value read.
                for (int i = 0; i <= 3; i++)
                {
                    Thread.Sleep(1500);
                    result = vcpAPI.GetDisplayMode(hMonitor, ref readValue, ref maximum, DeviceStatus.Series);
                    Log.Information("[DisplayWidgetLite::CheckHDRPowerSavingStatus] Read Previous Mode: " + readValue.ToString() + ", " + result.ToString());
                    if (((readValue & 0xFF00) >> 8) == (uint)DisplayMode.HDRHLGBT2100 || ((readValue & 0xFF00) >> 8) == (uint)DisplayMode.HDRHLGDCI || ((readValue & 0xFF00) >> 8) == 16 || 
                        ((readValue & 0xFF00) >> 8) == 15 || ((readValue & 0xFF00) >> 8) == 20 || ((readValue & 0xFF00) >> 8) == 19 )
                    {
                        break;
                    }
                    else
                    {
                        //Retry 1.5 more seconds. 
                        Thread.Sleep(1500);
                        result = vcpAPI.GetDisplayMode(hMonitor, ref readValue, ref maximum, DeviceStatus.Series);
                        Log.Information("[DisplayWidgetLite::CheckHDRPowerSavingStatus] Delay 1.5sec, Re-Read Previous Mode: " + readValue.ToString() + ", " + result.ToString());
                        // The loop also stops when the re-read is one of the listed values. It
                        // goes on to another pass only when the re-read is still outside them.
                        if ((((readValue & 0xFF00) >> 8) == (uint)DisplayMode.HDRHLGBT2100 || ((readValue & 0xFF00) >> 8) == (uint)DisplayMode.HDRHLGDCI || ((readValue & 0xFF00) >> 8) == 16 ||
                            ((readValue & 0xFF00) >> 8) == 15 || ((readValue & 0xFF00) >> 8) == 20 || ((readValue & 0xFF00) >> 8) == 19))
                        {
                            break;
                        }
                    }
                }


                // Runs after polling whether or not a matching mode was seen.
                this.Dispatcher.Invoke(() =>
                {
                    // On monitors flagged IsSupportMultiP3, the DCI-P3 sub-mode status is switched
                    // off when HDR comes on.
                    if (DisplayVariables.IsSupportMultiP3 == true)
                    {
                        SetProArtDCIP3SubModeStatus(false);
                    }
                    
                    if (DisplayVariables.IsProArtWithoutVSeries)
                    {
                        SetHDRPQHLGVisibility(true, DisplayVariables.IsEnableHDR);
                    }

                    // Set before any IsChecked assignment in this block, so it is already true
                    // while the Checked events raised synchronously by those assignments run.
                    isBypassSetModeCommand = true;
                    // This chain compares the whole readValue with DisplayMode members, while the
                    // polling loop tested bits 8-15 only. The matched member decides both the main
                    // HDR radio button and ProArtHDRMode. For the PQ and plain HDR modes, the
                    // base, _Video1 and _Video2 variants select HDROptimal, HDROPTClip and
                    // HDRBasic respectively.
                    if (readValue == (uint)DisplayMode.HDRHLGBT2100 || readValue == (uint)DisplayMode.HDRHLGBT2100_Video10)
                    {
                        HDRHLGBT2100.IsChecked = true;
                        ProArtHDRMode = (uint)DisplayMode.HDRHLGBT2100;
                    }
                    else if (readValue == (uint)DisplayMode.HDRHLGDCI || readValue == (uint)DisplayMode.HDRHLGDCI_Video10)
                    {
                        HDRHLGDCI.IsChecked = true;
                        ProArtHDRMode = (uint)DisplayMode.HDRHLGDCI;
                    }
                    else if (readValue == (uint)DisplayMode.HDRPQDCI)
                    {
                        HDRPQDCI.IsChecked = true;
                        ProArtHDRMode = (uint)DisplayMode.HDRPQDCI;
                        HDROptimal.IsChecked = true;
                    }
                    else if (readValue == (uint)DisplayMode.HDRPQDCI_Video1)
                    {
                        HDRPQDCI.IsChecked = true;
                        ProArtHDRMode = (uint)DisplayMode.HDRPQDCI;
                        HDROPTClip.IsChecked = true;
                    }
                    else if (readValue == (uint)DisplayMode.HDRPQDCI_Video2)
                    {
                        HDRPQDCI.IsChecked = true;
                        ProArtHDRMode = (uint)DisplayMode.HDRPQDCI;
                        HDRBasic.IsChecked = true;
                    }
                    else if (readValue == (uint)DisplayMode.HDRPQBT2020)
                    {
                        HDRPQBT2020.IsChecked = true;
                        ProArtHDRMode = (uint)DisplayMode.HDRPQBT2020;
                        HDROptimal.IsChecked = true;
                    }
                    else if (readValue == (uint)DisplayMode.HDRPQBT2020_Video1)
                    {
                        HDRPQBT2020.IsChecked = true;
                        ProArtHDRMode = (uint)DisplayMode.HDRPQBT2020;
                        HDROPTClip.IsChecked = true;
                    }
                    else if (readValue == (uint)DisplayMode.HDRPQBT2020_Video2)
                    {
                        HDRPQBT2020.IsChecked = true;
                        ProArtHDRMode = (uint)DisplayMode.HDRPQBT2020;
                        HDRBasic.IsChecked = true;
                    }
                    else if (readValue == (uint)DisplayMode.HDR)
                    {
                        HDR.IsChecked = true;
                        ProArtHDRMode = (uint)DisplayMode.HDR;
                        HDROptimal.IsChecked = true;
                    }
                    else if (readValue == (uint)DisplayMode.HDR_Video1)
                    {
                        HDR.IsChecked = true;
                        ProArtHDRMode = (uint)DisplayMode.HDR;
                        HDROPTClip.IsChecked = true;
                    }
                    else if (readValue == (uint)DisplayMode.HDR_Video2)
                    {
                        HDR.IsChecked = true;
                        ProArtHDRMode = (uint)DisplayMode.HDR;
                        HDRBasic.IsChecked = true;
                    }
                    else if (readValue == (uint)DisplayMode.HDRDolbyVisionDark)
                    {
                        // Both Dolby Vision variants store the shared HDRDolbyVision mode and
                        // check only their own button; no main HDR radio button is checked for
                        // them.
                        ProArtHDRMode = (uint)DisplayMode.HDRDolbyVision;
                        HDRDolbyVisionDark.IsChecked = true;
                    }
                    else if (readValue == (uint)DisplayMode.HDRDolbyVisionBright)
                    {
                        ProArtHDRMode = (uint)DisplayMode.HDRDolbyVision;
                        HDRDolbyVisionBright.IsChecked = true;
                    }
                    else
                    {
                        // An unrecognised readValue checks HDROptimal only, leaving ProArtHDRMode
                        // and the main HDR radio buttons as they were.
                        HDROptimal.IsChecked = true;
                    }
                });
            }
            else
            {
                // Gaming reads the advanced HDR mode only when the monitor supports it.
                if (DeviceStatus.Series == ProductLine.Gaming)
                {
                    // Without advanced HDR support, hdrMode stays 0 and the dispatcher block below
                    // takes the plain HDR path, so this 0 is only logged.
                    uint hdrMode = 0;
                    if (DisplayVariables.IsSupportAdvanceHDR == true)
                    {
                        hdrMode = GetAdvanceHDRMode();
                    }
                    Log.Information(funcName + " Get HDR Mode: " + hdrMode.ToString());

                    this.Dispatcher.Invoke(() =>
                    {
                        if (DisplayVariables.IsSupportAdvanceHDR == false)
                        {
                            HDR.IsChecked = true;
                            this.RACINGModeName.Visibility = Visibility.Collapsed;
                            this.HDRModeName.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            // Clears all mode names and both sub-mode grids first, so exactly one
                            // grid is shown after the branch below.
                            SetAllModeNameOFF();
                            SetHDR10SubModeGrid(false);
                            SetHDRDolbySubModeGrid(false);

                            // modeMain starts as bits 8-15 of hdrMode and is overwritten only when
                            // the whole hdrMode equals one of the listed Main_ values. Any
                            // modeMain other than HDRTabMode.DolbyVision then selects the HDR10
                            // grid and the HDR button.
                            uint modeMain = (hdrMode & 0xFF00) >> 8;
                            if (hdrMode == (uint)HDRMode.Main_Cinema || hdrMode == (uint)HDRMode.Main_Gaming || hdrMode == (uint)HDRMode.Main_Console || hdrMode == (uint)HDRMode.Main_HDR400)
                            {
                                modeMain = (uint)HDRTabMode.HDR10;
                            }
                            else if (hdrMode == (uint)HDRMode.Main_DolbyVisionBright || hdrMode == (uint)HDRMode.Main_DolbyVisionDark || hdrMode == (uint)HDRMode.Main_DolbyVisionGaming)
                            {
                                modeMain = (uint)HDRTabMode.DolbyVision;
                            }



                            isBypassSetModeCommand = true;
                            if (modeMain == (uint)HDRTabMode.DolbyVision)
                            {
                                SetHDRDolbySubModeGrid(true);
                                HDRDolbyVision.IsChecked = true;
                            }
                            else
                            {
                                SetHDR10SubModeGrid(true);
                                HDR.IsChecked = true;
                            }


                            // The sub-mode is picked from the low byte, so hdrMode values that
                            // differ only in bits 8-15 select the same sub-mode button. An
                            // unmatched low byte leaves no sub-mode checked and resets
                            // isBypassSetModeCommand, which was set true before HDR or
                            // HDRDolbyVision was checked.
                            switch (hdrMode & 0xFF)
                            {
                                case (uint)HDRMode.Main_Cinema:
                                    HDRCinema.IsChecked = true;
                                    break;
                                case (uint)HDRMode.Main_Gaming:
                                    HDRGaming.IsChecked = true;
                                    break;
                                case (uint)HDRMode.Main_Console:
                                    HDRConsole.IsChecked = true;
                                    break;
                                case (uint)HDRMode.Main_HDR400:
                                    HDR400.IsChecked = true;
                                    break;
                                case (uint)HDRMode.Main_DolbyVisionBright:
                                    DolbyBright.IsChecked = true;
                                    break;
                                case (uint)HDRMode.Main_DolbyVisionDark:
                                    DolbyDark.IsChecked = true;
                                    break;
                                case (uint)HDRMode.Main_DolbyVisionGaming:
                                    DolbyGaming.IsChecked = true;
                                    break;
                                case (uint)HDRMode.Main_HDR500:
                                    HDR500.IsChecked = true;
                                    break;
                                default:
                                    isBypassSetModeCommand = false; // hdr mode non-support, revert the command setting.
                                    break;
                            }

                            // The left-end state and the preset icon position are refreshed only
                            // while the left arrow is visible.
                            if (ArrowLeft.Visibility == Visibility.Visible)
                            {
                                SetGameVisualLeftEndSide(true);
                                SetPresetModeIconPosition();
                            }
                        }
                    });
                }
                else if (DeviceStatus.Series == ProductLine.MainStream)
                {
                    // MainStream monitors get no HDR mode read; RTS is checked as the selection
                    // while HDR is on.
                    isBypassSetModeCommand = true;
                    this.Dispatcher.Invoke(() =>
                    {
                        RTS.IsChecked = true;
                    });
                }


                // Runs for every non-ProArt series after the series-specific selection above.
                // ProArt skips it, so its groups, Reset and Compare keep their state when HDR
                // comes on.
                this.Dispatcher.Invoke(() =>
                {
                    if (isAIModeEnable == true && isAiEngineReady == true)
                    {
                        Ai.IsEnabled = false; //HDR is not supported AI mode.
                    }

                    // Gaming reloads contrast, saturation and color temperature before enabling
                    // those groups, and MainStream disables them. Any other series leaves these
                    // three groups unchanged.
                    if (DeviceStatus.Series == ProductLine.Gaming)
                    {
                        LoadContrast();
                        LoadSaturation();
                        LoadColorTemp();
                        
                        this.SetContrastGroup(true);
                        this.SetSaturationGroup(true);
                        this.SetColorTempGroup(true);
                    }
                    else if (DeviceStatus.Series == ProductLine.MainStream)
                    {
                        this.SetContrastGroup(false);
                        this.SetSaturationGroup(false);
                        this.SetColorTempGroup(false);
                    }

                    // These eight groups are disabled for every non-ProArt series while HDR is on.
                    this.SetBrightnessGroup(false);
                    this.SetHueGroup(false);
                    this.SetBlueFilterGroup(false);
                    this.SetRedColorGroup(false);
                    this.SetGreenColorGroup(false);
                    this.SetBlueColorGroup(false);
                    this.SetASCRGroup(false);
                    this.SetShadowBoostGroup(false);

                    this.Reset.IsEnabled = false;
                    this.Compare.IsEnabled = false;
                    
                    // Clearing this makes the CheckPowerSaving call at the end take its off
                    // branch. If power saving had been latched on, that branch re-enables the
                    // control groups and re-reads the display mode in the same call. ProArt does
                    // not clear it here.
                    DisplayVariables.IsPowerSavingMode = false;
                    // The SystemSettings notification passes IsEnableHDR (true here) with a first
                    // number of 0, while CheckPowerSaving passes 1 to the same target.
                    mainWindow.CallFromPage(MainWindow.ControlBehavior.GameVisual, MainWindow.ControlBehavior.SystemSettings, 0, 0, "", "", DisplayVariables.IsEnableHDR, false);
                });
            }

            // Set after all branches, so a failed or unmatched mode read does not trigger the
            // HDR-on setup again on the next pass.
            DisplayVariables.IsSetHDRDone = true;
        }
        else if (DisplayVariables.IsEnableHDR == false && DisplayVariables.IsSetHDRDone == true)
        {
            // HDR-off edge: runs once after HDR was applied. It restores the SDR controls first,
            // then reads back the mode the monitor returned to.
            Log.Information("[DisplayWidgetCenter::CheckHDRPowerSavingStatus] System Set HDR OFF, EnableHDRFlag: " + DisplayVariables.IsEnableHDR.ToString() + " ,IsHDRNative: " + DisplayVariables.IsHDRNative.ToString());

            DisplayVariables.IsPowerAndHDRChanged = true;
            UserVariables.UIsSettingsChanged = false;
            UserVariables.UIsPreviousOrNextMode = 1;

            this.Dispatcher.Invoke(() =>
            {
                // On ProArt models flagged IsProArtWithoutVSeries, the PQ/HLG buttons stay visible
                // only when IsHDRPreviewEnable returns true.
                SetAllSplendidModeEnable(true);
                if(DeviceStatus.Series == ProductLine.ProArt && DisplayVariables.IsProArtWithoutVSeries)
                {
                    if (IsHDRPreviewEnable() == true)
                    {
                        SetHDRPQHLGVisibility(true, DisplayVariables.IsEnableHDR);
                    }
                    else
                    {
                        SetHDRPQHLGVisibility(false, DisplayVariables.IsEnableHDR);
                    }
                }

                // This group pattern matches the power-saving off branch of CheckPowerSaving,
                // except that OD is not touched here.
                SetBrightnessGroup(true);
                SetContrastGroup(true);
                SetSaturationGroup(false);
                SetHueGroup(false);
                SetBlueFilterGroup(true);
                SetRedColorGroup(true);
                SetGreenColorGroup(true);
                SetBlueColorGroup(true);
                SetASCRGroup(false);
                SetShadowBoostGroup(true);
                SetColorTempGroup(true);
            
                this.Reset.IsEnabled = true;
                this.Compare.IsEnabled = true;

                // Sends the HDR state (false here) to the system settings view before the mode
                // read-back, so that view is updated even if every read fails.
                mainWindow.CallFromPage(MainWindow.ControlBehavior.GameVisual, MainWindow.ControlBehavior.SystemSettings, 0, 0, "", "", DisplayVariables.IsEnableHDR, false);
            });


            this.Dispatcher.Invoke(() =>
            {
                BackUp.IsChecked = true;
            });

            // Unlike the HDR-on loop, this one stops on the read's success flag, not on the mode
            // value. Each pass sleeps 2 s before each of its reads, giving at most eight reads
            // over 16 seconds. If all reads fail, readValue holds whatever the last failed read
            // left, and it is still mapped below.
            for (int i = 0; i <= 3; i++)
            {
                Thread.Sleep(2000);
                result = vcpAPI.GetDisplayMode(hMonitor, ref readValue, ref maximum, DeviceStatus.Series);
                Log.Information(funcName + " Read Previous Mode: " + readValue.ToString() + ", " + result.ToString());
                if (result == true)
                {
                    break;
                }
                else
                {
                    Thread.Sleep(2000);
                    result = vcpAPI.GetDisplayMode(hMonitor, ref readValue, ref maximum, DeviceStatus.Series);
                    Log.Information(funcName + " Delay 2sec, Re-Read Previous Mode: " + readValue.ToString() + ", " + result.ToString());
                    if (result == true)
                    {
                        break;
                    }
                }

            }

            // Non-ProArt series keep only the low byte, so 0x0A05 becomes 0x05. ProArt keeps both
            // bytes because its switch below uses bits 8-15.
            if(DeviceStatus.Series != ProductLine.ProArt)
            {
                readValue = readValue & 0x000000FF;
            }

            // The switches below see the value returned by CheckAndSetSRGBMode, which is given the
            // series and IsSRGBCalibration, rather than the raw read.
            readValue = vcpAPI.CheckAndSetSRGBMode(DeviceStatus.Series, DisplayVariables.IsSRGBCalibration, readValue);

            // Gaming hides both HDR sub-mode grids before selecting the SDR mode.
            if (DeviceStatus.Series == ProductLine.Gaming)
            {
                this.Dispatcher.Invoke(() =>
                {
                    SetHDR10SubModeGrid(false);
                    SetHDRDolbySubModeGrid(false);

                    isBypassSetModeCommand = true;
                    // An unmatched value checks nothing, except in debug mode, where Racing is
                    // checked.
                    switch (readValue)
                    {
                        case (uint)DisplayMode.Cinema:
                            Cinema.IsChecked = true;
                            break;
                        case (uint)DisplayMode.Scenery:
                            Scenery.IsChecked = true;
                            break;
                        case (uint)DisplayMode.SRGBMAXX:
                            SRGB.IsChecked = true;
                            break;
                        case (uint)DisplayMode.USERMode:
                            User.IsChecked = true;
                            break;
                        case (uint)DisplayMode.Racing:
                            Racing.IsChecked = true;
                            break;
                        case (uint)DisplayMode.RTS:
                            RTS.IsChecked = true;
                            break;
                        case (uint)DisplayMode.FPS:
                            FPS.IsChecked = true;
                            break;
                        case (uint)DisplayMode.MOBA:
                            MOBA.IsChecked = true;
                            break;
                        default:
                            if (MainWindow.IsDebugMode)
                            {
                                Racing.IsChecked = true;
                            }
                            break;
                    }
                });
            }
            else if (DeviceStatus.Series == ProductLine.MainStream || DeviceStatus.Series == ProductLine.Portable)
            {
                this.Dispatcher.Invoke(() =>
                {
                    isBypassSetModeCommand = true;
                    // MainStream and Portable map the raw codes 4 and 6 to RTS and User instead of
                    // DisplayMode members, and fall back to RTS in debug mode.
                    switch (readValue)
                    {
                        case (uint)DisplayMode.Cinema:
                            Cinema.IsChecked = true;
                            break;
                        case (uint)DisplayMode.Scenery:
                            Scenery.IsChecked = true;
                            break;
                        case (uint)DisplayMode.SRGBMAXX:
                            SRGB.IsChecked = true;
                            break;
                        case 4:
                            RTS.IsChecked = true;
                            break;
                        case (uint)DisplayMode.Racing:
                            Racing.IsChecked = true;
                            break;
                        case 6:
                            User.IsChecked = true;
                            break;
                        case (uint)DisplayMode.FPS:
                            FPS.IsChecked = true;
                            break;
                        case (uint)DisplayMode.MOBA:
                            MOBA.IsChecked = true;
                            break;
                        default:
                            if (MainWindow.IsDebugMode)
                            {
                                RTS.IsChecked = true;
                            }
                            break;
                    }
                });
            }
            else if (DeviceStatus.Series == ProductLine.ProArt)
            {
                this.Dispatcher.Invoke(() =>
                {
                    isBypassSetModeCommand = true;
                    // ProArt mode codes are taken from bits 8-15: 0x0A00 gives 10, which checks
                    // Racing and, on IsSupportMultiP3 monitors, SubDCIP3 as well.
                    readValue = (readValue & 0xFF00) >> 8;

                    // Codes that match no case leave every button as it was; ProArt has no debug
                    // fallback.
                    switch (readValue)
                    {
                        case 1:
                            RTS.IsChecked = true;
                            break;
                        case 5:
                            FPS.IsChecked = true;
                            break;
                        case 10:
                            Racing.IsChecked = true;
                            if(DisplayVariables.IsSupportMultiP3 == true)
                            {
                                SubDCIP3.IsChecked = true;
                            }
                            break;
                        case 31:
                            Racing.IsChecked = true;
                            SubDisplayP3.IsChecked = true;
                            break;
                        case 32:
                            Racing.IsChecked = true;
                            SubMModel3.IsChecked = true;
                            break;
                        case 11:
                            SRGB.IsChecked = true;
                            break;
                        case 14:
                            MOBA.IsChecked = true;
                            break;
                        case 15:
                            HDRPQDCI.IsChecked = true;
                            break;
                        case 16:
                            HDRPQBT2020.IsChecked = true;
                            break;
                        case (uint)DisplayMode.HDRHLGBT2100:
                            HDRHLGBT2100.IsChecked = true;
                            break;
                        case (uint)DisplayMode.HDRHLGDCI:
                            HDRHLGDCI.IsChecked = true;
                            break;
                        case 8:
                            Cinema.IsChecked = true;
                            break;
                        case 9:
                            Scenery.IsChecked = true;
                            break;
                        case 22:
                            User.IsChecked = true;
                            break;
                        case 23:
                            User2.IsChecked = true;
                            break;
                        case 30:
                            User3.IsChecked = true;
                            break;
                        default:
                            break;
                    }
                });
            }
            else
            {
                // Any series other than Gaming, MainStream, Portable and ProArt uses the
                // DisplayMode members directly, the same mapping as Gaming but without the grid
                // reset.
                this.Dispatcher.Invoke(() =>
                {
                    isBypassSetModeCommand = true;
                    switch (readValue)
                    {
                        case (uint)DisplayMode.Cinema:
                            Cinema.IsChecked = true;
                            break;
                        case (uint)DisplayMode.Scenery:
                            Scenery.IsChecked = true;
                            break;
                        case (uint)DisplayMode.SRGBMAXX:
                            SRGB.IsChecked = true;
                            break;
                        case (uint)DisplayMode.USERMode:
                            User.IsChecked = true;
                            break;
                        case (uint)DisplayMode.Racing:
                            Racing.IsChecked = true;
                            break;
                        case (uint)DisplayMode.RTS:
                            RTS.IsChecked = true;
                            break;
                        case (uint)DisplayMode.FPS:
                            FPS.IsChecked = true;
                            break;
                        case (uint)DisplayMode.MOBA:
                            MOBA.IsChecked = true;
                            break;
                        default:
                            if (MainWindow.IsDebugMode)
                            {
                                Racing.IsChecked = true;
                            }
                            break;
                    }
                });
            }

            // Cleared whether or not the mode read succeeded, so the next HDR-on edge is detected
            // again.
            DisplayVariables.IsSetHDRDone = false;
        }

        // Runs on every pass, including passes where neither HDR edge fired, so power-saving
        // changes are picked up while HDR stays the same.
        CheckPowerSaving(DisplayVariables.IsPowerSavingMode);
    }

    /// <summary>
    /// Applies or undoes the power-saving UI state using the IsSetPowerModeDone latch.
    /// IsReCheckPowerStatus forces the current branch to run again even without an edge, and it is
    /// cleared on exit whichever branch ran.
    /// </summary>
    private void CheckPowerSaving(bool powerFlag)
    {
        const string funcName = "[DisplayWidgetCenter::CheckPowerSaving]";

        uint readValue = 0;
        uint maximum = 0;

        if (powerFlag == true)
        {
            // Runs on the off-to-on edge or when a recheck is requested; in a steady on state only
            // the latch is set again.
            if (DisplayVariables.IsSetPowerModeDone == false || IsReCheckPowerStatus == true)
            {
                DisplayVariables.IsPowerAndHDRChanged = true;
                UserVariables.UIsSettingsChanged = false;
                UserVariables.UIsPreviousOrNextMode = 1;

                Log.Information(funcName + " Set PowerSaving ON, PowerFlag: " + powerFlag.ToString());
                // Both notifications pass 1 and the power flag, first to the system settings view
                // and then to the tab control.
                mainWindow.CallFromPage(MainWindow.ControlBehavior.GameVisual, MainWindow.ControlBehavior.SystemSettings, 1, 0, "", "", powerFlag, false);
                mainWindow.CallFromPage(MainWindow.ControlBehavior.GameVisual, MainWindow.ControlBehavior.TabControl, 1, 0, "", "", powerFlag, false);

                // Gaming checks BackUp and then Racing, disables all eight preset buttons, AI and
                // OD, and leaves only the brightness group enabled.
                if (DeviceStatus.Series == ProductLine.Gaming)
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        BackUp.IsChecked = true;
                        Racing.IsChecked = true;
                    });

                    this.Dispatcher.Invoke(() =>
                    {
                        Cinema.IsEnabled = false;
                        Scenery.IsEnabled = false;
                        SRGB.IsEnabled = false;
                        User.IsEnabled = false;
                        Racing.IsEnabled = false;
                        RTS.IsEnabled = false;
                        FPS.IsEnabled = false;
                        MOBA.IsEnabled = false;

                        if (isAIModeEnable == true && isAiEngineReady == true)
                        {
                            Ai.IsEnabled = false; //Power saving Mode is not supported AI mode.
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
                    });
                }
                else if (DeviceStatus.Series == ProductLine.MainStream || DeviceStatus.Series == ProductLine.Portable)
                {
                    // MainStream and Portable check RTS and disable the same eight presets but
                    // leave the setting groups as they were. ProArt and any other series change no
                    // buttons here.
                    this.Dispatcher.Invoke(() =>
                    {
                        RTS.IsChecked = true;
                    });

                    this.Dispatcher.Invoke(() =>
                    {
                        Cinema.IsEnabled = false;
                        Scenery.IsEnabled = false;
                        SRGB.IsEnabled = false;
                        User.IsEnabled = false;
                        Racing.IsEnabled = false;
                        RTS.IsEnabled = false;
                        FPS.IsEnabled = false;
                        MOBA.IsEnabled = false;
                    });
                }

                // Brightness is reloaded for every series on this edge, after the groups are set.
                LoadBrightness();
            }

            // Set even when the branch was skipped, so after this call the latch matches the last
            // powerFlag.
            DisplayVariables.IsSetPowerModeDone = true;
        }
        else
        {
            // Off edge or forced recheck: restores the SDR group pattern, checks BackUp, then
            // reads back the current mode to select its preset.
            if (DisplayVariables.IsSetPowerModeDone == true || IsReCheckPowerStatus == true)
            {
                DisplayVariables.IsPowerAndHDRChanged = true;
                UserVariables.UIsSettingsChanged = false;
                UserVariables.UIsPreviousOrNextMode = 1;

                Log.Information(funcName + " Back to Normal Level, PowerFlag: " + powerFlag.ToString());
                mainWindow.CallFromPage(MainWindow.ControlBehavior.GameVisual, MainWindow.ControlBehavior.SystemSettings, 1, 0, "", "", powerFlag, false);
                mainWindow.CallFromPage(MainWindow.ControlBehavior.GameVisual, MainWindow.ControlBehavior.TabControl, 1, 0, "", "", powerFlag, false);

                this.Dispatcher.Invoke(() =>
                {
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
                });


                this.Dispatcher.Invoke(() =>
                {
                    BackUp.IsChecked = true;
                });

                // Up to four reads with no delay between them, stopping at the first success. If
                // all four fail, readValue keeps what the last read left.
                for (int i = 0; i <= 3; i++)
                {
                    if (vcpAPI.GetDisplayMode(hMonitor, ref readValue, ref maximum, DeviceStatus.Series) == true)
                    {
                        break;
                    }
                }

                // Same masking and sRGB correction as the HDR-off path, so 0x0A05 becomes 0x05 for
                // non-ProArt series.
                if(DeviceStatus.Series != ProductLine.ProArt)
                {
                    readValue = readValue & 0x000000FF;
                }

                readValue = vcpAPI.CheckAndSetSRGBMode(DeviceStatus.Series, DisplayVariables.IsSRGBCalibration, readValue);

                // These switches check preset buttons without first setting
                // isBypassSetModeCommand, and each series reloads brightness afterwards.
                if (DeviceStatus.Series == ProductLine.Gaming)
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        switch (readValue)
                        {
                            case (uint)DisplayMode.Cinema:
                                Cinema.IsChecked = true;
                                break;
                            case (uint)DisplayMode.Scenery:
                                Scenery.IsChecked = true;
                                break;
                            case (uint)DisplayMode.SRGBMAXX:
                                SRGB.IsChecked = true;
                                break;
                            case (uint)DisplayMode.USERMode:
                                User.IsChecked = true;
                                break;
                            case (uint)DisplayMode.Racing:
                                Racing.IsChecked = true;
                                break;
                            case (uint)DisplayMode.RTS:
                                RTS.IsChecked = true;
                                break;
                            case (uint)DisplayMode.FPS:
                                FPS.IsChecked = true;
                                break;
                            case (uint)DisplayMode.MOBA:
                                MOBA.IsChecked = true;
                                break;
                            default:
                                if (MainWindow.IsDebugMode)
                                {
                                    Racing.IsChecked = true;
                                }
                                break;
                        }
                    });

                    LoadBrightness();
                }
                else if (DeviceStatus.Series == ProductLine.MainStream || DeviceStatus.Series == ProductLine.Portable)
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        // MainStream and Portable use the raw codes 4 and 6 for RTS and User as in
                        // CheckHDRPowerSavingStatus, but their debug fallback here is Racing.
                        switch (readValue)
                        {
                            case (uint)DisplayMode.Cinema:
                                Cinema.IsChecked = true;
                                break;
                            case (uint)DisplayMode.Scenery:
                                Scenery.IsChecked = true;
                                break;
                            case (uint)DisplayMode.SRGBMAXX:
                                SRGB.IsChecked = true;
                                break;
                            case 4:
                                RTS.IsChecked = true;
                                break;
                            case (uint)DisplayMode.Racing:
                                Racing.IsChecked = true;
                                break;
                            case 6:
                                User.IsChecked = true;
                                break;
                            case (uint)DisplayMode.FPS:
                                FPS.IsChecked = true;
                                break;
                            case (uint)DisplayMode.MOBA:
                                MOBA.IsChecked = true;
                                break;
                            default:
                                if (MainWindow.IsDebugMode)
                                {
                                    Racing.IsChecked = true;
                                }
                                break;
                        }
                    });

                    LoadBrightness();
                }
                else if (DeviceStatus.Series != ProductLine.ProArt)
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        switch (readValue)
                        {
                            case (uint)DisplayMode.Cinema:
                                Cinema.IsChecked = true;
                                break;
                            case (uint)DisplayMode.Scenery:
                                Scenery.IsChecked = true;
                                break;
                            case (uint)DisplayMode.SRGBMAXX:
                                SRGB.IsChecked = true;
                                break;
                            case (uint)DisplayMode.USERMode:
                                User.IsChecked = true;
                                break;
                            case (uint)DisplayMode.Racing:
                                Racing.IsChecked = true;
                                break;
                            case (uint)DisplayMode.RTS:
                                RTS.IsChecked = true;
                                break;
                            case (uint)DisplayMode.FPS:
                                FPS.IsChecked = true;
                                break;
                            case (uint)DisplayMode.MOBA:
                                MOBA.IsChecked = true;
                                break;
                            default:
                                if (MainWindow.IsDebugMode)
                                {
                                    Racing.IsChecked = true;
                                }
                                break;
                        }
                    });

                    LoadBrightness();
                }
            }

            // Cleared unconditionally, the mirror of the on branch.
            DisplayVariables.IsSetPowerModeDone = false;
        }


        // Reset after either branch, so a recheck request affects only one call.
        IsReCheckPowerStatus = false;
    }

    /// <summary>
    /// Copies the page's current control values into PreviousSettings, using the ProArt controls or
    /// the standard ones depending on series. The ProArt set includes sharpness, input range, gamma
    /// and the RGB offsets; the standard set includes shadow boost, ASCR and only the gains. Fields
    /// that a branch does not copy keep their older values.
    /// </summary>
    private void ApplyUserSettings()
    {
        if (DeviceStatus.Series == ProductLine.ProArt)
        {
            PreviousSettings.Sharpness = ProArtSharpnessSlider.Value;
            PreviousSettings.OD = ProArtODSlider.Value;
            PreviousSettings.BlueFilter = ProArtBlueFilterSlider.Value;
            // SelectedIndex is -1 when nothing is selected; cast to uint in an unchecked context,
            // that becomes 4294967295 rather than an error.
            PreviousSettings.InputRange = (uint)ProArtInputRangeCombo.SelectedIndex;
            PreviousSettings.Orient = (uint)ProArtRotationCombo.SelectedIndex;
            PreviousSettings.Brightness = ProArtBrightnessSlider.Value;
            PreviousSettings.Contrast = ProArtContrastSlider.Value;
            PreviousSettings.Saturation = ProArtSaturationSlider.Value;
            PreviousSettings.Hue = ProArtHueSlider.Value;
            PreviousSettings.ColorTemp = (uint)ProArtColorTempCombo.SelectedIndex;
            PreviousSettings.Gamma = (uint)ProArtGammaCombo.SelectedIndex;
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
            PreviousSettings.ShadowBoost = (uint)ShadowBoostCombo.SelectedIndex;
            PreviousSettings.Orient = (uint)RotationCombo.SelectedIndex;
            PreviousSettings.Saturation = SaturationSlider.Value;
            PreviousSettings.Hue = HueSlider.Value;

            // IsChecked is a nullable bool, so an indeterminate (null) checkbox is stored as
            // false.
            if (ASCRCB_STD.IsChecked == true)
            {
                PreviousSettings.ASCR = true;
            }
            else
            {
                PreviousSettings.ASCR = false;
            }


            // Gaming models whose DeviceName contains "VG" in any letter case use ColorTempCombo,
            // and other Gaming models use GamingColorTempCombo.
            if (DeviceStatus.Series == ProductLine.Gaming)
            {
                if (DeviceStatus.DeviceName.ToUpper().Contains("VG") == true)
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
        }

        // Written after the copy, so these flags end in the same state the HDR and power
        // transitions leave them in.
        UserVariables.UIsSettingsChanged = false;
        UserVariables.UIsPreviousOrNextMode = 1;
    }
}
