/*
 * Copies the page's current picture settings to other monitors of the same model, and runs a
 * periodic HDR and power-saving status check. ModeSync_Checked collects the handles for the
 * current model into allModelPtrList and queues SyncUserModeSettings on the thread pool. That
 * worker sets each other monitor's display mode, then writes values read from this page's sliders
 * and combos through vcpAPI, one monitor at a time on the UI thread. isModeSyncEnable and
 * allModelPtrList are the state shared between the check-box handlers and that worker. For
 * polling, HDR_PowerMode_CheckStatus_Procedure attaches the tick handler and
 * SetAllAutoCheckStartStop starts or stops StatusTimer; each tick queues
 * CheckHDRPowerSavingStatus, and GetSystemHDRStatus combines the native HDR query with the
 * advanced HDR mode.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Newtonsoft.Json;
using Microsoft.Win32;
using Serilog;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// GameVisualPage.xaml 的互動邏輯
    /// </summary>
    public partial class GameVisualPage : BasePage
    {
        /// <summary>
        /// Returns the handle list that DeviceInfo holds for the given model name, logging the name
        /// and each handle; it writes nothing to any monitor. ModeSync_Checked copies the result
        /// into allModelPtrList, and the sync loop skips hMonitor if it appears there.
        /// </summary>
        private IList<IntPtr> SyncModeSettingsToTheSameModel(string modelName)
        {
            IList<IntPtr> allPtrs = DeviceInfo.GetIntPtrsByModelName(modelName);

            Log.Information($"[DisplayWidgetCenter::SyncModeSettingsToTheSameModel] modelName: {modelName}");

            foreach (IntPtr intPtr in allPtrs)
            {
                Log.Information($"[DisplayWidgetCenter::SyncModeSettingsToTheSameModel] Ptr: {intPtr.ToString()}");
            }
            return allPtrs;
        }

        /// <summary>
        /// Returns true only when the handle map has an entry whose key equals modelName exactly
        /// (string ==, so case-sensitive) and that entry holds at least two handles, so there is
        /// another monitor to sync to. An empty map, no matching key, or a match with one handle
        /// all give false. E.g. an entry "A" with [h1] gives false; "A" with [h1, h2] gives true.
        /// Every key visited is logged until a qualifying match returns.
        /// </summary>
        private bool CheckModeSyncSupportStatus(string modelName)
        {
            bool isEnable = false;

            // An empty map returns false at once, skipping the loop and its per-key logging.
            if (DeviceInfo.ModelNameToMonitorHandles.Count == 0)
                return isEnable;
            foreach (KeyValuePair<string, List<IntPtr>> kvp in DeviceInfo.ModelNameToMonitorHandles)
            {
                Log.Information($"[DisplayWidgetCenter::IsSupportModeSync] ModelName: {kvp.Key}");
                if (kvp.Key == modelName)
                {
                    // A matching key with a single handle does not return; the scan goes on, and
                    // the result stays false unless another entry qualifies.
                    if (kvp.Value.Count > 1)
                        return true;
                }
            }
            return isEnable;
        }

        /// <summary>
        /// Runs on a thread-pool thread (queued by ModeSync_Checked). Each target monitor's writes
        /// are marshalled to the UI thread with Dispatcher.Invoke because they read WPF slider and
        /// combo values. The pauses between them are awaited, so they leave the UI thread free.
        /// </summary>
        private void SyncUserModeSettings()
        {
            // The flag is read only here, at the start. Unchecking Mode Sync mid-run clears the
            // flag and the list, but does not stop a loop that is already iterating its own
            // snapshot.
            if (!isModeSyncEnable || allModelPtrList.Count == 0)
                return;

            // data and success are declared once and captured by every per-monitor lambda. data
            // carries each mapped value from its switch to the write that uses it. Sharing them
            // works because each monitor's lambda ends before the next one starts.
            uint data = 0;
            bool success = false;
            // This is the pause between consecutive VCP writes to the same monitor. With n writes,
            // each monitor's sequence takes roughly 1000 + n × 200 ms.
            int delayTime = 200;

            // ToList() iterates a copy. ModeSync_Checked can then replace allModelPtrList, or
            // ModeSync_Unchecked clear it, on the UI thread without causing a collection-modified
            // exception here.
            foreach (IntPtr monitor in allModelPtrList.ToList())
            {
                // The page's own monitor already has these settings; only the other monitors of
                // the model are written.
                if (monitor == hMonitor)
                {
                    continue;
                }

                // Slider and combo values are read from the controls at the moment each write
                // runs, not captured up front. A control the user changes while the sync is
                // running sends its newer value to the writes that follow.
                Func<Task> action = async () =>
                {
                    // The display mode is set first, followed by a 1000 ms pause, longer than the
                    // one between later writes. Only then are the individual adjustments below
                    // written on top of it.
                    success = vcpAPI.SetDisplayMode(monitor, CurrentSettings.PresentMode, DeviceStatus.Series, DisplayVariables.IsSRGBCalibration);
                    await Task.Delay(1000);

                    if (DeviceStatus.Series == ProductLine.ProArt)
                    {
                        // modeIndex is the mode number, whether PresentMode holds it in its high
                        // byte or as a plain value. E.g. 0x1203 is at least 0x100, so (0x1203 &
                        // 0xFF00) >> 8 gives 0x12; 0x0F stays 0x0F.
                        uint modeIndex = 0;
                        if (CurrentSettings.PresentMode >= 0x100)
                            modeIndex = (CurrentSettings.PresentMode & 0xFF00) >> 8;
                        else
                            modeIndex = CurrentSettings.PresentMode;
                        // Mode numbers 0xF through 0x14 take a short list of writes with no
                        // IsEnabled checks: sharpness, R/G/B gains, input range, black-level
                        // signal and backlight. Every other ProArt mode takes the longer,
                        // IsEnabled-gated list in the else branch.
                        if (modeIndex == 0xf || modeIndex == 0x10 || modeIndex == 0x11 ||
                            modeIndex == 0x12 || modeIndex == 0x13 || modeIndex == 0x14)
                        {
                            success = vcpAPI.SetSharpness(monitor, (uint)ProArtSharpnessSlider.Value);
                            await Task.Delay(delayTime);
                            success = vcpAPI.SetRed(monitor, (uint)ProArtColorRSlider.Value);
                            await Task.Delay(delayTime);
                            success = vcpAPI.SetGreen(monitor, (uint)ProArtColorGSlider.Value);
                            await Task.Delay(delayTime);
                            success = vcpAPI.SetBlue(monitor, (uint)ProArtColorBSlider.Value);
                            await Task.Delay(delayTime);
                            // Input range is sent from the combo as in the full set below: index 0
                            // to 4 as the value itself, any other index as 0.
                            data = (ProArtInputRangeCombo.SelectedIndex >= 0 && ProArtInputRangeCombo.SelectedIndex <= 4) ? (uint)ProArtInputRangeCombo.SelectedIndex : 0;
                            success = vcpAPI.SetProArtInputRange(monitor, data);
                            await Task.Delay(delayTime);
                            success = vcpAPI.SetBlackLevelSignal(monitor, (uint)ProArtSignalSlider.Value);

                            // Backlight index 1 sends 0. Index 0 and any other index, including -1
                            // when nothing is selected, send 1.
                            switch (ProArtBacklightCombo.SelectedIndex)
                            {
                                case 0:
                                    data = 0x1;
                                    break;
                                case 1:
                                    data = 0x0;
                                    break;
                                default:
                                    data = 0x1;
                                    break;
                            }
                            success = vcpAPI.SetBacklight(monitor, data);
                        }
                        else
                        {
                            // A blue-light value of 0 is never written, even when the slider is
                            // enabled.
                            if ((uint)ProArtBlueFilterSlider.Value != 0 && ProArtBlueFilterSlider.IsEnabled)
                            {
                                success = vcpAPI.SetBlueLightFilter(monitor, (uint)ProArtBlueFilterSlider.Value);
                                await Task.Delay(delayTime);
                            }
                            if (ProArtSharpnessSlider.IsEnabled)
                            {
                                success = vcpAPI.SetSharpness(monitor, (uint)ProArtSharpnessSlider.Value);
                                await Task.Delay(delayTime);
                            }
                            if (ProArtODSlider.IsEnabled)
                            {
                                success = vcpAPI.SetOD(monitor, (uint)ProArtODSlider.Value);
                                await Task.Delay(delayTime);
                            }
                            // Input range indices 0 to 4 map to the same number, and anything
                            // else, including -1, sends 0. The value is computed even when the
                            // combo is disabled, but sent only when it is enabled.
                            switch (ProArtInputRangeCombo.SelectedIndex)
                            {
                                case 0:
                                    data = 0;
                                    break;
                                case 1:
                                    data = 1;
                                    break;
                                case 2:
                                    data = 2;
                                    break;
                                case 3:
                                    data = 3;
                                    break;
                                case 4:
                                    data = 4;
                                    break;
                                default:
                                    data = 0;
                                    break;
                            }
                            if (ProArtInputRangeCombo.IsEnabled)
                            {
                                success = vcpAPI.SetProArtInputRange(monitor, data);
                                await Task.Delay(delayTime);
                            }
                            // Brightness is the one value in this list written with no IsEnabled
                            // check.
                            success = vcpAPI.SetBrightness(monitor, (uint)ProArtBrightnessSlider.Value);
                            await Task.Delay(delayTime);
                            if (ProArtContrastSlider.IsEnabled)
                            {
                                success = vcpAPI.SetContrast(monitor, (uint)ProArtContrastSlider.Value);
                                await Task.Delay(delayTime);
                            }
                            if (ProArtSaturationSlider.IsEnabled)
                            {
                                success = vcpAPI.SetSaturation(monitor, (uint)ProArtSaturationSlider.Value);
                                await Task.Delay(delayTime);
                            }
                            if (ProArtHueSlider.IsEnabled)
                            {
                                success = vcpAPI.SetHue(monitor, (uint)ProArtHueSlider.Value);
                                await Task.Delay(delayTime);
                            }
                            // Color temperature indices map to preset codes that are not in order:
                            // 0→4, 1→14, 2→5, 3→6, 4→8, 5→15, 6→17, and any other index sends 2.
                            switch (ProArtColorTempCombo.SelectedIndex)
                            {
                                case 0:
                                    data = 4;
                                    break;
                                case 1:
                                    data = 14;
                                    break;
                                case 2:
                                    data = 5;
                                    break;
                                case 3:
                                    data = 6;
                                    break;
                                case 4:
                                    data = 8;
                                    break;
                                case 5:
                                    data = 15;
                                    break;
                                case 6:
                                    data = 17;
                                    break;
                                default:
                                    data = 2;
                                    break;
                            }
                            if (ProArtColorTempCombo.IsEnabled)
                            {
                                success = vcpAPI.SetColorPreset(monitor, data);
                                await Task.Delay(delayTime);
                            }
                            // Gamma is sent as one byte shifted into the high byte of the value.
                            // E.g. index 2 gives 0x78 << 8 = 0x7800, and an unlisted index falls
                            // back to the same 0x7800.
                            switch (ProArtGammaCombo.SelectedIndex)
                            {
                                case 0:
                                    data = (0x50u << 8);
                                    break;
                                case 1:
                                    data = (0x64u << 8);
                                    break;
                                case 2:
                                    data = (0x78u << 8);
                                    break;
                                case 3:
                                    data = (0x8Cu << 8);
                                    break;
                                case 4:
                                    data = (0xA0u << 8);
                                    break;
                                default:
                                    data = (0x78u << 8);
                                    break;
                            }
                            if (ProArtGammaCombo.IsEnabled)
                            {
                                success = vcpAPI.SetGamma(monitor, data);
                                await Task.Delay(delayTime);
                            }
                            if (ProArtColorRSlider.IsEnabled)
                            {
                                success = vcpAPI.SetRed(monitor, (uint)ProArtColorRSlider.Value);
                                await Task.Delay(delayTime);
                            }
                            if (ProArtColorGSlider.IsEnabled)
                            {
                                success = vcpAPI.SetGreen(monitor, (uint)ProArtColorGSlider.Value);
                                await Task.Delay(delayTime);
                            }
                            if (ProArtColorBSlider.IsEnabled)
                            {
                                success = vcpAPI.SetBlue(monitor, (uint)ProArtColorBSlider.Value);
                                await Task.Delay(delayTime);
                            }
                            if (ProArtOffsetRSlider.IsEnabled)
                            {
                                success = vcpAPI.SetBlackLevelRed(monitor, (uint)ProArtOffsetRSlider.Value);
                                await Task.Delay(delayTime);
                            }
                            if (ProArtOffsetGSlider.IsEnabled)
                            {
                                success = vcpAPI.SetBlackLevelGreen(monitor, (uint)ProArtOffsetGSlider.Value);
                                await Task.Delay(delayTime);
                            }
                            if (ProArtOffsetBSlider.IsEnabled)
                            {
                                success = vcpAPI.SetBlackLevelBlue(monitor, (uint)ProArtOffsetBSlider.Value);
                                await Task.Delay(delayTime);
                            }
                            if (ProArtSignalSlider.IsEnabled)
                            {
                                success = vcpAPI.SetBlackLevelSignal(monitor, (uint)ProArtSignalSlider.Value);
                                await Task.Delay(delayTime);
                            }

                            // Same backlight mapping as the short list: index 1 sends 0 and any
                            // other sends 1. Here it is sent only when the combo is enabled, and
                            // it is the last write for this monitor.
                            switch (ProArtBacklightCombo.SelectedIndex)
                            {
                                case 0:
                                    data = 0x1;
                                    break;
                                case 1:
                                    data = 0x0;
                                    break;
                                default:
                                    data = 0x1;
                                    break;
                            }
                            if (ProArtBacklightCombo.IsEnabled)
                                success = vcpAPI.SetBacklight(monitor, data);
                        }
                    }
                    else
                    {
                        // MainStream HDR true & PowerSaving false
                        if (DisplayVariables.IsEnableHDR && !DisplayVariables.IsPowerSavingMode)
                        {
                            // do nothing
                            // this is intentional
                        }
                        // MainStream HDR false & PowerSaving true
                        else if (!DisplayVariables.IsEnableHDR && DisplayVariables.IsPowerSavingMode)
                        {
                            // only apply brightness and contrast slider for PowerSaving
                            success = vcpAPI.SetBrightness(monitor, (uint)BrightnessSlider.Value);
                            await Task.Delay(delayTime);
                            success = vcpAPI.SetContrast(monitor, (uint)ContrastSlider.Value);
                        }
                        // all other cases
                        else
                        {
                            // This full list also runs when HDR and power saving are both on,
                            // because only the two mixed combinations are singled out above.
                            if ((uint)BlueFilterSlider.Value != 0 && BlueFilterSlider.IsEnabled)
                            {
                                success = vcpAPI.SetBlueLightFilter(monitor, (uint)BlueFilterSlider.Value);
                                await Task.Delay(delayTime);
                            }
                            // Brightness is always written here, while the other sliders and
                            // combos in this list are gated by IsEnabled.
                            success = vcpAPI.SetBrightness(monitor, (uint)BrightnessSlider.Value);
                            await Task.Delay(delayTime);
                            if (ContrastSlider.IsEnabled)
                            {
                                success = vcpAPI.SetContrast(monitor, (uint)ContrastSlider.Value);
                                await Task.Delay(delayTime);
                            }
                            if (ODSlider.IsEnabled)
                            {
                                success = vcpAPI.SetOD(monitor, (uint)ODSlider.Value);
                                await Task.Delay(delayTime);
                            }
                            // Shadow boost indices 0 to 3 send the same number, and any other
                            // index sends 0.
                            switch (ShadowBoostCombo.SelectedIndex)
                            {
                                case 0:
                                    data = 0;
                                    break;
                                case 1:
                                    data = 1;
                                    break;
                                case 2:
                                    data = 2;
                                    break;
                                case 3:
                                    data = 3;
                                    break;
                                default:
                                    data = 0;
                                    break;
                            }
                            if (ShadowBoostCombo.IsEnabled)
                            {
                                success = vcpAPI.SetShadowBoost(monitor, data);
                                await Task.Delay(delayTime);
                            }
                            if (SaturationSlider.IsEnabled)
                            {
                                success = vcpAPI.SetSaturation(monitor, (uint)SaturationSlider.Value);
                                await Task.Delay(delayTime);
                            }
                            if (HueSlider.IsEnabled)
                            {
                                success = vcpAPI.SetHue(monitor, (uint)HueSlider.Value);
                                await Task.Delay(delayTime);
                            }
                            if (ASCRCB_STD.IsEnabled)
                            {
                                // The ASCR on/off state comes from CurrentSettings.ASCR rather
                                // than from the control, sent as 1 or 0. DisplayVariables.IsNewVCP
                                // is passed through to SetASCR.
                                if (CurrentSettings.ASCR)
                                    success = vcpAPI.SetASCR(monitor, 1, DisplayVariables.IsNewVCP);
                                else
                                    success = vcpAPI.SetASCR(monitor, 0, DisplayVariables.IsNewVCP);
                                await Task.Delay(delayTime);
                            }
                            // The preset table depends on the series and, for MainStream, on
                            // whether the upper-cased device name contains "VG". Those models and
                            // all non-MainStream series use ColorTempCombo with 0→8, 1→6, 2→5,
                            // 3→11. Other MainStream models use GamingColorTempCombo with indices
                            // 0 to 7 mapped to 3, 4, 5, 6, 7, 8, 9, 11.
                            if (DeviceStatus.Series == ProductLine.MainStream)
                            {
                                if (DeviceStatus.DeviceName.ToUpper().Contains("VG"))
                                {
                                    switch (ColorTempCombo.SelectedIndex)
                                    {
                                        case 0:
                                            data = 8;
                                            break;
                                        case 1:
                                            data = 6;
                                            break;
                                        case 2:
                                            data = 5;
                                            break;
                                        case 3:
                                            data = 11;
                                            break;
                                        default:
                                            data = 6;
                                            break;
                                    }
                                    if (ColorTempCombo.IsEnabled)
                                    {
                                        success = vcpAPI.SetColorPreset(monitor, data);
                                        await Task.Delay(delayTime);
                                    }
                                }
                                else
                                {
                                    switch (GamingColorTempCombo.SelectedIndex)
                                    {
                                        case 0:
                                            data = 3;
                                            break;
                                        case 1:
                                            data = 4;
                                            break;
                                        case 2:
                                            data = 5;
                                            break;
                                        case 3:
                                            data = 6;
                                            break;
                                        case 4:
                                            data = 7;
                                            break;
                                        case 5:
                                            data = 8;
                                            break;
                                        case 6:
                                            data = 9;
                                            break;
                                        case 7:
                                            data = 11;
                                            break;
                                        default:
                                            break;
                                    };
                                    if (GamingColorTempCombo.IsEnabled)
                                    {
                                        success = vcpAPI.SetColorPreset(monitor, data);
                                        await Task.Delay(delayTime);
                                    }
                                }
                            }
                            else
                            {
                                switch (ColorTempCombo.SelectedIndex)
                                {
                                    case 0:
                                        data = 8;
                                        break;
                                    case 1:
                                        data = 6;
                                        break;
                                    case 2:
                                        data = 5;
                                        break;
                                    case 3:
                                        data = 11;
                                        break;
                                }

                                if (ColorTempCombo.IsEnabled)
                                {
                                    success = vcpAPI.SetColorPreset(monitor, data);
                                    await Task.Delay(delayTime);
                                }
                            }

                            // Preset value 11 (ColorTempCombo index 3, or GamingColorTempCombo
                            // index 7) is followed by the three R/G/B gain writes, with an extra
                            // pause added to the one after the preset. The check tests the mapped
                            // value, whether or not the preset write itself was sent.
                            if (data == 11)
                            {
                                await Task.Delay(delayTime);
                                success = vcpAPI.SetRed(monitor, (uint)ColorRSlider.Value);
                                await Task.Delay(delayTime);
                                success = vcpAPI.SetGreen(monitor, (uint)ColorGSlider.Value);
                                await Task.Delay(delayTime);
                                success = vcpAPI.SetBlue(monitor, (uint)ColorBSlider.Value);
                            }
                        }
                    }
                };
                // Wait() holds this worker until one monitor's full write sequence has ended
                // before starting the next monitor. Monitors are therefore updated one
                // after another, never in parallel.
                Dispatcher.Invoke(action).Wait();
            }
        }

        /// <summary>
        /// Enabling Mode Sync rebuilds the handle list for the current model and, on MainStream,
        /// notifies the main window with true; ModeSync_Unchecked sends false. The replay is queued
        /// on the thread pool because SyncUserModeSettings blocks on Wait(). On the UI thread,
        /// Dispatcher.Invoke would run the lambda inline, and Wait() would then hold the very
        /// thread its awaited continuations must resume on, so the sync would never finish.
        /// </summary>
        private void ModeSync_Checked(object sender, RoutedEventArgs e)
        {
            isModeSyncEnable = true;
            // Clear empties the previous list object before it is replaced. A sync already running
            // iterates its own ToList copy and is unaffected.
            allModelPtrList.Clear();

            // The model key is the device name passed through Utils.ExtractAndCleanString. The new
            // List copies the returned handles, so this page's list is separate from the
            // collection DeviceInfo returned.
            allModelPtrList = new List<IntPtr>(
                SyncModeSettingsToTheSameModel(Utils.ExtractAndCleanString(DeviceStatus.DeviceName)));
            
            if(DeviceStatus.Series == ProductLine.MainStream)
            {
                mainWindow.CallFromPage(MainWindow.ControlBehavior.GameVisual, MainWindow.ControlBehavior.EyeCare, 0, 0, "", "", true);
            }                

            // The count may include hMonitor itself. If that is the only entry, the queued work
            // skips it and writes nothing.
            if (allModelPtrList.Count > 0)
            {
                Log.Information("[DisplayWidgetCenter::ModeSync_Checked] Sync ModeSettings to Others");
                ThreadPool.QueueUserWorkItem(state => SyncUserModeSettings());
            }

            // A monthly usage count is sent each time the box is checked, whether or not any sync
            // work was queued.
            appEvent.SendCountEvent(DateType.Month,
                                    CloudEventName.CloudEventSeries,
                                    CloudEventName.CloudEventModelName,
                                    "Mode Sync", "ON", "", 1);
        }

        /// <summary>
        /// Turning Mode Sync off clears the flag and the list, so later calls to
        /// SyncUserModeSettings return at once. The usage event then records OFF.
        /// </summary>
        private void ModeSync_Unchecked(object sender, RoutedEventArgs e)
        {
            isModeSyncEnable = false;
            allModelPtrList.Clear();

            if (DeviceStatus.Series == ProductLine.MainStream)
            {
                mainWindow.CallFromPage(MainWindow.ControlBehavior.GameVisual, MainWindow.ControlBehavior.EyeCare, 0, 0, "", "", false);
            }

            appEvent.SendCountEvent(DateType.Month,
                                    CloudEventName.CloudEventSeries,
                                    CloudEventName.CloudEventModelName,
                                    "Mode Sync", "OFF", "", 1);
        }

        public void SetAutoPivotStatus(bool isEnable)
        {
            // Without an auto-rotation manager the request is silently ignored.
            if (autoRotationManager == null)
                return;
            autoRotationManager.SetAutoPivotStartStop(isEnable);
        }

        /// <summary>
        /// Sets a 5-second interval and subscribes HDR_PowerMode_CheckStatus to StatusTimer's
        /// ticks, but does not start the timer; SetAllAutoCheckStartStop does that. Each call adds
        /// another subscription, so calling it twice runs the check twice per tick.
        /// </summary>
        private void HDR_PowerMode_CheckStatus_Procedure()
        {
            StatusTimer.Interval = TimeSpan.FromSeconds(5);
            StatusTimer.Tick += new EventHandler(HDR_PowerMode_CheckStatus);
        }

        /// <summary>
        /// Starts or stops the HDR/power-saving polling timer and, when RotationCombo has index 4
        /// selected, the auto pivot as well. Portable series never start or stop the timer. The
        /// combo is read inside Dispatcher.Invoke, which runs the lambda on the UI thread and waits
        /// for it, so callers on any thread can use this method.
        /// </summary>
        public void SetAllAutoCheckStartStop(bool isEnable)
        {
            if (isEnable)
            {
                if (DeviceStatus.Series != ProductLine.Portable)
                    StatusTimer.Start();
                Action action = () =>
                {
                    if (RotationCombo.SelectedIndex == 4)
                    {
                        SetAutoPivotStatus(true);
                    }
                };
                Dispatcher.Invoke(action);
            }
            else
            {
                if (DeviceStatus.Series != ProductLine.Portable)
                    StatusTimer.Stop();
                Action action = () =>
                {
                    if (RotationCombo.SelectedIndex == 4)
                    {
                        SetAutoPivotStatus(false);
                    }
                };
                Dispatcher.Invoke(action);
            }
        }

        /// <summary>
        /// Each tick queues CheckHDRPowerSavingStatus on the thread pool only while the main window
        /// is in the Normal state and auto HDR sync is on. A minimized or maximized window skips
        /// the check for that tick.
        /// </summary>
        private void HDR_PowerMode_CheckStatus(object sender, EventArgs e)
        {
            // The empty catch covers only reading the window state and queuing the work.
            // Exceptions thrown inside the queued check run on another thread and are not caught
            // here.
            try
            {
                if (mainWindow.WindowState == WindowState.Normal)
                {
                    if (DisplayVariables.IsAutoSyncHDR)
                    {
                        ThreadPool.QueueUserWorkItem(state => CheckHDRPowerSavingStatus());
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns false without any query when native HDR is not flagged. Otherwise it asks
        /// getHDRInfo for the device's HDR state; for series other than ProArt, a true answer
        /// becomes false when GetAdvanceHDRMode() returns 0. E.g. native on, MainStream, API true,
        /// advanced mode 0 gives false; the same inputs on ProArt give true.
        /// </summary>
        private bool GetSystemHDRStatus()
        {
            bool status = false;

            if (DisplayVariables.IsHDRNative)
                status = getHDRInfo.CheckDeviceHDRStatus(DeviceStatus.DeviceName);
            else
                return status;
            // Special Case
            if (status && (DeviceStatus.Series != ProductLine.ProArt) && (GetAdvanceHDRMode() == 0))
            {
                status = false;
                Log.Information("[DisplayWidgetCenter::CheckHDRPowerStatus] Windows HDR API is Wrong !!");
            }
            return status;
        }
    }
}
