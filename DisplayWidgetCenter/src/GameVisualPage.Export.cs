/*
 * Exports the connected monitor's current picture settings to a JSON file the user picks, and
 * applies settings loaded from such a file back to the monitor over DDC/CI. On export,
 * CurrentSettings is copied into the shared modeSettings object after a reset. That object then
 * goes with hMonitor to importExportManager, which serialises it on a worker task before the text
 * is written out. On import, the monitor is first switched to the file's display mode. Values are
 * then written either from importDictionary through the manager or field by field from
 * modeSettings, with a delay after each write, and the page reloads from the monitor. Dialog
 * helpers compare the file's model and mode with the connected device, and reader helpers retry
 * VCP reads and return 254 where a feature is treated as unsupported.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Threading.Tasks;
using System.Threading;
using System.Windows.Media.Imaging;
using Serilog;
using System.Text.Json;
using Newtonsoft.Json.Schema;
using Newtonsoft.Json;
using System.Data.Common;
using System.Security.RightsManagement;
using System.Windows.Interop;
using Microsoft.Win32;
using System.Net.NetworkInformation;
using System.CodeDom;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Game.xaml 的互動邏輯
    /// </summary>
    public partial class GameVisualPage : BasePage
    {
        /// <summary>
        /// Click handler for the Export button: asks for a target path, hides the editing controls
        /// behind a loading state, awaits the export, then records a usage count event. As an async
        /// void handler it has no caller to observe failures, so every exception is caught and
        /// logged here.
        /// </summary>
        private async void Export_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                // Trigger the file save dialog

                var monitorName = Utils.ExtractAndCleanString(DeviceStatus.DeviceName);
                // The mode name comes from the device series and the present mode index; for
                // example Gaming with index 7 gives "FPS". An unmapped combination gives an empty
                // string, which is passed on as is.
                var modeName = GetModeNameByPresentModeIndex(DeviceStatus.Series, CurrentSettings.PresentMode);

                // Both names go to the save dialog helper. A null return means no file was picked,
                // and the method leaves before any control is hidden, so nothing has to be
                // restored.
                string? filePath = ImportExportDataHelper.ExportJsonToUserSelectFile(monitorName, modeName);

                if (filePath == null)
                    return;

                // The controls stay hidden until ExportDisplayVCPSettings makes them visible
                // again, which it does on both its success and its error paths.
                ControlGrid.Visibility = Visibility.Hidden;
                Import.Visibility = Visibility.Hidden;
                Export.Visibility = Visibility.Hidden;
                SetIntroductionImage(false);
                SetLoadingStyle(true);

                // The null-forgiving operator only silences the nullable warning; the null case
                // has already returned above.
                await ExportDisplayVCPSettings(monitorName, modeName, filePath!);

                // The count event is sent whenever a path was chosen, because
                // ExportDisplayVCPSettings catches its own exceptions and returns normally even
                // after showing an error window.
                AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "Export", "", "", 1);

            }
            catch (Exception ex)
            {

                Log.Error("[DisplayWidgetCenter::Export_Click] Error: " + ex.ToString());
            }


        }

        /// <summary>
        /// Gathers the current settings into modeSettings, serialises them together with live VCP
        /// values, and writes the JSON to filePath. An empty string from the manager is treated as
        /// a DDC/CI failure: an error window appears and no file is written. The loading state set
        /// by Export_Click is cleared on every path, including the exception path.
        /// </summary>
        private async Task ExportDisplayVCPSettings(string name, string mode, string filePath)
        {
            try
            {
                // SaveSettings runs first so that CurrentSettings holds the values the copy below
                // reads.
                SaveSettings();
                // The shared object is reset because SaveUserModeSettingsToList fills only the
                // fields of the current series. Without the reset, fields such as InputRange or
                // ShadowBoost would keep values from an earlier import or export.
                InitialModeSettings(modeSettings);
                SaveUserModeSettingsToList(modeSettings, name, mode);

                // The VCP reads and JSON building run on a thread-pool task so the UI thread keeps
                // rendering the loading style meanwhile. The true argument is passed unchanged to
                // the manager.
                string data = await Task.Run(async () =>
                {
                    return await importExportManager.GetVCPDataAndModeSettingsAsJson(hMonitor, name, modeSettings, DeviceStatus.Series, true);
                });


                // Dispatcher.Invoke runs the restore on the UI thread, which owns these controls.
                this.Dispatcher.Invoke(() =>
                {
                    SetLoadingStyle(false);
                    ControlGrid.Visibility = Visibility.Visible;
                    Import.Visibility = Visibility.Visible;
                    Export.Visibility = Visibility.Visible;
                    SetIntroductionImage(true);
                });


                // Only the exact empty string counts as failure; any non-empty text is saved as it
                // is.
                if (data == "")
                {
                    // The message text comes from the device language dictionary; if the key maps
                    // to something that is not a string, the as cast gives null.
                    var errorMessage = DeviceStatus.DeviceLanguageDictionary["ImportExportDDCCIError_String"] as String;
                    this.Dispatcher.Invoke(() =>
                    {
                        CompleteWindow completeWindow = new CompleteWindow(false, true, null, mainWindow.Height, mainWindow.Width, errorMessage)
                        { WindowStartupLocation = WindowStartupLocation.CenterOwner, Owner = Application.Current.MainWindow };
                        completeWindow.Show();
                    });
                    return;
                }
                // The file is written only after the UI is restored, so the success window below
                // appears over the normal page.
                ImportExportDataHelper.SaveJsonToFile(data, filePath, name, mode);

                // Success window with no custom message. It is shown non-modally, so the method
                // returns right away.
                CompleteWindow complete = new CompleteWindow(true, true, null, mainWindow.Height, mainWindow.Width)
                { WindowStartupLocation = WindowStartupLocation.CenterOwner, Owner = Application.Current.MainWindow };
                complete.Show();

            }
            catch (Exception ex)
            {

                // Any exception, including one from the file write, ends here. It is logged and
                // the page is made usable again, but no window tells the user.
                Log.Error("[DisplayWidgetCenter::ExportVCPSettings] Error: " + ex.ToString());
                this.Dispatcher.Invoke(() =>
                {
                    SetLoadingStyle(false);
                    ControlGrid.Visibility = Visibility.Visible;
                    Import.Visibility = Visibility.Visible;
                    Export.Visibility = Visibility.Visible;
                    SetIntroductionImage(true);
                });
            }

        }


        /// <summary>
        /// Shows an information window listing the model name stored in the loaded file against the
        /// connected monitor's cleaned device name, followed by a localized warning. It is
        /// non-modal and returns nothing, so it cannot stop an import; callers decide what happens
        /// next.
        /// </summary>
        private void ShowWindowForDifferentModel()
        {
            try
            {

                var importModelMessage = DeviceStatus.DeviceLanguageDictionary["ShowImportModel_String"] as String;
                var targetModelMessage = DeviceStatus.DeviceLanguageDictionary["ShowTargetModel_String"] as String;
                var modelWarningMessage = DeviceStatus.DeviceLanguageDictionary["ShowModelWaringMessage_String"] as String;

                // modeSettings must already hold the loaded file, since its ModelName is shown as
                // the import model.
                var importModel = importModelMessage + " " + modeSettings.ModelName;
                var targetModel = targetModelMessage + " " + Utils.ExtractAndCleanString(DeviceStatus.DeviceName);

                // The message layout is: the file model line, the target model line, a blank line,
                // then the warning text.
                var message = importModel + "\n" + targetModel + "\n\n" + modelWarningMessage;

                CompleteWindow completeWindow = new CompleteWindow(false, false, "", mainWindow.Height, mainWindow.Width, message)
                { WindowStartupLocation = WindowStartupLocation.CenterOwner, Owner = Application.Current.MainWindow };

                completeWindow.Show(); // Display the complete window

            }
            catch (Exception ex)
            {
                // Log the error for debugging purposes
                Log.Error("[DisplayWidgetCenter::ShowCompleteWindow] Error: " + ex.ToString());
            }
        }

        // Normalizes raw file display_mode values for comparison with the current profile sRGB mode.
        private uint NormalizeFileDisplayModeForComparison(ProductLine productLine, uint rawDisplayMode)
        {
            uint displayMode = rawDisplayMode;
            // For every product line except ProArt only the low byte is kept; for example a raw
            // value 0x0F07 becomes 0x07. ProArt keeps all bits because its mode indexes include
            // HDR values such as 0x1000, which need the upper byte.
            if (productLine != ProductLine.ProArt)
                displayMode &= 0x000000FF;

            // The masked value is passed with the sRGB calibration flag through
            // vcpAPI.CheckAndSetSRGBMode, and that call's result is what the mode comparison uses.
            return vcpAPI.CheckAndSetSRGBMode(productLine, DisplayVariables.IsSRGBCalibration, displayMode);
        }


        //Show confirm window
        private bool ShowWindowForDifferentMode()
        {
            try
            {
                String? title = null;
                var okMessage = DeviceStatus.DeviceLanguageDictionary["Confirm_String"] as String;


                // The file's mode index is normalized before lookup so it matches the form of
                // CurrentSettings.PresentMode. The file side is looked up with the file's own
                // product line, the target side with the connected device's series.
                uint fileModeNormalized = NormalizeFileDisplayModeForComparison(modeSettings.ProductLine, modeSettings.DisplayMode);
                var importModeMessage = DeviceStatus.DeviceLanguageDictionary["ShowImportMode_String"] as String;
                var importMode = importModeMessage + " " + GetModeNameByPresentModeIndex(modeSettings.ProductLine, fileModeNormalized);

                var targetModeMessage = DeviceStatus.DeviceLanguageDictionary["ShowTargetMode_String"] as String;
                var targetMode = targetModeMessage + " " + GetModeNameByPresentModeIndex(DeviceStatus.Series, CurrentSettings.PresentMode);

                var modeWarningMessage = DeviceStatus.DeviceLanguageDictionary["ShowModeWaringMessage_String"] as String;

                var message = importMode + "\n" + targetMode + "\n\n" + modeWarningMessage;

                // ShowDialog blocks until the user answers, so the result can be read straight
                // after it. The OK button text is replaced with the localized confirm string.
                OkCancelWindow shutdownWindow = new OkCancelWindow(mainWindow.Height, mainWindow.Width, OkCancelWindow.WindowId.ApplyWarning, title, message, true, 0)
                { WindowStartupLocation = WindowStartupLocation.CenterOwner, Owner = Application.Current.MainWindow, ButtonOk = { Content = okMessage } };
                shutdownWindow.ShowDialog();

                // Only an explicit OK returns true; closing the window any other way counts as a
                // refusal.
                if (shutdownWindow.Result == OkCancelWindow.ButtonId.OK)
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }
            catch (Exception ex)
            {
                // Log the error for debugging purposes
                Log.Error("[DisplayWidgetCenter::ShowOKCancelWindow] Error: " + ex.ToString());
                // A failure while building or showing the dialog also returns false, so callers
                // treat it as a cancel and apply nothing.
                return false;
            }
        }

        /// <summary>
        /// Applies a loaded file to the monitor: switches to importDisplayMode, writes the values,
        /// reloads the page from the monitor, then reports success or a DDC/CI error. isNewType
        /// picks the source: importDictionary through the manager, or the per-field modeSettings
        /// path in SyncUserModeSettingsFromList. importDisplayMode, importDictionary and
        /// modeSettings are shared fields, so they must be filled before this is called.
        /// </summary>
        private async Task SyncFileModeAndOverWriteSettings(bool isNewType, string sourceFilePath, string jsonContent)
        {
            try
            {
                var importSuccess = false;
                // The mode switch comes first because the written values belong to the selected
                // mode. The three-second wait gives the monitor time to finish switching before
                // the first write.
                await SetSplendidWithoutLoadMode(importDisplayMode);
                await Task.Delay(3000);


                if (isNewType)
                {
                    // The dictionary path leaves writing and success reporting to the manager,
                    // using the same monitor handle and series.
                    importSuccess = await importExportManager.ImportVCPSettingsFromDictionary(hMonitor,importDictionary,DeviceStatus.Series);
                }
                else 
                {
                    // The per-field path's result also depends on a final DDC/CI status read made
                    // after the writes.
                    importSuccess = await SyncUserModeSettingsFromList(modeSettings);
                }

                //Sync again
                CurrentSettings.InitialFlag = true;
                // InitialFlag is held true only around LoadMode and cleared right after, so only
                // this reload runs with the flag set.
                LoadMode();
                CurrentSettings.InitialFlag = false;

                // Dictionary imports that succeeded get a second pass after a two-second pause.
                // The manager re-applies its interactive brightness and blue light values, the
                // page reloads brightness, and blue light is reloaded only when the manager
                // reports a user colour temperature.
                if (isNewType & importSuccess)
                {
                    await Task.Delay(2000);
                    await importExportManager.ReImportBLFInteractiveSettingsFromDictionary(hMonitor, importDictionary, DeviceStatus.Series);
                    LoadBrightness();
                    if (importExportManager.isColorTempUser)
                    {
                        LoadBlue();
                    }
                }


                if (importSuccess)
                {
                    // Only a successful import stores a copy of the JSON under the cleaned device
                    // name; a failed import leaves any stored copy untouched.
                    ImportExportDataHelper.SaveImportedFileToProgramData(jsonContent, sourceFilePath, Utils.ExtractAndCleanString(DeviceStatus.DeviceName));

                    CompleteWindow complete = new CompleteWindow(true, true, null, mainWindow.Height, mainWindow.Width)
                    { WindowStartupLocation = WindowStartupLocation.CenterOwner, Owner = Application.Current.MainWindow };
                    complete.Show();
                }
                else
                {
                    // This message is a fixed English string, unlike the export error, which is
                    // read from the language dictionary.
                    var errorMessage = "Detected a possible issue with DDC/CI communication. To resolve this, please check the connection of your monitor's signal cable and make sure DDC/CI is turned on in the OSD settings.";

                    this.Dispatcher.Invoke(() =>
                    {
                        CompleteWindow completeWindow = new CompleteWindow(false, true, null, mainWindow.Height, mainWindow.Width, errorMessage )
                        { WindowStartupLocation = WindowStartupLocation.CenterOwner, Owner = Application.Current.MainWindow };
                        completeWindow.Show();
                    });

                }

            }
            catch (Exception ex)
            {

                // Exceptions are only logged here; no window is shown to the user.
                Log.Error("[DisplayWidgetCenter::SyncFileModeAndOverWriteSettings] Error: " + ex.ToString());
            }

        }




        #region DDCCI

        /// <summary>
        /// Resets every field of the given manager to zero, false or ProductLine.NONE and returns
        /// the same instance, so the caller's object is changed in place. Export relies on this so
        /// that fields the current series does not copy stay at zero in the file.
        /// </summary>
        private ImportExportManager InitialModeSettings(ImportExportManager modeSet)
        {
            modeSet.Index = 0;
            modeSet.ModelName = "";
            modeSet.ProductLine = ProductLine.NONE;
            modeSet.DisplayMode = 0x0;
            modeSet.Brightness = 0;
            modeSet.Contrast = 0;
            modeSet.OD = 0;
            modeSet.BlueFilter = 0;
            modeSet.ShadowBoost = 0;
            modeSet.Saturation = 0;
            modeSet.Hue = 0;
            modeSet.ASCR = false;
            modeSet.ColorTemp = 0;
            modeSet.RedGain = 0;
            modeSet.GreenGain = 0;
            modeSet.BlueGain = 0;
            modeSet.Orient = 0;
            modeSet.Sharpness = 0;

            modeSet.InputRange = 0x0;
            modeSet.Gamma = 0x0;
            modeSet.RedOffset = 0;
            modeSet.GreenOffset = 0;
            modeSet.BlueOffset = 0;
            modeSet.Signal = 0;
            modeSet.BackLight = 0;
            return modeSet;
        }

        /// <summary>
        /// Maps a product line and present mode index to the display name used in export file names
        /// and in the mode warning. Each product line group has its own table: index 1 is "Cinema"
        /// for Gaming and Ace, "Theater" for MainStream and Portable, and "Native" for ProArt. An
        /// index missing from its table, or any other product line, gives an empty string rather
        /// than an exception.
        /// </summary>
        private string GetModeNameByPresentModeIndex(ProductLine series, uint index)
        {
            string presentModeName = "";

            if (series == ProductLine.Gaming || series == ProductLine.Ace)
            {
                switch (index)
                {
                    case 1:
                        presentModeName = "Cinema";
                        break;
                    case 2:
                        presentModeName = "Scenery";
                        break;
                    case 3:
                        presentModeName = "sRGB";
                        break;
                    case 4:
                        presentModeName = "User";
                        break;
                    case 5:
                        presentModeName = "Racing";
                        break;
                    case 6:
                        presentModeName = "RTS";
                        break;
                    case 7:
                        presentModeName = "FPS";
                        break;
                    case 8:
                        presentModeName = "MOBA";
                        break;
                    case 11:
                        presentModeName = "FPS1";
                        break;
                    case 12:
                        presentModeName = "FPS2";
                        break;
                    case 13:
                        presentModeName = "FPS3";
                        break;
                    case 18:
                        presentModeName = "User2";
                        break;
                    case 19:
                        presentModeName = "User3";
                        break;
                }
            }
            else if (series == ProductLine.MainStream || series == ProductLine.Portable)
            {
                switch (index)
                {
                    case 1:
                        presentModeName = "Theater";
                        break;
                    case 2:
                        presentModeName = "Scenery";
                        break;
                    case 3:
                        presentModeName = "sRGB";
                        break;
                    case 4:
                        presentModeName = "Standard";
                        break;
                    case 5:
                        presentModeName = "Game";
                        break;
                    case 6:
                        presentModeName = "NightView";
                        break;
                    case 7:
                        presentModeName = "Reading";
                        break;
                    case 8:
                        presentModeName = "Darkroom";
                        break;
                    case 9:
                        presentModeName = "User";
                        break;
                }

            }
            else if (series == ProductLine.ProArt)
            {
                switch (index)
                {
                    case 1:
                        presentModeName = "Native";
                        break;
                    case 5:
                        presentModeName = "sRGB";
                        break;
                    case 8:
                        presentModeName = "AdobeRGB";
                        break;
                    case 9:
                        presentModeName = "BT2020";
                        break;
                    case 10:
                        presentModeName = "DCI-P3"; //P1829
                        break;
                    case 31:
                        presentModeName = "Display-P3";
                        break;
                    case 32:
                        presentModeName = "MModel-P3";
                        break;
                    case 11:
                        presentModeName = "DICOM";
                        break;
                    case 14:
                        presentModeName = "Rec709";
                        break;
                    case 22:
                        presentModeName = "User 1";
                        break;
                    case 23:
                        presentModeName = "User 2";
                        break;
                    case 30:
                        presentModeName = "User 3";
                        break;

                    /*HDR BEGIN*/
                    case 0x0F00:
                        // ProArt indexes can exceed one byte. These HDR entries, such as 0x1001
                        // for "HDR PQ BT2020 Clip", are why NormalizeFileDisplayModeForComparison
                        // keeps the full value for ProArt.
                        presentModeName = "HDR PQ DCI Optimized";
                        break;
                    case 0x0F01:
                        presentModeName = "HDR PQ DCI Clip";
                        break;
                    case 0x0F02:
                        presentModeName = "HDR PQ DCI Basic";
                        break;

                    case 0x1000:
                        presentModeName = "HDR PQ BT2020 Optimized";
                        break;
                    case 0x1001:
                        presentModeName = "HDR PQ BT2020 Clip";
                        break;
                    case 0x1002:
                        presentModeName = "HDR PQ BT2020 Basic";
                        break;

                    case 0x1303:
                        presentModeName = "HDR Dolby Vision Dark";
                        break;
                    case 0x1304:
                        presentModeName = "HDR Dolby Vision Bright";
                        break;
                    /*HDR END*/


                    case 0x1400:
                        presentModeName = "HDR PQ Optimized";
                        break;
                    case 0x1401:
                        presentModeName = "HDR PQ Clip";
                        break;
                    case 0x1402:
                        presentModeName = "HDR PQ Basic";
                        break;
                }
            }

            return presentModeName;

        }



        //Import
        private async Task<bool> SyncUserModeSettingsFromList(ImportExportManager list)
        {
            try
            {
                // Writes the per-field values held in the given manager to the monitor one VCP
                // setting at a time, using one fixed order for ProArt and another for all other
                // series. The monitor must answer a brightness read before anything is written.
                // The method reports success only if the monitor still answers after the last
                // write, and any exception gives false.
                if (CheckDDCCIStatus() == false) { return false; }

                // Short blocking pause after the status read, before the first write.
                Thread.Sleep(50);

                // tmp carries the value for each mapped write and is reused without reset. A
                // switch that matches no case therefore sends whatever the previous switch left in
                // it, which is 0 for the first switch in each branch.
                uint tmp = 0;
                // Every write is followed by this 100 ms await, so the ProArt branch alone spends
                // at least 1.6 seconds in delays.
                int delayTime = 100;

                //Set General User Mode Setting
                if (DeviceStatus.Series == ProductLine.ProArt)
                {
                    // When the file has a nonzero blue light filter, the filter and its slider are
                    // set to 0 first, and the file's value is written back only after the colour
                    // values at the end of the branch. A zero value leaves the filter as the
                    // monitor already has it.
                    if (list.BlueFilter != 0)
                    {
                        ProArtBlueFilterSlider.Value = 0;
                        vcpAPI.SetBlueLightFilter(hMonitor, 0);
                        await Task.Delay(delayTime);
                    }

                    vcpAPI.SetSharpness(hMonitor, (uint)list.Sharpness);
                    await Task.Delay(delayTime);


                    vcpAPI.SetOverDrive(hMonitor, (uint)list.OD);
                    await Task.Delay(delayTime);

                    // Values 0 to 4 pass through unchanged, as the range comment lists. Any other
                    // value sends 0, since tmp is still 0 at this point.
                    switch (list.InputRange)
                    {
                        //[Range]  full-range:0  limited:1  auto-range:2 colorChannel-range:3 HDR colorChannel-range:4
                        case 0:
                            tmp = 0x00;
                            break;
                        case 1:
                            tmp = 0x01;
                            break;
                        case 2:
                            tmp = 0x02;
                            break;
                        case 3:
                            tmp = 0x03;
                            break;
                        case 4:
                            tmp = 0x04;
                            break;
                    }

                    vcpAPI.SetProArtInputRange(hMonitor, tmp);
                    await Task.Delay(delayTime);

                    vcpAPI.SetBrightness(hMonitor, (uint)list.Brightness);
                    await Task.Delay(delayTime);

                    vcpAPI.SetContrast(hMonitor, (uint)list.Contrast);
                    await Task.Delay(delayTime);

                    vcpAPI.SetSaturation(hMonitor, (uint)list.Saturation);
                    await Task.Delay(delayTime);

                    vcpAPI.SetHue(hMonitor, (uint)list.Hue);
                    await Task.Delay(delayTime);

                    // The file's colour temperature index 0 to 6 is translated to a ProArt colour
                    // preset code; for example index 1 sends 0x0E. An index outside 0 to 6 sends
                    // the input range value still held in tmp.
                    switch (list.ColorTemp)
                    {
                        case 0:
                            tmp = 0x04;
                            break;
                        case 1:
                            tmp = 0x0E;
                            break;
                        case 2:
                            tmp = 0x05;
                            break;
                        case 3:
                            tmp = 0x06;
                            break;
                        case 4:
                            tmp = 0x08;
                            break;
                        case 5:
                            tmp = 0x0F;
                            break;
                        case 6:
                            tmp = 0x11;
                            break;
                    }
                    vcpAPI.SetColorPreset(hMonitor, tmp);
                    await Task.Delay(delayTime);

                    // Gamma is sent as stored, without the 254 check used for Gaming and Ace.
                    vcpAPI.SetGamma(hMonitor, list.Gamma);
                    await Task.Delay(delayTime);

                    vcpAPI.SetRedGain(hMonitor, (uint)list.RedGain);
                    await Task.Delay(delayTime);

                    vcpAPI.SetGreenGain(hMonitor, (uint)list.GreenGain);
                    await Task.Delay(delayTime);

                    vcpAPI.SetBlueGain(hMonitor, (uint)list.BlueGain);
                    await Task.Delay(delayTime);

                    vcpAPI.SetRedOffset(hMonitor, (uint)list.RedOffset);
                    await Task.Delay(delayTime);

                    vcpAPI.SetGreenOffset(hMonitor, (uint)list.GreenOffset);
                    await Task.Delay(delayTime);

                    vcpAPI.SetBlueOffset(hMonitor, (uint)list.BlueOffset);
                    await Task.Delay(delayTime);

                    if (list.BlueFilter != 0)
                    {
                        vcpAPI.SetBlueLightFilter(hMonitor, (uint)list.BlueFilter);
                        await Task.Delay(delayTime);
                    }


                    // One extra delay runs before rotation is applied through the combo box
                    // selection rather than a direct VCP write.
                    await Task.Delay(delayTime);

                    ProArtRotationCombo.SelectedIndex = (int)list.Orient;



                }
                else
                {
                    //PP4.3.03 Order issue [Satisfy intel DP & kVM] Modify Order BlightFilter>Brightness>Contrast>OD>Hue>ASCP>ShadowBoost>Sat>ColorTemp>Gamma>ColorGain>Rotation [已確認2019-03-26]
                    if (list.BlueFilter != 0)
                    {
                        // Same blue light handling as ProArt: the filter is turned off first only
                        // when the file carries a nonzero value, and it is restored after the
                        // colour gains.
                        vcpAPI.SetBlueLightFilter(hMonitor, 0);
                        await Task.Delay(delayTime);
                    }

                    vcpAPI.SetBrightness(hMonitor, (uint)list.Brightness);
                    await Task.Delay(delayTime);

                    vcpAPI.SetContrast(hMonitor, (uint)list.Contrast);
                    await Task.Delay(delayTime);

                    vcpAPI.SetOverDrive(hMonitor, (uint)list.OD);
                    await Task.Delay(delayTime);

                    // Hue updates the slider and also writes the VCP value directly.
                    HueSlider.Value = list.Hue;
                    vcpAPI.SetHue(hMonitor, (uint)list.Hue);
                    await Task.Delay(delayTime);

                    // ASCR has no direct VCP write here; it is applied only by setting the
                    // checkbox, followed by the usual delay.
                    ASCRCB_STD.IsChecked = list.ASCR;
                    await Task.Delay(delayTime);

                    // Shadow boost values 0 to 4 pass through unchanged; any other value sends 0,
                    // because tmp is still 0 here.
                    switch (list.ShadowBoost)
                    {
                        //[Shadow boost]  off: 0      1: 1    2: 2     3: 3     4: 4
                        case 0:
                            tmp = 0x00;
                            break;
                        case 1:
                            tmp = 0x01;
                            break;
                        case 2:
                            tmp = 0x02;
                            break;
                        case 3:
                            tmp = 0x03;
                            break;
                        case 4:
                            tmp = 0x04;
                            break;
                    }
                    vcpAPI.SetShadowBoost(hMonitor, tmp);
                    await Task.Delay(delayTime);

                    vcpAPI.SetSaturation(hMonitor, (uint)list.Saturation);
                    await Task.Delay(delayTime);

                    //ColorTemp
                    if (DeviceStatus.Series == ProductLine.Gaming || DeviceStatus.Series == ProductLine.Ace)
                    {
                        // Ace monitors, and Gaming monitors whose upper-cased device name contains
                        // "VG", use the four-entry preset table; other Gaming models use the
                        // eight-entry one. An index beyond the chosen table sends the shadow boost
                        // value left in tmp.
                        if (DeviceStatus.Series == ProductLine.Ace || DeviceStatus.DeviceName.ToUpper().Contains("VG"))
                        {
                            //Set to NumPad 1 , 2 , 3 , 4
                            switch (list.ColorTemp)
                            {
                                case 0:
                                    tmp = 0x08;
                                    break;
                                case 1:
                                    tmp = 0x06;
                                    break;
                                case 2:
                                    tmp = 0x05;
                                    break;
                                case 3:
                                    tmp = 0x0B;
                                    break;
                            }
                        }
                        else
                        {
                            //Set to NumPad 2 , 3 , 4, 5, 6, 7, 8 , 0
                            switch (list.ColorTemp)
                            {
                                case 0:
                                    tmp = 0x03;
                                    break;
                                case 1:
                                    tmp = 0x04;
                                    break;
                                case 2:
                                    tmp = 0x05;
                                    break;
                                case 3:
                                    tmp = 0x06;
                                    break;
                                case 4:
                                    tmp = 0x07;
                                    break;
                                case 5:
                                    tmp = 0x08;
                                    break;
                                case 6:
                                    tmp = 0x09;
                                    break;
                                case 7:
                                    tmp = 0x0B;
                                    break;
                            }
                        }

                        // No delay follows this write directly. Gamma and sharpness are written
                        // next without pauses, and the shared delay comes after the branch.
                        vcpAPI.SetColorPreset(hMonitor, tmp);

                        //Game OSD function , set value 254 means unsupport 
                        if (list.Gamma != 254)
                        {
                            // 254 is the value LoadGammaForGaming and LoadSharpnessForGaming
                            // return on export when a feature is treated as unsupported, so files
                            // carrying it skip these writes.
                            SetGammaForGaming(list.Gamma);
                        }

                        if (list.Sharpness != 254)
                        {
                            SetSharpnessForGaming((uint)list.Sharpness);
                        }
                    }
                    else
                    {
                        // Every other series, MainStream and Portable included, uses the same
                        // four-entry preset table as Ace, and gamma and sharpness are not written.
                        switch (list.ColorTemp)
                        {
                            case 0:
                                tmp = 0x08;
                                break;
                            case 1:
                                tmp = 0x06;
                                break;
                            case 2:
                                tmp = 0x05;
                                break;
                            case 3:
                                tmp = 0x0B;
                                break;
                        }
                        vcpAPI.SetColorPreset(hMonitor, tmp);
                    }

                    await Task.Delay(delayTime);

                    vcpAPI.SetRedGain(hMonitor, (uint)list.RedGain);
                    await Task.Delay(delayTime);

                    vcpAPI.SetGreenGain(hMonitor, (uint)list.GreenGain);
                    await Task.Delay(delayTime);

                    vcpAPI.SetBlueGain(hMonitor, (uint)list.BlueGain);
                    await Task.Delay(delayTime);

                    //BlueFilter set value depend on UIup value [if device not support custom color (UpUPDown=100) then set 0 (V)] [已確認2019-03-26]
                    if (list.BlueFilter != 0)
                    {
                        vcpAPI.SetBlueLightFilter(hMonitor, (uint)list.BlueFilter);
                        await Task.Delay(delayTime);
                    }


                    // As on ProArt, rotation goes through the combo selection, with Orient cast to
                    // int and used directly as the index.
                    RotationCombo.SelectedIndex = (int)list.Orient;

                }

                // This final status read makes the result false if the monitor stopped answering
                // during the writes, since no single write result is checked.
                return CheckDDCCIStatus();
            }
            catch (Exception ex)
            {

                Log.Error("[DisplayWidgetCenter::SyncUserModeSettingsFromList] Error: " + ex.ToString());
                return false;
            }



        }

        //Export
        private void SaveUserModeSettingsToList(ImportExportManager settings, string name, string mode)
        {

            // Copies CurrentSettings into the given manager for export, together with the model
            // name, series and present mode. ProArt copies its own set, including input range,
            // offsets, signal and backlight. Other series copy the common picture values, and
            // Gaming and Ace first refresh gamma and sharpness from the monitor. Fields a series
            // does not copy keep their earlier contents, which after InitialModeSettings are zero.
            settings.ModelName = name;
            settings.ProductLine = DeviceStatus.Series;
            settings.DisplayMode = CurrentSettings.PresentMode;

            if (DeviceStatus.Series == ProductLine.ProArt)
            {
                settings.Sharpness = CurrentSettings.Sharpness;
                settings.OD = CurrentSettings.OD;
                settings.BlueFilter = CurrentSettings.BlueFilter;
                settings.InputRange = CurrentSettings.InputRange;
                settings.Orient = CurrentSettings.Orient;
                settings.Brightness = CurrentSettings.Brightness;
                settings.Contrast = CurrentSettings.Contrast;
                settings.Saturation = CurrentSettings.Saturation;
                settings.Hue = CurrentSettings.Hue;
                settings.ColorTemp = CurrentSettings.ColorTemp;
                settings.Gamma = CurrentSettings.Gamma;
                settings.RedGain = CurrentSettings.RedGain;
                settings.GreenGain = CurrentSettings.GreenGain;
                settings.BlueGain = CurrentSettings.BlueGain;
                settings.RedOffset = CurrentSettings.RedOffset;
                settings.GreenOffset = CurrentSettings.GreenOffset;
                settings.BlueOffset = CurrentSettings.BlueOffset;
                settings.Signal = CurrentSettings.Signal;
                settings.BackLight = CurrentSettings.Backlight;
            }
            else
            {
                settings.Brightness = CurrentSettings.Brightness;
                settings.Contrast = CurrentSettings.Contrast;
                settings.OD = CurrentSettings.OD;
                settings.BlueFilter = CurrentSettings.BlueFilter;
                settings.ShadowBoost = CurrentSettings.ShadowBoost;
                settings.Orient = CurrentSettings.Orient;
                settings.Saturation = CurrentSettings.Saturation;
                settings.Hue = CurrentSettings.Hue;
                settings.ASCR = CurrentSettings.ASCR;
                settings.ColorTemp = CurrentSettings.ColorTemp;
                settings.RedGain = CurrentSettings.RedGain;
                settings.GreenGain = CurrentSettings.GreenGain;
                settings.BlueGain = CurrentSettings.BlueGain;

                // Only Gaming and Ace add gamma and sharpness; MainStream and Portable leave both
                // at the reset value of zero.
                if (DeviceStatus.Series == ProductLine.Gaming)
                {
                    // Gaming reads gamma and sharpness live from the monitor, stores them back
                    // into CurrentSettings, then copies them. Either value can be 254 when the
                    // feature is unsupported or unreadable.
                    CurrentSettings.Gamma = LoadGammaForGaming();
                    settings.Gamma = CurrentSettings.Gamma;
                    CurrentSettings.Sharpness = LoadSharpnessForGaming();
                    settings.Sharpness = CurrentSettings.Sharpness;
                }
                else if (DeviceStatus.Series == ProductLine.Ace)
                {
                    // Ace takes its gamma from CurrentSettings.AceGamma after calling
                    // LoadAceGamma, while sharpness uses the same live read as Gaming.
                    LoadAceGamma();
                    settings.Gamma = CurrentSettings.AceGamma;
                    CurrentSettings.Sharpness = LoadSharpnessForGaming();
                    settings.Sharpness = CurrentSettings.Sharpness;
                }
                else if (DeviceStatus.Series == ProductLine.Portable)
                {
                    settings.Orient = CurrentSettings.Orient;
                }
            }
        }


        #endregion


        #region DDCCI Gaming Gamma / Sharpness

        /// <summary>
        /// Reads the current and maximum gamma over DDC/CI, trying up to 11 times with
        /// MainWindow.PresentMonitor.Delay_Time between attempts, and returns 254 when the feature
        /// looks unsupported. The retry loop blocks the calling thread while it sleeps.
        /// </summary>
        private uint LoadGammaForGaming()
        {
            uint curValue = 0;
            uint maxValue = 0;

            //Step2.Read 0xLL & 0xMM VCP value
            for (var i = 0; i <= 10; i++)
            {

                if (i > 0)
                    System.Threading.Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);

                // A successful read stops the loop early. If all attempts fail, both values remain
                // 0 and the maxValue check below returns 254.
                if (vcpAPI.GetGamma(hMonitor, ref curValue, ref maxValue))
                    break;
            }

            Log.Information("[DisplayWidgetCenter::LoadGammaForGaming] Gamma: " + curValue.ToString() + " Max: " + maxValue.ToString());

            // Each value is split into a high and a low byte so the 254 marker is found in
            // whichever byte is in use; for example 0xFE00 gives a high byte of 254.
            var highCur = ((curValue & 0xFF00) >> 8);
            var lowCur = (curValue & 0x00FF);
            var highMax = ((maxValue & 0xFF00) >> 8);
            var lowMax = (maxValue & 0x00FF);


            // Worked cases: cur 0x0002 and max 0x0004 give high bytes of 0 and low bytes of 2 and
            // 4, so 2 is returned. cur 0x00FE gives a low byte of 254, so 254 is returned. cur
            // 0xFE00 gives a high byte of 254, so 254 is returned. What gets returned is the full
            // 16-bit current value, not a single byte.
            if (maxValue == 0)
            {
                return 254;
            }
            else
            {
                if (highCur == 0 && highMax == 0)
                {
                    if (lowCur == 254 || lowMax == 254)
                    {
                        return 254;
                    }
                    else
                    {
                        return curValue;
                    }
                }
                else
                {
                    if (highCur == 254 || highMax == 254)
                    {
                        return 254;
                    }
                    else
                    {
                        return curValue;
                    }
                }
            }



        }

        /// <summary>
        /// Treats the monitor as reachable if a brightness read succeeds within four attempts,
        /// sleeping Delay_Time between attempts and returning true on the first success. The values
        /// read are discarded.
        /// </summary>
        private bool CheckDDCCIStatus()
        {
            uint tmp = 0, max = 0;
            for (var i = 0; i <= 3; i++)
            {
                if (i > 0)
                    System.Threading.Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);

                if (vcpAPI.GetBrightness(hMonitor, ref tmp, ref max))
                    return true;

            }

            return false;

        }


        /// <summary>
        /// Writes the gamma value unchanged; SyncUserModeSettingsFromList filters out 254 before
        /// calling.
        /// </summary>
        private void SetGammaForGaming(uint value)
        {
            vcpAPI.SetGamma(hMonitor, value);
        }


        /// <summary>
        /// Same retry pattern as LoadGammaForGaming, but without the byte split. 254 is returned
        /// when the current or maximum value equals 254, or when the maximum is 0, which also
        /// covers every read failing. For example cur 5 and max 10 return 5.
        /// </summary>
        private uint LoadSharpnessForGaming()
        {
            uint curValue = 0;
            uint maxValue = 0;

            //Step2.Read 0xLL & 0xMM VCP value
            for (var i = 0; i <= 10; i++)
            {

                if (i > 0)
                    System.Threading.Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);

                if (vcpAPI.GetSharpness(hMonitor, ref curValue, ref maxValue))
                    break;
            }
            Log.Information("[DisplayWidgetCenter::LoadSharpnessForGaming] Sharpness: " + curValue.ToString() + " Max: " + maxValue.ToString());

            if (curValue == 254 || maxValue == 254 || maxValue == 0)
            {
                return 254;
            }
            else
            {
                return curValue;
            }
        }


        /// <summary>
        /// Writes the sharpness value unchanged; SyncUserModeSettingsFromList skips 254 before
        /// calling.
        /// </summary>
        private void SetSharpnessForGaming(uint value)
        {
            vcpAPI.SetSharpness(hMonitor, value);
        }
        #endregion

        #region Apply

        /// <summary>
        /// Apply button handler: it calls SaveSettings and then
        /// SaveCurrentSettingsToPreviousSettings, in that order. Unlike Export_Click, it writes no
        /// file and shows no window.
        /// </summary>
        private void Apply_Click(object sender, RoutedEventArgs e)
        {
            SaveSettings();
            SaveCurrentSettingsToPreviousSettings();
        }
        #endregion

    }
}
