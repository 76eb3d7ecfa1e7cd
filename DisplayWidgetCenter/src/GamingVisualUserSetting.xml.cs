/*
 * Handles the picture-mode page's buttons, sliders and toggles, and pushes each choice to the
 * monitor through vcpAPI. A mode button maps itself to a mode number that depends on
 * DeviceStatus.Series, then passes it to SetBehaviorBySaveStatus. That method reads the shared
 * UserVariables edit flags and either hands the mode to CheckApplyStatus or calls SetSplendidMode.
 * SetSplendidMode stores the mode, shows its label, writes it to the monitor, locks the mode
 * buttons and starts ModeHandler on a new thread. Each slider handler writes one value and sets
 * UserVariables.UIsSettingsChanged, the flag that later mode changes check. While
 * CurrentSettings.IntialFlag or isByPassCommand is set, most handlers send nothing to the monitor,
 * and most also skip while HDR or power saving is on.
 */
using CalibrationReport;
using DDCCI;
using DisplayWidgetCenter.ColorTemperatureHandler;
using DisplayWidgetCenter.HDRUsageAnalysis;
using DisplayWidgetCenter.HDRUsaggeHandler;
using DisplayWidgetCenter.OSDkey;
using DisplayWidgetCenter.PowerLEDHandler;
using Microsoft.Win32;
using MonitorInfoCLR;
using Serilog;
using Serilog.Context;
using System;
using System.IO;
using System.Runtime.Remoting.Contexts;
using System.Security.Cryptography;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using File = System.IO.File;
using Timer = System.Timers.Timer;


namespace DisplayWidgetCenter
{
    /// <summary>
    /// GamingVisualUserSetting.xaml 的互動邏輯
    /// </summary>
    public partial class GameVisualPage : BasePage
    {

