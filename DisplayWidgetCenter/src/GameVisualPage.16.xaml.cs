/*
 * Part of a WPF page's code-behind: it builds the page, starts and stops a status timer, refreshes
 * the page each time it is about to be shown, derives a brightness range in nits from a device
 * string, and sets label font weights by device language. The constructor runs InitializeComponent
 * first, then the language, HDR/power-check and initial-settings steps. PagePreNavigate is the
 * per-visit entry point. It shows the main grid, binds the given monitor, reloads status unless Ai
 * is checked, and updates the mode-sync controls on the UI thread. It ends with
 * GetBrightnesssInfo, which must call TryParseHexPair before GetBrightnessStep because the step
 * count is computed from the parsed range.
 */
using DisplayWidget.AIGameVisual;
using DisplayWidget.AIGameVisual.Lib.Data.Fetch;
using HidLibrary;
using Microsoft.Web.WebView2.Core;
using Microsoft.Win32;
using Newtonsoft.Json;
using Serilog;
using SharpDX.DirectInput;
using SharpDX.XInput;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Security.Policy;
using System.Security.RightsManagement;
using System.Security.Cryptography;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using static System.Net.WebRequestMethods;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// GameVisualPage.xaml 的互動邏輯
    /// </summary>
    public partial class GameVisualPage : BasePage
    {
        private VCPAPI vcpAPI = new VCPAPI();
        private MainWindow mainWindow;
        private HDRInfo getHDRInfo = new HDRInfo();
        private DisplayManager displayManager = new DisplayManager();
        private AutoRotationManager autoRotationManager;
        private AIEngineUpdater aiEngineUpdater;
        private AppEvent appEvent = new AppEvent();
        private ImportExportManager importExportManager = new ImportExportManager();
        private ImportExportManager modeSettings = new ImportExportManager();

        private IntPtr hMonitor;
        private int screenCount;
        public bool IsReCheckPowerStatus;
        private bool isInitial;
        private bool isByPassCommand;
        private bool isProArtHDREnable;
        private uint blfMaxValue;
        private bool isBLFMaxValue;
        private bool isBLFSetMax;
        private bool hasNewAiEngineVersion;
        private bool isAiEngineReady;
        private bool isResetAi;
        private bool isAiVisualSetReady;
        public bool IsAiEngineWorking;
        private bool isBypassSetModeCommand;
        private bool isBrightnessInNits;
        private bool isSignalMaxValue100;
        private bool isModeSyncEnable;
        private uint importDisplayMode;
        private uint ProArtHDRMode;
        private int CheckBoxCount;
        private List<AISwitchHelper> aiSettingsList;
        private bool isAION;
        private EngineUpdateWindow engineWindow;
        private ReturnStatus errorCode;

        private bool isAIModeEnable = true;
        private System.Windows.Threading.DispatcherTimer StatusTimer = new System.Windows.Threading.DispatcherTimer();
        private System.Windows.Threading.DispatcherTimer ImportTimer = new System.Windows.Threading.DispatcherTimer();
        /// <summary>
        /// Brightness range in nits and its matching step scale. With the defaults, 350 - 10 + 1 =
        /// 341 steps, which is the value divBrightnessStep starts with. GetBrightnesssInfo resets
        /// and overwrites the nit range, and GetBrightnessStep recomputes minBrightnessStep and
        /// divBrightnessStep from it.
        /// </summary>
        private double minBrightnessNits = 10;
        private double divBrightnessNits = 350;
        private uint minBrightnessStep = 1;
        private uint divBrightnessStep = 341;
        private uint maxBrightnessStep = 345;

        /// <summary>
        /// CurrentSettings carries the InitialFlag, ResetFlag and NotRestoreFlag values that
        /// InitialCurrentSettings writes. PreviousSettings is a separate instance.
        /// </summary>
        public UserSettings CurrentSettings = new UserSettings();
        public UserSettings PreviousSettings = new UserSettings();
        private IList<IntPtr> allModelPtrList = new List<IntPtr>();
        private Dictionary<string, string> importDictionary = new Dictionary<string, string>();
        private bool isAIUnChecked = true;
        private System.Windows.Threading.DispatcherTimer updateTimer = new System.Windows.Threading.DispatcherTimer();

        /// <summary>
        /// isInitial is set before InitializeComponent. The calls after InitializeComponent run
        /// only once the XAML-declared controls exist.
        /// </summary>
        public GameVisualPage(MainWindow mainWin)
        {
            mainWindow = mainWin;
            isInitial = true;
            InitializeComponent();
            SetComboBoxLanguage();
            HDR_PowerMode_CheckStatus_Procedure();
            InitialCurrentSettings(true);
        }
        /// <summary>
        /// With true, marks the settings as initial and clears the reset and not-restore flags.
        /// With false, only InitialFlag is cleared, and the other two keep their values. The
        /// parameter hides the field of the same name, so the page's isInitial field is left
        /// unchanged.
        /// </summary>
        public void InitialCurrentSettings(bool isInitial)
        {
            if (isInitial)
            {
                CurrentSettings.InitialFlag = true;
                CurrentSettings.ResetFlag = false;
                CurrentSettings.NotRestoreFlag = false;
            }
            else
            {
                CurrentSettings.InitialFlag = false;
            }
        }
        /// <summary>
        /// Enabling does nothing unless DisplayVariables.IsBriveriaVCP is set. Otherwise it starts
        /// StatusTimer and, on Portable devices whose rotation selection is index 4, turns auto
        /// pivot on. Disabling stops the timer and turns auto pivot off whatever the flag is.
        /// </summary>
        public void SetTimerStatus(bool isEnable)
        {
            if (isEnable)
            {
                // Start timer while gamevisual page visibility
                if (!DisplayVariables.IsBriveriaVCP)
                {
                    return;
                }

                StatusTimer.Start();
                if ((DeviceStatus.Series == ProductLine.Portable) && (RotationCombo.SelectedIndex == 4))
                {
                    SetAutoPivotStatus(true);
                }
            }
            else
            {
                StatusTimer.Stop();
                SetAutoPivotStatus(false);
            }
        }
        /// <summary>
        /// Starts StatusTimer under the same IsBriveriaVCP condition as SetTimerStatus(true), but
        /// without the auto pivot step.
        /// </summary>
        public void InitialMode()
        {
            if (DisplayVariables.IsBriveriaVCP)
            {
                StatusTimer.Start();
            }
        }
        public void PagePreNavigate(IntPtr displayPtr)
        {
            // Main UI loading grid
            MainControlGrid.Visibility = Visibility.Visible;
            SetLoadingStyle(false); // STD/ProArt Loading Grid
            SetPresentMonitor(displayPtr);

            // The test is != true, so LoadStatus is skipped both when Ai is checked and when its
            // state is null.
            if (Ai.IsChecked != true)
            {
                LoadStatus();
            }
            // Dispatcher.Invoke runs this block synchronously on the UI thread. The controls are
            // therefore updated before SetInputRangeComboBoxStatus and the later calls run.
            this.Dispatcher.Invoke(new System.Action(() =>
            {
                // The mode-sync checkbox and its label are shown only when the cleaned device name
                // passes CheckModeSyncSupportStatus. Hidden, unlike Collapsed, keeps their layout
                // space when they are not shown.
                ModeSyncCB.IsEnabled = CheckModeSyncSupportStatus(Utils.ExtractAndCleanString(DeviceStatus.DeviceName));
                if (ModeSyncCB.IsEnabled == true)
                {
                    ModeSyncCB.Visibility = Visibility.Visible;
                    ColorSyncLabel.Visibility = Visibility.Visible;
                }
                else
                {
                    ModeSyncCB.Visibility = Visibility.Hidden;
                    ColorSyncLabel.Visibility = Visibility.Hidden;
                }

                // Selecting index 0 and then 4 makes the ComboBox raise SelectionChanged twice,
                // which re-runs its handlers for index 4. Assigning the already selected index
                // again would raise no event. The step is skipped while
                // autoRotationManager.isAutoRotateProcessing is set.
                if ((DeviceStatus.Series == ProductLine.Portable) && (RotationCombo.SelectedIndex == 4) && (!autoRotationManager.isAutoRotateProcessing))
                {
                    // Fix pivot recover issue
                    RotationCombo.SelectedIndex = 0;
                    RotationCombo.SelectedIndex = 4;
                }
            }));

            SetInputRangeComboBoxStatus();
            DiscoverMCA02Device();
            SetLanguageFontWeight();

            GetBrightnesssInfo();
        }
        private void GetBrightnesssInfo()
        {
            // An empty string clears isBrightnessInNits, and the range and step fields keep
            // whatever values they held. Otherwise the defaults 10 and 350 are restored before
            // parsing, because TryParseHexPair writes the fields only on success. Its result is
            // not checked, so a malformed string leaves 10 and 350, and GetBrightnessStep still
            // runs on them, giving 341.
            if (DisplayVariables.BrightnessInNitsString != string.Empty)
            {
                isBrightnessInNits = true;
                minBrightnessNits = 10;
                divBrightnessNits = 350;
                TryParseHexPair(DisplayVariables.BrightnessInNitsString);
                GetBrightnessStep();
                Log.Information("[DisplayWidgetCenter::GetSetBrightnesssUIType] MinBrightness In Nits: " + minBrightnessNits + " DivBrightnessNits: " + divBrightnessNits);
            }
            else
            {
                isBrightnessInNits = false;
            }
        }
        /// <summary>
        /// Expects two hexadecimal numbers separated by one space. For example, "32 1F4" gives
        /// minBrightnessNits 50 and divBrightnessNits 500. Splitting on a single space means "32
        /// 1F4" (two spaces) yields three parts, one of them empty, so it is rejected.
        /// NumberStyles.HexNumber accepts surrounding whitespace but no 0x prefix and no sign. Both
        /// values are parsed before either field is assigned, so any failure leaves both fields
        /// unchanged.
        /// </summary>
        private bool TryParseHexPair(string input)
        {
            // 以空白分割
            string[] parts = input.Trim().Split(' ');

            // 必須剛好兩個部分
            if (parts.Length != 2)
            {
                Console.WriteLine("字串格式不正確，應包含兩組以空白分隔的十六進位值。");
                return false;
            }

            // 嘗試將兩個部分轉換為 uint
            if (!uint.TryParse(parts[0], System.Globalization.NumberStyles.HexNumber, null, out uint value1))
            {
                Console.WriteLine($"無法將 '{parts[0]}' 轉換為 uint (十六進位)。");
                return false;
            }

            if (!uint.TryParse(parts[1], System.Globalization.NumberStyles.HexNumber, null, out uint value2))
            {
                Console.WriteLine($"無法將 '{parts[1]}' 轉換為 uint (十六進位)。");
                return false;
            }

            // 輸出結果
            minBrightnessNits = value1;
            divBrightnessNits = value2;

            return true;
        }
        /// <summary>
        /// Counts the steps across the nit range inclusively. With the range 50 to 500 from the
        /// example above, 500 - 50 + 1 = 451, and the lowest step is always 1.
        /// </summary>
        private void GetBrightnessStep()
        {
            minBrightnessStep = 1;
            divBrightnessStep = (uint)((divBrightnessNits - minBrightnessNits) + 1);
        }
        /// <summary>
        /// Device language code 13 gives the display-mode names and the image, color, gain, offset
        /// and black-level labels Heavy weight, and every other code gives them Medium. Both
        /// branches assign the same controls, so switching away from 13 restores the lighter
        /// weight. A label added to only one branch would keep the weight from the last call.
        /// </summary>
        private void SetLanguageFontWeight()
        {
            if (DeviceStatus.DeviceLanguageCode == 13)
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
    }
}
