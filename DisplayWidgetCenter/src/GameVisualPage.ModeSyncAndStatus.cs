/*
 * Handles the page's mode-sync, auto-pivot and power-saving/HDR status logic. Turning mode sync on
 * collects the monitor handles that share the current model name into allModelPtrList. A
 * thread-pool worker then copies the page's current slider and combo values to each of those
 * monitors through vcpAPI, one monitor at a time. The other methods start and stop the
 * auto-rotation manager and a one-minute power-saving timer. They also read power-saving and HDR
 * state back from the monitor and system, and refresh the cached DisplayVariables flags only when
 * a value has changed.
 */
using DisplayWidget.AIGameVisual;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Image = System.Drawing.Image;
using static System.Net.Mime.MediaTypeNames;
using System.Windows.Media.TextFormatting;
using System.Collections;
using System.Windows.Media.Effects;
using System.Net.NetworkInformation;


namespace DisplayWidgetCenter
{
    public partial class GameVisualPage : BasePage
    {
        /// <summary>
        /// Looks up the monitor handles registered under modelName and logs each one; it writes
        /// nothing to any monitor. ModeSync_Checked stores the result in allModelPtrList, and the
        /// list can contain the current monitor, which SyncUserModeSettings then skips.
        /// </summary>
        private IList<IntPtr> SyncModeSettingsToTheSameModel(string modelName)
        {
            IList<IntPtr> retVal = DeviceInfo.GetIntPtrsByModelName(modelName);
            Log.Information("[DisplayWidgetCenter::SyncModeSettingsToTheSameModel] modelName: " + modelName);
            foreach (IntPtr item in retVal)
            {
                Log.Information("[DisplayWidgetCenter::SyncModeSettingsToTheSameModel] Ptr: " + item.ToString());
            }
            return retVal;
        }

