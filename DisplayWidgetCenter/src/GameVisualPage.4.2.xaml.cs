/*
 * Lays out the colour-adjustment page in code by giving each label, slider, value text and combo
 * box a fixed margin, chosen from the shared DeviceStatus theme and product series. DeviceStatus
 * must already hold the theme, series and language dictionary when this runs, because nothing here
 * loads them. The theme picks one of two coordinate sets. A switch on the series then places the
 * rows that differ between product lines, shows or hides the rotation and blue-filter rows, and
 * sets the page title and overdrive label text. Last, the series alone decides which of two image
 * and colour border pairs is visible.
 */
using DisplayIpc;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using MdXaml;

namespace DisplayWidgetCenter
{
     public partial class GameVisualPage : BasePage
     {

          /// <summary>
          /// Returns nothing and only assigns margins, visibilities and label contents, so repeated
          /// calls give the same layout, except for rows that an earlier series hid. It works in
          /// three steps in a fixed order: theme-wide rows (brightness, saturation, hue, RGB
          /// sliders, ASCR status), then series-specific rows, then the ProArt border toggle. Each
          /// Thickness is (left, top, right, bottom). Labels and sliders are placed by left and
          /// top. The value texts use a zero left margin and a right margin of 24.
          /// </summary>
          private void SetSliderBarPosition()
          {
               // The Standard and ProArt themes share this coordinate set, in which each slider's
               // top sits about 2 below its label's top.
               if (DeviceStatus.DeviceTheme == ThemeStyle.Standard || DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
               {
                    // The top offsets are computed from 72: the label top is 72 - 1.6 = 70.4, the
                    // slider top is 72 and the value text top is 72 + 4 = 76.
                    BrightnessLabel.Margin = new Thickness(24, 72 - 1.6, 0, 0);
                    BrightnessSlider.Margin = new Thickness(154, 72, 0, 0);
                    BrightnessValue.Margin = new Thickness(0, 72 + 4, 24, 0);

                    // These hue margins are only the theme default. The MainStream/NONE case below
                    // overwrites them, so that case must keep running after this block.
                    HueLabel.Margin = new Thickness(23.5, 114.3, 0, 0);
                    HueSlider.Margin = new Thickness(154, 114 + 5, 0, 0);
                    HueValue.Margin = new Thickness(0, 114 + 5, 24, 0);

                    // Saturation gets the same top offsets as brightness (72 and 76), so both
                    // occupy the first row at the same position.
                    SaturationSlider.Margin = new Thickness(154, 72, 0, 0);
                    SaturationValue.Margin = new Thickness(0, 72 + 4, 24, 0);

                    // The RGB sliders are spaced 44 apart, with a further 5 added to each top:
                    // 245, 289 and 333.
                    ColorRSlider.Margin = new Thickness(154, 240 + 5, 0, 0);
                    ColorGSlider.Margin = new Thickness(154, 284 + 5, 0, 0);
                    ColorBSlider.Margin = new Thickness(154, 328 + 5, 0, 0);

                    // ASCR status is shown only under this theme. The other theme hides it and
                    // never assigns its margin.
                    ASCRStatus.Visibility = Visibility.Visible;


                    // A series that matches no case leaves the contrast, overdrive, blue filter,
                    // shadow boost, ASCR and rotation rows at whatever margins and visibilities
                    // they already had.
                    switch (DeviceStatus.Series)
                    {
                         // In the Portable layout, rows step by 44: contrast labels at 114.3,
                         // overdrive at 158.3 and blue filter at 202.3. This is the only series
                         // that shows the rotation row, so the ASCR row moves down to 345 below
                         // it.
                         case ProductLine.Portable:
                              ODLabel.Content = "Trace Free";
                              GameVisualTitle.Content = "Splendid";

                              ContrastLabel.Margin = new Thickness(24, 114.3, 0, 0);
                              ContrastSlider.Margin = new Thickness(154, 116, 0, 0);
                              ContrastValue.Margin = new Thickness(0, 120, 24, 0);

                              ODLabel.Margin = new Thickness(24, 158.3, 0, 0);
                              ODSlider.Margin = new Thickness(154, 159, 0, 0);
                              ODValue.Margin = new Thickness(0, 157 + 7, 24, 0);

                              BlueFilterLabel.Margin = new Thickness(24, 202.3, 0, 0);
                              BlueFilterSlider.Margin = new Thickness(154, 204, 0, 0);
                              BlueFilterValue.Margin = new Thickness(0, 208, 24, 0);

                              ShadowBoostLabel.Margin = new Thickness(24, 254.2, 0, 0);
                              ShadowBoostCombo.Margin = new Thickness(140, 253.5, 0, 0);

                              // Portable is the only case in this method that makes the rotation
                              // label and combo visible. Every other case hides them.
                              RotationLabel.Visibility = Visibility.Visible;
                              RotationCombo.Visibility = Visibility.Visible;

                              RotationLabel.Margin = new Thickness(24, 303.1, 0, 0);
                              RotationCombo.Margin = new Thickness(140, 301.5, 0, 0);

                              ASCRLabel.Margin = new Thickness(24, 345, 0, 0);
                              ASCRCB_STD.Margin = new Thickness(140, 346, 0, 0);
                              ASCRStatus.Margin = new Thickness(192, 348, 0, 0);
                              break;
                         // MainStream and an unset series share one layout. It hides the
                         // blue-filter row and moves shadow boost up to 244.5, then ASCR to 301.5.
                         case ProductLine.MainStream:
                         case ProductLine.NONE:
                              ODLabel.Content = "Trace Free";
                              GameVisualTitle.Content = "Splendid";

                              ContrastLabel.Margin = new Thickness(24, 122.5, 0, 0);
                              ContrastSlider.Margin = new Thickness(154, 124.5, 0, 0);
                              ContrastValue.Margin = new Thickness(0, 128.5, 24, 0);

                              ODLabel.Margin = new Thickness(24, 174.5, 0, 0);
                              ODSlider.Margin = new Thickness(154, 176.3, 0, 0);
                              ODValue.Margin = new Thickness(0, 180.5, 24, 0);

                              // Hidden rather than Collapsed is used here, and no branch of this
                              // method sets these three back to Visible. Once this case runs, the
                              // blue-filter row stays hidden unless other code shows it.
                              BlueFilterLabel.Visibility = Visibility.Hidden;
                              BlueFilterSlider.Visibility = Visibility.Hidden;
                              BlueFilterValue.Visibility = Visibility.Hidden;

                              // Margins are still assigned to the hidden row so it is already in
                              // place if something makes it visible.
                              BlueFilterLabel.Margin = new Thickness(24, 226.7, 0, 0);
                              BlueFilterSlider.Margin = new Thickness(154, 228.5, 0, 0);
                              BlueFilterValue.Margin = new Thickness(0, 232.7, 24, 0);

                              ShadowBoostLabel.Margin = new Thickness(24, 244.5, 0, 0);
                              ShadowBoostCombo.Margin = new Thickness(140, 243.8, 0, 0);

                              ASCRLabel.Margin = new Thickness(24, 301.5, 0, 0);
                              ASCRCB_STD.Margin = new Thickness(140, 302.5, 0, 0);
                              ASCRStatus.Margin = new Thickness(192, 305, 0, 0);

                              // The rotation controls are hidden but given the same margins as in
                              // the Portable case, so only visibility differs between series.
                              RotationLabel.Visibility = Visibility.Hidden;
                              RotationCombo.Visibility = Visibility.Hidden;

                              RotationLabel.Margin = new Thickness(24, 303.1, 0, 0);
                              RotationCombo.Margin = new Thickness(140, 301.5, 0, 0);

                              // This overrides the theme-wide hue margins set earlier. Hue now
                              // gets the same slider and value tops as contrast (124.5 and 128.5),
                              // so the two share one row in this layout.
                              HueLabel.Margin = new Thickness(24, 121, 0, 0);
                              HueSlider.Margin = new Thickness(154, 124.5, 0, 0);
                              HueValue.Margin = new Thickness(0, 128.5, 24, 0);

                              break;
                         // ProArt titles the page "Preset". Its rows step by about 52 (contrast
                         // 122.5, overdrive 174.5, blue filter 226.7), with shadow boost at 286.5
                         // and ASCR at 341.5.
                         case ProductLine.ProArt:
                              ODLabel.Content = "Trace Free";
                              GameVisualTitle.Content = "Preset";

                              ContrastLabel.Margin = new Thickness(24, 122.5, 0, 0);
                              ContrastSlider.Margin = new Thickness(154, 124.5, 0, 0);
                              ContrastValue.Margin = new Thickness(0, 128.5, 24, 0);

                              ODLabel.Margin = new Thickness(24, 174.5, 0, 0);
                              ODSlider.Margin = new Thickness(154, 176.3, 0, 0);
                              ODValue.Margin = new Thickness(0, 180.5, 24, 0);

                              BlueFilterLabel.Margin = new Thickness(24, 226.7, 0, 0);
                              BlueFilterSlider.Margin = new Thickness(154, 228.5, 0, 0);
                              BlueFilterValue.Margin = new Thickness(0, 232.7, 24, 0);

                              ShadowBoostLabel.Margin = new Thickness(24, 286.5, 0, 0);
                              ShadowBoostCombo.Margin = new Thickness(140, 285.8, 0, 0);

                              ASCRLabel.Margin = new Thickness(24, 341.5, 0, 0);
                              ASCRCB_STD.Margin = new Thickness(140, 342.5, 0, 0);
                              ASCRStatus.Margin = new Thickness(192, 345, 0, 0);

                              RotationLabel.Visibility = Visibility.Hidden;
                              RotationCombo.Visibility = Visibility.Hidden;

                              RotationLabel.Margin = new Thickness(24, 303.1, 0, 0);
                              RotationCombo.Margin = new Thickness(140, 301.5, 0, 0);
                              break;
                         // Gaming uses the same coordinates as ProArt but titles the page
                         // "GameVisual" and takes the overdrive label text from the language
                         // dictionary.
                         case ProductLine.Gaming:

                              GameVisualTitle.Content = "GameVisual";
                              // The "as string" cast gives null, and so an empty label, when the
                              // "OD_String" entry holds something other than a string.
                              ODLabel.Content = DeviceStatus.DeviceLanguageDictionary["OD_String"] as string;

                              ContrastLabel.Margin = new Thickness(24, 122.5, 0, 0);
                              ContrastSlider.Margin = new Thickness(154, 124.5, 0, 0);
                              ContrastValue.Margin = new Thickness(0, 128.5, 24, 0);

                              ODLabel.Margin = new Thickness(24, 174.5, 0, 0);
                              ODSlider.Margin = new Thickness(154, 176.3, 0, 0);
                              ODValue.Margin = new Thickness(0, 180.5, 24, 0);

                              BlueFilterLabel.Margin = new Thickness(24, 226.7, 0, 0);
                              BlueFilterSlider.Margin = new Thickness(154, 228.5, 0, 0);
                              BlueFilterValue.Margin = new Thickness(0, 232.7, 24, 0);

                              ShadowBoostLabel.Margin = new Thickness(24, 286.5, 0, 0);
                              ShadowBoostCombo.Margin = new Thickness(140, 285.8, 0, 0);

                              ASCRLabel.Margin = new Thickness(24, 341.5, 0, 0);
                              ASCRCB_STD.Margin = new Thickness(140, 342.5, 0, 0);
                              ASCRStatus.Margin = new Thickness(192, 345, 0, 0);

                              RotationLabel.Visibility = Visibility.Hidden;
                              RotationCombo.Visibility = Visibility.Hidden;

                              RotationLabel.Margin = new Thickness(24, 303.1, 0, 0);
                              RotationCombo.Margin = new Thickness(140, 301.5, 0, 0);
                              break;
                    }
               }
               else if (DeviceStatus.DeviceTheme == default(ThemeStyle))
               {
                    // In this theme, sliders sit lower relative to their labels. Here the label
                    // top is 70.4, the slider top is 75 and the value top is 76.
                    BrightnessLabel.Margin = new Thickness(24, 72 - 1.6, 0, 0);
                    BrightnessSlider.Margin = new Thickness(154, 75, 0, 0);
                    BrightnessValue.Margin = new Thickness(0, 72 + 4, 24, 0);

                    SaturationSlider.Margin = new Thickness(154, 75, 0, 0);
                    SaturationValue.Margin = new Thickness(0, 72 + 4, 24, 0);

                    // Hue keeps these margins for every series in this theme, because no case
                    // below overrides them.
                    HueLabel.Margin = new Thickness(24, 125.5, 0, 0);
                    HueSlider.Margin = new Thickness(154, 132, 0, 0);
                    HueValue.Margin = new Thickness(0, 131.5, 24, 0);

                    // The RGB slider tops are 248, 292 and 336, each 3 lower than the 245, 289 and
                    // 333 used by the other theme.
                    ColorRSlider.Margin = new Thickness(154, 248, 0, 0);
                    ColorGSlider.Margin = new Thickness(154, 292, 0, 0);
                    ColorBSlider.Margin = new Thickness(154, 336, 0, 0);

                    // The ASCR status is hidden in this theme, which is why none of the cases
                    // below assign it a margin.
                    ASCRStatus.Visibility = Visibility.Hidden;

                    switch (DeviceStatus.Series)
                    {
                         // The Portable layout keeps the 44 row pitch of the other theme but drops
                         // each slider lower: contrast 119 against a label at 114.3, and overdrive
                         // 162 against 158.3.
                         case ProductLine.Portable:
                              ODLabel.Content = "Trace Free";
                              GameVisualTitle.Content = "Splendid";

                              ContrastLabel.Margin = new Thickness(24, 114.3, 0, 0);
                              ContrastSlider.Margin = new Thickness(154, 119, 0, 0);
                              ContrastValue.Margin = new Thickness(0, 120, 24, 0);

                              ODLabel.Margin = new Thickness(24, 158.3, 0, 0);
                              ODSlider.Margin = new Thickness(154, 162, 0, 0);
                              ODValue.Margin = new Thickness(0, 164, 24, 0);

                              BlueFilterLabel.Margin = new Thickness(24, 202.3, 0, 0);
                              BlueFilterSlider.Margin = new Thickness(154, 207, 0, 0);
                              BlueFilterValue.Margin = new Thickness(0, 208, 24, 0);

                              ShadowBoostLabel.Margin = new Thickness(24, 254.2, 0, 0);
                              ShadowBoostCombo.Margin = new Thickness(140, 253.5, 0, 0);

                              RotationLabel.Visibility = Visibility.Visible;
                              RotationCombo.Visibility = Visibility.Visible;

                              RotationLabel.Margin = new Thickness(24, 303.1, 0, 0);
                              RotationCombo.Margin = new Thickness(140, 301.5, 0, 0);

                              ASCRLabel.Margin = new Thickness(24, 345, 0, 0);
                              ASCRCB_STD.Margin = new Thickness(140, 346, 0, 0);
                              break;
                         // This case matches the other theme's MainStream/NONE case apart from its
                         // coordinates. It again hides the blue-filter row, with contrast at 125.5
                         // and overdrive at 177.5.
                         case ProductLine.MainStream:
                         case ProductLine.NONE:
                              ODLabel.Content = "Trace Free";
                              GameVisualTitle.Content = "Splendid";

                              ContrastLabel.Margin = new Thickness(24, 125.5, 0, 0);
                              ContrastSlider.Margin = new Thickness(154, 132.5, 0, 0);
                              ContrastValue.Margin = new Thickness(0, 131.5, 24, 0);

                              ODLabel.Margin = new Thickness(24, 177.5, 0, 0);
                              ODSlider.Margin = new Thickness(154, 184.3, 0, 0);
                              ODValue.Margin = new Thickness(0, 183.5, 24, 0);

                              // As in the other theme, nothing in this method shows these again,
                              // so they remain hidden afterwards.
                              BlueFilterLabel.Visibility = Visibility.Hidden;
                              BlueFilterSlider.Visibility = Visibility.Hidden;
                              BlueFilterValue.Visibility = Visibility.Hidden;

                              BlueFilterLabel.Margin = new Thickness(24, 226.7, 0, 0);
                              BlueFilterSlider.Margin = new Thickness(154, 236.5, 0, 0);
                              BlueFilterValue.Margin = new Thickness(0, 235.7, 24, 0);

                              ShadowBoostLabel.Margin = new Thickness(24, 246.5, 0, 0);
                              ShadowBoostCombo.Margin = new Thickness(140, 245.8, 0, 0);

                              ASCRLabel.Margin = new Thickness(24, 301.5, 0, 0);
                              ASCRCB_STD.Margin = new Thickness(140, 302.5, 0, 0);

                              RotationLabel.Visibility = Visibility.Hidden;
                              RotationCombo.Visibility = Visibility.Hidden;

                              RotationLabel.Margin = new Thickness(24, 303.1, 0, 0);
                              RotationCombo.Margin = new Thickness(140, 301.5, 0, 0);
                              break;
                         // This is the only place in the method that writes ProArtODLabel. Under
                         // the Standard/ProArt theme, that label keeps whatever content it already
                         // had.
                         case ProductLine.ProArt:
                              ProArtODLabel.Content = "Trace Free";
                              ODLabel.Content = "Trace Free";
                              GameVisualTitle.Content = "Preset";

                              // The contrast label stays at 122.5 while its slider and value move
                              // to 132.5 and 131.5, so label and slider are about 10 apart in this
                              // series.
                              ContrastLabel.Margin = new Thickness(24, 122.5, 0, 0);
                              ContrastSlider.Margin = new Thickness(154, 132.5, 0, 0);
                              ContrastValue.Margin = new Thickness(0, 131.5, 24, 0);

                              ODLabel.Margin = new Thickness(24, 174.5, 0, 0);
                              ODSlider.Margin = new Thickness(154, 184.3, 0, 0);
                              ODValue.Margin = new Thickness(0, 183.5, 24, 0);

                              BlueFilterLabel.Margin = new Thickness(24, 226.7, 0, 0);
                              BlueFilterSlider.Margin = new Thickness(154, 236.5, 0, 0);
                              BlueFilterValue.Margin = new Thickness(0, 235.7, 24, 0);

                              ShadowBoostLabel.Margin = new Thickness(24, 286.5, 0, 0);
                              ShadowBoostCombo.Margin = new Thickness(140, 285.8, 0, 0);

                              RotationLabel.Visibility = Visibility.Hidden;
                              RotationCombo.Visibility = Visibility.Hidden;

                              RotationLabel.Margin = new Thickness(24, 303.1, 0, 0);
                              RotationCombo.Margin = new Thickness(140, 301.5, 0, 0);

                              ASCRLabel.Margin = new Thickness(24, 341.5, 0, 0);
                              ASCRCB_STD.Margin = new Thickness(140, 342.5, 0, 0);
                              break;
                         // Gaming differs from ProArt here only in the page title and the
                         // dictionary-based overdrive text. All margins are the same.
                         case ProductLine.Gaming:
                              GameVisualTitle.Content = "GameVisual";
                              ODLabel.Content = DeviceStatus.DeviceLanguageDictionary["OD_String"] as string;

                              ContrastLabel.Margin = new Thickness(24, 122.5, 0, 0);
                              ContrastSlider.Margin = new Thickness(154, 132.5, 0, 0);
                              ContrastValue.Margin = new Thickness(0, 131.5, 24, 0);

                              ODLabel.Margin = new Thickness(24, 174.5, 0, 0);
                              ODSlider.Margin = new Thickness(154, 184.3, 0, 0);
                              ODValue.Margin = new Thickness(0, 183.5, 24, 0);

                              BlueFilterLabel.Margin = new Thickness(24, 226.7, 0, 0);
                              BlueFilterSlider.Margin = new Thickness(154, 236.5, 0, 0);
                              BlueFilterValue.Margin = new Thickness(0, 235.7, 24, 0);

                              ShadowBoostLabel.Margin = new Thickness(24, 286.5, 0, 0);
                              ShadowBoostCombo.Margin = new Thickness(140, 285.8, 0, 0);

                              RotationLabel.Visibility = Visibility.Hidden;
                              RotationCombo.Visibility = Visibility.Hidden;

                              RotationLabel.Margin = new Thickness(24, 303.1, 0, 0);
                              RotationCombo.Margin = new Thickness(140, 301.5, 0, 0);

                              ASCRLabel.Margin = new Thickness(24, 341.5, 0, 0);
                              ASCRCB_STD.Margin = new Thickness(140, 342.5, 0, 0);
                              break;
                    }
               }

               // This step depends only on the series and runs whatever the theme is. Exactly one
               // pair of borders, the ProArt pair or the other pair, ends up visible, and the
               // other pair is hidden.
               if (DeviceStatus.Series == ProductLine.ProArt)
               {
                    ProArt_ImageBorder.Visibility = Visibility.Visible;
                    ProArt_ColorBorder.Visibility = Visibility.Visible;
                    NonProArt_ImageBorder.Visibility = Visibility.Hidden;
                    NonProArt_ColorBorder.Visibility = Visibility.Hidden;
               }
               else
               {
                    // Every series other than ProArt, including an unset one, shows the non-ProArt
                    // image and colour borders.
                    ProArt_ImageBorder.Visibility = Visibility.Hidden;
                    ProArt_ColorBorder.Visibility = Visibility.Hidden;
                    NonProArt_ImageBorder.Visibility = Visibility.Visible;
                    NonProArt_ColorBorder.Visibility = Visibility.Visible;
               }
          }
     }



}
