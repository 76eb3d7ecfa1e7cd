/*
 * Sets up the game-visual page for the connected display. It decides which mode buttons, arrow
 * buttons, colour-temperature combo and rotation group are available, which theme styles and
 * accessible names the mode radio buttons carry, and how tall the slider bars are. The choices
 * depend on DeviceStatus.Series, DeviceStatus.DeviceTheme, the device name and the flags in
 * DisplayVariables.SplendidMode. SetGameVisualUI also writes the shared
 * DisplayVariables.IsSupportUserMode flag, and in debug mode DisplayVariables.IsOledDevice. It
 * runs its UI changes synchronously through the page Dispatcher and calls SetGameVisualStyle from
 * inside that work. After that it calls SaveSettings and then
 * SaveCurrentSettingsToPreviousSettings.
 */
namespace DisplayWidgetCenter
{
    using System;
    using System.Diagnostics.Eventing.Reader;
    using System.Linq;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;

    /// <summary>
    /// GameVisualPage.xaml 的交互逻辑
    /// </summary>
    public partial class GameVisualPage : BasePage
    {
        /// <summary>
        /// Picks one height from the theme and applies it to one slider set chosen by the series.
        /// The two tests are independent: a ProArt theme gives 32 and any other theme gives 25. A
        /// ProArt series sizes the fourteen ProArt sliders, and every other series sizes the nine
        /// standard sliders. For example, a ProArt series shown with a non-ProArt theme gets 25 on
        /// the ProArt sliders, and the standard sliders are left untouched.
        /// </summary>
        private void SetSliderHeight()
        {
            int sliderHeight = 0;
            if (DeviceStatus.DeviceTheme != ThemeStyle.ProArt)
            {
                sliderHeight = 25;
                // The series, not the theme, decides which slider set is resized.
                if (DeviceStatus.Series != ProductLine.ProArt)
                {
                    this.BrightnessSlider.Height = sliderHeight;
                    this.ContrastSlider.Height = sliderHeight;
                    this.ODSlider.Height = sliderHeight;
                    this.BlueFilterSlider.Height = sliderHeight;
                    this.SaturationSlider.Height = sliderHeight;
                    this.HueSlider.Height = sliderHeight;
                    this.ColorRSlider.Height = sliderHeight;
                    this.ColorGSlider.Height = sliderHeight;
                    this.ColorBSlider.Height = sliderHeight;
                }
                else
                {
                    this.ProArtSharpnessSlider.Height = sliderHeight;
                    this.ProArtODSlider.Height = sliderHeight;
                    this.ProArtBlueFilterSlider.Height = sliderHeight;
                    this.ProArtBrightnessSlider.Height = sliderHeight;
                    this.ProArtContrastSlider.Height = sliderHeight;
                    this.ProArtSaturationSlider.Height = sliderHeight;
                    this.ProArtHueSlider.Height = sliderHeight;
                    this.ProArtColorRSlider.Height = sliderHeight;
                    this.ProArtColorGSlider.Height = sliderHeight;
                    this.ProArtColorBSlider.Height = sliderHeight;
                    this.ProArtOffsetRSlider.Height = sliderHeight;
                    this.ProArtOffsetGSlider.Height = sliderHeight;
                    this.ProArtOffsetBSlider.Height = sliderHeight;
                    this.ProArtSignalSlider.Height = sliderHeight;
                }
            }
            else
            {
                // The ProArt theme uses taller sliders than the other themes.
                sliderHeight = 32;
                if (DeviceStatus.Series != ProductLine.ProArt)
                {
                    this.BrightnessSlider.Height = sliderHeight;
                    this.ContrastSlider.Height = sliderHeight;
                    this.ODSlider.Height = sliderHeight;
                    this.BlueFilterSlider.Height = sliderHeight;
                    this.SaturationSlider.Height = sliderHeight;
                    this.HueSlider.Height = sliderHeight;
                    this.ColorRSlider.Height = sliderHeight;
                    this.ColorGSlider.Height = sliderHeight;
                    this.ColorBSlider.Height = sliderHeight;
                }
                else
                {
                    this.ProArtSharpnessSlider.Height = sliderHeight;
                    this.ProArtODSlider.Height = sliderHeight;
                    this.ProArtBlueFilterSlider.Height = sliderHeight;
                    this.ProArtBrightnessSlider.Height = sliderHeight;
                    this.ProArtContrastSlider.Height = sliderHeight;
                    this.ProArtSaturationSlider.Height = sliderHeight;
                    this.ProArtHueSlider.Height = sliderHeight;
                    this.ProArtColorRSlider.Height = sliderHeight;
                    this.ProArtColorGSlider.Height = sliderHeight;
                    this.ProArtColorBSlider.Height = sliderHeight;
                    this.ProArtOffsetRSlider.Height = sliderHeight;
                    this.ProArtOffsetGSlider.Height = sliderHeight;
                    this.ProArtOffsetBSlider.Height = sliderHeight;
                    this.ProArtSignalSlider.Height = sliderHeight;
                }
            }
        }

