using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// ProArt preset values (the mode byte of VCPAPI's ProArt mode table) whose settings are
    /// calibrated. BROADCAST has no entry in that table; 12 is the free slot between DICOM and
    /// Rec.709. HDR10 is the HDR PQ family (0x14xx).
    /// </summary>
    public enum CalibratedMode : uint
    {
        PROART_SDR2020 = 9,
        PROART_P3 = 10,
        PROART_DICOM = 11,
        PROART_BROADCAST = 12,  // placeholder: this mode's value is not known
        PROART_REC709 = 14,
        PROART_HDR10 = 0x14,
    }

    /// <summary>
    /// Members the built pieces of GameVisualPage call and no piece holds: the preset and colour
    /// temperature values, and the loads and groups of the controls that have no copy elsewhere.
    /// </summary>
    public partial class GameVisualPage : BasePage
    {
        /// <summary>Display mode low byte (VCP 0xDC) of the NonB, Ace and MainStream lines, as VCPAPI maps them.</summary>
        private enum DisplayDefaultMode : uint
        {
            Cinema = 0x01, Scenery = 0x02, SRGB = 0x03, User = 0x04, Racing = 0x05, RTS = 0x06, FPS = 0x07, MOBA = 0x08,
            Daltonism = 0x0A, FPS1 = 0x0B, FPS2 = 0x0C, FPS3 = 0x0D, User2 = 0x12, User3 = 0x13
        }

        /// <summary>Colour temperature indices; sRGB follows the four gaming presets, Standard is ProArt's 6500K.</summary>
        private enum GamingColorTemp : uint { Cool, Normal, Warm, User, SRGB }

        private enum ProArtColorTemp : uint { K5000, K5500, Standard, K7500, K9300, P3Theater, MModel }

        private enum PowerSaving : uint { Off = 0, On = 1 }

        /// <summary>High byte of the Dolby Vision modes (0x1303, 0x1304).</summary>
        private enum VcpCode : uint { ToggleVCPLowHigh = 0x13 }

        /// <summary>
        /// ProArt values in the order of their combo boxes: the white backlight level and input
        /// range as the index (BacklightCombo_SelectionChanged, InputRangeCombo_SelectionChanged send
        /// the index), the gamma as GammaCombo_SelectionChanged sends it (0x5000 up to 0xA000).
        /// </summary>
        private static class ProductSeries
        {
            public static class ProArt
            {
                public enum BackLevelWhite : uint { BackLight100 = 0, BackLight0 = 1 }

                public enum InputRange : uint { ExtremeBlack, Highlight, DarkDetails, AllDetail, ExtremeWhite }

                public enum Gamma : uint { Gamma1_8 = 20480, Gamma2 = 25600, Gamma2_2 = 30720, Gamma2_4 = 35840, Gamma2_6 = 40960 }
            }
        }

        private delegate bool VcpRead(IntPtr hMonitor, ref uint currentValue, ref uint maxValue);

        /// <summary>Up to four reads, each after Delay_Time plus 50 ms more than the last, as the other loads do.</summary>
        private bool ReadVcpWithRetry(VcpRead read, out uint current, out uint max)
        {
            current = 0;
            max = 0;
            for (int i = 0; i <= 3; i++)
            {
                Thread.Sleep(MainWindow.PresentMonitor.Delay_Time + (50 * i));
                if (read(hMonitor, ref current, ref max))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reads a value into a slider (a zero maximum falls back to 100) with NotRestoreFlag raised
        /// around the set, shows it in the value text and returns it for CurrentSettings.
        /// </summary>
        private void LoadSlider(VcpRead read, Slider slider, TextBlock valueText, Action<double> store)
        {
            ReadVcpWithRetry(read, out uint current, out uint max);
            this.Dispatcher.Invoke(() =>
            {
                slider.Maximum = max == 0 ? 100 : max;
                CurrentSettings.NotRestoreFlag = true;
                slider.Value = current;
                CurrentSettings.NotRestoreFlag = false;
                if (valueText != null)
                {
                    valueText.Text = ((int)slider.Value).ToString();
                }
                store(slider.Value);
            });
        }

        private bool IsProArt => DeviceStatus.Series == ProductLine.ProArt;

        private void LoadRed() => LoadSlider(vcpAPI.GetRedGain, IsProArt ? ProArtColorRSlider : ColorRSlider, null, v => CurrentSettings.RedGain = v);

        private void LoadGreen() => LoadSlider(vcpAPI.GetGreenGain, IsProArt ? ProArtColorGSlider : ColorGSlider, null, v => CurrentSettings.GreenGain = v);

        private void LoadBlue() => LoadSlider(vcpAPI.GetBlueGain, IsProArt ? ProArtColorBSlider : ColorBSlider, null, v => CurrentSettings.BlueGain = v);

        // The offsets, sharpness and signal exist only as ProArt controls.
        private void LoadRedOffset() => LoadSlider(vcpAPI.GetBlackLevelRed, ProArtOffsetRSlider, null, v => CurrentSettings.RedOffset = v);

        private void LoadGreenOffset() => LoadSlider(vcpAPI.GetBlackLevelGreen, ProArtOffsetGSlider, null, v => CurrentSettings.GreenOffset = v);

        private void LoadSharpness() => LoadSlider(vcpAPI.GetSharpness, ProArtSharpnessSlider, ProArtSharpnessValue, v => CurrentSettings.Sharpness = v);

        private void LoadSignal() => LoadSlider(vcpAPI.GetBlackLevelSignal, ProArtSignalSlider, ProArtSignalValue, v => CurrentSettings.Signal = v);

        private void LoadTripleMode() => LoadSlider(vcpAPI.GetTripleMode, TripleModeSlider, TripleModeValue, v => { });

        /// <summary>VividPixel is sharpness on the gaming lines; a 0..10 range shows in tens, as VividPixel_ValueChanged does.</summary>
        private void LoadVividPixel()
        {
            LoadSlider(vcpAPI.GetSharpness, VividPixelSlider, null, v => CurrentSettings.Sharpness = v);
            this.Dispatcher.Invoke(() => VividPixelValue.Text = VividPixelSlider.Maximum <= 10 ? Convert.ToString((int)VividPixelSlider.Value * 10) : Convert.ToString((int)VividPixelSlider.Value));
        }

        /// <summary>A binary ELMB shows on its check box, a levelled one on the slider.</summary>
        private void LoadELMB()
        {
            if (DisplayVariables.IsELMBBinary)
            {
                ReadVcpWithRetry(vcpAPI.GetELMB, out uint current, out _);
                this.Dispatcher.Invoke(() => SetELMBUIValue(current));
                CurrentSettings.ELMB = current;
            }
            else
            {
                LoadSlider(vcpAPI.GetELMB, ELMBSlider, ELMBValue, v => CurrentSettings.ELMB = (uint)v);
            }
        }

        private void LoadOLEDAntiFlicker()
        {
            if (DisplayVariables.IsOLEDAntiFlickerBinary)
            {
                ReadVcpWithRetry(vcpAPI.GetOLEDAntiFlicker, out uint current, out _);
                this.Dispatcher.Invoke(() => OLEDAntiFlickerCB.IsChecked = current == 1);
            }
            else
            {
                LoadSlider(vcpAPI.GetOLEDAntiFlicker, OLEDAntiFlickerSlider, OLEDAntiFlickerValue, v => { });
            }
        }

        private void LoadVRR()
        {
            uint status = 0;
            vcpAPI.GetVRR(hMonitor, ref status);
            this.Dispatcher.Invoke(() => VRRCB.IsChecked = status == 1);
        }

        private void LoadFrameRateBoost()
        {
            uint status = 0;
            vcpAPI.GetFrameRateBoost(hMonitor, ref status, false);
            CurrentSettings.FrameRateBoost = status == 1;
            this.Dispatcher.Invoke(() => FrameRateBoostCB.IsChecked = status == 1);
        }

        /// <summary>Selects the read value among the options BuildAspectControlOptions listed; an unlisted value selects nothing.</summary>
        private void LoadAspectControl()
        {
            ReadVcpWithRetry(vcpAPI.GetAspectControl, out uint current, out _);
            this.Dispatcher.Invoke(() =>
            {
                isByPassCommand = true;
                AspectControlCombo.SelectedIndex = aspectControlOptionValues.IndexOf(current);
                isByPassCommand = false;
            });
        }

        /// <summary>
        /// The monitor's capability lists (VCP 0xD3): scaling methods, sent in the high byte, then
        /// aspect ratios; each group opens with a header row that AspectControlCombo_SelectionChanged skips.
        /// </summary>
        private void BuildAspectControlOptions()
        {
            aspectControlOptionValues.Clear();
            AspectControlCombo.Items.Clear();
            void AddGroup(string header, System.Collections.Generic.IEnumerable<uint> values, int shift)
            {
                bool first = true;
                foreach (uint v in values)
                {
                    if (first)
                    {
                        aspectControlOptionValues.Add(AspectHeaderSentinelValue);
                        AspectControlCombo.Items.Add(new ComboBoxItem { Content = header, IsEnabled = false });
                        first = false;
                    }
                    aspectControlOptionValues.Add(v << shift);
                    AspectControlCombo.Items.Add(new ComboBoxItem { Content = "0x" + (v << shift).ToString("X") });
                }
            }
            AddGroup("Scaling", DisplayVariables.SupportedAspectScalingMethods, 8);
            AddGroup("Aspect ratio", DisplayVariables.SupportedAspectRatios, 0);
        }

        /// <summary>The six Ace hues, read like LoadAceSixColorSaturation: low byte, and a maximum of 0 or 254 means unsupported (shown as 0).</summary>
        private void LoadAceSixColorHue()
        {
            VcpRead[] reads = { vcpAPI.GetRedHue, vcpAPI.GetYellowHue, vcpAPI.GetGreenHue, vcpAPI.GetCyanHue, vcpAPI.GetBlueHue, vcpAPI.GetMagentaHue };
            uint[] max = { aceHueRHwMax, aceHueYHwMax, aceHueGHwMax, aceHueCHwMax, aceHueBHwMax, aceHueMHwMax };
            uint[] value = new uint[6];
            bool[] supported = new bool[6];
            for (int c = 0; c < 6; c++)
            {
                uint current = 0;
                uint m = max[c];
                bool ok = false;
                for (int i = 0; i <= 3 && !ok; i++)
                {
                    if (i > 0)
                        Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                    ok = reads[c](this.hMonitor, ref current, ref m);
                }
                if (ok)
                {
                    max[c] = m & 0xFF;
                }
                supported[c] = ok && max[c] != 254 && max[c] != 0;
                value[c] = supported[c] ? current & 0xFF : 0;
            }
            aceHueRHwMax = max[0]; aceHueYHwMax = max[1]; aceHueGHwMax = max[2]; aceHueCHwMax = max[3]; aceHueBHwMax = max[4]; aceHueMHwMax = max[5];
            aceHueRSupported = supported[0]; aceHueYSupported = supported[1]; aceHueGSupported = supported[2];
            aceHueCSupported = supported[3]; aceHueBSupported = supported[4]; aceHueMSupported = supported[5];
            this.Dispatcher.Invoke(() =>
            {
                Slider[] sliders = { AceHueRSlider, AceHueYSlider, AceHueGSlider, AceHueCSlider, AceHueBSlider, AceHueMSlider };
                TextBlock[] texts = { AceHueRValue, AceHueYValue, AceHueGValue, AceHueCValue, AceHueBValue, AceHueMValue };
                CurrentSettings.NotRestoreFlag = true;
                for (int c = 0; c < 6; c++)
                {
                    sliders[c].Maximum = max[c];
                    sliders[c].Value = value[c];
                    texts[c].Text = FormatAceSixColorValue(value[c], max[c]);
                }
                CurrentSettings.NotRestoreFlag = false;
                CurrentSettings.AceHueR = value[0]; CurrentSettings.AceHueY = value[1]; CurrentSettings.AceHueG = value[2];
                CurrentSettings.AceHueC = value[3]; CurrentSettings.AceHueB = value[4]; CurrentSettings.AceHueM = value[5];
            });
        }

        /// <summary>Shadow boost shows on the slider where the slider is shown, else on the combo index.</summary>
        private uint GetShadowBoostUIValue()
        {
            if (ShadowBoostSlider.Visibility == Visibility.Visible)
                return (uint)ShadowBoostSlider.Value;
            return ShadowBoostCombo.SelectedIndex < 0 ? 0 : (uint)ShadowBoostCombo.SelectedIndex;
        }

        private void SetShadowBoostUIValue(uint value)
        {
            if (ShadowBoostSlider.Visibility == Visibility.Visible)
                ShadowBoostSlider.Value = value;
            else
                ShadowBoostCombo.SelectedIndex = (int)value;
        }

        private uint GetELMBUIValue()
        {
            if (DisplayVariables.IsELMBBinary)
                return ELMBCB.IsChecked == true ? 1u : 0u;
            return (uint)ELMBSlider.Value;
        }

        private void SetELMBUIValue(uint value)
        {
            if (DisplayVariables.IsELMBBinary)
                ELMBCB.IsChecked = value == 1;
            else
                ELMBSlider.Value = value;
        }

        /// <summary>Restyles the page for the device's theme and records it, as the other pages' SetThemeStyle do.</summary>
        public void SetThemeStyle()
        {
            currentPageTheme = DeviceStatus.DeviceTheme;
            SetGameVisualStyle();

            // While Ai is checked PagePreNavigate skips LoadStatus, so the Gaming mode bar gets its
            // AI layout back here over the plain margins above; the grid keeps the width its HDR
            // icons gave it.
            if (DeviceStatus.Series == ProductLine.Gaming && Ai.IsChecked == true)
            {
                double width = ScrollViewer_Grid.Width;
                ResetGameVisualLayout(true);
                ScrollViewer_Grid.Width = width;
            }

            // In the Gaming and Standard themes SetSliderBarPosition lays the Gaming colour card
            // over Ace's expanded layout, so Ace ends with that layout here, as
            // SetLanguageAndStringUI does.
            if (DeviceStatus.Series == ProductLine.Ace)
            {
                SetExpandedAceSixAxisLayout();
            }
        }

        public void SetVividPixelGroup(bool isEnable)
        {
            VividPixelLabel.IsEnabled = isEnable;
            VividPixelSlider.IsEnabled = isEnable;
            VividPixelValue.IsEnabled = isEnable;
        }

        public void SetELMBGroup(bool isEnable)
        {
            ELMBLabel.IsEnabled = isEnable;
            ELMBSlider.IsEnabled = isEnable;
            ELMBValue.IsEnabled = isEnable;
        }

        public void SetELMBCBGroup(bool isEnable)
        {
            ELMBCBLabel.IsEnabled = isEnable;
            ELMBCB.IsEnabled = isEnable;
        }

        public void SetVRRGroup(bool isEnable)
        {
            VRRLabel.IsEnabled = isEnable;
            VRRCB.IsEnabled = isEnable;
        }

        public void SetOLEDAntiFlickerGroup(bool isEnable)
        {
            OLEDAntiFlickerLabel.IsEnabled = isEnable;
            OLEDAntiFlickerSlider.IsEnabled = isEnable;
            OLEDAntiFlickerValue.IsEnabled = isEnable;
        }

        public void SetOLEDAntiFlickerCBGroup(bool isEnable)
        {
            OLEDAntiFlickerCBLabel.IsEnabled = isEnable;
            OLEDAntiFlickerCB.IsEnabled = isEnable;
        }
    }
}
