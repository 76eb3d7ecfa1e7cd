/*
 * Keeps the look of the page's check boxes in step with their checked state and the current device
 * theme. SubPIPPBP_Unchecked reacts to the eight PIP/PBP style boxes by Name. It hides the
 * matching button and, under ROG, restores that style's normal icon. HotKey_Checked and
 * HotKey_Unchecked recolour one of four hot-key boxes, swap its background image in the
 * MainViewModel held in DataContext, and then refresh the hot-key label through SetHotKeySetLabel.
 * ResetHotKeyCheckedColor re-applies the checked look to whichever hot-key boxes are already
 * checked. Each hot-key box owns one image slot: ImageSource21 for CtrlCB, 22 for AltCB, 23 for
 * ShiftCB and 24 for LeftCB.
 */
using System;

namespace DisplayWidgetCenter;

public partial class MultiScreen : BasePage
{
	/// <summary>
	/// Handles un-checking of a PIPPBPStyle box. The box's Name picks which PIPPBPBTN button to
	/// collapse and, under the ROG theme only, which view-model image slot goes back to its '_n'
	/// icon. Under any other theme only the button's Visibility changes. A sender that is not a
	/// CheckBox, or whose Name matches no case, has no effect.
	/// </summary>
	private void SubPIPPBP_Unchecked(object sender, System.Windows.RoutedEventArgs e)
	{
		// The property pattern both casts the sender and requires a non-null Name, so a null
		// sender or another control type skips the whole switch.
		if (sender is System.Windows.Controls.CheckBox { Name: string name })
		{
			// Each case pairs one style box with one button field and one image slot. Styles 1 to
			// 7 map to ImageSource14 to ImageSource20, and style 8 maps to ImageSource25.
			switch (name)
			{
			case "PIPPBPStyle1":
				// The null-forgiving '!' only silences the compiler's nullability warning; if the
				// element field were null, the assignment would still throw
				// NullReferenceException.
				PIPPBPBTN1!.Visibility = System.Windows.Visibility.Collapsed;
				// Only ROG swaps the icon; under Standard or ProArt, ImageSource14 keeps whatever
				// it held.
				if (DeviceStatus.DeviceTheme == DisplayWidgetCenter.ThemeStyle.ROG)
				{
					((MainViewModel)DataContext).ImageSource14 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_02_n@3x.png", System.UriKind.RelativeOrAbsolute));
				}
				break;
			case "PIPPBPStyle2":
				PIPPBPBTN2!.Visibility = System.Windows.Visibility.Collapsed;
				if (DeviceStatus.DeviceTheme == DisplayWidgetCenter.ThemeStyle.ROG)
				{
					((MainViewModel)DataContext).ImageSource15 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_01_n@3x.png", System.UriKind.RelativeOrAbsolute));
				}
				break;
			case "PIPPBPStyle3":
				PIPPBPBTN3!.Visibility = System.Windows.Visibility.Collapsed;
				if (DeviceStatus.DeviceTheme == DisplayWidgetCenter.ThemeStyle.ROG)
				{
					((MainViewModel)DataContext).ImageSource16 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_03_n@3x.png", System.UriKind.RelativeOrAbsolute));
				}
				break;
			case "PIPPBPStyle4":
				PIPPBPBTN4!.Visibility = System.Windows.Visibility.Collapsed;
				if (DeviceStatus.DeviceTheme == DisplayWidgetCenter.ThemeStyle.ROG)
				{
					((MainViewModel)DataContext).ImageSource17 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pip_04_n@3x.png", System.UriKind.RelativeOrAbsolute));
				}
				break;
			// Style 5 and the fallback for style 8 load the same pbp_01 file, but into different
			// slots, ImageSource18 and ImageSource25.
			case "PIPPBPStyle5":
				PIPPBPBTN5!.Visibility = System.Windows.Visibility.Collapsed;
				if (DeviceStatus.DeviceTheme == DisplayWidgetCenter.ThemeStyle.ROG)
				{
					((MainViewModel)DataContext).ImageSource18 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pbp_01_n@3x.png", System.UriKind.RelativeOrAbsolute));
				}
				break;
			// For styles 6 to 8 the path comes from GetProArtStyleIconUri with state "n". The
			// fixed ROG file after ?? is used only when that call returns null. For example, style
			// 7 with a null result loads pbp_03 into ImageSource20.
			case "PIPPBPStyle6":
				PIPPBPBTN6!.Visibility = System.Windows.Visibility.Collapsed;
				if (DeviceStatus.DeviceTheme == DisplayWidgetCenter.ThemeStyle.ROG)
				{
					((MainViewModel)DataContext).ImageSource19 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(GetProArtStyleIconUri(6u, "n") ?? "../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pbp_02_n@3x.png", System.UriKind.RelativeOrAbsolute));
				}
				break;
			case "PIPPBPStyle7":
				PIPPBPBTN7!.Visibility = System.Windows.Visibility.Collapsed;
				if (DeviceStatus.DeviceTheme == DisplayWidgetCenter.ThemeStyle.ROG)
				{
					((MainViewModel)DataContext).ImageSource20 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(GetProArtStyleIconUri(7u, "n") ?? "../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pbp_03_n@3x.png", System.UriKind.RelativeOrAbsolute));
				}
				break;
			// Style 8 writes ImageSource25, passing over 21 to 24, which this file's hot-key code
			// uses for the Ctrl, Alt, Shift and Left boxes.
			case "PIPPBPStyle8":
				PIPPBPBTN8!.Visibility = System.Windows.Visibility.Collapsed;
				if (DeviceStatus.DeviceTheme == DisplayWidgetCenter.ThemeStyle.ROG)
				{
					((MainViewModel)DataContext).ImageSource25 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(GetProArtStyleIconUri(8u, "n") ?? "../UIContent/ROG/briveria_dwc_rog_mode_style_icon_pbp_01_n@3x.png", System.UriKind.RelativeOrAbsolute));
				}
				break;
			}
		}
	}

	/// <summary>
	/// Re-applies the checked look to each hot-key box that is currently checked: white foreground
	/// plus the '_s' background image for the active theme. Unchecked boxes are left as they are,
	/// so this never restores the unchecked look. The four blocks are independent. With Ctrl and
	/// Shift checked, for example, only ImageSource21 and ImageSource23 are replaced.
	/// </summary>
	private void ResetHotKeyCheckedColor()
	{
		// IsChecked is a bool?, and GetValueOrDefault turns the indeterminate null state into
		// false, so an indeterminate box counts as unchecked here.
		if (CtrlCB!.IsChecked.GetValueOrDefault())
		{
			Action action = delegate
			{
				// Foreground is set before the theme test, so a theme outside ROG, Standard and
				// ProArt still gets white text but keeps its old image. Here ProArt also ends with
				// white text, whereas HotKey_Checked gives ProArt #0f0f10.
				CtrlCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#ffffff"));
				if (DeviceStatus.DeviceTheme == DisplayWidgetCenter.ThemeStyle.ROG)
				{
					((MainViewModel)DataContext).ImageSource21 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("../UIContent/ROG/briveria_dwc_standard_hotkey_bg_icon_1_s@3x.png", System.UriKind.RelativeOrAbsolute));
				}
				else if (DeviceStatus.DeviceTheme == DisplayWidgetCenter.ThemeStyle.Standard)
				{
					((MainViewModel)DataContext).ImageSource21 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_1_s@3x.png", System.UriKind.RelativeOrAbsolute));
				}
				else if (DeviceStatus.DeviceTheme == DisplayWidgetCenter.ThemeStyle.ProArt)
				{
					((MainViewModel)DataContext).ImageSource21 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("../UIContent/ProArt/briveria_dwc_standard_hotkey_bg_icon_1_s@3x.png", System.UriKind.RelativeOrAbsolute));
				}
			};
			// Dispatcher.Invoke runs the delegate synchronously on the page's UI thread and
			// returns only after it finishes, so each later block starts after this one's changes
			// are applied.
			Dispatcher.Invoke(action);
		}
		// Alt shares the icon_1 background with Ctrl but writes its own slot, ImageSource22.
		if (AltCB!.IsChecked.GetValueOrDefault())
		{
			Action action2 = delegate
			{
				AltCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#ffffff"));
				if (DeviceStatus.DeviceTheme == DisplayWidgetCenter.ThemeStyle.ROG)
				{
					((MainViewModel)DataContext).ImageSource22 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("../UIContent/ROG/briveria_dwc_standard_hotkey_bg_icon_1_s@3x.png", System.UriKind.RelativeOrAbsolute));
				}
				else if (DeviceStatus.DeviceTheme == DisplayWidgetCenter.ThemeStyle.Standard)
				{
					((MainViewModel)DataContext).ImageSource22 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_1_s@3x.png", System.UriKind.RelativeOrAbsolute));
				}
				else if (DeviceStatus.DeviceTheme == DisplayWidgetCenter.ThemeStyle.ProArt)
				{
					((MainViewModel)DataContext).ImageSource22 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("../UIContent/ProArt/briveria_dwc_standard_hotkey_bg_icon_1_s@3x.png", System.UriKind.RelativeOrAbsolute));
				}
			};
			Dispatcher.Invoke(action2);
		}
		// Shift and Left use the icon_2 background instead of icon_1.
		if (ShiftCB!.IsChecked.GetValueOrDefault())
		{
			Action action3 = delegate
			{
				ShiftCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#ffffff"));
				if (DeviceStatus.DeviceTheme == DisplayWidgetCenter.ThemeStyle.ROG)
				{
					((MainViewModel)DataContext).ImageSource23 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("../UIContent/ROG/briveria_dwc_standard_hotkey_bg_icon_2_s@3x.png", System.UriKind.RelativeOrAbsolute));
				}
				else if (DeviceStatus.DeviceTheme == DisplayWidgetCenter.ThemeStyle.Standard)
				{
					((MainViewModel)DataContext).ImageSource23 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_2_s@3x.png", System.UriKind.RelativeOrAbsolute));
				}
				else if (DeviceStatus.DeviceTheme == DisplayWidgetCenter.ThemeStyle.ProArt)
				{
					((MainViewModel)DataContext).ImageSource23 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("../UIContent/ProArt/briveria_dwc_standard_hotkey_bg_icon_2_s@3x.png", System.UriKind.RelativeOrAbsolute));
				}
			};
			Dispatcher.Invoke(action3);
		}
		// LeftCB shares icon_2 with ShiftCB but has its own slot, ImageSource24.
		if (LeftCB!.IsChecked.GetValueOrDefault())
		{
			Action action4 = delegate
			{
				LeftCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#ffffff"));
				if (DeviceStatus.DeviceTheme == DisplayWidgetCenter.ThemeStyle.ROG)
				{
					((MainViewModel)DataContext).ImageSource24 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("../UIContent/ROG/briveria_dwc_standard_hotkey_bg_icon_2_s@3x.png", System.UriKind.RelativeOrAbsolute));
				}
				else if (DeviceStatus.DeviceTheme == DisplayWidgetCenter.ThemeStyle.Standard)
				{
					((MainViewModel)DataContext).ImageSource24 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_2_s@3x.png", System.UriKind.RelativeOrAbsolute));
				}
				else if (DeviceStatus.DeviceTheme == DisplayWidgetCenter.ThemeStyle.ProArt)
				{
					((MainViewModel)DataContext).ImageSource24 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("../UIContent/ProArt/briveria_dwc_standard_hotkey_bg_icon_2_s@3x.png", System.UriKind.RelativeOrAbsolute));
				}
			};
			Dispatcher.Invoke(action4);
		}
	}

	/// <summary>
	/// Handles checking of a hot-key box. The Name picks which box's foreground and which image
	/// slot, 21 to 24, move to the selected '_s' icon of the current theme. After the switch,
	/// SetHotKeySetLabel runs for any CheckBox sender, including names that match no case.
	/// </summary>
	private void HotKey_Checked(object sender, System.Windows.RoutedEventArgs e)
	{
		// A non-CheckBox sender returns here, before SetHotKeySetLabel, so the label is refreshed
		// only for check boxes.
		if (sender is not System.Windows.Controls.CheckBox { Name: string name })
		{
			return;
		}
		// A Name outside CtrlCB, AltCB, ShiftCB and LeftCB changes no colour or image but still
		// reaches SetHotKeySetLabel.
		switch (name)
		{
		case "CtrlCB":
		{
			Action action = delegate
			{
				// White is assigned first as the default, and only the ProArt branch overwrites
				// it. ROG and Standard end with white text, ProArt with #0f0f10, and any other
				// theme with white text and an unchanged image.
				CtrlCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#ffffff"));
				if (DeviceStatus.DeviceTheme == DisplayWidgetCenter.ThemeStyle.ROG)
				{
					((MainViewModel)DataContext).ImageSource21 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("../UIContent/ROG/briveria_dwc_standard_hotkey_bg_icon_1_s@3x.png", System.UriKind.RelativeOrAbsolute));
				}
				else if (DeviceStatus.DeviceTheme == DisplayWidgetCenter.ThemeStyle.Standard)
				{
					((MainViewModel)DataContext).ImageSource21 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_1_s@3x.png", System.UriKind.RelativeOrAbsolute));
				}
				else if (DeviceStatus.DeviceTheme == DisplayWidgetCenter.ThemeStyle.ProArt)
				{
					// This second assignment replaces the white brush set at the top of the
					// delegate, for the ProArt theme only.
					CtrlCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#0f0f10"));
					((MainViewModel)DataContext).ImageSource21 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("../UIContent/ProArt/briveria_dwc_standard_hotkey_bg_icon_1_s@3x.png", System.UriKind.RelativeOrAbsolute));
				}
			};
			// Invoke blocks until the delegate has run on the UI thread, so SetHotKeySetLabel at
			// the end runs only after the colour and image are set.
			Dispatcher.Invoke(action);
			break;
		}
		// Alt follows the same order as Ctrl: white first, then a ProArt-only override, with
		// icon_1 written into ImageSource22.
		case "AltCB":
		{
			Action action2 = delegate
			{
				AltCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#ffffff"));
				if (DeviceStatus.DeviceTheme == DisplayWidgetCenter.ThemeStyle.ROG)
				{
					((MainViewModel)DataContext).ImageSource22 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("../UIContent/ROG/briveria_dwc_standard_hotkey_bg_icon_1_s@3x.png", System.UriKind.RelativeOrAbsolute));
				}
				else if (DeviceStatus.DeviceTheme == DisplayWidgetCenter.ThemeStyle.Standard)
				{
					((MainViewModel)DataContext).ImageSource22 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_1_s@3x.png", System.UriKind.RelativeOrAbsolute));
				}
				else if (DeviceStatus.DeviceTheme == DisplayWidgetCenter.ThemeStyle.ProArt)
				{
					AltCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#0f0f10"));
					((MainViewModel)DataContext).ImageSource22 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("../UIContent/ProArt/briveria_dwc_standard_hotkey_bg_icon_1_s@3x.png", System.UriKind.RelativeOrAbsolute));
				}
			};
			Dispatcher.Invoke(action2);
			break;
		}
		// Shift uses the icon_2 background in every theme, as Left does, while Ctrl and Alt use
		// icon_1.
		case "ShiftCB":
		{
			Action action3 = delegate
			{
				ShiftCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#ffffff"));
				if (DeviceStatus.DeviceTheme == DisplayWidgetCenter.ThemeStyle.ROG)
				{
					((MainViewModel)DataContext).ImageSource23 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("../UIContent/ROG/briveria_dwc_standard_hotkey_bg_icon_2_s@3x.png", System.UriKind.RelativeOrAbsolute));
				}
				else if (DeviceStatus.DeviceTheme == DisplayWidgetCenter.ThemeStyle.Standard)
				{
					((MainViewModel)DataContext).ImageSource23 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_2_s@3x.png", System.UriKind.RelativeOrAbsolute));
				}
				else if (DeviceStatus.DeviceTheme == DisplayWidgetCenter.ThemeStyle.ProArt)
				{
					ShiftCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#0f0f10"));
					((MainViewModel)DataContext).ImageSource23 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("../UIContent/ProArt/briveria_dwc_standard_hotkey_bg_icon_2_s@3x.png", System.UriKind.RelativeOrAbsolute));
				}
			};
			Dispatcher.Invoke(action3);
			break;
		}
		// Left repeats the Shift steps but writes ImageSource24.
		case "LeftCB":
		{
			Action action4 = delegate
			{
				LeftCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#ffffff"));
				if (DeviceStatus.DeviceTheme == DisplayWidgetCenter.ThemeStyle.ROG)
				{
					((MainViewModel)DataContext).ImageSource24 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("../UIContent/ROG/briveria_dwc_standard_hotkey_bg_icon_2_s@3x.png", System.UriKind.RelativeOrAbsolute));
				}
				else if (DeviceStatus.DeviceTheme == DisplayWidgetCenter.ThemeStyle.Standard)
				{
					((MainViewModel)DataContext).ImageSource24 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_2_s@3x.png", System.UriKind.RelativeOrAbsolute));
				}
				else if (DeviceStatus.DeviceTheme == DisplayWidgetCenter.ThemeStyle.ProArt)
				{
					LeftCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#0f0f10"));
					((MainViewModel)DataContext).ImageSource24 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("../UIContent/ProArt/briveria_dwc_standard_hotkey_bg_icon_2_s@3x.png", System.UriKind.RelativeOrAbsolute));
				}
			};
			Dispatcher.Invoke(action4);
			break;
		}
		}
		// Runs after whichever case matched, or after none did.
		SetHotKeySetLabel();
	}

	/// <summary>
	/// Handles un-checking of a hot-key box by restoring a background image and a text colour for
	/// the current theme: white for ROG, #4d4d4d for Standard and #ebebeb for ProArt. No default
	/// colour is set before the theme test, so under any other theme neither the colour nor the
	/// image changes. SetHotKeySetLabel is then called for every CheckBox sender.
	/// </summary>
	private void HotKey_Unchecked(object sender, System.Windows.RoutedEventArgs e)
	{
		// As in HotKey_Checked, a non-CheckBox sender leaves before the label refresh.
		if (sender is not System.Windows.Controls.CheckBox { Name: string name })
		{
			return;
		}
		switch (name)
		{
		case "CtrlCB":
		{
			Action action = delegate
			{
				// For Ctrl, the Standard and ProArt branches load the '_d' variant of icon_1,
				// while ROG loads the '_n' variant.
				if (DeviceStatus.DeviceTheme == DisplayWidgetCenter.ThemeStyle.ROG)
				{
					((MainViewModel)DataContext).ImageSource21 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("../UIContent/ROG/briveria_dwc_standard_hotkey_bg_icon_1_n@3x.png", System.UriKind.RelativeOrAbsolute));
					CtrlCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#ffffff"));
				}
				else if (DeviceStatus.DeviceTheme == DisplayWidgetCenter.ThemeStyle.Standard)
				{
					((MainViewModel)DataContext).ImageSource21 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_1_d@3x.png", System.UriKind.RelativeOrAbsolute));
					CtrlCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#4d4d4d"));
				}
				else if (DeviceStatus.DeviceTheme == DisplayWidgetCenter.ThemeStyle.ProArt)
				{
					((MainViewModel)DataContext).ImageSource21 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("../UIContent/ProArt/briveria_dwc_standard_hotkey_bg_icon_1_d@3x.png", System.UriKind.RelativeOrAbsolute));
					CtrlCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#ebebeb"));
				}
			};
			// The call blocks until the image and colour are set on the UI thread, and only then
			// does the switch exit.
			Dispatcher.Invoke(action);
			break;
		}
		// Alt loads the '_n' variant of icon_1 in all three themes, into ImageSource22.
		case "AltCB":
		{
			Action action2 = delegate
			{
				if (DeviceStatus.DeviceTheme == DisplayWidgetCenter.ThemeStyle.ROG)
				{
					((MainViewModel)DataContext).ImageSource22 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("../UIContent/ROG/briveria_dwc_standard_hotkey_bg_icon_1_n@3x.png", System.UriKind.RelativeOrAbsolute));
					AltCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#ffffff"));
				}
				else if (DeviceStatus.DeviceTheme == DisplayWidgetCenter.ThemeStyle.Standard)
				{
					((MainViewModel)DataContext).ImageSource22 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_1_n@3x.png", System.UriKind.RelativeOrAbsolute));
					AltCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#4d4d4d"));
				}
				else if (DeviceStatus.DeviceTheme == DisplayWidgetCenter.ThemeStyle.ProArt)
				{
					((MainViewModel)DataContext).ImageSource22 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("../UIContent/ProArt/briveria_dwc_standard_hotkey_bg_icon_1_n@3x.png", System.UriKind.RelativeOrAbsolute));
					AltCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#ebebeb"));
				}
			};
			Dispatcher.Invoke(action2);
			break;
		}
		// Shift and Left restore icon_2 in its '_n' variant for each theme, into ImageSource23 and
		// ImageSource24.
		case "ShiftCB":
		{
			Action action3 = delegate
			{
				if (DeviceStatus.DeviceTheme == DisplayWidgetCenter.ThemeStyle.ROG)
				{
					((MainViewModel)DataContext).ImageSource23 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("../UIContent/ROG/briveria_dwc_standard_hotkey_bg_icon_2_n@3x.png", System.UriKind.RelativeOrAbsolute));
					ShiftCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#ffffff"));
				}
				else if (DeviceStatus.DeviceTheme == DisplayWidgetCenter.ThemeStyle.Standard)
				{
					((MainViewModel)DataContext).ImageSource23 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_2_n@3x.png", System.UriKind.RelativeOrAbsolute));
					ShiftCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#4d4d4d"));
				}
				else if (DeviceStatus.DeviceTheme == DisplayWidgetCenter.ThemeStyle.ProArt)
				{
					((MainViewModel)DataContext).ImageSource23 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("../UIContent/ProArt/briveria_dwc_standard_hotkey_bg_icon_2_n@3x.png", System.UriKind.RelativeOrAbsolute));
					ShiftCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#ebebeb"));
				}
			};
			Dispatcher.Invoke(action3);
			break;
		}
		case "LeftCB":
		{
			Action action4 = delegate
			{
				if (DeviceStatus.DeviceTheme == DisplayWidgetCenter.ThemeStyle.ROG)
				{
					((MainViewModel)DataContext).ImageSource24 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("../UIContent/ROG/briveria_dwc_standard_hotkey_bg_icon_2_n@3x.png", System.UriKind.RelativeOrAbsolute));
					LeftCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#ffffff"));
				}
				else if (DeviceStatus.DeviceTheme == DisplayWidgetCenter.ThemeStyle.Standard)
				{
					((MainViewModel)DataContext).ImageSource24 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("../UIContent/STD/briveria_dwc_standard_hotkey_bg_icon_2_n@3x.png", System.UriKind.RelativeOrAbsolute));
					LeftCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#4d4d4d"));
				}
				else if (DeviceStatus.DeviceTheme == DisplayWidgetCenter.ThemeStyle.ProArt)
				{
					((MainViewModel)DataContext).ImageSource24 = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("../UIContent/ProArt/briveria_dwc_standard_hotkey_bg_icon_2_n@3x.png", System.UriKind.RelativeOrAbsolute));
					LeftCB.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#ebebeb"));
				}
			};
			Dispatcher.Invoke(action4);
			break;
		}
		}
		// Reached for every CheckBox sender, matched or not, after any Invoke call has finished.
		SetHotKeySetLabel();
	}
}
