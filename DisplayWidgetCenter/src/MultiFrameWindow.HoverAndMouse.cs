/*
 * Tracks which layout frame or control frame the cursor is over during a drag, and turns position
 * changes into enter, leave and release callbacks. A polling caller fills _cachedCursorInWindow;
 * then CheckAllMainFrameHoverStatus picks frames by monitor count, or
 * CheckAllControlFramesHoverStatus picks a layout by index. Both paths end in IsMouseHoverButton,
 * a rectangle test in window coordinates. Bool fields passed by ref remember whether a frame has
 * already had its enter callback, so a visit fires Enter once, Leave when the cursor goes, and Up
 * once the mouse hook reports no drag. Under five monitors the MainFrame1–4 set is used; from five
 * on, the B1–B8 set, which also moves the control page border.
 */
#nullable enable

using HidLibrary;
using DisplayIpc;
using MdXaml;
using System;
using System.Linq;
using System.Management;
using System.ServiceModel;
using System.Text.Json;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;
using static DisplayWidgetCenter.MultiFrameWindow;
using static DisplayWidgetCenter.UserVariables;
using static DisplayWidgetCenter.WindowController;
using static DisplayWidgetCenter.WindowStructures;
using System.Windows.Media.Animation;
using System.Windows.Media;
using System.Xml.Serialization;
using System.Net.Http;
using System.Text.Json.Serialization;
using Microsoft.Web.WebView2.Core;
using System.Drawing;
using System.Drawing.Imaging;
using Serilog;
using System.Windows.Forms;
using Bitmap = System.Drawing.Bitmap;
using Screen = System.Windows.Forms.Screen;
using Timer = System.Windows.Forms.Timer;
using Brushes = System.Windows.Media.Brushes;
using MessageBox = System.Windows.MessageBox;
using Button = System.Windows.Controls.Button;
using Point = System.Windows.Point;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using Newtonsoft.Json;
using System.Text.Encodings.Web;

namespace DisplayWidgetCenter
{
    public partial class MultiFrameWindow : Window

    {
        /// <summary>
        /// 重置主框架背景
        /// </summary>
        private void ResetMainFrameBackground()
        {
            // The monitor count picks which frame set is on screen. Under five monitors only the
            // MainFrame/SubMainFrame 1–4 pairs are reset; from five on, only the B1–B8 pairs. The
            // set that is not in use keeps whatever opacity and brush it had.
            if (totalMonitorCount < 5)
            {
                // Each frame gets full opacity together with the shared dark brush, so any hover
                // highlight a callback applied earlier is cleared for both the main frame and its
                // sub frame.
                this.MainFrame.Opacity = 1;
                this.MainFrame.Background = BrushDark;
                this.SubMainFrame.Opacity = 1;
                this.SubMainFrame.Background = BrushDark;
                this.MainFrame2.Opacity = 1;
                this.MainFrame2.Background = BrushDark;
                this.SubMainFrame2.Opacity = 1;
                this.SubMainFrame2.Background = BrushDark;
                this.MainFrame3.Opacity = 1;
                this.MainFrame3.Background = BrushDark;
                this.SubMainFrame3.Opacity = 1;
                this.SubMainFrame3.Background = BrushDark;
                this.MainFrame4.Opacity = 1;
                this.MainFrame4.Background = BrushDark;
                this.SubMainFrame4.Opacity = 1;
                this.SubMainFrame4.Background = BrushDark;
            }
            else
            {
                // This is the five-plus monitor layout: eight main/sub pairs, matching the eight
                // flag pairs that IsHoverDisplayFrame1to8 passes down.
                this.MainFrameB1.Opacity = 1;
                this.MainFrameB1.Background = BrushDark;
                this.SubMainFrameB1.Opacity = 1;
                this.SubMainFrameB1.Background = BrushDark;
                this.MainFrameB2.Opacity = 1;
                this.MainFrameB2.Background = BrushDark;
                this.SubMainFrameB2.Opacity = 1;
                this.SubMainFrameB2.Background = BrushDark;
                this.MainFrameB3.Opacity = 1;
                this.MainFrameB3.Background = BrushDark;
                this.SubMainFrameB3.Opacity = 1;
                this.SubMainFrameB3.Background = BrushDark;
                this.MainFrameB4.Opacity = 1;
                this.MainFrameB4.Background = BrushDark;
                this.SubMainFrameB4.Opacity = 1;
                this.SubMainFrameB4.Background = BrushDark;
                this.MainFrameB5.Opacity = 1;
                this.MainFrameB5.Background = BrushDark;
                this.SubMainFrameB5.Opacity = 1;
                this.SubMainFrameB5.Background = BrushDark;
                this.MainFrameB6.Opacity = 1;
                this.MainFrameB6.Background = BrushDark;
                this.SubMainFrameB6.Opacity = 1;
                this.SubMainFrameB6.Background = BrushDark;
                this.MainFrameB7.Opacity = 1;
                this.MainFrameB7.Background = BrushDark;
                this.SubMainFrameB7.Opacity = 1;
                this.SubMainFrameB7.Background = BrushDark;
                this.MainFrameB8.Opacity = 1;
                this.MainFrameB8.Background = BrushDark;
                this.SubMainFrameB8.Opacity = 1;
                this.SubMainFrameB8.Background = BrushDark;
            }
        }

        /// <summary>
        /// 判断鼠标是否悬浮在指定按钮上
        /// </summary>
        /// <param name="button">目标按钮</param>
        /// <param name="cursorInWindow">鼠标在窗口中的坐标</param>
        /// <returns>是否悬浮</returns>
        private bool IsMouseHoverButton(Button button, Point cursorInWindow)
        {
            // The test works on the button's layout rectangle, not on WPF hit testing. Overlapping
            // siblings or transparent areas therefore do not change the result; only the
            // translated bounds and the cursor point matter.
            try
            {
                // 按钮有效性校验（为null或不可见直接返回）
                if (button == null || !button.IsVisible) return false;

                // 将按钮的左上角坐标转换为窗口坐标系下的坐标
                Point buttonLocationInWindow = button.TranslatePoint(new Point(0, 0), this);

                // 构建按钮在窗口坐标系下的矩形区域
                Rect buttonBounds = new Rect(
                    buttonLocationInWindow.X,
                    buttonLocationInWindow.Y,
                    button.ActualWidth,
                    button.ActualHeight
                );

                // 检查鼠标是否在按钮区域内
                return buttonBounds.Contains(cursorInWindow);
            }
            catch
            {
                // Any failure here, such as TranslatePoint throwing because the button is no
                // longer in the same visual tree as the window, stops the whole hover polling
                // loop, not just this one check. The caller then sees "not hovered".
                StopHoverPolling(); // 停止轮询
                return false; // 异常时默认判定为未悬浮
            }
        }

