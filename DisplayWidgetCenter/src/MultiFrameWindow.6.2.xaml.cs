/*
 * Handles the Enter, Leave and Up behaviors for eight layout frame controls, with one callback per
 * frame and a fixed numeric code per frame. Enter highlights the frame on the UI thread and, if
 * the mask is not already shown, passes targetIndex and the frame's code to maskWindow to darken
 * other screens. Leave restores the frame's grey look and hides the mask. Up does the same
 * restore, also collapses FramePageBorder, clears the drag flag and calls SetControlFramePosition
 * with the frame's code. All eight callbacks share isMaskWindowShow and frameIndex, and they call
 * SetWindowSize only while that flag is false.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Interop;
using System.IO.Ports;
using System.Windows.Threading;
using MonitorCtrlLib;
using WindowLib;
using Microsoft.Win32;
using HidLibrary;
using DisplayWidgetCenter.Resources.LayoutPage;
using System.Windows.Media.Animation;
using CheckWELVINOEnvFunc;
using AdjustNitAndPeakForTv;
using WPFLocalizeExtension.Engine;

namespace DisplayWidgetCenter
{
    public partial class MultiFrameWindow : Window
    {
        /// <summary>
        /// The same code, 113, goes to maskWindow on Enter and to SetControlFramePosition on Up, so
        /// keep the two in step when editing this frame.
        /// </summary>
        private void CallBackFrameV3R(Behavior behavior)
        {
            switch (behavior)
            {
                case Behavior.Enter:
                    // Dispatcher.Invoke runs the opacity and brush changes synchronously on the
                    // dispatcher thread. It returns only after they finish, so the mask check
                    // below always runs after the visual update.
                    Dispatcher.Invoke(() =>
                    {
                        // The reset runs before this frame's own values are set, so whatever it
                        // resets cannot overwrite the highlight applied on the next two lines.
                        ResetMainFrameBackground();
                        ControlFrameV3R.Opacity = 0.9;
                        // A new brush is parsed from the hex string on every call. Here #ffffff at
                        // opacity 0.9 marks the entered frame, and #696969 at opacity 1.0 in Leave
                        // and Up is the resting look.
                        ControlFrameV3R.Background = (SolidColorBrush)new BrushConverter().ConvertFromString("#ffffff");
                    });
                    // Because of the guard, frameIndex and the mask are set only when no mask is
                    // shown. If an earlier Enter was never followed by Leave or Up, frameIndex
                    // keeps its earlier value and the mask is not resized.
                    if (!isMaskWindowShow)
                    {
                        // frameIndex is a field shared by all eight callbacks. It is overwritten
                        // with this frame's code just before being passed with targetIndex.
                        frameIndex = 113;
                        maskWindow.SetWindowSize(targetIndex, frameIndex); //壓暗其他螢幕
                        isMaskWindowShow = true;
                    }
                        break;
                // Leave reverts only the colours and the mask. FramePageBorder and the drag flag
                // are left as they are, and only Up changes those.
                case Behavior.Leave:
                    Dispatcher.Invoke(() =>
                    {
                        ControlFrameV3R.Opacity = 1.0;
                        ControlFrameV3R.Background = (SolidColorBrush)new BrushConverter().ConvertFromString("#696969");
                    });
                    // Hiding is skipped when the flag is already false, so repeated Leave or Up
                    // calls reach SetWindowHide once per shown mask.
                    if (isMaskWindowShow)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    break;
                case Behavior.Up:
                    Dispatcher.Invoke(() =>
                    {
                        ControlFrameV3R.Opacity = 1.0;
                        ControlFrameV3R.Background = (SolidColorBrush)new BrushConverter().ConvertFromString("#696969");
                        // Collapsed also removes FramePageBorder from layout, so it takes no space
                        // until something sets it visible again.
                        FramePageBorder.Visibility = Visibility.Collapsed;
                    });
                    // This call sits outside the Invoke, so it runs on the caller's thread after
                    // the UI update above has completed.
                    SetMouseDragingFlagEnable(false);
                    if (isMaskWindowShow)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    // Up passes the literal 113 rather than frameIndex, so positioning uses this
                    // frame's code even if frameIndex still holds another frame's value from a
                    // guarded Enter.
                    SetControlFramePosition(113);
                    break;
            }
        }

        /// <summary>
        /// Same three-way handling as the V3R callback, with 121 as the code for both the mask on
        /// Enter and SetControlFramePosition on Up.
        /// </summary>
        private void CallBackFrameH3U(Behavior behavior)
        {
            switch (behavior)
            {
                case Behavior.Enter:
                    Dispatcher.Invoke(() =>
                    {
                        ResetMainFrameBackground();
                        ControlFrameH3U.Opacity = 0.9;
                        ControlFrameH3U.Background = (SolidColorBrush)new BrushConverter().ConvertFromString("#ffffff");
                    });
                    // Example: entering H3U first sets frameIndex to 121 and the flag to true. A
                    // later Enter on H3M before any Leave or Up finds the flag set, so frameIndex
                    // stays 121.
                    if (!isMaskWindowShow)
                    {
                        frameIndex = 121;
                        maskWindow.SetWindowSize(targetIndex, frameIndex); //壓暗其他螢幕
                        isMaskWindowShow = true;
                    }
                    break;
                case Behavior.Leave:
                    Dispatcher.Invoke(() =>
                    {
                        ControlFrameH3U.Opacity = 1.0;
                        ControlFrameH3U.Background = (SolidColorBrush)new BrushConverter().ConvertFromString("#696969");
                    });
                    if (isMaskWindowShow)
                    {
                        // Clearing the flag here lets the next Enter on any frame size and show
                        // the mask again.
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    break;
                case Behavior.Up:
                    Dispatcher.Invoke(() =>
                    {
                        ControlFrameH3U.Opacity = 1.0;
                        ControlFrameH3U.Background = (SolidColorBrush)new BrushConverter().ConvertFromString("#696969");
                        FramePageBorder.Visibility = Visibility.Collapsed;
                    });
                    // The drag flag is cleared before the mask is hidden and the frame is
                    // positioned.
                    SetMouseDragingFlagEnable(false);
                    if (isMaskWindowShow)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    // Positioning for this frame always uses 121, whatever frameIndex currently
                    // holds.
                    SetControlFramePosition(121);
                    break;
            }
        }

        /// <summary>
        /// Handles the H3M frame in the same pattern, with code 122 for the mask on Enter and for
        /// positioning on Up.
        /// </summary>
        private void CallBackFrameH3M(Behavior behavior)
        {
            switch (behavior)
            {
                case Behavior.Enter:
                    Dispatcher.Invoke(() =>
                    {
                        ResetMainFrameBackground();
                        ControlFrameH3M.Opacity = 0.9;
                        ControlFrameH3M.Background = (SolidColorBrush)new BrushConverter().ConvertFromString("#ffffff");
                    });
                    if (!isMaskWindowShow)
                    {
                        // Only reached when no mask is shown, so 122 replaces whatever code the
                        // previous frame left in frameIndex.
                        frameIndex = 122;
                        maskWindow.SetWindowSize(targetIndex, frameIndex); //壓暗其他螢幕
                        isMaskWindowShow = true;
                    }
                    break;
                case Behavior.Leave:
                    Dispatcher.Invoke(() =>
                    {
                        ControlFrameH3M.Opacity = 1.0;
                        ControlFrameH3M.Background = (SolidColorBrush)new BrushConverter().ConvertFromString("#696969");
                    });
                    if (isMaskWindowShow)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    break;
                case Behavior.Up:
                    Dispatcher.Invoke(() =>
                    {
                        ControlFrameH3M.Opacity = 1.0;
                        ControlFrameH3M.Background = (SolidColorBrush)new BrushConverter().ConvertFromString("#696969");
                        // The border is collapsed only in Up, inside the same Invoke as the colour
                        // reset, so both changes land together.
                        FramePageBorder.Visibility = Visibility.Collapsed;
                    });
                    SetMouseDragingFlagEnable(false);
                    if (isMaskWindowShow)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    // 122 here must match the value written to frameIndex on Enter for this frame
                    // to be positioned by the code it was masked with.
                    SetControlFramePosition(122);
                    break;
            }
        }

        /// <summary>
        /// Handles the H3D frame in the same pattern, with code 123 for the mask on Enter and for
        /// positioning on Up.
        /// </summary>
        private void CallBackFrameH3D(Behavior behavior)
        {
            switch (behavior)
            {
                case Behavior.Enter:
                    Dispatcher.Invoke(() =>
                    {
                        ResetMainFrameBackground();
                        ControlFrameH3D.Opacity = 0.9;
                        ControlFrameH3D.Background = (SolidColorBrush)new BrushConverter().ConvertFromString("#ffffff");
                    });
                    if (!isMaskWindowShow)
                    {
                        // The code 123 is stored in the shared field and sent with targetIndex in
                        // the same guarded block, so the flag and the mask stay consistent.
                        frameIndex = 123;
                        maskWindow.SetWindowSize(targetIndex, frameIndex); //壓暗其他螢幕
                        isMaskWindowShow = true;
                    }
                    break;
                case Behavior.Leave:
                    Dispatcher.Invoke(() =>
                    {
                        ControlFrameH3D.Opacity = 1.0;
                        ControlFrameH3D.Background = (SolidColorBrush)new BrushConverter().ConvertFromString("#696969");
                    });
                    if (isMaskWindowShow)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    break;
                case Behavior.Up:
                    Dispatcher.Invoke(() =>
                    {
                        ControlFrameH3D.Opacity = 1.0;
                        ControlFrameH3D.Background = (SolidColorBrush)new BrushConverter().ConvertFromString("#696969");
                        FramePageBorder.Visibility = Visibility.Collapsed;
                    });
                    // Same order as the other frames: UI reset, drag flag off, mask hidden, then
                    // positioning.
                    SetMouseDragingFlagEnable(false);
                    if (isMaskWindowShow)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    // Positioning uses the literal 123, independent of the guarded frameIndex.
                    SetControlFramePosition(123);
                    break;
            }
        }

        /// <summary>
        /// Handles the HV4LU frame in the same pattern, with code 131 for the mask on Enter and for
        /// positioning on Up.
        /// </summary>
        private void CallBackFrameHV4LU(Behavior behavior)
        {
            switch (behavior)
            {
                case Behavior.Enter:
                    Dispatcher.Invoke(() =>
                    {
                        ResetMainFrameBackground();
                        ControlFrameHV4LU.Opacity = 0.9;
                        ControlFrameHV4LU.Background = (SolidColorBrush)new BrushConverter().ConvertFromString("#ffffff");
                    });
                    if (!isMaskWindowShow)
                    {
                        // 131 is stored only if no mask is currently shown. Otherwise this Enter
                        // changes colours alone.
                        frameIndex = 131;
                        maskWindow.SetWindowSize(targetIndex, frameIndex); //壓暗其他螢幕
                        isMaskWindowShow = true;
                    }
                    break;
                case Behavior.Leave:
                    Dispatcher.Invoke(() =>
                    {
                        ControlFrameHV4LU.Opacity = 1.0;
                        ControlFrameHV4LU.Background = (SolidColorBrush)new BrushConverter().ConvertFromString("#696969");
                    });
                    if (isMaskWindowShow)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    break;
                case Behavior.Up:
                    Dispatcher.Invoke(() =>
                    {
                        ControlFrameHV4LU.Opacity = 1.0;
                        ControlFrameHV4LU.Background = (SolidColorBrush)new BrushConverter().ConvertFromString("#696969");
                        // Up is the only behavior that collapses the border, so after a Leave
                        // alone it stays as it was.
                        FramePageBorder.Visibility = Visibility.Collapsed;
                    });
                    SetMouseDragingFlagEnable(false);
                    if (isMaskWindowShow)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    // Passes 131 to SetControlFramePosition after the mask has been hidden.
                    SetControlFramePosition(131);
                    break;
            }
        }

        /// <summary>
        /// Handles the HV4LD frame in the same pattern, with code 132 for the mask on Enter and for
        /// positioning on Up.
        /// </summary>
        private void CallBackFrameHV4LD(Behavior behavior)
        {
            switch (behavior)
            {
                case Behavior.Enter:
                    Dispatcher.Invoke(() =>
                    {
                        ResetMainFrameBackground();
                        ControlFrameHV4LD.Opacity = 0.9;
                        ControlFrameHV4LD.Background = (SolidColorBrush)new BrushConverter().ConvertFromString("#ffffff");
                    });
                    if (!isMaskWindowShow)
                    {
                        // 132 overwrites the shared frameIndex only inside the guard. The flag is
                        // set right after SetWindowSize so a second Enter skips this block.
                        frameIndex = 132;
                        maskWindow.SetWindowSize(targetIndex, frameIndex); //壓暗其他螢幕
                        isMaskWindowShow = true;
                    }
                    break;
                case Behavior.Leave:
                    Dispatcher.Invoke(() =>
                    {
                        ControlFrameHV4LD.Opacity = 1.0;
                        ControlFrameHV4LD.Background = (SolidColorBrush)new BrushConverter().ConvertFromString("#696969");
                    });
                    if (isMaskWindowShow)
                    {
                        // Leave hides the mask no matter which frame's Enter showed it, because
                        // the flag is shared by all eight callbacks.
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    break;
                case Behavior.Up:
                    Dispatcher.Invoke(() =>
                    {
                        ControlFrameHV4LD.Opacity = 1.0;
                        ControlFrameHV4LD.Background = (SolidColorBrush)new BrushConverter().ConvertFromString("#696969");
                        FramePageBorder.Visibility = Visibility.Collapsed;
                    });
                    SetMouseDragingFlagEnable(false);
                    if (isMaskWindowShow)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    // Uses the literal 132 for positioning after the drag flag is cleared and the
                    // mask is hidden.
                    SetControlFramePosition(132);
                    break;
            }
        }

        /// <summary>
        /// Handles the HV4RU frame in the same pattern, with code 133 for the mask on Enter and for
        /// positioning on Up.
        /// </summary>
        private void CallBackFrameHV4RU(Behavior behavior)
        {
            switch (behavior)
            {
                case Behavior.Enter:
                    Dispatcher.Invoke(() =>
                    {
                        ResetMainFrameBackground();
                        ControlFrameHV4RU.Opacity = 0.9;
                        ControlFrameHV4RU.Background = (SolidColorBrush)new BrushConverter().ConvertFromString("#ffffff");
                    });
                    if (!isMaskWindowShow)
                    {
                        // 133 is written to the shared field and passed with targetIndex only when
                        // the flag shows no mask.
                        frameIndex = 133;
                        maskWindow.SetWindowSize(targetIndex, frameIndex); //壓暗其他螢幕
                        isMaskWindowShow = true;
                    }
                    break;
                case Behavior.Leave:
                    Dispatcher.Invoke(() =>
                    {
                        ControlFrameHV4RU.Opacity = 1.0;
                        ControlFrameHV4RU.Background = (SolidColorBrush)new BrushConverter().ConvertFromString("#696969");
                    });
                    if (isMaskWindowShow)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    break;
                case Behavior.Up:
                    Dispatcher.Invoke(() =>
                    {
                        ControlFrameHV4RU.Opacity = 1.0;
                        ControlFrameHV4RU.Background = (SolidColorBrush)new BrushConverter().ConvertFromString("#696969");
                        FramePageBorder.Visibility = Visibility.Collapsed;
                    });
                    // Clearing the drag flag on the caller's thread happens after the synchronous
                    // Invoke above has returned.
                    SetMouseDragingFlagEnable(false);
                    if (isMaskWindowShow)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    // Positioning takes 133 directly, matching the Enter code above.
                    SetControlFramePosition(133);
                    break;
            }
        }

        /// <summary>
        /// Handles the HV4RD frame in the same pattern, with code 134 for the mask on Enter and for
        /// positioning on Up.
        /// </summary>
        private void CallBackFrameHV4RD(Behavior behavior)
        {
            switch (behavior)
            {
                case Behavior.Enter:
                    Dispatcher.Invoke(() =>
                    {
                        ResetMainFrameBackground();
                        ControlFrameHV4RD.Opacity = 0.9;
                        ControlFrameHV4RD.Background = (SolidColorBrush)new BrushConverter().ConvertFromString("#ffffff");
                    });
                    if (!isMaskWindowShow)
                    {
                        // 134 is written only when no mask is shown, the same guard as the other
                        // seven frames.
                        frameIndex = 134;
                        maskWindow.SetWindowSize(targetIndex, frameIndex); //壓暗其他螢幕
                        isMaskWindowShow = true;
                    }
                    break;
                case Behavior.Leave:
                    Dispatcher.Invoke(() =>
                    {
                        ControlFrameHV4RD.Opacity = 1.0;
                        ControlFrameHV4RD.Background = (SolidColorBrush)new BrushConverter().ConvertFromString("#696969");
                    });
                    if (isMaskWindowShow)
                    {
                        // The flag is reset with the hide, so a following Enter on any frame can
                        // show the mask again.
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    break;
                case Behavior.Up:
                    Dispatcher.Invoke(() =>
                    {
                        ControlFrameHV4RD.Opacity = 1.0;
                        ControlFrameHV4RD.Background = (SolidColorBrush)new BrushConverter().ConvertFromString("#696969");
                        FramePageBorder.Visibility = Visibility.Collapsed;
                    });
                    SetMouseDragingFlagEnable(false);
                    if (isMaskWindowShow)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    // Final step of Up for this frame: position with 134 once the mask is hidden
                    // and dragging is disabled.
                    SetControlFramePosition(134);
                    break;
            }
        }
    }
}
