/*
 * Drives three parts of the multi-screen page: hover looks for the four hotkey modifier
 * checkboxes, opening the PIP/PBP setup window, and a KVM port toggle fired from the keyboard
 * hook. HotKey_Enter and HotKey_Leave work as a pair. Enter paints a hover image and text colour,
 * and leave repaints from the current check state. Both pick the element by its Name, the art by
 * DeviceStatus.DeviceTheme, and the image slot on the MainViewModel held in DataContext. The
 * PIP/PBP click handler maps a button name to a layout index and opens a modeless window. The KVM
 * handler reads the current mode through vcpAPI for hMonitor and writes the other USB port.
 */
namespace DisplayWidgetCenter
{
    using Serilog;
    using System;
    using System.Windows.Controls;
    using static DisplayWidgetCenter.AppEventManager;

    /// <summary>
    /// MultiScreen.xaml 的互動邏輯
    /// </summary>

    public partial class MultiScreen : BasePage
    {
        /// <summary>
        /// Hover-in highlight for the four hotkey modifier checkboxes. Each box has its own image
        /// slot on MainViewModel: Ctrl uses ImageSource21, Alt 22, Shift 23 and Left 24. Ctrl and
        /// Alt share the icon_1 art, and Shift and Left share icon_2. A sender that is not a
        /// CheckBox, or a name not listed, is ignored.
        /// </summary>
        private void HotKey_Enter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // sender is the element whose handler is running. e is never read, so the look depends
            // only on the sender's Name, the theme and, on leave, IsChecked.
            CheckBox checkbox = sender as CheckBox;
            if (checkbox != null)
            {
                // Dispatch is by the element's Name string. Renaming a checkbox in the markup
                // drops its hover effect without any error.
                switch (checkbox.Name)
                {
                    // Each hover builds a new BitmapImage and a new SolidColorBrush. Nothing is
                    // cached or shared between cases, so every enter allocates fresh objects.
                    case "CtrlCB":
                        // Dispatcher.Invoke blocks until the delegate has run on the UI thread.
                        // When the mouse event already arrives on that thread, the delegate runs
                        // inline.
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            // The theme is read when the event fires, not when the page loads, so
                            // a theme change shows at the next hover.
                            switch (DeviceStatus.DeviceTheme)
                            {
                                // The hard cast requires DataContext to be a MainViewModel. Any
                                // other type throws InvalidCastException, and a null DataContext
                                // throws NullReferenceException.
                                case DisplayWidgetCenter.ThemeStyle.ROG:
                                    ((MainViewModel)this.DataContext).ImageSource21 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_standard_hotkey_bg_icon_1_h@3x.png", UriKind.RelativeOrAbsolute));
                                    // Hover text colours differ per theme: ROG uses dark #262626,
                                    // Standard white, and ProArt near-black #0f0f10. Every theme
                                    // shows the _h image from its own folder.
                                    CtrlCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)
                                            System.Windows.Media.ColorConverter.ConvertFromString("#262626"));
                                    // Inside the lambda, each break leaves only the inner theme
                                    // switch. The break for the outer name case follows after
                                    // Invoke returns.
                                    break;
                                // The Standard theme's art is in the STD folder, not a folder
                                // named after the enum value, while ROG and ProArt use folders
                                // named like their values.
                                case DisplayWidgetCenter.ThemeStyle.Standard:
                                    ((MainViewModel)this.DataContext).ImageSource21 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_1_h@3x.png", UriKind.RelativeOrAbsolute));
                                    // The case writes to CtrlCB, the generated field, and not to
                                    // the local checkbox. The two are the same element only
                                    // because the case label matches that field's Name.
                                    CtrlCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)
                                        System.Windows.Media.ColorConverter.ConvertFromString("#ffffff"));
                                    break;
                                // ProArt's hover text #0f0f10 is also its checked colour on leave,
                                // so a checked ProArt box keeps the same text colour across enter
                                // and leave and only the image changes.
                                case DisplayWidgetCenter.ThemeStyle.ProArt:
                                    ((MainViewModel)this.DataContext).ImageSource21 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_hotkey_bg_icon_1_h@3x.png", UriKind.RelativeOrAbsolute));
                                    CtrlCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)
                                        System.Windows.Media.ColorConverter.ConvertFromString("#0f0f10"));
                                    break;
                                // Any theme other than these three leaves both the image and the
                                // text colour as they were.
                                default:
                                    break;
                            }
                        }));
                        // Dispatcher.Invoke has returned by this break, so the new image and
                        // colour are already set when the handler ends.
                        break;
                    // Identical to the CtrlCB branch except for the target slot and field,
                    // ImageSource22 and AltCB. Editing one branch does not change the others, so
                    // the four copies have to be kept in step by hand.
                    case "AltCB":
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            switch (DeviceStatus.DeviceTheme)
                            {
                                // Example: with the ROG theme, hovering AltCB sets ImageSource22
                                // to the ROG icon_1 _h file and the text to #262626.
                                case DisplayWidgetCenter.ThemeStyle.ROG:
                                    ((MainViewModel)this.DataContext).ImageSource22 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_standard_hotkey_bg_icon_1_h@3x.png", UriKind.RelativeOrAbsolute));
                                    AltCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)
                                            System.Windows.Media.ColorConverter.ConvertFromString("#262626"));
                                    break;
                                // Standard hover text is white, the same as its checked colour on
                                // leave, so a checked Standard box only swaps images between enter
                                // and leave.
                                case DisplayWidgetCenter.ThemeStyle.Standard:
                                    ((MainViewModel)this.DataContext).ImageSource22 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_1_h@3x.png", UriKind.RelativeOrAbsolute));
                                    AltCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)
                                        System.Windows.Media.ColorConverter.ConvertFromString("#ffffff"));
                                    break;
                                // Example: with the ProArt theme, hovering AltCB puts the ProArt
                                // icon_1 _h file in ImageSource22 and makes the text #0f0f10.
                                case DisplayWidgetCenter.ThemeStyle.ProArt:
                                    ((MainViewModel)this.DataContext).ImageSource22 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_hotkey_bg_icon_1_h@3x.png", UriKind.RelativeOrAbsolute));
                                    AltCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)
                                        System.Windows.Media.ColorConverter.ConvertFromString("#0f0f10"));
                                    break;
                                default:
                                    break;
                            }
                        }));
                        break;
                    // Shift and Left switch to the icon_2 art. Their colours follow the same
                    // per-theme rules as Ctrl and Alt.
                    case "ShiftCB":
                        // ShiftCB writes ImageSource23. The Invoke call and the theme switch have
                        // the same shape and blocking behaviour as the CtrlCB branch.
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            switch (DeviceStatus.DeviceTheme)
                            {
                                // Example: with the ROG theme, hovering ShiftCB sets ImageSource23
                                // to the ROG icon_2 _h file and the ShiftCB text to #262626.
                                case DisplayWidgetCenter.ThemeStyle.ROG:
                                    ((MainViewModel)this.DataContext).ImageSource23 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_standard_hotkey_bg_icon_2_h@3x.png", UriKind.RelativeOrAbsolute));
                                    ShiftCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)
                                            System.Windows.Media.ColorConverter.ConvertFromString("#262626"));
                                    break;
                                // Example: with the Standard theme, hovering ShiftCB puts the STD
                                // icon_2 _h file in ImageSource23 and makes the text white.
                                case DisplayWidgetCenter.ThemeStyle.Standard:
                                    ((MainViewModel)this.DataContext).ImageSource23 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_2_h@3x.png", UriKind.RelativeOrAbsolute));
                                    ShiftCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)
                                        System.Windows.Media.ColorConverter.ConvertFromString("#ffffff"));
                                    break;
                                // Example: with the ProArt theme, hovering ShiftCB puts the ProArt
                                // icon_2 _h file in ImageSource23 and makes the text #0f0f10.
                                case DisplayWidgetCenter.ThemeStyle.ProArt:
                                    ((MainViewModel)this.DataContext).ImageSource23 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_hotkey_bg_icon_2_h@3x.png", UriKind.RelativeOrAbsolute));
                                    ShiftCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)
                                        System.Windows.Media.ColorConverter.ConvertFromString("#0f0f10"));
                                    break;
                                default:
                                    break;
                            }
                        }));
                        break;
                    // LeftCB is the last named box. Its slot is ImageSource24 and its field is
                    // LeftCB, so a checkbox with any other name gets no hover effect.
                    case "LeftCB":
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            switch (DeviceStatus.DeviceTheme)
                            {
                                // Example: with the ROG theme, hovering LeftCB gives ImageSource24
                                // the ROG icon_2 _h file, the same file ShiftCB shows, and the
                                // text turns #262626.
                                case DisplayWidgetCenter.ThemeStyle.ROG:
                                    ((MainViewModel)this.DataContext).ImageSource24 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_standard_hotkey_bg_icon_2_h@3x.png", UriKind.RelativeOrAbsolute));
                                    LeftCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)
                                            System.Windows.Media.ColorConverter.ConvertFromString("#262626"));
                                    break;
                                // Example: with the Standard theme, hovering LeftCB gives
                                // ImageSource24 the STD icon_2 _h file, and the text turns white.
                                case DisplayWidgetCenter.ThemeStyle.Standard:
                                    ((MainViewModel)this.DataContext).ImageSource24 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_2_h@3x.png", UriKind.RelativeOrAbsolute));
                                    LeftCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)
                                        System.Windows.Media.ColorConverter.ConvertFromString("#ffffff"));
                                    break;
                                // Example: with the ProArt theme, hovering LeftCB gives
                                // ImageSource24 the ProArt icon_2 _h file, and the text turns
                                // #0f0f10.
                                case DisplayWidgetCenter.ThemeStyle.ProArt:
                                    ((MainViewModel)this.DataContext).ImageSource24 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_hotkey_bg_icon_2_h@3x.png", UriKind.RelativeOrAbsolute));
                                    LeftCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)
                                        System.Windows.Media.ColorConverter.ConvertFromString("#0f0f10"));
                                    break;
                                default:
                                    break;
                            }
                        }));
                        break;
                    // Other names, including boxes added later without a case here, leave the page
                    // untouched.
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Hover-out restore, mirroring the name and theme switches of HotKey_Enter. The image and
        /// colour depend on the check state at the moment the pointer leaves: checked boxes get the
        /// _s image and unchecked ones the _n image. Until this runs, the hover look set on enter
        /// stays even if the box is toggled.
        /// </summary>
        private void HotKey_Leave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // The same sender checks apply as on enter: only a CheckBox sender with one of the
            // four names changes anything.
            CheckBox checkbox = sender as CheckBox;
            if (checkbox != null)
            {
                // Each name case holds an inner theme switch and, inside that, a check-state test,
                // giving 4 names × 3 themes × 2 states = 24 pairs of image and colour assignments.
                switch (checkbox.Name)
                {
                    case "CtrlCB":
                        // Invoke blocks here as it does on enter, so the restored look is in place
                        // by the time the handler returns.
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            // The theme is read again at leave time. If it changed while the
                            // pointer was over the box, the restore uses the new theme's art, not
                            // the art set on enter.
                            switch (DeviceStatus.DeviceTheme)
                            {
                                case DisplayWidgetCenter.ThemeStyle.ROG:
                                    // IsChecked is a nullable bool. Comparing it to true treats an
                                    // indeterminate (null) box as unchecked, so such a box gets
                                    // the _n image.
                                    if (CtrlCB.IsChecked == true)
                                    {
                                        ((MainViewModel)this.DataContext).ImageSource21 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_standard_hotkey_bg_icon_1_s@3x.png", UriKind.RelativeOrAbsolute));
                                        // Under ROG the text stays white whether checked or not;
                                        // only the image differs.
                                        CtrlCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)
                                            System.Windows.Media.ColorConverter.ConvertFromString("#ffffff"));
                                    }
                                    else
                                    {
                                        ((MainViewModel)this.DataContext).ImageSource21 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_standard_hotkey_bg_icon_1_n@3x.png", UriKind.RelativeOrAbsolute));
                                        // The hover colour #262626 therefore shows only while the
                                        // pointer is over a ROG box, and leave always turns the
                                        // text back to white.
                                        CtrlCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)
                                            System.Windows.Media.ColorConverter.ConvertFromString("#ffffff"));
                                    }
                                    break;
                                // Example: leaving a checked CtrlCB under Standard gives the STD
                                // icon_1 _s file and white text.
                                case DisplayWidgetCenter.ThemeStyle.Standard:
                                    // IsChecked is read inside the Invoke delegate, on the UI
                                    // thread, at the moment the pointer leaves.
                                    if (CtrlCB.IsChecked == true)
                                    {
                                        ((MainViewModel)this.DataContext).ImageSource21 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_1_s@3x.png", UriKind.RelativeOrAbsolute));
                                        // Under Standard, checked text is white like the hover
                                        // colour, so leaving a checked box changes only the image,
                                        // from _h to _s.
                                        CtrlCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)
                                            System.Windows.Media.ColorConverter.ConvertFromString("#ffffff"));
                                    }
                                    else
                                    {
                                        ((MainViewModel)this.DataContext).ImageSource21 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_1_n@3x.png", UriKind.RelativeOrAbsolute));
                                        // Under Standard, checked text is white and unchecked text
                                        // is grey #4d4d4d.
                                        CtrlCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)
                                            System.Windows.Media.ColorConverter.ConvertFromString("#4d4d4d"));
                                    }
                                    break;
                                // Example: leaving an unchecked CtrlCB under ProArt gives the
                                // ProArt icon_1 _n file and #ebebeb text.
                                case DisplayWidgetCenter.ThemeStyle.ProArt:
                                    if (CtrlCB.IsChecked == true)
                                    {
                                        ((MainViewModel)this.DataContext).ImageSource21 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_hotkey_bg_icon_1_s@3x.png", UriKind.RelativeOrAbsolute));
                                        // Under ProArt, checked text is #0f0f10, the same as the
                                        // hover colour, and unchecked text is light #ebebeb.
                                        CtrlCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)
                                            System.Windows.Media.ColorConverter.ConvertFromString("#0f0f10"));
                                    }
                                    else
                                    {
                                        ((MainViewModel)this.DataContext).ImageSource21 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_hotkey_bg_icon_1_n@3x.png", UriKind.RelativeOrAbsolute));
                                        CtrlCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)
                                            System.Windows.Media.ColorConverter.ConvertFromString("#ebebeb"));
                                    }
                                    break;
                                // Unknown themes keep whatever the hover handler set, since
                                // nothing is restored here.
                                default:
                                    break;
                            }
                        }));
                        break;
                    // AltCB repeats the CtrlCB restore with ImageSource22 and reads
                    // AltCB.IsChecked, not the state of any other box.
                    case "AltCB":
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            switch (DeviceStatus.DeviceTheme)
                            {
                                case DisplayWidgetCenter.ThemeStyle.ROG:
                                    // Example: with the ROG theme and AltCB unchecked,
                                    // ImageSource22 becomes the ROG icon_1 _n file and the text
                                    // white.
                                    if (AltCB.IsChecked == true)
                                    {
                                        ((MainViewModel)this.DataContext).ImageSource22 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_standard_hotkey_bg_icon_1_s@3x.png", UriKind.RelativeOrAbsolute));
                                        AltCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)
                                            System.Windows.Media.ColorConverter.ConvertFromString("#ffffff"));
                                    }
                                    else
                                    {
                                        ((MainViewModel)this.DataContext).ImageSource22 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_standard_hotkey_bg_icon_1_n@3x.png", UriKind.RelativeOrAbsolute));
                                        AltCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)
                                            System.Windows.Media.ColorConverter.ConvertFromString("#ffffff"));
                                    }
                                    break;
                                case DisplayWidgetCenter.ThemeStyle.Standard:
                                    if (AltCB.IsChecked == true)
                                    {
                                        ((MainViewModel)this.DataContext).ImageSource22 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_1_s@3x.png", UriKind.RelativeOrAbsolute));
                                        AltCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)
                                            System.Windows.Media.ColorConverter.ConvertFromString("#ffffff"));
                                    }
                                    else
                                    {
                                        ((MainViewModel)this.DataContext).ImageSource22 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_1_n@3x.png", UriKind.RelativeOrAbsolute));
                                        AltCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)
                                            System.Windows.Media.ColorConverter.ConvertFromString("#4d4d4d"));
                                    }
                                    break;
                                case DisplayWidgetCenter.ThemeStyle.ProArt:
                                    // Under ProArt a checked box has dark #0f0f10 text on the _s
                                    // image and an unchecked one light #ebebeb text on the _n
                                    // image. This is the reverse of Standard, where checked text
                                    // is light and unchecked text is dark.
                                    if (AltCB.IsChecked == true)
                                    {
                                        ((MainViewModel)this.DataContext).ImageSource22 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_hotkey_bg_icon_1_s@3x.png", UriKind.RelativeOrAbsolute));
                                        AltCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)
                                            System.Windows.Media.ColorConverter.ConvertFromString("#0f0f10"));
                                    }
                                    else
                                    {
                                        ((MainViewModel)this.DataContext).ImageSource22 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_hotkey_bg_icon_1_n@3x.png", UriKind.RelativeOrAbsolute));
                                        AltCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)
                                            System.Windows.Media.ColorConverter.ConvertFromString("#ebebeb"));
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }));
                        break;
                    // Same colour rules as CtrlCB, with ImageSource23 and the icon_2 art.
                    case "ShiftCB":
                        // The ShiftCB restore writes ImageSource23 with the icon_2 _s or _n file,
                        // chosen by ShiftCB.IsChecked.
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            switch (DeviceStatus.DeviceTheme)
                            {
                                case DisplayWidgetCenter.ThemeStyle.ROG:
                                    // Example: with the ROG theme and ShiftCB checked,
                                    // ImageSource23 takes the ROG icon_2 _s file and the text
                                    // stays white.
                                    if (ShiftCB.IsChecked == true)
                                    {
                                        ((MainViewModel)this.DataContext).ImageSource23 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_standard_hotkey_bg_icon_2_s@3x.png", UriKind.RelativeOrAbsolute));
                                        ShiftCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)
                                            System.Windows.Media.ColorConverter.ConvertFromString("#ffffff"));
                                    }
                                    else
                                    {
                                        ((MainViewModel)this.DataContext).ImageSource23 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_standard_hotkey_bg_icon_2_n@3x.png", UriKind.RelativeOrAbsolute));
                                        ShiftCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)
                                            System.Windows.Media.ColorConverter.ConvertFromString("#ffffff"));
                                    }
                                    break;
                                case DisplayWidgetCenter.ThemeStyle.Standard:
                                    // Example: with the Standard theme and ShiftCB unchecked, the
                                    // result is the STD icon_2 _n file and #4d4d4d text.
                                    if (ShiftCB.IsChecked == true)
                                    {
                                        ((MainViewModel)this.DataContext).ImageSource23 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_2_s@3x.png", UriKind.RelativeOrAbsolute));
                                        ShiftCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)
                                            System.Windows.Media.ColorConverter.ConvertFromString("#ffffff"));
                                    }
                                    else
                                    {
                                        ((MainViewModel)this.DataContext).ImageSource23 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_2_n@3x.png", UriKind.RelativeOrAbsolute));
                                        ShiftCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)
                                            System.Windows.Media.ColorConverter.ConvertFromString("#4d4d4d"));
                                    }
                                    break;
                                case DisplayWidgetCenter.ThemeStyle.ProArt:
                                    // Example: with the ProArt theme and ShiftCB checked, the
                                    // result is the ProArt icon_2 _s file and #0f0f10 text.
                                    if (ShiftCB.IsChecked == true)
                                    {
                                        ((MainViewModel)this.DataContext).ImageSource23 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_hotkey_bg_icon_2_s@3x.png", UriKind.RelativeOrAbsolute));
                                        ShiftCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)
                                            System.Windows.Media.ColorConverter.ConvertFromString("#0f0f10"));
                                    }
                                    else
                                    {
                                        ((MainViewModel)this.DataContext).ImageSource23 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_hotkey_bg_icon_2_n@3x.png", UriKind.RelativeOrAbsolute));
                                        ShiftCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)
                                            System.Windows.Media.ColorConverter.ConvertFromString("#ebebeb"));
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }));
                        break;
                    // The LeftCB restore writes ImageSource24 with the icon_2 art and reads
                    // LeftCB.IsChecked. It is the last of the four pairs that must be kept in step
                    // with the enter handler.
                    case "LeftCB":
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            switch (DeviceStatus.DeviceTheme)
                            {
                                case DisplayWidgetCenter.ThemeStyle.ROG:
                                    if (LeftCB.IsChecked == true)
                                    {
                                        ((MainViewModel)this.DataContext).ImageSource24 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_standard_hotkey_bg_icon_2_s@3x.png", UriKind.RelativeOrAbsolute));
                                        LeftCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)
                                            System.Windows.Media.ColorConverter.ConvertFromString("#ffffff"));
                                    }
                                    else
                                    {
                                        ((MainViewModel)this.DataContext).ImageSource24 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_standard_hotkey_bg_icon_2_n@3x.png", UriKind.RelativeOrAbsolute));
                                        LeftCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)
                                            System.Windows.Media.ColorConverter.ConvertFromString("#ffffff"));
                                    }
                                    break;
                                case DisplayWidgetCenter.ThemeStyle.Standard:
                                    // Example: with the Standard theme and LeftCB checked, the
                                    // result is the STD icon_2 _s file and white text, the same
                                    // colour hover used.
                                    if (LeftCB.IsChecked == true)
                                    {
                                        ((MainViewModel)this.DataContext).ImageSource24 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_2_s@3x.png", UriKind.RelativeOrAbsolute));
                                        LeftCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)
                                            System.Windows.Media.ColorConverter.ConvertFromString("#ffffff"));
                                    }
                                    else
                                    {
                                        ((MainViewModel)this.DataContext).ImageSource24 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_2_n@3x.png", UriKind.RelativeOrAbsolute));
                                        LeftCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)
                                            System.Windows.Media.ColorConverter.ConvertFromString("#4d4d4d"));
                                    }
                                    break;
                                case DisplayWidgetCenter.ThemeStyle.ProArt:
                                    // Example: with the ProArt theme and LeftCB unchecked, the
                                    // result is the ProArt icon_2 _n file and #ebebeb text.
                                    if (LeftCB.IsChecked == true)
                                    {
                                        ((MainViewModel)this.DataContext).ImageSource24 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_hotkey_bg_icon_2_s@3x.png", UriKind.RelativeOrAbsolute));
                                        LeftCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)
                                            System.Windows.Media.ColorConverter.ConvertFromString("#0f0f10"));
                                    }
                                    else
                                    {
                                        ((MainViewModel)this.DataContext).ImageSource24 = new System.Windows.Media.Imaging.BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_hotkey_bg_icon_2_n@3x.png", UriKind.RelativeOrAbsolute));
                                        LeftCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)
                                            System.Windows.Media.ColorConverter.ConvertFromString("#ebebeb"));
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }));
                        break;
                    // Unknown names are ignored, as in the enter handler.
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// Opens the picture-in-picture / picture-by-picture setup window for the clicked button.
        /// The layout index is the digit at the end of the button name, from 1 to 8; for example,
        /// PIPPBPBTN3 gives index 3.
        /// </summary>
        private void CallPIPPBPWindow(System.Windows.Controls.Button button)
        {
            // After the switch, index can only be 1 to 8 or the starting 0.
            uint index = 0;
            // The string switch compares exactly and is case-sensitive, so a button named
            // PIPPBPBtn3 would fall to default.
            switch (button.Name)
            {
                case "PIPPBPBTN1":
                    index = 1;
                    break;
                case "PIPPBPBTN2":
                    index = 2;
                    break;
                case "PIPPBPBTN3":
                    index = 3;
                    break;
                case "PIPPBPBTN4":
                    index = 4;
                    break;
                // Example: clicking PIPPBPBTN5 matches this case and opens the window with index
                // 5.
                case "PIPPBPBTN5":
                    index = 5;
                    break;
                case "PIPPBPBTN6":
                    index = 6;
                    break;
                case "PIPPBPBTN7":
                    index = 7;
                    break;
                case "PIPPBPBTN8":
                    index = 8;
                    break;
                // A button with any other name keeps index 0, and the window still opens with that
                // index.
                default:
                    break;
            }
            // The window is owned by the application's main window, and CenterOwner centres it on
            // that window. The height and width of mainWindow are copied at open time, so later
            // resizing does not reach the new window through these arguments.
            var win = new PIPPBPWindow(this, hMonitor, index, mainWindow.Height, mainWindow.Width)
            { WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner, Owner = System.Windows.Application.Current.MainWindow };
            // Show is modeless: it returns at once, and every click opens another window, so
            // several can be open side by side.
            win.Show();
        }

        /// <summary>
        /// Shared click handler for the PIP/PBP buttons. A sender that is not a Button is ignored
        /// and no window opens.
        /// </summary>
        private void PIPPBPConfigBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Any number of buttons can share this handler, because only the sender's Name decides
            // the layout index.
            Button button = sender as Button;
            if (button != null)
            {
                // The sender is passed on as it is, and CallPIPPBPWindow reads only its Name.
                CallPIPPBPWindow(button);
            }
        }

        /// <summary>
        /// Toggles the monitor's KVM upstream between USB-B and USB-C on every KeyDown the keyboard
        /// hook raises. The key in e is never inspected here, so any key filtering has to happen
        /// where the hook fires the event. The current mode is read first because the target is
        /// always the other port.
        /// </summary>
        private void KeyBoardHook_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Both values start at 0. If GetKVMMode leaves them unwritten, the switch sees 0 and
            // acts only if one of the two handled KVMTable values is 0.
            uint KVMMode = 0;
            uint UpstreamMode = 0;
            // Both outputs are filled by reference. Only KVMMode decides what happens next.
            vcpAPI.GetKVMMode(hMonitor, ref KVMMode, ref UpstreamMode);
            // Only the two USB modes are handled. Any other value read back falls to default, so
            // nothing is written, logged or counted.
            switch (KVMMode)
            {
                // The case labels are int constants converted implicitly to the uint type of
                // KVMMode. This compiles only while both enum values are non-negative.
                case (int)KVMTable.USBB:
                    // The result of SetKVMMode is not examined here. The log line and count event
                    // follow whether or not the monitor took the change.
                    vcpAPI.SetKVMMode(hMonitor, (uint)KVMTable.USBC);
                    // KVMMode still holds the value read before the switch, so the logged number
                    // is the previous mode, not USB-C.
                    Log.Information("[DisplayWidgetCenter::GetKVMMode] Set KVM to C: " + KVMMode);
                    // The last argument names the port switched to, so the count records the
                    // direction of each toggle.
                    AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "MultiScreen-KVM Triggered", "USB-C");
                    break;
                // Two KeyDown events in a row switch the port away and back: the first reads USBB
                // and writes USBC, and the second reads USBC and writes USBB.
                case (int)KVMTable.USBC:
                    vcpAPI.SetKVMMode(hMonitor, (uint)KVMTable.USBB);
                    // As above, the logged number is the mode read before switching, not USB-B.
                    Log.Information("[DisplayWidgetCenter::GetKVMMode] Set KVM to B: " + KVMMode);
                    AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "MultiScreen-KVM Triggered", "USB-B");
                    break;
                default:
                    break;
            }
        }
    }
}