        /// <summary>
        /// Answers whether syncing makes sense for modelName: true only when
        /// ModelNameToMonitorHandles has a key exactly equal to modelName with more than one
        /// handle. For example, two monitors of one model give a count of 2 and true, while a
        /// single monitor gives 1 and false. An empty map returns false before any logging.
        /// </summary>
        private bool CheckModeSyncSupportStatus(string modelName)
        {
            if (DeviceInfo.ModelNameToMonitorHandles.Count == 0)
            {
                return false;
            }

            // Every key visited is logged, up to the matching one, because the loop returns on the
            // first match.
            foreach (var item in DeviceInfo.ModelNameToMonitorHandles)
            {
                Log.Information("[DisplayWidgetCenter::IsSupportModeSync] ModelName: " + item.Key);
                if (item.Key == modelName && item.Value.Count > 1)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Copies the current page's settings to every other monitor in allModelPtrList. It is
        /// meant to run on a thread-pool thread, as ModeSync_Checked queues it, because it waits
        /// for each monitor's writes, which run on the UI thread.
        /// </summary>
        private void SyncUserModeSettings()
        {
            // The flag is read only here. A loop already running keeps walking the list it started
            // with, even if the box is unchecked and allModelPtrList is replaced meanwhile.
            if (!isModeSyncEnable || allModelPtrList.Count == 0)
            {
                return;
            }

            // buf is declared outside the loop and captured by every monitor's lambda. A switch
            // that matches no case therefore leaves the code written by an earlier step, possibly
            // from the previous monitor's pass.
            uint buf = 0;
            bool retVal = false;
            // Pause in milliseconds awaited after most individual VCP writes before the next write
            // is sent to the same monitor.
            int delayTime = 200;

            foreach (IntPtr item in allModelPtrList)
            {
                // The current page's own monitor already holds these settings, so only the other
                // handles are written.
                if (item != hMonitor)
                {
                    Func<Task> action = new Func<Task>((async () =>
                    {
                // The display mode is written first and followed by a longer 1000 ms pause. All
                // later writes for this monitor then go to the mode just selected.
                retVal = vcpAPI.SetDisplayMode(item, CurrentSettings.PresentMode, DeviceStatus.Series, DisplayVariables.IsSRGBCalibration);
                        await Task.Delay(1000);

                // ProArt monitors take the ProArt control set; every other series uses the
                // standard controls in the else branch.
                if (DeviceStatus.Series == ProductLine.ProArt)
                {
                    uint Mode = 0;
                    // A PresentMode of 256 or more carries the mode in its high byte. For example,
                    // 0x0305 masks to 0x0300 and shifts to 3, while a value below 256 is used as
                    // is.
                    if (CurrentSettings.PresentMode >= 256)
                    {
                        Mode = ((CurrentSettings.PresentMode & 0xFF00) >> 8);
                    }
                    else
                    {
                        Mode = CurrentSettings.PresentMode;
                    }

                    // Both branches send this input range. Index -1 or any index beyond 4 falls
                    // back to ExtremeBlack.
                    switch (ProArtInputRangeCombo.SelectedIndex)
                    {
                        case 0:
                            buf = (uint)ProductSeries.ProArt.InputRange.ExtremeBlack;
                            break;
                        case 1:
                            buf = (uint)ProductSeries.ProArt.InputRange.Highlight;
                            break;
                        case 2:
                            buf = (uint)ProductSeries.ProArt.InputRange.DarkDetails;
                            break;
                        case 3:
                            buf = (uint)ProductSeries.ProArt.InputRange.AllDetail;
                            break;
                        case 4:
                            buf = (uint)ProductSeries.ProArt.InputRange.ExtremeWhite;
                            break;
                        default:
                            buf = (uint)ProductSeries.ProArt.InputRange.ExtremeBlack;
                            break;
                    }

                    // In these six calibrated modes, a fixed set is written without checking
                    // IsEnabled: sharpness, RGB gain, input range, black level signal and
                    // backlight white. All other modes write each control only when its UI element
                    // is enabled.
                    if (Mode == (uint)DisplayWidgetCenter.CalibratedMode.PROART_BROADCAST || Mode == (uint)DisplayWidgetCenter.CalibratedMode.PROART_SDR2020 ||
                    Mode == (uint)DisplayWidgetCenter.CalibratedMode.PROART_P3 || Mode == (uint)DisplayWidgetCenter.CalibratedMode.PROART_REC709 ||
                    Mode == (uint)DisplayWidgetCenter.CalibratedMode.PROART_DICOM || Mode == (uint)DisplayWidgetCenter.CalibratedMode.PROART_HDR10)
                    {
                        retVal = vcpAPI.SetSharpness(item, (uint)ProArtSharpnessSlider.Value);
                        await Task.Delay(delayTime);

                        retVal = vcpAPI.SetRedGain(item, (uint)ProArtColorRSlider.Value);
                        await Task.Delay(delayTime);

                        retVal = vcpAPI.SetGreenGain(item, (uint)ProArtColorGSlider.Value);
                        await Task.Delay(delayTime);

                        retVal = vcpAPI.SetBlueGain(item, (uint)ProArtColorBSlider.Value);
                        await Task.Delay(delayTime);

                        retVal = vcpAPI.SetProArtInputRange(item, buf);
                        await Task.Delay(delayTime);

                        // The black level write and the backlight write that follows it have no
                        // pause between them.
                        retVal = vcpAPI.SetBlackLevelSignal(item, (uint)ProArtSignalSlider.Value);

                        // Index 0 and any unexpected index send BackLight100; only index 1 sends
                        // BackLight0.
                        switch (ProArtBacklightCombo.SelectedIndex)
                        {
                            case 0:
                                buf = (uint)ProductSeries.ProArt.BackLevelWhite.BackLight100;
                                break;
                            case 1:
                                buf = (uint)ProductSeries.ProArt.BackLevelWhite.BackLight0;
                                break;
                            default:
                                buf = (uint)ProductSeries.ProArt.BackLevelWhite.BackLight100;
                                break;
                        }

                        retVal = vcpAPI.SetBacklightLevelWhite(item, buf);
                    }
                    else
                    {
                        // A blue light filter of 0 is never sent, so a target monitor keeps
                        // whatever filter level it already has.
                        if (((uint)ProArtBlueFilterSlider.Value != 0) && ProArtBlueFilterSlider.IsEnabled)
                        {
                            retVal = vcpAPI.SetBlueLightFilter(item, (uint)ProArtBlueFilterSlider.Value);
                            await Task.Delay(delayTime);
                        }

                        if (ProArtSharpnessSlider.IsEnabled)
                        {
                            retVal = vcpAPI.SetSharpness(item, (uint)ProArtSharpnessSlider.Value);
                            await Task.Delay(delayTime);
                        }

                        if (ProArtODSlider.IsEnabled)
                        {
                            retVal = vcpAPI.SetOverDrive(item, (uint)ProArtODSlider.Value);
                            await Task.Delay(delayTime);
                        }

                        // buf still holds the input range chosen by the switch above, because
                        // nothing between that switch and this point reassigns it.
                        if (ProArtInputRangeCombo.IsEnabled)
                        {
                            retVal = vcpAPI.SetProArtInputRange(item, buf);
                            await Task.Delay(delayTime);
                        }

                        retVal = vcpAPI.SetBrightness(item, (uint)ProArtBrightnessSlider.Value);
                        await Task.Delay(delayTime);

                        if (ProArtContrastSlider.IsEnabled)
                        {
                            retVal = vcpAPI.SetContrast(item, (uint)ProArtContrastSlider.Value);
                            await Task.Delay(delayTime);
                        }

                        if (ProArtSaturationSlider.IsEnabled)
                        {
                            retVal = vcpAPI.SetSaturation(item, (uint)ProArtSaturationSlider.Value);
                            await Task.Delay(delayTime);
                        }

                        if (ProArtHueSlider.IsEnabled)
                        {
                            retVal = vcpAPI.SetHue(item, (uint)ProArtHueSlider.Value);
                            await Task.Delay(delayTime);
                        }

                        // Maps the colour-temperature combo index to the preset code sent to the
                        // monitor. For example, index 1 sends 14 and index 6 sends 17, while -1 or
                        // any index above 6 sends 2.
                        switch (ProArtColorTempCombo.SelectedIndex)
                        {
                            case 0:
                                buf = 4;
                                break;
                            case 1:
                                buf = 14;
                                break;
                            case 2:
                                buf = 5;
                                break;
                            case 3:
                                buf = 6;
                                break;
                            case 4:
                                buf = 8;
                                break;
                            case 5:
                                buf = 15;
                                break;
                            case 6:
                                buf = 17;
                                break;
                            default:
                                buf = 2;
                                break;
                        }

                        if (ProArtColorTempCombo.IsEnabled)
                        {
                            retVal = vcpAPI.SetColorPreset(item, buf);
                            await Task.Delay(delayTime);
                        }

                        // Index -1 or any index beyond 4 falls back to Gamma2_2, the same value as
                        // index 2.
                        switch (ProArtGammaCombo.SelectedIndex)
                        {
                            case 0:
                                buf = (uint)ProductSeries.ProArt.Gamma.Gamma1_8;
                                break;
                            case 1:
                                buf = (uint)ProductSeries.ProArt.Gamma.Gamma2;
                                break;
                            case 2:
                                buf = (uint)ProductSeries.ProArt.Gamma.Gamma2_2;
                                break;
                            case 3:
                                buf = (uint)ProductSeries.ProArt.Gamma.Gamma2_4;
                                break;
                            case 4:
                                buf = (uint)ProductSeries.ProArt.Gamma.Gamma2_6;
                                break;
                            default:
                                buf = (uint)ProductSeries.ProArt.Gamma.Gamma2_2;
                                break;
                        }
                        if (ProArtGammaCombo.IsEnabled)
                        {
                            retVal = vcpAPI.SetGamma(item, buf);
                            await Task.Delay(delayTime);
                        }

                        if (ProArtColorRSlider.IsEnabled)
                        {
                            retVal = vcpAPI.SetRedGain(item, (uint)ProArtColorRSlider.Value);
                            await Task.Delay(delayTime);
                        }

                        if (ProArtColorGSlider.IsEnabled)
                        {
                            retVal = vcpAPI.SetGreenGain(item, (uint)ProArtColorGSlider.Value);
                            await Task.Delay(delayTime);
                        }

                        if (ProArtColorBSlider.IsEnabled)
                        {
                            retVal = vcpAPI.SetBlueGain(item, (uint)ProArtColorBSlider.Value);
                            await Task.Delay(delayTime);
                        }

                        if (ProArtOffsetRSlider.IsEnabled)
                        {
                            retVal = vcpAPI.SetRedOffset(item, (uint)ProArtOffsetRSlider.Value);
                            await Task.Delay(delayTime);
                        }

                        if (ProArtOffsetGSlider.IsEnabled)
                        {
                            retVal = vcpAPI.SetGreenOffset(item, (uint)ProArtOffsetGSlider.Value);
                            await Task.Delay(delayTime);
                        }

                        if (ProArtOffsetBSlider.IsEnabled)
                        {
                            retVal = vcpAPI.SetBlueOffset(item, (uint)ProArtOffsetBSlider.Value);
                            await Task.Delay(delayTime);
                        }

                        if (ProArtSignalSlider.IsEnabled)
                        {
                            retVal = vcpAPI.SetBlackLevelSignal(item, (uint)ProArtSignalSlider.Value);
                            await Task.Delay(delayTime);
                        }

                        // Same index mapping as the calibrated branch: only index 1 selects
                        // BackLight0.
                        switch (ProArtBacklightCombo.SelectedIndex)
                        {
                            case 0:
                                buf = (uint)ProductSeries.ProArt.BackLevelWhite.BackLight100;
                                break;
                            case 1:
                                buf = (uint)ProductSeries.ProArt.BackLevelWhite.BackLight0;
                                break;
                            default:
                                buf = (uint)ProductSeries.ProArt.BackLevelWhite.BackLight100;
                                break;
                        }

                        if (ProArtBacklightCombo.IsEnabled)
                        {
                            retVal = vcpAPI.SetBacklightLevelWhite(item, buf);
                        }
                    }
                }
                else
                {
                    // With HDR on and power saving off, this condition is false, and the target
                    // monitor receives only the display mode written above.
                    if ((!DisplayVariables.IsEnableHDR) || (DisplayVariables.IsPowerSavingMode))
                            {
                                // HDR off with power saving on copies brightness and contrast
                                // only. The other two reachable cases, HDR off with power saving
                                // off or HDR on with power saving on, copy the full control set
                                // below.
                                if (!DisplayVariables.IsEnableHDR && DisplayVariables.IsPowerSavingMode)
                                {
                                    retVal = vcpAPI.SetBrightness(item, (uint)BrightnessSlider.Value);
                                    await Task.Delay(delayTime);

                            retVal = vcpAPI.SetContrast(item, (uint)ContrastSlider.Value);
                                }
                                else
                                {
                            // As on ProArt, a zero blue filter value is skipped rather than
                            // written.
                            if ((uint)BlueFilterSlider.Value != 0 && BlueFilterSlider.IsEnabled)
                            {
                                retVal = vcpAPI.SetBlueLightFilter(item, (uint)BlueFilterSlider.Value);
                                await Task.Delay(delayTime);
                            }

                            retVal = vcpAPI.SetBrightness(item, (uint)BrightnessSlider.Value);
                            await Task.Delay(delayTime);

                            if (ContrastSlider.IsEnabled)
                            {
                                retVal = vcpAPI.SetContrast(item, (uint)ContrastSlider.Value);
                                await Task.Delay(delayTime);
                            }

                            if (ODSlider.IsEnabled)
                            {
                                retVal = vcpAPI.SetOverDrive(item, (uint)ODSlider.Value);
                                await Task.Delay(delayTime);
                            }

                            if (ShadowBoostDynamicCB.IsEnabled)
                            {
                                retVal = vcpAPI.SetShadowBoost(item, GetShadowBoostUIValue());
                                await Task.Delay(delayTime);
                            }

                            if (SaturationSlider.IsEnabled)
                            {
                                retVal = vcpAPI.SetSaturation(item, (uint)SaturationSlider.Value);
                                await Task.Delay(delayTime);
                            }

                            if (HueSlider.IsEnabled)
                            {
                                retVal = vcpAPI.SetHue(item, (uint)HueSlider.Value);
                                await Task.Delay(delayTime);
                            }

                            if (ASCRCB_STD.IsEnabled)
                            {
                                // ASCR is sent as 1 when CurrentSettings.ASCR is true and 0
                                // otherwise. DisplayVariables.IsNewVCP is passed through to
                                // vcpAPI.SetASCR.
                                if (CurrentSettings.ASCR)
                                {
                                    retVal = vcpAPI.SetASCR(item, 1, DisplayVariables.IsNewVCP);
                                }
                                else
                                {
                                    retVal = vcpAPI.SetASCR(item, 0, DisplayVariables.IsNewVCP);
                                }

                                await Task.Delay(delayTime);
                            }

                            //Color Temp For VG monitors
                            if (DeviceStatus.Series == ProductLine.Gaming)
                            {
                                // Gaming models are split by whether the upper-cased device name
                                // contains "VG". Those models use ColorTempCombo with four
                                // entries; the rest use GamingColorTempCombo with eight.
                                if (DeviceStatus.DeviceName.ToUpper().Contains("VG"))
                                {
                                    // Index 3 maps to 11, which later enables the RGB gain writes;
                                    // -1 or any index beyond 3 sends 6.
                                    switch (ColorTempCombo.SelectedIndex)
                                    {
                                        case 0:
                                            buf = 8;
                                            break;
                                        case 1:
                                            buf = 6;
                                            break;
                                        case 2:
                                            buf = 5;
                                            break;
                                        case 3:
                                            buf = 11;
                                            break;
                                        default:
                                            buf = 6;
                                            break;
                                    }

                                    if (ColorTempCombo.IsEnabled)
                                    {
                                        retVal = vcpAPI.SetColorPreset(item, buf);
                                        await Task.Delay(delayTime);
                                    }
                                }
                                else
                                {

                                    // This switch has no default. An index outside 0–7 leaves buf
                                    // at its earlier value, and the IsEnabled check below decides
                                    // whether that value is sent.
                                    switch (GamingColorTempCombo.SelectedIndex)
                                    {
                                        case 0:
                                            buf = 3;
                                            break;
                                        case 1:
                                            buf = 4;
                                            break;
                                        case 2:
                                            buf = 5;
                                            break;
                                        case 3:
                                            buf = 6;
                                            break;
                                        case 4:
                                            buf = 7;
                                            break;
                                        case 5:
                                            buf = 8;
                                            break;
                                        case 6:
                                            buf = 9;
                                            break;
                                        case 7:
                                            buf = 11;
                                            break;
                                    }

                                    if (GamingColorTempCombo.IsEnabled)
                                    {
                                        retVal = vcpAPI.SetColorPreset(item, buf);
                                        await Task.Delay(delayTime);
                                    }
                                }

                            }
                            else
                            {
                                // This switch has no default either. An index outside 0–3 keeps
                                // buf's earlier value, and that value is also what the buf == 11
                                // test below sees.
                                switch (ColorTempCombo.SelectedIndex)
                                {
                                    case 0:
                                        buf = 8;
                                        break;
                                    case 1:
                                        buf = 6;
                                        break;
                                    case 2:
                                        buf = 5;
                                        break;
                                    case 3:
                                        buf = 11;
                                        break;
                                }

                                if (ColorTempCombo.IsEnabled)
                                {
                                    retVal = vcpAPI.SetColorPreset(item, buf);
                                    await Task.Delay(delayTime);
                                }
                            }

                            // buf still holds the preset code chosen above, so gains follow only
                            // the preset coded 11. For example, ColorTempCombo index 3 or
                            // GamingColorTempCombo index 7 yields 11, and the three RGB gains are
                            // copied after an extra 200 ms wait.
                            if (buf == 11)
                            {
                                await Task.Delay(200);
                                retVal = vcpAPI.SetRedGain(item, (uint)ColorRSlider.Value);
                                await Task.Delay(delayTime);

                                retVal = vcpAPI.SetGreenGain(item, (uint)ColorGSlider.Value);
                                await Task.Delay(delayTime);

                                retVal = vcpAPI.SetBlueGain(item, (uint)ColorBSlider.Value);
                            }

                        }
                    }
                }
                    }));
                    // Reading the WPF sliders and combos needs the dispatcher thread, so each
                    // monitor's write sequence runs inside Invoke; its pauses are awaited and leave
                    // the UI thread free. Wait() holds this worker until the sequence has ended, so
                    // monitors are written one after another, never in parallel.
                    this.Dispatcher.Invoke(action).Wait();
                }
            }
        }

        /// <summary>
        /// Turns mode sync on: rebuilds allModelPtrList from the handles sharing the current
        /// cleaned device name, then starts the copy on a thread-pool worker. The worker is needed
        /// because SyncUserModeSettings blocks on the UI dispatcher and would deadlock if run on
        /// it.
        /// </summary>
        private void ModeSync_Checked(object sender, RoutedEventArgs e)
        {
            isModeSyncEnable = true;
            // The old list is emptied before being replaced by a fresh list holding the looked-up
            // handles.
            allModelPtrList.Clear();

            allModelPtrList = new List<IntPtr>(SyncModeSettingsToTheSameModel(Utils.ExtractAndCleanString(DeviceStatus.DeviceName)));

            // MainStream monitors also tell the main window to switch the EyeCare control on
            // through CallFromPage with true; ModeSync_Unchecked sends false.
            if (DeviceStatus.Series == ProductLine.MainStream)
            {
                mainWindow.CallFromPage(MainWindow.ControlBehavior.GameVisual, MainWindow.ControlBehavior.EyeCare, 0, 0, "", "", true);
            }

            // Even a list holding only the current monitor queues the worker; SyncUserModeSettings
            // then skips that handle and writes nothing.
            if (allModelPtrList.Count > 0)
            {
                Log.Information("[DisplayWidgetCenter::ModeSync_Checked] Sync ModeSettings to Others");
                ThreadPool.QueueUserWorkItem(new WaitCallback((state) =>
                {
                    SyncUserModeSettings();
                }));
            }
            // Counts a monthly "Mode Sync" "ON" event through AppEventManager whether or not any
            // monitor was synced.
            AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "Mode Sync", "ON", "", 1);
        }

        private void ModeSync_Unchecked(object sender, RoutedEventArgs e)
        {
            isModeSyncEnable = false;
            // A new empty list is assigned rather than clearing the old one. A sync worker still
            // enumerating the old list keeps its own reference to it.
            allModelPtrList = new List<IntPtr>();
            if (DeviceStatus.Series == ProductLine.MainStream)
            {
                mainWindow.CallFromPage(MainWindow.ControlBehavior.GameVisual, MainWindow.ControlBehavior.EyeCare, 0, 0, "", "", false);
            }

            AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "Mode Sync", "OFF", "", 1);
        }

