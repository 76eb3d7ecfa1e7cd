/*
 * Fills the game visual page of a monitor control window from the current device state and sizes
 * its labels for the current language. LoadStatus resets the CurrentSettings flags, then runs one
 * layout block on the UI thread that picks which controls are shown, and where, by product line,
 * AI mode, power line status and HDR state. The grid width that block sets decides whether the
 * scroll arrows appear. After the layout, and only for the IsBriveriaVCP or debug case, it loads
 * the mode, applies the Ace power saving state and syncs the rotation combo boxes.
 * SetLanguageAndStringUI refreshes the dictionary, combo boxes and strings between setting
 * InitialFlag to true and back to false. SetStringUI sets the font size of each group of labels by
 * language code.
 */
using DisplayIpc;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using static DisplayWidgetCenter.GameVisualPage;
using System.Windows;
using System.Runtime.CompilerServices;

namespace DisplayWidgetCenter
{
    public partial class GameVisualPage
    {
        /// <summary>
        /// Loads the monitor state into the page. Layout runs first on the UI thread, then mode,
        /// Ace power saving and rotation are applied, but only when IsBriveriaVCP or
        /// MainWindow.IsDebugMode is set.
        /// </summary>
        public void LoadStatus()
        {
            // The power line status is read once here. Both the Gaming and Ace HDR branches below
            // require Online together with IsHDRNative before they place the HDR icon in its shown
            // position.
            PowerStatus powerStatus = new PowerStatus();
            PowerStatus.PowerLineStatus PStatus = powerStatus.powerLineStatus;

            // LoadStatus sets InitialFlag but never clears it. SetLanguageAndStringUI is the only
            // method here that sets it back to false.
            CurrentSettings.InitialFlag = true;
            CurrentSettings.ResetFlag = false;
            CurrentSettings.NotRestoreFlag = false;

            // isInitial makes sure Signal is checked only on the first call. Later calls leave the
            // current selection as it is.
            if (isInitial)
            {
                Signal.IsChecked = true;
                isInitial = false;
            }

            // All control changes are collected in one delegate so they run on the UI thread
            // through Dispatcher.Invoke further down.
            Action action = delegate
            {
                // On Ace, the frame rate boost and triple mode rows are hidden and the boost group
                // gets false. VRR, ELMB, OLED anti flicker and aspect control are still loaded.
                if (DeviceStatus.Series == ProductLine.Ace)
                {
                    GetSetFrameRateBoostGroup(false);
                    FrameRateBoostLabel.Visibility = Visibility.Hidden;
                    FrameRateBoostCB.Visibility = Visibility.Hidden;
                    TripleModeLabel.Visibility = Visibility.Hidden;
                    TripleModeSlider.Visibility = Visibility.Hidden;
                    TripleModeValue.Visibility = Visibility.Hidden;
                    LoadVRR();
                    LoadELMB();
                    LoadOLEDAntiFlicker();
                    LoadAspectControl();
                }
                else if (DeviceStatus.Series == ProductLine.Gaming)
                {
                    // On Gaming, triple mode and frame rate boost are mutually exclusive. With
                    // triple mode supported, the boost row is hidden and its group gets false.
                    // Otherwise the boost row is shown and its group gets IsSupportFrameRateBoost.
                    if (DisplayVariables.IsSupportTripleMode)
                    {
                        FrameRateBoostLabel.Visibility = Visibility.Hidden;
                        FrameRateBoostCB.Visibility = Visibility.Hidden;
                        GetSetFrameRateBoostGroup(false);
                        TripleModeLabel.Visibility = Visibility.Visible;
                        TripleModeSlider.Visibility = Visibility.Visible;
                        TripleModeValue.Visibility = Visibility.Visible;
                        LoadTripleMode();
                    }
                    else
                    {
                        TripleModeLabel.Visibility = Visibility.Hidden;
                        TripleModeSlider.Visibility = Visibility.Hidden;
                        TripleModeValue.Visibility = Visibility.Hidden;
                        FrameRateBoostLabel.Visibility = Visibility.Visible;
                        FrameRateBoostCB.Visibility = Visibility.Visible;
                        GetSetFrameRateBoostGroup(DisplayVariables.IsSupportFrameRateBoost);
                    }
                    LoadVRR();
                    LoadELMB();
                    LoadOLEDAntiFlicker();
                    LoadAspectControl();
                }
                else
                {
                    // Any other series hides both rows and loads none of VRR, ELMB, OLED anti
                    // flicker or aspect control.
                    GetSetFrameRateBoostGroup(false);
                    FrameRateBoostLabel.Visibility = Visibility.Hidden;
                    FrameRateBoostCB.Visibility = Visibility.Hidden;
                    TripleModeLabel.Visibility = Visibility.Hidden;
                    TripleModeSlider.Visibility = Visibility.Hidden;
                    TripleModeValue.Visibility = Visibility.Hidden;
                }

                if (isAIModeEnable)
                {
                    // Every series except Ace gets a reset with false here. The Gaming branch then
                    // resets again with true.
                    if (DeviceStatus.Series != ProductLine.Ace) ResetGameVisualLayout(false);
                    // All three HDR sub mode groups start off. The branches below turn back on
                    // only what the current HDR state calls for.
                    SetProArtHDRSubModeStatus(false);
                    SetHDR10SubModeGrid(false);
                    SetHDRDolbySubModeGrid(false);
                    if (DeviceStatus.Series == ProductLine.ProArt)
                    {
                        SetIconVisibilityByPAType(DisplayVariables.IsProArtWithoutVSeries);
                        SetProArtDCIP3SubModeStatus(false);
                        SetProArtDCIP3SubModeVisibilityByCap();
                        SetProArtPresetModeByCap();

                        // The ProArt HDR icon depends only on IsHDRNative. The HDR sub mode group
                        // is switched back on only when HDR is also enabled right now.
                        if (DisplayVariables.IsHDRNative)
                        {
                            SetHDRIconVisibility(true);
                            if (DisplayVariables.IsEnableHDR == true)
                            {
                                SetProArtHDRSubModeStatus(true);
                            }
                        }
                        else
                        {
                            SetHDRIconVisibility(false);
                        }

                        // Only for ProArt without the V series, PQ/HLG is shown when HDR is
                        // enabled or the HDR preview is enabled. The second argument always passes
                        // the real HDR state.
                        if (DisplayVariables.IsProArtWithoutVSeries == true)
                        {
                            if (DisplayVariables.IsEnableHDR == true || IsHDRPreviewEnable() == true)
                            {
                                SetHDRPQHLGVisibility(true, DisplayVariables.IsEnableHDR);
                            }
                            else
                            {
                                SetHDRPQHLGVisibility(false, DisplayVariables.IsEnableHDR);
                            }
                        }

                    }
                    else if (DeviceStatus.Series == ProductLine.Gaming)
                    {
                        ResetGameVisualLayout(true);
                        SetAiControlGridLayoutByProductLine();
                        SetHDR10SubModePosition();
                        SetHDRDolbySubModePosition();
                        GetGamingShadowBoostStatus();

                        // Gaming HDR needs line power and native HDR. With HDR on and no advanced
                        // HDR, the racing name is swapped for the HDR name. With advanced HDR, the
                        // HDR10 sub mode grid is shown instead.
                        if (PStatus == PowerStatus.PowerLineStatus.Online && DisplayVariables.IsHDRNative)
                        {
                            SetGamingHDRIconPosition(true);
                            if (DisplayVariables.IsEnableHDR == true)
                            {
                                if (DisplayVariables.IsSupportAdvanceHDR == false)
                                {
                                    RACINGModeName.Visibility = Visibility.Hidden;
                                    HDRModeName.Visibility = Visibility.Visible;
                                }
                                else
                                {
                                    SetHDR10SubModeGrid(true);
                                }
                            }
                        }
                        else
                        {
                            SetGamingHDRIconPosition(false);
                        }
                    }
                    else if (DeviceStatus.Series == ProductLine.Ace)
                    {
                        // The Ace AI layout shows Ai, then spaces the eight preset buttons 123
                        // apart at top 37: 123, 246, up to 984. Width 1092 is above 968, so
                        // SetArrowVisibility shows the arrows.
                        Ai.Visibility = Visibility.Visible;
                        Ai.IsEnabled = true;
                        FPS1.Margin = new Thickness(123, 37, 0, 0);
                        FPS2.Margin = new Thickness(246, 37, 0, 0);
                        FPS3.Margin = new Thickness(369, 37, 0, 0);
                        SRGB.Margin = new Thickness(492, 37, 0, 0);
                        MOBA.Margin = new Thickness(615, 37, 0, 0);
                        User.Margin = new Thickness(738, 37, 0, 0);
                        User2.Margin = new Thickness(861, 37, 0, 0);
                        User3.Margin = new Thickness(984, 37, 0, 0);
                        ScrollViewer_Grid.Width = 1092;
                        SetAiControlGridLayoutByProductLine();
                        SetHDR10SubModePosition();
                        SetHDRDolbySubModePosition();
                        if (PStatus == PowerStatus.PowerLineStatus.Online && DisplayVariables.IsHDRNative)
                        {
                            SetAceHDRIconPosition(true);
                            if (DisplayVariables.IsEnableHDR == true)
                            {
                                if (DisplayVariables.IsSupportAdvanceHDR == false)
                                {
                                    HDRModeName.Visibility = Visibility.Visible;
                                }
                                else
                                {
                                    SetHDR10SubModeGrid(true);
                                }
                            }
                        }
                        else
                        {
                            SetAceHDRIconPosition(false);
                        }
                    }
                    else
                    {
                        // At width 968, which is not above the threshold, the arrows stay hidden.
                        ScrollViewer_Grid.Width = 968;
                    }
                }
                else
                {
                    if (DeviceStatus.Series == ProductLine.ProArt)
                    {
                        // Without AI mode, ProArt still sets its icons by type. Without native
                        // HDR, it also switches off the HDR sub mode status.
                        SetIconVisibilityByPAType(DisplayVariables.IsProArtWithoutVSeries);
                        if (DisplayVariables.IsHDRNative)
                            SetHDRIconVisibility(true);
                        else
                        {
                            SetHDRIconVisibility(false);
                            SetProArtHDRSubModeStatus(false);
                        }
                    }
                    else if (DeviceStatus.Series == ProductLine.Ace)
                    {
                        // Ace without AI uses width 969, just above 968, so the arrows are shown.
                        // The HDR and Dolby Vision buttons are hidden.
                        ScrollViewer_Grid.Width = 969;
                        HDR.Visibility = Visibility.Hidden;
                        HDRDolbyVision.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        ScrollViewer_Grid.Width = 968;
                    }
                }

                // Must run after the branches above, because it reads the ScrollViewer_Grid.Width
                // they just set.
                SetArrowVisibility();

                // Only when the arrows are visible are the left end state and the preset icon
                // positions set.
                if (ArrowLeft.Visibility == Visibility.Visible)
                {
                    SetGameVisualLeftEndSide(true);
                    SetPresetModeIconPosition();
                }

            };
            // HDR state is refreshed from the system before the layout block runs, so the HDR
            // branches above read the current value.
            if (DisplayVariables.IsBriveriaVCP || MainWindow.IsDebugMode)
            {
                DisplayVariables.IsEnableHDR = GetSystemHDRStatus();
            }

            // Invoke is synchronous, so the layout is complete before LoadMode and the Ace steps
            // below run.
            Dispatcher.Invoke(action);

            if (DisplayVariables.IsBriveriaVCP || MainWindow.IsDebugMode)
            {
                LoadMode();

                // The Ace power saving state decides between locking and enabling the FPS presets.
                if (DeviceStatus.Series == ProductLine.Ace)
                {
                    if (DisplayVariables.IsPowerSavingMode)
                    {
                        // With power saving on, BackUp and FPS1 are checked on the UI thread
                        // before ApplyAcePowerSavingLock is called.
                        Action action_AceFPS = delegate
                        {
                            BackUp.IsChecked = true;
                            FPS1.IsChecked = true;
                        };
                        Dispatcher.Invoke(action_AceFPS);

                        ApplyAcePowerSavingLock();
                    }
                    else
                    {
                        // With power saving off, FPS1 to FPS3 are enabled again.
                        Action action_AceFPSEnable = delegate
                        {
                            FPS1.IsEnabled = true;
                            FPS2.IsEnabled = true;
                            FPS3.IsEnabled = true;
                        };
                        Dispatcher.Invoke(action_AceFPSEnable);
                    }
                }

                // Portable uses RotationCombo with UOrientation and ProArt uses
                // ProArtRotationCombo with UProArtOrientation. Each index is written only when it
                // differs from the stored value.
                if (DeviceStatus.Series == ProductLine.Portable)
                {
                    if (RotationCombo.SelectedIndex != UserVariables.UOrientation)
                    {
                        RotationCombo.SelectedIndex = UserVariables.UOrientation;
                    }
                }
                else if (DeviceStatus.Series == ProductLine.ProArt)
                {
                    if (ProArtRotationCombo.SelectedIndex != UserVariables.UProArtOrientation)
                    {
                        ProArtRotationCombo.SelectedIndex = UserVariables.UProArtOrientation;
                    }
                }

            }

        }

