#pragma warning disable CA1416
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace DisplayWidgetCenter;

/// <summary>
/// 多行多列显示器界面
/// </summary>
public partial class MultiFrameWindow : Window
{
    /// <summary>
    ///     Control冻结方式
    /// </summary>
    private void CallBackFrameVLL(Behavior behavior)
    {
        // Only Enter, Leave and Up are handled here. Any other Behavior value matches no case, so
        // neither the zone nor the mask changes.
        switch (behavior)
        {
            case Behavior.Enter:
                // The delegate calls ResetMainFrameBackground first and applies this zone's
                // highlight after it. That order keeps the reset from wiping out the new 0.9
                // opacity and white brush.
                Action action0 = delegate
                {
                    ResetMainFrameBackground();
                    ControlFrameVLL.Opacity = 0.9;
                    ControlFrameVLL.Background = BrushWhite;
                };
                // Dispatcher.Invoke runs the delegate synchronously on the window's dispatcher
                // thread and returns only when it is done. The highlight is therefore applied
                // before the mask logic below runs, and a call from the UI thread itself runs the
                // delegate inline.
                Dispatcher.Invoke(action0);
                // A second Enter while the flag is true neither resizes the mask nor touches
                // frameIndex. For example, if another zone's Enter came first with no Leave or Up
                // in between, frameIndex keeps that zone's code instead of 31.
                if (!isMaskWindowShow)
                {
                    // 31 is this zone's code, and the Up branch passes the same 31 to
                    // SetControlFramePosition, so the two literals have to change together.
                    frameIndex = 31;
                    // SetWindowSize receives targetIndex together with the new code. targetIndex
                    // is never assigned in this file, so it must already hold its value when Enter
                    // arrives.
                    maskWindow.SetWindowSize(targetIndex, frameIndex);
                    isMaskWindowShow = true;
                }

                break;
            // Leave only reverts the look and hides the mask. It never calls
            // SetControlFramePosition, so leaving a zone commits nothing.
            case Behavior.Leave:
                Action action11 = delegate
                {
                    ControlFrameVLL.Opacity = 1.0;
                    ControlFrameVLL.Background = BrushGray;
                };
                Dispatcher.Invoke(action11);
                // Hiding is guarded by the same flag, so a Leave with no mask shown skips
                // SetWindowHide. Clearing the flag lets the next Enter size and show the mask
                // again.
                if (isMaskWindowShow)
                {
                    maskWindow.SetWindowHide();
                    isMaskWindowShow = false;
                }

                break;
            // Up reverts the zone and also hides FramePageBorder, which Enter and Leave never
            // touch. It then ends dragging and commits the zone's code.
            case Behavior.Up:
                Action action2 = delegate
                {
                    ControlFrameVLL.Opacity = 1.0;
                    ControlFrameVLL.Background = BrushGray;
                    FramePageBorder.Visibility = Visibility.Hidden;
                };
                Dispatcher.Invoke(action2);
                // Only the Up branch switches dragging off, and Leave leaves it unchanged. Moving
                // between zones therefore keeps a drag alive until a release happens over one of
                // them.
                SetMouseDraggingFlagEnable(false);
                if (isMaskWindowShow)
                {
                    maskWindow.SetWindowHide();
                    isMaskWindowShow = false;
                }

                // SetControlFramePosition(31) runs last, after the hide call and the flag reset,
                // so it starts with isMaskWindowShow already false.
                SetControlFramePosition(31);
                break;
        }
    }

    /// <summary>
    ///     ControlVLR冻结方式
    /// </summary>
    private void CallBackFrameVLR(Behavior behavior)
    {
        // ControlFrameVLR follows the VLL steps with code 32, and values other than Enter, Leave
        // and Up do nothing.
        switch (behavior)
        {
            case Behavior.Enter:
                Action action0 = delegate
                {
                    ResetMainFrameBackground();
                    ControlFrameVLR.Opacity = 0.9;
                    ControlFrameVLR.Background = BrushWhite;
                };
                Dispatcher.Invoke(action0);
                if (!isMaskWindowShow)
                {
                    // Code 32 is stored only while no mask is shown. If the mask is already up,
                    // the earlier zone's code stays in frameIndex.
                    frameIndex = 32;
                    maskWindow.SetWindowSize(targetIndex, frameIndex);
                    isMaskWindowShow = true;
                }

                break;
            case Behavior.Leave:
                Action action11 = delegate
                {
                    ControlFrameVLR.Opacity = 1.0;
                    ControlFrameVLR.Background = BrushGray;
                };
                // Invoke blocks until the gray, fully opaque look is restored, and only then is
                // the mask flag checked.
                Dispatcher.Invoke(action11);
                if (isMaskWindowShow)
                {
                    maskWindow.SetWindowHide();
                    isMaskWindowShow = false;
                }

                break;
            case Behavior.Up:
                Action action2 = delegate
                {
                    ControlFrameVLR.Opacity = 1.0;
                    ControlFrameVLR.Background = BrushGray;
                    FramePageBorder.Visibility = Visibility.Hidden;
                };
                Dispatcher.Invoke(action2);
                SetMouseDraggingFlagEnable(false);
                if (isMaskWindowShow)
                {
                    maskWindow.SetWindowHide();
                    isMaskWindowShow = false;
                }

                // Committing 32 comes after dragging is off and isMaskWindowShow is false, and it
                // matches the 32 stored on Enter.
                SetControlFramePosition(32);
                break;
        }
    }

