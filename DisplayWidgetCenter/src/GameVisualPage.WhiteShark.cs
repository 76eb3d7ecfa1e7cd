/*
 * Applies display preset modes to monitors and keeps this page's WPF controls in step with them,
 * per product line. Each preset button's Checked handler closes the AI Visual layout if it is
 * active, maps the button to a series-specific mode number and cloud label, and reports the label.
 * It then does series-specific side work, such as turning HDR off or hiding sub-mode grids, and
 * hands the mode to SetBehaviorBySaveStatus. SetSplendidWithoutLoadMode writes a mode through
 * vcpAPI either to hMonitor or to every synced handle. The HDR helpers switch HDR state and show,
 * hide and lay out the HDR10, Dolby and ProArt sub-mode grids, with flags shared across handlers.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Serilog;

namespace DisplayWidgetCenter
{
    public partial class GameVisualPage : BasePage
    {
        /// <summary>
        /// 設定WhiteShark Mode
        /// 初值化不讀取模式
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        private async Task SetSplendidWithoutLoadMode(uint mode)
        {
            // Sends the mode for the current product line without reading the result back. When
            // mode sync is on and the handle list is non-empty, every handle in allModelPtrList
            // gets the same command, and PresentMonitor.Delay_Time is awaited after each write,
            // including the last. Otherwise only hMonitor is written, with no delay. A series with
            // no case here does nothing.
            switch (DeviceStatus.Series)
            {
                case ProductLine.Gaming:
                    {
                        Log.Information($"[DisplayWidgetCenter::SetSplendidSimple] ROG PresentMode: {mode}");
                        // On Gaming, mode 5 is not sent while HDR is enabled. Any other mode, or
                        // mode 5 with HDR off, is written. Example: mode 5 with IsEnableHDR true
                        // skips the whole block, so neither hMonitor nor any synced monitor
                        // changes.
                        if (mode != 5 || !DisplayVariables.IsEnableHDR)
                        {
                            // Sync needs both the flag and at least one handle. An empty list
                            // falls back to the single-monitor write below, even when sync is on.
                            if (isModeSyncEnable && allModelPtrList.Count > 0)
                            {
                                foreach (IntPtr ptr in allModelPtrList)
                                {
                                    vcpAPI.SetDisplayMode(ptr, mode, DeviceStatus.Series, DisplayVariables.IsSRGBCalibration);
                                    // The await spaces consecutive monitor writes by the
                                    // configured delay. N synced handles therefore take about N
                                    // times Delay_Time before the method completes.
                                    await Task.Delay(MainWindow.PresentMonitor.Delay_Time);
                                }
                            }
                            else
                            {
                                // Without sync only the page's current monitor handle is written,
                                // and no delay follows the write.
                                vcpAPI.SetDisplayMode(hMonitor, mode, DeviceStatus.Series, DisplayVariables.IsSRGBCalibration);
                            }
                        }
                    }
                    break;
                case ProductLine.MainStream:
                    {
                        Log.Information($"[DisplayWidgetCenter::SetSplendidMode] MainStream PresentMode: {mode}");
                        // MainStream skips mode 4 while HDR is on, which is a different guarded
                        // value from Gaming's 5.
                        if (mode != 4 || !DisplayVariables.IsEnableHDR)
                        {
                            // The NightModeName label is made visible before the command goes out,
                            // whether or not sync is on. This method never hides it when another
                            // mode is chosen.
                            if (mode == 6)
                            {
                                //Night View要顯示Log
                                Action act = () =>
                                {
                                    this.NightModeName.Visibility = Visibility.Visible;
                                };
                                // Dispatcher.Invoke runs the visibility change on the UI thread
                                // and blocks until it has run, so it works whichever thread
                                // reaches this point.
                                this.Dispatcher.Invoke(act);
                            }

                            if (isModeSyncEnable && allModelPtrList.Count > 0)
                            {
                                foreach (IntPtr ptr in allModelPtrList)
                                {
                                    vcpAPI.SetDisplayMode(ptr, mode, DeviceStatus.Series, DisplayVariables.IsSRGBCalibration);
                                    await Task.Delay(MainWindow.PresentMonitor.Delay_Time);
                                }
                            }
                            else
                            {
                                vcpAPI.SetDisplayMode(hMonitor, mode, DeviceStatus.Series, DisplayVariables.IsSRGBCalibration);
                            }
                        }
                    }
                    break;
                case ProductLine.Portable:
                    {
                        Log.Information($"[DisplayWidgetCenter::SetSplendidMode] Portable PresentMode: {mode}");
                        // Portable uses the same HDR guard as MainStream (mode 4) but has no Night
                        // View label step.
                        if (mode != 4 || !DisplayVariables.IsEnableHDR)
                        {
                            if (isModeSyncEnable && allModelPtrList.Count > 0)
                            {
                                foreach (IntPtr ptr in allModelPtrList)
                                {
                                    vcpAPI.SetDisplayMode(ptr, mode, DeviceStatus.Series, DisplayVariables.IsSRGBCalibration);
                                    await Task.Delay(MainWindow.PresentMonitor.Delay_Time);
                                }
                            }
                            else
                            {
                                vcpAPI.SetDisplayMode(hMonitor, mode, DeviceStatus.Series, DisplayVariables.IsSRGBCalibration);
                            }
                        }
                    }
                    break;
                case ProductLine.ProArt:
                    {
                        Log.Information($"[DisplayWidgetCenter::SetSplendidMode] ProArt PresentMode: {mode}");
                        // ProArt has no HDR guard, so the mode is written even while HDR is
                        // enabled.
                        if (isModeSyncEnable && allModelPtrList.Count > 0)
                        {
                            foreach (IntPtr ptr in allModelPtrList)
                            {
                                vcpAPI.SetDisplayMode(ptr, mode, DeviceStatus.Series, DisplayVariables.IsSRGBCalibration);
                                await Task.Delay(MainWindow.PresentMonitor.Delay_Time);
                            }
                        }
                        else
                        {
                            vcpAPI.SetDisplayMode(hMonitor, mode, DeviceStatus.Series, DisplayVariables.IsSRGBCalibration);
                        }
                    }
                    break;
                case ProductLine.Ace:
                    {
                        Log.Information($"[DisplayWidgetCenter::SetSplendidSimple] Ace PresentMode: {mode}");
                        // With sync on, Ace does not send mode as given. It merges mode into the
                        // value currently reported by hMonitor, and that merged value goes to
                        // every synced handle.
                        if (isModeSyncEnable && allModelPtrList.Count > 0)
                        {
                            uint currentMode = 0, delay = 0;
                            // currentMode starts at 0, so if this read leaves it unchanged the
                            // merged value carries a high byte of 0. The delay value read here is
                            // not used afterwards.
                            vcpAPI.GetDisplayMode(hMonitor, ref currentMode, ref delay, DeviceStatus.Series);

                            uint aceHighByte = currentMode & 0xFF00;
                            // Keeps bits 8–15 of the current mode and replaces the low byte with
                            // the low byte of mode, so any higher bits of mode are dropped.
                            // Example: currentMode 0x0305 and mode 0x12 give 0x0312, and mode
                            // 0x0112 gives the same 0x0312.
                            uint aceCombined = (aceHighByte | (mode & 0xFF));

                            foreach (IntPtr ptr in allModelPtrList)
                            {
                                // Each synced monitor ends with hMonitor's high byte, not its own,
                                // because the combined value was built from hMonitor's reading
                                // only.
                                vcpAPI.SetDisplayMode(ptr, aceCombined, DeviceStatus.Series, DisplayVariables.IsSRGBCalibration);
                                await Task.Delay(MainWindow.PresentMonitor.Delay_Time);
                            }
                        }
                        else
                        {
                            // Without sync, the Ace write is delegated to SetAceModeWithoutLoad.
                            // It is awaited, so this method does not complete before that write
                            // does.
                            await SetAceModeWithoutLoad(hMonitor, mode);
                        }
                    }
                    break;
            }
        }


        /// <summary>
        /// 讀檔行為集中統一，決定要進入特定模式或AI Visual特殊行為
        /// </summary>
        private void SetBehaviorBySaveStatus(uint mode)
        {
            // 99 acts as a marker for AI Visual rather than a mode to send: it switches the AI
            // Visual layout on and writes nothing here. Every other value, including the ProArt
            // HDR values, goes to SetSplendidMode.
            if (mode == 99)
            {
                SetAiVisualAndControlLayout(true);
            }
            else
            {
                SetSplendidMode(mode);
            }
        }
        /// <summary>
        /// WhiteShark設定後，上傳雲端
        /// </summary>
        /// <param name="mode"></param>
        private void SetGameVisualCloudEvent(string mode)
        {
            // Nothing is reported until the main window has finished loading and applying
            // settings, so mode changes made while settings are being restored are not counted.
            if (!mainWindow.IsLoadAndSet)
            {
                return;
            }
            //外部讀取模式的刷新行為直接返回，不紀錄至雲端
            if (isBypassSetModeCommand)
            {
                return;
            }

            // Each series reports under its own name and a category: GameVisual for Gaming and
            // Ace, Splendid for MainStream and Portable, and Preset for ProArt. The mode argument
            // is the label passed in by the handler, counted as 1 in a monthly bucket.
            switch (DeviceStatus.Series)
            {
                case ProductLine.Gaming:
                    AppEventManager.Instance.SendCountEvent(DateType.Month,
                        "Gaming", CloudEventName.CloudEventModelName,
                        "GameVisual", mode, "", 1);
                    break;

                case ProductLine.MainStream:
                    AppEventManager.Instance.SendCountEvent(DateType.Month,
                        "MainStream", CloudEventName.CloudEventModelName,
                        "Splendid", mode, "", 1);
                    break;

                case ProductLine.Portable:
                    AppEventManager.Instance.SendCountEvent(DateType.Month,
                        "Portable", CloudEventName.CloudEventModelName,
                        "Splendid", mode, "", 1);
                    break;

                case ProductLine.ProArt:
                    AppEventManager.Instance.SendCountEvent(DateType.Month,
                        "ProArt", CloudEventName.CloudEventModelName,
                        "Preset", mode, "", 1);
                    break;
                case ProductLine.Ace:
                    AppEventManager.Instance.SendCountEvent(DateType.Month,
                        "Ace", CloudEventName.CloudEventModelName,
                        "GameVisual", mode, "", 1);
                    break;
            }

            //紀錄GV=0/ACE的雲端

            if (isAION)
            {
                // isAION is cleared on every series once this point is reached, so the AI Visual
                // OFF event is sent at most once each time the flag is raised, and only for Gaming
                // or Ace. The early returns above leave the flag set, so the next call that gets
                // past them reports it.
                isAION = false;
                if (DeviceStatus.Series == ProductLine.Gaming || DeviceStatus.Series == ProductLine.Ace)
                    AppEventManager.Instance.SendCountEvent(DateType.Month,
                CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName,
                "AI Visual", "OFF", "", 1);
            }
        }


        /// <summary>
        /// 通用Backup項目
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BackUp_Checked(object sender, RoutedEventArgs e)
        {

        }

        //Gaming User
        private void User_Checked(object sender, RoutedEventArgs e)
        {
            // Every preset handler starts this way: choosing a fixed mode leaves AI Visual, so the
            // AI layout is closed before the new mode is picked and applied.
            if (isAIModeEnable)
            {
                SetAiVisualAndControlLayout(false);
            }

            uint mode = 0;
            // The same button stands for different modes per series: 4 on Gaming and Ace, 6 with
            // the NightView label on MainStream, and 22 on ProArt. Cloud labels follow each
            // series' own naming, and each label is sent before the mode is applied.
            switch (DeviceStatus.Series)
            {
                case ProductLine.Gaming:
                    mode = 4;
                    SetGameVisualCloudEvent("User");
                    break;
                case ProductLine.MainStream:
                    mode = 6;
                    SetGameVisualCloudEvent("NightView");
                    break;
                case ProductLine.Portable:
                    {
                        // Portable picks mode 9 only when the capability table exists, reports no
                        // support for index 06 and reports support for index 09. A null table or
                        // any other combination gives mode 6. Example: Index06 false and Index09
                        // true give 9 with the User label, while Index06 true gives 6 with
                        // NightView.
                        if (DisplayVariables.SplendidMode != null && DisplayVariables.SplendidMode.Index06 == false && DisplayVariables.SplendidMode.Index09 == true)
                        {
                            mode = 9;
                            SetGameVisualCloudEvent("User");
                        }
                        else
                        {
                            mode = 6;
                            SetGameVisualCloudEvent("NightView");
                        }
                    }
                    break;
                case ProductLine.ProArt:
                    mode = 22;
                    SetGameVisualCloudEvent("UserMode1");
                    // On ProArt, a fixed preset first turns HDR off if the page's HDR flag is set.
                    // It then closes the DCI-P3 sub-mode grid on monitors with several P3 modes,
                    // so neither HDR nor a P3 sub-mode stays active under the new preset.
                    if (isProArtHDREnable)
                    {
                        SetHDREnable(false);
                    }
                    if (DisplayVariables.IsSupportMultiP3)
                    {
                        SetProArtDCIP3SubModeStatus(false);
                    }
                    break;
                case ProductLine.Ace:
                    mode = 4;
                    SetGameVisualCloudEvent("User1");
                    // Ace user presets call LoadELMB before the mode is applied, as do MOBA and
                    // the FPS1–FPS3 presets.
                    LoadELMB();
                    break;
            }
            // By this point the cloud event and the series side steps are done; the mode itself is
            // applied last.
            SetBehaviorBySaveStatus(mode);
        }

        //Gaming User2
        private void User2_Checked(object sender, RoutedEventArgs e)
        {
            if (isAIModeEnable)
            {
                SetAiVisualAndControlLayout(false);
            }

            // Only Ace and ProArt have cases here. On Gaming, MainStream or Portable, mode stays
            // 0, no cloud event is sent, and 0 is still passed to SetBehaviorBySaveStatus.
            uint mode = 0;
            switch (DeviceStatus.Series)
            {
                case ProductLine.Ace:
                    // Ace's second and third user presets map to 18 and 19, and ProArt's map to 23
                    // and 30.
                    mode = 18;
                    SetGameVisualCloudEvent("User2");
                    LoadELMB();
                    break;
                case ProductLine.ProArt:
                    mode = 23;
                    SetGameVisualCloudEvent("UserMode2");
                    if (isProArtHDREnable)
                    {
                        SetHDREnable(false);
                    }
                    if (DisplayVariables.IsSupportMultiP3)
                    {
                        SetProArtDCIP3SubModeStatus(false);
                    }
                    break;
            }
            SetBehaviorBySaveStatus(mode);
        }

        //Gaming User3
        private void User3_Checked(object sender, RoutedEventArgs e)
        {
            if (isAIModeEnable)
            {
                SetAiVisualAndControlLayout(false);
            }

            uint mode = 0;
            switch (DeviceStatus.Series)
            {
                case ProductLine.Ace:
                    mode = 19;
                    SetGameVisualCloudEvent("User3");
                    LoadELMB();
                    break;
                case ProductLine.ProArt:
                    mode = 30;
                    SetGameVisualCloudEvent("UserMode3");
                    if (isProArtHDREnable)
                    {
                        SetHDREnable(false);
                    }
                    if (DisplayVariables.IsSupportMultiP3)
                    {
                        SetProArtDCIP3SubModeStatus(false);
                    }
                    break;
            }
            SetBehaviorBySaveStatus(mode);
        }

        /// Gaming Racing
        private void RACING_Checked(object sender, RoutedEventArgs e)
        {
            if (isAIModeEnable)
            {
                SetAiVisualAndControlLayout(false);
            }

            uint mode = 0;
            bool isSetCommand = false;

            switch (DeviceStatus.Series)
            {
                case ProductLine.Gaming:
                    // Racing maps to 5 on Gaming, MainStream and Portable, with the Game label on
                    // the latter two. Ace has no case, so mode stays 0.
                    mode = 5;
                    SetGameVisualCloudEvent("Racing");
                    break;
                case ProductLine.MainStream:
                    mode = 5;
                    SetGameVisualCloudEvent("Game");
                    break;
                case ProductLine.Portable:
                    mode = 5;
                    SetGameVisualCloudEvent("Game");
                    break;
                case ProductLine.ProArt:
                    mode = 10; //DCIP3模式
                    SetGameVisualCloudEvent("DCI-P3");
                    if (isProArtHDREnable)
                    {
                        SetHDREnable(false);
                    }
                    // This ProArt DCI-P3 preset hides the DCI-P3 sub-mode grid without the
                    // IsSupportMultiP3 check that the other ProArt presets use.
                    SetProArtDCIP3SubModeStatus(false);
                    break;
            }
            if (!isSetCommand)
            {
                SetBehaviorBySaveStatus(mode);
            }
        }

        //Gaming RTS
        private void RTS_Checked(object sender, RoutedEventArgs e)
        {
            if (isAIModeEnable)
            {
                SetAiVisualAndControlLayout(false);
            }

            uint mode = 0;
            switch (DeviceStatus.Series)
            {
                // RTS maps to 6 on Gaming and to 4 on MainStream and Portable. ProArt reuses the
                // button for mode 1 with the Native label.
                case ProductLine.Gaming:
                    mode = 6;
                    SetGameVisualCloudEvent("RTS/RPG");
                    break;
                case ProductLine.MainStream:
                    mode = 4;
                    SetGameVisualCloudEvent("Standard");
                    break;
                case ProductLine.Portable:
                    mode = 4;
                    SetGameVisualCloudEvent("Standard");
                    break;
                case ProductLine.ProArt:
                    mode = 1;
                    SetGameVisualCloudEvent("Native");
                    if (isProArtHDREnable)
                    {
                        SetHDREnable(false);
                    }
                    if (DisplayVariables.IsSupportMultiP3)
                    {
                        SetProArtDCIP3SubModeStatus(false);
                    }
                    break;
            }
            SetBehaviorBySaveStatus(mode);
        }

        //Gaming FPS
        private void FPS_Checked(object sender, RoutedEventArgs e)
        {
            if (isAIModeEnable)
            {
                SetAiVisualAndControlLayout(false);
            }

            uint mode = 0;
            switch (DeviceStatus.Series)
            {
                // FPS uses 7 on Gaming, MainStream and Portable, while ProArt maps the button to 5
                // with the sRGB label.
                case ProductLine.Gaming:
                    mode = 7;
                    SetGameVisualCloudEvent("FPS");
                    break;
                case ProductLine.MainStream:
                    mode = 7;
                    SetGameVisualCloudEvent("Reading");
                    break;
                case ProductLine.Portable:
                    mode = 7;
                    SetGameVisualCloudEvent("Reading");
                    break;
                case ProductLine.ProArt:
                    mode = 5;
                    SetGameVisualCloudEvent("sRGB");
                    if (isProArtHDREnable)
                    {
                        SetHDREnable(false);
                    }
                    if (DisplayVariables.IsSupportMultiP3)
                    {
                        SetProArtDCIP3SubModeStatus(false);
                    }
                    break;
            }
            SetBehaviorBySaveStatus(mode);
        }

        //Gaming FPS1
        private void FPS1_Checked(object sender, RoutedEventArgs e)
        {
            if (isAIModeEnable)
            {
                SetAiVisualAndControlLayout(false);
            }

            // FPS1 has no series switch: on whatever series is active, it always sends 11 with the
            // FPS1 label and calls LoadELMB. FPS2 and FPS3 below follow the same pattern with 12
            // and 13.
            uint mode = 0;
            mode = 11;
            SetGameVisualCloudEvent("FPS1");
            LoadELMB();
            SetBehaviorBySaveStatus(mode);
        }

        //Gaming FPS2
        private void FPS2_Checked(object sender, RoutedEventArgs e)
        {
            if (isAIModeEnable)
            {
                SetAiVisualAndControlLayout(false);
            }

            uint mode = 0;
            mode = 12;
            SetGameVisualCloudEvent("FPS2");
            LoadELMB();
            SetBehaviorBySaveStatus(mode);
        }

        //Gaming FPS3
        private void FPS3_Checked(object sender, RoutedEventArgs e)
        {
            if (isAIModeEnable)
            {
                SetAiVisualAndControlLayout(false);
            }

            uint mode = 0;
            mode = 13;
            SetGameVisualCloudEvent("FPS3");
            LoadELMB();
            SetBehaviorBySaveStatus(mode);
        }




        //Gaming Cinema
        private void Cinema_Checked(object sender, RoutedEventArgs e)
        {
            if (isAIModeEnable)
            {
                SetAiVisualAndControlLayout(false);
            }

            uint mode = 0;
            switch (DeviceStatus.Series)
            {
                // Cinema is mode 1 on Gaming, MainStream and Portable. ProArt maps the same button
                // to 8.
                case ProductLine.Gaming:
                    mode = 1;
                    SetGameVisualCloudEvent("Cinema");
                    break;
                case ProductLine.MainStream:
                    mode = 1;
                    SetGameVisualCloudEvent("Theater");
                    break;
                case ProductLine.Portable:
                    mode = 1;
                    SetGameVisualCloudEvent("Theater");
                    break;
                case ProductLine.ProArt:
                    mode = 8;
                    SetGameVisualCloudEvent("Adobe RGB");
                    if (isProArtHDREnable)
                    {
                        SetHDREnable(false);
                    }
                    if (DisplayVariables.IsSupportMultiP3)
                    {
                        SetProArtDCIP3SubModeStatus(false);
                    }
                    break;
            }
            SetBehaviorBySaveStatus(mode);
        }

        //Gaming Scenery
        private void Scenery_Checked(object sender, RoutedEventArgs e)
        {
            if (isAIModeEnable)
            {
                SetAiVisualAndControlLayout(false);
            }

            uint mode = 0;
            switch (DeviceStatus.Series)
            {
                // Scenery is mode 2 with the same label on Gaming, MainStream and Portable. ProArt
                // maps it to 9 with the BT.2020 label.
                case ProductLine.Gaming:
                    mode = 2;
                    SetGameVisualCloudEvent("Scenery");
                    break;
                case ProductLine.MainStream:
                    mode = 2;
                    SetGameVisualCloudEvent("Scenery");
                    break;
                case ProductLine.Portable:
                    mode = 2;
                    SetGameVisualCloudEvent("Scenery");
                    break;
                case ProductLine.ProArt:
                    mode = 9;
                    SetGameVisualCloudEvent("BT.2020");
                    if (isProArtHDREnable)
                    {
                        SetHDREnable(false);
                    }
                    if (DisplayVariables.IsSupportMultiP3)
                    {
                        SetProArtDCIP3SubModeStatus(false);
                    }
                    break;
            }
            SetBehaviorBySaveStatus(mode);
        }

        //Gaming sRGB
        private void SRGB_Checked(object sender, RoutedEventArgs e)
        {
            if (isAIModeEnable)
            {
                SetAiVisualAndControlLayout(false);
            }

            uint mode = 0;
            switch (DeviceStatus.Series)
            {
                case ProductLine.Gaming:
                    mode = 3;
                    SetGameVisualCloudEvent("sRGB");
                    break;
                case ProductLine.MainStream:
                    mode = 3;
                    SetGameVisualCloudEvent("sRGB");
                    break;
                case ProductLine.Portable:
                    mode = 3;
                    SetGameVisualCloudEvent("sRGB");
                    break;
                // On Ace, sRGB turns the ELMB controls off instead of loading them. IsELMBBinary
                // decides which of the two ELMB control groups is disabled.
                case ProductLine.Ace:
                    mode = 10;
                    SetGameVisualCloudEvent("sRGB");
                    if (DisplayVariables.IsELMBBinary == true)
                    {
                        SetELMBCBGroup(false);
                    }
                    else
                    {
                        SetELMBGroup(false);
                    }
                    break;
                case ProductLine.ProArt:
                    // ProArt reuses this button for mode 11 with the DICOM label, applying the
                    // same HDR and P3 cleanup as its other fixed presets.
                    mode = 11;
                    SetGameVisualCloudEvent("DICOM");
                    if (isProArtHDREnable)
                    {
                        SetHDREnable(false);
                    }
                    if (DisplayVariables.IsSupportMultiP3)
                    {
                        SetProArtDCIP3SubModeStatus(false);
                    }
                    break;
            }
            SetBehaviorBySaveStatus(mode);
        }

        //Gaming MOBA
        private void MOBA_Checked(object sender, RoutedEventArgs e)
        {
            if (isAIModeEnable)
            {
                SetAiVisualAndControlLayout(false);
            }

            uint mode = 0;
            switch (DeviceStatus.Series)
            {
                case ProductLine.Gaming:
                    mode = 8;
                    SetGameVisualCloudEvent("MOBA");
                    break;
                case ProductLine.MainStream:
                    mode = 8;
                    SetGameVisualCloudEvent("Darkroom");
                    break;
                case ProductLine.Portable:
                    mode = 8;
                    SetGameVisualCloudEvent("Darkroom");
                    break;
                // Ace MOBA uses mode 8, the same number as the other non-ProArt series, and also
                // calls LoadELMB.
                case ProductLine.Ace:
                    mode = 8;
                    SetGameVisualCloudEvent("MOBA");
                    LoadELMB();
                    break;
                case ProductLine.ProArt:
                    mode = 14;
                    SetGameVisualCloudEvent("Rec.709");
                    if (isProArtHDREnable)
                    {
                        SetHDREnable(false);
                    }
                    if (DisplayVariables.IsSupportMultiP3)
                    {
                        SetProArtDCIP3SubModeStatus(false);
                    }
                    break;
            }
            SetBehaviorBySaveStatus(mode);
        }

        //ProArt HDR

        /// <summary>
        /// Enable or Disable the HDR Status
        /// </summary>
        /// <param name="isEnable"></param>
        private void SetHDREnable(bool isEnable)
        {
            // Enabling takes one of two paths. Monitors flagged IsProArtWithoutVSeries get an HDR
            // preview command sent to hMonitor. Others switch HDR for DeviceStatus.DeviceName
            // through getHDRInfo, but only while IsEnableHDR is false, so a second enable does not
            // send it again.
            if (isEnable)
            {
                if (DisplayVariables.IsProArtWithoutVSeries)
                {
                    vcpAPI.SetHDRPreview(hMonitor, 1);
                }
                else
                {
                    if (!DisplayVariables.IsEnableHDR)
                    {
                        getHDRInfo.SetDeviceHDRStatus(1, DeviceStatus.DeviceName);
                    }
                    DisplayVariables.IsEnableHDR = true;
                }

                // isProArtHDREnable becomes true on both paths, but IsEnableHDR is set only on the
                // non-preview path.
                isProArtHDREnable = true;

            }
            else
            {
                // Disabling sends a command only on the non-preview path, and only when HDR is
                // recorded as on; the preview path just clears the flags. Both flags are cleared
                // on every disable call.
                if (!DisplayVariables.IsProArtWithoutVSeries)
                {
                    //HDR開啟時 Enable the HDR Status為啟用狀態
                    if (DisplayVariables.IsEnableHDR)
                    {
                        getHDRInfo.SetDeviceHDRStatus(0, DeviceStatus.DeviceName);
                    }
                }

                isProArtHDREnable = false;
                DisplayVariables.IsEnableHDR = false;
            }
        }

        private void SetHDR10SubModeGrid(bool isEnable)
        {
            // Shows the HDR10 sub-mode grid in place of the mode name. The HDR10 and Dolby grids
            // are kept mutually exclusive, so showing one hides the other, and the RACING and HDR
            // name labels are hidden only if they are currently visible.
            if (isEnable == true)
            {
                this.HDR10SubModeGrid.Visibility = Visibility.Visible;
                this.HDRDolbySubModeGrid.Visibility = Visibility.Hidden;

                //將原有名稱顯示在Grid左上方的TextBlock中，並消除原始Grid
                this.ModeNameGrid.Visibility = Visibility.Hidden;
                if (this.RACINGModeName.Visibility == Visibility.Visible)
                {
                    this.RACINGModeName.Visibility = Visibility.Hidden;
                }
                if (this.HDRModeName.Visibility == Visibility.Visible)
                {
                    this.HDRModeName.Visibility = Visibility.Hidden;
                }

            }
            else
            {
                this.HDR10SubModeGrid.Visibility = Visibility.Hidden;
                // ModeNameGrid comes back only when both sub-mode grids are hidden. HDR10 was
                // hidden just above, so this effectively tests the Dolby grid. Example: closing
                // HDR10 while Dolby is visible leaves ModeNameGrid hidden.
                if (this.HDR10SubModeGrid.Visibility == Visibility.Hidden && this.HDRDolbySubModeGrid.Visibility == Visibility.Hidden)
                {
                    this.ModeNameGrid.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Mirrors SetHDR10SubModeGrid for the Dolby grid, with the same mutual exclusion and the
        /// same rule for bringing ModeNameGrid back.
        /// </summary>
        private void SetHDRDolbySubModeGrid(bool isEnable)
        {
            if (isEnable == true)
            {
                this.HDRDolbySubModeGrid.Visibility = Visibility.Visible;
                this.HDR10SubModeGrid.Visibility = Visibility.Hidden;


                //將原有名稱顯示在Grid左上方的TextBlock中，並消除原始Grid
                this.ModeNameGrid.Visibility = Visibility.Hidden;
                if (this.RACINGModeName.Visibility == Visibility.Visible)
                {
                    this.RACINGModeName.Visibility = Visibility.Hidden;
                }
                if (this.HDRModeName.Visibility == Visibility.Visible)
                {
                    this.HDRModeName.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                this.HDRDolbySubModeGrid.Visibility = Visibility.Hidden;
                if (this.HDR10SubModeGrid.Visibility == Visibility.Hidden && this.HDRDolbySubModeGrid.Visibility == Visibility.Hidden)
                {
                    this.ModeNameGrid.Visibility = Visibility.Visible;
                }

            }
        }

        /// <summary>
        /// Lays out the HDR10 sub-mode buttons from the capability flags. All six are hidden first.
        /// Each supported one is then shown in the next free slot, in the fixed order Cinema,
        /// Gaming, Console, 400, 500, 600, with a left margin of 123 times the slot index. Example:
        /// if only Gaming and HDR400 are supported, Gaming sits at 0 and HDR400 at 123, with no
        /// gap.
        /// </summary>
        private void SetHDR10SubModePosition()
        {
            //先決定模式數量
            int adjustIndex = 0;

            //先全部設到Hidden
            HDRCinema.Visibility = Visibility.Hidden;
            HDRGaming.Visibility = Visibility.Hidden;
            HDRConsole.Visibility = Visibility.Hidden;
            HDR400.Visibility = Visibility.Hidden;
            HDR500.Visibility = Visibility.Hidden;
            HDR600.Visibility = Visibility.Hidden;

            //各別依序排列右邊的按鈕
            if (DisplayVariables.IsSupportCinemaHDR == true)
            {
                this.HDRCinema.Visibility = Visibility.Visible;
                this.HDRCinema.Margin = new Thickness(adjustIndex * 123, 0, 0, 0);
                adjustIndex++;
            }
            if (DisplayVariables.IsSupportGamingHDR == true)
            {
                this.HDRGaming.Visibility = Visibility.Visible;
                this.HDRGaming.Margin = new Thickness(adjustIndex * 123, 0, 0, 0);
                adjustIndex++;
            }
            if (DisplayVariables.IsSupportConsoleHDR == true)
            {
                this.HDRConsole.Visibility = Visibility.Visible;
                this.HDRConsole.Margin = new Thickness(adjustIndex * 123, 0, 0, 0);
                adjustIndex++;
            }
            if (DisplayVariables.IsSupportHDR400 == true)
            {
                this.HDR400.Visibility = Visibility.Visible;
                this.HDR400.Margin = new Thickness(adjustIndex * 123, 0, 0, 0);
                adjustIndex++;
            }
            if (DisplayVariables.IsSupportHDR500 == true)
            {
                this.HDR500.Visibility = Visibility.Visible;
                this.HDR500.Margin = new Thickness(adjustIndex * 123, 0, 0, 0);
                adjustIndex++;
            }
            if (DisplayVariables.IsSupportHDR600 == true)
            {
                this.HDR600.Visibility = Visibility.Visible;
                this.HDR600.Margin = new Thickness(adjustIndex * 123, 0, 0, 0);
                adjustIndex++;
            }
        }
        /// <summary>
        /// Uses the same slot layout for the Dolby buttons, with a step of 124. Bright and Dark are
        /// marked supported just below, so they always take slots 0 and 124. Gaming and Software,
        /// when supported, follow at 248 and 372.
        /// </summary>
        private void SetHDRDolbySubModePosition()
        {
            //先決定模式數量
            int adjustIndex = 0;

            //先全部設到Hidden
            DolbyBright.Visibility = Visibility.Hidden;
            DolbyDark.Visibility = Visibility.Hidden;
            DolbyGaming.Visibility = Visibility.Hidden;
            DolbySoftware.Visibility = Visibility.Hidden;

            //暫時強制開啟
            DisplayVariables.IsSupportDolbyHDRBright = true;
            DisplayVariables.IsSupportDolbyHDRDark = true;

            //各別依序排列右邊的按鈕
            if (DisplayVariables.IsSupportDolbyHDRBright == true)
            {
                this.DolbyBright.Visibility = Visibility.Visible;
                this.DolbyBright.Margin = new Thickness(adjustIndex * 124, 0, 0, 0);
                adjustIndex++;
            }
            if (DisplayVariables.IsSupportDolbyHDRDark == true)
            {
                this.DolbyDark.Visibility = Visibility.Visible;
                this.DolbyDark.Margin = new Thickness(adjustIndex * 124, 0, 0, 0);
                adjustIndex++;
            }
            if (DisplayVariables.IsSupportDolbyHDRGaming == true)
            {
                this.DolbyGaming.Visibility = Visibility.Visible;
                this.DolbyGaming.Margin = new Thickness(adjustIndex * 124, 0, 0, 0);
                adjustIndex++;
            }
            if (DisplayVariables.IsSupportDolbyHDRSoftware == true)
            {
                this.DolbySoftware.Visibility = Visibility.Visible;
                this.DolbySoftware.Margin = new Thickness(adjustIndex * 124, 0, 0, 0);
                adjustIndex++;
            }
        }

        /// <summary>
        /// Toggles the ProArt HDR sub-mode grid directly, without a dispatcher, so callers must
        /// already be on the UI thread.
        /// </summary>
        private void SetProArtHDRSubModeStatus(bool isEnable)
        {
            if (isEnable == true)
            {
                this.ProArtHDRSubModeGrid.Visibility = Visibility.Visible;
            }
            else
            {
                this.ProArtHDRSubModeGrid.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Unlike SetProArtHDRSubModeStatus, this wraps the change in Dispatcher.Invoke, so it can
        /// be called from any thread and returns only after the UI update has run.
        /// </summary>
        private void SetProArtDCIP3SubModeStatus(bool isEnable)
        {
            Action act = () =>
            {
                if (isEnable == true)
                {
                    this.ProArtDCIP3SubModeGrid.Visibility = Visibility.Visible;
                    // Showing the DCI-P3 grid hides the ProArt HDR grid only when that grid's
                    // Visibility equals the page's own Visibility. When the two differ, the HDR
                    // grid is left as it is.
                    if (this.ProArtHDRSubModeGrid.Visibility == this.Visibility)
                    {
                        this.ProArtHDRSubModeGrid.Visibility = Visibility.Hidden;
                    }
                }
                else
                {
                    this.ProArtDCIP3SubModeGrid.Visibility = Visibility.Hidden;
                }

            };
            this.Dispatcher.Invoke(act);
        }

        /// <summary>
        /// Returns at once when several P3 modes are not supported. Past that point SplendidMode is
        /// read without a null check, so it must be set whenever IsSupportMultiP3 is true.
        /// Capability indexes 1F and 20 decide whether the two P3 sub-mode buttons show.
        /// </summary>
        private void SetProArtDCIP3SubModeVisibilityByCap()
        {
            if (DisplayVariables.IsSupportMultiP3 == false)
            {
                return;
            }

            if (DisplayVariables.SplendidMode.Index1F == true)
            {
                this.SubDisplayP3.Visibility = Visibility.Visible;
            }
            else
            {
                this.SubDisplayP3.Visibility = Visibility.Hidden;
            }

            if (DisplayVariables.SplendidMode.Index20 == true)
            {
                this.SubMModel3.Visibility = Visibility.Visible;
            }
            else
            {
                this.SubMModel3.Visibility = Visibility.Hidden;
            }
        }


        private void SetHDRDolbySubModeStatus(bool isEnable)
        {
            // The two Dolby Vision buttons are always shown or hidden together.
            if (isEnable == true)
            {
                this.HDRDolbyVisionDark.Visibility = Visibility.Visible;
                this.HDRDolbyVisionBright.Visibility = Visibility.Visible;
            }
            else
            {
                this.HDRDolbyVisionDark.Visibility = Visibility.Hidden;
                this.HDRDolbyVisionBright.Visibility = Visibility.Hidden;
            }
        }

        //ProArt HDR STD
        private void HDRSTD_Checked(object sender, RoutedEventArgs e)
        {
            // Standard HDR behaves differently per series. ProArt applies a fixed HDR value, while
            // Gaming and Ace read the monitor's current advanced HDR mode and reflect it in the
            // sub-mode buttons. Any other series only leaves AI Visual.
            if (isAIModeEnable)
            {
                SetAiVisualAndControlLayout(false);
            }

            if (DeviceStatus.Series == ProductLine.ProArt)
            {
                // ProArt sets ProArtHDRMode to 5120, shows its HDR sub-mode grid, hides the Dolby
                // Vision buttons and enables HDR, all before LoadMode runs. Unlike the other
                // ProArt HDR handlers, this one does not call SetBehaviorBySaveStatus.
                ProArtHDRMode = 5120;
                SetProArtHDRSubModeStatus(true);
                SetHDRDolbySubModeStatus(false);
                SetHDREnable(true);

                if (DisplayVariables.IsSupportMultiP3)
                {
                    SetProArtDCIP3SubModeStatus(false);
                }

                //先此開啟flag防止讀取模式，開啟HDR後再做讀取
                CurrentSettings.InitialFlag = true;
                // InitialFlag is raised only around this single LoadMode call and cleared right
                // after it.
                LoadMode();
                CurrentSettings.InitialFlag = false;
            }
            else if (DeviceStatus.Series == ProductLine.Gaming)
            {
                //只判斷HDR10開啟啟動
                if (!DisplayVariables.IsEnableHDR)
                {
                    // HDR is turned on only when it is not already recorded as on, so repeated
                    // clicks do not resend the enable.
                    SetHDREnable(true);
                }

                //拿出PresetMode來判斷
                uint GetAdvanceMode = GetAdvanceHDRMode();

                //設定QuickAccessMenu顯示項目
                //若高位元數值為2則應為Dolby Vision
                //0與1依舊視為HDR10處理
                if ((GetAdvanceMode & 0xff00) >> 8 == 2)
                {
                    // Only a high byte of exactly 2 opens the Dolby grid and checks the Dolby
                    // Vision tab.
                    SetHDRDolbySubModeGrid(true);
                    HDRDolbyVision.IsChecked = true;
                }
                else
                {
                    // Any high byte other than 2, including values above 2, takes this HDR10
                    // branch.
                    SetHDR10SubModeGrid(true);
                    HDR.IsChecked = true;
                }

                // The low byte chooses the checked button independently of the grid chosen above.
                // Example: 0x0206 shows the Dolby grid with DolbyDark checked, while 0x0106 shows
                // the HDR10 grid yet still checks DolbyDark. A low byte of 0 or above 9 checks
                // HDRCinema.
                switch (GetAdvanceMode & 0x00ff)
                {
                    case 1:
                        this.HDRCinema.IsChecked = true;
                        break;
                    case 2:
                        this.HDRGaming.IsChecked = true;
                        break;
                    case 3:
                        this.HDRConsole.IsChecked = true;
                        break;
                    case 4:
                        this.HDR400.IsChecked = true;
                        break;
                    case 5:
                        this.DolbyBright.IsChecked = true;
                        break;
                    case 6:
                        this.DolbyDark.IsChecked = true;
                        break;
                    case 7:
                        this.DolbyGaming.IsChecked = true;
                        break;
                    case 8:
                        this.HDR500.IsChecked = true;
                        break;
                    case 9:
                        this.HDR600.IsChecked = true;
                        break;
                    default:
                        this.HDRCinema.IsChecked = true;
                        break;
                }
                // ControlGrid is made visible only if it is Hidden; a Collapsed grid is left
                // unchanged.
                if (this.ControlGrid.Visibility == Visibility.Hidden)
                {
                    this.ControlGrid.Visibility = Visibility.Visible;
                }


            }
            else if (DeviceStatus.Series == ProductLine.Ace)
            {
                //只判斷HDR10開啟啟動
                if (!DisplayVariables.IsEnableHDR)
                {
                    // The Ace branch repeats the Gaming branch step for step, with the same byte
                    // split, button mapping and ControlGrid handling, so a change to one needs the
                    // same change in the other.
                    SetHDREnable(true);
                }

                //拿出PresetMode來判斷
                uint GetAdvanceMode = GetAdvanceHDRMode();

                //設定QuickAccessMenu顯示項目
                //若高位元數值為2則應為Dolby Vision
                //0與1依舊視為HDR10處理
                if ((GetAdvanceMode & 0xff00) >> 8 == 2)
                {
                    SetHDRDolbySubModeGrid(true);
                    HDRDolbyVision.IsChecked = true;
                }
                else
                {
                    SetHDR10SubModeGrid(true);
                    HDR.IsChecked = true;
                }

                switch (GetAdvanceMode & 0x00ff)
                {
                    case 1:
                        this.HDRCinema.IsChecked = true;
                        break;
                    case 2:
                        this.HDRGaming.IsChecked = true;
                        break;
                    case 3:
                        this.HDRConsole.IsChecked = true;
                        break;
                    case 4:
                        this.HDR400.IsChecked = true;
                        break;
                    case 5:
                        this.DolbyBright.IsChecked = true;
                        break;
                    case 6:
                        this.DolbyDark.IsChecked = true;
                        break;
                    case 7:
                        this.DolbyGaming.IsChecked = true;
                        break;
                    case 8:
                        this.HDR500.IsChecked = true;
                        break;
                    case 9:
                        this.HDR600.IsChecked = true;
                        break;
                    default:
                        this.HDRCinema.IsChecked = true;
                        break;
                }

                if (this.ControlGrid.Visibility == Visibility.Hidden)
                {
                    this.ControlGrid.Visibility = Visibility.Visible;
                }
            }
        }

        private void HDRPQDCI_Checked(object sender, RoutedEventArgs e)
        {
            // The PQ handlers (this one and BT.2020) show the ProArt HDR sub-mode grid, while the
            // HLG handlers below hide it. All four hide the Dolby Vision buttons, enable HDR and
            // close the DCI-P3 grid on multi-P3 monitors before applying their value. None of them
            // checks the series or leaves AI Visual first.
            ProArtHDRMode = 3840;
            SetProArtHDRSubModeStatus(true);
            SetHDRDolbySubModeStatus(false);
            SetHDREnable(true);

            if (DisplayVariables.IsSupportMultiP3)
            {
                SetProArtDCIP3SubModeStatus(false);
            }

            // The HDR value here is never 99, so this always reaches SetSplendidMode with the
            // stored ProArt HDR value.
            SetBehaviorBySaveStatus(ProArtHDRMode);
        }

        private void HDRPQBT2020_Checked(object sender, RoutedEventArgs e)
        {
            // Follows the same steps as the DCI PQ handler, differing only in the value stored and
            // applied.
            ProArtHDRMode = 4096;
            SetProArtHDRSubModeStatus(true);
            SetHDRDolbySubModeStatus(false);
            SetHDREnable(true);

            if (DisplayVariables.IsSupportMultiP3)
            {
                SetProArtDCIP3SubModeStatus(false);
            }

            SetBehaviorBySaveStatus(ProArtHDRMode);
        }

        private void HDRHLGBT2100_Checked(object sender, RoutedEventArgs e)
        {
            // HLG variant: it takes the same steps as the PQ handlers except that the ProArt HDR
            // sub-mode grid is hidden.
            ProArtHDRMode = 4607;
            SetProArtHDRSubModeStatus(false);
            SetHDRDolbySubModeStatus(false);
            SetHDREnable(true);

            if (DisplayVariables.IsSupportMultiP3)
            {
                SetProArtDCIP3SubModeStatus(false);
            }

            SetBehaviorBySaveStatus(ProArtHDRMode);
        }

        private void HDRHLGDCI_Checked(object sender, RoutedEventArgs e)
        {
            // Matches the BT.2100 HLG handler step for step, with its own stored value.
            ProArtHDRMode = 4863;
            SetProArtHDRSubModeStatus(false);
            SetHDRDolbySubModeStatus(false);
            SetHDREnable(true);

            if (DisplayVariables.IsSupportMultiP3)
            {
                SetProArtDCIP3SubModeStatus(false);
            }

            SetBehaviorBySaveStatus(ProArtHDRMode);
        }
    }
}
