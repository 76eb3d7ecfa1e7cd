/*
 * Sets up the layout of the window's frame controls. It places numbered control-frame borders into
 * one of three horizontal slots, sets a dragging flag on the mouseHook field, and resets sixteen
 * drag-enter flags together. It also switches the main device area between two grid layouts, A and
 * B, based on how many screens are spliced, and assigns each frame button a style from the
 * application resources. Only the display-count layout routine marshals its work through the
 * window's Dispatcher. The other routines touch controls or fields directly, so callers must
 * already be on the window's thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// MultiFrameWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MultiFrameWindow : Window
    {
        /// <summary>
        /// Makes the border selected by index (1 to 13) visible and moves it to one of three fixed
        /// slots. The slot is chosen by position 1, 2 or 3 and changes only the left margin; the
        /// top margin is always 8 and right and bottom are 0. For example, index 4 with position 2
        /// shows ControlFrameBorder4 with Margin (144, 8, 0, 0). This method only ever shows
        /// borders and never hides one, so a border stays visible until other code changes its
        /// Visibility.
        /// </summary>
        private void SetControlFramePositionByIndex(uint index, uint position)
        {
            // index is a uint, so negative values cannot occur. Only 1 to 13 match a case; 0 and
            // anything above 13 fall to default and change nothing.
            switch (index)
            {
                case 1:
                    // Visibility is set before position is checked. A position outside 1 to 3
                    // therefore still shows the border, but it keeps whatever Margin it had
                    // before.
                    ControlFrameBorder1.Visibility = Visibility.Visible;
                    if (position == 1)
                    {
                        // Slot 1 starts at left offset 8, the leftmost of the three.
                        ControlFrameBorder1.Margin = new Thickness(8, 8, 0, 0);
                    }
                    else if (position == 2)
                    {
                        // Slot 2 sits 136 further right than slot 1: 8 + 136 = 144.
                        ControlFrameBorder1.Margin = new Thickness(144, 8, 0, 0);
                    }
                    else if (position == 3)
                    {
                        // Slot 3 is another 136 to the right: 144 + 136 = 280. A new slot 4 would
                        // follow the same step at 416, if the layout has room.
                        ControlFrameBorder1.Margin = new Thickness(280, 8, 0, 0);
                    }
                    break;
                case 2:
                    // Every case from here on repeats the same three margins for its own border. A
                    // change to the slot offsets must be made in all thirteen cases, or borders
                    // will no longer line up.
                    ControlFrameBorder2.Visibility = Visibility.Visible;
                    if (position == 1)
                    {
                        ControlFrameBorder2.Margin = new Thickness(8, 8, 0, 0);
                    }
                    else if (position == 2)
                    {
                        ControlFrameBorder2.Margin = new Thickness(144, 8, 0, 0);
                    }
                    else if (position == 3)
                    {
                        ControlFrameBorder2.Margin = new Thickness(280, 8, 0, 0);
                    }
                    break;
                case 3:
                    ControlFrameBorder3.Visibility = Visibility.Visible;
                    if (position == 1)
                    {
                        ControlFrameBorder3.Margin = new Thickness(8, 8, 0, 0);
                    }
                    else if (position == 2)
                    {
                        ControlFrameBorder3.Margin = new Thickness(144, 8, 0, 0);
                    }
                    else if (position == 3)
                    {
                        ControlFrameBorder3.Margin = new Thickness(280, 8, 0, 0);
                    }
                    break;
                case 4:
                    ControlFrameBorder4.Visibility = Visibility.Visible;
                    if (position == 1)
                    {
                        ControlFrameBorder4.Margin = new Thickness(8, 8, 0, 0);
                    }
                    else if (position == 2)
                    {
                        ControlFrameBorder4.Margin = new Thickness(144, 8, 0, 0);
                    }
                    else if (position == 3)
                    {
                        ControlFrameBorder4.Margin = new Thickness(280, 8, 0, 0);
                    }
                    break;
                case 5:
                    ControlFrameBorder5.Visibility = Visibility.Visible;
                    if (position == 1)
                    {
                        ControlFrameBorder5.Margin = new Thickness(8, 8, 0, 0);
                    }
                    else if (position == 2)
                    {
                        ControlFrameBorder5.Margin = new Thickness(144, 8, 0, 0);
                    }
                    else if (position == 3)
                    {
                        ControlFrameBorder5.Margin = new Thickness(280, 8, 0, 0);
                    }
                    break;
                case 6:
                    ControlFrameBorder6.Visibility = Visibility.Visible;
                    if (position == 1)
                    {
                        ControlFrameBorder6.Margin = new Thickness(8, 8, 0, 0);
                    }
                    else if (position == 2)
                    {
                        ControlFrameBorder6.Margin = new Thickness(144, 8, 0, 0);
                    }
                    else if (position == 3)
                    {
                        ControlFrameBorder6.Margin = new Thickness(280, 8, 0, 0);
                    }
                    break;
                case 7:
                    ControlFrameBorder7.Visibility = Visibility.Visible;
                    if (position == 1)
                    {
                        ControlFrameBorder7.Margin = new Thickness(8, 8, 0, 0);
                    }
                    else if (position == 2)
                    {
                        ControlFrameBorder7.Margin = new Thickness(144, 8, 0, 0);
                    }
                    else if (position == 3)
                    {
                        ControlFrameBorder7.Margin = new Thickness(280, 8, 0, 0);
                    }
                    break;
                case 8:
                    ControlFrameBorder8.Visibility = Visibility.Visible;
                    if (position == 1)
                    {
                        ControlFrameBorder8.Margin = new Thickness(8, 8, 0, 0);
                    }
                    else if (position == 2)
                    {
                        ControlFrameBorder8.Margin = new Thickness(144, 8, 0, 0);
                    }
                    else if (position == 3)
                    {
                        ControlFrameBorder8.Margin = new Thickness(280, 8, 0, 0);
                    }
                    break;
                case 9:
                    ControlFrameBorder9.Visibility = Visibility.Visible;
                    if (position == 1)
                    {
                        ControlFrameBorder9.Margin = new Thickness(8, 8, 0, 0);
                    }
                    else if (position == 2)
                    {
                        ControlFrameBorder9.Margin = new Thickness(144, 8, 0, 0);
                    }
                    else if (position == 3)
                    {
                        ControlFrameBorder9.Margin = new Thickness(280, 8, 0, 0);
                    }
                    break;
                case 10:
                    ControlFrameBorder10.Visibility = Visibility.Visible;
                    if (position == 1)
                    {
                        ControlFrameBorder10.Margin = new Thickness(8, 8, 0, 0);
                    }
                    else if (position == 2)
                    {
                        ControlFrameBorder10.Margin = new Thickness(144, 8, 0, 0);
                    }
                    else if (position == 3)
                    {
                        ControlFrameBorder10.Margin = new Thickness(280, 8, 0, 0);
                    }
                    break;
                case 11:
                    ControlFrameBorder11.Visibility = Visibility.Visible;
                    if (position == 1)
                    {
                        ControlFrameBorder11.Margin = new Thickness(8, 8, 0, 0);
                    }
                    else if (position == 2)
                    {
                        ControlFrameBorder11.Margin = new Thickness(144, 8, 0, 0);
                    }
                    else if (position == 3)
                    {
                        ControlFrameBorder11.Margin = new Thickness(280, 8, 0, 0);
                    }
                    break;
                case 12:
                    ControlFrameBorder12.Visibility = Visibility.Visible;
                    if (position == 1)
                    {
                        ControlFrameBorder12.Margin = new Thickness(8, 8, 0, 0);
                    }
                    else if (position == 2)
                    {
                        ControlFrameBorder12.Margin = new Thickness(144, 8, 0, 0);
                    }
                    else if (position == 3)
                    {
                        ControlFrameBorder12.Margin = new Thickness(280, 8, 0, 0);
                    }
                    break;
                case 13:
                    // Index 13 is the highest border this method knows about. Supporting more
                    // borders needs another case, because default silently ignores the index.
                    ControlFrameBorder13.Visibility = Visibility.Visible;
                    if (position == 1)
                    {
                        ControlFrameBorder13.Margin = new Thickness(8, 8, 0, 0);
                    }
                    else if (position == 2)
                    {
                        ControlFrameBorder13.Margin = new Thickness(144, 8, 0, 0);
                    }
                    else if (position == 3)
                    {
                        ControlFrameBorder13.Margin = new Thickness(280, 8, 0, 0);
                    }
                    break;
                // Out-of-range indexes are ignored without any error. A caller that passes a wrong
                // index sees no visible change and gets no exception.
                default:
                    break;
            }
        }

        /// <summary>
        /// Copies isEnable into the IsMouseDraging property of the mouseHook field. Because the
        /// method is public, code outside the window can toggle it. mouseHook must be assigned
        /// before the first call, or the member access throws a NullReferenceException.
        /// </summary>
        public void SetMouseDragingFlagEnable(bool isEnable)
        {
            this.mouseHook.IsMouseDraging = isEnable;
        }

        /// <summary>
        /// Sets all sixteen drag-enter flags to one value. These are eight main/sub pairs: the
        /// unsuffixed pair plus pairs numbered 2 to 8. Passing false clears every pair in one call.
        /// A new pair of flags must be added here, or it keeps its old value when the others are
        /// reset.
        /// </summary>
        private void SetAllDragFlag(bool isEnable)
        {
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
            isSubDragEnter8 = isEnable;
        }

        /// <summary>
        /// 按照多屏拼接的屏幕数量进行界面的设置
        /// </summary>
        /// <param name="count">拼接盾屏的数量</param>
        private void SetMainFrameStyleByDisplayCount(uint count)
        {
            // The layout work is wrapped in an Action so it can run through the window's
            // Dispatcher. The controls are then updated on the thread that owns them, even when
            // this method is called from another thread.
            System.Action action = () =>
            {
                // Both device grids are hidden first, then exactly one is shown again. Grid A is
                // used when count is 4 or less, and grid B when count is 5 or more. Every uint
                // value lands in one of the branches below, so afterwards exactly one grid is
                // visible.
                this.MainDeviceGridA.Visibility = Visibility.Hidden;
                this.MainDeviceGridB.Visibility = Visibility.Hidden;

                // Only the border set for the layout about to be used is reset. Frames 1 to 4 are
                // reset for grid A, and frames B1 to B8 for grid B; the other set is left as it
                // was. The branch below then re-shows just the first count borders. For example,
                // count 3 shows borders 1 to 3 and leaves border 4 hidden.
                if (count < 5)
                {
                    this.MainFrameBorder.Visibility = Visibility.Hidden;
                    this.MainFrameBorder2.Visibility = Visibility.Hidden;
                    this.MainFrameBorder3.Visibility = Visibility.Hidden;
                    this.MainFrameBorder4.Visibility = Visibility.Hidden;
                }
                else
                {
                    this.MainFrameBorderB.Visibility = Visibility.Hidden;
                    this.MainFrameBorderB2.Visibility = Visibility.Hidden;
                    this.MainFrameBorderB3.Visibility = Visibility.Hidden;
                    this.MainFrameBorderB4.Visibility = Visibility.Hidden;
                    this.MainFrameBorderB5.Visibility = Visibility.Hidden;
                    this.MainFrameBorderB6.Visibility = Visibility.Hidden;
                    this.MainFrameBorderB7.Visibility = Visibility.Hidden;
                    this.MainFrameBorderB8.Visibility = Visibility.Hidden;
                }

                // A count of 0 is treated like 1: one frame using the plain A styles.
                // StyleProperty is the inherited FrameworkElement dependency property, so it
                // applies to these buttons as well as to the window.
                if (count <= 1)
                {
                    this.MainDeviceGridA.Visibility = Visibility.Visible;
                    this.MainFrameBorder.Visibility = Visibility.Visible;
                    MainFrame.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameA"]);
                    SubMainFrame.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameA"]);
                }
                else if (count == 2)
                {
                    // For two to four frames, the styles follow a fixed pattern. The first frame
                    // uses the A1 styles, the last uses A3, and any frames in between use A2. With
                    // count 2 there is no middle frame, so the result is just A1 then A3.
                    this.MainDeviceGridA.Visibility = Visibility.Visible;
                    this.MainFrameBorder.Visibility = Visibility.Visible;
                    this.MainFrameBorder2.Visibility = Visibility.Visible;
                    MainFrame.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameA1"]);
                    SubMainFrame.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameA1"]);
                    MainFrame2.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameA3"]);
                    SubMainFrame2.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameA3"]);
                }
                else if (count == 3)
                {
                    // With count 3 the sequence is A1, A2, A3. Each mini button gets the same
                    // suffix under the ButtonStyleMiniMultiFrame prefix as its main button.
                    this.MainDeviceGridA.Visibility = Visibility.Visible;
                    this.MainFrameBorder.Visibility = Visibility.Visible;
                    this.MainFrameBorder2.Visibility = Visibility.Visible;
                    this.MainFrameBorder3.Visibility = Visibility.Visible;
                    MainFrame.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameA1"]);
                    SubMainFrame.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameA1"]);
                    MainFrame2.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameA2"]);
                    SubMainFrame2.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameA2"]);
                    MainFrame3.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameA3"]);
                    SubMainFrame3.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameA3"]);
                }
                else if (count == 4)
                {
                    // With count 4 the sequence is A1, A2, A2, A3. Both middle frames share A2,
                    // and all four A borders are shown.
                    this.MainDeviceGridA.Visibility = Visibility.Visible;
                    this.MainFrameBorder.Visibility = Visibility.Visible;
                    this.MainFrameBorder2.Visibility = Visibility.Visible;
                    this.MainFrameBorder3.Visibility = Visibility.Visible;
                    this.MainFrameBorder4.Visibility = Visibility.Visible;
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
                    // Five frames switch to grid B and show borders B1 to B5. The main styles are
                    // B, B, B, B1, B, so the fourth frame is the only one using
                    // ButtonStyleMultiFrameB1. The mini styles are Up, Up1, Up1, Up2, followed by
                    // Down0 for the fifth frame.
                    this.MainDeviceGridB.Visibility = Visibility.Visible;
                    this.MainFrameBorderB.Visibility = Visibility.Visible;
                    this.MainFrameBorderB2.Visibility = Visibility.Visible;
                    this.MainFrameBorderB3.Visibility = Visibility.Visible;
                    this.MainFrameBorderB4.Visibility = Visibility.Visible;
                    this.MainFrameBorderB5.Visibility = Visibility.Visible;
                    MainFrameB1.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameB"]);
                    SubMainFrameB1.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameBUp"]);
                    MainFrameB2.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameB"]);
                    SubMainFrameB2.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameBUp1"]);
                    MainFrameB3.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameB"]);
                    SubMainFrameB3.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameBUp1"]);
                    MainFrameB4.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameB1"]);
                    SubMainFrameB4.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameBUp2"]);
                    MainFrameB5.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameB"]);
                    SubMainFrameB5.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameBDown0"]);
                }else if (count == 6)
                {
                    // Six frames show borders B1 to B6. The first four mini styles stay Up, Up1,
                    // Up1, Up2. Frames five and six take Down then Down2, because with two frames
                    // after the fourth there is no middle one.
                    this.MainDeviceGridB.Visibility = Visibility.Visible;
                    this.MainFrameBorderB.Visibility = Visibility.Visible;
                    this.MainFrameBorderB2.Visibility = Visibility.Visible;
                    this.MainFrameBorderB3.Visibility = Visibility.Visible;
                    this.MainFrameBorderB4.Visibility = Visibility.Visible;
                    this.MainFrameBorderB5.Visibility = Visibility.Visible;
                    this.MainFrameBorderB6.Visibility = Visibility.Visible;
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
                    SubMainFrameB6.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameBDown2"]);
                }
                else if (count == 7)
                {
                    // Seven frames show borders B1 to B7. The frames after the fourth take Down,
                    // Down1, Down2: Down for the first of them, Down1 for the middle one, Down2
                    // for the last. The fourth main button still uses ButtonStyleMultiFrameB1.
                    this.MainDeviceGridB.Visibility = Visibility.Visible;
                    this.MainFrameBorderB.Visibility = Visibility.Visible;
                    this.MainFrameBorderB2.Visibility = Visibility.Visible;
                    this.MainFrameBorderB3.Visibility = Visibility.Visible;
                    this.MainFrameBorderB4.Visibility = Visibility.Visible;
                    this.MainFrameBorderB5.Visibility = Visibility.Visible;
                    this.MainFrameBorderB6.Visibility = Visibility.Visible;
                    this.MainFrameBorderB7.Visibility = Visibility.Visible;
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
                    // Any count of 8 or more uses this branch, so counts above 8 still show only
                    // the eight B borders. Unlike counts 5 to 7, the fourth main button here uses
                    // plain ButtonStyleMultiFrameB rather than B1.
                    this.MainDeviceGridB.Visibility = Visibility.Visible;
                    this.MainFrameBorderB.Visibility = Visibility.Visible;
                    this.MainFrameBorderB2.Visibility = Visibility.Visible;
                    this.MainFrameBorderB3.Visibility = Visibility.Visible;
                    this.MainFrameBorderB4.Visibility = Visibility.Visible;
                    this.MainFrameBorderB5.Visibility = Visibility.Visible;
                    this.MainFrameBorderB6.Visibility = Visibility.Visible;
                    this.MainFrameBorderB7.Visibility = Visibility.Visible;
                    this.MainFrameBorderB8.Visibility = Visibility.Visible;
                    MainFrameB1.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameB"]);
                    SubMainFrameB1.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameBUp"]);
                    MainFrameB2.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameB"]);
                    SubMainFrameB2.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameBUp1"]);
                    MainFrameB3.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameB"]);
                    SubMainFrameB3.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameBUp1"]);
                    MainFrameB4.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameB"]);
                    SubMainFrameB4.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameBUp2"]);
                    MainFrameB5.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameB"]);
                    // Frames five to eight take Down, Down1, Down1, Down2. This extends the same
                    // first, middle and last pattern used for the first four frames.
                    SubMainFrameB5.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameBDown"]);
                    MainFrameB6.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameB"]);
                    SubMainFrameB6.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameBDown1"]);
                    MainFrameB7.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameB"]);
                    SubMainFrameB7.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameBDown1"]);
                    MainFrameB8.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameB"]);
                    SubMainFrameB8.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameBDown2"]);
                }
            };
            // Dispatcher.Invoke is synchronous, so this method returns only after every visibility
            // and style change has been applied. When called on the window's own thread, the
            // action runs directly in that call.
            this.Dispatcher.Invoke(action);
        }
    }
}
