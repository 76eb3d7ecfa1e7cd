/*
 * Backs part of the MultiScreen page, covering three groups of controls. Four modifier checkboxes
 * are folded into one key-group code on keyBoardHook, and that code then sets the hotkey label and
 * whether the hook runs. Multi-frame style checkboxes are counted against a fixed maximum and swap
 * their icons through the MainViewModel. PIP/PBP style checkboxes behave as one exclusive choice
 * that reveals a single config button. SetKVMKeyGroup always ends by calling CheckCodeGroupStatus,
 * so the hook state follows the code group just written, and the multi-frame check and uncheck
 * handlers share selectCount and isOverCount, whose order of updates keeps the count right when a
 * selection over the limit is rejected.
 */
namespace DisplayWidgetCenter
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// MultiScreen.xaml 的交互逻辑
    /// </summary>
    public partial class MultiScreen : BasePage
    {
        #region KVM

        /// <summary>
        /// set KVM Key Group
        /// </summary>
        private void SetKVMKeyGroup()
        {
            // Resets to the default group first so that any state the chain below does not match,
            // such as a checkbox whose IsChecked is null, ends with the default group rather than
            // a value left from an earlier call; the label is not changed in that case.
            this.keyBoardHook.CodeGroup = (uint)KVMKeyGroup.KEYBOARD_KEY_GROUP_DEF;
            // Each branch tests all four boxes for an exact true or false, so the sixteen branches
            // cover every on/off combination once: four single keys, six pairs, four triples, all
            // four, and none. Each branch writes the matching KVMKeyGroup value, logs it and sets
            // the label text.
            if (this.CtrlCB.IsChecked == true
                && this.AltCB.IsChecked == false
                && this.ShiftCB.IsChecked == false
                && this.LeftCB.IsChecked == false)
            {
                // Only Ctrl is checked; the order of the branches does not matter because every
                // branch requires an exact pattern on all four boxes, so no two can match at once.
                this.keyBoardHook.CodeGroup = (uint)KVMKeyGroup.KEYBOARD_KEY_GROUP_Ctrl;
                Serilog.Log.Debug("[DisplayWidgetCenter::SetKVMKeyGroup] Ctrl !  keyBoardHook.CodeGroup: " + this.keyBoardHook.CodeGroup.ToString());
                this.SwitchHotkeyLabel.Content = "Switch Hotkey：Ctrl ";
            }
            else if (this.CtrlCB.IsChecked == false
                && this.AltCB.IsChecked == true
                && this.ShiftCB.IsChecked == false
                && this.LeftCB.IsChecked == false)
            {
                this.keyBoardHook.CodeGroup = (uint)KVMKeyGroup.KEYBOARD_KEY_GROUP_Alt;
                Serilog.Log.Debug("[DisplayWidgetCenter::SetKVMKeyGroup] Alt !  keyBoardHook.CodeGroup: " + this.keyBoardHook.CodeGroup.ToString());
                this.SwitchHotkeyLabel.Content = "Switch Hotkey：Alt ";
            }
            else if (this.CtrlCB.IsChecked == false
                && this.AltCB.IsChecked == false
                && this.ShiftCB.IsChecked == true
                && this.LeftCB.IsChecked == false)
            {
                this.keyBoardHook.CodeGroup = (uint)KVMKeyGroup.KEYBOARD_KEY_GROUP_Shift;
                Serilog.Log.Debug("[DisplayWidgetCenter::SetKVMKeyGroup] Shift !  keyBoardHook.CodeGroup: " + this.keyBoardHook.CodeGroup.ToString());
                this.SwitchHotkeyLabel.Content = "Switch Hotkey：Shift ";
            }
            else if (this.CtrlCB.IsChecked == false
                && this.AltCB.IsChecked == false
                && this.ShiftCB.IsChecked == false
                && this.LeftCB.IsChecked == true)
            {
                this.keyBoardHook.CodeGroup = (uint)KVMKeyGroup.KEYBOARD_KEY_GROUP_Left;
                Serilog.Log.Debug("[DisplayWidgetCenter::SetKVMKeyGroup] Left !  keyBoardHook.CodeGroup: " + this.keyBoardHook.CodeGroup.ToString());
                this.SwitchHotkeyLabel.Content = "Switch Hotkey：Left ";
            }
            else if (this.CtrlCB.IsChecked == true
                && this.AltCB.IsChecked == true
                && this.ShiftCB.IsChecked == false
                && this.LeftCB.IsChecked == false)
            {
                // First of the two-key branches; each label joins the key names with " + " in the
                // fixed order Ctrl, Alt, Shift, Left, and every later branch follows that order.
                this.keyBoardHook.CodeGroup = (uint)KVMKeyGroup.KEYBOARD_KEY_GROUP_Ctrl_Alt;
                Serilog.Log.Debug("[DisplayWidgetCenter::SetKVMKeyGroup] Ctrl + Alt !  keyBoardHook.CodeGroup: " + this.keyBoardHook.CodeGroup.ToString());
                this.SwitchHotkeyLabel.Content = "Switch Hotkey：Ctrl + Alt ";
            }
            else if (this.CtrlCB.IsChecked == true
                && this.AltCB.IsChecked == false
                && this.ShiftCB.IsChecked == true
                && this.LeftCB.IsChecked == false)
            {
                this.keyBoardHook.CodeGroup = (uint)KVMKeyGroup.KEYBOARD_KEY_GROUP_Ctrl_Shift;
                Serilog.Log.Debug("[DisplayWidgetCenter::SetKVMKeyGroup] Ctrl + Shift !  keyBoardHook.CodeGroup: " + this.keyBoardHook.CodeGroup.ToString());
                this.SwitchHotkeyLabel.Content = "Switch Hotkey：Ctrl + Shift ";
            }
            else if (this.CtrlCB.IsChecked == true
                && this.AltCB.IsChecked == false
                && this.ShiftCB.IsChecked == false
                && this.LeftCB.IsChecked == true)
            {
                this.keyBoardHook.CodeGroup = (uint)KVMKeyGroup.KEYBOARD_KEY_GROUP_Ctrl_Left;
                Serilog.Log.Debug("[DisplayWidgetCenter::SetKVMKeyGroup] Ctrl + Left !  keyBoardHook.CodeGroup: " + this.keyBoardHook.CodeGroup.ToString());
                this.SwitchHotkeyLabel.Content = "Switch Hotkey：Ctrl + Left ";
            }
            else if (this.CtrlCB.IsChecked == false
                && this.AltCB.IsChecked == true
                && this.ShiftCB.IsChecked == true
                && this.LeftCB.IsChecked == false)
            {
                this.keyBoardHook.CodeGroup = (uint)KVMKeyGroup.KEYBOARD_KEY_GROUP_Alt_Shift;
                Serilog.Log.Debug("[DisplayWidgetCenter::SetKVMKeyGroup] Alt + Shift !  keyBoardHook.CodeGroup: " + this.keyBoardHook.CodeGroup.ToString());
                this.SwitchHotkeyLabel.Content = "Switch Hotkey：Alt + Shift ";
            }
            else if (this.CtrlCB.IsChecked == false
                && this.AltCB.IsChecked == true
                && this.ShiftCB.IsChecked == false
                && this.LeftCB.IsChecked == true)
            {
                this.keyBoardHook.CodeGroup = (uint)KVMKeyGroup.KEYBOARD_KEY_GROUP_Alt_Left;
                Serilog.Log.Debug("[DisplayWidgetCenter::SetKVMKeyGroup] Alt + Left !  keyBoardHook.CodeGroup: " + this.keyBoardHook.CodeGroup.ToString());
                this.SwitchHotkeyLabel.Content = "Switch Hotkey：Alt + Left ";
            }
            else if (this.CtrlCB.IsChecked == false
                && this.AltCB.IsChecked == false
                && this.ShiftCB.IsChecked == true
                && this.LeftCB.IsChecked == true)
            {
                this.keyBoardHook.CodeGroup = (uint)KVMKeyGroup.KEYBOARD_KEY_GROUP_Shift_Left;
                Serilog.Log.Debug("[DisplayWidgetCenter::SetKVMKeyGroup] Shift + Left !  keyBoardHook.CodeGroup: " + this.keyBoardHook.CodeGroup.ToString());
                this.SwitchHotkeyLabel.Content = "Switch Hotkey：Shift + Left ";
            }
            else if (this.CtrlCB.IsChecked == true
                && this.AltCB.IsChecked == true
                && this.ShiftCB.IsChecked == true
                && this.LeftCB.IsChecked == false)
            {
                // First of the four three-key branches, each leaving out exactly one of the four
                // keys.
                this.keyBoardHook.CodeGroup = (uint)KVMKeyGroup.KEYBOARD_KEY_GROUP_Ctrl_Alt_Shift;
                Serilog.Log.Debug("[DisplayWidgetCenter::SetKVMKeyGroup] Ctrl + Alt + Shift !  keyBoardHook.CodeGroup: " + this.keyBoardHook.CodeGroup.ToString());
                this.SwitchHotkeyLabel.Content = "Switch Hotkey：Ctrl + Alt + Shift ";
            }
            else if (this.CtrlCB.IsChecked == true
                && this.AltCB.IsChecked == true
                && this.ShiftCB.IsChecked == false
                && this.LeftCB.IsChecked == true)
            {
                this.keyBoardHook.CodeGroup = (uint)KVMKeyGroup.KEYBOARD_KEY_GROUP_Ctrl_Alt_Left;
                Serilog.Log.Debug("[DisplayWidgetCenter::SetKVMKeyGroup] Ctrl + Alt + Left !  keyBoardHook.CodeGroup: " + this.keyBoardHook.CodeGroup.ToString());
                this.SwitchHotkeyLabel.Content = "Switch Hotkey：Ctrl + Alt + Left ";
            }
            else if (this.CtrlCB.IsChecked == true
                && this.AltCB.IsChecked == false
                && this.ShiftCB.IsChecked == true
                && this.LeftCB.IsChecked == true)
            {
                this.keyBoardHook.CodeGroup = (uint)KVMKeyGroup.KEYBOARD_KEY_GROUP_Ctrl_Shift_Left;
                Serilog.Log.Debug("[DisplayWidgetCenter::SetKVMKeyGroup] Ctrl + Shift + Left !  keyBoardHook.CodeGroup: " + this.keyBoardHook.CodeGroup.ToString());
                this.SwitchHotkeyLabel.Content = "Switch Hotkey：Ctrl + Shift + Left ";
            }
            else if (this.CtrlCB.IsChecked == false
                && this.AltCB.IsChecked == true
                && this.ShiftCB.IsChecked == true
                && this.LeftCB.IsChecked == true)
            {
                this.keyBoardHook.CodeGroup = (uint)KVMKeyGroup.KEYBOARD_KEY_GROUP_Alt_Shift_Left;
                Serilog.Log.Debug("[DisplayWidgetCenter::SetKVMKeyGroup] Alt + Shift + Left !  keyBoardHook.CodeGroup: " + this.keyBoardHook.CodeGroup.ToString());
                this.SwitchHotkeyLabel.Content = "Switch Hotkey：Alt + Shift + Left ";
            }
            else if (this.CtrlCB.IsChecked == true
                && this.AltCB.IsChecked == true
                && this.ShiftCB.IsChecked == true
                && this.LeftCB.IsChecked == true)
            {
                // All four boxes checked selects the widest group; its label differs from the
                // others only in having no trailing space.
                this.keyBoardHook.CodeGroup = (uint)KVMKeyGroup.KEYBOARD_KEY_GROUP_Ctrl_Alt_Shift_Left;
                Serilog.Log.Debug("[DisplayWidgetCenter::SetKVMKeyGroup] Ctrl + Alt + Shift + Left !  keyBoardHook.CodeGroup: " + this.keyBoardHook.CodeGroup.ToString());
                this.SwitchHotkeyLabel.Content = "Switch Hotkey：Ctrl + Alt + Shift + Left";
            }
            else if (this.CtrlCB.IsChecked == false
                && this.AltCB.IsChecked == false
                && this.ShiftCB.IsChecked == false
                && this.LeftCB.IsChecked == false)
            {
                // No box checked maps to the default group, which CheckCodeGroupStatus treats as
                // off and uses to stop the hook.
                this.keyBoardHook.CodeGroup = (uint)KVMKeyGroup.KEYBOARD_KEY_GROUP_DEF;
                Serilog.Log.Debug("[DisplayWidgetCenter::SetKVMKeyGroup] KVM OFF !  keyBoardHook.CodeGroup: " + this.keyBoardHook.CodeGroup.ToString());
                this.SwitchHotkeyLabel.Content = "Switch Hotkey: ";
            }

            // Must run after CodeGroup is final, since it decides between start and stop from that
            // value alone.
            CheckCodeGroupStatus();
        }

        /// <summary>
        /// Check KVM KeyBoardHook Status
        /// </summary>
        private void CheckCodeGroupStatus()
        {
            // The default group means no switch hotkey, so the hook is stopped instead of started;
            // the IsKVMHookStart test keeps Stop from being called on a hook that is not running,
            // and repeated calls with unchanged settings do nothing.
            if (this.keyBoardHook.CodeGroup == (uint)KVMKeyGroup.KEYBOARD_KEY_GROUP_DEF)
            {
                if (this.keyBoardHook.IsKVMHookStart)
                {
                    this.keyBoardHook.Stop();
                }
                return;
            }

            // Any other group needs the hook running; Start is called only when it is not already
            // started, so moving from one non-default group to another just replaces CodeGroup on
            // a hook that keeps running.
            if (!this.keyBoardHook.IsKVMHookStart)
            {
                this.keyBoardHook.Start();
            }
        }

        #endregion KVM

        /// <summary>
        /// MultiFrame CheckStateUI
        /// </summary>
        /// <param name="checkBox"></param>
        /// <param name="imageSource"></param>
        private void UpdateMultiFrameCheckUI(CheckBox checkBox, ImageSource imageSource)
        {
            // Caps how many multi-frame styles can be selected at once. Example: with the maximum
            // at N and N boxes already counted, checking another sees selectCount equal to N, and
            // the new check is undone without changing the count.
            if (selectCount >= (uint)EMultiFrameProperty.E_MF_BUTTON_MAX_COUNT)
            {
                // Set before unchecking because changing IsChecked raises the box's Unchecked
                // event during the assignment; with SubMultiFrame_Unchecked handling it,
                // UpdateMultiFrameUnCheckUI sees the flag and skips its decrement, since this box
                // was never counted.
                isOverCount = true;
                checkBox.IsChecked = false;
                // Cleared right after so that later genuine unchecks decrement again; the rejected
                // box keeps whatever icon it had, since neither the image update below nor the one
                // in the uncheck path runs for it.
                isOverCount = false;
                return;
            }
            // Leaves the flag clear on the accepted path so the uncheck path will count this box
            // down later.
            isOverCount = false;
            // Counted before the theme test, so the count tracks selections under every theme even
            // when no icon is swapped.
            selectCount++;

            // Icons are swapped only when the device theme equals this particular ThemeStyle
            // value; under any other theme the check is counted but the view-model images are left
            // alone.
            if ((int)ThemeStyle.ROG == (int)DeviceStatus.DeviceTheme)//BRIVERIA Style
            {
                // Reached only for an accepted selection, so a box shows its selected icon only
                // while it is counted.
                UpdateImageSourceUI(checkBox, imageSource);
            }
        }

        /// <summary>
        /// MultiFrame UnCheckStateUI
        /// </summary>
        /// <param name="checkBox"></param>
        /// <param name="imageSource"></param>
        private void UpdateMultiFrameUnCheckUI(CheckBox checkBox, ImageSource imageSource)
        {
            // Decrements only for boxes that were counted: a rejected check has isOverCount set
            // while its own uncheck runs, and the test against 1 keeps the count from going below
            // zero if an uncheck arrives without a counted check before it.
            if (isOverCount == false && selectCount >= 1)
            {
                selectCount--;
                // Same theme gate as the check path; under other themes only the count changes.
                if ((int)ThemeStyle.ROG == (int)DeviceStatus.DeviceTheme)//BRIVERIA Style
                {
                    UpdateImageSourceUI(checkBox, imageSource);
                }                
            }
        }

        /// <summary>
        /// UpdateImageSourceUI to ProductName
        /// </summary>
        /// <param name="checkBox"></param>
        /// <param name="imageSource"></param>
        private void UpdateImageSourceUI(CheckBox checkBox, ImageSource imageSource)
        {
            // Routes by control name to the view-model property with the same index, so each
            // MultiFrameStyleN box drives ImageSourceN; a name not in the list is ignored. Each
            // case needs DataContext to be a MainViewModel, otherwise the as-cast yields null and
            // the assignment throws a NullReferenceException.
            switch (checkBox.Name)
            {
                case "MultiFrameStyle1":
                    (this.DataContext as MainViewModel).ImageSource1 = imageSource;
                    break;
                case "MultiFrameStyle2":
                    (this.DataContext as MainViewModel).ImageSource2 = imageSource;
                    break;
                case "MultiFrameStyle3":
                    (this.DataContext as MainViewModel).ImageSource3 = imageSource;
                    break;
                case "MultiFrameStyle4":
                    (this.DataContext as MainViewModel).ImageSource4 = imageSource;
                    break;
                case "MultiFrameStyle5":
                    (this.DataContext as MainViewModel).ImageSource5 = imageSource;
                    break;
                case "MultiFrameStyle6":
                    (this.DataContext as MainViewModel).ImageSource6 = imageSource;
                    break;
                case "MultiFrameStyle7":
                    (this.DataContext as MainViewModel).ImageSource7 = imageSource;
                    break;
                case "MultiFrameStyle8":
                    (this.DataContext as MainViewModel).ImageSource8 = imageSource;
                    break;
                case "MultiFrameStyle9":
                    (this.DataContext as MainViewModel).ImageSource9 = imageSource;
                    break;
                case "MultiFrameStyle10":
                    (this.DataContext as MainViewModel).ImageSource10 = imageSource;
                    break;
                case "MultiFrameStyle11":
                    (this.DataContext as MainViewModel).ImageSource11 = imageSource;
                    break;
                case "MultiFrameStyle12":
                    (this.DataContext as MainViewModel).ImageSource12 = imageSource;
                    break;
                case "MultiFrameStyle13":
                    (this.DataContext as MainViewModel).ImageSource13 = imageSource;
                    break;
            }
        }

        #region MultiFrame

        /// <summary>
        /// Handles a multi-frame style box becoming checked: picks that style's selected-state
        /// icon, the _s file, and passes it with the box to UpdateMultiFrameCheckUI, which may
        /// still reject the selection. The icon number in the file name does not follow the box
        /// number, e.g. MultiFrameStyle5 uses icon 11 and MultiFrameStyle7 uses icon 05, so a new
        /// entry must be added to both handlers with the same pairing.
        /// </summary>
        private void SubMultiFrame_Checked(object sender, RoutedEventArgs e)
        {
            // A sender that is not a CheckBox, or a name not listed below, leaves the count and
            // the images unchanged.
            var obj = sender as CheckBox;
            if (obj != null)
            {
                BitmapImage imageSource;
                // The icon is created before the limit is checked, so a rejected selection still
                // builds a BitmapImage that is then dropped.
                switch (obj.Name)
                {
                    case "MultiFrameStyle1":
                        imageSource = new BitmapImage(new Uri(@"../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_01_s@3x.png", UriKind.RelativeOrAbsolute));
                        // Passes the named field rather than obj; both refer to the same control
                        // as long as the XAML name matches the case label.
                        UpdateMultiFrameCheckUI(MultiFrameStyle1, imageSource);
                        break;
                    case "MultiFrameStyle2":
                        imageSource = new BitmapImage(new Uri(@"../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_02_s@3x.png", UriKind.RelativeOrAbsolute));
                        UpdateMultiFrameCheckUI(MultiFrameStyle2, imageSource);
                        break;
                    case "MultiFrameStyle3":
                        imageSource = new BitmapImage(new Uri(@"../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_03_s@3x.png", UriKind.RelativeOrAbsolute));
                        UpdateMultiFrameCheckUI(MultiFrameStyle3, imageSource);
                        break;
                    case "MultiFrameStyle4":
                        imageSource = new BitmapImage(new Uri(@"../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_04_s@3x.png", UriKind.RelativeOrAbsolute));
                        UpdateMultiFrameCheckUI(MultiFrameStyle4, imageSource);
                        break;
                    case "MultiFrameStyle5":
                        imageSource = new BitmapImage(new Uri(@"../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_11_s@3x.png", UriKind.RelativeOrAbsolute));
                        UpdateMultiFrameCheckUI(MultiFrameStyle5, imageSource);
                        break;
                    case "MultiFrameStyle6":
                        imageSource = new BitmapImage(new Uri(@"../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_12_s@3x.png", UriKind.RelativeOrAbsolute));
                        UpdateMultiFrameCheckUI(MultiFrameStyle6, imageSource);
                        break;
                    case "MultiFrameStyle7":
                        imageSource = new BitmapImage(new Uri(@"../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_05_s@3x.png", UriKind.RelativeOrAbsolute));
                        UpdateMultiFrameCheckUI(MultiFrameStyle7, imageSource);
                        break;
                    case "MultiFrameStyle8":
                        imageSource = new BitmapImage(new Uri(@"../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_06_s@3x.png", UriKind.RelativeOrAbsolute));
                        UpdateMultiFrameCheckUI(MultiFrameStyle8, imageSource);
                        break;
                    case "MultiFrameStyle9":
                        imageSource = new BitmapImage(new Uri(@"../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_08_s@3x.png", UriKind.RelativeOrAbsolute));
                        UpdateMultiFrameCheckUI(MultiFrameStyle9, imageSource);
                        break;
                    case "MultiFrameStyle10":
                        imageSource = new BitmapImage(new Uri(@"../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_07_s@3x.png", UriKind.RelativeOrAbsolute));
                        UpdateMultiFrameCheckUI(MultiFrameStyle10, imageSource);
                        break;
                    case "MultiFrameStyle11":
                        imageSource = new BitmapImage(new Uri(@"../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_09_s@3x.png", UriKind.RelativeOrAbsolute));
                        UpdateMultiFrameCheckUI(MultiFrameStyle11, imageSource);
                        break;
                    case "MultiFrameStyle12":
                        imageSource = new BitmapImage(new Uri(@"../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_13_s@3x.png", UriKind.RelativeOrAbsolute));
                        UpdateMultiFrameCheckUI(MultiFrameStyle12, imageSource);
                        break;
                    case "MultiFrameStyle13":
                        imageSource = new BitmapImage(new Uri(@"../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_10_s@3x.png", UriKind.RelativeOrAbsolute));
                        UpdateMultiFrameCheckUI(MultiFrameStyle13, imageSource);
                        break;
                }
            }
        }

        /// <summary>
        /// Mirror of SubMultiFrame_Checked using the normal-state icons, the _n files, with the
        /// same box-to-icon pairing, so a box shows the icon that matches its check state. It also
        /// runs when UpdateMultiFrameCheckUI undoes a rejected check, and isOverCount makes that
        /// call leave both the count and the icon alone.
        /// </summary>
        private void SubMultiFrame_Unchecked(object sender, RoutedEventArgs e)
        {
            var obj = sender as CheckBox;
            if (obj != null)
            {
                BitmapImage imageSource;
                switch (obj.Name)
                {
                    case "MultiFrameStyle1":
                        imageSource = new BitmapImage(new Uri(@"../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_01_n@3x.png", UriKind.RelativeOrAbsolute));
                        UpdateMultiFrameUnCheckUI(MultiFrameStyle1, imageSource);
                        break;
                    case "MultiFrameStyle2":
                        imageSource = new BitmapImage(new Uri(@"../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_02_n@3x.png", UriKind.RelativeOrAbsolute));
                        UpdateMultiFrameUnCheckUI(MultiFrameStyle2, imageSource);
                        break;
                    case "MultiFrameStyle3":
                        imageSource = new BitmapImage(new Uri(@"../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_03_n@3x.png", UriKind.RelativeOrAbsolute));
                        UpdateMultiFrameUnCheckUI(MultiFrameStyle3, imageSource);
                        break;
                    case "MultiFrameStyle4":
                        imageSource = new BitmapImage(new Uri(@"../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_04_n@3x.png", UriKind.RelativeOrAbsolute));
                        UpdateMultiFrameUnCheckUI(MultiFrameStyle4, imageSource);
                        break;
                    case "MultiFrameStyle5":
                        imageSource = new BitmapImage(new Uri(@"../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_11_n@3x.png", UriKind.RelativeOrAbsolute));
                        UpdateMultiFrameUnCheckUI(MultiFrameStyle5, imageSource);
                        break;
                    case "MultiFrameStyle6":
                        imageSource = new BitmapImage(new Uri(@"../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_12_n@3x.png", UriKind.RelativeOrAbsolute));
                        UpdateMultiFrameUnCheckUI(MultiFrameStyle6, imageSource);
                        break;
                    case "MultiFrameStyle7":
                        imageSource = new BitmapImage(new Uri(@"../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_05_n@3x.png", UriKind.RelativeOrAbsolute));
                        UpdateMultiFrameUnCheckUI(MultiFrameStyle7, imageSource);
                        break;
                    case "MultiFrameStyle8":
                        imageSource = new BitmapImage(new Uri(@"../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_06_n@3x.png", UriKind.RelativeOrAbsolute));
                        UpdateMultiFrameUnCheckUI(MultiFrameStyle8, imageSource);
                        break;
                    case "MultiFrameStyle9":
                        imageSource = new BitmapImage(new Uri(@"../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_08_n@3x.png", UriKind.RelativeOrAbsolute));
                        UpdateMultiFrameUnCheckUI(MultiFrameStyle9, imageSource);
                        break;
                    case "MultiFrameStyle10":
                        imageSource = new BitmapImage(new Uri(@"../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_07_n@3x.png", UriKind.RelativeOrAbsolute));
                        UpdateMultiFrameUnCheckUI(MultiFrameStyle10, imageSource);
                        break;
                    case "MultiFrameStyle11":
                        imageSource = new BitmapImage(new Uri(@"../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_09_n@3x.png", UriKind.RelativeOrAbsolute));
                        UpdateMultiFrameUnCheckUI(MultiFrameStyle11, imageSource);
                        break;
                    case "MultiFrameStyle12":
                        imageSource = new BitmapImage(new Uri(@"../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_13_n@3x.png", UriKind.RelativeOrAbsolute));
                        UpdateMultiFrameUnCheckUI(MultiFrameStyle12, imageSource);
                        break;
                    case "MultiFrameStyle13":
                        imageSource = new BitmapImage(new Uri(@"../UIContent/ROG/briveria_dwc_rog_mode_style_icon_multi_frame_10_n@3x.png", UriKind.RelativeOrAbsolute));
                        UpdateMultiFrameUnCheckUI(MultiFrameStyle13, imageSource);
                        break;
                }
            }
        }

        #endregion MultiFrame

        #region PIP/PBP

        /// <summary>
        /// Disable others PIPPBP Config Buttton.
        /// </summary>
        private void SetAllPIPPBPConfigBTNHide()
        {
            // Hidden rather than Collapsed keeps each button's layout space, so showing one of
            // them later does not shift the others.
            PIPPBPBTN1.Visibility = Visibility.Hidden;
            PIPPBPBTN2.Visibility = Visibility.Hidden;
            PIPPBPBTN3.Visibility = Visibility.Hidden;
            PIPPBPBTN4.Visibility = Visibility.Hidden;
            PIPPBPBTN5.Visibility = Visibility.Hidden;
            PIPPBPBTN6.Visibility = Visibility.Hidden;
            PIPPBPBTN7.Visibility = Visibility.Hidden;
            PIPPBPBTN8.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// UnCheck other PIPPBP Status.
        /// </summary>
        /// <param name="number"></param>
        private void UnCheckOtherPIPPBPStyle(uint number)
        {
            // Each style box is unchecked unless it belongs to the given mode, so exactly one
            // keeps its state when number is one of the eight modes, and all eight are cleared
            // when it is none of them. A box that was checked raises its Unchecked event here.
            if (number != (uint)EPIPPBP_Mode.E_PIPPBP_PIP)
                PIPPBPStyle1.IsChecked = false;

            if (number != (uint)EPIPPBP_Mode.E_PIPPBP_PIP_Tri)
                PIPPBPStyle2.IsChecked = false;

            if (number != (uint)EPIPPBP_Mode.E_PIPPBP_PBP)
                PIPPBPStyle3.IsChecked = false;

            if (number != (uint)EPIPPBP_Mode.E_PIPPBP_PBP_TRI)
                PIPPBPStyle4.IsChecked = false;

            if (number != (uint)EPIPPBP_Mode.E_PIPPBP_P_P)
                PIPPBPStyle5.IsChecked = false;

            if (number != (uint)EPIPPBP_Mode.E_PIPPBP_PP)
                PIPPBPStyle6.IsChecked = false;

            if (number != (uint)EPIPPBP_Mode.E_PIPPBP_BALL_2)
                PIPPBPStyle7.IsChecked = false;

            if (number != (uint)EPIPPBP_Mode.E_PIPPBP_BALL)
                PIPPBPStyle8.IsChecked = false;
        }

        /// <summary>
        /// Disable others PIPPBP.
        /// </summary>
        /// <param name="number"></param>
        private void DisableOtherPIPPBP(uint number)
        {
            // Hides all eight config buttons first so that only the one shown below stays visible;
            // if number matches no case, all of them stay hidden.
            SetAllPIPPBPConfigBTNHide();

            // Enforces a single checked style box before the matching config button is shown.
            UnCheckOtherPIPPBPStyle(number);

            // The mode-to-button pairing mirrors UnCheckOtherPIPPBPStyle: mode PIP goes with
            // PIPPBPStyle1 and PIPPBPBTN1, and so on up to mode BALL with style 8 and button 8.
            // Example: number equal to E_PIPPBP_PBP clears every style box except PIPPBPStyle3 and
            // leaves only PIPPBPBTN3 visible.
            switch (number)
            {
                case (uint)EPIPPBP_Mode.E_PIPPBP_PIP:
                    PIPPBPBTN1.Visibility = Visibility.Visible;
                    break;
                case (uint)EPIPPBP_Mode.E_PIPPBP_PIP_Tri:
                    PIPPBPBTN2.Visibility = Visibility.Visible;
                    break;
                case (uint)EPIPPBP_Mode.E_PIPPBP_PBP:
                    PIPPBPBTN3.Visibility = Visibility.Visible;
                    break;
                case (uint)EPIPPBP_Mode.E_PIPPBP_PBP_TRI:
                    PIPPBPBTN4.Visibility = Visibility.Visible;
                    break;
                case (uint)EPIPPBP_Mode.E_PIPPBP_P_P:
                    PIPPBPBTN5.Visibility = Visibility.Visible;
                    break;
                case (uint)EPIPPBP_Mode.E_PIPPBP_PP:
                    PIPPBPBTN6.Visibility = Visibility.Visible;
                    break;
                case (uint)EPIPPBP_Mode.E_PIPPBP_BALL_2:
                    PIPPBPBTN7.Visibility = Visibility.Visible;
                    break;
                case (uint)EPIPPBP_Mode.E_PIPPBP_BALL:
                    PIPPBPBTN8.Visibility = Visibility.Visible;
                    break;
            }
        }

        /// <summary>
        /// Handles a PIP/PBP style box becoming checked: records the chosen mode in PIPPBPMode and
        /// then brings the other boxes and the config buttons into line with it.
        /// </summary>
        private void SubPIPPBP_Checked(object sender, RoutedEventArgs e)
        {
            var obj = sender as CheckBox;
            if (obj != null)
            {
                // Sources 3 and 4 are reset to disabled on every mode change, before the new mode
                // is known, so they never carry over from the previous layout; nothing in this
                // handler sets them again.
                PIPPBPSource3 = (int)EPIPPBPSource.E_PIPPBP_Source_Disable;
                PIPPBPSource4 = (int)EPIPPBPSource.E_PIPPBP_Source_Disable;

                // Box names map to modes in the same order DisableOtherPIPPBP uses. An unlisted
                // name leaves PIPPBPMode at its previous value, which is then applied again below.
                switch (obj.Name)
                {
                    case "PIPPBPStyle1":
                        PIPPBPMode = (uint)EPIPPBP_Mode.E_PIPPBP_PIP;
                        break;
                    case "PIPPBPStyle2":
                        PIPPBPMode = (uint)EPIPPBP_Mode.E_PIPPBP_PIP_Tri;
                        break;
                    case "PIPPBPStyle3":
                        PIPPBPMode = (uint)EPIPPBP_Mode.E_PIPPBP_PBP;
                        break;
                    case "PIPPBPStyle4":
                        PIPPBPMode = (uint)EPIPPBP_Mode.E_PIPPBP_PBP_TRI;
                        break;
                    case "PIPPBPStyle5":
                        PIPPBPMode = (uint)EPIPPBP_Mode.E_PIPPBP_P_P;
                        break;
                    case "PIPPBPStyle6":
                        PIPPBPMode = (uint)EPIPPBP_Mode.E_PIPPBP_PP;
                        break;
                    case "PIPPBPStyle7":
                        PIPPBPMode = (uint)EPIPPBP_Mode.E_PIPPBP_BALL_2;
                        break;
                    case "PIPPBPStyle8":
                        PIPPBPMode = (uint)EPIPPBP_Mode.E_PIPPBP_BALL;
                        break;
                }

                // Uses the field just written, so PIPPBPMode and the visible controls agree once
                // the handler returns.
                DisableOtherPIPPBP(PIPPBPMode);
            }
        }
        #endregion PIP/PBP
    }
}
