/*
 * Applies a chosen display preset mode to the monitor and shows it on the page. Each non-empty
 * mode button handler maps its button to a preset value that depends on DeviceStatus.Series,
 * records a cloud count event, and passes the value through SetBehaviorBySaveStatus to
 * SetSplendidMode. SetSplendidMode stores the mode in CurrentSettings.PresentMode, shows at most
 * one matching mode label, and sends the mode through ExecuteModeLogic. It then hides the
 * controls, disables the mode buttons and queues ModeHandler on the thread pool. ExecuteModeLogic
 * consumes the one-shot isBypassSetModeCommand flag, skips sending while
 * CurrentSettings.InitialFlag is set, and otherwise writes either to every handle in
 * allModelPtrList or only to hMonitor. SetSplendidWithoutLoadMode writes the mode without the
 * label reset or loading state, and the remaining helpers switch HDR and toggle the HDR sub-mode
 * grids against the mode name grid.
 */
using System;
using System.Threading.Tasks;
using T = System.Threading.Thread;
using Serilog;

using DisplayIpc.Clients;
using System.Threading;
using System.Windows;
using static DisplayWidgetCenter.MainWindow;

namespace DisplayWidgetCenter
{
    public partial class GameVisualPage : BasePage
    {
        #region SetSplendidMode

        /// <summary>
        /// Hides every mode name label of every product line so that SetSplendidMode can then show
        /// just the one matching the new mode. Labels are set to Hidden rather than Collapsed, so
        /// in WPF they keep their layout space and the label area does not shift.
        /// </summary>
        private void SetAllModeNameOFF()
        {
            // These labels are shown by the Gaming switch in SetSplendidMode. Scenery, sRGB and
            // USER are also reused by the MainStream or Portable switches.
            RTSModeName.Visibility = Visibility.Hidden;
            FPSModeName.Visibility = Visibility.Hidden;
            CinemaModeName.Visibility = Visibility.Hidden;
            MOBAModeName.Visibility = Visibility.Hidden;
            SceneryModeName.Visibility = Visibility.Hidden;
            sRGBModeName.Visibility = Visibility.Hidden;
            RACINGModeName.Visibility = Visibility.Hidden;
            USERModeName.Visibility = Visibility.Hidden;

            // These labels are shown only by the MainStream and Portable switches, and
            // NightModeName also by SetSplendidWithoutLoadMode.
            STDModeName.Visibility = Visibility.Hidden;
            DarkModeName.Visibility = Visibility.Hidden;
            NightModeName.Visibility = Visibility.Hidden;
            TheaterModeName.Visibility = Visibility.Hidden;
            GameModeName.Visibility = Visibility.Hidden;
            ReadingModeName.Visibility = Visibility.Hidden;

            // SetSplendidMode never makes these labels visible, because its ProArt branch shows no
            // label. In this file HDRModeName is otherwise only hidden, by the HDR sub-mode grid
            // helpers.
            HDRModeName.Visibility = Visibility.Hidden;
            NativeModeName.Visibility = Visibility.Hidden;
            AdobeRGBModeName.Visibility = Visibility.Hidden;
            BT2020ModeName.Visibility = Visibility.Hidden;
            DCIP3ModeName.Visibility = Visibility.Hidden;
            DICOMModeName.Visibility = Visibility.Hidden;
            Rec709ModeName.Visibility = Visibility.Hidden;
            User1ModeName.Visibility = Visibility.Hidden;
            User2ModeName.Visibility = Visibility.Hidden;
            User3ModeName.Visibility = Visibility.Hidden;
        }

