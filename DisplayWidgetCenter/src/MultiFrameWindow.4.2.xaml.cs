/*
 * Handles mouse-up on the layout buttons and runs the per-button callbacks that highlight a
 * button, show or hide maskWindow and apply a layout. ControlFrame_Up maps the clicked Button's
 * Name to one CallBackFrame method and passes Behavior.Up. Each callback shares the
 * isMaskWindowShow flag and the frameIndex field with the rest of the window. Enter sets
 * frameIndex and sizes maskWindow once, and Leave hides it and clears the flag. Up does the same
 * hiding, and also hides FramePageBorder, turns off dragging and passes the button's numeric code
 * to SetControlFramePosition. Visual changes go through Dispatcher.Invoke before any mask or
 * layout call.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using System;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Effects;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// MultiFrameWindow.xaml 的交互逻辑
    /// </summary>
    /// 
    public partial class MultiFrameWindow : Window
    {
        /// <summary>
        /// Mouse-up handler shared by every button listed in the switch. It turns the click into a
        /// Behavior.Up call on the matching callback and does nothing else. The Enter and Leave
        /// branches of the callbacks are never reached through this method.
        /// </summary>
        private void ControlFrame_Up(object sender, MouseButtonEventArgs e)
        {
            // The as cast gives null when the sender is not a Button, so an event raised by any
            // other element type fails the null check and is ignored.
            Button curClick = sender as Button;
            if(curClick != null)
            {
                // Dispatch uses the element's Name string as set in XAML. There is no default
                // case, so a Name that is not listed here, or a button renamed in XAML without its
                // case being updated, is silently ignored. Names must match exactly, including
                // letter case.
                switch (curClick.Name)
                {
                    // H
                    case "ControlFrameHU":
                        // Every branch passes Behavior.Up. The callback then restores the button's
                        // resting look, hides the mask if it is shown and applies the layout tied
                        // to that button.
                        CallBackFrameHU(Behavior.Up);
                        break;
                    case "ControlFrameHD":
                        CallBackFrameHD(Behavior.Up);
                        break;

                    // V
                    case "ControlFrameVL":
                        CallBackFrameVL(Behavior.Up);
                        break;
                    case "ControlFrameVR":
                        CallBackFrameVR(Behavior.Up);
                        break;

                    // V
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

                    // H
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

                    // The remaining groups use the same one-name, one-callback mapping. Adding a
                    // button means adding a case here whose string and method share the same
                    // suffix.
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

                    // H
                    case "ControlFrameHU3U":
                        CallBackFrameHU3U(Behavior.Up);
                        break;
                    case "ControlFrameHU3DL":
                        CallBackFrameHU3DL(Behavior.Up);
                        break;
                    case "ControlFrameHU3DR":
                        CallBackFrameHU3DR(Behavior.Up);
                        break;

                    // H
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

                    // H
                    case "ControlFrameH3U":
                        CallBackFrameH3U(Behavior.Up);
                        break;
                    case "ControlFrameH3M":
                        CallBackFrameH3M(Behavior.Up);
                        break;
                    case "ControlFrameH3D":
                        CallBackFrameH3D(Behavior.Up);
                        break;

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
                }
            }
        }

        /// <summary>
        /// Handles the three interaction states of ControlFrameHU. Enter highlights the button and,
        /// if the mask is not already up, records frame code 11 and sizes maskWindow. Leave undoes
        /// the highlight and hides the mask. Up undoes the highlight, hides FramePageBorder, turns
        /// off dragging, hides the mask and applies layout 11. The value 11 appears in both Enter
        /// and Up, and the two must be changed together or the mask sizing and the applied layout
        /// will use different codes.
        /// </summary>
        private void CallBackFrameHU(Behavior behavior)
        {
            // Only Enter, Leave and Up have branches. Any other Behavior value leaves the button,
            // the mask and the layout untouched.
            switch (behavior)
            {
                case Behavior.Enter:
                    {
                        // The visual changes are wrapped in a lambda so they can run through the
                        // window's Dispatcher. The lambda captures this, so it always acts on this
                        // window's controls.
                        Action action = () =>
                        {
                            // The reset is called first inside the same lambda. That makes the
                            // opacity and white background on the next two lines the last values
                            // this handler writes to ControlFrameHU.
                            ResetMainFrameBackground();
                            this.ControlFrameHU.Opacity = 0.9;
                            // ConvertFromString returns object, which is why the result is cast to
                            // Color. The hex string is parsed and a new SolidColorBrush is created
                            // on every Enter.
                            this.ControlFrameHU.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                        };
                        // Dispatcher.Invoke is synchronous: it runs the lambda on the UI thread
                        // and returns only when the lambda has finished. The highlight is
                        // therefore already applied before the mask is touched below.
                        this.Dispatcher.Invoke(action);
                        // The flag limits SetWindowSize to one call per showing. A second Enter
                        // while the mask is up skips both the size call and the frameIndex update.
                        if (!isMaskWindowShow)
                        {
                            // frameIndex is a shared field holding the code the mask was last
                            // sized with. Neither Leave nor Up clears it, so it stays 11 until
                            // another Enter assigns a new value.
                            frameIndex = 11u;
                            maskWindow.SetWindowSize(targetIndex, frameIndex);
                            // The flag is set only after SetWindowSize returns. If that call
                            // throws, the flag stays false and the next Enter tries again.
                            isMaskWindowShow = true;
                        }
                    }
                    break;

                case Behavior.Leave:
                    {
                        Action action = () =>
                        {
                            // Opacity 1 and #696969 form the resting look that both Leave and Up
                            // restore. Enter's hover look is opacity 0.9 with a white background.
                            this.ControlFrameHU.Opacity = 1;
                            this.ControlFrameHU.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#696969"));
                        };
                        this.Dispatcher.Invoke(action);
                        // Hiding depends on the flag. A Leave that arrives when no mask is
                        // showing, for example after Up has already hidden it, makes no
                        // SetWindowHide call.
                        if (isMaskWindowShow)
                        {
                            maskWindow.SetWindowHide();
                            isMaskWindowShow = false;
                        }
                    }
                    break;

                case Behavior.Up:
                    {
                        Action action = () =>
                        {
                            this.ControlFrameHU.Opacity = 1;
                            this.ControlFrameHU.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#696969"));
                            // Up also hides FramePageBorder inside the same dispatched lambda, so
                            // the button reset and the border change are applied together on the
                            // UI thread.
                            this.FramePageBorder.Visibility = Visibility.Hidden;
                        };
                        this.Dispatcher.Invoke(action);
                        // 禁用掉鼠标拖动功能
                        SetMouseDragingFlagEnable(false);
                        // The mask is hidden and the flag cleared before SetControlFramePosition
                        // runs. A later Enter on any button therefore sizes the mask again rather
                        // than skipping it.
                        if (isMaskWindowShow)
                        {
                            maskWindow.SetWindowHide();
                            isMaskWindowShow = false;
                        }
                        // 设置Frame布局
                        SetControlFramePosition(11u);
                    }
                    break;
            }
        }

        /// <summary>
        /// Same three-state handling as the HU callback, applied to ControlFrameHD with frame code
        /// 12. Code 12 is used both for mask sizing on Enter and in the final
        /// SetControlFramePosition call.
        /// </summary>
        private void CallBackFrameHD(Behavior behavior)
        {
            switch (behavior)
            {
                case Behavior.Enter:
                    {
                        Action action = () =>
                        {
                            ResetMainFrameBackground();
                            this.ControlFrameHD.Opacity = 0.9;
                            this.ControlFrameHD.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                        };
                        this.Dispatcher.Invoke(action);
                        // Worked case: Enter on HU sets the flag and frameIndex to 11. An Enter
                        // here without a Leave in between finds the flag true, so frameIndex stays
                        // 11 and the mask keeps its HU sizing while this button is highlighted.
                        if (!isMaskWindowShow)
                        {
                            frameIndex = 12u;
                            maskWindow.SetWindowSize(targetIndex, frameIndex);
                            isMaskWindowShow = true;
                        }
                    }
                    break;

                case Behavior.Leave:
                    {
                        Action action = () =>
                        {
                            this.ControlFrameHD.Opacity = 1;
                            this.ControlFrameHD.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#696969"));
                        };
                        // Leave does not call ResetMainFrameBackground. It only returns this one
                        // button to its resting look.
                        this.Dispatcher.Invoke(action);
                        if (isMaskWindowShow)
                        {
                            maskWindow.SetWindowHide();
                            isMaskWindowShow = false;
                        }
                    }
                    break;

                case Behavior.Up:
                    {
                        Action action = () =>
                        {
                            this.ControlFrameHD.Opacity = 1;
                            this.ControlFrameHD.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#696969"));
                            this.FramePageBorder.Visibility = Visibility.Hidden;
                        };
                        this.Dispatcher.Invoke(action);

                        // 禁用掉鼠标拖动功能
                        SetMouseDragingFlagEnable(false);
                        // If Up arrives with no Enter before it, the flag is false and the hide is
                        // skipped. Dragging is still disabled and layout 12 is still applied.
                        if (isMaskWindowShow)
                        {
                            maskWindow.SetWindowHide();
                            isMaskWindowShow = false;
                        }
                        // 设置Frame布局
                        SetControlFramePosition(12u);
                    }
                    break;
            }
        }

        /// <summary>
        /// Handler for ControlFrameVL using frame code 21. Enter writes 21 to frameIndex for the
        /// mask, and Up passes the same 21 to SetControlFramePosition.
        /// </summary>
        private void CallBackFrameVL(Behavior behavior)
        {
            switch (behavior)
            {
                case Behavior.Enter:
                    {
                        Action action = () =>
                        {
                            ResetMainFrameBackground();
                            this.ControlFrameVL.Opacity = 0.9;
                            this.ControlFrameVL.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                        };
                        this.Dispatcher.Invoke(action);
                        // targetIndex is read from window state at the time of the call and passed
                        // on unchanged. This callback chooses only frameIndex, which is 21 here.
                        if (!isMaskWindowShow)
                        {
                            frameIndex = 21u;
                            maskWindow.SetWindowSize(targetIndex, frameIndex);
                            isMaskWindowShow = true;
                        }
                    }
                    break;

                case Behavior.Leave:
                    {
                        Action action = () =>
                        {
                            this.ControlFrameVL.Opacity = 1;
                            this.ControlFrameVL.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#696969"));
                        };
                        // The colour change is dispatched before the flag is checked, so the
                        // button returns to its resting look even when no mask is showing.
                        this.Dispatcher.Invoke(action);
                        if (isMaskWindowShow)
                        {
                            maskWindow.SetWindowHide();
                            isMaskWindowShow = false;
                        }
                    }
                    break;

                case Behavior.Up:
                    {
                        Action action = () =>
                        {
                            this.ControlFrameVL.Opacity = 1;
                            this.ControlFrameVL.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#696969"));
                            // Hiding FramePageBorder happens only on Up. Enter and Leave never
                            // change its visibility.
                            this.FramePageBorder.Visibility = Visibility.Hidden;
                        };
                        this.Dispatcher.Invoke(action);

                        // 禁用掉鼠标拖动功能
                        SetMouseDragingFlagEnable(false);
                        // Up clears the flag here, so a Leave that follows the release finds it
                        // false and does not hide the mask a second time.
                        if (isMaskWindowShow)
                        {
                            maskWindow.SetWindowHide();
                            isMaskWindowShow = false;
                        }
                        // 设置Frame布局
                        SetControlFramePosition(21u);
                    }
                    break;
            }
        }

        /// <summary>
        /// Handler for ControlFrameVR, frame code 22. Its structure mirrors the VL handler, with 22
        /// used for mask sizing on Enter and for the layout on Up.
        /// </summary>
        private void CallBackFrameVR(Behavior behavior)
        {
            switch (behavior)
            {
                case Behavior.Enter:
                    {
                        Action action = () =>
                        {
                            ResetMainFrameBackground();
                            this.ControlFrameVR.Opacity = 0.9;
                            this.ControlFrameVR.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                        };
                        // Because Invoke blocks, a call from a non-UI thread waits here until the
                        // UI thread has applied the colours. The mask calls that follow then run
                        // on the calling thread.
                        this.Dispatcher.Invoke(action);
                        if (!isMaskWindowShow)
                        {
                            // Code 22 is stored before SetWindowSize is called, so the mask
                            // receives this button's code rather than the one from a previous
                            // Enter.
                            frameIndex = 22u;
                            maskWindow.SetWindowSize(targetIndex, frameIndex);
                            isMaskWindowShow = true;
                        }
                    }
                    break;

                case Behavior.Leave:
                    {
                        Action action = () =>
                        {
                            this.ControlFrameVR.Opacity = 1;
                            this.ControlFrameVR.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#696969"));
                        };
                        this.Dispatcher.Invoke(action);
                        if (isMaskWindowShow)
                        {
                            maskWindow.SetWindowHide();
                            isMaskWindowShow = false;
                        }
                    }
                    break;

                case Behavior.Up:
                    {
                        Action action = () =>
                        {
                            this.ControlFrameVR.Opacity = 1;
                            this.ControlFrameVR.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#696969"));
                            this.FramePageBorder.Visibility = Visibility.Hidden;
                        };
                        this.Dispatcher.Invoke(action);

                        // 禁用掉鼠标拖动功能
                        SetMouseDragingFlagEnable(false);
                        // The order inside Up is fixed: reset the visuals and hide the border,
                        // disable dragging, hide the mask, then apply layout 22. The layout call
                        // comes last, so it runs after the mask is gone.
                        if (isMaskWindowShow)
                        {
                            maskWindow.SetWindowHide();
                            isMaskWindowShow = false;
                        }
                        // 设置Frame布局
                        SetControlFramePosition(22u);
                    }
                    break;
            }
        }

        /// <summary>
        /// Handler for ControlFrameVLL, frame code 31. It follows the same Enter, Leave and Up
        /// pattern as the two-button handlers above.
        /// </summary>
        private void CallBackFrameVLL(Behavior behavior)
        {
            switch (behavior)
            {
                case Behavior.Enter:
                    {
                        Action action = () =>
                        {
                            ResetMainFrameBackground();
                            this.ControlFrameVLL.Opacity = 0.9;
                            this.ControlFrameVLL.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                        };
                        this.Dispatcher.Invoke(action);
                        // A mask already shown by another button blocks this branch. In that case
                        // only the highlight changes, and frameIndex stays at the earlier button's
                        // code.
                        if (!isMaskWindowShow)
                        {
                            // The codes used in this file are 11, 12, 21, 22, 31, 32, 41, 42, 51,
                            // 52, 61 and 62. Each belongs to exactly one callback, so 31
                            // identifies this button alone among them.
                            frameIndex = 31u;
                            maskWindow.SetWindowSize(targetIndex, frameIndex);
                            isMaskWindowShow = true;
                        }
                    }
                    break;

                case Behavior.Leave:
                    {
                        Action action = () =>
                        {
                            this.ControlFrameVLL.Opacity = 1;
                            this.ControlFrameVLL.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#696969"));
                        };
                        this.Dispatcher.Invoke(action);
                        if (isMaskWindowShow)
                        {
                            maskWindow.SetWindowHide();
                            isMaskWindowShow = false;
                        }
                    }
                    break;

                case Behavior.Up:
                    {
                        Action action = () =>
                        {
                            this.ControlFrameVLL.Opacity = 1;
                            this.ControlFrameVLL.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#696969"));
                            // The border hide shares a lambda with the button reset, so both
                            // happen in one synchronous UI-thread call.
                            this.FramePageBorder.Visibility = Visibility.Hidden;
                        };
                        this.Dispatcher.Invoke(action);

                        // 禁用掉鼠标拖动功能
                        SetMouseDragingFlagEnable(false);
                        // Skipping the hide when the flag is false avoids a SetWindowHide call for
                        // a mask that this window's flag says is not shown.
                        if (isMaskWindowShow)
                        {
                            maskWindow.SetWindowHide();
                            isMaskWindowShow = false;
                        }
                        // 设置Frame布局
                        SetControlFramePosition(31u);
                    }
                    break;
            }
        }

        /// <summary>
        /// Handler for ControlFrameVLR, frame code 32. Enter previews the mask with 32, and Up
        /// applies layout 32.
        /// </summary>
        private void CallBackFrameVLR(Behavior behavior)
        {
            switch (behavior)
            {
                case Behavior.Enter:
                    {
                        Action action = () =>
                        {
                            // ResetMainFrameBackground is called inside the dispatched lambda, so
                            // it runs on the UI thread like the property writes next to it.
                            ResetMainFrameBackground();
                            this.ControlFrameVLR.Opacity = 0.9;
                            this.ControlFrameVLR.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                        };
                        this.Dispatcher.Invoke(action);
                        if (!isMaskWindowShow)
                        {
                            // Code 32 reaches SetWindowSize only when the flag was false on entry.
                            // Otherwise frameIndex keeps its previous value.
                            frameIndex = 32u;
                            maskWindow.SetWindowSize(targetIndex, frameIndex);
                            isMaskWindowShow = true;
                        }
                    }
                    break;

                case Behavior.Leave:
                    {
                        Action action = () =>
                        {
                            this.ControlFrameVLR.Opacity = 1;
                            this.ControlFrameVLR.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#696969"));
                        };
                        // Leave is dispatched synchronously like Enter, so the resting colours are
                        // set before the mask is hidden.
                        this.Dispatcher.Invoke(action);
                        if (isMaskWindowShow)
                        {
                            maskWindow.SetWindowHide();
                            isMaskWindowShow = false;
                        }
                    }
                    break;

                case Behavior.Up:
                    {
                        Action action = () =>
                        {
                            this.ControlFrameVLR.Opacity = 1;
                            this.ControlFrameVLR.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#696969"));
                            this.FramePageBorder.Visibility = Visibility.Hidden;
                        };
                        this.Dispatcher.Invoke(action);

                        // 禁用掉鼠标拖动功能
                        SetMouseDragingFlagEnable(false);
                        // When the flag is true here, Up hides the mask itself, so the release
                        // does not depend on a Leave arriving afterwards.
                        if (isMaskWindowShow)
                        {
                            maskWindow.SetWindowHide();
                            isMaskWindowShow = false;
                        }
                        // 设置Frame布局
                        SetControlFramePosition(32u);
                    }
                    break;
            }
        }

        /// <summary>
        /// Handler for ControlFrameVRL, frame code 41. Enter sizes the mask once per showing, Leave
        /// hides it, and Up hides it and applies layout 41.
        /// </summary>
        private void CallBackFrameVRL(Behavior behavior)
        {
            switch (behavior)
            {
                case Behavior.Enter:
                    {
                        Action action = () =>
                        {
                            ResetMainFrameBackground();
                            this.ControlFrameVRL.Opacity = 0.9;
                            this.ControlFrameVRL.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                        };
                        this.Dispatcher.Invoke(action);
                        // Worked case: a Leave from VRR clears the flag, so a following Enter here
                        // sets frameIndex to 41 and resizes the mask. Without that Leave, the VRR
                        // sizing would stay.
                        if (!isMaskWindowShow)
                        {
                            frameIndex = 41u;
                            maskWindow.SetWindowSize(targetIndex, frameIndex);
                            isMaskWindowShow = true;
                        }
                    }
                    break;

                case Behavior.Leave:
                    {
                        Action action = () =>
                        {
                            this.ControlFrameVRL.Opacity = 1;
                            // The brush is rebuilt from the hex string on each Leave, just as on
                            // Enter.
                            this.ControlFrameVRL.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#696969"));
                        };
                        this.Dispatcher.Invoke(action);
                        if (isMaskWindowShow)
                        {
                            maskWindow.SetWindowHide();
                            isMaskWindowShow = false;
                        }
                    }
                    break;

                case Behavior.Up:
                    {
                        Action action = () =>
                        {
                            this.ControlFrameVRL.Opacity = 1;
                            this.ControlFrameVRL.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#696969"));
                            // Up writes the same resting opacity and colour as Leave and also
                            // hides FramePageBorder.
                            this.FramePageBorder.Visibility = Visibility.Hidden;
                        };
                        this.Dispatcher.Invoke(action);

                        // 禁用掉鼠标拖动功能
                        SetMouseDragingFlagEnable(false);
                        // The mask is hidden before the layout call so that
                        // SetControlFramePosition runs with the flag already cleared.
                        if (isMaskWindowShow)
                        {
                            maskWindow.SetWindowHide();
                            isMaskWindowShow = false;
                        }
                        // 设置Frame布局
                        SetControlFramePosition(41u);
                    }
                    break;
            }
        }

        /// <summary>
        /// Handler for ControlFrameVRR, frame code 42. Both the Enter sizing and the Up layout call
        /// use 42.
        /// </summary>
        private void CallBackFrameVRR(Behavior behavior)
        {
            switch (behavior)
            {
                case Behavior.Enter:
                    {
                        Action action = () =>
                        {
                            ResetMainFrameBackground();
                            this.ControlFrameVRR.Opacity = 0.9;
                            this.ControlFrameVRR.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                        };
                        this.Dispatcher.Invoke(action);
                        // This check is on the window's shared flag, not on this button, so any
                        // button's earlier Enter can leave it set.
                        if (!isMaskWindowShow)
                        {
                            frameIndex = 42u;
                            maskWindow.SetWindowSize(targetIndex, frameIndex);
                            isMaskWindowShow = true;
                        }
                    }
                    break;

                case Behavior.Leave:
                    {
                        Action action = () =>
                        {
                            this.ControlFrameVRR.Opacity = 1;
                            // Leave restores the look even if Enter never ran, because the
                            // dispatched lambda runs unconditionally.
                            this.ControlFrameVRR.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#696969"));
                        };
                        this.Dispatcher.Invoke(action);
                        if (isMaskWindowShow)
                        {
                            maskWindow.SetWindowHide();
                            isMaskWindowShow = false;
                        }
                    }
                    break;

                case Behavior.Up:
                    {
                        Action action = () =>
                        {
                            this.ControlFrameVRR.Opacity = 1;
                            this.ControlFrameVRR.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#696969"));
                            this.FramePageBorder.Visibility = Visibility.Hidden;
                        };
                        // If the lambda throws through Invoke, everything after it in Up is
                        // skipped: the drag disabling, the mask hide and the layout call.
                        this.Dispatcher.Invoke(action);

                        // 禁用掉鼠标拖动功能
                        SetMouseDragingFlagEnable(false);
                        if (isMaskWindowShow)
                        {
                            maskWindow.SetWindowHide();
                            isMaskWindowShow = false;
                        }
                        // 设置Frame布局
                        SetControlFramePosition(42u);
                    }
                    break;
            }
        }

        /// <summary>
        /// Handler for ControlFrameHUU, frame code 51. Enter stores 51 and sizes the mask, and Up
        /// applies layout 51.
        /// </summary>
        private void CallBackFrameHUU(Behavior behavior)
        {
            switch (behavior)
            {
                case Behavior.Enter:
                    {
                        Action action = () =>
                        {
                            ResetMainFrameBackground();
                            this.ControlFrameHUU.Opacity = 0.9;
                            this.ControlFrameHUU.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                        };
                        this.Dispatcher.Invoke(action);
                        // The frameIndex assignment sits inside the guard, so it changes only when
                        // a new mask showing begins.
                        if (!isMaskWindowShow)
                        {
                            frameIndex = 51u;
                            maskWindow.SetWindowSize(targetIndex, frameIndex);
                            isMaskWindowShow = true;
                        }
                    }
                    break;

                case Behavior.Leave:
                    {
                        Action action = () =>
                        {
                            this.ControlFrameHUU.Opacity = 1;
                            // Setting opacity back to 1 undoes the 0.9 hover value from Enter.
                            // Both values are written inside dispatched lambdas.
                            this.ControlFrameHUU.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#696969"));
                        };
                        this.Dispatcher.Invoke(action);
                        if (isMaskWindowShow)
                        {
                            maskWindow.SetWindowHide();
                            isMaskWindowShow = false;
                        }
                    }
                    break;

                case Behavior.Up:
                    {
                        Action action = () =>
                        {
                            this.ControlFrameHUU.Opacity = 1;
                            this.ControlFrameHUU.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#696969"));
                            // FramePageBorder is hidden here for this layout, just as in every
                            // other Up branch in this file.
                            this.FramePageBorder.Visibility = Visibility.Hidden;
                        };
                        this.Dispatcher.Invoke(action);

                        // 禁用掉鼠标拖动功能
                        SetMouseDragingFlagEnable(false);
                        // After this block the flag is always false, whichever state it was in
                        // when Up arrived.
                        if (isMaskWindowShow)
                        {
                            maskWindow.SetWindowHide();
                            isMaskWindowShow = false;
                        }
                        // 设置Frame布局
                        SetControlFramePosition(51u);
                    }
                    break;
            }
        }

        /// <summary>
        /// Handler for ControlFrameHUD, frame code 52. It keeps the same Enter, Leave and Up steps
        /// and order as the other callbacks.
        /// </summary>
        private void CallBackFrameHUD(Behavior behavior)
        {
            switch (behavior)
            {
                case Behavior.Enter:
                    {
                        Action action = () =>
                        {
                            ResetMainFrameBackground();
                            this.ControlFrameHUD.Opacity = 0.9;
                            this.ControlFrameHUD.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                        };
                        this.Dispatcher.Invoke(action);
                        // Worked case: with the flag false, frameIndex becomes 52, SetWindowSize
                        // receives targetIndex and 52, and the flag turns true.
                        if (!isMaskWindowShow)
                        {
                            frameIndex = 52u;
                            maskWindow.SetWindowSize(targetIndex, frameIndex);
                            isMaskWindowShow = true;
                        }
                    }
                    break;

                case Behavior.Leave:
                    {
                        Action action = () =>
                        {
                            this.ControlFrameHUD.Opacity = 1;
                            this.ControlFrameHUD.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#696969"));
                        };
                        // Leave on this button hides whatever mask is up, even one sized by
                        // another button's Enter, because only the shared flag is checked.
                        this.Dispatcher.Invoke(action);
                        if (isMaskWindowShow)
                        {
                            maskWindow.SetWindowHide();
                            isMaskWindowShow = false;
                        }
                    }
                    break;

                case Behavior.Up:
                    {
                        Action action = () =>
                        {
                            this.ControlFrameHUD.Opacity = 1;
                            this.ControlFrameHUD.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#696969"));
                            this.FramePageBorder.Visibility = Visibility.Hidden;
                        };
                        // The synchronous Invoke completes the visual reset before dragging is
                        // disabled and the layout is applied.
                        this.Dispatcher.Invoke(action);

                        // 禁用掉鼠标拖动功能
                        SetMouseDragingFlagEnable(false);
                        // Hiding happens before SetControlFramePosition(52u), matching the order
                        // used by every Up branch.
                        if (isMaskWindowShow)
                        {
                            maskWindow.SetWindowHide();
                            isMaskWindowShow = false;
                        }
                        // 设置Frame布局
                        SetControlFramePosition(52u);
                    }
                    break;
            }
        }

        /// <summary>
        /// Handler for ControlFrameHDU, frame code 61. Enter records 61 for the mask, and Up passes
        /// 61 to SetControlFramePosition.
        /// </summary>
        private void CallBackFrameHDU(Behavior behavior)
        {
            switch (behavior)
            {
                case Behavior.Enter:
                    {
                        Action action = () =>
                        {
                            ResetMainFrameBackground();
                            this.ControlFrameHDU.Opacity = 0.9;
                            this.ControlFrameHDU.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                        };
                        this.Dispatcher.Invoke(action);
                        if (!isMaskWindowShow)
                        {
                            // Code 61 is written only while no mask is showing, so it reflects the
                            // first hovered button of a showing.
                            frameIndex = 61u;
                            maskWindow.SetWindowSize(targetIndex, frameIndex);
                            isMaskWindowShow = true;
                        }
                    }
                    break;

                case Behavior.Leave:
                    {
                        Action action = () =>
                        {
                            this.ControlFrameHDU.Opacity = 1;
                            this.ControlFrameHDU.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#696969"));
                        };
                        // The resting look is applied before the flag test, so the colours reset
                        // even when the mask is already hidden.
                        this.Dispatcher.Invoke(action);
                        if (isMaskWindowShow)
                        {
                            maskWindow.SetWindowHide();
                            isMaskWindowShow = false;
                        }
                    }
                    break;

                case Behavior.Up:
                    {
                        Action action = () =>
                        {
                            this.ControlFrameHDU.Opacity = 1;
                            this.ControlFrameHDU.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#696969"));
                            this.FramePageBorder.Visibility = Visibility.Hidden;
                        };
                        // Up returns the button to its resting look instead of keeping the hover
                        // look, even though the pointer may still be over it.
                        this.Dispatcher.Invoke(action);

                        // 禁用掉鼠标拖动功能
                        SetMouseDragingFlagEnable(false);
                        // Clearing the flag here lets the next Enter on any button size the mask
                        // again.
                        if (isMaskWindowShow)
                        {
                            maskWindow.SetWindowHide();
                            isMaskWindowShow = false;
                        }
                        // 设置Frame布局
                        SetControlFramePosition(61u);
                    }
                    break;
            }
        }

        /// <summary>
        /// Handler for ControlFrameHDD, frame code 62, the last code used in this file. Enter and
        /// Up both use 62 and must be kept equal.
        /// </summary>
        private void CallBackFrameHDD(Behavior behavior)
        {
            switch (behavior)
            {
                case Behavior.Enter:
                    {
                        Action action = () =>
                        {
                            ResetMainFrameBackground();
                            this.ControlFrameHDD.Opacity = 0.9;
                            this.ControlFrameHDD.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                        };
                        this.Dispatcher.Invoke(action);
                        // Skipped when the mask is already up, so frameIndex may still hold
                        // another button's code while this button is highlighted.
                        if (!isMaskWindowShow)
                        {
                            frameIndex = 62u;
                            maskWindow.SetWindowSize(targetIndex, frameIndex);
                            isMaskWindowShow = true;
                        }
                    }
                    break;

                case Behavior.Leave:
                    {
                        Action action = () =>
                        {
                            this.ControlFrameHDD.Opacity = 1;
                            this.ControlFrameHDD.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#696969"));
                        };
                        // As in every Leave branch, only this button's look is restored. The reset
                        // method is not called here.
                        this.Dispatcher.Invoke(action);
                        if (isMaskWindowShow)
                        {
                            maskWindow.SetWindowHide();
                            isMaskWindowShow = false;
                        }
                    }
                    break;

                case Behavior.Up:
                    {
                        Action action = () =>
                        {
                            this.ControlFrameHDD.Opacity = 1;
                            this.ControlFrameHDD.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#696969"));
                            this.FramePageBorder.Visibility = Visibility.Hidden;
                        };
                        // Invoke returns after the border is hidden and the button is reset, so
                        // the steps that follow see the updated UI state.
                        this.Dispatcher.Invoke(action);

                        // 禁用掉鼠标拖动功能
                        SetMouseDragingFlagEnable(false);
                        // Final step before layout 62: the mask is hidden and the flag cleared,
                        // which leaves frameIndex at its last value.
                        if (isMaskWindowShow)
                        {
                            maskWindow.SetWindowHide();
                            isMaskWindowShow = false;
                        }
                        // 设置Frame布局
                        SetControlFramePosition(62u);
                    }
                    break;
            }
        }
    }
}
