/*
 * Positions the Gaming and Ace image-tuning and colour-tuning cards by giving named controls
 * absolute Margin values inside two inner grids, then sets each grid's Height to fit its last row.
 * Each Thickness is (left, top, right, bottom): labels and sliders are placed from the left, and
 * value texts and toggles use a right margin of 24. The image card keeps a running Y that only
 * visible rows advance, so hidden rows leave no gap. The colour card has a compact path and a
 * six-axis path. SetExpandedAceSixAxisLayout moves many of the same controls again, so whichever
 * method runs last sets their final positions.
 */
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Threading;

namespace DisplayWidgetCenter
{
    #region Gaming ImageTuning + ColorTuning Layout

    public partial class GameVisualPage
    {
        /// <summary>
        /// Repositions all Gaming image tuning controls within NonProArt_ImageInnerGrid.
        /// Optional rows (Vivid Pixel, ELMB, OLED anti-flicker, Triple Mode / FrameRateBoost) are stacked 44px apart.
        /// </summary>
        private void ApplyGamingImageCardLayout(
            double contrastSliderOffset, double contrastValueOffset,
            double odSliderOffset, double odValueOffset,
            double blueFilterSliderOffset, double blueFilterValueOffset)
        {
            // ── Base: fixed rows (Contrast 74.4, OD 118.4, Blue 162.4) ──────
            ContrastLabel.Margin = new Thickness(24, 74.4, 0, 0);
            // The caller's offsets move only the slider and value within the row; the label stays
            // on the fixed row top. For example, a contrastSliderOffset of 5 puts the slider at
            // 79.4 while the label stays at 74.4.
            ContrastSlider.Margin = new Thickness(154, 74.4 + contrastSliderOffset, 0, 0);
            ContrastValue.Margin = new Thickness(0, 74.4 + contrastValueOffset, 24, 0);

            ODLabel.Margin = new Thickness(24, 118.4, 0, 0);
            ODSlider.Margin = new Thickness(154, 118.4 + odSliderOffset, 0, 0);
            ODValue.Margin = new Thickness(0, 118.4 + odValueOffset, 24, 0);

            BlueFilterLabel.Margin = new Thickness(24, 162.4, 0, 0);
            BlueFilterSlider.Margin = new Thickness(154, 162.4 + blueFilterSliderOffset, 0, 0);
            BlueFilterValue.Margin = new Thickness(0, 162.4 + blueFilterValueOffset, 24, 0);

            // ── Vivid Pixel row (Gaming / Ace: 206.4, Ace relabels it Sharpness) ──
            double curY;

            // From here on, curY holds the top of the next free row. With Gaming or Ace, Vivid
            // Pixel takes 206.4 and the next row starts at 250.4. Any other series collapses it,
            // and the following rows move up to start at 206.4.
            if (DeviceStatus.Series == ProductLine.Gaming || DeviceStatus.Series == ProductLine.Ace)
            {
                VividPixelLabel.Visibility = Visibility.Visible;
                VividPixelSlider.Visibility = Visibility.Visible;
                VividPixelValue.Visibility = Visibility.Visible;
                if (DeviceStatus.Series == ProductLine.Ace)
                {
                    // Only Ace swaps the label text. No branch here sets the label back, so the
                    // Content it already has is kept for Gaming.
                    VividPixelLabel.Content = DeviceStatus.DeviceLanguageDictionary["Sharpness_String"] as string;
                }
                VividPixelLabel.Margin = new Thickness(24, 206.4, 0, 0);
                // Vivid Pixel has no offsets of its own and reuses the Blue Filter slider and
                // value offsets.
                VividPixelSlider.Margin = new Thickness(154, 206.4 + blueFilterSliderOffset, 0, 0);
                VividPixelValue.Margin = new Thickness(0, 206.4 + blueFilterValueOffset, 24, 0);
                curY = 250.4;
            }
            else
            {
                VividPixelLabel.Visibility = Visibility.Collapsed;
                VividPixelSlider.Visibility = Visibility.Collapsed;
                VividPixelValue.Visibility = Visibility.Collapsed;
                curY = 206.4;
            }

            // Each flag is read once and used twice. In binary mode the slider row is hidden and
            // does not advance curY, and a checkbox row is added further down, after the Shadow
            // Boost rows.
            bool isELMB = DisplayVariables.IsELMBBinary;
            bool isAF = DisplayVariables.IsOLEDAntiFlickerBinary;

            // ── ELMB row (conditional) ───────────────────────────────────────
            if (!isELMB) // Non-ELMB: visible
            {
                ELMBLabel.Visibility = Visibility.Visible;
                ELMBSlider.Visibility = Visibility.Visible;
                ELMBValue.Visibility = Visibility.Visible;
                ELMBLabel.Margin = new Thickness(24, curY, 0, 0);
                // From this row on, the slider and value sit a fixed 5 and 6 below the row top
                // rather than using caller offsets.
                ELMBSlider.Margin = new Thickness(154, curY + 5, 0, 0);
                ELMBValue.Margin = new Thickness(0, curY + 6, 24, 0);
                // The checkbox pair is hidden in slider mode. Only the binary branch further down
                // shows it again.
                ELMBCBLabel.Visibility = Visibility.Hidden;
                ELMBCB.Visibility = Visibility.Hidden;
                curY += 44;
            }
            else // ELMB Binary
            {
                // Hidden rows keep their old margins. Since curY is not advanced, the next visible
                // row takes their place.
                ELMBLabel.Visibility = Visibility.Hidden;
                ELMBSlider.Visibility = Visibility.Hidden;
                ELMBValue.Visibility = Visibility.Hidden;
            }

            // ── OLEDAntiFlicker row (conditional) ───────────────────────────
            if (!isAF)
            {
                OLEDAntiFlickerLabel.Visibility = Visibility.Visible;
                OLEDAntiFlickerSlider.Visibility = Visibility.Visible;
                OLEDAntiFlickerValue.Visibility = Visibility.Visible;
                OLEDAntiFlickerLabel.Margin = new Thickness(24, curY, 0, 0);
                OLEDAntiFlickerSlider.Margin = new Thickness(154, curY + 5, 0, 0);
                OLEDAntiFlickerValue.Margin = new Thickness(0, curY + 6, 24, 0);
                OLEDAntiFlickerCBLabel.Visibility = Visibility.Hidden;
                OLEDAntiFlickerCB.Visibility = Visibility.Hidden;
                curY += 44;
            }
            else // OLEDAntiFlicker Binary
            {
                OLEDAntiFlickerLabel.Visibility = Visibility.Hidden;
                OLEDAntiFlickerSlider.Visibility = Visibility.Hidden;
                OLEDAntiFlickerValue.Visibility = Visibility.Hidden;
            }

            // ── Shadow Boost row ─────────────────────────────────────────────
            ShadowBoostLabel.Margin = new Thickness(24, curY, 0, 0);
            ShadowBoostSlider.Margin = new Thickness(154, curY + 5, 0, 0);
            ShadowBoostValue.Margin = new Thickness(0, curY + 6, 24, 0);
            curY += 44;

            // ── Dynamic Shadow Boost row ─────────────────────────────────────
            ShadowBoostDynamicLabel.Margin = new Thickness(24, curY, 0, 0);
            ShadowBoostDynamicCB.Margin = new Thickness(0, curY + 1, 24, 0);
            curY += 44;

            // ── AntiFlicker CB row (conditional) ────────────────────────────
            if (isAF)
            {
                OLEDAntiFlickerCBLabel.Visibility = Visibility.Visible;
                OLEDAntiFlickerCB.Visibility = Visibility.Visible;
                OLEDAntiFlickerCBLabel.Margin = new Thickness(24, curY, 0, 0);
                OLEDAntiFlickerCB.Margin = new Thickness(0, curY + 1, 24, 0);
                curY += 44;
            }

            // ── ELMB CB row (conditional) ────────────────────────────────────
            if (isELMB)
            {
                // When both flags are binary, the ELMB checkbox goes 44 below the anti-flicker
                // checkbox, because that block runs first.
                ELMBCBLabel.Visibility = Visibility.Visible;
                ELMBCB.Visibility = Visibility.Visible;
                ELMBCBLabel.Margin = new Thickness(24, curY, 0, 0);
                ELMBCB.Margin = new Thickness(0, curY + 1, 24, 0);
                curY += 44;
            }

            // ── ASCR STD row (hidden) ────────────────────────────────────────
            ASCRLabel.Visibility = Visibility.Hidden;
            ASCRCB_STD.Visibility = Visibility.Hidden;
            ASCRStatus.Visibility = Visibility.Hidden;
            ASCRLabel.Margin = new Thickness(24, 382.4, 0, 0);
            ASCRCB_STD.Margin = new Thickness(140, 383.4, 0, 0);

            // ── Ace: neither FrameRateBoost nor Triple Mode ──────────────────
            if (DeviceStatus.Series == ProductLine.Ace)
            {
                // For Ace neither row is shown and curY is not advanced, so VRR takes the next row
                // directly.
                FrameRateBoostLabel.Visibility = Visibility.Hidden;
                FrameRateBoostCB.Visibility = Visibility.Hidden;
                TripleModeLabel.Visibility = Visibility.Hidden;
                TripleModeSlider.Visibility = Visibility.Hidden;
                TripleModeValue.Visibility = Visibility.Hidden;
            }
            // ── Gaming: Triple Mode or FrameRateBoost ────────────────────────
            else if (DisplayVariables.IsSupportTripleMode)
            {
                // Triple Mode supported: show it in place of FrameRateBoost
                TripleModeLabel.Visibility = Visibility.Visible;
                // Triple Mode and FrameRateBoost share one row. Each branch hides the other pair
                // so the two never overlap.
                TripleModeSlider.Visibility = Visibility.Visible;
                TripleModeValue.Visibility = Visibility.Visible;
                TripleModeLabel.Margin = new Thickness(24, curY, 0, 0);
                TripleModeSlider.Margin = new Thickness(154, curY + 5, 0, 0);
                TripleModeValue.Margin = new Thickness(0, curY + 6, 24, 0);
                FrameRateBoostLabel.Visibility = Visibility.Hidden;
                FrameRateBoostCB.Visibility = Visibility.Hidden;
                curY += 44;
            }
            else
            {
                FrameRateBoostLabel.Visibility = Visibility.Visible;
                FrameRateBoostCB.Visibility = Visibility.Visible;
                FrameRateBoostLabel.Margin = new Thickness(24, curY, 0, 0);
                // Theme 0 uses a wider toggle (52); other themes keep 40.
                FrameRateBoostCB.Width = DeviceStatus.DeviceTheme == ThemeStyle.Light ? 52 : 40;
                FrameRateBoostCB.Margin = new Thickness(0, curY + 1, 24, 0);
                TripleModeLabel.Visibility = Visibility.Hidden;
                TripleModeSlider.Visibility = Visibility.Hidden;
                TripleModeValue.Visibility = Visibility.Hidden;
                curY += 44;
            }

            // Save rows for color tab alignment
            double colorRowATop = curY;
            // VRR and Aspect Control take the next two rows. Their tops are kept in locals so the
            // grid height below can be worked out from them.
            double colorRowBTop = curY + 44;

            // ── VRR row ──────────────────────────────────────────────────────
            VRRLabel.Visibility = Visibility.Visible;
            VRRCB.Visibility = Visibility.Visible;
            VRRLabel.Margin = new Thickness(24, colorRowATop, 0, 0);
            VRRCB.Margin = new Thickness(0, colorRowATop + 1, 24, 0);

            // ── Aspect Control row ───────────────────────────────────────────
            AspectControlLabel.Visibility = Visibility.Visible;
            AspectControlLabel.Margin = new Thickness(24, colorRowBTop, 0, 0);
            // The aspect options are rebuilt every time this layout is applied, before the combo
            // is shown.
            BuildAspectControlOptions();
            AspectControlCombo.Visibility = Visibility.Visible;
            // The combo starts at x 140 and sits 2 above the row top, the same placement as the
            // other combos in these cards.
            AspectControlCombo.Margin = new Thickness(140, colorRowBTop - 2, 0, 0);

            // Height is the Aspect row plus one 44 row pitch plus 20 padding. For Ace with no
            // binary flags: Shadow Boost sits at 338.4, Dynamic at 382.4, VRR at 426.4 and Aspect
            // at 470.4, so the height is 534.4.
            NonProArt_ImageInnerGrid.Height = colorRowBTop + 44 + 20;
        }

