/*
 * Shows one card per connected device, either a display or a USB light bar, with its current
 * settings, and lets the user open a color report or save a card's values to a text file. The
 * constructor builds the helper objects, applies the theme and shows a loading spinner. The Loaded
 * handler then starts a worker thread that reads every device into DeviceViewModels and hands the
 * layout, language and theme steps back to the UI thread in one Dispatcher call. Theme, language
 * dictionary and the window-shown flag all live in the shared DeviceStatus. The title bar drags
 * the window and four corner grips resize it.
 */
using DisplayWidgetCenter.CalibrationReport;
using Serilog;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting.Contexts;
using System.Security.Policy;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using ProductModel = DisplayWidgetCenter.CalibrationReport.ProductModel;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// DeviceInfoWindow.xaml 的互動邏輯
    /// </summary>
    public partial class DeviceInfoWindow : Window
    {
        /// <summary>
        /// Sends the click-count events for the report and copy buttons.
        /// </summary>
        private AppEvent appEvent = new AppEvent();
        /// <summary>
        /// Kept for its Height and Width, which size the pop-up windows this window opens.
        /// </summary>
        private MainWindow mainWindow;

        /// <summary>
        /// VCP helper that reads the display settings for a physical monitor handle, and maps raw
        /// codes to display strings.
        /// </summary>
        private VCPAPI vcpAPI;

        private HDRInfo getHDRInfo;
        private ColorReportChecker colorReportChecker;

        /// <summary>
        /// Holds the handle of the display being read in the current CollectDeviceData loop step,
        /// and is overwritten by each display in turn.
        /// </summary>
        private IntPtr hMonitor = IntPtr.Zero;

        /// <summary>
        /// Created by CollectDeviceData on the worker thread. It stays null until then, so code
        /// that walks it must wait for isDeviceListReady.
        /// </summary>
        public ObservableCollection<DeviceViewModel> DeviceViewModels { get; set; }

        private DisplayManager displayManager;

        /// <summary>
        /// Set to true only after the worker's UI-thread step has finished. SetThemeStyle checks it
        /// before it touches the cards.
        /// </summary>
        private bool isDeviceListReady;
        /// <summary>
        /// Written by IsColorReportDataValid and read by SetColorReportVisibility after its await.
        /// </summary>
        private bool isReportValid;

        /// <summary>
        /// True between a mouse-down and a mouse-up on a resize grip. While it is false,
        /// Resizeing_Form ignores mouse moves.
        /// </summary>
        private bool ResizeInProcess;
        public DeviceInfoWindow(MainWindow mainWin)
        {
            // The named XAML elements must exist before InitUI and SetThemeStyle set their brushes
            // and visibility.
            InitializeComponent();
            isDeviceListReady = false;
            mainWindow = mainWin;
            // The helpers are built before any device query, because CollectDeviceData later uses
            // them on the worker thread.
            InitMethod();
            InitUI();
        }

        private void DeviceInfoWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Device reads pause between calls, so they run on a separate thread and the spinner
            // stays responsive. The thread reports back through the Dispatcher.
            Thread deviceDataLoadingThread = new Thread(DeviceListGenerator);
            deviceDataLoadingThread.Start();

            // Moves the window 35 pixels right and 35 pixels down from where it first appeared.
            this.Left += 35;
            this.Top += 35;
        }

        private void InitMethod()
        {
            vcpAPI = new VCPAPI();
            getHDRInfo = new HDRInfo();
            displayManager = new DisplayManager();
            colorReportChecker = new ColorReportChecker();
        }

        private void InitUI()
        {
            SetThemeStyle();
            // The constructor already runs on the UI thread, so this Invoke runs the action at
            // once. It hides the card grid and shows the spinner for the current theme.
            Action action = () =>
            {
                MainDeviceListGrid.Visibility = System.Windows.Visibility.Hidden;
                SetLoadingStyle(true);
            };
            this.Dispatcher.Invoke(action);
        }

        /// <summary>
        /// Runs on the worker thread. All reads finish before any UI work starts, so the spinner
        /// stays up for the full read time.
        /// </summary>
        private void DeviceListGenerator()
        {
            // Fills DeviceViewModels off the UI thread. No binding exists yet, so nothing observes
            // the collection while it grows.
            CollectDeviceData();

            Action action = () =>
            {
                // Margins, images and report-button state are set on each row before DataContext
                // is assigned. The plain auto-properties, which raise no change events, are then
                // read once by the new bindings.
                SyncDeviceListToItemsSource();
                SetLanguageDictionary();
                AdjustBorderItemsProperties();             
                SetLoadingStyle(false);
                MainDeviceListGrid.Visibility = System.Windows.Visibility.Visible;

                // Marks the window as shown once the cards are visible. btnClose_Click clears the
                // flag again.
                DeviceStatus.isDeviceInfoWindowShow = true;
            };
            // Invoke blocks the worker until the UI step is done. Only after that does
            // isDeviceListReady become true.
            this.Dispatcher.Invoke(action);   
            isDeviceListReady = true;        
        }

        /// <summary>
        /// Walks the parallel lists in DeviceInfo by one index, so ModelName, DeviseType,
        /// SerialNumber, PhysicalMonitorHandles and ScreenIndex must have matching entries at each
        /// position. The loop bound comes from ModelName.Count.
        /// </summary>
        private void CollectDeviceData()
        {
            ScreenRotate.DEVMODE getDisplaySetting;
            ProductLine deviceType;

            // These are declared outside the loop, so a device that is neither Display nor USB
            // gets the values left by the previous device, or empty strings if it is the first
            // one.
            string resolution = "";
            string resfreshRate = "";
            string splendidMode = "";
            string inputSelect = "";
            string brightnessValue = "";
            string fwVersion = "";
            string hdrStatus = "";

            DeviceViewModels = new ObservableCollection<DeviceViewModel>();

            for (int index = 0; index < DeviceInfo.ModelName.Count; index++)
            {
                Log.Information("[DisplayWidgetCenter::CollectDeviceData] DeviseType: " + DeviceInfo.DeviseType[index].ToString());
                Log.Information("[DisplayWidgetCenter::CollectDeviceData] ModelName: " + DeviceInfo.ModelName[index]);
                Log.Information("[DisplayWidgetCenter::CollectDeviceData] SerialNumber: " + DeviceInfo.SerialNumber[index]);
                Log.Information("[DisplayWidgetCenter::CollectDeviceData] PhysicalMonitorHandles: " + DeviceInfo.PhysicalMonitorHandles[index].ToString());


                // A display row takes four VCP reads, each after a Delay_Time pause. The
                // resolution and refresh rate come from the screen's display mode instead.
                if (DeviceInfo.DeviseType[index] == DeviseType.Display)
                {
                    hMonitor = DeviceInfo.PhysicalMonitorHandles[index];

                    // HDR is read first because GetSplendidMode needs the "ON"/"OFF" result to
                    // pick its mode table.
                    hdrStatus = GetHDRStatus(DeviceInfo.ModelName[index]);
                    deviceType = Utils.GetProductLine(DeviceInfo.ModelName[index]);
                    splendidMode = GetSplendidMode(hMonitor, deviceType, hdrStatus);
                    brightnessValue = GetBrightnessValue(hMonitor);
                    inputSelect = GetInputSource(hMonitor);
                    fwVersion = GetFWVersion(hMonitor);

                    // Uses ScreenIndex, not the monitor handle. The resolution is formatted as
                    // width, " x ", height, for example "2560 x 1440", and the refresh rate is the
                    // bare frequency number.
                    getDisplaySetting = displayManager.GetDisplayData(DeviceInfo.ScreenIndex[index]);
                    resolution = getDisplaySetting.dmPelsWidth.ToString() + " x " + getDisplaySetting.dmPelsHeight.ToString(); ;
                    resfreshRate = getDisplaySetting.dmDisplayFrequency.ToString();
                }
                else if (DeviceInfo.DeviseType[index] == DeviseType.USB)
                {
                    // Light-bar rows take mode, brightness and the first LightBarSNList entry from
                    // the shared LightBarVariables, not from the device handle. Fields the light
                    // bar lacks get the text "No Support".
                    splendidMode = LightBarVariables.LightBarMode.ToString();
                    brightnessValue = LightBarVariables.LightBarBrightness.ToString();
                    fwVersion = LightBarVariables.LightBarSNList[0];
                    inputSelect = "No Support";
                    hdrStatus = "No Support";
                    resolution = "No Support";
                    resfreshRate = "No Support";
                }
                // DisplayCount is 1-based, so the first device gets 1. CalculateMargins uses its
                // parity to place cards in two columns.
                AddDeviceData(index + 1, DeviceInfo.ModelName[index], DeviceInfo.SerialNumber[index], resolution, resfreshRate, splendidMode, inputSelect, brightnessValue, hdrStatus, fwVersion);
            }
        }

        /// <summary>
        /// Reads the raw picture-mode code through VCP and turns it into a display string with
        /// GetSplendidModeFromTable. The max value that comes back is not used.
        /// </summary>
        private string GetSplendidMode(IntPtr hMonitor, ProductLine deviceType, string hdrMode)
        {
            UInt32 retSplendid = 0;
            UInt32 maxValueSplendid = 0;
            bool isScenariSupport = false;

            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
            vcpAPI.GetSplendid(hMonitor, ref retSplendid, ref maxValueSplendid);

            // Only the ProArt product line with HDR on asks the table for its scenario variant.
            // GetHDRStatus returns only "ON" or "OFF", and "OFF" does not contain "ON", so the
            // check is exact.
            if (deviceType == ProductLine.ProArt)
            {
                if (hdrMode.Contains("ON"))
                {
                    isScenariSupport = true;
                }
            }

            return vcpAPI.GetSplendidModeFromTable(retSplendid, deviceType, isScenariSupport);
        }

        /// <summary>
        /// Returns the raw current brightness as a decimal string. The max value is read but not
        /// shown.
        /// </summary>
        private string GetBrightnessValue(IntPtr hMonitor)
        {
            UInt32 retBrightness = 0;
            UInt32 maxValueBrightness = 0;

            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
            vcpAPI.GetBrightness(hMonitor, ref retBrightness, ref maxValueBrightness);

            return retBrightness.ToString();
        }

        /// <summary>
        /// The raw input code goes through GetSourceTypeFromTable to become a source name.
        /// </summary>
        private string GetInputSource(IntPtr hMonitor)
        {
            UInt32 retInputSelect = 0;
            UInt32 maxValueInputSelect = 0;

            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
            vcpAPI.GetInputSelect(hMonitor, ref retInputSelect, ref maxValueInputSelect);

            return vcpAPI.GetSourceTypeFromTable(retInputSelect);
        }

        /// <summary>
        /// The firmware value is shown as the raw decimal of the VCP return, with no version
        /// formatting.
        /// </summary>
        private string GetFWVersion(IntPtr hMonitor)
        {
            UInt32 retFWVersion = 0;
            UInt32 maxValueFWVersion = 0;

            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
            vcpAPI.GetFWVersion(hMonitor, ref retFWVersion, ref maxValueFWVersion);

            return retFWVersion.ToString();
        }

        /// <summary>
        /// HDR state is looked up by model name, not by monitor handle. Two displays with the same
        /// model name therefore get the same answer.
        /// </summary>
        private string GetHDRStatus(string modelName)
        {
            string status = "OFF";

            // Any result other than true, including false, leaves the status at "OFF".
            if (getHDRInfo.CheckDeviceHDRStatus(modelName) == true)
            {
                status = "ON";
            }

            return status;
        }

        /// <summary>
        /// The gameVisual parameter carries the picture-mode string from GetSplendidMode or the
        /// light-bar mode, and it is stored in GameVisual.
        /// </summary>
        private void AddDeviceData(int displayCount, string displayName, string serialNumber, string resolution, string refreshRate, string gameVisual, string inputSelect, string brightnessLevel, string hdr, string fwVersion)
        {
            var deviceViewModel = new DeviceViewModel
            {
                DisplayCount = displayCount,
                DisplayName = displayName,
                SerialNumber = serialNumber,
                Resolution = resolution,
                ResfreshRate = refreshRate,
                GameVisual = gameVisual,
                InputSelect = inputSelect,
                BrightnessLevel = brightnessLevel,
                HDR = hdr,
                FWVersion = fwVersion
            };

            DeviceViewModels.Add(deviceViewModel);
        }

        private void SyncDeviceListToItemsSource()
        {
            // Two cards per row at 230 pixels each, using integer division. For example, 3 devices
            // give (3+1)/2 = 2 rows, so the height is 460, and 4 devices give the same 460.
            DeviceListGrid.Height = ((DeviceViewModels.Count + 1) / 2) * 230;

            foreach (var deviceViewModel in DeviceViewModels)
            {
                CalculateMargins(deviceViewModel);
                // This call is async void, so the loop does not wait for it. A later
                // network-backed result updates ButtonVisibility through PropertyChanged after
                // DataContext is set.
                SetColorReportVisibility(deviceViewModel);
                SetDeviceImageStyle(deviceViewModel);
                SetImageResourceByTheme(deviceViewModel);
                SetLabelPositionByDevice(deviceViewModel);
            }
            // Binding to the window itself exposes DeviceViewModels to the XAML list.
            this.DataContext = this;
        }

        private void SetImageResourceByTheme(DeviceViewModel deviceViewModel)
        {          
            // Both image paths are set, and SetDeviceImageStyle decides which one is visible. A
            // theme outside these three cases leaves both paths null.
            switch (DeviceStatus.DeviceTheme)
            {
                case ThemeStyle.ROG:
                    deviceViewModel.DisplayImageSource = "../UIContent/ROG/briveria_dwc_rog_icon_monitor@3x.png";
                    deviceViewModel.USBImageSource = "../UIContent/ROG/briveria_dwc_rog_icon_lighting@3x.png";
                    break;
                case ThemeStyle.Standard:
                    deviceViewModel.DisplayImageSource = "../UIContent/STD/briveria_icon_monitor_n@3x.png";
                    deviceViewModel.USBImageSource = "../UIContent/STD/briveria_dwc_rog_icon_lighting@3x.png";
                    break;
                case ThemeStyle.ProArt:
                    deviceViewModel.DisplayImageSource = "../UIContent/ProArt/briveria_icon_monitor_n@3x.png";
                    deviceViewModel.USBImageSource = "../UIContent/ProArt/briveria_dwc_rog_icon_lighting@3x.png";
                    break;
            }
        }

        /// <summary>
        /// Even-numbered cards go to the right column, shifted left by 615 and up by 208. Odd cards
        /// after the first drop 22 below. Card 1 gets (0, 0), card 2 gets (615, -208), card 3 gets
        /// (0, 22) and card 4 gets (615, -208).
        /// </summary>
        private void CalculateMargins(DeviceInfoWindow.DeviceViewModel deviceViewModel)
        {
            double topMargin = 0;
            double leftMargin = 0;
            int DisplayCount = deviceViewModel.DisplayCount;

            leftMargin = (DisplayCount == 1 ? 0 : (DisplayCount % 2 == 0 ? 615 : 0));
            topMargin = (DisplayCount == 1 ? 0 : (DisplayCount % 2 == 0 ? -208 : 22));

            deviceViewModel.TopMargin = topMargin;
            deviceViewModel.LeftMargin = leftMargin;
        }

        private bool IsSupportColorReport(string deviceName, string series)
        {
            return colorReportChecker.IsSupportColorReport(deviceName, series);
        }

        private async Task IsColorReportDataValid(string series)
        {
            await colorReportChecker.CheckIfColorReportDataValid(series);
            isReportValid = colorReportChecker.isDataValid;
        }

        /// <summary>
        /// The button always starts Hidden. It becomes Visible only for eligible names when a local
        /// report exists, or when the online check reports valid data.
        /// </summary>
        private async void SetColorReportVisibility(DeviceViewModel deviceViewModel)
        {
            string deviceName = deviceViewModel.DisplayName;
            deviceName = deviceName.ToUpper();

            deviceViewModel.ButtonVisibility = Visibility.Hidden;

            // The name is upper-cased first, so the "VG", "PG" and "XG" substrings match in any
            // case. Other names never get a report button.
            if (!deviceName.Contains("VG") && !deviceName.Contains("PG") && !deviceName.Contains("XG"))
            {
                return;
            }

            // A PDF already on disk shows the button at once and skips the support and validity
            // checks. Note that this check gets the original-case name.
            if (CheckReportIsExist(deviceViewModel.DisplayName, deviceViewModel.SerialNumber))
            {
                deviceViewModel.ButtonVisibility = Visibility.Visible;
            }
            else
            {
                // The support check gets the upper-cased name, and the serial number is passed as
                // the series argument.
                if (!IsSupportColorReport(deviceName, deviceViewModel.SerialNumber))
                {
                    return;
                }

                // The result comes back through the shared isReportValid field. It is read right
                // after the await on the UI thread.
                await IsColorReportDataValid(deviceViewModel.SerialNumber);

                // Hidden is set again explicitly here, because the property started Hidden and its
                // setter skips equal values.
                if (isReportValid == true)
                {
                    deviceViewModel.ButtonVisibility = Visibility.Visible;
                }
                else
                {
                    deviceViewModel.ButtonVisibility = Visibility.Hidden;
                }
            }
        }

        private void SetDeviceImageStyle(DeviceInfoWindow.DeviceViewModel deviceViewModel)
        {
            // A name containing "ALB" in any case is treated as a light-bar card. Every other name
            // is treated as a display.
            string displayName = deviceViewModel.DisplayName.ToUpper();

            // Both images are reset to Hidden first, so exactly one of them ends up Visible.
            deviceViewModel.USBImageVisibility = Visibility.Hidden;
            deviceViewModel.DisplayImageVisibility = Visibility.Hidden;

            if (displayName.Contains("ALB"))
            {
                deviceViewModel.USBImageVisibility = Visibility.Visible;
                deviceViewModel.DisplayLabelVisibility = Visibility.Hidden;
            }
            else
            {
                deviceViewModel.DisplayImageVisibility = Visibility.Visible;
                deviceViewModel.DisplayLabelVisibility = Visibility.Visible;
            }
        }

        private void SetLabelPositionByDevice(DeviceInfoWindow.DeviceViewModel deviceViewModel)
        {
            // Light-bar cards have no display label row, so their three value pairs sit higher.
            // Picture mode moves up to 116 from 164, brightness to 92 from 116, and firmware to
            // 116 from 164. The left offsets stay the same.
            if (deviceViewModel.DisplayName.ToUpper().Contains("ALB"))
            {
                deviceViewModel.GameVisualLabelMargin = new Thickness(96, 116, 0, 0);
                deviceViewModel.GameVisualMargin = new Thickness(220, 116, 0, 0);
                deviceViewModel.BrightnessLevelLabelMargin = new Thickness(389, 92, 0, 0);
                deviceViewModel.BrightnessLevelMargin = new Thickness(505, 92, 0, 0);
                deviceViewModel.FWVersionLabelMargin = new Thickness(389, 116, 0, 0);
                deviceViewModel.FWVersionMargin = new Thickness(470, 116, 0, 0);
            }
            else
            {
                deviceViewModel.GameVisualLabelMargin = new Thickness(96, 164, 0, 0);
                deviceViewModel.GameVisualMargin = new Thickness(220, 164, 0, 0);
                deviceViewModel.BrightnessLevelLabelMargin = new Thickness(389, 116, 0, 0);
                deviceViewModel.BrightnessLevelMargin = new Thickness(505, 116, 0, 0);
                deviceViewModel.FWVersionLabelMargin = new Thickness(389, 164, 0, 0);
                deviceViewModel.FWVersionMargin = new Thickness(470, 164, 0, 0);
            }
        }

        /// <summary>
        /// The clicked element's DataContext is the card's DeviceViewModel. Any other sender or
        /// context is ignored without logging.
        /// </summary>
        private void OnReportButtonClick(object sender, RoutedEventArgs e)
        {
            var button = sender as FrameworkElement;
            if (button is not null)
            {
                DeviceViewModel deviceViewModel = button.DataContext as DeviceViewModel;
                if (deviceViewModel is not null)
                {
                    Log.Information("[DisplayWidgetCenter::OnReportButtonClick] DeviceInfoWindow's Report Button Clicked for: " + deviceViewModel.DisplayName);

                    // The file existence is checked again at click time, so a report saved after
                    // the card loaded opens directly.
                    if (CheckReportIsExist(deviceViewModel.DisplayName, deviceViewModel.SerialNumber))
                    {
                        ProcessColorReport(deviceViewModel.DisplayName, deviceViewModel.SerialNumber);
                    }
                    else
                    {
                        // When no local PDF exists, a report window is opened over this window,
                        // and the main window's size is passed in.
                        ColorReportWindow colorReportWindow = new ColorReportWindow(deviceViewModel.DisplayName, deviceViewModel.SerialNumber, mainWindow.Height, mainWindow.Width)
                        {
                            WindowStartupLocation = WindowStartupLocation.CenterOwner,
                            Owner = this
                        };

                        colorReportWindow.Show();
                    }
                    // The count event is sent whether the PDF was opened or the report window was
                    // shown.
                    appEvent.SendCountEvent(DateType.Month, "click", "ColorReportButton", deviceViewModel.DisplayName, "", "", 1);
                }
            }
        }

        /// <summary>
        /// Despite the variable name, the text goes to a file on the Desktop, not to the clipboard.
        /// </summary>
        private void OnCopyButtonClick(object sender, RoutedEventArgs e)
        {
            var button = sender as FrameworkElement;
            if (button is not null)
            {
                DeviceViewModel deviceViewModel = button.DataContext as DeviceViewModel;
                if (deviceViewModel is not null)
                {
                    Log.Information("[DisplayWidgetCenter::OnCopyButtonClick] DeviceInfoWindow's Copy Button Clicked for: " + deviceViewModel.DisplayName);

                    // The display-name and HDR labels are fixed text. The other labels come from
                    // the current language dictionary, so the saved file follows the UI language.
                    string displayName = "DisplayName:";
                    string serialNumber = DeviceStatus.DeviceLanguageDictionary["SerialNumber_String"] as string;
                    string resolution = DeviceStatus.DeviceLanguageDictionary["Resolution_String"] as string;
                    string resfreshRate = DeviceStatus.DeviceLanguageDictionary["ResfreshRate_String"] as string;
                    string gameVisual = DeviceStatus.DeviceLanguageDictionary["GameVisual2_String"] as string;
                    string inputSelect = DeviceStatus.DeviceLanguageDictionary["InputSelect_String"] as string;
                    string brightnessLevel = DeviceStatus.DeviceLanguageDictionary["BrightnessLevel_String"] as string;
                    string fwVersion = DeviceStatus.DeviceLanguageDictionary["FWVersion_String"] as string;
                    string hdr = "HDR:";

                    // Each line is a label followed by the value in double quotes, for example
                    // HDR:"ON". Lines are joined by Environment.NewLine with no trailing newline.
                    string clipboard = displayName + "\""
                            + deviceViewModel.DisplayName + "\"" + Environment.NewLine
                            + serialNumber + "\"" + deviceViewModel.SerialNumber + "\"" + Environment.NewLine
                            + resolution + "\"" + deviceViewModel.Resolution + "\"" + Environment.NewLine
                            + resfreshRate + "\"" + deviceViewModel.ResfreshRate + "\"" + Environment.NewLine
                            + gameVisual + "\"" + deviceViewModel.GameVisual + "\"" + Environment.NewLine
                            + inputSelect + "\"" + deviceViewModel.InputSelect + "\"" + Environment.NewLine
                            + brightnessLevel + "\"" + deviceViewModel.BrightnessLevel + "\"" + Environment.NewLine
                            + fwVersion + "\"" + deviceViewModel.FWVersion + "\"" + Environment.NewLine
                            + hdr + "\"" + deviceViewModel.HDR + "\"";

                    // The file name is a fixed prefix, then DisplayName, then ".txt". WriteAllText
                    // replaces any earlier file of the same name, so one file is kept per display
                    // name.
                    File.WriteAllText(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), ("BRIVERIA_DeviceInfo_" + deviceViewModel.DisplayName + ".txt")), clipboard);
                    // The confirmation pop-up is shown only after the write returns.
                    PopupCompleteWindow();

                    appEvent.SendCountEvent(DateType.Month, "click", "CopyButton", deviceViewModel.DisplayName, "", "", 1);
                }
            }
        }

        /// <summary>
        /// Creating the ColorReport folder under the current working directory is a side effect of
        /// this check. The file name pattern "{name}_{serial}.pdf" must match ProcessColorReport.
        /// </summary>
        private bool CheckReportIsExist(string displayName, string series)
        {
            // The folder is resolved against the process's current directory, not the executable's
            // folder. A different working directory therefore sees different reports.
            string reportFolder = System.IO.Path.Combine(Directory.GetCurrentDirectory(), "ColorReport");

            if (!Directory.Exists(reportFolder))
            {
                Directory.CreateDirectory(reportFolder);
            }

            // For example, display "ABC" with serial "123" looks for ColorReport\ABC_123.pdf.
            return File.Exists(System.IO.Path.Combine(reportFolder, displayName + "_" + series + ".pdf"));
        }

        private void ProcessColorReport(string displayName, string series)
        {
            // Builds the same path as CheckReportIsExist. Callers check existence first and then
            // hand the path to Process.Start.
            string reportPath = System.IO.Path.Combine(System.IO.Path.Combine(Directory.GetCurrentDirectory(), "ColorReport"), displayName + "_" + series + ".pdf");
            Process.Start(reportPath);
        }

        private void PopupCompleteWindow()
        {
            // The message text comes from the language dictionary under the
            // "SaveDeviceData_String" key.
            string message = DeviceStatus.DeviceLanguageDictionary["SaveDeviceData_String"] as string;
            // The pop-up is owned by the application's main window, not by this window, and takes
            // the main window's size.
            CompleteWindow completeWindow = new CompleteWindow(false, false, "", mainWindow.Height, mainWindow.Width, message)
            {
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = Application.Current.MainWindow
            };

            completeWindow.Show();
        }

        /// <summary>
        /// Lets outside code match this window to a new main-window size. Width is set before
        /// Height.
        /// </summary>
        public void ResetSize(double mainWidth, double mainHeight)
        {
            this.Width = mainWidth;
            this.Height = mainHeight;
        }

        /// <summary>
        /// Public entry that re-applies the language dictionary after a language change.
        /// </summary>
        public void SetLanguageAndStringUI()
        {
            SetLanguageDictionary();
        }

        private void SetLanguageDictionary()
        {
            // Each call appends the dictionary again. For duplicate keys, WPF lookup prefers the
            // dictionary merged last, so the newest language wins.
            this.Resources.MergedDictionaries.Add(DeviceStatus.DeviceLanguageDictionary);
        }

        /// <summary>
        /// Only the spinner for the current theme follows isVisible, and the other two are always
        /// hidden. Passing false hides all three for any of the three themes.
        /// </summary>
        public void SetLoadingStyle(bool isVisible)
        {
            switch (DeviceStatus.DeviceTheme)
            {
                case ThemeStyle.ROG:
                    Loading.Visibility = isVisible ? Visibility.Visible : Visibility.Hidden;
                    STDLoading.Visibility = Visibility.Hidden;
                    ProArtLoading.Visibility = Visibility.Hidden;
                    break;
                case ThemeStyle.Standard:
                    STDLoading.Visibility = isVisible ? Visibility.Visible : Visibility.Hidden;
                    Loading.Visibility = Visibility.Hidden;
                    ProArtLoading.Visibility = Visibility.Hidden;
                    break;
                case ThemeStyle.ProArt:
                    ProArtLoading.Visibility = isVisible ? Visibility.Visible : Visibility.Hidden;
                    Loading.Visibility = Visibility.Hidden;
                    STDLoading.Visibility = Visibility.Hidden;
                    break;
            }
        }

        /// <summary>
        /// Sets title and background colors for the current theme. Called from InitUI before any
        /// card exists and publicly on theme change.
        /// </summary>
        public void SetThemeStyle()
        {
            switch (DeviceStatus.DeviceTheme)
            {
                case ThemeStyle.ROG:
                    DeviceInfoLabel.FontFamily = new FontFamily("SegoeUI");
                    DeviceInfoLabel.FontWeight = FontWeights.Bold;
                    TitleName.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                    TitleGrid.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));

                    ImageBrush backgrounImage = new ImageBrush();
                    var uri1 = new Uri(@"UIContent/ROG/briveria_dwc_rog_bg_new_window@3x.png", UriKind.Relative);
                    // The background image is read from an application resource stream through a
                    // relative URI.
                    var source1 = System.Windows.Application.GetResourceStream(uri1).Stream;
                    BitmapFrame frame1 = BitmapFrame.Create(source1);
                    backgrounImage.ImageSource = frame1;
                    DeviceInfoMainGrid.Background = backgrounImage;
                    break;
                case ThemeStyle.Standard:
                    DeviceInfoLabel.FontFamily = new FontFamily("SegoeUI");
                    DeviceInfoLabel.FontWeight = FontWeights.Bold;
                    DeviceInfoMainGrid.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#f1f3f7"));
                    TitleGrid.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                    TitleName.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                    break;
                case ThemeStyle.ProArt:
                    DeviceInfoLabel.FontFamily = new FontFamily("CenturyGothicPro");
                    DeviceInfoLabel.FontWeight = FontWeights.Normal;
                    DeviceInfoMainGrid.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                    // The first hex byte is alpha, so 7D (125 of 255) makes the title bar partly
                    // transparent over the black background.
                    TitleGrid.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#7D17191e"));
                    TitleName.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                    break;
            }

            // DeviceViewModels is null until the worker fills it. The flag also keeps a theme
            // change during loading from touching half-built cards, since DeviceListGenerator
            // styles them itself.
            if (isDeviceListReady)
            {
                AdjustBorderItemsProperties();
            }
        }

        /// <summary>
        /// Each card's border and background change with the theme. The setters raise
        /// PropertyChanged, so cards already on screen update.
        /// </summary>
        private void AdjustBorderItemsProperties()
        {
            foreach (var deviceViewModel in DeviceViewModels)
            {
                if (deviceViewModel is not null)
                {
                    DeviceViewModel viewModel = deviceViewModel;
                    switch (DeviceStatus.DeviceTheme)
                    {
                        case ThemeStyle.ROG:
                            viewModel.ImageVisibility = Visibility.Visible;
                            viewModel.MainBorderCornerRadius = new CornerRadius(0, 0, 0, 0);
                            // The image-background theme keeps square corners. The other two
                            // themes use a 10-pixel radius with a solid background.
                            ImageBrush backgrounImage = new ImageBrush();
                            var uri1 = new Uri(@"UIContent/ROG/GamePlus_Card Background@3x.png", UriKind.Relative);
                            var source1 = System.Windows.Application.GetResourceStream(uri1).Stream;
                            BitmapFrame frame1 = BitmapFrame.Create(source1);
                            backgrounImage.ImageSource = frame1;
                            viewModel.MainBorderBackground = backgrounImage;     
                            viewModel.MainBorderBorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#212121"));
                            break;
                        case ThemeStyle.Standard:
                            viewModel.ImageVisibility = Visibility.Hidden;
                            viewModel.MainBorderCornerRadius = new CornerRadius(10, 10, 10, 10);
                            // New brush objects compare by reference, so each call counts as a
                            // change and raises PropertyChanged again.
                            viewModel.MainBorderBackground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                            viewModel.MainBorderBorderBrush = new SolidColorBrush(Colors.Transparent);                          
                            break;
                        case ThemeStyle.ProArt:
                            viewModel.ImageVisibility = Visibility.Hidden;
                            viewModel.MainBorderCornerRadius = new CornerRadius(10, 10, 10, 10);
                            viewModel.MainBorderBackground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                            viewModel.MainBorderBorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#343842"));
                            break;
                    }
                }
            }
        }

        #region ==== Windows Resizing ====

        private void bdrWindowTitle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        /// <summary>
        /// Clears the shown flag before closing, so other code sees the window as gone.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            DeviceStatus.isDeviceInfoWindowShow = false;
            Close();
        }

        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Capturing the mouse on the grip keeps move events arriving when the cursor leaves the
        /// thin rectangle. Resize_End releases the capture.
        /// </summary>
        private void Resize_Init(object sender, MouseButtonEventArgs e)
        {
            Rectangle senderRect = sender as Rectangle;
            if (senderRect is not null)
            {
                ResizeInProcess = true;
                senderRect.CaptureMouse();
            }
        }

        private void Resize_End(object sender, MouseButtonEventArgs e)
        {
            Rectangle senderRect = sender as Rectangle;
            if (senderRect is not null)
            {
                ResizeInProcess = false;
                senderRect.ReleaseMouseCapture();
            }
        }

        /// <summary>
        /// Each grip's Tag holds the window to resize, and positions are read relative to that
        /// window. Which edges move is chosen by a case-insensitive match on the grip's name.
        /// </summary>
        private void Resizeing_Form(object sender, MouseEventArgs e)
        {
            if (ResizeInProcess)
            {
                Rectangle resizeRectangle = sender as Rectangle;
                Window resizeWindow = resizeRectangle.Tag as Window;
                if (resizeRectangle is not null)
                {
                    // The X and Y values start as the cursor position inside the window. Each
                    // branch turns them into a new width and height.
                    double xChange = e.GetPosition(resizeWindow).X;
                    double yChange = e.GetPosition(resizeWindow).Y;


                    resizeRectangle.CaptureMouse();
                    if (resizeRectangle.Name.ToLower().Contains("topleftsizegrip"))
                    {
                        // Top-left example: cursor at x = 15 gives xChange = 10. Left moves right
                        // by 10 and the width becomes Width - 10. Top and height follow the same
                        // rule. Left and Top move even when the size check below fails.
                        xChange = xChange - 5;
                        resizeWindow.Left = resizeWindow.Left + xChange;
                        xChange = resizeWindow.Width - xChange;

                        yChange = yChange - 5;
                        resizeWindow.Top = resizeWindow.Top + yChange;
                        yChange = resizeWindow.Height - yChange;

                        if ((xChange > 0) && (yChange > 0))
                        {
                            resizeWindow.Width = xChange;
                            resizeWindow.Height = yChange;

                        }
                    }
                    if (resizeRectangle.Name.ToLower().Contains("toprightsizegrip"))
                    {
                        // Top-right moves only the top edge. The new width is the cursor x plus 5.
                        yChange = yChange - 5;
                        resizeWindow.Top = resizeWindow.Top + yChange;
                        yChange = resizeWindow.Height - yChange;
                        xChange = xChange + 5;
                        if ((xChange > 0) && (yChange > 0))
                        {
                            resizeWindow.Height = yChange;
                            resizeWindow.Width = xChange;
                        }

                    }
                    if (resizeRectangle.Name.ToLower().Contains("bottomleftsizegrip"))
                    {
                        // Bottom-left moves the left edge like top-left. The new height is the
                        // cursor y plus 5.
                        xChange = xChange - 5;
                        resizeWindow.Left = resizeWindow.Left + xChange;
                        xChange = resizeWindow.Width - xChange;
                        yChange = yChange + 5;

                        if ((xChange > 0) && (yChange > 0))
                        {
                            resizeWindow.Width = xChange;

                            resizeWindow.Height = yChange;
                        }
                    }

                    if (resizeRectangle.Name.ToLower().Contains("bottomrightsizegrip"))
                    {
                        // Bottom-right keeps a fixed ratio: the width is cursor x plus 5 and the
                        // height is width times 0.639. For example, x = 995 gives 1000 by 639. The
                        // cursor y is ignored.
                        xChange = xChange + 5;
                        if ((xChange > 0))
                        {
                            resizeWindow.Width = xChange;
                            resizeWindow.Height = resizeWindow.Width * (0.639);
                        }
                    }
                }
            }
        }
        #endregion

        #region ==== INotifyPropertyChanged & DeviceViewModel ====

        /// <summary>
        /// One card's data. The first block of auto-properties raises no change events and is read
        /// once when the bindings attach. The backed properties below raise PropertyChanged and
        /// update cards after theme changes or async report checks.
        /// </summary>
        public class DeviceViewModel : INotifyPropertyChanged
        {

            public string DisplayName { get; set; }
            public string SerialNumber { get; set; }
            public string Resolution { get; set; }
            public string ResfreshRate { get; set; }
            public string GameVisual { get; set; }
            public string InputSelect { get; set; }
            public string BrightnessLevel { get; set; }
            public string HDR { get; set; }
            public string FWVersion { get; set; }
            /// <summary>
            /// This number is 1-based. Its parity decides the card's column in CalculateMargins.
            /// </summary>
            public int DisplayCount { get; set; }
            /// <summary>
            /// These margins place the card relative to its neighbours. See CalculateMargins for
            /// the values.
            /// </summary>
            public double TopMargin { get; set; }
            public double LeftMargin { get; set; }
            public string DisplayImageSource { get; set; }
            public string USBImageSource { get; set; }
            /// <summary>
            /// These label and value margins are filled by SetLabelPositionByDevice, with different
            /// vertical positions for light-bar and display cards.
            /// </summary>
            public Thickness GameVisualLabelMargin { get; set; }
            public Thickness GameVisualMargin { get; set; }
            public Thickness BrightnessLevelLabelMargin { get; set; }
            public Thickness BrightnessLevelMargin { get; set; }
            public Thickness FWVersionLabelMargin { get; set; }
            public Thickness FWVersionMargin { get; set; }
            public ICommand ReportButtonClickCommand { get; private set; }
            public ICommand CopyButtonClickCommand { get; private set; }

            public DeviceViewModel()
            {
                ReportButtonClickCommand = new DelegateCommand(OnReportButtonClick);
                CopyButtonClickCommand = new DelegateCommand(OnCopyButtonClick);
            }

            private void OnReportButtonClick()
            {
            }

            private void OnCopyButtonClick()
            {
            }

            /// <summary>
            /// The backed properties all follow the same pattern: the value is stored and the event
            /// raised only when it differs from the current one.
            /// </summary>
            private Brush _mainBorderBackground;
            public Brush MainBorderBackground
            {
                get { return _mainBorderBackground; }
                set
                {
                    if (_mainBorderBackground != value)
                    {
                        _mainBorderBackground = value;
                        OnPropertyChanged(nameof(MainBorderBackground));
                    }
                }
            }

            private Brush _mainBorderBorderBrush;
            public Brush MainBorderBorderBrush
            {
                get { return _mainBorderBorderBrush; }
                set
                {
                    if (_mainBorderBorderBrush != value)
                    {
                        _mainBorderBorderBrush = value;
                        OnPropertyChanged(nameof(MainBorderBorderBrush));
                    }
                }
            }

            private CornerRadius _mainBorderCornerRadius;
            public CornerRadius MainBorderCornerRadius
            {
                get { return _mainBorderCornerRadius; }
                set
                {
                    if (_mainBorderCornerRadius != value)
                    {
                        _mainBorderCornerRadius = value;
                        OnPropertyChanged(nameof(MainBorderCornerRadius));
                    }
                }
            }

            private Visibility _imageVisibility;
            public Visibility ImageVisibility
            {
                get { return _imageVisibility; }
                set
                {
                    if (_imageVisibility != value)
                    {
                        _imageVisibility = value;
                        OnPropertyChanged(nameof(ImageVisibility));
                    }
                }
            }

            /// <summary>
            /// Starts at the default Visibility value until SetColorReportVisibility sets it to
            /// Hidden at the start of its check.
            /// </summary>
            private Visibility _buttonVisibility;
            public Visibility ButtonVisibility
            {
                get { return _buttonVisibility; }
                set
                {
                    if (_buttonVisibility != value)
                    {
                        _buttonVisibility = value;
                        OnPropertyChanged(nameof(ButtonVisibility));
                    }
                }
            }

            private Visibility _displayImageVisibility;
            public Visibility DisplayImageVisibility
            {
                get { return _displayImageVisibility; }
                set
                {
                    if (_displayImageVisibility != value)
                    {
                        _displayImageVisibility = value;
                        OnPropertyChanged(nameof(DisplayImageVisibility));
                    }
                }
            }

            private Visibility _usbImageVisibility;
            public Visibility USBImageVisibility
            {
                get { return _usbImageVisibility; }
                set
                {
                    if (_usbImageVisibility != value)
                    {
                        _usbImageVisibility = value;
                        OnPropertyChanged(nameof(USBImageVisibility));
                    }
                }
            }

            /// <summary>
            /// Hidden for light-bar cards and Visible for displays, as set by SetDeviceImageStyle.
            /// </summary>
            private Visibility _displayLabelVisibility;
            public Visibility DisplayLabelVisibility
            {
                get { return _displayLabelVisibility; }
                set
                {
                    if (_displayLabelVisibility != value)
                    {
                        _displayLabelVisibility = value;
                        OnPropertyChanged(nameof(DisplayLabelVisibility));
                    }
                }
            }

            public event PropertyChangedEventHandler? PropertyChanged;

            /// <summary>
            /// Callers pass nameof explicitly. CallerMemberName supplies the name only when the
            /// argument is omitted.
            /// </summary>
            protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