    /// <summary>
    ///     ControlVRL冻结方式
    /// </summary>
    private void CallBackFrameVRL(Behavior behavior)
    {
        // ControlFrameVRL uses code 41 in both its Enter and Up branches. Leave changes only the
        // brush, the opacity and the mask.
        switch (behavior)
        {
            case Behavior.Enter:
                Action action0 = delegate
                {
                    ResetMainFrameBackground();
                    ControlFrameVRL.Opacity = 0.9;
                    ControlFrameVRL.Background = BrushWhite;
                };
                Dispatcher.Invoke(action0);
                if (!isMaskWindowShow)
                {
                    // 41 replaces frameIndex only when the mask is hidden, so the value sent to
                    // SetWindowSize is this zone's code only when no other zone's mask is up.
                    frameIndex = 41;
                    maskWindow.SetWindowSize(targetIndex, frameIndex);
                    isMaskWindowShow = true;
                }

                break;
            case Behavior.Leave:
                Action action11 = delegate
                {
                    ControlFrameVRL.Opacity = 1.0;
                    ControlFrameVRL.Background = BrushGray;
                };
                // The revert runs on the dispatcher thread before the mask is hidden, so the zone
                // turns gray while the mask may still be visible.
                Dispatcher.Invoke(action11);
                if (isMaskWindowShow)
                {
                    maskWindow.SetWindowHide();
                    isMaskWindowShow = false;
                }

                break;
            case Behavior.Up:
                Action action2 = delegate
                {
                    ControlFrameVRL.Opacity = 1.0;
                    ControlFrameVRL.Background = BrushGray;
                    FramePageBorder.Visibility = Visibility.Hidden;
                };
                Dispatcher.Invoke(action2);
                SetMouseDraggingFlagEnable(false);
                if (isMaskWindowShow)
                {
                    maskWindow.SetWindowHide();
                    isMaskWindowShow = false;
                }

                // This 41 must match the one stored on Enter. Otherwise the mask would be sized
                // for one code while another is committed.
                SetControlFramePosition(41);
                break;
        }
    }

    /// <summary>
    ///     ControlVRR冻结方式
    /// </summary>
    private void CallBackFrameVRR(Behavior behavior)
    {
        // For ControlFrameVRR, Enter highlights the zone and sizes the mask with 42, Leave reverts
        // it, and Up reverts it and commits 42.
        switch (behavior)
        {
            case Behavior.Enter:
                Action action0 = delegate
                {
                    ResetMainFrameBackground();
                    ControlFrameVRR.Opacity = 0.9;
                    ControlFrameVRR.Background = BrushWhite;
                };
                // Because Invoke is synchronous, ResetMainFrameBackground and the white highlight
                // have both taken effect before isMaskWindowShow is read.
                Dispatcher.Invoke(action0);
                if (!isMaskWindowShow)
                {
                    frameIndex = 42;
                    maskWindow.SetWindowSize(targetIndex, frameIndex);
                    isMaskWindowShow = true;
                }

                break;
            case Behavior.Leave:
                Action action11 = delegate
                {
                    ControlFrameVRR.Opacity = 1.0;
                    ControlFrameVRR.Background = BrushGray;
                };
                Dispatcher.Invoke(action11);
                // With the flag already false, for example on a Leave after Up has hidden the
                // mask, only the colours are reverted and SetWindowHide is skipped.
                if (isMaskWindowShow)
                {
                    maskWindow.SetWindowHide();
                    isMaskWindowShow = false;
                }

                break;
            case Behavior.Up:
                Action action2 = delegate
                {
                    ControlFrameVRR.Opacity = 1.0;
                    ControlFrameVRR.Background = BrushGray;
                    FramePageBorder.Visibility = Visibility.Hidden;
                };
                Dispatcher.Invoke(action2);
                SetMouseDraggingFlagEnable(false);
                if (isMaskWindowShow)
                {
                    maskWindow.SetWindowHide();
                    isMaskWindowShow = false;
                }

                // Up commits 42 last, once the mask hide call and the flag reset are done.
                SetControlFramePosition(42);
                break;
        }
    }

