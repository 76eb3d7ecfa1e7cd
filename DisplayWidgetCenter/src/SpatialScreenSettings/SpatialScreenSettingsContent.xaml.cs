/*
 * Hosts the Spatial Screen settings panel and runs its start-up sequence each time it loads. When
 * loaded, it first decides whether to offer an install or update of the XREAL SDK and
 * VirtualScreen components. It then configures the device protocol, attaches a VCP handler when
 * the view model asks for one, loads capability and values, and checks glasses firmware at most
 * once a day. The install and update flow confirms with a modal dialog, opens a non-modal
 * EngineUpdateWindow that receives progress from the view model's ProgressPercentage, stops
 * running VirtualScreen processes, runs the update and may reconnect the R1 device.
 */
using DisplayWidgetCenter.Pages.SpatialScreenSettings.Language;
using HidLibrary;
using Serilog;
using System.Text.Json;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO.Compression;
using System.Text;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WPFLocalizeExtension.Engine;
using CommunityToolkit.Mvvm.ComponentModel;
using static System.Collections.Specialized.BitVector32;
using Color = System.Windows.Media.Color;
using ColorConverter = System.Windows.Media.ColorConverter;
using Control = System.Windows.Controls.Control;
using Image = System.Windows.Controls.Image;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using ScreenPurifyButton = System.Windows.Controls.Button;
using System.Runtime;

namespace DisplayWidgetCenter.SpatialScreenSettings
{
    /// <summary>
    /// SpatialScreenSettingsContent.xaml 的互動邏輯
    /// </summary>
    public partial class SpatialScreenSettingsContent : BaseUserControl, IStatefulView
    {
        /// <summary>
        /// Device, handle, theme and language for this panel, supplied by the runtime constructor;
        /// it stays null when the designer constructor is used.
        /// </summary>
        private readonly DeviceContentSettings _dsettings;
        private SpatialScreenViewModel spatialScreenViewModel;
        /// <summary>
        /// Set only by ShowEngineWindow after the user confirms a download, and stays null until
        /// then; the update-result and progress methods all drive whichever window it holds last.
        /// </summary>
        private EngineUpdateWindow updateWindow;
        /// <summary>
        /// Per instance, so each newly created panel checks firmware once on its first load; later
        /// loads of the same instance skip the check.
        /// </summary>
        private bool isCheckFWVersion = false;
        /// <summary>
        /// Static, so the last successful SDK check time is shared by every instance for the life
        /// of the process; null means no check has completed in this run.
        /// </summary>
        private static DateTime? _lastSdkCheckTimeThisSession;
        /// <summary>
        /// Static guard that keeps two loads from running the SDK check at once, since the check
        /// awaits dialogs and downloads.
        /// </summary>
        private static bool _isSdkCheckInProgress = false;

        /// <summary>
        /// 僅供設計工具顯示，不可用於執行時期
        /// </summary>
        public SpatialScreenSettingsContent()
        {
            InitializeComponent();
            // Outside design mode no view model or DataContext is set, so UserControl_Loaded does
            // nothing and the slider handlers see a null view model.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                spatialScreenViewModel = new SpatialScreenViewModel();
                DataContext = spatialScreenViewModel;
            }
        }

        /// <summary>
        /// Order matters: InitializeComponent builds the named sliders and images first, then the
        /// view model becomes DataContext, then resources load, and only then is PropertyChanged
        /// subscribed so progress reaches the update window.
        /// </summary>
        public SpatialScreenSettingsContent(DeviceContentSettings dSettings)
        {
            InitializeComponent();
            _dsettings = dSettings;

            // 1. Init ViewModel
            spatialScreenViewModel = new SpatialScreenViewModel();
            DataContext = spatialScreenViewModel;

            // 2. Load Theme and Language
            LoadThemeResources(_dsettings.Theme);
            LoadLanguageResources(_dsettings.Language);

            // 3. Register event
            spatialScreenViewModel.PropertyChanged += Vm_PropertyChanged;
        }

