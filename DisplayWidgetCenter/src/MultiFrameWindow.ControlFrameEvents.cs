/*
 * Runs the layout picker of a multi-monitor window. Mouse enter, leave and button-up events on
 * named ControlFrame buttons are routed by button name to per-frame callbacks. On Enter and Leave
 * a callback highlights or restores its button and shows or hides a preview through maskWindow. On
 * button-up it turns its layout code into pixel bounds on the screen chosen by targetIndex, hands
 * them to SetWindowPositionAndSize for windowHandle, and the picker then hides and shrinks itself.
 * The callbacks share isMaskWindowShow, frameIndex and targetIndex, so the mask is sized on Enter
 * before Leave or Up hides it. targetIndex must already be set, for example by
 * CallBackSubMainFrameB8, before Up computes bounds.
 */
using System;
using System.Drawing;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Application = System.Windows.Application;
using Button = System.Windows.Controls.Button;
using Color = System.Windows.Media.Color;
using Point = System.Windows.Point;
using Rectangle = System.Drawing.Rectangle;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// MultiFrameWindow.xaml 的互動邏輯
    /// </summary>
    public partial class MultiFrameWindow : Window
    {
        #region control position & size setting
        /// <summary>
        /// Handles hover over the sub-frame tile SubMainFrameB8. Enter makes the container it
        /// stands for the current targetIndex, so a later layout button-up places the window on
        /// that screen. Leave restores the tile's look. Any other behavior value matches no case
        /// and does nothing here.
        /// </summary>
        private void CallBackSubMainFrameB8(Behavior behavior)
        {
            uint containerNumber = 7;
            // The fixed container number 7 is passed through ResetTargetIndexByGlassIndex. The
            // returned value, not 7 itself, is what becomes targetIndex and later indexes
            // Screen.AllScreens in SetControlFramePosition.
            containerNumber = ResetTargetIndexByGlassIndex(containerNumber);

            switch (behavior)
            {
                case Behavior.Enter:
                    // targetIndex is assigned before any UI work, so it is already in place when a
                    // layout callback sizes its mask with maskWindow.SetWindowSize(targetIndex,
                    // frameIndex).
                    targetIndex = containerNumber;
                    // reset mask window by location.
                    if (isMaskWindowShow == true)
                    {
                        // A mask shown for a previous layout button was sized for the old
                        // targetIndex, so it is hidden here. Clearing the flag lets the next
                        // layout Enter call SetWindowSize again for the new screen.
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }

                    Action actionEnterMax = delegate ()
                    {
                        // Runs before the highlight below, so the 0.9 opacity and gray brush
                        // assigned afterward are the values that stay on this tile.
                        ResetMainFrameBackground();

                        SubMainFrameB8.Opacity = 0.9;
                        SubMainFrameB8.Background = BrushGray;
                        // FramePageBorder is placed at a fixed margin of 400,325 and made visible.
                        // ControlFrame_Enter tests this visibility when five or more monitors are
                        // present, so showing it here is what lets layout buttons react to hover
                        // in that case.
                        FramePageBorder.Margin = new Thickness(400, 325, 0, 0);
                        FramePageBorder.Visibility = Visibility.Visible;
                    };

                    // display windows
                    Dispatcher.Invoke(actionEnterMax);
                    break;

                case Behavior.Leave:
                    // Leave only restores full opacity and the dark brush. It does not touch
                    // targetIndex, so the chosen screen stays selected after the mouse moves on.
                    Action actionEnterMin = delegate ()
                    {
                        SubMainFrameB8.Opacity = 1.0;
                        SubMainFrameB8.Background = BrushDark;
                    };
                    // Invoke runs the delegate synchronously on the window's dispatcher, so the
                    // tile is restored before this method returns.
                    Dispatcher.Invoke(actionEnterMin);
                    break;
            }         
        }
        /// <summary>
        /// Converts a layout code into a pixel rectangle inside the working area of screen
        /// targetIndex and applies it to windowHandle. The code's tens part picks the arrangement
        /// and the last digit picks the cell. Widths and heights get a few extra pixels and later
        /// cells are shifted back by a few, so neighbouring cells overlap slightly rather than
        /// leave a gap.
        /// </summary>
        private void SetControlFramePosition(uint indexNumber)
        {
            try
            {
                // The working area excludes taskbars. If targetIndex is not below the number of
                // screens, this indexing throws, the catch below logs it, and the window is not
                // moved.
                int screenX = System.Windows.Forms.Screen.AllScreens[targetIndex].WorkingArea.Left;
                int screenY = System.Windows.Forms.Screen.AllScreens[targetIndex].WorkingArea.Top;
                int screenWidth = System.Windows.Forms.Screen.AllScreens[targetIndex].WorkingArea.Width;
                int screenHeight = System.Windows.Forms.Screen.AllScreens[targetIndex].WorkingArea.Height;
                int btnX = 0;
                int btnY = 0;
                int btnWidth = 0;
                int btnHeight = 0;
                bool isUltrawide147 = false;
                bool isUltrawide169 = false;

                // Aspect ratio of the working area decides which split is used for some codes. For
                // example, 5120x1400 gives about 3.66, which is at least 3.4, so isUltrawide147 is
                // set. 3440x1400 gives about 2.46, so isUltrawide169 is set. 1920x1040 gives about
                // 1.85, so both stay false.
                double ratio = (double)screenWidth / (double)screenHeight;
                if (ratio >= (double)34 / 10)
                {
                    isUltrawide147 = true;
                }
                else if ((ratio >= (double)22 / 10) && ratio < (double)34 / 10)
                {
                    isUltrawide169 = true;
                }

                // Each case sets all four values. A code that matches no case leaves x, y, width
                // and height at 0, and those zeros are still passed to SetWindowPositionAndSize.
                switch (indexNumber)
                {
                    // for 1-grid (whole desktop).
                    case 0:
                        // The padding of 8 and 12 makes the window slightly larger than the
                        // working area. A 1920x1040 area at (0,0) gives 1928x1052 at (0,0).
                        btnWidth = screenWidth + 8;
                        btnHeight = screenHeight + 12;
                        btnX = screenX;
                        btnY = screenY;
                        break;

                    // for 2-grid.
                    case 11:    // upper part
                        btnWidth = screenWidth + 8;
                        // Integer division truncates. A height of 1041 gives 520 + 6 = 526, the
                        // same as a height of 1040.
                        btnHeight = (screenHeight / 2) + 6;
                        btnX = screenX;
                        btnY = screenY;
                        break;

                    case 12:    // lower part
                        btnWidth = screenWidth + 8;
                        btnHeight = (screenHeight / 2) + 6;
                        btnX = screenX;
                        // The lower cell starts at its own height minus 6, which equals half the
                        // height. With height 1040, btnHeight is 526 and btnY is screenY + 520, so
                        // it overlaps the 526-tall upper cell by 6 pixels.
                        btnY = screenY + btnHeight - 6;
                        break;

                    case 21:    // left part
                        // Width 1920 gives a 972-wide left cell starting at screenX.
                        btnWidth = (screenWidth / 2) + 12;
                        btnHeight = screenHeight + 12;
                        btnX = screenX;
                        btnY = screenY;
                        break;

                    case 22:    // right part
                        btnWidth = (screenWidth / 2) + 12;
                        btnHeight = screenHeight + 12;
                        // The right cell starts at its width minus 14, which is half the width
                        // minus 2. With width 1920 it is 972 wide at screenX + 958, overlapping
                        // the left cell by 14 pixels.
                        btnX = screenX + btnWidth - 14;
                        btnY = screenY;
                        break;

                    // for 3-grid.
                    case 31:    // left part
                        if (isUltrawide169)
                        {
                            // For 2.2 to 3.4 ratios the left cell takes 16/21 of the width,
                            // otherwise two thirds. Width 3440 gives 55040 / 21 = 2620
                            // (truncated), plus 12 = 2632.
                            btnWidth = (screenWidth * 16 / 21) + 12;
                            btnHeight = screenHeight + 12;
                            btnX = screenX;
                            btnY = screenY;
                        }
                        else
                        {
                            // Width 1920 gives 1280 + 12 = 1292 pixels for the larger left cell.
                            btnWidth = (screenWidth * 2 / 3) + 12;
                            btnHeight = screenHeight + 12;
                            btnX = screenX;
                            btnY = screenY;
                        }
                        break;

                    case 32:    // right part
                        if (isUltrawide169)
                        {
                            // The narrow right cell takes 5/21 of the width. Width 3440 gives
                            // 17200 / 21 = 819, plus 12 = 831. The two truncated parts add to
                            // 3439, one pixel short of the width.
                            btnWidth = (screenWidth * 5 / 21) + 12;
                            btnHeight = screenHeight + 12;
                            // The x offset repeats the left cell's width and then backs off 15
                            // pixels. With width 3440 that is 2632 - 15 = 2617.
                            btnX = screenX + ((screenWidth * 16 / 21) + 12) - 15;
                            btnY = screenY;
                        }
                        else
                        {
                            btnWidth = (screenWidth / 3) + 12;
                            btnHeight = screenHeight + 12;
                            // With width 1920 the right cell is 640 + 12 = 652 wide at screenX +
                            // 1292 - 15 = screenX + 1277, ending at 1929.
                            btnX = screenX + ((screenWidth * 2 / 3) + 12) - 15;
                            btnY = screenY;
                        }
                        break;

                    // Codes 41 and 42 mirror 31 and 32: the narrow cell is on the left and the
                    // wide one on the right, using the same 5/21 and 16/21 or one-third and
                    // two-thirds splits.
                    case 41:    // left part
                        if (isUltrawide169)
                        {
                            btnWidth = (screenWidth * 5 / 21) + 12;
                            btnHeight = screenHeight + 12;
                            btnX = screenX;
                            btnY = screenY;
                        }
                        else
                        {
                            btnWidth = (screenWidth / 3) + 12;
                            btnHeight = screenHeight + 12;
                            btnX = screenX;
                            btnY = screenY;
                        }
                        break;

                    case 42:    // right part
                        if (isUltrawide169)
                        {
                            btnWidth = (screenWidth * 16 / 21) + 12;
                            btnHeight = screenHeight + 12;
                            // With width 3440 the wide right cell is 2632 wide and starts at 831 -
                            // 15 = 816 pixels from screenX.
                            btnX = screenX + ((screenWidth * 5 / 21) + 12) - 15;
                            btnY = screenY;
                        }
                        else
                        {
                            btnWidth = (screenWidth * 2 / 3) + 12;
                            btnHeight = screenHeight + 12;
                            btnX = screenX + ((screenWidth / 3) + 12) - 15;
                            btnY = screenY;
                        }
                        break;

                    case 51:    // upper part
                        // Codes 51 and 52 split the height two thirds over one third. Height 1080
                        // gives an upper cell 720 + 8 = 728 tall.
                        btnWidth = screenWidth + 8;
                        btnHeight = (screenHeight * 2 / 3) + 8;
                        btnX = screenX;
                        btnY = screenY;
                        break;

                    case 52:    // lower part
                        btnWidth = screenWidth + 8;
                        btnHeight = (screenHeight / 3) + 8;
                        btnX = screenX;
                        // The +8 and -8 cancel, so the lower cell starts exactly two thirds down.
                        // With height 1080 it is 368 tall at screenY + 720.
                        btnY = screenY + ((screenHeight * 2 / 3) + 8) - 8;
                        break;

                    // Codes 61 and 62 mirror 51 and 52, with the short third on top and the tall
                    // two thirds below it, starting one third down.
                    case 61:    // upper part
                        btnWidth = screenWidth + 8;
                        btnHeight = (screenHeight / 3) + 8;
                        btnX = screenX;
                        btnY = screenY;
                        break;

                    case 62:    // lower part
                        btnWidth = screenWidth + 8;
                        btnHeight = (screenHeight * 2 / 3) + 8;
                        btnX = screenX;
                        btnY = screenY + ((screenHeight / 3) + 8) - 8;
                        break;

                    // for 4-grid.
                    case 71:    // upper-left part
                        // Codes 71 to 73 stack two half-height cells on the left beside one
                        // full-height cell on the right.
                        btnWidth = (screenWidth / 2) + 10;
                        btnHeight = (screenHeight / 2) + 8;
                        btnX = screenX;
                        btnY = screenY;
                        break;

                    case 72:    // lower-left part
                        btnWidth = (screenWidth / 2) + 10;
                        btnHeight = (screenHeight / 2) + 8;
                        btnX = screenX;
                        // The offset uses +10 although the height uses +8, so the lower-left cell
                        // starts at half the height plus 2. With height 1040 it is 528 tall at
                        // screenY + 522, overlapping the 528-tall cell above by 6.
                        btnY = screenY + ((screenHeight / 2) + 10) - 8;
                        break;

                    case 73:    // right part
                        btnWidth = (screenWidth / 2) + 10;
                        btnHeight = screenHeight + 12;
                        // The right column starts at half the width minus 4. With width 1920 it is
                        // 970 wide at screenX + 956.
                        btnX = screenX + ((screenWidth / 2) + 10) - 14;
                        btnY = screenY;
                        break;

                    // Codes 81 to 83 mirror 71 to 73: a full-height left column and two stacked
                    // half-height cells on the right, starting at half the width minus 6.
                    case 81:    // left part
                        btnWidth = (screenWidth / 2) + 10;
                        btnHeight = screenHeight + 12;
                        btnX = screenX;
                        btnY = screenY;
                        break;

                    case 82:    // upper-right part
                        btnWidth = (screenWidth / 2) + 10;
                        btnHeight = (screenHeight / 2) + 8;
                        btnX = screenX + ((screenWidth / 2) + 10) - 16;
                        btnY = screenY;
                        break;

                    case 83:    // lower-right part
                        btnWidth = (screenWidth / 2) + 10;
                        btnHeight = (screenHeight / 2) + 8;
                        btnX = screenX + ((screenWidth / 2) + 10) - 16;
                        // The lower-right cell starts at half the height plus 2. With 1920x1040 it
                        // is 970x528 at (954, 522) relative to the working area.
                        btnY = screenY + ((screenHeight / 2) + 8) - 6;
                        break;

                    case 91:    // upper part
                        // Codes 91 to 93 put one full-width half-height cell on top of two
                        // half-width cells.
                        btnWidth = screenWidth + 8;
                        btnHeight = (screenHeight / 2) + 8;
                        btnX = screenX;
                        btnY = screenY;
                        break;

                    case 92:    // lower-left part
                        btnWidth = (screenWidth / 2) + 12;
                        btnHeight = (screenHeight / 2) + 8;
                        btnX = screenX;
                        // Both lower cells start exactly half the height down, because the +8 and
                        // -8 cancel.
                        btnY = screenY + ((screenHeight / 2) + 8) - 8;
                        break;

                    case 93:    // lower-right part
                        btnWidth = (screenWidth / 2) + 12;
                        btnHeight = (screenHeight / 2) + 8;
                        // With width 1920 the lower-right cell is 972 wide and starts at screenX +
                        // 972 - 16 = screenX + 956.
                        btnX = screenX + ((screenWidth / 2) + 12) - 16;
                        btnY = screenY + ((screenHeight / 2) + 8) - 8;
                        break;

                    case 101:    // upper-left part
                        // Codes 101 to 103 are the upside-down form of 91 to 93: two half-width
                        // cells on top and one full-width cell below, starting half the height
                        // down.
                        btnWidth = (screenWidth / 2) + 12;
                        btnHeight = (screenHeight / 2) + 8;
                        btnX = screenX;
                        btnY = screenY;
                        break;

                    case 102:    // upper-right part
                        btnWidth = (screenWidth / 2) + 12;
                        btnHeight = (screenHeight / 2) + 8;
                        btnX = screenX + ((screenWidth / 2) + 12) - 16;
                        btnY = screenY;
                        break;

                    case 103:    // lower part
                        btnWidth = screenWidth + 8;
                        btnHeight = (screenHeight / 2) + 8;
                        btnX = screenX;
                        btnY = screenY + ((screenHeight / 2) + 8) - 8;
                        break;

                    // for 5-grid.
                    case 111:    // left part
                        // Codes 111 to 113 form three full-height columns. At ratio 3.4 and above
                        // they split a quarter, a half and a quarter; otherwise they split into
                        // thirds. Width 5120 gives a left column of 1280 + 12 = 1292.
                        if (isUltrawide147)
                        {
                            btnWidth = (screenWidth / 4) + 12;
                            btnHeight = screenHeight + 12;
                            btnX = screenX;
                            btnY = screenY;
                        }
                        else
                        {
                            btnWidth = (screenWidth / 3) + 12;
                            btnHeight = screenHeight + 12;
                            btnX = screenX;
                            btnY = screenY;
                        }
                        break;

                    case 112:    // middle part
                        if (isUltrawide147)
                        {
                            // With width 5120 the middle column is 2560 + 12 = 2572 wide at
                            // screenX + 1292 - 15 = screenX + 1277.
                            btnWidth = (screenWidth * 2 / 4) + 12;
                            btnHeight = screenHeight + 12;
                            btnX = screenX + ((screenWidth / 4) + 12) - 15;
                            btnY = screenY;
                        }
                        else
                        {
                            btnWidth = (screenWidth / 3) + 12;
                            btnHeight = screenHeight + 12;
                            btnX = screenX + ((screenWidth / 3) + 12) - 15;
                            btnY = screenY;
                        }
                        break;

                    case 113:    // right part
                        if (isUltrawide147)
                        {
                            btnWidth = (screenWidth / 4) + 12;
                            btnHeight = screenHeight + 12;
                            // With width 5120 the right column is 1292 wide at screenX + 3852 - 15
                            // = screenX + 3837, ending at 5129.
                            btnX = screenX + ((screenWidth * 3 / 4) + 12) - 15;
                            btnY = screenY;
                        }
                        else
                        {
                            btnWidth = (screenWidth / 3) + 12;
                            btnHeight = screenHeight + 12;
                            // This branch subtracts 17, unlike the 15 used for the middle column.
                            // With width 1920 the right column is 652 wide at screenX + 1295 - 17
                            // = screenX + 1275.
                            btnX = screenX + ((screenWidth * 2 / 3) + 12) - 17;
                            btnY = screenY;
                        }
                        break;

                    case 121:    // upper part
                        // Codes 121 to 123 form three full-width rows. Height 1080 gives rows 368
                        // tall at screenY + 0, screenY + 362 and screenY + 722.
                        btnWidth = screenWidth + 8;
                        btnHeight = (screenHeight / 3) + 8;
                        btnX = screenX;
                        btnY = screenY;
                        break;

                    case 122:    // middle part
                        btnWidth = screenWidth + 8;
                        btnHeight = (screenHeight / 3) + 8;
                        btnX = screenX;
                        btnY = screenY + ((screenHeight / 3) + 8) - 6;
                        break;

                    case 123:    // lower part
                        btnWidth = screenWidth + 8;
                        btnHeight = (screenHeight / 3) + 8;
                        btnX = screenX;
                        btnY = screenY + ((screenHeight * 2 / 3) + 8) - 6;
                        break;

                    case 131:    // upper-left part
                        // Codes 131 to 134 form four equal quadrants. The right column starts at
                        // half the width minus 2, and the lower row starts at exactly half the
                        // height.
                        btnWidth = (screenWidth / 2) + 12;
                        btnHeight = (screenHeight / 2) + 8;
                        btnX = screenX;
                        btnY = screenY;
                        break;

                    case 132:    // lower-left part
                        btnWidth = (screenWidth / 2) + 12;
                        btnHeight = (screenHeight / 2) + 8;
                        btnX = screenX;
                        btnY = screenY + ((screenHeight / 2) + 8) - 8;
                        break;

                    case 133:    // upper-right part
                        btnWidth = (screenWidth / 2) + 12;
                        btnHeight = (screenHeight / 2) + 8;
                        btnX = screenX + ((screenWidth / 2) + 12) - 14;
                        btnY = screenY;
                        break;

                    case 134:    // lower-right part
                        btnWidth = (screenWidth / 2) + 12;
                        btnHeight = (screenHeight / 2) + 8;
                        btnX = screenX + ((screenWidth / 2) + 12) - 14;
                        btnY = screenY + ((screenHeight / 2) + 8) - 8;
                        break;
                }

                // The computed rectangle is applied to windowHandle, and then
                // multiScreen.CheckErrorAndRecover is called. Both calls are inside the try, so an
                // exception from either one also ends up in the catch below.
                SetWindowPositionAndSize(windowHandle, btnX, btnY, btnWidth, btnHeight);

                // double-check by user.
                multiScreen.CheckErrorAndRecover();
            }
            catch
            {
                // Every exception is swallowed after one trace line. Callers such as the frame
                // callbacks carry on without knowing whether the window moved.
                System.Diagnostics.Trace.WriteLine("[DisplayWidgetCenter::SetControlFramePosition] Error ");
            }
        }
        #endregion

        // ------------------------------------------------------------------------------
        // ControlFrame_Enter (for MultiFrame control usage).
        // ------------------------------------------------------------------------------
        private void ControlFrame_Enter(object sender, MouseEventArgs e)
        {
            // The same handler serves every ControlFrame button. Any sender that is not a Button
            // is ignored.
            Button? button = sender as Button;
            if (button == null)
            {
                return;
            }

            // With five or more monitors, hover is ignored while FramePageBorder is hidden, that
            // is, until a sub-frame tile Enter has shown it. ControlFrame_Leave has no such check,
            // so a Leave is still processed after an ignored Enter.
            if (totalMonitorCount >= 5 && FramePageBorder.Visibility == Visibility.Hidden)
            {
                return;
            }

            // Dispatch goes by the string Name of the button, so these literals must match the
            // names given to the buttons. A renamed button falls through every case and silently
            // does nothing.
            switch (button.Name)
            {
                #region 1-grid frame control
                // The single-split buttons map to layout codes in their callbacks: HU to 11, HD to
                // 12, VL to 21 and VR to 22.
                case "ControlFrameHU":
                    CallBackFrameHU(Behavior.Enter);
                    break;

                case "ControlFrameHD":
                    CallBackFrameHD(Behavior.Enter);
                    break;

                case "ControlFrameVL":
                    CallBackFrameVL(Behavior.Enter);
                    break;

                case "ControlFrameVR":
                    CallBackFrameVR(Behavior.Enter);
                    break;
                #endregion

                #region 2-grid frame control
                case "ControlFrameVLL":
                    CallBackFrameVLL(Behavior.Enter);
                    break;

                case "ControlFrameVLR":
                    CallBackFrameVLR(Behavior.Enter);
                    break;

                case "ControlFrameVRL":
                    CallBackFrameVRL(Behavior.Enter);
                    break;

                case "ControlFrameVRR":
                    CallBackFrameVRR(Behavior.Enter);
                    break;

                case "ControlFrameHUU":
                    CallBackFrameHUU(Behavior.Enter);
                    break;

                case "ControlFrameHUD":
                    CallBackFrameHUD(Behavior.Enter);
                    break;

                case "ControlFrameHDU":
                    CallBackFrameHDU(Behavior.Enter);
                    break;

                case "ControlFrameHDD":
                    CallBackFrameHDD(Behavior.Enter);
                    break;
                #endregion

                #region 3-grid frame control
                // The three- and four-cell names follow the same pattern. Each routes Enter to the
                // callback with the same suffix, and ControlFrame_Leave and ControlFrame_Up use
                // identical name lists.
                case "ControlFrameVR3LU":
                    CallBackFrameVR3LU(Behavior.Enter);
                    break;

                case "ControlFrameVR3LD":
                    CallBackFrameVR3LD(Behavior.Enter);
                    break;

                case "ControlFrameVR3R":
                    CallBackFrameVR3R(Behavior.Enter);
                    break;

                case "ControlFrameVL3L":
                    CallBackFrameVL3L(Behavior.Enter);
                    break;

                case "ControlFrameVL3RU":
                    CallBackFrameVL3RU(Behavior.Enter);
                    break;

                case "ControlFrameVL3RD":
                    CallBackFrameVL3RD(Behavior.Enter);
                    break;

                case "ControlFrameHU3U":
                    CallBackFrameHU3U(Behavior.Enter);
                    break;

                case "ControlFrameHU3DL":
                    CallBackFrameHU3DL(Behavior.Enter);
                    break;

                case "ControlFrameHU3DR":
                    CallBackFrameHU3DR(Behavior.Enter);
                    break;

                case "ControlFrameHD3UL":
                    CallBackFrameHD3UL(Behavior.Enter);
                    break;

                case "ControlFrameHD3UR":
                    CallBackFrameHD3UR(Behavior.Enter);
                    break;

                case "ControlFrameHD3D":
                    CallBackFrameHD3D(Behavior.Enter);
                    break;

                case "ControlFrameV3L":
                    CallBackFrameV3L(Behavior.Enter);
                    break;

                case "ControlFrameV3M":
                    CallBackFrameV3M(Behavior.Enter);
                    break;

                case "ControlFrameV3R":
                    CallBackFrameV3R(Behavior.Enter);
                    break;

                case "ControlFrameH3U":
                    CallBackFrameH3U(Behavior.Enter);
                    break;

                case "ControlFrameH3M":
                    CallBackFrameH3M(Behavior.Enter);
                    break;

                case "ControlFrameH3D":
                    CallBackFrameH3D(Behavior.Enter);
                    break;
                #endregion

                #region 4-grid frame control
                case "ControlFrameHV4LU":
                    CallBackFrameHV4LU(Behavior.Enter);
                    break;

                case "ControlFrameHV4LD":
                    CallBackFrameHV4LD(Behavior.Enter);
                    break;

                case "ControlFrameHV4RU":
                    CallBackFrameHV4RU(Behavior.Enter);
                    break;

                case "ControlFrameHV4RD":
                    CallBackFrameHV4RD(Behavior.Enter);
                    break;
                    #endregion
            }
        }

        // ------------------------------------------------------------------------------
        // ControlFrame_Leave (for MultiFrame control usage).
        // ------------------------------------------------------------------------------
        private void ControlFrame_Leave(object sender, MouseEventArgs e)
        {
            // Leave runs for every matching button regardless of monitor count, so highlight and
            // mask state can always be reset on exit.
            Button? button = sender as Button;
            if (button == null)
            {
                return;
            }

            // These cases must stay in step with ControlFrame_Enter. A name missing here would
            // leave its button highlighted and its mask shown after the mouse leaves.
            switch (button.Name)
            {
                #region 1-grid frame control
                case "ControlFrameHU":
                    CallBackFrameHU(Behavior.Leave);
                    break;

                case "ControlFrameHD":
                    CallBackFrameHD(Behavior.Leave);
                    break;

                case "ControlFrameVL":
                    CallBackFrameVL(Behavior.Leave);
                    break;

                case "ControlFrameVR":
                    CallBackFrameVR(Behavior.Leave);
                    break;
                #endregion

                #region 2-grid frame Leave
                case "ControlFrameVLL":
                    CallBackFrameVLL(Behavior.Leave);
                    break;

                case "ControlFrameVLR":
                    CallBackFrameVLR(Behavior.Leave);
                    break;

                case "ControlFrameVRL":
                    CallBackFrameVRL(Behavior.Leave);
                    break;

                case "ControlFrameVRR":
                    CallBackFrameVRR(Behavior.Leave);
                    break;

                case "ControlFrameHUU":
                    CallBackFrameHUU(Behavior.Leave);
                    break;

                case "ControlFrameHUD":
                    CallBackFrameHUD(Behavior.Leave);
                    break;

                case "ControlFrameHDU":
                    CallBackFrameHDU(Behavior.Leave);
                    break;

                case "ControlFrameHDD":
                    CallBackFrameHDD(Behavior.Leave);
                    break;
                #endregion

                #region 3-grid frame Leave
                case "ControlFrameVR3LU":
                    CallBackFrameVR3LU(Behavior.Leave);
                    break;

                case "ControlFrameVR3LD":
                    CallBackFrameVR3LD(Behavior.Leave);
                    break;

                case "ControlFrameVR3R":
                    CallBackFrameVR3R(Behavior.Leave);
                    break;

                case "ControlFrameVL3L":
                    CallBackFrameVL3L(Behavior.Leave);
                    break;

                case "ControlFrameVL3RU":
                    CallBackFrameVL3RU(Behavior.Leave);
                    break;

                case "ControlFrameVL3RD":
                    CallBackFrameVL3RD(Behavior.Leave);
                    break;

                case "ControlFrameHU3U":
                    CallBackFrameHU3U(Behavior.Leave);
                    break;

                case "ControlFrameHU3DL":
                    CallBackFrameHU3DL(Behavior.Leave);
                    break;

                case "ControlFrameHU3DR":
                    CallBackFrameHU3DR(Behavior.Leave);
                    break;

                case "ControlFrameHD3UL":
                    CallBackFrameHD3UL(Behavior.Leave);
                    break;

                case "ControlFrameHD3UR":
                    CallBackFrameHD3UR(Behavior.Leave);
                    break;

                case "ControlFrameHD3D":
                    CallBackFrameHD3D(Behavior.Leave);
                    break;

                case "ControlFrameV3L":
                    CallBackFrameV3L(Behavior.Leave);
                    break;

                case "ControlFrameV3M":
                    CallBackFrameV3M(Behavior.Leave);
                    break;

                case "ControlFrameV3R":
                    CallBackFrameV3R(Behavior.Leave);
                    break;

                case "ControlFrameH3U":
                    CallBackFrameH3U(Behavior.Leave);
                    break;

                case "ControlFrameH3M":
                    CallBackFrameH3M(Behavior.Leave);
                    break;

                case "ControlFrameH3D":
                    CallBackFrameH3D(Behavior.Leave);
                    break;
                #endregion

                #region 4-grid frame Leave
                case "ControlFrameHV4LU":
                    CallBackFrameHV4LU(Behavior.Leave);
                    break;

                case "ControlFrameHV4LD":
                    CallBackFrameHV4LD(Behavior.Leave);
                    break;

                case "ControlFrameHV4RU":
                    CallBackFrameHV4RU(Behavior.Leave);
                    break;

                case "ControlFrameHV4RD":
                    CallBackFrameHV4RD(Behavior.Leave);
                    break;
                    #endregion
            }
        }

        // ------------------------------------------------------------------------------
        // ControlFrame_Up (for MultiFrame control usage).
        // ------------------------------------------------------------------------------
        private void ControlFrame_Up(object sender, MouseButtonEventArgs e)
        {
            // Button-up both runs the matched callback, which moves the window, and closes the
            // picker. The closing steps run for any Button, even one whose name matches no case.
            Button? button = sender as Button;
            if (button == null)
            {
                return;
            }

            #region call back for specified control button.
            // The callbacks run synchronously here, so SetControlFramePosition has already placed
            // the window before the picker-closing steps below are queued.
            switch (button.Name)
            {
                #region 1-grid frame control
                case "ControlFrameHU":
                    CallBackFrameHU(Behavior.Up);
                    break;

                case "ControlFrameHD":
                    CallBackFrameHD(Behavior.Up);
                    break;

                case "ControlFrameVL":
                    CallBackFrameVL(Behavior.Up);
                    break;

                case "ControlFrameVR":
                    CallBackFrameVR(Behavior.Up);
                    break;
                #endregion

                #region 2-grid frame Up
                case "ControlFrameVLL":
                    CallBackFrameVLL(Behavior.Up);
                    break;

                case "ControlFrameVLR":
                    CallBackFrameVLR(Behavior.Up);
                    break;

                case "ControlFrameVRL":
                    CallBackFrameVRL(Behavior.Up);
                    break;

                case "ControlFrameVRR":
                    CallBackFrameVRR(Behavior.Up);
                    break;

                case "ControlFrameHUU":
                    CallBackFrameHUU(Behavior.Up);
                    break;

                case "ControlFrameHUD":
                    CallBackFrameHUD(Behavior.Up);
                    break;

                case "ControlFrameHDU":
                    CallBackFrameHDU(Behavior.Up);
                    break;

                case "ControlFrameHDD":
                    CallBackFrameHDD(Behavior.Up);
                    break;
                #endregion

                #region 3-grid frame Up
                case "ControlFrameVR3LU":
                    CallBackFrameVR3LU(Behavior.Up);
                    break;

                case "ControlFrameVR3LD":
                    CallBackFrameVR3LD(Behavior.Up);
                    break;

                case "ControlFrameVR3R":
                    CallBackFrameVR3R(Behavior.Up);
                    break;

                case "ControlFrameVL3L":
                    CallBackFrameVL3L(Behavior.Up);
                    break;

                case "ControlFrameVL3RU":
                    CallBackFrameVL3RU(Behavior.Up);
                    break;

                case "ControlFrameVL3RD":
                    CallBackFrameVL3RD(Behavior.Up);
                    break;

                case "ControlFrameHU3U":
                    CallBackFrameHU3U(Behavior.Up);
                    break;

                case "ControlFrameHU3DL":
                    CallBackFrameHU3DL(Behavior.Up);
                    break;

                case "ControlFrameHU3DR":
                    CallBackFrameHU3DR(Behavior.Up);
                    break;

                case "ControlFrameHD3UL":
                    CallBackFrameHD3UL(Behavior.Up);
                    break;

                case "ControlFrameHD3UR":
                    CallBackFrameHD3UR(Behavior.Up);
                    break;

                case "ControlFrameHD3D":
                    CallBackFrameHD3D(Behavior.Up);
                    break;

                case "ControlFrameV3L":
                    CallBackFrameV3L(Behavior.Up);
                    break;

                case "ControlFrameV3M":
                    CallBackFrameV3M(Behavior.Up);
                    break;

                case "ControlFrameV3R":
                    CallBackFrameV3R(Behavior.Up);
                    break;

                case "ControlFrameH3U":
                    CallBackFrameH3U(Behavior.Up);
                    break;

                case "ControlFrameH3M":
                    CallBackFrameH3M(Behavior.Up);
                    break;

                case "ControlFrameH3D":
                    CallBackFrameH3D(Behavior.Up);
                    break;
                #endregion

                #region 4-grid frame Up
                case "ControlFrameHV4LU":
                    CallBackFrameHV4LU(Behavior.Up);
                    break;

                case "ControlFrameHV4LD":
                    CallBackFrameHV4LD(Behavior.Up);
                    break;

                case "ControlFrameHV4RU":
                    CallBackFrameHV4RU(Behavior.Up);
                    break;

                case "ControlFrameHV4RD":
                    CallBackFrameHV4RD(Behavior.Up);
                    break;
                    #endregion
            }
            #endregion

            #region check mouse position.
            // Hover polling is stopped and isCheckHover is cleared on the calling thread before
            // the queued hide, so no polling reacts to the picker while it is being closed.
            StopHoverPolling();
            isCheckHover = false;

            // BeginInvoke queues the action instead of waiting for it, so it runs after this
            // handler returns and after all synchronous work done by the callback.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Inside the queued action the order is: hide FramePageBorder and the window,
                // shrink and move it, hide the number windows, and only then start the main
                // window's auto-check through Set_MainWindow_AutoCheckStartStop(true).
                FramePageBorder.Visibility = Visibility.Hidden;
                Visibility = Visibility.Hidden;

                // The window is also shrunk to 1 by 1 at (1,1). Code that shows the picker again
                // has to restore its size and position, not only its visibility.
                Width = 1;
                Height = 1;
                Left = 1;
                Top = 1;

                // hide number windows
                HideNumberWindows();

                // wait for set-up complete before starting mouse pad event loop trigger.
                multiScreen.Set_MainWindow_AutoCheckStartStop(true);
            }));
            #endregion
        }

        #region 1-grid frame click control
        // ------------------------------------------------------------------------------
        // CallBackFrameHU (control frame H up).
        // ------------------------------------------------------------------------------
        private void CallBackFrameHU(Behavior behavior)
        {
            // Every frame callback uses the same three phases. Enter highlights the button and
            // sizes the mask once. Leave restores the button and hides the mask. Up restores the
            // button, hides FramePageBorder, stops dragging, hides the mask and moves the window
            // with the callback's layout code.
            switch (behavior)
            {
                case Behavior.Enter:
                    // switch color
                    Action actionInFrameHU = delegate () 
                    {
                        ResetMainFrameBackground();

                        // ResetMainFrameBackground is called first, so this white, 0.9-opacity
                        // look is the one that stays on the button.
                        ControlFrameHU.Opacity = 0.9;
                        ControlFrameHU.Background = BrushWhite;
                    };
                    // Invoke waits for the UI change, so the highlight is applied before the mask
                    // window is resized.
                    Dispatcher.Invoke(actionInFrameHU);

                    // set mask window
                    if (isMaskWindowShow == false)
                    {
                        // frameIndex uses the same code that Up passes to SetControlFramePosition,
                        // so the preview and the final placement describe the same upper-half
                        // cell.
                        frameIndex = 11;
                        maskWindow.SetWindowSize(targetIndex, frameIndex);
                        // The flag keeps repeated Enter events from resizing the mask again until
                        // a Leave or Up has hidden it.
                        isMaskWindowShow = true;
                    }
                    break;

                case Behavior.Leave:
                    // switch color
                    Action actionOutFrameHU = delegate () 
                    {
                        // Leave returns the button to its resting state: full opacity and the gray
                        // brush.
                        ControlFrameHU.Opacity = 1;
                        ControlFrameHU.Background = BrushGray;
                    };
                    Dispatcher.Invoke(actionOutFrameHU);

                    // reset mask window
                    if (isMaskWindowShow == true)
                    {
                        // The mask is hidden only if this group of callbacks marked it shown,
                        // which keeps isMaskWindowShow in step with the mask window.
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    break;

                // Up for code 11. With a 1920x1040 working area at (0,0) on screen targetIndex,
                // the window ends up 1928x526 at (0,0).
                case Behavior.Up:
                    // UI
                    Action actionUpFrameHU = delegate () 
                    {
                        ControlFrameHU.Opacity = 1;
                        ControlFrameHU.Background = BrushGray;

                        // Hiding FramePageBorder here happens before ControlFrame_Up queues its
                        // own hide of the whole picker.
                        FramePageBorder.Visibility = Visibility.Hidden;
                    };
                    // The UI reset finishes before dragging is disabled and before the window is
                    // repositioned.
                    Dispatcher.Invoke(actionUpFrameHU);

                    // stop dragging loop
                    SetMouseDraggingFlagEnable(false);

                    // reset mask window
                    if (isMaskWindowShow == true)
                    {
                        // The mask is hidden before SetControlFramePosition runs, so the preview
                        // is gone by the time the window is moved.
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }

                    // set position & size
                    SetControlFramePosition(11);
                    break;
            }
        }

        // ------------------------------------------------------------------------------
        // CallBackFrameHD (control frame H down).
        // ------------------------------------------------------------------------------
        private void CallBackFrameHD(Behavior behavior)
        {
            // Same three phases as CallBackFrameHU, using code 12, the lower-half cell.
            switch (behavior)
            {
                case Behavior.Enter:
                    // switch color
                    Action actionInFrameHD = delegate ()
                    {
                        ResetMainFrameBackground();

                        ControlFrameHD.Opacity = 0.9;
                        ControlFrameHD.Background = BrushWhite;
                    };
                    Dispatcher.Invoke(actionInFrameHD);

                    // set mask window
                    if (isMaskWindowShow == false)
                    {
                        // Code 12 links the mask preview to the lower-half bounds that
                        // SetControlFramePosition(12) applies on Up.
                        frameIndex = 12;
                        maskWindow.SetWindowSize(targetIndex, frameIndex);
                        isMaskWindowShow = true;
                    }
                    break;

                case Behavior.Leave:
                    // switch color
                    Action actionOutFrameHD = delegate () 
                    {
                        ControlFrameHD.Opacity = 1;
                        ControlFrameHD.Background = BrushGray;
                    };
                    Dispatcher.Invoke(actionOutFrameHD);

                    // reset mask window
                    if (isMaskWindowShow == true)
                    {
                        // Leave hides the mask only when the flag says it is shown.
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    break;

                // Up for code 12. With a 1920x1040 working area at (0,0), the window becomes
                // 1928x526 at (0,520).
                case Behavior.Up:
                    // UI
                    Action actionUpFrameHD = delegate () 
                    {
                        ControlFrameHD.Opacity = 1;
                        ControlFrameHD.Background = BrushGray;

                        FramePageBorder.Visibility = Visibility.Hidden;
                    };
                    Dispatcher.Invoke(actionUpFrameHD);

                    // stop dragging loop
                    SetMouseDraggingFlagEnable(false);

                    // reset mask window
                    if (isMaskWindowShow == true)
                    {
                        // The mask is cleared before the move, as in the other frame callbacks.
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }

                    // set position & size
                    SetControlFramePosition(12);
                    break;
            }
        }

        // ------------------------------------------------------------------------------
        // CallBackFrameVL (control frame V left).
        // ------------------------------------------------------------------------------
        private void CallBackFrameVL(Behavior behavior)
        {
            // Same three phases, using code 21, the left-half cell.
            switch (behavior)
            {
                case Behavior.Enter:
                    // switch color
                    Action actionInFrameVL = delegate ()
                    {
                        ResetMainFrameBackground();

                        ControlFrameVL.Opacity = 0.9;
                        ControlFrameVL.Background = BrushWhite;
                    };
                    Dispatcher.Invoke(actionInFrameVL);

                    // set mask window
                    if (isMaskWindowShow == false)
                    {
                        // Code 21 makes the preview match the left-half bounds applied on Up.
                        frameIndex = 21;
                        maskWindow.SetWindowSize(targetIndex, frameIndex);
                        isMaskWindowShow = true;
                    }
                    break;

                case Behavior.Leave:
                    // switch color
                    Action actionOutFrameVL = delegate () 
                    {
                        ControlFrameVL.Opacity = 1;
                        ControlFrameVL.Background = BrushGray;
                    };
                    Dispatcher.Invoke(actionOutFrameVL);

                    // reset mask window
                    if (isMaskWindowShow == true)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    break;

                // Up for code 21. With a 1920x1040 working area at (0,0), the window becomes
                // 972x1052 at (0,0).
                case Behavior.Up:
                    // UI
                    Action actionUpFrameVL = delegate () 
                    {
                        ControlFrameVL.Opacity = 1;
                        ControlFrameVL.Background = BrushGray;

                        FramePageBorder.Visibility = Visibility.Hidden;
                    };
                    Dispatcher.Invoke(actionUpFrameVL);

                    // stop dragging loop
                    SetMouseDraggingFlagEnable(false);

                    // reset mask window
                    if (isMaskWindowShow == true)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }

                    // set position & size
                    SetControlFramePosition(21);
                    break;
            }
        }

        // ------------------------------------------------------------------------------
        // CallBackFrameVR (control frame V right).
        // ------------------------------------------------------------------------------
        private void CallBackFrameVR(Behavior behavior)
        {
            // Same three phases, using code 22, the right-half cell.
            switch (behavior)
            {
                case Behavior.Enter:
                    // switch color
                    Action actionInFrameVR = delegate ()
                    {
                        ResetMainFrameBackground();

                        ControlFrameVR.Opacity = 0.9;
                        ControlFrameVR.Background = BrushWhite;
                    };
                    Dispatcher.Invoke(actionInFrameVR);

                    // set mask window
                    if (isMaskWindowShow == false)
                    {
                        // Code 22 makes the preview match the right-half bounds applied on Up.
                        frameIndex = 22;
                        maskWindow.SetWindowSize(targetIndex, frameIndex);
                        isMaskWindowShow = true;
                    }
                    break;

                case Behavior.Leave:
                    // switch color
                    Action actionOutFrameVR = delegate () 
                    {
                        ControlFrameVR.Opacity = 1;
                        ControlFrameVR.Background = BrushGray;
                    };
                    Dispatcher.Invoke(actionOutFrameVR);

                    // reset mask window
                    if (isMaskWindowShow == true)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    break;

                // Up for code 22. With a 1920x1040 working area at (0,0), the window becomes
                // 972x1052 at (958,0), overlapping the left half by 14 pixels.
                case Behavior.Up:
                    // UI
                    Action actionUpFrameVR = delegate () 
                    {
                        ControlFrameVR.Opacity = 1;
                        ControlFrameVR.Background = BrushGray;

                        FramePageBorder.Visibility = Visibility.Hidden;
                    };
                    Dispatcher.Invoke(actionUpFrameVR);

                    // stop dragging loop
                    SetMouseDraggingFlagEnable(false);

                    // reset mask window
                    if (isMaskWindowShow == true)
                    {
                        // Clearing the flag here lets the next Enter on any frame button size the
                        // mask again.
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }

                    // set position & size
                    SetControlFramePosition(22);
                    break;
            }
        }
        #endregion
    }
}
