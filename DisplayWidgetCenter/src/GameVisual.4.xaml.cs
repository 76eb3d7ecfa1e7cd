/*
 * Handles moves between numbered display modes on the settings page and keeps its controls and the
 * stored settings in step. SavePreModeAndSetNextMode and StayPreMode set
 * UserVariables.UIsPreviousOrNextMode and call SetMode. SetMode checks the radio button for the
 * mode, and when the flag is 2 it first swaps every control with CurrentSettings through
 * SetBackToPreSettings and afterwards calls SetSplendidMode. Mode_Reset reloads what the series
 * and mode allow, restores the layout, snapshots the values and settles the flag at 1.
 * DeviceStatus.Series picks every mapping, so one mode number can mean a different mode in each
 * series.
 */
using HidLibrary;
using Serilog;
using System;
using System.Diagnostics;
using System.Runtime.Remoting.Messaging;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using WMILib;

using DisplayPipeline;
using System.Windows.Controls.Primitives;
using HardwareManager;
using System.Management;
using BRIVERIA_STD_UTILITY;
using WMILib.LcdFw;
using THIRD_PARTY_HID;
using WPFLocalizeExtension.Extensions;
using SignalISPCore;
using SignalISPCore.MP289.Model;


using System.Windows.Media.Animation;
using System.Drawing;
using System.Windows.Media;
using DisplayWidget.AIGameVisual;
using DisplayIpc;
using System.Runtime.Remoting.Contexts;
using System.Windows.Media.Effects;
using Microsoft.Web.WebView2.Core;
using System.IO;
using Action = System.Action;
using CloneManager;
using Mathorization;
using MessageBox = System.Windows.MessageBox;
using DGCore;
using WindowRegionManager;
using System.Text.Json;
using Button = System.Windows.Controls.Button;
using DisplayWidgetCenter.Services;
using DWCServices;
using System.Windows.Interop;
using MdXaml;
using DisplayWidgetCenter.Services.Toast;
using System.Text.Json.Nodes;
using static System.Net.Mime.MediaTypeNames;
using System.Management.Instrumentation;
using DisplayWidgetCenter.Core.Utilities;
using static DisplayWidgetCenter.ProductSettingHelper;
using static WMILib.Property.WhiteListController;
using System.Windows.Media.Imaging;
using SettingsHelper = DisplayWidgetCenter.Core.Utilities.SettingsHelper;
using System.ComponentModel.Design;
using Microsoft.Win32;
using AuraSyncCore;
using DisplayWidgetCenter.Services.WebSocketManager;


namespace DisplayWidgetCenter
{
    /// <summary>
    /// Interaction logic for GameVisual.xaml
    /// </summary>
    public partial class GameVisualPage : BasePage
    {

