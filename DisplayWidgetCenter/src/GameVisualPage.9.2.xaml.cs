/*
 * Moves monitor picture settings between this page's controls, shared settings objects, a
 * user-chosen JSON file and the monitor itself over DDC/CI. Export runs SaveSettings to copy
 * control values into CurrentSettings, then SaveUserModeSettingsToList to copy them into the
 * shared modeSettings object, and lets importExportManager turn that object plus values read from
 * hMonitor into JSON. Import reads the file both as a mode-settings object and as a per-series
 * value dictionary, then compares the file's model name and display mode with the connected
 * device. A model mismatch stops with a warning, and a mode mismatch asks the user before
 * switching modes. The values are then written either by the manager from the dictionary or one by
 * one through vcpAPI, and CheckDDCCIStatus gates and confirms the one-by-one writes.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace DisplayWidgetCenter
{
    public partial class GameVisualPage : BasePage
    {
        /// <summary>
        /// Copies the visible control values into CurrentSettings. The ProArt branch reads the
        /// ProArt-prefixed controls, and every other series reads the standard set. Combo boxes are
        /// stored as their SelectedIndex cast to uint, so a combo with no selection (-1) is stored
        /// as uint.MaxValue under the default unchecked cast. Fields a branch does not assign keep
        /// whatever value CurrentSettings already held.
        /// </summary>
        private void SaveSettings()
        {
            // This branch fills Sharpness, InputRange, Gamma, the three offsets, Signal and
            // Backlight, which the other branch never writes. It does not write ShadowBoost or
            // ASCR.
            if (DeviceStatus.Series == ProductLine.ProArt)
            {
                CurrentSettings.Sharpness = (uint)ProArtSharpnessSlider.Value;
                CurrentSettings.OD = ProArtODSlider.Value;
                CurrentSettings.BlueFilter = ProArtBlueFilterSlider.Value;
                CurrentSettings.InputRange = (uint)ProArtInputRangeCombo.SelectedIndex;
                CurrentSettings.Orient = (uint)ProArtRotationCombo.SelectedIndex;

                // ColorTemp, Gamma and Backlight hold combo positions, not the values later sent
                // to the monitor. SyncUserModeSettingsFromList translates the ColorTemp position
                // into the value it sends.
                CurrentSettings.Brightness = ProArtBrightnessSlider.Value;
                CurrentSettings.Contrast = ProArtContrastSlider.Value;
                CurrentSettings.Saturation = ProArtSaturationSlider.Value;
                CurrentSettings.Hue = ProArtHueSlider.Value;
                CurrentSettings.ColorTemp = (uint)ProArtColorTempCombo.SelectedIndex;
                CurrentSettings.Gamma = (uint)ProArtGammaCombo.SelectedIndex;
                CurrentSettings.RedGain = ProArtColorRSlider.Value;
                CurrentSettings.GreenGain = ProArtColorGSlider.Value;
                CurrentSettings.BlueGain = ProArtColorBSlider.Value;
                CurrentSettings.RedOffset = ProArtOffsetRSlider.Value;
                CurrentSettings.GreenOffset = ProArtOffsetGSlider.Value;
                CurrentSettings.BlueOffset = ProArtOffsetBSlider.Value;
                CurrentSettings.Signal = ProArtSignalSlider.Value;
                CurrentSettings.Backlight = (uint)ProArtBacklightCombo.SelectedIndex;
            }
            else
            {
                CurrentSettings.Brightness = BrightnessSlider.Value;
                CurrentSettings.Contrast = ContrastSlider.Value;
                CurrentSettings.OD = ODSlider.Value;
                CurrentSettings.BlueFilter = BlueFilterSlider.Value;
                CurrentSettings.ShadowBoost = (uint)ShadowBoostCombo.SelectedIndex;
                CurrentSettings.Orient = (uint)RotationCombo.SelectedIndex;
                CurrentSettings.Saturation = SaturationSlider.Value;
                CurrentSettings.Hue = HueSlider.Value;
                // Only an explicit true counts as checked, so a null (indeterminate) IsChecked
                // stores ASCR as false.
                if (ASCRCB_STD.IsChecked == true)
                {
                    CurrentSettings.ASCR = true;
                }
                else
                {
                    CurrentSettings.ASCR = false;
                }
                // Gaming devices have their own colour temperature combo, so the stored index
                // refers to that combo's item order. The import path maps it through
                // Gaming-specific tables.
                if (DeviceStatus.Series == ProductLine.Gaming)
                {
                    CurrentSettings.ColorTemp = (uint)GamingColorTempCombo.SelectedIndex;
                }
                else
                {
                    CurrentSettings.ColorTemp = (uint)ColorTempCombo.SelectedIndex;
                }
                CurrentSettings.RedGain = ColorRSlider.Value;
                CurrentSettings.GreenGain = ColorGSlider.Value;
                CurrentSettings.BlueGain = ColorBSlider.Value;
                if (DeviceStatus.Series == ProductLine.Portable)
                {
                    CurrentSettings.Orient = (uint)RotationCombo.SelectedIndex;
                }
            }
            // Both flags are updated for every series once the copy is finished. The settings are
            // marked as unchanged, and the previous/next mode value is set to 1.
            UserVariables.UIsSettingsChanged = false;
            UserVariables.UIsPreviousOrNextMode = 1u;
        }

        /// <summary>
        /// Snapshots CurrentSettings into PreviousSettings. The shared picture fields are copied
        /// for every series, and the extra fields only for ProArt.
        /// </summary>
        private void SaveCurrentSettingsToPreviousSettings()
        {
            PreviousSettings.Brightness = CurrentSettings.Brightness;
            PreviousSettings.Contrast = CurrentSettings.Contrast;
            PreviousSettings.OD = CurrentSettings.OD;
            PreviousSettings.BlueFilter = CurrentSettings.BlueFilter;
            PreviousSettings.ShadowBoost = CurrentSettings.ShadowBoost;
            PreviousSettings.Orient = CurrentSettings.Orient;
            PreviousSettings.Saturation = CurrentSettings.Saturation;
            PreviousSettings.Hue = CurrentSettings.Hue;
            PreviousSettings.ASCR = CurrentSettings.ASCR;
            PreviousSettings.ColorTemp = CurrentSettings.ColorTemp;
            PreviousSettings.RedGain = CurrentSettings.RedGain;
            PreviousSettings.GreenGain = CurrentSettings.GreenGain;
            PreviousSettings.BlueGain = CurrentSettings.BlueGain;
            PreviousSettings.Orient = CurrentSettings.Orient;

            // On other series, PreviousSettings keeps its earlier Sharpness, Gamma, offsets,
            // Signal and Backlight. This includes Gaming devices, whose Gamma and Sharpness in
            // CurrentSettings are refreshed from the monitor by SaveUserModeSettingsToList.
            if (DeviceStatus.Series == ProductLine.ProArt)
            {
                PreviousSettings.Sharpness = CurrentSettings.Sharpness;
                PreviousSettings.InputRange = CurrentSettings.InputRange;
                PreviousSettings.Gamma = CurrentSettings.Gamma;
                PreviousSettings.RedOffset = CurrentSettings.RedOffset;
                PreviousSettings.GreenOffset = CurrentSettings.GreenOffset;
                PreviousSettings.BlueOffset = CurrentSettings.BlueOffset;
                PreviousSettings.Signal = CurrentSettings.Signal;
                PreviousSettings.Backlight = CurrentSettings.Backlight;
            }
        }

        /// <summary>
        /// Handles the Import button. A file with the same model and display mode is applied
        /// directly. A file from a different model only shows a warning and returns. A file with a
        /// different mode is applied through SyncFileModeAndOverWriteSettings, but only after the
        /// user confirms. The shared fields modeSettings, importDictionary and importDisplayMode
        /// are overwritten here and read later by the mode-switch path.
        /// </summary>
        private async void Import_Click(object sender, RoutedEventArgs e)
        {
            string errorMessage;
            bool isNewTypeJson = false;
            bool importSuccess = false;

            string path = ImportExportDataHelper.GetUserSelectFilePath();
            string name = Utils.ExtractAndCleanString(DeviceStatus.DeviceName);
            // A null path means no file was chosen. Returning here, before the shared import
            // fields are assigned, leaves the previous import state untouched and sends no usage
            // event.
            if (path == null)
            {
                return;
            }

            // modeSettings is then reassigned to the object loaded from the file. That loaded
            // object is what the model and mode comparisons and the legacy write path read.
            InitialModeSettings(modeSettings);
            modeSettings = ImportExportDataHelper.LoadUserModeSettingsFromFile(path);

            // The same file is read again as raw text and parsed in two ways: into a dictionary of
            // values for the device's series, and into a display mode. A non-null dictionary
            // selects the newer dictionary path, otherwise the legacy field-by-field path through
            // modeSettings is used.
            string jsonVCPSettings = ImportExportDataHelper.ReadJsonFromFile(path);
            importDictionary = importExportManager.ParseJsonAndGetValues(jsonVCPSettings, DeviceStatus.Series);
            importDisplayMode = importExportManager.ParseJsonAndGetDisplayMode(jsonVCPSettings);

            if (importDictionary != null)
            {
                isNewTypeJson = true;
            }

            // Both checks must pass for the direct path. The file's model name is compared with
            // the device name after the same ExtractAndCleanString cleaning that Export uses to
            // write it.
            if (modeSettings.DisplayMode == CurrentSettings.PresentMode && modeSettings.ModelName == name)
            {
                Serilog.Log.Information("[DisplayWidgetCenter::Import_Click] Same Display Mode: " + modeSettings.DisplayMode.ToString());

                // The controls and buttons are hidden and the loading style is shown before any
                // awaited write, so the page cannot be edited while values are being sent.
                ControlGrid.Visibility = Visibility.Hidden;
                Import.Visibility = Visibility.Hidden;
                Export.Visibility = Visibility.Hidden;
                SetLoadingStyle(true);

                // Newer files are written by the manager from the dictionary. Legacy files go
                // through SyncUserModeSettingsFromList, whose result is a final DDC/CI
                // responsiveness check.
                if (isNewTypeJson)
                {
                    importSuccess = await importExportManager.ImportVCPSettingsFromDictionary(hMonitor, importDictionary, DeviceStatus.Series);
                }
                else
                {
                    importSuccess = await SyncUserModeSettingsFromList(modeSettings);
                }

                // InitialFlag is true only while LoadMode runs and is set back to false as soon as
                // it returns. Code that reads the flag therefore sees true only during that
                // reload.
                CurrentSettings.InitialFlag = true;
                LoadMode();
                CurrentSettings.InitialFlag = false;

                // Import BLF, Brightness and ColorTemp Blue Light after navigate the mode
                if (isNewTypeJson & importSuccess)
                {
                    // The & operator evaluates both booleans, and the block runs only when both
                    // are true. After a 2000 ms wait, the blue light related values are written
                    // again from the dictionary and brightness is reloaded. The blue controls are
                    // reloaded only when the manager reports isColorTempUser.
                    await Task.Delay(2000);

                    await importExportManager.ReImportBLFInteractiveSettingsFromDictionary(hMonitor, importDictionary, DeviceStatus.Series);
                    LoadBrightness();
                    if (importExportManager.isColorTempUser)
                    {
                        LoadBlue();
                    }
                }

                // Show Result
                if (importSuccess)
                {
                    // After an await in this async void handler, execution continues on the UI
                    // thread, so the window can be created and shown here directly. Show returns
                    // at once, without waiting for the window to close.
                    CompleteWindow successWindow = new CompleteWindow(true, true, null, mainWindow.Height, mainWindow.Width, "", null)
                    {
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                        Owner = Application.Current.MainWindow,
                    };
                    successWindow.Show();
                }
                else
                {
                    // The error text comes from the localized language dictionary. Because the
                    // handler is already on the UI thread, Dispatcher.Invoke runs the action
                    // synchronously.
                    errorMessage = DeviceStatus.DeviceLanguageDictionary["ImportExportDDCCIError_String"] as string;
                    Action action = () =>
                    {
                        CompleteWindow errorWindow = new CompleteWindow(false, true, null, mainWindow.Height, mainWindow.Width, errorMessage, null)
                        {
                            WindowStartupLocation = WindowStartupLocation.CenterOwner,
                            Owner = Application.Current.MainWindow,
                        };
                        errorWindow.Show();
                    };
                    this.Dispatcher.Invoke(action);
                }
            }
            else
            {
                // The model check comes first, so a file from another model shows the warning and
                // returns before any write and before the usage event.
                if (modeSettings.ModelName != name)
                {
                    ShowWindowForDifferentModel();
                    return;
                }
                // When the modes differ, nothing is written unless ShowWindowForDifferentMode
                // returns true. If the user declines, the log line and usage event below still
                // run.
                if (modeSettings.DisplayMode != CurrentSettings.PresentMode)
                {
                    if (ShowWindowForDifferentMode())
                    {
                        ControlGrid.Visibility = Visibility.Hidden;
                        Import.Visibility = Visibility.Hidden;
                        Export.Visibility = Visibility.Hidden;
                        SetLoadingStyle(true);

                        await SyncFileModeAndOverWriteSettings(isNewTypeJson);
                    }
                }
                Serilog.Log.Information("[DisplayWidgetCenter::Import_Click] Diff DisplayMode: " + modeSettings.DisplayMode.ToString() + " ,PresentMode: " + CurrentSettings.PresentMode.ToString());
            }

            // The discard starts the usage counter without awaiting it. The event is sent for
            // every import that gets past the cancel and model checks.
            _ = appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "Import", "", "", 1);
        }

        /// <summary>
        /// Handles the Export button. It builds the cleaned model name and the mode name, and asks
        /// for a save path; a null path means the dialog was cancelled. It then hides the controls
        /// and exports. Exceptions are only logged, so the user sees no dialog for a failure raised
        /// here.
        /// </summary>
        private async void Export_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string name = Utils.ExtractAndCleanString(DeviceStatus.DeviceName);
                // For an index the mapping does not cover, the mode name is an empty string, and
                // it is passed to the file dialog helper as it is.
                string mode = GetModeNameByPresentModeIndex(DeviceStatus.Series, CurrentSettings.PresentMode);

                string filePath = ImportExportDataHelper.ExportJsonToUserSelectFile(name, mode);
                if (filePath == null)
                {
                    return;
                }

                ControlGrid.Visibility = Visibility.Hidden;
                Import.Visibility = Visibility.Hidden;
                Export.Visibility = Visibility.Hidden;
                SetLoadingStyle(true);

                await ExportDisplayVCPSettings(name, mode, filePath);
                _ = appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "Export", "", "", 1);
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::Export_Click] Error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Captures the control values, rebuilds modeSettings and has the manager produce JSON. The
        /// order matters: SaveSettings fills CurrentSettings, InitialModeSettings zeroes
        /// modeSettings, and SaveUserModeSettingsToList copies only the current series' fields. For
        /// example, ShadowBoost is exported as 0 for ProArt because that branch never sets it.
        /// </summary>
        private async Task ExportDisplayVCPSettings(string name, string mode, string filePath)
        {
            try
            {
                SaveSettings();
                InitialModeSettings(modeSettings);
                SaveUserModeSettingsToList(modeSettings, name, mode);

                // Task.Run moves the manager's DDC/CI reads and JSON building onto a thread-pool
                // thread. The await resumes on the UI thread with the result.
                string jsonVCPSettings = await Task.Run(async () => await importExportManager.GetVCPDataAndModeSettingsAsJson(hMonitor, name, modeSettings, DeviceStatus.Series));

                // Export End
                Action setLoading = () =>
                {
                    SetLoadingStyle(false);
                    ControlGrid.Visibility = Visibility.Visible;
                    Import.Visibility = Visibility.Visible;
                    Export.Visibility = Visibility.Visible;
                };
                // The loading state is cleared and the controls are shown again before the result
                // dialog appears, whether the export succeeded or not.
                this.Dispatcher.Invoke(setLoading);

                // Show Result
                if (jsonVCPSettings == "")
                {
                    // An empty result is treated as a DDC/CI failure. The localized error is shown
                    // and nothing is written to filePath.
                    string errorMessage = DeviceStatus.DeviceLanguageDictionary["ImportExportDDCCIError_String"] as string;
                    Action action = () =>
                    {
                        CompleteWindow errorWindow = new CompleteWindow(false, true, null, mainWindow.Height, mainWindow.Width, errorMessage, null)
                        {
                            WindowStartupLocation = WindowStartupLocation.CenterOwner,
                            Owner = Application.Current.MainWindow,
                        };
                        errorWindow.Show();
                    };
                    this.Dispatcher.Invoke(action);
                }
                else
                {
                    // The file is written only when the manager returned non-empty JSON, and the
                    // success dialog appears only after that write returns.
                    ImportExportDataHelper.SaveJsonToFile(jsonVCPSettings, filePath, name, mode);

                    CompleteWindow successWindow = new CompleteWindow(true, true, null, mainWindow.Height, mainWindow.Width, "", null)
                    {
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                        Owner = Application.Current.MainWindow,
                    };
                    successWindow.Show();
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from SaveJsonToFile after the loading state was
                // cleared, is logged here. The controls are made visible again, and no dialog is
                // shown.
                Serilog.Log.Error("[DisplayWidgetCenter::ExportVCPSettings] Error: " + ex.ToString());
                Action setLoading = () =>
                {
                    SetLoadingStyle(false);
                    ControlGrid.Visibility = Visibility.Visible;
                    Import.Visibility = Visibility.Visible;
                    Export.Visibility = Visibility.Visible;
                };
                this.Dispatcher.Invoke(setLoading);
            }
        }

        /// <summary>
        /// Shows a non-modal warning with the file's model name and the device's cleaned name on
        /// separate lines, followed by a blank line and the localized warning. Import_Click returns
        /// right after this call, so nothing is written. Any exception while building or showing
        /// the window is only logged.
        /// </summary>
        private void ShowWindowForDifferentModel()
        {
            try
            {
                string importModel = (DeviceStatus.DeviceLanguageDictionary["ShowImportModel_String"] as string) + " " + modeSettings.ModelName;
                string targetModel = (DeviceStatus.DeviceLanguageDictionary["ShowTargetModel_String"] as string) + " " + Utils.ExtractAndCleanString(DeviceStatus.DeviceName);
                string warningMessage = DeviceStatus.DeviceLanguageDictionary["ShowModelWaringMessage_String"] as string;
                string message = importModel + "\n" + targetModel + "\n\n" + warningMessage;

                CompleteWindow completeWindow = new CompleteWindow(false, false, "", mainWindow.Height, mainWindow.Width, message, null)
                {
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    Owner = Application.Current.MainWindow,
                };
                completeWindow.Show();
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::ShowCompleteWindow] Error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Asks the user to confirm applying a file whose display mode differs from the current
        /// one. ShowDialog blocks until the window closes. The method returns true only for
        /// UserChoice.OK, and false for any other choice or for an exception.
        /// </summary>
        private bool ShowWindowForDifferentMode()
        {
            try
            {
                string title = null;
                string okText = DeviceStatus.DeviceLanguageDictionary["Confirm_String"] as string;
                // The imported mode's name is looked up with the file's ProductLine, while the
                // target mode's name uses the device's Series. The two labels can therefore come
                // from different name tables.
                string importMode = (DeviceStatus.DeviceLanguageDictionary["ShowImportMode_String"] as string) + " " + GetModeNameByPresentModeIndex(modeSettings.ProductLine, modeSettings.DisplayMode);
                string targetMode = (DeviceStatus.DeviceLanguageDictionary["ShowTargetMode_String"] as string) + " " + GetModeNameByPresentModeIndex(DeviceStatus.Series, CurrentSettings.PresentMode);
                string warningMessage = DeviceStatus.DeviceLanguageDictionary["ShowModeWaringMessage_String"] as string;
                string message = importMode + "\n" + targetMode + "\n\n" + warningMessage;

                OkCancelWindow okCancelWindow = new OkCancelWindow(mainWindow.Height, mainWindow.Width, OkCancelWindow.WindowId.ApplyWaring, title, message, true)
                {
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    Owner = Application.Current.MainWindow,
                    ButtonOk = { Content = okText },
                };
                okCancelWindow.ShowDialog();

                if (okCancelWindow.Result == OkCancelWindow.UserChoice.OK)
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
                Serilog.Log.Error("[DisplayWidgetCenter::ShowOKCancelWindow] Error: " + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Switches the monitor to the file's display mode and waits three seconds. It then writes
        /// the values exactly as the same-mode branch of Import_Click does: dictionary or legacy
        /// path, LoadMode with InitialFlag raised, and the delayed blue light re-import. It finally
        /// shows the result.
        /// </summary>
        private async Task SyncFileModeAndOverWriteSettings(bool isNewType)
        {
            string errorMessage;
            try
            {
                bool importSuccess = false;

                // Import Mode When Preset Mode Diff
                await SetSplendidWithoutLoadMode(importDisplayMode);
                // The value writes start three seconds after SetSplendidWithoutLoadMode returns.
                // This wait is separate from the 2000 ms wait before the blue light re-import.
                await Task.Delay(3000);
                
                // Import Display VCP Settings
                if (isNewType)
                {
                    // The dictionary and importDisplayMode come from the shared fields
                    // Import_Click assigned just before this method was called.
                    importSuccess = await importExportManager.ImportVCPSettingsFromDictionary(hMonitor, importDictionary, DeviceStatus.Series);
                }
                else
                {
                    importSuccess = await SyncUserModeSettingsFromList(modeSettings);
                }

                CurrentSettings.InitialFlag = true;
                LoadMode();
                CurrentSettings.InitialFlag = false;

                // Import BLF, Brightness and ColorTemp Blue Light after navigate the mode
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

                // Show Result
                if (importSuccess)
                {
                    CompleteWindow successWindow = new CompleteWindow(true, true, null, mainWindow.Height, mainWindow.Width, "", null)
                    {
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                        Owner = Application.Current.MainWindow,
                    };
                    successWindow.Show();
                }
                else
                {
                    // Unlike the same-mode branch, this failure message is a fixed English string
                    // and is not looked up in the language dictionary.
                    errorMessage = "Detected a possible issue with DDC/CI communication. To resolve this, please check the connection of your monitor's signal cable and make sure DDC/CI is turned on in the OSD settings.";
                    Action action = () =>
                    {
                        CompleteWindow errorWindow = new CompleteWindow(false, true, null, mainWindow.Height, mainWindow.Width, errorMessage, null)
                        {
                            WindowStartupLocation = WindowStartupLocation.CenterOwner,
                            Owner = Application.Current.MainWindow,
                        };
                        errorWindow.Show();
                    };
                    this.Dispatcher.Invoke(action);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, and no result window is shown.
                Serilog.Log.Error("[DisplayWidgetCenter::SyncFileModeAndOverWriteSettings] Error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Resets every field this method assigns on the given object in place: numbers to 0,
        /// ModelName to an empty string, ProductLine to NONE and ASCR to false. It returns the same
        /// object, and the callers here ignore the return value.
        /// </summary>
        private ImportExportManager InitialModeSettings(ImportExportManager modeSet)
        {
            modeSet.Index = 0;
            modeSet.ModelName = "";
            modeSet.ProductLine = ProductLine.NONE;
            modeSet.DisplayMode = 0;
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
            modeSet.InputRange = 0;
            modeSet.Gamma = 0;
            modeSet.RedOffset = 0;
            modeSet.GreenOffset = 0;
            modeSet.BlueOffset = 0;
            modeSet.Signal = 0;
            modeSet.BackLight = 0;

            return modeSet;
        }

        /// <summary>
        /// Maps a series and a preset mode index to a display name. The result is used in the
        /// export file name and in the mode-mismatch dialog. The same index means different modes
        /// per series: 4 gives User on Gaming and Standard on MainStream or Portable. An unmapped
        /// index, or a series with no table such as NONE, yields an empty string.
        /// </summary>
        private string GetModeNameByPresentModeIndex(ProductLine series, uint index)
        {
            string name = "";
            if (series == ProductLine.Gaming)
            {
                switch (index)
                {
                    case 1:
                        name = "Cinema";
                        break;
                    case 2:
                        name = "Scenery";
                        break;
                    case 3:
                        name = "sRGB";
                        break;
                    case 4:
                        name = "User";
                        break;
                    case 5:
                        name = "Racing";
                        break;
                    case 6:
                        name = "RTS";
                        break;
                    case 7:
                        name = "FPS";
                        break;
                    case 8:
                        name = "MOBA";
                        break;
                }
            }
            else if (series == ProductLine.MainStream || series == ProductLine.Portable)
            {
                switch (index)
                {
                    case 1:
                        name = "Theater";
                        break;
                    case 2:
                        name = "Scenery";
                        break;
                    case 3:
                        name = "sRGB";
                        break;
                    case 4:
                        name = "Standard";
                        break;
                    case 5:
                        name = "Game";
                        break;
                    case 6:
                        name = "NightView";
                        break;
                    case 7:
                        name = "Reading";
                        break;
                    case 8:
                        name = "Darkroom";
                        break;
                    case 9:
                        name = "User";
                        break;
                }
            }
            else if (series == ProductLine.ProArt)
            {
                // ProArt indices are sparse and the case labels are not in numeric order; a switch
                // matches by value, so their order has no effect. For example, 22 gives User 1 and
                // 3841 gives HDR PQ DCI Clip.
                switch (index)
                {
                    case 1:
                        name = "Native";
                        break;
                    case 5:
                        name = "sRGB";
                        break;
                    case 8:
                        name = "AdobeRGB";
                        break;
                    case 9:
                        name = "BT2020";
                        break;
                    case 10:
                        name = "DCI-P3";
                        break;
                    case 31:
                        name = "Display-P3";
                        break;
                    case 32:
                        name = "MModel-P3";
                        break;
                    case 11:
                        name = "DICOM";
                        break;
                    case 14:
                        name = "Rec709";
                        break;
                    case 22:
                        name = "User 1";
                        break;
                    case 23:
                        name = "User 2";
                        break;
                    case 30:
                        name = "User 3";
                        break;
                    case 3840:
                        name = "HDR PQ DCI Optimized";
                        break;
                    case 3841:
                        name = "HDR PQ DCI Clip";
                        break;
                    case 3842:
                        name = "HDR PQ DCI Basic";
                        break;
                    case 4096:
                        name = "HDR PQ BT2020 Optimized";
                        break;
                    case 4097:
                        name = "HDR PQ BT2020 Clip";
                        break;
                    case 4098:
                        name = "HDR PQ BT2020 Basic";
                        break;
                    case 4867:
                        name = "HDR Dolby Vision Dark";
                        break;
                    case 4868:
                        name = "HDR Dolby Vision Bright";
                        break;
                    case 5120:
                        name = "HDR PQ Optimized";
                        break;
                    case 5121:
                        name = "HDR PQ Clip";
                        break;
                    case 5122:
                        name = "HDR PQ Basic";
                        break;
                }
            }
            return name;
        }

        /// <summary>
        /// Writes a legacy mode-settings object to the monitor one value at a time. It returns
        /// false straight away if DDC/CI does not answer. The return values of the vcpAPI setters
        /// are not examined; the result is the final CheckDDCCIStatus call, or false if any
        /// exception is thrown.
        /// </summary>
        private async Task<bool> SyncUserModeSettingsFromList(ImportExportManager list)
        {
            try
            {
                // If CheckDDCCI failed should return false
                if(!CheckDDCCIStatus())
                {
                    return false;
                }

                // Thread.Sleep blocks the calling thread for 50 ms, unlike the awaited Task.Delay
                // pauses that follow it.
                Thread.Sleep(50);

                uint temp_value = 0;
                // Each write is followed by a 100 ms await. The ProArt branch awaits sixteen of
                // these, so it takes at least 1.6 s, plus 200 ms more when the stored blue filter
                // is non-zero.
                int delayTime = 100;

                if (DeviceStatus.Series == ProductLine.ProArt)
                {
                    // When the stored filter is non-zero, the filter is first switched off on the
                    // monitor and on the slider, and is written back at the end. When it is 0, no
                    // filter write happens at all, so the monitor keeps its current filter level.
                    if (list.BlueFilter != 0)
                    {
                        ProArtBlueFilterSlider.Value = 0;
                        vcpAPI.SetBlueLightFilter(hMonitor, 0);
                        await Task.Delay(delayTime);
                    }

                    vcpAPI.SetSharpness(hMonitor, (uint)list.Sharpness);
                    await Task.Delay(delayTime);
                    vcpAPI.SetOD(hMonitor, (uint)list.OD);
                    await Task.Delay(delayTime);

                    // InputRange values 0 to 4 are sent unchanged. Any other stored value leaves
                    // temp_value at its initial 0, so 0 is sent.
                    switch (list.InputRange)
                    {
                        case 0:
                            temp_value = 0;
                            break;
                        case 1:
                            temp_value = 1;
                            break;
                        case 2:
                            temp_value = 2;
                            break;
                        case 3:
                            temp_value = 3;
                            break;
                        case 4:
                            temp_value = 4;
                            break;
                    }
                    vcpAPI.SetProArtInputRange(hMonitor, temp_value);
                    await Task.Delay(delayTime);

                    vcpAPI.SetBrightness(hMonitor, (uint)list.Brightness);
                    await Task.Delay(delayTime);
                    vcpAPI.SetContrast(hMonitor, (uint)list.Contrast);
                    await Task.Delay(delayTime);
                    vcpAPI.SetSaturation(hMonitor, (uint)list.Saturation);
                    await Task.Delay(delayTime);
                    vcpAPI.SetHue(hMonitor, (uint)list.Hue);
                    await Task.Delay(delayTime);
                    // Converts the ColorTemp combo position 0 to 6 into the value sent to the
                    // monitor; for example, position 2 sends 5. An unmatched position leaves
                    // temp_value as the InputRange switch set it, so ColorTemp 9 with InputRange 3
                    // sends 3.
                    switch (list.ColorTemp)
                    {
                        case 0:
                            temp_value = 4;
                            break;
                        case 1:
                            temp_value = 14;
                            break;
                        case 2:
                            temp_value = 5;
                            break;
                        case 3:
                            temp_value = 6;
                            break;
                        case 4:
                            temp_value = 8;
                            break;
                        case 5:
                            temp_value = 15;
                            break;
                        case 6:
                            temp_value = 17;
                            break;
                    }
                    vcpAPI.SetColorPreset(hMonitor, temp_value);
                    await Task.Delay(delayTime);
                    vcpAPI.SetGamma(hMonitor, list.Gamma);
                    await Task.Delay(delayTime);
                    vcpAPI.SetRed(hMonitor, (uint)list.RedGain);
                    await Task.Delay(delayTime);
                    vcpAPI.SetGreen(hMonitor, (uint)list.GreenGain);
                    await Task.Delay(delayTime);
                    vcpAPI.SetBlue(hMonitor, (uint)list.BlueGain);
                    await Task.Delay(delayTime);
                    vcpAPI.SetBlackLevelRed(hMonitor, (uint)list.RedOffset);
                    await Task.Delay(delayTime);
                    vcpAPI.SetBlackLevelGreen(hMonitor, (uint)list.GreenOffset);
                    await Task.Delay(delayTime);
                    vcpAPI.SetBlackLevelBlue(hMonitor, (uint)list.BlueOffset);
                    await Task.Delay(delayTime);
                    if(list.BlueFilter != 0)
                    {
                        vcpAPI.SetBlueLightFilter(hMonitor, (uint)list.BlueFilter);
                        await Task.Delay(delayTime);
                    }

                    await Task.Delay(delayTime);
                    // Orientation is applied only by setting the combo's SelectedIndex, with no
                    // vcpAPI call here. A stored uint.MaxValue casts to -1, which leaves the combo
                    // with no selection.
                    ProArtRotationCombo.SelectedIndex = (int)list.Orient;
                }
                else
                {
                    // In this branch the filter is switched off only on the monitor. The slider is
                    // not reset, unlike in the ProArt branch.
                    if (list.BlueFilter != 0)
                    {
                        vcpAPI.SetBlueLightFilter(hMonitor, 0);
                        await Task.Delay(delayTime);
                    }

                    vcpAPI.SetBrightness(hMonitor, (uint)list.Brightness);
                    await Task.Delay(delayTime);
                    vcpAPI.SetContrast(hMonitor, (uint)list.Contrast);
                    await Task.Delay(delayTime);
                    vcpAPI.SetOD(hMonitor, (uint)list.OD);
                    await Task.Delay(delayTime);
                    HueSlider.Value = list.Hue; // Fix: hue will be set to 0 when mode change
                    vcpAPI.SetHue(hMonitor, (uint)list.Hue);
                    await Task.Delay(delayTime);
                    // ASCR is applied only through the check box's IsChecked. The 100 ms delay
                    // still follows.
                    ASCRCB_STD.IsChecked = list.ASCR;
                    await Task.Delay(delayTime);

                    // ShadowBoost values 0 to 4 are sent unchanged. Any other value leaves
                    // temp_value at 0, since nothing earlier in this branch assigned it.
                    switch (list.ShadowBoost)
                    {
                        case 0:
                            temp_value = 0;
                            break;
                        case 1:
                            temp_value = 1;
                            break;
                        case 2:
                            temp_value = 2;
                            break;
                        case 3:
                            temp_value = 3;
                            break;
                        case 4:
                            temp_value = 4;
                            break;
                    }
                    vcpAPI.SetShadowBoost(hMonitor, temp_value);
                    await Task.Delay(delayTime);

                    vcpAPI.SetSaturation(hMonitor, (uint)list.Saturation);
                    await Task.Delay(delayTime);

                    // Gaming devices use one of two colour temperature tables, chosen by the
                    // Contains test on the upper-cased device name: the first maps four positions
                    // and the second maps eight. For example, position 5 sends 8 with the second
                    // table, but matches nothing in the first, so the ShadowBoost value is sent.
                    if (DeviceStatus.Series == ProductLine.Gaming)
                    {
                        if (DeviceStatus.DeviceName.ToUpper().Contains("VG"))
                        {
                            switch (list.ColorTemp)
                            {
                                case 0:
                                    temp_value = 8;
                                    break;
                                case 1:
                                    temp_value = 6;
                                    break;
                                case 2:
                                    temp_value = 5;
                                    break;
                                case 3:
                                    temp_value = 11;
                                    break;
                            }
                        }
                        else
                        {
                            switch (list.ColorTemp)
                            {
                                case 0:
                                    temp_value = 3;
                                    break;
                                case 1:
                                    temp_value = 4;
                                    break;
                                case 2:
                                    temp_value = 5;
                                    break;
                                case 3:
                                    temp_value = 6;
                                    break;
                                case 4:
                                    temp_value = 7;
                                    break;
                                case 5:
                                    temp_value = 8;
                                    break;
                                case 6:
                                    temp_value = 9;
                                    break;
                                case 7:
                                    temp_value = 11;
                                    break;
                            }
                        }
                        // In the Gaming branch, gamma and sharpness are applied right after the
                        // preset with no delay between them. The shared 100 ms wait comes only
                        // after the whole branch.
                        vcpAPI.SetColorPreset(hMonitor, temp_value);
                        if(list.Gamma != 254) // 254 means gamma not found
                        {
                            this.SetGammaForGaming(list.Gamma);
                        }

                        if (list.Sharpness != 254) // 254 means sharpness not found
                        {
                            this.SetSharpnessForGaming((uint)list.Sharpness);
                        }
                    }
                    else
                    {
                        // Non-Gaming series use the same four-entry mapping as the first Gaming
                        // table. An unmatched position again sends the ShadowBoost value left in
                        // temp_value.
                        switch (list.ColorTemp)
                        {
                            case 0:
                                temp_value = 8;
                                break;
                            case 1:
                                temp_value = 6;
                                break;
                            case 2:
                                temp_value = 5;
                                break;
                            case 3:
                                temp_value = 11;
                                break;
                        }
                        vcpAPI.SetColorPreset(hMonitor, temp_value);
                    }
                    await Task.Delay(delayTime);
                    vcpAPI.SetRed(hMonitor, (uint)list.RedGain);
                    await Task.Delay(delayTime);
                    vcpAPI.SetGreen(hMonitor, (uint)list.GreenGain);
                    await Task.Delay(delayTime);
                    vcpAPI.SetBlue(hMonitor, (uint)list.BlueGain);
                    await Task.Delay(delayTime);

                    // The blue filter is written last, after all colour values, and only when the
                    // stored level is non-zero. This matches the switch-off done at the start.
                    if (list.BlueFilter != 0)
                    {
                        vcpAPI.SetBlueLightFilter(hMonitor, (uint)list.BlueFilter);
                        await Task.Delay(delayTime);
                    }

                    RotationCombo.SelectedIndex = (int)list.Orient;
                }

                // Success here means only that the monitor still answers a brightness read after
                // all the writes.
                return CheckDDCCIStatus();
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::SyncUserModeSettingsFromList] Error: " + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Copies CurrentSettings into an export object, tagging it with the cleaned model name,
        /// the device series and the present mode. Only the fields of the current series' branch
        /// are set; the rest keep the values InitialModeSettings gave them when it ran first, as it
        /// does in ExportDisplayVCPSettings.
        /// </summary>
        private void SaveUserModeSettingsToList(ImportExportManager settings, string name, string mode)
        {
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
                if (DeviceStatus.Series == ProductLine.Gaming)
                {
                    // Get Gamma, Sharpness Value from monitor
                    CurrentSettings.Gamma = this.LoadGammaForGaming();
                    // LoadGammaForGaming returns 254 when the read fails. That value is stored as
                    // it is, and the import path tests for it before applying gamma.
                    settings.Gamma = CurrentSettings.Gamma;
                    // The same pattern holds for sharpness: CurrentSettings is updated from the
                    // monitor as a side effect of building the export object.
                    CurrentSettings.Sharpness = this.LoadSharpnessForGaming();
                    settings.Sharpness = CurrentSettings.Sharpness;
                }
                else if (DeviceStatus.Series == ProductLine.Portable)
                {
                    settings.Orient = CurrentSettings.Orient;
                }
            }
        }

        /// <summary>
        /// Reads gamma from the monitor and returns the raw current value, or 254 when the value is
        /// unusable. The high and low bytes of current and max are checked separately: if both high
        /// bytes are 0, the low bytes are tested for 254, otherwise the high bytes are. For
        /// example, 0x0003 with max 0x0005 returns 3, 0x0203 with max 0x0400 returns 515, and
        /// 0xFE00 returns 254.
        /// </summary>
        private uint LoadGammaForGaming()
        {
            uint current = 0;
            uint max = 0;
            // The loop makes up to eleven attempts and sleeps Delay_Time before each retry, but
            // not before the first. It stops at the first successful read. If every read fails,
            // current and max hold whatever the last call left.
            for (int k = 0; k <= 10; k++)
            {
                if (k > 0)
                {
                    Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                }

                if (vcpAPI.GetGamma(hMonitor, ref current, ref max))
                {
                    break;
                }
            }

            Serilog.Log.Information("[DisplayWidgetCenter::LoadGammaForGaming] Gamma: " + current + " Max: " + max);

            uint gamma_0 = (current & 0xFF00) >> 8;
            uint gamma_1 = current & 0x00FF;

            uint max_0 = (max & 0xFF00) >> 8;
            uint max_1 = max & 0x00FF;

            // A max of 0 counts as a failed read and returns 254, the same marker
            // SyncUserModeSettingsFromList tests before applying gamma.
            if (max == 0)
            {
                return 254;
            }
            else
            {
                if (gamma_0 == 0 && max_0 == 0)
                {
                    if (gamma_1 == 254 || max_1 == 254)
                    {
                        return 254;
                    }
                    else
                    {
                        return current;
                    }
                }
                else
                {
                    if (gamma_0 == 254 || max_0 == 254)
                    {
                        return 254;
                    }
                    else
                    {
                        return current;
                    }
                }
            }
        }

        // Try to check DDCCI With Brightness Only
        private bool CheckDDCCIStatus()
        {
            // Tries up to four brightness reads and returns true on the first one that succeeds;
            // the values read are discarded. The sleeps block the calling thread, so a monitor
            // that never answers costs three Delay_Time sleeps plus four calls; with a Delay_Time
            // of 50 ms, that is 150 ms of sleeping.
            uint current = 0;
            uint max = 0;
            for (int k = 0; k <= 3; k++)
            {
                if (k > 0)
                {
                    Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                }

                if (vcpAPI.GetBrightness(hMonitor, ref current, ref max))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
