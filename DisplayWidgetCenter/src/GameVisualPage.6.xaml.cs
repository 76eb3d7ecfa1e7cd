/*
 * Switches groups of picture-setting controls on this page between enabled and disabled, choosing
 * between the ProArt-prefixed controls and the standard ones from DeviceStatus.Series and
 * colouring combo boxes from DeviceStatus.DeviceTheme. Disabling a slider group resets its slider
 * to 0 while isByPassCommand is true, and clears the flag right after the reset. Disabling a combo
 * group greys its text and selects an index: the stored CurrentSettings value when
 * DisplayVariables.IsPowerSavingMode or IsEnableHDR is set, otherwise a fixed default index. The
 * remaining methods gate the frame rate boost, ASCR and shadow boost controls, enable or disable
 * the picture mode buttons, and show the loading indicator that matches the current theme.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DisplayIpc;
using DisplayWidgetCenter.AppSetting;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// GameVisualPage.xaml 的互動邏輯
    /// </summary>
    public partial class GameVisualPage : BasePage
    {
        /// <summary>
        /// Enables or disables the blue colour label, slider and value for the current product
        /// line. When disabling, the slider is also set back to 0.
        /// </summary>
        public void SetBlueColorGroup(bool isEnable)
        {
            // ProArt devices use the ProArt-prefixed controls. Every other series falls through to
            // the standard controls.
            if (DeviceStatus.Series == ProductLine.ProArt) //ProArt
            {
                if (isEnable == true)
                {
                    ProArtColorBLabel.IsEnabled = true;
                    ProArtColorBSlider.IsEnabled = true;
                    ProArtColorBValue.IsEnabled = true;
                }
                else
                {
                    // The flag is raised before the slider value changes and lowered after it.
                    // This marks the 0 written below as set by code rather than by the user.
                    isByPassCommand = true;
                    ProArtColorBLabel.IsEnabled = false;
                    ProArtColorBSlider.Value = 0;
                    ProArtColorBSlider.IsEnabled = false;
                    ProArtColorBValue.IsEnabled = false;
                    isByPassCommand = false;
                }
            }
            else // Standard
            {
                if (isEnable == true)
                {
                    ColorBLabel.IsEnabled = true;
                    ColorBSlider.IsEnabled = true;
                    ColorBValue.IsEnabled = true;
                }
                else
                {
                    // Same guarded reset as the ProArt branch, applied to the standard blue
                    // slider.
                    isByPassCommand = true;
                    ColorBLabel.IsEnabled = false;
                    ColorBSlider.Value = 0;
                    ColorBSlider.IsEnabled = false;
                    ColorBValue.IsEnabled = false;
                    isByPassCommand = false;
                }
            }
        }

        /// <summary>
        /// Toggles the red offset label, slider and value. There is no series check here, so only
        /// the ProArt-prefixed offset controls are ever touched.
        /// </summary>
        public void SetRedOffsetGroup(bool isEnable)
        {
            if (isEnable == true)
            {
                ProArtOffsetRLabel.IsEnabled = true;
                ProArtOffsetRSlider.IsEnabled = true;
                ProArtOffsetRValue.IsEnabled = true;
            }
            else
            {
                // The reset to 0 is wrapped in isByPassCommand in the same way as the colour
                // groups.
                isByPassCommand = true;
                ProArtOffsetRLabel.IsEnabled = false;
                ProArtOffsetRSlider.Value = 0;
                ProArtOffsetRSlider.IsEnabled = false;
                ProArtOffsetRValue.IsEnabled = false;
                isByPassCommand = false;
            }
        }

        /// <summary>
        /// Green counterpart of SetRedOffsetGroup. It uses the same guarded reset to 0 when
        /// disabling.
        /// </summary>
        public void SetGreenOffsetGroup(bool isEnable)
        {
            if (isEnable == true)
            {
                ProArtOffsetGLabel.IsEnabled = true;
                ProArtOffsetGSlider.IsEnabled = true;
                ProArtOffsetGValue.IsEnabled = true;
            }
            else
            {
                isByPassCommand = true;
                ProArtOffsetGLabel.IsEnabled = false;
                ProArtOffsetGSlider.Value = 0;
                ProArtOffsetGSlider.IsEnabled = false;
                ProArtOffsetGValue.IsEnabled = false;
                isByPassCommand = false;
            }
        }

        /// <summary>
        /// Blue counterpart of SetRedOffsetGroup. It uses the same guarded reset to 0 when
        /// disabling.
        /// </summary>
        public void SetBlueOffsetGroup(bool isEnable)
        {
            if (isEnable == true)
            {
                ProArtOffsetBLabel.IsEnabled = true;
                ProArtOffsetBSlider.IsEnabled = true;
                ProArtOffsetBValue.IsEnabled = true;
            }
            else
            {
                isByPassCommand = true;
                ProArtOffsetBLabel.IsEnabled = false;
                ProArtOffsetBSlider.Value = 0;
                ProArtOffsetBSlider.IsEnabled = false;
                ProArtOffsetBValue.IsEnabled = false;
                isByPassCommand = false;
            }
        }

        /// <summary>
        /// Enabling frame rate boost first disables the ASCR controls and then hides them, so ASCR
        /// cannot be seen while boost is available. Disabling boost only disables its own label and
        /// checkbox; the ASCR controls stay hidden and disabled until other code changes them.
        /// </summary>
        public void GetSetFrameRateBoostGroup(bool isEnable)
        {
            if (isEnable == true)
            {
                // SetASCRGroup(false) always takes its disable branch, so the ASCR controls end up
                // disabled as well as hidden.
                SetASCRGroup(false);
                ASCRLabel.Visibility = Visibility.Hidden;
                ASCRCB_STD.Visibility = Visibility.Hidden;
                ASCRStatus.Visibility = Visibility.Hidden;
                FrameRateBoostLabel.IsEnabled = true;
                FrameRateBoostCB.IsEnabled = true;
            }
            else
            {
                FrameRateBoostLabel.IsEnabled = false;
                FrameRateBoostCB.IsEnabled = false;
            }
        }
        /// <summary>
        /// Enables the ASCR controls only when all three conditions hold: the caller asks for it,
        /// the device is not OLED, and ASCR is supported. For example, a call with true on an OLED
        /// device still disables them.
        /// </summary>
        public void SetASCRGroup(bool isEnable)
        {
            // Every other combination, including isEnable true without ASCR support, goes to the
            // disable branch.
            if (isEnable == true && !DisplayVariables.IsOledDevice && DisplayVariables.IsSupportASCR) 
            {
                ASCRStatus.IsEnabled = true;
                ASCRLabel.IsEnabled = true;
                ASCRCB_STD.IsEnabled = true;
            }
            else
            {
                ASCRStatus.IsEnabled = false;
                ASCRLabel.IsEnabled = false;
                ASCRCB_STD.IsEnabled = false;
            }
        }

        /// <summary>
        /// Toggles the shadow boost slider together with its dynamic checkbox. The manual slider is
        /// enabled only when dynamic mode is not checked; when it is checked, the slider's enabled
        /// state is left as it was.
        /// </summary>
        public void SetShadowBoostGroup(bool isEnable)
        {
            if (isEnable == true)
            {
                ShadowBoostDynamicLabel.IsEnabled = true;
                ShadowBoostDynamicCB.IsEnabled = true;
                // IsChecked is a nullable bool, so both unchecked (false) and indeterminate (null)
                // count as "not dynamic" here.
                if (ShadowBoostDynamicCB.IsChecked != true)
                {
                    ShadowBoostLabel.IsEnabled = true;
                    ShadowBoostSlider.IsEnabled = true;
                    ShadowBoostValue.IsEnabled = true;
                }
            }
            else
            {
                ShadowBoostLabel.IsEnabled = false;
                ShadowBoostDynamicLabel.IsEnabled = false;
                // While power saving or HDR is active, the disabled slider shows the stored
                // CurrentSettings.ShadowBoost. Otherwise it shows 0.
                if (DisplayVariables.IsPowerSavingMode || DisplayVariables.IsEnableHDR)
                {
                    SetShadowBoostUIValue(CurrentSettings.ShadowBoost);
                }
                else
                {
                    SetShadowBoostUIValue(0);
                }
                // The checkbox and slider are disabled after SetShadowBoostUIValue has been called
                // with the value.
                ShadowBoostDynamicCB.IsEnabled = false;
                ShadowBoostSlider.IsEnabled = false;
                ShadowBoostValue.IsEnabled = false;
            }
        }        

        /// <summary>
        /// Toggles the colour temperature controls. ProArt devices use their own combo. Other
        /// series use either ColorTempCombo or GamingColorTempCombo, depending on the series and
        /// model name.
        /// </summary>
        public void SetColorTempGroup(bool isEnable)
        {
            if (DeviceStatus.Series == ProductLine.ProArt) //ProArt
            {
                if (isEnable == true)
                {
                    ProArtColorTempLabel.IsEnabled = true;
                    ProArtColorTempCombo.IsEnabled = true;
                    // Only the Light, Standard and ProArt themes set an enabled text colour. With
                    // any other theme, the foreground keeps whatever colour it had, which may be
                    // the grey set on disable.
                    if (DeviceStatus.DeviceTheme == ThemeStyle.Light)
                    {
                        ProArtColorTempCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                    {
                        ProArtColorTempCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                    {
                        ProArtColorTempCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ebebeb"));
                    }
                }
                else
                {
                    ProArtColorTempLabel.IsEnabled = false;
                    if (DisplayVariables.IsPowerSavingMode || DisplayVariables.IsEnableHDR)
                    {
                        // The stored colour temperature enum is used directly as the item index,
                        // so the combo's item order must match the enum order.
                        ProArtColorTempCombo.SelectedIndex = (int)CurrentSettings.ColorTemp;
                    }
                    else
                    {
                        // Outside power saving and HDR, index 2 is the fixed default colour
                        // temperature.
                        ProArtColorTempCombo.SelectedIndex = 2;
                    }
                    ProArtColorTempCombo.IsEnabled = false;
                    ProArtColorTempCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#5e5e5e"));
                }
            }
            else //Standard
            {
                if (isEnable == true)
                {
                    // On Rog devices, a name containing "VG" (matched case-insensitively through
                    // ToUpper) uses ColorTempCombo; any other Rog name uses GamingColorTempCombo.
                    // DeviceName must be non-null here because ToUpper is called on it.
                    if (DeviceStatus.Series == ProductLine.Rog)
                    {
                        if (DeviceStatus.DeviceName.ToUpper().Contains("VG"))
                        {
                            GamingColorTempCombo.IsEnabled = false;
                            ColorTempCombo.IsEnabled = true;
                        }
                        else
                        {
                            GamingColorTempCombo.IsEnabled = true;
                            ColorTempCombo.IsEnabled = false;
                        }
                        ColorTempLabel.IsEnabled = true;
                    }
                    else
                    {
                        // Non-Rog standard devices always use ColorTempCombo and keep the gaming
                        // combo disabled.
                        GamingColorTempCombo.IsEnabled = false;
                        ColorTempCombo.IsEnabled = true;
                        ColorTempLabel.IsEnabled = true;
                    }
                    // Both combos get the theme colour, even though only one of them is enabled.
                    if (DeviceStatus.DeviceTheme == ThemeStyle.Light)
                    {
                        GamingColorTempCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                        ColorTempCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                    {
                        GamingColorTempCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                        ColorTempCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                    {
                        GamingColorTempCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ebebeb"));
                        ColorTempCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ebebeb"));
                    }
                }
                else
                {
                    ColorTempLabel.IsEnabled = false;
                    // Both combos receive the same selected index, so whichever one is shown stays
                    // in step with the other.
                    if (DisplayVariables.IsPowerSavingMode || DisplayVariables.IsEnableHDR)
                    {
                        GamingColorTempCombo.SelectedIndex = (int)CurrentSettings.ColorTemp;
                        ColorTempCombo.SelectedIndex = (int)CurrentSettings.ColorTemp;
                    }
                    else
                    {
                        GamingColorTempCombo.SelectedIndex = 2;
                        ColorTempCombo.SelectedIndex = 2;
                    }
                    // Only the combo in use for this device is disabled and greyed. The other one
                    // was already disabled by the enable branch.
                    if (DeviceStatus.Series == ProductLine.Rog)
                    {
                        if (DeviceStatus.DeviceName.ToUpper().Contains("VG"))
                        {
                            ColorTempCombo.IsEnabled = false;
                            ColorTempCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#5e5e5e"));
                        }
                        else
                        {
                            GamingColorTempCombo.IsEnabled = false;
                            GamingColorTempCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#5e5e5e"));
                        }
                    }
                    else
                    {
                        ColorTempCombo.IsEnabled = false;
                        ColorTempCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#5e5e5e"));
                    }
                }
            }
        }

        /// <summary>
        /// Toggles the rotation combo. It only acts on ProArt devices.
        /// </summary>
        public void SetRotationGroup(bool isEnable)
        {
            // Returns for every series other than ProArt; Portable is not ProArt, so it also
            // returns. Past this line the series is always ProArt.
            if (DeviceStatus.Series != ProductLine.ProArt || DeviceStatus.Series == ProductLine.Portable) return;
            if (DeviceStatus.Series == ProductLine.ProArt) //ProArt
            {
                if (isEnable == true)
                {
                    ProArtRotationLabel.IsEnabled = true;
                    ProArtRotationCombo.IsEnabled = true;
                    if (DeviceStatus.DeviceTheme == ThemeStyle.Light)
                    {
                        ProArtRotationCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                    {
                        ProArtRotationCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                    {
                        ProArtRotationCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ebebeb"));
                    }
                }
                else
                {
                    ProArtRotationLabel.IsEnabled = false;
                    // Power saving or HDR selects the stored orientation (CurrentSettings.Orient
                    // used as the item index). Otherwise the combo is set to index 0.
                    if (DisplayVariables.IsPowerSavingMode || DisplayVariables.IsEnableHDR)
                    {
                        ProArtRotationCombo.SelectedIndex = (int)CurrentSettings.Orient;
                    }
                    else
                    {
                        ProArtRotationCombo.SelectedIndex = 0;
                    }
                    ProArtRotationCombo.IsEnabled = false;
                    ProArtRotationCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#5e5e5e"));
                }
            }
        }

        /// <summary>
        /// Toggles the ProArt gamma combo and its label. The theme decides the enabled text colour,
        /// and the disabled state is greyed.
        /// </summary>
        public void SetGammaGroup(bool isEnable)
        {
            if (isEnable == true)
            {
                ProArtGammaLabel.IsEnabled = true;
                ProArtGammaCombo.IsEnabled = true;
                if (DeviceStatus.DeviceTheme == ThemeStyle.Light)
                {
                    ProArtGammaCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                }
                else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                {
                    ProArtGammaCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                }
                else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                {
                    ProArtGammaCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ebebeb"));
                }
            }
            else
            {
                ProArtGammaLabel.IsEnabled = false;
                if (DisplayVariables.IsPowerSavingMode || DisplayVariables.IsEnableHDR)
                {
                    // Only stored gamma values 1 to 4 are used as an index. For example, Gamma 3
                    // selects index 3, while 0 or 5 fall back to index 0.
                    if (CurrentSettings.Gamma > 0 && CurrentSettings.Gamma < 5)
                    {
                        ProArtGammaCombo.SelectedIndex = (int)CurrentSettings.Gamma;
                    }
                    else
                    {
                        ProArtGammaCombo.SelectedIndex = 0;
                    }
                }
                else
                {
                    // Outside power saving and HDR, the disabled combo shows index 2.
                    ProArtGammaCombo.SelectedIndex = 2;
                }
                ProArtGammaCombo.IsEnabled = false;
                ProArtGammaCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#5e5e5e"));
            }
        }

        /// <summary>
        /// Toggles the ProArt backlight combo. Devices without backlight level support are always
        /// sent to the disable branch, whatever the caller passed.
        /// </summary>
        public void SetBacklightGroup(bool isEnable)
        {
            // Overriding the argument here means a call with true on an unsupported device still
            // greys and resets the combo.
            if (!DisplayVariables.IsSupportBacklightLevel) isEnable = false;
            if (isEnable == true)
            {
                ProArtBacklightLabel.IsEnabled = true;
                ProArtBacklightCombo.IsEnabled = true;
                if (DeviceStatus.DeviceTheme == ThemeStyle.Light)
                {
                    ProArtBacklightCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                }
                else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                {
                    ProArtBacklightCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                }
                else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                {
                    ProArtBacklightCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ebebeb"));
                }
            }
            else
            {
                // The index is chosen before the controls are disabled. It is the stored backlight
                // value during power saving or HDR, and 0 otherwise.
                if (DisplayVariables.IsPowerSavingMode || DisplayVariables.IsEnableHDR)
                {
                    ProArtBacklightCombo.SelectedIndex = (int)CurrentSettings.Backlight;
                }
                else
                {
                    ProArtBacklightCombo.SelectedIndex = 0;
                }
                ProArtBacklightLabel.IsEnabled = false;
                ProArtBacklightCombo.IsEnabled = false;
                ProArtBacklightCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#5e5e5e"));
            }
        }

        /// <summary>
        /// Toggles the ProArt input range combo. It follows the same pattern as the gamma and
        /// backlight groups, with 0 as the default index.
        /// </summary>
        public void SetInputRangeGroup(bool isEnable)
        {
            if (isEnable == true)
            {
                ProArtInputRangeLabel.IsEnabled = true;
                ProArtInputRangeCombo.IsEnabled = true;
                if (DeviceStatus.DeviceTheme == ThemeStyle.Light)
                {
                    ProArtInputRangeCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                }
                else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                {
                    ProArtInputRangeCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                }
                else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                {
                    ProArtInputRangeCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ebebeb"));
                }
            }
            else
            {
                ProArtInputRangeLabel.IsEnabled = false;
                if (DisplayVariables.IsPowerSavingMode || DisplayVariables.IsEnableHDR)
                {
                    // The stored input range enum is used as the item index, so the item order
                    // must match it.
                    ProArtInputRangeCombo.SelectedIndex = (int)CurrentSettings.InputRange;
                }
                else
                {
                    ProArtInputRangeCombo.SelectedIndex = 0;
                }
                ProArtInputRangeCombo.IsEnabled = false;
                ProArtInputRangeCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#5e5e5e"));
            }
        }

        /// <summary>
        /// Enables or disables the picture mode buttons. The seven common modes always follow
        /// isEnable, while the Ai, User, User2 and User3 buttons depend on the series and feature
        /// flags.
        /// </summary>
        public void SetAllSplendidModeEnable(bool isEnable)
        {
            if (isEnable == true)
            {
                Cinema.IsEnabled = true;
                Scenery.IsEnabled = true;
                SRGB.IsEnabled = true;
                Racing.IsEnabled = true;
                RTS.IsEnabled = true;
                FPS.IsEnabled = true;
                MOBA.IsEnabled = true;
                // The Ai button is only enabled on Rog or Ace devices when AI mode is on, the AI
                // engine is ready and no AI reset is in progress. In any other case its state is
                // not changed here.
                if (isAIModeEnable)
                {
                    if (DeviceStatus.Series == ProductLine.Rog || DeviceStatus.Series == ProductLine.Ace)
                    {
                        if(isAiEngineReady && !isResetAi) Ai.IsEnabled = true;
                    }
                }

                // User follows the user-mode support flag, so it can stay disabled even when
                // isEnable is true.
                if (DisplayVariables.IsSupportUserMode)
                {
                    User.IsEnabled = true;
                }
                else
                {
                    User.IsEnabled = false;
                }

                // Ace enables both User2 and User3. ProArt enables only User2 and then passes the
                // ProArt-without-V-series flag to SetIconVisibilityByPAType. Other series leave
                // User2 and User3 untouched.
                if (DeviceStatus.Series == ProductLine.Ace) //Ace
                {
                    User2.IsEnabled = true;
                    User3.IsEnabled = true;
                }
                else if (DeviceStatus.Series == ProductLine.ProArt) //ProArt
                {
                    User2.IsEnabled = true;
                    SetIconVisibilityByPAType(DisplayVariables.IsProArtWithoutVSeries);
                }
            }
            else
            {
                Cinema.IsEnabled = false;
                Scenery.IsEnabled = false;
                SRGB.IsEnabled = false;
                Racing.IsEnabled = false;
                RTS.IsEnabled = false;
                FPS.IsEnabled = false;
                MOBA.IsEnabled = false;
                // User is disabled unconditionally here, unlike the enable branch, which checks
                // for support first.
                User.IsEnabled = false;
                if (isAIModeEnable)
                {
                    if (DeviceStatus.Series == ProductLine.Rog || DeviceStatus.Series == ProductLine.Ace)
                    {
                        // Ai is disabled only when the engine is ready. The reset flag is not
                        // checked on this path.
                        if (isAiEngineReady) Ai.IsEnabled = false;
                    }
                }

                if (DeviceStatus.Series == ProductLine.ProArt) //ProArt
                {
                    User2.IsEnabled = false;
                    // On ProArt, User3 is disabled only when the device is a ProArt without V
                    // series. Otherwise User3 is left as it was.
                    if(DisplayVariables.IsProArtWithoutVSeries)
                    {
                        User3.IsEnabled = false;
                    }
                }
                else if (DeviceStatus.Series == ProductLine.Ace) //Ace
                {
                    User2.IsEnabled = false;
                    User3.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Shows or hides the loading indicator for the current theme and hides the other two
        /// indicators. With a theme other than Light, Standard or ProArt, none of the three
        /// indicators is changed.
        /// </summary>
        public void SetLoadingStyle(bool isVisible)
        {
            if (DeviceStatus.DeviceTheme==ThemeStyle.Light)
            {
                if (isVisible == true)
                {
                    Loading.Visibility = Visibility.Visible;
                }
                else
                {
                    Loading.Visibility = Visibility.Hidden;
                }
                // The indicators for the other two themes are hidden even when isVisible is false,
                // so at most one indicator is ever left visible.
                STDLoading.Visibility = Visibility.Hidden;
                ProArtLoading.Visibility = Visibility.Hidden;
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
            {
                if (isVisible == true)
                {
                    STDLoading.Visibility = Visibility.Visible;
                }
                else
                {
                    STDLoading.Visibility = Visibility.Hidden;
                }
                Loading.Visibility = Visibility.Hidden;
                ProArtLoading.Visibility = Visibility.Hidden;
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
            {
                if (isVisible == true)
                {
                    ProArtLoading.Visibility = Visibility.Visible;
                }
                else
                {
                    ProArtLoading.Visibility = Visibility.Hidden;
                }
                Loading.Visibility = Visibility.Hidden;
                STDLoading.Visibility = Visibility.Hidden;
            }
        }   
    }
}
