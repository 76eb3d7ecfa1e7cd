/*
 * Drives the multi-frame window's display tiles from the number of monitors. One layout of up to
 * four main/sub button pairs under MainDeviceGridA serves counts below five, and a second layout
 * of up to eight pairs under MainDeviceGridB serves five and above.
 * SetMainFrameStyleByDisplayCount shows the grid and borders for a count and gives each button a
 * style from application resources, and ResetMainFrameBackground returns the buttons of the active
 * layout to full opacity and one dark background. For hover polling, CheckAllMainFrameHoverStatus
 * picks a chain by totalMonitorCount, and that chain calls CheckMainFrameHover per button, which
 * turns the cursor position into Mouse_Enter, Mouse_Up and Mouse_Leave calls. Each button pair
 * keeps its enter state in fields passed by ref, and the A and B layouts share those fields by
 * position.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using static DisplayWidgetCenter.GeneralFunction;
using static DisplayWidgetCenter.MouseHook;
using static DisplayWidgetCenter.MultiFrameUtility;
using static DisplayWidgetCenter.SourceNameUtility;

namespace DisplayWidgetCenter
{
    public partial class MultiFrameWindow : Window
    {
        /// <summary>
        /// Shows one layout and styles its tiles for a display count. Because the parameter is
        /// unsigned, 0 is the lowest value and falls into the same branch as 1, and any count above
        /// 8 is handled exactly like 8.
        /// </summary>
        private void SetMainFrameStyleByDisplayCount(uint count)
        {
            // The whole update is built as one action so that it can run on the window's
            // dispatcher thread in a single pass.
            Action action = () =>
            {
                // Both grids are hidden first, so the branch below that matches the count decides
                // alone which grid ends up visible.
                MainDeviceGridA.Visibility = Visibility.Hidden;
                MainDeviceGridB.Visibility = Visibility.Hidden;

                // Only the border set of the layout about to be used is hidden. For counts below
                // five the B borders keep their previous visibility, but grid B stays hidden. From
                // five up the A borders likewise keep theirs under the hidden grid A.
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

                // Each branch shows its grid and then the borders from the first one up to its
                // count, and it styles only the buttons inside the borders it shows.
                if (count <= 1)
                {
                    MainDeviceGridA.Visibility = Visibility.Visible;
                    MainFrameBorder.Visibility = Visibility.Visible;
                    // A single display uses the plain A styles for both its main button and its
                    // mini button.
                    MainFrame.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameA"]);
                    SubMainFrame.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameA"]);
                }
                else if (count == 2)
                {
                    MainDeviceGridA.Visibility = Visibility.Visible;
                    MainFrameBorder.Visibility = Visibility.Visible;
                    MainFrameBorder2.Visibility = Visibility.Visible;
                    // With several displays in layout A, the first pair takes the A1 styles, the
                    // last pair takes A3, and any pairs between take A2. For example, count 3
                    // gives A1, A2, A3 and count 4 gives A1, A2, A2, A3.
                    MainFrame.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameA1"]);
                    SubMainFrame.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameA1"]);
                    MainFrame2.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameA3"]);
                    SubMainFrame2.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameA3"]);
                }
                else if (count == 3)
                {
                    MainDeviceGridA.Visibility = Visibility.Visible;
                    MainFrameBorder.Visibility = Visibility.Visible;
                    MainFrameBorder2.Visibility = Visibility.Visible;
                    MainFrameBorder3.Visibility = Visibility.Visible;
                    MainFrame.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameA1"]);
                    SubMainFrame.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameA1"]);
                    MainFrame2.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameA2"]);
                    SubMainFrame2.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameA2"]);
                    MainFrame3.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameA3"]);
                    SubMainFrame3.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameA3"]);
                }
                else if (count == 4)
                {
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
                    // In layout B every main button uses the B style except as noted below. The
                    // first four mini buttons use the Up variants (Up, Up1, Up1, Up2), and the
                    // remaining ones use Down variants.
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
                    // For counts 5 to 7 the fourth main button takes B1. At count 8 it takes plain
                    // B like the others.
                    MainFrameB4.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameB1"]);
                    SubMainFrameB4.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameBUp2"]);
                    MainFrameB5.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameB"]);
                    // With five displays the fifth pair is the only one past the first four, and
                    // its mini button takes BDown0.
                    SubMainFrameB5.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameBDown0"]);
                }
                else if (count == 6)
                {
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
                    // With six displays the pairs after the first four take BDown then BDown2.
                    // Seven inserts BDown1 between them, and eight uses BDown1 for both middle
                    // pairs.
                    SubMainFrameB5.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameBDown"]);
                    MainFrameB6.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameB"]);
                    SubMainFrameB6.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameBDown2"]);
                }
                else if (count == 7)
                {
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
                    MainFrameB4.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameB"]);
                    SubMainFrameB4.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameBUp2"]);
                    MainFrameB5.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameB"]);
                    SubMainFrameB5.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameBDown"]);
                    MainFrameB6.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameB"]);
                    SubMainFrameB6.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameBDown1"]);
                    MainFrameB7.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameB"]);
                    SubMainFrameB7.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameBDown1"]);
                    MainFrameB8.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMultiFrameB"]);
                    SubMainFrameB8.SetValue(StyleProperty, Application.Current.Resources["ButtonStyleMiniMultiFrameBDown2"]);
                }
            };

            // Dispatcher.Invoke blocks until the action has run on the UI thread, so a caller on
            // another thread sees the new layout when this returns. A call already on the UI
            // thread runs the action directly.
            this.Dispatcher.Invoke(action);
        }

        /// <summary>
        /// Chooses the button set from the field totalMonitorCount, not from a parameter, and
        /// touches all four or all eight pairs of that layout whether or not they are visible. It
        /// is not dispatched, so it must run on the UI thread, because WPF elements throw when
        /// touched from another thread.
        /// </summary>
        private void ResetMainFrameBackground()
        {
            if (totalMonitorCount < 5)
            {
                MainFrame.Opacity = 1;
                // Each assignment builds a fresh brush parsed from the same hex color, so no two
                // buttons share a brush instance after a reset.
                MainFrame.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1e1e1e"));
                SubMainFrame.Opacity = 1;
                SubMainFrame.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1e1e1e"));
                MainFrame2.Opacity = 1;
                MainFrame2.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1e1e1e"));
                SubMainFrame2.Opacity = 1;
                SubMainFrame2.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1e1e1e"));
                MainFrame3.Opacity = 1;
                MainFrame3.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1e1e1e"));
                SubMainFrame3.Opacity = 1;
                SubMainFrame3.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1e1e1e"));
                MainFrame4.Opacity = 1;
                MainFrame4.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1e1e1e"));
                SubMainFrame4.Opacity = 1;
                SubMainFrame4.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1e1e1e"));
            }
            else
            {
                // In layout B all eight pairs are reset, even when only five to seven are shown.
                MainFrameB1.Opacity = 1;
                MainFrameB1.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1e1e1e"));
                SubMainFrameB1.Opacity = 1;
                SubMainFrameB1.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1e1e1e"));
                MainFrameB2.Opacity = 1;
                MainFrameB2.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1e1e1e"));
                SubMainFrameB2.Opacity = 1;
                SubMainFrameB2.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1e1e1e"));
                MainFrameB3.Opacity = 1;
                MainFrameB3.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1e1e1e"));
                SubMainFrameB3.Opacity = 1;
                SubMainFrameB3.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1e1e1e"));
                MainFrameB4.Opacity = 1;
                MainFrameB4.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1e1e1e"));
                SubMainFrameB4.Opacity = 1;
                SubMainFrameB4.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1e1e1e"));
                MainFrameB5.Opacity = 1;
                MainFrameB5.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1e1e1e"));
                SubMainFrameB5.Opacity = 1;
                SubMainFrameB5.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1e1e1e"));
                MainFrameB6.Opacity = 1;
                MainFrameB6.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1e1e1e"));
                SubMainFrameB6.Opacity = 1;
                SubMainFrameB6.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1e1e1e"));
                MainFrameB7.Opacity = 1;
                MainFrameB7.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1e1e1e"));
                SubMainFrameB7.Opacity = 1;
                SubMainFrameB7.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1e1e1e"));
                MainFrameB8.Opacity = 1;
                MainFrameB8.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1e1e1e"));
                SubMainFrameB8.Opacity = 1;
                SubMainFrameB8.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1e1e1e"));
            }
        }

        /// <summary>
        /// Decides hover purely from the current cursor position and the button's laid-out bounds,
        /// without relying on WPF mouse events or IsMouseOver.
        /// </summary>
        private bool IsMouseHoverButton(Button button)
        {
            try
            {
                bool isHover = false;
                // Cursor.Position comes from Windows Forms in screen coordinates. PointFromScreen
                // turns it into this window's device-independent coordinates, so it can be
                // compared with the button rectangle built below.
                System.Drawing.Point mousePosition = System.Windows.Forms.Cursor.Position;
                System.Windows.Point mousePositionInWindow = this.PointFromScreen(new System.Windows.Point(mousePosition.X, mousePosition.Y));
                // Maps the button's top-left corner into window coordinates. Together with
                // ActualWidth and ActualHeight, this gives the button's rectangle as rendered in
                // this window.
                System.Windows.Point buttonPosition = button.TranslatePoint(new System.Windows.Point(0, 0), this);
                Rect buttonArea = new Rect(buttonPosition.X, buttonPosition.Y, button.ActualWidth, button.ActualHeight);
                // Rect.Contains counts the edges as inside. For a button at (100, 50) sized 80×40,
                // the window point (180, 90) on its bottom-right corner still counts as hovering.
                if (buttonArea.Contains(mousePositionInWindow))
                {
                    isHover = true;
                }
                return isHover;
            }
            catch
            {
                // Any failure is reported as "not hovering". Examples are a null button, a button
                // not connected to this window, or a window without a presentation source.
                return false;
            }
        }

        /// <summary>
        /// Turns one button's hover state into enter, up or leave calls. isEnter is the caller's
        /// per-button flag; it is copied into Enter and written back only when a transition
        /// happens. The return value says whether the cursor is over the button, not whether
        /// anything was raised.
        /// </summary>
        private bool CheckMainFrameHover(Button button, ref bool isEnter)
        {
            try
            {
                bool isHover = false;
                bool isFrame = false;
                bool Enter = isEnter;
                Button hoverButton = null;

                // Main tiles are recognised by their x:Name. Every other button, including the
                // mini buttons, takes the simpler branch below. A null button throws here and
                // lands in the catch, which returns false and leaves isEnter unchanged.
                if (button.Name == "MainFrame" ||
                    button.Name == "MainFrame2" ||
                    button.Name == "MainFrame3" ||
                    button.Name == "MainFrame4" ||
                    button.Name == "MainFrameB1" ||
                    button.Name == "MainFrameB2" ||
                    button.Name == "MainFrameB3" ||
                    button.Name == "MainFrameB4" ||
                    button.Name == "MainFrameB5" ||
                    button.Name == "MainFrameB6" ||
                    button.Name == "MainFrameB7" ||
                    button.Name == "MainFrameB8")
                {
                    isFrame = true;
                }
                if (button != null)
                {
                    hoverButton = button;
                }

                // Main tiles have three transitions: entering, releasing while still inside, and
                // leaving.
                if (isFrame)
                {
                    isHover = IsMouseHoverButton(hoverButton);
                    if (isHover)
                    {
                        if (!Enter)
                        {
                            // On the first poll over the tile, Mouse_Enter is called with null
                            // event args and all drag flags are cleared. The flag is set and true
                            // is returned at once.
                            Mouse_Enter(hoverButton, null);
                            SetAllDragFlag(false);
                            Enter = true;
                            isEnter = Enter;
                            return isHover;
                        }
                        else if (Enter && !mouseHook.IsMouseDraging)
                        {
                            Mouse_Up(hoverButton, null);
                            Enter = false;
                            isEnter = Enter;
                        }
                    }
                    else
                    {
                        if (Enter)
                        {
                            // The cursor has left a tile that was marked entered, so Mouse_Leave
                            // runs and the flag is cleared. When the cursor is neither over the
                            // tile nor marked entered, nothing happens.
                            Mouse_Leave(hoverButton, null);
                            Enter = false;
                            isEnter = Enter;
                        }
                    }
                }
                else
                {
                    // Mini buttons only track entering and leaving. They have no Mouse_Up path, so
                    // hovering a mini button that is already entered changes nothing.
                    isHover = IsMouseHoverButton(hoverButton);
                    if (isHover)
                    {
                        if (!Enter)
                        {
                            Mouse_Enter(hoverButton, null);
                            SetAllDragFlag(false);
                            Enter = true;
                            isEnter = Enter;
                            return isHover;
                        }
                    }
                    else
                    {
                        if (Enter)
                        {
                            Mouse_Leave(hoverButton, null);
                            Enter = false;
                            isEnter = Enter;
                        }
                    }
                }
                // Reached after a Mouse_Up, after a leave, or when no transition applied. The
                // value still reflects only the geometric hover test.
                return isHover;
            }
            catch
            {
                // Exceptions thrown inside Mouse_Enter, Mouse_Up, Mouse_Leave or SetAllDragFlag
                // also end here as false. A flag that was not yet written back keeps its old
                // value.
                return false;
            }
        }

        /// <summary>
        /// Polls the buttons of the active layout for the display count stored in
        /// totalMonitorCount. Values outside 1 to 8 match no case, so no button is checked and
        /// false is returned.
        /// </summary>
        private bool CheckAllMainFrameHoverStatus()
        {
            bool isHover = false;
            // This reads the same field as ResetMainFrameBackground, so counts 1 to 4 poll the A
            // layout buttons and 5 to 8 poll the B layout buttons.
            switch (totalMonitorCount)
            {
                case 1:
                    isHover = IsHoverDisplayFrame1();
                    break;
                case 2:
                    isHover = IsHoverDisplayFrame1to2();
                    break;
                case 3:
                    isHover = IsHoverDisplayFrame1to3();
                    break;
                case 4:
                    isHover = IsHoverDisplayFrame1to4();
                    break;
                case 5:
                    isHover = IsHoverDisplayFrame1to5();
                    break;
                case 6:
                    isHover = IsHoverDisplayFrame1to6();
                    break;
                case 7:
                    isHover = IsHoverDisplayFrame1to7();
                    break;
                case 8:
                    isHover = IsHoverDisplayFrame1to8();
                    break;
            }

            return isHover;
        }

        /// <summary>
        /// Every chain checks a main button before its mini button and stops at the first hovered
        /// one. Buttons after it are not checked in that call, so a pending leave on a later button
        /// waits until a call in which nothing earlier is hovered.
        /// </summary>
        private bool IsHoverDisplayFrame1()
        {
            bool isHover = false;
            // isMainDragEnter and isSubDragEnter hold the enter state of the first pair. They are
            // passed by ref so CheckMainFrameHover can update them in place.
            isHover = CheckMainFrameHover(MainFrame, ref isMainDragEnter);
            if (isHover)
            {
                return isHover;
            }
            isHover = CheckMainFrameHover(SubMainFrame, ref isSubDragEnter);
            return isHover;
        }

        /// <summary>
        /// Each larger A chain reuses the next smaller one and appends one more pair, so pair 1 is
        /// always checked first and the new pair last.
        /// </summary>
        private bool IsHoverDisplayFrame1to2()
        {
            bool isHover = IsHoverDisplayFrame1();
            if (isHover)
            {
                return isHover;
            }
            // The second pair has its own flags, isMainDragEnter2 and isSubDragEnter2.
            isHover = CheckMainFrameHover(MainFrame2, ref isMainDragEnter2);
            if (isHover)
            {
                return isHover;
            }
            isHover = CheckMainFrameHover(SubMainFrame2, ref isSubDragEnter2);
            return isHover;
        }

        private bool IsHoverDisplayFrame1to3()
        {
            // Three displays: the first two pairs come from the two-display chain, and then pair 3
            // is checked.
            bool isHover = IsHoverDisplayFrame1to2();
            if (isHover)
            {
                return isHover;
            }
            // The third pair uses isMainDragEnter3 and isSubDragEnter3.
            isHover = CheckMainFrameHover(MainFrame3, ref isMainDragEnter3);
            if (isHover)
            {
                return isHover;
            }
            isHover = CheckMainFrameHover(SubMainFrame3, ref isSubDragEnter3);
            return isHover;
        }

        private bool IsHoverDisplayFrame1to4()
        {
            // Four displays is the largest A layout. It builds on the three-display chain and adds
            // pair 4.
            bool isHover = IsHoverDisplayFrame1to3();
            if (isHover)
            {
                return isHover;
            }
            // The fourth pair uses isMainDragEnter4 and isSubDragEnter4.
            isHover = CheckMainFrameHover(MainFrame4, ref isMainDragEnter4);
            if (isHover)
            {
                return isHover;
            }
            isHover = CheckMainFrameHover(SubMainFrame4, ref isSubDragEnter4);
            return isHover;
        }

        /// <summary>
        /// The B chain is written out pair by pair because its buttons differ from the A ones. Its
        /// first four pairs reuse the same flags as the four A pairs, so a flag left set in one
        /// layout carries over if totalMonitorCount moves across the 4/5 boundary.
        /// </summary>
        private bool IsHoverDisplayFrame1to5()
        {
            bool isHover = false;
            // Pair 1 of layout B shares isMainDragEnter and isSubDragEnter with pair 1 of layout
            // A.
            isHover = CheckMainFrameHover(MainFrameB1, ref isMainDragEnter);
            if (isHover)
            {
                return isHover;
            }
            isHover = CheckMainFrameHover(SubMainFrameB1, ref isSubDragEnter);
            if (isHover)
            {
                return isHover;
            }
            isHover = CheckMainFrameHover(MainFrameB2, ref isMainDragEnter2);
            if (isHover)
            {
                return isHover;
            }
            isHover = CheckMainFrameHover(SubMainFrameB2, ref isSubDragEnter2);
            if (isHover)
            {
                return isHover;
            }
            isHover = CheckMainFrameHover(MainFrameB3, ref isMainDragEnter3);
            if (isHover)
            {
                return isHover;
            }
            isHover = CheckMainFrameHover(SubMainFrameB3, ref isSubDragEnter3);
            if (isHover)
            {
                return isHover;
            }
            isHover = CheckMainFrameHover(MainFrameB4, ref isMainDragEnter4);
            if (isHover)
            {
                return isHover;
            }
            isHover = CheckMainFrameHover(SubMainFrameB4, ref isSubDragEnter4);
            if (isHover)
            {
                return isHover;
            }
            // The fifth pair has flags of its own, isMainDragEnter5 and isSubDragEnter5, which are
            // used only by the B layout.
            isHover = CheckMainFrameHover(MainFrameB5, ref isMainDragEnter5);
            if (isHover)
            {
                return isHover;
            }
            isHover = CheckMainFrameHover(SubMainFrameB5, ref isSubDragEnter5);
            return isHover;
        }

        private bool IsHoverDisplayFrame1to6()
        {
            // Six displays reuse the complete five-display chain and then check pair 6. That pair
            // is reached only when none of the first five pairs is hovered.
            bool isHover = IsHoverDisplayFrame1to5();
            if (isHover)
            {
                return isHover;
            }
            // The sixth pair uses isMainDragEnter6 and isSubDragEnter6, and like every other pair
            // its main button is checked before its mini button.
            isHover = CheckMainFrameHover(MainFrameB6, ref isMainDragEnter6);
            if (isHover)
            {
                return isHover;
            }
            isHover = CheckMainFrameHover(SubMainFrameB6, ref isSubDragEnter6);
            return isHover;
        }
    }
}