    /// <summary>
    ///     ControlHUU冻结方式
    /// </summary>
    private void CallBackFrameHUU(Behavior behavior)
    {
        // ControlFrameHUU pairs with code 51, which is stored on Enter when no mask is shown and
        // committed on Up.
        switch (behavior)
        {
            case Behavior.Enter:
                Action action0 = delegate
                {
                    ResetMainFrameBackground();
                    ControlFrameHUU.Opacity = 0.9;
                    ControlFrameHUU.Background = BrushWhite;
                };
                // The opacity and brush writes go through the dispatcher, while the mask calls
                // that follow run on whichever thread delivered the Behavior.
                Dispatcher.Invoke(action0);
                if (!isMaskWindowShow)
                {
                    frameIndex = 51;
                    maskWindow.SetWindowSize(targetIndex, frameIndex);
                    isMaskWindowShow = true;
                }

                break;
            case Behavior.Leave:
                Action action11 = delegate
                {
                    ControlFrameHUU.Opacity = 1.0;
                    ControlFrameHUU.Background = BrushGray;
                };
                Dispatcher.Invoke(action11);
                if (isMaskWindowShow)
                {
                    maskWindow.SetWindowHide();
                    isMaskWindowShow = false;
                }

                break;
            case Behavior.Up:
                Action action2 = delegate
                {
                    ControlFrameHUU.Opacity = 1.0;
                    ControlFrameHUU.Background = BrushGray;
                    FramePageBorder.Visibility = Visibility.Hidden;
                };
                // FramePageBorder is set to Hidden only inside this Up delegate, so Enter and
                // Leave leave its visibility as it was.
                Dispatcher.Invoke(action2);
                SetMouseDraggingFlagEnable(false);
                if (isMaskWindowShow)
                {
                    maskWindow.SetWindowHide();
                    isMaskWindowShow = false;
                }

                // Position 51 is applied after dragging has been disabled, so a later Enter on any
                // zone finds the drag already ended by this call.
                SetControlFramePosition(51);
                break;
        }
    }

    /// <summary>
    ///     ControlHUD冻结方式
    /// </summary>
    private void CallBackFrameHUD(Behavior behavior)
    {
        // ControlFrameHUD uses code 52 in the same Enter, Leave and Up steps, and any other
        // Behavior is ignored.
        switch (behavior)
        {
            case Behavior.Enter:
                Action action0 = delegate
                {
                    ResetMainFrameBackground();
                    ControlFrameHUD.Opacity = 0.9;
                    ControlFrameHUD.Background = BrushWhite;
                };
                Dispatcher.Invoke(action0);
                if (!isMaskWindowShow)
                {
                    // 52 is written to frameIndex just before SetWindowSize reads it, and only on
                    // a first Enter while isMaskWindowShow is false.
                    frameIndex = 52;
                    maskWindow.SetWindowSize(targetIndex, frameIndex);
                    isMaskWindowShow = true;
                }

                break;
            case Behavior.Leave:
                Action action11 = delegate
                {
                    ControlFrameHUD.Opacity = 1.0;
                    ControlFrameHUD.Background = BrushGray;
                };
                // Leave reverts to opacity 1.0 and BrushGray on the dispatcher thread, then hides
                // the mask only if the flag says it is shown.
                Dispatcher.Invoke(action11);
                if (isMaskWindowShow)
                {
                    maskWindow.SetWindowHide();
                    isMaskWindowShow = false;
                }

                break;
            case Behavior.Up:
                Action action2 = delegate
                {
                    ControlFrameHUD.Opacity = 1.0;
                    ControlFrameHUD.Background = BrushGray;
                    FramePageBorder.Visibility = Visibility.Hidden;
                };
                Dispatcher.Invoke(action2);
                SetMouseDraggingFlagEnable(false);
                if (isMaskWindowShow)
                {
                    maskWindow.SetWindowHide();
                    isMaskWindowShow = false;
                }

                // The commit uses the literal 52 rather than frameIndex. A zone entered while
                // another zone's mask was still up therefore commits its own code anyway.
                SetControlFramePosition(52);
                break;
        }
    }

