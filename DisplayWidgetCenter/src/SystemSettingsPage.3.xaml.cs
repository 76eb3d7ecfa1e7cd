/*
 * Runs a settings page for a monitor's HDR switch, its standard or power-saving mode, the Windows
 * and app light/dark theme, and taskbar auto-hide. LoadStatus reads the current state from
 * DisplayVariables, the registry and the shell and pushes it into the controls. The Checked and
 * Unchecked handlers then write the user's choices back to the monitor through VCPAPI or HDRInfo,
 * to the registry, or to the shell through SHAppBarMessage. PagePreNavigate must set hMonitor
 * before any power-mode handler runs, because every VCP write targets it. isLoading mutes theme
 * usage events during loading, and isfirstInit skips the power-saving confirmation dialog until a
 * power-mode handler has run once.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Threading;

using Serilog;
using Microsoft.Win32;
using System.Runtime.InteropServices;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// SystemSettingsPage.xaml 的互動邏輯
    /// </summary>
    public partial class SystemSettingsPage : BasePage
    {
        /// <summary>
        /// Reads the taskbar state when dwMessage is ABM_GETSTATE and writes it when dwMessage is
        /// ABM_SETSTATE; the struct goes by ref, so its field order must match the native
        /// APPBARDATA layout.
        /// </summary>
        [DllImport("SHELL32", CallingConvention = CallingConvention.StdCall)]
        private static extern uint SHAppBarMessage(int dwMessage, ref APPBARDATA pData);

        /// <summary>
        /// Mode selectors accepted by SetHDRAndPowerMode; any other mode value makes that method do
        /// nothing.
        /// </summary>
        private const uint HDRModeId = 0;
        private const uint PowerSavingModeId = 1;
        /// <summary>
        /// Values passed to vcpAPI.SetPowerSaving for the standard and power-saving states.
        /// </summary>
        private const uint NormalPowerValue = 0;
        private const uint PowerSavingPowerValue = 1;

        /// <summary>
        /// Supplies IsFirstInit, which gates the usage events, and the size used to place the
        /// confirmation dialog.
        /// </summary>
        private MainWindow mainWindow;
        private VCPAPI vcpAPI = new VCPAPI();
        private HDRInfo getHDRInfo = new HDRInfo();
        private AppEvent appEvent = new AppEvent();

        /// <summary>
        /// Monitor handle that every SetPowerSaving call targets; it stays IntPtr.Zero until
        /// SetPresentMonitor is called.
        /// </summary>
        private IntPtr hMonitor;
        /// <summary>
        /// Stays true until STDMode_Checked or PowerMode_Checked first completes; while it is true,
        /// PowerMode_Checked restores power saving without asking the user.
        /// </summary>
        private bool isfirstInit = true;
        /// <summary>
        /// True only inside LoadStatus, so radios checked from registry values are not reported as
        /// user clicks.
        /// </summary>
        private bool isLoading = false;

        /// <summary>
        /// Message codes passed as dwMessage to SHAppBarMessage.
        /// </summary>
        private int ABM_GETSTATE = 4; // 取得桌面右下方工具列(taskbar)的狀態
        private int ABM_SETSTATE = 10; // 設置桌面右下方工具列(taskbar)的狀態

        /// <summary>
        /// Managed mirror of the shell structure; this class sets only lParam, which carries the
        /// new state for ABM_SETSTATE, and leaves the other fields at their defaults.
        /// </summary>
        private struct APPBARDATA
        {
            public int cbSize;
            public IntPtr hWnd;
            public int uCallbackMessage;
            public int uEdge;
            public RECT rc;
            public int lParam;
        }

        private struct RECT
        {
            public int left, top, right, bottom;
        }

        /// <summary>
        /// InitializeComponent has to run first, because LoadHDRSupport reads and writes HDRCB.
        /// </summary>
        public SystemSettingsPage(MainWindow mainWin)
        {
            mainWindow = mainWin;
            InitializeComponent();

            isfirstInit = true;
            LoadHDRSupport();
        }

        /// <summary>
        /// Setting IsChecked in code raises the radios' Checked events, so checking STDMode here
        /// also runs STDMode_Checked, which writes the normal power value to hMonitor.
        /// </summary>
        public void SetSupportStatus(bool isSupport)
        {
            if(isSupport)
            {
                STDMode.IsEnabled = true;
                PowerMode.IsEnabled = true;

                if (DisplayVariables.IsPowerSavingMode)
                {
                    STDMode.IsChecked = false;
                    PowerMode.IsChecked = true;
                }
                else
                {
                    STDMode.IsChecked = true;
                    PowerMode.IsChecked = false;
                }

                if (DisplayVariables.IsHDRSupport)
                {
                    HDRCB.IsEnabled = true;
                }
                else
                {
                    HDRCB.IsEnabled = false;
                }
            }
            else
            {
                // Unsupported devices get all three controls locked, with the standard radio
                // forced on.
                isEnableSystemSettingsPage(false);
            }
        }

        /// <summary>
        /// Only ever checks a radio; the Checked handler of that radio unchecks the other one.
        /// </summary>
        public void SetNormalPowerMode(bool isNormal)
        {
            if(isNormal)
            {
                STDMode.IsChecked = true;
            }
            else
            {
                PowerMode.IsChecked = true;
            }
        }

        public void SetLanguageAndStringUI()
        {
            SetLanguageDictionary();
        }

        /// <summary>
        /// Runs through Dispatcher.Invoke so it can be called from a non-UI thread; theme values
        /// other than the three tested leave the label as it is.
        /// </summary>
        public void SetThemeStyle()
        {
            Action action = () =>
            {
                if (DeviceStatus.DeviceTheme == ThemeStyle.None)
                {
                    SystemSettingsLabel.FontFamily = new System.Windows.Media.FontFamily("SegoeUI");
                    SystemSettingsLabel.FontWeight = FontWeights.Bold;
                }
                else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                {
                    SystemSettingsLabel.FontFamily = new System.Windows.Media.FontFamily("SegoeUI");
                    SystemSettingsLabel.FontWeight = FontWeights.Bold;
                }
                else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                {
                    SystemSettingsLabel.FontFamily = new System.Windows.Media.FontFamily("CenturyGothicPro");
                    SystemSettingsLabel.FontWeight = FontWeights.Normal;
                }
            };
            Dispatcher.Invoke(action);
        }

        /// <summary>
        /// Only the false case does anything. Checking STDMode before disabling it fires
        /// STDMode_Checked, which sends the normal power value to the monitor.
        /// </summary>
        public void isEnableSystemSettingsPage(bool isEnable)
        {
            if (!isEnable)
            {
                STDMode.IsChecked = true;
                STDMode.IsEnabled = false;
                PowerMode.IsEnabled = false;
                HDRCB.IsEnabled = false;
            }
        }

        public void SetPresentMonitor(IntPtr monitor)
        {
            hMonitor = monitor;
        }

        /// <summary>
        /// The monitor handle has to be stored before LoadStatus, because the radio events raised
        /// while loading send VCP writes to hMonitor.
        /// </summary>
        public void PagePreNavigate(IntPtr displayPtr)
        {
            SystemSettingsGrid.Visibility = System.Windows.Visibility.Visible;
            SetPresentMonitor(displayPtr);
            LoadStatus();
        }

        /// <summary>
        /// Four cases: HDR on locks both power radios on standard; HDR off unlocks power saving;
        /// power saving on checks and locks PowerMode and frees STDMode; power saving off is the
        /// reverse. For example, mode 1 with isEnable true leaves PowerMode checked and disabled.
        /// </summary>
        public void SetHDRAndPowerMode(uint mode, bool isEnable)
        {
            Action action = () =>
            {
                if (mode == HDRModeId)
                {
                    if (isEnable)
                    {
                        HDRCB.IsChecked = true;
                        STDMode.IsChecked = true;
                        STDMode.IsEnabled = false;
                        PowerMode.IsEnabled = false;
                    }
                    else
                    {
                        HDRCB.IsChecked = false;
                        STDMode.IsChecked = true;
                        PowerMode.IsEnabled = true;
                    }
                }
                else if (mode == PowerSavingModeId)
                {
                    if (isEnable)
                    {
                        STDMode.IsChecked = false;
                        STDMode.IsEnabled = true;
                        PowerMode.IsChecked = true;
                        PowerMode.IsEnabled = false;
                    }
                    else
                    {
                        STDMode.IsChecked = true;
                        STDMode.IsEnabled = false;
                        PowerMode.IsChecked = false;
                        PowerMode.IsEnabled = true;
                    }
                }
            };
            Dispatcher.Invoke(action);
        }

        /// <summary>
        /// Portable and LightBar devices hide all nine power controls. Every other series shows
        /// them and binds their text through SetResourceReference, so the text follows the language
        /// dictionary when it is swapped. MainStream and ProArt use their own resource keys.
        /// </summary>
        public void SetPowerSavingFunction(ProductLine deviceSeries)
        {
            if ((deviceSeries == ProductLine.Portable) || (deviceSeries == ProductLine.LightBar))
            {
                PowerSettings.Visibility = System.Windows.Visibility.Hidden;
                SelectPowerMode.Visibility = System.Windows.Visibility.Hidden;
                STDModeLabel.Visibility = System.Windows.Visibility.Hidden;
                STDModeDescripte.Visibility = System.Windows.Visibility.Hidden;
                STDMode.Visibility = System.Windows.Visibility.Hidden;
                PowerMode.Visibility = System.Windows.Visibility.Hidden;
                PowerModeLabel.Visibility = System.Windows.Visibility.Hidden;
                PowerModeDescripte.Visibility = System.Windows.Visibility.Hidden;
                PowerLine.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                PowerSettings.Visibility = System.Windows.Visibility.Visible;
                SelectPowerMode.Visibility = System.Windows.Visibility.Visible;
                STDModeLabel.Visibility = System.Windows.Visibility.Visible;
                STDModeDescripte.Visibility = System.Windows.Visibility.Visible;
                STDMode.Visibility = System.Windows.Visibility.Visible;
                PowerMode.Visibility = System.Windows.Visibility.Visible;
                PowerModeLabel.Visibility = System.Windows.Visibility.Visible;
                PowerModeDescripte.Visibility = System.Windows.Visibility.Visible;
                PowerLine.Visibility = System.Windows.Visibility.Visible;
                string stdModeLabel;
                string stdModeDescript;
                string powerModeLabel;
                string powerModeDescript;
                string powerSettings;
                string powerSettingsDescript;
                // MainStream and ProArt use the level wording and their own descriptions in place
                // of the generic standard and power-saving strings.
                if (deviceSeries == ProductLine.MainStream || deviceSeries == ProductLine.ProArt)
                {
                    stdModeLabel = "NormalLevel_String";
                    STDModeLabel.SetResourceReference(System.Windows.Controls.ContentControl.ContentProperty, stdModeLabel);
                    powerModeLabel = "DeepLevel_String";
                    PowerModeLabel.SetResourceReference(System.Windows.Controls.ContentControl.ContentProperty, powerModeLabel);

                    powerSettings = "MainStreamPowerSettings_String";
                    PowerSettings.SetResourceReference(System.Windows.Controls.ContentControl.ContentProperty, powerSettings);
                    powerSettingsDescript = "MainStreamPowerSettingsDescript_String";
                    SelectPowerMode.SetResourceReference(System.Windows.Controls.ContentControl.ContentProperty, powerSettingsDescript);
                    stdModeDescript = "MainStreamStandardModeDescript_String";
                    STDModeDescripte.SetResourceReference(System.Windows.Controls.ContentControl.ContentProperty, stdModeDescript);
                    powerModeDescript = "MainStreamPowerSavingDescript_String";
                    PowerModeDescripte.SetResourceReference(System.Windows.Controls.ContentControl.ContentProperty, powerModeDescript);
                }
                else
                {
                    stdModeLabel = "StandardMode_String";
                    STDModeLabel.SetResourceReference(System.Windows.Controls.ContentControl.ContentProperty, stdModeLabel);
                    powerModeLabel = "PowerSaving_String";
                    PowerModeLabel.SetResourceReference(System.Windows.Controls.ContentControl.ContentProperty, powerModeLabel);

                    powerSettings = "PowerSettings_String";
                    PowerSettings.SetResourceReference(System.Windows.Controls.ContentControl.ContentProperty, powerSettings);
                    powerSettingsDescript = "PowerSettingsDescript_String";
                    SelectPowerMode.SetResourceReference(System.Windows.Controls.ContentControl.ContentProperty, powerSettingsDescript);
                    stdModeDescript = "StandardModeDescript_String";
                    STDModeDescripte.SetResourceReference(System.Windows.Controls.ContentControl.ContentProperty, stdModeDescript);
                    powerModeDescript = "PowerSavingDescript_String";
                    PowerModeDescripte.SetResourceReference(System.Windows.Controls.ContentControl.ContentProperty, powerModeDescript);
                }
            }
        }

        /// <summary>
        /// The isLoading flag brackets all three loads, but only the theme handlers check it.
        /// </summary>
        public void LoadStatus()
        {
            isLoading = true;
            LoadHDRSupport();
            LoadBackgroundColor();
            LoadTaskBar();
            isLoading = false;
        }

        /// <summary>
        /// HDR can be chosen only when the power line is Online and the panel is HDR-native; in
        /// every other case the box is cleared and locked. Clearing a box that was checked fires
        /// HDR_Unchecked, which writes 0 to the device.
        /// </summary>
        public void LoadHDRSupport()
        {
            PowerStatus powerStatus = new PowerStatus();
            PowerStatus.PowerLineStatus currentPowerLineStatus = powerStatus.powerLineStatus;
            Log.Information("[DisplayWidgetCenter::LoadHDRSupport] Power Cable Status: " + currentPowerLineStatus.ToString() + "  IsHDRNative: " + DisplayVariables.IsHDRNative.ToString());
            if ((currentPowerLineStatus == PowerStatus.PowerLineStatus.Online) && (DisplayVariables.IsHDRNative))
            {
                HDRCB.IsEnabled = true;
                if (DisplayVariables.IsEnableHDR)
                {
                    HDRCB.IsChecked = true;
                }
                else
                {
                    HDRCB.IsChecked = false;
                }
            }
            else
            {
                HDRCB.IsChecked = false;
                HDRCB.IsEnabled = false;
            }
        }

        /// <summary>
        /// When a registry value is missing, GetValue returns the default -1. Any value other than
        /// 0 counts as Light, so -1 checks the Light radio. Checking a radio runs its handler,
        /// which writes the same value back to the registry.
        /// </summary>
        public void LoadBackgroundColor()
        {
            int winstatus;
            int appstatus;
            winstatus = (int)Registry.GetValue("HKEY_CURRENT_USER\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Themes\\Personalize", "SystemUsesLightTheme", -1);
            int currentWinStatus = winstatus;
            appstatus = (int)Registry.GetValue("HKEY_CURRENT_USER\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Themes\\Personalize", "AppsUseLightTheme", -1);
            int currentAppStatus = appstatus;
            // The registry values are copied into locals before the delegate is built, and the
            // delegate runs on the UI thread through Dispatcher.Invoke.
            Action action = () =>
            {
                if (currentWinStatus == 0) // Dark
                {
                    WinDark.IsChecked = true;
                }
                else // Light
                {
                    WinLight.IsChecked = true;
                }

                if (currentAppStatus == 0) // Dark
                {
                    AppDark.IsChecked = true;
                }
                else // Light
                {
                    AppLight.IsChecked = true;
                }
            };
            Dispatcher.Invoke(action);
        }

        /// <summary>
        /// Each comparison sends a new ABM_GETSTATE query, and so does the log line. A result of 1
        /// checks the box, 0 clears it, and any other state leaves the box unchanged.
        /// </summary>
        public void LoadTaskBar()
        {
            APPBARDATA appBar = new APPBARDATA();
            Log.Information("[DisplayWidgetCenter::TaskBar] TaskBar Status: " + SHAppBarMessage(ABM_GETSTATE, ref appBar).ToString());
            if (SHAppBarMessage(ABM_GETSTATE, ref appBar) == 1) //1是開啟 AutoHide模式
            {
                Action action = () =>
                {
                    AutoHideCB.IsChecked = true;
                };
                Dispatcher.Invoke(action);
            }
            else if (SHAppBarMessage(ABM_GETSTATE, ref appBar) == 0) //0是取消 AutoHide模式
            {
                Action action = () =>
                {
                    AutoHideCB.IsChecked = false;
                };
                Dispatcher.Invoke(action);

            }
        }

        /// <summary>
        /// Turns auto-hide on, then blocks the calling thread for half of Delay_Time. If the shell
        /// does not report state 1 afterwards, it sends the set message once more. For example,
        /// with Delay_Time at 1000 the wait is 500 ms.
        /// </summary>
        private void AutoHide_Checked(object sender, RoutedEventArgs e)
        {
            APPBARDATA appBar = new APPBARDATA();
            appBar.lParam = 1;  //開啟 AutoHide模式
            SHAppBarMessage(ABM_SETSTATE, ref appBar);
            Log.Information("[DisplayWidgetCenter::TaskBar] Set TaskBar: " + appBar.lParam.ToString() + ", TaskBar Status: " + SHAppBarMessage(ABM_GETSTATE, ref appBar).ToString());
            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time / 2);
            if (SHAppBarMessage(ABM_GETSTATE, ref appBar) != 1)
            {
                Log.Information("[DisplayWidgetCenter::TaskBar] Re-Set TaskBar: " + appBar.lParam.ToString() + ", TaskBar Status: " + SHAppBarMessage(ABM_GETSTATE, ref appBar).ToString());
                appBar.lParam = 1;
                SHAppBarMessage(ABM_SETSTATE, ref appBar);
            }
            
            // Programmatic checks made while the main window is still initializing are not counted
            // as clicks.
            if (!mainWindow.IsFirstInit)
            {
                appEvent.SendCountEvent(DateType.Month, "click", "AutoHide", "Auto");
            }
        }

        /// <summary>
        /// Mirror of AutoHide_Checked with state 0; it retries once if the shell still reports a
        /// state other than 0 after the wait.
        /// </summary>
        private void AutoHide_Unchecked(object sender, RoutedEventArgs e)
        {
            APPBARDATA appBar = new APPBARDATA();
            appBar.lParam = 0;  //取消 AutoHide模式
            SHAppBarMessage(ABM_SETSTATE, ref appBar);
            Log.Information("[DisplayWidgetCenter::TaskBar] Set TaskBar: " + appBar.lParam.ToString() + ", TaskBar Status: " + SHAppBarMessage(ABM_GETSTATE, ref appBar).ToString());
            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time / 2);
            if (SHAppBarMessage(ABM_GETSTATE, ref appBar) != 0)
            {
                Log.Information("[DisplayWidgetCenter::TaskBar] Re-Set TaskBar: " + appBar.lParam.ToString() + ", TaskBar Status: " + SHAppBarMessage(ABM_GETSTATE, ref appBar).ToString());
                appBar.lParam = 0;
                SHAppBarMessage(ABM_SETSTATE, ref appBar);
            }
            
            if (!mainWindow.IsFirstInit)
            {
                appEvent.SendCountEvent(DateType.Month, "click", "AutoHide", "Lock");
            }
        }

        /// <summary>
        /// Writes HDR on for the device named in DeviceStatus. Forcing STDMode checked fires
        /// STDMode_Checked, which writes the normal power value before both power radios are
        /// locked.
        /// </summary>
        private void HDR_Checked(object sender, RoutedEventArgs e)
        {   
            getHDRInfo.SetDeviceHDRStatus(1, DeviceStatus.DeviceName);
            STDMode.IsChecked = true; 
            STDMode.IsEnabled = false;
            PowerMode.IsEnabled = false;
            if (!mainWindow.IsFirstInit)
            {
                appEvent.SendCountEvent(DateType.Month, "click", "HDRMode", "HDR");
            }
        }

        /// <summary>
        /// Only writes HDR off for the device and records the click; the power radios keep their
        /// enabled states here.
        /// </summary>
        private void HDR_Unchecked(object sender, RoutedEventArgs e)
        {
            getHDRInfo.SetDeviceHDRStatus(0, DeviceStatus.DeviceName);
            if (!mainWindow.IsFirstInit)
            {
                appEvent.SendCountEvent(DateType.Month, "click", "HDRMode", "Standard");
            }
        }

        /// <summary>
        /// Disabling the radio that was just checked keeps it from being clicked again, and the
        /// other radio is unlocked so the user can switch back. The chosen mode is stored in
        /// DisplayVariables for SetSupportStatus to read later.
        /// </summary>
        private void STDMode_Checked(object sender, RoutedEventArgs e)
        {
            PowerMode.IsChecked = false;
            vcpAPI.SetPowerSaving(hMonitor, NormalPowerValue);
            isfirstInit = false;
            STDMode.IsEnabled = false;
            PowerMode.IsEnabled = true;
            DisplayVariables.IsPowerSavingMode = false;
            if (!mainWindow.IsFirstInit)
            {
                appEvent.SendCountEvent(DateType.Month, "click", "PowerSavingMode", "Standard");
            }
        }

        /// <summary>
        /// After the first initialization, asks for confirmation in a modal dialog. OK writes the
        /// power-saving value to the monitor; Cancel writes the normal value and rechecks STDMode.
        /// Cancel also returns early, so IsPowerSavingMode and the usage event are left untouched.
        /// During the first initialization, no dialog appears and no VCP write happens here; only
        /// the flags change.
        /// </summary>
        private void PowerMode_Checked(object sender, RoutedEventArgs e)
        {
            STDMode.IsChecked = false;
            STDMode.IsEnabled = true;
            PowerMode.IsEnabled = true;
            if (!isfirstInit)
            {
                string myStringRes;
                string myStringCContent;
                string myStringConfirm;
               
                // The `as string` casts give null when an entry is not a string; MainStream and
                // ProArt devices replace the body text with their own key.
                myStringRes = DeviceStatus.DeviceLanguageDictionary["PowerSaving_String"] as string;
                myStringCContent = DeviceStatus.DeviceLanguageDictionary["SwitchMode_String"] as string;
                if (DeviceStatus.Series == ProductLine.MainStream || DeviceStatus.Series == ProductLine.ProArt)
                {
                    myStringCContent = DeviceStatus.DeviceLanguageDictionary["MainStreamSwitchMode_String"] as string;
                }
                myStringConfirm = DeviceStatus.DeviceLanguageDictionary["Confirm_String"] as string;

                OkCancelWindow OkCancelWindow = new OkCancelWindow(mainWindow.Height, mainWindow.Width, OkCancelWindow.WindowId.PowerSavingWindow, myStringRes, myStringCContent);
                OkCancelWindow.ButtonOk.Content = myStringConfirm;
                OkCancelWindow.ShowDialog();
                // Any result other than Ok, such as closing the dialog, takes the cancel path.
                if (OkCancelWindow.Result == OkCancelWindow.CloseWindowResult.Ok)
                {
                    SetPowerSavingMode();
                }
                else
                {
                    SetNormalMode();
                    return;
                }
            }
            
            isfirstInit = false;
            DisplayVariables.IsPowerSavingMode = true;
            if (!mainWindow.IsFirstInit)
            {
                appEvent.SendCountEvent(DateType.Month, "click", "PowerSavingMode", "PowerSaving");
            }
        }

        /// <summary>
        /// Exceptions from the VCP write are caught and logged. PowerMode is already checked at
        /// this point, so setting IsChecked again raises no second Checked event.
        /// </summary>
        private void SetPowerSavingMode()
        {
            try
            {
                vcpAPI.SetPowerSaving(hMonitor, PowerSavingPowerValue);
                PowerMode.IsChecked = true;
            }
            catch
            {
                Log.Error("[DisplayWidgetCenter::BtnConfirm_Click] Set PowerSaving Crash !");
            }
        }

        /// <summary>
        /// Checking STDMode fires STDMode_Checked, which sends the normal power value a second time
        /// and unchecks PowerMode.
        /// </summary>
        private void SetNormalMode()
        {
            try
            {
                vcpAPI.SetPowerSaving(hMonitor, NormalPowerValue);
                STDMode.IsChecked = true;
                Log.Information("[DisplayWidgetCenter::BtnCancel_Click] Back to STD Mode !!");
            }
            catch
            {
                Log.Error("[DisplayWidgetCenter::BtnCancel_Click] Back to STD Mode Crash !");
            }
        }

        /// <summary>
        /// Unchecks and unlocks Dark, locks Light, writes 1, then waits half of Delay_Time and
        /// reads the value back. If the value has been set back to 0, it writes 1 once more. A
        /// missing value reads as -1 and is not rewritten.
        /// </summary>
        private void WinLight_Checked(object sender, RoutedEventArgs e)
        {
            WinDark.IsChecked = false;
            WinDark.IsEnabled = true;
            WinLight.IsEnabled = false;
            Registry.SetValue("HKEY_CURRENT_USER\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Themes\\Personalize", "SystemUsesLightTheme", 1); // 1: Light 0: Dark
            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time / 2);//加延遲確認是否有被系統內部恢復
            int status;
            status = (int)Registry.GetValue("HKEY_CURRENT_USER\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Themes\\Personalize", "SystemUsesLightTheme", -1);
            if (status == 0)
                Registry.SetValue("HKEY_CURRENT_USER\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Themes\\Personalize", "SystemUsesLightTheme", 1);
            if (!isLoading)
            {
                appEvent.SendCountEvent(DateType.Month, "click", "WindowsTheme", "Light");
            }
                
        }

        /// <summary>
        /// Mirror of WinLight_Checked: writes 0 and rewrites it once if the read-back value is 1.
        /// </summary>
        private void WinDark_Checked(object sender, RoutedEventArgs e)
        {
            WinLight.IsEnabled = true;
            WinLight.IsChecked = false;
            WinDark.IsEnabled = false;
            Registry.SetValue("HKEY_CURRENT_USER\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Themes\\Personalize", "SystemUsesLightTheme", 0); // 1: Light 0: Dark
            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time / 2);//加延遲確認是否有被系統內部恢復
            int status;
            status = (int)Registry.GetValue("HKEY_CURRENT_USER\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Themes\\Personalize", "SystemUsesLightTheme", -1);
            if (status == 1)
                Registry.SetValue("HKEY_CURRENT_USER\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Themes\\Personalize", "SystemUsesLightTheme", 0);
            if (!isLoading)
            {
                appEvent.SendCountEvent(DateType.Month, "click", "WindowsTheme", "Dark");
            }
                
        }

        /// <summary>
        /// Same write, wait and reread sequence as the Windows theme handlers, applied to
        /// AppsUseLightTheme with the value 1.
        /// </summary>
        private void AppLight_Checked(object sender, RoutedEventArgs e)
        {
            AppDark.IsChecked = false;
            AppDark.IsEnabled = true;
            AppLight.IsEnabled = false;
            Registry.SetValue("HKEY_CURRENT_USER\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Themes\\Personalize", "AppsUseLightTheme", 1); // 1: Light 0: Dark
            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time / 2);//加延遲確認是否有被系統內部恢復
            int status;
            status = (int)Registry.GetValue("HKEY_CURRENT_USER\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Themes\\Personalize", "AppsUseLightTheme", -1);
            if (status == 0)
                Registry.SetValue("HKEY_CURRENT_USER\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Themes\\Personalize", "AppsUseLightTheme", 1);
            if (!isLoading)
            {
                appEvent.SendCountEvent(DateType.Month, "click", "AppTheme", "Light");
            }
                
        }

        /// <summary>
        /// Writes 0 to AppsUseLightTheme and rewrites it once if it reads back as 1 after the wait.
        /// </summary>
        private void AppDark_Checked(object sender, RoutedEventArgs e)
        {
            AppLight.IsEnabled = true;
            AppLight.IsChecked = false;
            AppDark.IsEnabled = false;
            Registry.SetValue("HKEY_CURRENT_USER\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Themes\\Personalize", "AppsUseLightTheme", 0); // 1: Light 0: Dark
            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time / 2);//加延遲確認是否有被系統內部恢復
            int status;
            status = (int)Registry.GetValue("HKEY_CURRENT_USER\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Themes\\Personalize", "AppsUseLightTheme", -1);
            if (status == 1)
                Registry.SetValue("HKEY_CURRENT_USER\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Themes\\Personalize", "AppsUseLightTheme", 0);
            if (!isLoading)
            {
                appEvent.SendCountEvent(DateType.Month, "click", "AppTheme", "Dark");
            }
                
        }
    }
}
