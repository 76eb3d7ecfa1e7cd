/*
 * Reads picture settings from the monitor through vcpAPI, copies them into the page's controls and
 * CurrentSettings, and enables or disables groups of those controls. Each Load method queries the
 * device up to four times with a growing sleep between attempts, then passes the result to a
 * lambda run through Dispatcher.Invoke, so control properties are set on the UI thread while the
 * sleeps block only the calling thread. The Set...Group methods pick the ProArt or the standard
 * control set from DeviceStatus.Series, and when disabling, most of them zero the slider while
 * isByPassCommand is raised. LoadBLFilter records in isBLFMaxValue whether the blue filter is at
 * its maximum, and SetBrightnessGroup reads that flag to decide whether to zero brightness.
 * isEnableGameVisual calls every group setter at once to lock the page.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Media;

namespace DisplayWidgetCenter
{
	/// <summary>
	/// GameVisualPage.xaml 的互動邏輯
	/// </summary>
	public partial class GameVisualPage : BasePage
	{
		#region Method

		/// <summary>
		/// Reads the blue black-level value and its maximum, querying the device only on ProArt,
		/// and shows them in the ProArt blue offset slider or, on other series, in ColorBSlider and
		/// BlueGain. On other series no query runs, so isSuccess stays false, the loop sleeps
		/// through all four passes, and the slider gets 0 with the fallback maximum of 100.
		/// </summary>
		private void LoadBlueOffset()
		{
			bool isSuccess = false;
			uint currentLocal = 0;
			uint maxLocal = 0;

			// Up to four attempts (i = 0..3), stopping at the first success. Because the values
			// are passed by ref, a run where every attempt fails keeps whatever the last call left
			// in them, starting from 0.
			for (int i = 0; i <= 3; i++)
			{
				// The wait grows by 50 ms per attempt. If Delay_Time were 100, the sleeps would be
				// 100, 150, 200 and 250 ms, or 700 ms in total when every attempt fails.
				Thread.Sleep(MainWindow.PresentMonitor.Delay_Time + (50 * i));
				if (DeviceStatus.Series == ProductLine.ProArt)
				{
					isSuccess = vcpAPI.GetBlackLevelBlue(hMonitor, ref currentLocal, ref maxLocal);
				}

				if (isSuccess == true)
				{
					break;
				}
			}

			// A maximum of 0 would pin the slider's range at zero, so 100 is used whenever the
			// device reports none or no read succeeded.
			if (maxLocal == 0)
			{
				maxLocal = 100;
			}

			Action updateUI = () =>
			{
				if (DeviceStatus.Series == ProductLine.ProArt)
				{
					// Maximum is set before Value because a WPF Slider coerces Value into its
					// current range. Setting Value first could clip it against the old maximum.
					ProArtOffsetBSlider.Maximum = maxLocal;
					// NotRestoreFlag is raised only while the slider takes the value read from the
					// device, then lowered, so code watching it can tell this change apart from a
					// user edit.
					CurrentSettings.NotRestoreFlag = true;
					ProArtOffsetBSlider.Value = currentLocal;
					CurrentSettings.NotRestoreFlag = false;
					// The setting is copied back from Slider.Value rather than from currentLocal,
					// so it holds the value after any coercion. For example, a reading of 120 with
					// a maximum of 100 is stored as 100.
					CurrentSettings.BlueOffset = ProArtOffsetBSlider.Value;
				}
				else
				{
					ColorBSlider.Maximum = maxLocal;
					CurrentSettings.NotRestoreFlag = true;
					ColorBSlider.Value = currentLocal;
					CurrentSettings.NotRestoreFlag = false;
					CurrentSettings.BlueGain = ColorBSlider.Value;
				}
			};
			// Invoke runs the lambda on the dispatcher's thread and waits for it, so the controls
			// and CurrentSettings are updated before this method returns.
			this.Dispatcher.Invoke(updateUI);
		}
		/// <summary>
		/// Reads whether ASCR is on and mirrors it into the ASCR checkbox, CurrentSettings.ASCR and
		/// the localized ON/OFF label. The device call depends on DisplayVariables.IsNewVCP.
		/// </summary>
		private void LoadASCR()
		{
			string NewString = null;
			uint currentLocal = 0;
			uint maxLocal = 0;
			bool isEnable = false;

			// On the newer VCP path, ASCR is one bit inside a packed toggle word read with the
			// same four-attempt retry used elsewhere.
			if (DisplayVariables.IsNewVCP == true)
			{
				for (int i = 0; i <= 3; i++)
				{
					Thread.Sleep(MainWindow.PresentMonitor.Delay_Time + (50 * i));
					bool isSuccess = vcpAPI.GetToggleSettings2(hMonitor, ref currentLocal, ref maxLocal);

					if (isSuccess == true)
					{
						break;
					}
				}

				// Isolates bit 1. For example, 0x06 & 0x02 = 0x02, shifted right by 1 gives 1, so
				// ASCR is on; 0x05 & 0x02 = 0, so it is off. Other bits of the word are ignored
				// here.
				if (((currentLocal & 0b00000010) >> 1) == 1)
				{
					isEnable = true;
				}
				else
				{
					isEnable = false;
				}
			}
			else
			{
				// The older path makes one call with no delay and no retry. Only a value of
				// exactly 0x01 counts as enabled; anything else, including an untouched 0, means
				// off.
				vcpAPI.GetASCR(hMonitor, ref currentLocal);
				if (currentLocal == 0x01)
				{
					isEnable = true;
				}
				else
				{
					isEnable = false;
				}
			}

			Action updateUI = () =>
			{
				if (isEnable == true)
				{
					ASCRCB_STD.IsChecked = true;
					CurrentSettings.ASCR = true;
					// The label text comes from DeviceLanguageDictionary under "ON_String" or
					// "OFF_String", so the displayed wording follows the device language that is
					// loaded.
					NewString = DeviceStatus.DeviceLanguageDictionary["ON_String"] as string;
					ASCRStatus.Text = NewString;
				}
				else if (isEnable == false)
				{
					ASCRCB_STD.IsChecked = false;
					CurrentSettings.ASCR = false;
					NewString = DeviceStatus.DeviceLanguageDictionary["OFF_String"] as string;
					ASCRStatus.Text = NewString;
				}
			};
			this.Dispatcher.Invoke(updateUI);
		}
		/// <summary>
		/// Reads the backlight mode and selects the matching entry in ProArtBacklightCombo. Device
		/// values 0 and 1 map directly to indexes 0 and 1.
		/// </summary>
		private void LoadBacklight()
		{
			uint currentLocal = 0;
			uint maxLocal = 0;

			for (int i = 0; i <= 3; i++)
			{
				Thread.Sleep(MainWindow.PresentMonitor.Delay_Time + (50 * i));
				bool isSuccess = vcpAPI.GetBacklight(hMonitor, ref currentLocal, ref maxLocal);

				if (isSuccess == true)
				{
					break;
				}
			}

			Action updateUI = () =>
			{
				// No default branch: any value other than 0 or 1 leaves the combo selection and
				// CurrentSettings.Backlight as they were.
				switch (currentLocal)
				{
					case 0:
						ProArtBacklightCombo.SelectedIndex = 0;
						CurrentSettings.Backlight = 0;
						break;
					case 1:
						ProArtBacklightCombo.SelectedIndex = 1;
						CurrentSettings.Backlight = 1;
						break;
				}
			};
			this.Dispatcher.Invoke(updateUI);
		}
		/// <summary>
		/// Reads the ProArt input range and selects it in ProArtInputRangeCombo. The device code is
		/// used directly as the combo index for codes 0 through 4.
		/// </summary>
		private void LoadInputRange()
		{
			uint currentLocal = 0;
			uint maxLocal = 0;

			for (int i = 0; i <= 3; i++)
			{
				Thread.Sleep(MainWindow.PresentMonitor.Delay_Time + (50 * i));
				bool isSuccess = vcpAPI.GetProArtInputRange(hMonitor, ref currentLocal, ref maxLocal);

				if (isSuccess == true)
				{
					break;
				}
			}

			Action updateUI = () =>
			{
				// A code above 4 falls to default and changes neither the combo nor
				// CurrentSettings.InputRange, so the previous selection stays.
				switch (currentLocal)
				{
					default:
						break;
					case 0:
						ProArtInputRangeCombo.SelectedIndex = 0;
						CurrentSettings.InputRange = 0;
						break;
					case 1:
						ProArtInputRangeCombo.SelectedIndex = 1;
						CurrentSettings.InputRange = 1;
						break;
					case 2:
						ProArtInputRangeCombo.SelectedIndex = 2;
						CurrentSettings.InputRange = 2;
						break;
					case 3:
						ProArtInputRangeCombo.SelectedIndex = 3;
						CurrentSettings.InputRange = 3;
						break;
					case 4:
						ProArtInputRangeCombo.SelectedIndex = 4;
						CurrentSettings.InputRange = 4;
						break;
				}
			};
			this.Dispatcher.Invoke(updateUI);
		}
		/// <summary>
		/// Reads the shadow boost level and selects it in ShadowBoostCombo. Codes 0 to 3 become
		/// indexes 0 to 3; any other code leaves the selection alone.
		/// </summary>
		private void LoadShadowBoost()
		{
			uint currentLocal = 0;
			uint maxLocal = 0;

			for (int i = 0; i <= 3; i++)
			{
				Thread.Sleep(MainWindow.PresentMonitor.Delay_Time + (50 * i));
				bool isSuccess = vcpAPI.GetShadowBoost(hMonitor, ref currentLocal, ref maxLocal);

				if (isSuccess == true)
				{
					break;
				}
			}

			Action updateUI = () =>
			{
				switch (currentLocal)
				{
					default:
						break;
					case 0x00:
						ShadowBoostCombo.SelectedIndex = 0;
						CurrentSettings.ShadowBoost = 0;
						break;
					case 0x01:
						ShadowBoostCombo.SelectedIndex = 1;
						CurrentSettings.ShadowBoost = 1;
						break;
					case 0x02:
						ShadowBoostCombo.SelectedIndex = 2;
						CurrentSettings.ShadowBoost = 2;
						break;
					case 0x03:
						ShadowBoostCombo.SelectedIndex = 3;
						CurrentSettings.ShadowBoost = 3;
						break;
				}
			};
			this.Dispatcher.Invoke(updateUI);
		}
		/// <summary>
		/// Reads the blue light filter level and maximum into the ProArt or standard slider, then
		/// sets isBLFMaxValue, which SetBrightnessGroup checks later.
		/// </summary>
		private void LoadBLFilter()
		{
			uint currentLocal = 0;
			uint maxLocal = 0;

			for (int i = 0; i <= 3; i++)
			{
				Thread.Sleep(MainWindow.PresentMonitor.Delay_Time + (50 * i));
				bool isSuccess = vcpAPI.GetBlueLightFilter(hMonitor, ref currentLocal, ref maxLocal);
				// blfMaxValue is written on every attempt, not only on success, so it holds the
				// maximum from the last attempt made.
				blfMaxValue = maxLocal;

				if (isSuccess == true)
				{
					break;
				}
			}

			Action updateUI = () =>
			{
				if (DeviceStatus.Series == ProductLine.ProArt)
				{
					// Unlike LoadBlueOffset, no fallback applies here, so a maximum of 0 gives the
					// slider a zero-width range and Value is coerced to 0.
					ProArtBlueFilterSlider.Maximum = maxLocal;
					ProArtBlueFilterSlider.Value = currentLocal;
					// The text box shows the raw device value, while CurrentSettings.BlueFilter
					// takes the slider's value after coercion.
					ProArtBlueFilterValue.Text = currentLocal.ToString();
					CurrentSettings.BlueFilter = ProArtBlueFilterSlider.Value;
				}
				else
				{
					BlueFilterSlider.Maximum = maxLocal;
					BlueFilterSlider.Value = currentLocal;
					BlueFilterValue.Text = currentLocal.ToString();
					CurrentSettings.BlueFilter = BlueFilterSlider.Value;
				}

				// Compares against the field rather than the local maximum. Both come from the
				// same last read, so a level of 10 with a maximum of 10 sets the flag to true.
				if (currentLocal == blfMaxValue)
				{
					isBLFMaxValue = true;
				}
				else
				{
					isBLFMaxValue = false;
				}
			};
			this.Dispatcher.Invoke(updateUI);
		}
		/// <summary>
		/// Reads the colour temperature code and translates it to a combo index. The device codes
		/// and their index order differ between VG-named gaming models, other gaming models,
		/// ProArt, and all remaining series.
		/// </summary>
		private void LoadColorTemp()
		{
			uint currentLocal = 0;
			uint maxLocal = 0;
			for (int i = 0; i <= 3; i++)
			{
				Thread.Sleep(MainWindow.PresentMonitor.Delay_Time + (50 * i));
				bool isSuccess = vcpAPI.GetColorTemp(hMonitor, ref currentLocal, ref maxLocal);

				if (isSuccess == true)
				{
					break;
				}
			}

			if (DeviceStatus.Series == ProductLine.Gaming)
			{
				// The name test is a case-insensitive substring match, so any device name
				// containing "vg" anywhere takes the first table.
				if (DeviceStatus.DeviceName.ToUpper().Contains("VG"))
				{
					Action updateUI = () =>
					{
						// IsColorTempUser is cleared on every run and set again only for code 11,
						// so it is true only while the device reports that mode.
						DisplayVariables.IsColorTempUser = false;
						switch (currentLocal)
						{
							default:
								break;
							// VG table: device code 8 gives index 0, 6 gives 1, 5 gives 2 and 11
							// gives 3. The same table is used for series that are neither Gaming
							// nor ProArt.
							case 8:
								ColorTempCombo.SelectedIndex = 0;
								CurrentSettings.ColorTemp = 0;
								break;
							case 6:
								ColorTempCombo.SelectedIndex = 1;
								CurrentSettings.ColorTemp = 1;
								break;
							case 5:
								ColorTempCombo.SelectedIndex = 2;
								CurrentSettings.ColorTemp = 2;
								break;
							// For code 11 the combo ends at index 3 and CurrentSettings.ColorTemp
							// becomes 3, whatever ColorTemp held before.
							case 11:
								if (CurrentSettings.ColorTemp == 11)
								{
									ColorTempCombo.SelectedIndex = 1;
								}
								ColorTempCombo.SelectedIndex = 3;
								CurrentSettings.ColorTemp = 3;
								DisplayVariables.IsColorTempUser = true;
								break;
							// Codes 7, 9 and 10, like any unlisted code, leave the combo and
							// CurrentSettings.ColorTemp unchanged.
							case 7:
							case 9:
							case 10:
								break;
						}
					};
					this.Dispatcher.Invoke(updateUI);
				}
				else
				{
					Action updateUI = () =>
					{
						DisplayVariables.IsColorTempUser = false;
						// Other gaming models: codes 3 through 9 map in order to indexes 0 through
						// 6 (code n gives n - 3), and code 11 gives index 7 and the user flag.
						// Code 10 and unlisted codes change nothing.
						switch (currentLocal)
						{
							default:
								break;
							case 3:
								GamingColorTempCombo.SelectedIndex = 0;
								CurrentSettings.ColorTemp = 0;
								break;
							case 4:
								GamingColorTempCombo.SelectedIndex = 1;
								CurrentSettings.ColorTemp = 1;
								break;
							case 5:
								GamingColorTempCombo.SelectedIndex = 2;
								CurrentSettings.ColorTemp = 2;
								break;
							case 6:
								GamingColorTempCombo.SelectedIndex = 3;
								CurrentSettings.ColorTemp = 3;
								break;
							case 7:
								GamingColorTempCombo.SelectedIndex = 4;
								CurrentSettings.ColorTemp = 4;
								break;
							case 8:
								GamingColorTempCombo.SelectedIndex = 5;
								CurrentSettings.ColorTemp = 5;
								break;
							case 9:
								GamingColorTempCombo.SelectedIndex = 6;
								CurrentSettings.ColorTemp = 6;
								break;
							case 11:
								if (CurrentSettings.ColorTemp == 11)
								{
									GamingColorTempCombo.SelectedIndex = 1;
								}
								GamingColorTempCombo.SelectedIndex = 7;
								CurrentSettings.ColorTemp = 7;
								DisplayVariables.IsColorTempUser = true;
								break;
							case 10:
								break;
						}
					};
					this.Dispatcher.Invoke(updateUI);
				}

			}
			else if (DeviceStatus.Series == ProductLine.ProArt)
			{
				// The ProArt order is not numeric: 4 gives 0, 14 gives 1, 5 gives 2, 8 gives 3 and
				// 15 gives 4. There is no default branch, so codes 6, 7 and any other code leave
				// the selection as it was, and IsColorTempUser stays false for every code.
				Action updateUI = () =>
				{
					DisplayVariables.IsColorTempUser = false;
					switch (currentLocal)
					{
						case 4:
							ProArtColorTempCombo.SelectedIndex = 0;
							CurrentSettings.ColorTemp = 0;
							break;
						case 5:
							ProArtColorTempCombo.SelectedIndex = 2;
							CurrentSettings.ColorTemp = 2;
							break;
						case 8:
							ProArtColorTempCombo.SelectedIndex = 3;
							CurrentSettings.ColorTemp = 3;
							break;
						case 14:
							ProArtColorTempCombo.SelectedIndex = 1;
							CurrentSettings.ColorTemp = 1;
							break;
						case 15:
							ProArtColorTempCombo.SelectedIndex = 4;
							CurrentSettings.ColorTemp = 4;
							break;
						case 6:
						case 7:
							break;
					}
				};
				this.Dispatcher.Invoke(updateUI);
			}
			else
			{
				Action updateUI = () =>
				{
					DisplayVariables.IsColorTempUser = false;
					switch (currentLocal)
					{
						default:
							break;
						case 8:
							ColorTempCombo.SelectedIndex = 0;
							CurrentSettings.ColorTemp = 0;
							break;
						case 6:
							ColorTempCombo.SelectedIndex = 1;
							CurrentSettings.ColorTemp = 1;
							break;
						case 5:
							ColorTempCombo.SelectedIndex = 2;
							CurrentSettings.ColorTemp = 2;
							break;
						case 11:
							if (CurrentSettings.ColorTemp == 11)
							{
								ColorTempCombo.SelectedIndex = 1;
							}
							ColorTempCombo.SelectedIndex = 3;
							CurrentSettings.ColorTemp = 3;
							DisplayVariables.IsColorTempUser = true;
							break;
						case 7:
						case 9:
						case 10:
							break;
					}
				};
				this.Dispatcher.Invoke(updateUI);
			}

		}
		/// <summary>
		/// Locks the page: this runs only when isEnable is false; passing true does nothing. It
		/// disables the eight picture-mode buttons and every settings group, and turns off Reset,
		/// Compare and Apply.
		/// </summary>
		public void isEnableGameVisual(bool isEnable)
		{
			if (isEnable == false)
			{
				Cinema.IsEnabled = false;
				Scenery.IsEnabled = false;
				SRGB.IsEnabled = false;
				User.IsEnabled = false;
				Racing.IsEnabled = false;
				RTS.IsEnabled = false;
				FPS.IsEnabled = false;
				MOBA.IsEnabled = false;

				// SetLoadingStyle(false) is called before the grid and Apply button are made
				// visible.
				SetLoadingStyle(false);

				ControlGrid.Visibility = Visibility.Visible;
				// ApplyBtn is made visible here but disabled at the end, so it stays on screen and
				// cannot be clicked.
				ApplyBtn.Visibility = Visibility.Visible;

				// Every group setter is called with false, including the ProArt-only ones that
				// have no series check. Each disabled slider group therefore resets its value to 0
				// under isByPassCommand, except where a setter makes an exception.
				SetBrightnessGroup(false);
				SetContrastGroup(false);
				SetSaturationGroup(false);
				SetHueGroup(false);
				SetODGroup(false);
				SetBlueFilterGroup(false);
				SetRedColorGroup(false);
				SetGreenColorGroup(false);
				SetBlueColorGroup(false);
				SetASCRGroup(false);
				SetShadowBoostGroup(false);
				SetColorTempGroup(false);
				SetRotationGroup(false);
				SetSharpnessGroup(false);
				SetInputRangeGroup(false);
				SetGammaGroup(false);
				SetRedOffsetGroup(false);
				SetGreenOffsetGroup(false);
				SetBlueOffsetGroup(false);
				SetBacklightGroup(false);
				SetSignalGroup(false);

				Reset.IsEnabled = false;
				Compare.IsEnabled = false;

				ApplyBtn.IsEnabled = false;
			}
		}
		/// <summary>
		/// Enables or disables the brightness label, slider and value for the current series. When
		/// disabling, the slider is zeroed unless isBLFMaxValue is set.
		/// </summary>
		public void SetBrightnessGroup(bool isEnable)
		{

			if (DeviceStatus.Series == ProductLine.ProArt)
			{
				if (isEnable == true)
				{
					ProArtBrightnessLabel.IsEnabled = true;
					ProArtBrightnessSlider.IsEnabled = true;
					ProArtBrightnessValue.IsEnabled = true;

				}
				else
				{
					// isByPassCommand stays true for the whole block in which Value is changed in
					// code, then drops back to false. This bracket appears in each setter that
					// zeroes a slider.
					isByPassCommand = true;
					ProArtBrightnessLabel.IsEnabled = false;
					// When the blue filter was last read at its maximum, the brightness slider
					// keeps its value and is only disabled. Otherwise it is reset to 0.
					if (isBLFMaxValue == false)
					{
						ProArtBrightnessSlider.Value = 0;
					}
					ProArtBrightnessSlider.IsEnabled = false;
					ProArtBrightnessValue.IsEnabled = false;
					isByPassCommand = false;
				}
			}
			else
			{
				if (isEnable == true)
				{
					BrightnessLabel.IsEnabled = true;
					BrightnessSlider.IsEnabled = true;
					BrightnessValue.IsEnabled = true;
				}
				else
				{
					isByPassCommand = true;
					BrightnessLabel.IsEnabled = false;
					if (isBLFMaxValue == false)
					{
						BrightnessSlider.Value = 0;
					}
					BrightnessSlider.IsEnabled = false;
					BrightnessValue.IsEnabled = false;
					isByPassCommand = false;
				}
			}
		}
		/// <summary>
		/// Same pattern as brightness, but disabling always zeroes the contrast slider, with no
		/// blue-filter exception.
		/// </summary>
		public void SetContrastGroup(bool isEnable)
		{
			if (DeviceStatus.Series == ProductLine.ProArt)
			{
				if (isEnable == true)
				{
					ProArtContrastLabel.IsEnabled = true;
					ProArtContrastSlider.IsEnabled = true;
					ProArtContrastValue.IsEnabled = true;
				}
				else
				{
					isByPassCommand = true;
					ProArtContrastLabel.IsEnabled = false;
					ProArtContrastSlider.Value = 0;
					ProArtContrastSlider.IsEnabled = false;
					ProArtContrastValue.IsEnabled = false;
					isByPassCommand = false;
				}
			}
			else
			{
				if (isEnable == true)
				{
					ContrastLabel.IsEnabled = true;
					ContrastSlider.IsEnabled = true;
					ContrastValue.IsEnabled = true;
				}
				else
				{
					isByPassCommand = true;
					ContrastLabel.IsEnabled = false;
					ContrastSlider.Value = 0;
					ContrastSlider.IsEnabled = false;
					ContrastValue.IsEnabled = false;
					isByPassCommand = false;
				}
			}
		}
		/// <summary>
		/// Enables or disables the overdrive controls. Disabling also writes "0" into the value
		/// text box, because that box is set directly rather than left to follow the slider.
		/// </summary>
		public void SetODGroup(bool isEnable)
		{

			if (DeviceStatus.Series == ProductLine.ProArt)
			{
				if (isEnable == true)
				{
					ProArtODLabel.IsEnabled = true;
					ProArtODSlider.IsEnabled = true;
					ProArtODValue.IsEnabled = true;
				}
				else
				{
					isByPassCommand = true;
					ProArtODLabel.IsEnabled = false;
					ProArtODSlider.Value = 0;
					ProArtODSlider.IsEnabled = false;
					ProArtODValue.Text = "0";
					ProArtODValue.IsEnabled = false;
					isByPassCommand = false;
				}
			}
			else
			{
				// On non-ProArt models, OD is enabled only when the caller asks for it, the
				// display is not OLED, and OD is supported. Any false condition takes the disable
				// branch, so the slider is zeroed even when isEnable is true.
				if ((isEnable == true) && (DisplayVariables.IsOledDevice == false) && (DisplayVariables.IsSupportOD == true))
				{
					ODLabel.IsEnabled = true;
					ODSlider.IsEnabled = true;
					ODValue.IsEnabled = true;
				}
				else
				{
					isByPassCommand = true;
					ODLabel.IsEnabled = false;
					ODSlider.Value = 0;
					ODSlider.IsEnabled = false;
					ODValue.Text = "0";
					ODValue.IsEnabled = false;
					isByPassCommand = false;
				}
			}
		}
		/// <summary>
		/// Enables or disables the blue filter controls. Disabling zeroes the slider and sets the
		/// value text to "0", but leaves isBLFMaxValue unchanged.
		/// </summary>
		public void SetBlueFilterGroup(bool isEnable)
		{
			if (DeviceStatus.Series == ProductLine.ProArt)
			{
				if (isEnable == true)
				{
					ProArtBlueFilterLabel.IsEnabled = true;
					ProArtBlueFilterSlider.IsEnabled = true;
					ProArtBlueFilterValue.IsEnabled = true;
				}
				else
				{
					isByPassCommand = true;
					ProArtBlueFilterLabel.IsEnabled = false;
					ProArtBlueFilterSlider.Value = 0;
					ProArtBlueFilterSlider.IsEnabled = false;
					ProArtBlueFilterValue.Text = "0";
					ProArtBlueFilterValue.IsEnabled = false;
					isByPassCommand = false;
				}
			}
			else
			{
				if (isEnable == true)
				{
					BlueFilterLabel.IsEnabled = true;
					BlueFilterSlider.IsEnabled = true;
					BlueFilterValue.IsEnabled = true;
				}
				else
				{
					isByPassCommand = true;
					BlueFilterLabel.IsEnabled = false;
					BlueFilterSlider.Value = 0;
					BlueFilterSlider.IsEnabled = false;
					BlueFilterValue.Text = "0";
					BlueFilterValue.IsEnabled = false;
					isByPassCommand = false;
				}
			}
		}
		/// <summary>
		/// Enables or disables the saturation controls for the current series. Disabling zeroes the
		/// slider under isByPassCommand.
		/// </summary>
		public void SetSaturationGroup(bool isEnable)
		{
			if (DeviceStatus.Series == ProductLine.ProArt)
			{
				if (isEnable == true)
				{
					ProArtSaturationLabel.IsEnabled = true;
					ProArtSaturationSlider.IsEnabled = true;
					ProArtSaturationValue.IsEnabled = true;

				}
				else
				{
					isByPassCommand = true;
					ProArtSaturationLabel.IsEnabled = false;
					ProArtSaturationSlider.Value = 0;
					ProArtSaturationSlider.IsEnabled = false;
					ProArtSaturationValue.IsEnabled = false;
					isByPassCommand = false;
				}
			}
			else
			{
				if (isEnable == true)
				{
					SaturationLabel.IsEnabled = true;
					SaturationSlider.IsEnabled = true;
					SaturationValue.IsEnabled = true;
				}
				else
				{
					isByPassCommand = true;
					SaturationLabel.IsEnabled = false;
					SaturationSlider.Value = 0;
					SaturationSlider.IsEnabled = false;
					SaturationValue.IsEnabled = false;
					isByPassCommand = false;
				}
			}
		}
		/// <summary>
		/// Enables or disables the hue controls for the current series. Disabling zeroes the
		/// slider.
		/// </summary>
		public void SetHueGroup(bool isEnable)
		{
			if (DeviceStatus.Series == ProductLine.ProArt)
			{
				if (isEnable == true)
				{
					ProArtHueLabel.IsEnabled = true;
					ProArtHueSlider.IsEnabled = true;
					ProArtHueValue.IsEnabled = true;

				}
				else
				{
					isByPassCommand = true;
					ProArtHueLabel.IsEnabled = false;
					ProArtHueSlider.Value = 0;
					ProArtHueSlider.IsEnabled = false;
					ProArtHueValue.IsEnabled = false;
					isByPassCommand = false;
				}
			}
			else
			{
				if (isEnable == true)
				{
					HueLabel.IsEnabled = true;
					HueSlider.IsEnabled = true;
					HueValue.IsEnabled = true;
				}
				else
				{
					isByPassCommand = true;
					HueLabel.IsEnabled = false;
					HueSlider.Value = 0;
					HueSlider.IsEnabled = false;
					HueValue.IsEnabled = false;
					isByPassCommand = false;
				}
			}
		}
		/// <summary>
		/// Acts only on the ProArt sharpness controls, with no series check, so it runs the same
		/// way on any device.
		/// </summary>
		public void SetSharpnessGroup(bool isEnable)
		{
			if (isEnable == true)
			{
				ProArtSharpnessLabel.IsEnabled = true;
				ProArtSharpnessSlider.IsEnabled = true;
				ProArtSharpnessValue.IsEnabled = true;

			}
			else
			{
				isByPassCommand = true;
				ProArtSharpnessLabel.IsEnabled = false;
				ProArtSharpnessSlider.Value = 0;
				ProArtSharpnessSlider.IsEnabled = false;
				ProArtSharpnessValue.IsEnabled = false;
				isByPassCommand = false;
			}
		}
		/// <summary>
		/// Acts on the ProArt signal controls regardless of series. Disabling zeroes the slider.
		/// </summary>
		public void SetSignalGroup(bool isEnable)
		{
			if (isEnable == true)
			{
				ProArtSignalLabel.IsEnabled = true;
				ProArtSignalSlider.IsEnabled = true;
				ProArtSignalValue.IsEnabled = true;

			}
			else
			{
				isByPassCommand = true;
				ProArtSignalLabel.IsEnabled = false;
				ProArtSignalSlider.Value = 0;
				ProArtSignalSlider.IsEnabled = false;
				ProArtSignalValue.IsEnabled = false;
				isByPassCommand = false;
			}
		}
		/// <summary>
		/// Red gain group: same enable and disable pattern as the other colour sliders, using
		/// ProArt or standard controls by series.
		/// </summary>
		public void SetRedColorGroup(bool isEnable)
		{
			if (DeviceStatus.Series == ProductLine.ProArt)
			{
				if (isEnable == true)
				{
					ProArtColorRLabel.IsEnabled = true;
					ProArtColorRSlider.IsEnabled = true;
					ProArtColorRValue.IsEnabled = true;
				}
				else
				{
					isByPassCommand = true;
					ProArtColorRLabel.IsEnabled = false;
					ProArtColorRSlider.Value = 0;
					ProArtColorRSlider.IsEnabled = false;
					ProArtColorRValue.IsEnabled = false;
					isByPassCommand = false;
				}
			}
			else
			{
				if (isEnable == true)
				{
					ColorRLabel.IsEnabled = true;
					ColorRSlider.IsEnabled = true;
					ColorRValue.IsEnabled = true;
				}
				else
				{
					isByPassCommand = true;
					ColorRLabel.IsEnabled = false;
					ColorRSlider.Value = 0;
					ColorRSlider.IsEnabled = false;
					ColorRValue.IsEnabled = false;
					isByPassCommand = false;
				}
			}
		}
		/// <summary>
		/// Green gain group. In the standard branch, enabling sets the slider before the label;
		/// that order has no effect because each is a plain IsEnabled change.
		/// </summary>
		public void SetGreenColorGroup(bool isEnable)
		{
			if (DeviceStatus.Series == ProductLine.ProArt)
			{
				if (isEnable == true)
				{
					ProArtColorGLabel.IsEnabled = true;
					ProArtColorGSlider.IsEnabled = true;
					ProArtColorGValue.IsEnabled = true;
				}
				else
				{
					isByPassCommand = true;
					ProArtColorGLabel.IsEnabled = false;
					ProArtColorGSlider.Value = 0;
					ProArtColorGSlider.IsEnabled = false;
					ProArtColorGValue.IsEnabled = false;
					isByPassCommand = false;
				}
			}
			else
			{
				if (isEnable == true)
				{
					ColorGSlider.IsEnabled = true;
					ColorGLabel.IsEnabled = true;
					ColorGValue.IsEnabled = true;
				}
				else
				{
					isByPassCommand = true;
					ColorGLabel.IsEnabled = false;
					ColorGSlider.Value = 0;
					ColorGSlider.IsEnabled = false;
					ColorGValue.IsEnabled = false;
					isByPassCommand = false;
				}
			}
		}
		/// <summary>
		/// Blue gain group: disabling zeroes ProArtColorBSlider or ColorBSlider. ColorBSlider is
		/// the same control that LoadBlueOffset fills on non-ProArt models.
		/// </summary>
		public void SetBlueColorGroup(bool isEnable)
		{
			if (DeviceStatus.Series == ProductLine.ProArt)
			{
				if (isEnable == true)
				{
					ProArtColorBLabel.IsEnabled = true;
					ProArtColorBSlider.IsEnabled = true;
					ProArtColorBValue.IsEnabled = true;
				}
				else
				{
					isByPassCommand = true;
					ProArtColorBLabel.IsEnabled = false;
					ProArtColorBSlider.Value = 0;
					ProArtColorBSlider.IsEnabled = false;
					ProArtColorBValue.IsEnabled = false;
					isByPassCommand = false;
				}
			}
			else
			{
				if (isEnable == true)
				{
					ColorBLabel.IsEnabled = true;
					ColorBSlider.IsEnabled = true;
					ColorBValue.IsEnabled = true;
				}
				else
				{
					isByPassCommand = true;
					ColorBLabel.IsEnabled = false;
					ColorBSlider.Value = 0;
					ColorBSlider.IsEnabled = false;
					ColorBValue.IsEnabled = false;
					isByPassCommand = false;
				}
			}
		}
		/// <summary>
		/// Red offset acts only on ProArt controls, whatever the series. The green and blue offset
		/// setters below follow the same pattern.
		/// </summary>
		public void SetRedOffsetGroup(bool isEnable)
		{
			if (isEnable == true)
			{
				ProArtOffsetRLabel.IsEnabled = true;
				ProArtOffsetRSlider.IsEnabled = true;
				ProArtOffsetRValue.IsEnabled = true;
			}
			else
			{
				isByPassCommand = true;
				ProArtOffsetRLabel.IsEnabled = false;
				ProArtOffsetRSlider.Value = 0;
				ProArtOffsetRSlider.IsEnabled = false;
				ProArtOffsetRValue.IsEnabled = false;
				isByPassCommand = false;
			}
		}
		public void SetGreenOffsetGroup(bool isEnable)
		{
			if (isEnable == true)
			{
				ProArtOffsetGLabel.IsEnabled = true;
				ProArtOffsetGSlider.IsEnabled = true;
				ProArtOffsetGValue.IsEnabled = true;
			}
			else
			{
				isByPassCommand = true;
				ProArtOffsetGLabel.IsEnabled = false;
				ProArtOffsetGSlider.Value = 0;
				ProArtOffsetGSlider.IsEnabled = false;
				ProArtOffsetGValue.IsEnabled = false;
				isByPassCommand = false;
			}
		}
		public void SetBlueOffsetGroup(bool isEnable)
		{
			if (isEnable == true)
			{
				ProArtOffsetBLabel.IsEnabled = true;
				ProArtOffsetBSlider.IsEnabled = true;
				ProArtOffsetBValue.IsEnabled = true;
			}
			else
			{
				isByPassCommand = true;
				ProArtOffsetBLabel.IsEnabled = false;
				ProArtOffsetBSlider.Value = 0;
				ProArtOffsetBSlider.IsEnabled = false;
				ProArtOffsetBValue.IsEnabled = false;
				isByPassCommand = false;
			}
		}
		/// <summary>
		/// ASCR is enabled only when requested, the display is not OLED, and ASCR is supported.
		/// Disabling greys out the controls but leaves the checkbox state and CurrentSettings.ASCR
		/// as they were.
		/// </summary>
		public void SetASCRGroup(bool isEnable)
		{
			if ((isEnable == true) && (DisplayVariables.IsOledDevice == false) && (DisplayVariables.IsSupportASCR == true))
			{
				ASCRStatus.IsEnabled = true;
				ASCRLabel.IsEnabled = true;
				ASCRCB_STD.IsEnabled = true;
			}
			else
			{
				ASCRStatus.IsEnabled = false;
				ASCRLabel.IsEnabled = false;
				ASCRCB_STD.IsEnabled = false;
			}
		}
		/// <summary>
		/// Enables or disables shadow boost. Because the combo's text colour is set by hand, it is
		/// recoloured to match the theme on enable and to grey on disable.
		/// </summary>
		public void SetShadowBoostGroup(bool isEnable)
		{
			if (isEnable == true)
			{
				ShadowBoostLabel.IsEnabled = true;
				ShadowBoostCombo.IsEnabled = true;
				// A theme other than Dark, Standard or ProArt leaves the foreground as it was,
				// which may still be the grey set when the group was last disabled.
				if (DeviceStatus.DeviceTheme == ThemeStyle.Dark)
				{
					ShadowBoostCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
				}
				else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
				{
					ShadowBoostCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
				}
				else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
				{
					ShadowBoostCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ebebeb"));
				}
			}
			else
			{
				ShadowBoostLabel.IsEnabled = false;
				// In power-saving or HDR mode, the combo shows the stored
				// CurrentSettings.ShadowBoost level while locked. Otherwise it drops to index 0.
				// The stored setting is not changed in either case.
				if ((DisplayVariables.IsPowerSavingMode == true) || (DisplayVariables.IsEnableHDR == true))
				{
					ShadowBoostCombo.SelectedIndex = (int)CurrentSettings.ShadowBoost;
				}
				else
				{
					ShadowBoostCombo.SelectedIndex = 0;
				}
				ShadowBoostCombo.IsEnabled = false;
				// The grey foreground is set after IsEnabled, so the combo keeps this colour until
				// the enable branch sets a theme colour again.
				ShadowBoostCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#5e5e5e"));
			}
		}
		#endregion
	}
}
