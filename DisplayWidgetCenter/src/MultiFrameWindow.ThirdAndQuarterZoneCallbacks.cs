/*
 * Handles drag feedback for twelve frame zones of MultiFrameWindow: each CallBackFrame method
 * takes a Behavior value and reacts to Enter, Leave and Up, ignoring any other value. On Enter the
 * zone is highlighted on the UI thread, and if the shared isMaskWindowShow flag is false,
 * frameIndex is set to the zone's number and maskWindow is sized from targetIndex and that number.
 * Leave restores the zone's look and hides the mask. Up does the same, and also collapses
 * FramePageBorder, turns the mouse dragging flag off, and calls SetControlFramePosition with the
 * zone's number. The isMaskWindowShow flag is shared by all zones, so every show is paired with
 * one hide.
 */
using System.Windows;
using System.Windows.Controls;

using System.Windows.Interop;

using Microsoft.Win32;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// MultiFrameWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MultiFrameWindow : Window
    {
        #region 画面分配拖拽控制
        /// <summary>
        /// Drag callback for the ControlFrameHD3UR zone, whose number is 102; the number given to
        /// the mask on Enter and the number passed to SetControlFramePosition on Up are the same
        /// value, and any change must be made in both places.
        /// </summary>
        private void CallBackFrameHD3UR(Behavior behavior)
        {
            // Only Enter, Leave and Up change anything; any other Behavior value reaches the
            // default branch and leaves the controls, the mask and the flags as they were.
            switch (behavior)
            {
                // Enter runs when the dragged item moves over this zone: the zone is highlighted
                // and the mask is shown if it was not already showing.
                case Behavior.Enter:
                    {
                        // Dispatcher.Invoke runs the delegate on the window's UI thread and waits
                        // for it to finish. This lets the callback set the control properties,
                        // which belong to that thread, even when it is raised from another thread.
                        this.Dispatcher.Invoke(() =>
                        {
                            // ResetMainFrameBackground runs before the two assignments below, so
                            // inside this delegate those assignments are the last writes to this
                            // zone's Opacity and Background.
                            ResetMainFrameBackground();
                            // The highlight is an opacity of 0.9 with the white brush; Leave and
                            // Up undo it by setting 1.0 and the gray brush.
                            ControlFrameHD3UR.Opacity = 0.9;
                            ControlFrameHD3UR.Background = BrushWhite;
                        });

                        // The guard means only the first Enter after a hide sizes the mask. For
                        // example, if the flag is still true from another zone, entering here
                        // leaves frameIndex and the mask size unchanged until a Leave or Up clears
                        // it.
                        if (false == isMaskWindowShow)
                        {
                            // frameIndex is the shared field, and it is set before SetWindowSize
                            // reads it, so the mask receives 102 here.
                            frameIndex = 102;
                            maskWindow.SetWindowSize(targetIndex, frameIndex);
                            // The flag is set only after the mask has been sized, and it tells
                            // Leave and Up that there is a mask to hide.
                            isMaskWindowShow = true;
                        }
                    }
                    break;
                // Leave runs when the dragged item moves off this zone without being dropped: the
                // highlight is removed and the mask is hidden.
                case Behavior.Leave:
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            ControlFrameHD3UR.Opacity = 1.0;
                            ControlFrameHD3UR.Background = BrushGray;
                        });

                        // Hiding only when the flag is true keeps SetWindowHide from being called
                        // for a mask that this code has not shown, and clearing the flag lets the
                        // next Enter size it again.
                        if (true == isMaskWindowShow)
                        {
                            maskWindow.SetWindowHide();
                            isMaskWindowShow = false;
                        }
                    }
                    break;
                // Up runs when the item is released over this zone. It removes the highlight, ends
                // the drag and then places the control frame.
                case Behavior.Up:
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            ControlFrameHD3UR.Opacity = 1.0;
                            ControlFrameHD3UR.Background = BrushGray;
                            // FramePageBorder is collapsed only on a drop, not on Leave, so it
                            // stays visible while the item is moved between zones.
                            FramePageBorder.Visibility = Visibility.Collapsed;
                        });

                        // The dragging flag is turned off before SetControlFramePosition is
                        // called, so that call runs after the drag state has ended.
                        SetMouseDraggingFlagEnable(false);

                        //隐藏
                        if (true == isMaskWindowShow)
                        {
                            maskWindow.SetWindowHide();
                            isMaskWindowShow = false;
                        }
                        // The literal 102 is passed here rather than the frameIndex field. The
                        // position therefore follows this zone even when the guard on Enter kept
                        // frameIndex at another zone's number.
                        SetControlFramePosition(102);
                    }
                    break;
                // Unlisted Behavior values are ignored on purpose, so a new Behavior member has no
                // effect here until a case is added for it.
                default:
                    break;
            }
        }
        /// <summary>
        /// Drag callback for ControlFrameHD3D, zone number 103, the second member of the 10x group
        /// with HD3UR. Its Enter, Leave and Up steps match HD3UR.
        /// </summary>
        private void CallBackFrameHD3D(Behavior behavior)
        {
            switch (behavior)
            {
                case Behavior.Enter:
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            ResetMainFrameBackground();
                            ControlFrameHD3D.Opacity = 0.9;
                            ControlFrameHD3D.Background = BrushWhite;
                        });
                        // When isMaskWindowShow is already true, frameIndex is not set to 103 and
                        // the mask keeps its previous size.
                        if (false == isMaskWindowShow)
                        {
                            frameIndex = 103;
                            maskWindow.SetWindowSize(targetIndex, frameIndex);
                            isMaskWindowShow = true;
                        }
                    }
                    break;
                case Behavior.Leave:
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            ControlFrameHD3D.Opacity = 1.0;
                            ControlFrameHD3D.Background = BrushGray;
                        });

                        // The mask is hidden and the flag is cleared only as a pair, so the flag
                        // always matches the last show or hide done by these callbacks.
                        if (true == isMaskWindowShow)
                        {
                            maskWindow.SetWindowHide();
                            isMaskWindowShow = false;
                        }
                    }
                    break;
                case Behavior.Up:
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            ControlFrameHD3D.Opacity = 1.0;
                            ControlFrameHD3D.Background = BrushGray;
                            // The border is collapsed inside the same UI-thread delegate as the
                            // highlight reset, so both changes are made before the dragging flag
                            // is turned off.
                            FramePageBorder.Visibility = Visibility.Collapsed;
                        });

                        SetMouseDraggingFlagEnable(false);

                        //隐藏
                        if (true == isMaskWindowShow)
                        {
                            maskWindow.SetWindowHide();
                            isMaskWindowShow = false;
                        }
                        // SetControlFramePosition receives 103, the same number this method gives
                        // the mask on Enter.
                        SetControlFramePosition(103);
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Drag callback for ControlFrameV3L, zone number 111, the first of the three V3 zones
        /// numbered 111 to 113.
        /// </summary>
        private void CallBackFrameV3L(Behavior behavior)
        {
            switch (behavior)
            {
                case Behavior.Enter:
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            ResetMainFrameBackground();
                            ControlFrameV3L.Opacity = 0.9;
                            ControlFrameV3L.Background = BrushWhite;
                        });
                        // The mask is sized with targetIndex and 111 only when no zone has it
                        // showing.
                        if (false == isMaskWindowShow)
                        {
                            frameIndex = 111;
                            maskWindow.SetWindowSize(targetIndex, frameIndex);
                            isMaskWindowShow = true;
                        }
                    }
                    break;
                case Behavior.Leave:
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            ControlFrameV3L.Opacity = 1.0;
                            ControlFrameV3L.Background = BrushGray;
                        });

                        // Leaving without a drop hides the mask but does not collapse
                        // FramePageBorder or change the dragging flag.
                        if (true == isMaskWindowShow)
                        {
                            maskWindow.SetWindowHide();
                            isMaskWindowShow = false;
                        }
                    }
                    break;
                case Behavior.Up:
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            ControlFrameV3L.Opacity = 1.0;
                            ControlFrameV3L.Background = BrushGray;
                            FramePageBorder.Visibility = Visibility.Collapsed;
                        });

                        // The dragging flag is turned off after the UI-thread delegate returns,
                        // because Invoke waits for the delegate to complete.
                        SetMouseDraggingFlagEnable(false);

                        //隐藏
                        if (true == isMaskWindowShow)
                        {
                            maskWindow.SetWindowHide();
                            isMaskWindowShow = false;
                        }
                        // The dropped frame is placed with 111.
                        SetControlFramePosition(111);
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Drag callback for ControlFrameV3M, zone number 112, the middle of the V3 group.
        /// </summary>
        private void CallBackFrameV3M(Behavior behavior)
        {
            switch (behavior)
            {
                case Behavior.Enter:
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            ResetMainFrameBackground();
                            ControlFrameV3M.Opacity = 0.9;
                            ControlFrameV3M.Background = BrushWhite;
                        });
                        // frameIndex becomes 112 only when this Enter is the one that shows the
                        // mask.
                        if (false == isMaskWindowShow)
                        {
                            frameIndex = 112;
                            maskWindow.SetWindowSize(targetIndex, frameIndex);
                            isMaskWindowShow = true;
                        }
                    }
                    break;
                case Behavior.Leave:
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            ControlFrameV3M.Opacity = 1.0;
                            ControlFrameV3M.Background = BrushGray;
                        });

                        // After this hide, the next Enter on any zone resizes the mask for that
                        // zone.
                        if (true == isMaskWindowShow)
                        {
                            maskWindow.SetWindowHide();
                            isMaskWindowShow = false;
                        }
                    }
                    break;
                case Behavior.Up:
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            ControlFrameV3M.Opacity = 1.0;
                            ControlFrameV3M.Background = BrushGray;
                            FramePageBorder.Visibility = Visibility.Collapsed;
                        });

                        // The dragging flag is turned off before the mask is hidden and before the
                        // frame is positioned.
                        SetMouseDraggingFlagEnable(false);

                        //隐藏
                        if (true == isMaskWindowShow)
                        {
                            maskWindow.SetWindowHide();
                            isMaskWindowShow = false;
                        }
                        // The number 112 here must stay equal to the frameIndex set on Enter.
                        SetControlFramePosition(112);
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Drag callback for ControlFrameV3R, zone number 113, the last of the V3 group.
        /// </summary>
        private void CallBackFrameV3R(Behavior behavior)
        {
            switch (behavior)
            {
                case Behavior.Enter:
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            ResetMainFrameBackground();
                            ControlFrameV3R.Opacity = 0.9;
                            ControlFrameV3R.Background = BrushWhite;
                        });
                        // If isMaskWindowShow is false, the mask is sized for 113 and the flag is
                        // set, so a second Enter without a Leave changes nothing.
                        if (false == isMaskWindowShow)
                        {
                            frameIndex = 113;
                            maskWindow.SetWindowSize(targetIndex, frameIndex);
                            isMaskWindowShow = true;
                        }
                    }
                    break;
                case Behavior.Leave:
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            ControlFrameV3R.Opacity = 1.0;
                            ControlFrameV3R.Background = BrushGray;
                        });

                        // The guard makes a Leave that follows an Up do nothing to the mask,
                        // because Up has already cleared the flag.
                        if (true == isMaskWindowShow)
                        {
                            maskWindow.SetWindowHide();
                            isMaskWindowShow = false;
                        }
                    }
                    break;
                case Behavior.Up:
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            ControlFrameV3R.Opacity = 1.0;
                            ControlFrameV3R.Background = BrushGray;
                            FramePageBorder.Visibility = Visibility.Collapsed;
                        });

                        // The dragging flag is cleared on every Up, whether or not the mask was
                        // showing.
                        SetMouseDraggingFlagEnable(false);

                        //隐藏
                        if (true == isMaskWindowShow)
                        {
                            maskWindow.SetWindowHide();
                            isMaskWindowShow = false;
                        }
                        // The frame is placed with 113.
                        SetControlFramePosition(113);
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Drag callback for ControlFrameH3U, zone number 121, the first of the H3 group numbered
        /// 121 to 123.
        /// </summary>
        private void CallBackFrameH3U(Behavior behavior)
        {
            switch (behavior)
            {
                case Behavior.Enter:
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            ResetMainFrameBackground();
                            ControlFrameH3U.Opacity = 0.9;
                            ControlFrameH3U.Background = BrushWhite;
                        });
                        // The mask is sized for 121 only on the first Enter after a hide.
                        if (false == isMaskWindowShow)
                        {
                            frameIndex = 121;
                            maskWindow.SetWindowSize(targetIndex, frameIndex);
                            isMaskWindowShow = true;
                        }
                    }
                    break;
                case Behavior.Leave:
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            ControlFrameH3U.Opacity = 1.0;
                            ControlFrameH3U.Background = BrushGray;
                        });

                        // The highlight is removed even when the mask was not showing; only the
                        // hide depends on the flag.
                        if (true == isMaskWindowShow)
                        {
                            maskWindow.SetWindowHide();
                            isMaskWindowShow = false;
                        }
                    }
                    break;
                case Behavior.Up:
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            ControlFrameH3U.Opacity = 1.0;
                            ControlFrameH3U.Background = BrushGray;
                            FramePageBorder.Visibility = Visibility.Collapsed;
                        });

                        // The drop ends the drag before SetControlFramePosition is called with
                        // this zone's number.
                        SetMouseDraggingFlagEnable(false);

                        //隐藏
                        if (true == isMaskWindowShow)
                        {
                            maskWindow.SetWindowHide();
                            isMaskWindowShow = false;
                        }
                        // The frame is placed with 121.
                        SetControlFramePosition(121);
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Drag callback for ControlFrameH3M, zone number 122, the middle of the H3 group.
        /// </summary>
        private void CallBackFrameH3M(Behavior behavior)
        {
            switch (behavior)
            {
                case Behavior.Enter:
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            ResetMainFrameBackground();
                            ControlFrameH3M.Opacity = 0.9;
                            ControlFrameH3M.Background = BrushWhite;
                        });
                        if (false == isMaskWindowShow)
                        {
                            // This assignment is skipped when the mask is already showing, so
                            // frameIndex can still hold another zone's number during this zone's
                            // drag.
                            frameIndex = 122;
                            maskWindow.SetWindowSize(targetIndex, frameIndex);
                            isMaskWindowShow = true;
                        }
                    }
                    break;
                case Behavior.Leave:
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            ControlFrameH3M.Opacity = 1.0;
                            ControlFrameH3M.Background = BrushGray;
                        });

                        // Clearing the flag here allows the next zone entered to size the mask
                        // again.
                        if (true == isMaskWindowShow)
                        {
                            maskWindow.SetWindowHide();
                            isMaskWindowShow = false;
                        }
                    }
                    break;
                case Behavior.Up:
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            ControlFrameH3M.Opacity = 1.0;
                            ControlFrameH3M.Background = BrushGray;
                            FramePageBorder.Visibility = Visibility.Collapsed;
                        });

                        // As in every Up branch, the dragging flag is cleared after the UI changes
                        // and before the mask is hidden.
                        SetMouseDraggingFlagEnable(false);

                        //隐藏
                        if (true == isMaskWindowShow)
                        {
                            maskWindow.SetWindowHide();
                            isMaskWindowShow = false;
                        }
                        // The frame is placed with 122.
                        SetControlFramePosition(122);
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Drag callback for ControlFrameH3D, zone number 123, the last of the H3 group.
        /// </summary>
        private void CallBackFrameH3D(Behavior behavior)
        {
            switch (behavior)
            {
                case Behavior.Enter:
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            ResetMainFrameBackground();
                            ControlFrameH3D.Opacity = 0.9;
                            ControlFrameH3D.Background = BrushWhite;
                        });

                        // The mask is sized for 123 when isMaskWindowShow is false, and the flag
                        // is then set to true.
                        if (false == isMaskWindowShow)
                        {
                            frameIndex = 123;
                            maskWindow.SetWindowSize(targetIndex, frameIndex);
                            isMaskWindowShow = true;
                        }
                    }
                    break;
                case Behavior.Leave:
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            ControlFrameH3D.Opacity = 1.0;
                            ControlFrameH3D.Background = BrushGray;
                        });

                        // Leave hides the mask only if this or another zone left it showing.
                        if (true == isMaskWindowShow)
                        {
                            maskWindow.SetWindowHide();
                            isMaskWindowShow = false;
                        }
                    }
                    break;
                case Behavior.Up:
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            ControlFrameH3D.Opacity = 1.0;
                            ControlFrameH3D.Background = BrushGray;
                            FramePageBorder.Visibility = Visibility.Collapsed;
                        });

                        // The dragging flag is turned off before the frame is positioned.
                        SetMouseDraggingFlagEnable(false);

                        //隐藏
                        if (true == isMaskWindowShow)
                        {
                            maskWindow.SetWindowHide();
                            isMaskWindowShow = false;
                        }
                        // The frame is placed with 123.
                        SetControlFramePosition(123);
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Drag callback for ControlFrameHV4LU, zone number 131, the first of the four HV4 zones
        /// numbered 131 to 134.
        /// </summary>
        private void CallBackFrameHV4LU(Behavior behavior)
        {
            switch (behavior)
            {
                case Behavior.Enter:
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            ResetMainFrameBackground();
                            ControlFrameHV4LU.Opacity = 0.9;
                            ControlFrameHV4LU.Background = BrushWhite;
                        });
                        // The mask is sized with targetIndex and 131 only when no zone has it
                        // showing.
                        if (false == isMaskWindowShow)
                        {
                            frameIndex = 131;
                            maskWindow.SetWindowSize(targetIndex, frameIndex);
                            isMaskWindowShow = true;
                        }
                    }
                    break;
                case Behavior.Leave:
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            ControlFrameHV4LU.Opacity = 1.0;
                            ControlFrameHV4LU.Background = BrushGray;
                        });

                        // The mask is hidden and the flag is cleared together, so the next Enter
                        // can size it again.
                        if (true == isMaskWindowShow)
                        {
                            maskWindow.SetWindowHide();
                            isMaskWindowShow = false;
                        }
                    }
                    break;
                case Behavior.Up:
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            ControlFrameHV4LU.Opacity = 1.0;
                            ControlFrameHV4LU.Background = BrushGray;
                            FramePageBorder.Visibility = Visibility.Collapsed;
                        });

                        // A drop collapses FramePageBorder and ends the drag for this zone in the
                        // same way as for every other zone.
                        SetMouseDraggingFlagEnable(false);

                        //隐藏
                        if (true == isMaskWindowShow)
                        {
                            maskWindow.SetWindowHide();
                            isMaskWindowShow = false;
                        }
                        // The frame is placed with 131.
                        SetControlFramePosition(131);
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Drag callback for ControlFrameHV4LD, zone number 132, the second of the HV4 group.
        /// </summary>
        private void CallBackFrameHV4LD(Behavior behavior)
        {
            switch (behavior)
            {
                case Behavior.Enter:
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            ResetMainFrameBackground();
                            ControlFrameHV4LD.Opacity = 0.9;
                            ControlFrameHV4LD.Background = BrushWhite;
                        });
                        // When the flag is already true, frameIndex keeps its earlier value
                        // instead of 132.
                        if (false == isMaskWindowShow)
                        {
                            frameIndex = 132;
                            maskWindow.SetWindowSize(targetIndex, frameIndex);
                            isMaskWindowShow = true;
                        }
                    }
                    break;
                case Behavior.Leave:
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            ControlFrameHV4LD.Opacity = 1.0;
                            ControlFrameHV4LD.Background = BrushGray;
                        });

                        // The guard keeps SetWindowHide from being called twice when Leave follows
                        // another hide.
                        if (true == isMaskWindowShow)
                        {
                            maskWindow.SetWindowHide();
                            isMaskWindowShow = false;
                        }
                    }
                    break;
                case Behavior.Up:
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            ControlFrameHV4LD.Opacity = 1.0;
                            ControlFrameHV4LD.Background = BrushGray;
                            FramePageBorder.Visibility = Visibility.Collapsed;
                        });

                        // The dragging flag is cleared whether the drop was preceded by an Enter
                        // or not.
                        SetMouseDraggingFlagEnable(false);

                        //隐藏
                        if (true == isMaskWindowShow)
                        {
                            maskWindow.SetWindowHide();
                            isMaskWindowShow = false;
                        }
                        // The frame is placed with 132.
                        SetControlFramePosition(132);
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Drag callback for ControlFrameHV4RU, zone number 133, the third of the HV4 group.
        /// </summary>
        private void CallBackFrameHV4RU(Behavior behavior)
        {
            switch (behavior)
            {
                case Behavior.Enter:
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            ResetMainFrameBackground();
                            ControlFrameHV4RU.Opacity = 0.9;
                            ControlFrameHV4RU.Background = BrushWhite;
                        });
                        // Sizing the mask for 133 happens only on the Enter that shows it.
                        if (false == isMaskWindowShow)
                        {
                            frameIndex = 133;
                            maskWindow.SetWindowSize(targetIndex, frameIndex);
                            isMaskWindowShow = true;
                        }
                    }
                    break;
                case Behavior.Leave:
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            ControlFrameHV4RU.Opacity = 1.0;
                            ControlFrameHV4RU.Background = BrushGray;
                        });

                        // After the hide, isMaskWindowShow is false for every zone, because the
                        // flag is shared.
                        if (true == isMaskWindowShow)
                        {
                            maskWindow.SetWindowHide();
                            isMaskWindowShow = false;
                        }
                    }
                    break;
                case Behavior.Up:
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            ControlFrameHV4RU.Opacity = 1.0;
                            ControlFrameHV4RU.Background = BrushGray;
                            FramePageBorder.Visibility = Visibility.Collapsed;
                        });

                        // Up ends the drag before the frame is positioned.
                        SetMouseDraggingFlagEnable(false);

                        //隐藏
                        if (true == isMaskWindowShow)
                        {
                            maskWindow.SetWindowHide();
                            isMaskWindowShow = false;
                        }
                        // The frame is placed with 133.
                        SetControlFramePosition(133);
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Drag callback for ControlFrameHV4RD, zone number 134, the last of the HV4 group and the
        /// highest number in this set.
        /// </summary>
        private void CallBackFrameHV4RD(Behavior behavior)
        {
            switch (behavior)
            {
                case Behavior.Enter:
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            ResetMainFrameBackground();
                            ControlFrameHV4RD.Opacity = 0.9;
                            ControlFrameHV4RD.Background = BrushWhite;
                        });
                        // The mask is sized for 134 when isMaskWindowShow is false, and the flag
                        // is then set.
                        if (false == isMaskWindowShow)
                        {
                            frameIndex = 134;
                            maskWindow.SetWindowSize(targetIndex, frameIndex);
                            isMaskWindowShow = true;
                        }
                    }
                    break;
                case Behavior.Leave:
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            ControlFrameHV4RD.Opacity = 1.0;
                            ControlFrameHV4RD.Background = BrushGray;
                        });

                        // The highlight is removed on the UI thread first, then the mask is hidden
                        // if it was showing.
                        if (true == isMaskWindowShow)
                        {
                            maskWindow.SetWindowHide();
                            isMaskWindowShow = false;
                        }
                    }
                    break;
                case Behavior.Up:
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            ControlFrameHV4RD.Opacity = 1.0;
                            ControlFrameHV4RD.Background = BrushGray;
                            FramePageBorder.Visibility = Visibility.Collapsed;
                        });

                        // The dragging flag is cleared, then the mask is hidden, then the frame is
                        // placed, the same order as in the other eleven callbacks.
                        SetMouseDraggingFlagEnable(false);

                        //隐藏
                        if (true == isMaskWindowShow)
                        {
                            maskWindow.SetWindowHide();
                            isMaskWindowShow = false;
                        }
                        // The frame is placed with 134, matching the number this zone uses on
                        // Enter.
                        SetControlFramePosition(134);
                    }
                    break;
                default:
                    break;
            }
        }
        #endregion
    }
}
