/*
 * Shows and edits a monitor's eye-care settings through VCPAPI: the blue light filter level, four
 * colour saturation levels and a rest reminder interval. PagePreNavigate stores the monitor handle
 * and calls LoadStatus. LoadStatus shows the theme's loading panel, clears mainWindow.IsLoadAndSet
 * and starts a worker thread running LoadEyeCareSettings, which reads each value with up to four
 * attempts and moves the results onto the controls through Dispatcher.Invoke. Slider ValueChanged
 * handlers write to the current monitor only while IsLoadAndSet is true. PreviewMouseUp handlers
 * send a count event and, when mode sync is on, start one thread per other monitor of the same
 * model to apply the same value. Saturation appears on the sliders at ten times the device value
 * and is divided by ten on every write.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using DisplayIpc;
using WPFLocalizeExtension.Engine;

namespace DisplayWidgetCenter
{
    public partial class EyeCarePage : BasePage
    {
        /// <summary>
        /// Single VCPAPI instance used for every read and write on this page, from the loader
        /// thread, the UI thread and the per-monitor sync threads alike.
        /// </summary>
        VCPAPI vcpAPI = new VCPAPI();
        /// <summary>
        /// Sends the count events raised by the PreviewMouseUp and SelectionChanged handlers.
        /// </summary>
        AppEvent appEvent = new AppEvent();
        /// <summary>
        /// Owner window whose IsLoadAndSet flag this page clears and restores to stop control
        /// updates from being written back to the monitor.
        /// </summary>
        private MainWindow mainWindow;
        /// <summary>
        /// Handle of the monitor that all reads and single-monitor writes target; SetPresentMonitor
        /// sets it, and it must be set before LoadStatus starts the loader thread.
        /// </summary>
        private IntPtr hMonitor;
        /// <summary>
        /// Set by SyncModeEnable; together with a non-empty allModelPtrList it turns on the
        /// same-model sync paths in the change handlers.
        /// </summary>
        private bool isModeSyncEnable;

        /// <summary>
        /// Records the theme that SetThemeStyle last applied; it is assigned even when the theme
        /// matches none of the styled branches.
        /// </summary>
        public ThemeStyle currentPageTheme = ThemeStyle.NONE;
        /// <summary>
        /// Holds the language code that SetStringUI last applied; SetStringUI overwrites the
        /// starting value of 2.
        /// </summary>
        public uint currentLanguageCode = 2;
        /// <summary>
        /// Handles of monitors with the same model name as the current device, rebuilt by
        /// SyncModeEnable; the list may include hMonitor itself.
        /// </summary>
        private IList<IntPtr> allModelPtrList = new List<IntPtr>();


        public EyeCarePage(MainWindow mainWin)
        {

            InitializeComponent();
            mainWindow = mainWin;
            // mainWindow is assigned first because SetComboBoxLanguage reads and restores
            // mainWindow.IsLoadAndSet; filling the combo here gives it items before any load tries
            // to select an index.
            this.SetComboBoxLanguage();
        }

        public void SetPresentMonitor(IntPtr monitor)
        {
            // Only stores the handle; nothing is reread until LoadStatus runs.
            hMonitor = monitor;
        }

        public void PagePreNavigate(IntPtr displayPtr)
        {
            EyeCareGrid.Visibility = Visibility.Visible;
            // The handle is stored before LoadStatus because the loader thread reads hMonitor for
            // every VCP call.
            SetPresentMonitor(displayPtr);
            LoadStatus();
            this.SetLanguageFontWeight();
        }

        public void SyncModeEnable(bool isEnable)
        {
            isModeSyncEnable = isEnable;
            // Emptying the list on disable makes the Count > 0 checks in the change handlers fail,
            // even if isModeSyncEnable were read true elsewhere.
            allModelPtrList.Clear();
            if (isModeSyncEnable)
            {
                // The device name is cleaned with Utils.ExtractAndCleanString before lookup, and
                // the returned handles are copied into a new list owned by this page.
                allModelPtrList = new List<IntPtr>(this.SyncModeSettingsToTheSameModel(Utils.ExtractAndCleanString(DeviceStatus.DeviceName)));
            }
        }


        /// <summary>
        /// 相同机型模式设定同步另一个方法
        /// </summary>
        /// <param name="modelName"></param>
        /// <returns></returns>
        private IList<IntPtr> SyncModeSettingsToTheSameModel(string modelName)
        {
            // Returns the lookup result unchanged; SyncModeEnable makes the copy.
            return DeviceInfo.GetIntPtrsByModelName(modelName);
        }

        public void LoadStatus()
        {
            // Invoke runs the delegate synchronously, so the loading panel is showing before the
            // flag is cleared and the thread starts.
            this.Dispatcher.Invoke(() =>
            {
                SetLoadingStyle(true);
            });

            // ValueChanged handlers send to the monitor only while IsLoadAndSet is true. The flag
            // is cleared before the loader thread starts and set again by LoadEyeCareSettings once
            // every control has been filled.
            mainWindow.IsLoadAndSet = false;

            // The VCP reads block until the monitor answers, so they run off the UI thread; each
            // Get method returns to the UI only through Dispatcher.Invoke.
            Thread threadLoadEyeCare = new Thread(LoadEyeCareSettings);
            threadLoadEyeCare.Start();
        }


        /// <summary>
        /// Runs on the worker thread started by LoadStatus and reads the values one after another,
        /// each Get method blocking on its VCP call before updating its controls.
        /// </summary>
        public void LoadEyeCareSettings()
        {
            // In sRGB mode only the blue filter and the rest reminder are read. Only the colour
            // group is disabled.
            if (this.CheckIsSRGBMode() )
            {
                // In this branch the colour sliders are disabled and keep the values from the
                // previous load, because they are not reread.
                this.SetColorAugEnable(false);
                this.GetBlueFilter();
                this.GetRestReminder();
            }
            else
            {
                // Re-enables the colour group in case an earlier load in sRGB mode disabled it.
                this.SetColorAugEnable(true);
                this.GetBlueFilter();
                this.GetRedSaturation();
                this.GetBlueSaturation();
                this.GetGreenSaturation();
                this.GetYellowSaturation();
                this.GetRestReminder();
            }

            // This final step runs only after every read has updated its controls, so IsLoadAndSet
            // turns true only when all ValueChanged events raised by loading have already passed
            // without writing.
            this.Dispatcher.Invoke(() =>
            {
                if (DisplayVariables.IsEnableHDR)
                {
                    // With HDR on, the group is disabled whatever the reading, and
                    // BlueFilter_ValueChanged returns early as well.
                    SetBlueFilterGroupUI(false);
                }
                else
                {
                    // When HDR is off, the blue filter group keeps the state GetBlueFilter gave
                    // it, disabled for a 254 reading.
                    SetBlueFilterGroupUI(BlueFilterSlider.IsEnabled);
                }

                // Loading view is hidden before the flag is set so the restored controls become
                // usable and live together.
                this.SetLoadingStyle(false);
                mainWindow.IsLoadAndSet = true;
            });
        }

        /// <summary>
        /// Sets the same three controls as SetBlueFilterStatus but without a dispatcher hop, so
        /// callers must already be on the UI thread, as LoadEyeCareSettings is inside its Invoke.
        /// </summary>
        private void SetBlueFilterGroupUI(bool isEnable)
        {
            BlueFilterLabel.IsEnabled = isEnable;
            BlueFilterSlider.IsEnabled = isEnable;
            BlueFilterValue.IsEnabled = isEnable;
        }

        /// <summary>
        /// Uses the heavy weight for the three section headings when
        /// DeviceStatus.DeviceLanguageCode is 13 and medium for any other code; PagePreNavigate
        /// calls it after each load starts.
        /// </summary>
        private void SetLanguageFontWeight()
        {
            if (DeviceStatus.DeviceLanguageCode == 13)
            {
                BlueFilter.FontWeight = FontWeights.Heavy;
                ColorAug.FontWeight = FontWeights.Heavy;
                RestReminder.FontWeight = FontWeights.Heavy;
            }
            else
            {
                BlueFilter.FontWeight = FontWeights.Medium;
                ColorAug.FontWeight = FontWeights.Medium;
                RestReminder.FontWeight = FontWeights.Medium;
            }
        }

        /// <summary>
        /// Builds the 13 rest reminder entries: index 0 is the localized off label and indices 1 to
        /// 12 are "5" to "60" in steps of 5, so index i shows i times 5, for example index 3 shows
        /// "15".
        /// </summary>
        private void SetComboBoxLanguage()
        {
            IList<string> comboItemStr = new List<string>();
            string closeString = null;

            // The selection is saved before ItemsSource is replaced so it can be put back
            // afterwards, keeping the chosen interval across a language change.
            int comboIndex = RestReminderCombo.SelectedIndex;
            comboItemStr.Clear();
            // The as cast yields null if the dictionary entry is not a string, and the combo then
            // shows an empty first entry.
            closeString = DeviceStatus.DeviceLanguageDictionary["CrosshairOFF_String"] as string;
            comboItemStr.Add(closeString);
            comboItemStr.Add("5");
            comboItemStr.Add("10");
            comboItemStr.Add("15");
            comboItemStr.Add("20");
            comboItemStr.Add("25");
            comboItemStr.Add("30");
            comboItemStr.Add("35");
            comboItemStr.Add("40");
            comboItemStr.Add("45");
            comboItemStr.Add("50");
            comboItemStr.Add("55");
            comboItemStr.Add("60");

            // The flag is cleared so the SelectionChanged raised by swapping the items returns
            // without writing; the saved value is restored rather than forced true, so a call made
            // during loading leaves it false.
            bool isLoadAndSet = mainWindow.IsLoadAndSet;
            mainWindow.IsLoadAndSet = false;
            RestReminderCombo.ItemsSource = comboItemStr;
            RestReminderCombo.SelectedIndex = comboIndex;
            mainWindow.IsLoadAndSet = isLoadAndSet;

        }

        /// <summary>
        /// 设置Loading页风格
        /// </summary>
        /// <param name="isVisible"></param>
        public void SetLoadingStyle(bool isVisible)
        {
            if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
            {
                if (isVisible)
                {
                    this.EyeCareControlGrid.Visibility = Visibility.Hidden;
                    this.Loading.Visibility = Visibility.Visible;
                }
                else
                {
                    this.Loading.Visibility = Visibility.Hidden;
                    this.EyeCareControlGrid.Visibility = Visibility.Visible;
                }

                this.STDLoading.Visibility = Visibility.Hidden;
                this.ProArtLoading.Visibility = Visibility.Hidden;
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
            {
                if (isVisible)
                {
                    this.EyeCareControlGrid.Visibility = Visibility.Hidden;
                    this.STDLoading.Visibility = Visibility.Visible;
                }
                else
                {
                    this.STDLoading.Visibility = Visibility.Hidden;
                    this.EyeCareControlGrid.Visibility = Visibility.Visible;
                }

                this.Loading.Visibility = Visibility.Hidden;
                this.ProArtLoading.Visibility = Visibility.Hidden;
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
            {
                if (isVisible)
                {
                    this.EyeCareControlGrid.Visibility = Visibility.Hidden;
                    this.ProArtLoading.Visibility = Visibility.Visible;
                }
                else
                {
                    this.ProArtLoading.Visibility = Visibility.Hidden;
                    this.EyeCareControlGrid.Visibility = Visibility.Visible;
                }

                this.Loading.Visibility = Visibility.Hidden;
                this.STDLoading.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// 设置主题风格
        /// </summary>
        public void SetThemeStyle()
        {
            // The image brush is filled and used only in the ROG branch.
            ImageBrush myBrush = new ImageBrush();
            
            // The theme is recorded before branching, so a theme with no branch, such as NONE, is
            // recorded but leaves every control as it was.
            currentPageTheme = DeviceStatus.DeviceTheme;

            if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
            {
                // ROG styling uses an image card background, no icon column, full-width items, a
                // thin dark square outline and wider sliders.
                EyeCareLabel.FontFamily = new FontFamily("SegoeUI");
                EyeCareLabel.FontWeight = FontWeights.Bold;

                RestReminderCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                RestReminderCombo.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));


                // The card image is read from the application's packaged resources by relative URI
                // and one brush instance is shared by all three item borders.
                BitmapFrame myBitmapImage = BitmapFrame.Create(Application.GetResourceStream(new Uri(@"UIContent/ROG/Card Background@3x.png", UriKind.Relative)).Stream);
                myBrush.ImageSource = myBitmapImage;

                this.BLFItemBorder.Background = myBrush;
                this.ColorItemBorder.Background = myBrush;
                this.RestItemBorder.Background = myBrush;

                this.BLFImageBorder.Visibility = Visibility.Hidden;
                this.ColorImageBorder.Visibility = Visibility.Hidden;
                this.RestImageBorder.Visibility = Visibility.Hidden;

                // In ROG, the item spans the full 968 width and the icon column is hidden. In
                // Standard and ProArt, the 84-wide icon column plus the 884-wide item at left margin
                // 84 add up to the same 968.
                this.BLFItemBorder.Width = 968;
                this.ColorItemBorder.Width = 968;
                this.RestItemBorder.Width = 968;

                // A one-pixel dark outline with square corners; the Standard branch below removes
                // the outline and rounds the corners.
                this.BLFBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#212121"));
                this.ColorBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#212121"));
                this.RestBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#212121"));

                this.BLFBorder.BorderThickness = new Thickness(1);
                this.ColorBorder.BorderThickness = new Thickness(1);
                this.RestBorder.BorderThickness = new Thickness(1);

                this.BLFBorder.CornerRadius = new CornerRadius(0);
                this.ColorBorder.CornerRadius = new CornerRadius(0);
                this.RestBorder.CornerRadius = new CornerRadius(0);

                this.BLFItemBorder.Margin = new Thickness(0, 0, 0, 0);
                this.ColorItemBorder.Margin = new Thickness(0, 0, 0, 0);
                this.RestItemBorder.Margin = new Thickness(0, 0, 0, 0);

                // Sliders widen to 476 (394 in the other themes) because the item has the full
                // width; the combo is set to 474.
                this.BlueFilterSlider.Width = 476;
                this.ColorRSlider.Width = 476;  
                this.ColorGSlider.Width = 476;
                this.ColorBSlider.Width = 476;
                this.ColorYSlider.Width = 476;
                this.RestReminderCombo.Width = 474;

                // Colour rows are stacked R, G, Y, B from the top, about 60 apart, which is why
                // the Y label sits above the B label.
                this.BlueFilterLabel.Margin = new Thickness(464, 22, 0, 0);
                this.ColorRLabel.Margin = new Thickness(464, 22, 0, 0);
                this.ColorGLabel.Margin = new Thickness(464, 82, 0, 0);
                this.ColorYLabel.Margin = new Thickness(464, 143, 0, 0);
                this.ColorBLabel.Margin = new Thickness(464, 203, 0, 0);
                this.RestLabel.Margin = new Thickness(464, 24, 0, 0);

                // Value texts hang from the right edge with a 24 margin, and their top offsets
                // follow the label rows.
                BlueFilterValue.Margin = new Thickness(0, 28, 24, 0);
                ColorRValue.Margin = new Thickness(0, 28, 24, 0);
                ColorGValue.Margin = new Thickness(0, 87, 24, 0);
                ColorYValue.Margin = new Thickness(0, 150, 24, 0);
                ColorBValue.Margin = new Thickness(0, 210, 24, 0);

                // The grid images are shown only in the ROG style; Standard and ProArt hide them.
                BLFGrid1.Visibility = Visibility.Visible;
                BLFGrid2.Visibility = Visibility.Visible;
                ColorGrid1.Visibility = Visibility.Visible;
                ColorGrid2.Visibility = Visibility.Visible;
                RestGrid1.Visibility = Visibility.Visible;
                RestGrid2.Visibility = Visibility.Visible;
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
            {
                // Standard styling uses white cards, a light blue icon column, no outline and
                // corners rounded by 5.
                EyeCareLabel.FontFamily = new FontFamily("SegoeUI");
                EyeCareLabel.FontWeight = FontWeights.Bold;

                RestReminderCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                RestReminderCombo.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));


                // 884 wide with the 84 left margin set below, leaving room for the icon column.
                this.BLFItemBorder.Width = 884;
                this.ColorItemBorder.Width = 884;
                this.RestItemBorder.Width = 884;
   

                this.BLFItemBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                this.ColorItemBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                this.RestItemBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));

                this.BLFImageBorder.Visibility = Visibility.Visible;
                this.ColorImageBorder.Visibility = Visibility.Visible;
                this.RestImageBorder.Visibility = Visibility.Visible;

                this.BLFImageBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cce4ff"));
                this.ColorImageBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cce4ff"));
                this.RestImageBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cce4ff"));


                this.BLFBorder.BorderBrush = new SolidColorBrush(Colors.Transparent);
                this.ColorBorder.BorderBrush = new SolidColorBrush(Colors.Transparent);
                this.RestBorder.BorderBrush = new SolidColorBrush(Colors.Transparent);

                this.BLFBorder.BorderThickness = new Thickness(0);
                this.ColorBorder.BorderThickness = new Thickness(0);
                this.RestBorder.BorderThickness = new Thickness(0);

                this.BLFBorder.CornerRadius = new CornerRadius(5);
                this.ColorBorder.CornerRadius = new CornerRadius(5);
                this.RestBorder.CornerRadius = new CornerRadius(5);

                // The item borders are given zero thickness here and in ProArt; the ROG branch
                // does not set it.
                this.BLFItemBorder.BorderThickness = new Thickness(0);
                this.ColorItemBorder.BorderThickness = new Thickness(0);
                this.RestItemBorder.BorderThickness = new Thickness(0);

                this.BLFItemBorder.Margin = new Thickness(84, 0, 0, 0);
                this.ColorItemBorder.Margin = new Thickness(84, 0, 0, 0);
                this.RestItemBorder.Margin = new Thickness(84, 0, 0, 0);

                this.BlueFilterSlider.Width = 394;
                this.ColorRSlider.Width = 394;
                this.ColorGSlider.Width = 394;
                this.ColorBSlider.Width = 394;
                this.ColorYSlider.Width = 394;
                this.RestReminderCombo.Width = 394;

                // Labels move to 466 and sit slightly lower than in ROG; ProArt uses the same
                // offsets.
                this.BlueFilterLabel.Margin = new Thickness(466, 24, 0, 0);
                this.ColorRLabel.Margin = new Thickness(466, 25, 0, 0);
                this.ColorGLabel.Margin = new Thickness(466, 84, 0, 0);
                this.ColorYLabel.Margin = new Thickness(466, 145, 0, 0);
                this.ColorBLabel.Margin = new Thickness(466, 205, 0, 0);
                this.RestLabel.Margin = new Thickness(466, 24, 0, 0);

                BlueFilterValue.Margin = new Thickness(0, 28, 24, 0);
                ColorRValue.Margin = new Thickness(0, 28, 24, 0);
                ColorGValue.Margin = new Thickness(0, 87, 24, 0);
                ColorYValue.Margin = new Thickness(0, 148, 24, 0);
                ColorBValue.Margin = new Thickness(0, 208, 24, 0);

                // Hides the grid images that the ROG branch shows.
                BLFGrid1.Visibility = Visibility.Hidden;
                BLFGrid2.Visibility = Visibility.Hidden;
                ColorGrid1.Visibility = Visibility.Hidden;
                ColorGrid2.Visibility = Visibility.Hidden;
                RestGrid1.Visibility = Visibility.Hidden;
                RestGrid2.Visibility = Visibility.Hidden;
              
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
            {
                // ProArt styling uses its own font at normal weight, translucent dark cards, a
                // tinted icon column and an outlined border with rounded corners.
                EyeCareLabel.FontFamily = new FontFamily("CenturyGothicPro");
                EyeCareLabel.FontWeight = FontWeights.Normal;

                RestReminderCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ebebeb"));
                RestReminderCombo.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));


                this.BLFItemBorder.Width = 884;
                this.ColorItemBorder.Width = 884;
                this.RestItemBorder.Width = 884;


                // Eight-digit colour strings are read as ARGB, so the leading byte makes these
                // backgrounds mostly transparent.
                this.BLFItemBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1a000000"));
                this.ColorItemBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1a000000"));
                this.RestItemBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1a000000"));

                this.BLFImageBorder.Visibility = Visibility.Visible;
                this.ColorImageBorder.Visibility = Visibility.Visible;
                this.RestImageBorder.Visibility = Visibility.Visible;

                this.BLFImageBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#26cdac83"));
                this.ColorImageBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#26cdac83"));
                this.RestImageBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#26cdac83"));

                // Unlike Standard, ProArt keeps a one-pixel outline while also rounding the
                // corners.
                this.BLFBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#343842"));
                this.ColorBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#343842"));
                this.RestBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#343842"));

                this.BLFBorder.BorderThickness = new Thickness(1);
                this.ColorBorder.BorderThickness = new Thickness(1);
                this.RestBorder.BorderThickness = new Thickness(1);

                this.BLFBorder.CornerRadius = new CornerRadius(5);
                this.ColorBorder.CornerRadius = new CornerRadius(5);
                this.RestBorder.CornerRadius = new CornerRadius(5);

                this.BLFItemBorder.BorderThickness = new Thickness(0);
                this.ColorItemBorder.BorderThickness = new Thickness(0);
                this.RestItemBorder.BorderThickness = new Thickness(0);

                this.BLFItemBorder.Margin = new Thickness(84, 0, 0, 0);
                this.ColorItemBorder.Margin = new Thickness(84, 0, 0, 0);
                this.RestItemBorder.Margin = new Thickness(84, 0, 0, 0);

                this.BlueFilterSlider.Width = 394;
                this.ColorRSlider.Width = 394;
                this.ColorGSlider.Width = 394;
                this.ColorBSlider.Width = 394;
                this.ColorYSlider.Width = 394;
                this.RestReminderCombo.Width = 394;

                // Label and value positions match the Standard branch exactly.
                this.BlueFilterLabel.Margin = new Thickness(466, 24, 0, 0);
                this.ColorRLabel.Margin = new Thickness(466, 25, 0, 0);
                this.ColorGLabel.Margin = new Thickness(466, 84, 0, 0);
                this.ColorYLabel.Margin = new Thickness(466, 145, 0, 0);
                this.ColorBLabel.Margin = new Thickness(466, 205, 0, 0);
                this.RestLabel.Margin = new Thickness(466, 24, 0, 0);

                BlueFilterValue.Margin = new Thickness(0, 28, 24, 0);
                ColorRValue.Margin = new Thickness(0, 28, 24, 0);
                ColorGValue.Margin = new Thickness(0, 87, 24, 0);
                ColorYValue.Margin = new Thickness(0, 148, 24, 0);
                ColorBValue.Margin = new Thickness(0, 208, 24, 0);

                BLFGrid1.Visibility = Visibility.Hidden;
                BLFGrid2.Visibility = Visibility.Hidden;
                ColorGrid1.Visibility = Visibility.Hidden;
                ColorGrid2.Visibility = Visibility.Hidden;
                RestGrid1.Visibility = Visibility.Hidden;
                RestGrid2.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// SetLanguageDictionary runs first, then SetComboBoxLanguage reads the off label from
        /// DeviceStatus.DeviceLanguageDictionary, then the fonts are sized.
        /// </summary>
        public void SetLanguageAndStringUI()
        {
            this.SetLanguageDictionary();
            this.SetComboBoxLanguage();
            this.SetStringUI();
        }

        // 设置显示的字体,大小
        private void SetStringUI()
        {
            // The applied code is recorded; codes 4, 9 and 36 get a 12-point blue filter
            // description and every other code gets 14.
            currentLanguageCode = DeviceStatus.DeviceLanguageCode;
            if (DeviceStatus.DeviceLanguageCode == 4 || DeviceStatus.DeviceLanguageCode == 9 || DeviceStatus.DeviceLanguageCode == 36)
            {
                this.BlueFilterDescriptText.FontSize = 12;
            }
            else
            {
                this.BlueFilterDescriptText.FontSize = 14;
            }
        }


        /// <summary>
        /// Reads the display mode with up to four attempts and reports sRGB when the compared value
        /// is 3. For a non-ProArt series a reading of 0x0103 is masked to 3 and gives true, while
        /// for ProArt the same reading is compared whole and gives false.
        /// </summary>
        private bool CheckIsSRGBMode()
        {
            bool isSRGBMode = false;
            uint currentLocal = 0;
            uint maxLocal = 0;
            for (int i = 0; i <= 3; i++)    // retry 3 times if the INIT fail
            {
                // The loop ends on the first successful read; after four failures the method still
                // goes on with whatever currentLocal then holds.
                if (vcpAPI.GetDisplayMode(hMonitor, ref currentLocal, ref maxLocal, DeviceStatus.Series))
                {
                    break;
                }
            }

            if ((DeviceStatus.Series != ProductLine.ProArt))
            {
                // Only the low byte is compared outside the ProArt series; ProArt readings are
                // compared in full.
                currentLocal = currentLocal & 0xFF;
            }

            if (currentLocal == 3)
            {
                isSRGBMode = true;
            }

            return isSRGBMode;
        }


        // Set the BlueFilter status, when blue filter was in 254, turn off the blue filter : FALSE
        private void SetBlueFilterStatus(bool isEnable)
        {
            this.Dispatcher.Invoke(() =>
            {
                BlueFilterLabel.IsEnabled = isEnable;
                BlueFilterSlider.IsEnabled = isEnable;
                BlueFilterValue.IsEnabled = isEnable;
            });
        }

        // Set Color Augmentation group controls (labels, sliders and values) enable status : FALSE
        private void SetColorAugEnable(bool isEnable)
        {
            this.Dispatcher.Invoke(() =>
            {
                ColorRLabel.IsEnabled = isEnable;
                ColorRSlider.IsEnabled = isEnable;
                ColorRValue.IsEnabled = isEnable;

                ColorGLabel.IsEnabled = isEnable;
                ColorGSlider.IsEnabled = isEnable;
                ColorGValue.IsEnabled = isEnable;

                ColorYLabel.IsEnabled = isEnable;
                ColorYSlider.IsEnabled = isEnable;
                ColorYValue.IsEnabled = isEnable;

                ColorBLabel.IsEnabled = isEnable;
                ColorBSlider.IsEnabled = isEnable;
                ColorBValue.IsEnabled = isEnable;
            });
        }


        /// <summary>
        /// Reads the blue light filter level and range, then fills the slider and text on the UI
        /// thread. A reading of 254 for either value puts the slider at 0 on a 0 to 5 range and
        /// disables the group; any other reading enables it.
        /// </summary>
        private void GetBlueFilter()
        {
            uint currentLocal = 0;
            uint maxLocal = 0;
            for (int i = 0; i <= 3; i++)    // retry 3 times if the INIT fail
            {
                if (vcpAPI.GetBlueLightFilter(hMonitor, ref currentLocal, ref maxLocal))
                {

                    break;
                }
            }

            this.Dispatcher.Invoke(() =>
            {
                // Maximum is set before Value because the slider clamps Value to its current
                // Maximum; a reading of 8 would otherwise be cut to an old maximum of 5.
                BlueFilterSlider.Maximum = maxLocal;
                // Setting Value raises BlueFilter_ValueChanged, which refreshes the text outside
                // HDR and, with IsLoadAndSet false during loading, sends nothing to the monitor.
                BlueFilterSlider.Value = currentLocal;
                BlueFilterValue.Text = currentLocal.ToString();
                if (currentLocal == 254 || maxLocal == 254)
                {
                    // Resetting to 0 raises ValueChanged again, so outside HDR the text ends as
                    // "0" rather than the 254 written just above.
                    BlueFilterSlider.Value = 0;
                    BlueFilterSlider.Maximum = 5;
                    this.SetBlueFilterStatus(false);
                }
                else
                {
                    this.SetBlueFilterStatus(true);
                }
            });
        }


        /// <summary>
        /// Reads red saturation and shows it at ten times the device value; ColorR_ValueChanged
        /// divides by ten on the way back.
        /// </summary>
        private void GetRedSaturation()
        {
            uint currentLocal = 0;
            uint maxLocal = 0;
            for (int i = 0; i <= 3; i++)    // retry 3 times if the INIT fail
            {
                if (vcpAPI.GetRedSaturation(hMonitor, ref currentLocal, ref maxLocal))
                {
                    break;
                }
            }

            // Example: a device value of 5 with maximum 10 becomes a slider at 50 on a 0 to 100
            // range with text "50".
            currentLocal = 10 * currentLocal;
            maxLocal = 10 * maxLocal;
            this.Dispatcher.Invoke(() =>
            {
                // As with the blue filter, Maximum goes first so the scaled value is not clamped
                // by the previous range.
                ColorRSlider.Maximum = maxLocal;
                ColorRSlider.Value = currentLocal;
                ColorRValue.Text = currentLocal.ToString();

            });
        }


        /// <summary>
        /// Green counterpart of GetRedSaturation, with the same ten-times scaling and order of
        /// Maximum before Value.
        /// </summary>
        private void GetGreenSaturation()
        {
            uint currentLocal = 0;
            uint maxLocal = 0;
            for (int i = 0; i <= 3; i++)    // retry 3 times if the INIT fail
            {
                if (vcpAPI.GetGreenSaturation(hMonitor, ref currentLocal, ref maxLocal))
                {
                    break;
                }
            }

            // Example: a device value of 7 becomes 70 on the slider and in the text.
            currentLocal = 10 * currentLocal;
            maxLocal = 10 * maxLocal;
            this.Dispatcher.Invoke(() =>
            {
                ColorGSlider.Maximum = maxLocal;
                ColorGSlider.Value = currentLocal;
                ColorGValue.Text = currentLocal.ToString();

            });
        }


        /// <summary>
        /// Blue saturation read, scaled by ten like the other colour rows before it reaches the UI.
        /// </summary>
        private void GetBlueSaturation()
        {
            uint currentLocal = 0;
            uint maxLocal = 0;
            for (int i = 0; i <= 3; i++)    // retry 3 times if the INIT fail
            {
                if (vcpAPI.GetBlueSaturation(hMonitor, ref currentLocal, ref maxLocal))
                {
                    break;
                }
            }

            currentLocal = 10 * currentLocal;
            maxLocal = 10 * maxLocal;
            this.Dispatcher.Invoke(() =>
            {
                ColorBSlider.Maximum = maxLocal;
                ColorBSlider.Value = currentLocal;
                ColorBValue.Text = currentLocal.ToString();

            });
        }


        /// <summary>
        /// Yellow saturation read, scaled by ten; ColorY_ValueChanged reverses the scaling.
        /// </summary>
        private void GetYellowSaturation()
        {
            uint currentLocal = 0;
            uint maxLocal = 0;
            for (int i = 0; i <= 3; i++)    // retry 3 times if the INIT fail
            {
                if (vcpAPI.GetYellowSaturation(hMonitor, ref currentLocal, ref maxLocal))
                {
                    break;
                }
            }

            currentLocal = 10 * currentLocal;
            maxLocal = 10 * maxLocal;
            this.Dispatcher.Invoke(() =>
            {
                ColorYSlider.Maximum = maxLocal;
                ColorYSlider.Value = currentLocal;
                ColorYValue.Text = currentLocal.ToString();

            });
        }

        /// <summary>
        /// Device values 0 to 12 select the combo entry with the same index, so 4 shows "20"; any
        /// other value selects index 0, the off entry. The SelectionChanged this raises returns
        /// early because IsLoadAndSet is still false during loading.
        /// </summary>
        private void GetRestReminder()
        {
            uint currentLocal = 0;
            uint maxLocal = 0;
            for (int i = 0; i <= 3; i++)    // retry 3 times if the INIT fail
            {
                if (vcpAPI.GetRestReminder(hMonitor, ref currentLocal, ref maxLocal))
                {
                    break;
                }
            }

            this.Dispatcher.Invoke(() =>
            {
                switch (currentLocal)
                {
                    case 0:
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                    case 5:
                    case 6:
                    case 7:
                    case 8:
                    case 9:
                        RestReminderCombo.SelectedIndex = (int)currentLocal;
                        break;
                    case 10: RestReminderCombo.SelectedIndex = 10; break;
                    case 11: RestReminderCombo.SelectedIndex = 11; break;
                    case 12: RestReminderCombo.SelectedIndex = 12; break;
                    default: RestReminderCombo.SelectedIndex = 0; break;
                }
            });
        }


        /// <summary>
        /// 同一机型下根据模式设定控制其它显示器开关状态并同步设置他该模式状态
        /// </summary>
        /// <param name="ptr"></param>
        /// <param name="function"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private bool SetModeSyncVCP(IntPtr ptr, String function, uint value)
        {
            bool ret = false;
            switch (function)
            {
                case "SetBlueLightFilter":
                    ret = vcpAPI.SetBlueLightFilter(ptr, value);
                    break;
                case "SetRedSaturation":
                    ret = vcpAPI.SetRedSaturation(ptr, value);
                    break;
                case "SetGreenSaturation":
                    ret = vcpAPI.SetGreenSaturation(ptr, value);
                    break;
                case "SetBlueSaturation":
                    ret = vcpAPI.SetBlueSaturation(ptr, value);
                    break;
                case "SetYellowSaturation":
                    ret = vcpAPI.SetYellowSaturation(ptr, value);
                    break;

            }
            return ret;
        }

        /// <summary>
        /// 设置蓝光滤镜(Set blue filter)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BlueFilter_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // With HDR on, the handler returns before writing or updating the text, so the shown
            // number can lag the slider.
            if (DisplayVariables.IsEnableHDR)
            {
                return;
            }

            // The slider value is sent unscaled, unlike the colour sliders.
            if (mainWindow.IsLoadAndSet)
            {
                vcpAPI.SetBlueLightFilter(hMonitor, (uint)BlueFilterSlider.Value);
            }

            // The text is updated even while loading, when nothing is written.
            BlueFilterValue.Text = Convert.ToString((int)BlueFilterSlider.Value);
        }

        /// <summary>
        /// 监控SLider PreviewMouseUp事件，发送埋点信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BlueFilter_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The count event carries the slider value as text when the mouse button is released
            // over the slider.
            appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "Eye Care-Blue Light Filter", BlueFilterSlider.Value.ToString(), "", 1);


            uint currentLocal = 0;
            uint maxLocal = 0;
            for (int i = 0; i <= 3; i++)    // retry 3 times if the INIT fail
            {
                // The monitor is read back after the drag to compare with the slider.
                if (vcpAPI.GetBlueLightFilter(hMonitor, ref currentLocal, ref maxLocal))
                {
                    break;
                }
            }

            // The slider value is truncated to uint before comparing; a mismatch is written again
            // after Delay_Time, and this sleep blocks the UI thread.
            if ((uint)BlueFilterSlider.Value != currentLocal)
            {
                Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);  //不能删除等待
                vcpAPI.SetBlueLightFilter(hMonitor, (uint)BlueFilterSlider.Value);
            }

            // 设置同机型模式同步设定
            if (isModeSyncEnable && allModelPtrList.Count > 0)
            {
                // The value is taken once so every sync thread writes the same level even if the
                // slider moves again.
                uint value = (uint)BlueFilterSlider.Value;
                foreach (var ptr in allModelPtrList)
                {
                    // The current monitor is skipped because it was already written above.
                    if (ptr != hMonitor)
                    {
                        // One thread per monitor keeps a slow monitor from delaying the others;
                        // each closure captures its own ptr because foreach declares a fresh
                        // variable per iteration.
                        Thread writeThread = new Thread(() =>
                        {
                            this.SetModeSyncVCP(ptr, "SetBlueLightFilter", value);
                        });
                        writeThread.Start();

                    }
                }
            }
        }



        /// <summary>
        /// 监控SLider值改变事件,设置色彩
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ColorR_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (DisplayVariables.IsEnableHDR)
            {
                return;
            }

            if (mainWindow.IsLoadAndSet)
            {
                // The uint cast truncates before dividing, so a slider at 57 sends 5.
                uint value = (uint)ColorRSlider.Value / 10;
                vcpAPI.SetRedSaturation(hMonitor, value);
            }

            // The handler already runs on the UI thread, so this Invoke executes immediately.
            this.Dispatcher.Invoke(() =>
            {
                ColorRValue.Text = Convert.ToString((int)ColorRSlider.Value);
            });
        }

        /// <summary>
        /// 监控SLider PreviewMouseUp事件，发送埋点信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ColorR_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The event records the scaled slider value, for example "50" for device value 5.
            appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "Eye Care-Color Augmentation R", ColorRSlider.Value.ToString(), "", 1);

            // 设置同机型模式同步设定
            if (isModeSyncEnable && allModelPtrList.Count > 0)
            {
                // The same divide-by-ten as ValueChanged, so other monitors receive the
                // device-scale value; the current monitor is not reread here.
                uint value = (uint)ColorRSlider.Value / 10;
                foreach (var ptr in allModelPtrList)
                {
                    if (ptr != hMonitor)
                    {
                        // One writer thread per other monitor, each capturing its own handle.
                        Thread writeThread = new Thread(() =>
                        {
                            this.SetModeSyncVCP(ptr, "SetRedSaturation", value);
                        });
                        writeThread.Start();
                    }
                }
            }
        }


        /// <summary>
        /// 监控SLider值改变事件,设置色彩(Set color together)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ColorG_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (DisplayVariables.IsEnableHDR)
            {
                return;
            }

            if (mainWindow.IsLoadAndSet)
            {
                // Example: a slider at 70 sends 7 to the monitor.
                uint value = (uint)ColorGSlider.Value / 10;
                vcpAPI.SetGreenSaturation(hMonitor, value);
            }

            this.Dispatcher.Invoke(() =>
            {
                // The text shows the scaled slider value, not the device value.
                ColorGValue.Text = Convert.ToString((int)ColorGSlider.Value);
            });
        }

        /// <summary>
        /// 监控SLider PreviewMouseUp事件，发送埋点信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ColorG_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "Eye Care-Color Augmentation G", ColorGSlider.Value.ToString(), "", 1);

            // 设置同机型模式同步设定
            if (isModeSyncEnable && allModelPtrList.Count > 0)
            {
                // Scaled back to device units before being sent to the other monitors.
                uint value = (uint)ColorGSlider.Value / 10;
                foreach (var ptr in allModelPtrList)
                {
                    if (ptr != hMonitor)
                    {
                        Thread writeThread = new Thread(() =>
                        {
                            this.SetModeSyncVCP(ptr, "SetGreenSaturation", value);
                        });
                        writeThread.Start();
                    }
                }
            }
        }



        /// <summary>
        /// 监控SLider值改变事件,设置色彩(Set color together)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ColorB_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (DisplayVariables.IsEnableHDR)
            {
                return;
            }

            if (mainWindow.IsLoadAndSet)
            {
                // Truncating integer division: 39 sends 3.
                uint value = (uint)ColorBSlider.Value / 10;
                vcpAPI.SetBlueSaturation(hMonitor, value);
            }

            this.Dispatcher.Invoke(() =>
            {
                ColorBValue.Text = Convert.ToString((int)ColorBSlider.Value);
            });
        }

        /// <summary>
        /// 监控SLider PreviewMouseUp事件，发送埋点信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ColorB_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "Eye Care-Color Augmentation B", ColorBSlider.Value.ToString(), "", 1);

            // 设置同机型模式同步设定
            if (isModeSyncEnable && allModelPtrList.Count > 0)
            {
                // Same device-scale value for every synced monitor, with hMonitor skipped.
                uint value = (uint)ColorBSlider.Value / 10;
                foreach (var ptr in allModelPtrList)
                {
                    if (ptr != hMonitor)
                    {
                        Thread writeThread = new Thread(() =>
                        {
                            this.SetModeSyncVCP(ptr, "SetBlueSaturation", value);
                        });
                        writeThread.Start();
                    }
                }
            }
        }



        /// <summary>
        /// 监控SLider值改变事件,设置色彩(Set color together)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ColorY_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (DisplayVariables.IsEnableHDR)
            {
                return;
            }

            if (mainWindow.IsLoadAndSet)
            {
                // Slider values from 0 to 9 all send 0.
                uint value = (uint)ColorYSlider.Value / 10;
                vcpAPI.SetYellowSaturation(hMonitor, value);
            }

            this.Dispatcher.Invoke(() =>
            {
                ColorYValue.Text = Convert.ToString((int)ColorYSlider.Value);
            });
        }

        /// <summary>
        /// 监控SLider PreviewMouseUp事件，发送埋点信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ColorY_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "Eye Care-Color Augmentation Y", ColorYSlider.Value.ToString(), "", 1);

            // 设置同机型模式同步设定
            if (isModeSyncEnable && allModelPtrList.Count > 0)
            {
                // Yellow sync uses the same scaling and skip rule as the other colour rows.
                uint value = (uint)ColorYSlider.Value / 10;
                foreach (var ptr in allModelPtrList)
                {
                    if (ptr != hMonitor)
                    {
                        Thread writeThread = new Thread(() =>
                        {
                            this.SetModeSyncVCP(ptr, "SetYellowSaturation", value);
                        });
                        writeThread.Start();
                    }
                }
            }
        }

        // RestReminder状态改变事件
        private void RestReminder_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedIndex is -1 while ItemsSource is being replaced, and the flag is false
            // during loading and relabelling, so neither case writes.
            if (RestReminderCombo.SelectedIndex < 0 || !mainWindow.IsLoadAndSet)
            {
                return;
            }

            // Stays 0 for any index the switch does not list, but with 13 entries every valid
            // index is listed.
            uint currentValue = 0;
            // Each index maps to the same device value, the inverse of GetRestReminder; index 12
            // ("60") sends 12.
            switch (RestReminderCombo.SelectedIndex)
            {
                case 0:
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                    currentValue = (uint)RestReminderCombo.SelectedIndex;
                    break;
                case 10: currentValue = 10; break;
                case 11: currentValue = 11; break;
                case 12: currentValue = 12; break;

            }

            // 设置同机型模式同步设定
            if (isModeSyncEnable && allModelPtrList.Count > 0)
            {
                // Unlike the slider paths, this loop writes on the UI thread, does not skip
                // hMonitor and makes no separate write to it.
                foreach (var ptr in allModelPtrList)
                {
                    vcpAPI.SetRestReminder(ptr, currentValue);
                }
            }
            else
            {
                vcpAPI.SetRestReminder(hMonitor, currentValue);
            }

            // The event records the selected index, not the displayed label.
            appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "Eye Care-Rest Reminder", RestReminderCombo.SelectedIndex.ToString(), "", 1);
        }
    }
}