        /// <summary>
        /// Collapses all 22 mode-name labels, so SetSplendidMode can then make exactly one visible.
        /// For ProArt, SetSplendidMode makes none visible.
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
            NativeModeName.Visibility = Visibility.Collapsed;
            AdobeRGBModeName.Visibility = Visibility.Collapsed;
            Rec2020ModeName.Visibility = Visibility.Collapsed;
            DCIP3ModeName.Visibility = Visibility.Collapsed;
            DICOMModeName.Visibility = Visibility.Collapsed;
            Rec709ModeName.Visibility = Visibility.Collapsed;
            User1ModeName.Visibility = Visibility.Collapsed;
            User2ModeName.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// The mode number means different things per product line: 1 shows the Cinema label on
        /// Gaming but the Theater label on MainStream and Portable. A number with no matching case
        /// still clears the labels, locks the buttons and starts ModeHandler; it just sends nothing
        /// to the monitor.
        /// </summary>
        public void SetSplendidMode(UInt32 mode)
        {
            // PresentMode is stored before any check, so it takes the new value even when
            // CurrentSettings.IntialFlag stops the monitor write below.
            CurrentSettings.PresentMode = mode;

            // Hides the label of the previous mode first, so after a switch only the new mode's
            // label remains visible.
            SetAllModeNameOFF();
            switch (DeviceStatus.Series)
            {
                case ProductLine.Gaming:
                    Serilog.Log.Information("[DisplayWidgetCenter::Standard_Checked] ROG PresentMode: " + mode);

                    // Gaming mapping: 1 Cinema, 2 Scenery, 3 sRGB, 4 User, 5 Racing, 6 RTS, 7 FPS,
                    // 8 MOBA. In each case the label is shown even when the write is skipped.
                    switch (mode)
                    {
                        case 1:
                            CinemaModeName.Visibility = Visibility.Visible;
                            if (!CurrentSettings.IntialFlag)
                            {
                                vcpAPI.SetSplendid(this.hMonitor, mode);
                            }

                            break;

                        case 2:
                            SceneryModeName.Visibility = Visibility.Visible;
                            if (!CurrentSettings.IntialFlag)
                            {
                                vcpAPI.SetSplendid(this.hMonitor, mode);
                            }
                            break;

                        case 3:
                            sRGBModeName.Visibility = Visibility.Visible;
                            if (!CurrentSettings.IntialFlag)
                            {
                                vcpAPI.SetSplendid(this.hMonitor, mode);
                            }
                            break;

                        case 4:
                            USERModeName.Visibility = Visibility.Visible;
                            if (!CurrentSettings.IntialFlag)
                            {
                                vcpAPI.SetSplendid(this.hMonitor, mode);
                            }
                            break;

                        case 5:
                            RACINGModeName.Visibility = Visibility.Visible;
                            // Mode 5 has two extra guards. While CurrentSettings.ResetFlag or
                            // DisplayVariables.IsEnableHDR is set, the Racing label appears but
                            // the monitor is not told to change.
                            if (!CurrentSettings.IntialFlag && !CurrentSettings.ResetFlag && !DisplayVariables.IsEnableHDR)
                            {
                                vcpAPI.SetSplendid(this.hMonitor, mode);
                            }
                            break;

                        case 6:
                            RTSModeName.Visibility = Visibility.Visible;
                            if (!CurrentSettings.IntialFlag)
                            {
                                vcpAPI.SetSplendid(this.hMonitor, mode);
                            }
                            break;

                        case 7:
                            FPSModeName.Visibility = Visibility.Visible;
                            if (!CurrentSettings.IntialFlag)
                            {
                                vcpAPI.SetSplendid(this.hMonitor, mode);
                            }
                            break;

                        case 8:
                            MOBAModeName.Visibility = Visibility.Visible;
                            if (!CurrentSettings.IntialFlag)
                            {
                                vcpAPI.SetSplendid(this.hMonitor, mode);
                            }
                            break;
                    }
                    break;

                case ProductLine.MainStream:
                    Serilog.Log.Information("[DisplayWidgetCenter::Standard_Checked] MainStream PresentMode: " + mode);
                    // MainStream mapping: 1 Theater, 2 Scenery, 3 sRGB, 4 Standard, 5 Game, 6
                    // Night, 7 Reading, 8 Dark. So the same number lights a different label than
                    // on Gaming.
                    switch (mode)
                    {
                        case 1:
                            TheaterModeName.Visibility = Visibility.Visible;
                            if (!CurrentSettings.IntialFlag)
                            {

                                vcpAPI.SetSplendid(this.hMonitor, mode);
                            }
                            break;

                        case 2:
                            SceneryModeName.Visibility = Visibility.Visible;
                            if (!CurrentSettings.IntialFlag)
                            {
                                vcpAPI.SetSplendid(this.hMonitor, mode);
                            }
                            break;

                        case 3:
                            sRGBModeName.Visibility = Visibility.Visible;
                            if (!CurrentSettings.IntialFlag)
                            {
                                vcpAPI.SetSplendid(this.hMonitor, mode);
                            }
                            break;

                        case 4:
                            STDModeName.Visibility = Visibility.Visible;
                            if (!CurrentSettings.IntialFlag)
                            {
                                vcpAPI.SetSplendid(this.hMonitor, mode);
                            }
                            break;

                        case 5:
                            GameModeName.Visibility = Visibility.Visible;
                            // As on Gaming, mode 5 is also held back while a reset is in progress
                            // or HDR is enabled.
                            if (!CurrentSettings.IntialFlag && !CurrentSettings.ResetFlag && !DisplayVariables.IsEnableHDR)
                            {
                                vcpAPI.SetSplendid(this.hMonitor, mode);
                            }
                            break;

                        case 6:
                            NightModeName.Visibility = Visibility.Visible;
                            if (!CurrentSettings.IntialFlag)
                            {
                                vcpAPI.SetSplendid(this.hMonitor, mode);
                            }
                            break;

                        case 7:
                            ReadingModeName.Visibility = Visibility.Visible;
                            if (!CurrentSettings.IntialFlag)
                            {
                                vcpAPI.SetSplendid(this.hMonitor, mode);
                            }
                            break;

                        case 8:
                            DarkModeName.Visibility = Visibility.Visible;
                            if (!CurrentSettings.IntialFlag)
                            {
                                vcpAPI.SetSplendid(this.hMonitor, mode);
                            }
                            break;
                    }
                    break;

                case ProductLine.Portable:
                    Serilog.Log.Information("[DisplayWidgetCenter::Standard_Checked] Portable PresentMode: " + mode);
                    // Portable uses exactly the MainStream mapping, including the extra guards on
                    // mode 5.
                    switch (mode)
                    {
                        case 1:
                            TheaterModeName.Visibility = Visibility.Visible;
                            if (!CurrentSettings.IntialFlag)
                            {
                                vcpAPI.SetSplendid(this.hMonitor, mode);
                            }
                            break;

                        case 2:
                            SceneryModeName.Visibility = Visibility.Visible;
                            if (!CurrentSettings.IntialFlag)
                            {
                                vcpAPI.SetSplendid(this.hMonitor, mode);
                            }
                            break;

                        case 3:
                            sRGBModeName.Visibility = Visibility.Visible;
                            if (!CurrentSettings.IntialFlag)
                            {
                                vcpAPI.SetSplendid(this.hMonitor, mode);
                            }
                            break;

                        case 4:
                            STDModeName.Visibility = Visibility.Visible;
                            if (!CurrentSettings.IntialFlag)
                            {
                                vcpAPI.SetSplendid(this.hMonitor, mode);
                            }
                            break;

                        case 5:
                            GameModeName.Visibility = Visibility.Visible;
                            if (!CurrentSettings.IntialFlag && !CurrentSettings.ResetFlag && !DisplayVariables.IsEnableHDR)
                            {
                                vcpAPI.SetSplendid(this.hMonitor, mode);
                            }
                            break;

                        case 6:
                            NightModeName.Visibility = Visibility.Visible;
                            if (!CurrentSettings.IntialFlag)
                            {
                                vcpAPI.SetSplendid(this.hMonitor, mode);
                            }
                            break;

                        case 7:
                            ReadingModeName.Visibility = Visibility.Visible;
                            if (!CurrentSettings.IntialFlag)
                            {
                                vcpAPI.SetSplendid(this.hMonitor, mode);
                            }
                            break;

                        case 8:
                            DarkModeName.Visibility = Visibility.Visible;
                            if (!CurrentSettings.IntialFlag)
                            {
                                vcpAPI.SetSplendid(this.hMonitor, mode);
                            }
                            break;
                    }
                    break;

                case ProductLine.ProArt:
                    Serilog.Log.Information("[DisplayWidgetCenter::Standard_Checked] ProArt PresentMode: " + mode);

                    // ProArt shows no mode-name label. For every SDR preset number (32 or below)
                    // it hides the three HDR sub-mode buttons. The HDR sub-modes 5120 to 5122 skip
                    // this, so their buttons stay visible. For example, 22 hides them and 5121
                    // leaves them shown.
                    if (mode <= 32)
                    {
                        SetHDRSubModeStatus(false);
                    }

                    // Only the listed ProArt numbers reach the monitor. An unlisted value such as
                    // 2 is stored in PresentMode but nothing is written.
                    switch (mode)
                    {
                        case 1:
                            if (!CurrentSettings.IntialFlag)
                            {
                                vcpAPI.SetSplendid(this.hMonitor, mode);

                            }
                            break;

                        case 5:
                            if (!CurrentSettings.IntialFlag)
                            {
                                vcpAPI.SetSplendid(this.hMonitor, mode);

                            }
                            break;

                        case 8:
                            if (!CurrentSettings.IntialFlag)
                            {
                                vcpAPI.SetSplendid(this.hMonitor, mode);

                            }
                            break;

                        case 9:
                            if (!CurrentSettings.IntialFlag)
                            {
                                vcpAPI.SetSplendid(this.hMonitor, mode);

                            }
                            break;

                        case 10:
                            if (!CurrentSettings.IntialFlag)
                            {
                                vcpAPI.SetSplendid(this.hMonitor, mode);

                            }
                            break;

                        case 11:
                            if (!CurrentSettings.IntialFlag)
                            {
                                vcpAPI.SetSplendid(this.hMonitor, mode);

                            }
                            break;

                        case 14:
                            if (!CurrentSettings.IntialFlag)
                            {
                                vcpAPI.SetSplendid(this.hMonitor, mode);

                            }
                            break;


                        case 22:
                            if (!CurrentSettings.IntialFlag)
                            {
                                vcpAPI.SetSplendid(this.hMonitor, mode);

                            }
                            break;

                        case 23:
                            if (!CurrentSettings.IntialFlag)
                            {
                                vcpAPI.SetSplendid(this.hMonitor, mode);

                            }
                            break;


                        case 5120:
                            if (!CurrentSettings.IntialFlag)
                            {
                                vcpAPI.SetSplendid(this.hMonitor, mode);

                            }
                            break;

                        case 5121:
                            if (!CurrentSettings.IntialFlag)
                            {
                                vcpAPI.SetSplendid(this.hMonitor, mode);

                            }
                            break;

                        case 5122:
                            if (!CurrentSettings.IntialFlag)
                            {
                                vcpAPI.SetSplendid(this.hMonitor, mode);

                            }
                            break;
                    }
                    break;
            }

            // Runs for every series and mode, even when IntialFlag stopped the write. It hides the
            // control grid and Apply button, shows the loading style and disables the eight mode
            // buttons named here.
            ControlGrid.Visibility = Visibility.Collapsed; 
            ApplyBtn.Visibility = Visibility.Collapsed;
            SetLoadingStyle(true);
            Cinema.IsEnabled = false;
            Scenery.IsEnabled = false;
            SRGB.IsEnabled = false;
            Racing.IsEnabled = false;
            RTS.IsEnabled = false;
            FPS.IsEnabled = false;
            MOBA.IsEnabled = false;
            User.IsEnabled = false;
            // The rest of the switch runs in ModeHandler on a separate thread, so this UI-thread
            // call returns at once instead of waiting on the monitor.
            System.Threading.Thread modeControl = new System.Threading.Thread(ModeHandler);
            modeControl.Start();
        }

