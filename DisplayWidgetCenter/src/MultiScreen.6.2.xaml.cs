/*
 * Handles the checkbox events on the multi-screen page for the multi-frame styles, the PIP/PBP
 * styles and the hotkey modifier keys, and swaps their foreground colours and view-model image
 * sources. The PIP/PBP handlers share the PIPPBPMode field: SubPIPPBP_Checked records the chosen
 * style, then DisableOtherPIPPBP unchecks every other style box and shows only the matching config
 * button. Unchecking a style hides its button and, for ThemeStyle.ROG, restores its idle icon. The
 * hotkey methods recolour the Ctrl, Alt, Shift and Left boxes and pick a background image by
 * DeviceTheme, always through Dispatcher.Invoke.
 */
using System;
using System.IO.Pipes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// MultiScreen.xaml 的互動邏輯
    /// </summary>
    public partial class MultiScreen : BasePage
    {

        /// <summary>
        /// Last PIP/PBP style chosen, stored as the uint value of a PIPPBPModeType member and
        /// starting at PIPPBPMode_None. Only SubPIPPBP_Checked writes it. Unchecking a style does
        /// not reset it, so it keeps the old style until another box is checked.
        /// </summary>
        private uint PIPPBPMode = (uint)PIPPBPModeType.PIPPBPMode_None;

        /// <summary>
        /// Runs when a multi-frame style box is cleared. It matches the sender's Name and passes
        /// that box, plus a bitmap loaded from a relative path, to UpdateMultiFrameUnCheckUI. A
        /// sender that is not a CheckBox, or an unknown name, does nothing.
        /// </summary>
        private void SubMultiFrame_Unchecked(object sender, RoutedEventArgs e)
        {
            var checkBox = sender as CheckBox;
            if (checkBox == null)
            {
                return;
            }

            switch (checkBox.Name)
            {
                case "MultiFrameStyle1":
                    // The icon number in each path does not follow the style number. For example,
                    // MultiFrameStyle5 loads icon 11 and MultiFrameStyle7 loads icon 05, so a box
                    // and its path must be edited together.
                    UpdateMultiFrameUnCheckUI(MultiFrameStyle1, new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_01_n@3x.png", UriKind.Relative)));
                    break;
                case "MultiFrameStyle2":
                    UpdateMultiFrameUnCheckUI(MultiFrameStyle2, new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_02_n@3x.png", UriKind.Relative)));
                    break;
                case "MultiFrameStyle3":
                    UpdateMultiFrameUnCheckUI(MultiFrameStyle3, new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_03_n@3x.png", UriKind.Relative)));
                    break;
                case "MultiFrameStyle4":
                    UpdateMultiFrameUnCheckUI(MultiFrameStyle4, new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_04_n@3x.png", UriKind.Relative)));
                    break;
                case "MultiFrameStyle5":
                    // Styles 5 and 6 take icons 11 and 12. From style 7 on the pairs go 05, 06,
                    // 08, 07, 09, 13 and 10, not in order.
                    UpdateMultiFrameUnCheckUI(MultiFrameStyle5, new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_11_n@3x.png", UriKind.Relative)));
                    break;
                case "MultiFrameStyle6":
                    UpdateMultiFrameUnCheckUI(MultiFrameStyle6, new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_12_n@3x.png", UriKind.Relative)));
                    break;
                case "MultiFrameStyle7":
                    UpdateMultiFrameUnCheckUI(MultiFrameStyle7, new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_05_n@3x.png", UriKind.Relative)));
                    break;
                case "MultiFrameStyle8":
                    UpdateMultiFrameUnCheckUI(MultiFrameStyle8, new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_06_n@3x.png", UriKind.Relative)));
                    break;
                case "MultiFrameStyle9":
                    UpdateMultiFrameUnCheckUI(MultiFrameStyle9, new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_08_n@3x.png", UriKind.Relative)));
                    break;
                case "MultiFrameStyle10":
                    UpdateMultiFrameUnCheckUI(MultiFrameStyle10, new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_07_n@3x.png", UriKind.Relative)));
                    break;
                case "MultiFrameStyle11":
                    UpdateMultiFrameUnCheckUI(MultiFrameStyle11, new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_09_n@3x.png", UriKind.Relative)));
                    break;
                case "MultiFrameStyle12":
                    UpdateMultiFrameUnCheckUI(MultiFrameStyle12, new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_13_n@3x.png", UriKind.Relative)));
                    break;
                case "MultiFrameStyle13":
                    UpdateMultiFrameUnCheckUI(MultiFrameStyle13, new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_10_n@3x.png", UriKind.Relative)));
                    break;
                // A name with no case leaves the UI as it is.
                default:
                    break;
            }
        }

        /// <summary>
        /// Hides all seven PIP/PBP config buttons. Hidden, unlike Collapsed, keeps each button's
        /// layout space, so the page does not reflow when one is shown again.
        /// </summary>
        private void SetAllPIPPBPConfigBTNHide()
        {
            PIPPBPBTN1.Visibility = Visibility.Hidden;
            PIPPBPBTN2.Visibility = Visibility.Hidden;
            PIPPBPBTN3.Visibility = Visibility.Hidden;
            PIPPBPBTN4.Visibility = Visibility.Hidden;
            PIPPBPBTN5.Visibility = Visibility.Hidden;
            PIPPBPBTN6.Visibility = Visibility.Hidden;
            PIPPBPBTN7.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Clears every PIP/PBP style box except the one whose PIPPBPModeType value equals number,
        /// so at most that one stays checked. Passing PIPPBPMode_None, or any value that matches no
        /// style, clears all seven. Setting IsChecked to false on a checked box raises its
        /// Unchecked event, so any handler on that box runs inside this call.
        /// </summary>
        private void UnCheckOtherPIPPBPStyle(uint number)
        {
            // Each test is separate rather than else-if, so every non-matching box is cleared in
            // one pass. The selected box is never touched, which keeps this from undoing the check
            // that started it.
            if (number != (uint)PIPPBPModeType.PIPPBPMode_Style1)
            {
                PIPPBPStyle1.IsChecked = false;
            }
            if (number != (uint)PIPPBPModeType.PIPPBPMode_Style2)
            {
                PIPPBPStyle2.IsChecked = false;
            }
            if (number != (uint)PIPPBPModeType.PIPPBPMode_Style3)
            {
                PIPPBPStyle3.IsChecked = false;
            }
            if (number != (uint)PIPPBPModeType.PIPPBPMode_Style4)
            {
                PIPPBPStyle4.IsChecked = false;
            }
            if (number != (uint)PIPPBPModeType.PIPPBPMode_Style5)
            {
                PIPPBPStyle5.IsChecked = false;
            }
            if (number != (uint)PIPPBPModeType.PIPPBPMode_Style6)
            {
                PIPPBPStyle6.IsChecked = false;
            }
            if (number != (uint)PIPPBPModeType.PIPPBPMode_Style7)
            {
                PIPPBPStyle7.IsChecked = false;
            }
        }

        /// <summary>
        /// Sets up the PIP/PBP area for the style in number. It hides all config buttons, unchecks
        /// the other style boxes, then shows the one button for that style. Example: number =
        /// PIPPBPMode_Style3 clears boxes 1, 2 and 4 to 7 and leaves only PIPPBPBTN3 visible.
        /// </summary>
        private void DisableOtherPIPPBP(uint number)
        {
            // Hiding everything first lets the switch below turn on just one button, with no need
            // to track which button was visible before.
            SetAllPIPPBPConfigBTNHide();
            UnCheckOtherPIPPBPStyle(number);
           
            switch (number)
            {
                // None shows no button. It still hides all buttons and unchecks every style box
                // through the two calls above.
                case (uint)PIPPBPModeType.PIPPBPMode_None:
                    break;

                case (uint)PIPPBPModeType.PIPPBPMode_Style1:
                    PIPPBPBTN1.Visibility = Visibility.Visible;
                    break;

                case (uint)PIPPBPModeType.PIPPBPMode_Style2:
                    PIPPBPBTN2.Visibility = Visibility.Visible;
                    break;

                case (uint)PIPPBPModeType.PIPPBPMode_Style3:
                    PIPPBPBTN3.Visibility = Visibility.Visible;
                    break;

                case (uint)PIPPBPModeType.PIPPBPMode_Style4:
                    PIPPBPBTN4.Visibility = Visibility.Visible;
                    break;

                case (uint)PIPPBPModeType.PIPPBPMode_Style5:
                    PIPPBPBTN5.Visibility = Visibility.Visible;
                    break;

                case (uint)PIPPBPModeType.PIPPBPMode_Style6:
                    PIPPBPBTN6.Visibility = Visibility.Visible;
                    break;

                case (uint)PIPPBPModeType.PIPPBPMode_Style7:
                    PIPPBPBTN7.Visibility = Visibility.Visible;
                    break;

                // A value outside the enum's styles leaves every button hidden.
                default:
                    break;
            }

        }

        /// <summary>
        /// Runs when a PIP/PBP style box is checked. It maps the box's Name to a PIPPBPModeType
        /// value, stores it in PIPPBPMode, and passes it to DisableOtherPIPPBP.
        /// </summary>
        private void SubPIPPBP_Checked(object sender, RoutedEventArgs e)
        {
            var checkBox = sender as CheckBox;
            if (checkBox == null)
            {
                return;
            }
            switch (checkBox.Name)
            {
                case "PIPPBPStyle1":
                    PIPPBPMode = (uint)PIPPBPModeType.PIPPBPMode_Style1;
                    break;

                case "PIPPBPStyle2":
                    PIPPBPMode = (uint)PIPPBPModeType.PIPPBPMode_Style2;
                    break;

                case "PIPPBPStyle3":
                    PIPPBPMode = (uint)PIPPBPModeType.PIPPBPMode_Style3;
                    break;

                case "PIPPBPStyle4":
                    PIPPBPMode = (uint)PIPPBPModeType.PIPPBPMode_Style4;
                    break;

                case "PIPPBPStyle5":
                    PIPPBPMode = (uint)PIPPBPModeType.PIPPBPMode_Style5;
                    break;

                case "PIPPBPStyle6":
                    PIPPBPMode = (uint)PIPPBPModeType.PIPPBPMode_Style6;
                    break;

                case "PIPPBPStyle7":
                    PIPPBPMode = (uint)PIPPBPModeType.PIPPBPMode_Style7;
                    break;

                // An unrecognised name leaves PIPPBPMode at its previous value, and that older
                // value is still passed to DisableOtherPIPPBP below.
                default:
                    break;
            }
            // This call runs after PIPPBPMode is set, so the newly checked box counts as the
            // selected one and is not cleared with the rest.
            DisableOtherPIPPBP(PIPPBPMode);
        }

        /// <summary>
        /// Runs when a PIP/PBP style box is cleared, by the user or by UnCheckOtherPIPPBPStyle. It
        /// hides that style's config button. Under ThemeStyle.ROG it also sets the matching
        /// MainViewModel image, ImageSource14 through ImageSource20, back to the style's idle icon.
        /// Other themes change only the button. PIPPBPMode is not updated here.
        /// </summary>
        private void SubPIPPBP_Unchecked(object sender, RoutedEventArgs e)
        {
            var checkBox = sender as CheckBox;
            if (checkBox == null)
            {
                return;
            }
            switch (checkBox.Name)
            {
                case "PIPPBPStyle1":
                    PIPPBPBTN1.Visibility = Visibility.Hidden;
                    // The cast assumes DataContext is a MainViewModel. Any other object makes the
                    // explicit cast throw InvalidCastException, and a null DataContext throws when
                    // the property is set.
                    if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                    {
                        ((MainViewModel)(this.DataContext)).ImageSource14 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_02_n@3x.png", UriKind.Relative));
                    }
                    break;

                // Style 1 loads pip icon 02 and style 2 loads pip icon 01, so the file numbers do
                // not follow the style order. Styles 5 to 7 use the pbp icons 01 to 03.
                case "PIPPBPStyle2":
                    PIPPBPBTN2.Visibility = Visibility.Hidden;
                    if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                    {
                        ((MainViewModel)(this.DataContext)).ImageSource15 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_01_n@3x.png", UriKind.Relative));
                    }
                    break;

                case "PIPPBPStyle3":
                    PIPPBPBTN3.Visibility = Visibility.Hidden;
                    if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                    {
                        ((MainViewModel)(this.DataContext)).ImageSource16 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_03_n@3x.png", UriKind.Relative));
                    }
                    break;

                case "PIPPBPStyle4":
                    PIPPBPBTN4.Visibility = Visibility.Hidden;
                    if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                    {
                        ((MainViewModel)(this.DataContext)).ImageSource17 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_04_n@3x.png", UriKind.Relative));
                    }
                    break;

                case "PIPPBPStyle5":
                    PIPPBPBTN5.Visibility = Visibility.Hidden;
                    if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                    {
                        ((MainViewModel)(this.DataContext)).ImageSource18 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pbp_01_n@3x.png", UriKind.Relative));
                    }
                    break;

                case "PIPPBPStyle6":
                    PIPPBPBTN6.Visibility = Visibility.Hidden;
                    if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                    {
                        ((MainViewModel)(this.DataContext)).ImageSource19 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pbp_02_n@3x.png", UriKind.Relative));
                    }
                    break;

                case "PIPPBPStyle7":
                    PIPPBPBTN7.Visibility = Visibility.Hidden;
                    if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                    {
                        ((MainViewModel)(this.DataContext)).ImageSource20 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pbp_03_n@3x.png", UriKind.Relative));
                    }
                    break;

                // An unknown name leaves all buttons and images as they are.
                default:
                    break;
            }
        }

        /// <summary>
        /// Reapplies the checked look to each of the four hotkey boxes that is currently checked.
        /// Each gets a white foreground and a DeviceTheme-specific background image in
        /// ImageSource21 to ImageSource24. Boxes that are not checked are left alone.
        /// </summary>
        private void ResetHotKeyCheckedColor()
        {
            // The compare with true is needed because IsChecked is a nullable bool, so an
            // indeterminate (null) state counts as not checked.
            if (CtrlCB.IsChecked == true)
            {
                Action action = () =>
                {
                    // Unlike HotKey_Checked, every theme here keeps the white foreground. The
                    // ProArt branch below changes only the image.
                    CtrlCB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                    // When DeviceTheme matches none of the three themes, only the foreground
                    // changes and ImageSource21 keeps its old value.
                    if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                    {
                        ((MainViewModel)(this.DataContext)).ImageSource21 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_standard_hotkey_bg_icon_1_s@3x.png", UriKind.Relative));
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                    {
                        ((MainViewModel)(this.DataContext)).ImageSource21 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_1_s@3x.png", UriKind.Relative));
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                    {
                        ((MainViewModel)(this.DataContext)).ImageSource21 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_hotkey_bg_icon_1_s@3x.png", UriKind.Relative));
                    }

                };
                // Dispatcher.Invoke runs the action on the page's UI thread and waits for it to
                // finish. When the caller is already on that thread, the action runs right away.
                this.Dispatcher.Invoke(action);
            }

            // Ctrl and Alt use the hotkey background icon 1, while Shift and Left below use icon
            // 2.
            if (AltCB.IsChecked == true)
            {
                Action action = () =>
                {
                    AltCB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                    if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                    {
                        ((MainViewModel)(this.DataContext)).ImageSource22 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_standard_hotkey_bg_icon_1_s@3x.png", UriKind.Relative));
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                    {
                        ((MainViewModel)(this.DataContext)).ImageSource22 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_1_s@3x.png", UriKind.Relative));
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                    {
                        ((MainViewModel)(this.DataContext)).ImageSource22 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_hotkey_bg_icon_1_s@3x.png", UriKind.Relative));
                    }

                };
                this.Dispatcher.Invoke(action);
            }

            if (ShiftCB.IsChecked == true)
            {
                Action action = () =>
                {
                    ShiftCB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                    if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                    {
                        ((MainViewModel)(this.DataContext)).ImageSource23 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_standard_hotkey_bg_icon_2_s@3x.png", UriKind.Relative));
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                    {
                        ((MainViewModel)(this.DataContext)).ImageSource23 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_2_s@3x.png", UriKind.Relative));
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                    {
                        ((MainViewModel)(this.DataContext)).ImageSource23 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_hotkey_bg_icon_2_s@3x.png", UriKind.Relative));
                    }

                };
                this.Dispatcher.Invoke(action);
            }

            if (LeftCB.IsChecked == true)
            {
                Action action = () =>
                {
                    LeftCB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                    if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                    {
                        ((MainViewModel)(this.DataContext)).ImageSource24 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_standard_hotkey_bg_icon_2_s@3x.png", UriKind.Relative));
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                    {
                        ((MainViewModel)(this.DataContext)).ImageSource24 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_2_s@3x.png", UriKind.Relative));
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                    {
                        ((MainViewModel)(this.DataContext)).ImageSource24 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_hotkey_bg_icon_2_s@3x.png", UriKind.Relative));
                    }

                };
                this.Dispatcher.Invoke(action);
            }
        }

        /// <summary>
        /// Runs when a hotkey modifier box is checked. It recolours that box and sets its themed
        /// background image, the same way as ResetHotKeyCheckedColor. After the switch it always
        /// calls SetHotKeySetLabel, even for an unrecognised name. A sender that is not a CheckBox
        /// returns before the label is refreshed.
        /// </summary>
        private void HotKey_Checked(object sender, RoutedEventArgs e)
        {
            var checkBox = sender as CheckBox;
            if (checkBox == null)
            {
                return;
            }

            switch (checkBox.Name)
            {
                case "CtrlCB":
                    Action action1 = () =>
                    {
                        // White is set first for every theme. The ProArt branch then overwrites it
                        // with a dark colour, so under that theme the box ends up #0f0f10.
                        CtrlCB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                        if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                        {
                            ((MainViewModel)(this.DataContext)).ImageSource21 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_standard_hotkey_bg_icon_1_s@3x.png", UriKind.Relative));
                        }
                        else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                        {
                            ((MainViewModel)(this.DataContext)).ImageSource21 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_1_s@3x.png", UriKind.Relative));
                        }
                        else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                        {
                            // This override runs only in the checked handler.
                            // ResetHotKeyCheckedColor leaves ProArt boxes white, so the two paths
                            // give different foregrounds under that theme.
                            CtrlCB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0f0f10"));
                            ((MainViewModel)(this.DataContext)).ImageSource21 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_hotkey_bg_icon_1_s@3x.png", UriKind.Relative));
                        }

                    };
                    // The lambda reads CtrlCB and DataContext, so the caller waits until it has
                    // run on the UI thread before the label refresh below.
                    this.Dispatcher.Invoke(action1);
                    break;

                // Same steps as the Ctrl case but on AltCB and ImageSource22, again with
                // background icon 1.
                case "AltCB":
                    Action action2 = () =>
                    {
                        AltCB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                        if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                        {
                            ((MainViewModel)(this.DataContext)).ImageSource22 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_standard_hotkey_bg_icon_1_s@3x.png", UriKind.Relative));
                        }
                        else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                        {
                            ((MainViewModel)(this.DataContext)).ImageSource22 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_1_s@3x.png", UriKind.Relative));
                        }
                        else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                        {
                            AltCB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0f0f10"));
                            ((MainViewModel)(this.DataContext)).ImageSource22 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_hotkey_bg_icon_1_s@3x.png", UriKind.Relative));
                        }

                    };
                    this.Dispatcher.Invoke(action2);
                    break;

                // Shift uses ImageSource23 and background icon 2. Left, below, shares icon 2 with
                // Shift.
                case "ShiftCB":
                    Action action3 = () =>
                    {
                        ShiftCB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                        if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                        {
                            ((MainViewModel)(this.DataContext)).ImageSource23 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_standard_hotkey_bg_icon_2_s@3x.png", UriKind.Relative));
                        }
                        else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                        {
                            ((MainViewModel)(this.DataContext)).ImageSource23 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_2_s@3x.png", UriKind.Relative));
                        }
                        else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                        {
                            ShiftCB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0f0f10"));
                            ((MainViewModel)(this.DataContext)).ImageSource23 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_hotkey_bg_icon_2_s@3x.png", UriKind.Relative));
                        }

                    };
                    this.Dispatcher.Invoke(action3);
                    break;

                case "LeftCB":
                    Action action4 = () =>
                    {
                        LeftCB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                        if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                        {
                            ((MainViewModel)(this.DataContext)).ImageSource24 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_standard_hotkey_bg_icon_2_s@3x.png", UriKind.Relative));
                        }
                        else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                        {
                            ((MainViewModel)(this.DataContext)).ImageSource24 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_2_s@3x.png", UriKind.Relative));
                        }
                        else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                        {
                            LeftCB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0f0f10"));
                            ((MainViewModel)(this.DataContext)).ImageSource24 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_hotkey_bg_icon_2_s@3x.png", UriKind.Relative));
                        }

                    };
                    // As in the other cases, Dispatcher.Invoke is synchronous, so
                    // SetHotKeySetLabel sees the updated colours.
                    this.Dispatcher.Invoke(action4);
                    break;

                default:
                    break;

            }
            // This runs after whichever case matched, or after the default case, so the label
            // updates for any CheckBox sender.
            SetHotKeySetLabel();
        }
    }
}
