/*
 * Drives hover feedback for the window's frame buttons by comparing the screen cursor position
 * with each button's bounds and turning changes into Enter, Up and Leave callbacks.
 * CheckAllMainFrameHoverStatus picks a chain of checks from totalMonitorCount, and
 * CheckAllControlFramesHoverStatus picks one from a layout index. Each check passes a bool field
 * by ref, so the entered state survives between calls, and the change is routed by button name to
 * the matching callback. A count below 5 selects the four-pair frame set and the upper border
 * margin, while 5 or more selects the eight-pair B set. The file also moves a native window and
 * sends a once-per-date usage count.
 */
using CommunityToolkit.Mvvm.Messaging;
using LanguagePackage;
using ECTester;
using Microsoft.Win32;
using Serilog;
using System;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Serialization;
using WPFLocalizeExtension.Engine;
using WPFLocalizeExtension.Providers;
using static Utils;
using AIGameVisual;


namespace DisplayWidgetCenter
{
    /// <summary>	
    /// Interaction logic for MultiFrameWindow.xaml
    /// </summary>
    public partial class MultiFrameWindow : Window
    {
        /// <summary>
        /// Restores every frame pair of the active set to full opacity and the #1e1e1e background,
        /// using the same threshold of 5 as the hover chains. A count below 5 resets MainFrame to
        /// MainFrame4 with their Sub frames, and any other count resets the B1 to B8 pairs. Frames
        /// of the set not in use are left as they are. A new brush is built for each assignment, so
        /// no two frames share a brush instance.
        /// </summary>
        private void ResetMainFrameBackground()
        {
            if (totalMonitorCount < 5)
            {
                MainFrame.Opacity = 1;
                // The colour string is parsed again for every frame, and each parse gives the same
                // colour, so all frames end up identical.
                MainFrame.Background = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#1e1e1e"));
                SubMainFrame.Opacity = 1;
                SubMainFrame.Background = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#1e1e1e"));

                MainFrame2.Opacity = 1;
                MainFrame2.Background = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#1e1e1e"));
                SubMainFrame2.Opacity = 1;
                SubMainFrame2.Background = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#1e1e1e"));

                MainFrame3.Opacity = 1;
                MainFrame3.Background = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#1e1e1e"));
                SubMainFrame3.Opacity = 1;
                SubMainFrame3.Background = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#1e1e1e"));

                MainFrame4.Opacity = 1;
                MainFrame4.Background = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#1e1e1e"));
                SubMainFrame4.Opacity = 1;
                SubMainFrame4.Background = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#1e1e1e"));
            }
            else
            {
                // Eight pairs are reset on this path, and the four-pair set from the other branch
                // is not touched.
                MainFrameB1.Opacity = 1;
                MainFrameB1.Background = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#1e1e1e"));
                SubMainFrameB1.Opacity = 1;
                SubMainFrameB1.Background = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#1e1e1e"));
                MainFrameB2.Opacity = 1;
                MainFrameB2.Background = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#1e1e1e"));
                SubMainFrameB2.Opacity = 1;
                SubMainFrameB2.Background = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#1e1e1e"));
                MainFrameB3.Opacity = 1;
                MainFrameB3.Background = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#1e1e1e"));
                SubMainFrameB3.Opacity = 1;
                SubMainFrameB3.Background = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#1e1e1e"));
                MainFrameB4.Opacity = 1;
                MainFrameB4.Background = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#1e1e1e"));
                SubMainFrameB4.Opacity = 1;
                SubMainFrameB4.Background = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#1e1e1e"));
                MainFrameB5.Opacity = 1;
                MainFrameB5.Background = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#1e1e1e"));
                SubMainFrameB5.Opacity = 1;
                SubMainFrameB5.Background = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#1e1e1e"));
                MainFrameB6.Opacity = 1;
                MainFrameB6.Background = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#1e1e1e"));
                SubMainFrameB6.Opacity = 1;
                SubMainFrameB6.Background = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#1e1e1e"));
                MainFrameB7.Opacity = 1;
                MainFrameB7.Background = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#1e1e1e"));
                SubMainFrameB7.Opacity = 1;
                SubMainFrameB7.Background = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#1e1e1e"));
                MainFrameB8.Opacity = 1;
                MainFrameB8.Background = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#1e1e1e"));
                SubMainFrameB8.Opacity = 1;
                SubMainFrameB8.Background = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#1e1e1e"));
            }
        }

