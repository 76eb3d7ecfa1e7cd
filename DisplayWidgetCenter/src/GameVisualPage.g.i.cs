using Serilog;
using System.Threading;

namespace DisplayWidgetCenter {


    /// <summary>
    /// GameVisualPage
    /// </summary>
    public partial class GameVisualPage : DisplayWidgetCenter.BasePage, System.Windows.Markup.IComponentConnector {
        private void SetSliderBarStyle() {
            if (DeviceStatus.Series != ProductLine.ProArt){
                this.BrightnessSlider.SetValue(System.Windows.FrameworkElement.StyleProperty, System.Windows.Application.Current.Resources["SliderStyle"]);
                this.ContrastSlider.SetValue(System.Windows.FrameworkElement.StyleProperty, System.Windows.Application.Current.Resources["SliderStyle"]);
                this.ODSlider.SetValue(System.Windows.FrameworkElement.StyleProperty, System.Windows.Application.Current.Resources["SliderStyle"]);
                this.BlueFilterSlider.SetValue(System.Windows.FrameworkElement.StyleProperty, System.Windows.Application.Current.Resources["SliderStyle"]);
                this.SaturationSlider.SetValue(System.Windows.FrameworkElement.StyleProperty, System.Windows.Application.Current.Resources["SliderStyle"]);
                this.HueSlider.SetValue(System.Windows.FrameworkElement.StyleProperty, System.Windows.Application.Current.Resources["SliderStyle"]);
                if (this.BrightnessSlider.IsEnabled == false) {
                    this.BrightnessSlider.SetValue(System.Windows.FrameworkElement.StyleProperty, System.Windows.Application.Current.Resources["SliderStyleDisable"]);
                }
                if (this.ContrastSlider.IsEnabled == false) {
                    this.ContrastSlider.SetValue(System.Windows.FrameworkElement.StyleProperty, System.Windows.Application.Current.Resources["SliderStyleDisable"]);
                }
                if (this.ODSlider.IsEnabled == false) {
                    this.ODSlider.SetValue(System.Windows.FrameworkElement.StyleProperty, System.Windows.Application.Current.Resources["SliderStyleDisable"]);
                }
                if (this.BlueFilterSlider.IsEnabled == false) {
                    this.BlueFilterSlider.SetValue(System.Windows.FrameworkElement.StyleProperty, System.Windows.Application.Current.Resources["SliderStyleDisable"]);
                }
                if (this.SaturationSlider.IsEnabled == false) {
                    this.SaturationSlider.SetValue(System.Windows.FrameworkElement.StyleProperty, System.Windows.Application.Current.Resources["SliderStyleDisable"]);
                }
                if (this.HueSlider.IsEnabled == false) {
                    this.HueSlider.SetValue(System.Windows.FrameworkElement.StyleProperty, System.Windows.Application.Current.Resources["SliderStyleDisable"]);
                }
            }
            else{
                this.ProArtSharpnessSlider.SetValue(System.Windows.FrameworkElement.StyleProperty, System.Windows.Application.Current.Resources["SliderStyle"]);
                this.ProArtODSlider.SetValue(System.Windows.FrameworkElement.StyleProperty, System.Windows.Application.Current.Resources["SliderStyle"]);
                this.ProArtBlueFilterSlider.SetValue(System.Windows.FrameworkElement.StyleProperty, System.Windows.Application.Current.Resources["SliderStyle"]);
                this.ProArtBrightnessSlider.SetValue(System.Windows.FrameworkElement.StyleProperty, System.Windows.Application.Current.Resources["SliderStyle"]);
                this.ProArtContrastSlider.SetValue(System.Windows.FrameworkElement.StyleProperty, System.Windows.Application.Current.Resources["SliderStyle"]);
                this.ProArtSaturationSlider.SetValue(System.Windows.FrameworkElement.StyleProperty, System.Windows.Application.Current.Resources["SliderStyle"]);
                this.ProArtHueSlider.SetValue(System.Windows.FrameworkElement.StyleProperty, System.Windows.Application.Current.Resources["SliderStyle"]);
                this.ProArtSignalSlider.SetValue(System.Windows.FrameworkElement.StyleProperty, System.Windows.Application.Current.Resources["SliderStyle"]);
                if (this.ProArtSharpnessSlider.IsEnabled == false) {
                    this.ProArtSharpnessSlider.SetValue(System.Windows.FrameworkElement.StyleProperty, System.Windows.Application.Current.Resources["SliderStyleDisable"]);
                }
                if (this.ProArtODSlider.IsEnabled == false) {
                    this.ProArtODSlider.SetValue(System.Windows.FrameworkElement.StyleProperty, System.Windows.Application.Current.Resources["SliderStyleDisable"]);
                }
                if (this.ProArtBlueFilterSlider.IsEnabled == false) {
                    this.ProArtBlueFilterSlider.SetValue(System.Windows.FrameworkElement.StyleProperty, System.Windows.Application.Current.Resources["SliderStyleDisable"]);
                }
                if (this.ProArtBrightnessSlider.IsEnabled == false) {
                    this.ProArtBrightnessSlider.SetValue(System.Windows.FrameworkElement.StyleProperty, System.Windows.Application.Current.Resources["SliderStyleDisable"]);
                }
                if (this.ProArtContrastSlider.IsEnabled == false) {
                    this.ProArtContrastSlider.SetValue(System.Windows.FrameworkElement.StyleProperty, System.Windows.Application.Current.Resources["SliderStyleDisable"]);
                }
                if (this.ProArtSaturationSlider.IsEnabled == false) {
                    this.ProArtSaturationSlider.SetValue(System.Windows.FrameworkElement.StyleProperty, System.Windows.Application.Current.Resources["SliderStyleDisable"]);
                }
                if (this.ProArtHueSlider.IsEnabled == false) {
                    this.ProArtHueSlider.SetValue(System.Windows.FrameworkElement.StyleProperty, System.Windows.Application.Current.Resources["SliderStyleDisable"]);
                }
                if (this.ProArtSignalSlider.IsEnabled == false) {
                    this.ProArtSignalSlider.SetValue(System.Windows.FrameworkElement.StyleProperty, System.Windows.Application.Current.Resources["SliderStyleDisable"]);
                }
            }
        }