        /// <summary>
        /// 检查单个主框架的悬停状态
        /// </summary>
        /// <param name="button">主框架按钮</param>
        /// <param name="isEnter">悬停状态标志</param>
        /// <returns>是否悬停</returns>
        private bool CheckMainFrameHover(Button button, ref bool isEnter)
        {
            try
            {
                // The local isMainDragEnter shadows the field of the same name, so writes below
                // touch only this copy. They reach the caller's flag only where they are copied
                // into the ref parameter isEnter.
                bool ishover = false;
                bool isMainFrame = false;
                bool isMainDragEnter = isEnter;
                Button? curb = null;

                // Only the twelve MainFrame names take the branch that can fire a release. Any
                // other name, such as a SubMainFrame, goes through the else branch, which handles
                // enter and leave only.
                if ((button.Name == "MainFrame") || (button.Name == "MainFrame2") || (button.Name == "MainFrame3") || (button.Name == "MainFrame4")
                    || (button.Name == "MainFrameB1") || (button.Name == "MainFrameB2") || (button.Name == "MainFrameB3") || (button.Name == "MainFrameB4")
                    || (button.Name == "MainFrameB5") || (button.Name == "MainFrameB6") || (button.Name == "MainFrameB7") || (button.Name == "MainFrameB8"))
                {
                    isMainFrame = true;
                }

                // button.Name was already read above, so by this point curb is just button under
                // another name.
                if (button != null)
                {
                    curb = button;
                }

                // Main-frame path. While the cursor stays over the frame, each tick can fire Enter
                // and then Up. For example, with the flag false and no drag in progress, a single
                // call fires Mouse_Enter and then Mouse_Up, and leaves the flag false again.
                if (isMainFrame)
                {
                    // 检查主框架悬停
                    ishover = IsMouseHoverButton(curb, this._cachedCursorInWindow);

                    // The hover result comes from the one cursor point cached for this polling
                    // tick. Every frame checked in the same tick is compared against the same
                    // position.
                    if (ishover)
                    {
                        // Enter fires only on the false-to-true edge of the flag. This keeps
                        // repeated polls over the same frame from re-raising the enter callback.
                        if (!isMainDragEnter)
                        {
                            Mouse_Enter(curb, null);
                            // SetAllMainSubDragFlag(false) runs before this frame's flag is
                            // written back. Whatever that call clears, the current frame still
                            // ends the step marked as entered.
                            SetAllMainSubDragFlag(false);
                            isMainDragEnter = true;
                            isEnter = isMainDragEnter;
                        }
                        // This runs right after an enter as well, so a cursor that arrives without
                        // a drag gets Enter and Up back to back. During a drag, the flag stays
                        // true until the cursor leaves or the drag ends.
                        if (isMainDragEnter && !this.mouseHook.IsMouseDragging)
                        {
                            Mouse_Up(curb, null);
                            isMainDragEnter = false;
                            isEnter = isMainDragEnter;
                        }

                    }
                    else if (isMainDragEnter)
                    {
                        // Leave fires only if Enter fired earlier (flag true). A frame the cursor
                        // never reached gets no Leave callback.
                        Mouse_Leave(curb, null);
                        isMainDragEnter = false;
                        isEnter = isMainDragEnter;
                    }
                }
                else
                {
                    // 检查主框架悬停
                    ishover = IsMouseHoverButton(curb, this._cachedCursorInWindow);

                    // Sub-frame path. It mirrors the main-frame path but never checks the drag
                    // state, so sub frames get no Up from here; Mouse_Up has no SubMainFrame cases
                    // either.
                    if (ishover)
                    {
                        // On a fresh enter, the method returns true at once. While the cursor
                        // stays inside, later polls see the flag already true, do nothing, and
                        // still report hovered.
                        if (!isMainDragEnter)
                        {
                            Mouse_Enter(curb, null);
                            SetAllMainSubDragFlag(false);
                            isMainDragEnter = true;
                            isEnter = isMainDragEnter;
                            // This early return skips the shared return below, but it yields the
                            // same true value.
                            return ishover;
                        }
                    }
                    else if (isMainDragEnter)
                    {
                        // The flag is cleared here so that the next time the cursor comes back
                        // over this sub frame, it gets a new Enter.
                        Mouse_Leave(curb, null);
                        isMainDragEnter = false;
                        isEnter = isMainDragEnter;
                    }

                }

                // The result reports only whether the cursor is over the frame; it says nothing
                // about which callback fired.
                return ishover;
            }
            catch
            {
                // Any exception counts as "not hovered" and leaves isEnter unchanged, because the
                // ref is written only after a callback returns.
                return false;
            }
        }

        /// <summary>
        /// 检查所有主框架的悬停状态
        /// </summary>
        /// <returns>是否悬停</returns>
        private bool CheckAllMainFrameHoverStatus()
        {
            bool ishover = false;

            // The cast makes the monitor count a switch key. A count of 0 or above 8 matches no
            // case and reports no hover, and no frame flags are touched.
            switch ((int)totalMonitorCount)
            {
                // Counts 1 to 4 use the first frame set, with each step checking one more pair.
                // Counts 5 to 8 use the B set.
                case 1:
                    ishover = IsHoverDisplayFrame1();
                    break;
                case 2:
                    ishover = IsHoverDisplayFrame1to2();
                    break;
                case 3:
                    ishover = IsHoverDisplayFrame1to3();
                    break;
                case 4:
                    ishover = IsHoverDisplayFrame1to4();
                    break;
                // Five monitors jump straight to the B set. IsHoverDisplayFrame1to5 does not call
                // the 1–4 chain, so the first-set frames are not checked at all here.
                case 5:
                    ishover = IsHoverDisplayFrame1to5();
                    break;
                case 6:
                    ishover = IsHoverDisplayFrame1to6();
                    break;
                case 7:
                    ishover = IsHoverDisplayFrame1to7();
                    break;
                case 8:
                    ishover = IsHoverDisplayFrame1to8();
                    break;
            }

            // The result is true if any checked frame or sub frame is under the cursor.
            return ishover;
        }

        /// <summary>
        /// 检查DisplayFrame1悬停状态
        /// </summary>
        /// <returns>是否悬停</returns>
        private bool IsHoverDisplayFrame1()
        {
            // Both calls run before the OR is taken, so the sub frame's enter and leave state is
            // updated even when the main frame is hovered. An inline || would skip it.
            bool _mainframe = CheckMainFrameHover(this.MainFrame, ref isMainDragEnter);
            bool _submainframe = CheckMainFrameHover(this.SubMainFrame, ref isSubDragEnter);

            return (_mainframe || _submainframe);
        }

