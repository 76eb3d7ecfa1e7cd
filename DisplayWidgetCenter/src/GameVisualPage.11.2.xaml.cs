/*
 * Drives the HDR and color-mode part of the GameVisualPage. It shows, hides and positions the HDR
 * mode buttons and sub-mode grids from the capability flags in DisplayVariables. Each checked
 * button becomes a 16-bit mode code sent to the monitor through vcpAPI, and the brightness,
 * contrast, saturation, hue and ASCR controls are pushed the same way. The two series take
 * different paths: ProArt handlers store a base code in ProArtHDRMode and apply through
 * SetBehaviorBySaveStatus, while Gaming handlers read the live code with GetAdvanceHDRMode and
 * write with SetAdvanceHDRMode. Shared flags (CurrentSettings.InitialFlag, isByPassCommand,
 * isBypassSetModeCommand) keep UI refreshes from being echoed back to the device. When mode sync
 * is on, values also go to the handles in allModelPtrList on background tasks.
 */
using System;
using System.Collections.Generic;
using System.Media;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Windows.Media.Capture;
using static System.Windows.Forms.AxHost;
using static DisplayWidgetCenter.MainWindow;
using static DisplayWidgetCenter.ShowHideSlider;
using static DisplayWidgetCenter.ShowHideToggle;
using MonitorModeSyncFormat = System.Collections.Generic.Dictionary<string, object>;

namespace DisplayWidgetCenter
{
    public partial class GameVisualPage : BasePage
    {
        /// <summary>
        /// Hides all five HDR10 sub-mode buttons, then reveals only the supported ones. They are
        /// packed left to right in a fixed order, 123 units apart, so unsupported buttons leave no
        /// gap. For example, if only Gaming and HDR400 are supported, HDRGaming gets left margin 0
        /// and HDR400 gets 123, and the other three stay hidden.
        /// </summary>
        private void SetHDR10SubModePosition()
        {

            // Counts the buttons already placed, so each visible button's left margin is index ×
            // 123 at the moment it is reached.
            int index = 0;
            HDRCinema.Visibility = Visibility.Hidden;
            HDRGaming.Visibility = Visibility.Hidden;
            HDRConsole.Visibility = Visibility.Hidden;
            HDR400.Visibility = Visibility.Hidden;
            HDR500.Visibility = Visibility.Hidden;

            // The order of these checks fixes the on-screen order: Cinema, Gaming, Console, 400,
            // then 500.
            if (DisplayVariables.IsSupportCinemaHDR)
            {
                HDRCinema.Visibility = Visibility.Visible;
                HDRCinema.Margin = new Thickness(index * 123, 0, 0, 0);
                index += 1;
            }
            if (DisplayVariables.IsSupportGamingHDR)
            {
                HDRGaming.Visibility = Visibility.Visible;
                HDRGaming.Margin = new Thickness(index * 123, 0, 0, 0);
                index += 1;
            }
            if (DisplayVariables.IsSupportConsoleHDR)
            {
                HDRConsole.Visibility = Visibility.Visible;
                HDRConsole.Margin = new Thickness(index * 123, 0, 0, 0);
                index += 1;
            }
            if (DisplayVariables.IsSupportHDR400)
            {
                HDR400.Visibility = Visibility.Visible;
                HDR400.Margin = new Thickness(index * 123, 0, 0, 0);
                index += 1;
            }
            if (DisplayVariables.IsSupportHDR500)
            {
                HDR500.Visibility = Visibility.Visible;
                HDR500.Margin = new Thickness(index * 123, 0, 0, 0);
                index += 1;
            }
        }
        /// <summary>
        /// Works like SetHDR10SubModePosition for the four DolbyBright…DolbySoftware buttons, using
        /// a 124-unit step instead of 123.
        /// </summary>
        private void SetHDRDolbySubModePosition()
        {
            int index = 0;
            DolbyBright.Visibility = Visibility.Hidden;
            DolbyDark.Visibility = Visibility.Hidden;
            DolbyGaming.Visibility = Visibility.Hidden;
            DolbySoftware.Visibility = Visibility.Hidden;

            // Both flags are forced true just before the checks, so DolbyBright and DolbyDark
            // always land at margins 0 and 124. Gaming and Software, when supported, follow at 248
            // and then 372. For example, Gaming supported without Software puts DolbyGaming at
            // 248.
            DisplayVariables.IsSupportDolbyHDRBright = true;
            DisplayVariables.IsSupportDolbyHDRDark = true;
            if (DisplayVariables.IsSupportDolbyHDRBright)
            {
                DolbyBright.Visibility = Visibility.Visible;
                DolbyBright.Margin = new Thickness(index * 124, 0, 0, 0);
                index += 1;
            }
            if (DisplayVariables.IsSupportDolbyHDRDark)
            {
                DolbyDark.Visibility = Visibility.Visible;
                DolbyDark.Margin = new Thickness(index * 124, 0, 0, 0);
                index += 1;
            }
            if (DisplayVariables.IsSupportDolbyHDRGaming)
            {
                DolbyGaming.Visibility = Visibility.Visible;
                DolbyGaming.Margin = new Thickness(index * 124, 0, 0, 0);
                index += 1;
            }
            if (DisplayVariables.IsSupportDolbyHDRSoftware)
            {
                DolbySoftware.Visibility = Visibility.Visible;
                DolbySoftware.Margin = new Thickness(index * 124, 0, 0, 0);
                index += 1;
            }
        }

