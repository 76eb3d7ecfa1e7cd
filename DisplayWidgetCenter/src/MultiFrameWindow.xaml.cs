/*
 * Shows a topmost overlay of display frames while the user drags another application's top-level
 * window, and hides it again when the drag ends. A global mouse hook drives Mouse_OnMouseActivity:
 * at button-down it records the root window under the cursor, and it marks a drag only once that
 * window's rectangle moves. On a drag it places the overlay near the cursor, shows the per-display
 * number windows and starts a 16 ms timer that runs the hover checks. On release, or when
 * GetAsyncKeyState shows the button is already up, it resets the drag fields, runs one last hover
 * check and parks the window hidden at 1x1. When the isAirVisionInProcess check passes with an
 * ARGlassIndex other than 99, display counts and frame labels are shifted around that glass index.
 */
using Serilog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using Cursor = System.Windows.Input.Cursor;
using Cursors = System.Windows.Input.Cursors;
using Point = System.Windows.Point;
using SWF = System.Windows.Forms;
using SD = System.Drawing;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// MultiFrameWindow.xaml 的互動邏輯
    /// </summary>
    public partial class MultiFrameWindow : Window
    {
        private const uint SWP_NOSIZE = 0x0001;
        private const int SWP_NOMOVE = 0x0002;
        private const uint SWP_NOZORDER = 0x0004;

        /// <summary>
        /// Global hook whose OnMouseActivity feeds the drag state machine; this class also writes
        /// the hook's foregroundWindowHandle, IsMouseDragging and IsMouseLeftButtonDown.
        /// </summary>
        private MouseHook mouseHook = new MouseHook();

        private int index;
        private uint targetIndex;

        /// <summary>
        /// Receives Set_MainWindow_AutoCheckStartStop(false) when the overlay opens for a drag and
        /// (true) after the final hover check.
        /// </summary>
        private MultiScreen multiScreen;
        /// <summary>
        /// Created in Loaded with selfHandle; SetMultiFrameShowUpPosition hides it when
        /// isMaskWindowShow is set.
        /// </summary>
        private MaskWindow maskWindow;

        /// <summary>
        /// Created on demand by CreateNumberWindow(n), where window n shows device number n.
        /// </summary>
        private ShowNumberWindow showNumberWindow1;
        private ShowNumberWindow showNumberWindow2;
        private ShowNumberWindow showNumberWindow3;
        private ShowNumberWindow showNumberWindow4;
        private ShowNumberWindow showNumberWindow5;
        private ShowNumberWindow showNumberWindow6;
        private ShowNumberWindow showNumberWindow7;
        private ShowNumberWindow showNumberWindow8;
        /// <summary>
        /// Filled in order 1..N by InitializeNumberWindowList, so list position i holds window i+1;
        /// the show, hide and close loops index it up to totalMonitorCount, plus one when
        /// isAirVisionInProcess is set.
        /// </summary>
        private List<ShowNumberWindow> showNumberWindowsList = new List<ShowNumberWindow>();

        /// <summary>
        /// This window's HWND, set in Loaded; used to add WS_EX_NOACTIVATE, to reject the overlay
        /// as a drag target, and as the MaskWindow argument.
        /// </summary>
        private IntPtr selfHandle = IntPtr.Zero;
        /// <summary>
        /// Parses a color string through ColorConverter, which throws on a string it cannot parse,
        /// then freezes the brush so it can't be changed and can be used from any thread.
        /// </summary>
        private static SolidColorBrush MakeFrozenBrush(string hex)
        {
            var b = new SolidColorBrush(
                (System.Windows.Media.Color)ColorConverter.ConvertFromString(hex));
            b.Freeze();
            return b;
        }
        /// <summary>
        /// Copy of the dragged window's handle, taken each time the overlay is shown.
        /// </summary>
        private IntPtr windowHandle = IntPtr.Zero;

        /// <summary>
        /// Display count from the constructor; ResetTotalMonitorCountByGlassStatus lowers it by one
        /// when the glass check passes, so the glass slot is left out of it.
        /// </summary>
        private uint totalMonitorCount = 1;
        /// <summary>
        /// Defaults until SetControlFrameUI copies frameSetting[0..2] here; each value is passed to
        /// CheckAllControlFramesHoverStatus on every hover check.
        /// </summary>
        private uint multiFrameValue1 = 1;
        private uint multiFrameValue2 = 2;
        private uint multiFrameValue3 = 13;

        private uint frameIndex = 0;

        /// <summary>
        /// Cached result of the last GetAirVisionAppStatus call; while true, the number-window
        /// loops run over totalMonitorCount + 1 entries to count the glass slot again.
        /// </summary>
        private bool isAirVisionInProcess = false;


        /// <summary>
        /// Set false when the mask window is created; when true, showing the overlay hides the mask
        /// window and clears this flag.
        /// </summary>
        private bool isMaskWindowShow = false;

        //check window hover status
        // The drag-start window is cached in Mouse_OnMouseActivity
        // (GetAncestor(WindowFromPoint(...))) instead of querying the foreground window.
        //
        // The hover polling DispatcherTimer runs at Render priority on the UI thread.
        private bool isCheckHover = false;
        // State implementation variables
        private bool _wasDragging = false;

        /// <summary>
        /// True from the start of a drag until the dragged window's position
        /// is first seen to change.
        /// </summary>
        private bool _isFirstDragCheck = false;

        /// <summary>
        /// True after _preWindowLeft/_preWindowTop were read from the dragged window
        /// in the current drag.
        /// </summary>
        private bool _prePosInitialized = false;
        /// <summary>
        /// Screen-pixel left edge of the dragged window from GetWindowRect; a later sample that
        /// differs from this value or _preWindowTop marks the drag as a real window move.
        /// </summary>
        private int _preWindowLeft = 0;
        private int _preWindowTop = 0;
        /// <summary>
        /// Null whenever no polling is active; StartHoverPolling returns early while it is
        /// non-null, so no more than one timer runs.
        /// </summary>
        private DispatcherTimer _hoverPollTimer = null;

        /// <summary>
        /// Guards against re-entrant calls to CheckMultiFrameHover.
        /// </summary>
        private bool _isCheckHoverRunning = false;

        /// <summary>
        /// Cursor position in window coordinates, captured at each hover check.
        /// </summary>
        private Point _cachedCursorInWindow = new Point();
        private bool isMainDragEnter = false;
        private bool isSubDragEnter = false;

        private bool isMainDragEnter2 = false;
        private bool isSubDragEnter2 = false;

        private bool isMainDragEnter3 = false;
        private bool isSubDragEnter3 = false;

        private bool isMainDragEnter4 = false;
        private bool isSubDragEnter4 = false;

        private bool isMainDragEnter5 = false;
        private bool isSubDragEnter5 = false;

        private bool isMainDragEnter6 = false;
        private bool isSubDragEnter6 = false;

        private bool isMainDragEnter7 = false;
        private bool isSubDragEnter7 = false;

        private bool isMainDragEnter8 = false;
        private bool isSubDragEnter8 = false;




        private bool isMainDragEnterHU = false;
        private bool isMainDragEnterHD = false;

        private bool isMainDragEnterVL = false;
        private bool isMainDragEnterVR = false;

        private bool isMainDragEnterVLL = false;
        private bool isMainDragEnterVLR = false;

        private bool isMainDragEnterVRL = false;
        private bool isMainDragEnterVRR = false;

        private bool isMainDragEnterHUU = false;
        private bool isMainDragEnterHUD = false;

        private bool isMainDragEnterHDU = false;
        private bool isMainDragEnterHDD = false;

        private bool isMainDragEnterVR3LU = false;
        private bool isMainDragEnterVR3LD = false;
        private bool isMainDragEnterVR3R = false;

        private bool isMainDragEnterVL3L = false;
        private bool isMainDragEnterVL3RU = false;
        private bool isMainDragEnterVL3RD = false;

        private bool isMainDragEnterHU3U = false;
        private bool isMainDragEnterHU3DL = false;
        private bool isMainDragEnterHU3DR = false;

        private bool isMainDragEnterHD3UL = false;
        private bool isMainDragEnterHD3UR = false;
        private bool isMainDragEnterHD3D = false;

        private bool isMainDragEnterV3L = false;
        private bool isMainDragEnterV3M = false;
        private bool isMainDragEnterV3R = false;

        private bool isMainDragEnterH3U = false;
        private bool isMainDragEnterH3M = false;
        private bool isMainDragEnterH3D = false;

        private bool isMainDragEnterHV4LU = false;
        private bool isMainDragEnterHV4LD = false;
        private bool isMainDragEnterHV4RU = false;
        private bool isMainDragEnterHV4RD = false;

        /// <summary>
        /// Reads a window long value; used in Loaded with GWL_EXSTYLE to fetch the extended style
        /// before OR-ing in WS_EX_NOACTIVATE.
        /// </summary>
        [DllImport("user32.dll")]
        static extern int GetWindowLong(IntPtr hwnd, int index);

        [DllImport("user32.dll")]
        static extern int SetWindowLong(IntPtr hwnd, int index, int newStyle);

        /// <summary>
        /// GWL_EXSTYLE selects the extended style; WS_EX_NOACTIVATE keeps a click on the overlay
        /// from activating it and taking focus from the window being dragged.
        /// </summary>
        private const int GWL_EXSTYLE = (-20);
        private const int WS_EX_NOACTIVATE = 0x08000000;

        /// <summary>
        /// Order matters: CheckFrameSettingsForARGlass may lower totalMonitorCount, and the border
        /// layout call after it must see that final count. frameSettings needs at least three
        /// entries for SetControlFrameUI.
        /// </summary>
        public MultiFrameWindow(MultiScreen mScreen, uint deviceCount, uint[] multiFrameSettings)
        {
            InitializeComponent();

            multiScreen = mScreen;
            totalMonitorCount = deviceCount;

            CheckFrameSettingsForARGlass();
            SetControlFramePageBorderPosition(totalMonitorCount);
            SetControlFrameUI(multiFrameSettings);

            Topmost = true;
        }

        #region window event
        /// <summary>
        /// The HWND only exists once the window is loaded, so the extended style is changed here
        /// instead of in the constructor.
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs args)
        {
            WindowInteropHelper hWnd = new WindowInteropHelper(this);
            selfHandle = hWnd.Handle;
            int exStyle = GetWindowLong(selfHandle, GWL_EXSTYLE);
            exStyle |= WS_EX_NOACTIVATE;
            SetWindowLong(selfHandle, GWL_EXSTYLE, exStyle);

            // Parks the window hidden at 1x1 at (1,1), the same idle state the drag-end paths
            // restore.
            Action setSizeAction = () =>
            {
                this.Visibility = Visibility.Hidden;
                this.Width = 1;
                this.Height = 1;
                this.Left = 1;
                this.Top = 1;
            };

            this.Dispatcher.Invoke(setSizeAction);

            // CreateNumberWindows must run before InitializeNumberWindowList, because the list
            // copies the showNumberWindowN fields and would otherwise hold nulls.
            SetMainFrameStyleByDisplayCount(totalMonitorCount);
            CreateNumberWindows();
            InitializeNumberWindowList();
            CreateMaskWindows();

            // The hook is attached and started last, after the number-window list and mask window
            // that its handler's UI work uses have been built.
            mouseHook.OnMouseActivity += new SWF.MouseEventHandler(Mouse_OnMouseActivity);
            mouseHook.Start();
        }

        /// <summary>
        /// Stops the hook before closing windows so no further activity callbacks arrive. Number
        /// windows are closed only when maskWindow exists, which is the case only after Loaded has
        /// run.
        /// </summary>
        private void MultiFrameWindow_Closing(object sender, CancelEventArgs e)
        {
            mouseHook.Stop();
            if (maskWindow != null)
            {
                maskWindow.Close();
                CloseNumberWindows();
            }
        }

        /// <summary>
        /// Runs the check through Dispatcher.Invoke, which waits for the action to finish, so
        /// result is set before it is returned and the method can be called from a thread other
        /// than the UI thread.
        /// </summary>
        public bool GetMultiFrameWindowVisibility()
        {
            bool result = false;
            Action GetVisiAction = () =>
            {
                if (this.Visibility == Visibility.Visible)
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
            };

            this.Dispatcher.Invoke(GetVisiAction);

            return result;
        }

        /// <summary>
        /// 是否正在拖曳確認中或 MultiFrame 視窗顯示中.
        /// 用於觸發開啟檢查時，避免繼續檢查.
        /// </summary>
        public bool IsDragConfirmedOrShowing()
        {
            // isCheckHover is true from the moment a real window drag is detected until the button
            // is released or found stuck.
            return isCheckHover;
        }
        #endregion

        #region Check Air Vision app status
        /// <summary>
        /// Does something only when ARGlassIndex is not 99 and the process check finds a match. It
        /// then lowers totalMonitorCount and relabels the frames on the UI thread through a
        /// synchronous Invoke.
        /// </summary>
        public void CheckFrameSettingsForARGlass()
        {
            if ((DeviceStatus.ARGlassIndex != 99) && GetAirVisionAppStatus())
            {
                ResetTotalMonitorCountByGlassStatus();
                Action resetPageMenu = () =>
                {
                    AutoResetTargetFrameIndex();
                };
                this.Dispatcher.Invoke(resetPageMenu);
            }
        }

        /// <summary>
        /// Looks up processes by a fixed name (without the .exe extension); any match counts as
        /// running. The result is also cached in isAirVisionInProcess for the other methods.
        /// </summary>
        private bool GetAirVisionAppStatus()
        {
            Process[] airVisionProcessList = Process.GetProcessesByName("BRIVERIA_AirVision");

            if (airVisionProcessList.Length == 0)
            {
                isAirVisionInProcess = false;
            }
            else {
                isAirVisionInProcess = true;
            }

            Log.Information("[DisplayWidgetCenter::GetAirVisionAppStatus] AirVision Status: " + isAirVisionInProcess.ToString()
                            + ",  ARGlassIndex: " + DeviceStatus.ARGlassIndex.ToString());

            return isAirVisionInProcess;
        }

        /// <summary>
        /// Removes the glass from the display count. Example: deviceCount 3 with a glass index set
        /// and the process running gives totalMonitorCount 2.
        /// </summary>
        private void ResetTotalMonitorCountByGlassStatus()
        {
            if (isAirVisionInProcess && DeviceStatus.ARGlassIndex != 99)
            {
                totalMonitorCount = totalMonitorCount - 1;
            }
        }

        /// <summary>
        /// Maps a zero-based index among the non-glass displays to the device index by skipping the
        /// glass slot. Example with ARGlassIndex 1: 0 stays 0, 1 becomes 2, 2 becomes 3.
        /// </summary>
        private uint ResetTargetIndexByGlassIndex(uint originIndex)
        {
            if (!isAirVisionInProcess)
            {
                return originIndex;
            }

            if (originIndex >= DeviceStatus.ARGlassIndex)
            {
                originIndex = originIndex + 1;
            }

            return originIndex;
        }

        /// <summary>
        /// Relabels positions 0 through totalMonitorCount inclusive, which is one position more
        /// than the lowered count.
        /// </summary>
        private void AutoResetTargetFrameIndex()
        {
            for (uint i = 0; i < totalMonitorCount + 1; i++)
            {
                ResetTargetFrameIndex(i);
            }
        }

        /// <summary>
        /// Writes a one-based label into the frame for originIndex, skipping the glass number.
        /// Example with ARGlassIndex 1: origin 0 shows "1", origin 1 shows "3", origin 2 shows "4".
        /// With fewer than 5 displays it uses the MainFrame…MainFrame4 controls, otherwise
        /// MainFrameB1…B8; origins 8 and above change nothing.
        /// </summary>
        private void ResetTargetFrameIndex(uint originIndex)
        {
            if (!isAirVisionInProcess)
            {
                return;
            }

            uint newIndex = 0;
            if (originIndex >= DeviceStatus.ARGlassIndex)
            {
                newIndex = originIndex + 2;
            }
            else
            {
                newIndex = originIndex + 1;
            }

            Log.Information("[DisplayWidgetCenter::ResetTargetFrameIndex] originIndex: " + originIndex.ToString() + " ,targetIndex: " + newIndex.ToString());

            switch (originIndex)
            {
                case (0):
                    if (totalMonitorCount < 5)
                    {
                        MainFrame.Content = newIndex.ToString();
                    }
                    else
                    {
                        MainFrameB1.Content = newIndex.ToString();
                    }
                    break;
                case (1):
                    if (totalMonitorCount < 5)
                    {
                        MainFrame2.Content = newIndex.ToString();
                    }
                    else
                    {
                        MainFrameB2.Content = newIndex.ToString();
                    }
                    break;
                case (2):
                    if (totalMonitorCount < 5)
                    {
                        MainFrame3.Content = newIndex.ToString();
                    }
                    else
                    {
                        MainFrameB3.Content = newIndex.ToString();
                    }
                    break;
                case (3):
                    if (totalMonitorCount < 5)
                    {
                        MainFrame4.Content = newIndex.ToString();
                    }
                    else
                    {
                        MainFrameB4.Content = newIndex.ToString();
                    }
                    break;
                case (4):
                    MainFrameB5.Content = newIndex.ToString();
                    break;
                case (5):
                    MainFrameB6.Content = newIndex.ToString();
                    break;
                case (6):
                    MainFrameB7.Content = newIndex.ToString();
                    break;
                case (7):
                    MainFrameB8.Content = newIndex.ToString();
                    break;
                default:
                    return;
            }
        }
        #endregion

        #region mask window setting
        /// <summary>
        /// The mask window starts out shown, yet isMaskWindowShow is set false, so
        /// SetMultiFrameShowUpPosition will not hide it until something else sets that flag.
        /// </summary>
        private void CreateMaskWindows()
        {
            maskWindow = new MaskWindow(selfHandle);
            maskWindow.Show();

            isMaskWindowShow = false;
        }
        #endregion

        #region number window for icon

        /// <summary>
        /// Creates number window 'count' the first time and reuses it later, then shows it and sets
        /// its number. Callers pass a count from 1 to 8, the only values with a case.
        /// </summary>
        private void CreateNumberWindow(int count)
        {
            ShowNumberWindow temp = null;
            switch (count)
            {
                case (1):
                    if (showNumberWindow1 == null)
                    {
                        showNumberWindow1 = new ShowNumberWindow();
                    }
                    temp = showNumberWindow1;
                    break;
                case (2):
                    if (showNumberWindow2 == null)
                    {
                        showNumberWindow2 = new ShowNumberWindow();
                    }
                    temp = showNumberWindow2;
                    break;
                case (3):
                    if (showNumberWindow3 == null)
                    {
                        showNumberWindow3 = new ShowNumberWindow();
                    }
                    temp = showNumberWindow3;
                    break;
                case (4):
                    if (showNumberWindow4 == null)
                    {
                        showNumberWindow4 = new ShowNumberWindow();
                    }
                    temp = showNumberWindow4;
                    break;
                case (5):
                    if (showNumberWindow5 == null)
                    {
                        showNumberWindow5 = new ShowNumberWindow();
                    }
                    temp = showNumberWindow5;
                    break;
                case (6):
                    if (showNumberWindow6 == null)
                    {
                        showNumberWindow6 = new ShowNumberWindow();
                    }
                    temp = showNumberWindow6;
                    break;
                case (7):
                    if (showNumberWindow7 == null)
                    {
                        showNumberWindow7 = new ShowNumberWindow();
                    }
                    temp = showNumberWindow7;
                    break;
                case (8):
                    if (showNumberWindow8 == null)
                    {
                        showNumberWindow8 = new ShowNumberWindow();
                    }
                    temp = showNumberWindow8;
                    break;
            }

            temp.Show();
            temp.SetDeviceNumber((uint)count);
        }

        /// <summary>
        /// With the glass process running, windows 1 through totalMonitorCount + 1 are created to
        /// restore the glass slot. Example: lowered count 2 gives windows 1, 2 and 3. With no
        /// process and a count of 0, no window is created.
        /// </summary>
        private void CreateNumberWindows()
        {
            if (totalMonitorCount == 0 && !isAirVisionInProcess)
            {
                return;
            }

            if (isAirVisionInProcess)
            {
                for (int i = 1; i < totalMonitorCount + 2; i++)
                {
                    CreateNumberWindow(i);
                }
            }
            else
            {
                for (int i = 1; i < totalMonitorCount + 1; i++)
                {
                    CreateNumberWindow(i);
                }
            }
        }

        /// <summary>
        /// Builds the list with the same count CreateNumberWindows used, so every entry is a
        /// created window. A total of 0 or above 8 matches no case and leaves the list empty.
        /// </summary>
        private void InitializeNumberWindowList()
        {
            showNumberWindowsList.Clear();
            uint totalCount = 0;
            if (isAirVisionInProcess)
            {
                totalCount = totalMonitorCount + 1;
            }
            else
            {
                totalCount = totalMonitorCount;
            }
            switch (totalCount)
            {
                case (1):
                    showNumberWindowsList.Add(showNumberWindow1);
                    break;
                case (2):
                    showNumberWindowsList.Add(showNumberWindow1);
                    showNumberWindowsList.Add(showNumberWindow2);
                    break;
                case (3):
                    showNumberWindowsList.Add(showNumberWindow1);
                    showNumberWindowsList.Add(showNumberWindow2);
                    showNumberWindowsList.Add(showNumberWindow3);
                    break;
                case (4):
                    showNumberWindowsList.Add(showNumberWindow1);
                    showNumberWindowsList.Add(showNumberWindow2);
                    showNumberWindowsList.Add(showNumberWindow3);
                    showNumberWindowsList.Add(showNumberWindow4);
                    break;
                case (5):
                    showNumberWindowsList.Add(showNumberWindow1);
                    showNumberWindowsList.Add(showNumberWindow2);
                    showNumberWindowsList.Add(showNumberWindow3);
                    showNumberWindowsList.Add(showNumberWindow4);
                    showNumberWindowsList.Add(showNumberWindow5);
                    break;
                case (6):
                    showNumberWindowsList.Add(showNumberWindow1);
                    showNumberWindowsList.Add(showNumberWindow2);
                    showNumberWindowsList.Add(showNumberWindow3);
                    showNumberWindowsList.Add(showNumberWindow4);
                    showNumberWindowsList.Add(showNumberWindow5);
                    showNumberWindowsList.Add(showNumberWindow6);
                    break;
                case (7):
                    showNumberWindowsList.Add(showNumberWindow1);
                    showNumberWindowsList.Add(showNumberWindow2);
                    showNumberWindowsList.Add(showNumberWindow3);
                    showNumberWindowsList.Add(showNumberWindow4);
                    showNumberWindowsList.Add(showNumberWindow5);
                    showNumberWindowsList.Add(showNumberWindow6);
                    showNumberWindowsList.Add(showNumberWindow7);
                    break;
                case (8):
                    showNumberWindowsList.Add(showNumberWindow1);
                    showNumberWindowsList.Add(showNumberWindow2);
                    showNumberWindowsList.Add(showNumberWindow3);
                    showNumberWindowsList.Add(showNumberWindow4);
                    showNumberWindowsList.Add(showNumberWindow5);
                    showNumberWindowsList.Add(showNumberWindow6);
                    showNumberWindowsList.Add(showNumberWindow7);
                    showNumberWindowsList.Add(showNumberWindow8);
                    break;
            }
        }

        /// <summary>
        /// While the glass process runs, the entry whose zero-based position equals ARGlassIndex is
        /// hidden and all others are shown. Example: ARGlassIndex 1 with lowered count 2 shows
        /// positions 0 and 2 and hides position 1.
        /// </summary>
        private void ShowNumberWindows()
        {
            if (isAirVisionInProcess)
            {
                for (int i = 0; i < totalMonitorCount + 1; i++)
                {
                    if (i != DeviceStatus.ARGlassIndex)
                    {
                        showNumberWindowsList[i].SetWindowShow();
                    }
                    else
                    {
                        showNumberWindowsList[i].SetWindowHide();
                    }
                }
            }
            else
            {
                for (int i = 0; i < totalMonitorCount; i++)
                {
                    showNumberWindowsList[i].SetWindowShow();
                }
            }
        }

        /// <summary>
        /// Uses the same bounds as ShowNumberWindows, so every entry that could have been shown is
        /// hidden.
        /// </summary>
        private void HideNumberWindows()
        {
            if (isAirVisionInProcess)
            {
                for (int i = 0; i < totalMonitorCount + 1; i++)
                {
                    showNumberWindowsList[i].SetWindowHide();
                }
            }
            else
            {
                for (int i = 0; i < totalMonitorCount; i++)
                {
                    showNumberWindowsList[i].SetWindowHide();
                }
            }
        }

        /// <summary>
        /// Closes the same range of entries; it is only called from Closing after Loaded has filled
        /// the list.
        /// </summary>
        private void CloseNumberWindows()
        {
            if (isAirVisionInProcess)
            {
                for (int i = 0; i < totalMonitorCount + 1; i++)
                {
                    showNumberWindowsList[i].Close();
                }
            }
            else
            {
                for (int i = 0; i < totalMonitorCount; i++)
                {
                    showNumberWindowsList[i].Close();
                }
            }
        }
        #endregion

        #region Mouse drag event
        /// <summary>
        /// Drag state machine driven by every hook event. Button-down starts a drag record, moves
        /// while the button is held look for window movement and then open the overlay, and release
        /// tears everything down. Any exception is logged and not rethrown.
        /// </summary>
        private void Mouse_OnMouseActivity(object sender, SWF.MouseEventArgs e)
        {
            try
            {
                // The hook's own button state is used here; CheckMultiFrameHover compares it with
                // GetAsyncKeyState to catch a missed release.
                bool isMouseDown = mouseHook.IsMouseLeftButtonDown;

                // Start of new drag
                if (isMouseDown && !_wasDragging)
                {
                    _wasDragging = true;
                    _isFirstDragCheck = true;
                    _prePosInitialized = false;
                    _preWindowLeft = 0;
                    _preWindowTop = 0;

                    //drag check — use WindowFromPoint (not Z-order) so the window under the
                    // cursor is identified correctly on all monitors.
                    SD.Point cursPos = SWF.Cursor.Position;
                    // WindowFromPoint can return a child control, so GetAncestor with GA_ROOT
                    // climbs to the top-level window that actually moves. If nothing is hit, or
                    // the hit is this overlay, the foreground window is used instead.
                    IntPtr hitWnd = WindowController.WindowFromPoint(new SD.Point(cursPos.X, cursPos.Y));
                    IntPtr hitRoot = hitWnd != IntPtr.Zero
                        ? WindowController.GetAncestor(hitWnd, WindowController.GA_ROOT)
                        : IntPtr.Zero;
                    if (hitRoot != IntPtr.Zero && hitRoot != selfHandle)
                    {
                        mouseHook.foregroundWindowHandle = hitRoot;
                    }
                    else
                    {
                        mouseHook.foregroundWindowHandle = WindowController.GetForegroundWindow();
                    }
                }

                // Detect mouse button released
                if (!isMouseDown)
                {
                    // Capture state BEFORE resetting
                    bool wasCheckHover = isCheckHover;

                    // Full reset of the drag state
                    isCheckHover = false;
                    // Every drag field is cleared here so the next button-down starts a fresh drag
                    // record.
                    _wasDragging = false;
                    _isFirstDragCheck = false;
                    _prePosInitialized = false;
                    mouseHook.IsMouseDragging = false;
                    _preWindowLeft = 0;
                    _preWindowTop = 0;

                    // Drag-end always touches WPF UI (overlay may be visible even when
                    // isCheckHover=false due to last-frame race with BeginInvoke).
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // Polling stops first, so no timer tick can run a hover check after the
                        // final one below.
                        StopHoverPolling();

                        // The final hover check runs only if the overlay was opened for this drag,
                        // and main-window auto checking is turned back on afterwards.
                        if (wasCheckHover)
                        {
                            CheckMultiFrameHover();
                            multiScreen.Set_MainWindow_AutoCheckStartStop(true);
                        }

                        // Always hide the overlay
                        FramePageBorder.Visibility = Visibility.Hidden;
                        // Even without a drag the overlay is parked hidden at 1x1, because an
                        // overlay-show action queued just before release may already have made it
                        // visible.
                        this.Visibility = Visibility.Hidden;
                        this.Width = 1;
                        this.Height = 1;
                        this.Left = 1;
                        this.Top = 1;
                        HideNumberWindows();
                    }));
                }
                else
                {
                    //track the dragged window position.
                    if (_isFirstDragCheck)
                    {
                        // A zero handle is only logged; the block below then skips tracking, so no
                        // drag can be detected this time.
                        if (mouseHook.foregroundWindowHandle == IntPtr.Zero)
                        {
                            Log.Information("[DisplayWidgetCenter::Mouse_OnMouseActivity] foregroundWindowHandle is null during drag detection");
                        }

                        if (mouseHook.foregroundWindowHandle != IntPtr.Zero)
                        {
                            WindowStructures.RECT tempRect;
                            // GetWindowRect returns screen-pixel coordinates of the window
                            // recorded at button-down.
                            WindowController.GetWindowRect(mouseHook.foregroundWindowHandle, out tempRect);

                            // Anchor to the window's drag-start position.
                            if (!_prePosInitialized)
                            {
                                // The first sample only anchors the position. Example: anchor
                                // (100,200), an identical next sample changes nothing, and a
                                // sample at (130,210) differs, so the drag is detected.
                                _preWindowLeft = tempRect.Left;
                                _preWindowTop = tempRect.Top;
                                _prePosInitialized = true;
                            }
                            else if (_preWindowLeft != tempRect.Left || _preWindowTop != tempRect.Top)
                            {
                                _isFirstDragCheck = false;

                                // Capacity is the title length plus one so there is room for the
                                // terminating null character.
                                StringBuilder sb = new StringBuilder(WindowController.GetWindowTextLength(mouseHook.foregroundWindowHandle) + 1);
                                WindowController.GetWindowText(mouseHook.foregroundWindowHandle, sb, sb.Capacity);

                                // Exclude the program's own tool windows.
                                if (sb != null)
                                {
                                    string text = sb.ToString();
                                    // A drag of this program's own windows, matched by title,
                                    // never sets IsMouseDragging, so the overlay stays hidden for
                                    // them.
                                    if (!text.Contains("DisplayWidget Center")
                                        && !text.Contains("DeviceInfoWindow")
                                        && !text.Contains("PIPPBPWindow")
                                        && !text.Contains("PIPDragPreviewWindow")
                                        && !text.Contains("ApplyWarning")
                                        && !text.Contains("OkCancelWindow")
                                        && !text.Contains("Smart Voice Control"))
                                    {
                                        // From here on, the check below shows the overlay on the
                                        // next event that reaches it.
                                        mouseHook.IsMouseDragging = true;
                                    }
                                }
                            }
                            else
                            {
                                // Keep updating tracked position
                                _preWindowLeft = tempRect.Left;
                                _preWindowTop = tempRect.Top;
                            }
                        }
                    }

                    // Only set isCheckHover on the leading edge (first drag frame).
                    // Without this guard, every mouse-move frame while dragging would
                    // reposition and show the overlay again.
                    if (mouseHook.IsMouseDragging && !isCheckHover)
                    {
                        // isCheckHover is set at once, before the queued action runs, so later
                        // events skip this block; the action checks it again because a release may
                        // have cleared it in the meantime.
                        isCheckHover = true;
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            if (!isCheckHover)
                            {
                                return;
                            }

                            SetMultiFrameShowUpPosition();
                            StartHoverPolling();
                        }));
                        // Main-window auto checking stays off while the overlay is shown; both
                        // release paths turn it back on after their final hover check.
                        multiScreen.Set_MainWindow_AutoCheckStartStop(false);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::Mouse_OnMouseActivity] Error: " + ex.ToString());
            }
        }
        // Polls the hover state on the UI thread while dragging,
        // every 16 ms at Render priority.
        private void StartHoverPolling()
        {
            // Returns early if a timer already exists, so repeated calls don't stack ticks.
            if (_hoverPollTimer != null)
            {
                return;
            }
            // Created inside the dispatcher action, so the timer ticks on the UI thread, at Render
            // priority, about every 16 ms.
            _hoverPollTimer = new DispatcherTimer(DispatcherPriority.Render)
            {
                Interval = TimeSpan.FromMilliseconds(16)
            };
            _hoverPollTimer.Tick += (s, e) => CheckMultiFrameHover();
            _hoverPollTimer.Start();
        }

        /// <summary>
        /// Setting the field to null lets a later StartHoverPolling create a new timer.
        /// </summary>
        private void StopHoverPolling()
        {
            _hoverPollTimer?.Stop();
            _hoverPollTimer = null;
        }

        /// <summary>
        /// Stops hover polling and clears isCheckHover before the window is closed,
        /// so a late CheckMultiFrameHover call exits at its guard.
        /// </summary>
        public void PrepareForClose()
        {
            // After this, any queued overlay-show action returns at its isCheckHover check and no
            // tick is left to call CheckMultiFrameHover.
            StopHoverPolling();
            isCheckHover = false;
        }

        /// <summary>
        /// Runs on each timer tick and once at release. It captures the cursor, ends the drag if
        /// the button is really up, and otherwise runs the main-frame and three control-frame hover
        /// checks.
        /// </summary>
        private void CheckMultiFrameHover()
        {
            // Exit immediately if a previous invocation is still running.
            if (_isCheckHoverRunning)
            {
                return;
            }

            // PresentationSource null = window not composited/laid out yet.
            if (PresentationSource.FromVisual(this) == null)
            {
                // A window with no PresentationSource can't convert screen points, so polling
                // stops instead of failing on every tick.
                StopHoverPolling();
                return;
            }

            // Capture cursor position directly from Windows Forms, bypassing WPF
            System.Drawing.Point physicalCursorPos = System.Windows.Forms.Cursor.Position;
            // Converts the screen-pixel cursor into this window's coordinates; the hover checks
            // read this cached point.
            _cachedCursorInWindow = this.PointFromScreen(new Point(physicalCursorPos.X, physicalCursorPos.Y));

            // Check if actual button is released but hook says it's still down (stuck state)
            if (mouseHook.IsMouseLeftButtonDown && (WindowController.GetAsyncKeyState(1) & 0x8000) == 0)
            {
                // Capture state BEFORE resetting
                bool wasCheckHover = isCheckHover;

                // Force reset mouse state
                mouseHook.IsMouseLeftButtonDown = false;
                mouseHook.IsMouseDragging = false;
                isCheckHover = false;
                _wasDragging = false;
                _isFirstDragCheck = false;
                _prePosInitialized = false;
                _preWindowLeft = 0;
                _preWindowTop = 0;
                StopHoverPolling();

                // If we were showing the widget, check the target before hiding
                if (wasCheckHover)
                {
                    // The guard is set by hand because this final check runs inside the
                    // stuck-button branch, before the usual guarded block.
                    _isCheckHoverRunning = true;
                    try
                    {
                        CheckAllMainFrameHoverStatus();
                        CheckAllControlFramesHoverStatus(multiFrameValue1);
                        CheckAllControlFramesHoverStatus(multiFrameValue2);
                        CheckAllControlFramesHoverStatus(multiFrameValue3);
                    }
                    finally
                    {
                        _isCheckHoverRunning = false;
                    }

                    multiScreen.Set_MainWindow_AutoCheckStartStop(true);
                }

                // Now hide the widget
                FramePageBorder.Visibility = Visibility.Hidden;
                this.Visibility = Visibility.Hidden;
                this.Width = 1;
                this.Height = 1;
                this.Left = 1;
                this.Top = 1;
                HideNumberWindows();
                return;
            }

            // Lock the guard for the entire check body.
            _isCheckHoverRunning = true;
            try
            {
                CheckAllMainFrameHoverStatus();
                CheckAllControlFramesHoverStatus(multiFrameValue1);
                CheckAllControlFramesHoverStatus(multiFrameValue2);
                CheckAllControlFramesHoverStatus(multiFrameValue3);
            }
            finally
            {
                _isCheckHoverRunning = false;
            }
        }

        /// <summary>
        /// Places the 826x440 overlay near the cursor on the screen under it, keeping it inside
        /// that screen's working area, then shows the number windows.
        /// </summary>
        private void SetMultiFrameShowUpPosition()
        {
            windowHandle = mouseHook.foregroundWindowHandle;

            SD.Point pos = SWF.Cursor.Position;
            SWF.Screen screen = SWF.Screen.FromPoint(new SD.Point(pos.X, pos.Y));

            // Horizontal: keep the overlay within the active screen's working area.
            if (pos.X < screen.WorkingArea.Left + 230)
            {
                pos.X = screen.WorkingArea.Left + 10;
            }
            else if (pos.X >= screen.WorkingArea.Right - 700)
            {
                // Cursor within 700 px of the right edge: pull overlay left.
                pos.X = screen.WorkingArea.Right - 880;
            }
            else
            {
                pos.X = pos.X - 420;
            }

            // Vertical: keep the overlay within the working area, depending on
            // the layout used for the display count.
            if (pos.Y < screen.WorkingArea.Top + 120 && totalMonitorCount >= 5)
            {
                // With 5 or more displays the overlay is taller, so different margins apply.
                // Example with bottom 1040: y 700 becomes 460, y 300 becomes 220, and y 50 becomes
                // Top+50.
                pos.Y = screen.WorkingArea.Top + 50;
            }
            else if (pos.Y >= screen.WorkingArea.Bottom - 320 && totalMonitorCount < 5)
            {
                // With fewer than 5 displays and bottom 1040, y 800 becomes 760 and y 300 becomes
                // 330.
                pos.Y = screen.WorkingArea.Bottom - 280;
            }
            else if (pos.Y >= screen.WorkingArea.Bottom - 450 && totalMonitorCount >= 5)
            {
                pos.Y = screen.WorkingArea.Bottom - 580;
            }
            else if (totalMonitorCount < 5)
            {
                pos.Y = pos.Y + 30;
            }
            else
            {
                pos.Y = pos.Y - 80;
            }

            // The adjusted screen point is converted through PointFromScreen, and the result is
            // used as the new Left and Top.
            Point windowPoint = this.PointFromScreen(new Point(pos.X, pos.Y));

            // Captured before the lambda executes.
            double newX = windowPoint.X;
            double newY = windowPoint.Y;

            Action setMultiFrameShowUpPositionAction = () =>
            {
                this.Left = newX;
                this.Top = newY;
                this.Width = 826;
                this.Height = 440;
                this.Visibility = Visibility.Visible;
            };

            // Invoke waits for the move to finish, so the overlay is visible before the mask and
            // number windows are updated.
            this.Dispatcher.Invoke(setMultiFrameShowUpPositionAction);

            if (isMaskWindowShow)
            {
                maskWindow.SetWindowHide();
                isMaskWindowShow = false;
            }

            // Number windows are shown after the overlay, using the same glass-slot rules as
            // ShowNumberWindows.
            ShowNumberWindows();
        }
        #endregion

        #region Window Control UI setting

        /// <summary>
        /// Needs at least three settings. Each value is stored for the hover checks, and all
        /// control frames are disabled before each value is placed into slots 1 to 3, so old
        /// placements don't remain.
        /// </summary>
        public void SetControlFrameUI(uint[] frameSetting)
        {
            multiFrameValue1 = frameSetting[0];
            multiFrameValue2 = frameSetting[1];
            multiFrameValue3 = frameSetting[2];

            SetAllControlFrameDisable();

            SetControlFramePositionByIndex(multiFrameValue1, 1);
            SetControlFramePositionByIndex(multiFrameValue2, 2);
            SetControlFramePositionByIndex(multiFrameValue3, 3);
        }
        #endregion
    }
}