    /// <summary>
    ///     ControlHDU冻结方式
    /// </summary>
    private void CallBackFrameHDU(Behavior behavior)
    {
        // ControlFrameHDU uses code 61 for both sizing the mask on Enter and positioning on Up.
        switch (behavior)
        {
            case Behavior.Enter:
                Action action0 = delegate
                {
                    ResetMainFrameBackground();
                    ControlFrameHDU.Opacity = 0.9;
                    ControlFrameHDU.Background = BrushWhite;
                };
                Dispatcher.Invoke(action0);
                if (!isMaskWindowShow)
                {
                    // When the mask is already shown, this assignment is skipped and frameIndex
                    // keeps the code of the zone that first showed it.
                    frameIndex = 61;
                    maskWindow.SetWindowSize(targetIndex, frameIndex);
                    isMaskWindowShow = true;
                }

                break;
            case Behavior.Leave:
                Action action11 = delegate
                {
                    ControlFrameHDU.Opacity = 1.0;
                    ControlFrameHDU.Background = BrushGray;
                };
                Dispatcher.Invoke(action11);
                if (isMaskWindowShow)
                {
                    maskWindow.SetWindowHide();
                    isMaskWindowShow = false;
                }

                break;
            case Behavior.Up:
                Action action2 = delegate
                {
                    ControlFrameHDU.Opacity = 1.0;
                    ControlFrameHDU.Background = BrushGray;
                    FramePageBorder.Visibility = Visibility.Hidden;
                };
                // The Up delegate restores the look and hides FramePageBorder in one dispatcher
                // call, before dragging is turned off.
                Dispatcher.Invoke(action2);
                SetMouseDraggingFlagEnable(false);
                if (isMaskWindowShow)
                {
                    maskWindow.SetWindowHide();
                    isMaskWindowShow = false;
                }

                // 61 is passed after isMaskWindowShow has been reset to false, matching the code
                // stored on Enter.
                SetControlFramePosition(61);
                break;
        }
    }

    /// <summary>
    ///     ControlHDD冻结方式
    /// </summary>
    private void CallBackFrameHDD(Behavior behavior)
    {
        // ControlFrameHDD uses code 62. Enter raises the highlight to white at 0.9, and Leave or
        // Up drops it back to gray at 1.0.
        switch (behavior)
        {
            case Behavior.Enter:
                Action action0 = delegate
                {
                    ResetMainFrameBackground();
                    ControlFrameHDD.Opacity = 0.9;
                    ControlFrameHDD.Background = BrushWhite;
                };
                Dispatcher.Invoke(action0);
                if (!isMaskWindowShow)
                {
                    // 62 goes to frameIndex and straight on to SetWindowSize, together with the
                    // already set targetIndex.
                    frameIndex = 62;
                    maskWindow.SetWindowSize(targetIndex, frameIndex);
                    isMaskWindowShow = true;
                }

                break;
            case Behavior.Leave:
                Action action11 = delegate
                {
                    ControlFrameHDD.Opacity = 1.0;
                    ControlFrameHDD.Background = BrushGray;
                };
                Dispatcher.Invoke(action11);
                // Clearing the flag here is what lets the next Enter on any zone size and show the
                // mask again.
                if (isMaskWindowShow)
                {
                    maskWindow.SetWindowHide();
                    isMaskWindowShow = false;
                }

                break;
            case Behavior.Up:
                Action action2 = delegate
                {
                    ControlFrameHDD.Opacity = 1.0;
                    ControlFrameHDD.Background = BrushGray;
                    FramePageBorder.Visibility = Visibility.Hidden;
                };
                Dispatcher.Invoke(action2);
                SetMouseDraggingFlagEnable(false);
                if (isMaskWindowShow)
                {
                    maskWindow.SetWindowHide();
                    isMaskWindowShow = false;
                }

                // Committing 62 ends the Up sequence after the visual reset, the drag flag change
                // and the mask hide call.
                SetControlFramePosition(62);
                break;
        }
    }

    /// <summary>
    ///     ControlFrameVR3LU冻结方式
    /// </summary>
    private void CallBackFrameVR3LU(Behavior behavior)
    {
        // ControlFrameVR3LU uses code 71 and follows the same three branches. Other Behavior
        // values leave everything untouched.
        switch (behavior)
        {
            case Behavior.Enter:
                Action action0 = delegate
                {
                    ResetMainFrameBackground();
                    ControlFrameVR3LU.Opacity = 0.9;
                    ControlFrameVR3LU.Background = BrushWhite;
                };
                Dispatcher.Invoke(action0);
                if (!isMaskWindowShow)
                {
                    // 71 is stored only while the mask is hidden. A repeated Enter with the mask
                    // up keeps the old code and makes no new SetWindowSize call.
                    frameIndex = 71;
                    maskWindow.SetWindowSize(targetIndex, frameIndex);
                    isMaskWindowShow = true;
                }

                break;
            case Behavior.Leave:
                Action action11 = delegate
                {
                    ControlFrameVR3LU.Opacity = 1.0;
                    ControlFrameVR3LU.Background = BrushGray;
                };
                Dispatcher.Invoke(action11);
                if (isMaskWindowShow)
                {
                    maskWindow.SetWindowHide();
                    isMaskWindowShow = false;
                }

                break;
            case Behavior.Up:
                Action action2 = delegate
                {
                    ControlFrameVR3LU.Opacity = 1.0;
                    ControlFrameVR3LU.Background = BrushGray;
                    FramePageBorder.Visibility = Visibility.Hidden;
                };
                // Invoke returns only after FramePageBorder is hidden and the zone is gray, and
                // only then is dragging disabled.
                Dispatcher.Invoke(action2);
                SetMouseDraggingFlagEnable(false);
                if (isMaskWindowShow)
                {
                    maskWindow.SetWindowHide();
                    isMaskWindowShow = false;
                }

                // The 71 here has to match the 71 set on Enter, so that the committed position
                // agrees with the mask that was shown.
                SetControlFramePosition(71);
                break;
        }
    }

