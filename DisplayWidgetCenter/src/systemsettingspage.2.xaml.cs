/*
 * Backs a settings page that shows and changes monitor and Windows options. These are HDR and its
 * auto-sync, standard versus power-saving mode sent over VCP to the monitor in hMonitor, the
 * Windows and app light/dark theme in the registry Personalize key, and taskbar auto-hide through
 * SHAppBarMessage. PagePreNavigate stores the monitor handle, then LoadStatus reads the current
 * state into the controls with isLoading set. Setting a control's IsChecked in code raises that
 * control's Checked/Unchecked handler below, so loading and the Set methods also run those
 * handlers' writes. Shared state lives in DisplayVariables, DeviceStatus and UserVariables.
 */
using Serilog;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Microsoft.Win32;
using System.Runtime.InteropServices;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Interaction logic for SystemSettingsPage.xaml
    /// </summary>
    public partial class SystemSettingsPage : BasePage
    {
        /// <summary>
        /// Owner window. LoadHDRSupport reads its IsFirstInit flag, and its size is passed to the
        /// power-saving confirmation dialog.
        /// </summary>
        private MainWindow mainWindow;

        /// <summary>
        /// Carries every monitor read and write on this page (GetHDR, GetPowerSaving,
        /// SetPowerSaving), always addressed to hMonitor.
        /// </summary>
        VCPAPI vcpAPI = new VCPAPI();

        HDRInfo getHDRInfo = new HDRInfo();

        /// <summary>
        /// Sends the usage count events raised by the HDR and theme handlers.
        /// </summary>
        AppEvent appEvent = new AppEvent();

        /// <summary>
        /// Stays true until the first STDMode or PowerMode check. While true, PowerMode_Checked
        /// shows no confirmation dialog and sends no command.
        /// </summary>
        private bool isfirstInit = true;

        /// <summary>
        /// True only while LoadStatus runs. The theme handlers, fired by LoadBackgroundColor
        /// setting the radio buttons, then skip their usage events but still write the registry.
        /// </summary>
        private bool isLoading;

        /// <summary>
        /// Monitor handle used by all VCP calls. It stays zero until SetPresentMonitor is called.
        /// </summary>
        IntPtr hMonitor;

        /// <summary>
        /// Shell app-bar message codes given to SHAppBarMessage: the first reads the taskbar state,
        /// the second sets it from APPBARDATA.lParam.
        /// </summary>
        int ABM_GETSTATE = 0x00000004;
        int ABM_SETSTATE = 0x0000000a;

        [DllImport("SHELL32", CallingConvention = CallingConvention.StdCall)]
        static extern uint SHAppBarMessage(int dwMessage, ref APPBARDATA pData);





        /// <summary>
        /// mainWindow is stored before InitializeComponent. isfirstInit is true here, so the first
        /// PowerMode check after construction goes through silently.
        /// </summary>
        public SystemSettingsPage(MainWindow mainWin) 
        {
            mainWindow = mainWin;
            InitializeComponent();
            isfirstInit = true;
        }

        /// <summary>
        /// Checking a radio button here raises its handler. STDMode_Checked sends standard mode to
        /// the monitor, and PowerMode_Checked asks for confirmation once isfirstInit is false. An
        /// unsupported device is forced to standard with the power and HDR controls locked.
        /// </summary>
        public void SetSupportStatus(bool isSupport)
        {
            if (isSupport == true)
            {
                STDMode.IsEnabled = true;
                PowerMode.IsEnabled = true;
                if (DisplayVariables.IsPowerSavingMode == true)
                {
                    STDMode.IsChecked = false;
                    PowerMode.IsChecked = true;
                }
                else
                {
                    STDMode.IsChecked = true;
                    PowerMode.IsChecked = false;
                }
            }
            else
            {
                isEnableSystemSettingsPage(false);
            }
        }

        /// <summary>
        /// Checks only one radio button; its Checked handler clears the other and updates
        /// DisplayVariables.IsPowerSavingMode.
        /// </summary>
        public void SetNormalPowerMode(bool isNormal)
        {
            if (isNormal == true)
            {
                STDMode.IsChecked = true;
                return;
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
        /// Only the RussianLv language code gets Heavy weight on the five section labels; every
        /// other language resets them to Medium. PagePreNavigate calls this on each navigation.
        /// </summary>
        private void SetLanguageFontWeight()
        {
            if (DeviceStatus.DeviceLanguageCode == (uint)SupportLanguage.RussianLv)
            {
                DisplayHDR.FontWeight = FontWeights.Heavy;
                AutoSyncHDRBar.FontWeight = FontWeights.Heavy;
                AutoHideBar.FontWeight = FontWeights.Heavy;
                BackgroundColor.FontWeight = FontWeights.Heavy;
                PowerSettings.FontWeight = FontWeights.Heavy;
            }
            else
            {
                DisplayHDR.FontWeight = FontWeights.Medium;
                AutoSyncHDRBar.FontWeight = FontWeights.Medium;
                AutoHideBar.FontWeight = FontWeights.Medium;
                BackgroundColor.FontWeight = FontWeights.Medium;
                PowerSettings.FontWeight = FontWeights.Medium;
            }
        }

        /// <summary>
        /// Runs through Dispatcher.Invoke so callers on other threads can use it. WinBlue and
        /// Standard share one style, and any theme not listed leaves the label as it was.
        /// </summary>
        public void SetThemeStyle()
        {
            Action action = () =>
            {
                if (DeviceStatus.DeviceTheme == ThemeStyle.WinBlue)
                {
                    SystemSettingsLabel.FontFamily = new FontFamily("SegoeUI");
                    SystemSettingsLabel.FontWeight = FontWeights.Bold;
                }
                else if(DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                {
                    SystemSettingsLabel.FontFamily = new FontFamily("SegoeUI");
                    SystemSettingsLabel.FontWeight = FontWeights.Bold;
                }
                else if(DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                {
                    SystemSettingsLabel.FontFamily = new FontFamily("CenturyGothicPro");
                    SystemSettingsLabel.FontWeight = FontWeights.Normal;
                }
            };
            this.Dispatcher.Invoke(action);
        }
        
        /// <summary>
        /// Only false has an effect. Passing true does not re-enable anything.
        /// </summary>
        public void isEnableSystemSettingsPage(bool isEnable)
        {
            if (isEnable == false)
            {
                STDMode.IsChecked = true;
                // These IsEnabled lines must follow the IsChecked line. STDMode_Checked, raised by
                // that line, re-enables PowerMode, and these lines then lock both buttons again.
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
        /// The handle must be stored before LoadStatus, because its HDR and portable power-saving
        /// reads send VCP requests to hMonitor.
        /// </summary>
        public void PagePreNavigate(IntPtr displayPtr)
        {
            SystemSettingsGrid.Visibility = Visibility.Visible;
            SetPresentMonitor(displayPtr);
            LoadStatus();

            SetLanguageFontWeight();

        }


        /// <param name="mode">0:HDR, 1:PowerSaving</param>
        public void SetHDRAndPowerMode(uint mode, bool isEnable)
        {

            Action action = () =>
            {
                // Values of mode other than 0 or 1 do nothing. Dispatcher.Invoke is synchronous,
                // so the controls are updated before this method returns.
                if (mode == 0)
                {
                    Log.Information("[DisplayWidgetCenter::SetHDRAndPowerMode] Set HDR Status: " + isEnable);
                    if (isEnable == true)
                    {
                        // Checking raises HDR_Checked, which may write HDR on to Windows and, for
                        // non-ProArt devices, force standard mode.
                        HDRCB.IsChecked = true;

                        if (DeviceStatus.Series != ProductLine.ProArt)
                        {
                            // STDMode_Checked re-enables PowerMode, so the two IsEnabled lines
                            // after it lock both buttons while HDR is on.
                            STDMode.IsChecked = true;
                            STDMode.IsEnabled = false;
                            PowerMode.IsEnabled = false;
                        }

                    }
                    else
                    {
                        // Raises HDR_Unchecked. STDMode is checked again, and PowerMode is
                        // unlocked so power saving can be chosen without HDR.
                        HDRCB.IsChecked = false;
                        STDMode.IsChecked = true;
                        PowerMode.IsEnabled = true;

                    }
                }
                else if (mode == 1)
                {
                    Log.Information("[DisplayWidgetCenter::SetHDRAndPowerMode] Set PowerSaving Status: " + isEnable);
                    if (isEnable == true)
                    {
                        // Checking PowerMode raises PowerMode_Checked, which can show the
                        // confirmation dialog once isfirstInit is false. The following line then
                        // locks PowerMode, which that handler had left enabled.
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
            this.Dispatcher.Invoke(action);

        }



        /// <summary>
        /// LightBar hides all nine power controls; Hidden keeps their layout space. MainStream,
        /// Portable and ProArt get the level-style strings, and other series get the generic ones.
        /// SetResourceReference binds each label to a resource key, so its text follows later
        /// language dictionary swaps.
        /// </summary>
        public void SetPowerSavingUI(ProductLine deviceSeries)
        {
            if (deviceSeries == ProductLine.LightBar)
            {
                PowerSettings.Visibility = Visibility.Hidden;
                SelectPowerMode.Visibility = Visibility.Hidden;
                STDModeLabel.Visibility = Visibility.Hidden;
                STDModeDescripte.Visibility = Visibility.Hidden;
                STDMode.Visibility = Visibility.Hidden;
                PowerMode.Visibility = Visibility.Hidden;
                PowerModeLabel.Visibility = Visibility.Hidden;
                PowerModeDescripte.Visibility = Visibility.Hidden;
                PowerLine.Visibility = Visibility.Hidden;
            }
            else
            {
                PowerSettings.Visibility = Visibility.Visible;
                SelectPowerMode.Visibility = Visibility.Visible;
                STDModeLabel.Visibility = Visibility.Visible;
                STDModeDescripte.Visibility = Visibility.Visible;
                STDMode.Visibility = Visibility.Visible;
                PowerMode.Visibility = Visibility.Visible;
                PowerModeLabel.Visibility = Visibility.Visible;
                PowerModeDescripte.Visibility = Visibility.Visible;
                PowerLine.Visibility = Visibility.Visible;
                if (deviceSeries == ProductLine.MainStream || deviceSeries == ProductLine.Portable || deviceSeries == ProductLine.ProArt)
                {
                    string ResName = "NormalLevel_String";
                    STDModeLabel.SetResourceReference(Label.ContentProperty, ResName);

                    ResName = "DeepLevel_String";
                    PowerModeLabel.SetResourceReference(Label.ContentProperty, ResName);

                    ResName = "MainStreamPowerSettings_String";
                    PowerSettings.SetResourceReference(Label.ContentProperty, ResName);

                    ResName = "MainStreamPowerSettingsDescript_String";
                    SelectPowerMode.SetResourceReference(Label.ContentProperty, ResName);

                    ResName = "MainStreamStandardModeDescript_String";
                    STDModeDescripte.SetResourceReference(Label.ContentProperty, ResName);

                    ResName = "MainStreamPowerSavingDescript_String";
                    PowerModeDescripte.SetResourceReference(Label.ContentProperty, ResName);
                }
                else
                {
                    string ResName = "StandardMode_String";
                    STDModeLabel.SetResourceReference(Label.ContentProperty, ResName);

                    ResName = "PowerSaving_String";
                    PowerModeLabel.SetResourceReference(Label.ContentProperty, ResName);

                    ResName = "PowerSettings_String";
                    PowerSettings.SetResourceReference(Label.ContentProperty, ResName);

                    ResName = "PowerSettingsDescript_String";
                    SelectPowerMode.SetResourceReference(Label.ContentProperty, ResName);

                    ResName = "StandardModeDescript_String";
                    STDModeDescripte.SetResourceReference(Label.ContentProperty, ResName);

                    ResName = "PowerSavingDescript_String";
                    PowerModeDescripte.SetResourceReference(Label.ContentProperty, ResName);
                }
            }
        }
        /// <summary>
        /// HDR controls are loaded only when auto-sync is on; otherwise they keep their current
        /// state. isLoading brackets the theme load so the theme handlers it triggers send no
        /// events.
        /// </summary>
        public void LoadStatus()
        {
            isLoading = true;
            Log.Information("[DisplayWidgetCenter::LoadStatus] HDR Auto Sync Status: " + DisplayVariables.IsAutoSyncHDR);


            if (DisplayVariables.IsAutoSyncHDR == true)
            {
                LoadHDRSupport();

            }

            LoadBackgroundColor();
            LoadTaskBar();
            SetPortablePowerSavingVisibilityFor();//紀錄GetPowerSaving失敗,改為不顯示節能模式偏好設置
            isLoading = false;
        }

        /// <summary>
        /// HDR controls are usable only on AC power with native HDR support. With auto-sync on,
        /// HDRCB is made to mirror the status read back from Windows.
        /// </summary>
        public void LoadHDRSupport()
        {
            PowerStatus powerStatus = new PowerStatus();
            PowerStatus.PowerLineStatus isPowerOnline = powerStatus.powerLineStatus;
            // If this changes the box, the AutoSyncHDR handlers copy the value into
            // DisplayVariables.IsAutoSyncHDR, which the checks below read.
            AutoSyncHDRCB.IsChecked = UserVariables.UIsAutoSyncHDREnable;
            if (mainWindow.IsFirstInit != true)
            {
                Log.Information("[DisplayWidgetCenter::LoadHDRSupport] Power Cable Status: " + isPowerOnline.ToString() + "  Is Support HDR: " + DisplayVariables.IsHDRNative);
            }

            if (isPowerOnline == PowerStatus.PowerLineStatus.Online && DisplayVariables.IsHDRNative == true)
            {
                HDRCB.IsEnabled = true;
                AutoSyncHDRCB.IsEnabled = true;
                Log.Information("[DisplayWidgetCenter::LoadHDRSupport] HDR Status: " + DisplayVariables.IsEnableHDR);
                if (DisplayVariables.IsAutoSyncHDR == true)
                {
                    // The cached status is updated before HDRCB is set. When HDR_Checked or
                    // HDR_Unchecked then run, their conditions are false while auto-sync is on, so
                    // mirroring Windows does not write HDR back to it.
                    DisplayVariables.IsEnableHDR = GetSystemHDRStatus();
                   
                    if (DisplayVariables.IsEnableHDR == true)
                    {
                        HDRCB.IsChecked = true;
                        Log.Information("[DisplayWidgetCenter::LoadHDRSupport] Set HDR ON !");
                    }
                    else
                    {
                        HDRCB.IsChecked = false;
                        Log.Information("[DisplayWidgetCenter::LoadHDRSupport] Set HDR OFF !");
                    }
                }
            }
            else
            {
                // Unchecking raises the handlers of boxes that were checked. HDR_Unchecked may
                // then ask Windows to turn HDR off, and AutoSyncHDR_Unchecked clears the stored
                // auto-sync preference.
                HDRCB.IsChecked = false;
                HDRCB.IsEnabled = false;
                AutoSyncHDRCB.IsChecked = false;
                AutoSyncHDRCB.IsEnabled = false;
            }
        }

        /// <summary>
        /// Returns false without asking Windows when native HDR is unsupported. Otherwise the
        /// Windows answer is used, but for non-ProArt devices it is overruled by the monitor's own
        /// HDR mode.
        /// </summary>
        private bool GetSystemHDRStatus()
        {
            bool isHdrOn = false;
            if (DisplayVariables.IsHDRNative == true)
            {
                isHdrOn = getHDRInfo.CheckDeviceHDRStatus(DeviceStatus.DeviceName);
            } else
            {
                return isHdrOn;
            }
            // Example: Windows reports on and GetAdvanceHDRMode returns 0, so the result is false.
            // If it returns 254 or any nonzero mode, the Windows value stands.
            if (isHdrOn == true && DeviceStatus.Series != ProductLine.ProArt && this.GetAdvanceHDRMode() == 0)
            {
                isHdrOn = false;
                Log.Information("[DisplayWidgetCenter::CheckHDRPowerStatus] Windows HDR API is Wrong !!");
            }
            return isHdrOn;
        }
        /// <summary>
        /// Makes up to four GetHDR attempts (i = 0 to 3) and stops at the first success. If every
        /// attempt fails, cur and max hold whatever the last call left in them.
        /// </summary>
        private uint GetAdvanceHDRMode()
        {
            uint cur = 0;
            uint max = 0;
            for (int i = 0; i <= 3; i++) // PerTry
            {
                // The wait comes only between attempts, so a first-try success costs no delay.
                if (i > 0)
                {
                    System.Threading.Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                }
                if (vcpAPI.GetHDR(hMonitor, ref cur, ref max, DisplayVariables.IsNewVCP) == true)
                {
                    break;
                }
            }
            // Example: cur 2 and max 4 return 2. cur 0 and max 0 return 254, and so does any read
            // with 254 in either value.
            if (cur == 254 || max == 254 || max == 0)
            {
                return 254;
            }
            return cur;
        }

        /// <summary>
        /// A value of 0 selects dark. Anything else, including the -1 default for a missing value,
        /// selects light. Checking a radio button raises its handler, which writes that same value
        /// back to the registry.
        /// </summary>
        public void LoadBackgroundColor()
        {
            int res = (int)Registry.GetValue(@"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows\CurrentVersion\Themes\Personalize", "SystemUsesLightTheme", -1);
            Action action = () =>
            {
                if (res == 0)
                {
                    WinDark.IsChecked = true;
                }
                else
                {
                    WinLight.IsChecked = true;
                }
                // This second read runs inside the UI-thread action and reuses res for the apps
                // setting.
                res = (int)Registry.GetValue(@"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows\CurrentVersion\Themes\Personalize", "AppsUseLightTheme", -1);
                if (res == 0)
                {
                    AppDark.IsChecked = true;
                }
                else
                {
                    AppLight.IsChecked = true;
                }
            };
            this.Dispatcher.Invoke(action);
        }

        /// <summary>
        /// The taskbar state is queried again for the log and for each comparison, so the result
        /// can differ between calls. A result other than 1 or 0 leaves AutoHideCB unchanged.
        /// Checking it raises AutoHide_Checked, which sets the state again.
        /// </summary>
        public void LoadTaskBar()
        {
            APPBARDATA msgData = new APPBARDATA();
            Log.Information("[DisplayWidgetCenter::TaskBar] TaskBar Status: " + SHAppBarMessage(ABM_GETSTATE, ref msgData));
            if (SHAppBarMessage(ABM_GETSTATE, ref msgData) == 1)
            {
                Action action = () =>
                {
                    AutoHideCB.IsChecked = true;
                };
                this.Dispatcher.Invoke(action);
            } 
            else if(SHAppBarMessage(ABM_GETSTATE, ref msgData) == 0)
            {
                Action action = () =>
                {
                    AutoHideCB.IsChecked = false;
                };
                this.Dispatcher.Invoke(action);
            }
        }

        /// <summary>
        /// Applies only to Portable devices, and shows the power controls only when the monitor
        /// reports a two-value range. Exceptions are logged and swallowed, leaving visibility as it
        /// was.
        /// </summary>
        private void SetPortablePowerSavingVisibilityFor()
        {
            try
            {
                if (DeviceStatus.Series != ProductLine.Portable)//只有攜帶型用
                {
                    return;
                }

                uint cur = 0;
                uint max = 0;
                vcpAPI.GetPowerSaving(hMonitor, ref cur, ref max, DisplayVariables.IsNewVCP);
                // Example: cur 0 and max 1 shows the controls. max 2, max 0, or 254 in either
                // value hides them. Because cur and max start at 0, a read that writes nothing
                // also hides them.
                if (cur == 254 || max == 254 || max > 1 || max == 0)
                {
                    SetPortablePowerSavingUI(false);
                }
                else
                {
                    SetPortablePowerSavingUI(true);
                }
            }
            catch
            {
                Log.Error("[DisplayWidgetCenter::SetPowerSavingVisibilityForPortable] Set PowerSaving Visibility Crash !");
            }
        }

        /// <summary>
        /// Sets the same nine controls as SetPowerSavingUI, so whichever runs last decides. Showing
        /// uses the level-style strings of its MainStream branch.
        /// </summary>
        public void SetPortablePowerSavingUI(bool isShow)
        {
            if (isShow == true)
            {
                PowerSettings.Visibility = Visibility.Visible;
                SelectPowerMode.Visibility = Visibility.Visible;
                STDModeLabel.Visibility = Visibility.Visible;
                STDModeDescripte.Visibility = Visibility.Visible;
                STDMode.Visibility = Visibility.Visible;
                PowerMode.Visibility = Visibility.Visible;
                PowerModeLabel.Visibility = Visibility.Visible;
                PowerModeDescripte.Visibility = Visibility.Visible;
                PowerLine.Visibility = Visibility.Visible;

                string ResName = "NormalLevel_String";
                STDModeLabel.SetResourceReference(Label.ContentProperty, ResName);

                ResName = "DeepLevel_String";
                PowerModeLabel.SetResourceReference(Label.ContentProperty, ResName);

                ResName = "MainStreamPowerSettings_String";
                PowerSettings.SetResourceReference(Label.ContentProperty, ResName);

                ResName = "MainStreamPowerSettingsDescript_String";
                SelectPowerMode.SetResourceReference(Label.ContentProperty, ResName);

                ResName = "MainStreamStandardModeDescript_String";
                STDModeDescripte.SetResourceReference(Label.ContentProperty, ResName);

                ResName = "MainStreamPowerSavingDescript_String";
                PowerModeDescripte.SetResourceReference(Label.ContentProperty, ResName);
            }
            else
            {
                PowerSettings.Visibility = Visibility.Hidden;
                SelectPowerMode.Visibility = Visibility.Hidden;
                STDModeLabel.Visibility = Visibility.Hidden;
                STDModeDescripte.Visibility = Visibility.Hidden;
                STDMode.Visibility = Visibility.Hidden;
                PowerMode.Visibility = Visibility.Hidden;
                PowerModeLabel.Visibility = Visibility.Hidden;
                PowerModeDescripte.Visibility = Visibility.Hidden;
                PowerLine.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// The state is set, then read back after a 100 ms pause. If it is not 1, it is set once
        /// more with no further check. The status in the first log line is read before that pause.
        /// </summary>
        private void AutoHide_Checked(object sender, RoutedEventArgs e)
        {
            APPBARDATA msgData = new APPBARDATA();
            msgData.lParam = 1;
            SHAppBarMessage(ABM_SETSTATE, ref msgData);
            Log.Information("[DisplayWidgetCenter::AutoHide_Checked] Set TaskBar: " + msgData.lParam + ", TaskBar Status: " + SHAppBarMessage(ABM_GETSTATE, ref msgData));
            System.Threading.Thread.Sleep(100);
            if (SHAppBarMessage(ABM_GETSTATE, ref msgData) != 1)
            {
                Log.Information("[DisplayWidgetCenter::AutoHide_Checked] Re-Set TaskBar: " + msgData.lParam + ", TaskBar Status: " + SHAppBarMessage(ABM_GETSTATE, ref msgData));
                msgData.lParam = 1;
                SHAppBarMessage(ABM_SETSTATE, ref msgData);
            }
        }

        /// <summary>
        /// Mirrors AutoHide_Checked with state 0: set, pause 100 ms, verify, and set once more if
        /// the read differs.
        /// </summary>
        private void AutoHide_Unchecked(object sender, RoutedEventArgs e)
        {
            APPBARDATA msgData = new APPBARDATA();
            msgData.lParam = 0;
            SHAppBarMessage(ABM_SETSTATE, ref msgData);
            Log.Information("[DisplayWidgetCenter::AutoHide_Unchecked] Set TaskBar: " + msgData.lParam + ", TaskBar Status: " + SHAppBarMessage(ABM_GETSTATE, ref msgData));
            System.Threading.Thread.Sleep(100);
            if (SHAppBarMessage(ABM_GETSTATE, ref msgData) != 0)
            {
                Log.Information("[DisplayWidgetCenter::AutoHide_Unchecked] Re-Set TaskBar: " + msgData.lParam + ", TaskBar Status: " + SHAppBarMessage(ABM_GETSTATE, ref msgData));
                msgData.lParam = 0;
                SHAppBarMessage(ABM_SETSTATE, ref msgData);
            }
        }
        /// <summary>
        /// For non-ProArt devices, checking STDMode runs STDMode_Checked, which sends standard mode
        /// and re-enables PowerMode. The next two lines lock both buttons. Windows is asked to
        /// enable HDR only when the cached state says off or auto-sync is off, and IsEnableHDR
        /// itself is not updated here.
        /// </summary>
        private void HDR_Checked(object sender, RoutedEventArgs e)
        {
            if (DeviceStatus.Series != ProductLine.ProArt)
            {
                STDMode.IsChecked = true;
                STDMode.IsEnabled = false;
                PowerMode.IsEnabled = false;
            }
            if (DisplayVariables.IsEnableHDR == false || DisplayVariables.IsAutoSyncHDR == false)
            {
                getHDRInfo.SetDeviceHDRStatus(1, DeviceStatus.DeviceName);
                Log.Information("[DisplayWidgetCenter::HDR_Checked] Set HDR Enable !!");
                appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "Windows- HDR", "ON", "", 1);
            }
        }

        /// <summary>
        /// Disables Windows HDR only when the cached state says on or auto-sync is off. The
        /// power-mode buttons are not unlocked here.
        /// </summary>
        private void HDR_Unchecked(object sender, RoutedEventArgs e)
        {
            if (DisplayVariables.IsEnableHDR == true || DisplayVariables.IsAutoSyncHDR == false)
            {
                getHDRInfo.SetDeviceHDRStatus(0, DeviceStatus.DeviceName);
                Log.Information("[DisplayWidgetCenter::HDR_Unchecked] Set HDR Disable !!");
                appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "Windows- HDR", "OFF", "", 1);
            }
        }

        /// <summary>
        /// The radio pair is managed by hand: each Checked handler clears the other. Standard mode
        /// is sent only for NONE-free, non-LightBar, non-Glasses series. Clearing isfirstInit makes
        /// later PowerMode checks prompt, and disabling STDMode leaves PowerMode as the only way to
        /// switch.
        /// </summary>
        private void STDMode_Checked(object sender, RoutedEventArgs e)
        {
            PowerMode.IsChecked = false;
            if (DeviceStatus.Series != ProductLine.NONE && DeviceStatus.Series != ProductLine.LightBar && DeviceStatus.Series != ProductLine.Glasses)
            {
                vcpAPI.SetPowerSaving(hMonitor, 0, DisplayVariables.IsNewVCP);
            }
            Log.Information("[DisplayWidgetCenter::STDMode_Checked] Set Standard Power Mode !!");
            isfirstInit = false;
            STDMode.IsEnabled = false;
            PowerMode.IsEnabled = true;
            DisplayVariables.IsPowerSavingMode = false;
        }

        /// <summary>
        /// On the first check after construction, no dialog appears and no command is sent.
        /// Afterwards, OK sends power saving, while Cancel runs SetNormalMode, whose STDMode check
        /// unchecks PowerMode. The last line then records whichever button ended up checked, so
        /// Cancel stores false.
        /// </summary>
        private void PowerMode_Checked(object sender, RoutedEventArgs e)
        {
            STDMode.IsChecked = false;
            STDMode.IsEnabled = true;
            PowerMode.IsEnabled = true;
            if (isfirstInit == false)
            {
                string message = DeviceStatus.DeviceLanguageDictionary["PowerSaving_String"] as string;
                string content = DeviceStatus.DeviceLanguageDictionary["SwitchMode_String"] as string;
                // MainStream and ProArt get their own dialog text; every other series uses the
                // generic switch message.
                if (DeviceStatus.Series == ProductLine.MainStream || DeviceStatus.Series == ProductLine.ProArt)
                {
                    content = DeviceStatus.DeviceLanguageDictionary["MainStreamSwitchMode_String"] as string;
                }
                string btnContent = DeviceStatus.DeviceLanguageDictionary["Confirm_String"] as string;
                OkCancelWindow window = new OkCancelWindow(mainWindow.Height, mainWindow.Width, OkCancelWindow.WindowId.PowerSavingWindow, message, content, false);
                window.ButtonOk.Content = btnContent;
                window.ShowDialog();
                if (window.Result == MessageResult.Ok)
                {
                    SetPowerSavingMode();
                }
                else
                {
                    SetNormalMode();
                }
            }
            isfirstInit = false;
            DisplayVariables.IsPowerSavingMode = PowerMode.IsChecked == true;
        }

        /// <summary>
        /// A thrown VCP error is logged and swallowed, and PowerMode stays checked.
        /// </summary>
        private void SetPowerSavingMode()
        {
            try
            {
                vcpAPI.SetPowerSaving(hMonitor, 1, DisplayVariables.IsNewVCP);
                PowerMode.IsChecked = true;
                Log.Information("[DisplayWidgetCenter::SetPowerSavingMode] Set PowerSaving Mode !!");
            }
            catch
            {
                Log.Error("[DisplayWidgetCenter::SetPowerSavingMode] Set PowerSaving Crash !");
            }
        }

        /// <summary>
        /// Checking STDMode raises STDMode_Checked, which sends standard mode again for monitor
        /// series and unchecks PowerMode. If SetPowerSaving throws, STDMode is not checked, so
        /// PowerMode stays checked and PowerMode_Checked stores power saving.
        /// </summary>
        private void SetNormalMode()
        {
            try
            {
                vcpAPI.SetPowerSaving(hMonitor, 0, DisplayVariables.IsNewVCP);
                STDMode.IsChecked = true;
                Log.Information("[DisplayWidgetCenter::SetNormalMode] Set Standard Mode !!");
            }
            catch
            {
                Log.Error("[DisplayWidgetCenter::SetNormalMode] Set Standard Mode Crash !");
            }
        }

        /// <summary>
        /// Disables the selected button of the hand-managed pair. The value is written, read back
        /// after 100 ms, and written once more if it reads 0; a missing value reads -1 and is not
        /// retried. Usage events are skipped while loading.
        /// </summary>
        private void WinLight_Checked(object sender, RoutedEventArgs e)
        {
            WinDark.IsChecked = false;
            WinDark.IsEnabled = true;
            WinLight.IsEnabled = false;
            Registry.SetValue(@"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows\CurrentVersion\Themes\Personalize", "SystemUsesLightTheme", 1);
            System.Threading.Thread.Sleep(100);
            if ((int)Registry.GetValue(@"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows\CurrentVersion\Themes\Personalize", "SystemUsesLightTheme", -1) == 0)
            {
                Registry.SetValue(@"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows\CurrentVersion\Themes\Personalize", "SystemUsesLightTheme", 1);
            }
            if (isLoading == false)
            {
                appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "Windows- Theme", "Light", "", 1);
            }
            
        }

        /// <summary>
        /// Same write, pause, verify and single rewrite as WinLight_Checked, with 0, retrying only
        /// when it reads 1.
        /// </summary>
        private void WinDark_Checked(object sender, RoutedEventArgs e)
        {
            WinLight.IsEnabled = true;
            WinLight.IsChecked = false;
            WinDark.IsEnabled = false;
            Registry.SetValue(@"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows\CurrentVersion\Themes\Personalize", "SystemUsesLightTheme", 0);
            System.Threading.Thread.Sleep(100);
            if ((int)Registry.GetValue(@"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows\CurrentVersion\Themes\Personalize", "SystemUsesLightTheme", -1) == 1)
            {
                Registry.SetValue(@"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows\CurrentVersion\Themes\Personalize", "SystemUsesLightTheme", 0);
            }
            if (isLoading == false)
            {
                appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "Windows- Theme", "Dark", "", 1);
            }
        }

        /// <summary>
        /// Same pattern for the apps setting, writing 1 and retrying once if it reads 0.
        /// </summary>
        private void AppLight_Checked(object sender, RoutedEventArgs e)
        {
            AppDark.IsChecked = false;
            AppDark.IsEnabled = true;
            AppLight.IsEnabled = false;
            Registry.SetValue(@"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows\CurrentVersion\Themes\Personalize", "AppsUseLightTheme", 1);
            System.Threading.Thread.Sleep(100);
            if ((int)Registry.GetValue(@"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows\CurrentVersion\Themes\Personalize", "AppsUseLightTheme", -1) == 0)
            {
                Registry.SetValue(@"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows\CurrentVersion\Themes\Personalize", "AppsUseLightTheme", 1);
            }
            if (isLoading == false)
            {
                appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "Windows- App Theme", "Light", "", 1);
            }
        }

        /// <summary>
        /// Same pattern for the apps setting, writing 0 and retrying once if it reads 1.
        /// </summary>
        private void AppDark_Checked(object sender, RoutedEventArgs e)
        {
            AppLight.IsEnabled = true;
            AppLight.IsChecked = false;
            AppDark.IsEnabled = false;
            Registry.SetValue(@"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows\CurrentVersion\Themes\Personalize", "AppsUseLightTheme", 0);
            System.Threading.Thread.Sleep(100);
            if ((int)Registry.GetValue(@"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows\CurrentVersion\Themes\Personalize", "AppsUseLightTheme", -1) == 1)
            {
                Registry.SetValue(@"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows\CurrentVersion\Themes\Personalize", "AppsUseLightTheme", 0);
            }
            if (isLoading == false)
            {
                appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "Windows- App Theme", "Dark", "", 1);
            }
                
        }
        /// <summary>
        /// Keeps the runtime flag that LoadStatus consults and the stored preference that
        /// LoadHDRSupport restores in step. Nothing is re-read from Windows here.
        /// </summary>
        private void AutoSyncHDR_Checked(object sender, RoutedEventArgs e)
        {
            DisplayVariables.IsAutoSyncHDR = true;
            UserVariables.UIsAutoSyncHDREnable = true;
            
        }

        private void AutoSyncHDR_Unchecked(object sender, RoutedEventArgs e)
        {
            DisplayVariables.IsAutoSyncHDR = false;
            UserVariables.UIsAutoSyncHDREnable = false;  
        }

        /// <summary>
        /// Sequential layout keeps fields in declared order for marshaling by reference to
        /// SHAppBarMessage. The code fills only lParam, with 1 or 0 as the requested state for the
        /// set message.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct APPBARDATA
        {
            public int cbSize;
            public IntPtr hWnd;
            public int uCallbackMessage;
            public int uEdge;
            public RECT rc;
            public int lParam;
        }

        /// <summary>
        /// Edge coordinates embedded in APPBARDATA so its field layout lines up.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

      

    }
}