        /// <summary>
        /// Does nothing until StartAutoPivotForCurrentPortableDevice has created
        /// autoRotationManager; afterwards it forwards the start or stop request.
        /// </summary>
        public void SetAutoPivotStatus(bool isEnable)
        {
            if (autoRotationManager == null)
            {
                return;
            }
            autoRotationManager.SetAutoPivotStartStop(isEnable);
        }

        /// <summary>
        /// Finds this monitor's entry in PresentMonitor.RotateList, hands the matching screen and
        /// device data to the rotation manager, and starts auto-pivot.
        /// </summary>
        private void StartAutoPivotForCurrentPortableDevice()
        {
            // A negative SelectDevice returns before any lookup or manager creation.
            if (mainWindow.SelectDevice < 0)
            {
                return;
            }

            // Stays 0 when no RotateList entry matches. For example, a device whose name or serial
            // is absent from the list uses Screen.AllScreens[0].
            int curDevIndexForMonitorInfo = 0;
            if (DeviceStatus.DeviceName != null)
            {
                foreach (var item in MainWindow.PresentMonitor.RotateList)
                {
                    // A match needs the friendly name equal to DeviceStatus.DeviceName, a
                    // non-empty name, and the entry's SeriesNumber equal to
                    // PresentMonitor.serialnumber.
                    if ((DeviceStatus.DeviceName == item.DeviceFriendName) && item.DeviceFriendName != "" && MainWindow.PresentMonitor.serialnumber == item.SeriesNumber)
                    {
                        curDevIndexForMonitorInfo = item.DeviceIndex;
                        break;
                    }
                }
            }

            // The index must fall inside Screen.AllScreens before it is used to pick a screen;
            // otherwise auto-pivot is not started.
            if (curDevIndexForMonitorInfo >= 0 && curDevIndexForMonitorInfo < Screen.AllScreens.Length)
            {
                // The manager and its pivot procedure are created once. Later calls only refresh
                // its device parameters before starting it again.
                if (autoRotationManager == null)
                {
                    autoRotationManager = new AutoRotationManager();
                    autoRotationManager.SetAutoPivotProcedure();
                }
                autoRotationManager.SyncDeviceParameters(MainWindow.PresentMonitor.ptr, DeviceStatus.DeviceName, MainWindow.PresentMonitor.serialnumber, Screen.AllScreens, Screen.AllScreens[curDevIndexForMonitorInfo], MainWindow.PresentMonitor.RotateList, DisplayManager.IsAllDualDisplayExist);
                SetAutoPivotStatus(true);
            }
        }

