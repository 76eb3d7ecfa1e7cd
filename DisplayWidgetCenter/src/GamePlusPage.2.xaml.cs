/*
 * Drives a settings page for four monitor overlay features (crosshair, timer, FPS counter and
 * display alignment) by reading and writing their values through VCPAPI for the monitor handle in
 * hMonitor. PagePreNavigate stores the handle and calls LoadStatus. LoadStatus first probes
 * support, where a reading of 0xFE hides a tab, and then loads each supported feature's current
 * value into its option controls on the UI thread. Choosing a non-OFF option in one feature checks
 * the OFF option of the other three, so only one feature is active at a time. Device writes happen
 * only while mainWindow.IsLoadAndSet is true, and held arrow buttons repeat position steps through
 * timers.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Documents;
using System.Windows.Threading;
using System.Windows.Markup;

namespace DisplayWidgetCenter
{
    public partial class GamePlusPage : BasePage
    {
        /// <summary>
        /// Every device read and write on this page goes through this one instance and always
        /// passes hMonitor as the target.
        /// </summary>
        private VCPAPI vcpAPI = new VCPAPI();
        /// <summary>
        /// Records usage counts: one event per tab switch and one per option choice, each sent with
        /// a count of 1.
        /// </summary>
        private AppEvent appEvent = new AppEvent();
        /// <summary>
        /// Owning window. IsFirstInit suppresses the tab-click events, and IsLoadAndSet gates every
        /// device write in the option handlers, so loading values into the controls does not echo
        /// them back to the monitor.
        /// </summary>
        private MainWindow mainWindow;
        /// <summary>
        /// Handle of the monitor being configured. It must be set through SetPresentMonitor before
        /// LoadStatus or any option handler runs, because every VCPAPI call uses it.
        /// </summary>
        private IntPtr hMonitor;
        /// <summary>
        /// Support flags written by LoadGamePlusSupportStatus on each navigation. LoadStatus reads
        /// them to skip unsupported features, and ResetGamePlusMargin reads them to pack the
        /// visible tabs.
        /// </summary>
        private bool isSupportCrosshair;
        private bool isSupportTimer;
        private bool isSupportFPSCounter;
        private bool isSupportDisplayAlignment;
        /// <summary>
        /// True from the first arrow MouseDown until Arrow_MouseUp. While it is set, another
        /// MouseDown neither sends an extra immediate step nor restarts a timer.
        /// </summary>
        private bool isMouseDown = false;
        /// <summary>
        /// One repeating timer per arrow direction; each Tick sends one more position step for that
        /// direction while its button is held.
        /// </summary>
        private DispatcherTimer ArrowUpTimer = new DispatcherTimer();
        private DispatcherTimer ArrowDownTimer = new DispatcherTimer();
        private DispatcherTimer ArrowRightTimer = new DispatcherTimer();
        private DispatcherTimer ArrowLeftTimer = new DispatcherTimer();

        /// <summary>
        /// InitialMode runs after InitializeComponent because ArrowTimerRegister attaches handlers
        /// to the arrow elements declared in XAML, and those fields are only set once
        /// InitializeComponent has run.
        /// </summary>
        public GamePlusPage(MainWindow mainWin)
        {
            this.mainWindow = mainWin;
            InitializeComponent();
            this.InitialMode();
        }

        /// <summary>
        /// Call this only once per instance. Each call adds another Tick handler to every arrow
        /// timer, so a second call would make each tick send its position step twice.
        /// </summary>
        public void InitialMode()
        {
            this.ArrowTimerRegister();
        }

        public void SetPresentMonitor(IntPtr monitor)
        {
            this.hMonitor = monitor;
        }

        /// <summary>
        /// Entry point when the page is shown for a monitor. The handle is stored before LoadStatus
        /// because the support probe and every value load query hMonitor.
        /// </summary>
        public void PagePreNavigate(IntPtr displayPtr)
        {
            this.GamePlusGrid.Visibility = Visibility.Visible;
            this.SetPresentMonitor(displayPtr);
            this.LoadStatus();
        }

        /// <summary>
        /// Only a true argument has an effect: it checks the Crosshair tab. A false argument leaves
        /// whichever tab is currently selected unchanged.
        /// </summary>
        public void SetSupportStatus(bool isSupport)
        {
            if (isSupport)
            {
                this.Crosshair.IsChecked = true;
            }
        }

        /// <summary>
        /// The language resources are loaded before the font sizes are adjusted, so the sizes apply
        /// to the strings for the current language code.
        /// </summary>
        public void SetLanguageAndStringUI()
        {
            this.SetLanguageDictionary();
            this.SetStringUI();
        }

        /// <summary>
        /// Chooses font sizes from DeviceStatus.DeviceLanguageCode. Code 36 gives the crosshair
        /// options 15 and the FPS options 16, code 9 gives 13 and 15, and any other code gives 16
        /// to both. The timer and alignment option sizes are never changed here.
        /// </summary>
        private void SetStringUI()
        {
            if (DeviceStatus.DeviceLanguageCode == 36u)
            {
                CrosshairOFF.FontSize = 15;
                RedPoint.FontSize = 15;
                GreenPoint0.FontSize = 15;
                RedDial.FontSize = 15;
                GreenDial.FontSize = 15;
                RedCrosshair.FontSize = 15;
                GreenCrosshair.FontSize = 15;
                BluePoint.FontSize = 15;
                GreenPoint.FontSize = 15;
                BlueTargetDial.FontSize = 15;
                GreenTargetDial.FontSize = 15;
                BlueTargetCrosshair.FontSize = 15;
                GreenTargetCrosshair.FontSize = 15;
                FPSOFF.FontSize = 16;
                Numerical.FontSize = 16;
                BarGraph.FontSize = 16;
            }
            else if (DeviceStatus.DeviceLanguageCode == 9u)
            {
                CrosshairOFF.FontSize = 13;
                RedPoint.FontSize = 13;
                GreenPoint0.FontSize = 13;
                RedDial.FontSize = 13;
                GreenDial.FontSize = 13;
                RedCrosshair.FontSize = 13;
                GreenCrosshair.FontSize = 13;
                BluePoint.FontSize = 13;
                GreenPoint.FontSize = 13;
                BlueTargetDial.FontSize = 13;
                GreenTargetDial.FontSize = 13;
                BlueTargetCrosshair.FontSize = 13;
                GreenTargetCrosshair.FontSize = 13;
                FPSOFF.FontSize = 15;
                Numerical.FontSize = 15;
                BarGraph.FontSize = 15;
            }
            else
            {
                CrosshairOFF.FontSize = 16;
                RedPoint.FontSize = 16;
                GreenPoint0.FontSize = 16;
                RedDial.FontSize = 16;
                GreenDial.FontSize = 16;
                RedCrosshair.FontSize = 16;
                GreenCrosshair.FontSize = 16;
                BluePoint.FontSize = 16;
                GreenPoint.FontSize = 16;
                BlueTargetDial.FontSize = 16;
                GreenTargetDial.FontSize = 16;
                BlueTargetCrosshair.FontSize = 16;
                GreenTargetCrosshair.FontSize = 16;
                FPSOFF.FontSize = 16;
                Numerical.FontSize = 16;
                BarGraph.FontSize = 16;
            }
        }

        /// <summary>
        /// Restyles the page for DeviceStatus.DeviceTheme. OLED gets an image card background,
        /// square corners, visible GVGrid1/GVGrid2 and 48-pixel arrows. Standard and ProArt share
        /// transparent backgrounds, 5-pixel rounded corners, hidden GVGrid1/GVGrid2 and 72-pixel
        /// arrows, and differ only in label font and border colours. Any other theme value leaves
        /// every style unchanged.
        /// </summary>
        public void SetThemeStyle()
        {
            if (DeviceStatus.DeviceTheme == ThemeStyle.OLED)
            {
                GamePlusLabel.FontFamily = new FontFamily("SegoeUI");
                GamePlusLabel.FontWeight = FontWeights.Bold;
                var brush = new ImageBrush();
                // The card background is loaded from a relative application resource and painted
                // as an image brush over the items grid, in place of the transparent fill the
                // other themes use.
                brush.ImageSource = BitmapFrame.Create(System.Windows.Application.GetResourceStream(new Uri("UIContent/ROG/Card Background@3x.png", UriKind.Relative)).Stream);
                GamePlusItmes_Border.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#212121"));
                GamePlusItmesGrid.Background = brush;
                this.GamePlusItmes_Border.CornerRadius = new CornerRadius(0);
                this.GVGrid1.Visibility = Visibility.Visible;
                this.GVGrid2.Visibility = Visibility.Visible;
                this.CrosshairTitleBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#212121"));
                this.CrosshairTitleBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#212121"));
                this.LabelArrow.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                // The four arrow borders form a plus shape around one centre. With 48-pixel
                // buttons, Up and Down share x 129.5 and sit at y 115.5 and 235.5, while Left and
                // Right share y 175.5 and sit at x 69.5 and 189.5, each 60 pixels from the centre
                // row or column.
                this.ArrowUpBorder.Margin = new Thickness(129.5, 115.5, 0, 0);
                this.ArrowDownBorder.Margin = new Thickness(129.5, 235.5, 0, 0);
                this.ArrowRightBorder.Margin = new Thickness(189.5, 175.5, 0, 0);
                this.ArrowLeftBorder.Margin = new Thickness(69.5, 175.5, 0, 0);
                // The border and the arrow inside it get the same size, so the clickable arrow
                // fills its border exactly.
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
            else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
            {
                GamePlusLabel.FontFamily = new FontFamily("SegoeUI");
                GamePlusLabel.FontWeight = FontWeights.Bold;
                GamePlusItmes_Border.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#dcdcdc"));
                this.GamePlusItmes_Border.CornerRadius = new CornerRadius(5, 5, 5, 5);
                this.GamePlusItmesGrid.Background = new SolidColorBrush(Colors.Transparent);
                this.GVGrid1.Visibility = Visibility.Hidden;
                this.GVGrid2.Visibility = Visibility.Hidden;
                this.CrosshairTitleBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#dcdcdc"));
                this.CrosshairTitleBorder.Background = new SolidColorBrush(Colors.Transparent);
                this.LabelArrow.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                // With 72-pixel buttons the offsets equal the button size, so the arrows touch
                // edge to edge. Left 43 and Right 187 are 115 ± 72, and Up 110 and Down 254 are
                // 182 ± 72.
                this.ArrowUpBorder.Margin = new Thickness(115, 110, 0, 0);
                this.ArrowDownBorder.Margin = new Thickness(115, 254, 0, 0);
                this.ArrowRightBorder.Margin = new Thickness(187, 182, 0, 0);
                this.ArrowLeftBorder.Margin = new Thickness(43, 182, 0, 0);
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
            else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
            {
                // ProArt reuses the Standard arrow geometry and differs in its label font and
                // weight and in its darker border and title background colours.
                GamePlusLabel.FontFamily = new FontFamily("CenturyGothicPro");
                GamePlusLabel.FontWeight = FontWeights.Normal;
                GamePlusItmes_Border.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#343842"));
                this.GamePlusItmes_Border.CornerRadius = new CornerRadius(5, 5, 5, 5);
                this.GamePlusItmesGrid.Background = new SolidColorBrush(Colors.Transparent);
                this.GVGrid1.Visibility = Visibility.Hidden;
                this.GVGrid2.Visibility = Visibility.Hidden;
                this.CrosshairTitleBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#343842"));
                this.CrosshairTitleBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#17191e"));
                this.LabelArrow.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                // Same positions and sizes as Standard; keep the two blocks in step if the arrow
                // layout changes.
                this.ArrowUpBorder.Margin = new Thickness(115, 110, 0, 0);
                this.ArrowDownBorder.Margin = new Thickness(115, 254, 0, 0);
                this.ArrowRightBorder.Margin = new Thickness(187, 182, 0, 0);
                this.ArrowLeftBorder.Margin = new Thickness(43, 182, 0, 0);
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
        /// The support probe runs first because it sets the flags tested below. For the crosshair,
        /// the old or new option set is shown before the current value is checked, so the checked
        /// option is one of the enabled, visible ones.
        /// </summary>
        public void LoadStatus()
        {
            this.LoadGamePlusSupportStatus();
            if (isSupportCrosshair)
            {
                this.LoadCrosshareStyle(DisplayVariables.IsNewCrosshair);
                this.LoadGamePlusCrosshair();
            }
            if (isSupportTimer)
            {
                this.LoadGamePlusTimer();
            }
            if (isSupportFPSCounter)
            {
                this.LoadGamePlusCounter();
            }
            if (isSupportDisplayAlignment)
            {
                this.LoadGamePlusDisplayAlign();
            }
            // On the Portable series the FPS tab is hidden even if supported. DisplayAlignment is
            // then pinned at 246, the third 123-pixel column, whichever other tabs are present;
            // other series pack the tabs through ResetGamePlusMargin.
            if (DeviceStatus.Series == ProductLine.Portable)
            {
                this.FPSCounter.Visibility = Visibility.Hidden;
                this.DisplayAlignment.Margin = new Thickness(246, 37, 0, 0);
            }
            else
            {
                this.ResetGamePlusMargin();
            }
        }

        /// <summary>
        /// Packs the supported tabs left to right in 123-pixel columns at top 37, skipping
        /// unsupported ones. Example: with the crosshair unsupported and the others supported,
        /// Timer lands at 0, FPSCounter at 123 and DisplayAlignment at 246. Unsupported tabs keep
        /// their previous margin but stay hidden.
        /// </summary>
        private void ResetGamePlusMargin()
        {
            int columnNumber = 0;
            if (isSupportCrosshair)
            {
                this.Crosshair.Margin = new Thickness(123 * columnNumber, 37, 0, 0);
                columnNumber++;
            }
            if (isSupportTimer)
            {
                this.Timer.Margin = new Thickness(123 * columnNumber, 37, 0, 0);
                columnNumber++;
            }
            if (isSupportFPSCounter)
            {
                this.FPSCounter.Margin = new Thickness(123 * columnNumber, 37, 0, 0);
                columnNumber++;
            }
            if (isSupportDisplayAlignment)
            {
                this.DisplayAlignment.Margin = new Thickness(123 * columnNumber, 37, 0, 0);
                columnNumber++;
            }
        }

        /// <summary>
        /// All four features are reset to supported and visible before probing. This runs on every
        /// navigation, possibly for a different monitor, so a tab hidden for one monitor reappears
        /// for another that supports it.
        /// </summary>
        private void LoadGamePlusSupportStatus()
        {
            UInt32 value = 0;
            UInt32 maxValue = 0;
            this.isSupportCrosshair = true;
            this.isSupportTimer = true;
            this.isSupportFPSCounter = true;
            this.isSupportDisplayAlignment = true;
            this.Crosshair.Visibility = Visibility.Visible;
            this.Timer.Visibility = Visibility.Visible;
            this.FPSCounter.Visibility = Visibility.Visible;
            this.DisplayAlignment.Visibility = Visibility.Visible;
            // A current value of 0xFE from any of the four queries marks that feature unsupported.
            // maxValue is filled in but not read here.
            vcpAPI.GetCrosshair(hMonitor, ref value, ref maxValue);
            if (value == 0xFE)
            {
                this.isSupportCrosshair = false;
                this.Crosshair.Visibility = Visibility.Hidden;
            }
            vcpAPI.GetTimer(hMonitor, ref value, ref maxValue);
            if (value == 0xFE)
            {
                this.isSupportTimer = false;
                this.Timer.Visibility = Visibility.Hidden;
            }
            vcpAPI.GetFPSCounter(hMonitor, ref value, ref maxValue);
            if (value == 0xFE)
            {
                this.isSupportFPSCounter = false;
                this.FPSCounter.Visibility = Visibility.Hidden;
            }
            vcpAPI.GetDisplayAlignment(hMonitor, ref value, ref maxValue);
            if (value == 0xFE)
            {
                this.isSupportDisplayAlignment = false;
                this.DisplayAlignment.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Maps the device value to a single option. 0 is OFF, 1 to 6 select the older set, 7 to 12
        /// select the newer set, and any other value falls back to OFF. Example: a reading of 0x09
        /// checks BlueTargetDial.
        /// </summary>
        private void LoadGamePlusCrosshair()
        {
            UInt32 currentLocal = 0;
            UInt32 maxValue = 0;
            vcpAPI.GetCrosshair(hMonitor, ref currentLocal, ref maxValue);
            Action action = () =>
            {
                switch (currentLocal)
                {
                    case 0x00:
                        this.CrosshairOFF.IsChecked = true;
                        break;
                    // Old version crosshair
                    case 0x01:
                        this.RedPoint.IsChecked = true;
                        break;
                    case 0x02:
                        this.GreenPoint0.IsChecked = true;
                        break;
                    case 0x03:
                        this.RedDial.IsChecked = true;
                        break;
                    case 0x04:
                        this.GreenDial.IsChecked = true;
                        break;
                    case 0x05:
                        this.RedCrosshair.IsChecked = true;
                        break;
                    case 0x06:
                        this.GreenCrosshair.IsChecked = true;
                        break;
                    // New version crosshair
                    case 0x07:
                        this.BluePoint.IsChecked = true;
                        break;
                    case 0x08:
                        this.GreenPoint.IsChecked = true;
                        break;
                    case 0x09:
                        this.BlueTargetDial.IsChecked = true;
                        break;
                    case 0x0A:
                        this.GreenTargetDial.IsChecked = true;
                        break;
                    case 0x0B:
                        this.BlueTargetCrosshair.IsChecked = true;
                        break;
                    case 0x0C:
                        this.GreenTargetCrosshair.IsChecked = true;
                        break;
                    default:
                        this.CrosshairOFF.IsChecked = true;
                        break;
                }
            };
            // Dispatcher.Invoke runs the lambda synchronously on the UI thread, so this can be
            // called from another thread, while the device query above runs on the caller's
            // thread. Setting IsChecked to true raises the control's Checked event when the value
            // changes; the handlers below skip device writes unless IsLoadAndSet is true.
            this.Dispatcher.Invoke(action);
        }

        /// <summary>
        /// 0 checks TimerOFF and explicitly unchecks all five durations, and 1 to 5 check the 30,
        /// 40, 50, 60 and 90 minute options. Any other value also checks TimerOFF but leaves the
        /// duration checks as they were.
        /// </summary>
        private void LoadGamePlusTimer()
        {
            UInt32 currentLocal = 0;
            UInt32 maxValue = 0;
            vcpAPI.GetTimer(hMonitor, ref currentLocal, ref maxValue);
            Action action = () =>
            {
                switch (currentLocal)
                {
                    case 0x00:
                        this.TimerOFF.IsChecked = true;
                        Min30.IsChecked = false;
                        Min40.IsChecked = false;
                        Min50.IsChecked = false;
                        Min60.IsChecked = false;
                        Min90.IsChecked = false;
                        break;
                    case 0x01:
                        this.Min30.IsChecked = true;
                        break;
                    case 0x02:
                        this.Min40.IsChecked = true;
                        break;
                    case 0x03:
                        this.Min50.IsChecked = true;
                        break;
                    case 0x04:
                        this.Min60.IsChecked = true;
                        break;
                    case 0x05:
                        this.Min90.IsChecked = true;
                        break;
                    default:
                        this.TimerOFF.IsChecked = true;
                        break;
                }
            };
            this.Dispatcher.Invoke(action);
        }

        /// <summary>
        /// 0 checks FPSOFF and clears both display styles, 1 checks Numerical and 2 checks
        /// BarGraph. With no default case, any other reading leaves the current checks unchanged.
        /// </summary>
        private void LoadGamePlusCounter()
        {
            UInt32 currentLocal = 0;
            UInt32 maxValue = 0;
            vcpAPI.GetFPSCounter(hMonitor, ref currentLocal, ref maxValue);
            Action action = () =>
            {
                switch (currentLocal)
                {
                    case 0x00:
                        this.FPSOFF.IsChecked = true;
                        Numerical.IsChecked = false;
                        BarGraph.IsChecked = false;
                        break;
                    case 0x01:
                        this.Numerical.IsChecked = true;
                        break;
                    case 0x02:
                        this.BarGraph.IsChecked = true;
                        break;
                }
            };
            this.Dispatcher.Invoke(action);
        }

        /// <summary>
        /// 1 checks AlignmentON; 0 and every other value check AlignmentOFF.
        /// </summary>
        private void LoadGamePlusDisplayAlign()
        {
            UInt32 currentLocal = 0;
            UInt32 maxValue = 0;
            vcpAPI.GetDisplayAlignment(hMonitor, ref currentLocal, ref maxValue);
            Action action = () =>
            {
                switch (currentLocal)
                {
                    case 0x00:
                        this.AlignmentOFF.IsChecked = true;
                        break;
                    case 0x01:
                        this.AlignmentON.IsChecked = true;
                        break;
                    default:
                        this.AlignmentOFF.IsChecked = true;
                        break;
                }
            };
            this.Dispatcher.Invoke(action);
        }

        /// <summary>
        /// Enables and shows exactly one of the two six-option crosshair sets, selected by
        /// DisplayVariables.IsNewCrosshair, and hides and disables the other; CrosshairOFF is
        /// always enabled and visible. Because it sets IsEnabled to true, running it after
        /// SetGamePlusStatusByPowerFlag(true) re-enables the active set.
        /// </summary>
        private void LoadCrosshareStyle(bool isNewType)
        {
            Action action = () =>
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
                else if (isNewType)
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
            };
            this.Dispatcher.Invoke(action);
        }

        /// <summary>
        /// When powerFlag is true, every option is turned off and then disabled, OFF options
        /// included, which locks the page. When false, every option is re-enabled without changing
        /// any checks. Only the crosshair set matching IsNewCrosshair is toggled, so the hidden set
        /// stays disabled as LoadCrosshareStyle left it.
        /// </summary>
        public void SetGamePlusStatusByPowerFlag(bool powerFlag)
        {
            Action action = () =>
            {
                if (powerFlag)
                {
                    // The OFF options are checked before they are disabled. Their Checked handlers
                    // run for any option not already checked and send OFF to the monitor if
                    // IsLoadAndSet is true.
                    this.CrosshairOFF.IsChecked = true;
                    this.TimerOFF.IsChecked = true;
                    this.FPSOFF.IsChecked = true;
                    this.AlignmentOFF.IsChecked = true;
                    this.CrosshairOFF.IsEnabled = false;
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
            };
            this.Dispatcher.Invoke(action);
        }

        /// <summary>
        /// Tab handler pattern shared by the four tabs: enable and show only this tab's option grid
        /// and label, and hide the other three. The usage event is skipped while
        /// mainWindow.IsFirstInit is true, so tab selection during initial setup is not counted.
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
            // The arrow grid for moving the overlay appears only if position control is supported;
            // see SetArrowGridVisibility.
            this.SetArrowGridVisibility();
            if (!this.mainWindow.IsFirstInit)
            {
                this.appEvent.SendCountEvent(DateType.Month, "click", "GamePlus", "Crosshair", "", "", 1);
            }
        }

        /// <summary>
        /// Same pattern as the crosshair tab, with the timer grid and label active and the arrow
        /// grid following the position-control flag.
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
            if (!this.mainWindow.IsFirstInit)
            {
                this.appEvent.SendCountEvent(DateType.Month, "click", "GamePlus", "Timer", "", "", 1);
            }
        }

        /// <summary>
        /// Same pattern as the crosshair tab, with the FPS grid and label active and the arrow grid
        /// following the position-control flag.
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
            if (!this.mainWindow.IsFirstInit)
            {
                this.appEvent.SendCountEvent(DateType.Month, "click", "GamePlus", "FPSCounter", "", "", 1);
            }
        }

        /// <summary>
        /// Unlike the other three tabs, this one always hides the arrow grid instead of consulting
        /// SetArrowGridVisibility.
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
            if (!this.mainWindow.IsFirstInit)
            {
                this.appEvent.SendCountEvent(DateType.Month, "click", "GamePlus", "DisplayAlignment", "", "", 1);
            }
        }

        /// <summary>
        /// Shared by the crosshair, timer and FPS tabs; the grid is visible only when
        /// DisplayVariables.IsSupportGamePlusPosControl is true.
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
        /// Turning the crosshair off writes code 0 and, unlike the crosshair option handlers,
        /// leaves the timer, FPS and alignment selections untouched.
        /// </summary>
        private void CrosshairOFF_Checked(object sender, RoutedEventArgs e)
        {
            if (this.mainWindow.IsLoadAndSet)
            {
                vcpAPI.SetCrosshair(hMonitor, 0x00);
                this.appEvent.SendCountEvent(DateType.Month, "click", "CrosshairMode", "OFF", "0", "0", 1);
            }
        }

        /// <summary>
        /// Crosshair option pattern: check the OFF options of timer, FPS and alignment first, then
        /// write this option's code when IsLoadAndSet is true. Those OFF checks run their own
        /// handlers, so the monitor gets OFF for the other features before the crosshair code. Code
        /// 1 is the value LoadGamePlusCrosshair maps back to RedPoint.
        /// </summary>
        private void RedPoint_Checked(object sender, RoutedEventArgs e)
        {
            this.TimerOFF.IsChecked = true;
            this.FPSOFF.IsChecked = true;
            this.AlignmentOFF.IsChecked = true;
            if (this.mainWindow.IsLoadAndSet)
            {
                vcpAPI.SetCrosshair(hMonitor, 0x01);
                this.appEvent.SendCountEvent(DateType.Month, "click", "CrosshairMode", "RedPoint_Old", "0", "0", 1);
            }
        }

        /// <summary>
        /// Code 2, older set; the OFF checks above run before the crosshair write, as in
        /// RedPoint_Checked.
        /// </summary>
        private void GreenPoint0_Checked(object sender, RoutedEventArgs e)
        {
            this.TimerOFF.IsChecked = true;
            this.FPSOFF.IsChecked = true;
            this.AlignmentOFF.IsChecked = true;
            if (this.mainWindow.IsLoadAndSet)
            {
                vcpAPI.SetCrosshair(hMonitor, 0x02);
                this.appEvent.SendCountEvent(DateType.Month, "click", "CrosshairMode", "GreenPoint_Old", "0", "0", 1);
            }
        }

        /// <summary>
        /// Code 3, older set.
        /// </summary>
        private void RedDial_Checked(object sender, RoutedEventArgs e)
        {
            this.TimerOFF.IsChecked = true;
            this.FPSOFF.IsChecked = true;
            this.AlignmentOFF.IsChecked = true;
            if (this.mainWindow.IsLoadAndSet)
            {
                vcpAPI.SetCrosshair(hMonitor, 0x03);
                this.appEvent.SendCountEvent(DateType.Month, "click", "CrosshairMode", "RedDial_Old", "0", "0", 1);
            }
        }

        /// <summary>
        /// Code 4, older set.
        /// </summary>
        private void GreenDial_Checked(object sender, RoutedEventArgs e)
        {
            this.TimerOFF.IsChecked = true;
            this.FPSOFF.IsChecked = true;
            this.AlignmentOFF.IsChecked = true;
            if (this.mainWindow.IsLoadAndSet)
            {
                vcpAPI.SetCrosshair(hMonitor, 0x04);
                this.appEvent.SendCountEvent(DateType.Month, "click", "CrosshairMode", "GreenDial_Old", "0", "0", 1);
            }
        }

        /// <summary>
        /// Code 5, older set.
        /// </summary>
        private void RedCrosshair_Checked(object sender, RoutedEventArgs e)
        {
            this.TimerOFF.IsChecked = true;
            this.FPSOFF.IsChecked = true;
            this.AlignmentOFF.IsChecked = true;
            if (this.mainWindow.IsLoadAndSet)
            {
                vcpAPI.SetCrosshair(hMonitor, 0x05);
                this.appEvent.SendCountEvent(DateType.Month, "click", "CrosshairMode", "RedCrosshair_Old", "0", "0", 1);
            }
        }

        /// <summary>
        /// Code 6, the last of the older set.
        /// </summary>
        private void GreenCrosshair_Checked(object sender, RoutedEventArgs e)
        {
            this.TimerOFF.IsChecked = true;
            this.FPSOFF.IsChecked = true;
            this.AlignmentOFF.IsChecked = true;
            if (this.mainWindow.IsLoadAndSet)
            {
                vcpAPI.SetCrosshair(hMonitor, 0x06);
                this.appEvent.SendCountEvent(DateType.Month, "click", "CrosshairMode", "GreenCrosshair_Old", "0", "0", 1);
            }
        }

        /// <summary>
        /// First of the newer set, codes 7 to 12. These options are usable only when IsNewCrosshair
        /// is true, because LoadCrosshareStyle disables and hides whichever set is not current.
        /// </summary>
        private void BluePoint_Checked(object sender, RoutedEventArgs e)
        {
            this.TimerOFF.IsChecked = true;
            this.FPSOFF.IsChecked = true;
            this.AlignmentOFF.IsChecked = true;
            if (this.mainWindow.IsLoadAndSet)
            {
                vcpAPI.SetCrosshair(hMonitor, 0x07);
                this.appEvent.SendCountEvent(DateType.Month, "click", "CrosshairMode", "BluePoint_New", "0", "0", 1);
            }
        }

        /// <summary>
        /// Code 8, newer set.
        /// </summary>
        private void GreenPoint_Checked(object sender, RoutedEventArgs e)
        {
            this.TimerOFF.IsChecked = true;
            this.FPSOFF.IsChecked = true;
            this.AlignmentOFF.IsChecked = true;
            if (this.mainWindow.IsLoadAndSet)
            {
                vcpAPI.SetCrosshair(hMonitor, 0x08);
                this.appEvent.SendCountEvent(DateType.Month, "click", "CrosshairMode", "GreenPoint_New", "0", "0", 1);
            }
        }

        /// <summary>
        /// Code 9, newer set.
        /// </summary>
        private void BlueTargetDial_Checked(object sender, RoutedEventArgs e)
        {
            this.TimerOFF.IsChecked = true;
            this.FPSOFF.IsChecked = true;
            this.AlignmentOFF.IsChecked = true;
            if (this.mainWindow.IsLoadAndSet)
            {
                vcpAPI.SetCrosshair(hMonitor, 0x09);
                this.appEvent.SendCountEvent(DateType.Month, "click", "CrosshairMode", "BlueTargetDial_New", "0", "0", 1);
            }
        }

        /// <summary>
        /// Code 0x0A (10), newer set.
        /// </summary>
        private void GreenTargetDial_Checked(object sender, RoutedEventArgs e)
        {
            this.TimerOFF.IsChecked = true;
            this.FPSOFF.IsChecked = true;
            this.AlignmentOFF.IsChecked = true;
            if (this.mainWindow.IsLoadAndSet)
            {
                vcpAPI.SetCrosshair(hMonitor, 0x0A);
                this.appEvent.SendCountEvent(DateType.Month, "click", "CrosshairMode", "GreenTargetDial_New", "0", "0", 1);
            }
        }

        /// <summary>
        /// Code 0x0B (11), newer set.
        /// </summary>
        private void BlueTargetCrosshair_Checked(object sender, RoutedEventArgs e)
        {
            this.TimerOFF.IsChecked = true;
            this.FPSOFF.IsChecked = true;
            this.AlignmentOFF.IsChecked = true;
            if (this.mainWindow.IsLoadAndSet)
            {
                vcpAPI.SetCrosshair(hMonitor, 0x0B);
                this.appEvent.SendCountEvent(DateType.Month, "click", "CrosshairMode", "BlueTargetCrosshair_New", "0", "0", 1);
            }
        }

        /// <summary>
        /// Code 0x0C (12), the highest crosshair code; LoadGamePlusCrosshair treats anything above
        /// it as OFF.
        /// </summary>
        private void GreenTargetCrosshair_Checked(object sender, RoutedEventArgs e)
        {
            this.TimerOFF.IsChecked = true;
            this.FPSOFF.IsChecked = true;
            this.AlignmentOFF.IsChecked = true;
            if (this.mainWindow.IsLoadAndSet)
            {
                vcpAPI.SetCrosshair(hMonitor, 0x0C);
                this.appEvent.SendCountEvent(DateType.Month, "click", "CrosshairMode", "GreenTargetCrosshair_New", "0", "0", 1);
            }
        }

        /// <summary>
        /// Writes timer code 0 only; the other features keep their selections.
        /// </summary>
        private void TimerOFF_Checked(object sender, RoutedEventArgs e)
        {
            if (this.mainWindow.IsLoadAndSet)
            {
                vcpAPI.SetTimer(hMonitor, 0x00);
                this.appEvent.SendCountEvent(DateType.Month, "click", "TimerMode", "OFF", "0", "0", 1);
            }
        }

        /// <summary>
        /// Duration pattern: clear the crosshair, FPS and alignment through their OFF options, then
        /// write codes 1 to 5 for 30, 40, 50, 60 and 90 minutes. These match the mapping in
        /// LoadGamePlusTimer.
        /// </summary>
        private void Min30_Checked(object sender, RoutedEventArgs e)
        {
            this.CrosshairOFF.IsChecked = true;
            this.FPSOFF.IsChecked = true;
            this.AlignmentOFF.IsChecked = true;
            if (this.mainWindow.IsLoadAndSet)
            {
                vcpAPI.SetTimer(hMonitor, 0x01);
                this.appEvent.SendCountEvent(DateType.Month, "click", "TimerMode", "30Min", "0", "0", 1);
            }
        }

        /// <summary>
        /// Code 2, 40 minutes.
        /// </summary>
        private void Min40_Checked(object sender, RoutedEventArgs e)
        {
            this.CrosshairOFF.IsChecked = true;
            this.FPSOFF.IsChecked = true;
            this.AlignmentOFF.IsChecked = true;
            if (this.mainWindow.IsLoadAndSet)
            {
                vcpAPI.SetTimer(hMonitor, 0x02);
                this.appEvent.SendCountEvent(DateType.Month, "click", "TimerMode", "40Min", "0", "0", 1);
            }
        }

        /// <summary>
        /// Code 3, 50 minutes.
        /// </summary>
        private void Min50_Checked(object sender, RoutedEventArgs e)
        {
            this.CrosshairOFF.IsChecked = true;
            this.FPSOFF.IsChecked = true;
            this.AlignmentOFF.IsChecked = true;
            if (this.mainWindow.IsLoadAndSet)
            {
                vcpAPI.SetTimer(hMonitor, 0x03);
                this.appEvent.SendCountEvent(DateType.Month, "click", "TimerMode", "50Min", "0", "0", 1);
            }
        }

        /// <summary>
        /// Code 4, 60 minutes.
        /// </summary>
        private void Min60_Checked(object sender, RoutedEventArgs e)
        {
            this.CrosshairOFF.IsChecked = true;
            this.FPSOFF.IsChecked = true;
            this.AlignmentOFF.IsChecked = true;
            if (this.mainWindow.IsLoadAndSet)
            {
                vcpAPI.SetTimer(hMonitor, 0x04);
                this.appEvent.SendCountEvent(DateType.Month, "click", "TimerMode", "60Min", "0", "0", 1);
            }
        }

        /// <summary>
        /// Code 5, 90 minutes.
        /// </summary>
        private void Min90_Checked(object sender, RoutedEventArgs e)
        {
            this.CrosshairOFF.IsChecked = true;
            this.FPSOFF.IsChecked = true;
            this.AlignmentOFF.IsChecked = true;
            if (this.mainWindow.IsLoadAndSet)
            {
                vcpAPI.SetTimer(hMonitor, 0x05);
                this.appEvent.SendCountEvent(DateType.Month, "click", "TimerMode", "90Min", "0", "0", 1);
            }
        }

        /// <summary>
        /// Writes FPS code 0 only; the other features keep their selections.
        /// </summary>
        private void FPSOFF_Checked(object sender, RoutedEventArgs e)
        {
            if (this.mainWindow.IsLoadAndSet)
            {
                vcpAPI.SetFPSCounter(hMonitor, 0x00);
                this.appEvent.SendCountEvent(DateType.Month, "click", "FPSMode", "OFF", "0", "0", 1);
            }
        }

        /// <summary>
        /// Clears crosshair, timer and alignment before writing FPS code 1; LoadGamePlusCounter
        /// maps 1 back to Numerical.
        /// </summary>
        private void Numerical_Checked(object sender, RoutedEventArgs e)
        {
            this.CrosshairOFF.IsChecked = true;
            this.TimerOFF.IsChecked = true;
            this.AlignmentOFF.IsChecked = true;
            if (this.mainWindow.IsLoadAndSet)
            {
                vcpAPI.SetFPSCounter(hMonitor, 0x01);
                this.appEvent.SendCountEvent(DateType.Month, "click", "FPSMode", "Numerical", "0", "0", 1);
            }
        }

        /// <summary>
        /// Same as Numerical_Checked but with code 2, which LoadGamePlusCounter maps back to
        /// BarGraph.
        /// </summary>
        private void BarGraph_Checked(object sender, RoutedEventArgs e)
        {
            this.CrosshairOFF.IsChecked = true;
            this.TimerOFF.IsChecked = true;
            this.AlignmentOFF.IsChecked = true;
            if (this.mainWindow.IsLoadAndSet)
            {
                vcpAPI.SetFPSCounter(hMonitor, 0x02);
                this.appEvent.SendCountEvent(DateType.Month, "click", "FPSMode", "BarGraph", "0", "0", 1);
            }
        }

        /// <summary>
        /// Writes alignment code 0 only; the other features keep their selections.
        /// </summary>
        private void AlignmentOFF_Checked(object sender, RoutedEventArgs e)
        {
            if (this.mainWindow.IsLoadAndSet)
            {
                vcpAPI.SetDisplayAlignment(hMonitor, 0x00);
                this.appEvent.SendCountEvent(DateType.Month, "click", "AlignmentMode", "OFF", "0", "0", 1);
            }
        }

        /// <summary>
        /// Clears the other three features before writing alignment code 1, which
        /// LoadGamePlusDisplayAlign maps back to AlignmentON.
        /// </summary>
        private void AlignmentON_Checked(object sender, RoutedEventArgs e)
        {
            this.CrosshairOFF.IsChecked = true;
            this.TimerOFF.IsChecked = true;
            this.FPSOFF.IsChecked = true;
            if (this.mainWindow.IsLoadAndSet)
            {
                vcpAPI.SetDisplayAlignment(hMonitor, 0x01);
                this.appEvent.SendCountEvent(DateType.Month, "click", "AlignmentMode", "ON", "0", "0", 1);
            }
        }

        /// <summary>
        /// A 0.05-second interval gives about 20 position steps per second while an arrow is held.
        /// </summary>
        private void ArrowTimerRegister()
        {
            this.ArrowUpTimer.Interval = TimeSpan.FromSeconds(0.05);
            this.ArrowUpTimer.Tick += new EventHandler(ArrowUpTimer_Tick);
            this.ArrowDownTimer.Interval = TimeSpan.FromSeconds(0.05);
            this.ArrowDownTimer.Tick += new EventHandler(ArrowDownTimer_Tick);
            this.ArrowRightTimer.Interval = TimeSpan.FromSeconds(0.05);
            this.ArrowRightTimer.Tick += new EventHandler(ArrowRightTimer_Tick);
            this.ArrowLeftTimer.Interval = TimeSpan.FromSeconds(0.05);
            this.ArrowLeftTimer.Tick += new EventHandler(ArrowLeftTimer_Tick);
            // AddHandler with handledEventsToo set to true lets these handlers run even if the
            // arrow control marks the left-button events handled itself. Each arrow gets its own
            // MouseDown handler, while all four share Arrow_MouseUp.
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
        /// The first press sends one step at once, code 1 for up, so a quick click moves the
        /// overlay once; the timer then repeats the step. The isMouseDown guard keeps a second
        /// MouseDown before release from adding an extra step or restarting the timer.
        /// </summary>
        private void ArrowUp_MouseDown(object sender, MouseEventArgs e)
        {
            if (!isMouseDown)
            {
                vcpAPI.SetGamePlusPosition(hMonitor, 0x01);
                this.ArrowUpTimer.Start();
            }
            this.isMouseDown = true;
        }

        /// <summary>
        /// DispatcherTimer ticks run on the UI thread, so the repeated position write happens there
        /// too.
        /// </summary>
        private void ArrowUpTimer_Tick(object sender, EventArgs e)
        {
            vcpAPI.SetGamePlusPosition(hMonitor, 0x01);
        }

        /// <summary>
        /// Same as ArrowUp_MouseDown with code 2 for down.
        /// </summary>
        private void ArrowDown_MouseDown(object sender, MouseEventArgs e)
        {
            if (!isMouseDown)
            {
                vcpAPI.SetGamePlusPosition(hMonitor, 0x02);
                this.ArrowDownTimer.Start();
            }
            this.isMouseDown = true;
        }

        /// <summary>
        /// Repeats the down step (code 2) on every tick until Arrow_MouseUp stops the timer.
        /// </summary>
        private void ArrowDownTimer_Tick(object sender, EventArgs e)
        {
            vcpAPI.SetGamePlusPosition(hMonitor, 0x02);
        }

        /// <summary>
        /// Same as ArrowUp_MouseDown with code 3 for right.
        /// </summary>
        private void ArrowRight_MouseDown(object sender, MouseEventArgs e)
        {
            if (!isMouseDown)
            {
                vcpAPI.SetGamePlusPosition(hMonitor, 0x03);
                this.ArrowRightTimer.Start();
            }
            this.isMouseDown = true;
        }

        /// <summary>
        /// Repeats the right step (code 3) on every tick until Arrow_MouseUp stops the timer.
        /// </summary>
        private void ArrowRightTimer_Tick(object sender, EventArgs e)
        {
            vcpAPI.SetGamePlusPosition(hMonitor, 0x03);
        }

        /// <summary>
        /// Same as ArrowUp_MouseDown with code 4 for left.
        /// </summary>
        private void ArrowLeft_MouseDown(object sender, MouseEventArgs e)
        {
            if (!isMouseDown)
            {
                vcpAPI.SetGamePlusPosition(hMonitor, 0x04);
                this.ArrowLeftTimer.Start();
            }
            this.isMouseDown = true;
        }

        /// <summary>
        /// Repeats the left step (code 4) on every tick until Arrow_MouseUp stops the timer.
        /// </summary>
        private void ArrowLeftTimer_Tick(object sender, EventArgs e)
        {
            vcpAPI.SetGamePlusPosition(hMonitor, 0x04);
        }

        /// <summary>
        /// A release on any arrow stops all four timers, not just the matching one, and clears
        /// isMouseDown so the next press again sends an immediate step.
        /// </summary>
        private void Arrow_MouseUp(object sender, MouseEventArgs e)
        {
            this.isMouseDown = false;
            this.ArrowUpTimer.Stop();
            this.ArrowDownTimer.Stop();
            this.ArrowRightTimer.Stop();
            this.ArrowLeftTimer.Stop();
        }
    }
}
