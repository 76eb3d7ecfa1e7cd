/*
 * Handles the apply buttons and multi-frame selection on a monitor settings page. The PIP/PBP
 * apply packs two modes and two sources into 16-bit values. It records in
 * DisplayVariables.IsSetPBP whether a dual layout is being entered or left, then writes source,
 * color and mode to the monitor through vcpAPI, pausing between writes. The KVM apply copies four
 * modifier checkboxes into UserVariables and saves them; SetKVMKeyGroup then maps the same
 * checkboxes to a keyboard hook code group and a label. The multi-frame check and uncheck helpers
 * share selectCount and isOverCount to cap selections at three, and under the ROG theme they push
 * icons into numbered MainViewModel slots. Both apply handlers send usage count events through
 * appEvent.
 */
using ColorVision;
using Serilog;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using static DisplayWidgetCenter.PopupAds;

namespace DisplayWidgetCenter
{
    public partial class MultiScreen : BasePage
    {
        /// <summary>
        /// Reads the page's current PIP/PBP fields (PIPPBPMode, GVMode1/2, PIPPBPSource1/2,
        /// Pre_PIPPBPMode) and the seven style checkboxes, then applies them to the monitor
        /// identified by hMonitor. The call blocks the calling thread for about 1.6 seconds in
        /// total because of the Thread.Sleep pauses.
        /// </summary>
        private void PIPPBPApply_Click(object sender, RoutedEventArgs e)
        {
            int SetPIPPBPColorValue = 0;
            int SetPIPPBPSourceValue = 0;

            SetPIPPBPColorValue = (GVMode2 << 8);
            // Packs the second GV mode into the high byte and the first into the low byte. For
            // example, GVMode2 = 2 and GVMode1 = 3 give (2 << 8) + 3 = 515, which is 0x0203. This
            // only keeps the two values apart while GVMode1 stays within 0 to 255; a larger value
            // carries into the high byte.
            SetPIPPBPColorValue = (GVMode2 << 8) + GVMode1;

            SetPIPPBPSourceValue = (PIPPBPSource2 << 8);
            // Uses the same byte layout for the sources: PIPPBPSource2 goes in the high byte and
            // PIPPBPSource1 in the low byte. For example, sources 1 and 4 give (4 << 8) + 1 =
            // 1025.
            SetPIPPBPSourceValue = (PIPPBPSource2 << 8) + PIPPBPSource1;

            Log.Debug("[DisplayWidgetCenter::PIPPBPApply_Click] Select PIPPBPMode: " + PIPPBPMode.ToString());
            Log.Debug("[DisplayWidgetCenter::PIPPBPApply_Click] GVMode1: " + GVMode1.ToString());
            Log.Debug("[DisplayWidgetCenter::PIPPBPApply_Click] GVMode2: " + GVMode2.ToString());
            Log.Debug("[DisplayWidgetCenter::PIPPBPApply_Click] PIPPBPSource1: " + PIPPBPSource1.ToString());
            Log.Debug("[DisplayWidgetCenter::PIPPBPApply_Click] PIPPBPSource2: " + PIPPBPSource2.ToString());
            Log.Debug("[DisplayWidgetCenter::PIPPBPApply_Click] SetPIPPBPValue: " + SetPIPPBPSourceValue.ToString());

            // Entering any of the three dual layouts (two PIP corner pairs or dual PBP) always
            // sets IsSetPBP to true.
            if (
                (PIPPBPMode == (int)PIPPBPType.DualPIPTopLeftAndBottomRight) ||
                (PIPPBPMode == (int)PIPPBPType.DualPIPBottomLeftAndTopRight) ||
                (PIPPBPMode == (int)PIPPBPType.DualPBP)
                )
            {
                DisplayVariables.IsSetPBP = true;
                Log.Debug("[DisplayWidgetCenter::PIPPBPApply_Click] Set to PBP ReMount Mode 1");
            }
            else
            {
                // When the new mode is not a dual layout, the previous mode decides the flag.
                // Leaving a dual layout for any other mode sets IsSetPBP to true. Moving between
                // two non-dual modes clears it.
                if (
                    (Pre_PIPPBPMode == (int)PIPPBPType.DualPIPTopLeftAndBottomRight) ||
                    (Pre_PIPPBPMode == (int)PIPPBPType.DualPIPBottomLeftAndTopRight) ||
                    (Pre_PIPPBPMode == (int)PIPPBPType.DualPBP)
                    )
                {
                    if (
                        (PIPPBPMode != (int)PIPPBPType.DualPIPTopLeftAndBottomRight) ||
                        (PIPPBPMode != (int)PIPPBPType.DualPIPBottomLeftAndTopRight) ||
                        (PIPPBPMode != (int)PIPPBPType.DualPBP)
                        )
                    {
                        DisplayVariables.IsSetPBP = true;
                        Log.Debug("[DisplayWidgetCenter::PIPPBPApply_Click] Set to PBP ReMount Mode 2");
                    }
                }
                else
                {
                    DisplayVariables.IsSetPBP = false;
                }
            }
            // Stores the mode just applied so the next apply can tell whether it is leaving a dual
            // layout. This must happen after the IsSetPBP decision above, which reads the old
            // value.
            Pre_PIPPBPMode = PIPPBPMode;

            // With no style checkbox selected, only the Off mode is sent. The packed source and
            // color values are then not written at all.
            if (
                (PIPPBPStyle1.IsChecked == false) && (PIPPBPStyle2.IsChecked == false) &&
                (PIPPBPStyle3.IsChecked == false) && (PIPPBPStyle4.IsChecked == false) &&
                (PIPPBPStyle5.IsChecked == false) && (PIPPBPStyle6.IsChecked == false) &&
                (PIPPBPStyle7.IsChecked == false)
                )
            {
                vcpAPI.SetPIPPBPMode(hMonitor, (int)PIPPBPType.Off);
            }
            else
            {
                // Sends source first, then color setting, then the mode last. The pauses separate
                // the writes to the monitor, and the mode write comes after both settings have
                // been sent.
                vcpAPI.SetPIPPBPSource(hMonitor, (uint)SetPIPPBPSourceValue);
                System.Threading.Thread.Sleep(500);
                vcpAPI.SetPIPPBPColorSetting(hMonitor, (uint)SetPIPPBPColorValue);
                System.Threading.Thread.Sleep(1000);
                vcpAPI.SetPIPPBPMode(hMonitor, PIPPBPMode);
            }

            // send event
            appEvent.SendCountEvent(DateType.Month, "click", "PIPPBPButton", "PIPPBP", "", "", 1);
            System.Threading.Thread.Sleep(50);
            // These count events are sent whether or not the monitor was switched off above, and
            // they are spaced 50 ms apart. This event reports the series with the mode and both GV
            // modes; the next one reports the series with the mode and both sources.
            appEvent.SendCountEvent(DateType.Month,
                                "pippbp_gv_settings",
                                DeviceStatus.Series.ToString(),
                                PIPPBPMode.ToString(),
                                GVMode1.ToString(),
                                GVMode2.ToString(),
                                1);
            System.Threading.Thread.Sleep(50);
            appEvent.SendCountEvent(DateType.Month,
                                "pippbp_source",
                                DeviceStatus.Series.ToString(),
                                PIPPBPMode.ToString(),
                                PIPPBPSource1.ToString(),
                                PIPPBPSource2.ToString(),
                                1);
        }

