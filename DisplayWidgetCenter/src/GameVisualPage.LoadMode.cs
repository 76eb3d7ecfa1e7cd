/*
 * Reads the monitor's current picture mode through vcpAPI and mirrors it on the page, checking the
 * matching mode and sub-mode buttons and enabling or disabling the setting groups. LoadMode first
 * branches on DisplayVariables.IsEnableHDR and then on DeviceStatus.Series. Product lines pack the
 * mode differently: a low byte, a richness byte over a mode byte, or a 16-bit HDR family and
 * sub-mode code. Device reads and the Load* calls run on the calling thread, and every control
 * change is marshalled through Dispatcher.Invoke, which blocks until the UI thread has run it.
 * LoadMode shares state with the rest of the page through CurrentSettings, isBypassSetModeCommand
 * and ProArtHDRMode. The remaining helpers restyle sliders or set combo-box item availability, and
 * each returns early unless the series matches.
 */
using HidLibrary;
using Serilog;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using CommunityToolkit.Mvvm.Input;
using Newtonsoft.Json.Linq;
using System.Threading;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// GameVisualPage.xaml 的交互逻辑
    /// </summary>
    public partial class GameVisualPage : BasePage
    {
        /// <summary>
        /// Applies the shared "SliderStyle" resource to one of two slider sets. Non-ProArt series
        /// get the gaming/mainstream sliders and ProArt gets its own set, so only sliders of the
        /// active layout are touched. A slider missing from both lists keeps whatever style it
        /// already had.
        /// </summary>
        private void SetSliderBarStyle()
        {
            //Fix Slider Bar
            if (DeviceStatus.Series != ProductLine.ProArt)
            {
                // Each slider gets the resource by key through SetValue. If the key is absent from
                // the application resources, the indexer lookup fails at this point instead of
                // leaving the old style.
                BrightnessSlider.SetValue(Control.StyleProperty, Application.Current.Resources["SliderStyle"]);
                ContrastSlider.SetValue(Control.StyleProperty, Application.Current.Resources["SliderStyle"]);
                ODSlider.SetValue(Control.StyleProperty, Application.Current.Resources["SliderStyle"]);
                BlueFilterSlider.SetValue(Control.StyleProperty, Application.Current.Resources["SliderStyle"]);
                SaturationSlider.SetValue(Control.StyleProperty, Application.Current.Resources["SliderStyle"]);
                HueSlider.SetValue(Control.StyleProperty, Application.Current.Resources["SliderStyle"]);
                ShadowBoostSlider.SetValue(Control.StyleProperty, Application.Current.Resources["SliderStyle"]);
            }
            else
            {
                ProArtSharpnessSlider.SetValue(Control.StyleProperty, Application.Current.Resources["SliderStyle"]);
                ProArtODSlider.SetValue(Control.StyleProperty, Application.Current.Resources["SliderStyle"]);
                ProArtBlueFilterSlider.SetValue(Control.StyleProperty, Application.Current.Resources["SliderStyle"]);
                ProArtBrightnessSlider.SetValue(Control.StyleProperty, Application.Current.Resources["SliderStyle"]);
                ProArtContrastSlider.SetValue(Control.StyleProperty, Application.Current.Resources["SliderStyle"]);
                ProArtSaturationSlider.SetValue(Control.StyleProperty, Application.Current.Resources["SliderStyle"]);
                ProArtHueSlider.SetValue(Control.StyleProperty, Application.Current.Resources["SliderStyle"]);
                ProArtSignalSlider.SetValue(Control.StyleProperty, Application.Current.Resources["SliderStyle"]);
            }
        }
        /// <summary>
        /// Gives each per-channel slider a colour-specific style, matching the resource suffix to
        /// the channel letter (R→Red, G→Green, B→Blue, C→Cyan, M→Magenta, Y→Yellow). As in
        /// SetSliderBarStyle, the series picks between the non-ProArt set and the ProArt
        /// gain/offset set.
        /// </summary>
        private void SetColorTempSliderBarStyle()
        {
            if (DeviceStatus.Series != ProductLine.ProArt)
            {
                // Colour-temperature RGB sliders, then the six-colour saturation and hue sliders,
                // each with the style of the colour it adjusts.
                ColorRSlider.SetValue(Control.StyleProperty, Application.Current.Resources["SliderStyleRed"]);
                ColorGSlider.SetValue(Control.StyleProperty, Application.Current.Resources["SliderStyleGreen"]);
                ColorBSlider.SetValue(Control.StyleProperty, Application.Current.Resources["SliderStyleBlue"]);
                AceSatRSlider.SetValue(Control.StyleProperty, Application.Current.Resources["SliderStyleRed"]);
                AceSatGSlider.SetValue(Control.StyleProperty, Application.Current.Resources["SliderStyleGreen"]);
                AceSatBSlider.SetValue(Control.StyleProperty, Application.Current.Resources["SliderStyleBlue"]);
                AceSatCSlider.SetValue(Control.StyleProperty, Application.Current.Resources["SliderStyleCyan"]);
                AceSatMSlider.SetValue(Control.StyleProperty, Application.Current.Resources["SliderStyleMagenta"]);
                AceSatYSlider.SetValue(Control.StyleProperty, Application.Current.Resources["SliderStyleYellow"]);
                AceHueRSlider.SetValue(Control.StyleProperty, Application.Current.Resources["SliderStyleRed"]);
                AceHueGSlider.SetValue(Control.StyleProperty, Application.Current.Resources["SliderStyleGreen"]);
                AceHueBSlider.SetValue(Control.StyleProperty, Application.Current.Resources["SliderStyleBlue"]);
                AceHueCSlider.SetValue(Control.StyleProperty, Application.Current.Resources["SliderStyleCyan"]);
                AceHueMSlider.SetValue(Control.StyleProperty, Application.Current.Resources["SliderStyleMagenta"]);
                AceHueYSlider.SetValue(Control.StyleProperty, Application.Current.Resources["SliderStyleYellow"]);
            }
            else
            {
                // ProArt has RGB gain and RGB offset sliders only, so only six sliders are
                // restyled here.
                ProArtColorRSlider.SetValue(Control.StyleProperty, Application.Current.Resources["SliderStyleRed"]);
                ProArtColorGSlider.SetValue(Control.StyleProperty, Application.Current.Resources["SliderStyleGreen"]);
                ProArtColorBSlider.SetValue(Control.StyleProperty, Application.Current.Resources["SliderStyleBlue"]);
                ProArtOffsetRSlider.SetValue(Control.StyleProperty, Application.Current.Resources["SliderStyleRed"]);
                ProArtOffsetGSlider.SetValue(Control.StyleProperty, Application.Current.Resources["SliderStyleGreen"]);
                ProArtOffsetBSlider.SetValue(Control.StyleProperty, Application.Current.Resources["SliderStyleBlue"]);
            }
        }
        /// <summary>
        /// Synchronises the UI with the mode the monitor currently reports. The method writes
        /// CurrentSettings.PresentMode and, in some branches, ColorRichness, ProArtHDRMode and
        /// InitialFlag. isBypassSetModeCommand is raised before mode buttons are checked, and only
        /// the ProArt and Ace-advanced-HDR default cases lower it again when no button matches.
        /// Because every UI change goes through the blocking Dispatcher.Invoke, the steps run in
        /// source order even when called from a worker thread.
        /// </summary>
        private void LoadMode()
        {
            Log.Information("[DisplayWidgetCenter::LoadMode] Start !");

            // SDR path: the mode comes from GetDisplayMode and is mapped to buttons per series.
            // The HDR path in the else branch uses different decoding and also reconfigures the
            // setting groups.
            if (!DisplayVariables.IsEnableHDR)
            {
                // data stays 0 if every read attempt fails, so the mapping below then runs on mode
                // 0.
                UInt32 data = 0;
                UInt32 maxData = 0;

                // A pending reset flag is consumed here, so a reset is acknowledged only once per
                // load.
                if (CurrentSettings.ResetFlag)
                {
                    CurrentSettings.ResetFlag = false;
                }

                // Up to 21 attempts (i = 0..20 inclusive) with no delay between them. The loop
                // stops on the first successful read.
                for (int i = 0; i <= 20; i++)
                {
                    if (vcpAPI.GetDisplayMode(hMonitor, ref data, ref maxData, DeviceStatus.Series))
                    {
                        break;
                    }
                }

                // Ace and Gaming pack two bytes. For example, data 0x0305 gives richness (0x0305 &
                // 0xFF00) >> 8 = 3 and mode 0x05 = 5. Other non-ProArt series just drop the high
                // byte, while ProArt keeps the full 16-bit value because its high byte is decoded
                // again inside its UI action.
                if (DeviceStatus.Series == ProductLine.Ace || DeviceStatus.Series == ProductLine.Gaming)
                {
                    UInt32 richness = (data & 0xFF00) >> 8;
                    CurrentSettings.ColorRichness = richness;
                    data = (data & 0xFF);
                }
                else if (DeviceStatus.Series != ProductLine.ProArt)
                    data = (data & 0xFF);

                Log.Information("[DisplayWidgetCenter::LoadMode] Load Mode: " + data);
                // CheckAndSetSRGBMode gets the series and the sRGB-calibration flag along with the
                // decoded mode. Its result, not data itself, drives the button switches below,
                // except for ProArt's modeIndex test.
                CurrentSettings.PresentMode = vcpAPI.CheckAndSetSRGBMode(DeviceStatus.Series, DisplayVariables.IsSRGBCalibration, data);

                Action action = () =>
                {
                    // BackUp is checked before any mode button. In branches whose default checks
                    // nothing, it stays the only button this method checked.
                    BackUp.IsChecked = true;
                };
                Dispatcher.Invoke(action);
                if (DeviceStatus.Series == ProductLine.Gaming)
                {
                    Action action11 = () =>
                    {
                        // The bypass flag is raised on the UI thread right before a mode button
                        // changes, so it is already set when that IsChecked change takes effect.
                        isBypassSetModeCommand = true;

                        // The Gaming numbering maps 4 to User and 6 to RTS. Any value outside
                        // 1..8, including 0 from a failed read, falls back to Racing.
                        switch (CurrentSettings.PresentMode)
                        {
                            case 1: { Cinema.IsChecked = true; break; }//CINEMA MODE
                            case 2: { Scenery.IsChecked = true; break; }//SCENERY MODE
                            case 3: { SRGB.IsChecked = true; break; }//SRGB MODE
                            case 4: { User.IsChecked = true; break; }//USER DEFINE
                            case 5: { Racing.IsChecked = true; break; }//RACING MODE
                            case 6: { RTS.IsChecked = true; break; }//RTS MODE
                            case 7: { FPS.IsChecked = true; break; }//FPS MODE
                            case 8: { MOBA.IsChecked = true; break; }//MOBA MODE
                            default: { Racing.IsChecked = true; break; }
                        }
                    };
                    Dispatcher.Invoke(action11);
                }
                else if (DeviceStatus.Series == ProductLine.MainStream || DeviceStatus.Series == ProductLine.Portable)
                {
                    Action action2 = () =>
                    {
                        isBypassSetModeCommand = true;

                        // The MainStream/Portable numbering differs from Gaming: 4 is RTS and 6 is
                        // User, and 9 also maps to User. Reusing the Gaming table here would
                        // select the wrong buttons.
                        switch (CurrentSettings.PresentMode)
                        {
                            case 1: { Cinema.IsChecked = true; break; }//CINEMA MODE
                            case 2: { Scenery.IsChecked = true; break; }//SCENERY MODE
                            case 3: { SRGB.IsChecked = true; break; }//SRGB MODE
                            case 4: { RTS.IsChecked = true; break; }//RTS MODE
                            case 5: { Racing.IsChecked = true; break; }//RACING MODE
                            case 6: { User.IsChecked = true; break; }//USER DEFINE
                            case 7: { FPS.IsChecked = true; break; }//FPS MODE
                            case 8: { MOBA.IsChecked = true; break; }//MOBA MODE
                            case 9: { User.IsChecked = true; break; }
                            default: { Racing.IsChecked = true; break; }
                        }
                    };
                    Dispatcher.Invoke(action2);
                }
                else if (DeviceStatus.Series == ProductLine.ProArt)
                {
                    Action action3 = () =>
                    {
                        // The lambda captures data, which for ProArt was not masked. For example,
                        // data 0x0B00 gives modeIndex 0x0B = 11.
                        UInt32 modeIndex = (data & 0xFF00) >> 8;
                        // For these high-byte codes the mode number is in the high byte, so
                        // PresentMode is reduced to its own high byte. For example, 0x0B00 becomes
                        // 11, which the switch maps to SRGB. Codes 15, 16 and 19 are not in this
                        // list, so PresentMode keeps its 16-bit form and can match the
                        // 0x0F00-style cases below.
                        if (modeIndex == 1 || modeIndex == 5 || modeIndex == 8 ||
                            modeIndex == 9 || modeIndex == 10 || modeIndex == 31 ||
                            modeIndex == AspectSquareRatioValue || modeIndex == 11 || modeIndex == 14 ||
                            modeIndex == 22 || modeIndex == 23 || modeIndex == 30 ||
                            modeIndex == 17 || modeIndex == 18)
                            CurrentSettings.PresentMode = (CurrentSettings.PresentMode & 0xFF00) >> 8;

                        // High bytes 15, 16 and 19 are the HDR families handled by the 16-bit
                        // cases, so HDRBlank is checked for them as the base selection.
                        if (modeIndex == 15 || modeIndex == 16 || modeIndex == 19)
                            HDRBlank.IsChecked = true;

                        isBypassSetModeCommand = true;
                        switch (CurrentSettings.PresentMode)
                        {
                            case 1: { RTS.IsChecked = true; break; }
                            case 5: { FPS.IsChecked = true; break; }
                            case 8: { Cinema.IsChecked = true; break; }
                            case 9: { Scenery.IsChecked = true; break; }
                            // Three codes share the Racing button.
                            case 10:
                            case 31:
                            case 32:
                                {
                                    Racing.IsChecked = true;
                                    break;
                                }
                            case 11: { SRGB.IsChecked = true; break; }
                            case 14: { MOBA.IsChecked = true; break; }
                            case 22: { User.IsChecked = true; break; }//User Mode1
                            case 23: { User2.IsChecked = true; break; }//User Mode2
                            case 30: { User3.IsChecked = true; break; }
                            case 17: { HDRHLGBT2100.IsChecked = true; break; }
                            case 18: { HDRHLGDCI.IsChecked = true; break; }
                            // The high byte selects the HDR family (kept in ProArtHDRMode with its
                            // low byte cleared), and the low byte selects the sub-mode button. For
                            // example, 0x1002 sets ProArtHDRMode to 0x1000 and checks HDRPQBT2020
                            // and HDRBasic.
                            case 0x0F00: { ProArtHDRMode = 0x0F00; HDRPQDCI.IsChecked = true; HDROptimal.IsChecked = true; break; }
                            case 0x0F01: { ProArtHDRMode = 0x0F00; HDRPQDCI.IsChecked = true; HDROPTClip.IsChecked = true; break; }
                            case 0x0F02: { ProArtHDRMode = 0x0F00; HDRPQDCI.IsChecked = true; HDRBasic.IsChecked = true; break; }
                            case 0x1000: { ProArtHDRMode = 0x1000; HDRPQBT2020.IsChecked = true; HDROptimal.IsChecked = true; break; }
                            case 0x1001: { ProArtHDRMode = 0x1000; HDRPQBT2020.IsChecked = true; HDROPTClip.IsChecked = true; break; }
                            case 0x1002: { ProArtHDRMode = 0x1000; HDRPQBT2020.IsChecked = true; HDRBasic.IsChecked = true; break; }
                            case 0x1303: { ProArtHDRMode = 0x1300; HDRDolbyVision.IsChecked = true; HDRDolbyVisionDark.IsChecked = true; break; }
                            case 0x1304: { ProArtHDRMode = 0x1300; HDRDolbyVision.IsChecked = true; HDRDolbyVisionBright.IsChecked = true; break; }
                            // No button is checked for an unknown code, so the bypass flag is
                            // lowered again.
                            default:
                                isBypassSetModeCommand = false;
                                break;
                        }
                    };
                    Dispatcher.Invoke(action3);
                }
                else if (DeviceStatus.Series == ProductLine.Ace)
                {
                    Action action3 = () =>
                    {
                        isBypassSetModeCommand = true;
                        // The richness byte extracted earlier is used directly as the combo index.
                        // Richness 3 selects the fourth item.
                        AceColorRichnessCombo.SelectedIndex = (int)CurrentSettings.ColorRichness;
                        switch (CurrentSettings.PresentMode)
                        {
                            case 1: { Cinema.IsChecked = true; break; }
                            case 2: { Scenery.IsChecked = true; break; }
                            case 3: { SRGB.IsChecked = true; break; }
                            case 4: { User.IsChecked = true; break; }
                            case 5: { Racing.IsChecked = true; break; }
                            case 6: { RTS.IsChecked = true; break; }
                            case 7: { FPS.IsChecked = true; break; }
                            case 8: { MOBA.IsChecked = true; break; }
                            // Codes 3 and 10 both show as SRGB, and unknown codes fall back to
                            // Racing as in the Gaming table.
                            case 10: { SRGB.IsChecked = true; break; }
                            case 11: { FPS1.IsChecked = true; break; }
                            case 12: { FPS2.IsChecked = true; break; }
                            case 13: { FPS3.IsChecked = true; break; }
                            case 18: { User2.IsChecked = true; break; }
                            case 19: { User3.IsChecked = true; break; }
                            default: { Racing.IsChecked = true; break; }
                        }

                        // Repositions the preset-mode icon after the checked button changes,
                        // inside the same UI-thread action.
                        SetPresetModeIconPosition();
                    };
                    Dispatcher.Invoke(action3);
                }
            }
            else
            {
                // HDR path for ProArt: the full 16-bit family/sub-mode code is used without
                // CheckAndSetSRGBMode or masking.
                if (DeviceStatus.Series == ProductLine.ProArt)
                {
                    UInt32 currentLocal = 0;
                    UInt32 maxData = 0;

                    if (CurrentSettings.ResetFlag)
                    {
                        CurrentSettings.ResetFlag = false;
                    }

                    // Four attempts (i = 0..3) with a Delay_Time pause after each failure. If all
                    // fail, currentLocal stays 0 and the switch falls to its default.
                    for (int i = 0; i <= 3; i++)
                    {
                        if (vcpAPI.GetDisplayMode(hMonitor, ref currentLocal, ref maxData, DeviceStatus.Series))
                        {
                            break;
                        }
                        else
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                    }
                    CurrentSettings.PresentMode = currentLocal;

                    // The high byte is the HDR family. For example, 0x1401 gives 0x14 = 20.
                    UInt32 tempCurrent = (currentLocal & 0xFF00) >> 8;
                    Action action = () =>
                    {
                        // Unlike the SDR branch, family 20 also checks HDRBlank here.
                        if (tempCurrent == 15 || tempCurrent == 16 || tempCurrent == 19 || tempCurrent == 20)
                            HDRBlank.IsChecked = true;
                    };
                    Dispatcher.Invoke(action);

                    Action action3 = () =>
                    {
                        isBypassSetModeCommand = true;
                        switch (CurrentSettings.PresentMode)
                        {
                            case 0x0F00: { ProArtHDRMode = 0x0F00; HDRPQDCI.IsChecked = true; HDROptimal.IsChecked = true; break; }
                            case 0x0F01: { ProArtHDRMode = 0x0F00; HDRPQDCI.IsChecked = true; HDROPTClip.IsChecked = true; break; }
                            case 0x0F02: { ProArtHDRMode = 0x0F00; HDRPQDCI.IsChecked = true; HDRBasic.IsChecked = true; break; }
                            case 0x1000: { ProArtHDRMode = 0x1000; HDRPQBT2020.IsChecked = true; HDROptimal.IsChecked = true; break; }
                            case 0x1001: { ProArtHDRMode = 0x1000; HDRPQBT2020.IsChecked = true; HDROPTClip.IsChecked = true; break; }
                            case 0x1002: { ProArtHDRMode = 0x1000; HDRPQBT2020.IsChecked = true; HDRBasic.IsChecked = true; break; }
                            case 0x1303: { ProArtHDRMode = 0x1300; HDRDolbyVision.IsChecked = true; HDRDolbyVisionDark.IsChecked = true; break; }
                            case 0x1304: { ProArtHDRMode = 0x1300; HDRDolbyVision.IsChecked = true; HDRDolbyVisionBright.IsChecked = true; break; }
                            // Family 0x14 checks only a sub-mode button and no family button.
                            case 0x1400: { ProArtHDRMode = 0x1400; HDROptimal.IsChecked = true; break; }
                            case 0x1401: { ProArtHDRMode = 0x1400; HDROPTClip.IsChecked = true; break; }
                            case 0x1402: { ProArtHDRMode = 0x1400; HDRBasic.IsChecked = true; break; }

                            // Unrecognised or unread codes still get a sub-mode (HDROptimal) but
                            // leave ProArtHDRMode unchanged.
                            default: { HDROptimal.IsChecked = true; break; }
                        }
                    };
                    Dispatcher.Invoke(action3);
                }
                else
                {
                    // In this branch the bypass flag is set on the calling thread, not inside a
                    // dispatcher action, before any mode button is checked.
                    isBypassSetModeCommand = true;
                    if (DeviceStatus.Series == ProductLine.MainStream || DeviceStatus.Series == ProductLine.Portable)
                    {
                        // MainStream/Portable in HDR always show RTS, whatever the monitor
                        // reports, because no mode is read for these series.
                        Action action12 = () =>
                        {
                            RTS.IsChecked = true;
                        };
                        Dispatcher.Invoke(action12);
                        // The three loaders run on the calling thread between dispatcher calls, so
                        // the group enabling below happens after the current values are loaded.
                        LoadContrast();
                        LoadSaturation();
                        LoadColorTemp();
                        Action action = () =>
                        {
                            // The AI button is disabled only when both AI flags are set, and is
                            // otherwise left unchanged. Only contrast, saturation, OD and colour
                            // temperature stay adjustable in HDR for these series, and Reset and
                            // Compare are disabled.
                            if (isAIModeEnable && isAiEngineReady)
                                Ai.IsEnabled = false;
                            SetBrightnessGroup(false);
                            SetContrastGroup(true);
                            SetSaturationGroup(true);
                            SetHueGroup(false);
                            SetBlueFilterGroup(false);
                            SetRedColorGroup(false);
                            SetGreenColorGroup(false);
                            SetBlueColorGroup(false);
                            SetODGroup(true);
                            SetASCRGroup(false);
                            SetShadowBoostGroup(false);
                            SetColorTempGroup(true);
                            Reset.IsEnabled = false;
                            Compare.IsEnabled = false;
                        };
                        Dispatcher.Invoke(action);
                    }
                    else if (DeviceStatus.Series == ProductLine.Ace)
                    {
                        Action action = () =>
                        {
                            // Ace moves its icon to the HDR layout before a mode is read.
                            SetAceHDRIconPosition(true);
                        };
                        Dispatcher.Invoke(action);
                        if (DisplayVariables.IsSupportAdvanceHDR)
                        {
                            // Advance HDR gives a value whose high byte is normally the family (1
                            // = HDR10 grid, 2 = Dolby grid) and whose low byte is the sub-mode.
                            UInt32 modeIndex = GetAdvanceHDRMode();
                            UInt32 hbIndex = (modeIndex & 0xFF00) >> 8;
                            // Plain codes 1–7 with no high byte are assigned a family by range.
                            // For example, modeIndex 6 gives hbIndex 2, the Dolby grid and
                            // DolbyDark. Code 8 or 9 with a zero high byte leaves hbIndex 0, which
                            // takes the HDR10 grid.
                            if (modeIndex == 1 || modeIndex == 2 || modeIndex == 3 || modeIndex == 4)
                                hbIndex = 1;
                            else if (modeIndex == 5 || modeIndex == 6 || modeIndex == 7)
                                hbIndex = 2;
                            Action action9 = () =>
                            {
                                isBypassSetModeCommand = true;
                                // Only hbIndex 2 selects the Dolby sub-mode grid. Every other
                                // family, including 0, uses the HDR10 grid.
                                if (hbIndex == 2)
                                {
                                    SetHDRDolbySubModeGrid(true);
                                    HDRDolbyVision.IsChecked = true;
                                }
                                else
                                {
                                    SetHDR10SubModeGrid(true);
                                    HDR.IsChecked = true;
                                }
                                // Only the low byte picks the sub-mode. For example, 0x0105 & 0xFF
                                // = 5 checks DolbyBright even though its high byte chose the HDR10
                                // grid.
                                switch (modeIndex & 0xFF)
                                {
                                    case 1: { HDRCinema.IsChecked = true; break; }//HDR True Black 400
                                    case 2: { HDRGaming.IsChecked = true; break; }//HDR True Black 500E
                                    case 3: { HDRConsole.IsChecked = true; break; }//HDR True Black 600E
                                    case 4: { HDR400.IsChecked = true; break; }//HDR10
                                    case 5: { DolbyBright.IsChecked = true; break; }//Dolby Vision Bright
                                    case 6: { DolbyDark.IsChecked = true; break; }//Dolby Vision Blackout
                                    case 7: { DolbyGaming.IsChecked = true; break; }//Dolby Vision Gaming
                                    case 8: { HDR500.IsChecked = true; break; }//HDR True Black 500
                                    case 9: { HDR600.IsChecked = true; break; }//HDR True Black 600
                                    // When no sub-mode button matches, the bypass flag is lowered,
                                    // while the family button checked above stays checked.
                                    default: { isBypassSetModeCommand = false; break; }
                                }
                                SetPresetModeIconPosition();
                            };
                            Dispatcher.Invoke(action9);
                        }
                        else
                        {
                            // Without advance HDR support, Ace only shows the generic HDR mode.
                            Action action9 = () =>
                            {
                                HDR.IsChecked = true;
                                SetPresetModeIconPosition();
                            };
                            Dispatcher.Invoke(action9);
                        }
                        // In HDR every Ace adjustment group is disabled, including the six-colour,
                        // richness and gamma groups, and the slider styles are reapplied after the
                        // groups are disabled.
                        Action action3 = () =>
                        {
                            if (isAIModeEnable && isAiEngineReady)
                                Ai.IsEnabled = false;
                            SetBrightnessGroup(false);
                            SetContrastGroup(false);
                            SetShadowBoostGroup(false);
                            SetBlueFilterGroup(false);
                            SetColorTempGroup(false);
                            SetRedColorGroup(false);
                            SetGreenColorGroup(false);
                            SetBlueColorGroup(false);
                            SetSaturationGroup(false);
                            SetAceSixColorSaturationGroup(false);
                            SetAceSixColorHueGroup(false);
                            SetAceColorRichnessGroup(false);
                            SetAceGammaGroup(false);
                            SetODGroup(false);
                            SetSliderBarStyle();
                            SetColorTempSliderBarStyle();
                            Reset.IsEnabled = false;
                            Compare.IsEnabled = false;
                        };
                        Dispatcher.Invoke(action3);
                    }
                    else
                    {
                        // Remaining series (Gaming and any others): the Racing label is hidden,
                        // and BackUp and BlankHDR are checked as the base state before the HDR
                        // button.
                        if (DisplayVariables.IsSupportAdvanceHDR)
                        {
                            Action action = () =>
                            {
                                RACINGModeName.Visibility = System.Windows.Visibility.Hidden;
                                BackUp.IsChecked = true;
                                BlankHDR.IsChecked = true;
                            };
                            Dispatcher.Invoke(action);
                            // The family is decoded as in the Ace branch, but only the family
                            // button is set here and no sub-mode button.
                            UInt32 modeIndex = GetAdvanceHDRMode();
                            UInt32 hbIndex = (modeIndex & 0xFF00) >> 8;
                            if (modeIndex == 1 || modeIndex == 2 || modeIndex == 3 || modeIndex == 4)
                                hbIndex = 1;
                            else if (modeIndex == 5 || modeIndex == 6 || modeIndex == 7)
                                hbIndex = 2;
                            Action action6 = () =>
                            {
                                if (hbIndex == 2)
                                {
                                    HDRDolbyVision.IsChecked = true;
                                }
                                else
                                {
                                    HDR.IsChecked = true;
                                }
                            };
                            Dispatcher.Invoke(action6);
                        }
                        else
                        {
                            Action action6 = () =>
                            {
                                HDR.IsChecked = true;
                            };
                            Dispatcher.Invoke(action6);
                        }
                        // As in the MainStream branch, values are loaded first, then contrast,
                        // saturation, OD and colour temperature are left adjustable.
                        LoadContrast();
                        LoadSaturation();
                        LoadColorTemp();
                        Action action7 = () =>
                        {
                            if (isAIModeEnable && isAiEngineReady)
                                Ai.IsEnabled = false;
                            SetBrightnessGroup(false);
                            SetContrastGroup(true);
                            SetSaturationGroup(true);
                            SetHueGroup(false);
                            SetBlueFilterGroup(false);
                            SetRedColorGroup(false);
                            SetGreenColorGroup(false);
                            SetBlueColorGroup(false);
                            SetODGroup(true);
                            SetASCRGroup(false);
                            SetShadowBoostGroup(false);
                            SetColorTempGroup(true);
                            Reset.IsEnabled = false;
                            Compare.IsEnabled = false;
                        };
                        Dispatcher.Invoke(action7);
                    }

                    // InitialFlag is cleared only on this non-ProArt HDR path.
                    CurrentSettings.InitialFlag = false;
                }
            }
            Log.Information("[DisplayWidgetCenter::LoadMode] End !!");
        }
        /// <summary>
        /// ProArt only: enables the input-range items and gates the localized "SDI Full" item on
        /// whether any capability config lists an SDI range.
        /// </summary>
        private void SetInputRangeComboBoxStatus()
        {
            if (DeviceStatus.Series != ProductLine.ProArt)
                return;

            bool isSDIFullExist = false;

            Action deviceAction1 = () =>
            {
                // The search stops at the first config whose InputRange contains "SDI".
                foreach (CapabilityConfigManager capConfigBase in CapabilityConfigManager.AllCapConfigList)
                {
                    if (capConfigBase.InputRange.Contains("SDI"))
                    {
                        isSDIFullExist = true;
                        break;
                    }
                }

                // Each item is enabled first. When the item whose text equals the localized
                // "SDIFull_String" entry is reached, its state is set from the search and the loop
                // stops, so items after it are not touched in this pass.
                foreach (var item in ProArtInputRangeCombo.Items)
                {
                    if (item is ComboBoxItem)
                    {
                        ComboBoxItem comboBoxItem = item as ComboBoxItem;
                        comboBoxItem!.IsEnabled = true;
                    }

                    if (item is ComboBoxItem && (item as ComboBoxItem)!.Content.ToString() == DeviceStatus.DeviceLanguageDictionary["SDIFull_String"] as string)
                    {
                        ComboBoxItem comboBoxItem = item as ComboBoxItem;
                        comboBoxItem!.IsEnabled = isSDIFullExist;
                        break;
                    }
                }
            };
            Dispatcher.Invoke(deviceAction1);
        }
        /// <summary>
        /// Gaming only: the dynamic shadow-boost checkbox is enabled exactly when the display
        /// reports support for it.
        /// </summary>
        private void GetGamingShadowBoostStatus()
        {
            if (DeviceStatus.Series != ProductLine.Gaming)
                return;

            Action deviceAction = () =>
            {
                ShadowBoostDynamicCB.IsEnabled = DisplayVariables.IsSupportDynamicShadowBoost;
            };
            Dispatcher.Invoke(deviceAction);
        }
        /// <summary>
        /// ProArt only: gamma choices depend on whether the Racing button is checked. It is checked
        /// for ProArt modes 10, 31 and 32 in LoadMode.
        /// </summary>
        private void GetProArtGammaStatus()
        {
            if (DeviceStatus.Series != ProductLine.ProArt)
                return;

            Action update = () =>
            {
                // IsChecked is a nullable bool, so an indeterminate state counts as not checked.
                if (Racing.IsChecked.GetValueOrDefault())
                {
                    // With Racing checked, every item is enabled and then the 1.8, 2.0 and 2.4
                    // entries, matched by their text, are disabled.
                    foreach (var item in ProArtGammaCombo.Items)
                    {
                        if (item is ComboBoxItem)
                        {
                            ComboBoxItem comboBoxItem = item as ComboBoxItem;
                            comboBoxItem!.IsEnabled = true;
                        }

                        if (item is ComboBoxItem && (item as ComboBoxItem)!.Content.ToString() == "1.8")
                        {
                            ComboBoxItem comboBoxItem = item as ComboBoxItem;
                            comboBoxItem!.IsEnabled = false;
                        }
                        else if (item is ComboBoxItem && (item as ComboBoxItem)!.Content.ToString() == "2.0")
                        {
                            ComboBoxItem comboBoxItem = item as ComboBoxItem;
                            comboBoxItem!.IsEnabled = false;
                        }
                        else if (item is ComboBoxItem && (item as ComboBoxItem)!.Content.ToString() == "2.4")
                        {
                            ComboBoxItem comboBoxItem = item as ComboBoxItem;
                            comboBoxItem!.IsEnabled = false;
                        }
                    }
                }
                else
                {
                    // In any other mode, every gamma item is re-enabled, undoing the Racing
                    // restriction.
                    foreach (var item in ProArtGammaCombo.Items)
                    {
                        if (item is ComboBoxItem)
                        {
                            ComboBoxItem comboBoxItem = item as ComboBoxItem;
                            comboBoxItem!.IsEnabled = true;
                        }
                    }
                }
            };
            Dispatcher.Invoke(update);
        }
    }
}
