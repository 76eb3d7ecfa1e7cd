/*
 * Code-behind for the multi-screen page, covering three tabs: multi-frame, PIP/PBP and KVM. Mouse
 * enter and leave on the seven PIP/PBP style buttons swap theme-specific icons on the
 * MainViewModel held in DataContext. The shared PIPPBPNumber field remembers which button was
 * hovered last, so the leave handler can restore that button's icon. The tab handlers show and
 * enable one grid, label and apply button at a time. The on/off switch handlers do four things:
 * set the UserVariables flags, toggle the style buttons, write monitor modes through vcpAPI on
 * hMonitor, start or stop the keyboard hook, and log and report a monthly count event.
 */
using DisplayIpc;
using DisplayWidget.HotKey;
using Serilog;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Input;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// MultiScreen.xaml 的互動邏輯
    /// </summary>
    public partial class MultiScreen : BasePage
    {
        /// <summary>
        /// Gives the hovered PIP/PBP style button its hover icon (isEnter true), or puts back the
        /// icon of the last hovered button (isEnter false). Style button n maps to
        /// ImageSource(13+n), so style 1 uses ImageSource14 and style 7 uses ImageSource20.
        /// DataContext must be a MainViewModel: the `as` cast gives null otherwise, and the
        /// assignment would then throw.
        /// </summary>
        private void CheckPIPPBPBTNEnter(bool isEnter)
        {
            // On enter, the index is recorded only when one of the seven buttons reports
            // IsMouseOver. Only the first match in order 1 to 7 is used.
            if (isEnter)
            {
                if (PIPPBPStyle1.IsMouseOver)
                {
                    // Stored for the later leave call, which restores ImageSource14 for this
                    // button. The value is never reset, so each later leave with no new enter
                    // restores the same button again.
                    PIPPBPNumber = 1;

                    // The theme picks the image folder. If DeviceTheme is none of ROG, Standard or
                    // ProArt, no image is assigned but PIPPBPNumber is still updated. Style 1 uses
                    // the pip_02 artwork, so the artwork number does not follow the button index.
                    if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                        (this.DataContext as MainViewModel).ImageSource14 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_02_n@3x.png", UriKind.Relative));
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                        (this.DataContext as MainViewModel).ImageSource14 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_mode_style_icon_pip_02_s@3x.png", UriKind.Relative));
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                        (this.DataContext as MainViewModel).ImageSource14 = new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_mode_style_icon_pip_02_s@3x.png", UriKind.Relative));
                }
                else if (PIPPBPStyle2.IsMouseOver)
                {
                    // Style 2 pairs with the pip_01 artwork and ImageSource15. The order is
                    // swapped relative to style 1.
                    PIPPBPNumber = 2;

                    // In the ROG theme the enter and leave paths for this button are the same
                    // file. Only the Standard and ProArt folders get a different hover image.
                    if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                        (this.DataContext as MainViewModel).ImageSource15 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_01_n@3x.png", UriKind.Relative));
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                        (this.DataContext as MainViewModel).ImageSource15 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_mode_style_icon_pip_01_s@3x.png", UriKind.Relative));
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                        (this.DataContext as MainViewModel).ImageSource15 = new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_mode_style_icon_pip_01_s@3x.png", UriKind.Relative));
                }
                else if (PIPPBPStyle3.IsMouseOver)
                {
                    // Style 3 pairs with the pip_03 artwork and ImageSource16.
                    PIPPBPNumber = 3;

                    // Enter uses the "_s" file variant for Standard and ProArt, and the "_n"
                    // variant for ROG.
                    if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                        (this.DataContext as MainViewModel).ImageSource16 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_03_n@3x.png", UriKind.Relative));
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                        (this.DataContext as MainViewModel).ImageSource16 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_mode_style_icon_pip_03_s@3x.png", UriKind.Relative));
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                        (this.DataContext as MainViewModel).ImageSource16 = new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_mode_style_icon_pip_03_s@3x.png", UriKind.Relative));
                }
                else if (PIPPBPStyle4.IsMouseOver)
                {
                    // Style 4 pairs with the pip_04 artwork and ImageSource17.
                    PIPPBPNumber = 4;

                    // Same three-way theme choice as the other buttons. An unrecognised theme
                    // leaves ImageSource17 unchanged.
                    if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                        (this.DataContext as MainViewModel).ImageSource17 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_04_n@3x.png", UriKind.Relative));
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                        (this.DataContext as MainViewModel).ImageSource17 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_mode_style_icon_pip_04_s@3x.png", UriKind.Relative));
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                        (this.DataContext as MainViewModel).ImageSource17 = new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_mode_style_icon_pip_04_s@3x.png", UriKind.Relative));
                }
                else if (PIPPBPStyle5.IsMouseOver)
                {
                    // Styles 5 to 7 switch to the pbp artwork. Style 5 uses pbp_01 and
                    // ImageSource18.
                    PIPPBPNumber = 5;

                    // Standard and ProArt share the same file name under different folders, so
                    // both themes show the same-named hover icon.
                    if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                        (this.DataContext as MainViewModel).ImageSource18 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pbp_01_n@3x.png", UriKind.Relative));
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                        (this.DataContext as MainViewModel).ImageSource18 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_mode_style_icon_pbp_01_s@3x.png", UriKind.Relative));
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                        (this.DataContext as MainViewModel).ImageSource18 = new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_mode_style_icon_pbp_01_s@3x.png", UriKind.Relative));

                }
                else if (PIPPBPStyle6.IsMouseOver)
                {
                    // Style 6 uses pbp_02 and ImageSource19.
                    PIPPBPNumber = 6;

                    // Style 6 can still be hovered while disabled by other code: this branch
                    // checks only IsMouseOver, not IsEnabled.
                    if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                        (this.DataContext as MainViewModel).ImageSource19 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pbp_02_n@3x.png", UriKind.Relative));
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                        (this.DataContext as MainViewModel).ImageSource19 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_mode_style_icon_pbp_02_s@3x.png", UriKind.Relative));
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                        (this.DataContext as MainViewModel).ImageSource19 = new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_mode_style_icon_pbp_02_s@3x.png", UriKind.Relative));

                }
                else if (PIPPBPStyle7.IsMouseOver)
                {
                    // Style 7 uses pbp_03 and ImageSource20.
                    PIPPBPNumber = 7;

                    // Same theme chain as styles 5 and 6, targeting ImageSource20.
                    if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                        (this.DataContext as MainViewModel).ImageSource20 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pbp_03_n@3x.png", UriKind.Relative));
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                        (this.DataContext as MainViewModel).ImageSource20 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_mode_style_icon_pbp_03_s@3x.png", UriKind.Relative));
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                        (this.DataContext as MainViewModel).ImageSource20 = new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_mode_style_icon_pbp_03_s@3x.png", UriKind.Relative));
                }
                else
                    return;

            }
            else
            {
                // On leave, the hit test is skipped and the stored index decides which button's
                // normal icon comes back. For example, after hovering style 3, PIPPBPNumber is 3
                // and only ImageSource16 is rewritten.
                switch (PIPPBPNumber)
                {
                    // Restores ImageSource14. Standard and ProArt use the quadrant_2 file,
                    // matching the pip_02 artwork used on enter.
                    case 1:
                        // The ROG leave path is the same file that the enter branch assigned.
                        if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                            (this.DataContext as MainViewModel).ImageSource14 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_02_n@3x.png", UriKind.Relative));
                        else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                            (this.DataContext as MainViewModel).ImageSource14 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_mode_style_icon_pip_quadrant_2_n@3x.png", UriKind.Relative));
                        else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                            (this.DataContext as MainViewModel).ImageSource14 = new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_mode_style_icon_pip_quadrant_2_n@3x.png", UriKind.Relative));

                        // Each case breaks after one assignment, so a leave call never touches
                        // more than one image property.
                        break;

                    // Restores ImageSource15 using the quadrant_1 file in the Standard and ProArt
                    // folders.
                    case 2:
                        // Theme chain for the style 2 normal icon.
                        if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                            (this.DataContext as MainViewModel).ImageSource15 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_01_n@3x.png", UriKind.Relative));
                        else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                            (this.DataContext as MainViewModel).ImageSource15 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_mode_style_icon_pip_quadrant_1_n@3x.png", UriKind.Relative));
                        else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                            (this.DataContext as MainViewModel).ImageSource15 = new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_mode_style_icon_pip_quadrant_1_n@3x.png", UriKind.Relative));
                        // Ends the style 2 restore.
                        break;

                    // Restores ImageSource16 using the quadrant_3 file.
                    case 3:
                        // Theme chain for the style 3 normal icon.
                        if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                            (this.DataContext as MainViewModel).ImageSource16 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_03_n@3x.png", UriKind.Relative));
                        else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                            (this.DataContext as MainViewModel).ImageSource16 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_mode_style_icon_pip_quadrant_3_n@3x.png", UriKind.Relative));
                        else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                            (this.DataContext as MainViewModel).ImageSource16 = new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_mode_style_icon_pip_quadrant_3_n@3x.png", UriKind.Relative));

                        // Ends the style 3 restore.
                        break;

                    // Restores ImageSource17 using the quadrant_4 file.
                    case 4:
                        // Theme chain for the style 4 normal icon.
                        if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                            (this.DataContext as MainViewModel).ImageSource17 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_04_n@3x.png", UriKind.Relative));
                        else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                            (this.DataContext as MainViewModel).ImageSource17 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_mode_style_icon_pip_quadrant_4_n@3x.png", UriKind.Relative));
                        else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                            (this.DataContext as MainViewModel).ImageSource17 = new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_mode_style_icon_pip_quadrant_4_n@3x.png", UriKind.Relative));
                        // Ends the style 4 restore.
                        break;

                    // Restores ImageSource18. The Standard and ProArt files switch to the shorter
                    // pbp_1 naming.
                    case 5:
                        // Theme chain for the style 5 normal icon.
                        if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                            (this.DataContext as MainViewModel).ImageSource18 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pbp_01_n@3x.png", UriKind.Relative));
                        else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                            (this.DataContext as MainViewModel).ImageSource18 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_mode_style_icon_pbp_1_n@3x.png", UriKind.Relative));
                        else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                            (this.DataContext as MainViewModel).ImageSource18 = new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_mode_style_icon_pbp_1_n@3x.png", UriKind.Relative));
                        // Ends the style 5 restore.
                        break;

                    // Restores ImageSource19 using the pbp_2 file.
                    case 6:
                        // Theme chain for the style 6 normal icon.
                        if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                            (this.DataContext as MainViewModel).ImageSource19 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pbp_02_n@3x.png", UriKind.Relative));
                        else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                            (this.DataContext as MainViewModel).ImageSource19 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_mode_style_icon_pbp_2_n@3x.png", UriKind.Relative));
                        else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                            (this.DataContext as MainViewModel).ImageSource19 = new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_mode_style_icon_pbp_2_n@3x.png", UriKind.Relative));
                        // Ends the style 6 restore.
                        break;

                    // Restores ImageSource20. For Standard and ProArt the chosen file is named
                    // pbp_02_n.
                    case 7:
                        // Theme chain for the style 7 normal icon.
                        if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                            (this.DataContext as MainViewModel).ImageSource20 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pbp_03_n@3x.png", UriKind.Relative));
                        else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                            (this.DataContext as MainViewModel).ImageSource20 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_mode_style_icon_pbp_02_n@3x.png", UriKind.Relative));
                        else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                            (this.DataContext as MainViewModel).ImageSource20 = new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_mode_style_icon_pbp_02_n@3x.png", UriKind.Relative));
                        // Ends the style 7 restore.
                        break;

                    // Reached while PIPPBPNumber is still 0 or holds any value outside 1 to 7, for
                    // example when no style button has been hovered yet. Nothing is changed.
                    default:
                        // Leaving with an unknown index is a no-op.
                        break;
                }
            }
        }

        /// <summary>
        /// Runs on mouse enter over the style area and delegates the hit test to
        /// CheckPIPPBPBTNEnter.
        /// </summary>
        private void PIPPBP_Enter(object sender, MouseEventArgs e)
        {
            // With true, the method finds which button is under the mouse itself, so one handler
            // can serve all seven buttons.
            CheckPIPPBPBTNEnter(true);
        }

        /// <summary>
        /// On leave, the normal icon is restored first, and only then is CheckPIPPBPBTNSelect
        /// applied.
        /// </summary>
        private void PIPPBP_Leave(object sender, MouseEventArgs e)
        {
            // Puts back the icon of the button recorded by the last enter.
            CheckPIPPBPBTNEnter(false);

            // Runs after the restore, so any icon it assigns for the current selection replaces
            // the normal icon just restored.
            CheckPIPPBPBTNSelect();
        }
        /// <summary>
        /// Multi-frame tab: this is the only one of the three grids that is enabled and visible.
        /// Hidden rather than Collapsed keeps each grid's layout space.
        /// </summary>
        private void MultiFrame_Checked(object sender, RoutedEventArgs e)
        {
            // Disabling the other grids stops their hidden controls from taking input.
            MultiFrameGrid.IsEnabled = true;
            PIPPBPGrid.IsEnabled = false;
            KVMGrid.IsEnabled = false;

            MultiFrameGrid.Visibility = Visibility.Visible;
            PIPPBPGrid.Visibility = Visibility.Hidden;
            KVMGrid.Visibility = Visibility.Hidden;

            // Only the multi-frame header label is shown.
            LabelMultiFrame.Visibility = Visibility.Visible;
            LabelPIPPBP.Visibility = Visibility.Hidden;
            LabelKVM.Visibility = Visibility.Hidden;

            // Multi-frame and PIP/PBP each have their own switch. This tab shows the multi-frame
            // one.
            MultiFrameCB.Visibility = Visibility.Visible;
            PIPPBPCB.Visibility = Visibility.Hidden;

            // Exactly one apply button is visible at a time, matching the active tab.
            MultiFrameApplyBtn.Visibility = Visibility.Visible;
            PIPPBPApplyBtn.Visibility = Visibility.Hidden;
            KVMApplyBtn.Visibility = Visibility.Hidden;

            // This message label is visible only on this tab. The other two tab handlers hide it.
            LabelMultiFrameMessage1.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// PIP/PBP tab: mirrors MultiFrame_Checked with only the PIP/PBP grid, label, switch and
        /// apply button shown.
        /// </summary>
        private void PIPPBP_Checked(object sender, RoutedEventArgs e)
        {
            // Only PIPPBPGrid accepts input.
            MultiFrameGrid.IsEnabled = false;
            PIPPBPGrid.IsEnabled = true;
            KVMGrid.IsEnabled = false;

            // The other grids are Hidden, not Collapsed, so the layout does not shift between
            // tabs.
            MultiFrameGrid.Visibility = Visibility.Hidden;
            PIPPBPGrid.Visibility = Visibility.Visible;
            KVMGrid.Visibility = Visibility.Hidden;

            // Only the PIP/PBP label is shown.
            LabelMultiFrame.Visibility = Visibility.Hidden;
            LabelPIPPBP.Visibility = Visibility.Visible;
            LabelKVM.Visibility = Visibility.Hidden;

            // Shows the PIP/PBP switch and hides the multi-frame one.
            MultiFrameCB.Visibility = Visibility.Hidden;
            PIPPBPCB.Visibility = Visibility.Visible;

            // Only the PIP/PBP apply button is visible.
            MultiFrameApplyBtn.Visibility = Visibility.Hidden;
            PIPPBPApplyBtn.Visibility = Visibility.Visible;
            KVMApplyBtn.Visibility = Visibility.Hidden;

            // The multi-frame message is hidden outside its own tab.
            LabelMultiFrameMessage1.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// KVM tab: enables and shows only KVMGrid.
        /// </summary>
        private void KVM_Checked(object sender, RoutedEventArgs e)
        {
            // Only KVMGrid accepts input.
            MultiFrameGrid.IsEnabled = false;
            PIPPBPGrid.IsEnabled = false;
            KVMGrid.IsEnabled = true;

            // The other grids are hidden but keep their space.
            MultiFrameGrid.Visibility = Visibility.Hidden;
            PIPPBPGrid.Visibility = Visibility.Hidden;
            KVMGrid.Visibility = Visibility.Visible;

            // Only the KVM label is shown.
            LabelMultiFrame.Visibility = Visibility.Hidden;
            LabelPIPPBP.Visibility = Visibility.Hidden;
            LabelKVM.Visibility = Visibility.Visible;

            // Both switches are hidden on this tab, because the KVM switch is handled by
            // KVMFunc_Checked and KVMFunc_Unchecked.
            MultiFrameCB.Visibility = Visibility.Hidden;
            PIPPBPCB.Visibility = Visibility.Hidden;

            // Only the KVM apply button is visible.
            MultiFrameApplyBtn.Visibility = Visibility.Hidden;
            PIPPBPApplyBtn.Visibility = Visibility.Hidden;
            KVMApplyBtn.Visibility = Visibility.Visible;

            // Hidden here as on the PIP/PBP tab.
            LabelMultiFrameMessage1.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Enables or disables all thirteen multi-frame style buttons together.
        /// </summary>
        private void SetMultiFrameStyleStatus(bool isEnable)
        {
            // Each button gets the same value. The method makes no per-button exceptions.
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
        /// Multi-frame switch on: records the user flag, enables the style buttons and switch
        /// state, and opens a new MultiFrameWindow.
        /// </summary>
        private void MultiFrameFunc_Checked(object sender, RoutedEventArgs e)
        {
            // The user flag is set before the window is created.
            UserVariables.UIsEnableMFrame = true;
            // All thirteen style buttons become clickable.
            SetMultiFrameStyleStatus(true);
            // Updates the switch state to on.
            SetMultiFrameSwitchStatus(true);

            // A fresh window is built on every check because a closed WPF Window cannot be shown
            // again. It receives this page, the screen count and the current MultiFrameValue at
            // the time of the check.
            multiFrameWindows = new MultiFrameWindow(this, DisplayVariables.AllScreensCnt, MultiFrameValue);
            // Show is modeless, so the page stays usable while the window is open.
            multiFrameWindows.Show();
            // Tracks whether the window opened above is still showing.
            isMultiFrameWindowShow = true;

            // The log tag names MultiFrame_Checked even though the handler is
            // MultiFrameFunc_Checked.
            Log.Information("[DisplayWidgetCenter::MultiFrame_Checked] MultiFrame ON !");

        }

        /// <summary>
        /// Multi-frame switch off: reverses MultiFrameFunc_Checked. This handler expects
        /// multiFrameWindows to have been set by an earlier check; if it is still null, the Close
        /// call throws.
        /// </summary>
        private void MultiFrameFunc_Unchecked(object sender, RoutedEventArgs e)
        {
            // Clears the user flag before the window is closed.
            UserVariables.UIsEnableMFrame = false;
            // All thirteen style buttons become disabled.
            SetMultiFrameStyleStatus(false);
            // Updates the switch state to off.
            SetMultiFrameSwitchStatus(false);
            // Closing the window ends its lifetime, which is why the check handler always creates
            // a new one.
            multiFrameWindows.Close();
            // Marks the window as no longer showing.
            isMultiFrameWindowShow = false;

            // Logs the switch-off.
            Log.Information("[DisplayWidgetCenter::MultiFrame_Checked] MultiFrame OFF !");
        }

        /// <summary>
        /// Enables or disables all seven PIP/PBP style buttons together.
        /// </summary>
        private void SetPIPPBPStyleStatus(bool isEnable)
        {
            // All seven buttons receive the same value.
            PIPPBPStyle1.IsEnabled = isEnable;
            PIPPBPStyle2.IsEnabled = isEnable;
            PIPPBPStyle3.IsEnabled = isEnable;
            PIPPBPStyle4.IsEnabled = isEnable;
            PIPPBPStyle5.IsEnabled = isEnable;
            PIPPBPStyle6.IsEnabled = isEnable;
            PIPPBPStyle7.IsEnabled = isEnable;
        }
        /// <summary>
        /// PIP/PBP switch on: enables the styles, applies the style 6 and 7 support rule, updates
        /// the switch, re-applies the selection, then logs and sends a monthly count event with
        /// value 1.
        /// </summary>
        private void PIPPBPFunc_Checked(object sender, RoutedEventArgs e)
        {
            // The user flag is set before any UI is updated.
            UserVariables.UIsEnablePIPPBP = true;
            // Enables all seven style buttons.
            SetPIPPBPStyleStatus(true);
            // Runs after all seven buttons are enabled, so its setting for styles 6 and 7 is not
            // overwritten by the enable-all step above.
            SetPBPStyle67SupportStatus(maxSupportMode);
            // Updates the switch state to on.
            SetPIPPBPSwitchStatus(true);
            // Re-applies the selected-style display after the buttons become usable.
            CheckPIPPBPBTNSelect();
            // Logs the switch-on.
            Log.Information("[DisplayWidgetCenter::PIPPBPFunc_Checked] PIPPBP ON !");
            // Reports the "ON" state under the "MultiScreen-PIP/PBP" name.
            appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "MultiScreen-PIP/PBP", "ON", "", 1);
        }

        /// <summary>
        /// PIP/PBP switch off: clears the flag, hides the style and configuration buttons, and
        /// clears the monitor's PBP mode if one is active.
        /// </summary>
        private void PIPPBPFunc_Unchecked(object sender, RoutedEventArgs e)
        {
            // Clears the user flag first.
            UserVariables.UIsEnablePIPPBP = false;
            // Disables all seven style buttons.
            SetPIPPBPStyleStatus(false);
            // Hides PIPPBPBTN1.
            PIPPBPBTN1.Visibility = Visibility.Hidden;
            // Hides the remaining PIP/PBP configuration buttons.
            SetAllPIPPBPConfigBTNHide();
            // Updates the switch state to off.
            SetPIPPBPSwitchStatus(false);

            // Both values start at 0, so a GetPIPPBPMode call that does not fill them is treated
            // as "no PBP active".
            uint PIPStatus = 0;
            uint PBPStatus = 0;

            // The call fills PBPStatus through the second argument and PIPStatus through the
            // third, in that order.
            vcpAPI.GetPIPPBPMode(hMonitor, ref PBPStatus, ref PIPStatus);

            // A mode write happens only when the PBP status read back is nonzero. When it is 0,
            // the monitor is left untouched.
            if (PBPStatus != 0)
            {
                // Writes mode value 0 to the same monitor handle that was just read.
                vcpAPI.SetPIPPBPMode(hMonitor, 0);
            }

            // The log tag names PIPPBPFunc_Checked even though this is the uncheck handler.
            Log.Information("[DisplayWidgetCenter::PIPPBPFunc_Checked] PIPPBP OFF !");
            // Reports the "OFF" state under the same event name as the check handler.
            appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "MultiScreen-PIP/PBP", "OFF", "", 1);
        }

        /// <summary>
        /// KVM switch on: shows SmartKVMGrid, writes a KVM mode chosen by the device's support
        /// flags, stops the keyboard hook, then logs and reports.
        /// </summary>
        private void KVMFunc_Checked(object sender, RoutedEventArgs e)
        {
            // Dispatcher.Invoke runs synchronously, so the grids are already swapped before the
            // mode is written. Called from the UI thread, it runs immediately.
            this.Dispatcher.Invoke(() =>
            {
                // SmartKVMGrid and SetKVMGrid are kept mutually exclusive: one visible, the other
                // hidden.
                SmartKVMGrid.Visibility = Visibility.Visible;
                SetKVMGrid.Visibility = Visibility.Hidden;
            });

            // IsSupportSmartKVM takes priority. If both flags are true, only mode value 1 is
            // written.
            if (DisplayVariables.IsSupportSmartKVM)
            {
                // Mode value 1 for monitors with the smart KVM flag.
                vcpAPI.SetKVMMode(hMonitor, 1);
            }   
            else if (DisplayVariables.IsSupportAutoKVM)
            {
                // Mode value 4 is written only when smart KVM is unsupported and auto KVM is
                // supported. If neither flag is set, no mode is written, but the hook stop, log
                // and event below still run.
                vcpAPI.SetKVMMode(hMonitor, 4);
            }
            // Checking IsKVMHookStart first avoids stopping a hook that is not running.
            if (keyBoardHook.IsKVMHookStart)
            {
                // The keyboard hook stays off while this switch is on. The uncheck handler starts
                // it again.
                keyBoardHook.Stop();
            }

            // Logs the switch-on.
            Log.Information("[DisplayWidgetCenter::KVMFunc_Checked] Enable SmartKVM !");
            // Reports the "ON" state under the "MultiScreen-SmartKVM" name.
            appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "MultiScreen-SmartKVM", "ON", "", 1);
        }

        /// <summary>
        /// KVM switch off: swaps the grids back, always writes mode value 2 whatever the support
        /// flags say, and makes sure the keyboard hook is running.
        /// </summary>
        private void KVMFunc_Unchecked(object sender, RoutedEventArgs e)
        {
            // The grid swap finishes before the mode write.
            this.Dispatcher.Invoke(() =>
            {
                // Hides SmartKVMGrid and shows SetKVMGrid, the reverse of the check handler.
                SmartKVMGrid.Visibility = Visibility.Hidden;
                SetKVMGrid.Visibility = Visibility.Visible;
            });
            // Unlike the check handler, this write is unconditional.
            vcpAPI.SetKVMMode(hMonitor, 2);
            
            // Starts the hook only when it is not already running, so repeated unchecks do not
            // start it twice.
            if (!keyBoardHook.IsKVMHookStart)
            {
                // Restarts the hook that the check handler stopped.
                keyBoardHook.Start();
            }
            // The log tag names KVMFunc_Checked even though this is the uncheck handler.
            Log.Information("[DisplayWidgetCenter::KVMFunc_Checked] Disable SmartKVM !");
            // Reports the "OFF" state.
            appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "MultiScreen-SmartKVM", "OFF", "", 1);
        }

        /// <summary>
        /// Opens a help page in the default browser.
        /// </summary>
        private void SmartKVM_Click(object sender, RoutedEventArgs e)
        {
            // Any failure to launch is caught, and the click then does nothing.
            try
            {
                // A fixed web address used as the launch target.
                string url = "https://support.example/FAQ/1050431";
                // UseShellExecute must be true for a URL to be handed to the shell's default
                // handler on .NET Core and later.
                Process.Start(new ProcessStartInfo { FileName = url, UseShellExecute = true });
            }
            catch {  }
        }

    }
}