        /// <summary>
        /// Reloads the settings the present mode allows for the device series and refreshes the
        /// layout. It then snapshots the result as the previous settings, clears the changed flag
        /// and, when enabled, syncs mode settings to the other displays. Loads run on the calling
        /// thread. Every layout change goes through Dispatcher.Invoke, which blocks until the UI
        /// thread has run it, so later steps see the updated layout.
        /// </summary>
        private void Mode_Reset()
        {
            // A series other than these four loads nothing and goes straight to the layout and
            // color group steps below.
            if (DeviceStatus.Series == ProductLine.Stream)
            {
                // Mode numbers mean different things per series, and each case lists the settings
                // that mode reloads. A setting missing from a case is not reloaded.
                switch (CurrentSettings.PresentMode)
                {
                    // ECO reloads brightness, contrast, saturation, color temperature and shadow
                    // boost, plus OD and ASCR where supported. Modes 2, 4, 6 and 7 reload this
                    // same set.
                    case 1://  ECO save more in WUQHD.
                        LoadBrightness();
                        LoadContrast();
                        LoadSaturation();
                        LoadColorTemp();
                        LoadShadowBoost();
                        // On Stream, OD and ASCR load only when the device reports support.
                        // MainStream and Portable load them in every case that lists them.
                        if (DisplayVariables.IsSupportOD)
                        {
                            LoadOD();
                        }
                        if (DisplayVariables.IsSupportASCR)
                        {
                            LoadASCR();
                        }
                        break;

                    case 2://  MOVIE
                        LoadBrightness();
                        LoadContrast();
                        LoadSaturation();
                        LoadColorTemp();
                        LoadShadowBoost();
                        if (DisplayVariables.IsSupportOD)
                        {
                            LoadOD();
                        }
                        if (DisplayVariables.IsSupportASCR)
                        {
                            LoadASCR();
                        }
                        break;

                    // SRGB reloads only brightness and, where supported, OD. Contrast, saturation,
                    // color temperature, shadow boost and ASCR keep the values the controls
                    // already show.
                    case 3: // SRGB 
                        LoadBrightness();
                        if (DisplayVariables.IsSupportOD)
                        {
                            LoadOD();
                        }
                        break;

                    // User loads shadow boost before color temperature, as Racing and Cinema do.
                    // The set is the same as ECO.
                    case 4: // USER
                        LoadBrightness();
                        LoadContrast();
                        LoadSaturation();
                        LoadShadowBoost();
                        LoadColorTemp();
                        if (DisplayVariables.IsSupportOD)
                        {
                            LoadOD();
                        }
                        if (DisplayVariables.IsSupportASCR)
                        {
                            LoadASCR();
                        }
                        break;
                    case 5: // FPS
                        // HDR and power saving limit what is reloaded. With both off the full set
                        // loads, with power saving alone only brightness and contrast load, and
                        // with HDR on nothing loads. In the last two cases the layout step below
                        // disables the splendid mode buttons.
                        if (DisplayVariables.IsEnableHDR == false && DisplayVariables.IsPowerSavingMode == false)
                        {
                            // This is the only Stream case that reloads the blue light filter, and
                            // it does so only with HDR and power saving both off.
                            LoadBrightness();
                            LoadContrast();
                            LoadSaturation();
                            LoadBLFilter();
                            LoadShadowBoost();
                            LoadColorTemp();
                            if (DisplayVariables.IsSupportOD)
                            {
                                LoadOD();
                            }
                            if (DisplayVariables.IsSupportASCR)
                            {
                                LoadASCR();
                            }
                        }
                        else if (DisplayVariables.IsEnableHDR == false && DisplayVariables.IsPowerSavingMode == true)
                        {
                            LoadBrightness();
                            LoadContrast();
                        }
                        break;
                    case 6: // RACING
                        LoadBrightness();
                        LoadContrast();
                        LoadSaturation();
                        LoadShadowBoost();
                        LoadColorTemp();
                        if (DisplayVariables.IsSupportOD)
                        {
                            LoadOD();
                        }
                        if (DisplayVariables.IsSupportASCR)
                        {
                            LoadASCR();
                        }
                        break;
                    case 7: // CINEMA
                        LoadBrightness();
                        LoadContrast();
                        LoadSaturation();
                        LoadShadowBoost();
                        LoadColorTemp();
                        if (DisplayVariables.IsSupportOD)
                        {
                            LoadOD();
                        }
                        if (DisplayVariables.IsSupportASCR)
                        {
                            LoadASCR();
                        }
                        break;
                    // RTS/RPG skips saturation and shadow boost, so those controls keep their
                    // current values.
                    case 8: // RTS/RPG 
                        LoadBrightness();
                        LoadContrast();
                        LoadColorTemp();
                        if (DisplayVariables.IsSupportOD)
                        {
                            LoadOD();
                        }
                        if (DisplayVariables.IsSupportASCR)
                        {
                            LoadASCR();
                        }
                        break;
                    // An unknown mode here shows the controls and enables all modes immediately;
                    // the block after the switch then does the same again.
                    default:
                        // These defaults set visibility directly instead of through
                        // Dispatcher.Invoke, as the ProArt default does. They therefore need
                        // Mode_Reset to run on the UI thread, because WPF controls throw when they
                        // are touched from another thread.
                        Loading.Visibility = Visibility.Collapsed;
                        STDLoading.Visibility = Visibility.Collapsed;
                        ControlGrid.Visibility = Visibility.Visible;
                        Import.Visibility = Visibility.Visible;
                        Export.Visibility = Visibility.Visible;
                        SetAllSplendidModeEnable(true);
                        break;
                }
            }
            else if (DeviceStatus.Series == ProductLine.MainStream)
            {
                // MainStream never reloads shadow boost in any mode, and only mode 4 touches the
                // blue light filter.
                switch (CurrentSettings.PresentMode)
                {
                    case 1://ECO
                        LoadBrightness();
                        LoadContrast();
                        LoadSaturation();
                        LoadOD();
                        LoadASCR();
                        LoadColorTemp();
                        break;
                    case 2://Scenery
                        LoadBrightness();
                        LoadContrast();
                        LoadSaturation();
                        LoadOD();
                        LoadASCR();
                        LoadColorTemp();
                        break;
                    // SRGB here reloads OD alone. Unlike Stream and Portable mode 3, brightness is
                    // not reloaded.
                    case 3://SRGB
                        LoadOD();
                        break;
                    case 4://User
                        // Same gating as Stream FPS, here on mode 4: HDR on loads nothing and
                        // power saving alone loads only brightness. The splendid modes stay
                        // enabled, because the disabling check below is Stream only.
                        if (DisplayVariables.IsEnableHDR == false && DisplayVariables.IsPowerSavingMode == false) {
                            LoadBrightness();
                            LoadContrast();
                            LoadOD();
                            LoadBLFilter();
                            LoadColorTemp();
                        } else if (DisplayVariables.IsEnableHDR == false && DisplayVariables.IsPowerSavingMode == true){
                            LoadBrightness();
                        }                
                        break;
                    // Mode 5 reloads its full list with no HDR or power saving check. In this
                    // series that gating sits on mode 4.
                    case 5://FPS
                        LoadBrightness();
                        LoadContrast();
                        LoadSaturation();
                        LoadOD();
                        LoadColorTemp();
                        LoadASCR();
                        break;
                    case 6://Racing
                        LoadBrightness();
                        LoadContrast();
                        LoadSaturation();
                        LoadOD();
                        LoadASCR();
                        LoadColorTemp();
                        break;
                    // Cinema reloads only brightness and OD, so most controls keep the values they
                    // show.
                    case 7://Cinema
                        LoadBrightness();
                        LoadOD();
                        break;
                    case 8://RTS/RPG
                        LoadBrightness();
                        LoadContrast();
                        LoadSaturation();
                        LoadOD();
                        LoadASCR();
                        LoadColorTemp();
                        break;
                    default:
                        Loading.Visibility = Visibility.Collapsed;
                        STDLoading.Visibility = Visibility.Collapsed;
                        ControlGrid.Visibility = Visibility.Visible;
                        Import.Visibility = Visibility.Visible;
                        Export.Visibility = Visibility.Visible;
                        SetAllSplendidModeEnable(true);
                        break;
                }
            }
            else if (DeviceStatus.Series == ProductLine.Portable)
            {
                // Portable loads shadow boost only in the ungated mode 5 branch, and the blue
                // light filter only in modes 4 and 5.
                switch (CurrentSettings.PresentMode)
                {
                    case 1://ECO
                        LoadBrightness();
                        LoadContrast();
                        LoadSaturation();
                        LoadOD();
                        LoadASCR();
                        LoadColorTemp();
                        break;
                    case 2://Scenery
                        LoadBrightness();
                        LoadContrast();
                        LoadSaturation();
                        LoadOD();
                        LoadASCR();
                        LoadColorTemp();
                        break;
                    // SRGB reloads brightness and OD with no support check.
                    case 3://SRGB
                        LoadBrightness();
                        LoadOD();
                        break;
                    // User loads the blue light filter with no HDR or power saving check, unlike
                    // mode 5 below.
                    case 4://User
                        LoadBrightness();
                        LoadContrast();
                        LoadSaturation();
                        LoadOD();
                        LoadBLFilter();
                        LoadASCR();
                        LoadColorTemp();
                        break;
                    case 5://FPS
                        // Same gating on Portable mode 5: the full set, brightness only under
                        // power saving, nothing under HDR. The splendid modes stay enabled here
                        // too.
                        if (DisplayVariables.IsEnableHDR == false && DisplayVariables.IsPowerSavingMode == false) {
                            LoadBrightness();
                            LoadContrast();
                            LoadSaturation();
                            LoadOD();
                            LoadASCR();
                            LoadBLFilter();
                            LoadShadowBoost();
                            LoadColorTemp();
                        } else if (DisplayVariables.IsEnableHDR == false && DisplayVariables.IsPowerSavingMode == true) {
                            LoadBrightness();
                        }
                        break;
                    case 6://Racing
                        LoadBrightness();
                        LoadContrast();
                        LoadSaturation();
                        LoadOD();
                        LoadASCR();
                        LoadColorTemp();
                        break;
                    case 7://Cinema
                        LoadBrightness();
                        LoadContrast();
                        LoadSaturation();
                        LoadOD();
                        LoadASCR();
                        LoadColorTemp();
                        break;
                    case 8://RTS/RPG
                        LoadBrightness();
                        LoadContrast();
                        LoadSaturation();
                        LoadOD();
                        LoadASCR();
                        LoadColorTemp();
                        break;
                    default:
                        Loading.Visibility = Visibility.Collapsed;
                        STDLoading.Visibility = Visibility.Collapsed;
                        ControlGrid.Visibility = Visibility.Visible;
                        Import.Visibility = Visibility.Visible;
                        Export.Visibility = Visibility.Visible;
                        SetAllSplendidModeEnable(true);
                        break;
                }
            }
            else if (DeviceStatus.Series == ProductLine.ProArt)
            {
                // ProArt numbers its modes apart from the other series. Besides the common
                // settings it reloads hue, gamma, RGB gains and offsets, sharpness, input range,
                // signal and backlight. ASCR and shadow boost are never reloaded in this series.
                switch (CurrentSettings.PresentMode)
                {
                    // ECO reloads every ProArt control this switch knows. It is the only mode that
                    // reloads the blue light filter.
                    case 1://ECO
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
                    // FPS skips brightness, saturation, hue, color temperature, gamma and all
                    // gains and offsets, so those controls keep what they show.
                    case 5://FPS
                        LoadContrast();
                        LoadOD();
                        LoadSharpness();
                        LoadInputRange();
                        LoadSignal();
                        LoadBacklight();
                        break;
                    // Movie matches Picture mode below except that it skips color temperature.
                    // Neither mode reloads gamma or input range.
                    case 8://Movie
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
                    case 9://Pic Mode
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
                    // 10, 31 and 32 share one list. SetMode tells them apart only by the
                    // sub-button it checks.
                    case 10:
                    case 31:
                    case 32://DCI-P3
                        // This list is Picture mode's list plus input range.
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
                    // sRGB reloads exactly the Picture mode list.
                    case 11://sRGB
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
                    // MOBA skips OD but reloads gamma and input range.
                    case 14://MOBA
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
                    // All these mode numbers share the file mode list, which skips contrast,
                    // saturation, hue, OD, color temperature, gamma and the offsets.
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
                    case 5122: //File Mode
                        // The gains are reloaded here but the offsets are not. Gain sliders
                        // therefore follow the new mode, while offset sliders keep their values.
                        LoadBrightness();
                        LoadRed();
                        LoadGreen();
                        LoadBlue();
                        LoadSharpness();
                        LoadInputRange();
                        LoadSignal();
                        LoadBacklight();
                        break;

                    // User modes reload every ProArt control except the blue light filter.
                    case 22://User1
                    case 23://User2
                    case 30://User3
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
                    // Hides the controls and shows the loading style for an unknown ProArt mode.
                    // The layout block after the switch always shows them again and clears the
                    // loading style.
                    default:
                        Action action5 = delegate
                        {
                            ControlGrid.Visibility = Visibility.Collapsed;
                            Import.Visibility = Visibility.Collapsed;
                            Export.Visibility = Visibility.Collapsed;
                            SetLoadingStyle(true);
                        }; 
                        this.Dispatcher.Invoke(action5);
                        break;
                }
            }

            // Determine whether to enable Spendid Behavior sub-mode

            if (DeviceStatus.Series == ProductLine.Stream && CurrentSettings.PresentMode == 5)//FPS On
            {
                // Only Stream in FPS with HDR or power saving on disables the splendid mode
                // buttons. Every path, including the unknown-mode defaults, ends with the controls
                // visible, the loading style cleared and the splendid modes enabled unless
                // disabled here.
                if (DisplayVariables.IsEnableHDR == true || DisplayVariables.IsPowerSavingMode == true)
                {
                    Action action = delegate
                    {
                        SetLoadingStyle(false);
                        ControlGrid.Visibility = Visibility.Visible;
                        Import.Visibility = Visibility.Visible;
                        Export.Visibility = Visibility.Visible;
                        SetAllSplendidModeEnable(false);
                    };
                    this.Dispatcher.Invoke(action);
                }
                else
                {
                    // Same steps as the HDR branch above, except that the splendid modes end
                    // enabled.
                    Action action = delegate
                    {
                        SetLoadingStyle(false);

                        ControlGrid.Visibility = Visibility.Visible;
                        Import.Visibility = Visibility.Visible;
                        Export.Visibility = Visibility.Visible;
                        SetAllSplendidModeEnable(true);
                    };
                    this.Dispatcher.Invoke(action);
                }
            }
            else
            {
                // ProArt always reaches this branch, so its splendid modes end enabled whatever
                // HDR or power saving report.
                Action action = delegate
                {
                    SetLoadingStyle(false);
                    ControlGrid.Visibility = Visibility.Visible;
                    Import.Visibility = Visibility.Visible;
                    Export.Visibility = Visibility.Visible;
                    SetAllSplendidModeEnable(true);
                };
                this.Dispatcher.Invoke(action);
            }


            // The RGB gain groups are handled here only for non-ProArt series; ProArt modes load
            // their gains in the switch above.
            if (DeviceStatus.Series != ProductLine.ProArt)
            {
                // When IsColorTempUser is false the three RGB groups are disabled and the slider
                // styles are refreshed.
                if ((DisplayVariables.IsColorTempUser) == false)
                {
                    Action action5 = delegate
                    {
                        SetRedColorGroup(false);
                        SetGreenColorGroup(false);
                        SetBlueColorGroup(false);
                        SetSliderBarStyle();
                        SetColorTempSliderBarStyle();
                    };
                    this.Dispatcher.Invoke(action5);
                }
                else
                {
                    // With HDR or power saving on, the RGB groups keep whatever state they already
                    // had. Only when both are off are the gains reloaded and the groups enabled.
                    // The gains are read before the Invoke, so they are loaded before the groups
                    // become usable.
                    if (((DisplayVariables.IsEnableHDR == false) && (DisplayVariables.IsPowerSavingMode == false)))
                    {
                        // during mode set ,can not use strign so use integer
                        LoadRed();
                        LoadGreen();
                        LoadBlue();
                        Action action5 = delegate
                        {

                            // In both branches the two style refreshes run last, after the group
                            // states are set.
                            SetRedColorGroup(true);
                            SetGreenColorGroup(true);
                            SetBlueColorGroup(true);
                            SetSliderBarStyle();
                            SetColorTempSliderBarStyle();
                        };
                        this.Dispatcher.Invoke(action5);

                    }
                }
            }


            // Runs after every load, so the snapshot reflects the values just read for this mode.
            SaveCurrentSettingsToPreviousSettings();

            // MODE SETTINGS HAS CHANGED!PLEASE E BACKUP
            UserVariables.UIsSettingsChanged = false; // IT WILL CHANGE TO TRUE WHEN USE CONTROL.
            // Flag values as set in this file: 0 stays on the present mode, 2 is moving to a new
            // mode, 1 is settled.
            UserVariables.UIsPreviousOrNextMode = 1;

            // Sync All Display ModeSettings
            if (isModeSyncEnable && allModelPtrList.Count > 0)
            {
                // The sync runs on a thread pool thread, so Mode_Reset returns without waiting for
                // the other displays. It is skipped when sync is off or the list is empty, and
                // starts only after the snapshot and flags above are set.
                Log.Information("[DisplayWidgetCenter::Mode_Reset] Sync ModeSettings to Others");
                ThreadPool.QueueUserWorkItem(state =>
                {
                    SyncUserModeSettings();
                });
            }
        }

