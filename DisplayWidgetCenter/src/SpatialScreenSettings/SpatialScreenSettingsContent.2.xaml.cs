/*
 * Hosts the spatial-screen settings panel and, on load, runs an SDK readiness check, then device
 * setup, then a background read of device data. UserControl_Loaded calls
 * CheckAirVisionSDKVersionStatus up to four times; that check may ask the user through
 * ShowWindowToAskDownload and then run the view model's SDK update while an EngineUpdateWindow
 * shows its steps. The updateWindow field is shared state: ShowEngineWindow creates it, the check
 * method moves it to its last step and closes it, and progress events from the view model reach it
 * through UpdateProgressBarUI. The device protocol and VCP handle are set only after the SDK loop
 * ends, and capabilities, values and firmware version are then loaded off the UI thread.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Serilog;
using System.Windows.Media.Imaging;  // BitmapImage
using WPFLocalizeExtension.Engine;
using static DisplayWidgetCenter.DeviceStatus;
using static DisplayWidgetCenter.DisplayDevicesCategory;
using System.Management;
using System.Windows.Media.Animation;
using MdXaml;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DisplayWidgetCenter.SpatialScreenSettings
{
    /// <summary>
    /// SpatialScreenSettingsContent.xaml 的互動邏輯
    /// </summary>
    public partial class SpatialScreenSettingsContent : BaseUserControl, IStatefulView
    {
        /// <summary>
        /// Settings passed by the run-time constructor. They stay null when the parameterless
        /// constructor is used, and UserControl_Loaded reads their Device and DeviceHandle.
        /// </summary>
        private readonly DeviceContentSettings _dsettings;
        private SpatialScreenViewModel spatialScreenViewModel;
        /// <summary>
        /// Progress window for the SDK download. It is null until ShowEngineWindow succeeds, which
        /// is why the progress methods use null-conditional calls.
        /// </summary>
        private EngineUpdateWindow updateWindow;
        /// <summary>
        /// Set once the firmware check has run, so later Loaded events on the same instance skip
        /// it. It is read and written on a thread-pool thread.
        /// </summary>
        private bool isCheckFWVersion = false;

        /// <summary>
        /// design time
        /// </summary>
        public SpatialScreenSettingsContent()
        {
            this.InitializeComponent();

            // Outside the designer this constructor leaves the view model null, so
            // UserControl_Loaded does nothing for such an instance.
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                //設計時模式啟用
                spatialScreenViewModel = new SpatialScreenViewModel();
                this.DataContext = spatialScreenViewModel;
            }
        }
        /// <summary>
        /// run time
        /// </summary>
        /// <param name="dSettings"></param>
        public SpatialScreenSettingsContent(DeviceContentSettings dSettings)
        {
            this.InitializeComponent();
            this._dsettings = dSettings;

            spatialScreenViewModel = new SpatialScreenViewModel();
            this.DataContext = spatialScreenViewModel;

            LoadThemeResources(_dsettings.Theme);
            LoadLanguageResources(_dsettings.Language);

            // Subscribing here lets download progress reported by the view model reach the update
            // window through Vm_PropertyChanged.
            spatialScreenViewModel.PropertyChanged += Vm_PropertyChanged;
        }
        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (spatialScreenViewModel != null)
            {
                try
                {
                    // i runs from 0 to 3, so the check is tried at most four times. After the
                    // fourth failure the loop ends and device setup goes ahead anyway.
                    for (int i = 0; i <= 3; i++)
                    {
                        string degradString = string.Empty;
                        var result = await CheckAirVisionSDKVersionStatus();
                        // A false result comes only when the SDK is absent and the CDN reports no
                        // version, so the user sees the localized recheck message before the next
                        // try.
                        if (result == true)
                        {
                            break;
                        }
                        degradString = WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject("RecheckSDKDownloadString", null, WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture) as string;
                        CompleteWindow completeWindow = new CompleteWindow(false, true, null, this.Height, this.Width, degradString)
                        {
                            WindowStartupLocation = WindowStartupLocation.CenterOwner,
                            Owner = Application.Current.MainWindow,
                        };
                        // ShowDialog blocks until the user closes the message, so each retry waits
                        // for the user to acknowledge it.
                        completeWindow.ShowDialog();
                    }
                    // Setup Device
                    await spatialScreenViewModel.ConfigureDeviceProtocolAsync(_dsettings.Device);

                    // VCP settings
                    if (spatialScreenViewModel.IsVcpHandlerInputRequired == true && _dsettings.DeviceHandle != null)
                    {
                        // The monitor handle is passed only when the view model asks for it and
                        // the settings carry one.
                        await spatialScreenViewModel.SetVcpMonitorHandlerFromViewAsync(_dsettings.DeviceHandle);

                    }

                    // Non-blocking background operation
                    _ = Task.Run(async () =>
                    {
                        try
                        {
                            // Runs on the thread pool so the UI is not held while capabilities and
                            // values load. The outer catch cannot see exceptions from this
                            // fire-and-forget task, so it needs its own catch.
                            await spatialScreenViewModel.LoadCapabilityAsync();
                            await Task.Delay(1000);  // reserve time for stability
                            await spatialScreenViewModel.LoadDeviceValuesAsync();
                            if (!isCheckFWVersion)
                            {
                                //  Load & Check FW version
                                var fWVersion = await spatialScreenViewModel.LoadFWVersionAsync();
                                var fWUpdateManager = new FWUpdateManager();
                                fWUpdateManager.CheckXRealR1NewFWVersion(fWVersion);
                                // Set only after the check completes. If loading or checking
                                // throws, the flag stays false and the next Loaded event tries
                                // again.
                                isCheckFWVersion = true;
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Error("[DisplayWidgetCenter::UserControl_Loaded] Error: " + ex.ToString());
                        }
                    });
                }
                catch (Exception ex)
                {
                    // Covers the SDK loop and device setup. A failure here skips the background
                    // loading entirely.
                    Log.Error("[DisplayWidgetCenter::UserControl_Loaded] Error: " + ex.ToString());
                }
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {

        }
        /// <summary>
        /// Shows only the preview image of the slider that was pressed. Any other sender leaves all
        /// three images hidden.
        /// </summary>
        private void ScreenLeveling_MouseDown(object sender, MouseButtonEventArgs e)
        {
            //image off
            SpatialScreenXImage.Visibility = Visibility.Hidden;
            SpatialScreenYImage.Visibility = Visibility.Hidden;
            SpatialScreenZImage.Visibility = Visibility.Hidden;

            if (sender == ScreenLevelingXSlider)
                SpatialScreenXImage.Visibility = Visibility.Visible;
            else if (sender == ScreenLevelingYSlider)
                SpatialScreenYImage.Visibility = Visibility.Visible;
            else if (sender == ScreenLevelingZSlider)
                SpatialScreenZImage.Visibility = Visibility.Visible;
        }

        private void Vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(spatialScreenViewModel.ProgressPercentage))
            {
                var value = spatialScreenViewModel.ProgressPercentage;
                // Only ProgressPercentage changes are forwarded, cast to long. When no update
                // window exists, the call does nothing.
                UpdateProgressBarUI((long)value);
            }
        }

        /// <summary>
        /// Returns false only when the SDK is missing and the CDN has no version. Declining,
        /// updating, an up-to-date SDK or any exception all return true, so the load loop stops
        /// retrying.
        /// </summary>
        private async Task<bool> CheckAirVisionSDKVersionStatus()
        {
            try
            {
                bool isCDNFileExist = false;
                var (isXrealSDKNeedUpdate, xrealSDKCDNVersion) = await spatialScreenViewModel.IsXrealSDKNeedUpdateAndCDNVersion();
                if (xrealSDKCDNVersion != "0.0.0.0" && xrealSDKCDNVersion != null) isCDNFileExist = true;
                if (!spatialScreenViewModel.IsXrealSDKExist())
                {
                    // With the SDK missing and nothing to download, no prompt is shown, and the
                    // caller shows the recheck message instead.
                    if (!isCDNFileExist) return false;
                    var isDownload = await ShowWindowToAskDownload(true, isCDNFileExist);
                    if (isDownload == true)
                    {
                        Log.Information("[ColorCalibrationPage::CheckAirVisionSDKVersionStatus] VoiceControl not found, downloading...");
                        // ShowWindowToAskDownload has already opened updateWindow before this
                        // point, so the following SetStepGrid and Close act on that window.
                        await spatialScreenViewModel.UpdateXrealSDKAsync();
                        updateWindow.SetStepGrid(3);
                        // The two-second delay keeps the final step visible before the window
                        // closes.
                        await Task.Delay(2000);
                        updateWindow.Close();
                    }
                    else
                    {
                        // Declining a new install still returns true, so the caller's retry loop
                        // ends without the recheck message.
                        return true;
                    }
                }
                else
                {
                    if (isXrealSDKNeedUpdate == true)
                    {
                        // Here isCDNFileExist may be false. ShowWindowToAskDownload then returns
                        // false and no update runs.
                        var isDownload = await ShowWindowToAskDownload(false, isCDNFileExist);
                        if (isDownload == true)
                        {
                            Log.Information("[ColorCalibrationPage::CheckAirVisionSDKVersionStatus] Update VoiceControl");
                            await spatialScreenViewModel.UpdateXrealSDKAsync();
                            updateWindow.SetStepGrid(3);
                            await Task.Delay(2000);
                            updateWindow.Close();
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::CheckAirVisionSDKVersionStatus] Error: " + ex.ToString());
                return true;
            }
        }

        /// <summary>
        /// Picks the install or update wording, asks through a modal OK/Cancel window and, on OK,
        /// opens the progress window before deciding. It returns true only when the user confirmed
        /// and a CDN file exists.
        /// </summary>
        private async Task<bool> ShowWindowToAskDownload(bool isNewInstall, bool isCDNFileExist)
        {
            string titleString = null;
            string messageString = null;
            if (isNewInstall)
            {
                titleString = WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject("InstallXRealSDK_String", null, WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture) as string;
                messageString = WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject("InstallXRealSDKMessage_String", null, WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture) as string;
            }
            else
            {
                titleString = WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject("UpdateVersion_String", null, WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture) as string;
                messageString = WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.GetLocalizedObject("UpdateXRealSDKMessage_String", null, WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture) as string;
            }
            // The confirm button text comes from DeviceLanguageDictionary, not from the
            // LocalizeDictionary used for the title and message.
            var okString = DeviceLanguageDictionary["Confirm_String"] as string;
            OkCancelWindow okCancelWindow = new OkCancelWindow(this.Height, this.Width, OkCancelWindow.WindowId.ApplyWaring, titleString, messageString, false)
            {
                ButtonOk = { Content = okString }
            };
            okCancelWindow.ShowDialog();
            if (okCancelWindow.Result == OkCancelWindow.UserResult.Ok)
            {
                // The progress window opens on OK even when there is nothing to download. In that
                // case it is set to step 1 instead of step 2.
                ShowEngineWindow();
                if (isCDNFileExist)
                {
                    updateWindow?.SetStepGrid(2);
                    return true;
                }
                else
                {
                    updateWindow?.SetStepGrid(1);
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Creates a fresh progress window on each call, replacing the field. An exception while
        /// creating or showing it is swallowed, leaving updateWindow as it was.
        /// </summary>
        private void ShowEngineWindow()
        {
            try
            {
                updateWindow = new EngineUpdateWindow(this.Height, this.Width, DeviceInfoWindow.DownloadType.SmartVoiceControlUpdate)
                {
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    Owner = Application.Current.MainWindow,
                };
                // Show is non-modal, so the caller continues and can push steps and progress into
                // the window while the download runs.
                updateWindow.Show();
            }
            catch
            {

            }
        }

        /// <summary>
        /// sync update progressbar maximum
        /// </summary>
        public void SyncProgressBarMaxValue(double value)
        {
            // Forwards the maximum to the current update window, if there is one.
            updateWindow?.SyncProgressBarMaxValue(value);
        }

        /// <summary>
        /// sync update progress progressbar value
        /// </summary>
        /// <param name="progressBarValue"></param>
        public void UpdateProgressBarUI(Int64 progressBarValue)
        {
            // Also called from Vm_PropertyChanged. It does nothing when no window is open.
            updateWindow?.UpdateProgressBarUI(progressBarValue);
        }

    }
}
