/*
 * Mouse callbacks for a grid of tiles, up to four in one row in 1~4 mode or eight in two rows in
 * 5~8 mode, each tile having a main frame and a sub frame. Each handler turns its fixed slot
 * number into an index with ResetTargetIndexByGlassIndex, recolours controls through
 * Dispatcher.Invoke, then shows, resizes or hides maskWindow. All handlers share targetIndex,
 * frameIndex and isMaskWindowShow, and each show or hide of maskWindow is paired with a change to
 * that flag. Entering a main frame shows the mask and hides FramePageBorder; entering a sub frame
 * hides the mask and moves FramePageBorder to that slot.
 */
using System;
using System.Windows;


namespace DisplayWidgetCenter
{
    public partial class MultiFrameWindow : Window
    {
        #region [프레임 윈도우 시나리오]

        #region 2EA(M V) CallBack
        /// <summary>
        /// Handles Enter, Leave and Up on the first tile's main frame. A Behavior value with no
        /// case here leaves every control and field unchanged.
        /// </summary>
        private void CallBackMainFrame1(Behavior behavior)
        {
            UInt32 glassIndex = 0;
            // The literal slot number only seeds the call; from here on the method uses the
            // returned value, both for the comparison with targetIndex and as the index handed to
            // maskWindow.
            glassIndex = ResetTargetIndexByGlassIndex(glassIndex);
            switch (behavior)
            {
                case Behavior.Enter:
                    // The colour changes are wrapped in a delegate because WPF controls may only
                    // be changed on the thread that owns them, which is the thread behind this
                    // window's Dispatcher.
                    Action a = new Action(() =>
                    {
                        // Runs first, so the opacity and brush written below are the last values
                        // set on this tile's two frames, whatever ResetMainFrameBackground does to
                        // them.
                        ResetMainFrameBackground();
                        // ************ 직접 제작 ************ //
                        if (totalMonitorCount < 5) // 1~4대 모드
                        {
                            // A totalMonitorCount of 4 takes this branch and uses MainFrame and
                            // SubMainFrame; 5 takes the else branch and uses the B-series
                            // controls. Highlight here means Opacity 0.9 with BrushGray, the pair
                            // Leave turns back into 1.0 and BrushDark.
                            MainFrame.Opacity = 0.9;
                            MainFrame.Background = BrushGray;
                            SubMainFrame.Opacity = 0.9;
                            SubMainFrame.Background = BrushGray;
                        }
                        else // 5~8대 모드
                        {
                            // Five or more monitors: the same highlight goes to the first B-series
                            // tile, which the 8EA wrapper CallBackMainFrameB1 also reaches by
                            // forwarding to this method.
                            MainFrameB1.Opacity = 0.9;
                            MainFrameB1.Background = BrushGray;
                            SubMainFrameB1.Opacity = 0.9;
                            SubMainFrameB1.Background = BrushGray;
                        }

                        // Hidden rather than Collapsed, so the panel keeps its space in the layout
                        // while it is invisible; its Margin is not changed here.
                        FramePageBorder.Visibility = Visibility.Hidden;
                    });
                    // Dispatcher.Invoke is synchronous: it returns only after the delegate has run
                    // on the UI thread, so the highlight is done before maskWindow is touched
                    // below.
                    this.Dispatcher.Invoke(a);

                    // Coming from another tile with the mask up, the mask is taken down first so
                    // the next block can reopen it for this tile. Example: targetIndex 2 and
                    // glassIndex 0 hide the mask and clear the flag.
                    if (targetIndex != glassIndex)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }

                    // Continuing the example, the flag is now false, so targetIndex becomes 0,
                    // frameIndex restarts at 0 and SetWindowSize(0, 0) is called. Entering the
                    // same tile again with the mask up skips both blocks, and the mask is not
                    // resized.
                    if (isMaskWindowShow == false)
                    {
                        targetIndex = glassIndex;
                        frameIndex = 0;
                        // targetIndex and frameIndex are assigned before this call, so it receives
                        // the new tile and frame 0, not the values of the previous tile.
                        maskWindow.SetWindowSize(targetIndex, frameIndex);
                        // Other handlers read this flag instead of asking maskWindow, so a show
                        // without setting it would make their hide steps skip the mask.
                        isMaskWindowShow = true;
                    }
                    break;
                // Leave undoes Enter: full opacity and BrushDark on both frames, and the page
                // panel visible again at whatever Margin a sub-frame Enter last set, since Leave
                // never changes Margin.
                case Behavior.Leave:
                    Action b = new Action(() =>
                    {
                        // ************ 직접 제작 ************ //
                        if (totalMonitorCount < 5) // 1~4대 모드
                        {
                            MainFrame.Opacity = 1.0;
                            MainFrame.Background = BrushDark;
                            SubMainFrame.Opacity = 1.0;
                            SubMainFrame.Background = BrushDark;
                        }
                        else // 5~8대 모드
                        {
                            MainFrameB1.Opacity = 1.0;
                            MainFrameB1.Background = BrushDark;
                            SubMainFrameB1.Opacity = 1.0;
                            SubMainFrameB1.Background = BrushDark;
                        }

                        FramePageBorder.Visibility = Visibility.Visible;
                    });
                    this.Dispatcher.Invoke(b);

                    // The mask is hidden only when the flag says it is up, so a Leave with no
                    // matching Enter makes no call on maskWindow.
                    if (isMaskWindowShow == true)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false; 
                    }
                    break;
                // Up ends a drag. The dragging flag is cleared and the mask removed first; these
                // steps and the ones after them run outside the Dispatcher delegate.
                case Behavior.Up:
                    SetMouseDraggingFlagEnable(false);

