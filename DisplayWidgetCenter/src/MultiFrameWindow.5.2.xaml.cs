/*
 * Handles Enter, Leave and Up events for fourteen ControlFrame controls, one handler per control.
 * All handlers follow the same pattern and differ only in the control they style and a hex code
 * tied to that control. Enter highlights the control on the UI thread and, if the shared mask
 * window is not showing, stores the code in frameIndex and sizes the mask from targetIndex and
 * that code. Leave restores the gray style and hides the mask. Up also hides FramePageBorder,
 * turns the drag flag off and passes the code to SetControlFramePosition. The shared
 * isMaskWindowShow flag decides whether the mask is sized or hidden, so each show is paired with
 * one hide.
 */
using System;
using System.Windows;
using System.ServiceModel;
using System.Windows.Media;
using System.Windows.Interop;
using System.Windows.Controls;
using System.Text.Json;
using SharpDX.DirectInput;
using Brushes = System.Windows.Media.Brushes;
using Color = System.Windows.Media.Color;

namespace DisplayWidgetCenter
{
    public partial class MultiFrameWindow : Window
    {
        /// <summary>
        /// Handler for ControlFrameVR3LU. Its code 0x47 appears as a literal in both the Enter and
        /// Up branches, and SetControlFramePosition receives that literal rather than frameIndex.
        /// </summary>
        private void CallBackFrameVR3LU(Behavior behavior)
        {
            // A Behavior value other than Enter, Leave or Up matches no case, so the call does
            // nothing.
            switch (behavior)
            {
                case Behavior.Enter:
                {
                    // Each case declares its own local function. The braces around each case give
                    // it a separate scope, which is why every branch can reuse the name action.
                    void action()
                    {
                        // The reset runs before this control is styled, so if it also touches this
                        // control, the white highlight set right after it is what remains.
                        ResetMainFrameBackground();
                        ControlFrameVR3LU.Opacity = 0.9;
                        ControlFrameVR3LU.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                    }
                    // The cast selects the Action overload of Dispatcher.Invoke. The call is
                    // synchronous, so the styling has finished on the UI thread before the mask
                    // logic below runs on the calling thread.
                    Dispatcher.Invoke((Action)action);            
                    // A second Enter while the mask shows, from this or any other handler, skips
                    // this block. frameIndex and the mask size then stay as the first Enter set
                    // them.
                    if (!isMaskWindowShow)
                    {
                            // frameIndex is a field shared by all fourteen handlers, and they
                            // write it only at this point, just before the mask is shown.
                            frameIndex = 0x47;

                            // targetIndex is read as it stands; none of these handlers change it.
                            maskWindow.SetWindowSize(targetIndex, frameIndex);
                            isMaskWindowShow = true;
                    }
                    break;
                }


                case Behavior.Leave:
                {
                    void action()
                    {
                        // Leave undoes Enter's opacity of 0.9 and white fill, going back to
                        // opacity 1 and #696969 gray.
                        ControlFrameVR3LU.Opacity = 1;
                        ControlFrameVR3LU.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#696969"));
                    }
                    Dispatcher.Invoke((Action)action);
                    // The flag check skips SetWindowHide when no Enter showed the mask. Clearing
                    // the flag lets the next Enter size the mask again.
                    if (isMaskWindowShow)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    break;
                }
                case Behavior.Up:
                {
                    void action()
                    {                       
                        ControlFrameVR3LU.Opacity = 1;
                        ControlFrameVR3LU.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#696969"));
                        // Up is the only branch that hides FramePageBorder; Enter and Leave never
                        // touch it.
                        FramePageBorder.Visibility = Visibility.Hidden;                       

                    }
                    Dispatcher.Invoke((Action)action);                     
                    // The drag flag is turned off first, then the mask is hidden, and only then is
                    // the position applied.
                    SetMouseDragingFlagEnable(false);
                    if (isMaskWindowShow)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    // This runs last, after the mask is hidden. It takes the literal code, so an
                    // older frameIndex left by another handler's Enter has no effect here.
                    SetControlFramePosition(0x47);              
                    break;
                }
            }
        }
        /// <summary>
        /// Handler for ControlFrameVR3LD, with code 0x48; otherwise it matches the other handlers
        /// step for step.
        /// </summary>
        private void CallBackFrameVR3LD(Behavior behavior)
        {
            switch (behavior)
            {
                case Behavior.Enter:
                {
                    void action()
                    {

                        // Clears the main frame background inside the same dispatcher call, so the
                        // reset and the new highlight are applied together.
                        ResetMainFrameBackground();
                        ControlFrameVR3LD.Opacity = 0.9;
                        ControlFrameVR3LD.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                    }
                    // Because Invoke blocks until the UI thread has run the action, the mask work
                    // below never starts before the highlight is in place.
                    Dispatcher.Invoke((Action)action);
                    // Example: with the mask hidden, Enter here sets frameIndex to 0x48 and the
                    // flag to true. If Enter on ControlFrameVR3R follows before any Leave or Up,
                    // its guard fails, so frameIndex stays 0x48 while VR3R is highlighted.
                    if (!isMaskWindowShow)
                    {
                            frameIndex = 0x48;
                            maskWindow.SetWindowSize(targetIndex, frameIndex);
                            isMaskWindowShow = true;
                    }
                    break;
                }


                case Behavior.Leave:
                {
                    void action()
                    {
                        ControlFrameVR3LD.Opacity = 1;
                        // A new SolidColorBrush is built from the hex string on every call;
                        // ColorConverter returns an object, hence the cast to Color.
                        ControlFrameVR3LD.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#696969"));
                    }
                    Dispatcher.Invoke((Action)action);
                    // The mask is hidden whichever handler showed it, because the flag is shared
                    // rather than kept per control.
                    if (isMaskWindowShow)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    break;
                }
                case Behavior.Up:
                {
                    void action()
                    {
 
                        ControlFrameVR3LD.Opacity = 1;
                        ControlFrameVR3LD.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#696969"));
                        // Hides the shared FramePageBorder regardless of which control received
                        // the Up.
                        FramePageBorder.Visibility = Visibility.Hidden;

                    }
                    Dispatcher.Invoke((Action)action);                     
                    // The drag flag is set through SetMouseDragingFlagEnable on the calling
                    // thread, outside the dispatcher action.
                    SetMouseDragingFlagEnable(false);
                    if (isMaskWindowShow)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }

                    // Applies position 0x48, the same code this handler stores in frameIndex on
                    // Enter.
                    SetControlFramePosition(0x48);             
                    break;
                }
            }
        }

