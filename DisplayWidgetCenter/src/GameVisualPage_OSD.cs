/*
 * Gives the page its look: styles for the mode buttons, localized captions, themed label
 * backgrounds and language-dependent font weights, plus the switch between the loading overlay and
 * the settings view. The style, caption and background methods each assign values once, taken from
 * application resources, MultiLanguageResource or the theme helper. They must therefore be called
 * again whenever the theme or language changes. HDR_PowerMode_CheckStatus_Procedure, called by the
 * constructor, chooses between the normal view and a reduced view for a portable device on
 * battery. The reduced view hides the mode and control grids and the Reset button.
 * SetLanguageFontWeight runs at the end of PagePreNavigate.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using static DisplayWidgetCenter.VCPDefaultValues;

namespace DisplayWidgetCenter
{
    public partial class GameVisualPage : BasePage
    {
        // 更新按鈕樣式
        private void UpdateGameVisualButtonStyle()
        {
            // Application.Current.FindResource searches the application and system resources and
            // throws if a key is missing, so every key here must exist. Each style is assigned
            // once and not bound as a dynamic resource, so this method has to run again to pick up
            // resources swapped in later. The Ai button takes the style keyed
            // ModeButton_NVIDIA_RTX.
            Ai.Style = (Style)Application.Current.FindResource("ModeButton_NVIDIA_RTX");
            RTS.Style = (Style)Application.Current.FindResource("ModeButton_RTS_Mode");
            FPS.Style = (Style)Application.Current.FindResource("ModeButton_FPS_Mode");
            Racing.Style = (Style)Application.Current.FindResource("ModeButton_Racing_Mode");
            Cinema.Style = (Style)Application.Current.FindResource("ModeButton_MOVIE_Mode");
            MOBA.Style = (Style)Application.Current.FindResource("ModeButton_MOBA_Mode");
            Scenery.Style = (Style)Application.Current.FindResource("ModeButton_SCENERY_Mode");
            SRGB.Style = (Style)Application.Current.FindResource("ModeButton_SRGB_Mode");
            User.Style = (Style)Application.Current.FindResource("ModeButton_User_1_Mode");
            User2.Style = (Style)Application.Current.FindResource("ModeButton_User_2_Mode");
            User3.Style = (Style)Application.Current.FindResource("ModeButton_User_3_Mode");
            HDR.Style = (Style)Application.Current.FindResource("ModeButton_HDR_Mode");
            FPS1.Style = (Style)Application.Current.FindResource("ModeButton_FPS_Gaming_Mode");
            FPS2.Style = (Style)Application.Current.FindResource("ModeButton_FPS_Competitive_Mode");
            FPS3.Style = (Style)Application.Current.FindResource("ModeButton_FPS_Pro_Mode");
            // The HDR10, Dolby and ProArt sub mode buttons each need their own key here; a button
            // left out keeps whatever style the XAML gave it.
            HDRPQDCI.Style = (Style)Application.Current.FindResource("ModeButton_PQ_DCI_Mode");
            HDRHLGBT2100.Style = (Style)Application.Current.FindResource("ModeButton_HLG_BT2100_Mode");
            HDRPQBT2020.Style = (Style)Application.Current.FindResource("ModeButton_PQ_BT2020_Mode");
            HDRHLGDCI.Style = (Style)Application.Current.FindResource("ModeButton_HLG_DCI_Mode");
            HDR400.Style = (Style)Application.Current.FindResource("ModeButton_HDR400_Mode");
            HDR500.Style = (Style)Application.Current.FindResource("ModeButton_HDR500_Mode");
            HDR600.Style = (Style)Application.Current.FindResource("ModeButton_HDR600_Mode");
            BlankHDR.Style = (Style)Application.Current.FindResource("ModeButton_HDR_Vivid_Mode");
            HDRCinema.Style = (Style)Application.Current.FindResource("ModeButton_HDR_Cinema_Mode");
            HDRGaming.Style = (Style)Application.Current.FindResource("ModeButton_HDR_Gaming_Mode");
            HDRConsole.Style = (Style)Application.Current.FindResource("ModeButton_HDR_Console_Mode");
            DolbyBright.Style = (Style)Application.Current.FindResource("ModeButton_Dolby_Bright_Mode");
            DolbyDark.Style = (Style)Application.Current.FindResource("ModeButton_Dolby_Dark_Mode");
            DolbyGaming.Style = (Style)Application.Current.FindResource("ModeButton_Dolby_Gaming_Mode");
            DolbySoftware.Style = (Style)Application.Current.FindResource("ModeButton_Dolby_Software_Mode");
            HDROptimal.Style = (Style)Application.Current.FindResource("ModeButton_PAHDR_Optimal_Mode");
            HDROPTClip.Style = (Style)Application.Current.FindResource("ModeButton_PAHDR_Optimal_Clip_Mode");
            HDRBasic.Style = (Style)Application.Current.FindResource("ModeButton_PAHDR_Basic_Mode");
            SubDCIP3.Style = (Style)Application.Current.FindResource("ModeButton_PA_DCI_Mode");
            SubDisplayP3.Style = (Style)Application.Current.FindResource("ModeButton_PA_Display_Mode");
            SubMModel3.Style = (Style)Application.Current.FindResource("ModeButton_PA_MMODEL3_Mode");
            // Reset is styled in the same pass but from ResetButtonView instead of a ModeButton_
            // key.
            Reset.Style = (Style)Application.Current.FindResource("ResetButtonView");
            HDRDolbyVisionDark.Style = (Style)Application.Current.FindResource("ModeButton_DolbyVisionDark_Mode");
            HDRDolbyVisionBright.Style = (Style)Application.Current.FindResource("ModeButton_DolbyVisionBright_Mode");
        }
        /// <summary>
        /// Captions are set once from MultiLanguageResource, so this must run again after a
        /// language change to relabel the buttons. Keys must match the resource names exactly,
        /// including the trailing underscore in FPS_Mode_.
        /// </summary>
        private void UpdateGameVisualButtonName()
        {
            RTSModeName.Content = MultiLanguageResource.LocalizedString("RTS_Mode");
            sRGBModeName.Content = MultiLanguageResource.LocalizedString("sRGB_Mode");
            FPSModeName.Content = MultiLanguageResource.LocalizedString("FPS_Mode_");
            CinemaModeName.Content = MultiLanguageResource.LocalizedString("Cinema_Mode");
            SceneryModeName.Content = MultiLanguageResource.LocalizedString("SCENERY_Mode");
            RACINGModeName.Content = MultiLanguageResource.LocalizedString("Racing_Mode");
            MOBAModeName.Content = MultiLanguageResource.LocalizedString("MOBA_Mode");
            USERModeName.Content = MultiLanguageResource.LocalizedString("User_1_Mode");
            User1ModeName.Content = MultiLanguageResource.LocalizedString("User_2_Mode");
            User2ModeName.Content = MultiLanguageResource.LocalizedString("User_3_Mode");
            HDRModeName.Content = MultiLanguageResource.LocalizedString("HDR_Mode");

            // The main modes above are captioned through separate name labels, while the sub mode
            // buttons from here on take their caption directly as button Content.
            HDRCinema.Content = MultiLanguageResource.LocalizedString("Vivid"); 
            HDRGaming.Content = MultiLanguageResource.LocalizedString("Gaming");
            HDRConsole.Content = MultiLanguageResource.LocalizedString("Console");
            HDR400.Content = MultiLanguageResource.LocalizedString("HDR400_Mode");
            HDR500.Content = MultiLanguageResource.LocalizedString("HDR500_Mode");
            HDR600.Content = MultiLanguageResource.LocalizedString("HDR600_Mode");
            BlankHDR.Content = MultiLanguageResource.LocalizedString("HDR_Vivid_Mode");
            
            DolbyBright.Content = MultiLanguageResource.LocalizedString("Dolby_Bright");
            DolbyDark.Content = MultiLanguageResource.LocalizedString("Dolby_Dark");
            DolbyGaming.Content = MultiLanguageResource.LocalizedString("Dolby_Gaming");
            DolbySoftware.Content = MultiLanguageResource.LocalizedString("Dolby_HomeTheater");
           
            HDROptimal.Content = MultiLanguageResource.LocalizedString("PAHDR_Optimal_Mode");
            HDROPTClip.Content = MultiLanguageResource.LocalizedString("PAHDR_Optimal_Clip_Mode");
            HDRBasic.Content = MultiLanguageResource.LocalizedString("PAHDR_Basic_Mode");
            // These two get an empty caption instead of a localized one.
            HDRBlank.Content = string.Empty;
            SubP3Blank.Content = string.Empty;
            
            SubDCIP3.Content = MultiLanguageResource.LocalizedString("DCIP3_Mode");
            SubDisplayP3.Content = MultiLanguageResource.LocalizedString("DisplayP3_Mode");
            SubMModel3.Content = MultiLanguageResource.LocalizedString("PA_MMODEL3_Mode");

            // Compare shows the text stored under the Preview key.
            Reset.Content = MultiLanguageResource.LocalizedString("Reset");
            Compare.Content = MultiLanguageResource.LocalizedString("Preview");

            HDRDolbyVisionBright.Content = MultiLanguageResource.LocalizedString("Dolby_Vision_Bright");
            HDRDolbyVisionDark.Content = MultiLanguageResource.LocalizedString("Dolby_Vision_Dark");
            Import.Content = MultiLanguageResource.LocalizedString("Import");
            Export.Content = MultiLanguageResource.LocalizedString("Export");
        }
        /// <summary>
        /// Each label fetches its brush from Utils.getDefaultBackgroundBrushFromTheme at call time.
        /// The backgrounds therefore reflect the theme active when this runs and must be reapplied
        /// after a theme change. The other label background methods below follow the same pattern
        /// for their own groups of labels.
        /// </summary>
        private void SetGameVisualLabelBackground()
        {
            BrightnessLabel.Background = Utils.getDefaultBackgroundBrushFromTheme();
            ContrastLabel.Background = Utils.getDefaultBackgroundBrushFromTheme();
            ODLabel.Background = Utils.getDefaultBackgroundBrushFromTheme();
            BlueFilterLabel.Background = Utils.getDefaultBackgroundBrushFromTheme();
            VividPixelLabel.Background = Utils.getDefaultBackgroundBrushFromTheme();
            ShadowBoostLabel.Background = Utils.getDefaultBackgroundBrushFromTheme();
            RotationLabel.Background = Utils.getDefaultBackgroundBrushFromTheme();
            ASCRLabel.Background = Utils.getDefaultBackgroundBrushFromTheme();
            FrameRateBoostLabel.Background = Utils.getDefaultBackgroundBrushFromTheme();
        }
        /// <summary>
        /// Covers the six Ace saturation and six Ace hue channel labels, plus the gamma, color
        /// temperature and R, G, B labels.
        /// </summary>
        private void SetColorLabelBackground()
        {
            AceColorRichnessLabel.Background = Utils.getDefaultBackgroundBrushFromTheme();
            SaturationLabel.Background = Utils.getDefaultBackgroundBrushFromTheme();
            AceSatRLabel.Background = Utils.getDefaultBackgroundBrushFromTheme();
            AceSatGLabel.Background = Utils.getDefaultBackgroundBrushFromTheme();
            AceSatBLabel.Background = Utils.getDefaultBackgroundBrushFromTheme();
            AceSatCLabel.Background = Utils.getDefaultBackgroundBrushFromTheme();
            AceSatMLabel.Background = Utils.getDefaultBackgroundBrushFromTheme();
            AceSatYLabel.Background = Utils.getDefaultBackgroundBrushFromTheme();
            HueLabel.Background = Utils.getDefaultBackgroundBrushFromTheme();
            AceHueRLabel.Background = Utils.getDefaultBackgroundBrushFromTheme();
            AceHueGLabel.Background = Utils.getDefaultBackgroundBrushFromTheme();
            AceHueBLabel.Background = Utils.getDefaultBackgroundBrushFromTheme();
            AceHueCLabel.Background = Utils.getDefaultBackgroundBrushFromTheme();
            AceHueMLabel.Background = Utils.getDefaultBackgroundBrushFromTheme();
            AceHueYLabel.Background = Utils.getDefaultBackgroundBrushFromTheme();
            AceGammaLabel.Background = Utils.getDefaultBackgroundBrushFromTheme();
            GammaLabel.Background = Utils.getDefaultBackgroundBrushFromTheme();
            ColorTempLabel.Background = Utils.getDefaultBackgroundBrushFromTheme();
            ColorRLabel.Background = Utils.getDefaultBackgroundBrushFromTheme();
            ColorGLabel.Background = Utils.getDefaultBackgroundBrushFromTheme();
            ColorBLabel.Background = Utils.getDefaultBackgroundBrushFromTheme();
        }
        /// <summary>
        /// ProArt labels are a separate set from the standard ones, so the ProArt layout needs this
        /// call as well as, or instead of, the standard ones.
        /// </summary>
        private void SetProArtLabelBackground()
        {
            ProArtSharpnessLabel.Background = Utils.getDefaultBackgroundBrushFromTheme();
            ProArtODLabel.Background = Utils.getDefaultBackgroundBrushFromTheme();
            ProArtBlueFilterLabel.Background = Utils.getDefaultBackgroundBrushFromTheme();
            ProArtInputRangeLabel.Background = Utils.getDefaultBackgroundBrushFromTheme();
            ProArtRotationLabel.Background = Utils.getDefaultBackgroundBrushFromTheme();

            ProArtBrightnessLabel.Background = Utils.getDefaultBackgroundBrushFromTheme();
            ProArtContrastLabel.Background = Utils.getDefaultBackgroundBrushFromTheme();
            ProArtSaturationLabel.Background = Utils.getDefaultBackgroundBrushFromTheme();
            ProArtHueLabel.Background = Utils.getDefaultBackgroundBrushFromTheme();
            ProArtColorTempLabel.Background = Utils.getDefaultBackgroundBrushFromTheme();
            ProArtGammaLabel.Background = Utils.getDefaultBackgroundBrushFromTheme();
            ProArtGainLabel.Background = Utils.getDefaultBackgroundBrushFromTheme();
            ProArtColorRLabel.Background = Utils.getDefaultBackgroundBrushFromTheme();
            ProArtColorGLabel.Background = Utils.getDefaultBackgroundBrushFromTheme();
            ProArtColorBLabel.Background = Utils.getDefaultBackgroundBrushFromTheme();
            ProArtOffsetLabel.Background = Utils.getDefaultBackgroundBrushFromTheme();
            ProArtOffsetRLabel.Background = Utils.getDefaultBackgroundBrushFromTheme();
            ProArtOffsetGLabel.Background = Utils.getDefaultBackgroundBrushFromTheme();
            ProArtOffsetBLabel.Background = Utils.getDefaultBackgroundBrushFromTheme();
            ProArtBlackLevelLabel.Background = Utils.getDefaultBackgroundBrushFromTheme();
            ProArtSignalLabel.Background = Utils.getDefaultBackgroundBrushFromTheme();
            ProArtBacklightLabel.Background = Utils.getDefaultBackgroundBrushFromTheme();
        }
        /// <summary>
        /// Only the AI analysis text gets a themed background in the AI view.
        /// </summary>
        private void SetAiLabelBackground()
        {
            AIAnalysisString.Background = Utils.getDefaultBackgroundBrushFromTheme();
        }
        /// <summary>
        /// isAION decides which labels change: when on, only AIAnalysisString; when off, the eight
        /// setting labels. The set not chosen keeps whatever weight it had before. Language code 1
        /// gets ExtraBold, and every other code gets Bold, including currentLanguageCode's starting
        /// value 2.
        /// </summary>
        public void SetLanguageFontWeight()
        {
            if (isAION)
            {
                switch (currentLanguageCode)
                {
                    case 1:
                        AIAnalysisString.FontWeight = FontWeights.ExtraBold;
                        break;
                    default:
                        AIAnalysisString.FontWeight = FontWeights.Bold;
                        break;
                }
            }
            else
            {
                switch (currentLanguageCode)
                {
                    case 1:
                        ColorTempLabel.FontWeight = FontWeights.ExtraBold;
                        GammaLabel.FontWeight = FontWeights.ExtraBold;
                        ProArtGammaLabel.FontWeight = FontWeights.ExtraBold;
                        DisplayModeLabel.FontWeight = FontWeights.ExtraBold;
                        ProArtColorTempLabel.FontWeight = FontWeights.ExtraBold;
                        RotationLabel.FontWeight = FontWeights.ExtraBold;
                        ProArtRotationLabel.FontWeight = FontWeights.ExtraBold;
                        ProArtInputRangeLabel.FontWeight = FontWeights.ExtraBold;
                        break;
                    default:
                        ColorTempLabel.FontWeight = FontWeights.Bold;
                        GammaLabel.FontWeight = FontWeights.Bold;
                        ProArtGammaLabel.FontWeight = FontWeights.Bold;
                        DisplayModeLabel.FontWeight = FontWeights.Bold;
                        ProArtColorTempLabel.FontWeight = FontWeights.Bold;
                        RotationLabel.FontWeight = FontWeights.Bold;
                        ProArtRotationLabel.FontWeight = FontWeights.Bold;
                        ProArtInputRangeLabel.FontWeight = FontWeights.Bold;
                        break;
                }
            }
        }
        /// <summary>
        /// true shows only the Loading overlay and starts its background animation. Any other value
        /// shows the settings scroll viewer and stops the animation. ProArtLoading and STDLoading
        /// end up collapsed in both cases, so this method never shows them.
        /// </summary>
        private void SetLoadingGridVisible(bool en)
        {
            switch (en)
            {
                case true:
                    ScrollViewer_Grid.Visibility = Visibility.Collapsed;
                    ProArtLoading.Visibility = Visibility.Collapsed;
                    STDLoading.Visibility = Visibility.Collapsed;
                    Loading.Visibility = Visibility.Visible;
                    Loading.Play_BKG_Pic(true);
                    break;
                default:
                    ScrollViewer_Grid.Visibility = Visibility.Visible;
                    ProArtLoading.Visibility = Visibility.Collapsed;
                    STDLoading.Visibility = Visibility.Collapsed;
                    Loading.Visibility = Visibility.Collapsed;
                    Loading.Play_BKG_Pic(false);
                    break;
            }
        }
        /// <summary>
        /// Only a device that reports battery mode and is also portable gets the reduced battery
        /// view; every other device gets the normal view.
        /// </summary>
        public void HDR_PowerMode_CheckStatus_Procedure()
        {
            if (DeviceStatus.IsBatteryMode == true && Utils.IsPortable() == true)
            {
                PowerMode_HDR_CheckStatus_UI();
            }
            else
            {
                SetLoadingGridVisible(false);
                Set_Loading_Style(typeHDRMode, false);
                // Makes Reset visible again, undoing the hide that the battery branch applies.
                Reset.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// The first three calls leave ScrollViewer_Grid visible and the Loading overlay hidden,
        /// because the later SetLoadingGridVisible(false) reverses the collapse just before it.
        /// This is the same loading state the non-battery branch ends in, with the animation
        /// started and then stopped.
        /// </summary>
        private void PowerMode_HDR_CheckStatus_UI()
        {
            SetLoadingGridVisible(true);
            ScrollViewer_Grid.Visibility = Visibility.Collapsed;
            SetLoadingGridVisible(false);
            Set_Loading_Style(typeHDRMode, false);
            // Hidden keeps these grids' layout space, unlike Collapsed, so the surrounding layout
            // does not shift. The non-battery branch of HDR_PowerMode_CheckStatus_Procedure sets
            // only Reset back to Visible and leaves these grids as they are.
            ControlGrid.Visibility = Visibility.Hidden;
            ModeNameGrid.Visibility = Visibility.Hidden;
            HDR10SubModeGrid.Visibility = Visibility.Hidden;
            HDRDolbySubModeGrid.Visibility = Visibility.Hidden;
            ProArtHDRSubModeGrid.Visibility = Visibility.Hidden;

            // Reset Button 在電池模式時，不要出現
            Reset.Visibility = Visibility.Hidden;
        }
    }
}
