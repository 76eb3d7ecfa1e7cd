/*
 * Builds the localized text and choices of the GameVisual page, prepares the page when a display
 * is marked as supported, and reads hardware state over the monitor control calls in vcpAPI.
 * SetLanguageAndStringUI rebuilds every combo list from DeviceStatus.DeviceLanguageDictionary and
 * then sets label font sizes by language code. SetSupportStatus turns controls on, runs the
 * one-time AI setup for Gaming displays, and gathers the input source of each attached display
 * once per successful pass. LoadStatus lays out icons and scroll arrows by product line, HDR state
 * and power source, and loads the mode when the VCP or debug flag allows it. SetPresentMonitor
 * stores the handle that DiscoverMCA02Device later passes to the dial-control check.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Serilog;


namespace DisplayWidgetCenter
{
    /// <summary>
    /// GameVisualPage.xaml 的互動邏輯
    /// </summary>
    public partial class GameVisualPage : BasePage
    {
        #region Fucntion private
        /// <summary>
        /// Rebuilds the item lists of every settings combo in the current language while keeping
        /// each combo's selection. Each list is a new instance, so a combo gets a fresh ItemsSource
        /// on every call. DefaultModeCombo is filled by product line and its selection is not
        /// restored here. Rotation selection comes from the user orientation settings rather than
        /// from the saved index.
        /// </summary>
        private void SetComboBoxLanguage()
        {
            string combobox = null;
            IList<string> ShadowBoostName  = new List<string>();
            IList<string> RotationName  = new List<string>();
            IList<string> GamingColorTempName  = new List<string>();
            IList<string> ColorTempName  = new List<string>();
            IList<string> ProArtColorTempName  = new List<string>();
            IList<string> ProArtGammaName  = new List<string>();
            IList<string> ProArtBacklightName  = new List<string>();
            IList<string> ProArtInputRangeName  = new List<string>();
            IList<string> SupportModeList   = new List<string>();
            List<ComboBoxItem> item_ProArtModeList = new List<ComboBoxItem>();
            List<ComboBoxItem> item_ProArtInputRangeList = new List<ComboBoxItem>();
            List<ComboBoxItem> item_ProArtGammaList = new List<ComboBoxItem>();
            List<ComboBoxItem> item_gameModeList = new List<ComboBoxItem>();
            // Indices are read before any ItemsSource is replaced and written back after each
            // rebind, so a language switch keeps the same choice by position. For example, Level2
            // at index 2 stays selected as index 2 in the new language. This only holds while
            // every list keeps the same length and order.
            int ShadowBoostNameIndex = ShadowBoostCombo.SelectedIndex;
            int RotationNameIndex = RotationCombo.SelectedIndex;
            int GamingColorTempIndex = GamingColorTempCombo.SelectedIndex;
            int ColorTempIndex = ColorTempCombo.SelectedIndex;
            int ProArtColorTempIndex = ProArtColorTempCombo.SelectedIndex;
            int ProArtGammaIndex = ProArtGammaCombo.SelectedIndex;
            int ProArtBacklightIndex = ProArtBacklightCombo.SelectedIndex;
            int ProArtInputRangeIndex = ProArtInputRangeCombo.SelectedIndex;

            #region ShadowBoostCombo
            ShadowBoostName.Clear();
            combobox = DeviceStatus.DeviceLanguageDictionary["OFF_String"] as string;
            ShadowBoostName.Add(combobox);
            combobox = DeviceStatus.DeviceLanguageDictionary["Level1_String"] as string;
            ShadowBoostName.Add(combobox);
            combobox = DeviceStatus.DeviceLanguageDictionary["Level2_String"] as string;
            ShadowBoostName.Add(combobox);
            combobox = DeviceStatus.DeviceLanguageDictionary["Level3_String"] as string;
            ShadowBoostName.Add(combobox);
            // The fifth Shadow Boost entry is a fixed literal and does not change with the
            // language; every other entry comes from the language dictionary.
            combobox = "Dynamic Adjustment";
            ShadowBoostName.Add(combobox);

            // Each name is wrapped in its own ComboBoxItem, so the combo holds separate item
            // controls rather than bare strings. The Gamma, Input Range and ProArt color
            // temperature lists are built the same way.
            foreach (string name in ShadowBoostName)
            {
                ComboBoxItem item = new ComboBoxItem
                {
                    Content = name,
                    IsEnabled = true
                };
                item_gameModeList.Add(item);
            }
            ShadowBoostCombo.ItemsSource = item_gameModeList;
            ShadowBoostCombo.SelectedIndex = ShadowBoostNameIndex;
            #endregion

            #region ProArtGammaCombo
            ProArtGammaName.Clear();
            ProArtGammaName.Add("1.8");
            ProArtGammaName.Add("2.0");
            ProArtGammaName.Add("2.2");
            ProArtGammaName.Add("2.4");
            ProArtGammaName.Add("2.6");

            foreach (string name in ProArtGammaName)
            {
                ComboBoxItem item = new ComboBoxItem
                {
                    Content = name,
                    IsEnabled = true
                };
                item_ProArtGammaList.Add(item);
            }
            ProArtGammaCombo.ItemsSource = item_ProArtGammaList;
            ProArtGammaCombo.SelectedIndex = ProArtGammaIndex;
            #endregion

            #region ProArtBacklightCombo
            ProArtBacklightName.Clear();
            combobox = DeviceStatus.DeviceLanguageDictionary["NormalLevel_String"] as string;
            ProArtBacklightName.Add(combobox);
            combobox = DeviceStatus.DeviceLanguageDictionary["DeepLevel_String"] as string;
            ProArtBacklightName.Add(combobox);
            // Backlight, Rotation and both gaming and general color temperature combos bind the
            // string list directly, so their items are strings and not ComboBoxItem objects.
            ProArtBacklightCombo.ItemsSource = ProArtBacklightName;
            ProArtBacklightCombo.SelectedIndex = ProArtBacklightIndex;
            #endregion

            #region ProArtInputRangeCombo
            ProArtInputRangeName.Clear();
            combobox = DeviceStatus.DeviceLanguageDictionary["Auto_String"] as string;
            ProArtInputRangeName.Add(combobox);
            combobox = DeviceStatus.DeviceLanguageDictionary["Full_String"] as string;
            ProArtInputRangeName.Add(combobox);
            combobox = DeviceStatus.DeviceLanguageDictionary["Limited235_String"] as string;
            ProArtInputRangeName.Add(combobox);
            combobox = DeviceStatus.DeviceLanguageDictionary["Limited254_String"] as string;
            ProArtInputRangeName.Add(combobox);
            combobox = DeviceStatus.DeviceLanguageDictionary["SDIFull_String"] as string;
            ProArtInputRangeName.Add(combobox);

            foreach (string name in ProArtInputRangeName)
            {
                ComboBoxItem item = new ComboBoxItem
                {
                    Content = name,
                    IsEnabled = true
                };
                item_ProArtInputRangeList.Add(item);
            }
            ProArtInputRangeCombo.ItemsSource = item_ProArtInputRangeList;
            ProArtInputRangeCombo.SelectedIndex = ProArtInputRangeIndex;
            #endregion

            // Rotation holds five entries: four fixed angles by index 0 to 3 and a localized Auto
            // entry at index 4.
            RotationName.Clear();
            RotationName.Add("0");
            RotationName.Add("90");
            RotationName.Add("180");
            RotationName.Add("270");
            combobox = DeviceStatus.DeviceLanguageDictionary["Auto_String"] as string;
            RotationName.Add(combobox);
            RotationCombo.ItemsSource = RotationName;
            // Both rotation combos are bound to the same list instance, so they always show the
            // same entries.
            ProArtRotationCombo.ItemsSource = RotationName;
            // A Portable display takes its selection from UserVariables.UOrientation, and a ProArt
            // display takes it from UserVariables.UProArtOrientation. Each is set only when the
            // current index differs.
            if (DeviceStatus.Series == ProductLine.Portable && RotationCombo.SelectedIndex != UserVariables.UOrientation)
            {
                RotationCombo.SelectedIndex = UserVariables.UOrientation;
            }
            else if (DeviceStatus.Series == ProductLine.ProArt && ProArtRotationCombo.SelectedIndex != UserVariables.UProArtOrientation)
            {
                ProArtRotationCombo.SelectedIndex = UserVariables.UProArtOrientation;
            }
            else
            {
                // Any other case lands here, including every other product line and a Portable or
                // ProArt combo whose index already matches. In these cases RotationCombo is set to
                // index 0, the first angle entry.
                RotationCombo.SelectedIndex = 0;
            }

            #region GamingColorTempCombo
            GamingColorTempName.Clear();
            GamingColorTempName.Add("4000K");
            GamingColorTempName.Add("5000K");
            GamingColorTempName.Add("6500K");
            GamingColorTempName.Add("7500K");
            GamingColorTempName.Add("8200K");
            GamingColorTempName.Add("9300K");
            GamingColorTempName.Add("10000K");
            combobox = DeviceStatus.DeviceLanguageDictionary["User_String"] as string;
            GamingColorTempName.Add(combobox);
            GamingColorTempCombo.ItemsSource = GamingColorTempName;
            GamingColorTempCombo.SelectedIndex = GamingColorTempIndex;
            #endregion

            #region ProArtColorTempCombo
            ProArtColorTempName.Clear();
            ProArtColorTempName.Add("5000K");
            ProArtColorTempName.Add("5500K");
            ProArtColorTempName.Add("6500K");
            ProArtColorTempName.Add("7500K");
            ProArtColorTempName.Add("9300K");
            ProArtColorTempName.Add("P3-Theater");
            ProArtColorTempName.Add("M Model");

            foreach (string name in ProArtColorTempName)
            {
                ComboBoxItem item = new ComboBoxItem
                {
                    Content = name,
                    IsEnabled = true
                };
                item_ProArtModeList.Add(item);
            }
            ProArtColorTempCombo.ItemsSource = item_ProArtModeList;
            ProArtColorTempCombo.SelectedIndex = ProArtColorTempIndex;
            #endregion

            #region ColorTempCombo
            ColorTempName.Clear();
            combobox = DeviceStatus.DeviceLanguageDictionary["Cool_String"] as string;
            ColorTempName.Add(combobox);
            combobox = DeviceStatus.DeviceLanguageDictionary["Normal_String"] as string;
            ColorTempName.Add(combobox);
            combobox = DeviceStatus.DeviceLanguageDictionary["Warm_String"] as string;
            ColorTempName.Add(combobox);
            combobox = DeviceStatus.DeviceLanguageDictionary["User_String"] as string;
            ColorTempName.Add(combobox);
            ColorTempCombo.ItemsSource = ColorTempName;
            ColorTempCombo.SelectedIndex = ColorTempIndex;
            #endregion

            #region DefaultModeCombo
            // The list of default modes depends on the product line. Gaming and
            // MainStream/Portable each get eight entries, and ProArt gets nine or ten. Any other
            // product line leaves the list empty, so DefaultModeCombo shows no items.
            switch (DeviceStatus.Series)
            {
                case ProductLine.Gaming:
                    SupportModeList.Clear();
                    SupportModeList.Add("RTS/RPG");
                    SupportModeList.Add("FPS");
                    combobox = DeviceStatus.DeviceLanguageDictionary["CinemaMode_String"] as string;
                    SupportModeList.Add(combobox);
                    combobox = DeviceStatus.DeviceLanguageDictionary["SceneryMode_String"] as string;
                    SupportModeList.Add(combobox);
                    combobox = DeviceStatus.DeviceLanguageDictionary["RACING_String"] as string;
                    SupportModeList.Add(combobox);
                    combobox = DeviceStatus.DeviceLanguageDictionary["AiOfficeMode_String"] as string;
                    SupportModeList.Add(combobox);
                    combobox = DeviceStatus.DeviceLanguageDictionary["MOBAMode_String"] as string;
                    SupportModeList.Add(combobox);
                    combobox = DeviceStatus.DeviceLanguageDictionary["USERMode_String"] as string;
                    SupportModeList.Add(combobox);
                    break;
                case ProductLine.MainStream:
                case ProductLine.Portable:
                    SupportModeList.Clear();
                    combobox = DeviceStatus.DeviceLanguageDictionary["STDMode_String"] as string;
                    SupportModeList.Add(combobox);
                    combobox = DeviceStatus.DeviceLanguageDictionary["ReadingMode_String"] as string;
                    SupportModeList.Add(combobox);
                    combobox = DeviceStatus.DeviceLanguageDictionary["TheaterMode_String"] as string;
                    SupportModeList.Add(combobox);
                    combobox = DeviceStatus.DeviceLanguageDictionary["SceneryMBMode_String"] as string;
                    SupportModeList.Add(combobox);
                    combobox = DeviceStatus.DeviceLanguageDictionary["GameMode_String"] as string;
                    SupportModeList.Add(combobox);
                    combobox = DeviceStatus.DeviceLanguageDictionary["sRGB_String"] as string;
                    SupportModeList.Add(combobox);
                    combobox = DeviceStatus.DeviceLanguageDictionary["DarkMode_String"] as string;
                    SupportModeList.Add(combobox);
                    combobox = DeviceStatus.DeviceLanguageDictionary["NightMode_String"] as string;
                    SupportModeList.Add(combobox);
                    break;
                case ProductLine.ProArt:
                    SupportModeList.Clear();
                    combobox = DeviceStatus.DeviceLanguageDictionary["NativeMode_String"] as string;
                    SupportModeList.Add(combobox);
                    combobox = DeviceStatus.DeviceLanguageDictionary["sRGB_String"] as string;
                    SupportModeList.Add(combobox);
                    combobox = DeviceStatus.DeviceLanguageDictionary["ARGBMode_String"] as string;
                    SupportModeList.Add(combobox);
                    combobox = DeviceStatus.DeviceLanguageDictionary["Rec2020Mode_String"] as string;
                    SupportModeList.Add(combobox);
                    combobox = DeviceStatus.DeviceLanguageDictionary["DCIP3Mode_String"] as string;
                    SupportModeList.Add(combobox);
                    combobox = DeviceStatus.DeviceLanguageDictionary["DICOMMode_String"] as string;
                    SupportModeList.Add(combobox);
                    combobox = DeviceStatus.DeviceLanguageDictionary["Rec709Mode_String"] as string;
                    SupportModeList.Add(combobox);
                    combobox = DeviceStatus.DeviceLanguageDictionary["User1Mode_String"] as string;
                    SupportModeList.Add(combobox);
                    combobox = DeviceStatus.DeviceLanguageDictionary["User2Mode_String"] as string;
                    SupportModeList.Add(combobox);
                    // Only when DisplayVariables.IsProArtWithoutVSeries is set does ProArt get the
                    // tenth entry, User3.
                    if(DisplayVariables.IsProArtWithoutVSeries)
                    {
                        combobox = DeviceStatus.DeviceLanguageDictionary["User3Mode_String"] as string;
                        SupportModeList.Add(combobox);
                    }
                    break;
            }
            // No selected index is saved or restored for this combo, unlike the others above.
            DefaultModeCombo.ItemsSource = SupportModeList;
            #endregion
        }

        /// <summary>
        /// Stores the monitor handle in hMonitor. DiscoverMCA02Device reads this field, so it must
        /// be set before that check runs.
        /// </summary>
        public void SetPresentMonitor(IntPtr monitor)
        {
            this.hMonitor = monitor;
        }

        /// <summary>
        /// A true value enables the mode buttons and the Reset, Compare, Apply, Import and Export
        /// controls. It also runs the AI setup once and collects input sources if that has not yet
        /// succeeded. A false value passes everything to isEnableGameVisual(false).
        /// </summary>
        public void SetSupportStatus(bool isSupport)
        {
            #region Initialize GameVisual control and Language string set
            if (isSupport)
            {
                /* Normal control reset button and compare button and color temperature settings */
                Cinema.IsEnabled = true;
                Scenery.IsEnabled = true;
                SRGB.IsEnabled = true;
                Racing.IsEnabled = true;
                RTS.IsEnabled = true;
                FPS.IsEnabled = true;
                MOBA.IsEnabled = true;

                #region Initialize game visual page with Ai function.
                // The AI block runs only on a Gaming display with AI mode on and only the first
                // time. isAiVisualSetReady is set as the first step, so later calls skip the whole
                // block even if a later step throws.
                if ((DeviceStatus.Series == ProductLine.Gaming) && isAIModeEnable && !isAiVisualSetReady)
                {
                    // The flag is raised before the engine updater is created and the engine is
                    // checked. A repeated call while this block is running therefore cannot start
                    // a second setup.
                    isAiVisualSetReady = true;
                    aiEngineUpdater = new AIEngineUpdater(this);
                    hasNewAiEngineVersion = CheckAiEngineStatus();
                    if (isAiEngineReady)
                    {
                        Ai.IsEnabled = true;
                    }

                    LoadUserAiSettingsFromJson();

                    RestartNewEngineProcedure();

                    Ai.IsEnabled = true;

                    // The update prompt appears only when the updater reports an engine on disk
                    // and CheckAiEngineStatus found a newer version. The argument false is passed
                    // through to ShowWindowToAskEngineUpdate.
                    if (aiEngineUpdater.IsAiEngineExist && hasNewAiEngineVersion)
                    {
                        ShowWindowToAskEngineUpdate(false);
                    }

                    InitialAIAnalysisCheckBox();

                    // A Gaming display sends this AppSync call only during its first setup pass,
                    // because the else-if below excludes Gaming. Later calls for a Gaming display
                    // send nothing to AppSync from here.
                    if (MainWindow.IspageAppSyncInitial)
                    {
                        mainWindow.CallFromPage(MainWindow.ControlBehavior.GameVisual, MainWindow.ControlBehavior.AppSync, 12, 0, "SetAiVisualOnOff", "", true, false);
                    }
                }
                else if ((DeviceStatus.Series != ProductLine.Gaming) && MainWindow.IspageAppSyncInitial)
                {
                    // A non-Gaming display sends the same AppSync call on every supported pass,
                    // with 13 instead of 12 as the third argument.
                    mainWindow.CallFromPage(MainWindow.ControlBehavior.GameVisual, MainWindow.ControlBehavior.AppSync, 13, 0, "SetAiVisualOnOff", "", true, false);
                }

                #endregion

                Reset.IsEnabled = true;
                Compare.IsEnabled = true;
                ApplyBtn.IsEnabled = true;
                Import.IsEnabled = true;
                Export.IsEnabled = true;

                // The input source scan repeats on later supported calls until one pass finishes
                // without an exception.
                if (!IsGetAllMonitorInputStatus)
                {
                    GetAllMonitorInputSource();
                }
            }
            else
            {
                isEnableGameVisual(false);
            }
            #endregion
        }
        /// <summary>
        /// Reports the active input source of each recognized display as a monthly count event and
        /// writes it to the debug log. Entries whose product line is NONE or LightBar are skipped.
        /// Glasses always report "USB-C 1" without a hardware read. A display whose four read
        /// attempts all fail reports nothing. An exception stops the scan and leaves
        /// IsGetAllMonitorInputStatus false, so SetSupportStatus tries the whole scan again later.
        /// </summary>
        private void GetAllMonitorInputSource()
        {
            try
            {
                // These values are shared across displays; a read that succeeds overwrites them
                // before they are used.
                uint czCurrentMode = 0;
                uint czState = 0;
                string tempInput  = null;
                ProductLine tempSeries = ProductLine.NONE;

                // ModelName and PhysicalMonitorHandles are read with the same index, so both lists must hold
                // the same displays in the same order.
                for (int i = 0; i < DeviceInfo.ModelName.Count; i++)
                {
                    tempSeries = Utils.GetProductLine(DeviceInfo.ModelName[i]);
                    if (tempSeries != ProductLine.NONE && tempSeries != ProductLine.LightBar)
                    {
                        // Glasses are not queried over VCP; their input is reported as a fixed
                        // value.
                        if (tempSeries == ProductLine.Glasses)
                        {
                            tempInput = "USB-C 1";
                            appEvent.SendCountEvent(DateType.Month, tempSeries.ToString(), DeviceInfo.ModelName[i], "Input Source", tempInput, "", 1);
                            Log.Debug($"[DisplayWidgetCenter::GetAllMonitorInputSource] tempSeries: {tempSeries.ToString()} ,Input Source: {tempInput}");
                        }
                        else
                        {
                            // retry runs 0 through 3, so there are up to four reads with a sleep
                            // of Delay_Time before each of the last three. If all four fail, no
                            // event is sent for that display and the loop moves on.
                            for (int retry = 0; retry <= 3; retry++)
                            {
                                if (retry > 0)
                                {
                                    System.Threading.Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                                }
                                // The index into PhysicalMonitorHandles is the same i that
                                // selected the model name.
                                if (vcpAPI.GetInputSelect(DeviceInfo.PhysicalMonitorHandles[i], ref czCurrentMode, ref czState))
                                {
                                    // A code with no mapping gives null, and that null is what
                                    // gets sent in the event and logged.
                                    tempInput = GetInputSourceByIndex(czCurrentMode);
                                    appEvent.SendCountEvent(DateType.Month, tempSeries.ToString(), DeviceInfo.ModelName[i], "Input Source", tempInput, "", 1);
                                    Log.Debug($"[DisplayWidgetCenter::GetAllMonitorInputSource] tempSeries: {tempSeries.ToString()} ,Input Source: {tempInput}");
                                    break;
                                }
                            }
                        }
                    }
                }
                // This point is reached only when the loop finished without an exception, so the
                // flag marks a complete scan.
                if (!IsGetAllMonitorInputStatus)
                {
                    IsGetAllMonitorInputStatus = true;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "GetAllMonitorInputSource Error");
            }
        }
        /// <summary>
        /// Maps an input select code to a readable input name. Codes 0x01 to 0x18 and 0x1A to 0x1F
        /// have names. 0x19, 0x00 and anything above 0x1F fall through every case, so the method
        /// returns null.
        /// </summary>
        private string GetInputSourceByIndex(uint index)
        {
            string input = null;

            switch (index)
            {
                case 0x01:input = "Analog video 1";break;
                case 0x02:input = "Analog video 2";break;
                case 0x03:input = "Digital video 1";break;
                case 0x04:input = "Digital video 2";break;
                case 0x05:input = "Composite video 1";break;
                case 0x06:input = "Composite video 2";break;
                case 0x07:input = "S-video 1";break;
                case 0x08:input = "S-video 2";break;
                case 0x09:input = "Tuner 1";break;
                case 0x0A:input = "Tuner 2";break;
                case 0x0B:input = "Tuner 3";break;
                case 0x0C:input = "Component video 1";break;
                case 0x0D:input = "Component video 2";break;
                case 0x0E:input = "Component video 3";break;
                case 0x0F:input = "DisplayPort 1";break;
                case 0x10:input = "DisplayPort 2";break;
                case 0x11:input = "HDMI 1";break;
                case 0x12:input = "HDMI 2";break;
                case 0x13:input = "HDMI 3";break;
                case 0x14:input = "HDMI 4";break;
                case 0x15:input = "Thunderbolt 1";break;
                case 0x16:input = "Thunderbolt 2";break;
                case 0x17:input = "Thunderbolt 3";break;
                case 0x18:input = "Thunderbolt 4";break;
                case 0x1A:input = "USB-C 1";break;
                case 0x1B:input = "USB-C 2";break;
                case 0x1C:input = "USB-C 3";break;
                case 0x1D:input = "USB-C 4";break;
                case 0x1E:input = "SDI 1";break;
                case 0x1F:input = "SDI 2";break;
            }

            return input;
        }
        /// <summary>
        /// Checks the dial control mode only for three specific model names. The device name is
        /// cleaned and upper-cased first, so case differences in the reported name still match. The
        /// check uses hMonitor, so SetPresentMonitor must have been called first.
        /// </summary>
        private void DiscoverMCA02Device()
        {
            String trimPMName = Utils.ExtractAndCleanString(DeviceStatus.DeviceName).ToUpper();
            if (trimPMName == "PA27JCV" || trimPMName == "PA32QCV" || trimPMName == "PA32UCDM")
            {
                CheckSetDialControlMode(this.hMonitor);
            }
        }
        /// <summary>
        /// Writes the PC control value only when the read shows the dial is not already in that
        /// mode.
        /// </summary>
        private void CheckSetDialControlMode(IntPtr ptr)
        {
            if (IsDialControlledByMonitor(ptr))
            {
                SetDialControlModeToPC(ptr);
            }
        }
        /// <summary>
        /// Reads the current and maximum control-mode values with up to four attempts, sleeping
        /// Delay_Time before each retry. It returns true only when the low byte of the current
        /// value is not 0x01 and the maximum is exactly 0x101.
        /// </summary>
        private bool IsDialControlledByMonitor(IntPtr ptr)
        {
            uint currentCTL_OModeValue = 0, maxCTL_OModeValue = 0;


            // If all four reads fail, both values stay 0. 0 & 0xFF is not 0xFE, and a maximum of 0
            // is not 0x101, so the method falls through to false.
            for (int retry = 0; retry <= 3; retry++)
            {
                if (retry > 0)
                {
                    System.Threading.Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                }
                if (vcpAPI.GetCaliCtrlOControlMode(ptr, ref currentCTL_OModeValue, ref maxCTL_OModeValue))
                {
                    break;
                }
            }

            // A low byte of 0xFE in the maximum returns false at once, whatever the current value
            // holds. For example, 0x1FE gives 0xFE here.
            if ((maxCTL_OModeValue & 0xFF) == 0xFE)
            {
                return false;
            }
            // Only the low byte of the current value is compared. For example, 0x0102 becomes
            // 0x02.
            currentCTL_OModeValue &= 0xFF;

            // Example: current 0x0002 with maximum 0x101 gives 0x02 != 0x01 and an exact 0x101
            // match, so the method returns true. Current 0x0101 masks to 0x01 and returns false.
            if ((currentCTL_OModeValue != 0x01) && (maxCTL_OModeValue == 0x101))
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Writes 0x101, the same value IsDialControlledByMonitor compares the maximum against. It
        /// returns the write result, which CheckSetDialControlMode does not check.
        /// </summary>
        private bool SetDialControlModeToPC(IntPtr ptr)
        {
            return vcpAPI.SetCaliCtrlOControlMode(ptr, 0x101);
        }
        #endregion

        #region Function Public
        /// <summary>
        /// Prepares the page for display. It first sets the CurrentSettings flags to the initial
        /// state, then adjusts icons and layout on the UI thread through Dispatcher.Invoke.
        /// Afterward it loads the mode and restores rotation, but only when the VCP flag or debug
        /// mode is on.
        /// </summary>
        public void LoadStatus()
        {
            // Power line status is read once here and used below to decide gaming HDR icon
            // placement.
            PowerStatus.PowerLineStatus pStatus = PowerStatus.PowerLineStatus.Offline;
            PowerStatus powerStatus = new PowerStatus();
            pStatus = powerStatus.powerLineStatus;
            CurrentSettings.InitialFlag = true;
            CurrentSettings.ResetFlag = false;
            CurrentSettings.NotRestoreFlag = false;

            // Signal is checked only on the first call; isInitial is cleared right after, so later
            // loads keep the user's choice.
            if (isInitial)
            {
                Signal.IsChecked = true;
                isInitial = false;
            }
            
            //page show GameVisual and sRGB mode
            this.Dispatcher.Invoke(() =>
            {
                // With AI mode on, the layout and all HDR submode grids are reset to off first.
                // Each product line then turns on only the parts that apply to it.
                if (isAIModeEnable)
                {
                    ResetGameVisualLayout(false);
                    SetProArtHDRSubModeStatus(false);
                    SetHDR10SubModeGrid(false);
                    SetHDRDolbySubModeGrid(false);

                    if (DeviceStatus.Series == ProductLine.ProArt)
                    {
                        SetIconVisibilityByPAType(DisplayVariables.IsProArtWithoutVSeries);
                        SetProArtDCIP3SubModeStatus(false);
                        SetProArtDCIP3SubModeVisibilityByCap();
                        SetProArtPresSetModeByCap();
                        if (DisplayVariables.IsHDRNative)
                        {
                            SetHDRIconVisibility(true);
                            if (DisplayVariables.IsEnableHDR == true)
                            {
                                SetProArtHDRSubModeStatus(true);
                            }
                        }
                        else
                        {
                            SetHDRIconVisibility(false);
                        }
                        /* HDR WOV HDMI PQ, HDR WOV HDMI HLG*/
                        if (DisplayVariables.IsProArtWithoutVSeries)
                        {
                            // HDR PQ/HLG items are shown while HDR is on or an HDR preview is
                            // active. The HDR flag is passed along either way.
                            if (DisplayVariables.IsEnableHDR || IsHDRPreviewEnable())
                            {
                                SetHDRPQHLGVisibility(true, DisplayVariables.IsEnableHDR);
                            }
                            else
                            {
                                SetHDRPQHLGVisibility(false, DisplayVariables.IsEnableHDR);
                            }
                        }
                    }
                    else if (DeviceStatus.Series == ProductLine.Gaming)
                    {
                        ResetGameVisualLayout(true);
                        SetHDR10SubModePosition();
                        SetHDRDolbySubModePosition();
                        GetGamingShadowBoostStatus();

                        // Gaming HDR icons move into place only on AC power with native HDR. On
                        // battery, or without native HDR, they use the non-HDR position.
                        if (pStatus == PowerStatus.PowerLineStatus.Online && DisplayVariables.IsHDRNative)
                        {
                            SetGamingHDRIconPosition(true);
                            if (DisplayVariables.IsEnableHDR)
                            {
                                // Without advanced HDR, the Racing name is hidden and the HDR name
                                // shows in its place. With advanced HDR, the HDR10 submode grid
                                // opens instead.
                                if (!DisplayVariables.IsSupportAdvanceHDR)
                                {
                                    RACINGModeName.Visibility = Visibility.Hidden;
                                    HDRModeName.Visibility = Visibility.Visible;
                                }
                                else
                                {
                                    SetHDR10SubModeGrid(true);
                                }
                            }
                        }
                        else
                        {
                            SetGamingHDRIconPosition(false);
                        }
                    }
                    else
                    {
                        // A width of exactly 968 makes SetArrowVisibility hide the scroll arrows
                        // for product lines that are neither ProArt nor Gaming.
                        ScrollViewer_Grid.Width = 968;
                    }
                }
                else
                {
                    if (DeviceStatus.Series == ProductLine.ProArt)
                    {
                        SetIconVisibilityByPAType(DisplayVariables.IsProArtWithoutVSeries);
                        if (DisplayVariables.IsHDRNative)
                        {
                            SetHDRIconVisibility(true);
                        }
                        else
                        {
                            SetHDRIconVisibility(false);
                            SetProArtHDRSubModeStatus(false);
                        }
                    }
                    else
                    {
                        ScrollViewer_Grid.Width = 968;
                    }
                }
                // Arrows are decided from the width just set. The left-end layout and preset icon
                // positions change only when the arrows are shown.
                SetArrowVisibility();
                if(ArrowLeft.Visibility == Visibility.Visible)
                {
                    SetGameVisualLeftEndSide(true);
                    SetPresetModeIconPosition();
                }
            });

            // LoadMode and the rotation restore run only with the VCP flag or debug mode on. The
            // rotation rule matches the one in SetComboBoxLanguage but changes nothing when the
            // index already matches.
            if (DisplayVariables.IsBriveriaVCP || MainWindow.IsDebugMode)
            {
                LoadMode();
                if (DeviceStatus.Series == ProductLine.Portable && RotationCombo.SelectedIndex != UserVariables.UOrientation)
                {
                    RotationCombo.SelectedIndex = UserVariables.UOrientation;
                }
                else if(DeviceStatus.Series == ProductLine.ProArt && ProArtRotationCombo.SelectedIndex != UserVariables.UProArtOrientation)
                {
                    ProArtRotationCombo.SelectedIndex = UserVariables.UProArtOrientation;
                }
            }
        }
        /// <summary>
        /// The arrows appear only when the grid is wider than 968; a width of exactly 968 hides
        /// them. Hidden still keeps the space they take in the layout.
        /// </summary>
        private void SetArrowVisibility()
        {
            if (ScrollViewer_Grid.Width > 968)
            {
                ArrowLeft.Visibility = Visibility.Visible;
                ArrowRight.Visibility = Visibility.Visible;
            }
            else
            {
                ArrowLeft.Visibility = Visibility.Hidden;
                ArrowRight.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// InitialFlag stays true while the language dictionary, combo lists and font sizes are
        /// rebuilt, and is cleared only after all three finish. The dictionary step runs before the
        /// combos, which read their text from DeviceStatus.DeviceLanguageDictionary.
        /// </summary>
        public void SetLanguageAndStringUI()
        {
            CurrentSettings.InitialFlag = true;
            SetLanguageDictionary();
            SetComboBoxLanguage();
            SetStringUI();
            CurrentSettings.InitialFlag = false;
        }

        /// <summary>
        /// Sets label font sizes by DeviceStatus.DeviceLanguageCode so longer translations fit.
        /// Each branch sets the same four labels together, so gaming and ProArt labels always share
        /// sizes. Codes with no branch get 14 for all four.
        /// </summary>
        private void SetStringUI()
        {
            // Codes 8, 10, 12 and 30 share one size pair, and code 7 sets the same values through
            // its own branch.
            if (DeviceStatus.DeviceLanguageCode == 8 || DeviceStatus.DeviceLanguageCode == 10 || DeviceStatus.DeviceLanguageCode == 12 || DeviceStatus.DeviceLanguageCode == 30)
            {
                BlueFilterLabel.FontSize = 13;
                ColorTempLabel.FontSize = 14;
                ProArtBlueFilterLabel.FontSize = 13;
                ProArtColorTempLabel.FontSize = 14;
            }
            else if (DeviceStatus.DeviceLanguageCode == 3)
            {
                BlueFilterLabel.FontSize = 11;
                ColorTempLabel.FontSize = 10.5;
                ProArtBlueFilterLabel.FontSize = 11;
                ProArtColorTempLabel.FontSize = 10.5;
            }
            else if (DeviceStatus.DeviceLanguageCode == 7)
            {
                BlueFilterLabel.FontSize = 13;
                ColorTempLabel.FontSize = 14;
                ProArtBlueFilterLabel.FontSize = 13;
                ProArtColorTempLabel.FontSize = 14;
            }
            else if (DeviceStatus.DeviceLanguageCode == 9)
            {
                BlueFilterLabel.FontSize = 13;
                ColorTempLabel.FontSize = 12;
                ProArtBlueFilterLabel.FontSize = 13;
                ProArtColorTempLabel.FontSize = 12;
            }
            else if (DeviceStatus.DeviceLanguageCode == 17)
            {
                BlueFilterLabel.FontSize = 11.5;
                ColorTempLabel.FontSize = 12.5;
                ProArtBlueFilterLabel.FontSize = 11.5;
                ProArtColorTempLabel.FontSize = 12.5;
            }
            else if (DeviceStatus.DeviceLanguageCode == 18)
            {
                BlueFilterLabel.FontSize = 12;
                ColorTempLabel.FontSize = 14;
                ProArtBlueFilterLabel.FontSize = 12;
                ProArtColorTempLabel.FontSize = 14;
            }
            else if (DeviceStatus.DeviceLanguageCode == 31)
            {
                BlueFilterLabel.FontSize = 11.5;
                ColorTempLabel.FontSize = 12;
                ProArtBlueFilterLabel.FontSize = 11.5;
                ProArtColorTempLabel.FontSize = 12;
            }
            else if(DeviceStatus.DeviceLanguageCode == 36)
            {
                BlueFilterLabel.FontSize = 14;
                ColorTempLabel.FontSize = 10;
                ProArtBlueFilterLabel.FontSize = 14;
                ProArtColorTempLabel.FontSize = 10;
            }
            else if(DeviceStatus.DeviceLanguageCode == 37)
            {
                BlueFilterLabel.FontSize = 11;
                ColorTempLabel.FontSize = 14;
                ProArtBlueFilterLabel.FontSize = 11;
                ProArtColorTempLabel.FontSize = 14;
            }
            else if(DeviceStatus.DeviceLanguageCode == 39)
            {
                BlueFilterLabel.FontSize = 12.5;
                ColorTempLabel.FontSize = 14;
                ProArtBlueFilterLabel.FontSize = 12.5;
                ProArtColorTempLabel.FontSize = 14;
            }
            else
            {
                BlueFilterLabel.FontSize = 14;
                ColorTempLabel.FontSize = 14;
                ProArtBlueFilterLabel.FontSize = 14;
                ProArtColorTempLabel.FontSize = 14;
            }

            // Input Range starts at 14 and may be changed in two stages. Code 30 drops it to 10.5
            // and is not matched below, so it stays 10.5. Code 8 skips the first check and becomes
            // 12 in the second. Code 9 becomes 11.
            ProArtInputRangeLabel.FontSize = 14;
            if (DeviceStatus.DeviceLanguageCode == 30)
            {
                ProArtInputRangeLabel.FontSize = 10.5;
            }
            #region Language based adjust.
            // These checks run after the code 30 check and override it for any code listed, so
            // this chain decides the final size for codes 5, 8, 9, 10, 26, 35 and 37.
            if ((DeviceStatus.DeviceLanguageCode == 9) || (DeviceStatus.DeviceLanguageCode == 10) || (DeviceStatus.DeviceLanguageCode == 26) || (DeviceStatus.DeviceLanguageCode == 35))
            {
                ProArtInputRangeLabel.FontSize = 11;
            }
            else if ((DeviceStatus.DeviceLanguageCode == 8) || (DeviceStatus.DeviceLanguageCode == 37))
            {
                ProArtInputRangeLabel.FontSize = 12;
            }
            else if (DeviceStatus.DeviceLanguageCode == 5)
            {
                ProArtInputRangeLabel.FontSize = 13;
            }
            #endregion

            #region Language based adjust for Ai Mode.
            // In AI mode, one space is put in front of each of the five mode labels. Each call
            // adds another space to whatever content the label already holds.
            if (isAIModeEnable)
            {
                RTS_Select.Content = " " + RTS_Select.Content;
                FPS_Select.Content = " " + FPS_Select.Content;
                Scenery_Select.Content = " " + Scenery_Select.Content;
                Racing_Select.Content = " " + Racing_Select.Content;
                SRGB_Select.Content = " " + SRGB_Select.Content;
            }
            #endregion
        }
        #endregion
    }
}
