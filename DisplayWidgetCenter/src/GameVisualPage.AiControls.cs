/*
 * Drives the AI side of the game visual page: it switches the page between the normal preset
 * controls and the AI control grid, tracks which AI modes are enabled, persists the choices, and
 * forwards each change to the app-sync side through mainWindow.CallFromPage. The enabled AI modes
 * and the default mode are stored on AISwitchHelper entries in aiSettingsList. Every change is
 * saved with SaveUserAiSettingsToJson and then announced with a "SyncAiModeSettings" call. AI
 * engine download and restart run through engineWindow and a polling updateTimer, whose ticks hop
 * to the thread pool and back to the UI thread. Requests from the AI advisor are checked against
 * the current display mode's capability table before a VCP value is set or read.
 */
using DisplayIpc;
using DisplayWidget.AIGameVisual;
using Serilog;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DisplayWidgetCenter
{
	public partial class GameVisualPage : BasePage
	{
		/// <summary>
		/// Lays out the preset buttons in one row spaced about 123 px apart. With AI on, the Ai
		/// button takes slot 0 and every other button moves one slot right, so the grid grows from
		/// 968 to 1091, exactly one slot wider. User2 is hidden in that case and shown when AI is
		/// off.
		/// </summary>
		private void ResetGameVisualLayout(bool isEnable)
		{
			if (isEnable)
			{
				ScrollViewer_Grid.Width = 1091.0;
				Ai.Visibility = Visibility.Visible;
				User2.Visibility = Visibility.Hidden;
				Ai.Margin = new Thickness(0.0, 37.0, 0.0, 0.0);
				RTS.Margin = new Thickness(123.0, 37.0, 0.0, 0.0);
				FPS.Margin = new Thickness(246.0, 37.0, 0.0, 0.0);
				Cinema.Margin = new Thickness(369.0, 37.0, 0.0, 0.0);
				Scenery.Margin = new Thickness(491.0, 37.0, 0.0, 0.0);
				Racing.Margin = new Thickness(614.0, 37.0, 0.0, 0.0);
				SRGB.Margin = new Thickness(737.0, 37.0, 0.0, 0.0);
				MOBA.Margin = new Thickness(860.0, 37.0, 0.0, 0.0);
				User.Margin = new Thickness(983.0, 37.0, 0.0, 0.0);
			}
			else
			{
				ScrollViewer_Grid.Width = 968.0;
				Ai.Visibility = Visibility.Hidden;
				User2.Visibility = Visibility.Visible;
				RTS.Margin = new Thickness(0.0, 37.0, 0.0, 0.0);
				FPS.Margin = new Thickness(123.0, 37.0, 0.0, 0.0);
				Cinema.Margin = new Thickness(246.0, 37.0, 0.0, 0.0);
				Scenery.Margin = new Thickness(369.0, 37.0, 0.0, 0.0);
				Racing.Margin = new Thickness(491.0, 37.0, 0.0, 0.0);
				SRGB.Margin = new Thickness(614.0, 37.0, 0.0, 0.0);
				MOBA.Margin = new Thickness(737.0, 37.0, 0.0, 0.0);
				User.Margin = new Thickness(860.0, 37.0, 0.0, 0.0);
			}
		}

		/// <summary>
		/// Ace models show only FPS, sRGB and MOBA, stacked in the left column at y = 63/146/229
		/// (83 px apart). The default-mode grid then fills the right column at height 326. Other
		/// lines restore the RTS, Scenery and Racing grids, move FPS to the second left row, stack
		/// sRGB, MOBA and Default on the right, and shrink Default to 160.
		/// </summary>
		private void SetAiControlGridLayoutByProductLine()
		{
			if (DeviceStatus.Series == ProductLine.Ace)
			{
				RTSGrid.Visibility = Visibility.Collapsed;
				SceneryGrid.Visibility = Visibility.Collapsed;
				RacingGrid.Visibility = Visibility.Collapsed;
				FPSGrid.Margin = new Thickness(24.0, 63.0, 0.0, 0.0);
				SRGBGrid.Margin = new Thickness(24.0, 146.0, 0.0, 0.0);
				MOBAGrid.Margin = new Thickness(24.0, 229.0, 0.0, 0.0);
				DefaultGrid.Margin = new Thickness(508.0, 63.0, 0.0, 0.0);
				DefaultGrid.Height = 326.0;
				// Ace uses a fixed label here, while other lines read a localized string from the
				// device language dictionary.
				FPS_Select.Content = " FPS 1/2/3";
			}
			else
			{
				RTSGrid.Visibility = Visibility.Visible;
				SceneryGrid.Visibility = Visibility.Visible;
				RacingGrid.Visibility = Visibility.Visible;
				FPSGrid.Margin = new Thickness(24.0, 146.0, 0.0, 0.0);
				SRGBGrid.Margin = new Thickness(508.0, 63.0, 0.0, 0.0);
				MOBAGrid.Margin = new Thickness(508.0, 146.0, 0.0, 0.0);
				DefaultGrid.Margin = new Thickness(508.0, 229.0, 0.0, 0.0);
				DefaultGrid.Height = 160.0;
				FPS_Select.Content = " " + (DeviceStatus.DeviceLanguageDictionary["FPSMode_String"] as string);
			}
		}

		/// <summary>
		/// Swaps between the normal control grid, with import, export and the introduction image,
		/// and the AI control grid. The two grids are always shown in opposite states.
		/// </summary>
		private void SetAiControlLayout(bool isSetAiGrid)
		{
			if (isSetAiGrid)
			{
				Import.Visibility = Visibility.Hidden;
				Export.Visibility = Visibility.Hidden;
				SetIntroductionImage(isVisible: false);
				ControlGrid.Visibility = Visibility.Hidden;
				AiControlGrid.Visibility = Visibility.Visible;
			}
			else
			{
				Import.Visibility = Visibility.Visible;
				Export.Visibility = Visibility.Visible;
				SetIntroductionImage(isVisible: true);
				ControlGrid.Visibility = Visibility.Visible;
				AiControlGrid.Visibility = Visibility.Hidden;
			}
		}

		public void SetAiCheckBoxEnable(bool isEnable)
		{
			// Enabling clears a pending reset flag set by SetTweakerBehavior or AiReset_Click.
			// Disabling leaves the flag as it is.
			if (isEnable && isResetAi)
			{
				isResetAi = false;
			}
			// Dispatcher.Invoke runs synchronously on the UI thread, so the Ai control can be
			// touched when this is called from a background thread.
			base.Dispatcher.Invoke(delegate()
			{
				isAiEngineReady = isEnable;
				Ai.IsEnabled = isEnable;
			});
		}

		private void SetAiVisualEnable(bool isEnable)
		{
			try
			{
				if (isEnable)
				{
					// The only difference between on and off is the code passed: 4 when enabling,
					// 5 when disabling.
					mainWindow.CallFromPage(MainWindow.ControlBehavior.GameVisual, MainWindow.ControlBehavior.AppSync, 4u, 0u, "SetAiVisualOnOff", "", true, false);
				}
				else
				{
					mainWindow.CallFromPage(MainWindow.ControlBehavior.GameVisual, MainWindow.ControlBehavior.AppSync, 5u, 0u, "SetAiVisualOnOff", "", true, false);
				}
			}
			catch (Exception exception)
			{
				Log.Error("[DisplayWidgetCenter::SetAiVisualEnable] Error: " + exception);
			}
		}

		private void AI_Checked(object sender, RoutedEventArgs e)
		{
			// The one-time "turn on" request runs only when AI mode is allowed, the series is
			// Gaming or Ace, and the box was previously unchecked. Clearing isAIUnChecked stops a
			// repeated Checked event from sending code 8 and counting the event twice.
			if (isAIModeEnable && (DeviceStatus.Series == ProductLine.Gaming || DeviceStatus.Series == ProductLine.Ace) && isAIUnChecked)
			{
				isAIUnChecked = false;
				if (aiEngineUpdater.IsAiEngineExist)
				{
					mainWindow.CallFromPage(MainWindow.ControlBehavior.GameVisual, MainWindow.ControlBehavior.AppSync, 8u, 0u, "SetAiVisualOnOff", "", true, false);
					AppEventManager.Instance.SendCountEvent(DateType.Month, CloudEventName.CloudEventSeries, CloudEventName.CloudEventModelName, "AI Visual", "ON", "", 1);
					isAION = true;
				}
			}
			// This check runs whether or not the block above ran. A missing engine prompts for a
			// download instead of applying settings.
			if (!aiEngineUpdater.IsAiEngineExist)
			{
				// If the user declines the download, the unchecked state is restored. InitialFlag
				// is raised only around LoadMode, so the reload is treated as initialization and
				// lowered again right after.
				if (!ShowWindowToAskEngineUpdate(true))
				{
					isAIUnChecked = true;
					CurrentSettings.InitialFlag = true;
					LoadMode();
					CurrentSettings.InitialFlag = false;
				}
			}
			else
			{
				SetBehaviorBySaveStatus(99u);
			}
		}

		/// <summary>
		/// Order matters: the grids are swapped first, then the on/off request is sent, and only
		/// then is IsAiEngineWorking updated. Any exception is logged and stops the remaining
		/// steps.
		/// </summary>
		public void SetAiVisualAndControlLayout(bool isEnable)
		{
			try
			{
				SetAiControlLayout(isEnable);
				SetAiVisualEnable(isEnable);
				IsAiEngineWorking = isEnable;
			}
			catch (Exception exception)
			{
				Log.Error("[DisplayWidgetCenter::SetAiVisualAndControlLayout] Error: " + exception);
			}
		}

		/// <summary>
		/// Clears the default mark on every AI mode, so at most one can be set by the callers that
		/// follow.
		/// </summary>
		private void CleanAiDefaultMode()
		{
			foreach (AISwitchHelper aiSettings in aiSettingsList)
			{
				aiSettings.IsSetDefault = false;
			}
		}

		private void DefaultMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			try
			{
				// Selection changes raised while the main window is still initializing are
				// ignored, so loading saved settings does not rewrite them.
				if (mainWindow.IsFirstInit)
				{
					return;
				}
				CleanAiDefaultMode();
				// A negative index, as with an empty selection, leaves every mode cleared and
				// returns before anything is saved or synced.
				if (DefaultModeCombo.SelectedIndex < 0)
				{
					return;
				}
				// The combo index maps into a per-series order. For example, index 1 selects the
				// second entry of AceAiDefaultModeOrder on Ace and of GamingAiDefaultModeOrder
				// elsewhere. An index past the array's end marks no default but still saves and
				// syncs.
				SplendidGroup[] defaultModeOrder = GetAiDefaultModeOrder();
				if (DefaultModeCombo.SelectedIndex >= 0 && DefaultModeCombo.SelectedIndex < defaultModeOrder.Length)
				{
					AISwitchHelper aiSettings = GetAiModeSetting(defaultModeOrder[DefaultModeCombo.SelectedIndex]);
					if (aiSettings != null)
					{
						aiSettings.IsSetDefault = true;
					}
				}
				SaveUserAiSettingsToJson();
				UserVariables.UAiDefaultIndex = DefaultModeCombo.SelectedIndex;
				mainWindow.CallFromPage(MainWindow.ControlBehavior.GameVisual, MainWindow.ControlBehavior.AppSync, 0u, 0u, "SyncAiModeSettings", "", true, false);
			}
			catch
			{
				Log.Error("[DisplayWidgetCenter::DefaultMode_SelectionChanged] Error !!");
			}
		}

		/// <summary>
		/// Linear search by Name that returns the first match, or null when aiSettingsList has no
		/// entry for that mode.
		/// </summary>
		private AISwitchHelper GetAiModeSetting(SplendidGroup mode)
		{
			foreach (AISwitchHelper aiSettings in aiSettingsList)
			{
				if (aiSettings.Name == mode)
				{
					return aiSettings;
				}
			}
			return null;
		}

		private SplendidGroup[] GetAiDefaultModeOrder()
		{
			if (DeviceStatus.Series != ProductLine.Ace)
			{
				return GamingAiDefaultModeOrder;
			}
			return AceAiDefaultModeOrder;
		}

		/// <summary>
		/// An unknown mode leaves the settings untouched, but the file is still saved and a sync is
		/// still sent.
		/// </summary>
		private void SetAiModeStatus(SplendidGroup mode, bool isEnable)
		{
			try
			{
				AISwitchHelper aiModeSetting = GetAiModeSetting(mode);
				if (aiModeSetting != null)
				{
					aiModeSetting.IsEnable = isEnable;
				}
				SaveUserAiSettingsToJson();
				mainWindow.CallFromPage(MainWindow.ControlBehavior.GameVisual, MainWindow.ControlBehavior.AppSync, 0u, 0u, "SyncAiModeSettings", "", true, false);
			}
			catch (Exception exception)
			{
				Log.Error("[DisplayWidgetCenter::SetAiModeStatus] Error: " + exception);
			}
		}

		/// <summary>
		/// CheckBoxCount is the number of enabled AI modes. It is incremented by every Checked
		/// handler and decremented by every Unchecked handler before this check runs.
		/// </summary>
		private bool CheckEnableModeCount()
		{
			if (CheckBoxCount < 1)
			{
				ShowWarningWindow();
				return false;
			}
			return true;
		}

		private void ShowWarningWindow()
		{
			string text = "At least one mode must be selected.";
			CompleteWindow completeWindow = new CompleteWindow(false, false, "", mainWindow.Height, mainWindow.Width, text, null);
			completeWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
			completeWindow.Owner = Application.Current.MainWindow;
			completeWindow.Show();
		}

		/// <summary>
		/// Each Checked handler counts the box, then persists and syncs that mode as enabled.
		/// </summary>
		private void AiRTS_Checked(object sender, RoutedEventArgs e)
		{
			CheckBoxCount++;
			SetAiModeStatus(SplendidGroup.RTS, isEnable: true);
		}

		/// <summary>
		/// Unchecking the last box drops the count to 0: the warning is shown and the box is
		/// re-checked. If the box's Checked event is wired to AiRTS_Checked, that handler raises
		/// the count back to 1 and re-saves the mode as enabled.
		/// </summary>
		private void AiRTS_Unchecked(object sender, RoutedEventArgs e)
		{
			CheckBoxCount--;
			if (!CheckEnableModeCount())
			{
				RTS_Select.IsChecked = true;
			}
			else
			{
				SetAiModeStatus(SplendidGroup.RTS, isEnable: false);
			}
		}

		private void AiFPS_Checked(object sender, RoutedEventArgs e)
		{
			CheckBoxCount++;
			// The FPS box stands for FPSEsports on Ace and for FPS on every other series. The
			// Unchecked handler uses the same mapping.
			SetAiModeStatus((DeviceStatus.Series == ProductLine.Ace) ? SplendidGroup.FPSEsports : SplendidGroup.FPS, isEnable: true);
		}

		private void AiFPS_Unchecked(object sender, RoutedEventArgs e)
		{
			CheckBoxCount--;
			if (!CheckEnableModeCount())
			{
				FPS_Select.IsChecked = true;
			}
			else
			{
				SetAiModeStatus((DeviceStatus.Series == ProductLine.Ace) ? SplendidGroup.FPSEsports : SplendidGroup.FPS, isEnable: false);
			}
		}

		private void AiRacing_Checked(object sender, RoutedEventArgs e)
		{
			CheckBoxCount++;
			SetAiModeStatus(SplendidGroup.Racing, isEnable: true);
		}

		private void AiRacing_Unchecked(object sender, RoutedEventArgs e)
		{
			CheckBoxCount--;
			if (!CheckEnableModeCount())
			{
				Racing_Select.IsChecked = true;
			}
			else
			{
				SetAiModeStatus(SplendidGroup.Racing, isEnable: false);
			}
		}

		private void AiScenery_Checked(object sender, RoutedEventArgs e)
		{
			CheckBoxCount++;
			SetAiModeStatus(SplendidGroup.Scenery, isEnable: true);
		}

		private void AiScenery_Unchecked(object sender, RoutedEventArgs e)
		{
			CheckBoxCount--;
			if (!CheckEnableModeCount())
			{
				Scenery_Select.IsChecked = true;
			}
			else
			{
				SetAiModeStatus(SplendidGroup.Scenery, isEnable: false);
			}
		}

		private void AiSRGB_Checked(object sender, RoutedEventArgs e)
		{
			CheckBoxCount++;
			SetAiModeStatus(SplendidGroup.sRGB, isEnable: true);
		}

		private void AiSRGB_Unchecked(object sender, RoutedEventArgs e)
		{
			CheckBoxCount--;
			if (!CheckEnableModeCount())
			{
				SRGB_Select.IsChecked = true;
			}
			else
			{
				SetAiModeStatus(SplendidGroup.sRGB, isEnable: false);
			}
		}

		private void AiMOBA_Checked(object sender, RoutedEventArgs e)
		{
			CheckBoxCount++;
			SetAiModeStatus(SplendidGroup.MOBA, isEnable: true);
		}

		private void AiMOBA_Unchecked(object sender, RoutedEventArgs e)
		{
			CheckBoxCount--;
			if (!CheckEnableModeCount())
			{
				MOBA_Select.IsChecked = true;
			}
			else
			{
				SetAiModeStatus(SplendidGroup.MOBA, isEnable: false);
			}
		}

		/// <summary>
		/// Restart and engine update both send code 11, dispose sends code 10, and any other mode
		/// sends nothing.
		/// </summary>
		private void SetTweakerBehavior(AppSyncPage.TweakerMode mode)
		{
			switch (mode)
			{
			case AppSyncPage.TweakerMode.AiEngineRestart:
				mainWindow.CallFromPage(MainWindow.ControlBehavior.GameVisual, MainWindow.ControlBehavior.AppSync, 11u, 0u, "SetAiVisualOnOff", "", true, false);
				break;
			case AppSyncPage.TweakerMode.AiEngineDispose:
				mainWindow.CallFromPage(MainWindow.ControlBehavior.GameVisual, MainWindow.ControlBehavior.AppSync, 10u, 0u, "SetAiVisualOnOff", "", true, false);
				break;
			case AppSyncPage.TweakerMode.EngineUpdate:
				mainWindow.CallFromPage(MainWindow.ControlBehavior.GameVisual, MainWindow.ControlBehavior.AppSync, 11u, 0u, "SetAiVisualOnOff", "", true, false);
				break;
			}
			// After a restart or dispose, the Ai box stays disabled and isResetAi is set until
			// SetAiCheckBoxEnable(true) clears it. An engine update skips this reload because
			// SetEngineRestart handles that path.
			if (mode != AppSyncPage.TweakerMode.EngineUpdate)
			{
				Ai.IsEnabled = false;
				isResetAi = true;
				LoadMode();
			}
		}

		/// <summary>
		/// The Ai box is disabled before the request goes out, and isAiEngineReady is cleared after
		/// it, so the box stays off until the engine reports ready through SetAiCheckBoxEnable.
		/// </summary>
		private void AiReset_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				Ai.IsEnabled = false;
				SetTweakerBehavior(AppSyncPage.TweakerMode.AiEngineRestart);
				isAiEngineReady = false;
				Ai.IsEnabled = false;
				isResetAi = true;
			}
			catch
			{
				Log.Error("[DisplayWidgetCenter::AiReset_Click] Error !!");
			}
		}

		private void AiClose_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				SetTweakerBehavior(AppSyncPage.TweakerMode.AiEngineDispose);
			}
			catch
			{
				Log.Error("[DisplayWidgetCenter::AiClose_Click] Error !!");
			}
		}

		/// <summary>
		/// The combo is greyed out even during first init, but the keep-mode flag is only persisted
		/// afterwards. Keep mode means no AI mode is marked as default.
		/// </summary>
		private void KeepMode_Checked(object sender, RoutedEventArgs e)
		{
			SetDefaultModeGroup(isEnable: false);
			if (!mainWindow.IsFirstInit)
			{
				UserVariables.UIsKeepMode = true;
				CleanAiDefaultMode();
				SaveUserAiSettingsToJson();
				mainWindow.CallFromPage(MainWindow.ControlBehavior.GameVisual, MainWindow.ControlBehavior.AppSync, 0u, 0u, "SyncAiModeSettings", "", true, false);
			}
		}

		/// <summary>
		/// Marks the mode that matches the current combo index as the default, using the same
		/// mapping as DefaultMode_SelectionChanged. Unlike that handler, it has no first-init
		/// guard, so it saves and syncs whenever it fires.
		/// </summary>
		private void DefaultMode_Checked(object sender, RoutedEventArgs e)
		{
			UserVariables.UIsKeepMode = false;
			SetDefaultModeGroup(isEnable: true);
			CleanAiDefaultMode();
			SplendidGroup[] defaultModeOrder = GetAiDefaultModeOrder();
			if (DefaultModeCombo.SelectedIndex >= 0 && DefaultModeCombo.SelectedIndex < defaultModeOrder.Length)
			{
				AISwitchHelper aiSettings = GetAiModeSetting(defaultModeOrder[DefaultModeCombo.SelectedIndex]);
				if (aiSettings != null)
				{
					aiSettings.IsSetDefault = true;
				}
			}
			SaveUserAiSettingsToJson();
			UserVariables.UAiDefaultIndex = DefaultModeCombo.SelectedIndex;
			mainWindow.CallFromPage(MainWindow.ControlBehavior.GameVisual, MainWindow.ControlBehavior.AppSync, 0u, 0u, "SyncAiModeSettings", "", true, false);
		}

		/// <summary>
		/// When enabled, the text color follows the device theme. Any theme not listed keeps its
		/// current foreground. When disabled, the combo uses a fixed grey.
		/// </summary>
		public void SetDefaultModeGroup(bool isEnable)
		{
			if (isEnable)
			{
				DefaultModeCombo.IsEnabled = true;
				switch (DeviceStatus.DeviceTheme)
				{
				case ThemeStyle.Default:
					DefaultModeCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
					break;
				case ThemeStyle.Standard:
					DefaultModeCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
					break;
				case ThemeStyle.ProArt:
					DefaultModeCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ebebeb"));
					break;
				}
			}
			else
			{
				DefaultModeCombo.IsEnabled = false;
				DefaultModeCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#5e5e5e"));
			}
		}

		private void AIAnalysis_Checked(object sender, RoutedEventArgs e)
		{
			if (!mainWindow.IsFirstInit)
			{
				UserVariables.UIsAIScoreWindowShow = true;
				// Both handlers send code 12. The bool argument (true here, false in the Unchecked
				// handler) carries the new show state.
				mainWindow.CallFromPage(MainWindow.ControlBehavior.GameVisual, MainWindow.ControlBehavior.AppSync, 12u, 0u, "SetAIScoreWindowSettings", "", true, false);
			}
		}

		private void AIAnalysis_Unchecked(object sender, RoutedEventArgs e)
		{
			if (!mainWindow.IsFirstInit)
			{
				UserVariables.UIsAIScoreWindowShow = false;
				mainWindow.CallFromPage(MainWindow.ControlBehavior.GameVisual, MainWindow.ControlBehavior.AppSync, 12u, 0u, "SetAIScoreWindowSettings", "", false, false);
			}
		}

		private void InitialAIAnalysisCheckBox()
		{
			AIAnalysisCB.IsEnabled = true;
			AIAnalysisCB.IsChecked = UserVariables.UIsAIScoreWindowShow;
		}

		/// <summary>
		/// Each call builds a fresh download window and stores it in engineWindow for the progress
		/// and step methods. If construction throws, the exception is swallowed and engineWindow
		/// keeps whatever it held before.
		/// </summary>
		private void ShowEngineWindow()
		{
			try
			{
				engineWindow = new EngineUpdateWindow(mainWindow.Height, mainWindow.Width, DeviceInfoWindow.DownloadType.AIEngine, null);
				engineWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
				engineWindow.Owner = Application.Current.MainWindow;
				engineWindow.Show();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Progress updates are dropped when no engine window exists. The same holds for
		/// UpdateProgressBarUI.
		/// </summary>
		public void SyncProgressBarMaxValue(double value)
		{
			if (engineWindow != null)
			{
				engineWindow.SyncProgressBarMaxValue(value);
			}
		}

		public void UpdateProgressBarUI(long progressBarValue)
		{
			if (engineWindow != null)
			{
				engineWindow.UpdateProgressBarUI(progressBarValue);
			}
		}

		private void AiDownload_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				AiEngineUpdateProcess(false);
			}
			catch
			{
				Log.Error("[DisplayWidgetCenter::AiDownload_Click] Error !!");
			}
		}

		private void AiEngineUpdateProcess(bool isNewInstall = false)
		{
			try
			{
				// On a reinstall from the download button, the running engine is first disposed
				// with code 10. A new install skips that step.
				if (!isNewInstall)
				{
					mainWindow.CallFromPage(MainWindow.ControlBehavior.GameVisual, MainWindow.ControlBehavior.AppSync, 10u, 0u, "SetAiVisualOnOff", "", true, false);
				}
				ShowEngineWindow();
				// Online: the window moves to step 2, the Ai box is locked, and the polling timer
				// starts. The download then runs on the thread pool without being awaited, so this
				// method returns at once. Offline: the window shows step 1 and the Ai box is
				// enabled again.
				if (aiEngineUpdater.CheckInternet())
				{
					if (engineWindow != null)
					{
						engineWindow.SetStepGrid(2);
					}
					Ai.IsEnabled = false;
					UpdateTimerStart();
					LoadMode();
					Task.Run(async delegate
					{
						await aiEngineUpdater.DownloadEngine();
					});
				}
				else
				{
					if (engineWindow != null)
					{
						engineWindow.SetStepGrid(1);
					}
					Ai.IsEnabled = true;
					LoadMode();
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Sets a 3-second poll. Each call adds one more Tick subscription, so calling it twice
		/// would run RestartEngineProcess twice per tick.
		/// </summary>
		public void RestartNewEngineProcedure()
		{
			updateTimer.Interval = new TimeSpan(0, 0, 3);
			updateTimer.Tick += RestartEngineProcess;
		}

		private void RestartEngineProcess(object sender, EventArgs e)
		{
			try
			{
				// Each tick queues SetEngineRestart on the thread pool, which then hops back to
				// the UI thread through Dispatcher.Invoke.
				ThreadPool.QueueUserWorkItem(delegate
				{
					SetEngineRestart();
				});
			}
			catch
			{
			}
		}

		public void UpdateTimerStart()
		{
			updateTimer.Start();
		}

		public void UpdateTimerStop()
		{
			updateTimer.Stop();
		}

		public void SetEngineRestart()
		{
			base.Dispatcher.Invoke(delegate
			{
				// While the download is finished but the update is not, the progress text is
				// switched with SetProgressBarString(false). These calls assume engineWindow was
				// created by ShowEngineWindow.
				if (AIEngineUpdater.IsDownloadDone && !AIEngineUpdater.IsUpdateDone)
				{
					engineWindow.SetProgressBarString(false);
				}
				// Once the update is done, polling stops, the restart request (code 11) is sent,
				// and the window moves to step 3.
				if (AIEngineUpdater.IsUpdateDone)
				{
					UpdateTimerStop();
					SetTweakerBehavior(AppSyncPage.TweakerMode.EngineUpdate);
					engineWindow.SetStepGrid(3);
				}
			});
		}

		private void AiEngineDelete()
		{
			aiEngineUpdater.DeleteAiEngine();
		}

		private void ArrowLeft_Click(object sender, RoutedEventArgs e)
		{
			SetGameVisualLeftEndSide(isLeftEnd: true);
		}

		private void ArrowRight_Click(object sender, RoutedEventArgs e)
		{
			SetGameVisualLeftEndSide(isLeftEnd: false);
		}

		/// <summary>
		/// Scrolls the preset row fully to one end and enables only the arrow that points back the
		/// other way.
		/// </summary>
		private void SetGameVisualLeftEndSide(bool isLeftEnd)
		{
			if (isLeftEnd)
			{
				GameVisual_ScrollViewer.ScrollToLeftEnd();
				ArrowLeft.IsEnabled = false;
				ArrowRight.IsEnabled = true;
			}
			else
			{
				GameVisual_ScrollViewer.ScrollToRightEnd();
				ArrowLeft.IsEnabled = true;
				ArrowRight.IsEnabled = false;
			}
		}

		/// <summary>
		/// If the checked preset sits at the far right of the row for this series, the row is
		/// scrolled to the right end so that preset is visible. Otherwise the scroll position is
		/// left as it is.
		/// </summary>
		private void SetPresetModeIconPosition()
		{
			if (DeviceStatus.Series == ProductLine.ProArt)
			{
				if ((User2.IsChecked.HasValue && User2.IsChecked.Value) || (User3.IsChecked.HasValue && User3.IsChecked.Value) || (HDRPQDCI.IsChecked.HasValue && HDRPQDCI.IsChecked.Value) || (HDRPQBT2020.IsChecked.HasValue && HDRPQBT2020.IsChecked.Value) || (HDRHLGBT2100.IsChecked.HasValue && HDRHLGBT2100.IsChecked.Value) || (HDRHLGDCI.IsChecked.HasValue && HDRHLGDCI.IsChecked.Value) || (HDRDolbyVision.IsChecked.HasValue && HDRDolbyVision.IsChecked.Value))
				{
					SetGameVisualLeftEndSide(isLeftEnd: false);
				}
			}
			else if (DeviceStatus.Series == ProductLine.Gaming)
			{
				if ((User.IsChecked.HasValue && User.IsChecked.Value) || (HDR.IsChecked.HasValue && HDR.IsChecked.Value) || (HDRDolbyVision.IsChecked.HasValue && HDRDolbyVision.IsChecked.Value))
				{
					SetGameVisualLeftEndSide(isLeftEnd: false);
				}
			}
			else if (DeviceStatus.Series == ProductLine.Ace && ((User3.IsChecked.HasValue && User3.IsChecked.Value) || (HDR.IsChecked.HasValue && HDR.IsChecked.Value) || (HDRDolbyVision.IsChecked.HasValue && HDRDolbyVision.IsChecked.Value)))
			{
				SetGameVisualLeftEndSide(isLeftEnd: false);
			}
		}

		/// <summary>
		/// The advisor passes the handle as a uint, which is widened to IntPtr. For a set request,
		/// SetVCPFromAiAdvisor leaves its status in the errorCode field, which is checked next.
		/// </summary>
		public void ExecuteVCPCommandFromAiAdvisor(uint ptr, uint value, string modelName, string item, bool isSetVCP)
		{
			try
			{
				IntPtr tagPtr = new IntPtr(ptr);
				if (isSetVCP)
				{
					SetVCPFromAiAdvisor(tagPtr, modelName, item, value);
					// Success replies with code 0 and true. CommandError and NotSupport reply with
					// the status cast to uint and false. Any other status sends no reply.
					if (errorCode == ReturnStatus.NoError)
					{
						mainWindow.CallFromPage(MainWindow.ControlBehavior.GameVisual, MainWindow.ControlBehavior.AiAdvisor, 0u, 0u, item, "", true, true);
					}
					else if (errorCode == ReturnStatus.CommandError || errorCode == ReturnStatus.NotSupport)
					{
						mainWindow.CallFromPage(MainWindow.ControlBehavior.GameVisual, MainWindow.ControlBehavior.AiAdvisor, (uint)errorCode, 0u, item, "", false, true);
					}
				}
				else
				{
					// Read requests are answered by GetVCPFromAiAdvisorAndReply itself.
					GetVCPFromAiAdvisorAndReply(tagPtr, modelName, item);
				}
			}
			catch
			{
				Log.Error("[DisplayWidgetCenter::SyncSettingsFromAiAdvisor] Error !!");
			}
		}

		/// <summary>
		/// Reads the power-saving value from hMonitor. If it is 1, the value is set to 0, with a
		/// delay before and after the write. The result is initialized to true and not changed
		/// afterwards.
		/// </summary>
		private bool IsDeactivatePowerSaving(IntPtr ptr, string modelName, string item, uint value)
		{
			bool result = true;
			uint currentValue = 0u;
			uint maxValue = 0u;
			// Up to six reads of the power-saving state. If all fail, currentValue stays 0 and nothing
			// is written.
			for (int i = 0; i <= 5; i++)
			{
				if (vcpAPI.GetPowerSaving(hMonitor, ref currentValue, ref maxValue, DisplayVariables.IsNewVCP))
				{
					break;
				}
				Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
			}
			if (currentValue == 1)
			{
				Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
				vcpAPI.SetPowerSaving(hMonitor, 0u, DisplayVariables.IsNewVCP);
				Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
			}
			return result;
		}

		/// <summary>
		/// Decides whether the advisor may touch an item in the monitor's current display mode. The
		/// mode is read with up to six attempts, its capability entry is looked up, and the item
		/// name is matched case-insensitively. Any item not listed leaves the result false.
		/// </summary>
		private bool IsCurrentModeSupportCommand(IntPtr ptr, string modelName, string item, uint value)
		{
			bool flag = false;
			uint result = 0u;
			uint maxValue = 0u;
			ProductLine productLine = Utils.GetProductLine(modelName);
			for (int i = 0; i <= 5; i++)
			{
				if (vcpAPI.GetDisplayModeByProduct(productLine, ptr, ref result, ref maxValue))
				{
					break;
				}
				Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
			}
			// On non-ProArt lines only the low byte identifies the mode. For example, a read of
			// 0x0103 becomes 0x03 before the capability lookup.
			if (productLine != ProductLine.ProArt)
			{
				result &= 255;
			}
			DisplayModeSupportManager.ModeCapability specificModeCapability = DisplayModeSupportManager.GetSpecificModeCapability(modelName, result);
			// With no capability entry for this model and mode, every item is reported as
			// unsupported.
			if (specificModeCapability == null)
			{
				Log.Information("[DisplayWidgetCenter::IsCurrentModeSupportCommand] Get CurrentModeCap null ");
				return flag;
			}
			Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
			// Capability fields are strings compared exactly with "True", so any other spelling or
			// value counts as unsupported.
			switch (item.ToLower())
			{
			// Display mode switching is always allowed once a capability entry exists.
			case "displaymode":
				flag = true;
				break;
			case "brightness":
				if (specificModeCapability.Brightness == "True")
				{
					flag = true;
				}
				break;
			case "contrast":
				if (specificModeCapability.Contrast == "True")
				{
					flag = true;
				}
				break;
			case "saturation":
				if (specificModeCapability.Saturation == "True")
				{
					flag = true;
				}
				break;
			case "hue":
				if (specificModeCapability.Hue == "True")
				{
					flag = true;
				}
				break;
			case "overdrive":
				if (specificModeCapability.OverDrive == "True")
				{
					flag = true;
				}
				break;
			case "shadowboost":
				if (specificModeCapability.ShadowBoost == "True")
				{
					flag = true;
				}
				break;
			case "sharpness":
				if (specificModeCapability.Sharpness == "True")
				{
					flag = true;
				}
				break;
			case "ascr":
				if (specificModeCapability.ASCR == "True")
				{
					flag = true;
				}
				break;
			case "gamma":
				if (specificModeCapability.Gamma == "True")
				{
					flag = true;
				}
				break;
			case "bluelightfilter":
				if (specificModeCapability.BlueLightFilter == "True")
				{
					flag = true;
				}
				break;
			case "colortemperature":
				if (specificModeCapability.ColorTemperature == "True")
				{
					flag = true;
				}
				// For models whose lowercase name contains "pa", a supported color temperature is
				// further checked against the requested value.
				if (flag && modelName.ToLower().Contains("pa"))
				{
					flag = CheckColorTempSupportStatus(specificModeCapability, value);
				}
				break;
			case "redgain":
				if (specificModeCapability.RedGain == "True")
				{
					flag = true;
				}
				break;
			case "greengain":
				if (specificModeCapability.GreenGain == "True")
				{
					flag = true;
				}
				break;
			case "bluegain":
				if (specificModeCapability.BlueGain == "True")
				{
					flag = true;
				}
				break;
			case "redoffset":
				if (specificModeCapability.RedOffset == "True")
				{
					flag = true;
				}
				break;
			case "greenoffset":
				if (specificModeCapability.GreenOffset == "True")
				{
					flag = true;
				}
				break;
			case "blueoffset":
				if (specificModeCapability.BlueOffset == "True")
				{
					flag = true;
				}
				break;
			case "sixaxissaturationr":
				if (specificModeCapability.SixAxisSaturationR == "True")
				{
					flag = true;
				}
				break;
			case "sixaxissaturationg":
				if (specificModeCapability.SixAxisSaturationG == "True")
				{
					flag = true;
				}
				break;
			case "sixaxissaturationb":
				if (specificModeCapability.SixAxisSaturationB == "True")
				{
					flag = true;
				}
				break;
			case "sixaxissaturationc":
				if (specificModeCapability.SixAxisSaturationC == "True")
				{
					flag = true;
				}
				break;
			case "sixaxissaturationm":
				if (specificModeCapability.SixAxisSaturationM == "True")
				{
					flag = true;
				}
				break;
			case "sixaxissaturationy":
				if (specificModeCapability.SixAxisSaturationY == "True")
				{
					flag = true;
				}
				break;
			case "dynamicdimming":
				if (specificModeCapability.DynamicDimming == "True")
				{
					flag = true;
				}
				break;
			case "rotation":
				if (specificModeCapability.Rotation == "True")
				{
					flag = true;
				}
				break;
			case "inputrange":
				if (specificModeCapability.InputRange == "True")
				{
					flag = true;
				}
				break;
			case "blacksignal":
				if (specificModeCapability.BlackSignal == "True")
				{
					flag = true;
				}
				break;
			case "blackbacklight":
				if (specificModeCapability.BlackBacklight == "True")
				{
					flag = true;
				}
				break;
			case "volume":
				flag = true;
				break;
			// From here on the checks depend only on the model or product line, not on the current
			// mode's capability entry.
			case "hdrsettings":
				flag = getHDRInfo.IsDeviceHDRSupport(modelName);
				break;
			case "aivisual":
				flag = productLine == ProductLine.Gaming || productLine == ProductLine.Ace;
				break;
			case "crosshair":
				flag = productLine == ProductLine.Gaming;
				break;
			case "fpscounter":
				flag = productLine == ProductLine.Gaming;
				break;
			case "gameplustimer":
				flag = productLine == ProductLine.Gaming;
				break;
			case "displayalignment":
				flag = productLine == ProductLine.Gaming;
				break;
			case "screenmove":
				// Screen move and the pixel-cleaning reminder need both an OLED model and the
				// Gaming line.
				flag = Utils.IsOledDevice(modelName) && productLine == ProductLine.Gaming;
				break;
			case "pixelcleaningreminder":
				flag = Utils.IsOledDevice(modelName) && productLine == ProductLine.Gaming;
				break;
			}
			return flag;
		}
	}
}
