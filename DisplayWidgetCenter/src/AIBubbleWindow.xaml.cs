/*
 * Runs a borderless, transparent floating orb window that plays frame-by-frame PNG animations,
 * shows short status text, a text input, a user-message bubble and a Markdown agent reply, and
 * passes user actions out through three events. The constructor only creates the three
 * DispatcherTimers. The static BubbleUIStatus, changed through SetAnalysisBallBehavior, chooses
 * which frame set UpdateImage loads on each tick and how fast the timer runs. The one-second idle
 * checker counts time with the cursor outside the window, then dims and shrinks the orb. Text from
 * other threads comes in through methods that marshal onto the dispatcher. SetAgentResponseText
 * reads the flags IsAiVisualMessage, isWaitForAgentReply and isWelcomeString to pick the bubble,
 * then resizes the window by measuring the text.
 */
using static DisplayWidgetCenter.AISwitchHelper;
using MdXaml;
using Serilog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using WinForms = System.Windows.Forms;
using Point = System.Drawing.Point;
using Graphics = System.Drawing.Graphics;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// AIBubbleWindow.xaml 的互動邏輯
    /// </summary>
    public partial class AIBubbleWindow : Window
    {
        /// <summary>
        /// Public static flags shared with other code. IsAiVisualMessage and IsAIAgentMessage are
        /// always set as a pair here, one true and one false, to mark which kind of message the
        /// small dialog holds; SetAgentResponseText shows a visual message at once and returns.
        /// </summary>
        public static bool IsAiVisualMessage = false;
        public static bool IsAIAgentMessage = false;
        /// <summary>
        /// Chosen in CheckMouseLeftButtonUpEvent: when false a drag only keeps the window on
        /// screen; when true a click toggles the input box and a drag picks the target monitor.
        /// </summary>
        public static bool IsAIAgentEnable = false;
        /// <summary>
        /// When true, the idle checker dims the orb after 6 seconds outside the window instead of
        /// 10.
        /// </summary>
        public static bool IsAIVisualShow = false;
        /// <summary>
        /// While true, clicking the orb does not open the input box; ThreadToSetBackProcessingFlag
        /// clears it about 1.5 seconds after each agent response.
        /// </summary>
        public static bool IsAIAgentProcessing = false;

        /// <summary>
        /// Created on the first GetInstance call; the constructor is public, so code that calls it
        /// directly gets a separate window.
        /// </summary>
        private static AIBubbleWindow _instance;
        /// <summary>
        /// Set in Window_SourceInitialized and IntPtr.Zero before that; Screen.FromHandle and
        /// Graphics.FromHwnd calls in this class use it to find the monitor and its DPI.
        /// </summary>
        public static IntPtr WindowHandle = IntPtr.Zero;

        /// <summary>
        /// Window top-left in DIPs, cast to int, as recorded after the last drag or monitor
        /// placement. A release at the same spot counts as a click; when a window is dropped on an
        /// unsupported monitor, it is moved back here.
        /// </summary>
        private Point previousPosition = new Point();
        /// <summary>
        /// Tracks whether the text input box is open; a click without a move flips it, and most
        /// hide paths reset it to false.
        /// </summary>
        private bool isUserInputShow = false;
        private bool isStartRecording = false;
        private bool isLayoutReverse = false;
        /// <summary>
        /// Set when the user sends text or recording stops, and cleared only by SetImageToInitial;
        /// while true, agent responses go to the Markdown reply area under the user's message.
        /// </summary>
        private bool isWaitForAgentReply = false;
        private const bool EnableMarkdownTestLine = false;
        private const string MarkdownTestLine = "**google網址**是[前往 Google](http://google.com)";

        /// <summary>
        /// Filled by the monitor-matching loop after a drag; empty string and IntPtr.Zero mean no
        /// display matched.
        /// </summary>
        private string targetModelName = "";
        /// <summary>
        /// Last monitor the bubble was assigned to; MouseReleased is raised only when a drag lands
        /// on a different monitor.
        /// </summary>
        private string previousModelName = "";
        private IntPtr targetHandle = IntPtr.Zero;

        /// <summary>
        /// While true, the next SetAgentResponseText call clears every dialog and shows its text in
        /// AIDialogBorder, then sets this to false.
        /// </summary>
        private bool isWelcomeString = true;
        /// <summary>
        /// Name of the last AI Visual mode announced; a repeat of the same name is ignored so the
        /// message and grow animation play once per change.
        /// </summary>
        private string aiVisualMode = "";

        /// <summary>
        /// True while the cursor is outside MainGrid; a key press in the input box sets it back to
        /// false.
        /// </summary>
        private bool isWindowIdle = false;
        /// <summary>
        /// True while the orb is in its dimmed, shrunk idle look, so the idle checker applies and
        /// undoes that look once per change.
        /// </summary>
        private bool isImageIdle = false;
        /// <summary>
        /// One-shot markers: when frameIndex reaches imageChangeIndex, UpdateImage returns the orb
        /// to normal size (after ScalarUp) or starts ScalarUp (after AIVisualSet).
        /// </summary>
        private bool isImageSizeChanged = false;
        private bool isAIVisualSetChanged = false;

        /// <summary>
        /// idleCount goes up once per idle-checker tick while the cursor is away; the orb dims once
        /// it passes maxIdleCount.
        /// </summary>
        private uint idleCount = 0;
        private uint maxIdleCount = 10;

        /// <summary>
        /// Milliseconds per frame; 41.67 ms gives about 24 frames per second, used for the opening
        /// and closing sequences.
        /// </summary>
        private double frameTime = 41.67;
        private double countdownframeTime = 41.67;
        /// <summary>
        /// Default frame interval of 69.45 ms, about 14.4 frames per second; other speeds are set
        /// as fractions or multiples of it.
        /// </summary>
        private readonly double frameSpeed = 69.45;
        /// <summary>
        /// Every frame set wraps at 72. Opening switches to Idle after 24 frames (about 1 s at
        /// 41.67 ms), and closing hides the window after 36 frames (about 1.5 s). The countdown
        /// stops advancing at 239.
        /// </summary>
        private readonly int totalFrames = 72;
        private readonly int openTotalFrames = 24;
        private readonly int closeTotalFrames = 36;
        private readonly int countdownTotalFrames = 239;
        private int frameIndex = 0;
        private int countdownframeIndex = 0;
        /// <summary>
        /// Format strings for the frame images; {0:D5} pads the frame number to five digits, so
        /// frame 7 becomes 00007.
        /// </summary>
        private readonly string imagePath = "pack://application:,,,/UIContent/AnalysisOrbImage/Images_120x120/Bubble_Slow_test_{0:D5}.png";
        private readonly string imagePathListening = "pack://application:,,,/UIContent/AnalysisOrbImage/Listening_120x120/Wake_WaveLoop_{0:D5}.png";
        private readonly string imagePathOpening = "pack://application:,,,/UIContent/AnalysisOrbImage/Opening _120x120/01_Bubble_Opening_{0:D5}.png";
        private readonly string imagePathClose = "pack://application:,,,/UIContent/AnalysisOrbImage/Closing_120x120/Close_1.12_{0:D5}.png";
        private readonly string imagePathCountDown = "pack://application:,,,/UIContent/AnalysisOrbImage/audio track_Circle_120x120/audio track_Circle_250515_{0:D5}.png";
        /// <summary>
        /// Frame number at which a pending size change runs; it is kept in 1..71 because
        /// UpdateImage never checks transitions on frame 0.
        /// </summary>
        private int imageChangeIndex = 0;

        /// <summary>
        /// Frame timer, countdown timer and one-second idle timer; WindowClosed stops them and sets
        /// them to null.
        /// </summary>
        public DispatcherTimer Time;
        public DispatcherTimer CountDownTime;
        public DispatcherTimer IdleTime;
        /// <summary>
        /// UpdateImage has its own frames for Listening, ShowUp and ProcessingEnd, and plays the
        /// default loop for every other value. Set has no case in SetAnalysisBallBehavior, so it
        /// only changes the status and the frameTime field.
        /// </summary>
        public enum AnalysisUIStatus
        {
            ShowUp,
            Idle,
            ScalarUp,
            ScalarNormal,
            ScalarDown,
            Deactivate,
            Activate,
            Listening,
            Set,
            AIVisualSet,
            ProcessingEnd
        }
        /// <summary>
        /// Static and starting at ShowUp, so the first ticks after the timer starts play the
        /// opening frames.
        /// </summary>
        private static AnalysisUIStatus BubbleUIStatus = AnalysisUIStatus.ShowUp;
        /// <summary>
        /// SetImageZoom maps these to target sizes of 67.2, 84 and 116 against the 84-pixel base
        /// image.
        /// </summary>
        public enum BallSize
        {
            small,
            Normal,
            big
        }

        /// <summary>
        /// Raised with the input box text when Enter is pressed on non-empty text.
        /// </summary>
        public delegate void EnterPressedEventHandler(string text);
        public event EnterPressedEventHandler EnterPressed;

        /// <summary>
        /// Raised after a drag lands on a different supported monitor, with that monitor's model
        /// name and display handle.
        /// </summary>
        public delegate void MouseReleasedEventHandler(string modelName, IntPtr ptr);
        public event MouseReleasedEventHandler MouseReleased;

        /// <summary>
        /// Raised with true when recording starts from the button and false when it stops from the
        /// button.
        /// </summary>
        public delegate void ButtonClickedEventHandler(bool isStart);
        public event ButtonClickedEventHandler ButtonClicked;

        public static AIBubbleWindow GetInstance()
        {
            if (_instance == null)
            {
                _instance = new AIBubbleWindow();
            }
            return _instance;
        }

        /// <summary>
        /// Sets up link handling, the transparent borderless look and the three timers. None of the
        /// timers is started here; the frame timer starts in the orb's mouse-down handler, and the
        /// other two start elsewhere.
        /// </summary>
        public AIBubbleWindow()
        {
            InitializeComponent();
            // Both the window and the Markdown viewer route link navigation to one handler, and
            // MdXaml's own link callback is also set, so links from both paths pass the same
            // http/https filter.
            AddHandler(Hyperlink.RequestNavigateEvent, new System.Windows.Navigation.RequestNavigateEventHandler(Hyperlink_RequestNavigate));
            AgentMessageTextBlock.AddHandler(Hyperlink.RequestNavigateEvent, new System.Windows.Navigation.RequestNavigateEventHandler(Hyperlink_RequestNavigate));
            AgentMessageTextBlock.OnHyperLinkClicked = MdXamlHyperLinkClicked;

            // WPF requires WindowStyle.None whenever AllowsTransparency is true, and both must be
            // set before the window is shown.
            Background = Brushes.Transparent;
            AllowsTransparency = true;
            WindowStyle = WindowStyle.None;

            StartAnimation(); //Start processing orb information display animation
            StartCountDownAnimation(); //Start recording countdown animation
            StartIdleStatusChecker(); //Set window fade in/out behavior
        }


        /// <summary>
        /// Execute when the window is closed
        /// </summary>
        public void WindowClosed()
        {
            if (Time != null) //Stopping processing orb display animation
            {
                Time.Stop();
                Time = null;
            }

            if (IdleTime != null) //Stopping window disappers animation
            {
                IdleTime.Stop();
                IdleTime = null;
            }

            if (CountDownTime != null) //Stopping count down animation
            {
                CountDownTime.Stop();
                CountDownTime = null;
            }
        }

        /// <summary>
        /// Window source is initialized
        /// </summary>
        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            // The HWND exists by SourceInitialized, so the handle read here is valid for the DPI
            // and screen lookups elsewhere.
            var helper = new WindowInteropHelper(this);
            WindowHandle = helper.Handle;
        }

        /// <summary>
        /// Start playing processing orb’s display image
        /// </summary>
        private void StartAnimation()
        {
            // The interval is taken from frameTime only here; later speed changes must also assign
            // Time.Interval, as SetAnalysisBallBehavior does.
            Time = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(frameTime) };
            Time.Tick += (s, e) => UpdateImage();
        }

        /// <summary>
        /// Play different processing orb’s display image
        /// </summary>
        private void UpdateImage()
        {
            // Runs once per frame tick: loads the frame for the current status, then at most one
            // transition in the else-if chain. Example: during ShowUp, loading frame 23 moves
            // frameIndex to 24, which switches to Idle. frameIndex is not reset, so the default
            // loop continues from frame 24.
            string currentImagePath = "";

            if (BubbleUIStatus == AnalysisUIStatus.Listening)
            {
                currentImagePath = string.Format(imagePathListening, frameIndex);
            }
            else if (BubbleUIStatus == AnalysisUIStatus.ShowUp)
            {
                currentImagePath = string.Format(imagePathOpening, frameIndex);
            }
            else if (BubbleUIStatus == AnalysisUIStatus.ProcessingEnd)
            {
                currentImagePath = string.Format(imagePathClose, frameIndex);
            }
            else
            {
                currentImagePath = string.Format(imagePath, frameIndex);
            }

            // A new BitmapImage is built from the pack URI on every tick and assigned to
            // imgDisplay.
            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.UriSource = new Uri(currentImagePath, UriKind.Absolute);
            bitmap.EndInit();

            imgDisplay.Source = bitmap;
            frameIndex++;

            // The wrap check comes first, so no transition below can fire on the tick that resets
            // to 0.
            if (frameIndex >= totalFrames)
            {
                frameIndex = 0;
            }

            else if (BubbleUIStatus == AnalysisUIStatus.ShowUp && frameIndex >= openTotalFrames) //Execute when the orb is opened
            {
                SetAnalysisBallBehavior(AnalysisUIStatus.Idle, 0);
            }
            else if (BubbleUIStatus == AnalysisUIStatus.ProcessingEnd && frameIndex >= closeTotalFrames) //Execute when the orb is closing
            {
                // After the 36th closing frame the timer stops and the window hides; Time.Start
                // must be called again to animate the orb.
                Time.Stop(); //Stopping the closing animation
                Hide();
            }

            else if (isImageSizeChanged && frameIndex == imageChangeIndex) //Set orb display image to normal size for idle
            {
                SetImageZoom(BallSize.Normal);
                isImageSizeChanged = false;
                SetAnalysisBallBehavior(AnalysisUIStatus.Idle, 0);
            }

            else if (isAIVisualSetChanged && frameIndex == imageChangeIndex)  //Set orb as slightly bigger when AI Visual is set
            {
                isAIVisualSetChanged = false;
                SetAnalysisBallBehavior(AnalysisUIStatus.ScalarUp, 0);
            }

        }

        private void StartCountDownAnimation()
        {
            CountDownTime = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(countdownframeTime) };
            CountDownTime.Tick += (s, e) => CountDownImage();
        }

        /// <summary>
        /// Shows the next frame of the recording countdown. When the index reaches 239 it is held
        /// there, so each later tick reloads frame 239 until the timer is stopped; the countdown
        /// does not loop.
        /// </summary>
        private void CountDownImage()
        {
            string currentImagePath = string.Format(imagePathCountDown, countdownframeIndex);

            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.UriSource = new Uri(currentImagePath, UriKind.Absolute);
            bitmap.EndInit();

            RecordingImage.Source = bitmap;
            countdownframeIndex++;
            if (countdownframeIndex >= countdownTotalFrames)
            {
                countdownframeIndex = countdownTotalFrames; //Prevent from unexpectedly closing recording
            }
        }

        /// <summary>
        /// Set text for orb display dialog (Agent ready)
        /// </summary>
        public void SetAgentReadyString()
        {
            Action action = () =>
            {
                AIDialogTextBlock.Text = $"Welcome to AI Voice Control";
            };
            Dispatcher.Invoke(action);
        }

        /// <summary>
        /// Set the text for all dialogs to be empty
        /// </summary>
        public void SetAIDialogTextEmpty()
        {
            Action action = () =>
            {
                AIDialogTextBlock.Text = string.Empty;
                UserMessageBlock2.Text = string.Empty;
                AgentMessageTextBlock.Markdown = string.Empty;
            };
            Dispatcher.Invoke(action);
        }

        /// <summary>
        /// Set the orb display image to its initial state
        /// </summary>
        public void SetImageToInitial()
        {
            // This touches controls without the dispatcher, so it must be called on the UI thread.
            // Resetting isWelcomeString sends the next response to AIDialogBorder.
            isWelcomeString = true;
            // Also drops the open input box and the wait for a reply, so the next response follows
            // the welcome path.
            isUserInputShow = false;
            isWaitForAgentReply = false;

            AIDialogBorder.Visibility = Visibility.Hidden;
            MessageLine.Visibility = Visibility.Hidden;
            AgentMessageText.Visibility = Visibility.Hidden;
            UserInputBorder.Visibility = Visibility.Hidden;
            CloseDialogBTN.Visibility = Visibility.Hidden;
            UserMessageBorder2.Visibility = Visibility.Hidden;

            // 36 is the one-line height used as the minimum for every bubble in this class.
            AIDialogBorder.Height = 36;
            AIDialogText.Height = AIDialogBorder.Height;
            AIDialogTextBlock.Height = AIDialogBorder.Height;
            AIDialogTextBlock.Padding = new Thickness(0, 5, 0, 0);

            // Copies the border's current height to the text block, undoing any height set by the
            // message-length measurement.
            UserMessageBlock2.Height = UserMessageBorder2.Height;
            UserMessageBlock2.Padding = new Thickness(4, 5, 0, 0);


            // Puts the dialog on the side that matches the current layout, with its default top
            // margin of 24.
            SetTargetBorderDefaultMargin(AIDialogBorder, isLayoutReverse);
        }

        /// <summary>
        /// Animates the orb's scale to size/84 on both axes over 3 seconds. Example: small gives
        /// 67.2/84 = 0.8 and big gives 116/84 ≈ 1.38. From is always 1, so a running size jumps to
        /// 1 first.
        /// </summary>
        private void SetImageZoom(BallSize size)
        {
            double scalar = 0;
            if (size == BallSize.small)
            {
                scalar = 67.2;
            }
            else if (size == BallSize.Normal)
            {
                scalar = 84.0; //84 * 84
            }
            else if (size == BallSize.big)
            {
                scalar = 116;
            }

            Action action = () =>
            {
                DoubleAnimation animationX = new DoubleAnimation
                {
                    From = 1,
                    To = scalar / 84.0, //Original size 84 * 84
                    Duration = new Duration(TimeSpan.FromSeconds(3))
                };
                DoubleAnimation animationY = new DoubleAnimation
                {
                    From = 1,
                    To = scalar / 84.0, //Original size 84 * 84
                    Duration = new Duration(TimeSpan.FromSeconds(3))
                };
                // imgDisplay's RenderTransform must already be a ScaleTransform; the as cast gives
                // null for any other transform. BeginAnimation replaces any animation running on
                // that property.
                ScaleTransform scaleTransform = imgDisplay.RenderTransform as ScaleTransform;
                scaleTransform.BeginAnimation(ScaleTransform.ScaleXProperty, animationX);
                scaleTransform.BeginAnimation(ScaleTransform.ScaleYProperty, animationY);
            };
            // Callers are often already on the UI thread (the frame timer, the idle checker's
            // Invoke); there Invoke runs the action inline.
            Dispatcher.Invoke(action);
        }

        /// <summary>
        /// Ticks once per second after IdleTime is started; each tick runs SetWindowIdleStatus.
        /// </summary>
        private void StartIdleStatusChecker()
        {
            IdleTime = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            IdleTime.Tick += (s, e) => SetWindowIdleStatus();
        }

        /// <summary>
        /// Set window idle status and orb display
        /// </summary>
        public void SetWindowIdleStatus()
        {
            Task.Run(() =>
            {
                if (IsAIVisualShow)
                {
                    maxIdleCount = 6;
                }
                else
                {
                    maxIdleCount = 10;
                }

                if (isWindowIdle)
                {
                    idleCount++;
                }
                else
                {
                    idleCount = 0;
                    if (isImageIdle)
                    {
                        isImageIdle = false;
                        Dispatcher.Invoke(() =>
                        {
                            frameTime = frameSpeed;
                            Time.Interval = TimeSpan.FromMilliseconds(frameTime);
                            MainGrid.Opacity = 1;
                            SetImageZoom(BallSize.Normal);
                        });
                    }
                }

                // Any status other than Idle, including Deactivate, keeps the count at zero, so
                // the orb never dims while listening, scaling or closing.
                if (BubbleUIStatus != AnalysisUIStatus.Idle)
                {
                    idleCount = 0;
                }

                if (idleCount > maxIdleCount && !isImageIdle)
                {
                    isImageIdle = true;
                    Dispatcher.Invoke(() =>
                    {
                        SetImageZoom(BallSize.small);
                        frameTime = 2 * frameSpeed;
                        Time.Interval = TimeSpan.FromMilliseconds(frameTime);
                        MainGrid.Opacity = 0.4;
                        isUserInputShow = false;
                        UserInputBorder.Visibility = Visibility.Hidden;
                        CloseDialogBTN.Visibility = Visibility.Hidden;
                        AIDialogBorder.Visibility = Visibility.Hidden;
                        UserMessageBorder2.Visibility = Visibility.Hidden;
                        MessageLine.Visibility = Visibility.Hidden;
                        AgentMessageText.Visibility = Visibility.Hidden;
                    });
                }
            });
        }

        /// <summary>
        /// Set orb display image behavior according to orb status
        /// </summary>
        public void SetAnalysisBallBehavior(AnalysisUIStatus uiStatus, double speed = 0)
        {
            if (speed == 0)
            {
                frameTime = frameSpeed;
            }
            else
            {
                frameTime = speed;
            }
            BubbleUIStatus = uiStatus;
            switch (uiStatus)
            {
                case AnalysisUIStatus.ShowUp: //Open Orb
                    frameIndex = 0;
                    MainGrid.Opacity = 1;
                    frameTime = 41.67;
                    Time.Interval = TimeSpan.FromMilliseconds(frameTime);
                    break;
                // One tenth of the default, 6.945 ms, for a burst of fast frames after recording
                // stops.
                case AnalysisUIStatus.Activate: //The orb is back from idle
                    frameTime = frameSpeed / 10;
                    Time.Interval = TimeSpan.FromMilliseconds(frameTime);
                    break;
                case AnalysisUIStatus.Idle:
                case AnalysisUIStatus.Deactivate: //The orb is going to idle
                    // While a ScalarUp is pending, the faster ScalarUp interval stays until
                    // UpdateImage reaches the trigger frame.
                    if (isImageSizeChanged)
                    {
                        break;
                    }
                    frameTime = frameSpeed;
                    Time.Interval = TimeSpan.FromMilliseconds(frameTime);
                    break;
                case AnalysisUIStatus.ScalarUp: //The orb is scaling up
                    isImageSizeChanged = true;
                    // The trigger frame wraps into 1..71, since frame 0 is never checked. Example:
                    // frameIndex 50 + 30 = 80, which becomes 8.
                    imageChangeIndex = frameIndex + 30;
                    if (imageChangeIndex >= totalFrames)
                    {
                        imageChangeIndex = Math.Max(1, imageChangeIndex - totalFrames);
                    }
                    // Half the default interval, so the loop plays at double speed while the orb
                    // grows toward 116.
                    frameTime = frameSpeed / 2;
                    Time.Interval = TimeSpan.FromMilliseconds(frameTime);
                    SetImageZoom(BallSize.big);
                    break;
                case AnalysisUIStatus.ScalarNormal:
                    SetImageZoom(BallSize.Normal);
                    break;
                case AnalysisUIStatus.ScalarDown:
                    SetImageZoom(BallSize.small);
                    break;
                case AnalysisUIStatus.AIVisualSet: //The orb is scaling up and go back to normal size after setting AI Visual
                    isAIVisualSetChanged = true;
                    // Same wrap rule as ScalarUp but 40 frames ahead. Example: frame 40 gives 80,
                    // then 8. The interval is one twentieth of the default, about 3.47 ms.
                    imageChangeIndex = frameIndex + 40;
                    if (imageChangeIndex >= totalFrames)
                    {
                        imageChangeIndex = Math.Max(1, imageChangeIndex - totalFrames);
                    }
                    frameTime = frameSpeed / 20;
                    Time.Interval = TimeSpan.FromMilliseconds(frameTime);
                    break;
                case AnalysisUIStatus.Listening: //Start listening
                    // Restarts at frame 0 so the listening loop plays from its first image.
                    frameIndex = 0;
                    frameTime = frameSpeed;
                    Time.Interval = TimeSpan.FromMilliseconds(frameTime);
                    break;
                case AnalysisUIStatus.ProcessingEnd: //Close Orb
                    // Restarts at frame 0 with 41.67 ms frames, so the 36 closing frames take
                    // about 1.5 s before UpdateImage hides the window.
                    frameIndex = 0;
                    frameTime = 41.67;
                    Time.Interval = TimeSpan.FromMilliseconds(frameTime);
                    break;
            }
        }

        /// <summary>
        /// Brings a bubble that no screen shows back to the primary screen, at 70% of its width
        /// and 2/3 of its height (the start position AiAdvisorPage uses).
        /// </summary>
        public void EnsureWindowInVisibleScreen()
        {
            DpiScale dpi = VisualTreeHelper.GetDpi(this);
            var bounds = new System.Drawing.Rectangle((int)(Left * dpi.DpiScaleX), (int)(Top * dpi.DpiScaleY), (int)(Width * dpi.DpiScaleX), (int)(Height * dpi.DpiScaleY));
            foreach (WinForms.Screen screen in WinForms.Screen.AllScreens)
            {
                if (screen.WorkingArea.IntersectsWith(bounds))
                    return;
            }
            Rect area = SystemParameters.WorkArea;
            Left = area.X + area.Width * 3.5 / 5;
            Top = area.Y + 2 * area.Height / 3;
        }

        /// <summary>
        /// Takes the current language's strings, as the other windows do.
        /// </summary>
        public void SetLanguageAndStringUI()
        {
            if (DeviceStatus.DeviceLanguageDictionary != null)
                LanguageManager.ApplyLanguageDictionary(Resources.MergedDictionaries, DeviceStatus.DeviceLanguageDictionary);
        }

        /// <summary>
        /// Set Bubble position when AIAgent enable
        /// </summary>
        public void SetWindowPositionToTargetMonitor(string modelName, int left, int top)
        {
            try
            {
                double sysDpiScalar = 96; //96 DPI represent this window is executed on a 100% scale monitor. 

                // Left and Top are set to the raw values first, and the DPI is read from the
                // window's handle after that move; the scaled values then replace them.
                Left = left;
                Top = top;
                WinForms.Screen screen = WinForms.Screen.FromHandle(WindowHandle);
                using (Graphics g = Graphics.FromHwnd(WindowHandle))
                {
                    double dpiScaleX = g.DpiX / sysDpiScalar;
                    double dpiScaleY = g.DpiY / sysDpiScalar;
                    Left = (int)(left / dpiScaleX);
                    Top = (int)(top / dpiScaleY);
                    previousPosition.X = (int)Left;
                    previousPosition.Y = (int)Top;
                    previousModelName = modelName;
                }
            }
            catch (Exception e)
            {
                Log.Error($"[DisplayWidgetLite::SetWindowPositionToTargetMonitor] Error: {e.ToString()}");
            }
        }

        /// <summary>
        /// Processing of return information for invoked AI Visual mode
        /// </summary>
        public void SyncScoreProcess(List<EMA> emaList)
        {
            try
            {
                Action action = () =>
                {
                    foreach (EMA _mode in emaList)
                    {
                        SyncSingleModeScore(_mode, true);
                    }
                };
                Dispatcher.Invoke(action);
            }
            catch (Exception e)
            {
                Log.Error($"[DisplayWidgetCenter::SyncScoreProcess] Error: {e.ToString()}");
            }
        }

        /// <summary>
        /// Processing dialog for AI Visual mode messages
        /// </summary>
        public void SetAIVisualMessage(string text)
        {
            SetAgentResponseText(text);
        }

        /// <summary>
        /// Processing style for AI Visual mode messages
        /// </summary>
        private void AiVisualMessageStyleChecker(EMA mode, string text)
        {
            if (aiVisualMode == mode.Name)
            {
                return;
            }

            SetAnalysisBallBehavior(AnalysisUIStatus.AIVisualSet, 0);
            aiVisualMode = mode.Name;
            AIBubbleWindow.IsAiVisualMessage = true;
            AIBubbleWindow.IsAIAgentMessage = false;
            AIDialogTextBlock.Text = text;
            SetAIVisualMessage(text);
        }

        /// <summary>
        /// Synchronize the returned score for each AI Visual mode
        /// </summary>
        private void SyncSingleModeScore(EMA mode, bool isRawScore)
        {
            switch (mode.Name)
            {
                case "FPS":
                    if (mode.IsSetMode)
                    {
                        AiVisualMessageStyleChecker(mode, "Set to FPS Mode");
                    }
                    break;
                case "Moba":
                    if (mode.IsSetMode)
                    {
                        AiVisualMessageStyleChecker(mode, "Set to MOBA Mode");
                    }
                    break;
                case "Office":
                    if (mode.IsSetMode)
                    {
                        AiVisualMessageStyleChecker(mode, "Set to Office Mode");
                    }
                    break;
                case "Racing":
                    if (mode.IsSetMode)
                    {
                        AiVisualMessageStyleChecker(mode, "Set to Racing Mode");
                    }
                    break;
                case "RPG":
                    if (mode.IsSetMode)
                    {
                        AiVisualMessageStyleChecker(mode, "Set to Game Mode");
                    }
                    break;
                case "Sky":
                    if (mode.IsSetMode)
                    {
                    }
                    break;
                case "Sea":
                    if (mode.IsSetMode)
                    {
                    }
                    break;
                case "Forest":
                    if (mode.IsSetMode)
                    {
                    }
                    break;
                case "Mountain":
                    if (mode.IsSetMode)
                    {
                    }
                    break;
                case "Snow":
                    if (mode.IsSetMode)
                    {
                    }
                    break;
                case "City":
                    if (mode.IsSetMode)
                    {
                    }
                    break;
                case "Country":
                    if (mode.IsSetMode)
                    {
                    }
                    break;
                case "Aurora":
                    if (mode.IsSetMode)
                    {
                    }
                    break;
                case "Undersea":
                    if (mode.IsSetMode)
                    {
                    }
                    break;
                case "Scenery":
                    if (mode.IsSetMode)
                    {
                        AiVisualMessageStyleChecker(mode, "Set to Scenery Mode");
                    }
                    break;
            }
        }

        #region Button event
        /// <summary>
        /// Records the current position, cast to int, as the baseline for the next click-or-drag
        /// test.
        /// </summary>
        private Point GetLastWindowPosition()
        {             
            previousPosition = new Point((int)Left, (int)Top);
            return previousPosition;
        }

        private void HideAllDialogBorder()
        {
            isUserInputShow = false;
            UserInputBorder.Visibility = Visibility.Hidden;
            CloseDialogBTN.Visibility = Visibility.Hidden;
            UserMessageBorder2.Visibility = Visibility.Hidden;
            AIDialogBorder.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Execute when the button surface is clicked
        /// </summary>
        private void imgDisplay_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Time.Stop();
            DragMove();
            CheckMouseLeftButtonUpEvent();
            GetLastWindowPosition();
            Time.Start();
        }

        /// <summary>
        /// Handle the result of the click event
        /// </summary>
        private void CheckMouseLeftButtonUpEvent()
        {
            try
            {
                if (!IsAIAgentEnable) //if AI Agent is not enable.
                {
                    //Check if the window exceed the screen.
                    WinForms.Screen screen = WinForms.Screen.FromHandle(WindowHandle);
                    LimitWindowInScreen(screen);
                }
                else //AI Agent is enable.
                {
                    //if window is not moved, show user input dialog. (disable user input when calling AI agent is in processing) 
                    if (new Point((int)Left, (int)Top) == previousPosition && IsAIAgentProcessing == false)
                    {
                        isUserInputShow = !isUserInputShow;
                        MainGrid.Height = 184;
                        Height = MainGrid.Height;
                        if (isUserInputShow)
                        {
                            UserInputBorder.Visibility = Visibility.Visible;

                            // An empty box is reset to one line; a box with text keeps its
                            // measured height.
                            if (string.IsNullOrWhiteSpace(UserInputText.Text))
                            {
                                UserInputBorder.Height = 36;
                                UserInputText.Height = 36;
                            }

                            UserInputText.Focus();
                        }
                        else
                        {
                            UserInputBorder.Visibility = Visibility.Hidden;
                        }
                        CloseDialogBTN.Visibility = Visibility.Hidden;
                        UserMessageBorder2.Visibility = Visibility.Hidden;
                        AIDialogBorder.Visibility = Visibility.Hidden;
                    }
                    else //if window is moved, Set window on the target monitor.
                    {
                        isUserInputShow = false;

                        // Without cursor data there is nothing to match, so the method returns
                        // before clamping the window.
                        if (DisplayVariables.DisplayCursorX.Count == 0 || DisplayVariables.DisplayCursorY.Count == 0)
                        {
                            return;
                        }

                        targetModelName = "";
                        targetHandle = IntPtr.Zero;

                        WinForms.Screen screen = WinForms.Screen.FromHandle(WindowHandle);
                        // Takes the first display whose cursor point lies inside this screen's
                        // working area, edges included. The same index reads DeviceInfo.ModelName
                        // and DisplayHandle, so those lists must line up with the cursor lists.
                        for (int i = 0; i < DisplayVariables.DisplayCursorX.Count; i++)
                        {
                            if (DisplayVariables.DisplayCursorX[i] >= screen.WorkingArea.X)
                            {
                                if (DisplayVariables.DisplayCursorX[i] <= (screen.WorkingArea.X + screen.WorkingArea.Width))
                                {
                                    if (DisplayVariables.DisplayCursorY[i] >= screen.WorkingArea.Y)
                                    {
                                        if (DisplayVariables.DisplayCursorY[i] <= (screen.WorkingArea.Y + screen.WorkingArea.Height))
                                        {
                                            targetModelName = DeviceInfo.ModelName[i];
                                            targetHandle = DisplayVariables.DisplayHandle[i];
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                        if (targetModelName != "")
                        {
                            // Raises MouseReleased only on a change of monitor; a drag within the
                            // same monitor leaves the dialog and event alone.
                            if (previousModelName == "" || targetModelName != previousModelName)
                            {
                                previousModelName = targetModelName;
                                IsAIAgentMessage = true;
                                IsAiVisualMessage = false;
                                AIDialogTextBlock.Text = $"Target monitor: {targetModelName}";
                                if (AIDialogBorder.Visibility == Visibility.Hidden)
                                {
                                    AIDialogBorder.Visibility = Visibility.Visible;
                                    UserMessageBorder2.Visibility = Visibility.Hidden;
                                    isUserInputShow = false;
                                    UserInputBorder.Visibility = Visibility.Hidden;
                                }
                                MouseReleased?.Invoke(targetModelName, targetHandle);
                            }
                        }
                        else if (targetModelName == "" && previousModelName != "")
                        {
                            if (previousPosition.X != 0)
                            {
                                Left = previousPosition.X;
                            }
                            if (previousPosition.Y != 0)
                            {
                                Top = previousPosition.Y;
                            }

                            IsAIAgentMessage = true;
                            IsAiVisualMessage = false;
                            AIDialogTextBlock.Text = $"Monitor not supported, Reassign to: {previousModelName}";
                            if (AIDialogBorder.Visibility == Visibility.Hidden)
                            {
                                AIDialogBorder.Visibility = Visibility.Visible;
                                UserMessageBorder2.Visibility = Visibility.Hidden;
                                isUserInputShow = false;
                                UserInputBorder.Visibility = Visibility.Hidden;
                            }
                            ResetAgentMessageHeightByMessageLength(AIDialogTextBlock.Text);
                        }
                        // Runs after both monitor outcomes, so the final position is kept inside
                        // the left and bottom edges.
                        LimitWindowInScreen(screen);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error($"[DisplayWidgetCenter::imgDisplay_MouseLeftButtonUp] Error: {e.ToString()}");
            }
        }

        /// <summary>
        /// Converts the window's left and bottom from DIPs to pixels with the handle's DPI and
        /// compares them with the current screen's working area. At or past the left edge, the
        /// window moves right by the gap in DIPs and switches to the reversed layout. Example at
        /// 150%: Left −20 is −30 px, so it moves 30/1.5 = 20 to Left 0. The right and top edges are
        /// not checked.
        /// </summary>
        private void LimitWindowInScreen(WinForms.Screen screen)
        {
            try
            {
                double dpiScaleX = 0;
                double dpiScaleY = 0;
                double sysDpiScalar = 96; //96 DPI represent this window is executed on a 100% scale monitor. 

                Rect window = new Rect(Left, Top, Width, Height);

                WinForms.Screen currentScreen = WinForms.Screen.FromHandle(WindowHandle);
                using (Graphics g = Graphics.FromHwnd(WindowHandle))
                {
                    dpiScaleX = g.DpiX / sysDpiScalar;
                    dpiScaleY = g.DpiY / sysDpiScalar;
                }

                double windowLeft = window.Left * dpiScaleX;
                double windowBottom = window.Bottom * dpiScaleY;

                double monitorLeft = currentScreen.WorkingArea.Left;
                double monitorBottom = currentScreen.WorkingArea.Bottom;

                if ((windowLeft) <= monitorLeft)
                {
                    int moveValue = (int)((monitorLeft - windowLeft) / dpiScaleX);
                    Left = Left + moveValue;

                    if (!isLayoutReverse)
                    {
                        SetWindowLayout(true);
                    }
                }
                else
                {
                    if (isLayoutReverse)
                    {
                        SetWindowLayout(false);
                    }
                }

                // The bottom check is skipped when either bottom is negative; otherwise the window
                // moves up by the overflow converted back to DIPs.
                if (windowBottom >= 0 && monitorBottom >= 0 && windowBottom > monitorBottom)
                {
                    Top = Top - (int)((windowBottom - monitorBottom) / dpiScaleY);
                }

            }
            catch (Exception err)
            {
                Log.Error($"[DisplayWidgetCenter::LimitWindowInScreen] Error: {err.ToString()}");
            }
        }

        /// <summary>
        /// Reversed puts the orb on the left and the bubbles 90 from the left edge, for a window
        /// pushed against the screen's left; normal puts the orb on the right and the bubbles at
        /// 17. AIDialogBorder keeps its current top margin. The grid is hidden while the margins
        /// change.
        /// </summary>
        private void SetWindowLayout(bool isReverse)
        {
            MainGrid.Visibility = Visibility.Hidden;
            if (isReverse)
            {
                imgDisplay.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                UserInputBorder.Margin = new Thickness(90, 24, 0, 0);
                CloseDialogBTN.Margin = new Thickness(74.5, 15, 0, 0);
                UserMessageBorder2.Margin = new Thickness(90, 24, 0, 0);
                AIDialogBorder.Margin = new Thickness(90, AIDialogBorder.Margin.Top, 0, 0);
            }
            else
            {
                imgDisplay.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                UserInputBorder.Margin = new Thickness(17, 24, 0, 0);
                CloseDialogBTN.Margin = new Thickness(0, 15, 0, 0);
                UserMessageBorder2.Margin = new Thickness(17, 24, 0, 0);
                AIDialogBorder.Margin = new Thickness(17, AIDialogBorder.Margin.Top, 0, 0);
            }

            isLayoutReverse = isReverse;
            MainGrid.Visibility = Visibility.Visible;

        }

        /// <summary>
        /// Unlike SetWindowLayout, this resets the top margin to 24 as well. For UserInputBorder it
        /// sets UserMessageBorder, not UserMessageBorder2.
        /// </summary>
        private void SetTargetBorderDefaultMargin(Border border, bool isReverse)
        {
            if (border == AIDialogBorder)
            {
                if (isReverse)
                {
                    AIDialogBorder.Margin = new Thickness(90, 24, 0, 0);
                }
                else
                {
                    AIDialogBorder.Margin = new Thickness(17, 24, 0, 0);
                }
            }

            else if (border == UserInputBorder)
            {
                if (isReverse)
                {
                    UserInputBorder.Margin = new Thickness(90, 24, 0, 0);
                    CloseDialogBTN.Margin = new Thickness(74.5, 15, 0, 0);
                    UserMessageBorder.Margin = new Thickness(90, 24, 0, 0);
                }
                else
                {
                    UserInputBorder.Margin = new Thickness(17, 24, 0, 0);
                    CloseDialogBTN.Margin = new Thickness(0, 15, 0, 0);
                    UserMessageBorder.Margin = new Thickness(17, 24, 0, 0);
                }
            }
        }

        /// <summary>
        /// Process the Agent’s response
        /// </summary>
        public void SetAgentResponseText(string text)
        {
            Action action = () =>
            {
                if (IsAiVisualMessage)
                {
                    AIDialogBorder.Visibility = Visibility.Visible;
                    UserMessageBorder2.Visibility = Visibility.Hidden;
                    AIDialogTextBlock.Text = text;
                    ResetAgentMessageHeightByMessageLength(text);
                    return;
                }

                if (isWaitForAgentReply)
                {
                    AIDialogBorder.Visibility = Visibility.Hidden;

                    string rawText = text;

                    if (UserMessageBorder2.Visibility == Visibility.Hidden)
                    {
                        UserMessageBorder2.Visibility = Visibility.Visible;
                    }

                    SetAgentReplyDialogPosition();

                    if (!string.IsNullOrEmpty(AgentMessageTextBlock.Markdown) && IsAIAgentMessage == true)
                    {
                        // Appends with a blank line, which Markdown reads as a new paragraph. The
                        // old text was already linked, and ToMarkdownWithAutoLink skips URLs that
                        // follow '(' or '[', so running it again does not wrap them twice.
                        string combinedMarkdown = AgentMessageTextBlock.Markdown + "\n\n" + rawText;
                        AgentMessageTextBlock.Markdown = ToMarkdownWithAutoLink(combinedMarkdown);
                        ResetAgentMessageHeightByMessageLengthNew(combinedMarkdown);
                    }
                    else
                    {
                        AgentMessageTextBlock.Markdown = ToMarkdownWithAutoLink(rawText);
                        ResetAgentMessageHeightByMessageLengthNew(rawText);
                    }
                }

                //Processing welcome string and Response Message
                if (isWelcomeString)
                {
                    AIDialogTextBlock.Text = "";
                    UserMessageBlock2.Text = "";

                    AgentMessageTextBlock.Markdown = string.Empty;
                    AIDialogBorder.Visibility = Visibility.Visible;
                    UserMessageBorder2.Visibility = Visibility.Hidden;
                    SetTargetBorderDefaultMargin(AIDialogBorder, isLayoutReverse);

                    AIDialogTextBlock.Text = text;
                    ResetAgentMessageHeightByMessageLength(text);
                    isWelcomeString = false;
                }

                // Bubble heights may have just changed, so the window is checked against the
                // screen edges again.
                WinForms.Screen screen = WinForms.Screen.FromHandle(WindowHandle);
                LimitWindowInScreen(screen);
            };
            Dispatcher.Invoke(action);

            // Queued after the UI update finishes, and also after the visual-mode early return, so
            // every response clears IsAIAgentProcessing about 1.5 s later.
            ThreadPool.QueueUserWorkItem(new WaitCallback((state) =>
            {
                ThreadToSetBackProcessingFlag();
            }));
        }

        /// <summary>
        /// Process the user’s message
        /// </summary>
        public void SetAgentUserText(string text)
        {
            Action action = () =>
            {
                UserMessageBlock2.Text = text;

                ResetUserMessageHeightByMessageLength(text);

                isUserInputShow = false;
                UserInputBorder.Visibility = Visibility.Hidden;
                UserMessageBorder2.Visibility = Visibility.Visible;
                MessageLine.Visibility = Visibility.Hidden;
                AgentMessageText.Visibility = Visibility.Hidden;
            };
            Dispatcher.Invoke(action);
        }

        /// <summary>
        /// Set to a new thread to control the front-end display status
        /// </summary>
        private void ThreadToSetBackProcessingFlag()
        {
            if (IsAIAgentProcessing == false)
            {
                return;
            }
            Thread.Sleep(1500);
            IsAIAgentProcessing = false;

        }
        #endregion


        /// <summary>
        /// Processing user input box dialog events
        /// </summary>
        private void InputTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            isWindowIdle = false;

            TextBox textBox = sender as TextBox;

            if (AIDialogBorder.Visibility == Visibility.Visible)
            {
                AIDialogBorder.Visibility = Visibility.Hidden;
            }

            if (e.Key == Key.Return)
            {
                if (textBox.Text == "")
                {
                    return;
                }
                AIDialogTextBlock.Text = string.Empty;
                AgentMessageTextBlock.Markdown = string.Empty;
                SendText(textBox);
                textBox.Clear();
                isWaitForAgentReply = true;

                //Close user input box
                isUserInputShow = false;
                UserInputBorder.Visibility = Visibility.Hidden;
                CloseDialogBTN.Visibility = Visibility.Hidden;

                //Close AI dialog box
                AIDialogBorder.Visibility = Visibility.Hidden;

                //Setting Dialog
                UserMessageBorder2.Visibility = Visibility.Hidden;

            }

            // KeyDown fires before a paste or cut changes the text, so the height is measured
            // again in a later dispatcher pass, after the change.
            if (e.Key == Key.V && ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control))
            {
                e.Handled = false;

                textBox.Dispatcher.BeginInvoke(new Action(() =>
                {
                    ResetTextBoxHeightByTextLength(textBox);
                }));
            }


            if (e.Key == Key.X && ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control))
            {
                e.Handled = false;

                textBox.Dispatcher.BeginInvoke(new Action(() =>
                {
                    ResetTextBoxHeightByTextLength(textBox);
                }));
            }

            // Measures the text as it is now, which does not yet include the character from this
            // key press.
            ResetTextBoxHeightByTextLength(textBox);
        }

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        private void SendText(TextBox textbox)
        {
            EnterPressed?.Invoke(textbox.Text);
        }

        /// <summary>
        /// Set the dialog position after Ai response
        /// </summary>
        private void SetAgentReplyDialogPosition()
        {
            MessageLine.Visibility = Visibility.Visible;
            AgentMessageText.Visibility = Visibility.Visible;

            MessageLine.Margin = new Thickness(MessageLine.Margin.Left, UserMessageLabel2.Height + 5, MessageLine.Margin.Right, MessageLine.Margin.Bottom);
            AgentMessageText.Margin = new Thickness(AgentMessageText.Margin.Left, MessageLine.Margin.Top + 10, AgentMessageText.Margin.Right, AgentMessageText.Margin.Bottom);
        }

        /// <summary>
        /// Calculate the height of the input box based on its text length
        /// </summary>
        private void ResetTextBoxHeightByTextLength(TextBox textBox)
        {
            if (textBox == null)
            {
                return;
            }

            double lineHeight = 36;

            textBox.Height = double.NaN;
            textBox.Measure(new Size(textBox.Width, double.PositiveInfinity));
            textBox.Height = textBox.DesiredSize.Height;

            if (textBox.Height < lineHeight)
            {
                textBox.Height = lineHeight;
            }

            UserInputBorder.Height = textBox.Height;
            MainGrid.Height = 184;
            Height = 184;

            if (textBox.Height <= lineHeight)
            {
                textBox.Padding = new Thickness(8, 6, 0, 0);
            }
            else
            {
                textBox.Padding = new Thickness(8, 4, 0, 0);
            }

            
        }

        /// <summary>
        /// Calculate the height of the user dialog based on the text length
        /// </summary>
        private void ResetUserMessageHeightByMessageLength(string text)
        {
            double lineHeight = 36;
            double dialogContentHeight = 0;
            double availableWidth = UserMessageBlock2.ActualWidth > 0
                ? UserMessageBlock2.ActualWidth
                : (UserMessageBlock2.Width > 0 ? UserMessageBlock2.Width : 280);

            UserMessageBlock2.Height = double.NaN;
            UserMessageBlock2.UpdateLayout();
            UserMessageBlock2.Measure(new Size(availableWidth, double.PositiveInfinity));
            dialogContentHeight = UserMessageBlock2.DesiredSize.Height;
            if (dialogContentHeight <= 0 || double.IsNaN(dialogContentHeight))
            {
                dialogContentHeight = MeasurePlainTextHeight(UserMessageBlock2, text, availableWidth);
            }

            double calculatedHeight = dialogContentHeight + 12;

            if (calculatedHeight <= lineHeight)
            {
                calculatedHeight = lineHeight;
            }

            UserMessageBlock2.Height = calculatedHeight;

            UserMessageLabel2.Height = UserMessageBlock2.Height;
            UserMessageBorder2.Height = UserMessageBlock2.Height;
            MainGrid.Height = 24 + UserMessageBorder2.Height;

            if (MainGrid.Height <= 84)
            {
                MainGrid.Height = 84;
            }

            Height = MainGrid.Height;
        }

        /// <summary>
        /// Calculate the height of the agent dialog based on the text length
        /// </summary>
        private void ResetAgentMessageHeightByMessageLength(string text)
        {
            double lineHeight = 36;
            double dialogContentHeight = 0;
            double availableWidth = AIDialogTextBlock.ActualWidth > 0
                ? AIDialogTextBlock.ActualWidth
                : (AIDialogTextBlock.Width > 0 ? AIDialogTextBlock.Width : 274);

            AIDialogTextBlock.Text = text;
            AIDialogText.Height = double.NaN;
            AIDialogTextBlock.Height = double.NaN;
            AIDialogTextBlock.UpdateLayout();
            AIDialogTextBlock.Measure(new Size(availableWidth, double.PositiveInfinity));
            dialogContentHeight = AIDialogTextBlock.DesiredSize.Height;
            if (dialogContentHeight <= 0 || double.IsNaN(dialogContentHeight))
            {
                dialogContentHeight = MeasurePlainTextHeight(AIDialogTextBlock, text, availableWidth);
            }
            double dialogExtraSpacing = AIDialogTextBlock.LineHeight > 0 ? Math.Max(6, AIDialogTextBlock.LineHeight * 0.3) : 8;
            double calculatedHeight = Math.Ceiling(dialogContentHeight + dialogExtraSpacing);

            if (calculatedHeight <= lineHeight)
            {
                calculatedHeight = lineHeight;
            }

            AIDialogText.Height = calculatedHeight;
            AIDialogBorder.Height = AIDialogText.Height;
            AIDialogTextBlock.Height = AIDialogText.Height;

            MainGrid.Height = 24 + UserMessageBorder.Height + 50 + AIDialogBorder.Height + 50;
            Height = MainGrid.Height;
        }

        /// <summary>
        /// Sizes the Markdown reply: measured height plus 30, at least 36, capped at half the
        /// screen height minus the header (label + 25). Example: 1080 px at 100% gives a cap of 540
        /// − 55 = 485 for a 30-high label. Content of 600 becomes 630, so the area is 485 high and
        /// scrolls.
        /// </summary>
        private void ResetAgentMessageHeightByMessageLengthNew(string text)
        {
            const double lineHeight = 36;
            double dialogContentHeight = 0;
            double availableWidth = GetAgentMessageMeasureWidth();

            AgentMessageTextBlock.Height = double.NaN;
            AgentMessageTextBlock.UpdateLayout();
            AgentMessageTextBlock.Measure(new Size(availableWidth, double.PositiveInfinity));
            dialogContentHeight = AgentMessageTextBlock.DesiredSize.Height;

            if (dialogContentHeight <= 0 || double.IsNaN(dialogContentHeight))
            {
                var plainText = StripMarkdownForMeasurement(text);
                dialogContentHeight = MeasurePlainTextHeight(AgentMessageTextBlock, plainText, availableWidth);
            }

            // Keep content text inset spacing but avoid over-allocating blank rows.
            double calculatedHeight = dialogContentHeight + 30;
            if (calculatedHeight <= lineHeight)
            {
                calculatedHeight = lineHeight;
            }

            double halfScreenHeightInDip = GetMaxHalfScreenHeightInDip();
            double headerHeight = UserMessageLabel2.Height + 25;
            double maxScrollHeight = halfScreenHeightInDip - headerHeight;
            if (maxScrollHeight < lineHeight)
            {
                maxScrollHeight = lineHeight;
            }

            bool shouldScroll = calculatedHeight > maxScrollHeight;
            AgentMessageTextBlock.Height = shouldScroll ? maxScrollHeight : calculatedHeight;
            AgentMessageTextBlock.VerticalScrollBarVisibility = shouldScroll ? ScrollBarVisibility.Auto : ScrollBarVisibility.Disabled;
            AgentMessageText.Height = AgentMessageTextBlock.Height;

            UserMessageBorder2.Height = UserMessageLabel2.Height + 25 + AgentMessageText.Height;
            MainGrid.Height = 24 + UserMessageBorder2.Height + 50;
            Height = MainGrid.Height;

            ScrollAgentMessageToBottom();
        }

        /// <summary>
        /// Background priority lets pending layout finish first, so ScrollToEnd sees the new
        /// content height of the viewer's inner ScrollViewer.
        /// </summary>
        private void ScrollAgentMessageToBottom()
        {
            AgentMessageTextBlock.Dispatcher.BeginInvoke(new Action(() =>
            {
                AgentMessageTextBlock.UpdateLayout();
                var scrollViewer = FindVisualChild<ScrollViewer>(AgentMessageTextBlock);
                if (scrollViewer != null)
                {
                    scrollViewer.ScrollToEnd();
                }
            }), DispatcherPriority.Background);
        }

        /// <summary>
        /// Depth-first search that returns the first match in visual-tree order, or null when the
        /// parent is null or nothing matches.
        /// </summary>
        private static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
            {
                return null;
            }

            int childCount = System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childCount; i++)
            {
                var child = System.Windows.Media.VisualTreeHelper.GetChild(parent, i);
                if (child is T match)
                {
                    return match;
                }

                var nested = FindVisualChild<T>(child);
                if (nested != null)
                {
                    return nested;
                }
            }

            return null;
        }

        /// <summary>
        /// Falls back from ActualWidth to Width, to the container's Width, and to 300, skipping any
        /// value that is zero, negative or NaN.
        /// </summary>
        private double GetAgentMessageMeasureWidth()
        {
            double actualWidth = AgentMessageTextBlock.ActualWidth;
            if (actualWidth <= 0 || double.IsNaN(actualWidth))
            {
                actualWidth = AgentMessageTextBlock.Width;
            }

            if (actualWidth <= 0 || double.IsNaN(actualWidth))
            {
                actualWidth = AgentMessageText.Width;
            }

            if (actualWidth <= 0 || double.IsNaN(actualWidth))
            {
                actualWidth = 300;
            }

            return actualWidth;
        }

        /// <summary>
        /// Measures text with FormattedText using the element's own font, brush and DPI, wrapped at
        /// the width minus horizontal padding. If the padding leaves no room, it uses the full
        /// width instead. Returns 36 for blank text, a null element, or an element that is neither
        /// TextBlock nor Control. The result includes vertical padding.
        /// </summary>
        private double MeasurePlainTextHeight(DependencyObject targetElement, string text, double availableWidth)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return 36;
            }

            double pixelsPerDip = VisualTreeHelper.GetDpi(this).PixelsPerDip;
            if (targetElement is null)
            {
                return 36;
            }

            Thickness padding;
            FontFamily fontFamily;
            FontStyle fontStyle;
            FontWeight fontWeight;
            FontStretch fontStretch;
            double fontSize;
            Brush foreground;

            if (targetElement is TextBlock textBlock)
            {
                padding = textBlock.Padding;
                fontFamily = textBlock.FontFamily;
                fontStyle = textBlock.FontStyle;
                fontWeight = textBlock.FontWeight;
                fontStretch = textBlock.FontStretch;
                fontSize = textBlock.FontSize;
                foreground = textBlock.Foreground;
            }
            else if (targetElement is Control control)
            {
                padding = control.Padding;
                fontFamily = control.FontFamily;
                fontStyle = control.FontStyle;
                fontWeight = control.FontWeight;
                fontStretch = control.FontStretch;
                fontSize = control.FontSize;
                foreground = control.Foreground;
            }
            else
            {
                return 36;
            }

            double maxTextWidth = availableWidth - padding.Left - padding.Right;
            if (maxTextWidth <= 0)
            {
                maxTextWidth = availableWidth;
            }

            var typeface = new Typeface(fontFamily, fontStyle, fontWeight, fontStretch);
            var formattedText = new FormattedText(
                text,
                CultureInfo.CurrentUICulture,
                FlowDirection.LeftToRight,
                typeface,
                fontSize,
                foreground,
                pixelsPerDip)
            {
                MaxTextWidth = maxTextWidth,
                Trimming = TextTrimming.None,
                TextAlignment = TextAlignment.Left
            };

            return formattedText.Height + padding.Top + padding.Bottom;
        }

        /// <summary>
        /// Returns half the working-area height converted to DIPs. Example: 2160 px at 192 DPI
        /// gives scale 2, so 1080 DIP and 540. If no screen is found or an exception is thrown, it
        /// returns 540. When WindowHandle is not set yet it asks the interop helper for one.
        /// </summary>
        private double GetMaxHalfScreenHeightInDip()
        {
            try
            {
                WinForms.Screen screen = WinForms.Screen.FromHandle(WindowHandle);
                if (screen == null)
                {
                    return 540;
                }

                double dpiScaleY = 1;
                var windowHandle = WindowHandle;
                if (windowHandle == IntPtr.Zero)
                {
                    var helper = new WindowInteropHelper(this);
                    windowHandle = helper.Handle;
                }

                using (Graphics g = Graphics.FromHwnd(windowHandle))
                {
                    dpiScaleY = g.DpiY / 96.0;
                }

                if (dpiScaleY <= 0)
                {
                    dpiScaleY = 1;
                }

                return screen.WorkingArea.Height / dpiScaleY / 2.0;
            }
            catch (Exception e)
            {
                Log.Error($"[DisplayWidgetCenter::GetMaxHalfScreenHeightInDip] Error: {e.ToString()}");
                return 540;
            }
        }

        private static string StripMarkdownForMeasurement(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }

            var withoutInlineLink = Regex.Replace(text, @"\[([^\]]+)\]\(([^\)]+)\)", "$1");
            return Regex.Replace(withoutInlineLink, @"[*_`>#-]", string.Empty);
        }

        [Obsolete("Use MeasurePlainTextHeight() with FormattedText for locale-aware measurement instead. This method uses fixed 27-char assumption which fails for CJK/German.")]
        private int CalculateLineCount(string content)
        {
            int totalLines = 0;
            int maxLineLength = 27;

            string[] lines = content.Split(new[] { '\n' }, StringSplitOptions.None);

            foreach (string line in lines)
            {
                int lineLength = line.Length;
                int lineCount = lineLength / maxLineLength + (lineLength % maxLineLength != 0 ? 1 : 0);
                totalLines += lineCount;
            }

            if (totalLines == 0)
            {
                totalLines = 1;
            }

            int welcomeTextLine = 1;
            return totalLines + welcomeTextLine;
        }

        #region Button event
        /// <summary>
        /// Start recording
        /// </summary>
        private void Recording_Click(object sender, RoutedEventArgs e)
        {
            isStartRecording = true;

            UserMessageBlock.Text = "";
            UserMessageBlock2.Text = "";

            RecordingBTN.Visibility = Visibility.Hidden;
            RecordingImage.Visibility = Visibility.Visible;
            StopRecordingBTN.Visibility = Visibility.Visible;

            countdownframeIndex = 0;
            CountDownTime.Start();

            ButtonClicked?.Invoke(isStartRecording);

            SetAnalysisBallBehavior(AnalysisUIStatus.Listening, 0);
        }

        /// <summary>
        /// Stop recording
        /// </summary>
        private void StopRecording_Click(object sender, RoutedEventArgs e)
        {
            UserInputText.Clear();
            AIDialogTextBlock.Text = string.Empty;
            AgentMessageTextBlock.Markdown = string.Empty;
            UserMessageBlock2.Text = string.Empty;

            isUserInputShow = false;
            isStartRecording = false;
            isWaitForAgentReply = true;

            RecordingBTN.Visibility = Visibility.Visible;
            RecordingImage.Visibility = Visibility.Hidden;
            StopRecordingBTN.Visibility = Visibility.Hidden;
            
            //Close user input box
            
            CloseDialogBTN.Visibility = Visibility.Hidden;

            UserInputBorder.Visibility = Visibility.Hidden;
            UserMessageBorder2.Visibility = Visibility.Hidden;
            AIDialogBorder.Visibility = Visibility.Hidden;
            CountDownTime.Stop();
            
            ButtonClicked?.Invoke(isStartRecording);

            SetAnalysisBallBehavior(AnalysisUIStatus.Activate, 0);
        }

        /// <summary>
        /// Does the same stop on the UI thread for callers on other threads, but leaves the input
        /// box text as it is and raises no ButtonClicked event.
        /// </summary>
        public void StopRecordingProcess()
        {
            Action action = () =>
            {
                AIDialogTextBlock.Text = string.Empty;
                AgentMessageTextBlock.Markdown = string.Empty;
                UserMessageBlock2.Text = string.Empty;

                isUserInputShow = false;
                isStartRecording = false;
                isWaitForAgentReply = true;

                RecordingBTN.Visibility = Visibility.Visible;
                RecordingImage.Visibility = Visibility.Hidden;
                StopRecordingBTN.Visibility = Visibility.Hidden;

                //Close user input box

                CloseDialogBTN.Visibility = Visibility.Hidden;

                UserInputBorder.Visibility = Visibility.Hidden;
                UserMessageBorder2.Visibility = Visibility.Hidden;
                AIDialogBorder.Visibility = Visibility.Hidden;
                CountDownTime.Stop();

                SetAnalysisBallBehavior(AnalysisUIStatus.Activate, 0);
            };
            Dispatcher.Invoke(action);
        }


        /// <summary>
        /// Execute when cursor leaves the window
        /// </summary>
        private void MainGrid_MouseLeave(object sender, MouseEventArgs e)
        {
            isWindowIdle = true;
            if (CloseDialogBTN.Visibility == Visibility.Visible)
            {
                CloseDialogBTN.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Execute when cursor enter the window
        /// </summary>
        private void MainGrid_MouseEnter(object sender, MouseEventArgs e)
        {
            isWindowIdle = false;
        }

        private void InputText_MouseEnter(object sender, MouseEventArgs e)
        {
            CloseDialogBTN.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Discards the typed text and closes the input box without sending anything.
        /// </summary>
        private void CloseDialog_Click(object sender, RoutedEventArgs e)
        {
            UserInputText.Clear();
            isUserInputShow = false;
            UserInputBorder.Visibility = Visibility.Hidden;
            CloseDialogBTN.Visibility = Visibility.Hidden;
        }

        #endregion

        private void AIDialogBorder_MouseLeftButtonDown (object sender, MouseButtonEventArgs e)
        {
        }

        private void AIInputText_MouseEnter(object sender, MouseEventArgs e)
        {

        }

        private static string ToMarkdownWithAutoLink(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return string.Empty;
            }

            var normalizedText = NormalizeMarkdownStrongSyntax(text);

            return Regex.Replace(
                normalizedText,
                @"https?://[^\s<>()\[\]]+",
                m => m.Index > 0 && normalizedText[m.Index - 1] == '('
                    ? m.Value
                    : m.Index > 0 && normalizedText[m.Index - 1] == '['
                        ? m.Value
                        : $"[{m.Value}]({m.Value})",
                RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Trims spaces inside each ** pair, so "** bold **" becomes "**bold**". The lazy match
        /// pairs each opener with the nearest closer, and Singleline lets a pair span line breaks.
        /// </summary>
        private static string NormalizeMarkdownStrongSyntax(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }

            return Regex.Replace(
                text,
                @"\*\*\s*(.+?)\s*\*\*",
                m => $"**{m.Groups[1].Value.Trim()}**",
                RegexOptions.Singleline);
        }

        /// <summary>
        /// Opens only http/https links in the default browser through the shell, and marks the
        /// event handled only then; other links are left unhandled. Failures are logged.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            try
            {
                if (!TryGetWebUri(e.Uri?.OriginalString, out Uri webUri))
                {
                    return;
                }

                Process.Start(new ProcessStartInfo(webUri.AbsoluteUri)
                {
                    UseShellExecute = true
                });
                e.Handled = true;
            }
            catch (Exception ex)
            {
                Serilog.Log.Error($"[DisplayWidgetCenter::Hyperlink_RequestNavigate] Error: {ex.ToString()}");
            }
        }

        /// <summary>
        /// Same filter and launch as the routed handler, for links reported through MdXaml's
        /// callback.
        /// </summary>
        private void MdXamlHyperLinkClicked(string url)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(url))
                {
                    return;
                }

                if (!TryGetWebUri(url, out Uri webUri))
                {
                    return;
                }

                Process.Start(new ProcessStartInfo(webUri.AbsoluteUri)
                {
                    UseShellExecute = true
                });
            }
            catch (Exception ex)
            {
                Serilog.Log.Error($"[DisplayWidgetCenter::MdXamlHyperLinkClicked] Error: {ex.ToString()}");
            }
        }

        /// <summary>
        /// Accepts only a trimmed, absolute URI with the http or https scheme; on any other input
        /// it returns false with uri left null.
        /// </summary>
        private static bool TryGetWebUri(string url, out Uri uri)
        {
            uri = null;
            if (string.IsNullOrWhiteSpace(url) || !Uri.TryCreate(url.Trim(), UriKind.Absolute, out Uri parsed))
            {
                return false;
            }

            if (parsed.Scheme != Uri.UriSchemeHttp && parsed.Scheme != Uri.UriSchemeHttps)
            {
                return false;
            }

            uri = parsed;
            return true;
        }
    }
}
