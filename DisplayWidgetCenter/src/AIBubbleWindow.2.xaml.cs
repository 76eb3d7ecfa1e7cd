/*
 * Drives a borderless, transparent floating orb window that plays PNG frame sequences and hosts a
 * small chat-style dialog for an AI agent. A dispatcher timer steps through a frame sequence
 * chosen by the static BubbleUIStatus. SetAnalysisBallBehavior sets that status and the tick rate,
 * and UpdateImage itself moves the orb on at set frames: opening to idle, closing to hidden, and
 * scale-up back to normal. A one-second checker dims and shrinks the orb while the mouse stays
 * outside it, and a second timer plays a countdown sequence while recording. Dragging the orb
 * picks a target monitor from shared cursor lists and raises MouseReleased. Agent and mode
 * messages arrive through public methods that run on the dispatcher and resize the borders and the
 * window to fit the text.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Serilog;
using System.Drawing;
using System.Windows.Controls;
using DisplayIpc;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// AIBubbleWindow.xaml 的互動邏輯
    /// </summary>
    public partial class AIBubbleWindow : Window
    {
        private static AIBubbleWindow _instance;
        // 使用單例模式確保全局只有一個窗口實例
        public static AIBubbleWindow GetInstance()
        {
            // Lazily creates the single shared window on the first call, and every later call
            // returns that same object. Because a WPF window is tied to the thread that creates
            // it, the first call has to come from a thread that can own a window.
            if (_instance == null)
            {
                _instance = new AIBubbleWindow();
            }
            return _instance;
        }
        /// <summary>
        /// UI states that decide which frame sequence UpdateImage loads and how
        /// SetAnalysisBallBehavior sets the tick interval.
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
            ProcessingEnd,
        }

        /// <summary>
        /// Target sizes for SetImageZoom, which maps them to 67.2, 84 and 116, each divided by the
        /// base of 84.
        /// </summary>
        public enum BallSize
        {
            small,
            Normal,
            big
        }
        /// <summary>
        /// Shared static flags: these two choose which path SetAgentResponseText takes, and the
        /// others gate clicks and the idle threshold.
        /// </summary>
        public static bool IsAiVisualMessage = false;
        public static bool IsAIAgentMessage = false;
        public static bool IsAIAgentEnable = false;
        public static bool IsAIVisualShow = false;
        public static bool IsAIAgentProcessing = false;
        /// <summary>
        /// Native handle filled in by Window_SourceInitialized; it stays IntPtr.Zero until the
        /// window's native handle is created.
        /// </summary>
        public static IntPtr WindowHandle = IntPtr.Zero;
        /// <summary>
        /// Model name and handle of the monitor chosen by the last drop, reset before each search
        /// in CheckMouseLeftButtonUpEvent.
        /// </summary>
        private string targetModelName = "";
        /// <summary>
        /// Last accepted monitor model name; CheckMouseLeftButtonUpEvent compares against it to
        /// skip a repeat announcement and to snap back when a drop hits no known monitor.
        /// </summary>
        private string previousModelName = "";
        private IntPtr targetHandle = IntPtr.Zero;
        /// <summary>
        /// Window position in WPF units, truncated to int, recorded after each drag and by
        /// SetWindowPositionToTargetMonitor; a click is detected when the position after DragMove
        /// still equals it.
        /// </summary>
        private System.Drawing.Point previousPosition;
        private bool isUserInputShow = false;
        private bool isStartRecording = false;
        private bool isLayoutReverse = false;
        private bool isWelComeString = true;
        private bool isWaitForAgentReply = false;
        /// <summary>
        /// Set on MainGrid mouse leave and cleared on mouse enter or key press; the idle checker
        /// counts seconds only while it is true.
        /// </summary>
        private bool isWindowIdle = false;
        /// <summary>
        /// True while the orb is dimmed and shrunk by the idle checker, so the dim and restore
        /// steps each run once per transition.
        /// </summary>
        private bool isImageIdle = false;
        /// <summary>
        /// Set when ScalarUp starts; UpdateImage clears it and returns to Normal size once
        /// frameIndex reaches imageChangeIndex.
        /// </summary>
        private bool isImageSizeChanged = false;
        /// <summary>
        /// Set when AIVisualSet starts; UpdateImage clears it and moves on to ScalarUp once
        /// frameIndex reaches imageChangeIndex.
        /// </summary>
        private bool isAIVisualSetChanged = false;
        /// <summary>
        /// Name of the last announced mode, so a repeated report of the same mode shows no new
        /// message.
        /// </summary>
        private string aiVisualMode = "";

        /// <summary>
        /// Seconds counted by the idle checker while the mouse is outside; the orb dims once this
        /// passes maxIdleCount, which is 6 when AI Visual is shown and 10 otherwise.
        /// </summary>
        private uint idleCount = 0;
        private uint maxIdleCount = 10;
        /// <summary>
        /// Current frame of the main sequence, in 0..71; it wraps at totalFrames.
        /// </summary>
        private int frameIndex = 0;
        private int countdownframeIndex = 0;
        /// <summary>
        /// Frame at which UpdateImage ends a pending ScalarUp or AIVisualSet phase, always in
        /// 1..71.
        /// </summary>
        private int imageChangeIndex = 0;
        /// <summary>
        /// Current main tick interval in milliseconds; it is rewritten by most state changes and by
        /// SetUISpeedAndStyle.
        /// </summary>
        private double frameTime = 41.67; // 幀間隔，根據 24fps 設置
        private double countdownframeTime = 41.67; // 幀間隔，根據 24fps 設置
        /// <summary>
        /// Default interval: 69.45 ms is about 14.4 frames per second. Activate, ScalarUp and
        /// AIVisualSet divide it by 10, 2 and 20, and the dimmed state doubles it.
        /// </summary>
        private readonly double frameSpeed = 69.45; // 設置 69 幀間隔
        /// <summary>
        /// Frame counts: the main and listening loops wrap at 72, opening ends after 24 frames,
        /// closing after 36, and the countdown stops advancing at index 239.
        /// </summary>
        private readonly int totalFrames = 72;
        private readonly int openTotalFrames = 24;
        private readonly int closeTotalFrames = 36;
        private readonly int countdownTotalFrames = 239;
        /// <summary>
        /// Each path takes the frame index through {0:D5}, which pads it to five digits, so frame 7
        /// loads file number 00007.
        /// </summary>
        private readonly string imagePath = "pack://application:,,,/UIContent/AnalysisOrbImage/Images_120x120/Bubble_Slow_test_{0:D5}.png";
        private readonly string imagePathListening = "pack://application:,,,/UIContent/AnalysisOrbImage/Listening_120x120/Wake_WaveLoop_{0:D5}.png";
        private readonly string imagePathOpening = "pack://application:,,,/UIContent/AnalysisOrbImage/Opening _120x120/01_Bubble_Opening_{0:D5}.png";
        private readonly string imagePathClose = "pack://application:,,,/UIContent/AnalysisOrbImage/Closing_120x120/Close_1.12_{0:D5}.png";
        private readonly string imagePathCountDown = "pack://application:,,,/UIContent/AnalysisOrbImage/audio track_Circle_120x120/audio track_Circle_250515_{0:D5}.png";
        /// <summary>
        /// Static, so it is shared by every instance, while the frame counters are per instance.
        /// </summary>
        private static AnalysisUIStatus BubbleUIStatus = AnalysisUIStatus.ShowUp;

        /// <summary>
        /// Raised with the newly chosen monitor's model name and handle after a drag lands on a
        /// different supported monitor.
        /// </summary>
        public delegate void MouseReleasedEventHandler(string modelName, IntPtr ptr);
        public event MouseReleasedEventHandler MouseReleased;
        /// <summary>
        /// Raised with the typed text when Enter is pressed on a non-empty input box.
        /// </summary>
        public delegate void EnterPressedEventHandler(string text);
        public event EnterPressedEventHandler EnterPressed;
        /// <summary>
        /// Raised with true when recording starts from the button and false when the stop button is
        /// clicked.
        /// </summary>
        public delegate void ButtonClickedEventHandler(bool isStart);
        public event ButtonClickedEventHandler ButtonClicked;

        /// <summary>
        /// Main frame timer, the countdown timer and the one-second idle checker. Each Tick handler
        /// runs on the dispatcher thread.
        /// </summary>
        public System.Windows.Threading.DispatcherTimer Time;
        public System.Windows.Threading.DispatcherTimer CountDownTime;
        public System.Windows.Threading.DispatcherTimer IdleTime;

        public AIBubbleWindow()
        {
            InitializeComponent();
            Background = System.Windows.Media.Brushes.Transparent;
            AllowsTransparency = true;
            WindowStyle = System.Windows.WindowStyle.None;
            // All three timers are created here but none is started; Time starts after the first
            // drag of the orb, and CountDownTime starts when recording begins.
            StartAnimation();
            StartCountDownAnimation();
            StartIdleStatusChecker();
        }
        /// <summary>
        /// Stops all three timers and drops the references so no further ticks reach this window.
        /// </summary>
        public void WindowClosed()
        {
            if (Time != null)
            {
                Time.Stop();
                Time = null;
            }
            if (IdleTime != null)
            {
                IdleTime.Stop();
                IdleTime = null;
            }
            if (CountDownTime != null)
            {
                CountDownTime.Stop();
                CountDownTime = null;
            }
        }
        /// <summary>
        /// Captures the native handle once it exists; screen lookups and DPI reads in the
        /// positioning code depend on it.
        /// </summary>
        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            var hwnd = new WindowInteropHelper(this);
            WindowHandle = hwnd.Handle;
        }

        private void StartAnimation()
        {
            Time = new System.Windows.Threading.DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(frameTime)
            };
            // Each tick loads one frame, so the animation speed equals the Interval that state
            // changes write.
            Time.Tick += (s, e) => UpdateImage();
        }

        /// <summary>
        /// Loads the frame for the current state, advances frameIndex, then checks the frame-based
        /// transitions in a fixed order. The wrap at 72 returns first, so none of the later checks
        /// ever sees frame 0.
        /// </summary>
        private void UpdateImage()
        {
            // Listening, ShowUp and ProcessingEnd each have their own sequence. Every other state,
            // including Activate, AIVisualSet and the scale states, uses the slow bubble loop.
            var _imagePath = "";
            if (BubbleUIStatus == AnalysisUIStatus.Listening)
            {
                _imagePath = string.Format(imagePathListening, frameIndex);
            }
            else if (BubbleUIStatus == AnalysisUIStatus.ShowUp)
            {
                _imagePath = string.Format(imagePathOpening, frameIndex);
            }
            else if (BubbleUIStatus == AnalysisUIStatus.ProcessingEnd)
            {
                _imagePath = string.Format(imagePathClose, frameIndex);
            }
            else
            {
                _imagePath = string.Format(imagePath, frameIndex);
            }
            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.UriSource = new Uri(_imagePath, UriKind.Absolute);
            bitmap.EndInit();

            imgDisplay.Source = bitmap;

            // The index advances after the image is set, so the checks below compare against the
            // next frame to be shown.
            frameIndex++;
            if (frameIndex >= totalFrames)
            {
                frameIndex = 0;
                return;
            }

            // The opening sequence plays frames 0 to 23; once the index reaches 24 the orb
            // switches to Idle. Idle keeps counting from 24 in the bubble loop without resetting.
            if (BubbleUIStatus == AnalysisUIStatus.ShowUp && frameIndex >= openTotalFrames)
            {
                SetAnalysisBallBehavior(AnalysisUIStatus.Idle, 0);
                return;
            }

            // The closing sequence plays frames 0 to 35, then the timer stops and the window
            // hides. A new ShowUp resets frameIndex, but the timer must be started again.
            if (BubbleUIStatus == AnalysisUIStatus.ProcessingEnd && frameIndex >= closeTotalFrames)
            {
                Time.Stop();
                Hide();
                return;
            }
            // Ends the ScalarUp phase: it shrinks the orb back, clears the flag before calling
            // Idle, and only then can Idle restore the default interval, because Idle skips that
            // step while the flag is set.
            if (isImageSizeChanged && frameIndex == imageChangeIndex)
            {
                SetImageZoom(BallSize.Normal);
                isImageSizeChanged = false;
                SetAnalysisBallBehavior(AnalysisUIStatus.Idle, 0);
                return;
            }
            // Ends the fast AIVisualSet spin by starting ScalarUp. ScalarUp sets its own target 30
            // frames ahead, so the orb grows, spins at half interval, and then returns to Normal
            // and Idle.
            if (isAIVisualSetChanged && frameIndex == imageChangeIndex)
            {
                isAIVisualSetChanged = false;
                SetAnalysisBallBehavior(AnalysisUIStatus.ScalarUp, 0);
            }
        }
        /// <summary>
        /// The countdown runs at about 24 frames per second and is started only by Recording_Click.
        /// </summary>
        private void StartCountDownAnimation()
        {
            CountDownTime = new System.Windows.Threading.DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(countdownframeTime)
            };
            CountDownTime.Tick += (s, e) => CountDownImage();
        }
        /// <summary>
        /// Advances through the countdown frames once, with no looping. When the end is reached the
        /// index is held at 239, so the same last frame is reloaded on every later tick until the
        /// timer stops.
        /// </summary>
        private void CountDownImage()
        {
            var _imagePath = string.Format(imagePathCountDown, countdownframeIndex);

            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.UriSource = new Uri(_imagePath, UriKind.Absolute);
            bitmap.EndInit();

            RecordingImage.Source = bitmap;

            countdownframeIndex++;
            if (countdownframeIndex >= countdownTotalFrames)
            {
                countdownframeIndex = countdownTotalFrames;
            }
        }
        /// <summary>
        /// Runs on the dispatcher, so callers on any thread may use it. Dispatcher.Invoke blocks
        /// the caller until the text is set.
        /// </summary>
        public void SetAgentReadyString()
        {
            Action action = () =>
            {
                AIDialogTextBlock.Text = "Welcome to AI Voice Control";
            };
            this.Dispatcher.Invoke(action);
        }
        public void SetAIDialogTextEmpty()
        {
            Action action = () =>
            {
                AIDialogTextBlock.Text = string.Empty;
                UserMessageBlock2.Text = string.Empty;
                AgentessageTextBlock.Text = string.Empty;
            };
            this.Dispatcher.Invoke(action);
        }
        /// <summary>
        /// Returns the dialog to its first-message state. The next SetAgentResponseText then takes
        /// the welcome path, which clears all texts and shows a single-line AI dialog.
        /// </summary>
        public void SetImageToInitial()
        {
            isWelComeString = true;
            isUserInputShow = false;
            isWaitForAgentReply = false;
            AIDialogBorder.Visibility = Visibility.Hidden;
            MessageLine.Visibility = Visibility.Hidden;
            AgentMessageText.Visibility = Visibility.Hidden;
            UserInputBorder.Visibility = Visibility.Hidden;
            CloseDialogBTN.Visibility = Visibility.Hidden;
            UserMessageBorder2.Visibility = Visibility.Hidden;
            // The 36-unit height and 5-unit top padding match the single-line minimum that
            // ResetAgentMessageHeightByMessageLength keeps.
            AIDialogBorder.Height = 36;
            AIDialogText.Height = AIDialogBorder.Height;
            AIDialogTextBlock.Height = AIDialogBorder.Height;
            AIDialogTextBlock.Padding = new Thickness(0, 5, 0, 0);
            UserMessageBlock2.Height = UserMessageBorder2.Height;
            UserMessageBlock2.Padding = new Thickness(4, 5, 0, 0);
            // Keeps the AI dialog on the correct side when the layout is reversed, which happens
            // when the window is pushed against the screen's left edge.
            SetTargetBorderDefaultMargin(AIDialogBorder, isLayoutReverse);
        }

        /// <summary>
        /// A speed of 0 means the default frameSpeed; any other value is taken directly as the
        /// interval in milliseconds.
        /// </summary>
        public void SetUISpeedAndStyle(double speed, uint style)
        {
            if (speed == 0)
            {
                frameTime = frameSpeed;
            }
            else
            {
                frameTime = speed;
            }
            Time.Interval = TimeSpan.FromMilliseconds(frameTime);
        }

        #region AI Visual Process
        /// <summary>
        /// Sets the shared state that UpdateImage reads, then adjusts the frame index, interval and
        /// zoom for it. The speed argument sets frameTime first, but most cases overwrite it. In
        /// the cases that don't write Time.Interval (ScalarNormal, ScalarDown, Set), the new
        /// frameTime has no effect until a later change writes the interval.
        /// </summary>
        public void SetAnalysisBallBehavior(AnalysisUIStatus uiStatus, double speed)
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
            // Must run on the dispatcher thread, because most cases touch Time or, through
            // SetImageZoom, UI objects. UpdateImage and the click handlers call it from there.
            switch (uiStatus)
            {
                case AnalysisUIStatus.ShowUp:
                    // Restarts the opening sequence at full opacity with about 24 frames per
                    // second, whatever speed was passed.
                    frameIndex = 0;
                    MainGrid.Opacity = 1.0;
                    frameTime = 41.67;
                    Time.Interval = TimeSpan.FromMilliseconds(frameTime);
                    break;
                case AnalysisUIStatus.Activate:
                    // 69.45 / 10 gives a 6.945 ms interval: a fast spin while the agent works.
                    frameTime = frameSpeed / 10;
                    Time.Interval = TimeSpan.FromMilliseconds(frameTime);
                    break;
                case AnalysisUIStatus.Idle:
                case AnalysisUIStatus.Deactivate:
                    // During a pending ScalarUp, the faster half interval is kept until
                    // UpdateImage reaches the target frame and calls Idle again with the flag
                    // cleared.
                    if (!isImageSizeChanged)
                    {
                        frameTime = frameSpeed;
                        Time.Interval = TimeSpan.FromMilliseconds(frameTime);
                    }
                    break;
                case AnalysisUIStatus.ScalarUp:
                    isImageSizeChanged = true;
                    // The target frame wraps at totalFrames, as frameIndex does, into 1..71, since
                    // frame 0 is never checked. Example: frameIndex 50 gives 80 - 72 = 8, reached
                    // 30 ticks later (22 ticks to the wrap, then 8).
                    imageChangeIndex = frameIndex + 30;
                    if (imageChangeIndex >= totalFrames)
                    {
                        imageChangeIndex = Math.Max(1, imageChangeIndex - totalFrames);
                    }
                    // Half the default interval: about 34.7 ms per frame while the orb is enlarged
                    // to 116/84, roughly 1.38 times its size.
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
                case AnalysisUIStatus.AIVisualSet:
                    isAIVisualSetChanged = true;
                    // Same wrap as ScalarUp, but 40 frames ahead. For example, frameIndex 50 gives
                    // 90 - 72 = 18. At frameSpeed / 20, about 3.5 ms per frame, this phase passes
                    // quickly before ScalarUp takes over.
                    imageChangeIndex = frameIndex + 40;
                    if (imageChangeIndex >= totalFrames)
                    {
                        imageChangeIndex = Math.Max(1, imageChangeIndex - totalFrames);
                    }
                    frameTime = frameSpeed / 20;
                    Time.Interval = TimeSpan.FromMilliseconds(frameTime);
                    break;
                // Restarts at frame 0 so the listening wave loop begins from its first image.
                case AnalysisUIStatus.Listening:
                    frameIndex = 0;
                    frameTime = frameSpeed;
                    Time.Interval = TimeSpan.FromMilliseconds(frameTime);
                    break;
                // Restarts at frame 0 so the whole 36-frame closing sequence plays before
                // UpdateImage hides the window.
                case AnalysisUIStatus.ProcessingEnd:
                    frameIndex = 0;
                    frameTime = 41.67;
                    Time.Interval = TimeSpan.FromMilliseconds(frameTime);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Animates the orb's scale from 1.0 to the chosen size over three seconds. 84 is the
        /// normal size, so Normal targets 1.0, small 0.8 and big about 1.381. Each animation starts
        /// from 1.0, whatever the current scale is.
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
                scalar = 84;
            }
            else if (size == BallSize.big)
            {
                scalar = 116;
            }
            Action action = () => {
                // X and Y use equal animations, so the orb keeps its aspect ratio.
                DoubleAnimation scaleXIn = new DoubleAnimation
                {
                    From = 1.0,
                    To = scalar / 84,
                    Duration = new Duration(TimeSpan.FromSeconds(3))
                };
                DoubleAnimation scaleYIn = new DoubleAnimation
                {
                    From = 1.0,
                    To = scalar / 84,
                    Duration = new Duration(TimeSpan.FromSeconds(3))
                };

                // 設置ScaleTransform的動畫
                ScaleTransform scaleTransform = (imgDisplay.RenderTransform as ScaleTransform);
                // This needs the orb image's RenderTransform to be a ScaleTransform.
                // BeginAnimation replaces any running animation on the same property.
                scaleTransform.BeginAnimation(ScaleTransform.ScaleXProperty, scaleXIn);
                scaleTransform.BeginAnimation(ScaleTransform.ScaleYProperty, scaleYIn);
            };
            // Invoke lets the idle checker call this from the dispatcher thread. Called from the
            // dispatcher itself, it runs at once.
            this.Dispatcher.Invoke(action);
        }
        /// <summary>
        /// Ticks once per second. Each tick hands the idle bookkeeping to a worker task, and that
        /// task returns to the dispatcher only for UI changes.
        /// </summary>
        private void StartIdleStatusChecker()
        {
            // 設置計時器
            IdleTime = new System.Windows.Threading.DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(1)
            };
            IdleTime.Tick += (s, e) => SetWindowIdleStatus();
        }
        /// <summary>
        /// Counts idle seconds on a worker task and switches the orb between normal and dimmed. For
        /// example, with the mouse outside and the status at Idle, idleCount reaches 11 after
        /// eleven ticks. That is more than the limit of 10, so the orb shrinks to 0.8, runs at half
        /// speed, fades to 40% opacity and hides every dialog.
        /// </summary>
        public void SetWindowIdleStatus()
        {
            Task.Run(() =>
            {
                // The limit is chosen on every tick, so showing AI Visual shortens the wait to 6
                // ticks right away.
                if (IsAIVisualShow)
                {
                    maxIdleCount = 6;
                }
                else
                {
                    maxIdleCount = 10;
                }
                // The count rises only while the mouse is outside MainGrid. Any entry resets it
                // and undoes a dim.
                if (isWindowIdle)
                {
                    idleCount++;
                }
                else
                {
                    idleCount = 0;
                    // Restore path: on the first tick after the mouse returns, the default speed,
                    // full opacity and Normal size come back, and isImageIdle is cleared so a
                    // later dim can happen again.
                    if (isImageIdle)
                    {
                        isImageIdle = false;
                        this.Dispatcher.Invoke(() =>
                        {
                            frameTime = frameSpeed;
                            Time.Interval = TimeSpan.FromMilliseconds(frameTime);
                            MainGrid.Opacity = 1.0;
                            SetImageZoom(BallSize.Normal);
                        });
                    }
                }
                // Only the Idle state can count toward dimming. Listening, activity, scaling or
                // closing keep the count at zero.
                if (BubbleUIStatus != AnalysisUIStatus.Idle)
                {
                    idleCount = 0;
                }
                if (idleCount > maxIdleCount && !isImageIdle)
                {
                    isImageIdle = true;
                    this.Dispatcher.Invoke(() =>
                    {
                        SetImageZoom(BallSize.small);
                        // Double interval, 138.9 ms per frame, for a slow dimmed loop.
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
        #endregion

        #region AI Frame Update
        /// <summary>
        /// Places the window from physical-pixel coordinates. It first moves by the raw values so
        /// the window lands on the target monitor, then reads that monitor's DPI through the window
        /// handle and converts to WPF units. For example, at 144 DPI the scale is 1.5, so a left of
        /// 3000 pixels becomes 2000. The result is stored as the last accepted position and model,
        /// so a later drop onto an unsupported monitor can snap back here.
        /// </summary>
        public void SetWindowPositionToTargetMonitor(string modelName, int left, int top)
        {
            try
            {
                var originalDpiX = 96.0;

                // 設置視窗的初始位置（物理像素轉換為WPF單位）
                Left = left;
                Top = top;

                var screen = System.Windows.Forms.Screen.FromHandle(WindowHandle);

                // The DPI is read from a Graphics for the window's own handle, so it is the DPI in
                // effect where the first move placed the window.
                using (Graphics graphics = Graphics.FromHwnd(WindowHandle))
                {
                    // 獲取該螢幕的 DPI 比例
                    var dpiScaleX = graphics.DpiX / originalDpiX;
                    var dpiScaleY = graphics.DpiY / originalDpiX;
                    // 將物理像素位置轉換為 WPF 單位，並調整視窗位置					
                    Left = (int)(left / dpiScaleX);
                    Top = (int)(top / dpiScaleY);

                    // The values are truncated to int so they compare exactly with the position
                    // check in CheckMouseLeftButtonUpEvent.
                    previousPosition.X = (int)Left;
                    previousPosition.Y = (int)Top;
                    previousModelName = modelName;
                }
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetLite::SetWindowPositionToTargetMonitor] Error: " + ex.ToString());
            }
        }
        /// <summary>
        /// Runs every mode entry through SyncSingleModeScore on the dispatcher. Only entries marked
        /// as set, with a known name, produce a message.
        /// </summary>
        public void SyncScoreProcess(List<AISwitchHelper.EMA> emaList)
        {
            try
            {
                Action action = () =>
                {
                    foreach (AISwitchHelper.EMA mode in emaList)
                    {
                        SyncSingleModeScore(mode, true);
                    }
                };
                this.Dispatcher.Invoke(action);
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::SyncScoreProcess] Error: " + ex.ToString());
            }
        }
        /// <summary>
        /// Goes through SetAgentResponseText. The caller sets IsAiVisualMessage first, so that
        /// method takes its early AI Visual branch.
        /// </summary>
        public void SetAIVisualMessage(string text)
        {
            SetAgentResponseText(text);
        }
        /// <summary>
        /// Announces a new mode once. A repeat of the mode in aiVisualMode returns at once. A
        /// different mode starts the AIVisualSet spin and flips the flags so the text is shown in
        /// the AI dialog rather than the conversation view.
        /// </summary>
        private void AiVisualMessageStyleChecker(AISwitchHelper.EMA mode, string text)
        {
            if (aiVisualMode == mode.Name)
            {
                return;
            }
            else
            {
                // Called from the dispatcher thread through SyncScoreProcess, so the timer and
                // text updates here are made there too.
                SetAnalysisBallBehavior(AnalysisUIStatus.AIVisualSet, 0);
                aiVisualMode = mode.Name;
                IsAiVisualMessage = true;
                IsAIAgentMessage = false;
                AIDialogTextBlock.Text = text;
                SetAIVisualMessage(text);
            }
        }
        /// <summary>
        /// Maps the names FPS, Moba, Office, Racing, RPG and Scenery, when marked as set, to
        /// display texts. The scene names listed below and any unlisted name change nothing. The
        /// isRawScore flag does not affect this method.
        /// </summary>
        private void SyncSingleModeScore(AISwitchHelper.EMA mode, bool isRawScore)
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
                    break;
                case "Sea":
                    break;
                case "Forest":
                    break;
                case "Mountain":
                    break;
                case "Snow":
                    break;
                case "City":
                    break;
                case "Country":
                    break;
                case "Aurora":
                    break;
                case "Undersea":
                    break;
                case "Scenery":
                    if (mode.IsSetMode)
                    {
                        AiVisualMessageStyleChecker(mode, "Set to Scenery Mode");
                    }
                    break;
            }
        }
        /// <summary>
        /// Saves the current Left and Top as the accepted position and returns it. The drag handler
        /// calls it after the drop has been handled, so the next drag compares against this spot.
        /// </summary>
        private System.Drawing.Point GetLastWindowPosition()
        {
            return previousPosition = new System.Drawing.Point((int)Left, (int)Top);
        }

        /// <summary>
        /// Closes the input box and hides the reply and AI dialogs together.
        /// </summary>
        private void HideAllDialogBorder()
        {
            isUserInputShow = false;
            UserInputBorder.Visibility = Visibility.Hidden;
            CloseDialogBTN.Visibility = Visibility.Hidden;
            UserMessageBorder2.Visibility = Visibility.Hidden;
            AIDialogBorder.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// DragMove returns only after the left button is released, so the drop handling below runs
        /// on the final position. The animation is paused for the drag and resumed afterwards.
        /// </summary>
        private void imgDisplay_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Time.Stop();
            DragMove(); // 允許用戶拖拽窗口
            CheckMouseLeftButtonUpEvent();
            // This must come after CheckMouseLeftButtonUpEvent, because that method compares
            // against the position from before the drag to tell a click from a move.
            GetLastWindowPosition();

            // This is also where the main timer first starts, since the constructor leaves it
            // stopped.
            Time.Start();
        }

        /// <summary>
        /// Handles the end of a press on the orb. With the agent disabled, it only keeps the window
        /// on screen. An unmoved press while the agent is idle toggles the input box. A move picks
        /// the first shared cursor entry that lies inside this window's screen working area and
        /// takes the monitor model and handle at the same index.
        /// </summary>
        private void CheckMouseLeftButtonUpEvent()
        {
            try
            {
                if (!IsAIAgentEnable)
                {
                    var currentScreen = System.Windows.Forms.Screen.FromHandle(WindowHandle);
                    LimitWindowInScreen(currentScreen);
                    return;
                }
                // Equal position means the press was a click, not a drag. While
                // IsAIAgentProcessing is set, a click falls through to the monitor check instead.
                if (new System.Drawing.Point((int)Left, (int)Top) == previousPosition && !IsAIAgentProcessing)
                {
                    isUserInputShow = !isUserInputShow;
                    // The input layout uses a fixed 184-unit window, matching
                    // ResetTextBoxHeightByTextLength.
                    MainGrid.Height = 184;
                    this.Height = MainGrid.Height;
                    if (isUserInputShow)
                    {
                        UserInputBorder.Visibility = Visibility.Visible;
                        // An empty box is reset to the single-line height. Text typed earlier
                        // keeps the height it had.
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
                    return;
                }
                isUserInputShow = false;
                //檢查游標位置是否在有效區域內
                if (DisplayVariables.DisplayCursorX.Count == 0 || DisplayVariables.DisplayCursorY.Count == 0)
                {
                    // Without cursor entries no monitor can be matched, so the position is left as
                    // dropped and is not clamped.
                    return;
                }
                // Cleared first, so a drop that matches no entry is recognised below by an empty
                // name.
                targetModelName = "";
                targetHandle = IntPtr.Zero;
                var screen = System.Windows.Forms.Screen.FromHandle(WindowHandle);
                // DisplayCursorX, DisplayCursorY, DeviceInfo.ModelName and DisplayHandle are read
                // at the same index i, so they must stay in the same order and length.
                for (int i = 0; i < DisplayVariables.DisplayCursorX.Count; i++)
                {
                    var xMask = DisplayVariables.DisplayCursorX[i] >= screen.WorkingArea.X;
                    var xMask2 = DisplayVariables.DisplayCursorX[i] <= screen.WorkingArea.X + screen.WorkingArea.Width;
                    var yMask = DisplayVariables.DisplayCursorY[i] >= screen.WorkingArea.Y;
                    var yMask2 = DisplayVariables.DisplayCursorY[i] <= screen.WorkingArea.Y + screen.WorkingArea.Height;
                    if (xMask && xMask2 && yMask && yMask2)
                    {
                        targetModelName = DeviceInfo.ModelName[i];
                        targetHandle = DisplayVariables.DisplayHandle[i];
                        break;
                    }
                }
                if (targetModelName != "")
                {
                    // Moving within the same monitor gives no message and no event. Only a change
                    // of model is announced and raised.
                    if (previousModelName == "" || targetModelName != previousModelName)
                    {
                        previousModelName = targetModelName;
                        IsAIAgentMessage = true;
                        IsAiVisualMessage = false;
                        AIDialogTextBlock.Text = "Target monitor: " + targetModelName;
                        if (AIDialogBorder.Visibility == Visibility.Hidden)
                        {
                            AIDialogBorder.Visibility = Visibility.Visible;
                            UserMessageBorder2.Visibility = Visibility.Hidden;
                            isUserInputShow = false;
                            UserInputBorder.Visibility = Visibility.Hidden;
                        }
                        // Raised after the dialog text is set, so listeners see the new target
                        // already on screen.
                        MouseReleased?.Invoke(targetModelName, targetHandle);
                    }
                }
                else if (targetModelName == "")
                {
                    // The drop matched no monitor. If one was accepted before, the window moves
                    // back to its last recorded position and shows which monitor stays in use. A
                    // zero coordinate is treated as unrecorded and left as dropped.
                    if (previousModelName != "")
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
                        AIDialogTextBlock.Text = "Monitor not supported, Reassign to: " + previousModelName;
                        if (AIDialogBorder.Visibility == Visibility.Hidden)
                        {
                            AIDialogBorder.Visibility = Visibility.Visible;
                            UserMessageBorder2.Visibility = Visibility.Hidden;
                            isUserInputShow = false;
                            UserInputBorder.Visibility = Visibility.Hidden;
                        }
                        // The text can span two lines, so the dialog and window height are
                        // recomputed for it.
                        ResetAgentMessageHeightByMessageLength(AIDialogTextBlock.Text);
                    }
                }
                // Runs for both outcomes, including after a snap-back, so the final position
                // always passes the screen-edge check.
                LimitWindowInScreen(screen);
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::imgDisplay_MouseLeftButtonUp] Error: " + ex.ToString());
            }
        }
        /// <summary>
        /// Keeps the window within the working area of the screen that holds it. WPF units are
        /// scaled by DPI to physical pixels, compared with the working area, and any offset is
        /// scaled back. For example, at a DPI scale of 1.5, a Left of 100 is 150 pixels. Against a
        /// screen left of 200, the window moves right by (200 - 150) / 1.5, truncated to 33 units.
        /// </summary>
        private void LimitWindowInScreen(System.Windows.Forms.Screen screen)
        {
            try
            {
                double dpiScaleX = 0;
                double dpiScaleY = 0;
                double originalDpiX = 96.0;
                // Left and Top are in WPF units, while WorkingArea is in physical pixels, so only
                // the scaled values below are compared.
                Rect windowRect = new Rect(Left, Top, this.Width, this.Height);
                var screenRect = System.Windows.Forms.Screen.FromHandle(WindowHandle);
                using (Graphics graphics = Graphics.FromHwnd(WindowHandle))
                {
                    // 獲取該螢幕的 DPI 比例
                    dpiScaleX = graphics.DpiX / originalDpiX;
                    dpiScaleY = graphics.DpiY / originalDpiX;
                }
                var windowLeft = windowRect.Left * dpiScaleX;
                var windowBottom = windowRect.Bottom * dpiScaleY;
                var screenLeft = screenRect.WorkingArea.Left;
                var screenBottom = screenRect.WorkingArea.Bottom;
                // Touching the left edge also flips the layout, putting the orb on the left and
                // the dialogs on its right. Any position clear of the edge restores the normal
                // layout.
                if (windowLeft <= screenLeft)
                {
                    int offsetX = (int)((screenLeft - windowLeft) / dpiScaleX);
                    Left = Left + offsetX;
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
                // The non-negative checks mean a screen whose bottom coordinate is negative is
                // never clamped at the bottom. Only the left and bottom edges are handled.
                if (windowBottom >= 0 && screenBottom >= 0 && windowBottom > screenBottom)
                {
                    Top = Top - (int)((windowBottom - screenBottom) / dpiScaleY);
                }
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::LimitWindowInScreen] Error: " + ex.ToString());
            }
        }
        /// <summary>
        /// Swaps which side the orb and the dialogs sit on. The grid is hidden while the margins
        /// change and then shown again. AIDialogBorder keeps its current top margin, because
        /// message resizing may have moved it.
        /// </summary>
        private void SetWindowLayout(bool isReverse)
        {
            MainGrid.Visibility = Visibility.Hidden;
            if (isReverse)
            {
                imgDisplay.HorizontalAlignment = HorizontalAlignment.Left;
                UserInputBorder.Margin = new Thickness(90, 24, 0, 0);
                CloseDialogBTN.Margin = new Thickness(74.5, 15, 0, 0);
                UserMessageBorder2.Margin = new Thickness(90, 24, 0, 0);
                AIDialogBorder.Margin = new Thickness(90, AIDialogBorder.Margin.Top, 0, 0);
            }
            else
            {
                imgDisplay.HorizontalAlignment = HorizontalAlignment.Right;
                UserInputBorder.Margin = new Thickness(17, 24, 0, 0);
                CloseDialogBTN.Margin = new Thickness(0, 15, 0, 0);
                UserMessageBorder2.Margin = new Thickness(17, 24, 0, 0);
                AIDialogBorder.Margin = new Thickness(17, AIDialogBorder.Margin.Top, 0, 0);
            }
            // Stored so later resets and the edge check know the current side.
            isLayoutReverse = isReverse;
            MainGrid.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Resets the default margins for the AI dialog, or for the input box with its close button
        /// and first message border. Any other border passed in is ignored.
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
        /// Shows agent or mode text in one of three ways, chosen by flags. An AI Visual message
        /// fills the AI dialog and returns. A pending reply is shown in the conversation view under
        /// the user's message. The first message after a reset clears everything and fills the AI
        /// dialog. Afterwards a separate thread clears IsAIAgentProcessing after 1.5 seconds.
        /// </summary>
        public void SetAgentResponseText(string text)
        {
            Action action = () =>
            {
                // This early return also skips the screen-edge check at the end of the action.
                if (IsAiVisualMessage)
                {
                    AIDialogBorder.Visibility = Visibility.Visible;
                    UserMessageBorder2.Visibility = Visibility.Hidden;
                    ResetAgentMessageHeightByMessageLength(text);
                    AIDialogTextBlock.Text = text;
                    return;
                }
                // isWaitForAgentReply is not cleared here, so later agent texts keep going to the
                // conversation view. While IsAIAgentMessage is set, each new text is added on a
                // new line under the earlier reply.
                if (isWaitForAgentReply)
                {
                    AIDialogBorder.Visibility = Visibility.Hidden;

                    if (UserMessageBorder2.Visibility == Visibility.Hidden)
                    {
                        UserMessageBorder2.Visibility = Visibility.Visible;
                    }
                    SetAgentReplyDialogPosition();
                    // The height is recomputed before the text is written.
                    if (AgentessageTextBlock.Text != string.Empty && IsAIAgentMessage)
                    {
                        var temp_text = AgentessageTextBlock.Text + "\n" + text;
                        ResetAgentMessageHeightByMessageLengthNew(temp_text);
                        AgentessageTextBlock.Text = temp_text;
                    }
                    else
                    {
                        ResetAgentMessageHeightByMessageLengthNew(text);
                        AgentessageTextBlock.Text = text;
                    }
                }
                // If this runs after the reply branch, it clears the reply it just wrote and shows
                // the text in the AI dialog instead. The flag is then cleared, so this happens
                // once per SetImageToInitial.
                if (isWelComeString)
                {
                    AIDialogTextBlock.Text = "";
                    UserMessageBlock2.Text = "";
                    AgentessageTextBlock.Text = "";
                    AIDialogBorder.Visibility = Visibility.Visible;
                    UserMessageBorder2.Visibility = Visibility.Hidden;

                    SetTargetBorderDefaultMargin(AIDialogBorder, isLayoutReverse);
                    ResetAgentMessageHeightByMessageLength(text);
                    AIDialogTextBlock.Text = text;
                    isWelComeString = false;
                }

                //再次檢查顯示區域是否在螢幕範圍內
                var currentScreen = System.Windows.Forms.Screen.FromHandle(WindowHandle);
                // The message may have made the window taller, so the window is checked against
                // the screen again.
                LimitWindowInScreen(currentScreen);
            };
            // Invoke blocks until the UI update is done, so the flag-clearing thread below starts
            // only after the text is visible.
            this.Dispatcher.Invoke(action);
            // A separate thread keeps the 1.5-second wait off both the caller and the dispatcher.
            Thread thread = new Thread(ThreadToSetBackProcessingFlag);
            thread.Start();
        }
        /// <summary>
        /// Shows the user's text in the conversation border, sized to fit. The input box is closed,
        /// and the reply line and reply area stay hidden until SetAgentResponseText fills them.
        /// </summary>
        public void SetAgentUserText(string text)
        {
            Action action = () =>
            {
                ResetUserMessageHeightByMessageLength(text);
                isUserInputShow = false;
                UserInputBorder.Visibility = Visibility.Hidden;
                UserMessageBorder2.Visibility = Visibility.Visible;
                MessageLine.Visibility = Visibility.Hidden;
                AgentMessageText.Visibility = Visibility.Hidden;
                UserMessageBlock2.Text = text;
            };
            this.Dispatcher.Invoke(action);
        }

        /// <summary>
        /// Keeps IsAIAgentProcessing set for 1.5 seconds after a reply. During that time, clicks on
        /// the orb and the AI dialog are ignored. If the flag is already clear, it returns at once.
        /// </summary>
        private void ThreadToSetBackProcessingFlag()
        {
            if (!IsAIAgentProcessing)
            {
                return;
            }
            Thread.Sleep(1500);
            IsAIAgentProcessing = false;
        }
        /// <summary>
        /// Any key counts as activity and hides the AI dialog. Enter on a non-empty box raises
        /// EnterPressed, clears the box, marks a reply as pending and hides every dialog. After
        /// each key the box height is fitted to its text.
        /// </summary>
        private void InputTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Resets the idle state even though the mouse-leave handler may have set it, so typing
            // keeps the orb from dimming.
            isWindowIdle = false;
            // 判斷是否按下 Enter 鍵
            TextBox textBox = sender as TextBox;
            if (AIDialogBorder.Visibility == Visibility.Visible)
            {
                AIDialogBorder.Visibility = Visibility.Hidden;
            }
            // Empty text returns early, before the height update at the end.
            if (e.Key == Key.Return)
            {
                if (textBox.Text == "")
                {
                    return;
                }
                AIDialogTextBlock.Text = string.Empty;
                AgentessageTextBlock.Text = string.Empty;
                SendText(textBox);
                textBox.Clear();

                // Set after the event is raised, so the reply that follows goes to the
                // conversation view in SetAgentResponseText.
                isWaitForAgentReply = true;
                isUserInputShow = false;
                UserInputBorder.Visibility = Visibility.Hidden;
                CloseDialogBTN.Visibility = Visibility.Hidden;
                AIDialogBorder.Visibility = Visibility.Hidden;
                UserMessageBorder2.Visibility = Visibility.Hidden;
            }
            // Paste and cut change the text only after KeyDown, so the resize is also queued on
            // the dispatcher and runs once the new text is in place.
            if (e.Key == Key.V && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                e.Handled = false;
                textBox.Dispatcher.BeginInvoke(new Action(() => ResetTextBoxHeightByTextLength(textBox)), null);
            }
            if (e.Key == Key.X && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                e.Handled = false;
                textBox.Dispatcher.BeginInvoke(new Action(() => ResetTextBoxHeightByTextLength(textBox)), null);
            }
            // This immediate resize uses the text from before the key is processed. After Enter it
            // sees the cleared box and shrinks it to one line.
            ResetTextBoxHeightByTextLength(textBox);
        }
        /// <summary>
        /// Passes the text to EnterPressed listeners while the box still holds it. The caller
        /// clears the box afterwards.
        /// </summary>
        private void SendText(TextBox textbox)
        {
            EnterPressed?.Invoke(textbox.Text);
        }

        private void SetAgentReplyDialogPosition()
        {
            MessageLine.Visibility = Visibility.Visible;
            AgentMessageText.Visibility = Visibility.Visible;
            MessageLine.Margin = new Thickness(MessageLine.Margin.Left, UserMessageLabel2.Height + 5, MessageLine.Margin.Right, MessageLine.Margin.Bottom);
            AgentMessageText.Margin = new Thickness(AgentMessageText.Margin.Left, MessageLine.Margin.Top + 10, AgentMessageText.Margin.Right, AgentMessageText.Margin.Bottom);
        }
        /// <summary>
        /// Fits the input box to its wrapped text. The height is freed with NaN and measured at the
        /// box's fixed width with unlimited height. The border follows, with at least the 36-unit
        /// single-line height. The window stays at 184.
        /// </summary>
        private void ResetTextBoxHeightByTextLength(TextBox textBox)
        {
            if (textBox == null) return;
            var _previousHeihgt = 36.0;
            // Without clearing the fixed height first, the measured desired size would not grow
            // beyond the current height.
            textBox.Height = double.NaN; // 允许自动计算高度
            textBox.Measure(new System.Windows.Size(textBox.Width, double.PositiveInfinity));
            textBox.Height = textBox.DesiredSize.Height;
            if (textBox.Height < _previousHeihgt)
            {
                textBox.Height = _previousHeihgt;
            }

            UserInputBorder.Height = textBox.Height;
            MainGrid.Height = 184;
            this.Height = 184;
            Log.Information("[DisplayWidgetCenter::ResetTextBoxHeightByTextLength] UserInputText: " + UserInputText.Height.ToString() + " ,UserInputBorder: " + UserInputBorder.Height.ToString() + " ,MainGrid: " + MainGrid.Height.ToString() + " ,this: " + this.Height.ToString());
            // A single line gets more top padding (6) so it sits centred. Taller text uses 4.
            if (textBox.Height <= _previousHeihgt)
            {
                textBox.Padding = new Thickness(8, 6, 0, 0);
            }
            else
            {
                textBox.Padding = new Thickness(8, 4, 0, 0);
            }
        }
        /// <summary>
        /// Sizes the user message from an estimated line count, not from a measurement. For
        /// example, 60 characters without line breaks count as ceil(60 / 27) = 3 lines, giving 2 ×
        /// 20 + 36 + 12 = 88. The window is then 24 + 88 = 112. One line gives 48, and the window
        /// is raised to its 84 minimum.
        /// </summary>
        private void ResetUserMessageHeightByMessageLength(string text)
        {
            var _previousHeihgt = 36.0;
            var lineCount = CalculateLineCount(text);
            var _customYHeight = 20;

            double _targetHeight = (lineCount - 1) * _customYHeight + _previousHeihgt + 12;
            UserMessageBlock2.Height = _targetHeight;
            if (UserMessageBlock2.Height <= _previousHeihgt)
            {
                UserMessageBlock2.Height = _previousHeihgt;
            }

            UserMessageLabel2.Height = UserMessageBlock2.Height;
            UserMessageBorder2.Height = UserMessageBlock2.Height;
            // The 24-unit offset matches the top margin the borders use. The 84 minimum keeps the
            // orb area from being cut off for short messages.
            MainGrid.Height = 24 + UserMessageBorder2.Height;
            if (MainGrid.Height <= 84)
            {
                MainGrid.Height = 84;
            }
            this.Height = MainGrid.Height;
        }
        /// <summary>
        /// Sizes the AI dialog by the estimated line count: 36 for one line and 20 more for each
        /// further line, so three lines give 76. The window height adds the first user message
        /// border, two 50-unit gaps and the 24-unit top offset.
        /// </summary>
        private void ResetAgentMessageHeightByMessageLength(string text)
        {
            var _previousHeihgt = 36.0;
            var lineCount = CalculateLineCount(text);
            var _customYHeight = 20;

            double targetHeight = (lineCount - 1) * _customYHeight + _previousHeihgt;
            AIDialogText.Height = targetHeight;
            if (AIDialogText.Height <= _previousHeihgt)
            {
                AIDialogText.Height = _previousHeihgt;
            }

            AIDialogBorder.Height = AIDialogText.Height;
            AIDialogTextBlock.Height = AIDialogText.Height;
            MainGrid.Height = 24 + UserMessageBorder.Height + 50 + AIDialogBorder.Height + 50;
            this.Height = MainGrid.Height;
        }
        /// <summary>
        /// Measures the reply block at its fixed width, adds 50 units of room, and sizes the
        /// conversation border as the user label plus 25 plus the reply. The window becomes 24 +
        /// that border + 50.
        /// </summary>
        private void ResetAgentMessageHeightByMessageLengthNew(string text)
        {
            var _previousHeihgt = 36.0;
            // The fixed height is cleared so Measure reports the full wrapped height instead of
            // the current one.
            AgentessageTextBlock.Height = double.NaN; // 允许自动计算高度
            AgentessageTextBlock.Measure(new System.Windows.Size(AgentessageTextBlock.Width, double.PositiveInfinity));
            AgentessageTextBlock.Height = AgentessageTextBlock.DesiredSize.Height;
            AgentessageTextBlock.Height = AgentessageTextBlock.Height + 50;
            if (AgentessageTextBlock.Height <= _previousHeihgt)
            {
                AgentessageTextBlock.Height = _previousHeihgt;
            }
            AgentMessageText.Height = AgentessageTextBlock.Height;
            // The conversation border holds both the user message and the reply, so its height
            // stacks them with the 25-unit gap used by SetAgentReplyDialogPosition.
            UserMessageBorder2.Height = UserMessageLabel2.Height + 25 + AgentMessageText.Height;
            MainGrid.Height = 24 + UserMessageBorder2.Height + 50;
            this.Height = MainGrid.Height;
        }

        /// <summary>
        /// Estimates wrapped lines at 27 characters per line. Each newline-separated segment adds
        /// ceil(length / 27), and an empty segment adds nothing. For example, "abc\n\n" followed by
        /// 30 characters gives 1 + 0 + 2 = 3. A result of 0 is raised to 1, so empty text still
        /// takes one line.
        /// </summary>
        private int CalculateLineCount(string content)
        {
            int lineCount = 0;
            int charactersPerLine = 27;

            // 按行分割文本
            string[] lines = content.Split('\n');

            // 遍历每一行，根据换行符和每行最大字符数计算实际行数
            foreach (string line in lines)
            {
                int length = line.Length;
                int linesForThisLine = length / charactersPerLine + (length % charactersPerLine != 0 ? 1 : 0);
                lineCount += linesForThisLine;
            }

            // 如果文本为空，则包含至少一行
            if (lineCount == 0) lineCount = 1;

            return lineCount;
        }

        /// <summary>
        /// Starts recording. The countdown sequence restarts from frame 0 and the record button is
        /// swapped for the stop button. Listeners get true, and the orb switches to the listening
        /// loop.
        /// </summary>
        private void Recording_Click(object sender, RoutedEventArgs e)
        {
            isStartRecording = true;
            UserMessageBlock.Text = "";
            UserMessageBlock2.Text = "";
            RecordingBTN.Visibility = Visibility.Hidden;
            RecordingImage.Visibility = Visibility.Visible;
            StopRecordingBTN.Visibility = Visibility.Visible;
            // The index is reset before Start, because CountDownImage holds it at the last frame
            // after a previous run.
            countdownframeIndex = 0;
            CountDownTime.Start();
            ButtonClicked?.Invoke(isStartRecording);

            SetAnalysisBallBehavior(AnalysisUIStatus.Listening, 0);
        }

        /// <summary>
        /// Stops recording from the button. It clears all texts and the input box, marks a reply as
        /// pending and restores the record button. Listeners get false, and the orb spins fast in
        /// Activate while it waits.
        /// </summary>
        private void StopRecording_Click(object sender, RoutedEventArgs e)
        {
            UserInputText.Clear();
            AIDialogTextBlock.Text = string.Empty;
            AgentessageTextBlock.Text = string.Empty;
            UserMessageBlock2.Text = string.Empty;
            isUserInputShow = false;
            isStartRecording = false;
            isWaitForAgentReply = true;
            RecordingBTN.Visibility = Visibility.Visible;
            RecordingImage.Visibility = Visibility.Hidden;
            StopRecordingBTN.Visibility = Visibility.Hidden;
            CloseDialogBTN.Visibility = Visibility.Hidden;
            UserInputBorder.Visibility = Visibility.Hidden;
            UserMessageBorder2.Visibility = Visibility.Hidden;
            AIDialogBorder.Visibility = Visibility.Hidden;
            // Stopping the timer leaves the countdown image on its last loaded frame, but the
            // image is hidden just above.
            CountDownTime.Stop();
            ButtonClicked?.Invoke(isStartRecording);

            // Activate has its own interval but uses the slow bubble frames, played ten times
            // faster.
            SetAnalysisBallBehavior(AnalysisUIStatus.Activate, 0);
        }
        /// <summary>
        /// The same reset as the stop button, for callers on any thread, run through the
        /// dispatcher. Unlike the button, it keeps the input box text and does not raise
        /// ButtonClicked.
        /// </summary>
        public void StopRecordingProcess()
        {
            Action action = () =>
            {
                AIDialogTextBlock.Text = string.Empty;
                AgentessageTextBlock.Text = string.Empty;
                UserMessageBlock2.Text = string.Empty;
                isUserInputShow = false;
                isStartRecording = false;
                isWaitForAgentReply = true;
                RecordingBTN.Visibility = Visibility.Visible;
                RecordingImage.Visibility = Visibility.Hidden;
                StopRecordingBTN.Visibility = Visibility.Hidden;
                CloseDialogBTN.Visibility = Visibility.Hidden;
                UserInputBorder.Visibility = Visibility.Hidden;
                UserMessageBorder2.Visibility = Visibility.Hidden;
                AIDialogBorder.Visibility = Visibility.Hidden;
                CountDownTime.Stop();

                SetAnalysisBallBehavior(AnalysisUIStatus.Activate, 0);
            };
            this.Dispatcher.Invoke(action);
        }
        /// <summary>
        /// Leaving the grid starts the idle count on the next checker tick and hides the input's
        /// close button.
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
        /// Entering the grid stops the idle count. On its next tick the checker restores a dimmed
        /// orb.
        /// </summary>
        private void MainGrid_MouseEnter(object sender, MouseEventArgs e)
        {
            isWindowIdle = false;
        }
        /// <summary>
        /// The close button appears only while the mouse is over the input area, and leaving
        /// MainGrid hides it again.
        /// </summary>
        private void InputText_MouseEnter(object sender, MouseEventArgs e)
        {
            CloseDialogBTN.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Discards typed text and closes the input box without raising EnterPressed.
        /// </summary>
        private void CloseDialog_Click(object sender, RoutedEventArgs e)
        {
            UserInputText.Clear();
            isUserInputShow = false;
            UserInputBorder.Visibility = Visibility.Hidden;
            CloseDialogBTN.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Clicking the AI dialog swaps it for a fresh single-line input box with focus.
        /// </summary>
        private void AIDialogBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Ignored while a reply is being processed, including the 1.5 seconds after a reply,
            // and while the agent is disabled.
            if (IsAIAgentProcessing || !IsAIAgentEnable)
            {
                return;
            }
            isUserInputShow = true;
            UserInputBorder.Visibility = Visibility.Visible;
            CloseDialogBTN.Visibility = Visibility.Hidden;
            UserMessageBorder2.Visibility = Visibility.Hidden;
            AIDialogBorder.Visibility = Visibility.Hidden;
            UserInputBorder.Height = 36;
            UserInputText.Height = 36;
            UserInputText.Focus();
        }

        private void AIInputText_MouseEnter(object sender, MouseEventArgs e)
        {
        }
        #endregion
    }
}
