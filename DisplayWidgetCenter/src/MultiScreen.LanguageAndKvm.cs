/*
 * Drives the KVM part of the MultiScreen page: per-language layout and font tweaks, the hotkey
 * label text, and two upstream source dropdowns tied to VCP code 0xF3. Loading parses the 0xF3
 * capability string, falling back to the 0x60 input list, then reads the current 0xF3 value from
 * the monitor in hMonitor. UpStream1Combo is filled from the high byte and UpStream2Combo from the
 * low byte. A user change packs both selections into one 16-bit value for a background task that
 * writes it, reads it back, retries, and on failure pulls the monitor's real value back into the
 * dropdowns. isLoadingProArtKVMInputSources suppresses writes while the code changes selections
 * itself, kvmWriteSequence lets a newer selection cancel older writes, and kvmWriteLock keeps
 * writes to one at a time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using System.Windows;
using System.Windows.Controls;

using Serilog;

namespace DisplayWidgetCenter
{
    public partial class MultiScreen : BasePage
    {
        /// <summary>
        /// Changing hMonitor also makes a pending firmware sync for the previous monitor skip its
        /// UI update, because SyncProArtKVMUIFromFirmware compares its captured monitor with this
        /// field before touching the dropdowns.
        /// </summary>
        public void SetPresentMonitor(IntPtr monitor)
        {
            this.hMonitor = monitor;
        }

        /// <summary>
        /// Runs before the page is shown for a display: the grid is made visible, the display
        /// handle is stored, status is loaded, and label weights are refreshed for the current
        /// language code.
        /// </summary>
        public void PagePreNavigate(System.IntPtr displayPtr)
        {
            MultiScreenGrid.Visibility = Visibility.Visible;
            // The KVM reads and writes in this class go through hMonitor or a copy taken from it,
            // so the handle is stored before the status load runs.
            SetPresentMonitor(displayPtr);
            LoadStatus();
            SetLanguageFontWeight();
        }

        /// <summary>
        /// The language dictionary is set before the layout tweaks, and later code such as
        /// SetProArtKVMInputSourceItems reads DeviceLanguageDictionary for its Auto text.
        /// </summary>
        public void SetLanguageAndStringUI()
        {
            SetLanguageDictionary();
            SetStringUI();
        }

        /// <summary>
        /// Both branches set the same six labels, so switching away from code 13 puts every label
        /// back to Medium instead of leaving Heavy behind.
        /// </summary>
        private void SetLanguageFontWeight()
        {
            if (DeviceStatus.DeviceLanguageCode == 13u)
            {
                LabelMultiFrame.FontWeight = FontWeights.Heavy;
                LabelPIPPBP.FontWeight = FontWeights.Heavy;
                LabelKVM.FontWeight = FontWeights.Heavy;
                LabelMultiFrameMessage1.FontWeight = FontWeights.Heavy;
                LabelMultiFrameMessage2.FontWeight = FontWeights.Heavy;
                SKVMLabel.FontWeight = FontWeights.Heavy;
            }
            else
            {
                LabelMultiFrame.FontWeight = FontWeights.Medium;
                LabelPIPPBP.FontWeight = FontWeights.Medium;
                LabelKVM.FontWeight = FontWeights.Medium;
                LabelMultiFrameMessage1.FontWeight = FontWeights.Medium;
                LabelMultiFrameMessage2.FontWeight = FontWeights.Medium;
                SKVMLabel.FontWeight = FontWeights.Medium;
            }

        }

        /// <summary>
        /// Places SmartKVMBtn and the hotkey labels for each DeviceLanguageCode; in every listed
        /// case the HotkeySetLabel left margin is 25 more than the width given to SwitchHotkeyLabel
        /// (width 70 gives left 95, width 160 gives left 185).
        /// </summary>
        private void SetStringUI()
        {
            // DeviceLanguageCode is matched against a fixed set of codes; codes without a case,
            // such as 11 or 14, fall to default.
            switch (DeviceStatus.DeviceLanguageCode)
            {
                case 1:
                    {
                        SmartKVMBtn.Margin = new Thickness(0, 0, 770, 97);
                        SwitchHotkeyLabel.Width = 70;
                        HotkeySetLabel.Margin = new Thickness(95, 106, 0, 0);
                        break;
                    }
                case 2:
                    {
                        SmartKVMBtn.Margin = new Thickness(0, 0, 720, 97);
                        SwitchHotkeyLabel.Width = 70;
                        HotkeySetLabel.Margin = new Thickness(95, 106, 0, 0);
                        break;
                    }
                case 3:
                    {
                        SmartKVMBtn.Margin = new Thickness(0, 0, 660, 97);
                        SwitchHotkeyLabel.Width = 160;
                        HotkeySetLabel.Margin = new Thickness(185, 106, 0, 0);
                        break;
                    }
                case 4:
                    {
                        SmartKVMBtn.Margin = new Thickness(0, 0, 600, 97);
                        SwitchHotkeyLabel.Width = 150;
                        HotkeySetLabel.Margin = new Thickness(175, 106, 0, 0);
                        break;
                    }
                case 5:
                    {
                        SmartKVMBtn.Margin = new Thickness(0, 0, 680, 97);
                        SwitchHotkeyLabel.Width = 70;
                        HotkeySetLabel.Margin = new Thickness(95, 106, 0, 0);
                        break;
                    }
                case 6:
                    {
                        SmartKVMBtn.Margin = new Thickness(0, 0, 660, 97);
                        SwitchHotkeyLabel.Width = 80;
                        HotkeySetLabel.Margin = new Thickness(105, 106, 0, 0);
                        break;
                    }
                case 7:
                    {
                        SmartKVMBtn.Margin = new Thickness(0, 0, 590, 97);
                        SwitchHotkeyLabel.Width = 70;
                        HotkeySetLabel.Margin = new Thickness(95, 106, 0, 0);
                        break;
                    }
                case 8:
                    {
                        SmartKVMBtn.Margin = new Thickness(0, 0, 640, 97);
                        SwitchHotkeyLabel.Width = 120;
                        HotkeySetLabel.Margin = new Thickness(145, 106, 0, 0);
                        break;
                    }
                case 9:
                    {
                        SmartKVMBtn.Margin = new Thickness(0, 0, 550, 97);
                        SwitchHotkeyLabel.Width = 150;
                        HotkeySetLabel.Margin = new Thickness(175, 106, 0, 0);
                        break;
                    }
                case 10:
                    {
                        SmartKVMBtn.Margin = new Thickness(0, 0, 610, 97);
                        SwitchHotkeyLabel.Width = 175;
                        HotkeySetLabel.Margin = new Thickness(200, 106, 0, 0);
                        break;
                    }
                case 12:
                    {
                        SmartKVMBtn.Margin = new Thickness(0, 0, 670, 97);
                        SwitchHotkeyLabel.Width = 100;
                        HotkeySetLabel.Margin = new Thickness(125, 106, 0, 0);
                        break;
                    }
                case 13:
                    {
                        SmartKVMBtn.Margin = new Thickness(0, 0, 740, 97);
                        SwitchHotkeyLabel.Width = 60;
                        HotkeySetLabel.Margin = new Thickness(85, 106, 0, 0);
                        break;
                    }
                case 17:
                    {
                        SmartKVMBtn.Margin = new Thickness(0, 0, 670, 97);
                        SwitchHotkeyLabel.Width = 70;
                        HotkeySetLabel.Margin = new Thickness(95, 106, 0, 0);
                        break;
                    }
                case 18:
                    {
                        SmartKVMBtn.Margin = new Thickness(0, 0, 660, 97);
                        SwitchHotkeyLabel.Width = 140;
                        HotkeySetLabel.Margin = new Thickness(165, 106, 0, 0);
                        break;
                    }
                case 20:
                    {
                        SmartKVMBtn.Margin = new Thickness(0, 0, 710, 97);
                        SwitchHotkeyLabel.Width = 70;
                        HotkeySetLabel.Margin = new Thickness(95, 106, 0, 0);
                        break;
                    }
                case 26:
                    {
                        SmartKVMBtn.Margin = new Thickness(0, 0, 660, 97);
                        SwitchHotkeyLabel.Width = 120;
                        HotkeySetLabel.Margin = new Thickness(145, 106, 0, 0);
                        break;
                    }
                case 30:
                    {
                        SmartKVMBtn.Margin = new Thickness(0, 0, 610, 97);
                        SwitchHotkeyLabel.Width = 120;
                        HotkeySetLabel.Margin = new Thickness(145, 106, 0, 0);
                        break;
                    }
                case 31:
                    {
                        SmartKVMBtn.Margin = new Thickness(0, 0, 570, 97);
                        SwitchHotkeyLabel.Width = 160;
                        HotkeySetLabel.Margin = new Thickness(185, 106, 0, 0);
                        break;
                    }
                case 35:
                    {
                        SmartKVMBtn.Margin = new Thickness(0, 0, 710, 97);
                        SwitchHotkeyLabel.Width = 60;
                        HotkeySetLabel.Margin = new Thickness(85, 106, 0, 0);
                        break;
                    }
                case 36:
                    {
                        SmartKVMBtn.Margin = new Thickness(0, 0, 660, 97);
                        SwitchHotkeyLabel.Width = 130;
                        HotkeySetLabel.Margin = new Thickness(155, 106, 0, 0);
                        break;
                    }
                case 37:
                    {
                        SmartKVMBtn.Margin = new Thickness(0, 0, 610, 97);
                        SwitchHotkeyLabel.Width = 90;
                        HotkeySetLabel.Margin = new Thickness(115, 106, 0, 0);
                        break;
                    }
                case 38:
                    {
                        SmartKVMBtn.Margin = new Thickness(0, 0, 695, 97);
                        SwitchHotkeyLabel.Width = 80;
                        HotkeySetLabel.Margin = new Thickness(105, 106, 0, 0);
                        break;
                    }
                case 39:
                    {
                        SmartKVMBtn.Margin = new Thickness(0, 0, 630, 97);
                        SwitchHotkeyLabel.Width = 70;
                        HotkeySetLabel.Margin = new Thickness(95, 106, 0, 0);
                        break;
                    }
                // Only the button margin is set here, so SwitchHotkeyLabel and HotkeySetLabel keep
                // whatever values they already had.
                default:
                    {
                        SmartKVMBtn.Margin = new Thickness(0, 0, 720, 97);
                        break;
                    }
            }

            SwitchHotkeyLabel.Width = 400;

            // Runs after the layout changes for every language code, including the default case.
            ResetHotKeyCheckedColor();
        }

        /// <summary>
        /// Builds the hotkey text from the four checkboxes in the fixed order Ctrl, Alt, Shift,
        /// Left, joining them with " + "; for example Ctrl and Left checked gives "Ctrl + Left",
        /// and only Shift checked gives "Shift".
        /// </summary>
        private void SetHotKeySetLabel()
        {
            // Cleared first so that, with no box checked, the label ends up empty rather than
            // keeping the previous text.
            HotkeySetLabel.Content = "";

            if (CtrlCB.IsChecked == true)
            {
                HotkeySetLabel.Content = "Ctrl";
            }

            if (AltCB.IsChecked == true)
            {
                if (CtrlCB.IsChecked == true)
                {
                    HotkeySetLabel.Content = HotkeySetLabel.Content?.ToString() + " + " + "Alt";
                }
                else if (CtrlCB.IsChecked == false)
                {
                    HotkeySetLabel.Content = "Alt";
                }
            }

            if (ShiftCB.IsChecked == true)
            {
                if (AltCB.IsChecked == true || CtrlCB.IsChecked == true)
                {
                    HotkeySetLabel.Content = HotkeySetLabel.Content?.ToString() + " + " + "Shift";
                }
                else if (AltCB.IsChecked == false && CtrlCB.IsChecked == false)
                {
                    HotkeySetLabel.Content = "Shift";
                }

            }

            if (LeftCB.IsChecked == true)
            {
                // A separator is added only when at least one earlier key is checked; otherwise
                // Left starts the text on its own.
                if (AltCB.IsChecked == true || CtrlCB.IsChecked == true || ShiftCB.IsChecked == true)
                {
                    HotkeySetLabel.Content = HotkeySetLabel.Content?.ToString() + " + " + "Left";
                }
                else if (AltCB.IsChecked == false && CtrlCB.IsChecked == false && ShiftCB.IsChecked == false)
                {
                    HotkeySetLabel.Content = "Left";
                }
            }
        }

        /// <summary>
        /// Load the two upstream input source dropdowns for ProArt KVM.
        /// 0xF3 = UpStream1 (high byte) | UpStream2 (low byte).
        /// </summary>
        private void LoadProArtKVMInputSources()
        {
            // Both lists are parsed from the same 0xF3 capability string: UpStream1 takes options
            // whose low byte is zero, and UpStream2 takes options whose high byte is zero.
            List<uint> up1Codes = GetProArtKVMInputSourceCodes(true);
            List<uint> up2Codes = GetProArtKVMInputSourceCodes(false);
            Log.Information("[DisplayWidgetCenter::LoadProArtKVMInputSources] 0xF3 capability string: '{KVMCapability}', 0x60 capability string: '{InputCapability}', Parsed UpStream1: {Up1}, Parsed UpStream2: {Up2}", DisplayVariables.KVMInputSource, DisplayVariables.InputSource, string.Join(",", up1Codes.Select(code => "0x" + code.ToString("X2"))), string.Join(",", up2Codes.Select(code => "0x" + code.ToString("X2"))));
            // Auto (0x00) is taken out of the UpStream2 list after logging, so only UpStream1 can
            // offer Auto; the log therefore still shows 0x00 if it was parsed.
            up2Codes.Remove(0u);

            // An empty list on either side means the capability string gave no usable sources, so
            // the live 0xF3 value decides whether the 0x60 fallback is tried.
            if (up1Codes.Count == 0 || up2Codes.Count == 0)
            {
                uint currentDdc = 0u, maxDdc = 0u;
                bool readSuccess = vcpAPI.GetKVMMode(hMonitor, ref currentDdc, ref maxDdc);
                Log.Information("[DisplayWidgetCenter::LoadProArtKVMInputSources] Capability fallback read 0xF3. Monitor: {Monitor}, Success: {Success}, Current: 0x{Current:X4}, Max: 0x{Max:X4}", hMonitor, readSuccess, currentDdc, maxDdc);
                // The fallback is used only when the read succeeds and Max is neither 0 nor 0xFE,
                // the same values that the later check treats as invalid.
                if (readSuccess && maxDdc != 0u && maxDdc != 0xFEu)
                {
                    // The fallback list starts with Auto when it is non-empty, so UpStream1 gets
                    // Auto first and UpStream2 gets the same sources without Auto.
                    List<uint> inputCodes = GetInputSourceCodesFromCapability60();
                    if (inputCodes.Count > 0)
                    {
                        Log.Information("[DisplayWidgetCenter::LoadProArtKVMInputSources] Workaround: 0xF3 capability missing/empty but GetVCP reports Max=" + maxDdc.ToString("X2") + ", falling back to 0x60 Input Select capability for the upstream source list.");
                        up1Codes = inputCodes;
                        up2Codes = new List<uint>(inputCodes);
                        up2Codes.Remove(0u);
                    }
                }

                // Still empty after the fallback means there is nothing to offer, so the whole KVM
                // panel is hidden and the current value is never read.
                if (up1Codes.Count == 0 || up2Codes.Count == 0)
                {
                    HideProArtKVM();
                    return;
                }
            }

            uint ddcCurrent = 0u, ddcMax = 0u;
            bool ddcReadSuccess = false;
            // Up to four reads are made: the first runs at once, and each retry waits
            // MainWindow.PresentMonitor.Delay_Time first; the loop stops at the first successful
            // read.
            for (int readAttempt = 0; readAttempt <= 3; readAttempt++)
            {
                if (readAttempt > 0)
                {
                    Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                }
                if (vcpAPI.GetKVMMode(hMonitor, ref ddcCurrent, ref ddcMax))
                {
                    ddcReadSuccess = true;
                    break;
                }
            }
            Log.Information("[DisplayWidgetCenter::LoadProArtKVMInputSources] Read 0xF3. Monitor: {Monitor}, Success: {Success}, Current: 0x{Current:X4}, Max: 0x{Max:X4}", hMonitor, ddcReadSuccess, ddcCurrent, ddcMax);

            // A failed read, or a Current or Max of 0 or 0xFE, hides the panel instead of showing
            // dropdowns with no valid selection to start from.
            if (!ddcReadSuccess || ddcCurrent == 0xFEu || ddcCurrent == 0u || ddcMax == 0xFEu || ddcMax == 0u)
            {
                HideProArtKVM();
                return;
            }

            // The flag is raised before filling the combos, because Items.Clear and setting
            // SelectedItem raise SelectionChanged, and without it the handler would write the
            // value just read back to the monitor.
            isLoadingProArtKVMInputSources = true;
            // The current value is split into bytes; for example Current 0x0A01 selects source
            // 0x0A in UpStream1 and 0x01 in UpStream2, and a byte not in the list selects the
            // first item.
            SetProArtKVMInputSourceItems(UpStream1Combo, up1Codes, (ddcCurrent >> 8) & 0xFFu);
            SetProArtKVMInputSourceItems(UpStream2Combo, up2Codes, ddcCurrent & 0xFFu);
            // Run once the selections are set so that each dropdown disables the source already
            // chosen in the other.
            ApplyKVMUpstreamMutualExclusion();
            isLoadingProArtKVMInputSources = false;
            Log.Information("[DisplayWidgetCenter::LoadProArtKVMInputSources] UI selection after read 0xF3. Monitor: {Monitor}, UpStream1: {UpStream1}, UpStream2: {UpStream2}", hMonitor, (UpStream1Combo.SelectedItem as ComboBoxItem)?.Content, (UpStream2Combo.SelectedItem as ComboBoxItem)?.Content);

            // The KVM option stays visible while the gaming-switch controls, the SetKVM and
            // SmartKVM grids and the apply button are hidden, leaving only the two upstream
            // dropdowns.
            this.KVM.Visibility = Visibility.Visible;
            this.SKVMLabel.Visibility = Visibility.Hidden;
            this.SKVMDescript.Visibility = Visibility.Hidden;
            this.KVMCB.Visibility = Visibility.Hidden;
            this.KVMSeparator.Visibility = Visibility.Hidden;
            this.SetKVMGrid.Visibility = Visibility.Hidden;
            this.SmartKVMGrid.Visibility = Visibility.Hidden;

            this.ProArtKVMGrid.Visibility = Visibility.Visible;
            this.KVMApplyBtn.Visibility = Visibility.Hidden;
            Log.Information("[DisplayWidgetCenter::LoadProArtKVMInputSources] UpStream1: " + up1Codes.Count.ToString() + ", UpStream2: " + up2Codes.Count.ToString());
        }

        /// <summary>
        /// KVM input source is not available - hide the whole KVM panel and do NOT show
        /// the gaming/mouse-KVM switch either (that switch belongs to this panel and would
        /// otherwise stay visible as a stray checkbox).
        /// </summary>
        private void HideProArtKVM()
        {
            // Every part of the KVM panel is hidden, and KVMCB is disabled as well as hidden so it
            // cannot be toggled while out of view.
            this.KVM.Visibility = Visibility.Hidden;
            this.KVMGrid.Visibility = Visibility.Hidden;
            this.ProArtKVMGrid.Visibility = Visibility.Hidden;
            this.SKVMLabel.Visibility = Visibility.Hidden;
            this.SKVMDescript.Visibility = Visibility.Hidden;
            this.KVMCB.Visibility = Visibility.Hidden;
            this.KVMCB.IsEnabled = false;
            this.KVMSeparator.Visibility = Visibility.Hidden;
            this.KVMApplyBtn.Visibility = Visibility.Hidden;

            // If the KVM option was the chosen one, MultiFrame is chosen instead so the page is
            // not left on a section that is now hidden.
            if (KVM.IsChecked == true)
            {
                MultiFrame.IsChecked = true;
            }
        }

        /// <summary>
        /// Show the gaming/mouse-KVM switch controls.
        /// </summary>
        private void ShowGamingKVMControls()
        {
            // Makes visible the four controls that LoadProArtKVMInputSources and HideProArtKVM
            // hide; enabled state and the other grids are left as they are.
            this.SKVMLabel.Visibility = Visibility.Visible;
            this.SKVMDescript.Visibility = Visibility.Visible;
            this.KVMCB.Visibility = Visibility.Visible;
            this.KVMSeparator.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Build the list of option codes for UpStream1 (isUpStream1 = true, low byte = 0
        /// in every 0xF3 option, e.g. 0x0100/0x0A00) or UpStream2 (isUpStream1 = false,
        /// high byte = 0, e.g. 0x0001/0x000A).
        /// </summary>
        private List<uint> GetProArtKVMInputSourceCodes(bool isUpStream1)
        {
            // Keeps first-seen order and never holds the same source twice.
            List<uint> codes = new List<uint>();
            // Tokens may be separated by spaces, commas or both; empty pieces from repeated
            // separators are dropped.
            string[] tokens = DisplayVariables.KVMInputSource.Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string token in tokens)
            {
                // NumberStyles.HexNumber accepts bare hex digits without a "0x" prefix, so tokens
                // such as "0A00" parse and tokens that do not parse are skipped.
                if (!uint.TryParse(token, NumberStyles.HexNumber, null, out uint optionCode))
                {
                    continue;
                }

                // For "0A00", UpStream1 yields source 0x0A and is a candidate; UpStream2 yields
                // 0x00 but is not a candidate because the high byte is nonzero. "0000" is a
                // candidate on both sides with source 0 (Auto), and "0A01" is a candidate on
                // neither.
                uint sourceCode = isUpStream1 ? ((optionCode >> 8) & 0xFFu) : (optionCode & 0xFFu);
                bool isCandidate = isUpStream1 ? ((optionCode & 0xFFu) == 0u) : ((optionCode >> 8) == 0u);
                if (!isCandidate)
                {
                    continue;
                }

                // Only Auto or a code that has a name in InputSourceNames is kept, which later
                // lets SetProArtKVMInputSourceItems index InputSourceNames without a missing key.
                if ((sourceCode == 0u || InputSourceNames.ContainsKey(sourceCode)) && !codes.Contains(sourceCode))
                {
                    codes.Add(sourceCode);
                }
            }

            // May be empty, which the caller treats as no usable capability for that side.
            return codes;
        }

        /// <summary>
        /// Fallback: build the upstream source list from the Input Select (0x60)
        /// capability when the 0xF3 source list is not available. Auto (0x00) is put
        /// first when any source was found.
        /// </summary>
        private List<uint> GetInputSourceCodesFromCapability60()
        {
            List<uint> codes = new List<uint>();
            string inputSourceList = DisplayVariables.InputSource;
            // A null or empty 0x60 string leaves the list empty, and no Auto entry is added.
            if (!string.IsNullOrEmpty(inputSourceList))
            {
                string[] tokens = inputSourceList.Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string token in tokens)
                {
                    if (uint.TryParse(token, NumberStyles.HexNumber, null, out uint code))
                    {
                        // Unnamed codes and repeats are dropped; for a string "0F 11 0F" with both
                        // codes named, the result is 0x0F then 0x11 before Auto is put in front.
                        if (InputSourceNames.ContainsKey(code) && !codes.Contains(code))
                        {
                            codes.Add(code);
                        }
                    }
                }
            }

            // Auto is added only when a real source was found, so an empty result still tells the
            // caller that the fallback failed.
            if (codes.Count > 0)
            {
                codes.Insert(0, 0u);
            }

            return codes;
        }

        /// <summary>
        /// Rebuilds a dropdown from the given codes, storing each code in Tag so the selection
        /// handler and the sync code can read it back as a uint; the list must be non-empty because
        /// the fallback selection uses Items[0].
        /// </summary>
        private void SetProArtKVMInputSourceItems(ComboBox comboBox, List<uint> sourceCodes, uint selectedCode)
        {
            comboBox.Items.Clear();
            // The text falls back to "Auto" when the dictionary value is not a string.
            string autoText = DeviceStatus.DeviceLanguageDictionary["Auto_String"] as string ?? "Auto";
            ComboBoxItem selectedItem = null;
            foreach (uint code in sourceCodes)
            {
                ComboBoxItem item = new ComboBoxItem();
                // Non-zero codes reach this line only after passing the InputSourceNames check in
                // the list builders, so the lookup finds a name.
                item.Content = (code == 0u) ? autoText : InputSourceNames[code];
                item.Tag = code;
                comboBox.Items.Add(item);

                if (code == selectedCode)
                {
                    selectedItem = item;
                }
            }

            // When selectedCode is not in the list, the first item is chosen, which for UpStream1
            // is Auto if Auto was parsed.
            comboBox.SelectedItem = selectedItem ?? comboBox.Items[0];
        }

        /// <summary>
        /// Same physical source cannot be picked by both dropdowns at the same time.
        /// (0x00 Auto is excluded from the lock.)
        /// </summary>
        private void ApplyKVMUpstreamMutualExclusion()
        {
            // Reads both current selections first, then recomputes every item's enabled state, so
            // a source freed by a new choice is enabled again.
            uint? up1 = (UpStream1Combo.SelectedItem as ComboBoxItem)?.Tag as uint?;
            uint? up2 = (UpStream2Combo.SelectedItem as ComboBoxItem)?.Tag as uint?;

            foreach (var item in UpStream1Combo.Items)
            {
                if (item is ComboBoxItem cbItem && cbItem.Tag is uint code)
                {
                    // For UpStream1 0x0A and UpStream2 0x01, item 0x01 is disabled here and item
                    // 0x0A in UpStream2; Auto stays enabled in both even when both sides pick it.
                    cbItem.IsEnabled = !(up2.HasValue && code != 0u && code == up2.Value);
                }
            }

            foreach (var item in UpStream2Combo.Items)
            {
                if (item is ComboBoxItem cbItem && cbItem.Tag is uint code)
                {
                    cbItem.IsEnabled = !(up1.HasValue && code != 0u && code == up1.Value);
                }
            }
        }

        /// <summary>
        /// Fires for both dropdowns; user changes start a background write of the combined value,
        /// while changes made by the load or sync code are ignored through the loading flag.
        /// </summary>
        private void UpStreamCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (isLoadingProArtKVMInputSources || !(sender is ComboBox))
            {
                return;
            }

            // Both combos must have a selection with a uint Tag; if either is empty, nothing is
            // written.
            if ((UpStream1Combo.SelectedItem is ComboBoxItem item1) && item1.Tag is uint up1 &&
                (UpStream2Combo.SelectedItem is ComboBoxItem item2) && item2.Tag is uint up2)
            {
                // UpStream1 goes in the high byte and UpStream2 in the low byte, the same layout
                // that loading reads; for example 0x0A and 0x01 give 0x0A01.
                uint kvmSource = (up1 << 8) | up2;
                // Each user change takes a new number, and any earlier write task that sees a
                // different number stops, so only the latest choice is applied.
                int sequence = Interlocked.Increment(ref kvmWriteSequence);
                // The handle is copied so the background task keeps writing to the monitor that
                // was current when the choice was made, even if hMonitor changes later.
                IntPtr monitor = hMonitor;
                Log.Information("[DisplayWidgetCenter::UpStreamCombo_SelectionChanged] Selection changed. Monitor: {Monitor}, UpStream1: 0x{UpStream1:X2}, UpStream2: 0x{UpStream2:X2}, Value: 0x{Value:X4}, Sequence: {Sequence}", monitor, up1, up2, kvmSource, sequence);

                // write + read-back off the UI thread, so the dropdown closes immediately.
                Task.Run(() => WriteAndVerifyProArtKVM(monitor, kvmSource, sequence));

                // Updated at once on the UI thread, without waiting for the write to be verified.
                ApplyKVMUpstreamMutualExclusion();
            }
        }

        /// <summary>
        /// Writes VCP 0xF3 and verifies it by reading it back. Runs on a background
        /// thread, serialized by kvmWriteLock.
        ///  - If read-back shows a different value, the write is retried up to 3 times;
        ///    if it still does not match, the UI is synced from the real firmware value.
        ///  - A newer selection supersedes this one (only the last write is applied).
        /// </summary>
        private void WriteAndVerifyProArtKVM(IntPtr monitor, uint expected, int sequence)
        {
            try
            {
                // Tasks for quick successive changes queue on this lock; once an older task gets
                // it, the sequence check makes it return before writing.
                lock (kvmWriteLock)
                {
                    // The sequence is checked only at the start of each attempt, so a read-back
                    // already under way finishes before a newer selection stops this task.
                    for (int attempt = 1; attempt <= KVMWriteMaxAttempts; attempt++)
                    {
                        // A newer selection was made: stop writing/verifying this (superseded) value
                        if (sequence != Volatile.Read(ref kvmWriteSequence))
                        {
                            Log.Information("[DisplayWidgetCenter::WriteAndVerifyProArtKVM] Superseded by a newer selection, stop. Monitor: {Monitor}, Value: 0x{Value:X4}, Sequence: {Sequence}, Attempt: {Attempt}", monitor, expected, sequence, attempt);
                            return;
                        }

                        // The result of the write is logged but not acted on; the read-back below
                        // decides whether the value took effect.
                        bool setSuccess = vcpAPI.SetKVMMode(monitor, expected);
                        Log.Information("[DisplayWidgetCenter::WriteAndVerifyProArtKVM] Write 0xF3. Monitor: {Monitor}, Attempt: {Attempt}/{MaxAttempts}, Value: 0x{Value:X4}, Success: {Success}", monitor, attempt, KVMWriteMaxAttempts, expected, setSuccess);

                        // Each read-back waits KVMReadBackIntervalMs first, which gives the
                        // monitor time to apply the write before the first read.
                        for (int read = 1; read <= KVMReadBackMaxReads; read++)
                        {
                            Thread.Sleep(KVMReadBackIntervalMs);
                            uint actual = 0u, maxValue = 0u;
                            bool readSuccess = vcpAPI.GetKVMMode(monitor, ref actual, ref maxValue);
                            Log.Information("[DisplayWidgetCenter::WriteAndVerifyProArtKVM] Read-back 0xF3. Monitor: {Monitor}, Attempt: {Attempt}, Read: {Read}, Success: {Success}, Expected: 0x{Expected:X4}, Current: 0x{Current:X4}, Max: 0x{Max:X4}", monitor, attempt, read, readSuccess, expected, actual, maxValue);
                            // Only the low 16 bits of the read value are compared, which is where
                            // the two upstream bytes sit.
                            if (readSuccess && (actual & 0xFFFFu) == expected)
                            {
                                Log.Information("[DisplayWidgetCenter::WriteAndVerifyProArtKVM] Verified. Monitor: {Monitor}, Attempt: {Attempt}, Value: 0x{Value:X4}", monitor, attempt, expected);
                                return;
                            }
                        }

                        Log.Warning("[DisplayWidgetCenter::WriteAndVerifyProArtKVM] Read-back does not match after write. Monitor: {Monitor}, Attempt: {Attempt}/{MaxAttempts}, Expected: 0x{Expected:X4}", monitor, attempt, KVMWriteMaxAttempts, expected);
                    }

                    // The monitor dropped our write. Pull its real firmware state into the
                    // UI so the dropdown does not lie.
                    SyncProArtKVMUIFromFirmware(monitor, expected, sequence);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, because this runs inside Task.Run with
                // no caller awaiting it.
                Log.Error("[DisplayWidgetCenter::WriteAndVerifyProArtKVM] Error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Read the authoritative KVM 0xF3 value from the monitor and sync both UpStream
        /// dropdowns to it. Called after 3 write+read-back attempts all failed to take
        /// effect. Runs on a background thread; UI updates hop to the UI thread.
        /// </summary>
        private void SyncProArtKVMUIFromFirmware(IntPtr monitor, uint expected, int sequence)
        {
            uint actual = 0u, maxValue = 0u;
            bool readSuccess = false;
            // Up to three reads, waiting KVMReadBackIntervalMs only between them, stopping at the
            // first success.
            for (int read = 1; read <= 3; read++)
            {
                if (read > 1)
                {
                    Thread.Sleep(KVMReadBackIntervalMs);
                }
                readSuccess = vcpAPI.GetKVMMode(monitor, ref actual, ref maxValue);
                if (readSuccess) break;
            }

            Log.Warning("[DisplayWidgetCenter::SyncProArtKVMUIFromFirmware] 0xF3 write was not applied after {MaxAttempts} attempts. Monitor: {Monitor}, Expected: 0x{Expected:X4}, ReadSuccess: {ReadSuccess}, Actual: 0x{Actual:X4}, Max: 0x{Max:X4}", KVMWriteMaxAttempts, monitor, expected, readSuccess, actual, maxValue);

            // Without a successful read there is no value to show, so the dropdowns keep the
            // user's unconfirmed choice.
            if (!readSuccess)
            {
                Log.Warning("[DisplayWidgetCenter::SyncProArtKVMUIFromFirmware] The monitor's actual setting could not be read, UI is left unchanged. Monitor: {Monitor}", monitor);
                return;
            }

            // The callback skips the update if a newer selection or another monitor
            // became current in the meantime.
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                if (sequence != Volatile.Read(ref kvmWriteSequence) || monitor != hMonitor)
                {
                    Log.Information("[DisplayWidgetCenter::SyncProArtKVMUIFromFirmware] Selection or monitor changed meanwhile, skip UI sync. Monitor: {Monitor}", monitor);
                    return;
                }

                // Raised in a try/finally so the programmatic selection changes below never start
                // another write, and the flag is cleared even if an update throws.
                isLoadingProArtKVMInputSources = true;
                try
                {
                    // Each byte of the firmware value is matched against the items' Tags; a byte
                    // with no matching item leaves that dropdown unchanged and is logged as not
                    // synced.
                    bool up1Synced = SelectProArtKVMSource(UpStream1Combo, (actual >> 8) & 0xFFu);
                    bool up2Synced = SelectProArtKVMSource(UpStream2Combo, actual & 0xFFu);
                    ApplyKVMUpstreamMutualExclusion();
                    Log.Information("[DisplayWidgetCenter::SyncProArtKVMUIFromFirmware] UI synced to the monitor. Monitor: {Monitor}, Actual: 0x{Actual:X4}, UpStream1 synced: {UpStream1Synced} ({UpStream1}), UpStream2 synced: {UpStream2Synced} ({UpStream2})", monitor, actual, up1Synced, (UpStream1Combo.SelectedItem as ComboBoxItem)?.Content, up2Synced, (UpStream2Combo.SelectedItem as ComboBoxItem)?.Content);
                }
                finally
                {
                    isLoadingProArtKVMInputSources = false;
                }
            }));
        }

        /// <summary>
        /// Selects the first item whose Tag equals sourceCode and reports whether one was found.
        /// </summary>
        private static bool SelectProArtKVMSource(ComboBox comboBox, uint sourceCode)
        {
            foreach (var item in comboBox.Items)
            {
                if (item is ComboBoxItem cbItem && cbItem.Tag is uint code && code == sourceCode)
                {
                    comboBox.SelectedItem = cbItem;
                    return true;
                }
            }

            // No match leaves the current selection as it was.
            return false;
        }
    }
}