        private void SetColorTempSliderBarStyle() {
            if(DeviceStatus.Series != ProductLine.ProArt){
                this.ColorRSlider.SetValue(System.Windows.FrameworkElement.StyleProperty, System.Windows.Application.Current.Resources["SliderStyleRed"]);
                this.ColorGSlider.SetValue(System.Windows.FrameworkElement.StyleProperty, System.Windows.Application.Current.Resources["SliderStyleGreen"]);
                this.ColorBSlider.SetValue(System.Windows.FrameworkElement.StyleProperty, System.Windows.Application.Current.Resources["SliderStyleBlue"]);
                if (this.ColorRSlider.IsEnabled == false) {
                    this.ColorRSlider.SetValue(System.Windows.FrameworkElement.StyleProperty, System.Windows.Application.Current.Resources["SliderStyleDisable"]);
                }
                if (this.ColorGSlider.IsEnabled == false) {
                    this.ColorGSlider.SetValue(System.Windows.FrameworkElement.StyleProperty, System.Windows.Application.Current.Resources["SliderStyleDisable"]);
                }
                if (this.ColorBSlider.IsEnabled == false) {
                    this.ColorBSlider.SetValue(System.Windows.FrameworkElement.StyleProperty, System.Windows.Application.Current.Resources["SliderStyleDisable"]);
                }
            }
            else{
                this.ProArtColorRSlider.SetValue(System.Windows.FrameworkElement.StyleProperty, System.Windows.Application.Current.Resources["SliderStyleRed"]);
                this.ProArtColorGSlider.SetValue(System.Windows.FrameworkElement.StyleProperty, System.Windows.Application.Current.Resources["SliderStyleGreen"]);
                this.ProArtColorBSlider.SetValue(System.Windows.FrameworkElement.StyleProperty, System.Windows.Application.Current.Resources["SliderStyleBlue"]);
                this.ProArtOffsetRSlider.SetValue(System.Windows.FrameworkElement.StyleProperty, System.Windows.Application.Current.Resources["SliderStyleRed"]);
                this.ProArtOffsetGSlider.SetValue(System.Windows.FrameworkElement.StyleProperty, System.Windows.Application.Current.Resources["SliderStyleGreen"]);
                this.ProArtOffsetBSlider.SetValue(System.Windows.FrameworkElement.StyleProperty, System.Windows.Application.Current.Resources["SliderStyleBlue"]);
                if (this.ProArtColorRSlider.IsEnabled == false) {
                    this.ProArtColorRSlider.SetValue(System.Windows.FrameworkElement.StyleProperty, System.Windows.Application.Current.Resources["SliderStyleDisable"]);
                }
                if (this.ProArtColorGSlider.IsEnabled == false) {
                    this.ProArtColorGSlider.SetValue(System.Windows.FrameworkElement.StyleProperty, System.Windows.Application.Current.Resources["SliderStyleDisable"]);
                }
                if (this.ProArtColorBSlider.IsEnabled == false) {
                    this.ProArtColorBSlider.SetValue(System.Windows.FrameworkElement.StyleProperty, System.Windows.Application.Current.Resources["SliderStyleDisable"]);
                }
                if (this.ProArtOffsetRSlider.IsEnabled == false) {
                    this.ProArtOffsetRSlider.SetValue(System.Windows.FrameworkElement.StyleProperty, System.Windows.Application.Current.Resources["SliderStyleDisable"]);
                }
                if (this.ProArtOffsetGSlider.IsEnabled == false) {
                    this.ProArtOffsetGSlider.SetValue(System.Windows.FrameworkElement.StyleProperty, System.Windows.Application.Current.Resources["SliderStyleDisable"]);
                }
                if (this.ProArtOffsetBSlider.IsEnabled == false) {
                    this.ProArtOffsetBSlider.SetValue(System.Windows.FrameworkElement.StyleProperty, System.Windows.Application.Current.Resources["SliderStyleDisable"]);
                }
            }
        }

