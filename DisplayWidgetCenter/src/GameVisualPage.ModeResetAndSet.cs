/*
 * Reads the monitor's current picture mode back into this page and switches between modes.
 * Mode_Reset raises CurrentSettings.InitialFlag for its whole run. It reads the color-richness
 * byte for Ace and STD, then calls the per-setting Load methods picked by product series and
 * PresentMode. After that it marshals panel visibility and the red/green/blue control state onto
 * the dispatcher, takes a settings backup and may queue a sync to other monitors.
 * SavePreModeAndSetNextMode and StayPreMode set UserVariables.UIsPreviousOrNextMode and
 * UIsSettingsChanged and then call SetMode. SetMode checks the matching mode radio button and
 * calls SetBackToPreSettings and SetSplendidMode only when that flag is 2.
 */
using System;
using H.Pipes;
using System.Diagnostics;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Linq;
using CommunityToolkit.Mvvm.Input;
using System.Threading;
using System.Diagnostics.Eventing.Reader;
using System.Windows.Threading;
using Newtonsoft.Json;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Timers;
using System.Windows.Interop;
using WPFLocalizeExtension.Engine;
using Serilog;
using HidLibrary;
using System.Windows.Automation;
using DisplayWidget.AIGameVisual;
using Point = System.Windows.Point;

#pragma warning disable 162
#pragma warning disable CS0618
#pragma warning disable CS1998
#pragma warning disable SYSLIB0014

namespace DisplayWidgetCenter
{
    public partial class GameVisualPage : BasePage
    {
        #region Mode Settings Functions

