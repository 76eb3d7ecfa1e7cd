/*
 * Reacts to Behavior events from three main/sub tile pairs and to named control-frame buttons, and
 * places the window behind windowHandle on a chosen screen. On Enter, a main tile highlights both
 * tiles of its pair, hides FramePageBorder and shows maskWindow for the target. Leave restores the
 * colors and hides the mask, and Up stops dragging and fills the target's working area. On Enter,
 * a sub tile stores targetIndex and shows FramePageBorder, which ControlFrame_Enter requires when
 * five or more monitors exist. SetControlFramePosition turns a layout code into a rectangle on
 * Screen.AllScreens[targetIndex], so targetIndex must be set before it is called.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Windows;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;
using System.Diagnostics;
using System.Windows.Forms;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// MultiFrameWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MultiFrameWindow : Window
    {
        /// <summary>
        /// Handles Enter, Leave and Up for the main tile of the pair with base index 5. Any other
        /// Behavior value falls to default and changes nothing. Enter and Leave change only colors
        /// and the mask window, while Up is the one step that moves the window.
        /// </summary>
        void CallBackMainFrameB6(Behavior behavior)
        {
            uint tmpIndex = 5;
            // The constant is passed through ResetTargetIndexByGlassIndex, and every comparison
            // and assignment below uses the returned value rather than 5 itself.
            tmpIndex = ResetTargetIndexByGlassIndex(tmpIndex);
            switch (behavior)
            {
                case Behavior.Enter:
                    {
                        // The highlight raises both this main tile and its sub tile to the hover
                        // color #696969 at 0.9 opacity, so the pair reads as one target.
                        Action myAction = () =>
                        {
                            // ResetMainFrameBackground runs first inside the same delegate, so
                            // whatever it resets cannot overwrite the highlight set on the
                            // following lines.
                            ResetMainFrameBackground();
                            MainFrameB6.Opacity = 0.9;
                            SolidColorBrush sb = new SolidColorBrush();
                            sb.Color = (Color)ColorConverter.ConvertFromString("#696969");
                            MainFrameB6.Background = sb;
                            SubMainFrameB6.Opacity = 0.9;
                            SolidColorBrush subSb = new SolidColorBrush();
                            subSb.Color = (Color)ColorConverter.ConvertFromString("#696969");
                            SubMainFrameB6.Background = subSb;
                            // Hiding the border here is what blocks ControlFrame_Enter on setups
                            // with five or more monitors, until a sub tile's Enter shows it again.
                            FramePageBorder.Visibility = Visibility.Hidden;
                        };
                        // Dispatcher.Invoke runs the delegate synchronously on the window's
                        // dispatcher thread. The element changes are therefore made on the thread
                        // that owns them and are finished before the mask logic below runs.
                        this.Dispatcher.Invoke(myAction);
                    }

                    {
                        // A mask already showing for a different target is hidden first, which
                        // clears the flag so the next block redraws it for this target.
                        if (targetIndex != tmpIndex)
                        {
                            maskWindow.SetWindowHide();
                            isMaskWindowShow = false;
                        }
                        // When the mask is already up for this same target, both checks fail and
                        // SetWindowSize is not called again. For example, a second Enter on this
                        // tile with the mask still shown changes nothing here.
                        if (isMaskWindowShow == false)
                        {
                            targetIndex = tmpIndex;
                            // frameIndex restarts at 0 each time the mask is shown for a new
                            // target, and the pair (targetIndex, 0) is what SetWindowSize
                            // receives.
                            frameIndex = 0;
                            maskWindow.SetWindowSize(targetIndex, frameIndex);
                            isMaskWindowShow = true;
                        }
                        // The break sits inside the second block, so the Enter case always
                        // finishes the mask step before leaving the switch.
                        break;
                    }
                // Leave undoes the Enter highlight on both tiles with the resting color #1e1e1e
                // and full opacity; it does not touch FramePageBorder.
                case Behavior.Leave:
                    {
                        Action myAction = () =>
                        {
                            MainFrameB6.Opacity = 1;
                            SolidColorBrush sb = new SolidColorBrush();
                            sb.Color = (Color)ColorConverter.ConvertFromString("#1e1e1e");
                            MainFrameB6.Background = sb;
                            SubMainFrameB6.Opacity = 1;
                            SolidColorBrush subSb = new SolidColorBrush();
                            subSb.Color = (Color)ColorConverter.ConvertFromString("#1e1e1e");
                            SubMainFrameB6.Background = subSb;
                        };
                        this.Dispatcher.Invoke(myAction);
                    }
                    // The mask is hidden only if the flag says it is shown, which keeps
                    // isMaskWindowShow in step with the mask window.
                    if (isMaskWindowShow == true)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    break;
                // Up ends a drag over this tile: dragging is switched off, the mask is removed,
                // and the window is stretched over the target screen.
                case Behavior.Up:
                    SetMouseDragingFlagEnable(false);
                    if (isMaskWindowShow == true)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    // targetIndex must be assigned before SetControlFramePosition, because that
                    // method reads the field rather than taking the screen as a parameter.
                    targetIndex = tmpIndex;
                    // Layout code 0 sizes the window to the whole working area of the target
                    // screen, plus 8 pixels in width and 12 in height.
                    SetControlFramePosition(0);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Handles the sub tile of the pair with base index 5. Unlike the main tile, it never shows
        /// the mask and does nothing on Up.
        /// </summary>
        private void CallBackSubMainFrameB6(Behavior behavior)
        {
            uint tmpIndex = 5;
            tmpIndex = ResetTargetIndexByGlassIndex(tmpIndex);
            switch (behavior)
            {
                case Behavior.Enter:
                    {
                        // targetIndex is set on Enter rather than on Up, so any later
                        // SetControlFramePosition call lands on this tile's screen.
                        targetIndex = tmpIndex;
                        // A mask left over from a main tile is hidden, because the sub tile marks
                        // its target with FramePageBorder instead.
                        if (isMaskWindowShow == true)
                        {
                            maskWindow.SetWindowHide();
                            isMaskWindowShow = false;
                        }
                        //做个目标标记
                        Action myAction = () =>
                        {
                            ResetMainFrameBackground();

                            // Only the sub tile is highlighted here; the main tile of the pair
                            // stays as ResetMainFrameBackground left it.
                            SubMainFrameB6.Opacity = 0.9;
                            SolidColorBrush subSb = new SolidColorBrush();
                            subSb.Color = (Color)ColorConverter.ConvertFromString("#696969");
                            SubMainFrameB6.Background = subSb;
                            // The border is moved next to this tile. The left margins for the
                            // three sub tiles are 132, 266 and 400, steps of 134, while the top
                            // margin stays 325.
                            FramePageBorder.Margin = new Thickness(132, 325, 0, 0);
                            // Making the border visible lifts the five-monitor gate in
                            // ControlFrame_Enter, so control-frame buttons respond after this
                            // Enter.
                            FramePageBorder.Visibility = Visibility.Visible;
                        };
                        // The margin and visibility changes are complete when Invoke returns, so a
                        // button's Enter that follows sees the border already visible.
                        this.Dispatcher.Invoke(myAction);
                    }
                    break;
                // Leave restores only the sub tile and leaves FramePageBorder where Enter put it,
                // so the gate in ControlFrame_Enter stays open after the pointer moves on.
                case Behavior.Leave:
                    {
                        Action myAction = () =>
                        {
                            SubMainFrameB6.Opacity = 1;
                            SolidColorBrush subSb = new SolidColorBrush();
                            subSb.Color = (Color)ColorConverter.ConvertFromString("#1e1e1e");
                            SubMainFrameB6.Background = subSb;
                        };
                        this.Dispatcher.Invoke(myAction);
                    }
                    break;
                // Up on a sub tile is ignored; targetIndex was already stored on Enter.
                case Behavior.Up:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Same handling as the index-5 main tile, with base index 6 driving MainFrameB7 and
        /// SubMainFrameB7.
        /// </summary>
        void CallBackMainFrameB7(Behavior behavior)
        {
            uint tmpIndex = 6;
            tmpIndex = ResetTargetIndexByGlassIndex(tmpIndex);
            switch (behavior)
            {
                case Behavior.Enter:
                    {
                        Action myAction = () =>
                        {
                            ResetMainFrameBackground();
                            MainFrameB7.Opacity = 0.9;
                            SolidColorBrush sb = new SolidColorBrush();
                            sb.Color = (Color)ColorConverter.ConvertFromString("#696969");
                            MainFrameB7.Background = sb;
                            SubMainFrameB7.Opacity = 0.9;
                            SolidColorBrush subSb = new SolidColorBrush();
                            subSb.Color = (Color)ColorConverter.ConvertFromString("#696969");
                            SubMainFrameB7.Background = subSb;
                            // As with every main tile, its Enter hides the page border, so with
                            // five or more monitors the control buttons stay inert until a sub
                            // tile is entered.
                            FramePageBorder.Visibility = Visibility.Hidden;
                        };
                        this.Dispatcher.Invoke(myAction);
                    }

                    {
                        // When the pointer moves from another tile's mask to this one, the old
                        // mask is hidden so SetWindowSize runs with the result for index 6.
                        if (targetIndex != tmpIndex)
                        {
                            maskWindow.SetWindowHide();
                            isMaskWindowShow = false;
                        }
                        if (isMaskWindowShow == false)
                        {
                            targetIndex = tmpIndex;
                            frameIndex = 0;
                            // SetWindowSize receives the remapped target and a frameIndex of 0.
                            maskWindow.SetWindowSize(targetIndex, frameIndex);
                            isMaskWindowShow = true;
                        }
                        break;
                    }
                case Behavior.Leave:
                    {
                        Action myAction = () =>
                        {
                            MainFrameB7.Opacity = 1;
                            SolidColorBrush sb = new SolidColorBrush();
                            sb.Color = (Color)ColorConverter.ConvertFromString("#1e1e1e");
                            MainFrameB7.Background = sb;
                            SubMainFrameB7.Opacity = 1;
                            SolidColorBrush subSb = new SolidColorBrush();
                            subSb.Color = (Color)ColorConverter.ConvertFromString("#1e1e1e");
                            SubMainFrameB7.Background = subSb;
                        };
                        this.Dispatcher.Invoke(myAction);
                    }
                    // Leave touches maskWindow only when the flag is set, so a second Leave
                    // without an Enter in between calls nothing on it.
                    if (isMaskWindowShow == true)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    break;
                case Behavior.Up:
                    // Dragging is disabled before the mask is hidden and the window is placed, in
                    // the same order as for the other main tiles.
                    SetMouseDragingFlagEnable(false);
                    if (isMaskWindowShow == true)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    // The value remapped from 6 becomes the screen that SetControlFramePosition(0)
                    // reads.
                    targetIndex = tmpIndex;
                    SetControlFramePosition(0);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Sub tile for base index 6. Its Enter stores the target and places FramePageBorder at the
        /// middle of the three border positions.
        /// </summary>
        private void CallBackSubMainFrameB7(Behavior behavior)
        {
            uint tmpIndex = 6;
            tmpIndex = ResetTargetIndexByGlassIndex(tmpIndex);
            switch (behavior)
            {
                case Behavior.Enter:
                    {
                        // Storing targetIndex first means the field is already updated even if the
                        // later UI delegate throws.
                        targetIndex = tmpIndex;
                        if (isMaskWindowShow == true)
                        {
                            maskWindow.SetWindowHide();
                            isMaskWindowShow = false;
                        }
                        //做个目标标记
                        Action myAction = () =>
                        {
                            ResetMainFrameBackground();

                            SubMainFrameB7.Opacity = 0.9;
                            SolidColorBrush subSb = new SolidColorBrush();
                            subSb.Color = (Color)ColorConverter.ConvertFromString("#696969");
                            SubMainFrameB7.Background = subSb;
                            // Left margin 266 is 132 plus 134, the tile spacing used by all three
                            // sub tiles.
                            FramePageBorder.Margin = new Thickness(266, 325, 0, 0);
                            FramePageBorder.Visibility = Visibility.Visible;
                        };
                        this.Dispatcher.Invoke(myAction);
                    }
                    break;
                case Behavior.Leave:
                    {
                        Action myAction = () =>
                        {
                            SubMainFrameB7.Opacity = 1;
                            SolidColorBrush subSb = new SolidColorBrush();
                            subSb.Color = (Color)ColorConverter.ConvertFromString("#1e1e1e");
                            SubMainFrameB7.Background = subSb;
                        };
                        // Only SubMainFrameB7 returns to #1e1e1e at full opacity; the border
                        // position is kept.
                        this.Dispatcher.Invoke(myAction);
                    }
                    break;
                case Behavior.Up:
                    // Up on this sub tile is ignored like the others.
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Main tile for base index 7, the last of the three pairs. Its Enter, Leave and Up work
        /// like those for 5 and 6.
        /// </summary>
        void CallBackMainFrameB8(Behavior behavior)
        {
            uint tmpIndex = 7;
            tmpIndex = ResetTargetIndexByGlassIndex(tmpIndex);
            switch (behavior)
            {
                case Behavior.Enter:
                    {
                        Action myAction = () =>
                        {
                            ResetMainFrameBackground();
                            MainFrameB8.Opacity = 0.9;
                            SolidColorBrush sb = new SolidColorBrush();
                            sb.Color = (Color)ColorConverter.ConvertFromString("#696969");
                            MainFrameB8.Background = sb;
                            SubMainFrameB8.Opacity = 0.9;
                            SolidColorBrush subSb = new SolidColorBrush();
                            subSb.Color = (Color)ColorConverter.ConvertFromString("#696969");
                            SubMainFrameB8.Background = subSb;
                            FramePageBorder.Visibility = Visibility.Hidden;
                        };
                        this.Dispatcher.Invoke(myAction);
                    }

                    {
                        // Switching from the index-6 mask, for example, hides it here so the
                        // following block shows a fresh one for the index-7 result.
                        if (targetIndex != tmpIndex)
                        {
                            maskWindow.SetWindowHide();
                            isMaskWindowShow = false;
                        }
                        if (isMaskWindowShow == false)
                        {
                            targetIndex = tmpIndex;
                            frameIndex = 0;
                            // The mask is sized from the remapped target with frameIndex reset to
                            // 0.
                            maskWindow.SetWindowSize(targetIndex, frameIndex);
                            isMaskWindowShow = true;
                        }

                        break;
                    }
                case Behavior.Leave:
                    {
                        Action myAction = () =>
                        {
                            MainFrameB8.Opacity = 1;
                            SolidColorBrush sb = new SolidColorBrush();
                            sb.Color = (Color)ColorConverter.ConvertFromString("#1e1e1e");
                            MainFrameB8.Background = sb;
                            SubMainFrameB8.Opacity = 1;
                            SolidColorBrush subSb = new SolidColorBrush();
                            subSb.Color = (Color)ColorConverter.ConvertFromString("#1e1e1e");
                            SubMainFrameB8.Background = subSb;
                        };
                        this.Dispatcher.Invoke(myAction);
                    }

                    // The mask is hidden after the colors are restored, matching the order used by
                    // the other main tiles.
                    if (isMaskWindowShow == true)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    break;
                case Behavior.Up:
                    // Switching dragging off comes first in Up, before any window changes.
                    SetMouseDragingFlagEnable(false);
                    if (isMaskWindowShow == true)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    // The remapped value for 7 is stored so that SetControlFramePosition places
                    // the window on that screen.
                    targetIndex = tmpIndex;
                    SetControlFramePosition(0);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Sub tile for base index 7; it stores the target and shows the border at the rightmost
        /// position.
        /// </summary>
        private void CallBackSubMainFrameB8(Behavior behavior)
        {
            uint tmpIndex = 7;
            tmpIndex = ResetTargetIndexByGlassIndex(tmpIndex);
            switch (behavior)
            {
                case Behavior.Enter:
                    {
                        targetIndex = tmpIndex;
                        if (isMaskWindowShow == true)
                        {
                            maskWindow.SetWindowHide();
                            isMaskWindowShow = false;
                        }
                        //做个目标标记
                        Action myAction = () =>
                        {
                            ResetMainFrameBackground();

                            SubMainFrameB8.Opacity = 0.9;
                            SolidColorBrush subSb = new SolidColorBrush();
                            subSb.Color = (Color)ColorConverter.ConvertFromString("#696969");
                            SubMainFrameB8.Background = subSb;
                            // Margin 400 equals 266 plus 134, the third and rightmost border
                            // position.
                            FramePageBorder.Margin = new Thickness(400, 325, 0, 0);
                            FramePageBorder.Visibility = Visibility.Visible;
                        };
                        // As with the other sub tiles, the highlight and border move happen
                        // synchronously on the dispatcher thread.
                        this.Dispatcher.Invoke(myAction);
                    }
                    break;
                case Behavior.Leave:
                    {
                        Action myAction = () =>
                        {
                            SubMainFrameB8.Opacity = 1;
                            SolidColorBrush subSb = new SolidColorBrush();
                            subSb.Color = (Color)ColorConverter.ConvertFromString("#1e1e1e");
                            SubMainFrameB8.Background = subSb;
                        };
                        // Restores SubMainFrameB8 only; nothing here changes targetIndex.
                        this.Dispatcher.Invoke(myAction);
                    }
                    break;
                case Behavior.Up:
                    break;
                default:
                    break;
            }
        }

        //调整Control Frame的坐标位置,indexNumber 和具体的搬运index相关
        void SetControlFramePosition(uint indexNumber)
        {
            // Every step, including indexing Screen.AllScreens, is inside the try. If targetIndex
            // is not below the number of screens the indexer throws, the catch only writes a trace
            // line, and the window is left where it was.
            try
            {
                //获取工作区域
                int monitorX = Screen.AllScreens[(int)targetIndex].WorkingArea.Left;
                // WorkingArea excludes taskbars and docked bars, and its Left and Top are
                // virtual-screen coordinates; every rectangle below is built from these four
                // values.
                int monitorY = Screen.AllScreens[(int)targetIndex].WorkingArea.Top;
                int targetMonitorWidth = Screen.AllScreens[(int)targetIndex].WorkingArea.Width;
                int targetMonitorHeight = Screen.AllScreens[(int)targetIndex].WorkingArea.Height;

                int finalX = 0;
                int finalY = 0;
                int finalWidth = 0;
                int finalHeight = 0;

                bool isUltraWideScreen = false;
                bool isVeryWideScreen = false;

                // The aspect ratio picks the split used by some layouts. It is about 1.78 for
                // 1920x1080, so neither flag is set; about 2.37 for 2560x1080 (very wide); and
                // about 3.56 for 5120x1440 (ultra wide).
                double tmp = (double)targetMonitorWidth / (double)targetMonitorHeight;
                if (tmp >= 3.4)
                {
                    // The ultra-wide flag changes only layouts 111 to 113. Because of the else-if,
                    // an ultra-wide screen is never also flagged very wide, so layouts 31 to 42
                    // use thirds on it.
                    isUltraWideScreen = true;
                }
                else if (tmp >= 2.2 && tmp < 3.4)
                {
                    // The very-wide flag affects only layouts 31, 32, 41 and 42, which then split
                    // at 16/21 and 5/21 instead of 2/3 and 1/3.
                    isVeryWideScreen = true;
                }
                // Codes share a prefix per layout, and the last digit picks the pane. Each pane is
                // enlarged by 8 to 12 pixels and shifted back 6 to 17 pixels so that neighbors
                // overlap. Integer division truncates, and multiplying before dividing keeps more
                // of the fraction.
                switch (indexNumber)
                {
                    // With a 1920x1080 area at (0,0), this gives a 1928 by 1092 window at (0,0).
                    case 0:
                        finalWidth = (targetMonitorWidth + 8);
                        finalHeight = (targetMonitorHeight + 12);
                        finalX = monitorX;
                        finalY = monitorY;
                        break;
                    //case x1y2
                    case 11:
                        // Two stacked halves: on a height of 1080, pane 11 is 546 high at the top.
                        finalWidth = (targetMonitorWidth + 8);
                        finalHeight = (targetMonitorHeight / 2 + 6);
                        finalX = monitorX;
                        finalY = monitorY;
                        break;
                    case 12:
                        finalWidth = (targetMonitorWidth + 8);
                        finalHeight = (targetMonitorHeight / 2 + 6);
                        finalX = monitorX;
                        // Pane 12 starts 6 pixels above pane 11's bottom edge, at top+540, exactly
                        // at the half.
                        finalY = monitorY + finalHeight - 6;
                        break;
                    //case x2y2
                    case 21:
                        // Two side-by-side halves: on a width of 1920 each is 972 wide.
                        finalWidth = (targetMonitorWidth / 2 + 12);
                        finalHeight = (targetMonitorHeight + 12);
                        finalX = monitorX;
                        finalY = monitorY;
                        break;
                    case 22:
                        finalWidth = (targetMonitorWidth / 2 + 12);
                        finalHeight = (targetMonitorHeight + 12);
                        // Pane 22 starts 14 pixels inside pane 21, at left+958 on a width of 1920.
                        finalX = monitorX + finalWidth - 14;
                        finalY = monitorY;
                        break;
                    //case x3y2
                    case 31:
                        // On 2560x1080 the wide pane is 2560*16/21 = 1950 (truncated) plus 12, so
                        // 1962; on a width of 1920 the else branch gives 1280+12 = 1292.
                        if (isVeryWideScreen == true)
                        {
                            finalWidth = (targetMonitorWidth * 16 / 21 + 12);
                            finalHeight = (targetMonitorHeight + 12);
                            finalX = monitorX;
                            finalY = monitorY;
                        }
                        else
                        {
                            finalWidth = (targetMonitorWidth * 2 / 3 + 12);
                            finalHeight = (targetMonitorHeight + 12);
                            finalX = monitorX;
                            finalY = monitorY;
                        }
                        break;
                    case 32:
                        if (isVeryWideScreen == true)
                        {
                            finalWidth = (targetMonitorWidth * 5 / 21 + 12);
                            finalHeight = (targetMonitorHeight + 12);
                            // The x offset repeats pane 31's width expression, so the narrow pane
                            // begins 15 pixels inside it: at left+1947 with width 621 on 2560, and
                            // at left+1277 with width 652 on 1920.
                            finalX = monitorX + (targetMonitorWidth * 16 / 21 + 12) - 15;
                            finalY = monitorY;
                        }
                        else
                        {
                            finalWidth = (targetMonitorWidth / 3 + 12);
                            finalHeight = (targetMonitorHeight + 12);
                            finalX = monitorX + (targetMonitorWidth * 2 / 3 + 12) - 15;
                            finalY = monitorY;
                        }
                        break;
                    //case x4y2
                    case 41:
                        // Layout 41/42 mirrors 31/32 with the narrow pane first; on a width of
                        // 1920, pane 41 is 652 wide at the left.
                        if (isVeryWideScreen == true)
                        {
                            finalWidth = (targetMonitorWidth * 5 / 21 + 12);
                            finalHeight = (targetMonitorHeight + 12);
                            finalX = monitorX;
                            finalY = monitorY;
                        }
                        else
                        {
                            finalWidth = (targetMonitorWidth / 3 + 12);
                            finalHeight = (targetMonitorHeight + 12);
                            finalX = monitorX;
                            finalY = monitorY;
                        }
                        break;
                    case 42:
                        if (isVeryWideScreen == true)
                        {
                            finalWidth = (targetMonitorWidth * 16 / 21 + 12);
                            finalHeight = (targetMonitorHeight + 12);
                            // Pane 42 starts 15 pixels inside pane 41: at left+606 with width 1962
                            // on 2560x1080, and at left+637 with width 1292 on 1920.
                            finalX = monitorX + (targetMonitorWidth * 5 / 21 + 12) - 15;
                            finalY = monitorY;
                        }
                        else
                        {
                            finalWidth = (targetMonitorWidth * 2 / 3 + 12);
                            finalHeight = (targetMonitorHeight + 12);
                            finalX = monitorX + (targetMonitorWidth / 3 + 12) - 15;
                            finalY = monitorY;
                        }
                        break;
                    //case x1y3
                    case 51:
                        // Top two thirds over a bottom third: on a height of 1080, pane 51 is 728
                        // high.
                        finalWidth = (targetMonitorWidth + 8);
                        finalHeight = (targetMonitorHeight * 2 / 3 + 8);
                        finalX = monitorX;
                        finalY = monitorY;
                        break;
                    case 52:
                        finalWidth = (targetMonitorWidth + 8);
                        finalHeight = (targetMonitorHeight / 3 + 8);
                        finalX = monitorX;
                        // Pane 52 is 368 high and begins at top+720, exactly at two thirds,
                        // because the +8 and -8 cancel.
                        finalY = monitorY + (targetMonitorHeight * 2 / 3 + 8) - 8;
                        break;
                    //case x1y4
                    case 61:
                        // Layout 61/62 mirrors 51/52 with the third on top, 368 high on a height
                        // of 1080.
                        finalWidth = (targetMonitorWidth + 8);
                        finalHeight = (targetMonitorHeight / 3 + 8);
                        finalX = monitorX;
                        finalY = monitorY;
                        break;
                    case 62:
                        finalWidth = (targetMonitorWidth + 8);
                        finalHeight = (targetMonitorHeight * 2 / 3 + 8);
                        finalX = monitorX;
                        // Pane 62 begins at top+360 with height 728.
                        finalY = monitorY + (targetMonitorHeight / 3 + 8) - 8;
                        break;
                    //case x2y2y2
                    case 71:
                        // A left column split into two quarters with a full-height right half; on
                        // 1920x1080, panes 71 and 72 are 970 by 548.
                        finalWidth = (targetMonitorWidth / 2 + 10);
                        finalHeight = (targetMonitorHeight / 2 + 8);
                        finalX = monitorX;
                        finalY = monitorY;
                        break;
                    case 72:
                        finalWidth = (targetMonitorWidth / 2 + 10);
                        finalHeight = (targetMonitorHeight / 2 + 8);
                        finalX = monitorX;
                        // The y offset adds 10 and removes 8, so pane 72 starts at top+542 on a
                        // height of 1080.
                        finalY = monitorY + (targetMonitorHeight / 2 + 10) - 8;
                        break;
                    case 73:
                        finalWidth = (targetMonitorWidth / 2 + 10);
                        finalHeight = (targetMonitorHeight + 12);
                        // Pane 73 spans the full height at left+956, 14 pixels inside the 970-wide
                        // left column.
                        finalX = monitorX + (targetMonitorWidth / 2 + 10) - 14;
                        finalY = monitorY;
                        break;
                    //case x2y2y2Inv
                    case 81:
                        // Mirror of 71 to 73: a full-height left half with two quarters on the
                        // right.
                        finalWidth = (targetMonitorWidth / 2 + 10);
                        finalHeight = (targetMonitorHeight + 12);
                        finalX = monitorX;
                        finalY = monitorY;
                        break;
                    case 82:
                        finalWidth = (targetMonitorWidth / 2 + 10);
                        finalHeight = (targetMonitorHeight / 2 + 8);
                        // The right quarters start 16 pixels inside the left half, at left+954 on
                        // a width of 1920.
                        finalX = monitorX + (targetMonitorWidth / 2 + 10) - 16;
                        finalY = monitorY;
                        break;
                    case 83:
                        finalWidth = (targetMonitorWidth / 2 + 10);
                        finalHeight = (targetMonitorHeight / 2 + 8);
                        finalX = monitorX + (targetMonitorWidth / 2 + 10) - 16;
                        // Pane 83 starts at top+542 on a height of 1080, 6 pixels inside pane 82's
                        // height of 548.
                        finalY = monitorY + (targetMonitorHeight / 2 + 8) - 6;
                        break;
                    //case x1y2y2
                    case 91:
                        // A full-width top half over two bottom quarters; on 1920x1080, pane 91 is
                        // 1928 by 548.
                        finalWidth = (targetMonitorWidth + 8);
                        finalHeight = (targetMonitorHeight / 2 + 8);
                        finalX = monitorX;
                        finalY = monitorY;
                        break;
                    case 92:
                        finalWidth = (targetMonitorWidth / 2 + 12);
                        finalHeight = (targetMonitorHeight / 2 + 8);
                        finalX = monitorX;
                        // The bottom panes start at top+540, 8 pixels inside pane 91.
                        finalY = monitorY + (targetMonitorHeight / 2 + 8) - 8;
                        break;
                    case 93:
                        finalWidth = (targetMonitorWidth / 2 + 12);
                        finalHeight = (targetMonitorHeight / 2 + 8);
                        // Pane 93 is 972 wide and starts at left+956, 16 pixels inside pane 92.
                        finalX = monitorX + (targetMonitorWidth / 2 + 12) - 16;
                        finalY = monitorY + (targetMonitorHeight / 2 + 8) - 8;
                        break;
                    //case x2y2y1
                    case 101:
                        // Two top quarters over a full-width bottom half, the vertical mirror of
                        // 91 to 93.
                        finalWidth = (targetMonitorWidth / 2 + 12);
                        finalHeight = (targetMonitorHeight / 2 + 8);
                        finalX = monitorX;
                        finalY = monitorY;
                        break;
                    case 102:
                        finalWidth = (targetMonitorWidth / 2 + 12);
                        finalHeight = (targetMonitorHeight / 2 + 8);
                        // Pane 102 starts at left+956 on a width of 1920.
                        finalX = monitorX + (targetMonitorWidth / 2 + 12) - 16;
                        finalY = monitorY;
                        break;
                    case 103:
                        finalWidth = (targetMonitorWidth + 8);
                        finalHeight = (targetMonitorHeight / 2 + 8);
                        finalX = monitorX;
                        // Pane 103 spans the full width from top+540.
                        finalY = monitorY + (targetMonitorHeight / 2 + 8) - 8;
                        break;
                    //case x3y3y3
                    case 111:
                        // Three columns: a quarter, a half and a quarter on ultra-wide screens,
                        // otherwise equal thirds.
                        if (isUltraWideScreen == true)
                        {
                            finalWidth = (targetMonitorWidth / 4 + 12);
                            finalHeight = (targetMonitorHeight + 12);
                            finalX = monitorX;
                            finalY = monitorY;
                        }
                        else
                        {
                            finalWidth = (targetMonitorWidth / 3 + 12);
                            finalHeight = (targetMonitorHeight + 12);
                            finalX = monitorX;
                            finalY = monitorY;
                        }
                        break;
                    case 112:
                        if (isUltraWideScreen == true)
                        {
                            // On 5120x1440 the middle column is 2572 wide and starts at left+1277,
                            // which is the 1292-wide first column minus 15.
                            finalWidth = (targetMonitorWidth * 2 / 4 + 12);
                            finalHeight = (targetMonitorHeight + 12);
                            finalX = monitorX + (targetMonitorWidth / 4 + 12) - 15;
                            finalY = monitorY;
                        }
                        else
                        {
                            finalWidth = (targetMonitorWidth / 3 + 12);
                            finalHeight = (targetMonitorHeight + 12);
                            finalX = monitorX + (targetMonitorWidth / 3 + 12) - 15;
                            finalY = monitorY;
                        }
                        break;
                    case 113:
                        if (isUltraWideScreen == true)
                        {
                            finalWidth = (targetMonitorWidth / 4 + 12);
                            finalHeight = (targetMonitorHeight + 12);
                            // The last ultra-wide column starts at left+3837 on a width of 5120
                            // and is 1292 wide.
                            finalX = monitorX + (targetMonitorWidth * 3 / 4 + 12) - 15;
                            finalY = monitorY;
                        }
                        else
                        {
                            finalWidth = (targetMonitorWidth / 3 + 12);
                            finalHeight = (targetMonitorHeight + 12);
                            // This non-ultra-wide last column subtracts 17 rather than 15; on a
                            // width of 1920 it starts at left+1275 with width 652.
                            finalX = monitorX + (targetMonitorWidth * 2 / 3 + 12) - 17;
                            finalY = monitorY;
                        }
                        break;

                    //case x1y3y2
                    case 121:
                        // Three stacked rows of a third each; on a height of 1080, every row is
                        // 368 high.
                        finalWidth = (targetMonitorWidth + 8);
                        finalHeight = (targetMonitorHeight / 3 + 8);
                        finalX = monitorX;
                        finalY = monitorY;
                        break;
                    case 122:
                        finalWidth = (targetMonitorWidth + 8);
                        finalHeight = (targetMonitorHeight / 3 + 8);
                        finalX = monitorX;
                        // Row two starts at top+362, 6 pixels inside row one.
                        finalY = monitorY + (targetMonitorHeight / 3 + 8) - 6;
                        break;
                    case 123:
                        finalWidth = (targetMonitorWidth + 8);
                        finalHeight = (targetMonitorHeight / 3 + 8);
                        finalX = monitorX;
                        // Row three starts at top+722, 6 pixels inside the two-thirds line plus 8.
                        finalY = monitorY + (targetMonitorHeight * 2 / 3 + 8) - 6;
                        break;
                    //case x2y2y2y2
                    case 131:
                        // Four quarters; on 1920x1080 each is 972 by 548.
                        finalWidth = (targetMonitorWidth / 2 + 12);
                        finalHeight = (targetMonitorHeight / 2 + 8);
                        finalX = monitorX;
                        finalY = monitorY;
                        break;
                    case 132:
                        finalWidth = (targetMonitorWidth / 2 + 12);
                        finalHeight = (targetMonitorHeight / 2 + 8);
                        finalX = monitorX;
                        // The lower-left quarter starts at top+540.
                        finalY = monitorY + (targetMonitorHeight / 2 + 8) - 8;
                        break;
                    case 133:
                        finalWidth = (targetMonitorWidth / 2 + 12);
                        finalHeight = (targetMonitorHeight / 2 + 8);
                        // The upper-right quarter starts at left+958.
                        finalX = monitorX + (targetMonitorWidth / 2 + 12) - 14;
                        finalY = monitorY;
                        break;
                    case 134:
                        finalWidth = (targetMonitorWidth / 2 + 12);
                        finalHeight = (targetMonitorHeight / 2 + 8);
                        finalX = monitorX + (targetMonitorWidth / 2 + 12) - 14;
                        // The lower-right quarter combines both offsets, at (left+958, top+540).
                        finalY = monitorY + (targetMonitorHeight / 2 + 8) - 8;
                        break;
                    // Any other code leaves all four values at zero, and those zeros are passed on
                    // to SetWindowPositionAndSize.
                    default:
                        break;
                }

                // The computed rectangle is applied to the window behind windowHandle in the same
                // pixel units as WorkingArea.
                SetWindowPositionAndSize(windowHandle, finalX, finalY, finalWidth, finalHeight);

                // CheckErrorAndRecover is called after every placement that did not throw.
                multiScreen.CheckErrorAndRecover();
            }
            catch
            {
                // The bare catch takes any exception from the screen lookup, the placement or the
                // recovery call. Only this trace line records it, and nothing is rethrown.
                Trace.WriteLine("[DisplayWidgetCenter::SetControlFramePosition] Error ");
            }
        }

        /// <summary>
        /// Routes a mouse-enter on a control-frame button to the CallBackFrame handler matching the
        /// button's Name, with Behavior.Enter.
        /// </summary>
        private void ControlFrame_Enter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // The as cast yields null for senders that are not buttons, and such events are
            // ignored.
            System.Windows.Controls.Button button = sender as System.Windows.Controls.Button;
            if (button != null)
            {
                // With five or more monitors, buttons respond only while FramePageBorder is not
                // Hidden. In this file a sub tile's Enter shows it and a main tile's Enter hides
                // it, so a sub tile must be entered first.
                if (totalMonitorCount >= 5 && FramePageBorder.Visibility == Visibility.Hidden)
                {
                    return;
                }
                // Dispatch is by the Name string, so a button whose name is not listed here gets
                // no handler.
                switch (button.Name)
                {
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
                    // Names not listed fall here and are ignored.
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Same name-to-handler routing as ControlFrame_Enter, but with Behavior.Leave.
        /// </summary>
        private void ControlFrame_Leave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            System.Windows.Controls.Button button = sender as System.Windows.Controls.Button;
            if (button != null)
            {
                // There is no monitor-count gate here, so Leave is forwarded even when the
                // matching Enter was skipped.
                switch (button.Name)
                {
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
                    default:
                        break;
                }
            }
        }
    }
}
