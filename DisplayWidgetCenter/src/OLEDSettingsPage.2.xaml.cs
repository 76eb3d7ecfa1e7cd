/*
 * Drives an OLED-care settings page for one monitor: it reads a toggle bit field, a pixel-cleaning
 * reminder code and a screen-move level from the monitor through VCPAPI, shows them in check boxes
 * and two combo boxes, and writes each user change back through a matching VCPAPI setter while
 * sending a count event. TargetModeInitial supplies the target-window size and the monitor's slot
 * used by the load and the target handlers, and PagePreNavigate stores the monitor handle, loads
 * the values and lays out the page. SetLanguageAndStringUI and SetThemeStyle reapply text and
 * styling later. LoadStatus lowers the shared mainWindow.IsLoadAndSet flag while loading, and the
 * handlers read it to tell user changes from the load's own updates. Rows are placed by absolute
 * top margins chosen from the OLED type, the language and four DisplayVariables capability flags,
 * and target mode is kept on the page side in a TargetModeWindow and
 * DisplayVariables.TargetmodeEnableList.
 */
using DisplayIpc;
using DisplayWidgetCenter.Pages;
using IPCLibrary;
using IPCSocket;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// OLEDSettingsPage.xaml 的互動邏輯
    /// </summary>
    public partial class OLEDSettingsPage : BasePage
    {
        /// <summary>
        /// One VCPAPI instance serves every read and write on this page; each call passes hMonitor,
        /// so the handle must be stored before LoadOLEDSettings or any handler reaches the monitor.
        /// </summary>
        VCPAPI vcpAPI = new VCPAPI();
        /// <summary>
        /// Sends the monthly count events raised by the handlers below; every count event here is
        /// sent only while mainWindow.IsLoadAndSet is true.
        /// </summary>
        AppEvent appEvent = new AppEvent();

        /// <summary>
        /// Owning window; its IsLoadAndSet flag is shared state that LoadStatus lowers and raises
        /// and every handler reads.
        /// </summary>
        private MainWindow mainWindow;
        /// <summary>
        /// Monitor handle stored by SetPresentMonitor; it holds IntPtr.Zero until that runs.
        /// </summary>
        private IntPtr hMonitor;

        /// <summary>
        /// Records the theme last applied by SetThemeStyle; it stays NONE until then.
        /// </summary>
        public ThemeStyle currentPageTheme = ThemeStyle.NONE;
        /// <summary>
        /// Records the language code taken by SetLanguageAndStringUI; it starts at L_EN.
        /// </summary>
        public uint currentLanguageCode = DeviceLanguageCode.L_EN;

        /// <summary>
        /// Size passed in by TargetModeInitial and handed to each new TargetModeWindow in
        /// Target_Checked; both stay 0 until TargetModeInitial runs.
        /// </summary>
        private int width_X;
        private int height_Y;

        /// <summary>
        /// Index into DisplayVariables.TargetmodeEnableList for this page's monitor, set by
        /// TargetModeInitial; LoadOLEDSettings and both Target handlers index the list with it, so
        /// it must lie within that list.
        /// </summary>
        private int selectIndex;
        /// <summary>
        /// Last window opened by Target_Checked; null until then, and each later check replaces the
        /// reference with a new window.
        /// </summary>
        TargetModeWindow targetWindow;

        /// <summary>
        /// InitializeComponent must run before InitialMode, because filling the combo boxes touches
        /// the XAML-generated controls, which are null until then.
        /// </summary>
        public OLEDSettingsPage(MainWindow mainWin)
        {
            mainWindow = mainWin;

            InitializeComponent();

            InitialMode();
        }

        /// <summary>
        /// Called by the constructor; it only fills the combo boxes, using
        /// DeviceStatus.DeviceLanguageDictionary as it stands at construction time.
        /// </summary>
        public void InitialMode()
        {
            SetComboBoxLanguage();
        }

        /// <summary>
        /// Rebuilds both combo lists in the current language while keeping the current selection.
        /// Item order is the contract with the device: the reminder list's positions 0 to 3 match
        /// the switches in LoadOLEDSettings and PixelCleaning_SelectionChanged, and the screen-move
        /// list's position is sent to the monitor as the value itself.
        /// </summary>
        private void SetComboBoxLanguage()
        {
            IList<string> pixelReminderArray = new List<string>();
            IList<string> screenMoveArray = new List<string>();

            string description = null;

            // The indexes are saved before ItemsSource is replaced and restored afterwards, so a
            // language switch keeps, for example, item 2 selected; with nothing selected the saved
            // -1 is restored as no selection.
            int pixelSelectIndex = (int)PixelReminderCombo.SelectedIndex;
            int screenSelectIndex = (int)ScreenMoveCombo.SelectedIndex;

            pixelReminderArray.Clear();
            // The same off string serves as item 0 in both lists; an entry that is not a string
            // becomes null through the as cast.
            description = DeviceStatus.DeviceLanguageDictionary["CrosshairOFF_String"] as string; pixelReminderArray.Add(description);
            description = DeviceStatus.DeviceLanguageDictionary["Hour2_String"] as string; pixelReminderArray.Add(description);
            description = DeviceStatus.DeviceLanguageDictionary["Hour4_String"] as string; pixelReminderArray.Add(description);
            description = DeviceStatus.DeviceLanguageDictionary["Hour8_String"] as string; pixelReminderArray.Add(description);
            // Assigning a new ItemsSource replaces the items, which is why the saved index is set
            // again right after.
            PixelReminderCombo.ItemsSource = pixelReminderArray;
            PixelReminderCombo.SelectedIndex = pixelSelectIndex;

            screenMoveArray.Clear();
            // Items 1 to 3 here are sent to the monitor as 1 to 3 by ScreenMove_SelectionChanged,
            // so adding or reordering entries changes the value written.
            description = DeviceStatus.DeviceLanguageDictionary["CrosshairOFF_String"] as string; screenMoveArray.Add(description);
            description = DeviceStatus.DeviceLanguageDictionary["Light_String"] as string; screenMoveArray.Add(description);
            description = DeviceStatus.DeviceLanguageDictionary["Middle_String"] as string; screenMoveArray.Add(description);
            description = DeviceStatus.DeviceLanguageDictionary["Strong_String"] as string; screenMoveArray.Add(description);
            ScreenMoveCombo.ItemsSource = screenMoveArray;
            ScreenMoveCombo.SelectedIndex = screenSelectIndex;
        }

        /// <summary>
        /// Applies per-theme label font, apply-button height and combo brushes for LunAR, Standard
        /// and ProArt; any other theme, such as NONE, leaves the controls as they are while
        /// currentPageTheme still records it.
        /// </summary>
        public void SetThemeStyle()
        {
            currentPageTheme = DeviceStatus.DeviceTheme;

            if (DeviceStatus.DeviceTheme == ThemeStyle.LunAR)
            {
                OLEDSettingsLabel.FontFamily = new FontFamily("SegoeUI");
                OLEDSettingsLabel.FontWeight = FontWeights.Bold;
                // LunAR uses a 32 px apply button; the other two themes use 36 px.
                PixelApplyBtn.Height = 32;
                // Each brush is parsed from its hex string at call time; under LunAR both combos
                // get the same value for foreground and background.
                PixelReminderCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                PixelReminderCombo.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                ScreenMoveCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                ScreenMoveCombo.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
            {
                OLEDSettingsLabel.FontFamily = new FontFamily("SegoeUI");
                OLEDSettingsLabel.FontWeight = FontWeights.Bold;
                PixelApplyBtn.Height = 36;
                PixelReminderCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                PixelReminderCombo.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                ScreenMoveCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                ScreenMoveCombo.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
            {
                // ProArt switches the label to a different font family with normal weight and
                // gives both combos their own foreground color.
                OLEDSettingsLabel.FontFamily = new FontFamily("CenturyGothicPro");
                OLEDSettingsLabel.FontWeight = FontWeights.Normal;
                PixelApplyBtn.Height = 36;
                PixelReminderCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ebebeb"));
                PixelReminderCombo.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                ScreenMoveCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ebebeb"));
                ScreenMoveCombo.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            }
        }

        /// <summary>
        /// Stores the target-window size and the monitor's slot in
        /// DisplayVariables.TargetmodeEnableList; LoadOLEDSettings and Target_Checked read these,
        /// so it has to run before them.
        /// </summary>
        public void TargetModeInitial(int X, int Y, uint deviceIndex)
        {
            width_X = X;
            height_Y = Y;
            // The cast is unchecked, so a deviceIndex above int.MaxValue wraps to a negative
            // index.
            selectIndex = (int)deviceIndex;
        }

        /// <summary>
        /// Closes the window opened by Target_Checked, if there is one; targetWindow and the
        /// DisplayVariables.TargetmodeEnableList entry are left unchanged.
        /// </summary>
        public void CloseTargetMode()
        {
            if (targetWindow != null)
            {
                targetWindow.Close();
            }
        }


        /// <summary>
        /// Only stores the handle; nothing is read from the monitor until LoadStatus.
        /// </summary>
        public void SetPresentMonitor(IntPtr monitor)
        {
            this.hMonitor = monitor;
        }

        /// <summary>
        /// Entry point before the page is shown for a monitor. The handle is stored before
        /// LoadStatus so the VCP reads go to that monitor, then the layout and font weights are
        /// applied.
        /// </summary>
        public void PagePreNavigate(IntPtr displayPtr)
        {
            // Makes the settings grid visible each time the page is entered.
            OLEDSettingsGrid.Visibility = Visibility.Visible;

            SetPresentMonitor(displayPtr);

            // Reads the monitor first; the layout step after it depends only on DisplayVariables
            // flags and the language code, not on the values read.
            LoadStatus();

            ResetLayoutByOledType();

            SetLanguageFontWeight();
        }

        /// <summary>
        /// Reapplies text after a language change: it records the new code, refreshes the language
        /// dictionary, rebuilds the combo items, then redoes the layout and font weights, because
        /// label heights and margins depend on the language.
        /// </summary>
        public void SetLanguageAndStringUI()
        {
            currentLanguageCode = DeviceStatus.DeviceLanguageCode;

            // Runs before the steps below, which read their strings from
            // DeviceStatus.DeviceLanguageDictionary.
            SetLanguageDictionary();
            SetComboBoxLanguage();

            ResetLayoutByOledType();

            // Font weight is applied last so it follows the language code just recorded.
            SetLanguageFontWeight();
        }

        /// <summary>
        /// Russian (L_RU) gets Heavy weight on the feature titles and every other language gets
        /// Medium. Both branches must list the same labels, or a label keeps the weight from the
        /// previous language.
        /// </summary>
        private void SetLanguageFontWeight()
        {
            if (DeviceStatus.DeviceLanguageCode == DeviceLanguageCode.L_RU)
            {
                DisplaySaver.FontWeight = FontWeights.Heavy;
                AdjustLogo.FontWeight = FontWeights.Heavy;
                TaskbarDetection.FontWeight = FontWeights.Heavy;
                BoundaryDetection.FontWeight = FontWeights.Heavy;
                OuterDimmingControl.FontWeight = FontWeights.Heavy;
                GlobalDimmingControl.FontWeight = FontWeights.Heavy;
                UniformBrightness.FontWeight = FontWeights.Heavy;
                TargetMode.FontWeight = FontWeights.Heavy;
                PixelCleaning.FontWeight = FontWeights.Heavy;
                PCReminder.FontWeight = FontWeights.Heavy;
                ScreenMove.FontWeight = FontWeights.Heavy;
            }
            else
            {
                DisplaySaver.FontWeight = FontWeights.Medium;
                AdjustLogo.FontWeight = FontWeights.Medium;
                TaskbarDetection.FontWeight = FontWeights.Medium;
                BoundaryDetection.FontWeight = FontWeights.Medium;
                OuterDimmingControl.FontWeight = FontWeights.Medium;
                GlobalDimmingControl.FontWeight = FontWeights.Medium;
                UniformBrightness.FontWeight = FontWeights.Medium;
                TargetMode.FontWeight = FontWeights.Medium;
                PixelCleaning.FontWeight = FontWeights.Medium;
                PCReminder.FontWeight = FontWeights.Medium;
                ScreenMove.FontWeight = FontWeights.Medium;
            }
        }

        /// <summary>
        /// Picks one of two layouts by DisplayVariables.IsSupportNewOLED and places every row by
        /// its top margin. Inside each, margins depend on language: L_FR and L_PT get the tallest
        /// descriptions, the L_DE group gets a taller logo description only, and every other
        /// language uses the base heights.
        /// </summary>
        private void ResetLayoutByOledType()
        {
            // New-OLED layout: titles switch to the screen-dimming and logo-detection strings, a
            // 1080 px content grid sits inside a 695 px viewer, and the extra rows in Grid8, Grid9
            // and Grid11 are shown.
            if (DisplayVariables.IsSupportNewOLED)
            {
                DisplaySaver.Content = DeviceStatus.DeviceLanguageDictionary["ScreenDimmingControl_String"] as string;
                AdjustLogo.Content = DeviceStatus.DeviceLanguageDictionary["LogoDetection_String"] as string;

                // The content grid is taller than the viewer, so lower rows are reached by
                // scrolling; SetNewOLEDUIMarginByFlags may shrink the 1080 later.
                OLEDControlGrid.Height = 695;
                OLEDControlScrollViewer.Height = 695;
                OLEDControlSubGrid.Height = 1080;

                // Grid7 is at 664 in the older layout and 600 here; ResetNewOLEDUIMargin sets the
                // same 600 again.
                Grid7.Margin = new Thickness(0, 600, 0, 0);
                Grid8.Visibility = Visibility.Visible;
                Grid9.Visibility = Visibility.Visible;
                Grid11.Visibility=Visibility.Visible;

                // The three calls must run in this order: hide all four optional rows, show those
                // whose DisplayVariables flags are set, then set the base margins that the
                // language branch below partly overrides.
                SetNewOLEDHidden();
                SetNewOLEDVisibilityByFlags();
                ResetNewOLEDUIMargin();

                // Compared with the default branch, L_FR and L_PT double the screen-saver and logo
                // description heights to 56 and push the rows from Grid1 down by 16 or 32 px, for
                // example Grid2 from 162 to 194 and UniformBrightness from 536 to 568. The four
                // optional rows keep their base margins.
                if (DeviceStatus.DeviceLanguageCode == DeviceLanguageCode.L_FR || DeviceStatus.DeviceLanguageCode == DeviceLanguageCode.L_PT)
                {
                    DisplaySaverDescripte.Height = 56;
                    DisplaySaverText.Height = 56;
                    Grid1.Margin = new Thickness(0, 96, 0, 0);
                    AdjustLogo.Margin = new Thickness(0, 114, 0, 0);
                    AdjustLogoDescripte.Margin = new Thickness(0, 139, 0, 0);
                    AdjustCB.Margin = new Thickness(0, 128, 12, 0);
                    AdjustLogoDescripte.Height = 56;
                    AdjustLogoText.Height = 56;
                    Grid2.Margin = new Thickness(0, 194, 0, 0);
                    UniformBrightness.Margin = new Thickness(0, 568, 0, 0);
                    UniformBrightnessDescripte.Margin = new Thickness(0, 593, 0, 0);
                    UniformCB.Margin = new Thickness(0, 582, 12, 0);
                    Grid3.Margin = new Thickness(0, 276, 0, 0);
                    TargetMode.Margin = new Thickness(0, 650, 0, 0);
                    TargetModeDescripte.Margin = new Thickness(0, 675, 0, 0);
                    TargetCB.Margin = new Thickness(0, 664, 12, 0);
                    Grid4.Margin = new Thickness(0, 386, 0, 0);
                    PixelCleaning.Margin = new Thickness(0, 732, 0, 0);
                    PixelCleaningDescripte.Margin = new Thickness(0, 757, 0, 0);
                    PixelApplyBtn.Margin = new Thickness(0, 738, 12, 0);
                    Grid5.Margin = new Thickness(0, 468, 0, 0);
                    PCReminder.Margin = new Thickness(0, 814, 0, 0);
                    PCReminderDescripte.Margin = new Thickness(0, 839, 0, 0);
                    PixelReminderCombo.Margin = new Thickness(5, 871, 0, 0);
                    Grid10.Margin = new Thickness(0, 924, 0, 0);
                    ScreenMove.Margin = new Thickness(0, 942, 0, 0);
                    ScreenMoveDescripte.Margin = new Thickness(0, 967, 0, 0);
                    ScreenMoveCombo.Margin = new Thickness(5, 999, 0, 0);
                }
                else if(DeviceStatus.DeviceLanguageCode == DeviceLanguageCode.L_DE || DeviceStatus.DeviceLanguageCode == DeviceLanguageCode.L_ES || DeviceStatus.DeviceLanguageCode == DeviceLanguageCode.L_FRC || DeviceStatus.DeviceLanguageCode == DeviceLanguageCode.L_IT || DeviceStatus.DeviceLanguageCode == DeviceLanguageCode.L_PTB || DeviceStatus.DeviceLanguageCode == DeviceLanguageCode.L_SE || DeviceStatus.DeviceLanguageCode == DeviceLanguageCode.L_CAI || DeviceStatus.DeviceLanguageCode == DeviceLanguageCode.L_PLA)
                {
                    // This group keeps a 28 px screen-saver description but gives the logo
                    // description 56 px, so the rows from Grid2 down sit 16 px lower than in the
                    // default branch, for example Grid2 at 178 instead of 162.
                    DisplaySaverDescripte.Height = 28;
                    DisplaySaverText.Height = 28;
                    Grid1.Margin = new Thickness(0, 80, 0, 0);
                    AdjustLogo.Margin = new Thickness(0, 98, 0, 0);
                    AdjustLogoDescripte.Margin = new Thickness(0, 123, 0, 0);
                    AdjustCB.Margin = new Thickness(0, 112, 12, 0);
                    AdjustLogoDescripte.Height = 56;
                    AdjustLogoText.Height = 56;
                    Grid2.Margin = new Thickness(0, 178, 0, 0);
                    UniformBrightness.Margin = new Thickness(0, 552, 0, 0);
                    UniformBrightnessDescripte.Margin = new Thickness(0, 577, 0, 0);
                    UniformCB.Margin = new Thickness(0, 566, 12, 0);
                    Grid3.Margin = new Thickness(0, 260, 0, 0);
                    TargetMode.Margin = new Thickness(0, 634, 0, 0);
                    TargetModeDescripte.Margin = new Thickness(0, 659, 0, 0);
                    TargetCB.Margin = new Thickness(0, 648, 12, 0);
                    Grid4.Margin = new Thickness(0, 370, 0, 0);
                    PixelCleaning.Margin = new Thickness(0, 716, 0, 0);
                    PixelCleaningDescripte.Margin = new Thickness(0, 741, 0, 0);
                    PixelApplyBtn.Margin = new Thickness(0, 722, 12, 0);
                    Grid5.Margin = new Thickness(0, 452, 0, 0);
                    PCReminder.Margin = new Thickness(0, 798, 0, 0);
                    PCReminderDescripte.Margin = new Thickness(0, 823, 0, 0);
                    PixelReminderCombo.Margin = new Thickness(5, 855, 0, 0);
                    Grid10.Margin = new Thickness(0, 908, 0, 0);
                    ScreenMove.Margin = new Thickness(0, 926, 0, 0);
                    ScreenMoveDescripte.Margin = new Thickness(0, 951, 0, 0);
                    ScreenMoveCombo.Margin = new Thickness(5, 983, 0, 0);
                }
                else
                {
                    // Default new-OLED margins; for the controls that ResetNewOLEDUIMargin also
                    // sets, these values are the same as its own.
                    DisplaySaverDescripte.Height = 28;
                    DisplaySaverText.Height = 28;
                    Grid1.Margin = new Thickness(0, 80, 0, 0);
                    AdjustLogo.Margin = new Thickness(0, 98, 0, 0);
                    AdjustLogoDescripte.Margin = new Thickness(0, 123, 0, 0);
                    AdjustCB.Margin = new Thickness(0, 112, 12, 0);
                    AdjustLogoDescripte.Height = 28;
                    AdjustLogoText.Height = 28;
                    Grid2.Margin = new Thickness(0, 162, 0, 0);
                    UniformBrightness.Margin = new Thickness(0, 536, 0, 0);
                    UniformBrightnessDescripte.Margin = new Thickness(0, 561, 0, 0);
                    UniformCB.Margin = new Thickness(0, 550, 12, 0);
                    Grid3.Margin = new Thickness(0, 244, 0, 0);
                    TargetMode.Margin = new Thickness(0, 618, 0, 0);
                    TargetModeDescripte.Margin = new Thickness(0, 643, 0, 0);
                    TargetCB.Margin = new Thickness(0, 632, 12, 0);
                    Grid4.Margin = new Thickness(0, 354, 0, 0);
                    PixelCleaning.Margin = new Thickness(0, 700, 0, 0);
                    PixelCleaningDescripte.Margin = new Thickness(0, 725, 0, 0);
                    PixelApplyBtn.Margin = new Thickness(0, 706, 12, 0);
                    Grid5.Margin = new Thickness(0, 436, 0, 0);
                    PCReminder.Margin = new Thickness(0, 782, 0, 0);
                    PCReminderDescripte.Margin = new Thickness(0, 807, 0, 0);
                    PixelReminderCombo.Margin = new Thickness(5, 839, 0, 0);
                    Grid10.Margin = new Thickness(0, 892, 0, 0);
                    ScreenMove.Margin = new Thickness(0, 910, 0, 0);
                    ScreenMoveDescripte.Margin = new Thickness(0, 935, 0, 0);
                    ScreenMoveCombo.Margin = new Thickness(5, 967, 0, 0);
                }

                // Runs after the language margins, so for each unsupported feature it rewrites the
                // rows below it from the base positions along with the height of
                // OLEDControlSubGrid; for those rows the 16 or 32 px language shift is then
                // replaced.
                SetNewOLEDUIMarginByFlags();
            }
            else
            {
                // Older layout: the original titles, a 702 px content grid equal to its viewer
                // height, Grid7 at 664, and the new-OLED rows Grid8, Grid9 and Grid11 hidden.
                DisplaySaver.Content = DeviceStatus.DeviceLanguageDictionary["DisplaySaver_String"] as string;
                AdjustLogo.Content = DeviceStatus.DeviceLanguageDictionary["AdjustLogo_String"] as string;

                OLEDControlGrid.Height = 702;
                OLEDControlScrollViewer.Height = 702;
                OLEDControlSubGrid.Height = 702;

                Grid7.Margin = new Thickness(0, 664, 0, 0);
                Grid8.Visibility = Visibility.Hidden;
                Grid9.Visibility = Visibility.Hidden;
                Grid11.Visibility = Visibility.Hidden;

                // Hides the four optional rows whatever the DisplayVariables flags say, since no
                // margins for them are set in this branch.
                SetNewOLEDHidden();

                // Same language grouping as the new layout but with the shorter rows; L_FR and
                // L_PT double both description heights, and Grid6, not Grid10, sits just above
                // ScreenMove.
                if (DeviceStatus.DeviceLanguageCode == DeviceLanguageCode.L_FR || DeviceStatus.DeviceLanguageCode == DeviceLanguageCode.L_PT)
                {
                    DisplaySaverDescripte.Height = 56;
                    DisplaySaverText.Height = 56;
                    Grid1.Margin = new Thickness(0, 96, 0, 0);
                    AdjustLogo.Margin = new Thickness(0, 114, 0, 0);
                    AdjustLogoDescripte.Margin = new Thickness(0, 139, 0, 0);
                    AdjustCB.Margin = new Thickness(0, 128, 12, 0);
                    AdjustLogoDescripte.Height = 56;
                    AdjustLogoText.Height = 56;
                    Grid2.Margin = new Thickness(0, 194, 0, 0);
                    UniformBrightness.Margin = new Thickness(0, 212, 0, 0);
                    UniformBrightnessDescripte.Margin = new Thickness(0, 237, 0, 0);
                    UniformCB.Margin = new Thickness(0, 226, 12, 0);
                    Grid3.Margin = new Thickness(0, 276, 0, 0);
                    TargetMode.Margin = new Thickness(0, 294, 0, 0);
                    TargetModeDescripte.Margin = new Thickness(0, 319, 0, 0);
                    TargetCB.Margin = new Thickness(0, 308, 12, 0);
                    Grid4.Margin = new Thickness(0, 358, 0, 0);
                    PixelCleaning.Margin = new Thickness(0, 376, 0, 0);
                    PixelCleaningDescripte.Margin = new Thickness(0, 401, 0, 0);
                    PixelApplyBtn.Margin = new Thickness(0, 382, 12, 0);
                    Grid5.Margin = new Thickness(0, 440, 0, 0);
                    PCReminder.Margin = new Thickness(0, 458, 0, 0);
                    PCReminderDescripte.Margin = new Thickness(0, 483, 0, 0);
                    PixelReminderCombo.Margin = new Thickness(5, 515, 0, 0);
                    Grid6.Margin = new Thickness(0, 568, 0, 0);
                    ScreenMove.Margin = new Thickness(0, 586, 0, 0);
                    ScreenMoveDescripte.Margin = new Thickness(0, 611, 0, 0);
                    ScreenMoveCombo.Margin = new Thickness(5, 643, 0, 0);
                }
                else if (DeviceStatus.DeviceLanguageCode == DeviceLanguageCode.L_DE || DeviceStatus.DeviceLanguageCode == DeviceLanguageCode.L_ES || DeviceStatus.DeviceLanguageCode == DeviceLanguageCode.L_FRC || DeviceStatus.DeviceLanguageCode == DeviceLanguageCode.L_IT || DeviceStatus.DeviceLanguageCode == DeviceLanguageCode.L_PTB || DeviceStatus.DeviceLanguageCode == DeviceLanguageCode.L_SE || DeviceStatus.DeviceLanguageCode == DeviceLanguageCode.L_CAI || DeviceStatus.DeviceLanguageCode == DeviceLanguageCode.L_PLA)
                {
                    // On the older layout the L_DE group only grows the logo description to 56 px,
                    // and the rows from Grid2 down sit 16 px lower than in the default branch.
                    DisplaySaverDescripte.Height = 28;
                    DisplaySaverText.Height = 28;
                    Grid1.Margin = new Thickness(0, 80, 0, 0);
                    AdjustLogo.Margin = new Thickness(0, 98, 0, 0);
                    AdjustLogoDescripte.Margin = new Thickness(0, 123, 0, 0);
                    AdjustCB.Margin = new Thickness(0, 112, 12, 0);
                    AdjustLogoDescripte.Height = 56;
                    AdjustLogoText.Height = 56;
                    Grid2.Margin = new Thickness(0, 178, 0, 0);
                    UniformBrightness.Margin = new Thickness(0, 195, 0, 0);
                    UniformBrightnessDescripte.Margin = new Thickness(0, 220, 0, 0);
                    UniformCB.Margin = new Thickness(0, 207, 12, 0);
                    Grid3.Margin = new Thickness(0, 260, 0, 0);
                    TargetMode.Margin = new Thickness(0, 276, 0, 0);
                    TargetModeDescripte.Margin = new Thickness(0, 301, 0, 0);
                    TargetCB.Margin = new Thickness(0, 288, 12, 0);
                    Grid4.Margin = new Thickness(0, 342, 0, 0);
                    PixelCleaning.Margin = new Thickness(0, 357, 0, 0);
                    PixelCleaningDescripte.Margin = new Thickness(0, 382, 0, 0);
                    PixelApplyBtn.Margin = new Thickness(0, 363, 12, 0);
                    Grid5.Margin = new Thickness(0, 424, 0, 0);
                    PCReminder.Margin = new Thickness(0, 442, 0, 0);
                    PCReminderDescripte.Margin = new Thickness(0, 467, 0, 0);
                    PixelReminderCombo.Margin = new Thickness(5, 499, 0, 0);
                    Grid6.Margin = new Thickness(0, 552, 0, 0);
                    ScreenMove.Margin = new Thickness(0, 575, 0, 0);
                    ScreenMoveDescripte.Margin = new Thickness(0, 600, 0, 0);
                    ScreenMoveCombo.Margin = new Thickness(5, 632, 0, 0);
                }
                else
                {
                    // Base older-layout margins used by every other language.
                    DisplaySaverDescripte.Height = 28;
                    DisplaySaverText.Height = 28;
                    Grid1.Margin = new Thickness(0, 80, 0, 0);
                    AdjustLogo.Margin = new Thickness(0, 98, 0, 0);
                    AdjustLogoDescripte.Margin = new Thickness(0, 122, 0, 0);
                    AdjustCB.Margin = new Thickness(0, 110, 12, 0);
                    AdjustLogoDescripte.Height = 28;
                    AdjustLogoText.Height = 28;
                    Grid2.Margin = new Thickness(0, 162, 0, 0);
                    UniformBrightness.Margin = new Thickness(0, 179, 0, 0);
                    UniformBrightnessDescripte.Margin = new Thickness(0, 204, 0, 0);
                    UniformCB.Margin = new Thickness(0, 191, 12, 0);
                    Grid3.Margin = new Thickness(0, 244, 0, 0);
                    TargetMode.Margin = new Thickness(0, 260, 0, 0);
                    TargetModeDescripte.Margin = new Thickness(0, 285, 0, 0);
                    TargetCB.Margin = new Thickness(0, 272, 12, 0);
                    Grid4.Margin = new Thickness(0, 326, 0, 0);
                    PixelCleaning.Margin = new Thickness(0, 341, 0, 0);
                    PixelCleaningDescripte.Margin = new Thickness(0, 366, 0, 0);
                    PixelApplyBtn.Margin = new Thickness(0, 347, 12, 0);
                    Grid5.Margin = new Thickness(0, 408, 0, 0);
                    PCReminder.Margin = new Thickness(0, 426, 0, 0);
                    PCReminderDescripte.Margin = new Thickness(0, 451, 0, 0);
                    PixelReminderCombo.Margin = new Thickness(5, 483, 0, 0);
                    Grid6.Margin = new Thickness(0, 536, 0, 0);
                    ScreenMove.Margin = new Thickness(0, 559, 0, 0);
                    ScreenMoveDescripte.Margin = new Thickness(0, 584, 0, 0);
                    ScreenMoveCombo.Margin = new Thickness(5, 616, 0, 0);
                }
            }
        }

        /// <summary>
        /// Hides title, description and check box of the four optional rows; both layout branches
        /// call it first so a row shown by an earlier call does not stay visible.
        /// </summary>
        private void SetNewOLEDHidden()
        {
            TaskbarDetection.Visibility = Visibility.Hidden;
            TaskbarDetectionDescripte.Visibility = Visibility.Hidden;
            TaskbarCB.Visibility = Visibility.Hidden;
            BoundaryDetection.Visibility = Visibility.Hidden;
            BoundaryDetectionDescripte.Visibility = Visibility.Hidden;
            BoundaryCB.Visibility = Visibility.Hidden;
            OuterDimmingControl.Visibility = Visibility.Hidden;
            OuterDimmingControlDescripte.Visibility = Visibility.Hidden;
            OuterDimmingCB.Visibility = Visibility.Hidden;
            GlobalDimmingControl.Visibility = Visibility.Hidden;
            GlobalDimmingControlDescripte.Visibility = Visibility.Hidden;
            GlobalDimmingCB.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Shows each optional row only when its DisplayVariables flag is set; a row left Hidden
        /// still has its margin position, and SetNewOLEDUIMarginByFlags closes that gap.
        /// </summary>
        private void SetNewOLEDVisibilityByFlags()
        {
            if (DisplayVariables.IsSupportTaskbarDetection)
            {
                TaskbarDetection.Visibility = Visibility.Visible;
                TaskbarDetectionDescripte.Visibility = Visibility.Visible;
                TaskbarCB.Visibility = Visibility.Visible;
            }

            if (DisplayVariables.IsSupportBoundaryDetection)
            {
                BoundaryDetection.Visibility = Visibility.Visible;
                BoundaryDetectionDescripte.Visibility = Visibility.Visible;
                BoundaryCB.Visibility = Visibility.Visible;
            }

            if (DisplayVariables.IsSupportOuterDimmingControl)
            {
                OuterDimmingControl.Visibility = Visibility.Visible;
                OuterDimmingControlDescripte.Visibility = Visibility.Visible;
                OuterDimmingCB.Visibility = Visibility.Visible;
            }

            if (DisplayVariables.IsSupportGlobalDimmingControl)
            {
                GlobalDimmingControl.Visibility = Visibility.Visible;
                GlobalDimmingControlDescripte.Visibility = Visibility.Visible;
                GlobalDimmingCB.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Base new-OLED positions with all four optional rows present. Grid3 to Grid11 sit at 244,
        /// 354, 436, 518, 600, 682, 764, 892 and 1020, steps of 82 except 110 from Grid3 to Grid4
        /// and 128 for the last two; SetNewOLEDUIMarginByFlags subtracts from these same numbers,
        /// so a change here must be repeated there.
        /// </summary>
        private void ResetNewOLEDUIMargin()
        {
            Grid3.Margin = new Thickness(0, 244, 0, 0);
            Grid4.Margin = new Thickness(0, 354, 0, 0);
            Grid5.Margin = new Thickness(0, 436, 0, 0);
            Grid6.Margin = new Thickness(0, 518, 0, 0);
            Grid7.Margin = new Thickness(0, 600, 0, 0);
            Grid8.Margin = new Thickness(0, 682, 0, 0);
            Grid9.Margin = new Thickness(0, 764, 0, 0);
            Grid10.Margin = new Thickness(0, 892, 0, 0);
            Grid11.Margin = new Thickness(0, 1020, 0, 0);

            // Row order from the top is taskbar 180, boundary 262, outer dimming 372, global
            // dimming 454, then uniform brightness 536; in each check-box row the box sits 14 px
            // and the description 25 px below the title.
            TaskbarDetection.Margin = new Thickness(0, 180, 0, 0);
            TaskbarDetectionDescripte.Margin = new Thickness(0, 205, 0, 0);
            TaskbarCB.Margin = new Thickness(0, 194, 12, 0);
            BoundaryDetection.Margin = new Thickness(0, 262, 0, 0);
            BoundaryDetectionDescripte.Margin = new Thickness(0, 287, 0, 0);
            BoundaryCB.Margin = new Thickness(0, 276, 12, 0);
            OuterDimmingControl.Margin = new Thickness(0, 372, 0, 0);
            OuterDimmingControlDescripte.Margin = new Thickness(0, 397, 0, 0);
            OuterDimmingCB.Margin = new Thickness(0, 386, 12, 0);
            GlobalDimmingControl.Margin = new Thickness(0, 454, 0, 0);
            GlobalDimmingControlDescripte.Margin = new Thickness(0, 479, 0, 0);
            GlobalDimmingCB.Margin = new Thickness(0, 468, 12, 0);
            UniformBrightness.Margin = new Thickness(0, 536, 0, 0);
            UniformBrightnessDescripte.Margin = new Thickness(0, 561, 0, 0);
            UniformCB.Margin = new Thickness(0, 550, 12, 0);
            TargetMode.Margin = new Thickness(0, 618, 0, 0);
            TargetModeDescripte.Margin = new Thickness(0, 643, 0, 0);
            TargetCB.Margin = new Thickness(0, 632, 12, 0);
            PixelCleaning.Margin = new Thickness(0, 700, 0, 0);
            PixelCleaningDescripte.Margin = new Thickness(0, 725, 0, 0);
            PixelApplyBtn.Margin = new Thickness(0, 706, 12, 0);
            PCReminder.Margin = new Thickness(0, 782, 0, 0);
            PCReminderDescripte.Margin = new Thickness(0, 807, 0, 0);
            PixelReminderCombo.Margin = new Thickness(5, 839, 0, 0);
            ScreenMove.Margin = new Thickness(0, 910, 0, 0);
            ScreenMoveDescripte.Margin = new Thickness(0, 935, 0, 0);
            ScreenMoveCombo.Margin = new Thickness(5, 967, 0, 0);
        }

        /// <summary>
        /// Closes the gaps left by unsupported optional rows by moving every lower row up by Offset
        /// and shrinking OLEDControlSubGrid to 1080 - Offset. The rows take 82 (taskbar), 110
        /// (boundary), 82 (outer dimming) and 82 (global dimming) px; each block recomputes the sum
        /// for its own row and every missing row above it, so the last block that runs sets the
        /// final positions.
        /// </summary>
        private void SetNewOLEDUIMarginByFlags()
        {
            // Starts as the taskbar row's height, the offset used when only that row is missing.
            int Offset = 82;

            // Taskbar row missing: Grid3 is hidden and everything from Grid4 down moves up 82, for
            // example Grid4 from 354 to 272 and the content grid from 1080 to 998.
            if (!DisplayVariables.IsSupportTaskbarDetection)
            {
                OLEDControlSubGrid.Height = 1080 - Offset;
                Grid3.Visibility = Visibility.Hidden;
                Grid4.Margin = new Thickness(0, 354 - Offset, 0, 0);
                Grid5.Margin = new Thickness(0, 436 - Offset, 0, 0);
                Grid6.Margin = new Thickness(0, 518 - Offset, 0, 0);
                Grid7.Margin = new Thickness(0, 600 - Offset, 0, 0);
                Grid8.Margin = new Thickness(0, 682 - Offset, 0, 0);
                Grid9.Margin = new Thickness(0, 764 - Offset, 0, 0);
                Grid10.Margin = new Thickness(0, 892 - Offset, 0, 0);
                Grid11.Margin = new Thickness(0, 1020 - Offset, 0, 0);

                // The boundary row takes the taskbar row's place: 262 - 82 = 180.
                BoundaryDetection.Margin = new Thickness(0, 262 - Offset, 0, 0);
                BoundaryDetectionDescripte.Margin = new Thickness(0, 287 - Offset, 0, 0);
                BoundaryCB.Margin = new Thickness(0, 276 - Offset, 12, 0);
                OuterDimmingControl.Margin = new Thickness(0, 372 - Offset, 0, 0);
                OuterDimmingControlDescripte.Margin = new Thickness(0, 397 - Offset, 0, 0);
                OuterDimmingCB.Margin = new Thickness(0, 386 - Offset, 12, 0);
                GlobalDimmingControl.Margin = new Thickness(0, 454 - Offset, 0, 0);
                GlobalDimmingControlDescripte.Margin = new Thickness(0, 479 - Offset, 0, 0);
                GlobalDimmingCB.Margin = new Thickness(0, 468 - Offset, 12, 0);
                UniformBrightness.Margin = new Thickness(0, 536 - Offset, 0, 0);
                UniformBrightnessDescripte.Margin = new Thickness(0, 561 - Offset, 0, 0);
                UniformCB.Margin = new Thickness(0, 550 - Offset, 12, 0);
                TargetMode.Margin = new Thickness(0, 618 - Offset, 0, 0);
                TargetModeDescripte.Margin = new Thickness(0, 643 - Offset, 0, 0);
                TargetCB.Margin = new Thickness(0, 632 - Offset, 12, 0);
                PixelCleaning.Margin = new Thickness(0, 700 - Offset, 0, 0);
                PixelCleaningDescripte.Margin = new Thickness(0, 725 - Offset, 0, 0);
                PixelApplyBtn.Margin = new Thickness(0, 706 - Offset, 12, 0);
                PCReminder.Margin = new Thickness(0, 782 - Offset, 0, 0);
                PCReminderDescripte.Margin = new Thickness(0, 807 - Offset, 0, 0);
                PixelReminderCombo.Margin = new Thickness(5, 839 - Offset, 0, 0);
                ScreenMove.Margin = new Thickness(0, 910 - Offset, 0, 0);
                ScreenMoveDescripte.Margin = new Thickness(0, 935 - Offset, 0, 0);
                ScreenMoveCombo.Margin = new Thickness(5, 967 - Offset, 0, 0);
            }

            // Boundary row missing: 110 when only it is gone, 192 (110 + 82) when the taskbar row
            // is gone too; margins set by the block above are overwritten with this larger offset.
            if (!DisplayVariables.IsSupportBoundaryDetection)
            {
                if (DisplayVariables.IsSupportTaskbarDetection)
                {
                    Offset = 110;
                }
                else
                {
                    Offset = 192;
                }
                // For example, with both rows missing the content grid becomes 1080 - 192 = 888.
                OLEDControlSubGrid.Height = 1080 - Offset;
                Grid4.Visibility = Visibility.Hidden;
                Grid5.Margin = new Thickness(0, 436 - Offset, 0, 0);
                Grid6.Margin = new Thickness(0, 518 - Offset, 0, 0);
                Grid7.Margin = new Thickness(0, 600 - Offset, 0, 0);
                Grid8.Margin = new Thickness(0, 682 - Offset, 0, 0);
                Grid9.Margin = new Thickness(0, 764 - Offset, 0, 0);
                Grid10.Margin = new Thickness(0, 892 - Offset, 0, 0);
                Grid11.Margin = new Thickness(0, 1020 - Offset, 0, 0);

                OuterDimmingControl.Margin = new Thickness(0, 372 - Offset, 0, 0);
                OuterDimmingControlDescripte.Margin = new Thickness(0, 397 - Offset, 0, 0);
                OuterDimmingCB.Margin = new Thickness(0, 386 - Offset, 12, 0);
                GlobalDimmingControl.Margin = new Thickness(0, 454 - Offset, 0, 0);
                GlobalDimmingControlDescripte.Margin = new Thickness(0, 479 - Offset, 0, 0);
                GlobalDimmingCB.Margin = new Thickness(0, 468 - Offset, 12, 0);
                UniformBrightness.Margin = new Thickness(0, 536 - Offset, 0, 0);
                UniformBrightnessDescripte.Margin = new Thickness(0, 561 - Offset, 0, 0);
                UniformCB.Margin = new Thickness(0, 550 - Offset, 12, 0);
                TargetMode.Margin = new Thickness(0, 618 - Offset, 0, 0);
                TargetModeDescripte.Margin = new Thickness(0, 643 - Offset, 0, 0);
                TargetCB.Margin = new Thickness(0, 632 - Offset, 12, 0);
                PixelCleaning.Margin = new Thickness(0, 700 - Offset, 0, 0);
                PixelCleaningDescripte.Margin = new Thickness(0, 725 - Offset, 0, 0);
                PixelApplyBtn.Margin = new Thickness(0, 706 - Offset, 12, 0);
                PCReminder.Margin = new Thickness(0, 782 - Offset, 0, 0);
                PCReminderDescripte.Margin = new Thickness(0, 807 - Offset, 0, 0);
                PixelReminderCombo.Margin = new Thickness(5, 839 - Offset, 0, 0);
                ScreenMove.Margin = new Thickness(0, 910 - Offset, 0, 0);
                ScreenMoveDescripte.Margin = new Thickness(0, 935 - Offset, 0, 0);
                ScreenMoveCombo.Margin = new Thickness(5, 967 - Offset, 0, 0);
            }

            // Outer-dimming row missing: 82 for itself plus 82 if the taskbar row is missing and
            // 110 if the boundary row is, giving 82, 164, 192 or 274; the four branches cover
            // every combination of those two flags.
            if (!DisplayVariables.IsSupportOuterDimmingControl)
            {
                if (DisplayVariables.IsSupportTaskbarDetection && DisplayVariables.IsSupportBoundaryDetection)
                {
                    Offset = 82;
                }
                else if (!DisplayVariables.IsSupportTaskbarDetection && DisplayVariables.IsSupportBoundaryDetection)
                {
                    Offset = 164;
                }
                else if (DisplayVariables.IsSupportTaskbarDetection && !DisplayVariables.IsSupportBoundaryDetection)
                {
                    Offset = 192;
                }
                else if (!DisplayVariables.IsSupportTaskbarDetection && !DisplayVariables.IsSupportBoundaryDetection)
                {
                    Offset = 274;
                }
                // For example, with the taskbar row present and the boundary and outer-dimming
                // rows missing, Offset is 192 and GlobalDimmingControl moves from 454 to 262.
                OLEDControlSubGrid.Height = 1080 - Offset;
                Grid5.Visibility = Visibility.Hidden;
                Grid6.Margin = new Thickness(0, 518 - Offset, 0, 0);
                Grid7.Margin = new Thickness(0, 600 - Offset, 0, 0);
                Grid8.Margin = new Thickness(0, 682 - Offset, 0, 0);
                Grid9.Margin = new Thickness(0, 764 - Offset, 0, 0);
                Grid10.Margin = new Thickness(0, 892 - Offset, 0, 0);
                Grid11.Margin = new Thickness(0, 1020 - Offset, 0, 0);

                GlobalDimmingControl.Margin = new Thickness(0, 454 - Offset, 0, 0);
                GlobalDimmingControlDescripte.Margin = new Thickness(0, 479 - Offset, 0, 0);
                GlobalDimmingCB.Margin = new Thickness(0, 468 - Offset, 12, 0);
                UniformBrightness.Margin = new Thickness(0, 536 - Offset, 0, 0);
                UniformBrightnessDescripte.Margin = new Thickness(0, 561 - Offset, 0, 0);
                UniformCB.Margin = new Thickness(0, 550 - Offset, 12, 0);
                TargetMode.Margin = new Thickness(0, 618 - Offset, 0, 0);
                TargetModeDescripte.Margin = new Thickness(0, 643 - Offset, 0, 0);
                TargetCB.Margin = new Thickness(0, 632 - Offset, 12, 0);
                PixelCleaning.Margin = new Thickness(0, 700 - Offset, 0, 0);
                PixelCleaningDescripte.Margin = new Thickness(0, 725 - Offset, 0, 0);
                PixelApplyBtn.Margin = new Thickness(0, 706 - Offset, 12, 0);
                PCReminder.Margin = new Thickness(0, 782 - Offset, 0, 0);
                PCReminderDescripte.Margin = new Thickness(0, 807 - Offset, 0, 0);
                PixelReminderCombo.Margin = new Thickness(5, 839 - Offset, 0, 0);
                ScreenMove.Margin = new Thickness(0, 910 - Offset, 0, 0);
                ScreenMoveDescripte.Margin = new Thickness(0, 935 - Offset, 0, 0);
                ScreenMoveCombo.Margin = new Thickness(5, 967 - Offset, 0, 0);
            }

            // Global-dimming row missing: 82 for itself plus 82, 110 and 82 for a missing taskbar,
            // boundary and outer-dimming row; the eight branches list each combination, from 82
            // with all three present to 356 with none.
            if (!DisplayVariables.IsSupportGlobalDimmingControl)
            {
                if (DisplayVariables.IsSupportTaskbarDetection && DisplayVariables.IsSupportBoundaryDetection && DisplayVariables.IsSupportOuterDimmingControl)
                {
                    Offset = 82;
                }
                else if (!DisplayVariables.IsSupportTaskbarDetection && DisplayVariables.IsSupportBoundaryDetection && DisplayVariables.IsSupportOuterDimmingControl)
                {
                    Offset = 164;
                }
                else if (DisplayVariables.IsSupportTaskbarDetection && !DisplayVariables.IsSupportBoundaryDetection && DisplayVariables.IsSupportOuterDimmingControl)
                {
                    Offset = 192;
                }
                else if (DisplayVariables.IsSupportTaskbarDetection && DisplayVariables.IsSupportBoundaryDetection && !DisplayVariables.IsSupportOuterDimmingControl)
                {
                    Offset = 164;
                }
                else if (!DisplayVariables.IsSupportTaskbarDetection && !DisplayVariables.IsSupportBoundaryDetection && DisplayVariables.IsSupportOuterDimmingControl)
                {
                    Offset = 274;
                }
                else if (!DisplayVariables.IsSupportTaskbarDetection && DisplayVariables.IsSupportBoundaryDetection && !DisplayVariables.IsSupportOuterDimmingControl)
                {
                    Offset = 246;
                }
                else if (DisplayVariables.IsSupportTaskbarDetection && !DisplayVariables.IsSupportBoundaryDetection && !DisplayVariables.IsSupportOuterDimmingControl)
                {
                    Offset = 274;
                }
                else if (!DisplayVariables.IsSupportTaskbarDetection && !DisplayVariables.IsSupportBoundaryDetection && !DisplayVariables.IsSupportOuterDimmingControl)
                {
                    Offset = 356;
                }
                // With all four rows missing this gives 1080 - 356 = 724, and UniformBrightness
                // rises from 536 to 180, the taskbar row's base position.
                OLEDControlSubGrid.Height = 1080 - Offset;
                Grid6.Visibility = Visibility.Hidden;
                Grid7.Margin = new Thickness(0, 600 - Offset, 0, 0);
                Grid8.Margin = new Thickness(0, 682 - Offset, 0, 0);
                Grid9.Margin = new Thickness(0, 764 - Offset, 0, 0);
                Grid10.Margin = new Thickness(0, 892 - Offset, 0, 0);
                Grid11.Margin = new Thickness(0, 1020 - Offset, 0, 0);

                UniformBrightness.Margin = new Thickness(0, 536 - Offset, 0, 0);
                UniformBrightnessDescripte.Margin = new Thickness(0, 561 - Offset, 0, 0);
                UniformCB.Margin = new Thickness(0, 550 - Offset, 12, 0);
                TargetMode.Margin = new Thickness(0, 618 - Offset, 0, 0);
                TargetModeDescripte.Margin = new Thickness(0, 643 - Offset, 0, 0);
                TargetCB.Margin = new Thickness(0, 632 - Offset, 12, 0);
                PixelCleaning.Margin = new Thickness(0, 700 - Offset, 0, 0);
                PixelCleaningDescripte.Margin = new Thickness(0, 725 - Offset, 0, 0);
                PixelApplyBtn.Margin = new Thickness(0, 706 - Offset, 12, 0);
                PCReminder.Margin = new Thickness(0, 782 - Offset, 0, 0);
                PCReminderDescripte.Margin = new Thickness(0, 807 - Offset, 0, 0);
                PixelReminderCombo.Margin = new Thickness(5, 839 - Offset, 0, 0);
                ScreenMove.Margin = new Thickness(0, 910 - Offset, 0, 0);
                ScreenMoveDescripte.Margin = new Thickness(0, 935 - Offset, 0, 0);
                ScreenMoveCombo.Margin = new Thickness(5, 967 - Offset, 0, 0);
            }

            // While at least one optional row is shown, the content grid is kept at least 790 px
            // tall; with all four unsupported it keeps the height computed above.
            if(DisplayVariables.IsSupportTaskbarDetection || DisplayVariables.IsSupportBoundaryDetection || DisplayVariables.IsSupportOuterDimmingControl || DisplayVariables.IsSupportGlobalDimmingControl)
            {
                if(OLEDControlSubGrid.Height <= 790)
                {
                    OLEDControlSubGrid.Height = 790;
                }
            }
        }

        /// <summary>
        /// Loads the monitor's settings with mainWindow.IsLoadAndSet lowered, so the Checked and
        /// Unchecked handlers raised by setting IsChecked neither write back to the monitor nor
        /// send count events. If LoadOLEDSettings throws, the flag stays false and those handlers
        /// stay inactive afterwards.
        /// </summary>
        public void LoadStatus()
        {
            mainWindow.IsLoadAndSet = false;

            LoadOLEDSettings();

            mainWindow.IsLoadAndSet = true;
        }

        /// <summary>
        /// Reads three groups of values from the monitor through VCPAPI and pushes them into the
        /// controls on the UI thread. Toggle states come from one bit field, the reminder from a
        /// device code mapped to a combo position, and target mode from DisplayVariables rather
        /// than the monitor.
        /// </summary>
        public void LoadOLEDSettings()
        {
            // Zero-initialized because they are passed by ref; if a read leaves them untouched,
            // every toggle compares a zero field and the screen-move combo gets index 0.
            uint currentALL = 0, currentMask = 0;
            uint currentReminder = 0, maxReminder = 0;
            uint currentScreenMove = 0, maxScreenMove = 0;

            // Every toggle state below comes from this single read into currentALL.
            vcpAPI.GetToggleSettings2(hMonitor, ref currentALL, ref currentMask);

            vcpAPI.GetOLEDReminder(hMonitor, ref currentReminder, ref maxReminder);

            vcpAPI.GetOLEDScreenMove(hMonitor, ref currentScreenMove, ref maxScreenMove);

            // Run through Dispatcher.Invoke, which executes it synchronously on the UI thread, so
            // the controls are updated before LoadStatus raises IsLoadAndSet again.
            Action updateComboBox = () =>
            {
                // Each toggle masks its field out of currentALL and shifts it down by the count in
                // its line (3, 5, 6, 11, 12, 13, 14) before comparing with the On constant; the
                // shift must match the mask, since a field left at another position never equals
                // On. Setting IsChecked raises the Checked or Unchecked handler, which does
                // nothing while IsLoadAndSet is false.
                if ((currentALL & DisplaySaverInfo.PixelDetection_OnMask) >> 3 == DisplaySaverInfo.PixelDetection_On) { SaverCB.IsChecked = true; }
                else { SaverCB.IsChecked = false; }

                if ((currentALL & DisplaySaverInfo.AdjustLogo_OnMask) >> 5 == DisplaySaverInfo.AdjustLogo_On) { AdjustCB.IsChecked = true; }
                else { AdjustCB.IsChecked = false; }

                if ((currentALL & DisplaySaverInfo.GlobalBrightness_OnMask) >> 6 == DisplaySaverInfo.GlobalBrightness_On) { UniformCB.IsChecked = true; }
                else { UniformCB.IsChecked = false; }

                if ((currentALL & DisplaySaverInfo.TaskbarDetection_OnMask) >> 11 == DisplaySaverInfo.TaskbarDetection_On) { TaskbarCB.IsChecked = true; }
                else { TaskbarCB.IsChecked = false; }

                if ((currentALL & DisplaySaverInfo.BoundaryDetection_OnMask) >> 12 == DisplaySaverInfo.BoundaryDetection_On) { BoundaryCB.IsChecked = true; }
                else { BoundaryCB.IsChecked = false; }

                if ((currentALL & DisplaySaverInfo.OuterDimmingControl_OnMask) >> 13 == DisplaySaverInfo.OuterDimmingControl_On) { OuterDimmingCB.IsChecked = true; }
                else { OuterDimmingCB.IsChecked = false; }

                if ((currentALL & DisplaySaverInfo.GlobalDimmingControl_OnMask) >> 14 == DisplaySaverInfo.GlobalDimmingControl_On) { GlobalDimmingCB.IsChecked = true; }
                else { GlobalDimmingCB.IsChecked = false; }

                // Maps the device reminder code to item positions 0 to 3 of PixelReminderCombo,
                // and an unrecognized code shows item 0; this is the inverse of the switch in
                // PixelCleaning_SelectionChanged, so both must change together.
                switch (currentReminder)
                {
                    case DisplaySaverInfo.PixelCleanReminder_OffTime: { PixelReminderCombo.SelectedIndex = 0; break; }
                    case DisplaySaverInfo.PixelCleanReminder_2HR: { PixelReminderCombo.SelectedIndex = 1; break; }
                    case DisplaySaverInfo.PixelCleanReminder_4HR: { PixelReminderCombo.SelectedIndex = 2; break; }
                    case DisplaySaverInfo.PixelCleanReminder_8HR: { PixelReminderCombo.SelectedIndex = 3; break; }
                    default: { PixelReminderCombo.SelectedIndex = 0; break; }
                }

                // The device value is used directly as the item index, matching
                // ScreenMove_SelectionChanged, which sends the index as the value. If the index
                // changes, that handler runs and writes the value back, since it writes without
                // checking IsLoadAndSet.
                ScreenMoveCombo.SelectedIndex = (int)currentScreenMove;

                // Target mode is page-side state: the box shows
                // DisplayVariables.TargetmodeEnableList at selectIndex, not a value read from the
                // monitor.
                TargetCB.IsEnabled = true;
                if (DisplayVariables.TargetmodeEnableList[selectIndex])
                {
                    TargetCB.IsChecked = true;
                }
                else
                {
                    TargetCB.IsChecked = false;
                }
            };
            this.Dispatcher.Invoke(updateComboBox);
        }

        /// <summary>
        /// Converts the chosen position back into the device reminder code and writes it; an index
        /// outside 0 to 3, such as -1 with nothing selected, leaves setValue at 0. The write
        /// happens on any selection change, including one made in code while IsLoadAndSet is false;
        /// only the count event is gated.
        /// </summary>
        private void PixelCleaning_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            uint setValue = 0;

            switch (PixelReminderCombo.SelectedIndex)
            {
                case 0: setValue = DisplaySaverInfo.PixelCleanReminder_OffTime; break;
                case 1: setValue = DisplaySaverInfo.PixelCleanReminder_2HR; break;
                case 2: setValue = DisplaySaverInfo.PixelCleanReminder_4HR; break;
                case 3: setValue = DisplaySaverInfo.PixelCleanReminder_8HR; break;
            }
            
            vcpAPI.SetOLEDReminder(hMonitor, setValue);

            if (mainWindow.IsLoadAndSet)
            {
                // The count event carries the device code as text, not the item index.
                appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OLEDCare-Pixel Cleaning Reminder", setValue.ToString(), "", 1);
            }
        }

        /// <summary>
        /// Sends the item position itself as the screen-move value, so item 0 sends 0 and item 3
        /// sends 3, and it writes regardless of IsLoadAndSet. With no selection the unchecked cast
        /// turns -1 into uint.MaxValue.
        /// </summary>
        private void ScreenMove_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            vcpAPI.SetOLEDScreenMove(hMonitor, (uint)ScreenMoveCombo.SelectedIndex);

            if (mainWindow.IsLoadAndSet)
            {
                // Reports the index as text, for example "2".
                appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OLEDCare-Distance Selection", ScreenMoveCombo.SelectedIndex.ToString(), "", 1);
            }
        }

        /// <summary>
        /// The toggle handlers from here on share one pattern: they act only while IsLoadAndSet is
        /// true, so changes made by LoadOLEDSettings are not echoed back, and each writes its
        /// feature's On or Off constant through its own VCPAPI setter and sends an ON or OFF count
        /// event.
        /// </summary>
        private void Saver_Checked(object sender, RoutedEventArgs e)
        {
            if (mainWindow.IsLoadAndSet)
            {
                // The screen-saver box writes the PixelDetection constants that LoadOLEDSettings
                // reads back through PixelDetection_OnMask at shift 3.
                vcpAPI.SetOLEDDisplaySaver(hMonitor, DisplaySaverInfo.PixelDetection_On);

                appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OLEDCare-Screen Saver Control", "ON", "", 1);
            }
        }

        /// <summary>
        /// Off counterpart of Saver_Checked, writing PixelDetection_Off.
        /// </summary>
        private void Saver_Unchecked(object sender, RoutedEventArgs e)
        {
            if (mainWindow.IsLoadAndSet)
            {
                vcpAPI.SetOLEDDisplaySaver(hMonitor, DisplaySaverInfo.PixelDetection_Off);

                appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OLEDCare-Screen Saver Control", "OFF", "", 1);
            }
        }

        /// <summary>
        /// The logo box uses the AdjustLogo constants that LoadOLEDSettings reads at shift 5.
        /// </summary>
        private void Adjust_Checked(object sender, RoutedEventArgs e)
        {
            if (mainWindow.IsLoadAndSet)
            {
                vcpAPI.SetOLEDAdjustLogo(hMonitor, DisplaySaverInfo.AdjustLogo_On);

                appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OLEDCare-Logo Detection", "ON", "", 1);
            }
        }

        private void Adjust_Unchecked(object sender, RoutedEventArgs e)
        {
            if (mainWindow.IsLoadAndSet)
            {
                vcpAPI.SetOLEDAdjustLogo(hMonitor, DisplaySaverInfo.AdjustLogo_Off);

                appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OLEDCare-Logo Detection", "OFF", "", 1);
            }
        }

        /// <summary>
        /// Taskbar setting; its box is shown only when IsSupportTaskbarDetection is set, and the
        /// value is read back at shift 11.
        /// </summary>
        private void Taskbar_Checked(object sender, RoutedEventArgs e)
        {
            if (mainWindow.IsLoadAndSet)
            {
                vcpAPI.SetOLEDTaskbarDetection(hMonitor, DisplaySaverInfo.TaskbarDetection_On);

                appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OLEDCare-Taskbar Detection", "ON", "", 1);
            }
        }

        private void Taskbar_Unchecked(object sender, RoutedEventArgs e)
        {
            if (mainWindow.IsLoadAndSet)
            {
                vcpAPI.SetOLEDTaskbarDetection(hMonitor, DisplaySaverInfo.TaskbarDetection_Off);

                appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OLEDCare-Taskbar Detection", "OFF", "", 1);
            }
        }

        /// <summary>
        /// Boundary setting, read back at shift 12 in LoadOLEDSettings.
        /// </summary>
        private void Boundary_Checked(object sender, RoutedEventArgs e)
        {
            if (mainWindow.IsLoadAndSet)
            {
                vcpAPI.SetOLEDBoundaryDetection(hMonitor, DisplaySaverInfo.BoundaryDetection_On);

                appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OLEDCare-Boundary Detection", "ON", "", 1);
            }
        }

        private void Boundary_Unchecked(object sender, RoutedEventArgs e)
        {
            if (mainWindow.IsLoadAndSet)
            {
                vcpAPI.SetOLEDBoundaryDetection(hMonitor, DisplaySaverInfo.BoundaryDetection_Off);

                appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OLEDCare-Boundary Detection", "OFF", "", 1);
            }
        }

        /// <summary>
        /// Outer-dimming setting, read back at shift 13 in LoadOLEDSettings.
        /// </summary>
        private void OuterDimming_Checked(object sender, RoutedEventArgs e)
        {
            if (mainWindow.IsLoadAndSet)
            {
                vcpAPI.SetOLEDOuterDimmingControl(hMonitor, DisplaySaverInfo.OuterDimmingControl_On);

                appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OLEDCare-Outer Dimming Control", "ON", "", 1);
            }
        }

        private void OuterDimming_Unchecked(object sender, RoutedEventArgs e)
        {
            if (mainWindow.IsLoadAndSet)
            {
                vcpAPI.SetOLEDOuterDimmingControl(hMonitor, DisplaySaverInfo.OuterDimmingControl_Off);

                appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OLEDCare-Outer Dimming Control", "OFF", "", 1);
            }
        }

        /// <summary>
        /// Global-dimming setting, read back at shift 14 in LoadOLEDSettings.
        /// </summary>
        private void GlobalDimming_Checked(object sender, RoutedEventArgs e)
        {
            if (mainWindow.IsLoadAndSet)
            {
                vcpAPI.SetOLEDGlobalDimmingControl(hMonitor, DisplaySaverInfo.GlobalDimmingControl_On);

                appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OLEDCare-Global Dimming Control", "ON", "", 1);
            }
        }

        private void GlobalDimming_Unchecked(object sender, RoutedEventArgs e)
        {
            if (mainWindow.IsLoadAndSet)
            {
                vcpAPI.SetOLEDGlobalDimmingControl(hMonitor, DisplaySaverInfo.GlobalDimmingControl_Off);

                appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OLEDCare-Global Dimming Control", "OFF", "", 1);
            }
        }

        /// <summary>
        /// The uniform-brightness box writes the GlobalBrightness constants, which LoadOLEDSettings
        /// reads at shift 6.
        /// </summary>
        private void Uniform_Checked(object sender, RoutedEventArgs e)
        {
            if (mainWindow.IsLoadAndSet)
            {
                vcpAPI.SetOLEDUniformBrightness(hMonitor, DisplaySaverInfo.GlobalBrightness_On);

                appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OLEDCare-Uniform Brightness", "ON", "", 1);
            }
        }

        private void Uniform_Unchecked(object sender, RoutedEventArgs e)
        {
            if (mainWindow.IsLoadAndSet)
            {
                vcpAPI.SetOLEDUniformBrightness(hMonitor, DisplaySaverInfo.GlobalBrightness_Off);

                appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OLEDCare-Uniform Brightness", "OFF", "", 1);
            }
        }

        /// <summary>
        /// Target mode does not go through VCPAPI: it opens a TargetModeWindow sized from
        /// TargetModeInitial and records the state in DisplayVariables.TargetmodeEnableList so
        /// LoadOLEDSettings can restore the box later.
        /// </summary>
        private void Target_Checked(object sender, RoutedEventArgs e)
        {
            if (mainWindow.IsLoadAndSet)
            {
                // A new window is created on every check, and the reference to any earlier one is
                // replaced.
                targetWindow = new TargetModeWindow(width_X, height_Y);
                // The entry is recorded before the window is shown, keyed by selectIndex.
                DisplayVariables.TargetmodeEnableList[selectIndex] = true;
                targetWindow.SetTargetModeTimer(true);
                targetWindow.Show();

                // The box is already checked when this handler runs, so setting the same value
                // does not raise Checked again.
                TargetCB.IsChecked = true;
                Serilog.Log.Information("[DisplayWidgetCenter::Target_Checked] Target Mode ON !");

                appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OLEDCare-Target Mode", "ON", "", 1);
            }
        }

        /// <summary>
        /// Reverses Target_Checked: stops the window's timer, clears the list entry, unchecks the
        /// box and closes the window.
        /// </summary>
        private void Target_Unchecked(object sender, RoutedEventArgs e)
        {
            if (mainWindow.IsLoadAndSet)
            {
                // targetWindow is null when the box was checked by LoadOLEDSettings rather than
                // by Target_Checked on this page instance.
                targetWindow?.SetTargetModeTimer(false);
                // Cleared even when no window exists, so LoadOLEDSettings shows the box unchecked
                // the next time it runs.
                DisplayVariables.TargetmodeEnableList[selectIndex] = false;
                TargetCB.IsChecked = false;
                targetWindow?.Close();
                Serilog.Log.Information("[DisplayWidgetCenter::Target_Checked] Target Mode OFF !");

                appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OLEDCare-Target Mode", "OFF", "", 1);
            }
        }

        /// <summary>
        /// Starts pixel cleaning on every click, whatever the state of IsLoadAndSet; only the count
        /// event depends on that flag.
        /// </summary>
        private void PixelApply_Click(object sender, RoutedEventArgs e)
        {
            vcpAPI.SetOLEDPixelCleaning(hMonitor, DisplaySaverInfo.PixelCleanStart);

            if (mainWindow.IsLoadAndSet)
            {
                appEvent.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "OLEDCare-Pixel Cleaning", "", "", 1);
            }
        }
    }
}
