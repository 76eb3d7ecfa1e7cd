using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace DisplayWidgetCenter
{
    public partial class MultiScreen : BasePage
    {
        #region Declaration

        private MainWindow mainWindow;

        private VCPAPI vcpAPI = new VCPAPI();
        private KeyBoardHook keyBoardHook = new KeyBoardHook();
        private UserConfigClass userConfigClass = new UserConfigClass();


        private MultiFrameWindow? multiFrameWindows;


        // Default off: controls whether PIP/PBP modes can be dragged with the left mouse button.
        private const bool PIPDragFeatureEnabled = false;
        private PIPDragManager? pipDragManager;


        private IntPtr hMonitor = new IntPtr();


        /// <summary>
        /// Zone styles handed to each new MultiFrameWindow. LoadMultiFrameSettings works in the
        /// same style numbers, 1 to 13.
        /// </summary>
        private uint[] MultiFrameValue = { 1, 2, 13 }; //Default

        private uint selectCount = 0;
        private bool isOverCount = false;

        private bool isMultiFrameWindowShow = false;


        //0 to 8
        private uint PIPPBPMode = 0;
        private uint Pre_PIPPBPMode = 0;

        //0 to 6
        public int GVMode1 = 0;
        public int GVMode2 = 0;

        public int PIPPBPSource1 = 0;
        public int PIPPBPSource2 = 0;
        public int PIPPBPSource3 = 0;
        public int PIPPBPSource4 = 0;
        public uint PIPPBPSource2Backup = 0;

        public uint PIPSize = 0;
        public uint PIPSizeSoundBackup = 0;
        /// <summary>
        /// A seed of 7 counts styles 6 and 7 as supported until a non-ProArt read replaces it with
        /// the monitor's reported maximum.
        /// </summary>
        private uint maxSupportMode = 7;
        private bool isStyle6Supported = true;
        private bool isStyle7Supported = true;
        private bool isStyle8Supported = false;
        /// <summary>
        /// VCP values the ProArt line uses for styles 6, 7 and 8. StyleToVcpMode and VcpModeToStyle
        /// translate between the two.
        /// </summary>
        private const uint ProArtPBPx3Left1Right2 = 0x09;
        private const uint ProArtPBPx3Left2Right1 = 0x0A;
        private const uint ProArtPBPx4 = 0x08;
        private const int PIPPBPWriteMaxAttempts = 3;

        //for load to UserVariables
        private bool isLoadingProArtKVMInputSources = false;


        //KVM
        private uint PIPPBPNumber;
        private const int KVMWriteMaxAttempts = 3;
        private const int KVMReadBackMaxReads = 3;
        private const int KVMReadBackIntervalMs = 300;
        private int kvmWriteSequence = 0;
        private readonly object kvmWriteLock = new object();


        #endregion



        //Initial Page
        public MultiScreen(MainWindow mainWin)
        {
            mainWindow = mainWin; //For Callback

            InitializeComponent();//XAML

            //Initial App
            InitialMode(true);

            this.DataContext = new MainViewModel();


            // CloseMultiScreenWindow removes this handler again.
            mainWindow.MouseFlagChanged += MainWindow_MouseEnterChanged;
            keyBoardHook.KeyDownEvent += KeyBoardHook_KeyDown;
            SetHotKeySetLabel();
        }

        /// <summary>
        /// Shows the zone overlay when the pointer leaves the main window and closes it when the
        /// pointer comes back. Nothing happens until an overlay instance exists, and each leave
        /// builds a fresh one from the current MultiFrameValue.
        /// </summary>
        private void MainWindow_MouseEnterChanged(bool isMouseInMainWindow)
        {
            if (multiFrameWindows == null)
            {
                return;
            }

            //only apply when the multiframe is enable
            if (MultiFrameCB.IsChecked == false)
            {
                return;
            }

            // Mouse button is being dragged from main window to form window
            if ((WindowController.GetAsyncKeyState(0x01) & 0x8000) != 0)
            {
                // The high bit of GetAsyncKeyState for 0x01 means the left button is down right
                // now. Opening or closing the overlay at that moment would cut into a drag.
                return;
            }

            //skip when mouse enter the multiframe windows
            if (multiFrameWindows.GetMultiFrameWindowVisibility() || multiFrameWindows.IsDragConfirmedOrShowing())
            {
                // While the overlay is visible or a drag into it is confirmed, leaving and
                // entering are ignored, so it is not closed under the pointer.
                return;
            }

            if (isMouseInMainWindow)
            {
                if (isMultiFrameWindowShow)
                {
                    multiFrameWindows.Close();
                    isMultiFrameWindowShow = false;
                }
            }
            else
            {
                if (!isMultiFrameWindowShow)
                {
                    multiFrameWindows = new MultiFrameWindow(this, DisplayVariables.AllScreensCnt, MultiFrameValue);
                    multiFrameWindows.Show();
                    isMultiFrameWindowShow = true;
                }
            }

        }

        #region General
        public void InitialMode(bool isFirstInit)
        {
            if (isFirstInit)
            {
                MultiFrame.IsChecked = true;
                return;
            }

            if (MultiFrameCB.IsChecked == true)
            {
                // Setting IsChecked to true when it is already true raises no Checked event. The
                // box is cleared first to force the enable path to run again, and only when it is
                // already on.
                MultiFrameCB.IsChecked = false;
                MultiFrameCB.IsChecked = true;
            }
        }
        public void CloseMultiScreenWindow()
        {
            if (multiFrameWindows != null)
            {
                multiFrameWindows.Close();
                isMultiFrameWindowShow = false;
            }

            if (keyBoardHook.IsKVMHookStart)
            {
                keyBoardHook.Stop();
            }

            StopPIPDrag();

            mainWindow.MouseFlagChanged -= MainWindow_MouseEnterChanged;
        }

        public void SetHandler(IntPtr monitor)
        {
            // A drag tied to the previous monitor handle is stopped rather than carried over.
            // Sending the same handle again leaves it running.
            if (monitor != hMonitor)
            {
                StopPIPDrag();
            }

            hMonitor = monitor;
        }


        public void Set_MainWindow_AutoCheckStartStop(bool isEnable)
        {
            if (isEnable)
            {
                mainWindow.CallFromPage(MainWindow.ControlBehavior.MultiScreen, MainWindow.ControlBehavior.SetAutoCheckStartStop, 0, 0, "", "", true);
                return;
            }

            mainWindow.CallFromPage(MainWindow.ControlBehavior.MultiScreen, MainWindow.ControlBehavior.SetAutoCheckStartStop, 0, 0, "", "", false);
            return;
        }

        public void CheckErrorAndRecover()
        {
            try
            {
                Task.Run(async () =>
                {
                    // Runs on a pool thread after 500 ms. The UI change is sent back through the
                    // Dispatcher.
                    await Task.Delay(500);

                    //skip when mouse enter the multiframe windows
                    if ((WindowController.GetAsyncKeyState(0x01) & 0x8000) != 0)
                    {
                        // A held left button may mean a drag is in progress, so the overlay is
                        // left alone on this call.
                        return;
                    }

                    //close multiframe window then re-open
                    if (multiFrameWindows.GetMultiFrameWindowVisibility())
                    {
                        // PrepareForClose comes before the uncheck. The 100 ms pause lets the off
                        // and on toggles be handled as two separate changes.
                        Action action = async () =>
                        {
                            multiFrameWindows.PrepareForClose();
                            MultiFrameCB.IsChecked = false;
                            await Task.Delay(100);
                            MultiFrameCB.IsChecked = true;
                        };
                        await this.Dispatcher.InvokeAsync(action);
                        Serilog.Log.Information("[DisplayWidgetCenter::CheckErrorAndRecover] MultiFrame Error and Restart !");
                    }
                    return;
                });
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::CheckErrorAndRecover] Error: " + ex.ToString());
            }
        }
        #endregion

        #region MultiFrame
        /**********
        * Action *
        **********/

        public void SetMultiFrameWindow(bool isEnable)
        {
            MultiFrameCB.IsChecked = isEnable;
        }

        public void GetSetMultiFrame()
        {
            // Captured before the uncheck and written back before the re-check, so the re-check
            // applies the stored choice even if the uncheck path changes it. The off and on toggle
            // forces the Checked handler to run, as in InitialMode.
            bool multiFrameStatus = UserVariables.UIsEnableMFrame;

            MultiFrameCB.IsChecked = false;

            UserVariables.UIsEnableMFrame = multiFrameStatus;
            MultiFrameCB.IsChecked = UserVariables.UIsEnableMFrame;
        }

        /***********
        * Setting *
        ***********/
        #region LoadStatus
        public void LoadStatus()
        {
            MultiFrameCB.IsChecked = UserVariables.UIsEnableMFrame;
            PIPPBPCB.IsChecked = UserVariables.UIsEnablePIPPBP;

            if (MultiFrameCB.IsChecked == true)
            {
                LoadMultiFrameSettings();
            }
            else
            {
                SetMultiFrameStyleStatus(false);
                SetMultiFrameSwitchStatus(false);
            }

            LoadPIPPBP();
            LoadKVM();
        }

        private void LoadMultiFrameSettings()
        {
            uint[] inputMultiFrameValue = new uint[3];

            // Same capture and restore as GetSetMultiFrame. Clearing the style buttons may rewrite
            // these values, so the saved three are put back before being re-applied.
            uint value1 = UserVariables.UMFrameValue1;
            uint value2 = UserVariables.UMFrameValue2;
            uint value3 = UserVariables.UMFrameValue3;

            ResetMultiFrameUI();

            UserVariables.UMFrameValue1 = value1;
            UserVariables.UMFrameValue2 = value2;
            UserVariables.UMFrameValue3 = value3;

            LoadAndSetMultiFrameSettings(UserVariables.UMFrameValue1);
            LoadAndSetMultiFrameSettings(UserVariables.UMFrameValue2);
            LoadAndSetMultiFrameSettings(UserVariables.UMFrameValue3);


            // Normalises the three saved values before they go to the overlay. {2,2,x} and
            // {13,x,13} get slot 0 set to 1. {1,13,13} and {2,13,13} become {1,2,13}. Any other
            // {v,13,13} becomes {1,v,13}, for example {3,13,13} becomes {1,3,13}.
            inputMultiFrameValue[0] = UserVariables.UMFrameValue1;
            inputMultiFrameValue[1] = UserVariables.UMFrameValue2;
            inputMultiFrameValue[2] = UserVariables.UMFrameValue3;


            // the status 1 2 21
            if ((inputMultiFrameValue[0] == 0x2 && inputMultiFrameValue[1] == 0x2) ||
                (inputMultiFrameValue[0] == 0xd && inputMultiFrameValue[2] == 0xd))
            {
                inputMultiFrameValue[0] = 0x1;
            }
            // the status 1 12 12
            else if ((inputMultiFrameValue[0] == 0x1 && inputMultiFrameValue[1] == 0xd && inputMultiFrameValue[2] == 0xd) ||
                     (inputMultiFrameValue[0] == 0x2 && inputMultiFrameValue[1] == 0xd && inputMultiFrameValue[2] == 0xd))
            {
                // This branch must come before the general {v,13,13} branch, which would turn
                // {1,13,13} into {1,1,13} instead of {1,2,13}.
                inputMultiFrameValue[0] = 0x1;
                inputMultiFrameValue[1] = 0x2;
                inputMultiFrameValue[2] = 0xd;
            }
            // the status 1 3 3
            else if (inputMultiFrameValue[1] == 0xd && inputMultiFrameValue[2] == 0xd)
            {
                inputMultiFrameValue[1] = inputMultiFrameValue[0];
                inputMultiFrameValue[2] = 0xd;
                inputMultiFrameValue[0] = 0x1;
            }


            multiFrameWindows.SetControlFrameUI(inputMultiFrameValue);
        }

        private void ResetMultiFrameUI()
        {
            MultiFrameStyle1.IsChecked = false;
            MultiFrameStyle2.IsChecked = false;
            MultiFrameStyle3.IsChecked = false;
            MultiFrameStyle4.IsChecked = false;
            MultiFrameStyle5.IsChecked = false;
            MultiFrameStyle6.IsChecked = false;
            MultiFrameStyle7.IsChecked = false;
            MultiFrameStyle8.IsChecked = false;
            MultiFrameStyle9.IsChecked = false;
            MultiFrameStyle10.IsChecked = false;
            MultiFrameStyle11.IsChecked = false;
            MultiFrameStyle12.IsChecked = false;
            MultiFrameStyle13.IsChecked = false;
        }

        /// <summary>
        /// Values outside 1 to 13 check nothing. Called once per saved slot, so a repeated value
        /// checks the same button twice.
        /// </summary>
        private void LoadAndSetMultiFrameSettings(uint value)
        {
            switch (value)
            {
                case 1:
                    MultiFrameStyle1.IsChecked = true;
                    break;
                case 2:
                    MultiFrameStyle2.IsChecked = true;
                    break;
                case 3:
                    MultiFrameStyle3.IsChecked = true;
                    break;
                case 4:
                    MultiFrameStyle4.IsChecked = true;
                    break;
                case 5:
                    MultiFrameStyle5.IsChecked = true;
                    break;
                case 6:
                    MultiFrameStyle6.IsChecked = true;
                    break;
                case 7:
                    MultiFrameStyle7.IsChecked = true;
                    break;
                case 8:
                    MultiFrameStyle8.IsChecked = true;
                    break;
                case 9:
                    MultiFrameStyle9.IsChecked = true;
                    break;
                case 10:
                    MultiFrameStyle10.IsChecked = true;
                    break;
                case 11:
                    MultiFrameStyle11.IsChecked = true;
                    break;
                case 12:
                    MultiFrameStyle12.IsChecked = true;
                    break;
                case 13:
                    MultiFrameStyle13.IsChecked = true;
                    break;
                default:
                    break;
            }

            return;
        }


        private void LoadPIPPBP()
        {
            bool readResult = false;
            uint current = 0, max = 0;

            if (MainWindow.IsDebugMode)
            {
                return;
            }
            // display control need to review
            if (DeviceStatus.Series == ProductLine.LightBar)
            {
                return;
            }

            if (DeviceStatus.Series != ProductLine.Stand && DeviceStatus.Series != ProductLine.ProArt)
            {
                // Only Stand and ProArt have the PIP/PBP page. It is hidden, the multi-frame tab
                // is selected so the hidden tab is not left active, and KVM moves left from 246
                // into the 123 slot.
                PIPPBP.Visibility = Visibility.Hidden;
                MultiFrame.IsChecked = true;
                KVM.Margin = new Thickness(123, 37, 0, 0);
                return;
            }

            // current is the active mode and max the upper bound the monitor reports. A current of
            // 0xfe marks the feature as unavailable.
            readResult = vcpAPI.GetPxPMode(hMonitor, ref current, ref max);

            //debug info
            Serilog.Log.Information("[DisplayWidgetCenter::LoadPIPPBP] Page read 0xF4. Monitor: {Monitor}, Success: {Success}, Current: 0x{Current:X4}, Max: 0x{Max:X4}", hMonitor, readResult, current, max);

            bool isPageUnsupported;
            if (DeviceStatus.Series == ProductLine.ProArt)
            {
                // For ProArt, a max of 0x00, 0xfe or 0xff means no support. 0x64, which is
                // rejected for other lines, is accepted here.
                isPageUnsupported =
                    current == 0xfe ||
                    max == 0x00 ||
                    max == 0xfe ||
                    max == 0xff;
                if (!isPageUnsupported && !IsProArtPxPModeValid(current))
                {
                    // A ProArt mode outside 0x00 to 0x05, 0x08, 0x09 and 0x0A is shown as off
                    // rather than as an unknown style.
                    current = 0x00;
                }

                this.Dispatcher.Invoke(() =>
                {
                    PIPPBPStyle8.Visibility = Visibility.Visible;
                });
            }
            else
            {
                // For other lines, any current above 0x08, or a max of 0x00, 0x64, 0xfe or 0xff,
                // hides the page.
                isPageUnsupported =
                    !(current <= 0x08 && current != 0xfe) ||
                    (max == 0x00 || max == 0x64 || max == 0xfe || max == 0xff);
            }

            // Turns the VCP value into a style number, for example ProArt 0x09 becomes style 6.
            // 0xfe is kept so the switch below can disable the check box.
            if (current != 0xfe)
            {
                current = VcpModeToStyle(current);
            }

            if (isPageUnsupported)
            {
                PIPPBP.Visibility = Visibility.Hidden;
                MultiFrame.IsChecked = true;
                KVM.Margin = new Thickness(123, 37, 0, 0);
            }
            else
            {
                PIPPBP.Visibility = Visibility.Visible;
                KVM.Margin = new Thickness(246, 37, 0, 0);
            }


            Action updateUI = () =>
            {
                //Set Label
                if (current > 0x00 && current != 0xfe)
                {
                    // Only ever checks the box. An off mode leaves it as LoadStatus loaded it from
                    // UserVariables.
                    PIPPBPCB.IsChecked = true;
                }
                if (current != 0xfe && !PIPPBPCB.IsEnabled)
                {
                    // Undoes a disable left by an earlier 0xfe read.
                    PIPPBPCB.IsEnabled = true;
                }
                switch (current)
                {
                    case 0x00:
                        UnCheckOtherPIPPBPStyle(0);
                        break;
                    case 0x01:
                        PIPPBPStyle1.IsChecked = true;
                        break;
                    case 0x02:
                        PIPPBPStyle2.IsChecked = true;
                        break;
                    case 0x03:
                        PIPPBPStyle3.IsChecked = true;
                        break;
                    case 0x04:
                        PIPPBPStyle4.IsChecked = true;
                        break;
                    case 0x05:
                        PIPPBPStyle5.IsChecked = true;
                        break;
                    case 0x06:
                        PIPPBPStyle6.IsChecked = true;
                        break;
                    case 0x07:
                        PIPPBPStyle7.IsChecked = true;
                        break;
                    case 0x08:
                        PIPPBPStyle8.IsChecked = true;
                        break;
                    case 0xfe:
                        PIPPBPCB.IsChecked = false;
                        PIPPBPCB.IsEnabled = false;
                        break;
                    default:
                        PIPPBPStyle1.IsChecked = true;
                        break;
                }


            };
            this.Dispatcher.Invoke(updateUI);



            //Determine whether to enable or disable based on the maximum value of switching the display mode instead
            if (DeviceStatus.Series == ProductLine.ProArt)
            {
                // ProArt takes support for styles 6, 7 and 8 from DisplayVariables flags, not from
                // max.
                GetProArtPBPx3Support(out isStyle6Supported, out isStyle7Supported);
                isStyle8Supported = GetProArtPBPx4Support();
                SetPBPStyle8SupportStatus(isStyle8Supported);
            }
            else
            {
                // For example, a max of 0x06 enables style 6 and disables style 7.
                maxSupportMode = max;
                ComputeStyle67SupportFromMax(maxSupportMode, out isStyle6Supported, out isStyle7Supported);
            }

            SetPBPStyle67SupportStatus(isStyle6Supported, isStyle7Supported);

            if (PIPPBPCB.IsChecked == false)
            {
                // With PIP/PBP off every style is disabled, so the per-style limits are not
                // reapplied before returning.
                SetPIPPBPStyleStatus(false);
                SetAllPIPPBPConfigBTNHide();
                SetPIPPBPSwitchStatus(false);
                PIPPBPBTN1.Visibility = Visibility.Hidden;
                    return;
            }

            //Set ON 
            SetPIPPBPStyleStatus(true);
            SetAllPIPPBPConfigBTNHide();
            DisableOtherPIPPBP(current);
            SetPIPPBPSwitchStatus(true);
            // Repeated after the whole style group is enabled, so unsupported styles 6 and 7, and
            // 8 on ProArt, end up disabled again.
            SetPBPStyle67SupportStatus(isStyle6Supported, isStyle7Supported);
            if (DeviceStatus.Series == ProductLine.ProArt)
            {
                SetPBPStyle8SupportStatus(isStyle8Supported);
            }
        }

        private static string? GetProArtStyleIconUri(uint style, string stateSuffix)
        {
            if (DeviceStatus.Series != ProductLine.ProArt)
            {
                return null;
            }

            var styleId = style switch
            {
                0x06 => "pbp3_l1r2",
                0x07 => "pbp3_l2r1",
                0x08 => "pbp4",
                _ => null!
            };

            if (styleId == null)
            {
                return null;
            }

            return DeviceStatus.DeviceTheme switch
            {
                ThemeStyle.ROG => $"../UIContent/ROG/briveria_dwc_rog_mode_style_icon_{styleId}_{stateSuffix}@3x.png",
                ThemeStyle.Standard => $"../UIContent/STD/briveria_dwc_standard_mode_style_icon_{styleId}_{stateSuffix}@3x.png",
                _ => $"../UIContent/ProArt/briveria_dwc_pa_mode_style_icon_{styleId}_{stateSuffix}@3x.png",
            };
        }

        /// <summary>
        /// On ProArt, style 6 becomes 0x09, 7 becomes 0x0A and 8 becomes 0x08. All other styles,
        /// and all other product lines, pass through unchanged.
        /// </summary>
        private uint StyleToVcpMode(uint style)
        {
            if (DeviceStatus.Series == ProductLine.ProArt)
            {
                if (style == 0x06) return ProArtPBPx3Left1Right2;
                if (style == 0x07) return ProArtPBPx3Left2Right1;
                if (style == 0x08) return ProArtPBPx4;
            }
            return style;
        }

        /// <summary>
        /// The inverse of StyleToVcpMode. ProArt VCP 0x06 and 0x07 are not valid modes, and
        /// LoadPIPPBP resets them to 0 before this mapping, so they do not collide with styles 6
        /// and 7.
        /// </summary>
        private uint VcpModeToStyle(uint vcpMode)
        {
            if (DeviceStatus.Series == ProductLine.ProArt)
            {
                if (vcpMode == ProArtPBPx3Left1Right2) return 0x06;
                if (vcpMode == ProArtPBPx3Left2Right1) return 0x07;
                if (vcpMode == ProArtPBPx4) return 0x08;
            }
            return vcpMode;
        }

        private bool IsProArtPxPModeValid(uint vcpMode)
        {
            return vcpMode <= 0x05 ||
                   vcpMode == ProArtPBPx3Left1Right2 ||
                   vcpMode == ProArtPBPx3Left2Right1 ||
                   vcpMode == ProArtPBPx4;
        }

        private void GetProArtPBPx3Support(out bool isStyle6Supported, out bool isStyle7Supported)
        {
            isStyle6Supported = DisplayVariables.IsSupportProArtPBPx3Left1Right2;
            isStyle7Supported = DisplayVariables.IsSupportProArtPBPx3Left2Right1;

            Serilog.Log.Information($"[DisplayWidgetCenter::GetProArtPBPx3Support] Style6(0x09): {isStyle6Supported} Style7(0x0A): {isStyle7Supported}");
        }

        /// <summary>
        /// A max of 0x05 allows neither style 6 nor 7. 0x06 allows only 6, and 0x07 or any other
        /// value allows both.
        /// </summary>
        private void ComputeStyle67SupportFromMax(uint maxValue, out bool isStyle6Supported, out bool isStyle7Supported)
        {
            switch (maxValue)
            {
                case 0x05: isStyle6Supported = false; isStyle7Supported = false; break;
                case 0x06: isStyle6Supported = true; isStyle7Supported = false; break;
                case 0x07: isStyle6Supported = true; isStyle7Supported = true; break;
                default: isStyle6Supported = true; isStyle7Supported = true; break;
            }
        }

        /// <summary>
        /// Goes through the Dispatcher so it can be called from any thread.
        /// </summary>
        private void SetPBPStyle67SupportStatus(bool isStyle6Supported, bool isStyle7Supported)
        {
            Action updateUI = () =>
            {
                PIPPBPStyle6.IsEnabled = isStyle6Supported;
                PIPPBPStyle7.IsEnabled = isStyle7Supported;
            };

            this.Dispatcher.Invoke(updateUI);
        }

        private void SetPBPStyle67ImageStyleStatus(bool isStyle6Supported, bool isStyle7Supported)
        {
            Action updateUI = () =>
            {
                SetPBPStyle6ImageSource(isStyle6Supported);
                SetPBPStyle7ImageSource(isStyle7Supported);
            };

            this.Dispatcher.Invoke(updateUI);
        }

        private bool GetProArtPBPx4Support()
        {
            bool isSupported = DisplayVariables.IsSupportProArtPBPx4;
            Serilog.Log.Information($"[DisplayWidgetCenter::GetProArtPBPx4Support] Style8(0x08): {isSupported}");
            return isSupported;
        }

        private void SetPBPStyle8SupportStatus(bool isStyle8Supported)
        {
            Action updateUI = () =>
            {
                PIPPBPStyle8.IsEnabled = isStyle8Supported;
            };

            this.Dispatcher.Invoke(updateUI);
        }
        private void SetPBPStyle8ImageStyleStatus(bool isStyle8Supported)
        {
            Action updateUI = () =>
            {
                SetPBPStyle8ImageSource(isStyle8Supported);
            };

            this.Dispatcher.Invoke(updateUI);
        }

        private void LoadKVM()
        {
            uint current = 0, max = 0;

            if (MainWindow.IsDebugMode)
            {
                return;
            }
            // display control need to review
            if (DeviceStatus.Series == ProductLine.LightBar)
            {
                return;
            }

            if (DeviceStatus.Series != ProductLine.Stand && DeviceStatus.Series != ProductLine.ProArt)
            {
                KVM.Visibility = Visibility.Hidden;
                return;
            }

            // ProArt reads its KVM state through LoadProArtKVMInputSources instead of the read
            // below.
            if (DeviceStatus.Series == ProductLine.ProArt)
            {
                LoadProArtKVMInputSources();
                return;
            }

            ShowGamingKVMControls();

            if (!DisplayVariables.IsSupportSmartKVM && DisplayVariables.IsSupportAutoKVM)
            {
                // With Auto KVM but no Smart KVM, the check box still shows the state but cannot
                // be toggled.
                KVMCB.IsEnabled = false;
            }
            else
            {
                KVMCB.IsEnabled = true;
            }

            vcpAPI.GetKVMMode(hMonitor, ref current, ref max);
            Serilog.Log.Information($"[DisplayWidgetCenter::LoadKVM] current: {current} max: {max}");
            //no support page
            if (current == 0xfe ||
                (max == 0x00 || max == 0x64 || max == 0xfe || max == 0xff))
            {
                // Uses the same no-support maxima as PIP/PBP. The multi-frame tab is selected so
                // the hidden KVM tab is not left showing.
                KVM.Visibility = Visibility.Hidden;

                //To Multiframe layout
                MultiFrame.IsChecked = true;
            }

            // 0x01 is on, 0x02 and 0x03 are off, and 0xfe is unavailable. 0x00 and unknown values
            // leave the check box as it was.
            switch (current)
            {
                case 0x01:
                    KVMCB.IsChecked = true;
                    break;
                case 0x02:
                case 0x03:
                    KVMCB.IsChecked = false;
                    break;
                case 0xfe:
                    KVMCB.IsChecked = false;
                    KVMCB.IsEnabled = false;
                    break;
                case 0x00:
                default:
                    break;
            }


            // Runs after the switch, so a missing KVM capability overrides whatever the monitor
            // reported.
            if (DisplayVariables.IsSupportKVM == false)
            {
                KVMCB.IsChecked = false;
                KVMCB.IsEnabled = false;
            }

            CheckCodeGroupStatus();
        }
        #endregion


        #region Clsss
        public class MainViewModel : ObservableObject
        {
        }
        #endregion
        #endregion
    }
}