        /// <summary>
        /// Refreshes the page from the mode the monitor is in now, PresentMode, using the series in
        /// DeviceStatus. Each Load call refreshes one setting, and the switch arms decide which
        /// settings apply to a mode. The method has no catch, so an exception from a Load call
        /// reaches the caller. The backup at the end and the mode sync after it are then skipped.
        /// </summary>
        private void Mode_Reset()
        {

            // Stays raised for the whole refresh. The finally block lowers it again, even when a
            // Load call or a dispatcher call throws.
            CurrentSettings.InitialFlag = true;
            try
            {
                // Only Ace and STD read color richness here. The other series leave
                // CurrentSettings.ColorRichness as it was.
                if (DeviceStatus.Series == ProductLine.Ace ||
                    DeviceStatus.Series == ProductLine.STD)
                {
                    // Both start at zero. If every read attempt fails, csMode stays 0 and the
                    // color richness computed below becomes 0.
                    uint csMode = 0x00;
                    uint csModeLegacy = 0x00;

                    int times = 0;
                    // With times running 0 through 20, the loop makes at most 21 attempts, one
                    // right after another with no delay between them. It stops at the first call
                    // that returns true.
                    while (times <= 20)
                    {
                        // GetDisplayMode fills csMode and csModeLegacy through ref. Only csMode is
                        // used afterwards.
                        if (vcpAPI.GetDisplayMode(hMonitor, ref csMode, ref csModeLegacy, DeviceStatus.Series))
                        {
                            break;
                        }

                        times += 1;
                    }

                    // Keeps bits 8 to 15 of csMode. For example, csMode 0x0302 gives (0x0302 &
                    // 0xFF00) = 0x0300, and shifting right by 8 gives 3. The combo box is later
                    // set to index 3.
                    CurrentSettings.ColorRichness = (csMode & 0xFF00u) >> 8;
                }

                // STD uses its own mode numbering below. This differs from Ace, which goes to the
                // else branch, even though both series read color richness above.
                if (DeviceStatus.Series == ProductLine.STD)
                {
                    // Each case lists the settings shown for that STD mode. A mode value without a
                    // case falls to default, which loads nothing.
                    switch (CurrentSettings.PresentMode)
                    {
                        // Modes 1, 2, 6 and 7 load the same settings in the same order. Mode 4
                        // loads the same set with LoadColorTemp moved after LoadVividPixel.
                        case 1:
                        {
                            LoadBrightness();
                            LoadContrast();
                            LoadSaturation();
                            LoadColorTemp();
                            LoadShadowBoost();
                            LoadVividPixel();

                            // Overdrive and ASCR are loaded only when DisplayVariables reports the
                            // panel supports them. This keeps the page from querying controls the
                            // panel lacks.
                            if (DisplayVariables.IsSupportOD) LoadOD();
                            if (DisplayVariables.IsSupportASCR) LoadASCR();
                            // ToUpper makes the match case-insensitive, and Contains matches "VG"
                            // anywhere in the device name. Names that match skip both the
                            // six-color saturation and the gaming gamma loaders.
                            if (!DeviceStatus.DeviceName.ToUpper().Contains("VG"))
                            {
                                LoadAceSixColorSaturation();
                                LoadGammaComboForGaming();
                            }

                            break;
                        }
                        // Loads the same set as mode 1.
                        case 2:
                        {
                            LoadBrightness();
                            LoadContrast();
                            LoadSaturation();
                            LoadColorTemp();
                            LoadShadowBoost();
                            LoadVividPixel();

                            if (DisplayVariables.IsSupportOD) LoadOD();
                            if (DisplayVariables.IsSupportASCR) LoadASCR();
                            if (!DeviceStatus.DeviceName.ToUpper().Contains("VG"))
                            {
                                LoadAceSixColorSaturation();
                                LoadGammaComboForGaming();
                            }

                            break;
                        }
                        // Mode 3 has a reduced set: only brightness and vivid pixel, plus
                        // overdrive when supported.
                        case 3:
                        {
                            LoadBrightness();
                            LoadVividPixel();

                            if (DisplayVariables.IsSupportOD) LoadOD();

                            break;
                        }
                        // Loads the same set as mode 1, except that LoadColorTemp runs after
                        // LoadVividPixel.
                        case 4:
                        {
                            LoadBrightness();
                            LoadContrast();
                            LoadSaturation();
                            LoadShadowBoost();
                            LoadVividPixel();
                            LoadColorTemp();

                            if (DisplayVariables.IsSupportOD) LoadOD();
                            if (DisplayVariables.IsSupportASCR) LoadASCR();
                            if (!DeviceStatus.DeviceName.ToUpper().Contains("VG"))
                            {
                                LoadAceSixColorSaturation();
                                LoadGammaComboForGaming();
                            }

                            break;
                        }
                        // Mode 5 depends on HDR and power saving. When HDR is enabled, neither
                        // branch runs and no setting is loaded.
                        case 5:
                        {
                            // PowerSavingMode //
                            if (!DisplayVariables.IsEnableHDR && !DisplayVariables.IsPowerSavingMode)
                            {
                                // This is the full set for mode 5. It is the only STD mode that
                                // also loads the blue-light filter.
                                LoadBrightness();
                                LoadContrast();
                                LoadSaturation();
                                LoadBLFilter();
                                LoadShadowBoost();
                                LoadVividPixel();
                                LoadColorTemp();

                                if (DisplayVariables.IsSupportOD) LoadOD();
                                if (DisplayVariables.IsSupportASCR) LoadASCR();
                                if (!DeviceStatus.DeviceName.ToUpper().Contains("VG"))
                                {
                                    LoadAceSixColorSaturation();
                                    LoadGammaComboForGaming();
                                }
                            }
                            else if (!DisplayVariables.IsEnableHDR && DisplayVariables.IsPowerSavingMode)
                            {
                                // With power saving on, only brightness and contrast are loaded,
                                // plus gaming gamma for names without "VG".
                                LoadBrightness();
                                LoadContrast();
                                if (!DeviceStatus.DeviceName.ToUpper().Contains("VG")) LoadGammaComboForGaming();
                            }
                            break;
                        }
                        // Loads the same set as mode 4.
                        case 6:
                        {
                            LoadBrightness();
                            LoadContrast();
                            LoadSaturation();
                            LoadShadowBoost();
                            LoadVividPixel();
                            LoadColorTemp();

                            if (DisplayVariables.IsSupportOD) LoadOD();
                            if (DisplayVariables.IsSupportASCR) LoadASCR();
                            if (!DeviceStatus.DeviceName.ToUpper().Contains("VG"))
                            {
                                LoadAceSixColorSaturation();
                                LoadGammaComboForGaming();
                            }

                            break;
                        }
                        // Loads the same set as mode 4.
                        case 7:
                        {
                            LoadBrightness();
                            LoadContrast();
                            LoadSaturation();
                            LoadShadowBoost();
                            LoadVividPixel();
                            LoadColorTemp();

                            if (DisplayVariables.IsSupportOD) LoadOD();
                            if (DisplayVariables.IsSupportASCR) LoadASCR();
                            if (!DeviceStatus.DeviceName.ToUpper().Contains("VG"))
                            {
                                LoadAceSixColorSaturation();
                                LoadGammaComboForGaming();
                            }

                            break;
                        }
                        // Mode 8 loads no saturation, shadow boost, vivid pixel or six-color
                        // saturation. Gaming gamma is still loaded for names without "VG".
                        case 8:
                        {
                            LoadBrightness();
                            LoadContrast();
                            LoadColorTemp();
                            if (DisplayVariables.IsSupportOD) LoadOD();
                            if (DisplayVariables.IsSupportASCR) LoadASCR();
                            if (!DeviceStatus.DeviceName.ToUpper().Contains("VG")) LoadGammaComboForGaming();

                            break;
                        }
                        // Loads nothing. It only shows the control panels and enables the mode
                        // buttons. The shared visibility block after the series branches then runs
                        // as well.
                        default: // Other Modes
                        {
                            // Dispatcher.Invoke runs the lambda synchronously on the UI thread.
                            // This lets Mode_Reset touch WPF elements even when it runs on another
                            // thread.
                            this.Dispatcher.Invoke(() =>
                            {
                                Loading.Visibility = Visibility.Hidden;
                                STDLoading.Visibility = Visibility.Hidden;
                                ControlGrid.Visibility = Visibility.Visible;
                                Import.Visibility = Visibility.Visible;
                                Export.Visibility = Visibility.Visible;
                                SetIntroductionImage(true);
                                SetAllSplendidModeEnable(true);
                                return;
                            });
                            break;
                        }
                    }

                    // Runs for every STD mode, including default. The combo box index is the
                    // color-richness value read at the top of the method.
                    this.Dispatcher.Invoke(() =>
                    {
                        AceColorRichnessCombo.SelectedIndex = (int)CurrentSettings.ColorRichness;
                        return;
                    }); // Load Color Richness info for Ui Combo
                }
                else
                {
                    // Non-STD series are handled one by one. A series that is none of Ace,
                    // MainStream, Portable or ProArt loads nothing here but still reaches the
                    // shared block below.
                    if (DeviceStatus.Series == ProductLine.Ace)
                    {
                        // Saturation and hue are loaded for every Ace mode before the HDR check,
                        // so they refresh even while HDR is on.
                        LoadSaturation();
                        LoadHue();

                        // While HDR is enabled, Ace loads no mode-specific setting and never sets
                        // the color-richness combo box.
                        if (!DisplayVariables.IsEnableHDR)
                        {
                            switch (CurrentSettings.PresentMode)
                            {
                                // Modes 3 and 10 share a minimal set. They are also the modes that
                                // the color-temperature block below treats as having fixed RGB.
                                case 3:
                                case 10:
                                {
                                    LoadBrightness();
                                    LoadVividPixel();
                                    break;
                                }
                                // Mode 8 reads the individual red, green and blue values only when
                                // the color temperature is the user setting. The RGB sliders have
                                // nothing to show otherwise.
                                case 8:
                                {
                                    LoadBrightness();
                                    LoadContrast();
                                    LoadColorTemp();
                                    if (DisplayVariables.IsColorTempUser)
                                    {
                                        LoadRed();
                                        LoadGreen();
                                        LoadBlue();
                                    }
                                    LoadAceGamma();
                                    LoadVividPixel();

                                    // Color Richness Setting Sync
                                    this.Dispatcher.Invoke(() =>
                                    {
                                        // Ace sets the combo box inside each mode case rather than
                                        // once after the switch. So modes 3, 10 and the default
                                        // case leave it untouched.
                                        AceColorRichnessCombo.SelectedIndex = (int)CurrentSettings.ColorRichness;
                                        return;
                                    }); // Load Color Richness info for Ui Combo
                                    break;
                                }
                                // Modes 4, 18 and 19 load the full Ace set: RGB when the user
                                // color temperature is active, overdrive when supported, and
                                // six-color saturation and hue, gamma and vivid pixel.
                                case 4:
                                case 18:
                                case 19:
                                {
                                    LoadBrightness();
                                    LoadContrast();
                                    LoadShadowBoost();

                                    LoadColorTemp();
                                    if (DisplayVariables.IsColorTempUser)
                                    {
                                        LoadRed();
                                        LoadGreen();
                                        LoadBlue();
                                    }

                                    if (DisplayVariables.IsSupportOD) LoadOD();

                                    LoadAceSixColorSaturation();
                                    LoadAceSixColorHue();
                                    LoadAceGamma();
                                    LoadVividPixel();

                                    // Color Richness Setting Sync
                                    this.Dispatcher.Invoke(() =>
                                    {
                                        AceColorRichnessCombo.SelectedIndex = (int)CurrentSettings.ColorRichness;
                                        return;
                                    }); // Load Color Richness info for Ui Combo
                                    break;
                                }
                                // Mode 11 loads the same set as modes 4, 18 and 19, plus the
                                // blue-light filter.
                                case 11:
                                {
                                    LoadBrightness();
                                    LoadContrast();
                                    LoadShadowBoost();
                                    LoadBLFilter();
                                    LoadColorTemp();
                                    if (DisplayVariables.IsColorTempUser)
                                    {
                                        LoadRed();
                                        LoadGreen();
                                        LoadBlue();
                                    }
                                    if (DisplayVariables.IsSupportOD) LoadOD();

                                    LoadAceSixColorSaturation();
                                    LoadAceSixColorHue();
                                    LoadAceGamma();
                                    LoadVividPixel();

                                    // Color Richness Setting Sync
                                    this.Dispatcher.Invoke(() =>
                                    {
                                        AceColorRichnessCombo.SelectedIndex = (int)CurrentSettings.ColorRichness;
                                        return;
                                    }); // Load Color Richness info for Ui Combo
                                    break;
                                }
                                // Modes 12 and 13 load the same set as modes 4, 18 and 19.
                                case 12:
                                case 13:
                                {
                                    LoadBrightness();
                                    LoadContrast();
                                    LoadShadowBoost();
                                    LoadColorTemp();
                                    if (DisplayVariables.IsColorTempUser)
                                    {
                                        LoadRed();
                                        LoadGreen();
                                        LoadBlue();
                                    }

                                    if (DisplayVariables.IsSupportOD) LoadOD();

                                    LoadAceSixColorSaturation();
                                    LoadAceSixColorHue();
                                    LoadAceGamma();
                                    LoadVividPixel();

                                    // Color Richness Setting Sync
                                    this.Dispatcher.Invoke(() =>
                                    {
                                        AceColorRichnessCombo.SelectedIndex = (int)CurrentSettings.ColorRichness;
                                        return;
                                    }); // Load Color Richness info for Ui Combo
                                    break;
                                }
                                // This is an Ace mode number with no case. It loads nothing and
                                // only restores the panels and mode buttons.
                                default:
                                {
                                    this.Dispatcher.Invoke(() =>
                                    {
                                        Loading.Visibility = Visibility.Hidden;
                                        STDLoading.Visibility = Visibility.Hidden;
                                        ControlGrid.Visibility = Visibility.Visible;
                                        Import.Visibility = Visibility.Visible;
                                        Export.Visibility = Visibility.Visible;
                                        SetIntroductionImage(true);
                                        SetAllSplendidModeEnable(true);
                                        return;
                                    });
                                    break;
                                }
                            }
                        }
                    }
                    else if (DeviceStatus.Series == ProductLine.MainStream)
                    {
                        // MainStream calls LoadOD and LoadASCR with no IsSupportOD or
                        // IsSupportASCR check, unlike STD and Ace.
                        switch (CurrentSettings.PresentMode)
                        {
                            // Modes 1, 2, 6 and 8 load the same set in the same order. Mode 5
                            // loads the same set with LoadASCR moved to the end.
                            case 1:
                            {
                                LoadBrightness();
                                LoadContrast();
                                LoadSaturation();
                                LoadOD();
                                LoadASCR();
                                LoadColorTemp();
                                break;
                            }
                            // Loads the same set as mode 1.
                            case 2:
                            {
                                LoadBrightness();
                                LoadContrast();
                                LoadSaturation();
                                LoadOD();
                                LoadASCR();
                                LoadColorTemp();
                                break;
                            }
                            // Mode 3 loads only overdrive.
                            case 3:
                            {
                                LoadOD();
                                break;
                            }
                            // This is the MainStream power-saving mode. While HDR is enabled,
                            // neither branch runs and nothing is loaded.
                            case 4:
                            {
                                // PowerSavingMode //
                                if (!DisplayVariables.IsEnableHDR && !DisplayVariables.IsPowerSavingMode)
                                {
                                    // This full set adds the blue-light filter and leaves out
                                    // saturation and ASCR.
                                    LoadBrightness();
                                    LoadContrast();
                                    LoadOD();
                                    LoadBLFilter();
                                    LoadColorTemp();
                                }
                                else if (!DisplayVariables.IsEnableHDR && DisplayVariables.IsPowerSavingMode)
                                {
                                    // With power saving on, only brightness is loaded.
                                    LoadBrightness();
                                }

                                break;
                            }
                            // Loads the same set as mode 1, with LoadASCR last.
                            case 5:
                            {
                                LoadBrightness();
                                LoadContrast();
                                LoadSaturation();
                                LoadOD();
                                LoadColorTemp();
                                LoadASCR();
                                break;
                            }
                            // Loads the same set as mode 1.
                            case 6:
                            {
                                LoadBrightness();
                                LoadContrast();
                                LoadSaturation();
                                LoadOD();
                                LoadASCR();
                                LoadColorTemp();
                                break;
                            }
                            // Mode 7 loads brightness and overdrive only.
                            case 7:
                            {
                                LoadBrightness();
                                LoadOD();
                                break;
                            }
                            // Loads the same set as mode 1.
                            case 8:
                            {
                                LoadBrightness();
                                LoadContrast();
                                LoadSaturation();
                                LoadOD();
                                LoadASCR();
                                LoadColorTemp();
                                break;
                            }
                            // This is a MainStream mode number with no case. It loads nothing and
                            // only restores the panels and mode buttons.
                            default: // Other Modes
                            {
                                this.Dispatcher.Invoke(() =>
                                {
                                    Loading.Visibility = Visibility.Hidden;
                                    STDLoading.Visibility = Visibility.Hidden;
                                    ControlGrid.Visibility = Visibility.Visible;
                                    Import.Visibility = Visibility.Visible;
                                    Export.Visibility = Visibility.Visible;
                                    SetIntroductionImage(true);
                                    SetAllSplendidModeEnable(true);
                                    return;
                                });
                                break;
                            }
                        }
                    }
                    else if (DeviceStatus.Series == ProductLine.Portable)
                    {
                        // Portable uses the MainStream mode numbering. However, its power-saving
                        // mode is 5, and mode 4 here is a full mode that includes the blue-light
                        // filter.
                        switch (CurrentSettings.PresentMode)
                        {
                            // Modes 1, 2, 6, 7 and 8 load the same set in the same order.
                            case 1:
                            {
                                LoadBrightness();
                                LoadContrast();
                                LoadSaturation();
                                LoadOD();
                                LoadASCR();
                                LoadColorTemp();
                                break;
                            }
                            // Loads the same set as mode 1.
                            case 2:
                            {
                                LoadBrightness();
                                LoadContrast();
                                LoadSaturation();
                                LoadOD();
                                LoadASCR();
                                LoadColorTemp();
                                break;
                            }
                            // Mode 3 loads brightness and overdrive only.
                            case 3:
                            {
                                LoadBrightness();
                                LoadOD();
                                break;
                            }
                            // This is the mode 1 set plus the blue-light filter.
                            case 4:
                            {
                                LoadBrightness();
                                LoadContrast();
                                LoadSaturation();
                                LoadOD();
                                LoadBLFilter();
                                LoadASCR();
                                LoadColorTemp();
                                break;
                            }
                            // This is the Portable power-saving mode. While HDR is enabled,
                            // neither branch runs and nothing is loaded.
                            case 5:
                            {
                                // PowerSavingMode //
                                if (!DisplayVariables.IsEnableHDR && !DisplayVariables.IsPowerSavingMode)
                                {
                                    // This is the largest Portable set, the only one that adds
                                    // shadow boost.
                                    LoadBrightness();
                                    LoadContrast();
                                    LoadSaturation();
                                    LoadOD();
                                    LoadASCR();
                                    LoadBLFilter();
                                    LoadShadowBoost();
                                    LoadColorTemp();
                                }
                                else if (!DisplayVariables.IsEnableHDR && DisplayVariables.IsPowerSavingMode)
                                {
                                    // With power saving on, only brightness is loaded.
                                    LoadBrightness();
                                }
                                break;
                            }
                            // Loads the same set as mode 1.
                            case 6:
                            {
                                LoadBrightness();
                                LoadContrast();
                                LoadSaturation();
                                LoadOD();
                                LoadASCR();
                                LoadColorTemp();
                                break;
                            }
                            // Loads the same set as mode 1.
                            case 7:
                            {
                                LoadBrightness();
                                LoadContrast();
                                LoadSaturation();
                                LoadOD();
                                LoadASCR();
                                LoadColorTemp();
                                break;
                            }
                            // Loads the same set as mode 1.
                            case 8:
                            {
                                LoadBrightness();
                                LoadContrast();
                                LoadSaturation();
                                LoadOD();
                                LoadASCR();
                                LoadColorTemp();
                                break;
                            }
                            default: // Other Modes
                            {
                                this.Dispatcher.Invoke(() =>
                                {
                                    Loading.Visibility = Visibility.Hidden;
                                    STDLoading.Visibility = Visibility.Hidden;
                                    ControlGrid.Visibility = Visibility.Visible;
                                    Import.Visibility = Visibility.Visible;
                                    Export.Visibility = Visibility.Visible;
                                    SetIntroductionImage(true);
                                    SetAllSplendidModeEnable(true);
                                    return;
                                });
                                break;
                            }
                        }
                    }
                    else if (DeviceStatus.Series == ProductLine.ProArt)
                    {
                        // ProArt has no HDR or power-saving checks here. Each case always loads
                        // its full list, and RGB gain and offset are loaded whatever the
                        // color-temperature setting is.
                        switch (CurrentSettings.PresentMode)
                        {
                            // Mode 1 loads the complete list: color, gamma, RGB gain and offset,
                            // sharpness, input range, blue-light filter, signal and backlight. It
                            // is the only ProArt case that includes the blue-light filter.
                            case 1:
                            {
                                LoadBrightness();
                                LoadContrast();
                                LoadSaturation();
                                LoadHue();
                                LoadOD();
                                LoadColorTemp();
                                LoadGamma();
                                LoadRed();
                                LoadGreen();
                                LoadBlue();
                                LoadRedOffset();
                                LoadGreenOffset();
                                LoadBlueOffset();
                                LoadSharpness();
                                LoadInputRange();
                                LoadBLFilter();
                                LoadSignal();
                                LoadBacklight();
                                break;
                            }
                            // Mode 5 loads no brightness, color, gamma or RGB values. It loads
                            // only contrast, overdrive and the signal-related settings.
                            case 5:
                            {
                                LoadContrast();
                                LoadOD();
                                LoadSharpness();
                                LoadInputRange();
                                LoadSignal();
                                LoadBacklight();
                                break;
                            }
                            // Mode 8 loads RGB gain and offset but no color temperature, gamma or
                            // input range.
                            case 8:
                            {
                                LoadBrightness();
                                LoadContrast();
                                LoadSaturation();
                                LoadHue();
                                LoadOD();
                                LoadRed();
                                LoadGreen();
                                LoadBlue();
                                LoadRedOffset();
                                LoadGreenOffset();
                                LoadBlueOffset();
                                LoadSharpness();
                                LoadSignal();
                                LoadBacklight();
                                break;
                            }
                            // Mode 9 adds color temperature to the mode 8 list.
                            case 9:
                            {
                                LoadBrightness();
                                LoadContrast();
                                LoadSaturation();
                                LoadHue();
                                LoadOD();
                                LoadColorTemp();
                                LoadRed();
                                LoadGreen();
                                LoadBlue();
                                LoadRedOffset();
                                LoadGreenOffset();
                                LoadBlueOffset();
                                LoadSharpness();
                                LoadSignal();
                                LoadBacklight();
                                break;
                            }
                            // Modes 10, 31 and 32 load the same list. It is mode 9's list plus
                            // input range. SetMode maps all three to the Racing button with
                            // different sub-options.
                            case 10:
                            case 31:
                            case 32:
                            {
                                LoadBrightness();
                                LoadContrast();
                                LoadSaturation();
                                LoadHue();
                                LoadOD();
                                LoadColorTemp();
                                LoadRed();
                                LoadGreen();
                                LoadBlue();
                                LoadRedOffset();
                                LoadGreenOffset();
                                LoadBlueOffset();
                                LoadSharpness();
                                LoadInputRange();
                                LoadSignal();
                                LoadBacklight();
                                break;
                            }
                            // Mode 11 loads the same list as mode 9.
                            case 11:
                            {
                                LoadBrightness();
                                LoadContrast();
                                LoadSaturation();
                                LoadHue();
                                LoadOD();
                                LoadColorTemp();
                                LoadRed();
                                LoadGreen();
                                LoadBlue();
                                LoadRedOffset();
                                LoadGreenOffset();
                                LoadBlueOffset();
                                LoadSharpness();
                                LoadSignal();
                                LoadBacklight();
                                break;
                            }
                            // Mode 14 is the one full list that leaves out overdrive. It loads
                            // gamma and input range.
                            case 14:
                            {
                                LoadBrightness();
                                LoadContrast();
                                LoadSaturation();
                                LoadHue();
                                LoadColorTemp();
                                LoadGamma();
                                LoadRed();
                                LoadGreen();
                                LoadBlue();
                                LoadRedOffset();
                                LoadGreenOffset();
                                LoadBlueOffset();
                                LoadSharpness();
                                LoadInputRange();
                                LoadSignal();
                                LoadBacklight();
                                break;
                            }
                            // These mode values all share one reduced list: brightness, RGB gain,
                            // sharpness, input range, signal and backlight. They load no contrast,
                            // color temperature or offsets.
                            case 3840:
                            case 3841:
                            case 3842:
                            case 4096:
                            case 4097:
                            case 4098:
                            case 4607:
                            case 4863:
                            case 4867:
                            case 4868:
                            case 5120:
                            case 5121:
                            case 5122:
                            {
                                LoadBrightness();
                                LoadRed();
                                LoadGreen();
                                LoadBlue();
                                LoadSharpness();
                                LoadInputRange();
                                LoadSignal();
                                LoadBacklight();
                                break;
                            }
                            // Modes 22, 23 and 30 load the same full list as mode 1, without the
                            // blue-light filter. SetMode maps them to the User, User2 and User3
                            // buttons.
                            case 22:
                            case 23:
                            case 30:
                            {
                                LoadBrightness();
                                LoadContrast();
                                LoadSaturation();
                                LoadHue();
                                LoadOD();
                                LoadColorTemp();
                                LoadGamma();
                                LoadRed();
                                LoadGreen();
                                LoadBlue();
                                LoadRedOffset();
                                LoadGreenOffset();
                                LoadBlueOffset();
                                LoadSharpness();
                                LoadInputRange();
                                LoadSignal();
                                LoadBacklight();
                                break;
                            }
                            // Unlike the other series, an unmatched ProArt mode hides the control
                            // grid and the import and export buttons and switches to the loading
                            // style. The shared block below still runs afterwards.
                            default: // Other Modes
                            {
                                this.Dispatcher.Invoke(() =>
                                {
                                    ControlGrid.Visibility = Visibility.Hidden;
                                    Import.Visibility = Visibility.Hidden;
                                    Export.Visibility = Visibility.Hidden;
                                    SetIntroductionImage(false);
                                    SetLoadingStyle(true);
                                    return;
                                });
                                break;
                            }
                        }
                    }
                }

                // This is the only series and mode pair that keeps the mode buttons disabled. It
                // applies to STD mode 5 with HDR or power saving active, which is the case where
                // only a few settings, or none, were loaded above.
                if (DeviceStatus.Series == ProductLine.STD &&
                    CurrentSettings.PresentMode == 5u &&
                    (DisplayVariables.IsEnableHDR || DisplayVariables.IsPowerSavingMode))
                {
                    // Clears the loading style and shows the panels, as the normal path does, but
                    // passes false so the mode buttons stay disabled.
                    this.Dispatcher.Invoke(() =>
                    {
                        // PowerSavingMode //
                        SetLoadingStyle(false);
                        ControlGrid.Visibility = Visibility.Visible;
                        Import.Visibility = Visibility.Visible;
                        Export.Visibility = Visibility.Visible;
                        SetIntroductionImage(true);
                        SetAllSplendidModeEnable(false);
                        return;
                    });
                }
                else
                {
                    // Runs for every other series and mode, including the default cases above.
                    // This leaves the page visible with the mode buttons enabled.
                    this.Dispatcher.Invoke(() =>
                    {
                        // Normal Mode //
                        SetLoadingStyle(false);
                        ControlGrid.Visibility = Visibility.Visible;
                        Import.Visibility = Visibility.Visible;
                        Export.Visibility = Visibility.Visible;
                        SetIntroductionImage(true);
                        SetAllSplendidModeEnable(true);
                        return;
                    });
                }

                // ColorTemp Setting
                // Control UI ColorTemp Setting UI enable/disable
                if (DeviceStatus.Series != ProductLine.ProArt &&
                    CurrentSettings.PresentMode != 3u &&
                    CurrentSettings.PresentMode != 10u)
                {
                    // This covers non-ProArt modes other than 3 and 10. The RGB groups are
                    // disabled when the color temperature is not the user setting. They are
                    // enabled, after the RGB values are read, only when HDR and power saving are
                    // both off. If the user setting is active while HDR or power saving is on,
                    // neither branch runs and the groups keep their previous state.
                    if (!DisplayVariables.IsColorTempUser)
                    {
                        // Disables all three RGB groups, then restyles the sliders. The style
                        // calls come after the enable changes so they can use the new state.
                        this.Dispatcher.Invoke(() =>
                        {
                            SetRedColorGroup(false);
                            SetGreenColorGroup(false);
                            SetBlueColorGroup(false);
                            SetSliderBarStyle();
                            SetColorTempSliderBarStyle();
                            return;
                        });
                    }
                    else if (!DisplayVariables.IsEnableHDR && !DisplayVariables.IsPowerSavingMode)
                    {
                        // Set Initial ColorTemp Red/Green/Blue Setting Value By VCP Value
                        LoadRed();
                        // The RGB values are read before the dispatcher call, so the sliders
                        // already hold current values when their groups are enabled. For Ace modes
                        // that already called LoadRed, LoadGreen and LoadBlue, this reads them a
                        // second time.
                        LoadGreen();
                        LoadBlue();

                        // Enables the groups and then restyles the sliders, in the same order as
                        // the disabled branch.
                        this.Dispatcher.Invoke(() =>
                        {
                            // Control UI Red/Green/Blue Setting Enable/Disable
                            SetRedColorGroup(true);
                            SetGreenColorGroup(true);
                            SetBlueColorGroup(true);
                            SetSliderBarStyle();
                            SetColorTempSliderBarStyle();
                            return;
                        });
                        
                    }
                }
                else if (DeviceStatus.Series != ProductLine.ProArt)
                {
                    // This covers non-ProArt modes 3 and 10. The RGB groups are always disabled
                    // there, whatever the color-temperature setting is.
                    this.Dispatcher.Invoke(() =>
                    {
                        SetRedColorGroup(false);
                        SetGreenColorGroup(false);
                        SetBlueColorGroup(false);
                        SetSliderBarStyle();
                        SetColorTempSliderBarStyle();
                        return;
                    });
                }
                else if (DeviceStatus.Series == ProductLine.ProArt)
                {
                    // ProArt never changes the RGB group enable state here. It only restyles the
                    // sliders, since its mode cases load RGB directly.
                    this.Dispatcher.Invoke(() =>
                    {
                        SetSliderBarStyle();
                        SetColorTempSliderBarStyle();
                        return;
                    });
                }

                // Runs only after every Load call has finished. The backup therefore holds the
                // values just read from the monitor, and SetBackToPreSettings in SetMode can
                // restore them later.
                SaveCurrentSettingsToPreviousSettings(); // Mode Settings Backup
                // Clears the changed marker and sets the mode flag to 1. This means a fresh reset
                // with no pending mode switch.
                UserVariables.UIsSettingsChanged = false;
                UserVariables.UIsPreviousOrNextMode = 1u;

                // Sync ModeSettings to Others
                if (isModeSyncEnable && allModelPtrList.Count > 0)
                {
                    // Logged only when mode sync is enabled and allModelPtrList has at least one
                    // entry.
                    Log.Information("[DisplayWidgetCenter::Mode_Reset] Sync ModeSettings to Others");
                    // Queued on the thread pool, so Mode_Reset does not wait for the sync. It may
                    // run after the finally block has already lowered InitialFlag.
                    ThreadPool.QueueUserWorkItem(state =>
                    {
                        SyncUserModeSettings();
                    });
                }
            }
            finally
            {
                // Lowered on every exit path, including exceptions from the Load or dispatcher
                // calls.
                CurrentSettings.InitialFlag = false;
            }
        }