        /// <summary>
        /// async void event handler; the outer try catches and logs any failure from the start-up
        /// steps, so an exception only ends that load's sequence.
        /// </summary>
        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (spatialScreenViewModel != null)
            {
                // Called before any await, so the view model is notified even if a later step
                // throws.
                spatialScreenViewModel.OnSpatialScreenLoaded();

                try
                {
                    // A. XREAL SDK 更新檢查（每天只一次）
                    // 只有在進入 Spatial Screen 介面時才檢查 Spatial SDK 更新
                    if ((!(spatialScreenViewModel.IsXrealSDKExist() && spatialScreenViewModel.IsVirtualScreenExist()) ||
                    !_lastSdkCheckTimeThisSession.HasValue ||
                        (DateTime.Now - _lastSdkCheckTimeThisSession.Value >= TimeSpan.FromDays(1))) &&
                    !_isSdkCheckInProgress)
                    {
                        // Set before the first await so a second Loaded raised while dialogs or
                        // downloads are pending skips the check; the finally block clears it even
                        // when the check throws.
                        _isSdkCheckInProgress = true;
                        try
                        {
                            // False means the install or update failed, or no download link
                            // existed while a component was missing; the user then sees a modal
                            // failure dialog.
                            bool updateSucceeded = await CheckAirVisionSDKVersionStatus();

                            if (!updateSucceeded)
                            {
                                string failedString = GetLocalizedString("RecheckSDKDownloadString");
                                var failedWindow = new CompleteWindow(false, true, null, Height, Width, failedString)
                                {
                                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                                    Owner = Application.Current.MainWindow
                                };
                                failedWindow.ShowDialog();
                            }

                            // The time is stamped and saved only when both components now exist,
                            // so a missing one triggers the check again on the next load through
                            // the first clause of the condition.
                            if (spatialScreenViewModel.IsXrealSDKExist() && spatialScreenViewModel.IsVirtualScreenExist())
                            {
                                _lastSdkCheckTimeThisSession = DateTime.Now;

                                // Round-trip "O" format with the invariant culture, so the saved
                                // text parses back the same way on any locale.
                                UserVariables.UXrealSDKCheckDate = _lastSdkCheckTimeThisSession.Value
                                                        .ToString("O", CultureInfo.InvariantCulture);

                                UserConfigClass userConfig = new UserConfigClass();
                                userConfig.SaveUserVariablesToUserConfig();

                            }
                        }
                        finally
                        {
                            _isSdkCheckInProgress = false;
                        }
                    }

                    // Runs before the VCP check because IsVcpHandlerInputRequired is read right
                    // after this call.
                    await spatialScreenViewModel.ConfigureDeviceProtocolAsync(_dsettings.Device);

                    // If the active monitor protocol is VCP, initialize IOCTL handler
                    if (spatialScreenViewModel.IsVcpHandlerInputRequired)
                    {
                        var deviceHandle = _dsettings.DeviceHandle;

                        // With no device handle the VCP handler is not set, and capability and
                        // value loading still go ahead.
                        if (deviceHandle != null)
                        {
                            await spatialScreenViewModel.SetVcpMonitorHandlerFromViewAsync(deviceHandle);
                        }
                    }

                    // B. TabContent唯一呼叫點：載入裝置能力（Device Capability）
                    await spatialScreenViewModel.LoadCapabilityAsync();
                    await Task.Delay(1000);

                    // C. TabContent唯一呼叫點：讀取裝置當前數值值（Values）
                    await spatialScreenViewModel.LoadDeviceValuesAsync();

                    // D. 讀取fw version.
                    if (!isCheckFWVersion)
                    {
                        // Skips the check when the saved date is today and no forced check is set;
                        // for example, a value saved earlier today as yyyy-MM-dd parses to today's
                        // date and the check is skipped. An unparsable or empty value makes the
                        // check run.
                        if (!FWUpdateManager.IsForceR1FWCheck &&
                            DateTime.TryParse(UserVariables.UR1FWCheckDate, out DateTime lastFWCheck) &&
                            lastFWCheck.Date == DateTime.Today)
                        {
                            // Already checked today; skip this round.
                        }
                        else
                        {
                            var (fWVersion, fWFilePath) = await spatialScreenViewModel.LoadFWVersionAsync();
                            // An empty version skips the update check and leaves the saved date
                            // alone, so another instance will try again on its first load.
                            if (!string.IsNullOrEmpty(fWVersion))
                            {
                                FWUpdateManager fWUpdateManager = new FWUpdateManager();
                                await fWUpdateManager.CheckGlassesNewFWVersionAsync(fWVersion, fWFilePath);

                                UserVariables.UR1FWCheckDate = DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                                UserConfigClass userConfig = new UserConfigClass();
                                userConfig.SaveUserVariablesToUserConfig();
                            }
                        }

                        // Set whether the check ran, was skipped or found no version, so this
                        // instance never repeats it.
                        isCheckFWVersion = true;
                    }

                }
                catch (Exception ex)
                {
                    Serilog.Log.Error(ex, $"[DisplayWidgetCenter::UserControl_Loaded] Error: {ex.Message}");
                }
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            spatialScreenViewModel?.OnSpatialScreenUnloaded();
        }