        #region Mode Sync Functions
        /// <summary>
        /// Dispatches one named setting to vcpAPI for a single monitor handle, so the same write
        /// can be fanned out over allModelPtrList. It returns the vcpAPI result, or false when the
        /// name matches no case. The string match is exact and case-sensitive, so "setHue" falls to
        /// default and returns false without writing anything.
        /// </summary>
        private bool SetModeSyncVCP(IntPtr ptr, string function, uint value)
        {
            // Starts false so that an unknown function name reports failure.
            var isSuccess = false;
            switch (function)
            {
                case "SetGameVisual":
                    // The display mode write also carries the series and the sRGB calibration
                    // flag, the same arguments that ExecuteModeLogic passes on its single-monitor
                    // path.
                    isSuccess = vcpAPI.SetDisplayMode(ptr, value, DeviceStatus.Series, DisplayVariables.IsSRGBCalibration);
                    break;
                case "SetBrightness":
                    isSuccess = vcpAPI.SetBrightness(ptr, value);
                    break;
                case "SetContrast":
                    isSuccess = vcpAPI.SetContrast(ptr, value);
                    break;
                case "SetSaturation":
                    isSuccess = vcpAPI.SetSaturation(ptr, value);
                    break;
                case "SetHue":
                    isSuccess = vcpAPI.SetHue(ptr, value);
                    break;
                case "SetOD":
                    isSuccess = vcpAPI.SetOD(ptr, value);
                    break;
                case "SetBlueLightFilter":
                    isSuccess = vcpAPI.SetBlueLightFilter(ptr, value);
                    break;
                case "SetSharpness":
                    isSuccess = vcpAPI.SetSharpness(ptr, value);
                    break;
                case "SetASCR":
                    // ASCR is the only setter here that takes an extra flag,
                    // DisplayVariables.IsNewVCP.
                    isSuccess = vcpAPI.SetASCR(ptr, value, DisplayVariables.IsNewVCP);
                    break;
                case "SetColorPreset":
                    isSuccess = vcpAPI.SetColorPreset(ptr, value);
                    break;
                case "SetRed":
                    isSuccess = vcpAPI.SetRed(ptr, value);
                    break;
                case "SetGreen":
                    isSuccess = vcpAPI.SetGreen(ptr, value);
                    break;
                case "SetBlue":
                    isSuccess = vcpAPI.SetBlue(ptr, value);
                    break;
                case "SetShadowBoost":
                    isSuccess = vcpAPI.SetShadowBoost(ptr, value);
                    break;
                case "SetGamma":
                    isSuccess = vcpAPI.SetGamma(ptr, value);
                    break;
                case "SetBlackLevelRed":
                    isSuccess = vcpAPI.SetBlackLevelRed(ptr, value);
                    break;
                case "SetBlackLevelGreen":
                    isSuccess = vcpAPI.SetBlackLevelGreen(ptr, value);
                    break;
                case "SetBlackLevelBlue":
                    isSuccess = vcpAPI.SetBlackLevelBlue(ptr, value);
                    break;
                case "SetBlackLevelSignal":
                    isSuccess = vcpAPI.SetBlackLevelSignal(ptr, value);
                    break;
                case "SetBacklight":
                    isSuccess = vcpAPI.SetBacklight(ptr, value);
                    break;
                case "SetProArtInputRange":
                    isSuccess = vcpAPI.SetProArtInputRange(ptr, value);
                    break;
                // Unmatched names, and a null name, which C# also routes to default, write nothing
                // and leave the result false.
                default:
                    break;
            }
            return isSuccess;
        }
        /// <summary>
        /// Sends a preset mode to the hardware unless one of two gates stops it.
        /// isBypassSetModeCommand is a one-shot skip: the call that finds it true clears it and
        /// sends nothing. A set CurrentSettings.InitialFlag skips the send without changing any
        /// flag. Example: with the bypass flag true and InitialFlag false, the first call returns
        /// and clears the flag, and a second call with the same mode is sent.
        /// </summary>
        private void ExecuteModeLogic(uint mode)
        {
            // The bypass flag is checked before InitialFlag, so a pending bypass is consumed even
            // while initialisation is in progress.
            if (isBypassSetModeCommand)
            {
                isBypassSetModeCommand = false;
                return;
            }
            else
            {
                if (!CurrentSettings.InitialFlag)
                {
                    // The sync path needs both the flag and at least one handle in the list. An
                    // empty list falls back to the single hMonitor write below.
                    if (isModeSyncEnable && allModelPtrList.Count > 0)
                    {
                        foreach (var ptr in allModelPtrList)
                        {
                            // Each handle gets its own Task.Run, so the writes run concurrently in
                            // no set order. The method returns before any of them finishes, and
                            // the bool from SetModeSyncVCP is discarded. Since C# 5 the foreach
                            // variable is fresh on each pass, so every lambda captures its own
                            // ptr.
                            _ = Task.Run(() => SetModeSyncVCP(ptr, "SetGameVisual", mode));
                        }
                    }
                    else
                    {
                        // The single-monitor path writes synchronously on the calling thread and
                        // ignores the returned result.
                        vcpAPI.SetDisplayMode(hMonitor, mode, DeviceStatus.Series, DisplayVariables.IsSRGBCalibration);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Central path for changing the preset mode. The outer switch picks the label and the
        /// hardware write for DeviceStatus.Series. A mode with no case in its series still updates
        /// PresentMode and still runs the loading steps at the end, but sends nothing. Example: on
        /// Gaming with Racing and CurrentSettings.ResetFlag true, RACINGModeName is shown, no write
        /// happens, and the loading style and ModeHandler still run.
        /// </summary>
        public void SetSplendidMode(uint mode)
        {
            // Stored before any check, so PresentMode reflects the request even when the monitor
            // write is skipped or bypassed.
            CurrentSettings.PresentMode = mode;
            // Clearing every label first leaves at most one visible after the switch below.
            SetAllModeNameOFF();

            switch (DeviceStatus.Series)
            {
                case (ProductLine.Gaming):
                    Log.Information("[DisplayWidgetCenter::SetSplendidMode] ROG PresentMode: " + mode);
                    // On the Gaming series HDR is turned off before any mode is written.
                    // SetHDREnable(false) always clears IsEnableHDR, so by the time the Racing
                    // case checks it, it is false, and Racing is blocked there only by ResetFlag.
                    if (DisplayVariables.IsEnableHDR == true)
                    {
                        SetHDREnable(false);
                        // Dispatcher.Invoke runs the grid changes synchronously on the page's
                        // dispatcher thread and waits for them to finish before the sleep.
                        Action headerSubModeAction = new Action(() =>
                        {
                            SetHDR10SubModeGrid(false);
                            SetHDRDolbySubModeGrid(false);
                        });
                        this.Dispatcher.Invoke(headerSubModeAction);
                        // Blocks the calling thread for 3000 ms after HDR is switched off and
                        // before the new mode is sent.
                        T.Sleep(3000);
                    }

                    // Each case shows its label and sends the value it matched. A value with no
                    // case here leaves all labels hidden and sends nothing.
                    switch (mode)
                    {
                        case (uint)SplendidLib.PresetMode.Cinema:
                            CinemaModeName.Visibility = Visibility.Visible;

                            ExecuteModeLogic(mode);
                            break;
                        case (uint)SplendidLib.PresetMode.Scenery:
                            SceneryModeName.Visibility = Visibility.Visible;

                            ExecuteModeLogic(mode);
                            break;
                        case (uint)SplendidLib.PresetMode.SRGB:
                            sRGBModeName.Visibility = Visibility.Visible;

                            ExecuteModeLogic(mode);
                            break;
                        case (uint)SplendidLib.PresetMode.USER:
                            USERModeName.Visibility = Visibility.Visible;

                            ExecuteModeLogic(mode);
                            break;
                        case (uint)SplendidLib.PresetMode.Racing:
                            RACINGModeName.Visibility = Visibility.Visible;

                            // Racing is sent only when no reset is in progress and HDR is off;
                            // otherwise only the label changes.
                            if (!CurrentSettings.ResetFlag)
                            {
                                if (DisplayVariables.IsEnableHDR == false)
                                {
                                    ExecuteModeLogic(mode);
                                }
                            }
                            break;
                        case (uint)SplendidLib.PresetMode.RTS:
                            RTSModeName.Visibility = Visibility.Visible;

                            ExecuteModeLogic(mode);
                            break;
                        case (uint)SplendidLib.PresetMode.FPS:
                            FPSModeName.Visibility = Visibility.Visible;

                            ExecuteModeLogic(mode);
                            break;
                        case (uint)SplendidLib.PresetMode.MOBA:
                            MOBAModeName.Visibility = Visibility.Visible;

                            ExecuteModeLogic(mode);
                            break;
                    }
                    break;
                case (ProductLine.MainStream):
                    Log.Information("[DisplayWidgetCenter::SetSplendidMode] MainStream PresentMode: " + mode);
                    // MainStream values come from PresetMode_M1. The set has no USER entry, so the
                    // button that maps to USER elsewhere sends Night on this series.
                    switch (mode)
                    {
                        case (uint)SplendidLib.PresetMode_M1.Theater:
                            TheaterModeName.Visibility = Visibility.Visible;

                            ExecuteModeLogic(mode);
                            break;
                        case (uint)SplendidLib.PresetMode_M1.Scenery:
                            SceneryModeName.Visibility = Visibility.Visible;

                            ExecuteModeLogic(mode);
                            break;
                        case (uint)SplendidLib.PresetMode_M1.sRGB:
                            sRGBModeName.Visibility = Visibility.Visible;

                            ExecuteModeLogic(mode);
                            break;
                        case (uint)SplendidLib.PresetMode_M1.STD:
                            STDModeName.Visibility = Visibility.Visible;

                            ExecuteModeLogic(mode);
                            break;
                        case (uint)SplendidLib.PresetMode_M1.Game:
                            GameModeName.Visibility = Visibility.Visible;

                            // Game follows the same gating as Racing on the Gaming series: it is
                            // not sent during a reset or while HDR is on.
                            if (!CurrentSettings.ResetFlag)
                            {
                                if (DisplayVariables.IsEnableHDR == false)
                                {
                                    ExecuteModeLogic(mode);
                                }
                            }
                            break;
                        case (uint)SplendidLib.PresetMode_M1.Night:
                            NightModeName.Visibility = Visibility.Visible;

                            ExecuteModeLogic(mode);
                            break;
                        case (uint)SplendidLib.PresetMode_M1.Reading:
                            ReadingModeName.Visibility = Visibility.Visible;

                            ExecuteModeLogic(mode);
                            break;
                        case (uint)SplendidLib.PresetMode_M1.Dark:
                            DarkModeName.Visibility = Visibility.Visible;

                            ExecuteModeLogic(mode);
                            break;
                    }
                    break;
                case (ProductLine.Portable):
                    Log.Information("[DisplayWidgetCenter::SetSplendidMode] Portable PresentMode: " + mode);
                    // Portable values come from PresetMode_P, which adds USER to the MainStream
                    // set of cases.
                    switch (mode)
                    {
                        case (uint)SplendidLib.PresetMode_P.Theater:
                            TheaterModeName.Visibility = Visibility.Visible;

                            ExecuteModeLogic(mode);
                            break;
                        case (uint)SplendidLib.PresetMode_P.Scenery:
                            SceneryModeName.Visibility = Visibility.Visible;

                            ExecuteModeLogic(mode);
                            break;
                        case (uint)SplendidLib.PresetMode_P.sRGB:
                            sRGBModeName.Visibility = Visibility.Visible;

                            ExecuteModeLogic(mode);
                            break;
                        case (uint)SplendidLib.PresetMode_P.STD:
                            STDModeName.Visibility = Visibility.Visible;

                            ExecuteModeLogic(mode);
                            break;
                        case (uint)SplendidLib.PresetMode_P.Game:
                            GameModeName.Visibility = Visibility.Visible;

                            // Same reset and HDR gating as MainStream Game.
                            if (!CurrentSettings.ResetFlag)
                            {
                                if (DisplayVariables.IsEnableHDR == false)
                                {
                                    ExecuteModeLogic(mode);
                                }
                            }
                            break;
                        case (uint)SplendidLib.PresetMode_P.Night:
                            NightModeName.Visibility = Visibility.Visible;

                            ExecuteModeLogic(mode);
                            break;
                        case (uint)SplendidLib.PresetMode_P.Reading:
                            ReadingModeName.Visibility = Visibility.Visible;

                            ExecuteModeLogic(mode);
                            break;
                        case (uint)SplendidLib.PresetMode_P.Dark:
                            DarkModeName.Visibility = Visibility.Visible;

                            ExecuteModeLogic(mode);
                            break;
                        case (uint)SplendidLib.PresetMode_P.USER:
                            USERModeName.Visibility = Visibility.Visible;

                            ExecuteModeLogic(mode);
                            break;
                    }
                    break;
                case (ProductLine.ProArt):
                    // ProArt shows no mode name label. Instead the mode group decides the HDR and
                    // Dolby sub-mode states before the mode is sent.
                    Log.Information("[DisplayWidgetCenter::SetSplendidMode] ProArt PresentMode: " + mode);

                    // SDR presets turn both the HDR and Dolby sub-mode states off.
                    if (mode == (uint)SplendidLib.PresetMode_ProArt.Native || mode == (uint)SplendidLib.PresetMode_ProArt.sRGB
                        || mode == (uint)SplendidLib.PresetMode_ProArt.Adobe_RGB || mode == (uint)SplendidLib.PresetMode_ProArt.BT2020
                        || mode == (uint)SplendidLib.PresetMode_ProArt.DCI_P3 || mode == (uint)SplendidLib.PresetMode_ProArt.DCI_P3_2
                        || mode == (uint)SplendidLib.PresetMode_ProArt.DCI_P3_3 || mode == (uint)SplendidLib.PresetMode_ProArt.DICOM
                        || mode == (uint)SplendidLib.PresetMode_ProArt.Rec709 || mode == (uint)SplendidLib.PresetMode_ProArt.Movie
                        || mode == (uint)SplendidLib.PresetMode_ProArt.HDR_ST2084 || mode == (uint)SplendidLib.PresetMode_ProArt.Game
                        || mode == (uint)SplendidLib.PresetMode_ProArt.DAS || mode == (uint)SplendidLib.PresetMode_ProArt.HighBrightnessRec709)
                    {
                        SetProArtHDRSubModeStatus(false);
                        SetHDRDolbySubModeStatus(false);
                    }
                    else if (mode == (uint)SplendidLib.PresetMode_ProArt.HDR_PQ || mode == (uint)SplendidLib.PresetMode_ProArt.HDR_Native
                        || mode == (uint)SplendidLib.PresetMode_ProArt.HDR_BT2020 || mode == (uint)SplendidLib.PresetMode_ProArt.HDR_HLG
                        || mode == (uint)SplendidLib.PresetMode_ProArt.HDR_Adobe_RGB || mode == (uint)SplendidLib.PresetMode_ProArt.HDR_sRGB
                        || mode == (uint)SplendidLib.PresetMode_ProArt.HDR_2 || mode == (uint)SplendidLib.PresetMode_ProArt.HDR_Scenery
                        || mode == (uint)SplendidLib.PresetMode_ProArt.HDR_DAS)
                    {
                        SetProArtHDRSubModeStatus(true);
                        SetHDRDolbySubModeStatus(false);
                    }
                    else if (mode == (uint)SplendidLib.PresetMode_ProArt.Dolby_Vision_HDR_TRUE_BLACK || mode == (uint)SplendidLib.PresetMode_ProArt.Dolby_Vision_DARK)
                    {
                        SetProArtHDRSubModeStatus(false);
                        SetHDRDolbySubModeStatus(true);
                    }

                    // C# rejects duplicate case labels, so every value listed here, including the
                    // literal 23, is distinct. That is also why StandardHDR and Rec709_Luminance
                    // fall outside all three sub-mode groups above.
                    switch (mode)
                    {
                        case (uint)SplendidLib.PresetMode_ProArt.Native:
                            ExecuteModeLogic(mode);
                            break;
                        case (uint)SplendidLib.PresetMode_ProArt.sRGB:
                            ExecuteModeLogic(mode);
                            break;
                        case (uint)SplendidLib.PresetMode_ProArt.Adobe_RGB:
                            ExecuteModeLogic(mode);
                            break;
                        case (uint)SplendidLib.PresetMode_ProArt.BT2020:
                            ExecuteModeLogic(mode);
                            break;
                        case (uint)SplendidLib.PresetMode_ProArt.DCI_P3:
                        case (uint)SplendidLib.PresetMode_ProArt.DCI_P3_2:
                        case (uint)SplendidLib.PresetMode_ProArt.DCI_P3_3:
                            // All three DCI_P3 variants send DCI_P3 itself. Example: for DCI_P3_2,
                            // PresentMode keeps DCI_P3_2, but the monitor receives DCI_P3.
                            ExecuteModeLogic((uint)SplendidLib.PresetMode_ProArt.DCI_P3);
                            break;
                        case (uint)SplendidLib.PresetMode_ProArt.DICOM:
                            ExecuteModeLogic(mode);
                            break;
                        case (uint)SplendidLib.PresetMode_ProArt.Rec709:
                            ExecuteModeLogic(mode);
                            break;
                        case (uint)SplendidLib.PresetMode_ProArt.DAS:
                        case (uint)SplendidLib.PresetMode_ProArt.StandardHDR:
                            ExecuteModeLogic(mode);
                            break;
                        case (uint)SplendidLib.PresetMode_ProArt.Rec709_Luminance:
                        case (uint)SplendidLib.PresetMode_ProArt.HighBrightnessRec709:
                            ExecuteModeLogic(mode);
                            break;
                        case (uint)SplendidLib.PresetMode_ProArt.Dolby_Vision_HDR_TRUE_BLACK:
                        case (uint)SplendidLib.PresetMode_ProArt.Dolby_Vision_DARK:
                            ExecuteModeLogic(mode);
                            break;
                        case (uint)SplendidLib.PresetMode_ProArt.Movie:
                            ExecuteModeLogic(mode);
                            break;
                        // The literal 23 is matched directly; it is the value User2_Checked passes
                        // on ProArt.
                        case 23:
                            ExecuteModeLogic(mode);
                            break;
                        case (uint)SplendidLib.PresetMode_ProArt.Game:
                            ExecuteModeLogic(mode);
                            break;
                        case (uint)SplendidLib.PresetMode_ProArt.HDR_PQ:
                            ExecuteModeLogic(mode);
                            break;
                        case (uint)SplendidLib.PresetMode_ProArt.HDR_Native:
                            ExecuteModeLogic(mode);
                            break;
                        case (uint)SplendidLib.PresetMode_ProArt.HDR_BT2020:
                            ExecuteModeLogic(mode);
                            break;
                        case (uint)SplendidLib.PresetMode_ProArt.HDR_HLG:
                            ExecuteModeLogic(mode);
                            break;
                        case (uint)SplendidLib.PresetMode_ProArt.HDR_Adobe_RGB:
                            ExecuteModeLogic(mode);
                            break;
                        case (uint)SplendidLib.PresetMode_ProArt.HDR_sRGB:
                            ExecuteModeLogic(mode);
                            break;
                        case (uint)SplendidLib.PresetMode_ProArt.HDR_2:
                            ExecuteModeLogic(mode);
                            break;
                        case (uint)SplendidLib.PresetMode_ProArt.HDR_Scenery:
                            ExecuteModeLogic(mode);
                            break;
                        case (uint)SplendidLib.PresetMode_ProArt.HDR_DAS:
                            ExecuteModeLogic(mode);
                            break;
                    }
                    break;
            }
            // Runs after every series branch, including one that sent nothing, so the controls are
            // hidden and the loading style starts for any mode value.
            ControlGrid.Visibility = Visibility.Hidden;
            Import.Visibility = Visibility.Hidden;
            Export.Visibility = Visibility.Hidden;

            SetLoadingStyle(true);
            // The listed mode buttons are disabled while loading is shown. Ai is disabled only
            // when both isAIModeEnable and isAiEngineReady are true.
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
            if (isAIModeEnable && isAiEngineReady)
            {
                Ai.IsEnabled = false;
            }
            // ModeHandler is queued on a thread-pool thread, so SetSplendidMode returns without
            // waiting for it and ModeHandler does not run on the UI thread.
            ThreadPool.QueueUserWorkItem(state =>
            {
                ModeHandler();
            });
        }
        /// <summary>
        /// Sends the preset mode to the monitor, or to every synced monitor, without the mode name and loading handling
        /// </summary>
        /// <param name="mode">The preset mode value</param>
        private async Task SetSplendidWithoutLoadMode(uint mode)
        {
            // Unlike ExecuteModeLogic, this path ignores isBypassSetModeCommand and InitialFlag.
            // It writes to synced monitors one at a time and awaits PresentMonitor.Delay_Time
            // after each write. Example: with three handles there are three writes, with a delay
            // after each one, including the last.
            switch (DeviceStatus.Series)
            {
                case (ProductLine.Gaming):
                    Log.Information("[DisplayWidgetCenter::SetSplendidSimple] ROG PresentMode: " + mode);
                    // On Gaming, Racing is not sent while HDR is on; the method returns before any
                    // write.
                    if (mode == (uint)SplendidLib.PresetMode.Racing && DisplayVariables.IsEnableHDR == true) return;

                    if (isModeSyncEnable && allModelPtrList.Count > 0)
                    {
                        foreach (var ptr in allModelPtrList)
                        {
                            vcpAPI.SetDisplayMode(ptr, mode, DeviceStatus.Series, DisplayVariables.IsSRGBCalibration);
                            await Task.Delay(PresentMonitor.Delay_Time);
                        }
                    }
                    else
                    {
                        vcpAPI.SetDisplayMode(hMonitor, mode, DeviceStatus.Series, DisplayVariables.IsSRGBCalibration);
                    }
                    break;
                case (ProductLine.MainStream):
                    Log.Information("[DisplayWidgetCenter::SetSplendidMode] MainStream PresentMode: " + mode);
                    // On MainStream, STD is not sent while HDR is on.
                    if (mode == (uint)SplendidLib.PresetMode_M1.STD && DisplayVariables.IsEnableHDR == true) return;

                    // Night is the only mode for which this path changes a label, and it leaves
                    // every other label as it is.
                    if (mode == (uint)SplendidLib.PresetMode_M1.Night)
                    {
                        NightModeName.Visibility = Visibility.Visible;
                    }

                    if (isModeSyncEnable && allModelPtrList.Count > 0)
                    {
                        foreach (var ptr in allModelPtrList)
                        {
                            vcpAPI.SetDisplayMode(ptr, mode, DeviceStatus.Series, DisplayVariables.IsSRGBCalibration);
                            await Task.Delay(PresentMonitor.Delay_Time);
                        }
                    }
                    else
                    {
                        vcpAPI.SetDisplayMode(hMonitor, mode, DeviceStatus.Series, DisplayVariables.IsSRGBCalibration);
                    }
                    break;
                case (ProductLine.Portable):
                    Log.Information("[DisplayWidgetCenter::SetSplendidMode] Portable PresentMode: " + mode);
                    // On Portable, STD is likewise not sent while HDR is on.
                    if (mode == (uint)SplendidLib.PresetMode_P.STD && DisplayVariables.IsEnableHDR == true) return;

                    if (isModeSyncEnable && allModelPtrList.Count > 0)
                    {
                        foreach (var ptr in allModelPtrList)
                        {
                            vcpAPI.SetDisplayMode(ptr, mode, DeviceStatus.Series, DisplayVariables.IsSRGBCalibration);
                            await Task.Delay(PresentMonitor.Delay_Time);
                        }
                    }
                    else
                    {
                        vcpAPI.SetDisplayMode(hMonitor, mode, DeviceStatus.Series, DisplayVariables.IsSRGBCalibration);
                    }
                    break;
                case (ProductLine.ProArt):
                    Log.Information("[DisplayWidgetCenter::SetSplendidMode] ProArt PresentMode: " + mode);
                    // ProArt has no HDR gate here, and DCI_P3 variants are sent as given rather
                    // than collapsed to DCI_P3.
                    if (isModeSyncEnable && allModelPtrList.Count > 0)
                    {
                        foreach (var ptr in allModelPtrList)
                        {
                            vcpAPI.SetDisplayMode(ptr, mode, DeviceStatus.Series, DisplayVariables.IsSRGBCalibration);
                            await Task.Delay(PresentMonitor.Delay_Time);
                        }
                    }
                    else
                    {
                        vcpAPI.SetDisplayMode(hMonitor, mode, DeviceStatus.Series, DisplayVariables.IsSRGBCalibration);
                    }
                    break;
            }
        }
        /// <summary>
        /// Routes a stored or button-chosen mode. The value 99 switches to the AI visual layout
        /// instead of writing a preset; any other value goes to SetSplendidMode. This includes 0,
        /// which handlers pass when their series has no case, so for example User2 on Gaming calls
        /// SetSplendidMode(0).
        /// </summary>
        private void SetBehaviorBySaveStatus(uint mode)
        {
            if(mode == 99)
            {
                SetAiVisualAndControlLayout(true);
            }
            else
            {
                SetSplendidMode(mode);
            }
        }

        /// <summary>
        /// Counts a GameVisual change as a cloud event
        /// </summary>
        /// <param name="mode"></param>
        private void SetGameVisualCloudEvent(string mode)
        {
            // Nothing is counted before mainWindow.IsLoadAndSet is true or while a bypass is
            // pending. The bypass flag is only read here, so ExecuteModeLogic still consumes it
            // later.
            if (!mainWindow.IsLoadAndSet) return;
            if (isBypassSetModeCommand) return;

            // Each series sends one monthly count, with its own series string and feature name and
            // the given mode text. Other series values send nothing.
            switch (DeviceStatus.Series)
            {
                case (ProductLine.Gaming):
                    appEvent.SendCountEvent(DateType.Month, "Gaming", CloudEventName.CloudEventModelName, "GameVisual", mode, "", 1);
                    break;
                case (ProductLine.MainStream):
                    appEvent.SendCountEvent(DateType.Month, "MainStream", CloudEventName.CloudEventModelName, "Splendid", mode, "", 1);
                    break;
                case (ProductLine.Portable):
                    appEvent.SendCountEvent(DateType.Month, "Portable", CloudEventName.CloudEventModelName, "Splendid", mode, "", 1);
                    break;
                case (ProductLine.ProArt):
                    appEvent.SendCountEvent(DateType.Month, "ProArt", CloudEventName.CloudEventModelName, "Preset", mode, "", 1);
                    break;
            }

            // isAION is cleared for every series, but the extra "AI Visual" "OFF" count is sent
            // only on Gaming.
            if (isAION == true)
            {
                isAION = false;
                if (DeviceStatus.Series == ProductLine.Gaming)
                {
                    appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "AI Visual", "OFF", "", 1);
                }
            }
        }
        #endregion

        #region Mode Button Checked

        private void BackUp_Checked(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// The USER button maps to USER on Gaming, Night on MainStream and Movie on ProArt. On
        /// Portable it maps to USER only when SplendidMode reports Index06 false and Index09 true.
        /// Otherwise, including when SplendidMode is null, it maps to Night.
        /// </summary>
        private void User_Checked(object sender, RoutedEventArgs e)
        {
            // Every non-empty handler first calls SetAiVisualAndControlLayout(false) when the AI
            // feature is enabled, before the cloud event and the mode write.
            if (isAIModeEnable)
            {
                SetAiVisualAndControlLayout(false);
            }
            uint mode = 0;
            switch (DeviceStatus.Series)
            {
                case (ProductLine.Gaming):
                    mode = (uint)SplendidLib.PresetMode.USER;
                    // The event is recorded before the mode write, while a pending
                    // isBypassSetModeCommand is still set, so a bypassed change is neither counted
                    // here nor sent by ExecuteModeLogic.
                    SetGameVisualCloudEvent("User");
                    break;
                case (ProductLine.MainStream):
                    mode = (uint)SplendidLib.PresetMode_M1.Night;
                    SetGameVisualCloudEvent("NightView");
                    break;
                case (ProductLine.Portable):
                    if (DisplayVariables.SplendidMode != null)
                    {
                        if (DisplayVariables.SplendidMode.Index06 == false && DisplayVariables.SplendidMode.Index09 == true)
                        {
                            mode = (uint)SplendidLib.PresetMode_P.USER;
                            SetGameVisualCloudEvent("User");
                        }
                        else
                        {
                            mode = (uint)SplendidLib.PresetMode_P.Night;
                            SetGameVisualCloudEvent("NightView");
                        }
                    }
                    else
                    {
                        mode = (uint)SplendidLib.PresetMode_P.Night;
                        SetGameVisualCloudEvent("NightView");
                    }
                    
                    break;
                case (ProductLine.ProArt):
                    mode = (uint)SplendidLib.PresetMode_ProArt.Movie;
                    SetGameVisualCloudEvent("UserMode1");
                    // On ProArt, HDR is switched off and the DCI-P3 sub-mode is closed before the
                    // preset is applied, the latter only on models that support multiple P3
                    // variants.
                    if (isProArtHDREnable == true)
                    {
                        SetHDREnable(false);
                    }
                    if (DisplayVariables.IsSupportMultiP3)
                    {
                        SetProArtDCIP3SubModeStatus(false);
                    }
                    break;
            }
            SetBehaviorBySaveStatus(mode);
        }
        /// <summary>
        /// Only ProArt gives this button a mode (23). On the other series mode stays 0 and is still
        /// passed on to SetSplendidMode.
        /// </summary>
        private void User2_Checked(object sender, RoutedEventArgs e)
        {
            if (isAIModeEnable)
            {
                SetAiVisualAndControlLayout(false);
            }
            uint mode = 0;
            switch (DeviceStatus.Series)
            {
                case (ProductLine.Gaming):
                    break;
                case (ProductLine.MainStream):
                    break;
                case (ProductLine.Portable):
                    break;
                case (ProductLine.ProArt):
                    mode = 23;
                    SetGameVisualCloudEvent("UserMode2");
                    if (isProArtHDREnable == true)
                    {
                        SetHDREnable(false);
                    }
                    if (DisplayVariables.IsSupportMultiP3)
                    {
                        SetProArtDCIP3SubModeStatus(false);
                    }
                    break;
            }
            SetBehaviorBySaveStatus(mode);
        }
        /// <summary>
        /// Only ProArt gives this button a mode (Game). On the other series mode stays 0 and is
        /// still passed on.
        /// </summary>
        private void User3_Checked(object sender, RoutedEventArgs e)
        {
            if (isAIModeEnable)
            {
                SetAiVisualAndControlLayout(false);
            }
            uint mode = 0;
            switch (DeviceStatus.Series)
            {
                case (ProductLine.Gaming):
                    break;
                case (ProductLine.MainStream):
                    break;
                case (ProductLine.Portable):
                    break;
                case (ProductLine.ProArt):
                    mode = (uint)SplendidLib.PresetMode_ProArt.Game;
                    SetGameVisualCloudEvent("UserMode3");
                    if (isProArtHDREnable == true)
                    {
                        SetHDREnable(false);
                    }
                    if (DisplayVariables.IsSupportMultiP3)
                    {
                        SetProArtDCIP3SubModeStatus(false);
                    }
                    break;
            }
            SetBehaviorBySaveStatus(mode);
        }
        /// <summary>
        /// Racing on Gaming, Game on MainStream and Portable, and DCI_P3 on ProArt. Here the ProArt
        /// case closes the DCI-P3 sub-mode without checking IsSupportMultiP3.
        /// </summary>
        private void RACING_Checked(object sender, RoutedEventArgs e)
        {
            if (isAIModeEnable)
            {
                SetAiVisualAndControlLayout(false);
            }
            uint mode = 0;
            var isHDRShow = false;
            switch (DeviceStatus.Series)
            {
                case (ProductLine.Gaming):
                    mode = (uint)SplendidLib.PresetMode.Racing;
                    SetGameVisualCloudEvent("Racing");
                    break;
                case (ProductLine.MainStream):
                    mode = (uint)SplendidLib.PresetMode_M1.Game;
                    SetGameVisualCloudEvent("Game");
                    break;
                case (ProductLine.Portable):
                    mode = (uint)SplendidLib.PresetMode_P.Game;
                    SetGameVisualCloudEvent("Game");
                    break;
                case (ProductLine.ProArt):
                    mode = (uint)SplendidLib.PresetMode_ProArt.DCI_P3;
                    SetGameVisualCloudEvent("DCI-P3");
                    #region Turn Off HDR
                    if (isProArtHDREnable == true)
                    {
                        SetHDREnable(false);
                    }
                    #endregion
                    SetProArtDCIP3SubModeStatus(false);
                    break;
            }
            if (isHDRShow == false)
                SetBehaviorBySaveStatus(mode);
        }
        /// <summary>
        /// RTS on Gaming, STD on MainStream and Portable, and Native on ProArt.
        /// </summary>
        private void RTS_Checked(object sender, RoutedEventArgs e)
        {
            if (isAIModeEnable)
            {
                SetAiVisualAndControlLayout(false);
            }
            uint mode = 0;
            switch (DeviceStatus.Series)
            {
                case (ProductLine.Gaming):
                    mode = (uint)SplendidLib.PresetMode.RTS;
                    SetGameVisualCloudEvent("RTS/RPG");
                    break;
                case (ProductLine.MainStream):
                    mode = (uint)SplendidLib.PresetMode_M1.STD;
                    SetGameVisualCloudEvent("Standard");
                    break;
                case (ProductLine.Portable):
                    mode = (uint)SplendidLib.PresetMode_P.STD;
                    SetGameVisualCloudEvent("Standard");
                    break;
                case (ProductLine.ProArt):
                    mode = (uint)SplendidLib.PresetMode_ProArt.Native;
                    SetGameVisualCloudEvent("Native");
                    if (isProArtHDREnable == true)
                    {
                        SetHDREnable(false);
                    }
                    if (DisplayVariables.IsSupportMultiP3)
                    {
                        SetProArtDCIP3SubModeStatus(false);
                    }
                    break;
            }
            SetBehaviorBySaveStatus(mode);
        }
        /// <summary>
        /// FPS on Gaming, Reading on MainStream and Portable, and sRGB on ProArt.
        /// </summary>
        private void FPS_Checked(object sender, RoutedEventArgs e)
        {
            if (isAIModeEnable)
            {
                SetAiVisualAndControlLayout(false);
            }
            uint mode = 0;
            switch (DeviceStatus.Series)
            {
                case (ProductLine.Gaming):
                    mode = (uint)SplendidLib.PresetMode.FPS;
                    SetGameVisualCloudEvent("FPS");
                    break;
                case (ProductLine.MainStream):
                    mode = (uint)SplendidLib.PresetMode_M1.Reading;
                    SetGameVisualCloudEvent("Reading");
                    break;
                case (ProductLine.Portable):
                    mode = (uint)SplendidLib.PresetMode_P.Reading;
                    SetGameVisualCloudEvent("Reading");
                    break;
                case (ProductLine.ProArt):
                    mode = (uint)SplendidLib.PresetMode_ProArt.sRGB;
                    SetGameVisualCloudEvent("sRGB");
                    if (isProArtHDREnable == true)
                    {
                        SetHDREnable(false);
                    }
                    if (DisplayVariables.IsSupportMultiP3)
                    {
                        SetProArtDCIP3SubModeStatus(false);
                    }
                    break;
            }
            SetBehaviorBySaveStatus(mode);
        }
        private void FPS1_Checked(object sender, RoutedEventArgs e)
        {
        }
        private void FPS2_Checked(object sender, RoutedEventArgs e)
        {
        }
        private void FPS3_Checked(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Cinema on Gaming, Theater on MainStream and Portable, and Adobe_RGB on ProArt.
        /// </summary>
        private void Cinema_Checked(object sender, RoutedEventArgs e)
        {
            if (isAIModeEnable)
            {
                SetAiVisualAndControlLayout(false);
            }
            uint mode = 0;
            switch (DeviceStatus.Series)
            {
                case (ProductLine.Gaming):
                    mode = (uint)SplendidLib.PresetMode.Cinema;
                    SetGameVisualCloudEvent("Cinema");
                    break;
                case (ProductLine.MainStream):
                    mode = (uint)SplendidLib.PresetMode_M1.Theater;
                    SetGameVisualCloudEvent("Theater");
                    break;
                case (ProductLine.Portable):
                    mode = (uint)SplendidLib.PresetMode_P.Theater;
                    SetGameVisualCloudEvent("Theater");
                    break;
                case (ProductLine.ProArt):
                    mode = (uint)SplendidLib.PresetMode_ProArt.Adobe_RGB;
                    SetGameVisualCloudEvent("Adobe RGB");
                    if (isProArtHDREnable == true)
                    {
                        SetHDREnable(false);
                    }
                    if (DisplayVariables.IsSupportMultiP3)
                    {
                        SetProArtDCIP3SubModeStatus(false);
                    }
                    break;
            }
            SetBehaviorBySaveStatus(mode);
        }
        /// <summary>
        /// Scenery on Gaming, MainStream and Portable, and BT2020 on ProArt.
        /// </summary>
        private void Scenery_Checked(object sender, RoutedEventArgs e)
        {
            if (isAIModeEnable)
            {
                SetAiVisualAndControlLayout(false);
            }
            uint mode = 0;
            switch (DeviceStatus.Series)
            {
                case (ProductLine.Gaming):
                    mode = (uint)SplendidLib.PresetMode.Scenery;
                    SetGameVisualCloudEvent("Scenery");
                    break;
                case (ProductLine.MainStream):
                    mode = (uint)SplendidLib.PresetMode_M1.Scenery;
                    SetGameVisualCloudEvent("Scenery");
                    break;
                case (ProductLine.Portable):
                    mode = (uint)SplendidLib.PresetMode_P.Scenery;
                    SetGameVisualCloudEvent("Scenery");
                    break;
                case (ProductLine.ProArt):
                    mode = (uint)SplendidLib.PresetMode_ProArt.BT2020;
                    SetGameVisualCloudEvent("BT.2020");
                    if (isProArtHDREnable == true)
                    {
                        SetHDREnable(false);
                    }
                    if (DisplayVariables.IsSupportMultiP3)
                    {
                        SetProArtDCIP3SubModeStatus(false);
                    }
                    break;
            }
            SetBehaviorBySaveStatus(mode);
        }
        /// <summary>
        /// SRGB on Gaming, sRGB on MainStream and Portable, and DICOM on ProArt.
        /// </summary>
        private void SRGB_Checked(object sender, RoutedEventArgs e)
        {
            if (isAIModeEnable)
            {
                SetAiVisualAndControlLayout(false);
            }
            uint mode = 0;
            switch (DeviceStatus.Series)
            {
                case (ProductLine.Gaming):
                    mode = (uint)SplendidLib.PresetMode.SRGB;
                    SetGameVisualCloudEvent("sRGB");
                    break;
                case (ProductLine.MainStream):
                    mode = (uint)SplendidLib.PresetMode_M1.sRGB;
                    SetGameVisualCloudEvent("sRGB");
                    break;
                case (ProductLine.Portable):
                    mode = (uint)SplendidLib.PresetMode_P.sRGB;
                    SetGameVisualCloudEvent("sRGB");
                    break;
                case (ProductLine.ProArt):
                    mode = (uint)SplendidLib.PresetMode_ProArt.DICOM;
                    SetGameVisualCloudEvent("DICOM");
                    if (isProArtHDREnable == true)
                    {
                        SetHDREnable(false);
                    }
                    if (DisplayVariables.IsSupportMultiP3)
                    {
                        SetProArtDCIP3SubModeStatus(false);
                    }
                    break;
            }
            SetBehaviorBySaveStatus(mode);
        }
        /// <summary>
        /// MOBA on Gaming, Dark on MainStream and Portable, and Rec709 on ProArt.
        /// </summary>
        private void MOBA_Checked(object sender, RoutedEventArgs e)
        {
            if (isAIModeEnable)
            {
                SetAiVisualAndControlLayout(false);
            }
            uint mode = 0;
            switch (DeviceStatus.Series)
            {
                case (ProductLine.Gaming):
                    mode = (uint)SplendidLib.PresetMode.MOBA;
                    SetGameVisualCloudEvent("MOBA");
                    break;
                case (ProductLine.MainStream):
                    mode = (uint)SplendidLib.PresetMode_M1.Dark;
                    SetGameVisualCloudEvent("Darkroom");
                    break;
                case (ProductLine.Portable):
                    mode = (uint)SplendidLib.PresetMode_P.Dark;
                    SetGameVisualCloudEvent("Darkroom");
                    break;
                case (ProductLine.ProArt):
                    mode = (uint)SplendidLib.PresetMode_ProArt.Rec709;
                    SetGameVisualCloudEvent("Rec.709");
                    if (isProArtHDREnable == true)
                    {
                        SetHDREnable(false);
                    }
                    if (DisplayVariables.IsSupportMultiP3)
                    {
                        SetProArtDCIP3SubModeStatus(false);
                    }
                    break;
            }
            SetBehaviorBySaveStatus(mode);
        }
        #endregion
        /// <summary>
        /// Switches HDR for two kinds of device. When enabling on IsProArtWithoutVSeries, it only
        /// calls SetHDRPreview and leaves IsEnableHDR unchanged. Otherwise it asks getHDRInfo to
        /// turn HDR on and sets IsEnableHDR. When disabling, it always clears both
        /// isProArtHDREnable and IsEnableHDR, whatever the device kind.
        /// </summary>
        private void SetHDREnable(bool isEnable)
        {
            if (isEnable)
            {
                if (DisplayVariables.IsProArtWithoutVSeries)
                {
                    vcpAPI.SetHDRPreview(hMonitor, 0x01);
                }
                else 
                {
                    // The device call is made only when HDR is off, so repeated enables issue a
                    // single SetDeviceHDRStatus call.
                    if (DisplayVariables.IsEnableHDR == false)
                    {
                        getHDRInfo.SetDeviceHDRStatus(0x01, DeviceStatus.DeviceName);
                    }
                    DisplayVariables.IsEnableHDR = true;
                }
                isProArtHDREnable = true;
            }
            else
            {
                // Disabling never calls SetHDRPreview. The device is told to turn HDR off only on
                // the non-preview path and only when IsEnableHDR is still true.
                if(!DisplayVariables.IsProArtWithoutVSeries && DisplayVariables.IsEnableHDR)
                {
                    getHDRInfo.SetDeviceHDRStatus(0x00, DeviceStatus.DeviceName);
                }
                isProArtHDREnable = false;
                DisplayVariables.IsEnableHDR = false;
            }
        }
        /// <summary>
        /// Showing the HDR10 sub-mode grid hides the Dolby grid and the mode name grid. Hiding it
        /// brings ModeNameGrid back only when both sub-mode grids are hidden. Since HDR10 has just
        /// been hidden, that depends only on the Dolby grid: if Dolby is visible, ModeNameGrid
        /// stays hidden.
        /// </summary>
        private void SetHDR10SubModeGrid(bool isEnable)
        {
            if (isEnable)
            {
                HDR10SubModeGrid.Visibility = Visibility.Visible;
                HDRDolbySubModeGrid.Visibility = Visibility.Hidden;
                ModeNameGrid.Visibility = Visibility.Hidden;
                // RACINGModeName and HDRModeName are hidden if showing; every other label keeps
                // its state.
                if (RACINGModeName.Visibility == Visibility.Visible)
                {
                    RACINGModeName.Visibility = Visibility.Hidden;
                }
                if (HDRModeName.Visibility == Visibility.Visible)
                {
                    HDRModeName.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                HDR10SubModeGrid.Visibility = Visibility.Hidden;
                if (HDR10SubModeGrid.Visibility == Visibility.Hidden && HDRDolbySubModeGrid.Visibility == Visibility.Hidden)
                {
                    ModeNameGrid.Visibility = Visibility.Visible;
                }
            }
        }
        /// <summary>
        /// Mirror of SetHDR10SubModeGrid for the Dolby grid. Showing it hides the HDR10 grid and
        /// the mode names, and hiding it restores ModeNameGrid only when the HDR10 grid is hidden
        /// too.
        /// </summary>
        private void SetHDRDolbySubModeGrid(bool isEnable)
        {
            if (isEnable)
            {
                HDRDolbySubModeGrid.Visibility = Visibility.Visible;
                HDR10SubModeGrid.Visibility = Visibility.Hidden;
                ModeNameGrid.Visibility = Visibility.Hidden;
                if (RACINGModeName.Visibility == Visibility.Visible)
                {
                    RACINGModeName.Visibility = Visibility.Hidden;
                }
                if (HDRModeName.Visibility == Visibility.Visible)
                {
                    HDRModeName.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                HDRDolbySubModeGrid.Visibility = Visibility.Hidden;
                if (HDR10SubModeGrid.Visibility == Visibility.Hidden && HDRDolbySubModeGrid.Visibility == Visibility.Hidden)
                {
                    ModeNameGrid.Visibility = Visibility.Visible;
                }
            }
        }
    }
}