        /// <summary>
        /// Hit-tests the button against the cursor position read from the screen through Windows
        /// Forms Cursor.Position, instead of relying on WPF mouse events reaching the button. The
        /// screen point is mapped into this window's coordinates, and the button's top-left is
        /// mapped into the same space. The rectangle built from ActualWidth and ActualHeight is
        /// then tested, and Rect.Contains counts the edges as inside. Example: a button origin of
        /// (40, 100), a size of 200 x 120 and a cursor mapped to (240, 150) give true, because 240
        /// lies on the right edge.
        /// </summary>
        private bool IsMouseHoverButton(Button button)
        {
            try
            {
                bool isHover = false;
                Button test = button;
                System.Drawing.Point p = System.Windows.Forms.Cursor.Position;
                // PointFromScreen throws when the window has no presentation source, and
                // TranslatePoint fails on a null button. The catch below turns either case into
                // false.
                Point adjustedPT = this.PointFromScreen(new Point(p.X, p.Y));
                Point adj = test.TranslatePoint(new Point(0, 0), this);
                var bounds = new Rect(adj.X, adj.Y, test.ActualWidth, test.ActualHeight);
                if (bounds.Contains(adjustedPT))
                {
                    isHover = true;
                }
                return isHover;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Runs one step of a per-frame state machine whose state is the caller's ref flag, so the
        /// caller must pass the same field for the same frame on every poll. For the twelve
        /// MainFrame names, Enter fires when the cursor arrives with the flag clear. Up fires while
        /// the cursor stays inside with no drag in progress. Leave fires when the cursor has gone
        /// after an Enter. Sub frames follow the same cycle without Up. The return value is the
        /// hover result, not whether a callback fired, and any exception returns false.
        /// </summary>
        private bool CheckMainFrameHover(Button button, ref bool isEnter)
        {

            try
            {
                // button test              

                bool isHover1 = false;
                bool isbtn = false;
                bool mIsEnter = isEnter;
                Button test = null;
                // Only the main frames of both sets qualify for the Up step. The Sub frames fall
                // to the else branch below.
                if ((button.Name == "MainFrame") || (button.Name == "MainFrame2") || (button.Name == "MainFrame3") || (button.Name == "MainFrame4")
                    || (button.Name == "MainFrameB1") || (button.Name == "MainFrameB2") || (button.Name == "MainFrameB3") || (button.Name == "MainFrameB4")
                    || (button.Name == "MainFrameB5") || (button.Name == "MainFrameB6") || (button.Name == "MainFrameB7") || (button.Name == "MainFrameB8"))
                {
                    isbtn = true;
                }
                if (button != null)
                {
                    test = button;
                }

                if (isbtn)
                {
                    isHover1 = IsMouseHoverButton(test);
                    if (isHover1)
                    {
                        // This is the first poll with the cursor inside. Enter is reported once
                        // and the method returns immediately, so Up cannot fire in the same call
                        // even when no drag is running.
                        if (!mIsEnter)
                        {
                            Mouse_Enter(test, null);
                            SetAllDragFlag(false);
                            mIsEnter = true;

                            isEnter = mIsEnter;
                            return isHover1;
                        }

                        // Trace: poll 1 over MainFrame2 while dragging sends Enter and sets the
                        // flag. Poll 2, still dragging, does nothing. Poll 3, after the drag is
                        // released, sends Up and clears the flag, so a poll 4 still over the frame
                        // would send Enter again.
                        if (mIsEnter && !mouseHook.IsMouseDraging)
                        {
                            Mouse_Up(test, null);
                            mIsEnter = false;
                            isEnter = mIsEnter;
                        }
                    }
                    else
                    {
                        // Leave is sent only if Enter was sent earlier, so a frame the cursor
                        // never entered produces no callback.
                        if (mIsEnter)
                        {
                            Mouse_Leave(test, null);
                            mIsEnter = false;
                            isEnter = mIsEnter;
                        }
                    }
                }
                else
                {
                    // Sub frames only get Enter and Leave. While the flag is set and the cursor
                    // stays inside, repeated polls change nothing.
                    isHover1 = IsMouseHoverButton(test);
                    if (isHover1)
                    {
                        if (!mIsEnter)
                        {
                            Mouse_Enter(test, null);
                            SetAllDragFlag(false);
                            mIsEnter = true;

                            isEnter = mIsEnter;
                            return isHover1;
                        }
                    }
                    else
                    {
                        if (mIsEnter)
                        {
                            Mouse_Leave(test, null);
                            mIsEnter = false;
                            isEnter = mIsEnter;
                        }
                    }
                }

                // Reached after Up, after Leave, or when nothing changed, since the Enter paths
                // have already returned.
                return isHover1;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Selects the frame chain that matches totalMonitorCount. Each chain stops at the first
        /// frame under the cursor, so frames after the hit are not visited in that pass and keep
        /// their flags until a later pass reaches them. Example: with a count of 3 and the cursor
        /// over MainFrame2, MainFrame and SubMainFrame are checked first and get Leave if their
        /// flags were set. MainFrame2 then returns true, and the third pair is skipped.
        /// </summary>
        private bool CheckAllMainFrameHoverStatus()
        {
            bool isHover1 = false;
            switch (totalMonitorCount)
            {
                case 1:
                    isHover1 = IsHoverDisplayFrame1();
                    break;
                case 2:
                    isHover1 = IsHoverDisplayFrame1to2();
                    break;
                case 3:
                    isHover1 = IsHoverDisplayFrame1to3();
                    break;
                case 4:
                    isHover1 = IsHoverDisplayFrame1to4();
                    break;
                case 5:
                    isHover1 = IsHoverDisplayFrame1to5();
                    break;
                case 6:
                    isHover1 = IsHoverDisplayFrame1to6();
                    break;
                case 7:
                    isHover1 = IsHoverDisplayFrame1to7();
                    break;
                case 8:
                    isHover1 = IsHoverDisplayFrame1to8();
                    break;
                // A count of 0 or above 8 lands here, so nothing is checked or dispatched and the
                // result is false.
                default:
                    break;
            }

            return isHover1;
        }

        /// <summary>
        /// Checks the first pair, main frame before its Sub frame. Every chain for counts 1 to 4
        /// begins with this call.
        /// </summary>
        private bool IsHoverDisplayFrame1()
        {
            bool isHover1 = false;
            isHover1 = CheckMainFrameHover(MainFrame, ref isMainDragEnter);

            if (isHover1)
                return isHover1;

            isHover1 = CheckMainFrameHover(SubMainFrame, ref isSubDragEnter);
            return isHover1;
        }

        /// <summary>
        /// Reuses the one-pair chain, so the earlier pair is always checked before the second one.
        /// </summary>
        private bool IsHoverDisplayFrame1to2()
        {
            bool isHover1 = IsHoverDisplayFrame1();
            if (isHover1)
                return isHover1;
            // Each frame has its own flag field. Passing another frame's field would merge the two
            // frames' Enter and Leave state.
            isHover1 = CheckMainFrameHover(MainFrame2, ref isMainDragEnter2);

            if (isHover1)
                return isHover1;

            isHover1 = CheckMainFrameHover(SubMainFrame2, ref isSubDragEnter2);
            return isHover1;
        }

        private bool IsHoverDisplayFrame1to3()
        {
            bool isHover1 = IsHoverDisplayFrame1to2();
            if (isHover1)
                return isHover1;

            isHover1 = CheckMainFrameHover(MainFrame3, ref isMainDragEnter3);

            if (isHover1)
                return isHover1;

            isHover1 = CheckMainFrameHover(SubMainFrame3, ref isSubDragEnter3);
            return isHover1;
        }

        /// <summary>
        /// This is the longest chain of the four-pair set. Counts of 5 and up switch to the
        /// separate B chain below.
        /// </summary>
        private bool IsHoverDisplayFrame1to4()
        {
            bool isHover1 = IsHoverDisplayFrame1to3();
            if (isHover1)
                return isHover1;

            isHover1 = CheckMainFrameHover(MainFrame4, ref isMainDragEnter4);

            if (isHover1)
                return isHover1;

            isHover1 = CheckMainFrameHover(SubMainFrame4, ref isSubDragEnter4);
            return isHover1;
        }

        /// <summary>
        /// Starts the B set from scratch instead of extending the four-pair chain. B1 to B4 and
        /// their Sub frames reuse the flag fields of MainFrame to MainFrame4 and their Sub frames.
        /// Only the set chosen by the count is polled, so a flag that is still set when the count
        /// crosses 5 carries over to the matching frame of the other set.
        /// </summary>
        private bool IsHoverDisplayFrame1to5()
        {
            bool isHover1;

            isHover1 = CheckMainFrameHover(MainFrameB1, ref isMainDragEnter);
            if (isHover1)
                return isHover1;

            isHover1 = CheckMainFrameHover(SubMainFrameB1, ref isSubDragEnter);
            if (isHover1)
                return isHover1;

            isHover1 = CheckMainFrameHover(MainFrameB2, ref isMainDragEnter2);
            if (isHover1)
                return isHover1;

            isHover1 = CheckMainFrameHover(SubMainFrameB2, ref isSubDragEnter2);
            if (isHover1)
                return isHover1;


            isHover1 = CheckMainFrameHover(MainFrameB3, ref isMainDragEnter3);
            if (isHover1)
                return isHover1;

            isHover1 = CheckMainFrameHover(SubMainFrameB3, ref isSubDragEnter3);
            if (isHover1)
                return isHover1;

            isHover1 = CheckMainFrameHover(MainFrameB4, ref isMainDragEnter4);
            if (isHover1)
                return isHover1;

            isHover1 = CheckMainFrameHover(SubMainFrameB4, ref isSubDragEnter4);
            if (isHover1)
                return isHover1;

            // From B5 onward each frame has flag fields not shared with the four-pair set.
            isHover1 = CheckMainFrameHover(MainFrameB5, ref isMainDragEnter5);
            if (isHover1)
                return isHover1;

            isHover1 = CheckMainFrameHover(SubMainFrameB5, ref isSubDragEnter5);
            return isHover1;

        }

        private bool IsHoverDisplayFrame1to6()
        {
            // Counts 6 to 8 extend the five-pair B chain one pair at a time, keeping the earlier
            // pairs first in the order.
            bool isHover1 = IsHoverDisplayFrame1to5();
            if (isHover1)
                return isHover1;

            isHover1 = CheckMainFrameHover(MainFrameB6, ref isMainDragEnter6);
            if (isHover1)
                return isHover1;

            isHover1 = CheckMainFrameHover(SubMainFrameB6, ref isSubDragEnter6);
            return isHover1;

        }

        private bool IsHoverDisplayFrame1to7()
        {
            bool isHover1 = IsHoverDisplayFrame1to6();
            if (isHover1)
                return isHover1;

            isHover1 = CheckMainFrameHover(MainFrameB7, ref isMainDragEnter7);
            if (isHover1)
                return isHover1;

            isHover1 = CheckMainFrameHover(SubMainFrameB7, ref isSubDragEnter7);
            return isHover1;
        }

        private bool IsHoverDisplayFrame1to8()
        {
            bool isHover1 = IsHoverDisplayFrame1to7();
            if (isHover1)
                return isHover1;

            isHover1 = CheckMainFrameHover(MainFrameB8, ref isMainDragEnter8);
            if (isHover1)
                return isHover1;

            isHover1 = CheckMainFrameHover(SubMainFrameB8, ref isSubDragEnter8);
            return isHover1;
        }

        /// <summary>
        /// Maps a layout index to the control-frame regions of that layout. Indexes 1 to 6 check
        /// two regions, 7 to 12 check three, and 13 checks four. Any other index checks nothing and
        /// returns false.
        /// </summary>
        private bool CheckAllControlFramesHoverStatus(uint index)
        {
            bool isHover = false;
            switch (index)
            {
                case 1:
                    isHover = IsMouseHoverControlFrame_Horizontal_Half();
                    break;
                case 2:
                    isHover = IsMouseHoverControlFrame_Vertical_Half();
                    break;
                case 3:
                    isHover = IsMouseHoverControlFrame_Vertical_Half_L();
                    break;
                case 4:
                    isHover = IsMouseHoverControlFrame_Vertical_Half_R();
                    break;
                case 5:
                    isHover = IsMouseHoverControlFrame_Horizontal_Half_T();
                    break;
                case 6:
                    isHover = IsMouseHoverControlFrame_Horizontal_Half_D();
                    break;
                case 7:
                    isHover = IsMouseHoverControlFrame_Trisection_R();
                    break;
                case 8:
                    isHover = IsMouseHoverControlFrame_Trisection_L();
                    break;
                case 9:
                    isHover = IsMouseHoverControlFrame_Trisection_T();
                    break;
                case 10:
                    isHover = IsMouseHoverControlFrame_Trisection_D();
                    break;
                case 11:
                    isHover = IsMouseHoverControlFrame_Horizontal_Trisection();
                    break;
                case 12:
                    isHover = IsMouseHoverControlFrame_Vertical_Trisection();
                    break;
                case 13:
                    isHover = IsMouseHoverControlFrame_Quarter();
                    break;
                default:
                    break;
            }
            return isHover;
        }

        /// <summary>
        /// Applies the same state machine as the main-frame branch of CheckMainFrameHover to every
        /// control frame, dispatching to ControlFrame_Enter, ControlFrame_Up and
        /// ControlFrame_Leave. Enter fires on the first hover, Up fires while the cursor is still
        /// over the frame with no drag in progress, and Leave fires once the cursor has gone after
        /// an Enter. A null button never counts as hovered, because IsMouseHoverButton returns
        /// false for it.
        /// </summary>
        private bool CheckControlFrameHover(Button button, ref bool isEnter)
        {
            try
            {
                bool isHover = false;
                bool m_isEnter = isEnter;
                Button test = null;
                if (button != null)
                {
                    test = button;
                }

                isHover = IsMouseHoverButton(test);
                if (isHover)
                {
                    // The method returns right after Enter, so Enter and Up never fire in the same
                    // call.
                    if (!m_isEnter)
                    {
                        ControlFrame_Enter(test, null);
                        SetAllDragFlag(false);
                        m_isEnter = true;
                        isEnter = m_isEnter;
                        return isHover;
                    }

                    // Up requires that an earlier call already sent Enter. Clearing the flag means
                    // the next hovered call starts with a fresh Enter.
                    if (m_isEnter && !mouseHook.IsMouseDraging)
                    {
                        ControlFrame_Up(test, null);
                        m_isEnter = false;
                        isEnter = m_isEnter;
                    }
                }
                else
                {
                    if (m_isEnter)
                    {
                        ControlFrame_Leave(test, null);
                        m_isEnter = false;
                        isEnter = m_isEnter;
                    }
                }
                return isHover;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Checks the two regions in order and returns on the first hit. The second region is
        /// processed, including its Leave, only when the cursor is not over the first.
        /// </summary>
        private bool IsMouseHoverControlFrame_Horizontal_Half()
        {
            bool isHoverUp = false;
            bool isHoverDown = false;


            isHoverUp = CheckControlFrameHover(this.ControlFrameHU, ref isMainDragEnterHU);

            if (isHoverUp)
                return isHoverUp;

            isHoverDown = CheckControlFrameHover(this.ControlFrameHD, ref isMainDragEnterHD);

            return isHoverDown;

        }

        private bool IsMouseHoverControlFrame_Vertical_Half()
        {
            bool isHoverLeft = false;
            bool isHoverRight = false;

            isHoverLeft = CheckControlFrameHover(this.ControlFrameVL, ref isMainDragEnterVL);

            if (isHoverLeft)
                return isHoverLeft;

            isHoverRight = CheckControlFrameHover(this.ControlFrameVR, ref isMainDragEnterVR);

            return isHoverRight;

        }

        private bool IsMouseHoverControlFrame_Vertical_Half_L()
        {
            bool isHoverLeft = false;
            bool isHoverRight = false;

            isHoverLeft = CheckControlFrameHover(this.ControlFrameVLL, ref isMainDragEnterVLL);

            if (isHoverLeft)
                return isHoverLeft;

            isHoverRight = CheckControlFrameHover(this.ControlFrameVLR, ref isMainDragEnterVLR);

            return isHoverRight;

        }

        private bool IsMouseHoverControlFrame_Vertical_Half_R()
        {
            bool isHoverLeft = false;
            bool isHoverRight = false;

            isHoverLeft = CheckControlFrameHover(this.ControlFrameVRL, ref isMainDragEnterVRL);

            if (isHoverLeft)
                return isHoverLeft;

            isHoverRight = CheckControlFrameHover(this.ControlFrameVRR, ref isMainDragEnterVRR);

            return isHoverRight;

        }

        private bool IsMouseHoverControlFrame_Horizontal_Half_T()
        {
            bool isHoverUp = false;
            bool isHoverDown = false;

            isHoverUp = CheckControlFrameHover(this.ControlFrameHUU, ref isMainDragEnterHUU);

            if (isHoverUp)
                return isHoverUp;

            isHoverDown = CheckControlFrameHover(this.ControlFrameHUD, ref isMainDragEnterHUD);

            return isHoverDown;

        }

        private bool IsMouseHoverControlFrame_Horizontal_Half_D()
        {
            bool isHoverUp = false;
            bool isHoverDown = false;

            isHoverUp = CheckControlFrameHover(this.ControlFrameHDU, ref isMainDragEnterHDU);

            if (isHoverUp)
                return isHoverUp;

            isHoverDown = CheckControlFrameHover(this.ControlFrameHDD, ref isMainDragEnterHDD);

            return isHoverDown;

        }

        /// <summary>
        /// Three regions are checked in order, and the first hit wins. The later regions keep their
        /// flags unchanged while an earlier one is hovered.
        /// </summary>
        private bool IsMouseHoverControlFrame_Trisection_R()
        {
            bool isHover1 = false;

            isHover1 = CheckControlFrameHover(this.ControlFrameVR3LU, ref isMainDragEnterVR3LU);

            if (isHover1)
                return isHover1;

            isHover1 = CheckControlFrameHover(this.ControlFrameVR3LD, ref isMainDragEnterVR3LD);

            if (isHover1)
                return isHover1;

            isHover1 = CheckControlFrameHover(this.ControlFrameVR3R, ref isMainDragEnterVR3R);

            return isHover1;
        }

        private bool IsMouseHoverControlFrame_Trisection_L()
        {
            bool isHover1 = false;

            isHover1 = CheckControlFrameHover(this.ControlFrameVL3L, ref isMainDragEnterVL3L);

            if (isHover1)
                return isHover1;

            isHover1 = CheckControlFrameHover(this.ControlFrameVL3RU, ref isMainDragEnterVL3RU);

            if (isHover1)
                return isHover1;

            isHover1 = CheckControlFrameHover(this.ControlFrameVL3RD, ref isMainDragEnterVL3RD);

            return isHover1;
        }

        private bool IsMouseHoverControlFrame_Trisection_T()
        {
            bool isHover1 = false;

            isHover1 = CheckControlFrameHover(this.ControlFrameHU3U, ref isMainDragEnterHU3U);

            if (isHover1)
                return isHover1;

            isHover1 = CheckControlFrameHover(this.ControlFrameHU3DL, ref isMainDragEnterHU3DL);

            if (isHover1)
                return isHover1;

            isHover1 = CheckControlFrameHover(this.ControlFrameHU3DR, ref isMainDragEnterHU3DR);

            return isHover1;
        }

        private bool IsMouseHoverControlFrame_Trisection_D()
        {
            bool isHover1 = false;

            isHover1 = CheckControlFrameHover(this.ControlFrameHD3UL, ref isMainDragEnterHD3UL);

            if (isHover1)
                return isHover1;

            isHover1 = CheckControlFrameHover(this.ControlFrameHD3UR, ref isMainDragEnterHD3UR);

            if (isHover1)
                return isHover1;

            isHover1 = CheckControlFrameHover(this.ControlFrameHD3D, ref isMainDragEnterHD3D);

            return isHover1;
        }

        /// <summary>
        /// The order is fixed, so if two region bounds overlap, the region checked first takes the
        /// hover.
        /// </summary>
        private bool IsMouseHoverControlFrame_Horizontal_Trisection()
        {
            bool isHover1 = false;

            isHover1 = CheckControlFrameHover(this.ControlFrameV3L, ref isMainDragEnterV3L);

            if (isHover1)
                return isHover1;

            isHover1 = CheckControlFrameHover(this.ControlFrameV3M, ref isMainDragEnterV3M);

            if (isHover1)
                return isHover1;

            isHover1 = CheckControlFrameHover(this.ControlFrameV3R, ref isMainDragEnterV3R);

            return isHover1;

        }

        private bool IsMouseHoverControlFrame_Vertical_Trisection()
        {
            bool isHover1 = false;

            isHover1 = CheckControlFrameHover(this.ControlFrameH3U, ref isMainDragEnterH3U);

            if (isHover1)
                return isHover1;

            isHover1 = CheckControlFrameHover(this.ControlFrameH3M, ref isMainDragEnterH3M);

            if (isHover1)
                return isHover1;

            isHover1 = CheckControlFrameHover(this.ControlFrameH3D, ref isMainDragEnterH3D);

            return isHover1;

        }

        /// <summary>
        /// Four regions are checked in fixed order, with the same first-hit rule as the two- and
        /// three-region layouts.
        /// </summary>
        private bool IsMouseHoverControlFrame_Quarter()
        {
            bool isHover1 = false;

            isHover1 = CheckControlFrameHover(this.ControlFrameHV4LU, ref isMainDragEnterHV4LU);

            if (isHover1)
                return isHover1;

            isHover1 = CheckControlFrameHover(this.ControlFrameHV4LD, ref isMainDragEnterHV4LD);

            if (isHover1)
                return isHover1;

            isHover1 = CheckControlFrameHover(this.ControlFrameHV4RU, ref isMainDragEnterHV4RU);

            if (isHover1)
                return isHover1;

            isHover1 = CheckControlFrameHover(this.ControlFrameHV4RD, ref isMainDragEnterHV4RD);

            return isHover1;

        }

        /// <summary>
        /// Moves and resizes the native window hWnd through WindowController, disabling the window
        /// around each move. It then pauses 50 ms, blocking the calling thread, and reads back the
        /// window rectangle. If left and top both landed within positionTolerance of the target,
        /// the same move is applied a second time; if either is further off, it is not repeated.
        /// Example: a target of (1920, 0) with a read-back of (1925, 4) runs the move again, while
        /// a read-back of (0, 0) skips it. The usage event is sent in both cases.
        /// </summary>
        public void SetWindowPositionAndSize(IntPtr hWnd, int x, int y, int width, int height)
        {
            // This tolerance is applied to left and top separately, each compared on its own
            // against the requested coordinate.
            int positionTolerance = 10; // ?Ҽ?????l??int
            // 1. ?????氼???
            WindowController.EnableWindow(hWnd, false);
            // 2. ?ާ????m?M?j?p
            WindowController.MoveWindow(hWnd, x, y, width, height, true);
            // 3. ?_?B?????
            WindowController.EnableWindow(hWnd, true);
            // 4. ??q???ͭ????
            System.Threading.Thread.Sleep(50);

            // 5. ?چ???????O?_?????T
            WindowStructures.RECT actualRect;
            // Only the position is compared. The width and height of the read-back rectangle are
            // not checked.
            WindowController.GetWindowRect(hWnd, out actualRect);

            // ???s???(?ҿ?@?w?ҿ??)
            if (Math.Abs(actualRect.Left - x) <= positionTolerance &&
                Math.Abs(actualRect.Top - y) <= positionTolerance)
            {
                // The second pass repeats the first move with the same arguments, again between
                // disabling and re-enabling the window.
                WindowController.EnableWindow(hWnd, false);
                WindowController.MoveWindow(
                    hWnd,
                    x,
                    y,
                    width,
                    height,
                    true);
                WindowController.EnableWindow(hWnd, true);
            }

            // ?????????O?G?e
            SendMultiFrameExecuteCloudEvent();
        }

        /// <summary>
        /// Sends the usage count at most once per date string. The last date is kept in
        /// UserVariables.UUploadMultiFrameFDate, a null stored value is normalized first, and the
        /// new date is stored before the event goes out. Example: the first call on a given date
        /// stores that date and sends a count of 1. Later calls with the same date send nothing.
        /// The first call after GetNowDateString returns a different value sends again.
        /// </summary>
        private void SendMultiFrameExecuteCloudEvent()
        {
            string date = Utils.GetNowDateString();
            if (UserVariables.UUploadMultiFrameFDate == null)
            {
                UserVariables.UUploadMultiFrameFDate = "";
            }
            if (UserVariables.UUploadMultiFrameFDate != date)
            {
                UserVariables.UUploadMultiFrameFDate = date;
                // The event is counted under the month date type, with a value of 1 and two empty
                // extra fields.
                appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries,
                    CloudEventName.CloudEventModelName, "MultiFrame execute",
                    "", "", 1);
            }
        }

        /// <summary>
        /// Returns the window's Left and Top, in WPF device-independent units, packed into a Point.
        /// </summary>
        private Point GetWindowLocation()
        {
            // ?????ثe???֦??y?СA?ھڧA???\?۰ʽվ?
            return new Point(this.Left, this.Top);
        }

        /// <summary>
        /// Width goes into X and Height into Y, so the result is a size carried in a Point, not a
        /// position.
        /// </summary>
        private Point GetWindowSize()
        {
            // ?????ثe???֦??j?p
            return new Point(this.Width, this.Height);
        }

        /// <summary>
        /// Places the control-frame page border using the same threshold of 5 that the frame reset
        /// and hover chains apply to their counts. Below 5 the top margin is 112, and otherwise it
        /// is 325. The left margin stays 2 in both cases.
        /// </summary>
        private void SetControlFramePageBorderPosition(uint deviceCnt)
        {
            if (deviceCnt < 5)
            {
                FramePageBorder.Margin = new System.Windows.Thickness(2, 112, 0, 0);
            }
            else
            {
                FramePageBorder.Margin = new System.Windows.Thickness(2, 325, 0, 0);
            }
        }

        #region -- Button Event --

        /// <summary>
        /// Routes an Enter to the callback of the frame named by the sender. The event args are
        /// never read, which is why the hover checks can pass null. Senders that are not a Button,
        /// and names not listed, do nothing.
        /// </summary>
        private void Mouse_Enter(object sender, MouseEventArgs e)
        {
            // ?ഫ sender ?? Button ?ﶵ
            if (sender is Button clickedButton)
            {
                // ?ھڦ^?Ш??????i?ϧ??ʧ@
                switch (clickedButton.Name)
                {
                    // The first pair has no number in its name but maps to the callbacks ending in
                    // 1.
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
                        CallBackSubMainFrameB1(Behavior.Enter);
                        break;
                    case "MainFrameB2":
                        CallBackMainFrameB2(Behavior.Enter);
                        break;
                    case "SubMainFrameB2":
                        CallBackSubMainFrameB2(Behavior.Enter);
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
        /// Mirrors Mouse_Enter, sending Behavior.Leave for the same 24 names: the main and Sub
        /// frames of both sets.
        /// </summary>
        private void Mouse_Leave(object sender, MouseEventArgs e)
        {
            // ?ഫ sender ?? Button ?ﶵ
            if (sender is Button clickedButton)
            {
                // ?ھڦ^?Ш??????i?Ϩ??_?ʧ@
                switch (clickedButton.Name)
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
                        CallBackSubMainFrameB1(Behavior.Leave);
                        break;
                    case "MainFrameB2":
                        CallBackMainFrameB2(Behavior.Leave);
                        break;
                    case "SubMainFrameB2":
                        CallBackSubMainFrameB2(Behavior.Leave);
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
        /// Sends Behavior.Up for the twelve main frames only. Sub frames have no case here, which
        /// matches CheckMainFrameHover never raising Up for them.
        /// </summary>
        private void Mouse_Up(object sender, MouseButtonEventArgs e)
        {
            // ?ഫ sender ?? Button ?ﶵ
            if (sender is Button clickedButton)
            {
                // ?ھڦ^?Ш??????i?ϧ??ʧ@
                switch (clickedButton.Name)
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


        #endregion -- Button Event --

    }
}
