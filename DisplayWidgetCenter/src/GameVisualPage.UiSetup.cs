/*
 * Sets up the game visual page's controls for the connected display, choosing between layouts by
 * DeviceStatus.Series and DeviceStatus.DeviceTheme. SetGameVisualUI runs on the UI dispatcher: it
 * enables or disables the user mode and the arrow buttons, hides several controls, unchecks every
 * mode radio button and calls SetGameVisualStyle. SetGameVisualStyle builds a theme
 * ResourceDictionary, positions and styles the mode buttons for the series, sets their
 * accessibility names and then makes that dictionary the first merged application dictionary.
 * After the dispatcher work has finished, SetGameVisualUI saves the settings. Smaller helpers set
 * slider heights and show or hide the six-axis saturation and hue rows, the color richness control
 * and the gamma control.
 */
using Microsoft.Win32;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using Newtonsoft.Json;
using System.Windows.Threading;
using HidLibrary;
using System.Net.NetworkInformation;
using DisplayWidget.AIGameVisual;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// GameVisualPage.xaml 的互動邏輯
    /// </summary>
    public partial class GameVisualPage : BasePage
    {
        /// <summary>
        /// Gives one group of sliders a single height. Theme and series are checked separately: the
        /// theme picks the height and the series picks the group. For example, a ProArt-series
        /// device with the ROG theme gets 25 on its 14 ProArt sliders, and a non-ProArt device with
        /// the ProArt theme gets 32 on its 9 standard sliders.
        /// </summary>
        private void SetSliderHeight()
        {
            // Starts at 0, but each branch below assigns 25 or 32 before any slider reads it.
            int height = 0;

            if (DeviceStatus.DeviceTheme != ThemeStyle.ProArt)
            {
                height = 25;

                // The series decides which group of sliders is resized, and the other group keeps
                // its current height. The non-ProArt group has 9 sliders and the ProArt group has
                // 14, including sharpness, the RGB offsets and signal.
                if (DeviceStatus.Series != ProductLine.ProArt)
                {
                    this.BrightnessSlider.Height = height;
                    this.ContrastSlider.Height = height;
                    this.ODSlider.Height = height;
                    this.BlueFilterSlider.Height = height;
                    this.SaturationSlider.Height = height;
                    this.HueSlider.Height = height;
                    this.ColorRSlider.Height = height;
                    this.ColorGSlider.Height = height;
                    this.ColorBSlider.Height = height;
                }
                else
                {
                    this.ProArtSharpnessSlider.Height = height;
                    this.ProArtODSlider.Height = height;
                    this.ProArtBlueFilterSlider.Height = height;
                    this.ProArtBrightnessSlider.Height = height;
                    this.ProArtContrastSlider.Height = height;
                    this.ProArtSaturationSlider.Height = height;
                    this.ProArtHueSlider.Height = height;
                    this.ProArtColorRSlider.Height = height;
                    this.ProArtColorGSlider.Height = height;
                    this.ProArtColorBSlider.Height = height;
                    this.ProArtOffsetRSlider.Height = height;
                    this.ProArtOffsetGSlider.Height = height;
                    this.ProArtOffsetBSlider.Height = height;
                    this.ProArtSignalSlider.Height = height;
                }
            }
            else
            {
                // This branch runs only for the ProArt theme and applies the taller height of 32
                // to the same two groups as the branch above.
                height = 32;
                if (DeviceStatus.Series != ProductLine.ProArt)
                {
                    this.BrightnessSlider.Height = height;
                    this.ContrastSlider.Height = height;
                    this.ODSlider.Height = height;
                    this.BlueFilterSlider.Height = height;
                    this.SaturationSlider.Height = height;
                    this.HueSlider.Height = height;
                    this.ColorRSlider.Height = height;
                    this.ColorGSlider.Height = height;
                    this.ColorBSlider.Height = height;
                }
                else
                {
                    this.ProArtSharpnessSlider.Height = height;
                    this.ProArtODSlider.Height = height;
                    this.ProArtBlueFilterSlider.Height = height;
                    this.ProArtBrightnessSlider.Height = height;
                    this.ProArtContrastSlider.Height = height;
                    this.ProArtSaturationSlider.Height = height;
                    this.ProArtHueSlider.Height = height;
                    this.ProArtColorRSlider.Height = height;
                    this.ProArtColorGSlider.Height = height;
                    this.ProArtColorBSlider.Height = height;
                    this.ProArtOffsetRSlider.Height = height;
                    this.ProArtOffsetGSlider.Height = height;
                    this.ProArtOffsetBSlider.Height = height;
                    this.ProArtSignalSlider.Height = height;
                }
            }
        }

        /// <summary>
        /// Resets the mode selection area for the current device and then saves. The UI changes run
        /// synchronously through the page's Dispatcher, so SaveSettings and
        /// SaveCurrentSettingsToPreviousSettings run only after every control has been updated,
        /// even when this method is called from another thread.
        /// </summary>
        public void SetGameVisualUI()
        {
            // The whole UI update is wrapped in a delegate so it can be run on the thread that
            // owns the page's controls.
            Action SetGameVisual = new Action(delegate ()
            {
                // Entry-series devices whose name contains "VG" get the non-gaming color
                // temperature combo, and the user mode and arrows start disabled. All other Entry
                // devices get the gaming combo with everything enabled.
                if (DeviceStatus.Series == ProductLine.Entry)
                {
                    // ToUpper makes the match case-insensitive, so names containing "vg" or "Vg"
                    // also take this branch.
                    if (DeviceStatus.DeviceName.ToUpper().Contains("VG"))
                    {
                        User.IsEnabled = false;
                        DisplayVariables.IsSupportUserMode = false;
                        this.ArrowLeft.IsEnabled = false;
                        this.ArrowRight.IsEnabled = false;
                        this.GamingColorTempCombo.Visibility = Visibility.Hidden;
                        this.ColorTempCombo.Visibility = Visibility.Visible;
                        // Index04 of the reported Splendid modes turns the user mode back on, but
                        // the arrow buttons stay disabled.
                        if (DisplayVariables.SplendidMode.Index04)
                        {
                            User.IsEnabled = true;
                            DisplayVariables.IsSupportUserMode = true;
                        }
                    }
                    else
                    {
                        User.IsEnabled = true;
                        DisplayVariables.IsSupportUserMode = true;
                        this.ArrowLeft.IsEnabled = true;
                        this.ArrowRight.IsEnabled = true;
                        this.GamingColorTempCombo.Visibility = Visibility.Visible;
                        this.ColorTempCombo.Visibility = Visibility.Hidden;
                    }
                }
                else
                {
                    // Every non-Entry series uses the plain color temperature combo. Only
                    // Portable, MainStream, ProArt and Ace support the user mode and the arrows.
                    this.GamingColorTempCombo.Visibility = Visibility.Hidden;
                    this.ColorTempCombo.Visibility = Visibility.Visible;
                    if (DeviceStatus.Series == ProductLine.Portable || DeviceStatus.Series == ProductLine.MainStream || DeviceStatus.Series == ProductLine.ProArt || DeviceStatus.Series == ProductLine.Ace)
                    {
                        User.IsEnabled = true;
                        this.ArrowLeft.IsEnabled = true;
                        this.ArrowRight.IsEnabled = true;
                        DisplayVariables.IsSupportUserMode = true;
                    }
                    else
                    {
                        User.IsEnabled = false;
                        this.ArrowLeft.IsEnabled = false;
                        this.ArrowRight.IsEnabled = false;
                        DisplayVariables.IsSupportUserMode = false;
                    }
                }  

                // After the per-series switches, these controls are set the same way for every
                // device: the ASCR checkboxes, the control grid and Import/Export are hidden, and
                // the frame rate boost checkbox is shown.
                ASCRCB_STD.Visibility = Visibility.Hidden;
                ASCRCB.Visibility = Visibility.Hidden;
                FrameRateBoostCB.Visibility = Visibility.Visible;
                this.ControlGrid.Visibility = Visibility.Hidden;
                Import.Visibility = Visibility.Hidden;
                Export.Visibility = Visibility.Hidden;

                // Both helpers are called with fixed arguments on every run.
                SetIntroductionImage(false);
                SetLoadingStyle(true);

                // In debug mode the device is marked as OLED. The series branch below calls
                // SetRotationGroup again, so its argument is the last one passed.
                if (MainWindow.IsDebugMode)
                {
                    DisplayVariables.IsOledDevice = true;
                    SetRotationGroup(true);
                }

                // Portable devices also stop the page's power-saving timer before turning on the
                // rotation group, and ProArt devices only turn it on. Every other series turns it
                // off.
                if (DeviceStatus.Series == ProductLine.Portable)
                {
                    this._powerSavingTimer.Stop();
                    SetRotationGroup(true);
                }
                else if (DeviceStatus.Series == ProductLine.ProArt)
                {
                    SetRotationGroup(true);
                }
                else
                {
                    SetRotationGroup(false);
                }

                // Styles and positions the mode buttons for the series after the enablement above
                // is set, and before their checked states are cleared.
                SetGameVisualStyle();

                // Clears every shared mode radio button so no mode is shown as selected.
                Cinema.IsChecked = false;
                Scenery.IsChecked = false;
                SRGB.IsChecked = false;
                User.IsChecked = false;
                Racing.IsChecked = false;
                RTS.IsChecked = false;
                FPS.IsChecked = false;
                MOBA.IsChecked = false;
                User.IsChecked = false;

                // The extra Ace buttons are cleared only for the Ace series. The Ai button is
                // touched only when isAIModeEnable is true, which matches the only case in which
                // SetGameVisualStyle shows it.
                if (DeviceStatus.Series == ProductLine.Ace)
                {
                    FPS1.IsChecked = false;
                    FPS2.IsChecked = false;
                    FPS3.IsChecked = false;
                    User2.IsChecked = false;
                    User3.IsChecked = false;

                    if (isAIModeEnable)
                    {
                        Ai.IsChecked = false;
                    }
                }
            });

            // Invoke blocks until the delegate has run on the UI thread.
            this.Dispatcher.Invoke(SetGameVisual);

            // Settings are saved first, and then copied into the previous settings.
            SaveSettings();
            SaveCurrentSettingsToPreviousSettings();
        }

        /// <summary>
        /// Applies the theme and series layout to the mode buttons and color controls. A fresh
        /// ResourceDictionary is loaded from the theme file, and each button's Style is read from
        /// it by key. The same dictionary then replaces merged dictionary 0 of the application
        /// resources, so that entry must already exist. The slider helpers run before that
        /// replacement and SetSliderBarPosition runs after it.
        /// </summary>
        public void SetGameVisualStyle()
        {
            // Only the ROG, Standard and ProArt themes set a Source. For any other theme the
            // dictionary stays empty.
            ResourceDictionary resourceDictionary = new ResourceDictionary();

            // Reused for each button's localized accessibility name. It is looked up from
            // DeviceLanguageDictionary by key.
            string language = "";

            if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
            {
                resourceDictionary.Source = new Uri(@"..\Themes\Theme_ROG.xaml", UriKind.Relative);
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
            {
                resourceDictionary.Source = new Uri(@"..\Themes\Theme_STD.xaml", UriKind.Relative);
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
            {
                resourceDictionary.Source = new Uri(@"..\Themes\Theme_ProArt.xaml", UriKind.Relative);
            }

            // The default positions are spaced 123 units apart. For example, FPS1 is at 491, FPS2
            // at 614 and FPS3 at 737, and SRGB through User3 run from 614 to 1106. The Ace branch
            // overwrites all of these.
            this.FPS1.Margin = new Thickness(491, 37, 0, 0);
            this.FPS2.Margin = new Thickness(614, 37, 0, 0);
            this.FPS3.Margin = new Thickness(737, 37, 0, 0);

            this.SRGB.Margin = new Thickness(614, 37, 0, 0);
            this.MOBA.Margin = new Thickness(737, 37, 0, 0);
            this.User.Margin = new Thickness(860, 37, 0, 0);
            this.User2.Margin = new Thickness(983, 37, 0, 0);
            this.User3.Margin = new Thickness(1106, 37, 0, 0);

            // Visibility is reset to the non-Ace layout first, so switching away from an Ace
            // device hides FPS1-3, User2, User3 and Ai and shows the game buttons again.
            this.FPS1.Visibility = Visibility.Hidden;
            this.FPS2.Visibility = Visibility.Hidden;
            this.FPS3.Visibility = Visibility.Hidden;
            this.Ai.Visibility = Visibility.Hidden;
            // Only non-ProArt series hide User2 and User3 here. The ProArt branch does not change
            // their visibility, so they keep whatever state they already had.
            if (DeviceStatus.Series != ProductLine.ProArt)
            {
                this.User2.Visibility = Visibility.Hidden;
                this.User3.Visibility = Visibility.Hidden;
            }

            // The five game-style buttons are shown again by default, and only the Ace branch
            // hides them.
            this.RTS.Visibility = Visibility.Visible;
            this.FPS.Visibility = Visibility.Visible;
            this.Cinema.Visibility = Visibility.Visible;
            this.Scenery.Visibility = Visibility.Visible;
            this.Racing.Visibility = Visibility.Visible;

            // Fixes the color grid height and the color temperature and RGB rows for every series.
            // The R, G and B rows are 44 units apart: the sliders sit at 208, 252 and 296, the
            // value texts at 210, 254 and 298.
            this.NonProArt_ColorInnerGrid.Height = 356;

            this.ColorTempLabel.Margin = new Thickness(23.5, 153, 0, 0);
            this.GamingColorTempCombo.Margin = new Thickness(140, 151.2, 0, 0);
            this.ColorTempCombo.Margin = new Thickness(140, 151.2, 0, 0);


            this.ColorRLabel.Margin = new Thickness(23.5, 204.2, 0, 0);
            this.ColorRSlider.Margin = new Thickness(154, 208, 0, 0);
            this.ColorRValue.Margin = new Thickness(0, 210, 24, 0);

            this.ColorGLabel.Margin = new Thickness(23.5, 248.1, 0, 0);
            this.ColorGSlider.Margin = new Thickness(154, 252, 0, 0);
            this.ColorGValue.Margin = new Thickness(0, 254, 24, 0);

            this.ColorBLabel.Margin = new Thickness(23.5, 292, 0, 0);
            this.ColorBSlider.Margin = new Thickness(154, 296, 0, 0);
            this.ColorBValue.Margin = new Thickness(0, 298, 24, 0);
            // The saturation row is placed near the top of its container, well above the RGB rows.
            // Its value text has a right margin of 24 and no left margin, which the RGB values
            // also use.
            this.SaturationLabel.Margin = new Thickness(24, 30, 0, 0);
            this.SaturationSlider.Margin = new Thickness(154, 35, 0, 0);
            this.SaturationValue.Margin = new Thickness(0, 36, 24, 0);

            // Saturation and hue are re-enabled on every call, so any earlier disabling does not
            // carry over.
            this.SaturationLabel.IsEnabled = true;
            this.SaturationSlider.IsEnabled = true;
            this.HueLabel.IsEnabled = true;
            this.HueSlider.IsEnabled = true;


            // Entry devices use the gaming mode styles. Each button's automation name comes from
            // the language dictionary, so screen readers announce the localized mode name.
            if (DeviceStatus.Series == ProductLine.Entry)
            {
                this.RTS.Style = resourceDictionary["RadioButtonStyleRTS"] as Style;
                language = DeviceStatus.DeviceLanguageDictionary["RTSMode_String"] as string;
                AutomationProperties.SetName(RTS, language);

                this.FPS.Style = resourceDictionary["RadioButtonStyleFPS"] as Style;
                language = DeviceStatus.DeviceLanguageDictionary["FPSMode_String"] as string;
                AutomationProperties.SetName(FPS, language);

                this.Cinema.Style = resourceDictionary["RadioButtonStyleCinema"] as Style;
                language = DeviceStatus.DeviceLanguageDictionary["CinemaMode_String"] as string;
                AutomationProperties.SetName(Cinema, language);

                this.Scenery.Style = resourceDictionary["RadioButtonStyleScenery"] as Style;
                language = DeviceStatus.DeviceLanguageDictionary["SceneryMode_String"] as string;
                AutomationProperties.SetName(Scenery, language);

                this.Racing.Style = resourceDictionary["RadioButtonStyleRacing"] as Style;
                language = DeviceStatus.DeviceLanguageDictionary["RACING_String"] as string;
                AutomationProperties.SetName(Racing, language);

                this.SRGB.Style = resourceDictionary["RadioButtonStyleSRGB"] as Style;
                language = DeviceStatus.DeviceLanguageDictionary["sRGB_String"] as string;
                AutomationProperties.SetName(SRGB, language);

                this.MOBA.Style = resourceDictionary["RadioButtonStyleMOBA"] as Style;
                language = DeviceStatus.DeviceLanguageDictionary["MOBAMode_String"] as string;
                AutomationProperties.SetName(MOBA, language);

                this.User.Style = resourceDictionary["RadioButtonStyleUser"] as Style;
                language = DeviceStatus.DeviceLanguageDictionary["USERMode_String"] as string;
                AutomationProperties.SetName(User, language);

            }
            else if (DeviceStatus.Series == ProductLine.Ace)
            {
                // Ace devices hide the five game-style buttons and instead show FPS1 to FPS3,
                // User2 and User3. They also show Ai when isAIModeEnable is true.
                this.RTS.Visibility = Visibility.Hidden;
                this.FPS.Visibility = Visibility.Hidden;
                this.Cinema.Visibility = Visibility.Hidden;
                this.Scenery.Visibility = Visibility.Hidden;
                this.Racing.Visibility = Visibility.Hidden;

                // Unlike the other branches, this branch sets the automation names of SRGB and of
                // FPS1 to FPS3 to fixed strings instead of dictionary entries.
                this.SRGB.Style = resourceDictionary["RadioButtonStyleSRGBCal"] as Style;
                AutomationProperties.SetName(SRGB, "sRGB Cal.");

                this.MOBA.Style = resourceDictionary["RadioButtonStyleMOBA"] as Style;
                AutomationProperties.SetName(MOBA, DeviceStatus.DeviceLanguageDictionary["MOBAMode_String"] as string);

                this.User.Style = resourceDictionary["RadioButtonStyleUser1"] as Style;
                AutomationProperties.SetName(User, DeviceStatus.DeviceLanguageDictionary["User1Mode_String"] as string);

                this.User2.Style = resourceDictionary["RadioButtonStyleUser2"] as Style;
                AutomationProperties.SetName(User2, DeviceStatus.DeviceLanguageDictionary["User2Mode_String"] as string);

                this.User3.Style = resourceDictionary["RadioButtonStyleUser3"] as Style;
                AutomationProperties.SetName(User3, DeviceStatus.DeviceLanguageDictionary["User3Mode_String"] as string);

                User2.Visibility = Visibility.Visible;
                User3.Visibility = Visibility.Visible;

                this.FPS1.Style = resourceDictionary["RadioButtonStyleFPS1"] as Style;
                AutomationProperties.SetName(FPS1, "FPS 1");

                this.FPS2.Style = resourceDictionary["RadioButtonStyleFPS2"] as Style;
                AutomationProperties.SetName(FPS2, "FPS 2");

                this.FPS3.Style = resourceDictionary["RadioButtonStyleFPS3"] as Style;
                AutomationProperties.SetName(FPS3, "FPS 3");

                this.FPS1.Visibility = Visibility.Visible;
                this.FPS2.Visibility = Visibility.Visible;
                this.FPS3.Visibility = Visibility.Visible;

                if (isAIModeEnable)
                {
                    Ai.Visibility = Visibility.Visible;
                }

                // When AI mode is enabled, every Ace button moves right by one 123-unit slot. For
                // example, FPS1 moves from 0 to 123 and User3 moves from 861 to 984. With AI off,
                // FPS1 starts at the left edge.
                int marginAdjust = isAIModeEnable ? 123 : 0;

                this.FPS1.Margin = new Thickness(marginAdjust, 37, 0, 0);
                this.FPS2.Margin = new Thickness(marginAdjust + 123, 37, 0, 0);
                this.FPS3.Margin = new Thickness(marginAdjust + 246, 37, 0, 0);

                // This keeps the same 123-unit spacing: SRGB is slot 3 and User3 is slot 7 after
                // FPS1.
                this.SRGB.Margin = new Thickness(marginAdjust + 369, 37, 0, 0);
                this.MOBA.Margin = new Thickness(marginAdjust + 492, 37, 0, 0);
                this.User.Margin = new Thickness(marginAdjust + 615, 37, 0, 0);
                this.User2.Margin = new Thickness(marginAdjust + 738, 37, 0, 0);
                this.User3.Margin = new Thickness(marginAdjust + 861, 37, 0, 0);
            }
            else if (DeviceStatus.Series == ProductLine.ProArt)
            {
                // ProArt reuses the same button controls with different styles and names. RTS
                // becomes Native, FPS becomes sRGB, Cinema becomes ARGB, Scenery becomes Rec2020,
                // Racing becomes DCIP3, SRGB becomes DICOM and MOBA becomes Rec709. User, User2
                // and User3 become User1 to User3.
                this.RTS.Style = resourceDictionary["RadioButtonStyleNative"] as Style;
                language = DeviceStatus.DeviceLanguageDictionary["NativeMode_String"] as string;
                AutomationProperties.SetName(RTS, language);

                this.FPS.Style = resourceDictionary["RadioButtonStyleProArtsRGB"] as Style;
                language = DeviceStatus.DeviceLanguageDictionary["sRGB_String"] as string;
                AutomationProperties.SetName(FPS, language);

                this.Cinema.Style = resourceDictionary["RadioButtonStyleARGB"] as Style;
                language = DeviceStatus.DeviceLanguageDictionary["ARGBMode_String"] as string;
                AutomationProperties.SetName(Cinema, language);

                this.Scenery.Style = resourceDictionary["RadioButtonStyleRec2020"] as Style;
                language = DeviceStatus.DeviceLanguageDictionary["Rec2020Mode_String"] as string;
                AutomationProperties.SetName(Scenery, language);

                this.Racing.Style = resourceDictionary["RadioButtonStyleDCIP3"] as Style;
                language = DeviceStatus.DeviceLanguageDictionary["DCIP3Mode_String"] as string;
                AutomationProperties.SetName(Racing, language);

                this.SRGB.Style = resourceDictionary["RadioButtonStyleDICOM"] as Style;
                language = DeviceStatus.DeviceLanguageDictionary["DICOMMode_String"] as string;
                AutomationProperties.SetName(SRGB, language);

                this.MOBA.Style = resourceDictionary["RadioButtonStyleRec709"] as Style;
                language = DeviceStatus.DeviceLanguageDictionary["Rec709Mode_String"] as string;
                AutomationProperties.SetName(MOBA, language);

                this.User.Style = resourceDictionary["RadioButtonStyleUser1"] as Style;
                language = DeviceStatus.DeviceLanguageDictionary["User1Mode_String"] as string;
                AutomationProperties.SetName(User, language);

                this.User2.Style = resourceDictionary["RadioButtonStyleUser2"] as Style;
                language = DeviceStatus.DeviceLanguageDictionary["User2Mode_String"] as string;
                AutomationProperties.SetName(User2, language);

                this.User3.Style = resourceDictionary["RadioButtonStyleUser3"] as Style;
                language = DeviceStatus.DeviceLanguageDictionary["User3Mode_String"] as string;
                AutomationProperties.SetName(User3, language);
            }
            else
            {
                // All remaining series, including MainStream and Portable, use the standard set of
                // styles and names on the same buttons: Standard, Reading, Theater, Scenery, Game,
                // sRGB and Darkroom.
                this.RTS.Style = resourceDictionary["RadioButtonStyleStandard"] as Style;
                language = DeviceStatus.DeviceLanguageDictionary["STDMode_String"] as string;
                AutomationProperties.SetName(RTS, language);

                this.FPS.Style = resourceDictionary["RadioButtonStyleReading"] as Style;
                language = DeviceStatus.DeviceLanguageDictionary["ReadingMode_String"] as string;
                AutomationProperties.SetName(FPS, language);

                this.Cinema.Style = resourceDictionary["RadioButtonStyleTheater"] as Style;
                language = DeviceStatus.DeviceLanguageDictionary["TheaterMode_String"] as string;
                AutomationProperties.SetName(Cinema, language);
                
                this.Scenery.Style = resourceDictionary["RadioButtonStyleSceneryMB"] as Style;
                language = DeviceStatus.DeviceLanguageDictionary["SceneryMBMode_String"] as string;
                AutomationProperties.SetName(Scenery, language);

                this.Racing.Style = resourceDictionary["RadioButtonStyleGame"] as Style;
                language = DeviceStatus.DeviceLanguageDictionary["GameMode_String"] as string;
                AutomationProperties.SetName(Racing, language);

                this.SRGB.Style = resourceDictionary["RadioButtonStyleSRGBMB"] as Style;
                language = DeviceStatus.DeviceLanguageDictionary["sRGB_String"] as string;
                AutomationProperties.SetName(SRGB, language);

                this.MOBA.Style = resourceDictionary["RadioButtonStyleDarkroom"] as Style;
                language = DeviceStatus.DeviceLanguageDictionary["DarkMode_String"] as string;
                AutomationProperties.SetName(MOBA, language);

                // On a Portable device the User button shows the user mode only when SplendidMode
                // is present, Index06 is false and Index09 is true. For example, Index06 = false
                // with Index09 = true gives the User1 name, and in every other case the button
                // becomes Night View.
                if (DeviceStatus.Series == ProductLine.Portable && DisplayVariables.SplendidMode != null && !DisplayVariables.SplendidMode.Index06 && DisplayVariables.SplendidMode.Index09)
                {
                    this.User.Style = resourceDictionary["RadioButtonStyleUser"] as Style;
                    language = DeviceStatus.DeviceLanguageDictionary["User1Mode_String"] as string;
                    AutomationProperties.SetName(User, language);
                }
                else
                {
                    this.User.Style = resourceDictionary["RadioButtonStyleNightView"] as Style;
                    language = DeviceStatus.DeviceLanguageDictionary["NightMode_String"] as string;
                    AutomationProperties.SetName(User, language);
                }
            }

            
            //=====slidebar=====
            SetSliderBarStyle();
            SetColorTempSliderBarStyle();
            

            // Replacing slot 0 swaps the theme resources for the whole application. This
            // assignment throws if MergedDictionaries is empty.
            Application.Current.Resources.MergedDictionaries[0] = resourceDictionary;
            // The blue filter row is shown for every series after the theme is applied.
            this.BlueFilterLabel.Visibility = Visibility.Visible;
            this.BlueFilterSlider.Visibility = Visibility.Visible;
            this.BlueFilterValue.Visibility = Visibility.Visible;
            // Runs after the new theme is merged, as the last step.
            SetSliderBarPosition();
        }

        /// <summary>
        /// Shows or hides all six saturation rows: R, Y, G, C, B and M, each with a label, a slider
        /// and a value. Hidden keeps each row's layout space, so the surrounding controls do not
        /// move.
        /// </summary>
        private void SetSixAxisSaturationVisible(bool show)
        {
            Visibility visibilityTag = show ? Visibility.Visible : Visibility.Hidden;
            this.AceSatRLabel.Visibility = visibilityTag;
            this.AceSatRSlider.Visibility = visibilityTag;
            this.AceSatRValue.Visibility = visibilityTag;

            this.AceSatYLabel.Visibility = visibilityTag;
            this.AceSatYSlider.Visibility = visibilityTag;
            this.AceSatYValue.Visibility = visibilityTag;

            this.AceSatGLabel.Visibility = visibilityTag;
            this.AceSatGSlider.Visibility = visibilityTag;
            this.AceSatGValue.Visibility = visibilityTag;

            this.AceSatCLabel.Visibility = visibilityTag;
            this.AceSatCSlider.Visibility = visibilityTag;
            this.AceSatCValue.Visibility = visibilityTag;

            this.AceSatBLabel.Visibility = visibilityTag;
            this.AceSatBSlider.Visibility = visibilityTag;
            this.AceSatBValue.Visibility = visibilityTag;

            this.AceSatMLabel.Visibility = visibilityTag;
            this.AceSatMSlider.Visibility = visibilityTag;
            this.AceSatMValue.Visibility = visibilityTag;
        }

        /// <summary>
        /// Works the same way for the six hue rows. Hidden keeps each row's layout space, so the
        /// surrounding controls do not move.
        /// </summary>
        private void SetSixAxisHueVisible(bool show)
        {
            Visibility visibilityTag = show ? Visibility.Visible : Visibility.Hidden;
            this.AceHueRLabel.Visibility = visibilityTag;
            this.AceHueRSlider.Visibility = visibilityTag;
            this.AceHueRValue.Visibility = visibilityTag;

            this.AceHueYLabel.Visibility = visibilityTag;
            this.AceHueYSlider.Visibility = visibilityTag;
            this.AceHueYValue.Visibility = visibilityTag;
            
            this.AceHueGLabel.Visibility = visibilityTag;
            this.AceHueGSlider.Visibility = visibilityTag;
            this.AceHueGValue.Visibility = visibilityTag;

            this.AceHueCLabel.Visibility = visibilityTag;
            this.AceHueCSlider.Visibility = visibilityTag;
            this.AceHueCValue.Visibility = visibilityTag;

            this.AceHueBLabel.Visibility = visibilityTag;
            this.AceHueBSlider.Visibility = visibilityTag;
            this.AceHueBValue.Visibility = visibilityTag;

            this.AceHueMLabel.Visibility = visibilityTag;
            this.AceHueMSlider.Visibility = visibilityTag;
            this.AceHueMValue.Visibility = visibilityTag;
        }

        /// <summary>
        /// Toggles the color richness label and its combo together, so they are never shown apart.
        /// </summary>
        private void SetAceColorRichnessVisible(bool show)
        {
            Visibility visibilityTag = show ? Visibility.Visible : Visibility.Hidden;
            this.AceColorRichnessLabel.Visibility = visibilityTag;
            this.AceColorRichnessCombo.Visibility = visibilityTag;
        }

        /// <summary>
        /// Toggles the gamma label and its combo together, using Hidden rather than Collapsed.
        /// </summary>
        private void SetAceGammaComboVisible(bool show)
        {
            Visibility visibilityTag = show ? Visibility.Visible : Visibility.Hidden;
            this.AceGammaLabel.Visibility = visibilityTag;
            this.AceGammaCombo.Visibility = visibilityTag;
        }
    }
}
