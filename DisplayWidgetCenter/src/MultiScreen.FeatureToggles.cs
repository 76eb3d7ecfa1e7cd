/*
 * Drives the PIP/PBP, MultiFrame and KVM sections of the MultiScreen page. Hover handlers swap
 * style icons on the MainViewModel, radio handlers choose which of three grids is visible and
 * enabled, and checkbox handlers turn each feature on or off. Hover state is shared through
 * PIPPBPNumber: the enter path records which of the eight PIP/PBP style buttons is under the
 * mouse, and the leave path uses that number to restore the same button's icon before
 * CheckPIPPBPBTNSelect runs. Turning PIP/PBP off or KVM on may also write to the monitor through
 * vcpAPI with hMonitor. MultiFrame on and off open and close a MultiFrameWindow held in a field,
 * so the unchecked handler relies on the checked one having run first.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using DisplayIpc;
using MessageBox = System.Windows.MessageBox;
using System.Windows.Input;
using DisplayWidgetCenter.CalibrationReport;
using System.Windows.Media.Imaging;
using MultiFrameContainer = System.Collections.Generic.Dictionary<string, int>;
using System.Collections.Generic;
using Point = System.Windows.Point;
using Serilog;
using Button = System.Windows.Controls.Button;
using UserControl = System.Windows.Controls.UserControl;
using ComboBox = System.Windows.Controls.ComboBox;
using Image = System.Windows.Controls.Image;
using LocManager = DisplayWidgetCenter.LanguageManager;

namespace DisplayWidgetCenter
{
    public partial class MultiScreen : BasePage
    {
        /// <summary>
        /// PIP/PBP set button status (hover/leave)
        /// </summary>
        private void CheckPIPPBPBTNEnter(Boolean isEnter)
        {
            // isEnter true is the MouseEnter path and false the MouseLeave path. Each run assigns
            // at most one of ImageSource14–20 or ImageSource25. DataContext must be a
            // MainViewModel because the cast is direct. When DeviceTheme matches none of the three
            // ThemeStyle values tested, the number may still change but no image is assigned.
            if (isEnter)
            {
                // The style buttons are tested in order 1 to 8, and the first one reporting
                // IsMouseOver wins. If none does, PIPPBPNumber keeps its previous value and
                // nothing changes. The event sender is never consulted, so the hovered button is
                // found only from IsMouseOver.
                if (PIPPBPStyle1.IsMouseOver)
                {
                    // Remembered so the leave path knows which image property to restore. For
                    // example, hovering style 1 stores 1, and the next leave runs case 1, which
                    // rewrites ImageSource14.
                    PIPPBPNumber = 1;

                    // Each theme value has its own icon folder. The hover icon for style 1 goes
                    // into ImageSource14, the same property the leave path restores.
                    if (DeviceStatus.DeviceTheme == ThemeStyle.ROG) // ROG
                    {
                        ((MainViewModel)this.DataContext).ImageSource14 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_02_n@3x.png", UriKind.RelativeOrAbsolute));
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard) // STD
                    {
                        ((MainViewModel)this.DataContext).ImageSource14 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_mode_style_icon_pip_02_s@3x.png", UriKind.RelativeOrAbsolute));
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt) // ProArt

                    {
                        ((MainViewModel)this.DataContext).ImageSource14 = new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_mode_style_icon_pip_02_s@3x.png", UriKind.RelativeOrAbsolute));
                    }

                }
                else if (PIPPBPStyle2.IsMouseOver)
                {
                    // Style 2 pairs with ImageSource15 on both the enter and the leave path.
                    PIPPBPNumber = 2;
                    if (DeviceStatus.DeviceTheme == ThemeStyle.ROG) // ROG
                    {
                        ((MainViewModel)this.DataContext).ImageSource15 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_01_n@3x.png", UriKind.RelativeOrAbsolute));
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard) // STD
                    {
                        ((MainViewModel)this.DataContext).ImageSource15 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_mode_style_icon_pip_01_s@3x.png", UriKind.RelativeOrAbsolute));
                    }

                    else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt) // ProArt

                    {
                        ((MainViewModel)this.DataContext).ImageSource15 = new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_mode_style_icon_pip_01_s@3x.png", UriKind.RelativeOrAbsolute));
                    }
                }
                else if (PIPPBPStyle3.IsMouseOver)
                {
                    // Style 3 pairs with ImageSource16 on both paths.
                    PIPPBPNumber = 3;
                    if (DeviceStatus.DeviceTheme == ThemeStyle.ROG) // ROG
                    {


                        ((MainViewModel)this.DataContext).ImageSource16 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_03_n@3x.png", UriKind.RelativeOrAbsolute));
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard) // STD
                    {
                        ((MainViewModel)this.DataContext).ImageSource16 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_mode_style_icon_pip_03_s@3x.png", UriKind.RelativeOrAbsolute));
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt) // ProArt
                    {
                        ((MainViewModel)this.DataContext).ImageSource16 = new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_mode_style_icon_pip_03_s@3x.png", UriKind.RelativeOrAbsolute));
                    }
                }
                else if (PIPPBPStyle4.IsMouseOver)
                {
                    // Style 4 pairs with ImageSource17 on both paths.
                    PIPPBPNumber = 4;
                    if (DeviceStatus.DeviceTheme == ThemeStyle.ROG) // ROG
                    {
                        ((MainViewModel)this.DataContext).ImageSource17 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_04_n@3x.png", UriKind.RelativeOrAbsolute));
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard) // STD
                    {
                        ((MainViewModel)this.DataContext).ImageSource17 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_mode_style_icon_pip_04_s@3x.png", UriKind.RelativeOrAbsolute));
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt) // ProArt
                    {
                        ((MainViewModel)this.DataContext).ImageSource17 = new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_mode_style_icon_pip_04_s@3x.png", UriKind.RelativeOrAbsolute));
                    }
                }
                else if (PIPPBPStyle5.IsMouseOver)
                {
                    // Style 5 pairs with ImageSource18 and is the first of the buttons whose icons
                    // come from the pbp file family.
                    PIPPBPNumber = 5;
                    if (DeviceStatus.DeviceTheme == ThemeStyle.ROG) // ROG
                    {

                        ((MainViewModel)this.DataContext).ImageSource18 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pbp_01_n@3x.png", UriKind.RelativeOrAbsolute));
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard) // STD
                    {
                        ((MainViewModel)this.DataContext).ImageSource18 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_mode_style_icon_pbp_01_s@3x.png", UriKind.RelativeOrAbsolute));
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt) // ProArt
                    {
                        ((MainViewModel)this.DataContext).ImageSource18 = new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_mode_style_icon_pbp_01_s@3x.png", UriKind.RelativeOrAbsolute));
                    }
                }
                else if (PIPPBPStyle6.IsMouseOver)
                {
                    // Styles 6 to 8 first ask GetProArtStyleIconUri for a path, passing the style
                    // number and a one-letter suffix that differs per theme. Only a null result
                    // falls back to the fixed path after ??. A non-null result replaces the theme
                    // folder path entirely, whichever theme is active.
                    PIPPBPNumber = 6;
                    // The string returned by the lookup is handed straight to Uri with
                    // RelativeOrAbsolute, so it must parse as one of the two or the constructor
                    // throws.
                    if (DeviceStatus.DeviceTheme == ThemeStyle.ROG) // ROG
                    {
                        ((MainViewModel)this.DataContext).ImageSource19 = new BitmapImage(new Uri(GetProArtStyleIconUri(6, "n")??"../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pbp_02_n@3x.png", UriKind.RelativeOrAbsolute));
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard) // STD
                    {
                        ((MainViewModel)this.DataContext).ImageSource19 = new BitmapImage(new Uri(GetProArtStyleIconUri(6, "h")??"../UIContent/STD/briveria_dwc_standard_mode_style_icon_pbp_02_s@3x.png", UriKind.RelativeOrAbsolute));
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt) // ProArt
                    {
                        ((MainViewModel)this.DataContext).ImageSource19 = new BitmapImage(new Uri(GetProArtStyleIconUri(6,"s")??"../UIContent/ProArt/briveria_dwc_standard_mode_style_icon_pbp_02_s@3x.png", UriKind.RelativeOrAbsolute));
                    }
                }
                else if (PIPPBPStyle7.IsMouseOver)
                {
                    // Style 7 pairs with ImageSource20 and uses the same lookup-then-fallback
                    // pattern as style 6.
                    PIPPBPNumber = 7;
                    if (DeviceStatus.DeviceTheme == ThemeStyle.ROG) // ROG
                    {
                        ((MainViewModel)this.DataContext).ImageSource20 = new BitmapImage(new Uri(GetProArtStyleIconUri(7, "n")??"../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pbp_03_n@3x.png", UriKind.RelativeOrAbsolute));
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard) // STD
                    {
                        ((MainViewModel)this.DataContext).ImageSource20 = new BitmapImage(new Uri(GetProArtStyleIconUri(7, "h")??"../UIContent/STD/briveria_dwc_standard_mode_style_icon_pbp_03_s@3x.png", UriKind.RelativeOrAbsolute));
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt) // ProArt
                    {
                        ((MainViewModel)this.DataContext).ImageSource20 = new BitmapImage(new Uri(GetProArtStyleIconUri(7,"s")??"../UIContent/ProArt/briveria_dwc_standard_mode_style_icon_pbp_03_s@3x.png", UriKind.RelativeOrAbsolute));
                    }
                }
                else if (PIPPBPStyle8.IsMouseOver)
                {
                    // Style 8 is the last button tested, and it writes ImageSource25 rather than
                    // continuing the 14–20 sequence. Anything bound to this button's icon must
                    // read that property.
                    PIPPBPNumber = 8;
                    if (DeviceStatus.DeviceTheme == ThemeStyle.ROG) // ROG
                    {
                        ((MainViewModel)this.DataContext).ImageSource25 = new BitmapImage(new Uri(GetProArtStyleIconUri(8, "n") ?? "../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pbp_01_n@3x.png", UriKind.RelativeOrAbsolute));
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard) // STD
                    {
                        ((MainViewModel)this.DataContext).ImageSource25 = new BitmapImage(new Uri(GetProArtStyleIconUri(8, "h") ?? "../UIContent/STD/briveria_dwc_standard_mode_style_icon_pbp_01_s@3x.png", UriKind.RelativeOrAbsolute));
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt) // ProArt
                    {
                        ((MainViewModel)this.DataContext).ImageSource25 = new BitmapImage(new Uri(GetProArtStyleIconUri(8, "s") ?? "../UIContent/ProArt/briveria_dwc_standard_mode_style_icon_pbp_01_s@3x.png", UriKind.RelativeOrAbsolute));
                    }
                }
            }

            else
            {
                // The leave path restores the non-hover icon for whichever style was last recorded
                // on enter. Any number outside 1–8 matches no case and changes nothing.
                // PIPPBPNumber is not cleared here, so a second leave with no enter in between
                // rewrites the same icon again.
                switch (PIPPBPNumber)
                {
                    case 1:
                        // In this case the branch for the first theme restores the same path the
                        // hover branch set. The other two branches load a different file family
                        // from the one used on hover.
                        if (DeviceStatus.DeviceTheme == ThemeStyle.ROG) // ROG
                        {
                            ((MainViewModel)this.DataContext).ImageSource14 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_02_n@3x.png", UriKind.RelativeOrAbsolute));
                        }
                        else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard) // STD
                        {
                            ((MainViewModel)this.DataContext).ImageSource14 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_mode_style_icon_pip_quadrant_2_n@3x.png", UriKind.RelativeOrAbsolute));
                        }
                        else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt) // ProArt
                        {
                            ((MainViewModel)this.DataContext).ImageSource14 = new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_mode_style_icon_pip_quadrant_2_n@3x.png", UriKind.RelativeOrAbsolute));
                        }
                        break;
                    case 2:
                        if (DeviceStatus.DeviceTheme == ThemeStyle.ROG) // ROG
                        {
                            ((MainViewModel)this.DataContext).ImageSource15 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_01_n@3x.png", UriKind.RelativeOrAbsolute));
                        }
                        else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard) // STD
                        {
                            ((MainViewModel)this.DataContext).ImageSource15 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_mode_style_icon_pip_quadrant_1_n@3x.png", UriKind.RelativeOrAbsolute));
                        }
                        else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt) // ProArt
                        {
                            ((MainViewModel)this.DataContext).ImageSource15 = new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_mode_style_icon_pip_quadrant_1_n@3x.png", UriKind.RelativeOrAbsolute));
                        }
                        break;
                    case 3:
                        if (DeviceStatus.DeviceTheme == ThemeStyle.ROG) // ROG
                        {
                            ((MainViewModel)this.DataContext).ImageSource16 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_03_n@3x.png", UriKind.RelativeOrAbsolute));
                        }
                        else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard) // STD
                        {
                            ((MainViewModel)this.DataContext).ImageSource16 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_mode_style_icon_pip_quadrant_3_n@3x.png", UriKind.RelativeOrAbsolute));
                        }
                        else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt) // ProArt
                        {
                            ((MainViewModel)this.DataContext).ImageSource16 = new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_mode_style_icon_pip_quadrant_3_n@3x.png", UriKind.RelativeOrAbsolute));
                        }
                        break;
                    case 4:
                        if (DeviceStatus.DeviceTheme == ThemeStyle.ROG) // ROG
                        {
                            ((MainViewModel)this.DataContext).ImageSource17 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_04_n@3x.png", UriKind.RelativeOrAbsolute));
                        }
                        else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard) // STD
                        {
                            ((MainViewModel)this.DataContext).ImageSource17 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_mode_style_icon_pip_quadrant_4_n@3x.png", UriKind.RelativeOrAbsolute));
                        }
                        else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt) // ProArt
                        {
                            ((MainViewModel)this.DataContext).ImageSource17 = new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_mode_style_icon_pip_quadrant_4_n@3x.png", UriKind.RelativeOrAbsolute));
                        }
                        break;
                    case 5:
                        if (DeviceStatus.DeviceTheme == ThemeStyle.ROG) // ROG
                        {
                            ((MainViewModel)this.DataContext).ImageSource18 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pbp_01_n@3x.png", UriKind.RelativeOrAbsolute));
                        }
                        else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard) // STD
                        {
                            ((MainViewModel)this.DataContext).ImageSource18 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_mode_style_icon_pbp_1_n@3x.png", UriKind.RelativeOrAbsolute));
                        }
                        else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt) // ProArt
                        {
                            ((MainViewModel)this.DataContext).ImageSource18 = new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_mode_style_icon_pbp_1_n@3x.png", UriKind.RelativeOrAbsolute));
                        }
                        break;
                    // For styles 6 to 8 the leave path passes "n" to GetProArtStyleIconUri for
                    // every theme. The hover path varies the suffix per theme, so the lookup can
                    // return a different icon on leave than on enter.
                    case 6:
                        if (DeviceStatus.DeviceTheme == ThemeStyle.ROG) // ROG
                        {
                            ((MainViewModel)this.DataContext).ImageSource19 = new BitmapImage(new Uri(GetProArtStyleIconUri(6,"n")??"../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pbp_02_n@3x.png", UriKind.RelativeOrAbsolute));

                        }
                        else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard) // STD
                        {
                            ((MainViewModel)this.DataContext).ImageSource19 = new BitmapImage(new Uri(GetProArtStyleIconUri(6,"n")??"../UIContent/STD/briveria_dwc_mode_style_icon_pbp_2_n@3x.png", UriKind.RelativeOrAbsolute));
                        }
                        else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt) // ProArt
                        {
                            ((MainViewModel)this.DataContext).ImageSource19 = new BitmapImage(new Uri(GetProArtStyleIconUri(6,"n")??"../UIContent/ProArt/briveria_dwc_mode_style_icon_pbp_2_n@3x.png", UriKind.RelativeOrAbsolute));
                        }
                        break;
                    case 7:
                        if (DeviceStatus.DeviceTheme == ThemeStyle.ROG) // ROG
                        {
                            ((MainViewModel)this.DataContext).ImageSource20 = new BitmapImage(new Uri(GetProArtStyleIconUri(7,"n")??"../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pbp_03_n@3x.png", UriKind.RelativeOrAbsolute));
                        }
                        else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard) // STD
                        {
                            ((MainViewModel)this.DataContext).ImageSource20 = new BitmapImage(new Uri(GetProArtStyleIconUri(7,"n")??"../UIContent/STD/briveria_dwc_standard_mode_style_icon_pbp_02_n@3x.png", UriKind.RelativeOrAbsolute));
                        }
                        else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt) // ProArt
                        {
                            ((MainViewModel)this.DataContext).ImageSource20 = new BitmapImage(new Uri(GetProArtStyleIconUri(7, "n") ?? "../UIContent/ProArt/briveria_dwc_standard_mode_style_icon_pbp_02_n@3x.png", UriKind.RelativeOrAbsolute));
                        }
                        break;
                    case 8:
                        if (DeviceStatus.DeviceTheme == ThemeStyle.ROG) // ROG
                        {
                            ((MainViewModel)this.DataContext).ImageSource25 = new BitmapImage(new Uri(GetProArtStyleIconUri(8, "n") ?? "../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pbp_01_n@3x.png", UriKind.RelativeOrAbsolute));
                        }
                        else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard) // STD
                        {
                            ((MainViewModel)this.DataContext).ImageSource25 = new BitmapImage(new Uri(GetProArtStyleIconUri(8, "n") ?? "../UIContent/STD/briveria_dwc_mode_style_icon_pbp_1_n@3x.png", UriKind.RelativeOrAbsolute));
                        }
                        else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt) // ProArt
                        {
                            ((MainViewModel)this.DataContext).ImageSource25 = new BitmapImage(new Uri(GetProArtStyleIconUri(8, "n") ?? "../UIContent/ProArt/briveria_dwc_mode_style_icon_pbp_1_n@3x.png", UriKind.RelativeOrAbsolute));
                        }

                        break;

                }
            }
        }


        private void PIPPBP_Enter(object sender, MouseEventArgs e)
        {
            // Passing true selects the hover branch. Which button raised the event is worked out
            // inside from IsMouseOver, not from sender.
            CheckPIPPBPBTNEnter(true);
        }





        /// <summary>
        /// PIP/PBP set button status changed
        /// </summary>
        private void PIPPBP_Leave(object sender, MouseEventArgs e)
        {
            // First restores the icon of the style recorded by the last enter.
            CheckPIPPBPBTNEnter(false);

            // Runs after the reset, so any image it assigns to the same properties is what remains
            // on screen. Swapping the two calls would let the reset overwrite it.
            CheckPIPPBPBTNSelect();
        }


        /// <summary>
        /// When Radio Button for MultiFrame selected
        /// </summary>
        private void MultiFrame_Checked(object sender, RoutedEventArgs e)
        {



            // Exactly one of the three feature grids is enabled and visible at a time. The other
            // two are disabled as well as hidden, so they cannot take input. PIPPBP_Checked and
            // KVM_Checked apply the matching settings for their own grid, and all three handlers
            // must be kept in step when a control is added.
            MultiFrameGrid.IsEnabled = true;
            PIPPBPGrid.IsEnabled = false;
            KVMGrid.IsEnabled = false;
            MultiFrameGrid.Visibility = Visibility.Visible;
            PIPPBPGrid.Visibility = Visibility.Hidden;
            KVMGrid.Visibility = Visibility.Hidden;



            // The header label, feature checkbox and apply button follow the same one-of-three
            // pattern as the grids.
            LabelMultiFrame.Visibility = Visibility.Visible;
            LabelPIPPBP.Visibility = Visibility.Hidden;
            LabelKVM.Visibility = Visibility.Hidden;

            // Only two feature checkboxes are toggled by these radio handlers; the KVM mode has
            // none among them.
            MultiFrameCB.Visibility = Visibility.Visible;
            PIPPBPCB.Visibility = Visibility.Hidden;

            MultiFrameApplyBtn.Visibility = Visibility.Visible;
            PIPPBPApplyBtn.Visibility = Visibility.Hidden;
            KVMApplyBtn.Visibility = Visibility.Hidden;

            // The message label is shown only in MultiFrame mode; the other two radio handlers
            // hide it.
            LabelMultiFrameMessage1.Visibility = Visibility.Visible;


            // Hidden keeps the drag panel's layout space. PIPPBP_Checked uses Collapsed instead,
            // which removes the panel from layout.
            PIPDragPanel.Visibility = Visibility.Hidden;

        }


        /// <summary>
        /// When Radio button for PIP/PBP function selected

        /// </summary>
        private void PIPPBP_Checked(object sender, RoutedEventArgs e)
        {

            // Same pattern as MultiFrame_Checked, with the PIP/PBP grid, label, checkbox and apply
            // button as the active set.
            MultiFrameGrid.IsEnabled = false;
            PIPPBPGrid.IsEnabled = true;
            KVMGrid.IsEnabled = false;
            MultiFrameGrid.Visibility = Visibility.Hidden;
            PIPPBPGrid.Visibility = Visibility.Visible;
            KVMGrid.Visibility = Visibility.Hidden;



            LabelMultiFrame.Visibility = Visibility.Hidden;
            LabelPIPPBP.Visibility = Visibility.Visible;
            LabelKVM.Visibility = Visibility.Hidden;

            MultiFrameCB.Visibility = Visibility.Hidden;
            PIPPBPCB.Visibility = Visibility.Visible;

            MultiFrameApplyBtn.Visibility = Visibility.Hidden;
            PIPPBPApplyBtn.Visibility = Visibility.Visible;
            KVMApplyBtn.Visibility = Visibility.Hidden;


            LabelMultiFrameMessage1.Visibility = Visibility.Hidden;


            // Collapsed rather than Hidden, so the panel takes no layout space in this mode. Code
            // that shows it again must set Visible explicitly.
            PIPDragPanel.Visibility = Visibility.Collapsed;


        }

        /// <summary>
        /// When Radio Button is selected for SmartKVM function

        /// </summary>
        private void KVM_Checked(object sender, RoutedEventArgs e)
        {
            // Same pattern again, with the KVM grid and label as the active set.
            MultiFrameGrid.IsEnabled = false;
            PIPPBPGrid.IsEnabled = false;
            KVMGrid.IsEnabled = true;
            MultiFrameGrid.Visibility = Visibility.Hidden;
            PIPPBPGrid.Visibility = Visibility.Hidden;
            KVMGrid.Visibility = Visibility.Visible;

            LabelMultiFrame.Visibility = Visibility.Hidden;
            LabelPIPPBP.Visibility = Visibility.Hidden;
            LabelKVM.Visibility = Visibility.Visible;

            // Both feature checkboxes are hidden, since neither belongs to the KVM mode.
            MultiFrameCB.Visibility = Visibility.Hidden;
            PIPPBPCB.Visibility = Visibility.Hidden;

            MultiFrameApplyBtn.Visibility = Visibility.Hidden;
            PIPPBPApplyBtn.Visibility = Visibility.Hidden;
            // The KVM apply button is the only control here whose visibility depends on the
            // device. It stays hidden when DeviceStatus.Series equals the ProductLine value
            // tested, and is shown for every other series.
            KVMApplyBtn.Visibility = DeviceStatus.Series == ProductLine.ProArt ? Visibility.Hidden : Visibility.Visible;


            LabelMultiFrameMessage1.Visibility = Visibility.Hidden;


            PIPDragPanel.Visibility = Visibility.Hidden;

        }




        /// <summary>
        /// When MultiFrame checkbox enable, UI status change to valid
        /// </summary>
        private void SetMultiFrameStyleStatus(bool isEnable)
        {
            // All thirteen MultiFrame style buttons share one enabled state. A new style button
            // must be added here, or it will stay clickable while the feature is off.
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
        /// When MultiFrame checkbox checked, Icon and value update
        /// </summary>
        private void MultiFrameFunc_Checked(object sender, RoutedEventArgs e)
        {
            // The flag is set before the window is created, so anything reading UserVariables
            // during construction sees the feature as on.
            UserVariables.UIsEnableMFrame = true;
            SetMultiFrameStyleStatus(true);
            SetMultiFrameSwitchStatus(true);
            // A new MultiFrameWindow is built on every check. It receives this page, the screen
            // count from DisplayVariables and the current MultiFrameValue. The field is
            // overwritten, so only the latest window can be closed through it.
            multiFrameWindows = new MultiFrameWindow(this, DisplayVariables.AllScreensCnt, MultiFrameValue);
            multiFrameWindows.Show();
            // Tracks whether the window in multiFrameWindows is open; the unchecked handler clears
            // it after closing.
            isMultiFrameWindowShow = true;
            Log.Information("[DisplayWidgetCenter::MultiFrame_Checked] MultiFrame ON !");
        }


        /// <summary>
        /// When MultiFrame checkbox unchecked, update UI display and MultiFrame value, close MultiFrame main window
        /// </summary>
        private void MultiFrameFunc_Unchecked(object sender, RoutedEventArgs e)
        {
            // Reverses MultiFrameFunc_Checked step by step: flag, style buttons, switch, then the
            // window.
            UserVariables.UIsEnableMFrame = false;
            SetMultiFrameStyleStatus(false);
            SetMultiFrameSwitchStatus(false);
            // Closes the window that the checked handler stored in multiFrameWindows.
            multiFrameWindows.Close();
            isMultiFrameWindowShow = false;
            Log.Information("[DisplayWidgetCenter::MultiFrame_Checked] MultiFrame OFF !");

        }

        /// <summary>
        /// When PIPPBP checkbox enable, update UI display and Icon status
        /// </summary>
        private void SetPIPPBPStyleStatus(bool isEnable)
        {
            // All eight PIP/PBP style buttons get the same state. Styles 6, 7 and 8 can then be
            // adjusted by the support-status calls that follow in PIPPBPFunc_Checked.
            PIPPBPStyle1.IsEnabled = isEnable;
            PIPPBPStyle2.IsEnabled = isEnable;
            PIPPBPStyle3.IsEnabled = isEnable;
            PIPPBPStyle4.IsEnabled = isEnable;
            PIPPBPStyle5.IsEnabled = isEnable;
            PIPPBPStyle6.IsEnabled = isEnable;
            PIPPBPStyle7.IsEnabled = isEnable;
            PIPPBPStyle8.IsEnabled = isEnable;

        }

        /// <summary>
        /// When checked PIPPBP function, update related icon and UI display
        /// </summary>
        private void PIPPBPFunc_Checked(object sender, RoutedEventArgs e)
        {
            // Order matters: every style button is enabled first, and only then do
            // SetPBPStyle67SupportStatus and SetPBPStyle8SupportStatus receive the per-style
            // support flags. Within this method nothing after them touches those buttons again, so
            // the blanket enable does not overwrite their settings.
            UserVariables.UIsEnablePIPPBP = true;
            SetPIPPBPStyleStatus(true);
            SetPBPStyle67SupportStatus(isStyle6Supported, isStyle7Supported);
            SetPBPStyle8SupportStatus(isStyle8Supported);
            SetPIPPBPSwitchStatus(true);
            // Runs last among the UI steps, after the buttons and the switch are in their on
            // state.
            CheckPIPPBPBTNSelect();

            Log.Information("[DisplayWidgetCenter::PIPPBPFunc_Checked] PIPPBP ON !");
            // Records one count in a monthly bucket under the PIP/PBP label with "ON". The
            // unchecked handler sends the matching "OFF".
            AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "MultiScreen-PIP/PBP", "ON", "", 1);
        }

        /// <summary>
        /// When unchecked PIPPBP function, update UI display 
        /// </summary>
        private void PIPPBPFunc_Unchecked(object sender, RoutedEventArgs e)
        {
            // Turning PIP/PBP off clears the UI before touching the monitor. The style buttons are
            // disabled, the first button and the config buttons hidden, the switch updated and any
            // drag stopped.
            UserVariables.UIsEnablePIPPBP = false;

            SetPIPPBPStyleStatus(false);

            PIPPBPBTN1.Visibility = Visibility.Hidden;
            SetAllPIPPBPConfigBTNHide();
            SetPIPPBPSwitchStatus(false);
            StopPIPDrag();
            // Both locals start at 0. If GetPxPMode leaves currentMode unchanged, it still reads 0
            // and the write below is skipped.
            uint currentValue = 0u;
            uint currentMode = 0u;
            vcpAPI.GetPxPMode(hMonitor, ref currentMode, ref currentValue);
            // The monitor is written only when it reports a mode other than 0. For example, a
            // reported mode of 2 leads to SetPxPMode(hMonitor, 0), while a reported 0 leads to no
            // write at all.
            if (currentMode != 0u)
            {
                vcpAPI.SetPxPMode(hMonitor, 0u);
            }
            Log.Information("[DisplayWidgetCenter::PIPPBPFunc_Checked] PIPPBP OFF !");
            AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "MultiScreen-PIP/PBP", "OFF", "", 1);

        }


        /// <summary>
        /// When Radio Button for KVM function selected

        /// </summary>
        private void KVMFunc_Checked(object sender, RoutedEventArgs e)
        {
            // Dispatcher.Invoke runs the delegate synchronously on the dispatcher's thread. The
            // SmartKVM grid is therefore visible and SetKVMGrid hidden before the monitor command
            // below is sent.
            Dispatcher.Invoke(delegate
            {
                SmartKVMGrid.Visibility = Visibility.Visible;
                SetKVMGrid.Visibility = Visibility.Hidden;

            }
                );
            // The two support flags are checked in order. SmartKVM support writes KVM mode 1 even
            // when AutoKVM is also supported, and AutoKVM alone writes 4. With neither flag set,
            // no mode is written, but the rest of the method still runs.
            if (DisplayVariables.IsSupportSmartKVM)
            {
                vcpAPI.SetKVMMode(hMonitor, 1u);
            }
            else if (DisplayVariables.IsSupportAutoKVM)
            {
                vcpAPI.SetKVMMode(hMonitor, 4u);
            }
            // The keyboard hook is stopped only if its KVM hook has started; otherwise the Stop
            // call is skipped.
            if (keyBoardHook.IsKVMHookStart)
            {
                keyBoardHook.Stop();
            }
            Log.Information("[DisplayWidgetCenter::KVMFunc_Checked] Enable SmartKVM !");
            // Sent whichever branch above ran, including when no KVM mode was written.
            AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "MultiScreen-SmartKVM", "ON", "", 1);

        }


    }
}