        /// <summary>
        /// Repositions all Gaming color tuning controls within NonProArt_ColorInnerGrid.
        /// showSixAxis controls the six-axis saturation rows and Gamma; otherwise a compact layout is used.
        /// </summary>
        private void ApplyGamingColorCardLayout(bool showSixAxis, double colorRSliderBase, double colorGSliderBase, double colorBSliderBase)
        {
            // Both paths show colour richness and hide the general Hue row. The six-axis
            // saturation rows follow the flag.
            SetAceColorRichnessVisible(true);
            HueLabel.Visibility = Visibility.Hidden;
            HueSlider.Visibility = Visibility.Hidden;
            HueValue.Visibility = Visibility.Hidden;
            SetSixAxisSaturationVisible(showSixAxis);

            // Gamma is shown only with six-axis support
            GammaLabel.Visibility = showSixAxis ? Visibility.Visible : Visibility.Hidden;
            GammaCombo.Visibility = showSixAxis ? Visibility.Visible : Visibility.Hidden;
            if (!showSixAxis)
            {
                // Without six-axis support: compact layout.
                double curY = 82.1;

                SaturationLabel.Margin = new Thickness(24, curY, 0, 0);
                SaturationSlider.Margin = new Thickness(154, curY + 5, 0, 0);
                SaturationValue.Margin = new Thickness(0, curY + 6, 24, 0);

                // The row pitch is 82.1 - 30 = 52.1. Colour temperature then sits at 134.2, R at
                // 186.3, G at 238.4 and B at 290.5.
                double gammaRowSpacing = curY - 30.0;
                double rowColorTemp = curY + gammaRowSpacing;

                ColorTempLabel.Margin = new Thickness(23.5, rowColorTemp, 0, 0);
                GamingColorTempCombo.Margin = new Thickness(140, rowColorTemp - 1.8, 0, 0);
                // Both colour-temperature combos get the same position. Which one is visible is
                // not set here.
                ColorTempCombo.Margin = new Thickness(140, rowColorTemp - 1.8, 0, 0);

                double rowColorR = rowColorTemp + gammaRowSpacing;
                // The caller passes an absolute slider top from a reference layout whose R row
                // starts at 204.2, and only the difference is kept. For example, 208.0 gives rR
                // 3.8, so the slider sits at 186.3 + 3.8 = 190.1.
                double rR = colorRSliderBase - 204.2;
                ColorRLabel.Margin = new Thickness(23.5, rowColorR, 0, 0);
                ColorRSlider.Margin = new Thickness(154, rowColorR + rR, 0, 0);
                ColorRValue.Margin = new Thickness(0, rowColorR + 5.8, 24, 0);

                double rowColorG = rowColorR + gammaRowSpacing;
                // G and B follow the same rule, measured against reference rows at 248.1 and
                // 292.0.
                double rG = colorGSliderBase - 248.1;
                ColorGLabel.Margin = new Thickness(23.5, rowColorG, 0, 0);
                ColorGSlider.Margin = new Thickness(154, rowColorG + rG, 0, 0);
                ColorGValue.Margin = new Thickness(0, rowColorG + 5.9, 24, 0);

                double rowColorB = rowColorG + gammaRowSpacing;
                double rB = colorBSliderBase - 292.0;
                ColorBLabel.Margin = new Thickness(23.5, rowColorB, 0, 0);
                ColorBSlider.Margin = new Thickness(154, rowColorB + rB, 0, 0);
                ColorBValue.Margin = new Thickness(0, rowColorB + 6, 24, 0);

                // In compact mode the height is a fixed 356, not derived from curY.
                NonProArt_ColorInnerGrid.Height = 356;
                return;
            }

            // ── Six-axis path: Saturation / R/G/B groups ─────────────────────
            // Saturation rows from 74.0, 44px apart
            SaturationLabel.Margin = new Thickness(24, 74.0, 0, 0);
            SaturationSlider.Margin = new Thickness(154, 79.0, 0, 0);
            SaturationValue.Margin = new Thickness(0, 80.0, 24, 0);
            AceSatRLabel.Margin = new Thickness(24, 118.0, 0, 0);
            AceSatRSlider.Margin = new Thickness(154, 123.0, 0, 0);
            AceSatRValue.Margin = new Thickness(0, 124.0, 24, 0);
            AceSatGLabel.Margin = new Thickness(24, 162.0, 0, 0);
            AceSatGSlider.Margin = new Thickness(154, 167.0, 0, 0);
            AceSatGValue.Margin = new Thickness(0, 168.0, 24, 0);
            AceSatBLabel.Margin = new Thickness(24, 206.0, 0, 0);
            AceSatBSlider.Margin = new Thickness(154, 211.0, 0, 0);
            AceSatBValue.Margin = new Thickness(0, 212.0, 24, 0);
            AceSatCLabel.Margin = new Thickness(24, 250.0, 0, 0);
            AceSatCSlider.Margin = new Thickness(154, 255.0, 0, 0);
            AceSatCValue.Margin = new Thickness(0, 256.0, 24, 0);
            AceSatMLabel.Margin = new Thickness(24, 294.0, 0, 0);
            AceSatMSlider.Margin = new Thickness(154, 299.0, 0, 0);
            AceSatMValue.Margin = new Thickness(0, 300.0, 24, 0);
            AceSatYLabel.Margin = new Thickness(24, 338.0, 0, 0);
            AceSatYSlider.Margin = new Thickness(154, 343.0, 0, 0);
            AceSatYValue.Margin = new Thickness(0, 344.0, 24, 0);

            // Gamma (382)
            double curYAce = 382.0;
            GammaLabel.Margin = new Thickness(24, curYAce, 0, 0);
            GammaCombo.Margin = new Thickness(140, curYAce - 2, 0, 0);

            // ColorTemp (430)
            curYAce = 430.0;
            // Colour temperature sits 48 below Gamma rather than 44, which leaves room for the
            // Gamma combo.
            ColorTempLabel.Margin = new Thickness(23.5, curYAce, 0, 0);
            GamingColorTempCombo.Margin = new Thickness(140, curYAce - 1.8, 0, 0);
            ColorTempCombo.Margin = new Thickness(140, curYAce - 1.8, 0, 0);

            // R/G/B rows, 44px apart
            curYAce = 474.0;
            ColorRLabel.Margin = new Thickness(23.5, curYAce, 0, 0);
            ColorRSlider.Margin = new Thickness(154, curYAce + 3.8, 0, 0);
            ColorRValue.Margin = new Thickness(0, curYAce + 5.8, 24, 0);

            curYAce = 518.0;
            ColorGLabel.Margin = new Thickness(23.5, curYAce, 0, 0);
            ColorGSlider.Margin = new Thickness(154, curYAce + 3.9, 0, 0);
            ColorGValue.Margin = new Thickness(0, curYAce + 5.9, 24, 0);

            curYAce = 562.0;
            ColorBLabel.Margin = new Thickness(23.5, curYAce, 0, 0);
            ColorBSlider.Margin = new Thickness(154, curYAce + 4.0, 0, 0);
            ColorBValue.Margin = new Thickness(0, curYAce + 6.0, 24, 0);

            // The height is the B row at 562 plus 44 plus 20 padding, which is 626.
            NonProArt_ColorInnerGrid.Height = curYAce + 44 + 20;
        }

