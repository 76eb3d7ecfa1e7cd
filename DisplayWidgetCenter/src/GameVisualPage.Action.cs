/*
 * Handles the Game Visual page's user actions: color temperature labels and RGB sliders, display
 * orientation and auto rotation, the AI Visual engine, AI mode selection, the AI analysis window
 * and the left and right navigation buttons. Most AI actions take no effect locally but call
 * mainWindow.CallFromPage, which targets AppSync with a numeric code and a method name such as
 * "SetAiVisualOnOff" or "SyncAiModeSettings". AI mode choices live in aiSettingsList and are
 * written back through AISwitchHelper after each change. An engine download runs on the thread
 * pool, and updateTimer polls the static AIEngineUpdater flags. Each tick marshals back to the
 * dispatcher to update engineWindow and to reset the engine once the update is done.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Serilog;
using Screen = System.Windows.Forms.Screen;

namespace DisplayWidgetCenter
{
    public partial class GameVisualPage : BasePage
    {

        #region Color Tempature

        /// <summary>
        /// Get settings name based on color temperature setting to update dialogs
        /// </summary>
        /// <param name="index">Color temperature index</param>
        /// <returns>Color setting name</returns>
        private string GetColorTempNameByIndex(int index)
        {
            // "None" is what callers get for any index the selected table has no case for, such as
            // 8 on NonARGB, 7 on ProArt or 4 on other series.
            string result = "None";
            // A NonARGB device whose upper-cased name contains "VG" skips this table and falls
            // through to the Cool/Normal/Warm/User table below, because it is not ProArt. Example:
            // a NonARGB device with no "VG" in its name gets "6500K" for index 2, but a NonARGB
            // "VG" device gets "Warm" for the same index.
            if ((DeviceStatus.Series == ProductLine.NonARGB) && (!DeviceStatus.DeviceName.ToUpper().Contains("VG")))
            {
                switch (index)
                {
                    case 0:
                        result = "4000K";
                        break;
                    case 1:
                        result = "5000K";
                        break;
                    case 2:
                        result = "6500K";
                        break;
                    case 3:
                        result = "7500K";
                        break;
                    case 4:
                        result = "8200K";
                        break;
                    case 5:
                        result = "9300K";
                        break;
                    case 6:
                        result = "10000K";
                        break;
                    case 7:
                        result = "User";
                        break;
                }
            }
            else if (DeviceStatus.Series == ProductLine.ProArt)
            {
                // The ProArt table has seven entries (0 to 6) and ends with two named modes rather
                // than a Kelvin value. For example, index 5 returns "P3-Theater".
                switch (index)
                {
                    case 0:
                        result = "5000K";
                        break;
                    case 1:
                        result = "5500K";
                        break;
                    case 2:
                        result = "6500K";
                        break;
                    case 3:
                        result = "7500K";
                        break;
                    case 4:
                        result = "9300K";
                        break;
                    case 5:
                        result = "P3-Theater";
                        break;
                    case 6:
                        result = "M Model";
                        break;
                }
            }
            else
            {
                // Any series other than NonARGB without "VG" and ProArt uses this four-entry
                // table, so index 3 returns "User" here but "7500K" on the other two tables.
                switch (index)
                {
                    case 0:
                        result = "Cool";
                        break;
                    case 1:
                        result = "Normal";
                        break;
                    case 2:
                        result = "Warm";
                        break;
                    case 3:
                        result = "User";
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// ProArt devices have their own set of R, G and B sliders and value boxes, so the series
        /// decides which set is toggled. The other set is left untouched.
        /// </summary>
        private void ColorSliderStatus(bool isEnable)
        {
            if (DeviceStatus.Series == ProductLine.ProArt)
            {
                if (isEnable)
                {
                    ProArtColorRSlider.IsEnabled = true;
                    ProArtColorGSlider.IsEnabled = true;
                    ProArtColorBSlider.IsEnabled = true;

                    ProArtColorRValue.IsEnabled = true;
                    ProArtColorGValue.IsEnabled = true;
                    ProArtColorBValue.IsEnabled = true;

                }
                else
                {
                    // The sliders are zeroed while CurrentSettings.NotRestoreFlag is set, and the
                    // flag is cleared right after. Any value-changed logic that reads the flag
                    // sees it set only for these three resets.
                    CurrentSettings.NotRestoreFlag = true;

                    ProArtColorRSlider.Value = 0;
                    ProArtColorGSlider.Value = 0;
                    ProArtColorBSlider.Value = 0;

                    CurrentSettings.NotRestoreFlag = false;

                    // Values are reset before the controls are disabled, so a disabled slider
                    // always shows 0 rather than the last user value.
                    ProArtColorRSlider.IsEnabled = false;
                    ProArtColorGSlider.IsEnabled = false;
                    ProArtColorBSlider.IsEnabled = false;

                    ProArtColorRValue.IsEnabled = false;
                    ProArtColorGValue.IsEnabled = false;
                    ProArtColorBValue.IsEnabled = false;
                }
            }
            else
            {
                if (isEnable)
                {
                    ColorRSlider.IsEnabled = true;
                    ColorGSlider.IsEnabled = true;
                    ColorBSlider.IsEnabled = true;

                    ColorRValue.IsEnabled = true;
                    ColorGValue.IsEnabled = true;
                    ColorBValue.IsEnabled = true;

                }
                else
                {
                    // Same zero-then-disable order as the ProArt branch, with NotRestoreFlag
                    // bracketing only the three value assignments.
                    CurrentSettings.NotRestoreFlag = true;

                    ColorRSlider.Value = 0;
                    ColorGSlider.Value = 0;
                    ColorBSlider.Value = 0;

                    CurrentSettings.NotRestoreFlag = false;

                    ColorRSlider.IsEnabled = false;
                    ColorGSlider.IsEnabled = false;
                    ColorBSlider.IsEnabled = false;

                    ColorRValue.IsEnabled = false;
                    ColorGValue.IsEnabled = false;
                    ColorBValue.IsEnabled = false;
                }
            }
        }
        #endregion


        #region Orientation
        /// <summary>
        /// Execute rotation content
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">SelectionChangedEventArgs</param>
        private void Orientation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // DeviceIndex defaults to 0, so if no RotateList entry matches, the first screen in
            // Screen.AllScreens is rotated.
            int DeviceIndex = 0;
            int MirageType = 0;
            int selectIndex = 0;
            object SelectedContentObject = null;
            Orientations newOrientation = Orientations.DEGREES_CW_0;

            // Changes raised while the page is still initializing are ignored, so setting the
            // combo's starting selection does not rotate the display.
            if (isInitial)
            {
                return;
            }

            // NonARGB and MainStream series never rotate from here. The handler returns before
            // recording the selection in UserVariables.
            if (DeviceStatus.Series == ProductLine.NonARGB || DeviceStatus.Series == ProductLine.MainStream)
            {
                return;
            }

            ComboBox senderCombox = sender as ComboBox;

            if (null != senderCombox)
            {
                // The combo's Name decides which saved setting is written. An unknown sender
                // leaves selectIndex at 0, and later code treats that as the 0-degree choice.
                switch (senderCombox.Name)
                {
                    case "RotationCombo":
                        selectIndex = RotationCombo.SelectedIndex;
                        SelectedContentObject = RotationCombo.SelectedItem;
                        UserVariables.UOrientation = selectIndex;
                        break;

                    case "ProArtRotationCombo":
                        selectIndex = ProArtRotationCombo.SelectedIndex;
                        SelectedContentObject = ProArtRotationCombo.SelectedItem;
                        UserVariables.UProArtOrientation = selectIndex;
                        break;

                    default:
                        break;
                }
            }

            // The selected index is already stored in UserVariables at this point, so a negative
            // SelectDevice only skips the rotation itself, not the saved choice.
            if (mainWindow.SelectDevice >= 0)
            {
                if (DeviceStatus.DeviceName != null)
                {
                    string SelectedDeviceName = DeviceStatus.DeviceName;

                    // A RotateList entry counts only when both its friendly name matches the
                    // device name and its serial number matches the present monitor's. The entry's
                    // name must also be non-empty, which keeps two monitors of the same model
                    // apart.
                    foreach (var S in MainWindow.PresentMonitor.RotateList)
                    {
                        if (SelectedDeviceName == S.DeviceFriendName)
                        {
                            if (S.DeviceFriendName != "" && MainWindow.PresentMonitor.serialnumber == S.SeriesNumber)
                            {
                                DeviceIndex = S.DeviceIndex;
                                break;
                            }
                        }
                    }
                }

                // MirageType is 0 whether or not DLMiraList has entries, so the rotation below
                // takes the case 0 path with a Screen object.
                if (DisplayVariables.DLMiraList.Count > 0)
                {
                    MirageType = 0;
                }

                Log.Information($"[DisplayWidgetCenter::Orientation_SelectionChanged] Monitor Index: {DeviceIndex}");
                Log.Information($"[DisplayWidgetCenter::Orientation_SelectionChanged] Monitor Type: {MirageType}");
                if (SelectedContentObject != null)
                {
                    Log.Information($"[DisplayWidgetCenter::Orientation_SelectionChanged] Target Orientation: {SelectedContentObject}");
                }
            }
            else
            {
                return;
            }


            // The rotation manager is created lazily on the first real selection. It is synced to
            // the current monitor and its auto-pivot procedure is set up before any command is
            // sent to it.
            if (autoRotationManager == null)
            {
                autoRotationManager = new AutoRotationManager();
                Screen[] allScreens = Screen.AllScreens;
                Screen systemScreen = Screen.AllScreens[DeviceIndex];
                autoRotationManager.SyncDeviceParameters(MainWindow.PresentMonitor.ptr, DeviceStatus.DeviceName, MainWindow.PresentMonitor.serialnumber, allScreens, systemScreen, MainWindow.PresentMonitor.RotateList, DisplayManager.IsAllDualDisplayExist);
                autoRotationManager.SetAutoPivotProcedure();
            }

            // Index 4 is the auto-rotation choice. The manager is re-synced with the current
            // screens first, so auto pivot acts on the monitor found above even if the screen
            // layout changed since the manager was created.
            if (selectIndex == 4)
            {
                Screen[] allScreens = Screen.AllScreens;
                Screen systemScreen = Screen.AllScreens[DeviceIndex];
                autoRotationManager.SyncDeviceParameters(MainWindow.PresentMonitor.ptr, DeviceStatus.DeviceName, MainWindow.PresentMonitor.serialnumber, allScreens, systemScreen, MainWindow.PresentMonitor.RotateList, DisplayManager.IsAllDualDisplayExist);
                SetAutoPivotStatus(true);
                // Usage events are counted only when CurrentSettings.InitialFlag is false, so
                // restoring a saved orientation at startup is not reported as a user choice.
                if (!CurrentSettings.InitialFlag)
                {
                    appEvent.SendCountEvent(AppCenterCloudEvent.DateType.Month,
                                            CloudEventName.CloudEventSeries,
                                            CloudEventName.CloudEventModelName,
                                            "Auto Rotation",
                                            "ON");
                }
            }
            else
            {
                // Any index other than 4 turns auto pivot off before a fixed orientation is
                // applied, so the two never run together.
                SetAutoPivotStatus(false);
                if (!CurrentSettings.InitialFlag)
                {
                    appEvent.SendCountEvent(AppCenterCloudEvent.DateType.Month,
                                         CloudEventName.CloudEventSeries,
                                         CloudEventName.CloudEventModelName,
                                         "Auto Rotation",
                                         "OFF");
                }

                switch (MirageType)
                {
                    case 0: // Not Mirage
                        // Indices 0 to 3 map to 0, 90, 180 and 270 degrees clockwise. Any other
                        // index keeps the DEGREES_CW_0 value set at the top.
                        switch (selectIndex)
                        {
                            case 0:
                                newOrientation = Orientations.DEGREES_CW_0;
                                break;
                            case 1:
                                newOrientation = Orientations.DEGREES_CW_90;
                                break;
                            case 2:
                                newOrientation = Orientations.DEGREES_CW_180;
                                break;
                            case 3:
                                newOrientation = Orientations.DEGREES_CW_270;
                                break;
                            default:
                                break;
                        }
                        // Case 0 passes the target as a Screen from Screen.AllScreens and leaves
                        // the index argument at 0.
                        autoRotationManager.AssignRotationCommand(Screen.AllScreens[DeviceIndex], 0, newOrientation, 0);
                        break;
                    case 1:
                        switch (selectIndex)
                        {
                            case 0:
                                newOrientation = Orientations.DEGREES_CW_0;
                                break;
                            case 1:
                                newOrientation = Orientations.DEGREES_CW_90;
                                break;
                            case 2:
                                newOrientation = Orientations.DEGREES_CW_180;
                                break;
                            case 3:
                                newOrientation = Orientations.DEGREES_CW_270;
                                break;
                            default:
                                break;
                        }
                        autoRotationManager.AssignRotationCommand(null, DeviceIndex, newOrientation, 1);
                        break;
                    case 2:
                        switch (selectIndex)
                        {
                            case 0:
                                newOrientation = Orientations.DEGREES_CW_0;
                                break;
                            case 1:
                                newOrientation = Orientations.DEGREES_CW_90;
                                break;
                            case 2:
                                newOrientation = Orientations.DEGREES_CW_180;
                                break;
                            case 3:
                                newOrientation = Orientations.DEGREES_CW_270;
                                break;
                            default:
                                break;
                        }
                        autoRotationManager.AssignRotationCommand(null, DeviceIndex, newOrientation, 2);
                        break;
                    default:
                        break;
                }
            }

            // Height follows Width at a fixed ratio of 0.639. For example, a Width of 1000 becomes
            // 999 and Height becomes 999 × 0.639 = 638.361.
            Width -= 1; // Temp solution for main window UI refresh issue
            Height = Width * 0.639;
            Log.Debug($"[DisplayWidgetCenter::SetOrientation] New Width: {Width}");
            Log.Debug($"[DisplayWidgetCenter::SetOrientation] New Height: {Height}");
        }

        #endregion


        #region AI Visual Action

        /// <summary>
        /// Shows a modal confirm box that is worded as an install or as an update. Only an Ok
        /// answer starts AiEngineUpdateProcess, and a cancel leaves everything unchanged.
        /// </summary>
        private void ShowWindowToAskEngineUpdate(bool isNewInstall)
        {
            string windowTitle = null;
            string windowDescription = null;
            bool isInstall = false;

            if (isNewInstall)
            {
                isInstall = true;
                windowTitle = DeviceStatus.DeviceLanguageDictionary["InstallAiEngine_String"] as string;
                windowDescription = DeviceStatus.DeviceLanguageDictionary["InstallAiEngineMessage_String"] as string;
            }
            else
            {
                isInstall = false;
                windowTitle = DeviceStatus.DeviceLanguageDictionary["UpdateAiEngine_String"] as string;
                windowDescription = DeviceStatus.DeviceLanguageDictionary["UpdateAiEngineMessage_String"] as string;
            }

            var okString = DeviceStatus.DeviceLanguageDictionary["Confirm_String"] as string;
            // The window is sized from mainWindow's current Height and Width, and its Ok button
            // text is replaced with the localized confirm string.
            OkCancelWindow engineUpdateWindow = new OkCancelWindow(mainWindow.Height, mainWindow.Width, OkCancelWindow.WindowId.ApplyWaring, windowTitle, windowDescription, false)
            {
                ButtonOk = { Content = okString }
            };

            // ShowDialog blocks until the user answers, so Result is final when it is read below.
            engineUpdateWindow.ShowDialog();

            if (engineUpdateWindow.Result == OkCancelWindow.Status.Ok)
            {
                // isAIUnChecked is cleared after the update process starts, so the branch in
                // AI_Checked that depends on it does not run again.
                AiEngineUpdateProcess(isNewInstall);
                isAIUnChecked = false;

                if (isInstall)
                {
                    appEvent.SendCountEvent(AppCenterCloudEvent.DateType.Month,
                                            CloudEventName.CloudEventSeries,
                                            CloudEventName.CloudEventModelName,
                                            "Download AIEngine",
                                            "Install");
                }
                else
                {
                    appEvent.SendCountEvent(AppCenterCloudEvent.DateType.Month,
                                            CloudEventName.CloudEventSeries,
                                            CloudEventName.CloudEventModelName,
                                            "Download AIEngine",
                                            "Update");
                }
            }
        }


        /// <summary>
        /// The engine process is terminated before the AI mode check, so an existing process is
        /// stopped even when AI mode is off and the method returns false.
        /// </summary>
        private bool CheckAiEngineStatus()
        {
            bool isAiEngineNeedUpdate = false;
            aiEngineUpdater.TerminateExistAIEngineProcess();

            if (!isAIModeEnable)
            {
                return isAiEngineNeedUpdate;
            }

            // The installed version is stored in UserVariables first and is then compared by
            // GetXmlEngineVersion. A true result from that comparison is the only path that
            // returns true.
            UserVariables.UAiEngineVersion = aiEngineUpdater.GetEngineCurrentVersion();
            if (aiEngineUpdater.GetXmlEngineVersion(UserVariables.UAiEngineVersion))
            {
                Log.Information("[DisplayWidgetCenter::CheckAiEngineStatus] Engine has new version !!");
                return isAiEngineNeedUpdate = true;
            }
            return isAiEngineNeedUpdate;
        }
        #endregion


        #region AI Visual Function

        /// <summary>
        /// Enabling the checkbox clears isResetAi, which AiReset_Click and SetTweakerBehavior set,
        /// and so marks the end of a reset.
        /// </summary>
        public void SetAiCheckBoxEnable(bool isEnable)
        {
            if (isEnable == true)
            {
                if (isResetAi == true)
                {
                    isResetAi = false;
                }
            }

            Action action = new Action(() =>
            {
                isAiEngineReady = isEnable;
                Ai.IsEnabled = isEnable;
            });

            // Dispatcher.Invoke runs the update on the page's UI thread and waits for it. That
            // lets background engine code call this method and set Ai.IsEnabled directly.
            this.Dispatcher.Invoke(action);
        }

        /// <summary>
        /// Both branches use the same command name and differ only in the numeric code. Any
        /// exception from CallFromPage is logged and not rethrown.
        /// </summary>
        private void SetAiVisualEnable(bool isEnable)
        {
            try
            {
                if (isEnable)
                {
                    mainWindow.CallFromPage(MainWindow.ControlBehavior.GameVisual, MainWindow.ControlBehavior.AppSync, 4, 0, "SetAiVisualOnOff", "", true); // AI Engine Start
                }
                else
                {
                    mainWindow.CallFromPage(MainWindow.ControlBehavior.GameVisual, MainWindow.ControlBehavior.AppSync, 5, 0, "SetAiVisualOnOff", "", true); // AI Engine Stop
                }
            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::SetAiVisualEnable] Error: " + e.ToString());
            }
        }

        private void AI_Checked(object sender, RoutedEventArgs e)
        {
            // Only NonARGB devices with AI mode enabled take this path. It re-sends the AI on
            // command after the box was unchecked, but only when the engine is installed.
            if (isAIModeEnable && DeviceStatus.Series == ProductLine.NonARGB)
            {
                if (isAIUnChecked == true)
                {
                    isAIUnChecked = false;

                    if (aiEngineUpdater.IsAiEngineExist == true)
                    {
                        mainWindow.CallFromPage(MainWindow.ControlBehavior.GameVisual, MainWindow.ControlBehavior.AppSync, 8, 0, "SetAiVisualOnOff", "", true);
                        appEvent.SendCountEvent(AppCenterCloudEvent.DateType.Month,
                                                CloudEventName.CloudEventSeries,
                                                CloudEventName.CloudEventModelName,
                                                "AI Visual",
                                                "ON");
                        isAION = true;
                    }
                }
            }

            // A missing engine always leads to the install prompt and skips
            // SetBehaviorBySaveStatus, so the AI mode is not applied until an engine exists.
            if (!aiEngineUpdater.IsAiEngineExist)
            {
                ShowWindowToAskEngineUpdate(true);
                return;
            }

            SetBehaviorBySaveStatus(99);
        }

        /// <summary>
        /// The layout is switched before the engine is started or stopped. Because
        /// SetAiVisualEnable catches its own errors, IsAiEngineWorking follows isEnable even if the
        /// AppSync call failed.
        /// </summary>
        public void SetAiVisualAndControlLayout(bool isEnable)
        {
            try
            {
                SetAiControlLayout(isEnable);
                SetAiVisualEnable(isEnable);
                IsAiEngineWorking = isEnable;
            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::SetAiVisualAndControlLayout] Error: " + e.ToString());
            }
        }
        #endregion

        #region AI Visual Mode

        /// <summary>
        /// Clean Ai Default Mode
        /// </summary>
        private void CleanAiDefaultMode()
        {
            // Clears IsSetDefault on every entry, so at most one mode is marked as default once a
            // caller sets a new one.
            foreach (AISwitchHelper setting in aiSettingsList)
            {
                setting.IsSetDefault = false;
            }
        }

        /// <summary>
        /// Get Ai Visual Settings from Json file
        /// </summary>
        private void LoadUserAiSettingsFromJson()
        {
            try
            {
                // The loaded list replaces aiSettingsList and is then pushed into the checkboxes,
                // the default combo and the keep/default radio pair. A load or sync error is
                // logged and the previous list is kept.
                aiSettingsList = AISwitchHelper.LoadAiVisualModeSettings();
                SyncAiModeUIFromJson(aiSettingsList);
            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::LoadUserAiSettingsFromJson] Error: " + e.ToString());
            }
        }

        /// <summary>
        /// Save Ai Visual Settings to Json
        /// </summary>
        private void SaveUserAiSettingsToJson()
        {
            // Writes the whole aiSettingsList. Every mode change, default change and keep-mode
            // change ends here before AppSync is told to resync.
            AISwitchHelper.SaveAiVisualModeSettings(aiSettingsList);
        }

        /// <summary>
        /// Sync UI With Json Settings
        /// </summary>
        /// <param name="aList"></param>
        private void SyncAiModeUIFromJson(List<AISwitchHelper> aList)
        {
            // Reads the aiSettingsList field, which LoadUserAiSettingsFromJson assigns just before
            // calling this method. Entries whose Name has no case here are skipped.
            foreach (AISwitchHelper setting in aiSettingsList)
            {
                switch (setting.Name)
                {
                    case AISwitchHelper.SplendidGroup.Scenery:
                        Scenery_Select.IsChecked = setting.IsEnable;
                        break;
                    case AISwitchHelper.SplendidGroup.sRGB:
                        SRGB_Select.IsChecked = setting.IsEnable;
                        break;
                    case AISwitchHelper.SplendidGroup.Racing:
                        Racing_Select.IsChecked = setting.IsEnable;
                        break;
                    case AISwitchHelper.SplendidGroup.RTS:
                        RTS_Select.IsChecked = setting.IsEnable;
                        break;
                    case AISwitchHelper.SplendidGroup.FPS:
                        FPS_Select.IsChecked = setting.IsEnable;
                        break;
                    case AISwitchHelper.SplendidGroup.MOBA:
                        MOBA_Select.IsChecked = setting.IsEnable;
                        break;
                }
            }

            // The saved default index is applied to the combo as stored, and KeepMode or
            // DafaultMode is then checked from UserVariables.UIsKeepMode.
            DefaultModeCombo.SelectedIndex = UserVariables.UAiDefaultIndex;

            if (UserVariables.UIsKeepMode)
            {
                KeepMode.IsChecked = true;
            }
            else
            {
                DafaultMode.IsChecked = true;
            }
        }

        /// <summary>
        /// The mode tiles sit about 123 px apart. With AI shown, Ai takes the first slot and every
        /// other tile moves one slot right, and the grid grows by one slot from 968 to 1091. For
        /// example, RTS is at 123 here and at 0 when AI is hidden.
        /// </summary>
        private void ResetGameVisualLayout(bool isEnable)
        {
            if (isEnable)
            {
                ScrollViewer_Grid.Width = 1091;
                Ai.Visibility = Visibility.Visible;
                User2.Visibility = Visibility.Hidden;

                Ai.Margin = new Thickness(0, 37, 0, 0);
                RTS.Margin = new Thickness(123, 37, 0, 0);
                FPS.Margin = new Thickness(246, 37, 0, 0);
                Cinema.Margin = new Thickness(369, 37, 0, 0);
                Scenery.Margin = new Thickness(491, 37, 0, 0);
                Racing.Margin = new Thickness(614, 37, 0, 0);
                SRGB.Margin = new Thickness(737, 37, 0, 0);
                MOBA.Margin = new Thickness(860, 37, 0, 0);
                User.Margin = new Thickness(983, 37, 0, 0);
            }
            else
            {

                // Without AI, User2 is made visible and the Ai tile is hidden, but Ai's margin is
                // not reset.
                ScrollViewer_Grid.Width = 968;
                Ai.Visibility = Visibility.Hidden;
                User2.Visibility = Visibility.Visible;

                RTS.Margin = new Thickness(0, 37, 0, 0);
                FPS.Margin = new Thickness(123, 37, 0, 0);
                Cinema.Margin = new Thickness(246, 37, 0, 0);
                Scenery.Margin = new Thickness(369, 37, 0, 0);
                Racing.Margin = new Thickness(491, 37, 0, 0);
                SRGB.Margin = new Thickness(614, 37, 0, 0);
                MOBA.Margin = new Thickness(737, 37, 0, 0);
                User.Margin = new Thickness(860, 37, 0, 0);
            }
        }

        /// <summary>
        /// The AI control grid and the normal control grid swap visibility. Import and Export are
        /// hidden while the AI grid shows.
        /// </summary>
        private void SetAiControlLayout(bool isSetAiGrid)
        {
            if (isSetAiGrid)
            {
                Import.Visibility = Visibility.Hidden;
                Export.Visibility = Visibility.Hidden;
                ControlGrid.Visibility = Visibility.Hidden;
                AiControlGrid.Visibility = Visibility.Visible;
            }
            else
            {
                Import.Visibility = Visibility.Visible;
                Export.Visibility = Visibility.Visible;
                ControlGrid.Visibility = Visibility.Visible;
                AiControlGrid.Visibility = Visibility.Hidden;
            }
        }

        private void DefaultMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Skipped during the main window's first initialization, so loading the saved
                // combo index does not rewrite the JSON.
                if (mainWindow.IsFirstInit)
                {
                    return;
                }

                // Defaults are cleared before the negative-index check. A cleared selection
                // therefore returns with no entry flagged, and that state is not saved until a
                // later change calls SaveUserAiSettingsToJson.
                CleanAiDefaultMode();

                if (DefaultModeCombo.SelectedIndex < 0)
                {
                    return;
                }

                // The index is checked against 0 to 7 before it is used on aiSettingsList. An
                // index inside that range but past the list's end still throws and is caught
                // below.
                if (DefaultModeCombo.SelectedIndex >= 0 && DefaultModeCombo.SelectedIndex <= 7)
                {
                    aiSettingsList[DefaultModeCombo.SelectedIndex].IsSetDefault = true;
                }

                // The JSON is saved before UAiDefaultIndex is updated and before AppSync is told
                // through "SyncAiModeSettings" to reload.
                SaveUserAiSettingsToJson();
                UserVariables.UAiDefaultIndex = DefaultModeCombo.SelectedIndex;

                mainWindow.CallFromPage(MainWindow.ControlBehavior.GameVisual, MainWindow.ControlBehavior.AppSync, 0, 0, "SyncAiModeSettings", "", true);
            }
            catch
            {
                Log.Error("[DisplayWidgetCenter::DefaultMode_SelectionChanged] Error !!");
            }
        }

        /// <summary>
        /// Each checkbox handler uses a fixed list position: RTS 0, FPS 1, Scenery 3, Racing 4,
        /// sRGB 5, MOBA 6. The change is saved and synced at once, and an index error is logged.
        /// </summary>
        private void SetAiModeStatus(int index, bool isEnable)
        {
            try
            {
                aiSettingsList[index].IsEnable = isEnable;
                SaveUserAiSettingsToJson();
                mainWindow.CallFromPage(MainWindow.ControlBehavior.GameVisual, MainWindow.ControlBehavior.AppSync, 0, 0, "SyncAiModeSettings", "", true);
            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::SetAiModeStatus] Error: " + e.ToString());
            }
        }

        /// <summary>
        /// A running count of enabled AI modes that the Checked handlers raise and the Unchecked
        /// handlers lower. It is the only input CheckEnableModeCount uses to enforce at least one
        /// mode.
        /// </summary>
        private int CheckBoxCount = 1;

        private bool CheckEnableModeCount()
        {
            // Example: with one mode checked the count is 1, and unchecking it drops the count to
            // 0. The warning is shown, false is returned, and the handler re-checks the box
            // instead of disabling the mode.
            if (CheckBoxCount < 1)
            {
                ShowWarningWindow();
                return false;
            }
            return true;
        }

        private void ShowWarningWindow()
        {
            string displayMessage = "At least one mode must be selected.";
            // The message is a fixed English string, not read from DeviceLanguageDictionary. The
            // window is shown modeless and centered on the main window.
            CompleteWindow applySetupCompleteWindow = new CompleteWindow(false, false, "", mainWindow.Height, mainWindow.Width, displayMessage, null);
            applySetupCompleteWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            applySetupCompleteWindow.Owner = Application.Current.MainWindow;
            applySetupCompleteWindow.Show();
        }

        private void AiRTS_Checked(object sender, RoutedEventArgs e)
        {
            CheckBoxCount++;
            SetAiModeStatus(0, true);
        }

        /// <summary>
        /// The count is lowered first so the check sees the value after this uncheck. If the check
        /// fails, IsChecked is set back to true and SetAiModeStatus is not called, so the stored
        /// mode stays enabled.
        /// </summary>
        private void AiRTS_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBoxCount--;
            if (!CheckEnableModeCount())
            {
                RTS_Select.IsChecked = true;
            }
            else
            {
                SetAiModeStatus(0, false);
            }
        }

        /// <summary>
        /// Writes list position 1 for FPS, following the same count-and-save pattern as RTS.
        /// </summary>
        private void AiFPS_Checked(object sender, RoutedEventArgs e)
        {
            CheckBoxCount++;
            SetAiModeStatus(1, true);
        }

        private void AiFPS_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBoxCount--;
            if (!CheckEnableModeCount())
            {
                FPS_Select.IsChecked = true;
            }
            else
            {
                SetAiModeStatus(1, false);
            }
        }

        /// <summary>
        /// Racing uses list position 4. Position 2 is not written by any of these checkbox
        /// handlers.
        /// </summary>
        private void AiRacing_Checked(object sender, RoutedEventArgs e)
        {
            CheckBoxCount++;
            SetAiModeStatus(4, true);
        }

        private void AiRacing_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBoxCount--;
            if (!CheckEnableModeCount())
            {
                Racing_Select.IsChecked = true;
            }
            else
            {
                SetAiModeStatus(4, false);
            }
        }

        /// <summary>
        /// Scenery uses list position 3.
        /// </summary>
        private void AiScenery_Checked(object sender, RoutedEventArgs e)
        {
            CheckBoxCount++;
            SetAiModeStatus(3, true);
        }

        private void AiScenery_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBoxCount--;
            if (!CheckEnableModeCount())
            {
                Scenery_Select.IsChecked = true;
            }
            else
            {
                SetAiModeStatus(3, false);
            }
        }

        /// <summary>
        /// sRGB uses list position 5.
        /// </summary>
        private void AiSRGB_Checked(object sender, RoutedEventArgs e)
        {
            CheckBoxCount++;
            SetAiModeStatus(5, true);
        }

        private void AiSRGB_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBoxCount--;
            if (!CheckEnableModeCount())
            {
                SRGB_Select.IsChecked = true;
            }
            else
            {
                SetAiModeStatus(5, false);
            }
        }

        /// <summary>
        /// MOBA uses list position 6.
        /// </summary>
        private void AiMOBA_Checked(object sender, RoutedEventArgs e)
        {
            CheckBoxCount++;
            SetAiModeStatus(6, true);
        }

        private void AiMOBA_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBoxCount--;
            if (!CheckEnableModeCount())
            {
                MOBA_Select.IsChecked = true;
            }
            else
            {
                SetAiModeStatus(6, false);
            }
        }

        /// <summary>
        /// Restart and EngineUpdate send the same code 11. Dispose sends code 10.
        /// </summary>
        private void SetTweakerBehavior(AppSyncPage.TweakerMode mode)
        {
            switch (mode)
            {
                case AppSyncPage.TweakerMode.AiEngineRestart:
                    mainWindow.CallFromPage(MainWindow.ControlBehavior.GameVisual, MainWindow.ControlBehavior.AppSync, 11, 0, "SetAiVisualOnOff", "", true); // ResetAIEngine
                    break;
                case AppSyncPage.TweakerMode.AiEngineDispose:
                    mainWindow.CallFromPage(MainWindow.ControlBehavior.GameVisual, MainWindow.ControlBehavior.AppSync, 10, 0, "SetAiVisualOnOff", "", true); // Close AI Engine
                    break;
                case AppSyncPage.TweakerMode.EngineUpdate:
                    mainWindow.CallFromPage(MainWindow.ControlBehavior.GameVisual, MainWindow.ControlBehavior.AppSync, 11, 0, "SetAiVisualOnOff", "", true); // ResetAIEngine
                    break;
                default:
                    break;
            }

            // After a restart or dispose, Ai is disabled and marked as resetting until
            // SetAiCheckBoxEnable(true) clears isResetAi. An EngineUpdate leaves the checkbox and
            // mode untouched, because SetEngineRestart moves engineWindow to its next step
            // instead.
            if (mode != AppSyncPage.TweakerMode.EngineUpdate)
            {
                Ai.IsEnabled = false;
                isResetAi = true;
                LoadMode();
            }
        }
        #endregion

        #region AI Visual View

        private void AiReset_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Ai is disabled both before and after SetTweakerBehavior. isAiEngineReady is also
                // cleared, so nothing relies on the engine until SetAiCheckBoxEnable(true) sets it
                // again.
                Ai.IsEnabled = false;
                SetTweakerBehavior(AppSyncPage.TweakerMode.AiEngineRestart);
                isAiEngineReady = false;
                Ai.IsEnabled = false;
                isResetAi = true;
            }
            catch
            {
                Log.Error("[DisplayWidgetCenter::AiReset_Click] Error !!");
            }
        }

        private void AiClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Disposal follows the same reset path as a restart inside SetTweakerBehavior but
                // sends code 10. isAiEngineReady is not cleared here.
                SetTweakerBehavior(AppSyncPage.TweakerMode.AiEngineDispose);
            }
            catch
            {
                Log.Error("[DisplayWidgetCenter::AiClose_Click] Error !!");
            }
        }

        private void KeepMode_Checked(object sender, RoutedEventArgs e)
        {
            if (mainWindow.IsFirstInit)
            {
                return;
            }
            // Keep mode turns off the default selection: the combo is greyed out and all
            // IsSetDefault flags are cleared. The state is then saved and synced.
            UserVariables.UIsKeepMode = true;
            SetDefaultModeGroup(false);
            CleanAiDefaultMode();
            SaveUserAiSettingsToJson();
            mainWindow.CallFromPage(MainWindow.ControlBehavior.GameVisual, MainWindow.ControlBehavior.AppSync, 0, 0, "SyncAiModeSettings", "", true);
        }

        private void DefaultMode_Checked(object sender, RoutedEventArgs e)
        {
            // Switching to default mode re-enables the combo and marks the combo's current entry
            // as the default. The same 0 to 7 range check is used as in
            // DefaultMode_SelectionChanged.
            UserVariables.UIsKeepMode = false;
            SetDefaultModeGroup(true);
            CleanAiDefaultMode();
            if (DefaultModeCombo.SelectedIndex >= 0 && DefaultModeCombo.SelectedIndex <= 7)
            {
                aiSettingsList[DefaultModeCombo.SelectedIndex].IsSetDefault = true;
            }
            SaveUserAiSettingsToJson();
            UserVariables.UAiDefaultIndex = DefaultModeCombo.SelectedIndex;

            mainWindow.CallFromPage(MainWindow.ControlBehavior.GameVisual, MainWindow.ControlBehavior.AppSync, 0, 0, "SyncAiModeSettings", "", true);
        }

        public void SetDefaultModeGroup(bool isEnable)
        {
            if (isEnable)
            {
                DefaultModeCombo.IsEnabled = true;
                // The enabled text color depends on the theme. A theme other than Dark, Standard
                // or ProArt keeps the combo's current Foreground.
                if (DeviceStatus.DeviceTheme == ThemeStyle.Dark)
                {
                    DefaultModeCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                }
                else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                {
                    DefaultModeCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                }
                else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                {
                    DefaultModeCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ebebeb"));
                }
            }
            else
            {
                DefaultModeCombo.IsEnabled = false;
                // The disabled combo always gets the same grey, whatever the theme.
                DefaultModeCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#5e5e5e"));
            }
        }
        #endregion

        #region AI Analysis
        private void AIAnalysis_Checked(object sender, RoutedEventArgs e)
        {
            // Ignored during first initialization, so setting the checkbox from saved settings
            // does not send the command or count a usage event.
            if (mainWindow.IsFirstInit)
            {
                return;
            }

            UserVariables.UIsAIScoreWindowShow = true;
            // The same code 12 and method name are used for on and off. Only the last argument,
            // true here and false in the unchecked handler, carries the state.
            mainWindow.CallFromPage(MainWindow.ControlBehavior.GameVisual, MainWindow.ControlBehavior.AppSync, 12, 0, "SetAIScoreWindowSettings", "", true);
            appEvent.SendCountEvent(AppCenterCloudEvent.DateType.Month,
                                             CloudEventName.CloudEventSeries,
                                             CloudEventName.CloudEventModelName,
                                             "AI Visual Demo Mode",
                                             "ON");
        }

        private void AIAnalysis_Unchecked(object sender, RoutedEventArgs e)
        {
            if (mainWindow.IsFirstInit)
            {
                return;
            }

            UserVariables.UIsAIScoreWindowShow = false;
            mainWindow.CallFromPage(MainWindow.ControlBehavior.GameVisual, MainWindow.ControlBehavior.AppSync, 12, 0, "SetAIScoreWindowSettings", "", false);
            appEvent.SendCountEvent(AppCenterCloudEvent.DateType.Month,
                                             CloudEventName.CloudEventSeries,
                                             CloudEventName.CloudEventModelName,
                                             "AI Visual Demo Mode",
                                             "OFF");
        }

        private void InitialAIAnalysisCheckBox()
        {
            AIAnalysisCB.IsEnabled = true;
            // The checkbox is enabled and set from the saved flag. Its Checked and Unchecked
            // handlers return early while mainWindow.IsFirstInit is set.
            AIAnalysisCB.IsChecked = UserVariables.UIsAIScoreWindowShow;
        }
        #endregion

        #region Download Win

        private void ShowEngineWindow()
        {
            try
            {
                // A new modeless window replaces engineWindow on each call. Any exception is
                // ignored, and the progress and step methods null-check engineWindow before using
                // it.
                engineWindow = new EngineUpdateWindow(mainWindow.Height, mainWindow.Width, DeviceInfoWindow.DownloadType.AIEngine);
                engineWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                engineWindow.Owner = Application.Current.MainWindow;
                engineWindow.Show();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Update Window progress bar maximum value
        /// </summary>
        /// <param name="value">Progress bar maximum value</param>
        public void SyncProgressBarMaxValue(double value)
        {
            // Download progress can arrive when no engine window exists. The call is then dropped.
            if (engineWindow == null)
            {
                return;
            }
            engineWindow.SyncProgressBarMaxValue(value);
        }

        /// <summary>
        /// Update UI of Engine Window progress bar
        /// </summary>
        /// <param name="progressBarValue">Progress bar value</param>
        public void UpdateProgressBarUI(long progressBarValue)
        {
            // Same null guard as SyncProgressBarMaxValue, so progress updates are no-ops until
            // ShowEngineWindow has run.
            if (engineWindow == null)
            {
                return;
            }
            engineWindow.UpdateProgressBarUI(progressBarValue);
        }

        #endregion

        #region AI Engine Action
        private void AiDownload_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The download button always goes through the update path, so AI is turned off
                // with code 10 before the download starts.
                AiEngineUpdateProcess(false);
            }
            catch
            {
                Log.Error("[DisplayWidgetCenter::AiDownload_Click] Error !!");
            }
        }

        private void AiEngineUpdateProcess(bool isNewInstall)
        {
            try
            {
                // A new install skips the code 10 call, since no engine is running yet.
                if (!isNewInstall)
                {
                    mainWindow.CallFromPage(MainWindow.ControlBehavior.GameVisual, MainWindow.ControlBehavior.AppSync, 10, 0, "SetAiVisualOnOff", "", true);
                    // Turn off AI visibility
                }

                ShowEngineWindow();

                // With a connection, the window moves to step 2, Ai is disabled and the polling
                // timer starts. The download then runs on the thread pool without being awaited,
                // so this method returns at once. Without a connection, the window shows step 1
                // and Ai stays enabled.
                if (aiEngineUpdater.CheckInternet())
                {
                    if (engineWindow != null)
                    {
                        engineWindow.SetStepGrid(2);
                    }
                    Ai.IsEnabled = false;
                    UpdateTimerStart();
                    LoadMode();
                    Task.Run(async () =>
                    {
                        await aiEngineUpdater.DownloadEngine();
                    });
                }
                else
                {
                    if (engineWindow != null)
                    {
                        engineWindow.SetStepGrid(1);
                    }
                    Ai.IsEnabled = true;
                    LoadMode();
                }
            }
            catch
            {

            }
        }

        public void RestartNewEngineProcedure()
        {
            // Sets a 3-second poll interval and attaches RestartEngineProcess. The timer only
            // fires between UpdateTimerStart, called from AiEngineUpdateProcess, and
            // UpdateTimerStop, called from SetEngineRestart.
            updateTimer.Interval = TimeSpan.FromSeconds(3);
            updateTimer.Tick += new EventHandler(RestartEngineProcess);
        }

        private void RestartEngineProcess(object sender, EventArgs e)
        {
            try
            {
                // Each tick hands the check to the thread pool. SetEngineRestart then returns to
                // the UI thread through Dispatcher.Invoke before it touches engineWindow.
                ThreadPool.QueueUserWorkItem(state =>
                {
                    SetEngineRestart();
                });
            }
            catch
            {
            }
        }

        public void UpdateTimerStart()
        {
            updateTimer.Start();
        }

        public void UpdateTimerStop()
        {
            updateTimer.Stop();
        }

        public void SetEngineRestart()
        {
            Action action = new Action(() =>
            {
                // Both flags are static on AIEngineUpdater. While the download is finished but the
                // update is not, each tick calls SetProgressBarString(false).
                if (AIEngineUpdater.IsDownloadDone && !AIEngineUpdater.IsUpdateDone)
                {
                    engineWindow.SetProgressBarString(false);
                }
                // Once the update is done, the timer stops first so no later tick repeats this
                // step. The engine is then reset with code 11 through the EngineUpdate mode, and
                // the window moves to step 3.
                if (AIEngineUpdater.IsUpdateDone)
                {
                    UpdateTimerStop();
                    SetTweakerBehavior(AppSyncPage.TweakerMode.EngineUpdate);
                    engineWindow.SetStepGrid(3);
                }
            });

            this.Dispatcher.Invoke(action);
        }

        private void AiEngineDelete()
        {
            // Delegates to aiEngineUpdater.DeleteAiEngine and changes no page state.
            aiEngineUpdater.DeleteAiEngine();
        }
        #endregion

        #region Navigation Button

        private void ArrowLeft_Click(object sender, RoutedEventArgs e)
        {
            // The left arrow passes true and the right arrow passes false to
            // SetGameVisualLeftEndSide.
            SetGameVisualLeftEndSide(true);
        }

        private void ArrowRight_Click(object sender, RoutedEventArgs e)
        {
            SetGameVisualLeftEndSide(false);
        }
        #endregion
    }
}