    /// <summary>
    ///     ControlFrameVR3LD冻结方式
    /// </summary>
    private void CallBackFrameVR3LD(Behavior behavior)
    {
        // ControlFrameVR3LD uses code 72 for both mask sizing on Enter and positioning on Up.
        switch (behavior)
        {
            case Behavior.Enter:
                Action action0 = delegate
                {
                    ResetMainFrameBackground();
                    ControlFrameVR3LD.Opacity = 0.9;
                    ControlFrameVR3LD.Background = BrushWhite;
                };
                Dispatcher.Invoke(action0);
                if (!isMaskWindowShow)
                {
                    // 72 overwrites frameIndex only on an Enter that finds isMaskWindowShow false,
                    // and the flag is set to true right after sizing.
                    frameIndex = 72;
                    maskWindow.SetWindowSize(targetIndex, frameIndex);
                    isMaskWindowShow = true;
                }

                break;
            case Behavior.Leave:
                Action action11 = delegate
                {
                    ControlFrameVR3LD.Opacity = 1.0;
                    ControlFrameVR3LD.Background = BrushGray;
                };
                // Leave restores opacity 1.0 and the gray brush, but FramePageBorder and the
                // dragging flag stay as they were.
                Dispatcher.Invoke(action11);
                if (isMaskWindowShow)
                {
                    maskWindow.SetWindowHide();
                    isMaskWindowShow = false;
                }

                break;
            case Behavior.Up:
                Action action2 = delegate
                {
                    ControlFrameVR3LD.Opacity = 1.0;
                    ControlFrameVR3LD.Background = BrushGray;
                    FramePageBorder.Visibility = Visibility.Hidden;
                };
                Dispatcher.Invoke(action2);
                SetMouseDraggingFlagEnable(false);
                if (isMaskWindowShow)
                {
                    maskWindow.SetWindowHide();
                    isMaskWindowShow = false;
                }

                // Up commits 72 once the mask hide call and the flag reset are done.
                SetControlFramePosition(72);
                break;
        }
    }

    /// <summary>
    ///     ControlFrameVR3R冻结方式
    /// </summary>
    private void CallBackFrameVR3R(Behavior behavior)
    {
        // ControlFrameVR3R uses code 73 in its Enter and Up branches, following the same steps as
        // the other zone callbacks.
        switch (behavior)
        {
            case Behavior.Enter:
                Action action0 = delegate
                {
                    ResetMainFrameBackground();
                    ControlFrameVR3R.Opacity = 0.9;
                    ControlFrameVR3R.Background = BrushWhite;
                };
                Dispatcher.Invoke(action0);
                if (!isMaskWindowShow)
                {
                    // With no mask shown, frameIndex becomes 73 and the mask is sized from
                    // targetIndex and 73. Otherwise both calls are skipped.
                    frameIndex = 73;
                    maskWindow.SetWindowSize(targetIndex, frameIndex);
                    isMaskWindowShow = true;
                }

                break;
            case Behavior.Leave:
                Action action11 = delegate
                {
                    ControlFrameVR3R.Opacity = 1.0;
                    ControlFrameVR3R.Background = BrushGray;
                };
                // The dispatcher call reverts only this zone, and the flag check below decides
                // whether SetWindowHide is needed.
                Dispatcher.Invoke(action11);
                if (isMaskWindowShow)
                {
                    maskWindow.SetWindowHide();
                    isMaskWindowShow = false;
                }

                break;
            case Behavior.Up:
                Action action2 = delegate
                {
                    ControlFrameVR3R.Opacity = 1.0;
                    ControlFrameVR3R.Background = BrushGray;
                    FramePageBorder.Visibility = Visibility.Hidden;
                };
                Dispatcher.Invoke(action2);
                SetMouseDraggingFlagEnable(false);
                if (isMaskWindowShow)
                {
                    maskWindow.SetWindowHide();
                    isMaskWindowShow = false;
                }

                // 73 is committed last and must stay equal to the 73 stored on Enter.
                SetControlFramePosition(73);
                break;
        }
    }