        /// <summary>
        /// Uses Hidden rather than Collapsed, so the grid keeps its layout space when not shown and
        /// the controls around it do not move.
        /// </summary>
        private void SetProArtHDRSubModeStatus(bool isEnable)
        {
            if (isEnable)
            {
                ProArtHDRSubModeGrid.Visibility = Visibility.Visible;
            }
            else
            {
                ProArtHDRSubModeGrid.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// The change runs through Dispatcher.Invoke, so this can be called from a non-UI thread.
        /// Invoke blocks the caller until the UI thread has run the action.
        /// </summary>
        private void SetProArtDCIP3SubModeStatus(bool isEnable)
        {
            Action action = () =>
            {
                if (isEnable)
                {
                    ProArtDCIP3SubModeGrid.Visibility = Visibility.Visible;
                    if (ProArtHDRSubModeGrid.Visibility == Visibility)
                    {
                        ProArtHDRSubModeGrid.Visibility = Visibility.Hidden;
                    }
                }
                else
                {
                    ProArtDCIP3SubModeGrid.Visibility = Visibility.Hidden;
                }
            };
            this.Dispatcher.Invoke(action);
        }

        /// <summary>
        /// Returns without touching either button when the monitor lacks multi-P3 support, so they
        /// keep whatever state they had. Otherwise each button follows one SplendidMode capability
        /// bit: Index1F for SubDisplayP3 and Index20 for SubMModel3.
        /// </summary>
        private void SetProArtDCIP3SubModeVisibilityByCap()
        {
            if (!DisplayVariables.IsSupportMultiP3)
            {
                return;
            }

            if (DisplayVariables.SplendidMode.Index1F)
            {
                SubDisplayP3.Visibility = Visibility.Visible;
            }
            else
            {
                SubDisplayP3.Visibility = Visibility.Hidden;
            }

            if (DisplayVariables.SplendidMode.Index20)
            {
                SubMModel3.Visibility = Visibility.Visible;
            }
            else
            {
                SubMModel3.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Shows or hides the two ProArt sub-mode buttons together. Their low-byte codes 3 and 4
        /// are the ones SetSubHDRDolbyByLowByte maps back.
        /// </summary>
        private void SetHDRDolbySubModeStatus(bool isEnable)
        {
            if (isEnable)
            {
                HDRDolbyVisionDark.Visibility = Visibility.Visible;
                HDRDolbyVisionBright.Visibility = Visibility.Visible;
            }
            else
            {
                HDRDolbyVisionDark.Visibility = Visibility.Hidden;
                HDRDolbyVisionBright.Visibility = Visibility.Hidden;
            }
        }

        // ------------------------------------
        // below is event response, handler, etc...
        // ------------------------------------
        private void HDRSTD_Checked(object sender, RoutedEventArgs e)
        {
            // Leaving AI mode comes first, so its layout is not left on screen while the HDR
            // controls are rebuilt.
            if (isAIModeEnable)
            {
                SetAiVisualAndControlLayout(false);
            }
            // ProArt path: the base code 0x1400 is stored for the sub-mode handlers, which append
            // a low byte to it. The PQ sub-mode grid is shown, the other grids are hidden, and HDR
            // is enabled. LoadMode then runs with InitialFlag raised, so handlers that check the
            // flag (ASCR, the sliders) skip their device writes while the UI is refilled. The flag
            // is cleared only after LoadMode returns.
            if (DeviceStatus.Series == ProductLine.ProArt)
            {
                ProArtHDRMode = 0x1400;
                SetProArtHDRSubModeStatus(true);
                SetHDRDolbySubModeStatus(false);
                SetHDREnable(true);
                if (DisplayVariables.IsSupportMultiP3)
                {
                    SetProArtDCIP3SubModeStatus(false);
                }
                CurrentSettings.InitialFlag = true;
                LoadMode();
                CurrentSettings.InitialFlag = false;
            }
            else if (DeviceStatus.Series == ProductLine.Gaming)
            {
                // Gaming path: reads the live code after making sure HDR is on. The high byte
                // chooses the group grid (2 is the HDRDolbyVision group, anything else the HDR10
                // group) and the low byte picks the sub-mode button. For example, 0x0206 gives
                // high byte 2, so the HDRDolbyVision grid opens and DolbyDark is checked. The
                // read-failure value 0xFE has high byte 0 and an unlisted low byte, so it falls to
                // the HDR10 grid with HDRCinema.
                if (!DisplayVariables.IsEnableHDR)
                {
                    SetHDREnable(true);
                }
                uint wAdvanceHDRMode = GetAdvanceHDRMode();
                uint HighByte = (wAdvanceHDRMode & 0xFF00) >> 8;
                if (HighByte == 2)
                {
                    SetHDRDolbySubModeGrid(true);
                    HDRDolbyVision.IsChecked = true;
                }
                else
                {
                    SetHDR10SubModeGrid(true);
                    HDR.IsChecked = true;
                }
                uint lowByte = wAdvanceHDRMode & 0xFF;
                // Setting IsChecked raises that button's Checked handler when the value changes,
                // which calls SetAdvanceHDRMode. Whether the code is written back then depends on
                // IsLoadAndSet and isBypassSetModeCommand.
                switch (lowByte)
                {
                    case 1:
                        HDRCinema.IsChecked = true;
                        break;
                    case 2:
                        HDRGaming.IsChecked = true;
                        break;
                    case 3:
                        HDRConsole.IsChecked = true;
                        break;
                    case 4:
                        HDR400.IsChecked = true;
                        break;
                    case 5:
                        DolbyBright.IsChecked = true;
                        break;
                    case 6:
                        DolbyDark.IsChecked = true;
                        break;
                    case 7:
                        DolbyGaming.IsChecked = true;
                        break;
                    case 8:
                        HDR500.IsChecked = true;
                        break;
                    default:
                        HDRCinema.IsChecked = true;
                        break;
                }
                // Makes sure the adjustment controls are visible once an HDR mode is active.
                if (ControlGrid.Visibility == Visibility.Hidden)
                {
                    ControlGrid.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// PQ DCI base code: the high byte 0x0F names the curve and the low byte is 0 until a
        /// sub-mode (Optimal/Clip/Basic) adds 0, 1 or 2.
        /// </summary>
        private void HDRPQDCI_Checked(object sender, RoutedEventArgs e)
        {
            ProArtHDRMode = 0x0F00;
            SetProArtHDRSubModeStatus(true);
            SetHDRDolbySubModeStatus(false);
            SetHDREnable(true);
            if (DisplayVariables.IsSupportMultiP3)
            {
                SetProArtDCIP3SubModeStatus(false);
            }
            SetBehaviorBySaveStatus(ProArtHDRMode);
        }

        /// <summary>
        /// PQ BT2020 base 0x1000 follows the same scheme as 0x0F00, with sub-modes 0x1000, 0x1001
        /// and 0x1002.
        /// </summary>
        private void HDRPQBT2020_Checked(object sender, RoutedEventArgs e)
        {
            ProArtHDRMode = 0x1000;
            SetProArtHDRSubModeStatus(true);
            SetHDRDolbySubModeStatus(false);
            SetHDREnable(true);
            if (DisplayVariables.IsSupportMultiP3)
            {
                SetProArtDCIP3SubModeStatus(false);
            }
            SetBehaviorBySaveStatus(ProArtHDRMode);
        }

        /// <summary>
        /// HLG modes use low byte 0xFF and hide the PQ sub-mode grid. With no sub-mode choice, the
        /// full code is applied directly.
        /// </summary>
        private void HDRHLGBT2100_Checked(object sender, RoutedEventArgs e)
        {
            ProArtHDRMode = 0x11FF;
            SetProArtHDRSubModeStatus(false);
            SetHDRDolbySubModeStatus(false);
            SetHDREnable(true);
            if (DisplayVariables.IsSupportMultiP3)
            {
                SetProArtDCIP3SubModeStatus(false);
            }
            SetBehaviorBySaveStatus(ProArtHDRMode);
        }

        /// <summary>
        /// Same as the BT2100 HLG handler but with high byte 0x12.
        /// </summary>
        private void HDRHLGDCI_Checked(object sender, RoutedEventArgs e)
        {
            ProArtHDRMode = 0x12FF;
            SetProArtHDRSubModeStatus(false);
            SetHDRDolbySubModeStatus(false);
            SetHDREnable(true);
            if (DisplayVariables.IsSupportMultiP3)
            {
                SetProArtDCIP3SubModeStatus(false);
            }
            SetBehaviorBySaveStatus(ProArtHDRMode);
        }

        /// <summary>
        /// ProArt: the base 0x1300 shows the Dark/Bright sub-mode buttons instead of the PQ grid.
        /// Gaming: after HDR is ensured on, the live code is read, and only if it is already in
        /// group 2 does it pause 500 ms on the calling thread and write 0x0205 (the DolbyBright
        /// code) before showing the group grid. Any other group leaves the mode unchanged.
        /// </summary>
        private void HDRDolbyVision_Checked(object sender, RoutedEventArgs e)
        {
            if (DeviceStatus.Series == ProductLine.ProArt)
            {
                ProArtHDRMode = 0x1300;
                SetProArtHDRSubModeStatus(false);
                SetHDRDolbySubModeStatus(true);
                SetHDREnable(true);
                if (DisplayVariables.IsSupportMultiP3)
                {
                    SetProArtDCIP3SubModeStatus(false);
                }
                SetBehaviorBySaveStatus(ProArtHDRMode);
            }
            else if (DeviceStatus.Series == ProductLine.Gaming)
            {
                if (!DisplayVariables.IsEnableHDR)
                {
                    SetHDREnable(true);
                }
                uint wAdvanceHDRMode = GetAdvanceHDRMode();
                uint HighByte = (wAdvanceHDRMode & 0xFF00) >> 8;
                if (HighByte == 2)
                {
                    Thread.Sleep(500);
                    SetAdvanceHDRMode(0x0205);
                    SetHDRDolbySubModeGrid(true);
                }
            }
        }

        /// <summary>
        /// Applies the stored base with low byte 0 (e.g. 0x1000 stays 0x1000). A base outside the
        /// three PQ cases, such as 0x1300 or 0x11FF, leaves wHDRMode at 0, and 0 is what gets
        /// passed on.
        /// </summary>
        private void HDROptimal_Checked(object sender, RoutedEventArgs e)
        {
            uint wHDRMode = 0;
            switch (ProArtHDRMode)
            {
                case 0x0F00:
                    wHDRMode = 0x0F00;
                    break;
                case 0x1000:
                    wHDRMode = 0x1000;
                    break;
                case 0x1400:
                    wHDRMode = 0x1400;
                    break;
            }
            SetGameVisualCloudEvent("HDR PQ Optimized");
            SetBehaviorBySaveStatus(wHDRMode);
        }

        /// <summary>
        /// Adds low byte 1 to the stored PQ base; for example, 0x0F00 becomes 0x0F01. The low byte
        /// matches case 1 in SetSubHDRByLowByte.
        /// </summary>
        private void HDROPTClip_Checked(object sender, RoutedEventArgs e)
        {
            uint wHDRMode = 0;
            switch (ProArtHDRMode)
            {
                case 0x0F00:
                    wHDRMode = 0x0F01;
                    break;
                case 0x1000:
                    wHDRMode = 0x1001;
                    break;
                case 0x1400:
                    wHDRMode = 0x1401;
                    break;
            }
            SetGameVisualCloudEvent("HDR PQ Clip");
            SetBehaviorBySaveStatus(wHDRMode);
        }

        /// <summary>
        /// Adds low byte 2 to the stored PQ base; for example, 0x1400 becomes 0x1402. Other bases
        /// give 0, as in HDROptimal_Checked.
        /// </summary>
        private void HDRBasic_Checked(object sender, RoutedEventArgs e)
        {
            uint wHDRMode = 0;
            switch (ProArtHDRMode)
            {
                case 0x0F00:
                    wHDRMode = 0x0F02;
                    break;
                case 0x1000:
                    wHDRMode = 0x1002;
                    break;
                case 0x1400:
                    wHDRMode = 0x1402;
                    break;
            }
            SetGameVisualCloudEvent("HDR PQ Basic");
            SetBehaviorBySaveStatus(wHDRMode);
        }

        /// <summary>
        /// Full code is the 0x1300 base plus low byte 3, the value SetSubHDRDolbyByLowByte maps
        /// back to this button.
        /// </summary>
        private void HDRDolbyVisionDark_Checked(object sender, RoutedEventArgs e)
        {
            uint wHDRMode = 0x1303;
            SetGameVisualCloudEvent("HDR Dolby Vision Dark");
            SetBehaviorBySaveStatus(wHDRMode);
        }

        /// <summary>
        /// Base 0x1300 plus low byte 4, mirrored by SetSubHDRDolbyByLowByte.
        /// </summary>
        private void HDRDolbyVisionBright_Checked(object sender, RoutedEventArgs e)
        {
            uint wHDRMode = 0x1304;
            SetGameVisualCloudEvent("HDR Dolby Vision Bright");
            SetBehaviorBySaveStatus(wHDRMode);
        }

        /// <summary>
        /// Gaming HDR10 codes sit in group 0x01 and Dolby codes in group 0x02. Their low bytes are
        /// the values the switch in HDRSTD_Checked reads back: 1 Cinema, 2 Gaming, 3 Console, 4
        /// HDR400.
        /// </summary>
        private void HDRCinema_Checked(object sender, RoutedEventArgs e)
        {
            uint wHDRMode = 0x0101;
            SetGameVisualCloudEvent("Cinema HDR");
            SetAdvanceHDRMode(wHDRMode);
        }
        private void HDRGaming_Checked(object sender, RoutedEventArgs e)
        {
            uint wHDRMode = 0x0102;
            SetGameVisualCloudEvent("Gaming HDR");
            SetAdvanceHDRMode(wHDRMode);
        }
        private void HDRConsole_Checked(object sender, RoutedEventArgs e)
        {
            uint wHDRMode = 0x0103;
            SetGameVisualCloudEvent("Console HDR");
            SetAdvanceHDRMode(wHDRMode);
        }
        private void HDR400_Checked(object sender, RoutedEventArgs e)
        {
            uint wHDRMode = 0x0104;
            SetGameVisualCloudEvent("Display HDR 400 True Black");
            SetAdvanceHDRMode(wHDRMode);
        }
        /// <summary>
        /// Uses low byte 8 in group 0x01, the value the HDRSTD_Checked switch maps to HDR500.
        /// </summary>
        private void HDR500_Checked(object sender, RoutedEventArgs e)
        {
            uint wHDRMode = 0x0108;
            SetGameVisualCloudEvent("Display HDR 500 True Black");
            SetAdvanceHDRMode(wHDRMode);
        }
        /// <summary>
        /// Group 0x02 codes 5, 6 and 7 match the DolbyBright, DolbyDark and DolbyGaming cases on
        /// the read side.
        /// </summary>
        private void DolbyBright_Checked(object sender, RoutedEventArgs e)
        {
            uint wHDRMode = 0x0205;
            SetGameVisualCloudEvent("DolbyVision Bright");
            SetAdvanceHDRMode(wHDRMode);
        }
        private void DolbyDark_Checked(object sender, RoutedEventArgs e)
        {
            uint wHDRMode = 0x0206;
            SetGameVisualCloudEvent("DolbyVision Dark");
            SetAdvanceHDRMode(wHDRMode);
        }
        private void DolbyGaming_Checked(object sender, RoutedEventArgs e)
        {
            uint wHDRMode = 0x0207;
            SetGameVisualCloudEvent("DolbyVision Gaming");
            SetAdvanceHDRMode(wHDRMode);
        }
        private void DolbySoftware_Checked(object sender, RoutedEventArgs e)
        {
            uint wHDRMode = 0x0208;
            SetGameVisualCloudEvent("DolbyVision (Source-Only)");
            SetAdvanceHDRMode(wHDRMode);
        }

        /// <summary>
        /// Writes a Gaming HDR code unless the page is not yet loaded or a bypass was requested.
        /// isBypassSetModeCommand is one-shot: it is cleared on every path, so setting it
        /// suppresses exactly the next call, whether or not that call would have written.
        /// </summary>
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

        /// <summary>
        /// Tries the read up to four times, sleeping Delay_Time before each retry but not before
        /// the first, and stops at the first success. If every attempt fails, the values are
        /// whatever the calls left in them, starting from 0.
        /// </summary>
        private uint GetAdvanceHDRMode()
        {
            uint wHDRMode = 0, wDolby = 0;
            for (int i = 0; i <= 3; i++)
            {
                if (i > 0)
                {
                    Thread.Sleep(PresentMonitor.Delay_Time);
                }

                if (vcpAPI.GetHDR(hMonitor, ref wHDRMode, ref wDolby, DisplayVariables.IsNewVCP))
                {
                    break;
                }
            }
            // && binds tighter than ||, so 0xFE is returned in three cases: wHDRMode is 0xFE;
            // wDolby is 0xFE while wHDRMode is 0; or wDolby is 0. Callers treat 0xFE as a code
            // with high byte 0.
            if ((wHDRMode == 0xFE) || ((wDolby == 0xFE) && (wHDRMode == 0) || (wDolby == 0)))
            {
                return 0xFE;
            }

            return wHDRMode;
        }
        /// <summary>
        /// Switches to color mode 10. AI layout is turned off and, when ProArt HDR is on, HDR is
        /// disabled before SetBehaviorBySaveStatus applies the mode.
        /// </summary>
        private void SubDCIP3_Checked(object sender, RoutedEventArgs e)
        {
            if (isAIModeEnable)
            {
                SetAiVisualAndControlLayout(false);
            }
            uint wMode = 10;
            SetGameVisualCloudEvent("DCI-P3");
            if (isProArtHDREnable)
            {
                SetHDREnable(false);
            }
            SetBehaviorBySaveStatus(wMode);
        }
        /// <summary>
        /// Same sequence as SubDCIP3_Checked with mode 31. This button's visibility is governed by
        /// SplendidMode.Index1F.
        /// </summary>
        private void SubDisplayP3_Checked(object sender, RoutedEventArgs e)
        {
            if (isAIModeEnable)
            {
                SetAiVisualAndControlLayout(false);
            }
            uint wMode = 31;
            SetGameVisualCloudEvent("Display-P3");
            if (isProArtHDREnable)
            {
                SetHDREnable(false);
            }
            SetBehaviorBySaveStatus(wMode);
        }
        /// <summary>
        /// Same sequence with mode 32. Visibility follows SplendidMode.Index20.
        /// </summary>
        private void SubMModel3_Checked(object sender, RoutedEventArgs e)
        {
            if (isAIModeEnable)
            {
                SetAiVisualAndControlLayout(false);
            }
            uint wMode = 32;
            SetGameVisualCloudEvent("M Model-P3");
            if (isProArtHDREnable)
            {
                SetHDREnable(false);
            }
            SetBehaviorBySaveStatus(wMode);
        }

        /// <summary>
        /// Resets the scroll area to 1091 units with every HDR icon hidden, then widens it one
        /// 123-unit slot per shown icon. Support alone gives 1214 for HDR. Dolby support adds
        /// another slot (1337) and places HDRDolbyVision at x 1229. The early return leaves the
        /// reset state in place.
        /// </summary>
        private void SetGamingHDRIconPosition(bool isSupport)
        {
            ScrollViewer_Grid.Width = 1091;
            HDR.Visibility = Visibility.Hidden;
            User2.Visibility = Visibility.Hidden;
            User3.Visibility = Visibility.Hidden;
            HDRPQDCI.Visibility = Visibility.Hidden;
            HDRPQBT2020.Visibility = Visibility.Hidden;
            HDRHLGBT2100.Visibility = Visibility.Hidden;
            HDRHLGDCI.Visibility = Visibility.Hidden;
            HDRDolbyVision.Visibility = Visibility.Hidden;

            if (!isSupport)
            {
                return;
            }

            ScrollViewer_Grid.Width = 1214;
            HDR.Visibility = Visibility.Visible;

            if (DisplayVariables.IsSupportHDRDolby)
            {
                ScrollViewer_Grid.Width = 1337;
                HDRDolbyVision.Margin = new Thickness(1229, 37, 0, 0);
                HDRDolbyVision.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// With support on a ProArt-without-V device, the four PQ/HLG icons replace the single HDR
        /// icon. The width is 1705.6, or 1828.6 (one more 123 slot) when SplendidMode.Index13 also
        /// allows HDRDolbyVision. Other supported devices show only HDR at 1214.
        /// </summary>
        private void SetHDRIconVisibility(bool isSupport)
        {
            ScrollViewer_Grid.Width = 1091;
            HDR.Visibility = Visibility.Hidden;
            HDRPQDCI.Visibility = Visibility.Hidden;
            HDRPQBT2020.Visibility = Visibility.Hidden;
            HDRHLGBT2100.Visibility = Visibility.Hidden;
            HDRHLGDCI.Visibility = Visibility.Hidden;
            HDRDolbyVision.Visibility = Visibility.Hidden;

            if (!isSupport)
            {
                return;
            }

            if (DisplayVariables.IsProArtWithoutVSeries)
            {
                HDRPQDCI.Visibility = Visibility.Visible;
                HDRPQBT2020.Visibility = Visibility.Visible;
                HDRHLGBT2100.Visibility = Visibility.Visible;
                HDRHLGDCI.Visibility = Visibility.Visible;
                if (DisplayVariables.SplendidMode.Index13)
                {
                    ScrollViewer_Grid.Width = 1828.6;
                    HDRDolbyVision.Visibility = Visibility.Visible;
                }
                else
                {
                    ScrollViewer_Grid.Width = 1705.6;
                    HDRDolbyVision.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                ScrollViewer_Grid.Width = 1214;
                HDR.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Unsupported or non-ProArt-without-V devices return with the width at 1091 and these five
        /// icons hidden; the HDR icon is not touched here. With HDR enabled only the two PQ icons
        /// show, so the width and Dolby position are 246 (two slots) smaller. For example, with
        /// Index13: 1582.6 and x 1475 instead of 1828.6 and x 1721.
        /// </summary>
        private void SetHDRPQHLGVisibility(bool isSupport, bool isHDREnable)
        {
            ScrollViewer_Grid.Width = 1091;
            HDRPQDCI.Visibility = Visibility.Hidden;
            HDRPQBT2020.Visibility = Visibility.Hidden;
            HDRHLGBT2100.Visibility = Visibility.Hidden;
            HDRHLGDCI.Visibility = Visibility.Hidden;
            HDRDolbyVision.Visibility = Visibility.Hidden;

            if (!isSupport)
            {
                return;
            }

            if (!DisplayVariables.IsProArtWithoutVSeries)
            {
                return;
            }

            if (isHDREnable)
            {
                HDRPQDCI.Visibility = Visibility.Visible;
                HDRPQBT2020.Visibility = Visibility.Visible;
            }
            else
            {
                HDRPQDCI.Visibility = Visibility.Visible;
                HDRPQBT2020.Visibility = Visibility.Visible;
                HDRHLGBT2100.Visibility = Visibility.Visible;
                HDRHLGDCI.Visibility = Visibility.Visible;
            }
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
                HDRDolbyVision.Visibility = Visibility.Visible;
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
                HDRDolbyVision.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Uses the same four-try retry as GetAdvanceHDRMode. Only a read value of exactly 1 counts
        /// as enabled, so a failed read that leaves 0 reports false.
        /// </summary>
        private bool IsHDRPreviewEnable()
        {
            bool result = false;
            uint wHDRPreview = 0;
            for (int i = 0; i <= 3; i++)
            {
                if (i > 0)
                {
                    Thread.Sleep(PresentMonitor.Delay_Time);
                }
                if (vcpAPI.GetHDRPreview(hMonitor, ref wHDRPreview))
                {
                    break;
                }
            }
            if (wHDRPreview == 1)
            {
                result = true;
            }
            else
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Swaps which of the two icons occupies the slot: support shows and enables User3 with HDR
        /// hidden; otherwise HDR shows and User3 stays hidden.
        /// </summary>
        private void SetIconVisibilityByPAType(bool isSupport)
        {
            HDR.Visibility = Visibility.Hidden;
            User3.Visibility = Visibility.Hidden;
            if (isSupport)
            {
                User3.Visibility = Visibility.Visible;
                User3.IsEnabled = true;
            }
            else
            {
                HDR.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Maps the low byte of a ProArt PQ code back to its sub-mode button, the inverse of the
        /// Optimal/Clip/Basic handlers. For example, 0x1001 gives 1, which checks HDROPTClip. Any
        /// other value leaves the current selection unchanged.
        /// </summary>
        private void SetSubHDRByLowByte(uint lb)
        {
            if (lb == 0)
            {
                HDROptimal.IsChecked = true;
            }
            else if (lb == 1)
            {
                HDROPTClip.IsChecked = true;
            }
            else if (lb == 2)
            {
                HDRBasic.IsChecked = true;
            }
        }

        /// <summary>
        /// Inverse of the Dark/Bright handlers: 3 selects Dark and 4 selects Bright. Anything else,
        /// including the PQ values 0 to 2, changes nothing.
        /// </summary>
        private void SetSubHDRDolbyByLowByte(uint lb)
        {
            if (lb == 3)
            {
                HDRDolbyVisionDark.IsChecked = true;
            }
            else if (lb == 4)
            {
                HDRDolbyVisionBright.IsChecked = true;
            }
        }

        /// <summary>
        /// Does nothing outside ProArt. For ProArt, the three presets are first enabled and then
        /// each is disabled when its SplendidMode capability bit is clear. A null SplendidMode
        /// leaves all three enabled.
        /// </summary>
        private void SetProArtPresSetModeByCap()
        {
            if (DeviceStatus.Series != ProductLine.ProArt)
            {
                return;
            }
            Cinema.IsEnabled = true;
            Scenery.IsEnabled = true;
            SRGB.IsEnabled = true;

            if (DisplayVariables.SplendidMode != null)
            {
                if (!DisplayVariables.SplendidMode.Index08)
                {
                    Cinema.IsEnabled = false;
                }
            }

            if (DisplayVariables.SplendidMode != null)
            {
                if (!DisplayVariables.SplendidMode.Index09)
                {
                    Scenery.IsEnabled = false;
                }
            }

            if (DisplayVariables.SplendidMode != null)
            {
                if (!DisplayVariables.SplendidMode.Index0B)
                {
                    SRGB.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Empty body; calling it leaves the Gaming preset buttons exactly as they are.
        /// </summary>
        private void SetGamingPresSetModeByCap()
        {
        }

        /// <summary>
        /// The label is updated before the InitialFlag check, so it tracks the toggle even while
        /// settings are being loaded. The device write and the changed flag are both skipped in
        /// that case.
        /// </summary>
        private void ASCR_Checked(object sender, RoutedEventArgs e)
        {
            var lang = DeviceStatus.DeviceLanguageDictionary["ON_String"] as string;
            ASCRStatus.Text = lang;
            if (CurrentSettings.InitialFlag == true)
            {
                return;
            }
            if (mainWindow.IsLoadAndSet)
            {
                // In sync mode the value goes to every handle in the list, the current monitor
                // included, each on its own task with no ordering between monitors. Without sync,
                // only hMonitor is written, synchronously.
                if (isModeSyncEnable && allModelPtrList.Count > 0)
                {
                    foreach (IntPtr monitorPtr in allModelPtrList)
                    {
                        Task.Run(() => SetModeSyncVCP(monitorPtr, nameof(vcpAPI.SetASCR), 1));
                    }
                }
                else
                {
                    vcpAPI.SetASCR(hMonitor, 1, DisplayVariables.IsNewVCP);
                }
            }
            // Marks unsaved changes even when IsLoadAndSet is false and no write was sent.
            UserVariables.UIsSettingsChanged = true;
        }

        /// <summary>
        /// Mirror of ASCR_Checked, sending 0 instead of 1 and showing the OFF label.
        /// </summary>
        private void ASCR_Unchecked(object sender, RoutedEventArgs e)
        {
            var lang = DeviceStatus.DeviceLanguageDictionary["OFF_String"] as string;
            ASCRStatus.Text = lang;
            if (CurrentSettings.InitialFlag == true)
            {
                return;
            }
            if (mainWindow.IsLoadAndSet)
            {
                if (isModeSyncEnable && allModelPtrList.Count > 0)
                {
                    foreach (IntPtr monitorPtr in allModelPtrList)
                    {
                        Task.Run(() => SetModeSyncVCP(monitorPtr, nameof(vcpAPI.SetASCR), 0));
                    }
                }
                else
                {
                    vcpAPI.SetASCR(hMonitor, 0, DisplayVariables.IsNewVCP);
                }
            }
            UserVariables.UIsSettingsChanged = true;
        }

        /// <summary>
        /// Applies user settings only when isNewCompare is set; otherwise the click does nothing.
        /// </summary>
        private void SaveSettings_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (isNewCompare == true)
            {
                ApplyUserSettings();
            }
        }

        /// <summary>
        /// Writes the current monitor on every value change. Other monitors are synced only on
        /// mouse-up, so dragging does not flood them. The cast truncates, so a slider value of 37.8
        /// sends 37.
        /// </summary>
        private void Brightness_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (CurrentSettings.InitialFlag == true)
            {
                return;
            }
            if (isByPassCommand == true)
            {
                return;
            }
            if (DeviceStatus.Series == ProductLine.ProArt)
            {
                vcpAPI.SetBrightness(hMonitor, (uint)ProArtBrightnessSlider.Value);
                // PA brightness in nits
                if (isBrightnessInNits)
                {
                    ProArtBrightnessValue.Text = StepToBrightnessInNits((uint)ProArtBrightnessSlider.Value, maxBrightnessStep);
                }
            }
            else
            {
                vcpAPI.SetBrightness(hMonitor, (uint)BrightnessSlider.Value);
                // Dock devices display the slider value plus one; for example, 49 is shown as
                // "50".
                if (DisplayVariables.IsDockDevice)
                {
                    BrightnessValue.Text = (BrightnessSlider.Value + 1).ToString();
                }
            }
            UserVariables.UIsSettingsChanged = true;
        }

        /// <summary>
        /// Logs the final value once per release, then syncs it to every listed monitor except
        /// hMonitor, which ValueChanged has already written. Unlike ValueChanged, it checks neither
        /// InitialFlag nor isByPassCommand.
        /// </summary>
        private void Brightness_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (DeviceStatus.Series == ProductLine.ProArt)
            {
                appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "Brightness", ProArtBrightnessSlider.Value.ToString(), "", 1);
            }
            else
            {
                appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "Brightness", BrightnessSlider.Value.ToString(), "", 1);
            }
            if (isModeSyncEnable)
            {
                if (allModelPtrList.Count > 0)
                {
                    uint syncValue = 0;
                    if (DeviceStatus.Series == ProductLine.ProArt)
                    {
                        syncValue = (uint)ProArtBrightnessSlider.Value;
                    }
                    else
                    {
                        syncValue = (uint)BrightnessSlider.Value;
                    }
                    foreach (IntPtr monitorPtr in allModelPtrList)
                    {
                        if (monitorPtr != hMonitor)
                        {
                            Task.Run(() => SetModeSyncVCP(monitorPtr, nameof(vcpAPI.SetBrightness), syncValue));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Same guard order as Brightness_ValueChanged, with one more: Gaming devices with HDR
        /// enabled skip the write entirely. ProArt devices still write contrast while in HDR.
        /// </summary>
        private void Contrast_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (CurrentSettings.InitialFlag == true)
            {
                return;
            }

            if (DeviceStatus.Series == ProductLine.Gaming && DisplayVariables.IsEnableHDR == true)
            {
                return;
            }

            if (isByPassCommand == true)
            {
                return;
            }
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
        /// Syncs the released contrast value to the other listed monitors; hMonitor is skipped
        /// because ValueChanged already wrote it. It uses none of the ValueChanged guards.
        /// </summary>
        private void Contrast_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            uint syncValue;
            if (isModeSyncEnable)
            {
                if (allModelPtrList.Count > 0)
                {
                    syncValue = 0;
                    if (DeviceStatus.Series == ProductLine.ProArt)
                    {
                        syncValue = (uint)ProArtContrastSlider.Value;
                    }
                    else
                    {
                        syncValue = (uint)ContrastSlider.Value;
                    }
                    foreach (IntPtr monitorPtr in allModelPtrList)
                    {
                        if (monitorPtr != hMonitor)
                        {
                            Task.Run(() => SetModeSyncVCP(monitorPtr, nameof(vcpAPI.SetContrast), syncValue));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unlike contrast, saturation is skipped whenever HDR is enabled, on any series.
        /// </summary>
        private void Saturation_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (CurrentSettings.InitialFlag == true)
            {
                return;
            }
            if (DisplayVariables.IsEnableHDR == true)
            {
                return;
            }

            if (isByPassCommand == true)
            {
                return;
            }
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

        /// <summary>
        /// Same sync pattern as Contrast_PreviewMouseUp, sending the saturation value to each
        /// listed monitor other than hMonitor.
        /// </summary>
        private void Saturation_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            uint syncValue;
            if (isModeSyncEnable)
            {
                if (allModelPtrList.Count > 0)
                {
                    syncValue = 0;
                    if (DeviceStatus.Series == ProductLine.ProArt)
                    {
                        syncValue = (uint)ProArtSaturationSlider.Value;
                    }
                    else
                    {
                        syncValue = (uint)SaturationSlider.Value;
                    }
                    foreach (IntPtr monitorPtr in allModelPtrList)
                    {
                        if (monitorPtr != hMonitor)
                        {
                            Task.Run(() => SetModeSyncVCP(monitorPtr, nameof(vcpAPI.SetSaturation), syncValue));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Skipped while HDR is on or power-saving mode is active, on any series. Otherwise it
        /// follows the same write-then-mark pattern as the other sliders.
        /// </summary>
        private void Hue_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (CurrentSettings.InitialFlag == true)
            {
                return;
            }

            if ((DisplayVariables.IsEnableHDR == true) || (DisplayVariables.IsPowerSavingMode == true))
            {
                return;
            }

            if (isByPassCommand == true)
            {
                return;
            }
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
    }
}
