/*
 * Decides, when called from the main window, whether the external calibration tool must be
 * installed or updated, and then launches it. ExecuteCalibration refreshes remote version
 * information only when the daily checker allows it, and keeps the result in a static flag.
 * CheckCalibrationToolStatus then branches on whether the tool exists locally. Before an install
 * or update, the user confirms in a dialog, and a progress window is opened and handed to the
 * downloader. The download runs only if the remote tool is found. Update, install and launch
 * counts are reported through the app event object.
 */
using System;
using System.Security.Principal;
using System.Windows;
using System.Threading.Tasks;
using DisplayIpc;
using Serilog;

namespace DisplayWidgetCenter
{
    public class ColorCalibrationExecutor
    {
        private AppEvent appEvent = new AppEvent();
        ColorCalibrationManager _colorCalibrationManager = new ColorCalibrationManager();
        private ColorCalibrationDownloader colorCalibrationDownloader = new ColorCalibrationDownloader();
        /// <summary>
        /// Keyed by this class's name; CanExecuteToday decides whether the remote version lookup
        /// runs on this call.
        /// </summary>
        private DailyTaskChecker dailyTaskChecker = new DailyTaskChecker("ColorCalibrationExecutor");

        private MainWindow? mainWindow;

        private EngineUpdateWindow? wCaliToolWindow;

        /// <summary>
        /// Static, so every instance shares it. It is cleared once an update has been offered, so
        /// later checks do not prompt again until the next allowed lookup.
        /// </summary>
        private static bool hasNewAppVersion = false;

        /// <summary>
        /// Because this is async void, callers cannot await it or observe its exceptions.
        /// mainWindow is stored first because both dialogs take their size from it.
        /// </summary>
        public async void ExecuteCalibration(MainWindow window)
        {
            mainWindow = window;

            if(dailyTaskChecker.CanExecuteToday())
            {
                colorCalibrationDownloader.GetProArtCalibrationXMLInfo();
                hasNewAppVersion = colorCalibrationDownloader.IsNewVersionAvailable();
            }
            else
            {
                // Forced false on days the lookup is skipped, so a value left by an earlier run
                // cannot trigger an update prompt.
                hasNewAppVersion = false;
            }

            await CheckCalibrationToolStatus(true);
        }

        /// <summary>
        /// isActivate controls only whether the tool is started; ExecuteCalibration always passes
        /// true.
        /// </summary>
        private async Task CheckCalibrationToolStatus(bool isActivate)
        {
            if(_colorCalibrationManager.IsBriveriaProArtCalibrationExist())
            {
                if(hasNewAppVersion)
                {
                    // If the user declines or the remote tool is missing, execution falls through
                    // and the installed version is still launched.
                    if(await ShowWindowToAskDownload(false))
                    {
                        Log.Information($"[{nameof(ColorCalibrationPage)}::StartButton_Click] Update Calibration tool");
                        await colorCalibrationDownloader.DownloadCalibrationTool();
                        // Waits two seconds after the download finishes before closing the
                        // progress window.
                        await Task.Delay(2000);
                        wCaliToolWindow.Close();
                        appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "Update ProArtCalibration", "", "", 1);
                    }

                    if(isActivate)
                    {
                        await _colorCalibrationManager.StartBRIVERIAProArtCalibration();
                    }

                    // Cleared whether or not the update was accepted.
                    hasNewAppVersion = false;
                }
                else if(isActivate)
                {
                    await _colorCalibrationManager.StartBRIVERIAProArtCalibration();
                }

                if(isActivate)
                {
                    appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "Launch ProArtCalibration", "", "", 1);
                }
            }
            else
            {
                // With no local tool, nothing is launched or counted unless the download was
                // confirmed and the remote tool exists.
                if(await ShowWindowToAskDownload(true))
                {
                    Log.Information($"[{nameof(ColorCalibrationPage)}::StartButton_Click] Calibration tool not found, downloading...");
                    await colorCalibrationDownloader.DownloadCalibrationTool();
                    await Task.Delay(2000);
                    wCaliToolWindow.Close();
                    if(isActivate)
                    {
                        await _colorCalibrationManager.StartBRIVERIAProArtCalibration();
                    }

                    appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "Install ProArtCalibration", "", "", 1);
                    await Task.Delay(50); //wait for event send
                    appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "Launch ProArtCalibration", "", "", 1);
                }
            }
        }

        /// <summary>
        /// Returns true only when OK is pressed and the remote tool exists. For example, if OK is
        /// pressed but the remote tool is missing, the progress window shows step 1 and false is
        /// returned.
        /// </summary>
        private async Task<bool> ShowWindowToAskDownload(bool isNewInstall)
        {
            string? title = null;
            string? content = null;
            if(isNewInstall)
            {
                title = DeviceStatus.DeviceLanguageDictionary["InstallCaliContrO_String"] as string;
                content = DeviceStatus.DeviceLanguageDictionary["InstallCaliContrOMessage_String"] as string;
            }
            else
            {
                title = DeviceStatus.DeviceLanguageDictionary["UpdateAiEngine_String"] as string;
                content = DeviceStatus.DeviceLanguageDictionary["UpdateCaliContrOMessage_String"] as string;
            }
            var confirmString = DeviceStatus.DeviceLanguageDictionary["Confirm_String"] as string;

            // The dialog is sized from the stored main window, so mainWindow must be set before
            // this runs.
            OkCancelWindow okCancelWindow = new OkCancelWindow(mainWindow.Height, mainWindow.Width, OkCancelWindow.WindowId.ApplyWarning, title, content, false)
            {
                ButtonOk =
                {
                    Content = confirmString
                }
            };
            okCancelWindow.ShowDialog();
            if(okCancelWindow.Result == OkCancelWindow.ButtonId.OK)
            {
                // The progress window opens before the remote check, so it is already visible
                // while that check is awaited.
                ShowEngineWindow();
                if(await colorCalibrationDownloader.IsCDNCalibrationToolExist())
                {
                    wCaliToolWindow?.SetStepGrid(2);
                    return true;
                }
                else
                {
                    wCaliToolWindow?.SetStepGrid(1);
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Any exception while creating or showing the window is swallowed. In that case
        /// wCaliToolWindow keeps whatever it held before.
        /// </summary>
        private void ShowEngineWindow()
        {
            try
            {
                wCaliToolWindow = new EngineUpdateWindow(mainWindow.Height, mainWindow.Width, DeviceInfoWindow.DownloadType.CalibrationUpdate);
                wCaliToolWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // Owned by the application's main window so that CenterOwner positions it over
                // that window.
                wCaliToolWindow.Owner = Application.Current.MainWindow;
                wCaliToolWindow.Show();
                colorCalibrationDownloader?.SyncEngineUpdateWindow(wCaliToolWindow);
            }
            catch
            {

            }
        }
    }
}