        private void LoadMode() {
            Log.Information("[DisplayWidgetCenter::LoadMode] Start !");
            if (!DisplayVariables.IsEnableHDR) {
                uint currentComp = 0;
                uint targetComp = 0; 

                if (CurrentSettings.ResetFlag) {
                    CurrentSettings.ResetFlag = false;
                }

                for (int i = 0; i <= 20; i++) {
                    if (vcpAPI.GetDisplayMode(this.hMonitor, ref currentComp, ref targetComp, DeviceStatus.Series)) {
                        break;
                    }
                }
                if (DeviceStatus.Series != ProductLine.ProArt) {
                    currentComp = currentComp & 0xFF;
                }
                Log.Information("[DisplayWidgetCenter::LoadMode] Load Mode: " + currentComp.ToString());
                CurrentSettings.PresentMode = vcpAPI.CheckAndSetSRGBMode(DeviceStatus.Series, DisplayVariables.IsSRGBCalibration, currentComp);

                System.Action componentReset = () => {
                    this.BackUp.IsChecked = true;
                };
                this.Dispatcher.Invoke(componentReset);
                if (DeviceStatus.Series == ProductLine.Gaming) {
                    System.Action gamingModeChecked = () => {
                        isBypassSetModeCommand = true;
                        switch (CurrentSettings.PresentMode) {
                            case 0x01:
                                Cinema.IsChecked = true;
                                break;
                            case 0x02:
                                Scenery.IsChecked = true;
                                break;
                            case 0x03:
                                SRGB.IsChecked = true;
                                break;
                            case 0x04:
                                User.IsChecked = true;
                                break;
                            case 0x05:
                                Racing.IsChecked = true;
                                break;
                            case 0x06:
                                RTS.IsChecked = true;
                                break;
                            case 0x07:
                                FPS.IsChecked = true;
                                break;
                            case 0x08:
                                MOBA.IsChecked = true;
                                break;
                            default:
                                Racing.IsChecked = true;
                                break;
                        }
                    };
                    this.Dispatcher.Invoke(gamingModeChecked);
                }else if(DeviceStatus.Series == ProductLine.MainStream || DeviceStatus.Series == ProductLine.Portable) {
                    System.Action ProductModeChecked = () => {
                        isBypassSetModeCommand = true;
                        switch (CurrentSettings.PresentMode) {
                            case 0x01:
                                Cinema.IsChecked = true;
                                break;
                            case 0x02:
                                Scenery.IsChecked = true;
                                break;
                            case 0x03:
                                SRGB.IsChecked = true;
                                break;
                            case 0x04:
                                RTS.IsChecked = true;
                                break;
                            case 0x05:
                                Racing.IsChecked = true;
                                break;
                            case 0x06:
                                User.IsChecked = true;
                                break;
                            case 0x07:
                                FPS.IsChecked = true;
                                break;
                            case 0x08:
                                MOBA.IsChecked = true;
                                break;
                            case 0x09:
                                User.IsChecked = true;
                                break;
                            default:
                                Racing.IsChecked = true;
                                break;
                        }
                    };

                    this.Dispatcher.Invoke(ProductModeChecked);
                } else if (DeviceStatus.Series == ProductLine.ProArt) {
                    System.Action ProArtModeChecked = () => {
                        uint tempCurrent = (currentComp & 0xFF00) >> 8;

                        switch (tempCurrent) {
                            case 0x01:
                            case 0x05:
                            case 0x08:
                            case 0x09:
                            case 0x0A:
                            case 0x1F:
                            case 0x20:
                            case 0x0B:
                            case 0x0E:
                            case 0x16:
                            case 0x17:
                            case 0x1E:
                            case 0x11:
                            case 0x12:
                                CurrentSettings.PresentMode = (CurrentSettings.PresentMode & 0xFF00) >> 8;
                                break;
                            default:
                                break;
                        }

                        if (tempCurrent == 0x0F || tempCurrent == 0x10 || tempCurrent == 0x13) {
                            this.HDRBlank.IsChecked = true;
                        }

                        this.isBypassSetModeCommand = true;
                        switch (CurrentSettings.PresentMode) {
                            case 0x01:
                                RTS.IsChecked = true;
                                break;
                            case 0x05:
                                FPS.IsChecked = true;
                                break;
                            case 0x08:
                                Cinema.IsChecked = true;
                                break;
                            case 0x09:
                                Scenery.IsChecked = true;
                                break;
                            case 0x0A:
                            case 0x1F:
                            case 0x20:
                                Racing.IsChecked = true;
                                break;
                            case 0x0B:
                                SRGB.IsChecked = true;
                                break;
                            case 0x0E:
                                MOBA.IsChecked = true;
                                break;
                            case 0x16:
                                User.IsChecked = true;
                                break;
                            case 0x17:
                                User2.IsChecked = true;
                                break;
                            case 0x1E:
                                User3.IsChecked = true;
                                break;

                            case 0x11:
                                HDRHLGBT2100.IsChecked = true;
                                break;
                            case 0x12:
                                HDRHLGDCI.IsChecked = true;
                                break;
                            case 0xF00:
                                ProArtHDRMode = 0xF00;
                                HDRPQDCI.IsChecked = true;
                                HDROptimal.IsChecked = true;
                                break;
                            case 0xF01:
                                ProArtHDRMode = 0xF00;
                                HDRPQDCI.IsChecked = true;
                                HDROPTClip.IsChecked = true;
                                break;
                            case 0xF02:
                                ProArtHDRMode = 0xF00;
                                HDRPQDCI.IsChecked = true;
                                HDRBasic.IsChecked = true;
                                break;
                            case 0x1000:
                                ProArtHDRMode = 0x1000;
                                HDRPQBT2020.IsChecked = true;
                                HDROptimal.IsChecked = true;
                                break;
                            case 0x1001:
                                ProArtHDRMode = 0x1000;
                                HDRPQBT2020.IsChecked = true;
                                HDROPTClip.IsChecked = true;
                                break;
                            case 0x1002:
                                ProArtHDRMode = 0x1000;
                                HDRPQBT2020.IsChecked = true;
                                HDRBasic.IsChecked = true;
                                break;
                            case 0x1303:
                                ProArtHDRMode = 0x1300;
                                HDRDolbyVision.IsChecked = true;
                                HDRDolbyVisionDark.IsChecked = true;
                                break;
                            case 0x1304:
                                ProArtHDRMode = 0x1300;
                                HDRDolbyVision.IsChecked = true;
                                HDRDolbyVisionBright.IsChecked = true;
                                break;
                            default:
                                isBypassSetModeCommand = false;
                                break;
                        }
                    };
                    this.Dispatcher.Invoke(ProArtModeChecked);
                }
         
            }
            else {
                if (DeviceStatus.Series == ProductLine.ProArt) {
                    uint currentInput = 0x00;
                    uint targetInput = 0x00;

                    if (CurrentSettings.ResetFlag) {
                        CurrentSettings.ResetFlag = false;
                    }

                    for (int i = 0; i <= 3; i++) {
                        if (vcpAPI.GetDisplayMode(this.hMonitor, ref currentInput, ref targetInput, DeviceStatus.Series)) {
                            break;
                        }
                        Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                    }

                    CurrentSettings.PresentMode = currentInput;

                    uint tempCurrent = (currentInput & 0xFF00) >> 8;

                    // Identify HDR Blank
                    System.Action ProArtModeHDRChecked = () => {
                        if (tempCurrent == 0x0F || tempCurrent == 0x10 || tempCurrent == 0x13 || tempCurrent == 0x14) {
                            this.HDRBlank.IsChecked = true;
                        }
                    };
                    this.Dispatcher.Invoke(ProArtModeHDRChecked);


                    System.Action componentReset = () => {
                        this.isBypassSetModeCommand = true;
                        switch (CurrentSettings.PresentMode) {
                            case 0xF00:
                                ProArtHDRMode = 0xF00;
                                HDRPQDCI.IsChecked = true;
                                HDROptimal.IsChecked = true;
                                break;
                            case 0xF01:
                                ProArtHDRMode = 0xF00;
                                HDRPQDCI.IsChecked = true;
                                HDROPTClip.IsChecked = true;
                                break;
                            case 0xF02:
                                ProArtHDRMode = 0xF00;
                                HDRPQDCI.IsChecked = true;
                                HDRBasic.IsChecked = true;
                                break;
                            case 0x1000:
                                ProArtHDRMode = 0x1000;
                                HDRPQBT2020.IsChecked = true;
                                HDROptimal.IsChecked = true;
                                break;
                            case 0x1001:
                                ProArtHDRMode = 0x1000;
                                HDRPQBT2020.IsChecked = true;
                                HDROPTClip.IsChecked = true;
                                break;
                            case 0x1002:
                                ProArtHDRMode = 0x1000;
                                HDRPQBT2020.IsChecked = true;
                                HDRBasic.IsChecked = true;
                                break;

                            case 0x1303:
                                ProArtHDRMode = 0x1300;
                                HDRDolbyVision.IsChecked = true;
                                HDRDolbyVisionDark.IsChecked = true;
                                break;
                            case 0x1304:
                                ProArtHDRMode = 0x1300;
                                HDRDolbyVision.IsChecked = true;
                                HDRDolbyVisionBright.IsChecked = true;
                                break;
                            case 0x1400:
                                ProArtHDRMode = 0x1400;
                                HDROptimal.IsChecked = true;
                                break;
                            case 0x1401:
                                ProArtHDRMode = 0x1400;
                                HDROPTClip.IsChecked = true;
                                break;
                            case 0x1402:
                                ProArtHDRMode = 0x1400;
                                HDRBasic.IsChecked = true;
                                break;
                            default:
                                HDROptimal.IsChecked = true;
                                break;
                        }
                    };
                    this.Dispatcher.Invoke(componentReset);
                }
                else {
                    this.isBypassSetModeCommand = true;
                    if (DeviceStatus.Series == ProductLine.MainStream || DeviceStatus.Series == ProductLine.Portable) {
                        System.Action BypassSetModeFlagSet = () => {
                            RTS.IsChecked = true;
                        };
                        this.Dispatcher.Invoke(BypassSetModeFlagSet);
                    } else if (DisplayVariables.IsSupportAdvanceHDR) {
                        System.Action componentReset = () => {
                            this.RACINGModeName.Visibility = System.Windows.Visibility.Hidden;
                            this.BackUp.IsChecked = true;
                            this.BlankHDR.IsChecked = true;
                        };
                        this.Dispatcher.Invoke(componentReset);
                        uint HDRMode = GetAdvanceHDRMode();
                        uint hbIndex = (HDRMode & 0xFF00) >> 8;
                        if (HDRMode == 0x01 || HDRMode == 0x02 || HDRMode == 0x03 || HDRMode == 0x04) {
                            hbIndex = 0x01;
                        } else if (HDRMode == 0x05 || HDRMode == 0x06 || HDRMode == 0x07) {
                            hbIndex = 0x02;
                        }
                        System.Action SetHDRModeAndAi = () => {
                            if (hbIndex == 0x02) {
                                this.HDRDolbyVision.IsChecked = true;
                            } else {
                                this.HDR.IsChecked = true;
                            }
                        };
                        this.Dispatcher.Invoke(SetHDRModeAndAi);
                    } else {
                        System.Action NonAdvanceHDRModeSet = () => {
                            this.HDR.IsChecked = true;
                        };
                        this.Dispatcher.Invoke(NonAdvanceHDRModeSet);
                    }

                    System.Action ModeFlagSet = () => {
                        if (isAIModeEnable && isAiEngineReady) {
                            this.Ai.IsEnabled = false;
                        }
                        this.SetBrightnessGroup(false);
                        this.SetContrastGroup(true);
                        this.SetSaturationGroup(true);
                        this.SetHueGroup(false);
                        this.SetBlueFilterGroup(false);
                        this.SetRedColorGroup(false);
                        this.SetGreenColorGroup(false);
                        this.SetBlueColorGroup(false);
                        this.SetODGroup(true);
                        this.SetASCRGroup(false);
                        this.SetShadowBoostGroup(false);
                        this.SetColorTempGroup(true);
                        this.Reset.IsEnabled = false;
                        this.Compare.IsEnabled = false;
                    };
                    this.Dispatcher.Invoke(ModeFlagSet);

                    CurrentSettings.InitialFlag = false;
                }
            }
            Log.Information("[DisplayWidgetCenter::LoadMode] End !!");
        }