        /* Thread - PowerSaving Status */
        private void HDR_PowerMode_CheckStatus_Procedure()
        {
            // Sets the timer to one minute and hooks PowerSaving_CheckStatus to its ticks;
            // SetAllAutoCheckStartStop starts and stops the timer. Each call adds another
            // subscription, so repeated calls would run the check once per subscription on every
            // tick.
            _powerSavingTimer.Interval = TimeSpan.FromMinutes(1);
            _powerSavingTimer.Tick += new EventHandler(PowerSaving_CheckStatus);
        }

        /// <summary>
        /// Starts or stops the power-saving timer and the auto-pivot together. Portable devices
        /// never touch the timer.
        /// </summary>
        public void SetAllAutoCheckStartStop(bool isEnable)
        {
            if (isEnable)
            {
                if (DeviceStatus.Series != ProductLine.Portable)
                {
                    _powerSavingTimer.Start();
                }
                Action action = new Action((() =>
                {
                    // Auto-pivot is switched only while RotationCombo has index 4 selected. The
                    // check runs through Dispatcher.Invoke, so callers on any thread can reach the
                    // combo.
                    if (RotationCombo.SelectedIndex == 4)
                        SetAutoPivotStatus(true);
                }));
                this.Dispatcher.Invoke(action);
            }
            else
            {
                if (DeviceStatus.Series != ProductLine.Portable)
                {
                    _powerSavingTimer.Stop();
                }
                Action action = new Action((() =>
                {
                    if (RotationCombo.SelectedIndex == 4)
                        SetAutoPivotStatus(false);
                }));
                this.Dispatcher.Invoke(action);
            }
        }

