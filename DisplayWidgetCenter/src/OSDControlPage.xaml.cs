/*
 * Drives a WPF page that shows and edits the dial and OSD shortcut settings of the currently
 * selected monitor, with an OSDControlManager instance doing all device reads and writes. The main
 * window's IntPtrUpdated event and PagePreNavigate keep that manager pointed at the present
 * monitor. The page then reads vibration, dial type and the two shortcuts from the manager and
 * shows them in a checkbox, three radio buttons and two combo boxes. User changes flow back
 * through the radio Checked handlers (DialValue), the combo selection handlers via
 * SetComboBoxIconStyle (ShortcutValue1/ShortcutValue2) and the vibration handlers
 * (VibrationValue), and AppEvent records usage counts along the way. Four tables per
 * DeviceStatus.Series are matched purely by position: the combo label lists, the command-code
 * lists, the index-to-ShortcutType switches and the ShortcutType-to-index switches. An entry added
 * to one of them must be added at the same position in the other three.
 */
using HidLibrary;
using Newtonsoft.Json.Linq;
using SharpDX.DirectInput;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.CodeDom.Compiler;
using System.Collections;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// OSDControlPage.xaml 的互動邏輯
    /// </summary>
    public partial class OSDControlPage : BasePage
    {
        /// <summary>
        /// Serial number of the monitor whose item enable states were last applied. Only
        /// SyncComboBoxShortcutStatus assigns it. Because it is static, the value is shared by
        /// every OSDControlPage instance, not held per page. It starts empty. PagePreNavigate
        /// compares against it to decide whether to rebuild the combo items, and it does so before
        /// SyncComboBoxShortcutStatus overwrites the value on the same pass.
        /// </summary>
        private static string currentDeviceSN = string.Empty;
        /// <summary>
        /// Window handed to the constructor. The page reads two flags from it: IsLoadAndSet, which
        /// decides whether shortcut picks are counted, and IsFirstInit, which decides whether
        /// Download_Click does anything.
        /// </summary>
        private MainWindow mainWindow;
        /// <summary>
        /// Per-page manager through which every device read and write on this page goes. It is
        /// created in the constructor and never reassigned in this class.
        /// </summary>
        private OSDControlManager osdControlManager;
        /// <summary>
        /// Sender for the "Dial Mode" and "OSDShortcut" usage counts raised by the radio handlers
        /// and the combo icon routines.
        /// </summary>
        private AppEvent appEvent = new AppEvent();
        /// <summary>
        /// Theme most recently applied by SetThemeStyle. It stays NONE until that method first
        /// runs, so comparing it with DeviceStatus.DeviceTheme shows whether the page's colours and
        /// images are current.
        /// </summary>
        public ThemeStyle currentPageTheme = ThemeStyle.NONE;
        /// <summary>
        /// Language code recorded by SetLanguageAndStringUI from DeviceStatus.DeviceLanguageCode.
        /// The starting value stays in place until that method runs.
        /// </summary>
        public uint currentLanguageCode = 2;

        /// <summary>
        /// Builds the XAML tree, creates the manager, fills both combos for the current
        /// DeviceStatus.Series, and subscribes to IntPtrUpdated so later monitor switches reach the
        /// manager. InitializeComponent has to run first, because SetComboBoxLanguage reads and
        /// assigns the combo controls it creates. The subscription is made on
        /// Application.Current.MainWindow rather than on the mainWin argument. This class never
        /// unsubscribes it.
        /// </summary>
        public OSDControlPage(MainWindow mainWin) : base()
        {
            this.InitializeComponent();

            this.mainWindow = mainWin;
            this.osdControlManager = new OSDControlManager();
            // The page may be built after the last IntPtrUpdated, so it starts on the present monitor.
            this.osdControlManager.SyncMonitorPtr(MainWindow.PresentMonitor.ptr);
            // Fills the combos before any theme or shortcut sync runs, so the items exist by the
            // time a SelectedIndex is applied. If the series matches none of the four known lines,
            // both combos end up with no items.
            SetComboBoxLanguage();

            ((MainWindow)Application.Current.MainWindow).IntPtrUpdated += OSDControlPage_IntPtrUpdated;
        }

        /// <summary>
        /// Forwards each new monitor pointer from the main window to the manager. Only the manager
        /// is updated here. The checkbox, radios and combos keep showing the previous monitor's
        /// values until PagePreNavigate runs again.
        /// </summary>
        private void OSDControlPage_IntPtrUpdated(object sender, MainWindow.IntPtrEventArgs e)
        {
            osdControlManager.SyncMonitorPtr(e.Value);
        }

        /// <summary>
        /// Page Preloading event
        /// </summary>
        /// <param name="displayPtr">Current display pointer</param>
        public void PagePreNavigate(IntPtr displayPtr)
        {
            // The pointer is synced first, so the vibration and dial-type reads that follow happen
            // after the manager has been pointed at displayPtr. This method sets control
            // properties directly, so it has to be called on the UI thread.
            osdControlManager.SyncMonitorPtr(displayPtr); // Synchronize Monitor Pointer
            SyncVibrationStatus(osdControlManager.GetVibrationStatus()); // Sync Vibration Status  
            SyncDialType(osdControlManager.GetCurrentDialType()); // Sync Dial Type

            // This compares against the cached serial before SyncComboBoxShortcutStatus overwrites
            // it further down. If the two steps were swapped, the cache would already match and
            // the item rebuild for a newly selected monitor would be skipped. An empty present
            // serial never triggers the rebuild here. Example: cache "A" and present "B" rebuilds
            // the lists, while present "A" or "" leaves them as they are.
            if(MainWindow.PresentMonitor.serialnumber != String.Empty && MainWindow.PresentMonitor.serialnumber != currentDeviceSN)
            {
                SetComboBoxLanguage();
            }

            // Must run before SyncShortcutSettings, so that the enable states for this monitor are
            // in place before the saved shortcuts are selected in the combos.
            SyncComboBoxShortcutStatus();
            SyncShortcutSettings(); // Sync Shortcut Settings
        }

        /// <summary>
        /// Initial HID Device
        /// </summary>
        public void InitialHIDDevice()
        {
            // Initial runs on the caller's thread, and only the control updates after it are
            // marshalled. Dispatcher.Invoke blocks until the action has finished on the UI thread,
            // and runs it inline when the caller is already on that thread. Either way, the method
            // can be called from a worker thread.
            osdControlManager.Initial();

            Action syncAction = () =>
            {
                // SetRadioButtonEnableStatus makes its own Dispatcher.Invoke. Called from inside
                // this action it is already on the UI thread, so that inner call runs inline. The
                // radios are enabled before the dial type is selected.
                SetRadioButtonEnableStatus(true);
                SyncDialType(osdControlManager.GetCurrentDialType()); // Sync Dial Type
            };
            // Invoke is synchronous, so InitialHIDDevice returns only after the radios are enabled
            // and show the dial type the manager reports after Initial.
            Dispatcher.Invoke(syncAction);
        }

        /// <summary>
        /// Reset HID Device Control Mode
        /// </summary>  
        /// <param name="displayPtr">Current display pointer</param>
        public void ResetHIDDeviceControlMode(IntPtr displayPtr)
        {
            // Passes the display pointer straight to the manager. No control changes here, so the
            // radios, checkbox and combos keep whatever they showed before.
            osdControlManager.ResetControlMode(displayPtr);
        }

        /// <summary>
        /// Disconnect HID Device
        /// </summary>
        public void DisconnectHIDDevice()
        {
            // The device is deactivated before the radios are greyed out.
            // SetRadioButtonEnableStatus marshals to the UI thread itself, so this method does not
            // need to be called on it.
            if(osdControlManager != null)
                osdControlManager.Deactivate(); // 關閉HID裝置

            SetRadioButtonEnableStatus(false);
        }

        /// <summary>
        /// Close the OSDControlPage
        /// (WindowClosing event use)
        /// </summary>
        public void CloseWindow()
        {
            // Blocks the calling thread for 200 ms before deactivating. If this runs on the UI
            // thread while the window closes, the window does not respond during that time. Unlike
            // DisconnectHIDDevice, it leaves the radio buttons' enable state and colours as they
            // are.
            Thread.Sleep(200);
            if (osdControlManager != null)
                osdControlManager.Deactivate(); // 關閉HID裝置
        }

        /// <summary>
        /// Set Special Item [RadioButton] Enable Status
        /// </summary>
        /// <param name="isEnable">Is Enable ?</param>
        private void SetRadioButtonEnableStatus(bool isEnable)
        {
            // Enable state and foreground change together. A disabled radio is drawn grey whatever
            // the theme. An enabled one takes the colour SetThemeStyle gives the radios for ROG,
            // Standard or ProArt, so the two places must be kept in step. For a theme outside
            // those three, enabling leaves the previous foreground unchanged.
            Action radioBtnAction = () =>
            {
                OSDControlGridRB.IsEnabled = isEnable;
                BriveriaDialGridRB.IsEnabled = isEnable;
                SurfaceDialGridRB.IsEnabled = isEnable;

                // Only the enable branch depends on the theme. The disable branch below uses one
                // colour for all themes.
                if(isEnable)
                {
                    if(DeviceStatus.DeviceTheme == ThemeStyle.ROG)
                    {
                        OSDControlGridRB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                        BriveriaDialGridRB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                        SurfaceDialGridRB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                    }
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                    {
                        OSDControlGridRB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                        BriveriaDialGridRB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                        SurfaceDialGridRB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                    }
                    else if(DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                    {
                        OSDControlGridRB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                        BriveriaDialGridRB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                        SurfaceDialGridRB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                    }
                }
                else
                {
                    // #5e5e5e is the single disabled colour for all three radios.
                    OSDControlGridRB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#5e5e5e"));
                    BriveriaDialGridRB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#5e5e5e"));
                    SurfaceDialGridRB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#5e5e5e"));
                }
            };
            // Synchronous: the caller waits until all three radios are updated, and from the UI
            // thread the action runs inline.
            Dispatcher.Invoke(radioBtnAction);
        }

        /// <summary>
        /// Sync Vibration Status
        /// </summary>
        /// <param name="isEnable">Is Enable ?</param>
        private void SyncVibrationStatus(bool isEnable)
        {
            // Unlike SyncDialType, no handlers are detached first. Any Checked or Unchecked
            // handler attached to this checkbox therefore runs whenever this assignment changes
            // its state.
            VibrationCB.IsChecked = isEnable;
        }

        /// <summary>
        /// Sync Dial Type
        /// </summary>
        /// <param name="dialType">Dial Type</param>
        private void SyncDialType(OSDControlManager.DialType dialType)
        {
            // The three Checked handlers are detached while IsChecked is set from the device's
            // state. Otherwise checking a radio button here would run its handler, which assigns
            // osdControlManager.DialValue back and sends a "Dial Mode" usage count for a change
            // the user never made.
            OSDControlGridRB.Checked -= OSDControlGrid_Checked;
            BriveriaDialGridRB.Checked -= BriveriaDialGrid_Checked;
            SurfaceDialGridRB.Checked -= SurfaceDialGrid_Checked;

            // Each case checks one radio and makes the matching grid the only visible one.
            // Microsoft_Radial pairs with SurfaceDialGrid, BRIVERIA_Radial with BRIVERIADialGrid,
            // and CaliContrO with OSDControlGrid. Hidden rather than Collapsed keeps each grid's
            // layout space reserved, so switching modes does not move the surrounding controls.
            switch (dialType)
            {
                case OSDControlManager.DialType.Microsoft_Radial:
                    // Visibility has to be set in each case, because the Checked handlers that
                    // normally switch the grids are detached while IsChecked changes. Setting
                    // IsChecked alone would leave the previously visible grid on screen.
                    SurfaceDialGridRB.IsChecked = true;
                    OSDControlGrid.Visibility = Visibility.Hidden;
                    BRIVERIADialGrid.Visibility = Visibility.Hidden;
                    SurfaceDialGrid.Visibility = Visibility.Visible;
                    break;
                case OSDControlManager.DialType.BRIVERIA_Radial:
                    BriveriaDialGridRB.IsChecked = true;
                    OSDControlGrid.Visibility = Visibility.Hidden;
                    BRIVERIADialGrid.Visibility = Visibility.Visible;
                    SurfaceDialGrid.Visibility = Visibility.Hidden;
                    break;
                case OSDControlManager.DialType.CaliContrO:
                    OSDControlGridRB.IsChecked = true;
                    OSDControlGrid.Visibility = Visibility.Visible;
                    BRIVERIADialGrid.Visibility = Visibility.Hidden;
                    SurfaceDialGrid.Visibility = Visibility.Hidden;
                    break;
            }

            // Handlers are reattached on every call, including when dialType matched no case. A
            // value outside the three listed leaves the checked radio button and the visible grid
            // as they were.
            OSDControlGridRB.Checked += OSDControlGrid_Checked;
            BriveriaDialGridRB.Checked += BriveriaDialGrid_Checked;
            SurfaceDialGridRB.Checked += SurfaceDialGrid_Checked;
        }

        /// <summary>
        /// Sync Shortcut Settings
        /// </summary>
        private void SyncShortcutSettings()
        {
            // The two combos are enabled only when DisplayVariables.IsSupportOSDShortcut is true.
            // Checking IsEnabled before setting it to true skips a redundant assignment but
            // otherwise behaves like a plain set. The flag is read when the action runs on the UI
            // thread.
            Action comboBoxAction = () =>
            {
                if(!DisplayVariables.IsSupportOSDShortcut)
                {
                    OSDShortcutCombo1.IsEnabled = false;
                    OSDShortcutCombo2.IsEnabled = false;
                }
                else
                {
                    if(OSDShortcutCombo1.IsEnabled == false)
                    {
                        OSDShortcutCombo1.IsEnabled = true;
                    }
                    if (OSDShortcutCombo2.IsEnabled == false)
                    {
                        OSDShortcutCombo2.IsEnabled = true;
                    }
                }
            };
            Dispatcher.Invoke(comboBoxAction);
            // GetShortcuts runs before the two getters below, in that order. The selections are
            // applied even when the combos were just disabled, so a disabled combo still shows the
            // shortcut the manager reports.
            osdControlManager.GetShortcuts();    // Sync Shortcut Settings from OSD Control

            // These two assignments run outside the Invoke, so the whole method needs the UI
            // thread. If OSDShortcutCombo1_SelectionChanged handles the combo's SelectionChanged,
            // a changed index routes through SetComboBoxIconStyle and writes the same type back to
            // ShortcutValue1. Example: a ProArt monitor reporting ProArt_HDR gives index 10. Case
            // 10 of SetProArtComboBoxIconStyle then assigns ProArt_HDR again and loads HDR.png
            // from the current theme's folder.
            OSDShortcutCombo1.SelectedIndex = GetShortcutSelectedIndex(osdControlManager.GetShortcut1(), DeviceStatus.Series);
            OSDShortcutCombo2.SelectedIndex = GetShortcutSelectedIndex(osdControlManager.GetShortcut2(), DeviceStatus.Series);
        }

        private void SyncComboBoxShortcutStatus()
        {
            // Skips the work when the present serial is non-empty and equals the cache. An empty
            // serial never counts as a match, so with no serial the enable states are reapplied on
            // every call and the cache becomes empty. Example: cache "A" and present "A" returns
            // at once; present "B" caches "B" and reapplies the states.
            if(MainWindow.PresentMonitor.serialnumber != String.Empty && MainWindow.PresentMonitor.serialnumber == currentDeviceSN)
                return;

            currentDeviceSN = MainWindow.PresentMonitor.serialnumber;

            Action syncAction = () =>
            {
                SyncComboBoxShortcutStatusBySeries(DeviceStatus.Series);
            };
            // SyncComboBoxShortcutStatusBySeries edits ComboBoxItem objects, which belong to the
            // UI thread, so the call is marshalled. DeviceStatus.Series is read inside the action,
            // at the moment it runs, not when the action is created.
            Dispatcher.Invoke(syncAction);
        }

        /// <summary>
        /// Decides which shortcut items can be picked, in up to three passes over both combos. Pass
        /// 1 enables every item. Pass 2 disables each item whose command code does not appear in
        /// DisplayVariables.OSDShortcutString. Pass 3, for ProArt only, applies a fixed override.
        /// Item i in both combos is paired with shortcutCommands[i] purely by position, so each
        /// command list must follow the order of the matching Get…SeriesItemSource list.
        /// </summary>
        private void SyncComboBoxShortcutStatusBySeries(ProductLine product)
        {
            // Returns before touching DisplayVariables when either combo is empty, for example
            // after SetComboBoxLanguage found no matching series. In that case the shortcut string
            // is left as it was.
            if (OSDShortcutCombo1.Items.Count == 0 || OSDShortcutCombo2.Items.Count == 0)
                return;

            // Resets every item to enabled, so disabling done earlier for another monitor or
            // series does not carry over. The loop runs over combo 1's count, and the bound check
            // keeps the index in range if combo 2 holds fewer items.
            for (int i = 0; i < OSDShortcutCombo1.Items.Count; i++)
            {
                // SetComboBoxLanguage builds the items as ComboBoxItem, and the type pattern skips
                // anything else found in Items.
                if (OSDShortcutCombo1.Items[i] is ComboBoxItem item1)
                {
                    item1.IsEnabled = true;
                }
                if (i < OSDShortcutCombo2.Items.Count)
                {
                    if (OSDShortcutCombo2.Items[i] is ComboBoxItem item2)
                    {
                        item2.IsEnabled = true;
                    }
                }
            }

            // The result of ExtractTwoCharHexCodes is written back to the shared
            // DisplayVariables.OSDShortcutString, so later readers see the extracted form.
            // Lowercasing makes the comparison against the lowercase codes below case-insensitive.
            // A null string becomes empty, which makes every Contains test fail and disables every
            // item within itemCount in pass 2.
            DisplayVariables.OSDShortcutString = StringParserHelper.ExtractTwoCharHexCodes(DisplayVariables.OSDShortcutString);
            string shortcutString = DisplayVariables.OSDShortcutString?.ToLower() ?? "";
            List<string> shortcutCommands = null;
            // Each list holds one code per item, in item order: 14 codes for ProArt, 17 for
            // Gaming, 11 for MainStream and 9 for Portable. These match the label counts built by
            // GetProArtSeriesItemSource, GetGamingSeriesItemSource, GetMainStreamSeriesItemSource
            // and GetPortableSeriesItemSource.
            switch (product)
            {
                case ProductLine.ProArt:
                    shortcutCommands = new List<string>
                    {
                        "0c", "03", "06", "09", "0a", "04" , "01", "02", "0f", "0b", "08", "07", "05", "0e"
                    };
                    break;
                case ProductLine.Gaming:
                    shortcutCommands = new List<string>
                    {
                       "02", "01", "03", "06", "05", "09", "0a", "0b", "07", "08", "04", "0c", "0d", "0e", "0f", "10", "11"
                    };
                    break;
                case ProductLine.MainStream:
                    shortcutCommands = new List<string>
                    {
                       "02", "03", "06", "09", "0a", "07", "04", "0b", "01", "05", "0c"
                    };
                    break;
                case ProductLine.Portable:
                    shortcutCommands = new List<string>
                    {
                        "02", "03", "06", "09", "0a", "07", "0b", "01", "05"
                    };
                    break;
                // An unlisted series returns here, leaving every item enabled from pass 1.
                default:
                    return;
            }

            if (shortcutCommands == null || shortcutCommands.Count == 0)
                return;

            // Both loops below are bounded by the shortest of the three lengths, so indexing stays
            // in range if a combo and its code list differ in size. Example: 14 ProArt items and
            // 14 codes give 14. If only 12 codes were listed, items 12 and 13 would never be
            // tested and would stay enabled from pass 1.
            int itemCount = Math.Min(Math.Min(OSDShortcutCombo1.Items.Count, OSDShortcutCombo2.Items.Count), shortcutCommands.Count);

            // Pass 2 only ever disables. An item whose code is found keeps the enabled state from
            // pass 1, and the same index is switched off in both combos at once.
            for (int i = 0; i < itemCount; i++)
            {
                string command = shortcutCommands[i];
                // Contains is a substring test on the whole normalised string, so a code counts as
                // present wherever its two characters occur in it. Example: with shortcutString
                // "0306" on a MainStream monitor, codes "03" and "06" keep items 1 and 2 enabled,
                // and every other item within itemCount is disabled.
                if (!shortcutString.Contains(command))
                {
                    if (OSDShortcutCombo1.Items[i] is ComboBoxItem item1)
                    {
                        item1.IsEnabled = false;
                    }
                    if (OSDShortcutCombo2.Items[i] is ComboBoxItem item2)
                    {
                        item2.IsEnabled = false;
                    }
                }
            }

            // For ProArt this pass sets every item up to itemCount by itself, so its result
            // replaces pass 2's. "05", at index 12, is disabled. "0f", at index 8, is disabled
            // unless DisplayVariables.IsProArtWithoutVSeries is true. All other items are enabled
            // again, even those the string check disabled.
            if (product == ProductLine.ProArt)
            {
                for (int i = 0; i < itemCount; i++)
                {
                    string command = shortcutCommands[i];
                    // Example: with IsProArtWithoutVSeries false, indices 8 and 12 are disabled in
                    // both combos and indices 0 to 7, 9 to 11 and 13 are enabled. With it true,
                    // only index 12 is disabled.
                    if (command == "05" || (command == "0f" && !DisplayVariables.IsProArtWithoutVSeries))
                    {
                        if (OSDShortcutCombo1.Items[i] is ComboBoxItem item1)
                        {
                            item1.IsEnabled = false;
                        }
                        if (OSDShortcutCombo2.Items[i] is ComboBoxItem item2)
                        {
                            item2.IsEnabled = false;
                        }
                    }
                    else
                    {
                        if (OSDShortcutCombo1.Items[i] is ComboBoxItem item1)
                        {
                            item1.IsEnabled = true;
                        }
                        if (OSDShortcutCombo2.Items[i] is ComboBoxItem item2)
                        {
                            item2.IsEnabled = true;
                        }
                    }
                }
            }
        }

        #region Radial RadioButton Convert Action
        /// <summary>
        /// OSDControlGrid [RadioButton] Checked event
        /// </summary>
        private void OSDControlGrid_Checked(object sender, RoutedEventArgs e)
        {
            // Runs only while attached, that is for user clicks. SyncDialType detaches it during
            // updates that come from the device.
            OSDControlGrid.Visibility = Visibility.Visible;
            BRIVERIADialGrid.Visibility = Visibility.Hidden;
            SurfaceDialGrid.Visibility = Visibility.Hidden;

            // The manager receives the user's choice only after the grids have switched. The count
            // that follows is sent each time this radio goes from unchecked to checked through the
            // user, so switching back and forth counts every switch.
            osdControlManager.DialValue = OSDControlManager.DialType.CaliContrO;
            // The "OSDControl" value tells this radio apart from the other two "Dial Mode" events.
            appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "Dial Mode", "OSDControl", "", 1);
        }

        /// <summary>
        /// BriveriaDialGrid [RadioButton] Checked event
        /// </summary>
        private void BriveriaDialGrid_Checked(object sender, RoutedEventArgs e)
        {
            // Same pattern as OSDControlGrid_Checked, with BRIVERIADialGrid visible and the
            // manager set to BRIVERIA_Radial.
            OSDControlGrid.Visibility = Visibility.Hidden;
            BRIVERIADialGrid.Visibility = Visibility.Visible;
            SurfaceDialGrid.Visibility = Visibility.Hidden;

            osdControlManager.DialValue = OSDControlManager.DialType.BRIVERIA_Radial;
            // Counted under "Dial Mode" with the value "BriveriaDial".
            appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "Dial Mode", "BriveriaDial", "", 1);
        }

        /// <summary>
        /// SurfaceDialGrid [RadioButton] Checked event
        /// </summary>
        private void SurfaceDialGrid_Checked(object sender, RoutedEventArgs e)
        {
            // Same pattern for SurfaceDialGrid and Microsoft_Radial.
            OSDControlGrid.Visibility = Visibility.Hidden;
            BRIVERIADialGrid.Visibility = Visibility.Hidden;
            SurfaceDialGrid.Visibility = Visibility.Visible;

            osdControlManager.DialValue = OSDControlManager.DialType.Microsoft_Radial;
            // The three handlers must keep the same grid-to-mode pairing as SyncDialType, or the
            // page would show one mode while the manager holds another.
            appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "Dial Mode", "MicrosoftDial", "", 1);
        }
        #endregion

        #region Change Page Ui Language And String Map Function
        /// <summary>
        /// SetLanguageDictionary runs first. SetComboBoxLanguage then reads item labels from
        /// DeviceStatus.DeviceLanguageDictionary and builds fresh items, all enabled.
        /// SyncComboBoxShortcutStatusBySeries must come after the rebuild, because it edits those
        /// new items. This path bypasses the serial cache, so the enable states are reapplied even
        /// when the monitor has not changed.
        /// </summary>
        public void SetLanguageAndStringUI()
        {
            //update page language
            currentLanguageCode = DeviceStatus.DeviceLanguageCode;
            SetLanguageDictionary();
            SetComboBoxLanguage();
            SyncComboBoxShortcutStatusBySeries(DeviceStatus.Series);
        }
        #endregion

        #region Change Page Ui Theme
        /// <summary>
        /// Applies colours and images for the current DeviceStatus.DeviceTheme. The three branches
        /// set the same controls with theme-specific values. Each branch loads images from its own
        /// UIContent folder (ROG, STD or ProArt) using the same file names, so a new image must be
        /// added to all three folders and all three branches. A theme outside the three changes no
        /// colours or images, but the icon refresh at the end still runs.
        /// </summary>
        public void SetThemeStyle()
        {
            // The theme is recorded before any control changes, even when no branch below matches
            // it.
            currentPageTheme = DeviceStatus.DeviceTheme;
            //Active page window Theme color
            if (DeviceStatus.DeviceTheme == ThemeStyle.ROG)
            {
                OSDShortcutCombo1.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                OSDShortcutCombo1.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                OSDShortcutCombo2.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                OSDShortcutCombo2.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));

                // These radio colours match the enabled colours in SetRadioButtonEnableStatus.
                // They are set here regardless of IsEnabled; the grey disabled colour comes only
                // from SetRadioButtonEnableStatus.
                OSDControlGridRB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                BriveriaDialGridRB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                SurfaceDialGridRB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));

                // Accent colour for the section titles in this theme. Standard and ProArt put
                // their own accents in the same slots.
                OSDShortcut1.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF0050"));
                OSDShortcut2.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF0050"));
                Vibration.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF0050"));
                DownloadTitle.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF0050"));

                // ROG gives the description texts #EBEBEB. Standard uses #000000 for the same four
                // texts.
                DialDescripteText1.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EBEBEB"));
                DialDescripteText2.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EBEBEB"));
                DialGrayDescripteText1.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EBEBEB"));
                DialGrayDescripteText2.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EBEBEB"));
                DownloadTitleText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF0050"));
                DownloadDescripteText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EBEBEB"));

                // Opacity is set to 1 in each of the three branches.
                OSDControlGrayImageGrid.Opacity = 1;

                string imagePath = @"pack://application:,,,/UIContent/ROG/Dail_Normal3x.png";
                BitmapImage DailImage = new BitmapImage();
                DailImage.BeginInit();
                DailImage.UriSource = new Uri(imagePath, UriKind.Absolute);
                DailImage.EndInit();
                // The local variable is reused for every image. Each reuse assigns a new
                // BitmapImage, so Sources already set keep their own image.
                DialImage.Source = DailImage;

                // QuickfitImage receives the "Dial Vibration.png" file, whose name contains a
                // space.
                imagePath = @"pack://application:,,,/UIContent/ROG/Dial Vibration.png";
                DailImage = new BitmapImage();
                DailImage.BeginInit();
                DailImage.UriSource = new Uri(imagePath, UriKind.Absolute);
                DailImage.EndInit();
                QuickfitImage.Source = DailImage;

                imagePath = @"pack://application:,,,/UIContent/ROG/exit3x_n.png";
                DailImage = new BitmapImage();
                DailImage.BeginInit();
                DailImage.UriSource = new Uri(imagePath, UriKind.Absolute);
                DailImage.EndInit();
                ExitImage.Source = DailImage;

                // One BitmapImage is shared by four Image controls: the two hover backgrounds that
                // the combo mouse handlers show and hide, and Shortcut1BackgroundMainPA and
                // Shortcut2BackgroundMainPA.
                imagePath = @"pack://application:,,,/UIContent/ROG/Shortcut2Background.png";
                DailImage = new BitmapImage();
                DailImage.BeginInit();
                DailImage.UriSource = new Uri(imagePath, UriKind.Absolute);
                DailImage.EndInit();
                Shortcut1Background.Source = DailImage;
                Shortcut2Background.Source = DailImage;
                Shortcut1BackgroundMainPA.Source = DailImage;
                Shortcut2BackgroundMainPA.Source = DailImage;

                // The gray dial image is shared by the BRIVERIADialGrid and SurfaceDialGrid
                // panels.
                imagePath = @"pack://application:,,,/UIContent/ROG/OtherDial.png";
                DailImage = new BitmapImage();
                DailImage.BeginInit();
                DailImage.UriSource = new Uri(imagePath, UriKind.Absolute);
                DailImage.EndInit();
                DialGrayImage.Source = DailImage;
                SurfaceDialGrayImage.Source = DailImage;
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
            {
                // Standard uses black text on the white combo background and #006CE1 as its accent
                // colour.
                OSDShortcutCombo1.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                OSDShortcutCombo1.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                OSDShortcutCombo2.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                OSDShortcutCombo2.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));

                // Black radio text, matching the Standard enabled colour in
                // SetRadioButtonEnableStatus.
                OSDControlGridRB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                BriveriaDialGridRB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                SurfaceDialGridRB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));

                OSDShortcut1.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#006CE1"));
                OSDShortcut2.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#006CE1"));
                Vibration.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#006CE1"));
                DownloadTitle.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#006CE1"));

                // Unlike the ROG and ProArt branches, Standard draws the description texts in
                // black.
                DialDescripteText1.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                DialDescripteText2.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                DialGrayDescripteText1.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                DialGrayDescripteText2.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                DownloadTitleText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#006CE1"));
                DownloadDescripteText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));

                OSDControlGrayImageGrid.Opacity = 1;

                // Images come from the STD folder, with the same file names the ROG branch uses.
                string imagePath = @"pack://application:,,,/UIContent/STD/Dail_Normal3x.png";
                BitmapImage DailImage = new BitmapImage();
                DailImage.BeginInit();
                DailImage.UriSource = new Uri(imagePath, UriKind.Absolute);
                DailImage.EndInit();
                DialImage.Source = DailImage;

                imagePath = @"pack://application:,,,/UIContent/STD/Dial Vibration.png";
                DailImage = new BitmapImage();
                DailImage.BeginInit();
                DailImage.UriSource = new Uri(imagePath, UriKind.Absolute);
                DailImage.EndInit();
                QuickfitImage.Source = DailImage;

                imagePath = @"pack://application:,,,/UIContent/STD/exit3x_n.png";
                DailImage = new BitmapImage();
                DailImage.BeginInit();
                DailImage.UriSource = new Uri(imagePath, UriKind.Absolute);
                DailImage.EndInit();
                ExitImage.Source = DailImage;

                imagePath = @"pack://application:,,,/UIContent/STD/Shortcut2Background.png";
                DailImage = new BitmapImage();
                DailImage.BeginInit();
                DailImage.UriSource = new Uri(imagePath, UriKind.Absolute);
                DailImage.EndInit();
                // The same four background controls share one STD image, as in the ROG branch.
                Shortcut1Background.Source = DailImage;
                Shortcut2Background.Source = DailImage;
                Shortcut1BackgroundMainPA.Source = DailImage;
                Shortcut2BackgroundMainPA.Source = DailImage;

                imagePath = @"pack://application:,,,/UIContent/STD/OtherDial.png";
                DailImage = new BitmapImage();
                DailImage.BeginInit();
                DailImage.UriSource = new Uri(imagePath, UriKind.Absolute);
                DailImage.EndInit();
                // The gray dial image is again shared by the two non-selected dial panels.
                DialGrayImage.Source = DailImage;
                SurfaceDialGrayImage.Source = DailImage;
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
            {
                // ProArt combos get #ebebeb text on a #ffffff background, with #CDAC83 as the
                // accent colour.
                OSDShortcutCombo1.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ebebeb"));
                OSDShortcutCombo1.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                OSDShortcutCombo2.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ebebeb"));
                OSDShortcutCombo2.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));

                // White radio text, matching the ProArt enabled colour in
                // SetRadioButtonEnableStatus.
                OSDControlGridRB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                BriveriaDialGridRB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                SurfaceDialGridRB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));

                OSDShortcut1.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#CDAC83"));
                OSDShortcut2.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#CDAC83"));
                Vibration.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#CDAC83"));
                DownloadTitle.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#CDAC83"));

                DialDescripteText1.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EBEBEB"));
                DialDescripteText2.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EBEBEB"));
                DialGrayDescripteText1.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EBEBEB"));
                DialGrayDescripteText2.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EBEBEB"));
                DownloadTitleText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#CDAC83"));
                DownloadDescripteText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EBEBEB"));

                OSDControlGrayImageGrid.Opacity = 1;

                // Images come from the ProArt folder and are loaded the same way as in the other
                // two branches.
                string imagePath = @"pack://application:,,,/UIContent/ProArt/Dail_Normal3x.png";
                BitmapImage DailImage = new BitmapImage();
                DailImage.BeginInit();
                DailImage.UriSource = new Uri(imagePath, UriKind.Absolute);
                DailImage.EndInit();
                DialImage.Source = DailImage;

                imagePath = @"pack://application:,,,/UIContent/ProArt/Dial Vibration.png";
                DailImage = new BitmapImage();
                DailImage.BeginInit();
                DailImage.UriSource = new Uri(imagePath, UriKind.Absolute);
                DailImage.EndInit();
                QuickfitImage.Source = DailImage;

                imagePath = @"pack://application:,,,/UIContent/ProArt/exit3x_n.png";
                DailImage = new BitmapImage();
                DailImage.BeginInit();
                DailImage.UriSource = new Uri(imagePath, UriKind.Absolute);
                DailImage.EndInit();
                ExitImage.Source = DailImage;

                imagePath = @"pack://application:,,,/UIContent/ProArt/Shortcut2Background.png";
                DailImage = new BitmapImage();
                DailImage.BeginInit();
                DailImage.UriSource = new Uri(imagePath, UriKind.Absolute);
                DailImage.EndInit();
                Shortcut1Background.Source = DailImage;
                Shortcut2Background.Source = DailImage;
                Shortcut1BackgroundMainPA.Source = DailImage;
                Shortcut2BackgroundMainPA.Source = DailImage;

                imagePath = @"pack://application:,,,/UIContent/ProArt/OtherDial.png";
                DailImage = new BitmapImage();
                DailImage.BeginInit();
                DailImage.UriSource = new Uri(imagePath, UriKind.Absolute);
                DailImage.EndInit();
                // Both gray dial Image controls share the ProArt OtherDial image.
                DialGrayImage.Source = DailImage;
                SurfaceDialGrayImage.Source = DailImage;
            }

            // Runs after the theme branch so the selected-shortcut icons reload from the new
            // theme's folder. As a side effect, ShortcutValue1 and ShortcutValue2 are reassigned
            // from the current selections. While mainWindow.IsLoadAndSet is true, an OSDShortcut
            // count is also sent for each combo.
            SetComboBoxIconStyle(OSDShortcutCombo1, DeviceStatus.Series);
            SetComboBoxIconStyle(OSDShortcutCombo2, DeviceStatus.Series);
        }
        #endregion

        /// <summary>
        /// Set language for each combobox item
        /// </summary>
        private void SetComboBoxLanguage()
        {
            // Rebuilds both combos' items from the label list for DeviceStatus.Series while
            // keeping their selected positions. The old SelectedIndex values are read before
            // ItemsSource is replaced and reapplied right after each swap, so the same position is
            // selected in the new list even when the labels change language.
            IList<string> _OSDShortcutComboItems = new List<string>();
            int selectedIndexCombo1 = OSDShortcutCombo1.SelectedIndex;
            int selectedIndexCombo2 = OSDShortcutCombo2.SelectedIndex;

            // If Series matches none of the four lines, the list stays empty and both combos end
            // up with no items. SyncComboBoxShortcutStatusBySeries then stops at its empty check.
            if (DeviceStatus.Series == ProductLine.Gaming)
            {
                _OSDShortcutComboItems = GetGamingSeriesItemSource();
            }
            else if (DeviceStatus.Series == ProductLine.ProArt)
            {
                _OSDShortcutComboItems = GetProArtSeriesItemSource();
            }
            else if (DeviceStatus.Series == ProductLine.MainStream)
            {
                _OSDShortcutComboItems = GetMainStreamSeriesItemSource();
            }
            else if (DeviceStatus.Series == ProductLine.Portable)
            {
                _OSDShortcutComboItems = GetPortableSeriesItemSource();
            }

            // 這裡要注意不能共用，因為共用會導致一個combobox影響到另外一個
            List<ComboBoxItem> itemsCombo1 = new List<ComboBoxItem>();
            // Each new item starts enabled. Per-series disabling is applied only by
            // SyncComboBoxShortcutStatusBySeries, which SyncComboBoxShortcutStatus runs only when
            // the monitor serial differs from the cached one, and SetLanguageAndStringUI runs
            // after each rebuild.
            foreach (string input in _OSDShortcutComboItems)
            {
                // A ComboBoxItem is a UI element that can have only one parent, which is why each
                // combo gets its own items built from the same labels. Each label becomes exactly
                // one item per combo, in list order, so item positions equal label positions.
                itemsCombo1.Add( 
                    new ComboBoxItem
                    {
                        Content = input,
                        IsEnabled = true
                    }
                );
            }

            // Second set of items from the same labels, in the same order, so index i means the
            // same shortcut in both combos.
            List<ComboBoxItem> itemsCombo2 = new List<ComboBoxItem>();
            foreach (string input in _OSDShortcutComboItems)
            {
                itemsCombo2.Add(
                    new ComboBoxItem
                    {
                        Content = input,
                        IsEnabled = true
                    }
                );
            }

            // ItemsSource receives a plain List that is never edited afterwards. Later changes go
            // through the items themselves, such as IsEnabled, not through the list.
            OSDShortcutCombo1.ItemsSource = itemsCombo1;
            OSDShortcutCombo1.SelectedIndex = selectedIndexCombo1;
            OSDShortcutCombo2.ItemsSource = itemsCombo2;
            OSDShortcutCombo2.SelectedIndex = selectedIndexCombo2;
        }

        /// <summary>
        /// Returns the 14 ProArt labels in the order used by the ProArt command list and both
        /// ProArt index switches. Literal labels are added as written. The others are looked up by
        /// key in DeviceStatus.DeviceLanguageDictionary, and "as string" yields null for a value of
        /// another type, which is then added as an item with null content.
        /// </summary>
        private IList<string> GetProArtSeriesItemSource()
        {
            string com = null;
            List<string> addstringlist = new List<string>();
            addstringlist.Clear();
            // Index 0 is a literal label and maps to ProArt_Preset.
            addstringlist.Add("ProArt Preset");

            com = DeviceStatus.DeviceLanguageDictionary["Brightness_String"] as string;
            addstringlist.Add(com);
            com = DeviceStatus.DeviceLanguageDictionary["Contrast_String"] as string;
            addstringlist.Add(com);
            com = DeviceStatus.DeviceLanguageDictionary["BLF_String"] as string;
            addstringlist.Add(com);
            com = DeviceStatus.DeviceLanguageDictionary["ColorTemp_String"] as string;
            addstringlist.Add(com);
            com = DeviceStatus.DeviceLanguageDictionary["PowerSettings_String"] as string;
            addstringlist.Add(com);

            // Positions 6 to 8 are the three user-mode entries. Index 8 is the item the ProArt
            // override ties to DisplayVariables.IsProArtWithoutVSeries.
            com = DeviceStatus.DeviceLanguageDictionary["User1Mode_String"] as string;
            addstringlist.Add(com);
            com = DeviceStatus.DeviceLanguageDictionary["User2Mode_String"] as string;
            addstringlist.Add(com);
            com = DeviceStatus.DeviceLanguageDictionary["User3Mode_String"] as string;
            addstringlist.Add(com);
            com = DeviceStatus.DeviceLanguageDictionary["Volume_String"] as string;
            addstringlist.Add(com);
            // HDR sits at index 10, after Volume at 9. The PIP/PBP literal closes the list at
            // index 13, matching ProArt_PIP.
            addstringlist.Add("HDR");

            com = DeviceStatus.DeviceLanguageDictionary["InputSelect_String"] as string;
            addstringlist.Add(com);
            // MotionSync_String supplies index 12, the item the ProArt override disables.
            com = DeviceStatus.DeviceLanguageDictionary["MotionSync_String"] as string;
            addstringlist.Add(com);
            addstringlist.Add("PIP/PBP");
            return addstringlist;
        }

        /// <summary>
        /// Returns the 17 Gaming labels. Positions 0 to 16 map to Gaming_GameVisual through
        /// Gaming_CustomizedSettings2 in GetGamingShortcutSelectedIndex and
        /// SetGamingComboBoxIconStyle.
        /// </summary>
        private IList<string> GetGamingSeriesItemSource()
        {
            string com = null;
            List<string> addstringlist = new List<string>();
            addstringlist.Clear();
            // GameVisual and GamePlus are untranslated literals at indices 0 and 1.
            addstringlist.Add("GameVisual");
            addstringlist.Add("GamePlus");

            com = DeviceStatus.DeviceLanguageDictionary["Brightness_String"] as string;
            addstringlist.Add(com);
            com = DeviceStatus.DeviceLanguageDictionary["Contrast_String"] as string;
            addstringlist.Add(com);
            com = DeviceStatus.DeviceLanguageDictionary["ShadowBoost_String"] as string;
            addstringlist.Add(com);
            com = DeviceStatus.DeviceLanguageDictionary["BLF_String"] as string;
            addstringlist.Add(com);
            com = DeviceStatus.DeviceLanguageDictionary["ColorTemp_String"] as string;
            addstringlist.Add(com);
            com = DeviceStatus.DeviceLanguageDictionary["Volume_String"] as string;
            addstringlist.Add(com);
            // The InputRange_String entry sits at index 8, which both Gaming switches treat as
            // Gaming_InputSelect.
            com = DeviceStatus.DeviceLanguageDictionary["InputRange_String"] as string;
            addstringlist.Add(com);
            // Every label from index 9 to 16 is a literal, so these stay untranslated when the
            // language changes.
            addstringlist.Add("HDR");
            addstringlist.Add("Mute");
            addstringlist.Add("KVM");
            addstringlist.Add("Smart KVM");
            addstringlist.Add("Frame Rate Boost");
            addstringlist.Add("Pixel Cleaning");
            addstringlist.Add("Customized Settings-1");
            addstringlist.Add("Customized Settings-2");
            return addstringlist;
        }

        /// <summary>
        /// Returns the 11 MainStream labels. Index 5 comes from InputRange_String and maps to
        /// MainStream_InputSelect. Index 6 comes from PowerSettings_String and maps to
        /// MainStream_PowerSaving. ProArt places its power settings entry at index 5 instead, so
        /// the two series' indices cannot be mixed.
        /// </summary>
        private IList<string> GetMainStreamSeriesItemSource()
        {
            string com = null;
            List<string> addstringlist = new List<string>();
            addstringlist.Clear();
            // Splendid is an untranslated literal at index 0.
            addstringlist.Add("Splendid");

            com = DeviceStatus.DeviceLanguageDictionary["Brightness_String"] as string;
            addstringlist.Add(com);
            com = DeviceStatus.DeviceLanguageDictionary["Contrast_String"] as string;
            addstringlist.Add(com);
            com = DeviceStatus.DeviceLanguageDictionary["BLF_String"] as string;
            addstringlist.Add(com);
            com = DeviceStatus.DeviceLanguageDictionary["ColorTemp_String"] as string;
            addstringlist.Add(com);
            com = DeviceStatus.DeviceLanguageDictionary["InputRange_String"] as string;
            addstringlist.Add(com);
            com = DeviceStatus.DeviceLanguageDictionary["PowerSettings_String"] as string;
            addstringlist.Add(com);
            com = DeviceStatus.DeviceLanguageDictionary["Volume_String"] as string;
            addstringlist.Add(com);

            // Indices 8 to 10 are untranslated literals and map to MainStream_QuickFit,
            // MainStream_RestReminder and MainStream_ColorAugmentation.
            addstringlist.Add("QuickFit");
            addstringlist.Add("Rest Reminder");
            addstringlist.Add("Color Augmentation");
            return addstringlist;
        }

        /// <summary>
        /// Returns the 9 Portable labels. The first six match MainStream, but MainStream's power
        /// settings entry is absent, so Volume moves from index 7 to index 6. The two literal
        /// entries take indices 7 and 8.
        /// </summary>
        private IList<string> GetPortableSeriesItemSource()
        {
            string com = null;
            List<string> addstringlist = new List<string>();
            addstringlist.Clear();
            addstringlist.Add("Splendid");

            com = DeviceStatus.DeviceLanguageDictionary["Brightness_String"] as string;
            addstringlist.Add(com);
            com = DeviceStatus.DeviceLanguageDictionary["Contrast_String"] as string;
            addstringlist.Add(com);
            com = DeviceStatus.DeviceLanguageDictionary["BLF_String"] as string;
            addstringlist.Add(com);
            com = DeviceStatus.DeviceLanguageDictionary["ColorTemp_String"] as string;
            addstringlist.Add(com);
            com = DeviceStatus.DeviceLanguageDictionary["InputRange_String"] as string;
            addstringlist.Add(com);
            com = DeviceStatus.DeviceLanguageDictionary["Volume_String"] as string;
            addstringlist.Add(com);

            // Indices 7 and 8 map to Portable_AutoRotate and Portable_DisplaySettings.
            addstringlist.Add("OSD Auto Rotation");
            addstringlist.Add("Display Settings");
            return addstringlist;
        }

        #region ComboBox Selected and Mouse events
        /// <summary>
        /// Set ComboBox1 selection icon style
        /// </summary>
        /// <param name="sender">[ComboBox] object</param>
        private void OSDShortcutCombo1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Any SelectedIndex change, whether from the user or from SyncShortcutSettings, routes
            // through here. The manager's ShortcutValue1 therefore follows the combo's selection,
            // not only clicks.
            SetComboBoxIconStyle(OSDShortcutCombo1, DeviceStatus.Series);
        }

        /// <summary>
        /// Show shortcut1 background
        /// </summary>
        /// <param name="sender">[ComboBox] object</param>
        private void OSDShortcutCombo1_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hover highlight: shown on mouse enter and hidden on leave, using the image
            // SetThemeStyle assigned. Hidden keeps the layout in place.
            Shortcut1Background.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Hidden shortcut1 background
        /// </summary>
        /// <param name="sender">[ComboBox] object</param>
        private void OSDShortcutCombo1_MouseLeave(object sender, MouseEventArgs e)
        {
            // Paired with the enter handler. No other code in this class changes this background's
            // visibility.
            Shortcut1Background.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Set ComboBox2 selection icon style
        /// </summary>
        /// <param name="sender">[ComboBox] object</param>
        private void OSDShortcutCombo2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Mirror of the combo 1 handler. It updates ShortcutValue2 and the second set of icon
            // controls.
            SetComboBoxIconStyle(OSDShortcutCombo2, DeviceStatus.Series);
        }

        /// <summary>
        /// Show shortcut2 background
        /// </summary>
        /// <param name="sender">[ComboBox] object</param>
        private void OSDShortcutCombo2_MouseEnter(object sender, MouseEventArgs e)
        {
            // Same hover behaviour for the second combo's background.
            Shortcut2Background.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Hidden shortcut2 background
        /// </summary>
        /// <param name="sender">[ComboBox] object</param>
        private void OSDShortcutCombo2_MouseLeave(object sender, MouseEventArgs e)
        {
            // Paired with the enter handler above.
            Shortcut2Background.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Set ComboBox selection icon style
        /// </summary>
        /// <param name="comboBox">[ComboBox] object</param>
        /// <param name="productLine">Product Series</param>
        private void SetComboBoxIconStyle(ComboBox comboBox, ProductLine productLine)
        {
            // The series is written into the static OSDControlManager.CurrentProductLine before
            // dispatching, so that shared value follows the most recent icon refresh from any
            // page. An unmatched series changes nothing else: no shortcut value, no icon and no
            // count.
            OSDControlManager.CurrentProductLine = productLine;

            if (productLine == ProductLine.Gaming)
            {
                // The theme is read from DeviceStatus at this point rather than passed in, so the
                // icon reflects the current device theme even before SetThemeStyle has recorded
                // it.
                SetGamingComboBoxIconStyle(comboBox, DeviceStatus.DeviceTheme);
            }
            else if (productLine == ProductLine.ProArt)
            {
                SetProArtComboBoxIconStyle(comboBox, DeviceStatus.DeviceTheme);
            }
            else if (productLine == ProductLine.MainStream)
            {
                SetMainStreamComboBoxIconStyle(comboBox, DeviceStatus.DeviceTheme);
            }
            else if (productLine == ProductLine.Portable)
            {
                SetPortableComboBoxIconStyle(comboBox, DeviceStatus.DeviceTheme);
            }
        }

        /// <summary>
        /// Set comboBox ProArt series item Icon by Selected Index and Theme style
        /// </summary>
        /// <param name="comboBox">Combo Box on UI</param>
        /// <param name="style">Theme Style</param>
        private void SetProArtComboBoxIconStyle(ComboBox comboBox, ThemeStyle style)
        {
            // For the selected index, this sets the matching ProArt ShortcutType on the manager
            // slot owned by this combo, picks that icon from the theme's folder, and sends a count
            // while mainWindow.IsLoadAndSet is true. The starting path is the ROG preset icon. It
            // remains in use when no case matches, for example SelectedIndex -1 with nothing
            // selected; in that case neither ShortcutValue changes and no count is sent. It also
            // remains when the theme is none of the three.
            string imagePath = @"pack://application:,,,/UIContent/ROG/ProArtPreset.png";

            // Case numbers are positions in GetProArtSeriesItemSource. They must stay the inverse
            // of GetProArtShortcutSelectedIndex, which maps types back to these positions.
            switch (comboBox.SelectedIndex)
            {
                case 0:
                    // The combo is identified by reference: ShortcutValue1 belongs to
                    // OSDShortcutCombo1 and ShortcutValue2 to OSDShortcutCombo2. Any other
                    // ComboBox changes neither value but still has its icon path chosen.
                    if (comboBox == OSDShortcutCombo1)
                    {
                        // The manager is updated before the icon is loaded at the end, so the
                        // assignment stands even if building the image throws.
                        osdControlManager.ShortcutValue1 = OSDControlManager.ShortcutType.ProArt_Preset;
                    }
                    else if (comboBox == OSDShortcutCombo2)
                    {
                        osdControlManager.ShortcutValue2 = OSDControlManager.ShortcutType.ProArt_Preset;
                    }

                    // The theme chooses only the folder; the file name is the same across the
                    // three themes.
                    if (style == ThemeStyle.ROG)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ROG/ProArtPreset.png";
                    }
                    else if (style == ThemeStyle.Standard)
                    {
                        imagePath = @"pack://application:,,,/UIContent/STD/ProArtPreset.png";
                    }
                    else if (style == ThemeStyle.ProArt)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ProArt/ProArtPreset.png";
                    }

                    // Counts are gated on mainWindow.IsLoadAndSet. Selections applied while it is
                    // false still update the manager and icon, but produce no usage count.
                    if (mainWindow.IsLoadAndSet)
                    {
                        appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OSDShortcut", "PresetMode", "", 1);
                    }
                    break;
                case 1:
                    if (comboBox == OSDShortcutCombo1)
                    {
                        osdControlManager.ShortcutValue1 = OSDControlManager.ShortcutType.ProArt_Brightness;
                    }
                    else if (comboBox == OSDShortcutCombo2)
                    {
                        osdControlManager.ShortcutValue2 = OSDControlManager.ShortcutType.ProArt_Brightness;
                    }

                    if (style == ThemeStyle.ROG)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ROG/brightness.png";
                    }
                    else if (style == ThemeStyle.Standard)
                    {
                        imagePath = @"pack://application:,,,/UIContent/STD/brightness.png";
                    }
                    else if (style == ThemeStyle.ProArt)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ProArt/brightness.png";
                    }

                    if (mainWindow.IsLoadAndSet)
                    {
                        appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OSDShortcut", "Brightness", "", 1);
                    }
                    break;
                case 2:
                    if (comboBox == OSDShortcutCombo1)
                    {
                        osdControlManager.ShortcutValue1 = OSDControlManager.ShortcutType.ProArt_Contrast;
                    }
                    else if (comboBox == OSDShortcutCombo2)
                    {
                        osdControlManager.ShortcutValue2 = OSDControlManager.ShortcutType.ProArt_Contrast;
                    }

                    if (style == ThemeStyle.ROG)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ROG/contrast.png";
                    }
                    else if (style == ThemeStyle.Standard)
                    {
                        imagePath = @"pack://application:,,,/UIContent/STD/contrast.png";
                    }
                    else if (style == ThemeStyle.ProArt)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ProArt/contrast.png";
                    }

                    if (mainWindow.IsLoadAndSet)
                    {
                        appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OSDShortcut", "Contrast", "", 1);
                    }
                    break;
                case 3:
                    if (comboBox == OSDShortcutCombo1)
                    {
                        osdControlManager.ShortcutValue1 = OSDControlManager.ShortcutType.ProArt_BlueLightFilter;
                    }
                    else if (comboBox == OSDShortcutCombo2)
                    {
                        osdControlManager.ShortcutValue2 = OSDControlManager.ShortcutType.ProArt_BlueLightFilter;
                    }

                    if (style == ThemeStyle.ROG)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ROG/BlueLightFilter.png";
                    }
                    else if (style == ThemeStyle.Standard)
                    {
                        imagePath = @"pack://application:,,,/UIContent/STD/BlueLightFilter.png";
                    }
                    else if (style == ThemeStyle.ProArt)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ProArt/BlueLightFilter.png";
                    }

                    if (mainWindow.IsLoadAndSet)
                    {
                        appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OSDShortcut", "BlueLightFilter", "", 1);
                    }
                    break;
                case 4:
                    if (comboBox == OSDShortcutCombo1)
                    {
                        osdControlManager.ShortcutValue1 = OSDControlManager.ShortcutType.ProArt_ColorTemp;
                    }
                    else if (comboBox == OSDShortcutCombo2)
                    {
                        osdControlManager.ShortcutValue2 = OSDControlManager.ShortcutType.ProArt_ColorTemp;
                    }

                    if (style == ThemeStyle.ROG)
                    {
                        // The colour-temperature icon file is named ColotTemp.png in all three
                        // folders, and the paths must use that name.
                        imagePath = @"pack://application:,,,/UIContent/ROG/ColotTemp.png";
                    }
                    else if (style == ThemeStyle.Standard)
                    {
                        imagePath = @"pack://application:,,,/UIContent/STD/ColotTemp.png";
                    }
                    else if (style == ThemeStyle.ProArt)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ProArt/ColotTemp.png";
                    }

                    if (mainWindow.IsLoadAndSet)
                    {
                        appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OSDShortcut", "ColorTemp", "", 1);
                    }
                    break;
                // Index 5 is the power settings label and maps to ProArt_PowerSaving, shown with
                // EnergySaving.png.
                case 5:
                    if (comboBox == OSDShortcutCombo1)
                    {
                        osdControlManager.ShortcutValue1 = OSDControlManager.ShortcutType.ProArt_PowerSaving;
                    }
                    else if (comboBox == OSDShortcutCombo2)
                    {
                        osdControlManager.ShortcutValue2 = OSDControlManager.ShortcutType.ProArt_PowerSaving;
                    }

                    if (style == ThemeStyle.ROG)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ROG/EnergySaving.png";
                    }
                    else if (style == ThemeStyle.Standard)
                    {
                        imagePath = @"pack://application:,,,/UIContent/STD/EnergySaving.png";
                    }
                    else if (style == ThemeStyle.ProArt)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ProArt/EnergySaving.png";
                    }

                    if (mainWindow.IsLoadAndSet)
                    {
                        appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OSDShortcut", "PowerSaving", "", 1);
                    }
                    break;
                // Indices 6 to 8 map to the three ProArt user modes, each with its own UserMode
                // image.
                case 6:
                    if (comboBox == OSDShortcutCombo1)
                    {
                        osdControlManager.ShortcutValue1 = OSDControlManager.ShortcutType.ProArt_UserMode1;
                    }
                    else if (comboBox == OSDShortcutCombo2)
                    {
                        osdControlManager.ShortcutValue2 = OSDControlManager.ShortcutType.ProArt_UserMode1;
                    }

                    if (style == ThemeStyle.ROG)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ROG/UserMode1.png";
                    }
                    else if (style == ThemeStyle.Standard)
                    {
                        imagePath = @"pack://application:,,,/UIContent/STD/UserMode1.png";
                    }
                    else if (style == ThemeStyle.ProArt)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ProArt/UserMode1.png";
                    }

                    if (mainWindow.IsLoadAndSet)
                    {
                        appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OSDShortcut", "UserMode1", "", 1);
                    }
                    break;
                case 7:
                    if (comboBox == OSDShortcutCombo1)
                    {
                        osdControlManager.ShortcutValue1 = OSDControlManager.ShortcutType.ProArt_UserMode2;
                    }
                    else if (comboBox == OSDShortcutCombo2)
                    {
                        osdControlManager.ShortcutValue2 = OSDControlManager.ShortcutType.ProArt_UserMode2;
                    }

                    if (style == ThemeStyle.ROG)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ROG/UserMode2.png";
                    }
                    else if (style == ThemeStyle.Standard)
                    {
                        imagePath = @"pack://application:,,,/UIContent/STD/UserMode2.png";
                    }
                    else if (style == ThemeStyle.ProArt)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ProArt/UserMode2.png";
                    }

                    if (mainWindow.IsLoadAndSet)
                    {
                        appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OSDShortcut", "UserMode2", "", 1);
                    }
                    break;
                case 8:
                    if (comboBox == OSDShortcutCombo1)
                    {
                        osdControlManager.ShortcutValue1 = OSDControlManager.ShortcutType.ProArt_UserMode3;
                    }
                    else if (comboBox == OSDShortcutCombo2)
                    {
                        osdControlManager.ShortcutValue2 = OSDControlManager.ShortcutType.ProArt_UserMode3;
                    }

                    if (style == ThemeStyle.ROG)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ROG/UserMode3.png";
                    }
                    else if (style == ThemeStyle.Standard)
                    {
                        imagePath = @"pack://application:,,,/UIContent/STD/UserMode3.png";
                    }
                    else if (style == ThemeStyle.ProArt)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ProArt/UserMode3.png";
                    }

                    if (mainWindow.IsLoadAndSet)
                    {
                        appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OSDShortcut", "UserMode3", "", 1);
                    }
                    break;
                case 9:
                    if (comboBox == OSDShortcutCombo1)
                    {
                        osdControlManager.ShortcutValue1 = OSDControlManager.ShortcutType.ProArt_Volume;
                    }
                    else if (comboBox == OSDShortcutCombo2)
                    {
                        osdControlManager.ShortcutValue2 = OSDControlManager.ShortcutType.ProArt_Volume;
                    }

                    if (style == ThemeStyle.ROG)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ROG/Volume.png";
                    }
                    else if (style == ThemeStyle.Standard)
                    {
                        imagePath = @"pack://application:,,,/UIContent/STD/Volume.png";
                    }
                    else if (style == ThemeStyle.ProArt)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ProArt/Volume.png";
                    }

                    if (mainWindow.IsLoadAndSet)
                    {
                        appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OSDShortcut", "Volume", "", 1);
                    }
                    break;
                // Index 10 maps to ProArt_HDR and HDR.png.
                case 10:
                    if (comboBox == OSDShortcutCombo1)
                    {
                        osdControlManager.ShortcutValue1 = OSDControlManager.ShortcutType.ProArt_HDR;
                    }
                    else if (comboBox == OSDShortcutCombo2)
                    {
                        osdControlManager.ShortcutValue2 = OSDControlManager.ShortcutType.ProArt_HDR;
                    }

                    if (style == ThemeStyle.ROG)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ROG/HDR.png";
                    }
                    else if (style == ThemeStyle.Standard)
                    {
                        imagePath = @"pack://application:,,,/UIContent/STD/HDR.png";
                    }
                    else if (style == ThemeStyle.ProArt)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ProArt/HDR.png";
                    }

                    if (mainWindow.IsLoadAndSet)
                    {
                        appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OSDShortcut", "HDR", "", 1);
                    }
                    break;
                case 11:
                    if (comboBox == OSDShortcutCombo1)
                    {
                        osdControlManager.ShortcutValue1 = OSDControlManager.ShortcutType.ProArt_InputSelect;
                    }
                    else if (comboBox == OSDShortcutCombo2)
                    {
                        osdControlManager.ShortcutValue2 = OSDControlManager.ShortcutType.ProArt_InputSelect;
                    }

                    if (style == ThemeStyle.ROG)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ROG/InputSelect.png";
                    }
                    else if (style == ThemeStyle.Standard)
                    {
                        imagePath = @"pack://application:,,,/UIContent/STD/InputSelect.png";
                    }
                    else if (style == ThemeStyle.ProArt)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ProArt/InputSelect.png";
                    }

                    if (mainWindow.IsLoadAndSet)
                    {
                        appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OSDShortcut", "InputSelect", "", 1);
                    }
                    break;
                case 12:
                    if (comboBox == OSDShortcutCombo1)
                    {
                        osdControlManager.ShortcutValue1 = OSDControlManager.ShortcutType.ProArt_MotionSync;
                    }
                    else if (comboBox == OSDShortcutCombo2)
                    {
                        osdControlManager.ShortcutValue2 = OSDControlManager.ShortcutType.ProArt_MotionSync;
                    }

                    if (style == ThemeStyle.ROG)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ROG/MotionSync.png";
                    }
                    else if (style == ThemeStyle.Standard)
                    {
                        imagePath = @"pack://application:,,,/UIContent/STD/MotionSync.png";
                    }
                    else if (style == ThemeStyle.ProArt)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ProArt/MotionSync.png";
                    }

                    if (mainWindow.IsLoadAndSet)
                    {
                        appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OSDShortcut", "MotionSync", "", 1);
                    }
                    break;
                // Index 13 maps to ProArt_PIP, whose icon file is PBP.png.
                case 13:
                    if (comboBox == OSDShortcutCombo1)
                    {
                        osdControlManager.ShortcutValue1 = OSDControlManager.ShortcutType.ProArt_PIP;
                    }
                    else if (comboBox == OSDShortcutCombo2)
                    {
                        osdControlManager.ShortcutValue2 = OSDControlManager.ShortcutType.ProArt_PIP;
                    }

                    if (style == ThemeStyle.ROG)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ROG/PBP.png";
                    }
                    else if (style == ThemeStyle.Standard)
                    {
                        imagePath = @"pack://application:,,,/UIContent/STD/PBP.png";
                    }
                    else if (style == ThemeStyle.ProArt)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ProArt/PBP.png";
                    }

                    if (mainWindow.IsLoadAndSet)
                    {
                        appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OSDShortcut", "PIP", "", 1);
                    }
                    break;
            }

            // One BitmapImage is built after the switch from whatever path was chosen. It is
            // shared by the three icon controls of the combo that raised the change.
            BitmapImage ShortcutImage = new BitmapImage();
            ShortcutImage.BeginInit();
            ShortcutImage.UriSource = new Uri(imagePath, UriKind.Absolute);
            ShortcutImage.EndInit();

            // Combo 1's icon appears in Shortcut1Image, Shortcut1ImageDisable and
            // SurfaceDialShortcut1ImageDisable. Combo 2 has the matching set below, so the two
            // shortcuts never overwrite each other's icons.
            if (comboBox == OSDShortcutCombo1)
            {
                Shortcut1Image.Source = ShortcutImage;
                Shortcut1ImageDisable.Source = ShortcutImage;
                SurfaceDialShortcut1ImageDisable.Source = ShortcutImage;
            }
            else if (comboBox == OSDShortcutCombo2)
            {
                Shortcut2Image.Source = ShortcutImage;
                Shortcut2ImageDisable.Source = ShortcutImage;
                SurfaceDialShortcut2ImageDisable.Source = ShortcutImage;
            }
        }

        /// <summary>
        /// Set comboBox Gaming series item Icon by Selected Index and Theme style
        /// </summary>
        /// <param name="comboBox">Combo Box on UI</param>
        /// <param name="style">Theme Style</param>
        private void SetGamingComboBoxIconStyle(ComboBox comboBox, ThemeStyle style)
        {
            // Same structure as the ProArt routine, with 17 Gaming cases and *Shortcut.png file
            // names. The starting path is the ROG GameVisual icon, which is used when no case or
            // theme matches.
            string imagePath = @"pack://application:,,,/UIContent/ROG/GameVisualShortcut.png";

            // Index order follows GetGamingSeriesItemSource and must stay the inverse of
            // GetGamingShortcutSelectedIndex.
            switch (comboBox.SelectedIndex)
            {
                case 0:
                    if (comboBox == OSDShortcutCombo1)
                    {
                        osdControlManager.ShortcutValue1 = OSDControlManager.ShortcutType.Gaming_GameVisual;
                    }
                    else if (comboBox == OSDShortcutCombo2)
                    {
                        osdControlManager.ShortcutValue2 = OSDControlManager.ShortcutType.Gaming_GameVisual;
                    }

                    if (style == ThemeStyle.ROG)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ROG/GameVisualShortcut.png";
                    }
                    else if (style == ThemeStyle.Standard)
                    {
                        imagePath = @"pack://application:,,,/UIContent/STD/GameVisualShortcut.png";
                    }
                    else if (style == ThemeStyle.ProArt)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ProArt/GameVisualShortcut.png";
                    }

                    if (mainWindow.IsLoadAndSet)
                    {
                        appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OSDShortcut", "GameVisual", "", 1);
                    }
                    break;
                case 1:
                    if (comboBox == OSDShortcutCombo1)
                    {
                        osdControlManager.ShortcutValue1 = OSDControlManager.ShortcutType.Gaming_GamePlus;
                    }
                    else if (comboBox == OSDShortcutCombo2)
                    {
                        osdControlManager.ShortcutValue2 = OSDControlManager.ShortcutType.Gaming_GamePlus;
                    }

                    if (style == ThemeStyle.ROG)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ROG/GamePlusShortcut.png";
                    }
                    else if (style == ThemeStyle.Standard)
                    {
                        imagePath = @"pack://application:,,,/UIContent/STD/GamePlusShortcut.png";
                    }
                    else if (style == ThemeStyle.ProArt)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ProArt/GamePlusShortcut.png";
                    }

                    if (mainWindow.IsLoadAndSet)
                    {
                        appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OSDShortcut", "GamePlus", "", 1);
                    }
                    break;
                case 2:
                    if (comboBox == OSDShortcutCombo1)
                    {
                        osdControlManager.ShortcutValue1 = OSDControlManager.ShortcutType.Gaming_Brightness;
                    }
                    else if (comboBox == OSDShortcutCombo2)
                    {
                        osdControlManager.ShortcutValue2 = OSDControlManager.ShortcutType.Gaming_Brightness;
                    }

                    if (style == ThemeStyle.ROG)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ROG/BrightnessShortcut.png";
                    }
                    else if (style == ThemeStyle.Standard)
                    {
                        imagePath = @"pack://application:,,,/UIContent/STD/BrightnessShortcut.png";
                    }
                    else if (style == ThemeStyle.ProArt)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ProArt/BrightnessShortcut.png";
                    }

                    if (mainWindow.IsLoadAndSet)
                    {
                        appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OSDShortcut", "Brightness", "", 1);
                    }
                    break;
                case 3:
                    if (comboBox == OSDShortcutCombo1)
                    {
                        osdControlManager.ShortcutValue1 = OSDControlManager.ShortcutType.Gaming_Contrast;
                    }
                    else if (comboBox == OSDShortcutCombo2)
                    {
                        osdControlManager.ShortcutValue2 = OSDControlManager.ShortcutType.Gaming_Contrast;
                    }

                    if (style == ThemeStyle.ROG)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ROG/ContrastShortcut.png";
                    }
                    else if (style == ThemeStyle.Standard)
                    {
                        imagePath = @"pack://application:,,,/UIContent/STD/ContrastShortcut.png";
                    }
                    else if (style == ThemeStyle.ProArt)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ProArt/ContrastShortcut.png";
                    }

                    if (mainWindow.IsLoadAndSet)
                    {
                        appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OSDShortcut", "Contrast", "", 1);
                    }
                    break;
                case 4:
                    if (comboBox == OSDShortcutCombo1)
                    {
                        osdControlManager.ShortcutValue1 = OSDControlManager.ShortcutType.Gaming_ShadowBoost;
                    }
                    else if (comboBox == OSDShortcutCombo2)
                    {
                        osdControlManager.ShortcutValue2 = OSDControlManager.ShortcutType.Gaming_ShadowBoost;
                    }

                    if (style == ThemeStyle.ROG)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ROG/ShadowBoostShortcut.png";
                    }
                    else if (style == ThemeStyle.Standard)
                    {
                        imagePath = @"pack://application:,,,/UIContent/STD/ShadowBoostShortcut.png";
                    }
                    else if (style == ThemeStyle.ProArt)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ProArt/ShadowBoostShortcut.png";
                    }

                    if (mainWindow.IsLoadAndSet)
                    {
                        appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OSDShortcut", "ShadowBoost", "", 1);
                    }
                    break;
                case 5:
                    if (comboBox == OSDShortcutCombo1)
                    {
                        osdControlManager.ShortcutValue1 = OSDControlManager.ShortcutType.Gaming_BlueLightFilter;
                    }
                    else if (comboBox == OSDShortcutCombo2)
                    {
                        osdControlManager.ShortcutValue2 = OSDControlManager.ShortcutType.Gaming_BlueLightFilter;
                    }

                    if (style == ThemeStyle.ROG)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ROG/BlueLightFilterShortcut.png";
                    }
                    else if (style == ThemeStyle.Standard)
                    {
                        imagePath = @"pack://application:,,,/UIContent/STD/BlueLightFilterShortcut.png";
                    }
                    else if (style == ThemeStyle.ProArt)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ProArt/BlueLightFilterShortcut.png";
                    }

                    if (mainWindow.IsLoadAndSet)
                    {
                        appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OSDShortcut", "BlueLightFilter", "", 1);
                    }
                    break;
                case 6:
                    if (comboBox == OSDShortcutCombo1)
                    {
                        osdControlManager.ShortcutValue1 = OSDControlManager.ShortcutType.Gaming_ColorTemp;
                    }
                    else if (comboBox == OSDShortcutCombo2)
                    {
                        osdControlManager.ShortcutValue2 = OSDControlManager.ShortcutType.Gaming_ColorTemp;
                    }

                    if (style == ThemeStyle.ROG)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ROG/ColorTempShortcut.png";
                    }
                    else if (style == ThemeStyle.Standard)
                    {
                        imagePath = @"pack://application:,,,/UIContent/STD/ColorTempShortcut.png";
                    }
                    else if (style == ThemeStyle.ProArt)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ProArt/ColorTempShortcut.png";
                    }

                    if (mainWindow.IsLoadAndSet)
                    {
                        appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OSDShortcut", "ColorTemp", "", 1);
                    }
                    break;
                case 7:
                    if (comboBox == OSDShortcutCombo1)
                    {
                        osdControlManager.ShortcutValue1 = OSDControlManager.ShortcutType.Gaming_Volume;
                    }
                    else if (comboBox == OSDShortcutCombo2)
                    {
                        osdControlManager.ShortcutValue2 = OSDControlManager.ShortcutType.Gaming_Volume;
                    }

                    if (style == ThemeStyle.ROG)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ROG/VolumeShortcut.png";
                    }
                    else if (style == ThemeStyle.Standard)
                    {
                        imagePath = @"pack://application:,,,/UIContent/STD/VolumeShortcut.png";
                    }
                    else if (style == ThemeStyle.ProArt)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ProArt/VolumeShortcut.png";
                    }

                    if (mainWindow.IsLoadAndSet)
                    {
                        appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OSDShortcut", "Volume", "", 1);
                    }
                    break;
                // Index 8 is the InputRange_String label and sets Gaming_InputSelect with
                // InputSelectShortcut.png.
                case 8:
                    if (comboBox == OSDShortcutCombo1)
                    {
                        osdControlManager.ShortcutValue1 = OSDControlManager.ShortcutType.Gaming_InputSelect;
                    }
                    else if (comboBox == OSDShortcutCombo2)
                    {
                        osdControlManager.ShortcutValue2 = OSDControlManager.ShortcutType.Gaming_InputSelect;
                    }

                    if (style == ThemeStyle.ROG)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ROG/InputSelectShortcut.png";
                    }
                    else if (style == ThemeStyle.Standard)
                    {
                        imagePath = @"pack://application:,,,/UIContent/STD/InputSelectShortcut.png";
                    }
                    else if (style == ThemeStyle.ProArt)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ProArt/InputSelectShortcut.png";
                    }

                    if (mainWindow.IsLoadAndSet)
                    {
                        appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OSDShortcut", "InputSelect", "", 1);
                    }
                    break;
                case 9:
                    if (comboBox == OSDShortcutCombo1)
                    {
                        osdControlManager.ShortcutValue1 = OSDControlManager.ShortcutType.Gaming_HDR;
                    }
                    else if (comboBox == OSDShortcutCombo2)
                    {
                        osdControlManager.ShortcutValue2 = OSDControlManager.ShortcutType.Gaming_HDR;
                    }

                    if (style == ThemeStyle.ROG)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ROG/HDRShortcut.png";
                    }
                    else if (style == ThemeStyle.Standard)
                    {
                        imagePath = @"pack://application:,,,/UIContent/STD/HDRShortcut.png";
                    }
                    else if (style == ThemeStyle.ProArt)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ProArt/HDRShortcut.png";
                    }

                    if (mainWindow.IsLoadAndSet)
                    {
                        appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OSDShortcut", "HDR", "", 1);
                    }
                    break;
                // Indices 10 to 14 are the literal labels Mute, KVM, Smart KVM, Frame Rate Boost
                // and Pixel Cleaning, each with its own *Shortcut.png icon.
                case 10:
                    if (comboBox == OSDShortcutCombo1)
                    {
                        osdControlManager.ShortcutValue1 = OSDControlManager.ShortcutType.Gaming_Mute;
                    }
                    else if (comboBox == OSDShortcutCombo2)
                    {
                        osdControlManager.ShortcutValue2 = OSDControlManager.ShortcutType.Gaming_Mute;
                    }

                    if (style == ThemeStyle.ROG)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ROG/MuteShortcut.png";
                    }
                    else if (style == ThemeStyle.Standard)
                    {
                        imagePath = @"pack://application:,,,/UIContent/STD/MuteShortcut.png";
                    }
                    else if (style == ThemeStyle.ProArt)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ProArt/MuteShortcut.png";
                    }

                    if (mainWindow.IsLoadAndSet)
                    {
                        appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OSDShortcut", "Mute", "", 1);
                    }
                    break;
                case 11:
                    if (comboBox == OSDShortcutCombo1)
                    {
                        osdControlManager.ShortcutValue1 = OSDControlManager.ShortcutType.Gaming_KVM;
                    }
                    else if (comboBox == OSDShortcutCombo2)
                    {
                        osdControlManager.ShortcutValue2 = OSDControlManager.ShortcutType.Gaming_KVM;
                    }

                    if (style == ThemeStyle.ROG)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ROG/KVMShortcut.png";
                    }
                    else if (style == ThemeStyle.Standard)
                    {
                        imagePath = @"pack://application:,,,/UIContent/STD/KVMShortcut.png";
                    }
                    else if (style == ThemeStyle.ProArt)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ProArt/KVMShortcut.png";
                    }

                    if (mainWindow.IsLoadAndSet)
                    {
                        appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OSDShortcut", "KVM", "", 1);
                    }
                    break;
                case 12:
                    if (comboBox == OSDShortcutCombo1)
                    {
                        osdControlManager.ShortcutValue1 = OSDControlManager.ShortcutType.Gaming_SmartKVM;
                    }
                    else if (comboBox == OSDShortcutCombo2)
                    {
                        osdControlManager.ShortcutValue2 = OSDControlManager.ShortcutType.Gaming_SmartKVM;
                    }

                    if (style == ThemeStyle.ROG)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ROG/SmartKVMShortcut.png";
                    }
                    else if (style == ThemeStyle.Standard)
                    {
                        imagePath = @"pack://application:,,,/UIContent/STD/SmartKVMShortcut.png";
                    }
                    else if (style == ThemeStyle.ProArt)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ProArt/SmartKVMShortcut.png";
                    }

                    if (mainWindow.IsLoadAndSet)
                    {
                        appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OSDShortcut", "Gaming_SmartKVM", "", 1);
                    }
                    break;
                case 13:
                    if (comboBox == OSDShortcutCombo1)
                    {
                        osdControlManager.ShortcutValue1 = OSDControlManager.ShortcutType.Gaming_FrameRateBoost;
                    }
                    else if (comboBox == OSDShortcutCombo2)
                    {
                        osdControlManager.ShortcutValue2 = OSDControlManager.ShortcutType.Gaming_FrameRateBoost;
                    }

                    if (style == ThemeStyle.ROG)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ROG/FrameRateBoostShortcut.png";
                    }
                    else if (style == ThemeStyle.Standard)
                    {
                        imagePath = @"pack://application:,,,/UIContent/STD/FrameRateBoostShortcut.png";
                    }
                    else if (style == ThemeStyle.ProArt)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ProArt/FrameRateBoostShortcut.png";
                    }

                    if (mainWindow.IsLoadAndSet)
                    {
                        appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OSDShortcut", "FrameRateBoos", "", 1);
                    }
                    break;
                case 14:
                    if (comboBox == OSDShortcutCombo1)
                    {
                        osdControlManager.ShortcutValue1 = OSDControlManager.ShortcutType.Gaming_PixelCleaning;
                    }
                    else if (comboBox == OSDShortcutCombo2)
                    {
                        osdControlManager.ShortcutValue2 = OSDControlManager.ShortcutType.Gaming_PixelCleaning;
                    }

                    if (style == ThemeStyle.ROG)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ROG/PixelCleaningShortcut.png";
                    }
                    else if (style == ThemeStyle.Standard)
                    {
                        imagePath = @"pack://application:,,,/UIContent/STD/PixelCleaningShortcut.png";
                    }
                    else if (style == ThemeStyle.ProArt)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ProArt/PixelCleaningShortcut.png";
                    }

                    if (mainWindow.IsLoadAndSet)
                    {
                        appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OSDShortcut", "PixelCleaning", "", 1);
                    }
                    break;
                // Customized settings 1 and 2 reuse the UserMode1.png and UserMode2.png files from
                // each theme folder, not dedicated *Shortcut.png icons.
                case 15:
                    if (comboBox == OSDShortcutCombo1)
                    {
                        osdControlManager.ShortcutValue1 = OSDControlManager.ShortcutType.Gaming_CustomizedSettings1;
                    }
                    else if (comboBox == OSDShortcutCombo2)
                    {
                        osdControlManager.ShortcutValue2 = OSDControlManager.ShortcutType.Gaming_CustomizedSettings1;
                    }

                    if (style == ThemeStyle.ROG)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ROG/UserMode1.png";
                    }
                    else if (style == ThemeStyle.Standard)
                    {
                        imagePath = @"pack://application:,,,/UIContent/STD/UserMode1.png";
                    }
                    else if (style == ThemeStyle.ProArt)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ProArt/UserMode1.png";
                    }

                    if (mainWindow.IsLoadAndSet)
                    {
                        appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OSDShortcut", "CustomizedSettings1", "", 1);
                    }
                    break;
                case 16:
                    if (comboBox == OSDShortcutCombo1)
                    {
                        osdControlManager.ShortcutValue1 = OSDControlManager.ShortcutType.Gaming_CustomizedSettings2;
                    }
                    else if (comboBox == OSDShortcutCombo2)
                    {
                        osdControlManager.ShortcutValue2 = OSDControlManager.ShortcutType.Gaming_CustomizedSettings2;
                    }

                    if (style == ThemeStyle.ROG)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ROG/UserMode2.png";
                    }
                    else if (style == ThemeStyle.Standard)
                    {
                        imagePath = @"pack://application:,,,/UIContent/STD/UserMode2.png";
                    }
                    else if (style == ThemeStyle.ProArt)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ProArt/UserMode2.png";
                    }

                    if (mainWindow.IsLoadAndSet)
                    {
                        appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OSDShortcut", "CustomizedSettings2", "", 1);
                    }
                    break;
            }

            // Built and shared across the three icon controls exactly as in the ProArt routine.
            BitmapImage ShortcutImage = new BitmapImage();
            ShortcutImage.BeginInit();
            ShortcutImage.UriSource = new Uri(imagePath, UriKind.Absolute);
            ShortcutImage.EndInit();

            if (comboBox == OSDShortcutCombo1)
            {
                Shortcut1Image.Source = ShortcutImage;
                Shortcut1ImageDisable.Source = ShortcutImage;
                SurfaceDialShortcut1ImageDisable.Source = ShortcutImage;
            }
            else if (comboBox == OSDShortcutCombo2)
            {
                Shortcut2Image.Source = ShortcutImage;
                Shortcut2ImageDisable.Source = ShortcutImage;
                SurfaceDialShortcut2ImageDisable.Source = ShortcutImage;
            }
        }

        /// <summary>
        /// Set comboBox MainStream series item Icon by Selected Index and Theme style
        /// </summary>
        /// <param name="comboBox">Combo Box on UI</param>
        /// <param name="style">Theme Style</param>
        private void SetMainStreamComboBoxIconStyle(ComboBox comboBox, ThemeStyle style)
        {
            // Same structure for the 11 MainStream types. Several icons reuse the ProArt file
            // names (brightness.png, contrast.png, Volume.png), while input select and the three
            // literal items use *Shortcut.png files.
            string imagePath = @"pack://application:,,,/UIContent/ROG/SplendidShortcut.png";

            switch (comboBox.SelectedIndex)
            {
                case 0:
                    if (comboBox == OSDShortcutCombo1)
                    {
                        osdControlManager.ShortcutValue1 = OSDControlManager.ShortcutType.MainStream_Splendid;
                    }
                    else if (comboBox == OSDShortcutCombo2)
                    {
                        osdControlManager.ShortcutValue2 = OSDControlManager.ShortcutType.MainStream_Splendid;
                    }

                    if (style == ThemeStyle.ROG)
                    {
                        // For index 0, the ROG theme shows SplendidShortcut.png while Standard and
                        // ProArt show ProArtPreset.png from their folders.
                        imagePath = @"pack://application:,,,/UIContent/ROG/SplendidShortcut.png";
                    }
                    else if (style == ThemeStyle.Standard)
                    {
                        imagePath = @"pack://application:,,,/UIContent/STD/ProArtPreset.png";
                    }
                    else if (style == ThemeStyle.ProArt)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ProArt/ProArtPreset.png";
                    }

                    if (mainWindow.IsLoadAndSet)
                    {
                        appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OSDShortcut", "Splendid", "", 1);
                    }
                    break;
                case 1:
                    if (comboBox == OSDShortcutCombo1)
                    {
                        osdControlManager.ShortcutValue1 = OSDControlManager.ShortcutType.MainStream_Brightness;
                    }
                    else if (comboBox == OSDShortcutCombo2)
                    {
                        osdControlManager.ShortcutValue2 = OSDControlManager.ShortcutType.MainStream_Brightness;
                    }

                    if (style == ThemeStyle.ROG)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ROG/brightness.png";
                    }
                    else if (style == ThemeStyle.Standard)
                    {
                        imagePath = @"pack://application:,,,/UIContent/STD/brightness.png";
                    }
                    else if (style == ThemeStyle.ProArt)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ProArt/brightness.png";
                    }

                    if (mainWindow.IsLoadAndSet)
                    {
                        appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OSDShortcut", "Brightness", "", 1);
                    }
                    break;
                case 2:
                    if (comboBox == OSDShortcutCombo1)
                    {
                        osdControlManager.ShortcutValue1 = OSDControlManager.ShortcutType.MainStream_Contrast;
                    }
                    else if (comboBox == OSDShortcutCombo2)
                    {
                        osdControlManager.ShortcutValue2 = OSDControlManager.ShortcutType.MainStream_Contrast;
                    }

                    if (style == ThemeStyle.ROG)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ROG/contrast.png";
                    }
                    else if (style == ThemeStyle.Standard)
                    {
                        imagePath = @"pack://application:,,,/UIContent/STD/contrast.png";
                    }
                    else if (style == ThemeStyle.ProArt)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ProArt/contrast.png";
                    }

                    if (mainWindow.IsLoadAndSet)
                    {
                        appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OSDShortcut", "Contrast", "", 1);
                    }
                    break;
                case 3:
                    if (comboBox == OSDShortcutCombo1)
                    {
                        osdControlManager.ShortcutValue1 = OSDControlManager.ShortcutType.MainStream_BlueLightFilter;
                    }
                    else if (comboBox == OSDShortcutCombo2)
                    {
                        osdControlManager.ShortcutValue2 = OSDControlManager.ShortcutType.MainStream_BlueLightFilter;
                    }

                    if (style == ThemeStyle.ROG)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ROG/BlueLightFilter.png";
                    }
                    else if (style == ThemeStyle.Standard)
                    {
                        imagePath = @"pack://application:,,,/UIContent/STD/BlueLightFilter.png";
                    }
                    else if (style == ThemeStyle.ProArt)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ProArt/BlueLightFilter.png";
                    }

                    if (mainWindow.IsLoadAndSet)
                    {
                        appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OSDShortcut", "BlueLightFilter", "", 1);
                    }
                    break;
                case 4:
                    if (comboBox == OSDShortcutCombo1)
                    {
                        osdControlManager.ShortcutValue1 = OSDControlManager.ShortcutType.MainStream_ColorTemp;
                    }
                    else if (comboBox == OSDShortcutCombo2)
                    {
                        osdControlManager.ShortcutValue2 = OSDControlManager.ShortcutType.MainStream_ColorTemp;
                    }

                    if (style == ThemeStyle.ROG)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ROG/ColotTemp.png";
                    }
                    else if (style == ThemeStyle.Standard)
                    {
                        imagePath = @"pack://application:,,,/UIContent/STD/ColotTemp.png";
                    }
                    else if (style == ThemeStyle.ProArt)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ProArt/ColotTemp.png";
                    }

                    if (mainWindow.IsLoadAndSet)
                    {
                        appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OSDShortcut", "ColorTemp", "", 1);
                    }
                    break;
                // Index 5 comes from the InputRange_String label and sets MainStream_InputSelect
                // with InputSelectShortcut.png, unlike ProArt's InputSelect.png.
                case 5:
                    if (comboBox == OSDShortcutCombo1)
                    {
                        osdControlManager.ShortcutValue1 = OSDControlManager.ShortcutType.MainStream_InputSelect;
                    }
                    else if (comboBox == OSDShortcutCombo2)
                    {
                        osdControlManager.ShortcutValue2 = OSDControlManager.ShortcutType.MainStream_InputSelect;
                    }

                    if (style == ThemeStyle.ROG)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ROG/InputSelectShortcut.png";
                    }
                    else if (style == ThemeStyle.Standard)
                    {
                        imagePath = @"pack://application:,,,/UIContent/STD/InputSelectShortcut.png";
                    }
                    else if (style == ThemeStyle.ProArt)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ProArt/InputSelectShortcut.png";
                    }

                    if (mainWindow.IsLoadAndSet)
                    {
                        appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OSDShortcut", "InputSelect", "", 1);
                    }
                    break;
                // Index 6 is the power settings entry and uses EnergySaving.png, as ProArt's power
                // saving does.
                case 6:
                    if (comboBox == OSDShortcutCombo1)
                    {
                        osdControlManager.ShortcutValue1 = OSDControlManager.ShortcutType.MainStream_PowerSaving;
                    }
                    else if (comboBox == OSDShortcutCombo2)
                    {
                        osdControlManager.ShortcutValue2 = OSDControlManager.ShortcutType.MainStream_PowerSaving;
                    }

                    if (style == ThemeStyle.ROG)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ROG/EnergySaving.png";
                    }
                    else if (style == ThemeStyle.Standard)
                    {
                        imagePath = @"pack://application:,,,/UIContent/STD/EnergySaving.png";
                    }
                    else if (style == ThemeStyle.ProArt)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ProArt/EnergySaving.png";
                    }

                    if (mainWindow.IsLoadAndSet)
                    {
                        appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OSDShortcut", "PowerSaving", "", 1);
                    }
                    break;
                case 7:
                    if (comboBox == OSDShortcutCombo1)
                    {
                        osdControlManager.ShortcutValue1 = OSDControlManager.ShortcutType.MainStream_Volume;
                    }
                    else if (comboBox == OSDShortcutCombo2)
                    {
                        osdControlManager.ShortcutValue2 = OSDControlManager.ShortcutType.MainStream_Volume;
                    }

                    if (style == ThemeStyle.ROG)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ROG/Volume.png";
                    }
                    else if (style == ThemeStyle.Standard)
                    {
                        imagePath = @"pack://application:,,,/UIContent/STD/Volume.png";
                    }
                    else if (style == ThemeStyle.ProArt)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ProArt/Volume.png";
                    }

                    if (mainWindow.IsLoadAndSet)
                    {
                        appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OSDShortcut", "Volume", "", 1);
                    }
                    break;
                // Indices 8 to 10 are the literal labels and map to QuickFit, RestReminder and
                // ColorAugmentation, each with a dedicated icon.
                case 8:
                    if (comboBox == OSDShortcutCombo1)
                    {
                        osdControlManager.ShortcutValue1 = OSDControlManager.ShortcutType.MainStream_QuickFit;
                    }
                    else if (comboBox == OSDShortcutCombo2)
                    {
                        osdControlManager.ShortcutValue2 = OSDControlManager.ShortcutType.MainStream_QuickFit;
                    }

                    if (style == ThemeStyle.ROG)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ROG/QuickFitShortcut.png";
                    }
                    else if (style == ThemeStyle.Standard)
                    {
                        imagePath = @"pack://application:,,,/UIContent/STD/QuickFitShortcut.png";
                    }
                    else if (style == ThemeStyle.ProArt)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ProArt/QuickFitShortcut.png";
                    }

                    if (mainWindow.IsLoadAndSet)
                    {
                        appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OSDShortcut", "QuickFit", "", 1);
                    }
                    break;
                case 9:
                    if (comboBox == OSDShortcutCombo1)
                    {
                        osdControlManager.ShortcutValue1 = OSDControlManager.ShortcutType.MainStream_RestReminder;
                    }
                    else if (comboBox == OSDShortcutCombo2)
                    {
                        osdControlManager.ShortcutValue2 = OSDControlManager.ShortcutType.MainStream_RestReminder;
                    }

                    if (style == ThemeStyle.ROG)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ROG/RestReminderShortcut.png";
                    }
                    else if (style == ThemeStyle.Standard)
                    {
                        imagePath = @"pack://application:,,,/UIContent/STD/RestReminderShortcut.png";
                    }
                    else if (style == ThemeStyle.ProArt)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ProArt/RestReminderShortcut.png";
                    }

                    if (mainWindow.IsLoadAndSet)
                    {
                        appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OSDShortcut", "RestReminder", "", 1);
                    }
                    break;
                case 10:
                    if (comboBox == OSDShortcutCombo1)
                    {
                        osdControlManager.ShortcutValue1 = OSDControlManager.ShortcutType.MainStream_ColorAugmentation;
                    }
                    else if (comboBox == OSDShortcutCombo2)
                    {
                        osdControlManager.ShortcutValue2 = OSDControlManager.ShortcutType.MainStream_ColorAugmentation;
                    }

                    if (style == ThemeStyle.ROG)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ROG/ColorAugmentationShortcut.png";
                    }
                    else if (style == ThemeStyle.Standard)
                    {
                        imagePath = @"pack://application:,,,/UIContent/STD/ColorAugmentationShortcut.png";
                    }
                    else if (style == ThemeStyle.ProArt)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ProArt/ColorAugmentationShortcut.png";
                    }

                    if (mainWindow.IsLoadAndSet)
                    {
                        appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OSDShortcut", "ColorAugmentation", "", 1);
                    }
                    break;
            }

            // Built and shared across the three icon controls as in the other routines.
            BitmapImage ShortcutImage = new BitmapImage();
            ShortcutImage.BeginInit();
            ShortcutImage.UriSource = new Uri(imagePath, UriKind.Absolute);
            ShortcutImage.EndInit();

            if (comboBox == OSDShortcutCombo1)
            {
                Shortcut1Image.Source = ShortcutImage;
                Shortcut1ImageDisable.Source = ShortcutImage;
                SurfaceDialShortcut1ImageDisable.Source = ShortcutImage;
            }
            else if (comboBox == OSDShortcutCombo2)
            {
                Shortcut2Image.Source = ShortcutImage;
                Shortcut2ImageDisable.Source = ShortcutImage;
                SurfaceDialShortcut2ImageDisable.Source = ShortcutImage;
            }
        }

        /// <summary>
        /// Set comboBox Portable series item Icon by Selected Index and Theme style
        /// </summary>
        /// <param name="comboBox">Combo Box on UI</param>
        /// <param name="style">Theme Style</param>
        private void SetPortableComboBoxIconStyle(ComboBox comboBox, ThemeStyle style)
        {
            // Same structure for the 9 Portable types. The starting path is the ROG Splendid icon,
            // but case 0 picks ProArtPreset.png for every theme, so SplendidShortcut.png appears
            // only when no case or theme matches.
            string imagePath = @"pack://application:,,,/UIContent/ROG/SplendidShortcut.png";

            switch (comboBox.SelectedIndex)
            {
                case 0:
                    if (comboBox == OSDShortcutCombo1)
                    {
                        osdControlManager.ShortcutValue1 = OSDControlManager.ShortcutType.Portable_Splendid;
                    }
                    else if (comboBox == OSDShortcutCombo2)
                    {
                        osdControlManager.ShortcutValue2 = OSDControlManager.ShortcutType.Portable_Splendid;
                    }

                    if (style == ThemeStyle.ROG)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ROG/ProArtPreset.png";
                    }
                    else if (style == ThemeStyle.Standard)
                    {
                        imagePath = @"pack://application:,,,/UIContent/STD/ProArtPreset.png";
                    }
                    else if (style == ThemeStyle.ProArt)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ProArt/ProArtPreset.png";
                    }

                    if (mainWindow.IsLoadAndSet)
                    {
                        appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OSDShortcut", "Splendid", "", 1);
                    }
                    break;
                // Indices 1 to 4 use the same shared icon files as ProArt and MainStream.
                case 1:
                    if (comboBox == OSDShortcutCombo1)
                    {
                        osdControlManager.ShortcutValue1 = OSDControlManager.ShortcutType.Portable_Brightness;
                    }
                    else if (comboBox == OSDShortcutCombo2)
                    {
                        osdControlManager.ShortcutValue2 = OSDControlManager.ShortcutType.Portable_Brightness;
                    }

                    if (style == ThemeStyle.ROG)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ROG/brightness.png";
                    }
                    else if (style == ThemeStyle.Standard)
                    {
                        imagePath = @"pack://application:,,,/UIContent/STD/brightness.png";
                    }
                    else if (style == ThemeStyle.ProArt)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ProArt/brightness.png";
                    }

                    if (mainWindow.IsLoadAndSet)
                    {
                        appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OSDShortcut", "Brightness", "", 1);
                    }
                    break;
                case 2:
                    if (comboBox == OSDShortcutCombo1)
                    {
                        osdControlManager.ShortcutValue1 = OSDControlManager.ShortcutType.Portable_Contrast;
                    }
                    else if (comboBox == OSDShortcutCombo2)
                    {
                        osdControlManager.ShortcutValue2 = OSDControlManager.ShortcutType.Portable_Contrast;
                    }

                    if (style == ThemeStyle.ROG)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ROG/contrast.png";
                    }
                    else if (style == ThemeStyle.Standard)
                    {
                        imagePath = @"pack://application:,,,/UIContent/STD/contrast.png";
                    }
                    else if (style == ThemeStyle.ProArt)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ProArt/contrast.png";
                    }

                    if (mainWindow.IsLoadAndSet)
                    {
                        appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OSDShortcut", "Contrast", "", 1);
                    }
                    break;
                case 3:
                    if (comboBox == OSDShortcutCombo1)
                    {
                        osdControlManager.ShortcutValue1 = OSDControlManager.ShortcutType.Portable_BlueLightFilter;
                    }
                    else if (comboBox == OSDShortcutCombo2)
                    {
                        osdControlManager.ShortcutValue2 = OSDControlManager.ShortcutType.Portable_BlueLightFilter;
                    }

                    if (style == ThemeStyle.ROG)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ROG/BlueLightFilter.png";
                    }
                    else if (style == ThemeStyle.Standard)
                    {
                        imagePath = @"pack://application:,,,/UIContent/STD/BlueLightFilter.png";
                    }
                    else if (style == ThemeStyle.ProArt)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ProArt/BlueLightFilter.png";
                    }

                    if (mainWindow.IsLoadAndSet)
                    {
                        appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OSDShortcut", "BlueLightFilter", "", 1);
                    }
                    break;
                case 4:
                    if (comboBox == OSDShortcutCombo1)
                    {
                        osdControlManager.ShortcutValue1 = OSDControlManager.ShortcutType.Portable_ColorTemp;
                    }
                    else if (comboBox == OSDShortcutCombo2)
                    {
                        osdControlManager.ShortcutValue2 = OSDControlManager.ShortcutType.Portable_ColorTemp;
                    }

                    if (style == ThemeStyle.ROG)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ROG/ColotTemp.png";
                    }
                    else if (style == ThemeStyle.Standard)
                    {
                        imagePath = @"pack://application:,,,/UIContent/STD/ColotTemp.png";
                    }
                    else if (style == ThemeStyle.ProArt)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ProArt/ColotTemp.png";
                    }

                    if (mainWindow.IsLoadAndSet)
                    {
                        appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OSDShortcut", "ColorTemp", "", 1);
                    }
                    break;
                case 5:
                    if (comboBox == OSDShortcutCombo1)
                    {
                        osdControlManager.ShortcutValue1 = OSDControlManager.ShortcutType.Portable_InputSelect;
                    }
                    else if (comboBox == OSDShortcutCombo2)
                    {
                        osdControlManager.ShortcutValue2 = OSDControlManager.ShortcutType.Portable_InputSelect;
                    }

                    if (style == ThemeStyle.ROG)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ROG/InputSelectShortcut.png";
                    }
                    else if (style == ThemeStyle.Standard)
                    {
                        imagePath = @"pack://application:,,,/UIContent/STD/InputSelectShortcut.png";
                    }
                    else if (style == ThemeStyle.ProArt)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ProArt/InputSelectShortcut.png";
                    }

                    if (mainWindow.IsLoadAndSet)
                    {
                        appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OSDShortcut", "InputSelect", "", 1);
                    }
                    break;
                // Index 6 is Volume here, one position lower than in MainStream because the
                // Portable list has no power settings entry.
                case 6:
                    if (comboBox == OSDShortcutCombo1)
                    {
                        osdControlManager.ShortcutValue1 = OSDControlManager.ShortcutType.Portable_Volume;
                    }
                    else if (comboBox == OSDShortcutCombo2)
                    {
                        osdControlManager.ShortcutValue2 = OSDControlManager.ShortcutType.Portable_Volume;
                    }

                    if (style == ThemeStyle.ROG)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ROG/Volume.png";
                    }
                    else if (style == ThemeStyle.Standard)
                    {
                        imagePath = @"pack://application:,,,/UIContent/STD/Volume.png";
                    }
                    else if (style == ThemeStyle.ProArt)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ProArt/Volume.png";
                    }

                    if (mainWindow.IsLoadAndSet)
                    {
                        appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OSDShortcut", "Volume", "", 1);
                    }
                    break;
                // Indices 7 and 8 map to the two Portable-only types, each with its own
                // *Shortcut.png icon.
                case 7:
                    if (comboBox == OSDShortcutCombo1)
                    {
                        osdControlManager.ShortcutValue1 = OSDControlManager.ShortcutType.Portable_AutoRotate;
                    }
                    else if (comboBox == OSDShortcutCombo2)
                    {
                        osdControlManager.ShortcutValue2 = OSDControlManager.ShortcutType.Portable_AutoRotate;
                    }

                    if (style == ThemeStyle.ROG)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ROG/AutoRotateShortcut.png";
                    }
                    else if (style == ThemeStyle.Standard)
                    {
                        imagePath = @"pack://application:,,,/UIContent/STD/AutoRotateShortcut.png";
                    }
                    else if (style == ThemeStyle.ProArt)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ProArt/AutoRotateShortcut.png";
                    }

                    if (mainWindow.IsLoadAndSet)
                    {
                        appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OSDShortcut", "AutoRotate", "", 1);
                    }
                    break;
                case 8:
                    if (comboBox == OSDShortcutCombo1)
                    {
                        osdControlManager.ShortcutValue1 = OSDControlManager.ShortcutType.Portable_DisplaySettings;
                    }
                    else if (comboBox == OSDShortcutCombo2)
                    {
                        osdControlManager.ShortcutValue2 = OSDControlManager.ShortcutType.Portable_DisplaySettings;
                    }

                    if (style == ThemeStyle.ROG)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ROG/DisplaySettingsShortcut.png";
                    }
                    else if (style == ThemeStyle.Standard)
                    {
                        imagePath = @"pack://application:,,,/UIContent/STD/DisplaySettingsShortcut.png";
                    }
                    else if (style == ThemeStyle.ProArt)
                    {
                        imagePath = @"pack://application:,,,/UIContent/ProArt/DisplaySettingsShortcut.png";
                    }

                    if (mainWindow.IsLoadAndSet)
                    {
                        appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OSDShortcut", "DisplaySettings", "", 1);
                    }
                    break;
            }

            // Built and shared across the three icon controls as in the other routines.
            BitmapImage ShortcutImage = new BitmapImage();
            ShortcutImage.BeginInit();
            ShortcutImage.UriSource = new Uri(imagePath, UriKind.Absolute);
            ShortcutImage.EndInit();

            if (comboBox == OSDShortcutCombo1)
            {
                Shortcut1Image.Source = ShortcutImage;
                Shortcut1ImageDisable.Source = ShortcutImage;
                SurfaceDialShortcut1ImageDisable.Source = ShortcutImage;
            }
            else if (comboBox == OSDShortcutCombo2)
            {
                Shortcut2Image.Source = ShortcutImage;
                Shortcut2ImageDisable.Source = ShortcutImage;
                SurfaceDialShortcut2ImageDisable.Source = ShortcutImage;
            }
        }
        #endregion

        #region Get ShortcutType Selected Index
        /// <summary>
        /// 獲取OSD Shortcut類型的Index
        /// </summary>
        /// <param name="type">OSD Shortcut Type</param>
        /// <param name="product">Product Series</param>
        private int GetShortcutSelectedIndex(OSDControlManager.ShortcutType type, ProductLine product)
        {
            // Dispatches on series. It returns 0 for an unlisted series, and, through each
            // helper's default, for a type the series' switch does not list, such as a Gaming type
            // passed with ProArt. Index 0 is therefore also the fallback selection.
            int index = 0;  // 預設Index值

            if (product == ProductLine.Gaming)
            {
                index = GetGamingShortcutSelectedIndex(type);
            }
            else if (product == ProductLine.ProArt)
            {
                index = GetProArtShortcutSelectedIndex(type);
            }
            else if(product == ProductLine.MainStream)
            {
                index = GetMainStreamShortcutSelectedIndex(type);
            }
            else if (product == ProductLine.Portable)
            {
                index = GetPortableShortcutSelectedIndex(type);
            }

            return index;
        }

        /// <summary>
        /// 獲取Gaming系列OSD Shortcut類型的Index
        /// </summary>
        /// <param name="type">OSD Shortcut Type</param>
        private int GetGamingShortcutSelectedIndex(OSDControlManager.ShortcutType type)
        {
            // Inverse of the case numbers in SetGamingComboBoxIconStyle: each type maps to the
            // index whose case assigns it. Example: Gaming_KVM returns 11, and case 11 assigns
            // Gaming_KVM back when that index is selected.
            int index = 0;  // 預設Index值

            switch (type)
            {
                case OSDControlManager.ShortcutType.Gaming_GameVisual:
                    index = 0;
                    break;
                case OSDControlManager.ShortcutType.Gaming_GamePlus:
                    index = 1;
                    break;
                case OSDControlManager.ShortcutType.Gaming_Brightness:
                    index = 2;
                    break;
                case OSDControlManager.ShortcutType.Gaming_Contrast:
                    index = 3;
                    break;
                case OSDControlManager.ShortcutType.Gaming_ShadowBoost:
                    index = 4;
                    break;
                case OSDControlManager.ShortcutType.Gaming_BlueLightFilter:
                    index = 5;
                    break;
                case OSDControlManager.ShortcutType.Gaming_ColorTemp:
                    index = 6;
                    break;
                case OSDControlManager.ShortcutType.Gaming_Volume:
                    index = 7;
                    break;
                case OSDControlManager.ShortcutType.Gaming_InputSelect:
                    index = 8;
                    break;
                case OSDControlManager.ShortcutType.Gaming_HDR:
                    index = 9;
                    break;
                case OSDControlManager.ShortcutType.Gaming_Mute:
                    index = 10;
                    break;
                case OSDControlManager.ShortcutType.Gaming_KVM:
                    index = 11;
                    break;
                case OSDControlManager.ShortcutType.Gaming_SmartKVM:
                    index = 12;
                    break;
                case OSDControlManager.ShortcutType.Gaming_FrameRateBoost:
                    index = 13;
                    break;
                case OSDControlManager.ShortcutType.Gaming_PixelCleaning:
                    index = 14;
                    break;
                case OSDControlManager.ShortcutType.Gaming_CustomizedSettings1:
                    index = 15;
                    break;
                case OSDControlManager.ShortcutType.Gaming_CustomizedSettings2:
                    index = 16;
                    break;
            }

            return index;
        }

        /// <summary>
        /// 獲取ProArt系列OSD Shortcut類型的Index
        /// </summary>
        /// <param name="type">OSD Shortcut Type</param>
        private int GetProArtShortcutSelectedIndex(OSDControlManager.ShortcutType type)
        {
            // Inverse of SetProArtComboBoxIconStyle. Example: ProArt_MotionSync returns 12, the
            // same position the ProArt override in SyncComboBoxShortcutStatusBySeries disables.
            int index = 0;  // 預設Index值

            switch (type)
            {
                case OSDControlManager.ShortcutType.ProArt_Preset:
                    index = 0;
                    break;
                case OSDControlManager.ShortcutType.ProArt_Brightness:
                    index = 1;
                    break;
                case OSDControlManager.ShortcutType.ProArt_Contrast:
                    index = 2;
                    break;
                case OSDControlManager.ShortcutType.ProArt_BlueLightFilter:
                    index = 3;
                    break;
                case OSDControlManager.ShortcutType.ProArt_ColorTemp:
                    index = 4;
                    break;
                case OSDControlManager.ShortcutType.ProArt_PowerSaving:
                    index = 5;
                    break;
                case OSDControlManager.ShortcutType.ProArt_UserMode1:
                    index = 6;
                    break;
                case OSDControlManager.ShortcutType.ProArt_UserMode2:
                    index = 7;
                    break;
                case OSDControlManager.ShortcutType.ProArt_UserMode3:
                    index = 8;
                    break;
                case OSDControlManager.ShortcutType.ProArt_Volume:
                    index = 9;
                    break;
                case OSDControlManager.ShortcutType.ProArt_HDR:
                    index = 10;
                    break;
                case OSDControlManager.ShortcutType.ProArt_InputSelect:
                    index = 11;
                    break;
                case OSDControlManager.ShortcutType.ProArt_MotionSync:
                    index = 12;
                    break;
                case OSDControlManager.ShortcutType.ProArt_PIP:
                    index = 13;
                    break;
            }

            return index;
        }

        /// <summary>
        /// 獲取MainStream系列OSD Shortcut類型的Index
        /// </summary>
        /// <param name="type">OSD Shortcut Type</param>
        private int GetMainStreamShortcutSelectedIndex(OSDControlManager.ShortcutType type)
        {
            // Inverse of SetMainStreamComboBoxIconStyle. Example: MainStream_PowerSaving returns 6
            // and MainStream_Volume returns 7.
            int index = 0;  // 預設Index值

            switch (type)
            {
                case OSDControlManager.ShortcutType.MainStream_Splendid:
                    index = 0;
                    break;
                case OSDControlManager.ShortcutType.MainStream_Brightness:
                    index = 1;
                    break;
                case OSDControlManager.ShortcutType.MainStream_Contrast:
                    index = 2;
                    break;
                case OSDControlManager.ShortcutType.MainStream_BlueLightFilter:
                    index = 3;
                    break;
                case OSDControlManager.ShortcutType.MainStream_ColorTemp:
                    index = 4;
                    break;
                case OSDControlManager.ShortcutType.MainStream_InputSelect:
                    index = 5;
                    break;
                case OSDControlManager.ShortcutType.MainStream_PowerSaving:
                    index = 6;
                    break;
                case OSDControlManager.ShortcutType.MainStream_Volume:
                    index = 7;
                    break;
                case OSDControlManager.ShortcutType.MainStream_QuickFit:
                    index = 8;
                    break;
                case OSDControlManager.ShortcutType.MainStream_RestReminder:
                    index = 9;
                    break;
                case OSDControlManager.ShortcutType.MainStream_ColorAugmentation:
                    index = 10;
                    break;
            }

            return index;
        }

        /// <summary>
        /// 獲取Portable系列OSD Shortcut類型的Index
        /// </summary>
        /// <param name="type">OSD Shortcut Type</param>
        private int GetPortableShortcutSelectedIndex(OSDControlManager.ShortcutType type)
        {
            // Inverse of SetPortableComboBoxIconStyle. Portable_Volume returns 6, one lower than
            // MainStream_Volume, because the Portable list has no power settings entry.
            int index = 0;  // 預設Index值

            switch (type)
            {
                case OSDControlManager.ShortcutType.Portable_Splendid:
                    index = 0;
                    break;
                case OSDControlManager.ShortcutType.Portable_Brightness:
                    index = 1;
                    break;
                case OSDControlManager.ShortcutType.Portable_Contrast:
                    index = 2;
                    break;
                case OSDControlManager.ShortcutType.Portable_BlueLightFilter:
                    index = 3;
                    break;
                case OSDControlManager.ShortcutType.Portable_ColorTemp:
                    index = 4;
                    break;
                case OSDControlManager.ShortcutType.Portable_InputSelect:
                    index = 5;
                    break;
                case OSDControlManager.ShortcutType.Portable_Volume:
                    index = 6;
                    break;
                case OSDControlManager.ShortcutType.Portable_AutoRotate:
                    index = 7;
                    break;
                case OSDControlManager.ShortcutType.Portable_DisplaySettings:
                    index = 8;
                    break;
            }

            return index;
        }
        #endregion

        /// <summary>
        /// Does nothing while mainWindow.IsFirstInit is true. Otherwise it launches the toolkit app
        /// when BRIVERIADialAppHelper.IsToolKitUWPInstall reports it installed, and calls
        /// LaunchMicrosoftStore when it does not. Exceptions from any of these calls are logged and
        /// not shown to the user.
        /// </summary>
        private void Download_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if(mainWindow.IsFirstInit == false)
                {
                    if (BRIVERIADialAppHelper.IsToolKitUWPInstall())
                    {
                        BRIVERIADialAppHelper.LaunchToolKitUWPApp();
                    }
                    else
                    {
                        BRIVERIADialAppHelper.LaunchMicrosoftStore();
                    }
                }
            }
            catch(Exception ex)
            {
                // The log entry carries the method tag and the full exception text, including the
                // stack trace.
                Log.Error("[DisplayWidgetCenter::Download_Click] Error: " + ex.ToString());
            }
        }

        private void MSDialSettings_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The ms-settings:wheel URI is handed to Process.Start. Unlike the other handlers,
                // a failure here is shown in a message box (a fixed prefix plus the exception
                // message) instead of being logged.
                Process.Start("ms-settings:wheel");
            }
            catch (Exception ex)
            {
                MessageBox.Show("無法開啟滾輪設定：" + ex.Message);
            }
        }

        /// <summary>
        /// Vibration [CheckBox] Checked event
        /// </summary>
        private void Vibration_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Each check writes true to the manager. If the setter throws, the error is logged
                // and the checkbox is not reverted, so it keeps showing the checked state.
                osdControlManager.VibrationValue = true;
            }
            catch(Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::Vibration_Checked] Error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Vibration [CheckBox] Unchecked event
        /// </summary>
        private void Vibration_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Counterpart that writes false, with the same logging and no revert on failure.
                osdControlManager.VibrationValue = false;
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::Vibration_Unchecked] Error: " + ex.ToString());
            }
        }
    }
}
