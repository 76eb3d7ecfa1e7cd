/*
 * Swaps the background image and text color of four hotkey modifier checkboxes (CtrlCB, AltCB,
 * ShiftCB, LeftCB) on the MultiScreen page to match the current device theme. Each handler picks a
 * case by the checkbox's Name, then an image path and color for the ROG, Standard or ProArt theme.
 * The image goes into a numbered ImageSource property on the MainViewModel held in DataContext,
 * and the color is set directly on the checkbox Foreground. HotKey_Unchecked restores the resting
 * look and then refreshes the hotkey label through SetHotKeySetLabel, while HotKey_Enter applies
 * the hover look and leaves the label alone.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Reflection.Emit;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.TextFormatting;
using WPFLocalizeExtension.Engine;
using static DisplayWidgetCenter.SwitchDisplayForm;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// MultiScreen.xaml 的交互逻辑
    /// </summary>
    public partial class MultiScreen : BasePage
    {

        #region //快捷键相关
        /// <summary>
        /// Handles a modifier checkbox being unchecked by giving it the resting image and resting
        /// text color of the active theme, then rebuilding the hotkey label. The pairing is fixed:
        /// CtrlCB to ImageSource21, AltCB to 22, ShiftCB to 23 and LeftCB to 24. A sender that is
        /// not a CheckBox is ignored entirely, including the label refresh.
        /// </summary>
        private void HotKey_Unchecked(object sender, RoutedEventArgs e)
        {
            // The pattern match both filters and casts, so only CheckBox senders reach the switch.
            if (sender is CheckBox checkBox)
            {
                // Cases are chosen by the x:Name string, so a checkbox renamed in XAML matches no
                // case here and keeps its current look. The label below is still refreshed for it.
                switch (checkBox.Name)
                {
                    // CtrlCB writes ImageSource21 with the icon_1 background. Under Standard and
                    // ProArt its resting image is the "_d" file, while ROG uses "_n".
                    case "CtrlCB":
                        // The work is wrapped in an Action so it can go through Dispatcher.Invoke
                        // below. DeviceStatus.DeviceTheme is read when the lambda runs, not when
                        // it is created.
                        Action CtrlCBCheckedImageSourceTask = new Action(() =>
                        {
                            // Themes are tested one by one, and a DeviceTheme other than ROG,
                            // Standard or ProArt matches no branch, so neither image nor color
                            // changes. If DataContext is not a MainViewModel, the as-cast yields
                            // null and the property assignment throws NullReferenceException.
                            if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                            {
                                (DataContext as MainViewModel).ImageSource21 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_standard_hotkey_bg_icon_1_n@3x.png", UriKind.RelativeOrAbsolute));
                                // ColorConverter.ConvertFromString returns object, hence the cast
                                // to Color, and a new SolidColorBrush is built on every call. For
                                // example, "#ffffff" parses to A=255, R=255, G=255, B=255, because
                                // a six-digit form is taken as fully opaque.
                                CtrlCB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                            }
                            else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                            {
                                (DataContext as MainViewModel).ImageSource21 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_1_d@3x.png", UriKind.RelativeOrAbsolute));
                                // Standard resting text is the grey #4d4d4d.
                                CtrlCB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#4d4d4d"));
                            }
                            else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                            {
                                (DataContext as MainViewModel).ImageSource21 = new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_hotkey_bg_icon_1_d@3x.png", UriKind.RelativeOrAbsolute));
                                // ProArt resting text is the light grey #ebebeb.
                                CtrlCB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ebebeb"));
                            }
                        });
                        // Dispatcher.Invoke runs the Action synchronously on the page's dispatcher
                        // thread. Both the image and the color are therefore set before
                        // SetHotKeySetLabel runs.
                        Dispatcher.Invoke(CtrlCBCheckedImageSourceTask);
                        break;
                    // AltCB shares CtrlCB's icon_1 background but writes ImageSource22 and uses
                    // the "_n" file under every theme.
                    case "AltCB":
                        Action AltCBCheckedImageSourceTask = new Action(() =>
                        {
                            // Same theme test as the Ctrl case: an unknown theme leaves AltCB
                            // unchanged.
                            if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                            {
                                (DataContext as MainViewModel).ImageSource22 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_standard_hotkey_bg_icon_1_n@3x.png", UriKind.RelativeOrAbsolute));
                                AltCB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                            }
                            else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                            {
                                (DataContext as MainViewModel).ImageSource22 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_1_n@3x.png", UriKind.RelativeOrAbsolute));
                                AltCB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#4d4d4d"));
                            }
                            else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                            {
                                (DataContext as MainViewModel).ImageSource22 = new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_hotkey_bg_icon_1_n@3x.png", UriKind.RelativeOrAbsolute));
                                AltCB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ebebeb"));
                            }
                        });
                        Dispatcher.Invoke(AltCBCheckedImageSourceTask);
                        break;
                    // ShiftCB writes ImageSource23 and switches to the icon_2 background, which
                    // LeftCB shares.
                    case "ShiftCB":
                        Action ShiftCBCheckedImageSourceTask = new Action(() =>
                        {
                            if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                            {
                                (DataContext as MainViewModel).ImageSource23 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_standard_hotkey_bg_icon_2_n@3x.png", UriKind.RelativeOrAbsolute));
                                ShiftCB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                            }
                            else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                            {
                                (DataContext as MainViewModel).ImageSource23 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_2_n@3x.png", UriKind.RelativeOrAbsolute));
                                ShiftCB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#4d4d4d"));
                            }
                            else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                            {
                                (DataContext as MainViewModel).ImageSource23 = new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_hotkey_bg_icon_2_n@3x.png", UriKind.RelativeOrAbsolute));
                                ShiftCB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ebebeb"));
                            }
                        });
                        Dispatcher.Invoke(ShiftCBCheckedImageSourceTask);
                        break;
                    // LeftCB writes ImageSource24, and its images and colors match the ShiftCB
                    // case exactly, so only the target property and control differ.
                    case "LeftCB":
                        Action LeftCBCheckedImageSourceTask = new Action(() =>
                        {
                            if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                            {
                                (DataContext as MainViewModel).ImageSource24 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_standard_hotkey_bg_icon_2_n@3x.png", UriKind.RelativeOrAbsolute));
                                LeftCB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                            }
                            else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                            {
                                (DataContext as MainViewModel).ImageSource24 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_2_n@3x.png", UriKind.RelativeOrAbsolute));
                                LeftCB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#4d4d4d"));
                            }
                            else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                            {
                                (DataContext as MainViewModel).ImageSource24 = new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_hotkey_bg_icon_2_n@3x.png", UriKind.RelativeOrAbsolute));
                                LeftCB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ebebeb"));
                            }
                        });
                        // Because the invoke is synchronous, SetHotKeySetLabel after the switch
                        // runs once the state is set. It runs for every CheckBox sender, including
                        // one whose Name matches no case.
                        Dispatcher.Invoke(LeftCBCheckedImageSourceTask);
                        break;
                }
                //设置快捷键显示
                SetHotKeySetLabel();
            }
        }
        /// <summary>
        /// Handles the mouse entering a modifier checkbox by switching it to the theme's "_h" hover
        /// image and hover text color. It does not read IsChecked, so a checked box also gets the
        /// hover look, and it does not refresh the hotkey label. HotKey_Unchecked writes the same
        /// ImageSource properties and Foreground values, so whichever handler runs last decides the
        /// appearance.
        /// </summary>
        private void HotKey_Enter(object sender, MouseEventArgs e)
        {
            //更改快捷键按钮背景
            if (sender is CheckBox checkBox)
            {
                // Cases are chosen by Name, as in HotKey_Unchecked. A name that matches no case
                // changes nothing, and a non-CheckBox sender is skipped.
                switch (checkBox.Name)
                {
                    case "CtrlCB":

                        // CtrlCB hover uses the icon_1_h file for all three themes, written to
                        // ImageSource21.
                        Action CtrlCBUncheckImageSourceFocusTask = new Action(() =>
                        {
                            // Hover colors reverse the resting ones: ROG goes from white to the
                            // dark #262626, Standard from #4d4d4d to white, and ProArt from
                            // #ebebeb to #0f0f10. An unknown theme matches no branch and nothing
                            // changes.
                            if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                            {
                                (DataContext as MainViewModel).ImageSource21 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_standard_hotkey_bg_icon_1_h@3x.png", UriKind.RelativeOrAbsolute));
                                // ROG hover text is the dark #262626.
                                CtrlCB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#262626"));
                            }
                            else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                            {
                                (DataContext as MainViewModel).ImageSource21 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_1_h@3x.png", UriKind.RelativeOrAbsolute));
                                CtrlCB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                            }
                            else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                            {
                                (DataContext as MainViewModel).ImageSource21 = new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_hotkey_bg_icon_1_h@3x.png", UriKind.RelativeOrAbsolute));
                                CtrlCB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0f0f10"));
                            }
                        });
                        // Runs synchronously on the dispatcher thread, as in HotKey_Unchecked.
                        Dispatcher.Invoke(CtrlCBUncheckImageSourceFocusTask);
                        break;
                    // AltCB hover uses the same images and colors as CtrlCB but writes
                    // ImageSource22 and AltCB.Foreground.
                    case "AltCB":

                        Action AltCBUncheckImageSourceFocusTask = new Action(() =>
                        {
                            if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                            {
                                (DataContext as MainViewModel).ImageSource22 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_standard_hotkey_bg_icon_1_h@3x.png", UriKind.RelativeOrAbsolute));
                                AltCB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#262626"));
                            }
                            else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                            {
                                (DataContext as MainViewModel).ImageSource22 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_1_h@3x.png", UriKind.RelativeOrAbsolute));
                                AltCB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                            }
                            else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                            {
                                (DataContext as MainViewModel).ImageSource22 = new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_hotkey_bg_icon_1_h@3x.png", UriKind.RelativeOrAbsolute));
                                AltCB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0f0f10"));
                            }
                        });
                        Dispatcher.Invoke(AltCBUncheckImageSourceFocusTask);
                        break;
                    // ShiftCB hover uses icon_2_h, matching its icon_2 resting background, and
                    // writes ImageSource23.
                    case "ShiftCB":
                        Action ShiftCBUncheckImageSourceFocusTask = new Action(() =>
                        {
                            if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                            {
                                (DataContext as MainViewModel).ImageSource23 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_standard_hotkey_bg_icon_2_h@3x.png", UriKind.RelativeOrAbsolute));
                                ShiftCB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#262626"));
                            }
                            else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                            {
                                (DataContext as MainViewModel).ImageSource23 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_2_h@3x.png", UriKind.RelativeOrAbsolute));
                                ShiftCB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                            }
                            else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                            {
                                (DataContext as MainViewModel).ImageSource23 = new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_hotkey_bg_icon_2_h@3x.png", UriKind.RelativeOrAbsolute));
                                ShiftCB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0f0f10"));
                            }
                        });
                        Dispatcher.Invoke(ShiftCBUncheckImageSourceFocusTask);
                        break;
                    // LeftCB hover is the same as ShiftCB except for the target ImageSource24 and
                    // LeftCB.Foreground.
                    case "LeftCB":
                        Action LeftCBUncheckImageSourceFocusTask = new Action(() =>
                        {
                            if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                            {
                                (DataContext as MainViewModel).ImageSource24 = new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_standard_hotkey_bg_icon_2_h@3x.png", UriKind.RelativeOrAbsolute));
                                LeftCB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#262626"));
                            }
                            else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                            {
                                (DataContext as MainViewModel).ImageSource24 = new BitmapImage(new Uri("../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_2_h@3x.png", UriKind.RelativeOrAbsolute));
                                LeftCB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                            }
                            else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                            {
                                (DataContext as MainViewModel).ImageSource24 = new BitmapImage(new Uri("../UIContent/ProArt/briveria_dwc_standard_hotkey_bg_icon_2_h@3x.png", UriKind.RelativeOrAbsolute));
                                LeftCB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0f0f10"));
                            }
                        });
                        // After this the handler returns, and nothing beyond the image and color
                        // is updated on hover.
                        Dispatcher.Invoke(LeftCBUncheckImageSourceFocusTask);
                        break;
                }
            }
        }
        #endregion//快捷键相关
    }
}