        private void BackUp_Checked(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Decides how a mode request is handled, based on unsaved edits. With pending edits, and
        /// no power or HDR change recorded, UIsPreviousOrNextMode picks the path: 1 sends the mode
        /// to CheckApplyStatus, while 2 or 0 switches at once and keeps the edit flags. Any other
        /// value drops the request.
        /// </summary>
        private void SetBehaviorBySaveStatus(UInt32 mode)
        {
            if (UserVariables.UIsSettingsChanged && !DisplayVariables.IsPowerAndHDRChanged)
            {
                // apply chaged settings
                if (UserVariables.UIsPreviousOrNextMode == 1)
                {
                    CheckApplyStatus(mode);
                }
                // ingore
                else if (UserVariables.UIsPreviousOrNextMode == 2 || UserVariables.UIsPreviousOrNextMode == 0)
                {
                    SetSplendidMode(mode);
                }
            }
            else
            {
                // With no pending edits, or after a power or HDR change, all three flags return to
                // their defaults before switching. The next request then starts clean, with
                // UIsPreviousOrNextMode at 1.
                DisplayVariables.IsPowerAndHDRChanged = false;
                UserVariables.UIsSettingsChanged = false;
                UserVariables.UIsPreviousOrNextMode = 1;
                SetSplendidMode(mode);
            }
        }

        /// <summary>
        /// Mode numbers: Gaming 4, MainStream and Portable 6, ProArt 22. On MainStream, 6 shows the
        /// Night label in SetSplendidMode. Any other series leaves 0, which SetSplendidMode stores
        /// but never writes to the monitor.
        /// </summary>
        private void User_Checked(object sender, RoutedEventArgs e) //USER
        {
            UInt32 targetMode = 0;
            switch (DeviceStatus.Series)
            {
                case ProductLine.Gaming:
                    targetMode = 4;
                    break;

                case ProductLine.MainStream:
                    targetMode = 6;
                    break;

                case ProductLine.Portable:
                    targetMode = 6;
                    break;

                case ProductLine.ProArt:
                    targetMode = 22;
                    // Turning HDR off also clears DisplayVariables.IsEnableHDR. Once the SDR
                    // preset is active, the slider handlers stop returning early.
                    if (isProArtHDREnable)
                    {
                        SetHDREnable(false);
                    }
                    break;
            }

            SetBehaviorBySaveStatus(targetMode);
        }

        /// <summary>
        /// Only ProArt has a second user mode (23). On every other series the request goes through
        /// as 0.
        /// </summary>
        private void User2_Checked(object sender, RoutedEventArgs e) //USER2
        {
            UInt32 targetMode = 0;
            if (DeviceStatus.Series == ProductLine.ProArt)
            {
                targetMode = 23;
                if (isProArtHDREnable)
                {
                    SetHDREnable(false);
                }
            }
            SetBehaviorBySaveStatus(targetMode);
        }

        /// <summary>
        /// Sends 5 on Gaming, MainStream and Portable, shown as Racing on Gaming and Game on the
        /// others, and 10 on ProArt. Mode 5 is the one SetSplendidMode withholds while resetting or
        /// in HDR.
        /// </summary>
        private void RACING_Checked(object sender, RoutedEventArgs e) //EYE CARE or Racing
        {
            UInt32 targetMode = 0;
            switch (DeviceStatus.Series)
            {
                case ProductLine.Gaming:
                    targetMode = 5;
                    break;

                case ProductLine.MainStream:
                    targetMode = 5;
                    break;

                case ProductLine.Portable:
                    targetMode = 5;
                    break;

                case ProductLine.ProArt:
                    targetMode = 10;
                    if (isProArtHDREnable)
                    {
                        SetHDREnable(false);
                    }
                    break;
            }
            SetBehaviorBySaveStatus(targetMode);
        }

        /// <summary>
        /// Sends 6 on Gaming, 4 on MainStream and Portable (shown as Standard there), and 1 on
        /// ProArt.
        /// </summary>
        private void RTS_Checked(object sender, RoutedEventArgs e)
        {
            UInt32 targetMode = 0;
            switch (DeviceStatus.Series)
            {
                case ProductLine.Gaming:
                    targetMode = 6;
                    break;

                case ProductLine.MainStream:
                    targetMode = 4;
                    break;

                case ProductLine.Portable:
                    targetMode = 4;
                    break;

                case ProductLine.ProArt:
                    targetMode = 1;
                    if (isProArtHDREnable)
                    {
                        SetHDREnable(false);
                    }
                    break;
            }
            SetBehaviorBySaveStatus(targetMode);
        }

        /// <summary>
        /// Sends 7 on Gaming, MainStream and Portable (shown as Reading on the latter two) and 5 on
        /// ProArt.
        /// </summary>
        private void FPS_Checked(object sender, RoutedEventArgs e)
        {
            UInt32 targetMode = 0;
            switch (DeviceStatus.Series)
            {
                case ProductLine.Gaming:
                    targetMode = 7;
                    break;

                case ProductLine.MainStream:
                    targetMode = 7;
                    break;

                case ProductLine.Portable:
                    targetMode = 7;
                    break;

                case ProductLine.ProArt:
                    targetMode = 5;
                    if (isProArtHDREnable)
                    {
                        SetHDREnable(false);
                    }
                    break;
            }
            SetBehaviorBySaveStatus(targetMode);
        }

        /// <summary>
        /// Sends 1 on Gaming, MainStream and Portable (shown as Theater on the latter two) and 8 on
        /// ProArt.
        /// </summary>
        private void Cinema_Checked(object sender, RoutedEventArgs e)
        {
            UInt32 targetMode = 0;
            switch (DeviceStatus.Series)
            {
                case ProductLine.Gaming:
                    targetMode = 1;
                    break;

                case ProductLine.MainStream:
                    targetMode = 1;
                    break;

                case ProductLine.Portable:
                    targetMode = 1;
                    break;

                case ProductLine.ProArt:
                    targetMode = 8;

                    if (isProArtHDREnable)
                    {
                        SetHDREnable(false);
                    }
                    break;
            }
            SetBehaviorBySaveStatus(targetMode);
        }

        /// <summary>
        /// Sends 2 on Gaming, MainStream and Portable and 9 on ProArt.
        /// </summary>
        private void Scenery_Checked(object sender, RoutedEventArgs e)
        {
            UInt32 targetMode = 0;
            switch (DeviceStatus.Series)
            {
                case ProductLine.Gaming:
                    targetMode = 2;
                    break;

                case ProductLine.MainStream:
                    targetMode = 2;
                    break;

                case ProductLine.Portable:
                    targetMode = 2;
                    break;

                case ProductLine.ProArt:
                    targetMode = 9;
                    if (isProArtHDREnable)
                    {
                        SetHDREnable(false);
                    }
                    break;
            }
            SetBehaviorBySaveStatus(targetMode);
        }

        /// <summary>
        /// Sends 3 on Gaming, MainStream and Portable and 11 on ProArt.
        /// </summary>
        private void SRGB_Checked(object sender, RoutedEventArgs e)
        {
            UInt32 targetMode = 0;
            switch (DeviceStatus.Series)
            {
                case ProductLine.Gaming:
                    targetMode = 3;
                    break;

                case ProductLine.MainStream:
                    targetMode = 3;
                    break;

                case ProductLine.Portable:
                    targetMode = 3;
                    break;

                case ProductLine.ProArt:
                    targetMode = 11;
                    if (isProArtHDREnable)
                    {
                        SetHDREnable(false);
                    }
                    break;
            }
            SetBehaviorBySaveStatus(targetMode);
        }

        /// <summary>
        /// Sends 8 on Gaming, MainStream and Portable (shown as Dark on the latter two) and 14 on
        /// ProArt.
        /// </summary>
        private void MOBA_Checked(object sender, RoutedEventArgs e)
        {
            UInt32 targetMode = 0;
            switch (DeviceStatus.Series)
            {
                case ProductLine.Gaming:
                    targetMode = 8;
                    break;

                case ProductLine.MainStream:
                    targetMode = 8;
                    break;

                case ProductLine.Portable:
                    targetMode = 8;
                    break;

                case ProductLine.ProArt:
                    targetMode = 14;
                    if (isProArtHDREnable)
                    {
                        SetHDREnable(false);
                    }
                    break;
            }
            SetBehaviorBySaveStatus(targetMode);
        }

        /// <summary>
        /// Holds the HDR state last set through SetHDREnable and starts false. The ProArt mode
        /// handlers test it to decide whether to switch HDR off before moving to an SDR preset.
        /// </summary>
        private bool isProArtHDREnable = false;

        /// <summary>
        /// Sends 1 or 0 to getHDRInfo.SetDeviceHDRStatus for DeviceStatus.DeviceName, then updates
        /// both the page flag and the shared DisplayVariables.IsEnableHDR. Slider handlers and
        /// SetSplendidMode read that shared flag.
        /// </summary>
        private void SetHDREnable(bool isEnable)
        {
            if (isEnable)
            {
                getHDRInfo.SetDeviceHDRStatus(1, DeviceStatus.DeviceName);
                isProArtHDREnable = true;
                DisplayVariables.IsEnableHDR = true;
            }
            else
            {
                getHDRInfo.SetDeviceHDRStatus(0, DeviceStatus.DeviceName);
                isProArtHDREnable = false;
                DisplayVariables.IsEnableHDR = false;
            }
        }

        /// <summary>
        /// Shows or hides the three ProArt HDR sub-mode buttons together. HDRSTD_Checked shows
        /// them, and SetSplendidMode hides them for ProArt modes up to 32.
        /// </summary>
        private void SetHDRSubModeStatus(bool isEnable)
        {
            if (isEnable)
            {
                HDROptimal.Visibility = Visibility.Visible;
                HDROPTClip.Visibility = Visibility.Visible;
                HDRBasic.Visibility = Visibility.Visible;
            } else
            {
                HDROptimal.Visibility = Visibility.Collapsed;
                HDROPTClip.Visibility = Visibility.Collapsed;
                HDRBasic.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Order matters: the sub-mode buttons appear, HDR is switched on at the device and in the
        /// shared flag, and only then does LoadMode run. This handler does not go through
        /// SetBehaviorBySaveStatus, so pending edits are not checked here.
        /// </summary>
        private void HDRSTD_Checked(object sender, RoutedEventArgs e)
        {
            SetHDRSubModeStatus(true);
            SetHDREnable(true);
            LoadMode();
        }

        /// <summary>
        /// The HDR sub-modes 5120, 5121 and 5122 use the same save-status check as the SDR presets.
        /// Because they exceed 32, SetSplendidMode leaves the sub-mode buttons visible for them.
        /// </summary>
        private void HDROptimal_Checked(object sender, RoutedEventArgs e)
        {
            UInt32 targetMode = 0;
            targetMode = 5120;
            SetBehaviorBySaveStatus(targetMode);
        }

        private void HDROPTClip_Checked(object sender, RoutedEventArgs e)
        {
            UInt32 targetMode = 0;
            targetMode = 5121;
            SetBehaviorBySaveStatus(targetMode);
        }

        private void HDRBasic_Checked(object sender, RoutedEventArgs e)
        {
            UInt32 targetMode = 0;
            targetMode = 5122;
            SetBehaviorBySaveStatus(targetMode);

        }

        private void ASCR_Checked(object sender, RoutedEventArgs e)
        {
            // The status text is looked up by key in the device language dictionary. If the entry
            // is not a string, the `as` cast gives null and the text shows empty.
            string status = DeviceStatus.DeviceLanguageDictionary["ON_String"] as string;
            ASCRStatus.Text = status;
            // The label updates even while IntialFlag is set, so loading a saved state shows the
            // right text without writing to the monitor.
            if (CurrentSettings.IntialFlag)
                return;
            // The monitor write also depends on mainWindow.IsLoadAndSet, but the edit flag below
            // is set either way, so the toggle counts as an unsaved change even if nothing was
            // sent.
            if (mainWindow.IsLoadAndSet)
                vcpAPI.SetASCR(this.hMonitor, 1);
            UserVariables.UIsSettingsChanged = true;
        }

        /// <summary>
        /// Mirror of ASCR_Checked: shows the OFF text and writes 0 under the same two guards.
        /// </summary>
        private void ASCR_Unchecked(object sender, RoutedEventArgs e)
        {
            string status = DeviceStatus.DeviceLanguageDictionary["OFF_String"] as string;
            ASCRStatus.Text = status;
            if (CurrentSettings.IntialFlag)
                return;
            if (mainWindow.IsLoadAndSet)
                vcpAPI.SetASCR(this.hMonitor, 0);
            UserVariables.UIsSettingsChanged = true;
        }

        /// <summary>
        /// The click applies the user settings only while isNewCompare is set; otherwise it does
        /// nothing.
        /// </summary>
        private void SaveSettings_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (isNewCompare)
                ApplyUserSettings();
        }

        
        /// <summary>
        /// Runs on the UI thread after the blue-light slider is released and reads back the
        /// monitor's value. It makes up to four attempts, sleeping Delay_Time plus 50 ms times the
        /// attempt index before each one. With a Delay_Time of 100 that is 100, 150, 200 and 250
        /// ms, up to 700 ms of blocking. If every read fails, thisValue stays 0.
        /// </summary>
        private void CheckValue_MouseUp(object sender, MouseButtonEventArgs e)
        {
            UInt32 thisValue = 0;
            UInt32 maxValue = 0;
            for (int i = 0; i <= 3; i++)
            {
                System.Threading.Thread.Sleep(MainWindow.PresentMonitor.Delay_Time + (50*i));
                if (vcpAPI.GetBlueLightFilter(this.hMonitor, ref thisValue, ref maxValue))
                    break;
            }
                
            // If the monitor reports a value other than the slider's, the slider value is written
            // again and logged. Later checks still use the value read, not the value rewritten.
            if (DeviceStatus.Series == ProductLine.ProArt)
            {
                if (thisValue != (uint)ProArtBlueFilterSlider.Value)
                {
                    vcpAPI.SetBlueLightFilter(this.hMonitor, (uint)ProArtBlueFilterSlider.Value);
                    Serilog.Log.Information("[DisplayWidgetCenter::CheckValue_MouseUp] Reset BLF Value: " + thisValue + " to " + ProArtBlueFilterSlider.Value);
                }
            } else
            {
                if (thisValue != (uint)BlueFilterSlider.Value)
                {
                    vcpAPI.SetBlueLightFilter(this.hMonitor, (uint)BlueFilterSlider.Value);
                    Serilog.Log.Information("[DisplayWidgetCenter::CheckValue_MouseUp] Reset BLF Value: " + thisValue + " to " + BlueFilterSlider.Value);
                }
            }
            

            
            // When the value read equals blfMaxValue, brightness is reloaded and its controls
            // disabled. isBLFSetMax remembers this, so the first release below the maximum reloads
            // brightness once. For example, reading 4 with a maximum of 4 locks brightness; a
            // later reading of 2 unlocks it, reloads it and clears the flag.
            if (thisValue == blfMaxValue)
            {
                isBLFMaxValue = true;
                LoadBrightness();
                SetBrightnessGroup(false);
                isBLFSetMax = true;
            }
            else
            {
                isBLFMaxValue = false;
                SetBrightnessGroup(true);
                if (isBLFSetMax)
                {
                    LoadBrightness();
                    isBLFSetMax = false;
                }
            }

            // The blue gain is reloaded afterwards, but only when the colour temperature is in
            // user mode or the monitor is ProArt.
            if (DisplayVariables.IsColorTempUser || DeviceStatus.Series == ProductLine.ProArt)
                LoadBlue();
        }

        /// <summary>
        /// Brightness is the only slider here not blocked by HDR or power-saving mode; only
        /// IntialFlag and isByPassCommand stop it. The double is truncated toward zero, so 49.7
        /// sends 49.
        /// </summary>
        private void Brightness_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (CurrentSettings.IntialFlag)
                return;
            if (isByPassCommand)
                return;
            if (DeviceStatus.Series == ProductLine.ProArt)
                vcpAPI.SetBrightness(this.hMonitor, (uint)ProArtBrightnessSlider.Value);
            else
                vcpAPI.SetBrightness(this.hMonitor, (uint)BrightnessSlider.Value);
            UserVariables.UIsSettingsChanged = true;
        }

        /// <summary>
        /// Every guard returns before UIsSettingsChanged is set, so a blocked slider move never
        /// counts as an unsaved edit. The ProArt and non-ProArt slider sets are separate controls,
        /// chosen by series.
        /// </summary>
        private void Contrast_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (CurrentSettings.IntialFlag)
                return;
            if (DisplayVariables.IsEnableHDR || DisplayVariables.IsPowerSavingMode )
                return;
            if (isByPassCommand)
                return;
            if (DeviceStatus.Series == ProductLine.ProArt)
                vcpAPI.SetContrast(this.hMonitor, (uint)ProArtContrastSlider.Value);
            else
                vcpAPI.SetContrast(this.hMonitor, (uint)ContrastSlider.Value);
            UserVariables.UIsSettingsChanged = true;
        }

