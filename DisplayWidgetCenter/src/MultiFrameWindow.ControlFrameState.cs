/*
 * Hides, shows and positions a fixed set of thirteen bordered control frames, resets two families
 * of boolean drag flags in bulk, and switches the window's main-frame layout to match a display
 * count. SetControlFramePositionByIndex only ever makes its chosen frame visible and never hides
 * any other frame. A caller that wants only some frames showing therefore has to run
 * SetAllControlFrameDisable first and then position each wanted frame. The two flag setters write
 * the window's drag fields with one value, so neither family keeps a stale value after a bulk
 * reset. SetMainFrameStyleByDisplayCount is the only method here that sends its work through the
 * window's Dispatcher. The frame and flag methods touch WPF elements or fields directly, so they
 * must be called on the UI thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Interop;
using DisplayIpc;
using DisplayWidgetCenter;

namespace DisplayWidgetCenter
{
    public partial class MultiFrameWindow : Window
    {
        /// <summary>
        /// Sets all thirteen control frame borders to Hidden rather than Collapsed, so each keeps
        /// its layout space while invisible. Margins are left as they are, so a frame shown again
        /// later without a new position reappears where it was last placed. It uses no dispatcher,
        /// so a call from a non-UI thread fails on the first element access.
        /// </summary>
        private void SetAllControlFrameDisable()
        {
            // Every border from 1 to 13 is listed here, matching the cases handled by
            // SetControlFramePositionByIndex. A frame added to one method needs adding to the
            // other.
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

        /// <summary>
        /// Picks one of thirteen control frame borders by index (1 to 13), makes it visible and
        /// places it in one of three horizontal slots by position (1 to 3). The slots are left
        /// margins 8, 144 and 280, all with top margin 8, so neighbouring slots are 136 units
        /// apart. For example, index 4 with position 2 shows ControlFrameBorder4 with Margin (144,
        /// 8, 0, 0). Nothing stops two indices from being given the same position, in which case
        /// their frames share one margin and overlap.
        /// </summary>
        private void SetControlFramePositionByIndex(uint index, uint position)
        {
            // The uint index is compared against the integer case labels 1 to 13. Any other value,
            // including 0, reaches the default case.
            switch (index)
            {
                case 1:
                    // Visibility is set before the position is checked. A position outside 1 to 3,
                    // such as 0 or 4, still shows the frame but leaves its margin unchanged from
                    // whatever it held before.
                    ControlFrameBorder1.Visibility = Visibility.Visible;
                    {
                        // Thickness takes left, top, right, bottom. Only left changes between
                        // slots, so all three slots sit on the same row at top 8.
                        if (1 == position)
                        {
                            ControlFrameBorder1.Margin = new Thickness(8, 8, 0, 0);
                        }
                        else if (2 == position)
                        {
                            // The second slot is 8 + 136 = 144.
                            ControlFrameBorder1.Margin = new Thickness(144, 8, 0, 0);
                        }
                        else if (3 == position)
                        {
                            // The third slot is 144 + 136 = 280. No fourth slot exists, so
                            // position 4 keeps the previous margin.
                            ControlFrameBorder1.Margin = new Thickness(280, 8, 0, 0);
                        }
                    }
                    // Each case ends with break because C# does not allow falling through into the
                    // next case.
                    break;

                case 2:
                    ControlFrameBorder2.Visibility = Visibility.Visible;
                    {
                        if (1 == position)
                        {
                            ControlFrameBorder2.Margin = new Thickness(8, 8, 0, 0);
                        }
                        else if (2 == position)
                        {
                            ControlFrameBorder2.Margin = new Thickness(144, 8, 0, 0);
                        }
                        else if (3 == position)
                        {
                            ControlFrameBorder2.Margin = new Thickness(280, 8, 0, 0);
                        }
                    }
                    break;

                case 3:
                    // Cases 2 to 13 repeat case 1 exactly, changing only which border they target.
                    // A change to the slot margins has to be made in all thirteen cases to keep
                    // the frames aligned.
                    ControlFrameBorder3.Visibility = Visibility.Visible;
                    {
                        if (1 == position)
                        {
                            ControlFrameBorder3.Margin = new Thickness(8, 8, 0, 0);
                        }
                        else if (2 == position)
                        {
                            ControlFrameBorder3.Margin = new Thickness(144, 8, 0, 0);
                        }
                        else if (3 == position)
                        {
                            ControlFrameBorder3.Margin = new Thickness(280, 8, 0, 0);
                        }
                    }
                    break;

                case 4:
                    ControlFrameBorder4.Visibility = Visibility.Visible;
                    {
                        if (1 == position)
                        {
                            ControlFrameBorder4.Margin = new Thickness(8, 8, 0, 0);
                        }
                        else if (2 == position)
                        {
                            ControlFrameBorder4.Margin = new Thickness(144, 8, 0, 0);
                        }
                        else if (3 == position)
                        {
                            ControlFrameBorder4.Margin = new Thickness(280, 8, 0, 0);
                        }
                    }
                    break;

                case 5:
                    // For index 5 with position 3, ControlFrameBorder5 becomes visible at Margin
                    // (280, 8, 0, 0).
                    ControlFrameBorder5.Visibility = Visibility.Visible;
                    {
                        if (1 == position)
                        {
                            ControlFrameBorder5.Margin = new Thickness(8, 8, 0, 0);
                        }
                        else if (2 == position)
                        {
                            ControlFrameBorder5.Margin = new Thickness(144, 8, 0, 0);
                        }
                        else if (3 == position)
                        {
                            ControlFrameBorder5.Margin = new Thickness(280, 8, 0, 0);
                        }
                    }
                    break;

                case 6:
                    ControlFrameBorder6.Visibility = Visibility.Visible;
                    {
                        if (1 == position)
                        {
                            ControlFrameBorder6.Margin = new Thickness(8, 8, 0, 0);
                        }
                        else if (2 == position)
                        {
                            ControlFrameBorder6.Margin = new Thickness(144, 8, 0, 0);
                        }
                        else if (3 == position)
                        {
                            ControlFrameBorder6.Margin = new Thickness(280, 8, 0, 0);
                        }
                    }
                    break;

                case 7:
                    ControlFrameBorder7.Visibility = Visibility.Visible;
                    {
                        if (1 == position)
                        {
                            ControlFrameBorder7.Margin = new Thickness(8, 8, 0, 0);
                        }
                        else if (2 == position)
                        {
                            ControlFrameBorder7.Margin = new Thickness(144, 8, 0, 0);
                        }
                        else if (3 == position)
                        {
                            ControlFrameBorder7.Margin = new Thickness(280, 8, 0, 0);
                        }
                    }
                    break;

                case 8:
                    // The plain 1/2/3 position checks mean the second branch runs only when
                    // position is exactly 2, and the same holds for 3.
                    ControlFrameBorder8.Visibility = Visibility.Visible;
                    {
                        if (1 == position)
                        {
                            ControlFrameBorder8.Margin = new Thickness(8, 8, 0, 0);
                        }
                        else if (2 == position)
                        {
                            ControlFrameBorder8.Margin = new Thickness(144, 8, 0, 0);
                        }
                        else if (3 == position)
                        {
                            ControlFrameBorder8.Margin = new Thickness(280, 8, 0, 0);
                        }
                    }
                    break;

                case 9:
                    ControlFrameBorder9.Visibility = Visibility.Visible;
                    {
                        if (1 == position)
                        {
                            ControlFrameBorder9.Margin = new Thickness(8, 8, 0, 0);
                        }
                        else if (2 == position)
                        {
                            ControlFrameBorder9.Margin = new Thickness(144, 8, 0, 0);
                        }
                        else if (3 == position)
                        {
                            ControlFrameBorder9.Margin = new Thickness(280, 8, 0, 0);
                        }
                    }
                    break;

                case 10:
                    ControlFrameBorder10.Visibility = Visibility.Visible;
                    {
                        if (1 == position)
                        {
                            ControlFrameBorder10.Margin = new Thickness(8, 8, 0, 0);
                        }
                        else if (2 == position)
                        {
                            ControlFrameBorder10.Margin = new Thickness(144, 8, 0, 0);
                        }
                        else if (3 == position)
                        {
                            ControlFrameBorder10.Margin = new Thickness(280, 8, 0, 0);
                        }
                    }
                    break;

                case 11:
                    // The same three slot margins apply here. Frames with different indices placed
                    // at the same position end up on top of one another.
                    ControlFrameBorder11.Visibility = Visibility.Visible;
                    {
                        if (1 == position)
                        {
                            ControlFrameBorder11.Margin = new Thickness(8, 8, 0, 0);
                        }
                        else if (2 == position)
                        {
                            ControlFrameBorder11.Margin = new Thickness(144, 8, 0, 0);
                        }
                        else if (3 == position)
                        {
                            ControlFrameBorder11.Margin = new Thickness(280, 8, 0, 0);
                        }
                    }
                    break;

                case 12:
                    ControlFrameBorder12.Visibility = Visibility.Visible;
                    {
                        if (1 == position)
                        {
                            ControlFrameBorder12.Margin = new Thickness(8, 8, 0, 0);
                        }
                        else if (2 == position)
                        {
                            ControlFrameBorder12.Margin = new Thickness(144, 8, 0, 0);
                        }
                        else if (3 == position)
                        {
                            ControlFrameBorder12.Margin = new Thickness(280, 8, 0, 0);
                        }
                    }
                    break;

                case 13:
                    // 13 is the highest index handled. Index 14 or above falls to the default case
                    // and changes nothing.
                    ControlFrameBorder13.Visibility = Visibility.Visible;
                    {
                        if (1 == position)
                        {
                            ControlFrameBorder13.Margin = new Thickness(8, 8, 0, 0);
                        }
                        else if (2 == position)
                        {
                            ControlFrameBorder13.Margin = new Thickness(144, 8, 0, 0);
                        }
                        else if (3 == position)
                        {
                            ControlFrameBorder13.Margin = new Thickness(280, 8, 0, 0);
                        }
                    }
                    break;

                // An index outside 1 to 13 is ignored silently. It neither shows a frame nor hides
                // the others, and it raises no error.
                default:
                    break;
            }
        }

        /// <summary>
        /// 设置当前是否正在拖拽标志为Enable
        /// </summary>
        public void SetMouseDraggingFlagEnable(bool isEnable)
        {
            // Only forwards the value to mouseHook.IsMouseDragging. This window keeps no drag state
            // of its own here.
            mouseHook.IsMouseDragging = isEnable;
        }

        /// <summary>
        /// Writes one value to all sixteen main/sub drag-enter flags, which come in eight pairs.
        /// The first pair has no numeric suffix, and the rest run from 2 to 8. It does not touch
        /// the control-frame flags written by SetAllControlFrameDragFlag, so clearing every drag
        /// flag takes calls to both methods.
        /// </summary>
        private void SetAllMainSubDragFlag(bool isEnable)
        {
            // The unsuffixed pair is the first of the eight and is set like the others.
            isMainDragEnter = isEnable;
            isSubDragEnter = isEnable;

            isMainDragEnter2 = isEnable;
            isSubDragEnter2 = isEnable;

            isMainDragEnter3 = isEnable;
            isSubDragEnter3 = isEnable;

            isMainDragEnter4 = isEnable;
            isSubDragEnter4 = isEnable;

            isMainDragEnter5 = isEnable;
            isSubDragEnter5 = isEnable;

            isMainDragEnter6 = isEnable;
            isSubDragEnter6 = isEnable;

            isMainDragEnter7 = isEnable;
            isSubDragEnter7 = isEnable;

            isMainDragEnter8 = isEnable;
            // A new main/sub pair added to the window needs a line here too. Without it, that pair
            // would keep its old value through a bulk set.
            isSubDragEnter8 = isEnable;
        }

        /// <summary>
        /// Writes one value to all thirty-four isMainDragEnter flags that carry letter or digit
        /// suffixes. None of the main/sub pairs handled by SetAllMainSubDragFlag is among them.
        /// Every flag gets the same value, whatever its suffix.
        /// </summary>
        private void SetAllControlFrameDragFlag(bool isEnable)
        {
            isMainDragEnterHU = isEnable;
            isMainDragEnterHD = isEnable;
            isMainDragEnterVL = isEnable;
            isMainDragEnterVR = isEnable;
            isMainDragEnterVLL = isEnable;
            isMainDragEnterVLR = isEnable;
            isMainDragEnterVRL = isEnable;
            isMainDragEnterVRR = isEnable;
            isMainDragEnterHUU = isEnable;
            isMainDragEnterHUD = isEnable;
            isMainDragEnterHDU = isEnable;
            isMainDragEnterHDD = isEnable;
            // Flags with 3 or 4 in their suffix are assigned in the same pass as the others. None
            // is skipped or given a different value.
            isMainDragEnterVR3LU = isEnable;
            isMainDragEnterVR3LD = isEnable;
            isMainDragEnterVR3R = isEnable;
            isMainDragEnterVL3L = isEnable;
            isMainDragEnterVL3RU = isEnable;
            isMainDragEnterVL3RD = isEnable;
            isMainDragEnterHU3U = isEnable;
            isMainDragEnterHU3DL = isEnable;
            isMainDragEnterHU3DR = isEnable;
            isMainDragEnterHD3UL = isEnable;
            isMainDragEnterHD3UR = isEnable;
            isMainDragEnterHD3D = isEnable;
            isMainDragEnterV3L = isEnable;
            isMainDragEnterV3M = isEnable;
            isMainDragEnterV3R = isEnable;
            isMainDragEnterH3U = isEnable;
            isMainDragEnterH3M = isEnable;
            isMainDragEnterH3D = isEnable;
            isMainDragEnterHV4LU = isEnable;
            isMainDragEnterHV4LD = isEnable;
            isMainDragEnterHV4RU = isEnable;
            // A new flag of this kind added to the window needs a line here too. Without it, that
            // flag would keep its previous value after a bulk reset.
            isMainDragEnterHV4RD = isEnable;
        }

        /// <summary>
        /// 根据显示设备数量情况设置主机选择框体样式
        /// </summary>
        private void SetMainFrameStyleByDisplayCount(uint count)
        {
            // The lambda captures count, and Dispatcher.Invoke below runs the whole layout change
            // on the window's UI thread. Every element access inside therefore happens on that
            // thread, whichever thread called the method.
            Action action = () =>
            {
                // Both device grids are hidden first, and exactly one is shown again below. The
                // branches cover every uint value (up to 1, then 2, 3, 4, 5, 6, 7, and 8 or more),
                // so one branch always runs.
                MainDeviceGridA.Visibility = Visibility.Hidden;
                MainDeviceGridB.Visibility = Visibility.Hidden;
                // Only the border set for the layout about to be used is reset. Counts below 5
                // reset the four A borders, and 5 or more reset the eight B borders. For count 3,
                // all four A borders are hidden and three are shown again, which leaves
                // MainFrameBorder4 hidden. The other set's borders keep whatever visibility they
                // had.
                if (count < 5)
                {
                    MainFrameBorder.Visibility = Visibility.Hidden;
                    MainFrameBorder2.Visibility = Visibility.Hidden;
                    MainFrameBorder3.Visibility = Visibility.Hidden;
                    MainFrameBorder4.Visibility = Visibility.Hidden;
                }
                else
                {
                    MainFrameBorderB.Visibility = Visibility.Hidden;
                    MainFrameBorderB2.Visibility = Visibility.Hidden;
                    MainFrameBorderB3.Visibility = Visibility.Hidden;
                    MainFrameBorderB4.Visibility = Visibility.Hidden;
                    MainFrameBorderB5.Visibility = Visibility.Hidden;
                    MainFrameBorderB6.Visibility = Visibility.Hidden;
                    MainFrameBorderB7.Visibility = Visibility.Hidden;
                    MainFrameBorderB8.Visibility = Visibility.Hidden;
                }

                // A count of 0 takes this branch as well, so zero devices gives the same
                // single-frame A layout as one device.
                if (count <= 1)
                {
                    MainDeviceGridA.Visibility = Visibility.Visible;
                    MainFrameBorder.Visibility = Visibility.Visible;

                    // A missing resource key makes the ResourceDictionary indexer return null, and
                    // setting that as the style clears the button's style without throwing.
                    MainFrame.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameA"]);
                    SubMainFrame.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameA"]);
                }
                else if (count == 2)
                {
                    // With two frames, the first gets the A1 styles and the last gets the A3
                    // styles, so no A2 style is used at this count.
                    MainDeviceGridA.Visibility = Visibility.Visible;
                    MainFrameBorder.Visibility = Visibility.Visible;
                    MainFrameBorder2.Visibility = Visibility.Visible;

                    MainFrame.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameA1"]);
                    SubMainFrame.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameA1"]);

                    MainFrame2.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameA3"]);
                    SubMainFrame2.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameA3"]);
                }
                else if (count == 3)
                {
                    // Three frames follow the pattern first A1, middle A2, last A3.
                    MainDeviceGridA.Visibility = Visibility.Visible;
                    MainFrameBorder.Visibility = Visibility.Visible;
                    MainFrameBorder2.Visibility = Visibility.Visible;
                    MainFrameBorder3.Visibility = Visibility.Visible;

                    // MainFrame always takes A1 once more than one frame is shown. Only a single
                    // frame uses the plain A style.
                    MainFrame.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameA1"]);
                    SubMainFrame.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameA1"]);

                    MainFrame2.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameA2"]);
                    SubMainFrame2.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameA2"]);

                    MainFrame3.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameA3"]);
                    SubMainFrame3.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameA3"]);
                }
                else if (count == 4)
                {
                    // Four frames use A1, A2, A2, A3, so both middle frames share the A2 styles.
                    MainDeviceGridA.Visibility = Visibility.Visible;
                    MainFrameBorder.Visibility = Visibility.Visible;
                    MainFrameBorder2.Visibility = Visibility.Visible;
                    MainFrameBorder3.Visibility = Visibility.Visible;
                    MainFrameBorder4.Visibility = Visibility.Visible;

                    MainFrame.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameA1"]);
                    SubMainFrame.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameA1"]);

                    MainFrame2.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameA2"]);
                    SubMainFrame2.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameA2"]);

                    MainFrame3.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameA2"]);
                    SubMainFrame3.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameA2"]);

                    MainFrame4.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameA3"]);
                    SubMainFrame4.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameA3"]);
                }
                else if (count == 5)
                {
                    // From five devices on, the layout switches to grid B and its B buttons. For
                    // five, the sub-frame styles run Up, Up1, Up1, Up2, then Down0 on the fifth.
                    MainDeviceGridB.Visibility = Visibility.Visible;
                    MainFrameBorderB.Visibility = Visibility.Visible;
                    MainFrameBorderB2.Visibility = Visibility.Visible;
                    MainFrameBorderB3.Visibility = Visibility.Visible;
                    MainFrameBorderB4.Visibility = Visibility.Visible;
                    MainFrameBorderB5.Visibility = Visibility.Visible;

                    MainFrameB1.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameB"]);
                    SubMainFrameB1.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameBUp"]);

                    MainFrameB2.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameB"]);
                    SubMainFrameB2.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameBUp1"]);

                    MainFrameB3.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameB"]);
                    SubMainFrameB3.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameBUp1"]);

                    // For counts 5 to 7, MainFrameB4 gets ButtonStyleMultiFrameB1, while the other
                    // main B buttons get ButtonStyleMultiFrameB.
                    MainFrameB4.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameB1"]);
                    SubMainFrameB4.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameBUp2"]);

                    MainFrameB5.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameB"]);
                    // Down0 is used only for count 5. At counts 6 and above, SubMainFrameB5 takes
                    // ButtonStyleMiniMultiFrameBDown instead.
                    SubMainFrameB5.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameBDown0"]);
                }
                else if (count == 6)
                {
                    // Six devices keep B1 to B4 as in the five-device layout. Their sub styles are
                    // Down for B5 and Down2 for B6, which is the last frame.
                    MainDeviceGridB.Visibility = Visibility.Visible;
                    MainFrameBorderB.Visibility = Visibility.Visible;
                    MainFrameBorderB2.Visibility = Visibility.Visible;
                    MainFrameBorderB3.Visibility = Visibility.Visible;
                    MainFrameBorderB4.Visibility = Visibility.Visible;
                    MainFrameBorderB5.Visibility = Visibility.Visible;
                    MainFrameBorderB6.Visibility = Visibility.Visible;

                    MainFrameB1.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameB"]);
                    SubMainFrameB1.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameBUp"]);

                    MainFrameB2.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameB"]);
                    SubMainFrameB2.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameBUp1"]);

                    MainFrameB3.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameB"]);
                    SubMainFrameB3.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameBUp1"]);

                    MainFrameB4.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameB1"]);
                    SubMainFrameB4.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameBUp2"]);

                    MainFrameB5.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameB"]);
                    SubMainFrameB5.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameBDown"]);

                    MainFrameB6.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameB"]);
                    // The last shown frame's sub style is Down2 at counts 6, 7 and 8 or more.
                    SubMainFrameB6.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameBDown2"]);
                }
                else if (count == 7)
                {
                    // Seven devices add B7, with sub styles Down, Down1 and Down2 on B5, B6 and
                    // B7.
                    MainDeviceGridB.Visibility = Visibility.Visible;
                    MainFrameBorderB.Visibility = Visibility.Visible;
                    MainFrameBorderB2.Visibility = Visibility.Visible;
                    MainFrameBorderB3.Visibility = Visibility.Visible;
                    MainFrameBorderB4.Visibility = Visibility.Visible;
                    MainFrameBorderB5.Visibility = Visibility.Visible;
                    MainFrameBorderB6.Visibility = Visibility.Visible;
                    MainFrameBorderB7.Visibility = Visibility.Visible;

                    MainFrameB1.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameB"]);
                    SubMainFrameB1.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameBUp"]);

                    MainFrameB2.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameB"]);
                    SubMainFrameB2.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameBUp1"]);

                    MainFrameB3.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameB"]);
                    SubMainFrameB3.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameBUp1"]);

                    MainFrameB4.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameB1"]);
                    SubMainFrameB4.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameBUp2"]);

                    MainFrameB5.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameB"]);
                    SubMainFrameB5.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameBDown"]);

                    MainFrameB6.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameB"]);
                    SubMainFrameB6.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameBDown1"]);

                    MainFrameB7.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameB"]);
                    SubMainFrameB7.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameBDown2"]);
                }
                else if (count >= 8)
                {
                    // Any count above 8 gets the same eight-frame layout as 8, since B8 is the
                    // last border handled.
                    MainDeviceGridB.Visibility = Visibility.Visible;
                    MainFrameBorderB.Visibility = Visibility.Visible;
                    MainFrameBorderB2.Visibility = Visibility.Visible;
                    MainFrameBorderB3.Visibility = Visibility.Visible;
                    MainFrameBorderB4.Visibility = Visibility.Visible;
                    MainFrameBorderB5.Visibility = Visibility.Visible;
                    MainFrameBorderB6.Visibility = Visibility.Visible;
                    MainFrameBorderB7.Visibility = Visibility.Visible;
                    MainFrameBorderB8.Visibility = Visibility.Visible;

                    MainFrameB1.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameB"]);
                    SubMainFrameB1.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameBUp"]);

                    MainFrameB2.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameB"]);
                    SubMainFrameB2.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameBUp1"]);

                    MainFrameB3.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameB"]);
                    SubMainFrameB3.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameBUp1"]);

                    // In this branch MainFrameB4 takes ButtonStyleMultiFrameB rather than the
                    // ButtonStyleMultiFrameB1 used for counts 5 to 7.
                    MainFrameB4.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameB"]);
                    SubMainFrameB4.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameBUp2"]);

                    MainFrameB5.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameB"]);
                    SubMainFrameB5.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameBDown"]);

                    MainFrameB6.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameB"]);
                    SubMainFrameB6.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameBDown1"]);

                    MainFrameB7.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameB"]);
                    // SubMainFrameB6 and SubMainFrameB7 both use Down1 here, so the Down1 style
                    // repeats on every frame between B5 and the last.
                    SubMainFrameB7.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameBDown1"]);

                    MainFrameB8.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameB"]);
                    SubMainFrameB8.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameBDown2"]);
                }
            };
            // Invoke is synchronous, so the caller waits until the layout change has finished
            // before SetMainFrameStyleByDisplayCount returns.
            this.Dispatcher.Invoke(action);
        }


    }
}