        #endregion


        #region Preset Mode Settings Functions

        /// <summary>
        /// Sets the flag to 2 before calling SetMode. SetMode then restores the backed-up settings
        /// and calls SetSplendidMode with NewMode. For example, NewMode 7 on MainStream checks FPS,
        /// sets the flag to 1 and calls SetSplendidMode(7).
        /// </summary>
        private void SavePreModeAndSetNextMode(uint NewMode)
        {
            // The flags must be set before SetMode runs, because SetMode reads
            // UIsPreviousOrNextMode on entry and again after the radio buttons are updated.
            UserVariables.UIsPreviousOrNextMode = 2u;
            UserVariables.UIsSettingsChanged = true;

            SetMode(NewMode);
        }

        /// <summary>
        /// Sets the flag to 0 and re-selects the current PresentMode. SetMode then only checks the
        /// radio button. It neither restores backed-up settings nor calls SetSplendidMode.
        /// </summary>
        private void StayPreMode()
        {
            UserVariables.UIsPreviousOrNextMode = 0u;
            UserVariables.UIsSettingsChanged = true;
            
            // Passes the mode the page already holds, so the radio selection matches it again.
            SetMode(CurrentSettings.PresentMode);
        }

        /// <summary>
        /// Maps a mode number to its radio button, using a different table for ProArt than for the
        /// other series. Property values set by its callers decide whether it also restores
        /// previous settings and applies the mode. It sets IsChecked directly, without the
        /// dispatcher, so it must run on the UI thread.
        /// </summary>
        private void SetMode(uint mode)
        {
            // Any exception, including a WPF cross-thread access error, is logged and swallowed
            // here. If the exception comes before the flag reset, UIsPreviousOrNextMode stays 2.
            try
            {
                // Set Previous Mode When SwitchToPreMode be seleccted or optimizer/Hotkey be invoked
                if (UserVariables.UIsPreviousOrNextMode == 2u) SetBackToPreSettings();

                // SetBackToPreSettings has already run by this point when the flag is 2, so
                // previous settings are restored before the radio selection changes.
                if (DeviceStatus.Series == ProductLine.ProArt)
                {
                    // ProArt mode numbers differ from the other series. For example, mode 1 is RTS
                    // here but Cinema in the non-ProArt table.
                    switch (mode)
                    {
                        case 1:
                            {
                                RTS.IsChecked = true;
                                break;
                            }
                        case 5:
                            {
                                FPS.IsChecked = true;
                                break;
                            }
                        case 8:
                            {
                                Cinema.IsChecked = true;
                                break;
                            }
                        case 9:
                            {
                                Scenery.IsChecked = true;
                                break;
                            }
                        // Mode 10 checks Racing and also checks the SubDCIP3 sub-option, but only
                        // when DisplayVariables reports IsSupportMultiP3.
                        case 10:
                            {
                                Racing.IsChecked = true;

                                if (DisplayVariables.IsSupportMultiP3)
                                {
                                    SubDCIP3.IsChecked = true;
                                }
                                break;
                            }
                        // Modes 31 and 32 also check Racing, each with its own sub-option.
                        case 31:
                            {
                                Racing.IsChecked = true;
                                SubDisplayP3.IsChecked = true;
                                break;
                            }
                        case 32:
                            {
                                Racing.IsChecked = true;
                                SubMModel3.IsChecked = true;
                                break;
                            }
                        case 11:
                            {
                                SRGB.IsChecked = true;
                                break;
                            }
                        case 14:
                            {
                                MOBA.IsChecked = true;
                                break;
                            }
                        case 22:
                            {
                                User.IsChecked = true;
                                break;
                            }
                        case 23:
                            {
                                User2.IsChecked = true;
                                break;
                            }
                        case 30:
                            {
                                User3.IsChecked = true;
                                break;
                            }
                        // An unmatched ProArt mode changes no radio button. SetSplendidMode is
                        // still called below if the flag is 2.
                        default:
                            {

                                break;
                            }
                    }

                }
                else
                {
                    // This table serves STD, Ace, MainStream and Portable alike. Modes 4 and 6 are
                    // the only ones where the series changes the button.
                    switch (mode)
                    {
                        case 1:
                            {
                                Cinema.IsChecked = true;
                                break;
                            }
                        case 2:
                            {
                                Scenery.IsChecked = true;
                                break;
                            }
                        case 3:
                            {
                                SRGB.IsChecked = true;
                                break;
                            }
                        // On STD and Ace, mode 4 is User. On MainStream and Portable it is RTS.
                        // Any other series checks nothing.
                        case 4:
                            {
                                if (DeviceStatus.Series == ProductLine.STD || DeviceStatus.Series == ProductLine.Ace)
                                    User.IsChecked = true;
                                else if (DeviceStatus.Series == ProductLine.MainStream)
                                    RTS.IsChecked = true;
                                else if (DeviceStatus.Series == ProductLine.Portable)
                                    RTS.IsChecked = true;
                                break;
                            }
                        case 5:
                            {
                                Racing.IsChecked = true;
                                break;
                            }
                        // Mode 6 is the reverse of mode 4: RTS on STD and Ace, User on MainStream
                        // and Portable.
                        case 6:
                            {
                                if (DeviceStatus.Series == ProductLine.STD || DeviceStatus.Series == ProductLine.Ace)
                                    RTS.IsChecked = true;
                                else if (DeviceStatus.Series == ProductLine.MainStream)
                                    User.IsChecked = true;
                                else if (DeviceStatus.Series == ProductLine.Portable)
                                    User.IsChecked = true;
                                break;
                            }
                        case 7:
                            {
                                FPS.IsChecked = true;
                                break;
                            }
                        case 8:
                            {
                                MOBA.IsChecked = true;
                                break;
                            }
                         //AI Visual
                        case 99:
                            {
                                // Mode 99 is the only case that also changes the layout, through
                                // SetAiVisualAndControlLayout(true).
                                Ai.IsChecked = true;
                                SetAiVisualAndControlLayout(true);
                                break;
                            }
                        // An unmatched mode changes no radio button. The flag check below still
                        // runs.
                        default:
                            {
                                break;
                            }
                    }

                }

                // Only the next-mode path applies the mode. The flag is set back to 1 before
                // SetSplendidMode, so a nested SetMode call during SetSplendidMode would not
                // restore the backup again.
                if (UserVariables.UIsPreviousOrNextMode == 2u)
                {
                    UserVariables.UIsPreviousOrNextMode = 1u;
                    SetSplendidMode(mode);
                }

                // Logged after the radio update, and after SetSplendidMode when that was called,
                // so it appears only if neither of them threw.
                Log.Information("[DisplayWidgetCenter::SetMode] SetMode: " + mode);
            }
            catch
            {
                // Writes to both the Serilog log and the trace listeners. The exception itself is
                // not recorded.
                Log.Error("[DisplayWidgetCenter::SetMode] SetMode Fail");
                Trace.WriteLine("[DisplayWidgetCenter::SetMode] SetMode Fail");
            }
        }

        #endregion
    }
}
