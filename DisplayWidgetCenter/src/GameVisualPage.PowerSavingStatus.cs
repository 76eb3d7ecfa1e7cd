/*
 * Keeps the game-visual page in step with the system's HDR state. When the HDR flag read from the
 * system differs from the state this page last applied, it reads the monitor's current display
 * mode through the VCP API. It then maps that code to the matching HDR or preset radio button for
 * the product line, and enables or disables the adjustment groups that go with HDR on or off.
 * CheckHDRPowerSavingStatus sleeps and retries monitor reads on its calling thread and routes
 * every UI change through Dispatcher.Invoke, while ApplyAcePowerSavingLock sets control states
 * directly to lock the Ace preset buttons and most adjustments. State is shared through
 * DisplayVariables, UserVariables and page fields such as isBypassSetModeCommand and
 * ProArtHDRMode.
 */
using H.Pipes.Args;
using IWshRuntimeLibrary;
using Newtonsoft.Json;
using Serilog;
using System;
using System.Drawing;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using WPFLocalizeExtension.Engine;
using static DisplayWidgetCenter.DisplayVariables;
using MessageBox = System.Windows.MessageBox;
using Path = System.IO.Path;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Page_GameVisual.xaml 的互動邏輯
    /// </summary>
    public partial class GameVisualPage : BasePage
    {
        //******************************** HDR Function Part *****************************************
        private void CheckHDRPowerSavingStatus()
        {
            // Locals shared by every branch: status is the last VCP read result, currentMode is
            // the raw mode code the monitor reports, scalerVersion is an out value of the same
            // read that is not read again in this method, and modeIndex is the preset index
            // derived on the HDR-off path.
            bool status = false;
            uint modeIndex = 0, scalerVersion = 0, currentMode = 0;

            // The system HDR flag is refreshed only when none of the three loading overlays is
            // visible; otherwise IsEnableHDR keeps its previous value and the comparison below
            // uses that. The visibility test runs inside Dispatcher.Invoke because WPF controls
            // may only be read on their dispatcher thread, and Invoke waits for the bool result.
            if (this.Dispatcher.Invoke(() => (Loading.Visibility == Visibility.Hidden) && (STDLoading.Visibility == Visibility.Hidden) && (ProArtLoading.Visibility == Visibility.Hidden)))
                DisplayVariables.IsEnableHDR = GetSystemHDRStatus();

            // Work happens only on a transition. IsSetHDRDone is the state this method last
            // applied and is updated at the end, so with HDR on and already applied (true against
            // true) the call returns without touching the monitor or the UI.
            if (DisplayVariables.IsEnableHDR != DisplayVariables.IsSetHDRDone)
            {

                // These flags are set before the on/off split, so they hold for both HDR on and
                // HDR off.
                DisplayVariables.IsPowerAndHDRChanged = true;
                UserVariables.UIsSettingsChanged = false;
                UserVariables.UIsPreviousOrNextMode = 1;    // Set 1 to hide "Apply" button


                // HDR turned on: each product line selects the HDR mode control that matches the
                // monitor, and then the adjustments listed in the later blocks are disabled.
                if (DisplayVariables.IsEnableHDR == true)
                {
                    Serilog.Log.Information("[DisplayWidgetCenter::CheckHDRPowerSavingStatus] Set HDR ON, EnableHDRFlag: " + DisplayVariables.IsEnableHDR.ToString() + " ,IsHDRNative: " + DisplayVariables.IsHDRNative.ToString());
                    if (DeviceStatus.Series == ProductLine.ProArt)
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            // BackUp is checked on the UI thread before the mode read starts; the
                            // HDR-off path does the same before its own read.
                            BackUp.IsChecked = true;
                        });

                        //for in case remote PC Booting, but Remote screen in PowerOFF or Powersaving, loop 3 times
                        for (int RetryIndex = 0; RetryIndex <= 3; RetryIndex++)
                        {
                            // RetryIndex runs from 0 through 3, so the loop makes up to four
                            // passes of two reads each, with 1.5 s before every read. In the worst
                            // case this blocks the calling thread for about 12 s. A read counts
                            // only when the mode's high byte is 15 to 20; status is logged but
                            // does not stop the loop.
                            Thread.Sleep(1500);
                            // GetDisplayMode fills currentMode and scalerVersion by reference and
                            // returns whether the VCP read succeeded.
                            status = vcpAPI.GetDisplayMode(hMonitor,ref currentMode, ref scalerVersion, DeviceStatus.Series);
                            Log.Information("[DisplayWidgetCenter::CheckHDRPowerSavingStatus] Read Previous Mode: " + currentMode.ToString() + ", " + status.ToString());
                            // (currentMode & 0xFF00) >> 8 takes the high byte. For 0x1001 it gives
                            // 0x10 = 16, which is in range and ends the loop; for 0x0011 it gives
                            // 0, so the read is repeated. If no pass matches, currentMode keeps
                            // the last value read and reaches the switch below as it is.
                            if (((currentMode & 0xFF00) >> 8) == 15 || ((currentMode & 0xFF00) >> 8) == 16 ||
                                ((currentMode & 0xFF00) >> 8) == 17 || ((currentMode & 0xFF00) >> 8) == 18 ||
                                ((currentMode & 0xFF00) >> 8) == 19 || ((currentMode & 0xFF00) >> 8) == 20)
                            {
                                break;
                            }
                            else //double check, for in case MCCS Timeout, delay 1.5 second, and re-read
                            {
                                // The second read in the same pass uses the same high-byte test,
                                // so one pass can succeed on either read.
                                Thread.Sleep(1500);
                                status = vcpAPI.GetDisplayMode(hMonitor,ref currentMode, ref scalerVersion, DeviceStatus.Series);
                                Log.Information("[DisplayWidgetCenter::CheckHDRPowerSavingStatus] Delay 1.5sec, Re-Read Previous Mode: " + currentMode.ToString() + ", " + status.ToString());
                                if (((currentMode & 0xFF00) >> 8) == 15 || ((currentMode & 0xFF00) >> 8) == 16 ||
                                    ((currentMode & 0xFF00) >> 8) == 17 || ((currentMode & 0xFF00) >> 8) == 18 ||
                                    ((currentMode & 0xFF00) >> 8) == 19 || ((currentMode & 0xFF00) >> 8) == 20)
                                {
                                    break;
                                }
                            }
                        }

                        this.Dispatcher.Invoke(() =>
                        {
                            // Runs on the UI thread before any radio button is checked, so the
                            // sub-mode and PQ/HLG visibility calls come first.
                            if (DisplayVariables.IsSupportMultiP3)
                                SetProArtDCIP3SubModeStatus(false);

                            if (DisplayVariables.IsProArtWithoutVSeries)
                                SetHDRPQHLGVisibility(true, DisplayVariables.IsEnableHDR);

                            // isBypassSetModeCommand is set before any IsChecked assignment in
                            // this block, so the Checked events raised by those assignments fire
                            // with the flag already true.
                            isBypassSetModeCommand = true;
                            // The switch matches the whole code, not just the high byte. Under the
                            // PQ and generic HDR modes, a low byte of 0x00, 0x01 or 0x02 picks the
                            // HDROptimal, HDROPTClip or HDRBasic sub-option. ProArtHDRMode keeps
                            // only the high-byte form: for example, 0x0F01 checks HDRPQDCI and
                            // HDROPTClip and stores 0x0F00.
                            switch (currentMode)
                            {
                                case 0x0011:
                                // HLG modes are matched both as a plain code and with 0xFF in the
                                // low byte; both forms store the plain value in ProArtHDRMode.
                                case 0x11FF:
                                    HDRHLGBT2100.IsChecked = true;
                                    ProArtHDRMode = 0x011;
                                    break;

                                case 0x0012:
                                case 0x12FF:
                                    HDRHLGDCI.IsChecked = true;
                                    ProArtHDRMode = 0x012;
                                    break;

                                // For PQ DCI the high byte is 0x0F (15), the bottom of the range
                                // the read loop accepts; 0x0F00, 0x0F01 and 0x0F02 differ only in
                                // the sub-option.
                                case 0x0F00:
                                    HDRPQDCI.IsChecked = true;
                                    ProArtHDRMode = 0x0F00;
                                    HDROptimal.IsChecked = true;
                                    break;

                                case 0x0F01:
                                    HDRPQDCI.IsChecked = true;
                                    ProArtHDRMode = 0x0F00;
                                    HDROPTClip.IsChecked = true;
                                    break;

                                case 0x0F02:
                                    HDRPQDCI.IsChecked = true;
                                    ProArtHDRMode = 0x0F00;
                                    HDRBasic.IsChecked = true;
                                    break;

                                case 0x1000:
                                    HDRPQBT2020.IsChecked = true;
                                    ProArtHDRMode = 0x1000;
                                    HDROptimal.IsChecked = true;
                                    break;

                                case 0x1001:
                                    HDRPQBT2020.IsChecked = true;
                                    ProArtHDRMode = 0x1000;
                                    HDROPTClip.IsChecked = true;
                                    break;

                                case 0x1002:
                                    HDRPQBT2020.IsChecked = true;
                                    ProArtHDRMode = 0x1000;
                                    HDRBasic.IsChecked = true;
                                    break;

                                // The 0x14xx codes check the generic HDR button with the same
                                // sub-option scheme; their high byte, 20, is the top of the range
                                // the read loop accepts.
                                case 0x1400:
                                    HDR.IsChecked = true;
                                    ProArtHDRMode = 0x1400;
                                    HDROptimal.IsChecked = true;
                                    break;

                                case 0x1401:
                                    HDR.IsChecked = true;
                                    ProArtHDRMode = 0x1400;
                                    HDROPTClip.IsChecked = true;
                                    break;

                                case 0x1402:
                                    HDR.IsChecked = true;
                                    ProArtHDRMode = 0x1400;
                                    HDRBasic.IsChecked = true;
                                    break;

                                // The two 0x13xx codes set only ProArtHDRMode and a Dolby Vision
                                // sub-option; no primary HDR radio button is checked for them.
                                case 0x1303:
                                    ProArtHDRMode = 0x1300;
                                    HDRDolbyVisionDark.IsChecked = true;
                                    break;

                                case 0x1304:
                                    ProArtHDRMode = 0x1300;
                                    HDRDolbyVisionBright.IsChecked = true;
                                    break;

                                // Any unlisted code, including a value left by reads that never
                                // matched, checks only HDROptimal and leaves ProArtHDRMode
                                // unchanged.
                                default:
                                    HDROptimal.IsChecked = true;
                                    break;
                            }
                        });
                    }
                    else if (DeviceStatus.Series == ProductLine.CoreShader)
                    {
                        // HDRMode stays 0 when advanced HDR is unsupported. In that case only the
                        // plain HDR button is checked and the racing and HDR mode-name labels are
                        // swapped.
                        uint HDRMode = 0;
                        
                        if (DisplayVariables.IsSupportAdvanceHDR)
                            HDRMode = GetAdvanceHDRMode();
                            
                        Log.Information("[DisplayWidgetCenter::CheckHDRPowerSavingStatus] Get HDR Mode: " + HDRMode);

                        this.Dispatcher.Invoke(() =>
                        {
                            if (DisplayVariables.IsSupportAdvanceHDR == false)
                            {
                                HDR.IsChecked = true;
                                RACINGModeName.Visibility = Visibility.Hidden;
                                HDRModeName.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                // All name labels and both sub-mode grids are cleared first, so
                                // only the grid chosen below is shown.
                                SetAllModeNameOFF();
                                SetHDR10SubModeGrid(false);
                                SetHDRDolbySubModeGrid(false);
                                // DolbyOrHDR starts as the high byte and is overridden for
                                // one-byte codes: 0x1 to 0x4 count as HDR10 and 0x5 to 0x7 as
                                // Dolby. So 0x0006 gives 2 (Dolby grid, DolbyDark). 0x0201 gives 2
                                // from its high byte (Dolby grid, but HDRCinema from the low
                                // byte). 0x0008 gives 0 and lands on the HDR10 side with HDR500.
                                uint DolbyOrHDR = (HDRMode & 0xFF00) >> 8;
                                if (HDRMode == 0x1 || HDRMode == 0x2 || HDRMode == 0x3 || HDRMode == 0x4)
                                    DolbyOrHDR = 0x1;
                                else if (HDRMode == 0x5 || HDRMode == 0x6 || HDRMode == 0x7)
                                    DolbyOrHDR = 0x2;

                                // Set before the first IsChecked assignment so the events it
                                // raises see the flag true; the default case below may clear it
                                // afterwards.
                                isBypassSetModeCommand = true;
                                if (DolbyOrHDR == 0x2)
                                {
                                    SetHDRDolbySubModeGrid(true);
                                    HDRDolbyVision.IsChecked = true;
                                }
                                else
                                {
                                    SetHDR10SubModeGrid(true);      // HDR10 Cinema, Gaming, Console, HDR4, HDR5, HDR6
                                    HDR.IsChecked = true;
                                }

                                // The sub-option is picked from the low byte alone, whichever grid
                                // was opened above.
                                switch (HDRMode&0xFF)
                                {
                                    case 0x01:
                                        HDRCinema.IsChecked = true;
                                        break;
                                    case 0x02:
                                        HDRGaming.IsChecked = true;
                                        break;
                                    case 0x03:
                                        HDRConsole.IsChecked = true;
                                        break;
                                    case 0x04:
                                        HDR400.IsChecked = true;
                                        break;
                                    case 0x05:
                                        DolbyBright.IsChecked = true;
                                        break;
                                    case 0x06:
                                        DolbyDark.IsChecked = true;
                                        break;
                                    case 0x07:
                                        DolbyGaming.IsChecked = true;
                                        break;
                                    case 0x08:
                                        HDR500.IsChecked = true;
                                        break;
                                    case 0x09:
                                        HDR600.IsChecked = true;
                                        break;
                                    default:
                                        // When the low byte is outside 1 to 9, no sub-option is
                                        // checked and the flag goes back to false, after HDR or
                                        // HDRDolbyVision was already checked with it true.
                                        isBypassSetModeCommand = false;
                                        break;
                                }

                                // In HDR mode should set pervious preset mode as left side (non-puzzle)
                                if (ArrowLeft.Visibility == Visibility.Visible)
                                {
                                    // Only when the left arrow is visible is the page moved to its
                                    // left end and the preset icons repositioned.
                                    SetGameVisualLeftEndSide(true);
                                    SetPresetModeIconPosition();
                                }
                            }
                        });
                    }
                    else if (DeviceStatus.Series == ProductLine.Ace)
                    {
                        // The Ace branch repeats the CoreShader mode decoding, with two
                        // differences: SetAceHDRIconPosition runs first, and the non-advanced case
                        // calls SetPresetModeIconPosition instead of swapping labels. It then does
                        // its own control disabling, which is why the shared block below excludes
                        // Ace.
                        uint HDRMode = 0;

                        this.Dispatcher.Invoke(() =>
                        {
                            SetAceHDRIconPosition(true);
                        });

                        if (DisplayVariables.IsSupportAdvanceHDR)
                            HDRMode = GetAdvanceHDRMode();

                        Log.Information("[DisplayWidgetCenter::CheckHDRPowerSavingStatus] Get HDR Mode: " + HDRMode);
                        
                        this.Dispatcher.Invoke(() =>
                        {
                            if (DisplayVariables.IsSupportAdvanceHDR == false)
                            {
                                HDR.IsChecked = true;
                                SetPresetModeIconPosition();
                            }
                            else
                            {
                                SetAllModeNameOFF();
                                SetHDR10SubModeGrid(false);
                                SetHDRDolbySubModeGrid(false);
                                // Same code-to-control mapping as the CoreShader branch, kept as a
                                // separate copy, so an edit to one leaves the other unchanged.
                                uint DolbyOrHDR = (HDRMode & 0xFF00) >> 8;
                                if (HDRMode == 0x1 || HDRMode == 0x2 || HDRMode == 0x3 || HDRMode == 0x4)
                                    DolbyOrHDR = 0x1;
                                else if (HDRMode == 0x5 || HDRMode == 0x6 || HDRMode == 0x7)
                                    DolbyOrHDR = 0x2;

                                isBypassSetModeCommand = true;
                                if (DolbyOrHDR == 0x2)
                                {
                                    SetHDRDolbySubModeGrid(true);
                                    HDRDolbyVision.IsChecked = true;
                                }
                                else
                                {
                                    SetHDR10SubModeGrid(true);      // HDR10 Cinema, Gaming, Console, HDR4, HDR5, HDR6
                                    HDR.IsChecked = true;
                                }

                                switch (HDRMode & 0xFF)
                                {
                                    case 0x01:
                                        HDRCinema.IsChecked = true;
                                        break;
                                    case 0x02:
                                        HDRGaming.IsChecked = true;
                                        break;
                                    case 0x03:
                                        HDRConsole.IsChecked = true;
                                        break;
                                    case 0x04:
                                        HDR400.IsChecked = true;
                                        break;
                                    case 0x05:
                                        DolbyBright.IsChecked = true;
                                        break;
                                    case 0x06:
                                        DolbyDark.IsChecked = true;
                                        break;
                                    case 0x07:
                                        DolbyGaming.IsChecked = true;
                                        break;
                                    case 0x08:
                                        HDR500.IsChecked = true;
                                        break;
                                    case 0x09:
                                        HDR600.IsChecked = true;
                                        break;
                                    default:
                                        isBypassSetModeCommand = false;
                                        break;
                                }

                                // In HDR mode should set pervious preset mode as left side (non-puzzle)
                                if (ArrowLeft.Visibility == Visibility.Visible)
                                {
                                    SetGameVisualLeftEndSide(true);
                                    SetPresetModeIconPosition();
                                }
                            }
                        });

                        // Ace disables its own set of groups, including OD and the Ace six-color,
                        // richness and gamma groups; unlike the shared block below, it does not
                        // touch Hue or ASCR.
                        this.Dispatcher.Invoke(() =>
                        {
                            // The AI button is disabled only when AI mode is on and its engine is
                            // ready; otherwise its enabled state is left alone.
                            if ((isAIModeEnable == true) && (isAiEngineReady == true))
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
                            SetAceSixColorSaturationGroup(false);   // 4
                            SetAceSixColorHueGroup(false);          // 4
                            SetAceColorRichnessGroup(false);        // 4
                            SetAceGammaGroup(false);                // 1
                            SetODGroup(false);
                            SetSliderBarStyle();
                            SetColorTempSliderBarStyle();
                            Reset.IsEnabled = false;
                            Compare.IsEnabled = false;
                            // IsPowerSavingMode is cleared, and CallFromPage is then called with
                            // GameVisual, SystemSettings and the current IsEnableHDR value, as in
                            // the other two blocks of this method that make this call.
                            DisplayVariables.IsPowerSavingMode = false;

                            mainWindow.CallFromPage(MainWindow.ControlBehavior.GameVisual, MainWindow.ControlBehavior.SystemSettings, 0, 0, "", "", DisplayVariables.IsEnableHDR,false);
                        });
                    }
                    else if (DeviceStatus.Series == ProductLine.MainStream)
                    {
                        // MainStream has no HDR sub-modes here: only RTS is checked, with
                        // isBypassSetModeCommand set first, outside the Dispatcher call.
                        isBypassSetModeCommand = true;
                        this.Dispatcher.Invoke(() =>
                        {
                            RTS.IsChecked = true;
                        });
                    }

                    // This is the common lock for every series except Ace, including ProArt and
                    // any series without a branch above. Contrast, saturation and color
                    // temperature are handled differently: CoreShader runs their Load calls and
                    // enables them, MainStream disables them, and other series leave them as they
                    // were.
                    if (DeviceStatus.Series != ProductLine.Ace)
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            if ((isAIModeEnable == true) && (isAiEngineReady == true))
                                Ai.IsEnabled = false;

                            if (DeviceStatus.Series == ProductLine.CoreShader)
                            {
                                LoadContrast();
                                LoadSaturation();
                                LoadColorTemp();

                                SetContrastGroup(true);
                                SetSaturationGroup(true);
                                SetColorTempGroup(true);
                            }
                            else if (DeviceStatus.Series == ProductLine.MainStream)
                            {
                                SetContrastGroup(false);
                                SetSaturationGroup(false);
                                SetColorTempGroup(false);
                            }

                            // Brightness, hue, blue filter, the three color gains, ASCR and shadow
                            // boost are disabled for all of these series while HDR is on.
                            SetBrightnessGroup(false);
                            SetHueGroup(false);
                            SetBlueFilterGroup(false);
                            SetRedColorGroup(false);
                            SetGreenColorGroup(false);
                            SetBlueColorGroup(false);
                            SetASCRGroup(false);
                            SetShadowBoostGroup(false);
                            Reset.IsEnabled = false;
                            Compare.IsEnabled = false;
                            DisplayVariables.IsPowerSavingMode = false;

                            mainWindow.CallFromPage(MainWindow.ControlBehavior.GameVisual, MainWindow.ControlBehavior.SystemSettings, 0, 0, "", "", DisplayVariables.IsEnableHDR,false);
                        });
                    }
                }
                else
                {
                    // HDR turned off: adjustments are re-enabled first, and then the monitor is
                    // asked which preset it returned to, so the matching button can be checked.
                    Serilog.Log.Information("[DisplayWidgetCenter::CheckHDRPowerSavingStatus] System Set HDR OFF, EnableHDRFlag: " + DisplayVariables.IsEnableHDR.ToString() + " ,IsHDRNative: " + DisplayVariables.IsHDRNative.ToString());
                    this.Dispatcher.Invoke(() =>
                    {
                        // Every preset mode is re-enabled. Saturation, hue and ASCR stay disabled,
                        // while brightness, contrast, blue filter, the color gains, shadow boost
                        // and color temperature come back on.
                        SetAllSplendidModeEnable(true);
                        // When IsProArtWithoutVSeries holds on ProArt, PQ/HLG visibility follows
                        // IsHDRPreviewEnable; IsEnableHDR is passed along and is false on this
                        // path.
                        if ((DeviceStatus.Series == ProductLine.ProArt) && (DisplayVariables.IsProArtWithoutVSeries))
                        {
                            if (IsHDRPreviewEnable())
                                SetHDRPQHLGVisibility(true, DisplayVariables.IsEnableHDR);
                            else
                                SetHDRPQHLGVisibility(false, DisplayVariables.IsEnableHDR);
                        }

                        SetBrightnessGroup(true);
                        SetContrastGroup(true);
                        SetSaturationGroup(false);
                        SetHueGroup(false);
                        SetBlueFilterGroup(true);
                        SetRedColorGroup(true);
                        SetGreenColorGroup(true);
                        SetBlueColorGroup(true);
                        SetASCRGroup(false);
                        SetShadowBoostGroup(true);
                        SetColorTempGroup(true);
                        Reset.IsEnabled = true;
                        Compare.IsEnabled = true;
                        mainWindow.CallFromPage(MainWindow.ControlBehavior.GameVisual, MainWindow.ControlBehavior.SystemSettings, 0, 0, "", "", DisplayVariables.IsEnableHDR,false);
                    });

                    // BackUp is checked in its own Dispatcher call, after the enable block and
                    // before the blocking reads.
                    this.Dispatcher.Invoke(() =>
                    {
                        BackUp.IsChecked = true;
                    });

                    // Restore User’s Previous Preset Mode Icon
                    //for in case remote PC Booting, but Remote screen in PowerOFF or Powersaving, loop 3 times
                    for (int RetryIndex = 0; RetryIndex <= 3; RetryIndex++)
                    {
                        // Here the loop stops as soon as the VCP call reports success, whatever
                        // code it returns. Four passes of two reads with 2 s waits mean up to
                        // about 16 s of blocking. If every read fails, currentMode holds whatever
                        // the last call left in it.
                        Thread.Sleep(2000);
                        status = vcpAPI.GetDisplayMode(hMonitor,ref currentMode, ref scalerVersion, DeviceStatus.Series);
                        Log.Information("[DisplayWidgetCenter::CheckHDRPowerSavingStatus] Read Previous Mode: " + currentMode.ToString() + ", " + status.ToString());
                        if (status == true)
                        {
                            break;
                        }
                        else //double check, for in case MCCS Timeout, delay 2 second, and re-read
                        {
                            Thread.Sleep(2000);
                            status = vcpAPI.GetDisplayMode(hMonitor,ref currentMode, ref scalerVersion, DeviceStatus.Series);
                            Log.Information("[DisplayWidgetCenter::CheckHDRPowerSavingStatus] Delay 2sec, Re-Read Previous Mode: " + currentMode.ToString() + ", " + status.ToString());
                            if (status == true)
                            {
                                break;
                            }
                        }
                    }

                    // Non-ProArt codes keep only the low byte, so 0x0F05 becomes 0x05. ProArt
                    // keeps the full word because its index sits in the high byte and is extracted
                    // in the ProArt switch.
                    if (DeviceStatus.Series != ProductLine.ProArt)
                        currentMode &= 0xFF;

                    // CheckAndSetSRGBMode receives the series, the sRGB-calibration flag and the
                    // masked code; its return value, not currentMode, drives every preset switch
                    // below.
                    modeIndex = vcpAPI.CheckAndSetSRGBMode(DeviceStatus.Series, DisplayVariables.IsSRGBCalibration, currentMode);
                    // Both HDR sub-mode grids are hidden because HDR is off. Here 0x0003 and
                    // 0x000A both check SRGB, and 0x0004 means User, whereas on MainStream and
                    // Portable it means RTS.
                    if ((DeviceStatus.Series == ProductLine.CoreShader) || (DeviceStatus.Series == ProductLine.Ace))
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            SetHDR10SubModeGrid(false);
                            SetHDRDolbySubModeGrid(false);
                            isBypassSetModeCommand = true;
                            switch (modeIndex)
                            {
                                case 0x0001:
                                    Cinema.IsChecked = true;
                                    break;
                                case 0x0002:
                                    Scenery.IsChecked = true;
                                    break;
                                case 0x0003:
                                    SRGB.IsChecked = true;
                                    break;
                                case 0x0004:
                                    User.IsChecked = true;
                                    break;
                                case 0x0005:
                                    Racing.IsChecked = true;
                                    break;
                                case 0x0006:
                                    RTS.IsChecked = true;
                                    break;
                                case 0x0007:
                                    FPS.IsChecked = true;
                                    break;
                                case 0x0008:
                                    MOBA.IsChecked = true;
                                    break;
                                case 0x000A:
                                    SRGB.IsChecked = true;
                                    break;
                                case 0x000B:
                                    FPS1.IsChecked = true;
                                    break;
                                case 0x000C:
                                    FPS2.IsChecked = true;
                                    break;
                                case 0x000D:
                                    FPS3.IsChecked = true;
                                    break;
                                case 0x0012:
                                    User2.IsChecked = true;
                                    break;
                                case 0x0013:
                                    User3.IsChecked = true;
                                    break;
                                default:
                                    // An unknown index checks nothing and leaves the current
                                    // selection, except in debug mode, where Racing is checked as
                                    // a fallback.
                                    if (MainWindow.IsDebugMode)
                                        Racing.IsChecked = true;
                                    break;
                            }

                            // Only Ace repositions the preset icons after the selection.
                            if (DeviceStatus.Series == ProductLine.Ace)
                                SetPresetModeIconPosition();
                        });
                    }
                    else if ((DeviceStatus.Series == ProductLine.MainStream) || (DeviceStatus.Series == ProductLine.Portable))
                    {
                        // Same table shape with 0x0004 and 0x0006 swapped relative to CoreShader
                        // and Ace: 4 is RTS and 6 is User. This table has no FPS1 to FPS3, User2
                        // or User3 entries, and its debug fallback is RTS.
                        this.Dispatcher.Invoke(() =>
                        {
                            isBypassSetModeCommand = true;
                            switch (modeIndex)
                            {
                                case 0x0001:
                                    Cinema.IsChecked = true;
                                    break;
                                case 0x0002:
                                    Scenery.IsChecked = true;
                                    break;
                                case 0x0003:
                                    SRGB.IsChecked = true;
                                    break;
                                case 0x0004:
                                    RTS.IsChecked = true;
                                    break;
                                case 0x0005:
                                    Racing.IsChecked = true;
                                    break;
                                case 0x0006:
                                    User.IsChecked = true;
                                    break;
                                case 0x0007:
                                    FPS.IsChecked = true;
                                    break;
                                case 0x0008:
                                    MOBA.IsChecked = true;
                                    break;
                                default:
                                    if (MainWindow.IsDebugMode)
                                        RTS.IsChecked = true;
                                    break;
                            }
                        });
                    }
                    else if (DeviceStatus.Series == ProductLine.ProArt)
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            isBypassSetModeCommand = true;
                            // ProArt indices sit in the high byte: a returned 0x0A00 becomes 0x0A,
                            // which checks Racing and, when multiple P3 sub-modes are supported,
                            // SubDCIP3. This reassigns the captured modeIndex local inside the
                            // lambda.
                            modeIndex = (modeIndex & 0xFF00) >> 8;
                            switch (modeIndex)
                            {
                                case 0x0001:
                                    RTS.IsChecked = true;
                                    break;
                                case 0x0005:
                                    FPS.IsChecked = true;
                                    break;
                                case 0x0008:
                                    Cinema.IsChecked = true;
                                    break;
                                case 0x0009:
                                    Scenery.IsChecked = true;
                                    break;
                                case 0x000A:
                                    Racing.IsChecked = true;
                                    if (DisplayVariables.IsSupportMultiP3)
                                        SubDCIP3.IsChecked = true;
                                    break;
                                case 0x000B:
                                    SRGB.IsChecked = true;
                                    break;
                                case 0x000E:
                                    MOBA.IsChecked = true;
                                    break;
                                case 0x000F:
                                    HDRPQDCI.IsChecked = true;
                                    break;
                                case 0x0010:
                                    HDRPQBT2020.IsChecked = true;
                                    break;
                                case 0x0011:
                                    HDRHLGBT2100.IsChecked = true;
                                    break;
                                case 0x0012:
                                    HDRHLGDCI.IsChecked = true;
                                    break;
                                // 0x1F and 0x20 also check Racing, with SubDisplayP3 or SubMModel3
                                // as the sub-option, so Racing is the parent button for three
                                // different sub-mode indices here.
                                case 0x001F:
                                    Racing.IsChecked = true;
                                    SubDisplayP3.IsChecked = true;
                                    break;
                                case 0x0020:
                                    Racing.IsChecked = true;
                                    SubMModel3.IsChecked = true;
                                    break;
                                case 0x0016:
                                    User.IsChecked = true;
                                    break;
                                case 0x0017:
                                    User2.IsChecked = true;
                                    break;
                                case 0x001E:
                                    User3.IsChecked = true;
                                    break;
                                // These listed indices are handled like any unknown one: no button
                                // is checked and the current selection stays, with no debug
                                // fallback on this product line.
                                case 0x0002:
                                case 0x0003:
                                case 0x0004:
                                case 0x0006:
                                case 0x0007:
                                case 0x000C:
                                case 0x000D:
                                case 0x0013:
                                case 0x0014:
                                case 0x0015:
                                default:
                                    break;
                            }
                        });
                    }
                    else
                    {
                        // Series without a dedicated branch use the CoreShader numbering for
                        // indices 1 to 8 but have none of its extended entries.
                        this.Dispatcher.Invoke(() =>
                        {
                            isBypassSetModeCommand = true;
                            switch (modeIndex)
                            {
                                case 0x0001:
                                    Cinema.IsChecked = true;
                                    break;
                                case 0x0002:
                                    Scenery.IsChecked = true;
                                    break;
                                case 0x0003:
                                    SRGB.IsChecked = true;
                                    break;
                                case 0x0004:
                                    User.IsChecked = true;
                                    break;
                                case 0x0005:
                                    Racing.IsChecked = true;
                                    break;
                                case 0x0006:
                                    RTS.IsChecked = true;
                                    break;
                                case 0x0007:
                                    FPS.IsChecked = true;
                                    break;
                                case 0x0008:
                                    MOBA.IsChecked = true;
                                    break;
                                default:
                                    if (MainWindow.IsDebugMode)
                                        Racing.IsChecked = true;
                                    break;
                            }
                        });
                    }
                }


                // Recording the applied state here makes the next call a no-op until the system
                // HDR flag changes again; it is recorded even when every monitor read failed.
                DisplayVariables.IsSetHDRDone = DisplayVariables.IsEnableHDR;
            }
        }

        /// <summary>
        /// Locks the Ace page: all thirteen preset buttons are disabled, brightness and contrast
        /// stay enabled, and the other groups it calls are disabled. Properties are set directly,
        /// without Dispatcher.Invoke, so the caller must already be on the UI thread; WPF throws
        /// when a control is touched from another thread.
        /// </summary>
        private void ApplyAcePowerSavingLock()
        {
            Cinema.IsEnabled = false;
            Scenery.IsEnabled = false;
            SRGB.IsEnabled = false;
            User.IsEnabled = false;
            Racing.IsEnabled = false;
            RTS.IsEnabled = false;
            FPS.IsEnabled = false;
            MOBA.IsEnabled = false;
            FPS1.IsEnabled = false;
            FPS2.IsEnabled = false;
            FPS3.IsEnabled = false;
            User2.IsEnabled= false;
            User3.IsEnabled = false;
            // Same AI guard as the HDR paths: the button is disabled only when AI mode is on and
            // the engine is ready.
            if (isAIModeEnable == true && isAiEngineReady)
                Ai.IsEnabled = false;

                SetBrightnessGroup(true);
                SetContrastGroup(true);
                SetSaturationGroup(false);
                SetHueGroup(false);
                SetODGroup(false);
                SetBlueFilterGroup(false);
                SetASCRGroup(false);
                SetShadowBoostGroup(false);
                SetColorTempGroup(false);
                SetRedColorGroup(false);
                SetGreenColorGroup(false);
                SetBlueColorGroup(false);
                SetVRRGroup(false);

            // ELMB and OLED anti-flicker each have a CB group and a plain group; the Binary flags
            // choose which setter is called, and only that one is disabled.
            if (DisplayVariables.IsELMBBinary)
                SetELMBCBGroup(false);
            else
                SetELMBGroup(false);

            if (DisplayVariables.IsOLEDAntiFlickerBinary)
                SetOLEDAntiFlickerCBGroup(false);
            else
                SetOLEDAntiFlickerGroup(false);

            // The aspect control combo and its label are disabled directly rather than through a
            // group setter.
            AspectControlCombo.IsEnabled = false;
            AspectControlLabel.IsEnabled = false;

            SetAceSixColorSaturationGroup(false);   // 4
            SetAceSixColorHueGroup(false);          // 4
            SetAceColorRichnessGroup(false);        // 4
            SetAceGammaGroup(false);                // 1
            SetVividPixelGroup(false);
        }
    }
}
