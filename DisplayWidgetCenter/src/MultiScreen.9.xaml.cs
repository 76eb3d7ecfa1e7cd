/*
 * Runs the multi-screen settings page, which has three panels (multi-frame, PIP/PBP and KVM), each
 * with an on/off switch and style buttons. Hovering over the seven PIP/PBP style buttons swaps
 * themed icons through MainViewModel image properties. PIPPBPNumber remembers the last hovered
 * button, so the leave path knows which icon to put back. The switches enable or disable their
 * style buttons and either open or close a MultiFrameWindow, or send PIP/PBP and KVM mode values
 * to the monitor through vcpAPI with hMonitor. Applying multi-frame styles packs the checked style
 * numbers into MultiFrameValue and normalizes them, then pushes them to the open window, records
 * usage events and saves them to the user config.
 */
using DisplayWidgetCenter.Dialog.SystemCheck;
using System;
using System.Diagnostics;
using System.Security.Principal;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Forms = System.Windows.Forms;
using Serilog;
using AppUsages;
using Windows.Devices.Display;
using BrightessColorAPI;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// MultiScreen.xaml 的互動邏輯
    /// </summary>

    public partial class MultiScreen : BasePage
    {
        /// <summary>
        /// With isEnter true, finds the first of PIPPBPStyle1 to PIPPBPStyle7 under the mouse,
        /// stores its number (1 to 7) in PIPPBPNumber and sets the matching image, ImageSource14
        /// for style 1 through ImageSource20 for style 7, to the hover icon for the current theme.
        /// With isEnter false, only PIPPBPNumber decides which image to set back, so the last
        /// hovered button is restored without checking the mouse position. A theme other than ROG,
        /// Standard or ProArt changes no image.
        /// </summary>
        private void CheckPIPPBPBTNEnter(bool isEnter)
        {
            if (isEnter)
            {
                // The checks run in order and stop at the first match, so at most one image
                // changes per call; if no button reports IsMouseOver, PIPPBPNumber keeps its
                // earlier value.
                if (this.PIPPBPStyle1.IsMouseOver)
                {
                    // Recorded so the leave branch restores this same button; style n always pairs
                    // with ImageSource(13 + n).
                    PIPPBPNumber = 1;
                    // Under ROG the file set here is the same one the leave branch sets, so hover
                    // and leave look alike; only Standard and ProArt switch from an _s file on
                    // enter to an _n file on leave.
                    if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                    {
                        ((MainViewModel)DataContext).ImageSource14 = (ImageSource)new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_02_n@3x.png", UriKind.Relative));
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                    {
                        ((MainViewModel)DataContext).ImageSource14 = (ImageSource)new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_mode_style_icon_pip_02_s@3x.png", UriKind.Relative));
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                    {
                        ((MainViewModel)DataContext).ImageSource14 = (ImageSource)new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_mode_style_icon_pip_02_s@3x.png", UriKind.Relative));
                    }
                }
                else if (this.PIPPBPStyle2.IsMouseOver)
                {
                    // Same pattern for style 2, using ImageSource15.
                    PIPPBPNumber = 2;
                    if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                    {
                        ((MainViewModel)DataContext).ImageSource15 = (ImageSource)new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_01_n@3x.png", UriKind.Relative));
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                    {
                        ((MainViewModel)DataContext).ImageSource15 = (ImageSource)new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_mode_style_icon_pip_01_s@3x.png", UriKind.Relative));
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                    {
                        ((MainViewModel)DataContext).ImageSource15 = (ImageSource)new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_mode_style_icon_pip_01_s@3x.png", UriKind.Relative));
                    }
                }
                else if (this.PIPPBPStyle3.IsMouseOver)
                {
                    PIPPBPNumber = 3;
                    if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                    {
                        ((MainViewModel)DataContext).ImageSource16 = (ImageSource)new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_03_n@3x.png", UriKind.Relative));
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                    {
                        ((MainViewModel)DataContext).ImageSource16 = (ImageSource)new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_mode_style_icon_pip_03_s@3x.png", UriKind.Relative));
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                    {
                        ((MainViewModel)DataContext).ImageSource16 = (ImageSource)new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_mode_style_icon_pip_03_s@3x.png", UriKind.Relative));
                    }
                }
                else if (this.PIPPBPStyle4.IsMouseOver)
                {
                    PIPPBPNumber = 4;
                    if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                    {
                        ((MainViewModel)DataContext).ImageSource17 = (ImageSource)new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_04_n@3x.png", UriKind.Relative));
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                    {
                        ((MainViewModel)DataContext).ImageSource17 = (ImageSource)new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_mode_style_icon_pip_04_s@3x.png", UriKind.Relative));
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                    {
                        ((MainViewModel)DataContext).ImageSource17 = (ImageSource)new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_mode_style_icon_pip_04_s@3x.png", UriKind.Relative));
                    }
                }
                else if (this.PIPPBPStyle5.IsMouseOver)
                {
                    // Styles 5 to 7 switch to the pbp icon files and write ImageSource18 to
                    // ImageSource20.
                    PIPPBPNumber = 5;
                    if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                    {
                        ((MainViewModel)DataContext).ImageSource18 = (ImageSource)new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pbp_01_n@3x.png", UriKind.Relative));
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                    {
                        ((MainViewModel)DataContext).ImageSource18 = (ImageSource)new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_mode_style_icon_pbp_01_s@3x.png", UriKind.Relative));
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                    {
                        ((MainViewModel)DataContext).ImageSource18 = (ImageSource)new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_mode_style_icon_pbp_01_s@3x.png", UriKind.Relative));
                    }
                }
                else if (this.PIPPBPStyle6.IsMouseOver)
                {
                    PIPPBPNumber = 6;
                    if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                    {
                        ((MainViewModel)DataContext).ImageSource19 = (ImageSource)new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pbp_02_n@3x.png", UriKind.Relative));
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                    {
                        ((MainViewModel)DataContext).ImageSource19 = (ImageSource)new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_mode_style_icon_pbp_02_s@3x.png", UriKind.Relative));
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                    {
                        ((MainViewModel)DataContext).ImageSource19 = (ImageSource)new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_mode_style_icon_pbp_02_s@3x.png", UriKind.Relative));
                    }
                }
                else if (this.PIPPBPStyle7.IsMouseOver)
                {
                    PIPPBPNumber = 7;
                    if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                    {
                        ((MainViewModel)DataContext).ImageSource20 = (ImageSource)new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pbp_03_n@3x.png", UriKind.Relative));
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                    {
                        ((MainViewModel)DataContext).ImageSource20 = (ImageSource)new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_mode_style_icon_pbp_03_s@3x.png", UriKind.Relative));
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                    {
                        ((MainViewModel)DataContext).ImageSource20 = (ImageSource)new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_mode_style_icon_pbp_03_s@3x.png", UriKind.Relative));
                    }
                }
            }
            else
            {
                // Leave branch: a PIPPBPNumber outside 1 to 7 matches no case, so nothing is
                // restored.
                switch (PIPPBPNumber)
                {
                    case 1:
                        // Standard and ProArt restore the normal-state quadrant icon for this slot
                        // in place of the _s hover file set on enter.
                        if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                        {
                            ((MainViewModel)DataContext).ImageSource14 = (ImageSource)new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_02_n@3x.png", UriKind.Relative));
                        }
                        else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                        {
                            ((MainViewModel)DataContext).ImageSource14 = (ImageSource)new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_mode_style_icon_pip_quadrant_2_n@3x.png", UriKind.Relative));
                        }
                        else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                        {
                            ((MainViewModel)DataContext).ImageSource14 = (ImageSource)new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_mode_style_icon_pip_quadrant_2_n@3x.png", UriKind.Relative));
                        }
                        break;
                    case 2:
                        if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                        {
                            ((MainViewModel)DataContext).ImageSource15 = (ImageSource)new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_01_n@3x.png", UriKind.Relative));
                        }
                        else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                        {
                            ((MainViewModel)DataContext).ImageSource15 = (ImageSource)new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_mode_style_icon_pip_quadrant_1_n@3x.png", UriKind.Relative));
                        }
                        else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                        {
                            ((MainViewModel)DataContext).ImageSource15 = (ImageSource)new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_mode_style_icon_pip_quadrant_1_n@3x.png", UriKind.Relative));
                        }
                        break;
                    case 3:
                        if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                        {
                            ((MainViewModel)DataContext).ImageSource16 = (ImageSource)new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_03_n@3x.png", UriKind.Relative));
                        }
                        else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                        {
                            ((MainViewModel)DataContext).ImageSource16 = (ImageSource)new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_mode_style_icon_pip_quadrant_3_n@3x.png", UriKind.Relative));
                        }
                        else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                        {
                            ((MainViewModel)DataContext).ImageSource16 = (ImageSource)new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_mode_style_icon_pip_quadrant_3_n@3x.png", UriKind.Relative));
                        }
                        break;

                    case 4:
                        if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                        {
                            ((MainViewModel)DataContext).ImageSource17 = (ImageSource)new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_04_n@3x.png", UriKind.Relative));
                        }
                        else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                        {
                            ((MainViewModel)DataContext).ImageSource17 = (ImageSource)new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_mode_style_icon_pip_quadrant_4_n@3x.png", UriKind.Relative));
                        }
                        else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                        {
                            ((MainViewModel)DataContext).ImageSource17 = (ImageSource)new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_mode_style_icon_pip_quadrant_4_n@3x.png", UriKind.Relative));
                        }
                        break;
                    // Cases 5 to 7 restore the pbp icons on ImageSource18 to ImageSource20,
                    // mirroring the enter branch.
                    case 5:
                        if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                        {
                            ((MainViewModel)DataContext).ImageSource18 = (ImageSource)new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pbp_01_n@3x.png", UriKind.Relative));
                        }
                        else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                        {
                            ((MainViewModel)DataContext).ImageSource18 = (ImageSource)new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_mode_style_icon_pbp_1_n@3x.png", UriKind.Relative));
                        }
                        else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                        {
                            ((MainViewModel)DataContext).ImageSource18 = (ImageSource)new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_mode_style_icon_pbp_1_n@3x.png", UriKind.Relative));
                        }
                        break;
                    case 6:
                        if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                        {
                            ((MainViewModel)DataContext).ImageSource19 = (ImageSource)new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pbp_02_n@3x.png", UriKind.Relative));
                        }
                        else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                        {
                            ((MainViewModel)DataContext).ImageSource19 = (ImageSource)new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_mode_style_icon_pbp_2_n@3x.png", UriKind.Relative));
                        }
                        else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                        {
                            ((MainViewModel)DataContext).ImageSource19 = (ImageSource)new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_mode_style_icon_pbp_2_n@3x.png", UriKind.Relative));
                        }
                        break;
                    case 7:
                        if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                        {
                            ((MainViewModel)DataContext).ImageSource20 = (ImageSource)new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pbp_03_n@3x.png", UriKind.Relative));
                        }
                        else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                        {
                            ((MainViewModel)DataContext).ImageSource20 = (ImageSource)new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_mode_style_icon_pbp_02_n@3x.png", UriKind.Relative));
                        }
                        else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                        {
                            ((MainViewModel)DataContext).ImageSource20 = (ImageSource)new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_mode_style_icon_pbp_02_n@3x.png", UriKind.Relative));
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Each enter re-scans all seven buttons through IsMouseOver; the sender is not used to
        /// decide which button was entered.
        /// </summary>
        private void PIPPBP_Enter(object sender, MouseEventArgs e)
        {
            CheckPIPPBPBTNEnter(true);
        }

        /// <summary>
        /// The last hovered icon is restored first, then CheckPIPPBPBTNSelect runs, so anything
        /// that call writes to the same image properties is applied after the restore and not
        /// undone by it.
        /// </summary>
        private void PIPPBP_Leave(object sender, MouseEventArgs e)
        {
            CheckPIPPBPBTNEnter(false);
            CheckPIPPBPBTNSelect();
        }

        /// <summary>
        /// These three handlers act as a tab switch: each enables and shows exactly one of
        /// MultiFrameGrid, PIPPBPGrid and KVMGrid with its label and apply button, and hides the
        /// rest. A control added to one panel has to be shown or hidden in all three handlers to
        /// stay consistent.
        /// </summary>
        private void MultiFrame_Checked(object sender, RoutedEventArgs e)
        {
            this.MultiFrameGrid.IsEnabled = true;
            this.PIPPBPGrid.IsEnabled = false;
            this.KVMGrid.IsEnabled = false;
            this.MultiFrameGrid.Visibility = Visibility.Visible;
            this.PIPPBPGrid.Visibility = Visibility.Hidden;
            this.KVMGrid.Visibility = Visibility.Hidden;
            this.LabelMultiFrame.Visibility = Visibility.Visible;
            this.LabelPIPPBP.Visibility = Visibility.Hidden;
            this.LabelKVM.Visibility = Visibility.Hidden;
            // KVM has no counterpart to MultiFrameCB and PIPPBPCB, so KVM_Checked only hides these
            // two.
            this.MultiFrameCB.Visibility = Visibility.Visible;
            this.PIPPBPCB.Visibility = Visibility.Hidden;
            this.MultiFrameApplyBtn.Visibility = Visibility.Visible;
            this.PIPPBPApplyBtn.Visibility = Visibility.Hidden;
            this.KVMApplyBtn.Visibility = Visibility.Hidden;
            // This message label is shown only in multi-frame mode; the other two handlers hide
            // it.
            this.LabelMultiFrameMessage1.Visibility = Visibility.Visible;
        }

        private void PIPPBP_Checked(object sender, RoutedEventArgs e)
        {
            this.MultiFrameGrid.IsEnabled = false;
            this.PIPPBPGrid.IsEnabled = true;
            this.KVMGrid.IsEnabled = false;
            this.MultiFrameGrid.Visibility = Visibility.Hidden;
            this.PIPPBPGrid.Visibility = Visibility.Visible;
            this.KVMGrid.Visibility = Visibility.Hidden;
            this.LabelMultiFrame.Visibility = Visibility.Hidden;
            this.LabelPIPPBP.Visibility = Visibility.Visible;
            this.LabelKVM.Visibility = Visibility.Hidden;
            this.MultiFrameCB.Visibility = Visibility.Hidden;
            this.PIPPBPCB.Visibility = Visibility.Visible;
            this.MultiFrameApplyBtn.Visibility = Visibility.Hidden;
            this.PIPPBPApplyBtn.Visibility = Visibility.Visible;
            this.KVMApplyBtn.Visibility = Visibility.Hidden;
            this.LabelMultiFrameMessage1.Visibility = Visibility.Hidden;
        }

        private void KVM_Checked(object sender, RoutedEventArgs e)
        {
            this.MultiFrameGrid.IsEnabled = false;
            this.PIPPBPGrid.IsEnabled = false;
            this.KVMGrid.IsEnabled = true;
            this.MultiFrameGrid.Visibility = Visibility.Hidden;
            this.PIPPBPGrid.Visibility = Visibility.Hidden;
            this.KVMGrid.Visibility = Visibility.Visible;
            this.LabelMultiFrame.Visibility = Visibility.Hidden;
            this.LabelPIPPBP.Visibility = Visibility.Hidden;
            this.LabelKVM.Visibility = Visibility.Visible;
            this.MultiFrameCB.Visibility = Visibility.Hidden;
            this.PIPPBPCB.Visibility = Visibility.Hidden;
            this.MultiFrameApplyBtn.Visibility = Visibility.Hidden;
            this.PIPPBPApplyBtn.Visibility = Visibility.Hidden;
            this.KVMApplyBtn.Visibility = Visibility.Visible;
            this.LabelMultiFrameMessage1.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Enables or disables all thirteen multi-frame style buttons together;
        /// MultiFrameApply_Click reads IsChecked from these same thirteen.
        /// </summary>
        private void SetMultiFrameStyleStatus(bool isEnable)
        {
            MultiFrameStyle1.IsEnabled = isEnable;
            MultiFrameStyle2.IsEnabled = isEnable;
            MultiFrameStyle3.IsEnabled = isEnable;
            MultiFrameStyle4.IsEnabled = isEnable;
            MultiFrameStyle5.IsEnabled = isEnable;
            MultiFrameStyle6.IsEnabled = isEnable;
            MultiFrameStyle7.IsEnabled = isEnable;
            MultiFrameStyle8.IsEnabled = isEnable;
            MultiFrameStyle9.IsEnabled = isEnable;
            MultiFrameStyle10.IsEnabled = isEnable;
            MultiFrameStyle11.IsEnabled = isEnable;
            MultiFrameStyle12.IsEnabled = isEnable;
            MultiFrameStyle13.IsEnabled = isEnable;
        }

        /// <summary>
        /// Turning the switch on sets UserVariables.UIsEnableMFrame and builds a new
        /// MultiFrameWindow, replacing whatever multiFrameWindows held. MultiFrameApply_Click and
        /// MultiFrameFunc_Unchecked both use that field, so they expect this handler to have run
        /// first.
        /// </summary>
        private void MultiFrameFunc_Checked(object sender, RoutedEventArgs e)
        {
            UserVariables.UIsEnableMFrame = true;
            SetMultiFrameStyleStatus(true);
            SetMultiFrameSwitchStatus(true);
            // The window is given this page, the screen count and the MultiFrameValue array object
            // itself, not a copy.
            multiFrameWindows = new MultiFrameWindow(this, DisplayVariables.AllScreensCnt, MultiFrameValue);
            multiFrameWindows.Show();
            Log.Information("[DisplayWidgetCenter::MultiFrame_Checked] MultiFrame ON !");
        }

        /// <summary>
        /// Mirrors the Checked handler: clears the flag, disables the style buttons and switch,
        /// then closes the window.
        /// </summary>
        private void MultiFrameFunc_Unchecked(object sender, RoutedEventArgs e)
        {
            UserVariables.UIsEnableMFrame = false;
            SetMultiFrameStyleStatus(false);
            SetMultiFrameSwitchStatus(false);
            // The field still refers to the closed window until the next Checked call creates a
            // new one.
            multiFrameWindows.Close();
            Log.Information("[DisplayWidgetCenter::MultiFrame_Checked] MultiFrame OFF !");
        }

        /// <summary>
        /// Enables or disables the seven PIP/PBP style buttons, the same seven that
        /// CheckPIPPBPBTNEnter scans.
        /// </summary>
        private void SetPIPPBPStyleStatus(bool isEnable)
        {
            PIPPBPStyle1.IsEnabled = isEnable;
            PIPPBPStyle2.IsEnabled = isEnable;
            PIPPBPStyle3.IsEnabled = isEnable;
            PIPPBPStyle4.IsEnabled = isEnable;
            PIPPBPStyle5.IsEnabled = isEnable;
            PIPPBPStyle6.IsEnabled = isEnable;
            PIPPBPStyle7.IsEnabled = isEnable;
        }
        /// <summary>
        /// Turning PIP/PBP on only enables the buttons and reapplies the selection state; unlike
        /// the off path, it sends no mode value to the monitor.
        /// </summary>
        private void PIPPBPFunc_Checked(object sender, RoutedEventArgs e)
        {
            SetPIPPBPStyleStatus(true);
            SetPIPPBPSwitchStatus(true);
            CheckPIPPBPBTNSelect();
            Log.Information("[DisplayWidgetCenter::PIPPBPFunc_Checked] PIPPBP ON !");
        }

        private void PIPPBPFunc_Unchecked(object sender, RoutedEventArgs e)
        {
            SetPIPPBPStyleStatus(false);
            // The style button and the per-style config buttons are hidden while the feature is
            // off.
            this.PIPPBPBTN1.Visibility = Visibility.Hidden;
            SetAllPIPPBPConfigBTNHide();
            SetPIPPBPSwitchStatus(false);
            // Sends mode value 0 to the monitor behind hMonitor through vcpAPI whenever the switch
            // goes off.
            this.vcpAPI.SetPIPPBPMode(this.hMonitor, 0U);
            Log.Information("[DisplayWidgetCenter::PIPPBPFunc_Checked] PIPPBP OFF !");
        }

        /// <summary>
        /// Switching SmartKVM on shows SmartKVMGrid in place of SetKVMGrid, sends KVM mode 1 and
        /// stops the keyboard hook. The Unchecked handler mirrors each step with mode 2 and Start,
        /// so the hook runs only while SmartKVM is off.
        /// </summary>
        private void KVMFunc_Checked(object sender, RoutedEventArgs e)
        {
            // Dispatcher.Invoke runs the delegate synchronously, so the grid swap is finished
            // before the monitor command is sent.
            this.Dispatcher.Invoke((Action)(() =>
            {
                this.SmartKVMGrid.Visibility = Visibility.Visible;
                this.SetKVMGrid.Visibility = Visibility.Hidden;
            }));
            this.vcpAPI.SetKVMMode(this.hMonitor, 1U);
            this.keyBoardHook.Stop();
            Log.Information("[DisplayWidgetCenter::KVMFunc_Checked] Enable SmartKVM !");
        }

        private void KVMFunc_Unchecked(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.Invoke((Action)(() =>
            {
                this.SmartKVMGrid.Visibility = Visibility.Hidden;
                this.SetKVMGrid.Visibility = Visibility.Visible;
            }));
            this.vcpAPI.SetKVMMode(this.hMonitor, 2U);
            // Stop and Start on keyBoardHook are paired across these two handlers; any other path
            // that changes KVM mode needs the same pairing to keep the hook state matching the
            // switch.
            this.keyBoardHook.Start();
            Log.Information("[DisplayWidgetCenter::KVMFunc_Checked] Disable SmartKVM !");
        }

        /// <summary>
        /// Opens a help page address with the system's default handler.
        /// </summary>
        private void SmartKVM_Click(object sender, RoutedEventArgs e)
        {
            ProcessStartInfo sInfo;
            try
            {
                string url = "https://support.example/FAQ/1050431";

                // UseShellExecute must be true for the address to go to the shell; .NET Core
                // defaults it to false, and then Process.Start would try to run the address as an
                // executable file.
                sInfo = new ProcessStartInfo
                {
                    FileName = url,
                    UseShellExecute = true
                };
                // Any failure to launch is swallowed by the empty catch below, so the click then
                // does nothing visible.
                Process.Start(sInfo);
            }
            catch
            { }
        }
        /// <summary>
        /// Builds the three-slot MultiFrameValue from the checked style buttons and normalizes it.
        /// It then applies it to the open MultiFrameWindow, mirrors it into UserVariables, logs
        /// three usage events and saves the config. Each checked style from 1 to 12 writes its
        /// number into the next free slot, in ascending style order. The if/else rules after the
        /// scan rewrite some combinations, as traced at each branch.
        /// </summary>
        private void MultiFrameApply_Click(object sender, RoutedEventArgs e)
        {
            // selectCnt is the index of the next slot to fill.
            int selectCnt = 0;
            // Defaults stay in any slot that no checked style overwrites; with nothing checked the
            // result is 1, 2, 13, and no later rule changes it.
            MultiFrameValue[0] = 1u; //default
            MultiFrameValue[1] = 2u;
            MultiFrameValue[2] = 13u;

            if (MultiFrameStyle1.IsChecked == true)
            {
                MultiFrameValue[selectCnt] = 1u;
                selectCnt += 1;
            }
            if (MultiFrameStyle2.IsChecked == true)
            {
                MultiFrameValue[selectCnt] = 2u;
                selectCnt += 1;
            }
            if (MultiFrameStyle3.IsChecked == true)
            {
                MultiFrameValue[selectCnt] = 3u;
                selectCnt += 1;
            }
            if (MultiFrameStyle4.IsChecked == true)
            {
                MultiFrameValue[selectCnt] = 4u;
                selectCnt += 1;
            }
            if (MultiFrameStyle5.IsChecked == true)
            {
                MultiFrameValue[selectCnt] = 5u;
                selectCnt += 1;
            }
            if (MultiFrameStyle6.IsChecked == true)
            {
                MultiFrameValue[selectCnt] = 6u;
                selectCnt += 1;
            }
            if (MultiFrameStyle7.IsChecked == true)
            {
                MultiFrameValue[selectCnt] = 7u;
                selectCnt += 1;
            }
            if (MultiFrameStyle8.IsChecked == true)
            {
                MultiFrameValue[selectCnt] = 8u;
                selectCnt += 1;
            }
            if (MultiFrameStyle9.IsChecked == true)
            {
                MultiFrameValue[selectCnt] = 9u;
                selectCnt += 1;
            }
            if (MultiFrameStyle10.IsChecked == true)
            {
                MultiFrameValue[selectCnt] = 10u;
                selectCnt += 1;
            }
            if (MultiFrameStyle11.IsChecked == true)
            {
                MultiFrameValue[selectCnt] = 11u;
                selectCnt += 1;
            }
            if (MultiFrameStyle12.IsChecked == true)
            {
                MultiFrameValue[selectCnt] = 12u;
                selectCnt += 1;
            }
            // Style 13 is last and does not advance selectCnt, so 13 lands right after the other
            // checked styles. Example: styles 5 and 13 checked give 5, 13, 13 before
            // normalization.
            if (MultiFrameStyle13.IsChecked == true)
            {
                MultiFrameValue[selectCnt] = 13u;
            }

            // Only style 2 checked gives 2, 2, 13, and only style 13 gives 13, 2, 13; both become
            // 1, 2, 13 by setting slot 0 to 1. Only style 5 gives 5, 2, 13, which matches no rule
            // and is applied as it is.
            if((MultiFrameValue[0] == 2u && MultiFrameValue[1] == 2u) || (MultiFrameValue[0] == 13u && MultiFrameValue[2] == 13u))
            {
                MultiFrameValue[0] = 1u;
            }
            else if((MultiFrameValue[0] == 1u && MultiFrameValue[1] == 13u && MultiFrameValue[2] == 13u) || (MultiFrameValue[0] == 2u && MultiFrameValue[1] == 13u && MultiFrameValue[2] == 13u))
            {
                // Reached for 1, 13, 13 (styles 1 and 13) or 2, 13, 13 (styles 2 and 13); both
                // reset to the defaults 1, 2, 13.
                MultiFrameValue[0] = 1u;
                MultiFrameValue[1] = 2u;
                MultiFrameValue[2] = 13u;
            }
            else if(MultiFrameValue[1] == 13u && MultiFrameValue[2] == 13u)
            {
                // Any other slot 0 followed by 13, 13, such as 5, 13, 13 from styles 5 and 13,
                // becomes 1, 5, 13. The chosen style moves to slot 1, and it must be copied there
                // before slot 0 is overwritten with 1.
                MultiFrameValue[1] = MultiFrameValue[0];
                MultiFrameValue[2] = 13u;
                MultiFrameValue[0] = 1u;
            }

            // Needs the window created by MultiFrameFunc_Checked; it receives the normalized
            // values.
            multiFrameWindows.SetControlFrameUI(MultiFrameValue);
            // The UserVariables copies are set before SaveUserVariablesToUserConfig at the end, so
            // the saved config holds the normalized values.
            UserVariables.UMFrameValue1 = MultiFrameValue[0];
            UserVariables.UMFrameValue2 = MultiFrameValue[1];
            UserVariables.UMFrameValue3 = MultiFrameValue[2];

            // One count event per slot, with the slot value as the label. Thread.Sleep spaces them
            // 50 ms apart and blocks this UI-thread click handler for about 100 ms in all.
            appEvent.SendCountEvent(DateType.Month, "click", "MultiFrameButton", MultiFrameValue[0].ToString(), "", "", 1);
            Thread.Sleep(50);
            appEvent.SendCountEvent(DateType.Month, "click", "MultiFrameButton", MultiFrameValue[1].ToString(), "", "", 1);
            Thread.Sleep(50);
            appEvent.SendCountEvent(DateType.Month, "click", "MultiFrameButton", MultiFrameValue[2].ToString(), "", "", 1);

            // Persisting comes last, once UserVariables holds all three new values.
            userConfigClass.SaveUserVariablesToUserConfig();
        }
    }
}
