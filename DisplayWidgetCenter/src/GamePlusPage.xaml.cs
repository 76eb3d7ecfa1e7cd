/*
 * Drives a WPF page that reads and changes four GamePlus features of one monitor (crosshair,
 * timer, FPS counter, display alignment) and offers an arrow pad for position steps.
 * PagePreNavigate stores the monitor handle, then LoadStatus queries each feature through vcpAPI,
 * hides unsupported tabs, packs the remaining tab buttons left to right and checks the option that
 * matches the monitor's current value. Each option's Checked handler writes its value back through
 * vcpAPI and records a count event, but only while mainWindow.IsLoadAndSet is true. Every non-OFF
 * option first forces the other three features to OFF, so at most one feature stays selected. The
 * arrow buttons share one mouse-down flag and four 50 ms DispatcherTimers that repeat a position
 * step while a button is held.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Threading;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// GamePlusPage.xaml 的互動邏輯
    /// </summary>
    public partial class GamePlusPage : BasePage
    {
        /// <summary>
        /// Every monitor read and write on this page goes through this single instance and is
        /// always addressed with hMonitor.
        /// </summary>
        VCPAPI vcpAPI = new VCPAPI();
        /// <summary>
        /// Used only by the option Checked handlers, which pass the feature and option names as
        /// plain strings after sending the value to the monitor.
        /// </summary>
        AppEvent appEvent = new AppEvent();

        /// <summary>
        /// SetThemeStyle overwrites this with the theme it was called with, even when that theme
        /// matches none of its three styled branches.
        /// </summary>
        public ThemeStyle currentPageTheme = ThemeStyle.NONE;
        /// <summary>
        /// SetLanguageAndStringUI overwrites this with DeviceStatus.DeviceLanguageCode. The
        /// font-size and font-weight methods read DeviceStatus directly, not this field.
        /// </summary>
        public uint currentLanguageCode = 0x02;

        /// <summary>
        /// One repeating timer per arrow direction. ArrowTimerRegister gives each a 50 ms interval
        /// and a Tick handler that resends that direction. Arrow_MouseUp stops all four together.
        /// </summary>
        System.Windows.Threading.DispatcherTimer ArrowUpTimer = new System.Windows.Threading.DispatcherTimer();
        System.Windows.Threading.DispatcherTimer ArrowDownTimer = new System.Windows.Threading.DispatcherTimer();
        System.Windows.Threading.DispatcherTimer ArrowRightTimer = new System.Windows.Threading.DispatcherTimer();
        System.Windows.Threading.DispatcherTimer ArrowLeftTimer = new System.Windows.Threading.DispatcherTimer();

        /// <summary>
        /// Zero until SetPresentMonitor runs. Every vcpAPI call passes it, so the handle has to be
        /// set before LoadStatus queries the monitor.
        /// </summary>
        IntPtr hMonitor = IntPtr.Zero;
        MainWindow mainWindow;

        /// <summary>
        /// The four GetSet...UIStatus methods rewrite these flags on every LoadStatus, and
        /// ResetGamePlusMargin then reads them to place the visible tab buttons.
        /// </summary>
        bool isSupportCrosshair = false;
        bool isSupportTimer = false;
        bool isSupportFPSCounter = false;
        bool isSupportDisplayAlignment = false;

        /// <summary>
        /// Shared by all four arrows. It is set on the first left-button press and cleared by a
        /// button-up on any arrow, so a second press before release starts no second timer and
        /// sends no extra immediate step.
        /// </summary>
        bool isMouseDown = false;

        /// <summary>
        /// mainWindow is assigned before InitializeComponent so the option Checked handlers, which
        /// dereference mainWindow.IsLoadAndSet, have a reference if any of them fires while the
        /// XAML loads. InitialMode then wires the arrow timers and mouse handlers.
        /// </summary>
        public GamePlusPage(MainWindow mainWin)
        {
            this.mainWindow = mainWin;
            InitializeComponent();
            InitialMode();
        }

        /// <summary>
        /// Runs once from the constructor. Each call adds the Tick and mouse handlers again, so a
        /// second call would make every tick and press run its handler twice.
        /// </summary>
        public void InitialMode()
        {
            ArrowTimerRegister();
        }

        /// <summary>
        /// Only stores the handle and reads nothing from the monitor, so the controls keep showing
        /// the previous state until LoadStatus runs.
        /// </summary>
        public void SetPresentMonitor(IntPtr monitor)
        {
            this.hMonitor = monitor;
        }

        /// <summary>
        /// The handle is stored before LoadStatus so the status queries, and any Checked handlers
        /// they trigger, target the monitor being navigated to. Font weight comes last and depends
        /// only on DeviceStatus.
        /// </summary>
        public void PagePreNavigate(IntPtr displayPtr)
        {
            this.GamePlusGrid.Visibility = Visibility.Visible;
            this.SetPresentMonitor(displayPtr);
            LoadStatus();
            SetLanguageFontWeight();
        }

        /// <summary>
        /// Chinese gets Heavy weight on the mode selector and the four section labels. Every other
        /// language code gets Medium, so switching away from Chinese restores the lighter weight.
        /// </summary>
        private void SetLanguageFontWeight()
        {
            if (DeviceStatus.DeviceLanguageCode == (uint)LanguageDictionaryCode.LanguageCode.CHINA_ZH)
            {
                SelectGPMode.FontWeight = FontWeights.Heavy;
                LabelCross.FontWeight = FontWeights.Heavy;
                LabelTimer.FontWeight = FontWeights.Heavy;
                LabelFPS.FontWeight = FontWeights.Heavy;
                LabelDisplayAlignment.FontWeight = FontWeights.Heavy;
            }
            else
            {
                SelectGPMode.FontWeight = FontWeights.Medium;
                LabelCross.FontWeight = FontWeights.Medium;
                LabelTimer.FontWeight = FontWeights.Medium;
                LabelFPS.FontWeight = FontWeights.Medium;
                LabelDisplayAlignment.FontWeight = FontWeights.Medium;
            }
        }

        /// <summary>
        /// Setting the Crosshair tab to true raises Crosshair_Checked when the value actually
        /// changes, which switches the page to the crosshair section. Passing false only unchecks
        /// the tab and leaves the visible section as it was.
        /// </summary>
        public void SetSupportStatus(bool isSupport)
        {
            this.Crosshair.IsChecked = isSupport;
        }

        /// <summary>
        /// The stored field and SetStringUI both read DeviceStatus.DeviceLanguageCode during the
        /// same call, so the stored code and the option font sizes refer to the same language.
        /// </summary>
        public void SetLanguageAndStringUI()
        {
            this.currentLanguageCode = DeviceStatus.DeviceLanguageCode;
            this.SetLanguageDictionary();
            this.SetStringUI();
        }

        /// <summary>
        /// Sets option font sizes per language. Japanese uses 15 for the thirteen crosshair options
        /// and 16 for the three FPS options, Korean uses 13 and 15, and every other language uses
        /// 16 for all of them. Timer and alignment options are not touched here.
        /// </summary>
        private void SetStringUI()
        {
            if (DeviceStatus.DeviceLanguageCode == (uint)LanguageDictionaryCode.LanguageCode.JAPAN_JA)
            {
                this.CrosshairOFF.FontSize = 15;
                this.RedPoint.FontSize = 15;
                this.GreenPoint0.FontSize = 15;
                this.RedDial.FontSize = 15;
                this.GreenDial.FontSize = 15;
                this.RedCrosshair.FontSize = 15;
                this.GreenCrosshair.FontSize = 15;
                this.BluePoint.FontSize = 15;
                this.GreenPoint.FontSize = 15;
                this.BlueTargetDial.FontSize = 15;
                this.GreenTargetDial.FontSize = 15;
                this.BlueTargetCrosshair.FontSize = 15;
                this.GreenTargetCrosshair.FontSize = 15;

                this.FPSOFF.FontSize = 16;
                this.Numerical.FontSize = 16;
                this.BarGraph.FontSize = 16;
            }
            else if (DeviceStatus.DeviceLanguageCode == (uint)LanguageDictionaryCode.LanguageCode.KOREA_KO)
            {
                this.CrosshairOFF.FontSize = 13;
                this.RedPoint.FontSize = 13;
                this.GreenPoint0.FontSize = 13;
                this.RedDial.FontSize = 13;
                this.GreenDial.FontSize = 13;
                this.RedCrosshair.FontSize = 13;
                this.GreenCrosshair.FontSize = 13;
                this.BluePoint.FontSize = 13;
                this.GreenPoint.FontSize = 13;
                this.BlueTargetDial.FontSize = 13;
                this.GreenTargetDial.FontSize = 13;
                this.BlueTargetCrosshair.FontSize = 13;
                this.GreenTargetCrosshair.FontSize = 13;

                this.FPSOFF.FontSize = 15;
                this.Numerical.FontSize = 15;
                this.BarGraph.FontSize = 15;
            }
            else
            {
                this.CrosshairOFF.FontSize = 16;
                this.RedPoint.FontSize = 16;
                this.GreenPoint0.FontSize = 16;
                this.RedDial.FontSize = 16;
                this.GreenDial.FontSize = 16;
                this.RedCrosshair.FontSize = 16;
                this.GreenCrosshair.FontSize = 16;
                this.BluePoint.FontSize = 16;
                this.GreenPoint.FontSize = 16;
                this.BlueTargetDial.FontSize = 16;
                this.GreenTargetDial.FontSize = 16;
                this.BlueTargetCrosshair.FontSize = 16;
                this.GreenTargetCrosshair.FontSize = 16;

                this.FPSOFF.FontSize = 16;
                this.Numerical.FontSize = 16;
                this.BarGraph.FontSize = 16;
            }
        }

        /// <summary>
        /// Restyles the page for one of three themes. ROG uses an image card background, #212121
        /// borders, square corners, a white arrow label and 48-pixel arrows. Standard and ProArt
        /// share a transparent background, 5-pixel rounded corners and 72-pixel arrows, and differ
        /// in colors and title font. Any other theme value leaves every control unchanged.
        /// </summary>
        public void SetThemeStyle()
        {
            currentPageTheme = DeviceStatus.DeviceTheme;

            if (DeviceStatus.DeviceTheme == DisplayWidgetCenter.ThemeStyle.ROG)
            {
                this.GamePlusLabel.FontFamily = new System.Windows.Media.FontFamily("SegoeUI");
                this.GamePlusLabel.FontWeight = FontWeights.Bold;

                this.GamePlusItems_Border.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#212121"));
                ImageBrush imgBrushCard = new ImageBrush();
                // BitmapFrame.Create decodes the PNG from the application resource stream. The
                // resulting ImageBrush becomes the items grid background and replaces the
                // transparent brush that the other two themes set.
                var CardbackgroundStream = App.GetResourceStream(new Uri("UIContent/ROG/Card Background@3x.png", UriKind.RelativeOrAbsolute)).Stream;
                BitmapFrame CardStreamBitmap = BitmapFrame.Create(CardbackgroundStream);
                imgBrushCard.ImageSource = CardStreamBitmap;
                this.GamePlusItemsGrid.Background = imgBrushCard;
                this.GamePlusItems_Border.CornerRadius = new CornerRadius(0, 0, 0, 0);

                this.GVGrid1.Visibility = Visibility.Visible;
                this.GVGrid2.Visibility = Visibility.Visible;

                this.CrosshairTitleBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#212121"));
                this.CrosshairTitleBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#212121"));

                this.LabelArrow.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                // The four 48-pixel arrows form a plus sign around a 48-pixel center cell with a
                // 12-pixel gap on each side. Up (top 115.5) and down (top 235.5) share left 129.5.
                // Left (69.5) and right (189.5) share top 175.5, which is 115.5 + 48 + 12. For
                // example, left ends at 69.5 + 48 = 117.5, which is 12 short of 129.5.
                this.ArrowUpBorder.Margin = new Thickness(129.5, 115.5, 0.0, 0.0);
                this.ArrowDownBorder.Margin = new Thickness(129.5, 235.5, 0.0, 0.0);
                this.ArrowRightBorder.Margin = new Thickness(189.5, 175.5, 0.0, 0.0);
                this.ArrowLeftBorder.Margin = new Thickness(69.5, 175.5, 0.0, 0.0);
                this.ArrowUpBorder.Width = 48;
                this.ArrowUpBorder.Height = 48;
                this.ArrowDownBorder.Width = 48;
                this.ArrowDownBorder.Height = 48;
                this.ArrowRightBorder.Width = 48;
                this.ArrowRightBorder.Height = 48;
                this.ArrowLeftBorder.Width = 48;
                this.ArrowLeftBorder.Height = 48;
                this.ArrowUp.Width = 48;
                this.ArrowUp.Height = 48;
                this.ArrowDown.Width = 48;
                this.ArrowDown.Height = 48;
                this.ArrowRight.Width = 48;
                this.ArrowRight.Height = 48;
                this.ArrowLeft.Width = 48;
                this.ArrowLeft.Height = 48;
            }
            else if (DeviceStatus.DeviceTheme == DisplayWidgetCenter.ThemeStyle.Standard)
            {
                this.GamePlusLabel.FontFamily = new System.Windows.Media.FontFamily("SegoeUI");
                this.GamePlusLabel.FontWeight = FontWeights.Bold;

                this.GamePlusItems_Border.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#dcdcdc"));
                this.GamePlusItemsGrid.Background = new SolidColorBrush(Colors.Transparent);
                this.GamePlusItems_Border.CornerRadius = new CornerRadius(5, 5, 5, 5);

                this.GVGrid1.Visibility = Visibility.Hidden;
                this.GVGrid2.Visibility = Visibility.Hidden;

                this.CrosshairTitleBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#dcdcdc"));
                this.CrosshairTitleBorder.Background = new SolidColorBrush(Colors.Transparent);

                this.LabelArrow.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                // Same plus sign scaled to 72-pixel arrows with no gaps. Up spans top 110 to 182,
                // left and right sit at top 182, and down starts at 254 = 182 + 72. Left ends at
                // 43 + 72 = 115 and right starts at 115 + 72 = 187, so the four buttons touch the
                // empty 72-pixel center cell edge to edge.
                this.ArrowUpBorder.Margin = new Thickness(115, 110, 0.0, 0.0);
                this.ArrowDownBorder.Margin = new Thickness(115, 254, 0.0, 0.0);
                this.ArrowRightBorder.Margin = new Thickness(187, 182, 0.0, 0.0);
                this.ArrowLeftBorder.Margin = new Thickness(43, 182, 0.0, 0.0);
                this.ArrowUpBorder.Width = 72;
                this.ArrowUpBorder.Height = 72;
                this.ArrowDownBorder.Width = 72;
                this.ArrowDownBorder.Height = 72;
                this.ArrowRightBorder.Width = 72;
                this.ArrowRightBorder.Height = 72;
                this.ArrowLeftBorder.Width = 72;
                this.ArrowLeftBorder.Height = 72;
                this.ArrowUp.Width = 72;
                this.ArrowUp.Height = 72;
                this.ArrowDown.Width = 72;
                this.ArrowDown.Height = 72;
                this.ArrowRight.Width = 72;
                this.ArrowRight.Height = 72;
                this.ArrowLeft.Width = 72;
                this.ArrowLeft.Height = 72;
            }
            else if (DeviceStatus.DeviceTheme == DisplayWidgetCenter.ThemeStyle.ProArt)
            {
                // ProArt reuses the Standard arrow geometry and corner radius. Only the
                // CenturyGothicPro title font, the #343842 borders, the #17191e title background
                // and the #cdac83 arrow label differ.
                this.GamePlusLabel.FontFamily = new System.Windows.Media.FontFamily("CenturyGothicPro");
                this.GamePlusLabel.FontWeight = FontWeights.Normal;

                this.GamePlusItems_Border.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#343842"));
                this.GamePlusItemsGrid.Background = new SolidColorBrush(Colors.Transparent);
                this.GamePlusItems_Border.CornerRadius = new CornerRadius(5, 5, 5, 5);

                this.GVGrid1.Visibility = Visibility.Hidden;
                this.GVGrid2.Visibility = Visibility.Hidden;

                this.CrosshairTitleBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#343842"));
                this.CrosshairTitleBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#17191e"));

                this.LabelArrow.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cdac83"));
                this.ArrowUpBorder.Margin = new Thickness(115, 110, 0.0, 0.0);
                this.ArrowDownBorder.Margin = new Thickness(115, 254, 0.0, 0.0);
                this.ArrowRightBorder.Margin = new Thickness(187, 182, 0.0, 0.0);
                this.ArrowLeftBorder.Margin = new Thickness(43, 182, 0.0, 0.0);
                this.ArrowUpBorder.Width = 72;
                this.ArrowUpBorder.Height = 72;
                this.ArrowDownBorder.Width = 72;
                this.ArrowDownBorder.Height = 72;
                this.ArrowRightBorder.Width = 72;
                this.ArrowRightBorder.Height = 72;
                this.ArrowLeftBorder.Width = 72;
                this.ArrowLeftBorder.Height = 72;
                this.ArrowUp.Width = 72;
                this.ArrowUp.Height = 72;
                this.ArrowDown.Width = 72;
                this.ArrowDown.Height = 72;
                this.ArrowRight.Width = 72;
                this.ArrowRight.Height = 72;
                this.ArrowLeft.Width = 72;
                this.ArrowLeft.Height = 72;
            }
        }

        /// <summary>
        /// Support has to be resolved before margins are set, because ResetGamePlusMargin places
        /// only the tabs whose support flags the queries have just set.
        /// </summary>
        public void LoadStatus()
        {
            this.GetSetGamePlusSupportStatus();
            this.ResetGamePlusMargin();
        }

        /// <summary>
        /// Packs supported tab buttons left to right in fixed 123-pixel slots at top 37, in the
        /// order crosshair, timer, FPS, alignment. Unsupported tabs keep their old margin but are
        /// already hidden. Example: with crosshair unsupported and the other three supported, Timer
        /// goes to left 0, FPSCounter to 123 and DisplayAlignment to 246.
        /// </summary>
        private void ResetGamePlusMargin()
        {
            // i counts the tabs placed so far, which is also the slot index of the next supported
            // tab.
            int i = 0;

            if (this.isSupportCrosshair)
            {
                this.Crosshair.Margin = new Thickness(123 * i, 37, 0, 0);
                i = i + 1;
            }

            if (this.isSupportTimer)
            {
                this.Timer.Margin = new Thickness(123 * i, 37, 0, 0);
                i = i + 1;
            }

            if (this.isSupportFPSCounter)
            {
                this.FPSCounter.Margin = new Thickness(123 * i, 37, 0, 0);
                i = i + 1;
            }

            if (this.isSupportDisplayAlignment)
            {
                this.DisplayAlignment.Margin = new Thickness(123 * i, 37, 0, 0);
                i = i + 1;
            }

        }

        /// <summary>
        /// The queries run in a fixed order. Applying a non-OFF option forces the other three
        /// features to OFF through its Checked handler, so if the monitor reports several features
        /// active, the one applied last stays checked on screen. While mainWindow.IsLoadAndSet is
        /// true, those forced OFF checks are also written to the monitor.
        /// </summary>
        private void GetSetGamePlusSupportStatus()
        {
            this.GetSetCrosshairUIStatus();
            this.GetSetTimerUIStatus();
            this.GetSetFPSCounterUIStatus();
            this.GetSetDisplayAlignmentUIStatus();
        }

        /// <summary>
        /// Reads the current crosshair value and the supported maximum. The tab is hidden when the
        /// current value is 0xFE, or when the maximum is 0 or above 15. Example: maximum 12 with
        /// current value 3 shows the tab and checks RedDial.
        /// </summary>
        private void GetSetCrosshairUIStatus()
        {
            uint CrosshairLocal = 0x00; //crosshair
            uint maxCrosshairValue = 0x0;

            // Both locals start at 0 and come back through ref parameters. If the call leaves them
            // unchanged, a maximum of 0 marks the feature unsupported.
            this.vcpAPI.GetCrosshair(this.hMonitor, ref CrosshairLocal, ref maxCrosshairValue);

            if (CrosshairLocal == 0xFE || (maxCrosshairValue == 0) || (maxCrosshairValue > 15))
            {
                this.isSupportCrosshair = false;
                this.Crosshair.Visibility = Visibility.Hidden;
            }
            else
            {
                this.isSupportCrosshair = true;
                this.Crosshair.Visibility = Visibility.Visible;
                // The style is loaded before an option is checked, so the option about to be
                // checked is already enabled and visible for the current crosshair type.
                this.LoadCrosshairStyle(DisplayVariables.IsNewCrosshair);

                Action action1 = new Action(() =>
                {
                    // Values 1 to 6 map to the red and green old-style options, and 7 to 12 map to
                    // the blue and green new-style ones. Value 0, and any other value such as 13
                    // to 15, checks CrosshairOFF.
                    switch (CrosshairLocal)
                    {
                        case 0:
                            CrosshairOFF.IsChecked = true;
                            break;
                        case 1:
                            RedPoint.IsChecked = true;
                            break;
                        case 2:
                            GreenPoint0.IsChecked = true;
                            break;
                        case 3:
                            RedDial.IsChecked = true;
                            break;
                        case 4:
                            GreenDial.IsChecked = true;
                            break;
                        case 5:
                            RedCrosshair.IsChecked = true;
                            break;
                        case 6:
                            GreenCrosshair.IsChecked = true;
                            break;
                        case 7:
                            BluePoint.IsChecked = true;
                            break;
                        case 8:
                            GreenPoint.IsChecked = true;
                            break;
                        case 9:
                            BlueTargetDial.IsChecked = true;
                            break;
                        case 10:
                            GreenTargetDial.IsChecked = true;
                            break;
                        case 11:
                            BlueTargetCrosshair.IsChecked = true;
                            break;
                        case 12:
                            GreenTargetCrosshair.IsChecked = true;
                            break;
                        default:
                            CrosshairOFF.IsChecked = true;
                            break;
                    }
                });
                // Dispatcher.Invoke runs the selection synchronously on the page's UI thread, so
                // it completes before the timer query starts, even when LoadStatus is called from
                // another thread.
                this.Dispatcher.Invoke(action1);
            }
        }

        /// <summary>
        /// Follows the crosshair pattern with an upper bound of 5. The tab is hidden when the
        /// current value is 0xFE or the maximum is 0 or above 5. Values 1 to 5 select the 30, 40,
        /// 50, 60 and 90 minute options.
        /// </summary>
        private void GetSetTimerUIStatus()
        {
            uint timerLocal = 0x00; //timer
            uint maxTimerValue = 0x0;

            this.vcpAPI.GetGamePlusTimer(this.hMonitor, ref timerLocal, ref maxTimerValue);

            if (timerLocal == 0xFE || (maxTimerValue == 0) || (maxTimerValue > 5))
            {
                this.isSupportTimer = false;
                this.Timer.Visibility = Visibility.Hidden;
            }
            else
            {
                this.isSupportTimer = true;
                this.Timer.Visibility = Visibility.Visible;
                Action action1 = new Action(() =>
                {
                    switch (timerLocal)
                    {
                        // Value 0 checks TimerOFF and also clears all five minute options
                        // explicitly. The nonzero cases only set their own option to true.
                        case 0:
                            TimerOFF.IsChecked = true;
                            Min30.IsChecked = false;
                            Min40.IsChecked = false;
                            Min50.IsChecked = false;
                            Min60.IsChecked = false;
                            Min90.IsChecked = false;
                            break;
                        case 1:
                            Min30.IsChecked = true;
                            break;
                        case 2:
                            Min40.IsChecked = true;
                            break;
                        case 3:
                            Min50.IsChecked = true;
                            break;
                        case 4:
                            Min60.IsChecked = true;
                            break;
                        case 5:
                            Min90.IsChecked = true;
                            break;
                        // Out-of-range values such as 6 fall back to TimerOFF without the explicit
                        // clearing done for 0.
                        default:
                            TimerOFF.IsChecked = true;
                            break;
                    }
                });
                this.Dispatcher.Invoke(action1);
            }
        }

        /// <summary>
        /// The tab is hidden when the current value is 0xFE or the maximum is 0 or above 2. Value 1
        /// selects Numerical and 2 selects BarGraph.
        /// </summary>
        private void GetSetFPSCounterUIStatus()
        {
            uint fpsLocal = 0x00; //FPS counter
            uint maxFpsValue = 0x0;

            this.vcpAPI.GetFPSCounter(this.hMonitor, ref fpsLocal, ref maxFpsValue);

            if (fpsLocal == 0xFE || (maxFpsValue == 0) || (maxFpsValue > 2))
            {
                this.isSupportFPSCounter = false;
                this.FPSCounter.Visibility = Visibility.Hidden;
            }
            else
            {
                this.isSupportFPSCounter = true;
                this.FPSCounter.Visibility = Visibility.Visible;

                Action action1 = new Action(() =>
                {
                    switch (fpsLocal)
                    {
                        case 0:
                            FPSOFF.IsChecked = true;
                            Numerical.IsChecked = false;
                            BarGraph.IsChecked = false;
                            break;

                        case 1:
                            Numerical.IsChecked = true;
                            break;

                        case 2:
                            BarGraph.IsChecked = true;
                            break;

                        // Any other value leaves the FPS options exactly as they were, unlike the
                        // crosshair and timer switches, which fall back to OFF.
                        default: break;
                    }
                });
                this.Dispatcher.Invoke(action1);
            }
        }

        /// <summary>
        /// Alignment has no upper bound on the reported maximum. Only a current value of 0xFE or a
        /// maximum of 0 hides it. Value 1 checks AlignmentON, and every other value checks
        /// AlignmentOFF.
        /// </summary>
        private void GetSetDisplayAlignmentUIStatus()
        {
            uint displayAlignmentLocal = 0x00; //Display Alighnement
            uint maxDisplayAlignmentValue = 0x0;

            this.vcpAPI.GetDisplayAlignment(this.hMonitor, ref displayAlignmentLocal, ref maxDisplayAlignmentValue);

            if (displayAlignmentLocal == 0xFE || (maxDisplayAlignmentValue == 0))
            {
                this.isSupportDisplayAlignment = false;
                this.DisplayAlignment.Visibility = Visibility.Hidden;
            }
            else
            {
                this.isSupportDisplayAlignment = true;
                this.DisplayAlignment.Visibility = Visibility.Visible;

                Action action1 = new Action(() =>
                {
                    switch (displayAlignmentLocal)
                    {
                        case 0:
                            this.AlignmentOFF.IsChecked = true;
                            break;
                        case 1:
                            this.AlignmentON.IsChecked = true;
                            break;

                        default:
                            this.AlignmentOFF.IsChecked = true;
                            break;
                    }
                });
                this.Dispatcher.Invoke(action1);
            }
        }

        /// <summary>
        /// Shows and enables exactly one of the two six-option crosshair sets and hides and
        /// disables the other. The red and green old set (values 1 to 6) is used when isNewType is
        /// false, and the blue and green new set (values 7 to 12) when it is true. CrosshairOFF is
        /// enabled and shown in both cases, even after SetGamePlusStatusByPowerFlag has disabled
        /// it.
        /// </summary>
        private void LoadCrosshairStyle(bool isNewType)
        {
            Action action = new Action(() =>
            {
                this.CrosshairOFF.IsEnabled = true;
                this.CrosshairOFF.Visibility = Visibility.Visible;

                if (!isNewType)
                {
                    this.RedPoint.IsEnabled = true;
                    this.GreenPoint0.IsEnabled = true;
                    this.RedDial.IsEnabled = true;
                    this.GreenDial.IsEnabled = true;
                    this.RedCrosshair.IsEnabled = true;
                    this.GreenCrosshair.IsEnabled = true;

                    this.RedPoint.Visibility = Visibility.Visible;
                    this.GreenPoint0.Visibility = Visibility.Visible;
                    this.RedDial.Visibility = Visibility.Visible;
                    this.GreenDial.Visibility = Visibility.Visible;
                    this.RedCrosshair.Visibility = Visibility.Visible;
                    this.GreenCrosshair.Visibility = Visibility.Visible;

                    this.BluePoint.IsEnabled = false;
                    this.GreenPoint.IsEnabled = false;
                    this.BlueTargetDial.IsEnabled = false;
                    this.GreenTargetDial.IsEnabled = false;
                    this.BlueTargetCrosshair.IsEnabled = false;
                    this.GreenTargetCrosshair.IsEnabled = false;

                    this.BluePoint.Visibility = Visibility.Hidden;
                    this.GreenPoint.Visibility = Visibility.Hidden;
                    this.BlueTargetDial.Visibility = Visibility.Hidden;
                    this.GreenTargetDial.Visibility = Visibility.Hidden;
                    this.BlueTargetCrosshair.Visibility = Visibility.Hidden;
                    this.GreenTargetCrosshair.Visibility = Visibility.Hidden;
                }
                else
                {
                    if (isNewType == true)
                    {
                        this.RedPoint.IsEnabled = false;
                        this.GreenPoint0.IsEnabled = false;
                        this.RedDial.IsEnabled = false;
                        this.GreenDial.IsEnabled = false;
                        this.RedCrosshair.IsEnabled = false;
                        this.GreenCrosshair.IsEnabled = false;

                        this.RedPoint.Visibility = Visibility.Hidden;
                        this.GreenPoint0.Visibility = Visibility.Hidden;
                        this.RedDial.Visibility = Visibility.Hidden;
                        this.GreenDial.Visibility = Visibility.Hidden;
                        this.RedCrosshair.Visibility = Visibility.Hidden;
                        this.GreenCrosshair.Visibility = Visibility.Hidden;

                        this.BluePoint.IsEnabled = true;
                        this.GreenPoint.IsEnabled = true;
                        this.BlueTargetDial.IsEnabled = true;
                        this.GreenTargetDial.IsEnabled = true;
                        this.BlueTargetCrosshair.IsEnabled = true;
                        this.GreenTargetCrosshair.IsEnabled = true;

                        this.BluePoint.Visibility = Visibility.Visible;
                        this.GreenPoint.Visibility = Visibility.Visible;
                        this.BlueTargetDial.Visibility = Visibility.Visible;
                        this.GreenTargetDial.Visibility = Visibility.Visible;
                        this.BlueTargetCrosshair.Visibility = Visibility.Visible;
                        this.GreenTargetCrosshair.Visibility = Visibility.Visible;
                    }
                }
            });
            this.Dispatcher.Invoke(action);
        }

        /// <summary>
        /// Acts only when DeviceStatus.Series is ProArt; other series return before touching any
        /// control. powerFlag true forces all four features to OFF and then disables every option.
        /// false re-enables them.
        /// </summary>
        public void SetGamePlusStatusByPowerFlag(bool powerFlag)
        {
            if (DeviceStatus.Series != ProductLine.ProArt)
                return;
            Action action = new Action(() =>
            {
                if (powerFlag == true)
                {
                    // The OFF options are checked before they are disabled. Their Checked handlers
                    // still run, and while mainWindow.IsLoadAndSet is true they send the OFF
                    // values to the monitor.
                    this.CrosshairOFF.IsChecked = true;
                    this.TimerOFF.IsChecked = true;
                    this.FPSOFF.IsChecked = true;
                    this.AlignmentOFF.IsChecked = true;

                    this.CrosshairOFF.IsEnabled = false;

                    // Only the crosshair set selected by DisplayVariables.IsNewCrosshair is
                    // touched, which is the set LoadCrosshairStyle made visible. The hidden set
                    // stays disabled from LoadCrosshairStyle.
                    if (DisplayVariables.IsNewCrosshair)
                    {
                        this.BluePoint.IsEnabled = false;
                        this.GreenPoint.IsEnabled = false;
                        this.BlueTargetDial.IsEnabled = false;
                        this.GreenTargetDial.IsEnabled = false;
                        this.BlueTargetCrosshair.IsEnabled = false;
                        this.GreenTargetCrosshair.IsEnabled = false;
                    }
                    else
                    {
                        this.RedPoint.IsEnabled = false;
                        this.GreenPoint0.IsEnabled = false;
                        this.RedDial.IsEnabled = false;
                        this.GreenDial.IsEnabled = false;
                        this.RedCrosshair.IsEnabled = false;
                        this.GreenCrosshair.IsEnabled = false;
                    }

                    this.TimerOFF.IsEnabled = false;
                    this.Min30.IsEnabled = false;
                    this.Min40.IsEnabled = false;
                    this.Min50.IsEnabled = false;
                    this.Min60.IsEnabled = false;
                    this.Min90.IsEnabled = false;

                    this.FPSOFF.IsEnabled = false;
                    this.Numerical.IsEnabled = false;
                    this.BarGraph.IsEnabled = false;

                    this.AlignmentOFF.IsEnabled = false;
                    this.AlignmentON.IsEnabled = false;
                }
                else
                {
                    // Re-enabling mirrors the disable branch but changes no checked state, so
                    // every feature stays OFF until the user picks an option.
                    this.CrosshairOFF.IsEnabled = true;

                    if (DisplayVariables.IsNewCrosshair)
                    {
                        this.BluePoint.IsEnabled = true;
                        this.GreenPoint.IsEnabled = true;
                        this.BlueTargetDial.IsEnabled = true;
                        this.GreenTargetDial.IsEnabled = true;
                        this.BlueTargetCrosshair.IsEnabled = true;
                        this.GreenTargetCrosshair.IsEnabled = true;
                    }
                    else
                    {
                        this.RedPoint.IsEnabled = true;
                        this.GreenPoint0.IsEnabled = true;
                        this.RedDial.IsEnabled = true;
                        this.GreenDial.IsEnabled = true;
                        this.RedCrosshair.IsEnabled = true;
                        this.GreenCrosshair.IsEnabled = true;
                    }

                    this.TimerOFF.IsEnabled = true;
                    this.Min30.IsEnabled = true;
                    this.Min40.IsEnabled = true;
                    this.Min50.IsEnabled = true;
                    this.Min60.IsEnabled = true;
                    this.Min90.IsEnabled = true;

                    this.FPSOFF.IsEnabled = true;
                    this.Numerical.IsEnabled = true;
                    this.BarGraph.IsEnabled = true;

                    this.AlignmentOFF.IsEnabled = true;
                    this.AlignmentON.IsEnabled = true;
                }
            });
            this.Dispatcher.Invoke(action);
        }

        #region==== GamePlus UI Control =====
        /// <summary>
        /// Switches to the crosshair section: only its grid and label are shown. The other three
        /// grids are also disabled so their hidden options cannot take input. The arrow pad then
        /// follows the position-control support flag.
        /// </summary>
        private void Crosshair_Checked(object sender, RoutedEventArgs e)
        {
            this.CrosshairGrid.IsEnabled = true;
            this.TimerGrid.IsEnabled = false;
            this.FPSGrid.IsEnabled = false;
            this.DisplayGrid.IsEnabled = false;

            this.CrosshairGrid.Visibility = Visibility.Visible;
            this.TimerGrid.Visibility = Visibility.Hidden;
            this.FPSGrid.Visibility = Visibility.Hidden;
            this.DisplayGrid.Visibility = Visibility.Hidden;

            this.LabelCross.Visibility = Visibility.Visible;
            this.LabelTimer.Visibility = Visibility.Hidden;
            this.LabelFPS.Visibility = Visibility.Hidden;
            this.LabelDisplayAlignment.Visibility = Visibility.Hidden;

            this.SetArrowGridVisibility();
        }

        /// <summary>
        /// Switches to the timer section. Each of the four tab handlers sets every grid and label,
        /// so the result does not depend on which tab was active before.
        /// </summary>
        private void Timer_Checked(object sender, RoutedEventArgs e)
        {
            this.CrosshairGrid.IsEnabled = false;
            this.TimerGrid.IsEnabled = true;
            this.FPSGrid.IsEnabled = false;
            this.DisplayGrid.IsEnabled = false;

            this.CrosshairGrid.Visibility = Visibility.Hidden;
            this.TimerGrid.Visibility = Visibility.Visible;
            this.FPSGrid.Visibility = Visibility.Hidden;
            this.DisplayGrid.Visibility = Visibility.Hidden;

            this.LabelCross.Visibility = Visibility.Hidden;
            this.LabelTimer.Visibility = Visibility.Visible;
            this.LabelFPS.Visibility = Visibility.Hidden;
            this.LabelDisplayAlignment.Visibility = Visibility.Hidden;

            this.SetArrowGridVisibility();
        }

        /// <summary>
        /// Switches to the FPS section. As with the crosshair and timer tabs, the arrow pad
        /// visibility is left to SetArrowGridVisibility.
        /// </summary>
        private void FPSCounter_Checked(object sender, RoutedEventArgs e)
        {
            this.CrosshairGrid.IsEnabled = false;
            this.TimerGrid.IsEnabled = false;
            this.FPSGrid.IsEnabled = true;
            this.DisplayGrid.IsEnabled = false;

            this.CrosshairGrid.Visibility = Visibility.Hidden;
            this.TimerGrid.Visibility = Visibility.Hidden;
            this.FPSGrid.Visibility = Visibility.Visible;
            this.DisplayGrid.Visibility = Visibility.Hidden;

            this.LabelCross.Visibility = Visibility.Hidden;
            this.LabelTimer.Visibility = Visibility.Hidden;
            this.LabelFPS.Visibility = Visibility.Visible;
            this.LabelDisplayAlignment.Visibility = Visibility.Hidden;

            this.SetArrowGridVisibility();
        }

        /// <summary>
        /// Display alignment is the only section that always hides the arrow pad, whatever
        /// IsSupportGamePlusPosControl holds.
        /// </summary>
        private void DisplayAlignment_Checked(object sender, RoutedEventArgs e)
        {
            this.CrosshairGrid.IsEnabled = false;
            this.TimerGrid.IsEnabled = false;
            this.FPSGrid.IsEnabled = false;
            this.DisplayGrid.IsEnabled = true;

            this.CrosshairGrid.Visibility = Visibility.Hidden;
            this.TimerGrid.Visibility = Visibility.Hidden;
            this.FPSGrid.Visibility = Visibility.Hidden;
            this.DisplayGrid.Visibility = Visibility.Visible;

            this.LabelCross.Visibility = Visibility.Hidden;
            this.LabelTimer.Visibility = Visibility.Hidden;
            this.LabelFPS.Visibility = Visibility.Hidden;
            this.LabelDisplayAlignment.Visibility = Visibility.Visible;
            this.ArrowGrid.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Shows the position arrows only when DisplayVariables.IsSupportGamePlusPosControl is set.
        /// The flag is read on each tab switch, so a change to it takes effect the next time a
        /// non-alignment tab is checked.
        /// </summary>
        private void SetArrowGridVisibility()
        {
            if (DisplayVariables.IsSupportGamePlusPosControl)
            {
                this.ArrowGrid.Visibility = Visibility.Visible;
            }
            else
            {
                this.ArrowGrid.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Sends crosshair value 0 and counts the event, tagged NEW or OLD by the current crosshair
        /// type. Turning a feature off forces nothing on the others. Nothing is sent or counted
        /// while mainWindow.IsLoadAndSet is false.
        /// </summary>
        private void CrosshairOFF_Checked(object sender, RoutedEventArgs e)
        {
            if (this.mainWindow.IsLoadAndSet == true)
            {
                this.vcpAPI.SetCrosshair(this.hMonitor, 0x0);
                if (DisplayVariables.IsNewCrosshair)
                {
                    this.appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "GamePlus-Crosshair", "OFF NEW", "", 1);
                }
                else
                {
                    this.appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "GamePlus-Crosshair", "OFF OLD", "", 1);
                }
            }
        }

        /// <summary>
        /// All twelve crosshair options follow this pattern. First the timer, FPS and alignment OFF
        /// options are checked, which runs their OFF handlers for each one whose state changes.
        /// Then this option's value is sent (here 1) and the event is counted. The forcing happens
        /// even when IsLoadAndSet is false; only the monitor writes and counts are gated.
        /// </summary>
        private void RedPoint_Checked(object sender, RoutedEventArgs e)
        {
            this.TimerOFF.IsChecked = true;
            this.FPSOFF.IsChecked = true;
            this.AlignmentOFF.IsChecked = true;

            if (this.mainWindow.IsLoadAndSet == true)
            {
                this.vcpAPI.SetCrosshair(this.hMonitor, 0x1);
                this.appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "GamePlus-Crosshair", "Red Point OLD", "", 1);
            }
        }

        /// <summary>
        /// Old-style value 2, with the same forcing and gating as RedPoint_Checked.
        /// </summary>
        private void GreenPoint0_Checked(object sender, RoutedEventArgs e)
        {
            this.TimerOFF.IsChecked = true;
            this.FPSOFF.IsChecked = true;
            this.AlignmentOFF.IsChecked = true;

            if (this.mainWindow.IsLoadAndSet == true)
            {
                this.vcpAPI.SetCrosshair(this.hMonitor, 0x2);
                this.appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "GamePlus-Crosshair", "Green Point OLD", "", 1);
            }
        }

        private void RedDial_Checked(object sender, RoutedEventArgs e)
        {
            this.TimerOFF.IsChecked = true;
            this.FPSOFF.IsChecked = true;
            this.AlignmentOFF.IsChecked = true;

            if (this.mainWindow.IsLoadAndSet == true)
            {
                this.vcpAPI.SetCrosshair(this.hMonitor, 0x3);
                this.appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "GamePlus-Crosshair", "Red Dial OLD", "", 1);
            }
        }

        private void GreenDial_Checked(object sender, RoutedEventArgs e)
        {
            this.TimerOFF.IsChecked = true;
            this.FPSOFF.IsChecked = true;
            this.AlignmentOFF.IsChecked = true;

            if (this.mainWindow.IsLoadAndSet == true)
            {
                this.vcpAPI.SetCrosshair(this.hMonitor, 0x4);
                this.appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "GamePlus-Crosshair", "Green Dial OLD", "", 1);
            }
        }

        /// <summary>
        /// Old-style value 5. The count event label ends in OLD, like those of values 1 to 6.
        /// </summary>
        private void RedCrosshair_Checked(object sender, RoutedEventArgs e)
        {
            this.TimerOFF.IsChecked = true;
            this.FPSOFF.IsChecked = true;
            this.AlignmentOFF.IsChecked = true;

            if (this.mainWindow.IsLoadAndSet == true)
            {
                this.vcpAPI.SetCrosshair(this.hMonitor, 0x5);
                this.appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "GamePlus-Crosshair", "Red Crosshair OLD", "", 1);
            }
        }

        private void GreenCrosshair_Checked(object sender, RoutedEventArgs e)
        {
            this.TimerOFF.IsChecked = true;
            this.FPSOFF.IsChecked = true;
            this.AlignmentOFF.IsChecked = true;

            if (this.mainWindow.IsLoadAndSet == true)
            {
                this.vcpAPI.SetCrosshair(this.hMonitor, 0x6);
                this.appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "GamePlus-Crosshair", "Green Crosshair OLD", "", 1);
            }
        }

        /// <summary>
        /// First of the new-style options, value 7. Its count event label has no OLD suffix, unlike
        /// values 1 to 6.
        /// </summary>
        private void BluePoint_Checked(object sender, RoutedEventArgs e)
        {
            this.TimerOFF.IsChecked = true;
            this.FPSOFF.IsChecked = true;
            this.AlignmentOFF.IsChecked = true;

            if (this.mainWindow.IsLoadAndSet == true)
            {
                this.vcpAPI.SetCrosshair(this.hMonitor, 0x7);
                this.appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "GamePlus-Crosshair", "Blue Point", "", 1);
            }
        }

        private void GreenPoint_Checked(object sender, RoutedEventArgs e)
        {
            this.TimerOFF.IsChecked = true;
            this.FPSOFF.IsChecked = true;
            this.AlignmentOFF.IsChecked = true;

            if (this.mainWindow.IsLoadAndSet == true)
            {
                this.vcpAPI.SetCrosshair(this.hMonitor, 0x8);
                this.appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "GamePlus-Crosshair", "Green Point", "", 1);
            }
        }

        private void BlueTargetDial_Checked(object sender, RoutedEventArgs e)
        {
            this.TimerOFF.IsChecked = true;
            this.FPSOFF.IsChecked = true;
            this.AlignmentOFF.IsChecked = true;

            if (this.mainWindow.IsLoadAndSet == true)
            {
                this.vcpAPI.SetCrosshair(this.hMonitor, 0x9);
                this.appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "GamePlus-Crosshair", "Blue Target Dial", "", 1);
            }
        }

        private void GreenTargetDial_Checked(object sender, RoutedEventArgs e)
        {
            this.TimerOFF.IsChecked = true;
            this.FPSOFF.IsChecked = true;
            this.AlignmentOFF.IsChecked = true;

            if (this.mainWindow.IsLoadAndSet == true)
            {
                this.vcpAPI.SetCrosshair(this.hMonitor, 0xA);
                this.appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "GamePlus-Crosshair", "Green Target Dial", "", 1);
            }
        }

        private void BlueTargetCrosshair_Checked(object sender, RoutedEventArgs e)
        {
            this.TimerOFF.IsChecked = true;
            this.FPSOFF.IsChecked = true;
            this.AlignmentOFF.IsChecked = true;

            if (this.mainWindow.IsLoadAndSet == true)
            {
                this.vcpAPI.SetCrosshair(this.hMonitor, 0xB);
                this.appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "GamePlus-Crosshair", "Blue Target Crosshair", "", 1);
            }
        }

        /// <summary>
        /// Sends 12, the highest crosshair value that GetSetCrosshairUIStatus maps to an option.
        /// </summary>
        private void GreenTargetCrosshair_Checked(object sender, RoutedEventArgs e)
        {
            this.TimerOFF.IsChecked = true;
            this.FPSOFF.IsChecked = true;
            this.AlignmentOFF.IsChecked = true;

            if (this.mainWindow.IsLoadAndSet == true)
            {
                this.vcpAPI.SetCrosshair(this.hMonitor, 0xC);
                this.appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "GamePlus-Crosshair", "Green Target Crosshair", "", 1);
            }
        }

        /// <summary>
        /// Sends timer value 0 and counts it. Like the other OFF handlers, it forces no other
        /// feature.
        /// </summary>
        private void TimerOFF_Checked(object sender, RoutedEventArgs e)
        {
            if (this.mainWindow.IsLoadAndSet == true)
            {
                this.vcpAPI.SetGamePlusTimer(this.hMonitor, 0x0);
                this.appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "GamePlus-Timer", "OFF", "", 1);
            }
        }

        /// <summary>
        /// Timer options follow the crosshair pattern. Crosshair, FPS and alignment go OFF first,
        /// then values 1 to 5 are sent for 30, 40, 50, 60 and 90 minutes; this one sends 1.
        /// </summary>
        private void Min30_Checked(object sender, RoutedEventArgs e)
        {
            this.CrosshairOFF.IsChecked = true;
            this.FPSOFF.IsChecked = true;
            this.AlignmentOFF.IsChecked = true;

            if (this.mainWindow.IsLoadAndSet == true)
            {
                this.vcpAPI.SetGamePlusTimer(this.hMonitor, 0x1);
                this.appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "GamePlus-Timer", "30Min", "", 1);
            }
        }

        private void Min40_Checked(object sender, RoutedEventArgs e)
        {
            this.CrosshairOFF.IsChecked = true;
            this.FPSOFF.IsChecked = true;
            this.AlignmentOFF.IsChecked = true;

            if (this.mainWindow.IsLoadAndSet == true)
            {
                this.vcpAPI.SetGamePlusTimer(this.hMonitor, 0x2);
                this.appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "GamePlus-Timer", "40Min", "", 1);
            }
        }

        private void Min50_Checked(object sender, RoutedEventArgs e)
        {
            this.CrosshairOFF.IsChecked = true;
            this.FPSOFF.IsChecked = true;
            this.AlignmentOFF.IsChecked = true;

            if (this.mainWindow.IsLoadAndSet == true)
            {
                this.vcpAPI.SetGamePlusTimer(this.hMonitor, 0x3);
                this.appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "GamePlus-Timer", "50Min", "", 1);
            }
        }

        private void Min60_Checked(object sender, RoutedEventArgs e)
        {
            this.CrosshairOFF.IsChecked = true;
            this.FPSOFF.IsChecked = true;
            this.AlignmentOFF.IsChecked = true;

            if (this.mainWindow.IsLoadAndSet == true)
            {
                this.vcpAPI.SetGamePlusTimer(this.hMonitor, 0x4);
                this.appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "GamePlus-Timer", "60Min", "", 1);
            }
        }

        /// <summary>
        /// Sends 5, the highest timer value and also the largest maximum GetSetTimerUIStatus
        /// accepts.
        /// </summary>
        private void Min90_Checked(object sender, RoutedEventArgs e)
        {
            this.CrosshairOFF.IsChecked = true;
            this.FPSOFF.IsChecked = true;
            this.AlignmentOFF.IsChecked = true;

            if (this.mainWindow.IsLoadAndSet == true)
            {
                this.vcpAPI.SetGamePlusTimer(this.hMonitor, 0x5);
                this.appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "GamePlus-Timer", "90Min", "", 1);
            }
        }

        /// <summary>
        /// Sends FPS value 0 and counts it, without forcing the other features.
        /// </summary>
        private void FPSOFF_Checked(object sender, RoutedEventArgs e)
        {
            if (this.mainWindow.IsLoadAndSet == true)
            {
                this.vcpAPI.SetFPSCounter(this.hMonitor, 0x0);
                this.appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "GamePlus-FPS Counter", "OFF", "", 1);
            }
        }

        /// <summary>
        /// Sends FPS value 1 after forcing crosshair, timer and alignment OFF.
        /// </summary>
        private void Numerical_Checked(object sender, RoutedEventArgs e)
        {
            this.CrosshairOFF.IsChecked = true;
            this.TimerOFF.IsChecked = true;
            this.AlignmentOFF.IsChecked = true;

            if (this.mainWindow.IsLoadAndSet == true)
            {
                this.vcpAPI.SetFPSCounter(this.hMonitor, 0x1);
                this.appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "GamePlus-FPS Counter", "Numerical", "", 1);
            }
        }

        /// <summary>
        /// Sends FPS value 2, the largest value GetSetFPSCounterUIStatus maps to an option.
        /// </summary>
        private void BarGraph_Checked(object sender, RoutedEventArgs e)
        {
            this.CrosshairOFF.IsChecked = true;
            this.TimerOFF.IsChecked = true;
            this.AlignmentOFF.IsChecked = true;

            if (this.mainWindow.IsLoadAndSet == true)
            {
                this.vcpAPI.SetFPSCounter(this.hMonitor, 0x2);
                this.appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "GamePlus-FPS Counter", "BarGraph", "", 1);
            }
        }

        /// <summary>
        /// Sends alignment value 0 and counts it, without forcing the other features.
        /// </summary>
        private void AlignmentOFF_Checked(object sender, RoutedEventArgs e)
        {
            if (this.mainWindow.IsLoadAndSet == true)
            {
                this.vcpAPI.SetDisplayAlignment(this.hMonitor, 0x0);
                this.appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "GamePlus-Display Alignment", "OFF", "", 1);
            }
        }

        /// <summary>
        /// Sends alignment value 1 after forcing the other three features OFF, so turning alignment
        /// on also clears any crosshair, timer or FPS selection.
        /// </summary>
        private void AlignmentON_Checked(object sender, RoutedEventArgs e)
        {
            this.CrosshairOFF.IsChecked = true;
            this.TimerOFF.IsChecked = true;
            this.FPSOFF.IsChecked = true;

            if (this.mainWindow.IsLoadAndSet == true)
            {
                this.vcpAPI.SetDisplayAlignment(this.hMonitor, 0x1);
                this.appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "GamePlus-Display Alignment", "ON", "", 1);
            }
        }

        /// <summary>
        /// Each timer fires every 0.05 s, about 20 repeats per second while a button is held. The
        /// mouse handlers are added with handledEventsToo set to true, so they still run when the
        /// arrow control marks the left-button events handled itself.
        /// </summary>
        private void ArrowTimerRegister()
        {
            ArrowUpTimer.Interval = TimeSpan.FromSeconds(0.05);
            ArrowUpTimer.Tick += ArrowUpTimer_Tick;
            ArrowDownTimer.Interval = TimeSpan.FromSeconds(0.05);
            ArrowDownTimer.Tick += ArrowDownTimer_Tick;
            ArrowRightTimer.Interval = TimeSpan.FromSeconds(0.05);
            ArrowRightTimer.Tick += ArrowRightTimer_Tick;
            ArrowLeftTimer.Interval = TimeSpan.FromSeconds(0.05);
            ArrowLeftTimer.Tick += ArrowLeftTimer_Tick;
            this.ArrowUp.AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(ArrowUp_MouseDown), true);
            this.ArrowUp.AddHandler(MouseLeftButtonUpEvent, new MouseButtonEventHandler(Arrow_MouseUp), true);
            this.ArrowDown.AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(ArrowDown_MouseDown), true);
            this.ArrowDown.AddHandler(MouseLeftButtonUpEvent, new MouseButtonEventHandler(Arrow_MouseUp), true);
            this.ArrowRight.AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(ArrowRight_MouseDown), true);
            this.ArrowRight.AddHandler(MouseLeftButtonUpEvent, new MouseButtonEventHandler(Arrow_MouseUp), true);
            this.ArrowLeft.AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(ArrowLeft_MouseDown), true);
            this.ArrowLeft.AddHandler(MouseLeftButtonUpEvent, new MouseButtonEventHandler(Arrow_MouseUp), true);
        }

        /// <summary>
        /// A press sends one up step (value 1) at once and starts the repeat timer, so a click
        /// released within 50 ms moves exactly one step. While any arrow is already held, the guard
        /// skips both the step and the timer start.
        /// </summary>
        private void ArrowUp_MouseDown(object sender, MouseEventArgs e)
        {
            if (isMouseDown == false)
            {
                this.vcpAPI.SetGamePlusPosition(this.hMonitor, 0x1);
                ArrowUpTimer.Start();
            }
            isMouseDown = true;
        }

        /// <summary>
        /// Repeats value 1 on each tick until Arrow_MouseUp stops the timer. Unlike the option
        /// handlers, position sends are not gated by IsLoadAndSet.
        /// </summary>
        private void ArrowUpTimer_Tick(object sender, EventArgs e)
        {
            this.vcpAPI.SetGamePlusPosition(this.hMonitor, 0x1);
        }

        /// <summary>
        /// Down counterpart of ArrowUp_MouseDown, using value 2 for both the immediate step and the
        /// repeats.
        /// </summary>
        private void ArrowDown_MouseDown(object sender, MouseEventArgs e)
        {
            if (isMouseDown == false)
            {
                this.vcpAPI.SetGamePlusPosition(this.hMonitor, 0x2);
                ArrowDownTimer.Start();
            }
            isMouseDown = true;
        }

        /// <summary>
        /// Repeats value 2 on each tick until release.
        /// </summary>
        private void ArrowDownTimer_Tick(object sender, EventArgs e)
        {
            this.vcpAPI.SetGamePlusPosition(this.hMonitor, 0x2);
        }

        /// <summary>
        /// Right counterpart, using value 3.
        /// </summary>
        private void ArrowRight_MouseDown(object sender, MouseEventArgs e)
        {
            if (isMouseDown == false)
            {
                this.vcpAPI.SetGamePlusPosition(this.hMonitor, 0x3);
                ArrowRightTimer.Start();
            }
            isMouseDown = true;
        }

        /// <summary>
        /// Repeats value 3 on each tick until release.
        /// </summary>
        private void ArrowRightTimer_Tick(object sender, EventArgs e)
        {
            this.vcpAPI.SetGamePlusPosition(this.hMonitor, 0x3);
        }

        /// <summary>
        /// Left counterpart, using value 4.
        /// </summary>
        private void ArrowLeft_MouseDown(object sender, MouseEventArgs e)
        {
            if (isMouseDown == false)
            {
                this.vcpAPI.SetGamePlusPosition(this.hMonitor, 0x4);
                ArrowLeftTimer.Start();
            }
            isMouseDown = true;
        }

        /// <summary>
        /// Repeats value 4 on each tick until release.
        /// </summary>
        private void ArrowLeftTimer_Tick(object sender, EventArgs e)
        {
            this.vcpAPI.SetGamePlusPosition(this.hMonitor, 0x4);
        }

        /// <summary>
        /// Clears the shared flag and stops all four timers, not only the sender's, so a release
        /// over any arrow ends whichever repeat is running and lets the next press send a step
        /// again.
        /// </summary>
        private void Arrow_MouseUp(object sender, MouseEventArgs e)
        {
            isMouseDown = false;
            ArrowUpTimer.Stop();
            ArrowDownTimer.Stop();
            ArrowRightTimer.Stop();
            ArrowLeftTimer.Stop();
        }

        #endregion
    }
}