        /// <summary>
        /// Persists the chosen KVM switch modifiers and then updates the live keyboard hook. The
        /// flags are reset first so that an unchecked box always ends up false, rather than keeping
        /// an earlier true.
        /// </summary>
        private void KVMApply_Click(object sender, RoutedEventArgs e)
        {
            // clear combination key setting
            UserVariables.UCtrlFlag  = false;
            UserVariables.UAltFlag   = false;
            UserVariables.UShiftFlag = false;
            UserVariables.ULeftFlag  = false;

            // Only IsChecked == true sets a flag. A null (indeterminate) checkbox is therefore
            // stored as false.
            if(CtrlCB.IsChecked == true)
                UserVariables.UCtrlFlag  = true;
            
            if(AltCB.IsChecked == true)
                UserVariables.UAltFlag  = true;
            
            if(ShiftCB.IsChecked == true)
                UserVariables.UShiftFlag  = true;
            
            if(LeftCB.IsChecked == true)
                UserVariables.ULeftFlag  = true;

            // The flags are saved before SetKVMKeyGroup runs, so the stored config and the hook
            // are built from the same checkbox state.
            userConfigClass.SaveUserVariablesToUserConfig();
            
            // send event
            appEvent.SendCountEvent(DateType.Month, "click", "KVMButton", "KVM", "", "", 1);
            
            SetKVMKeyGroup();
        }

