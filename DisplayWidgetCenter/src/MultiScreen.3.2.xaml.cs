/*
 * Drives the themed look of the multi-screen page's three feature switches: multi-frame layouts,
 * PIP/PBP styles and KVM hotkeys. Each public Set...SwitchStatus method first calls its matching
 * image-source setter. Then, depending on DeviceStatus.DeviceTheme, it either swaps icons on the
 * MainViewModel held in DataContext for the options whose toggle is checked, or recolors the blank
 * placeholder panels. The icon chosen depends on the checked state of the style toggles at call
 * time, so those states should be final before a switch method runs. CheckPIPPBPBTNSelect reveals
 * the action button of the first checked PIP/PBP style.
 */
using DisplayWidgetCenter;
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Management;
using System.Runtime.Serialization.Json;
using System.Security.Policy;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using static System.Net.Mime.MediaTypeNames;
using static System.Net.WebRequestMethods;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// MultiScreen.xaml 的交互逻辑
    /// </summary>
    public partial class MultiScreen : BasePage
    {
        /// <summary>
        /// 设置多画面开关状态
        /// </summary>
        /// <param name="isEnable">开关状态</param>
        public void SetMultiFrameSwitchStatus(bool isEnable)
        {
            // If this call writes the same view-model image properties, the theme branches below
            // replace them for checked styles, so keep this call first.
            SetMultiFrameImageSource(isEnable);

            // Only the enabled state touches ROG icons. When disabled, ROG gets nothing beyond the
            // call above, and a theme other than ROG, Standard or ProArt gets nothing in either
            // state.
            if (isEnable)
            {
                // Under ROG each checked style is handled by its own independent if, so several
                // checked toggles each get their selected (_s) icon, and unchecked styles keep
                // their current image. GetValueOrDefault treats an indeterminate (null) IsChecked
                // as unchecked.
                if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                {
                    // DataContext must be a MainViewModel: the cast throws for any other type, and
                    // a null DataContext fails on the property set.
                    if (MultiFrameStyle1.IsChecked.GetValueOrDefault())
                    {
                        ((MainViewModel)DataContext).ImageSource1 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_01_s@3x.png", UriKind.Relative));
                    }

                    if (MultiFrameStyle2.IsChecked.GetValueOrDefault())
                    {
                        ((MainViewModel)DataContext).ImageSource2 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_02_s@3x.png", UriKind.Relative));
                    }

                    if (MultiFrameStyle3.IsChecked.GetValueOrDefault())
                    {
                        ((MainViewModel)DataContext).ImageSource3 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_03_s@3x.png", UriKind.Relative));
                    }

                    if (MultiFrameStyle4.IsChecked.GetValueOrDefault())
                    {
                        ((MainViewModel)DataContext).ImageSource4 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_04_s@3x.png", UriKind.Relative));
                    }

                    // From style 5 on, the icon number no longer follows the style index. Styles 5
                    // and 6 use icons 11 and 12, styles 7 to 11 use 05, 06, 08, 07 and 09, and
                    // styles 12 and 13 use 13 and 10. Check this pairing before renaming assets.
                    if (MultiFrameStyle5.IsChecked.GetValueOrDefault())
                    {
                        ((MainViewModel)DataContext).ImageSource5 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_11_s@3x.png", UriKind.Relative));
                    }

                    if (MultiFrameStyle6.IsChecked.GetValueOrDefault())
                    {
                        ((MainViewModel)DataContext).ImageSource6 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_12_s@3x.png", UriKind.Relative));
                    }

                    if (MultiFrameStyle7.IsChecked.GetValueOrDefault())
                    {
                        ((MainViewModel)DataContext).ImageSource7 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_05_s@3x.png", UriKind.Relative));
                    }

                    if (MultiFrameStyle8.IsChecked.GetValueOrDefault())
                    {
                        ((MainViewModel)DataContext).ImageSource8 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_06_s@3x.png", UriKind.Relative));
                    }

                    if (MultiFrameStyle9.IsChecked.GetValueOrDefault())
                    {
                        ((MainViewModel)DataContext).ImageSource9 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_08_s@3x.png", UriKind.Relative));
                    }

                    if (MultiFrameStyle10.IsChecked.GetValueOrDefault())
                    {
                        ((MainViewModel)DataContext).ImageSource10 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_07_s@3x.png", UriKind.Relative));
                    }

                    if (MultiFrameStyle11.IsChecked.GetValueOrDefault())
                    {
                        ((MainViewModel)DataContext).ImageSource11 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_09_s@3x.png", UriKind.Relative));
                    }

                    if (MultiFrameStyle12.IsChecked.GetValueOrDefault())
                    {
                        ((MainViewModel)DataContext).ImageSource12 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_13_s@3x.png", UriKind.Relative));
                    }

                    if (MultiFrameStyle13.IsChecked.GetValueOrDefault())
                    {
                        ((MainViewModel)DataContext).ImageSource13 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_10_s@3x.png", UriKind.Relative));
                    }
                }
                else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                {
                    // When Standard is enabled, the three blank panels become half-transparent
                    // light blue. In the disabled branch they drop to 0.05 opacity on black.
                    MultiFrameBlank1.Opacity = 0.5;
                    MultiFrameBlank2.Opacity = 0.5;
                    MultiFrameBlank3.Opacity = 0.5;

                    // ConvertFromString returns object, hence the cast to Color. A fresh brush is
                    // built for each panel on every call.
                    MultiFrameBlank1.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cce4ff"));
                    MultiFrameBlank2.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cce4ff"));
                    MultiFrameBlank3.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cce4ff"));
                }
                else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                {
                    // ProArt uses the same #17191e fill whether enabled or not, so only opacity
                    // marks the state: 1 here and 0.8 when disabled.
                    MultiFrameBlank1.Opacity = 1;
                    MultiFrameBlank2.Opacity = 1;
                    MultiFrameBlank3.Opacity = 1;

                    MultiFrameBlank1.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#17191e"));
                    MultiFrameBlank2.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#17191e"));
                    MultiFrameBlank3.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#17191e"));
                }
            }
            else
            {
                // When disabled, only Standard and ProArt restyle the blanks. ROG leaves the
                // multi-frame icons as they stand after the image-source call.
                if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                {
                    // At 0.05 opacity the black fill is barely visible, which is the off look for
                    // Standard.
                    MultiFrameBlank1.Opacity = 0.05;
                    MultiFrameBlank2.Opacity = 0.05;
                    MultiFrameBlank3.Opacity = 0.05;

                    MultiFrameBlank1.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                    MultiFrameBlank2.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                    MultiFrameBlank3.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                }
                else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                {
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
        /// 设置PIP/PBP开关状态
        /// </summary>
        /// <param name="isEnable">开关状态</param>
        public void SetPIPPBPSwitchStatus(bool isEnable)
        {
            // As with multi-frame, the image-source call comes first, so the theme-specific
            // assignments below are applied last.
            SetPIPPBPImageSource(isEnable);

            if (isEnable)
            {
                // When enabled, only ProArt restyles the two blank panels. Standard and ROG leave
                // them untouched here.
                if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                {
                    PIPPBPBlank1.Opacity = 1;
                    PIPPBPBlank2.Opacity = 1;

                    PIPPBPBlank1.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#17191e"));
                    PIPPBPBlank2.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#17191e"));
                }

                // Runs for every theme whenever the switch is on and uses whatever value
                // maxSupportMode holds at this moment.
                SetPBPStyle67ImageStyleStatus(maxSupportMode);
            }
            else
            {
                // When disabled under ROG, each checked style independently gets its _d_on icon.
                // Styles 1 and 2 map to pip_02 and pip_01, swapped against their index. Styles 3
                // and 4 map to pip_03 and pip_04, and styles 5 to 7 map to pbp_01 to pbp_03.
                if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                {
                    // ImageSource14 to ImageSource20 line up with styles 1 to 7.
                    if (PIPPBPStyle1.IsChecked.GetValueOrDefault())
                    {
                        ((MainViewModel)DataContext).ImageSource14 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_02_d_on@3x.png", UriKind.Relative));
                    }

                    if (PIPPBPStyle2.IsChecked.GetValueOrDefault())
                    {
                        ((MainViewModel)DataContext).ImageSource15 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_01_d_on@3x.png", UriKind.Relative));
                    }

                    if (PIPPBPStyle3.IsChecked.GetValueOrDefault())
                    {
                        ((MainViewModel)DataContext).ImageSource16 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_03_d_on@3x.png", UriKind.Relative));
                    }

                    if (PIPPBPStyle4.IsChecked.GetValueOrDefault())
                    {
                        ((MainViewModel)DataContext).ImageSource17 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_04_d_on@3x.png", UriKind.Relative));
                    }

                    if (PIPPBPStyle5.IsChecked.GetValueOrDefault())
                    {
                        ((MainViewModel)DataContext).ImageSource18 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pbp_01_d_on@3x.png", UriKind.Relative));
                    }

                    if (PIPPBPStyle6.IsChecked.GetValueOrDefault())
                    {
                        ((MainViewModel)DataContext).ImageSource19 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pbp_02_d_on@3x.png", UriKind.Relative));
                    }

                    if (PIPPBPStyle7.IsChecked.GetValueOrDefault())
                    {
                        ((MainViewModel)DataContext).ImageSource20 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pbp_03_d_on@3x.png", UriKind.Relative));
                    }
                }
                else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                {
                    // When ProArt is disabled, the blanks keep the same fill as when enabled but
                    // at 0.8 opacity. Standard has no branch here, so its blanks keep whatever
                    // they last had.
                    PIPPBPBlank1.Opacity = 0.8;
                    PIPPBPBlank2.Opacity = 0.8;

                    PIPPBPBlank1.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#17191e"));
                    PIPPBPBlank2.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#17191e"));
                }
            }
        }

        /// <summary>
        /// 设置KVM开关状态
        /// </summary>
        /// <param name="isEnable">开关状态</param>
        public void SetKVMSwitchStatus(bool isEnable)
        {
            // Unlike the other two switches, nothing theme-specific happens when KVM is turned on;
            // only the call above runs.
            SetKVMImageSource(isEnable);

            if (!isEnable)
            {
                // When disabled, each checked hotkey checkbox gets a selected (_s) background icon
                // from the theme's folder. Ctrl and Alt share icon_1, while Shift and Left share
                // icon_2. ROG has no branch here.
                if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                {
                    if (CtrlCB.IsChecked.GetValueOrDefault())
                    {
                        ((MainViewModel)DataContext).ImageSource21 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_1_s@3x.png", UriKind.Relative));
                    }

                    if (AltCB.IsChecked.GetValueOrDefault())
                    {
                        ((MainViewModel)DataContext).ImageSource22 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_1_s@3x.png", UriKind.Relative));
                    }

                    if (ShiftCB.IsChecked.GetValueOrDefault())
                    {
                        ((MainViewModel)DataContext).ImageSource23 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_2_s@3x.png", UriKind.Relative));
                    }

                    if (LeftCB.IsChecked.GetValueOrDefault())
                    {
                        ((MainViewModel)DataContext).ImageSource24 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_2_s@3x.png", UriKind.Relative));
                    }
                }
                else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                {
                    // Same file names as Standard, resolved under the ProArt folder instead of
                    // STD.
                    if (CtrlCB.IsChecked.GetValueOrDefault())
                    {
                        ((MainViewModel)DataContext).ImageSource21 = new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_hotkey_bg_icon_1_s@3x.png", UriKind.Relative));
                    }

                    if (AltCB.IsChecked.GetValueOrDefault())
                    {
                        ((MainViewModel)DataContext).ImageSource22 = new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_hotkey_bg_icon_1_s@3x.png", UriKind.Relative));
                    }

                    if (ShiftCB.IsChecked.GetValueOrDefault())
                    {
                        ((MainViewModel)DataContext).ImageSource23 = new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_hotkey_bg_icon_2_s@3x.png", UriKind.Relative));
                    }

                    if (LeftCB.IsChecked.GetValueOrDefault())
                    {
                        ((MainViewModel)DataContext).ImageSource24 = new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_hotkey_bg_icon_2_s@3x.png", UriKind.Relative));
                    }
                }
            }
        }

        /// <summary>
        /// 设置选中PIP/PBP按钮状态
        /// </summary>
        private void CheckPIPPBPBTNSelect()
        {
            // In this else-if chain, only the first checked style in order 1 to 7 has its button
            // made visible. If several are checked, the rest are ignored, and if none is checked
            // nothing changes. This method never hides a button, so one made visible by an earlier
            // call stays visible.
            if (PIPPBPStyle1.IsChecked.GetValueOrDefault())
            {
                PIPPBPBTN1.Visibility = Visibility.Visible;

                // Under ROG this writes the same ImageSource14 to ImageSource20 properties that
                // SetPIPPBPSwitchStatus fills with _d_on icons when the switch is off, so
                // whichever runs last decides the icon. Other themes only get the button.
                if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                {
                    ((MainViewModel)DataContext).ImageSource14 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_02_s@3x.png", UriKind.Relative));
                }
            }
            else if (PIPPBPStyle2.IsChecked.GetValueOrDefault())
            {
                // Style 2 uses pip_01 and style 1 uses pip_02, matching the pairing in
                // SetPIPPBPSwitchStatus.
                PIPPBPBTN2.Visibility = Visibility.Visible;

                if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                {
                    ((MainViewModel)DataContext).ImageSource15 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_01_s@3x.png", UriKind.Relative));
                }
            }
            else if (PIPPBPStyle3.IsChecked.GetValueOrDefault())
            {
                PIPPBPBTN3.Visibility = Visibility.Visible;

                if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                {
                    ((MainViewModel)DataContext).ImageSource16 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_03_s@3x.png", UriKind.Relative));
                }
            }
            else if (PIPPBPStyle4.IsChecked.GetValueOrDefault())
            {
                PIPPBPBTN4.Visibility = Visibility.Visible;

                if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                {
                    ((MainViewModel)DataContext).ImageSource17 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_04_s@3x.png", UriKind.Relative));
                }
            }
            else if (PIPPBPStyle5.IsChecked.GetValueOrDefault())
            {
                // Styles 5 to 7 use the pbp icon files, numbered 01 to 03.
                PIPPBPBTN5.Visibility = Visibility.Visible;

                if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                {
                    ((MainViewModel)DataContext).ImageSource18 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pbp_01_s@3x.png", UriKind.Relative));
                }
            }
            else if (PIPPBPStyle6.IsChecked.GetValueOrDefault())
            {
                PIPPBPBTN6.Visibility = Visibility.Visible;

                if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                {
                    ((MainViewModel)DataContext).ImageSource19 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pbp_02_s@3x.png", UriKind.Relative));
                }
            }
            else if (PIPPBPStyle7.IsChecked.GetValueOrDefault())
            {
                // Last in the chain, so style 7's button shows only when none of styles 1 to 6 is
                // checked.
                PIPPBPBTN7.Visibility = Visibility.Visible;

                if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                {
                    ((MainViewModel)DataContext).ImageSource20 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pbp_03_s@3x.png", UriKind.Relative));
                }
            }          
        }
    }
}