        /// <summary>
        /// Same guards and ProArt versus standard slider choice as contrast, writing saturation.
        /// </summary>
        private void Saturation_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (CurrentSettings.IntialFlag)
                return;
            if (DisplayVariables.IsEnableHDR || DisplayVariables.IsPowerSavingMode)
                return;
            if (isByPassCommand)
                return;
            if (DeviceStatus.Series == ProductLine.ProArt)
                vcpAPI.SetSaturation(this.hMonitor, (uint)ProArtSaturationSlider.Value);
            else
                vcpAPI.SetSaturation(this.hMonitor, (uint)SaturationSlider.Value);
            UserVariables.UIsSettingsChanged = true;
        }

        /// <summary>
        /// Same guards and slider choice as contrast, writing hue.
        /// </summary>
        private void Hue_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (CurrentSettings.IntialFlag)
                return;
            if (DisplayVariables.IsEnableHDR || DisplayVariables.IsPowerSavingMode)
                return;
            if (isByPassCommand)
                return;
            if (DeviceStatus.Series == ProductLine.ProArt)
                vcpAPI.SetHue(this.hMonitor, (uint)ProArtHueSlider.Value);
            else
                vcpAPI.SetHue(this.hMonitor, (uint)HueSlider.Value);
            UserVariables.UIsSettingsChanged = true;
        }

        /// <summary>
        /// The value text is derived differently per series. ProArt shows the slider value times 20
        /// (3 shows "60"). Non-ProArt shows the raw value with the new VCP set on non-MainStream
        /// lines, and times 20 otherwise. The cast applies before the multiply, so 2.9 becomes 2
        /// and shows "40".
        /// </summary>
        private void OD_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (CurrentSettings.IntialFlag)
                return;
            if (DisplayVariables.IsEnableHDR || DisplayVariables.IsPowerSavingMode)
                return;
            if (isByPassCommand)
                return;
            if (DeviceStatus.Series == ProductLine.ProArt)
            {
                vcpAPI.SetOD(this.hMonitor, (uint)ProArtODSlider.Value);
                ProArtODValue.Text = Convert.ToString((int)ProArtODSlider.Value * 20);
            }
            else
            {
                vcpAPI.SetOD(this.hMonitor, (uint)ODSlider.Value);
                if (DisplayVariables.IsNewVCP && DeviceStatus.Series != ProductLine.MainStream)
                    ODValue.Text = Convert.ToString((int)ODSlider.Value);
                else
                    ODValue.Text = Convert.ToString((int)ODSlider.Value * 20);
            }
            UserVariables.UIsSettingsChanged = true;
        }

        private void ColorR_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The six gain and offset handlers also stop while CurrentSettings.NotRestoreFlag is
            // set, a guard the other sliders lack.
            if (CurrentSettings.IntialFlag || CurrentSettings.NotRestoreFlag)
                return;
            if (DisplayVariables.IsEnableHDR || DisplayVariables.IsPowerSavingMode)
                return;
            if (isByPassCommand)
                return;
            if (DeviceStatus.Series == ProductLine.ProArt)
                vcpAPI.SetRedGain(this.hMonitor, (uint)ProArtColorRSlider.Value);
            else
                vcpAPI.SetRedGain(this.hMonitor, (uint)ColorRSlider.Value);
            UserVariables.UIsSettingsChanged = true;
        }

        private void ColorG_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (CurrentSettings.IntialFlag || CurrentSettings.NotRestoreFlag)
                return;
            if (DisplayVariables.IsEnableHDR || DisplayVariables.IsPowerSavingMode)
                return;
            if (isByPassCommand)
                return;
            // Same series-based choice of slider as the red gain, writing the green gain.
            if (DeviceStatus.Series == ProductLine.ProArt)
                vcpAPI.SetGreenGain(this.hMonitor, (uint)ProArtColorGSlider.Value);
            else
                vcpAPI.SetGreenGain(this.hMonitor, (uint)ColorGSlider.Value);
            UserVariables.UIsSettingsChanged = true;
        }

        private void ColorB_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (CurrentSettings.IntialFlag || CurrentSettings.NotRestoreFlag)
                return;
            if (DisplayVariables.IsEnableHDR || DisplayVariables.IsPowerSavingMode)
                return;
            if (isByPassCommand)
                return;
            // Same series-based choice of slider as the red gain, writing the blue gain.
            if (DeviceStatus.Series == ProductLine.ProArt)
                vcpAPI.SetBlueGain(this.hMonitor, (uint)ProArtColorBSlider.Value);
            else
                vcpAPI.SetBlueGain(this.hMonitor, (uint)ColorBSlider.Value);
            UserVariables.UIsSettingsChanged = true;
        }

        /// <summary>
        /// The offset handlers read the ProArt sliders directly, with no series check, and write
        /// the per-channel black level.
        /// </summary>
        private void OffsetR_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (CurrentSettings.IntialFlag || CurrentSettings.NotRestoreFlag)
                return;
            if (DisplayVariables.IsEnableHDR || DisplayVariables.IsPowerSavingMode)
                return;
            if (isByPassCommand)
                return;
            vcpAPI.SetBlackLevelRed(this.hMonitor, (uint)ProArtOffsetRSlider.Value);
            UserVariables.UIsSettingsChanged = true;
        }

        private void OffsetG_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (CurrentSettings.IntialFlag || CurrentSettings.NotRestoreFlag)
                return;
            if (DisplayVariables.IsEnableHDR || DisplayVariables.IsPowerSavingMode)
                return;
            if (isByPassCommand)
                return;
            vcpAPI.SetBlackLevelGreen(this.hMonitor, (uint)ProArtOffsetGSlider.Value);
            UserVariables.UIsSettingsChanged = true;
        }

        private void OffsetB_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (CurrentSettings.IntialFlag || CurrentSettings.NotRestoreFlag)
                return;
            if (DisplayVariables.IsEnableHDR || DisplayVariables.IsPowerSavingMode)
                return;
            if (isByPassCommand)
                return;
            vcpAPI.SetBlackLevelBlue(this.hMonitor, (uint)ProArtOffsetBSlider.Value);
            UserVariables.UIsSettingsChanged = true;
        }

        /// <summary>
        /// Writes the filter level and updates its value text on every change. CheckValue_MouseUp
        /// rechecks the value against the monitor when the slider is released.
        /// </summary>
        private void BlueFilter_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (CurrentSettings.IntialFlag)
                return;
            if (DisplayVariables.IsEnableHDR || DisplayVariables.IsPowerSavingMode)
                return;
            if (isByPassCommand)
                return;
            if (DeviceStatus.Series == ProductLine.ProArt)
            {
                vcpAPI.SetBlueLightFilter(this.hMonitor, (uint)ProArtBlueFilterSlider.Value);
                ProArtBlueFilterValue.Text = Convert.ToString((int)ProArtBlueFilterSlider.Value);
            }
            else
            {
                vcpAPI.SetBlueLightFilter(this.hMonitor, (uint)BlueFilterSlider.Value);
                BlueFilterValue.Text = Convert.ToString((int)BlueFilterSlider.Value);

            }
            UserVariables.UIsSettingsChanged = true;
        }

        /// <summary>
        /// Uses only the ProArt sharpness slider. The shown text is ten times the sent value, so 5
        /// reads "50".
        /// </summary>
        private void Sharpness_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (CurrentSettings.IntialFlag)
                return;
            if (DisplayVariables.IsEnableHDR || DisplayVariables.IsPowerSavingMode)
                return;
            if (isByPassCommand)
                return;
            vcpAPI.SetSharpness(this.hMonitor, (uint)ProArtSharpnessSlider.Value);
            ProArtSharpnessValue.Text = Convert.ToString((int)ProArtSharpnessSlider.Value * 10);
            UserVariables.UIsSettingsChanged = true;
        }

        /// <summary>
        /// Writes the ProArt signal black level. The text is ten times the slider value, as with
        /// sharpness.
        /// </summary>
        private void Signal_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (CurrentSettings.IntialFlag)
                return;
            if (DisplayVariables.IsEnableHDR || DisplayVariables.IsPowerSavingMode)
                return;
            if (isByPassCommand)
                return;
            vcpAPI.SetBlackLevelSignal(this.hMonitor, (uint)ProArtSignalSlider.Value);
            ProArtSignalValue.Text = Convert.ToString((int)ProArtSignalSlider.Value * 10);
            UserVariables.UIsSettingsChanged = true;
        }

        /// <summary>
        /// Shows the signal slider and its value and hides the backlight combo; no value is sent to
        /// the monitor. While IntialFlag is set, the layout is left as it is.
        /// </summary>
        private void Signal_Checked(object sender, RoutedEventArgs e)
        {
            if (CurrentSettings.IntialFlag)
                return;
            ProArtSignalSlider.Visibility = Visibility.Visible;
            ProArtSignalValue.Visibility = Visibility.Visible;
            ProArtBacklightCombo.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Reverse of Signal_Checked: hides the signal slider and value and shows the backlight
        /// combo, under the same IntialFlag guard.
        /// </summary>
        private void Backlight_Checked(object sender, RoutedEventArgs e)
        {
            if (CurrentSettings.IntialFlag)
                return;
            ProArtSignalSlider.Visibility = Visibility.Collapsed;
            ProArtSignalValue.Visibility = Visibility.Collapsed;
            ProArtBacklightCombo.Visibility = Visibility.Visible;
        }
    }
}