                    if (isMaskWindowShow == true)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }

                    // targetIndex is set to this tile before SetControlFramePosition is called,
                    // and the argument is 0 for every tile, so targetIndex is the only
                    // tile-specific value set ahead of that call.
                    targetIndex = glassIndex;
                    SetControlFramePosition(0);
                    break;
            }
        }
        /// <summary>
        /// Sub frame of the first tile. Enter claims targetIndex at once, takes the mask down and
        /// opens the page panel at this slot; Leave only restores the sub frame's colours; Up does
        /// nothing.
        /// </summary>
        private void CallBackSubMainFrame1(Behavior behavior)
        {
            UInt32 glassIndex = 0;
            glassIndex = ResetTargetIndexByGlassIndex(glassIndex);
            switch (behavior)
            {
                case Behavior.Enter:
                    // targetIndex is set and the mask hidden without reopening it, so the flag
                    // ends false; a later main-frame Enter on this same tile then skips its first
                    // block and reopens the mask in its second.
                    targetIndex = glassIndex;

                    if (isMaskWindowShow == true)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }

                    Action a = new Action(() =>
                    {
                        // Only the sub frame is dimmed here; the tile's main frame keeps whatever
                        // ResetMainFrameBackground leaves on it.
                        ResetMainFrameBackground();
                        // ************ 직접 제작 ************ //
                        if (totalMonitorCount < 5) // 1~4대 모드
                        {
                            SubMainFrame.Opacity = 0.9;
                            SubMainFrame.Background = BrushGray;
                            // Thickness is (left, top, right, bottom), so only left and top move
                            // the page panel. In 1~4 mode the page opens at top 112, below the row
                            // of tiles and their sub-tiles, with left offsets 0, 133, 267 and 402
                            // for slots 0 to 3, roughly 133 to 135 apart.
                            FramePageBorder.Margin = new Thickness(0, 112, 0, 0);
                        }
                        else // 5~8대 모드
                        {
                            SubMainFrameB1.Opacity = 0.9;
                            SubMainFrameB1.Background = BrushGray;
                            // In 5~8 mode the page for the first row opens above it, at top 2.
                            // Left offsets are 0, 133, 265 and 400, which differ slightly from the
                            // 1~4 layout for slots 2 and 3.
                            FramePageBorder.Margin = new Thickness(0, 2, 0, 0);
                        }

                        // Visibility is set after Margin in the same delegate, undoing the Hidden
                        // set by a main-frame Enter and showing the panel at the new place.
                        FramePageBorder.Visibility = Visibility.Visible;
                    });
                    this.Dispatcher.Invoke(a);
                    break;
                // Leave restores only the sub frame. FramePageBorder keeps its Visibility and
                // Margin, and targetIndex, the flag and maskWindow are left as they are.
                case Behavior.Leave:
                    Action b = new Action(() =>
                    {
                        // ************ 직접 제작 ************ //
                        if (totalMonitorCount < 5) // 1~4대 모드
                        {
                            SubMainFrame.Opacity = 1.0;
                            SubMainFrame.Background = BrushDark;
                        }
                        else // 5~8대 모드
                        {
                            SubMainFrameB1.Opacity = 1.0;
                            SubMainFrameB1.Background = BrushDark;
                        }
                    });
                    this.Dispatcher.Invoke(b);
                    break;
                // Releasing on a sub frame has no effect; drag ending and SetControlFramePosition
                // happen only in the main-frame handlers.
                case Behavior.Up:
                    break;
            }
        }

        /// <summary>
        /// Same sequence as CallBackMainFrame1 for slot 1, using MainFrame2 and SubMainFrame2 below
        /// five monitors and MainFrameB2 and SubMainFrameB2 from five on.
        /// </summary>
        private void CallBackMainFrame2(Behavior behavior)
        {
            UInt32 glassIndex = 1;
            // Slot 1 passes through the same remapping; only the returned value is compared with
            // targetIndex and handed to SetWindowSize.
            glassIndex = ResetTargetIndexByGlassIndex(glassIndex);
            switch (behavior)
            {
                case Behavior.Enter:
                    Action a = new Action(() =>
                    {
                        ResetMainFrameBackground();
                        // ************ 직접 제작 ************ //
                        if (totalMonitorCount < 5)
                        {
                            MainFrame2.Opacity = 0.9;
                            MainFrame2.Background = BrushGray;
                            SubMainFrame2.Opacity = 0.9;
                            SubMainFrame2.Background = BrushGray;
                        }
                        else
                        {
                            MainFrameB2.Opacity = 0.9;
                            MainFrameB2.Background = BrushGray;
                            SubMainFrameB2.Opacity = 0.9;
                            SubMainFrameB2.Background = BrushGray;
                        }

                        FramePageBorder.Visibility = Visibility.Hidden;
                    });
                    this.Dispatcher.Invoke(a);

                    // Moving here from another tile, such as one whose resolved index is 0, hides
                    // the mask so the next block can reopen it for this tile; staying on this tile
                    // with the mask up changes nothing.
                    if (targetIndex != glassIndex)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }

                    if (isMaskWindowShow == false)
                    {
                        targetIndex = glassIndex;
                        frameIndex = 0;
                        maskWindow.SetWindowSize(targetIndex, frameIndex);
                        isMaskWindowShow = true;
                    }
                    break;
                case Behavior.Leave:
                    Action b = new Action(() =>
                    {
                        // ************ 직접 제작 ************ //
                        if (totalMonitorCount < 5)
                        {
                            MainFrame2.Opacity = 1.0;
                            MainFrame2.Background = BrushDark;
                            SubMainFrame2.Opacity = 1.0;
                            SubMainFrame2.Background = BrushDark;
                        }
                        else
                        {
                            MainFrameB2.Opacity = 1.0;
                            MainFrameB2.Background = BrushDark;
                            SubMainFrameB2.Opacity = 1.0;
                            SubMainFrameB2.Background = BrushDark;
                        }
                        FramePageBorder.Visibility = Visibility.Visible;
                    });
                    this.Dispatcher.Invoke(b);

                    // This hide runs after the colours are restored, since the Dispatcher.Invoke
                    // above blocks until its delegate has finished.
                    if (isMaskWindowShow == true)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    break;
                case Behavior.Up:
                    // Releasing on this main frame: dragging is switched off and the mask hidden
                    // before targetIndex is pinned to this tile.
                    SetMouseDraggingFlagEnable(false);

                    if (isMaskWindowShow == true)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }

                    targetIndex = glassIndex;
                    SetControlFramePosition(0);
                    break;
            }
        }
        /// <summary>
        /// Sub frame of slot 1; same flow as CallBackSubMainFrame1, differing only in its controls
        /// and the left edge given to the page panel.
        /// </summary>
        private void CallBackSubMainFrame2(Behavior behavior)
        {
            UInt32 glassIndex = 1;
            glassIndex = ResetTargetIndexByGlassIndex(glassIndex);
            switch (behavior)
            {
                case Behavior.Enter:
                    targetIndex = glassIndex;

                    if (isMaskWindowShow == true)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }

                    Action a = new Action(() =>
                    {
                        ResetMainFrameBackground();
                        // ************ 직접 제작 ************ //
                        if (totalMonitorCount < 5) // 1~4대 모드
                        {
                            SubMainFrame2.Opacity = 0.9;
                            SubMainFrame2.Background = BrushGray;
                            // Between the 1~4 sub frames only the left edge of this Margin
                            // changes; the top is the same for all four.
                            FramePageBorder.Margin = new Thickness(133, 112, 0, 0);
                        }
                        else // 5~8대 모드
                        {
                            SubMainFrameB2.Opacity = 0.9;
                            SubMainFrameB2.Background = BrushGray;
                            // In 5~8 mode this slot keeps the same left edge, while the top
                            // follows the first-row position used by every first-row sub frame.
                            FramePageBorder.Margin = new Thickness(133, 2, 0, 0);
                        }

                        FramePageBorder.Visibility = Visibility.Visible;
                    });
                    // Runs synchronously, so the panel is already visible at its new Margin when
                    // this callback returns.
                    this.Dispatcher.Invoke(a);
                    break;
                case Behavior.Leave:
                    Action b = new Action(() =>
                    {
                        // ************ 직접 제작 ************ //
                        if (totalMonitorCount < 5) // 1~4대 모드
                        {
                            SubMainFrame2.Opacity = 1.0;
                            SubMainFrame2.Background = BrushDark;
                        }
                        else // 5~8대 모드
                        {
                            SubMainFrameB2.Opacity = 1.0;
                            SubMainFrameB2.Background = BrushDark;
                        }
                    });
                    this.Dispatcher.Invoke(b);
                    break;
                case Behavior.Up:
                    break;
            }
        }

        /// <summary>
        /// Main frame of slot 2, with the same flow as CallBackMainFrame1; only the seed 2 and the
        /// controls MainFrame3, SubMainFrame3 or their B-series pair differ.
        /// </summary>
        private void CallBackMainFrame3(Behavior behavior)
        {
            UInt32 glassIndex = 2;
            glassIndex = ResetTargetIndexByGlassIndex(glassIndex);
            switch (behavior)
            {
                case Behavior.Enter:
                    Action a = new Action(() =>
                    {
                        ResetMainFrameBackground();
                        // ************ 직접 제작 ************ //
                        if (totalMonitorCount < 5)
                        {
                            MainFrame3.Opacity = 0.9;
                            MainFrame3.Background = BrushGray;
                            SubMainFrame3.Opacity = 0.9;
                            SubMainFrame3.Background = BrushGray;
                        }
                        else
                        {
                            MainFrameB3.Opacity = 0.9;
                            MainFrameB3.Background = BrushGray;
                            SubMainFrameB3.Opacity = 0.9;
                            SubMainFrameB3.Background = BrushGray;
                        }

                        FramePageBorder.Visibility = Visibility.Hidden;
                    });
                    this.Dispatcher.Invoke(a);

                    // These two blocks must stay in this order. Reversed, an Enter from another
                    // tile with the mask up would skip the show (flag still true), then hide the
                    // mask, leaving it hidden and targetIndex on the old tile.
                    if (targetIndex != glassIndex)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }

                    if (isMaskWindowShow == false)
                    {
                        targetIndex = glassIndex;
                        frameIndex = 0;
                        maskWindow.SetWindowSize(targetIndex, frameIndex);
                        isMaskWindowShow = true;
                    }
                    break;
                case Behavior.Leave:
                    Action b = new Action(() =>
                    {
                        // ************ 직접 제작 ************ //
                        if (totalMonitorCount < 5)
                        {
                            MainFrame3.Opacity = 1.0;
                            MainFrame3.Background = BrushDark;
                            SubMainFrame3.Opacity = 1.0;
                            SubMainFrame3.Background = BrushDark;
                        }
                        else
                        {
                            MainFrameB3.Opacity = 1.0;
                            MainFrameB3.Background = BrushDark;
                            SubMainFrameB3.Opacity = 1.0;
                            SubMainFrameB3.Background = BrushDark;
                        }

                        FramePageBorder.Visibility = Visibility.Visible;
                    });
                    this.Dispatcher.Invoke(b);

                    if (isMaskWindowShow == true)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    break;
                case Behavior.Up:
                    // Same release sequence as the other main frames; SetControlFramePosition is
                    // called with 0 after targetIndex is set to this tile.
                    SetMouseDraggingFlagEnable(false);

                    if (isMaskWindowShow == true)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }

                    targetIndex = glassIndex;
                    SetControlFramePosition(0);
                    break;
            }
        }
        /// <summary>
        /// Sub frame of slot 2; same flow as CallBackSubMainFrame1 with its own controls and Margin
        /// values.
        /// </summary>
        private void CallBackSubMainFrame3(Behavior behavior)
        {
            UInt32 glassIndex = 2;
            glassIndex = ResetTargetIndexByGlassIndex(glassIndex);
            switch (behavior)
            {
                case Behavior.Enter:
                    targetIndex = glassIndex;

                    if (isMaskWindowShow == true)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }

                    Action a = new Action(() =>
                    {
                        ResetMainFrameBackground();
                        // ************ 직접 제작 ************ //
                        if (totalMonitorCount < 5) // 1~4대 모드
                        {
                            SubMainFrame3.Opacity = 0.9;
                            SubMainFrame3.Background = BrushGray;
                            // Each slot has its own literal rather than a value computed from a
                            // column width, so moving a tile in the layout means changing the
                            // matching Margin here.
                            FramePageBorder.Margin = new Thickness(267, 112, 0, 0);
                        }
                        else // 5~8대 모드
                        {
                            SubMainFrameB3.Opacity = 0.9;
                            SubMainFrameB3.Background = BrushGray;
                            FramePageBorder.Margin = new Thickness(265, 2, 0, 0);
                        }

                        FramePageBorder.Visibility = Visibility.Visible;
                    });
                    // The delegate finishes on the UI thread before this handler returns; no mask
                    // call follows, since the mask was hidden before the delegate.
                    this.Dispatcher.Invoke(a);
                    break;
                case Behavior.Leave:
                    Action b = new Action(() =>
                    {
                        // ************ 직접 제작 ************ //
                        if (totalMonitorCount < 5) // 1~4대 모드
                        {
                            SubMainFrame3.Opacity = 1.0;
                            SubMainFrame3.Background = BrushDark;
                        }
                        else // 5~8대 모드
                        {
                            SubMainFrameB3.Opacity = 1.0;
                            SubMainFrameB3.Background = BrushDark;
                        }
                    });
                    this.Dispatcher.Invoke(b);
                    break;
                case Behavior.Up:
                    break;
            }
        }

        /// <summary>
        /// Main frame of slot 3, the last tile of the first row; same flow as CallBackMainFrame1
        /// with seed 3 and the MainFrame4 or MainFrameB4 controls.
        /// </summary>
        private void CallBackMainFrame4(Behavior behavior)
        {
            UInt32 glassIndex = 3;
            glassIndex = ResetTargetIndexByGlassIndex(glassIndex);
            switch (behavior)
            {
                case Behavior.Enter:
                    Action a = new Action(() =>
                    {
                        ResetMainFrameBackground();
                        // ************ 직접 제작 ************ //
                        if (totalMonitorCount < 5)
                        {
                            MainFrame4.Opacity = 0.9;
                            MainFrame4.Background = BrushGray;
                            SubMainFrame4.Opacity = 0.9;
                            SubMainFrame4.Background = BrushGray;
                        }
                        else
                        {
                            MainFrameB4.Opacity = 0.9;
                            MainFrameB4.Background = BrushGray;
                            SubMainFrameB4.Opacity = 0.9;
                            SubMainFrameB4.Background = BrushGray;
                        }

                        FramePageBorder.Visibility = Visibility.Hidden;
                    });
                    this.Dispatcher.Invoke(a);

                    // Example: after slot 1's main frame, targetIndex holds that tile's resolved
                    // index; if slot 3 resolves to a different one, the mask is hidden here and
                    // reopened below with frameIndex 0.
                    if (targetIndex != glassIndex)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }

                    if (isMaskWindowShow == false)
                    {
                        targetIndex = glassIndex;
                        frameIndex = 0;
                        maskWindow.SetWindowSize(targetIndex, frameIndex);
                        isMaskWindowShow = true;
                    }
                    break;
                case Behavior.Leave:
                    Action b = new Action(() =>
                    {
                        // ************ 직접 제작 ************ //
                        if (totalMonitorCount < 5)
                        {
                            MainFrame4.Opacity = 1.0;
                            MainFrame4.Background = BrushDark;
                            SubMainFrame4.Opacity = 1.0;
                            SubMainFrame4.Background = BrushDark;
                        }
                        else
                        {
                            MainFrameB4.Opacity = 1.0;
                            MainFrameB4.Background = BrushDark;
                            SubMainFrameB4.Opacity = 1.0;
                            SubMainFrameB4.Background = BrushDark;
                        }

                        // Restores the page panel to Visible at the Margin of the last sub-frame
                        // Enter, which need not be this tile's slot.
                        FramePageBorder.Visibility = Visibility.Visible;
                    });
                    this.Dispatcher.Invoke(b);

                    if (isMaskWindowShow == true)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    break;
                case Behavior.Up:
                    // Drag ends here as in every main-frame Up, before the mask is hidden and
                    // targetIndex set.
                    SetMouseDraggingFlagEnable(false);

                    if (isMaskWindowShow == true)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }

                    targetIndex = glassIndex;
                    SetControlFramePosition(0);
                    break;
            }
        }
        /// <summary>
        /// Sub frame of slot 3; same flow as CallBackSubMainFrame1, opening the page panel at the
        /// rightmost first-row position.
        /// </summary>
        private void CallBackSubMainFrame4(Behavior behavior)
        {
            UInt32 glassIndex = 3;
            glassIndex = ResetTargetIndexByGlassIndex(glassIndex);
            switch (behavior)
            {
                case Behavior.Enter:
                    targetIndex = glassIndex;

                    if (isMaskWindowShow == true)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }

                    Action a = new Action(() =>
                    {
                        ResetMainFrameBackground();
                        // ************ 직접 제작 ************ //
                        if (totalMonitorCount < 5) // 1~4대 모드
                        {
                            SubMainFrame4.Opacity = 0.9;
                            SubMainFrame4.Background = BrushGray;
                            // Rightmost of the four 1~4 positions; the top matches the other three
                            // sub frames of this row.
                            FramePageBorder.Margin = new Thickness(402, 112, 0, 0);
                        }
                        else // 5~8대 모드
                        {
                            SubMainFrameB4.Opacity = 0.9;
                            SubMainFrameB4.Background = BrushGray;
                            // Same slot in 5~8 mode, at the first-row top used by the other B1 to
                            // B4 sub frames.
                            FramePageBorder.Margin = new Thickness(400, 2, 0, 0);
                        }

                        FramePageBorder.Visibility = Visibility.Visible;
                    });
                    this.Dispatcher.Invoke(a);
                    break;
                case Behavior.Leave:
                    Action b = new Action(() =>
                    {
                        // ************ 직접 제작 ************ //
                        if (totalMonitorCount < 5) // 1~4대 모드
                        {
                            SubMainFrame4.Opacity = 1.0;
                            SubMainFrame4.Background = BrushDark;
                        }
                        else // 5~8대 모드
                        {
                            SubMainFrameB4.Opacity = 1.0;
                            SubMainFrameB4.Background = BrushDark;
                        }
                    });
                    this.Dispatcher.Invoke(b);
                    break;
                case Behavior.Up:
                    break;
            }
        }
        #endregion
        #region 8EA(M V) CallBack
        /// <summary>
        /// The 8EA handlers for slots 0 to 3 forward to the 2EA ones, which choose the B-series or
        /// plain controls from totalMonitorCount, not from which wrapper ran; with fewer than five
        /// monitors a B callback changes the plain controls.
        /// </summary>
        private void CallBackMainFrameB1(Behavior behavior) { CallBackMainFrame1(behavior); }
        /// <summary>
        /// Same forwarding for the sub frame; the shared handler also picks the Margin from
        /// totalMonitorCount.
        /// </summary>
        private void CallBackSubMainFrameB1(Behavior behavior) { CallBackSubMainFrame1(behavior); }

        private void CallBackMainFrameB2(Behavior behavior) { CallBackMainFrame2(behavior); }
        private void CallBackSubMainFrameB2(Behavior behavior) { CallBackSubMainFrame2(behavior); }

        private void CallBackMainFrameB3(Behavior behavior) { CallBackMainFrame3(behavior); }
        private void CallBackSubMainFrameB3(Behavior behavior) { CallBackSubMainFrame3(behavior); }

        /// <summary>
        /// Slot 3 forwards in the same way, so all four first-row B tiles share mask and
        /// targetIndex handling with the 1~4 layout.
        /// </summary>
        private void CallBackMainFrameB4(Behavior behavior) { CallBackMainFrame4(behavior); }
        private void CallBackSubMainFrameB4(Behavior behavior) { CallBackSubMainFrame4(behavior); }

        /// <summary>
        /// Main frame of slot 4, the first of the second row. There is no totalMonitorCount check,
        /// so MainFrameB5 and SubMainFrameB5 are changed on every call; otherwise the flow matches
        /// CallBackMainFrame1.
        /// </summary>
        private void CallBackMainFrameB5(Behavior behavior)
        {
            UInt32 index = 4;
            // The local is named index but plays the role glassIndex has in the first-row
            // handlers: seeded with 4, then replaced by the returned value.
            index = ResetTargetIndexByGlassIndex(index);
            switch (behavior)
            {
                case Behavior.Enter:
                    Action a = new Action(() =>
                    {
                        ResetMainFrameBackground();

                        MainFrameB5.Opacity = 0.9;
                        MainFrameB5.Background = BrushGray;
                        SubMainFrameB5.Opacity = 0.9;
                        SubMainFrameB5.Background = BrushGray;

                        // As in the first row, entering a main frame hides the page panel without
                        // touching its Margin.
                        FramePageBorder.Visibility = Visibility.Hidden;
                    });
                    this.Dispatcher.Invoke(a);

                    // Example with index resolving to 4: targetIndex 4 and the mask up leave
                    // everything as is; targetIndex 0 hides the mask, and the next block reopens
                    // it with SetWindowSize(4, 0).
                    if (targetIndex != index)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }

                    if (isMaskWindowShow == false)
                    {
                        targetIndex = index;
                        frameIndex = 0;
                        maskWindow.SetWindowSize(targetIndex, frameIndex);
                        isMaskWindowShow = true;
                    }
                    break;
                case Behavior.Leave:
                    Action b = new Action(() =>
                    {
                        // Leave restores both B5 frames to full opacity and BrushDark and shows
                        // the page panel again.
                        MainFrameB5.Opacity = 1.0;
                        MainFrameB5.Background = BrushDark;
                        SubMainFrameB5.Opacity = 1.0;
                        SubMainFrameB5.Background = BrushDark;
                        FramePageBorder.Visibility = Visibility.Visible;
                    });
                    this.Dispatcher.Invoke(b);

                    if (isMaskWindowShow == true)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    break;
                case Behavior.Up:
                    // Up follows the same order as the first-row main frames: drag flag off, mask
                    // down, targetIndex set, then SetControlFramePosition(0).
                    SetMouseDraggingFlagEnable(false);

                    if (isMaskWindowShow == true)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }

                    targetIndex = index;
                    SetControlFramePosition(0);
                    break;
            }
        }
        /// <summary>
        /// Sub frame of slot 4; same flow as the first-row sub frames but with fixed B-series
        /// controls and a second-row Margin.
        /// </summary>
        private void CallBackSubMainFrameB5(Behavior behavior)
        {
            UInt32 index = 4;
            index = ResetTargetIndexByGlassIndex(index);
            switch (behavior)
            {
                case Behavior.Enter:
                    targetIndex = index;

                    if (isMaskWindowShow == true)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }

                    Action a = new Action(() =>
                    {
                        ResetMainFrameBackground();
                        SubMainFrameB5.Opacity = 0.9;
                        SubMainFrameB5.Background = BrushGray;
                        // Second-row sub frames open the panel at top 325, against 2 for the first
                        // row in 5~8 mode; left 0 puts it in the first column, like slot 0.
                        FramePageBorder.Margin = new Thickness(0, 325, 0, 0);
                        FramePageBorder.Visibility = Visibility.Visible;
                    });
                    this.Dispatcher.Invoke(a);
                    break;
                case Behavior.Leave:
                    Action b = new Action(() =>
                    {
                        // Only SubMainFrameB5 is restored; FramePageBorder stays visible at top
                        // 325 until another handler changes it.
                        SubMainFrameB5.Opacity = 1.0;
                        SubMainFrameB5.Background = BrushDark;
                    });
                    this.Dispatcher.Invoke(b);
                    break;
                case Behavior.Up:
                    break;
            }
        }

        /// <summary>
        /// Main frame of slot 5; same flow as CallBackMainFrameB5 with seed 5 and the B6 controls.
        /// </summary>
        private void CallBackMainFrameB6(Behavior behavior)
        {
            UInt32 index = 5;
            index = ResetTargetIndexByGlassIndex(index);
            switch (behavior)
            {
                case Behavior.Enter:
                    Action a = new Action(() =>
                    {
                        ResetMainFrameBackground();

                        MainFrameB6.Opacity = 0.9;
                        MainFrameB6.Background = BrushGray;
                        SubMainFrameB6.Opacity = 0.9;
                        SubMainFrameB6.Background = BrushGray;

                        FramePageBorder.Visibility = Visibility.Hidden;
                    });
                    this.Dispatcher.Invoke(a);

                    // Moving here from any other tile with the mask up hides it, and the next
                    // block reopens it for this tile with frameIndex 0.
                    if (targetIndex != index)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }

                    if (isMaskWindowShow == false)
                    {
                        targetIndex = index;
                        frameIndex = 0;
                        maskWindow.SetWindowSize(targetIndex, frameIndex);
                        isMaskWindowShow = true;
                    }
                    break;
                case Behavior.Leave:
                    Action b = new Action(() =>
                    {
                        MainFrameB6.Opacity = 1.0;
                        MainFrameB6.Background = BrushDark;
                        SubMainFrameB6.Opacity = 1.0;
                        SubMainFrameB6.Background = BrushDark;

                        FramePageBorder.Visibility = Visibility.Visible;
                    });
                    this.Dispatcher.Invoke(b);

                    if (isMaskWindowShow == true)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    break;
                case Behavior.Up:
                    // Release on B6: same four steps in the same order as every other main-frame
                    // Up.
                    SetMouseDraggingFlagEnable(false);

                    if (isMaskWindowShow == true)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }

                    targetIndex = index;
                    SetControlFramePosition(0);
                    break;
            }
        }
        /// <summary>
        /// Sub frame of slot 5, with the same Enter, Leave and Up behaviour as
        /// CallBackSubMainFrameB5.
        /// </summary>
        private void CallBackSubMainFrameB6(Behavior behavior)
        {
            UInt32 index = 5;
            index = ResetTargetIndexByGlassIndex(index);
            switch (behavior)
            {
                case Behavior.Enter:
                    targetIndex = index;

                    if (isMaskWindowShow == true)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }

                    Action a = new Action(() =>
                    {
                        ResetMainFrameBackground();
                        SubMainFrameB6.Opacity = 0.9;
                        SubMainFrameB6.Background = BrushGray;
                        // The second-row left edge here is 132, one less than the first-row slot
                        // above it, so the two rows do not share one column table.
                        FramePageBorder.Margin = new Thickness(132, 325, 0, 0);
                        FramePageBorder.Visibility = Visibility.Visible;
                    });
                    this.Dispatcher.Invoke(a);
                    break;
                case Behavior.Leave:
                    Action b = new Action(() =>
                    {
                        SubMainFrameB6.Opacity = 1.0;
                        SubMainFrameB6.Background = BrushDark;
                    });
                    this.Dispatcher.Invoke(b);
                    break;
                case Behavior.Up:
                    break;
            }
        }

        /// <summary>
        /// Main frame of slot 6; same flow as CallBackMainFrameB5 with seed 6 and the B7 controls.
        /// </summary>
        private void CallBackMainFrameB7(Behavior behavior)
        {
            UInt32 index = 6;
            index = ResetTargetIndexByGlassIndex(index);
            switch (behavior)
            {
                case Behavior.Enter:
                    Action a = new Action(() =>
                    {
                        ResetMainFrameBackground();

                        MainFrameB7.Opacity = 0.9;
                        MainFrameB7.Background = BrushGray;
                        SubMainFrameB7.Opacity = 0.9;
                        SubMainFrameB7.Background = BrushGray;

                        FramePageBorder.Visibility = Visibility.Hidden;
                    });
                    this.Dispatcher.Invoke(a);

                    if (targetIndex != index)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }

                    // Reached with the flag false either after the block above hid the mask or
                    // after a Leave, Up or sub-frame Enter had already hidden it.
                    if (isMaskWindowShow == false)
                    {
                        targetIndex = index;
                        frameIndex = 0;
                        maskWindow.SetWindowSize(targetIndex, frameIndex);
                        isMaskWindowShow = true;
                    }
                    break;
                case Behavior.Leave:
                    Action b = new Action(() =>
                    {
                        MainFrameB7.Opacity = 1.0;
                        MainFrameB7.Background = BrushDark;
                        SubMainFrameB7.Opacity = 1.0;
                        SubMainFrameB7.Background = BrushDark;

                        FramePageBorder.Visibility = Visibility.Visible;
                    });
                    this.Dispatcher.Invoke(b);

                    if (isMaskWindowShow == true)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    break;
                case Behavior.Up:
                    SetMouseDraggingFlagEnable(false);

                    if (isMaskWindowShow == true)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }

                    targetIndex = index;
                    SetControlFramePosition(0);
                    break;
            }
        }
        /// <summary>
        /// Sub frame of slot 6; same flow as the other second-row sub frames.
        /// </summary>
        private void CallBackSubMainFrameB7(Behavior behavior)
        {
            UInt32 index = 6;
            index = ResetTargetIndexByGlassIndex(index);
            switch (behavior)
            {
                case Behavior.Enter:
                    targetIndex = index;

                    if (isMaskWindowShow == true)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }

                    Action a = new Action(() =>
                    {
                        ResetMainFrameBackground();
                        SubMainFrameB7.Opacity = 0.9;
                        SubMainFrameB7.Background = BrushGray;
                        // Third column of the second row; it shares top 325 with the other
                        // second-row sub frames and has its own left literal.
                        FramePageBorder.Margin = new Thickness(266, 325, 0, 0);
                        FramePageBorder.Visibility = Visibility.Visible;
                    });
                    this.Dispatcher.Invoke(a);
                    break;
                case Behavior.Leave:
                    Action b = new Action(() =>
                    {
                        SubMainFrameB7.Opacity = 1.0;
                        SubMainFrameB7.Background = BrushDark;
                    });
                    this.Dispatcher.Invoke(b);
                    break;
                case Behavior.Up:
                    break;
            }
        }

        /// <summary>
        /// Main frame of slot 7, the last tile; same flow as CallBackMainFrameB5 with seed 7 and
        /// the B8 controls.
        /// </summary>
        private void CallBackMainFrameB8(Behavior behavior)
        {
            UInt32 index = 7;
            index = ResetTargetIndexByGlassIndex(index);
            switch (behavior)
            {
                case Behavior.Enter:
                    Action a = new Action(() =>
                    {
                        ResetMainFrameBackground();

                        MainFrameB8.Opacity = 0.9;
                        MainFrameB8.Background = BrushGray;
                        SubMainFrameB8.Opacity = 0.9;
                        SubMainFrameB8.Background = BrushGray;

                        FramePageBorder.Visibility = Visibility.Hidden;
                    });
                    this.Dispatcher.Invoke(a);

                    // Same hide-then-reopen rule as every main-frame Enter; only a change of tile
                    // or a cleared flag leads to SetWindowSize.
                    if (targetIndex != index)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }

                    if (isMaskWindowShow == false)
                    {
                        targetIndex = index;
                        frameIndex = 0;
                        maskWindow.SetWindowSize(targetIndex, frameIndex);
                        isMaskWindowShow = true;
                    }
                    break;
                case Behavior.Leave:
                    Action b = new Action(() =>
                    {
                        MainFrameB8.Opacity = 1.0;
                        MainFrameB8.Background = BrushDark;
                        SubMainFrameB8.Opacity = 1.0;
                        SubMainFrameB8.Background = BrushDark;

                        FramePageBorder.Visibility = Visibility.Visible;
                    });
                    this.Dispatcher.Invoke(b);

                    if (isMaskWindowShow == true)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }
                    break;
                case Behavior.Up:
                    // Final release path: drag ends, the mask goes down, targetIndex becomes this
                    // tile, and SetControlFramePosition(0) runs last.
                    SetMouseDraggingFlagEnable(false);

                    if (isMaskWindowShow == true)
                    {
                        maskWindow.SetWindowHide();
                        isMaskWindowShow = false;
                    }

                    targetIndex = index;
                    SetControlFramePosition(0);
                    break;
            }
        }
        #endregion
        #endregion
    }
}
