/*
 * Turns user edits on the page's monitor controls (sliders, combo boxes and checkboxes) into VCP
 * writes through vcpAPI. It also handles screen rotation, the AI engine install or update prompt,
 * and restoring AI mode checkboxes from saved settings. Most write paths share one rule: when
 * isModeSyncEnable is set and allModelPtrList is non-empty, each listed monitor is written through
 * SetModeSyncVCP on a thread-pool task; otherwise only hMonitor is written.
 * CurrentSettings.InitialFlag blocks hardware writes while the page is being filled in, and
 * UserVariables.UIsSettingsChanged records that the user changed something. Slider mouse-up
 * handlers pass read and write delegates to VerifySliderValueAsync so the value can be checked
 * against the monitor after release.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Threading;
using System.Security.Cryptography;
using System.Windows.Threading;
using System.Threading.Tasks;
using System.Diagnostics;
using Serilog;
using System.Xml.Serialization;
using thread = System.Threading.Thread;
using System.Drawing;
using System.Windows.Forms;

using DisplayWidgetCenter;
using static DisplayWidgetCenter.DisplayManager;
using static DisplayWidgetCenter.AISwitchHelper;
using DisplayWidgetCenter.CalibrationReport;
using System.Text.Json;
using DisplayWidget.AIGameVisual;
using System.Windows.Interop;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Runtime.Serialization.Json;
using Image = System.Windows.Controls.Image;
using Button = System.Windows.Controls.Button;
using ToolTip = System.Windows.Controls.ToolTip;
using System.Windows.Media.Animation;
using System.ServiceModel.Channels;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Interaction logic for GameVisualPage.xaml
    /// </summary>
    public partial class GameVisualPage : BasePage
    {
		/*************************
		 User Function
		 *************************/
        private void Signal_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // isByPassCommand is checked as well as InitialFlag, so slider moves made by code
            // write nothing to the monitor.
            if (CurrentSettings.InitialFlag || isByPassCommand) return;
            // During the drag only the current monitor is written; the other synced monitors are
            // updated once, on mouse-up.
            vcpAPI.SetBlackLevelSignal(hMonitor, (uint)ProArtSignalSlider.Value);
            // The slider value is cast to int before scaling, so in the non-100 scale a slider
            // value of 7 displays as "70".
            if (isSignalMaxValue100)
            {
                ProArtSignalValue.Text = Convert.ToString((int)ProArtSignalSlider.Value);
            }
            else
            {
                ProArtSignalValue.Text = Convert.ToString((int)ProArtSignalSlider.Value * 10);
            }
            // Any user move of the slider marks settings as changed; no comparison with the stored
            // value is made here.
            UserVariables.UIsSettingsChanged = true;
        }

		/// <summary>
		/// On release, CheckBLFInteractiveBehavior runs first, then the other synced monitors are
		/// written, then the current monitor is verified.
		/// </summary>
		private void Signal_PreviewMouseUp(object sender, MouseButtonEventArgs e)
		{
			CheckBLFInteractiveBehavior();
            // Mode Sync with other Monitor
            if (isModeSyncEnable && allModelPtrList.Count > 0)
            {
                // The slider value is read once here, so every sync task sends the same value even
                // if the slider moves again.
                uint value = (uint)ProArtSignalSlider.Value;

                foreach (var monitorHandle in allModelPtrList)
                {
                    // The current monitor is skipped because Signal_ValueChanged has already
                    // written it during the drag.
                    if (monitorHandle != hMonitor)
                    {
                        // The handle is copied to a local so each task's lambda captures its own
                        // monitor.
                        IntPtr mon = monitorHandle;
                        Task.Run(() => SetModeSyncVCP(mon, "SetBlackLevelSignal", value));
                    }
                }
            }
            // hMonitor is copied so that both delegates act on the monitor selected at release
            // time, even if the page later switches monitors.
            IntPtr monitor = hMonitor;
            // The reader returns (ok, cur) and discards the max value; the writer lets the
            // verifier write the expected value back if needed.
            VerifySliderValueAsync("Signal", (uint)ProArtSignalSlider.Value,
                () =>
                {
                    uint cur = 0, max = 0;
                    bool ok = vcpAPI.GetBlackLevelSignal(monitor, ref cur, ref max);
                    return (ok, cur);
                },
                v => vcpAPI.SetBlackLevelSignal(monitor, v));
		}


		/// <summary>
		/// Only switches visibility between the signal slider and the backlight combo; nothing is
		/// written to the monitor here.
		/// </summary>
		private void Signal_Checked(object sender, RoutedEventArgs e)
        {
            if (CurrentSettings.InitialFlag) return;
            ProArtSignalSlider.Visibility = Visibility.Visible;
            ProArtSignalValue.Visibility = Visibility.Visible;
            ProArtBacklightCombo.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// This is the mirror of Signal_Checked: it hides the signal slider and value text and
        /// shows the backlight combo.
        /// </summary>
        private void Backlight_Checked(object sender, RoutedEventArgs e)
        {
            if (CurrentSettings.InitialFlag) return;
            ProArtSignalSlider.Visibility = Visibility.Collapsed;
            ProArtSignalValue.Visibility = Visibility.Collapsed;
            ProArtBacklightCombo.Visibility = Visibility.Visible;
        }

		private void GammaCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (CurrentSettings.InitialFlag) return;
			if (ProArtGammaCombo.SelectedIndex < 0) return;
			// The stored Gamma is compared with the combo index, so the enum order is assumed to
			// match the combo item order.
			if ((int)CurrentSettings.Gamma != (int)ProArtGammaCombo.SelectedIndex) UserVariables.UIsSettingsChanged = true;
			uint statusValue = 0;

			// Indexes 0 to 4 map to values 5120 apart, starting at 20480; for example, index 2
			// gives 20480 + 2 × 5120 = 30720. Any other index leaves 0.
			switch (ProArtGammaCombo.SelectedIndex)
			{
				case 0: statusValue = 20480; break;
				case 1: statusValue = 25600; break;
				case 2: statusValue = 30720; break;
				case 3: statusValue = 35840; break;
				case 4: statusValue = 40960; break;
				default: break;
			}

			// In sync mode every handle in allModelPtrList is written, and hMonitor is not written
			// directly, so the current monitor changes only if it is in the list.
			if (isModeSyncEnable && allModelPtrList.Count > 0)
			{

				foreach (var monitorHandle in allModelPtrList)
				{
					Task.Run(() => SetModeSyncVCP(monitorHandle, "SetGamma", statusValue));
				}

			}
			else
			{
				vcpAPI.SetGamma(hMonitor, statusValue);
			}

		}

		private void BacklightCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (CurrentSettings.InitialFlag) return;
            if (ProArtBacklightCombo.SelectedIndex < 0) return;
            // Setting the change flag depends on the stored Backlight enum following the combo
            // order.
            if ((int)CurrentSettings.Backlight != (int)ProArtBacklightCombo.SelectedIndex) UserVariables.UIsSettingsChanged = true;
            uint addIndex = 0;
            // Index 0 and index 1 pass through unchanged; any other index sends 0.
            switch (ProArtBacklightCombo.SelectedIndex)
            {
                case 0: addIndex = 0; break; //0 black
                case 1: addIndex = 1; break; //1 white
                default: break;
            }
            // Mode Sync with other Monitor
            if (isModeSyncEnable && allModelPtrList.Count > 0)
            {
                foreach (var monitorHandle in allModelPtrList)
                {
                    IntPtr mon = monitorHandle;
                    // The sync path uses the "SetBacklight" command name, while the single-monitor
                    // path calls SetBacklightLevelWhite directly.
                    Task.Run(() => SetModeSyncVCP(mon, "SetBacklight", addIndex));
                }
            }
            else
            {
                vcpAPI.SetBacklightLevelWhite(hMonitor, addIndex);
            }
        }

        private void InputRangeCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (CurrentSettings.InitialFlag) return;
            if (ProArtInputRangeCombo.SelectedIndex < 0) return;
            if ((int)CurrentSettings.InputRange != (int)ProArtInputRangeCombo.SelectedIndex) UserVariables.UIsSettingsChanged = true;

            uint addIndex = 0;
            // Combo indexes 0 to 4 are sent as the same numbers 0 to 4; any other index falls back
            // to 0.
            switch (ProArtInputRangeCombo.SelectedIndex)
            {
                case 0: addIndex = 0; break; //Auto(HDMI/DP)
                case 1: addIndex = 1; break; //RGB(HDMI)
                case 2: addIndex = 2; break; //YCbCr422(HDMI)
                case 3: addIndex = 3; break; //YCbCr444(HDMI)
                case 4: addIndex = 4; break; //Limited RGB(HDMI)  
                default: break;
            }

            //Mode Sync with other Monitor
            if (isModeSyncEnable && allModelPtrList.Count > 0)
            {
                foreach (var monitorHandle in allModelPtrList)
                {
                    IntPtr mon = monitorHandle;
                    // As with Gamma, the sync path writes every listed monitor, including the
                    // current one if it is in the list.
                    Task.Run(() => SetModeSyncVCP(mon, "SetProArtInputRange", addIndex));
                }
            }
            else
            {
                vcpAPI.SetProArtInputRange(hMonitor, addIndex);
            }
        }

        /// <summary>
        /// This is the one write path for Shadow Boost, shared by the slider and by both Dynamic
        /// checkbox handlers. It follows the same sync-or-single-monitor rule as the other
        /// settings.
        /// </summary>
        private void WriteShadowBoostValue(uint value)
        {
            // Mode Sync with other Monitor
            if (isModeSyncEnable && allModelPtrList.Count > 0)
            {
                foreach (var monitorHandle in allModelPtrList)
                {
                    IntPtr mon = monitorHandle;
                    Task.Run(() => SetModeSyncVCP(mon, "SetShadowBoost", value));
                }
            }
            else
            {
                vcpAPI.SetShadowBoost(hMonitor, value);
            }
        }

		private void ShadowBoostSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {

            // The text is updated before the guards, so the number shown follows the slider even
            // during startup or while Dynamic is checked.
            ShadowBoostValue.Text = ((int)ShadowBoostSlider.Value).ToString();
            // While Dynamic is checked the slider is held at 0, and no write happens here, so the
            // hardware keeps the value written by the checkbox handler.
            if (CurrentSettings.InitialFlag || ShadowBoostDynamicCB.IsChecked == true) return;
            if ((int)CurrentSettings.ShadowBoost != (int)ShadowBoostSlider.Value) UserVariables.UIsSettingsChanged = true;

            // Every slider change is written, including each intermediate step of a drag.
            WriteShadowBoostValue((uint)ShadowBoostSlider.Value);
        }

        /// <summary>
        /// Only the current monitor is verified on release; the other synced monitors are not read
        /// back.
        /// </summary>
        private void ShadowBoostSlider_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            IntPtr monitor = hMonitor;
            VerifySliderValueAsync("ShadowBoost", (uint)ShadowBoostSlider.Value,
                () => {
                    uint cur = 0, max = 0;
                    bool ok = vcpAPI.GetShadowBoost(monitor, ref cur, ref max);
                    return (ok, cur);
                },
                v => vcpAPI.SetShadowBoost(monitor, v));
        }

        /// <summary>
        /// Checking Dynamic parks the slider at 0 and disables it. The monitor, however, receives
        /// shadowBoostHwMax rather than the slider's value.
        /// </summary>
        private void ShadowBoostDynamicCB_Checked(object sender, RoutedEventArgs e)
        {
            // Stage 1 — suppress slider event handlers.
            isByPassCommand = true;

            // Remember slider position so we can restore it when unchecked.
            shadowBoostSliderValueBeforeDynamic = ShadowBoostSlider.Value;

            // Grey out controls to communicate that they are disabled.
            ShadowBoostLabel.IsEnabled   = false;
            // Setting the value while isByPassCommand is true keeps this programmatic change apart
            // from user moves.
            ShadowBoostSlider.Value      = 0;
            ShadowBoostSlider.IsEnabled  = false;
            // The text is set explicitly so the display shows 0 as soon as Dynamic is checked.
            ShadowBoostValue.Text        = "0";
            ShadowBoostValue.IsEnabled   = false;

            isByPassCommand = false;

            // Guard: skip hardware write and flag during startup or
            // while the UI is syncing hardware-read values.
            if (CurrentSettings.InitialFlag || isUpdatingShadowBoostUI)
                return;

            // Stage 2 — mark settings as changed.
            UserVariables.UIsSettingsChanged = true;

            // Write the hardware max directly without driving the slider.
            WriteShadowBoostValue(shadowBoostHwMax);
        }

        /// <summary>
        /// Unchecking Dynamic restores the value saved when Dynamic was checked and, unless the
        /// page is starting up or syncing, writes that value back to the monitor.
        /// </summary>
        private void ShadowBoostDynamicCB_Unchecked(object sender, RoutedEventArgs e)
        {
            // Stage 1 — suppress slider event handlers.
            isByPassCommand = true;

            // Restore slider position remembered when Dynamic was checked.
            ShadowBoostLabel.IsEnabled  = true;
            // If Checked never ran, this restores whatever shadowBoostSliderValueBeforeDynamic
            // already holds.
            ShadowBoostSlider.Value     = shadowBoostSliderValueBeforeDynamic;
            ShadowBoostSlider.IsEnabled = true;
            ShadowBoostValue.Text       = ((int)shadowBoostSliderValueBeforeDynamic).ToString();
            ShadowBoostValue.IsEnabled  = true;

            isByPassCommand = false;

            // Guard: skip hardware write and flag during startup or UI-sync.
            if (CurrentSettings.InitialFlag || isUpdatingShadowBoostUI)
                return;

            // Stage 2 — mark settings as changed.
            UserVariables.UIsSettingsChanged = true;

            // Write the saved slider position back to hardware.
            WriteShadowBoostValue((uint)shadowBoostSliderValueBeforeDynamic);
        }

        /// <summary>
        /// Writes a color preset code using the same sync-or-single-monitor rule as the other
        /// settings; it is called once from each branch of ColorTempCombo_SelectionChanged.
        /// </summary>
        private void ExecuteColorVCP(uint value)
        {
            if (isModeSyncEnable && allModelPtrList.Count > 0)
            {
                foreach (var monitorHandle in allModelPtrList)
                {
                    IntPtr mon = monitorHandle;
                    Task.Run(() => SetModeSyncVCP(mon, "SetColorPreset", value));
                }
            }
            else
            {
                vcpAPI.SetColorPreset(hMonitor, value);
            }
        }

		/// <summary>
		/// The device series decides which combo is read and which table turns its index into a
		/// preset code. Only the Gaming and Mainstream branches reset the RGB groups and the slider
		/// state.
		/// </summary>
		private void ColorTempCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (CurrentSettings.InitialFlag) return;
			uint ColorMode = 0;
			int btnIndex = 0;
			string btnName = "";

			if (DeviceStatus.Series == ProductLine.Gaming)
			{
				// ToUpper makes the "VG" test case-insensitive. VG-named Gaming devices use the
				// same four-entry ColorTempCombo table as Mainstream.
				if (DeviceStatus.DeviceName.ToUpper().Contains("VG"))
				{
					//Vivobook Gaming
					if (ColorTempCombo.SelectedIndex < 0) return;
					if ((int)CurrentSettings.ColorTemp != (int)ColorTempCombo.SelectedIndex) UserVariables.UIsSettingsChanged = true;
					DisplayVariables.IsColorTempUser = false;
					// All three RGB groups are switched off first, and only the User entry
					// switches them back on.
					SetRedColorGroup(false); SetGreenColorGroup(false); SetBlueColorGroup(false);
					btnIndex = ColorTempCombo.SelectedIndex;
					btnName = GetColorTempNameByIndex(btnIndex);
					switch (ColorTempCombo.SelectedIndex)
					{
						// Example: index 0 sends preset 8 and disables the RGB sliders, which
						// zeroes them.
						case 0: ColorMode = 8; ExecuteColorVCP(ColorMode); ColorSliderStatus(false); break; //Cool
						case 1: ColorMode = 6; ExecuteColorVCP(ColorMode); ColorSliderStatus(false); break; //Normal
						case 2: ColorMode = 5; ExecuteColorVCP(ColorMode); ColorSliderStatus(false); break; //Warm
						// User mode enables the RGB controls and then reads the current red, green
						// and blue values on a thread-pool thread rather than on the UI thread.
						case 3: ColorMode = 11; ExecuteColorVCP(ColorMode); DisplayVariables.IsColorTempUser = true; ColorSliderStatus(true); SetRedColorGroup(true); SetGreenColorGroup(true); SetBlueColorGroup(true); ThreadPool.QueueUserWorkItem(o => { LoadRed(); LoadGreen(); LoadBlue(); }); break; // User
						default: break;
					}
				}
				else
				{
					//Gaming
					if (GamingColorTempCombo.SelectedIndex < 0) return;
					if ((int)CurrentSettings.ColorTemp != (int)GamingColorTempCombo.SelectedIndex) UserVariables.UIsSettingsChanged = true;
					DisplayVariables.IsColorTempUser = false;
					SetRedColorGroup(false); SetGreenColorGroup(false); SetBlueColorGroup(false);
					btnIndex = GamingColorTempCombo.SelectedIndex;
					btnName = GetColorTempNameByIndex(btnIndex);
					// This table has eight entries; for example, index 2 sends preset 5 and is
					// logged as "6500K" by GetColorTempNameByIndex.
					switch (GamingColorTempCombo.SelectedIndex)
					{
						case 0: ColorMode = 3; ExecuteColorVCP(ColorMode); ColorSliderStatus(false); break; //4000k
						case 1: ColorMode = 4; ExecuteColorVCP(ColorMode); ColorSliderStatus(false); break; //5000k
						case 2: ColorMode = 5; ExecuteColorVCP(ColorMode); ColorSliderStatus(false); break; //6500k
						case 3: ColorMode = 6; ExecuteColorVCP(ColorMode); ColorSliderStatus(false); break; //7500k
						case 4: ColorMode = 7; ExecuteColorVCP(ColorMode); ColorSliderStatus(false); break; //8200k
						case 5: ColorMode = 8; ExecuteColorVCP(ColorMode); ColorSliderStatus(false); break; //9300k
						case 6: ColorMode = 9; ExecuteColorVCP(ColorMode); ColorSliderStatus(false); break; // 10000k
						// The order of steps here differs from the VG branch (groups enabled
						// before ColorSliderStatus), but both end with the same controls enabled.
						case 7: ColorMode = 11; ExecuteColorVCP(ColorMode); DisplayVariables.IsColorTempUser = true; SetRedColorGroup(true); SetGreenColorGroup(true); SetBlueColorGroup(true); ColorSliderStatus(true); ThreadPool.QueueUserWorkItem(o => { LoadRed(); LoadGreen(); LoadBlue(); }); break; // User
						default: break;
					}
				}
			}
			else if (DeviceStatus.Series == ProductLine.ProArt)
			{
				//ProArt
				if (ProArtColorTempCombo.SelectedIndex < 0) return;
				if ((int)CurrentSettings.ColorTemp != (int)ProArtColorTempCombo.SelectedIndex) UserVariables.UIsSettingsChanged = true;
				btnIndex = ProArtColorTempCombo.SelectedIndex;
				btnName = GetColorTempNameByIndex(btnIndex);
				// ProArt presets are written without calling ColorSliderStatus or changing the RGB
				// groups, so the ProArt RGB controls keep their current state.
				switch (ProArtColorTempCombo.SelectedIndex)
				{
					case 0: ColorMode = 4; ExecuteColorVCP(ColorMode); break; //5000k
					case 1: ColorMode = 14; ExecuteColorVCP(ColorMode); break; //5500k
					case 2: ColorMode = 5; ExecuteColorVCP(ColorMode); break; //6500k
					case 3: ColorMode = 6; ExecuteColorVCP(ColorMode); break; //7500k
					case 4: ColorMode = 8; ExecuteColorVCP(ColorMode); break; //9300k
					case 5: ColorMode = 15; ExecuteColorVCP(ColorMode); break; // P3-Theater
					case 6: ColorMode = 17; ExecuteColorVCP(ColorMode); break; // M-Mode
					default: break;
				}
			}
			else
			{
				//Mainstream
				if (ColorTempCombo.SelectedIndex < 0) return;
				if ((int)CurrentSettings.ColorTemp != (int)ColorTempCombo.SelectedIndex) UserVariables.UIsSettingsChanged = true;
				DisplayVariables.IsColorTempUser = false;
				SetRedColorGroup(false); SetGreenColorGroup(false); SetBlueColorGroup(false);
				btnIndex = ColorTempCombo.SelectedIndex;
				btnName = GetColorTempNameByIndex(btnIndex);
				switch (ColorTempCombo.SelectedIndex)
				{
					case 0: ColorMode = 8; ExecuteColorVCP(ColorMode); ColorSliderStatus(false); break; //Cool
					case 1: ColorMode = 6; ExecuteColorVCP(ColorMode); ColorSliderStatus(false); break; //Normal
					case 2: ColorMode = 5; ExecuteColorVCP(ColorMode); ColorSliderStatus(false); break; //Warm
					case 3: ColorMode = 11; ExecuteColorVCP(ColorMode); DisplayVariables.IsColorTempUser = true; ColorSliderStatus(true); SetRedColorGroup(true); SetGreenColorGroup(true); SetBlueColorGroup(true); ThreadPool.QueueUserWorkItem(o => { LoadRed(); LoadGreen(); LoadBlue(); }); break; // User
					default: break;
				}
			}
			// This blocks the calling UI thread for 500 ms after the preset write, before
			// LoadBLFilter and the slider style refresh run.
			Thread.Sleep(500);
			LoadBLFilter();
			SetColorTempSliderBarStyle();
			// The event is still sent when the index hits a default case; in that case ColorMode
			// is "0" and the name is "None".
			AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "ColorTemp", ColorMode.ToString(), btnName, 1);
		}

		/// <summary>
		/// Uses the same series and "VG" split as ColorTempCombo_SelectionChanged, so each index
		/// gets the label of the preset sent for it. Any unlisted index returns "None".
		/// </summary>
		private string GetColorTempNameByIndex(int index)
		{
			string btnName = "None";
			// A Gaming device whose name contains "VG" falls through to the final branch and gets
			// the Cool/Normal/Warm/User labels.
			if (DeviceStatus.Series == ProductLine.Gaming && !DeviceStatus.DeviceName.ToUpper().Contains("VG"))
			{
				// GW device
				switch (index)
				{
					case 0: btnName = "4000K"; break; // 4000k
					case 1: btnName = "5000K"; break; //5000k
					case 2: btnName = "6500K"; break; //6500k
					case 3: btnName = "7500K"; break; //7500k
					case 4: btnName = "8200K"; break; //8200k
					case 5: btnName = "9300K"; break; //9300k
					case 6: btnName = "10000K"; break; //10000k
					case 7: btnName = "User"; break; // User
					default: break;
				}
			}
			else if (DeviceStatus.Series == ProductLine.ProArt)
			{
				// PA
				switch (index)
				{
					case 0: btnName = "5000K"; break; //5000k
					case 1: btnName = "5500K"; break; //5500k
					case 2: btnName = "6500K"; break; //6500k
					case 3: btnName = "7500K"; break; //7500k
					case 4: btnName = "9300K"; break; //9300k
					case 5: btnName = "P3-Theater"; break; //P3-Theater
					case 6: btnName = "M Model"; break; // M-Mode
					default: break;
				}
			}
			else
			{
				//Ordinary device
				switch (index)
				{
					case 0: btnName = "Cool"; break; //Cool
					case 1: btnName = "Normal"; break; //Normal
					case 2: btnName = "Warm"; break; //Warm
					case 3: btnName = "User"; break; // User
					default: break;
				}
			}
			return btnName;
		}

		/// <summary>
		/// Enables or disables the RGB sliders and value boxes of either the ProArt set or the
		/// other set, chosen by device series. Disabling also zeroes the sliders first.
		/// </summary>
		private void ColorSliderStatus(bool isEnable)
        {
            if (DeviceStatus.Series == ProductLine.ProArt)
            {
                // Enabling leaves the current slider values untouched; the values are loaded
                // elsewhere.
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
                    // NotRestoreFlag is true only while the three values are being zeroed, so
                    // value-change handlers fired by these assignments can tell them apart from
                    // user input.
                    CurrentSettings.NotRestoreFlag = true;

                    ProArtColorRSlider.Value = 0;
                    ProArtColorGSlider.Value = 0;
                    ProArtColorBSlider.Value = 0;

                    CurrentSettings.NotRestoreFlag = false;

                    // The sliders are disabled only after they have been zeroed, so the zero
                    // values are set while the controls are still enabled.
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
                    // Same bracket as the ProArt branch: the flag is raised only around the
                    // zeroing assignments.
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

        /// <summary>
        /// Rotation is handled only for series other than Gaming and MainStream, and only when a
        /// device is selected. Index 4 turns on auto pivot; indexes 0 to 3 set a fixed rotation.
        /// </summary>
        private void Orientation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //Ignore unexpected popup firing during initialization or config restole
            if (isInitial || isUpdatingRotationSelection) return;

            int deviceIndex = 0;//按取 Monitor chain 設定順序相對應的 Monitor Index
            int deviceType = 0; //0 Mirror/Clone ; 1: Dual (main monitor index setting); 2: Single:
            int selectIndex = 0;
            object selectItem = null;
            Orientations orientation = Orientations.DEGREES_CW_0;

            //Gaming and MainStream devices are not handled here.
            if (DeviceStatus.Series == ProductLine.Gaming ||
                DeviceStatus.Series == ProductLine.MainStream)
            {
                return;
            }

            // The combo that fired is identified by its Name. If the sender is not one of the two
            // rotation combos, selectIndex stays 0, which means 0 degrees.
            System.Windows.Controls.ComboBox comboBox = sender as System.Windows.Controls.ComboBox;
            if (comboBox != null)
            {
                switch (comboBox.Name)
                {
                    case "RotationCombo":
                        selectIndex = RotationCombo.SelectedIndex;
                        selectItem = RotationCombo.SelectedItem;
                        // The chosen index is stored per combo, so the regular and ProArt rotation
                        // selections are kept separately.
                        UserVariables.UOrientation = selectIndex;
                        break;
                    case "ProArtRotationCombo":
                        selectIndex = ProArtRotationCombo.SelectedIndex;
                        selectItem = ProArtRotationCombo.SelectedItem;
                        UserVariables.UProArtOrientation = selectIndex;
                        break;
                }
            }

            //Check Monitor Type: Single/Dual/Mirror/Clone
            if (mainWindow.SelectDevice >= 0)
            {
                //find the correct display index based on video out port;
                string devName = DeviceStatus.DeviceName;
                // The display index is the first RotateList entry whose friendly name matches, is
                // non-empty, and whose serial number matches; if none matches, it stays 0.
                if (devName != null)
                {
                    foreach (DeviceRotateInfo settingMon in MainWindow.PresentMonitor.RotateList)
                    {
                        if (devName == settingMon.DeviceFriendName &&
                            settingMon.DeviceFriendName != "" &&
                            MainWindow.PresentMonitor.serialnumber == settingMon.SeriesNumber)
                        {
                            deviceIndex = settingMon.DeviceIndex;
                            break;
                        }
                    }
                }
                //get deviceType
                if (DisplayVariables.DLMiraList.Count > 0)
                {
                    deviceType = 0;
                }

                Log.Information("[DisplayWidgetCenter::Orientation_SelectionChanged] Monitor Index: " + deviceIndex.ToString());
                Log.Information("[DisplayWidgetCenter::Orientation_SelectionChanged] Monitor Type: " + deviceType.ToString());
                if (selectItem != null)
                {
                    Log.Information("[DisplayWidgetCenter::Orientation_SelectionChanged] Target Orientation: " + selectItem.ToString());
                }
            }
            else
            {
                // Without a selected device nothing is changed, including the window size below.
                return;
            }

            // setting auto pivot procedure
            if (autoRotationManager == null)
            {
                // The manager is created lazily, and SetAutoPivotProcedure runs only on this first
                // creation; later calls reuse the same instance.
                autoRotationManager = new AutoRotationManager();
                autoRotationManager.SyncDeviceParameters(MainWindow.PresentMonitor.ptr, DeviceStatus.DeviceName, MainWindow.PresentMonitor.serialnumber,
                                                         System.Windows.Forms.Screen.AllScreens, System.Windows.Forms.Screen.AllScreens[deviceIndex],
                                                         MainWindow.PresentMonitor.RotateList, DisplayManager.IsAllDualDisplayExist);
                autoRotationManager.SetAutoPivotProcedure();
            }
            //Setting Rotation
            if (selectIndex == 4)
            {
                // Parameters are synced again before auto pivot is enabled, so it uses the current
                // screen list and rotate list rather than those from creation time.
                autoRotationManager.SyncDeviceParameters(MainWindow.PresentMonitor.ptr, DeviceStatus.DeviceName, MainWindow.PresentMonitor.serialnumber,
                                                         System.Windows.Forms.Screen.AllScreens, System.Windows.Forms.Screen.AllScreens[deviceIndex],
                                                         MainWindow.PresentMonitor.RotateList, DisplayManager.IsAllDualDisplayExist);
                SetAutoPivotStatus(true);
                // Analytics events are suppressed while InitialFlag is set, so restoring a saved
                // rotation at startup is not counted.
                if (!CurrentSettings.InitialFlag)
                {
                    AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "Auto Rotation", "ON", "", 1);
                }
            }
            else
            {
                SetAutoPivotStatus(false);
                if (!CurrentSettings.InitialFlag)
                {
                    AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "Auto Rotation", "OFF", "", 1);
                }
                // Indexes 0 to 3 map to 0, 90, 180 and 270 degrees clockwise; any other index
                // keeps DEGREES_CW_0.
                switch (deviceType)
                {
                    //Mirror/Clone
                    case 0:
                        switch (selectIndex)
                        {
                            case 0:
                                orientation = Orientations.DEGREES_CW_0;
                                break;
                            case 1:
                                orientation = Orientations.DEGREES_CW_90;
                                break;
                            case 2:
                                orientation = Orientations.DEGREES_CW_180;
                                break;
                            case 3:
                                orientation = Orientations.DEGREES_CW_270;
                                break;
                            default:
                                break;
                        }
                        //Special Case for Mirror/Clone Mode: Always write monitor index 0 to Change Display Setting API. Otherwise, will trigger exception after change display setting.
                        autoRotationManager.AssignRotationCommand(Screen.AllScreens[deviceIndex], 0, orientation, 0);
                        break;
                    //Dual
                    case 1:
                        switch (selectIndex)
                        {
                            case 0:
                                orientation = Orientations.DEGREES_CW_0;
                                break;
                            case 1:
                                orientation = Orientations.DEGREES_CW_90;
                                break;
                            case 2:
                                orientation = Orientations.DEGREES_CW_180;
                                break;
                            case 3:
                                orientation = Orientations.DEGREES_CW_270;
                                break;
                            default:
                                break;
                        }
                        autoRotationManager.AssignRotationCommand(null, deviceIndex, orientation, 1);
                        break;
                    //Single
                    case 2:
                        switch (selectIndex)
                        {
                            case 0:
                                orientation = Orientations.DEGREES_CW_0;
                                break;
                            case 1:
                                orientation = Orientations.DEGREES_CW_90;
                                break;
                            case 2:
                                orientation = Orientations.DEGREES_CW_180;
                                break;
                            case 3:
                                orientation = Orientations.DEGREES_CW_270;
                                break;
                            default:
                                break;
                        }
                        autoRotationManager.AssignRotationCommand(null, deviceIndex, orientation, 2);
                        break;
                    default:
                        break;
                }
            }
            //Reset Window Size to Trigger Widget Update
            Width = Width - 1;
            // Height is derived from the reduced width; for example, Width 1000 becomes 999 and
            // Height becomes 999 × 0.639 = 638.361. Each call leaves the window one unit narrower.
            Height = Width * 0.639;
            Log.Debug("[DisplayWidgetCenter::SetOrientation] New Width: " + Width.ToString());
            Log.Debug("[DisplayWidgetCenter::SetOrientation] New Height: " + Height.ToString());
        }

        /// <summary>
        /// Shows a modal confirm dialog with install or update text. On OK it runs
        /// AiEngineUpdateProcess, clears isAIUnChecked and sends a count event. It returns true
        /// only for OK.
        /// </summary>
        private bool ShowWindowToAskEngineUpdate(bool isNewInstall)
        {
            string window_String = null;
            string window_Message = null;
            bool isNewInstall_RealTime = false;

            if (isNewInstall)
            {
                isNewInstall_RealTime = true;
                // The texts come from DeviceLanguageDictionary by key, so the dialog appears in
                // the device language; the "as string" cast yields null for a non-string entry.
                window_String = DeviceStatus.DeviceLanguageDictionary["InstallAiEngine_String"] as string;
                window_Message = DeviceStatus.DeviceLanguageDictionary["InstallAiEngineMessage_String"] as string;
            }
            else
            {
                isNewInstall_RealTime = false;
                window_String = DeviceStatus.DeviceLanguageDictionary["UpdateAiEngine_String"] as string;
                window_Message = DeviceStatus.DeviceLanguageDictionary["UpdateAiEngineMessage_String"] as string;
            }
            // The OK button label is replaced with the localized "Confirm" string after the window
            // is built.
            string confirm_String = DeviceStatus.DeviceLanguageDictionary["Confirm_String"] as string;

            OkCancelWindow AIconfirmWindow = new OkCancelWindow(mainWindow.Height, mainWindow.Width, OkCancelWindow.WindowId.ApplyWarning, window_String, window_Message, false, 0);
            AIconfirmWindow.ButtonOk.Content = confirm_String;
            AIconfirmWindow.ShowDialog();
            if (AIconfirmWindow.Result == OkCancelWindow.ButtonId.OK)
            {
                // The update runs on the calling thread before the method returns true.
                AiEngineUpdateProcess(isNewInstall);
                isAIUnChecked = false;
                if (isNewInstall_RealTime)
                {
                    AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "Download AIEngine", "Install", "", 1);
                }
                else
                {
                    AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "Download AIEngine", "Update", "", 1);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true only when AI mode is enabled and GetXmlEngineVersion reports a newer
        /// version than the current engine.
        /// </summary>
        private bool CheckAiEngineStatus()
        {
            bool isAiEngineExist = false;

            //Terminate the ai engine first
            aiEngineUpdater.TerminateExistAIEngineProcess();
            // The running engine process is terminated before this check, so it is stopped even
            // when AI mode is disabled and the method returns false.
            if (!isAIModeEnable)
            {
                return isAiEngineExist;
            }
            // The current engine version is stored in UserVariables only when AI mode is enabled.
            UserVariables.UAiEngineVersion = aiEngineUpdater.GetEngineCurrentVersion();

            if (!aiEngineUpdater.GetXmlEngineVersion(UserVariables.UAiEngineVersion))
            {
                return isAiEngineExist;
            }
            Log.Information("[DisplayWidgetCenter::CheckAiEngineStatus] Engine has new version !!");
            return isAiEngineExist = true;
        }

        /// <summary>
        /// Loads the saved AI mode list into aiSettingsList and pushes it to the checkboxes. Any
        /// exception from loading or syncing is logged and swallowed, so the page keeps its current
        /// UI state.
        /// </summary>
        private void LoadUserAiSettingsFromJson()
        {
            try
            {
                aiSettingsList = AISwitchHelper.LoadAiVisualModeSettings();
                SyncAiModeUIFromJson(aiSettingsList);
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::LoadUserAiSettingsFromJson] Error: {ex.ToString()}");
            }
        }

        /// <summary>
        /// Writes aiSettingsList as it stands, so changes must be put into that list before this is
        /// called.
        /// </summary>
        private void SaveUserAiSettingsToJson()
        {
            AISwitchHelper.SaveAiVisualModeSettings(aiSettingsList);
        }

        /// <summary>
        /// Sets each AI mode checkbox from its entry's IsEnable, then restores the default-mode
        /// combo and the keep/default radio choice from UserVariables.
        /// </summary>
        private void SyncAiModeUIFromJson(List<AISwitchHelper> aList)
        {
            // The loop reads the aiSettingsList field, so the page's current list decides what the
            // checkboxes show.
            foreach (var info in aiSettingsList)
            {
                switch (info.Name)
                {
                    case SplendidGroup.Scenery:
                        this.Scenery_Select.IsChecked = info.IsEnable;
                        break;
                    case SplendidGroup.sRGB:
                        this.SRGB_Select.IsChecked = info.IsEnable;
                        break;
                    case SplendidGroup.Racing:
                        this.Racing_Select.IsChecked = info.IsEnable;
                        break;
                    case SplendidGroup.RTS:
                        this.RTS_Select.IsChecked = info.IsEnable;
                        break;
                    case SplendidGroup.FPS:
                    // FPS and AceFPS1 both drive FPS_Select, so if both are present the entry
                    // later in the list wins.
                    case SplendidGroup.AceFPS1:
                        this.FPS_Select.IsChecked = info.IsEnable;
                        break;
                    case SplendidGroup.MOBA:
                        this.MOBA_Select.IsChecked = info.IsEnable;
                        break;
                    case SplendidGroup.User:
                        break;
                }
            }

            // UAiDefaultIndex is assigned as is; the combo's own range rules apply to out-of-range
            // values.
            this.DefaultModeCombo.SelectedIndex = UserVariables.UAiDefaultIndex;
            if (UserVariables.UIsKeepMode)
            {
                this.KeepMode.IsChecked = true;
            }
            else
            {
                this.DefaultMode.IsChecked = true;
            }
            // The default-mode controls are enabled only when keep mode is off, matching the radio
            // button just checked.
            SetDefaultModeGroup(!UserVariables.UIsKeepMode);
        }
    }
}
