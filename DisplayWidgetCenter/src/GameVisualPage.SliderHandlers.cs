/*
 * Handles the picture-adjustment sliders of this page by writing each slider's value to the active
 * monitor through vcpAPI. Each setting has a ValueChanged handler that fires on every slider move.
 * It sends the new value unless initialization, the bypass flag, or a mode such as HDR or power
 * saving blocks it. Each setting also has a PreviewMouseUp handler that runs once per release:
 * when mode sync is on it copies the value to every other handle in allModelPtrList on background
 * tasks, then hands a getter and setter bound to the current monitor to VerifySliderValueAsync.
 * ProArt models use a separate set of sliders, so most handlers pick the slider by
 * DeviceStatus.Series. The blue-light filter is instead reread in CheckBLFInteractiveBehavior,
 * which also calls SetBrightnessGroup to disable or re-enable the brightness group.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace DisplayWidgetCenter {
    /// <summary>
    /// GameVisualPage.xaml 的互動邏輯
    /// </summary>
    
    public partial class GameVisualPage : BasePage
    {        
        /// <summary>
        /// Refreshes the non-ProArt brightness label before any guard, so the number follows the
        /// slider even while a guard below would stop the write. Only the monitor write and the
        /// ProArt nits label wait for the guards.
        /// </summary>
        private void Brightness_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (DeviceStatus.Series != ProductLine.ProArt)
            {
                // Dock devices show the slider value plus one, e.g. a slider at 0 displays 1 and
                // at 99 displays 100. The value sent to the monitor stays the raw slider value.
                if (DisplayVariables.IsDockDevice)
                {
                    BrightnessValue.Text = Convert.ToString(BrightnessSlider.Value + 1);
                }
                else
                {
                    BrightnessValue.Text = Convert.ToString(BrightnessSlider.Value);
                }
            }

            // While either flag is set the slider only moves on screen: nothing is written to the
            // monitor and UIsSettingsChanged is left as it was.
            if (CurrentSettings.InitialFlag) return;
            if (isByPassCommand) return;
            
            if (DeviceStatus.Series == ProductLine.ProArt)
            {
                // The (uint) cast truncates the double slider value, e.g. 49.7 becomes 49. In nits
                // mode the label is rebuilt from the step and maxBrightnessStep by
                // StepToBrightnessInNits after the write.
                vcpAPI.SetBrightness(hMonitor, (uint)ProArtBrightnessSlider.Value);
                if(isBrightnessInNits) ProArtBrightnessValue.Text = StepToBrightnessInNits((uint)ProArtBrightnessSlider.Value, maxBrightnessStep);
            }
            else
            {
                vcpAPI.SetBrightness(hMonitor, (uint)BrightnessSlider.Value);
            }

            // Set after every write that passes the guards; none of these handlers clears it.
            UserVariables.UIsSettingsChanged = true; 
        }

        /// <summary>
        /// Runs when the mouse button is released over the slider, so the usage event, the sync to
        /// other monitors and the verification happen once per release rather than for each
        /// intermediate value.
        /// </summary>
        private void Brightness_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if(DeviceStatus.Series == ProductLine.ProArt) {
                // In nits mode the event carries the label text; otherwise it carries the raw
                // slider step. Non-ProArt models always report the step.
                if(isBrightnessInNits) {
                    AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "Brightness_nits", ProArtBrightnessValue.Text.ToString(), string.Empty);
                }
                else {
                    AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "Brightness", ProArtBrightnessSlider.Value.ToString(), string.Empty);
                }
            }
            else {
                AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "Brightness", BrightnessSlider.Value.ToString(), string.Empty);
            }

            // The current monitor is skipped in the loop because ValueChanged has already written
            // it; with sync off or an empty list only the verification below runs.
            if (isModeSyncEnable && allModelPtrList.Count > 0) 
            {
                // The value is read from the slider here, on the UI thread, so the background
                // tasks never touch the WPF control.
                uint value = 0;
                if(DeviceStatus.Series == ProductLine.ProArt) {
                    value = (uint)ProArtBrightnessSlider.Value;
                }
                else {
                    value = (uint)BrightnessSlider.Value;
                }
                // Since C# 5 each foreach iteration has its own ptr, so every task captures its
                // own handle. The tasks are not awaited, so they finish in no set order and the
                // handler carries on at once.
                foreach (IntPtr ptr in allModelPtrList)
                {
                    if (ptr != hMonitor) 
                    {
                        Task.Run(() => SetModeSyncVCP(ptr, "SetBrightness", value));
                    }
                }
            }

            // hMonitor is copied into a local so the lambdas keep this handle even if the field
            // changes before they run.
            IntPtr mon = hMonitor;
            uint initValue = DeviceStatus.Series == ProductLine.ProArt ? (uint)ProArtBrightnessSlider.Value : (uint)BrightnessSlider.Value;
            // The getter returns a tuple of GetBrightness's success flag and the value read,
            // discarding the max. The setter writes a given value to the same handle.
            VerifySliderValueAsync("Brightness", initValue,
                () => { uint curr = 0, max = 0; return (vcpAPI.GetBrightness(mon, ref curr, ref max), curr); },
                (val) => vcpAPI.SetBrightness(mon, val));
        }

        /// <summary>
        /// Contrast writes are skipped for HDR only on Gaming models; other series still send
        /// contrast while HDR is on.
        /// </summary>
        private void Contrast_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (CurrentSettings.InitialFlag) return;
            if (DeviceStatus.Series == ProductLine.Gaming && DisplayVariables.IsEnableHDR) return;
            if (isByPassCommand) return;

            if (DeviceStatus.Series == ProductLine.ProArt)
            {
                vcpAPI.SetContrast(hMonitor, (uint)ProArtContrastSlider.Value);
            }
            else
            {
                vcpAPI.SetContrast(hMonitor, (uint)ContrastSlider.Value);
            }

            UserVariables.UIsSettingsChanged = true; 
        }

        /// <summary>
        /// Follows the same release sequence as brightness (sync to the other monitors, then verify
        /// on this one) but sends no usage event.
        /// </summary>
        private void Contrast_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (isModeSyncEnable && allModelPtrList.Count > 0) 
            {
                uint value = 0;
                if (DeviceStatus.Series == ProductLine.ProArt) {
                    value = (uint)ProArtContrastSlider.Value;
                }
                else {
                    value = (uint)ContrastSlider.Value;
                }
                foreach (IntPtr ptr in allModelPtrList)
                {
                    if (ptr != hMonitor) 
                    {
                        Task.Run(() => SetModeSyncVCP(ptr, "SetContrast", value));
                    }
                }
            }

            // As with brightness, the handle is copied first so the verification lambdas stay
            // bound to this monitor.
            IntPtr mon = hMonitor;
            uint initValue = DeviceStatus.Series == ProductLine.ProArt ? (uint)ProArtContrastSlider.Value : (uint)ContrastSlider.Value;
            VerifySliderValueAsync("Contrast", initValue,
                () => { uint curr = 0, max = 0; return (vcpAPI.GetContrast(mon, ref curr, ref max), curr); },
                (val) => vcpAPI.SetContrast(mon, val));
        }

        /// <summary>
        /// Unlike contrast, HDR blocks saturation writes on every series, not only Gaming.
        /// </summary>
        private void Saturation_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (CurrentSettings.InitialFlag) return;
            if (DisplayVariables.IsEnableHDR) return;
            if (isByPassCommand) return;

            if (DeviceStatus.Series == ProductLine.ProArt)
            {
                vcpAPI.SetSaturation(hMonitor, (uint)ProArtSaturationSlider.Value);
            }
            else
            {
                vcpAPI.SetSaturation(hMonitor, (uint)SaturationSlider.Value);
            }

            UserVariables.UIsSettingsChanged = true; 
        }

        private void Saturation_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (isModeSyncEnable && allModelPtrList.Count > 0) 
            {
                uint value = 0;
                if(DeviceStatus.Series == ProductLine.ProArt) {
                    value = (uint)ProArtSaturationSlider.Value;
                }
                else {
                    value = (uint)SaturationSlider.Value;
                }
                foreach (IntPtr ptr in allModelPtrList)
                {
                    if (ptr != hMonitor) 
                    {
                        Task.Run(() => SetModeSyncVCP(ptr, "SetSaturation", value));
                    }
                }
            }

            IntPtr mon = hMonitor;
            uint initValue = DeviceStatus.Series == ProductLine.ProArt ? (uint)ProArtSaturationSlider.Value : (uint)SaturationSlider.Value;
            // Verified with the same getter/setter pairing as brightness, using GetSaturation and
            // SetSaturation on the captured handle.
            VerifySliderValueAsync("Saturation", initValue,
                () => { uint curr = 0, max = 0; return (vcpAPI.GetSaturation(mon, ref curr, ref max), curr); },
                (val) => vcpAPI.SetSaturation(mon, val));
        }

        /// <summary>
        /// Hue writes are blocked on every series by either HDR or power-saving mode.
        /// </summary>
        private void Hue_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (CurrentSettings.InitialFlag) return;
            if (DisplayVariables.IsEnableHDR || DisplayVariables.IsPowerSavingMode) return;
            if (isByPassCommand) return;

            if (DeviceStatus.Series == ProductLine.ProArt)
            {
                vcpAPI.SetHue(hMonitor, (uint)ProArtHueSlider.Value);
            }
            else
            {
                vcpAPI.SetHue(hMonitor, (uint)HueSlider.Value);
            }

            UserVariables.UIsSettingsChanged = true; 
        }

        private void Hue_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (isModeSyncEnable && allModelPtrList.Count > 0) 
            {
                uint value = 0;
                if(DeviceStatus.Series == ProductLine.ProArt) {
                    value = (uint)ProArtHueSlider.Value;
                }
                else {
                    value = (uint)HueSlider.Value;
                }
                foreach (IntPtr ptr in allModelPtrList)
                {
                    if (ptr != hMonitor) 
                    {
                        // Each command string is passed unchanged to SetModeSyncVCP, and the
                        // strings do not always match the vcpAPI method names used for the current
                        // monitor.
                        Task.Run(() => SetModeSyncVCP(ptr, "SetHue", value));
                    }
                }
            }

            IntPtr mon = hMonitor;
            uint initValue = DeviceStatus.Series == ProductLine.ProArt ? (uint)ProArtHueSlider.Value : (uint)HueSlider.Value;
            VerifySliderValueAsync("Hue", initValue,
                () => { uint curr = 0, max = 0; return (vcpAPI.GetHue(mon, ref curr, ref max), curr); },
                (val) => vcpAPI.SetHue(mon, val));
        }

        /// <summary>
        /// Power-saving mode blocks overdrive writes only on Gaming models; HDR does not block
        /// them.
        /// </summary>
        private void OD_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (CurrentSettings.InitialFlag) return;
            if (DeviceStatus.Series == ProductLine.Gaming && DisplayVariables.IsPowerSavingMode) return;
            if (isByPassCommand) return;

            if (DeviceStatus.Series == ProductLine.ProArt)
            {
                vcpAPI.SetOverDrive(hMonitor, (uint)ProArtODSlider.Value);
                // ProArt labels show the step times 20, e.g. step 3 reads 60. Unlike the
                // brightness label, this one is set only after the guards, so it stays put while
                // initializing or bypassing.
                ProArtODValue.Text = Convert.ToString((int)ProArtODSlider.Value * 20);
            }
            else
            {
                vcpAPI.SetOverDrive(hMonitor, (uint)ODSlider.Value);
                // Models without the new VCP flag, and all MainStream models, use the same
                // times-20 label (step 5 shows 100). Other models show the raw step.
                if (DisplayVariables.IsNewVCP == false || DeviceStatus.Series == ProductLine.MainStream) ODValue.Text = Convert.ToString((int)ODSlider.Value * 20);
                else ODValue.Text = Convert.ToString((int)ODSlider.Value);
            }
            UserVariables.UIsSettingsChanged = true; 
        }

        private void OD_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (isModeSyncEnable && allModelPtrList.Count > 0) 
            {
                uint value = 0;
                if(DeviceStatus.Series == ProductLine.ProArt) {
                    value = (uint)ProArtODSlider.Value;
                }
                else {
                    value = (uint)ODSlider.Value;
                }
                foreach (IntPtr ptr in allModelPtrList)
                {
                    if (ptr != hMonitor) 
                    {
                        // Overdrive syncs under the name SetOD, while the current monitor is
                        // written through SetOverDrive.
                        Task.Run(() => SetModeSyncVCP(ptr, "SetOD", value));
                    }
                }
            }

            IntPtr mon = hMonitor;
            uint initValue = DeviceStatus.Series == ProductLine.ProArt ? (uint)ProArtODSlider.Value : (uint)ODSlider.Value;
            VerifySliderValueAsync("OD", initValue,
                () => { uint curr = 0, max = 0; return (vcpAPI.GetOverDrive(mon, ref curr, ref max), curr); },
                (val) => vcpAPI.SetOverDrive(mon, val));
        }

        /// <summary>
        /// Color gain writes also stop while NotRestoreFlag is set. HDR or power saving blocks them
        /// only on Gaming models; the nested if tests the same thing as the single condition in the
        /// blue handler.
        /// </summary>
        private void ColorR_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (CurrentSettings.InitialFlag || CurrentSettings.NotRestoreFlag) return;
            if (DeviceStatus.Series == ProductLine.Gaming) if (DisplayVariables.IsEnableHDR || DisplayVariables.IsPowerSavingMode) return;
            if (isByPassCommand) return;

            if (DeviceStatus.Series == ProductLine.ProArt)
            {
                vcpAPI.SetRedGain(hMonitor, (uint)ProArtColorRSlider.Value);
            }
            else
            {
                vcpAPI.SetRedGain(hMonitor, (uint)ColorRSlider.Value);
            }

            UserVariables.UIsSettingsChanged = true; 
        }

        private void ColorR_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (isModeSyncEnable && allModelPtrList.Count > 0) 
            {
                uint value = 0;
                if(DeviceStatus.Series == ProductLine.ProArt) {
                    value = (uint)ProArtColorRSlider.Value;
                }
                else {
                    value = (uint)ColorRSlider.Value;
                }
                foreach (IntPtr ptr in allModelPtrList)
                {
                    if (ptr != hMonitor) 
                    {
                        // Red gain syncs as SetRed, green as SetGreen and blue as SetBlue.
                        Task.Run(() => SetModeSyncVCP(ptr, "SetRed", value));
                    }
                }
            }

            IntPtr mon = hMonitor;
            uint initValue = DeviceStatus.Series == ProductLine.ProArt ? (uint)ProArtColorRSlider.Value : (uint)ColorRSlider.Value;
            VerifySliderValueAsync("Red", initValue,
                () => { uint curr = 0, max = 0; return (vcpAPI.GetRedGain(mon, ref curr, ref max), curr); },
                (val) => vcpAPI.SetRedGain(mon, val));
        }

        /// <summary>
        /// Guards match the red handler, so all three gain channels are written under the same
        /// conditions.
        /// </summary>
        private void ColorG_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (CurrentSettings.InitialFlag || CurrentSettings.NotRestoreFlag) return;
            if (DeviceStatus.Series == ProductLine.Gaming) if (DisplayVariables.IsEnableHDR || DisplayVariables.IsPowerSavingMode) return;
            if (isByPassCommand) return;

            if (DeviceStatus.Series == ProductLine.ProArt)
            {
                vcpAPI.SetGreenGain(hMonitor, (uint)ProArtColorGSlider.Value);
            }
            else
            {
                vcpAPI.SetGreenGain(hMonitor, (uint)ColorGSlider.Value);
            }

            UserVariables.UIsSettingsChanged = true; 
        }

        private void ColorG_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (isModeSyncEnable && allModelPtrList.Count > 0) 
            {
                uint value = 0;
                if(DeviceStatus.Series == ProductLine.ProArt) {
                    value = (uint)ProArtColorGSlider.Value;
                }
                else {
                    value = (uint)ColorGSlider.Value;
                }
                foreach (IntPtr ptr in allModelPtrList)
                {
                    if (ptr != hMonitor) 
                    {
                        Task.Run(() => SetModeSyncVCP(ptr, "SetGreen", value));
                    }
                }
            }

            IntPtr mon = hMonitor;
            uint initValue = DeviceStatus.Series == ProductLine.ProArt ? (uint)ProArtColorGSlider.Value : (uint)ColorGSlider.Value;
            VerifySliderValueAsync("Green", initValue,
                () => { uint curr = 0, max = 0; return (vcpAPI.GetGreenGain(mon, ref curr, ref max), curr); },
                (val) => vcpAPI.SetGreenGain(mon, val));
        }

        /// <summary>
        /// Same guards as red and green, written as one combined condition.
        /// </summary>
        private void ColorB_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (CurrentSettings.InitialFlag || CurrentSettings.NotRestoreFlag) return;
            if (DeviceStatus.Series == ProductLine.Gaming && (DisplayVariables.IsEnableHDR || DisplayVariables.IsPowerSavingMode)) return;
            if (isByPassCommand) return;

            if (DeviceStatus.Series == ProductLine.ProArt)
            {
                vcpAPI.SetBlueGain(hMonitor, (uint)ProArtColorBSlider.Value);
            }
            else
            {
                vcpAPI.SetBlueGain(hMonitor, (uint)ColorBSlider.Value);
            }

            UserVariables.UIsSettingsChanged = true; 
        }

        private void ColorB_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (isModeSyncEnable && allModelPtrList.Count > 0) 
            {
                uint value = 0;
                if(DeviceStatus.Series == ProductLine.ProArt) {
                    value = (uint)ProArtColorBSlider.Value;
                }
                else {
                    value = (uint)ColorBSlider.Value;
                }
                foreach (IntPtr ptr in allModelPtrList)
                {
                    if (ptr != hMonitor) 
                    {
                        Task.Run(() => SetModeSyncVCP(ptr, "SetBlue", value));
                    }
                }
            }

            IntPtr mon = hMonitor;
            uint initValue = DeviceStatus.Series == ProductLine.ProArt ? (uint)ProArtColorBSlider.Value : (uint)ColorBSlider.Value;
            VerifySliderValueAsync("Blue", initValue,
                () => { uint curr = 0, max = 0; return (vcpAPI.GetBlueGain(mon, ref curr, ref max), curr); },
                (val) => vcpAPI.SetBlueGain(mon, val));
        }

        /// <summary>
        /// The offset handlers read only the ProArt offset sliders, whatever the series. HDR or
        /// power saving blocks them on every series, not only on Gaming.
        /// </summary>
        private void OffsetR_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (CurrentSettings.InitialFlag || CurrentSettings.NotRestoreFlag) return;
            if (DisplayVariables.IsEnableHDR || DisplayVariables.IsPowerSavingMode) return;
            if (isByPassCommand) return;

            vcpAPI.SetRedOffset(hMonitor, (uint)ProArtOffsetRSlider.Value);

            UserVariables.UIsSettingsChanged = true; 
        }

        private void OffsetR_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (isModeSyncEnable && allModelPtrList.Count > 0) 
            {
                uint value = (uint)ProArtOffsetRSlider.Value;
                foreach (IntPtr ptr in allModelPtrList)
                {
                    if (ptr != hMonitor) 
                    {
                        // Offsets sync under the black-level names SetBlackLevelRed,
                        // SetBlackLevelGreen and SetBlackLevelBlue.
                        Task.Run(() => SetModeSyncVCP(ptr, "SetBlackLevelRed", value));
                    }
                }
            }

            IntPtr mon = hMonitor;
            uint initValue = (uint)ProArtOffsetRSlider.Value;
            VerifySliderValueAsync("OffsetR", initValue,
                () => { uint curr = 0, max = 0; return (vcpAPI.GetRedOffset(mon, ref curr, ref max), curr); },
                (val) => vcpAPI.SetRedOffset(mon, val));
        }

        /// <summary>
        /// Same flags and mode guards as the red offset, applied to the green channel.
        /// </summary>
        private void OffsetG_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (CurrentSettings.InitialFlag || CurrentSettings.NotRestoreFlag) return;
            if (DisplayVariables.IsEnableHDR || DisplayVariables.IsPowerSavingMode) return;
            if (isByPassCommand) return;

            vcpAPI.SetGreenOffset(hMonitor, (uint)ProArtOffsetGSlider.Value);
            UserVariables.UIsSettingsChanged = true; 
        }

        private void OffsetG_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (isModeSyncEnable && allModelPtrList.Count > 0) 
            {
                uint value = (uint)ProArtOffsetGSlider.Value;
                foreach (IntPtr ptr in allModelPtrList)
                {
                    if (ptr != hMonitor) 
                    {
                        Task.Run(() => SetModeSyncVCP(ptr, "SetBlackLevelGreen", value));
                    }
                }
            }

            IntPtr mon = hMonitor;
            uint initValue = (uint)ProArtOffsetGSlider.Value;
            VerifySliderValueAsync("OffsetG", initValue,
                () => { uint curr = 0, max = 0; return (vcpAPI.GetGreenOffset(mon, ref curr, ref max), curr); },
                (val) => vcpAPI.SetGreenOffset(mon, val));
        }

        /// <summary>
        /// Same flags and mode guards as the red offset, applied to the blue channel.
        /// </summary>
        private void OffsetB_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (CurrentSettings.InitialFlag || CurrentSettings.NotRestoreFlag) return;
            if (DisplayVariables.IsEnableHDR || DisplayVariables.IsPowerSavingMode) return;
            if (isByPassCommand) return;

            vcpAPI.SetBlueOffset(hMonitor, (uint)ProArtOffsetBSlider.Value);
            UserVariables.UIsSettingsChanged = true; 
        }

        private void OffsetB_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (isModeSyncEnable && allModelPtrList.Count > 0) 
            {
                uint value = (uint)ProArtOffsetBSlider.Value;
                foreach (IntPtr ptr in allModelPtrList)
                {
                    if (ptr != hMonitor) 
                    {
                        Task.Run(() => SetModeSyncVCP(ptr, "SetBlackLevelBlue", value));
                    }
                }
            }

            IntPtr mon = hMonitor;
            uint initValue = (uint)ProArtOffsetBSlider.Value;
            VerifySliderValueAsync("OffsetB", initValue,
                () => { uint curr = 0, max = 0; return (vcpAPI.GetBlueOffset(mon, ref curr, ref max), curr); },
                (val) => vcpAPI.SetBlueOffset(mon, val));
        }

        /// <summary>
        /// The label shows the step cast to int, e.g. 2.0 displays 2. Both the label and the write
        /// wait for the HDR and power-saving guards.
        /// </summary>
        private void BlueFilter_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (CurrentSettings.InitialFlag) return;
            if (DisplayVariables.IsEnableHDR || DisplayVariables.IsPowerSavingMode) return;
            if (isByPassCommand) return;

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

        /// <summary>
        /// The blue-light filter is not passed to VerifySliderValueAsync. Its readback runs in
        /// CheckBLFInteractiveBehavior, queued before the sync tasks, and that check works only on
        /// the current monitor.
        /// </summary>
        private void BlueFilter_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        { 
            CheckBLFInteractiveBehavior();
            if (isModeSyncEnable && allModelPtrList.Count > 0) 
            {
                uint value = 0;
                if (DeviceStatus.Series == ProductLine.ProArt) {
                    value = (uint)ProArtBlueFilterSlider.Value;
                }
                else {
                    value = (uint)BlueFilterSlider.Value;
                }
                foreach (IntPtr ptr in allModelPtrList)
                {
                    if (ptr != hMonitor) 
                    {
                        Task.Run(() => SetModeSyncVCP(ptr, "SetBlueLightFilter", value));
                    }
                }
            }
        }

        /// <summary>
        /// Besides writing the sharpness control, this stores the slider value in
        /// CurrentSettings.Sharpness, which no other handler here does.
        /// </summary>
        private void VividPixel_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (CurrentSettings.InitialFlag) return;
            if (isByPassCommand) return;

            vcpAPI.SetSharpness(hMonitor, (uint)VividPixelSlider.Value);
            // Sliders with a maximum of 10 or less show the step times 10, e.g. step 7 reads 70.
            // Sliders with a wider range show the raw step.
            VividPixelValue.Text = VividPixelSlider.Maximum <= 10 ? Convert.ToString((int)VividPixelSlider.Value * 10) : Convert.ToString((int)VividPixelSlider.Value);
            CurrentSettings.Sharpness = VividPixelSlider.Value;

            UserVariables.UIsSettingsChanged = true;
        }

        /// <summary>
        /// VividPixel and the ProArt sharpness slider both sync as SetSharpness and verify through
        /// GetSharpness and SetSharpness, so both drive the same monitor control.
        /// </summary>
        private void VividPixel_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (isModeSyncEnable && allModelPtrList.Count > 0) 
            {
                uint value = (uint)VividPixelSlider.Value;
                foreach (IntPtr ptr in allModelPtrList)
                {
                    if (ptr != hMonitor) 
                    {
                        Task.Run(() => SetModeSyncVCP(ptr, "SetSharpness", value));
                    }
                }
            }

            IntPtr mon = hMonitor;
            uint initValue = (uint)VividPixelSlider.Value;
            VerifySliderValueAsync("VividPixel", initValue,
                () => { uint curr = 0, max = 0; return (vcpAPI.GetSharpness(mon, ref curr, ref max), curr); },
                (val) => vcpAPI.SetSharpness(mon, val));
        }

        /// <summary>
        /// Reads the filter back from the monitor on a worker thread and writes the slider's value
        /// again if the monitor differs. It then switches the brightness controls on the UI thread
        /// according to whether the value read equals blfMaxValue. Slider values and the field are
        /// copied first because WPF controls may only be read on their own thread.
        /// </summary>
        private void CheckBLFInteractiveBehavior() 
        {
            IntPtr mon = hMonitor;
            bool isProArt = DeviceStatus.Series == ProductLine.ProArt;
            uint proArtValue = (uint)ProArtBlueFilterSlider.Value;
            uint nonProArtValue = (uint)BlueFilterSlider.Value;
            uint blfMax = blfMaxValue;

            Task.Run(() =>
            {
                uint current = 0, max = 0;
                // Makes up to four reads: the first at once, then each retry after sleeping
                // Delay_Time, stopping at the first call that returns true. If every read fails,
                // current holds whatever the last call left in it, starting from 0.
                for (int i = 0; i <= 3; i++)
                {
                    if (i > 0) System.Threading.Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                    if (vcpAPI.GetBlueLightFilter(mon, ref current, ref max)) break;
                }

                uint init = isProArt ? proArtValue : nonProArtValue;

                // A mismatch, e.g. slider at 3 but monitor reporting 2, writes 3 back and logs
                // both numbers; when the values match nothing is sent.
                if (current != init)
                {
                    vcpAPI.SetBlueLightFilter(mon, init);
                    Serilog.Log.Information("[DisplayWidgetCenter::CheckValue_MouseUp] Reset BLF Value: " + current + " to " + init);
                }

                // isAtMax comes from the value read, before any reset above; e.g. with blfMaxValue
                // 4, a read of 4 counts as at maximum.
                bool isAtMax = (current == blfMax);

                // BeginInvoke queues the UI work without waiting, so the worker task ends right
                // after posting it.
                Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                {
                    // At maximum the brightness group is disabled and isBLFSetMax is set. The
                    // first later check below maximum then reloads brightness once and clears the
                    // flag; SetBrightnessGroup(true) runs on every check below maximum.
                    if (isAtMax)
                    {
                        isBLFMaxValue = true;
                        LoadBrightness();
                        SetBrightnessGroup(isEnable: false);
                        isBLFSetMax = true;
                    }
                    else
                    {
                        isBLFMaxValue = false;
                        SetBrightnessGroup(isEnable: true);
                        if (isBLFSetMax)
                        {
                            LoadBrightness();
                            isBLFSetMax = false;
                        }
                    }

                    // Color temperature is reloaded after every check; the blue values are
                    // reloaded only with user color temperature or on ProArt.
                    LoadColorTemp();
                    if(DisplayVariables.IsColorTempUser || DeviceStatus.Series == ProductLine.ProArt) LoadBlue();
                }));
            });
        }

        /// <summary>
        /// The ProArt sharpness label always shows the step times 10, e.g. 5 reads 50, with no
        /// check on the slider maximum as VividPixel has.
        /// </summary>
        private void Sharpness_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (CurrentSettings.InitialFlag) return;
            if (isByPassCommand) return;

            vcpAPI.SetSharpness(hMonitor, (uint)ProArtSharpnessSlider.Value);
            ProArtSharpnessValue.Text = Convert.ToString((int)ProArtSharpnessSlider.Value * 10);

            UserVariables.UIsSettingsChanged = true;
        }

        private void Sharpness_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // This release also runs the blue-light filter check, so releasing the sharpness
            // slider can reload brightness and change the brightness group's state.
            CheckBLFInteractiveBehavior();
            if (isModeSyncEnable && allModelPtrList.Count > 0) 
            {
                uint value = (uint)ProArtSharpnessSlider.Value;
                foreach (IntPtr ptr in allModelPtrList)
                {
                    if (ptr != hMonitor) 
                    {
                        Task.Run(() => SetModeSyncVCP(ptr, "SetSharpness", value));
                    }
                }
            }

            IntPtr mon = hMonitor;
            uint initValue = (uint)ProArtSharpnessSlider.Value;
            // Verified through the same GetSharpness and SetSharpness pair as VividPixel, bound to
            // the captured handle.
            VerifySliderValueAsync("Sharpness", initValue,
                () => { uint curr = 0, max = 0; return (vcpAPI.GetSharpness(mon, ref curr, ref max), curr); },
                (val) => vcpAPI.SetSharpness(mon, val));
        }
    }
}