    /// <summary>
    ///     ControlFrameVL3L冻结方式
    /// </summary>
    private void CallBackFrameVL3L(Behavior behavior)
    {
        // ControlFrameVL3L uses code 81. Enter highlights it, Leave reverts it, and Up reverts it,
        // hides the page border and commits 81.
        switch (behavior)
        {
            case Behavior.Enter:
                Action action0 = delegate
                {
                    ResetMainFrameBackground();
                    ControlFrameVL3L.Opacity = 0.9;
                    ControlFrameVL3L.Background = BrushWhite;
                };
                Dispatcher.Invoke(action0);
                if (!isMaskWindowShow)
                {
                    // 81 is written only when the mask is hidden, so an Enter arriving while
                    // another zone's mask is up keeps the previous frameIndex.
                    frameIndex = 81;
                    maskWindow.SetWindowSize(targetIndex, frameIndex);
                    isMaskWindowShow = true;
                }

                break;
            case Behavior.Leave:
                Action action11 = delegate
                {
                    ControlFrameVL3L.Opacity = 1.0;
                    ControlFrameVL3L.Background = BrushGray;
                };
                Dispatcher.Invoke(action11);
                if (isMaskWindowShow)
                {
                    maskWindow.SetWindowHide();
                    isMaskWindowShow = false;
                }

                break;
            case Behavior.Up:
                Action action2 = delegate
                {
                    ControlFrameVL3L.Opacity = 1.0;
                    ControlFrameVL3L.Background = BrushGray;
                    FramePageBorder.Visibility = Visibility.Hidden;
                };
                // The Up delegate finishes on the dispatcher thread before
                // SetMouseDraggingFlagEnable(false) runs on the calling thread.
                Dispatcher.Invoke(action2);
                SetMouseDraggingFlagEnable(false);
                if (isMaskWindowShow)
                {
                    maskWindow.SetWindowHide();
                    isMaskWindowShow = false;
                }

                // SetControlFramePosition(81) runs with isMaskWindowShow already false.
                SetControlFramePosition(81);
                break;
        }
    }

    /// <summary>
    ///     ControlFrameVL3RU冻结方式
    /// </summary>
    private void CallBackFrameVL3RU(Behavior behavior)
    {
        // ControlFrameVL3RU uses code 82 for both the Enter sizing and the Up commit, and other
        // Behavior values are ignored.
        switch (behavior)
        {
            case Behavior.Enter:
                Action action0 = delegate
                {
                    ResetMainFrameBackground();
                    ControlFrameVL3RU.Opacity = 0.9;
                    ControlFrameVL3RU.Background = BrushWhite;
                };
                Dispatcher.Invoke(action0);
                if (!isMaskWindowShow)
                {
                    // 82 feeds SetWindowSize only on a first Enter. The flag then stays true until
                    // a Leave or Up on any zone clears it.
                    frameIndex = 82;
                    maskWindow.SetWindowSize(targetIndex, frameIndex);
                    isMaskWindowShow = true;
                }

                break;
            case Behavior.Leave:
                Action action11 = delegate
                {
                    ControlFrameVL3RU.Opacity = 1.0;
                    ControlFrameVL3RU.Background = BrushGray;
                };
                // Leave turns the zone gray at full opacity first, then hides the mask if the flag
                // is set.
                Dispatcher.Invoke(action11);
                if (isMaskWindowShow)
                {
                    maskWindow.SetWindowHide();
                    isMaskWindowShow = false;
                }

                break;
            case Behavior.Up:
                Action action2 = delegate
                {
                    ControlFrameVL3RU.Opacity = 1.0;
                    ControlFrameVL3RU.Background = BrushGray;
                    FramePageBorder.Visibility = Visibility.Hidden;
                };
                Dispatcher.Invoke(action2);
                SetMouseDraggingFlagEnable(false);
                if (isMaskWindowShow)
                {
                    maskWindow.SetWindowHide();
                    isMaskWindowShow = false;
                }

                // Up commits 82 after ending the drag and hiding the mask.
                SetControlFramePosition(82);
                break;
        }
    }