        /// <summary>
        /// 968 is the threshold. In LoadStatus, width 968 hides both arrows, while 969 and 1092
        /// show them.
        /// </summary>
        private void SetArrowVisibility()
        {
            if (ScrollViewer_Grid.Width > 968)
            {
                ArrowLeft.Visibility = Visibility.Visible;
                ArrowRight.Visibility = Visibility.Visible;
            }
            else
            {
                ArrowLeft.Visibility = Visibility.Hidden;
                ArrowRight.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Order matters: the language code is stored first, then the dictionary is loaded, and
        /// only after that are the combo box and string texts set from it. InitialFlag is true for
        /// the whole refresh.
        /// </summary>
        public void SetLanguageAndStringUI()
        {
            currentLanguageCode = DeviceStatus.DeviceLanguageCode;

            CurrentSettings.InitialFlag = true;

            SetLanguageDictionary();
            SetComboBoxLanguage();
            SetStringUI();

            // ASCR shows ON when either checkbox is checked. GetValueOrDefault treats a null
            // (indeterminate) state as unchecked.
            bool isMiniLED = ASCRCB.IsChecked.GetValueOrDefault() || ASCRCB_STD.IsChecked.GetValueOrDefault();
            // The text comes from the language dictionary loaded above. The as cast gives null if
            // the stored value is not a string.
            ASCRStatus.Text = DeviceStatus.DeviceLanguageDictionary[isMiniLED ? "ON_String" : "OFF_String"] as string;

            if (DeviceStatus.Series == ProductLine.Ace)
            {
                // Only Ace re-applies the expanded six axis layout after the strings change.
                SetExpandedAceSixAxisLayout();
            }

            CurrentSettings.InitialFlag = false;
        }

        /// <summary>
        /// Only string content gets the space. The StartsWith check keeps repeated calls from
        /// stacking spaces: "RTS" becomes " RTS" and stays that way on the next call. Content that
        /// is not a string is left untouched.
        /// </summary>
        private static void PrependLeadingSpaceOnce(System.Windows.Controls.CheckBox checkBox)
        {
            if (checkBox.Content is string contentStr && !contentStr.StartsWith(" "))
            {
                checkBox.Content = " " + contentStr;
            }
        }

        /// <summary>
        /// Each group of labels starts from a default or full fallback and is then overridden by
        /// language code. Within an else-if chain, the first match wins.
        /// </summary>
        private void SetStringUI()
        {
            // These three labels are reset to 14 first so that a smaller size from the previous
            // language does not carry over when switching languages.
            OLEDAntiFlickerLabel.FontSize = 14;
            OLEDAntiFlickerCBLabel.FontSize = 14;
            AspectControlLabel.FontSize = 14;

            // Codes not listed in this chain keep the OLED anti flicker labels at 14.
            if (DeviceStatus.DeviceLanguageCode == 30)
            {
                OLEDAntiFlickerLabel.FontSize = 10.5;
                OLEDAntiFlickerCBLabel.FontSize = 10.5;
            }
            else if (DeviceStatus.DeviceLanguageCode == 18 ||
                     DeviceStatus.DeviceLanguageCode == 3  ||
                     DeviceStatus.DeviceLanguageCode == 26)
            {
                OLEDAntiFlickerLabel.FontSize = 10.5;
                OLEDAntiFlickerCBLabel.FontSize = 10.5;
            }
            else if (DeviceStatus.DeviceLanguageCode == 9)
            {
                OLEDAntiFlickerLabel.FontSize = 10;
                OLEDAntiFlickerCBLabel.FontSize = 10;
            }
            else if (DeviceStatus.DeviceLanguageCode == 35 ||
                     DeviceStatus.DeviceLanguageCode == 12)
            {
                OLEDAntiFlickerLabel.FontSize = 11;
                OLEDAntiFlickerCBLabel.FontSize = 11;
            }
            else if (DeviceStatus.DeviceLanguageCode == 4  ||
                     DeviceStatus.DeviceLanguageCode == 31 ||
                     DeviceStatus.DeviceLanguageCode == 10 ||
                     DeviceStatus.DeviceLanguageCode == 17 ||
                     DeviceStatus.DeviceLanguageCode == 5  ||
                     DeviceStatus.DeviceLanguageCode == 8  ||
                     DeviceStatus.DeviceLanguageCode == 36)
            {
                OLEDAntiFlickerLabel.FontSize = 12;
                OLEDAntiFlickerCBLabel.FontSize = 12;
            }

            // This chain is separate from the OLED one, so one code can get different sizes. Code
            // 4, for example, gives the OLED labels 12 and the aspect control label 10.5.
            if (DeviceStatus.DeviceLanguageCode == 37 ||
                DeviceStatus.DeviceLanguageCode == 4  ||
                DeviceStatus.DeviceLanguageCode == 18)
            {
                AspectControlLabel.FontSize = 10.5;
            }
            else if (DeviceStatus.DeviceLanguageCode == 5  ||
                     DeviceStatus.DeviceLanguageCode == 20 ||
                     DeviceStatus.DeviceLanguageCode == 3  ||
                     DeviceStatus.DeviceLanguageCode == 17 ||
                     DeviceStatus.DeviceLanguageCode == 10 ||
                     DeviceStatus.DeviceLanguageCode == 8  ||
                     DeviceStatus.DeviceLanguageCode == 26 ||
                     DeviceStatus.DeviceLanguageCode == 36)
            {
                AspectControlLabel.FontSize = 11;
            }
            else if (DeviceStatus.DeviceLanguageCode == 12)
            {
                AspectControlLabel.FontSize = 12;
            }

            // Every branch, including the else, sets all four labels, so no reset is needed first.
            // The standard and ProArt labels always get the same sizes.
            if (DeviceStatus.DeviceLanguageCode == 8  ||
                DeviceStatus.DeviceLanguageCode == 10 ||
                DeviceStatus.DeviceLanguageCode == 12 ||
                DeviceStatus.DeviceLanguageCode == 30)
            {
                BlueFilterLabel.FontSize = 13;
                ColorTempLabel.FontSize = 14;
                ProArtBlueFilterLabel.FontSize = 13;
                ProArtColorTempLabel.FontSize = 14;
            }
            else if (DeviceStatus.DeviceLanguageCode == 3)
            {
                BlueFilterLabel.FontSize = 11;
                ColorTempLabel.FontSize = 10.5;
                ProArtBlueFilterLabel.FontSize = 11;
                ProArtColorTempLabel.FontSize = 10.5;
            }
            else if (DeviceStatus.DeviceLanguageCode == 7)
            {
                BlueFilterLabel.FontSize = 13;
                ColorTempLabel.FontSize = 14;
                ProArtBlueFilterLabel.FontSize = 13;
                ProArtColorTempLabel.FontSize = 14;
            }
            else if (DeviceStatus.DeviceLanguageCode == 9)
            {
                BlueFilterLabel.FontSize = 13;
                ColorTempLabel.FontSize = 12;
                ProArtBlueFilterLabel.FontSize = 13;
                ProArtColorTempLabel.FontSize = 12;
            }
            else if (DeviceStatus.DeviceLanguageCode == 17)
            {
                BlueFilterLabel.FontSize = 11.5;
                ColorTempLabel.FontSize = 12.5;
                ProArtBlueFilterLabel.FontSize = 11.5;
                ProArtColorTempLabel.FontSize = 12.5;
            }
            else if (DeviceStatus.DeviceLanguageCode == 18)
            {
                BlueFilterLabel.FontSize = 12;
                ColorTempLabel.FontSize = 14;
                ProArtBlueFilterLabel.FontSize = 12;
                ProArtColorTempLabel.FontSize = 14;
            }
            else if (DeviceStatus.DeviceLanguageCode == 31)
            {
                BlueFilterLabel.FontSize = 11.5;
                ColorTempLabel.FontSize = 12;
                ProArtBlueFilterLabel.FontSize = 11.5;
                ProArtColorTempLabel.FontSize = 12;
            }
            else if (DeviceStatus.DeviceLanguageCode == 36)
            {
                BlueFilterLabel.FontSize = 14;
                ColorTempLabel.FontSize = 10;
                ProArtBlueFilterLabel.FontSize = 14;
                ProArtColorTempLabel.FontSize = 10;
            }
            else if (DeviceStatus.DeviceLanguageCode == 37)
            {
                BlueFilterLabel.FontSize = 11;
                ColorTempLabel.FontSize = 14;
                ProArtBlueFilterLabel.FontSize = 11;
                ProArtColorTempLabel.FontSize = 14;
            }
            else if (DeviceStatus.DeviceLanguageCode == 39)
            {
                BlueFilterLabel.FontSize = 12.5;
                ColorTempLabel.FontSize = 14;
                ProArtBlueFilterLabel.FontSize = 12.5;
                ProArtColorTempLabel.FontSize = 14;
            }
            else
            {
                BlueFilterLabel.FontSize = 14;
                ColorTempLabel.FontSize = 14;
                ProArtBlueFilterLabel.FontSize = 14;
                ProArtColorTempLabel.FontSize = 14;
            }

            // The default is 14. Code 30 gets 10.5 from the separate if. The chain that follows
            // does not list 30, so it stays at 10.5.
            ProArtInputRangeLabel.FontSize = 14;
            if (DeviceStatus.DeviceLanguageCode == 30)
            {
                ProArtInputRangeLabel.FontSize = 10.5;
            }
            // Codes 9, 10, 26 and 35 get 11, codes 8 and 37 get 12, and code 5 gets 13. Every
            // other code keeps the value set above.
            if (DeviceStatus.DeviceLanguageCode == 9  ||
                DeviceStatus.DeviceLanguageCode == 10 ||
                DeviceStatus.DeviceLanguageCode == 26 ||
                DeviceStatus.DeviceLanguageCode == 35)
            {
                ProArtInputRangeLabel.FontSize = 11;
            }
            else if (DeviceStatus.DeviceLanguageCode == 8  ||
                     DeviceStatus.DeviceLanguageCode == 37)
            {
                ProArtInputRangeLabel.FontSize = 12;
            }
            else if (DeviceStatus.DeviceLanguageCode == 5)
            {
                ProArtInputRangeLabel.FontSize = 13;
            }

            // Only in AI mode do these five select checkboxes get the leading space. The helper
            // adds it once, so it is safe to run on every language refresh.
            if (isAIModeEnable)
            {
                PrependLeadingSpaceOnce(RTS_Select);
                PrependLeadingSpaceOnce(FPS_Select);
                PrependLeadingSpaceOnce(Scenery_Select);
                PrependLeadingSpaceOnce(Racing_Select);
                PrependLeadingSpaceOnce(SRGB_Select);
            }
        }

    }
}
