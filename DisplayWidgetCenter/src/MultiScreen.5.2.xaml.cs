/*
 * Handles the apply buttons and selection checkboxes of a multi-screen settings page: the
 * multi-frame layout, PIP/PBP and the KVM switch hotkey. The multi-frame checkboxes share a
 * selectCount/isOverCount pair that caps the selection at three. The multi-frame apply handler
 * packs the checked style numbers, in checkbox order, into MultiFrameValue, rewrites a few
 * patterns, then passes the triple to multiFrameWindows and saves it in the user config. PIP/PBP
 * apply packs two sources and two color modes into byte pairs and writes source, color and mode
 * through vcpAPI in that order, with pauses between. KVM apply stores four modifier flags, maps
 * the checkbox state to keyBoardHook.CodeGroup, and starts or stops the hook to match.
 */
using Serilog;
using System;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using System.Reflection.Emit;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using static AppContext;
using static AppEventHelper;
using static VcpAPI;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// MultiScreen.xaml 的互動邏輯
    /// </summary>
    public partial class MultiScreen : BasePage
    {
        #region Main View - Function Init Function
        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MultiFrameApply_Click(object sender, RoutedEventArgs e)
        {
            // i is the next free slot in MultiFrameValue. Each checked style, taken in checkbox
            // order from 1 to 13, writes its own number there and advances i.
            int i = 0;

            // The defaults 1, 2, 13 are reset on every apply, so slots that no checked box fills
            // keep these values rather than the previous apply's. For example, only Style5 checked
            // gives [5,2,13], which none of the rewrites below change.
            MultiFrameValue[0] = 1;
            MultiFrameValue[1] = 2;
            MultiFrameValue[2] = 13;

            if (MultiFrameStyle1.IsChecked == true)
            {
                MultiFrameValue[i] = 1;
                i++;
                // One usage count event is sent for each checked style, labelled with the style
                // number as a string.
                appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "MuiltFrame", "1", "", 1);
            }
            if (MultiFrameStyle2.IsChecked == true)
            {
                MultiFrameValue[i] = 2;
                i++;
                appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "MuiltFrame", "2", "", 1);
            }
            if (MultiFrameStyle3.IsChecked == true)
            {
                MultiFrameValue[i] = 3;
                i++;
                appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "MuiltFrame", "3", "", 1);
            }
            if (MultiFrameStyle4.IsChecked == true)
            {
                MultiFrameValue[i] = 4;
                i++;
                appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "MuiltFrame", "4", "", 1);
            }
            if (MultiFrameStyle5.IsChecked == true)
            {
                MultiFrameValue[i] = 5;
                i++;
                appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "MuiltFrame", "5", "", 1);
            }
            if (MultiFrameStyle6.IsChecked == true)
            {
                MultiFrameValue[i] = 6;
                i++;
                appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "MuiltFrame", "6", "", 1);
            }
            if (MultiFrameStyle7.IsChecked == true)
            {
                MultiFrameValue[i] = 7;
                i++;
                appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "MuiltFrame", "7", "", 1);
            }
            if (MultiFrameStyle8.IsChecked == true)
            {
                MultiFrameValue[i] = 8;
                i++;
                appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "MuiltFrame", "8", "", 1);
            }
            if (MultiFrameStyle9.IsChecked == true)
            {
                MultiFrameValue[i] = 9;
                i++;
                appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "MuiltFrame", "9", "", 1);
            }
            if (MultiFrameStyle10.IsChecked == true)
            {
                MultiFrameValue[i] = 10;
                i++;
                appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "MuiltFrame", "10", "", 1);
            }
            if (MultiFrameStyle11.IsChecked == true)
            {
                MultiFrameValue[i] = 11;
                i++;
                appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "MuiltFrame", "11", "", 1);
            }
            if (MultiFrameStyle12.IsChecked == true)
            {
                MultiFrameValue[i] = 12;
                i++;
                appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "MuiltFrame", "12", "", 1);
            }
            if (MultiFrameStyle13.IsChecked == true)
            {
                // Style13 does not advance i. It only fills the next free slot, so for example
                // Style1 plus Style13 gives [1,13,13].
                MultiFrameValue[i] = 13;
                appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "MuiltFrame", "13", "", 1);
            }

            //強制兩個畫面為SizeByA比例,3個畫面前2個強制為SizeByA比例,且第三個強制為Off
            if (((MultiFrameValue[0] == 2) && (MultiFrameValue[1] == 2))
                || ((MultiFrameValue[0] == 13) && (MultiFrameValue[2] == 13)))
            {
                // This matches only a lone Style2 ([2,2,13]) or a lone Style13 ([13,2,13]).
                // Setting slot 0 to 1 turns both into the default [1,2,13].
                MultiFrameValue[0] = 1;
            }
            else if (((MultiFrameValue[0] == 1) && (MultiFrameValue[1] == 13) && (MultiFrameValue[2] == 13))  // 1->2->13
                     ||
                     ((MultiFrameValue[0] == 2) && (MultiFrameValue[1] == 13) && (MultiFrameValue[2] == 13)))  // 2->1->13
            {
                // Style1 plus Style13 ([1,13,13]) and Style2 plus Style13 ([2,13,13]) are both
                // rewritten to [1,2,13].
                MultiFrameValue[0] = 1;
                MultiFrameValue[1] = 2;
                MultiFrameValue[2] = 13;
            }
            else if ((MultiFrameValue[1] == 13) && (MultiFrameValue[2] == 13))
            {
                // Any other single style paired with Style13 is moved to slot 1, with 1 forced
                // into slot 0. For example, Style5 plus Style13 gives [5,13,13], which becomes
                // [1,5,13]. Slot 1 must copy slot 0 before slot 0 is overwritten.
                MultiFrameValue[1] = MultiFrameValue[0];
                MultiFrameValue[2] = 13;
                MultiFrameValue[0] = 1;
            }

            // The final triple drives the frame windows first. It is then mirrored into
            // UMFrameValue1 to 3 and written out through SaveUserVariablesToUserConfig.
            multiFrameWindows.SetControlFrameUI(MultiFrameValue);
            UserVariables.UMFrameValue1 = MultiFrameValue[0];
            UserVariables.UMFrameValue2 = MultiFrameValue[1];
            UserVariables.UMFrameValue3 = MultiFrameValue[2];
            userConfigClass.SaveUserVariablesToUserConfig();
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PIPPBPApply_Click(object sender, RoutedEventArgs e)
        {
            uint SetPIPPBPColorValue = 0;
            uint SetPIPPBPValue = 0;

            SetPIPPBPColorValue = (uint)((GVMode2 << 8) + 0);
            // GVMode2 goes into the high byte and GVMode1 into the low byte. For example,
            // GVMode2=3 and GVMode1=1 give 3*256+1 = 769 (0x0301). A low part above 255 would
            // carry into the high byte, so each part must fit in one byte.
            SetPIPPBPColorValue = (uint)((GVMode2 << 8) + GVMode1);

            SetPIPPBPValue = (uint)((PIPPBPSource2 << 8) + 0);
            // This uses the same layout for the sources: PIPPBPSource2 goes in the high byte and
            // PIPPBPSource1 in the low byte. For example, 2 and 1 give 513.
            SetPIPPBPValue = (uint)((PIPPBPSource2 << 8) + PIPPBPSource1);

            Log.Debug("[DisplayWidgetCenter::PIPPBPApply_Click] Select PIPPBPMode: " + PIPPBPMode.ToString());
            Log.Debug("[DisplayWidgetCenter::PIPPBPApply_Click] GVMode1: " + GVMode1.ToString());
            Log.Debug("[DisplayWidgetCenter::PIPPBPApply_Click] GVMode2: " + GVMode2.ToString());
            Log.Debug("[DisplayWidgetCenter::PIPPBPApply_Click] PIPPBPSource1: " + PIPPBPSource1.ToString());
            Log.Debug("[DisplayWidgetCenter::PIPPBPApply_Click] PIPPBPSource2: " + PIPPBPSource2.ToString());
            Log.Debug("[DisplayWidgetCenter::PIPPBPApply_Click] SetPIPPBPValue: " + SetPIPPBPValue.ToString());

            // Modes 5, 6 and 7 set DisplayVariables.IsSetPBP directly.
            if ((PIPPBPMode == 5) || (PIPPBPMode == 6) || (PIPPBPMode == 7))
            {
                DisplayVariables.IsSetPBP = true;
                Log.Debug("[DisplayWidgetCenter::PIPPBPApply_Click] Set to PBP ReMount Mode 1");
            }
            else
            {
                // IsSetPBP is also set when the previous apply used mode 5, 6 or 7, so leaving one
                // of those modes is flagged too. Only a change between two other modes clears it.
                // For example, previous 6 and now 2 gives true, while previous 2 and now 3 gives
                // false.
                if (((Pre_PIPPBPMode == 5) || (Pre_PIPPBPMode == 6) || (Pre_PIPPBPMode == 7)) &&
                        ((PIPPBPMode != 5) || (PIPPBPMode != 6) || (PIPPBPMode != 7)))
                {
                    DisplayVariables.IsSetPBP = true;
                    Log.Debug("[DisplayWidgetCenter::PIPPBPApply_Click] Set to PBP ReMount Mode 2");
                }
                else
                {
                    DisplayVariables.IsSetPBP = false;
                }
            }
            // Pre_PIPPBPMode is updated only after the test above, because that test must see the
            // mode from the previous apply.
            Pre_PIPPBPMode = PIPPBPMode;

            // All seven style boxes unchecked means only mode 0 is written, and the packed source
            // and color values are not sent.
            if ((PIPPBPStyle1.IsChecked == false) && (PIPPBPStyle2.IsChecked == false) && (PIPPBPStyle3.IsChecked == false) &&
                (PIPPBPStyle4.IsChecked == false) && (PIPPBPStyle5.IsChecked == false) && (PIPPBPStyle6.IsChecked == false) &&
                (PIPPBPStyle7.IsChecked == false))
            {
                vcpAPI.SetPIPPBPMode(hMonitor, (uint)0);
            }
            else
            {
                // The writes go source, then color settings, then mode, with 500 ms and 1000 ms
                // pauses between them. Thread.Sleep runs on the thread handling the click, so the
                // page does not respond for about 1.5 s.
                vcpAPI.SetPIPPBPSource(hMonitor, (uint)SetPIPPBPValue);
                Thread.Sleep(500);
                vcpAPI.SetPIPPBPColorSetting(hMonitor, (uint)SetPIPPBPColorValue);
                Thread.Sleep(1000);
                vcpAPI.SetPIPPBPMode(hMonitor, PIPPBPMode);
            }

            // The count event is sent on both branches.
            SendAllPIPPBPEvent();
        }

        /// <summary>
        /// 
        /// </summary>
        private void SendAllPIPPBPEvent()
        {
            // The event label is the current PIPPBPMode, even when the handler wrote mode 0
            // because no style box was checked.
            appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "MultiScreen-PIP/PBP", PIPPBPMode.ToString(), "", 1);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void KVMApply_Click(object sender, RoutedEventArgs e)
        {
            // All four flags are cleared first, so each apply reflects exactly the current
            // checkboxes. A box whose IsChecked is null leaves its flag false.
            UserVariables.UCtrlFlag = false;
            UserVariables.UAltFlag = false;
            UserVariables.UShiftFlag = false;
            UserVariables.ULeftFlag = false;

            if (CtrlCB.IsChecked == true)
            {
                UserVariables.UCtrlFlag = true;
            }

            if (AltCB.IsChecked == true)
            {
                UserVariables.UAltFlag = true;
            }

            if (ShiftCB.IsChecked == true)
            {
                UserVariables.UShiftFlag = true;
            }

            if (LeftCB.IsChecked == true)
            {
                UserVariables.ULeftFlag = true;
            }

            // The flags are saved before the hook is reconfigured.
            userConfigClass.SaveUserVariablesToUserConfig();

            appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "MultiScreen-KVM", "", "", 1);

            // SetKVMKeyGroup reads the checkboxes directly, not the flags just stored.
            SetKVMKeyGroup();
        }

        /// <summary>
        /// 
        /// </summary>
        private void SetKVMKeyGroup()
        {
            // CodeGroup starts at 0, so if any IsChecked is null and no branch matches, the hook
            // ends up stopped while the label keeps its previous text.
            keyBoardHook.CodeGroup = 0;

            // The numbering covers all 16 true/false combinations. Single keys are 1 to 4 (Ctrl,
            // Alt, Shift, Left), pairs are 5 to 10, triples are 11 to 14, all four are 15 and none
            // is 0. For example, Ctrl plus Shift gives 6 and Alt plus Shift plus Left gives 14.
            if ((CtrlCB.IsChecked == true) && (AltCB.IsChecked == false) && (ShiftCB.IsChecked == false) && (LeftCB.IsChecked == false))
            {
                keyBoardHook.CodeGroup = 1;
                Log.Debug("[DisplayWidgetCenter::SetKVMKeyGroup] Ctrl !  keyBoardHook.CodeGroup: " + keyBoardHook.CodeGroup.ToString());
                SwitchHotkeyLabel.Content = "Switch Hotkey：Ctrl ";
            }
            else if ((CtrlCB.IsChecked == false) && (AltCB.IsChecked == true) && (ShiftCB.IsChecked == false) && (LeftCB.IsChecked == false))
            {
                keyBoardHook.CodeGroup = 2;
                Log.Debug("[DisplayWidgetCenter::SetKVMKeyGroup] Alt !  keyBoardHook.CodeGroup: " + keyBoardHook.CodeGroup.ToString());
                SwitchHotkeyLabel.Content = "Switch Hotkey：Alt ";
            }
            else if ((CtrlCB.IsChecked == false) && (AltCB.IsChecked == false) && (ShiftCB.IsChecked == true) && (LeftCB.IsChecked == false))
            {
                keyBoardHook.CodeGroup = 3;
                Log.Debug("[DisplayWidgetCenter::SetKVMKeyGroup] Shift !  keyBoardHook.CodeGroup: " + keyBoardHook.CodeGroup.ToString());
                SwitchHotkeyLabel.Content = "Switch Hotkey：Shift ";
            }
            else if ((CtrlCB.IsChecked == false) && (AltCB.IsChecked == false) && (ShiftCB.IsChecked == false) && (LeftCB.IsChecked == true))
            {
                keyBoardHook.CodeGroup = 4;
                Log.Debug("[DisplayWidgetCenter::SetKVMKeyGroup] Left !  keyBoardHook.CodeGroup: " + keyBoardHook.CodeGroup.ToString());
                SwitchHotkeyLabel.Content = "Switch Hotkey：Left ";
            }
            else if ((CtrlCB.IsChecked == true) && (AltCB.IsChecked == true) && (ShiftCB.IsChecked == false) && (LeftCB.IsChecked == false))
            {
                keyBoardHook.CodeGroup = 5;
                Log.Debug("[DisplayWidgetCenter::SetKVMKeyGroup] Ctrl + Alt !  keyBoardHook.CodeGroup: " + keyBoardHook.CodeGroup.ToString());
                SwitchHotkeyLabel.Content = "Switch Hotkey：Ctrl + Alt ";
            }
            else if ((CtrlCB.IsChecked == true) && (AltCB.IsChecked == false) && (ShiftCB.IsChecked == true) && (LeftCB.IsChecked == false))
            {
                keyBoardHook.CodeGroup = 6;
                Log.Debug("[DisplayWidgetCenter::SetKVMKeyGroup] Ctrl + Shift !  keyBoardHook.CodeGroup: " + keyBoardHook.CodeGroup.ToString());
                SwitchHotkeyLabel.Content = "Switch Hotkey：Ctrl + Shift ";
            }
            else if ((CtrlCB.IsChecked == true) && (AltCB.IsChecked == false) && (ShiftCB.IsChecked == false) && (LeftCB.IsChecked == true))
            {
                keyBoardHook.CodeGroup = 7;
                Log.Debug("[DisplayWidgetCenter::SetKVMKeyGroup] Ctrl + Left !  keyBoardHook.CodeGroup: " + keyBoardHook.CodeGroup.ToString());
                SwitchHotkeyLabel.Content = "Switch Hotkey：Ctrl + Left ";
            }
            else if ((CtrlCB.IsChecked == false) && (AltCB.IsChecked == true) && (ShiftCB.IsChecked == true) && (LeftCB.IsChecked == false))
            {
                keyBoardHook.CodeGroup = 8;
                Log.Debug("[DisplayWidgetCenter::SetKVMKeyGroup] Alt + Shift !  keyBoardHook.CodeGroup: " + keyBoardHook.CodeGroup.ToString());
                SwitchHotkeyLabel.Content = "Switch Hotkey：Alt + Shift ";
            }
            else if ((CtrlCB.IsChecked == false) && (AltCB.IsChecked == true) && (ShiftCB.IsChecked == false) && (LeftCB.IsChecked == true))
            {
                keyBoardHook.CodeGroup = 9;
                Log.Debug("[DisplayWidgetCenter::SetKVMKeyGroup] Alt + Left !  keyBoardHook.CodeGroup: " + keyBoardHook.CodeGroup.ToString());
                SwitchHotkeyLabel.Content = "Switch Hotkey：Alt + Left ";
            }
            else if ((CtrlCB.IsChecked == false) && (AltCB.IsChecked == false) && (ShiftCB.IsChecked == true) && (LeftCB.IsChecked == true))
            {
                keyBoardHook.CodeGroup = 10;
                Log.Debug("[DisplayWidgetCenter::SetKVMKeyGroup] Shift + Left !  keyBoardHook.CodeGroup: " + keyBoardHook.CodeGroup.ToString());
                SwitchHotkeyLabel.Content = "Switch Hotkey：Shift + Left ";
            }
            else if ((CtrlCB.IsChecked == true) && (AltCB.IsChecked == true) && (ShiftCB.IsChecked == true) && (LeftCB.IsChecked == false))
            {
                keyBoardHook.CodeGroup = 11;
                Log.Debug("[DisplayWidgetCenter::SetKVMKeyGroup] Ctrl + Alt + Shift !  keyBoardHook.CodeGroup: " + keyBoardHook.CodeGroup.ToString());
                SwitchHotkeyLabel.Content = "Switch Hotkey：Ctrl + Alt + Shift ";
            }
            else if ((CtrlCB.IsChecked == true) && (AltCB.IsChecked == true) && (ShiftCB.IsChecked == false) && (LeftCB.IsChecked == true))
            {
                keyBoardHook.CodeGroup = 12;
                Log.Debug("[DisplayWidgetCenter::SetKVMKeyGroup] Ctrl + Alt + Left !  keyBoardHook.CodeGroup: " + keyBoardHook.CodeGroup.ToString());
                SwitchHotkeyLabel.Content = "Switch Hotkey：Ctrl + Alt + Left ";
            }
            else if ((CtrlCB.IsChecked == true) && (AltCB.IsChecked == false) && (ShiftCB.IsChecked == true) && (LeftCB.IsChecked == true))
            {
                keyBoardHook.CodeGroup = 13;
                Log.Debug("[DisplayWidgetCenter::SetKVMKeyGroup] Ctrl + Shift + Left !  keyBoardHook.CodeGroup: " + keyBoardHook.CodeGroup.ToString());
                SwitchHotkeyLabel.Content = "Switch Hotkey：Ctrl + Shift + Left ";
            }
            else if ((CtrlCB.IsChecked == false) && (AltCB.IsChecked == true) && (ShiftCB.IsChecked == true) && (LeftCB.IsChecked == true))
            {
                keyBoardHook.CodeGroup = 14;
                Log.Debug("[DisplayWidgetCenter::SetKVMKeyGroup] Alt + Shift + Left !  keyBoardHook.CodeGroup: " + keyBoardHook.CodeGroup.ToString());
                SwitchHotkeyLabel.Content = "Switch Hotkey：Alt + Shift + Left ";
            }
            else if ((CtrlCB.IsChecked == true) && (AltCB.IsChecked == true) && (ShiftCB.IsChecked == true) && (LeftCB.IsChecked == true))
            {
                keyBoardHook.CodeGroup = 15;
                Log.Debug("[DisplayWidgetCenter::SetKVMKeyGroup] Ctrl + Alt + Shift + Left !  keyBoardHook.CodeGroup: " + keyBoardHook.CodeGroup.ToString());
                SwitchHotkeyLabel.Content = "Switch Hotkey：Ctrl + Alt + Shift + Left";
            }
            else if ((CtrlCB.IsChecked == false) && (AltCB.IsChecked == false) && (ShiftCB.IsChecked == false) && (LeftCB.IsChecked == false))
            {
                // With no box checked, CodeGroup stays 0 and the label shows no key, which leads
                // CheckCodeGroupStatus to stop the hook.
                keyBoardHook.CodeGroup = 0;
                Log.Debug("[DisplayWidgetCenter::SetKVMKeyGroup] KVM OFF !  keyBoardHook.CodeGroup: " + keyBoardHook.CodeGroup.ToString());
                SwitchHotkeyLabel.Content = "Switch Hotkey: ";
            }

            // Starting or stopping the hook must follow the CodeGroup assignment, since
            // CheckCodeGroupStatus decides from it.
            CheckCodeGroupStatus();
        }

        /// <summary>
        /// 
        /// </summary>
        private void CheckCodeGroupStatus()
        {
            // Stop is called only while the hook runs and Start only while it is stopped, so
            // repeated applies with the same kind of group never start or stop it twice.
            if (keyBoardHook.CodeGroup == 0)
            {
                if (keyBoardHook.IsKVMHookStart == true)
                {
                    keyBoardHook.Stop();
                }
            }
            else
            {
                if (keyBoardHook.IsKVMHookStart == false)
                {
                    keyBoardHook.Start();
                }
            }
        }

        /// <summary>
        /// 更新 MultiFrameCheckUI
        /// </summary>
        /// <param name="checkBox"></param>
        /// <param name="imageSource"></param>
        private void UpdateMultiFrameCheckUI(CheckBox checkBox, System.Windows.Media.ImageSource imageSource)
        {
            // selectCount counts the multi-frame boxes currently checked. A fourth check is undone
            // right away, and the count is not raised.
            if (selectCount >= 3)
            {
                // isOverCount stays true while the box is unchecked. In WPF, setting IsChecked to
                // false raises Unchecked at once, and UpdateMultiFrameUnCheckUI skips its
                // decrement while the flag is set, so the count stays at 3.
                isOverCount = true;
                checkBox.IsChecked = false;
                isOverCount = false;
                return;
            }
            isOverCount = false;
            // The count is raised only for an accepted check, which keeps it matched to the
            // decrement in UpdateMultiFrameUnCheckUI.
            selectCount++;

            // 运行时使用资源字典中 PK 的配色
            if (DeviceStatus.DeviceTheme == 0)
            {
                // The view-model image is swapped only when DeviceTheme is 0. For other themes the
                // count still changes but the image does not.
                UpdateImageSourceUI(checkBox, imageSource);
            }
        }

        /// <summary>
        /// 更新 MultiFrameUnCheckUI
        /// </summary>
        /// <param name="checkBox"></param>
        /// <param name="imageSource"></param>
        private void UpdateMultiFrameUnCheckUI(CheckBox checkBox, System.Windows.Media.ImageSource imageSource)
        {
            // This skips the uncheck caused by reverting a fourth selection in
            // UpdateMultiFrameCheckUI, which never counted that box.
            if (!isOverCount)
            {
                // This guard keeps selectCount from dropping below zero on an uncheck that was
                // never counted.
                if (selectCount >= 1)
                {
                    selectCount--;

                    // 运行时使用资源字典中 PK 的配色
                    if (DeviceStatus.DeviceTheme == 0)
                    {
                        UpdateImageSourceUI(checkBox, imageSource);
                    }
                }
            }
        }

        /// <summary>
        /// 更新 ImageSource 数据绑定
        /// </summary>
        /// <param name="checkBox"></param>
        /// <param name="imageSource"></param>
        private void UpdateImageSourceUI(CheckBox checkBox, System.Windows.Media.ImageSource imageSource)
        {
            // The box name picks which of the 13 ImageSource properties to set, and names not
            // listed are ignored. DataContext must be a MainViewModel, or the cast throws
            // InvalidCastException.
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
        #endregion

        #region Main View - Function Life Cycle
        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SubMultiFrame_Checked(object sender, RoutedEventArgs e)
        {
            // 类型强制转换
            if (sender is CheckBox checkBox)
            {
                // Each style has its own selected-state image. The file numbers do not follow the
                // style numbers (Style5 uses file 11 and Style13 uses file 10), so this mapping
                // must be edited case by case. Senders that are not CheckBoxes, and unknown names,
                // do nothing.
                switch (checkBox.Name)
                {
                    case "MultiFrameStyle1":
                        // A new BitmapImage is built on every check and handed to
                        // UpdateMultiFrameCheckUI. It is discarded when the check is over the
                        // limit or the theme is not 0.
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
                    default:
                        break;
                }
            }
        }
        #endregion
    }
}