    /// <summary>
    ///     ControlFrameVL3RD冻结方式
    /// </summary>
    private void CallBackFrameVL3RD(Behavior behavior)
    {
        // ControlFrameVL3RD uses code 83 in the same Enter, Leave and Up steps.
        switch (behavior)
        {
            case Behavior.Enter:
                Action action0 = delegate
                {
                    ResetMainFrameBackground();
                    ControlFrameVL3RD.Opacity = 0.9;
                    ControlFrameVL3RD.Background = BrushWhite;
                };
                Dispatcher.Invoke(action0);
                if (!isMaskWindowShow)
                {
                    // frameIndex becomes 83 only when no mask is shown, and the same 83 is
                    // committed on Up.
                    frameIndex = 83;
                    maskWindow.SetWindowSize(targetIndex, frameIndex);
                    isMaskWindowShow = true;
                }

                break;
            case Behavior.Leave:
                Action action11 = delegate
                {
                    ControlFrameVL3RD.Opacity = 1.0;
                    ControlFrameVL3RD.Background = BrushGray;
                };
                Dispatcher.Invoke(action11);
                if (isMaskWindowShow)
                {
                    maskWindow.SetWindowHide();
                    isMaskWindowShow = false;
                }

                break;
            case Behavior.Up:
                Action action2 = delegate
                {
                    ControlFrameVL3RD.Opacity = 1.0;
                    ControlFrameVL3RD.Background = BrushGray;
                    FramePageBorder.Visibility = Visibility.Hidden;
                };
                // Because Invoke is synchronous, FramePageBorder is already hidden when dragging
                // is switched off.
                Dispatcher.Invoke(action2);
                SetMouseDraggingFlagEnable(false);
                if (isMaskWindowShow)
                {
                    maskWindow.SetWindowHide();
                    isMaskWindowShow = false;
                }

                // 83 must match the value stored on Enter, or the position would disagree with the
                // mask that was shown.
                SetControlFramePosition(83);
                break;
        }
    }

    /// <summary>
    ///     ControlFrameHU3U冻结方式
    /// </summary>
    private void CallBackFrameHU3U(Behavior behavior)
    {
        // ControlFrameHU3U uses code 91. Enter shows the mask for 91, Leave hides it, and Up hides
        // it and commits 91.
        switch (behavior)
        {
            case Behavior.Enter:
                Action action0 = delegate
                {
                    ResetMainFrameBackground();
                    ControlFrameHU3U.Opacity = 0.9;
                    ControlFrameHU3U.Background = BrushWhite;
                };
                Dispatcher.Invoke(action0);
                if (!isMaskWindowShow)
                {
                    // 91 is stored only while isMaskWindowShow is false, so repeated Enter events
                    // size the mask once.
                    frameIndex = 91;
                    maskWindow.SetWindowSize(targetIndex, frameIndex);
                    isMaskWindowShow = true;
                }

                break;
            case Behavior.Leave:
                Action action11 = delegate
                {
                    ControlFrameHU3U.Opacity = 1.0;
                    ControlFrameHU3U.Background = BrushGray;
                };
                Dispatcher.Invoke(action11);
                if (isMaskWindowShow)
                {
                    maskWindow.SetWindowHide();
                    isMaskWindowShow = false;
                }

                break;
            case Behavior.Up:
                Action action2 = delegate
                {
                    ControlFrameHU3U.Opacity = 1.0;
                    ControlFrameHU3U.Background = BrushGray;
                    FramePageBorder.Visibility = Visibility.Hidden;
                };
                // The visual reset on the dispatcher thread comes before the drag flag and mask
                // changes.
                Dispatcher.Invoke(action2);
                SetMouseDraggingFlagEnable(false);
                if (isMaskWindowShow)
                {
                    maskWindow.SetWindowHide();
                    isMaskWindowShow = false;
                }

                // 91 is committed after the mask flag has been cleared.
                SetControlFramePosition(91);
                break;
        }
    }

    /// <summary>
    ///     ControlFrameHU3DL冻结方式
    /// </summary>
    private void CallBackFrameHU3DL(Behavior behavior)
    {
        // ControlFrameHU3DL uses code 92 in its Enter and Up branches and ignores any other
        // Behavior.
        switch (behavior)
        {
            case Behavior.Enter:
                Action action0 = delegate
                {
                    ResetMainFrameBackground();
                    ControlFrameHU3DL.Opacity = 0.9;
                    ControlFrameHU3DL.Background = BrushWhite;
                };
                Dispatcher.Invoke(action0);
                if (!isMaskWindowShow)
                {
                    // When the mask is already up from another zone, 92 is not stored and
                    // SetWindowSize is not called.
                    frameIndex = 92;
                    maskWindow.SetWindowSize(targetIndex, frameIndex);
                    isMaskWindowShow = true;
                }

                break;
            case Behavior.Leave:
                Action action11 = delegate
                {
                    ControlFrameHU3DL.Opacity = 1.0;
                    ControlFrameHU3DL.Background = BrushGray;
                };
                // Leave keeps dragging unchanged, so only the highlight and the mask are affected.
                Dispatcher.Invoke(action11);
                if (isMaskWindowShow)
                {
                    maskWindow.SetWindowHide();
                    isMaskWindowShow = false;
                }

                break;
            case Behavior.Up:
                Action action2 = delegate
                {
                    ControlFrameHU3DL.Opacity = 1.0;
                    ControlFrameHU3DL.Background = BrushGray;
                    FramePageBorder.Visibility = Visibility.Hidden;
                };
                Dispatcher.Invoke(action2);
                SetMouseDraggingFlagEnable(false);
                if (isMaskWindowShow)
                {
                    maskWindow.SetWindowHide();
                    isMaskWindowShow = false;
                }

                // Up commits 92, the same code that Enter would have stored.
                SetControlFramePosition(92);
                break;
        }
    }

