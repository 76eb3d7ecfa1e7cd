/*
 * Exchanges the values shown on the page with a stored set of settings, and sends a factory reset
 * to the monitor. Compare_Down reads each control, writes the stored value into it, then stores
 * the value it read. DeviceStatus.Series, the HDR and power-saving flags and, on TUF_Xtreme, the
 * device name decide which controls take part. Sliders travel as doubles and check boxes as bools.
 * Most combo positions pass through if-else ladders and switch statements that accept only listed
 * positions, while the Ace combos use plain casts. Reset_Click sends the reset through vcpAPI and
 * waits. On the IsBriveriaVCP path it then greys the page through SetLoadingStyle and the mode
 * buttons and hands the reload to Mode_Reset on a pool thread. Both methods work on
 * CurrentSettings, PreviousSettings, DisplayVariables and the AI flags that the rest of the class
 * also uses.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Input;
using System.Net.Http;
using System.ServiceModel;
using System.Windows.Markup;
using Microsoft.Win32;
using System.Windows.Threading;
using System.Linq;
using System.Windows.Ink;

namespace DisplayWidgetCenter
{
    public partial class GameVisualPage : BasePage
    {
        /// <summary>
        /// Swaps every value shown on the page with a stored snapshot. The fields swapped depend on
        /// the product line and mode. isNewCompare picks the snapshot: PreviousSettings when set,
        /// otherwise CurrentSettings. Each swap stores the shown value in the snapshot, so a second
        /// press with the same flag puts both sides back.
        /// </summary>
        private void Compare_Down(object sender, MouseButtonEventArgs e)
        {
            // Holds one slider's shown value between the read and the write. It is reused for
            // every slider exchange in turn.
            double tempSlider;
            // Holds a check box's shown state during the ASCR and frame rate boost exchanges.
            bool tempBool;
            // The ProArt ladders for input range, rotation, colour temperature and backlight have
            // no final else. Without this starting value, C# definite assignment would reject the
            // first store that reads tempInt.
            uint tempInt = 0;
            // Runs only when the left button's state matches this event's state, so a press of
            // another button does nothing.
            if (e.LeftButton == e.ButtonState)
            {
                // Snapshot is PreviousSettings. Every field below follows the same three steps:
                // keep the shown value, load the stored one into the control, then store the kept
                // value.
                if (isNewCompare)
                {
                    // ProArt uses its own set of controls, and this branch never touches the
                    // gaming sliders.
                    if (DeviceStatus.Series == ProductLine.ProArt)
                    {
                        // The shown value must be read before the control is overwritten.
                        // Reversing the first two steps would copy the stored value to both sides.
                        tempSlider = ProArtSharpnessSlider.Value;
                        // WPF coerces Slider.Value into the slider's Minimum–Maximum range. A
                        // stored value outside that range shows as the nearest bound, and that
                        // bound is what the next exchange stores back.
                        ProArtSharpnessSlider.Value = PreviousSettings.Sharpness;
                        // The snapshot now holds what was on screen, so the two sides have traded
                        // places for this field.
                        PreviousSettings.Sharpness = tempSlider;

                        // On ProArt, overdrive and blue filter use their own sliders, but they
                        // store into the same OD and BlueFilter fields that the gaming sliders use
                        // further down.
                        tempSlider = ProArtODSlider.Value;
                        ProArtODSlider.Value = PreviousSettings.OD;
                        PreviousSettings.OD = tempSlider;

                        tempSlider = ProArtBlueFilterSlider.Value;
                        ProArtBlueFilterSlider.Value = PreviousSettings.BlueFilter;
                        PreviousSettings.BlueFilter = tempSlider;

                        // Reads the shown combo position as a number before the stored number
                        // moves the combo.
                        if (ProArtInputRangeCombo.SelectedIndex == 0)
                            tempInt = 0;
                        else if (ProArtInputRangeCombo.SelectedIndex == 1)
                            tempInt = 1;
                        else if (ProArtInputRangeCombo.SelectedIndex == 2)
                            tempInt = 2;
                        else if (ProArtInputRangeCombo.SelectedIndex == 3)
                            tempInt = 3;
                        else if (ProArtInputRangeCombo.SelectedIndex == 4)
                            tempInt = 4;
                        // A stored number outside 0–4 leaves the combo where it is. The snapshot
                        // still takes the shown position on the next step.
                        switch (PreviousSettings.InputRange) {
                            // The case labels are int constants compared with the stored number,
                            // and each accepted number selects the item with the same index.
                            case 0: ProArtInputRangeCombo.SelectedIndex = 0; break;
                            case 1: ProArtInputRangeCombo.SelectedIndex = 1; break;
                            case 2: ProArtInputRangeCombo.SelectedIndex = 2; break;
                            case 3: ProArtInputRangeCombo.SelectedIndex = 3; break;
                            case 4: ProArtInputRangeCombo.SelectedIndex = 4; break;
                        }
                        // Example: a shown position of 2 and a stored 4 give tempInt 2. The combo
                        // moves to 4, and InputRange becomes 2.
                        PreviousSettings.InputRange = tempInt;


                        // Rotation repeats the input-range steps with the same five positions, 0
                        // to 4.
                        if (ProArtRotationCombo.SelectedIndex == 0)
                            tempInt = 0;
                        else if (ProArtRotationCombo.SelectedIndex == 1)
                            tempInt = 1;
                        else if (ProArtRotationCombo.SelectedIndex == 2)
                            tempInt = 2;
                        else if (ProArtRotationCombo.SelectedIndex == 3)
                            tempInt = 3;
                        else if (ProArtRotationCombo.SelectedIndex == 4)
                            tempInt = 4;
                        switch (PreviousSettings.Orient) {
                            case 0: ProArtRotationCombo.SelectedIndex = 0; break;
                            case 1: ProArtRotationCombo.SelectedIndex = 1; break;
                            case 2: ProArtRotationCombo.SelectedIndex = 2; break;
                            case 3: ProArtRotationCombo.SelectedIndex = 3; break;
                            case 4: ProArtRotationCombo.SelectedIndex = 4; break;
                        }
                        PreviousSettings.Orient = tempInt;


                        // Brightness, contrast, saturation and hue use the same fields as the
                        // gaming sliders, so one snapshot serves either control set.
                        tempSlider = ProArtBrightnessSlider.Value;
                        ProArtBrightnessSlider.Value = PreviousSettings.Brightness;
                        PreviousSettings.Brightness = tempSlider;

                        tempSlider = ProArtContrastSlider.Value;
                        ProArtContrastSlider.Value = PreviousSettings.Contrast;
                        PreviousSettings.Contrast = tempSlider;

                        tempSlider = ProArtSaturationSlider.Value;
                        ProArtSaturationSlider.Value = PreviousSettings.Saturation;
                        PreviousSettings.Saturation = tempSlider;

                        tempSlider = ProArtHueSlider.Value;
                        ProArtHueSlider.Value = PreviousSettings.Hue;
                        PreviousSettings.Hue = tempSlider;

                        // Colour temperature has seven positions, 0–6, on ProArt.
                        if (ProArtColorTempCombo.SelectedIndex == 0)
                            tempInt = 0;
                        else if (ProArtColorTempCombo.SelectedIndex == 1)
                            tempInt = 1;
                        else if (ProArtColorTempCombo.SelectedIndex == 2)
                            tempInt = 2;
                        else if (ProArtColorTempCombo.SelectedIndex == 3)
                            tempInt = 3;
                        else if (ProArtColorTempCombo.SelectedIndex == 4)
                            tempInt = 4;
                        else if (ProArtColorTempCombo.SelectedIndex == 5)
                            tempInt = 5;
                        else if (ProArtColorTempCombo.SelectedIndex == 6)
                            tempInt = 6;
                        // A stored colour temperature of 7 or more leaves this seven-item combo
                        // where it is, while the snapshot still takes the shown position.
                        switch (PreviousSettings.ColorTemp) {
                            case 0: ProArtColorTempCombo.SelectedIndex = 0; break;
                            case 1: ProArtColorTempCombo.SelectedIndex = 1; break;
                            case 2: ProArtColorTempCombo.SelectedIndex = 2; break;
                            case 3: ProArtColorTempCombo.SelectedIndex = 3; break;
                            case 4: ProArtColorTempCombo.SelectedIndex = 4; break;
                            case 5: ProArtColorTempCombo.SelectedIndex = 5; break;
                            case 6: ProArtColorTempCombo.SelectedIndex = 6; break;
                        }
                        PreviousSettings.ColorTemp = tempInt;


                        // No selection (index -1) or any index above 4 is stored as 0 for gamma.
                        if (ProArtGammaCombo.SelectedIndex == 0)
                            tempInt = 0;
                        else if (ProArtGammaCombo.SelectedIndex == 1)
                            tempInt = 1;
                        else if (ProArtGammaCombo.SelectedIndex == 2)
                            tempInt = 2;
                        else if (ProArtGammaCombo.SelectedIndex == 3)
                            tempInt = 3;
                        else if (ProArtGammaCombo.SelectedIndex == 4)
                            tempInt = 4;
                        else
                            tempInt = 0;
                        switch (PreviousSettings.Gamma) {
                            case 0: ProArtGammaCombo.SelectedIndex = 0; break;
                            case 1: ProArtGammaCombo.SelectedIndex = 1; break;
                            case 2: ProArtGammaCombo.SelectedIndex = 2; break;
                            case 3: ProArtGammaCombo.SelectedIndex = 3; break;
                            case 4: ProArtGammaCombo.SelectedIndex = 4; break;
                        }
                        PreviousSettings.Gamma = tempInt;


                        // ProArt exchanges the three gains whatever the colour temperature
                        // position. On the gaming path below, the gains move only with the combo's
                        // last position.
                        tempSlider = ProArtColorRSlider.Value;
                        ProArtColorRSlider.Value = PreviousSettings.RedGain;
                        PreviousSettings.RedGain = tempSlider;

                        tempSlider = ProArtColorGSlider.Value;
                        ProArtColorGSlider.Value = PreviousSettings.GreenGain;
                        PreviousSettings.GreenGain = tempSlider;

                        tempSlider = ProArtColorBSlider.Value;
                        ProArtColorBSlider.Value = PreviousSettings.BlueGain;
                        PreviousSettings.BlueGain = tempSlider;

                        // Only the ProArt branches exchange the RGB offsets and the signal slider.
                        // No other branch here touches RedOffset, GreenOffset, BlueOffset or
                        // Signal.
                        tempSlider = ProArtOffsetRSlider.Value;
                        ProArtOffsetRSlider.Value = PreviousSettings.RedOffset;
                        PreviousSettings.RedOffset = tempSlider;

                        tempSlider = ProArtOffsetGSlider.Value;
                        ProArtOffsetGSlider.Value = PreviousSettings.GreenOffset;
                        PreviousSettings.GreenOffset = tempSlider;

                        tempSlider = ProArtOffsetBSlider.Value;
                        ProArtOffsetBSlider.Value = PreviousSettings.BlueOffset;
                        PreviousSettings.BlueOffset = tempSlider;

                        tempSlider = ProArtSignalSlider.Value;
                        ProArtSignalSlider.Value = PreviousSettings.Signal;
                        PreviousSettings.Signal = tempSlider;

                        // Backlight has two positions, 0 and 1.
                        if (ProArtBacklightCombo.SelectedIndex == 0)
                            tempInt = 0;
                        else if (ProArtBacklightCombo.SelectedIndex == 1)
                            tempInt = 1;
                        // A stored backlight of 2 or more matches no case, so the combo keeps its
                        // place.
                        switch (PreviousSettings.Backlight) {
                            case 0: ProArtBacklightCombo.SelectedIndex = 0; break;
                            case 1: ProArtBacklightCombo.SelectedIndex = 1; break;
                        }
                        // Backlight is the last ProArt field. Control then reaches the Ace check,
                        // which does nothing for ProArt.
                        PreviousSettings.Backlight = tempInt;
                    }
                    else if (DisplayVariables.IsEnableHDR || DisplayVariables.IsPowerSavingMode)
                    {
                        // With HDR or power saving on, only brightness is exchanged. Every other
                        // field in PreviousSettings keeps its stored value.
                        tempSlider = BrightnessSlider.Value;
                        // Only BrightnessSlider takes part here. Contrast, colour temperature and
                        // the other gaming controls keep both their shown and stored values; a
                        // press with HDR and power saving both off exchanges them.
                        BrightnessSlider.Value = PreviousSettings.Brightness;
                        PreviousSettings.Brightness = tempSlider;
                    }
                    else
                    {
                        // Gaming lines outside HDR and power saving exchange the full picture set.
                        tempSlider = BrightnessSlider.Value;
                        BrightnessSlider.Value = PreviousSettings.Brightness;
                        PreviousSettings.Brightness = tempSlider;

                        tempSlider = ContrastSlider.Value;
                        ContrastSlider.Value = PreviousSettings.Contrast;
                        PreviousSettings.Contrast = tempSlider;

                        tempSlider = SaturationSlider.Value;
                        SaturationSlider.Value = PreviousSettings.Saturation;
                        PreviousSettings.Saturation = tempSlider;

                        tempSlider = HueSlider.Value;
                        HueSlider.Value = PreviousSettings.Hue;
                        PreviousSettings.Hue = tempSlider;

                        tempSlider = ODSlider.Value;
                        ODSlider.Value = PreviousSettings.OD;
                        PreviousSettings.OD = tempSlider;

                        // BlueFilterSlider stores into the same BlueFilter field as
                        // ProArtBlueFilterSlider, because both branches write the same snapshot.
                        tempSlider = BlueFilterSlider.Value;
                        BlueFilterSlider.Value = PreviousSettings.BlueFilter;
                        PreviousSettings.BlueFilter = tempSlider;

                        // On TUF_Xtreme, VividPixelSlider shares the Sharpness field that ProArt
                        // uses for its sharpness slider.
                        if (DeviceStatus.Series == ProductLine.TUF_Xtreme)
                        {
                            // On every other gaming series, this path leaves the Sharpness field
                            // untouched.
                            tempSlider = VividPixelSlider.Value;
                            VividPixelSlider.Value = PreviousSettings.Sharpness;
                            PreviousSettings.Sharpness = tempSlider;
                        }

                        // IsChecked is a nullable bool, so .Value throws if the box is in the
                        // indeterminate state. These check boxes must hold true or false here.
                        tempBool = ASCRCB_STD.IsChecked.Value;
                        // Assigning the stored bool to the nullable IsChecked always yields true
                        // or false, so the next exchange can safely read .Value again.
                        ASCRCB_STD.IsChecked = PreviousSettings.ASCR;
                        PreviousSettings.ASCR = tempBool;

                        tempBool = FrameRateBoostCB.IsChecked.Value;
                        FrameRateBoostCB.IsChecked = PreviousSettings.FrameRateBoost;
                        PreviousSettings.FrameRateBoost = tempBool;

                        // Shadow boost and ELMB are read and written through helpers instead of a
                        // single control property.
                        tempInt = GetShadowBoostUIValue();
                        // GetShadowBoostUIValue reads the shown value before SetShadowBoostUIValue
                        // moves the control, the same read-then-write order the sliders use.
                        SetShadowBoostUIValue(PreviousSettings.ShadowBoost);
                        PreviousSettings.ShadowBoost = tempInt;

                        tempInt = GetELMBUIValue();
                        SetELMBUIValue(PreviousSettings.ELMB);
                        PreviousSettings.ELMB = tempInt;

                        // TUF_Xtreme models whose name lacks "VG" use the eight-position gaming
                        // colour temperature combo. All others use the four-position combo.
                        // ToUpper makes the name match case-insensitive, so "vg" also counts.
                        if (DeviceStatus.Series == ProductLine.TUF_Xtreme && !DeviceStatus.DeviceName.ToUpper().Contains("VG"))
                        {
                            // Positions 0–6 map to themselves. Position 7, no selection (-1) and
                            // anything higher are all stored as 7.
                            if (GamingColorTempCombo.SelectedIndex == 0)
                                tempInt = 0;
                            else if (GamingColorTempCombo.SelectedIndex == 1)
                                tempInt = 1;
                            else if (GamingColorTempCombo.SelectedIndex == 2)
                                tempInt = 2;
                            else if (GamingColorTempCombo.SelectedIndex == 3)
                                tempInt = 3;
                            else if (GamingColorTempCombo.SelectedIndex == 4)
                                tempInt = 4;
                            else if (GamingColorTempCombo.SelectedIndex == 5)
                                tempInt = 5;
                            else if (GamingColorTempCombo.SelectedIndex == 6)
                                tempInt = 6;
                            else
                                tempInt = 7;

                            // A stored number above 7 leaves the combo unchanged. The snapshot
                            // still takes the shown position.
                            switch (PreviousSettings.ColorTemp)
                            {
                                // Each case sets the combo to the stored position, and only case 7
                                // also touches other controls.
                                case 0:
                                    GamingColorTempCombo.SelectedIndex = 0;
                                    break;
                                case 1:
                                    GamingColorTempCombo.SelectedIndex = 1;
                                    break;
                                case 2:
                                    GamingColorTempCombo.SelectedIndex = 2;
                                    break;
                                case 3:
                                    GamingColorTempCombo.SelectedIndex = 3;
                                    break;
                                case 4:
                                    GamingColorTempCombo.SelectedIndex = 4;
                                    break;
                                case 5:
                                    GamingColorTempCombo.SelectedIndex = 5;
                                    break;
                                case 6:
                                    GamingColorTempCombo.SelectedIndex = 6;
                                    break;
                                case 7:
                                    // The combo moves to 7 before the gain check, so it shows
                                    // position 7 whether or not the gains are exchanged.
                                    GamingColorTempCombo.SelectedIndex = 7;
                                    // Position 7 carries the RGB gains. They are exchanged only if
                                    // at least one stored gain is non-zero. When all three stored
                                    // gains are 0, the sliders keep their shown values and the
                                    // snapshot keeps its zeros.
                                    if (PreviousSettings.RedGain != 0 || PreviousSettings.GreenGain != 0 || PreviousSettings.BlueGain != 0)
                                    {
                                        // Example: stored gains 0, 0 and 12 pass the check because
                                        // blue is non-zero. All three sliders are exchanged, so
                                        // red and green are set to 0.
                                        tempSlider = ColorRSlider.Value;
                                        ColorRSlider.Value = PreviousSettings.RedGain;
                                        PreviousSettings.RedGain = tempSlider;

                                        tempSlider = ColorGSlider.Value;
                                        ColorGSlider.Value = PreviousSettings.GreenGain;
                                        PreviousSettings.GreenGain = tempSlider;

                                        tempSlider = ColorBSlider.Value;
                                        ColorBSlider.Value = PreviousSettings.BlueGain;
                                        PreviousSettings.BlueGain = tempSlider;
                                    }
                                    break;
                            }
                            PreviousSettings.ColorTemp = tempInt;
                        }
                        else
                        {
                            // The four-position combo stores 0–2 as they are, and position 3, no
                            // selection or anything higher as 3.
                            if (ColorTempCombo.SelectedIndex == 0)
                                tempInt = 0;
                            else if (ColorTempCombo.SelectedIndex == 1)
                                tempInt = 1;
                            else if (ColorTempCombo.SelectedIndex == 2)
                                tempInt = 2;
                            else
                                tempInt = 3;
                            // This combo accepts stored numbers 0 to 3. A stored 4 or more leaves
                            // it unchanged, while the snapshot still takes the shown position.
                            switch (PreviousSettings.ColorTemp)
                            {
                                case 0:
                                    ColorTempCombo.SelectedIndex = 0;
                                    break;
                                case 1:
                                    ColorTempCombo.SelectedIndex = 1;
                                    break;
                                case 2:
                                    ColorTempCombo.SelectedIndex = 2;
                                    break;
                                case 3:
                                    // As with position 7 above, the combo shows 3 even when all
                                    // three stored gains are 0 and the gains stay where they are.
                                    ColorTempCombo.SelectedIndex = 3;
                                    // Position 3 here plays the role that 7 plays in the gaming
                                    // combo: gains move only when a stored gain is non-zero.
                                    if (PreviousSettings.RedGain != 0 || PreviousSettings.GreenGain != 0 || PreviousSettings.BlueGain != 0)
                                    {
                                        tempSlider = ColorRSlider.Value;
                                        ColorRSlider.Value = PreviousSettings.RedGain;
                                        PreviousSettings.RedGain = tempSlider;

                                        tempSlider = ColorGSlider.Value;
                                        ColorGSlider.Value = PreviousSettings.GreenGain;
                                        PreviousSettings.GreenGain = tempSlider;

                                        tempSlider = ColorBSlider.Value;
                                        ColorBSlider.Value = PreviousSettings.BlueGain;
                                        PreviousSettings.BlueGain = tempSlider;
                                    }
                                    break;
                            }
                            PreviousSettings.ColorTemp = tempInt;
                        }
                    }

                    // Runs after whichever branch above was taken, including ProArt and the
                    // HDR/power-saving case. The Ace fields are exchanged only on the
                    // PreviousSettings path.
                    if (DeviceStatus.Series == ProductLine.Ace)
                    {
                        // With no selection, SelectedIndex is -1. The unchecked cast stores
                        // 4294967295, and casting back to int gives -1, which clears the combo on
                        // the next exchange.
                        tempInt = (uint)AceColorRichnessCombo.SelectedIndex;
                        // Unlike the ProArt combos, the Ace combos use direct casts instead of a
                        // ladder and switch, so every stored number goes straight to
                        // SelectedIndex. Example: a stored 2 selects the third item.
                        AceColorRichnessCombo.SelectedIndex = (int)PreviousSettings.ColorRichness;
                        PreviousSettings.ColorRichness = tempInt;

                        tempInt = (uint)AceGammaCombo.SelectedIndex;
                        // AceGamma is a separate field from the Gamma field used by the ProArt
                        // gamma combo, so the two combos never exchange each other's values.
                        AceGammaCombo.SelectedIndex = (int)PreviousSettings.AceGamma;
                        PreviousSettings.AceGamma = tempInt;

                        // Six saturation sliders and six hue sliders cover R, G, B, C, M and Y,
                        // and each is exchanged through its own field.
                        tempSlider = AceSatRSlider.Value;
                        AceSatRSlider.Value = PreviousSettings.AceSatR;
                        PreviousSettings.AceSatR = tempSlider;

                        tempSlider = AceSatGSlider.Value;
                        AceSatGSlider.Value = PreviousSettings.AceSatG;
                        PreviousSettings.AceSatG = tempSlider;

                        tempSlider = AceSatBSlider.Value;
                        AceSatBSlider.Value = PreviousSettings.AceSatB;
                        PreviousSettings.AceSatB = tempSlider;

                        tempSlider = AceSatCSlider.Value;
                        AceSatCSlider.Value = PreviousSettings.AceSatC;
                        PreviousSettings.AceSatC = tempSlider;

                        tempSlider = AceSatMSlider.Value;
                        AceSatMSlider.Value = PreviousSettings.AceSatM;
                        PreviousSettings.AceSatM = tempSlider;

                        tempSlider = AceSatYSlider.Value;
                        AceSatYSlider.Value = PreviousSettings.AceSatY;
                        PreviousSettings.AceSatY = tempSlider;

                        tempSlider = AceHueRSlider.Value;
                        AceHueRSlider.Value = PreviousSettings.AceHueR;
                        PreviousSettings.AceHueR = tempSlider;

                        tempSlider = AceHueGSlider.Value;
                        AceHueGSlider.Value = PreviousSettings.AceHueG;
                        PreviousSettings.AceHueG = tempSlider;

                        tempSlider = AceHueBSlider.Value;
                        AceHueBSlider.Value = PreviousSettings.AceHueB;
                        PreviousSettings.AceHueB = tempSlider;

                        tempSlider = AceHueCSlider.Value;
                        AceHueCSlider.Value = PreviousSettings.AceHueC;
                        PreviousSettings.AceHueC = tempSlider;

                        tempSlider = AceHueMSlider.Value;
                        AceHueMSlider.Value = PreviousSettings.AceHueM;
                        PreviousSettings.AceHueM = tempSlider;

                        tempSlider = AceHueYSlider.Value;
                        AceHueYSlider.Value = PreviousSettings.AceHueY;
                        PreviousSettings.AceHueY = tempSlider;
                    }
                }
                else
                {
                    // Snapshot is CurrentSettings. The steps match the PreviousSettings path,
                    // except for the HDR/power-saving case and the fields noted below.
                    if (DeviceStatus.Series == ProductLine.ProArt)
                    {
                        // On this path, ProArt exchanges the same fields in the same order as on
                        // the PreviousSettings path, whatever the HDR and power-saving flags are.
                        tempSlider = ProArtSharpnessSlider.Value;
                        ProArtSharpnessSlider.Value = CurrentSettings.Sharpness;
                        CurrentSettings.Sharpness = tempSlider;

                        tempSlider = ProArtODSlider.Value;
                        ProArtODSlider.Value = CurrentSettings.OD;
                        CurrentSettings.OD = tempSlider;

                        tempSlider = ProArtBlueFilterSlider.Value;
                        ProArtBlueFilterSlider.Value = CurrentSettings.BlueFilter;
                        CurrentSettings.BlueFilter = tempSlider;


                        // The ladder and switch work as they do for PreviousSettings, except that
                        // the stored side is CurrentSettings.
                        if (ProArtInputRangeCombo.SelectedIndex == 0)
                            tempInt = 0;
                        else if (ProArtInputRangeCombo.SelectedIndex == 1)
                            tempInt = 1;
                        else if (ProArtInputRangeCombo.SelectedIndex == 2)
                            tempInt = 2;
                        else if (ProArtInputRangeCombo.SelectedIndex == 3)
                            tempInt = 3;
                        else if (ProArtInputRangeCombo.SelectedIndex == 4)
                            tempInt = 4;
                        switch (CurrentSettings.InputRange) {
                            case 0: ProArtInputRangeCombo.SelectedIndex = 0; break;
                            case 1: ProArtInputRangeCombo.SelectedIndex = 1; break;
                            case 2: ProArtInputRangeCombo.SelectedIndex = 2; break;
                            case 3: ProArtInputRangeCombo.SelectedIndex = 3; break;
                            case 4: ProArtInputRangeCombo.SelectedIndex = 4; break;
                        }
                        // A shown index outside 0–4 leaves tempInt as it was, so it is 0 or the
                        // result of an earlier step.
                        CurrentSettings.InputRange = tempInt;


                        if (ProArtRotationCombo.SelectedIndex == 0)
                            tempInt = 0;
                        else if (ProArtRotationCombo.SelectedIndex == 1)
                            tempInt = 1;
                        else if (ProArtRotationCombo.SelectedIndex == 2)
                            tempInt = 2;
                        else if (ProArtRotationCombo.SelectedIndex == 3)
                            tempInt = 3;
                        else if (ProArtRotationCombo.SelectedIndex == 4)
                            tempInt = 4;
                        // SetRotationGroup also uses CurrentSettings.Orient directly as the index
                        // of ProArtRotationCombo, so both places read this field as a position in
                        // the same item list.
                        switch (CurrentSettings.Orient) {
                            case 0: ProArtRotationCombo.SelectedIndex = 0; break;
                            case 1: ProArtRotationCombo.SelectedIndex = 1; break;
                            case 2: ProArtRotationCombo.SelectedIndex = 2; break;
                            case 3: ProArtRotationCombo.SelectedIndex = 3; break;
                            case 4: ProArtRotationCombo.SelectedIndex = 4; break;
                        }
                        CurrentSettings.Orient = tempInt;


                        tempSlider = ProArtBrightnessSlider.Value;
                        ProArtBrightnessSlider.Value = CurrentSettings.Brightness;
                        CurrentSettings.Brightness = tempSlider;

                        tempSlider = ProArtContrastSlider.Value;
                        ProArtContrastSlider.Value = CurrentSettings.Contrast;
                        CurrentSettings.Contrast = tempSlider;

                        tempSlider = ProArtSaturationSlider.Value;
                        ProArtSaturationSlider.Value = CurrentSettings.Saturation;
                        CurrentSettings.Saturation = tempSlider;

                        tempSlider = ProArtHueSlider.Value;
                        ProArtHueSlider.Value = CurrentSettings.Hue;
                        CurrentSettings.Hue = tempSlider;

                        // As on the other path, a stored 7 or more leaves the seven-item combo in
                        // place.
                        if (ProArtColorTempCombo.SelectedIndex == 0)
                            tempInt = 0;
                        else if (ProArtColorTempCombo.SelectedIndex == 1)
                            tempInt = 1;
                        else if (ProArtColorTempCombo.SelectedIndex == 2)
                            tempInt = 2;
                        else if (ProArtColorTempCombo.SelectedIndex == 3)
                            tempInt = 3;
                        else if (ProArtColorTempCombo.SelectedIndex == 4)
                            tempInt = 4;
                        else if (ProArtColorTempCombo.SelectedIndex == 5)
                            tempInt = 5;
                        else if (ProArtColorTempCombo.SelectedIndex == 6)
                            tempInt = 6;
                        switch (CurrentSettings.ColorTemp) {
                            case 0: ProArtColorTempCombo.SelectedIndex = 0; break;
                            case 1: ProArtColorTempCombo.SelectedIndex = 1; break;
                            case 2: ProArtColorTempCombo.SelectedIndex = 2; break;
                            case 3: ProArtColorTempCombo.SelectedIndex = 3; break;
                            case 4: ProArtColorTempCombo.SelectedIndex = 4; break;
                            case 5: ProArtColorTempCombo.SelectedIndex = 5; break;
                            case 6: ProArtColorTempCombo.SelectedIndex = 6; break;
                        }
                        CurrentSettings.ColorTemp = tempInt;


                        // As on the other path, no selection or an index above 4 is stored as
                        // gamma 0.
                        if (ProArtGammaCombo.SelectedIndex == 0)
                            tempInt = 0;
                        else if (ProArtGammaCombo.SelectedIndex == 1)
                            tempInt = 1;
                        else if (ProArtGammaCombo.SelectedIndex == 2)
                            tempInt = 2;
                        else if (ProArtGammaCombo.SelectedIndex == 3)
                            tempInt = 3;
                        else if (ProArtGammaCombo.SelectedIndex == 4)
                            tempInt = 4;
                        else
                            tempInt = 0;
                        // SetGammaGroup reads this same field when it disables the group. It maps
                        // 1 to 4 to their own index and anything else to 0, which matches this
                        // switch for the numbers 0 to 4.
                        switch (CurrentSettings.Gamma) {
                            case 0: ProArtGammaCombo.SelectedIndex = 0; break;
                            case 1: ProArtGammaCombo.SelectedIndex = 1; break;
                            case 2: ProArtGammaCombo.SelectedIndex = 2; break;
                            case 3: ProArtGammaCombo.SelectedIndex = 3; break;
                            case 4: ProArtGammaCombo.SelectedIndex = 4; break;
                        }
                        CurrentSettings.Gamma = tempInt;


                        // Here too the gains are exchanged whatever the colour temperature
                        // position.
                        tempSlider = ProArtColorRSlider.Value;
                        ProArtColorRSlider.Value = CurrentSettings.RedGain;
                        CurrentSettings.RedGain = tempSlider;

                        tempSlider = ProArtColorGSlider.Value;
                        ProArtColorGSlider.Value = CurrentSettings.GreenGain;
                        CurrentSettings.GreenGain = tempSlider;

                        tempSlider = ProArtColorBSlider.Value;
                        ProArtColorBSlider.Value = CurrentSettings.BlueGain;
                        CurrentSettings.BlueGain = tempSlider;

                        tempSlider = ProArtOffsetRSlider.Value;
                        ProArtOffsetRSlider.Value = CurrentSettings.RedOffset;
                        CurrentSettings.RedOffset = tempSlider;

                        tempSlider = ProArtOffsetGSlider.Value;
                        ProArtOffsetGSlider.Value = CurrentSettings.GreenOffset;
                        CurrentSettings.GreenOffset = tempSlider;

                        tempSlider = ProArtOffsetBSlider.Value;
                        ProArtOffsetBSlider.Value = CurrentSettings.BlueOffset;
                        CurrentSettings.BlueOffset = tempSlider;

                        tempSlider = ProArtSignalSlider.Value;
                        ProArtSignalSlider.Value = CurrentSettings.Signal;
                        CurrentSettings.Signal = tempSlider;

                        if (ProArtBacklightCombo.SelectedIndex == 0)
                            tempInt = 0;
                        else if (ProArtBacklightCombo.SelectedIndex == 1)
                            tempInt = 1;
                        // Backlight keeps its two positions here. SetBacklightGroup uses
                        // CurrentSettings.Backlight as an index without this switch's filter, so
                        // any number stored here can reach that combo.
                        switch (CurrentSettings.Backlight) {
                            case 0: ProArtBacklightCombo.SelectedIndex = 0; break;
                            case 1: ProArtBacklightCombo.SelectedIndex = 1; break;
                        }
                        CurrentSettings.Backlight = tempInt;
                    }
                    else
                    {
                        // No HDR or power-saving case here. Brightness through blue filter are
                        // always exchanged together.
                        tempSlider = BrightnessSlider.Value;
                        BrightnessSlider.Value = CurrentSettings.Brightness;
                        CurrentSettings.Brightness = tempSlider;

                        tempSlider = ContrastSlider.Value;
                        ContrastSlider.Value = CurrentSettings.Contrast;
                        CurrentSettings.Contrast = tempSlider;

                        tempSlider = SaturationSlider.Value;
                        SaturationSlider.Value = CurrentSettings.Saturation;
                        CurrentSettings.Saturation = tempSlider;

                        tempSlider = HueSlider.Value;
                        HueSlider.Value = CurrentSettings.Hue;
                        CurrentSettings.Hue = tempSlider;

                        tempSlider = ODSlider.Value;
                        ODSlider.Value = CurrentSettings.OD;
                        CurrentSettings.OD = tempSlider;

                        tempSlider = BlueFilterSlider.Value;
                        BlueFilterSlider.Value = CurrentSettings.BlueFilter;
                        CurrentSettings.BlueFilter = tempSlider;

                        // Frame rate boost, ELMB and the TUF_Xtreme sharpness slider are not
                        // exchanged on this path and keep their shown values.
                        tempBool = ASCRCB_STD.IsChecked.Value;
                        // CurrentSettings.ASCR receives a plain bool from the check box, so the
                        // next exchange again assigns true or false to IsChecked.
                        ASCRCB_STD.IsChecked = CurrentSettings.ASCR;
                        CurrentSettings.ASCR = tempBool;

                        // Shadow boost uses the same pair of helpers as the PreviousSettings path,
                        // reading first and setting second.
                        tempInt = GetShadowBoostUIValue();
                        SetShadowBoostUIValue(CurrentSettings.ShadowBoost);
                        CurrentSettings.ShadowBoost = tempInt;

                        // The name test matches the one on the PreviousSettings path, so both
                        // paths pick the same colour temperature combo.
                        if (DeviceStatus.Series == ProductLine.TUF_Xtreme && !DeviceStatus.DeviceName.ToUpper().Contains("VG"))
                        {
                            // This is the same eight-position mapping as on the PreviousSettings
                            // path: 0 to 6 keep their number, and anything else becomes 7.
                            if (GamingColorTempCombo.SelectedIndex == 0)
                                tempInt = 0;
                            else if (GamingColorTempCombo.SelectedIndex == 1)
                                tempInt = 1;
                            else if (GamingColorTempCombo.SelectedIndex == 2)
                                tempInt = 2;
                            else if (GamingColorTempCombo.SelectedIndex == 3)
                                tempInt = 3;
                            else if (GamingColorTempCombo.SelectedIndex == 4)
                                tempInt = 4;
                            else if (GamingColorTempCombo.SelectedIndex == 5)
                                tempInt = 5;
                            else if (GamingColorTempCombo.SelectedIndex == 6)
                                tempInt = 6;               
                            else
                                tempInt = 7;
                            
                            switch (CurrentSettings.ColorTemp)
                            {
                                case 0:
                                    GamingColorTempCombo.SelectedIndex = 0;
                                    break;
                                case 1:
                                    GamingColorTempCombo.SelectedIndex = 1;
                                    break;
                                case 2:
                                    GamingColorTempCombo.SelectedIndex = 2;
                                    break;
                                case 3:
                                    GamingColorTempCombo.SelectedIndex = 3;
                                    break;
                                case 4:
                                    GamingColorTempCombo.SelectedIndex = 4;
                                    break;
                                case 5:
                                    GamingColorTempCombo.SelectedIndex = 5;
                                    break;
                                case 6:
                                    GamingColorTempCombo.SelectedIndex = 6;
                                    break;
                                case 7:
                                    // On this path the gains move whenever position 7 is stored,
                                    // even when all three stored gains are 0.
                                    GamingColorTempCombo.SelectedIndex = 7;

                                    // Example: stored gains of 0, 0 and 0 with a stored position
                                    // of 7 still put zeros on all three sliders, and the shown
                                    // gains move into CurrentSettings.
                                    tempSlider = ColorRSlider.Value;
                                    ColorRSlider.Value = CurrentSettings.RedGain;
                                    CurrentSettings.RedGain = tempSlider;

                                    tempSlider = ColorGSlider.Value;
                                    ColorGSlider.Value = CurrentSettings.GreenGain;
                                    CurrentSettings.GreenGain = tempSlider;

                                    tempSlider = ColorBSlider.Value;
                                    ColorBSlider.Value = CurrentSettings.BlueGain;
                                    CurrentSettings.BlueGain = tempSlider;
                                    break;
                            }
                            CurrentSettings.ColorTemp = tempInt;
                        }
                        else
                        {
                            // Positions 0 to 2 keep their number, and anything else, including no
                            // selection, becomes 3, as on the other path.
                            if (ColorTempCombo.SelectedIndex == 0)
                                tempInt = 0;
                            else if (ColorTempCombo.SelectedIndex == 1)
                                tempInt = 1;
                            else if (ColorTempCombo.SelectedIndex == 2)
                                tempInt = 2;
                            else
                                tempInt = 3;
                            switch (CurrentSettings.ColorTemp)
                            {
                                case 0:
                                    ColorTempCombo.SelectedIndex = 0;
                                    break;
                                case 1:
                                    ColorTempCombo.SelectedIndex = 1;
                                    break;
                                case 2:
                                    ColorTempCombo.SelectedIndex = 2;
                                    break;
                                case 3:
                                    // Gains are exchanged for stored position 3 with no non-zero
                                    // check, unlike the PreviousSettings path.
                                    ColorTempCombo.SelectedIndex = 3;

                                    tempSlider = ColorRSlider.Value;
                                    ColorRSlider.Value = CurrentSettings.RedGain;
                                    CurrentSettings.RedGain = tempSlider;

                                    tempSlider = ColorGSlider.Value;
                                    ColorGSlider.Value = CurrentSettings.GreenGain;
                                    CurrentSettings.GreenGain = tempSlider;

                                    tempSlider = ColorBSlider.Value;
                                    ColorBSlider.Value = CurrentSettings.BlueGain;
                                    CurrentSettings.BlueGain = tempSlider;

                                    break;
                            }
                            CurrentSettings.ColorTemp = tempInt;
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Sends the factory reset to the monitor. On the IsBriveriaVCP path it puts the page into
        /// a loading state and reloads the picture modes on a pool thread.
        /// </summary>
        private void Reset_Click(object sender, RoutedEventArgs e)
        {
            // The second argument 1 is passed as given to the reset call for hMonitor.
            vcpAPI.SetReset(hMonitor, 1);
            // Blocks the UI thread for 250 ms between the reset command and the steps that follow.
            // Nothing on the page redraws during this pause.
            Thread.Sleep(250);

            // Without IsBriveriaVCP only the reset and the pause happen, and the page stays as it
            // is.
            if (DisplayVariables.IsBriveriaVCP == true)
            {
                // Hides the controls and import/export while the modes reload, so stale values
                // cannot be edited or exported.
                ControlGrid.Visibility = Visibility.Hidden;
                // Import and export are hidden together with the control grid, and this method
                // does not show them again.
                Import.Visibility = Visibility.Hidden;
                Export.Visibility = Visibility.Hidden;

                SetIntroductionImage(false);

                // SetLoadingStyle shows only the current theme's indicator. For a theme outside
                // its three, it leaves the indicators as they were while the controls stay hidden.
                SetLoadingStyle(true);

                // Mode buttons are disabled so no mode switch can start while Mode_Reset runs.
                // This method does not turn them back on.
                Cinema.IsEnabled = false;
                Scenery.IsEnabled = false;
                SRGB.IsEnabled = false;
                // User is disabled here in every case. SetAllSplendidModeEnable(false) would also
                // disable User2, and in some cases User3, on ProArt and Ace, but this list leaves
                // those two as they are.
                User.IsEnabled = false;
                Racing.IsEnabled = false;
                RTS.IsEnabled = false;
                FPS.IsEnabled = false;
                MOBA.IsEnabled = false;
                // A brightness group left disabled by the previous mode is turned back on, since
                // the defaults after reset may differ.
                if (BrightnessSlider.IsEnabled == false)
                    SetBrightnessGroup(true);
                // The AI button is disabled only when the AI mode is both enabled and ready.
                // Otherwise its state is left alone.
                if (isAIModeEnable == true && isAiEngineReady == true)
                    Ai.IsEnabled = false;

                // Mode_Reset runs on a thread-pool thread, not the UI thread. Anything it changes
                // on the page has to go through the Dispatcher, and exceptions thrown there do not
                // reach this handler.
                ThreadPool.QueueUserWorkItem(state => Mode_Reset());
            }
        }
    }
}
