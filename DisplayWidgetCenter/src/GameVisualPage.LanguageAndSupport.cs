/*
 * Keeps the game visual page's labels and combo boxes in step with the device language and product
 * line, and switches its controls on or off. SetLanguageFontWeight and SetComboBoxLanguage restyle
 * labels and rebuild combo lists from DeviceStatus.DeviceLanguageDictionary, putting back the
 * captured selection on most combos. SetSupportStatus enables the mode and action buttons and runs
 * the AI visual setup once per series kind. On its first pass it also reads each monitor's input
 * source to send monthly count events. The dial helpers read a calibration control mode for the
 * monitor stored by SetPresentMonitor and switch it to PC mode when needed, and the two group
 * methods enable or grey out the frame rate boost and colour temperature controls by series and
 * theme.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DisplayIpc;
using DisplayWidget.AIGameVisual;
using DisplayWidgetCenter.CalibrationReport;

namespace DisplayWidgetCenter
{
    public partial class GameVisualPage : BasePage
    {
        /// <summary>
        /// Gives one font weight to the display mode label, every mode name label, the image,
        /// colour and ProArt adjustment labels and the AI mode name. Language code 13 gets Heavy
        /// and every other code gets Medium. Both branches set the same set of controls, so a
        /// switch in either direction overwrites the earlier weight. A label added to only one
        /// branch would keep a stale weight after the language changes back.
        /// </summary>
        private void SetLanguageFontWeight()
        {
            // The code is compared as an unsigned value, and any code other than 13, including 0
            // before a language is known, takes the Medium branch.
            if (DeviceStatus.DeviceLanguageCode == 13u)
            {
                DisplayModeLabel.FontWeight = FontWeights.Heavy;

                RTSModeName.FontWeight = FontWeights.Heavy;
                RTSModeName.FontWeight = FontWeights.Heavy;
                FPSModeName.FontWeight = FontWeights.Heavy;
                CinemaModeName.FontWeight = FontWeights.Heavy;
                MOBAModeName.FontWeight = FontWeights.Heavy;
                SceneryModeName.FontWeight = FontWeights.Heavy;
                sRGBModeName.FontWeight = FontWeights.Heavy;
                RACINGModeName.FontWeight = FontWeights.Heavy;
                USERModeName.FontWeight = FontWeights.Heavy;
                STDModeName.FontWeight = FontWeights.Heavy;
                DarkModeName.FontWeight = FontWeights.Heavy;
                NightModeName.FontWeight = FontWeights.Heavy;
                TheaterModeName.FontWeight = FontWeights.Heavy;
                GameModeName.FontWeight = FontWeights.Heavy;
                ReadingModeName.FontWeight = FontWeights.Heavy;
                HDRModeName.FontWeight = FontWeights.Heavy;
                NativeModeName.FontWeight = FontWeights.Heavy;
                AdobeRGBModeName.FontWeight = FontWeights.Heavy;
                BT2020ModeName.FontWeight = FontWeights.Heavy;
                DCIP3ModeName.FontWeight = FontWeights.Heavy;
                DICOMModeName.FontWeight = FontWeights.Heavy;
                Rec709ModeName.FontWeight = FontWeights.Heavy;
                User1ModeName.FontWeight = FontWeights.Heavy;
                User2ModeName.FontWeight = FontWeights.Heavy;
                User3ModeName.FontWeight = FontWeights.Heavy;

                LabelImage.FontWeight = FontWeights.Heavy;
                LabelColor.FontWeight = FontWeights.Heavy;
                ProArtLabelImage.FontWeight = FontWeights.Heavy;
                ProArtLabelColor.FontWeight = FontWeights.Heavy;
                ProArtGainLabel.FontWeight = FontWeights.Heavy;
                ProArtOffsetLabel.FontWeight = FontWeights.Heavy;
                ProArtBlackLevelLabel.FontWeight = FontWeights.Heavy;

                AiModeName.FontWeight = FontWeights.Heavy;
            }
            else
            {
                DisplayModeLabel.FontWeight = FontWeights.Medium;

                RTSModeName.FontWeight = FontWeights.Medium;
                RTSModeName.FontWeight = FontWeights.Medium;
                FPSModeName.FontWeight = FontWeights.Medium;
                CinemaModeName.FontWeight = FontWeights.Medium;
                MOBAModeName.FontWeight = FontWeights.Medium;
                SceneryModeName.FontWeight = FontWeights.Medium;
                sRGBModeName.FontWeight = FontWeights.Medium;
                RACINGModeName.FontWeight = FontWeights.Medium;
                USERModeName.FontWeight = FontWeights.Medium;
                STDModeName.FontWeight = FontWeights.Medium;
                DarkModeName.FontWeight = FontWeights.Medium;
                NightModeName.FontWeight = FontWeights.Medium;
                TheaterModeName.FontWeight = FontWeights.Medium;
                GameModeName.FontWeight = FontWeights.Medium;
                ReadingModeName.FontWeight = FontWeights.Medium;
                HDRModeName.FontWeight = FontWeights.Medium;
                NativeModeName.FontWeight = FontWeights.Medium;
                AdobeRGBModeName.FontWeight = FontWeights.Medium;
                BT2020ModeName.FontWeight = FontWeights.Medium;
                DCIP3ModeName.FontWeight = FontWeights.Medium;
                DICOMModeName.FontWeight = FontWeights.Medium;
                Rec709ModeName.FontWeight = FontWeights.Medium;
                User1ModeName.FontWeight = FontWeights.Medium;
                User2ModeName.FontWeight = FontWeights.Medium;
                User3ModeName.FontWeight = FontWeights.Medium;

                LabelImage.FontWeight = FontWeights.Medium;
                LabelColor.FontWeight = FontWeights.Medium;
                ProArtLabelImage.FontWeight = FontWeights.Medium;
                ProArtLabelColor.FontWeight = FontWeights.Medium;
                ProArtGainLabel.FontWeight = FontWeights.Medium;
                ProArtOffsetLabel.FontWeight = FontWeights.Medium;
                ProArtBlackLevelLabel.FontWeight = FontWeights.Medium;

                AiModeName.FontWeight = FontWeights.Medium;
            }
        }

        /// <summary>
        /// Rebuilds the item lists of the settings combo boxes so strings from
        /// DeviceLanguageDictionary appear in the current language. The selected indices are read
        /// before any list is replaced, then written back after each new ItemsSource is bound. Most
        /// combos get their old index back. AceColorRichnessCombo is always reset to 0, and
        /// DefaultModeCombo gets a new list with no index set here. Dictionary values are read with
        /// 'as string', so a value that is not a string becomes null content instead of throwing.
        /// </summary>
        private void SetComboBoxLanguage()
        {
            string text = null;
            var newItemsSource1 = new List<string>();
            var newItemsSource2 = new List<string>();
            var newItemsSource3 = new List<string>();
            var newItemsSource4 = new List<string>();
            var newItemsSource5 = new List<string>();
            var newItemsSource6 = new List<string>();
            var newItemsSource7 = new List<string>();
            var newItemsSource8 = new List<string>();
            //And we need a regenerated list of the ComboBoxItems too. One per ComboBox.
            List<ComboBoxItem> comboBoxItems1 = new List<ComboBoxItem>();
            List<ComboBoxItem> comboBoxItems2 = new List<ComboBoxItem>();
            List<ComboBoxItem> comboBoxItems3 = new List<ComboBoxItem>();
            List<ComboBoxItem> comboBoxItems4 = new List<ComboBoxItem>();

            // Capture every index before the first ItemsSource assignment, because replacing a
            // combo's items can clear its selection and the old position would then be lost.
            int rotationIndex = RotationCombo.SelectedIndex;
            int proArtRotationIndex = ProArtRotationCombo.SelectedIndex;
            int gamingColorTempIndex = GamingColorTempCombo.SelectedIndex;
            int colorTempIndex = ColorTempCombo.SelectedIndex;
            int proArtColorTempIndex = ProArtColorTempCombo.SelectedIndex;
            int proArtGammaIndex = ProArtGammaCombo.SelectedIndex;
            int proArtBacklightIndex = ProArtBacklightCombo.SelectedIndex;
            int proArtInputRangeIndex = ProArtInputRangeCombo.SelectedIndex;


            // Reset comboBox item for gamma1 setting
            newItemsSource5.Clear();
            // Gamma values are literal text and are not translated. The five entries take indices
            // 0 through 4.
            newItemsSource5.Add("1.8");
            newItemsSource5.Add("2.0");
            newItemsSource5.Add("2.2");
            newItemsSource5.Add("2.4");
            newItemsSource5.Add("2.6");

            List<ComboBoxItem> comboBoxItems5 = new List<ComboBoxItem>();
            //Now I fill a collections with a new set of ComboBoxItems using the updated list of strings.
            foreach (string item in newItemsSource5)
            {
                // Each entry is wrapped in its own ComboBoxItem with IsEnabled true, so the list
                // holds ready-made containers instead of plain strings.
                ComboBoxItem cbi = new ComboBoxItem
                {
                    Content = item,
                    IsEnabled = true,
                };
                comboBoxItems5.Add(cbi);
            }
            ProArtGammaCombo.ItemsSource = comboBoxItems5;
            ProArtGammaCombo.SelectedIndex = proArtGammaIndex;

            // A ComboBoxItem is a WPF element and can belong to only one items control, so the
            // same five strings are wrapped again in new items for GammaCombo rather than sharing
            // comboBoxItems5.
            List<ComboBoxItem> comboBoxItem6 = new List<ComboBoxItem>();
            foreach (string item in newItemsSource5)
            {
                ComboBoxItem cbi = new ComboBoxItem
                {
                    Content = item,
                    IsEnabled = true,
                };
                comboBoxItem6.Add(cbi);
            }
            GammaCombo.ItemsSource = comboBoxItem6;
            GammaCombo.SelectedIndex = proArtGammaIndex;

            // Three localized colour richness options. The selection below is set to the first
            // entry rather than restored, so after a language change this combo shows option 0
            // until other code sets it.
            var comboBoxItemsRealFps = new List<ComboBoxItem>
            {
                new ComboBoxItem
                {
                    Content = DeviceStatus.DeviceLanguageDictionary["WideGamut_String"] as string,
                    IsEnabled = true
                },
                new ComboBoxItem
                {
                    Content = DeviceStatus.DeviceLanguageDictionary["AceColorRichnessNatural_String"] as string,
                    IsEnabled = true
                },
                new ComboBoxItem
                {
                    Content = DeviceStatus.DeviceLanguageDictionary["AceColorRichnessVivid_String"] as string,
                    IsEnabled = true
                }
            };
            AceColorRichnessCombo.ItemsSource = comboBoxItemsRealFps;
            AceColorRichnessCombo.SelectedIndex = 0;

            // Five localized level labels, bound as ComboBoxItems at indices 0 through 4.
            var aceGammaLevels = new List<string>()
            {
                DeviceStatus.DeviceLanguageDictionary["Level1_String"] as string,
                DeviceStatus.DeviceLanguageDictionary["Level2_String"] as string,
                DeviceStatus.DeviceLanguageDictionary["Level3_String"] as string,
                DeviceStatus.DeviceLanguageDictionary["Level4_String"] as string,
                DeviceStatus.DeviceLanguageDictionary["Level5_String"] as string
            };
            var comboBoxItemsAceGamma = new List<ComboBoxItem>();
            foreach (string item in aceGammaLevels)
            {
                var cbi = new ComboBoxItem
                {
                    Content = item,
                    IsEnabled = true
                };
                comboBoxItemsAceGamma.Add(cbi);
            }
            AceGammaCombo.ItemsSource = comboBoxItemsAceGamma;
            AceGammaCombo.SelectedIndex = proArtGammaIndex;

            // ProArt Backlight Contrast
            newItemsSource6.Clear();
            // Backlight options are bound as plain strings, so WPF creates the containers itself.
            // Normal is index 0 and deep is index 1.
            text = DeviceStatus.DeviceLanguageDictionary["NormalLevel_String"] as string;
            newItemsSource6.Add(text);
            text = DeviceStatus.DeviceLanguageDictionary["DeepLevel_String"] as string;
            newItemsSource6.Add(text);
            ProArtBacklightCombo.ItemsSource = newItemsSource6;
            ProArtBacklightCombo.SelectedIndex = proArtBacklightIndex;

            // ProArt Input Range
            newItemsSource7.Clear();
            // Input range has five entries. Auto is index 0, full is 1, the two limited ranges are
            // 2 and 3, and SDI full is 4.
            text = DeviceStatus.DeviceLanguageDictionary["Auto_String"] as string;
            newItemsSource7.Add(text);
            text = DeviceStatus.DeviceLanguageDictionary["Full_String"] as string;
            newItemsSource7.Add(text);
            text = DeviceStatus.DeviceLanguageDictionary["Limited235_String"] as string;
            newItemsSource7.Add(text);
            text = DeviceStatus.DeviceLanguageDictionary["Limited254_String"] as string;
            newItemsSource7.Add(text);
            text = DeviceStatus.DeviceLanguageDictionary["SDIFull_String"] as string;
            newItemsSource7.Add(text);

            foreach (string item in newItemsSource7)
            {
                ComboBoxItem cbi = new ComboBoxItem
                {
                    Content = item,
                    IsEnabled = true,
                };
                comboBoxItems3.Add(cbi);
            }
            ProArtInputRangeCombo.ItemsSource = comboBoxItems3;
            ProArtInputRangeCombo.SelectedIndex = proArtInputRangeIndex;

            // ScreenRotation setting
            newItemsSource1.Clear();
            // Rotation degrees are literal text at indices 0 to 3, and the localized automatic
            // entry is index 4. An orientation index of 2, for example, selects "180".
            newItemsSource1.Add("0");
            newItemsSource1.Add("90");
            newItemsSource1.Add("180");
            newItemsSource1.Add("270");
            text = DeviceStatus.DeviceLanguageDictionary["Auto_String"] as string;
            newItemsSource1.Add(text);
            // The flag marks the rotation changes below as made by this method. The finally block
            // clears it even if a binding or index assignment throws, so it cannot stay set after
            // this method returns.
            isUpdatingRotationSelection = true;
            try
            {
                // Both rotation combos are bound to the same list instance. The list holds plain
                // strings, not UI elements, so one list can serve two controls.
                RotationCombo.ItemsSource = newItemsSource1;
                ProArtRotationCombo.ItemsSource = newItemsSource1;

                // Portable devices restore RotationCombo and ProArt devices restore
                // ProArtRotationCombo from saved user variables rather than from the captured
                // index. In those two branches the other rotation combo gets no index written.
                if (DeviceStatus.Series == ProductLine.Portable)
                {
                    RotationCombo.SelectedIndex = UserVariables.UOrientation;
                }
                else if (DeviceStatus.Series == ProductLine.ProArt)
                {
                    ProArtRotationCombo.SelectedIndex = UserVariables.UProArtOrientation;
                }
                else
                {
                    RotationCombo.SelectedIndex = rotationIndex;
                    ProArtRotationCombo.SelectedIndex = proArtRotationIndex;
                }
            }
            finally
            {
                isUpdatingRotationSelection = false;
            }


            // Reset comboBoxItem for the Gaming Color Temp
            newItemsSource2.Clear();
            // Eight gaming temperature entries: seven literal Kelvin values at indices 0 to 6 and
            // the localized user entry at index 7. Index 2 is 6500K, the value SetColorTempGroup
            // selects when it disables the group outside power saving and HDR.
            newItemsSource2.Add("4000K");
            newItemsSource2.Add("5000K");
            newItemsSource2.Add("6500K");
            newItemsSource2.Add("7500K");
            newItemsSource2.Add("8200K");
            newItemsSource2.Add("9300K");
            newItemsSource2.Add("10000K");
            text = DeviceStatus.DeviceLanguageDictionary["User_String"] as string;
            newItemsSource2.Add(text);
            foreach (string item in newItemsSource2)
            {
                ComboBoxItem cbi = new ComboBoxItem
                {
                    Content = item,
                    IsEnabled = true,
                };
                comboBoxItems1.Add(cbi);
            }
            GamingColorTempCombo.ItemsSource = comboBoxItems1;
            GamingColorTempCombo.SelectedIndex = gamingColorTempIndex;

            // Reset comboBoxItem for ProArt Color Temp
            newItemsSource8.Clear();
            // Seven ProArt temperature entries with no translated text. Index 2 is 6500K, which
            // SetColorTempGroup forces when it disables the ProArt group outside power saving and
            // HDR.
            newItemsSource8.Add("5000K");
            newItemsSource8.Add("5500K");
            newItemsSource8.Add("6500K");
            newItemsSource8.Add("7500K");
            newItemsSource8.Add("9300K");
            newItemsSource8.Add("P3-Theater");
            newItemsSource8.Add("M Model");
            foreach (string item in newItemsSource8)
            {
                ComboBoxItem cbi = new ComboBoxItem
                {
                    Content = item,
                    IsEnabled = true,
                };
                comboBoxItems4.Add(cbi);
            }
            ProArtColorTempCombo.ItemsSource = comboBoxItems4;
            ProArtColorTempCombo.SelectedIndex = proArtColorTempIndex;

            // Reset comboBoxItem for the Classic Color Temp
            newItemsSource3.Clear();
            // Four localized entries at indices 0 to 3: cool, normal, warm and user. These are
            // bound as plain strings, unlike the gaming list above, which uses ComboBoxItems.
            text = DeviceStatus.DeviceLanguageDictionary["Cool_String"] as string;
            newItemsSource3.Add(text);
            text = DeviceStatus.DeviceLanguageDictionary["Normal_String"] as string;
            newItemsSource3.Add(text);
            text = DeviceStatus.DeviceLanguageDictionary["Warm_String"] as string;
            newItemsSource3.Add(text);
            text = DeviceStatus.DeviceLanguageDictionary["User_String"] as string;
            newItemsSource3.Add(text);
            ColorTempCombo.ItemsSource = newItemsSource3;
            ColorTempCombo.SelectedIndex = colorTempIndex;


            // Reset comboBoxItem for the DefaultmodeCombo
            if (DeviceStatus.Series == ProductLine.Gaming)
            {
                newItemsSource4.Clear();
                newItemsSource4.Add("RTS/RPG");
                newItemsSource4.Add("FPS");
                text = DeviceStatus.DeviceLanguageDictionary["CinemaMode_String"] as string;
                newItemsSource4.Add(text);
                text = DeviceStatus.DeviceLanguageDictionary["SceneryMode_String"] as string;
                newItemsSource4.Add(text);
                text = DeviceStatus.DeviceLanguageDictionary["RACING_String"] as string;
                newItemsSource4.Add(text);
                text = DeviceStatus.DeviceLanguageDictionary["AiOfficeMode_String"] as string;
                newItemsSource4.Add(text);
                text = DeviceStatus.DeviceLanguageDictionary["MOBAMode_String"] as string;
                newItemsSource4.Add(text);
                text = DeviceStatus.DeviceLanguageDictionary["USERMode_String"] as string;
                newItemsSource4.Add(text);
            }
            else if (DeviceStatus.Series == ProductLine.Ace)
            {
                newItemsSource4.Clear();
                newItemsSource4.Add("FPS 1");
                newItemsSource4.Add("FPS 2");
                newItemsSource4.Add("FPS 3");
                newItemsSource4.Add("sRGB Cal.");
                text = DeviceStatus.DeviceLanguageDictionary["MOBAMode_String"] as string;
                newItemsSource4.Add(text);
                text = DeviceStatus.DeviceLanguageDictionary["USERMode_String"] as string;
                newItemsSource4.Add(text);
                text = DeviceStatus.DeviceLanguageDictionary["User2Mode_String"] as string;
                newItemsSource4.Add(text);
                text = DeviceStatus.DeviceLanguageDictionary["User3Mode_String"] as string;
                newItemsSource4.Add(text);
            }
            else if (DeviceStatus.Series == ProductLine.MainStream || DeviceStatus.Series == ProductLine.Portable)
            {
                newItemsSource4.Clear();
                text = DeviceStatus.DeviceLanguageDictionary["STDMode_String"] as string;
                newItemsSource4.Add(text);
                text = DeviceStatus.DeviceLanguageDictionary["ReadingMode_String"] as string;
                newItemsSource4.Add(text);
                text = DeviceStatus.DeviceLanguageDictionary["TheaterMode_String"] as string;
                newItemsSource4.Add(text);
                text = DeviceStatus.DeviceLanguageDictionary["SceneryMBMode_String"] as string;
                newItemsSource4.Add(text);
                text = DeviceStatus.DeviceLanguageDictionary["GameMode_String"] as string;
                newItemsSource4.Add(text);
                text = DeviceStatus.DeviceLanguageDictionary["sRGB_String"] as string;
                newItemsSource4.Add(text);
                text = DeviceStatus.DeviceLanguageDictionary["DarkMode_String"] as string;
                newItemsSource4.Add(text);
                text = DeviceStatus.DeviceLanguageDictionary["NightMode_String"] as string;
                newItemsSource4.Add(text);
            }
            else if (DeviceStatus.Series == ProductLine.ProArt)
            {
                newItemsSource4.Clear();
                text = DeviceStatus.DeviceLanguageDictionary["NativeMode_String"] as string;
                newItemsSource4.Add(text);
                text = DeviceStatus.DeviceLanguageDictionary["sRGB_String"] as string;
                newItemsSource4.Add(text);
                text = DeviceStatus.DeviceLanguageDictionary["ARGBMode_String"] as string;
                newItemsSource4.Add(text);
                text = DeviceStatus.DeviceLanguageDictionary["Rec2020Mode_String"] as string;
                newItemsSource4.Add(text);
                text = DeviceStatus.DeviceLanguageDictionary["DCIP3Mode_String"] as string;
                newItemsSource4.Add(text);
                text = DeviceStatus.DeviceLanguageDictionary["DICOMMode_String"] as string;
                newItemsSource4.Add(text);
                text = DeviceStatus.DeviceLanguageDictionary["Rec709Mode_String"] as string;
                newItemsSource4.Add(text);
                text = DeviceStatus.DeviceLanguageDictionary["User1Mode_String"] as string;
                newItemsSource4.Add(text);
                text = DeviceStatus.DeviceLanguageDictionary["User2Mode_String"] as string;
                newItemsSource4.Add(text);
                // ProArt has nine entries, User1 and User2 ending at index 8. User3 is added as a
                // tenth entry, index 9, only when IsProArtWithoutVSeries is true.
                if (DisplayVariables.IsProArtWithoutVSeries)
                {
                    text = DeviceStatus.DeviceLanguageDictionary["User3Mode_String"] as string;
                    newItemsSource4.Add(text);
                }
            }
            // The new list is bound without writing SelectedIndex, so any default mode selection
            // must be set elsewhere after this call.
            DefaultModeCombo.ItemsSource = newItemsSource4;
        }

        /// <summary>
        /// Stores the monitor handle that DiscoverMCA02Device passes to the dial control checks. It
        /// must be set before that method runs, or the checks read from whatever handle hMonitor
        /// held before.
        /// </summary>
        public void SetPresentMonitor(System.IntPtr monitor)
        {
            hMonitor = monitor;
        }

        /// <summary>
        /// With support, enables the mode and action buttons, may run the AI visual setup, and
        /// starts the input source pass until one pass completes. Without support, all disabling is
        /// left to isEnableGameVisual(false).
        /// </summary>
        public void SetSupportStatus(bool isSupport)
        {
            if (isSupport)
            {
                Cinema.IsEnabled = true;
                Scenery.IsEnabled = true;
                SRGB.IsEnabled = true;
                Racing.IsEnabled = true;
                RTS.IsEnabled = true;
                FPS.IsEnabled = true;
                MOBA.IsEnabled = true;

                // isAiVisualSetReadyForAce records whether the last AI setup ran for an Ace
                // device, and null means no setup has been recorded. If the series kind has
                // changed since then, the ready flag is cleared so the setup below runs again. For
                // example, a Gaming setup followed by a call for an Ace device resets the flag.
                Boolean aceSeriesLocal = (DeviceStatus.Series == ProductLine.Ace) ? true : false;
                if (isAiVisualSetReady && isAiVisualSetReadyForAce != null && isAiVisualSetReadyForAce != aceSeriesLocal)
                    isAiVisualSetReady = false;

                // Setup runs only for Gaming or Ace devices with AI mode enabled and the ready
                // flag false. Both flags are set before the work starts, so a later call skips the
                // setup even if a step below throws.
                if ((DeviceStatus.Series == ProductLine.Gaming || DeviceStatus.Series == ProductLine.Ace) && (isAIModeEnable && !isAiVisualSetReady))
                {
                    isAiVisualSetReady = true;
                    isAiVisualSetReadyForAce = aceSeriesLocal;
                    // Each setup creates a new AIEngineUpdater for this page.
                    // CheckAiEngineStatus's result is kept in hasNewAiEngineVersion and, together
                    // with aiEngineUpdater.IsAiEngineExist, decides whether the update prompt
                    // below is shown.
                    aiEngineUpdater = new AIEngineUpdater(this);
                    hasNewAiEngineVersion = CheckAiEngineStatus();
                    if (isAiEngineReady)
                    {
                        Ai.IsEnabled = true;
                    }

                    // User AI settings are loaded from JSON before RestartNewEngineProcedure runs,
                    // and the analysis checkbox is set up only after the update prompt check.
                    LoadUserAiSettingsFromJson();

                    RestartNewEngineProcedure();

                    Ai.IsEnabled = true;

                    if (aiEngineUpdater.IsAiEngineExist && hasNewAiEngineVersion)
                    {
                        ShowWindowToAskEngineUpdate(false);
                    }

                    InitialAIAnalysisCheckBox();
                    // The AppSync page is called only after it has been initialised. The 12u value
                    // here and the 13u value below are passed as given with the SetAiVisualOnOff
                    // name.
                    if (MainWindow.IspageAppSyncInitial)
                    {
                        mainWindow.CallFromPage(MainWindow.ControlBehavior.GameVisual, MainWindow.ControlBehavior.AppSync, 12u, 0, "SetAiVisualOnOff", "", true);
                    }
                }
                else if (DeviceStatus.Series != ProductLine.Gaming && MainWindow.IspageAppSyncInitial)
                {
                    // Reached for every series other than Gaming when the setup block did not run.
                    // This includes Ace with AI mode off or with setup already done, which then
                    // sends 13u instead of 12u.
                    mainWindow.CallFromPage(MainWindow.ControlBehavior.GameVisual, MainWindow.ControlBehavior.AppSync, 13u, 0, "SetAiVisualOnOff", "", true);
                }
                // On calls after the first setup the block above is skipped, so this re-enables
                // the Ai button for Gaming and Ace devices whose setup is already done.
                if ((DeviceStatus.Series == ProductLine.Gaming || DeviceStatus.Series == ProductLine.Ace) && (isAIModeEnable && isAiVisualSetReady))
                {
                    Ai.IsEnabled = true;
                }
                Reset.IsEnabled = true;
                Compare.IsEnabled = true;
                ApplyBtn.IsEnabled = true;
                Import.IsEnabled = true;
                Export.IsEnabled = true;

                // The input source pass repeats on each supported call until it completes once,
                // because only GetAllMonitorInputSource sets this flag.
                if (!IsGetAllMonitorInputStatus)
                {
                    GetAllMonitorInputSource();
                }
            }
            else
            {
                // Turning support off is done entirely by isEnableGameVisual. None of the AI flags
                // or the input source flag is reset here.
                isEnableGameVisual(false);
            }
        }

        /// <summary>
        /// Sends one monthly count event per supported monitor with its input source. ModelName and
        /// PhysicalMonitorHandles are indexed together and must have the same order and length. The done flag
        /// is set only when the loop ends without an exception. After a throw, the next
        /// SetSupportStatus call retries every monitor, and monitors already counted are sent
        /// again.
        /// </summary>
        private void GetAllMonitorInputSource()
        {//To get all monitors input source for recording on App to Pinpoint events.
            try
            {
                uint inputSourceValue = 0;
                uint maxValue = 0;
                string inputSource = null;
                ProductLine tempSeries = ProductLine.NONE;
                // The loop runs once per model name and uses the same index into
                // PhysicalMonitorHandles for the VCP read.
                for (int i = 0; i < DeviceInfo.ModelName.Count; i++)
                {
                    tempSeries = Utils.GetProductLine(DeviceInfo.ModelName[i]);

                    // Monitors with no product line or a light bar are skipped and produce no
                    // count event.
                    if (tempSeries == ProductLine.NONE || tempSeries == ProductLine.LightBar)
                    {
                        continue;
                    }

                    // Glasses always report USB-C 1 without any VCP read, so they add no retry
                    // delay.
                    if (tempSeries == ProductLine.Glasses)
                    {
                        inputSource = "USB-C 1";
                        AppEventManager.Instance.SendCountEvent(DateType.Month, tempSeries.ToString(), DeviceInfo.ModelName[i], "Input Source", inputSource);
                        Serilog.Log.Debug($"[DisplayWidgetCenter::GetAllMonitorInputSource] tempSeries: {tempSeries.ToString()} ,Input Source: {inputSource}");
                    }
                    else
                    {
                        // Up to four reads per monitor. The first runs at once and each retry
                        // sleeps Delay_Time on the calling thread first. A monitor that never
                        // answers costs three delays and sends no event, and the loop moves on to
                        // the next monitor.
                        for (int index = 0; index <= 3; index++)
                        {//ignore the first try order.
                            if (index > 0)
                            {
                                System.Threading.Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                            }

                            // inputSourceValue and maxValue are shared across all monitors and
                            // attempts. They are read only after a successful call and then
                            // converted to a name.
                            if (vcpAPI.GetInputSource(DeviceInfo.PhysicalMonitorHandles[i], ref inputSourceValue, ref maxValue))
                            {
                                // A code with no case in GetInputSourceByIndex gives null, and
                                // that null is sent as the event value.
                                inputSource = GetInputSourceByIndex(inputSourceValue);
                                AppEventManager.Instance.SendCountEvent(DateType.Month, tempSeries.ToString(), DeviceInfo.ModelName[i], "Input Source", inputSource);
                                Serilog.Log.Debug($"[DisplayWidgetCenter::GetAllMonitorInputSource] tempSeries: {tempSeries.ToString()} ,Input Source: {inputSource}");
                                break;
                            }
                        }
                    }
                }

                // Reached only when the whole loop finishes. Monitors skipped or never answering
                // still count as done.
                if (!IsGetAllMonitorInputStatus)
                {
                    IsGetAllMonitorInputStatus = true;
                }
            }
            catch (Exception e)
            {
                // The error is only logged. Because the done flag stays false, SetSupportStatus
                // tries the pass again on its next supported call.
                Serilog.Log.Error(e, "GetAllMonitorInputSource Error");
            }
        }

        /// <summary>
        /// Maps an input source code to a readable name through a fixed switch. For example, 0x11
        /// returns "HDMI 1" and 0x1A returns "USB-C 1". Any code without a case, such as 0 or
        /// anything above 0x1F, returns null, and callers pass that null on unchanged.
        /// </summary>
        private string GetInputSourceByIndex(uint index)
        {
            string result = null;
            switch (index)
            {
                case 0x01:
                    result = "Analog video 1";
                    break;
                case 0x02:
                    result = "Analog video 2";
                    break;
                case 0x03:
                    result = "Digital video 1";
                    break;
                case 0x04:
                    result = "Digital video 2";
                    break;
                case 0x05:
                    result = "Composite video 1";
                    break;
                case 0x06:
                    result = "Composite video 2";
                    break;
                case 0x07:
                    result = "S-video 1";
                    break;
                case 0x08:
                    result = "S-video 2";
                    break;
                case 0x09:
                    result = "Tuner 1";
                    break;
                case 0x0A:
                    result = "Tuner 2";
                    break;
                case 0x0B:
                    result = "Tuner 3";
                    break;
                case 0x0C:
                    result = "Component video 1";
                    break;
                case 0x0D:
                    result = "Component video 2";
                    break;
                case 0x0E:
                    result = "Component video 3";
                    break;
                case 0x0F:
                    result = "DisplayPort 1";
                    break;
                case 0x10:
                    result = "DisplayPort 2";
                    break;
                case 0x11:
                    result = "HDMI 1";
                    break;
                case 0x12:
                    result = "HDMI 2";
                    break;
                case 0x13:
                    result = "HDMI 3";
                    break;
                case 0x14:
                    result = "HDMI 4";
                    break;
                case 0x15:
                    result = "Thunderbolt 1";
                    break;
                case 0x16:
                    result = "Thunderbolt 2";
                    break;
                case 0x17:
                    result = "Thunderbolt 3";
                    break;
                case 0x18:
                    result = "Thunderbolt 4";
                    break;
                case 0x1A:
                    result = "USB-C 1";
                    break;
                case 0x1B:
                    result = "USB-C 2";
                    break;
                case 0x1C:
                    result = "USB-C 3";
                    break;
                case 0x1D:
                    result = "USB-C 4";
                    break;
                case 0x1E:
                    result = "SDI 1";
                    break;
                case 0x1F:
                    result = "SDI 2";
                    break;
            }
            return result;
        }

        private void DiscoverMCA02Device()
        {
            // The device name is cleaned by Utils.ExtractAndCleanString and upper-cased. It is
            // then compared exactly against three model names, so a name carrying any extra text
            // matches none of them and the dial check is skipped.
            string colorName = Utils.ExtractAndCleanString(DeviceStatus.DeviceName).ToUpper();

            // MCA02 Support calibration model variant_1
            if (colorName == "PA27JCV" || colorName == "PA32QCV" || colorName == "PA32UCDM")
            {
                // Uses the handle stored by SetPresentMonitor, not one looked up from the name.
                CheckSetDialControlMode(hMonitor);
            }
        }

        /// <summary>
        /// Writes PC mode only when the monitor reports holding dial control, so a monitor already
        /// in PC mode or reporting 0xFE in the low byte of max gets no write. The write result is
        /// not checked.
        /// </summary>
        private void CheckSetDialControlMode(IntPtr ptr)
        {
            if (IsDialControlledByMonitor(ptr))
            {
                SetDialControlModeToPC(ptr);
            }
        }

        /// <summary>
        /// Reads the calibration control mode up to four times, waiting Delay_Time before each
        /// retry and stopping at the first success. If every read fails and value and max are left
        /// at 0, the max test below fails and the result is false. Because of this, a monitor that
        /// never answers is never switched.
        /// </summary>
        private bool IsDialControlledByMonitor(IntPtr ptr)
        {
            uint value = 0;
            uint max = 0;

            // Retries block the calling thread, so a silent monitor costs three Delay_Time waits
            // before this method returns.
            for (int index = 0; index <= 3; index++)
            {//ignore the first try order.
                if (index > 0)
                {
                    System.Threading.Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                }

                if (vcpAPI.GetCaliCtrlOControlMode(ptr, ref value, ref max)) break;
            }

            // A low byte of 0xFE in max returns false before value is examined. For example, max
            // 0x01FE gives false whatever value holds.
            if ((max & 0xFF) == 0xFE)
            {
                return false;
            }

            // Only the low byte of value counts, and max must be exactly 0x0101, the same value
            // SetDialControlModeToPC writes. For example, value 0x0102 masks to 0x02 and returns
            // true when max is 0x0101. Value 0x0101 masks to 0x01 and returns false.
            value &= 0xFF;

            // if value = 1, it means not controlled by monitor.
            if ((value != 0x01) && (max == 0x0101))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Writes 0x0101, the same max value IsDialControlledByMonitor requires. It returns the VCP
        /// call's success flag.
        /// </summary>
        private bool SetDialControlModeToPC(IntPtr ptr)
        {
            return vcpAPI.SetCaliCtrlOControlMode(ptr, 0x0101); // PC mode
        }

        // The frame rate boost and colour temperature groups: enable or lock their controls.
        public void GetSetFrameRateBoostGroup(bool isEnable)
        {
            // Enabling frame rate boost first turns the ASCR group off through SetASCRGroup(false)
            // and hides the ASCR label, checkbox and status. Disabling only greys the two boost
            // controls and leaves the ASCR controls hidden, so nothing here shows them again.
            if (isEnable == true)
            {
                SetASCRGroup(false);
                ASCRLabel.Visibility = Visibility.Hidden;
                ASCRCB_STD.Visibility = Visibility.Hidden;
                ASCRStatus.Visibility = Visibility.Hidden;
                FrameRateBoostLabel.IsEnabled = true;
                FrameRateBoostCB.IsEnabled = true;
            }
            else
            {
                FrameRateBoostLabel.IsEnabled = false;
                FrameRateBoostCB.IsEnabled = false;
            }
        }

        /// <summary>
        /// ProArt devices use a single temperature combo, and other series choose between the
        /// gaming and classic combos. Enabling sets a foreground for the current theme. Disabling
        /// forces a selection, disables the combo and paints it grey (#5e5e5e).
        /// </summary>
        public void SetColorTempGroup(bool isEnable)
        {
            if (DeviceStatus.Series == ProductLine.ProArt) //ProArt
            {
                if (isEnable == true)
                {
                    ProArtColorTempLabel.IsEnabled = true;
                    ProArtColorTempCombo.IsEnabled = true;
                    // Themes other than Light, Standard and ProArt leave the foreground unchanged,
                    // so a combo greyed by an earlier disable stays grey after it is enabled
                    // again.
                    if (DeviceStatus.DeviceTheme == ThemeStyle.Light)
                    {
                        ProArtColorTempCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                    {
                        ProArtColorTempCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                    {
                        ProArtColorTempCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ebebeb"));
                    }
                }
                else
                {
                    ProArtColorTempLabel.IsEnabled = false;
                    // In power saving or HDR the combo shows CurrentSettings.ColorTemp cast to an
                    // index. Otherwise it shows index 2, which is 6500K in the ProArt list built
                    // by SetComboBoxLanguage.
                    if (DisplayVariables.IsPowerSavingMode || DisplayVariables.IsEnableHDR)
                    {
                        ProArtColorTempCombo.SelectedIndex = (int)CurrentSettings.ColorTemp;
                    }
                    else
                    {
                        ProArtColorTempCombo.SelectedIndex = 2;
                    }
                    ProArtColorTempCombo.IsEnabled = false;
                    ProArtColorTempCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#5e5e5e"));
                }
            }
            else //Standard
            {
                if (isEnable == true)
                {
                    // Gaming devices whose upper-cased name contains "VG" use the classic combo,
                    // other Gaming devices use the gaming combo, and every other series uses the
                    // classic one. In each case exactly one of the two combos ends up enabled.
                    if (DeviceStatus.Series == ProductLine.Gaming)
                    {
                        if (DeviceStatus.DeviceName.ToUpper().Contains("VG"))
                        {
                            GamingColorTempCombo.IsEnabled = false;
                            ColorTempCombo.IsEnabled = true;
                        }
                        else
                        {
                            GamingColorTempCombo.IsEnabled = true;
                            ColorTempCombo.IsEnabled = false;
                        }
                        ColorTempLabel.IsEnabled = true;
                    }
                    else
                    {
                        GamingColorTempCombo.IsEnabled = false;
                        ColorTempCombo.IsEnabled = true;
                        ColorTempLabel.IsEnabled = true;
                    }
                    // Both foregrounds are set for the theme, including the combo that was just
                    // disabled. Its text colour is then the theme colour rather than grey.
                    if (DeviceStatus.DeviceTheme == ThemeStyle.Light)
                    {
                        GamingColorTempCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                        ColorTempCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                    {
                        GamingColorTempCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                        ColorTempCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                    {
                        GamingColorTempCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ebebeb"));
                        ColorTempCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ebebeb"));
                    }
                }
                else
                {
                    ColorTempLabel.IsEnabled = false;
                    // The same index goes to both combos although their lists differ. Index 2 is
                    // 6500K in the gaming list and warm in the classic list, and a ColorTemp value
                    // past a list's end selects nothing in that combo.
                    if (DisplayVariables.IsPowerSavingMode || DisplayVariables.IsEnableHDR)
                    {
                        GamingColorTempCombo.SelectedIndex = (int)CurrentSettings.ColorTemp;
                        ColorTempCombo.SelectedIndex = (int)CurrentSettings.ColorTemp;
                    }
                    else
                    {
                        GamingColorTempCombo.SelectedIndex = 2;
                        ColorTempCombo.SelectedIndex = 2;
                    }
                    // Only the combo used by this device is disabled and greyed here. The other
                    // combo keeps its current state and foreground.
                    if (DeviceStatus.Series == ProductLine.Gaming)
                    {
                        if (DeviceStatus.DeviceName.ToUpper().Contains("VG"))
                        {
                            ColorTempCombo.IsEnabled = false;
                            ColorTempCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#5e5e5e"));
                        }
                        else
                        {
                            GamingColorTempCombo.IsEnabled = false;
                            GamingColorTempCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#5e5e5e"));
                        }
                    }
                    else
                    {
                        ColorTempCombo.IsEnabled = false;
                        ColorTempCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#5e5e5e"));
                    }
                }
            }
        }
    }
}
