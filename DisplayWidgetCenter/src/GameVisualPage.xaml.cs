/*
 * Sets up the page and gets it ready each time it is shown for a monitor. The constructor loads
 * the XAML, runs the battery and HDR view check, marks CurrentSettings as initial and listens for
 * display setting changes. PagePreNavigate selects the monitor and reloads status unless the Ai
 * button is checked or the main window is on its first init. It then sets the mode sync controls
 * and auto rotation on the UI thread, and ends by reading brightness info. GetBrightnessInfo,
 * TryParseHexPair and GetBrightnessStep share the nits and step fields, which describe the
 * brightness range when the display reports it in nits.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Serialization;
using Serilog;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace DisplayWidgetCenter
{
    public partial class GameVisualPage : BasePage
    {
        private MainWindow mainWindow;
        private AutoRotationManager autoRotationManager;
        private AIEngineUpdater aiEngineUpdater;
        private IntPtr hMonitor;
        private int screenCount;
        public bool IsReCheckPowerStatus;
        private bool isInitial;
        private bool isUpdatingRotationSelection;
        private bool isByPassCommand;
        private bool isProArtHDREnable;
        private uint blfMaxValue;
        private bool isBLFMaxValue;
        private bool isBLFSetMax;
        private bool hasNewAiEngineVersion;
        private bool isAiEngineReady;
        private bool isResetAi;
        private bool isAiVisualSetReady;
        private bool? isAiVisualSetReadyForAce;
        public bool IsAiEngineWorking;
        private bool isBypassSetModeCommand;
        private bool isBrightnessInNits;
        private bool isSignalMaxValue100;
        private const uint AspectSquareRatioValue = 32;
        private const uint AspectLegacySquareRatioA = 3;
        private const uint AspectLegacySquareRatioB = 4;
        private const uint Aspect169RatioValue = 5;
        private const uint AspectHeaderSentinelValue = 0xFFFFFFFF;
        private double shadowBoostSliderValueBeforeDynamic;
        private bool isUpdatingShadowBoostUI = false;
        private bool isModeSyncEnable = false;
        private uint importDisplayMode = 0;
        private const bool EnableEncryptedFileSizeTest = false;
        private VCPAPI vcpAPI = new VCPAPI();
        private HDRInfo getHDRInfo = new HDRInfo();
        private DisplayManager displayManager = new DisplayManager();
        private ImportExportManager importExportManager = new ImportExportManager();
        private ImportExportManager modeSettings = new ImportExportManager();
        private uint ProArtHDRMode = 0;
        public uint currentLanguageCode = 2;
        public ThemeStyle currentPageTheme = ThemeStyle.NONE;
        private bool isAIModeEnable = true;
        private int CheckBoxCount;
        private List<AISwitchHelper> aiSettingsList;
        private bool isAION;
        private EngineUpdateWindow engineWindow;
        private ReturnStatus errorCode;
        /// <summary>
        /// Starting values for the nits range. GetBrightnessInfo resets min and div to these same
        /// 10 and 350 before parsing, and GetBrightnessStep turns them into 350 - 10 + 1 = 341, the
        /// value divBrightnessStep starts with.
        /// </summary>
        private double minBrightnessNits = 10.0f;
        private double divBrightnessNits = 350.0f;
        private uint minBrightnessStep = 1;
        private uint divBrightnessStep = 341;
        /// <summary>
        /// GetBrightnessStep does not change this, so it stays 345 whatever range is parsed.
        /// </summary>
        private uint maxBrightnessStep = 345;

        /// <summary>
        /// Only SetTimerStatus(true) and InitialMode start this timer, and both do so only when
        /// DisplayVariables.IsBriveriaVCP is true.
        /// </summary>
        private DispatcherTimer _powerSavingTimer = new DispatcherTimer();
        private DispatcherTimer ImportTimer = new DispatcherTimer();
        public UserSettings CurrentSettings = new UserSettings();
        public UserSettings PreviousSettings = new UserSettings();
        private uint aceSatRHwMax = 100;
        private uint aceSatYHwMax = 100;
        private uint aceSatGHwMax = 100;
        private uint aceSatCHwMax = 100;
        private uint aceSatBHwMax = 100;
        private uint aceSatMHwMax = 100;
        private uint aceHueRHwMax = 100;
        private uint aceHueYHwMax = 100;
        private uint aceHueGHwMax = 100;
        private uint aceHueCHwMax = 100;
        private uint aceHueBHwMax = 100;
        private uint aceHueMHwMax = 100;
        private bool aceSatRSupported = true;
        private bool aceSatYSupported = true;
        private bool aceSatGSupported = true;
        private bool aceSatCSupported = true;
        private bool aceSatBSupported = true;
        private bool aceSatMSupported = true;
        private bool aceHueRSupported = true;
        private bool aceHueYSupported = true;
        private bool aceHueGSupported = true;
        private bool aceHueCSupported = true;
        private bool aceHueBSupported = true;
        private bool aceHueMSupported = true;
        private List<uint> aspectControlOptionValues = new List<uint>();
        private uint shadowBoostHwMax = 4;
        private IList<IntPtr> allModelPtrList = new List<IntPtr>();
        Dictionary<string, string> importDictionary = new Dictionary<string, string>();
        private bool isAIUnChecked = true;
        private DispatcherTimer updateTimer = new DispatcherTimer();
        /// <summary>
        /// InitializeComponent must run before HDR_PowerMode_CheckStatus_Procedure, because that
        /// method sets the visibility of named controls that are null until the XAML is loaded.
        /// OnWindowsHDRChanged is attached to a process-wide system event that Windows raises when
        /// display settings change.
        /// </summary>
        public GameVisualPage(MainWindow mainWin)
        {
            mainWindow = mainWin;
            isInitial = true;
            InitializeComponent();
            DataContext = this;
            SetComboBoxLanguage();
            HDR_PowerMode_CheckStatus_Procedure();
            InitialCurrentSettings(true);

            Microsoft.Win32.SystemEvents.DisplaySettingsChanged += OnWindowsHDRChanged;
        }
        /// <summary>
        /// With true it marks the settings as initial and clears ResetFlag and NotRestoreFlag. With
        /// false it only clears InitialFlag and leaves the other two flags as they were. The
        /// parameter hides the isInitial field, so this method never reads or writes that field.
        /// </summary>
        public void InitialCurrentSettings(bool isInitial)
        {
            if (isInitial == true)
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
        /// Enabling returns early when DisplayVariables.IsBriveriaVCP is false, so neither the
        /// timer nor auto pivot starts. Disabling stops both without that check. Auto pivot is
        /// turned on only for a Portable device whose rotation combo is at index 4, the entry
        /// PagePreNavigate treats as auto rotation.
        /// </summary>
        public void SetTimerStatus(bool isEnable)
        {
            if (isEnable)
            {
                if (!DisplayVariables.IsBriveriaVCP) return;
                _powerSavingTimer.Start();

                if (DeviceStatus.Series == ProductLine.Portable && RotationCombo.SelectedIndex == 4)
                {
                    SetAutoPivotStatus(true);
                }
            }
            else
            {
                _powerSavingTimer.Stop();
                SetAutoPivotStatus(false);
            }
        }
        /// <summary>
        /// Starts the timer under the same condition as SetTimerStatus(true), but never touches
        /// auto pivot.
        /// </summary>
        public void InitialMode()
        {
            if (DisplayVariables.IsBriveriaVCP)
                _powerSavingTimer.Start();
        }
        public void PagePreNavigate(IntPtr displayPtr) 
        {
            MainControlGrid.Visibility = Visibility.Visible;
            SetLoadingStyle(isVisible: false);
            SetPresentMonitor(displayPtr);

            // LoadStatus is skipped while the Ai button is checked and during the main window's
            // first init.
            if (Ai.IsChecked != true)
            {
                if (mainWindow.IsFirstInit == false)
                {
                    LoadStatus();
                }
            }

            // Dispatcher.Invoke runs this block synchronously on the UI thread, so mode sync and
            // auto rotation are settled before the input range and brightness steps below.
            this.Dispatcher.Invoke(() =>
            {
                ModeSyncCB.IsEnabled = CheckModeSyncSupportStatus(Utils.ExtractAndCleanString(DeviceStatus.DeviceName!));

                // A device without mode sync support gets both the checkbox and its label
                // collapsed, not only disabled.
                if (ModeSyncCB.IsEnabled == true)
                {
                    ModeSyncCB.Visibility = Visibility.Visible;
                    ColorSyncLabel.Visibility = Visibility.Visible;
                }
                else
                {
                    ModeSyncCB.Visibility = Visibility.Collapsed;
                    ColorSyncLabel.Visibility = Visibility.Collapsed;
                }

                // 針對Portable 裝置啟用Auto Rotation
                if (DeviceStatus.Series == ProductLine.Portable && RotationCombo.SelectedIndex == 4)
                {
                    // 檢查是否已在處理中
                    if (autoRotationManager == null || !autoRotationManager.isAutoRotateProcessing)
                    {
                        // A null autoRotationManager counts as not processing, so the first visit
                        // also starts auto pivot.
                        StartAutoPivotForCurrentPortableDevice();
                    }
                }
            });
            SetInputRangeComboBoxStatus();
            DiscoverMCA02Device();
            SetLanguageFontWeight();
            // Runs last and reads DisplayVariables.BrightnessInNitsString, which this method does
            // not set.
            GetBrightnessInfo();
        }
        /// <summary>
        /// A non-empty string switches the page to nits mode and resets the range to 10..350 before
        /// parsing. The parse result is ignored, so a failed parse leaves those defaults rather
        /// than values from an earlier monitor. An empty string only clears isBrightnessInNits and
        /// leaves the nits and step fields untouched.
        /// </summary>
        private void GetBrightnessInfo()
        {
            if (DisplayVariables.BrightnessInNitsString != string.Empty)
            {
                isBrightnessInNits = true;
                minBrightnessNits = 10;
                divBrightnessNits = 350;

                TryParseHexPair(DisplayVariables.BrightnessInNitsString);
                GetBrightnessStep();

                Serilog.Log.Information("[DisplayWidgetCenter::GetSetBrightnesssUIType] MinBrightness In Nits: " + minBrightnessNits.ToString() + " DivBrightnessNits: " + divBrightnessNits.ToString());
            }
            else
            {
                isBrightnessInNits = false;
            }
        }

        /// <summary>
        /// Expects exactly two hex numbers separated by one space; for example "A 15E" gives min 10
        /// and div 350. Two spaces in a row produce an empty part and fail the length check, and a
        /// 0x prefix fails the hex parse. Both fields are written only after both values parse, so
        /// any failure changes neither.
        /// </summary>
        private bool TryParseHexPair(string input)
        {
            // 以空白字元分隔輸入字串
            string[] parts = input.Trim().Split(' ');
            if (parts.Length != 2)
            {
                Console.WriteLine("字串格式不正確，應包含兩組以空白分隔的十六進位值。");
                return false;
            }

            // 嘗試將第一組從十六進位轉換為 uint
            if (!uint.TryParse(parts[0], System.Globalization.NumberStyles.HexNumber, null, out uint val1))
            {
                Console.WriteLine($"無法將 '{parts[0]}' 轉換為 uint (十六進位)。");
                return false;
            }

            // 嘗試將第二組從十六進位轉換為 uint
            if (!uint.TryParse(parts[1], System.Globalization.NumberStyles.HexNumber, null, out uint val2))
            {
                Console.WriteLine($"無法將 '{parts[1]}' 轉換為 uint (十六進位)。");
                return false;
            }

            minBrightnessNits = val1;
            divBrightnessNits = val2;
            return true;
        }

        /// <summary>
        /// Counts the whole nit values from min to div inclusive, so 10 to 350 gives 341.
        /// minBrightnessStep is reset to 1 on every call.
        /// </summary>
        private void GetBrightnessStep()
        {
            minBrightnessStep = 1;
            divBrightnessStep = (uint)(divBrightnessNits - minBrightnessNits + 1);
        }
    }
}
