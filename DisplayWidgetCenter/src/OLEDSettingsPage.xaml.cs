/*
 * Code-behind for the OLED care settings page. It reads OLED settings from the monitor through
 * VCPAPI, shows them in combo boxes, check boxes and sliders, and writes each user change back to
 * the monitor, sending a count event when MainWindow.IsLoadAndSet is true. PagePreNavigate sets
 * the order of work: store the monitor handle, resolve the Neo Proximity Sensor state from the
 * 0xED read, build the distance, screen-off and screen-move option lists, load the current values,
 * then lay out the rows. The option-value lists map combo and slider indexes to raw device values,
 * so they must be rebuilt before LoadOLEDSettings turns raw values into indexes. The two updating
 * flags, together with IsLoadAndSet, keep programmatic selection and value changes from being
 * written back to the monitor.
 */
using DisplayIpc;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.Generic;
using System.Windows.Input;
using System.Threading;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// OLEDSettingsPage.xaml 的互動邏輯
    /// </summary>
    public partial class OLEDSettingsPage : BasePage
    {
        /// <summary>
        /// Owning window. The event handlers below read its IsLoadAndSet flag to tell user changes
        /// from loads. LoadStatus and ReloadAdvancedOledRowsStatus switch that flag around
        /// programmatic updates.
        /// </summary>
        private MainWindow mainWindow;
        /// <summary>
        /// One VCPAPI instance serves every monitor read and write on this page, and each call
        /// passes hMonitor.
        /// </summary>
        VCPAPI vcpAPI = new VCPAPI();
        /// <summary>
        /// Handle of the monitor this page controls, set by SetPresentMonitor.
        /// ResolveNeoProximityState skips the 0xED read when it is IntPtr.Zero, while the other VCP
        /// calls use whatever value is stored.
        /// </summary>
        private IntPtr hMonitor;
        /// <summary>
        /// Width and height passed to TargetModeWindow when Target Mode is turned on; both are set
        /// by TargetModeInitial.
        /// </summary>
        private int width_X;
        private int height_Y;
        /// <summary>
        /// Slot of this monitor in DisplayVariables.TargetModeEnableList, cast from the uint
        /// deviceIndex given to TargetModeInitial. LoadOLEDSettings and both Target handlers index
        /// the list with it.
        /// </summary>
        private int selectIndex;
        /// <summary>
        /// Last TargetModeWindow created by Target_Checked. It is null until the first check and
        /// keeps pointing at the window after that window is closed.
        /// </summary>
        private TargetModeWindow targetWindow;
        // Neo Proximity Sensor 距離選項對應值（依 0x03、0x02、0x01、0xFF 順序排列）
        private List<uint> neoProximityDistanceOptionValues = new List<uint>();
        // ScreenOff Timer 選項（Minutes；0=OFF）
        private List<uint> screenOffMinutesOptionValues = new List<uint>();
        // ScreenMove 選項（0 = OFF）
        private List<uint> screenMoveOptionValues = new List<uint>();
        // 0xED 讀取失敗
        private bool neoProximityReadFailed = false;
        // 依 Max 值判定隱藏整個 Neo Proximity Sensor 群組
        private bool neoProximityHiddenByMax = false;
        // ScreenOff Timer 鎖定
        private bool screenOffTimeLocked = false;
        // 連續關閉時間上限（單位：Minutes）；0 = 未提供
        private uint screenOffContinuousMax = 0;
        // 目前讀回的 ScreenOff 值
        private uint neoProximityCurrentScreenOff = 0;
        // 目前讀回的 Distance 值
        private uint neoProximityCurrentDistance = 0;
        // 實際可用的距離選項
        private List<uint> neoProximityEffectiveDistances = new List<uint>();
        // ScreenMove Combo 程式化更新期間的保護旗標
        private bool isScreenMoveSelectionUpdating = false;
        // Slider/Combo 程式化更新保護旗標（避免程式觸發 ValueChanged/SelectionChanged 造成回寫）
        private bool isNeoProximityUpdating = false;
        // 上次 ProtectionIntensity 選取值
        private int previousProtectionIntensityIndex = -1;

        /// <summary>
        /// Theme last applied by SetThemeStyle; it stays NONE until that method runs.
        /// </summary>
        public ThemeStyle currentPageTheme = ThemeStyle.NONE;
        /// <summary>
        /// Language code recorded by SetLanguageAndStringUI; it starts at 2 before the first call.
        /// </summary>
        public uint currentLanguageCode = 2;

        /// <summary>
        /// Takes the owning window so the handlers can read its IsLoadAndSet flag.
        /// </summary>
        public OLEDSettingsPage(MainWindow mainWin)
        {
            mainWindow = mainWin;
            // InitializeComponent must run before InitialMode, because SetComboBoxLanguage reads
            // and fills the combo boxes it creates.
            InitializeComponent();
            InitialMode();
        }

        /// <summary>
        /// 初使化UI等相關參數
        /// </summary>
        public void InitialMode()
        {
            // Only the language-dependent combo lists are filled here; values from the monitor are
            // loaded later by PagePreNavigate.
            SetComboBoxLanguage();
        }

        /// <summary>
        /// Refills the pixel reminder, screen move and protection intensity combo boxes with
        /// strings from DeviceStatus.DeviceLanguageDictionary and keeps each box's selection across
        /// the ItemsSource swap. Index order carries meaning. Pixel reminder indexes 0..3 pair with
        /// raw values 0x00, 0x02, 0x04 and 0x08 in PixelCleaning_SelectionChanged and
        /// LoadOLEDSettings. Protection intensity indexes are written as raw values, and index 3 is
        /// the advanced entry.
        /// </summary>
        private void SetComboBoxLanguage()
        {
            //PixelReminder
            IList<string> pixelReminderComboBoxList = new List<string>();
            string labelString = null;
            // Both indexes are captured before ItemsSource is replaced so they can be restored
            // afterwards. The screen move index is turned back into a raw value inside
            // BuildScreenMoveOptions.
            int itemsSelectedIndex = PixelReminderCombo.SelectedIndex;
            int screenMoveSelectedIndex = ScreenMoveCombo.SelectedIndex;
            pixelReminderComboBoxList.Clear();

            // The order of these Add calls fixes the index meaning: index 0 is the OFF string, and
            // indexes 1, 2 and 3 pair with raw reminder values 0x02, 0x04 and 0x08 in the
            // handlers.
            labelString = DeviceStatus.DeviceLanguageDictionary["CrosshairOFF_String"] as string;
            pixelReminderComboBoxList.Add(labelString);
            labelString = DeviceStatus.DeviceLanguageDictionary["Hour2_String"] as string;
            pixelReminderComboBoxList.Add(labelString);
            labelString = DeviceStatus.DeviceLanguageDictionary["Hour4_String"] as string;
            pixelReminderComboBoxList.Add(labelString);
            labelString = DeviceStatus.DeviceLanguageDictionary["Hour8_String"] as string;
            pixelReminderComboBoxList.Add(labelString);

            // Items are always four strings, so the index range 0..3 matches both switch
            // statements that convert between index and raw value.
            PixelReminderCombo.ItemsSource = pixelReminderComboBoxList;
            // Restores the index captured before the swap, so a language change keeps the shown
            // reminder choice.
            PixelReminderCombo.SelectedIndex = itemsSelectedIndex;

            // 語系切換時重建 ScreenMove 選項列表，並依原選取值還原索引
            BuildScreenMoveOptions(screenMoveSelectedIndex);

            IList<string> protectionIntensityComboBoxList = new List<string>();
            // Protection intensity keeps its index the same way. BuildNewOledRowList checks for
            // index 3 to decide whether the advanced rows are shown.
            int protectionIntensitySelectedIndex = ProtectionIntensityCombo.SelectedIndex;
            labelString = DeviceStatus.DeviceLanguageDictionary["Low_String"] as string;
            protectionIntensityComboBoxList.Add(labelString);
            labelString = DeviceStatus.DeviceLanguageDictionary["Middle_String"] as string;
            protectionIntensityComboBoxList.Add(labelString);
            labelString = DeviceStatus.DeviceLanguageDictionary["High_String"] as string;
            protectionIntensityComboBoxList.Add(labelString);
            labelString = DeviceStatus.DeviceLanguageDictionary["Advance_String"] as string;
            protectionIntensityComboBoxList.Add(labelString);


            // LoadOLEDSettings assigns the raw device value as this index, and
            // ProtectionIntensity_SelectionChanged writes the index back as the raw value. The
            // four strings must therefore stay in the device's order 0..3.
            ProtectionIntensityCombo.ItemsSource = protectionIntensityComboBoxList;
            ProtectionIntensityCombo.SelectedIndex = protectionIntensitySelectedIndex;
        }

        /// <summary>
        /// 解析 Neo Proximity Sensor 狀態：讀取 0xED 目前值與 Max（最多重試 3 次），
        /// 未提供 ScreenOff 選項時依 Max 推導可用距離、ScreenOff 連續上限與隱藏/鎖定旗標。
        /// </summary>
        private void ResolveNeoProximityState()
        {
            // Every derived field is reset first, so an early return (no sensor support, no handle
            // or a failed read) leaves no state from an earlier monitor or an earlier call.
            neoProximityReadFailed = false;
            neoProximityHiddenByMax = false;
            screenOffTimeLocked = false;
            screenOffContinuousMax = 0;
            neoProximityCurrentScreenOff = 0;
            neoProximityCurrentDistance = 0;
            // Effective distances start as a copy of the capability list; only the fallback branch
            // below replaces them with a Max-derived union.
            neoProximityEffectiveDistances = new List<uint>(DisplayVariables.SupportedDistanceSelections);

            // Without sensor support or a handle, both flags stay false, the continuous max stays
            // 0 and the capability distances are used unchanged.
            if (!DisplayVariables.IsSupportNeoProximitySensor || hMonitor == IntPtr.Zero)
                return;

            uint maxScreenOff = 0;
            uint maxDistance = 0;
            bool readResult = false;
            // Up to three attempts are made. The loop stops as soon as one read returns true, and
            // the out values of that successful attempt are kept.
            for (int attempt = 0; attempt < 3 && !readResult; attempt++)
            {
                // Out values, in order: current screen-off minutes, screen-off max, current
                // distance code and distance max.
                readResult = vcpAPI.GetNeoProximitySensor(hMonitor, out neoProximityCurrentScreenOff, out maxScreenOff, out neoProximityCurrentDistance, out maxDistance);
            }

            if (!readResult)
            {
                // The read-failed flag disables the distance combo and both sub-groups in
                // LoadOLEDSettings and stops both handlers that call SetNeoProximitySensor, so
                // nothing is written to 0xED after a failed read.
                neoProximityReadFailed = true;
                // The current values are zeroed again so that no value from a failed read reaches
                // LoadOLEDSettings.
                neoProximityCurrentScreenOff = 0;
                neoProximityCurrentDistance = 0;
                Serilog.Log.Warning("[DisplayWidgetCenter::ResolveNeoProximityState] 0xED read failed 3 times, Neo Proximity Sensor locked");
                return;
            }

            // Max 高位元組 = ScreenOff 上限，低位元組 = Distance 上限
            uint maxAtomicWord = (maxScreenOff << 8) | maxDistance;
            // 未提供 ScreenOff 選項時，改由 Max 推導
            var fallbackApplied = DisplayVariables.SupportedScreenOffMinutes.Count == 0;
            // The fallback runs only when the capabilities list no screen-off minutes; otherwise
            // the supported lists are used as they are and Max only appears in the log. Example:
            // maxScreenOff 0x0A with maxDistance 0x03 gives the combined word 0x0A03.
            if (fallbackApplied)
            {
                // Max 為 0、0x00FE，或 Distance 上限為 0 時，整個群組隱藏
                if (maxAtomicWord == 0 || maxAtomicWord == 0x00FE || maxDistance == 0)
                {
                    // The hidden flag removes the whole sensor group in BuildNewOledRowList.
                    // Example: maxScreenOff 0 and maxDistance 0xFE give the word 0x00FE and hide
                    // the group; maxScreenOff 5 with maxDistance 0 also hides it.
                    neoProximityHiddenByMax = true;
                }
                else
                {
                    // 有 ScreenOff 上限且有距離選項時使用連續上限，否則鎖定 ScreenOff Timer
                    if ((maxScreenOff > 0) && (DisplayVariables.SupportedDistanceSelections.Count > 0))
                    {
                        // A continuous max makes BuildScreenOffMinutesOptions offer every whole
                        // minute from 1 to the max. Example: maxScreenOff 10 gives options 0
                        // through 10 and a slider maximum of 10.
                        screenOffContinuousMax = maxScreenOff;
                    }
                    else
                    {
                        // A locked timer shows "--", disables the slider row and makes distance
                        // writes reuse the screen-off value read from the device instead of the
                        // slider value.
                        screenOffTimeLocked = true;
                    }
                    // 依 Distance 上限推導可用距離：0xFF 表示全部可用，否則為 1..min(Max, 3)
                    uint yMax = maxDistance;
                    List<uint> fromMax = new List<uint>();
                    // Example: yMax 0xFF gives 1, 2, 3 and 0xFF; yMax 2 gives 1 and 2; yMax 7
                    // gives 1, 2 and 3 because of the cap at 3.
                    if (yMax == 255u)
                    {
                        fromMax.AddRange(new List<uint> { 1u, 2u, 3u, 255u });
                    }
                    else
                    {
                        // Since yMax is non-zero in this branch, the loop always adds at least
                        // option 1.
                        for (uint option = 1; option <= Math.Min(yMax, 3u); option++)
                            fromMax.Add(option);
                    }
                    // capability 宣告的距離選項
                    List<uint> fromCapability = DisplayVariables.SupportedDistanceSelections
                        .Where(d => d == 1u || d == 2u || d == 3u || d == 255u).Distinct().ToList();
                    // 兩者取聯集
                    neoProximityEffectiveDistances = fromMax.Union(fromCapability).OrderBy(d => d).ToList();
                    // A warning is written only when the capability list is non-empty and differs
                    // from the Max-derived set; the union is used either way. Example: Max gives 1
                    // and 2, capability lists 3, so the effective distances are 1, 2 and 3 and a
                    // warning is logged.
                    if (fromCapability.Count > 0 &&
                        !fromMax.OrderBy(d => d).SequenceEqual(fromCapability.OrderBy(d => d)))
                    {
                        Serilog.Log.Warning($"[DisplayWidgetCenter::ResolveNeoProximityState] Capability Distance [{string.Join(",", fromCapability.OrderBy(d => d).Select(d => d.ToString("X2")))}] and Max 0x{maxAtomicWord:X4} disagree, using union [{string.Join(",", neoProximityEffectiveDistances.Select(d => d.ToString("X2")))}]");
                    }
                }
            }

            // Logs the resolved state after every successful read, including reads where the
            // fallback was not applied.
            Serilog.Log.Information($"[DisplayWidgetCenter::ResolveNeoProximityState]             Current: 0x{neoProximityCurrentScreenOff:X2}{neoProximityCurrentDistance:X2}, Max: 0x{maxAtomicWord:X4}, Fallback: {fallbackApplied}, HiddenByMax: {neoProximityHiddenByMax}, ScreenOffLocked: {screenOffTimeLocked}, Distances: {string.Join(",", neoProximityEffectiveDistances.Select(d => d.ToString("X2")))}, ScreenOffContinuousMax: {screenOffContinuousMax}");
        }

        /// <summary>
        /// 依 neoProximityEffectiveDistances 建立 Distance 選項，並依原選取值還原索引。
        /// </summary>
        private void BuildNeoProximityDistanceOptions()
        {
            // Captures the raw value behind the current selection before the list is rebuilt. A
            // language change that reorders or drops entries then still restores by value rather
            // than by position.
            int selectedIndex = DistanceSelectionCombo.SelectedIndex;
            uint? selectedValue = selectedIndex >= 0 && selectedIndex < neoProximityDistanceOptionValues.Count
                ? neoProximityDistanceOptionValues[selectedIndex]
                : null;

            // neoProximityDistanceOptionValues is the index-to-raw map that LoadOLEDSettings and
            // both 0xED write handlers use. It is rebuilt in step with labelList, so equal
            // positions always match.
            neoProximityDistanceOptionValues.Clear();
            IList<string> labelList = new List<string>();

            // OFF（0x00）
            labelList.Add(DeviceStatus.DeviceLanguageDictionary["CrosshairOFF_String"] as string);
            // OFF, raw 0, is always index 0; it is also the selection used when nothing can be
            // restored.
            neoProximityDistanceOptionValues.Add(0);

            // ResolveNeoProximityState always assigns a list to neoProximityEffectiveDistances, so
            // the capability list here is used only if the field is null.
            var distanceSelections = neoProximityEffectiveDistances ?? DisplayVariables.SupportedDistanceSelections;

            // 距離選項：0x03 = 60cm、0x02 = 90cm、0x01 = 120cm、0xFF = Tailored Mode
            if (distanceSelections.Contains(3))
            {
                // Entries are added in the fixed order 3, 2, 1, 255, whatever order the source
                // list has. Example: effective distances 1 and 3 give the raw map [0, 3, 1].
                labelList.Add(DeviceStatus.DeviceLanguageDictionary["ProximityMax60cm_String"] as string);
                neoProximityDistanceOptionValues.Add(3);
            }
            if (distanceSelections.Contains(2))
            {
                labelList.Add(DeviceStatus.DeviceLanguageDictionary["ProximityMax90cm_String"] as string);
                neoProximityDistanceOptionValues.Add(2);
            }
            if (distanceSelections.Contains(1))
            {
                labelList.Add(DeviceStatus.DeviceLanguageDictionary["ProximityMax120cm_String"] as string);
                neoProximityDistanceOptionValues.Add(1);
            }
            if (distanceSelections.Contains(255))
            {
                labelList.Add(DeviceStatus.DeviceLanguageDictionary["ProximityTailoredMode_String"] as string);
                neoProximityDistanceOptionValues.Add(255);
            }

            // A remembered value that is no longer offered gives -1, and the selection falls back
            // to OFF at index 0.
            int restoredIndex = selectedValue.HasValue
                ? neoProximityDistanceOptionValues.IndexOf(selectedValue.Value)
                : -1;

            // The guard makes DistanceSelection_SelectionChanged skip its 0xED write for this
            // programmatic change. That handler still updates the enabled state of the sub-groups
            // before checking the guard.
            isNeoProximityUpdating = true;
            try
            {
                DistanceSelectionCombo.ItemsSource = labelList;
                DistanceSelectionCombo.SelectedIndex = restoredIndex >= 0 ? restoredIndex : 0;
            }
            finally
            {
                // The flag is cleared in finally, so an exception from the combo update cannot
                // leave later user changes suppressed.
                isNeoProximityUpdating = false;
            }
        }

        /// <summary>
        /// 建立 ScreenOff Timer 選項（Minutes）：0 = OFF，有連續上限時為 1..上限，
        /// 否則使用 SupportedScreenOffMinutes 中的非 0 值；並依選項數更新 Slider 最大值。
        /// </summary>
        private void BuildScreenOffMinutesOptions()
        {
            // The slider value is an index into screenOffMinutesOptionValues, not a number of
            // minutes; this list converts it to minutes for the text and for writes.
            screenOffMinutesOptionValues.Clear();
            // 一律包含 0 = OFF
            screenOffMinutesOptionValues.Add(0);

            // Example: continuous max 5 gives [0, 1, 2, 3, 4, 5]. With no continuous max and
            // capability minutes 30, 0, 10, 10, the list is [0, 10, 30].
            if (screenOffContinuousMax > 0)
            {
                for (uint minutes = 1; minutes <= screenOffContinuousMax; minutes++)
                    screenOffMinutesOptionValues.Add(minutes);
            }
            else
            {
                // 使用 SupportedScreenOffMinutes 的非 0 值
                screenOffMinutesOptionValues.AddRange(DisplayVariables.SupportedScreenOffMinutes.Where(m => m != 0).Distinct().OrderBy(m => m));
            }

            // Slider Maximum 依選項數更新
            isNeoProximityUpdating = true;
            // Maximum becomes count minus 1, so a list holding only OFF gives a range of 0..0.
            // Lowering Maximum can coerce the slider value, and the guard keeps
            // ScreenOffTimer_ValueChanged from writing that change.
            try { ScreenOffTimerSlider.Maximum = screenOffMinutesOptionValues.Count - 1; }
            finally { isNeoProximityUpdating = false; }
        }

        /// <summary>
        /// 重建 ScreenMove 選項，並依原選取值還原索引。
        /// </summary>
        private void BuildScreenMoveOptions(int selectedIndex = -1)
        {
            // Remembers the raw value behind the given index. PagePreNavigate passes -1, so the
            // first supported value is selected until ReloadAdvancedOledRowsStatus selects the
            // value read from the device.
            uint? selectedValue = selectedIndex >= 0 && selectedIndex < screenMoveOptionValues.Count
                ? screenMoveOptionValues[selectedIndex]
                : null;

            // The guard makes ScreenMove_SelectionChanged return at once for the whole rebuild, so
            // neither the ItemsSource swap nor the restored index writes to the monitor.
            isScreenMoveSelectionUpdating = true;
            try
            {
                screenMoveOptionValues.Clear();
                IList<string> list = new List<string>();

                // Only raw values 0 through 3 get a label and are kept; any other supported value
                // is skipped. List position and raw value can therefore differ: supported values
                // 0, 2, 3 give the map [0, 2, 3], where index 1 means raw 2.
                foreach (uint value in DisplayVariables.SupportedScreenMoveValues)
                {
                    string displayName = null;
                    switch (value)
                    {
                        case 0x00:
                            displayName = DeviceStatus.DeviceLanguageDictionary["CrosshairOFF_String"] as string;
                            break;
                        case 0x01:
                            displayName = DeviceStatus.DeviceLanguageDictionary["Light_String"] as string;
                            break;
                        case 0x02:
                            displayName = DeviceStatus.DeviceLanguageDictionary["Middle_String"] as string;
                            break;
                        case 0x03:
                            displayName = DeviceStatus.DeviceLanguageDictionary["Strong_String"] as string;
                            break;
                    }
                    if (displayName != null)
                    {
                        list.Add(displayName);
                        screenMoveOptionValues.Add(value);
                    }
                }

                // The label list and screenMoveOptionValues are filled in the same loop, so
                // position i in the combo always corresponds to raw value i of the map.
                ScreenMoveCombo.ItemsSource = list;

                int restoredIndex = selectedValue.HasValue
                    ? screenMoveOptionValues.IndexOf(selectedValue.Value)
                    : -1;
                // When nothing was remembered or the value is gone, index 0, the first supported
                // value, is selected.
                ScreenMoveCombo.SelectedIndex = restoredIndex >= 0 ? restoredIndex : 0;
            }
            finally
            {
                isScreenMoveSelectionUpdating = false;
            }
        }

        /// <summary>
        /// 更新 ScreenOff Timer 顯示文字（Minutes）
        /// </summary>
        private void UpdateScreenOffDisplayText(int index)
        {
            // "--" marks a value the page can neither show nor change; it is used both after a
            // read failure and for a locked timer.
            if (neoProximityReadFailed || screenOffTimeLocked)
            {
                ScreenOffTimerValue.Text = "--";
                return;
            }
            // Index 0 and out-of-range indexes both show the OFF string, since option 0 is always
            // 0 minutes.
            if (index <= 0 || index >= screenOffMinutesOptionValues.Count)
            {
                ScreenOffTimerValue.Text = DeviceStatus.DeviceLanguageDictionary["CrosshairOFF_String"] as string;
                return;
            }
            // The localized format string receives the minutes value, not the slider index.
            // Example: with options [0, 10, 30], index 2 formats 30.
            string formatString = DeviceStatus.DeviceLanguageDictionary["ScreenOffMinutesFormat_String"] as string;
            ScreenOffTimerValue.Text = string.Format(formatString, screenOffMinutesOptionValues[index]);
        }

        /// <summary>
        /// 更新 Sensitivity 顯示文字
        /// </summary>
        private void UpdateSensitivityDisplayText(uint level)
        {
            // The level is shown as given, because the sensitivity slider value is the device
            // level itself and needs no mapping list.
            string formatString = DeviceStatus.DeviceLanguageDictionary["SensitivityLevelFormat_String"] as string;
            SensitivityValue.Text = string.Format(formatString, level);
        }

        /// <summary>
        /// 鎖定 ScreenOff Timer 子群組。
        /// 鎖定條件：距離 = 0（OFF）、讀取失敗或 ScreenOff Timer 已鎖定。
        /// </summary>
        private void UpdateScreenOffEnabledState(uint distanceRaw)
        {
            // Example: distance raw 3 with a good read and an unlocked timer enables the row;
            // distance 0 disables it whatever the flags are.
            bool enableScreenOff = distanceRaw != 0
                                && !neoProximityReadFailed
                                && !screenOffTimeLocked;
            ScreenOffTimer.IsEnabled = enableScreenOff;
            ScreenOffTimerSlider.IsEnabled = enableScreenOff;
            ScreenOffTimerValue.IsEnabled = enableScreenOff;
        }

        /// <summary>
        /// 鎖定 Sensitivity 子群組。鎖定條件：距離 = 0（OFF）或讀取失敗。
        /// </summary>
        private void UpdateSensitivityEnabledState(uint distanceRaw)
        {
            // Unlike the screen-off row, the timer lock does not affect sensitivity; only distance
            // OFF and a failed read disable it.
            bool enableSensitivity = distanceRaw != 0
                                  && !neoProximityReadFailed;
            Sensitivity.IsEnabled = enableSensitivity;
            SensitivitySlider.IsEnabled = enableSensitivity;
            SensitivityValue.IsEnabled = enableSensitivity;
        }

        public void SetThemeStyle()
        {
            // Records the theme first. A theme other than ROG, Standard or ProArt changes no
            // control but is still stored in currentPageTheme.
            currentPageTheme = DeviceStatus.DeviceTheme;
            if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
            {
                //標題
                OLEDSettingsLabel.FontFamily = new System.Windows.Media.FontFamily("SegoeUI");
                OLEDSettingsLabel.FontWeight = System.Windows.FontWeights.Bold;
                //標籤
                var brush = new BrushConverter();
                //清除影像按鈕
                PixelApplyBtn.Height = 32;
                // Brushes are parsed from hex strings with BrushConverter on every call, so each
                // theme change assigns new brush objects to the combos.
                PixelReminderCombo.Foreground = (Brush)brush.ConvertFrom("#ffffff");
                PixelReminderCombo.Background = (Brush)brush.ConvertFrom("#ffffff");
                //螢幕位移
                ScreenMoveCombo.Foreground = (Brush)brush.ConvertFrom("#ffffff");
                ScreenMoveCombo.Background = (Brush)brush.ConvertFrom("#ffffff");
                //OLED面板保護強度
                ProtectionIntensityCombo.Foreground = (Brush)brush.ConvertFrom("#ffffff");
                ProtectionIntensityCombo.Background = (Brush)brush.ConvertFrom("#ffffff");
                //距離選項
                DistanceSelectionCombo.Foreground = (Brush)brush.ConvertFrom("#ffffff");
                DistanceSelectionCombo.Background = (Brush)brush.ConvertFrom("#ffffff");
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
            {
                //標題
                OLEDSettingsLabel.FontFamily = new System.Windows.Media.FontFamily("SegoeUI");
                OLEDSettingsLabel.FontWeight = System.Windows.FontWeights.Bold;
                //標籤
                var brush = new BrushConverter();
                //清除影像按鈕
                PixelApplyBtn.Height = 36;
                PixelReminderCombo.Foreground = (Brush)brush.ConvertFrom("#000000");
                PixelReminderCombo.Background = (Brush)brush.ConvertFrom("#ffffff");
                //螢幕位移
                ScreenMoveCombo.Foreground = (Brush)brush.ConvertFrom("#000000");
                ScreenMoveCombo.Background = (Brush)brush.ConvertFrom("#ffffff");
                //OLED面板保護強度
                ProtectionIntensityCombo.Foreground = (Brush)brush.ConvertFrom("#000000");
                ProtectionIntensityCombo.Background = (Brush)brush.ConvertFrom("#ffffff");
                //距離選項
                DistanceSelectionCombo.Foreground = (Brush)brush.ConvertFrom("#000000");
                DistanceSelectionCombo.Background = (Brush)brush.ConvertFrom("#ffffff");
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
            {
                //標題
                OLEDSettingsLabel.FontFamily = new System.Windows.Media.FontFamily("CenturyGothicPro");
                OLEDSettingsLabel.FontWeight = System.Windows.FontWeights.Normal;

                //標籤
                var brush = new BrushConverter();
                //清除影像按鈕
                PixelApplyBtn.Height = 36;
                PixelReminderCombo.Foreground = (Brush)brush.ConvertFrom("#ebebeb");
                PixelReminderCombo.Background = (Brush)brush.ConvertFrom("#ffffff");
                //螢幕位移
                ScreenMoveCombo.Foreground = (Brush)brush.ConvertFrom("#ebebeb");
                ScreenMoveCombo.Background = (Brush)brush.ConvertFrom("#ffffff");
                //OLED面板保護強度
                ProtectionIntensityCombo.Foreground = (Brush)brush.ConvertFrom("#ebebeb");
                ProtectionIntensityCombo.Background = (Brush)brush.ConvertFrom("#ffffff");
                //距離選項
                DistanceSelectionCombo.Foreground = (Brush)brush.ConvertFrom("#ebebeb");
                DistanceSelectionCombo.Background = (Brush)brush.ConvertFrom("#ffffff");
            }
        }

        /// <summary>
        /// Must run before LoadOLEDSettings indexes TargetModeEnableList with selectIndex and
        /// before Target_Checked creates a window with this size.
        /// </summary>
        public void TargetModeInitial(int X, int Y, uint deviceIndex)
        {
            width_X = X;
            height_Y = Y;
            selectIndex = (int)deviceIndex;
        }

        /// <summary>
        /// 關閉Target Mode視窗
        /// </summary>
        public void CloseTargetMode()
        {
            // Only closes the window; the flag in TargetModeEnableList and the checkbox state are
            // left as they are.
            if (targetWindow != null)
            {
                targetWindow.Close();
            }
        }

        /// <summary>
        /// 設定目前頁面代表顯示器
        /// </summary>
        /// <param name="monitor">IntPtr:代表顯示器的物件指標</param>
        public void SetPresentMonitor(IntPtr monitor)
        {
            // Only stores the handle for later VCP calls; reloading values for the new monitor is
            // done by PagePreNavigate.
            hMonitor = monitor;
        }

        /// <summary>
        /// 結算後準備切換頁面呼叫
        /// </summary>
        /// <param name="displayPtr"></param>
        /// 
        public void PagePreNavigate(IntPtr displayPtr)
        {
            //開啟第一次呈顯
            OLEDSettingsGrid.Visibility = Visibility.Visible;
            // The handle is stored before anything else, because every following step reads from
            // or writes to this monitor.
            SetPresentMonitor(displayPtr);
            // State resolution must come before the option builders, because the distance and
            // screen-off lists depend on the effective distances and the continuous max it sets.
            ResolveNeoProximityState();
            BuildNeoProximityDistanceOptions();
            // Both option lists must exist before LoadStatus, which turns raw device values into
            // combo and slider indexes through them.
            BuildScreenOffMinutesOptions();
            // ScreenMove 選取值於 LoadStatus 讀回後還原
            BuildScreenMoveOptions(-1);
            // LoadStatus runs before the layout so ProtectionIntensityCombo already holds the
            // device value when BuildNewOledRowList checks for index 3.
            LoadStatus();
            // The layout also depends on neoProximityHiddenByMax from the resolve step to decide
            // whether the sensor group gets a row.
            ResetLayoutByOledType();
            SetLanguageFontWeight();
        }

        /// <summary>
        /// 設定語系與字串
        /// </summary>
        public void SetLanguageAndStringUI()
        {
            //讀取目前語系，再更新語系
            currentLanguageCode = DeviceStatus.DeviceLanguageCode;
            // The dictionary is refreshed before any combo text is rebuilt, so every list reads
            // the strings of the new language.
            SetLanguageDictionary();
            SetComboBoxLanguage();
            //語系切換時重建 Distance/ScreenOff Timer 選項並更新顯示文字
            BuildNeoProximityDistanceOptions();
            BuildScreenOffMinutesOptions();
            // Display texts are recomputed from the current slider positions so that their format
            // strings follow the new language.
            UpdateScreenOffDisplayText((int)ScreenOffTimerSlider.Value);
            UpdateSensitivityDisplayText((uint)SensitivitySlider.Value);
            // 語系切換時重新排版
            ResetLayoutByOledType();
            SetLanguageFontWeight();
        }

        private void SetLanguageFontWeight()
        {
            // Language code 13 gets Heavy on every row title; every other code gets Medium.
            if (DeviceStatus.DeviceLanguageCode == 13)
            {
                DisplaySaver.FontWeight = System.Windows.FontWeights.Heavy;
                AdjustLogo.FontWeight = System.Windows.FontWeights.Heavy;
                TaskbarDetection.FontWeight = System.Windows.FontWeights.Heavy;
                BoundaryDetection.FontWeight = System.Windows.FontWeights.Heavy;
                OuterDimmingControl.FontWeight = System.Windows.FontWeights.Heavy;
                GlobalDimmingControl.FontWeight = System.Windows.FontWeights.Heavy;
                UniformBrightness.FontWeight = System.Windows.FontWeights.Heavy;
                TargetMode.FontWeight = System.Windows.FontWeights.Heavy;
                PixelCleaning.FontWeight = System.Windows.FontWeights.Heavy;
                PCReminder.FontWeight = System.Windows.FontWeights.Heavy;
                ScreenMove.FontWeight = System.Windows.FontWeights.Heavy;
                ProtectionIntensity.FontWeight = System.Windows.FontWeights.Heavy;
                NeoProximitySensor.FontWeight = System.Windows.FontWeights.Heavy;
                ScreenOffTimer.FontWeight = System.Windows.FontWeights.Heavy;
                Sensitivity.FontWeight = System.Windows.FontWeights.Heavy;
            }
            else
            {
                DisplaySaver.FontWeight = System.Windows.FontWeights.Medium;
                AdjustLogo.FontWeight = System.Windows.FontWeights.Medium;
                TaskbarDetection.FontWeight = System.Windows.FontWeights.Medium;
                BoundaryDetection.FontWeight = System.Windows.FontWeights.Medium;
                OuterDimmingControl.FontWeight = System.Windows.FontWeights.Medium;
                GlobalDimmingControl.FontWeight = System.Windows.FontWeights.Medium;
                UniformBrightness.FontWeight = System.Windows.FontWeights.Medium;
                TargetMode.FontWeight = System.Windows.FontWeights.Medium;
                PixelCleaning.FontWeight = System.Windows.FontWeights.Medium;
                PCReminder.FontWeight = System.Windows.FontWeights.Medium;
                ScreenMove.FontWeight = System.Windows.FontWeights.Medium;
                ProtectionIntensity.FontWeight = System.Windows.FontWeights.Medium;
                NeoProximitySensor.FontWeight = System.Windows.FontWeights.Medium;
                ScreenOffTimer.FontWeight = System.Windows.FontWeights.Medium;
                Sensitivity.FontWeight = System.Windows.FontWeights.Medium;
            }
        }

        /// <summary>
        /// 依 IsSupportNewOLED / 語系套用項目尺寸與邊距。
        /// </summary>
        private void ResetLayoutByOledType()
        {
            // New OLED models use the data-driven rows of LayoutNewOledRows. Older models use
            // fixed margins chosen per language group and hide the new-only rows.
            if (DisplayVariables.IsSupportNewOLED)
            {
                // New models reuse the DisplaySaver and AdjustLogo controls, showing different
                // label strings in them.
                DisplaySaver.Content = DeviceStatus.DeviceLanguageDictionary["ScreenDimmingControl_String"] as string;
                AdjustLogo.Content = DeviceStatus.DeviceLanguageDictionary["LogoDetection_String"] as string;
                OLEDControlGrid.Height = 695;
                OLEDControlScrollViewer.Height = 695;
                LayoutNewOledRows();
            }
            else
            {
                DisplaySaver.Content = DeviceStatus.DeviceLanguageDictionary["DisplaySaver_String"] as string;
                AdjustLogo.Content = DeviceStatus.DeviceLanguageDictionary["AdjustLogo_String"] as string;
                OLEDControlGrid.Height = 702;
                OLEDControlScrollViewer.Height = 702;
                OLEDControlSubGrid.Height = 702;
                // In the old layout Grid7 sits at a fixed 664, and the dividers Grid8, Grid9 and
                // Grid11 are hidden.
                Grid7.Margin = new Thickness(0, 664, 0, 0);
                Grid8.Visibility = Visibility.Hidden;
                Grid9.Visibility = Visibility.Hidden;
                Grid11.Visibility = Visibility.Hidden;
                // Old-model rows are made visible again, since an earlier new-model layout on this
                // page may have hidden some of them.
                SetOldOledDefaultPackageVisible();
                SetNewOLEDHidden();
                // Language codes 5 and 20 get two-line descriptions for both DisplaySaver and
                // AdjustLogo, which pushes every later row down. These are the same codes that set
                // displaySaverTwoLine in BuildNewOledRowList.
                if (DeviceStatus.DeviceLanguageCode == 5
                    || DeviceStatus.DeviceLanguageCode == 20)
                {
                    DisplaySaverDescripte.Height = 56;
                    DisplaySaverText.Height = 56;
                    Grid1.Margin = new Thickness(0, 96, 0, 0);
                    AdjustLogo.Margin = new Thickness(0, 114, 0, 0);
                    AdjustLogoDescripte.Margin = new Thickness(0, 139, 0, 0);
                    AdjustCB.Margin = new Thickness(0, 128, 12, 0);
                    AdjustLogoDescripte.Height = 56;
                    AdjustLogoText.Height = 56;
                    Grid2.Margin = new Thickness(0, 194, 0, 0);
                    UniformBrightness.Margin = new Thickness(0, 212, 0, 0);
                    UniformBrightnessDescripte.Margin = new Thickness(0, 237, 0, 0);
                    UniformCB.Margin = new Thickness(0, 226, 12, 0);
                    Grid3.Margin = new Thickness(0, 276, 0, 0);
                    TargetMode.Margin = new Thickness(0, 294, 0, 0);
                    TargetModeDescripte.Margin = new Thickness(0, 319, 0, 0);
                    TargetCB.Margin = new Thickness(0, 308, 12, 0);
                    Grid4.Margin = new Thickness(0, 358, 0, 0);
                    PixelCleaning.Margin = new Thickness(0, 376, 0, 0);
                    PixelCleaningDescripte.Margin = new Thickness(0, 401, 0, 0);
                    PixelApplyBtn.Margin = new Thickness(0, 382, 12, 0);
                    Grid5.Margin = new Thickness(0, 440, 0, 0);
                    PCReminder.Margin = new Thickness(0, 458, 0, 0);
                    PCReminderDescripte.Margin = new Thickness(0, 483, 0, 0);
                    PixelReminderCombo.Margin = new Thickness(5, 515, 0, 0);
                    Grid6.Margin = new Thickness(0, 568, 0, 0);
                    ScreenMove.Margin = new Thickness(0, 586, 0, 0);
                    ScreenMoveDescripte.Margin = new Thickness(0, 611, 0, 0);
                    ScreenMoveCombo.Margin = new Thickness(5, 643, 0, 0);
                }
                else if (DeviceStatus.DeviceLanguageCode == 3
                    || DeviceStatus.DeviceLanguageCode == 4
                    || DeviceStatus.DeviceLanguageCode == 8
                    || DeviceStatus.DeviceLanguageCode == 9
                    || DeviceStatus.DeviceLanguageCode == 10
                    || DeviceStatus.DeviceLanguageCode == 12
                    || DeviceStatus.DeviceLanguageCode == 31
                    || DeviceStatus.DeviceLanguageCode == 36)
                {
                    // These codes need two lines only for AdjustLogo, and the list matches
                    // adjustLogoTwoLine in BuildNewOledRowList.
                    DisplaySaverDescripte.Height = 28;
                    DisplaySaverText.Height = 28;
                    Grid1.Margin = new Thickness(0, 80, 0, 0);
                    AdjustLogo.Margin = new Thickness(0, 98, 0, 0);
                    AdjustLogoDescripte.Margin = new Thickness(0, 123, 0, 0);
                    AdjustCB.Margin = new Thickness(0, 112, 12, 0);
                    AdjustLogoDescripte.Height = 56;
                    AdjustLogoText.Height = 56;
                    // Grid2 is 178 here and 162 in the default branch. That 16-unit shift from the
                    // wrapped AdjustLogo text carries to every row below, and the first branch
                    // adds another 16, giving 194.
                    Grid2.Margin = new Thickness(0, 178, 0, 0);
                    UniformBrightness.Margin = new Thickness(0, 195, 0, 0);
                    UniformBrightnessDescripte.Margin = new Thickness(0, 220, 0, 0);
                    UniformCB.Margin = new Thickness(0, 207, 12, 0);
                    Grid3.Margin = new Thickness(0, 260, 0, 0);
                    TargetMode.Margin = new Thickness(0, 276, 0, 0);
                    TargetModeDescripte.Margin = new Thickness(0, 301, 0, 0);
                    TargetCB.Margin = new Thickness(0, 288, 12, 0);
                    Grid4.Margin = new Thickness(0, 342, 0, 0);
                    PixelCleaning.Margin = new Thickness(0, 357, 0, 0);
                    PixelCleaningDescripte.Margin = new Thickness(0, 382, 0, 0);
                    PixelApplyBtn.Margin = new Thickness(0, 363, 12, 0);
                    Grid5.Margin = new Thickness(0, 424, 0, 0);
                    PCReminder.Margin = new Thickness(0, 442, 0, 0);
                    PCReminderDescripte.Margin = new Thickness(0, 467, 0, 0);
                    PixelReminderCombo.Margin = new Thickness(5, 499, 0, 0);
                    Grid6.Margin = new Thickness(0, 552, 0, 0);
                    ScreenMove.Margin = new Thickness(0, 575, 0, 0);
                    ScreenMoveDescripte.Margin = new Thickness(0, 600, 0, 0);
                    ScreenMoveCombo.Margin = new Thickness(5, 632, 0, 0);
                }
                else
                {
                    // Default layout: single-line descriptions for both DisplaySaver and
                    // AdjustLogo.
                    DisplaySaverDescripte.Height = 28;
                    DisplaySaverText.Height = 28;
                    Grid1.Margin = new Thickness(0, 80, 0, 0);
                    AdjustLogo.Margin = new Thickness(0, 98, 0, 0);
                    AdjustLogoDescripte.Margin = new Thickness(0, 122, 0, 0);
                    AdjustCB.Margin = new Thickness(0, 110, 12, 0);
                    AdjustLogoDescripte.Height = 28;
                    AdjustLogoText.Height = 28;
                    Grid2.Margin = new Thickness(0, 162, 0, 0);
                    UniformBrightness.Margin = new Thickness(0, 179, 0, 0);
                    UniformBrightnessDescripte.Margin = new Thickness(0, 204, 0, 0);
                    UniformCB.Margin = new Thickness(0, 191, 12, 0);
                    Grid3.Margin = new Thickness(0, 244, 0, 0);
                    TargetMode.Margin = new Thickness(0, 260, 0, 0);
                    TargetModeDescripte.Margin = new Thickness(0, 285, 0, 0);
                    TargetCB.Margin = new Thickness(0, 272, 12, 0);
                    Grid4.Margin = new Thickness(0, 326, 0, 0);
                    PixelCleaning.Margin = new Thickness(0, 341, 0, 0);
                    PixelCleaningDescripte.Margin = new Thickness(0, 366, 0, 0);
                    PixelApplyBtn.Margin = new Thickness(0, 347, 12, 0);
                    Grid5.Margin = new Thickness(0, 408, 0, 0);
                    PCReminder.Margin = new Thickness(0, 426, 0, 0);
                    PCReminderDescripte.Margin = new Thickness(0, 451, 0, 0);
                    PixelReminderCombo.Margin = new Thickness(5, 483, 0, 0);
                    Grid6.Margin = new Thickness(0, 536, 0, 0);
                    ScreenMove.Margin = new Thickness(0, 559, 0, 0);
                    ScreenMoveDescripte.Margin = new Thickness(0, 584, 0, 0);
                    ScreenMoveCombo.Margin = new Thickness(5, 616, 0, 0);
                }
            }
        }

        /// <summary>
        /// Makes every old-model row and its divider visible. Grid8, Grid9 and Grid11 are not
        /// touched, so they stay hidden as ResetLayoutByOledType just set them.
        /// </summary>
        private void SetOldOledDefaultPackageVisible()
        {
            DisplaySaver.Visibility = Visibility.Visible;
            DisplaySaverDescripte.Visibility = Visibility.Visible;
            SaverCB.Visibility = Visibility.Visible;
            Grid1.Visibility = Visibility.Visible;
            AdjustLogo.Visibility = Visibility.Visible;
            AdjustLogoDescripte.Visibility = Visibility.Visible;
            AdjustCB.Visibility = Visibility.Visible;
            Grid2.Visibility = Visibility.Visible;
            UniformBrightness.Visibility = Visibility.Visible;
            UniformBrightnessDescripte.Visibility = Visibility.Visible;
            UniformCB.Visibility = Visibility.Visible;
            Grid3.Visibility = Visibility.Visible;
            TargetMode.Visibility = Visibility.Visible;
            TargetModeDescripte.Visibility = Visibility.Visible;
            TargetCB.Visibility = Visibility.Visible;
            Grid4.Visibility = Visibility.Visible;
            PixelCleaning.Visibility = Visibility.Visible;
            PixelCleaningDescripte.Visibility = Visibility.Visible;
            PixelApplyBtn.Visibility = Visibility.Visible;
            Grid5.Visibility = Visibility.Visible;
            PCReminder.Visibility = Visibility.Visible;
            PCReminderDescripte.Visibility = Visibility.Visible;
            PixelReminderCombo.Visibility = Visibility.Visible;
            Grid6.Visibility = Visibility.Visible;
            ScreenMove.Visibility = Visibility.Visible;
            ScreenMoveDescripte.Visibility = Visibility.Visible;
            ScreenMoveCombo.Visibility = Visibility.Visible;
            Grid7.Visibility = Visibility.Visible;
            Grid10.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Hides the rows that exist only on new models, including the whole Neo Proximity Sensor
        /// group, so the old layout never shows them whatever the capability flags say.
        /// </summary>
        private void SetNewOLEDHidden()
        {
            ProtectionIntensity.Visibility = Visibility.Hidden;
            ProtectionIntensityDescripte.Visibility = Visibility.Hidden;
            ProtectionIntensityCombo.Visibility = Visibility.Hidden;
            GridPI.Visibility = Visibility.Hidden;
            TaskbarDetection.Visibility = Visibility.Hidden;
            TaskbarDetectionDescripte.Visibility = Visibility.Hidden;
            TaskbarCB.Visibility = Visibility.Hidden;
            BoundaryDetection.Visibility = Visibility.Hidden;
            BoundaryDetectionDescripte.Visibility = Visibility.Hidden;
            BoundaryCB.Visibility = Visibility.Hidden;
            OuterDimmingControl.Visibility = Visibility.Hidden;
            OuterDimmingControlDescripte.Visibility = Visibility.Hidden;
            OuterDimmingCB.Visibility = Visibility.Hidden;
            GlobalDimmingControl.Visibility = Visibility.Hidden;
            GlobalDimmingControlDescripte.Visibility = Visibility.Hidden;
            GlobalDimmingCB.Visibility = Visibility.Hidden;
            NeoProximitySensorGroup.Visibility = Visibility.Hidden;
            GridNPS3.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// 建立項目資料表，以語系/進階模式推導可見性與容器框線位置。
        /// </summary>
        private List<OledRow> BuildNewOledRowList()
        {
            // Advanced rows show when the model has no protection intensity at all or when its
            // combo is on index 3. The value is captured once when the list is built, so the list
            // has to be rebuilt after the combo changes, which
            // ProtectionIntensity_SelectionChanged does through LayoutNewOledRows.
            bool advancedRowsVisible = !DisplayVariables.IsSupportProtectionIntensity
                                       || ProtectionIntensityCombo.SelectedIndex == 3;
            // Two-line flags select the taller heights below. They use the same language code
            // groups as the fixed margins of the old layout.
            bool displaySaverTwoLine = DeviceStatus.DeviceLanguageCode == 5
                                       || DeviceStatus.DeviceLanguageCode == 20;
            bool adjustLogoTwoLine = displaySaverTwoLine
                                     || DeviceStatus.DeviceLanguageCode == 3
                                     || DeviceStatus.DeviceLanguageCode == 4
                                     || DeviceStatus.DeviceLanguageCode == 8
                                     || DeviceStatus.DeviceLanguageCode == 9
                                     || DeviceStatus.DeviceLanguageCode == 10
                                     || DeviceStatus.DeviceLanguageCode == 12
                                     || DeviceStatus.DeviceLanguageCode == 31
                                     || DeviceStatus.DeviceLanguageCode == 36;

            // Rows are laid out in list order, so the order of the Add calls below is the order on
            // screen.
            List<OledRow> rows = new List<OledRow>();

            // ContentHeight is the distance from this row's top to the next row's top, and
            // DividerOffset places the divider inside the row. Example: a row at y 16 with 128 and
            // 110 puts its divider at 126 and the next row at 144.
            rows.Add(new OledRow
            {
                VisibilityControls = new FrameworkElement[] { ProtectionIntensity, ProtectionIntensityDescripte, ProtectionIntensityCombo },
                Divider = GridPI,
                IsVisible = () => DisplayVariables.IsSupportProtectionIntensity,
                ContentHeight = 128,
                DividerOffset = 110,
                PositionAt = y =>
                {
                    ProtectionIntensity.Margin = new Thickness(0, y, 0, 0);
                    ProtectionIntensityDescripte.Margin = new Thickness(0, y + 25, 0, 0);
                    ProtectionIntensityCombo.Margin = new Thickness(5, y + 57, 0, 0);
                }
            });

            // Two-line text adds 28 to both the content height and the divider offset: 110 and 92
            // instead of 82 and 64.
            rows.Add(new OledRow
            {
                VisibilityControls = new FrameworkElement[] { DisplaySaver, DisplaySaverDescripte, SaverCB },
                Divider = Grid1,
                IsVisible = () => advancedRowsVisible,
                ContentHeight = displaySaverTwoLine ? 110 : 82,
                DividerOffset = displaySaverTwoLine ? 92 : 64,
                PositionAt = y =>
                {
                    DisplaySaver.Margin = new Thickness(0, y, 0, 0);
                    // The description height is set here on every layout pass, so a language
                    // change that drops back to one line also shrinks the text again.
                    DisplaySaverDescripte.Height = displaySaverTwoLine ? 56 : 28;
                    DisplaySaverText.Height = displaySaverTwoLine ? 56 : 28;
                    DisplaySaverDescripte.Margin = new Thickness(0, y + 25, 0, 0);
                    SaverCB.Margin = new Thickness(0, y + 14, 12, 0);
                }
            });

            rows.Add(new OledRow
            {
                VisibilityControls = new FrameworkElement[] { AdjustLogo, AdjustLogoDescripte, AdjustCB },
                Divider = Grid2,
                IsVisible = () => advancedRowsVisible,
                ContentHeight = adjustLogoTwoLine ? 110 : 82,
                DividerOffset = adjustLogoTwoLine ? 92 : 64,
                PositionAt = y =>
                {
                    AdjustLogo.Margin = new Thickness(0, y, 0, 0);
                    AdjustLogoDescripte.Height = adjustLogoTwoLine ? 56 : 28;
                    AdjustLogoText.Height = adjustLogoTwoLine ? 56 : 28;
                    AdjustLogoDescripte.Margin = new Thickness(0, y + 25, 0, 0);
                    AdjustCB.Margin = new Thickness(0, y + 14, 12, 0);
                }
            });

            // Feature rows like this one need both their capability flag and advancedRowsVisible.
            rows.Add(new OledRow
            {
                VisibilityControls = new FrameworkElement[] { TaskbarDetection, TaskbarDetectionDescripte, TaskbarCB },
                Divider = Grid3,
                IsVisible = () => DisplayVariables.IsSupportTaskbarDetection && advancedRowsVisible,
                ContentHeight = 82,
                DividerOffset = 64,
                PositionAt = y =>
                {
                    TaskbarDetection.Margin = new Thickness(0, y, 0, 0);
                    TaskbarDetectionDescripte.Margin = new Thickness(0, y + 25, 0, 0);
                    TaskbarCB.Margin = new Thickness(0, y + 14, 12, 0);
                }
            });

            // Boundary detection always uses the taller 110 and 92 heights, independent of
            // language.
            rows.Add(new OledRow
            {
                VisibilityControls = new FrameworkElement[] { BoundaryDetection, BoundaryDetectionDescripte, BoundaryCB },
                Divider = Grid4,
                IsVisible = () => DisplayVariables.IsSupportBoundaryDetection && advancedRowsVisible,
                ContentHeight = 110,
                DividerOffset = 92,
                PositionAt = y =>
                {
                    BoundaryDetection.Margin = new Thickness(0, y, 0, 0);
                    BoundaryDetectionDescripte.Margin = new Thickness(0, y + 25, 0, 0);
                    BoundaryCB.Margin = new Thickness(0, y + 14, 12, 0);
                }
            });

            rows.Add(new OledRow
            {
                VisibilityControls = new FrameworkElement[] { OuterDimmingControl, OuterDimmingControlDescripte, OuterDimmingCB },
                Divider = Grid5,
                IsVisible = () => DisplayVariables.IsSupportOuterDimmingControl && advancedRowsVisible,
                ContentHeight = 82,
                DividerOffset = 64,
                PositionAt = y =>
                {
                    OuterDimmingControl.Margin = new Thickness(0, y, 0, 0);
                    OuterDimmingControlDescripte.Margin = new Thickness(0, y + 25, 0, 0);
                    OuterDimmingCB.Margin = new Thickness(0, y + 14, 12, 0);
                }
            });

            rows.Add(new OledRow
            {
                VisibilityControls = new FrameworkElement[] { GlobalDimmingControl, GlobalDimmingControlDescripte, GlobalDimmingCB },
                Divider = Grid6,
                IsVisible = () => DisplayVariables.IsSupportGlobalDimmingControl && advancedRowsVisible,
                ContentHeight = 82,
                DividerOffset = 64,
                PositionAt = y =>
                {
                    GlobalDimmingControl.Margin = new Thickness(0, y, 0, 0);
                    GlobalDimmingControlDescripte.Margin = new Thickness(0, y + 25, 0, 0);
                    GlobalDimmingCB.Margin = new Thickness(0, y + 14, 12, 0);
                }
            });

            // The rows from UniformBrightness through PCReminder have IsVisible always true, so
            // every new model lays them out.
            rows.Add(new OledRow
            {
                VisibilityControls = new FrameworkElement[] { UniformBrightness, UniformBrightnessDescripte, UniformCB },
                Divider = Grid7,
                IsVisible = () => true,
                ContentHeight = 82,
                DividerOffset = 64,
                PositionAt = y =>
                {
                    UniformBrightness.Margin = new Thickness(0, y, 0, 0);
                    UniformBrightnessDescripte.Margin = new Thickness(0, y + 25, 0, 0);
                    UniformCB.Margin = new Thickness(0, y + 14, 12, 0);
                }
            });

            rows.Add(new OledRow
            {
                VisibilityControls = new FrameworkElement[] { TargetMode, TargetModeDescripte, TargetCB },
                Divider = Grid8,
                IsVisible = () => true,
                ContentHeight = 82,
                DividerOffset = 64,
                PositionAt = y =>
                {
                    TargetMode.Margin = new Thickness(0, y, 0, 0);
                    TargetModeDescripte.Margin = new Thickness(0, y + 25, 0, 0);
                    TargetCB.Margin = new Thickness(0, y + 14, 12, 0);
                }
            });

            rows.Add(new OledRow
            {
                VisibilityControls = new FrameworkElement[] { PixelCleaning, PixelCleaningDescripte, PixelApplyBtn },
                Divider = Grid9,
                IsVisible = () => true,
                ContentHeight = 82,
                DividerOffset = 64,
                PositionAt = y =>
                {
                    PixelCleaning.Margin = new Thickness(0, y, 0, 0);
                    PixelCleaningDescripte.Margin = new Thickness(0, y + 25, 0, 0);
                    // The button sits at y + 6, where the checkboxes of the other rows sit at y +
                    // 14.
                    PixelApplyBtn.Margin = new Thickness(0, y + 6, 12, 0);
                }
            });

            rows.Add(new OledRow
            {
                VisibilityControls = new FrameworkElement[] { PCReminder, PCReminderDescripte, PixelReminderCombo },
                Divider = Grid10,
                IsVisible = () => true,
                ContentHeight = 128,
                DividerOffset = 110,
                PositionAt = y =>
                {
                    PCReminder.Margin = new Thickness(0, y, 0, 0);
                    PCReminderDescripte.Margin = new Thickness(0, y + 25, 0, 0);
                    PixelReminderCombo.Margin = new Thickness(5, y + 57, 0, 0);
                }
            });

            // Screen move shows only together with the advanced rows, while the old layout always
            // shows it.
            rows.Add(new OledRow
            {
                VisibilityControls = new FrameworkElement[] { ScreenMove, ScreenMoveDescripte, ScreenMoveCombo },
                Divider = Grid11,
                IsVisible = () => advancedRowsVisible,
                ContentHeight = 128,
                DividerOffset = 110,
                PositionAt = y =>
                {
                    ScreenMove.Margin = new Thickness(0, y, 0, 0);
                    ScreenMoveDescripte.Margin = new Thickness(0, y + 25, 0, 0);
                    ScreenMoveCombo.Margin = new Thickness(5, y + 57, 0, 0);
                }
            });

            // Group visibility combines the capability flag with the Max-based hiding from
            // ResolveNeoProximityState. The sensitivity part inside the group also needs
            // IsSupportMotionSensitivity.
            bool neoProximityVisible = DisplayVariables.IsSupportNeoProximitySensor && !neoProximityHiddenByMax;
            bool sensitivityVisible = neoProximityVisible && DisplayVariables.IsSupportMotionSensitivity;
            // ContentHeight 0 keeps this row from advancing y. Because it is last, only its
            // divider offset matters: 263 with the sensitivity row and 200 without.
            rows.Add(new OledRow
            {
                VisibilityControls = new FrameworkElement[] { NeoProximitySensorGroup },
                Divider = GridNPS3,
                IsVisible = () => neoProximityVisible,
                ContentHeight = 0,
                DividerOffset = sensitivityVisible ? 263 : 200,
                PositionAt = y =>
                {
                    NeoProximitySensorGroup.Margin = new Thickness(0, y, 0, 0);
                    // The sensitivity controls are hidden inside the group rather than shrinking
                    // the group; only the divider position reflects the difference.
                    Visibility v = sensitivityVisible ? Visibility.Visible : Visibility.Hidden;
                    Sensitivity.Visibility = v;
                    SensitivityValue.Visibility = v;
                    SensitivitySlider.Visibility = v;
                }
            });

            return rows;
        }

        /// <summary>
        /// Walks the rows from top to bottom. Rows whose IsVisible returns false are hidden and get
        /// no space, and visible rows are stacked from y 16 by their ContentHeight. The sub-grid is
        /// then sized to the last visible divider plus 60.
        /// </summary>
        private void LayoutNewOledRows()
        {
            List<OledRow> rows = BuildNewOledRowList();
            double yMargin = 16;
            double lastDivider = 0;
            foreach (OledRow r in rows)
            {
                // IsVisible is called once per row per pass, so each pass reads the current combo
                // index and capability flags.
                bool visible = r.IsVisible();
                Visibility visibility = visible ? Visibility.Visible : Visibility.Hidden;
                foreach (FrameworkElement control in r.VisibilityControls)
                    control.Visibility = visibility;
                if (r.Divider != null) r.Divider.Visibility = visibility;
                // Hidden rows keep their old margins; they are positioned again only when a later
                // pass finds them visible.
                if (!visible) continue;
                r.PositionAt(yMargin);
                double divider = yMargin + r.DividerOffset;
                if (r.Divider != null) r.Divider.Margin = new Thickness(0, divider, 0, 0);
                lastDivider = divider;
                yMargin += r.ContentHeight;
            }
            // Example: protection intensity supported at index 0 and no sensor give rows at 16,
            // 144, 226, 308 and 390. The last divider is at 500, so the height is 560.
            OLEDControlSubGrid.Height = lastDivider + 60;
        }

        /// <summary>
        /// 重讀進階模式項目狀態。
        /// </summary>
        private void ReloadAdvancedOledRowsStatus()
        {
            // IsLoadAndSet is forced false while the controls are set, so handlers that test it
            // skip their writes and events. The caller's value is restored in finally.
            bool wasLoadingAndSet = mainWindow.IsLoadAndSet;
            mainWindow.IsLoadAndSet = false;
            try
            {
                uint currentALL = 0;
                uint toggle2Max = 0;
                uint currentScreenMove = 0;
                uint screenMoveMax = 0;
                // Read results come back through ref variables that start at 0: the toggle word in
                // currentALL and the raw screen move value in currentScreenMove.
                vcpAPI.GetToggleSettings2(hMonitor, ref currentALL, ref toggle2Max);
                vcpAPI.GetOLEDScreenMove(hMonitor, ref currentScreenMove, ref screenMoveMax);
                // UI changes go through Dispatcher.Invoke, which runs them synchronously on the
                // page's dispatcher thread before the finally block restores the flag.
                Dispatcher.Invoke(() =>
                {
                    // Each checkbox reads one bit of the toggle word: bit 3 saver, bit 5 logo, bit
                    // 6 uniform brightness, and bits 11 to 14 taskbar, boundary, outer and global
                    // dimming. Example: currentALL 0x0848 checks saver (0x8), uniform (0x40) and
                    // taskbar (0x800).
                    SaverCB.IsChecked = ((currentALL & 0x0000_0008) >> 3) == 1;
                    AdjustCB.IsChecked = ((currentALL & 0x0000_0020) >> 5) == 1;
                    UniformCB.IsChecked = ((currentALL & 0x0000_0040) >> 6) == 1;
                    TaskbarCB.IsChecked = ((currentALL & 0x0000_0800) >> 11) == 1;
                    BoundaryCB.IsChecked = ((currentALL & 0x0000_1000) >> 12) == 1;
                    OuterDimmingCB.IsChecked = ((currentALL & 0x0000_2000) >> 13) == 1;
                    GlobalDimmingCB.IsChecked = ((currentALL & 0x0000_4000) >> 14) == 1;
                    // The raw screen move value maps through screenMoveOptionValues. An unknown
                    // value selects index 0, and the guard keeps that selection from being written
                    // back.
                    int screenMoveIndex = screenMoveOptionValues.IndexOf(currentScreenMove);
                    isScreenMoveSelectionUpdating = true;
                    try { ScreenMoveCombo.SelectedIndex = screenMoveIndex >= 0 ? screenMoveIndex : 0; }
                    finally { isScreenMoveSelectionUpdating = false; }
                });
            }
            finally
            {
                mainWindow.IsLoadAndSet = wasLoadingAndSet;
            }
        }

        /// <summary>帶入目前OLED設定狀態</summary>
        public void LoadStatus()
        {
            // IsLoadAndSet stays false for the whole load, so handlers treat the programmatic
            // changes as a load. It is then set to true to mark later changes as user actions,
            // ending true regardless of its earlier value.
            mainWindow.IsLoadAndSet = false;
            LoadOLEDSettings();
            mainWindow.IsLoadAndSet = true;
        }

        /// <summary>帶入目前OLED設定狀態</summary>
        public void LoadOLEDSettings()
        {
            // Advanced row states load first. That call restores IsLoadAndSet to the false value
            // LoadStatus set, so the rest of the load is still treated as a load.
            ReloadAdvancedOledRowsStatus();
            uint currentReminder = 0;
            uint maxReminder = 0;
            uint currentProtection = 0;
            uint maxProtection = 0;

            uint currentScreenOffMinutes = 0;
            uint currentDistanceRaw = 0;
            uint currentSensitivity = 0;
            uint maxSensitivity = 0;
            // The reminder is read on every model. Protection intensity and sensitivity are read
            // only when supported, and stay 0 otherwise.
            vcpAPI.GetOLEDReminder(hMonitor, ref currentReminder, ref maxReminder);
            if (DisplayVariables.IsSupportProtectionIntensity)
            {
                vcpAPI.GetOLEDProtectionIntensity(hMonitor, ref currentProtection, ref maxProtection);
            }
            // Sensor values are not read again here; they come from the last
            // ResolveNeoProximityState call, so that call must run first, as PagePreNavigate
            // ensures.
            if (DisplayVariables.IsSupportNeoProximitySensor)
            {
                // 使用 ResolveNeoProximityState 讀回的值
                currentScreenOffMinutes = neoProximityCurrentScreenOff;
                currentDistanceRaw = neoProximityCurrentDistance;
            }
            if (DisplayVariables.IsSupportMotionSensitivity)
            {
                vcpAPI.GetOLEDMotionSensitivity(hMonitor, ref currentSensitivity, ref maxSensitivity);
            }

            // All device reads finish before the dispatcher call, so only control updates run
            // inside the Invoke.
            Dispatcher.Invoke(() =>
            {
                // Raw reminder 0x02, 0x04 or 0x08 maps to index 1, 2 or 3; 0x00 and any unknown
                // value show index 0.
                switch (currentReminder)
                {
                    case 0x00:
                        PixelReminderCombo.SelectedIndex = 0;
                        break;
                    case 0x02:
                        PixelReminderCombo.SelectedIndex = 1;
                        break;
                    case 0x04:
                        PixelReminderCombo.SelectedIndex = 2;
                        break;
                    case 0x08:
                        PixelReminderCombo.SelectedIndex = 3;
                        break;
                    default:
                        PixelReminderCombo.SelectedIndex = 0;
                        break;
                }


                // Target Mode is re-enabled on every load. Its checked state comes from the stored
                // flag for selectIndex, not from the monitor.
                TargetCB.IsEnabled = true;
                if (DisplayVariables.TargetModeEnableList[selectIndex])
                {
                    TargetCB.IsChecked = true;
                }
                else
                {
                    TargetCB.IsChecked = false;
                }

                if (DisplayVariables.IsSupportProtectionIntensity)
                {
                    // The raw protection value is used directly as the index.
                    // previousProtectionIntensityIndex is synced so that the next user change is
                    // compared against the device value.
                    ProtectionIntensityCombo.SelectedIndex = (int)currentProtection;
                    previousProtectionIntensityIndex = ProtectionIntensityCombo.SelectedIndex;
                }

                // Neo Proximity Sensor
                if (DisplayVariables.IsSupportNeoProximitySensor)
                {
                    // 讀取失敗時鎖定距離選項
                    DistanceSelectionCombo.IsEnabled = !neoProximityReadFailed;
                    // One guard covers every sensor control update in this block, so neither the
                    // distance selection handler nor the slider handler writes 0xED during the
                    // load.
                    isNeoProximityUpdating = true;
                    try
                    {
                        if (neoProximityReadFailed)
                        {
                            // 讀取失敗：顯示「--」並鎖定子群組
                            ScreenOffTimerSlider.Value = 0;
                            // Index 0 with the failed flag shows "--", and distance 0 disables
                            // both sub-groups.
                            UpdateScreenOffDisplayText(0);
                            UpdateScreenOffEnabledState(0);
                            UpdateSensitivityEnabledState(0);
                        }
                        else
                        {
                            // The raw distance maps through the option list. Example: options [0,
                            // 3, 2, 1] and raw 2 give index 2.
                            int optionIndex = neoProximityDistanceOptionValues.IndexOf(currentDistanceRaw);
                            // 讀到的值不在選項清單中時記錄警告，UI 退回第一項
                            if (optionIndex < 0 || (!screenOffTimeLocked && !screenOffMinutesOptionValues.Contains(currentScreenOffMinutes)))
                            {
                                // The warning covers an unknown distance and, when the timer is
                                // not locked, an unknown screen-off value. The load then continues
                                // with fallback indexes.
                                Serilog.Log.Warning($"[DisplayWidgetCenter::LoadOLEDSettings] Neo Proximity value not in supported list. ScreenOff: {currentScreenOffMinutes}, Distance: 0x{currentDistanceRaw:X2}");
                            }
                            DistanceSelectionCombo.SelectedIndex = optionIndex >= 0 ? optionIndex : 0;
                            int minutesIndex = screenOffMinutesOptionValues.IndexOf(currentScreenOffMinutes);
                            // 讀回值超過連續上限時，Slider 置於上限
                            if (minutesIndex < 0 && screenOffContinuousMax > 0 && currentScreenOffMinutes > screenOffContinuousMax)
                            {
                                // In the continuous list, option i is i minutes, so the index
                                // equals the max. Example: max 10 and a device value of 15 put the
                                // slider at index 10, shown as 10 minutes.
                                int tailoredIndex = (int)screenOffContinuousMax;
                                minutesIndex = tailoredIndex;
                            }
                            // Any other unknown value puts the slider at 0, the OFF position.
                            ScreenOffTimerSlider.Value = minutesIndex >= 0 ? minutesIndex : 0;
                            UpdateScreenOffDisplayText((int)ScreenOffTimerSlider.Value);
                            // Enabled states follow the raw distance read from the device, not the
                            // combo index chosen as fallback.
                            UpdateScreenOffEnabledState(currentDistanceRaw);
                            UpdateSensitivityEnabledState(currentDistanceRaw);
                        }
                    }
                    finally
                    {
                        isNeoProximityUpdating = false;
                    }
                }

                // Sensitivity
                if (DisplayVariables.IsSupportMotionSensitivity)
                {
                    // The same guard keeps Sensitivity_ValueChanged from writing back the level
                    // that was just read.
                    isNeoProximityUpdating = true;
                    try
                    {
                        // A reported max of 0 falls back to a slider maximum of 10.
                        SensitivitySlider.Maximum = maxSensitivity > 0 ? (double)maxSensitivity : 10;
                        // Maximum is set before Value, so the value read from the device is not
                        // clamped to the previous maximum.
                        SensitivitySlider.Value = currentSensitivity;
                        UpdateSensitivityDisplayText(currentSensitivity);
                    }
                    finally
                    {
                        isNeoProximityUpdating = false;
                    }
                }
            });
        }

        /// <summary>
        /// 更新顯示器像素清潔提醒
        /// </summary>
        /// <param name="sender">預設參數</param>
        /// <param name="e">預設參數</param>
        private void PixelCleaning_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 0..3 maps to raw 0x00, 0x02, 0x04 or 0x08. Index -1 casts to a large uint that
            // matches no case, so 0x00 is sent.
            uint displayReminder = 0x00;
            uint comboBoxSelectedIndex = (uint)PixelReminderCombo.SelectedIndex;
            switch (comboBoxSelectedIndex)
            {
                case 0x00:
                    displayReminder = 0x00;
                    break;
                case 0x01:
                    displayReminder = 0x02;
                    break;
                case 0x02:
                    displayReminder = 0x04;
                    break;
                case 0x03:
                    displayReminder = 0x08;
                    break;
            }
            // The write happens on every selection change, loads included; only the count event
            // checks IsLoadAndSet.
            vcpAPI.SetOLEDReminder(hMonitor, displayReminder);

            if (mainWindow.IsLoadAndSet)
            {
                AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OLEDCare-Pixel Cleaning Reminder", displayReminder.ToString(), "", 1);
            }
        }

        /// <summary>
        /// 更新螢幕位移值
        /// </summary>
        /// <param name="sender">預設參數</param>
        /// <param name="e">預設參數</param>
        private void ScreenMove_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The guard covers the option rebuild and the device reload, so those programmatic
            // selections return here before any write.
            if (isScreenMoveSelectionUpdating) return;
            int index = ScreenMoveCombo.SelectedIndex;
            // An out-of-range index, such as -1 from an empty list, is ignored without writing.
            if (index < 0 || index >= screenMoveOptionValues.Count) return;
            uint applyValue = screenMoveOptionValues[index];
            // IsLoadAndSet does not gate this write, only the event below, so during loads it is
            // the guard above that prevents writes.
            vcpAPI.SetOLEDScreenMove(hMonitor, applyValue);
            if (mainWindow.IsLoadAndSet)
            {
                AppEventManager.Instance.SendCountEvent(
                    DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName,
                    "OLEDCare-Distance Selection", applyValue.ToString(), "", 1);
            }
        }

        /// <summary>
        /// 更新OLED設定 
        /// </summary>
        /// <param name="sender">預設參數</param>
        /// <param name="e">預設參數</param>
        private void ProtectionIntensity_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The previous index is swapped before the write so the check below can detect a move
            // into index 3 rather than a reselection of it.
            int applyMode = ProtectionIntensityCombo.SelectedIndex;
            int oldMode = previousProtectionIntensityIndex;
            previousProtectionIntensityIndex = applyMode;
            vcpAPI.SetOLEDProtectionIntensity(hMonitor, (uint)applyMode);

            // 切換到 Advance（3）時重讀進階項目狀態
            if (applyMode == 3 && oldMode != 3 && mainWindow.IsLoadAndSet)
            {
                // Only for a user change into index 3, the handler's thread pauses 500 ms before
                // the toggle word and screen move are read again.
                Thread.Sleep(500);
                ReloadAdvancedOledRowsStatus();
            }
            // The layout is redone for every change, loads included, so advanced rows appear or
            // disappear as index 3 is entered or left.
            LayoutNewOledRows();

            if (!mainWindow.IsLoadAndSet) return;
            AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OLEDCare-Protection Intensity", applyMode.ToString(), "", 1);
        }

        /// <summary>
        /// 更新 Distance 設定值
        /// </summary>
        private void DistanceSelection_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int distanceIndex = DistanceSelectionCombo.SelectedIndex;
            // An index outside the raw map, for example -1 during an ItemsSource swap, is ignored.
            if (distanceIndex < 0 || distanceIndex >= neoProximityDistanceOptionValues.Count)
                return;

            uint applyDistance = neoProximityDistanceOptionValues[distanceIndex];

            // 依距離值連動鎖定子群組
            UpdateScreenOffEnabledState(applyDistance);
            UpdateSensitivityEnabledState(applyDistance);

            // A write needs a user change (IsLoadAndSet true and guard clear) and a successful
            // 0xED read.
            if (!mainWindow.IsLoadAndSet || isNeoProximityUpdating || neoProximityReadFailed)
                return;

            // ScreenOff Timer 鎖定時沿用讀回值，否則取 Slider 目前對應值
            uint applyScreenOffMinutes = neoProximityCurrentScreenOff;
            // 0xED carries both fields, so a distance change also rewrites screen-off. Example:
            // options [0, 10, 30], the slider at 1 and distance raw 2 send 10 minutes with
            // distance 2.
            if (!screenOffTimeLocked)
            {
                int screenOffIndex = (int)ScreenOffTimerSlider.Value;
                applyScreenOffMinutes = (screenOffIndex >= 0 && screenOffIndex < screenOffMinutesOptionValues.Count) ? screenOffMinutesOptionValues[screenOffIndex] : 0u;
            }

            // 寫入 0xED（ScreenOff + Distance）
            vcpAPI.SetNeoProximitySensor(hMonitor, applyScreenOffMinutes, applyDistance);

            // The event value is the raw distance as two hex digits, for example "FF" for 255.
            AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OLEDCare-Neo Proximity Sensor Distance", applyDistance.ToString("X2"), "", 1);
        }

        /// <summary>
        /// 更新 ScreenOff Timer 設定值（Minutes）
        /// </summary>
        private void ScreenOffTimer_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The slider value is truncated to an index and mapped to minutes. The text updates
            // even when the write below is skipped.
            int screenOffIndex = (int)ScreenOffTimerSlider.Value;
            uint applyScreenOffMinutes = (screenOffIndex >= 0 && screenOffIndex < screenOffMinutesOptionValues.Count) ? screenOffMinutesOptionValues[screenOffIndex] : 0u;
            UpdateScreenOffDisplayText(screenOffIndex);

            // A locked timer also blocks the write, on top of the disabled slider.
            if (!mainWindow.IsLoadAndSet || isNeoProximityUpdating || neoProximityReadFailed || screenOffTimeLocked)
                return;

            // ScreenOff 與 Distance 需一併寫回
            int distanceIndex = DistanceSelectionCombo.SelectedIndex;
            // The distance comes from the combo so the write keeps the current distance; an
            // invalid index sends 0.
            uint applyDistance = (distanceIndex >= 0 && distanceIndex < neoProximityDistanceOptionValues.Count) ? neoProximityDistanceOptionValues[distanceIndex] : 0u;

            // 寫入 0xED（ScreenOff + Distance）
            vcpAPI.SetNeoProximitySensor(hMonitor, applyScreenOffMinutes, applyDistance);
        }

        /// <summary>
        /// ScreenOff Timer 滑鼠放開時記錄 CloudEvent
        /// </summary>
        private void ScreenOffTimer_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // The event is sent on mouse release instead of on every value change, using the text
            // shown, which is either formatted minutes or the OFF string.
            if (mainWindow.IsLoadAndSet)
            {
                AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OLEDCare-Neo Proximity Screen Off", ScreenOffTimerValue.Text, "", 1);
            }
        }

        /// <summary>
        /// 更新 Sensitivity 設定值
        /// </summary>
        private void Sensitivity_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The text always updates, and the write happens only for user changes. A failed 0xED
            // read does not block it, since sensitivity is written through its own VCP call.
            UpdateSensitivityDisplayText((uint)SensitivitySlider.Value);

            if (!mainWindow.IsLoadAndSet || isNeoProximityUpdating)
                return;

            vcpAPI.SetOLEDMotionSensitivity(hMonitor, (uint)SensitivitySlider.Value);
        }

        /// <summary>
        /// Sensitivity 滑鼠放開時記錄 CloudEvent
        /// </summary>
        private void Sensitivity_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (mainWindow.IsLoadAndSet)
            {
                // Sends the truncated slider level, the same value that the last write used.
                AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OLEDCare-Neo Proximity Sensitivity", ((uint)SensitivitySlider.Value).ToString(), "", 1);
            }
        }

        /// <summary>
        /// Checkbox handlers write 1 on check and 0 on uncheck and log ON or OFF, only while
        /// IsLoadAndSet is true. The IsChecked changes made by ReloadAdvancedOledRowsStatus are
        /// therefore neither written nor logged. Saver is bit 3 of the toggle word.
        /// </summary>
        private void Saver_Checked(object sender, RoutedEventArgs e)
        {
            if (mainWindow.IsLoadAndSet)
            {
                vcpAPI.SetOLEDDisplaySaver(hMonitor, 1);
                AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OLEDCare-Screen Saver Control", "ON", "", 1);
            }
        }

        private void Saver_Unchecked(object sender, RoutedEventArgs e)
        {
            if (mainWindow.IsLoadAndSet)
            {
                vcpAPI.SetOLEDDisplaySaver(hMonitor, 0);
                AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OLEDCare-Screen Saver Control", "OFF", "", 1);
            }
        }

        /// <summary>
        /// Logo detection is read from bit 5 of the toggle word but written through its own call.
        /// </summary>
        private void Adjust_Checked(object sender, RoutedEventArgs e)
        {
            if (mainWindow.IsLoadAndSet)
            {
                vcpAPI.SetOLEDAdjustLogo(hMonitor, 1);
                AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OLEDCare-Logo Detection", "ON", "", 1);
            }
        }

        private void Adjust_Unchecked(object sender, RoutedEventArgs e)
        {
            if (mainWindow.IsLoadAndSet)
            {
                vcpAPI.SetOLEDAdjustLogo(hMonitor, 0);
                AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OLEDCare-Logo Detection", "OFF", "", 1);
            }
        }

        /// <summary>
        /// Taskbar detection is read from bit 11 of the toggle word but written through its own
        /// call.
        /// </summary>
        private void Taskbar_Checked(object sender, RoutedEventArgs e)
        {
            if (mainWindow.IsLoadAndSet)
            {
                vcpAPI.SetOLEDTaskbarDetection(hMonitor, 1);
                AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OLEDCare-Taskbar Detection", "ON", "", 1);
            }
        }


        private void Taskbar_Unchecked(object sender, RoutedEventArgs e)
        {
            if (mainWindow.IsLoadAndSet)
            {
                vcpAPI.SetOLEDTaskbarDetection(hMonitor, 0);
                AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OLEDCare-Taskbar Detection", "OFF", "", 1);
            }
        }

        /// <summary>
        /// Boundary detection is read from bit 12 of the toggle word.
        /// </summary>
        private void Boundary_Checked(object sender, RoutedEventArgs e)
        {
            if (mainWindow.IsLoadAndSet)
            {
                vcpAPI.SetOLEDBoundaryDetection(hMonitor, 1);
                AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OLEDCare-Boundary Detection", "ON", "", 1);
            }
        }

        private void Boundary_Unchecked(object sender, RoutedEventArgs e)
        {
            if (mainWindow.IsLoadAndSet)
            {
                vcpAPI.SetOLEDBoundaryDetection(hMonitor, 0);
                AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OLEDCare-Boundary Detection", "OFF", "", 1);
            }
        }

        /// <summary>
        /// Outer dimming is read from bit 13 of the toggle word.
        /// </summary>
        private void OuterDimming_Checked(object sender, RoutedEventArgs e)
        {
            if (mainWindow.IsLoadAndSet)
            {
                vcpAPI.SetOLEDOuterDimmingControl(hMonitor, 1);
                AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OLEDCare-Outer Dimming Control", "ON", "", 1);
            }
        }

        private void OuterDimming_Unchecked(object sender, RoutedEventArgs e)
        {
            if (mainWindow.IsLoadAndSet)
            {
                vcpAPI.SetOLEDOuterDimmingControl(hMonitor, 0);
                AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OLEDCare-Outer Dimming Control", "OFF", "", 1);
            }
        }

        /// <summary>
        /// Global dimming is read from bit 14 of the toggle word.
        /// </summary>
        private void GlobalDimming_Checked(object sender, RoutedEventArgs e)
        {
            if (mainWindow.IsLoadAndSet)
            {
                vcpAPI.SetOLEDGlobalDimmingControl(hMonitor, 1);
                AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OLEDCare-Global Dimming Control", "ON", "", 1);
            }
        }

        private void GlobalDimming_Unchecked(object sender, RoutedEventArgs e)
        {
            if (mainWindow.IsLoadAndSet)
            {
                vcpAPI.SetOLEDGlobalDimmingControl(hMonitor, 0);
                AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OLEDCare-Global Dimming Control", "OFF", "", 1);
            }
        }

        /// <summary>
        /// Uniform brightness is read from bit 6 of the toggle word. Its row is shown on both old
        /// and new models.
        /// </summary>
        private void Uniform_Checked(object sender, RoutedEventArgs e)
        {
            if (mainWindow.IsLoadAndSet)
            {
                vcpAPI.SetOLEDUniformBrightness(hMonitor, 1);
                AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OLEDCare-Uniform Brightness", "ON", "", 1);
            }
        }

        private void Uniform_Unchecked(object sender, RoutedEventArgs e)
        {
            if (mainWindow.IsLoadAndSet)
            {
                vcpAPI.SetOLEDUniformBrightness(hMonitor, 0);
                AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OLEDCare-Uniform Brightness", "OFF", "", 1);
            }
        }

        private void Target_Checked(object sender, RoutedEventArgs e)
        {
            if (mainWindow.IsLoadAndSet)
            {
                // A new window is created on every check, replacing the reference to any earlier
                // one. The stored flag for selectIndex is what LoadOLEDSettings later uses to
                // restore the box.
                targetWindow = new TargetModeWindow(width_X, height_Y);
                DisplayVariables.TargetModeEnableList[selectIndex] = true;
                targetWindow.SetTargetModeTimer(true);
                targetWindow.Show();
                TargetCB.IsChecked = true;
                Serilog.Log.Information("[DisplayWidgetCenter::Target_Checked] Target Mode ON !");
                AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OLEDCare-Target Mode", "ON", "", 1);
            }
        }

        private void Target_Unchecked(object sender, RoutedEventArgs e)
        {
            if (mainWindow.IsLoadAndSet)
            {
                // Null-conditional calls allow unchecking when no window was created, for example
                // when the box was restored from TargetModeEnableList at load.
                targetWindow?.SetTargetModeTimer(false);
                DisplayVariables.TargetModeEnableList[selectIndex] = false;
                TargetCB.IsChecked = false;
                targetWindow?.Close();
                Serilog.Log.Information("[DisplayWidgetCenter::Target_Checked] Target Mode OFF !");
                AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OLEDCare-Target Mode", "OFF", "", 1);
            }
        }

        private void PixelApply_Click(object sender, RoutedEventArgs e)
        {
            // The cleaning command is sent on every click; IsLoadAndSet only gates the event.
            vcpAPI.SetOLEDPixelCleaning(hMonitor, 1);
            if (mainWindow.IsLoadAndSet)
            {
                AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OLEDCare-Pixel Cleaning", "", "", 1);
            }
        }

        /// <summary>
        /// 新版 OLED 項目排版資料列
        /// </summary>
        private class OledRow
        {
            /// <summary>
            /// Controls that are shown or hidden together with the row in LayoutNewOledRows.
            /// </summary>
            public FrameworkElement[] VisibilityControls;
            /// <summary>
            /// Divider element, placed DividerOffset below the row's top and given the same
            /// visibility as the row.
            /// </summary>
            public FrameworkElement Divider;
            /// <summary>
            /// Evaluated once per layout pass; false hides the row and gives it no vertical space.
            /// </summary>
            public Func<bool> IsVisible;
            /// <summary>
            /// Distance from this row's top to the top of the next visible row.
            /// </summary>
            public double ContentHeight;
            /// <summary>
            /// Distance from this row's top to its divider; the last visible divider sets the
            /// sub-grid height.
            /// </summary>
            public double DividerOffset;
            /// <summary>
            /// Sets the margins of the row's controls for the given top y.
            /// </summary>
            public Action<double> PositionAt;
        }
    }
}
