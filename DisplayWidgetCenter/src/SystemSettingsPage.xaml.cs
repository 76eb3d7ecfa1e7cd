/*
 * Hosts the system settings user control inside this page and passes calls from the main window
 * through to that control's view model. The constructor copies theme, language and device name
 * from DeviceStatus into one settings object, builds the control from it, and adds the control to
 * the grid. Most public methods forward to the view model with a null-conditional call, so they do
 * nothing while the control or its view model is null. SetThemeStyle refreshes that same settings
 * object from DeviceStatus and applies it to the control again.
 */
using DisplayIpc;
using Serilog;
using System;
using System.Windows;
using System.Windows.Controls;
using DisplayWidgetCenter.SystemSettings;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// SystemSettingsPage.xaml 的互動邏輯
    /// </summary>
    public partial class SystemSettingsPage : BasePage
    {
        private readonly MainWindow _mainWindow;
        private readonly DeviceContentSettings _dSettings;
        private SystemSettingsContent ContentView;
        /// <summary>
        /// Reads and writes a static on SystemSettingsViewModel, so every page instance and view
        /// model share one flag.
        /// </summary>
        public static bool IsManualThemeSetBackFromLightBar
        {
            get => SystemSettingsViewModel.IsManualThemeSetBackFromLightBar;
            set => SystemSettingsViewModel.IsManualThemeSetBackFromLightBar = value;
        }

        public SystemSettingsPage(MainWindow mainWin)
        {
            _mainWindow = mainWin;
            //建立使用者控制項的ＤＴＯ
            _dSettings = new DeviceContentSettings()
            {
                Theme = DeviceStatus.DeviceTheme,
                Language = DeviceStatus.DeviceLanguageCode,
                Device = DeviceStatus.DeviceName
            };

            // The control is added only after InitializeComponent because SystemSettingsGrid does
            // not exist before it runs.
            InitializeComponent();
            // 建立使用者控制項，注入參數
            ContentView = new SystemSettingsContent(_dSettings);
            // 將使用者控制項加到容器中
            SystemSettingsGrid.Children.Add(ContentView);
        }

        private SystemSettingsViewModel VM => ContentView?.ViewModel;

        public bool IsSetThemeByModel
        {
            // Reads as false when there is no view model, and the setter then drops the value.
            get => VM?.IsSetThemeByModel ?? false;
            set { if (VM != null) VM.IsSetThemeByModel = value; }
        }
        public void SetSupportStatus(bool isSupport)
        {
            VM?.SetSupportStatus(isSupport);
        }

        public void SetHDRAndPowerMode(uint mode, bool isEnable)
        {
            VM?.SetHDRAndPowerMode(mode, isEnable);
        }

        public void SetPowerSavingUI(ProductLine deviceSeries)
        {
            VM?.SetPowerSavingUI(deviceSeries);
        }

        public void SetNormalPowerMode(bool isNormal)
        {
            VM?.SetNormalPowerMode(isNormal);
        }

        public void SetPresentMonitor(IntPtr monitor)
        {
            VM?.SetPresentMonitor(monitor);
        }

        public void PagePreNavigate(IntPtr displayPtr, string inputSource = "")
        {
            VM?.PagePreNavigate(displayPtr, inputSource);
        }
        public void SetLanguageAndStringUI()
        {
            // The view's labels take their texts from its own copy of the language dictionary.
            SetThemeStyle();
            // SetThemeStyle runs first so the control already holds the current theme and language
            // when the view model rebuilds its strings.
            VM?.SetLanguageAndStringUI();
        }
        public void SetThemeStyle()
        {
            try
            {
                // 先更新 _dSettings
                if (_dSettings != null)
                {
                    // This updates the instance the control was built with, rather than creating a
                    // new one.
                    _dSettings.Theme = DeviceStatus.DeviceTheme;
                    _dSettings.Language = DeviceStatus.DeviceLanguageCode;
                }

                // 如果有外部要強制更新 (e.g. 手動改語言):
                ContentView?.ApplyDeviceContentSettings(_dSettings);
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so callers such as SetLanguageAndStringUI
                // still go on to the view model step.
                Log.Error($"[SystemSettingsPage::SetThemeStyle] {ex}");
            }
        }

        public void LoadHDRSupport()
        { 
            VM?.LoadHDRSupport();
        }

        public void isEnableSystemSettingsPage(bool isEnable)
        {
            // Invoke runs synchronously on the UI thread, so background threads can call this, but
            // they block until the enabled state is set.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (ContentView != null)
                {
                    ContentView.IsEnabled = isEnable;
                }
            });
            
        }
        public void SetPortablePowerSavingUI(bool isShow)
        {
            VM?.SetPortablePowerSavingUI(isShow);
        }

        public void SetThemeIndex(int index)
        {
            VM?.SetThemeIndex(index);
        }

        public void InitialThemeMode()
        {
            VM?.InitialThemeMode();
        }

        public void SetTimerStatus(bool isEnable)
        {
            VM?.SetTimerStatus(isEnable);
        }

        public void LoadLanguage()
        {
            VM?.LoadLanguage();
        }

        public void ClosePowerModePopup()
        {
            VM?.ClosePowerModePopup();
        }
    }
}
