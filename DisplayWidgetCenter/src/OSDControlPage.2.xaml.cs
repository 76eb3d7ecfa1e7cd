/*
 * Drives a WPF settings page that mirrors a monitor's dial mode, two OSD shortcut slots and a
 * vibration flag into controls, and writes user changes back through one OSDControlManager. The
 * owner calls PagePreNavigate with a monitor handle before showing the page; it points the manager
 * at that monitor, then reads vibration, dial type and shortcuts into the controls. IntPtrUpdated
 * from the application's main window re-points the manager later. InitialHIDDevice,
 * DisconnectHIDDevice and CloseWindow call Initial or Deactivate on the manager and enable or gray
 * the three mode radio buttons. SetThemeStyle and SetLanguageAndStringUI restyle and relabel the
 * controls, and user selections send usage count events through AppEvent.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DisplayWidgetCenter
{
    public partial class OSDControlPage : BasePage
    {
        /// <summary>
        /// Owner window passed to the constructor; read only for its IsLoadAndSet flag, which gates
        /// shortcut count events, and its IsFirstInit flag, which gates the store link.
        /// </summary>
        private MainWindow mainWindow = null;
        /// <summary>
        /// Single manager for this page, created in the constructor. It holds the monitor handle
        /// plus the dial mode, shortcut and vibration values that every sync and handler below
        /// reads or writes.
        /// </summary>
        private OSDControlManager osdControlManager = null;
        /// <summary>
        /// Sends the usage count events for dial mode and shortcut choices; its results are
        /// discarded at every call site.
        /// </summary>
        private AppEvent appEvent = new AppEvent();

        /// <summary>
        /// InitializeComponent must run first, because SetComboBoxLanguage reads and sets the combo
        /// boxes it creates. The manager is built before the language step, so later selection
        /// handlers have a manager to write to.
        /// </summary>
        public OSDControlPage(MainWindow mainWin)
        {
            InitializeComponent();

            mainWindow = mainWin;
            osdControlManager = new OSDControlManager();

            // 加入多國語系支援
            SetComboBoxLanguage();
            // Subscribes on Application.Current.MainWindow, cast to MainWindow, rather than on the
            // mainWin argument. The cast throws if the application's main window is of another
            // type, and the handler stays attached for the life of that window.
            MainWindow topWin = (MainWindow)Application.Current.MainWindow;
            topWin.IntPtrUpdated += OSDControlPage_IntPtrUpdated;
        }

        /// <summary>
        /// Re-points the manager whenever the main window reports a new handle, so later reads and
        /// writes go to that monitor without a new PagePreNavigate call.
        /// </summary>
        private void OSDControlPage_IntPtrUpdated(object sender, MainWindow.IntPtrEventArgs e)
        {
            IntPtr ptr = e.Value;
            osdControlManager.SyncMonitorPtr(ptr);
        }

        /// <summary>
        /// Order matters: the handle is synced first so that the vibration, dial type and shortcut
        /// reads that follow target the monitor being shown.
        /// </summary>
        public void PagePreNavigate(IntPtr displayPtr)
        {
            // Sync monitor handler
            osdControlManager.SyncMonitorPtr(displayPtr);
            // Unlike SyncDialType, no handlers are detached around this assignment. If
            // Vibration_Checked and Vibration_Unchecked handle VibrationCB, a change here writes
            // the same value back to VibrationValue.
            SyncVibrationStatus(osdControlManager.GetVibrationStatus());
            SyncDialType(osdControlManager.GetCurrentDialType());
            // Runs last. Setting the combo indexes can refresh the shortcut icons through the
            // selection handlers, and that refresh reads the manager this method has just synced.
            SyncShortcutSettings();
        }

        /// <summary>
        /// May be called from a non-UI thread: the radio button update and the dial sync are both
        /// marshalled through the Dispatcher. Manager.Initial itself runs on the calling thread.
        /// </summary>
        public void InitialHIDDevice()
        {
            // Initial HID device
            osdControlManager.Initial();
            // Enables the mode buttons before the dial type is read, so SyncDialType checks a
            // button that is already enabled and themed.
            SetRadioButtonEnableStatus(true);
            Action action = new Action(() => {
                SyncDialType(osdControlManager.GetCurrentDialType());
            });

            // Dispatcher.Invoke is synchronous, so this method returns only after the radio
            // buttons and panels reflect the device's dial type.
            Dispatcher.Invoke(action);
        }

        /// <summary>
        /// Passes the handle straight to the manager; no control on the page is updated here.
        /// </summary>
        public void ResetHIDDeviceControlMode(IntPtr displayPtr)
        {
            osdControlManager.ResetControlMode(displayPtr);
            return;
        }

        /// <summary>
        /// The null-conditional call skips Deactivate if the manager is null. The radio buttons are
        /// still disabled and grayed either way.
        /// </summary>
        public void DisconnectHIDDevice()
        {
            osdControlManager?.Deactivate();
            SetRadioButtonEnableStatus(false);
        }

        /// <summary>
        /// Blocks the calling thread for 200 ms before Deactivate. If this runs on the UI thread,
        /// the window is unresponsive for that time.
        /// </summary>
        public void CloseWindow()
        {
            System.Threading.Thread.Sleep(200);
            osdControlManager?.Deactivate();
        }

        /// <summary>
        /// Marshals to the Dispatcher so callers on any thread can use it. Enabling restores the
        /// theme's text color; disabling always grays all three buttons, whatever the theme.
        /// </summary>
        private void SetRadioButtonEnableStatus(bool isEnable)
        {
            Action action = new Action(() => {
                OSDControlGridRB.IsEnabled = isEnable;
                BriveriaDialGridRB.IsEnabled = isEnable;
                SurfaceDialGridRB.IsEnabled = isEnable;

                // When enabling under a theme other than these three cases, the buttons become
                // enabled but keep whatever foreground they had.
                if (isEnable == true)
                {
                    switch (DeviceStatus.DeviceTheme)
                    {
                        case ThemeStyle.Standard:
                            // Standard uses black text, while ROG and ProArt share white. The same
                            // colors are set in SetThemeStyle, so the enable path and the theme
                            // path stay in step.
                            OSDControlGridRB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                            BriveriaDialGridRB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                            SurfaceDialGridRB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                            break;

                        case ThemeStyle.ROG:
                        case ThemeStyle.ProArt:
                            OSDControlGridRB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                            BriveriaDialGridRB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                            SurfaceDialGridRB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                            break;
                    }
                }
                else
                {
                    // The gray is used for every theme, so a disabled button looks the same under
                    // Standard, ROG and ProArt.
                    OSDControlGridRB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#5e5e5e"));
                    BriveriaDialGridRB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#5e5e5e"));
                    SurfaceDialGridRB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#5e5e5e"));
                }
            });

            Dispatcher.Invoke(action);
        }

        /// <summary>
        /// Only the checkbox is set here; any write to the device happens in the Checked and
        /// Unchecked handlers.
        /// </summary>
        private void SyncVibrationStatus(bool isEnable)
        {
            VibrationCB.IsChecked = isEnable;
        }

        private void SyncDialType(OSDControlManager.DialType dialType)
        {
            // Detach the Checked handlers before setting IsChecked from the device value.
            // Otherwise the sync would run the user-choice handlers, write the same mode back to
            // DialValue and send a "Dial Mode" count event as if the user had picked it. Every
            // exit path must reach the re-attach lines below, so no early return belongs in this
            // method.
            OSDControlGridRB.Checked -= OSDControlGrid_Checked;
            BriveriaDialGridRB.Checked -= BriveriaDialGrid_Checked;
            SurfaceDialGridRB.Checked -= SurfaceDialGrid_Checked;

            // A dialType matching none of the three cases leaves every radio button and panel
            // exactly as it was.
            switch (dialType)
            {
                case OSDControlManager.DialType.Microsoft_Radial:
                    // Checking one radio button unchecks the others in its group, so only this
                    // button and this panel need to be switched on. The other two panels are
                    // collapsed explicitly because they share one cell.
                    SurfaceDialGridRB.IsChecked = true;
                    OSDControlGrid.Visibility = Visibility.Collapsed;
                    BRIVERIADialGrid.Visibility = Visibility.Collapsed;
                    SurfaceDialGrid.Visibility = Visibility.Visible;
                    break;

                case OSDControlManager.DialType.BRIVERIA_Radial:
                    BriveriaDialGridRB.IsChecked = true;
                    OSDControlGrid.Visibility = Visibility.Collapsed;
                    BRIVERIADialGrid.Visibility = Visibility.Visible;
                    SurfaceDialGrid.Visibility = Visibility.Collapsed;
                    break;

                case OSDControlManager.DialType.CaliContrO:
                    OSDControlGridRB.IsChecked = true;
                    OSDControlGrid.Visibility = Visibility.Visible;
                    BRIVERIADialGrid.Visibility = Visibility.Collapsed;
                    SurfaceDialGrid.Visibility = Visibility.Collapsed;
                    break;
            }

            OSDControlGridRB.Checked += OSDControlGrid_Checked;
            BriveriaDialGridRB.Checked += BriveriaDialGrid_Checked;
            SurfaceDialGridRB.Checked += SurfaceDialGrid_Checked;
        }

        /// <summary>
        /// GetShortcuts is called before the two getters, and its result is not used here. Each
        /// getter's ShortcutType is turned into a list position by GetShortcutSelectedIndex.
        /// </summary>
        private void SyncShortcutSettings()
        {
            // Sync with monitor settings
            osdControlManager.GetShortcuts();
            // If the index changes, WPF raises SelectionChanged. Through
            // OSDShortcutCombo1_SelectionChanged that reaches SetComboBoxIconStyle, which reloads
            // the icon and writes the value back to ShortcutValue1. It sends a count event only
            // when IsLoadAndSet is true.
            OSDShortcutCombo1.SelectedIndex = GetShortcutSelectedIndex(osdControlManager.GetShortcut1());
            OSDShortcutCombo2.SelectedIndex = GetShortcutSelectedIndex(osdControlManager.GetShortcut2());
        }

        /// <summary>
        /// Row 3 holds all three mode panels in the same cell, so each Checked handler makes
        /// exactly one visible. The handler also sets the manager's dial mode and sends a count
        /// event. SyncDialType detaches these handlers, so only user clicks reach here.
        /// </summary>
        private void OSDControlGrid_Checked(object sender, RoutedEventArgs e)
        {
            // Collapsed rather than Hidden, so a hidden panel neither takes space in the shared
            // cell nor gets mouse input.
            OSDControlGrid.Visibility = Visibility.Visible;
            BRIVERIADialGrid.Visibility = Visibility.Collapsed;
            SurfaceDialGrid.Visibility = Visibility.Collapsed;

            osdControlManager.DialValue = OSDControlManager.DialType.CaliContrO;
            // The label "OSDControl" identifies this mode in the count event. The call's return
            // value is discarded and not awaited, so the handler finishes without waiting on the
            // send.
            _ = appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "Dial Mode", "OSDControl", "", 1);
        }

        /// <summary>
        /// Same steps as OSDControlGrid_Checked for the BRIVERIA_Radial mode, with the event label
        /// "BriveriaDial".
        /// </summary>
        private void BriveriaDialGrid_Checked(object sender, RoutedEventArgs e)
        {
            OSDControlGrid.Visibility = Visibility.Collapsed;
            BRIVERIADialGrid.Visibility = Visibility.Visible;
            SurfaceDialGrid.Visibility = Visibility.Collapsed;

            osdControlManager.DialValue = OSDControlManager.DialType.BRIVERIA_Radial;
            _ = appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "Dial Mode", "BriveriaDial", "", 1);
        }

        /// <summary>
        /// Same steps for Microsoft_Radial, reported under the label "MicrosoftDial". SyncDialType
        /// maps that same enum value back to this button.
        /// </summary>
        private void SurfaceDialGrid_Checked(object sender, RoutedEventArgs e)
        {
            OSDControlGrid.Visibility = Visibility.Collapsed;
            BRIVERIADialGrid.Visibility = Visibility.Collapsed;
            SurfaceDialGrid.Visibility = Visibility.Visible;

            osdControlManager.DialValue = OSDControlManager.DialType.Microsoft_Radial;
            _ = appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "Dial Mode", "MicrosoftDial", "", 1);
        }

        /// <summary>
        /// SetLanguageDictionary runs first, then SetComboBoxLanguage rebuilds both shortcut lists
        /// from DeviceStatus.DeviceLanguageDictionary, keeping each combo's selected position.
        /// </summary>
        public void SetLanguageAndStringUI()
        {
            SetLanguageDictionary();
            SetComboBoxLanguage();
        }

        /// <summary>
        /// Restyles the page for DeviceStatus.DeviceTheme. Each case sets text colors, then loads
        /// the dial, vibration, exit, shortcut background and other-dial images from that theme's
        /// resource folder. A theme matching none of the three cases changes no color or image;
        /// only the closing icon refresh runs.
        /// </summary>
        public void SetThemeStyle()
        {
            switch (DeviceStatus.DeviceTheme)
            {
                case ThemeStyle.Standard:
                    {
                        //Combo box
                        OSDShortcutCombo1.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                        // Both combo backgrounds are white in all three themes; only the
                        // foreground changes per theme.
                        OSDShortcutCombo1.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                        OSDShortcutCombo2.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                        OSDShortcutCombo2.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                        OSDControlGridRB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                        BriveriaDialGridRB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                        SurfaceDialGridRB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));

                        //Study title text
                        OSDShortcut1.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#006CE1"));
                        OSDShortcut2.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#006CE1"));
                        Vibration.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#006CE1"));

                        //Download title
                        DownloadTitle.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#006CE1"));

                        //Dial Image
                        DialDescripteText1.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                        DialDescripteText2.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                        DialGrayDescripteText1.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                        DialGrayDescripteText2.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));

                        //Description text
                        DownloadTitleText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#006CE1"));
                        DownloadDescripteText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));

                        // Opacity is set to 1 in every theme case, so a grid dimmed elsewhere
                        // becomes fully opaque after a theme change.
                        OSDControlGrayImageGrid.Opacity = 1;
                        var _scenarioDef = "pack://application:,,,/UIContent/STD/Dail_Normal3x.png";
                        BitmapImage _bitmapImg = new BitmapImage();
                        _bitmapImg.BeginInit();
                        _bitmapImg.UriSource = new Uri(_scenarioDef, UriKind.Absolute);
                        _bitmapImg.EndInit();
                        DialImage.Source = _bitmapImg;

                        _scenarioDef = "pack://application:,,,/UIContent/STD/Dial Vibration.png";
                        _bitmapImg = new BitmapImage();
                        _bitmapImg.BeginInit();
                        _bitmapImg.UriSource = new Uri(_scenarioDef, UriKind.Absolute);
                        _bitmapImg.EndInit();
                        QuickfitImage.Source = _bitmapImg;

                        _scenarioDef = "pack://application:,,,/UIContent/STD/exit3x_n.png";
                        _bitmapImg = new BitmapImage();
                        _bitmapImg.BeginInit();
                        _bitmapImg.UriSource = new Uri(_scenarioDef, UriKind.Absolute);
                        _bitmapImg.EndInit();
                        ExitImage.Source = _bitmapImg;

                        // One bitmap is shared by four Image controls. They show the same picture,
                        // and the hover handlers below only toggle Shortcut1Background and
                        // Shortcut2Background.
                        _scenarioDef = "pack://application:,,,/UIContent/STD/Shortcut2Background.png";
                        _bitmapImg = new BitmapImage();
                        _bitmapImg.BeginInit();
                        _bitmapImg.UriSource = new Uri(_scenarioDef, UriKind.Absolute);
                        _bitmapImg.EndInit();
                        Shortcut1Background.Source = _bitmapImg;
                        Shortcut2Background.Source = _bitmapImg;
                        Shortcut1BackgroundMainPA.Source = _bitmapImg;
                        Shortcut2BackgroundMainPA.Source = _bitmapImg;

                        // The same other-dial picture feeds both gray images, one for the BRIVERIA
                        // panel and one for the Surface panel.
                        _scenarioDef = "pack://application:,,,/UIContent/STD/OtherDial.png";
                        _bitmapImg = new BitmapImage();
                        _bitmapImg.BeginInit();
                        _bitmapImg.UriSource = new Uri(_scenarioDef, UriKind.Absolute);
                        _bitmapImg.EndInit();
                        DialGrayImage.Source = _bitmapImg;
                        SurfaceDialGrayImage.Source = _bitmapImg;
                    }
                    break;
                case ThemeStyle.ROG:
                    {
                        //Combo box
                        OSDShortcutCombo1.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                        OSDShortcutCombo1.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                        OSDShortcutCombo2.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                        OSDShortcutCombo2.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                        OSDControlGridRB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                        BriveriaDialGridRB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                        SurfaceDialGridRB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));

                        //Study title text
                        OSDShortcut1.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF0050"));
                        OSDShortcut2.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF0050"));
                        Vibration.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF0050"));

                        //Download title
                        DownloadTitle.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF0050"));

                        //Dial Image
                        DialDescripteText1.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EBEBEB"));
                        DialDescripteText2.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EBEBEB"));
                        DialGrayDescripteText1.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EBEBEB"));
                        DialGrayDescripteText2.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EBEBEB"));

                        //Description text
                        DownloadTitleText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF0050"));
                        DownloadDescripteText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EBEBEB"));

                        OSDControlGrayImageGrid.Opacity = 1;
                        // Same load sequence as the Standard case, from the ROG folder. The file
                        // names match across themes, so each case differs only in its folder.
                        var _scenarioDef = "pack://application:,,,/UIContent/ROG/Dail_Normal3x.png";
                        BitmapImage _bitmapImg = new BitmapImage();
                        _bitmapImg.BeginInit();
                        _bitmapImg.UriSource = new Uri(_scenarioDef, UriKind.Absolute);
                        _bitmapImg.EndInit();
                        DialImage.Source = _bitmapImg;

                        _scenarioDef = "pack://application:,,,/UIContent/ROG/Dial Vibration.png";
                        _bitmapImg = new BitmapImage();
                        _bitmapImg.BeginInit();
                        _bitmapImg.UriSource = new Uri(_scenarioDef, UriKind.Absolute);
                        _bitmapImg.EndInit();
                        QuickfitImage.Source = _bitmapImg;

                        _scenarioDef = "pack://application:,,,/UIContent/ROG/exit3x_n.png";
                        _bitmapImg = new BitmapImage();
                        _bitmapImg.BeginInit();
                        _bitmapImg.UriSource = new Uri(_scenarioDef, UriKind.Absolute);
                        _bitmapImg.EndInit();
                        ExitImage.Source = _bitmapImg;

                        _scenarioDef = "pack://application:,,,/UIContent/ROG/Shortcut2Background.png";
                        _bitmapImg = new BitmapImage();
                        _bitmapImg.BeginInit();
                        _bitmapImg.UriSource = new Uri(_scenarioDef, UriKind.Absolute);
                        _bitmapImg.EndInit();
                        Shortcut1Background.Source = _bitmapImg;
                        Shortcut2Background.Source = _bitmapImg;
                        Shortcut1BackgroundMainPA.Source = _bitmapImg;
                        Shortcut2BackgroundMainPA.Source = _bitmapImg;

                        _scenarioDef = "pack://application:,,,/UIContent/ROG/OtherDial.png";
                        _bitmapImg = new BitmapImage();
                        _bitmapImg.BeginInit();
                        _bitmapImg.UriSource = new Uri(_scenarioDef, UriKind.Absolute);
                        _bitmapImg.EndInit();
                        DialGrayImage.Source = _bitmapImg;
                        SurfaceDialGrayImage.Source = _bitmapImg;
                    }
                    break;
                case ThemeStyle.ProArt:
                    {
                        //Combo box
                        OSDShortcutCombo1.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ebebeb"));
                        OSDShortcutCombo1.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                        OSDShortcutCombo2.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ebebeb"));
                        OSDShortcutCombo2.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                        OSDControlGridRB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                        BriveriaDialGridRB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                        SurfaceDialGridRB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));

                        //Study title text
                        OSDShortcut1.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#CDAC83"));
                        OSDShortcut2.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#CDAC83"));
                        Vibration.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#CDAC83"));

                        //Download title
                        DownloadTitle.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#CDAC83"));

                        //Dial Image
                        DialDescripteText1.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EBEBEB"));
                        DialDescripteText2.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EBEBEB"));
                        DialGrayDescripteText1.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EBEBEB"));
                        DialGrayDescripteText2.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EBEBEB"));

                        //Description text
                        DownloadTitleText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#CDAC83"));
                        DownloadDescripteText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EBEBEB"));

                        OSDControlGrayImageGrid.Opacity = 1;
                        // ProArt images come from the ProArt folder, with the same file names as
                        // the other two themes.
                        var _scenarioDef = "pack://application:,,,/UIContent/ProArt/Dail_Normal3x.png";
                        BitmapImage _bitmapImg = new BitmapImage();
                        _bitmapImg.BeginInit();
                        _bitmapImg.UriSource = new Uri(_scenarioDef, UriKind.Absolute);
                        _bitmapImg.EndInit();
                        DialImage.Source = _bitmapImg;

                        _scenarioDef = "pack://application:,,,/UIContent/ProArt/Dial Vibration.png";
                        _bitmapImg = new BitmapImage();
                        _bitmapImg.BeginInit();
                        _bitmapImg.UriSource = new Uri(_scenarioDef, UriKind.Absolute);
                        _bitmapImg.EndInit();
                        QuickfitImage.Source = _bitmapImg;

                        _scenarioDef = "pack://application:,,,/UIContent/ProArt/exit3x_n.png";
                        _bitmapImg = new BitmapImage();
                        _bitmapImg.BeginInit();
                        _bitmapImg.UriSource = new Uri(_scenarioDef, UriKind.Absolute);
                        _bitmapImg.EndInit();
                        ExitImage.Source = _bitmapImg;

                        _scenarioDef = "pack://application:,,,/UIContent/ProArt/Shortcut2Background.png";
                        _bitmapImg = new BitmapImage();
                        _bitmapImg.BeginInit();
                        _bitmapImg.UriSource = new Uri(_scenarioDef, UriKind.Absolute);
                        _bitmapImg.EndInit();
                        Shortcut1Background.Source = _bitmapImg;
                        Shortcut2Background.Source = _bitmapImg;
                        Shortcut1BackgroundMainPA.Source = _bitmapImg;
                        Shortcut2BackgroundMainPA.Source = _bitmapImg;

                        _scenarioDef = "pack://application:,,,/UIContent/ProArt/OtherDial.png";
                        _bitmapImg = new BitmapImage();
                        _bitmapImg.BeginInit();
                        _bitmapImg.UriSource = new Uri(_scenarioDef, UriKind.Absolute);
                        _bitmapImg.EndInit();
                        DialGrayImage.Source = _bitmapImg;
                        SurfaceDialGrayImage.Source = _bitmapImg;
                    }
                    break;
            }

            // Reloads each combo's shortcut icon from the new theme folder. SetComboBoxIconStyle
            // also writes the current selection back to ShortcutValue1 or ShortcutValue2. While
            // mainWindow.IsLoadAndSet is true it sends an OSDShortcut count event for each combo.
            SetComboBoxIconStyle(OSDShortcutCombo1);
            SetComboBoxIconStyle(OSDShortcutCombo2);
        }

        /// <summary>
        /// The position of each entry is the contract with SetComboBoxIconStyle and
        /// GetShortcutSelectedIndex. Index 0 is blue light filter and index 9 is user mode 2, so
        /// inserting or reordering entries needs matching changes in both switches.
        /// </summary>
        private void SetComboBoxLanguage()
        {
            string targetText = null;
            IList<string> list = new List<string>();
            // The selections are captured before ItemsSource is replaced, because WPF resets the
            // selection when the items source changes. For example, a combo on index 6 goes back
            // to 6 after a language switch.
            int currentIndex = OSDShortcutCombo1.SelectedIndex;
            int currentIndex2 = OSDShortcutCombo2.SelectedIndex;

            list.Clear();
            // Each localized label is taken with "as string", so a value that is not a string
            // becomes a null entry and is not an exception.
            targetText = DeviceStatus.DeviceLanguageDictionary["BLF_String"] as string;
            list.Add(targetText);
            targetText = DeviceStatus.DeviceLanguageDictionary["Brightness_String"] as string;
            list.Add(targetText);
            // These three labels are literals and are not looked up in the language dictionary, so
            // they read the same in every language.
            list.Add("ProArt Preset");
            list.Add("HDR");
            list.Add("PIP/PBP");
            targetText = DeviceStatus.DeviceLanguageDictionary["ColorTemp_String"] as string;
            list.Add(targetText);
            targetText = DeviceStatus.DeviceLanguageDictionary["Volume_String"] as string;
            list.Add(targetText);
            targetText = DeviceStatus.DeviceLanguageDictionary["PowerSettings_String"] as string;
            list.Add(targetText);
            targetText = DeviceStatus.DeviceLanguageDictionary["User1Mode_String"] as string;
            list.Add(targetText);
            targetText = DeviceStatus.DeviceLanguageDictionary["User2Mode_String"] as string;
            list.Add(targetText);

            // Both combos are given the same list instance, so they always offer the same entries
            // in the same order.
            OSDShortcutCombo1.ItemsSource = list;
            // Restoring the index can raise SelectionChanged, which leads to SetComboBoxIconStyle
            // and writes the restored choice to the manager. From the constructor the captured
            // index is that of the freshly created combo.
            OSDShortcutCombo1.SelectedIndex = currentIndex;
            OSDShortcutCombo2.ItemsSource = list;
            OSDShortcutCombo2.SelectedIndex = currentIndex2;
        }

        /// <summary>
        /// Each selection change goes through SetComboBoxIconStyle, which both updates the icons
        /// and sets the manager's shortcut value for this slot.
        /// </summary>
        private void OSDShortcutCombo1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetComboBoxIconStyle(OSDShortcutCombo1);
        }

        /// <summary>
        /// Shows the shortcut background image only while the pointer is over the combo; MouseLeave
        /// collapses it again.
        /// </summary>
        private void OSDShortcutCombo1_MouseEnter(object sender, MouseEventArgs e)
        {
            Shortcut1Background.Visibility = Visibility.Visible;
        }

        private void OSDShortcutCombo1_MouseLeave(object sender, MouseEventArgs e)
        {
            Shortcut1Background.Visibility = Visibility.Collapsed;
        }

        private void OSDShortcutCombo2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetComboBoxIconStyle(OSDShortcutCombo2);
        }

        private void OSDShortcutCombo2_MouseEnter(object sender, MouseEventArgs e)
        {
            Shortcut2Background.Visibility = Visibility.Visible;
        }

        private void OSDShortcutCombo2_MouseLeave(object sender, MouseEventArgs e)
        {
            Shortcut2Background.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Maps a combo's SelectedIndex to a ShortcutType, stored in ShortcutValue1 or
        /// ShortcutValue2 depending on which combo was passed. It then loads the matching icon for
        /// the current theme into that slot's three Image controls. For example, index 3 on Combo2
        /// under Standard sets ShortcutValue2 to HDR and loads STD/HDR.png.
        /// </summary>
        void SetComboBoxIconStyle(ComboBox comboBox)
        {
            // Default path used when nothing below overrides it. An index outside 0 to 9, such as
            // -1 with no selection, leaves the manager value unchanged and shows this icon. A
            // theme other than the three checked also keeps this path for every index.
            string scenarioDef = "pack://application:,,,/UIContent/ROG/BlueLightFilter.png";

            switch (comboBox.SelectedIndex)
            {
                case 0:
                    // The comparisons are by reference. A combo other than the two shortcut combos
                    // changes no manager value and gets no image assigned at the end.
                    if (comboBox == OSDShortcutCombo1)
                    {
                        osdControlManager.ShortcutValue1 = OSDControlManager.ShortcutType.BlueLightFilter;
                    }
                    else if (comboBox == OSDShortcutCombo2)
                    {
                        osdControlManager.ShortcutValue2 = OSDControlManager.ShortcutType.BlueLightFilter;
                    }

                    if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                    {
                        scenarioDef = "pack://application:,,,/UIContent/ROG/BlueLightFilter.png";
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                    {
                        scenarioDef = "pack://application:,,,/UIContent/STD/BlueLightFilter.png";
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                    {
                        scenarioDef = "pack://application:,,,/UIContent/ProArt/BlueLightFilter.png";
                    }
                    // Count events are sent only while mainWindow.IsLoadAndSet is true. Selections
                    // made while that flag is false, such as during setup, update the manager
                    // without being counted.
                    if (mainWindow.IsLoadAndSet == true)
                    {
                        _ = appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OSDShortcut", "BlueLightFilter", "", 1);
                    }
                    break;

                case 1:
                    if (comboBox == OSDShortcutCombo1)
                    {
                        osdControlManager.ShortcutValue1 = OSDControlManager.ShortcutType.Brightness;
                    }
                    else if (comboBox == OSDShortcutCombo2)
                    {
                        osdControlManager.ShortcutValue2 = OSDControlManager.ShortcutType.Brightness;
                    }
                    if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                    {
                        scenarioDef = "pack://application:,,,/UIContent/ROG/brightness.png";
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                    {
                        scenarioDef = "pack://application:,,,/UIContent/STD/brightness.png";
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                    {
                        scenarioDef = "pack://application:,,,/UIContent/ProArt/brightness.png";
                    }
                    if (mainWindow.IsLoadAndSet == true)
                    {
                        _ = appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OSDShortcut", "Brightness", "", 1);
                    }
                    break;

                case 2:
                    if (comboBox == OSDShortcutCombo1)
                    {
                        osdControlManager.ShortcutValue1 = OSDControlManager.ShortcutType.Preset;
                    }
                    else if (comboBox == OSDShortcutCombo2)
                    {
                        osdControlManager.ShortcutValue2 = OSDControlManager.ShortcutType.Preset;
                    }
                    if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                    {
                        scenarioDef = "pack://application:,,,/UIContent/ROG/ProArtPreset.png";
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                    {
                        scenarioDef = "pack://application:,,,/UIContent/STD/ProArtPreset.png";
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                    {
                        scenarioDef = "pack://application:,,,/UIContent/ProArt/ProArtPreset.png";
                    }
                    if (mainWindow.IsLoadAndSet == true)
                    {
                        // The event label here is "PresetMode", not the enum name Preset. Reports
                        // for this entry are grouped under that string.
                        _ = appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OSDShortcut", "PresetMode", "", 1);
                    }
                    break;

                case 3:
                    if (comboBox == OSDShortcutCombo1)
                    {
                        osdControlManager.ShortcutValue1 = OSDControlManager.ShortcutType.HDR;
                    }
                    else if (comboBox == OSDShortcutCombo2)
                    {
                        osdControlManager.ShortcutValue2 = OSDControlManager.ShortcutType.HDR;
                    }
                    if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                    {
                        scenarioDef = "pack://application:,,,/UIContent/ROG/HDR.png";
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                    {
                        scenarioDef = "pack://application:,,,/UIContent/STD/HDR.png";
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                    {
                        scenarioDef = "pack://application:,,,/UIContent/ProArt/HDR.png";
                    }
                    if (mainWindow.IsLoadAndSet == true)
                    {
                        _ = appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OSDShortcut", "HDR", "", 1);
                    }
                    break;

                case 4:
                    if (comboBox == OSDShortcutCombo1)
                    {
                        osdControlManager.ShortcutValue1 = OSDControlManager.ShortcutType.PIP;
                    }
                    else if (comboBox == OSDShortcutCombo2)
                    {
                        osdControlManager.ShortcutValue2 = OSDControlManager.ShortcutType.PIP;
                    }
                    if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                    {
                        // Index 4 is listed as PIP/PBP and stored as ShortcutType.PIP, but its
                        // icon file is PBP.png in every theme.
                        scenarioDef = "pack://application:,,,/UIContent/ROG/PBP.png";
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                    {
                        scenarioDef = "pack://application:,,,/UIContent/STD/PBP.png";
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                    {
                        scenarioDef = "pack://application:,,,/UIContent/ProArt/PBP.png";
                    }
                    if (mainWindow.IsLoadAndSet == true)
                    {
                        _ = appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OSDShortcut", "PIP", "", 1);
                    }
                    break;

                case 5:
                    if (comboBox == OSDShortcutCombo1)
                    {
                        osdControlManager.ShortcutValue1 = OSDControlManager.ShortcutType.ColorTemp;
                    }
                    else if (comboBox == OSDShortcutCombo2)
                    {
                        osdControlManager.ShortcutValue2 = OSDControlManager.ShortcutType.ColorTemp;
                    }
                    if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                    {
                        // The icon file is named ColotTemp.png in all three theme folders, and the
                        // path must match that name exactly for the image to load.
                        scenarioDef = "pack://application:,,,/UIContent/ROG/ColotTemp.png";
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                    {
                        scenarioDef = "pack://application:,,,/UIContent/STD/ColotTemp.png";
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                    {
                        scenarioDef = "pack://application:,,,/UIContent/ProArt/ColotTemp.png";
                    }
                    if (mainWindow.IsLoadAndSet == true)
                    {
                        _ = appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OSDShortcut", "ColorTemp", "", 1);
                    }
                    break;

                case 6:
                    if (comboBox == OSDShortcutCombo1)
                    {
                        osdControlManager.ShortcutValue1 = OSDControlManager.ShortcutType.Volume;
                    }
                    else if (comboBox == OSDShortcutCombo2)
                    {
                        osdControlManager.ShortcutValue2 = OSDControlManager.ShortcutType.Volume;
                    }
                    if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                    {
                        scenarioDef = "pack://application:,,,/UIContent/ROG/Volume.png";
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                    {
                        scenarioDef = "pack://application:,,,/UIContent/STD/Volume.png";
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                    {
                        scenarioDef = "pack://application:,,,/UIContent/ProArt/Volume.png";
                    }
                    if (mainWindow.IsLoadAndSet == true)
                    {
                        _ = appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OSDShortcut", "Volume", "", 1);
                    }
                    break;

                case 7:
                    if (comboBox == OSDShortcutCombo1)
                    {
                        osdControlManager.ShortcutValue1 = OSDControlManager.ShortcutType.PowerSaving;
                    }
                    else if (comboBox == OSDShortcutCombo2)
                    {
                        osdControlManager.ShortcutValue2 = OSDControlManager.ShortcutType.PowerSaving;
                    }
                    if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                    {
                        scenarioDef = "pack://application:,,,/UIContent/ROG/EnergySaving.png";
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                    {
                        scenarioDef = "pack://application:,,,/UIContent/STD/EnergySaving.png";
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                    {
                        scenarioDef = "pack://application:,,,/UIContent/ProArt/EnergySaving.png";
                    }
                    if (mainWindow.IsLoadAndSet == true)
                    {
                        _ = appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OSDShortcut", "PowerSaving", "", 1);
                    }
                    break;

                case 8:
                    if (comboBox == OSDShortcutCombo1)
                    {
                        osdControlManager.ShortcutValue1 = OSDControlManager.ShortcutType.UserMode1;
                    }
                    else if (comboBox == OSDShortcutCombo2)
                    {
                        osdControlManager.ShortcutValue2 = OSDControlManager.ShortcutType.UserMode1;
                    }
                    if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                    {
                        scenarioDef = "pack://application:,,,/UIContent/ROG/UserMode1.png";
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                    {
                        scenarioDef = "pack://application:,,,/UIContent/STD/UserMode1.png";
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                    {
                        scenarioDef = "pack://application:,,,/UIContent/ProArt/UserMode1.png";
                    }
                    if (mainWindow.IsLoadAndSet == true)
                    {
                        _ = appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OSDShortcut", "UserMode1", "", 1);
                    }
                    break;

                case 9:
                    if (comboBox == OSDShortcutCombo1)
                    {
                        osdControlManager.ShortcutValue1 = OSDControlManager.ShortcutType.UserMode2;
                    }
                    else if (comboBox == OSDShortcutCombo2)
                    {
                        osdControlManager.ShortcutValue2 = OSDControlManager.ShortcutType.UserMode2;
                    }
                    if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                    {
                        scenarioDef = "pack://application:,,,/UIContent/ROG/UserMode2.png";
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                    {
                        scenarioDef = "pack://application:,,,/UIContent/STD/UserMode2.png";
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                    {
                        scenarioDef = "pack://application:,,,/UIContent/ProArt/UserMode2.png";
                    }
                    if (mainWindow.IsLoadAndSet == true)
                    {
                        _ = appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OSDShortcut", "UserMode2", "", 1);
                    }
                    break;
            }

            // A new bitmap is built on each call, even when the selection and theme are unchanged.
            BitmapImage _bitmapImg = new BitmapImage();
            _bitmapImg.BeginInit();
            _bitmapImg.UriSource = new Uri(scenarioDef, UriKind.Absolute);
            _bitmapImg.EndInit();

            // The same bitmap is shared by three Image controls per slot: the normal icon, its
            // disabled copy and the Surface panel's disabled copy.
            if (comboBox == OSDShortcutCombo1)
            {
                Shortcut1Image.Source = _bitmapImg;
                Shortcut1ImageDisable.Source = _bitmapImg;
                SurfaceDialShortcut1ImageDisable.Source = _bitmapImg;
            }
            else if (comboBox == OSDShortcutCombo2)
            {
                Shortcut2Image.Source = _bitmapImg;
                Shortcut2ImageDisable.Source = _bitmapImg;
                SurfaceDialShortcut2ImageDisable.Source = _bitmapImg;
            }
        }

        /// <summary>
        /// Inverse of the index switch in SetComboBoxIconStyle. For example, Volume gives 6, and
        /// selecting 6 maps back to ShortcutType.Volume with Volume.png. A type outside these ten
        /// cases returns 0, the blue light filter entry.
        /// </summary>
        private int GetShortcutSelectedIndex(OSDControlManager.ShortcutType type)
        {
            int index = 0;
            switch(type)
            {
                case OSDControlManager.ShortcutType.BlueLightFilter:
                    index = 0;
                    break;
                case OSDControlManager.ShortcutType.Brightness:
                    index = 1;
                    break;
                case OSDControlManager.ShortcutType.Preset:
                    index = 2;
                    break;
                case OSDControlManager.ShortcutType.HDR:
                    index = 3;
                    break;
                case OSDControlManager.ShortcutType.PIP:
                    index = 4;
                    break;
                case OSDControlManager.ShortcutType.ColorTemp:
                    index = 5;
                    break;
                case OSDControlManager.ShortcutType.Volume:
                    index = 6;
                    break;
                case OSDControlManager.ShortcutType.PowerSaving:
                    index = 7;
                    break;
                case OSDControlManager.ShortcutType.UserMode1:
                    index = 8;
                    break;
                case OSDControlManager.ShortcutType.UserMode2:
                    index = 9;
                    break;
            }

            return index;
        }

        /// <summary>
        /// Does nothing while mainWindow.IsFirstInit is true. Otherwise it opens the store product
        /// page for the URI below.
        /// </summary>
        private void Download_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!mainWindow.IsFirstInit)
                {
                    var url = @"ms-windows-store://pdp?hl=zh-cn&gl=cn&productid=9p1pr01m9dlm&mode=mini&pos=2199%2C368%2C1912%2C1032&referrer=storeforweb&source=https%3A%2F%2Fcn.bing.com%2F";
                    // UseShellExecute = true makes the shell resolve the ms-windows-store: scheme;
                    // without it the URI would be treated as an executable path. Any failure is
                    // logged through Serilog and swallowed.
                    Process.Start(new ProcessStartInfo
                    {
                        FileName = url,
                        UseShellExecute = true
                    });
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::Download_Click] Error: " + ex.ToString());
                return;
            }
        }

        /// <summary>
        /// Opens the Windows wheel settings page through its ms-settings: URI. Unlike the other
        /// handlers, a failure here is shown to the user in a message box containing the exception
        /// message and is not logged.
        /// </summary>
        private void MSDialSettings_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start("ms-settings:wheel");
            }
            catch (Exception ex)
            {
                MessageBox.Show("無法開啟滾輪設定：" + ex.Message);
            }
        }

        /// <summary>
        /// Writes the new state straight to the manager. An exception from the setter is logged and
        /// swallowed, so the checkbox can stay checked even if the write failed.
        /// </summary>
        private void Vibration_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                osdControlManager.VibrationValue = true;
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::Vibration_Checked] Error: " + ex.ToString());
                return;
            }
        }

        /// <summary>
        /// Mirror of Vibration_Checked for the false value. Failures are logged with this method's
        /// name, and the checkbox state is not rolled back.
        /// </summary>
        private void Vibration_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                osdControlManager.VibrationValue = false;
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::Vibration_Unchecked] Error: " + ex.ToString());
                return;
            }
        }
    }
}