        private void PowerSaving_CheckStatus(object sender, EventArgs e)
        {
            try
            {
                // The check runs only while the main window is in the Normal state. A minimized or
                // maximized window skips that tick.
                if (mainWindow.WindowState == WindowState.Normal)
                {
                    // The VCP read is moved to a thread-pool thread instead of running inside the
                    // tick handler.
                    ThreadPool.QueueUserWorkItem(new WaitCallback((state) =>
                    {
                        /*only check PowerSaving cause HDR is being check by OnWindowsHDRChanged event*/
                        CheckPowerSavingOnly();
                    }));
                }
            }
            catch
            { }
        }

        private void OnWindowsHDRChanged(object sender, EventArgs e)
        {
            // Windows HDR changes are ignored unless DisplayVariables.IsHDRNative is set.
            if (!DisplayVariables.IsHDRNative)
            {
                return;
            }

            ThreadPool.QueueUserWorkItem(new WaitCallback((state) =>
            {
                // Exceptions from the HDR and power-saving check are logged here, because nothing
                // else observes a thread-pool callback.
                try
                {
                    CheckHDRPowerSavingStatus();
                }
                catch (System.Exception ex)
                {
                    Log.Error("[DisplayWidgetCenter::OnWindowsHDRChanged] " + ex.ToString());
                }
            }));
        }

