/*
 * Updates how the multi-screen page's three feature switches (multi-frame, PIP/PBP and KVM) look
 * when each is turned on or off, and marks the selected PIP/PBP style. Each public
 * Set...SwitchStatus method first calls its matching image-source helper and then branches on
 * DeviceStatus.DeviceTheme. Depending on the theme, it either writes the icons of checked styles
 * into the MainViewModel held in DataContext or restyles the blank placeholder panels with a fixed
 * opacity and background. Every step reads or writes WPF controls, so these calls belong on the UI
 * thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Forms;

namespace DisplayWidgetCenter
{
    public partial class MultiScreen : BasePage
    {
        /// <summary>
        /// Applies the multi-frame switch state. When enabled under ROG, each checked style gets
        /// its "_s" icon. When enabled under Standard or ProArt, the three blank panels are
        /// recoloured. When disabled, only the panels of Standard and ProArt change. Any other
        /// theme value leaves everything after the helper call untouched.
        /// </summary>
        public void SetMultiFrameSwitchStatus(bool isEnable)
        {
            // Runs before the theme-specific code, so any ImageSource the branches below assign
            // replaces whatever this call set for the same property.
            this.SetMultiFrameImageSource(isEnable);

            // Neither branch undoes the other's panel styling, so the visible look is whatever the
            // most recent call applied.
            if (isEnable)
            {
                // Under ROG, only icons change; the MultiFrameBlank panels are not styled in this
                // path.
                if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                {
                    // IsChecked is a nullable bool, so comparing with true skips both false and
                    // null (indeterminate). Each style is tested independently, so every checked
                    // style gets its icon, and unchecked ones keep what the helper gave them. The
                    // cast expects DataContext to be a MainViewModel; any other object yields
                    // null, and the assignment then throws NullReferenceException.
                    if (MultiFrameStyle1.IsChecked == true)
                    {
                        (this.DataContext as MainViewModel).ImageSource1 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_01_s@3x.png", UriKind.RelativeOrAbsolute));
                    }

                    if (MultiFrameStyle2.IsChecked == true)
                    {
                        (this.DataContext as MainViewModel).ImageSource2 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_02_s@3x.png", UriKind.RelativeOrAbsolute));
                    }

                    if (MultiFrameStyle3.IsChecked == true)
                    {
                        (this.DataContext as MainViewModel).ImageSource3 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_03_s@3x.png", UriKind.RelativeOrAbsolute));
                    }

                    if (MultiFrameStyle4.IsChecked == true)
                    {
                        (this.DataContext as MainViewModel).ImageSource4 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_04_s@3x.png", UriKind.RelativeOrAbsolute));
                    }

                    // Style numbers and icon file numbers do not run in step from here on: style 5
                    // loads icon 11, style 6 loads 12, styles 7 and 8 load 05 and 06, style 9
                    // loads 08, style 10 loads 07, style 11 loads 09, style 12 loads 13 and style
                    // 13 loads 10. Keep this mapping when adding or reordering styles.
                    if (MultiFrameStyle5.IsChecked == true)
                    {
                        (this.DataContext as MainViewModel).ImageSource5 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_11_s@3x.png", UriKind.RelativeOrAbsolute));
                    }

                    if (MultiFrameStyle6.IsChecked == true)
                    {
                        (this.DataContext as MainViewModel).ImageSource6 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_12_s@3x.png", UriKind.RelativeOrAbsolute));
                    }

                    if (MultiFrameStyle7.IsChecked == true)
                    {
                        (this.DataContext as MainViewModel).ImageSource7 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_05_s@3x.png", UriKind.RelativeOrAbsolute));
                    }

                    if (MultiFrameStyle8.IsChecked == true)
                    {
                        (this.DataContext as MainViewModel).ImageSource8 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_06_s@3x.png", UriKind.RelativeOrAbsolute));
                    }

                    if (MultiFrameStyle9.IsChecked == true)
                    {
                        (this.DataContext as MainViewModel).ImageSource9 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_08_s@3x.png", UriKind.RelativeOrAbsolute));
                    }

                    if (MultiFrameStyle10.IsChecked == true)
                    {
                        (this.DataContext as MainViewModel).ImageSource10 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_07_s@3x.png", UriKind.RelativeOrAbsolute));
                    }

                    if (MultiFrameStyle11.IsChecked == true)
                    {
                        (this.DataContext as MainViewModel).ImageSource11 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_09_s@3x.png", UriKind.RelativeOrAbsolute));
                    }

                    if (MultiFrameStyle12.IsChecked == true)
                    {
                        (this.DataContext as MainViewModel).ImageSource12 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_13_s@3x.png", UriKind.RelativeOrAbsolute));
                    }

                        if (MultiFrameStyle13.IsChecked == true)
                    {
                        (this.DataContext as MainViewModel).ImageSource13 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_10_s@3x.png", UriKind.RelativeOrAbsolute));
                    }
                }
                else
                {
                    // Reached only while enabled and not ROG. A theme that is neither Standard nor
                    // ProArt changes nothing here.
                    if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                    {
                        // Standard shows the enabled panels at half opacity (0.5), compared with
                        // 0.05 when disabled.
                        MultiFrameBlank1.Opacity = 0.5;
                        MultiFrameBlank2.Opacity = 0.5;
                        MultiFrameBlank3.Opacity = 0.5;

                        // Each panel gets its own new SolidColorBrush rather than one shared
                        // instance. ColorConverter.ConvertFromString parses the "#rrggbb" text on
                        // every call.
                        MultiFrameBlank1.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cce4ff"));
                        MultiFrameBlank2.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cce4ff"));
                        MultiFrameBlank3.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cce4ff"));
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                    {
                        // ProArt keeps the same background colour in both states and signals the
                        // state through opacity alone: 1 when enabled, 0.8 when disabled.
                        MultiFrameBlank1.Opacity = 1;
                        MultiFrameBlank2.Opacity = 1;
                        MultiFrameBlank3.Opacity = 1;

                        MultiFrameBlank1.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#17191e")); 
                        MultiFrameBlank2.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#17191e"));
                        MultiFrameBlank3.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#17191e"));
                    }

                }
            }
            else
            {
                // When disabled, ROG receives no panel or icon changes here beyond what
                // SetMultiFrameImageSource did.
                if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                {
                    MultiFrameBlank1.Opacity = 0.05;
                    MultiFrameBlank2.Opacity = 0.05;
                    MultiFrameBlank3.Opacity = 0.05;

                    MultiFrameBlank1.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                    MultiFrameBlank2.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                    MultiFrameBlank3.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                }
                else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                {
                    // The ProArt colour matches the enabled branch, so toggling only moves opacity
                    // between 1 and 0.8.
                    MultiFrameBlank1.Opacity = 0.8;
                    MultiFrameBlank2.Opacity = 0.8;
                    MultiFrameBlank3.Opacity = 0.8;

                    MultiFrameBlank1.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#17191e"));
                    MultiFrameBlank2.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#17191e"));
                    MultiFrameBlank3.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#17191e"));
                }
            }
        }

        /// <summary>
        /// Applies the PIP/PBP switch state. Enabling restyles the ProArt panel and then refreshes
        /// the support-dependent PBP styles 6–8. Disabling, under ROG, swaps each checked style to
        /// its "d_on" icon; under ProArt it dims PIPPBPBlank2.
        /// </summary>
        public void SetPIPPBPSwitchStatus(bool isEnable)
        {
            // Called first, so the support checks and icon overrides below take precedence over
            // what it sets.
            this.SetPIPPBPImageSource(isEnable);

            if (isEnable)
            {
                // The ROG and Standard branches are empty, so enabling changes nothing here for
                // them; only ProArt restyles a panel.
                if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                {
                }
                else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                {
                }
                else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                {
                    // Only the second PIP/PBP blank panel is styled. It goes to full opacity,
                    // compared with 0.8 when disabled.
                    PIPPBPBlank2.Opacity = 1;

                    PIPPBPBlank2.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#17191e"));
                }

                // Runs for every theme after the theme branch. The support flags are instance
                // fields, so their values must be set before this method is called, or the styles
                // are marked using whatever they currently hold.
                this.SetPBPStyle67ImageStyleStatus(this.isStyle6Supported, this.isStyle7Supported);

                this.SetPBPStyle8ImageStyleStatus(this.isStyle8Supported);
            }
            else
            {
                // Each checked style is handled independently. Styles 1–4 map to ImageSource14–17
                // with the PIP icons in the order 02, 01, 03, 04, and style 5 maps to
                // ImageSource18.
                if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                {
                    if (PIPPBPStyle1.IsChecked == true)
                    {
                        (this.DataContext as MainViewModel).ImageSource14 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_02_d_on@3x.png", UriKind.RelativeOrAbsolute));
                    }

                    if (PIPPBPStyle2.IsChecked == true)
                    {
                        (this.DataContext as MainViewModel).ImageSource15 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_01_d_on@3x.png", UriKind.RelativeOrAbsolute));
                    }

                    if (PIPPBPStyle3.IsChecked == true)
                    {
                        (this.DataContext as MainViewModel).ImageSource16 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_03_d_on@3x.png", UriKind.RelativeOrAbsolute));
                    }

                    if (PIPPBPStyle4.IsChecked == true)
                    {
                        (this.DataContext as MainViewModel).ImageSource17 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_04_d_on@3x.png", UriKind.RelativeOrAbsolute));
                    }

                    if (PIPPBPStyle5.IsChecked == true)
                    {
                        (this.DataContext as MainViewModel).ImageSource18 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pbp_01_d_on@3x.png", UriKind.RelativeOrAbsolute));
                    }

                    // If GetProArtStyleIconUri returns null, the ?? operator falls back to the
                    // fixed ROG path, so the Uri constructor never receives null from this
                    // expression.
                    if (PIPPBPStyle6.IsChecked == true)
                    {
                        (this.DataContext as MainViewModel).ImageSource19 = new BitmapImage(new Uri(GetProArtStyleIconUri(6, "d_on") ?? "../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pbp_02_d_on@3x.png", UriKind.RelativeOrAbsolute));
                    }

                    if (PIPPBPStyle7.IsChecked == true)
                    {
                        (this.DataContext as MainViewModel).ImageSource20 = new BitmapImage(new Uri(GetProArtStyleIconUri(7, "d_on") ?? "../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pbp_03_d_on@3x.png", UriKind.RelativeOrAbsolute));
                    }

                    // Style 8 writes ImageSource25 rather than a continuation of 19 and 20. Its
                    // fallback is the same pbp_01 file that style 5 uses.
                    if (PIPPBPStyle8.IsChecked == true)
                    {
                        (this.DataContext as MainViewModel).ImageSource25 = new BitmapImage(new Uri(GetProArtStyleIconUri(8, "d_on") ?? "../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pbp_01_d_on@3x.png", UriKind.RelativeOrAbsolute));
                    }
                }
                else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                {
                }
                else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                {
                    PIPPBPBlank2.Opacity = 0.8;

                    PIPPBPBlank2.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#17191e"));
                }
            }
        }

        /// <summary>
        /// Applies the KVM switch state. Enabling does nothing beyond SetKVMImageSource for any
        /// theme. Disabling sets the checked hotkey icons for Standard and ProArt.
        /// </summary>
        public void SetKVMSwitchStatus(bool isEnable)
        {
            // This helper is the only work done when isEnable is true, since every theme branch in
            // the enabled path is empty.
            this.SetKVMImageSource(isEnable);

            if (isEnable)
            {
                if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                {

                }
                else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                {

                }
                else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                {
                }
            }
            else
            {
                // Under ROG, disabling also leaves the hotkey icons to SetKVMImageSource alone.
                if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                {

                }
                else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                {
                    // Ctrl and Alt share the icon_1 image, while Shift and Left share icon_2. Each
                    // checkbox maps to its own property, from ImageSource21 for Ctrl to
                    // ImageSource24 for Left.
                    if (CtrlCB.IsChecked == true)
                    {
                        (this.DataContext as MainViewModel).ImageSource21 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_1_s@3x.png", UriKind.RelativeOrAbsolute));
                    }

                    if (AltCB.IsChecked == true)
                    {
                        (this.DataContext as MainViewModel).ImageSource22 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_1_s@3x.png", UriKind.RelativeOrAbsolute));
                    }

                    if (ShiftCB.IsChecked == true)
                    {
                        (this.DataContext as MainViewModel).ImageSource23 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_2_s@3x.png", UriKind.RelativeOrAbsolute));
                    }

                    if (LeftCB.IsChecked == true)
                    {
                        (this.DataContext as MainViewModel).ImageSource24 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_2_s@3x.png", UriKind.RelativeOrAbsolute));
                    }
                }
                else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                {
                    // Same file names and property mapping as the Standard branch, loaded from the
                    // ProArt folder instead of the STD folder.
                    if (CtrlCB.IsChecked == true)
                    {
                        (this.DataContext as MainViewModel).ImageSource21 = new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_hotkey_bg_icon_1_s@3x.png", UriKind.RelativeOrAbsolute));
                    }

                    if (AltCB.IsChecked == true)
                    {
                        (this.DataContext as MainViewModel).ImageSource22 = new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_hotkey_bg_icon_1_s@3x.png", UriKind.RelativeOrAbsolute));
                    }

                    if (ShiftCB.IsChecked == true)
                    {
                        (this.DataContext as MainViewModel).ImageSource23 = new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_hotkey_bg_icon_2_s@3x.png", UriKind.RelativeOrAbsolute));
                    }

                    if (LeftCB.IsChecked == true)
                    {
                        (this.DataContext as MainViewModel).ImageSource24 = new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_hotkey_bg_icon_2_s@3x.png", UriKind.RelativeOrAbsolute));
                    }
                }
            }
        }

        /// <summary>
        /// Reveals the button of the selected PIP/PBP style and, under ROG, swaps that style's icon
        /// to its "_s" variant. Because this is an else-if chain, only the first checked style from
        /// 1 to 8 is handled. If none is checked, nothing changes. Buttons are never hidden here.
        /// </summary>
        private void CheckPIPPBPBTNSelect()
        {
            // Style 1 takes priority: if it is checked, styles 2–8 are not examined even if they
            // are checked too.
            if (PIPPBPStyle1.IsChecked == true)
            {
                // Visibility is set regardless of theme. Only the icon swap inside depends on ROG.
                PIPPBPBTN1.Visibility = Visibility.Visible;

                if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                {
                    (this.DataContext as MainViewModel).ImageSource14 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_02_s@3x.png", UriKind.RelativeOrAbsolute));
                }
            }
            else if (PIPPBPStyle2.IsChecked == true)
            {
                PIPPBPBTN2.Visibility = Visibility.Visible;
                if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                {
                    (this.DataContext as MainViewModel).ImageSource15 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_01_s@3x.png", UriKind.RelativeOrAbsolute));
                }
            }
            else if (PIPPBPStyle3.IsChecked == true)
            {
                PIPPBPBTN3.Visibility = Visibility.Visible;
                if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                {
                    (this.DataContext as MainViewModel).ImageSource16 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_03_s@3x.png", UriKind.RelativeOrAbsolute));
                }
            }
            else if (PIPPBPStyle4.IsChecked == true)
            {
                PIPPBPBTN4.Visibility = Visibility.Visible;
                if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                {
                    (this.DataContext as MainViewModel).ImageSource17 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_04_s@3x.png", UriKind.RelativeOrAbsolute));
                }
            }
            else if (PIPPBPStyle5.IsChecked == true)
            {
                PIPPBPBTN5.Visibility = Visibility.Visible;
                if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                {
                    (this.DataContext as MainViewModel).ImageSource18 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pbp_01_s@3x.png", UriKind.RelativeOrAbsolute));
                }
            }
            else if (PIPPBPStyle6.IsChecked == true)
            {
                // Styles 6, 7 and 8 try GetProArtStyleIconUri with "s" first and fall back to the
                // fixed ROG "_s" path when it returns null. Styles 1–5 always use their fixed
                // paths.
                PIPPBPBTN6.Visibility = Visibility.Visible;
                if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                {
                    (this.DataContext as MainViewModel).ImageSource19 = new BitmapImage(new Uri(GetProArtStyleIconUri(6, "s") ?? "../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pbp_02_s@3x.png", UriKind.RelativeOrAbsolute));
                }
            }
            else if (PIPPBPStyle7.IsChecked == true)
            {
                PIPPBPBTN7.Visibility = Visibility.Visible;
                if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                {
                    (this.DataContext as MainViewModel).ImageSource20 = new BitmapImage(new Uri(GetProArtStyleIconUri(7, "s") ?? "../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pbp_03_s@3x.png", UriKind.RelativeOrAbsolute));
                }
            }
            else if (PIPPBPStyle8.IsChecked == true)
            {
                PIPPBPBTN8.Visibility = Visibility.Visible;
                if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                {
                    (this.DataContext as MainViewModel).ImageSource25 = new BitmapImage(new Uri(GetProArtStyleIconUri(8, "s") ?? "../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pbp_01_s@3x.png", UriKind.RelativeOrAbsolute));
                }
            }
        }
    }
}