        private void ScreenLeveling_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Hiding all three images first leaves at most one visible; a sender other than the
            // three leveling sliders leaves all of them hidden.
            SpatialScreenXImage.Visibility = Visibility.Hidden;
            SpatialScreenYImage.Visibility = Visibility.Hidden;
            SpatialScreenZImage.Visibility = Visibility.Hidden;

            if (sender == ScreenLevelingXSlider)
            {
                SpatialScreenXImage.Visibility = Visibility.Visible;
            }
            else if (sender == ScreenLevelingYSlider)
            {
                SpatialScreenYImage.Visibility = Visibility.Visible;
            }
            else if (sender == ScreenLevelingZSlider)
            {
                SpatialScreenZImage.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Hands a press on the screen size or IPD slider to the view model's mouse-down command.
        /// Preview events, because the slider handles the bubbling ones itself.
        /// </summary>
        private void Slider_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only the screen size and IPD sliders have mouse-down commands; any other sender
            // gives null and nothing runs.
            ICommand command = sender == ScreenSizeSlider ? spatialScreenViewModel?.ScreenSizeMouseDownCommand
                : sender == IPDAdjustmentSlider ? spatialScreenViewModel?.IPDAdjustmentMouseDownCommand
                : null;
            command?.Execute(e);
        }

        /// <summary>
        /// Hands a slider's release to the view model's mouse-up command, which checks the value
        /// the device took.
        /// </summary>
        private void Slider_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            var vm = spatialScreenViewModel;
            if (vm == null)
                return;

