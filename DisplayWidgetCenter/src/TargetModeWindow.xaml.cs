/*
 * Covers the working area of its screen with a dimmed, click-through overlay and, while its timer
 * runs, keeps raising the user's active window. The constructor sets a starting position and wires
 * a 0.5-second timer without starting it; SetTargetModeTimer starts or stops it. Each tick starts
 * a worker thread that reads the foreground window, or the window under the cursor when there is
 * none. The thread logs that window with its process name and raises it, but only when its handle
 * differs from the last one seen. On Loaded the window is resized in device-independent units to
 * its screen's working area and darkened.
 */
using System;
using System.Threading;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Windows.Controls;
using Serilog;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using System.Windows.Media;
using System.Linq;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// TargetModeWindow.xaml 的互動邏輯
    /// </summary>
    public partial class TargetModeWindow : Window
    {
        [DllImport("user32", EntryPoint = "SetWindowLong")]
        private static extern UInt32 SetWindowLong(IntPtr hwnd,int nIndex,UInt32 dwNewLong);
        [DllImport("user32", EntryPoint = "GetWindowLong")]
        private static extern UInt32 GetWindowLong(IntPtr hwnd, int nIndex);

        /// <summary>
        /// Ticks run on the UI thread, and nothing ticks until SetTargetModeTimer(true) is called.
        /// </summary>
        DispatcherTimer StatusTimer = new DispatcherTimer();
        /// <summary>
        /// Last handle seen by GetSetActiveWindow, read and written on worker threads, so each
        /// window is raised once per change of focus.
        /// </summary>
        private IntPtr preHandle = IntPtr.Zero;

        private const double WindowShadowHeight = 0;
        /// <summary>
        /// Device DPI divided by 96 gives the scale factor, e.g. 120 DPI gives 1.25.
        /// </summary>
        private const double DpiPercent = 96.0;

        private const int WS_EX_TRANSPARENT = 0x00000020;
        private const int GWL_EXSTYLE = (-20);

        /// <summary>
        /// X and Y hold only until Loaded, when GetScreenHeight moves the window onto its screen's
        /// working area.
        /// </summary>
        public TargetModeWindow(int X, int Y)
        {
            InitializeComponent();

            Left = X;
            Top = Y;
            Loaded += InitWindowActualHeight_OnLoaded;
            CheckStatus_Procedure();
        }

        private void CheckStatus_Procedure()
        {
            StatusTimer.Interval = TimeSpan.FromSeconds(0.5);
            StatusTimer.Tick += new EventHandler(CheckStatus);
        }

        public void SetTargetModeTimer(bool isEnable)
        {
            if (isEnable == true)
            {
                StatusTimer.Start();
            }
            else
            {
                StatusTimer.Stop();
            }
        }

        private void CheckStatus(object sender, EventArgs e)
        {
            // The check runs on a new thread so that Process.GetProcesses stays off the UI thread;
            // these threads are not joined.
            Thread t_SetActiveWindowHandle = new Thread(GetSetActiveWindow);
            t_SetActiveWindowHandle.Start();
        }
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Once this runs, no further ticks start worker threads.
            StatusTimer.Stop();
        }
        private void GetSetActiveWindow()
        {
            IntPtr handle = WindowController.GetForegroundWindow();

            if (handle != preHandle)
            {
                if (handle != IntPtr.Zero)
                {
                    // Matches on the main window handle, so a window that is not a main window
                    // yields null and logs an empty name.
                    var activeProcessName = Process.GetProcesses().Where(item => item.MainWindowHandle == handle).Select(item => item.ProcessName).FirstOrDefault();
                    Log.Debug("[DisplayWidgetCenter::GetSetActiveWindow] ForegroundWindow Handle: " + handle.ToString() + "  ProcessName: " + activeProcessName);
                }
                else
                {
                    // With no foreground window, the top window at the cursor position is used
                    // instead.
                    Log.Debug("[DisplayWidgetCenter::GetSetActiveWindow] Get Foreground Window Handle Null, Reget by CursorPos");

                    System.Drawing.Point p = new System.Drawing.Point();
                    WindowController.GetCursorPos(out p);
                    handle = WindowController.WindowFromPoint(p);

                    if (handle != IntPtr.Zero)
                    {
                        var activeProcessName = Process.GetProcesses().Where(item => item.MainWindowHandle == handle).Select(item => item.ProcessName).FirstOrDefault();
                        Log.Debug("[DisplayWidgetCenter::GetSetActiveWindow] CursorPos Handle: " + handle.ToString() + "  ProcessName: " + activeProcessName + "  X: " + p.X.ToString() + "  Y: " + p.Y.ToString());
                    }
                }

                if (handle != IntPtr.Zero)
                {
                    // The worker thread cannot set WPF properties directly, so the Topmost toggle
                    // runs on the UI thread, and the worker thread waits for it.
                    Dispatcher.Invoke(() =>
                    {
                        Topmost = true;
                        Topmost = false;
                    });

                    WindowController.BringWindowToTop(handle);
                    WindowController.ShowWindow(handle, 5);
                }

                // Recorded even when zero, so repeated zero results are skipped until a different
                // handle appears.
                preHandle = handle;
            }
        }

        /// <summary>
        /// Change background when Target mode
        /// </summary>
        private void ChangeBackground()
        {
            // ARGB colour with alpha 0x70 on black, about 44% opaque.
            GridBackground.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#70000000");
        }

        private void InitWindowActualHeight_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing makes the sizing run on the first Loaded only.
            Loaded -= InitWindowActualHeight_OnLoaded;
            InitWindowActualHeight();

            ChangeBackground();
        }
        private void InitWindowActualHeight()
        {
            double screenHeight = GetScreenHeight();

            // GetScreenHeight has already set the grid to the full screen height; on a taller
            // screen, e.g. 1100 against a MaxHeight of 1000, the height is capped at 1000.
            if (screenHeight > GridBackground.MaxHeight + WindowShadowHeight)
            {
                GridBackground.Height = GridBackground.MaxHeight;
            }
        }

        private double GetScreenHeight()
        {
            IntPtr handle = new WindowInteropHelper(this).Handle;
            Screen nowScreen = System.Windows.Forms.Screen.FromHandle(handle);
            double screenHeight = 0;

            // Example: a 1920x1040 working area at 120 DPI gives a rate of 1.25 and a window of
            // 1536x832 units.
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(handle))
            {
                double sizeRateX = (double)g.DpiX / DpiPercent;
                double sizeRateY = (double)g.DpiY / DpiPercent;

                screenHeight = nowScreen.WorkingArea.Height / sizeRateY;
                double screenWidth = nowScreen.WorkingArea.Width / sizeRateX;

                double screenX = nowScreen.WorkingArea.Left / sizeRateX;
                double screenY = nowScreen.WorkingArea.Top / sizeRateY;

                this.Left = screenX;
                this.Top = screenY;

                this.Height = screenHeight;
                this.Width = screenWidth;

                GridBackground.Height = screenHeight;
                GridBackground.Width = screenWidth;
 
            }

            return screenHeight;
        }

        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            IntPtr hwnd = new WindowInteropHelper(this).Handle;
            // OR keeps the existing extended styles and adds WS_EX_TRANSPARENT, which lets mouse
            // input pass to the windows beneath; the HWND first exists at SourceInitialized.
            UInt32 extendedStyle = GetWindowLong(hwnd, GWL_EXSTYLE);
            SetWindowLong(hwnd, GWL_EXSTYLE, (extendedStyle | WS_EX_TRANSPARENT ));
        }
    }
}