        /// <summary>Positions Ace six-axis slider/value pairs (Sat R/G/B/C/M/Y 123–423, Hue R/G/B/C/M/Y 527–827, 60px apart)</summary>
        public void SetExpandedAceSixAxisLayout()
        {
            // Slider tops run 60 apart. Sat rows use 50-high labels and Hue rows 27-high labels.
            // The gap from Sat Y at 423 to Hue R at 527 leaves room for the general Hue row at
            // 478.
            SetAceSixAxisRow(AceSatRLabel, AceSatRSlider, AceSatRValue, 123.0, 50.0);
            SetAceSixAxisRow(AceSatGLabel, AceSatGSlider, AceSatGValue, 183.0, 50.0);
            SetAceSixAxisRow(AceSatBLabel, AceSatBSlider, AceSatBValue, 243.0, 50.0);
            SetAceSixAxisRow(AceSatCLabel, AceSatCSlider, AceSatCValue, 303.0, 50.0);
            SetAceSixAxisRow(AceSatMLabel, AceSatMSlider, AceSatMValue, 363.0, 50.0);
            SetAceSixAxisRow(AceSatYLabel, AceSatYSlider, AceSatYValue, 423.0, 50.0);
            SetAceSixAxisRow(AceHueRLabel, AceHueRSlider, AceHueRValue, 527.0, 27.0);
            SetAceSixAxisRow(AceHueGLabel, AceHueGSlider, AceHueGValue, 587.0, 27.0);
            SetAceSixAxisRow(AceHueBLabel, AceHueBSlider, AceHueBValue, 647.0, 27.0);
            SetAceSixAxisRow(AceHueCLabel, AceHueCSlider, AceHueCValue, 707.0, 27.0);
            SetAceSixAxisRow(AceHueMLabel, AceHueMSlider, AceHueMValue, 767.0, 27.0);
            SetAceSixAxisRow(AceHueYLabel, AceHueYSlider, AceHueYValue, 827.0, 27.0);

            // The general Hue row is placed and disabled, but its Visibility is not changed here.
            // ApplyGamingColorCardLayout hides it.
            HueLabel.Margin = new Thickness(24, 478, 0, 0);
            HueLabel.IsEnabled = false;
            HueSlider.Margin = new Thickness(154, 483, 0, 0);
            HueSlider.IsEnabled = false;
            HueValue.Margin = new Thickness(0, 484, 24, 0);
            HueValue.IsEnabled = false;

            // The Ace gamma combo comes after the last Hue row. Like the image card's combos, it
            // is lifted 2 above its label.
            double curYAce = 882.0;
            AceGammaLabel.Margin = new Thickness(24, curYAce, 0, 0);
            AceGammaCombo.Margin = new Thickness(140, curYAce - 2, 0, 0);

            // This row is the gamma here: the Gaming colour card's GammaCombo (row 382, shown on
            // non-VG Ace) would lie on the Sat M row above, so it is hidden.
            GammaLabel.Visibility = Visibility.Hidden;
            GammaCombo.Visibility = Visibility.Hidden;

            curYAce = 930.0;
            // Here the label moves to x 24 (the other paths use 23.5) and the combos sit 2 above
            // the row, not 1.8.
            ColorTempLabel.Margin = new Thickness(24, curYAce, 0, 0);
            GamingColorTempCombo.Margin = new Thickness(140, curYAce - 2, 0, 0);
            ColorTempCombo.Margin = new Thickness(140, curYAce - 2, 0, 0);

            double curYColorR = 974.0;
            // R, G and B are placed 44 apart from 974, so B sits at 1062.
            SetAceDownstreamRow(ColorRLabel, ColorRSlider, ColorRValue, curYColorR);
            SetAceDownstreamRow(ColorGLabel, ColorGSlider, ColorGValue, curYColorR + 44.0);
            SetAceDownstreamRow(ColorBLabel, ColorBSlider, ColorBValue, curYColorR + 88.0);
            // The height equals the B row plus 44, which is 1106, with no extra bottom padding.
            NonProArt_ColorInnerGrid.Height = curYColorR + 132.0;
        }

        /// <summary>
        /// Rows are anchored on the slider top. The label starts 5 above it and the value 1 below;
        /// for example, sliderY 123 gives a label at 118 and a value at 124. The label height is
        /// set here, since Sat and Hue rows use different heights.
        /// </summary>
        private static void SetAceSixAxisRow(Label label, Slider slider, TextBlock value, double sliderY, double labelHeight)
        {
            label.Height = labelHeight;
            label.Margin = new Thickness(24, sliderY - 5.0, 0, 0);
            slider.Margin = new Thickness(154, sliderY, 0, 0);
            value.Margin = new Thickness(0, sliderY + 1.0, 24, 0);
        }

        /// <summary>
        /// Rows are anchored on the label top. The slider sits 5 below and the value 6 below,
        /// matching the fixed offsets of the image card's optional rows.
        /// </summary>
        private static void SetAceDownstreamRow(Label label, Slider slider, TextBlock value, double labelY)
        {
            label.Margin = new Thickness(24, labelY, 0, 0);
            slider.Margin = new Thickness(154, labelY + 5.0, 0, 0);
            value.Margin = new Thickness(0, labelY + 6.0, 24, 0);
        }
    }

    #endregion Gaming ImageTuning + ColorTuning Layout
}