        /// <summary>
        /// Reads the monitor's power-saving state and applies it only when it differs from the
        /// cached flag. For example, cmd equal to PowerSaving.On while IsPowerSavingMode is false
        /// sets the flag to true and calls CheckPowerSaving(true).
        /// </summary>
        private void CheckPowerSavingOnly()
        {
            // The loading-indicator visibilities are read on the dispatcher thread. The VCP read
            // happens only when all three indicators are hidden, so nothing is polled while a
            // loading overlay is shown.
            if (this.Dispatcher.Invoke(() => Loading.Visibility == Visibility.Hidden && STDLoading.Visibility == Visibility.Hidden && ProArtLoading.Visibility == Visibility.Hidden))
            {
                uint cmd = 0;
                uint maxValue = 0;
                var success = vcpAPI.GetPowerSaving(hMonitor, ref cmd, ref maxValue, DisplayVariables.IsNewVCP);
                bool check = (cmd == (uint)PowerSaving.On);
                if (check != DisplayVariables.IsPowerSavingMode)
                {
                    DisplayVariables.IsPowerSavingMode = check;
                    CheckPowerSaving(DisplayVariables.IsPowerSavingMode);
                }
            }
        }

        /// <summary>
        /// Returns false at once when HDR is not native. Otherwise it takes the Windows HDR state
        /// for this device name from getHDRInfo.
        /// </summary>
        private bool GetSystemHDRStatus()
        {
            bool isNativeHDR = false;
            if (DisplayVariables.IsHDRNative)
            {
                isNativeHDR = getHDRInfo.CheckDeviceHDRStatus(DeviceStatus.DeviceName);
            }
            else
            {
                return isNativeHDR;
            }

            if (isNativeHDR == true)
            {
                // For series other than ProArt, a Windows report of HDR on is overridden to false
                // when GetAdvanceHDRMode returns 0. ProArt monitors keep the Windows result
                // unchanged.
                if (DeviceStatus.Series != ProductLine.ProArt)
                {
                    if (GetAdvanceHDRMode() == 0)
                    {
                        isNativeHDR = false;
                        Log.Information("[DisplayWidgetCenter::CheckHDRPowerStatus] Windows HDR API is Wrong !!");
                    }
                }
            }
            return isNativeHDR;
        }
    }
}
