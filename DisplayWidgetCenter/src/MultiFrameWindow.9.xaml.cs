/*
 * Works out which drop target the mouse is over while a drag is in progress, and reacts when the
 * mouse enters, leaves or is released over the window's frame buttons. The hover checks are built
 * up in chains: the display-frame checks extend one another, and the control-frame checks are
 * picked by a layout index and then tested one button at a time through CheckControlFrameHover,
 * which keeps an entered flag for each button by ref. The WPF mouse handlers route by button Name
 * to callbacks for each frame. Those callbacks recolour buttons on the dispatcher and show or hide
 * maskWindow, and they share targetIndex, frameIndex, isMaskWindowShow and totalMonitorCount.
 * SetWindowPositionAndSize moves a native window by handle in two phases and polls its rectangle
 * in between.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using static DisplayWidgetCenter.WindowController;
using static DisplayWidgetCenter.WindowStructures;
using static DisplayWidgetCenter.WindowConstants;

using Task = System.Threading.Tasks.Task;

namespace DisplayWidgetCenter
{
    public partial class MultiFrameWindow : Window
    {
        /// <summary>
        /// Tests display frames one to seven in order and stops at the first hit. Frames one to six
        /// are handled by IsHoverDisplayFrame1to6, then the seventh main and sub buttons are tried.
        /// Because a later check runs only when every earlier one missed, the entered flags of
        /// later frames are not passed to any check on a call where an earlier frame is hovered.
        /// </summary>
        private bool IsHoverDisplayFrame1to7()
        {
            bool isHover = false;


            isHover = IsHoverDisplayFrame1to6();
            if(isHover) { return isHover; }


            // isMainDragEnter7 is passed by ref, so whatever CheckMainFrameHover records about
            // entering frame seven is kept in the field across calls.
            isHover = CheckMainFrameHover(MainFrameB7, ref isMainDragEnter7);
            if(isHover) { return isHover; }

            // The sub button is tried only when the main button of frame seven was not hovered.
            // Its result is returned as is.
            isHover = CheckMainFrameHover(SubMainFrameB7, ref isSubDragEnter7);

            return isHover;

        }

        /// <summary>
        /// Adds the eighth main and sub pair on top of the one-to-seven chain, with the same
        /// short-circuit order. Frame eight is reached only when frames one to seven all miss.
        /// </summary>
        private bool IsHoverDisplayFrame1to8()
        {
            bool isHover = false;

            isHover = IsHoverDisplayFrame1to7();
            if(isHover) { return isHover; }

            isHover = CheckMainFrameHover(MainFrameB8, ref isMainDragEnter8);
            if(isHover) { return isHover; }

            isHover = CheckMainFrameHover(SubMainFrameB8, ref isSubDragEnter8);

            return isHover;
        }


        /// <summary>
        /// Picks the group of control-frame buttons for the layout index and reports whether any of
        /// them is hovered. An index that matches no case leaves isHover false, so that layout
        /// never reports a hover and no entered flag is touched.
        /// </summary>
        private bool CheckAllControlFramesHoverStatus(uint index)
        {
            bool isHover = false;


            switch (index)
            {
                case (uint)PIDX.PIDX_HORIZONTAL_HALF:
                    isHover = IsMouseHoverControlFrame_Horizontal_Half();
                    break;
                case (uint)PIDX.PIDX_VERTICAL_HALF:
                    isHover = IsMouseHoverControlFrame_Vertical_Half();
                    break;
                case (uint)PIDX.PIDX_VERTICAL_HALF_L:
                    isHover = IsMouseHoverControlFrame_Vertical_Half_L();
                    break;
                case (uint)PIDX.PIDX_VERTICAL_HALF_R:
                    isHover = IsMouseHoverControlFrame_Vertical_Half_R();
                    break;
                case (uint)PIDX.PIDX_HORIZONTAL_HALF_T:
                    isHover = IsMouseHoverControlFrame_Horizontal_Half_T();
                    break;
                case (uint)PIDX.PIDX_HORIZONTAL_HALF_D:
                    isHover = IsMouseHoverControlFrame_Horizontal_Half_D();
                    break;
                case (uint)PIDX.PIDX_VERTICAL_TRISECTION_R:
                    isHover = IsMouseHoverControlFrame_Trisection_R();
                    break;
                case (uint)PIDX.PIDX_VERTICAL_TRISECTION_L:
                    isHover = IsMouseHoverControlFrame_Trisection_L();
                    break;
                case (uint)PIDX.PIDX_HORIZONTAL_TRISECTION_T:
                    isHover = IsMouseHoverControlFrame_Trisection_T();
                    break;
                case (uint)PIDX.PIDX_HORIZONTAL_TRISECTION_D:
                    isHover = IsMouseHoverControlFrame_Trisection_D();
                    break;
                case (uint)PIDX.PIDX_HORIZONTAL_TRISECTION:
                    isHover = IsMouseHoverControlFrame_Horizontal_Trisection();
                    break;
                case (uint)PIDX.PIDX_VERTICAL_TRISECTION:
                    isHover = IsMouseHoverControlFrame_Vertical_Trisection();
                    break;
                case (uint)PIDX.PIDX_QUARTER:
                    isHover = IsMouseHoverControlFrame_Quarter();
                    break;
            }

            return isHover;
        }

        /// <summary>
        /// Hover state machine for one button, driven by its stored flag. Not entered and now
        /// hovered: it fires ControlFrame_Enter, clears drag flags, marks the button entered and
        /// returns true. Entered, still hovered and mouseHook reports no drag: this counts as a
        /// drop, so ControlFrame_Up fires, the flag clears and true is returned. Entered, hovered
        /// and still dragging: nothing changes. Not hovered while entered: ControlFrame_Leave fires
        /// and the flag clears. Any exception returns false.
        /// </summary>
        private bool CheckControlFrameHover(Button button, ref bool isEnter)
        {
            try
            {
                bool isHover = false;
                // Works on a local copy and writes isEnter back only on a transition. If one of
                // the ControlFrame handlers throws, the flag keeps its old value and the catch
                // returns false.
                bool enter = isEnter;
                Button btn = null;


                if (button != null)
                {
                    btn = button;
                }

                // A null button reaches IsMouseHoverButton as null. The outcome then depends on
                // that method or on the catch below.
                isHover = IsMouseHoverButton(btn);

                if (isHover)
                {
                    if (!enter)
                    {
                        ControlFrame_Enter(btn, null);
                        // isEnter is written after SetAllDragFlag(false). Whatever that call does
                        // to the shared flags, this button ends up marked as entered.
                        SetAllDragFlag(false);
                        enter = true;
                        isEnter = enter;
                        // The entry case returns right away, so a button that has just been
                        // entered never also gets ControlFrame_Up in the same call.
                        return isHover;
                    }
                    else if (enter && !mouseHook.IsMouseDraging)
                    {
                        ControlFrame_Up(btn, null);
                        enter = false;
                        isEnter = enter;
                    }

                }
                else
                {
                    if (enter)
                    {
                        // The pointer has moved off a button it had entered. Leave fires once, and
                        // the cleared flag stops it from firing again on the next poll.
                        ControlFrame_Leave(btn, null);
                        enter = false;
                        isEnter = enter;
                    }
                }

                return isHover;
            }
            catch (Exception)
            {
                // Every exception is turned into "not hovered", so callers go on to test the next
                // button in their chain.
                return false;
            }
        }

        /// <summary>
        /// Layout with two halves, top and bottom: HU is tried first and HD only if HU missed. Each
        /// button keeps its own entered flag.
        /// </summary>
        private bool IsMouseHoverControlFrame_Horizontal_Half()
        {
            bool isHover = false;

            isHover = CheckControlFrameHover(ControlFrameHU, ref isMainDragEnterHU);
            if (isHover) { return isHover; }

            isHover = CheckControlFrameHover(ControlFrameHD, ref isMainDragEnterHD);
            return isHover;
        }

        /// <summary>
        /// Left and right halves: VL first, then VR only when VL is not hovered.
        /// </summary>
        private bool IsMouseHoverControlFrame_Vertical_Half()
        {
            bool isHover = false;

            isHover = CheckControlFrameHover(ControlFrameVL, ref isMainDragEnterVL);
            if (isHover) { return isHover; }

            isHover = CheckControlFrameHover(ControlFrameVR, ref isMainDragEnterVR);
            return isHover;
        }

        /// <summary>
        /// Two frames split the left half: VLL first, then VLR.
        /// </summary>
        private bool IsMouseHoverControlFrame_Vertical_Half_L()
        {
            bool isHover = false;

            isHover = CheckControlFrameHover(ControlFrameVLL, ref isMainDragEnterVLL);
            if (isHover) { return isHover; }

            isHover = CheckControlFrameHover(ControlFrameVLR, ref isMainDragEnterVLR);
            return isHover;
        }

        /// <summary>
        /// Two frames split the right half: VRL first, then VRR.
        /// </summary>
        private bool IsMouseHoverControlFrame_Vertical_Half_R()
        {
            bool isHover = false;

            isHover = CheckControlFrameHover(ControlFrameVRL, ref isMainDragEnterVRL);
            if (isHover) { return isHover; }

            isHover = CheckControlFrameHover(ControlFrameVRR, ref isMainDragEnterVRR);
            return isHover;
        }

        /// <summary>
        /// Two frames split the top half: HUU first, then HUD.
        /// </summary>
        private bool IsMouseHoverControlFrame_Horizontal_Half_T()
        {
            bool isHover = false;

            isHover = CheckControlFrameHover(ControlFrameHUU, ref isMainDragEnterHUU);
            if (isHover) { return isHover; }

            isHover = CheckControlFrameHover(ControlFrameHUD, ref isMainDragEnterHUD);
            return isHover;
        }

        /// <summary>
        /// Two frames split the bottom half: HDU first, then HDD.
        /// </summary>
        private bool IsMouseHoverControlFrame_Horizontal_Half_D()
        {
            bool isHover = false;

            isHover = CheckControlFrameHover(ControlFrameHDU, ref isMainDragEnterHDU);
            if (isHover) { return isHover; }

            isHover = CheckControlFrameHover(ControlFrameHDD, ref isMainDragEnterHDD);
            return isHover;
        }

        /// <summary>
        /// Three-button layout tried in the order VR3LU, VR3LD, VR3R. The first hovered button ends
        /// the search, so later buttons are not checked on that call.
        /// </summary>
        private bool IsMouseHoverControlFrame_Trisection_R()
        {
            bool isHover = false;

            isHover = CheckControlFrameHover(ControlFrameVR3LU, ref isMainDragEnterVR3LU);
            if (isHover) { return isHover; }

            isHover = CheckControlFrameHover(ControlFrameVR3LD, ref isMainDragEnterVR3LD);
            if (isHover) { return isHover; }

            isHover = CheckControlFrameHover(ControlFrameVR3R, ref isMainDragEnterVR3R);
            return isHover;
        }

        /// <summary>
        /// Three-button layout tried in the order VL3L, VL3RU, VL3RD. It stops at the first hovered
        /// button.
        /// </summary>
        private bool IsMouseHoverControlFrame_Trisection_L()
        {
            bool isHover = false;

            isHover = CheckControlFrameHover(ControlFrameVL3L, ref isMainDragEnterVL3L);
            if (isHover) { return isHover; }

            isHover = CheckControlFrameHover(ControlFrameVL3RU, ref isMainDragEnterVL3RU);
            if (isHover) { return isHover; }

            isHover = CheckControlFrameHover(ControlFrameVL3RD, ref isMainDragEnterVL3RD);
            return isHover;
        }

        /// <summary>
        /// Three-button layout tried in the order HU3U, HU3DL, HU3DR. It stops at the first hovered
        /// button.
        /// </summary>
        private bool IsMouseHoverControlFrame_Trisection_T()
        {
            bool isHover = false;

            isHover = CheckControlFrameHover(ControlFrameHU3U, ref isMainDragEnterHU3U);
            if (isHover) { return isHover; }

            isHover = CheckControlFrameHover(ControlFrameHU3DL, ref isMainDragEnterHU3DL);
            if (isHover) { return isHover; }

            isHover = CheckControlFrameHover(ControlFrameHU3DR, ref isMainDragEnterHU3DR);
            return isHover;
        }

        /// <summary>
        /// Three-button layout tried in the order HD3UL, HD3UR, HD3D. It stops at the first hovered
        /// button.
        /// </summary>
        private bool IsMouseHoverControlFrame_Trisection_D()
        {
            bool isHover = false;

            isHover = CheckControlFrameHover(ControlFrameHD3UL, ref isMainDragEnterHD3UL);
            if (isHover) { return isHover; }

            isHover = CheckControlFrameHover(ControlFrameHD3UR, ref isMainDragEnterHD3UR);
            if (isHover) { return isHover; }

            isHover = CheckControlFrameHover(ControlFrameHD3D, ref isMainDragEnterHD3D);
            return isHover;
        }

        /// <summary>
        /// Three equal columns, V3L, V3M and V3R, reached from the PIDX_HORIZONTAL_TRISECTION case.
        /// It stops at the first hovered button.
        /// </summary>
        private bool IsMouseHoverControlFrame_Horizontal_Trisection()
        {
            bool isHover = false;

            isHover = CheckControlFrameHover(ControlFrameV3L, ref isMainDragEnterV3L);
            if (isHover) { return isHover; }

            isHover = CheckControlFrameHover(ControlFrameV3M, ref isMainDragEnterV3M);
            if (isHover) { return isHover; }

            isHover = CheckControlFrameHover(ControlFrameV3R, ref isMainDragEnterV3R);
            return isHover;
        }

        /// <summary>
        /// Three equal rows, H3U, H3M and H3D, reached from the PIDX_VERTICAL_TRISECTION case. It
        /// stops at the first hovered button.
        /// </summary>
        private bool IsMouseHoverControlFrame_Vertical_Trisection()
        {
            bool isHover = false;

            isHover = CheckControlFrameHover(ControlFrameH3U, ref isMainDragEnterH3U);
            if (isHover) { return isHover; }

            isHover = CheckControlFrameHover(ControlFrameH3M, ref isMainDragEnterH3M);
            if (isHover) { return isHover; }

            isHover = CheckControlFrameHover(ControlFrameH3D, ref isMainDragEnterH3D);
            return isHover;
        }

        /// <summary>
        /// Four quadrants tried in the order LU, LD, RU, RD. The RD result is returned whether or
        /// not it hovers.
        /// </summary>
        private bool IsMouseHoverControlFrame_Quarter()
        {
            bool isHover = false;

            isHover = CheckControlFrameHover(ControlFrameHV4LU, ref isMainDragEnterHV4LU);
            if (isHover) { return isHover; }

            isHover = CheckControlFrameHover(ControlFrameHV4LD, ref isMainDragEnterHV4LD);
            if (isHover) { return isHover; }

            isHover = CheckControlFrameHover(ControlFrameHV4RU, ref isMainDragEnterHV4RU);
            if (isHover) { return isHover; }

            isHover = CheckControlFrameHover(ControlFrameHV4RD, ref isMainDragEnterHV4RD);

            return isHover;
        }

        /// <summary>
        /// Moves the window to (x, y) at a size of 1 by 1 first, and applies the real width and
        /// height only once the position has settled, after six matching samples or once the
        /// attempt limit is reached.
        /// </summary>
        public void SetWindowPositionAndSize(IntPtr hWnd, int x, int y, int width, int height)
        {
            // callcount counts the 1 by 1 moves that are sent again. check_count counts samples
            // inside the tolerance. It is never reset, so matching samples add up even when misses
            // fall between them.
            int callcount = 0;
            int check_count = 0;

            // Tolerance of 10 pixels on each axis. Example: target (100, 200) and window at Left
            // 108, Top 195 differ by 8 and 5, so the sample counts.
            int check_pos_value = 10;
            // Worst case: 50 resends and then a final move on the 51st sample, about 5.1 seconds
            // of sleeping in total. With every sample matching, the loop ends on the sixth sample,
            // after about 0.6 seconds.
            int max_call_count = 50;


            // The first placement uses a 1 by 1 size, so only the position is being settled while
            // the loop polls.
            WindowController.MoveWindow(hWnd, x, y, 1, 1, true);

            do
            {
                // Thread.Sleep blocks the calling thread for the whole loop. A caller on the UI
                // thread stalls for 0.6 to 5.1 seconds.
                System.Threading.Thread.Sleep(100);
                WindowStructures.RECT rt;

                WindowController.GetWindowRect(hWnd, out rt);

                // Only Left and Top are compared. The window's size during polling plays no part
                // in the check.
                if(Math.Abs(rt.Left - x) <= check_pos_value && Math.Abs(rt.Top - y) <= check_pos_value)
                {
                    check_count++;
                }

                // A sample that matches but leaves check_count below six still falls into the else
                // branch, so it also sends the move again and raises callcount.
                if(check_count >= 6 || callcount >= max_call_count)
                {
                    // This is the only call that applies the real width and height. It runs
                    // exactly once, just before the loop exits.
                    WindowController.MoveWindow(hWnd, x, y, width, height, true);
                    break;
                }
                else
                {
                    // After a miss, the 1 by 1 move is sent again so the window keeps being pushed
                    // toward (x, y) until enough samples match or the attempt limit is reached.
                    WindowController.MoveWindow(hWnd, x, y, 1, 1, true);
                    callcount += 1;
                }

            }
            while(true);

        }

        /// <summary>
        /// Returns the window's WPF Left and Top (device-independent units) packed into a Point.
        /// </summary>
        private Point GetWindowLocation()
        {
            return new Point(this.Left, this.Top);
        }

        /// <summary>
        /// Packs Width into X and Height into Y of a Point. The values are not a location.
        /// </summary>
        private Point GetWindowSize()
        {
            return new Point(this.Width, this.Height);
        }

        /// <summary>
        /// Fewer than five devices puts the border 112 units from the top. Five or more puts it at
        /// 325. The same threshold of five splits the two button sets in the callbacks below.
        /// </summary>
        private void SetControlFramePageBorderPosition(uint deviceCnt)
        {

            if (deviceCnt < 5)
            {
                FramePageBorder.Margin = new Thickness(2, 112, 0, 0);
            }
            else
            {
                FramePageBorder.Margin = new Thickness(2, 325, 0, 0);
            }
        }

        
        /// <summary>
        /// Sends a mouse-enter on a frame button to that frame's callback with Behavior.Enter.
        /// Senders that are not Buttons, and names not listed, are ignored. SubMainFrameB1 and
        /// SubMainFrameB2 go to CallBackSubMainFrame1 and CallBackSubMainFrame2, which choose the B
        /// buttons themselves from totalMonitorCount. The B3 to B8 sub buttons have their own
        /// callbacks.
        /// </summary>
        private void Mouse_Enter(object sender, MouseEventArgs e)
        {
            Button button = sender as Button;
            if (button != null)
            {
                switch (button.Name)
                {
                    case "MainFrame":
                        CallBackMainFrame1(Behavior.Enter);
                        break;
                    case "SubMainFrame":
                        CallBackSubMainFrame1(Behavior.Enter);
                        break;
                    case "MainFrame2":
                        CallBackMainFrame2(Behavior.Enter);
                        break;
                    case "SubMainFrame2":
                        CallBackSubMainFrame2(Behavior.Enter);
                        break;
                    case "MainFrame3":
                        CallBackMainFrame3(Behavior.Enter);
                        break;
                    case "SubMainFrame3":
                        CallBackSubMainFrame3(Behavior.Enter);
                        break;
                    case "MainFrame4":
                        CallBackMainFrame4(Behavior.Enter);
                        break;
                    case "SubMainFrame4":
                        CallBackSubMainFrame4(Behavior.Enter);
                        break;
                    case "MainFrameB1":
                        CallBackMainFrameB1(Behavior.Enter);
                        break;
                    case "SubMainFrameB1":
                        CallBackSubMainFrame1(Behavior.Enter);
                        break;
                    case "MainFrameB2":
                        CallBackMainFrameB2(Behavior.Enter);
                        break;
                    case "SubMainFrameB2":
                        CallBackSubMainFrame2(Behavior.Enter);
                        break;
                    case "MainFrameB3":
                        CallBackMainFrameB3(Behavior.Enter);
                        break;
                    case "SubMainFrameB3":
                        CallBackSubMainFrameB3(Behavior.Enter);
                        break;
                    case "MainFrameB4":
                        CallBackMainFrameB4(Behavior.Enter);
                        break;
                    case "SubMainFrameB4":
                        CallBackSubMainFrameB4(Behavior.Enter);
                        break;
                    case "MainFrameB5":
                        CallBackMainFrameB5(Behavior.Enter);
                        break;
                    case "SubMainFrameB5":
                        CallBackSubMainFrameB5(Behavior.Enter);
                        break;
                    case "MainFrameB6":
                        CallBackMainFrameB6(Behavior.Enter);
                        break;
                    case "SubMainFrameB6":
                        CallBackSubMainFrameB6(Behavior.Enter);
                        break;
                    case "MainFrameB7":
                        CallBackMainFrameB7(Behavior.Enter);
                        break;
                    case "SubMainFrameB7":
                        CallBackSubMainFrameB7(Behavior.Enter);
                        break;
                    case "MainFrameB8":
                        CallBackMainFrameB8(Behavior.Enter);
                        break;
                    case "SubMainFrameB8":
                        CallBackSubMainFrameB8(Behavior.Enter);
                        break;
                }

            }

        }

        /// <summary>
        /// Mirrors Mouse_Enter with Behavior.Leave and the same name-to-callback mapping, including
        /// B1 and B2 sub buttons going to the first two sub callbacks.
        /// </summary>
        private void Mouse_Leave(object sender, MouseEventArgs e)
        {
            Button button = sender as Button;
            if (button != null)
            {
                switch (button.Name)
                {
                    case "MainFrame":
                        CallBackMainFrame1(Behavior.Leave);
                        break;
                    case "SubMainFrame":
                        CallBackSubMainFrame1(Behavior.Leave);
                        break;
                    case "MainFrame2":
                        CallBackMainFrame2(Behavior.Leave);
                        break;
                    case "SubMainFrame2":
                        CallBackSubMainFrame2(Behavior.Leave);
                        break;
                    case "MainFrame3":
                        CallBackMainFrame3(Behavior.Leave);
                        break;
                    case "SubMainFrame3":
                        CallBackSubMainFrame3(Behavior.Leave);
                        break;
                    case "MainFrame4":
                        CallBackMainFrame4(Behavior.Leave);
                        break;
                    case "SubMainFrame4":
                        CallBackSubMainFrame4(Behavior.Leave);
                        break;
                    case "MainFrameB1":
                        CallBackMainFrameB1(Behavior.Leave);
                        break;
                    case "SubMainFrameB1":
                        CallBackSubMainFrame1(Behavior.Leave);
                        break;
                    case "MainFrameB2":
                        CallBackMainFrameB2(Behavior.Leave);
                        break;
                    case "SubMainFrameB2":
                        CallBackSubMainFrame2(Behavior.Leave);
                        break;
                    case "MainFrameB3":
                        CallBackMainFrameB3(Behavior.Leave);
                        break;
                    case "SubMainFrameB3":
                        CallBackSubMainFrameB3(Behavior.Leave);
                        break;
                    case "MainFrameB4":
                        CallBackMainFrameB4(Behavior.Leave);
                        break;
                    case "SubMainFrameB4":
                        CallBackSubMainFrameB4(Behavior.Leave);
                        break;
                    case "MainFrameB5":
                        CallBackMainFrameB5(Behavior.Leave);
                        break;
                    case "SubMainFrameB5":
                        CallBackSubMainFrameB5(Behavior.Leave);
                        break;
                    case "MainFrameB6":
                        CallBackMainFrameB6(Behavior.Leave);
                        break;
                    case "SubMainFrameB6":
                        CallBackSubMainFrameB6(Behavior.Leave);
                        break;
                    case "MainFrameB7":
                        CallBackMainFrameB7(Behavior.Leave);
                        break;
                    case "SubMainFrameB7":
                        CallBackSubMainFrameB7(Behavior.Leave);
                        break;
                    case "MainFrameB8":
                        CallBackMainFrameB8(Behavior.Leave);
                        break;
                    case "SubMainFrameB8":
                        CallBackSubMainFrameB8(Behavior.Leave);
                        break;
                }

            }
        }

        /// <summary>
        /// Only main-frame buttons handle a release here. Sub-frame names are not listed, so
        /// releasing over a sub button calls no callback.
        /// </summary>
        private void Mouse_Up(object sender, MouseButtonEventArgs e)
        {
            Button button = sender as Button;
            if (button != null)
            {
                switch (button.Name)
                {
                    case "MainFrame":
                        CallBackMainFrame1(Behavior.Up);
                        break;
                    case "MainFrame2":
                        CallBackMainFrame2(Behavior.Up);
                        break;
                    case "MainFrame3":
                        CallBackMainFrame3(Behavior.Up);
                        break;
                    case "MainFrame4":
                        CallBackMainFrame4(Behavior.Up);
                        break;
                    case "MainFrameB1":
                        CallBackMainFrameB1(Behavior.Up);
                        break;
                    case "MainFrameB2":
                        CallBackMainFrameB2(Behavior.Up);
                        break;
                    case "MainFrameB3":
                        CallBackMainFrameB3(Behavior.Up);
                        break;
                    case "MainFrameB4":
                        CallBackMainFrameB4(Behavior.Up);
                        break;
                    case "MainFrameB5":
                        CallBackMainFrameB5(Behavior.Up);
                        break;
                    case "MainFrameB6":
                        CallBackMainFrameB6(Behavior.Up);
                        break;
                    case "MainFrameB7":
                        CallBackMainFrameB7(Behavior.Up);
                        break;
                    case "MainFrameB8":
                        CallBackMainFrameB8(Behavior.Up);
                        break;
                }

            }
        }


        /// <summary>
        /// Frame one's main-button handler, which uses target index 0. Enter highlights the pair
        /// and hides the page border, then makes sure the mask shows for index 0. Leave restores
        /// the pair's colours and hides the mask. Up ends the drag, hides the mask and places the
        /// control frames for target 0.
        /// </summary>
        private void CallBackMainFrame1(Behavior behavior)
        {
            switch (behavior)
            {
                case Behavior.Enter:
                    // Dispatcher.Invoke runs the lambda on the window's thread and waits for it.
                    // The colour changes are therefore done before the mask state below is
                    // changed.
                    Action action = () =>
                    {
                        // Other frames' highlights are cleared first, so only this frame appears
                        // highlighted.
                        ResetMainFrameBackground();
                        // With fewer than five monitors the first button set (MainFrame,
                        // SubMainFrame) is shown. Otherwise the B1 pair is used.
                        if (totalMonitorCount < 5)
                        {
                            MainFrame.Opacity = 0.9;
                            MainFrame.Background = new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#696969"));

                            SubMainFrame.Opacity = 0.9;
                            SubMainFrame.Background = new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#696969"));
                        }
                        else
                        {
                            MainFrameB1.Opacity = 0.9;
                            MainFrameB1.Background = new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#696969"));

                            SubMainFrameB1.Opacity = 0.9;
                            SubMainFrameB1.Background = new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#696969"));
                        }

                        // The page border is shown only while a sub button is hovered, so hovering
                        // a main button hides it.
                        FramePageBorder.Visibility = Visibility.Hidden;
                    };
                    this.Dispatcher.Invoke(action);


                    // Trace: mask showing for target 1 and mouse enters frame one. The mask is
                    // hidden here, then the next block sets index 0 and shows it again. If index
                    // was already 0 and the mask is showing, neither block runs and the mask stays
                    // as it is.
                    if (targetIndex != 0)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }

                    if (isMaskWindowShow == false)
                    {
                        targetIndex = 0;
                        frameIndex = 0;
                        // frameIndex is reset to 0 before SetWindowSize, so the mask is sized for
                        // this target's first frame.
                        maskWindow.SetWindowSize(targetIndex, frameIndex);
                        isMaskWindowShow = true;
                    }
                    break;
                // Leave restores the normal colour and full opacity on both buttons. It does not
                // call ResetMainFrameBackground, so only this pair is touched.
                case Behavior.Leave:
                    Action action2 = () =>
                    {

                        if (totalMonitorCount < 5)
                        {
                            MainFrame.Opacity = 1;
                            MainFrame.Background = new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#1e1e1e"));

                            SubMainFrame.Opacity = 1;
                            SubMainFrame.Background = new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#1e1e1e"));

                        }
                        else
                        {
                            MainFrameB1.Opacity = 1;
                            MainFrameB1.Background = new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#1e1e1e"));

                            SubMainFrameB1.Opacity = 1;
                            SubMainFrameB1.Background = new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#1e1e1e"));
                        }
                    };
                    this.Dispatcher.Invoke(action2);

                    // The mask is hidden only if it is marked as showing, which keeps
                    // isMaskWindowShow in step with maskWindow.
                    if (isMaskWindowShow)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    break;
                // Drop on frame one: the drag flag is turned off first, then the mask goes away,
                // and targetIndex is set to 0 before SetControlFramePosition(0) uses it. Colours
                // are not restored in this case.
                case Behavior.Up:
                    SetMouseDragingFlagEnable(false);
                    if (isMaskWindowShow)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    targetIndex = 0;
                    SetControlFramePosition(0);
                    break;
            }
        }

        /// <summary>
        /// Frame one's sub-button handler. It has no Up case, and Mouse_Up never routes sub buttons
        /// here anyway. Enter selects target 0, hides any mask, highlights only the sub button and
        /// shows the page border under it. Leave restores only the sub button.
        /// </summary>
        private void CallBackSubMainFrame1(Behavior behavior)
        {
            switch (behavior)
            {
                case Behavior.Enter:
                    // targetIndex is set before the mask is hidden. A later Enter on the main
                    // button for index 0 then finds the mask hidden and shows it for this target.
                    targetIndex = 0;
                    if (isMaskWindowShow)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    Action action = () =>
                    {

                        ResetMainFrameBackground();
                        if (totalMonitorCount < 5)
                        {
                            SubMainFrame.Opacity = 0.9;
                            SubMainFrame.Background = new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#696969"));

                            // The left margin of 0 lines the border up with frame one. The top is
                            // 112 with fewer than five monitors and 2 otherwise, which is
                            // different from the values set by SetControlFramePageBorderPosition.
                            FramePageBorder.Margin = new Thickness(0, 112, 0, 0);
                        }
                        else
                        {
                            SubMainFrameB1.Opacity = 0.9;
                            SubMainFrameB1.Background = new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#696969"));

                            FramePageBorder.Margin = new Thickness(0, 2, 0, 0);
                        }

                        // The border is made visible only after its margin is set, inside the same
                        // dispatcher call.
                        FramePageBorder.Visibility = Visibility.Visible;
                    };

                    this.Dispatcher.Invoke(action);
                    break;
                case Behavior.Leave:
                    Action action2 = () =>
                    {
                        if (totalMonitorCount < 5)
                        {
                            SubMainFrame.Opacity = 1;
                            SubMainFrame.Background = new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#1e1e1e"));
                        }
                        else
                        {
                            SubMainFrameB1.Opacity = 1;
                            SubMainFrameB1.Background = new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#1e1e1e"));
                        }
                    };

                    // Leave leaves the page border visible. A later main-button Enter is what
                    // hides it.
                    this.Dispatcher.Invoke(action2);
                    break;
            }
        }

        /// <summary>
        /// Frame two's main-button handler, the same as frame one with target index 1 and the
        /// MainFrame2 or MainFrameB2 pair.
        /// </summary>
        private void CallBackMainFrame2(Behavior behavior)
        {
            switch (behavior)
            {
                case Behavior.Enter:
                    Action action = () =>
                    {

                        ResetMainFrameBackground();
                        if (totalMonitorCount < 5)
                        {
                            MainFrame2.Opacity = 0.9;
                            MainFrame2.Background = new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#696969"));

                            SubMainFrame2.Opacity = 0.9;
                            SubMainFrame2.Background = new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#696969"));
                        }
                        else
                        {
                            MainFrameB2.Opacity = 0.9;
                            MainFrameB2.Background = new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#696969"));

                            SubMainFrameB2.Opacity = 0.9;
                            SubMainFrameB2.Background = new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#696969"));
                        }

                        FramePageBorder.Visibility = Visibility.Hidden;

                    };
                    // The highlight runs synchronously on the dispatcher before the mask checks,
                    // as in frame one.
                    this.Dispatcher.Invoke(action);

                    // A mask left showing for another target is hidden, then shown again below for
                    // index 1. If it is already showing for index 1, it stays.
                    if (targetIndex != 1)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }

                    if (isMaskWindowShow == false)
                    {
                        
                        targetIndex = 1;
                        frameIndex = 0;
                        // The mask is sized for target 1 and frame 0 before isMaskWindowShow is
                        // set to true.
                        maskWindow.SetWindowSize(targetIndex, frameIndex);
                        isMaskWindowShow = true;

                    }
                    break;
                case Behavior.Leave:
                    Action action2 = () =>
                    {
                        if (totalMonitorCount < 5)
                        {
                            MainFrame2.Opacity = 1;
                            MainFrame2.Background = new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#1e1e1e"));

                            SubMainFrame2.Opacity = 1;
                            SubMainFrame2.Background = new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#1e1e1e"));
                        }
                        else
                        {
                            MainFrameB2.Opacity = 1;
                            MainFrameB2.Background = new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#1e1e1e"));

                            SubMainFrameB2.Opacity = 1;
                            SubMainFrameB2.Background = new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#1e1e1e"));
                        }
                    };
                    // Restores the normal look of the second pair, chosen by totalMonitorCount
                    // like the Enter case.
                    this.Dispatcher.Invoke(action2);

                    if (isMaskWindowShow)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    break;
                case Behavior.Up:
                    SetMouseDragingFlagEnable(false);
                    if (isMaskWindowShow)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    // Drop on frame two: targetIndex is set to 1 before SetControlFramePosition(0)
                    // runs, after the drag flag is cleared and the mask is hidden.
                    targetIndex = 1;
                    SetControlFramePosition(0);
                    break;
            }
        }

        /// <summary>
        /// Frame two's sub-button handler. Enter selects target 1, hides any mask and highlights
        /// only the second sub button. It moves the page border under that button and shows it.
        /// Leave restores only the sub button. There is no Up case.
        /// </summary>
        private void CallBackSubMainFrame2(Behavior behavior)
        {
            switch (behavior)
            {
                case Behavior.Enter:
                    // Set first, so the next main-frame Enter for index 1 finds a hidden mask and
                    // shows it.
                    targetIndex = 1;
                    if (isMaskWindowShow)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    
                    Action action = () =>
                    {

                        ResetMainFrameBackground();
                        if (totalMonitorCount < 5)
                        {
                            SubMainFrame2.Opacity = 0.9;
                            SubMainFrame2.Background = new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#696969"));

                            // The border moves 133 units to the right of frame one's position
                            // (left 0), at the same top of 112 or 2 chosen by monitor count.
                            FramePageBorder.Margin = new Thickness(133, 112, 0, 0);
                        }
                        else
                        {
                            SubMainFrameB2.Opacity = 0.9;
                            SubMainFrameB2.Background = new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#696969"));

                            FramePageBorder.Margin = new Thickness(133, 2, 0, 0);
                        }

                        FramePageBorder.Visibility = Visibility.Visible;

                    };

                    this.Dispatcher.Invoke(action);
                    break;
                case Behavior.Leave:
                    Action action2 = () =>
                    {

                        if (totalMonitorCount < 5)
                        {
                            SubMainFrame2.Opacity = 1;
                            SubMainFrame2.Background = new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#1e1e1e"));
                        }
                        else
                        {
                            SubMainFrameB2.Opacity = 1;
                            SubMainFrameB2.Background = new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#1e1e1e"));
                        }
                    };

                    // Leave runs synchronously on the dispatcher and leaves the border's
                    // visibility and position as they were.
                    this.Dispatcher.Invoke(action2);
                    break;
            }
        }

    }
}