        /// <summary>
        /// Set Input Range combobox Disable/Enable status depends on full Range sdi timing exist or not
        /// </summary>
        private void SetInputRangeComboBoxStatus() {
            if (DeviceStatus.Series != ProductLine.ProArt) {
                return;
            }
            bool isSDIFullExist = false;
            System.Action SetSDIStatus = () => {
                foreach (CapabilityConfigManager cap in CapabilityConfigManager.AllCapConfigList) {
                    if (cap.InputRange.Contains("SDI")) {
                        isSDIFullExist = true;
                        break;
                    }
                }
                foreach (object item in ProArtInputRangeCombo.Items) {
                    System.Windows.Controls.ComboBoxItem comboBoxItem = item as System.Windows.Controls.ComboBoxItem;

                    if (comboBoxItem != null) {
                        comboBoxItem.IsEnabled = true;
                    }

                    System.Windows.Controls.ComboBoxItem itemToDisable = item as System.Windows.Controls.ComboBoxItem;
                    if (itemToDisable != null && itemToDisable.Content.ToString() == DeviceStatus.DeviceLanguageDictionary["SDIFull_String"] as string) {
                        itemToDisable.IsEnabled = isSDIFullExist;
                        break;
                    }
                }
            };
            this.Dispatcher.Invoke(SetSDIStatus);
        }

