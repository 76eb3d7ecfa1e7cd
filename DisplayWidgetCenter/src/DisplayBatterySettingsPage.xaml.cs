/*
 * Runs a WPF settings page for a monitor's battery and power-delivery options, made of five check
 * boxes and two threshold combos. The constructor fills both combos. PagePreNavigate then binds
 * the page to a display, lays out the rows from DisplayVariables and copies the stored choices
 * from UserVariables into the controls. Each check or selection handler, unless the main window
 * reports first init, writes the new value to both a PriviToPowerSavingManager and UserVariables,
 * so both follow the UI. CloseWindow stops the manager's check timer, and SetThemeStyle and
 * SetLanguageAndStringUI restyle the page from DeviceStatus.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


using DisplayIpc;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// DisplayBatterySettingsPage.xaml 的交互逻辑
    /// </summary>
    public partial class DisplayBatterySettingsPage : BasePage
    {
        #region 成员变量
        /// <summary>
        /// Display handle and model name, set by PagePreNavigate and passed on to the power-saving
        /// manager; nothing else in this page reads them.
        /// </summary>
        private IntPtr hMonitor;
        private string modelName;
        private VCPAPI vcpAPI = new VCPAPI();
        private AppEvent appEvent = new AppEvent();
        /// <summary>
        /// Holds the theme last applied by SetThemeStyle and stays NONE until that method runs.
        /// </summary>
        public ThemeStyle currentPageTheme = ThemeStyle.NONE;
        /// <summary>
        /// Updated from DeviceStatus by SetLanguageAndStringUI.
        /// </summary>
        public uint currentLanguageCode = 2;
        /// <summary>
        /// Owning window, whose IsFirstInit flag every control handler checks before doing
        /// anything.
        /// </summary>
        private MainWindow mainWindow = null;

        /// <summary>
        /// One manager per page; it receives every change made through the handlers and owns the
        /// check timer that CloseWindow stops.
        /// </summary>
        private PriviToPowerSavingManager priviToPowerSavingManager = new PriviToPowerSavingManager();
        #endregion

        public DisplayBatterySettingsPage(MainWindow mainWin)
        {
            InitializeComponent();
            // Assigned before SetComboBoxLanguage because setting the combo indexes there raises
            // SelectionChanged, and those handlers read mainWindow.IsFirstInit.
            mainWindow = mainWin;

            //设置List<string>
            SetComboBoxLanguage();
        }

        #region 界面预加载，状态初始化
        /// <summary>
        /// 界面预加载
        /// </summary>
        public void PagePreNavigate(IntPtr displayPtr, string deviceName)
        {
            // The manager is synced with the new display first, so any handler that LoadStatus
            // triggers writes to that display. Layout runs before LoadStatus, and both read
            // DisplayVariables to decide what the display supports.
            hMonitor = displayPtr;
            modelName = deviceName;
            priviToPowerSavingManager.SyncDisplayIntptr(hMonitor, modelName);
            SetFunctionVisibilityByBatteryType();
            LoadStatus();
            SetLanguageFontWeight();
        }

        /// <summary>
        /// 关闭窗口，退出必要事务
        /// </summary>
        public void CloseWindow()
        {
            // Only the manager's check timer is stopped; the controls and the stored values in
            // UserVariables are left as they are.
            priviToPowerSavingManager.SetCheckTimer(false);
        }

        /// <summary>
        /// UI界面状态更新
        /// </summary>
        public void LoadStatus()
        {
            // Stored values are applied first, then overridden when battery level support is
            // missing, and then the combos of unchecked boxes are disabled. Setting IsChecked or
            // SelectedIndex raises the handlers, which outside first init write the same values
            // back to the manager and UserVariables.
            Action action = () =>
            {
                BatteryModeCB.IsChecked = UserVariables.UIsPriviToPowerSavingEnable;
                AutoBatteryModeCombo.SelectedIndex = UserVariables.UAutoPowerSavingIndex;
                OptimizedBatteryChargingCB.IsChecked = UserVariables.UIsPriviToOptimizedBatteryChargingEnable;
                BalancedLaptopBatteryCB.IsChecked = UserVariables.UIsPriviToBalancedLaptopBatteryEnable;
                StopPowerDeliveryCB.IsChecked = UserVariables.UIsPriviToStopPowerDeliveryEnable;
                StopPowerDeliveryCombo.SelectedIndex = UserVariables.UStopPowerDeliveryIndex;
                DimmingBrightnessCB.IsChecked = UserVariables.UIsPriviToDimmingBrightnessEnable;

                if (!DisplayVariables.IsSupportPriviToBatteryLevel)
                {
                    // Forcing these off raises the Unchecked handlers. Outside first init, that
                    // also stores false in UserVariables for all three features.
                    BatteryModeCB.IsChecked = false;
                    OptimizedBatteryChargingCB.IsChecked = false;
                    StopPowerDeliveryCB.IsChecked = false;
                }

                // Only the disable side is set here. A combo whose box is checked keeps its
                // current IsEnabled, which the Checked handler sets to true outside first init.
                if (BatteryModeCB.IsChecked == false)
                {
                    AutoBatteryModeCombo.IsEnabled = false;
                }

                if(StopPowerDeliveryCB.IsChecked == false)
                {
                    StopPowerDeliveryCombo.IsEnabled = false;
                }
            };

            // Invoke runs the action synchronously on the page's dispatcher thread, so LoadStatus
            // can be called from another thread and returns only after the controls are updated.
            this.Dispatcher.Invoke(action);
        }

        /// <summary>
        /// 是否启用高刷新率
        /// </summary>
        private bool IsEnableHighRefreshRate()
        {
            // Passes the display's refresh rate list to the helper with 50 as the threshold.
            return DisplayRefreshRateHelper.HasRefreshRateAbove(DisplayVariables.DisplayRefreshRates, 50f);
        }

        /// <summary>
        /// 根据屏幕供电方式设置功能界面显示
        /// </summary>
        private void SetFunctionVisibilityByBatteryType()
        {
            // Every row is made visible first, so a row hidden for an earlier display does not
            // stay hidden after switching to a display that supports it.
            BatteryModeGrid.Visibility = Visibility.Visible;
            OptimizedBatteryChargingGrid.Visibility = Visibility.Visible;
            BalancedLaptopBatteryGrid.Visibility = Visibility.Visible;
            StopPowerDeliveryGrid.Visibility = Visibility.Visible;
            DimmingBrightnessGrid.Visibility = Visibility.Visible;

            if (DisplayVariables.IsSupportPriviToBatteryLevel)
            {
                // Rows are stacked inside one cell by top margin: 0, 180, 265, 350, 530. The
                // battery-mode and stop-power-delivery rows get 180 because each also holds a
                // threshold combo. The other rows are 85 apart.
                BatteryModeGrid.Margin = new Thickness(-5, 0, 0, 0);
                OptimizedBatteryChargingGrid.Margin = new Thickness(-5, 180, 0, 0);
                BalancedLaptopBatteryGrid.Margin = new Thickness(-5, 265, 0, 0);
                StopPowerDeliveryGrid.Margin = new Thickness(-5, 350, 0, 0);
                DimmingBrightnessGrid.Margin = new Thickness(-5, 530, 0, 0);
            }
            else
            {
                BatteryModeGrid.Visibility = Visibility.Hidden;
                OptimizedBatteryChargingGrid.Visibility = Visibility.Hidden;
                StopPowerDeliveryGrid.Visibility = Visibility.Hidden;
                // Without battery level support, the balanced-laptop row shows only when
                // PriviToPDInString is non-empty. A null value also counts as non-empty here.
                // Dimming moves up to 85 or 0 to fill the gap.
                if (DisplayVariables.PriviToPDInString != "")
                {
                    BalancedLaptopBatteryGrid.Margin = new Thickness(-5, 0, 0, 0);
                    DimmingBrightnessGrid.Margin = new Thickness(-5, 85, 0, 0);
                }
                else
                {
                    BalancedLaptopBatteryGrid.Visibility = Visibility.Hidden;
                    DimmingBrightnessGrid.Margin = new Thickness(-5, 0, 0, 0);
                }
            }
        }

        /// <summary>
        /// 设置语言
        /// </summary>
        public void SetLanguageAndStringUI()
        {
            // Stores the device language code and then reloads the page strings through
            // SetLanguageDictionary; the title font weights are not changed here, only in
            // PagePreNavigate.
            currentLanguageCode = DeviceStatus.DeviceLanguageCode;
            SetLanguageDictionary();
        }

        /// <summary>
        /// 设置语言字体粗细
        /// </summary>
        private void SetLanguageFontWeight()
        {
            // Language code 13 gets Heavy titles and every other code gets Medium; all five row
            // titles are always set together.
            if (DeviceStatus.DeviceLanguageCode == 13)
            {
                BatteryMode.FontWeight = FontWeights.Heavy;
                OptimizedBatteryCharging.FontWeight = FontWeights.Heavy;
                BalancedLaptopBattery.FontWeight = FontWeights.Heavy;
                StopPowerDelivery.FontWeight = FontWeights.Heavy;
                DimmingBrightness.FontWeight = FontWeights.Heavy;
            }
            else
            {
                BatteryMode.FontWeight = FontWeights.Medium;
                OptimizedBatteryCharging.FontWeight = FontWeights.Medium;
                BalancedLaptopBattery.FontWeight = FontWeights.Medium;
                StopPowerDelivery.FontWeight = FontWeights.Medium;
                DimmingBrightness.FontWeight = FontWeights.Medium;
            }
        }
        #endregion

        #region UI响应事件
        private void BatteryMode_Checked(object sender, RoutedEventArgs e)
        {
            // While the main window reports first init, the handler returns at once, so
            // programmatic setup changes neither the manager nor UserVariables. Setting IsChecked
            // to the value it already has raises no further event, so the assignment below does
            // not recurse.
            if (mainWindow.IsFirstInit) return;

            priviToPowerSavingManager.BatteryModeEnable = true;
            BatteryModeCB.IsChecked = true;
            AutoBatteryModeCombo.IsEnabled = true;
            UserVariables.UIsPriviToPowerSavingEnable = true;
        }

        private void BatteryMode_Unchecked(object sender, RoutedEventArgs e)
        {
            if (mainWindow.IsFirstInit) return;

            priviToPowerSavingManager.BatteryModeEnable = false;
            BatteryModeCB.IsChecked = false;
            AutoBatteryModeCombo.IsEnabled = false;
            UserVariables.UIsPriviToPowerSavingEnable = false;
        }

        /// <summary>
        /// The combo index goes unchanged to both the manager and UserVariables. For example,
        /// picking "30 %" stores 2, and a cleared selection would pass -1 through.
        /// </summary>
        private void AutoBatteryMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (mainWindow.IsFirstInit) return;

            priviToPowerSavingManager.RemainingBatteryIndex = AutoBatteryModeCombo.SelectedIndex;
            UserVariables.UAutoPowerSavingIndex = AutoBatteryModeCombo.SelectedIndex;
        }

        /// <summary>
        /// Same pattern as battery mode, but with no combo to enable or disable.
        /// </summary>
        private void OptimizedBatteryCharging_Checked(object sender, RoutedEventArgs e)
        {
            if (mainWindow.IsFirstInit) return;

            priviToPowerSavingManager.OptimizedBatteryChargingEnable = true;
            OptimizedBatteryChargingCB.IsChecked = true;
            UserVariables.UIsPriviToOptimizedBatteryChargingEnable = true;
        }

        private void OptimizedBatteryCharging_Unchecked(object sender, RoutedEventArgs e)
        {
            if (mainWindow.IsFirstInit) return;

            priviToPowerSavingManager.OptimizedBatteryChargingEnable = false;
            OptimizedBatteryChargingCB.IsChecked = false;
            UserVariables.UIsPriviToOptimizedBatteryChargingEnable = false;
        }

        /// <summary>
        /// Same pattern again: manager flag, check box and stored flag are set together.
        /// </summary>
        private void BalancedLaptopBattery_Checked(object sender, RoutedEventArgs e)
        {
            if (mainWindow.IsFirstInit) return;

            priviToPowerSavingManager.BalancedLaptopBatteryEnable = true;
            BalancedLaptopBatteryCB.IsChecked = true;
            UserVariables.UIsPriviToBalancedLaptopBatteryEnable = true;
        }

        private void BalancedLaptopBattery_Unchecked(object sender, RoutedEventArgs e)
        {
            if (mainWindow.IsFirstInit) return;

            priviToPowerSavingManager.BalancedLaptopBatteryEnable = false;
            BalancedLaptopBatteryCB.IsChecked = false;
            UserVariables.UIsPriviToBalancedLaptopBatteryEnable = false;
        }

        /// <summary>
        /// Like battery mode, this pair also enables or disables its threshold combo so that a
        /// threshold can only be picked while the feature is on.
        /// </summary>
        private void StopPowerDelivery_Checked(object sender, RoutedEventArgs e)
        {
            if (mainWindow.IsFirstInit) return;

            priviToPowerSavingManager.StopPowerDeliveryEnable = true;
            StopPowerDeliveryCB.IsChecked = true;
            StopPowerDeliveryCombo.IsEnabled = true;
            UserVariables.UIsPriviToStopPowerDeliveryEnable = true;
        }

        private void StopPowerDelivery_Unchecked(object sender, RoutedEventArgs e)
        {
            if (mainWindow.IsFirstInit) return;

            priviToPowerSavingManager.StopPowerDeliveryEnable = false;
            StopPowerDeliveryCB.IsChecked = false;
            StopPowerDeliveryCombo.IsEnabled = false;
            UserVariables.UIsPriviToStopPowerDeliveryEnable = false;
        }

        /// <summary>
        /// Uses the same index mapping as the battery-mode combo, because both combos share one
        /// item list.
        /// </summary>
        private void StopPowerDelivery_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (mainWindow.IsFirstInit) return;

            priviToPowerSavingManager.StopPowerDeliveryIndex = StopPowerDeliveryCombo.SelectedIndex;
            UserVariables.UStopPowerDeliveryIndex = StopPowerDeliveryCombo.SelectedIndex;
        }

        /// <summary>
        /// The last of the five feature pairs, again with no combo attached.
        /// </summary>
        private void DimmingBrightness_Checked(object sender, RoutedEventArgs e)
        {
            if (mainWindow.IsFirstInit) return;

            priviToPowerSavingManager.DimmingBrightnessEnable = true;
            DimmingBrightnessCB.IsChecked = true;
            UserVariables.UIsPriviToDimmingBrightnessEnable = true;
        }

        private void DimmingBrightness_Unchecked(object sender, RoutedEventArgs e)
        {
            if (mainWindow.IsFirstInit) return;

            priviToPowerSavingManager.DimmingBrightnessEnable = false;
            DimmingBrightnessCB.IsChecked = false;
            UserVariables.UIsPriviToDimmingBrightnessEnable = false;
        }
        #endregion

        /// <summary>
        /// 设置ComboBox语言
        /// </summary>
        private void SetComboBoxLanguage()
        {
            // One list instance backs both combos, so they always offer the same six thresholds:
            // index i shows (i + 1) * 10 %, from 10 % at index 0 to 60 % at index 5.
            IList<string> comboBoxItem = new List<string>();
            comboBoxItem.Clear();
            comboBoxItem.Add("10 %");
            comboBoxItem.Add("20 %");
            comboBoxItem.Add("30 %");
            comboBoxItem.Add("40 %");
            comboBoxItem.Add("50 %");
            comboBoxItem.Add("60 %");

            AutoBatteryModeCombo.ItemsSource = comboBoxItem;
            StopPowerDeliveryCombo.ItemsSource = comboBoxItem;

            // Index 3 is the fourth item, so both combos start at "40 %". This is overwritten by
            // LoadStatus with the stored index. Setting it raises the SelectionChanged handlers,
            // which store 3, so the stored indexes are put back for LoadStatus to read.
            int autoPowerSavingIndex = UserVariables.UAutoPowerSavingIndex;
            int stopPowerDeliveryIndex = UserVariables.UStopPowerDeliveryIndex;
            AutoBatteryModeCombo.SelectedIndex = 3;
            StopPowerDeliveryCombo.SelectedIndex = 3;
            UserVariables.UAutoPowerSavingIndex = autoPowerSavingIndex;
            UserVariables.UStopPowerDeliveryIndex = stopPowerDeliveryIndex;
        }

        /// <summary>
        /// 设置页面并显样式
        /// </summary>
        public void SetThemeStyle()
        {
            // The theme is recorded even when it matches none of the branches below; in that case
            // the combo colours are left unchanged.
            currentPageTheme = DeviceStatus.DeviceTheme;
            // Each branch sets foreground and background for both combos. The background is white
            // in all three branches, and only the foreground differs: white for theme value 0,
            // black for Standard and #ebebeb for ProArt.
            if ((int)DeviceStatus.DeviceTheme == 0)
            {
                AutoBatteryModeCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                AutoBatteryModeCombo.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                StopPowerDeliveryCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                StopPowerDeliveryCombo.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
            {
                AutoBatteryModeCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                AutoBatteryModeCombo.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                StopPowerDeliveryCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                StopPowerDeliveryCombo.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
            {
                AutoBatteryModeCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ebebeb"));
                AutoBatteryModeCombo.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                StopPowerDeliveryCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ebebeb"));
                StopPowerDeliveryCombo.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            }
        }
    }
}