        /// <summary>
        /// 检查DisplayFrame1-2悬停状态
        /// </summary>
        /// <returns>是否悬停</returns>
        private bool IsHoverDisplayFrame1to2()
        {
            // The chained call checks pair 1 first. For two monitors, pairs 1 and 2 are both
            // updated each tick, in that order.
            bool isHoverDF1 = this.IsHoverDisplayFrame1();
            bool _mainframe2 = CheckMainFrameHover(this.MainFrame2, ref isMainDragEnter2);
            bool _submainframe2 = CheckMainFrameHover(this.SubMainFrame2, ref isSubDragEnter2);

            return (isHoverDF1 || _mainframe2 || _submainframe2);
        }

        /// <summary>
        /// 检查DisplayFrame1-3悬停状态
        /// </summary>
        /// <returns>是否悬停</returns>
        private bool IsHoverDisplayFrame1to3()
        {
            bool isHoverDF1to2 = this.IsHoverDisplayFrame1to2();
            bool _mainframe3 = CheckMainFrameHover(this.MainFrame3, ref isMainDragEnter3);
            bool _submainframe3 = CheckMainFrameHover(this.SubMainFrame3, ref isSubDragEnter3);

            return (isHoverDF1to2 || _mainframe3 || _submainframe3);
        }

        /// <summary>
        /// 检查DisplayFrame1-4悬停状态
        /// </summary>
        /// <returns>是否悬停</returns>
        private bool IsHoverDisplayFrame1to4()
        {
            bool isHoverDF1to3 = this.IsHoverDisplayFrame1to3();
            bool _mainframe4 = CheckMainFrameHover(this.MainFrame4, ref isMainDragEnter4);
            bool _submainframe4 = CheckMainFrameHover(this.SubMainFrame4, ref isSubDragEnter4);

            return (isHoverDF1to3 || _mainframe4 || _submainframe4);
        }

        /// <summary>
        /// 检查DisplayFrame1-5悬停状态
        /// </summary>
        /// <returns>是否悬停</returns>
        private bool IsHoverDisplayFrame1to5()
        {
            // The B frames reuse the same flag fields as the first set (isMainDragEnter through
            // isSubDragEnter4, plus 5). Pair B1 shares state with MainFrame/SubMainFrame, B2 with
            // pair 2, and so on.
            bool _mainframeB1 = CheckMainFrameHover(this.MainFrameB1, ref isMainDragEnter);
            bool _submainframeB1 = CheckMainFrameHover(this.SubMainFrameB1, ref isSubDragEnter);
            bool _mainframeB2 = CheckMainFrameHover(this.MainFrameB2, ref isMainDragEnter2);
            bool _submainframeB2 = CheckMainFrameHover(this.SubMainFrameB2, ref isSubDragEnter2);
            bool _mainframeB3 = CheckMainFrameHover(this.MainFrameB3, ref isMainDragEnter3);
            bool _submainframeB3 = CheckMainFrameHover(this.SubMainFrameB3, ref isSubDragEnter3);
            bool _mainframeB4 = CheckMainFrameHover(this.MainFrameB4, ref isMainDragEnter4);
            bool _submainframeB4 = CheckMainFrameHover(this.SubMainFrameB4, ref isSubDragEnter4);
            bool _mainframeB5 = CheckMainFrameHover(this.MainFrameB5, ref isMainDragEnter5);
            bool _submainframeB5 = CheckMainFrameHover(this.SubMainFrameB5, ref isSubDragEnter5);

            // All ten checks have already run into locals, so each B frame's callbacks fire this
            // tick whatever the other frames' results.
            return (_mainframeB1 || _submainframeB1 ||
                    _mainframeB2 || _submainframeB2 ||
                    _mainframeB3 || _submainframeB3 ||
                    _mainframeB4 || _submainframeB4 ||
                    _mainframeB5 || _submainframeB5);
        }

        /// <summary>
        /// 检查DisplayFrame1-6悬停状态
        /// </summary>
        /// <returns>是否悬停</returns>
        private bool IsHoverDisplayFrame1to6()
        {
            // Six monitors add pair B6 on top of the five-monitor checks, with its own flag
            // fields.
            bool isHoverDF1to5 = this.IsHoverDisplayFrame1to5();
            bool _mainframeB6 = CheckMainFrameHover(this.MainFrameB6, ref isMainDragEnter6);
            bool _submainframeB6 = CheckMainFrameHover(this.SubMainFrameB6, ref isSubDragEnter6);

            return (isHoverDF1to5 || _mainframeB6 || _submainframeB6);
        }

        /// <summary>
        /// 检查DisplayFrame1-7悬停状态
        /// </summary>
        /// <returns>是否悬停</returns>
        private bool IsHoverDisplayFrame1to7()
        {
            bool isHoverDF1to6 = this.IsHoverDisplayFrame1to6();
            bool _mainframeB7 = CheckMainFrameHover(this.MainFrameB7, ref isMainDragEnter7);
            bool _submainframeB7 = CheckMainFrameHover(this.SubMainFrameB7, ref isSubDragEnter7);

            return (isHoverDF1to6 || _mainframeB7 || _submainframeB7);
        }

        /// <summary>
        /// 检查DisplayFrame1-8悬停状态
        /// </summary>
        /// <returns>是否悬停</returns>
        private bool IsHoverDisplayFrame1to8()
        {
            // Eight monitors run the whole chain 1to5, 1to6, 1to7, then B8. That makes eight
            // main/sub pairs in total, each updated once per tick.
            bool isHoverDF1to7 = this.IsHoverDisplayFrame1to7();
            bool _mainframeB8 = CheckMainFrameHover(this.MainFrameB8, ref isMainDragEnter8);
            bool _submainframeB8 = CheckMainFrameHover(this.SubMainFrameB8, ref isSubDragEnter8);

            return (isHoverDF1to7 || _mainframeB8 || _submainframeB8);
        }

