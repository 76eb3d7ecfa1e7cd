/*
 * Sets the icons and label colors of a multi-screen settings page from the current device theme
 * and the on/off state of each section. Every setter casts DataContext to MainViewModel and
 * assigns new BitmapImage objects to its numbered ImageSource properties: slots 1 to 13 for
 * multi-frame, 14 to 20 and 25 for PIP/PBP, and 21 to 24 for KVM. The theme picks the folder
 * (Antigua uses ROG, Standard uses STD, ProArt uses ProArt), and the on/off flag picks the "n" or
 * "d" file. PBP slots 19, 20 and 25 first ask GetProArtStyleIconUri for style 6, 7 or 8 and use
 * the theme file only when that returns null; the three per-style methods repeat that choice for a
 * single slot. SetThemeStyle reads the three section checkboxes and hands their states to the
 * matching switch-status methods.
 */
using CommunityToolkit.Mvvm.Input;
using System;
using System.Net.Http;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// MultiScreen.xaml 的互動邏輯
    /// </summary>
    public partial class MultiScreen : BasePage
    {
        /// <summary>
        /// Sets all eight PIP/PBP slots (14 to 20 and 25) for the current theme in one pass, with
        /// "n" files when on and "d" files when off. Slots 14 to 18 always come from the theme
        /// folder, while 19, 20 and 25 take GetProArtStyleIconUri(6, 7 or 8) whenever it returns
        /// non-null. A theme value outside the three cases leaves every slot as it was. If
        /// DataContext is another type, the cast throws InvalidCastException. If DataContext is
        /// null, the first assignment throws NullReferenceException.
        /// </summary>
        public void SetPIPPBPImageSource(bool isPIPPBPEnable)
        {
            switch (DeviceStatus.DeviceTheme)
            {
                // Antigua draws every file from the ROG folder, and its "n" and "d" names differ
                // only in that suffix, so swapping the suffix is enough to switch a slot between
                // states.
                case DisplayWidgetCenter.ThemeStyle.Antigua:
                    // Slot 14 takes pip_02 and slot 15 takes pip_01, so slot numbers do not follow
                    // file numbers; the same order holds in the "d" branch and in the other
                    // themes. Slot 25 falls back to the same pbp_01 file as slot 18, so the two
                    // show the same image unless GetProArtStyleIconUri(8, ...) returns a path.
                    if (isPIPPBPEnable)
                    {
                        ((MainViewModel)DataContext).ImageSource14 = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_02_n@3x.png", UriKind.RelativeOrAbsolute));
                        ((MainViewModel)DataContext).ImageSource15 = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_01_n@3x.png", UriKind.RelativeOrAbsolute));
                        ((MainViewModel)DataContext).ImageSource16 = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_03_n@3x.png", UriKind.RelativeOrAbsolute));
                        ((MainViewModel)DataContext).ImageSource17 = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_04_n@3x.png", UriKind.RelativeOrAbsolute));
                        ((MainViewModel)DataContext).ImageSource18 = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pbp_01_n@3x.png", UriKind.RelativeOrAbsolute));
                        ((MainViewModel)DataContext).ImageSource19 = new System.Windows.Media.Imaging.BitmapImage(new Uri(GetProArtStyleIconUri(6,"n") ?? @"../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pbp_02_n@3x.png", UriKind.RelativeOrAbsolute));
                        ((MainViewModel)DataContext).ImageSource20 = new System.Windows.Media.Imaging.BitmapImage(new Uri(GetProArtStyleIconUri(7,"n") ?? @"../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pbp_03_n@3x.png", UriKind.RelativeOrAbsolute));
                        ((MainViewModel)DataContext).ImageSource25 = new System.Windows.Media.Imaging.BitmapImage(new Uri(GetProArtStyleIconUri(8,"n") ?? @"../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pbp_01_n@3x.png", UriKind.RelativeOrAbsolute));
                    }
                    else
                    {
                        ((MainViewModel)DataContext).ImageSource14 = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_02_d@3x.png", UriKind.RelativeOrAbsolute));
                        ((MainViewModel)DataContext).ImageSource15 = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_01_d@3x.png", UriKind.RelativeOrAbsolute));
                        ((MainViewModel)DataContext).ImageSource16 = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_03_d@3x.png", UriKind.RelativeOrAbsolute));
                        ((MainViewModel)DataContext).ImageSource17 = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_04_d@3x.png", UriKind.RelativeOrAbsolute));
                        ((MainViewModel)DataContext).ImageSource18 = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pbp_01_d@3x.png", UriKind.RelativeOrAbsolute));
                        ((MainViewModel)DataContext).ImageSource19 = new System.Windows.Media.Imaging.BitmapImage(new Uri(GetProArtStyleIconUri(6,"d") ?? @"../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pbp_02_d@3x.png", UriKind.RelativeOrAbsolute));
                        ((MainViewModel)DataContext).ImageSource20 = new System.Windows.Media.Imaging.BitmapImage(new Uri(GetProArtStyleIconUri(7,"d") ?? @"../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pbp_03_d@3x.png", UriKind.RelativeOrAbsolute));
                        ((MainViewModel)DataContext).ImageSource25 = new System.Windows.Media.Imaging.BitmapImage(new Uri(GetProArtStyleIconUri(8,"d") ?? @"../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pbp_01_d@3x.png", UriKind.RelativeOrAbsolute));
                    }
                    break;
                // Standard uses the STD folder, but its "n" and "d" sets have different stems (for
                // example mode_style_icon_pip_quadrant_2_n against
                // standard_mode_style_icon_pip_02_d), so each state spells out its own paths
                // instead of swapping a suffix.
                case DisplayWidgetCenter.ThemeStyle.Standard:
                    // Slot 19 falls back to mode_style_icon_pbp_2_n and slot 20 to
                    // standard_mode_style_icon_pbp_02_n. SetPBPStyle6ImageSource and
                    // SetPBPStyle7ImageSource repeat these exact paths, so a renamed file has to
                    // be changed in both places.
                    if (isPIPPBPEnable)
                    {
                        ((MainViewModel)DataContext).ImageSource14 = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"../UIContent/STD/briveria_dwc_mode_style_icon_pip_quadrant_2_n@3x.png", UriKind.RelativeOrAbsolute));
                        ((MainViewModel)DataContext).ImageSource15 = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"../UIContent/STD/briveria_dwc_mode_style_icon_pip_quadrant_1_n@3x.png", UriKind.RelativeOrAbsolute));
                        ((MainViewModel)DataContext).ImageSource16 = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"../UIContent/STD/briveria_dwc_mode_style_icon_pip_quadrant_3_n@3x.png", UriKind.RelativeOrAbsolute));
                        ((MainViewModel)DataContext).ImageSource17 = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"../UIContent/STD/briveria_dwc_mode_style_icon_pip_quadrant_4_n@3x.png", UriKind.RelativeOrAbsolute));
                        ((MainViewModel)DataContext).ImageSource18 = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"../UIContent/STD/briveria_dwc_mode_style_icon_pbp_1_n@3x.png", UriKind.RelativeOrAbsolute));
                        ((MainViewModel)DataContext).ImageSource19 = new System.Windows.Media.Imaging.BitmapImage(new Uri(GetProArtStyleIconUri(6,"n") ?? @"../UIContent/STD/briveria_dwc_mode_style_icon_pbp_2_n@3x.png", UriKind.RelativeOrAbsolute));
                        ((MainViewModel)DataContext).ImageSource20 = new System.Windows.Media.Imaging.BitmapImage(new Uri(GetProArtStyleIconUri(7,"n") ?? @"../UIContent/STD/briveria_dwc_standard_mode_style_icon_pbp_02_n@3x.png", UriKind.RelativeOrAbsolute));
                        ((MainViewModel)DataContext).ImageSource25 = new System.Windows.Media.Imaging.BitmapImage(new Uri(GetProArtStyleIconUri(8,"n") ?? @"../UIContent/STD/briveria_dwc_mode_style_icon_pbp_1_n@3x.png", UriKind.RelativeOrAbsolute));
                    }
                    else
                    {
                        ((MainViewModel)DataContext).ImageSource14 = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"../UIContent/STD/briveria_dwc_standard_mode_style_icon_pip_02_d@3x.png", UriKind.RelativeOrAbsolute));
                        ((MainViewModel)DataContext).ImageSource15 = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"../UIContent/STD/briveria_dwc_standard_mode_style_icon_pip_01_d@3x.png", UriKind.RelativeOrAbsolute));
                        ((MainViewModel)DataContext).ImageSource16 = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"../UIContent/STD/briveria_dwc_standard_mode_style_icon_pip_03_d@3x.png", UriKind.RelativeOrAbsolute));
                        ((MainViewModel)DataContext).ImageSource17 = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"../UIContent/STD/briveria_dwc_standard_mode_style_icon_pip_04_d@3x.png", UriKind.RelativeOrAbsolute));
                        ((MainViewModel)DataContext).ImageSource18 = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"../UIContent/STD/briveria_dwc_standard_mode_style_icon_pbp_01_d@3x.png", UriKind.RelativeOrAbsolute));
                        ((MainViewModel)DataContext).ImageSource19 = new System.Windows.Media.Imaging.BitmapImage(new Uri(GetProArtStyleIconUri(6,"d") ?? @"../UIContent/STD/briveria_dwc_standard_mode_style_icon_pbp_02_d@3x.png", UriKind.RelativeOrAbsolute));
                        ((MainViewModel)DataContext).ImageSource20 = new System.Windows.Media.Imaging.BitmapImage(new Uri(GetProArtStyleIconUri(7,"d") ?? @"../UIContent/STD/briveria_dwc_standard_mode_style_icon_pbp_03_d@3x.png", UriKind.RelativeOrAbsolute));
                        ((MainViewModel)DataContext).ImageSource25 = new System.Windows.Media.Imaging.BitmapImage(new Uri(GetProArtStyleIconUri(8,"d") ?? @"../UIContent/STD/briveria_dwc_standard_mode_style_icon_pbp_01_d@3x.png", UriKind.RelativeOrAbsolute));
                    }
                    break;
                // ProArt uses the same file names as Standard under the ProArt folder, including
                // the split between the plain "n" stems and the standard_ "d" stems.
                case DisplayWidgetCenter.ThemeStyle.ProArt:
                    // As in the other themes, a non-null result from GetProArtStyleIconUri means
                    // the ProArt path after ?? is never used for slots 19, 20 and 25.
                    if (isPIPPBPEnable)
                    {
                        ((MainViewModel)DataContext).ImageSource14 = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"../UIContent/ProArt/briveria_dwc_mode_style_icon_pip_quadrant_2_n@3x.png", UriKind.RelativeOrAbsolute));
                        ((MainViewModel)DataContext).ImageSource15 = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"../UIContent/ProArt/briveria_dwc_mode_style_icon_pip_quadrant_1_n@3x.png", UriKind.RelativeOrAbsolute));
                        ((MainViewModel)DataContext).ImageSource16 = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"../UIContent/ProArt/briveria_dwc_mode_style_icon_pip_quadrant_3_n@3x.png", UriKind.RelativeOrAbsolute));
                        ((MainViewModel)DataContext).ImageSource17 = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"../UIContent/ProArt/briveria_dwc_mode_style_icon_pip_quadrant_4_n@3x.png", UriKind.RelativeOrAbsolute));
                        ((MainViewModel)DataContext).ImageSource18 = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"../UIContent/ProArt/briveria_dwc_mode_style_icon_pbp_1_n@3x.png", UriKind.RelativeOrAbsolute));
                        ((MainViewModel)DataContext).ImageSource19 = new System.Windows.Media.Imaging.BitmapImage(new Uri(GetProArtStyleIconUri(6,"n") ?? @"../UIContent/ProArt/briveria_dwc_mode_style_icon_pbp_2_n@3x.png", UriKind.RelativeOrAbsolute));
                        ((MainViewModel)DataContext).ImageSource20 = new System.Windows.Media.Imaging.BitmapImage(new Uri(GetProArtStyleIconUri(7,"n") ?? @"../UIContent/ProArt/briveria_dwc_standard_mode_style_icon_pbp_02_n@3x.png", UriKind.RelativeOrAbsolute));
                        ((MainViewModel)DataContext).ImageSource25 = new System.Windows.Media.Imaging.BitmapImage(new Uri(GetProArtStyleIconUri(8,"n") ?? @"../UIContent/ProArt/briveria_dwc_mode_style_icon_pbp_1_n@3x.png", UriKind.RelativeOrAbsolute));
                    }
                    else
                    {
                        ((MainViewModel)DataContext).ImageSource14 = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"../UIContent/ProArt/briveria_dwc_standard_mode_style_icon_pip_02_d@3x.png", UriKind.RelativeOrAbsolute));
                        ((MainViewModel)DataContext).ImageSource15 = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"../UIContent/ProArt/briveria_dwc_standard_mode_style_icon_pip_01_d@3x.png", UriKind.RelativeOrAbsolute));
                        ((MainViewModel)DataContext).ImageSource16 = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"../UIContent/ProArt/briveria_dwc_standard_mode_style_icon_pip_03_d@3x.png", UriKind.RelativeOrAbsolute));
                        ((MainViewModel)DataContext).ImageSource17 = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"../UIContent/ProArt/briveria_dwc_standard_mode_style_icon_pip_04_d@3x.png", UriKind.RelativeOrAbsolute));
                        ((MainViewModel)DataContext).ImageSource18 = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"../UIContent/ProArt/briveria_dwc_standard_mode_style_icon_pbp_01_d@3x.png", UriKind.RelativeOrAbsolute));
                        ((MainViewModel)DataContext).ImageSource19 = new System.Windows.Media.Imaging.BitmapImage(new Uri(GetProArtStyleIconUri(6,"d") ?? @"../UIContent/ProArt/briveria_dwc_standard_mode_style_icon_pbp_02_d@3x.png", UriKind.RelativeOrAbsolute));
                        ((MainViewModel)DataContext).ImageSource20 = new System.Windows.Media.Imaging.BitmapImage(new Uri(GetProArtStyleIconUri(7,"d") ?? @"../UIContent/ProArt/briveria_dwc_standard_mode_style_icon_pbp_03_d@3x.png", UriKind.RelativeOrAbsolute));
                        ((MainViewModel)DataContext).ImageSource25 = new System.Windows.Media.Imaging.BitmapImage(new Uri(GetProArtStyleIconUri(8,"d") ?? @"../UIContent/ProArt/briveria_dwc_standard_mode_style_icon_pbp_01_d@3x.png", UriKind.RelativeOrAbsolute));
                    }
                    break;
            }

        }
        /// <summary>
        /// Refreshes only slot 19 (PBP style 6) and leaves the other PIP/PBP slots untouched. For
        /// any theme and flag, the result matches what SetPIPPBPImageSource puts in slot 19.
        /// </summary>
        public void SetPBPStyle6ImageSource(bool isPIPPBPEnable)
        {
            // "n" is used for on and "d" for off, the same suffixes the full setter hardcodes in
            // its two branches.
            string suffix = isPIPPBPEnable ? "n" : "d";
            // Called before the switch, so it runs even when the theme matches no case. A null
            // result means the theme's own file is used.
            string iconUri = GetProArtStyleIconUri(6, suffix);
            switch (DeviceStatus.DeviceTheme)
            {
                case DisplayWidgetCenter.ThemeStyle.Antigua:
                    ((MainViewModel)DataContext).ImageSource19 = new System.Windows.Media.Imaging.BitmapImage(new Uri(iconUri ?? $"../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pbp_02_{suffix}@3x.png", UriKind.RelativeOrAbsolute));
                    break;
                // Standard's "n" and "d" files have different stems, so the fallback picks one of
                // two full paths rather than interpolating the suffix.
                case DisplayWidgetCenter.ThemeStyle.Standard:
                    ((MainViewModel)DataContext).ImageSource19 = new System.Windows.Media.Imaging.BitmapImage(new Uri(iconUri ?? (isPIPPBPEnable ? @"../UIContent/STD/briveria_dwc_mode_style_icon_pbp_2_n@3x.png" : @"../UIContent/STD/briveria_dwc_standard_mode_style_icon_pbp_02_d@3x.png"), UriKind.RelativeOrAbsolute));
                    break;
                // Same choice as Standard, using the ProArt folder paths.
                case DisplayWidgetCenter.ThemeStyle.ProArt:
                    ((MainViewModel)DataContext).ImageSource19 = new System.Windows.Media.Imaging.BitmapImage(new Uri(iconUri ?? (isPIPPBPEnable ? @"../UIContent/ProArt/briveria_dwc_mode_style_icon_pbp_2_n@3x.png" : @"../UIContent/ProArt/briveria_dwc_standard_mode_style_icon_pbp_02_d@3x.png"), UriKind.RelativeOrAbsolute));
                    break;
            }
        }
        /// <summary>
        /// Refreshes only slot 20 (PBP style 7) with the same rules as SetPBPStyle6ImageSource. Its
        /// output matches slot 20 of SetPIPPBPImageSource.
        /// </summary>
        public void SetPBPStyle7ImageSource(bool isPIPPBPEnable)
        {
            string suffix = isPIPPBPEnable ? "n" : "d";
            // Style 7 pairs with slot 20. For Standard and ProArt, the "n" fallback is pbp_02_n
            // while the "d" fallback is pbp_03_d, so the two states show different file numbers.
            string iconUri = GetProArtStyleIconUri(7, suffix);
            switch (DeviceStatus.DeviceTheme)
            {
                case DisplayWidgetCenter.ThemeStyle.Antigua:
                    ((MainViewModel)DataContext).ImageSource20 = new System.Windows.Media.Imaging.BitmapImage(new Uri(iconUri ?? $"../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pbp_03_{suffix}@3x.png", UriKind.RelativeOrAbsolute));
                    break;
                case DisplayWidgetCenter.ThemeStyle.Standard:
                    ((MainViewModel)DataContext).ImageSource20 = new System.Windows.Media.Imaging.BitmapImage(new Uri(iconUri ?? (isPIPPBPEnable ? @"../UIContent/STD/briveria_dwc_standard_mode_style_icon_pbp_02_n@3x.png" : @"../UIContent/STD/briveria_dwc_standard_mode_style_icon_pbp_03_d@3x.png"), UriKind.RelativeOrAbsolute));
                    break;
                case DisplayWidgetCenter.ThemeStyle.ProArt:
                    ((MainViewModel)DataContext).ImageSource20 = new System.Windows.Media.Imaging.BitmapImage(new Uri(iconUri ?? (isPIPPBPEnable ? @"../UIContent/ProArt/briveria_dwc_standard_mode_style_icon_pbp_02_n@3x.png" : @"../UIContent/ProArt/briveria_dwc_standard_mode_style_icon_pbp_03_d@3x.png"), UriKind.RelativeOrAbsolute));
                    break;
            }
        }
        /// <summary>
        /// Refreshes only slot 25 (PBP style 8). Its fallbacks reuse the pbp_01 or pbp_1 files that
        /// slot 18 shows in the same theme and state, matching slot 25 of SetPIPPBPImageSource.
        /// </summary>
        public void SetPBPStyle8ImageSource(bool isPIPPBPEnable)
        {
            string suffix = isPIPPBPEnable ? "n" : "d";
            // A null result leaves slot 25 showing the same theme file as slot 18.
            string iconUri = GetProArtStyleIconUri(8, suffix);

            switch (DeviceStatus.DeviceTheme)
            {
                case DisplayWidgetCenter.ThemeStyle.Antigua:
                    ((MainViewModel)DataContext).ImageSource25 = new System.Windows.Media.Imaging.BitmapImage(new Uri(iconUri ?? $"../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pbp_01_{suffix}@3x.png", UriKind.RelativeOrAbsolute));
                    break;
                // When on, Standard's fallback is mode_style_icon_pbp_1_n, the file that slot 18
                // gets from the full setter.
                case DisplayWidgetCenter.ThemeStyle.Standard:
                    ((MainViewModel)DataContext).ImageSource25 = new System.Windows.Media.Imaging.BitmapImage(new Uri(iconUri ?? (isPIPPBPEnable ? @"../UIContent/STD/briveria_dwc_mode_style_icon_pbp_1_n@3x.png" : @"../UIContent/STD/briveria_dwc_standard_mode_style_icon_pbp_01_d@3x.png"), UriKind.RelativeOrAbsolute));
                    break;
                case DisplayWidgetCenter.ThemeStyle.ProArt:
                    ((MainViewModel)DataContext).ImageSource25 = new System.Windows.Media.Imaging.BitmapImage(new Uri(iconUri ?? (isPIPPBPEnable ? @"../UIContent/ProArt/briveria_dwc_mode_style_icon_pbp_1_n@3x.png" : @"../UIContent/ProArt/briveria_dwc_standard_mode_style_icon_pbp_01_d@3x.png"), UriKind.RelativeOrAbsolute));
                    break;
            }
        }

        /// <summary>
        /// Sets the four KVM hotkey background slots (21 to 24) and, when on, the Foreground of
        /// CtrlCB, AltCB, ShiftCB and LeftCB. Slots 21 and 22 share icon_1, and slots 23 and 24
        /// share icon_2. Turning it off only swaps the images to their "d" files, and the four
        /// Foreground brushes keep whatever value they last had. A theme outside the three cases
        /// changes nothing.
        /// </summary>
        public void SetKVMImageSource(bool isKVMEnable)
        {
            switch (DeviceStatus.DeviceTheme)
            {
                // Antigua reads the hotkey backgrounds from the ROG folder, though the file names
                // carry the same standard_ stem that the other themes use.
                case DisplayWidgetCenter.ThemeStyle.Antigua:
                    if (isKVMEnable)
                    {
                        // ColorConverter.ConvertFromString returns an object, which the cast
                        // unboxes to a Color. "#ffffff" parses to opaque white, and each control
                        // gets its own new brush.
                        CtrlCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#ffffff"));
                        AltCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#ffffff"));
                        ShiftCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#ffffff"));
                        LeftCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#ffffff"));

                        ((MainViewModel)DataContext).ImageSource21 = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"../UIContent/ROG/briveria_dwc_standard_hotkey_bg_icon_1_n@3x.png", UriKind.RelativeOrAbsolute));
                        ((MainViewModel)DataContext).ImageSource22 = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"../UIContent/ROG/briveria_dwc_standard_hotkey_bg_icon_1_n@3x.png", UriKind.RelativeOrAbsolute));
                        ((MainViewModel)DataContext).ImageSource23 = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"../UIContent/ROG/briveria_dwc_standard_hotkey_bg_icon_2_n@3x.png", UriKind.RelativeOrAbsolute));
                        ((MainViewModel)DataContext).ImageSource24 = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"../UIContent/ROG/briveria_dwc_standard_hotkey_bg_icon_2_n@3x.png", UriKind.RelativeOrAbsolute));

                    }
                    else
                    {
                        ((MainViewModel)DataContext).ImageSource21 = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"../UIContent/ROG/briveria_dwc_standard_hotkey_bg_icon_1_d@3x.png", UriKind.RelativeOrAbsolute));
                        ((MainViewModel)DataContext).ImageSource22 = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"../UIContent/ROG/briveria_dwc_standard_hotkey_bg_icon_1_d@3x.png", UriKind.RelativeOrAbsolute));
                        ((MainViewModel)DataContext).ImageSource23 = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"../UIContent/ROG/briveria_dwc_standard_hotkey_bg_icon_2_d@3x.png", UriKind.RelativeOrAbsolute));
                        ((MainViewModel)DataContext).ImageSource24 = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"../UIContent/ROG/briveria_dwc_standard_hotkey_bg_icon_2_d@3x.png", UriKind.RelativeOrAbsolute));
                    }
                    break;
                // When KVM is on, Standard sets the label text to #4d4d4d, a dark gray.
                case DisplayWidgetCenter.ThemeStyle.Standard:
                    if (isKVMEnable)
                    {
                        CtrlCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#4d4d4d"));
                        AltCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#4d4d4d"));
                        ShiftCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#4d4d4d"));
                        LeftCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#4d4d4d"));

                        ((MainViewModel)DataContext).ImageSource21 = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_1_n@3x.png", UriKind.RelativeOrAbsolute));
                        ((MainViewModel)DataContext).ImageSource22 = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_1_n@3x.png", UriKind.RelativeOrAbsolute));
                        ((MainViewModel)DataContext).ImageSource23 = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_2_n@3x.png", UriKind.RelativeOrAbsolute));
                        ((MainViewModel)DataContext).ImageSource24 = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_2_n@3x.png", UriKind.RelativeOrAbsolute));
                    }
                    else
                    {
                        ((MainViewModel)DataContext).ImageSource21 = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_1_d@3x.png", UriKind.RelativeOrAbsolute));
                        ((MainViewModel)DataContext).ImageSource22 = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_1_d@3x.png", UriKind.RelativeOrAbsolute));
                        ((MainViewModel)DataContext).ImageSource23 = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_2_d@3x.png", UriKind.RelativeOrAbsolute));
                        ((MainViewModel)DataContext).ImageSource24 = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_2_d@3x.png", UriKind.RelativeOrAbsolute));
                    }
                    break;
                // When KVM is on, ProArt sets the label text to #ebebeb, a light gray. Its hotkey
                // files have the same names as in the other themes, under the ProArt folder.
                case DisplayWidgetCenter.ThemeStyle.ProArt:
                    if (isKVMEnable)
                    {
                        CtrlCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#ebebeb"));
                        AltCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#ebebeb"));
                        ShiftCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#ebebeb"));
                        LeftCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#ebebeb"));

                        ((MainViewModel)DataContext).ImageSource21 = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"../UIContent/ProArt/briveria_dwc_standard_hotkey_bg_icon_1_n@3x.png", UriKind.RelativeOrAbsolute));
                        ((MainViewModel)DataContext).ImageSource22 = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"../UIContent/ProArt/briveria_dwc_standard_hotkey_bg_icon_1_n@3x.png", UriKind.RelativeOrAbsolute));
                        ((MainViewModel)DataContext).ImageSource23 = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"../UIContent/ProArt/briveria_dwc_standard_hotkey_bg_icon_2_n@3x.png", UriKind.RelativeOrAbsolute));
                        ((MainViewModel)DataContext).ImageSource24 = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"../UIContent/ProArt/briveria_dwc_standard_hotkey_bg_icon_2_n@3x.png", UriKind.RelativeOrAbsolute));
                    }
                    else
                    {
                        ((MainViewModel)DataContext).ImageSource21 = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"../UIContent/ProArt/briveria_dwc_standard_hotkey_bg_icon_1_d@3x.png", UriKind.RelativeOrAbsolute));
                        ((MainViewModel)DataContext).ImageSource22 = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"../UIContent/ProArt/briveria_dwc_standard_hotkey_bg_icon_1_d@3x.png", UriKind.RelativeOrAbsolute));
                        ((MainViewModel)DataContext).ImageSource23 = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"../UIContent/ProArt/briveria_dwc_standard_hotkey_bg_icon_2_d@3x.png", UriKind.RelativeOrAbsolute));
                        ((MainViewModel)DataContext).ImageSource24 = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"../UIContent/ProArt/briveria_dwc_standard_hotkey_bg_icon_2_d@3x.png", UriKind.RelativeOrAbsolute));
                    }
                    break;
            }

        }
            /// <summary>
        /// Sets the thirteen layout icons (slots 1 to 13) to their plain ("n") look, on or off: the
        /// multi-frame set has only plain and selected ("s") icons, and SetMultiFrameSwitchStatus
        /// gives the checked styles their "s" icon when on. Only the ROG folder holds multi-frame
        /// icons, so every theme draws from it (Antigua does so for its other icons too).
        /// </summary>
        public void SetMultiFrameImageSource(bool isMultiFrameEnable)
        {
            // Icon number of each style box, as SubMultiFrame_Unchecked uses them.
            System.Windows.Media.ImageSource Icon(string number) => new System.Windows.Media.Imaging.BitmapImage(new Uri(@"../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_" + number + "_n@3x.png", UriKind.RelativeOrAbsolute));
            // DataContext is cast once and reused for all thirteen assignments. The cast throws
            // InvalidCastException if the page's DataContext is not a MainViewModel.
            MainViewModel model = (MainViewModel)DataContext;
            model.ImageSource1 = Icon("01");
            model.ImageSource2 = Icon("02");
            model.ImageSource3 = Icon("03");
            model.ImageSource4 = Icon("04");
            // Slots 5 and 6 take files 11 and 12, so after slot 4 the file numbers no longer
            // follow the slot numbers.
            model.ImageSource5 = Icon("11");
            model.ImageSource6 = Icon("12");
            // Slots 7 and 8 resume at files 05 and 06.
            model.ImageSource7 = Icon("05");
            model.ImageSource8 = Icon("06");
            // Slots 9 and 10 take files 08 and 07, in that crossed order.
            model.ImageSource9 = Icon("08");
            model.ImageSource10 = Icon("07");
            model.ImageSource11 = Icon("09");
            // Slot 11 takes file 09, slot 12 takes 13 and slot 13 takes 10, so each of the files
            // 01 to 13 is used exactly once across the thirteen slots.
            model.ImageSource12 = Icon("13");
            model.ImageSource13 = Icon("10");
        }

        /// <summary>
        /// Restyles the page for DeviceStatus.DeviceTheme: the switch-status methods set each
        /// section's icons and labels for the theme from the section's current on/off state.
        /// </summary>
        public void SetThemeStyle()
        {
            // IsChecked is a nullable bool, so comparing it with true treats both an unchecked and
            // an indeterminate (null) checkbox as off.
            SetMultiFrameSwitchStatus(MultiFrameCB.IsChecked == true);
            // The PIP/PBP section is restyled from PIPPBPCB's own state, independent of the
            // multi-frame result above.
            SetPIPPBPSwitchStatus(PIPPBPCB.IsChecked == true);
            // KVMCB's state alone decides the KVM section, which is restyled last.
            SetKVMSwitchStatus(KVMCB.IsChecked == true);
        }
    }
}
