/*
 * Shows a small topmost panel of display frames near the cursor whenever a global mouse hook
 * reports a drag, and hides it again when the drag ends. The constructor works out the display
 * count and builds the frame layout. When the window loads, it parks itself hidden at 1×1, creates
 * numbered overlay windows and a mask window, and then starts the hook. Each hook event is
 * marshalled to the UI thread, and the isCheckHover flag decides between the two drag phases: the
 * first drag event places the panel, and later ones run hover checks. When an AR glass index is
 * set and a process named BRIVERIA_AirVision is running, one display is left out of the count, and
 * frame labels and overlay windows skip that display's number.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// MultiFrameWindow.xaml 的互動邏輯
    /// </summary>
    public partial class MultiFrameWindow : Window
    {
        /// <summary>
        /// Flag values for the Win32 SetWindowPos call: keep size, keep position and keep Z-order.
        /// </summary>
        private const uint SWP_NOSIZE = 1;
        private const int SWP_NOMOVE = 2;
        private const uint SWP_NOZORDER = 4;

        /// <summary>
        /// Overlay windows in display-number order, so list index i holds the window numbered i +
        /// 1. ShowNumberWindows, HideNumberWindows and CloseNumberWindows all rely on this order.
        /// </summary>
        System.Collections.Generic.List<ShowNumberWindow> showNumberWindowsList = new System.Collections.Generic.List<ShowNumberWindow>();

        //Hook listener
        private MouseHook mouseHook = new MouseHook();
        private AppEvent appEvent = new AppEvent();

        private int index = 0;
        private uint targetIndex = 0;

        /// <summary>
        /// The order matters here. InitializeComponent creates the named frame controls, and
        /// CheckFrameSettingsForARGlass can lower totalMonitorCount before the page border and
        /// control frames are laid out from it.
        /// </summary>
        public MultiFrameWindow(MultiScreen mScreen, uint deviceCount, uint[] multiFrameSettings)
        {
            InitializeComponent();
            multiScreen = mScreen;
            totalMonitorCount = deviceCount;

            //AOSP device
            CheckFrameSettingsForARGlass();
            SetControlFramePageBorderPosition(totalMonitorCount);
            SetControlFrameUI(multiFrameSettings);

            //Front
            Topmost = true;          
        }

        /// <summary>
        /// Used to stop the main window's automatic check during a drag and to restart it after the
        /// drop.
        /// </summary>
        private MultiScreen multiScreen;
        //遮罩視窗
        private MaskWindow maskWindow;
        //自定義視窗
        private ShowNumberWindow showNumberWindow1;
        private ShowNumberWindow showNumberWindow2;
        private ShowNumberWindow showNumberWindow3;
        private ShowNumberWindow showNumberWindow4;
        private ShowNumberWindow showNumberWindow5;
        private ShowNumberWindow showNumberWindow6;
        private ShowNumberWindow showNumberWindow7;
        private ShowNumberWindow showNumberWindow8;

        /// <summary>
        /// This window's own handle, read in MainWindow_Loaded and passed to the mask window.
        /// </summary>
        private IntPtr selfHandle = IntPtr.Zero;
        /// <summary>
        /// Foreground window reported by the hook when a drag first shows the panel.
        /// </summary>
        private IntPtr windowHandle = IntPtr.Zero;

        //目前顯示數量
        private uint totalMonitorCount = 1;
        /// <summary>
        /// The three configured control-frame values. SetControlFrameUI replaces these defaults,
        /// and CheckMultiFrameHover tests them in this order.
        /// </summary>
        private uint multiFrameValue1 = 1, multiFrameValue2 = 2, multiFrameValue3 = 13;
        private uint frameIndex = 0;
        /// <summary>
        /// Tracks whether the mask window counts as visible. SetMultiFrameShowUpPosition hides the
        /// mask only when this is true.
        /// </summary>
        private bool isMaskWindowShow;
        /// <summary>
        /// False while the panel is parked. It becomes true once a drag has placed the panel, and
        /// is reset when the mouse event arrives without a drag.
        /// </summary>
        private bool isCheckHover = false;

        /// <summary>
        /// Stays false unless GetAirVisionAppStatus runs, which happens only when ARGlassIndex is
        /// not 99.
        /// </summary>
        private bool isAirVisionInProcess;

        //Check Drag 
        private bool isMainDragEnter, isSubDragEnter, isMainDragEnter2, isSubDragEnter2, isMainDragEnter3, isSubDragEnter3, isMainDragEnter4, isSubDragEnter4;
        private bool isMainDragEnter5, isSubDragEnter5, isMainDragEnter6, isSubDragEnter6, isMainDragEnter7, isSubDragEnter7, isMainDragEnter8, isSubDragEnter8;
        private bool isMainDragEnterHU, isMainDragEnterHD, isMainDragEnterVL, isMainDragEnterVR, isMainDragEnterVLL, isMainDragEnterVLR, isMainDragEnterVRL, isMainDragEnterVRR;
        private bool isMainDragEnterHUU, isMainDragEnterHUD, isMainDragEnterHDU, isMainDragEnterHDD, isMainDragEnterVR3LU, isMainDragEnterVR3LD, isMainDragEnterVR3R, isMainDragEnterVL3L, isMainDragEnterVL3RU, isMainDragEnterVL3RD;
        private bool isMainDragEnterHU3U, isMainDragEnterHU3DL, isMainDragEnterHU3DR, isMainDragEnterHD3UL, isMainDragEnterHD3UR, isMainDragEnterHD3D, isMainDragEnterV3L, isMainDragEnterV3M, isMainDragEnterV3R, isMainDragEnterH3U, isMainDragEnterH3M, isMainDragEnterH3D;
        private bool isMainDragEnterHV4LU, isMainDragEnterHV4LD, isMainDragEnterHV4RU, isMainDragEnterHV4RD;
        /// <summary>
        /// Runs after the window exists, so a real handle is available for the mask window. The
        /// panel is parked hidden at 1×1 near the origin until a drag shows it.
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            selfHandle = new WindowInteropHelper(this).Handle;
            Dispatcher.Invoke(() =>
            {
                Visibility = Visibility.Hidden;
                Width = 1;
                Height = 1;

                Left = 1;
                Top = 1;
            });

            //============================
            SetMainFrameStyleByDisplayCount(totalMonitorCount);
            // Number windows must exist before InitializeNumberWindowList reads them into the
            // list.
            CreateNumberWindows();
            InitializeNumberWindowList();
            CreateMaskWindows();

            // The hook is started last, so every window its handler touches already exists.
            mouseHook.OnMouseActivity += new MouseEventHandler(Mouse_OnMouseActivity);
            mouseHook.Start();
        }

        /// <summary>
        /// Stops the hook first, so no handler runs against windows that are closing. Number
        /// windows are closed only when the mask exists, which means Loaded has run.
        /// </summary>
        private void MultiFrameWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            mouseHook.Stop();
            if (maskWindow != null)
            {
                maskWindow.Close();
                CloseNumberWindows();
            }
        }

        /// <summary>
        /// Dispatcher.Invoke lets other threads read Visibility and blocks until the read finishes.
        /// Hidden and Collapsed both give false.
        /// </summary>
        public bool GetMultiFrameWindowVisibility()
        {
            bool status = false;

            Dispatcher.Invoke(() =>
            {
                if (Visibility == Visibility.Visible)
                {
                    status = true;
                }
                else
                {
                    status = false;
                }
            });

            return status;
        }

        //=================================
        //AOSP device
        public void CheckFrameSettingsForARGlass()
        {
            // An ARGlassIndex of 99 skips the whole adjustment, and isAirVisionInProcess keeps its
            // default of false.
            if(DeviceStatus.ARGlassIndex != 99)
            {
                if(GetAirVisionAppStatus())
                {
                    ResetTotalMonitorCountByGlassStatus();

                    Dispatcher.Invoke(() =>
                    {
                        AutoResetTargetFrameIndex();                   
                    });
                }
            }
        }

        //Check AirVision App
        private bool GetAirVisionAppStatus()
        {            
            // Checks for a running process by name, caches the result in isAirVisionInProcess for
            // later methods, and logs it.
            if (Process.GetProcessesByName("BRIVERIA_AirVision").Length == 0)
            {
                isAirVisionInProcess = false;
            }
            else
            {
                isAirVisionInProcess = true;
            }

            Serilog.Log.Information("[DisplayWidgetCenter::GetAirVisionAppStatus] AirVision Status: " + isAirVisionInProcess.ToString() + ",  ARGlassIndex: " + DeviceStatus.ARGlassIndex.ToString());
            return isAirVisionInProcess;
        }

        /// <summary>
        /// Takes one display out of the count when the glass display is being served by the
        /// AirVision process.
        /// </summary>
        private void ResetTotalMonitorCountByGlassStatus()
        {
            if(isAirVisionInProcess && DeviceStatus.ARGlassIndex != 99)
            {
                totalMonitorCount--;
            }
        }

        /// <summary>
        /// Maps an index to the one after it once it reaches the glass index. For example, with
        /// ARGlassIndex 2, index 1 stays 1 and index 2 becomes 3.
        /// </summary>
        private uint ResetTargetIndexByGlassIndex(uint originIndex)
        {
            //AirVision not existed
            if(!isAirVisionInProcess)
            {
                return originIndex;
            }

            //AirVision existed
            if (originIndex >= DeviceStatus.ARGlassIndex)
            {
                originIndex += 1;
            }

            return originIndex;
        }

        /// <summary>
        /// Relabels frames 0 through totalMonitorCount, which is one more than the reduced count.
        /// </summary>
        private void AutoResetTargetFrameIndex()
        {
            for (uint i = 0; i < totalMonitorCount + 1; i++)
            {
                ResetTargetFrameIndex(i);
            }
        }

        /// <summary>
        /// Writes a 1-based label on each frame that skips the glass display's number. For example,
        /// with ARGlassIndex 1, frame 0 shows "1", frame 1 shows "3" and frame 2 shows "4". Nothing
        /// changes unless AirVision is running.
        /// </summary>
        private void ResetTargetFrameIndex(uint originIndex)
        {
            if(!isAirVisionInProcess)
            {
                return;
            }

            uint resetIndex = 0;
            if (originIndex >= DeviceStatus.ARGlassIndex)
            {               
                resetIndex = originIndex + 2;
            }
            else
            {           
                resetIndex = originIndex + 1;
            }

            Serilog.Log.Information("[DisplayWidgetCenter::ResetTargetFrameIndex] originIndex: " + originIndex.ToString() + " ,targetIndex: " + resetIndex.ToString());

            // Fewer than five displays use the MainFrame layout, and five or more use the
            // MainFrameB layout. Because of this, indexes 4 to 7 exist only in the B layout.
            switch (originIndex)
            {
                case 0:
                    if (totalMonitorCount < 5)
                    {
                        MainFrame.Content = resetIndex.ToString();
                    }
                    else
                    {
                        MainFrameB1.Content = resetIndex.ToString();
                    }
                    break;
                case 1:
                    if (totalMonitorCount < 5)
                    {
                        MainFrame2.Content = resetIndex.ToString();
                    }
                    else
                    {
                        MainFrameB2.Content = resetIndex.ToString();
                    }
                    break;
                case 2:
                    if (totalMonitorCount < 5)
                    {
                        MainFrame3.Content = resetIndex.ToString();
                    }
                    else
                    {
                        MainFrameB3.Content = resetIndex.ToString();
                    }
                    break;
                case 3:
                    if (totalMonitorCount < 5)
                    {
                        MainFrame4.Content = resetIndex.ToString();
                    }
                    else
                    {
                        MainFrameB4.Content = resetIndex.ToString();
                    }
                    break;
                case 4:
                    MainFrameB5.Content = resetIndex.ToString();
                    break;
                case 5:
                    MainFrameB6.Content = resetIndex.ToString();
                    break;
                case 6:
                    MainFrameB7.Content = resetIndex.ToString();
                    break;
                case 7:
                    MainFrameB8.Content = resetIndex.ToString();
                    break;
                default:
                    break;
            }
        }

        //=================================
        private void CreateMaskWindows()
        {
            // The window is shown at once, but isMaskWindowShow starts as false.
            maskWindow = new MaskWindow(selfHandle);
            maskWindow.Show();
            isMaskWindowShow = false;
        }

        /// <summary>
        /// Creates the overlay window for a display number the first time and reuses it afterwards.
        /// Only counts 1 to 8 map to a window, so callers must stay in that range.
        /// </summary>
        private void CreateNumberWindow(int count)
        {
            ShowNumberWindow sNW = null;
            switch (count)
            {
                case 1:
                    if (showNumberWindow1 == null)
                    {
                        showNumberWindow1 = new ShowNumberWindow();
                    }
                    sNW = showNumberWindow1;
                    break;
                case 2:
                    if (showNumberWindow2 == null)
                    {
                        showNumberWindow2 = new ShowNumberWindow();
                    }
                    sNW = showNumberWindow2;
                    break;
                case 3:
                    if (showNumberWindow3 == null)
                    {
                        showNumberWindow3 = new ShowNumberWindow();
                    }
                    sNW = showNumberWindow3;
                    break;
                case 4:
                    if (showNumberWindow4 == null)
                    {
                        showNumberWindow4 = new ShowNumberWindow();
                    }
                    sNW = showNumberWindow4;
                    break;
                case 5:
                    if (showNumberWindow5 == null)
                    {
                        showNumberWindow5 = new ShowNumberWindow();
                    }
                    sNW = showNumberWindow5;
                    break;
                case 6:
                    if (showNumberWindow6 == null)
                    {
                        showNumberWindow6 = new ShowNumberWindow();
                    }
                    sNW = showNumberWindow6;
                    break;
                case 7:
                    if (showNumberWindow7 == null)
                    {
                        showNumberWindow7 = new ShowNumberWindow();
                    }
                    sNW = showNumberWindow7;
                    break;
                case 8:
                    if (showNumberWindow8 == null)
                    {
                        showNumberWindow8 = new ShowNumberWindow();
                    }
                    sNW = showNumberWindow8;
                    break;
            }

            // Sets the overlay's number to the 1-based count it was created for.
            sNW.Show();
            sNW.SetDeviceNumber((uint)count);
        }

        /// <summary>
        /// Zero displays with no AirVision process creates nothing.
        /// </summary>
        private void CreateNumberWindows()
        {
            if(totalMonitorCount == 0 && !isAirVisionInProcess)
            {
                return;
            }

            if(isAirVisionInProcess)
            {
                //Create total + 1 number windows, make 0(AirVision) lost.
                for (int i = 1; i < totalMonitorCount + 2; i++)
                {
                    // With AirVision, windows 1 through totalMonitorCount + 1 are created. This
                    // restores the display removed from the count, and ShowNumberWindows later
                    // hides that display's window.
                    CreateNumberWindow(i);
                }
            }
            else
            {
                //Create total number windows.
                for (int i = 1; i < totalMonitorCount + 1; i++)
                {
                    CreateNumberWindow(i);
                }
            }
        }

        /// <summary>
        /// Rebuilds the list with windows 1 to wnd_count in order. The count must match what
        /// CreateNumberWindows made. Counts outside 1 to 8 leave the list empty.
        /// </summary>
        private void InitializeNumberWindowList()
        {
            showNumberWindowsList.Clear();

            uint wnd_count = 0;
            if (isAirVisionInProcess)
            {
                wnd_count = totalMonitorCount + 1;
            }
            else
            {
                wnd_count = totalMonitorCount;
            }

            switch (wnd_count)
            {
                case 1:
                    showNumberWindowsList.Add(showNumberWindow1);
                    break;
                case 2:
                    showNumberWindowsList.Add(showNumberWindow1);
                    showNumberWindowsList.Add(showNumberWindow2);
                    break;
                case 3:
                    showNumberWindowsList.Add(showNumberWindow1);
                    showNumberWindowsList.Add(showNumberWindow2);
                    showNumberWindowsList.Add(showNumberWindow3);
                    break;
                case 4:
                    showNumberWindowsList.Add(showNumberWindow1);
                    showNumberWindowsList.Add(showNumberWindow2);
                    showNumberWindowsList.Add(showNumberWindow3);
                    showNumberWindowsList.Add(showNumberWindow4);
                    break;
                case 5:
                    showNumberWindowsList.Add(showNumberWindow1);
                    showNumberWindowsList.Add(showNumberWindow2);
                    showNumberWindowsList.Add(showNumberWindow3);
                    showNumberWindowsList.Add(showNumberWindow4);
                    showNumberWindowsList.Add(showNumberWindow5);
                    break;
                case 6:
                    showNumberWindowsList.Add(showNumberWindow1);
                    showNumberWindowsList.Add(showNumberWindow2);
                    showNumberWindowsList.Add(showNumberWindow3);
                    showNumberWindowsList.Add(showNumberWindow4);
                    showNumberWindowsList.Add(showNumberWindow5);
                    showNumberWindowsList.Add(showNumberWindow6);
                    break;
                case 7:
                    showNumberWindowsList.Add(showNumberWindow1);
                    showNumberWindowsList.Add(showNumberWindow2);
                    showNumberWindowsList.Add(showNumberWindow3);
                    showNumberWindowsList.Add(showNumberWindow4);
                    showNumberWindowsList.Add(showNumberWindow5);
                    showNumberWindowsList.Add(showNumberWindow6);
                    showNumberWindowsList.Add(showNumberWindow7);
                    break;
                case 8:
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
        /// With AirVision, the entry at ARGlassIndex is hidden and the rest are shown. For example,
        /// ARGlassIndex 1 hides window number 2. The loop bounds assume the list was filled with
        /// the same count and flag.
        /// </summary>
        private void ShowNumberWindows()
        {
            //AOSP PC
            if (isAirVisionInProcess)
            {
                for (int i = 0; i < totalMonitorCount + 1; i++)
                {
                    if (i != (int)DeviceStatus.ARGlassIndex)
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
        /// Uses the same bounds as ShowNumberWindows, so totalMonitorCount and isAirVisionInProcess
        /// must not change after the list is built.
        /// </summary>
        private void HideNumberWindows()
        {
            //AOSP PC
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
        /// Closes the same range of list entries that ShowNumberWindows and HideNumberWindows use.
        /// </summary>
        private void CloseNumberWindows()
        {
            //AOSP PC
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
        //================================= 
        //Listen Mouse status
        private void Mouse_OnMouseActivity(object sender, MouseEventArgs e)
        {
            // Hook callback. Each UI change goes through Dispatcher.Invoke, which runs it on the
            // window's thread and waits for it. Exceptions are logged and swallowed so they never
            // escape the callback.
            try
            {
                // During a drag, the first event places the panel, and later events only run hover
                // checks.
                if (mouseHook.IsMouseDraging)
                {
                    if (isCheckHover)
                    {
                        Action action = new Action(() =>
                        {
                            CheckMultiFrameHover();
                        });
                        Dispatcher.Invoke(action);
                    }
                    else
                    {
                        // SetMultiFrameShowUpPosition sets isCheckHover, so this branch, and the
                        // stop of the main window's auto check, run once per drag.
                        Action action = new Action(() =>
                        {
                            //移動至滑鼠點處(置中)
                            SetMultiFrameShowUpPosition();
                        });
                        this.Dispatcher.Invoke(action);
                        multiScreen.Set_MainWindow_AutoCheckStartStop(false);
                    }
                }
                else
                {
                    // The first event after a shown drag runs one last hover check at the release
                    // point, then restarts the main window's auto check.
                    if (isCheckHover)
                    {
                        Action action = new Action(() =>
                        {
                            CheckMultiFrameHover();
                        });
                        Dispatcher.Invoke(action);
                        multiScreen.Set_MainWindow_AutoCheckStartStop(true);
                    }

                    // Runs on every event without a drag, not just after a drop, and parks the
                    // panel hidden at 1×1 again.
                    Action action2 = new Action(() =>
                    {
                        //隱藏FramePage
                        FramePageBorder.Visibility = Visibility.Hidden;

                        Visibility = Visibility.Hidden;
                        Width = 1;
                        Height = 1;

                        Left = 1;
                        Top = 1;
                    });
                    this.Dispatcher.Invoke(action2);

                    // Reset here so the next drag goes back to the positioning branch.
                    isCheckHover = false;

                    Action action3 = new Action(() =>
                    {
                        HideNumberWindows();
                    });
                    this.Dispatcher.Invoke(action3);
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::Mouse_OnMouseActivity] Error: " + ex.ToString());
            }
        }


        /// <summary>
        /// Checks in a fixed order and stops at the first check that returns true: main frames
        /// first, then nothing more if the frame page is hidden, then the three configured control
        /// frames.
        /// </summary>
        private void CheckMultiFrameHover()
        {
            if (CheckAllMainFrameHoverStatus())
            {
                return;
            }

            if (FramePageBorder.Visibility == Visibility.Hidden)
            {
                return;
            }

            if (CheckAllControlFramesHoverStatus(multiFrameValue1))
            {
                return;
            }

            if (CheckAllControlFramesHoverStatus(multiFrameValue2))
            {
                return;
            }

            if (CheckAllControlFramesHoverStatus(multiFrameValue3))
            {
                return;
            }
        }

        //=================================
        private void SetMultiFrameShowUpPosition()
        {
            // Places the panel around the cursor, keeping it inside the working area of the screen
            // under the cursor. The offsets are in screen pixels.
            windowHandle = mouseHook.foregroundWindowHandle;

            //滑鼠位置
            System.Drawing.Point point = System.Windows.Forms.Cursor.Position;

            //取得滑鼠位置螢幕大小
            Screen screen = Screen.FromPoint(new System.Drawing.Point(point.X, point.Y));

            //調整至跳出視窗中心點
            if(point.X < screen.WorkingArea.Left + 230)
            {
                // Within 230 pixels of the left edge, the panel is pinned 10 pixels in from the
                // left.
                point.X = screen.WorkingArea.Left + 10;
            }
            else if(point.X >= screen.WorkingArea.Right - 700)
            {
                // Within 700 pixels of the right edge, the panel is pinned 880 pixels left of the
                // right edge. For example, with a working area of 0 to 1920 and the cursor at
                // 1300, X becomes 1040.
                point.X = screen.WorkingArea.Right - 880;
            }
            else
            {
                // Otherwise the panel starts 420 pixels left of the cursor. For example, a cursor
                // at 1000 gives 580.
                point.X = point.X - 420;
            }

            // The vertical rule depends on the layout. The five-or-more layout is pinned near the
            // top or 580 pixels above the bottom, or moved up 80 pixels. The smaller layout is
            // pinned 280 pixels above the bottom, or moved down 30 pixels.
            if (point.Y < screen.WorkingArea.Top + 120 &&  totalMonitorCount >= 5)
            {
                point.Y = screen.WorkingArea.Top + 50;
            }
            else if (point.Y >= screen.WorkingArea.Bottom - 320 && totalMonitorCount < 5)
            {
                point.Y = screen.WorkingArea.Bottom - 280;
            }
            else if (point.Y >= screen.WorkingArea.Bottom - 450 && totalMonitorCount >= 5)
            {
                point.Y = screen.WorkingArea.Bottom - 580;
            }
            else
            {
                if(totalMonitorCount < 5)
                {
                    point.Y = point.Y + 30;
                }
                else
                {
                    point.Y = point.Y - 80;
                }               
            }

            //移動至特定螢幕+視窗中心
            Point p = this.PointFromScreen(new Point(point.X, point.Y));

            //更新WPF ui
            double newX = p.X;
            // The result of PointFromScreen on this window is used directly as the new Left and
            // Top.
            double newY = p.Y;
            // The size is 826 × 440, since 660 / 1.5 is 440. This replaces the 1×1 parked size.
            Action action = new Action(() =>
            {
                Left = newX;
                Top = newY;

                Width = 826;
                Height = 660 / 1.5;

                Visibility = Visibility.Visible;
            });
            this.Dispatcher.Invoke(action);

            // Marks that the drag has been placed, so later drag events do hover checks instead of
            // moving the panel again.
            isCheckHover = true;

            // Hides the mask only when it is flagged as shown, and clears the flag.
            if (isMaskWindowShow)
            {
                maskWindow.SetWindowHide();
                isMaskWindowShow = false;
            }

            // Overlay numbers appear together with the panel, and the glass display's overlay
            // stays hidden when AirVision is running.
            ShowNumberWindows();
        }

        //==============================
        public void SetControlFrameUI(uint[] frameSetting)
        {
            //Ex: frameSetting = { 1, 2, 3 }
            multiFrameValue1 = frameSetting[0];
            // frameSetting must have at least three elements, or indexing it throws. Elements
            // beyond the third are ignored.
            multiFrameValue2 = frameSetting[1];
            multiFrameValue3 = frameSetting[2];

            // All control frames are hidden first, so only the three configured values end up
            // placed into slots 1, 2 and 3.
            SetAllControlFrameDisable();
            SetControlFramePositionByIndex(multiFrameValue1, 1);
            SetControlFramePositionByIndex(multiFrameValue2, 2);
            SetControlFramePositionByIndex(multiFrameValue3, 3);
        }

        /// <summary>
        /// Hides all thirteen control-frame borders, so none is left visible from an earlier
        /// setting.
        /// </summary>
        private void SetAllControlFrameDisable()
        {
            ControlFrameBorder1.Visibility = Visibility.Hidden;
            ControlFrameBorder2.Visibility = Visibility.Hidden;
            ControlFrameBorder3.Visibility = Visibility.Hidden;
            ControlFrameBorder4.Visibility = Visibility.Hidden;
            ControlFrameBorder5.Visibility = Visibility.Hidden;
            ControlFrameBorder6.Visibility = Visibility.Hidden;
            ControlFrameBorder7.Visibility = Visibility.Hidden;
            ControlFrameBorder8.Visibility = Visibility.Hidden;
            ControlFrameBorder9.Visibility = Visibility.Hidden;
            ControlFrameBorder10.Visibility = Visibility.Hidden;
            ControlFrameBorder11.Visibility = Visibility.Hidden;
            ControlFrameBorder12.Visibility = Visibility.Hidden;
            ControlFrameBorder13.Visibility = Visibility.Hidden;
        }
    }
}