        /// <summary>
        /// Disable Shadow Boost Dynamic Adjustment when the model does not support it
        /// </summary>
        private void GetGamingShadowBoostStatus() {
            if(DeviceStatus.Series != ProductLine.Gaming) {
                return;
            }
            System.Action SetGamingShadowBoost = () => {
                if (!DisplayVariables.IsSupportDynamicShadowBoost) {
                    foreach (object item in ShadowBoostCombo.Items) {
                        System.Windows.Controls.ComboBoxItem comboBoxItem = item as System.Windows.Controls.ComboBoxItem;

                        if (comboBoxItem != null) {
                            comboBoxItem.IsEnabled = true;
                        }

                        System.Windows.Controls.ComboBoxItem itemToDisable = item as System.Windows.Controls.ComboBoxItem;
                        if (itemToDisable != null && itemToDisable.Content.ToString() == "Dynamic Adjustment") {
                            itemToDisable.IsEnabled = false;
                        }
                    }
                }
            };
            this.Dispatcher.Invoke(SetGamingShadowBoost);
        }

        /// <summary>
        /// In Racing Mode, Gamma 1.8, 2.0,2.4 not supported
        /// </summary>
        private void GetProArtGammaStatus() {
            if(DeviceStatus.Series != ProductLine.ProArt) {
                return;
            }
            System.Action SetProArtGammaMethod = () => {
                if (Racing.IsChecked == true) {
                    foreach (object item in ProArtGammaCombo.Items) {
                        System.Windows.Controls.ComboBoxItem comboBoxItem = item as System.Windows.Controls.ComboBoxItem;

                        if (comboBoxItem != null) {
                            comboBoxItem.IsEnabled = true;
                        }

                        System.Windows.Controls.ComboBoxItem Item18 = item as System.Windows.Controls.ComboBoxItem;
                        if (Item18 != null && Item18.Content.ToString() == "1.8") {
                            Item18.IsEnabled = false;
                            continue;
                        }

                        System.Windows.Controls.ComboBoxItem Item20 = item as System.Windows.Controls.ComboBoxItem;
                        if (Item20 != null && Item20.Content.ToString() == "2.0") {
                            Item20.IsEnabled = false;
                            continue;
                        }


                        System.Windows.Controls.ComboBoxItem Item24 = item as System.Windows.Controls.ComboBoxItem;
                        if (Item24 != null && Item24.Content.ToString() == "2.4") {
                            Item24.IsEnabled = false;
                            continue;
                        }

                    }
                }
                else {
                    foreach (object item in ProArtGammaCombo.Items) {
                        System.Windows.Controls.ComboBoxItem comboBoxItem = item as System.Windows.Controls.ComboBoxItem;

                        if (comboBoxItem != null) {
                            comboBoxItem.IsEnabled = true;
                        }
                    }
                }
            };
            this.Dispatcher.Invoke(SetProArtGammaMethod);
        }

