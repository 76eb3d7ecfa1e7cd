/*
 * Switches the monitor's picture mode and swaps the page's picture settings with a stored copy.
 * SetSplendidMode records the requested mode and clears every mode label. It then branches on
 * DeviceStatus.Series, shows at most one label and calls ExecuteModeLogic, which builds the DDCCI
 * mode value and writes it either to hMonitor or, when mode sync is on, to each handle in
 * allModelPtrList through SetModeSyncVCP. Afterwards it locks the mode buttons and queues
 * ModeHandler on the thread pool. SetBackToPreSettings exchanges each control's value with
 * CurrentSettings, so a second call undoes the first. SetAceModeWithoutLoad writes an Ace mode
 * directly, with no loading screen and no ModeHandler.
 */
using Serilog;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// GameVisualPage.xaml 的互動邏輯  模式控制頁面
    /// </summary>
    public partial class GameVisualPage : BasePage
    {
        #region 切回前值
        /// <summary>
        /// Exchanges every picture control on the page with its counterpart in CurrentSettings,
        /// rather than only copying one way. After the call the controls show the stored values and
        /// CurrentSettings holds what the controls showed before. For example, a brightness slider
        /// at 50 with a stored value of 30 ends at 30, with 50 stored, and calling the method again
        /// puts both back. The ProArt branch returns early, and the standard branch then splits by
        /// product line for colour temperature.
        /// </summary>
        public void SetBackToPreSettings()
        {
            //記錄切回前模式值
            Log.Information("[DisplayWidgetCenter::SetBackToPreSettings] PresentMode: " + CurrentSettings.PresentMode.ToString());

            // ProArt 裝置接回前設定
            if (DeviceStatus.Series == ProductLine.ProArt)
            {
                // value is the scratch slot for each slider swap, and comboindex is the scratch
                // slot for each combo-box swap. Both are reused for every control in turn, so each
                // swap must finish with its CurrentSettings assignment before the next swap
                // starts.
                double value = 0;
                uint comboindex = 0;

                // Each slider swap uses the same three steps. It saves the slider value, loads the
                // stored value into the slider, then stores the saved value. Reversing the last
                // two steps would leave both sides holding the stored value.
                value = ProArtSharpnessSlider.Value;
                ProArtSharpnessSlider.Value = CurrentSettings.Sharpness;
                CurrentSettings.Sharpness = value;

                value = ProArtODSlider.Value;
                ProArtODSlider.Value = CurrentSettings.OD;
                CurrentSettings.OD = value;

                value = ProArtBlueFilterSlider.Value;
                ProArtBlueFilterSlider.Value = CurrentSettings.BlueFilter;
                CurrentSettings.BlueFilter = value;

                // Combo-box swaps happen in two passes. This switch first captures the current
                // selected index as a uint, and the next switch then selects the index named by
                // the stored setting.
                switch (ProArtInputRangeCombo.SelectedIndex)
                {
                    case 0: comboindex = 0; break;
                    case 1: comboindex = 1; break;
                    case 2: comboindex = 2; break;
                    case 3: comboindex = 3; break;
                    case 4: comboindex = 4; break;
                }

                // The stored InputRange picks the combo index directly. Value 2 selects index 2,
                // and the captured old index is written back to CurrentSettings only after this
                // selection.
                switch (CurrentSettings.InputRange)
                {
                    case 0: ProArtInputRangeCombo.SelectedIndex = 0; break;
                    case 1: ProArtInputRangeCombo.SelectedIndex = 1; break;
                    case 2: ProArtInputRangeCombo.SelectedIndex = 2; break;
                    case 3: ProArtInputRangeCombo.SelectedIndex = 3; break;
                    case 4: ProArtInputRangeCombo.SelectedIndex = 4; break;
                }
                // This completes the InputRange swap by storing the index captured before the
                // combo was changed.
                CurrentSettings.InputRange = comboindex;

                // Rotation indices 0 to 2 map to themselves, and the default arm maps any other
                // selection to 3.
                switch (ProArtRotationCombo.SelectedIndex)
                {
                    case 0: comboindex = 0; break;
                    case 1: comboindex = 1; break;
                    case 2: comboindex = 2; break;
                    default: comboindex = 3; break;
                }

                // The stored Orient value selects the rotation index one to one for values 0 to 4.
                switch (CurrentSettings.Orient)
                {
                    case 0: ProArtRotationCombo.SelectedIndex = 0; break;
                    case 1: ProArtRotationCombo.SelectedIndex = 1; break;
                    case 2: ProArtRotationCombo.SelectedIndex = 2; break;
                    case 3: ProArtRotationCombo.SelectedIndex = 3; break;
                    case 4: ProArtRotationCombo.SelectedIndex = 4; break;
                }
                CurrentSettings.Orient = comboindex;

                value = ProArtBrightnessSlider.Value;
                ProArtBrightnessSlider.Value = CurrentSettings.Brightness;
                CurrentSettings.Brightness = value;

                value = ProArtContrastSlider.Value;
                ProArtContrastSlider.Value = CurrentSettings.Contrast;
                CurrentSettings.Contrast = value;

                value = ProArtSaturationSlider.Value;
                ProArtSaturationSlider.Value = CurrentSettings.Saturation;
                CurrentSettings.Saturation = value;

                value = ProArtHueSlider.Value;
                ProArtHueSlider.Value = CurrentSettings.Hue;
                CurrentSettings.Hue = value;

                // Colour temperature uses the same capture-then-select pattern, with combo indices
                // 0 to 6 mapped one to one to stored values.
                switch (ProArtColorTempCombo.SelectedIndex)     //ColorTemp  1: Warm, 2: Cool, 3: 5000K 4: 6500K 5：D65 6: 9300K 7: USER
                {
                    case 0: comboindex = 0; break;
                    case 1: comboindex = 1; break;
                    case 2: comboindex = 2; break;
                    case 3: comboindex = 3; break;
                    case 4: comboindex = 4; break;
                    case 5: comboindex = 5; break;
                    case 6: comboindex = 6; break;
                }

                // The stored ColorTemp value selects the matching ProArt colour temperature entry.
                switch (CurrentSettings.ColorTemp)
                {
                    case 0: ProArtColorTempCombo.SelectedIndex = 0; break;
                    case 1: ProArtColorTempCombo.SelectedIndex = 1; break;
                    case 2: ProArtColorTempCombo.SelectedIndex = 2; break;
                    case 3: ProArtColorTempCombo.SelectedIndex = 3; break;
                    case 4: ProArtColorTempCombo.SelectedIndex = 4; break;
                    case 5: ProArtColorTempCombo.SelectedIndex = 5; break;
                    case 6: ProArtColorTempCombo.SelectedIndex = 6; break;
                }
                // This stores the captured index, so the next call selects this entry again.
                CurrentSettings.ColorTemp = comboindex;

                switch (ProArtGammaCombo.SelectedIndex)
                {
                    case 0: comboindex = 0; break;
                    case 1: comboindex = 1; break;
                    case 2: comboindex = 2; break;
                    case 3: comboindex = 3; break;
                    case 4: comboindex = 4; break;
                }

                switch (CurrentSettings.Gamma)
                {
                    case 0: ProArtGammaCombo.SelectedIndex = 0; break;
                    case 1: ProArtGammaCombo.SelectedIndex = 1; break;
                    case 2: ProArtGammaCombo.SelectedIndex = 2; break;
                    case 3: ProArtGammaCombo.SelectedIndex = 3; break;
                    case 4: ProArtGammaCombo.SelectedIndex = 4; break;
                }
                CurrentSettings.Gamma = comboindex;

                //RGB Gain & Offset
                value = ProArtColorRSlider.Value;
                // All seven RGB gain, offset and signal sliders are swapped without any condition
                // in the ProArt branch. The standard branches below swap gains only when the
                // stored colour temperature is the user entry.
                ProArtColorRSlider.Value = CurrentSettings.RedGain;
                CurrentSettings.RedGain = value;

                value = ProArtColorGSlider.Value;
                ProArtColorGSlider.Value = CurrentSettings.GreenGain;
                CurrentSettings.GreenGain = value;

                value = ProArtColorBSlider.Value;
                ProArtColorBSlider.Value = CurrentSettings.BlueGain;
                CurrentSettings.BlueGain = value;

                value = ProArtOffsetRSlider.Value;
                ProArtOffsetRSlider.Value = CurrentSettings.RedOffset;
                CurrentSettings.RedOffset = value;

                value = ProArtOffsetGSlider.Value;
                ProArtOffsetGSlider.Value = CurrentSettings.GreenOffset;
                CurrentSettings.GreenOffset = value;

                value = ProArtOffsetBSlider.Value;
                ProArtOffsetBSlider.Value = CurrentSettings.BlueOffset;
                CurrentSettings.BlueOffset = value;

                // The signal level slider uses the same three-step swap as the gain and offset
                // sliders.
                value = ProArtSignalSlider.Value;
                ProArtSignalSlider.Value = CurrentSettings.Signal;
                CurrentSettings.Signal = value;

                // Backlight indices 0 to 2 are captured as they are, and any other index is
                // captured as 3.
                switch (ProArtBacklightCombo.SelectedIndex)
                {
                    case 0: comboindex = 0; break;
                    case 1: comboindex = 1; break;
                    case 2: comboindex = 2; break;
                    default: comboindex = 3; break;
                }
                // Only stored Backlight values 0 and 1 change the combo selection here.
                switch (CurrentSettings.Backlight)
                {
                    case 0: ProArtBacklightCombo.SelectedIndex = 0; break;
                    case 1: ProArtBacklightCombo.SelectedIndex = 1; break;
                }
                CurrentSettings.Backlight = comboindex;
                // The return keeps ProArt devices out of the standard control set below, which
                // uses different slider and combo names.
                return;
            }

            //標準
            double static_value = BrightnessSlider.Value;
            // The standard path covers every non-ProArt line. It swaps the shared sliders, the
            // ASCR checkbox and shadow boost before it splits into Gaming and non-Gaming colour
            // temperature.
            BrightnessSlider.Value = CurrentSettings.Brightness;
            CurrentSettings.Brightness = static_value;

            static_value = ContrastSlider.Value;
            ContrastSlider.Value = CurrentSettings.Contrast;
            CurrentSettings.Contrast = static_value;

            static_value = SaturationSlider.Value;
            SaturationSlider.Value = CurrentSettings.Saturation;
            CurrentSettings.Saturation = static_value;

            static_value = HueSlider.Value;
            HueSlider.Value = CurrentSettings.Hue;
            CurrentSettings.Hue = static_value;

            static_value = ODSlider.Value;
            ODSlider.Value = CurrentSettings.OD;
            CurrentSettings.OD = static_value;

            static_value = BlueFilterSlider.Value;
            BlueFilterSlider.Value = CurrentSettings.BlueFilter;
            CurrentSettings.BlueFilter = static_value;

            // IsChecked is a nullable bool, and .Value throws if it is null. The checkbox must
            // hold true or false when this runs.
            bool bool_value = ASCRCB_STD.IsChecked.Value;
            ASCRCB_STD.IsChecked = CurrentSettings.ASCR;
            CurrentSettings.ASCR = bool_value;

            // Shadow boost is read and written through the page's Get/SetShadowBoostUIValue
            // helpers instead of a single slider, but it follows the same save, load, store order.
            uint uint_value = GetShadowBoostUIValue();
            SetShadowBoostUIValue(CurrentSettings.ShadowBoost);
            CurrentSettings.ShadowBoost = uint_value;

            // Gaming and non-Gaming monitors use different colour temperature combos with
            // different entry counts, so each has its own swap below.
            if (DeviceStatus.Series != ProductLine.Gaming)
            {
                // Non-Gaming capture: indices 0 to 2 map to themselves, and any other index
                // becomes 3, the user entry in the inline list.
                switch (ColorTempCombo.SelectedIndex)       //ColorTemp  1: Warm, 2: Cool, 3: USER
                {
                    case 0: uint_value = 0; break;
                    case 1: uint_value = 1; break;
                    case 2: uint_value = 2; break;
                    default: uint_value = 3; break;
                }

                // The RGB gain sliders are swapped only when the stored value is 3. For stored
                // values 0 to 2, the gains on the page and in CurrentSettings stay as they are.
                switch (CurrentSettings.ColorTemp)
                {
                    case 0: ColorTempCombo.SelectedIndex = 0; break;
                    case 1: ColorTempCombo.SelectedIndex = 1; break;
                    case 2: ColorTempCombo.SelectedIndex = 2; break;
                    // Selecting the user entry and exchanging the three gains happen together, so
                    // the page shows the user's gains alongside the user preset.
                    case 3:
                        ColorTempCombo.SelectedIndex = 3;

                        static_value = ColorRSlider.Value;
                        ColorRSlider.Value = CurrentSettings.RedGain;
                        CurrentSettings.RedGain = static_value;

                        static_value = ColorGSlider.Value;
                        ColorGSlider.Value = CurrentSettings.GreenGain;
                        CurrentSettings.GreenGain = static_value;

                        static_value = ColorBSlider.Value;
                        ColorBSlider.Value = CurrentSettings.BlueGain;
                        CurrentSettings.BlueGain = static_value;
                        break;
                }
                // This stores the captured non-Gaming index and returns before the Gaming colour
                // temperature logic runs.
                CurrentSettings.ColorTemp = uint_value;
                return;
            }
            // Gaming capture: indices 0 to 6 map to themselves, and anything else becomes 7, the
            // user entry in the inline list.
            switch (GamingColorTempCombo.SelectedIndex)     //ColorTemp 0: Native, 1: Warm, 2: Cool, 3: 5000K 4: 6500K 5：9300K 6:DCI-P3 7: USER
            {
                case 0: uint_value = 0; break;
                case 1: uint_value = 1; break;
                case 2: uint_value = 2; break;
                case 3: uint_value = 3; break;
                case 4: uint_value = 4; break;
                case 5: uint_value = 5; break;
                case 6: uint_value = 6; break;
                default: uint_value = 7; break;
            }

            // The stored value selects the Gaming combo entry, and only the user entry (7) also
            // swaps the RGB gains.
            switch (CurrentSettings.ColorTemp)
            {
                // Gaming Model
                case 0: GamingColorTempCombo.SelectedIndex = 0; break;
                case 1: GamingColorTempCombo.SelectedIndex = 1; break;
                case 2: GamingColorTempCombo.SelectedIndex = 2; break;
                case 3: GamingColorTempCombo.SelectedIndex = 3; break;
                case 4: GamingColorTempCombo.SelectedIndex = 4; break;
                case 5: GamingColorTempCombo.SelectedIndex = 5; break;
                case 6: GamingColorTempCombo.SelectedIndex = 6; break;
                // This does the same gain exchange as the non-Gaming user case, keyed to index 7
                // instead of 3.
                case 7:
                    GamingColorTempCombo.SelectedIndex = 7;

                    static_value = ColorRSlider.Value;
                    ColorRSlider.Value = CurrentSettings.RedGain;
                    CurrentSettings.RedGain = static_value;

                    static_value = ColorGSlider.Value;
                    ColorGSlider.Value = CurrentSettings.GreenGain;
                    CurrentSettings.GreenGain = static_value;

                    static_value = ColorBSlider.Value;
                    ColorBSlider.Value = CurrentSettings.BlueGain;
                    CurrentSettings.BlueGain = static_value;

                    break;
            }
            // This completes the Gaming colour temperature swap with the index captured before the
            // combo changed.
            CurrentSettings.ColorTemp = uint_value;
        }
        #endregion

        #region SetMode

        /// <summary>
        /// Collapses every mode name label so SetSplendidMode can then show the one that matches
        /// the new mode. An unmatched mode, and every ProArt mode, leaves all of them hidden.
        /// </summary>
        private void SetAllModeNameOFF()
        {
            RTSModeName.Visibility = Visibility.Collapsed;
            FPSModeName.Visibility = Visibility.Collapsed;
            CinemaModeName.Visibility = Visibility.Collapsed;
            MOBAModeName.Visibility = Visibility.Collapsed;
            SceneryModeName.Visibility = Visibility.Collapsed;
            sRGBModeName.Visibility = Visibility.Collapsed;
            RACINGModeName.Visibility = Visibility.Collapsed;
            USERModeName.Visibility = Visibility.Collapsed;
            STDModeName.Visibility = Visibility.Collapsed;
            DarkModeName.Visibility = Visibility.Collapsed;
            NightModeName.Visibility = Visibility.Collapsed;
            TheaterModeName.Visibility = Visibility.Collapsed;
            GameModeName.Visibility = Visibility.Collapsed;
            ReadingModeName.Visibility = Visibility.Collapsed;
            HDRModeName.Visibility = Visibility.Collapsed;
            NativeModeName.Visibility = Visibility.Collapsed;
            AdobeRGBModeName.Visibility = Visibility.Collapsed;
            BT2020ModeName.Visibility = Visibility.Collapsed;
            DCIP3ModeName.Visibility = Visibility.Collapsed;
            DICOMModeName.Visibility = Visibility.Collapsed;
            Rec709ModeName.Visibility = Visibility.Collapsed;
            User1ModeName.Visibility = Visibility.Collapsed;
            User2ModeName.Visibility = Visibility.Collapsed;
            User3ModeName.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Maps a command name to the matching vcpAPI setter for one monitor handle, so mode-sync
        /// code can send any setting through one entry point. A name that matches no case returns
        /// false without touching the device.
        /// </summary>
        private bool SetModeSyncVCP(IntPtr ptr, string function, uint value)
        {
            bool result = false;

            // Matching is by exact, case-sensitive string. A caller that misspells a name gets
            // false instead of an error.
            switch(function)
            {
                case "SetGameVisual":
                    // SetGameVisual is the only case that also passes the product line and the
                    // sRGB calibration flag, so the display-mode write can depend on the series.
                    result = vcpAPI.SetDisplayMode(ptr, value, DeviceStatus.Series, DisplayVariables.IsSRGBCalibration);
                    break;
                case "SetBrightness":
                    result = vcpAPI.SetBrightness(ptr, value);
                    break;
                case "SetContrast":
                    result = vcpAPI.SetContrast(ptr, value);
                    break;
                case "SetSaturation":
                    result = vcpAPI.SetSaturation(ptr, value);
                    break;
                case "SetHue":
                    result = vcpAPI.SetHue(ptr, value);
                    break;
                case "SetOD":
                    result = vcpAPI.SetOverDrive(ptr, value);
                    break;
                case "SetBlueLightFilter":
                    result = vcpAPI.SetBlueLightFilter(ptr, value);
                    break;
                case "SetSharpness":
                    result = vcpAPI.SetSharpness(ptr, value);
                    break;
                case "SetASCR":
                    result = vcpAPI.SetASCR(ptr, value, DisplayVariables.IsNewVCP);
                    break;
                case "SetFrameRateBoost":
                    // The third argument is true exactly when DeviceStatus.DeviceName contains the
                    // substring "_D".
                    result = DeviceStatus.DeviceName.Contains("_D") ? vcpAPI.SetFrameRateBoost(ptr, value, true) : vcpAPI.SetFrameRateBoost(ptr, value, false);
                    break;
                case "SetTripleMode":
                    result = vcpAPI.SetTripleMode(ptr, value);
                    break;
                case "SetVRR":
                    result = vcpAPI.SetVRR(ptr, value);
                    break;
                case "SetELMB":
                    result = vcpAPI.SetELMB(ptr, value);
                    break;
                case "SetOLEDAntiFlicker":
                    result = vcpAPI.SetOLEDAntiFlicker(ptr, value);
                    break;
                case "SetAspectControl":
                    result = vcpAPI.SetAspectControl(ptr, value);
                    break;
                case "SetColorPreset":
                    result = vcpAPI.SetColorPreset(ptr, value);
                    break;
                case "SetRed":
                    result = vcpAPI.SetRedGain(ptr, value);
                    break;
                case "SetGreen":
                    result = vcpAPI.SetGreenGain(ptr, value);
                    break;
                case "SetBlue":
                    result = vcpAPI.SetBlueGain(ptr, value);
                    break;
                case "SetShadowBoost":
                    result = vcpAPI.SetShadowBoost(ptr, value);
                    break;
                case "SetGamma":
                    result = vcpAPI.SetGamma(ptr, value);
                    break;
                case "SetBlackLevelRed":
                    result = vcpAPI.SetRedOffset(ptr, value);
                    break;
                case "SetBlackLevelGreen":
                    result = vcpAPI.SetGreenOffset(ptr, value);
                    break;
                case "SetBlackLevelBlue":
                    result = vcpAPI.SetBlueOffset(ptr, value);
                    break;
                case "SetBlackLevelSignal":
                    result = vcpAPI.SetBlackLevelSignal(ptr, value);
                    break;
                case "SetBacklight":
                    result = vcpAPI.SetBacklightLevelWhite(ptr, value);
                    break;
                case "SetProArtInputRange":
                    result = vcpAPI.SetProArtInputRange(ptr, value);
                    break;
            }

            // This returns the setter's own success flag, or false when no case matched.
            return result;
        }

        /// <summary>
        /// Turns a mode number into the value that is written and sends it, unless a one-shot
        /// bypass flag or the initial-load flag blocks the write.
        /// </summary>
        private void ExecuteModeLogic(uint mode)
        {
            // Set flag for Auto run
            if (isBypassSetModeCommand)
            {
                // The bypass flag is consumed here. It suppresses exactly one mode write and is
                // cleared so the next call writes normally.
                isBypassSetModeCommand = false;
                return;
            }

            // While InitialFlag is set, the label and loading changes in SetSplendidMode still
            // happen, but no command reaches the monitor.
            if (!CurrentSettings.InitialFlag)
            {
                // Ace and Gaming monitors pack ColorRichness into the high byte. Because << binds
                // tighter than |, this is (ColorRichness << 8) | mode. For example, ColorRichness
                // 1 and mode 6 give 256 | 6 = 262. Other lines send the mode unchanged.
                uint writeMode = DeviceStatus.Series == ProductLine.Ace ? (CurrentSettings.ColorRichness << 8 | mode) : mode;
                if (DeviceStatus.Series == ProductLine.Gaming)
                {
                    // This applies the same packing to Gaming, so both Ace and Gaming write the
                    // combined value.
                    writeMode = (CurrentSettings.ColorRichness << 8 | mode);
                }

                // Call sync mode to all monitors when Mode Sync is ON 
                if (isModeSyncEnable && (allModelPtrList.Count > 0))
                {
                    // With mode sync on and at least one handle listed, every listed monitor gets
                    // the mode and the single-monitor write in the else branch is skipped.
                    foreach (IntPtr ptr in allModelPtrList)
                    {
                        // Each write runs on its own task, and nothing awaits the tasks or checks
                        // their results. The method returns before the monitors have necessarily
                        // accepted the mode.
                        Task.Run(() => SetModeSyncVCP(ptr, "SetGameVisual", writeMode));
                    }
                }
                else
                {
                    //Write DDCCI command to device
                    vcpAPI.SetDisplayMode(hMonitor, writeMode, DeviceStatus.Series, DisplayVariables.IsSRGBCalibration);
                }
            }
        }

        /// <summary>
        /// This function calls DDCCI command to set device display mode.
        /// <para>Gaming series mode     <br/>Cinema               1 <br/>Scenery              2 <br/>sRGB                 3 <br/>User Mode            4 <br/>Racing(FPS)          5 <br/>RTS(RPG)             6 <br/></para>
        /// <para>MainStream series mode <br/>Theater              1 <br/>Scenery              2 <br/>sRGB                 3 <br/>Standard             4 <br/>Game                 5 <br/>Night View           6 <br/>Reading             7 <br/>Dark                 8 <br/></para>
        /// <para>Ace series mode        <br/>Cinema               1 <br/>Scenery              2 <br/>sRGB                 3 <br/>User 1               4 <br/>Racing(FPS)        5 <br/>RTS/RPG             6 <br/></para>
        /// <para>                       <br/>sRGB               10 <br/></para>
        /// <para>                       <br/>User 2             18 <br/>User 3             19 <br/></para>
        /// <para>Portable series mode   <br/>Theater              1 <br/>Scenery              2 <br/>sRGB                 3 <br/>Standard             4 <br/>Game                 5 <br/>Night View           6 <br/>Reading              7 <br/>Dark                 8 <br/>User                 9 <br/></para>
        /// </summary>
        /// <param name="mode"></param>
        public void SetSplendidMode(uint mode)
        {
            // SplendidAxKit PresentFlag equivalence
            CurrentSettings.PresentMode = mode;

            // CurrentSettings.PresentMode has already been updated and the labels cleared, even
            // for a mode value that no case below handles.
            SetAllModeNameOFF();

            // Each product line has its own numbering of modes, as listed in the summary, so the
            // same number can show a different label per line. For example, 1 is Cinema on Gaming
            // and Theater on MainStream.
            switch (DeviceStatus.Series)
            {
                case ProductLine.Gaming:
                    Log.Information("[DisplayWidgetCenter::SetSplendidMode] ROG PresentMode: " + mode.ToString());
                    // On Gaming monitors with HDR on, HDR is switched off first and the HDR10 and
                    // Dolby sub-mode grids are hidden before any mode is written.
                    if (DisplayVariables.IsEnableHDR)
                    {
                        SetHDREnable(false);

                        // The grid updates run through Dispatcher.Invoke, which executes them
                        // synchronously on the page's dispatcher thread.
                        Action action1 = () =>
                        {
                            SetHDR10SubModeGrid(false);
                            SetHDRDolbySubModeGrid(false);
                        };
                        Dispatcher.Invoke(action1);
                        // This blocks the calling thread for three seconds after HDR is turned off
                        // and before the new mode is written.
                        Thread.Sleep(3000);
                    }

                    // Any mode outside 1 to 8 shows no label and writes nothing, but the loading
                    // and lock steps after the switch still run.
                    switch (mode)
                    {
                        case 1:
                            CinemaModeName.Visibility = Visibility.Visible;
                            ExecuteModeLogic(mode);
                            break;
                        case 2:
                            SceneryModeName.Visibility = Visibility.Visible;
                            ExecuteModeLogic(mode);
                            break;
                        case 3:
                            sRGBModeName.Visibility = Visibility.Visible;
                            ExecuteModeLogic(mode);
                            break;
                        case 4:
                            USERModeName.Visibility = Visibility.Visible;
                            ExecuteModeLogic(mode);
                            break;
                        case 5:
                            RACINGModeName.Visibility = Visibility.Visible;
                            // Mode 5 is written only when neither ResetFlag nor IsEnableHDR is
                            // set. Otherwise the label changes but the monitor is not told.
                            if (!CurrentSettings.ResetFlag && !DisplayVariables.IsEnableHDR)            // Skip two time after default setting and HDR ON/OFF.
                            {
                                ExecuteModeLogic(mode);
                            }
                            break;
                        case 6:
                            RTSModeName.Visibility = Visibility.Visible;
                            ExecuteModeLogic(mode);
                            break;
                        case 7:
                            FPSModeName.Visibility = Visibility.Visible;
                            ExecuteModeLogic(mode);
                            break;
                        case 8:
                            MOBAModeName.Visibility = Visibility.Visible;
                            ExecuteModeLogic(mode);
                            break;
                    }
                    break;

                // MainStream has no HDR pre-step. Its mode 5 (Game) uses the same ResetFlag and
                // HDR guard as Gaming's mode 5.
                case ProductLine.MainStream:
                    Log.Information("[DisplayWidgetCenter::SetSplendidMode] MainStream PresentMode: " + mode.ToString());
                    switch (mode)
                    {
                        case 1:
                            TheaterModeName.Visibility = Visibility.Visible;
                            ExecuteModeLogic(mode);
                            break;
                        case 2:
                            SceneryModeName.Visibility = Visibility.Visible;
                            ExecuteModeLogic(mode);
                            break;
                        case 3:
                            sRGBModeName.Visibility = Visibility.Visible;
                            ExecuteModeLogic(mode);
                            break;
                        case 4:
                            STDModeName.Visibility = Visibility.Visible;
                            ExecuteModeLogic(mode);
                            break;
                        case 5:
                            GameModeName.Visibility = Visibility.Visible;
                            if (!CurrentSettings.ResetFlag && !DisplayVariables.IsEnableHDR)            // Skip two time after default setting and HDR ON/OFF.
                            {
                                ExecuteModeLogic(mode);
                            }
                            break;
                        case 6:
                            NightModeName.Visibility = Visibility.Visible;
                            ExecuteModeLogic(mode);
                            break;
                        case 7:
                            ReadingModeName.Visibility = Visibility.Visible;
                            ExecuteModeLogic(mode);
                            break;
                        case 8:
                            DarkModeName.Visibility = Visibility.Visible;
                            ExecuteModeLogic(mode);
                            break;


                    }
                    break;

                // Ace repeats the Gaming HDR-off sequence, including the three-second wait, before
                // it writes the mode.
                case ProductLine.Ace:
                    Log.Information("[DisplayWidgetCenter::SetSplendidMode] Ace PresentMode: " + mode.ToString());
                    if (DisplayVariables.IsEnableHDR)
                    {
                        SetHDREnable(false);

                        Action action1 = () =>
                        {
                            SetHDR10SubModeGrid(false);
                            SetHDRDolbySubModeGrid(false);
                        };
                        Dispatcher.Invoke(action1);
                        Thread.Sleep(3000);
                    }

                    // Ace accepts values beyond 1 to 8. Several of them share a label but are
                    // still written with their own number.
                    switch (mode)
                    {
                        // It's must execute the request of device even the button is disable.
                        case 1:
                            CinemaModeName.Visibility = Visibility.Visible;
                            ExecuteModeLogic(mode);
                            break;
                        case 2:
                            SceneryModeName.Visibility = Visibility.Visible;
                            ExecuteModeLogic(mode);
                            break;
                        case 3:
                            sRGBModeName.Visibility = Visibility.Visible;
                            ExecuteModeLogic(mode);
                            break;
                        case 4:
                            User1ModeName.Visibility = Visibility.Visible;
                            ExecuteModeLogic(mode);
                            break;
                        case 5:
                            RACINGModeName.Visibility = Visibility.Visible;
                            if (!CurrentSettings.ResetFlag && !DisplayVariables.IsEnableHDR)            // Skip two time after default setting and HDR ON/OFF.
                            {
                                ExecuteModeLogic(mode);
                            }
                            break;
                        case 6:
                            RTSModeName.Visibility = Visibility.Visible;
                            ExecuteModeLogic(mode);
                            break;
                        case 7:
                            FPSModeName.Visibility = Visibility.Visible;
                            ExecuteModeLogic(mode);
                            break;
                        case 8:
                            MOBAModeName.Visibility = Visibility.Visible;
                            ExecuteModeLogic(mode);
                            break;

                        // Mode 10 shows the same sRGB label as mode 3, but ExecuteModeLogic sends
                        // 10, not 3.
                        case 10:
                            sRGBModeName.Visibility = Visibility.Visible;
                            ExecuteModeLogic(mode);
                            break;

                        // Modes 11, 12 and 13 all show the FPS label, and each sends its own
                        // value.
                        case 11:
                        case 12:
                        case 13:
                            FPSModeName.Visibility = Visibility.Visible;
                            ExecuteModeLogic(mode);
                            break;

                        // User 2 and User 3 use values 18 and 19 instead of following on from User
                        // 1's 4.
                        case 18:
                            User2ModeName.Visibility = Visibility.Visible;
                            ExecuteModeLogic(mode);
                            break;
                        case 19:
                            User3ModeName.Visibility = Visibility.Visible;
                            ExecuteModeLogic(mode);
                            break;
                    }
                    break;
                // Portable matches MainStream's numbering and adds 9 for the user mode, with the
                // same guard on mode 5.
                case ProductLine.Portable:
                    Log.Information("[DisplayWidgetCenter::SetSplendidMode] Portable PresentMode: " + mode.ToString());
                    switch (mode)
                    {
                        case 1:
                            TheaterModeName.Visibility = Visibility.Visible;
                            ExecuteModeLogic(mode);
                            break;
                        case 2:
                            SceneryModeName.Visibility = Visibility.Visible;
                            ExecuteModeLogic(mode);
                            break;
                        case 3:
                            sRGBModeName.Visibility = Visibility.Visible;
                            ExecuteModeLogic(mode);
                            break;
                        case 4:
                            STDModeName.Visibility = Visibility.Visible;
                            ExecuteModeLogic(mode);
                            break;
                        case 5:
                            GameModeName.Visibility = Visibility.Visible;
                            if (!CurrentSettings.ResetFlag && !DisplayVariables.IsEnableHDR)            // Skip two time after default setting and HDR ON/OFF.
                            {
                                ExecuteModeLogic(mode);
                            }
                            break;
                        case 6:
                            NightModeName.Visibility = Visibility.Visible;
                            ExecuteModeLogic(mode);
                            break;
                        case 7:
                            ReadingModeName.Visibility = Visibility.Visible;
                            ExecuteModeLogic(mode);
                            break;
                        case 8:
                            DarkModeName.Visibility = Visibility.Visible;
                            ExecuteModeLogic(mode);
                            break;
                        case 9:
                            USERModeName.Visibility = Visibility.Visible;
                            ExecuteModeLogic(mode);
                            break;

                    }
                    break;
                // The ProArt branch shows no mode label. It sets the HDR and Dolby sub-mode states
                // from the mode number, then writes the mode.
                case ProductLine.ProArt:
                    Log.Information("[DisplayWidgetCenter::SetSplendidMode] ProArt PresentMode: " + mode.ToString());

                    //Set HDR sub mode status
                    if (mode == 1 || mode == 5 || mode == 8 || mode == 9 || mode == 10 || mode == 31 ||
                        mode == AspectSquareRatioValue || mode == 11 || mode == 14 || mode == 22 ||
                        mode == 279 || mode == 30 || mode == 4607 || mode == 4863)
                    {

                        // For the first group of values, including AspectSquareRatioValue, both
                        // HDR sub-mode states are turned off.
                        SetProArtHDRSubModeStatus(false);
                        SetHDRDolbySubModeStatus(false);
                    }
                    else if (mode == 3840 || mode == 3841 || mode == 3842 ||
                            mode == 4096 || mode == 4097 || mode == 4098 ||
                            mode == 5120 || mode == 5121 || mode == 5122)
                    {
                        // For the second group, the ProArt HDR sub-mode state is on and the Dolby
                        // state is off.
                        SetProArtHDRSubModeStatus(true);
                        SetHDRDolbySubModeStatus(false);
                    }
                    else if (mode == 4867 || mode == 4868)
                    {
                        // For 4867 and 4868, only the Dolby sub-mode state is on. Values outside
                        // all three groups, such as 17, 23 or 32, leave both states as they were.
                        SetProArtHDRSubModeStatus(false);
                        SetHDRDolbySubModeStatus(true);
                    }

                    // Only the values listed here are written. Any other ProArt value still
                    // updates PresentMode and, if it falls in one of the groups above, the
                    // sub-mode states.
                    switch (mode)
                    {
                        // It's must execute the request of device even the button is disable.
                        case 1: //Cinema
                            ExecuteModeLogic(mode);
                            break;
                        case 5: //Racing
                            ExecuteModeLogic(mode);
                            break;
                        case 8: //Moba
                            ExecuteModeLogic(mode);
                            break;

                        case 9: //User
                            ExecuteModeLogic(mode);
                            break;

                        // Values 10, 31 and 32 all send 10 to the monitor, so PresentMode keeps 31
                        // or 32 while the device receives 10.
                        case 10: // sRGB
                        case 31: //Reader
                        case 32: // Darkroom
                            ExecuteModeLogic(10); //10 is sRGB mode
                            break;

                        case 11: //SPORT
                            ExecuteModeLogic(mode);
                            break;

                        case 14:
                            ExecuteModeLogic(mode);     //SPORT
                            break;
                        case 17:
                        case 4607:
                            ExecuteModeLogic(mode);
                            break;
                        case 18:
                        case 4863:
                            ExecuteModeLogic(mode);                     //SPORT
                            break;
                        case 22:
                            ExecuteModeLogic(mode);     //BT.709
                            break;
                        case 23:
                            ExecuteModeLogic(mode);                     //OLED Falik-Free
                            break;
                        case 30:
                            ExecuteModeLogic(mode);                     //LOW BLUE LIGHT MODE
                            break;

                        case 3840:
                            ExecuteModeLogic(mode);
                            break;
                        case 3841:
                            ExecuteModeLogic(mode);
                            break;
                        case 3842:
                            ExecuteModeLogic(mode);
                            break;
                        case 4096:
                            ExecuteModeLogic(mode);
                            break;
                        case 4097:
                            ExecuteModeLogic(mode);
                            break;
                        case 4098:
                            ExecuteModeLogic(mode);
                            break;
                        case 4867:
                            ExecuteModeLogic(mode);
                            break;
                        case 4868:
                            ExecuteModeLogic(mode);
                            break;
                        case 5120:
                            ExecuteModeLogic(mode);
                            break;
                        case 5121:
                            ExecuteModeLogic(mode);
                            break;
                        case 5122:
                            ExecuteModeLogic(mode);
                            break;

                    }

                    break;
            }


            // Every series and every mode value reaches this point. The control grid,
            // import/export and introduction image are hidden and the loading style is shown, even
            // when no mode was written.
            ControlGrid.Visibility = Visibility.Collapsed;
            Import.Visibility = Visibility.Collapsed;
            Export.Visibility = Visibility.Collapsed;
            SetIntroductionImage(false);
            SetLoadingStyle(true);

            // The mode buttons are disabled until ModeHandler, queued below, runs. The Ai button
            // is touched only when both AI flags are set.
            Cinema.IsEnabled = false;
            Scenery.IsEnabled = false;
            SRGB.IsEnabled = false;
            Racing.IsEnabled = false;
            RTS.IsEnabled = false;
            FPS.IsEnabled = false;
            MOBA.IsEnabled = false;
            User.IsEnabled = false;
            User2.IsEnabled = false;
            User3.IsEnabled = false;
            // After this check, ModeHandler is queued on the thread pool, so SetSplendidMode
            // returns without waiting for it.
            if (isAIModeEnable && isAiEngineReady)
            {
                Ai.IsEnabled = false;
            }
            //設置穩定機制
            ThreadPool.QueueUserWorkItem(state => ModeHandler());
        }

        /// <summary>
        /// Writes an Ace display mode to a given handle while keeping the monitor's colour
        /// richness. It skips the labels, loading screen and ModeHandler used by SetSplendidMode.
        /// </summary>
        private Task SetAceModeWithoutLoad(IntPtr targetHandle, uint mode,
                                   uint? colorRichness = null)
        {
            uint currentColorRichness;
            // A supplied colorRichness is OR'ed in unshifted, so it must already sit in the high
            // byte (for example 0x0200, not 2). ExecuteModeLogic, by contrast, shifts the raw
            // value.
            if (colorRichness.HasValue)
            {
                currentColorRichness = colorRichness.Value;
            }
            else
            {
                uint currentMode = 0;
                uint secondValue = 0;
                // Without a supplied value, the current mode is read back from the device so its
                // high byte can be reused.
                vcpAPI.GetDisplayMode(targetHandle, ref currentMode, ref secondValue, ProductLine.Ace);
                // Masking with 0xFF00 keeps bits 8 to 15 in place. A read-back of 0x0306 gives
                // 0x0300.
                currentColorRichness = currentMode & 0xFF00;          // high byte → ColorRichness
            }
            // The mode is cut to its low byte, so mode 0x0105 is written as 0x05. With richness
            // 0x0300 and mode 4, the write value is 0x0304.
            uint writeMode = currentColorRichness | (mode & 0x00FF);              // ColorRichness << 8 | mode
            vcpAPI.SetDisplayMode(targetHandle, writeMode, ProductLine.Ace, DisplayVariables.IsSRGBCalibration);
            // The work above runs synchronously and the write result is not checked, so the
            // returned task is always already complete.
            return Task.CompletedTask;
        }
        #endregion

    }
}
