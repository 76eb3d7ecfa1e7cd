/*
 * Turns selections in the page's combo boxes into monitor commands sent through vcpAPI for the
 * handle hMonitor, and rotates the Windows desktop to match the panel's orientation. Each settings
 * handler returns early while CurrentSettings.IntialFlag is set or nothing is selected. Otherwise
 * it sets UserVariables.UIsSettingsChanged when the index differs from the stored setting, then
 * sends the value mapped from that index. The color temperature handler also switches the R/G/B
 * slider groups, and in user mode starts LoadRed, LoadGreen and LoadBlue on new threads.
 * Orientation_SelectionChanged finds the device index, picks a rotation route from
 * DisplayVariables.DLMiraList and starts or stops PivotTimer. EnableAutoPivot wraps SetAutoPivot,
 * which polls the panel's reported orientation and rotates the desktop when it changes.
 */
using System;
using System.Diagnostics;
using System.Security.Policy;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using static DisplayWidgetCenter.GameVisualPage;
using static System.Net.Mime.MediaTypeNames;

using System.Text.Json;
using System.Windows.Forms;
using Serilog;

using Button = System.Windows.Controls.Button;
using Orientations = DisplayWidgetCenter.GameVisualPage.DisplayRotate.Orientations;
using Application = System.Windows.Application;
using DisplayWidgetCenter.CalibrationReport;
using System.Linq;
using ComboBox = System.Windows.Controls.ComboBox;
using Slider = System.Windows.Controls.Slider;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Interaction logic for GameVisualPage.xaml
    /// </summary>
    public partial class GameVisualPage : BasePage
    {
        #region Gamma event func

        /// <summary>
        /// Maps the five gamma entries to five fixed values for vcpAPI.SetGamma, for example index
        /// 2 sends 0x7800. The stored setting is compared as an index, not as the value sent, and
        /// CurrentSettings.Gamma is not updated here.
        /// </summary>
        private void GammaCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // While CurrentSettings.IntialFlag is set, a selection change neither reaches the
            // monitor nor marks settings as changed, so code that sets SelectedIndex under this
            // flag only updates the UI.
            if (CurrentSettings.IntialFlag)
                return;

            // SelectedIndex is -1 when the combo has no selected item; nothing is sent and the
            // changed flag is left alone in that case.
            if (ProArtGammaCombo.SelectedIndex < 0)
                return;

            // This only ever raises UIsSettingsChanged and never clears it, so going back to the
            // original entry after a change leaves the flag set.
            if (CurrentSettings.Gamma != ProArtGammaCombo.SelectedIndex)
                UserVariables.UIsSettingsChanged = true;

            // Consecutive entries differ by 0x1400 in the value sent, from 0x5000 at index 0 up to
            // 0xA000 at index 4.
            switch (ProArtGammaCombo.SelectedIndex)
            {
                case 0:
                    vcpAPI.SetGamma(hMonitor, 0x5000);
                    break;
                case 1:
                    vcpAPI.SetGamma(hMonitor, 0x6400);
                    break;
                case 2:
                    vcpAPI.SetGamma(hMonitor, 0x7800);
                    break;
                case 3:
                    vcpAPI.SetGamma(hMonitor, 0x8C00);
                    break;
                case 4:
                    vcpAPI.SetGamma(hMonitor, 0xA000);
                    break;
                // An index above 4 sends nothing, but the changed flag above may already have been
                // raised.
                default:
                    break;
            }
        }
        #endregion
        #region Backlight event func

        /// <summary>
        /// Passes index 0 or 1 unchanged to vcpAPI.SetBacklight; any other index sends nothing.
        /// </summary>
        private void BacklightCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (CurrentSettings.IntialFlag)
                return;

            if (ProArtBacklightCombo.SelectedIndex < 0)
                return;

            // The cast to uint is safe because the check above has already returned on a negative
            // index, so the value cannot wrap to a large number.
            if (CurrentSettings.Backlight != (uint)ProArtBacklightCombo.SelectedIndex)
                UserVariables.UIsSettingsChanged = true;

            switch (ProArtBacklightCombo.SelectedIndex)
            {
                case 0:
                    vcpAPI.SetBacklight(hMonitor, 0);
                    break;
                case 1:
                    vcpAPI.SetBacklight(hMonitor, 1);
                    break;
            }
        }
        #endregion
        #region INPUT RANGE event func

        /// <summary>
        /// Passes indices 0 to 4 unchanged to vcpAPI.SetProArtInputRange; a higher index sends
        /// nothing.
        /// </summary>
        private void InputRangeCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (CurrentSettings.IntialFlag)
                return;

            if (ProArtInputRangeCombo.SelectedIndex < 0)
                return;

            if (CurrentSettings.InputRange != (uint)ProArtInputRangeCombo.SelectedIndex)
                UserVariables.UIsSettingsChanged = true;

            switch (ProArtInputRangeCombo.SelectedIndex)
            {
                case 0:
                    vcpAPI.SetProArtInputRange(hMonitor, 0);
                    break;
                case 1:
                    vcpAPI.SetProArtInputRange(hMonitor, 1);
                    break;
                case 2:
                    vcpAPI.SetProArtInputRange(hMonitor, 2);
                    break;
                case 3:
                    vcpAPI.SetProArtInputRange(hMonitor, 3);
                    break;
                case 4:
                    vcpAPI.SetProArtInputRange(hMonitor, 4);
                    break;
                default:
                    break;
            }
        }
        #endregion
        #region SHADOW BOOST event func

        /// <summary>
        /// Passes indices 0 to 3 unchanged to vcpAPI.SetShadowBoost; a higher index sends nothing.
        /// </summary>
        private void ShadowBoostCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (CurrentSettings.IntialFlag)
                return;

            if (ShadowBoostCombo.SelectedIndex < 0)
                return;

            if (CurrentSettings.ShadowBoost != (uint)ShadowBoostCombo.SelectedIndex)
                UserVariables.UIsSettingsChanged = true;

            switch (ShadowBoostCombo.SelectedIndex)
            {
                case 0:
                    vcpAPI.SetShadowBoost(hMonitor, 0);
                    break;
                case 1:
                    vcpAPI.SetShadowBoost(hMonitor, 1);
                    break;
                case 2:
                    vcpAPI.SetShadowBoost(hMonitor, 2);
                    break;
                case 3:
                    vcpAPI.SetShadowBoost(hMonitor, 3);
                    break;
            };
        }
        #endregion

        #region COLOR setting event func

        /// <summary>
        /// Picks the combo and the code table by series. Gaming models whose name contains "VG"
        /// read ColorTempCombo, other gaming models read GamingColorTempCombo, ProArt reads
        /// ProArtColorTempCombo, and every other series reads ColorTempCombo. Unless an early
        /// return is taken, SetColorTempSliderBarStyle runs once at the end.
        /// </summary>
        private void ColorTempCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (CurrentSettings.IntialFlag)
                return;

            if (DeviceStatus.Series == ProductLine.Gaming)
            {
                // ToUpper makes the test case-insensitive, so a name containing "vg" matches as
                // well. DeviceStatus.DeviceName must be non-null on this path.
                if (DeviceStatus.DeviceName.ToUpper().Contains("VG"))
                {

                    if (ColorTempCombo.SelectedIndex < 0)
                        return;

                    if (CurrentSettings.ColorTemp != (uint)ColorTempCombo.SelectedIndex)
                        UserVariables.UIsSettingsChanged = true;
                }
                else
                {
                    if (GamingColorTempCombo.SelectedIndex < 0)
                        return;
                    if (CurrentSettings.ColorTemp != (uint)GamingColorTempCombo.SelectedIndex)
                        UserVariables.UIsSettingsChanged = true;
                }


                // Before any preset is applied, user mode is cleared and all three color groups
                // are disabled. Only the user-mode case turns them back on, so every preset leaves
                // them off.
                DisplayVariables.IsColorTempUser = false;
                SetRedColorGroup(false);
                SetGreenColorGroup(false);
                SetBlueColorGroup(false);



                // Declared once so that whichever branch reaches user mode can assign them; they
                // are not kept beyond this call.
                Thread ColorRThread, ColorGThread, ColorBThread;

                if (DeviceStatus.DeviceName.ToUpper().Contains("VG"))
                {
                    // The VG list has four entries, and index 3 is user mode. The same code can
                    // come from different indices in the two gaming lists: 0x8 is index 0 here but
                    // index 5 in the non-VG list.
                    switch (ColorTempCombo.SelectedIndex)
                    {
                        case 0: //6500k
                            vcpAPI.SetColorTemp(hMonitor, 0x8);
                            // On a non-ProArt series, ColorSliderStatus(false) zeroes the general
                            // R/G/B sliders and then disables them and their value boxes.
                            ColorSliderStatus(false);
                            break;
                        case 1: //7500k
                            vcpAPI.SetColorTemp(hMonitor, 0x6);
                            ColorSliderStatus(false);
                            break;
                        case 2: //8200k
                            vcpAPI.SetColorTemp(hMonitor, 0x5);
                            ColorSliderStatus(false);
                            break;
                        case 3: //User Mode
                            // In user mode, code 0xB is sent, the sliders and color groups are
                            // enabled, and three loader threads are started. The handler does not
                            // wait for them, so SetColorTempSliderBarStyle at the end may run
                            // while they are still working.
                            vcpAPI.SetColorTemp(hMonitor, 0xB);
                            DisplayVariables.IsColorTempUser = true;
                            ColorSliderStatus(true);
                            SetRedColorGroup(true);
                            SetGreenColorGroup(true);
                            SetBlueColorGroup(true);

                            // A new thread is created for each channel on every user-mode
                            // selection, so choosing user mode again starts three more.
                            ColorRThread = new Thread(new ThreadStart(LoadRed));
                            ColorRThread.Start();

                            ColorGThread = new Thread(new ThreadStart(LoadGreen));
                            ColorGThread.Start();

                            ColorBThread = new Thread(new ThreadStart(LoadBlue));
                            ColorBThread.Start();

                            break;
                    }
                }
                else
                {
                    // The non-VG gaming list has eight entries with index 7 as user mode. Preset
                    // codes rise from 0x3 at index 0 to 0x9 at index 6.
                    switch (GamingColorTempCombo.SelectedIndex)
                    {
                        case 0: //5000k
                            vcpAPI.SetColorTemp(hMonitor, 0x3);
                            ColorSliderStatus(false);
                            break;
                        case 1: //5500k
                            vcpAPI.SetColorTemp(hMonitor, 0x4);
                            ColorSliderStatus(false);
                            break;
                        case 2: //6500k
                            vcpAPI.SetColorTemp(hMonitor, 0x5);
                            ColorSliderStatus(false);
                            break;
                        case 3: //7500K
                            vcpAPI.SetColorTemp(hMonitor, 0x6);
                            ColorSliderStatus(false);
                            break;
                        case 4: //8200k
                            vcpAPI.SetColorTemp(hMonitor, 0x7);
                            ColorSliderStatus(false);
                            break;
                        case 5: //9300k
                            vcpAPI.SetColorTemp(hMonitor, 0x8);
                            ColorSliderStatus(false);
                            break;
                        case 6: //10000k
                            vcpAPI.SetColorTemp(hMonitor, 0x9);
                            ColorSliderStatus(false);
                            break;
                        case 7: //User Mode

                            // Here the color groups are enabled before ColorSliderStatus(true),
                            // which is the reverse of the VG branch; both end with the same
                            // controls enabled.
                            vcpAPI.SetColorTemp(hMonitor, 0xB);
                            DisplayVariables.IsColorTempUser = true;
                            SetRedColorGroup(true);
                            SetGreenColorGroup(true);
                            SetBlueColorGroup(true);
                            ColorSliderStatus(true);

                            ColorRThread = new Thread(new ThreadStart(LoadRed));
                            ColorRThread.Start();

                            ColorGThread = new Thread(new ThreadStart(LoadGreen));
                            ColorGThread.Start();

                            ColorBThread = new Thread(new ThreadStart(LoadBlue));
                            ColorBThread.Start();

                            break;
                    }
                }

            }
            else if (DeviceStatus.Series == ProductLine.ProArt)
            {
                // ProArt has five presets and no user mode. Sliders, color groups and
                // IsColorTempUser are not touched in this branch, and no threads start.
                if (ProArtColorTempCombo.SelectedIndex < 0)
                    return;

                if (CurrentSettings.ColorTemp != (uint)ProArtColorTempCombo.SelectedIndex)
                    UserVariables.UIsSettingsChanged = true;

                // The codes do not follow index order: index 1 sends 0xE and index 4 sends 0xF,
                // while indices 0, 2 and 3 send 0x4, 0x5 and 0x8.
                switch (ProArtColorTempCombo.SelectedIndex)
                {
                    case 0: //6500k
                        vcpAPI.SetColorTemp(hMonitor, 0x4);
                        break;
                    case 1: //7500k
                        vcpAPI.SetColorTemp(hMonitor, 0xE);
                        break;
                    case 2: //8200k
                        vcpAPI.SetColorTemp(hMonitor, 0x5);
                        break;
                    case 3: //9300k
                        vcpAPI.SetColorTemp(hMonitor, 0x8);
                        break;
                    case 4: //10000k
                        vcpAPI.SetColorTemp(hMonitor, 0xF);
                        break;

                }
            }
            else
            {

                // Any other series uses the same four-entry table as VG gaming models, including
                // user mode at index 3 with the three loader threads.
                if (ColorTempCombo.SelectedIndex < 0)
                    return;

                if (CurrentSettings.ColorTemp != (uint)ColorTempCombo.SelectedIndex)
                    UserVariables.UIsSettingsChanged = true;


                DisplayVariables.IsColorTempUser = false;
                SetRedColorGroup(false);
                SetGreenColorGroup(false);
                SetBlueColorGroup(false);

                Thread ColorRThread, ColorGThread, ColorBThread;

                switch (ColorTempCombo.SelectedIndex)
                {
                    case 0: //6500k
                        vcpAPI.SetColorTemp(hMonitor, 0x8);
                        ColorSliderStatus(false);
                        break;
                    case 1: //7500k
                        vcpAPI.SetColorTemp(hMonitor, 0x6);
                        ColorSliderStatus(false);
                        break;
                    case 2: //8200k
                        vcpAPI.SetColorTemp(hMonitor, 0x5);
                        ColorSliderStatus(false);
                        break;
                    case 3: //User Mode
                        vcpAPI.SetColorTemp(hMonitor, 0xB);
                        DisplayVariables.IsColorTempUser = true;
                        ColorSliderStatus(true);
                        SetRedColorGroup(true);
                        SetGreenColorGroup(true);
                        SetBlueColorGroup(true);

                        ColorRThread = new Thread(new ThreadStart(LoadRed));
                        ColorRThread.Start();

                        ColorGThread = new Thread(new ThreadStart(LoadGreen));
                        ColorGThread.Start();

                        ColorBThread = new Thread(new ThreadStart(LoadBlue));
                        ColorBThread.Start();

                        break;
                }

            }
            // Also runs when the index was out of range for its table and nothing was sent; only
            // the early returns skip it.
            SetColorTempSliderBarStyle();
        }

        /// <summary>
        /// Chooses the ProArt controls or the general ones by series. Enabling only sets IsEnabled
        /// and keeps the current slider values. Disabling first moves all three sliders to 0 and
        /// then disables the sliders and their value boxes.
        /// </summary>
        private void ColorSliderStatus(Boolean isEnable)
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
                    // NotRestoreFlag is raised only for the three Value assignments and lowered
                    // before IsEnabled changes, so any code reading it while these values change
                    // sees it true.
                    CurrentSettings.NotRestoreFlag = true;
                    ProArtColorRSlider.Value = 0;
                    ProArtColorGSlider.Value = 0;
                    ProArtColorBSlider.Value = 0;
                    CurrentSettings.NotRestoreFlag = false;

                    // The sliders are disabled after being zeroed, so they show 0 while greyed out
                    // until user mode enables them again.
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

        #region DIRECTION event func

        /// <summary>
        /// Finds this device's index, waits, reads the orientation the monitor reports, and rotates
        /// the desktop through the route for its monitor type only when that reading differs from
        /// CurrentSettings.Orient. The new reading is stored afterwards in every case.
        /// </summary>
        private void SetAutoPivot()
        {
            // Both are filled by GetOrientation through ref; only NewOrientation is used
            // afterwards.
            uint CurrentOrientation = 0;
            uint NewOrientation = 0;
            // Stays 0 when the name is null or no RotateList entry matches, so the first screen is
            // targeted.
            int CurrentDevice = 0;

            if (DeviceStatus.DeviceName != null)
            {
                string Query_Content = DeviceStatus.DeviceName;

                // Each match overwrites CurrentDevice, so the last matching entry wins. For
                // example, entries named "A27" with index 1 and then "A" with index 2 both match
                // "A27 Pro", giving 2.
                foreach (MainWindow.DeviceRotateInfo list in MainWindow.PresentMonitor.RotateList)
                {
                    if (Query_Content.Contains(list.DeviceFriendName))
                        CurrentDevice = list.DeviceIndex;
                }
            }

            // When DLMiraList holds no entry at CurrentDevice, monitor_type stays 0, as in
            // Orientation_SelectionChanged.
            int monitor_type = DisplayVariables.DLMiraList.Count > CurrentDevice ? DisplayVariables.DLMiraList[CurrentDevice] : 0;

            // Blocks the calling thread for Delay_Time before the monitor is queried.
            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
            vcpAPI.GetOrientation(hMonitor, ref NewOrientation, ref CurrentOrientation);


            // A rotation is issued only when the reading changes, so repeated polls with the same
            // reading do nothing.
            if (NewOrientation != CurrentSettings.Orient)
            {
                Serilog.Log.Information("[DisplayWidgetCenter::SetAutoPivot] Monitor Index: " + CurrentDevice.ToString());
                Serilog.Log.Information("[DisplayWidgetCenter::SetAutoPivot] Device Type: " + monitor_type.ToString());
                Serilog.Log.Information("[DisplayWidgetCenter::SetAutoPivot] Cuurrent Orientation: " + NewOrientation.ToString());
                // Types 0, 1 and 2 are handled; any other type rotates nothing, but Orient is
                // still updated below.
                switch (monitor_type)
                {
                    case 0:
                        // For type 0, codes 0x1 to 0x4 give 0°, 90°, 180° and 270°. Of the 0xF0 to
                        // 0xF3 codes, 0xF3 gives 90° and 0xF2 gives 180°, so they are not in
                        // numeric order. Any unlisted code does nothing.
                        switch (NewOrientation)
                        {
                            case 0x1:
                                // Indexes Screen.AllScreens with the RotateList device index, so
                                // the two orders must agree. An index past the end throws, and
                                // EnableAutoPivot catches that.
                                displayManager.RotateDisplay(System.Windows.Forms.Screen.AllScreens[CurrentDevice], DisplayRotate.Orientations.DEGREES_CW_0);
                                break;
                            case 0x2:
                                displayManager.RotateDisplay(System.Windows.Forms.Screen.AllScreens[CurrentDevice], DisplayRotate.Orientations.DEGREES_CW_90);
                                break;
                            case 0x3:
                                displayManager.RotateDisplay(System.Windows.Forms.Screen.AllScreens[CurrentDevice], DisplayRotate.Orientations.DEGREES_CW_180);
                                break;
                            case 0x4:
                                displayManager.RotateDisplay(System.Windows.Forms.Screen.AllScreens[CurrentDevice], DisplayRotate.Orientations.DEGREES_CW_270);
                                break;
                            case 0xF1:
                                displayManager.RotateDisplay(System.Windows.Forms.Screen.AllScreens[CurrentDevice], DisplayRotate.Orientations.DEGREES_CW_0);
                                break;
                            case 0xF3:
                                displayManager.RotateDisplay(System.Windows.Forms.Screen.AllScreens[CurrentDevice], DisplayRotate.Orientations.DEGREES_CW_90);
                                break;
                            case 0xF2:
                                displayManager.RotateDisplay(System.Windows.Forms.Screen.AllScreens[CurrentDevice], DisplayRotate.Orientations.DEGREES_CW_180);
                                break;
                            case 0xF0:
                                displayManager.RotateDisplay(System.Windows.Forms.Screen.AllScreens[CurrentDevice], DisplayRotate.Orientations.DEGREES_CW_270);
                                break;
                        }
                        break;
                    case 1:
                        // Types 1 and 2 shift the plain codes by one compared with type 0: 0x2 to
                        // 0x5 give 0° to 270°, 0xFE also gives 0°, and 0xFF is ignored. For
                        // example, code 0x3 means 90° here but 180° for type 0.
                        switch (NewOrientation)
                        {
                            case 0xFF: break;
                            case 0x2:
                                RotateChoice(CurrentDevice, DisplayRotate.Orientations.DEGREES_CW_0, 1);
                                break;
                            case 0x3:
                                RotateChoice(CurrentDevice, DisplayRotate.Orientations.DEGREES_CW_90, 1);
                                break;
                            case 0x4:
                                RotateChoice(CurrentDevice, DisplayRotate.Orientations.DEGREES_CW_180, 1);
                                break;
                            case 0x5:
                                RotateChoice(CurrentDevice, DisplayRotate.Orientations.DEGREES_CW_270, 1);
                                break;
                            case 0xFE:
                                RotateChoice(CurrentDevice, DisplayRotate.Orientations.DEGREES_CW_0, 1);
                                break;
                            case 0xF1:
                                RotateChoice(CurrentDevice, DisplayRotate.Orientations.DEGREES_CW_0, 1);
                                break;
                            case 0xF3:
                                RotateChoice(CurrentDevice, DisplayRotate.Orientations.DEGREES_CW_90, 1);
                                break;
                            case 0xF2:
                                RotateChoice(CurrentDevice, DisplayRotate.Orientations.DEGREES_CW_180, 1);
                                break;
                            case 0xF0:
                                RotateChoice(CurrentDevice, DisplayRotate.Orientations.DEGREES_CW_270, 1);
                                break;
                        }
                        break;
                    case 2:
                        switch (NewOrientation)
                        {
                            case 0xFF: break;
                            case 0x2:
                                RotateChoice(CurrentDevice, DisplayRotate.Orientations.DEGREES_CW_0, 2);
                                break;
                            case 0x3:
                                RotateChoice(CurrentDevice, DisplayRotate.Orientations.DEGREES_CW_90, 2);
                                break;
                            case 0x4:
                                RotateChoice(CurrentDevice, DisplayRotate.Orientations.DEGREES_CW_180, 2);
                                break;
                            case 0x5:
                                RotateChoice(CurrentDevice, DisplayRotate.Orientations.DEGREES_CW_270, 2);
                                break;
                            case 0xFE:
                                RotateChoice(CurrentDevice, DisplayRotate.Orientations.DEGREES_CW_0, 2);
                                break;
                            case 0xF1:
                                RotateChoice(CurrentDevice, DisplayRotate.Orientations.DEGREES_CW_0, 2);
                                break;
                            case 0xF3:
                                RotateChoice(CurrentDevice, DisplayRotate.Orientations.DEGREES_CW_90, 2);
                                break;
                            case 0xF2:
                                RotateChoice(CurrentDevice, DisplayRotate.Orientations.DEGREES_CW_180, 2);
                                break;
                            case 0xF0:
                                RotateChoice(CurrentDevice, DisplayRotate.Orientations.DEGREES_CW_270, 2);
                                break;
                        }
                        break;
                }
            }
            // Stored even when no case matched, so an unmapped reading is not acted on again at
            // the next poll while it stays the same.
            CurrentSettings.Orient = NewOrientation;
        }
        /// <summary>
        /// Starts PivotTimer so orientation polling runs, and logs each call.
        /// </summary>
        public void AutoPivot_Start()
        {

            PivotTimer.Start();
            Serilog.Log.Information("[DisplayWidgetCenter::AutoPivot] AutoPivot START");

        }
        /// <summary>
        /// Stops PivotTimer and logs each call; Orientation_SelectionChanged calls this for every
        /// choice other than auto pivot.
        /// </summary>
        public void AutoPivot_Stop()
        {

            PivotTimer.Stop();
            Serilog.Log.Information("[DisplayWidgetCenter::AutoPivot] AutoPivot STOP");

        }
        /// <summary>
        /// Dispatches to the rotation routine for the monitor type: 1 uses Rotate_DL, 2 uses
        /// Rotate_Mira, and 0 or any other value uses Rotate. Each receives the device index as
        /// uint, the angle and the current screen count.
        /// </summary>
        private void RotateChoice(int choice, DisplayRotate.Orientations degree, int type)
        {
            // screenCount is a field of the class and is refreshed from
            // DisplayVariables.AllScreensList on every call before it is passed on.
            screenCount = DisplayVariables.AllScreensList.Count;

            switch (type)
            {
                case 0:
                    DisplayRotate.Rotate((uint)(choice), degree, screenCount);
                    break;
                case 1:
                    DisplayRotate.Rotate_DL((uint)(choice), degree, screenCount);
                    break;
                case 2:
                    DisplayRotate.Rotate_Mira((uint)(choice), degree, screenCount);
                    break;
                default:
                    DisplayRotate.Rotate((uint)(choice), degree, screenCount);
                    break;
            }
        }

        /// <summary>
        /// Serves both RotationCombo and ProArtRotationCombo, telling them apart by the control's
        /// Name. Indices 0 to 3 pick a fixed rotation and index 4 switches to auto pivot. The page
        /// is then resized.
        /// </summary>
        private void Orientation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int CurrentDevice = 0;
            int monitor_type = 0;
            int userSelect = 0;
            Object userSelect_object = null;
            // check if it is the first-time entry of this class
            if (isInitial) return;

            // If the sender is not a ComboBox or has another name, userSelect stays 0 and the
            // object stays null. The method then still stops auto pivot and rotates to 0°.
            ComboBox selBox = sender as ComboBox;
            if (selBox != null)
            {
                switch (selBox.Name)
                {
                    case "RotationCombo":
                        userSelect = RotationCombo.SelectedIndex;
                        userSelect_object = RotationCombo.SelectedItem;
                        // The chosen index is stored in UserVariables before any rotation is
                        // attempted, so it is kept even if the rotation throws.
                        UserVariables.UOrientation = userSelect;
                        break;

                    case "ProArtRotationCombo":
                        userSelect = ProArtRotationCombo.SelectedIndex;
                        userSelect_object = ProArtRotationCombo.SelectedItem;
                        UserVariables.UProArtOrientation = userSelect;
                        break;

                    default:
                        break;
                }
            }

            // With no selected device, the method returns before auto pivot is started or stopped
            // and before any resize.
            if (mainWindow.SelectDevice >= 0)
            {
                if (DeviceStatus.DeviceName != null)
                {
                    string Query_Content = DeviceStatus.DeviceName;

                    foreach (MainWindow.DeviceRotateInfo list in MainWindow.PresentMonitor.RotateList)
                    {
                        if (Query_Content.Contains(list.DeviceFriendName))
                            CurrentDevice = list.DeviceIndex;
                    }
                }

                // When DLMiraList is empty, monitor_type stays 0 and the Screen.AllScreens route
                // is used.
                if (DisplayVariables.DLMiraList.Count > 0)
                    monitor_type = DisplayVariables.DLMiraList[CurrentDevice];

                Serilog.Log.Information("[DisplayWidgetCenter::Orientation_SelectionChanged] Monitor Index: " + CurrentDevice.ToString());
                Serilog.Log.Information("[DisplayWidgetCenter::Orientation_SelectionChanged] Monitor Type: " + monitor_type.ToString());
                if (userSelect_object != null)
                    Serilog.Log.Information("[DisplayWidgetCenter::Orientation_SelectionChanged] Target Orientation: " + userSelect_object.ToString());
            }
            else
                return;

            // Any choice other than index 4 stops the timer, so picking a fixed orientation ends
            // auto pivot polling.
            if (userSelect == 4)
                AutoPivot_Start();
            else
                AutoPivot_Stop();



            // A monitor type outside 0 to 2 rotates nothing, but the page is still resized below.
            switch (monitor_type)
            {
                case 0:  //DisplayLink SoC 
                    switch (userSelect)
                    {
                        case 4: break; // auto pivot
                        case 0:
                            displayManager.RotateDisplay(Screen.AllScreens[CurrentDevice], Orientations.DEGREES_CW_0);
                            break;
                        case 1:
                            displayManager.RotateDisplay(Screen.AllScreens[CurrentDevice], Orientations.DEGREES_CW_90);
                            break;
                        case 2:
                            displayManager.RotateDisplay(Screen.AllScreens[CurrentDevice], Orientations.DEGREES_CW_180);
                            break;
                        case 3:
                            displayManager.RotateDisplay(Screen.AllScreens[CurrentDevice], Orientations.DEGREES_CW_270);
                            break;
                    }
                    break;
                case 1: // DisplayLink eDP module (DESKTOP)

                    switch (userSelect)
                    {
                        case 4: break; // auto pivot
                        case 0:
                            RotateChoice(CurrentDevice, Orientations.DEGREES_CW_0, 1);
                            break;
                        case 1:
                            RotateChoice(CurrentDevice, Orientations.DEGREES_CW_90, 1);
                            break;
                        case 2:
                            RotateChoice(CurrentDevice, Orientations.DEGREES_CW_180, 1);
                            break;
                        case 3:
                            RotateChoice(CurrentDevice, Orientations.DEGREES_CW_270, 1);
                            break;
                    }

                    break;
                case 2: // MiraSol eDP module & External MoniterD 

                    switch (userSelect)
                    {
                        case 4: break; // auto pivot
                        case 0:
                            RotateChoice(CurrentDevice, Orientations.DEGREES_CW_0, 2);
                            break;
                        case 1:
                            RotateChoice(CurrentDevice, Orientations.DEGREES_CW_90, 2);
                            break;
                        case 2:
                            RotateChoice(CurrentDevice, Orientations.DEGREES_CW_180, 2);
                            break;
                        case 3:
                            RotateChoice(CurrentDevice, Orientations.DEGREES_CW_270, 2);
                            break;
                    }

                    break;
            }
            // Each call shrinks the page by one unit and keeps height at 0.639 of width. For
            // example, width 1000 becomes 999 and height 638.361. If Width was never set, WPF
            // holds NaN and both stay NaN.
            this.Width = this.Width - 1;
            this.Height = Width * (0.639);
            Serilog.Log.Debug("[DisplayWidgetCenter::SetOrientation] New Width: " + this.Width.ToString());
            Serilog.Log.Debug("[DisplayWidgetCenter::SetOrientation] New Height: " + this.Height.ToString());
        }
        #endregion

        #region relate to component.

        /// <summary>
        /// Has an EventArgs handler signature and calls SetAutoPivot. Any exception, such as a
        /// screen index past the end of Screen.AllScreens, is caught and logged with a fixed
        /// message that carries no exception details, so a failed poll does not escape the handler.
        /// </summary>
        private void EnableAutoPivot(object sender, EventArgs e)
        {
            try
            {
                SetAutoPivot();
            }
            catch
            {
                Serilog.Log.Error("[DisplayWidgetCenter::StartAutoPivot] Enable AutoPivot Fail");
            }
        }
        #endregion
    }
}