            // Each slider maps to its own mouse-up command, and any unlisted sender gives null, so
            // the release is ignored.
            ICommand command = sender == ElectrochromicDimmingSlider ? vm.ElectrochromicDimmingMouseUpCommand
                : sender == BrightnessSlider ? vm.BrightnessMouseUpCommand
                : sender == TextOptimizationSlider ? vm.TextOptimizationMouseUpCommand
                : sender == ColorTemperatureSlider ? vm.ColorTemperatureMouseUpCommand
                : sender == ScreenSizeSlider ? vm.ScreenSizeMouseUpCommand
                : sender == ScreenDistanceSlider ? vm.ScreenDistanceMouseUpCommand
                : sender == ScreenLevelingXSlider ? vm.ScreenLevelingXMouseUpCommand
                : sender == ScreenLevelingYSlider ? vm.ScreenLevelingYMouseUpCommand
                : sender == ScreenLevelingZSlider ? vm.ScreenLevelingZMouseUpCommand
                : sender == IPDAdjustmentSlider ? vm.IPDAdjustmentMouseUpCommand
                : null;
            command?.Execute(e);
        }

        private void Vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(SpatialScreenViewModel.ProgressPercentage))
            {
                double progress = spatialScreenViewModel.ProgressPercentage;
                // The cast truncates toward zero, so a progress of 42.7 is shown as 42.
                UpdateProgressBarUI((long)progress);
            }
        }

        /// <summary>
        /// Returns false only when a missing component has no download link, an update fails, or an
        /// exception occurs. Declining the dialog, or having nothing to install or update, returns
        /// true, so no failure dialog is shown.
        /// </summary>
        private async Task<bool> CheckAirVisionSDKVersionStatus()
        {
            try
            {
                // Both queries run one after another; the download-link flags are combined so a
                // link for either component allows the flow.
                var (sdkHasNewVersion, sdkLatestVersion, sdkHasDownloadLink) = await spatialScreenViewModel.IsXrealSDKNeedUpdateAndCDNVersion();
                var (screenHasNewVersion, screenLatestVersion, screenHasDownloadLink) = await spatialScreenViewModel.IsVirtualScreenNeedUpdateAndCDNVersion();
                bool hasDownloadLink = sdkHasDownloadLink || screenHasDownloadLink;
                // A missing component takes priority over a newer version, so the install wording
                // is shown rather than the update wording.
                bool needsInstall = !spatialScreenViewModel.IsXrealSDKExist() || !spatialScreenViewModel.IsVirtualScreenExist();
                bool hasUpdate = sdkHasNewVersion || screenHasNewVersion;

                if (needsInstall)
                {
                    // With a component missing and nothing to download, the method fails without
                    // asking the user.
                    if (!hasDownloadLink) return false;

                    if (await ShowWindowToAskDownload(true, hasDownloadLink))
                    {
                        Log.Information("[ColorCalibrationPage::CheckAirVisionSDKVersionStatus] SDK/VirtualScreen not found, downloading...");
                        bool updateSucceeded = await spatialScreenViewModel.UpdateXrealSDKAsync();
                        await HandleXrealSdkUpdateResultAsync(updateSucceeded);
                        if (!updateSucceeded) return false;
                    }
                    else
                    {
                        // The user declined the install, which counts as success, so the caller
                        // shows no failure dialog.
                        return true;
                    }
                }
                else if (hasUpdate)
                {
                    // In this branch the link flag may be false; then ShowWindowToAskDownload
                    // returns false even after OK, no update runs and the method returns true.
                    if (await ShowWindowToAskDownload(false, hasDownloadLink))
                    {
                        Log.Information("[ColorCalibrationPage::CheckAirVisionSDKVersionStatus] Update SDK/VirtualScreen");
                        bool updateSucceeded = await spatialScreenViewModel.UpdateXrealSDKAsync();
                        await HandleXrealSdkUpdateResultAsync(updateSucceeded);
                        if (!updateSucceeded) return false;
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::CheckAirVisionSDKVersionStatus] Error: {ex.ToString()}");
                // After an exception the R1 device may still be reconnected, in case the failure
                // happened after files had changed.
                await ReconnectXrealSdkIfNeeded();

                return false;
            }
        }

        /// <summary>
        /// On success it shows step 3 for two seconds, closes the window and reconnects. On failure
        /// it leaves the window open with a failure message and reconnects only if the SDK is
        /// present.
        /// </summary>
        private async Task HandleXrealSdkUpdateResultAsync(bool updateSucceeded)
        {
            if (updateSucceeded)
            {
                updateWindow.SetStepGrid(3);
                await Task.Delay(2000);
                updateWindow.Close();
                await ReconnectXrealSdkIfNeeded();
            }
            else
            {
                Log.Warning("[SpatialScreenSettingsContent::CheckAirVisionSDKVersionStatus] SDK/VirtualScreen update failed.");
                updateWindow.SetFailedMessage(null);
                if (spatialScreenViewModel.IsXrealSDKExist())
                {
                    await ReconnectXrealSdkIfNeeded();
                }
            }
        }

        private async Task ReconnectXrealSdkIfNeeded()
        {
            // Only R1 and Dock-with-R1 configurations get a reconnect; every other device type
            // falls through to the default case and nothing happens.
            var deviceType = AirVisionCommonUtils.DetermineDeviceConfigType(_dsettings.Device);
            switch (deviceType)
            {
                case AirVisionDeviceType.AirVision_R1:
                case AirVisionDeviceType.AirVision_DockWithR1:
                    // Request a reconnect when the R1 hardware is absent or unavailable.
                    var r1Snapshot = R1DeviceManager.Instance.GetSnapshot();
                    // A reconnect is requested when the hardware is absent or the lifecycle phase
                    // is Unavailable; a present, available device is left alone.
                    if (!r1Snapshot.HardwarePresent || r1Snapshot.Phase == R1LifecyclePhase.Unavailable)
                    {
                        Log.Information("[SpatialScreenSettingsContent::CheckAirVisionSDKVersionStatus] Reconnecting R1 SDK after download/update.");
                        await R1DeviceManager.Instance.RequestConnectAsync("SDK downloaded or updated from Spatial Screen page");
                    }
                    break;
                default:
                    break;
            }
        }

        private string GetLocalizedString(string key)
        {
            // A null key gives null, and a missing resource or any lookup exception gives back the
            // key itself, so the UI shows the key text rather than failing.
            if (key == null)
                return null;

            try
            {
                return SpatialScreenString.ResourceManager
                    .GetString(key, LocalizeDictionary.Instance.Culture) ?? key;
            }
            catch
            {
                return key;
            }
        }


        /// <summary>
        /// Returns true only when the user presses OK and a CDN file exists. OK without a file
        /// opens the engine window at step 1 and returns false; Cancel returns false without
        /// opening a window.
        /// </summary>
        private async Task<bool> ShowWindowToAskDownload(bool isNewInstall, bool isCDNFileExist)
        {
            string titleString = null;
            string messageString = null;

            if (isNewInstall)
            {
                titleString = GetLocalizedString("InstallXRealSDK_String");
                messageString = GetLocalizedString("InstallXRealSDKMessage_String");
            }
            else
            {
                titleString = GetLocalizedString("UpdateVersion_String");
                messageString = GetLocalizedString("UpdateXRealSDKMessage_String");
            }

            // The as cast gives null when the entry is not a string, and that null becomes the OK
            // button's content.
            string confirmString = DeviceStatus.DeviceLanguageDictionary["Confirm_String"] as string;

            OkCancelWindow okCancelWindow = new OkCancelWindow(this.Height, this.Width, OkCancelWindow.WindowId.ApplyWarning, titleString, messageString, false, 0);
            okCancelWindow.ButtonOk.Content = confirmString;
            // Modal, so the method waits for the user's answer before checking Result.
            okCancelWindow.ShowDialog();

            if (okCancelWindow.Result == OkCancelWindow.ButtonId.OK)
            {
                // 使用者點 OK → 顯示 EngineUpdateWindow
                ShowEngineWindow(titleString);

                if (isCDNFileExist)
                {
                    if (updateWindow != null)
                    {
                        updateWindow.SetStepGrid(2);
                    }

                    // VirtualScreen processes are stopped only on the path that goes on to
                    // download, before the update replaces its files.
                    TerminateVirtualScreenIfRunning();

                    return true;
                }
                else
                {
                    if (updateWindow != null)
                    {
                        updateWindow.SetStepGrid(1);
                    }
                }
            }
            else
            {
                return false;
            }

            return false;
        }

        /// <summary>
        /// 終止並等待正在運行的 VirtualScreen.exe 完全退出
        /// </summary>
        /// <param name="waitTimeoutMs">等待退出的最大時間（毫秒）</param>
        private void TerminateVirtualScreenIfRunning(int waitTimeoutMs = 3000)
        {
            try
            {
                // Matches every process with that name, so more than one instance is stopped in
                // turn, each waiting up to waitTimeoutMs, 3000 ms by default.
                Process[] virtualScreenProcesses = Process.GetProcessesByName("VirtualScreen");

                foreach (Process vsProcess in virtualScreenProcesses)
                {
                    using (vsProcess) // using 確保 Process 被 Dispose
                    {
                        vsProcess.Kill();

                        // A timeout does not throw; it only logs exited as false, and the loop
                        // moves to the next process.
                        bool exitedCleanly = vsProcess.WaitForExit(waitTimeoutMs);

                        Log.Information($"[SpatialScreenSettingsContent::TerminateVirtualScreenIfRunning] " +
                            $"Kill issued for VirtualScreen.exe (PID={vsProcess.Id}), exited={exitedCleanly}");
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error($"[SpatialScreenSettingsContent::TerminateVirtualScreenIfRunning] Error: {ex}");
            }
        }


        private void ShowEngineWindow(string title)
        {
            try
            {
                // Each call replaces the stored reference; if construction throws, the empty catch
                // keeps the previous window in updateWindow.
                updateWindow = new EngineUpdateWindow(this.Height, this.Width, DeviceInfoWindow.DownloadType.Manual, title);
                updateWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                updateWindow.Owner = Application.Current.MainWindow;

                // Show rather than ShowDialog, so the caller goes on with the download while the
                // window displays progress.
                updateWindow.Show();
            }
            catch
            {
            }
        }


        /// <summary>
        /// Does nothing until an update window exists, so progress calls made before the user
        /// confirms are dropped.
        /// </summary>
        public void SyncProgressBarMaxValue(double value)
        {
            if (updateWindow == null)
                return;

            updateWindow.SyncProgressBarMaxValue(value);
        }

        /// <summary>
        /// Reached from Vm_PropertyChanged on each ProgressPercentage change; it is a no-op while
        /// no update window is open.
        /// </summary>
        public void UpdateProgressBarUI(long progressBarValue)
        {
            if (updateWindow == null)
                return;

            updateWindow.UpdateProgressBarUI(progressBarValue);
        }

    }

}