        /// <summary>
        /// Handler for ControlFrameVR3R, with code 0x49 for both the mask size and the final
        /// position.
        /// </summary>
        private void CallBackFrameVR3R(Behavior behavior)
        {
            switch (behavior)
            {
                case Behavior.Enter:
                {
                    void action()
                    {
 
                        ResetMainFrameBackground();
                        ControlFrameVR3R.Opacity = 0.9;
                        ControlFrameVR3R.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                    }
                    // After this synchronous UI update, the flag check decides whether the mask is
                    // shown.
                    Dispatcher.Invoke((Action)action);
                    // Showing the mask requires the flag to be false, so the mask is sized only
                    // once per show/hide cycle.
                    if (!isMaskWindowShow)
                    {
                            // The mask is sized from this value and targetIndex together; both
                            // must be set before SetWindowSize is called.
                            frameIndex = 0x49;
                            maskWindow.SetWindowSize(targetIndex, frameIndex);
                            isMaskWindowShow = true;
                    }
                    break;
                }


                case Behavior.Leave:
                {
                    void action()
                    {
                        ControlFrameVR3R.Opacity = 1;
                        ControlFrameVR3R.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#696969"));
                    }
                    Dispatcher.Invoke((Action)action);
                    // If Up has already hidden the mask, a later Leave finds the flag false and
                    // does nothing to the mask, though it still restyles the control.
                    if (isMaskWindowShow)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    break;
                }
                case Behavior.Up:
                {
                    void action()
                    {
                        ControlFrameVR3R.Opacity = 1;
                        ControlFrameVR3R.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#696969"));
                        // The border is hidden inside the dispatcher action because it is a UI
                        // element and must be changed on the UI thread.
                        FramePageBorder.Visibility = Visibility.Hidden;
                    }
                    Dispatcher.Invoke((Action)action);                     
                    // Turning dragging off here ends the drag state after the button release,
                    // before positioning.
                    SetMouseDragingFlagEnable(false);
                    if (isMaskWindowShow)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    // Positioning follows the hide, so the mask is gone by the time the control
                    // frame is moved to 0x49.
                    SetControlFramePosition(0x49);
                    break;
                }
            }
        }
        /// <summary>
        /// Handler for ControlFrameVL3L, with code 0x51.
        /// </summary>
        private void CallBackFrameVL3L(Behavior behavior)
        {
            switch (behavior)
            {
                case Behavior.Enter:
                {
                    void action()
                    {
 
                        // The background reset comes first so the opacity and fill set next are
                        // the last values written for this control in this action.
                        ResetMainFrameBackground();
                        ControlFrameVL3L.Opacity = 0.9;
                        ControlFrameVL3L.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                    }
                    Dispatcher.Invoke((Action)action);
                    // A false flag means no other handler's Enter currently holds the mask, so
                    // this one records its code and sizes it.
                    if (!isMaskWindowShow)
                    {
                            // This handler's code is 0x51; the values used across the handlers are
                            // not contiguous.
                            frameIndex = 0x51; 
                            maskWindow.SetWindowSize(targetIndex, frameIndex);
                            isMaskWindowShow = true;
                    }
                    break;
                }

                case Behavior.Leave:
                {
                    void action()
                    {
                        ControlFrameVL3L.Opacity = 1;
                        ControlFrameVL3L.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#696969"));
                    }
                    // Restoring the control's look happens before the mask check, the same order
                    // Enter uses.
                    Dispatcher.Invoke((Action)action);
                    if (isMaskWindowShow)
                    {
                        // SetWindowHide takes no argument, so the hide does not depend on
                        // frameIndex.
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    break;
                }
                case Behavior.Up:
                {
                    void action()
                    {
                        ControlFrameVL3L.Opacity = 1;
                        ControlFrameVL3L.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#696969"));
                        FramePageBorder.Visibility = Visibility.Hidden;                       
                    }
                    Dispatcher.Invoke((Action)action);                     
                    // Up repeats Leave's restyle and mask hide, and adds the drag reset, the
                    // border hide and the positioning.
                    SetMouseDragingFlagEnable(false);
                    if (isMaskWindowShow)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    // Uses 0x51 directly, matching the value written to frameIndex on Enter.
                    SetControlFramePosition(0x51);                  
                    break;
                }
            }
        }
        /// <summary>
        /// Handler for ControlFrameVL3RU, with code 0x52.
        /// </summary>
        private void CallBackFrameVL3RU(Behavior behavior)
        {
            switch (behavior)
            {
                case Behavior.Enter:
                {
                    void action()
                    {
  
                        ResetMainFrameBackground();
                        ControlFrameVL3RU.Opacity = 0.9;
                        ControlFrameVL3RU.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                    }
                    // Runs the styling synchronously on the dispatcher; if the caller is already
                    // on the UI thread, Invoke runs it directly.
                    Dispatcher.Invoke((Action)action);
                    // When the flag is already true, Enter only restyles the control and leaves
                    // the mask alone.
                    if (!isMaskWindowShow)
                        {
                            // The value 0x52 is written to the shared frameIndex only when this
                            // handler is the one showing the mask.
                            frameIndex = 0x52;
                            maskWindow.SetWindowSize(targetIndex, frameIndex);
                            isMaskWindowShow = true;
                        }
                    break;
                }

                case Behavior.Leave:
                {
                    void action()
                    {
                        ControlFrameVL3RU.Opacity = 1;
                        ControlFrameVL3RU.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#696969"));
                    }
                    Dispatcher.Invoke((Action)action);
                    // After this block the flag is false, whatever its state before the Leave.
                    if (isMaskWindowShow)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    break;
                }
                case Behavior.Up:
                {
                    void action()
                    {
                        ControlFrameVL3RU.Opacity = 1;
                        ControlFrameVL3RU.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#696969"));
                        FramePageBorder.Visibility = Visibility.Hidden;
                    }
                    Dispatcher.Invoke((Action)action);
                    // Dragging is disabled even when no Enter preceded this Up.
                    SetMouseDragingFlagEnable(false);
                    if (isMaskWindowShow)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    // The final position uses 0x52 no matter which handler last set frameIndex.
                    SetControlFramePosition(0x52);
                    break;
                }
            }
        }
        /// <summary>
        /// Handler for ControlFrameVL3RD, with code 0x53.
        /// </summary>
        private void CallBackFrameVL3RD(Behavior behavior)
        {
            switch (behavior)
            {
                case Behavior.Enter:
                {
                    void action()
                    {
                        ResetMainFrameBackground();
                        ControlFrameVL3RD.Opacity = 0.9;
                        ControlFrameVL3RD.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                    }
                    // Invoke blocks the calling thread until the UI update completes.
                    Dispatcher.Invoke((Action)action);
                    // The flag check and the write to frameIndex are separate steps on the calling
                    // thread, so they rely on these handlers being called one after another.
                    if (!isMaskWindowShow)
                    {
                            // Example: if the mask is hidden, frameIndex becomes 0x53 and
                            // SetWindowSize receives targetIndex and 0x53.
                            frameIndex = 0x53; 
                            maskWindow.SetWindowSize(targetIndex, frameIndex);
                            isMaskWindowShow = true;
                    }
                    break;
                }
                case Behavior.Leave:
                {
                    void action()
                    {
                        ControlFrameVL3RD.Opacity = 1;
                        ControlFrameVL3RD.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#696969"));
                    }
                    // Leave does not change frameIndex, so the field keeps the last code written
                    // by an Enter.
                    Dispatcher.Invoke((Action)action);
                    if (isMaskWindowShow)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    break;
                }
                case Behavior.Up:
                {
                    void action()
                    {
 
                        ControlFrameVL3RD.Opacity = 1;
                        ControlFrameVL3RD.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#696969"));
                        FramePageBorder.Visibility = Visibility.Hidden;
                    }
                    Dispatcher.Invoke((Action)action);

                    // The drag reset comes after the UI action, so the border is already hidden
                    // when dragging is turned off.
                    SetMouseDragingFlagEnable(false);
                    if (isMaskWindowShow)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    // Moves the control frame to position 0x53 once the mask is hidden.
                    SetControlFramePosition(0x53);                  
                    break;
                }
            }
        }
        /// <summary>
        /// Handler for ControlFrameHU3U, with code 0x5b.
        /// </summary>
        private void CallBackFrameHU3U(Behavior behavior)
        {
            switch (behavior)
            {
                case Behavior.Enter:
                {
                    void action()
                    {
 
                        ResetMainFrameBackground();
                        ControlFrameHU3U.Opacity = 0.9;
                        ControlFrameHU3U.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                    }
                    // The synchronous dispatch means the highlight is visible before the mask
                    // logic below runs.
                    Dispatcher.Invoke((Action)action);
                    // The mask is shown only if no other handler has it shown.
                    if (!isMaskWindowShow)
                        {
                            // 0x5b is recorded for this control and passed to SetWindowSize next.
                            frameIndex = 0x5b;
                            maskWindow.SetWindowSize(targetIndex, frameIndex);
                            isMaskWindowShow = true;
                        }
                    break;
                }

                case Behavior.Leave:
                {
                    void action()
                    {
                        ControlFrameHU3U.Opacity = 1;
                        ControlFrameHU3U.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#696969"));
                    }
                    // The gray fill and full opacity are restored before the mask is hidden.
                    Dispatcher.Invoke((Action)action);
                    if (isMaskWindowShow)
                    {
                        // Hides the mask and clears the shared flag so any handler's next Enter
                        // can show it.
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    break;
                }
                case Behavior.Up:
                {
                    void action()
                    {

                        ControlFrameHU3U.Opacity = 1;
                        ControlFrameHU3U.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#696969"));
                        FramePageBorder.Visibility = Visibility.Hidden;
                    }
                    Dispatcher.Invoke((Action)action);                     
                    // The order is UI restore, drag flag off, mask hidden, position set; the
                    // position step comes last.
                    SetMouseDragingFlagEnable(false);
                    if (isMaskWindowShow)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    // Passes 0x5b, the same literal used on Enter.
                    SetControlFramePosition(0x5b);                   
                    break;
                }
            }
        }
        /// <summary>
        /// Handler for ControlFrameHU3DL, with code 0x5c.
        /// </summary>
        private void CallBackFrameHU3DL(Behavior behavior)
        {
            switch (behavior)
            {
                case Behavior.Enter:
                {
                    void action()
                    {
 
                        ResetMainFrameBackground();
                        ControlFrameHU3DL.Opacity = 0.9;
                        ControlFrameHU3DL.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                    }
                    // The local action runs on the UI thread; the flag and field updates that
                    // follow run on the caller's thread.
                    Dispatcher.Invoke((Action)action);
                    // If the mask was shown by another handler and not hidden, this Enter neither
                    // resizes nor re-records it.
                    if (!isMaskWindowShow)
                        {
                            // Writes 0x5c to frameIndex immediately before sizing the mask.
                            frameIndex = 0x5c; 
                            maskWindow.SetWindowSize(targetIndex, frameIndex);
                            isMaskWindowShow = true;
                        }
                    break;
                }

                case Behavior.Leave:
                {
                    void action()
                    {
                        ControlFrameHU3DL.Opacity = 1;
                        ControlFrameHU3DL.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#696969"));
                    }
                    Dispatcher.Invoke((Action)action);
                    // The flag is read and cleared here without re-sizing, so a later Enter starts
                    // from a hidden mask.
                    if (isMaskWindowShow)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    break;
                }
                case Behavior.Up:
                {
                    void action()
                    {
 
                        ControlFrameHU3DL.Opacity = 1;
                        ControlFrameHU3DL.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#696969"));
                        FramePageBorder.Visibility = Visibility.Hidden;
                    }
                    Dispatcher.Invoke((Action)action);                     
                    // Disables dragging whether or not the mask is showing.
                    SetMouseDragingFlagEnable(false);
                    if (isMaskWindowShow)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    // Applies 0x5c even if frameIndex currently holds another handler's value.
                    SetControlFramePosition(0x5c);                 
                    break;
                }
            }
        }
        /// <summary>
        /// Handler for ControlFrameHU3DR, with code 0x5d.
        /// </summary>
        private void CallBackFrameHU3DR(Behavior behavior)
        {
            switch (behavior)
            {
                case Behavior.Enter:
                {
                    void action()
                    {
 
                        ResetMainFrameBackground();
                        ControlFrameHU3DR.Opacity = 0.9;
                        ControlFrameHU3DR.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                    }
                    // Waits for the UI update before continuing to the mask check.
                    Dispatcher.Invoke((Action)action);
                    if (!isMaskWindowShow)
                        {
                            // The code 0x5d goes into the shared field and then into SetWindowSize
                            // along with targetIndex.
                            frameIndex = 0x5d; 
                            maskWindow.SetWindowSize(targetIndex, frameIndex);
                            isMaskWindowShow = true;
                        }
                    break;
                }

                case Behavior.Leave:
                {
                    void action()
                    {
                        ControlFrameHU3DR.Opacity = 1;
                        ControlFrameHU3DR.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#696969"));
                    }
                    Dispatcher.Invoke((Action)action);
                    // Leave hides the mask only if the flag says it is showing.
                    if (isMaskWindowShow)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    break;
                }
                case Behavior.Up:
                {
                    void action()
                    {

                        ControlFrameHU3DR.Opacity = 1;
                        ControlFrameHU3DR.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#696969"));
                        FramePageBorder.Visibility = Visibility.Hidden;
                    }
                    Dispatcher.Invoke((Action)action);                     
                    // Dragging is switched off after the UI action has hidden the border.
                    SetMouseDragingFlagEnable(false);
                    if (isMaskWindowShow)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }

                    // Positions the control frame with 0x5d as the final step of Up.
                    SetControlFramePosition(0x5d);               
                    break;
                }
            }
        }
        /// <summary>
        /// Handler for ControlFrameHD3UL, with code 0x65.
        /// </summary>
        private void CallBackFrameHD3UL(Behavior behavior)
        {
            switch (behavior)
            {
                case Behavior.Enter:
                {
                    void action()
                    {
 
                        ResetMainFrameBackground();
                        ControlFrameHD3UL.Opacity = 0.9;
                        ControlFrameHD3UL.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                    }
                    // Synchronous dispatch; the highlight is in place before the flag is checked.
                    Dispatcher.Invoke((Action)action);
                    if (!isMaskWindowShow)
                        {
                            // 0x65 is stored for this control only when the mask is being shown
                            // fresh.
                            frameIndex = 0x65; 
                            maskWindow.SetWindowSize(targetIndex, frameIndex);
                            isMaskWindowShow = true;
                        }
                    break;
                }

                case Behavior.Leave:
                {
                    void action()
                    {
                        ControlFrameHD3UL.Opacity = 1;
                        ControlFrameHD3UL.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#696969"));
                    }
                    // Leave restores this control's gray look on the UI thread before touching the
                    // mask.
                    Dispatcher.Invoke((Action)action);
                    if (isMaskWindowShow)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    break;
                }
                case Behavior.Up:
                {
                    void action()
                    {

                        ControlFrameHD3UL.Opacity = 1;
                        ControlFrameHD3UL.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#696969"));
                        FramePageBorder.Visibility = Visibility.Hidden;
                    }
                    Dispatcher.Invoke((Action)action);
                    // Up ends dragging, hides the mask if shown, then positions.
                    SetMouseDragingFlagEnable(false);
                    if (isMaskWindowShow)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    // Applies 0x65, matching the Enter branch.
                    SetControlFramePosition(0x65);
                    break;
                }
            }
        }
        /// <summary>
        /// Handler for ControlFrameHD3UR, with code 0x66.
        /// </summary>
        private void CallBackFrameHD3UR(Behavior behavior)
        {
            switch (behavior)
            {
                case Behavior.Enter:
                {
                    void action()
                    {
 
                        ResetMainFrameBackground();
                        ControlFrameHD3UR.Opacity = 0.9;
                        ControlFrameHD3UR.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                    }
                    // The UI thread applies the reset and the white highlight before this call
                    // returns.
                    Dispatcher.Invoke((Action)action);
                    if (!isMaskWindowShow)
                    {
                            // When the mask is hidden, 0x66 is recorded and used to size it.
                            frameIndex = 0x66; 
                            maskWindow.SetWindowSize(targetIndex, frameIndex);
                            isMaskWindowShow = true;
                    }
                    break;
                }

                case Behavior.Leave:
                {
                    void action()
                    {
                        ControlFrameHD3UR.Opacity = 1;
                        ControlFrameHD3UR.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#696969"));
                    }
                    // Restores opacity 1 and the gray brush before the mask check.
                    Dispatcher.Invoke((Action)action);
                    if (isMaskWindowShow)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    break;
                }
                case Behavior.Up:
                {
                    void action()
                    {

                        ControlFrameHD3UR.Opacity = 1;
                        ControlFrameHD3UR.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#696969"));
                        FramePageBorder.Visibility = Visibility.Hidden;
                    }
                    Dispatcher.Invoke((Action)action);                     
                    // The drag flag is cleared before the position call, like every other Up
                    // branch.
                    SetMouseDragingFlagEnable(false);
                    if (isMaskWindowShow)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    // Final placement uses 0x66 directly.
                    SetControlFramePosition(0x66);                  
                    break;
                }
            }
        }
        /// <summary>
        /// Handler for ControlFrameHD3D, with code 0x67.
        /// </summary>
        private void CallBackFrameHD3D(Behavior behavior)
        {
            switch (behavior)
            {
                case Behavior.Enter:
                {
                    void action()
                    {
 
                        ResetMainFrameBackground();
                        ControlFrameHD3D.Opacity = 0.9;
                        ControlFrameHD3D.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                    }
                    // Blocks until the UI thread has applied the highlight.
                    Dispatcher.Invoke((Action)action);
                    if (!isMaskWindowShow)
                        {
                            // 0x67 is written to frameIndex only if no mask is showing.
                            frameIndex = 0x67;
                            maskWindow.SetWindowSize(targetIndex, frameIndex);
                            isMaskWindowShow = true;
                        }
                    break;
                }

                case Behavior.Leave:
                {
                    void action()
                    {
                        ControlFrameHD3D.Opacity = 1;
                        ControlFrameHD3D.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#696969"));
                    }
                    // Leave ends with the mask hidden and the flag false.
                    Dispatcher.Invoke((Action)action);
                    if (isMaskWindowShow)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    break;
                }
                case Behavior.Up:
                {
                    void action()
                    {
 
                        ControlFrameHD3D.Opacity = 1;
                        ControlFrameHD3D.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#696969"));
                        FramePageBorder.Visibility = Visibility.Hidden;
                    }
                    Dispatcher.Invoke((Action)action);                     
                    // Dragging is turned off after the border is hidden on the UI thread.
                    SetMouseDragingFlagEnable(false);
                    if (isMaskWindowShow)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    // Positions with 0x67 once the mask is hidden.
                    SetControlFramePosition(0x67);                  
                    break;
                }
            }
        }
        /// <summary>
        /// Handler for ControlFrameV3L, with code 0x6f.
        /// </summary>
        private void CallBackFrameV3L(Behavior behavior)
        {
            switch (behavior)
            {
                case Behavior.Enter:
                {
                    void action()
                    {
                        ResetMainFrameBackground();
                        ControlFrameV3L.Opacity = 0.9;
                        ControlFrameV3L.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                    }
                    // The styling runs synchronously, so the mask logic below sees it completed.
                    Dispatcher.Invoke((Action)action);
                    if (!isMaskWindowShow)
                        {
                            // If the mask is hidden, 0x6f becomes frameIndex and sizes the mask.
                            frameIndex = 0x6f;
                            maskWindow.SetWindowSize(targetIndex, frameIndex);
                            isMaskWindowShow = true;
                        }
                    break;
                }

                case Behavior.Leave:
                {
                    void action()
                    {
                        ControlFrameV3L.Opacity = 1;
                        ControlFrameV3L.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#696969"));
                    }
                    // Gray style is restored first, then the mask is hidden if the shared flag is
                    // set.
                    Dispatcher.Invoke((Action)action);
                    if (isMaskWindowShow)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    break;
                }
                case Behavior.Up:
                {
                    void action()
                    {
 
                        ControlFrameV3L.Opacity = 1;
                        ControlFrameV3L.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#696969"));
                        FramePageBorder.Visibility = Visibility.Hidden;
                    }
                    Dispatcher.Invoke((Action)action);                     
                    // Up clears dragging, then hides the mask, then positions with this handler's
                    // code.
                    SetMouseDragingFlagEnable(false);
                    if (isMaskWindowShow)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    // Applies 0x6f, the literal also used on Enter.
                    SetControlFramePosition(0x6f);                  
                    break;
                }
            }
        }
        /// <summary>
        /// Handler for ControlFrameV3M, with code 0x70.
        /// </summary>
        private void CallBackFrameV3M(Behavior behavior)
        {
            switch (behavior)
            {
                case Behavior.Enter:
                {
                    void action()
                    {
 
                        ResetMainFrameBackground();
                        ControlFrameV3M.Opacity = 0.9;
                        ControlFrameV3M.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                    }
                    // Invoke runs the styling on the UI thread and returns only after it finishes.
                    Dispatcher.Invoke((Action)action);
                    if (!isMaskWindowShow)
                        {
                            // 0x70 is stored in the shared field only when this Enter is the one
                            // showing the mask.
                            frameIndex = 0x70;
                            maskWindow.SetWindowSize(targetIndex, frameIndex);
                            isMaskWindowShow = true;
                        }
                    break;
                }

                case Behavior.Leave:
                {
                    void action()
                    {
                        ControlFrameV3M.Opacity = 1;
                        ControlFrameV3M.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#696969"));
                    }
                    // Leave restores the control, then hides the mask only if the flag shows it is
                    // up.
                    Dispatcher.Invoke((Action)action);
                    if (isMaskWindowShow)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    break;
                }
                case Behavior.Up:
                {
                    void action()
                    {

                        ControlFrameV3M.Opacity = 1;
                        ControlFrameV3M.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#696969"));
                        FramePageBorder.Visibility = Visibility.Hidden;
                    }
                    Dispatcher.Invoke((Action)action);
                    // Dragging is turned off before the mask hide and the positioning that follow.
                    SetMouseDragingFlagEnable(false);
                    if (isMaskWindowShow)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    // Positions the frame with 0x70 as the last step, after the mask is hidden.
                    SetControlFramePosition(0x70);
                    break;
                }
            }
        }
    }
}
