/*
 * Translates user edits on the page's sliders, radio buttons and combo boxes into monitor commands
 * through vcpAPI. Slider ValueChanged handlers write to the current monitor, hMonitor, while the
 * user drags, but only after shared guards pass: InitialFlag, power-saving or HDR state, and
 * isByPassCommand. Each accepted write then marks UserVariables.UIsSettingsChanged. The matching
 * PreviewMouseUp handlers run once on release and, when isModeSyncEnable is set, push the final
 * slider value to the other handles in allModelPtrList on thread pool tasks through
 * SetModeSyncVCP. Combo handlers map the selected index to a command value and send it either to
 * all synced handles or only to hMonitor. Blue light filter, sharpness and signal releases also
 * call CheckBLFInteractiveBehavior, which reads the filter back and unlocks or locks the controls
 * that depend on it.
 */
#pragma warning disable 1591
using System;
using System.Linq;
using System.Windows;
using Serilog;
using System.Threading;
using System.Threading.Tasks;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// GameVisualPage.xaml 的互動邏輯
    /// </summary>
    public partial class GameVisualPage : BasePage
    {
        #region User Settings

        // HUE
        private void Hue_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Runs once per release, so synced monitors get only the final slider position rather
            // than every drag step. Nothing is sent unless mode sync is on and the handle list is
            // non-empty.
            if (isModeSyncEnable == true)
            {
                if (allModelPtrList.Count > 0)
                {
                    uint value = 0;
                    // ProArt pages have their own slider set, so the value comes from
                    // ProArtHueSlider there and from HueSlider otherwise. The cast to uint
                    // truncates the double, e.g. 37.8 becomes 37.
                    if (DeviceStatus.Series == ProductLine.ProArt)
                    {
                        value = (uint)ProArtHueSlider.Value;
                    }
                    else
                    {
                        value = (uint)HueSlider.Value;
                    }

                    foreach (var ptr in allModelPtrList)
                    {
                        // hMonitor is skipped, so only the other handles in the list are written
                        // here.
                        if (ptr != hMonitor)
                        {
                            // Each write runs on its own thread pool task and is not awaited, so
                            // the UI thread does not wait on the monitors. Since C# 5 every
                            // foreach iteration has its own ptr, so each lambda captures a
                            // distinct handle.
                            Task.Run(() => SetModeSyncVCP(ptr, "SetHue", value));
                        }
                    }
                }
            }
        }

        // Response
        private void OD_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // While CurrentSettings.InitialFlag is true, slider moves are neither sent to the
            // monitor nor counted as user changes.
            if (CurrentSettings.InitialFlag == true)
            {
                return;
            }
            // On ProductLine.AIOPC devices in power-saving mode, the change is dropped before any
            // write.
            if (DeviceStatus.Series == ProductLine.AIOPC && DisplayVariables.IsPowerSavingMode == true)
            {
                return;
            }
            // When isByPassCommand is set, the slider can move without issuing a command or
            // raising the dirty flag.
            if (isByPassCommand)
            {
                return;
            }

            // ProArt writes the raw slider value but labels it scaled by 20, e.g. slider 3 sends 3
            // and shows "60".
            if (DeviceStatus.Series == ProductLine.ProArt)
            {
                vcpAPI.SetOD(hMonitor, (uint)ProArtODSlider.Value);
                ProArtODValue.Text = Convert.ToString((int)ProArtODSlider.Value * 20);
            }
            else
            {
                vcpAPI.SetOD(hMonitor, (uint)ODSlider.Value);
                // The non-ProArt label uses the same ×20 scale only when IsNewVCP is false or the
                // series is MainStream. Otherwise it shows the raw value, e.g. slider 3 shows "3".
                if (DisplayVariables.IsNewVCP == false || DeviceStatus.Series == ProductLine.MainStream)
                {
                    ODValue.Text = Convert.ToString((int)ODSlider.Value * 20);
                }
                else
                {
                    ODValue.Text = Convert.ToString((int)ODSlider.Value);
                }
            }
            // Set on each accepted drag step, after the write call. The early returns above leave
            // the flag untouched.
            UserVariables.UIsSettingsChanged = true;
        }
        private void OD_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Same release-time fan-out as hue. The ValueChanged handler above has already written
            // hMonitor, so only the other synced handles receive the final OD value.
            if (isModeSyncEnable == true)
            {
                if (allModelPtrList.Count > 0)
                {
                    uint value = 0;
                    if (DeviceStatus.Series == ProductLine.ProArt)
                    {
                        value = (uint)ProArtODSlider.Value;
                    }
                    else
                    {
                        value = (uint)ODSlider.Value;
                    }
                    foreach (var ptr in allModelPtrList)
                    {
                        if (ptr != hMonitor)
                        {
                            Task.Run(() => SetModeSyncVCP(ptr, "SetOD", value));
                        }
                    }
                }
            }
        }

        // Color
        private void ColorR_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // NotRestoreFlag blocks gain writes as well as InitialFlag. Unlike the response
            // handler, the HDR and power-saving block below applies only to ProductLine.AIOPC.
            if (CurrentSettings.InitialFlag == true || CurrentSettings.NotRestoreFlag == true)
            {
                return;
            }
            if (DeviceStatus.Series == ProductLine.AIOPC)
            {
                if (DisplayVariables.IsEnableHDR == true || DisplayVariables.IsPowerSavingMode == true)
                {
                    return;
                }
            }
            if (isByPassCommand)
            {
                return;
            }

            // The red gain goes only to hMonitor here; other monitors are updated from
            // ColorR_PreviewMouseUp.
            if (DeviceStatus.Series == ProductLine.ProArt)
            {
                vcpAPI.SetRed(hMonitor, (uint)ProArtColorRSlider.Value);
            }
            else
            {
                vcpAPI.SetRed(hMonitor, (uint)ColorRSlider.Value);
            }
            UserVariables.UIsSettingsChanged = true;
        }
        /// <summary>
        /// Sends the released red value to the other synced monitors. The command string matches
        /// the vcpAPI setter that ColorR_ValueChanged calls.
        /// </summary>
        private void ColorR_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (isModeSyncEnable == true)
            {
                if (allModelPtrList.Count > 0)
                {
                    uint value = 0;
                    if (DeviceStatus.Series == ProductLine.ProArt)
                    {
                        value = (uint)ProArtColorRSlider.Value;
                    }
                    else
                    {
                        value = (uint)ColorRSlider.Value;
                    }
                    foreach (var ptr in allModelPtrList)
                    {
                        if (ptr != hMonitor)
                        {
                            Task.Run(() => SetModeSyncVCP(ptr, "SetRed", value));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Green uses the same guards and routing as red, with ColorGSlider or ProArtColorGSlider
        /// and SetGreen.
        /// </summary>
        private void ColorG_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (CurrentSettings.InitialFlag == true || CurrentSettings.NotRestoreFlag == true)
            {
                return;
            }
            if (DeviceStatus.Series == ProductLine.AIOPC)
            {
                if (DisplayVariables.IsEnableHDR == true || DisplayVariables.IsPowerSavingMode == true)
                {
                    return;
                }
            }
            if (isByPassCommand)
            {
                return;
            }

            if (DeviceStatus.Series == ProductLine.ProArt)
            {
                vcpAPI.SetGreen(hMonitor, (uint)ProArtColorGSlider.Value);
            }
            else
            {
                vcpAPI.SetGreen(hMonitor, (uint)ColorGSlider.Value);
            }
            UserVariables.UIsSettingsChanged = true;
        }
        /// <summary>
        /// Release-time sync for green, skipping hMonitor as the red handler does.
        /// </summary>
        private void ColorG_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (isModeSyncEnable == true)
            {
                if (allModelPtrList.Count > 0)
                {
                    uint value = 0;
                    if (DeviceStatus.Series == ProductLine.ProArt)
                    {
                        value = (uint)ProArtColorGSlider.Value;
                    }
                    else
                    {
                        value = (uint)ColorGSlider.Value;
                    }
                    foreach (var ptr in allModelPtrList)
                    {
                        if (ptr != hMonitor)
                        {
                            Task.Run(() => SetModeSyncVCP(ptr, "SetGreen", value));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Blue mirrors red and green, sending SetBlue from ColorBSlider or ProArtColorBSlider.
        /// </summary>
        private void ColorB_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (CurrentSettings.InitialFlag == true || CurrentSettings.NotRestoreFlag == true)
            {
                return;
            }
            if (DeviceStatus.Series == ProductLine.AIOPC)
            {
                if (DisplayVariables.IsEnableHDR == true || DisplayVariables.IsPowerSavingMode == true)
                {
                    return;
                }
            }
            if (isByPassCommand)
            {
                return;
            }

            if (DeviceStatus.Series == ProductLine.ProArt)
            {
                vcpAPI.SetBlue(hMonitor, (uint)ProArtColorBSlider.Value);
            }
            else
            {
                vcpAPI.SetBlue(hMonitor, (uint)ColorBSlider.Value);
            }
            UserVariables.UIsSettingsChanged = true;
        }
        /// <summary>
        /// Release-time sync for blue, skipping hMonitor as the red handler does.
        /// </summary>
        private void ColorB_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (isModeSyncEnable == true)
            {
                if (allModelPtrList.Count > 0)
                {
                    uint value = 0;
                    if (DeviceStatus.Series == ProductLine.ProArt)
                    {
                        value = (uint)ProArtColorBSlider.Value;
                    }
                    else
                    {
                        value = (uint)ColorBSlider.Value;
                    }
                    foreach (var ptr in allModelPtrList)
                    {
                        if (ptr != hMonitor)
                        {
                            Task.Run(() => SetModeSyncVCP(ptr, "SetBlue", value));
                        }
                    }
                }
            }
        }

        // Offset
        private void OffsetR_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The offset handlers read only the ProArt offset sliders, whatever the series. They
            // apply the HDR and power-saving block to every series, not just ProductLine.AIOPC.
            if (CurrentSettings.InitialFlag == true || CurrentSettings.NotRestoreFlag == true)
            {
                return;
            }
            if (DisplayVariables.IsEnableHDR == true || DisplayVariables.IsPowerSavingMode == true)
            {
                return;
            }
            if (isByPassCommand)
            {
                return;
            }

            // The red black level goes only to hMonitor here; the mouse-up handler covers the
            // other monitors.
            vcpAPI.SetBlackLevelRed(hMonitor, (uint)ProArtOffsetRSlider.Value);
            UserVariables.UIsSettingsChanged = true;
        }
        private void OffsetR_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (isModeSyncEnable == true)
            {
                if (allModelPtrList.Count > 0)
                {
                    // There is no series check, so the synced value always comes from
                    // ProArtOffsetRSlider.
                    uint value = (uint)ProArtOffsetRSlider.Value;
                    foreach (var ptr in allModelPtrList)
                    {
                        if (ptr != hMonitor)
                        {
                            Task.Run(() => SetModeSyncVCP(ptr, "SetBlackLevelRed", value));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Green offset uses the same guards as red, sending SetBlackLevelGreen from
        /// ProArtOffsetGSlider.
        /// </summary>
        private void OffsetG_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (CurrentSettings.InitialFlag == true || CurrentSettings.NotRestoreFlag == true)
            {
                return;
            }
            if (DisplayVariables.IsEnableHDR == true || DisplayVariables.IsPowerSavingMode == true)
            {
                return;
            }
            if (isByPassCommand)
            {
                return;
            }

            vcpAPI.SetBlackLevelGreen(hMonitor, (uint)ProArtOffsetGSlider.Value);
            UserVariables.UIsSettingsChanged = true;
        }
        private void OffsetG_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (isModeSyncEnable == true)
            {
                if (allModelPtrList.Count > 0)
                {
                    // As with red, the value is taken from the ProArt slider on every series.
                    uint value = (uint)ProArtOffsetGSlider.Value;
                    foreach (var ptr in allModelPtrList)
                    {
                        if (ptr != hMonitor)
                        {
                            Task.Run(() => SetModeSyncVCP(ptr, "SetBlackLevelGreen", value));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Blue offset uses the same guards as red, sending SetBlackLevelBlue from
        /// ProArtOffsetBSlider.
        /// </summary>
        private void OffsetB_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (CurrentSettings.InitialFlag == true || CurrentSettings.NotRestoreFlag == true)
            {
                return;
            }
            if (DisplayVariables.IsEnableHDR == true || DisplayVariables.IsPowerSavingMode == true)
            {
                return;
            }
            if (isByPassCommand)
            {
                return;
            }

            vcpAPI.SetBlackLevelBlue(hMonitor, (uint)ProArtOffsetBSlider.Value);
            UserVariables.UIsSettingsChanged = true;
        }
        private void OffsetB_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (isModeSyncEnable == true)
            {
                if (allModelPtrList.Count > 0)
                {
                    uint value = (uint)ProArtOffsetBSlider.Value;
                    foreach (var ptr in allModelPtrList)
                    {
                        if (ptr != hMonitor)
                        {
                            Task.Run(() => SetModeSyncVCP(ptr, "SetBlackLevelBlue", value));
                        }
                    }
                }
            }
        }

        // BLF
        private void BlueFilter_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The blue light filter ignores NotRestoreFlag, but HDR or power-saving mode blocks it
            // on every series.
            if (CurrentSettings.InitialFlag == true)
            {
                return;
            }

            if (DisplayVariables.IsEnableHDR == true || DisplayVariables.IsPowerSavingMode == true)
            {
                return;
            }

            if (isByPassCommand)
            {
                return;
            }

            // Unlike the response label, the filter level is shown unscaled, e.g. slider 2 shows
            // "2".
            if (DeviceStatus.Series == ProductLine.ProArt)
            {
                vcpAPI.SetBlueLightFilter(hMonitor, (uint)ProArtBlueFilterSlider.Value);
                ProArtBlueFilterValue.Text = Convert.ToString((int)ProArtBlueFilterSlider.Value);
            }
            else
            {
                vcpAPI.SetBlueLightFilter(hMonitor, (uint)BlueFilterSlider.Value);
                BlueFilterValue.Text = Convert.ToString((int)BlueFilterSlider.Value);
            }
            UserVariables.UIsSettingsChanged = true;
        }
        private void BlueFilter_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The read-back runs synchronously before syncing, so its retries and sleeps finish
            // before the other monitors are written.
            CheckBLFInteractiveBehavior();
            if (isModeSyncEnable == true)
            {
                if (allModelPtrList.Count > 0)
                {
                    uint value = 0;
                    if (DeviceStatus.Series == ProductLine.ProArt)
                    {
                        value = (uint)ProArtBlueFilterSlider.Value;
                    }
                    else
                    {
                        value = (uint)BlueFilterSlider.Value;
                    }
                    foreach (var ptr in allModelPtrList)
                    {
                        if (ptr != hMonitor)
                        {
                            Task.Run(() => SetModeSyncVCP(ptr, "SetBlueLightFilter", value));
                        }
                    }
                }
            }
            
        }
        /// <summary>
        /// Reconciles the monitor's filter level with the slider and locks or unlocks the controls
        /// that depend on it. isBLFMaxValue records whether the filter is at blfMaxValue now.
        /// isBLFSetMax remembers that the max was reached, so a later drop below it reloads
        /// brightness once.
        /// </summary>
        private void CheckBLFInteractiveBehavior()
        {
            uint blfCurrent = 0;
            uint blfMax = 0;
            // Allows up to four reads: the first runs at once, each retry first waits
            // MainWindow.PresentMonitor.Delay_Time, and the loop stops at the first read that
            // returns true. If none succeeds, blfCurrent holds whatever the last call left in it.
            for (int i = 0; i <= 3; i++)
            {
                if (i > 0)
                {
                    System.Threading.Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                }
                if (vcpAPI.GetBlueLightFilter(hMonitor, ref blfCurrent, ref blfMax) == true)
                {
                    break;
                }
            }

            // Slider Drop. EX: to 100
            if (DeviceStatus.Series == ProductLine.ProArt)
            {
                // If the monitor reports a level different from the slider, the slider value is
                // sent again so the monitor follows the UI. For example, a read of 60 with the
                // slider at 100 resends 100.
                if (blfCurrent != (uint)ProArtBlueFilterSlider.Value)
                {
                    vcpAPI.SetBlueLightFilter(hMonitor, (uint)ProArtBlueFilterSlider.Value);
                    Log.Information("[DisplayWidgetCenter::CheckValue_MouseUp] Reset BLF Value: " + blfCurrent.ToString() + " to " + ProArtBlueFilterSlider.Value.ToString());
                }
            }
            else
            {
                // The same check runs against BlueFilterSlider for other series.
                if (blfCurrent != (uint)BlueFilterSlider.Value)
                {
                    vcpAPI.SetBlueLightFilter(hMonitor, (uint)BlueFilterSlider.Value);
                    Log.Information("[DisplayWidgetCenter::CheckValue_MouseUp] Reset BLF Value: " + blfCurrent.ToString() + " to " + BlueFilterSlider.Value.ToString());
                }
            }

            // Touch Max Value
            if (blfCurrent == blfMaxValue)
            {
                // The comparison uses the level read from the monitor, not a value resent above,
                // and compares it with the blfMaxValue field rather than the blfMax returned by
                // the read. At the max, brightness and color temperature are reloaded and the
                // brightness group is disabled.
                isBLFMaxValue = true;
                LoadBrightness();
                LoadColorTemp();
                SetBrightnessGroup(false);
                isBLFSetMax = true;
            }
            else
            {
                // Below the max, the brightness group is re-enabled on every call. The reload
                // inside runs only on the first call after the max was left.
                isBLFMaxValue = false;
                SetBrightnessGroup(true);

                // Start at 100, back to below value.
                if (isBLFSetMax == true)
                {
                    LoadBrightness();
                    isBLFSetMax = false;
                }
            }

            // RGB Slider
            if (DisplayVariables.IsColorTempUser == true || DeviceStatus.Series == ProductLine.ProArt)
            {
                // The blue gain is reloaded only when the RGB sliders are active, that is, with
                // user color temperature or on any ProArt device.
                LoadBlue();
            }
        }


        // Pro Art
        private void Sharpness_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (CurrentSettings.InitialFlag == true)
            {
                return;
            }
            if (isByPassCommand)
            {
                return;
            }
            // Sharpness has only a ProArt slider. It sends the raw value and labels it ×10, e.g.
            // slider 4 shows "40".
            vcpAPI.SetSharpness(hMonitor, (uint)ProArtSharpnessSlider.Value);
            ProArtSharpnessValue.Text = Convert.ToString((int)ProArtSharpnessSlider.Value * 10);
            UserVariables.UIsSettingsChanged = true;
        }
        private void Sharpness_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A sharpness release also rechecks the blue light filter before syncing its final
            // value.
            CheckBLFInteractiveBehavior();

            if (isModeSyncEnable == true)
            {
                if (allModelPtrList.Count > 0)
                {
                    uint value = (uint)ProArtSharpnessSlider.Value;
                    foreach (var ptr in allModelPtrList)
                    {
                        if (ptr != hMonitor)
                        {
                            Task.Run(() => SetModeSyncVCP(ptr, "SetSharpness", value));
                        }
                    }
                }
            }
        }
        private void Signal_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (CurrentSettings.InitialFlag == true)
            {
                return;
            }
            if (isByPassCommand)
            {
                return;
            }

            vcpAPI.SetBlackLevelSignal(hMonitor, (uint)ProArtSignalSlider.Value);
            // isSignalMaxValue100 picks the label scale: raw when true, ×10 otherwise, e.g. slider
            // 7 shows "7" or "70". The command value is the raw slider value either way.
            if (isSignalMaxValue100 == true)
            {
                ProArtSignalValue.Text = Convert.ToString((int)ProArtSignalSlider.Value);
            }
            else
            {
                ProArtSignalValue.Text = Convert.ToString((int)ProArtSignalSlider.Value * 10);
            }

            UserVariables.UIsSettingsChanged = true;
        }
        private void Signal_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // As with sharpness, the filter check runs before the final signal level is synced.
            CheckBLFInteractiveBehavior();

            if (isModeSyncEnable == true)
            {
                if (allModelPtrList.Count > 0)
                {
                    uint value = (uint)ProArtSignalSlider.Value;
                    foreach (var ptr in allModelPtrList)
                    {
                        if (ptr != hMonitor)
                        {
                            Task.Run(() => SetModeSyncVCP(ptr, "SetBlackLevelSignal", value));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Shows the signal slider and its label and hides the backlight combo. Hidden keeps the
        /// combo's layout space, and no command is sent here.
        /// </summary>
        private void Signal_Checked(object sender, RoutedEventArgs e)
        {
            if (CurrentSettings.InitialFlag == true)
            {
                return;
            }

            ProArtSignalSlider.Visibility = Visibility.Visible;
            ProArtSignalValue.Visibility = Visibility.Visible;
            ProArtBacklightCombo.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// The inverse of Signal_Checked. Backlight commands are sent only from
        /// BacklightCombo_SelectionChanged.
        /// </summary>
        private void Backlight_Checked(object sender, RoutedEventArgs e)
        {
            if (CurrentSettings.InitialFlag == true)
            {
                return;
            }
            
            ProArtSignalSlider.Visibility = Visibility.Hidden;
            ProArtSignalValue.Visibility = Visibility.Hidden;
            ProArtBacklightCombo.Visibility = Visibility.Visible;
        }
        private void GammaCombo_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (CurrentSettings.InitialFlag == true)
            {
                return;
            }
            // A negative index means nothing is selected, so no command goes out.
            if (ProArtGammaCombo.SelectedIndex < 0)
            {
                return;
            }
            // The dirty flag is raised only when the index differs from CurrentSettings.Gamma, but
            // the command below is sent even when it matches.
            if (CurrentSettings.Gamma != (uint)ProArtGammaCombo.SelectedIndex)
            {
                UserVariables.UIsSettingsChanged = true;
            }
            uint value = 0;
            // Maps the index to a fixed command value, e.g. index 2 sends 30720. An index above 4
            // leaves value at 0, which is still sent.
            switch (ProArtGammaCombo.SelectedIndex)
            {
                case 0:
                    value = 20480;
                    break;
                case 1:
                    value = 25600;
                    break;
                case 2:
                    value = 30720;
                    break;
                case 3:
                    value = 35840;
                    break;
                case 4:
                    value = 40960;
                    break;
            }
            // Unlike the slider mouse-up handlers, combo sync writes every handle in
            // allModelPtrList, including hMonitor. The direct vcpAPI call runs only when sync is
            // off, and with sync on but an empty list nothing is sent.
            if (isModeSyncEnable == true)
            {
                if (allModelPtrList.Count > 0)
                {
                    foreach (var ptr in allModelPtrList)
                    {
                        Task.Run(() => SetModeSyncVCP(ptr, "SetGamma", value));
                    }
                }
            }
            else
            {
                vcpAPI.SetGamma(hMonitor, value);
            }
        }
        private void BacklightCombo_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (CurrentSettings.InitialFlag == true)
            {
                return;
            }
            if (ProArtBacklightCombo.SelectedIndex < 0)
            {
                return;
            }
            // As with gamma, only a differing index marks settings changed; the command is sent
            // regardless.
            if (CurrentSettings.Backlight != (uint)ProArtBacklightCombo.SelectedIndex)
            {
                UserVariables.UIsSettingsChanged = true;
            }
            uint value = 0;
            // The backlight index maps to the same number: 0 sends 0 and 1 sends 1. Any other
            // index sends 0.
            switch (ProArtBacklightCombo.SelectedIndex)
            {
                case 0:
                    value = 0;
                    break;
                case 1:
                    value = 1;
                    break;
            }
            // Same sync-or-direct routing as gamma.
            if (isModeSyncEnable == true)
            {
                if (allModelPtrList.Count > 0)
                {
                    foreach (var ptr in allModelPtrList)
                    {
                        Task.Run(() => SetModeSyncVCP(ptr, "SetBacklight", value));
                    }
                }
            }
            else
            {
                vcpAPI.SetBacklight(hMonitor, value);
            }
        }
        private void InputRangeCombo_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (CurrentSettings.InitialFlag == true)
            {
                return;
            }
            if (ProArtInputRangeCombo.SelectedIndex < 0)
            {
                return;
            }
            if (CurrentSettings.InputRange != (uint)ProArtInputRangeCombo.SelectedIndex)
            {
                UserVariables.UIsSettingsChanged = true;
            }
            uint value = 0;
            // Indexes 0 to 4 are sent unchanged; a larger index sends 0.
            switch (ProArtInputRangeCombo.SelectedIndex)
            {
                case 0:
                    value = 0;
                    break;
                case 1:
                    value = 1;
                    break;
                case 2:
                    value = 2;
                    break;
                case 3:
                    value = 3;
                    break;
                case 4:
                    value = 4;
                    break;
            }
            // Same sync-or-direct routing as gamma, with SetProArtInputRange.
            if (isModeSyncEnable == true)
            {
                if (allModelPtrList.Count > 0)
                {
                    foreach (var ptr in allModelPtrList)
                    {
                        Task.Run(() => SetModeSyncVCP(ptr, "SetProArtInputRange", value));
                    }
                }
            }
            else
            {
                vcpAPI.SetProArtInputRange(hMonitor, value);
            }
        }


        private void ShadowBoostCombo_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (CurrentSettings.InitialFlag == true)
            {
                return;
            }
            if (ShadowBoostCombo.SelectedIndex < 0)
            {
                return;
            }
            if (CurrentSettings.ShadowBoost != (uint)ShadowBoostCombo.SelectedIndex)
            {
                UserVariables.UIsSettingsChanged = true;
            }
            uint value = 0;
            // Shadow boost uses the same mapping as input range: 0 to 4 pass through, and anything
            // larger sends 0.
            switch (ShadowBoostCombo.SelectedIndex)
            {
                case 0:
                    value = 0;
                    break;
                case 1:
                    value = 1;
                    break;
                case 2:
                    value = 2;
                    break;
                case 3:
                    value = 3;
                    break;
                case 4:
                    value = 4;
                    break;
            }
            // Same sync-or-direct routing as gamma, with SetShadowBoost.
            if (isModeSyncEnable == true)
            {
                if (allModelPtrList.Count > 0)
                {
                    foreach (var ptr in allModelPtrList)
                    {
                        Task.Run(() => SetModeSyncVCP(ptr, "SetShadowBoost", value));
                    }
                }
            }
            else
            {
                vcpAPI.SetShadowBoost(hMonitor, value);
            }
        }
        /// <summary>
        /// Routes a color preset the same way as the combos: to all synced handles when sync is on,
        /// otherwise only to hMonitor.
        /// </summary>
        private void ExecuteColorVCP(uint value)
        {
            if (isModeSyncEnable == true)
            {
                if (allModelPtrList.Count > 0)
                {
                    foreach (var ptr in allModelPtrList)
                    {
                        Task.Run(() => SetModeSyncVCP(ptr, "SetColorPreset", value));
                    }
                }
            }
            else
            {
                vcpAPI.SetColorPreset(hMonitor, value);
            }
        }
        private void ColorTempCombo_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (CurrentSettings.InitialFlag == true)
            {
                return;
            }
            uint value = 0;
            string Content = "";
            int index = 0;
            // Each series uses its own combo and value table. The chosen index is also passed to
            // GetColorTempNameByIndex to label the count event.
            if (DeviceStatus.Series == ProductLine.AIOPC)
            {
                // AIOPC models whose name contains "VG" use ColorTempCombo; the match is
                // case-insensitive through ToUpper. Other AIOPC models use GamingColorTempCombo.
                if (DeviceStatus.DeviceName.ToUpper().Contains("VG") == true)
                {
                    if (ColorTempCombo.SelectedIndex < 0)
                    {
                        return;
                    }
                    if (CurrentSettings.ColorTemp != (uint)ColorTempCombo.SelectedIndex)
                    {
                        UserVariables.UIsSettingsChanged = true;
                    }
                }
                else
                {
                    if (GamingColorTempCombo.SelectedIndex < 0)
                    {
                        return;
                    }
                    if (CurrentSettings.ColorTemp != (uint)GamingColorTempCombo.SelectedIndex)
                    {
                        UserVariables.UIsSettingsChanged = true;
                    }
                }
                // The user flag and RGB groups are reset before the switch, so only the user entry
                // re-enables them. An unselected combo returns earlier and leaves them untouched.
                DisplayVariables.IsColorTempUser = false;
                SetRedColorGroup(false);
                SetGreenColorGroup(false);
                SetBlueColorGroup(false);
                if (DeviceStatus.DeviceName.ToUpper().Contains("VG") == true)
                {
                    index = ColorTempCombo.SelectedIndex;
                    Content = GetColorTempNameByIndex(index);
                    // In the VG table, index 0 sends 8, 1 sends 6 and 2 sends 5. Index 3 sends 11,
                    // the only entry here that unlocks the RGB sliders.
                    switch (ColorTempCombo.SelectedIndex)
                    {
                        case 0:
                            value = 8;
                            ExecuteColorVCP(value);
                            ColorSliderStatus(false);
                            break;
                        case 1:
                            value = 6;
                            ExecuteColorVCP(value);
                            ColorSliderStatus(false);
                            break;
                        case 2:
                            value = 5;
                            ExecuteColorVCP(value);
                            ColorSliderStatus(false);
                            break;
                        case 3:
                            value = 11;
                            ExecuteColorVCP(value);
                            DisplayVariables.IsColorTempUser = true;
                            ColorSliderStatus(true);
                            SetRedColorGroup(true);
                            SetGreenColorGroup(true);
                            SetBlueColorGroup(true);
                            // The RGB reads run on a thread pool thread, so the handler returns
                            // before the slider values are refreshed.
                            ThreadPool.QueueUserWorkItem(delegate (object state) { LoadRed(); LoadGreen(); LoadBlue(); });
                            break;
                    }
                }
                else
                {
                    index =GamingColorTempCombo.SelectedIndex;
                    Content = GetColorTempNameByIndex(index);
                    // In the gaming table, indexes 0 to 6 send 3 to 9 in order, e.g. index 4 sends
                    // 7. Index 7 sends 11 and unlocks the RGB sliders.
                    switch (GamingColorTempCombo.SelectedIndex)
                    {
                        case 0:
                            value = 3;
                            ExecuteColorVCP(value);
                            ColorSliderStatus(false);
                            break;
                        case 1:
                            value = 4;
                            ExecuteColorVCP(value);
                            ColorSliderStatus(false);
                            break;
                        case 2:
                            value = 5;
                            ExecuteColorVCP(value);
                            ColorSliderStatus(false);
                            break;
                        case 3:
                            value = 6;
                            ExecuteColorVCP(value);
                            ColorSliderStatus(false);
                            break;
                        case 4:
                            value = 7;
                            ExecuteColorVCP(value);
                            ColorSliderStatus(false);
                            break;
                        case 5:
                            value = 8;
                            ExecuteColorVCP(value);
                            ColorSliderStatus(false);
                            break;
                        case 6:
                            value = 9;
                            ExecuteColorVCP(value);
                            ColorSliderStatus(false);
                            break;
                        case 7:
                            value = 11;
                            ExecuteColorVCP(value);
                            DisplayVariables.IsColorTempUser = true;
                            SetRedColorGroup(true);
                            SetGreenColorGroup(true);
                            SetBlueColorGroup(true);
                            ColorSliderStatus(true);
                            ThreadPool.QueueUserWorkItem(delegate (object state) { LoadRed(); LoadGreen(); LoadBlue(); });
                            break;
                    }
                }
            }
            else if (DeviceStatus.Series == ProductLine.ProArt)
            {
                // ProArt only sends the preset; it leaves IsColorTempUser, the RGB groups and
                // ColorSliderStatus untouched. Its table is not sequential, e.g. index 1 sends 14
                // and index 6 sends 17.
                if (ProArtColorTempCombo.SelectedIndex < 0)
                {
                    return;
                }
                if (CurrentSettings.ColorTemp != (uint)ProArtColorTempCombo.SelectedIndex)
                {
                    UserVariables.UIsSettingsChanged = true;
                }
                index = ProArtColorTempCombo.SelectedIndex;
                Content = GetColorTempNameByIndex(index);
                switch (ProArtColorTempCombo.SelectedIndex)
                {
                    case 0:
                        value = 4;
                        ExecuteColorVCP(value);
                        break;
                    case 1:
                        value = 14;
                        ExecuteColorVCP(value);
                        break;
                    case 2:
                        value = 5;
                        ExecuteColorVCP(value);
                        break;
                    case 3:
                        value = 6;
                        ExecuteColorVCP(value);
                        break;
                    case 4:
                        value = 8;
                        ExecuteColorVCP(value);
                        break;
                    case 5:
                        value = 15;
                        ExecuteColorVCP(value);
                        break;
                    case 6:
                        value = 17;
                        ExecuteColorVCP(value);
                        break;
                }
            }
            else
            {
                // Other series use the same table and steps as the AIOPC "VG" branch.
                if (ColorTempCombo.SelectedIndex < 0)
                {
                    return;
                }
                if (CurrentSettings.ColorTemp != (uint)ColorTempCombo.SelectedIndex)
                {
                    UserVariables.UIsSettingsChanged = true;
                }
                DisplayVariables.IsColorTempUser = false;
                SetRedColorGroup(false);
                SetGreenColorGroup(false);
                SetBlueColorGroup(false);
                index = ColorTempCombo.SelectedIndex;
                Content = GetColorTempNameByIndex(index);
                switch (ColorTempCombo.SelectedIndex)
                {
                    case 0:
                        value = 8;
                        ExecuteColorVCP(value);
                        ColorSliderStatus(false);
                        break;
                    case 1:
                        value = 6;
                        ExecuteColorVCP(value);
                        ColorSliderStatus(false);
                        break;
                    case 2:
                        value = 5;
                        ExecuteColorVCP(value);
                        ColorSliderStatus(false);
                        break;
                    case 3:
                        value = 11;
                        ExecuteColorVCP(value);
                        DisplayVariables.IsColorTempUser = true;
                        ColorSliderStatus(true);
                        SetRedColorGroup(true);
                        SetGreenColorGroup(true);
                        SetBlueColorGroup(true);
                        ThreadPool.QueueUserWorkItem(delegate (object state) { LoadRed(); LoadGreen(); LoadBlue(); });
                        break;
                }
                
            }
            // Runs for every series once a selection is accepted. If the index matched no case, no
            // preset is sent, yet the style refresh and the count event, reporting value 0, still
            // happen.
            SetColorTempSliderBarStyle();

            // Event Log
            appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "ColorTemp", value.ToString(), Content, 1);

        }
        #endregion
    }
}