        /// <summary>
        /// Maps the four checkboxes (Ctrl, Alt, Shift, Left) to one CodeIndex value on keyBoardHook
        /// and a matching SwitchHotkeyLabel text. The sixteen branches cover every true/false
        /// combination, and each returns at the first match. For example, Ctrl and Shift checked
        /// with the other two unchecked selects CodeCtrl_Shift.
        /// </summary>
        private void SetKVMKeyGroup()
        {
            // Sets the default before any test. If a checkbox is null, no branch below matches, so
            // CodeGroup stays CodeOff and the label keeps its previous text.
            keyBoardHook.CodeGroup = (int)CodeIndex.CodeOff;

            // The single-modifier cases require the other three boxes to be explicitly false.
            if( (CtrlCB.IsChecked == true)  && (AltCB.IsChecked == false) && 
                (ShiftCB.IsChecked == false) && (LeftCB.IsChecked == false)) 
            {
                keyBoardHook.CodeGroup = (int)CodeIndex.CodeCtrl;
                Log.Debug("[DisplayWidgetCenter::SetKVMKeyGroup] Ctrl !  keyBoardHook.CodeGroup: " + keyBoardHook.CodeGroup.ToString());
                SwitchHotkeyLabel.Content = "Switch Hotkey：Ctrl ";
                return;
            }

            if( (CtrlCB.IsChecked == false)  && (AltCB.IsChecked == true) && 
                (ShiftCB.IsChecked == false) && (LeftCB.IsChecked == false)) 
            {
                keyBoardHook.CodeGroup = (int)CodeIndex.CodeAlt;
                Log.Debug("[DisplayWidgetCenter::SetKVMKeyGroup] Alt !  keyBoardHook.CodeGroup: " + keyBoardHook.CodeGroup.ToString());
                SwitchHotkeyLabel.Content = "Switch Hotkey：Alt ";
                return;
            }

            if( (CtrlCB.IsChecked == false)  && (AltCB.IsChecked == false) && 
                (ShiftCB.IsChecked == true) && (LeftCB.IsChecked == false)) 
            {
                keyBoardHook.CodeGroup = (int)CodeIndex.CodeShift;
                Log.Debug("[DisplayWidgetCenter::SetKVMKeyGroup] Shift !  keyBoardHook.CodeGroup: " + keyBoardHook.CodeGroup.ToString());
                SwitchHotkeyLabel.Content = "Switch Hotkey：Shift ";
                return;
            }

            if( (CtrlCB.IsChecked == false)  && (AltCB.IsChecked == false) && 
                (ShiftCB.IsChecked == false) && (LeftCB.IsChecked == true)) 
            {
                keyBoardHook.CodeGroup = (int)CodeIndex.CodeLeft;
                Log.Debug("[DisplayWidgetCenter::SetKVMKeyGroup] Left !  keyBoardHook.CodeGroup: " + keyBoardHook.CodeGroup.ToString());
                SwitchHotkeyLabel.Content = "Switch Hotkey：Left ";
                return;
            }

            // The two-modifier combinations start here. Each tests all four boxes, so branch order
            // does not change the result.
            if( (CtrlCB.IsChecked == true) && (AltCB.IsChecked == true) && 
                (ShiftCB.IsChecked == false) && (LeftCB.IsChecked == false)) 
            {
                keyBoardHook.CodeGroup = (int)CodeIndex.CodeCtrl_Alt;
                Log.Debug("[DisplayWidgetCenter::SetKVMKeyGroup] Ctrl + Alt !  keyBoardHook.CodeGroup: " + keyBoardHook.CodeGroup.ToString());
                SwitchHotkeyLabel.Content = "Switch Hotkey：Ctrl + Alt ";
                return;
            }

            if( (CtrlCB.IsChecked == true)  && (AltCB.IsChecked == false) && 
                (ShiftCB.IsChecked == true) && (LeftCB.IsChecked == false)) 
            {
                keyBoardHook.CodeGroup = (int)CodeIndex.CodeCtrl_Shift;
                Log.Debug("[DisplayWidgetCenter::SetKVMKeyGroup] Ctrl + Shift !  keyBoardHook.CodeGroup: " + keyBoardHook.CodeGroup.ToString());
                SwitchHotkeyLabel.Content = "Switch Hotkey：Ctrl + Shift ";
                return;
            }

            if( (CtrlCB.IsChecked == true)  && (AltCB.IsChecked == false) && 
                (ShiftCB.IsChecked == false) && (LeftCB.IsChecked == true)) 
            {
                keyBoardHook.CodeGroup = (int)CodeIndex.CodeCtrl_Left;
                Log.Debug("[DisplayWidgetCenter::SetKVMKeyGroup] Ctrl + Left !  keyBoardHook.CodeGroup: " + keyBoardHook.CodeGroup.ToString());
                SwitchHotkeyLabel.Content = "Switch Hotkey：Ctrl + Left ";
                return;
            }

            if( (CtrlCB.IsChecked == false) && (AltCB.IsChecked == true) && 
                (ShiftCB.IsChecked == true) && (LeftCB.IsChecked == false)) 
            {
                keyBoardHook.CodeGroup = (int)CodeIndex.CodeAlt_Shift;
                Log.Debug("[DisplayWidgetCenter::SetKVMKeyGroup] Alt + Shift !  keyBoardHook.CodeGroup: " + keyBoardHook.CodeGroup.ToString());
                SwitchHotkeyLabel.Content = "Switch Hotkey：Alt + Shift ";
                return;
            }

            if( (CtrlCB.IsChecked == false)  && (AltCB.IsChecked == true) && 
                (ShiftCB.IsChecked == false) && (LeftCB.IsChecked == true)) 
            {
                keyBoardHook.CodeGroup = (int)CodeIndex.CodeAlt_Left;
                Log.Debug("[DisplayWidgetCenter::SetKVMKeyGroup] Alt + Left !  keyBoardHook.CodeGroup: " + keyBoardHook.CodeGroup.ToString());
                SwitchHotkeyLabel.Content = "Switch Hotkey：Alt + Left ";
                return;
            }

            if( (CtrlCB.IsChecked == false)  && (AltCB.IsChecked == false) && 
                (ShiftCB.IsChecked == true) && (LeftCB.IsChecked == true)) 
            {

                keyBoardHook.CodeGroup = (int)CodeIndex.CodeShift_Left;
                Log.Debug("[DisplayWidgetCenter::SetKVMKeyGroup] Shift + Left !  keyBoardHook.CodeGroup: " + keyBoardHook.CodeGroup.ToString());
                SwitchHotkeyLabel.Content = "Switch Hotkey" +
                    "：Shift + Left ";
                return;
            }

            // The three-modifier combinations start here.
            if( (CtrlCB.IsChecked == true) && (AltCB.IsChecked == true) && 
                (ShiftCB.IsChecked == true) && (LeftCB.IsChecked == false)) 
            {
                keyBoardHook.CodeGroup = (int)CodeIndex.CodeCtrl_Alt_Shift;
                Log.Debug("[DisplayWidgetCenter::SetKVMKeyGroup] Ctrl + Alt + Shift !  keyBoardHook.CodeGroup: " + keyBoardHook.CodeGroup.ToString());
                SwitchHotkeyLabel.Content = "Switch Hotkey：Ctrl + Alt + Shift ";
                return;
            }

            if( (CtrlCB.IsChecked == true)  && (AltCB.IsChecked == true) && 
                (ShiftCB.IsChecked == false) && (LeftCB.IsChecked == true)) 
            {
                keyBoardHook.CodeGroup = (int)CodeIndex.CodeCtrl_Alt_Left;
                Log.Debug("[DisplayWidgetCenter::SetKVMKeyGroup] Ctrl + Alt + Left !  keyBoardHook.CodeGroup: " + keyBoardHook.CodeGroup.ToString());
                SwitchHotkeyLabel.Content = "Switch Hotkey：Ctrl + Alt + Left ";
                return;
            }

            if( (CtrlCB.IsChecked == true) && (AltCB.IsChecked == false) && 
                (ShiftCB.IsChecked == true) && (LeftCB.IsChecked == true)) 
            {
                keyBoardHook.CodeGroup = (int)CodeIndex.CodeCtrl_Shift_Left;
                Log.Debug("[DisplayWidgetCenter::SetKVMKeyGroup] Ctrl + Shift + Left !  keyBoardHook.CodeGroup: " + keyBoardHook.CodeGroup.ToString());
                SwitchHotkeyLabel.Content = "Switch Hotkey：Ctrl + Shift + Left ";
                return;
            }

            if( (CtrlCB.IsChecked == false) && (AltCB.IsChecked == true) && 
                (ShiftCB.IsChecked == true) && (LeftCB.IsChecked == true)) 
            {
                keyBoardHook.CodeGroup = (int)CodeIndex.CodeAlt_Shift_Left;
                Log.Debug("[DisplayWidgetCenter::SetKVMKeyGroup] Alt + Shift + Left !  keyBoardHook.CodeGroup: " + keyBoardHook.CodeGroup.ToString());
                SwitchHotkeyLabel.Content = "Switch Hotkey：Alt + Shift + Left ";
                return;
            }

            // All four modifiers together form a distinct group of their own.
            if( (CtrlCB.IsChecked == true) && (AltCB.IsChecked == true) && 
                (ShiftCB.IsChecked == true) && (LeftCB.IsChecked == true)) 
            {
                keyBoardHook.CodeGroup = (int)CodeIndex.CodeCtrl_Alt_Shift_Left;
                Log.Debug("[DisplayWidgetCenter::SetKVMKeyGroup] Ctrl + Alt + Shift + Left !  keyBoardHook.CodeGroup: " + keyBoardHook.CodeGroup.ToString());
                SwitchHotkeyLabel.Content = "Switch Hotkey：Ctrl + Alt + Shift + Left";
                return;
            }

            // With nothing checked, KVM switching is turned off and the label shows only its
            // prefix.
            if( (CtrlCB.IsChecked == false) && (AltCB.IsChecked == false) && 
                (ShiftCB.IsChecked == false) && (LeftCB.IsChecked == false)) 
            {
                keyBoardHook.CodeGroup = (int)CodeIndex.CodeOff;
                Log.Debug("[DisplayWidgetCenter::SetKVMKeyGroup] KVM OFF !  keyBoardHook.CodeGroup: " + keyBoardHook.CodeGroup.ToString());
                SwitchHotkeyLabel.Content = "Switch Hotkey: ";
                return;
            }
        }