        /// <summary>
        /// Sets the flag to 2 and marks the settings as changed before calling SetMode. SetMode
        /// uses the 2 to swap the previous values back and then apply NewMode.
        /// </summary>
        private void SavePreModeAndSetNextMode(uint NewMode)
        {
            UserVariables.UIsPreviousOrNextMode = 2;
            UserVariables.UIsSettingsChanged = true; // remind to backup
            // SetMode reads the 2 set above. If the flag were set after this call, SetMode would
            // skip both the swap and SetSplendidMode.
            SetMode(NewMode);
        }

        /// <summary>
        /// Reapplies only the button state for the present mode. With the flag at 0, SetMode
        /// neither swaps values nor calls SetSplendidMode.
        /// </summary>
        private void StayPreMode() // MODE SETTING HAS NOT CHANGED YET!!
        {
            UserVariables.UIsPreviousOrNextMode = 0;
            UserVariables.UIsSettingsChanged = true;
            // Passing PresentMode returns the radio group to the button of the mode already in
            // use.
            SetMode(CurrentSettings.PresentMode);
        }
        /// <summary>
        /// Checks the radio button for mode. The value swap and the SetSplendidMode call happen
        /// only when UIsPreviousOrNextMode is 2. Any exception is logged and swallowed, so a
        /// failure before the flag is reset leaves it at 2.
        /// </summary>
        private void SetMode(uint mode)
        {
            try
            {
                MainWindow mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
                if (UserVariables.UIsPreviousOrNextMode == 2)
                {
                    // Runs before any button changes, so the controls get their stored values back
                    // before the new mode is applied.
                    SetBackToPreSettings();
                }
                if (DeviceStatus.Series == ProductLine.ProArt)
                {
                    // ProArt maps mode numbers to buttons differently from the other series; for
                    // example mode 1 checks RTS here but Cinema below. Modes not listed check no
                    // button.
                    switch (mode)
                    {
                        case 1:
                            RTS.IsChecked = true;
                            break;
                        case 5:
                            FPS.IsChecked = true;
                            break;
                        // Mode 8 checks Cinema, although Mode_Reset labels it Movie. Mode 9 checks
                        // Scenery, although Mode_Reset labels it Pic Mode.
                        case 8:
                            Cinema.IsChecked = true;
                            break;
                        case 9:
                            Scenery.IsChecked = true;
                            break;
                        case 10:
                            Racing.IsChecked = true;
                            // Mode 10 checks the DCI-P3 sub-button only when IsSupportMultiP3 is
                            // true, while 31 and 32 always check theirs.
                            if (DisplayVariables.IsSupportMultiP3)
                                SubDCIP3.IsChecked = true;
                            break;
                        case 31:
                            Racing.IsChecked = true;
                            SubDisplayP3.IsChecked = true;
                            break;
                        case 32:
                            Racing.IsChecked = true;
                            SubMModel3.IsChecked = true;
                            break;
                        case 11:
                            SRGB.IsChecked = true;
                            break;
                        case 14:
                            MOBA.IsChecked = true;
                            break;
                        case 22:
                            User.IsChecked = true;
                            break;
                        case 23:
                            User2.IsChecked = true;
                            break;
                        case 30:
                            User3.IsChecked = true;
                            break;
                    }
                }
                else
                {
                    // Modes 1, 2, 3, 5, 7 and 8 check the same button in every non-ProArt series.
                    // For example, mode 1, labelled ECO in Mode_Reset, checks Cinema, mode 5
                    // checks Racing and mode 7 checks FPS.
                    switch (mode)
                    {
                        case 1:
                            Cinema.IsChecked = true;
                            break;
                        case 2:
                            Scenery.IsChecked = true;
                            break;
                        case 3:
                            SRGB.IsChecked = true;
                            break;
                        case 4:
                            // Modes 4 and 6 map to buttons by series. Stream checks User for 4 and
                            // RTS for 6, MainStream and Portable the reverse, and any other series
                            // checks nothing.
                            if (DeviceStatus.Series == ProductLine.Stream)
                            {
                                User.IsChecked = true;
                            }
                            else if (DeviceStatus.Series == ProductLine.MainStream)
                            {
                                RTS.IsChecked = true;
                            }
                            else if (DeviceStatus.Series == ProductLine.Portable)
                            {
                                RTS.IsChecked = true;
                            }
                            break;
                        case 5:
                            Racing.IsChecked = true;
                            break;
                        case 6:
                            if (DeviceStatus.Series == ProductLine.Stream)
                            {
                                RTS.IsChecked = true;
                            }
                            else if (DeviceStatus.Series == ProductLine.MainStream)
                            {
                                User.IsChecked = true;
                            }
                            else if (DeviceStatus.Series == ProductLine.Portable)
                            {
                                User.IsChecked = true;
                            }
                            break;
                        case 7:
                            FPS.IsChecked = true;
                            break;
                        case 8:
                            MOBA.IsChecked = true;
                            break;
                        // Mode 99 exists only outside ProArt and also switches the page to the AI
                        // layout. Mode_Reset has no case for it, so it takes the default path
                        // there.
                        case 99:
                            Ai.IsChecked = true;
                            SetAiVisualAndControlLayout(true);
                            break;
                    }
                }
                // The flag goes back to 1 before SetSplendidMode, so each move to a new mode uses
                // the 2 exactly once.
                if (UserVariables.UIsPreviousOrNextMode == 2)
                {
                    UserVariables.UIsPreviousOrNextMode = 1;
                    // Receives the raw mode number, so ProArt numbers such as 31, and mode 99,
                    // pass through unchanged.
                    SetSplendidMode(mode);
                }
                // Logged on every call that does not throw, including calls whose mode checked no
                // button.
                Log.Information("[DisplayWidgetCenter::SetMode] SetMode: " + mode.ToString());
            }
            catch
            {
                Log.Error("[DisplayWidgetCenter::SetMode] SetMode Fail");
                System.Diagnostics.Trace.WriteLine("[DisplayWidgetCenter::SetMode] SetMode Fail");
            }
        }


