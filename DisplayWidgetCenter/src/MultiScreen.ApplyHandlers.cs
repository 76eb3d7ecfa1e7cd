/*
 * Event handlers for a multi-screen settings page: the smart KVM toggle, a help link, multi-frame
 * layout apply, PIP/PBP layout apply and KVM hotkey apply. PIP/PBP apply packs pairs of byte-sized
 * selections into 16-bit VCP values. It sets DisplayVariables.IsSetPBP from the new and previous
 * mode, then writes to the monitor. On ProArt monitors the staged codes are written with retries
 * and read-back, and 0xF4 goes last because it triggers the layout change. State is shared through
 * page fields (PIPPBPMode, Pre_PIPPBPMode, sources, presets, backups), UserVariables, and a PIP
 * drag manager that is created lazily and told about each applied mode.
 */
using Serilog;
using System;
using System.Diagnostics;
using System.Drawing.Text;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Forms;
using System.Windows.Threading;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Interaction logic for MultiScreen.xaml
    /// </summary>
    public partial class MultiScreen : BasePage
    {
        /// <summary>
        /// Turning smart KVM off swaps the visible grid, sends KVM mode 0x02 to the monitor, and
        /// makes sure the keyboard hook is running; Start is called only when IsKVMHookStart
        /// reports false.
        /// </summary>
        private void KVMFunc_Unchecked(object sender, RoutedEventArgs e)
        {
            Action updateUI = () =>
            {
                SmartKVMGrid.Visibility = System.Windows.Visibility.Hidden;
                SetKVMGrid.Visibility = System.Windows.Visibility.Visible;
            };
            // Invoke is synchronous, so the grid swap has finished before the VCP write below is
            // sent.
            Dispatcher.Invoke(updateUI);

            // Every path that disables smart KVM writes the same fixed mode value; the hook start
            // that follows is independent of whether this write succeeded.
            vcpAPI.SetKVMMode(hMonitor, 0x02);
            if (!keyBoardHook.IsKVMHookStart)
            {
                keyBoardHook.Start();
            }

            Log.Information(@"[DisplayWidgetCenter::KVMFunc_Checked] Disable SmartKVM !");
            AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "MultiScreen-SmartKVM", "OFF", "", 1);
        }

        /// <summary>
        /// Any exception from launching the browser is swallowed, so a missing URL handler leaves
        /// the page unchanged instead of failing the click.
        /// </summary>
        private void SmartKVM_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Open the FAQ page in the default browser
                string imagePath = "https://vendor.example/support/FAQ/1050431";
                // UseShellExecute must be true for a URL to be opened by the shell's default
                // handler; with false, Process.Start would try to run the string as an executable.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                {
                    FileName = imagePath,
                    UseShellExecute = true
                });
            }
            catch { }
        }

        private void MultiFrameApply_Click(object sender, RoutedEventArgs e)
        {
            // index is the next slot of MultiFrameValue to fill; each checked style takes one slot
            // in style-number order.
            int index = 0;

            // Defaults of 1, 2 and 13 are restored first so slots not filled by a checked style
            // keep known values; the normalisation below relies on these defaults.
            MultiFrameValue[0] = 1;
            MultiFrameValue[1] = 2;
            MultiFrameValue[2] = 13;

            // The checks run from style 1 to 13, so the filled slots end up holding the checked
            // style numbers in ascending order, and one usage event is sent for each checked
            // style.
            if (MultiFrameStyle1.IsChecked == true)
            {
                MultiFrameValue[index] = 1;
                index++;
                AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "MuiltFrame", "1", "", 1);
            }

            if (MultiFrameStyle2.IsChecked == true)
            {
                MultiFrameValue[index] = 2;
                index++;
                AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "MuiltFrame", "2", "", 1);
            }

            if (MultiFrameStyle3.IsChecked == true)
            {
                MultiFrameValue[index] = 3;
                index++;
                AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "MuiltFrame", "3", "", 1);
            }

            if (MultiFrameStyle4.IsChecked == true)
            {
                MultiFrameValue[index] = 4;
                index++;
                AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "MuiltFrame", "4", "", 1);
            }

            if (MultiFrameStyle5.IsChecked == true)
            {
                MultiFrameValue[index] = 5;
                index++;
                AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "MuiltFrame", "5", "", 1);
            }

            if (MultiFrameStyle6.IsChecked == true)
            {
                MultiFrameValue[index] = 6;
                index++;
                AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "MuiltFrame", "6", "", 1);
            }

            if (MultiFrameStyle7.IsChecked == true)
            {
                MultiFrameValue[index] = 7;
                index++;
                AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "MuiltFrame", "7", "", 1);
            }

            if (MultiFrameStyle8.IsChecked == true)
            {
                MultiFrameValue[index] = 8;
                index++;
                AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "MuiltFrame", "8", "", 1);
            }

            if (MultiFrameStyle9.IsChecked == true)
            {
                MultiFrameValue[index] = 9;
                index++;
                AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "MuiltFrame", "9", "", 1);
            }

            if (MultiFrameStyle10.IsChecked == true)
            {
                MultiFrameValue[index] = 10;
                index++;
                AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "MuiltFrame", "10", "", 1);
            }

            if (MultiFrameStyle11.IsChecked == true)
            {
                MultiFrameValue[index] = 11;
                index++;
                AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "MuiltFrame", "11", "", 1);
            }

            if (MultiFrameStyle12.IsChecked == true)
            {
                MultiFrameValue[index] = 12;
                index++;
                AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "MuiltFrame", "12", "", 1);
            }

            // Style 13 is the last check, so index is not advanced afterwards.
            if (MultiFrameStyle13.IsChecked == true)
            {
                MultiFrameValue[index] = 13;
                AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "MuiltFrame", "13", "", 1);
            }

            // Collapses a single selection of 2 or 13 back to the defaults: only 2 checked gives
            // 2,2,13, and only 13 checked gives 13,2,13; both become 1,2,13.
            if ((MultiFrameValue[0] == 2 && MultiFrameValue[1] == 2) || (MultiFrameValue[0] == 13 && MultiFrameValue[2] == 13))
            {
                MultiFrameValue[0] = 1;
            }
            else if ((MultiFrameValue[0] == 1 && MultiFrameValue[1] == 13 && MultiFrameValue[2] == 13) ||
                     (MultiFrameValue[0] == 2 && MultiFrameValue[1] == 13 && MultiFrameValue[2] == 13))
            {
                MultiFrameValue[0] = 1;
                MultiFrameValue[1] = 2;
                MultiFrameValue[2] = 13;
            }
            else if (MultiFrameValue[1] == 13 && MultiFrameValue[2] == 13)
            {
                MultiFrameValue[1] = MultiFrameValue[0];
                MultiFrameValue[2] = 13;
                MultiFrameValue[0] = 1;
            }

            // The frame UI is updated first, then the three values are copied to UserVariables and
            // saved, so the stored config matches what was shown.
            multiFrameWindows.SetControlFrameUI(MultiFrameValue);
            UserVariables.UMFrameValue1 = MultiFrameValue[0];
            UserVariables.UMFrameValue2 = MultiFrameValue[1];
            UserVariables.UMFrameValue3 = MultiFrameValue[2];
            userConfigClass.SaveUserVariablesToUserConfig();
        }

        /// <summary>
        /// Applies the selected PIP/PBP layout. The chosen style is stored as PIPPBPMode, so 0 (all
        /// styles unchecked) switches the layout off.
        /// </summary>
        private void PIPPBPApply_Click(object sender, RoutedEventArgs e)
        {
            bool success = false;
            int PIPPBPColorTemp = 0;
            int PIPPBPSourceTemp = 0;

            PIPPBPColorTemp = (GVMode2 << 8);
            // Packs two byte values into one 16-bit VCP value, high byte second: GVMode2 0x03 and
            // GVMode1 0x01 give 0x0301. Source is packed the same way on the next lines.
            PIPPBPColorTemp = (GVMode2 << 8) + GVMode1;

            PIPPBPSourceTemp = (PIPPBPSource2 << 8);
            PIPPBPSourceTemp = (PIPPBPSource2 << 8) + PIPPBPSource1;

            Serilog.Log.Information("[DisplayWidgetCenter::PIPPBPApply_Click] Select PIPPBPMode: " + PIPPBPMode.ToString());
            Serilog.Log.Information("[DisplayWidgetCenter::PIPPBPApply_Click] GVMode1: " + GVMode1.ToString());
            Serilog.Log.Information("[DisplayWidgetCenter::PIPPBPApply_Click] GVMode2: " + GVMode2.ToString());
            Serilog.Log.Information("[DisplayWidgetCenter::PIPPBPApply_Click] PIPPBPSource1: " + PIPPBPSource1.ToString());
            Serilog.Log.Information("[DisplayWidgetCenter::PIPPBPApply_Click] PIPPBPSource2: " + PIPPBPSource2.ToString());
            Serilog.Log.Information("[DisplayWidgetCenter::PIPPBPApply_Click] SetPIPPBPValue: " + PIPPBPSourceTemp.ToString());

            // IsSetPBP is true whenever the new or the previous mode is in 5 to 8, meaning
            // entering or leaving those layouts. Pre 6 to new 2 gives true; Pre 2 to new 3 gives
            // false.
            if (PIPPBPMode == 5 || PIPPBPMode == 6 || PIPPBPMode == 7 || PIPPBPMode == 8)
            {
                DisplayVariables.IsSetPBP = true;
                Serilog.Log.Information("[DisplayWidgetCenter::PIPPBPApply_Click] Set to PBP ReMount Mode 1");
            }
            else
            {
                if (Pre_PIPPBPMode == 5 || Pre_PIPPBPMode == 6 || Pre_PIPPBPMode == 7 || Pre_PIPPBPMode == 8)
                {
                    if (!(PIPPBPMode == 5 || PIPPBPMode == 6 || PIPPBPMode == 7 || PIPPBPMode == 8))
                    {
                        DisplayVariables.IsSetPBP = true;
                        Serilog.Log.Information("[DisplayWidgetCenter::PIPPBPApply_Click] Set to PBP ReMount Mode 2");
                    }
                    else
                    {
                        DisplayVariables.IsSetPBP = false;
                    }
                }
                else
                {
                    DisplayVariables.IsSetPBP = false;
                }
            }

            // The previous mode is recorded before any write, so it reflects the requested mode
            // even if the monitor rejects it.
            Pre_PIPPBPMode = PIPPBPMode;

            // With no style checked, only 0xF4 is written with 0. The source and preset codes are
            // left as they are.
            if (PIPPBPStyle1.IsChecked == false &&
                PIPPBPStyle2.IsChecked == false &&
                PIPPBPStyle3.IsChecked == false &&
                PIPPBPStyle4.IsChecked == false &&
                PIPPBPStyle5.IsChecked == false &&
                PIPPBPStyle6.IsChecked == false &&
                PIPPBPStyle7.IsChecked == false &&
                PIPPBPStyle8.IsChecked == false)
            {
                success = vcpAPI.SetPxPMode(hMonitor, 0);
                Log.Information("[DisplayWidgetCenter::PIPPBPApply_Click] Branch: all styles unchecked. Write 0xF4 (no read-back verification). Monitor: {Monitor}, Value: 0x0000, Success: {Success}",
                    hMonitor, success);
            }
            else if (DeviceStatus.Series == ProductLine.ProArt)
            {
                // ProArt monitors use the staged, read-back-verified sequence below instead of the
                // plain writes.
                Log.Information("[DisplayWidgetCenter::PIPPBPApply_Click] Branch: ProArt apply. Monitor: {Monitor}, Style: {Style}",
                    hMonitor, PIPPBPMode);
                ApplyProArtPIPPBP(PIPPBPSourceTemp, PIPPBPColorTemp);
            }
            else
            {
                // Other series get one write per code, with no retry, in the order source, colour,
                // then mode. The 500 ms and 1000 ms pauses separate the writes, and their results
                // are only logged.
                Log.Information("[DisplayWidgetCenter::PIPPBPApply_Click] Branch: non-ProArt apply (no read-back verification). Monitor: {Monitor}, Style: {Style}",
                    hMonitor, PIPPBPMode);
                success = vcpAPI.SetPIPPBPSource(hMonitor, (uint)PIPPBPSourceTemp);
                Log.Information("[DisplayWidgetCenter::PIPPBPApply_Click] Write 0xF5. Value: 0x{Value:X4}, Success: {Success}",
                    PIPPBPSourceTemp, success);
                Thread.Sleep(500);
                success = vcpAPI.SetPIPPBPColorSetting(hMonitor, (uint)PIPPBPColorTemp);
                Log.Information("[DisplayWidgetCenter::PIPPBPApply_Click] Write 0xF6. Value: 0x{Value:X4}, Success: {Success}",
                    PIPPBPColorTemp, success);
                Thread.Sleep(1000);
                success = vcpAPI.SetPxPMode(hMonitor, PIPPBPMode);
                Log.Information("[DisplayWidgetCenter::PIPPBPApply_Click] Write 0xF4. Value: 0x{Value:X4}, Success: {Success}",
                    PIPPBPMode, success);
            }

            // Update PIP Drag mode to match the style just applied
            pipDragManager?.UpdateMode(IsAnyPIPPBPStyleChecked() ? PIPPBPMode : 0u);

            // A usage event is sent on every apply, including the all-unchecked case, which
            // reports mode 0.
            SendAllPIPPBPEvent();
        }

        // Max retry count when the read-back value of a staged (0xF5/0xF6/0xF7/0xF8) write does not
        // match, before the write is finally treated as failed
        const int ProArtPIPPBPApplyRetryCount = 3;
        /// <summary>
        /// Pause before each repeated write or 0xF4 attempt, and before each optional staged write
        /// in ApplyProArtPIPPBP.
        /// </summary>
        const int ProArtPIPPBPApplyRetryDelayMs = 500;

        /// <summary>
        /// A custom delegate is needed because the VCP getters take ref parameters, which Func
        /// cannot express.
        /// </summary>
        private delegate bool GetVcpValueDelegate(IntPtr hMonitor, ref uint currentValue, ref uint maxValue);

        // Read back a 16bit VCP value right after a staged write, must be called before 0xF4
        private bool VerifyProArtPIPPBPWrite(string vcpName, GetVcpValueDelegate getter, uint expectedValue,
            out bool isReadSuccess, out uint lastRead)
        {
            // Reads up to ProArtPIPPBPApplyRetryCount times and waits Delay_Time only between
            // reads, so a match on the first read costs no delay. isReadSuccess reports only the
            // last attempt. lastRead is whatever the last getter call left in readValue, which
            // starts at 0.
            uint readValue = 0, maxValue = 0;
            bool isMatch = false;
            isReadSuccess = false;

            // Example: attempt 1 fails to read, attempt 2 reads the expected value, so the method
            // returns true after one settle delay.
            for (int attempt = 0; attempt < ProArtPIPPBPApplyRetryCount; attempt++)
            {
                // Settle first, the monitor may still be processing even when the write returned success
                if (attempt > 0)
                {
                    Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                }

                bool readSuccess = getter(hMonitor, ref readValue, ref maxValue);
                isReadSuccess = readSuccess;
                Log.Information("[DisplayWidgetCenter::ApplyProArtPIPPBP] Read-back before 0xF4. Monitor: {Monitor}, VCP: {VCP}, Attempt: {Attempt}, Success: {Success}, Expected: 0x{Expected:X4}, Current: 0x{Current:X4}, Max: 0x{Max:X4}",
                    hMonitor, vcpName, attempt + 1, readSuccess, expectedValue, readValue, maxValue);

                // A successful read of a different value counts as a mismatch, and the loop reads
                // again.
                if (readSuccess && readValue == expectedValue)
                {
                    isMatch = true;
                    break;
                }
            }

            lastRead = readValue;
            if (isMatch)
            {
                Log.Debug("[DisplayWidgetCenter::ApplyProArtPIPPBP] " + vcpName + " verified: 0x" + readValue.ToString("X4"));
            }
            else
            {
                Log.Warning("[DisplayWidgetCenter::ApplyProArtPIPPBP] " + vcpName +
                    " read-back mismatch after write: expected 0x" + expectedValue.ToString("X4") +
                    ", read 0x" + readValue.ToString("X4"));
            }
            // The result reflects read-back only; the write call's own result is not considered
            // here.
            return isMatch;
        }

        // Write a staged 0xF5/0xF6/0xF7/0xF8 VCP, then verify the read-back value before 0xF4
        private bool WriteAndVerifyProArtPIPPBP(string vcpName, Func<IntPtr, uint, bool> setter,
            GetVcpValueDelegate getter, uint expectedValue, out bool isReadSuccess, out uint lastRead)
        {
            // Outputs are set up front so they are assigned even if the loop never runs. On
            // failure they carry the last verify's read status and value.
            isReadSuccess = false;
            lastRead = 0;

            // Each attempt rewrites and then runs a full verify, so the worst case is three writes
            // and nine reads.
            for (int attempt = 1; attempt <= ProArtPIPPBPApplyRetryCount; attempt++)
            {
                // Settle first, writing right after the previous VCP write may not take effect
                if (attempt > 1)
                {
                    Thread.Sleep(ProArtPIPPBPApplyRetryDelayMs);
                }

                // A write reporting failure still gets a read-back, and a write reporting success
                // still fails unless the read-back matches; writeSuccess is only logged.
                bool writeSuccess = setter(hMonitor, expectedValue);
                Log.Information("[DisplayWidgetCenter::ApplyProArtPIPPBP] Write {VCP}. Monitor: {Monitor}, Attempt: {Attempt}/{MaxAttempts}, Value: 0x{Value:X4}, Success: {Success}",
                    vcpName, hMonitor, attempt, ProArtPIPPBPApplyRetryCount, expectedValue, writeSuccess);

                if (VerifyProArtPIPPBPWrite(vcpName, getter, expectedValue, out isReadSuccess, out lastRead))
                {
                    return true;
                }
            }

            Log.Warning("[DisplayWidgetCenter::ApplyProArtPIPPBP] {VCP} was not applied after {MaxAttempts} attempts. Monitor: {Monitor}, Expected: 0x{Expected:X4}, ReadSuccess: {ReadSuccess}, Actual: 0x{Actual:X4}",
                vcpName, ProArtPIPPBPApplyRetryCount, hMonitor, expectedValue, isReadSuccess, lastRead);
            // Callers treat false together with a successful read as "the monitor holds a
            // different value" and copy lastRead back into the page fields.
            return false;
        }

        // Apply PIP/PBP for ProArt monitors, 0xF4 last
        private void ApplyProArtPIPPBP(int source1Value, int colorValue)
        {
            // Map style to the monitor VCP value of 0xF4
            uint a5vcpMode = StyleToVcpMode(PIPPBPMode);
            // Styles 1 to 4 are the PIP layouts; only they get the 0xF7 size write below.
            bool isPIPStyle = PIPPBPMode >= 1u && PIPPBPMode <= 4u;
            Log.Debug("[DisplayWidgetCenter::ApplyProArtPIPPBP] VCP Mode: " + a5vcpMode.ToString() +
                " PIPPBPSource3: " + PIPPBPSource3.ToString() + " PIPSize: " + PIPSize.ToString());
            Log.Information("[DisplayWidgetCenter::ApplyProArtPIPPBP] Apply start. Monitor: {Monitor}, Style: {Style}, VcpMode: 0x{VcpMode:X2}, Source1Value: 0x{Source1:X4}, ColorValue: 0x{Color:X4}, Source3: 0x{Source3:X2}, Source4: 0x{Source4:X2}, PIPSize: {PIPSize}, Source2Backup: 0x{Backup2:X4}, SizeSoundBackup: 0x{BackupSize:X4}",
                hMonitor, PIPPBPMode, a5vcpMode, source1Value, colorValue,
                PIPPBPSource3, PIPPBPSource4, PIPSize, PIPPBPSource2Backup, PIPSizeSoundBackup);

            // 0xF5 Input Source 1 register (PiP Source Input)
            bool readSuccess;
            uint lastRead;
            // source1Value is the packed Source2<<8|Source1 value. If verification fails but the
            // read worked, the fields are split back out, so 0x0F11 gives Source1 0x11 and Source2
            // 0x0F. If the read failed, the fields are left as chosen.
            if (!WriteAndVerifyProArtPIPPBP("0xF5 Input Source 1",
                vcpAPI.SetPIPPBPSource, vcpAPI.GetPIPPBPSource,
                (uint)source1Value, out readSuccess, out lastRead) && readSuccess)
            {
                // Keep the UI synced to the monitor when 0xF5 was staged with a different value
                PIPPBPSource1 = (int)(lastRead & 0xFF);
                PIPPBPSource2 = (int)((lastRead >> 8) & 0xFF);
                Log.Warning("[DisplayWidgetCenter::ApplyProArtPIPPBP] Staged 0xF5 synced to the monitor. Source1: 0x{Source1:X2}, Source2: 0x{Source2:X2}",
                    PIPPBPSource1, PIPPBPSource2);
            }

            // 0xF6 Input Source 2, staged only for the layouts that use it
            if (a5vcpMode == 9 && PIPPBPSource3 != 0)
            {
                Thread.Sleep(ProArtPIPPBPApplyRetryDelayMs);
                // For mode 9 the new source goes in the high byte and the low byte is kept from
                // the backup: Source3 0x0F with backup 0x1234 gives 0x0F34.
                uint setValue = (uint)(PIPPBPSource3 << 8) | (PIPPBPSource2Backup & 0xFF);
                if (!WriteAndVerifyProArtPIPPBP("0xF6 Input Source 2",
                    vcpAPI.SetPIPPBPSource2, vcpAPI.GetPIPPBPSource2,
                    setValue, out readSuccess, out lastRead) && readSuccess)
                {
                    PIPPBPSource3 = (int)((lastRead >> 8) & 0xFF);
                    PIPPBPSource2Backup = lastRead & 0xFFFF;
                    Log.Warning("[DisplayWidgetCenter::ApplyProArtPIPPBP] Staged 0xF6 synced to the monitor. Source3: 0x{Source3:X2}",
                        PIPPBPSource3);
                }
            }
            else if (a5vcpMode == ProArtPBPx3Left2Right1 && PIPPBPSource3 != 0)
            {
                // PBP 3 x 3 Left 2 Right 1
                Thread.Sleep(ProArtPIPPBPApplyRetryDelayMs);
                // For this layout the halves are swapped: the high byte of the backup is kept and
                // Source3 fills the low byte, so backup 0x1234 with Source3 0x0F gives 0x120F.
                uint setValue = (PIPPBPSource2Backup & 0xFF00) | (uint)(PIPPBPSource3 & 0xFF);
                if (!WriteAndVerifyProArtPIPPBP("0xF6 Input Source 2",
                    vcpAPI.SetPIPPBPSource2, vcpAPI.GetPIPPBPSource2,
                    setValue, out readSuccess, out lastRead) && readSuccess)
                {
                    PIPPBPSource3 = (int)(lastRead & 0xFF);
                    PIPPBPSource2Backup = lastRead & 0xFFFF;
                    Log.Warning("[DisplayWidgetCenter::ApplyProArtPIPPBP] Staged 0xF6 synced to the monitor. Source3: 0x{Source3:X2}",
                        PIPPBPSource3);
                }
            }
            else if (a5vcpMode == 8)
            {
                Thread.Sleep(ProArtPIPPBPApplyRetryDelayMs);
                // For mode 8, Source4 is the high byte and Source3 the low byte. Unlike the two
                // branches above, this write is sent even when PIPPBPSource3 is 0.
                uint setValue = (uint)(PIPPBPSource4 << 8 | (PIPPBPSource3 & 0xFF));
                if (!WriteAndVerifyProArtPIPPBP("0xF6 Input Source 2",
                    vcpAPI.SetPIPPBPSource2, vcpAPI.GetPIPPBPSource2,
                    setValue, out readSuccess, out lastRead) && readSuccess)
                {
                    PIPPBPSource3 = (int)(lastRead & 0xFF);
                    PIPPBPSource4 = (int)((lastRead >> 8) & 0xFF);
                    Log.Warning("[DisplayWidgetCenter::ApplyProArtPIPPBP] Staged 0xF6 synced to the monitor. Source3: 0x{Source3:X2}, Source4: 0x{Source4:X2}",
                        PIPPBPSource3, PIPPBPSource4);
                }
            }

            // Optional ProArt VCP extension of 0xF4, write before 0xF4
            // Picture preset for Main / Sub(s)
            Thread.Sleep(ProArtPIPPBPApplyRetryDelayMs);
            // The preset value is written for every ProArt style, using the packed
            // GVMode2<<8|GVMode1; on a mismatch both GV modes are taken from the monitor.
            if (!WriteAndVerifyProArtPIPPBP("0xF8 Preset (Color Setting)",
                vcpAPI.SetProArtPIPPBPColorSetting, vcpAPI.GetProArtPIPPBPColorSetting,
                (uint)colorValue, out readSuccess, out lastRead) && readSuccess)
            {
                GVMode1 = (int)(lastRead & 0xFF);
                GVMode2 = (int)((lastRead >> 8) & 0xFF);
                Log.Warning("[DisplayWidgetCenter::ApplyProArtPIPPBP] Staged 0xF8 synced to the monitor. Preset1: 0x{Preset1:X2}, Preset2: 0x{Preset2:X2}",
                    GVMode1, GVMode2);
            }

            // PIP size, low byte of 0xF7 PIP Size Sound Output Setting, affects PIP only
            if (isPIPStyle && PIPSize >= 1 && PIPSize <= 3)
            {
                Thread.Sleep(ProArtPIPPBPApplyRetryDelayMs);
                // High byte of 0xF7 is PIP Sound Output, keep the backup, sizes 1-3
                uint setValue = (PIPSizeSoundBackup & 0xFF00) | PIPSize;
                if (!WriteAndVerifyProArtPIPPBP("0xF7 PIP Size",
                    vcpAPI.SetPIPPBPSizeAndSound, vcpAPI.GetPIPPBPSizeAndSound,
                    setValue, out readSuccess, out lastRead) && readSuccess)
                {
                    // The whole read-back becomes the new backup, but PIPSize is updated only when
                    // the low byte is a valid size from 1 to 3.
                    PIPSizeSoundBackup = lastRead & 0xFFFF;
                    if ((lastRead & 0xFF) >= 1 && (lastRead & 0xFF) <= 3)
                    {
                        PIPSize = lastRead & 0xFF;
                    }
                    Log.Warning("[DisplayWidgetCenter::ApplyProArtPIPPBP] Staged 0xF7 synced to the monitor. PIPSize: {PIPSize}",
                        PIPSize);
                }
            }

            // Last, activate PIP / PBP layout
            Thread.Sleep(1000);
            // Only the write result is retried here; there is no read-back. All pauses in this
            // method run on the calling thread, at least 1.5 s in total, plus 500 ms for each
            // optional stage.
            bool activateSuccess = false;
            for (int attempt = 1; attempt <= ProArtPIPPBPApplyRetryCount; attempt++)
            {
                if (attempt > 1)
                {
                    Thread.Sleep(ProArtPIPPBPApplyRetryDelayMs);
                }
                activateSuccess = vcpAPI.SetPxPMode(hMonitor, a5vcpMode);
                Log.Information("[DisplayWidgetCenter::ApplyProArtPIPPBP] Write 0xF4 (a successful write cannot be verified, the hot plug follows it). Monitor: {Monitor}, Attempt: {Attempt}/{MaxAttempts}, Value: 0x{Value:X4}, Success: {Success}",
                    hMonitor, attempt, ProArtPIPPBPApplyRetryCount, a5vcpMode, activateSuccess);
                if (activateSuccess)
                {
                    break;
                }
            }
            // When 0xF4 never succeeds, the remount flag is cleared because the layout did not
            // change, and LoadPIPPBP is called so the page shows what the monitor reports.
            if (!activateSuccess)
            {
                DisplayVariables.IsSetPBP = false;
                Log.Warning("[DisplayWidgetCenter::ApplyProArtPIPPBP] 0xF4 write failed after {MaxAttempts} attempts, UI is synced to the monitor. Monitor: {Monitor}, Value: 0x{Value:X4}",
                    ProArtPIPPBPApplyRetryCount, hMonitor, a5vcpMode);
                LoadPIPPBP();
            }
        }

        /// <summary>
        /// Used after an apply to send the drag manager mode 0 when no style is checked.
        /// </summary>
        private bool IsAnyPIPPBPStyleChecked()
        {
            return PIPPBPStyle1.IsChecked == true || PIPPBPStyle2.IsChecked == true ||
                   PIPPBPStyle3.IsChecked == true || PIPPBPStyle4.IsChecked == true ||
                   PIPPBPStyle5.IsChecked == true || PIPPBPStyle6.IsChecked == true ||
                   PIPPBPStyle7.IsChecked == true || PIPPBPStyle8.IsChecked == true;
        }

        /// <summary>
        /// The drag manager is created on first use and kept for later toggles. If Start fails, the
        /// box is unchecked again so the UI does not show drag as active.
        /// </summary>
        private void PIPDrag_Checked(object sender, RoutedEventArgs e)
        {
            if (pipDragManager == null)
            {
                pipDragManager = new PIPDragManager(this);
            }

            if (!pipDragManager.Start(hMonitor))
            {
                Log.Warning("[DisplayWidgetCenter::PIPDrag_Checked] PIPDragManager start failed.");
                PIPDragCB.IsChecked = false;
                return;
            }

            Log.Information(@"[DisplayWidgetCenter::PIPDrag_Checked] PIP Drag ON !");
        }

        private void PIPDrag_Unchecked(object sender, RoutedEventArgs e)
        {
            // Safe when drag was never started, because the manager may still be null.
            pipDragManager?.Stop();

            Log.Information(@"[DisplayWidgetCenter::PIPDrag_Unchecked] PIP Drag OFF !");
        }

        private void StopPIPDrag()
        {
            // Touches PIPDragCB, so calls from other threads are marshalled synchronously onto the
            // UI thread first.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(StopPIPDrag);
                return;
            }

            // If the box is checked, clearing it is left to raise PIPDrag_Unchecked, which does
            // the stop; Stop is called directly only when the box is already clear.
            if (PIPDragCB.IsChecked == true)
            {
                PIPDragCB.IsChecked = false;
                return;
            }

            pipDragManager?.Stop();
        }

        /// <summary>
        /// Only PIP modes 1 to 4 are accepted; any other value returns before any state changes.
        /// </summary>
        internal void OnPIPModeChangedByDrag(uint newMode)
        {
            switch (newMode)
            {
                case 1: PIPPBPStyle1.IsChecked = true; break;
                case 2: PIPPBPStyle2.IsChecked = true; break;
                case 3: PIPPBPStyle3.IsChecked = true; break;
                case 4: PIPPBPStyle4.IsChecked = true; break;
                default: return;
            }

            // Pre_PIPPBPMode is set to the same mode so the next apply does not count this as
            // leaving a PBP layout, and IsSetPBP is cleared to match.
            PIPPBPMode = newMode;
            Pre_PIPPBPMode = newMode;
            DisplayVariables.IsSetPBP = false;
            Log.Information("[DisplayWidgetCenter::OnPIPModeChangedByDrag] PIPPBPMode: " + newMode.ToString());
        }

        private void SendAllPIPPBPEvent()
        {
            // Reports the current mode as the event value, so 0 means PIP/PBP was turned off.
            AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "MultiScreen-PIP/PBP", PIPPBPMode.ToString(), "", 1);
        }

        private void KVMApply_Click(object sender, RoutedEventArgs e)
        {
            // All four modifier flags are cleared first, so an unchecked box always ends up false
            // rather than keeping an earlier value.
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
            // The flags are saved before SetKVMKeyGroup runs, so the stored config and the applied
            // key group come from the same values.
            userConfigClass.SaveUserVariablesToUserConfig();
            AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "MultiScreen-KVM", "", "", 1);
            SetKVMKeyGroup();
        }
    }
}