        /// <summary>
        /// Runs when a multi-frame box becomes checked. With three already selected, the new box is
        /// unchecked again and the count stays at 3. Otherwise the count goes up by one, and under
        /// the ROG theme the given image is shown.
        /// </summary>
        private void UpdateMultiFrameCheckUI(CheckBox checkBox, ImageSource imageSource)
        {
            if (selectCount >= 3)
            {
                // isOverCount is true only while the box is being unchecked here. A call to
                // UpdateMultiFrameUnCheckUI during that window makes no change, so the rejected
                // check does not reduce selectCount.
                isOverCount = true;
                checkBox.IsChecked = false;
                isOverCount = false;
            }
            else
            {
                isOverCount = false;
                // The count changes for every theme; only the image update depends on ROG.
                selectCount += 1;
                if (DeviceStatus.DeviceTheme == (byte)ThemeEnum.ROG)
                {
                    UpdateImageSourceUI(checkBox, imageSource);
                }
            }
        }

        /// <summary>
        /// Decrements only for a real uncheck. It skips the rejection path in
        /// UpdateMultiFrameCheckUI and never lets selectCount fall below 0, so an uncheck at 0
        /// leaves it at 0.
        /// </summary>
        private void UpdateMultiFrameUnCheckUI(CheckBox checkBox, ImageSource imageSource)
        {
            if (!isOverCount && (selectCount >= 1))
            {
                selectCount -= 1;
                if (DeviceStatus.DeviceTheme == (byte)ThemeEnum.ROG)
                {
                    UpdateImageSourceUI(checkBox, imageSource);
                }
            }
        }