        /// <summary>
        /// Swaps every control with its field in CurrentSettings: the control takes the stored
        /// value and CurrentSettings takes what the control showed. Example: BrightnessSlider at 70
        /// and CurrentSettings.Brightness at 50 end as slider 50 and field 70. For values inside
        /// the handled ranges, a second call restores both sides.
        /// </summary>
        public void SetBackToPreSettings()
        {
            Log.Information("[DisplayWidgetCenter::SetBackToPreSettings] PresentMode: " + CurrentSettings.PresentMode.ToString());
            // gettemp carries slider values, gettemp2 the ASCR check state and gettemp3 combo
            // indexes. Each holds the control's old value until its field is written.
            double gettemp = 0;
            bool gettemp2 = false;
            uint gettemp3 = 0;
            // Each branch swaps its own control set. The ProArt controls and the shared controls
            // are never swapped in the same call.
            if (DeviceStatus.Series == ProductLine.ProArt)
            {
                // Sharpness
                gettemp = ProArtSharpnessSlider.Value;

                // Setting Value raises ValueChanged at once when the value changes, so any handler
                // runs while the field still holds the stored value. The field is overwritten only
                // on the next line. The same holds for every slider below.
                ProArtSharpnessSlider.Value = CurrentSettings.Sharpness;
                CurrentSettings.Sharpness = gettemp;

                // OD
                gettemp = ProArtODSlider.Value;
                ProArtODSlider.Value = CurrentSettings.OD;
                CurrentSettings.OD = gettemp;

                // BlueFilter
                gettemp = ProArtBlueFilterSlider.Value;
                ProArtBlueFilterSlider.Value = CurrentSettings.BlueFilter;
                CurrentSettings.BlueFilter = gettemp;

                // Input Range
                if (ProArtInputRangeCombo.SelectedIndex == 0) {
                    gettemp3 = 0;
                } else if (ProArtInputRangeCombo.SelectedIndex == 1) {
                    gettemp3 = 1;
                } else if (ProArtInputRangeCombo.SelectedIndex == 2) {
                    gettemp3 = 2;
                } else if (ProArtInputRangeCombo.SelectedIndex == 3) {
                    gettemp3 = 3;
                } else if (ProArtInputRangeCombo.SelectedIndex == 4) {
                    gettemp3 = 4;
                }

                // A stored InputRange outside 0 to 4 leaves the combo unchanged, while the field
                // still receives the index read above.
                switch (CurrentSettings.InputRange)
                {
                    case 0:
                        ProArtInputRangeCombo.SelectedIndex = 0;
                        break;
                    case 1:
                        ProArtInputRangeCombo.SelectedIndex = 1;
                        break;
                    case 2:
                        ProArtInputRangeCombo.SelectedIndex = 2;
                        break;
                    case 3:
                        ProArtInputRangeCombo.SelectedIndex = 3;
                        break;
                    case 4:
                        ProArtInputRangeCombo.SelectedIndex = 4;
                        break;
                }

                CurrentSettings.InputRange = gettemp3;

                // Rotation
                if (ProArtRotationCombo.SelectedIndex == 0) {
                    gettemp3 = 0;
                } else if (ProArtRotationCombo.SelectedIndex == 1) {
                    gettemp3 = 1;
                } else if (ProArtRotationCombo.SelectedIndex == 2) {
                    gettemp3 = 2;
                } else {
                    gettemp3 = 3;
                }

                switch (CurrentSettings.Orient)
                {
                    case 0:
                        ProArtRotationCombo.SelectedIndex = 0;
                        break;
                    case 1:
                        ProArtRotationCombo.SelectedIndex = 1;
                        break;
                    case 2:
                        ProArtRotationCombo.SelectedIndex = 2;
                        break;
                    case 3:
                        ProArtRotationCombo.SelectedIndex = 3;
                        break;
                    case 4:
                        ProArtRotationCombo.SelectedIndex = 4;
                        break;
                }

                CurrentSettings.Orient = gettemp3;
                // Brightness, contrast, saturation and hue are swapped like sharpness, in that
                // order.
                gettemp = ProArtBrightnessSlider.Value;
                ProArtBrightnessSlider.Value = CurrentSettings.Brightness;
                CurrentSettings.Brightness = gettemp;
                gettemp = ProArtContrastSlider.Value;
                ProArtContrastSlider.Value = CurrentSettings.Contrast;
                CurrentSettings.Contrast = gettemp;
                gettemp = ProArtSaturationSlider.Value;
                ProArtSaturationSlider.Value = CurrentSettings.Saturation;
                CurrentSettings.Saturation = gettemp;
                gettemp = ProArtHueSlider.Value;
                ProArtHueSlider.Value = CurrentSettings.Hue;
                CurrentSettings.Hue = gettemp;

                // Color Temp
                if (ProArtColorTempCombo.SelectedIndex == 0) {
                    gettemp3 = 0;
                } else if (ProArtColorTempCombo.SelectedIndex == 1) {
                    gettemp3 = 1;
                } else if (ProArtColorTempCombo.SelectedIndex == 2) {
                    gettemp3 = 2;
                }
                else if (ProArtColorTempCombo.SelectedIndex == 3)
                {
                    gettemp3 = 3;
                }
                else if (ProArtColorTempCombo.SelectedIndex == 4)
                {
                    gettemp3 = 4;
                }
                else if (ProArtColorTempCombo.SelectedIndex == 5)
                {
                    gettemp3 = 5;
                }
                else if (ProArtColorTempCombo.SelectedIndex == 6)
                {
                    gettemp3 = 6;
                }

                switch (CurrentSettings.ColorTemp)
                {
                    case 0:
                        ProArtColorTempCombo.SelectedIndex = 0;
                        break;
                    case 1:
                        ProArtColorTempCombo.SelectedIndex = 1;
                        break;
                    case 2:
                        ProArtColorTempCombo.SelectedIndex = 2;
                        break;
                    case 3:
                        ProArtColorTempCombo.SelectedIndex = 3;
                        break;
                    case 4:
                        ProArtColorTempCombo.SelectedIndex = 4;
                        break;
                    case 5:
                        ProArtColorTempCombo.SelectedIndex = 5;
                        break;
                    case 6:
                        ProArtColorTempCombo.SelectedIndex = 6;
                        break;
                }

                CurrentSettings.ColorTemp = gettemp3;

                // Gamma
                if (ProArtGammaCombo.SelectedIndex == 0) {
                    gettemp3 = 0;
                } else if (ProArtGammaCombo.SelectedIndex == 1) {
                    gettemp3 = 1;
                } else if (ProArtGammaCombo.SelectedIndex == 2) {
                    gettemp3 = 2;
                }
                else if (ProArtGammaCombo.SelectedIndex == 3)
                {
                    gettemp3 = 3;
                }
                else if (ProArtGammaCombo.SelectedIndex == 4)
                {
                    gettemp3 = 4;
                }

                switch (CurrentSettings.Gamma)
                {
                    case 0:
                        ProArtGammaCombo.SelectedIndex = 0;
                        break;
                    case 1:
                        ProArtGammaCombo.SelectedIndex = 1;
                        break;
                    case 2:
                        ProArtGammaCombo.SelectedIndex = 2;
                        break;
                    case 3:
                        ProArtGammaCombo.SelectedIndex = 3;
                        break;
                    case 4:
                        ProArtGammaCombo.SelectedIndex = 4;
                        break;
                }

                CurrentSettings.Gamma = gettemp3;

                // ProArt swaps its three gains and three offsets on every call, whatever the color
                // temperature.
                gettemp = ProArtColorRSlider.Value;
                ProArtColorRSlider.Value = CurrentSettings.RedGain;
                CurrentSettings.RedGain = gettemp;
                gettemp = ProArtColorGSlider.Value;
                ProArtColorGSlider.Value = CurrentSettings.GreenGain;
                CurrentSettings.GreenGain = gettemp;
                gettemp = ProArtColorBSlider.Value;
                ProArtColorBSlider.Value = CurrentSettings.BlueGain;
                CurrentSettings.BlueGain = gettemp;
                gettemp = ProArtOffsetRSlider.Value;
                ProArtOffsetRSlider.Value = CurrentSettings.RedOffset;
                CurrentSettings.RedOffset = gettemp;
                gettemp = ProArtOffsetGSlider.Value;
                ProArtOffsetGSlider.Value = CurrentSettings.GreenOffset;
                CurrentSettings.GreenOffset = gettemp;
                gettemp = ProArtOffsetBSlider.Value;
                ProArtOffsetBSlider.Value = CurrentSettings.BlueOffset;
                CurrentSettings.BlueOffset = gettemp;
                gettemp = ProArtSignalSlider.Value;
                ProArtSignalSlider.Value = CurrentSettings.Signal;
                CurrentSettings.Signal = gettemp;

                // Backlight
                if (ProArtBacklightCombo.SelectedIndex == 0) {
                    gettemp3 = 0;
                } else if (ProArtBacklightCombo.SelectedIndex == 1) {
                    gettemp3 = 1;
                } else if (ProArtBacklightCombo.SelectedIndex == 2) {
                    gettemp3 = 2;
                } else {
                    gettemp3 = 3;
                }

                switch (CurrentSettings.Backlight)
                {
                    case 0:
                        ProArtBacklightCombo.SelectedIndex = 0;
                        break;
                    case 1:
                        ProArtBacklightCombo.SelectedIndex = 1;
                        break;
                    case 2:
                        ProArtBacklightCombo.SelectedIndex = 2;
                        break;
                    case 3:
                        ProArtBacklightCombo.SelectedIndex = 3;
                        break;
                }

                CurrentSettings.Backlight = gettemp3;

            }
            else
            {
                // Brightness
                gettemp = BrightnessSlider.Value;
                BrightnessSlider.Value = CurrentSettings.Brightness;
                CurrentSettings.Brightness = gettemp;

                // Contrast
                gettemp = ContrastSlider.Value;
                ContrastSlider.Value = CurrentSettings.Contrast;
                CurrentSettings.Contrast = gettemp;

                // Saturation
                gettemp = SaturationSlider.Value;
                SaturationSlider.Value = CurrentSettings.Saturation;
                CurrentSettings.Saturation = gettemp;

                // Hue
                gettemp = HueSlider.Value;
                HueSlider.Value = CurrentSettings.Hue;
                CurrentSettings.Hue = gettemp;

                // Response
                gettemp = ODSlider.Value;
                ODSlider.Value = CurrentSettings.OD;
                CurrentSettings.OD = gettemp;
                // BL-Filter
                gettemp = BlueFilterSlider.Value;
                BlueFilterSlider.Value = CurrentSettings.BlueFilter;
                CurrentSettings.BlueFilter = gettemp;


                // ASCR                
                gettemp2 = ASCRCB_STD.IsChecked.Value;
                ASCRCB_STD.IsChecked = CurrentSettings.ASCR;
                CurrentSettings.ASCR = gettemp2;

                // Shadow-Boost
                if (ShadowBoostCombo.SelectedIndex == 0) {
                    gettemp3 = 0;
                } else if (ShadowBoostCombo.SelectedIndex == 1) {
                    gettemp3 = 1;
                } else if (ShadowBoostCombo.SelectedIndex == 2) {
                    gettemp3 = 2;
                }
                else if (ShadowBoostCombo.SelectedIndex == 3)
                {
                    gettemp3 = 3;
                }
                else if (ShadowBoostCombo.SelectedIndex == 4)
                {
                    gettemp3 = 4;
                }

                switch (CurrentSettings.ShadowBoost)
                {
                    case 0:
                        ShadowBoostCombo.SelectedIndex = 0;
                        break;
                    case 1:
                        ShadowBoostCombo.SelectedIndex = 1;
                        break;
                    case 2:
                        ShadowBoostCombo.SelectedIndex = 2;
                        break;
                    case 3:
                        ShadowBoostCombo.SelectedIndex = 3;
                        break;
                    case 4:
                        ShadowBoostCombo.SelectedIndex = 4;
                        break;
                }

                CurrentSettings.ShadowBoost = gettemp3;


                // COLOR TEMP
                if (DeviceStatus.Series == ProductLine.Stream)
                {
                    if (GamingColorTempCombo.SelectedIndex == 0) {
                        gettemp3 = 0;
                    } else if (GamingColorTempCombo.SelectedIndex == 1) {
                        gettemp3 = 1;
                    } else if (GamingColorTempCombo.SelectedIndex == 2) {
                        gettemp3 = 2;
                    }
                    else if (GamingColorTempCombo.SelectedIndex == 3)
                    {
                        gettemp3 = 3;
                    }
                    else if (GamingColorTempCombo.SelectedIndex == 4)
                    {
                        gettemp3 = 4;
                    }
                    else if (GamingColorTempCombo.SelectedIndex == 5)
                    {
                        gettemp3 = 5;
                    }
                    else if (GamingColorTempCombo.SelectedIndex == 6)
                    {
                        gettemp3 = 6;
                    }
                    else {
                        // Any index other than 0 to 6, including -1 for no selection, is stored as
                        // 7.
                        gettemp3 = 7;
                    }

                    // Example: a combo at 2 and a stored 7 end as combo 7 and field 2, with the
                    // three gain sliders and gain fields swapped. The stored value decides the
                    // gain swap, not what the combo showed.
                    switch (CurrentSettings.ColorTemp)
                    {
                        case 0:
                            GamingColorTempCombo.SelectedIndex = 0;
                            break;
                        case 1:
                            GamingColorTempCombo.SelectedIndex = 1;
                            break;
                        case 2:
                            GamingColorTempCombo.SelectedIndex = 2;
                            break;
                        case 3:
                            GamingColorTempCombo.SelectedIndex = 3;
                            break;
                        case 4:
                            GamingColorTempCombo.SelectedIndex = 4;
                            break;
                        case 5:
                            GamingColorTempCombo.SelectedIndex = 5;
                            break;
                        case 6:
                            GamingColorTempCombo.SelectedIndex = 6;
                            break;
                        // The RGB gains are swapped only when the stored temperature is 7. For any
                        // other stored value they stay as they are on both sides.
                        case 7:
                            GamingColorTempCombo.SelectedIndex = 7;
                            gettemp = ColorRSlider.Value;
                            ColorRSlider.Value = CurrentSettings.RedGain;
                            CurrentSettings.RedGain = gettemp;
                            gettemp = ColorGSlider.Value;
                            ColorGSlider.Value = CurrentSettings.GreenGain;
                            CurrentSettings.GreenGain = gettemp;
                            gettemp = ColorBSlider.Value;
                            ColorBSlider.Value = CurrentSettings.BlueGain;
                            CurrentSettings.BlueGain = gettemp;
                            break;

                    }
                    // Written after the switch, because the switch reads the stored temperature to
                    // decide whether the gains swap.
                    CurrentSettings.ColorTemp = gettemp3;
                }
                else
                {
                    // Indexes above 2, and no selection, read as 3.
                    if (ColorTempCombo.SelectedIndex == 0) {
                        gettemp3 = 0;
                    } else if (ColorTempCombo.SelectedIndex == 1) {
                        gettemp3 = 1;
                    } else if (ColorTempCombo.SelectedIndex == 2) {
                        gettemp3 = 2;
                    } else {
                        gettemp3 = 3;
                    }

                    // Example: a combo at 3 and a stored 1 end as combo 1 and field 3. The gains
                    // stay untouched, because the stored value was not 3.
                    switch (CurrentSettings.ColorTemp)
                    {
                        case 0:
                            ColorTempCombo.SelectedIndex = 0;
                            break;
                        case 1:
                            ColorTempCombo.SelectedIndex = 1;
                            break;
                        case 2:
                            ColorTempCombo.SelectedIndex = 2;
                            break;
                        case 3:
                            ColorTempCombo.SelectedIndex = 3;
                            // Gains swap only when the stored temperature is 3, matching the
                            // Stream rule for 7.
                            gettemp = ColorRSlider.Value;
                            ColorRSlider.Value = CurrentSettings.RedGain;
                            CurrentSettings.RedGain = gettemp;
                            gettemp = ColorGSlider.Value;
                            ColorGSlider.Value = CurrentSettings.GreenGain;
                            CurrentSettings.GreenGain = gettemp;
                            gettemp = ColorBSlider.Value;
                            ColorBSlider.Value = CurrentSettings.BlueGain;
                            CurrentSettings.BlueGain = gettemp;
                            break;
                    }
                    CurrentSettings.ColorTemp = gettemp3;
                }
            }
        }
    }
}