        /// <summary>
        /// Disable the color temp items that the current mode or the model does not support
        /// </summary>
        private void SetProArtComboBoxStatusByMode() {
            if (DeviceStatus.Series != ProductLine.ProArt) {
                return;
            }
            System.Action SetProArtDisableColorTemp = () => {
                foreach (object item in ProArtColorTempCombo.Items) {
                    System.Windows.Controls.ComboBoxItem comboBoxItem = item as System.Windows.Controls.ComboBoxItem;

                    if (comboBoxItem != null) {
                        comboBoxItem.IsEnabled = true;

                        string content = comboBoxItem.Content?.ToString();

                        switch (content) {
                            case "5000K":
                                if (Racing.IsChecked == true) {
                                    comboBoxItem.IsEnabled = false;
                                }
                                if (!DisplayVariables.ColorPreset.ct5000K) {
                                    comboBoxItem.IsEnabled = false;
                                }
                                break;

                            case "5500K":
                                if (Racing.IsChecked == true) {
                                    comboBoxItem.IsEnabled = false;
                                }
                                if (!DisplayVariables.ColorPreset.ct5500K) {
                                    comboBoxItem.IsEnabled = false;
                                }
                                break;

                            case "6500K":
                                if (!DisplayVariables.ColorPreset.ct6500K_Warm) {
                                    comboBoxItem.IsEnabled = false;
                                }
                                break;

                            case "7500K":
                                if (RTS.IsChecked == true || Scenery.IsChecked == true || MOBA.IsChecked == true || User.IsChecked == true ||
                                    User2.IsChecked == true || User3.IsChecked == true || Racing.IsChecked == true) {
                                    comboBoxItem.IsEnabled = false;
                                }
                                if (!DisplayVariables.ColorPreset.ct7500K_Normal) {
                                    comboBoxItem.IsEnabled = false;
                                }
                                break;

                            case "9300K":
                                if (Racing.IsChecked == true) {
                                    comboBoxItem.IsEnabled = false;
                                }
                                if (!DisplayVariables.ColorPreset.ct9300K_Cool) {
                                    comboBoxItem.IsEnabled = false;
                                }
                                break;

                            case "P3-Theater":
                                if (RTS.IsChecked == true || Scenery.IsChecked == true || MOBA.IsChecked == true || User.IsChecked == true ||
                                    User2.IsChecked == true || User3.IsChecked == true || SRGB.IsChecked == true) {
                                    comboBoxItem.IsEnabled = false;
                                }
                                if (!DisplayVariables.ColorPreset.ct6308K_P3) {
                                    comboBoxItem.IsEnabled = false;
                                }
                                break;

                            case "M Model":
                                if (RTS.IsChecked == true || Scenery.IsChecked == true || MOBA.IsChecked == true || User.IsChecked == true ||
                                    User2.IsChecked == true || User3.IsChecked == true || SRGB.IsChecked == true) {
                                    comboBoxItem.IsEnabled = false;
                                }
                                if (!DisplayVariables.ColorPreset.ctMModel) {
                                    comboBoxItem.IsEnabled = false;
                                }
                                break;
                        }
                    }
                }
            };
            this.Dispatcher.Invoke(SetProArtDisableColorTemp);
        }

        public string StepToBrightnessInNits(uint currentStep, uint maxStep) {
            string temp = "";
            if (currentStep <= minBrightnessStep) {
                temp = minBrightnessNits.ToString();
            }
            else if (currentStep <= divBrightnessStep) {
                double num = minBrightnessNits + (currentStep - 1);
                temp = num.ToString();
            }
            else if (currentStep == maxStep) {
                temp = "Max";
            }
            else {
                uint differentStep = currentStep - divBrightnessStep;
                temp = (divBrightnessNits + (differentStep * 10)).ToString();
            }
            Log.Information("[DisplayWidgetCenter::StepToBrightness] Brightness in Nits: " + temp.ToString());
            return temp;
        }
    }
}