        /// <summary>
        /// Routes the image to the MainViewModel property whose number matches the checkbox name.
        /// For example, MultiFrameStyle7 sets ImageSource7. Any other name changes nothing.
        /// DataContext must be a MainViewModel, or the cast throws InvalidCastException.
        /// </summary>
        private void UpdateImageSourceUI(CheckBox checkBox, ImageSource imageSource)
        {
            switch (checkBox.Name)
            {
                case "MultiFrameStyle1":
                    ((MainViewModel)DataContext).ImageSource1 = imageSource;
                    break;
                case "MultiFrameStyle2":
                    ((MainViewModel)DataContext).ImageSource2 = imageSource;
                    break;
                case "MultiFrameStyle3":
                    ((MainViewModel)DataContext).ImageSource3 = imageSource;
                    break;
                case "MultiFrameStyle4":
                    ((MainViewModel)DataContext).ImageSource4 = imageSource;
                    break;
                case "MultiFrameStyle5":
                    ((MainViewModel)DataContext).ImageSource5 = imageSource;
                    break;
                case "MultiFrameStyle6":
                    ((MainViewModel)DataContext).ImageSource6 = imageSource;
                    break;
                case "MultiFrameStyle7":
                    ((MainViewModel)DataContext).ImageSource7 = imageSource;
                    break;
                case "MultiFrameStyle8":
                    ((MainViewModel)DataContext).ImageSource8 = imageSource;
                    break;
                case "MultiFrameStyle9":
                    ((MainViewModel)DataContext).ImageSource9 = imageSource;
                    break;
                case "MultiFrameStyle10":
                    ((MainViewModel)DataContext).ImageSource10 = imageSource;
                    break;
                case "MultiFrameStyle11":
                    ((MainViewModel)DataContext).ImageSource11 = imageSource;
                    break;
                case "MultiFrameStyle12":
                    ((MainViewModel)DataContext).ImageSource12 = imageSource;
                    break;
                case "MultiFrameStyle13":
                    ((MainViewModel)DataContext).ImageSource13 = imageSource;
                    break;
            }
        }