        /// <summary>
        /// 检查所有控制框架的悬停状态
        /// </summary>
        /// <param name="index">框架索引</param>
        /// <returns>是否悬停</returns>
        private bool CheckAllControlFramesHoverStatus(uint index)
        {
            bool ishover = false;

            // The index picks one of thirteen control layouts. Any other value, 0 included,
            // matches nothing and reports no hover.
            switch ((int)index)
            {
                // Each layout method runs all of its leave checks before any enter check.
                case 1:
                    ishover = IsMouseHoverControlFrame_Horizontal_Half();
                    break;
                case 2:
                    ishover = IsMouseHoverControlFrame_Vertical_Half();
                    break;
                case 3:
                    ishover = IsMouseHoverControlFrame_Vertical_Half_L();
                    break;
                case 4:
                    ishover = IsMouseHoverControlFrame_Vertical_Half_R();
                    break;
                case 5:
                    ishover = IsMouseHoverControlFrame_Horizontal_Half_T();
                    break;
                case 6:
                    ishover = IsMouseHoverControlFrame_Horizontal_Half_D();
                    break;
                case 7:
                    ishover = IsMouseHoverControlFrame_Trisection_R();
                    break;
                case 8:
                    ishover = IsMouseHoverControlFrame_Trisection_L();
                    break;
                case 9:
                    ishover = IsMouseHoverControlFrame_Trisection_T();
                    break;
                case 10:
                    ishover = IsMouseHoverControlFrame_Trisection_D();
                    break;
                case 11:
                    ishover = IsMouseHoverControlFrame_Horizontal_Trisection();
                    break;
                case 12:
                    ishover = IsMouseHoverControlFrame_Vertical_Trisection();
                    break;
                case 13:
                    ishover = IsMouseHoverControlFrame_Quarter();
                    break;
            }

            // True if any control frame in the chosen layout is under the cursor.
            return ishover;
        }

        /// <summary>
        /// 检查单个控制框架的悬停状态
        /// </summary>
        /// <param name="button">控制框架按钮</param>
        /// <param name="isEnter">悬停状态标志</param>
        /// <returns>是否悬停</returns>
        private bool CheckControlFrameHover(Button button, ref bool isEnter)
        {
            try
            {
                // This single-call variant handles leave, enter and release for one button on its
                // own. The layout methods below use the split leave/enter phase helpers instead.
                bool ishover = false;
                bool isDragEnter = isEnter;
                Button? curb = null;

                if (button != null)
                {
                    curb = button;
                }

                // A null button makes IsMouseHoverButton return false. With the flag false, that
                // means no callback fires.
                ishover = IsMouseHoverButton(curb, _cachedCursorInWindow);

                if (ishover)
                {
                    // On a fresh enter, only ControlFrame_Enter fires and the method returns. The
                    // release check waits for a later tick, unlike CheckMainFrameHover, which can
                    // fire enter and up in one call.
                    if (!isDragEnter)
                    {
                        ControlFrame_Enter(curb, null);
                        // All control-frame flags are cleared before this one is set true. Only
                        // the most recently entered control frame stays marked as entered.
                        SetAllControlFrameDragFlag(false);
                        isDragEnter = true;
                        isEnter = isDragEnter;
                        return ishover;
                    }
                    else if (isDragEnter && !this.mouseHook.IsMouseDragging)
                    {
                        // Release fires on a later poll once the drag has ended while the cursor
                        // is still over this frame. It then clears the flag, so the next arrival
                        // starts a fresh enter.
                        ControlFrame_Up(curb, null);
                        isDragEnter = false;
                        isEnter = isDragEnter;
                    }
                }
                else if (isDragEnter)
                {
                    // The cursor moved off a frame it had entered; the leave callback fires once
                    // and the flag is reset.
                    ControlFrame_Leave(curb, null);
                    isDragEnter = false;
                    isEnter = isDragEnter;
                }

                return ishover;
            }
            catch
            {
                // On an exception the frame counts as not hovered, and isEnter is not updated.
                return false;
            }
        }

        /// <summary>
        /// 检查控制框架是否处于离开阶段，并在需要时触发离开事件
        /// </summary>
        /// <param name="button">控制框架按钮</param>
        /// <param name="isEnter">进入状态标志</param>
        private void CheckControlFrameLeavePhase(Button button, ref bool isEnter)
        {
            try
            {
                // This phase only ever clears the flag; it never sets it. The layout methods run
                // it for every button before any enter phase, so when the cursor moves from frame
                // A to frame B in one tick, A's leave fires before B's enter.
                Button? curb = button;
                // 只有当当前按钮不是悬浮按钮且处于进入状态时，才触发离开
                if (curb != null && !IsMouseHoverButton(curb, _cachedCursorInWindow) && isEnter)
                {
                    // The leave callback gets a null event argument, so ControlFrame_Leave must
                    // not rely on it.
                    ControlFrame_Leave(curb, null);
                    isEnter = false;
                }
            }
            catch
            {
                // 忽略异常，不影响其他按钮处理
            }
        }

