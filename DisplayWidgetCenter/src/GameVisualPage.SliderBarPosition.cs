/*
 * Lays out the GameVisual page's image and color cards by writing fixed Margin values, visibility
 * states and grid heights onto named controls. The layout is chosen by two keys read from
 * DeviceStatus: the theme (DeviceTheme) and the product series (Series). The single method first
 * resets a shared baseline, then takes a theme branch that sets theme-wide positions, then a
 * series switch inside it that sets per-series rows and titles. Last, it picks the ProArt or
 * non-ProArt card borders from the series alone. Later assignments overwrite earlier ones, so the
 * order reset, theme defaults, series overrides, helper calls is what gives each series its final
 * positions.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using ComboBox = System.Windows.Controls.ComboBox;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// GameVisualPage.xaml 的互動邏輯
    /// </summary>
    public partial class GameVisualPage : BasePage
    {
		/// <summary>
		/// Rebuilds the layout from DeviceStatus on each call and returns nothing. The result
		/// depends on the current theme and series plus any control properties this method does not
		/// touch. Margins are Thickness(left, top, right, bottom). Labels use left offset 24,
		/// sliders 154 and combo boxes 140, while value readouts leave left at 0 and use a right
		/// margin of 24.
		/// </summary>
		private void SetSliderBarPosition()
		{
			// Both inner grids start at 356, so a series that needs no extra rows keeps the
			// compact height. The Ace cases raise the color grid to 934, and the Portable and
			// ProArt cases raise the image grid to 380.
			NonProArt_ColorInnerGrid.Height = 356;
			NonProArt_ImageInnerGrid.Height = 356;
			// Collapse the optional groups first so that moving from one series to another does
			// not leave the previous series' controls showing. Only the Ace cases turn these four
			// helper groups back on, with show: true.
			SetSixAxisSaturationVisible(show: false);
			SetSixAxisHueVisible(show: false);
			SetAceColorRichnessVisible(show: false);
			SetAceGammaComboVisible(show: false);
			// Gamma, triple mode, VRR, ELMB, OLED anti-flicker, aspect control and vivid pixel
			// controls are only collapsed here. None of the later assignments in this method set
			// them back to Visible.
			GammaLabel.Visibility = Visibility.Collapsed;
			GammaCombo.Visibility = Visibility.Collapsed;
			TripleModeLabel.Visibility = Visibility.Collapsed;
			TripleModeSlider.Visibility = Visibility.Collapsed;
			TripleModeValue.Visibility = Visibility.Collapsed;
			VRRLabel.Visibility = Visibility.Collapsed;
			VRRCB.Visibility = Visibility.Collapsed;
			ELMBLabel.Visibility = Visibility.Collapsed;
			ELMBSlider.Visibility = Visibility.Collapsed;
			ELMBValue.Visibility = Visibility.Collapsed;
			ELMBCBLabel.Visibility = Visibility.Collapsed;
			ELMBCB.Visibility = Visibility.Collapsed;
			OLEDAntiFlickerLabel.Visibility = Visibility.Collapsed;
			OLEDAntiFlickerSlider.Visibility = Visibility.Collapsed;
			OLEDAntiFlickerValue.Visibility = Visibility.Collapsed;
			OLEDAntiFlickerCBLabel.Visibility = Visibility.Collapsed;
			OLEDAntiFlickerCB.Visibility = Visibility.Collapsed;
			AspectControlLabel.Visibility = Visibility.Collapsed;
			AspectControlCombo.Visibility = Visibility.Collapsed;
			VividPixelLabel.Visibility = Visibility.Collapsed;
			VividPixelSlider.Visibility = Visibility.Collapsed;
			VividPixelValue.Visibility = Visibility.Collapsed;
			// Hue is the one group switched on in the reset, so every theme shows it unless a
			// later step hides it. The Ace cases set it Visible again while moving HueLabel down
			// into the long color card.
			HueLabel.Visibility = Visibility.Visible;
			HueSlider.Visibility = Visibility.Visible;
			HueValue.Visibility = Visibility.Visible;
			// The theme picks the base offsets. A theme other than Gaming, Standard or ProArt
			// skips all three branches and gets only the reset above and the border choice at the
			// end.
			if (DeviceStatus.DeviceTheme == DisplayWidgetCenter.ThemeStyle.Gaming)
			{
				// Gaming-theme baseline: sliders sit about 3 px lower than in the Standard and
				// ProArt themes. For example, BrightnessSlider is at top 34.6 here against 31.6
				// there, and ColorRSlider is at 208 against 205.
				BrightnessLabel.Margin = new Thickness(24.0, 30.0, 0.0, 0.0);
				BrightnessSlider.Margin = new Thickness(154.0, 34.6, 0.0, 0.0);
				BrightnessValue.Margin = new Thickness(0.0, 35.6, 24.0, 0.0);
				SaturationSlider.Margin = new Thickness(154.0, 35.0, 0.0, 0.0);
				SaturationValue.Margin = new Thickness(0.0, 36.0, 24.0, 0.0);
				HueLabel.Margin = new Thickness(24.0, 85.5, 0.0, 0.0);
				HueSlider.Margin = new Thickness(154.0, 92.0, 0.0, 0.0);
				HueValue.Margin = new Thickness(0.0, 91.5, 24.0, 0.0);
				// The R, G and B slider rows are 44 px apart (208, 252, 296), the same tops the
				// Ace case later passes to ApplyGamingColorCardLayout.
				ColorRSlider.Margin = new Thickness(154.0, 208.0, 0.0, 0.0);
				ColorGSlider.Margin = new Thickness(154.0, 252.0, 0.0, 0.0);
				ColorBSlider.Margin = new Thickness(154.0, 296.0, 0.0, 0.0);
				// ASCRStatus is collapsed for every series in this theme, and no case in this
				// theme gives it a margin.
				ASCRStatus.Visibility = Visibility.Collapsed;
				// The series overrides the theme baseline. NONE and MainStream share one case, and
				// a series value with no case keeps the baseline margins.
				switch (DeviceStatus.Series)
				{
				// Ace stacks a long color card. Saturation moves up to the second row at 74. From
				// top 382 downward follow hue, the six R/G/B/C/M/Y axis rows, gamma, color
				// temperature and the R/G/B gains.
				case ProductLine.Ace:
					GameVisualTitle.Content = "GameVisual";
					SaturationLabel.Margin = new Thickness(24.0, 74.0, 0.0, 0.0);
					SaturationSlider.Margin = new Thickness(154.0, 79.0, 0.0, 0.0);
					SaturationValue.Margin = new Thickness(0.0, 80.0, 24.0, 0.0);
					HueLabel.Visibility = Visibility.Visible;
					HueLabel.Margin = new Thickness(24.0, 382.0, 0.0, 0.0);
					HueSlider.Visibility = Visibility.Visible;
					HueValue.Visibility = Visibility.Visible;
					// Each axis row places its label at top T, its slider at T + 5 and its value
					// at T + 6, and rows step by 44: R 426, G 470, B 514, C 558, M 602, Y 646.
					AceHueRLabel.Margin = new Thickness(24.0, 426.0, 0.0, 0.0);
					AceHueRSlider.Margin = new Thickness(154.0, 431.0, 0.0, 0.0);
					AceHueRValue.Margin = new Thickness(0.0, 432.0, 24.0, 0.0);
					AceHueGLabel.Margin = new Thickness(24.0, 470.0, 0.0, 0.0);
					AceHueGSlider.Margin = new Thickness(154.0, 475.0, 0.0, 0.0);
					AceHueGValue.Margin = new Thickness(0.0, 476.0, 24.0, 0.0);
					AceHueBLabel.Margin = new Thickness(24.0, 514.0, 0.0, 0.0);
					AceHueBSlider.Margin = new Thickness(154.0, 519.0, 0.0, 0.0);
					AceHueBValue.Margin = new Thickness(0.0, 520.0, 24.0, 0.0);
					AceHueCLabel.Margin = new Thickness(24.0, 558.0, 0.0, 0.0);
					AceHueCSlider.Margin = new Thickness(154.0, 563.0, 0.0, 0.0);
					AceHueCValue.Margin = new Thickness(0.0, 564.0, 24.0, 0.0);
					AceHueMLabel.Margin = new Thickness(24.0, 602.0, 0.0, 0.0);
					AceHueMSlider.Margin = new Thickness(154.0, 607.0, 0.0, 0.0);
					AceHueMValue.Margin = new Thickness(0.0, 608.0, 24.0, 0.0);
					AceHueYLabel.Margin = new Thickness(24.0, 646.0, 0.0, 0.0);
					AceHueYSlider.Margin = new Thickness(154.0, 651.0, 0.0, 0.0);
					AceHueYValue.Margin = new Thickness(0.0, 652.0, 24.0, 0.0);
					// Combo rows sit 2 px above their label (label 690, combo 688). After gamma
					// the step widens to 48, so color temperature starts at 738.
					AceGammaLabel.Margin = new Thickness(24.0, 690.0, 0.0, 0.0);
					AceGammaCombo.Margin = new Thickness(140.0, 688.0, 0.0, 0.0);
					ColorTempLabel.Margin = new Thickness(24.0, 738.0, 0.0, 0.0);
					// Both color temperature combos get the same position, so whichever one is
					// shown lands in the same place.
					GamingColorTempCombo.Margin = new Thickness(140.0, 736.0, 0.0, 0.0);
					ColorTempCombo.Margin = new Thickness(140.0, 736.0, 0.0, 0.0);
					// The gain rows resume the 44 px step after color temperature: 782, 826, 870,
					// with slider and value 5 and 6 px lower.
					ColorRLabel.Margin = new Thickness(24.0, 782.0, 0.0, 0.0);
					ColorRSlider.Margin = new Thickness(154.0, 787.0, 0.0, 0.0);
					ColorRValue.Margin = new Thickness(0.0, 788.0, 24.0, 0.0);
					ColorGLabel.Margin = new Thickness(24.0, 826.0, 0.0, 0.0);
					ColorGSlider.Margin = new Thickness(154.0, 831.0, 0.0, 0.0);
					ColorGValue.Margin = new Thickness(0.0, 832.0, 24.0, 0.0);
					ColorBLabel.Margin = new Thickness(24.0, 870.0, 0.0, 0.0);
					ColorBSlider.Margin = new Thickness(154.0, 875.0, 0.0, 0.0);
					ColorBValue.Margin = new Thickness(0.0, 876.0, 24.0, 0.0);
					// The height covers the last row: the blue gain label at 870 plus 64 px gives
					// 934, the value all three theme Ace cases use.
					NonProArt_ColorInnerGrid.Height = 934;
					// These four calls undo the reset's show: false for Ace. They come after the
					// margins above, so any margin the helpers assign, including
					// SetExpandedAceSixAxisLayout, replaces the values just written.
					SetSixAxisSaturationVisible(show: true);
					SetSixAxisHueVisible(show: true);
					SetAceColorRichnessVisible(show: true);
					SetAceGammaComboVisible(show: true);
					SetExpandedAceSixAxisLayout();
					GameVisualTitle.Content = "GameVisual";
					// The `as string` cast leaves Content null when the dictionary entry is not a
					// string, so the OD label shows nothing instead of throwing a cast exception.
					ODLabel.Content = DeviceStatus.DeviceLanguageDictionary["OD_String"] as string;
					RotationLabel.Visibility = Visibility.Collapsed;
					RotationCombo.Visibility = Visibility.Collapsed;
					// Rotation is collapsed for every series except Portable. Its margins are
					// still written with the same 263.1 / 261.5 pair, so its position does not
					// depend on which series ran before.
					RotationLabel.Margin = new Thickness(24.0, 263.1, 0.0, 0.0);
					RotationCombo.Margin = new Thickness(140.0, 261.5, 0.0, 0.0);
					// Gaming-theme card offsets; the Standard and ProArt themes pass 2.0, 6.0,
					// 1.8, 6.0, 1.8, 6.0 instead.
					ApplyGamingImageCardLayout(10.0, 9.0, 9.8, 9.0, 9.8, 9.0);
					// The flag is true when the upper-cased device name contains no "VG". ToUpper
					// makes the test case-insensitive, so a name with "vg" also gives false. The
					// three tops match this theme's R/G/B slider baseline.
					ApplyGamingColorCardLayout(!DeviceStatus.DeviceName.ToUpper().Contains("VG"), 208.0, 252.0, 296.0);
					break;
				// Portable is the only series that shows the rotation combo. Its rows run 44 px
				// apart from contrast at 74.3 (OD 118.3, blue filter 162.3), then widen to fit
				// shadow boost, its dynamic checkbox and rotation before the ASCR row.
				case ProductLine.Portable:
					ODLabel.Content = "Trace Free";
					GameVisualTitle.Content = "Splendid";
					// 380 instead of 356 makes room for the extra rotation row.
					NonProArt_ImageInnerGrid.Height = 380.0;
					ContrastLabel.Margin = new Thickness(24.0, 74.3, 0.0, 0.0);
					ContrastSlider.Margin = new Thickness(154.0, 79.0, 0.0, 0.0);
					ContrastValue.Margin = new Thickness(0.0, 80.0, 24.0, 0.0);
					ODLabel.Margin = new Thickness(24.0, 118.3, 0.0, 0.0);
					ODSlider.Margin = new Thickness(154.0, 122.0, 0.0, 0.0);
					ODValue.Margin = new Thickness(0.0, 124.0, 24.0, 0.0);
					BlueFilterLabel.Margin = new Thickness(24.0, 162.3, 0.0, 0.0);
					BlueFilterSlider.Margin = new Thickness(154.0, 167.0, 0.0, 0.0);
					BlueFilterValue.Margin = new Thickness(0.0, 168.0, 24.0, 0.0);
					// Shadow boost starts 51.9 px below blue filter instead of 44, and its dynamic
					// checkbox row follows 40 px later at 254.2.
					ShadowBoostLabel.Margin = new Thickness(24.0, 214.2, 0.0, 0.0);
					ShadowBoostSlider.Margin = new Thickness(154.0, 219.2, 0.0, 0.0);
					ShadowBoostValue.Margin = new Thickness(0.0, 220.2, 24.0, 0.0);
					// The checkbox is anchored by a right margin of 24, like the value readouts.
					ShadowBoostDynamicLabel.Margin = new Thickness(24.0, 254.2, 0.0, 0.0);
					ShadowBoostDynamicCB.Margin = new Thickness(0.0, 255.2, 24.0, 0.0);
					RotationLabel.Visibility = Visibility.Visible;
					RotationCombo.Visibility = Visibility.Visible;
					RotationLabel.Margin = new Thickness(24.0, 303.1, 0.0, 0.0);
					RotationCombo.Margin = new Thickness(140.0, 301.5, 0.0, 0.0);
					// ASCR and frame rate boost share one row at top 345 with the same label left
					// offset. ASCRCB_STD is placed by left 140 and FrameRateBoostCB by right 24.
					ASCRLabel.Margin = new Thickness(24.0, 345.0, 0.0, 0.0);
					ASCRCB_STD.Margin = new Thickness(140.0, 346.0, 0.0, 0.0);
					FrameRateBoostLabel.Margin = new Thickness(24.0, 345.0, 0.0, 0.0);
					FrameRateBoostCB.Margin = new Thickness(0.0, 346.0, 24.0, 0.0);
					break;
				// NONE falls through to MainStream, so a device with no series gets the MainStream
				// layout.
				case ProductLine.NONE:
				case ProductLine.MainStream:
					ODLabel.Content = "Trace Free";
					GameVisualTitle.Content = "Splendid";
					ContrastLabel.Margin = new Thickness(24.0, 85.5, 0.0, 0.0);
					ContrastSlider.Margin = new Thickness(154.0, 92.5, 0.0, 0.0);
					ContrastValue.Margin = new Thickness(0.0, 91.5, 24.0, 0.0);
					ODLabel.Margin = new Thickness(24.0, 137.5, 0.0, 0.0);
					ODSlider.Margin = new Thickness(154.0, 144.3, 0.0, 0.0);
					ODValue.Margin = new Thickness(0.0, 143.5, 24.0, 0.0);
					// Blue filter is hidden for NONE and MainStream, but its margins are still
					// written so it has a defined place.
					BlueFilterLabel.Visibility = Visibility.Collapsed;
					BlueFilterSlider.Visibility = Visibility.Collapsed;
					BlueFilterValue.Visibility = Visibility.Collapsed;
					BlueFilterSlider.Margin = new Thickness(154.0, 196.5, 0.0, 0.0);
					BlueFilterValue.Margin = new Thickness(0.0, 195.7, 24.0, 0.0);
					BlueFilterLabel.Margin = new Thickness(24.0, 186.7, 0.0, 0.0);
					BlueFilterSlider.Margin = new Thickness(154.0, 196.5, 0.0, 0.0);
					BlueFilterValue.Margin = new Thickness(0.0, 195.7, 24.0, 0.0);
					// Shadow boost rows at 206.5 and 246.5 take the space below OD that blue
					// filter fills in the ProArt layout.
					ShadowBoostLabel.Margin = new Thickness(24.0, 206.5, 0.0, 0.0);
					ShadowBoostSlider.Margin = new Thickness(154.0, 211.5, 0.0, 0.0);
					ShadowBoostValue.Margin = new Thickness(0.0, 212.5, 24.0, 0.0);
					ShadowBoostDynamicLabel.Margin = new Thickness(24.0, 246.5, 0.0, 0.0);
					ShadowBoostDynamicCB.Margin = new Thickness(0.0, 247.5, 24.0, 0.0);
					// With rotation and blue filter hidden, the ASCR and frame rate boost row sits
					// at 301.5, 40 px above the ProArt position of 341.5.
					ASCRLabel.Margin = new Thickness(24.0, 301.5, 0.0, 0.0);
					ASCRCB_STD.Margin = new Thickness(140.0, 302.5, 0.0, 0.0);
					FrameRateBoostLabel.Margin = new Thickness(24.0, 301.5, 0.0, 0.0);
					FrameRateBoostCB.Margin = new Thickness(0.0, 302.5, 24.0, 0.0);
					RotationLabel.Visibility = Visibility.Collapsed;
					RotationCombo.Visibility = Visibility.Collapsed;
					RotationLabel.Margin = new Thickness(24.0, 263.1, 0.0, 0.0);
					RotationCombo.Margin = new Thickness(140.0, 261.5, 0.0, 0.0);
					break;
				// ProArt keeps blue filter visible and gets the taller 380 image grid. Both OD
				// labels get the same Trace Free text as Portable and MainStream, and the title
				// becomes "Preset".
				case ProductLine.ProArt:
					ProArtODLabel.Content = "Trace Free";
					ODLabel.Content = "Trace Free";
					GameVisualTitle.Content = "Preset";
					NonProArt_ImageInnerGrid.Height = 380.0;
					ContrastLabel.Margin = new Thickness(24.0, 82.5, 0.0, 0.0);
					ContrastSlider.Margin = new Thickness(154.0, 92.5, 0.0, 0.0);
					ContrastValue.Margin = new Thickness(0.0, 91.5, 24.0, 0.0);
					ODLabel.Margin = new Thickness(24.0, 134.5, 0.0, 0.0);
					ODSlider.Margin = new Thickness(154.0, 144.3, 0.0, 0.0);
					ODValue.Margin = new Thickness(0.0, 143.5, 24.0, 0.0);
					BlueFilterLabel.Margin = new Thickness(24.0, 186.7, 0.0, 0.0);
					BlueFilterSlider.Margin = new Thickness(154.0, 196.5, 0.0, 0.0);
					BlueFilterValue.Margin = new Thickness(0.0, 195.7, 24.0, 0.0);
					// Shadow boost drops to 246.5 here, 40 px below the MainStream position,
					// because blue filter keeps its 186.7 row.
					ShadowBoostLabel.Margin = new Thickness(24.0, 246.5, 0.0, 0.0);
					ShadowBoostSlider.Margin = new Thickness(154.0, 251.5, 0.0, 0.0);
					ShadowBoostValue.Margin = new Thickness(0.0, 252.5, 24.0, 0.0);
					ShadowBoostDynamicLabel.Margin = new Thickness(24.0, 286.5, 0.0, 0.0);
					ShadowBoostDynamicCB.Margin = new Thickness(0.0, 287.5, 24.0, 0.0);
					RotationLabel.Visibility = Visibility.Collapsed;
					RotationCombo.Visibility = Visibility.Collapsed;
					RotationLabel.Margin = new Thickness(24.0, 263.1, 0.0, 0.0);
					RotationCombo.Margin = new Thickness(140.0, 261.5, 0.0, 0.0);
					// ASCR and frame rate boost again share a row, 55 px below the shadow boost
					// dynamic checkbox (286.5 + 55 = 341.5).
					ASCRLabel.Margin = new Thickness(24.0, 341.5, 0.0, 0.0);
					ASCRCB_STD.Margin = new Thickness(140.0, 342.5, 0.0, 0.0);
					FrameRateBoostLabel.Margin = new Thickness(24.0, 341.5, 0.0, 0.0);
					FrameRateBoostCB.Margin = new Thickness(0.0, 342.5, 24.0, 0.0);
					break;
				// The Gaming series takes its OD text from the language dictionary and collapses
				// rotation. It writes no contrast, OD or blue filter margins, so those keep
				// whatever margins they already had.
				case ProductLine.Gaming:
					GameVisualTitle.Content = "GameVisual";
					ODLabel.Content = DeviceStatus.DeviceLanguageDictionary["OD_String"] as string;
					RotationLabel.Visibility = Visibility.Collapsed;
					RotationCombo.Visibility = Visibility.Collapsed;
					RotationLabel.Margin = new Thickness(24.0, 263.1, 0.0, 0.0);
					RotationCombo.Margin = new Thickness(140.0, 261.5, 0.0, 0.0);
					ApplyGamingImageCardLayout(10.0, 9.0, 9.8, 9.0, 9.8, 9.0);
					if (DeviceStatus.Series == ProductLine.Ace)
					{
						ApplyGamingColorCardLayout(!DeviceStatus.DeviceName.ToUpper().Contains("VG"), 208.0, 252.0, 296.0);
					}
					break;
				}
			}
			else if (DeviceStatus.DeviceTheme == DisplayWidgetCenter.ThemeStyle.Standard)
			{
				// Standard-theme baseline: same columns as the Gaming theme, but the slider tops
				// are about 3 px higher (31.6, 32.0) and the color rows start at 205.
				BrightnessLabel.Margin = new Thickness(24.0, 30.0, 0.0, 0.0);
				BrightnessSlider.Margin = new Thickness(154.0, 31.6, 0.0, 0.0);
				BrightnessValue.Margin = new Thickness(0.0, 35.6, 24.0, 0.0);
				// In this theme hue takes the second row at 74.3 by default. MainStream later
				// moves it to 81, and Ace moves the label to 382.
				HueLabel.Margin = new Thickness(23.5, 74.3, 0.0, 0.0);
				HueSlider.Margin = new Thickness(154.0, 79.0, 0.0, 0.0);
				HueValue.Margin = new Thickness(0.0, 79.0, 24.0, 0.0);
				SaturationSlider.Margin = new Thickness(154.0, 32.0, 0.0, 0.0);
				SaturationValue.Margin = new Thickness(0.0, 36.0, 24.0, 0.0);
				ColorRSlider.Margin = new Thickness(154.0, 205.0, 0.0, 0.0);
				ColorGSlider.Margin = new Thickness(154.0, 249.0, 0.0, 0.0);
				ColorBSlider.Margin = new Thickness(154.0, 293.0, 0.0, 0.0);
				ASCRStatus.Visibility = Visibility.Collapsed;
				switch (DeviceStatus.Series)
				{
				// Same Ace row plan as in the Gaming theme; only the image card offsets and the
				// color card tops passed at the end differ.
				case ProductLine.Ace:
					GameVisualTitle.Content = "GameVisual";
					SaturationLabel.Margin = new Thickness(24.0, 74.0, 0.0, 0.0);
					SaturationSlider.Margin = new Thickness(154.0, 79.0, 0.0, 0.0);
					SaturationValue.Margin = new Thickness(0.0, 80.0, 24.0, 0.0);
					HueLabel.Visibility = Visibility.Visible;
					HueLabel.Margin = new Thickness(24.0, 382.0, 0.0, 0.0);
					HueSlider.Visibility = Visibility.Visible;
					HueValue.Visibility = Visibility.Visible;
					AceHueRLabel.Margin = new Thickness(24.0, 426.0, 0.0, 0.0);
					AceHueRSlider.Margin = new Thickness(154.0, 431.0, 0.0, 0.0);
					AceHueRValue.Margin = new Thickness(0.0, 432.0, 24.0, 0.0);
					AceHueGLabel.Margin = new Thickness(24.0, 470.0, 0.0, 0.0);
					AceHueGSlider.Margin = new Thickness(154.0, 475.0, 0.0, 0.0);
					AceHueGValue.Margin = new Thickness(0.0, 476.0, 24.0, 0.0);
					AceHueBLabel.Margin = new Thickness(24.0, 514.0, 0.0, 0.0);
					AceHueBSlider.Margin = new Thickness(154.0, 519.0, 0.0, 0.0);
					AceHueBValue.Margin = new Thickness(0.0, 520.0, 24.0, 0.0);
					AceHueCLabel.Margin = new Thickness(24.0, 558.0, 0.0, 0.0);
					AceHueCSlider.Margin = new Thickness(154.0, 563.0, 0.0, 0.0);
					AceHueCValue.Margin = new Thickness(0.0, 564.0, 24.0, 0.0);
					AceHueMLabel.Margin = new Thickness(24.0, 602.0, 0.0, 0.0);
					AceHueMSlider.Margin = new Thickness(154.0, 607.0, 0.0, 0.0);
					AceHueMValue.Margin = new Thickness(0.0, 608.0, 24.0, 0.0);
					AceHueYLabel.Margin = new Thickness(24.0, 646.0, 0.0, 0.0);
					AceHueYSlider.Margin = new Thickness(154.0, 651.0, 0.0, 0.0);
					AceHueYValue.Margin = new Thickness(0.0, 652.0, 24.0, 0.0);
					AceGammaLabel.Margin = new Thickness(24.0, 690.0, 0.0, 0.0);
					AceGammaCombo.Margin = new Thickness(140.0, 688.0, 0.0, 0.0);
					ColorTempLabel.Margin = new Thickness(24.0, 738.0, 0.0, 0.0);
					GamingColorTempCombo.Margin = new Thickness(140.0, 736.0, 0.0, 0.0);
					ColorTempCombo.Margin = new Thickness(140.0, 736.0, 0.0, 0.0);
					ColorRLabel.Margin = new Thickness(24.0, 782.0, 0.0, 0.0);
					ColorRSlider.Margin = new Thickness(154.0, 787.0, 0.0, 0.0);
					ColorRValue.Margin = new Thickness(0.0, 788.0, 24.0, 0.0);
					ColorGLabel.Margin = new Thickness(24.0, 826.0, 0.0, 0.0);
					ColorGSlider.Margin = new Thickness(154.0, 831.0, 0.0, 0.0);
					ColorGValue.Margin = new Thickness(0.0, 832.0, 24.0, 0.0);
					ColorBLabel.Margin = new Thickness(24.0, 870.0, 0.0, 0.0);
					ColorBSlider.Margin = new Thickness(154.0, 875.0, 0.0, 0.0);
					ColorBValue.Margin = new Thickness(0.0, 876.0, 24.0, 0.0);
					NonProArt_ColorInnerGrid.Height = 934;
					SetSixAxisSaturationVisible(show: true);
					SetSixAxisHueVisible(show: true);
					SetAceColorRichnessVisible(show: true);
					SetAceGammaComboVisible(show: true);
					SetExpandedAceSixAxisLayout();
					GameVisualTitle.Content = "GameVisual";
					ODLabel.Content = DeviceStatus.DeviceLanguageDictionary["OD_String"] as string;
					RotationLabel.Visibility = Visibility.Collapsed;
					RotationCombo.Visibility = Visibility.Collapsed;
					RotationLabel.Margin = new Thickness(24.0, 263.1, 0.0, 0.0);
					RotationCombo.Margin = new Thickness(140.0, 261.5, 0.0, 0.0);
					// Standard-theme offsets, smaller than the Gaming theme's 10.0 / 9.8 pairs.
					ApplyGamingImageCardLayout(2.0, 6.0, 1.8, 6.0, 1.8, 6.0);
					// Tops 205, 249 and 293 keep the 44 px step but start 3 px higher than in the
					// Gaming theme, matching this theme's ColorRSlider baseline.
					ApplyGamingColorCardLayout(!DeviceStatus.DeviceName.ToUpper().Contains("VG"), 205.0, 249.0, 293.0);
					break;
				case ProductLine.Portable:
					ODLabel.Content = "Trace Free";
					GameVisualTitle.Content = "Splendid";
					NonProArt_ImageInnerGrid.Height = 380.0;
					ContrastLabel.Margin = new Thickness(24.0, 74.3, 0.0, 0.0);
					// Sliders here sit 1.7 to 2 px below their labels instead of about 4.7 px as
					// in the Gaming theme. For example, the contrast label is at 74.3 and its
					// slider at 76.0.
					ContrastSlider.Margin = new Thickness(154.0, 76.0, 0.0, 0.0);
					ContrastValue.Margin = new Thickness(0.0, 80.0, 24.0, 0.0);
					ODLabel.Margin = new Thickness(24.0, 118.3, 0.0, 0.0);
					ODSlider.Margin = new Thickness(154.0, 119.0, 0.0, 0.0);
					ODValue.Margin = new Thickness(0.0, 124.0, 24.0, 0.0);
					BlueFilterLabel.Margin = new Thickness(24.0, 162.3, 0.0, 0.0);
					BlueFilterSlider.Margin = new Thickness(154.0, 164.0, 0.0, 0.0);
					BlueFilterValue.Margin = new Thickness(0.0, 168.0, 24.0, 0.0);
					ShadowBoostLabel.Margin = new Thickness(24.0, 214.2, 0.0, 0.0);
					ShadowBoostSlider.Margin = new Thickness(154.0, 219.2, 0.0, 0.0);
					ShadowBoostValue.Margin = new Thickness(0.0, 220.2, 24.0, 0.0);
					ShadowBoostDynamicLabel.Margin = new Thickness(24.0, 254.2, 0.0, 0.0);
					ShadowBoostDynamicCB.Margin = new Thickness(0.0, 255.2, 24.0, 0.0);
					RotationLabel.Visibility = Visibility.Visible;
					RotationCombo.Visibility = Visibility.Visible;
					RotationLabel.Margin = new Thickness(24.0, 303.1, 0.0, 0.0);
					RotationCombo.Margin = new Thickness(140.0, 301.5, 0.0, 0.0);
					ASCRLabel.Margin = new Thickness(24.0, 345.0, 0.0, 0.0);
					ASCRCB_STD.Margin = new Thickness(140.0, 346.0, 0.0, 0.0);
					// ASCRStatus gets a position right of the ASCR combo (left 192, 3 px below
					// it). It stays collapsed from the baseline above, since this case does not
					// set it visible.
					ASCRStatus.Margin = new Thickness(192.0, 348.0, 0.0, 0.0);
					FrameRateBoostLabel.Margin = new Thickness(24.0, 345.0, 0.0, 0.0);
					FrameRateBoostCB.Margin = new Thickness(0.0, 346.0, 24.0, 0.0);
					break;
				// Same MainStream plan as in the Gaming theme, with sliders 2 px and values 4 to 6
				// px below their labels.
				case ProductLine.NONE:
				case ProductLine.MainStream:
					ODLabel.Content = "Trace Free";
					GameVisualTitle.Content = "Splendid";
					ContrastLabel.Margin = new Thickness(24.0, 82.5, 0.0, 0.0);
					ContrastSlider.Margin = new Thickness(154.0, 84.5, 0.0, 0.0);
					ContrastValue.Margin = new Thickness(0.0, 88.5, 24.0, 0.0);
					ODLabel.Margin = new Thickness(24.0, 134.5, 0.0, 0.0);
					ODSlider.Margin = new Thickness(154.0, 136.3, 0.0, 0.0);
					ODValue.Margin = new Thickness(0.0, 140.5, 24.0, 0.0);
					BlueFilterLabel.Visibility = Visibility.Collapsed;
					BlueFilterSlider.Visibility = Visibility.Collapsed;
					BlueFilterValue.Visibility = Visibility.Collapsed;
					BlueFilterLabel.Margin = new Thickness(24.0, 186.7, 0.0, 0.0);
					BlueFilterSlider.Margin = new Thickness(154.0, 188.5, 0.0, 0.0);
					BlueFilterValue.Margin = new Thickness(0.0, 192.7, 24.0, 0.0);
					ShadowBoostLabel.Margin = new Thickness(24.0, 204.5, 0.0, 0.0);
					ShadowBoostSlider.Margin = new Thickness(154.0, 209.5, 0.0, 0.0);
					ShadowBoostValue.Margin = new Thickness(0.0, 210.5, 24.0, 0.0);
					ShadowBoostDynamicLabel.Margin = new Thickness(24.0, 244.5, 0.0, 0.0);
					ShadowBoostDynamicCB.Margin = new Thickness(0.0, 245.5, 24.0, 0.0);
					ASCRLabel.Margin = new Thickness(24.0, 301.5, 0.0, 0.0);
					ASCRCB_STD.Margin = new Thickness(140.0, 302.5, 0.0, 0.0);
					// The status marker sits 3.5 px below the ASCR label at left 192, to the right
					// of the ASCR combo at 140.
					ASCRStatus.Margin = new Thickness(192.0, 305.0, 0.0, 0.0);
					FrameRateBoostLabel.Margin = new Thickness(24.0, 301.5, 0.0, 0.0);
					FrameRateBoostCB.Margin = new Thickness(0.0, 302.5, 24.0, 0.0);
					RotationLabel.Visibility = Visibility.Collapsed;
					RotationCombo.Visibility = Visibility.Collapsed;
					RotationLabel.Margin = new Thickness(24.0, 263.1, 0.0, 0.0);
					RotationCombo.Margin = new Thickness(140.0, 261.5, 0.0, 0.0);
					// Hue is written last in this case, replacing the theme baseline of 74.3 / 79
					// / 79 with 81 / 84.5 / 88.5. Its slider and value tops are now the same as
					// the contrast row's.
					HueLabel.Margin = new Thickness(24.0, 81.0, 0.0, 0.0);
					HueSlider.Margin = new Thickness(154.0, 84.5, 0.0, 0.0);
					HueValue.Margin = new Thickness(0.0, 88.5, 24.0, 0.0);
					break;
				// ProArt in this theme uses the same label and shadow boost tops as in the Gaming
				// theme. Slider and value tops follow this theme's smaller offsets, such as 84.5
				// and 88.5 for contrast.
				case ProductLine.ProArt:
					ODLabel.Content = "Trace Free";
					GameVisualTitle.Content = "Preset";
					NonProArt_ImageInnerGrid.Height = 380.0;
					ContrastLabel.Margin = new Thickness(24.0, 82.5, 0.0, 0.0);
					ContrastSlider.Margin = new Thickness(154.0, 84.5, 0.0, 0.0);
					ContrastValue.Margin = new Thickness(0.0, 88.5, 24.0, 0.0);
					ODLabel.Margin = new Thickness(24.0, 134.5, 0.0, 0.0);
					ODSlider.Margin = new Thickness(154.0, 136.3, 0.0, 0.0);
					ODValue.Margin = new Thickness(0.0, 140.5, 24.0, 0.0);
					BlueFilterLabel.Margin = new Thickness(24.0, 186.7, 0.0, 0.0);
					BlueFilterSlider.Margin = new Thickness(154.0, 188.5, 0.0, 0.0);
					BlueFilterValue.Margin = new Thickness(0.0, 192.7, 24.0, 0.0);
					ShadowBoostLabel.Margin = new Thickness(24.0, 246.5, 0.0, 0.0);
					ShadowBoostSlider.Margin = new Thickness(154.0, 251.5, 0.0, 0.0);
					ShadowBoostValue.Margin = new Thickness(0.0, 252.5, 24.0, 0.0);
					ShadowBoostDynamicLabel.Margin = new Thickness(24.0, 286.5, 0.0, 0.0);
					ShadowBoostDynamicCB.Margin = new Thickness(0.0, 287.5, 24.0, 0.0);
					RotationLabel.Visibility = Visibility.Collapsed;
					RotationCombo.Visibility = Visibility.Collapsed;
					RotationLabel.Margin = new Thickness(24.0, 263.1, 0.0, 0.0);
					RotationCombo.Margin = new Thickness(140.0, 261.5, 0.0, 0.0);
					ASCRLabel.Margin = new Thickness(24.0, 341.5, 0.0, 0.0);
					ASCRCB_STD.Margin = new Thickness(140.0, 342.5, 0.0, 0.0);
					ASCRStatus.Margin = new Thickness(192.0, 345.0, 0.0, 0.0);
					FrameRateBoostLabel.Margin = new Thickness(24.0, 341.5, 0.0, 0.0);
					FrameRateBoostCB.Margin = new Thickness(0.0, 342.5, 24.0, 0.0);
					break;
				// For the Gaming series, only the title, OD text, rotation and the image card
				// offsets change, as in the Gaming theme.
				case ProductLine.Gaming:
					GameVisualTitle.Content = "GameVisual";
					ODLabel.Content = DeviceStatus.DeviceLanguageDictionary["OD_String"] as string;
					RotationLabel.Visibility = Visibility.Collapsed;
					RotationCombo.Visibility = Visibility.Collapsed;
					RotationLabel.Margin = new Thickness(24.0, 263.1, 0.0, 0.0);
					RotationCombo.Margin = new Thickness(140.0, 261.5, 0.0, 0.0);
					// Same Standard-theme offsets as the Ace case, so Ace and Gaming image cards
					// line up within this theme.
					ApplyGamingImageCardLayout(2.0, 6.0, 1.8, 6.0, 1.8, 6.0);
					if (DeviceStatus.Series == ProductLine.Ace)
					{
						ApplyGamingColorCardLayout(!DeviceStatus.DeviceName.ToUpper().Contains("VG"), 205.0, 249.0, 293.0);
					}
					break;
				}
			}
			else if (DeviceStatus.DeviceTheme == DisplayWidgetCenter.ThemeStyle.ProArt)
			{
				// The ProArt-theme baseline repeats the Standard theme's values exactly.
				BrightnessLabel.Margin = new Thickness(24.0, 30.0, 0.0, 0.0);
				BrightnessSlider.Margin = new Thickness(154.0, 31.6, 0.0, 0.0);
				BrightnessValue.Margin = new Thickness(0.0, 35.6, 24.0, 0.0);
				HueLabel.Margin = new Thickness(23.5, 74.3, 0.0, 0.0);
				HueSlider.Margin = new Thickness(154.0, 79.0, 0.0, 0.0);
				HueValue.Margin = new Thickness(0.0, 79.0, 24.0, 0.0);
				SaturationSlider.Margin = new Thickness(154.0, 32.0, 0.0, 0.0);
				SaturationValue.Margin = new Thickness(0.0, 36.0, 24.0, 0.0);
				ColorRSlider.Margin = new Thickness(154.0, 205.0, 0.0, 0.0);
				ColorGSlider.Margin = new Thickness(154.0, 249.0, 0.0, 0.0);
				ColorBSlider.Margin = new Thickness(154.0, 293.0, 0.0, 0.0);
				// Collapsed again for this theme; Portable, MainStream and ProArt below still give
				// it a position.
				ASCRStatus.Visibility = Visibility.Collapsed;
				switch (DeviceStatus.Series)
				{
				// Ace in this theme sets only rows, heights and helper visibility. Its title, OD
				// text, rotation and card layouts come from the shared block after the switch.
				case ProductLine.Ace:
					GameVisualTitle.Content = "GameVisual";
					SaturationLabel.Margin = new Thickness(24.0, 74.0, 0.0, 0.0);
					SaturationSlider.Margin = new Thickness(154.0, 79.0, 0.0, 0.0);
					SaturationValue.Margin = new Thickness(0.0, 80.0, 24.0, 0.0);
					HueLabel.Visibility = Visibility.Visible;
					HueLabel.Margin = new Thickness(24.0, 382.0, 0.0, 0.0);
					HueSlider.Visibility = Visibility.Visible;
					HueValue.Visibility = Visibility.Visible;
					AceHueRLabel.Margin = new Thickness(24.0, 426.0, 0.0, 0.0);
					AceHueRSlider.Margin = new Thickness(154.0, 431.0, 0.0, 0.0);
					AceHueRValue.Margin = new Thickness(0.0, 432.0, 24.0, 0.0);
					AceHueGLabel.Margin = new Thickness(24.0, 470.0, 0.0, 0.0);
					AceHueGSlider.Margin = new Thickness(154.0, 475.0, 0.0, 0.0);
					AceHueGValue.Margin = new Thickness(0.0, 476.0, 24.0, 0.0);
					AceHueBLabel.Margin = new Thickness(24.0, 514.0, 0.0, 0.0);
					AceHueBSlider.Margin = new Thickness(154.0, 519.0, 0.0, 0.0);
					AceHueBValue.Margin = new Thickness(0.0, 520.0, 24.0, 0.0);
					AceHueCLabel.Margin = new Thickness(24.0, 558.0, 0.0, 0.0);
					AceHueCSlider.Margin = new Thickness(154.0, 563.0, 0.0, 0.0);
					AceHueCValue.Margin = new Thickness(0.0, 564.0, 24.0, 0.0);
					AceHueMLabel.Margin = new Thickness(24.0, 602.0, 0.0, 0.0);
					AceHueMSlider.Margin = new Thickness(154.0, 607.0, 0.0, 0.0);
					AceHueMValue.Margin = new Thickness(0.0, 608.0, 24.0, 0.0);
					AceHueYLabel.Margin = new Thickness(24.0, 646.0, 0.0, 0.0);
					AceHueYSlider.Margin = new Thickness(154.0, 651.0, 0.0, 0.0);
					AceHueYValue.Margin = new Thickness(0.0, 652.0, 24.0, 0.0);
					AceGammaLabel.Margin = new Thickness(24.0, 690.0, 0.0, 0.0);
					AceGammaCombo.Margin = new Thickness(140.0, 688.0, 0.0, 0.0);
					ColorTempLabel.Margin = new Thickness(24.0, 738.0, 0.0, 0.0);
					GamingColorTempCombo.Margin = new Thickness(140.0, 736.0, 0.0, 0.0);
					ColorTempCombo.Margin = new Thickness(140.0, 736.0, 0.0, 0.0);
					ColorRLabel.Margin = new Thickness(24.0, 782.0, 0.0, 0.0);
					ColorRSlider.Margin = new Thickness(154.0, 787.0, 0.0, 0.0);
					ColorRValue.Margin = new Thickness(0.0, 788.0, 24.0, 0.0);
					ColorGLabel.Margin = new Thickness(24.0, 826.0, 0.0, 0.0);
					ColorGSlider.Margin = new Thickness(154.0, 831.0, 0.0, 0.0);
					ColorGValue.Margin = new Thickness(0.0, 832.0, 24.0, 0.0);
					ColorBLabel.Margin = new Thickness(24.0, 870.0, 0.0, 0.0);
					ColorBSlider.Margin = new Thickness(154.0, 875.0, 0.0, 0.0);
					ColorBValue.Margin = new Thickness(0.0, 876.0, 24.0, 0.0);
					NonProArt_ColorInnerGrid.Height = 934;
					SetSixAxisSaturationVisible(show: true);
					SetSixAxisHueVisible(show: true);
					SetAceColorRichnessVisible(show: true);
					SetAceGammaComboVisible(show: true);
					// SetExpandedAceSixAxisLayout runs before the shared block below, so the card
					// layout helpers there run after it.
					SetExpandedAceSixAxisLayout();
					break;
				// Portable in this theme matches the Standard-theme Portable layout row for row.
				case ProductLine.Portable:
					ODLabel.Content = "Trace Free";
					GameVisualTitle.Content = "Splendid";
					NonProArt_ImageInnerGrid.Height = 380.0;
					ContrastLabel.Margin = new Thickness(24.0, 74.3, 0.0, 0.0);
					ContrastSlider.Margin = new Thickness(154.0, 76.0, 0.0, 0.0);
					ContrastValue.Margin = new Thickness(0.0, 80.0, 24.0, 0.0);
					ODLabel.Margin = new Thickness(24.0, 118.3, 0.0, 0.0);
					ODSlider.Margin = new Thickness(154.0, 119.0, 0.0, 0.0);
					ODValue.Margin = new Thickness(0.0, 124.0, 24.0, 0.0);
					BlueFilterLabel.Margin = new Thickness(24.0, 162.3, 0.0, 0.0);
					BlueFilterSlider.Margin = new Thickness(154.0, 164.0, 0.0, 0.0);
					BlueFilterValue.Margin = new Thickness(0.0, 168.0, 24.0, 0.0);
					ShadowBoostLabel.Margin = new Thickness(24.0, 214.2, 0.0, 0.0);
					ShadowBoostSlider.Margin = new Thickness(154.0, 219.2, 0.0, 0.0);
					ShadowBoostValue.Margin = new Thickness(0.0, 220.2, 24.0, 0.0);
					ShadowBoostDynamicLabel.Margin = new Thickness(24.0, 254.2, 0.0, 0.0);
					ShadowBoostDynamicCB.Margin = new Thickness(0.0, 255.2, 24.0, 0.0);
					RotationLabel.Visibility = Visibility.Visible;
					RotationCombo.Visibility = Visibility.Visible;
					RotationLabel.Margin = new Thickness(24.0, 303.1, 0.0, 0.0);
					RotationCombo.Margin = new Thickness(140.0, 301.5, 0.0, 0.0);
					ASCRLabel.Margin = new Thickness(24.0, 345.0, 0.0, 0.0);
					ASCRCB_STD.Margin = new Thickness(140.0, 346.0, 0.0, 0.0);
					ASCRStatus.Margin = new Thickness(192.0, 348.0, 0.0, 0.0);
					FrameRateBoostLabel.Margin = new Thickness(24.0, 345.0, 0.0, 0.0);
					FrameRateBoostCB.Margin = new Thickness(0.0, 346.0, 24.0, 0.0);
					break;
				// NONE and MainStream match the Standard-theme values, including the late hue move
				// to 81.
				case ProductLine.NONE:
				case ProductLine.MainStream:
					ODLabel.Content = "Trace Free";
					GameVisualTitle.Content = "Splendid";
					ContrastLabel.Margin = new Thickness(24.0, 82.5, 0.0, 0.0);
					ContrastSlider.Margin = new Thickness(154.0, 84.5, 0.0, 0.0);
					ContrastValue.Margin = new Thickness(0.0, 88.5, 24.0, 0.0);
					ODLabel.Margin = new Thickness(24.0, 134.5, 0.0, 0.0);
					ODSlider.Margin = new Thickness(154.0, 136.3, 0.0, 0.0);
					ODValue.Margin = new Thickness(0.0, 140.5, 24.0, 0.0);
					BlueFilterLabel.Visibility = Visibility.Collapsed;
					BlueFilterSlider.Visibility = Visibility.Collapsed;
					BlueFilterValue.Visibility = Visibility.Collapsed;
					BlueFilterLabel.Margin = new Thickness(24.0, 186.7, 0.0, 0.0);
					BlueFilterSlider.Margin = new Thickness(154.0, 188.5, 0.0, 0.0);
					BlueFilterValue.Margin = new Thickness(0.0, 192.7, 24.0, 0.0);
					ShadowBoostLabel.Margin = new Thickness(24.0, 204.5, 0.0, 0.0);
					ShadowBoostSlider.Margin = new Thickness(154.0, 209.5, 0.0, 0.0);
					ShadowBoostValue.Margin = new Thickness(0.0, 210.5, 24.0, 0.0);
					ShadowBoostDynamicLabel.Margin = new Thickness(24.0, 244.5, 0.0, 0.0);
					ShadowBoostDynamicCB.Margin = new Thickness(0.0, 245.5, 24.0, 0.0);
					ASCRLabel.Margin = new Thickness(24.0, 301.5, 0.0, 0.0);
					ASCRCB_STD.Margin = new Thickness(140.0, 302.5, 0.0, 0.0);
					ASCRStatus.Margin = new Thickness(192.0, 305.0, 0.0, 0.0);
					FrameRateBoostLabel.Margin = new Thickness(24.0, 301.5, 0.0, 0.0);
					FrameRateBoostCB.Margin = new Thickness(0.0, 302.5, 24.0, 0.0);
					RotationLabel.Visibility = Visibility.Collapsed;
					RotationCombo.Visibility = Visibility.Collapsed;
					RotationLabel.Margin = new Thickness(24.0, 263.1, 0.0, 0.0);
					RotationCombo.Margin = new Thickness(140.0, 261.5, 0.0, 0.0);
					HueLabel.Margin = new Thickness(24.0, 81.0, 0.0, 0.0);
					HueSlider.Margin = new Thickness(154.0, 84.5, 0.0, 0.0);
					HueValue.Margin = new Thickness(0.0, 88.5, 24.0, 0.0);
					break;
				// ProArt matches the Standard-theme ProArt case. ProArtODLabel is not assigned
				// here, unlike in the Gaming theme.
				case ProductLine.ProArt:
					ODLabel.Content = "Trace Free";
					GameVisualTitle.Content = "Preset";
					NonProArt_ImageInnerGrid.Height = 380.0;
					ContrastLabel.Margin = new Thickness(24.0, 82.5, 0.0, 0.0);
					ContrastSlider.Margin = new Thickness(154.0, 84.5, 0.0, 0.0);
					ContrastValue.Margin = new Thickness(0.0, 88.5, 24.0, 0.0);
					ODLabel.Margin = new Thickness(24.0, 134.5, 0.0, 0.0);
					ODSlider.Margin = new Thickness(154.0, 136.3, 0.0, 0.0);
					ODValue.Margin = new Thickness(0.0, 140.5, 24.0, 0.0);
					BlueFilterLabel.Margin = new Thickness(24.0, 186.7, 0.0, 0.0);
					BlueFilterSlider.Margin = new Thickness(154.0, 188.5, 0.0, 0.0);
					BlueFilterValue.Margin = new Thickness(0.0, 192.7, 24.0, 0.0);
					ShadowBoostLabel.Margin = new Thickness(24.0, 246.5, 0.0, 0.0);
					ShadowBoostSlider.Margin = new Thickness(154.0, 251.5, 0.0, 0.0);
					ShadowBoostValue.Margin = new Thickness(0.0, 252.5, 24.0, 0.0);
					ShadowBoostDynamicLabel.Margin = new Thickness(24.0, 286.5, 0.0, 0.0);
					ShadowBoostDynamicCB.Margin = new Thickness(0.0, 287.5, 24.0, 0.0);
					RotationLabel.Visibility = Visibility.Collapsed;
					RotationCombo.Visibility = Visibility.Collapsed;
					RotationLabel.Margin = new Thickness(24.0, 263.1, 0.0, 0.0);
					RotationCombo.Margin = new Thickness(140.0, 261.5, 0.0, 0.0);
					ASCRLabel.Margin = new Thickness(24.0, 341.5, 0.0, 0.0);
					ASCRCB_STD.Margin = new Thickness(140.0, 342.5, 0.0, 0.0);
					ASCRStatus.Margin = new Thickness(192.0, 345.0, 0.0, 0.0);
					FrameRateBoostLabel.Margin = new Thickness(24.0, 341.5, 0.0, 0.0);
					FrameRateBoostCB.Margin = new Thickness(0.0, 342.5, 24.0, 0.0);
					break;
				// Nothing happens in this case; the Gaming series gets its title, OD text,
				// rotation and card layout from the block after the switch.
				case ProductLine.Gaming:
					break;
				}
				// Shared tail for Ace and Gaming in the ProArt theme. Because it runs after the
				// switch, its title and OD text overwrite anything set inside the cases.
				if (DeviceStatus.Series == ProductLine.Ace || DeviceStatus.Series == ProductLine.Gaming)
				{
					GameVisualTitle.Content = "GameVisual";
					ODLabel.Content = DeviceStatus.DeviceLanguageDictionary["OD_String"] as string;
					RotationLabel.Visibility = Visibility.Collapsed;
					RotationCombo.Visibility = Visibility.Collapsed;
					RotationLabel.Margin = new Thickness(24.0, 263.1, 0.0, 0.0);
					RotationCombo.Margin = new Thickness(140.0, 261.5, 0.0, 0.0);
					// Same Standard-theme card offsets (2.0, 6.0, 1.8, 6.0, 1.8, 6.0) used for
					// both Ace and Gaming.
					ApplyGamingImageCardLayout(2.0, 6.0, 1.8, 6.0, 1.8, 6.0);
					if (DeviceStatus.Series == ProductLine.Ace)
					{
						// Only Ace gets the color card layout here, with this theme's 205/249/293
						// tops. For Gaming, the color sliders keep the baseline tops written at
						// the start of the branch.
						ApplyGamingColorCardLayout(!DeviceStatus.DeviceName.ToUpper().Contains("VG"), 205.0, 249.0, 293.0);
					}
				}
			}
			// The border choice depends only on the series, not the theme. It runs for every
			// theme, including one with no branch above, so a ProArt-series device shows the
			// ProArt cards even under the Gaming theme.
			if (DeviceStatus.Series == ProductLine.ProArt)
			{
				ProArt_ImageBorder.Visibility = Visibility.Visible;
				ProArt_ColorBorder.Visibility = Visibility.Visible;
				NonProArt_ImageBorder.Visibility = Visibility.Collapsed;
				NonProArt_ColorBorder.Visibility = Visibility.Collapsed;
			}
			else
			{
				// Every other series, NONE included, uses the non-ProArt borders, whose inner grid
				// heights were set above.
				ProArt_ImageBorder.Visibility = Visibility.Collapsed;
				ProArt_ColorBorder.Visibility = Visibility.Collapsed;
				NonProArt_ImageBorder.Visibility = Visibility.Visible;
				NonProArt_ColorBorder.Visibility = Visibility.Visible;
			}
		}
    }
}