        /// <summary>
        /// Sets which modes and controls are enabled for the current series and device, puts the
        /// page into its loading state and applies the mode button styles. All of this runs inside
        /// one action on the UI thread. Settings are saved only after that action has finished.
        /// </summary>
        public void SetGameVisualUI()
        {
            Action act = () =>
            {
                // MainStream devices are split by name. The name is upper-cased before the check,
                // so "vg" matches in any case.
                if (DeviceStatus.Series == ProductLine.MainStream)
                {
                    if (DeviceStatus.DeviceName.ToUpper().Contains("VG"))//for VG249, VG279,VG27A
                    {
                        // On these devices the user mode starts disabled, and the shared
                        // IsSupportUserMode flag is kept in step with the button. Mode cycling
                        // through the arrows is turned off, and the plain colour-temperature combo
                        // replaces the gaming one.
                        this.User.IsEnabled = false;
                        DisplayVariables.IsSupportUserMode = false;
                        this.ArrowLeft.IsEnabled = false;
                        this.ArrowRight.IsEnabled = false;
                        this.GamingColorTempCombo.Visibility = Visibility.Hidden;
                        this.ColorTempCombo.Visibility = Visibility.Visible;
                        if (DisplayVariables.SplendidMode.Index04)// use default mode (1.8 Manga) to decide support user mode or not.
                        {
                            this.User.IsEnabled = true;
                            DisplayVariables.IsSupportUserMode = true;
                        }
                    }
                    else
                    {
                        // All other MainStream devices allow user mode and arrow cycling, and they
                        // show the gaming colour-temperature combo.
                        this.User.IsEnabled = true;
                        DisplayVariables.IsSupportUserMode = true;
                        this.ArrowLeft.IsEnabled = true;
                        this.ArrowRight.IsEnabled = true;
                        this.GamingColorTempCombo.Visibility = Visibility.Visible;
                        this.ColorTempCombo.Visibility = Visibility.Hidden;
                    }
                }
                else
                {
                    // Every series other than MainStream uses the plain colour-temperature combo.
                    // Availability of user mode then depends on the series.
                    this.GamingColorTempCombo.Visibility = Visibility.Hidden;
                    this.ColorTempCombo.Visibility = Visibility.Visible;
                    if (DeviceStatus.Series == ProductLine.Portable || DeviceStatus.Series == ProductLine.MainStream)
                    {
                        this.User.IsEnabled = true;
                        this.ArrowLeft.IsEnabled = true;
                        this.ArrowRight.IsEnabled = true;
                        DisplayVariables.IsSupportUserMode = true;
                    }
                    else if (DeviceStatus.Series == ProductLine.ProArt)
                    {
                        // ProArt keeps user mode and arrow cycling enabled, matching Portable.
                        this.User.IsEnabled = true;
                        this.ArrowLeft.IsEnabled = true;
                        this.ArrowRight.IsEnabled = true;
                        DisplayVariables.IsSupportUserMode = true;
                    }
                    else
                    {
                        // Any other series turns off user mode and the arrows, and clears the
                        // shared support flag so other code sees the same state.
                        this.User.IsEnabled = false;
                        this.ArrowLeft.IsEnabled = false;
                        this.ArrowRight.IsEnabled = false;
                        DisplayVariables.IsSupportUserMode = false;
                    }
                }

                // The standard ASCR checkbox is shown in place of the alternative one.
                this.ASCRCB_STD.Visibility = Visibility.Visible;
                this.ASCRCB.Visibility = Visibility.Hidden;

                // The control grid and the import and export buttons stay hidden while
                // SetLoadingStyle(true) puts the page into its loading state.
                this.ControlGrid.Visibility = Visibility.Hidden;
                this.Import.Visibility = Visibility.Hidden;
                this.Export.Visibility = Visibility.Hidden;
                SetLoadingStyle(true);

                // Default OLED user rotation group
                if (MainWindow.IsDebugMode == true)
                {
                    // In debug mode the device is marked as OLED and the rotation group is shown.
                    // The series branch below still calls SetRotationGroup again, so its argument
                    // decides the final state. A MainStream device in debug mode therefore ends
                    // with SetRotationGroup(false) while IsOledDevice stays true.
                    DisplayVariables.IsOledDevice = true;
                    SetRotationGroup(true);
                }
                if (DeviceStatus.Series == ProductLine.Portable)
                {
                    // For Portable devices the status timer is stopped before the rotation group
                    // is shown.
                    this.StatusTimer.Stop();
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

                // This runs inside the dispatcher action, so the style and resource changes happen
                // on the UI thread.
                this.SetGameVisualStyle();

                // Clears the checked state of the listed mode radio buttons. User2 and User3 are
                // not touched here.
                this.Cinema.IsChecked = false;
                this.Scenery.IsChecked = false;
                this.SRGB.IsChecked = false;
                this.User.IsChecked = false;
                this.Racing.IsChecked = false;
                this.RTS.IsChecked = false;
                this.FPS.IsChecked = false;
                this.MOBA.IsChecked = false;
                this.User.IsChecked = false;
            };
            // Dispatcher.Invoke blocks until the action completes, so the two save calls below see
            // the updated UI state. They run on the calling thread.
            this.Dispatcher.Invoke(act);

            this.SaveSettings();
            this.SaveCurrentSettingsToPreviousSettings();
        }

        /// <summary>
        /// Loads the theme dictionary for DeviceStatus.DeviceTheme and gives the eight shared mode
        /// radio buttons the styles and accessible names for the current series. ProArt also styles
        /// User2 and User3. The same controls carry different meanings per series: RTS becomes
        /// Native on ProArt and Standard on the other non-MainStream series. The method then
        /// refreshes the slider styles, installs the dictionary application-wide and shows the
        /// blue-filter row.
        /// </summary>
        public void SetGameVisualStyle()
        {
            ResourceDictionary themeResource = new ResourceDictionary();

            // A theme value other than ROG, Standard or ProArt leaves Source unset, so the style
            // lookups below then find no entries.
            var theme = DeviceStatus.DeviceTheme;
            if (theme == ThemeStyle.ROG)
            {
                themeResource.Source = new Uri((@"..\Themes\Theme_ROG.xaml"), UriKind.Relative);
            }
            else if (theme == ThemeStyle.Standard)
            {
                themeResource.Source = new Uri((@"..\Themes\Theme_STD.xaml"), UriKind.Relative);
            }
            else if (theme == ThemeStyle.ProArt)
            {
                themeResource.Source = new Uri((@"..\Themes\Theme_ProArt.xaml"), UriKind.Relative);
            }

            string automationName = string.Empty;
            // Each block looks up a style by key and reads the accessible name from
            // DeviceLanguageDictionary. The "as" casts yield null when an entry is missing or of
            // another type, and that null is then assigned to the button.
            if (DeviceStatus.Series == ProductLine.MainStream)
            {
                Style RTSMode = themeResource["RadioButtonStyleRTS"] as Style;
                this.RTS.Style = RTSMode;
                automationName = DeviceStatus.DeviceLanguageDictionary["RTSMode_String"] as string;
                AutomationProperties.SetName(this.RTS, automationName);

                Style FPSMode = themeResource["RadioButtonStyleFPS"] as Style;
                this.FPS.Style = FPSMode;
                automationName = DeviceStatus.DeviceLanguageDictionary["FPSMode_String"] as string;
                AutomationProperties.SetName(this.FPS, automationName);

                Style CinemaMode = themeResource["RadioButtonStyleCinema"] as Style;
                this.Cinema.Style = CinemaMode;
                automationName = DeviceStatus.DeviceLanguageDictionary["CinemaMode_String"] as string;
                AutomationProperties.SetName(this.Cinema, automationName);

                Style SceneryMode = themeResource["RadioButtonStyleScenery"] as Style;
                this.Scenery.Style = SceneryMode;
                automationName = DeviceStatus.DeviceLanguageDictionary["SceneryMode_String"] as string;
                AutomationProperties.SetName(this.Scenery, automationName);

                Style RacingMode = themeResource["RadioButtonStyleRacing"] as Style;
                this.Racing.Style = RacingMode;
                automationName = DeviceStatus.DeviceLanguageDictionary["RACING_String"] as string;
                AutomationProperties.SetName(this.Racing, automationName);

                Style sRGBMode = themeResource["RadioButtonStyleSRGB"] as Style;
                this.SRGB.Style = sRGBMode;
                automationName = DeviceStatus.DeviceLanguageDictionary["sRGB_String"] as string;
                AutomationProperties.SetName(this.SRGB, automationName);

                Style MOBAMode = themeResource["RadioButtonStyleMOBA"] as Style;
                this.MOBA.Style = MOBAMode;
                automationName = DeviceStatus.DeviceLanguageDictionary["MOBAMode_String"] as string;
                AutomationProperties.SetName(this.MOBA, automationName);

                Style UserMode = themeResource["RadioButtonStyleUser"] as Style;
                this.User.Style = UserMode;
                automationName = DeviceStatus.DeviceLanguageDictionary["USERMode_String"] as string;
                AutomationProperties.SetName(this.User, automationName);
            }
            else if (DeviceStatus.Series == ProductLine.ProArt)
            {
                // ProArt reuses the gaming-mode buttons for colour-space presets: RTS for Native,
                // FPS for sRGB, Cinema for ARGB, Scenery for Rec2020, Racing for DCI-P3, SRGB for
                // DICOM, MOBA for Rec709 and User for User1.
                Style nativeMode = themeResource["RadioButtonStyleNative"] as Style;
                this.RTS.Style = nativeMode;
                automationName = DeviceStatus.DeviceLanguageDictionary["NativeMode_String"] as string;
                AutomationProperties.SetName(this.RTS, automationName);

                Style sRGBMode = themeResource["RadioButtonStyleProArtsRGB"] as Style;
                this.FPS.Style = sRGBMode;
                automationName = DeviceStatus.DeviceLanguageDictionary["sRGB_String"] as string;
                AutomationProperties.SetName(this.FPS, automationName);

                Style ARGBMode = themeResource["RadioButtonStyleARGB"] as Style;
                this.Cinema.Style = ARGBMode;
                automationName = DeviceStatus.DeviceLanguageDictionary["ARGBMode_String"] as string;
                AutomationProperties.SetName(this.Cinema, automationName);

                Style Rec2020Mode = themeResource["RadioButtonStyleRec2020"] as Style;
                this.Scenery.Style = Rec2020Mode;
                automationName = DeviceStatus.DeviceLanguageDictionary["Rec2020Mode_String"] as string;
                AutomationProperties.SetName(this.Scenery, automationName);

                Style DCIP3Mode = themeResource["RadioButtonStyleDCIP3"] as Style;
                this.Racing.Style = DCIP3Mode;
                automationName = DeviceStatus.DeviceLanguageDictionary["DCIP3Mode_String"] as string;
                AutomationProperties.SetName(this.Racing, automationName);

                Style DICOMMode = themeResource["RadioButtonStyleDICOM"] as Style;
                this.SRGB.Style = DICOMMode;
                automationName = DeviceStatus.DeviceLanguageDictionary["DICOMMode_String"] as string;
                AutomationProperties.SetName(this.SRGB, automationName);

                Style Rec709Mode = themeResource["RadioButtonStyleRec709"] as Style;
                this.MOBA.Style = Rec709Mode;
                automationName = DeviceStatus.DeviceLanguageDictionary["Rec709Mode_String"] as string;
                AutomationProperties.SetName(this.MOBA, automationName);

                Style user1Mode = themeResource["RadioButtonStyleUser1"] as Style;
                this.User.Style = user1Mode;
                automationName = DeviceStatus.DeviceLanguageDictionary["User1Mode_String"] as string;
                AutomationProperties.SetName(this.User, automationName);

                Style user2Mode = themeResource["RadioButtonStyleUser2"] as Style;
                this.User2.Style = user2Mode;
                automationName = DeviceStatus.DeviceLanguageDictionary["User2Mode_String"] as string;
                AutomationProperties.SetName(this.User2, automationName);

                Style user3Mode = themeResource["RadioButtonStyleUser3"] as Style;
                this.User3.Style = user3Mode;
                automationName = DeviceStatus.DeviceLanguageDictionary["User3Mode_String"] as string;
                AutomationProperties.SetName(this.User3, automationName);
            }
            else
            {
                // The remaining series map the same buttons to Standard, Reading, Theater,
                // Scenery, Game, sRGB and Darkroom modes. The User button is decided separately
                // below.
                Style RTSMode = themeResource["RadioButtonStyleStandard"] as Style;
                this.RTS.Style = RTSMode;
                automationName = DeviceStatus.DeviceLanguageDictionary["STDMode_String"] as string;
                AutomationProperties.SetName(this.RTS, automationName);

                Style FPSMode = themeResource["RadioButtonStyleReading"] as Style;
                this.FPS.Style = FPSMode;
                automationName = DeviceStatus.DeviceLanguageDictionary["ReadingMode_String"] as string;
                AutomationProperties.SetName(this.FPS, automationName);

                Style CinemaMode = themeResource["RadioButtonStyleTheater"] as Style;
                this.Cinema.Style = CinemaMode;
                automationName = DeviceStatus.DeviceLanguageDictionary["TheaterMode_String"] as string;
                AutomationProperties.SetName(this.Cinema, automationName);

                Style SceneryMode = themeResource["RadioButtonStyleSceneryMB"] as Style;
                this.Scenery.Style = SceneryMode;
                automationName = DeviceStatus.DeviceLanguageDictionary["SceneryMBMode_String"] as string;
                AutomationProperties.SetName(this.Scenery, automationName);

                Style RacingMode = themeResource["RadioButtonStyleGame"] as Style;
                this.Racing.Style = RacingMode;
                automationName = DeviceStatus.DeviceLanguageDictionary["GameMode_String"] as string;
                AutomationProperties.SetName(this.Racing, automationName);

                Style sRGBMode = themeResource["RadioButtonStyleSRGBMB"] as Style;
                this.SRGB.Style = sRGBMode;
                automationName = DeviceStatus.DeviceLanguageDictionary["sRGB_String"] as string;
                AutomationProperties.SetName(this.SRGB, automationName);

                Style MOBAMode = themeResource["RadioButtonStyleDarkroom"] as Style;
                this.MOBA.Style = MOBAMode;
                automationName = DeviceStatus.DeviceLanguageDictionary["DarkMode_String"] as string;
                AutomationProperties.SetName(this.MOBA, automationName);

                #region for k-panel BIEN COMMON FW V1.8 
                // PG32UCDM，XG27ACS
                if (DeviceStatus.Series == ProductLine.Portable && DisplayVariables.SplendidMode != null && !DisplayVariables.SplendidMode.Index06 && DisplayVariables.SplendidMode.Index09)// user mode only support non-ELMB ACS Panel
                {
                    Style UserMode = themeResource["RadioButtonStyleUser"] as Style;
                    this.User.Style = UserMode;
                    // In this case the accessible name comes from the User1 entry, not the
                    // USERMode entry used on MainStream.
                    automationName = DeviceStatus.DeviceLanguageDictionary["User1Mode_String"] as string;
                    AutomationProperties.SetName(this.User, automationName);
                }
                else
                {
                    Style UserMode = themeResource["RadioButtonStyleNightView"] as Style;
                    this.User.Style = UserMode;
                    automationName = DeviceStatus.DeviceLanguageDictionary["NightMode_String"] as string;
                    AutomationProperties.SetName(this.User, automationName);
                }

                #endregion
            }

            // Both slider style updates run before the new theme dictionary replaces the
            // application's first merged dictionary.
            this.SetSliderBarStyle();
            this.SetColorTempSliderBarStyle();

            // This replaces, and does not append, the dictionary at index 0. It needs the
            // application to have at least one merged dictionary, or the indexer throws.
            Application.Current.Resources.MergedDictionaries[0] = themeResource;

            // The blue-filter label, slider and value are made visible on every call before the
            // slider positions are recalculated.
            this.BlueFilterLabel.Visibility = Visibility.Visible;
            this.BlueFilterSlider.Visibility = Visibility.Visible;
            this.BlueFilterValue.Visibility = Visibility.Visible;
            this.SetSliderBarPosition();
        }
    }
}