        /// <summary>
        /// 检查控制框架是否处于进入阶段，并在需要时触发进入事件
        /// </summary>
        /// <param name="button">控制框架按钮</param>
        /// <param name="isEnter">进入状态标志</param>
        /// <returns>按钮是否悬停</returns>
        private bool CheckControlFrameEnterPhase(Button button, ref bool isEnter)
        {
            try
            {
                // Unlike the leave phase, this phase can fire two callbacks in one call: enter,
                // and then release if no drag is active.
                Button? curb = button;
                if (curb == null) return false;

                // The button's rectangle is tested against the cursor point cached for this tick,
                // the same point the leave phase used.
                bool ishover = IsMouseHoverButton(curb, _cachedCursorInWindow);

                if (ishover)
                {
                    // 悬浮且未处于进入状态：触发进入事件
                    if (!isEnter)
                    {
                        // Enter fires only on the flag's false-to-true edge.
                        ControlFrame_Enter(curb, null);
                        isEnter = true;
                    }
                    // 悬浮、处于进入状态且未拖拽：触发松开事件
                    if (isEnter && !this.mouseHook.IsMouseDragging)
                    {
                        // This check follows the enter with no return between them. A cursor that
                        // arrives with no drag active therefore gets Enter and Up in the same
                        // call, and the flag goes back to false. The next poll over the same frame
                        // will fire Enter again.
                        ControlFrame_Up(curb, null);
                        isEnter = false;
                    }
                }

                // If the cursor is not over the button, nothing happens here; leaving was already
                // handled by the leave phase.
                return ishover;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 检查1H-2悬停状态
        /// </summary>
        /// <returns>是否悬停</returns>
        private bool IsMouseHoverControlFrame_Horizontal_Half()
        {
            // 提前处理离开阶段（统一管理所有按钮的离开状态）
            this.CheckControlFrameLeavePhase(this.ControlFrameHU, ref isMainDragEnterHU);
            // Both halves are checked for leaving first, so a move from the upper to the lower
            // half fires the upper Leave before the lower Enter.
            this.CheckControlFrameLeavePhase(this.ControlFrameHD, ref isMainDragEnterHD);

            // 处理进入和松开阶段
            bool _controlframe = this.CheckControlFrameEnterPhase(this.ControlFrameHU, ref isMainDragEnterHU);
            // Both enter phases run before the OR is taken, so each half updates its own flag even
            // when the other half matches.
            bool _controlframe2 = this.CheckControlFrameEnterPhase(this.ControlFrameHD, ref isMainDragEnterHD);

            // True if either half is under the cursor.
            return _controlframe || _controlframe2;
        }

        /// <summary>
        /// 检查1V-2悬停状态
        /// </summary>
        /// <returns>是否悬停</returns>
        private bool IsMouseHoverControlFrame_Vertical_Half()
        {
            // Same two-phase order as the other layouts: leave checks for the left and right
            // halves, then enter checks.
            this.CheckControlFrameLeavePhase(this.ControlFrameVL, ref isMainDragEnterVL);
            this.CheckControlFrameLeavePhase(this.ControlFrameVR, ref isMainDragEnterVR);
            // Each half has its own flag field, so the left and right halves track enter and
            // release separately.
            bool _controlframe = this.CheckControlFrameEnterPhase(this.ControlFrameVL, ref isMainDragEnterVL);
            bool _controlframe2 = this.CheckControlFrameEnterPhase(this.ControlFrameVR, ref isMainDragEnterVR);

            return _controlframe || _controlframe2;
        }

        /// <summary>
        /// 检查1V-2L悬停状态
        /// </summary>
        /// <returns>是否悬停</returns>
        private bool IsMouseHoverControlFrame_Vertical_Half_L()
        {
            // The leave phase for both sub-halves runs first, before any enter phase in this
            // layout.
            this.CheckControlFrameLeavePhase(this.ControlFrameVLL, ref isMainDragEnterVLL);
            this.CheckControlFrameLeavePhase(this.ControlFrameVLR, ref isMainDragEnterVLR);
            bool _controlframe = this.CheckControlFrameEnterPhase(this.ControlFrameVLL, ref isMainDragEnterVLL);
            bool _controlframe2 = this.CheckControlFrameEnterPhase(this.ControlFrameVLR, ref isMainDragEnterVLR);

            return _controlframe || _controlframe2;
        }

        /// <summary>
        /// 检查1V-2R悬停状态
        /// </summary>
        /// <returns>是否悬停</returns>
        private bool IsMouseHoverControlFrame_Vertical_Half_R()
        {
            // This layout follows the same two-phase order with its own pair of flag fields.
            this.CheckControlFrameLeavePhase(this.ControlFrameVRL, ref isMainDragEnterVRL);
            this.CheckControlFrameLeavePhase(this.ControlFrameVRR, ref isMainDragEnterVRR);
            bool _controlframe = this.CheckControlFrameEnterPhase(this.ControlFrameVRL, ref isMainDragEnterVRL);
            bool _controlframe2 = this.CheckControlFrameEnterPhase(this.ControlFrameVRR, ref isMainDragEnterVRR);

            return _controlframe || _controlframe2;
        }

        /// <summary>
        /// 检查1H-2T悬停状态
        /// </summary>
        /// <returns>是否悬停</returns>
        private bool IsMouseHoverControlFrame_Horizontal_Half_T()
        {
            // Both sub-halves run the leave phase before either one can enter.
            this.CheckControlFrameLeavePhase(this.ControlFrameHUU, ref isMainDragEnterHUU);
            this.CheckControlFrameLeavePhase(this.ControlFrameHUD, ref isMainDragEnterHUD);
            bool _controlframe = this.CheckControlFrameEnterPhase(this.ControlFrameHUU, ref isMainDragEnterHUU);
            bool _controlframe2 = this.CheckControlFrameEnterPhase(this.ControlFrameHUD, ref isMainDragEnterHUD);

            return _controlframe || _controlframe2;
        }

        /// <summary>
        /// 检查1H-2D悬停状态
        /// </summary>
        /// <returns>是否悬停</returns>
        private bool IsMouseHoverControlFrame_Horizontal_Half_D()
        {
            // Leave checks for both sub-halves come before the enter checks below.
            this.CheckControlFrameLeavePhase(this.ControlFrameHDU, ref isMainDragEnterHDU);
            this.CheckControlFrameLeavePhase(this.ControlFrameHDD, ref isMainDragEnterHDD);
            bool _controlframe = this.CheckControlFrameEnterPhase(this.ControlFrameHDU, ref isMainDragEnterHDU);
            bool _controlframe2 = this.CheckControlFrameEnterPhase(this.ControlFrameHDD, ref isMainDragEnterHDD);

            return _controlframe || _controlframe2;
        }

        /// <summary>
        /// 检查1V-3R悬停状态
        /// </summary>
        /// <returns>是否悬停</returns>
        private bool IsMouseHoverControlFrame_Trisection_R()
        {
            // In three-part layouts, all three frames go through the leave phase first. A move
            // from one third to another fires the old Leave before the new Enter.
            this.CheckControlFrameLeavePhase(this.ControlFrameVR3LU, ref isMainDragEnterVR3LU);
            this.CheckControlFrameLeavePhase(this.ControlFrameVR3LD, ref isMainDragEnterVR3LD);
            this.CheckControlFrameLeavePhase(this.ControlFrameVR3R, ref isMainDragEnterVR3R);

            // All three enter phases are stored before the OR, so none of them is skipped.
            bool _controlframe = this.CheckControlFrameEnterPhase(this.ControlFrameVR3LU, ref isMainDragEnterVR3LU);
            bool _controlframe2 = this.CheckControlFrameEnterPhase(this.ControlFrameVR3LD, ref isMainDragEnterVR3LD);
            bool _controlframe3 = this.CheckControlFrameEnterPhase(this.ControlFrameVR3R, ref isMainDragEnterVR3R);

            return _controlframe || _controlframe2 || _controlframe3;
        }

        /// <summary>
        /// 检查1V-3L悬停状态
        /// </summary>
        /// <returns>是否悬停</returns>
        private bool IsMouseHoverControlFrame_Trisection_L()
        {
            // All three frames run the leave phase first; each has its own flag.
            this.CheckControlFrameLeavePhase(this.ControlFrameVL3L, ref isMainDragEnterVL3L);
            this.CheckControlFrameLeavePhase(this.ControlFrameVL3RU, ref isMainDragEnterVL3RU);
            this.CheckControlFrameLeavePhase(this.ControlFrameVL3RD, ref isMainDragEnterVL3RD);

            bool _controlframe = this.CheckControlFrameEnterPhase(this.ControlFrameVL3L, ref isMainDragEnterVL3L);
            bool _controlframe2 = this.CheckControlFrameEnterPhase(this.ControlFrameVL3RU, ref isMainDragEnterVL3RU);
            bool _controlframe3 = this.CheckControlFrameEnterPhase(this.ControlFrameVL3RD, ref isMainDragEnterVL3RD);

            return _controlframe || _controlframe2 || _controlframe3;
        }

        /// <summary>
        /// 检查1H-3T悬停状态
        /// </summary>
        /// <returns>是否悬停</returns>
        private bool IsMouseHoverControlFrame_Trisection_T()
        {
            // The leave phase covers all three frames before any enter check.
            this.CheckControlFrameLeavePhase(this.ControlFrameHU3U, ref isMainDragEnterHU3U);
            this.CheckControlFrameLeavePhase(this.ControlFrameHU3DL, ref isMainDragEnterHU3DL);
            this.CheckControlFrameLeavePhase(this.ControlFrameHU3DR, ref isMainDragEnterHU3DR);

            bool _controlframe = this.CheckControlFrameEnterPhase(this.ControlFrameHU3U, ref isMainDragEnterHU3U);
            bool _controlframe2 = this.CheckControlFrameEnterPhase(this.ControlFrameHU3DL, ref isMainDragEnterHU3DL);
            bool _controlframe3 = this.CheckControlFrameEnterPhase(this.ControlFrameHU3DR, ref isMainDragEnterHU3DR);

            return _controlframe || _controlframe2 || _controlframe3;
        }

        /// <summary>
        /// 检查1H-3D悬停状态
        /// </summary>
        /// <returns>是否悬停</returns>
        private bool IsMouseHoverControlFrame_Trisection_D()
        {
            // Leave checks for the three frames come before the enter checks below.
            this.CheckControlFrameLeavePhase(this.ControlFrameHD3UL, ref isMainDragEnterHD3UL);
            this.CheckControlFrameLeavePhase(this.ControlFrameHD3UR, ref isMainDragEnterHD3UR);
            this.CheckControlFrameLeavePhase(this.ControlFrameHD3D, ref isMainDragEnterHD3D);

            bool _controlframe = this.CheckControlFrameEnterPhase(this.ControlFrameHD3UL, ref isMainDragEnterHD3UL);
            bool _controlframe2 = this.CheckControlFrameEnterPhase(this.ControlFrameHD3UR, ref isMainDragEnterHD3UR);
            bool _controlframe3 = this.CheckControlFrameEnterPhase(this.ControlFrameHD3D, ref isMainDragEnterHD3D);

            return _controlframe || _controlframe2 || _controlframe3;
        }

        /// <summary>
        /// 检查H-3悬停状态
        /// </summary>
        /// <returns>是否悬停</returns>
        private bool IsMouseHoverControlFrame_Horizontal_Trisection()
        {
            // Leave phase for the three equal parts comes first, then the enter phase.
            this.CheckControlFrameLeavePhase(this.ControlFrameV3L, ref isMainDragEnterV3L);
            this.CheckControlFrameLeavePhase(this.ControlFrameV3M, ref isMainDragEnterV3M);
            this.CheckControlFrameLeavePhase(this.ControlFrameV3R, ref isMainDragEnterV3R);

            bool _controlframe = this.CheckControlFrameEnterPhase(this.ControlFrameV3L, ref isMainDragEnterV3L);
            bool _controlframe2 = this.CheckControlFrameEnterPhase(this.ControlFrameV3M, ref isMainDragEnterV3M);
            bool _controlframe3 = this.CheckControlFrameEnterPhase(this.ControlFrameV3R, ref isMainDragEnterV3R);

            return _controlframe || _controlframe2 || _controlframe3;
        }

        /// <summary>
        /// 检查V-3悬停状态
        /// </summary>
        /// <returns>是否悬停</returns>
        private bool IsMouseHoverControlFrame_Vertical_Trisection()
        {
            // This layout uses the same three-frame, two-phase order as the other three-part
            // layouts.
            this.CheckControlFrameLeavePhase(this.ControlFrameH3U, ref isMainDragEnterH3U);
            this.CheckControlFrameLeavePhase(this.ControlFrameH3M, ref isMainDragEnterH3M);
            this.CheckControlFrameLeavePhase(this.ControlFrameH3D, ref isMainDragEnterH3D);

            bool _controlframe = this.CheckControlFrameEnterPhase(this.ControlFrameH3U, ref isMainDragEnterH3U);
            bool _controlframe2 = this.CheckControlFrameEnterPhase(this.ControlFrameH3M, ref isMainDragEnterH3M);
            bool _controlframe3 = this.CheckControlFrameEnterPhase(this.ControlFrameH3D, ref isMainDragEnterH3D);

            return _controlframe || _controlframe2 || _controlframe3;
        }

        /// <summary>
        /// 检查Q悬停状态
        /// </summary>
        /// <returns>是否悬停</returns>
        private bool IsMouseHoverControlFrame_Quarter()
        {
            // The quarter layout has four frames. All four leave phases run, then all four enter
            // phases, so at most one Leave and one Enter come from a single move between quarters.
            this.CheckControlFrameLeavePhase(this.ControlFrameHV4LU, ref isMainDragEnterHV4LU);
            this.CheckControlFrameLeavePhase(this.ControlFrameHV4LD, ref isMainDragEnterHV4LD);
            this.CheckControlFrameLeavePhase(this.ControlFrameHV4RU, ref isMainDragEnterHV4RU);
            this.CheckControlFrameLeavePhase(this.ControlFrameHV4RD, ref isMainDragEnterHV4RD);

            // All four results are stored before the OR, so every quarter's flag is updated on
            // each tick.
            bool _controlframe = this.CheckControlFrameEnterPhase(this.ControlFrameHV4LU, ref isMainDragEnterHV4LU);
            bool _controlframe2 = this.CheckControlFrameEnterPhase(this.ControlFrameHV4LD, ref isMainDragEnterHV4LD);
            bool _controlframe3 = this.CheckControlFrameEnterPhase(this.ControlFrameHV4RU, ref isMainDragEnterHV4RU);
            bool _controlframe4 = this.CheckControlFrameEnterPhase(this.ControlFrameHV4RD, ref isMainDragEnterHV4RD);

            // True if any of the four quarters is under the cursor.
            return _controlframe || _controlframe2 || _controlframe3 || _controlframe4;
        }

        #region window setting
        /// <summary>
        /// 设置窗口位置和大小（内部）
        /// </summary>
        /// <param name="hWnd">窗口句柄</param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public void SetWindowPositionAndSize(IntPtr hWnd, int x, int y, int width, int height)
        {
            // Tolerance in pixels for both position and size. For example, a requested width of
            // 800 is accepted if the rectangle reports anywhere from 790 to 810.
            int acceptable = 10;

            // The last argument asks the window to repaint after moving.
            WindowController.MoveWindow(hWnd, x, y, width, height, true);

            RECT client;
            // GetWindowRect gives the outer window rectangle in screen coordinates. The checks
            // below compare that against the values that were requested.
            WindowController.GetWindowRect(hWnd, out client);

            // If the top-left corner is more than the tolerance away from the request, the move is
            // repeated once. For example, asking for x=0 and reading Left=-20 triggers a retry,
            // while reading Left=-8 does not.
            if (Math.Abs(client.Left - x) > acceptable ||
              Math.Abs(client.Top - y) > acceptable)
            {
                WindowController.MoveWindow(hWnd, x, y, width, height, true);
                WindowController.GetWindowRect(hWnd, out client);
            }

            // The size check gets up to three more attempts. In total MoveWindow may run five
            // times (the first move, one position retry, three size retries). The rectangle read
            // after the last size retry is not checked again, and the method goes on either way.
            for (int i = 0; i < 3; i++)
            {
                int w = client.Right - client.Left;
                int h = client.Bottom - client.Top;
                if (Math.Abs(w - width) <= acceptable &&
                    Math.Abs(h - height) <= acceptable)
                {
                    break;
                }
                // Each retry repeats the full move, position included, so fixing the size can also
                // move the window back to the requested corner.
                WindowController.MoveWindow(hWnd, x, y, width, height, true);
                WindowController.GetWindowRect(hWnd, out client);
            }

            // The usage event is attempted on every placement; SendMultiFrameExecuteCloudEvent
            // limits it to once per day.
            SendMultiFrameExecuteCloudEvent();
        }

        private void SendMultiFrameExecuteCloudEvent()
        {
            //每日统计一次Multi-Frame执行
            {
                // The date string comes from Utils and is compared as plain text with the stored
                // value. Any change in the string counts as a new day.
                string curDate = Utils.GetNowDateString();
                // A null stored value is replaced before the comparison, so the string compare
                // below always has a non-null stored value.
                if (UserVariables.UUploadMultiFrameFDate == null)
                {
                    UserVariables.UUploadMultiFrameFDate = "";
                }
                // Only a date different from the stored one sends the event. A second placement on
                // the same day finds them equal and sends nothing.
                if (UserVariables.UUploadMultiFrameFDate != curDate)
                {
                    UserVariables.UUploadMultiFrameFDate = curDate;
                    // The stored date is updated before the send. If SendCountEvent throws, the
                    // day still counts as reported and no retry happens until the date changes.
                    AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "MultiFrame execute", "", "", 1);
                }
            }
        }

        /// <summary>
        /// 获取窗口位置
        /// </summary>
        /// <returns>窗口位置坐标</returns>
        private Point GetWindowLocation()
        {
            // Left and Top are in WPF device-independent units, not the screen pixels that
            // SetWindowPositionAndSize works with.
            return new Point(this.Left, this.Top);
        }

        /// <summary>
        /// 获取窗口大小
        /// </summary>
        /// <returns>窗口大小</returns>
        private Point GetWindowSize()
        {
            // A Point carries the size here: X holds the width and Y holds the height. Width and
            // Height are the window's layout properties, not ActualWidth and ActualHeight.
            return new Point(this.Width, this.Height);
        }

        /// <summary>
        /// 设置控制框架页面边框位置
        /// </summary>
        /// <param name="deviceCnt">设备数量</param>
        private void SetControlFramePageBorderPosition(uint deviceCnt)
        {
            // The cut-off at five devices is the same one ResetMainFrameBackground uses to choose
            // between the first frame set and the B set.
            if (deviceCnt < 5)
            {
                // With fewer than five devices, the control page border sits 112 units from the
                // top, with a left margin of 2.
                FramePageBorder.Margin = new Thickness(2, 112, 0, 0);
            }
            else
            {
                // From five devices on, the border moves down to 325 units, leaving room for the
                // larger B frame grid above it.
                FramePageBorder.Margin = new Thickness(2, 325, 0, 0);
            }
        }
        #endregion

        #region Mouse event
        /// <summary>
        /// 鼠标进入事件
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="e">鼠标事件参数</param>
        private void Mouse_Enter(object sender, MouseEventArgs e)
        {
            // The hover code calls this with the frame button as sender and a null event argument.
            // Any other sender type is ignored.
            if (sender is Button button)
            {
                // Routing uses the control's Name string, so renaming a frame in markup without
                // changing these cases silently stops its callbacks.
                switch (button.Name)
                {
                    // Each main or sub frame has its own callback method. This event only picks
                    // the method and passes Behavior.Enter.
                    case "MainFrame":
                        CallBackMainFrame1(MultiFrameWindow.Behavior.Enter);
                        break;
                    case "SubMainFrame":
                        CallBackSubMainFrame1(MultiFrameWindow.Behavior.Enter);
                        break;
                    case "MainFrame2":
                        CallBackMainFrame2(MultiFrameWindow.Behavior.Enter);
                        break;
                    case "SubMainFrame2":
                        CallBackSubMainFrame2(MultiFrameWindow.Behavior.Enter);
                        break;
                    case "MainFrame3":
                        CallBackMainFrame3(MultiFrameWindow.Behavior.Enter);
                        break;
                    case "SubMainFrame3":
                        CallBackSubMainFrame3(MultiFrameWindow.Behavior.Enter);
                        break;
                    case "MainFrame4":
                        CallBackMainFrame4(MultiFrameWindow.Behavior.Enter);
                        break;
                    case "SubMainFrame4":
                        CallBackSubMainFrame4(MultiFrameWindow.Behavior.Enter);
                        break;
                    case "MainFrameB1":
                        CallBackMainFrameB1(MultiFrameWindow.Behavior.Enter);
                        break;
                    case "SubMainFrameB1":
                        CallBackSubMainFrameB1(MultiFrameWindow.Behavior.Enter);
                        break;
                    case "MainFrameB2":
                        CallBackMainFrameB2(MultiFrameWindow.Behavior.Enter);
                        break;
                    case "SubMainFrameB2":
                        CallBackSubMainFrameB2(MultiFrameWindow.Behavior.Enter);
                        break;
                    case "MainFrameB3":
                        CallBackMainFrameB3(MultiFrameWindow.Behavior.Enter);
                        break;
                    case "SubMainFrameB3":
                        CallBackSubMainFrameB3(MultiFrameWindow.Behavior.Enter);
                        break;
                    case "MainFrameB4":
                        CallBackMainFrameB4(MultiFrameWindow.Behavior.Enter);
                        break;
                    case "SubMainFrameB4":
                        CallBackSubMainFrameB4(MultiFrameWindow.Behavior.Enter);
                        break;
                    case "MainFrameB5":
                        CallBackMainFrameB5(MultiFrameWindow.Behavior.Enter);
                        break;
                    case "SubMainFrameB5":
                        CallBackSubMainFrameB5(MultiFrameWindow.Behavior.Enter);
                        break;
                    case "MainFrameB6":
                        CallBackMainFrameB6(MultiFrameWindow.Behavior.Enter);
                        break;
                    case "SubMainFrameB6":
                        CallBackSubMainFrameB6(MultiFrameWindow.Behavior.Enter);
                        break;
                    case "MainFrameB7":
                        CallBackMainFrameB7(MultiFrameWindow.Behavior.Enter);
                        break;
                    case "SubMainFrameB7":
                        CallBackSubMainFrameB7(MultiFrameWindow.Behavior.Enter);
                        break;
                    case "MainFrameB8":
                        CallBackMainFrameB8(MultiFrameWindow.Behavior.Enter);
                        break;
                    case "SubMainFrameB8":
                        CallBackSubMainFrameB8(MultiFrameWindow.Behavior.Enter);
                        break;
                }

            }
        }

        /// <summary>
        /// 鼠标离开事件
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="e">鼠标事件参数</param>
        private void Mouse_Leave(object sender, MouseEventArgs e)
        {
            // Same name-based routing as Mouse_Enter, but with Behavior.Leave. Names not listed
            // here fall through with no effect.
            if (sender is Button button)
            {
                switch (button.Name)
                {
                    case "MainFrame":
                        CallBackMainFrame1(MultiFrameWindow.Behavior.Leave);
                        break;
                    case "SubMainFrame":
                        CallBackSubMainFrame1(MultiFrameWindow.Behavior.Leave);
                        break;
                    case "MainFrame2":
                        CallBackMainFrame2(MultiFrameWindow.Behavior.Leave);
                        break;
                    case "SubMainFrame2":
                        CallBackSubMainFrame2(MultiFrameWindow.Behavior.Leave);
                        break;
                    case "MainFrame3":
                        CallBackMainFrame3(MultiFrameWindow.Behavior.Leave);
                        break;
                    case "SubMainFrame3":
                        CallBackSubMainFrame3(MultiFrameWindow.Behavior.Leave);
                        break;
                    case "MainFrame4":
                        CallBackMainFrame4(MultiFrameWindow.Behavior.Leave);
                        break;
                    case "SubMainFrame4":
                        CallBackSubMainFrame4(MultiFrameWindow.Behavior.Leave);
                        break;
                    case "MainFrameB1":
                        CallBackMainFrameB1(MultiFrameWindow.Behavior.Leave);
                        break;
                    case "SubMainFrameB1":
                        CallBackSubMainFrameB1(MultiFrameWindow.Behavior.Leave);
                        break;
                    case "MainFrameB2":
                        CallBackMainFrameB2(MultiFrameWindow.Behavior.Leave);
                        break;
                    case "SubMainFrameB2":
                        CallBackSubMainFrameB2(MultiFrameWindow.Behavior.Leave);
                        break;
                    case "MainFrameB3":
                        CallBackMainFrameB3(MultiFrameWindow.Behavior.Leave);
                        break;
                    case "SubMainFrameB3":
                        CallBackSubMainFrameB3(MultiFrameWindow.Behavior.Leave);
                        break;
                    case "MainFrameB4":
                        CallBackMainFrameB4(MultiFrameWindow.Behavior.Leave);
                        break;
                    case "SubMainFrameB4":
                        CallBackSubMainFrameB4(MultiFrameWindow.Behavior.Leave);
                        break;
                    case "MainFrameB5":
                        CallBackMainFrameB5(MultiFrameWindow.Behavior.Leave);
                        break;
                    case "SubMainFrameB5":
                        CallBackSubMainFrameB5(MultiFrameWindow.Behavior.Leave);
                        break;
                    case "MainFrameB6":
                        CallBackMainFrameB6(MultiFrameWindow.Behavior.Leave);
                        break;
                    case "SubMainFrameB6":
                        CallBackSubMainFrameB6(MultiFrameWindow.Behavior.Leave);
                        break;
                    case "MainFrameB7":
                        CallBackMainFrameB7(MultiFrameWindow.Behavior.Leave);
                        break;
                    case "SubMainFrameB7":
                        CallBackSubMainFrameB7(MultiFrameWindow.Behavior.Leave);
                        break;
                    case "MainFrameB8":
                        CallBackMainFrameB8(MultiFrameWindow.Behavior.Leave);
                        break;
                    case "SubMainFrameB8":
                        CallBackSubMainFrameB8(MultiFrameWindow.Behavior.Leave);
                        break;
                }

            }
        }

        /// <summary>
        /// 鼠标释放事件
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="e">鼠标按钮事件参数</param>
        private void Mouse_Up(object sender, MouseButtonEventArgs e)
        {
            // Release is routed only for main frames. A SubMainFrame sender matches no case, so
            // sub frames never receive Behavior.Up from here.
            if (sender is Button button)
            {
                // The twelve names here match the main-frame list in CheckMainFrameHover, the only
                // caller in this file that passes a sender on release.
                switch (button.Name)
                {
                    case "MainFrame":
                        CallBackMainFrame1(MultiFrameWindow.Behavior.Up);
                        break;
                    case "MainFrame2":
                        CallBackMainFrame2(MultiFrameWindow.Behavior.Up);
                        break;
                    case "MainFrame3":
                        CallBackMainFrame3(MultiFrameWindow.Behavior.Up);
                        break;
                    case "MainFrame4":
                        CallBackMainFrame4(MultiFrameWindow.Behavior.Up);
                        break;
                    case "MainFrameB1":
                        CallBackMainFrameB1(MultiFrameWindow.Behavior.Up);
                        break;
                    case "MainFrameB2":
                        CallBackMainFrameB2(MultiFrameWindow.Behavior.Up);
                        break;
                    case "MainFrameB3":
                        CallBackMainFrameB3(MultiFrameWindow.Behavior.Up);
                        break;
                    case "MainFrameB4":
                        CallBackMainFrameB4(MultiFrameWindow.Behavior.Up);
                        break;
                    case "MainFrameB5":
                        CallBackMainFrameB5(MultiFrameWindow.Behavior.Up);
                        break;
                    case "MainFrameB6":
                        CallBackMainFrameB6(MultiFrameWindow.Behavior.Up);
                        break;
                    case "MainFrameB7":
                        CallBackMainFrameB7(MultiFrameWindow.Behavior.Up);
                        break;
                    case "MainFrameB8":
                        CallBackMainFrameB8(MultiFrameWindow.Behavior.Up);
                        break;
                }

            }
        }
        #endregion
    }
}
