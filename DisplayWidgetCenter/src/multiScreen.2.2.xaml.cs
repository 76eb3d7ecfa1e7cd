/*
 * Picks the artwork that the multi-screen page's view model shows for the picture-in-picture,
 * picture-by-picture and KVM hotkey controls, and sets text colours on four checkboxes. Each
 * method reads DeviceStatus.DeviceTheme and picks an asset folder: Unknown uses ROG, Standard uses
 * STD and ValtaTro uses ValtaTro. The boolean argument then picks between the "_n" and "_d" file
 * variants. The results are written straight into numbered ImageSource properties on the
 * MainViewModel held in DataContext, so the page's bindings update. SetPIPPBPImageSource fills
 * slots 14 to 20, SetPBPStyle6ImageSource and SetPBPStyle7ImageSource refresh only slot 19 or slot
 * 20, and SetKVMImageSource fills slots 21 to 24.
 */
using DisplayWidgetCenter.Helpers;
using DisplayWidgetCenter.UIComponent.ConfirmationDialog;
using DisplayWidgetCenter.UIComponent.Monitor;
using DouFuTool;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using static DisplayWidgetCenter.BaseWindow;
using static DisplayWidgetCenter.CustomControl.ImageToggleSwitch;
using static DisplayWidgetCenter.DeviceStatus;
using Windows.UI.Notifications;
using System.Windows.Threading;
using DisplayWidgetCenter.CustomControl;
using Serilog;
using H.Pipes;
using DisplayWidgetCenter.UIComponent.Customize;
using WPFLocalizeExtension.Engine;
using System.Windows.Interop;
using DisplayWidgetCenter.UIComponent;
using DisplayWidgetCenter.UIComponent.Others;
using DisplayWidgetCenter.UIComponent.Toolbar;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Interaction logic for MultiScreen.xaml
    /// </summary>
    public partial class MultiScreen : BasePage
    { 
        //*** Set UI 

        //* Function : Set PIP & PBP
        public void SetPIPPBPImageSource(bool isPIPPBPEnable)
        {
            // DataContext must already be a MainViewModel before any of these methods runs. If it
            // is null, the first property set throws NullReferenceException, and if it is another
            // type, the cast throws InvalidCastException. The chain has no final else, so a theme
            // value other than these three leaves slots 14 to 20 holding whatever they had before.
            // The Unknown theme is the one served from the ROG folder.
            if (DeviceStatus.DeviceTheme == ThemeStyle.Unknown)
            {
                // True loads the "_n" files and false loads the "_d" files, all seven slots in
                // both cases, so a call fully replaces the PIP/PBP set. Slot 14 gets pip_02 and
                // slot 15 gets pip_01, so the slot order does not follow the file numbering. That
                // mapping has to be kept when files are added, and SetPBPStyle6ImageSource and
                // SetPBPStyle7ImageSource repeat the ROG choices for slots 19 and 20.
                if (isPIPPBPEnable)
                {
                    ((MainViewModel)DataContext).ImageSource14 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_02_n@3x.png", UriKind.Relative));
                    ((MainViewModel)DataContext).ImageSource15 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_01_n@3x.png", UriKind.Relative));
                    ((MainViewModel)DataContext).ImageSource16 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_03_n@3x.png", UriKind.Relative));
                    ((MainViewModel)DataContext).ImageSource17 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_04_n@3x.png", UriKind.Relative));

                    ((MainViewModel)DataContext).ImageSource18 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pbp_01_n@3x.png", UriKind.Relative));
                    ((MainViewModel)DataContext).ImageSource19 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pbp_02_n@3x.png", UriKind.Relative));
                    ((MainViewModel)DataContext).ImageSource20 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pbp_03_n@3x.png", UriKind.Relative));
                }
                else
                {
                    ((MainViewModel)DataContext).ImageSource14 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_02_d@3x.png", UriKind.Relative));
                    ((MainViewModel)DataContext).ImageSource15 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_01_d@3x.png", UriKind.Relative));
                    ((MainViewModel)DataContext).ImageSource16 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_03_d@3x.png", UriKind.Relative));
                    ((MainViewModel)DataContext).ImageSource17 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_04_d@3x.png", UriKind.Relative));

                    ((MainViewModel)DataContext).ImageSource18 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pbp_01_d@3x.png", UriKind.Relative));
                    ((MainViewModel)DataContext).ImageSource19 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pbp_02_d@3x.png", UriKind.Relative));
                    ((MainViewModel)DataContext).ImageSource20 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pbp_03_d@3x.png", UriKind.Relative));
                }
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
            {
                // In Standard, the enabled and disabled files follow different naming schemes. For
                // example, slot 14 enabled is "mode_style_icon_pip_quadrant_2_n" and disabled is
                // "standard_mode_style_icon_pip_02_d". A rename therefore has to be checked
                // against both branches separately. Slot 20's enabled file is the standard
                // pbp_02_n image, and SetPBPStyle7ImageSource uses the same pairing.
                if (isPIPPBPEnable)
                {
                    ((MainViewModel)DataContext).ImageSource14 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_mode_style_icon_pip_quadrant_2_n@3x.png", UriKind.Relative));
                    ((MainViewModel)DataContext).ImageSource15 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_mode_style_icon_pip_quadrant_1_n@3x.png", UriKind.Relative));
                    ((MainViewModel)DataContext).ImageSource16 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_mode_style_icon_pip_quadrant_3_n@3x.png", UriKind.Relative));
                    ((MainViewModel)DataContext).ImageSource17 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_mode_style_icon_pip_quadrant_4_n@3x.png", UriKind.Relative));

                    ((MainViewModel)DataContext).ImageSource18 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_mode_style_icon_pbp_1_n@3x.png", UriKind.Relative));
                    ((MainViewModel)DataContext).ImageSource19 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_mode_style_icon_pbp_2_n@3x.png", UriKind.Relative));
                    ((MainViewModel)DataContext).ImageSource20 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_mode_style_icon_pbp_02_n@3x.png", UriKind.Relative));
                }
                else
                {
                    ((MainViewModel)DataContext).ImageSource14 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_mode_style_icon_pip_02_d@3x.png", UriKind.Relative));
                    ((MainViewModel)DataContext).ImageSource15 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_mode_style_icon_pip_01_d@3x.png", UriKind.Relative));
                    ((MainViewModel)DataContext).ImageSource16 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_mode_style_icon_pip_03_d@3x.png", UriKind.Relative));
                    ((MainViewModel)DataContext).ImageSource17 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_mode_style_icon_pip_04_d@3x.png", UriKind.Relative));

                    ((MainViewModel)DataContext).ImageSource18 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_mode_style_icon_pbp_01_d@3x.png", UriKind.Relative));
                    ((MainViewModel)DataContext).ImageSource19 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_mode_style_icon_pbp_02_d@3x.png", UriKind.Relative));
                    ((MainViewModel)DataContext).ImageSource20 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_mode_style_icon_pbp_03_d@3x.png", UriKind.Relative));
                }
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.ValtaTro)
            {
                // ValtaTro uses the same file names as Standard, under its own folder. Any Standard
                // asset added or renamed needs a matching file here.
                if (isPIPPBPEnable)
                {
                    ((MainViewModel)DataContext).ImageSource14 = new BitmapImage(new Uri("../UIContent/ValtaTro/briveria_dwc_mode_style_icon_pip_quadrant_2_n@3x.png", UriKind.Relative));
                    ((MainViewModel)DataContext).ImageSource15 = new BitmapImage(new Uri("../UIContent/ValtaTro/briveria_dwc_mode_style_icon_pip_quadrant_1_n@3x.png", UriKind.Relative));
                    ((MainViewModel)DataContext).ImageSource16 = new BitmapImage(new Uri("../UIContent/ValtaTro/briveria_dwc_mode_style_icon_pip_quadrant_3_n@3x.png", UriKind.Relative));
                    ((MainViewModel)DataContext).ImageSource17 = new BitmapImage(new Uri("../UIContent/ValtaTro/briveria_dwc_mode_style_icon_pip_quadrant_4_n@3x.png", UriKind.Relative));

                    ((MainViewModel)DataContext).ImageSource18 = new BitmapImage(new Uri("../UIContent/ValtaTro/briveria_dwc_mode_style_icon_pbp_1_n@3x.png", UriKind.Relative));
                    ((MainViewModel)DataContext).ImageSource19 = new BitmapImage(new Uri("../UIContent/ValtaTro/briveria_dwc_mode_style_icon_pbp_2_n@3x.png", UriKind.Relative));
                    ((MainViewModel)DataContext).ImageSource20 = new BitmapImage(new Uri("../UIContent/ValtaTro/briveria_dwc_standard_mode_style_icon_pbp_02_n@3x.png", UriKind.Relative));
                }
                else
                {
                    ((MainViewModel)DataContext).ImageSource14 = new BitmapImage(new Uri("../UIContent/ValtaTro/briveria_dwc_standard_mode_style_icon_pip_02_d@3x.png", UriKind.Relative));
                    ((MainViewModel)DataContext).ImageSource15 = new BitmapImage(new Uri("../UIContent/ValtaTro/briveria_dwc_standard_mode_style_icon_pip_01_d@3x.png", UriKind.Relative));
                    ((MainViewModel)DataContext).ImageSource16 = new BitmapImage(new Uri("../UIContent/ValtaTro/briveria_dwc_standard_mode_style_icon_pip_03_d@3x.png", UriKind.Relative));
                    ((MainViewModel)DataContext).ImageSource17 = new BitmapImage(new Uri("../UIContent/ValtaTro/briveria_dwc_standard_mode_style_icon_pip_04_d@3x.png", UriKind.Relative));

                    ((MainViewModel)DataContext).ImageSource18 = new BitmapImage(new Uri("../UIContent/ValtaTro/briveria_dwc_standard_mode_style_icon_pbp_01_d@3x.png", UriKind.Relative));
                    ((MainViewModel)DataContext).ImageSource19 = new BitmapImage(new Uri("../UIContent/ValtaTro/briveria_dwc_standard_mode_style_icon_pbp_02_d@3x.png", UriKind.Relative));
                    ((MainViewModel)DataContext).ImageSource20 = new BitmapImage(new Uri("../UIContent/ValtaTro/briveria_dwc_standard_mode_style_icon_pbp_03_d@3x.png", UriKind.Relative));
                }
            }
        }

        //* Function : Set PBP Style 6
        public void SetPBPStyle6ImageSource(bool isPIPPBPEnable)
        {
            // Rewrites only ImageSource19 and leaves slots 14 to 18 and 20 alone, so a single PBP
            // icon can change state without reloading the rest. Each branch picks the same file
            // that SetPIPPBPImageSource assigns to slot 19 for that theme and flag. A path changed
            // in one method needs the same change in the other; otherwise the icon shown depends
            // on which method ran last. A theme outside the three handled values changes nothing.
            if (DeviceStatus.DeviceTheme == ThemeStyle.Unknown)
            {
                // For the Unknown theme this is the ROG pbp_02 pair. True gives "_n" and false
                // gives "_d", the same as slot 19 in SetPIPPBPImageSource.
                if (isPIPPBPEnable)
                {
                    ((MainViewModel)DataContext).ImageSource19 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pbp_02_n@3x.png", UriKind.Relative));
                }
                else
                {
                    ((MainViewModel)DataContext).ImageSource19 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pbp_02_d@3x.png", UriKind.Relative));
                }
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
            {
                // Standard's enabled file here uses the "mode_style_icon_pbp_2" naming and the
                // disabled file uses "standard_mode_style_icon_pbp_02", matching slot 19 in
                // SetPIPPBPImageSource.
                if (isPIPPBPEnable)
                {
                    ((MainViewModel)DataContext).ImageSource19 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_mode_style_icon_pbp_2_n@3x.png", UriKind.Relative));
                }
                else
                {
                    ((MainViewModel)DataContext).ImageSource19 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_mode_style_icon_pbp_02_d@3x.png", UriKind.Relative));
                }
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.ValtaTro)
            {
                // ValtaTro keeps the Standard file names for this slot, only the folder differs.
                if (isPIPPBPEnable)
                {
                    ((MainViewModel)DataContext).ImageSource19 = new BitmapImage(new Uri("../UIContent/ValtaTro/briveria_dwc_mode_style_icon_pbp_2_n@3x.png", UriKind.Relative));
                }
                else
                {
                    ((MainViewModel)DataContext).ImageSource19 = new BitmapImage(new Uri("../UIContent/ValtaTro/briveria_dwc_standard_mode_style_icon_pbp_02_d@3x.png", UriKind.Relative));
                }
            }
        }

        //* Function : Set PBP Style 7
        public void SetPBPStyle7ImageSource(bool isPIPPBPEnable)
        {
            // Rewrites only ImageSource20 and leaves slots 14 to 19 untouched. Each branch mirrors
            // the slot 20 assignment in SetPIPPBPImageSource for the same theme and flag, so the
            // two methods have to be edited together. A theme outside the three handled values
            // leaves slot 20 unchanged.
            if (DeviceStatus.DeviceTheme == ThemeStyle.Unknown)
            {
                // For the Unknown theme, slot 20 uses the ROG pbp_03 files, "_n" when enabled and
                // "_d" when disabled.
                if (isPIPPBPEnable)
                {
                    ((MainViewModel)DataContext).ImageSource20 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pbp_03_n@3x.png", UriKind.Relative));
                }
                else
                {
                    ((MainViewModel)DataContext).ImageSource20 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pbp_03_d@3x.png", UriKind.Relative));
                }
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
            {
                // Enabled loads the standard pbp_02 "_n" file and disabled loads the pbp_03 "_d"
                // file. This is the same pair SetPIPPBPImageSource puts in slot 20 for Standard.
                if (isPIPPBPEnable)
                {
                    ((MainViewModel)DataContext).ImageSource20 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_mode_style_icon_pbp_02_n@3x.png", UriKind.Relative));
                }
                else
                {
                    ((MainViewModel)DataContext).ImageSource20 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_mode_style_icon_pbp_03_d@3x.png", UriKind.Relative));
                }
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.ValtaTro)
            {
                // ValtaTro uses the same pbp_02 and pbp_03 pairing as Standard, under its own
                // folder.
                if (isPIPPBPEnable)
                {
                    ((MainViewModel)DataContext).ImageSource20 = new BitmapImage(new Uri("../UIContent/ValtaTro/briveria_dwc_standard_mode_style_icon_pbp_02_n@3x.png", UriKind.Relative));
                }
                else
                {
                    ((MainViewModel)DataContext).ImageSource20 = new BitmapImage(new Uri("../UIContent/ValtaTro/briveria_dwc_standard_mode_style_icon_pbp_03_d@3x.png", UriKind.Relative));
                }
            }
        }

        //* Function : Set KVM 顯示
        public void SetKVMImageSource(bool isKVMEnable)
        {
            // Sets the hotkey background images in slots 21 to 24 and, when enabled, the text
            // colour of the Ctrl, Alt, Shift and Left checkboxes. The checkboxes are named
            // elements of the page, so this has to run after the page's components exist. It also
            // shares the DataContext requirement of the other methods. A theme outside the three
            // handled values changes neither images nor colours.
            if (DeviceStatus.DeviceTheme == ThemeStyle.Unknown)
            {
                // Only the enabled branch sets the checkbox Foreground. On the false path the
                // checkboxes keep the brush they already had, so the disabled look comes from the
                // "_d" background images alone. A colour set by an earlier enabled call, possibly
                // under another theme, stays in place.
                if (isKVMEnable)
                {
                    // Each call parses the hex string into an opaque Colour and builds a new
                    // SolidColorBrush for each checkbox. The Unknown theme uses white here. Slots
                    // 21 and 22 share the icon_1 background and slots 23 and 24 share icon_2, so
                    // the four slots come in two pairs. These ROG folder files carry
                    // "standard_hotkey" in their names.
                    CtrlCB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                    AltCB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                    ShiftCB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                    LeftCB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                    ((MainViewModel)DataContext).ImageSource21 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_standard_hotkey_bg_icon_1_n@3x.png", UriKind.Relative));
                    ((MainViewModel)DataContext).ImageSource22 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_standard_hotkey_bg_icon_1_n@3x.png", UriKind.Relative));
                    ((MainViewModel)DataContext).ImageSource23 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_standard_hotkey_bg_icon_2_n@3x.png", UriKind.Relative));
                    ((MainViewModel)DataContext).ImageSource24 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_standard_hotkey_bg_icon_2_n@3x.png", UriKind.Relative));
                }
                else
                {
                    ((MainViewModel)DataContext).ImageSource21 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_standard_hotkey_bg_icon_1_d@3x.png", UriKind.Relative));
                    ((MainViewModel)DataContext).ImageSource22 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_standard_hotkey_bg_icon_1_d@3x.png", UriKind.Relative));
                    ((MainViewModel)DataContext).ImageSource23 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_standard_hotkey_bg_icon_2_d@3x.png", UriKind.Relative));
                    ((MainViewModel)DataContext).ImageSource24 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_standard_hotkey_bg_icon_2_d@3x.png", UriKind.Relative));
                }
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
            {
                // This is the only theme that gives the checkboxes dark text. The ROG artwork
                // under Unknown and the ValtaTro artwork get light text.
                if (isKVMEnable)
                {
                    // Standard gives the same dark grey to all four checkboxes. Changing the shade
                    // means editing all four lines, because each builds its own brush from its own
                    // string.
                    CtrlCB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#4d4d4d"));
                    AltCB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#4d4d4d"));
                    ShiftCB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#4d4d4d"));
                    LeftCB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#4d4d4d"));
                    ((MainViewModel)DataContext).ImageSource21 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_1_n@3x.png", UriKind.Relative));
                    ((MainViewModel)DataContext).ImageSource22 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_1_n@3x.png", UriKind.Relative));
                    ((MainViewModel)DataContext).ImageSource23 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_2_n@3x.png", UriKind.Relative));
                    ((MainViewModel)DataContext).ImageSource24 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_2_n@3x.png", UriKind.Relative));
                }
                else
                {
                    ((MainViewModel)DataContext).ImageSource21 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_1_d@3x.png", UriKind.Relative));
                    ((MainViewModel)DataContext).ImageSource22 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_1_d@3x.png", UriKind.Relative));
                    ((MainViewModel)DataContext).ImageSource23 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_2_d@3x.png", UriKind.Relative));
                    ((MainViewModel)DataContext).ImageSource24 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_2_d@3x.png", UriKind.Relative));
                }
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.ValtaTro)
            {
                // ValtaTro follows the same layout as the other two themes. Icon_1 goes in slots
                // 21 and 22 and icon_2 goes in slots 23 and 24, with "_n" or "_d" chosen by the
                // flag.
                if (isKVMEnable)
                {
                    // ValtaTro uses a light grey, "#ebebeb", rather than the pure white used for
                    // the Unknown theme. As in the other branches, each checkbox gets its own new
                    // brush, and the colour is applied only while the flag is true.
                    CtrlCB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ebebeb"));
                    AltCB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ebebeb"));
                    ShiftCB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ebebeb"));
                    LeftCB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ebebeb"));
                    ((MainViewModel)DataContext).ImageSource21 = new BitmapImage(new Uri("../UIContent/ValtaTro/briveria_dwc_standard_hotkey_bg_icon_1_n@3x.png", UriKind.Relative));
                    ((MainViewModel)DataContext).ImageSource22 = new BitmapImage(new Uri("../UIContent/ValtaTro/briveria_dwc_standard_hotkey_bg_icon_1_n@3x.png", UriKind.Relative));
                    ((MainViewModel)DataContext).ImageSource23 = new BitmapImage(new Uri("../UIContent/ValtaTro/briveria_dwc_standard_hotkey_bg_icon_2_n@3x.png", UriKind.Relative));
                    ((MainViewModel)DataContext).ImageSource24 = new BitmapImage(new Uri("../UIContent/ValtaTro/briveria_dwc_standard_hotkey_bg_icon_2_n@3x.png", UriKind.Relative));
                }
                else
                {
                    ((MainViewModel)DataContext).ImageSource21 = new BitmapImage(new Uri("../UIContent/ValtaTro/briveria_dwc_standard_hotkey_bg_icon_1_d@3x.png", UriKind.Relative));
                    ((MainViewModel)DataContext).ImageSource22 = new BitmapImage(new Uri("../UIContent/ValtaTro/briveria_dwc_standard_hotkey_bg_icon_1_d@3x.png", UriKind.Relative));
                    ((MainViewModel)DataContext).ImageSource23 = new BitmapImage(new Uri("../UIContent/ValtaTro/briveria_dwc_standard_hotkey_bg_icon_2_d@3x.png", UriKind.Relative));
                    ((MainViewModel)DataContext).ImageSource24 = new BitmapImage(new Uri("../UIContent/ValtaTro/briveria_dwc_standard_hotkey_bg_icon_2_d@3x.png", UriKind.Relative));
                }
            }
        }

    }
}
