#pragma warning disable
#define ENABLE_DEBUG_MODE

using System;
using System.Windows;
using System.Management;

using System.Threading.Tasks;

using Serilog;
using DisplayIpc;
using WPFLocalizeExtension.Engine;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Interaction logic for MultiScreen.xaml
    /// </summary>
    public partial class MultiScreen : BasePage
    {
        VCPAPI vcpAPI = new VCPAPI();
        MainWindow mainWindow;
        AppEvent appEvent = new AppEvent();
        MultiFrameWindow multiFrameWindows;
        KeyBoardHook keyBoardHook = new KeyBoardHook();
        UserConfigClass userConfigClass = new UserConfigClass();

        private IntPtr hMonitor;
        private uint[] MultiFrameValue = new uint[] { 1, 2, 13 };
        private uint selectCount = 0;
        private uint maxSupportMode = 7;
        private bool isOverCount = false;
        private bool isMultiFrameWindowShow = false;

        #region Parameter
        // PIP/PBP mode
        private uint PIPPBPMode = 0;
        private uint Pre_PIPPBPMode = 0;
        private uint PIPPBPNumber = 0;
        #endregion

        #region GV Mode
        public int GVMode1 = 0;
        public int GVMode2 = 0;
        public int PIPPBPSource1 = 0;
        public int PIPPBPSource2 = 0;
        #endregion

        public MultiScreen(MainWindow mainWin)
        {
            mainWindow = mainWin;
            InitializeComponent();
            InitialMode(true);
            this.DataContext = new MainViewModel();
            mainWindow.MouseFlagChanged += MainWindow_MouseEnterChanged;
            keyBoardHook.KeyDownEvent += KeyBoardHook_KeyDown;
            SetHotKeySetLabel();
        }
        private void MainWindow_MouseEnterChanged(bool isMouseInMainWindow)
        {
            if (multiFrameWindows == null)
            {
                return;
            }
            if (MultiFrameCB.IsChecked == false)
            {
                return;
            }
            if (multiFrameWindows.GetMultiFrameWindowVisibility())
            {
                return;
            }
            if (isMouseInMainWindow)
            {
                if (isMultiFrameWindowShow)
                {
                    multiFrameWindows.Close();
                    isMultiFrameWindowShow = false;
                }
            }
            else
            {
                if (!isMultiFrameWindowShow)
                {
                    multiFrameWindows = new MultiFrameWindow(this, DisplayVariables.AllScreensCnt, MultiFrameValue);
                    multiFrameWindows.Show();
                    isMultiFrameWindowShow = true;
                }


            }
        }

        public void InitialMode(bool isFirstInit)
        {
            if (isFirstInit)
            {
                MultiFrame.IsChecked = true;
            }
            else
            {
                if (MultiFrameCB.IsChecked == true)
                {
                    MultiFrameCB.IsChecked = false; 
                    MultiFrameCB.IsChecked = true;
                }
                
            }

        }

        // When exiting the program, the handle needs to be released.
        public void CloseMultiScreenWindow()
        {
            if (multiFrameWindows != null)
            {
                multiFrameWindows.Close();
                isMultiFrameWindowShow = false ;
            }
            if (keyBoardHook.IsKVMHookStart)
            {
                keyBoardHook.Stop();
            }
            mainWindow.MouseFlagChanged -= MainWindow_MouseEnterChanged;
        }

        public void SetHandler(IntPtr monitor)
        {
            hMonitor = monitor;
        }

        // To set MainWindow to trigger check auto start
        public void Set_MainWindow_AutoCheckStartStop(bool isEnable)
        {
            if (isEnable)
            {
                mainWindow.CallFromPage(MainWindow.ControlBehavior.MultiScreen, MainWindow.ControlBehavior.SetAutoCheckStartStop, 0, 0, "", "", true, false);
            }
            else
            {
                mainWindow.CallFromPage(MainWindow.ControlBehavior.MultiScreen, MainWindow.ControlBehavior.SetAutoCheckStartStop, 0, 0, "", "", false, false);
            }

        }
        public void CheckErrorAndRecover()
        {
            try
            {
                Task.Run(async () => {
                    await Task.Delay(500);
                    if (multiFrameWindows.GetMultiFrameWindowVisibility())
                    {
                        Action RestartMultiFrame = async () => 
                        {
                            MultiFrameCB.IsChecked = false;
                            await Task.Delay(1000);
                            MultiFrameCB.IsChecked = true;
                        };
                        await this.Dispatcher.InvokeAsync(RestartMultiFrame);
                        Log.Information("[DisplayWidgetCenter::CheckErrorAndRecover] MultiFrame Error and Restart !");
                    }
                });
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::CheckErrorAndRecover] Error: " + ex.ToString());
            }
        }
        public void SetMultiFrameWindow(bool isEnable)
        {
            MultiFrameCB.IsChecked = isEnable;
        }
        public void GetSetMultiFrame()
        {
            bool isMFrame = UserVariables.UIsEnableMFrame;
            MultiFrameCB.IsChecked = false;
            UserVariables.UIsEnableMFrame = isMFrame;
            MultiFrameCB.IsChecked = UserVariables.UIsEnableMFrame;
        }
        /* 
           1. SelectMode (PIP/PBP, MultiFrame, SmartKVM, KVM)
           2. PIP/PBP switch
           3. MultiFrame switch
        */
        public void LoadStatus()
        {
            MultiFrameCB.IsChecked = UserVariables.UIsEnableMFrame;
            PIPPBPCB.IsChecked = UserVariables.UIsEnablePIPPBP;
            if (MultiFrameCB.IsChecked == true)
            {
                LoadMultiFrameSettings();
            }
            else
            {
                SetMultiFrameStyleStatus(false);
                SetMultiFrameSwitchStatus(false);
            }

            LoadPIPPBP();
            LoadKVM();
        }
        private void LoadMultiFrameSettings()
        {
            uint[] MultiframeX = new uint[3];
            uint value1 = UserVariables.UMFrameValue1;
            uint value2 = UserVariables.UMFrameValue2;
            uint value3 = UserVariables.UMFrameValue3;
            // Reset UI
            ResetMultiFrameUI();
            // Back Value
            UserVariables.UMFrameValue1 = value1;
            UserVariables.UMFrameValue2 = value2;
            UserVariables.UMFrameValue3 = value3;
            // Set Value
            LoadAndSetMultiFrameSettings(UserVariables.UMFrameValue1);
            LoadAndSetMultiFrameSettings(UserVariables.UMFrameValue2);
            LoadAndSetMultiFrameSettings(UserVariables.UMFrameValue3);
            //Solve MultiFrame config is not a correct setting
            MultiframeX[0] = UserVariables.UMFrameValue1;
            MultiframeX[1] = UserVariables.UMFrameValue2;
            MultiframeX[2] = UserVariables.UMFrameValue3;
            if (MultiframeX[0] == 2 && MultiframeX[1] == 2)
            {
                MultiframeX[0] = 1;
            }
            else if (MultiframeX[0] == 13 && MultiframeX[2] == 13)
            {
                MultiframeX[0] = 1;
            }
            else if (MultiframeX[0] == 1 && MultiframeX[1] == 13 && MultiframeX[2] == 13)
            {
                MultiframeX[0] = 1;
                MultiframeX[1] = 2;
                MultiframeX[2] = 13;
            }
            else if (MultiframeX[0] == 2 && MultiframeX[1] == 13 && MultiframeX[2] == 13)
            {
                MultiframeX[0] = 1;
                MultiframeX[1] = 2;
                MultiframeX[2] = 13;
            }
            else if(MultiframeX[1] == 13 && MultiframeX[2] == 13)
            {
                MultiframeX[1] = MultiframeX[0];
                MultiframeX[2] = 13;
                MultiframeX[0] = 1;
            }

            multiFrameWindows.SetControlFrameUI(MultiframeX);
        }
        private void ResetMultiFrameUI()
        {
            MultiFrameStyle1.IsChecked = false;
            MultiFrameStyle2.IsChecked = false;
            MultiFrameStyle3.IsChecked = false;
            MultiFrameStyle4.IsChecked = false;
            MultiFrameStyle5.IsChecked = false;
            MultiFrameStyle6.IsChecked = false;
            MultiFrameStyle7.IsChecked = false;
            MultiFrameStyle8.IsChecked = false;
            MultiFrameStyle9.IsChecked = false;
            MultiFrameStyle10.IsChecked = false;
            MultiFrameStyle11.IsChecked = false;
            MultiFrameStyle12.IsChecked = false;
            MultiFrameStyle13.IsChecked = false;
        }
        private void LoadAndSetMultiFrameSettings(uint value)
        {
            switch (value)
            {
                case 1:
                    MultiFrameStyle1.IsChecked = true;
                    break;
                case 2:
                    MultiFrameStyle2.IsChecked = true;
                    break;
                case 3:
                    MultiFrameStyle3.IsChecked = true;
                    break;
                case 4:
                    MultiFrameStyle4.IsChecked = true;
                    break;
                case 5:
                    MultiFrameStyle5.IsChecked = true;
                    break;
                case 6:
                    MultiFrameStyle6.IsChecked = true;
                    break;
                case 7:
                    MultiFrameStyle7.IsChecked = true;
                    break;
                case 8:
                    MultiFrameStyle8.IsChecked = true;
                    break;
                case 9:
                    MultiFrameStyle9.IsChecked = true;
                    break;
                case 10:
                    MultiFrameStyle10.IsChecked = true;
                    break;
                case 11:
                    MultiFrameStyle11.IsChecked = true;
                    break;
                case 12:
                    MultiFrameStyle12.IsChecked = true;
                    break;
                case 13:
                    MultiFrameStyle13.IsChecked = true;
                    break;
                default:
                    break;
            }
        }
        private void LoadPIPPBP()
        {
            uint current = 0;
            uint max = 0;
#if ENABLE_DEBUG_MODE
            // debug mode
            if (MainWindow.IsDebugMode)
            {
                return;
            }
#endif
            if (DeviceStatus.Series == ProductLine.LightBar)
            {
                return;
            }
            else if (DeviceStatus.Series != ProductLine.Monitor)
            {
                PIPPBP.Visibility = System.Windows.Visibility.Hidden;
                MultiFrame.IsChecked = true;
                KVM.Margin = new System.Windows.Thickness(123, 37, 0, 0);
                return;
            }

            vcpAPI.GetPIPPBPMode(hMonitor, ref current, ref max);
            Log.Information("[DisplayWidgetCenter::LoadPIPPBP] current: " + current.ToString() + " max: " + max.ToString());
            if (current > 8 || current == 254 || max == 0x00
                || max == 100 || max == 254 || max == 0xff)
            {
                PIPPBP.Visibility = System.Windows.Visibility.Hidden;
                MultiFrame.IsChecked = true;
                KVM.Margin = new System.Windows.Thickness(123, 37, 0, 0);
            }
            else
            {
                PIPPBP.Visibility = System.Windows.Visibility.Visible;
                KVM.Margin = new System.Windows.Thickness(246, 37, 0, 0);
            }
            Action ReadMonitorIcons = () =>
            {
                if (current > 0 && current != 254)
                {
                    PIPPBPCB.IsChecked = true;
                }
                if (current != 254 && !PIPPBPCB.IsEnabled)
                {
                    PIPPBPCB.IsEnabled = true;
                }
                switch (current)
                {
                    case 1:
                        PIPPBPStyle1.IsChecked = true;
                        break;
                    case 2:
                        PIPPBPStyle2.IsChecked = true;
                        break;
                    case 3:
                        PIPPBPStyle3.IsChecked = true;
                        break;
                    case 4:
                        PIPPBPStyle4.IsChecked = true;
                        break;
                    case 5:
                        PIPPBPStyle5.IsChecked = true;
                        break;
                    case 6:
                        PIPPBPStyle6.IsChecked = true;
                        break;
                    case 7:
                        PIPPBPStyle7.IsChecked = true;
                        break;
                    case 254:
                        PIPPBPCB.IsChecked = false;
                        PIPPBPCB.IsEnabled = false;
                        break;
                    case 0:
                        break;
                    default:
                        PIPPBPStyle1.IsChecked = true;
                        break;
                }
            }; this.Dispatcher.Invoke(ReadMonitorIcons);
            maxSupportMode = max;
            SetPBPStyle67SupportStatus(maxSupportMode);
            // Hide All PIP/PBP Settings
            if (PIPPBPCB.IsChecked == false)
            {
                SetPIPPBPStyleStatus(false);
                SetAllPIPPBPConfigBTNHide();
                SetPIPPBPSwitchStatus(false);
                PIPPBPBTN1.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        // Set PBP style6/7 is supported or not
        private void SetPBPStyle67SupportStatus(uint maxValue)
        {
            Action SupportStatus = () =>
            {
                switch (maxValue)
                {
                    case 5:
                        PIPPBPStyle6.IsEnabled = false;
                        PIPPBPStyle7.IsEnabled = false;
                        break;
                    case 6:
                        PIPPBPStyle6.IsEnabled = true;
                        PIPPBPStyle7.IsEnabled = false;
                        break;
                    case 7:
                        PIPPBPStyle6.IsEnabled = true;
                        PIPPBPStyle7.IsEnabled = true;
                        break;
                    default:
                        PIPPBPStyle6.IsEnabled = true;
                        PIPPBPStyle7.IsEnabled = true;
                        break;
                }
            }; this.Dispatcher.Invoke(SupportStatus);
        }
        // Set PBP style6/7 Image Style
        private void SetPBPStyle67ImageStyleStatus(uint maxValue)
        {
            Action ImageStatus = () =>
            {
                switch (maxValue)
                {
                    case 5:
                        SetPBPStyle6ImageSource(false);
                        SetPBPStyle7ImageSource(false);
                        break;
                    case 6:
                        SetPBPStyle6ImageSource(true);
                        SetPBPStyle7ImageSource(false);
                        break;
                    case 7:
                        SetPBPStyle6ImageSource(true);
                        SetPBPStyle7ImageSource(true);
                        break;
                    default:
                        SetPBPStyle6ImageSource(true);
                        SetPBPStyle7ImageSource(true);
                        break;
                }
            }; this.Dispatcher.Invoke(ImageStatus);
        }

        private void LoadKVM()
        {
            uint current = 0;
            uint max = 0;
#if ENABLE_DEBUG_MODE
            // debug mode
            if (MainWindow.IsDebugMode)
            {
                return;
            }
#endif
            if (DeviceStatus.Series == ProductLine.LightBar)
            {
                return;
            }
            // KVM is not support
            else if (DeviceStatus.Series != ProductLine.Monitor)
            {
                KVM.Visibility = System.Windows.Visibility.Hidden;
                return;
            }

            if (DisplayVariables.IsSupportSmartKVM == false && DisplayVariables.IsSupportAutoKVM == true)
            {
                KVMCB.IsEnabled = false;
            }
            else
            {
                KVMCB.IsEnabled = true;
            }

            vcpAPI.GetKVMMode(hMonitor, ref current, ref max);
            Log.Information("[DisplayWidgetCenter::LoadKVM] current: " + current.ToString() + " max: " + max.ToString());
            if (current == 254 || max == 0x00
                || max == 100 || max == 254 || max == 0xff)
            {
                KVM.Visibility = System.Windows.Visibility.Hidden;
                MultiFrame.IsChecked = true;
            }

            switch (current)
            {
                case 1:
                    KVMCB.IsChecked = true;
                    break;
                case 2:
                    KVMCB.IsChecked = false;
                    break;
                case 3:
                    KVMCB.IsChecked = false;
                    break;
                case 254:
                    KVMCB.IsChecked = false;
                    KVMCB.IsEnabled = false;
                    break;
                default:
                    break;
            }

            if (DisplayVariables.IsSupportKVM == false)
            {
                KVMCB.IsChecked = false;
                KVMCB.IsEnabled = false;
            }


            CheckCodeGroupStatus();

        }

        public void SetPresentMonitor(IntPtr monitor)
        {
            hMonitor = monitor;
        }
        public void PagePreNavigate(IntPtr displayPtr)
        {
            MultiScreenGrid.Visibility = Visibility.Visible;
            SetPresentMonitor(displayPtr);
            LoadStatus();
            SetLanguageFontWeight();
        }
        public void SetLanguageAndStringUI()
        {
            SetLanguageDictionary();
            SetStringUI();
        }
        private void SetLanguageFontWeight()
        {
            if (DeviceStatus.DeviceLanguageCode == 13)
            {
                LabelMultiFrame.FontWeight = System.Windows.FontWeights.Heavy;
                LabelPIPPBP.FontWeight = System.Windows.FontWeights.Heavy;
                LabelKVM.FontWeight = System.Windows.FontWeights.Heavy;
                LabelMultiFrameMessage1.FontWeight = System.Windows.FontWeights.Heavy;
                LabelMultiFrameMessage2.FontWeight = System.Windows.FontWeights.Heavy;
                SKVMLabel.FontWeight = System.Windows.FontWeights.Heavy;
            }
            else
            {
                LabelMultiFrame.FontWeight = System.Windows.FontWeights.Medium;
                LabelPIPPBP.FontWeight = System.Windows.FontWeights.Medium;
                LabelKVM.FontWeight = System.Windows.FontWeights.Medium;
                LabelMultiFrameMessage1.FontWeight = System.Windows.FontWeights.Medium;
                LabelMultiFrameMessage2.FontWeight = System.Windows.FontWeights.Medium;
                SKVMLabel.FontWeight = System.Windows.FontWeights.Medium;
            }
        }
        private void SetStringUI()
        {
            switch (DeviceStatus.DeviceLanguageCode)
            {
                case 1:
                    SmartKVMBtn.Margin = new System.Windows.Thickness(0, 0, 770, 97);
                    SwitchHotkeyLabel.Width = 70;
                    HotkeySetLabel.Margin = new System.Windows.Thickness(95, 106, 0, 0);
                    break;

                case 2:
                    SmartKVMBtn.Margin = new System.Windows.Thickness(0, 0, 720, 97);
                    SwitchHotkeyLabel.Width = 70;
                    HotkeySetLabel.Margin = new System.Windows.Thickness(95, 106, 0, 0);
                    break;

                case 3:
                    SmartKVMBtn.Margin = new System.Windows.Thickness(0, 0, 660, 97);
                    SwitchHotkeyLabel.Width = 160;
                    HotkeySetLabel.Margin = new System.Windows.Thickness(185, 106, 0, 0);
                    break;

                case 4:
                    SmartKVMBtn.Margin = new System.Windows.Thickness(0, 0, 600, 97);
                    SwitchHotkeyLabel.Width = 150;
                    HotkeySetLabel.Margin = new System.Windows.Thickness(175, 106, 0, 0);
                    break;

                case 5:
                    SmartKVMBtn.Margin = new System.Windows.Thickness(0, 0, 680, 97);
                    SwitchHotkeyLabel.Width = 70;
                    HotkeySetLabel.Margin = new System.Windows.Thickness(95, 106, 0, 0);
                    break;
                case 6:
                    SmartKVMBtn.Margin = new System.Windows.Thickness(0, 0, 660, 97);
                    SwitchHotkeyLabel.Width = 80;
                    HotkeySetLabel.Margin = new System.Windows.Thickness(105, 106, 0, 0);
                    break;
                case 7:
                    SmartKVMBtn.Margin = new System.Windows.Thickness(0, 0, 590, 97);
                    SwitchHotkeyLabel.Width = 70;
                    HotkeySetLabel.Margin = new System.Windows.Thickness(95, 106, 0, 0);
                    break;
                case 8:
                    SmartKVMBtn.Margin = new System.Windows.Thickness(0, 0, 640, 97);
                    SwitchHotkeyLabel.Width = 120;
                    HotkeySetLabel.Margin = new System.Windows.Thickness(145, 106, 0, 0);
                    break;
                case 9:
                    SmartKVMBtn.Margin = new System.Windows.Thickness(0, 0, 550, 97);
                    SwitchHotkeyLabel.Width = 150;
                    HotkeySetLabel.Margin = new System.Windows.Thickness(175, 106, 0, 0);
                    break;
                case 10:
                    SmartKVMBtn.Margin = new System.Windows.Thickness(0, 0, 610, 97);
                    SwitchHotkeyLabel.Width = 175;
                    HotkeySetLabel.Margin = new System.Windows.Thickness(200, 106, 0, 0);
                    break;
                case 12:
                    SmartKVMBtn.Margin = new System.Windows.Thickness(0, 0, 670, 97);
                    SwitchHotkeyLabel.Width = 100;
                    HotkeySetLabel.Margin = new System.Windows.Thickness(125, 106, 0, 0);
                    break;
                case 13:
                    SmartKVMBtn.Margin = new System.Windows.Thickness(0, 0, 740, 97);
                    SwitchHotkeyLabel.Width = 60;
                    HotkeySetLabel.Margin = new System.Windows.Thickness(85, 106, 0, 0);
                    break;
                case 17:
                    SmartKVMBtn.Margin = new System.Windows.Thickness(0, 0, 670, 97);
                    SwitchHotkeyLabel.Width = 70;
                    HotkeySetLabel.Margin = new System.Windows.Thickness(95, 106, 0, 0);
                    break;
                case 18:
                    SmartKVMBtn.Margin = new System.Windows.Thickness(0, 0, 660, 97);
                    SwitchHotkeyLabel.Width = 140;
                    HotkeySetLabel.Margin = new System.Windows.Thickness(165, 106, 0, 0);
                    break;
                case 20:
                    SmartKVMBtn.Margin = new System.Windows.Thickness(0, 0, 710, 97);
                    SwitchHotkeyLabel.Width = 70;
                    HotkeySetLabel.Margin = new System.Windows.Thickness(95, 106, 0, 0);
                    break;
                case 26:
                    SmartKVMBtn.Margin = new System.Windows.Thickness(0, 0, 660, 97);
                    SwitchHotkeyLabel.Width = 120;
                    HotkeySetLabel.Margin = new System.Windows.Thickness(145, 106, 0, 0);
                    break;
                case 30:
                    SmartKVMBtn.Margin = new System.Windows.Thickness(0, 0, 610, 97);
                    SwitchHotkeyLabel.Width = 120;
                    HotkeySetLabel.Margin = new System.Windows.Thickness(145, 106, 0, 0);
                    break;
                case 31:
                    SmartKVMBtn.Margin = new System.Windows.Thickness(0, 0, 570, 97);
                    SwitchHotkeyLabel.Width = 160;
                    HotkeySetLabel.Margin = new System.Windows.Thickness(185, 106, 0, 0);
                    break;
                case 35:
                    SmartKVMBtn.Margin = new System.Windows.Thickness(0, 0, 710, 97);
                    SwitchHotkeyLabel.Width = 60;
                    HotkeySetLabel.Margin = new System.Windows.Thickness(85, 106, 0, 0);
                    break;
                case 36:
                    SmartKVMBtn.Margin = new System.Windows.Thickness(0, 0, 660, 97);
                    SwitchHotkeyLabel.Width = 130;
                    HotkeySetLabel.Margin = new System.Windows.Thickness(155, 106, 0, 0);
                    break;
                case 37:
                    SmartKVMBtn.Margin = new System.Windows.Thickness(0, 0, 610, 97);
                    SwitchHotkeyLabel.Width = 90;
                    HotkeySetLabel.Margin = new System.Windows.Thickness(115, 106, 0, 0);
                    break;
                case 38:
                    SmartKVMBtn.Margin = new System.Windows.Thickness(0, 0, 695, 97);
                    SwitchHotkeyLabel.Width = 80;
                    HotkeySetLabel.Margin = new System.Windows.Thickness(105, 106, 0, 0);
                    break;
                case 39:
                    SmartKVMBtn.Margin = new System.Windows.Thickness(0, 0, 630, 97);
                    SwitchHotkeyLabel.Width = 70;
                    HotkeySetLabel.Margin = new System.Windows.Thickness(95, 106, 0, 0);
                    break;
                default:
                    SmartKVMBtn.Margin = new System.Windows.Thickness(0, 0, 720, 97);
                    break;
            }
            SwitchHotkeyLabel.Width = 400; //Text Adapt
            ResetHotKeyCheckedColor();
        }
    }
}
