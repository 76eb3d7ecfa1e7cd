/*
 * Shows a modal picker of connected Ace product-line monitors, or three virtual ones in debug
 * mode. The user ticks devices and picks one of three user modes for each. The constructor fills
 * DeviceItems before making the window its own DataContext, then applies theme-specific colours
 * and layout. Ticking a device's box selects its first mode and refreshes the confirm button, and
 * the radio buttons copy their state into the mode view models. Confirm gathers every ticked
 * device with a selected mode into SelectedTargets and closes with DialogResult true, so the
 * window must be opened with ShowDialog for the caller to read that result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DisplayWidgetCenter
{
    public partial class ImportDestinationWindow : Window
    {
        /// <summary>
        /// One view model per listed device, in the order the devices were found. The XAML binds to
        /// it through DataContext = this, and ConfirmButton_Click walks it in the same order.
        /// </summary>
        public ObservableCollection<ImportDestinationDeviceViewModel> DeviceItems { get; } = new ObservableCollection<ImportDestinationDeviceViewModel>();

        // (Handle, ModeCode, DeviceLabel, ModeLabel) 튜플
        public IReadOnlyList<(IntPtr Handle, uint ModeCode, string DeviceLabel, string ModeLabel)> SelectedTargets { get; private set; }
            = new List<(IntPtr, uint, string, string)>();

        public ImportDestinationWindow()
        {
            // Must run first, because it creates the named elements that ApplyTheme and
            // UpdateConfirmButtonState use.
            InitializeComponent();
            SetLanguageDictionary();
            LoadAceDevices();
            this.DataContext = this;
            ApplyTheme();
        }

        private void SetLanguageDictionary()
        {
            // Hands this window's merged dictionaries and the current language dictionary to
            // LanguageManager; the mode labels built by the loaders read
            // DeviceStatus.DeviceLanguageDictionary directly instead.
            LanguageManager.ApplyLanguageDictionary(Resources.MergedDictionaries, DeviceStatus.DeviceLanguageDictionary);
        }

        private void ApplyTheme()
        {
            // Each theme sets colours, title placement and button sizes in code, and a theme
            // matching none of the three branches keeps the XAML defaults. Only Standard puts the
            // two buttons in opposite bottom corners, each 45 from its side.
            if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
            {
                RootBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                RootBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#d9d9d9"));
                TitleBarBorder.Background = Brushes.Transparent;
                TitleTextBlock.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#006CE1"));
                TitleTextBlock.HorizontalAlignment = HorizontalAlignment.Center;
                TitleTextBlock.Margin = new Thickness(0, 35, 0, 0);
                TitleTextBlock.FontSize = 20;
                // The scroll viewer and footer top margins change together with the title layout,
                // so the list starts below the title in every theme.
                DeviceScrollViewer.Margin = new Thickness(0, 105, 0, 0);
                FooterTextBlock.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#666666"));
                FooterTextBlock.Margin = new Thickness(0, 465, 0, 0);
                ConfirmButton.Width = 182;
                ConfirmButton.Height = 32;
                ConfirmButton.HorizontalAlignment = HorizontalAlignment.Right;
                ConfirmButton.Margin = new Thickness(0, 0, 45, 20);
                BackButton.Width = 182;
                BackButton.Height = 32;
                BackButton.HorizontalAlignment = HorizontalAlignment.Left;
                BackButton.Margin = new Thickness(45, 0, 0, 20);
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.Dark)
            {
                // Only Standard sets RootBorder.BorderBrush; this theme and ProArt keep the XAML
                // border brush.
                RootBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#101010"));
                TitleBarBorder.Background = Brushes.Transparent;
                TitleTextBlock.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#F2F2F2"));
                TitleTextBlock.HorizontalAlignment = HorizontalAlignment.Left;
                TitleTextBlock.Margin = new Thickness(20, 5, 0, 0);
                TitleTextBlock.FontSize = 16;
                DeviceScrollViewer.Margin = new Thickness(0, 68, 0, 0);
                FooterTextBlock.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#999999"));
                FooterTextBlock.Margin = new Thickness(0, 428, 0, 0);
                ConfirmButton.Width = 120;
                ConfirmButton.Height = 32;
                ConfirmButton.HorizontalAlignment = HorizontalAlignment.Right;
                ConfirmButton.Margin = new Thickness(0, 0, 20, 20);
                BackButton.Width = 120;
                BackButton.Height = 32;
                // Back's right margin of 158 is Confirm's 20 margin plus its 120 width plus an 18
                // gap, so the two buttons sit side by side at the right.
                BackButton.HorizontalAlignment = HorizontalAlignment.Right;
                BackButton.Margin = new Thickness(0, 0, 158, 20);
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
            {
                RootBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#23272F"));
                // ProArt is the only theme that gives the title bar its own background; the other
                // two make it transparent.
                TitleBarBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1A1E25"));
                TitleTextBlock.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#CDAC83"));
                TitleTextBlock.HorizontalAlignment = HorizontalAlignment.Left;
                TitleTextBlock.Margin = new Thickness(20, 13, 0, 0);
                TitleTextBlock.FontSize = 20;
                DeviceScrollViewer.Margin = new Thickness(0, 90, 0, 0);
                FooterTextBlock.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#a9a9a9"));
                FooterTextBlock.Margin = new Thickness(0, 445, 0, 0);
                ConfirmButton.Width = 120;
                ConfirmButton.Height = 32;
                ConfirmButton.HorizontalAlignment = HorizontalAlignment.Right;
                ConfirmButton.Margin = new Thickness(0, 0, 20, 20);
                BackButton.Width = 120;
                BackButton.Height = 32;
                // Same side-by-side layout as the Dark theme: 20 + 120 + 18 = 158.
                BackButton.HorizontalAlignment = HorizontalAlignment.Right;
                BackButton.Margin = new Thickness(0, 0, 158, 20);
            }
        }

        private void LoadAceDevices()
        {
            // In debug mode the real device lists are not read at all, and the virtual devices are
            // shown instead.
            if (MainWindow.IsDebugMode)
            {
                // debug: 3개의 가상 Ace 장치로 대체
                LoadVirtualAceDevices();
                return;
            }

            // DeviceInfo.ModelName에서 ProductLine.Ace만 추출
            var modelCounts = new Dictionary<string, int>();
            // The first pass counts how many Ace devices share each model name, so the second pass
            // knows which labels need a serial suffix. Non-Ace models are never counted, so
            // modelCounts[model] below always finds a key.
            for (int i = 0; i < DeviceInfo.ModelName.Count; i++)
            {
                string model = DeviceInfo.ModelName[i];
                if (Utils.GetProductLine(model) != ProductLine.Ace)
                    continue;
                modelCounts[model] = modelCounts.TryGetValue(model, out var c) ? c + 1 : 1;
            }

            // The second pass builds the view models with one index i across ModelName,
            // SerialNumber and PhysicalMonitorHandles, so those lists must describe the same
            // monitor at each position.
            for (int i = 0; i < DeviceInfo.ModelName.Count; i++)
            {
                string model = DeviceInfo.ModelName[i];
                if (Utils.GetProductLine(model) != ProductLine.Ace)
                    continue;

                // A missing serial at this index becomes an empty string, which also turns off the
                // suffix below.
                string serial = i < DeviceInfo.SerialNumber.Count ? DeviceInfo.SerialNumber[i] : "";
                string displayLabel = model;
                if (modelCounts[model] > 1 && !string.IsNullOrEmpty(serial))
                {
                    // Only duplicated models get the serial's last four characters as a suffix,
                    // e.g. two XG259QNSR monitors with serials ending 0042 and 0077 become
                    // "XG259QNSR (0042)" and "XG259QNSR (0077)". A serial of four or fewer
                    // characters is used whole.
                    string tail = serial.Length > 4 ? serial.Substring(serial.Length - 4) : serial;
                    displayLabel = $"{model} ({tail})";
                }

                // Handle comes from PhysicalMonitorHandles at the same index as the model name.
                var vm = new ImportDestinationDeviceViewModel
                {
                    ModelName = model,
                    SerialNumber = serial,
                    Handle = DeviceInfo.PhysicalMonitorHandles[i],
                    DisplayLabel = displayLabel
                };

                // 그룹명을 장치별로 분리 — RadioButton 라디오 그룹 충돌 방지
                string groupName = "AceImportModeGroup" + i.ToString();
                // Each device gets the same three modes, with codes 4, 18 and 19 paired with the
                // User1, User2 and User3 labels. The group name uses the DeviceInfo index i, so it
                // stays unique per device even when non-Ace entries were skipped.
                vm.Modes.Add(new ImportDestinationModeViewModel
                {
                    ModeCode = 4,
                    Label = DeviceStatus.DeviceLanguageDictionary["User1Mode_String"] as string,
                    GroupName = groupName
                });
                vm.Modes.Add(new ImportDestinationModeViewModel
                {
                    ModeCode = 18,
                    Label = DeviceStatus.DeviceLanguageDictionary["User2Mode_String"] as string,
                    GroupName = groupName
                });
                vm.Modes.Add(new ImportDestinationModeViewModel
                {
                    ModeCode = 19,
                    Label = DeviceStatus.DeviceLanguageDictionary["User3Mode_String"] as string,
                    GroupName = groupName
                });

                DeviceItems.Add(vm);
            }
        }

        private void LoadVirtualAceDevices()
        {
            // 3개의 가상 Ace 장치
            string[] virtualModels = new string[]
            {
                "XG259QNSR",
                "PG259QWS",  
                "XG259QNSR"
            };

            for (int i = 0; i < virtualModels.Length; i++)
            {
                string model = virtualModels[i];
                // Serials run VIRT0001 to VIRT0003, formed from the one-based index padded to four
                // digits.
                string serial = string.Format("VIRT{0:D4}", i + 1);
                
                // Handles -1, -2 and -3 and labels such as "XG259QNSR (Virtual 1)" keep the two
                // entries with the same model apart without the serial-suffix logic used for real
                // devices.
                var vm = new ImportDestinationDeviceViewModel
                {
                    ModelName = model,
                    SerialNumber = serial,
                    Handle = new IntPtr(-(i + 1)), // 가상 핸들: -1, -2, -3
                    DisplayLabel = string.Format("{0} (Virtual {1})", model, i + 1)
                };

                // 그룹명을 장치별로 분리 — RadioButton 라디오 그룹 충돌 방지
                string groupName = "AceImportModeGroup" + "Virtual" + i.ToString();
                // Same three modes and codes as the real-device path; the group name contains
                // Virtual, so it cannot match any real-device group name.
                vm.Modes.Add(new ImportDestinationModeViewModel
                {
                    ModeCode = 4,
                    Label = DeviceStatus.DeviceLanguageDictionary["User1Mode_String"] as string,
                    GroupName = groupName
                });
                vm.Modes.Add(new ImportDestinationModeViewModel
                {
                    ModeCode = 18,
                    Label = DeviceStatus.DeviceLanguageDictionary["User2Mode_String"] as string,
                    GroupName = groupName
                });
                vm.Modes.Add(new ImportDestinationModeViewModel
                {
                    ModeCode = 19,
                    Label = DeviceStatus.DeviceLanguageDictionary["User3Mode_String"] as string,
                    GroupName = groupName
                });

                DeviceItems.Add(vm);
            }
        }

        /// <summary>
        /// Set while ParentCheckBox_Toggled rewrites mode states. A parent toggle raised during
        /// that time returns at once instead of resetting the modes again.
        /// </summary>
        private bool isSyncing = false;

        private void ParentCheckBox_Toggled(object sender, RoutedEventArgs e)
        {
            if (isSyncing)
                return;

            var cb = sender as CheckBox;
            if (cb == null)
                return;
            var device = cb.Tag as ImportDestinationDeviceViewModel;
            if (device == null)
                return;

            // A null (indeterminate) checkbox state counts as unchecked.
            bool isChecked = cb.IsChecked == true;
            device.IsChecked = isChecked;

            isSyncing = true;
            try
            {
                // 부모가 체크되면 첫 번째 모드만 체크, 아니면 모두 해제
                foreach (var m in device.Modes)
                    m.IsChecked = false;
                // Modes[0] is the mode coded 4. Both loaders always add three modes, so this index
                // exists.
                if (isChecked)
                    device.Modes[0].IsChecked = true;
            }
            finally
            {
                // Cleared in finally, so an exception while updating modes cannot leave later
                // parent toggles ignored.
                isSyncing = false;
            }

            // Only parent toggles refresh the confirm button, because its state depends only on
            // the device check marks.
            UpdateConfirmButtonState();
        }

        private void ChildRadioButton_Toggled(object sender, RoutedEventArgs e)
        {
            var rb = sender as RadioButton;
            if (rb == null)
                return;
            var mode = rb.Tag as ImportDestinationModeViewModel;
            if (mode == null)
                return;
            // Writes the radio button's current state into its mode. The device's own IsChecked
            // and the confirm button are left unchanged, so picking a mode on an unticked device
            // does not include that device.
            mode.IsChecked = rb.IsChecked == true;
        }

        private void UpdateConfirmButtonState()
        {
            // Enabled once at least one device is ticked, whether or not it has a mode selected;
            // ConfirmButton_Click drops ticked devices that have none.
            ConfirmButton.IsEnabled = DeviceItems.Any(d => d.IsChecked);
        }

        private void ConfirmButton_Click(object sender, RoutedEventArgs e)
        {
            var list = new List<(IntPtr, uint, string, string)>();
            foreach (var device in DeviceItems)
            {
                if (!device.IsChecked)
                    continue;
                // If more than one mode is marked, the earliest entry in Modes wins.
                var selected = device.Modes.FirstOrDefault(m => m.IsChecked);
                if (selected == null)
                    continue;
                list.Add((device.Handle, selected.ModeCode, device.DisplayLabel, selected.Label));
            }
            // Tuple element names are not part of the type, so the unnamed list can be assigned to
            // the named IReadOnlyList. Callers read Handle, ModeCode, DeviceLabel and ModeLabel in
            // DeviceItems order.
            SelectedTargets = list;
            // Setting DialogResult ends the ShowDialog call and makes it return true; it throws if
            // the window was opened with Show.
            this.DialogResult = true;
            this.Close();
        }

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            // SelectedTargets is left untouched, so a caller that gets false still sees the empty
            // list from the initializer.
            this.DialogResult = false;
            this.Close();
        }
    }

    /// <summary>
    /// Destination 창용 Ace 장치 ViewModel
    /// </summary>
    public class ImportDestinationDeviceViewModel : INotifyPropertyChanged
    {
        public string ModelName { get; set; }
        public string SerialNumber { get; set; }
        public IntPtr Handle { get; set; }
        public string DisplayLabel { get; set; }
        private bool isChecked;
        public bool IsChecked
        {
            get => isChecked;
            // Raises PropertyChanged only on an actual change, so writing back the same value
            // fires nothing. The other properties do not notify, so later changes to them are not
            // seen by bindings.
            set { if (isChecked != value) { isChecked = value; OnPropertyChanged(nameof(IsChecked)); } }
        }

        /// <summary>
        /// Filled by the window's loaders; the window reads Modes[0] and the first checked entry.
        /// </summary>
        public ObservableCollection<ImportDestinationModeViewModel> Modes { get; } = new ObservableCollection<ImportDestinationModeViewModel>();

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // The null-conditional invoke skips raising the event when nothing is subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Destination 창용 Custom Mode ViewModel
    /// </summary>
    public class ImportDestinationModeViewModel : INotifyPropertyChanged
    {
        public uint ModeCode { get; set; }
        public string Label { get; set; }
        /// <summary>
        /// Radio buttons sharing this name act as one group, and the loaders give each device its
        /// own name.
        /// </summary>
        public string GroupName { get; set; }
        private bool isChecked;
        public bool IsChecked
        {
            get => isChecked;
            // Same change-only notification as the device view model. ParentCheckBox_Toggled's
            // resets reach bound controls through this event.
            set { if (isChecked != value) { isChecked = value; OnPropertyChanged(nameof(IsChecked)); } }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