        /// <summary>
        /// Handles the Checked event for the thirteen multi-frame boxes and passes each one to
        /// UpdateMultiFrameCheckUI with its ROG icon. Senders that are not CheckBoxes, or that have
        /// unlisted names, are ignored.
        /// </summary>
        private void SubMultiFrame_Checked(object sender, RoutedEventArgs e)
        {
            if (sender is CheckBox checkBox)
            {
                switch (checkBox.Name)
                {
                    case "MultiFrameStyle1":
                        // The icon file numbers do not follow the box numbers. For example, box 5
                        // uses file 11, box 7 uses file 05 and box 13 uses file 10. Any change
                        // must keep this mapping as written. The bitmap is created for every
                        // theme, although it is only used under ROG.
                        UpdateMultiFrameCheckUI(MultiFrameStyle1, new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_01_s@3x.png", UriKind.RelativeOrAbsolute)));
                        break;
                    case "MultiFrameStyle2":
                        UpdateMultiFrameCheckUI(MultiFrameStyle2, new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_02_s@3x.png", UriKind.RelativeOrAbsolute)));
                        break;
                    case "MultiFrameStyle3":
                        UpdateMultiFrameCheckUI(MultiFrameStyle3, new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_03_s@3x.png", UriKind.RelativeOrAbsolute)));
                        break;
                    case "MultiFrameStyle4":
                        UpdateMultiFrameCheckUI(MultiFrameStyle4, new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_04_s@3x.png", UriKind.RelativeOrAbsolute)));
                        break;
                    case "MultiFrameStyle5":
                        UpdateMultiFrameCheckUI(MultiFrameStyle5, new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_11_s@3x.png", UriKind.RelativeOrAbsolute)));
                        break;
                    case "MultiFrameStyle6":
                        UpdateMultiFrameCheckUI(MultiFrameStyle6, new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_12_s@3x.png", UriKind.RelativeOrAbsolute)));
                        break;
                    case "MultiFrameStyle7":
                        UpdateMultiFrameCheckUI(MultiFrameStyle7, new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_05_s@3x.png", UriKind.RelativeOrAbsolute)));
                        break;
                    case "MultiFrameStyle8":
                        UpdateMultiFrameCheckUI(MultiFrameStyle8, new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_06_s@3x.png", UriKind.RelativeOrAbsolute)));
                        break;
                    case "MultiFrameStyle9":
                        UpdateMultiFrameCheckUI(MultiFrameStyle9, new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_08_s@3x.png", UriKind.RelativeOrAbsolute)));
                        break;
                    case "MultiFrameStyle10":
                        UpdateMultiFrameCheckUI(MultiFrameStyle10, new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_07_s@3x.png", UriKind.RelativeOrAbsolute)));
                        break;
                    case "MultiFrameStyle11":
                        UpdateMultiFrameCheckUI(MultiFrameStyle11, new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_09_s@3x.png", UriKind.RelativeOrAbsolute)));
                        break;
                    case "MultiFrameStyle12":
                        UpdateMultiFrameCheckUI(MultiFrameStyle12, new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_13_s@3x.png", UriKind.RelativeOrAbsolute)));
                        break;
                    case "MultiFrameStyle13":
                        UpdateMultiFrameCheckUI(MultiFrameStyle13, new BitmapImage(new Uri("../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_10_s@3x.png", UriKind.RelativeOrAbsolute)));
                        break;
                }
            }
        }
    }
}
