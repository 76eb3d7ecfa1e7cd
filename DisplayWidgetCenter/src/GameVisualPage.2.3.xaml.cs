/*
 * Polls the monitor on a timer for its HDR and power-saving state, reshapes the GameVisual page to
 * match, and copies the page's slider and combo values into the current and previous settings
 * records. Each status tick starts a worker thread. That thread reads HDR through getHDRInfo and
 * power saving through vcpAPI, then makes every control change through Dispatcher.Invoke. The HDR
 * and power-saving handling only acts on a change: DisplayVariables.IsSetHDRDone and
 * IsSetPowerModeDone remember the last applied state, so the controls are reshaped only when a
 * reading flips, unless IsReCheckPowerStatus forces one more pass. After HDR or power saving turns
 * off, and on ProArt after HDR turns on, the code rereads the active Splendid mode from the
 * monitor with timed retries and checks the matching radio button; Apply_Click stores the controls
 * into CurrentSettings and then copies them to PrevoiusSettings.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Serilog;
using static DisplayWidgetCenter.MainWindow;
using static DisplayWidgetCenter.MainWindow.UserCustomScenario;

namespace DisplayWidgetCenter
{
    public partial class GameVisualPage : BasePage
    {
        /// <summary>
        /// Only sets up the orientation timer, with a 3-second interval and EnableAutoPivot as its
        /// Tick handler. The timer is not started here.
        /// </summary>
        private void CheckOrientation_Procedure()
        {
            PivotTimer.Interval = TimeSpan.FromSeconds(3);
            // Adding with += means that calling this method a second time would make
            // EnableAutoPivot run twice on every tick.
            PivotTimer.Tick += new EventHandler(EnableAutoPivot);
        }
        /// <summary>
        /// Sets up the 5-second status timer whose ticks drive HDR_PowerMode_CheckStatus. Like the
        /// pivot setup, it does not start the timer; SetAllAutoCheckStartStop starts and stops it
        /// for every series except Portable.
        /// </summary>
        private void HDR_PowerMode_CheckStatus_Procedure()
        {
            //enable to check whether the HDR or power saving mode is on.
            StatusTimer.Interval = TimeSpan.FromSeconds(5);
            // Each call adds one more subscription, so repeated calls would start several check
            // threads on every tick.
            StatusTimer.Tick += new EventHandler(HDR_PowerMode_CheckStatus);
        }
        /// <summary>
        /// Starts or stops both background checks together. True starts StatusTimer and, only when
        /// RotationCombo is at index 4, the auto-pivot. False stops the same pair under the same
        /// conditions.
        /// </summary>
        public void SetAllAutoCheckStartStop(bool isEnable)
        {
            if (isEnable == true)
            {
                // Portable models are left out of the HDR and power-saving poll; their status
                // timer is never started or stopped here.
                if (DeviceStatus.Series != ProductLine.Portable)
                {
                    StatusTimer.Start();
                }
                // Index 4 is the only RotationCombo selection tied to the auto-pivot here. With
                // any other index, only the status timer changes.
                if (RotationCombo.SelectedIndex == 4)
                {
                    AutoPivot_Start();
                }
                Log.Information("[DisplayWidgetCenter::Set_HDR_PowerMode_AutoCheckStartStop] Set ON !!!!");
            }
            else
            {
                // Portable is excluded again, matching the start path, so its status timer is left
                // untouched.
                if (DeviceStatus.Series != ProductLine.Portable)
                {
                    StatusTimer.Stop();
                }
                // Whether the pivot is stopped depends on RotationCombo's index at the time of
                // this call, not on whether AutoPivot_Start ran earlier.
                if (RotationCombo.SelectedIndex == 4)
                {
                    AutoPivot_Stop();
                }
                Log.Information("[DisplayWidgetCenter::Set_HDR_PowerMode_AutoCheckStartStop] Set OFF !!!!");
            }
        }
        /// <summary>
        /// Tick handler for StatusTimer. It hands the work to a new thread so the sleeps and
        /// monitor reads in ChcekHDRPowerStatus do not hold up the thread that raised the tick. It
        /// does nothing unless the main window is in the Normal state, so a minimized or maximized
        /// window skips the check.
        /// </summary>
        private void HDR_PowerMode_CheckStatus(object sender, EventArgs e)
        {
            // Only exceptions from reading WindowState or starting the thread are dropped here.
            // Exceptions thrown later inside the worker thread are outside this try.
            try
            {
                if (mainWindow.WindowState == System.Windows.WindowState.Normal)
                {
                    // A new thread is created on each tick. Nothing keeps a reference to it or
                    // waits for it to finish.
                    Thread MonitorThread = new Thread(new ThreadStart(ChcekHDRPowerStatus));
                    MonitorThread.Start();
                }
                
            }
            catch
            {
            }
        }

        /// <summary>
        /// Worker-thread body for one status poll. It refreshes DisplayVariables.IsEnableHDR from
        /// the monitor, and also IsPowerSavingMode while HDR is off. It reshapes the controls and
        /// reselects a mode only when the HDR state differs from what IsSetHDRDone records. It
        /// always ends by passing the power-saving flag to ChcekPowerSaving. Because this runs off
        /// the UI thread, every control read or write goes through Dispatcher.Invoke.
        /// </summary>
        private void ChcekHDRPowerStatus()
        {
            // status, MessageValue and max are filled by the vcpAPI calls through ref.
            // MessageValue first holds the power-saving reading and is later overwritten by
            // Splendid mode reads.
            bool status = false;
            uint MessageValue = 0;
            uint max = 0;

            // The visibility test has to run on the UI thread, hence Invoke<bool>. The hardware is
            // read only while both loading overlays are hidden; otherwise IsEnableHDR and
            // IsPowerSavingMode keep their previous values and the rest of the method works on
            // those.
            if (this.Dispatcher.Invoke<bool>(() => this.Loading.Visibility == Visibility.Hidden && this.STDLoading.Visibility == Visibility.Hidden))
            {
                // The result goes straight into the shared DisplayVariables.IsEnableHDR, which the
                // branches below and the final ChcekPowerSaving call depend on.
                DisplayVariables.IsEnableHDR = getHDRInfo.CheckDeviceHDRStatus(DeviceStatus.DeviceName);
                // Power saving is queried only while HDR is off. With HDR on, IsPowerSavingMode
                // keeps its last value unless the non-ProArt HDR-on branch below clears it.
                if (DisplayVariables.IsEnableHDR == false)
                {
                    Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                    // The status result is not checked, so whatever MessageValue holds after the
                    // call decides the flag. Only an exact match with PowerSave.powerOn counts as
                    // on; every other value counts as off.
                    status = vcpAPI.GetPowerSaving(hMonitor, ref MessageValue, ref max);
                    if (MessageValue == (uint)PowerSave.powerOn)
                    {
                        DisplayVariables.IsPowerSavingMode = true;
                    }
                    else
                    {
                        DisplayVariables.IsPowerSavingMode = false;
                    }
                }
            }

            // HDR on: the inner block runs only on the first poll after HDR is found on, because
            // IsSetHDRDone stays false until the end of this branch sets it.
            if (DisplayVariables.IsEnableHDR == true)
            {
                if (DisplayVariables.IsSetHDRDone == false)
                {
                    Log.Information("[DisplayWidgetCenter::CheckStatus] HDR ON: " + DisplayVariables.IsEnableHDR.ToString());
                    // Sets IsPowerAndHDRChanged, clears the pending-settings flag and sets
                    // UIsPreviousOrNextMode to Disable. Every state-change branch in this file
                    // opens with these same writes.
                    DisplayVariables.IsPowerAndHDRChanged = true;
                    UserVariables.UIsSettingsChanged = false;
                    UserVariables.UIsPreviousOrNextMode = (uint)ControlFlag.Disable;
                    // ProArt keeps its mode controls enabled. Instead, it switches the page to the
                    // HDR radio and picks a sub-mode read back from the monitor.
                    if (DeviceStatus.Series == ProductLine.ProArt)
                    {
                        Action action = () =>
                        {
                            // BackUp is checked before the polling starts. Dispatcher.Invoke
                            // blocks until the UI thread has applied the change.
                            this.BackUp.IsChecked = true;
                        };
                        this.Dispatcher.Invoke(action);
                        // Up to four rounds of two reads each, 1.5 seconds apart: at most eight
                        // GetSplendid reads and about 12 seconds of sleeping. It stops at the
                        // first read whose second byte equals ProArtSplendidHDR.HDR_TRUE_BLACK.
                        // Example: a read of 0x0A05 gives (0x0A05 & 0xff00) >> 8 = 0x0A.
                        for (int i = 0; i <= 3; i++)
                        {
                            Thread.Sleep(1500);
                            status = vcpAPI.GetSplendid(hMonitor, ref MessageValue, ref max);
                            Log.Information("[DisplayWidgetLite::EnableAutoGetHDR] Read Previous Mode: " + MessageValue.ToString() + ", " + status.ToString());
                            if (((MessageValue & 0xff00) >> 8) == (uint)ProArtSplendidHDR.HDR_TRUE_BLACK)
                            {
                                break;
                            }
                            else
                            {
                                // The second read in each round waits another 1.5 seconds and
                                // applies the same second-byte test before the next round starts.
                                Thread.Sleep(1500);
                                status = vcpAPI.GetSplendid(hMonitor, ref MessageValue, ref max);
                                Log.Information("[DisplayWidgetLite::EnableAutoGetHDR] Delay 2sec, Re-Read Previous Mode: " + MessageValue.ToString() + ", " + status.ToString());
                                if (((MessageValue & 0xff00) >> 8) == (uint)ProArtSplendidHDR.HDR_TRUE_BLACK)
                                {
                                    break;
                                }
                            }
                        }
                        // The switch compares the whole last-read MessageValue, not its second
                        // byte, with the HDRSplendid values. Any other value, including the last
                        // read when no round matched, falls back to HDROptimal. HDR is checked
                        // before the sub-mode radio, inside the same UI call.
                        Action action2 = () =>
                        {
                            this.HDR.IsChecked = true;
                            switch (MessageValue)
                            {
                                case (uint)HDRSplendid.Optimal:
                                    this.HDROptimal.IsChecked = true;
                                    break;
                                case (uint)HDRSplendid.OPTClip:
                                    this.HDROPTClip.IsChecked = true;
                                    break;
                                case (uint)HDRSplendid.Basic:
                                    this.HDRBasic.IsChecked = true;
                                    break;
                                default:
                                    this.HDROptimal.IsChecked = true;
                                    break;
                            }
                        }; this.Dispatcher.Invoke(action2);
                    }
                    else
                    {
                        // Non-ProArt: Gaming is moved to Racing and MainStream to RTS before the
                        // controls are locked. Other series keep their current mode selection.
                        if (DeviceStatus.Series == ProductLine.Gaming)
                        {
                            Action action = () =>
                            {
                                this.Racing.IsChecked = true;
                            };
                            this.Dispatcher.Invoke(action);
                        }
                        else if (DeviceStatus.Series == ProductLine.MainStream)
                        {
                            Action action = () =>
                            {
                                this.RTS.IsChecked = true;
                            };
                            this.Dispatcher.Invoke(action);
                        }
                        // Locks every Splendid mode radio, the picture adjustment groups, Reset
                        // and Compare while HDR is on. The mode selection above is made before
                        // this lock-down.
                        Action action1 = () =>
                        {
                            this.Cinema.IsEnabled = false;
                            this.Scenery.IsEnabled = false;
                            this.SRGB.IsEnabled = false;
                            this.User.IsEnabled = false;
                            this.Racing.IsEnabled = false;
                            this.RTS.IsEnabled = false;
                            this.FPS.IsEnabled = false;
                            this.MOBA.IsEnabled = false;
                            SetBrightnessGroup(false);
                            SetContrastGroup(false);
                            SetSaturationGroup(false);
                            SetHueGroup(false);
                            SetBlueFilterGroup(false);
                            SetRedColorGroup(false);
                            SetGreenColorGroup(false);
                            SetBlueColorGroup(false);
                            SetASCRGroup(false);
                            SetShadowBoostGroup(false);
                            SetColorTempGroup(false);
                            this.Reset.IsEnabled = false;
                            this.Compare.IsEnabled = false;
                            // Because Invoke waits for this action to finish, this write is done
                            // before the ChcekPowerSaving call at the end of the method, which
                            // therefore takes its power-off path.
                            DisplayVariables.IsPowerSavingMode = false;
                            // Tells the main window's system-settings view that HDR is now on. In
                            // the HDR-on case this notification is sent only for non-ProArt
                            // series.
                            mainWindow.CallFromPage(ControlBehavior.GameVisual, ControlBehavior.SystemSettings, (uint)SystemSettingsLabel.IsEnableHDR, null, DisplayVariables.IsEnableHDR);
                        };
                        this.Dispatcher.Invoke(action1);
                    }
                }
                // Set after either series branch, so later polls with HDR still on skip the whole
                // block until HDR turns off.
                DisplayVariables.IsSetHDRDone = true;
            }
            else if (DisplayVariables.IsEnableHDR == false)
            {
                // HDR off: runs once, on the first poll after an applied HDR-on state. It restores
                // the controls and reselects the mode the monitor has returned to.
                if (DisplayVariables.IsSetHDRDone == true)
                {
                    Log.Information("[DisplayWidgetCenter::EnableAutoGetHDR] Device HDR OFF: " + DisplayVariables.IsEnableHDR.ToString());
                    DisplayVariables.IsPowerAndHDRChanged = true;
                    UserVariables.UIsSettingsChanged = false;
                    UserVariables.UIsPreviousOrNextMode = (uint)ControlFlag.Disable;
                    // Re-enables the mode radios; the brightness, contrast, blue filter, RGB,
                    // shadow boost and colour temperature groups; and Reset and Compare.
                    // Saturation, hue and ASCR stay disabled. It then notifies the main window
                    // that HDR is off.
                    Action action = () =>
                    {
                        SetAllSplendidModeEnable(true);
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
                        Reset.IsEnabled = true;
                        Compare.IsEnabled = true;
                        mainWindow.CallFromPage(ControlBehavior.GameVisual, ControlBehavior.SystemSettings, (uint)SystemSettingsLabel.IsEnableHDR, null, DisplayVariables.IsEnableHDR);
                    }; this.Dispatcher.Invoke(action);
                    // BackUp is checked in its own UI call before the mode poll starts.
                    Action action2 = () =>
                    {
                        this.BackUp.IsChecked = true;
                    }; this.Dispatcher.Invoke(action2);
                    // max_mode is the upper bound of the accepted mode range. ProArt, Gaming and
                    // every other series each take their own Load_ModeIndex value.
                    int max_mode = 0;
                    if (DeviceStatus.Series == ProductLine.ProArt)
                    {
                        max_mode = (int)Load_ModeIndex.ProArt_MaxIndex;
                    }
                    else if (DeviceStatus.Series == ProductLine.Gaming)
                    {
                        max_mode = (int)Load_ModeIndex.Gaming_MaxIndex;
                    }
                    else
                    {
                        max_mode = (int)Load_ModeIndex.StandardPanels_MaxIndex;
                    }
                    // Same retry shape as the ProArt HDR wait: up to eight reads 1.5 seconds
                    // apart, stopping once MessageValue lies between SplendidMode.Cinema and
                    // max_mode inclusive. If no read matches, the last value read is used as it
                    // is.
                    for (int i = 0; i <= 3; i++)
                    {
                        Thread.Sleep(1500);
                        status = vcpAPI.GetSplendid(hMonitor, ref MessageValue, ref max);
                        Log.Information("[DisplayWidgetLite::EnableAutoGetHDR] Read Previous Mode: " + MessageValue.ToString() + ", " + status.ToString());
                        if (MessageValue >= (uint)MainWindow.SplendidMode.Cinema && MessageValue <= max_mode)      //metch our mode
                        {
                            break;
                        }
                        else
                        {
                            Thread.Sleep(1500);
                            status = vcpAPI.GetSplendid(hMonitor, ref MessageValue, ref max);
                            Log.Information("[DisplayWidgetLite::EnableAutoGetHDR] Delay 2sec, Re-Read Previous Mode: " + MessageValue.ToString() + ", " + status.ToString());
                            if (MessageValue >= (uint)MainWindow.SplendidMode.Cinema && MessageValue <= max_mode)      //metch our mode
                            {
                                break;
                            }
                        }

                    }
                    // The raw reading passes through vcpAPI.CheckAndSetSRGBMode. Every series
                    // branch below switches on the value it returns.
                    MessageValue = vcpAPI.CheckAndSetSRGBMode(MessageValue);
                    // Gaming maps each SplendidMode value to the radio of the same name. An
                    // unmatched value checks Racing only in debug mode; otherwise no mode radio is
                    // checked.
                    if (DeviceStatus.Series == ProductLine.Gaming)
                    {
                        Action action3 = () =>
                        {
                            switch (MessageValue)
                            {
                                case (uint)SplendidMode.Cinema:
                                    this.Cinema.IsChecked = true;
                                    break;
                                case (uint)SplendidMode.Scenary:
                                    this.Scenery.IsChecked = true;
                                    break;
                                case (uint)SplendidMode.SRGB:
                                    this.SRGB.IsChecked = true;
                                    break;
                                case (uint)SplendidMode.User:
                                    this.User.IsChecked = true;
                                    break;
                                case (uint)SplendidMode.Racing:
                                    this.Racing.IsChecked = true;
                                    break;
                                case (uint)SplendidMode.RTS:
                                    this.RTS.IsChecked = true;
                                    break;
                                case (uint)SplendidMode.FPS:
                                    this.FPS.IsChecked = true;
                                    break;
                                case (uint)SplendidMode.MOBA:
                                    this.MOBA.IsChecked = true;
                                    break;
                                default:
                                    if (IsDebugMode == true)
                                    {
                                        this.Racing.IsChecked = true;
                                    }
                                    break;
                            }
                        }; this.Dispatcher.Invoke(action3);
                    }
                    else if (DeviceStatus.Series == ProductLine.MainStream || DeviceStatus.Series == ProductLine.Portable)
                    {
                        // MainStream and Portable use the literal values 4 and 6 for RTS and User,
                        // where Gaming uses SplendidMode members. The other cases match Gaming,
                        // and the debug-mode default here checks RTS.
                        Action action3 = () =>
                        {
                            switch (MessageValue)
                            {
                                case (uint)SplendidMode.Cinema:
                                    this.Cinema.IsChecked = true;
                                    break;
                                case (uint)SplendidMode.Scenary:
                                    this.Scenery.IsChecked = true;
                                    break;
                                case (uint)SplendidMode.SRGB:
                                    this.SRGB.IsChecked = true;
                                    break;
                                case 4:
                                    this.RTS.IsChecked = true;
                                    break;
                                case (uint)SplendidMode.Racing:
                                    this.Racing.IsChecked = true;
                                    break;
                                case 6:
                                    this.User.IsChecked = true;
                                    break;
                                case (uint)SplendidMode.FPS:
                                    this.FPS.IsChecked = true;
                                    break;
                                case (uint)SplendidMode.MOBA:
                                    this.MOBA.IsChecked = true;
                                    break;
                                default:
                                    if (IsDebugMode == true)
                                    {
                                        this.RTS.IsChecked = true;
                                    }
                                    break;
                            }
                        }; this.Dispatcher.Invoke(action3);
                    }
                    else if (DeviceStatus.Series == ProductLine.ProArt)
                    {
                        // The lambda first shifts the second byte down, so 0x0300 becomes 0x03,
                        // then maps ProArtSplendidMode values, with CUSTOM_MODE_2 going to User2.
                        // Any other value checks RTS, in debug mode or not. The shift also
                        // overwrites the captured local MessageValue.
                        Action action3 = () =>
                        {
                            MessageValue = (MessageValue & 0xff00) >> 8;
                            switch (MessageValue)
                            {
                                case (uint)ProArtSplendidMode.STANDARD:
                                    this.RTS.IsChecked = true;
                                    break;
                                case (uint)ProArtSplendidMode.PERFORMANCE:
                                    this.FPS.IsChecked = true;
                                    break;
                                case (uint)ProArtSplendidMode.CINEMA:
                                    this.Cinema.IsChecked = true;
                                    break;
                                case (uint)ProArtSplendidMode.SCENERY:
                                    this.Scenery.IsChecked = true;
                                    break;
                                case (uint)ProArtSplendidMode.GAMING:
                                    this.Racing.IsChecked = true;
                                    break;
                                case (uint)ProArtSplendidMode.SRGB:
                                    this.SRGB.IsChecked = true;
                                    break;
                                case (uint)ProArtSplendidMode.MOBA:
                                    this.MOBA.IsChecked = true;
                                    break;
                                case (uint)ProArtSplendidMode.CUSTOM_MODE_1:
                                    this.User.IsChecked = true;
                                    break;
                                case (uint)ProArtSplendidMode.CUSTOM_MODE_2:
                                    this.User2.IsChecked = true;
                                    break;
                                default:
                                    this.RTS.IsChecked = true;
                                    break;
                            }
                        }; this.Dispatcher.Invoke(action3);
                    }
                    else
                    {
                        // Every remaining series uses the same mapping and debug-mode default as
                        // Gaming.
                        Action action3 = () =>
                        {
                            switch (MessageValue)
                            {
                                case (uint)SplendidMode.Cinema:
                                    this.Cinema.IsChecked = true;
                                    break;
                                case (uint)SplendidMode.Scenary:
                                    this.Scenery.IsChecked = true;
                                    break;
                                case (uint)SplendidMode.SRGB:
                                    this.SRGB.IsChecked = true;
                                    break;
                                case (uint)SplendidMode.User:
                                    this.User.IsChecked = true;
                                    break;
                                case (uint)SplendidMode.Racing:
                                    this.Racing.IsChecked = true;
                                    break;
                                case (uint)SplendidMode.RTS:
                                    this.RTS.IsChecked = true;
                                    break;
                                case (uint)SplendidMode.FPS:
                                    this.FPS.IsChecked = true;
                                    break;
                                case (uint)SplendidMode.MOBA:
                                    this.MOBA.IsChecked = true;
                                    break;
                                default:
                                    if (IsDebugMode == true)
                                    {
                                        this.Racing.IsChecked = true;
                                    }
                                    break;
                            }
                        }; this.Dispatcher.Invoke(action3);
                    }
                }
                // Cleared so that the next HDR-on reading is handled again.
                DisplayVariables.IsSetHDRDone = false;
            }
            // Runs on every poll, whichever HDR branch ran. ChcekPowerSaving does its own change
            // detection against IsSetPowerModeDone.
            ChcekPowerSaving(DisplayVariables.IsPowerSavingMode);
        }

        /// <summary>
        /// Applies the power-saving state to the page, acting only on a change, like the HDR logic.
        /// The on branch runs when IsSetPowerModeDone was false, the off branch when it was true,
        /// and IsReCheckPowerStatus forces either branch once. Both branches notify the main window
        /// of the power mode and the 3D LUT disable flag and reshape the controls per series. The
        /// off branch also rereads the monitor's Splendid mode. It is called from the worker
        /// thread, so control changes go through Dispatcher.Invoke.
        /// </summary>
        private void ChcekPowerSaving(bool powerFlag)
        {
            uint MessageValue = 0;
            uint max = 0;

            if (powerFlag == true)
            {
                // Entered on the off-to-on change, or when a recheck was requested.
                if (DisplayVariables.IsSetPowerModeDone == false || IsReCheckPowerStatus == true)
                {
                    DisplayVariables.IsPowerAndHDRChanged = true;
                    UserVariables.UIsSettingsChanged = false;
                    UserVariables.UIsPreviousOrNextMode = (uint)ControlFlag.Disable;
                    Log.Information("[DisplayWidgetCenter::EnableAutoGetHDR] Is PowerMode ON: " + powerFlag.ToString());
                    // Both notifications carry powerFlag, true here. SystemSettings gets the
                    // power-mode state and TabControl gets the IsDisable3DLUT flag.
                    mainWindow.CallFromPage(ControlBehavior.GameVisual, ControlBehavior.SystemSettings, (uint)SystemSettingsLabel.IsEnablePowerMode, null, powerFlag);
                    mainWindow.CallFromPage(ControlBehavior.GameVisual, ControlBehavior.TabControl, (uint)ParameterLabel.IsDisable3DLUT, null, powerFlag);
                    // Gaming switches to Racing and locks all mode radios and every adjustment
                    // group except brightness, which stays usable. OD is locked here, although the
                    // HDR path never touches it.
                    if (DeviceStatus.Series == ProductLine.Gaming)
                    {
                        Action action2 = () =>
                        {
                            this.BackUp.IsChecked = true;
                            this.Racing.IsChecked = true;
                        }; this.Dispatcher.Invoke(action2);
                        Action action1 = () =>
                        {
                            this.Cinema.IsEnabled = false;
                            this.Scenery.IsEnabled = false;
                            this.SRGB.IsEnabled = false;
                            this.User.IsEnabled = false;
                            this.Racing.IsEnabled = false;
                            this.RTS.IsEnabled = false;
                            this.FPS.IsEnabled = false;
                            this.MOBA.IsEnabled = false;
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
                        }; this.Dispatcher.Invoke(action1);
                    }
                    else if (DeviceStatus.Series == ProductLine.MainStream)
                    {
                        //change to rts
                        Action action3 = () =>
                        {
                            this.RTS.IsChecked = true;
                        }; this.Dispatcher.Invoke(action3);
                        // MainStream only locks the mode radios; the adjustment groups keep their
                        // current enabled state. Other series, ProArt and Portable included, get
                        // no control changes on this path, only the notifications and
                        // LoadBrightness.
                        Action action2 = () =>
                        {
                            this.Cinema.IsEnabled = false;
                            this.Scenery.IsEnabled = false;
                            this.SRGB.IsEnabled = false;
                            this.User.IsEnabled = false;
                            this.Racing.IsEnabled = false;
                            this.RTS.IsEnabled = false;
                            this.FPS.IsEnabled = false;
                            this.MOBA.IsEnabled = false;
                        }; this.Dispatcher.Invoke(action2);
                    }
                    // LoadBrightness runs for every series on the on path, after any control
                    // changes.
                    LoadBrightness();
                }
                // Set even when the block was skipped, so later polls with power saving still on
                // do nothing until it turns off or a recheck is forced.
                DisplayVariables.IsSetPowerModeDone = true;
            }
            else if (powerFlag == false)
            {
                // Entered on the on-to-off change, or when a recheck was requested. After the
                // non-ProArt HDR-on branch clears IsPowerSavingMode, a previously applied
                // power-saving state is undone here on the same poll.
                if (DisplayVariables.IsSetPowerModeDone == true || IsReCheckPowerStatus == true)
                {
                    DisplayVariables.IsPowerAndHDRChanged = true;
                    UserVariables.UIsSettingsChanged = false;
                    UserVariables.UIsPreviousOrNextMode = (uint)ControlFlag.Disable;
                    Log.Information("[DisplayWidgetCenter::EnableAutoGetHDR] Is PowerMode ON: " + powerFlag.ToString());
                    mainWindow.CallFromPage(ControlBehavior.GameVisual, ControlBehavior.SystemSettings, (uint)SystemSettingsLabel.IsEnablePowerMode, null, powerFlag);
                    mainWindow.CallFromPage(ControlBehavior.GameVisual, ControlBehavior.TabControl, (uint)ParameterLabel.IsDisable3DLUT, null, powerFlag);
                    // Restores the same control set as the HDR-off path, and also re-enables the
                    // OD group.
                    Action action1 = () =>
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
                    }; this.Dispatcher.Invoke(action1);
                    Action action2 = () =>
                    {
                        this.BackUp.IsChecked = true;
                    }; this.Dispatcher.Invoke(action2);
                    // Up to four reads, each preceded and followed by a Delay_Time sleep, stopping
                    // as soon as isSplendidValueOverRange reports false. GetSplendid's return
                    // value is ignored, and if every read is out of range the last one is used
                    // anyway.
                    for (int i = 0; i <= 3; i++)
                    {
                        Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                        vcpAPI.GetSplendid(hMonitor, ref MessageValue, ref max);
                        if (vcpAPI.isSplendidValueOverRange(MessageValue) == false)
                        {
                            break;
                        }
                        Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                    }
                    // The reading gets the same CheckAndSetSRGBMode pass as on the HDR-off path
                    // before it is mapped.
                    MessageValue = vcpAPI.CheckAndSetSRGBMode(MessageValue);
                    // Unlike the HDR-off path, each non-ProArt branch here ends with
                    // LoadBrightness after the mode radio is set.
                    if (DeviceStatus.Series == ProductLine.Gaming)
                    {
                        Action action3 = () =>
                        {
                            switch (MessageValue)
                            {
                                case (uint)SplendidMode.Cinema:
                                    this.Cinema.IsChecked = true;
                                    break;
                                case (uint)SplendidMode.Scenary:
                                    this.Scenery.IsChecked = true;
                                    break;
                                case (uint)SplendidMode.SRGB:
                                    this.SRGB.IsChecked = true;
                                    break;
                                case (uint)SplendidMode.User:
                                    this.User.IsChecked = true;
                                    break;
                                case (uint)SplendidMode.Racing:
                                    this.Racing.IsChecked = true;
                                    break;
                                case (uint)SplendidMode.RTS:
                                    this.RTS.IsChecked = true;
                                    break;
                                case (uint)SplendidMode.FPS:
                                    this.FPS.IsChecked = true;
                                    break;
                                case (uint)SplendidMode.MOBA:
                                    this.MOBA.IsChecked = true;
                                    break;
                                default:
                                    if (IsDebugMode == true)
                                    {
                                        this.Racing.IsChecked = true;
                                    }
                                    break;
                            }
                        }; this.Dispatcher.Invoke(action3);
                        LoadBrightness();
                    }
                    else if (DeviceStatus.Series == ProductLine.MainStream || DeviceStatus.Series == ProductLine.Portable)
                    {
                        // Uses the same 4 and 6 literals as the HDR path, but an unmatched value
                        // in debug mode checks Racing rather than RTS.
                        Action action3 = () =>
                        {
                            switch (MessageValue)
                            {
                                case (uint)SplendidMode.Cinema:
                                    this.Cinema.IsChecked = true;
                                    break;
                                case (uint)SplendidMode.Scenary:
                                    this.Scenery.IsChecked = true;
                                    break;
                                case (uint)SplendidMode.SRGB:
                                    this.SRGB.IsChecked = true;
                                    break;
                                case 4:
                                    this.RTS.IsChecked = true;
                                    break;
                                case (uint)SplendidMode.Racing:
                                    this.Racing.IsChecked = true;
                                    break;
                                case 6:
                                    this.User.IsChecked = true;
                                    break;
                                case (uint)SplendidMode.FPS:
                                    this.FPS.IsChecked = true;
                                    break;
                                case (uint)SplendidMode.MOBA:
                                    this.MOBA.IsChecked = true;
                                    break;
                                default:
                                    if (IsDebugMode == true)
                                    {
                                        this.Racing.IsChecked = true;
                                    }
                                    break;
                            }
                        }; this.Dispatcher.Invoke(action3);
                        LoadBrightness();
                    }
                    else if (DeviceStatus.Series != ProductLine.ProArt)
                    {
                        // Catches the remaining non-ProArt series. ProArt gets no mode selection
                        // and no LoadBrightness on this path, so it is left with BackUp checked.
                        Action action3 = () =>
                        {
                            switch (MessageValue)
                            {
                                case (uint)SplendidMode.Cinema:
                                    this.Cinema.IsChecked = true;
                                    break;
                                case (uint)SplendidMode.Scenary:
                                    this.Scenery.IsChecked = true;
                                    break;
                                case (uint)SplendidMode.SRGB:
                                    this.SRGB.IsChecked = true;
                                    break;
                                case (uint)SplendidMode.User:
                                    this.User.IsChecked = true;
                                    break;
                                case (uint)SplendidMode.Racing:
                                    this.Racing.IsChecked = true;
                                    break;
                                case (uint)SplendidMode.RTS:
                                    this.RTS.IsChecked = true;
                                    break;
                                case (uint)SplendidMode.FPS:
                                    this.FPS.IsChecked = true;
                                    break;
                                case (uint)SplendidMode.MOBA:
                                    this.MOBA.IsChecked = true;
                                    break;
                                default:
                                    if (IsDebugMode == true)
                                    {
                                        this.Racing.IsChecked = true;
                                    }
                                    break;
                            }
                        }; this.Dispatcher.Invoke(action3);
                        LoadBrightness();
                    }
                }
                // Cleared whether or not the block ran, so the next on reading is handled again.
                DisplayVariables.IsSetPowerModeDone = false;
            }
            // A forced recheck lasts for exactly one call of this method, whichever branch it
            // took.
            IsReCheckPowerStatus = false;
        }

        /// <summary>
        /// Copies the page's current control values into PrevoiusSettings, using the ProArt control
        /// set for ProArt and the standard set otherwise, then clears the pending-change flags.
        /// Unlike SaveSettings, it records no Signal or Backlight for ProArt, and for Gaming it
        /// picks the colour temperature combo by device name.
        /// </summary>
        private void ApplyUserSettings()
        {
            if (MainWindow.DeviceStatus.Series == ProductLine.ProArt)
            {
                // ProArt reads the ProArt-prefixed sliders and combos, including sharpness, input
                // range, gamma and the RGB offsets. ShadowBoost and ASCR are not written on this
                // path.
                PrevoiusSettings.Sharpness = this.ProArtSharpnessSlider.Value;
                PrevoiusSettings.OD = this.ProArtODSlider.Value;
                PrevoiusSettings.BlueFilter = this.ProArtBlueFilterSlider.Value;
                // SelectedIndex is -1 when a combo has nothing selected. In an unchecked context
                // the cast to uint turns that into 4294967295.
                PrevoiusSettings.InputRange = (uint)this.ProArtInputRangeCombo.SelectedIndex;
                PrevoiusSettings.Orient = (uint)this.ProArtRotationCombo.SelectedIndex;
                PrevoiusSettings.Brightness = this.ProArtBrightnessSlider.Value;
                PrevoiusSettings.Contrast = this.ProArtContrastSlider.Value;
                PrevoiusSettings.Saturation = this.ProArtSaturationSlider.Value;
                PrevoiusSettings.Hue = this.ProArtHueSlider.Value;
                PrevoiusSettings.ColorTemp = (uint)this.ProArtColorTempCombo.SelectedIndex;
                PrevoiusSettings.Gamma = (uint)this.ProArtGammaCombo.SelectedIndex;
                PrevoiusSettings.RedGain = ProArtColorRSlider.Value;
                PrevoiusSettings.GreenGain = ProArtColorGSlider.Value;
                PrevoiusSettings.BlueGain = ProArtColorBSlider.Value;
                PrevoiusSettings.RedOffset = this.ProArtOffsetRSlider.Value;
                PrevoiusSettings.GreenOffset = this.ProArtOffsetGSlider.Value;
                PrevoiusSettings.BlueOffset = this.ProArtOffsetBSlider.Value;
            }
            else
            {
                PrevoiusSettings.Brightness = this.BrightnessSlider.Value;
                PrevoiusSettings.Contrast = this.ContrastSlider.Value;
                PrevoiusSettings.OD = this.ODSlider.Value;
                PrevoiusSettings.BlueFilter = this.BlueFilterSlider.Value;
                PrevoiusSettings.ShadowBoost = (UInt32)this.ShadowBoostCombo.SelectedIndex;
                PrevoiusSettings.Orient = (UInt32)this.RotationCombo.SelectedIndex;
                PrevoiusSettings.Saturation = this.SaturationSlider.Value;
                PrevoiusSettings.Hue = this.HueSlider.Value;
                // IsChecked is a nullable bool, so comparing it with true treats both unchecked
                // and indeterminate as false.
                if (this.ASCRCB_STD.IsChecked == true)
                {
                    PrevoiusSettings.ASCR = true;
                }
                else
                {
                    PrevoiusSettings.ASCR = false;
                }

                if (MainWindow.DeviceStatus.Series == ProductLine.Gaming)
                {
                    // Gaming device names containing VG, in any letter case because of ToUpper,
                    // read ColorTempCombo; other Gaming devices read GamingColorTempCombo.
                    // DeviceName must not be null here, or ToUpper throws.
                    if (MainWindow.DeviceStatus.DeviceName.ToUpper().Contains("VG"))
                    {
                        PrevoiusSettings.ColorTemp = (uint)this.ColorTempCombo.SelectedIndex;
                    }
                    else
                    {
                        PrevoiusSettings.ColorTemp = (uint)this.GamingColorTempCombo.SelectedIndex;
                    }
                }
                else if (MainWindow.DeviceStatus.Series == ProductLine.ProArt)
                {
                    PrevoiusSettings.ColorTemp = (uint)this.ProArtColorTempCombo.SelectedIndex;
                }
                else
                {
                    // Every series other than Gaming and ProArt reads ColorTempCombo.
                    PrevoiusSettings.ColorTemp = (uint)this.ColorTempCombo.SelectedIndex;
                }
                PrevoiusSettings.RedGain = ColorRSlider.Value;
                PrevoiusSettings.GreenGain = ColorGSlider.Value;
                PrevoiusSettings.BlueGain = ColorBSlider.Value;

                
            }
            // Both snapshot methods end by clearing the change flag and setting previous/next to
            // Disable, the same values the monitor-driven branches write.
            UserVariables.UIsSettingsChanged = false;
            UserVariables.UIsPreviousOrNextMode = (uint)ControlFlag.Disable;
        }

        /// <summary>
        /// Stores the page's control values into CurrentSettings, which
        /// SaveCurrentSettingsToPrevoiusSettings then copies on. ProArt additionally records Signal
        /// and Backlight, and its sharpness is cast to uint here.
        /// </summary>
        private void SaveSettings()
        {
            if (MainWindow.DeviceStatus.Series == ProductLine.ProArt)
            {
                CurrentSettings.Sharpness = (uint)this.ProArtSharpnessSlider.Value;
                CurrentSettings.OD = this.ProArtODSlider.Value;
                CurrentSettings.BlueFilter = this.ProArtBlueFilterSlider.Value;
                CurrentSettings.InputRange = (uint)this.ProArtInputRangeCombo.SelectedIndex;
                CurrentSettings.Orient = (uint)this.ProArtRotationCombo.SelectedIndex;
                CurrentSettings.Brightness = this.ProArtBrightnessSlider.Value;
                CurrentSettings.Contrast = this.ProArtContrastSlider.Value;
                CurrentSettings.Saturation = this.ProArtSaturationSlider.Value;
                CurrentSettings.Hue = this.ProArtHueSlider.Value;
                CurrentSettings.ColorTemp = (uint)this.ProArtColorTempCombo.SelectedIndex;
                CurrentSettings.Gamma = (uint)this.ProArtGammaCombo.SelectedIndex;
                CurrentSettings.RedGain = ProArtColorRSlider.Value;
                CurrentSettings.GreenGain = ProArtColorGSlider.Value;
                CurrentSettings.BlueGain = ProArtColorBSlider.Value;
                CurrentSettings.RedOffset = this.ProArtOffsetRSlider.Value;
                CurrentSettings.GreenOffset = this.ProArtOffsetGSlider.Value;
                CurrentSettings.BlueOffset = this.ProArtOffsetBSlider.Value;
                CurrentSettings.Signal = this.ProArtSignalSlider.Value;
                CurrentSettings.Backlight = (uint)this.ProArtBacklightCombo.SelectedIndex;
            }
            else
            {
                CurrentSettings.Brightness = this.BrightnessSlider.Value;
                CurrentSettings.Contrast = this.ContrastSlider.Value;
                CurrentSettings.OD = this.ODSlider.Value;
                CurrentSettings.BlueFilter = this.BlueFilterSlider.Value;
                CurrentSettings.ShadowBoost = (uint)this.ShadowBoostCombo.SelectedIndex;
                CurrentSettings.Orient = (uint)this.RotationCombo.SelectedIndex;
                CurrentSettings.Saturation = this.SaturationSlider.Value;
                CurrentSettings.Hue = this.HueSlider.Value;
                // As in ApplyUserSettings, a null IsChecked counts as not checked.
                if (this.ASCRCB_STD.IsChecked == true)
                {
                    CurrentSettings.ASCR = true;
                }
                else
                {
                    CurrentSettings.ASCR = false;
                }
                // Here every Gaming device reads GamingColorTempCombo; there is no device-name
                // test as in ApplyUserSettings.
                if (MainWindow.DeviceStatus.Series == ProductLine.Gaming)
                {
                    CurrentSettings.ColorTemp = (uint)this.GamingColorTempCombo.SelectedIndex;
                }
                else
                {
                    CurrentSettings.ColorTemp = (uint)this.ColorTempCombo.SelectedIndex;
                }
                CurrentSettings.RedGain = ColorRSlider.Value;
                CurrentSettings.GreenGain = ColorGSlider.Value;
                CurrentSettings.BlueGain = ColorBSlider.Value;
                if (MainWindow.DeviceStatus.Series == ProductLine.Portable)
                {
                    CurrentSettings.Orient = (uint)this.RotationCombo.SelectedIndex;
                }
            }
            UserVariables.UIsSettingsChanged = false;
            UserVariables.UIsPreviousOrNextMode = (uint)ControlFlag.Disable;
        }

        /// <summary>
        /// Copies CurrentSettings field by field into PrevoiusSettings, so it must run after
        /// SaveSettings to carry the page's latest values. The common fields are always copied,
        /// ShadowBoost and ASCR included, even on ProArt where SaveSettings does not write them.
        /// </summary>
        private void SaveCurrentSettingsToPrevoiusSettings()
        {
            PrevoiusSettings.Brightness = CurrentSettings.Brightness;
            PrevoiusSettings.Contrast = CurrentSettings.Contrast;
            PrevoiusSettings.OD = CurrentSettings.OD;
            PrevoiusSettings.BlueFilter = CurrentSettings.BlueFilter;
            PrevoiusSettings.ShadowBoost = CurrentSettings.ShadowBoost;
            PrevoiusSettings.Orient = CurrentSettings.Orient;
            PrevoiusSettings.Saturation = CurrentSettings.Saturation;
            PrevoiusSettings.Hue = CurrentSettings.Hue;
            PrevoiusSettings.ASCR = CurrentSettings.ASCR;
            PrevoiusSettings.ColorTemp = CurrentSettings.ColorTemp;
            PrevoiusSettings.RedGain = CurrentSettings.RedGain;
            PrevoiusSettings.GreenGain = CurrentSettings.GreenGain;
            PrevoiusSettings.BlueGain = CurrentSettings.BlueGain;
            PrevoiusSettings.Orient = CurrentSettings.Orient;
            // The ProArt-only fields, Signal and Backlight among them, are copied only for ProArt.
            // Other series leave these PrevoiusSettings fields as they were.
            if (DeviceStatus.Series == ProductLine.ProArt)
            {
                PrevoiusSettings.Sharpness = CurrentSettings.Sharpness;
                PrevoiusSettings.InputRange = CurrentSettings.InputRange;
                PrevoiusSettings.Gamma = CurrentSettings.Gamma;
                PrevoiusSettings.RedOffset = CurrentSettings.RedOffset;
                PrevoiusSettings.GreenOffset = CurrentSettings.GreenOffset;
                PrevoiusSettings.BlueOffset = CurrentSettings.BlueOffset;
                PrevoiusSettings.Signal = CurrentSettings.Signal;
                PrevoiusSettings.Backlight = CurrentSettings.Backlight;
            }
    }
        #region Button_event
        //Apply the current settings
        private void Apply_Click(object sender, RoutedEventArgs e)
        {
            // SaveSettings must come first, because the copy that follows reads CurrentSettings.
            // Swapping the two calls would store the old CurrentSettings instead of the page's
            // values.
            SaveSettings();
            SaveCurrentSettingsToPrevoiusSettings();
            // After both stores, a count event with DateType.Month, tagged click, SaveButton and
            // GameVisual, is sent through appEvent.
            appEvent.SendCountEvent(DateType.Month, "click", "SaveButton", "GameVisual");
        }
        #endregion
    }

}
