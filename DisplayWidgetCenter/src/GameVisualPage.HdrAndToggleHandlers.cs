/*
 * Turns the GameVisual page's HDR, color-gamut, ASCR, frame-rate, VRR, ELMB, anti-flicker and
 * aspect controls into VCP writes through vcpAPI on the monitor handle hMonitor, and lays out the
 * row of HDR icons. The checkbox handlers share one pattern: return while
 * CurrentSettings.InitialFlag is set, write only once mainWindow.IsLoadAndSet is true, fan the
 * write out with Task.Run to every handle in allModelPtrList when isModeSyncEnable is on, and set
 * UserVariables.UIsSettingsChanged at the end. Sliders write to the current monitor on each
 * ValueChanged and push the final value to the other synced monitors on mouse release. HDR
 * sub-mode handlers pick their command from the shared ProArtHDRMode field. Reads from the monitor
 * are tried up to four times, with MainWindow.PresentMonitor.Delay_Time between attempts.
 */
using Newtonsoft.Json;
using Serilog;
using SharpDX.DirectInput;
using SharpDX.XInput;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// GameVisual.xaml 的互動邏輯
    /// </summary>
    public partial class GameVisualPage : BasePage
    {
        /// <summary>
        /// Enables the HDRDolbyVision preset, with a separate path per ProductLine; any other
        /// series does nothing. The ProArt path stores TrueBlack1000Mode in ProArtHDRMode before
        /// the sub-mode grids are switched, so the PQ sub-mode handlers below see that value. It
        /// then enables HDR and sends that same value through SetBehaviorBySaveStatus.
        /// </summary>
        private void HDRDolbyVision_Checked(object sender, RoutedEventArgs e)
        {
            if (DeviceStatus.Series == ProductLine.ProArt)
            {
                ProArtHDRMode = (uint)VCPAPI.HDRValue.TrueBlack1000Mode;
                SetProArtHDRSubModeStatus(false);
                SetHDRDolbySubModeStatus(true);
                SetHDREnable(true);

                // The DCI-P3 sub-mode grid is only hidden when the monitor reports multi-P3
                // support.
                if (DisplayVariables.IsSupportMultiP3)
                {
                    SetProArtDCIP3SubModeStatus(false);
                }

                SetBehaviorBySaveStatus(ProArtHDRMode);
            }
            else if (DeviceStatus.Series == ProductLine.Gaming)
            {
                // Gaming and Ace take identical steps: turn HDR on only if it is currently off,
                // then read back the HDR curve before writing one.
                if (!DisplayVariables.IsEnableHDR)
                {
                    SetHDREnable(true);
                }

                // The mask and shift take the high byte of the curve read back. For example, a
                // read of 0x1304 gives (0x1304 & 0xFF00) >> 8 = 0x13. The write happens only when
                // that byte equals VcpCode.ToggleVCPLowHigh. A read that GetAdvanceHDRMode folds
                // to 0xFE has a high byte of 0, so it only passes if that constant is 0.
                if ((GetAdvanceHDRMode() & 0xFF00) >> 8 == (uint)VcpCode.ToggleVCPLowHigh)
                {
                    // Blocks the calling thread for 500 ms between the read and the write of the
                    // curve.
                    Thread.Sleep(500);
                    // Goes through SetAdvanceHDRMode, so the write is skipped when
                    // isBypassSetModeCommand is set or the window is not yet loaded. The sub-mode
                    // grid is still shown in either case.
                    SetAdvanceHDRMode((uint)VCPAPI.HDRValue.DolbyVisionBright);
                    SetHDRDolbySubModeGrid(true);
                }
            }
            else if (DeviceStatus.Series == ProductLine.Ace)
            {
                if (!DisplayVariables.IsEnableHDR)
                {
                    SetHDREnable(true);
                }

                if ((GetAdvanceHDRMode() & 0xFF00) >> 8 == (uint)VcpCode.ToggleVCPLowHigh)
                {
                    Thread.Sleep(500);
                    SetAdvanceHDRMode((uint)VCPAPI.HDRValue.DolbyVisionBright);
                    SetHDRDolbySubModeGrid(true);
                }
            }
        }

        /// <summary>
        /// Sends the TrueBlack mode held in ProArtHDRMode unchanged. If ProArtHDRMode is any value
        /// other than the 400, 500 or 600 TrueBlack modes, setCommand stays 0 and 0 is passed to
        /// SetBehaviorBySaveStatus.
        /// </summary>
        private void HDROptimal_Checked(object sender, RoutedEventArgs e)
        {
            uint setCommand = 0;
            switch(ProArtHDRMode)
            {
                case (uint)VCPAPI.HDRValue.TrueBlack400Mode:
                    setCommand = (uint)VCPAPI.HDRValue.TrueBlack400Mode;
                    break;
                case (uint)VCPAPI.HDRValue.TrueBlack500Mode:
                    setCommand = (uint)VCPAPI.HDRValue.TrueBlack500Mode;
                    break;
                case (uint)VCPAPI.HDRValue.TrueBlack600Mode:
                    setCommand = (uint)VCPAPI.HDRValue.TrueBlack600Mode;
                    break;
            }

            // The cloud event is logged before the command is sent, so it is recorded even when
            // SetBehaviorBySaveStatus ends up not writing.
            SetGameVisualCloudEvent("HDR PQ Optimized");
            SetBehaviorBySaveStatus(setCommand);
        }

        /// <summary>
        /// Maps each TrueBlack 400, 500 or 600 mode to its ...ModeOptimal constant, while
        /// HDROptimal_Checked sends the base mode. Any other ProArtHDRMode leaves 0 as the command.
        /// </summary>
        private void HDROPTClip_Checked(object sender, RoutedEventArgs e)
        {
            uint setCommand = 0;
            switch (ProArtHDRMode)
            {
                case (uint)VCPAPI.HDRValue.TrueBlack400Mode:
                    setCommand = (uint)VCPAPI.HDRValue.TrueBlack400ModeOptimal;
                    break;
                case (uint)VCPAPI.HDRValue.TrueBlack500Mode:
                    setCommand = (uint)VCPAPI.HDRValue.TrueBlack500ModeOptimal;
                    break;
                case (uint)VCPAPI.HDRValue.TrueBlack600Mode:
                    setCommand = (uint)VCPAPI.HDRValue.TrueBlack600ModeOptimal;
                    break;
            }

            SetGameVisualCloudEvent("HDR PQ Clip");
            SetBehaviorBySaveStatus(setCommand);
        }

        /// <summary>
        /// Maps each TrueBlack 400, 500 or 600 mode to its ...ModeBasic constant. As with the two
        /// handlers above, any other ProArtHDRMode sends 0.
        /// </summary>
        private void HDRBasic_Checked(object sender, RoutedEventArgs e)
        {
            uint setCommand = 0;
            switch (ProArtHDRMode)
            {
                case (uint)VCPAPI.HDRValue.TrueBlack400Mode:
                    setCommand = (uint)VCPAPI.HDRValue.TrueBlack400ModeBasic;
                    break;
                case (uint)VCPAPI.HDRValue.TrueBlack500Mode:
                    setCommand = (uint)VCPAPI.HDRValue.TrueBlack500ModeBasic;
                    break;
                case (uint)VCPAPI.HDRValue.TrueBlack600Mode:
                    setCommand = (uint)VCPAPI.HDRValue.TrueBlack600ModeBasic;
                    break;
            }

            SetGameVisualCloudEvent("HDR PQ Basic");
            SetBehaviorBySaveStatus(setCommand);
        }

        /// <summary>
        /// Uses a literal command rather than a VCPAPI.HDRValue constant. Its low byte, 0x03, is
        /// the value SetSubHDRDolbyByLowByte maps back to this button.
        /// </summary>
        private void HDRDolbyVisionDark_Checked(object sender, RoutedEventArgs e)
        {
            uint setCommand = 0x1303;

            SetGameVisualCloudEvent("HDR Dolby Vision Dark");
            SetBehaviorBySaveStatus(setCommand);
        }

        /// <summary>
        /// Literal command whose low byte, 0x04, is the value SetSubHDRDolbyByLowByte maps back to
        /// HDRDolbyVisionBright.
        /// </summary>
        private void HDRDolbyVisionBright_Checked(object sender, RoutedEventArgs e)
        {
            uint setCommand = 0x1304;

            SetGameVisualCloudEvent("HDR Dolby Vision Bright");
            SetBehaviorBySaveStatus(setCommand);
        }

        /// <summary>
        /// From here on, the preset handlers send their curve through SetAdvanceHDRMode instead of
        /// SetBehaviorBySaveStatus, so they obey its bypass flag and load guard.
        /// </summary>
        private void HDRCinema_Checked(object sender, RoutedEventArgs e)
        {
            uint setCommand = (uint)VCPAPI.HDRValue.CinemaHDR;

            SetGameVisualCloudEvent("Cinema HDR");
            SetAdvanceHDRMode(setCommand);
        }

        private void HDRGaming_Checked(object sender, RoutedEventArgs e)
        {
            uint setCommand = (uint)VCPAPI.HDRValue.GamingHDR;

            SetGameVisualCloudEvent("Gaming HDR");
            SetAdvanceHDRMode(setCommand);
        }

        private void HDRConsole_Checked(object sender, RoutedEventArgs e)
        {
            uint setCommand = (uint)VCPAPI.HDRValue.ConsoleHDR;

            SetGameVisualCloudEvent("Console HDR");
            SetAdvanceHDRMode(setCommand);
        }

        private void HDR400_Checked(object sender, RoutedEventArgs e)
        {
            uint setCommand = (uint)VCPAPI.HDRValue.DisplayHDR400;

            SetGameVisualCloudEvent("Display HDR 400 True Black");
            SetAdvanceHDRMode(setCommand);
        }

        private void HDR500_Checked(object sender, RoutedEventArgs e)
        {
            uint setCommand = (uint)VCPAPI.HDRValue.DisplayHDR500;

            SetGameVisualCloudEvent("Display HDR 500 True Black");
            SetAdvanceHDRMode(setCommand);
        }

        private void HDR600_Checked(object sender, RoutedEventArgs e)
        {
            uint setCommand = (uint)VCPAPI.HDRValue.DisplayHDR600;

            SetGameVisualCloudEvent("Display HDR 600 True Black");
            SetAdvanceHDRMode(setCommand);
        }

        private void DolbyBright_Checked(object sender, RoutedEventArgs e)
        {
            uint setCommand = (uint)VCPAPI.HDRValue.DolbyVisionBright;

            SetGameVisualCloudEvent("DolbyVision Bright");
            SetAdvanceHDRMode(setCommand);
        }

        private void DolbyDark_Checked(object sender, RoutedEventArgs e)
        {
            uint setCommand = (uint)VCPAPI.HDRValue.DolbyVisionDark;

            SetGameVisualCloudEvent("DolbyVision Dark");
            SetAdvanceHDRMode(setCommand);
        }

        private void DolbyGaming_Checked(object sender, RoutedEventArgs e)
        {
            uint setCommand = (uint)VCPAPI.HDRValue.DolbyVisionGaming;

            SetGameVisualCloudEvent("DolbyVision Gaming");
            SetAdvanceHDRMode(setCommand);
        }

        private void DolbySoftware_Checked(object sender, RoutedEventArgs e)
        {
            uint setCommand = (uint)VCPAPI.HDRValue.DolbyVisionSoftware;

            SetGameVisualCloudEvent("DolbyVision (Source-Only)");
            SetAdvanceHDRMode(setCommand);
        }

        // 設置 HDR Curve
        private void SetAdvanceHDRMode(uint mode)
        {
            if (!mainWindow.IsLoadAndSet)
            {       
                isBypassSetModeCommand = false;
                return;
            }

            if (!isBypassSetModeCommand)
            {
                vcpAPI.SetHDRCurve(hMonitor, mode, DisplayVariables.IsNewVCP);
            }

            isBypassSetModeCommand = false;
        }

        // 獲取 HDR Curve
        private uint GetAdvanceHDRMode()
        {
            uint currentMode = 0;
            uint maxMode = 0;

            // Makes at most four attempts (i = 0..3) and sleeps only before a retry, never before
            // the first call. If every attempt fails, the checks below see whatever the ref
            // arguments hold at that point, starting from 0.
            for (int i = 0; i <= 3; i++)
            {
                if (i > 0)
                {
                    Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                }

                bool SuccessFlag = vcpAPI.GetHDR(hMonitor, ref currentMode, ref maxMode, DisplayVariables.IsNewVCP);

                if (SuccessFlag)
                {
                    break;
                }
            }

            // Returns 0xFE when the current value is 0xFE, when the maximum is 0xFE and the
            // current value is 0, or when the maximum is 0. For example, if maxMode is still 0
            // after the loop, the result is 0xFE whatever currentMode holds. With a current value
            // of 0x1304 and a nonzero maximum other than 0xFE, 0x1304 is returned unchanged.
            if (currentMode == 0xFE || (maxMode == 0xFE && currentMode == 0x00) || maxMode == 0x00)
            {
                return 0xFE;
            }

            return currentMode;
        }

        // SubDCI-P3
        private void SubDCIP3_Checked(object sender, RoutedEventArgs e)
        {
            if (isAIModeEnable)
            {
                SetAiVisualAndControlLayout(false);
            }

            uint setCommand = (uint)VCPAPI.HDRValue.DCIP3MultiColor;

            SetGameVisualCloudEvent("DCI-P3");

            if (isProArtHDREnable)
            { 
                SetHDREnable(false);
            }

            SetBehaviorBySaveStatus(setCommand);
        }

        // SubDisplay-P3
        private void SubDisplayP3_Checked(object sender, RoutedEventArgs e)
        {
            if (isAIModeEnable)
            {
                SetAiVisualAndControlLayout(false);
            }

            uint setCommand = (uint)VCPAPI.HDRValue.DisplayP3Mode;

            SetGameVisualCloudEvent("Display-P3");

            if (isProArtHDREnable)
            {
                SetHDREnable(false);
            }

            SetBehaviorBySaveStatus(setCommand);
        }

        // SubM-Model-P3
        private void SubMModel3_Checked(object sender, RoutedEventArgs e)
        {
            if (isAIModeEnable)
            {
                SetAiVisualAndControlLayout(false);
            }

            uint setCommand = (uint)VCPAPI.HDRValue.MModeP3;

            SetGameVisualCloudEvent("M Model-P3");

            if (isProArtHDREnable)
            {
                SetHDREnable(false);
            }

            SetBehaviorBySaveStatus(setCommand);
        }

        /// <summary>
        /// Rebuilds the Gaming HDR icon row from a baseline: width 1091 with all HDR icons hidden,
        /// along with User2 and User3. Each visible icon adds 123 to the width: 1091, then 1214
        /// with HDR, then 1337 when HDRDolbyVision is also supported. That last icon is placed at
        /// left 1229.
        /// </summary>
        private void SetGamingHDRIconPosition(bool isSupport)
        {
            ScrollViewer_Grid.Width = 1091;
            HDR.Visibility = System.Windows.Visibility.Hidden;
            User2.Visibility = System.Windows.Visibility.Hidden;
            User3.Visibility = System.Windows.Visibility.Hidden;
            HDRPQDCI.Visibility = System.Windows.Visibility.Hidden;
            HDRPQBT2020.Visibility = System.Windows.Visibility.Hidden;
            HDRHLGBT2100.Visibility = System.Windows.Visibility.Hidden;
            HDRHLGDCI.Visibility = System.Windows.Visibility.Hidden;
            HDRDolbyVision.Visibility = System.Windows.Visibility.Hidden;

            if (!isSupport)
            {
                return;
            }

            ScrollViewer_Grid.Width = 1214;
            HDR.Visibility = System.Windows.Visibility.Visible;

            if (DisplayVariables.IsSupportHDRDolby)
            {
                ScrollViewer_Grid.Width = 1337;
                HDRDolbyVision.Margin = new Thickness(1229, 37, 0, 0);
                HDRDolbyVision.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// Same layout as the Gaming version, shifted one unit: 1092, 1215 and 1338 wide. HDR is
        /// placed at left 1107 and HDRDolbyVision at 1230, exactly 123 further right. Unlike the
        /// Gaming version, User2 and User3 are not touched.
        /// </summary>
        private void SetAceHDRIconPosition(bool isSupport)
        {
            ScrollViewer_Grid.Width = 1092;
            HDR.Visibility = System.Windows.Visibility.Hidden;
            HDRDolbyVision.Visibility = System.Windows.Visibility.Hidden;
            HDRPQDCI.Visibility = System.Windows.Visibility.Hidden;
            HDRPQBT2020.Visibility = System.Windows.Visibility.Hidden;
            HDRHLGBT2100.Visibility = System.Windows.Visibility.Hidden;
            HDRHLGDCI.Visibility = System.Windows.Visibility.Hidden;

            if (!isSupport)
            {
                return;
            }

            ScrollViewer_Grid.Width = 1215;
            HDR.Margin = new Thickness(1107, 37, 0, 0);
            HDR.Visibility = System.Windows.Visibility.Visible;

            if (DisplayVariables.IsSupportHDRDolby)
            {
                ScrollViewer_Grid.Width = 1338;
                HDRDolbyVision.Margin = new Thickness(1230, 37, 0, 0);
                HDRDolbyVision.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// Resets the row to width 1091 with every HDR icon hidden, then shows either the four
        /// PQ/HLG icons or the single HDR icon, never both.
        /// </summary>
        private void SetHDRIconVisibility(bool isSupport)
        {
            ScrollViewer_Grid.Width = 1091;
            HDR.Visibility = System.Windows.Visibility.Hidden;
            HDRPQDCI.Visibility = System.Windows.Visibility.Hidden;
            HDRPQBT2020.Visibility = System.Windows.Visibility.Hidden;
            HDRHLGBT2100.Visibility = System.Windows.Visibility.Hidden;
            HDRHLGDCI.Visibility = System.Windows.Visibility.Hidden;
            HDRDolbyVision.Visibility = System.Windows.Visibility.Hidden;

            if (!isSupport)
            {
                return;
            }

            // In the IsProArtWithoutVSeries branch the HDR icon stays hidden. SplendidMode.Index13
            // decides whether HDRDolbyVision is added, raising the width from 1705.6 to 1828.6.
            // Its margin is not set here, so it keeps whatever position was last assigned.
            if (DisplayVariables.IsProArtWithoutVSeries)
            {
                HDRPQDCI.Visibility = System.Windows.Visibility.Visible;
                HDRPQBT2020.Visibility = System.Windows.Visibility.Visible;
                HDRHLGBT2100.Visibility = System.Windows.Visibility.Visible;
                HDRHLGDCI.Visibility = System.Windows.Visibility.Visible;

                if (DisplayVariables.SplendidMode.Index13)
                {
                    ScrollViewer_Grid.Width = 1828.6;
                    HDRDolbyVision.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    ScrollViewer_Grid.Width = 1705.6;
                    HDRDolbyVision.Visibility = System.Windows.Visibility.Hidden;
                }
            }
            else
            {
                ScrollViewer_Grid.Width = 1214;
                HDR.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// Unlike SetHDRIconVisibility, this leaves the HDR icon untouched and only lays out the
        /// PQ/HLG and HDRDolbyVision icons. Nothing beyond the reset is shown unless isSupport is
        /// true and the device is IsProArtWithoutVSeries.
        /// </summary>
        private void SetHDRPQHLGVisibility(bool isSupport, bool isHDREnable)
        {
            ScrollViewer_Grid.Width = 1091;
            HDRPQDCI.Visibility = System.Windows.Visibility.Hidden;
            HDRPQBT2020.Visibility = System.Windows.Visibility.Hidden;
            HDRHLGBT2100.Visibility = System.Windows.Visibility.Hidden;
            HDRHLGDCI.Visibility = System.Windows.Visibility.Hidden;
            HDRDolbyVision.Visibility = System.Windows.Visibility.Hidden;

            if (!isSupport)
            {
                return;
            }

            if (!DisplayVariables.IsProArtWithoutVSeries)
            {
                return;
            }

            // With HDR enabled, only the two PQ icons are shown. With HDR off, both HLG icons are
            // shown as well.
            if (isHDREnable)
            {
                HDRPQDCI.Visibility = System.Windows.Visibility.Visible;
                HDRPQBT2020.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                HDRPQDCI.Visibility = System.Windows.Visibility.Visible;
                HDRPQBT2020.Visibility = System.Windows.Visibility.Visible;
                HDRHLGBT2100.Visibility = System.Windows.Visibility.Visible;
                HDRHLGDCI.Visibility = System.Windows.Visibility.Visible;
            }

            // Two hidden HLG icons shrink the row by 246: 1828.6 versus 1582.6 with
            // HDRDolbyVision, and 1705.6 versus 1459.6 without it. The HDRDolbyVision margin moves
            // left by the same 246 (1721 to 1475), so its distance to the right edge stays 107.6.
            if (DisplayVariables.SplendidMode.Index13)
            {
                if (isHDREnable)
                {
                    ScrollViewer_Grid.Width = 1582.6;
                    HDRDolbyVision.Margin = new Thickness(1475, 37, 0, 0);
                }
                else
                {
                    ScrollViewer_Grid.Width = 1828.6;
                    HDRDolbyVision.Margin = new Thickness(1721, 37, 0, 0);
                }

                HDRDolbyVision.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                if (isHDREnable)
                {
                    ScrollViewer_Grid.Width = 1459.6;
                }
                else
                {
                    ScrollViewer_Grid.Width = 1705.6;
                }

                HDRDolbyVision.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// Reads the HDR preview flag with the same four-attempt retry as GetAdvanceHDRMode. Only a
        /// value of exactly 1 counts as enabled; 0, any other value, or a value never written by a
        /// successful read gives false.
        /// </summary>
        private bool IsHDRPreviewEnable()
        {
            bool SupportHDR = false;

            uint hdrPreview = 0;

            for (int i = 0; i <= 3; i++)
            {
                if (i > 0)
                {
                    Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                }

                bool SuccessFlag = vcpAPI.GetHDRPreview(hMonitor, ref hdrPreview);

                if (SuccessFlag)
                {
                    break;
                }
            }

            if (hdrPreview == 1)
            {
                SupportHDR = true;
            }
            else
            {
                SupportHDR = false;
            }

            return SupportHDR;
        }

        /// <summary>
        /// Shows exactly one of the two icons: User3, also re-enabled, when isSupport is true,
        /// otherwise HDR.
        /// </summary>
        private void SetIconVisibilityByPAType(bool isSupport)
        {
            HDR.Visibility = System.Windows.Visibility.Hidden;
            User3.Visibility = System.Windows.Visibility.Hidden;

            if (isSupport)
            {
                User3.Visibility = System.Windows.Visibility.Visible;
                User3.IsEnabled = true;
            }
            else
            { 
                HDR.Visibility = System.Windows.Visibility.Visible;
            }
        }
        
        /// <summary>
        /// Selects the PQ sub-mode button that matches a low byte of 0x00, 0x01 or 0x02. Any other
        /// value leaves the current selection as it is. Setting IsChecked to true on a button that
        /// was not already checked raises its Checked event, so the matching handler above runs and
        /// sends its command.
        /// </summary>
        private void SetSubHDRByLowByte(uint lb)
        {
            if (lb == 0x00)
            {
                HDROptimal.IsChecked = true;
            }
            else if (lb == 0x01)
            {
                HDROPTClip.IsChecked = true;
            }
            else if (lb == 0x02)
            {
                HDRBasic.IsChecked = true;
            }
        }

        /// <summary>
        /// Counterpart for the two HDRDolbyVision sub-mode buttons. It matches the low bytes of the
        /// 0x1303 and 0x1304 commands; other values change nothing.
        /// </summary>
        private void SetSubHDRDolbyByLowByte(uint lb)
        {
            if (lb == 0x03)
            {
                HDRDolbyVisionDark.IsChecked = true;
            }
            else if (lb == 0x04)
            {
                HDRDolbyVisionBright.IsChecked = true;
            }
        }

        /// <summary>
        /// Returns for any series other than ProArt. Otherwise it first enables Cinema, Scenery and
        /// SRGB, then disables each one whose SplendidMode capability (Index08, Index09, Index0B)
        /// is false. When SplendidMode is null, all three stay enabled.
        /// </summary>
        private void SetProArtPresetModeByCap()
        {
            if (DeviceStatus.Series != ProductLine.ProArt)
            {
                return;
            }

            Cinema.IsEnabled = true;
            Scenery.IsEnabled = true;
            SRGB.IsEnabled = true;

            if (DisplayVariables.SplendidMode != null && !DisplayVariables.SplendidMode.Index08)
            {
                Cinema.IsEnabled = false;
            }

            if (DisplayVariables.SplendidMode != null && !DisplayVariables.SplendidMode.Index09)
            {
                Scenery.IsEnabled = false;
            }

            if (DisplayVariables.SplendidMode != null && !DisplayVariables.SplendidMode.Index0B)
            {
                SRGB.IsEnabled = false;
            }
        }

        private void SetGamingPresetModeByCap()
        {
            if (DeviceStatus.Series != ProductLine.Gaming)
            {
                return;
            }
        }

        /// <summary>
        /// The status text is updated before the InitialFlag check, so the label follows the
        /// checkbox even while settings are being loaded and no VCP write is made.
        /// </summary>
        private void ASCR_Checked(object sender, RoutedEventArgs e)
        {
            ASCRStatus.Text = DeviceStatus.DeviceLanguageDictionary["ON_String"] as string;

            if (CurrentSettings.InitialFlag)
            {
                return;
            }

            if (mainWindow.IsLoadAndSet)
            {
                // With mode sync on, the write is sent to every handle in allModelPtrList, the
                // current monitor included, because this path does not also write to hMonitor
                // directly. The tasks are not awaited, so the handler returns before the writes
                // finish and their order across monitors is not fixed.
                if (isModeSyncEnable && allModelPtrList.Count > 0)
                {
                    foreach (IntPtr taskHMonitor in allModelPtrList)
                    {
                        // The foreach variable is scoped per iteration in C#, so each lambda
                        // captures its own taskHMonitor rather than the last one in the list.
                        Task.Run(() => { return SetModeSyncVCP(taskHMonitor, nameof(VCPAPI.SetASCR), 1); });
                    }
                }
                else
                {
                    vcpAPI.SetASCR(hMonitor, 1, DisplayVariables.IsNewVCP);
                }
            }

            // The change is flagged whenever InitialFlag is clear, even when IsLoadAndSet is false
            // and nothing was written.
            UserVariables.UIsSettingsChanged = true;
        }

        private void ASCR_Unchecked(object sender, RoutedEventArgs e)
        {
            ASCRStatus.Text = DeviceStatus.DeviceLanguageDictionary["OFF_String"] as string;

            if (CurrentSettings.InitialFlag)
            {
                return;
            }

            if (mainWindow.IsLoadAndSet)
            {
                if (isModeSyncEnable && allModelPtrList.Count > 0)
                {
                    foreach (IntPtr taskHMonitor in allModelPtrList)
                    {
                        Task.Run(() => { return SetModeSyncVCP(taskHMonitor, nameof(VCPAPI.SetASCR), 0); });
                    }
                }
                else
                {
                    vcpAPI.SetASCR(hMonitor, 0, DisplayVariables.IsNewVCP);
                }
            }

            UserVariables.UIsSettingsChanged = true;
        }

        private void FrameRateBoost_Checked(object sender, RoutedEventArgs e)
        {
            if (CurrentSettings.InitialFlag)
            {
                return;
            }

            if (mainWindow.IsLoadAndSet)
            {
                if (isModeSyncEnable && allModelPtrList.Count > 0)
                {
                    foreach (IntPtr taskHMonitor in allModelPtrList)
                    {
                        Task.Run(() => { return SetModeSyncVCP(taskHMonitor, nameof(VCPAPI.SetFrameRateBoost), 1); });
                    }
                }
                else if (DeviceStatus.DeviceName.Contains("_D"))
                {
                    vcpAPI.SetFrameRateBoost(hMonitor, 1, true);
                }
                else
                {
                    vcpAPI.SetFrameRateBoost(hMonitor, 1, false);
                }
            }

            UserVariables.UIsSettingsChanged = true;
        }

        private void FrameRateBoost_Unchecked(object sender, RoutedEventArgs e)
        {
            if (CurrentSettings.InitialFlag)
            {
                return;
            }

            if (mainWindow.IsLoadAndSet)
            {
                if (isModeSyncEnable && allModelPtrList.Count > 0)
                {
                    foreach (IntPtr taskHMonitor in allModelPtrList)
                    {
                        Task.Run(() => { return SetModeSyncVCP(taskHMonitor, nameof(VCPAPI.SetFrameRateBoost), 0); });
                    }
                }
                else if (DeviceStatus.DeviceName.Contains("_D"))
                {
                    vcpAPI.SetFrameRateBoost(hMonitor, 0, true);
                }
                else
                {
                    vcpAPI.SetFrameRateBoost(hMonitor, 0, false);
                }
            }

            UserVariables.UIsSettingsChanged = true;
        }

        private void VRRCB_Checked(object sender, RoutedEventArgs e)
        {
            if (CurrentSettings.InitialFlag)
            {
                return;
            }

            if (mainWindow.IsLoadAndSet)
            {
                if (isModeSyncEnable && allModelPtrList.Count > 0)
                {
                    foreach (IntPtr taskHMonitor in allModelPtrList)
                    {
                        Task.Run(() => { return SetModeSyncVCP(taskHMonitor, nameof(VCPAPI.SetVRR), 1); });
                    }
                }
                else
                {
                    // SetVRR takes no IsNewVCP argument, unlike SetASCR.
                    vcpAPI.SetVRR(hMonitor, 1);
                }
            }

            UserVariables.UIsSettingsChanged = true;
        }

        private void VRRCB_Unchecked(object sender, RoutedEventArgs e)
        {
            if (CurrentSettings.InitialFlag)
            {
                return;
            }

            if (mainWindow.IsLoadAndSet)
            {
                if (isModeSyncEnable && allModelPtrList.Count > 0)
                {
                    foreach (IntPtr taskHMonitor in allModelPtrList)
                    {
                        Task.Run(() => { return SetModeSyncVCP(taskHMonitor, nameof(VCPAPI.SetVRR), 0); });
                    }
                }
                else
                {
                    vcpAPI.SetVRR(hMonitor, 0);
                }
            }

            UserVariables.UIsSettingsChanged = true;
        }

        /// <summary>
        /// Writes to the current monitor on every value change, including intermediate values while
        /// dragging. It writes nothing during initial load, while HDR or power-saving mode is
        /// active, or while isByPassCommand is set; in those cases the value text is not updated
        /// either.
        /// </summary>
        private void TripleMode_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (CurrentSettings.InitialFlag)
            {
                return;
            }

            if (DisplayVariables.IsEnableHDR || DisplayVariables.IsPowerSavingMode)
            {
                return;
            }

            // Bypass sync command
            if (isByPassCommand)
            {
                return;
            }

            // The cast to uint and the cast to int for the text both truncate toward zero, so a
            // slider value of 3.7 sends 3 and shows "3".
            vcpAPI.SetTripleMode(hMonitor, (uint)TripleModeSlider.Value);
            TripleModeValue.Text = Convert.ToString((int)TripleModeSlider.Value);

            UserVariables.UIsSettingsChanged = true;
        }

        /// <summary>
        /// Pushes the final slider value to the other synced monitors once the mouse is released.
        /// hMonitor is skipped because TripleMode_ValueChanged has already written to it. This
        /// handler does not check InitialFlag, HDR, power saving or isByPassCommand. Slider changes
        /// made without a mouse release are not synced.
        /// </summary>
        private void TripleMode_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            uint setValue = 0;
            if (isModeSyncEnable && allModelPtrList.Count > 0)
            {
                // setValue is read once before the loop, so every task sends the same value even
                // if the slider moves again before the tasks run.
                setValue = (uint)TripleModeSlider.Value;
                foreach (IntPtr taskHMonitor in allModelPtrList)
                {
                    if (taskHMonitor == hMonitor)
                    {
                        continue;
                    }

                    Task.Run(() => { return SetModeSyncVCP(taskHMonitor, nameof(VCPAPI.SetTripleMode), setValue); });
                }
            }
        }

        /// <summary>
        /// Same guards and per-change write as TripleMode_ValueChanged, applied to the ELMB slider.
        /// </summary>
        private void ELMB_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (CurrentSettings.InitialFlag)
            {
                return;
            }

            if (DisplayVariables.IsEnableHDR || DisplayVariables.IsPowerSavingMode)
            {
                return;
            }

            // Bypass sync command
            if (isByPassCommand)
            {
                return;
            }

            vcpAPI.SetELMB(hMonitor, (uint)ELMBSlider.Value);
            ELMBValue.Text = Convert.ToString((int)ELMBSlider.Value);

            UserVariables.UIsSettingsChanged = true;
        }

        /// <summary>
        /// Syncs the released ELMB slider value to every other handle in allModelPtrList, skipping
        /// hMonitor, which ValueChanged already wrote.
        /// </summary>
        private void ELMB_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            uint setValue = 0;
            if (isModeSyncEnable && allModelPtrList.Count > 0)
            {
                setValue = (uint)ELMBSlider.Value;
                foreach (IntPtr taskHMonitor in allModelPtrList)
                {
                    if (taskHMonitor == hMonitor)
                    {
                        continue;
                    }

                    Task.Run(() => { return SetModeSyncVCP(taskHMonitor, nameof(VCPAPI.SetELMB), setValue); });
                }
            }
        }

        /// <summary>
        /// The checkbox sends 1 or 0 through the same SetELMB call that the ELMB slider uses for
        /// its level.
        /// </summary>
        private void ELMBCB_Checked(object sender, RoutedEventArgs e)
        {
            if (CurrentSettings.InitialFlag)
            {
                return;
            }

            if (mainWindow.IsLoadAndSet)
            {
                if (isModeSyncEnable && allModelPtrList.Count > 0)
                {
                    foreach (IntPtr taskHMonitor in allModelPtrList)
                    {
                        Task.Run(() => { return SetModeSyncVCP(taskHMonitor, nameof(VCPAPI.SetELMB), 1); });
                    }
                }
                else
                {
                    vcpAPI.SetELMB(hMonitor, 1);
                }
            }

            UserVariables.UIsSettingsChanged = true;
        }

        private void ELMBCB_Unchecked(object sender, RoutedEventArgs e)
        {
            if (CurrentSettings.InitialFlag)
            {
                return;
            }

            if (mainWindow.IsLoadAndSet)
            {
                if (isModeSyncEnable && allModelPtrList.Count > 0)
                {
                    foreach (IntPtr taskHMonitor in allModelPtrList)
                    {
                        Task.Run(() => { return SetModeSyncVCP(taskHMonitor, nameof(VCPAPI.SetELMB), 0); });
                    }
                }
                else
                {
                    vcpAPI.SetELMB(hMonitor, 0);
                }
            }

            UserVariables.UIsSettingsChanged = true;
        }

        // OLED Anti-Flicker
        private void OLEDAntiFlickerCB_Checked(object sender, RoutedEventArgs e)
        {
            if (CurrentSettings.InitialFlag)
            {
                return;
            }

            if (mainWindow.IsLoadAndSet)
            {
                if (isModeSyncEnable && allModelPtrList.Count > 0)
                {
                    foreach (IntPtr taskHMonitor in allModelPtrList)
                    {
                        Task.Run(() => { return SetModeSyncVCP(taskHMonitor, nameof(VCPAPI.SetOLEDAntiFlicker), 1); });
                    }
                }
                else
                {
                    vcpAPI.SetOLEDAntiFlicker(hMonitor, 1);
                }
            }

            UserVariables.UIsSettingsChanged = true;
        }

        private void OLEDAntiFlickerCB_Unchecked(object sender, RoutedEventArgs e)
        {
            if (CurrentSettings.InitialFlag)
            {
                return;
            }

            if (mainWindow.IsLoadAndSet)
            {
                if (isModeSyncEnable && allModelPtrList.Count > 0)
                {
                    foreach (IntPtr taskHMonitor in allModelPtrList)
                    {
                        Task.Run(() => { return SetModeSyncVCP(taskHMonitor, nameof(VCPAPI.SetOLEDAntiFlicker), 0); });
                    }
                }
                else
                {
                    vcpAPI.SetOLEDAntiFlicker(hMonitor, 0);
                }
            }

            UserVariables.UIsSettingsChanged = true;
        }

        /// <summary>
        /// Same guards and per-change write as the other sliders, applied to SetOLEDAntiFlicker.
        /// </summary>
        private void OLEDAntiFlicker_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (CurrentSettings.InitialFlag)
            {
                return;
            }

            if (DisplayVariables.IsEnableHDR || DisplayVariables.IsPowerSavingMode)
            {
                return;
            }

            // Bypass sync command
            if (isByPassCommand)
            {
                return;
            }

            vcpAPI.SetOLEDAntiFlicker(hMonitor, (uint)OLEDAntiFlickerSlider.Value);
            OLEDAntiFlickerValue.Text = Convert.ToString((int)OLEDAntiFlickerSlider.Value);

            UserVariables.UIsSettingsChanged = true;
        }

        /// <summary>
        /// Syncs the released anti-flicker value to the other synced monitors, skipping hMonitor.
        /// </summary>
        private void OLEDAntiFlicker_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            uint setValue = 0;
            if (isModeSyncEnable && allModelPtrList.Count > 0)
            {
                setValue = (uint)OLEDAntiFlickerSlider.Value;
                foreach (IntPtr taskHMonitor in allModelPtrList)
                {
                    if (taskHMonitor == hMonitor)
                    {
                        continue;
                    }

                    Task.Run(() => { return SetModeSyncVCP(taskHMonitor, nameof(VCPAPI.SetOLEDAntiFlicker), setValue); });
                }
            }
        }

        // Aspect Control
        private void AspectControlCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (CurrentSettings.InitialFlag)
            {
                return;
            }

            if (isByPassCommand)
            {
                return;
            }

            int selectedIndex = AspectControlCombo.SelectedIndex;
            // SelectedIndex is -1 when nothing is selected. An index past the end of the value
            // list is ignored rather than throwing.
            if (selectedIndex < 0 || selectedIndex >= aspectControlOptionValues.Count)
            {
                return;
            }

            uint setValue = aspectControlOptionValues[selectedIndex];

            // 跳過分隔列的哨兵值，不應套用到 VCP
            if (setValue == AspectHeaderSentinelValue)
            {
                return;
            }

            // The sync path writes to every handle, including hMonitor, because the else branch is
            // the only other direct write.
            if (isModeSyncEnable && allModelPtrList.Count > 0)
            {
                foreach (IntPtr taskHMonitor in allModelPtrList)
                {
                    Task.Run(() => { return SetModeSyncVCP(taskHMonitor, nameof(VCPAPI.SetAspectControl), setValue); });
                }
            }
            else
            {
                vcpAPI.SetAspectControl(hMonitor, setValue);
            }

            UserVariables.UIsSettingsChanged = true;
        }

        /// <summary>
        /// Checks in the background that the monitor holds intendedValue and writes it again if
        /// not. The method returns at once and the task is not awaited. The getter and setter run
        /// on a thread-pool thread, so they must not touch WPF controls.
        /// </summary>
        private void VerifySliderValueAsync(string paramName, uint intendedValue,
            Func<(bool success, uint value)> getter, Action<uint> setter)
        {
            _ = Task.Run(() =>
            {
                uint readValue = 0;
                // Tries the getter up to four times, with a delay before each retry. If every
                // attempt fails, readValue stays 0, so any nonzero intendedValue is rewritten,
                // while an intended 0 is treated as already in place.
                for (int verifyRetry = 0; verifyRetry <= 3; verifyRetry++)
                {
                    if (verifyRetry > 0)
                    {
                        Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                    }

                    var (success, value) = getter();
                    if (success)
                    {
                        readValue = value;
                        break;
                    }
                }

                // For example, with intendedValue 5 and a read of 3, the setter is called with 5
                // and the log reads "Reset <paramName>: 3 to 5".
                if (readValue != intendedValue)
                {
                    setter(intendedValue);
                    Log.Information("[CheckValue_MouseUp] Reset " + paramName + ": "
                        + readValue + " to " + intendedValue);
                }
            });
        }

        /// <summary>
        /// Applies the user settings on mouse down only when isNewCompare is true; otherwise the
        /// click does nothing here.
        /// </summary>
        private void SaveSettings_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (isNewCompare)
            {
                ApplyUserSettings();
            }
        }
    }
}