    /// <summary>
    ///     ControlFrameHU3DR冻结方式
    /// </summary>
    private void CallBackFrameHU3DR(Behavior behavior)
    {
        // ControlFrameHU3DR uses code 93, following the same highlight, revert and commit steps.
        switch (behavior)
        {
            case Behavior.Enter:
                Action action0 = delegate
                {
                    ResetMainFrameBackground();
                    ControlFrameHU3DR.Opacity = 0.9;
                    ControlFrameHU3DR.Background = BrushWhite;
                };
                Dispatcher.Invoke(action0);
                if (!isMaskWindowShow)
                {
                    // 93 reaches SetWindowSize only on an Enter that finds no mask shown.
                    frameIndex = 93;
                    maskWindow.SetWindowSize(targetIndex, frameIndex);
                    isMaskWindowShow = true;
                }

                break;
            case Behavior.Leave:
                Action action11 = delegate
                {
                    ControlFrameHU3DR.Opacity = 1.0;
                    ControlFrameHU3DR.Background = BrushGray;
                };
                Dispatcher.Invoke(action11);
                if (isMaskWindowShow)
                {
                    maskWindow.SetWindowHide();
                    isMaskWindowShow = false;
                }

                break;
            case Behavior.Up:
                Action action2 = delegate
                {
                    ControlFrameHU3DR.Opacity = 1.0;
                    ControlFrameHU3DR.Background = BrushGray;
                    FramePageBorder.Visibility = Visibility.Hidden;
                };
                // The dispatcher call restores the gray look and hides FramePageBorder before the
                // mask and drag state change.
                Dispatcher.Invoke(action2);
                SetMouseDraggingFlagEnable(false);
                if (isMaskWindowShow)
                {
                    maskWindow.SetWindowHide();
                    isMaskWindowShow = false;
                }

                // 93 is committed last and must match the Enter code.
                SetControlFramePosition(93);
                break;
        }
    }

    /// <summary>
    ///     ControlFrameHD3UL冻结方式
    /// </summary>
    private void CallBackFrameHD3UL(Behavior behavior)
    {
        // ControlFrameHD3UL uses code 101 for both mask sizing and positioning, and Enter, Leave
        // and Up are its only handled values.
        switch (behavior)
        {
            case Behavior.Enter:
                Action action0 = delegate
                {
                    ResetMainFrameBackground();
                    ControlFrameHD3UL.Opacity = 0.9;
                    ControlFrameHD3UL.Background = BrushWhite;
                };
                Dispatcher.Invoke(action0);
                if (!isMaskWindowShow)
                {
                    // 101 is stored only when isMaskWindowShow is false. Otherwise frameIndex
                    // keeps the code of the zone that showed the mask.
                    frameIndex = 101;
                    maskWindow.SetWindowSize(targetIndex, frameIndex);
                    isMaskWindowShow = true;
                }

                break;
            case Behavior.Leave:
                Action action11 = delegate
                {
                    ControlFrameHD3UL.Opacity = 1.0;
                    ControlFrameHD3UL.Background = BrushGray;
                };
                // Leave reverts opacity and brush on the dispatcher thread, then hides the mask if
                // it is shown.
                Dispatcher.Invoke(action11);
                if (isMaskWindowShow)
                {
                    maskWindow.SetWindowHide();
                    isMaskWindowShow = false;
                }

                break;
            case Behavior.Up:
                Action action2 = delegate
                {
                    ControlFrameHD3UL.Opacity = 1.0;
                    ControlFrameHD3UL.Background = BrushGray;
                    FramePageBorder.Visibility = Visibility.Hidden;
                };
                Dispatcher.Invoke(action2);
                SetMouseDraggingFlagEnable(false);
                if (isMaskWindowShow)
                {
                    maskWindow.SetWindowHide();
                    isMaskWindowShow = false;
                }

                // Up commits 101 after dragging is disabled and the mask flag has been cleared.
                SetControlFramePosition(101);
                break;
        }
    }
}
