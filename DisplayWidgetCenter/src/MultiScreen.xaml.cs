/*
 * Runs the multi-screen settings page. It reads the monitor's PIP/PBP and KVM state through the
 * VCP API, turns the raw values into style selections, and shows or hides the MultiFrame, PIPPBP
 * and KVM sections to match the product line and what the device reports. LoadStatus restores the
 * stored UserVariables settings and then runs the multi-frame, PIPPBP and KVM loaders in that
 * order; the last two can each fall back to selecting the MultiFrame tab. Every VCP read goes
 * through hMonitor, so SetHandler must have supplied the monitor first. A floating
 * MultiFrameWindow opens and closes as the mouse leaves and re-enters the main window. Several
 * methods toggle a checkbox off and on so that its handlers run again.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace DisplayWidgetCenter
{
    public partial class MultiScreen : BasePage
    {
        #region Declaration

        /// <summary>
        /// Owner window: page requests go out through CallFromPage, and its MouseFlagChanged event
        /// is subscribed in the constructor and removed again in CloseMultiScreenWindow.
        /// </summary>
        private MainWindow mainWindow;

        private VCPAPI vcpAPI = new VCPAPI();
        /// <summary>
        /// Its KeyDownEvent is subscribed in the constructor; CloseMultiScreenWindow stops the hook
        /// only when IsKVMHookStart reports it running.
        /// </summary>
        private KeyBoardHook keyBoardHook = new KeyBoardHook();
        private UserConfigClass userConfigClass = new UserConfigClass();


        /// <summary>
        /// MainWindow_MouseEnterChanged returns early while this is null, so that handler only
        /// replaces a window created elsewhere and never creates the first one.
        /// </summary>
        private MultiFrameWindow? multiFrameWindows;


        // Default off: controls whether PIP/PBP modes can be dragged with the left mouse button.
        private const bool PIPDragFeatureEnabled = false;
        private PIPDragManager? pipDragManager;


        /// <summary>
        /// new IntPtr() is zero, so until SetHandler supplies a monitor, the VCP reads in
        /// LoadPIPPBP and LoadKVM target a zero handle.
        /// </summary>
        private IntPtr hMonitor = new IntPtr();


        /// <summary>
        /// Passed to every MultiFrameWindow built by the mouse handler; each entry is a style
        /// number in the 1 to 13 range that LoadAndSetMultiFrameSettings understands.
        /// </summary>
        private uint[] MultiFrameValue = { 1, 2, 13 }; //Default

        private uint selectCount = 0;
        private bool isOverCount = false;

        /// <summary>
        /// The only record of whether the mouse handler has shown the floating window; it keeps
        /// that handler from opening a second window or closing one twice.
        /// </summary>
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
        /// The default 7 makes ComputeStyle67SupportFromMax enable both styles 6 and 7; LoadPIPPBP
        /// overwrites it with the monitor's max only on non-ProArt series.
        /// </summary>
        private uint maxSupportMode = 7;
        /// <summary>
        /// Defaults until LoadPIPPBP runs; ProArt then takes these from DisplayVariables, other
        /// series from the max reading.
        /// </summary>
        private bool isStyle6Supported = true;
        private bool isStyle7Supported = true;
        private bool isStyle8Supported = false;
        /// <summary>
        /// Values the ProArt mode read uses for UI styles 6, 7 and 8; StyleToVcpMode and
        /// VcpModeToStyle convert between the two, and style 8 and its value are both 0x08.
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
            // Assigned first because the MouseFlagChanged subscription below dereferences
            // mainWindow.
            mainWindow = mainWin; //For Callback

            // Must run before InitialMode, which writes to the MultiFrame control that the XAML
            // creates.
            InitializeComponent();//XAML

            //Initial App
            InitialMode(true);

            // XAML bindings resolve ImageSource1 to ImageSource25 against this instance; a new
            // view model per page means every image slot starts out null.
            this.DataContext = new MainViewModel();


            mainWindow.MouseFlagChanged += MainWindow_MouseEnterChanged;
            keyBoardHook.KeyDownEvent += KeyBoardHook_KeyDown;
            SetHotKeySetLabel();
        }

        /// <summary>
        /// Opens a new MultiFrameWindow when the mouse leaves the main window and closes it when
        /// the mouse returns. This happens only while the multi-frame checkbox is on, no key 0x01
        /// press is in progress, and the current window is neither visible nor in a confirmed drag.
        /// Example: checkbox on, window hidden, mouse leaves, so a window is built from
        /// AllScreensCnt and MultiFrameValue and shown.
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
                // IsChecked is a bool?, so an indeterminate (null) checkbox does not return here
                // and the handler carries on.
                return;
            }

            // Mouse button is being dragged from main window to form window
            if ((WindowController.GetAsyncKeyState(0x01) & 0x8000) != 0)
            {
                // Reached while the 0x8000 bit is set in the state for key code 0x01, meaning that
                // key is held at this moment; nothing is opened or closed until it is released.
                return;
            }

            //skip when mouse enter the multiframe windows
            if (multiFrameWindows.GetMultiFrameWindowVisibility() || multiFrameWindows.IsDragConfirmedOrShowing())
            {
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
                    // A fresh window object replaces the old reference on every leave, so the
                    // window closed on re-entry is always the most recent one.
                    multiFrameWindows = new MultiFrameWindow(this, DisplayVariables.AllScreensCnt, MultiFrameValue);
                    multiFrameWindows.Show();
                    isMultiFrameWindowShow = true;
                }
            }

        }

        #region General
        /// <summary>
        /// On first init this only selects the MultiFrame tab. Later calls uncheck and re-check the
        /// multi-frame box so its handlers run again, because WPF raises Checked only when
        /// IsChecked actually changes. If the box is off, nothing happens.
        /// </summary>
        public void InitialMode(bool isFirstInit)
        {
            if (isFirstInit)
            {
                MultiFrame.IsChecked = true;
                return;
            }

            if (MultiFrameCB.IsChecked == true)
            {
                MultiFrameCB.IsChecked = false;
                MultiFrameCB.IsChecked = true;
            }
        }
        /// <summary>
        /// Tears down everything the page started: the floating window, the KVM keyboard hook if it
        /// is running, any PIP drag, and the mouse-flag subscription.
        /// </summary>
        public void CloseMultiScreenWindow()
        {
            if (multiFrameWindows != null)
            {
                multiFrameWindows.Close();
                isMultiFrameWindowShow = false;
            }

            // The hook is stopped only when it reports that it was started.
            if (keyBoardHook.IsKVMHookStart)
            {
                keyBoardHook.Stop();
            }

            // Runs on every close, whether or not a drag was ever started.
            StopPIPDrag();

            // Removing the handler stops mainWindow from calling back into this page after it is
            // closed.
            mainWindow.MouseFlagChanged -= MainWindow_MouseEnterChanged;
        }

        /// <summary>
        /// StopPIPDrag runs while hMonitor still holds the old handle, so a drag is ended before
        /// the page switches to a different monitor; passing the same handle again leaves the drag
        /// alone.
        /// </summary>
        public void SetHandler(IntPtr monitor)
        {
            if (monitor != hMonitor)
            {
                StopPIPDrag();
            }

            hMonitor = monitor;
        }


        /// <summary>
        /// Both branches make the same CallFromPage request and differ only in the final flag,
        /// which carries isEnable.
        /// </summary>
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

        /// <summary>
        /// After a 500 ms delay on a background task, and only if key 0x01 is not held and the
        /// floating window is visible, closes and rebuilds that window. It does this on the UI
        /// thread by preparing it for close and toggling the multi-frame checkbox off and on 100 ms
        /// apart.
        /// </summary>
        public void CheckErrorAndRecover()
        {
            try
            {
                Task.Run(async () =>
                {
                    await Task.Delay(500);

                    //skip when mouse enter the multiframe windows
                    if ((WindowController.GetAsyncKeyState(0x01) & 0x8000) != 0)
                    {
                        return;
                    }

                    //close multiframe window then re-open
                    if (multiFrameWindows.GetMultiFrameWindowVisibility())
                    {
                        // The async lambda runs as an Action, so InvokeAsync completes at its
                        // first await; the log line below can run before the checkbox is set back
                        // to true.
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
                // Only exceptions thrown while starting Task.Run reach this catch; the task is not
                // awaited, so anything thrown inside it is not logged here.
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
            // Setting the value the checkbox already has raises no Checked or Unchecked event.
            MultiFrameCB.IsChecked = isEnable;
        }

        /// <summary>
        /// The stored flag is saved before the checkbox is forced to false and written back
        /// afterwards, so whatever that uncheck does to UserVariables is undone. A stored true then
        /// produces a fresh false-to-true change, and the Checked handlers run.
        /// </summary>
        public void GetSetMultiFrame()
        {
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
            // Checkbox states come from the saved user settings; LoadPIPPBP later sets PIPPBPCB to
            // checked whenever the monitor reports a nonzero mode.
            MultiFrameCB.IsChecked = UserVariables.UIsEnableMFrame;
            PIPPBPCB.IsChecked = UserVariables.UIsEnablePIPPBP;

            if (MultiFrameCB.IsChecked == true)
            {
                LoadMultiFrameSettings();
            }
            else
            {
                // With multi-frame off, the style and switch controls are disabled instead of
                // loaded from stored values.
                SetMultiFrameStyleStatus(false);
                SetMultiFrameSwitchStatus(false);
            }

            // Runs after the multi-frame section. Both PIPPBP and KVM loading can force
            // MultiFrame.IsChecked and move or hide the KVM tab, and LoadKVM decides KVM
            // visibility last.
            LoadPIPPBP();
            LoadKVM();
        }

        /// <summary>
        /// Checks the style boxes for the three stored multi-frame values, then passes a normalized
        /// copy to the floating window's control frame. Only that copy is normalized; the
        /// checkboxes and UserVariables keep the raw values.
        /// </summary>
        private void LoadMultiFrameSettings()
        {
            uint[] inputMultiFrameValue = new uint[3];

            uint value1 = UserVariables.UMFrameValue1;
            uint value2 = UserVariables.UMFrameValue2;
            uint value3 = UserVariables.UMFrameValue3;

            // Clears all thirteen style boxes. The three values were read before this call and are
            // written back after it, so any change the unchecking makes to UserVariables is
            // undone.
            ResetMultiFrameUI();

            UserVariables.UMFrameValue1 = value1;
            UserVariables.UMFrameValue2 = value2;
            UserVariables.UMFrameValue3 = value3;

            // Each call checks the matching style box; a value outside 1 to 13 checks nothing.
            LoadAndSetMultiFrameSettings(UserVariables.UMFrameValue1);
            LoadAndSetMultiFrameSettings(UserVariables.UMFrameValue2);
            LoadAndSetMultiFrameSettings(UserVariables.UMFrameValue3);


            inputMultiFrameValue[0] = UserVariables.UMFrameValue1;
            inputMultiFrameValue[1] = UserVariables.UMFrameValue2;
            inputMultiFrameValue[2] = UserVariables.UMFrameValue3;


            // the status 1 2 21
            if ((inputMultiFrameValue[0] == 0x2 && inputMultiFrameValue[1] == 0x2) ||
                (inputMultiFrameValue[0] == 0xd && inputMultiFrameValue[2] == 0xd))
            {
                // Examples: {2,2,5} becomes {1,2,5} and {13,4,13} becomes {1,4,13}. {13,13,13}
                // also matches here, before the later branches, and becomes {1,13,13}.
                inputMultiFrameValue[0] = 0x1;
            }
            // the status 1 12 12
            else if ((inputMultiFrameValue[0] == 0x1 && inputMultiFrameValue[1] == 0xd && inputMultiFrameValue[2] == 0xd) ||
                     (inputMultiFrameValue[0] == 0x2 && inputMultiFrameValue[1] == 0xd && inputMultiFrameValue[2] == 0xd))
            {
                // Both {1,13,13} and {2,13,13} become {1,2,13}, the same as the MultiFrameValue
                // default.
                inputMultiFrameValue[0] = 0x1;
                inputMultiFrameValue[1] = 0x2;
                inputMultiFrameValue[2] = 0xd;
            }
            // the status 1 3 3
            else if (inputMultiFrameValue[1] == 0xd && inputMultiFrameValue[2] == 0xd)
            {
                // Any other first value with 13 in both later slots moves to the middle, so
                // {5,13,13} becomes {1,5,13}; slot 1 is copied before slot 0 is overwritten.
                inputMultiFrameValue[1] = inputMultiFrameValue[0];
                inputMultiFrameValue[2] = 0xd;
                inputMultiFrameValue[0] = 0x1;
            }


            // Receives the normalized array, not the UserVariables fields.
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
        /// Duplicate values such as {2,2,13} check the same box twice, so fewer than three boxes
        /// can end up checked.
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


        /// <summary>
        /// Reads the monitor's PxP mode and max, decides whether the PIPPBP section is shown,
        /// converts the mode to a UI style and checks it, then works out which of styles 6, 7 and 8
        /// can be enabled. It returns at once in debug mode or for LightBar. For series other than
        /// Stand and ProArt it hides the section without any read.
        /// </summary>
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
                // Whenever PIPPBP is hidden, the MultiFrame tab is selected and the KVM tab's left
                // margin becomes 123; when PIPPBP is shown the margin is 246.
                PIPPBP.Visibility = Visibility.Hidden;
                MultiFrame.IsChecked = true;
                KVM.Margin = new Thickness(123, 37, 0, 0);
                return;
            }

            // The return value only goes to the log; current and max are judged the same way
            // whether or not the read succeeded.
            readResult = vcpAPI.GetPxPMode(hMonitor, ref current, ref max);

            //debug info
            Serilog.Log.Information("[DisplayWidgetCenter::LoadPIPPBP] Page read 0xF4. Monitor: {Monitor}, Success: {Success}, Current: 0x{Current:X4}, Max: 0x{Max:X4}", hMonitor, readResult, current, max);

            bool isPageUnsupported;
            if (DeviceStatus.Series == ProductLine.ProArt)
            {
                isPageUnsupported =
                    current == 0xfe ||
                    max == 0x00 ||
                    max == 0xfe ||
                    max == 0xff;
                // On a supported page, a mode that IsProArtPxPModeValid rejects, for example a raw
                // 0x06, is treated as off (0x00).
                if (!isPageUnsupported && !IsProArtPxPModeValid(current))
                {
                    current = 0x00;
                }

                this.Dispatcher.Invoke(() =>
                {
                    // Style 8 is made visible for every ProArt monitor; SetPBPStyle8SupportStatus
                    // decides later whether it is enabled.
                    PIPPBPStyle8.Visibility = Visibility.Visible;
                });
            }
            else
            {
                // Non-ProArt: unsupported when current is above 0x08, which already covers 0xfe,
                // or when max is 0x00, 0x64, 0xfe or 0xff.
                isPageUnsupported =
                    !(current <= 0x08 && current != 0xfe) ||
                    (max == 0x00 || max == 0x64 || max == 0xfe || max == 0xff);
            }

            // 0xfe is kept as it is so the switch below can disable the checkbox; on non-ProArt
            // monitors the conversion returns the value unchanged.
            if (current != 0xfe)
            {
                // ProArt example: a raw 0x0A becomes style 7, 0x09 becomes style 6 and 0x08
                // becomes style 8.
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
                    // Any nonzero mode other than 0xfe turns the checkbox on; a zero reading does
                    // not turn it off, so the stored UIsEnablePIPPBP value stands.
                    PIPPBPCB.IsChecked = true;
                }
                if (current != 0xfe && !PIPPBPCB.IsEnabled)
                {
                    PIPPBPCB.IsEnabled = true;
                }
                switch (current)
                {
                    case 0x00:
                        // Mode 0 checks no style and passes 0 to UnCheckOtherPIPPBPStyle.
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
                        // Values with no case here, such as a non-ProArt reading of 0x20 on a page
                        // already judged unsupported, fall back to style 1.
                        PIPPBPStyle1.IsChecked = true;
                        break;
                }


            };
            // Dispatcher.Invoke is synchronous, so the PIPPBPCB.IsChecked test below already sees
            // this update.
            this.Dispatcher.Invoke(updateUI);



            //Determine whether to enable or disable based on the maximum value of switching the display mode instead
            if (DeviceStatus.Series == ProductLine.ProArt)
            {
                // ProArt support comes from the cached DisplayVariables flags; other series derive
                // styles 6 and 7 from the max reading.
                GetProArtPBPx3Support(out isStyle6Supported, out isStyle7Supported);
                isStyle8Supported = GetProArtPBPx4Support();
                SetPBPStyle8SupportStatus(isStyle8Supported);
            }
            else
            {
                maxSupportMode = max;
                ComputeStyle67SupportFromMax(maxSupportMode, out isStyle6Supported, out isStyle7Supported);
            }

            SetPBPStyle67SupportStatus(isStyle6Supported, isStyle7Supported);

            // Off path: styles and switch are disabled, the config buttons are hidden, and
            // PIPPBPBTN1 is hidden too.
            if (PIPPBPCB.IsChecked == false)
            {
                SetPIPPBPStyleStatus(false);
                SetAllPIPPBPConfigBTNHide();
                SetPIPPBPSwitchStatus(false);
                PIPPBPBTN1.Visibility = Visibility.Hidden;
                    return;
            }

            //Set ON 
            SetPIPPBPStyleStatus(true);
            SetAllPIPPBPConfigBTNHide();
            // current is the UI style after VcpModeToStyle here, not the raw VCP value.
            DisableOtherPIPPBP(current);
            SetPIPPBPSwitchStatus(true);
            // Applied again after SetPIPPBPStyleStatus(true), so the 6/7 and 8 support flags are
            // the last values written to those buttons' IsEnabled.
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
        /// Converts a UI style to the value sent to the monitor. On ProArt, styles 6, 7 and 8 map
        /// to 0x09, 0x0A and 0x08; every other style, and every style on other series, passes
        /// through unchanged. VcpModeToStyle reverses this for styles 0 to 8.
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
        /// On ProArt a raw 0x09 reads back as style 6. A raw 0x06 or 0x07 passes through unchanged;
        /// LoadPIPPBP has already reset such values to 0 through IsProArtPxPModeValid.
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

        /// <summary>
        /// Accepts 0x00 to 0x05 and the three ProArt values 0x08, 0x09 and 0x0A; 0x06, 0x07 and
        /// anything above 0x0A are rejected.
        /// </summary>
        private bool IsProArtPxPModeValid(uint vcpMode)
        {
            return vcpMode <= 0x05 ||
                   vcpMode == ProArtPBPx3Left1Right2 ||
                   vcpMode == ProArtPBPx3Left2Right1 ||
                   vcpMode == ProArtPBPx4;
        }

        /// <summary>
        /// Reads cached capability flags and logs them; no monitor query happens here.
        /// </summary>
        private void GetProArtPBPx3Support(out bool isStyle6Supported, out bool isStyle7Supported)
        {
            isStyle6Supported = DisplayVariables.IsSupportProArtPBPx3Left1Right2;
            isStyle7Supported = DisplayVariables.IsSupportProArtPBPx3Left2Right1;

            Serilog.Log.Information($"[DisplayWidgetCenter::GetProArtPBPx3Support] Style6(0x09): {isStyle6Supported} Style7(0x0A): {isStyle7Supported}");
        }

        /// <summary>
        /// Example: max 0x06 enables style 6 only and 0x05 enables neither; any other value,
        /// including 0x03 or 0x64, enables both.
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
        /// Sets IsEnabled only; the images are changed separately by SetPBPStyle67ImageStyleStatus.
        /// The update runs on the UI thread, and the caller blocks until it has run, so
        /// worker-thread callers see it applied on return.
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

        /// <summary>
        /// Runs both image setters on the UI thread and waits for them to finish.
        /// </summary>
        private void SetPBPStyle67ImageStyleStatus(bool isStyle6Supported, bool isStyle7Supported)
        {
            Action updateUI = () =>
            {
                SetPBPStyle6ImageSource(isStyle6Supported);
                SetPBPStyle7ImageSource(isStyle7Supported);
            };

            this.Dispatcher.Invoke(updateUI);
        }

        /// <summary>
        /// Returns the cached flag after logging it; no monitor read happens here.
        /// </summary>
        private bool GetProArtPBPx4Support()
        {
            bool isSupported = DisplayVariables.IsSupportProArtPBPx4;
            Serilog.Log.Information($"[DisplayWidgetCenter::GetProArtPBPx4Support] Style8(0x08): {isSupported}");
            return isSupported;
        }

        /// <summary>
        /// Sets IsEnabled for style 8 only, synchronously on the UI thread.
        /// </summary>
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

        /// <summary>
        /// Shows the KVM section and sets it from the monitor's KVM mode. ProArt is handed to
        /// LoadProArtKVMInputSources and returns before any of the checks below, including
        /// CheckCodeGroupStatus. Stand monitors get the gaming controls, a mode read and the
        /// capability overrides.
        /// </summary>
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

            if (DeviceStatus.Series == ProductLine.ProArt)
            {
                LoadProArtKVMInputSources();
                return;
            }

            ShowGamingKVMControls();

            // Only the combination of automatic KVM without smart KVM leaves the checkbox
            // disabled; every other combination enables it.
            if (!DisplayVariables.IsSupportSmartKVM && DisplayVariables.IsSupportAutoKVM)
            {
                KVMCB.IsEnabled = false;
            }
            else
            {
                KVMCB.IsEnabled = true;
            }

            // The return value is ignored; only the current and max values drive the decisions
            // below.
            vcpAPI.GetKVMMode(hMonitor, ref current, ref max);
            Serilog.Log.Information($"[DisplayWidgetCenter::LoadKVM] current: {current} max: {max}");
            //no support page
            if (current == 0xfe ||
                (max == 0x00 || max == 0x64 || max == 0xfe || max == 0xff))
            {
                // Hiding KVM selects the MultiFrame tab, the same fallback LoadPIPPBP uses.
                KVM.Visibility = Visibility.Hidden;

                //To Multiframe layout
                MultiFrame.IsChecked = true;
            }

            // 0x01 turns KVM on, 0x02 and 0x03 turn it off, and 0xfe turns it off and disables it;
            // 0x00 and unlisted values keep the stored state. Example: a reading of 0x03 unchecks
            // the box while its panel stays visible.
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


            // Runs after the switch, so a device without KVM support ends up unchecked and
            // disabled whatever the mode reading said.
            if (DisplayVariables.IsSupportKVM == false)
            {
                KVMCB.IsChecked = false;
                KVMCB.IsEnabled = false;
            }

            // Reached only on the non-ProArt path.
            CheckCodeGroupStatus();
        }
        #endregion


        // Used by the KVM input source lists in MultiScreen.LanguageAndKvm.cs.
        /// <summary>
        /// Maps a monitor input code to the name shown in the combo box. There is no entry for
        /// 0x19, so looking up 0x19 or any other unlisted code with the indexer throws
        /// KeyNotFoundException, while TryGetValue returns false. Keys must stay distinct: a
        /// repeated key in this initializer throws during type initialization, and the whole page
        /// type then fails to load. The field is static and readonly, but the dictionary itself can
        /// still be changed, and any change is seen by every instance.
        /// </summary>
        private static readonly Dictionary<uint, string> InputSourceNames = new Dictionary<uint, string>
        {
            { 0x01, "VGA 1" },
            { 0x02, "VGA 2" },
            { 0x03, "DVI 1" },
            { 0x04, "DVI 2" },
            { 0x05, "Composite 1" },
            { 0x06, "Composite 2" },
            { 0x07, "S-video 1" },
            { 0x08, "S-video 2" },
            { 0x09, "Tuner 1" },
            { 0x0A, "Tuner 2" },
            { 0x0B, "Tuner 3" },
            { 0x0C, "Component 1" },
            { 0x0D, "Component 2" },
            { 0x0E, "Component 3" },
            { 0x0F, "DisplayPort 1" },
            { 0x10, "DisplayPort 2" },
            { 0x11, "HDMI 1" },
            { 0x12, "HDMI 2" },
            { 0x13, "HDMI 3" },
            { 0x14, "HDMI 4" },
            { 0x15, "Thunderbolt 1" },
            { 0x16, "Thunderbolt 2" },
            { 0x17, "Thunderbolt 3" },
            { 0x18, "Thunderbolt 4" },
            { 0x1A, "USB Type-C 1" },
            { 0x1B, "USB Type-C 2" },
            { 0x1C, "USB Type-C 3" },
            { 0x1D, "USB Type-C 4" },
            { 0x1E, "SDI 1" },
            { 0x1F, "SDI 2" },
        };

        #region MainViewModel
        /// <summary>
        /// Bindable holder for 25 image slots. Each setter stores the value and raises
        /// PropertyChanged with its own name even when the new value equals the old one, so bound
        /// images refresh on every assignment.
        /// </summary>
        public class MainViewModel : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// propertyName defaults to the calling member through CallerMemberName, but every
            /// setter here passes nameof explicitly. With no subscribers, the null-conditional call
            /// does nothing.
            /// </summary>
            protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            private System.Windows.Media.ImageSource _imageSource1;
            /// <summary>
            /// ImageSource1 to ImageSource25 all follow this pattern. A new slot needs both the
            /// backing field and the matching named notification, or bindings will not see
            /// assignments to it.
            /// </summary>
            public System.Windows.Media.ImageSource ImageSource1
            {
                get { return _imageSource1; }
                set
                {
                    _imageSource1 = value;
                    OnPropertyChanged(nameof(ImageSource1));
                }
            }

            private System.Windows.Media.ImageSource _imageSource2;
            public System.Windows.Media.ImageSource ImageSource2
            {
                get { return _imageSource2; }
                set
                {
                    _imageSource2 = value;
                    OnPropertyChanged(nameof(ImageSource2));
                }
            }

            private System.Windows.Media.ImageSource _imageSource3;
            public System.Windows.Media.ImageSource ImageSource3
            {
                get { return _imageSource3; }
                set
                {
                    _imageSource3 = value;
                    OnPropertyChanged(nameof(ImageSource3));
                }
            }

            private System.Windows.Media.ImageSource _imageSource4;
            public System.Windows.Media.ImageSource ImageSource4
            {
                get { return _imageSource4; }
                set
                {
                    _imageSource4 = value;
                    OnPropertyChanged(nameof(ImageSource4));
                }
            }

            private System.Windows.Media.ImageSource _imageSource5;
            public System.Windows.Media.ImageSource ImageSource5
            {
                get { return _imageSource5; }
                set
                {
                    _imageSource5 = value;
                    OnPropertyChanged(nameof(ImageSource5));
                }
            }

            private System.Windows.Media.ImageSource _imageSource6;
            public System.Windows.Media.ImageSource ImageSource6
            {
                get { return _imageSource6; }
                set
                {
                    _imageSource6 = value;
                    OnPropertyChanged(nameof(ImageSource6));
                }
            }

            private System.Windows.Media.ImageSource _imageSource7;
            public System.Windows.Media.ImageSource ImageSource7
            {
                get { return _imageSource7; }
                set
                {
                    _imageSource7 = value;
                    OnPropertyChanged(nameof(ImageSource7));
                }
            }

            private System.Windows.Media.ImageSource _imageSource8;
            public System.Windows.Media.ImageSource ImageSource8
            {
                get { return _imageSource8; }
                set
                {
                    _imageSource8 = value;
                    OnPropertyChanged(nameof(ImageSource8));
                }
            }

            private System.Windows.Media.ImageSource _imageSource9;
            public System.Windows.Media.ImageSource ImageSource9
            {
                get { return _imageSource9; }
                set
                {
                    _imageSource9 = value;
                    OnPropertyChanged(nameof(ImageSource9));
                }
            }

            private System.Windows.Media.ImageSource _imageSource10;
            public System.Windows.Media.ImageSource ImageSource10
            {
                get { return _imageSource10; }
                set
                {
                    _imageSource10 = value;
                    OnPropertyChanged(nameof(ImageSource10));
                }
            }
            private System.Windows.Media.ImageSource _imageSource11;
            public System.Windows.Media.ImageSource ImageSource11
            {
                get { return _imageSource11; }
                set
                {
                    _imageSource11 = value;
                    OnPropertyChanged(nameof(ImageSource11));
                }
            }

            private System.Windows.Media.ImageSource _imageSource12;
            public System.Windows.Media.ImageSource ImageSource12
            {
                get { return _imageSource12; }
                set
                {
                    _imageSource12 = value;
                    OnPropertyChanged(nameof(ImageSource12));
                }
            }

            private System.Windows.Media.ImageSource _imageSource13;
            public System.Windows.Media.ImageSource ImageSource13
            {
                get { return _imageSource13; }
                set
                {
                    _imageSource13 = value;
                    OnPropertyChanged(nameof(ImageSource13));
                }
            }

            private System.Windows.Media.ImageSource _imageSource14;
            public System.Windows.Media.ImageSource ImageSource14
            {
                get { return _imageSource14; }
                set
                {
                    _imageSource14 = value;
                    OnPropertyChanged(nameof(ImageSource14));
                }
            }

            private System.Windows.Media.ImageSource _imageSource15;
            public System.Windows.Media.ImageSource ImageSource15
            {
                get { return _imageSource15; }
                set
                {
                    _imageSource15 = value;
                    OnPropertyChanged(nameof(ImageSource15));
                }
            }

            private System.Windows.Media.ImageSource _imageSource16;
            public System.Windows.Media.ImageSource ImageSource16
            {
                get { return _imageSource16; }
                set
                {
                    _imageSource16 = value;
                    OnPropertyChanged(nameof(ImageSource16));
                }
            }

            private System.Windows.Media.ImageSource _imageSource17;
            public System.Windows.Media.ImageSource ImageSource17
            {
                get { return _imageSource17; }
                set
                {
                    _imageSource17 = value;
                    OnPropertyChanged(nameof(ImageSource17));
                }
            }

            private System.Windows.Media.ImageSource _imageSource18;
            public System.Windows.Media.ImageSource ImageSource18
            {
                get { return _imageSource18; }
                set
                {
                    _imageSource18 = value;
                    OnPropertyChanged(nameof(ImageSource18));
                }
            }

            private System.Windows.Media.ImageSource _imageSource19;
            public System.Windows.Media.ImageSource ImageSource19
            {
                get { return _imageSource19; }
                set
                {
                    _imageSource19 = value;
                    OnPropertyChanged(nameof(ImageSource19));
                }
            }

            private System.Windows.Media.ImageSource _imageSource20;
            public System.Windows.Media.ImageSource ImageSource20
            {
                get { return _imageSource20; }
                set
                {
                    _imageSource20 = value;
                    OnPropertyChanged(nameof(ImageSource20));
                }
            }

            private System.Windows.Media.ImageSource _imageSource21;
            public System.Windows.Media.ImageSource ImageSource21
            {
                get { return _imageSource21; }
                set
                {
                    _imageSource21 = value;
                    OnPropertyChanged(nameof(ImageSource21));
                }
            }

            private System.Windows.Media.ImageSource _imageSource22;
            public System.Windows.Media.ImageSource ImageSource22
            {
                get { return _imageSource22; }
                set
                {
                    _imageSource22 = value;
                    OnPropertyChanged(nameof(ImageSource22));
                }
            }

            private System.Windows.Media.ImageSource _imageSource23;
            public System.Windows.Media.ImageSource ImageSource23
            {
                get { return _imageSource23; }
                set
                {
                    _imageSource23 = value;
                    OnPropertyChanged(nameof(ImageSource23));
                }
            }

            private System.Windows.Media.ImageSource _imageSource24;
            public System.Windows.Media.ImageSource ImageSource24
            {
                get { return _imageSource24; }
                set
                {
                    _imageSource24 = value;
                    OnPropertyChanged(nameof(ImageSource24));
                }
            }

            private System.Windows.Media.ImageSource _imageSource25;
            public System.Windows.Media.ImageSource ImageSource25
            {
                get { return _imageSource25; }
                set
                {
                    _imageSource25 = value;
                    OnPropertyChanged(nameof(ImageSource25));
                }
            }
        }
        #endregion
        #endregion
    }
}
